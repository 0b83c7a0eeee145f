/*
 * Byte-backed states 0 to 3, so an unset field reads as offline.
 */
namespace Evvitor.Enums
{
    public enum DashboardItemConnectionState : byte
    {
        offline = 0,
        online = 1,
        delayed = 2,
        error = 3,
    }
}
