/*
 * Models one node of a CMS page tree, holding per-language path and meta entries in
 * PathAndMetaInfo objects. The factory CreateFrom builds a whole subtree from a flat list of rows
 * by matching each row's ParentItemId. Each node subscribes to the PagesManager HierarchyChanged
 * event in its constructor to keep its parent link and child array in step with moves, and
 * unsubscribes in Dispose. URL paths, SSL requirement, visibility and ACL entries are all found by
 * walking the Parent chain upward. The node can also export itself, its ACL, its meta and
 * optionally its template values to XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.CMS.Pages.TreeItems;
using Obrovio.CMS.Http;
using Obrovio.CMS.Pages;
using Obrovio.CMS.DAL;
using Obrovio.CMS.Templates;
using Obrovio.Common;
using Obrovio.CMS.Xml;
using Obrovio.Common.Security;
using Obrovio.Common.Security.ACLs;
using Obrovio.CMS.Security;
using System.Xml.Linq;

namespace Obrovio.CMS.Pages
{
    /// <summary>
    /// TreeItem Informations
    /// </summary>
    /// 
    public class PathAndMetaInfo : ICmsXmlSerializable
    {
        /// <summary>
        /// Per-language path and header meta of one tree item; Title, Description, Keywords and
        /// Meta are plain wrappers over these backing fields.
        /// </summary>
        protected string description;
        protected string meta;
        protected string title;
        protected string? keywords;

        public PathAndMetaInfo()
        {

        }

        /// <summary>
        /// The Published flag comes from the caller, and Enabled is always set to true here
        /// whatever the source data holds; the public parameterless constructor leaves Enabled
        /// false.
        /// </summary>
        internal PathAndMetaInfo(string path, string? title, string? description, string? keywords, int languageID, string? meta, bool published)
        {
            this.Path = path;
            this.Title = title;
            this.Description = description;
            this.Keywords = keywords;
            this.LanguageID = languageID;
            this.meta = meta;
            this.Published = published;
            this.Enabled = true;
        }

        /// <summary>
        /// Language Version path
        /// </summary>
        public string Path { get; set; }
        public string? Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        public string? Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
        public string? Keywords
        {
            get
            {
                return keywords;
            }
            set
            {
                keywords = value;
            }
        }

        /// <summary>
        /// A reference to Language.ID in the database
        /// </summary>
        public int LanguageID { get; set; }

        /// <summary>
        /// Is Page Meta enabled for actual language?
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Is Page Meta Published for actual language?
        /// </summary>
        public bool Published { get; set; }

        /// <summary>
        /// Meta string to add to header
        /// </summary>
        public string? Meta
        {
            get
            {
                return meta;
            }
            set
            {
                meta = value;
            }
        }

        #region ICmsXmlSerializable Members
        /// <summary>
        /// Writes one Language element with Id, the language short name, Enabled and Published as
        /// attributes, then Path, Title, Description, Keywords and Meta as child elements, and
        /// closes the element.
        /// </summary>
        void ICmsXmlSerializable.WriteXml(Exporter xmlExporter)
        {
            xmlExporter.WriteStartElement("Language");
            xmlExporter.WriteAttribute("Id", LanguageID);
            xmlExporter.WriteAttribute("Name", Singleton<Languages>.Instance.GetLanguageShortNameById(LanguageID));
            xmlExporter.WriteAttribute("Enabled", Enabled);
            xmlExporter.WriteAttribute("Published", Published);

            xmlExporter.WriteElement("Path", Path);
            xmlExporter.WriteElement("Title", Title);
            xmlExporter.WriteElement("Description", Description);
            xmlExporter.WriteElement("Keywords", Keywords);
            xmlExporter.WriteElement("Meta", Meta); xmlExporter.WriteEndElement();                    
        }
        /// <summary>
        /// Importing is not supported for this type, so any import path that reaches this entry
        /// ends in NotSupportedException.
        /// </summary>
        void ICmsXmlSerializable.ReadXml(Importer xmlImporter)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    public class TreeItem : IDisposable
    {
        /// <summary>
        /// Set by the factory and repointed by the hierarchy handler; a null value marks a root
        /// item, which the path and ACL walks use as their stop condition.
        /// </summary>
        private TreeItem? parent;
        /// <summary>
        /// Language entries of this item, reached through the PathAndMetaInfo property; most
        /// lookups dereference it with the null-forgiving operator, so it must be assigned before
        /// they are called.
        /// </summary>
        private List<PathAndMetaInfo>? meta;
        private DateTime metaLastRead;

        private int treeItemId;
        private int? defaultItemId;
        private bool isVisible;
        private bool isRequireSSL;
        private int? templateId;
        private int? folderTemplateId;
        private TreeItemType itemType;
        private bool blockUserEdit;
        private int? bindedId;
        private string? icon;

        /// <summary>
        /// Direct children; built recursively by CreateFrom and then patched in place when items
        /// move between parents.
        /// </summary>
        private TreeItem[]? items;
        private DateTime dateCreated, dateModified;

        private DateTime? validFrom;
        private DateTime? validTo;
        private int? workflowId;

        private string? name;
        private string? componentName;

        private int treeItemHistoryId;
        private int publishedTreeItemHistoryId;

        private DateTime historyCreated;
        private int userId;
        private string login;
        private int clientIp;

        /// <summary>
        /// Every instance, including temporary ones, registers with the PagesManager singleton
        /// here, so each one stays referenced by that event until IDisposable.Dispose removes the
        /// handler.
        /// </summary>
        protected TreeItem()
        {
            Singleton<PagesManager>.Instance.HierarchyChanged += new EventHandler<PagesManager.TreeItemHierarchyChangedEventArgs>(TreeItems_HierarchyChanged);
        }

        /// <summary>
        /// Handles a move of any item in the tree, and each node checks whether it is the moved
        /// item, the new parent or the old parent. Only one branch runs, so when the old and new
        /// parent are the same node only the add branch executes.
        /// </summary>
        private void TreeItems_HierarchyChanged(object? sender, PagesManager.TreeItemHierarchyChangedEventArgs e)
        {
            PagesManager pm = (PagesManager)sender!;

            if (e.TreeItemId == TreeItemId)
            {
                // This node is the one that moved: fetch its new parent from the manager, or
                // become a root when no new parent is given.
                if (e.NewParentId.HasValue)
                    parent = pm.GetPathItem(e.NewParentId.Value);
                else
                    parent = null;
            }
            else if (e.NewParentId.HasValue && e.NewParentId.Value == TreeItemId)
            {
                // This node is the new parent: the moved item is appended, and Union drops it if
                // the same instance is already present under the default equality of TreeItem.
                items = items!.Union<TreeItem>(new TreeItem[] { pm.GetPathItem(e.TreeItemId) }).ToArray();
            }
            else if (e.OldParentId.HasValue && e.OldParentId.Value == TreeItemId && items != null)
            {
                // This node is the old parent: keep every child except the one whose id matches
                // the moved item.
                items = items.Where(
                    (TreeItem ti) =>
                    {
                        return !(ti.TreeItemId == e.TreeItemId);
                    }).ToArray<TreeItem>();
            }
        }

        internal List<PathAndMetaInfo>? PathAndMetaInfo
        {
            get
            {
                return meta;
            }
            set
            {
                // Stamps the moment the list was assigned before storing it.
                metaLastRead = DateTime.Now;
                meta = value;
            }
        }

        #region Methods

        /// <summary>
        /// Finds the language in which referencePath names this item, comparing without regard to
        /// case and only among published entries. With an explicit language it confirms that
        /// language or returns null; without one it prefers the user's language, then the site
        /// default, then the first match.
        /// </summary>
        public int? FindPathLanguageId(int? languageId, string referencePath, IHttpContext httpContext)
        {
            if(languageId.HasValue)
            {
                // Both checks must hold: the path in that language matches, and an entry for that
                // language is published; otherwise the method falls through to null.
                if (string.Compare(GetPath(languageId.Value), referencePath, true) == 0 && PathAndMetaInfo.Any((m) => m.Published && m.LanguageID == languageId))
                    return languageId.Value;
            }
            else
            {
                // Example: entries for languages 1 and 2 both publish the path "contact"; if the
                // user language is 2, the next filter keeps that one and 2 is returned.
                var alt = PathAndMetaInfo.Where((m) => m.Published && string.Compare(m.Path, referencePath, true) == 0);
                if (alt.Count() > 0)
                {
                    // The user language wins when set; only when it is null is the default
                    // language for the request used.
                    var uli_default = alt.Where(m => m.LanguageID == (httpContext.UserLanguageId ?? Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext)));
                    if (uli_default.Count() > 0)
                    {
                        return uli_default.First().LanguageID;
                    }
                    else
                    {
                        // No match in the preferred language, so the first matching entry in list
                        // order decides.
                        return alt.First().LanguageID;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a slash-separated path from the root down to this item; an item with no path in
        /// the requested language borrows the first non-blank path from any language. Example: root
        /// "shop" and child with paths only in another language, say "produkte", gives
        /// "/shop/produkte".
        /// </summary>
        internal string? GetFullNonEmptyPath(int languageId)
        {
            string? path = GetPath(languageId);

            if (string.IsNullOrWhiteSpace(path))
                path = PathAndMetaInfo!.Where(m => !string.IsNullOrWhiteSpace(m.Path)).Select(m => m.Path).FirstOrDefault();

            // The root adds the leading slash; each lower level appends "/" plus its own segment
            // to its parent's result.
            if (parent == null)
            {
                return "/" + path;
            }
            else
            {
                string? parentpath = parent.GetFullNonEmptyPath(languageId);
                return parentpath + "/" + path;
            }
        }

        /// <summary>
        /// Resolves the public URL path of this item for a language. Admin resolution simply joins
        /// raw segments up to the root; site resolution maps the site base item and the home page
        /// to short forms and lets a parent's default child share the parent's URL.
        /// </summary>
        internal string? GetFullPath(int languageId, bool adminResolve, bool firstPath, SiteItem siteItem, IHttpContext httpContext)
        {
            // Admin resolution ignores siteItem and firstPath at this level and recurses through
            // the overload that looks up the current site again.
            if (adminResolve)
            {
                if (parent == null)
                    return "/" + GetPath(languageId);
                else
                    return EnsureEndsWithSlash(parent.GetFullPath(languageId, adminResolve, false, httpContext)) + GetPath(languageId);
            }
            else
            {
                // The site's base item always resolves to "/" in every language, checked before
                // any parent logic.
                if (siteItem.BaseTreeItemId.HasValue)
                {
                    if (TreeItemId == siteItem.BaseTreeItemId.Value)
                    {
                        return "/";
                    }
                }

                // Root items: the home page becomes "/" in the site default language and "/" plus
                // the language short name otherwise, e.g. "/en"; any other root becomes "/" plus
                // its own segment.
                if (parent == null)
                {
                    if (siteItem.GetHomePageId(httpContext).HasValue && TreeItemId == siteItem.GetHomePageId(httpContext)!.Value)
                    {
                        if (languageId != siteItem.DefaultLanguageId)
                            return "/" + Singleton<Languages>.Instance.GetLanguageShortNameById(languageId);
                        else
                            return "/";
                    }
                    else
                        return "/" + GetPath(languageId, firstPath, siteItem);
                }
                else if (parent.DefaultItemId.HasValue && parent.DefaultItemId.Value == TreeItemId)
                {
                    // This item is its parent's default child, so it takes the parent's URL with
                    // firstPath true. Example: root "news" with default child "index" resolves to
                    // "/news", not "/news/index".
                    return parent.GetFullPath(languageId, adminResolve, true, siteItem, httpContext);
                }
                else
                {
                    // Ordinary child: the parent is resolved with firstPath false, so only the
                    // segment at the starting item can carry the language suffix. Example: parent
                    // "/news" and child "archive" give "/news/archive".
                    string? par = parent.GetFullPath(languageId, adminResolve, false, siteItem, httpContext);
                    return EnsureEndsWithSlash(par) + GetPath(languageId, firstPath, siteItem);
                }
            }
        }

        /// <summary>
        /// Looks up the current site for the request and delegates to the overload that takes a
        /// SiteItem.
        /// </summary>
        internal string? GetFullPath(int languageId, bool adminResolve, bool firstPath, IHttpContext httpContext)
        {
            SiteItem currentSiteItem = Singleton<SitesManager>.Instance.GetCurrentSite(httpContext)!;
            return GetFullPath(languageId, adminResolve, firstPath, currentSiteItem, httpContext);
        }

        /// <summary>
        /// The application's backend flag chooses admin resolution, and the path starts with
        /// firstPath set to true.
        /// </summary>
        public string? GetFullPath(int languageId, IHttpContext httpContext)
        {
            return GetFullPath(languageId, ApplicationConfiguration.Current.IsBackend, true, httpContext);
        }

        /// <summary>
        /// Picks a language on its own: the default language when it is among the published
        /// languages, else the first published one in the global language order.
        /// </summary>
        internal string? GetFullPath(IHttpContext httpContext)
        {
            Language[] coll = GetUsedLanguages(false);
            if (coll != null && coll.Length != 0)
            {
                int languageId = 0;
                // GetUsedLanguages follows the order of the global language list, so coll[0] is
                // the earliest published language there, not the first meta entry.
                if (coll.Contains(Singleton<Languages>.Instance.GetDefaultLanguage(httpContext)))
                    languageId = Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext);
                else
                    languageId = coll[0].LanguageId;

                return GetFullPath(languageId, ApplicationConfiguration.Current.IsBackend, true, httpContext);
            }
            else
            {
                // With no published language the method returns the first entry's raw segment, not
                // a full path, or an empty string when there are no entries.
                PathAndMetaInfo pmi = this.PathAndMetaInfo!.FirstOrDefault();
                if (pmi != null)
                    return pmi.Path;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Null becomes "/" and any string gets one trailing slash unless it already ends with one,
        /// so joining a parent path never doubles the separator.
        /// </summary>
        private string EnsureEndsWithSlash(string? path)
        {
            if (path == null)
                path = "";

            if (!path.EndsWith("/"))
            {
                path += "/";
            }

            return path;
        }

        /// <summary>
        /// Reports whether any two language entries share a path, ignoring case, by comparing every
        /// ordered pair; with zero or one entry it returns false.
        /// </summary>
        public bool HasEqualNameInMultipleLanguages()
        {
            int i, j = 0;
            List<string> listPath = this.PathAndMetaInfo!.Select(m => m.Path).ToList();

            if (listPath.Count > 1)
            {
                for (i = 0; i < listPath.Count; i++)
                {
                    for (j = 0; j < listPath.Count; j++)
                    {
                        if (i == j) continue;
                        // string.Compare treats two nulls as equal, so two entries with null paths
                        // also count as a shared name.
                        if (string.Compare(listPath[i], listPath[j], true) == 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a language suffix only at the item where resolution starts, and only when another
        /// language uses the same segment. Example: "contact" used in two languages, requested in a
        /// non-default language with short name "de", gives "contact/DE".
        /// </summary>
        private string? GetPath(int languageId, bool firstPath, SiteItem currentSiteItem)
        {
            // A null site counts as non-default, so the suffix is added whenever names collide.
            if (firstPath)
                if (HasEqualNameInMultipleLanguages() && (currentSiteItem == null || (currentSiteItem != null && (languageId != currentSiteItem.DefaultLanguageId))))
                    return GetPath(languageId) + "/" + Singleton<Languages>.Instance.GetLanguageShortNameById(languageId).ToUpper();

            return GetPath(languageId);
        }

        /// <summary>
        /// Returns the path of the first entry for the language, or null when the item has no entry
        /// in it.
        /// </summary>
        public string? GetPath(int languageId)
        {
            PathAndMetaInfo? pmi = PathAndMetaInfo!.FirstOrDefault<PathAndMetaInfo>(m => m.LanguageID == languageId);
            if (pmi != null)
                return pmi.Path;

            return null;
        }

        /// <summary>
        /// An empty entry list short-circuits to an empty array. Otherwise the result lists
        /// languages from the global list that have a matching entry, published ones only unless
        /// includeNotPublished is true.
        /// </summary>
        public Language[] GetUsedLanguages(bool includeNotPublished = false)
        {
            if(this.PathAndMetaInfo!.Count == 0)
            {
                return Array.Empty<Language>();
            }

            return Singleton<Languages>.Instance.LanguageItems.Where(l => PathAndMetaInfo!.Any(
                m => m.LanguageID == l.LanguageId && (m.Published || includeNotPublished)))
                .ToArray();
        }

        public bool ContainsMetaLanguage(int languageId)
        {
            return PathAndMetaInfo!.Any( m => m.LanguageID == languageId);
        }

        public PathAndMetaInfo? GetMeta(int languageId)
        {
            return PathAndMetaInfo!.FirstOrDefault(m => m.LanguageID == languageId);
        }

        internal List<PathAndMetaInfo>? GetMeta()
        {
            return PathAndMetaInfo!.ToList();
        }

        /// <summary>
        /// Chooses the language the same way as GetFullPath(httpContext) and returns its entry, or
        /// the first entry of the list when that lookup fails; null when no language is published.
        /// </summary>
        internal PathAndMetaInfo? GetDefaultMeta(IHttpContext httpContext)
        {
            Language[] coll = GetUsedLanguages(false);
            if (coll != null && coll.Length != 0)
            {
                int languageId = 0;
                if (coll.Contains(Singleton<Languages>.Instance.GetDefaultLanguage(httpContext)))
                    languageId = Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext);
                else
                    languageId = coll[0].LanguageId;

                PathAndMetaInfo? pmi = PathAndMetaInfo!.FirstOrDefault(pmi => pmi.LanguageID == languageId);
                if (pmi != null)
                    return pmi;
                else
                    return this.PathAndMetaInfo![0];
            }
            return null;
        }

        /// <summary>
        /// Folders carry no template values, so they always yield null; pages read the values from
        /// the database source keyed by this item's id.
        /// </summary>
        public TemplateDataItem? GetValues(int languageId, IHttpContext httpContext)
        {
            if (!IsFolder)
                return Singleton<TemplatesDataAccess>.Instance.GetControlsValues(TemplateDataSourceKey.CreateDatabase(TreeItemId), languageId, httpContext, false, null);
            else
                return null;
        }

        #endregion

        #region Properties

        public TreeItem? Parent
        {
            get
            {
                return parent;
            }
        }

        public int TreeItemId
        {
            get
            {
                return treeItemId;
            }
        }

        public int? DefaultItemId
        {
            get
            {
                return defaultItemId;
            }
            set
            {
                defaultItemId = value;
            }
        }

        public bool IsFolder
        {
            get
            {
                return itemType == TreeItemType.Folder;
            }
        }

        public bool IsVisibleFlag
        {
            get
            {
                return isVisible;
            }
        }

        /// <summary>
        /// An item counts as visible only when its own flag is set and the current moment falls
        /// inside its validity window.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return IsVisibleFlag && IsValidNow;
            }
        }

        public bool IsRequireSSL
        {
            get
            {
                return isRequireSSL;
            }
        }

        public int? TemplateId
        {
            get
            {
                return templateId;
            }
        }

        public int? FolderTemplateId
        {
            get
            {
                return folderTemplateId;
            }
        }

        public TreeItemType ItemType
        {
            get
            {
                return itemType;
            }
        }

        public string TypeName
        {
            get;
            private set;
        }

        public bool BlockUserEdit
        {
            get
            {
                return blockUserEdit;
            }
        }

        public int? BindedId
        {
            get
            {
                return bindedId;
            }
        }

        public string? Icon
        {
            get
            {
                return icon;
            }
        }

        public TreeItem[]? Items
        {
            get
            {
                return items;
            }
        }

        public DateTime DateCreated
        {
            get
            {
                return dateCreated;
            }
        }
        public DateTime DateModified
        {
            get
            {
                return dateModified;
            }
        }

        public int TreeItemHistoryId
        {
            get
            {
                return treeItemHistoryId;
            }
            set
            {
                treeItemHistoryId = value;
            }
        }

        public int PublishedTreeItemHistoryId
        {
            get
            {
                return publishedTreeItemHistoryId;
            }
            set
            {
                publishedTreeItemHistoryId = value;
            }
        }

        public DateTime? ValidFrom
        {
            get
            {
                return validFrom;
            }
            internal set
            {
                validFrom = value;
            }
        }

        public DateTime? ValidTo
        {
            get
            {
                return validTo;
            }
            internal set
            {
                validTo = value;
            }
        }

        public int? WorkflowId
        {
            get
            {
                return workflowId;
            }
            internal set
            {
                workflowId = value;
            }
        }
        public string? Name
        {
            get
            {
                return name;
            }
            internal set
            {
                name = value;
            }
        }
        public string? ComponentName
        {
            get
            {
                return componentName;
            }
            internal set
            {
                componentName = value;
            }
        }

        public DateTime HistoryCreated
        {
            get
            {
                return historyCreated;
            }
        }
        public int UserId
        {
            get
            {
                return userId;
            }
        }
        public string Login
        {
            get
            {
                return login;
            }
        }
        public int ClientIp
        {
            get
            {
                return clientIp;
            }
        }
        #endregion
        #region Extended Properties
        /// <summary>
        /// If one of current parent has "requireSSL" = true, thsi is true.
        /// </summary>
        public bool RequireSSL
        {
            get
            {
                // Recursive: true if this item or any ancestor sets its own SSL flag, so setting
                // it on a folder covers its whole subtree.
                return isRequireSSL || (Parent != null && Parent.RequireSSL);
            }
        }

        /// <summary>
        /// Check if item publish period is valid now.
        /// </summary>
        public bool IsValidNow
        {
            get
            {
                // Each bound is open when null. A start in the future or an end in the past makes
                // the item invalid, compared against local DateTime.Now.
                if (ValidFrom != null)
                {
                    if (ValidFrom > DateTime.Now)
                        return false;
                }
                if (ValidTo != null)
                {
                    if (ValidTo < DateTime.Now)
                        return false;
                }
                return true;
            }
        }

        public TreeItem[]? ParentItems
        {
            get
            {
                // Ancestors ordered from nearest parent to root; a root item yields an empty
                // array.
                List<TreeItem> parentItems = new ();

                TreeItem? ti = this;
                while (ti.Parent != null)
                {
                    parentItems.Add(ti.Parent);
                    ti = ti.Parent!;
                }

                return parentItems.ToArray();
            }
        }

        public ACLEntry? GetACLEntry()
        {
            MembershipUser? mu = ApplicationContext.Current.MembershipProvider.GetUser();

            return GetACLEntry(mu);
        }

        /// <summary>
        /// Asks the ACL manager for this single item's entry for the given roles; no inherited
        /// entries are involved here.
        /// </summary>
        private ACLEntry? GetACLEntryInternal(int[]? roles)
        {
            if (ApplicationContext.Current.ACLManager.GetACLEntry((byte)CmsObjectType.TreeItem, TreeItemId, (byte)ApplicationContext.Current.MembershipProvider.ApplicationID, roles, out ACLEntry? ae))
                return ae;

            return null;
        }

        /// <summary>
        /// Gathers ACL entries from this item and every ancestor up to the root. Several are
        /// combined with ACLEntry.Sum, a single one is returned as is, and none falls back to the
        /// manager's default for the user.
        /// </summary>
        public ACLEntry? GetACLEntry(MembershipUser? mu)
        {
            List<ACLEntry> ael = new ();

            int[]? roles;
            // A null user is matched as the role array with one element whose value is 0.
            if (mu != null)
                roles = mu.RoleIDs;
            else
                roles = new int[1];

            TreeItem? ti = this;
            while (ti != null)
            {
                ACLEntry? ae = ti.GetACLEntryInternal(roles);
                if (ae != null)
                    ael.Add(ae);

                ti = ti.Parent;
            }

            // Sum receives the entries ordered from this item up to the root.
            if (ael.Count > 1)
            {
                ACLEntry aeSum = ACLEntry.Sum(ael);
                return aeSum;
            }
            else if (ael.Count == 1)
            {
                return ael[0];
            }

            return Singleton<PagesManager>.Instance.GetDefaultACLEntry(mu);
        }

        #endregion

        #region Delegates

        public delegate void EventOnCreateTreeItem(int treeItemId, TreeItem treeItem);
        #endregion

        #region Factory Methods
        /// <summary>
        /// Builds one TreeItem per row under the given parent; table is the full row set that each
        /// call searches for grandchildren.
        /// </summary>
        internal static TreeItem[] CreateArrayFrom(TreeItem parent, List<TreeItemRow> table, IEnumerable<TreeItemRow> rows, EventOnCreateTreeItem OnCreatePathItem)
        {
            return rows.Select(row => CreateFrom(parent, table, row, OnCreatePathItem)).ToArray();
        }

        /// <summary>
        /// Builds an item from its row and recurses into its children before returning. Each level
        /// scans the whole table for rows whose ParentItemId matches. The callback runs after the
        /// children are built, so it fires for descendants before their ancestor.
        /// </summary>
        internal static TreeItem CreateFrom(TreeItem parent, List<TreeItemRow> table, TreeItemRow row, EventOnCreateTreeItem OnCreateTreeItem)
        {
            TreeItem tmp;
            // A. caricamento dei dati comuni
            int entryID = row.TreeItemId;

            // Link rows become TreeItemRedirect built from the row's display options; all other
            // types become a plain TreeItem. Both set the same fields, and IsRequireSSL is
            // dereferenced, so it must have a value.
            switch (row.ItemType)
            {
                case TreeItemType.Link:
                    tmp = new TreeItemRedirect(row.DisplayOptions!)
                    {
                        parent = parent,
                        treeItemId = entryID,
                        defaultItemId = row.DefaultItemId,
                        itemType = row.ItemType,
                        blockUserEdit = row.BlockUserEdit,
                        bindedId = row.BindedId,
                        isVisible = row.IsVisibleFlag,
                        isRequireSSL = row.IsRequireSSL!.Value,
                        templateId = row.TemplateId,
                        folderTemplateId = row.FolderTemplateId,

                        dateCreated = row.DateCreated,
                        dateModified = row.DateModified,

                        TypeName = row.TypeName!,
                        icon = row.Icon,

                        validFrom = row.ValidFrom,
                        validTo = row.ValidTo,
                        workflowId = row.WorkflowId,

                        name = row.Name,
                        componentName = row.ComponentName,

                        treeItemHistoryId = row.TreeItemHistoryId,
                        publishedTreeItemHistoryId = row.PublishedTreeItemHistoryId,
                        historyCreated = row.HistoryCreated,
                        userId = row.UserId,
                        login = row.Login!,
                        clientIp = row.ClientIp
                    };
                    break;
                default:
                    tmp = new TreeItem()
                    {
                        parent = parent,
                        treeItemId = entryID,
                        defaultItemId = row.DefaultItemId,
                        itemType = row.ItemType,
                        blockUserEdit = row.BlockUserEdit,
                        bindedId = row.BindedId,
                        isVisible = row.IsVisibleFlag,
                        isRequireSSL = row.IsRequireSSL!.Value,
                        templateId = row.TemplateId,
                        folderTemplateId = row.FolderTemplateId,
                        validFrom = row.ValidFrom,
                        validTo = row.ValidTo,
                        workflowId = row.WorkflowId,
                        name = row.Name,
                        componentName = row.ComponentName,
                        dateCreated = row.DateCreated,
                        dateModified = row.DateModified,

                        TypeName = row.TypeName!,
                        icon = row.Icon,

                        treeItemHistoryId = row.TreeItemHistoryId,
                        publishedTreeItemHistoryId = row.PublishedTreeItemHistoryId,
                        historyCreated = row.HistoryCreated,
                        userId = row.UserId,
                        login = row.Login!,
                        clientIp = row.ClientIp
                    };
                    break;
            }

            // B. creazione della lista dei linguaggi in cui l'oggetto è presente
            tmp.PathAndMetaInfo =
                XElement.Parse(row.LanguagesString!).Nodes().Select(n => n is XElement ? n as XElement : null).
                Select(n => new PathAndMetaInfo(n!.Attribute("Path")!.Value, n.Attribute("Title") != null ? n.Attribute("Title")!.Value : string.Empty, n.Attribute("Description") != null ? n.Attribute("Description")!.Value : string.Empty, n.Attribute("Keywords") != null ? n.Attribute("Keywords")!.Value : string.Empty, int.Parse(n!.Attribute("Id")!.Value), n.Attribute("Meta") != null ? n.Attribute("Meta")!.Value : string.Empty, n!.Attribute("IsEnabled") != null && n.Attribute("IsEnabled")!.Value == "1")).ToList().
                Where(pmi => (!tmp.IsFolder || pmi.Published) && ((pmi.Published || !string.IsNullOrEmpty(pmi.Path)) || (!string.IsNullOrEmpty(pmi.Title)))).ToList();

            // C. caricamento dei figli
            tmp.items = CreateArrayFrom(tmp, table, table.Where(tir => tir.ParentItemId == row.TreeItemId), OnCreateTreeItem);

            // D. invoco l'evento
            if (OnCreateTreeItem != null)
                OnCreateTreeItem(entryID, tmp);

            // The language list comes from the row's XML string. Each child element must carry
            // Path and Id attributes, and missing Title, Description, Keywords or Meta become
            // empty strings. Published is true only when IsEnabled is the text "1". Folders keep
            // only published entries; other items keep entries that are published, have a path, or
            // have a title.
            return tmp;
        }

        /// <summary>
        /// Builds a detached page with no parent, no children and an empty language list for the
        /// given template and database id; userId and clientIp are set to -1 and the timestamps to
        /// the current time.
        /// </summary>
        internal static TreeItem CreateTemporary(int templateId, int databaseId)
        {
            TreeItem ti = new ()
            {
                parent = null,
                treeItemId = databaseId,
                defaultItemId = null,
                itemType = TreeItemType.Page,
                blockUserEdit = false,
                bindedId = null,
                isVisible = true,
                isRequireSSL = false,
                templateId = templateId,
                folderTemplateId = null,
                dateCreated = DateTime.Now,
                dateModified = DateTime.Now,

                PathAndMetaInfo = new List<PathAndMetaInfo>(),

                historyCreated = DateTime.Now,
                userId = -1,
                login = string.Empty,
                clientIp = -1,
                validFrom = null,
                validTo = null,
                workflowId = null
            };

            return ti;
        }
        #endregion

        #region Export Methods
        /// <summary>
        /// Writes one PageItem element holding Id, the item's own RequireSSL flag and DateModified,
        /// then its ACL when one exists. Then come a PathsAndMeta section with one Language element
        /// per published language and a Values section, which stays empty unless
        /// includeControlsValues is true.
        /// </summary>
        public string ExportToXml(bool includeControlsValues, IHttpContext httpContext)
        {
            Exporter xmlExporter = new Exporter();
            xmlExporter.StartDocument();
            xmlExporter.StartObjectSection(CmsObjectType.TreeItem);
            xmlExporter.WriteStartElement("PageItem");
            xmlExporter.WriteAttribute("Id", TreeItemId);
            xmlExporter.WriteAttribute("RequireSSL", IsRequireSSL);
            xmlExporter.WriteAttribute("DateModified", DateModified);
            // The ACL is looked up by object type and item id; items without one simply omit the
            // ACL block.
            ACL? acl = ApplicationContext.Current.ACLManager[(byte)CmsObjectType.TreeItem, TreeItemId];
            if (acl != null)
                (acl as ICmsXmlSerializable).WriteXml(xmlExporter);
            #region PathsAndMeta
            xmlExporter.WriteStartElement("PathsAndMeta");

            //Selects Meta of each language
            foreach (Language l in GetUsedLanguages(false))
                (GetMeta(l.LanguageId) as ICmsXmlSerializable).WriteXml(xmlExporter);

            xmlExporter.WriteFullEndElement();
            #endregion
            #region Values
            xmlExporter.WriteStartElement("Values");
            // Folders return no values, so they get no Language wrappers and their Values element
            // has no content.
            if (includeControlsValues)
            {
                foreach (Language l in GetUsedLanguages(false))
                {
                    TemplateDataItem? tdi = GetValues(l.LanguageId, httpContext);
                    if (tdi != null)
                    {
                        xmlExporter.WriteStartElement("Language");
                        xmlExporter.WriteAttribute("Id", l.LanguageId);
                        xmlExporter.WriteAttribute("Name", l.ShortName);
                        (tdi as ICmsXmlSerializable).WriteXml(xmlExporter);
                        xmlExporter.WriteEndElement();
                    }
                }
            }
            xmlExporter.WriteFullEndElement();
            #endregion
            xmlExporter.EndObjectSection();
            return xmlExporter.EndDocument();
        }
        #endregion

        /// <summary>
        /// Walks the ancestors only, so an item is never reported as a child of itself.
        /// </summary>
        public bool IsChildOf(int treeItemId)
        {
            TreeItem? ti = this;
            while (ti.Parent != null)
            {
                if (ti.Parent.TreeItemId == treeItemId)
                    return true;

                ti = ti.Parent;
            }

            return false;
        }

        /// <summary>
        /// Depth-first search over all descendants, not only direct children. It checks the direct
        /// children first, then recurses into each one.
        /// </summary>
        public bool IsParentOf(int treeItemId)
        {
            if (Items != null)
            {
                if (Items.Any((TreeItem childTi) => childTi.TreeItemId == treeItemId))
                    return true;

                foreach (TreeItem childTi in Items)
                {
                    bool isParent = childTi.IsParentOf(treeItemId);
                    if (isParent)
                        return true;
                }
            }

            return false;
        }

        void IDisposable.Dispose()
        {
            // Removes the subscription made in the constructor; delegate removal matches by target
            // and method, so a new delegate instance still detaches this item's handler.
            Singleton<PagesManager>.Instance.HierarchyChanged -= new EventHandler<PagesManager.TreeItemHierarchyChangedEventArgs>(TreeItems_HierarchyChanged);
        }
    }

    namespace TreeItems
    {
        [System.Serializable]
        public class DateTimeOptions : SerializableBase
        {
            public DateTimeType DateTimeType { get; set; }
            public DateFormatting DateFormatting { get; set; }
            public TimeFormatting TimeFormatting { get; set; }
            public bool SetNow { get; set; }

            /// <summary>
            /// Defaults every format to its Default value and sets SetNow to true.
            /// </summary>
            public DateTimeOptions() 
            { 
                this.DateTimeType = DateTimeType.Default;
                this.DateFormatting = DateFormatting.Default;
                this.TimeFormatting = TimeFormatting.Default;
                SetNow = true;
            }
        }

        [Serializable()]
        public class RedirectConfig : SerializableBase
        {
            public RedirectConfig() { }
            /// <summary>
            /// Copy constructor: copies the permanent-redirect flag and the target type from the
            /// given configuration.
            /// </summary>
            internal RedirectConfig(RedirectConfig rconfig)
            {
                IsPermanentRedirect = rconfig.IsPermanentRedirect;
                RedirectTargetType = rconfig.RedirectTargetType;
            }

            public bool IsPermanentRedirect { get; set; }
            public RedirectTarget RedirectTargetType { get; set; }
        }
    }
}
