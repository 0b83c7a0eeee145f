using System;
using System.Collections.Generic;

namespace Obrovio.CMS.Attachments
{
    /// <summary>
    /// Represents item in attachment list
    /// </summary>
    public class AttachmentListItem
    {
        /// <summary>
        /// Item's combined id (RawItemId + languageId)
        /// E.g.: 3454_2
        /// </summary>
        public string ItemId{ get; set;}

        /// <summary>
        /// Date created
        /// </summary>
        public DateTime DateCreated{ get; set;}

        /// <summary>
        /// Date modified
        /// </summary>
        public DateTime DateModified{ get; set;}

        /// <summary>
        /// Name
        /// </summary>
        public string Name{ get; set;}

        /// <summary>
        /// Icon
        /// </summary>
        public string Icon{ get; set;}

        /// <summary>
        /// Group id
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// Raw item id, without language id
        /// </summary>
        public int RawItemId { get; set; }

        /// <summary>
        /// Item's type
        /// </summary>
        public AttachmentListItemType ItemType { get; set; }

        /// <summary>
        /// Item descriptions for languages
        /// </summary>
        public Dictionary<int, string> Languages { get; set; }

        /// <summary>
        /// Internal path
        /// </summary>
        public string InternalPath { get; set; }

        /// <summary>
        /// Language Id
        /// </summary>
        public int LanguageId { get; set; }
        
        /// <summary>
        /// Is visible flag
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Item order
        /// </summary>
        public int Order { get; set; }
    }
}
