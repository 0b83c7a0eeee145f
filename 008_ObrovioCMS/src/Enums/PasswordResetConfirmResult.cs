/*
 * Outcome of confirming a password reset. Zero is OK; the other values name the check that failed,
 * such as token length, one of three token parts, or the SMS code.
 */
namespace Obrovio.CMS.Enums
{
	public enum PasswordResetConfirmResult : byte
	{
		OK = 0,
		IncorrectTokenLength = 1,
		IncorrectTokenFirstPart = 2,
		IncorrectTokenSecondPart = 3,
		IncorrectTokenThirdPart = 4,
		UserNotFound = 5,
		ExternalSystemUserPasswordChangeNotAllowed = 6,
		PasswordChangeError = 7,
		SmsCodeVerificationError = 8,
		SmsCodeAttemptSaveError = 9,
	}
}
