/*
 * A tree item paired with its template data; Data can be replaced from inside the assembly.
 */
using Obrovio.CMS.Templates;

namespace Obrovio.CMS.Pages.TreeItems
{
	public class TreeItemsListItem
	{
		public TreeItem TreeItem { get; private set; }
		public TemplateDataItem Data { get; internal set; }

		internal TreeItemsListItem(TreeItem treeItem, TemplateDataItem data)
		{
			this.TreeItem = treeItem;
			this.Data = data;
		}
	}
}
