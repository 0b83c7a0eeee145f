/*
 * Results of an authentication attempt, stored as a byte. The members without explicit values
 * count on from 2, so require_password_change is 3 and server_error is 15.
 */
namespace Obrovio.Common.Enums
{
    public enum AuthenticationResult : byte
    {
        ok = 1,
        invalid_password = 2,
        require_password_change,
        password_expired,
        account_locked_out,
        account_disabled,
        account_not_found,
        device_authorization_required,
        device_authorization_failed,
        invalid_grant,
        invalid_token,
        invalid_code,
        unauthorized_client,
        sms_authorization_required,
        server_error
    }
}
