using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Obrovio.CMS.Http;
using Obrovio.CMS.Settings;

namespace Obrovio.CMS.Attachments
{
    /// <summary>
    /// Represents attachment grouping
    /// </summary>
    public class AttachmentGroup
    {
        /// <summary>
        /// Attachment group id
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// Associated tree item id
        /// </summary>
        public int TreeItemId { get; set; }

        /// <summary>
        /// Visibility
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Date created
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Date modified
        /// </summary>
        public DateTime DateModified { get; set; }

        /// <summary>
        /// Language titles
        /// </summary>
        public Dictionary<int, string> Languages { get; set; }

        /// <summary>
        /// Creates new instance of <see cref="AttachmentGroup"/>
        /// </summary>
        public AttachmentGroup(int treeItemId, int groupId, bool isVisible, IEnumerable<KeyValuePair<int, string>> titles, DateTime dateCreated, DateTime dateModified)
        {
            this.TreeItemId = treeItemId;
            this.GroupId = groupId;
            this.IsVisible = isVisible;
            // A null titles sequence gives an empty map, so Languages is never null after
            // construction. Duplicate language keys in titles make ToDictionary throw.
            if (titles != null)
                this.Languages = titles.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            else
                this.Languages = new Dictionary<int, string>();
            this.DateCreated = dateCreated;
            this.DateModified = dateModified;
        }

        /// <summary>
        /// Retreive base path on server
        /// </summary>
        /// <param name="httpContext"></param>
        public string GetBaseServerPath(IHttpContext httpContext)
        {
            // The configured upload path is mapped to a physical folder first, then the tree item
            // id is appended as a subfolder.
            return GetBasePath(httpContext.MapPath(Configuration.AppSettings.UploadPath), TreeItemId);
        }

        /// <summary>
        /// Retreive base path on server
        /// </summary>
        public static string GetBasePath(string path, int treeItemId)
        {
            return Path.Combine(new string[]{
                Path.Combine(path, treeItemId.ToString()),
            });
        }
    }
}
