/*
 * Turns pages and their template controls into API results. GetTreeItemsList loads tree items
 * under an optional parent, keeps those with metadata in the requested language and sorts them by
 * path, then returns a flat array or nested lists built by GetTree and FillChildren.
 * GetTreeItemControls returns an item's control values as a flat dictionary keyed by control name,
 * or as a nested one that follows each template control's ParentControlId. In both methods only
 * flat == true gives the flat form; null or false gives nesting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Http;
using Obrovio.CMS.Pages;
using Obrovio.CMS.Templates;
using Obrovio.CMS.WebApi.Model;
using Obrovio.Common;
using Obrovio.Common.Security;
using Obrovio.Common.WebApi.Model;

namespace Obrovio.CMS.WebApi
{
	internal class TreeItemsService
	{
		/// <summary>
		/// Returns null when parentId is given but no item has that id; when parentId is absent, a
		/// null parent item is passed on.
		/// </summary>
		public object GetTreeItemsList(int? parentId, int languageId, IHttpContext httpContext, bool? flat)
		{
			TreeItem parentItem = null;

			if (parentId.HasValue)
			{
				parentItem = PagesManager.Instance.GetPathItem(parentId.Value);

				if(parentItem == null)
				{
					return null;
				}
			}

			var templates = TemplatesManager.Instance.GetAllTemplates();

			var treeItems = PagesManager.Instance.GetTreeItemsList(parentItem, languageId, false, true, false,
				templates.Select(t => t.TemplateId.Value).ToArray(), httpContext, true);

			object result = null;

			if (!flat.HasValue || !flat.Value)
			{
				// The path sort has to come before nesting: Where keeps this order, so siblings in
				// each Children list come out in path order, for example "/a/b" before "/a/c".
				var treeItemsToReturn = treeItems.Where(ti => ti.TreeItem.ContainsMetaLanguage(languageId)).OrderBy(ti => ti.TreeItem.GetPath(languageId))
					.Select(ti => new TreeItemWithChildrenModel(ti.TreeItem, languageId, httpContext)).ToArray();

				// An item whose ParentId is neither parentId nor the id of another kept item is
				// never reached, so it is missing from the nested result.
				result = GetTree(treeItemsToReturn, parentId);
			}
			else
			{
				result = treeItems.Where(ti => ti.TreeItem.ContainsMetaLanguage(languageId)).OrderBy(ti => ti.TreeItem.GetPath(languageId))
					.Select(ti => new TreeItemModel(ti.TreeItem, languageId, httpContext)).ToArray();
			}

			return result;
		}

		internal IDictionary GetTreeItemControls(TreeItem treeItem, int languageId, IHttpContext httpContext, bool? flat)
		{
			// An item with no template, or with a template id of zero or less, has no controls and
			// yields null.
			if(treeItem.TemplateId == null || treeItem.TemplateId <= 0)
			{
				return null;
			}

			var template = TemplatesManager.Instance.GetTemplate(treeItem.TemplateId.Value);
			if(template == null)
			{
				return null;
			}

			if (!flat.HasValue || !flat.Value)
			{
				return GetTree(treeItem, template, languageId, httpContext);
			}
			else
			{
				// Only controls with loaded values appear here, whereas the nested form also lists
				// template controls that have no value, as empty models.
				return treeItem.GetValues(languageId, httpContext).GetLoadedControlValuesForApi(treeItem.GetACLEntry()).ToDictionary(kvp => kvp.Key, kvp => {
						// A value whose name matches no template control gets ControlType 0
						// instead of failing.
						template.Controls.TryGetValue(kvp.Key, out TemplateControl tc);

						return new TreeItemControlModel {
							ControlType = (byte)(tc?.ControlType ?? default),
							Date = kvp.Value.Date,
							Ident = kvp.Value.Ident,
							MetaData = kvp.Value.MetaData,
							State = kvp.Value.State,
							Text = kvp.Value.Text,
							Value = kvp.Value.Value,
						};
					});
			}
		}

		/// <summary>
		/// Top-level entries are those whose ParentId equals parentId, so a null parentId selects
		/// the items with a null ParentId.
		/// </summary>
		private List<TreeItemWithChildrenModel> GetTree(TreeItemWithChildrenModel[] allTreeItems, int? parentId)
		{
			var result = allTreeItems.Where(t => t.ParentId == parentId).ToList();

			foreach (var child in result)
			{
				FillChildren(child, allTreeItems);
			}

			return result;
		}

		/// <summary>
		/// Each call scans the whole array for this item's children and recurses into them, so the
		/// depth follows the ParentId chain.
		/// </summary>
		private void FillChildren(TreeItemWithChildrenModel treeItem, TreeItemWithChildrenModel[] allTreeItems)
		{
			treeItem.Children.AddRange(allTreeItems.Where(t => t.ParentId == treeItem.Id));

			foreach (var child in treeItem.Children)
			{
				FillChildren(child, allTreeItems);
			}
		}

		/// <summary>
		/// Roots are template controls whose ParentControlId is null, zero or less. Each root
		/// appears even without a value, as an empty model, and ToDictionary throws if two roots
		/// share a ControlName.
		/// </summary>
		private IDictionary GetTree(TreeItem treeItem, Template template, int languageId, IHttpContext httpContext)
		{
			var controlValues = treeItem.GetValues(languageId, httpContext).GetLoadedControlValuesForApi(treeItem.GetACLEntry());

			var result = template.Controls.Values.Where(tc => tc.ParentControlId.GetValueOrDefault() <= 0).Select(tc =>
			{
				controlValues.TryGetValue(tc.ControlName, out TemplateControlValue tcv);

				return tcv != null ? new { key = tc.ControlName, value = GetTreeItemControlModel(tcv, tc) }
					: new { key = tc.ControlName, value = new TreeItemControlWithChildrenModel() };
			}).ToDictionary(a => a.key, a => a.value);

			foreach (var ti in result)
			{
				FillChildren(ti.Key, ti.Value, controlValues, template.Controls);
			}

			return result;
		}

		/// <summary>
		/// Finds this control's template entry by name, then adds each template control whose
		/// ParentControlId equals its ControlId as a child keyed by name, and recurses. A child is
		/// added only when its ControlName is also a key of templateControls.
		/// </summary>
		private void FillChildren(string controlName, TreeItemControlWithChildrenModel treeItemControlModel,
			Dictionary<string, TemplateControlValue> templateControlValues,
			Dictionary<string, TemplateControl> templateControls)
		{
			templateControls.TryGetValue(controlName, out TemplateControl templateControl);

			if(templateControl != null)
			{
				var childrenNames = templateControls.Values.Where(tc => tc.ParentControlId == templateControl.ControlId)
					.Select(tc => tc.ControlName).ToArray();

				foreach (var childControlName in childrenNames)
				{
					templateControlValues.TryGetValue(childControlName, out TemplateControlValue tcv);
					templateControls.TryGetValue(childControlName, out TemplateControl tc);

					if (tc != null)
					{
						var newTreeItemControlModel = tcv != null ? GetTreeItemControlModel(tcv, tc)
							: new TreeItemControlWithChildrenModel();

						treeItemControlModel.Children[childControlName] = newTreeItemControlModel;

						FillChildren(childControlName, newTreeItemControlModel, templateControlValues, templateControls);
					}
				}
			}
		}

		/// <summary>
		/// Copies the value's fields; a null template control leaves ControlType at 0.
		/// </summary>
		private static TreeItemControlWithChildrenModel GetTreeItemControlModel(TemplateControlValue templateControlValue,
			TemplateControl templateControl)
		{
			return new TreeItemControlWithChildrenModel
			{
				ControlType = (byte)(templateControl?.ControlType ?? default),
				Date = templateControlValue.Date,
				Ident = templateControlValue.Ident,
				MetaData = templateControlValue.MetaData,
				State = templateControlValue.State,
				Text = templateControlValue.Text,
				Value = templateControlValue.Value
			};
		}
	}
}
