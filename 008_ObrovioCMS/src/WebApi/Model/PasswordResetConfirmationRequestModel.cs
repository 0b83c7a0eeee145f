/*
 * Carries a reset token, new password, SMS code and scopes to confirm a reset.
 */
namespace Obrovio.CMS.WebApi.Model
{
	public class PasswordResetConfirmationRequestModel
	{
		public string PasswordResetToken { get; set; }

		public string NewPassword { get; set; }

		public string SmsCode { get; set; }

		public string[] Scopes { get; set; }
	}
}
