/*
 * Kinds of site map, numbered 1 to 5, with no zero member.
 */
namespace Obrovio.CMS.SiteMaps
{
	public enum SiteMapType : byte
	{
		SiteMap = 1,
		Banner = 2,
		Category = 3,
		AttributesList = 4,
		AttributeValuesList = 5,
	}
}
