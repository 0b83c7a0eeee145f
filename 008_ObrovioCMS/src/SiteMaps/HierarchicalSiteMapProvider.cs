/*
 * Turns a site map's flat item list into ordered trees, placing each item under the item its
 * ParentItemId names and sorting siblings by Order. GetSiteMapItems returns the items unfiltered.
 * GetSiteMapItemsSingleLanguage keeps only items that have LanguageId, are visible in it and are
 * inside their validity period, and when HideTreeItemsWhenNoPermissions is set, it also requires
 * them to pass the ACL check for MembershipUser; it then projects them to SingleLanguageItemRow
 * and marks them against TreeItemId. Both read the lazily loaded SiteMap property, so set
 * LanguageId, TreeItemId and the permission settings before building.
 */
using System.Linq;
using Obrovio.CMS;
using Obrovio.Common;
using Obrovio.Common.Security;
using Obrovio.Common.Security.ACLs;
using Obrovio.CMS.Http;
namespace Obrovio.CMS.SiteMaps
{
	public class HierarchicalSiteMapProvider
	{
		/// <summary>
		/// Cached map, replaced by the SiteMap getter when the requested ids no longer match it.
		/// </summary>
		private SiteMap siteMap;

		private HierarchicalList<SingleLanguageItemRow> sirow;

		private HierarchicalList<ItemRow> items;

		private readonly IHttpContext httpContext;

		public int SiteMapId { get; private set; }
		public int? SiteMapHistoryId { get; private set; }
		public int LanguageId { get; set; }
		public int? TreeItemId { get; set; }
		public bool HideTreeItemsWhenNoPermissions { get; set; }
		public MembershipUser MembershipUser { get; set; }

		private bool CheckForACLPermissions
		{
			get { return HideTreeItemsWhenNoPermissions; }
		}

		public SiteMap SiteMap
		{
			get
			{
				// With no history id the map is loaded on first access and kept while its
				// SiteMapId matches.
				if (SiteMapHistoryId == null && (siteMap == null || siteMap.SiteMapId != SiteMapId))
				{
					siteMap = SiteMapsManager.Instance.GetSiteMap(SiteMapId);
				}
				else if (SiteMapHistoryId != null && (siteMap == null || siteMap.SiteMapId != SiteMapId || siteMap.SiteMapHistoryId != SiteMapHistoryId))
				{
					// A history id of -1 is passed on to GetSiteMap as null.
					siteMap = SiteMapsManager.Instance.GetSiteMap(SiteMapId, (SiteMapHistoryId == -1 ? null : SiteMapHistoryId));
				}

				return siteMap;
			}
		}

		public HierarchicalSiteMapProvider(int siteMapId, int languageId, IHttpContext httpContext)
		{
			this.SiteMapId = siteMapId;
			this.LanguageId = languageId;
			this.httpContext = httpContext;
		}
		public HierarchicalSiteMapProvider(int siteMapId, int languageId, int? siteMapHistoryId, IHttpContext httpContext)
		{
			this.SiteMapId = siteMapId;
			this.LanguageId = languageId;
			this.SiteMapHistoryId = siteMapHistoryId;
			this.httpContext = httpContext;
		}

		/// <summary>
		/// Indexing Languages throws if LanguageId is missing; both single-language builders check
		/// ContainsKey before calling this.
		/// </summary>
		private SingleLanguageItemRow GetSingleLanguageItemRowFromItemRow(ItemRow ir)
		{
			return new SingleLanguageItemRow()
			{
				ItemId = ir.ItemId,
				SiteMapId = ir.SiteMapId,
				SiteMapHistoryId = ir.SiteMapHistoryId,
				Baner = ir.Languages[this.LanguageId].Baner,
				Path = ir.Path,
				Name = ir.Languages[this.LanguageId].Name,
				Keywords = ir.Languages[this.LanguageId].Keywords,
				Headline = ir.Languages[this.LanguageId].Headline,
				Text = ir.Languages[this.LanguageId].Text,
				IsVisible = ir.Languages[this.LanguageId].IsVisible,
				Order = ir.Order,
				LanguageId = this.LanguageId,
				ParentItemId = ir.ParentItemId
			};
		}

		/// <summary>
		/// Items without a link, or whose link resolves to no tree item, are kept; otherwise NotSet
		/// counts as access just like Allowed, and any other state hides the item.
		/// </summary>
		private bool HasTreeItemPermissions(Link link )
		{
			if (link != null)
			{
				Pages.TreeItem treeItem = link.GetTreeItem(httpContext);
				if (treeItem != null)
				{
					var aclEntry = treeItem.GetACLEntry(this.MembershipUser);
					return (
							aclEntry.CanAccess == ACLSecurityState.Allowed ||
							aclEntry.CanAccess == ACLSecurityState.NotSet
						);
				}
			}
			return true;
		}

		private HierarchicalList<SingleLanguageItemRow> GetSingleLanguageItemsList(int parentId)
		{
			var ret = new HierarchicalList<SingleLanguageItemRow>();

			// A hidden item's whole subtree is dropped, because recursion only starts from items
			// that pass this filter. Example: siblings with Order 2 and 1 come out with the Order
			// 1 item first.
			foreach (ItemRow ir in this.SiteMap.Items.Where(i => (i.ParentItemId.HasValue && i.ParentItemId == parentId) && (i.Languages.ContainsKey(LanguageId) && i.Languages[LanguageId].IsVisible && i.IsValidPeriodToDisplay() && (!CheckForACLPermissions || HasTreeItemPermissions(i.Link)))).OrderBy(i => i.Order))
			{
				ret.Add(new HierarchicalList<SingleLanguageItemRow>.DataItem()
				{
					SubHierarchy = GetSingleLanguageItemsList(ir.ItemId),
					Value = GetSingleLanguageItemRowFromItemRow(ir)
				});
			}

			return ret;
		}

		private HierarchicalList<ItemRow> GetItemRowList(int parentId)
		{
			var ret = new HierarchicalList<ItemRow>();

			foreach (ItemRow ir in this.SiteMap.Items.Where(i => i.ParentItemId.HasValue && i.ParentItemId == parentId).OrderBy(i => i.Order))
			{
				ret.Add(new HierarchicalList<ItemRow>.DataItem()
				{
					SubHierarchy = GetItemRowList(ir.ItemId),
					Value = ir
				});
			}

			return ret;
		}

		private void SelectCurrentTreeItem(HierarchicalList<SingleLanguageItemRow> rows)
		{
			if (rows != null)
			{
				foreach (var irow in rows)
				{
					irow.Value.SelectCurrentTreeItem(this.TreeItemId);
					// Recursing into every sub-list marks rows at all depths, not just the roots.
					if (irow.HasChildren) SelectCurrentTreeItem(irow.SubHierarchy);
				}
			}
		}

		/// <summary>
		/// Rebuilds the tree and runs the selection pass on every call.
		/// </summary>
		public HierarchicalList<SingleLanguageItemRow> GetSiteMapItemsSingleLanguage()
		{
            // A new list replaces the field on each call; lists returned earlier are left
            // unchanged.
            sirow = new HierarchicalList<SingleLanguageItemRow>();

			if (this.SiteMap != null) {

				// Roots are items with no ParentItemId; they pass the same filter as children.
				foreach (ItemRow ir in this.SiteMap.Items.Where(i => i.ParentItemId == null && (i.Languages.ContainsKey(LanguageId) && i.Languages[LanguageId].IsVisible && i.IsValidPeriodToDisplay() && (!CheckForACLPermissions || HasTreeItemPermissions(i.Link)))).OrderBy(i => i.Order))
				{
					sirow.Add(new HierarchicalList<SingleLanguageItemRow>.DataItem()
					{
						SubHierarchy = GetSingleLanguageItemsList(ir.ItemId),
						Value = GetSingleLanguageItemRowFromItemRow(ir)
					});
				}

				// The rows are built afresh, so they are marked on every call, also with an
				// unchanged TreeItemId.
				this.SelectCurrentTreeItem(sirow);
			}

			return sirow;
		}

		public HierarchicalList<ItemRow> GetSiteMapItems()
		{
            items = new HierarchicalList<ItemRow>();

			// No language, visibility, period or permission filter applies here, so every item
			// reachable from a root appears; an item whose parent id names no item is never
			// reached.
			foreach (ItemRow ir in this.SiteMap.Items.Where(i => i.ParentItemId == null).OrderBy(i => i.Order))
			{
				items.Add(new HierarchicalList<ItemRow>.DataItem()
				{
					SubHierarchy = GetItemRowList(ir.ItemId),
					Value = ir
				});
			}

			return items;
		}
	}
}
