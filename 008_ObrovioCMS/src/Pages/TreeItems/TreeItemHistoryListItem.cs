/*
 * One row of a tree item's history: the history record, when it was made and the user login.
 */
using System;

namespace Obrovio.CMS.Pages.TreeItems
{
	internal class TreeItemHistoryListItem
	{
		public Int32 TreeItemId { get; set; }
		public Int32 TreeItemHistoryId { get; set; }
		public DateTime Date { get; set; }
		public String UserLogin { get; set; }
	}
}
