/*
 * Kinds of tree items, from the root node to pages, links, handlers and files.
 */
namespace Obrovio.CMS.Pages.TreeItems
{
	public enum TreeItemType : byte
	{
		Root = 0,
		Folder = 1,
		Page = 2,
		Link = 3,
		SiteMapOrgHandler = 4,
		RssHandler = 5,
		File = 6,
	}
} 
