/*
 * Keeps an in-memory copy of the CMS page and folder tree and serves every lookup, URL resolution
 * and edit of tree items through it. The tree is loaded through CmsDAL into two shared fields
 * under lock(this): pathItems holds the root items and dictPathItems maps every id to its item.
 * Reloads run on the thread pool at most once per 30-second window, or synchronously when a caller
 * forces one. Incoming URL segments are reversed and resolved one level per recursive Match call,
 * which also detects the language, attachment file names and gallery image selectors. Add, edit,
 * rename, move, copy and delete check ACL entries, write through CmsDAL (optionally inside a
 * transaction), log audit entries, and then refresh the cache or defer the refresh until the
 * transaction commits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common;
using System.Web;
using System.Net;
using System.Text.RegularExpressions;
using Obrovio.Common.DAL;
using System.Threading;
using Obrovio.Common.Security;
using Obrovio.CMS.Pages.TreeItems;
using Obrovio.Common.Security.Auditing;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Templates;
using Obrovio.Common.Security.ACLs;
using Obrovio.CMS.Settings;
using Configuration = Obrovio.CMS.Settings.Configuration;
using Obrovio.CMS.Http;
using Obrovio.CMS.DAL;
using Obrovio.CMS.Gallery;

namespace Obrovio.CMS.Pages
{
    /// <summary>
    /// Process-wide singleton that owns the cached tree and reports to the audit log as an
    /// IAuditable source. Every read or swap of pathItems and dictPathItems is meant to happen
    /// under lock(this). Event handlers raised here also run under that lock.
    /// </summary>
    public class PagesManager : Singleton<PagesManager>, IAuditable
    {
        /// <summary>
        /// ValidatePath enforces these two bounds on a single path segment. For example, "ab" is
        /// too short, while "abc" and any segment up to 256 characters pass the length check.
        /// </summary>
        public const int MinPathLength = 3;
        public const int MaxPathLength = 256;
        public const int MaxTotalPathLength = 2048;

        /// <summary>
        /// Audit titles and message templates for creating items. The {0}..{5} placeholders are
        /// filled in AddTreeItem with the full path, visibility, SSL flag, template id, an empty
        /// default-item slot and the enabled language short names.
        /// </summary>
        const string AUDIT_NewTreeItem = "New Page or Folder";
        const string AUDIT_NewTreeItemPageMsg = "New page has been created: '{0}'; Visible='{1}'; SSL='{2}'; TemplateId='{3}'; DefaultItem='{4}', Languages='{5}'.";
        const string AUDIT_NewTreeItemFolderMsg = "New folder has been created: '{0}'; Visible='{1}'; SSL='{2}'; TemplateId='{3}'; DefaultItem='{4}', Languages='{5}'.";
        const string AUDIT_NewTreeItemFailed = "There was a database error while adding new page or folder. Informations might be inconsistent.";
        const string AUDIT_NewTreeItemPermissions = "Current user does not have permissions to create to page or folder.";
        const string AUDIT_NewTreeItemInvalidParent = "Parent item must be a folder.";
        const string AUDIT_NewTreeItemNotFound = "Parent folder for new page or folder was not found.";

        /// <summary>
        /// Templates for settings edits, used by SaveTreeItemInternal with the same placeholder
        /// layout as the creation messages. AUDIT_SaveTreeItemItemNotFound takes the missing id as
        /// {0}.
        /// </summary>
        const string AUDIT_SaveTreeItem = "Settings for Page or Folder";
        const string AUDIT_SaveTreeItemPageMsg = "Settings for page has been changed: '{0}'; Visible='{1}'; SSL='{2}'; TemplateId='{3}'; DefaultItem='{4}', Languages='{5}'.";
        const string AUDIT_SaveTreeItemFolderMsg = "Settings for folder has been changed: '{0}'; Visible='{1}'; SSL='{2}'; TemplateId='{3}'; DefaultItem='{4}', Languages='{5}'.";
        const string AUDIT_SaveTreeItemFailed = "There was a database error while changing settings for page or folder. Informations might be inconsistent.";
        const string AUDIT_SaveTreeItemPermissions = "Current user does not have permissions to change settings to this page or folder.";
        const string AUDIT_SaveTreeItemItemNotFound = "The item '{0}' does not exist.";

        /// <summary>
        /// SaveTreeItemInternal completes these four messages as "{0} {1}." with the user name from
        /// the save result. That name identifies whoever deleted the item or saved the newer
        /// version.
        /// </summary>
        public const string AUDIT_FolderHasBeenDeleted = "TreeItem has already been deleted by user";
        public const string AUDIT_PageHasBeenDeleted = "TreeItem has already been deleted by user";
        public const string AUDIT_FolderNewerVersionExists = "A newer version of folder has already been saved by user";
        public const string AUDIT_PageNewerVersionExists = "A newer version of page has already been saved by user";

        /// <summary>
        /// Matches any single character that is not an ASCII letter or digit. ValidatePath rejects
        /// a segment when replacing these characters changes it, and GetValidPathCharacters uses
        /// the same pattern to turn them into dashes.
        /// </summary>
        Regex invalidCharactersFiltr;

        /// <summary>
        /// Audit texts for RenameTreeItem. AUDIT_RenameTreeItemInvalidPathMsg is also used by
        /// AddTreeItem when a new path collides with a sibling or fails validation.
        /// </summary>
        const string AUDIT_RenameTreeItemMsg = "Settings for file or folder has been changed. Language '{0}' has a new path: '{1}'";
        const string AUDIT_RenameTreeItemInvalidPathMsg = "New path is invalid or is already in use: '{0}'";
        const string AUDIT_RenameTreeItemInvalidLangMsg = "Language '{0}' does not have any settings for this page or folder.";
        const string AUDIT_SaveTreeItemFailedLngNotFound = "Language '{0}' does exist.";
        const string AUDIT_RenameTreeItemPathAlreadyInUse = "New path is already in use: TreeItemId='{0}', Language: '{1}'.";
        const string AUDIT_RenameTreeItemPathError = "Error renaming path to '{0}'. The error: '{1}'.";

        /// <summary>
        /// Delete audit texts. AUDIT_DeleteTreeItemPermissions has no placeholder; the full path of
        /// the item is appended to it directly.
        /// </summary>
        const string AUDIT_DeleteTreeItem = "Delete Page or Folder";
        const string AUDIT_DeleteTreeItemPageMsg = "Page has been removed: '{0}'";
        const string AUDIT_DeleteTreeItemFolderMsg = "Folder has been removed: '{0}'";
        const string AUDIT_DeleteTreeItemFailed = "There was a database error while removing page or folder.";
        const string AUDIT_DeleteTreeItemPermissions = "Current user does not have permissions to remove page or folder: ";
        public const string AUDIT_DeleteTreeItemNotFound = "Page or folder was not found.";

        /// <summary>
        /// Texts for control-value saves and moves. AUDIT_WriteTreeItemPageMsg takes the number of
        /// changed fields, and the per-language details are appended after it. The "Failed2"
        /// variant is chosen when some writes already happened before the error.
        /// </summary>
        const string AUDIT_WriteTreeItem = "Page Edit";
        const string AUDIT_WriteTreeItemPageMsg = "{0} fields have been updated: ";
        const string AUDIT_WriteTreeItemFailed = "There was a database error while editing page.";
        const string AUDIT_WriteTreeItemFailed2 = "There was a database error while editing page. Informations might be inconsistent.";
        const string AUDIT_WriteTreeItemPermissions = "Current user does not have permissions to edit this page.";
        const string AUDIT_WriteTreeItemMoved = "Tree item ({0}) have been moved: ";

        /// <summary>
        /// The regex is built once per instance. This class is normally used through
        /// Singleton&lt;PagesManager&gt;.Instance.
        /// </summary>
        public PagesManager(): base()
        {
            // Because '-' is itself replaced by '-', hyphens survive the comparison in
            // ValidatePath. For example, "about-us" is unchanged and passes, while "about us"
            // becomes "about-us", differs from the input, and is rejected.
            invalidCharactersFiltr = new Regex("[^a-zA-Z0-9]");
        }

        /// <summary>
        /// This is the earliest time at which BuildPathItems may queue another reload. It starts
        /// one day in the past, so the very first call always triggers a load. Each rebuild then
        /// moves it 30 seconds ahead, and InvalidateCache moves it back again.
        /// </summary>
        DateTime dtLastRebuild = DateTime.Now.AddDays(-1);
        /// <summary>
        /// True while a reload is queued or running. It is volatile so that request threads see the
        /// change made by the thread-pool worker. It is set before the worker is queued and cleared
        /// in the worker's finally block.
        /// </summary>
        volatile bool isRebuilding = false;
        /// <summary>
        /// Signalled when no reload is running. It is reset at the start of each reload and set
        /// again when the reload finishes. Forced synchronous rebuilds wait on it for up to 30
        /// seconds so they do not overlap a background reload.
        /// </summary>
        ManualResetEvent isNotRebuildingEvent = new ManualResetEvent(true);

        /// <summary>
        /// Switches lookups between backend mode (the whole tree, with default and 404 pages taken
        /// from AppSettings) and site mode (everything scoped by SitesManager's current site).
        /// </summary>
        bool IsBackend
        {
            get { return ApplicationConfiguration.Current.IsBackend; }
        }

        /// <summary>
        /// Ids of the default and 404 pages, resolved once from AppSettings paths in backend mode
        /// and reused afterwards. InvalidateCache does not clear them. A failed lookup leaves them
        /// null, so the next call tries again.
        /// </summary>
        int? pageDefault_itemId = null;
        int? page404_itemId = null;
        /// <summary>
        /// pathItems holds the parentless items in the order CreateArrayFrom returned them.
        /// dictPathItems indexes every loaded item, at any depth, by TreeItemId. Both are replaced
        /// together during a reload.
        /// </summary>
        TreeItem[] pathItems = null;
        Dictionary<int, TreeItem> dictPathItems = null;

        /// <summary>
        /// With force set, the throttle window is reset and the tree is reloaded on the calling
        /// thread, passing the transaction to the DAL read so the caller's own uncommitted changes
        /// are part of the new tree. Without force it only schedules a background reload and
        /// returns at once.
        /// </summary>
        internal void BuildPathItems(bool force, SqlTransactionContainer transaction = null)
        {
            if (force)
            {
                // Moving the throttle time back is what lets BuildPathItemInternal run its reload
                // even when the last rebuild happened only seconds ago.
                InvalidateCache();
                BuildPathItemInternal(transaction, true);
            }
            else
            {
                BuildPathItems();
            }
        }

        /// <summary>
        /// This call never blocks. It queues a reload when none is in progress and either the
        /// 30-second window has passed or nothing has been loaded yet. Callers right after it can
        /// still see the old tree, or null on the very first request. For example, a call at time T
        /// queues a reload, and further calls before T+30s do nothing.
        /// </summary>
        public void BuildPathItems()
        {
            if (!isRebuilding && (dtLastRebuild < DateTime.Now || pathItems == null))
            {
                // The flag and the event are updated before the work item is queued. This makes
                // concurrent callers skip while it waits, and makes forced rebuilds wait for it.
                isRebuilding = true;
                isNotRebuildingEvent.Reset();
                dtLastRebuild = DateTime.Now.AddSeconds(30);
                // The thread pool passes a null state, so the background reload reads outside any
                // transaction.
                ThreadPool.QueueUserWorkItem(BuildPathItemInternalExecute);
            }
        }

        /// <summary>
        /// Synchronous reload. It runs when no reload is active. When force is set and a reload is
        /// active, it first waits up to 30000 ms for that reload to end and then reloads again, so
        /// the result includes the caller's latest writes. A non-forced call during an active
        /// reload, or a timed-out wait, returns without reloading.
        /// </summary>
        private void BuildPathItemInternal(SqlTransactionContainer transaction = null, bool force = false)
        {
            // Example: a save calls this with force=true while a background reload is running.
            // WaitOne blocks until that reload signals, and then this method performs a second,
            // fresh reload. With force=false the same situation skips everything.
            if (!isRebuilding || (force && isNotRebuildingEvent.WaitOne(30000)))
            {
                isRebuilding = true;
                isNotRebuildingEvent.Reset();
                dtLastRebuild = DateTime.Now.AddSeconds(30);
                BuildPathItemInternalExecute(transaction);
                // Execute has already cleared these in its finally block. Here they are set again
                // on the calling thread after it returns.
                isRebuilding = false;
                isNotRebuildingEvent.Set();
            }
        }

        /// <summary>
        /// Does the actual load. The state is either a SqlTransactionContainer or null when it
        /// comes from the thread pool. A complete new tree and id dictionary are built locally
        /// first, and only then swapped into the shared fields, so readers never see a half-built
        /// tree.
        /// </summary>
        private void BuildPathItemInternalExecute(object state)
        {
            // Filled by the callback below as CreateArrayFrom creates each item, so the dictionary
            // covers every depth of the tree and not only the roots.
            Dictionary<int, TreeItem> tmpdic = new Dictionary<int, TreeItem>();

            try
            {
                List<TreeItemRow> data = CmsDAL.Instance.TreeItems_Get(state as SqlTransactionContainer);
                // Every row is passed, and only rows without a ParentItemId become roots;
                // CreateArrayFrom attaches the children. If two rows share an id, Dictionary.Add
                // throws. The exception is caught below and logged, and the existing cache stays
                // in place.
                TreeItem[] newTreeItems = TreeItem.CreateArrayFrom(null, data, data.Where(it => !it.ParentItemId.HasValue),
                    (int id, TreeItem item) => { tmpdic.Add(id, item); }
                    );

                TreeItem[] itemsTodispose = null;

                // The swap happens only while the flag is still set.
                if (isRebuilding)
                {
                    // The new tree is installed when the current one is null or empty, or when
                    // both the old and new arrays are non-empty. An empty load never replaces a
                    // populated cache. For example, if the cache holds 40 roots and the query
                    // returns none, the 40 are kept.
                    if (pathItems == null || pathItems.Length == 0 || (pathItems != null && pathItems.Length > 0 && newTreeItems != null && newTreeItems.Length > 0))
                    {
                        // The swap uses the same lock that readers take, so a reader sees either
                        // the old pair of fields or the new pair, never a mix.
                        lock (this)
                        {
                            pathItems = newTreeItems;
                            // The old items are captured before dictPathItems is overwritten. They
                            // are then disposed inside the same lock, after the new tree is
                            // already visible.
                            if (dictPathItems != null)
                                itemsTodispose = dictPathItems.Values.ToArray();
                            dictPathItems = tmpdic;
                            if (itemsTodispose != null)
                            {
                                foreach (TreeItem ti in itemsTodispose)
                                    ((IDisposable)ti).Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed load is only logged. The previous tree stays cached, and the next call
                // after the throttle window tries again.
                ApplicationContext.Current.AuditManager.LogException(ex, this);
            }
            finally
            {
                // This always runs, so a failed load still releases threads waiting in
                // BuildPathItemInternal and allows the next reload to be scheduled.
                isRebuilding = false;
                isNotRebuildingEvent.Set();
            }
        }

        #region --- HierarchyChanged ---

        /// <summary>
        /// Describes a parent change. A null OldParentId or NewParentId means the item was, or now
        /// is, at the root level.
        /// </summary>
        public class TreeItemHierarchyChangedEventArgs : EventArgs
        {
            public int TreeItemId { get; private set; }
            public int? OldParentId { get; private set; }
            public int? NewParentId { get; private set; }

            internal TreeItemHierarchyChangedEventArgs(int treeItemId, int? oldParentId, int? newParentId)
            {
                this.TreeItemId = treeItemId;
                this.OldParentId = oldParentId;
                this.NewParentId = newParentId;
            }
        }

        /// <summary>
        /// Raises HierarchyChanged while holding lock(this). Handlers therefore block other
        /// threads' cache reads until they return. A handler that calls back into this manager on
        /// the same thread re-enters the lock without blocking, because Monitor is reentrant.
        /// </summary>
        void OnHierarchyChanged(int treeItemId, int? oldParentId, int? newParentId)
        {
            TreeItemHierarchyChangedEventArgs e = new TreeItemHierarchyChangedEventArgs(treeItemId, oldParentId, newParentId);
            if (HierarchyChanged != null)
            {
                lock (this)
                {
                    HierarchyChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Raised by SaveTreeItemInternal and Move after a parent change. When a transaction is
        /// involved, it is raised from that transaction's OnCommited callback instead of
        /// immediately.
        /// </summary>
        public event EventHandler<TreeItemHierarchyChangedEventArgs> HierarchyChanged;

        #endregion

        /// <summary>
        /// Returns each direct child of the given item, mapped to its loaded control values in the
        /// given language. Folders map to null, as do pages that have no stored data. An id that is
        /// not in the cache yields an empty dictionary.
        /// </summary>
        internal Dictionary<TreeItem, Dictionary<string, TemplateControlValue>> GetItemsWithData_ByParent(int treeItemId, int languageId, IHttpContext httpContext)
        {
            Dictionary<TreeItem, Dictionary<string, TemplateControlValue>> listOfItems = new Dictionary<TreeItem, Dictionary<string, TemplateControlValue>>();
            TreeItem item = GetPathItem(treeItemId);
            if (item != null)
            {
                foreach (TreeItem sitem in item.Items)
                {
                    Dictionary<string, TemplateControlValue> controlValues = null;
                    if (!sitem.IsFolder)
                    {
                        // The values are read per child through TemplatesDataAccess, so a folder
                        // with N pages causes N separate loads.
                        TemplateDataItem itemData = TemplatesDataAccess.Instance.GetControlsValues(TemplateDataSourceKey.CreateDatabase(sitem.TreeItemId), languageId, httpContext);
                        if (itemData != null)
                            controlValues = itemData.GetLoadedControlValues();
                    }
                    listOfItems.Add(sitem, controlValues);
                }
            }
            return listOfItems;
        }

        /// <summary>
        /// In backend mode this returns all roots. In site mode it returns the children of the
        /// current site's base item, or all roots when the site has no base item or that item has
        /// no children. ToArray gives the caller a copy, so changing the returned array does not
        /// touch the cache.
        /// </summary>
        public TreeItem[] GetRootItems(IHttpContext httpContext)
        {
            if (IsBackend)
            {
                lock (this)
                {
                    return pathItems.ToArray();
                }
            }
            else
            {
                SiteItem sitem = SitesManager.Instance.GetCurrentSite(httpContext);
                if (sitem.BaseTreeItem != null && sitem.BaseTreeItem.Items != null)
                    return sitem.BaseTreeItem.Items.ToArray();
                else
                {
                    lock (this)
                    {
                        return pathItems.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload that looks up the ACL entry for the user the membership provider
        /// reports as current.
        /// </summary>
        public ACLEntry GetDefaultACLEntry()
        {
            var mu = ApplicationContext.Current.MembershipProvider.GetUser();
            return GetDefaultACLEntry(mu);
        }

        /// <summary>
        /// ACL used for root-level actions where no parent item exists. When there is no user, the
        /// lookup uses an array holding the single role id 0. If the ACL manager finds no entry,
        /// ACLEntry.Default is returned.
        /// </summary>
        public ACLEntry GetDefaultACLEntry(MembershipUser mu)
        {
            ACLEntry ae;
            int[] roleIDs = mu != null ? mu.RoleIDs : new int[1];
            if (ApplicationContext.Current.ACLManager.GetACLEntry(1, 0, (byte)ApplicationContext.Current.MembershipProvider.ApplicationID, roleIDs, out ae))
                return ae;
            return ACLEntry.Default;
        }

        /// <summary>
        /// Returns the home page. In backend mode the AppSettings.PageDefault path is resolved once
        /// and its id cached. In site mode the current site supplies its own home page. The
        /// BuildPathItems call at the start only schedules a reload and does not wait for it.
        /// </summary>
        public TreeItem GetPageDefault(IHttpContext httpContext)
        {
            BuildPathItems();

            if (IsBackend)
            {
                if (!pageDefault_itemId.HasValue)
                {
                    // MatchByPathInternal turns off the default-page fallback. Without that, a
                    // configured path that fails to resolve would call back into GetPageDefault
                    // and recurse.
                    var ti = MatchByPathInternal(Configuration.AppSettings.PageDefault, httpContext);
                    if (ti == null)
                        pageDefault_itemId = null;
                    else
                        pageDefault_itemId = ti.TreeItemId;
                }

                if (pageDefault_itemId.HasValue)
                    return GetPathItem(pageDefault_itemId.Value);
            }
            else
            {
                SiteItem sitem = SitesManager.Instance.GetCurrentSite(httpContext);
                return sitem.GetHomePage(httpContext);
            }

            return null;
        }

        /// <summary>
        /// Same scheme as GetPageDefault, applied to the AppSettings.Page404 path in backend mode
        /// or to the current site's 404 page.
        /// </summary>
        public TreeItem GetPage404(IHttpContext httpContext)
        {
            BuildPathItems();

            if (IsBackend)
            {
                if (!page404_itemId.HasValue)
                {
                    var ti = MatchByPathInternal(Configuration.AppSettings.Page404, httpContext);
                    if (ti == null)
                        page404_itemId = null;
                    else
                        page404_itemId = ti.TreeItemId;
                }

                if (page404_itemId.HasValue)
                    return GetPathItem(page404_itemId.Value);
            }
            else
            {
                SiteItem sitem = SitesManager.Instance.GetCurrentSite(httpContext);
                return sitem.GetPage404(httpContext);
            }

            return null;
        }

        /// <summary>
        /// Looks up an item by id in the cached dictionary under the lock. It returns null when the
        /// id is unknown or when no tree has been loaded yet. It does not wait for the reload it
        /// schedules.
        /// </summary>
        public TreeItem GetPathItem(int treeItemId)
        {
            BuildPathItems();
            lock (this)
            {
                TreeItem item;
                if (dictPathItems != null && dictPathItems.TryGetValue(treeItemId, out item)) return item;
            }
            return null;
        }

        /// <summary>
        /// Returns a snapshot list of every cached item at any depth, copied under the lock.
        /// </summary>
        internal List<TreeItem> GetPathItems()
        {
            BuildPathItems();
            lock (this)
            {
                return dictPathItems.Values.ToList();
            }
        }

        /// <summary>
        /// Does not drop any cached data. It only makes the next BuildPathItems call eligible to
        /// reload, and lets forced rebuilds skip the 30-second wait.
        /// </summary>
        public void InvalidateCache()
        {
            lock (this)
            {
                dtLastRebuild = DateTime.Now.AddDays(-1);
            }
        }

        /// <summary>
        /// Resolution used for public requests: the current site's base path is prepended, and
        /// unresolved tails fall back to the parent or default page.
        /// </summary>
        internal TreeItem Match(IHttpContext httpContext, params string[] paths)
        {
            return Match(true, true, httpContext, paths);
        }

        /// <summary>
        /// With no segments, this returns the default page. Otherwise the segments are reversed so
        /// that paths.Last() is always the segment for the current depth. For example,
        /// "news/sport/item" becomes [item, sport, news], and the root level matches "news".
        /// </summary>
        internal TreeItem Match(bool addSiteBasePath, bool returnDefaultPage, IHttpContext httpContext, params string[] paths)
        {
            if (paths.Count() == 0)
                return GetPageDefault(httpContext);

            int foundLanguageId;
            string foundAttachmentFile;
            ImageSelector imageSelector;
            return Match(null, null, paths.Reverse(), out foundLanguageId, out foundAttachmentFile, addSiteBasePath, out imageSelector, httpContext, returnDefaultPage);
        }

        /// <summary>
        /// Entry point for request routing, reporting the detected language, attachment file and
        /// gallery selector. An empty input returns the default page, with the user's or default
        /// language, or -1 when there is no default page. Here onlyVisible=false applies only to
        /// the root level, because the recursive call for deeper levels uses its default of true.
        /// </summary>
        internal TreeItem Match(IEnumerable<string> paths, out int foundLanguageId, out string foundAttachmentFile, out ImageSelector galleryImage, IHttpContext httpContext)
        {
            galleryImage = new ImageSelector();

            if (paths == null || paths.Count() == 0)
            {
                TreeItem ti = GetPageDefault(httpContext);
                foundLanguageId = ti == null ? -1 : (httpContext.UserLanguageId ?? Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext));
                foundAttachmentFile = null;
                return ti;
            }

            if (paths != null)
            {
                int? lngId = null;
                return Match(lngId, null, paths.Reverse(), out foundLanguageId, out foundAttachmentFile, true, out galleryImage, httpContext, true, false);
            }
            else
            {
                foundLanguageId = 0;
                foundAttachmentFile = string.Empty;
                galleryImage = new ImageSelector();
                return null;
            }
        }

        /// <summary>
        /// Recursive matcher. pathItem is the parent whose children are searched (null means the
        /// cached roots). paths is the reversed remainder, with the current segment last.
        /// languageId carries a language fixed by an earlier level. Each successful level removes
        /// the last segment and recurses. When no child matches, the remaining segments are read as
        /// language, attachment or gallery suffixes of the last matched item.
        /// </summary>
        private TreeItem Match(int? languageId, TreeItem pathItem, IEnumerable<string> paths, out int foundLanguageId, out string foundAttachmentFile, bool addSiteBasePath, out ImageSelector galleryImage, IHttpContext httpContext,
            bool returnDefaultPage = true, bool onlyVisible = true)
        {
            galleryImage = new ImageSelector();

            // Only the outermost call can add the site base path, because the recursive call
            // passes false. For a non-default site whose base item is "/sites/shop", the request
            // [cart] is restored to URL order, prefixed to give [sites, shop, cart], and reversed
            // to [cart, shop, sites].
            if (addSiteBasePath)
            {
                SiteItem sitem = SitesManager.Instance.GetCurrentSite(httpContext);
                if (!sitem.IsDefaultSite
                    && sitem.BaseTreeItem != null
                    )
                {
                    IEnumerable<string> base_path = sitem.BaseTreeItem.GetFullPath(Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext), true, true, httpContext)
                        .Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).AsEnumerable();
                    paths = base_path.Concat(paths.Reverse()).ToArray().AsEnumerable();
                    paths = paths.Reverse();
                }
            }

            TreeItem[] items;
            // At the root level the cache is required. If it has not loaded yet, the result is not
            // found with language -1, which can happen on the first requests while the background
            // load is still running.
            if (pathItem == null)
            {
                BuildPathItems();
                if (pathItems == null)
                {
                    foundLanguageId = -1;
                    foundAttachmentFile = null;
                    return null;
                }
                items = this.pathItems;
            }
            else
            {
                items = pathItem.Items;
            }

            // The whole match, including the recursion, runs under the cache lock. The recursive
            // calls and GetPathItem re-enter the lock on the same thread.
            lock (this)
            {
                // This is the segment for this depth; the segments still in front of it belong to
                // deeper levels.
                string pathPart = paths.Last();
                // FirstOrDefault picks the first child in tree order that passes both the
                // visibility test and the language test below.
                TreeItem treeItem = items.FirstOrDefault(item =>
                    {
                        if (onlyVisible)
                        {
                            // A folder whose default page is hidden counts as hidden itself, so
                            // its URL does not resolve for visitors even when the folder is
                            // visible.
                            if (item.IsFolder && item.DefaultItemId.HasValue)
                            {
                                int diid = item.DefaultItemId.Value;
                                TreeItem dti = Singleton<PagesManager>.Instance.GetPathItem(diid);
                                if (dti != null && !dti.IsVisible) { return false; }
                            }

                            if (!item.IsVisible) { return false; }
                        }

                        // When no language is fixed yet, the first child with a matching path in
                        // any language decides the language for the rest of the traversal. When
                        // one is fixed but this segment is not a path in it, any language is tried
                        // and, if found, replaces it. For example, a segment that exists only
                        // under language 2 switches languageId to 2 for deeper levels.
                        int? lid;
                        if (!languageId.HasValue)
                        {
                            lid = item.FindPathLanguageId(languageId, pathPart, httpContext);
                            languageId = lid;
                        }
                        else
                        {
                            lid = item.FindPathLanguageId(languageId, pathPart, httpContext);
                            if (!lid.HasValue)
                            {
                                lid = item.FindPathLanguageId(null, pathPart, httpContext);
                                if (lid.HasValue)
                                    languageId = lid;
                            }
                        }

                        return lid.HasValue;
                    }
                    );

                // When the match is final, languageId has a value, because the filter either
                // assigned it from a found language or it already had one.
                if (treeItem != null)
                {
                    if (paths.Count() == 1)
                    {
                        foundLanguageId = languageId.Value;
                        foundAttachmentFile = null;
                        return treeItem;
                    }
                    else if (paths.Count() == 2 && paths.First() == "_api")
                    {
                        foundLanguageId = languageId.Value;
                        foundAttachmentFile = "_api";
                        return treeItem;
                    }
                    else
                    {
                        // Take(Count-1) drops the segment just consumed. The child becomes the new
                        // parent, the current language is carried down, and the site prefix is not
                        // added again.
                        TreeItem ti = Match(languageId, treeItem, paths.Take(paths.Count() - 1), out foundLanguageId, out foundAttachmentFile, false, out galleryImage, httpContext);
                        return ti;
                    }
                }
                else
                {
                    // No child matched this segment. The fallback runs only when a tree is loaded,
                    // and it takes the leftover segments as suffixes of the parent item (or of the
                    // default page at root level).
                    if (pathItems != null && dictPathItems != null && pathItems.Length > 0 && dictPathItems.Count > 0)
                    {
                        // With returnDefaultPage false, ti stays null and the method reports not
                        // found. Path validation and PickNewPath rely on this.
                        TreeItem ti = returnDefaultPage ? pathItem : null;
                        if (ti == null)
                            ti = returnDefaultPage ? GetPageDefault(httpContext) : null;

                        if (ti != null && paths.Count() > 0)
                        {
                            // Checks whether the first leftover URL segment is a language short
                            // name. The result is -1 when it is not.
                            int lngId = Singleton<Languages>.Instance.GetLanguageIdByShortName(paths.Last());
                            foundAttachmentFile = null;

                            switch (paths.Count())
                            {
                                // Three leftovers in URL order mean language/selector/file. For
                                // example, ".../en/B/123.jpg" reverses to [123.jpg, B, en]: the
                                // language is en, the selector is B, and a gallery image 123 is
                                // selected. Because the language is still valid, the item is then
                                // returned for en. Any selector other than A, B or C cancels the
                                // language and fails the match.
                                case 3:
                                    if (lngId != -1)
                                    {
                                        var pathsBack = paths.Take(paths.Count() - 1);
                                        switch (pathsBack.Last())
                                        {
                                            case "A":
                                            case "B":
                                            case "C":
                                                string fId = paths.First();
                                                if (fId.Contains('.'))
                                                    fId = fId.Substring(0, fId.IndexOf('.'));
                                                // The image id is the file name up to the first dot,
                                                // so "123.jpg" gives 123. A non-numeric name leaves
                                                // the selector empty.
                                                int ffId;
                                                if (int.TryParse(fId, out ffId))
                                                    galleryImage = new ImageSelector(ffId, pathsBack.Last());
                                                break;
                                            default:
                                                lngId = -1;
                                                break;
                                        }
                                    }
                                    break;
                                // With two leftovers, ".../en/file.pdf" returns the item in en,
                                // with the URL-decoded attachment "file.pdf". Without a language,
                                // ".../B/45.png" selects gallery image 45. A first segment equal
                                // to the language-neutral attachment folder name uses the language
                                // found so far, and fails when none was found.
                                case 2:
                                    if (lngId != -1)
                                    {
                                        foundAttachmentFile = paths.First();
                                        if (!string.IsNullOrEmpty(foundAttachmentFile))
                                            foundAttachmentFile = WebUtility.UrlDecode(foundAttachmentFile);
                                    }
                                    else
                                    {
                                        switch (pathPart)
                                        {
                                            case "A":
                                            case "B":
                                            case "C":
                                                string fId = paths.First();
                                                if (fId.Contains('.'))
                                                    fId = fId.Substring(0, fId.IndexOf('.'));
                                                int ffId;
                                                if (int.TryParse(fId, out ffId))
                                                    galleryImage = new ImageSelector(ffId, pathPart);
                                                break;
                                            default:
                                                if (pathPart == Attachments.Attachment.GetLanguageFolderName(null))
                                                {
                                                    lngId = languageId ?? -1;
                                                    if (lngId != -1)
                                                    {
                                                        foundAttachmentFile = paths.First();
                                                        if (!string.IsNullOrEmpty(foundAttachmentFile))
                                                            foundAttachmentFile = WebUtility.UrlDecode(foundAttachmentFile);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                    break;
                                // A single leftover that is not a language is taken as an
                                // attachment of the item, in the user's language or the default
                                // language. A single language segment, such as ".../en", just
                                // returns the item in that language.
                                case 1:
                                    if (lngId == -1)
                                    {
                                        lngId = httpContext.UserLanguageId ?? Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext);
                                        foundAttachmentFile = paths.Last();
                                        if (!string.IsNullOrEmpty(foundAttachmentFile))
                                            foundAttachmentFile = WebUtility.UrlDecode(foundAttachmentFile);
                                    }
                                    break;
                                // Four or more leftover segments cannot be interpreted, so the
                                // match fails unless a gallery selector was already set.
                                default:
                                    lngId = -1;
                                    break;
                            }

                            // The item is returned only when it has a path in the chosen language.
                            // A language the page has no translation for falls through to the
                            // gallery check and then to not found.
                            if (lngId != -1 && ti.GetPath(lngId) != null)
                            {
                                foundLanguageId = lngId;
                                return ti;
                            }

                            // For gallery URLs the language comes from the traversal, then from
                            // the user, then from the default. The parent reached by the traversal
                            // is preferred over the default page.
                            if (galleryImage.HasValue)
                            {
                                foundLanguageId = languageId.HasValue ? languageId.Value : httpContext.UserLanguageId ?? Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext);
                                foundAttachmentFile = null;
                                return pathItem ?? ti;
                            }
                        }
                    }
                }
            }
            // Not found: language -1 and no attachment, with galleryImage left as assigned above.
            foundLanguageId = -1;
            foundAttachmentFile = null;
            return null;
        }

        /// <summary>
        /// The path must start with "/", and the rest is split on "/". "/" alone produces one empty
        /// segment rather than zero, so it goes through segment matching instead of the
        /// default-page shortcut.
        /// </summary>
        public TreeItem MatchByPath(string path, IHttpContext httpContext)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            if (!path.StartsWith("/"))
                return null;
            return Match(httpContext, path.Substring(1).Split(new char[] { '/' }));
        }

        /// <summary>
        /// Same parsing as MatchByPath, but without the site prefix and without any default-page
        /// fallback. An exact path is resolved against the whole tree, which makes it suitable for
        /// configured default and 404 paths.
        /// </summary>
        internal TreeItem MatchByPathInternal(string path, IHttpContext httpContext)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            if (!path.StartsWith("/"))
                return null;
            return Match(false, false, httpContext, path.Substring(1).Split(new char[] { '/' }));
        }

        /// <summary>
        /// Checks whether a segment may be used under the given parent: length, allowed characters,
        /// and that no sibling in any language already uses it. An unknown parent id is treated
        /// like no parent, so the segment is then checked against the root items.
        /// </summary>
        public bool ValidatePath(int? parentTreeItemId, int? treeItemId, string path, IHttpContext httpContext)
        {
            if (string.IsNullOrEmpty(path) || path.Length < MinPathLength || path.Length > MaxPathLength)
                return false;

            if (invalidCharactersFiltr.Replace(path, "-") != path)
                return false;

            // The forced synchronous reload makes sure a path saved moments ago by another request
            // is taken into account.
            BuildPathItems(true);

            TreeItem ti;
            if (parentTreeItemId.HasValue)
                ti = GetPathItem(parentTreeItemId.Value);
            else
                ti = null;

            return ValidatePath(ti, treeItemId, path, httpContext);
        }

        /// <summary>
        /// Checks one segment under an already resolved parent (null means the roots). Hidden
        /// siblings count too, because onlyVisible is false.
        /// </summary>
        private bool ValidatePath(TreeItem parentTreeItem, int? treeItemId, string path, IHttpContext httpContext)
        {
            if (string.IsNullOrEmpty(path) || path.Length < MinPathLength || path.Length > MaxPathLength)
                return false;

            if (invalidCharactersFiltr.Replace(path, "-") != path)
                return false;

            // A single-segment match with no site prefix and no default fallback. A non-null
            // result means that exact segment already exists among the parent's children, whatever
            // its language.
            var itm = Match(null, parentTreeItem, new[] { path }.ToList(), out _, out _, false, out _, httpContext, returnDefaultPage: false, onlyVisible: false);

            // Re-saving an item under its own path is allowed. For example, if item 7 already owns
            // "contact", the check for item 7 passes, while the same check for item 9 fails.
            if (itm != null && treeItemId.HasValue)
                return itm.TreeItemId == treeItemId.Value;
            else
                return itm == null;
        }

        #region Saving, Adding, Moving...

        /// <summary>
        /// IAuditable name under which entries from this manager appear in the audit log.
        /// </summary>
        public string AuditSourceName
        {
            get { return "PagesManager"; }
        }

        /// <summary>
        /// Label the audit system shows for the item ids passed to AuditManager.Create.
        /// </summary>
        public string ItemID_Name
        {
            get { return "TreeItemID"; }
        }

        public string ItemName_Description
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Public save that runs as the membership provider's current user and forwards every
        /// setting unchanged.
        /// </summary>
        public TreeItemSaveResult SaveTreeItem(int? treeItemId, int? treeItemHistoryId, int? parentTreeItemId,
            TreeItemType itemType, string typeName, bool isVisible, bool requireSsl,
            string icon, int? templateId, int? defaultTreeItemId, int? bindedId, bool blockUserEdit, List<PathAndMetaInfo> paths, int? folderTemplateId, DateTime? validFrom, DateTime? validTo, int? workflowId,
            string name, string componentName, IHttpContext httpContext, bool forceOverwrite = false, bool publish = true, SqlTransactionContainer transaction = null)
        {
            var uid = ApplicationContext.Current.MembershipProvider.GetUser();
            return SaveTreeItem(uid, treeItemId, treeItemHistoryId, parentTreeItemId, itemType, typeName,
                isVisible, requireSsl, icon, templateId, defaultTreeItemId, bindedId, blockUserEdit, paths, folderTemplateId, validFrom, validTo, workflowId, name, componentName, forceOverwrite, publish, httpContext, transaction);
        }

        /// <summary>
        /// Decides between editing and adding. Editing needs an item id plus a history id, or
        /// forceOverwrite. Adding needs no item id, no history id, and an item type. The forced
        /// reload runs first, so ACL and path checks see the current tree, including rows written
        /// earlier in the same transaction.
        /// </summary>
        private TreeItemSaveResult SaveTreeItem(MembershipUser userContext, int? treeItemId, int? treeItemHistoryId, int? parentTreeItemId,
            TreeItemType? itemType, string typeName, bool isVisible, bool requireSsl,
            string icon, int? templateId, int? defaultTreeItemId, int? bindedId, bool blockUserEdit, List<PathAndMetaInfo> paths, int? folderTemplateId, DateTime? validFrom, DateTime? validTo, int? workflowId,
            string name, string componentName, bool forceOverwrite, bool publish, IHttpContext httpContext, SqlTransactionContainer transaction = null)
        {
            BuildPathItems(true, transaction);

            // Example: treeItemId 5 with no history id and forceOverwrite false matches neither
            // branch, so a plain failed Status is returned and nothing is audited.
            if (treeItemId.HasValue && (treeItemHistoryId.HasValue || forceOverwrite))
            {
                // Edit tree item:
                var res = SaveTreeItemInternal(userContext, treeItemId.Value, treeItemHistoryId, parentTreeItemId,
                    isVisible, requireSsl, icon, templateId, defaultTreeItemId, bindedId, blockUserEdit, paths, folderTemplateId, validFrom, validTo, workflowId,
                    name, componentName, forceOverwrite, publish, httpContext, transaction);
                return res;
            }
            else if (!treeItemId.HasValue && !treeItemHistoryId.HasValue && itemType.HasValue)
            {
                // Add new tree item:
                return AddTreeItem(userContext, parentTreeItemId, itemType.Value, typeName,
                    isVisible, requireSsl, icon, templateId, bindedId, blockUserEdit, paths, folderTemplateId, validFrom, validTo, workflowId,
                    name, componentName, httpContext, transaction);
            }

            return new TreeItemSaveResult(new Status(false));
        }

        #region ---- SaveTreeItem ----

        /// <summary>
        /// Creates a page or folder. The caller needs CanCreateSubObjectes on the parent, or on the
        /// default ACL at the root. Enabled and published paths are validated against their future
        /// siblings, the item row and its language rows are inserted, the cache is reloaded, and
        /// success or failure is audited.
        /// </summary>
        private TreeItemSaveResult AddTreeItem(MembershipUser userContext, int? parentTreeItemID, TreeItemType itemType, string typeName,
            bool isVisible, bool requireSsl,
            string icon, int? templateId, int? bindedId, bool blockUserEdit, List<PathAndMetaInfo> paths, int? folderTemplateId, DateTime? validFrom, DateTime? validTo, int? workflowId,
            string name, string componentName, IHttpContext httpContext, SqlTransactionContainer transaction = null)
        {
            AuditEntry ae = null;

            // When a parent id is given but not in the cache, parentItem is null. The default ACL
            // then applies, and the path checks below are skipped.
            TreeItem parentItem = parentTreeItemID.HasValue ? GetPathItem(parentTreeItemID.Value) : null;

            // Check parents ACL only - if currrent user has write access (add new sub object?):
            ACLEntry e = parentItem != null ? parentItem.GetACLEntry(userContext) : GetDefaultACLEntry(userContext);

            TreeItemSaveResult result  = new TreeItemSaveResult();
            // Pages cannot have children, so a non-folder parent is rejected before any permission
            // check.
            if (parentItem != null
                 && !parentItem.IsFolder
                 )
            {
                ae = ApplicationContext.Current.AuditManager.Create(
                    this,
                    userContext.UserId,
                    AUDIT_NewTreeItem,
                    AUDIT_NewTreeItemInvalidParent,
                    AuditType.Error,
                    null);
            }
            else if (e.CanCreateSubObjectes)
            {
                bool pathsOk = true;

                // Only enabled and published paths are checked for collisions. An unpublished
                // language path is inserted without a sibling check.
                if (paths != null)
                {
                    foreach (PathAndMetaInfo pi in paths)
                        if (pi.Enabled
                            && pi.Published
                            && (parentItem != null || (parentItem == null && !parentTreeItemID.HasValue))
                            )
                        {
                            // Passing a null item id means any existing sibling with this segment
                            // counts as a conflict. The first bad path stops the loop and is
                            // reported with the parent id.
                            if (!ValidatePath(parentItem, null, pi.Path, httpContext))
                            {
                                pathsOk = false;
                                ae = ApplicationContext.Current.AuditManager.Create(
                                    this,
                                    userContext.UserId,
                                    AUDIT_NewTreeItem,
                                    string.Format(AUDIT_RenameTreeItemInvalidPathMsg, pi.Path),
                                    AuditType.Error,
                                    parentTreeItemID);
                                break;
                            }
                        }
                }

                if (pathsOk)
                {
                    try
                    {
                        // Null item and history ids make this an insert. The trailing false/true
                        // are forceOverwrite and publish, the same positions SaveTreeItemInternal
                        // fills.
                        result = CmsDAL.Instance.TreeItems_Edit(userContext.UserId, userContext.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4,
                            null, null, parentTreeItemID, null, icon, itemType, typeName, isVisible, requireSsl,
                            templateId, bindedId, blockUserEdit, folderTemplateId, validFrom, validTo, workflowId,
                            name, componentName, false, true, transaction);

                        // Language rows are written only when the DAL reports success with
                        // positive ids. Every enabled path is written, including unpublished ones,
                        // with its published flag.
                        if (result.Result == TreeItemSaveStatus.Success
                            && result.TreeItemId > 0
                            && result.TreeItemHistoryId > 0
                            )
                        {
                            if (paths != null)
                            {
                                foreach (PathAndMetaInfo pi in paths)
                                    if (pi.Enabled)
                                        CmsDAL.Instance.TreeItems_Languages_AddOrEdit(userContext.UserId, result.TreeItemId, result.TreeItemHistoryId,
                                            pi.LanguageID, pi.Path, pi.Description, string.Empty, pi.Title, pi.Keywords, pi.Published, transaction);
                            }
                        }

                        // Not forced: if a background reload is running, this returns without
                        // reloading, and the new item may be missing from the cache until the next
                        // reload.
                        BuildPathItemInternal(transaction);

                        TreeItem ti = null;
                        // Inside a transaction the new item is not looked up, so the audit message
                        // gets a null path.
                        if (transaction == null)
                            ti = GetPathItem(result.TreeItemId);

                        // audit everything was ok:
                        ApplicationContext.Current.AuditManager.LogEntry(
                        ApplicationContext.Current.AuditManager.Create(
                            this,
                            userContext.UserId,
                            AUDIT_NewTreeItem,
                            string.Format(((itemType == TreeItemType.Folder) ? AUDIT_NewTreeItemFolderMsg : AUDIT_NewTreeItemPageMsg),
                                ti != null ? ti.GetFullPath(Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext), httpContext) : null, isVisible.ToString(), requireSsl.ToString(),
                                templateId.ToString(),
                                string.Empty,
                                paths != null ? string.Join(",", paths.Where(pi => pi.Enabled).Select(p => Singleton<Languages>.Instance.GetLanguageShortNameById(p.LanguageID))) : null),
                                AuditType.Information,
                                result.TreeItemId));

                        return result;
                    }
                    catch (Exception ex)
                    {
                        // The exception and a generic failure entry are both logged and returned.
                        // result.TreeItemId is 0 when the insert itself threw.
                        var aeDatanase = ApplicationContext.Current.AuditManager.LogException(ex, this, result.TreeItemId);
                        var ae2 = ApplicationContext.Current.AuditManager.Create(
                                    this,
                                    userContext.UserId,
                                    AUDIT_NewTreeItem,
                                    AUDIT_NewTreeItemFailed,
                                    AuditType.Error,
                                    result.TreeItemId);
                        ApplicationContext.Current.AuditManager.LogEntry(ae2);
                        return new TreeItemSaveResult(
                            new Status(false,
                                aeDatanase, ae2)
                                );
                    }
                }
            }
            else
            {
                // No permission to create children under this parent.
                ae = ApplicationContext.Current.AuditManager.Create(
                    this,
                    userContext.UserId,
                    AUDIT_NewTreeItem,
                    AUDIT_NewTreeItemPermissions,
                    AuditType.Error,
                    result.TreeItemId);
            }

            // Only the early returns above leave this method without a logged failure entry.
            if (ae != null)
                ApplicationContext.Current.AuditManager.LogEntry(ae);
            return new TreeItemSaveResult(new Status(false, ae));
        }

        /// <summary>
        /// Edits an existing item. The item must be cached and allow CanChangeSettings, and the
        /// target parent must be a folder or null. A parent change additionally needs CanDelete on
        /// the old parent and CanCreateSubObjectes on the new one. The DAL save checks the history
        /// id for concurrent changes. Language rows are then rewritten and the cache is updated.
        /// </summary>
        private TreeItemSaveResult SaveTreeItemInternal(MembershipUser userContext, int treeItemId, int? treeItemHistoryId, int? parentTreeItemId,
            bool isVisible, bool requireSsl, string icon, int? templateId, int? defaultTreeItemId, int? bindedId, bool blockUserEdit, List<PathAndMetaInfo> paths, int? folderTemplateId, DateTime? validFrom, DateTime? validTo,
            int? workflowId, string name, string componentName, bool forceOverwrite, bool publish, IHttpContext httpContext, SqlTransactionContainer transaction = null)
        {
            AuditEntry ae;
            AuditEntry caughtAe = null;

            TreeItemSaveResult result = new TreeItemSaveResult();

            TreeItem ti = GetPathItem(treeItemId);
            if (ti != null)
            {
                // Check destination exitence and source and detination ACL. Only check ACL when setting parent ids:
                ACLEntry e = ti.GetACLEntry();
                if (e.CanChangeSettings)
                {
                    var parentTreeItem = parentTreeItemId.HasValue ? GetPathItem(parentTreeItemId.Value) : null;
                    // A parent id that does not resolve to a cached folder sends the call to the
                    // not-found branch, with that parent id in the message.
                    if ((parentTreeItemId.HasValue && parentTreeItem != null && parentTreeItem.IsFolder) || !parentTreeItemId.HasValue)
                    {
                        bool canWrite = true;
                        bool hierarchychanged = false;
                        int? oldParentId = null;
                        if (ti.Parent != null)
                            oldParentId = ti.Parent.TreeItemId;
                        // Comparing two int? values treats two nulls as equal. An item staying at
                        // the root therefore never triggers the move checks, while moving from 3
                        // to 8, or from 3 to the root, does.
                        if (oldParentId != parentTreeItemId)
                        {
                            ACLEntry oldACL = ti.Parent != null ? ti.Parent.GetACLEntry(userContext) : GetDefaultACLEntry(userContext);
                            ACLEntry destACL = parentTreeItem != null ? parentTreeItem.GetACLEntry(userContext) : GetDefaultACLEntry(userContext);
                            // Both conditions are computed before the audit entries, so canWrite
                            // already reflects both ACLs. The entry created here names the parent
                            // whose permission was missing.
                            canWrite = oldACL.CanDelete && destACL.CanCreateSubObjectes; // CanChangeSettings must be checked first
                            if (!oldACL.CanDelete)
                                ae = ApplicationContext.Current.AuditManager.Create(
                                        this,
                                        userContext.UserId,
                                        AUDIT_SaveTreeItem,
                                        AUDIT_SaveTreeItemPermissions,
                                        AuditType.Error,
                                        ti.Parent == null ? (int?)null : ti.Parent.TreeItemId
                                        );
                            else if (!destACL.CanCreateSubObjectes)
                                ae = ApplicationContext.Current.AuditManager.Create(
                                        this,
                                        userContext.UserId,
                                        AUDIT_SaveTreeItem,
                                        AUDIT_SaveTreeItemPermissions,
                                        AuditType.Error,
                                        parentTreeItemId
                                        );
                            else
                                hierarchychanged = true;
                        }

                        if (canWrite)
                        {
                            try
                            {
                                // The item type and type name are taken from the cached item, not
                                // from the caller, so an edit cannot turn a page into a folder or
                                // change its type name.
                                result = CmsDAL.Instance.TreeItems_Edit(userContext.UserId, userContext.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4, treeItemId, treeItemHistoryId,
                                    parentTreeItemId, defaultTreeItemId, icon, ti.ItemType, ti.TypeName,
                                    isVisible, requireSsl, templateId, bindedId, blockUserEdit, folderTemplateId, validFrom, validTo, workflowId, name, componentName, forceOverwrite, publish, transaction);

                                // The DAL found that another user saved a newer version after
                                // treeItemHistoryId. Nothing else is written, and the audit entry
                                // names that user through result.UserName.
                                if (result.Result == TreeItemSaveStatus.NewerVersionExists)
                                {
                                    ae = ApplicationContext.Current.AuditManager.Create(
                                            this,
                                            userContext.UserId,
                                            AUDIT_SaveTreeItem,
                                            string.Format("{0} {1}.",
                                                ti.IsFolder ? AUDIT_FolderNewerVersionExists : AUDIT_PageNewerVersionExists,
                                                result.UserName
                                                ),
                                            AuditType.Error,
                                            treeItemId
                                        );
                                    ApplicationContext.Current.AuditManager.LogEntry(ae);
                                    return new TreeItemSaveResult(result, new Status(false, result.TreeItemId, ae));
                                }
                                else if (result.Result == TreeItemSaveStatus.TreeItemHasBeenDeleted)
                                {
                                    ae = ApplicationContext.Current.AuditManager.Create(
                                        this,
                                        userContext.UserId,
                                        AUDIT_SaveTreeItem,
                                        string.Format("{0} {1}.",
                                            ti.IsFolder ? AUDIT_FolderHasBeenDeleted: AUDIT_PageHasBeenDeleted,
                                            result.UserName
                                            ),
                                        AuditType.Error,
                                        treeItemId
                                    );
                                    ApplicationContext.Current.AuditManager.LogEntry(ae);
                                    return new TreeItemSaveResult(result, new Status(false, result.TreeItemId, ae));
                                }

                                // move all in-mem data from old (edit) to new (history):
                                ti.TreeItemHistoryId = result.TreeItemHistoryId;
                                ti.PublishedTreeItemHistoryId = result.PublishedTreeItemHistoryId;

                                // move langs:
                                foreach (PathAndMetaInfo p in paths)
                                    if (p.Enabled)
                                        CmsDAL.Instance.TreeItems_Languages_AddOrEdit(userContext.UserId, treeItemId, result.TreeItemHistoryId,
                                            p.LanguageID, p.Path, p.Description, string.Empty, p.Title, p.Keywords, p.Published, transaction);
                                // Deletes the language rows for every language not enabled in the
                                // list. For example, saving with en and de enabled removes an
                                // existing cs row.
                                CmsDAL.Instance.TreeItems_Languages_RemoveNotIn(userContext.UserId, treeItemId,
                                    paths.Where(p => p.Enabled).Select(p => p.LanguageID).ToArray(), transaction);

                                ae = ApplicationContext.Current.AuditManager.Create(
                                    this,
                                    userContext.UserId,
                                    AUDIT_SaveTreeItem,
                                    string.Format((ti.IsFolder ? AUDIT_SaveTreeItemFolderMsg : AUDIT_SaveTreeItemPageMsg),
                                        ti.GetFullPath(Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext), httpContext), isVisible.ToString(), requireSsl.ToString(),
                                        templateId.ToString(),
                                        string.Empty,
                                        string.Join(",", paths.Select(p => Singleton<Languages>.Instance.GetLanguageShortNameById(p.LanguageID)))
                                    ),
                                    AuditType.Information,
                                    treeItemId);

                                ApplicationContext.Current.AuditManager.LogEntry(ae);

                                // After a parent change, the cached root array is adjusted
                                // directly instead of being reloaded, and listeners learn about
                                // the move now or after commit.
                                if (hierarchychanged)
                                {
                                    if (transaction != null)
                                    {
                                        transaction.OnCommited += (args) => OnHierarchyChanged(treeItemId, oldParentId, parentTreeItemId);
                                    }
                                    else
                                    {
                                        OnHierarchyChanged(treeItemId, oldParentId, parentTreeItemId);
                                    }

                                    // Moving to the root appends the cached item to pathItems.
                                    // Moving away from the root filters it out. Union skips adding
                                    // an item that is already present.
                                    if (!parentTreeItemId.HasValue)
                                        this.pathItems = this.pathItems.Union(new[] { ti }).ToArray();
                                    if (!oldParentId.HasValue && pathItems != null)
                                        this.pathItems = this.pathItems.Where(titem => titem.TreeItemId != treeItemId).ToArray();
                                }
                                else
                                {
                                    // Without a parent change, the tree is reloaded so the cached
                                    // settings match the database. Inside a transaction this waits
                                    // for commit, so readers never see uncommitted settings.
                                    if (transaction == null)
                                        BuildPathItemInternal();
                                    else
                                        transaction.OnCommited += (args) => BuildPathItemInternal();
                                }

                                return new TreeItemSaveResult(result, new Status(true, ae));
                            }
                            catch (Exception ex)
                            {
                                // Any DAL or meta error ends here. Both the exception entry and
                                // the failure entry are returned to the caller.
                                ae = ApplicationContext.Current.AuditManager.Create(
                                    this,
                                    userContext.UserId,
                                    AUDIT_SaveTreeItem,
                                    AUDIT_SaveTreeItemFailed,
                                    AuditType.Error,
                                    treeItemId);
                                caughtAe = ApplicationContext.Current.AuditManager.LogException(ex, this, treeItemId);
                            }
                        }
                        else
                        {
                            ae = ApplicationContext.Current.AuditManager.Create(
                                this,
                                userContext.UserId,
                                AUDIT_SaveTreeItem,
                                AUDIT_SaveTreeItemFailed,
                                AuditType.Error,
                                treeItemId);
                        }
                    }
                    else
                    {
                        // The requested parent is missing from the cache or is not a folder.
                        ae = ApplicationContext.Current.AuditManager.Create(
                            this,
                            userContext.UserId,
                            AUDIT_SaveTreeItem,
                            string.Format(AUDIT_SaveTreeItemItemNotFound, parentTreeItemId.ToString()),
                            AuditType.Error,
									 parentTreeItemId
                            );
                    }
                }
                else
                {
                    ae = ApplicationContext.Current.AuditManager.Create(
                        this,
                        userContext.UserId,
                        AUDIT_SaveTreeItem,
                        AUDIT_SaveTreeItemPermissions,
                        AuditType.Error,
                        treeItemId
                        );
                }
            }
            else
            {
                ae = ApplicationContext.Current.AuditManager.Create(
                    this,
                    userContext.UserId,
                    AUDIT_SaveTreeItem,
                    string.Format(AUDIT_SaveTreeItemItemNotFound, treeItemId.ToString()),
                    AuditType.Error,
						  treeItemId
                    );
            }

            // problems saving:
            ApplicationContext.Current.AuditManager.LogEntry(ae);
            // Every failure branch ends here. The entry is logged once, and the result carries
            // whatever the DAL returned before the failure.
            return new TreeItemSaveResult(result, new Status(false, ae, caughtAe));
        }

        /// <summary>
        /// Writes one meta field (title, description or keywords) for one language by editing the
        /// item's meta list and then re-saving the whole item with its cached settings. If the item
        /// has no entry for that language, the other settings are still saved unchanged.
        /// </summary>
        private Status SaveTreeItemInternal(MembershipUser userContext, TreeItem treeItem,
            int languageId, MetaBinding bindingType, string value, bool forceOverwrite, bool publish, IHttpContext httpContext,
            SqlTransactionContainer transaction = null)
        {
            var paths = treeItem.GetMeta();
            foreach (PathAndMetaInfo p in paths)
                if (p.LanguageID == languageId)
                {
                    // can only change title, description and keywords
                    switch (bindingType)
                    {
                        case MetaBinding.Description:
                            p.Description = value;
                            break;
                        case MetaBinding.Keywords:
                            p.Keywords = value;
                            break;
                        case MetaBinding.Title:
                            p.Title = value;
                            break;
                    }
                    // Each language appears once in the meta list, so the search stops at the
                    // first match.
                    break;
                }

            // The full settings save runs with the item's cached history id and parent, so it can
            // fail with a newer-version result like any other edit.
            return (Status)SaveTreeItemInternal(
                userContext,
                treeItem.TreeItemId,
                treeItem.TreeItemHistoryId,
                treeItem.Parent == null ? (int?)null : treeItem.Parent.TreeItemId,
                treeItem.IsVisibleFlag,
                treeItem.RequireSSL,
                treeItem.Icon,
                treeItem.TemplateId,
                treeItem.DefaultItemId,
                treeItem.BindedId,
                treeItem.BlockUserEdit,
                paths,
                treeItem.FolderTemplateId,
                treeItem.ValidFrom, 
                treeItem.ValidTo,
                treeItem.WorkflowId,
                treeItem.Name,
                treeItem.ComponentName,
                forceOverwrite,
                publish,
                httpContext,
                transaction);
        }

        #endregion

        /// <summary>
        /// Renames one language path. After the database succeeds, the cached path is patched in
        /// place instead of reloading the whole tree.
        /// </summary>
        public Status RenameTreeItem(int treeItemID, int languageId, string newPath, IHttpContext httpContext, SqlTransactionContainer transaction = null)
        {
            var uid = ApplicationContext.Current.MembershipProvider.GetUser();
            var ret = RenameTreeItem(uid, treeItemID, languageId, newPath, httpContext, transaction);
            if (ret.Value)
                RenameTreeItem(GetPathItem(treeItemID), languageId, newPath);
            return ret;
        }

        /// <summary>
        /// The checks run in order: the item exists and newPath is not empty; the item uses the
        /// language; no other sibling owns the path; the user has CanChangeSettings; the language
        /// id has a short name. Then the DAL renames. Each failure chooses its own audit text. The
        /// Status is true only for RenamePathResult.OK.
        /// </summary>
        private Status RenameTreeItem(MembershipUser userContext, int treeItemID, int languageId, string newPath, IHttpContext httpContext, SqlTransactionContainer transaction = null)
        {
            AuditEntry ae;
            AuditEntry caughtAe = null;
            bool hasBeenRenamed = false;

            TreeItem ti = GetPathItem(treeItemID);
            if (ti != null && !string.IsNullOrEmpty(newPath))
            {
                // The item must already have settings for this language, because a rename never
                // creates a new language path.
                if (ti.GetUsedLanguages(false).Any(l => l.LanguageId == languageId))
                {
                    // The item's own id is passed so that renaming to its current path is allowed
                    // while sibling collisions are not.
                    if (ValidatePath(ti.Parent == null ? (int?)null : ti.Parent.TreeItemId, ti.TreeItemId, newPath, httpContext))
                    {
                        ACLEntry e = ti.GetACLEntry(userContext);
                        if (e.CanChangeSettings)
                        {
                            try
                            {
                                string lngShortName = Singleton<Languages>.Instance.GetLanguageShortNameById(languageId);
                                if (!string.IsNullOrEmpty(lngShortName))
                                {
                                    // On PathAlreadyInUse the DAL also reports the owning item and
                                    // language through the out parameters, and these are written
                                    // into the audit text (0 and empty when absent).
                                    CmsDAL.RenamePathResult result = CmsDAL.Instance.TreeItems_Language_RenamePath(userContext.UserId, userContext.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4, treeItemID, languageId, newPath, out int? pathTreeItemId, out int? pathLanguageId, transaction);
                                    if (result == CmsDAL.RenamePathResult.OK)
                                    {
                                        hasBeenRenamed = true;
                                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveTreeItem, string.Format(AUDIT_RenameTreeItemMsg, lngShortName, newPath), AuditType.Information, treeItemID);
                                    }
                                    else if (result == CmsDAL.RenamePathResult.PathAlreadyInUse)
                                    {
                                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveTreeItem, string.Format(AUDIT_RenameTreeItemPathAlreadyInUse, pathTreeItemId.GetValueOrDefault(0).ToString(), pathLanguageId.HasValue ? Singleton<Languages>.Instance.GetLanguageShortNameById(pathLanguageId.Value) : string.Empty), AuditType.Error, treeItemID);
                                    }
                                    else
                                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveTreeItem, string.Format(AUDIT_RenameTreeItemPathError, newPath, result.ToString()), AuditType.Error, treeItemID);
                                }
                                else
                                    ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveTreeItem, string.Format(AUDIT_SaveTreeItemFailedLngNotFound, languageId.ToString()), AuditType.Error, treeItemID);

                            }
                            catch (Exception ex)
                            {
                                caughtAe = ApplicationContext.Current.AuditManager.LogException(ex, this, treeItemID);
                                ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveTreeItem, AUDIT_SaveTreeItemFailed, AuditType.Error, treeItemID);
                            }
                        }
                        else
                            ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveTreeItem, AUDIT_SaveTreeItemPermissions, AuditType.Error, treeItemID);
                    }
                    else
                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveTreeItem, string.Format(AUDIT_RenameTreeItemInvalidPathMsg, newPath), AuditType.Error, treeItemID);
                }
                else
                    ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveTreeItem, string.Format(AUDIT_RenameTreeItemInvalidLangMsg, Singleton<Languages>.Instance.LanguageItems.Cast<Language>().Where(l => l.LanguageId == languageId).Select(l => l.Name).FirstOrDefault() ?? languageId.ToString()), AuditType.Error, treeItemID);
            }
            else
                ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveTreeItem, string.Format(AUDIT_SaveTreeItemItemNotFound, treeItemID.ToString()), AuditType.Error, treeItemID);

            ApplicationContext.Current.AuditManager.LogEntry(ae);
            Status st = new Status(hasBeenRenamed, ae, caughtAe);
            return st;
        }

        /// <summary>
        /// Patches the cached meta for the language. A null item or a language without meta is
        /// ignored.
        /// </summary>
        private void RenameTreeItem(TreeItem treeItem, int languageId, string newPath)
        {
            if (treeItem != null)
            {
                PathAndMetaInfo pi = treeItem.GetMeta(languageId);
                if (pi != null)
                    pi.Path = newPath;
            }
        }

        /// <summary>
        /// After a successful delete, the item and all its descendants are removed from the id
        /// dictionary under the lock. Every non-permanent call then raises TreeItemDeleted and
        /// clears the attachments cache.
        /// </summary>
        public Status DeleteTreeItem(int treeItemId, IHttpContext httpContext, bool permanent = false, SqlTransactionContainer transaction = null)
        {
            var uid = ApplicationContext.Current.MembershipProvider.GetUser();
            var result = DeleteTreeItem(uid, treeItemId, DateTime.Now, httpContext, permanent, transaction);
            if (result.Value)
            {
                lock (this)
                {
                    // structure needs to be removed - can be folder
                    DeleteTreeItemStructure(treeItemId);
                    // Descendants are removed first by DeleteTreeItemStructure, and then the item
                    // itself.
                    this.dictPathItems.Remove(treeItemId);
                }
            }

            if (!permanent)
            {
                TreeItemDeleted?.Invoke(this, new TreeItemDeletedEventArgs(httpContext));

                // invalidate attachmets only if not permanent treeitems delete
                Singleton<Attachments.AttachmentsManager>.Instance.InvalidateCache();
            }

            return result;
        }


        /// <summary>
        /// Raised by DeleteTreeItem for every non-permanent call, passing the request context
        /// through TreeItemDeletedEventArgs.
        /// </summary>
        public event EventHandler<TreeItemDeletedEventArgs> TreeItemDeleted;

        public class TreeItemDeletedEventArgs : EventArgs
        {
            public IHttpContext HttpContext { get; set; }

            public TreeItemDeletedEventArgs(IHttpContext httpContext)
            {
                this.HttpContext = httpContext;
            }
        }


        /// <summary>
        /// Removes every cached descendant depth-first. Each level scans the whole dictionary for
        /// children, and ToList materialises the ids before any removal, so the dictionary is never
        /// changed while it is being enumerated.
        /// </summary>
        private void DeleteTreeItemStructure(int parentTreeItemId)
        {
            dictPathItems.Values.Where(ti => ti.Parent != null && ti.Parent.TreeItemId == parentTreeItemId)
                .Select(ti => ti.TreeItemId).ToList()
                .ForEach(treeItemId =>
                {
                    DeleteTreeItemStructure(treeItemId);
                    this.dictPathItems.Remove(treeItemId);
                });
        }

        /// <summary>
        /// Deletes one item after checking CanDelete on it. The full path and parent path are
        /// captured before the DAL call, because the item is gone afterwards. On success the cache
        /// is invalidated and reloaded at once, or after commit.
        /// </summary>
        private Status DeleteTreeItem(MembershipUser userContext, int treeItemID, DateTime dateDeleted, IHttpContext httpContext, bool permanent = false, SqlTransactionContainer transaction = null)
        {
            AuditEntry ae;
            AuditEntry caughtAe = null;

            TreeItem item = GetPathItem(treeItemID);
            if (item != null)
            {
                bool isfolder = item.IsFolder;
                string fullPath = item.GetFullPath(Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext), httpContext);
                // A root item's parent path is "/". Otherwise it is the parent's non-empty path in
                // the default language, and the DAL receives it.
                string parentPath = item.Parent == null ? "/" : item.Parent.GetFullNonEmptyPath(Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext));
                ACLEntry e = item.GetACLEntry(userContext);
                if (e.CanDelete)
                {
                    try
                    {
                        CmsDAL.Instance.TreeItems_Remove(treeItemID, userContext.UserId, userContext.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4, parentPath,
                            dateDeleted, Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext), permanent, transaction);
                        ae = ApplicationContext.Current.AuditManager.Create(
                            this,
                            userContext.UserId,
                            AUDIT_DeleteTreeItem,
                            string.Format((isfolder ? AUDIT_DeleteTreeItemFolderMsg : AUDIT_DeleteTreeItemPageMsg), fullPath),
                            AuditType.Information,
                            treeItemID,
                            null);

                        ApplicationContext.Current.AuditManager.LogEntry(ae);

                        // InvalidateCache comes first so the synchronous reload runs even when the
                        // last reload is less than 30 seconds old.
                        if (transaction == null)
                        {
                            InvalidateCache();
                            BuildPathItemInternal();
                        }
                        else
                        {
                            transaction.OnCommited += (args) =>
                            {
                                InvalidateCache();
                                BuildPathItemInternal();
                            };
                        }

                        return new Status(true, ae);
                    }
                    catch (Exception ex)
                    {
                        ae = ApplicationContext.Current.AuditManager.Create(
                            this,
                            userContext.UserId,
                            AUDIT_DeleteTreeItem,
                            AUDIT_DeleteTreeItemFailed,
                            AuditType.Error,
                            treeItemID,
                            null);
                        caughtAe = ApplicationContext.Current.AuditManager.LogException(ex, this, treeItemID);
                    }
                }
                else
                {
                    ae = ApplicationContext.Current.AuditManager.Create(
                        this,
                        userContext.UserId,
                        AUDIT_DeleteTreeItem,
                        AUDIT_DeleteTreeItemPermissions + fullPath,
                        AuditType.Error,
                        treeItemID,
                        null);
                }
            }
            else
            {
                // When the item is not cached, a permanent delete still calls the DAL with an
                // empty parent path and reports success without writing an audit entry.
                if (permanent)
                {
                    string parentPath = string.Empty;
                    CmsDAL.Instance.TreeItems_Remove(treeItemID, userContext.UserId, userContext.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4, parentPath,
                            dateDeleted, Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext), permanent, transaction);
                    return new Status(true);
                }

                ae = ApplicationContext.Current.AuditManager.Create(
                    this,
                    userContext.UserId,
                    AUDIT_DeleteTreeItem,
                    AUDIT_DeleteTreeItemNotFound,
                    AuditType.Error,
                    treeItemID,
                    null);
            }

            // problems deleting:
            ApplicationContext.Current.AuditManager.LogEntry(ae);
            return new Status(false, ae, caughtAe);
        }

        /// <summary>
        /// Finds a free sibling path by appending "-1", "-2" and so on. For example, if "about-1"
        /// is taken under the folder, the result is "about-2". A null folder means the roots are
        /// searched. Hidden siblings do not count as taken here, because the match keeps
        /// onlyVisible at its default.
        /// </summary>
        private string PickNewPath(TreeItem folder, string path, IHttpContext httpContext)
        {
            string newPath;
            int foundLanguageId;
            string foundAttachmentFile;

            for (int i = 1; i < int.MaxValue; i++)
            {
                newPath = path + "-" + i.ToString();
                var itm = Match(null, folder, new[] { newPath }, out foundLanguageId, out foundAttachmentFile, false, out _, httpContext, returnDefaultPage: false);
                if (itm == null)
                    return newPath;
            }

            return path;
        }

        /// <summary>
        /// Copies an item next to the original. Folders are copied by the DAL under their own
        /// parent, and the cache is invalidated. Pages are recreated through AddTreeItem with fresh
        /// paths and meta, and their control values are then written to the new version.
        /// </summary>
        private TreeItemSaveResult Copy(MembershipUser userContext, int treeItemId, int? destinationId, out List<PathAndMetaInfo> paths, IHttpContext httpContext, SqlTransactionContainer transaction = null)
        {
            paths = new List<PathAndMetaInfo>();
            TreeItem item = GetPathItem(treeItemId);
            if (item != null)
            {
                TreeItem parentItem = item.Parent;
                if (item.IsFolder)
                {
                    CmsDAL.Instance.TreeItems_Copy(userContext.UserId, item.TreeItemId, parentItem == null ? (int?)null : parentItem.TreeItemId, transaction);
                    InvalidateCache();
                }
                else
                {
                    // A missing template id becomes 0. When no template is found, the meta fields
                    // are not filled from control values.
                    Template template = Singleton<TemplatesManager>.Instance.GetTemplate(item.TemplateId.GetValueOrDefault());
                    List<KeyValuePair<int, List<KeyValuePair<string, TemplateControlValue>>>> tempControlValues = new List<KeyValuePair<int, List<KeyValuePair<string, TemplateControlValue>>>>();
                    // GetUsedLanguages(true) selects the languages that are copied. Each one gets
                    // its own path, meta and control values.
                    foreach (Language l in item.GetUsedLanguages(true))
                    {
                        TemplateDataItem itemDataOriginal = TemplatesDataAccess.Instance.GetControlsValues(TemplateDataSourceKey.CreateDatabase(item.TreeItemId), l.LanguageId, httpContext, false, transaction);

                        // The loaded template data is converted to a PathAndMetaInfo, which then
                        // gets a new path and flags before it is passed to AddTreeItem.
                        var pai = (PathAndMetaInfo)itemDataOriginal;
                        pai.Path = PickNewPath(item.Parent, item.GetPath(l.LanguageId), httpContext);
                        pai.Enabled = true;
                        // When workflows are enabled and the item has a workflow id, the copy is
                        // left unpublished; otherwise it is published at once.
                        if ((bool)Configuration.AppSettings.WorkflowEnabled && Obrovio.CMS.Workflows.WorkflowsManager.Instance.GetWorkflowId(item).HasValue)
                            pai.Published = false;
                        else
                            pai.Published = true;
                        pai.LanguageID = l.LanguageId;
                        paths.Add(pai);

                        tempControlValues.Add(
                            new KeyValuePair<int, List<KeyValuePair<string, TemplateControlValue>>>(l.LanguageId,
                                itemDataOriginal.ControlValues.ToList()
                                ));

                        if (template != null)
                            foreach (KeyValuePair<string, TemplateControlValue> tcv in itemDataOriginal.ControlValues)
                                if (tcv.Value != null)
                                {
                                    // A control's Text wins over its Value when it is not empty.
                                    // SaveControlValues uses the same rule for meta-bound fields.
                                    string value = string.IsNullOrEmpty(tcv.Value.Text) ? tcv.Value.Value : tcv.Value.Text;
                                    if (template.Controls.TryGetValue(tcv.Key, out TemplateControl tc) && tc != null)
                                    {
                                        switch (tc.MetaBinding)
                                        {
                                            case MetaBinding.Description:
                                                pai.Description = value;
                                                break;
                                            case MetaBinding.Keywords:
                                                pai.Keywords = value;
                                                break;

                                            case MetaBinding.Title:
                                                pai.Title = value;
                                                break;
                                        }
                                    }
                                }
                    }

                    // The copy keeps the original parent, type, flags, template, validity and
                    // workflow settings, but its icon is empty.
                    TreeItemSaveResult result = AddTreeItem(userContext, parentItem == null ? (int?)null : parentItem.TreeItemId, item.ItemType, item.TypeName,
                        item.IsVisibleFlag, item.IsRequireSSL, string.Empty, item.TemplateId,
                        item.BindedId, item.BlockUserEdit, paths, item.FolderTemplateId, item.ValidFrom, item.ValidTo, item.WorkflowId, item.Name, item.ComponentName, httpContext, transaction);
                    if (result.Result == TreeItemSaveStatus.Success
                        && result.TreeItemId > 0
                        && result.TreeItemHistoryId > 0
                        )
                    {
                        // Save control values, do publish or commit:
                        int iid = result.TreeItemId;
                        // The original values are written against the new id and history id with
                        // publish set. This overload performs no ACL check.
                        SaveControlValues(iid, result.TreeItemHistoryId, item.TemplateId.GetValueOrDefault(), tempControlValues, true, httpContext, transaction);
                    }

                    return result;
                }
            }
            return new TreeItemSaveResult(new Status(false));
        }

        /// <summary>
        /// Forces a synchronous reload, inside the transaction when one is given, so the source
        /// item and its siblings are current, and then copies as the current user.
        /// </summary>
        public TreeItemSaveResult Copy(int treeItemId, int? destinationId, out List<PathAndMetaInfo> paths, IHttpContext httpContext, SqlTransactionContainer transaction = null)
        {
            BuildPathItems(true, transaction);
            var uid = ApplicationContext.Current.MembershipProvider.GetUser();
            return Copy(uid, treeItemId, destinationId, out paths, httpContext, transaction);
		  }


		  /// <summary>
		  /// Changes only the parent. The item must exist, and the destination must be a cached
		  /// folder or null for the root. When either condition fails, the method returns without
		  /// auditing. The ACL check applies only when the parent actually changes; a move to the
		  /// same parent still calls the DAL.
		  /// </summary>
		  private void Move(MembershipUser userContext, int treeItemId, int? destinationId, SqlTransactionContainer transaction = null)
        {
            TreeItem item = GetPathItem(treeItemId);
            TreeItem parentItem = destinationId.HasValue ? GetPathItem(destinationId.Value) : null;
            if (item != null && ((destinationId.HasValue && parentItem != null && parentItem.IsFolder) || !destinationId.HasValue))
            {
                int? oldParentId = null;
                if (item.Parent != null)
                    oldParentId = item.Parent.TreeItemId;

                if (oldParentId != destinationId)
                {
                    ACLEntry oldACL = item.Parent != null ? item.Parent.GetACLEntry(userContext) : GetDefaultACLEntry(userContext);
                    ACLEntry destACL = parentItem != null ? parentItem.GetACLEntry(userContext) : GetDefaultACLEntry(userContext);
                    // The denial names the old parent when it lacks CanDelete, and otherwise the
                    // destination.
                    if (!oldACL.CanDelete || !destACL.CanCreateSubObjectes)
                    {
                        AuditEntry aeDenied = ApplicationContext.Current.AuditManager.Create(this,
                            userContext.UserId,
                            AUDIT_WriteTreeItem,
                            AUDIT_SaveTreeItemPermissions,
                            AuditType.Error,
                            !oldACL.CanDelete ? oldParentId : destinationId);
                        if (aeDenied != null)
                            ApplicationContext.Current.AuditManager.LogEntry(aeDenied);
                        return;
                    }
                }

                CmsDAL.Instance.TreeItems_Move(userContext.UserId, userContext.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4, treeItemId, destinationId, transaction);

                // Example audit text: "Tree item (12) have been moved: 3 > root. ".
                string msg = string.Format(AUDIT_WriteTreeItemMoved, treeItemId.ToString());
                msg += string.Format("{0} > {1}. ", oldParentId.HasValue ? oldParentId.ToString() : "root",
                    destinationId.HasValue ? destinationId.ToString() : "root");

                AuditEntry ae = ApplicationContext.Current.AuditManager.Create(this,
                    userContext.UserId,
                    AUDIT_WriteTreeItem,
                    msg,
                    AuditType.Information,
                    treeItemId);
                if (ae != null)
                    ApplicationContext.Current.AuditManager.LogEntry(ae);

                if (transaction != null)
                {
                    transaction.OnCommited += (e) => OnHierarchyChanged(treeItemId, oldParentId, destinationId);
                }
                else
                {
                    OnHierarchyChanged(treeItemId, oldParentId, destinationId);
                }

                // The cached root array is patched the same way SaveTreeItemInternal does after a
                // parent change. The child collections of the old and new folders are not changed
                // here.
                if (!destinationId.HasValue)
                    pathItems = pathItems.Union(new[] { item }).ToArray();
                if (!oldParentId.HasValue && pathItems != null)
                    pathItems = pathItems.Where(ti => ti.TreeItemId != treeItemId).ToArray();
            }
        }

        // move to other folder, just changes parentItemId
        public void Move(int treeItemId, int? parentItemId, SqlTransactionContainer transaction = null)
        {
            var uid = ApplicationContext.Current.MembershipProvider.GetUser();
            Move(uid, treeItemId, parentItemId, transaction);
        }

        /// <summary>
        /// Public control-value save for a cached item, run as the current user. It checks CanWrite
        /// and keeps meta-bound fields in sync.
        /// </summary>
        public Status SaveControlValues(TreeItem item, List<KeyValuePair<int, List<KeyValuePair<string, TemplateControlValue>>>> values, IHttpContext httpContext, bool isFolderDefaultsEdit = false, bool forceOverwrite = false, bool publish = true, SqlTransactionContainer transaction = null)
        {
            var uid = ApplicationContext.Current.MembershipProvider.GetUser();
            return SaveControlValues(uid, item, values, isFolderDefaultsEdit, forceOverwrite, publish, httpContext, transaction);
        }

        /// <summary>
        /// For each language, the stored values are loaded, and only controls that exist in the
        /// template and differ from the stored value are written. A change to a title, description
        /// or keywords control also re-saves the item meta. The audit entry lists the changed keys
        /// per language.
        /// </summary>
        private Status SaveControlValues(MembershipUser userContext, TreeItem item, List<KeyValuePair<int, List<KeyValuePair<string, TemplateControlValue>>>> values, bool isFolderDefaultsEdit, bool forceOverwrite, bool publish, IHttpContext httpContext, SqlTransactionContainer transaction = null)
		  {
            AuditEntry ae = null;
            AuditEntry caughtAe = null;
            ACLEntry e = item.GetACLEntry(userContext);
            if (e.CanWrite)
            {
                int count = 0;
                List<KeyValuePair<string, string>> controlsUpdated = new List<KeyValuePair<string, string>>();
                try
                {
                    // Folder-defaults edits use the folder template; all other saves use the page
                    // template. A missing id throws, and the error is reported as a failed write.
                    Template template = Singleton<TemplatesManager>.Instance.GetTemplate(!isFolderDefaultsEdit ? item.TemplateId.Value : item.FolderTemplateId.Value);

                    foreach (KeyValuePair<int, List<KeyValuePair<string, TemplateControlValue>>> langValues in values)
                    {
                        // Must load actual, because there could be some conrols, which are not in the update list
                        TemplateDataItem itemData = TemplatesDataAccess.Instance.GetControlsValues(TemplateDataSourceKey.CreateDatabase(item.TreeItemId), langValues.Key, httpContext, false, transaction);

                        List<string> upd = new List<string>();
                        foreach (KeyValuePair<string, TemplateControlValue> controlValue in langValues.Value)
                            if (template.Controls.TryGetValue(controlValue.Key, out TemplateControl templateControl))
                            {
                                TemplateControlValue tcv = null;
                                if (itemData != null)
                                    itemData.ControlValues.TryGetValue(controlValue.Key, out tcv);
                                // A control with no stored value counts as changed. Otherwise the
                                // comparison uses TemplateControlValue.Equals, so unchanged fields
                                // cause no write.
                                if (tcv == null || !controlValue.Value.Equals(tcv))
                                {
                                    CmsDAL.Instance.TreeItems_Controls_AddOrEdit(
                                        userContext.UserId, item.TreeItemId, item.TreeItemHistoryId, langValues.Key,
                                        controlValue.Key, publish, templateControl.ControlType,
                                        controlValue.Value.Value, controlValue.Value.Date, controlValue.Value.Ident, controlValue.Value.State,
                                        controlValue.Value.MetaData != null ? controlValue.Value.MetaData.Serialize() : null,
                                        controlValue.Value.Text,
                                        transaction);
                                    count++;
                                    upd.Add(controlValue.Key);

                                    // special controls:
                                    if (templateControl.MetaBinding == MetaBinding.Title
                                        || templateControl.MetaBinding == MetaBinding.Description
                                        || templateControl.MetaBinding == MetaBinding.Keywords)
                                    {
                                        // Each changed meta-bound control triggers a full settings
                                        // save of the item, with its own concurrency check, audit
                                        // entry and cache refresh.
                                        SaveTreeItemInternal(userContext, item, langValues.Key, templateControl.MetaBinding,
                                                string.IsNullOrEmpty(controlValue.Value.Text) ? controlValue.Value.Value : controlValue.Value.Text,
                                                forceOverwrite, publish, httpContext, transaction);
                                    }
                                }
                            }
                        // Records one summary per language, such as "en" with "title;body".
                        if (upd.Count > 0)
                            controlsUpdated.Add(new KeyValuePair<string, string>(Singleton<Languages>.Instance.GetLanguageShortNameById(langValues.Key), string.Join(";", upd)));
                    }

                    if (count > 0)
                    {
                        // Example: three changes give "3 fields have been updated: en: title;body.
                        // de: title. ".
                        var msg = string.Format(AUDIT_WriteTreeItemPageMsg, count.ToString());
                        foreach (var u in controlsUpdated)
                            msg += string.Format("{0}: {1}. ", u.Key, u.Value);
                        ae = ApplicationContext.Current.AuditManager.Create(this,
                            userContext.UserId,
                            AUDIT_WriteTreeItem,
                            msg,
                                AuditType.Information,
                                item.TreeItemId);
                        ApplicationContext.Current.AuditManager.LogEntry(ae);
                    }
                    // The result is true even when nothing changed. In that case no audit entry is
                    // created and ae is null.
                    return new Status(true, ae);
                }
                catch (Exception ex)
                {
                    var itemId = item == null ? (int?)null : item.TreeItemId;
                    // The "might be inconsistent" text is chosen when at least one control was
                    // already written before the error.
                    var fa = count > 0 ? AUDIT_WriteTreeItemFailed2 : AUDIT_WriteTreeItemFailed;
                    caughtAe = ApplicationContext.Current.AuditManager.LogException(ex, this, itemId);
                    ae = ApplicationContext.Current.AuditManager.Create(this,
                        userContext.UserId,
                        AUDIT_WriteTreeItem,
                        fa,
                            AuditType.Error,
                            itemId);
                }
            }
            else
            {
			        ae = ApplicationContext.Current.AuditManager.Create(this,
                    userContext.UserId,
				        AUDIT_WriteTreeItem,
				        AUDIT_WriteTreeItemPermissions,
					        AuditType.Error,
					        item.TreeItemId);
            }

            if (ae != null)
                ApplicationContext.Current.AuditManager.LogEntry(ae);
            return new Status(false, ae, caughtAe);
		}

        /// <summary>
        /// Saves control values for a known id and history id without loading the item and without
        /// any ACL check. Copy uses it to fill a freshly created version.
        /// </summary>
        public Status SaveControlValues(int treeItemId, int treeItemHistoryId, int templateId, List<KeyValuePair<int, List<KeyValuePair<string, TemplateControlValue>>>> values, bool publish, IHttpContext httpContext, SqlTransactionContainer transaction = null)
        {
            var uid = ApplicationContext.Current.MembershipProvider.GetUser();
            return SaveControlValues(uid, treeItemId, treeItemHistoryId, templateId, values, publish, httpContext, transaction);
        }

        /// <summary>
        /// Same change detection and audit format as the item-based overload, but it reads the
        /// stored data for that exact history version and never updates meta.
        /// </summary>
        private Status SaveControlValues(MembershipUser userContext, int treeItemId, int treeItemHistoryId, int templateId, List<KeyValuePair<int, List<KeyValuePair<string, TemplateControlValue>>>> values, bool publish, IHttpContext httpContext, SqlTransactionContainer transaction = null)
        {
            AuditEntry ae = null;
            AuditEntry caughtAe = null;
            int count = 0;
            List<KeyValuePair<string, string>> controlsUpdated = new List<KeyValuePair<string, string>>();
            try
            {
                Template template = Singleton<TemplatesManager>.Instance.GetTemplate(templateId);
                foreach (KeyValuePair<int, List<KeyValuePair<string, TemplateControlValue>>> langValues in values)
                {
                    // Must load actual, because there could be some conrols, which are not in the update list
                    TemplateDataItem itemData = TemplatesDataAccess.Instance.GetControlsValues(TemplateDataSourceKey.CreateDatabase2(treeItemId, treeItemHistoryId), langValues.Key, httpContext, false, transaction);

                    List<string> upd = new List<string>();
                    foreach (KeyValuePair<string, TemplateControlValue> controlValue in langValues.Value)
                        if (template.Controls.TryGetValue(controlValue.Key, out TemplateControl templateControl))
                        {
                            TemplateControlValue tcv = null;
                            if (itemData != null)
                                itemData.ControlValues.TryGetValue(controlValue.Key, out tcv);
                            // A missing or different stored value leads to a write. Identical
                            // values are skipped and not counted.
                            if (tcv == null || !controlValue.Value.Equals(tcv))
                            {
                                CmsDAL.Instance.TreeItems_Controls_AddOrEdit(
                                    userContext.UserId, treeItemId, treeItemHistoryId, langValues.Key, controlValue.Key, publish,
                                    templateControl.ControlType,
                                    controlValue.Value.Value, controlValue.Value.Date, controlValue.Value.Ident, controlValue.Value.State,
                                    controlValue.Value.MetaData != null ? controlValue.Value.MetaData.Serialize() : null,
                                    controlValue.Value.Text,
                                    transaction);
                                count++;
                                upd.Add(controlValue.Key);
                            }
                        }
                    if (upd.Count > 0)
                        controlsUpdated.Add(new KeyValuePair<string, string>(Singleton<Languages>.Instance.GetLanguageShortNameById(langValues.Key), string.Join(";", upd)));
                }

                if (count > 0)
                {
                    var msg = string.Format(AUDIT_WriteTreeItemPageMsg, count.ToString());
                    foreach (var u in controlsUpdated)
                        msg += string.Format("{0}: {1}. ", u.Key, u.Value);
                    ae = ApplicationContext.Current.AuditManager.Create(this,
                        userContext.UserId,
                        AUDIT_WriteTreeItem,
msg,
                            AuditType.Information,
                            treeItemId);
                    ApplicationContext.Current.AuditManager.LogEntry(ae);
                }
                return new Status(true, ae);
            }
            catch (Exception ex)
            {
                var fa = count > 0 ? AUDIT_WriteTreeItemFailed2 : AUDIT_WriteTreeItemFailed;
                caughtAe = ApplicationContext.Current.AuditManager.LogException(ex, this, treeItemId);
                ae = ApplicationContext.Current.AuditManager.Create(this,
                    userContext.UserId,
                    AUDIT_WriteTreeItem,
                    fa,
                        AuditType.Error,
                        treeItemId);
            }

            if (ae != null)
                ApplicationContext.Current.AuditManager.LogEntry(ae);
            return new Status(false, ae, caughtAe);
        }

        #endregion

        /// <summary>
        /// Builds a row for every cached item in the given language, under the lock.
        /// </summary>
        internal List<TreeItemRow> GetByLanguage(int languageId)
        {
            lock (this)
            {
                return dictPathItems.Values.Select(ti => new TreeItemRow(ti, languageId)).ToList();
            }
        }

        /// <summary>
        /// Copies the items under the lock and filters outside it, so ItemReference construction
        /// does not hold the cache lock.
        /// </summary>
        internal List<ItemReference> GetTemplateReferences(int templateId, int languageId, IHttpContext httpContext)
        {
            List<TreeItem> items;
            lock (this)
                items = dictPathItems.Values.ToList();
            return items.Where(ti => ti.TemplateId.HasValue && ti.TemplateId.Value == templateId)
                .Select(ti => new ItemReference(ti, languageId, httpContext)).ToList();
        }

        /// <summary>
        /// Turns free text into a path segment. Input of two characters or fewer becomes empty.
        /// Otherwise accents are removed and every non-alphanumeric character becomes "-". For
        /// example, "Our team!" becomes "Our-team-".
        /// </summary>
        public string GetValidPathCharacters(string path)
        {
            if (!string.IsNullOrEmpty(path) && path.Length > 2)
            {
                path = Obrovio.Common.Globalization.Tools.RemoveAccents(path);
                path = invalidCharactersFiltr.Replace(path, "-");
            }
            else
                path = string.Empty;
            return path;
        }

        #region Tag cloud & keywords

        /// <summary>
        /// Walks items depth-first. A page qualifies when it is visible, has a template in the
        /// templates list, has enabled and published meta in the language, and is accessible to the
        /// user. An accessible visible folder with children is descended into, and is also added
        /// when includeFoldersInResult is set.
        /// </summary>
        private void CollectTreeItems(MembershipUser userContext, List<TreeItemsListItem> tis, IEnumerable<TreeItem> items, bool crawlSubFolders, int[] templates, int languageId, bool includeFoldersInResult)
        {
            foreach (TreeItem item in items)
            {
                // select non-folder items only
                if ((item.IsVisible && !item.IsFolder && item.TemplateId.HasValue && item.ContainsMetaLanguage(languageId))
                    &&
                    (item.GetMeta(languageId) is PathAndMetaInfo mi) && mi.Enabled && mi.Published
                    && templates.Contains(item.TemplateId.Value) && item.GetACLEntry(userContext).CanAccess)
                    tis.Add(new TreeItemsListItem(item, null));
                else if (item.IsVisible && item.IsFolder && item.Items != null && item.GetACLEntry(userContext).CanAccess)
                {
                    if (includeFoldersInResult)
                    {
                        tis.Add(new TreeItemsListItem(item, null));
                    }
                    CollectTreeItems(userContext, tis, item.Items, crawlSubFolders, templates, languageId, includeFoldersInResult);
                }
            }
        }

        /// <summary>
        /// Starts from the root folder's children (only subfolders when collectOnlySubFolders is
        /// set), or from the site roots when there is no root folder or it has no children.
        /// Matching items are collected, and their template data can be attached in one batch load.
        /// </summary>
        private List<TreeItemsListItem> GetTreeItemsList(MembershipUser userContext, TreeItem rootFolder, int languageId, bool collectOnlySubFolders,
            bool crawlSubFolders, bool loadTemplateData, int[] templates, IHttpContext httpContext, bool includeFoldersInResult)
        {
            List<TreeItemsListItem> tis = new List<TreeItemsListItem>();

            IEnumerable<TreeItem> itemsToCheck;

            if (rootFolder != null && rootFolder.Items != null)
            {
                if (collectOnlySubFolders)
                    itemsToCheck = rootFolder.Items.Where(ti => ti.IsFolder);
                else
                    itemsToCheck = rootFolder.Items;
            }
            else
                itemsToCheck = GetRootItems(httpContext);

            CollectTreeItems(userContext, tis, itemsToCheck, crawlSubFolders, templates, languageId, includeFoldersInResult);

            if (loadTemplateData)
            {
                IEnumerable<TreeItem> items = tis.Select(t => t.TreeItem);
                // The batch result is keyed by TreeItemId. An item without data keeps a null Data.
                var controlsValuesDictionary = TemplatesDataAccess.Instance.GetControlsValues(items, languageId, httpContext);
                tis.ForEach(t =>
                    {
                        TemplateDataItem tdi = null;
                        if (controlsValuesDictionary.TryGetValue(t.TreeItem.TreeItemId, out tdi))
                        {
                            t.Data = tdi;
                        }
                    });
            }

            return tis;
        }

        //Supports full path
        public List<TreeItemsListItem> GetTreeItemsList(TreeItem rootFolder, int languageId, bool collectOnlySubFolders, bool crawlSubFolders, bool loadTemplateData, int[] templates,
            IHttpContext httpContext, bool includeFoldersInResult = false)
        {
            // Runs as the membership provider's current user, so ACL filtering matches the caller.
            var uid = ApplicationContext.Current.MembershipProvider.GetUser();
            return GetTreeItemsList(uid, rootFolder, languageId, collectOnlySubFolders, crawlSubFolders, loadTemplateData, templates, httpContext, includeFoldersInResult);
        }

        /// <summary>
        /// Builds keyword groups from the pages GetTreeItemsList returns without template data.
        /// Keywords are split on ',' and ';' and trimmed, then grouped without regard to case. The
        /// same keyword twice on one page adds that page twice.
        /// </summary>
        private TagCloudItem.TagClouds GetKeywordsListInternal(TreeItem rootFolder, int languageId, bool collectOnlySubFolders,
            bool crawlSubFolders, int[] templates, IHttpContext httpContext)
        {
            var ti = GetTreeItemsList(rootFolder, languageId, collectOnlySubFolders, crawlSubFolders, false, templates, httpContext, false);
            TagCloudItem.TagClouds allKeywords = new TagCloudItem.TagClouds();

            ti.ForEach(tili =>
                {
                    PathAndMetaInfo pmi = tili.TreeItem.GetMeta(languageId);
                    if (pmi != null && !string.IsNullOrEmpty(pmi.Keywords))
                    {
                        // Example: "News, sport; news" on page P gives the key "news" with P
                        // listed twice and the key "sport" with P once. The displayed Text keeps
                        // the casing seen first.
                        pmi.Keywords.Split(new char[] { ',', ';' }).ToList().ForEach(k =>
                            {
                                k = k.Trim();
                                if (allKeywords.ContainsKey(k))
                                    allKeywords[k].ContainingTreeItems.Add(tili.TreeItem);
                                else
                                    allKeywords.Add(k, tili.TreeItem);
                            });
                    }
                }
            );

            return allKeywords;
        }

        /// <summary>
        /// Maps each lowercased keyword to the number of page occurrences collected for it.
        /// </summary>
        public Dictionary<string, int> GetKeywordsList(TreeItem rootFolder, int languageId, bool collectOnlySubFolders,
            bool crawlSubFolders, int[] templates, IHttpContext httpContext)
        {
            var tag = GetKeywordsListInternal(rootFolder, languageId, collectOnlySubFolders, crawlSubFolders, templates, httpContext);
            return tag.ToDictionary(item => item.Key, item => item.Value.Count);
        }

        /// <summary>
        /// Returns the full cloud, so callers can read the pages for each keyword and the weights.
        /// </summary>
        public TagCloudItem.TagClouds GetKeywordsCloud(TreeItem rootFolder, int languageId, bool collectOnlySubFolders,
            bool crawlSubFolders, int[] templates, IHttpContext httpContext)
        {
            var tag = GetKeywordsListInternal(rootFolder, languageId, collectOnlySubFolders, crawlSubFolders, templates, httpContext);
            return tag;
        }

        /// <summary>
        /// One keyword in a cloud: its display text, the pages it came from (with repeats), and a
        /// back reference to the collection it belongs to, used for weighting.
        /// </summary>
        public class TagCloudItem
        {

            private readonly string text;
            private readonly List<TreeItem> containingTreeItems;
            private readonly TagClouds tagClouds;

            /// <summary>
            /// Only TagClouds.Add creates entries, so every item starts with exactly one page and
            /// knows its collection.
            /// </summary>
            private TagCloudItem(TagClouds tagClouds, string text, TreeItem containingTreeItem)
            {
                this.text = text;
                this.containingTreeItems = new List<TreeItem>();
                this.containingTreeItems.Add(containingTreeItem);
                this.tagClouds = tagClouds;
            }

            public string Text
            {
                get
                {
                    return this.text;
                }
            }

            /// <summary>
            /// Text encoded with HttpUtility.UrlEncode so it can be placed in a URL.
            /// </summary>
            public string UrlSafeText
            {
                get
                {
                    return System.Web.HttpUtility.UrlEncode(Text);
                }
            }

            public List<TreeItem> ContainingTreeItems
            {
                get
                {
                    return this.containingTreeItems;
                }
            }

            /// <summary>
            /// Counts occurrences, not distinct pages, because a page can be listed more than once.
            /// </summary>
            public int Count
            {
                get
                {
                    return this.containingTreeItems.Count;
                }
            }

            public TagClouds TagCloudsCollection
            {
                get
                {
                    return this.tagClouds;
                }
            }

            /// <summary>
            /// The share of this tag in all occurrences, scaled to 10000. For example, a count of 3
            /// out of a total of 60 gives 500. Without a collection, or when the total is 0, the
            /// raw count is returned.
            /// </summary>
            public double Weight
            {
                get
                {
                    if (this.TagCloudsCollection != null && this.TagCloudsCollection.TotalCount > 0)
                    {
                        //d = Normalized value of current object to the total;
                        //i = Number of tags in current item
                        //t = Summ of the number of each tag occourence

                        double localCount = Convert.ToDouble(this.Count); //i
                        double totalCount = Convert.ToDouble(this.TagCloudsCollection.TotalCount); //T

                        return (localCount / totalCount) * 10000;
                    }
                    else
                        return this.Count;
                }
            }

            public override string ToString()
            {
                return string.Format("{0} - {1}", this.Text, this.Weight);
            }

            /// <summary>
            /// Dictionary keyed by lowercased keyword. The Add, ContainsKey and indexer declared
            /// here lowercase their argument. Because they hide the base members instead of
            /// overriding them, code that holds the object as a plain Dictionary gets the
            /// case-sensitive base versions.
            /// </summary>
            public class TagClouds : Dictionary<string, TagCloudItem>
            {
                public void Add(string text, TreeItem containingTreeItem)
                {
                    // The key is lowercased, while the item keeps the original text. Adding the
                    // same keyword again, in any case, throws from the base Add.
                    this.Add(text.ToLower(), new TagCloudItem(this, text, containingTreeItem));
                }

                public new bool ContainsKey(string tag)
                {
                    return base.ContainsKey(tag.ToLower());
                }

                /// <summary>
                /// Returns null instead of throwing for an unknown tag.
                /// </summary>
                public new TagCloudItem this[string tag]
                {
                    get
                    {
                        TagCloudItem tci = null;
                        if (this.TryGetValue(tag.ToLower(), out tci))
                            return tci;
                        else
                            return null;
                    }
                }

                /// <summary>
                /// Recomputed from all items on every call, so computing Weight for every tag
                /// repeats this sum once per tag.
                /// </summary>
                public int TotalCount
                {
                    get
                    {
                        return this.Values.Sum(v => v.Count);
                    }
                }
            }
        }

        #endregion
    }
}
