/*
 * Holds one item version entry: item id, version, date.
 */
using System;

namespace Obrovio.CMS.SiteMaps
{
	class SiteMapItemHistoryListItem
	{
		public int ItemId { get; set; }
		public int SiteMapHistoryId { get; set; }
		public DateTime Date { get; set; }
	}
}
