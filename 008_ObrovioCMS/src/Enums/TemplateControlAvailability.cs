/*
 * Template control availability; the ACL can come from the template or from the tree item.
 */
namespace Obrovio.CMS.Enums
{
	public enum TemplateControlAvailability : byte
	{
		Unavailable = 0,
		AlwaysAvailable = 1,
		UseTemplateAcl = 2,
		UseTreeItemAcl = 3,
	}
}
