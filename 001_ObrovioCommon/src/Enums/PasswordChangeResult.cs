/*
 * Outcome of a password change, stored as a byte, where 0 means Unknown and 1 means OK.
 */
namespace Obrovio.Common.Enums
{
    public enum PasswordChangeResult : byte
    {
        Unknown = 0,
        OK = 1,
        ExceptionOccurred = 2,
        NewPasswordTooWeak = 3,
        InvalidOldPassword = 4,
        NotAllowedPerApplication = 5,
        UserNotAuthorized = 6,
        UserNotFound = 7
    }
}
