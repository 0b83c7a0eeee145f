using System;
using System.Collections.Generic;



namespace Obrovio.CMS.SiteMaps {

    /// <summary>
    /// Base SiteMap tree item
    /// </summary>
    public class ItemRow : IItemRow {

		#region Fields
        private Link link;
		#endregion



        #region Public properties

        /// <summary>
        /// The ID of the item for all languages
        /// Inner value "_ItemId" from table "SiteMap_Items" concat with inner value "_ItemId" from table "SMTI_Languages"
        /// </summary>
        public virtual int ItemId { get; set; }

        /// <summary>
        /// The ID of the binded sitemap from table "SiteMaps"
        /// </summary>
        public virtual int SiteMapId { get; set; }

        /// <summary>
        /// The ID of the SiteMap version from table "SiteMaps"
        /// </summary>
        public virtual int SiteMapHistoryId { get; set; }

        /// <summary>
        /// Serialized Link object
        /// Example:
        /// string path = "<href>/style/style1.css</href><target>_blank</target><rel></rel><title>Test</title>";
        /// </summary>
        public virtual string Path { get; set; }

        /// <summary>
        /// The ID of the parent SiteMap item -> "SiteMap_Items"."SMTI_ItemId"
        /// </summary>
        public virtual int? ParentItemId { get; set; }

        /// <summary>
        /// Item order
        /// </summary>
        public virtual int Order { get; set; }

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
        /// SiteMap item languages description
        /// Key: LanguageID
        /// Value: LanguageRow object
        /// </summary>
        public virtual Dictionary<int, LanguageRow> Languages { get; set; }
        #endregion


        #region Public methods


        /// <summary>
        /// Check the end date of display
        /// </summary>
        /// <returns>
        /// True - date period is valid
        /// False - date period is invalid
        /// </returns>
        public bool IsValidPeriodToDisplay()
        {
            // A null bound leaves that side open; both set means strictly after ValidFrom and
            // strictly before ValidTo, using local time.
            var fromValid = true;
            var toValid = true;
            
            if (ValidFrom != null)
                fromValid = DateTime.Now > ValidFrom.Value;
            
            if (ValidTo != null)
                toValid = DateTime.Now < ValidTo.Value;

            return fromValid && toValid;
        }

        public Link Link
        {
            get
            {
                // Deserializes again whenever the cached link's Href no longer equals Path, so a
                // changed Path is picked up on the next read.
                if (this.link == null || this.link.Href != this.Path)
                    this.link = Link.SimpleDeserialize(this.Path);

                return this.link;
            }
        }
        /// <summary>
        /// Copies the link's Href back into Path when it was changed through the cached link.
        /// </summary>
        internal void SynchronizeLinks()
        {
            if (this.link != null)
            {
                if (string.Compare(this.Path, this.link.Href) != 0)
                    this.Path = this.link.Href;
            }
        }



        /// <summary>
        /// Parent SiteMap item
        /// </summary>
        public virtual ItemRow Parent { get; internal set; }
        #endregion

    }
}
