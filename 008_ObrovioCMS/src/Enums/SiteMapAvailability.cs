/*
 * Whether a site map is unavailable, always available, or governed by an ACL.
 */
namespace Obrovio.CMS.Enums
{
	public enum SiteMapAvailability : byte
	{
		Unavailable = 0,
		AlwaysAvailable = 1,
		UseAcl = 2,
	}
}
