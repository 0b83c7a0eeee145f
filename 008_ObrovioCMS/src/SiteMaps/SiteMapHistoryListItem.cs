/*
 * Holds one site map version entry: ids, date and login.
 */
using System;

namespace Obrovio.CMS.SiteMaps {
	class SiteMapHistoryListItem {
		public int SiteMapId { get; set; }
		public int SiteMapHistoryId { get; set; }
		public DateTime Date { get; set; }
		public string Login { get; set; }
	}
}
