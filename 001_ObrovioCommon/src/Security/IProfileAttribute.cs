/*
 * Profile attributes read and written by name, with a flag for resolving group values, then saved
 * by CommitChanges for one user.
 */
namespace Obrovio.Common.Security
{
    public interface IProfileAttribute
    {
        object this[string attributeName, bool resolveGroupValues] { get; set; }
        void CommitChanges(bool fullUpdateAndReload);
        int UserId { get; }
    }
}
