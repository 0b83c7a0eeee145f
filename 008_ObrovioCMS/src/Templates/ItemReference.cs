/*
 * Links a template control value to a tree item in one language, with its path, title, language
 * and a public full path. One constructor takes the stored control fields directly and looks up
 * the tree item by id to build the full path. The other starts from a tree item and reads path and
 * title from that item's meta for the language. The full path is the configured web path followed
 * by the item's full path for that language and HTTP context.
 */
using System;
using Obrovio.Common;
using Obrovio.CMS.Http;
using Obrovio.CMS.Pages;
using Obrovio.CMS.Settings;

namespace Obrovio.CMS.Templates
{
    internal class ItemReference : TemplateControlValue
    {
        #region Constructors

        internal ItemReference(int treeItemControlId, int treeItemId,
            string path, string title, string shortName, int languageId, string controlId, string value, DateTime? date, int? ident, bool? state, string meta, string text, IHttpContext httpContext)
            : base(controlId, languageId, value, date, ident, state, meta, text)
        {
            TreeItemControlId = treeItemControlId;
            TreeItemId = treeItemId;
            Path = path;
            Title = title;
            this.Language = Singleton<Languages>.Instance[languageId];
            ShortName = shortName;
            LanguageId = languageId;
            ControlId = controlId;

            var treeItem = Singleton<PagesManager>.Instance.GetPathItem(treeItemId);
            // If no tree item is found for the id, FullPath stays null.
            if (treeItem != null)
                FullPath = Configuration.AppSettings.WebPath + treeItem.GetFullPath(languageId, httpContext);
        }

        /// <summary>
        /// This constructor leaves TreeItemControlId and ControlId at their defaults. ShortName
        /// comes from the resolved language, not from a parameter.
        /// </summary>
        internal ItemReference(TreeItem ti, int languageId, IHttpContext httpContext)
        {
            TreeItemId = ti.TreeItemId;
            this.Language = Singleton<Languages>.Instance[languageId];
            ShortName = this.Language.ShortName;
            LanguageId = languageId;
            FullPath = Configuration.AppSettings.WebPath + ti.GetFullPath(languageId, httpContext);

            var meta = ti.GetMeta(LanguageId);
            // Without meta for this language, Path and Title stay null.
            if (meta != null)
            {
                Path = meta.Path;
                Title = meta.Title;
            }
        }

        #endregion


        #region Properties

        public int TreeItemControlId { get; private set; }

        public int TreeItemId { get; private set; }

        public string Path { get; private set; }

        public string FullPath { get; private set; }

        public string Title { get; private set; }

        public Language Language { get; private set; }

        public string ShortName { get; private set; }

        public int LanguageId { get; private set; }

        public string ControlId { get; private set; }
        #endregion
    }
}
