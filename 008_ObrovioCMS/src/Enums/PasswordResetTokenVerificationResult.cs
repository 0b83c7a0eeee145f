/*
 * Result of checking a reset token and issuing an SMS code; zero is OK, and other values name the
 * failing step.
 */
namespace Obrovio.CMS.Enums
{
	public enum PasswordResetTokenVerificationResult : int
	{
		OK = 0,
		IncorrectToken = 1,
		UserNotFound = 2,
		ExceptionOccurred = 3,
		UserHasNoPhoneNumber = 4,
		SmsCodeGenerationError = 5,
		SmsCodeNotSent = 6,
		SmsCodeSaveError = 7,
	}
}
