/*
 * Byte-backed with explicit values 0 to 3; off is 0, the value an unset field holds.
 */
namespace Evvitor.Enums
{
    //stan kanału malży

    public enum DashboardItemChannelState : byte
    {
        off = 0,
        active = 1,
        closed = 2,
        dead = 3,
    }
}
