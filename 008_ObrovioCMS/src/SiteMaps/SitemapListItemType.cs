/*
 * Serializable fields a site map list item can expose, numbered 1 to 11.
 */
using System;

namespace Obrovio.CMS.SiteMaps
{
	[Serializable]
	public enum SitemapListItemType : byte
	{
		Index = 1,
		SiteMapId = 2,
		SiteMapItemId = 3,
		PathString = 4,
		LinkTreeItemId = 5,
		TreeItemHref = 6,
		Name = 7,
		Baner = 8,
		Headline = 9,
		Text = 10,
		Keywords = 11,
	}
}
