/*
 * Result of requesting a password reset; nonzero values mean the email template is missing.
 */
namespace Obrovio.CMS.Enums
{
	public enum PasswordResetRequestResult : byte
	{
		OK = 0,
		EmailTemplateNotSet = 1,
		EmailTemplateNotFound = 2,
	}
}
