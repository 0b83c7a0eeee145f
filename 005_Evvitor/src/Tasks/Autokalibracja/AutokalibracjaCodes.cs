/*
 * Short result codes: one positive success value and one negative error value.
 */
namespace Evvitor.Tasks.Autokalibracja
{
    public enum AutokalibracjaCodes : short
    {
        Autokalibracja_OK = 1,
        Error_UnknownError = -7
    }
}
