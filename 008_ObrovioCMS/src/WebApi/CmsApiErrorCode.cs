namespace Obrovio.CMS.WebApi
{
	/// <summary>
	/// Error codes that LoginService sends in ErrorDetails.ErrorCode when an auth code is asked for.
	/// They follow WebApiErrorCodes (general = 0, validation = 1).
	/// </summary>
	public enum CmsApiErrorCode
	{
		ClientIdInvalid = 2,
		AuthCodeCouldNotBeSaved = 3,
	}
}
