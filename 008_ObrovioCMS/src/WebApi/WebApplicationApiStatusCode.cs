namespace Obrovio.CMS.WebApi
{
	/// <summary>
	/// Error codes that PasswordResetService sends in ErrorDetails.ErrorCode. InternalServerError
	/// keeps the HTTP number that a response without a code falls back to; the others follow it.
	/// </summary>
	public enum WebApplicationApiStatusCode
	{
		InternalServerError = 500,
		InvalidToken = 501,
		UserNotFound = 502,
		UserPhoneMissing = 503,
		SmsTokenGenerationFailed = 504,
		SmsTokenSendingError = 505,
		SmsTokenSavingError = 506,
	}
}
