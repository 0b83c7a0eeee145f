/*
 * Errors is fixed at -1, so the following members auto-number as Offline 0 and OK 1.
 */
namespace Evvitor.Enums
{
    public enum AgentControllerConnectionStatus
    {
        Errors = -1,
        Offline,
        OK
    }
}
