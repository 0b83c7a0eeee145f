using System;

using Obrovio.Common;



namespace Obrovio.CMS.SiteMaps {
	/// <summary>
	/// Options for serializing to SiteMap list item Sort attribute
	/// </summary>
	[Serializable]
	public class SitemapListOptions : SerializableBase {


		/// <summary>
		/// .Inner SiteMap ID to search in
		/// </summary>
		public int? SiteMapId { get; set; }


		/// <summary>
		/// .Tag for readable over </option>.Text
		/// </summary>
		public SitemapListItemType DisplayKey { get; set; }


		/// <summary>
		/// .Tag for value over </option>.Value. Just place this value from DisplayKey
		/// </summary>
		public SitemapListItemType ValueKey { get; set; }



		/// <summary>
		/// By default the option text shows the item name, the value holds the item id, and no site
		/// map is chosen.
		/// </summary>
		public SitemapListOptions()
		{
			this.SiteMapId = null;
			this.DisplayKey = SitemapListItemType.Name;
			this.ValueKey = SitemapListItemType.SiteMapItemId;
		}

	}
}
