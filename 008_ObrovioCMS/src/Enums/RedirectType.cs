/*
 * Kind of redirect response, numbered 1 to 5, with no zero member.
 */
namespace Obrovio.CMS.Enums
{
	public enum RedirectType : byte
	{
		PermanentRedirect = 1,
		Redirect = 2,
		PermanentRedirectContinue = 3,
		TemporaryRedirectContinue = 4,
		Gone = 5,
	}
}
