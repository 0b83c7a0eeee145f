/*
 * none is 0 and the rest auto-increment: front is 1, back is 2, both is 3.
 */
namespace Evvitor.Enums
{
    public enum DashboardItemLidType : byte
    {
        none = 0,
        front,
        back,
        both
    }
}
