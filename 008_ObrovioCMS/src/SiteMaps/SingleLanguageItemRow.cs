using System;
using Obrovio.CMS.Pages;
using Obrovio.Common;

namespace Obrovio.CMS.SiteMaps
{
    /// <summary>
	/// SiteMap tree item
	/// </summary>
	public class SingleLanguageItemRow : LanguageRow, IItemRow {

		#region Fields
		/// <summary>
		/// The remembered tree item id lets a later Path change redo the selection against the new
		/// link.
		/// </summary>
		private string _path;
        private Link _link;
		private int? _currentTreeItemId;
		private bool selected;
		#endregion



        #region Public properties

        /// <summary>
        /// The ID of the binded sitemap from table "SiteMaps"
        /// </summary>
        public int SiteMapId { get; set; }

        /// <summary>
        /// The ID of the SiteMap version from table "SiteMaps"
        /// </summary>
        public int SiteMapHistoryId { get; set; }

        /// <summary>
        /// The ID of the parent SiteMap item -> "SiteMap_Items"."SMTI_ItemId"
        /// </summary>
        public int? ParentItemId { get; set; }

        /// <summary>
        /// Item order
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Item Start validity date
        /// Can Retrieve null
        /// </summary>
        public virtual DateTime? ValidFrom { get; set; }

        /// <summary>
        /// Item End validity date
        /// Can Retrieve null
        /// </summary>
        public virtual DateTime? ValidTo { get; set; }

        /// <summary>
        /// Serialized Link object
        /// </summary>
        public string Path 
		{ 
			get
			{
				return _path;
			}
			set
			{
				_path = value;
				// A new Path replaces the link and reruns selection, so Selected stays consistent
				// with the current path.
				_link = new Link(_path, "", "", "");

				if (_currentTreeItemId != null) 
					SelectCurrentTreeItem(_currentTreeItemId.Value);
			}
		}

		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				if (this.selected != value)
					this.selected = value;
			}
		}
		#endregion

		#region Public methods
		
		public Link GetLink()
		{
			if (_link == null)
				_link = new Link(Path, "", "", "");

			return _link;
		}

		/// <summary>
		/// Check if items is the current one and open parents if needed
		/// </summary>
		public void SelectCurrentTreeItem(int? treeItemId)
		{
			// Cleared first so a row never keeps a stale selection when the id changes or is null.
			this.Selected = false;
			_currentTreeItemId = treeItemId;

			if (treeItemId != null)
			{
				int? currentTreeItemIdInRow = GetLink().GetTreeItemId();
				if (currentTreeItemIdInRow != null)
				{
					if (currentTreeItemIdInRow.Value == _currentTreeItemId.Value)
					{
						this.Selected = true;
					}
					else
					{

						var ti = PagesManager.Instance.GetPathItem(currentTreeItemIdInRow.Value);
						if (ti != null && ti.IsFolder)
						{
							var currentTi = PagesManager.Instance.GetPathItem(treeItemId.Value);
							if (currentTi != null && currentTi.Parent != null)
								this.SelectCurrentTreeItem(currentTi.Parent.TreeItemId);
						}
					}
				}
			}
		}
		#endregion




	}
}
