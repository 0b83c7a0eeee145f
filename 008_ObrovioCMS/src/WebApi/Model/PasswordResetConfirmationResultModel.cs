/*
 * Reports the result of a reset confirmation: the token and SMS check outcomes, the password rules
 * and the error flags; the SMS check and the rule fields may be left unset.
 */
namespace Obrovio.CMS.WebApi.Model
{
	public class PasswordResetConfirmationResultModel
	{
		public bool IsTokenCorrect { get; set; }

		public bool? IsSmsCodeCorrect { get; set; }

		public int? MinRequiredPasswordLength { get; set; }

		public int? MinRequiredNonAlphanumericCharacters { get; set; }

		public string PasswordStrengthRegularExpression { get; set; }

		public bool MembershipProviderExceptionOccured { get; set; }

		public string SmsCodeVerificationErrorMessage { get; set; }
	}
}
