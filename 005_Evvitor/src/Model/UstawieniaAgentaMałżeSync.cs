/*
 * Wraps an array of UstawieniaAgentaMałże records; the array is null until assigned.
 */
namespace Evvitor.Model
{
    public class UstawieniaAgentaMałżeSync
    {
        public UstawieniaAgentaMałże[] UstawieniaAgentaMałże { get; set; }
    }
}
