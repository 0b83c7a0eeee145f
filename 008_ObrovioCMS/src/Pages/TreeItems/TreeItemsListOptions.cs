/*
 * Serializable settings for listing tree items: paging, template filter, sort fields and order,
 * and a selector string, with TotalNumberOfItems carried alongside.
 */
using System;
using System.Collections.Generic;
using Obrovio.CMS.Enums;
using Obrovio.Common;

namespace Obrovio.CMS.Pages.TreeItems
{
	[Serializable]
	public class TreeItemsListOptions:SerializableBase,ISerializable
	{
		public Int32 TotalNumberOfItems { get; set; }
		public Boolean EnablePaging { get; set; }
		public Int32 PageSize { get; set; }
		public List<Int32> TemplateIds { get; set; }
		public TreeItemsListSorter Sorter { get; set; }
		public List<KeyValuePair<Int32, String>> SortingFields { get; set; }
		public SortOrder SortOrder { get; set; }
		public String Selector { get; set; }
	}
}
