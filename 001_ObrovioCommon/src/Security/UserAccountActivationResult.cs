/*
 * Outcome of activating a user account, stored as a byte: 0 failure, 1 success, 2 already active.
 */
namespace Obrovio.Common.Security
{
    public enum UserAccountActivationResult : byte
    {
        Failure = 0,
        Success = 1,
        AlreadyActivated = 2
    }
}
