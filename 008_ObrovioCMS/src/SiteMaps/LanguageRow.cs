using System;



namespace Obrovio.CMS.SiteMaps {

    /// <summary>
    /// SiteMap item language description
    /// </summary>
    [Serializable]
    public class LanguageRow {

        /// <summary>
        /// The ID of the SiteMap item "SiteMap_Items"."SMTI_ItemId"
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// The ID of the language "SiteMap_Items"."LNG_ID"
        /// </summary>
        public int LanguageId { get; set; }

        /// <summary>
        /// The display name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Alternative banner source
        /// </summary>
        public string Baner { get; set; }

        /// <summary>
        /// Dispaly headline
        /// </summary>
        public string Headline { get; set; }

        /// <summary>
        /// Displayed text description
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Any extra searching data
        /// </summary>
        public string Keywords { get; set; }

		/// <summary>
		/// Determines if item is visible
		/// </summary>
		public bool IsVisible { get; set; }
    }
}
