/*
 * Pairs a tree item with its template and the selector it was resolved for. A null item, or one
 * without a template id, gets no template and DynamicURLs false. A template id that
 * TemplatesManager cannot find raises ApplicationException. Otherwise DynamicURLs is copied from
 * the template.
 */
using System;
using Obrovio.CMS.Templates;
using Obrovio.Common;

namespace Obrovio.CMS.Pages.TreeItems
{
	public class SelectedTreeItem
	{
		public TreeItem TreeItem { get; private set; }
		public bool DynamicURLs { get; private set; }
		public Int32? TemplateId { get; private set; }
		public Template TemplateDefinition { get; private set; }
		public TreeItemSelector TreeItemSelector { get; private set; }

		public SelectedTreeItem(TreeItem treeItem, TreeItemSelector selector)
		{
			this.TreeItem = treeItem;
			this.TemplateId = treeItem?.TemplateId;
			this.DynamicURLs = false;
			this.TemplateDefinition = null;
			this.TreeItemSelector = selector;

			if (treeItem?.TemplateId != null)
			{
				this.TemplateDefinition = Singleton<TemplatesManager>.Instance.GetTemplate(treeItem.TemplateId.Value);
				if (this.TemplateDefinition == null) throw new ApplicationException("Page template doesn't exist.");
				this.DynamicURLs = this.TemplateDefinition.DynamicURLs;
			}
			else
			{
				this.TemplateDefinition = null;
				this.DynamicURLs = false;
			}
		}
	}
}
