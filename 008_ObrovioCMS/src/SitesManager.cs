/*
 * Keeps an in-memory list of CMS sites loaded from the database, decides which site serves a
 * request by matching its host against site bindings, and saves, deletes and restores sites behind
 * ACL checks with audit entries. The constructor loads the list once and registers with a
 * background dispatcher, whose RunTask reloads it; a reload replaces the list and clears the
 * per-host cache. GetCurrentSite first makes sure the default site's defaults are read, then finds
 * the host in the cache or scans the bindings, and falls back to the default site. Readers get a
 * copy of the list taken under a lock on the instance, while Save and Delete change the stored
 * list itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Security;
using Obrovio.Common.Security.ACLs;
using Obrovio.Common.Security.Auditing;
using Obrovio.CMS.DAL;
using Obrovio.CMS.Http;

namespace Obrovio.CMS
{
    /// <summary>
    /// Utility class that controls the CMS sites settings.
    /// </summary>
    public class SitesManager : Singleton<SitesManager>, IAuditable, IDispatcherClient
    {
        #region Static Fields (AUDIT)

        private const string AUDIT_SaveSiteItem = "Save Site Settings";
        /// <summary>
        /// Nine placeholders, filled by SaveSite in this order: enabled flag, SSL flag, default
        /// language id, the tree paths of the base item and of the home, 403, 404 and 500 pages,
        /// and whether the site has an icon.
        /// </summary>
        private const string AUDIT_SaveSiteItemOk = "Site has been saved: Enabled='{0}'; SSL='{1}'; Language='{2}'; BasePath='{3}'; HomePage='{4}'; 403='{5}' 404='{6}'; 500='{7}'; HasIcon='{8}'.";
        private const string AUDIT_SaveSiteItemFailed = "Site has NOT been saved.";
        private const string AUDIT_SaveSiteItemDenied = "Site has NOT been saved: access denied.";

        private const string AUDIT_DeleteSiteItem = "Delete Site";
        private const string AUDIT_DeleteSiteItemOk = "Site has been deleted.";
        private const string AUDIT_DeleteSiteItemFailed = "Site has NOT been deleted.";
        private const string AUDIT_DeleteSiteItemDenied = "Site has NOT been deleted: access denied.";

        #endregion

        /// <summary>
        /// Only PrepareDefaultSite locks on this object; the site list and host cache are guarded
        /// by lock(this) instead.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Set while the default site's defaults are being read. Because C# locks are re-entrant, a
        /// nested call on the same thread could otherwise start a second read.
        /// </summary>
        private bool isReadingDefaultSite = false;

        #region Constructors 

        /// <summary>
        /// Instantiation
        /// </summary>
        public SitesManager()
            : base()
        {
            dtLastLoad = DateTime.MinValue;
            isDefaultSiteReady = false;
            // Starts empty, so if the first load fails, Sites returns an empty copy and every
            // request resolves to the default site.
            sites = new List<SiteItem>();
            hostsCache = new ConcurrentDictionary<string, SiteItem>();
            defaultSite = SiteItem.CreateDefaultInstance();
            isLoading = false;

            // The first load runs synchronously. A database failure is only logged, so
            // construction still succeeds.
            LoadInternal(null);
            ensureThreadIsRunningCount = 0;
            // Registering makes the dispatcher call RunTask, which reloads the list in the
            // background.
            ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch(this);
        }

        #endregion

        #region Fields

        private List<SiteItem> sites;
        /// <summary>
        /// Maps a request host to its resolved site. A null value is stored when no binding
        /// matched, so misses are cached as well. The cache is emptied on every reload.
        /// </summary>
        private ConcurrentDictionary<string, SiteItem> hostsCache;
        private volatile bool isLoading;
        private volatile bool isDefaultSiteReady;
        /// <summary>
        /// Counts calls to Load; see that method for when the counter is reset.
        /// </summary>
        private volatile int ensureThreadIsRunningCount;
        private DateTime dtLastLoad;

        private SiteItem defaultSite;

        #endregion

        #region Methods

        private void LoadInternal(object state)
        {
            // A call that starts while isLoading is set returns at once without reloading.
            if (!isLoading)
            {
                isLoading = true;

                try
                {
                    // The list is fetched before the lock is taken, so readers are blocked only
                    // while the reference is swapped.
                    var s = UniformDatabaseAccess<CmsDAL>.Instance.Sites_GetAll();
                    lock (this)
                    {
                        // The cache is cleared together with the swap, so later host lookups are
                        // resolved again against the new list.
                        this.hostsCache.Clear();
                        this.sites = s;
                    }

                    dtLastLoad = DateTime.Now;
                }
                catch (Exception e)
                {
                    // On failure the previous list and cache stay in place.
                    ApplicationContext.Current.AuditManager.LogException(e, this);
                }
                finally
                {
                    // The flag is reset in finally so that a failed load does not block later
                    // reloads.
                    isLoading = false;
                }
            }
        }

        /// <summary>
        /// Does not read the database. It counts calls and asks the background thread to make sure
        /// it is running. The check comes before the increment: call 102 sees 101 and resets the
        /// counter, and after that every 100th call triggers, such as call 202, call 302 and so on.
        /// </summary>
        private void Load()
        {
            if (ensureThreadIsRunningCount > 100)
            {
                ensureThreadIsRunningCount = 0;
                ApplicationContext.Current.CmsBackgroundThread.EnsureThreadIsRunning();
            }

            ensureThreadIsRunningCount++;
        }

        /// <summary>
        /// Returns the SiteItem for the specified host. If no host-matched site exists, returns null.
        /// </summary>
        /// <param name="host">The host we're looking for</param>
        /// <returns></returns>
        private SiteItem GetSiteForHost(string host)
        {
            // BEGIN: Identify the correct site
            SiteBindingItem binding;
            
            // Identify the exact match host site
            foreach (SiteItem s in Sites)
            {
                // The first pass looks only for a case-insensitive exact host match across all
                // sites. An exact binding on a later site therefore wins over a wildcard on an
                // earlier one.
                binding = s.Bindings.FirstOrDefault(sbi => String.Compare(sbi.HostHeader, host, true) == 0);
                if (binding != null)
                    return s;
            }

            // Identify the wildcard matched site
            foreach (SiteItem s in Sites)
            {
                binding = s.Bindings.FirstOrDefault(sbi => sbi.HostHeader.StartsWith("*") && host.ToLowerInvariant().EndsWith(sbi.HostHeader.ToLowerInvariant().Substring(1)));
                if (binding != null)
                    return s;
            }

            // Otherwise return null
            return null;
        }

        /// <summary>
        /// Returns the default SiteItem.
        /// </summary>
        public SiteItem DefaultSite { get { return this.defaultSite; } }

        /// <summary>
        /// Returns the site item for the current request.
        /// </summary>
        public SiteItem GetCurrentSite(IHttpContext context)
        {
            // Must run first. Until the default site is ready, every call returns the default site
            // without looking at the host.
            this.PrepareDefaultSite(context);
           
            if (this.isDefaultSiteReady)
            {
                // Counts the call toward the periodic check on the background thread.
                this.Load();

                if(context != null && context.RequestUri != null)
                {
                    SiteItem site;
                    // Two requests that miss at the same moment both scan the bindings; TryAdd
                    // keeps whichever result is stored first.
                    if (!hostsCache.TryGetValue(context.RequestUri.Host, out site)) {
                        site = this.GetSiteForHost(context.RequestUri.Host);
                        // A null result is cached too, so an unbound host goes straight to the
                        // default site until the next reload clears the cache.
                        hostsCache.TryAdd(context.RequestUri.Host, site);
                    }

                    if (site != null) return site;
                }
            }

            return this.defaultSite;
        }

        /// <summary>
        /// Ensures that the default site will be read.
        /// </summary>
        internal void PrepareDefaultSite(IHttpContext httpContext)
        {
            // Double-checked: the volatile flag is read without the lock on the fast path, then
            // checked again under the lock.
            if (!isDefaultSiteReady)
            {
                lock (locker)
                {
                    if (!isDefaultSiteReady && !isReadingDefaultSite)
                    {
                        try
                        {
                            isReadingDefaultSite = true;
                            this.DefaultSite.ReadDefaultSiteDefaults(httpContext);
                            isDefaultSiteReady = true;
                        }
                        finally
                        {
                            // Reset even when reading throws. isDefaultSiteReady then stays false,
                            // so the next request tries again.
                            isReadingDefaultSite = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read-only listing of all sites.
        /// </summary>
        public List<SiteItem> Sites
        {
            get
            {
                this.Load();

                lock (this)
                {
                    // Returns a new list each time. Callers may add to it or remove from it
                    // without touching the stored list, but the SiteItem objects in it are shared.
                    return sites.ToList();
                }
            }
        }

        /// <summary>
        /// Determines whether an tree item is a root item, i.e. base tree item of a site.
        /// </summary>
        internal bool IsRootItem(int treeItemId)
        {
            // True if any site uses this tree item as its base item. Sites without a base item
            // never match.
            foreach (SiteItem si in this.Sites)
                if (si.BaseTreeItemId.HasValue && si.BaseTreeItemId.Value == treeItemId)
                    return true;
            return false;
        }

        public SiteItem GetSiteItemForTreeItem(int treeItemId)
        {
            // Takes the first site that either has no base item or whose base item is a parent of
            // the tree item. A site without a base item matches any id, so the order of the list
            // decides the result.
            SiteItem site = this.Sites.FirstOrDefault(si => si.BaseTreeItemId == null || si.BaseTreeItem.IsParentOf(treeItemId));
            if (site != null)
                return site;
            
            return this.defaultSite;
        }

        #region GetImportantTreeItems()

        /// <summary>
        /// Returns list of all tree item ids (numerically greater than 0) that are important for the CMS.
        /// NOTE: Contains duplicate ids. The end result MUST be filtered to remove duplicates.
        /// </summary>
        /// <returns>Enumerator of integers</returns>
        internal IEnumerable<int> GetImportantTreeItems(IHttpContext httpContext)
        {
            // Runs lazily, so the Sites copy is taken when enumeration starts. For each site it
            // yields the home, 403, 404 and 500 ids, then does the same for the default site. Two
            // sites sharing one 404 page yield that id twice.
            foreach (SiteItem si in this.Sites)
            {
                if (si.GetHomePageId(httpContext) != null)
                    yield return (int)si.GetHomePageId(httpContext);

                if (si.GetPage403Id(httpContext) != null)
                    yield return (int)si.GetPage403Id(httpContext);

                if (si.GetPage404Id(httpContext) != null)
                    yield return (int)si.GetPage404Id(httpContext);

                if (si.GetPage500Id(httpContext) != null)
                    yield return (int)si.GetPage500Id(httpContext);
            }

            if (this.DefaultSite.GetHomePageId(httpContext) != null)
                yield return (int)this.DefaultSite.GetHomePageId(httpContext);

            if (this.DefaultSite.GetPage403Id(httpContext) != null)
                yield return (int)this.DefaultSite.GetPage403Id(httpContext);

            if (this.DefaultSite.GetPage404Id(httpContext) != null)
                yield return (int)this.DefaultSite.GetPage404Id(httpContext);

            if (this.DefaultSite.GetPage500Id(httpContext) != null)
                yield return (int)this.DefaultSite.GetPage500Id(httpContext);
        }

        #endregion

        #region GetACLEntry(*)

        /// <summary>
        /// Returns the ACLEntry that is pertinent for the current user.
        /// </summary>
        public ACLEntry GetDefaultACLEntry()
        {
            // Uses the current user from the membership provider, which may be null.
            MembershipUser user = ApplicationContext.Current.MembershipProvider.GetUser();
            return GetDefaultACLEntry(user);
        }

        /// <summary>
        /// Returns the ACLEntry that is pertinent for the given user.
        /// </summary>
        public ACLEntry GetDefaultACLEntry(MembershipUser mu)
        {
            ACLEntry aclEntry;

            int[] roleIDs;
            // For a null user, a single-element role array is built.
            if (mu != null)
                roleIDs = mu.RoleIDs;
            else
                roleIDs = new int[1]; // 0=Guest

            // Asks for the Site object type with object id 0, the site-wide entry for this
            // application. If no entry is found, ACLEntry.Default is returned.
            if (ApplicationContext.Current.ACLManager.GetACLEntry((byte)Security.CmsObjectType.Site, 0, (byte)ApplicationContext.Current.MembershipProvider.ApplicationID, roleIDs, out aclEntry))
                return aclEntry;
            else
                return ACLEntry.Default;
        }

        #endregion

        #endregion

        #region IAuditable members

        public string AuditSourceName
        {
            // Constant source name reported with every audit entry created here.
            get { return "SitesManager"; }
        }

        public string ItemID_Name
        {
            get { return String.Empty; }
        }

        public string ItemName_Description
        {
            get { return String.Empty; }
        }

        #endregion

        #region IDispatcherClient

        void IDispatcherClient.RunTask()
        {
            // Reloads the whole list and clears the host cache, subject to the isLoading check.
            this.LoadInternal(null);
        }

        TimeSpan IDispatcherClient.DispatchInterval
        {
            // Reports a dispatch interval of one minute.
            get { return new TimeSpan(0, 1, 0); }
        }

        #endregion

        #region SaveSite()

        public Status SaveSite(SiteItem site, IHttpContext httpContext)
        {
            // Uses the current user; SaveSite reads UserId from it, so a user must be signed in.
            MembershipUser mu = ApplicationContext.Current.MembershipProvider.GetUser();
            return this.SaveSite(mu, site, httpContext);
        }

        private Status SaveSite(MembershipUser userContext, SiteItem site, IHttpContext httpContext)
        {
            AuditEntry ae = null;
            AuditEntry aeEx = null;
            // A site counts as new when the stored list does not Contain it, as decided by
            // SiteItem equality.
            bool isNewItem = !this.sites.Contains(site);

            // An existing site is checked against its own ACL, while a new one needs write access
            // in the site-wide default entry.
            if (
                    (!isNewItem && (bool)site.GetACLEntry(userContext).CanWrite) //is existing item, and has write access
                    || (isNewItem && (bool)this.GetDefaultACLEntry(userContext).CanWrite) // or is new item, and has default write access
                )
            {
                try
                {
                    // On success, Sites_Save must leave SiteId set, because the audit entry and
                    // the returned Status read SiteId.Value.
                    bool ok = UniformDatabaseAccess<CmsDAL>.Instance.Sites_Save(site, httpContext);
                    if (ok)
                    {
                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveSiteItem,
                            String.Format(AUDIT_SaveSiteItemOk, 
                                    site.Enabled, site._enableSSL, site.DefaultLanguageId,
                                    site.GetTreeItemPath(site.BaseTreeItem, httpContext),
                                    site.GetTreeItemPath(site.GetHomePage(httpContext), httpContext),
                                    site.GetTreeItemPath(site.GetPage403(httpContext), httpContext),
                                    site.GetTreeItemPath(site.GetPage404(httpContext), httpContext),
                                    site.GetTreeItemPath(site.GetPage500(httpContext), httpContext),
                                    site.HasIcon
                            ),
                            AuditType.Add,
                            Convert.ToInt32(site.SiteId.Value),
                            site.Name.Left(50)
                        );

                        // A new site is appended to the stored list; an existing one stays where
                        // it is.
                        if (isNewItem)
                            sites.Add(site);

                        // Success returns here with the audit entry inside the Status, before the
                        // LogEntry call at the end of the method.
                        return new Status(true, (int)site.SiteId.Value, ae);
                    }
                    else
                    {
                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveSiteItem,
                            AUDIT_SaveSiteItemFailed,
                            AuditType.ErrorSave, Convert.ToInt32(site.SiteId ?? -1), site.Name.Left(50));
                    }
                }
                catch (Exception e)
                {
                    // An exception produces both a failed-save entry and a separate exception
                    // entry; both are returned.
                    ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveSiteItem,
                                AUDIT_SaveSiteItemFailed,
                                AuditType.ErrorSave, Convert.ToInt32(site.SiteId ?? -1), site.Name.Left(50));
                    aeEx = ApplicationContext.Current.AuditManager.LogException(e, this, (int)(site.SiteId ?? -1));
                }
            }
            else
            {
                // Denied saves are audited with the site's id, or with -1 when the site has none.
                ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SaveSiteItem,
                    AUDIT_SaveSiteItemDenied, AuditType.ErrorSave, Convert.ToInt32(site.SiteId ?? -1), site.Name.Left(50));
            }

            // Reached only on failure or denial. aeEx stays null unless an exception was caught.
            ApplicationContext.Current.AuditManager.LogEntry(ae);
            return new Status(false, new AuditEntry[] { ae, aeEx });
        }

        #endregion

        #region DeleteSite()

        public Status DeleteSite(short siteId)
        {
            // Searches the stored list directly rather than a copy.
            var si = this.sites.FirstOrDefault(s => s.SiteId.Value == siteId);
            if (si != null)
                return this.DeleteSite(si);

            // An unknown id gives a failed Status with no audit entries.
            return new Status(false);
        }

        /// <summary>
        /// Deletes the specified site.
        /// </summary>
        public Status DeleteSite(SiteItem site)
        {
            MembershipUser mu = ApplicationContext.Current.MembershipProvider.GetUser();
            return this.DeleteSite(mu, site);
        }

        /// <summary>
        /// Deletes the specified site.
        /// </summary>
        /// <param name="userContext">The user requesting the deletion</param>
        /// <param name="site">The item to be deleted</param>
        /// <returns>Returns 'true' on success or 'false' otherwise</returns>
        public Status DeleteSite(MembershipUser userContext, SiteItem site)
        {
            AuditEntry ae = null;
            AuditEntry aeEx = null;

            // The delete permission comes from the site's own ACL entry.
            if ((bool)site.GetACLEntry(userContext).CanDelete)
            {
                // Update DB
                bool remOk = false;
                try
                {
                    if (site.SiteId.HasValue)
                    {
                        // A saved site is deleted in the database first, along with the user and
                        // client IPv4. It is removed from memory only if the database reports
                        // success.
                        if (UniformDatabaseAccess<CmsDAL>.Instance.Sites_Delete(site.SiteId.Value, userContext.UserId, userContext.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4, false, null))
                        {
                            sites.Remove(site);
                            remOk = true;
                        }
                    }
                    else
                    {
                        // A site that was never saved has no database row, so it is only removed
                        // from the list.
                        remOk = sites.Remove(site);
                    }

                    if (remOk)
                    {
                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_DeleteSiteItem,
                                AUDIT_DeleteSiteItemOk, AuditType.Delete,
                                Convert.ToInt32(site.SiteId ?? -1), site.Name.Left(50));

                        // Success returns the entry inside the Status; this method does not call
                        // LogEntry itself.
                        return new Status(true, ae);
                    }
                    else
                    {
                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_DeleteSiteItem,
                                AUDIT_DeleteSiteItemFailed, AuditType.ErrorDelete,
                                Convert.ToInt32(site.SiteId ?? -1), site.Name.Left(50));
                    }
                }
                catch (Exception e)
                {
                    ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_DeleteSiteItem,
                                AUDIT_DeleteSiteItemFailed, AuditType.ErrorDelete,
                                Convert.ToInt32(site.SiteId ?? -1), site.Name.Left(50));
                    aeEx = ApplicationContext.Current.AuditManager.LogException(e, this, (int)(site.SiteId ?? -1));                    
                }
            }
            else
            {
                ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_DeleteSiteItem,
                            AUDIT_DeleteSiteItemDenied, AuditType.ErrorDelete, Convert.ToInt32(site.SiteId ?? -1), site.Name.Left(50));
            }

            // Denied and failed deletes return their entries without logging them here, unlike
            // SaveSite.
            return new Status(false, new AuditEntry[] { ae, aeEx });
        }

        public void RestoreSite(short siteId)
        {
            // Restores the site in the database, then reloads the list synchronously so the site
            // and its bindings reappear and the host cache is cleared. The reload is skipped if
            // another load is marked in progress.
            UniformDatabaseAccess<CmsDAL>.Instance.Sites_Restore(siteId);
            this.LoadInternal(null);
        }

        #endregion

        #region IsOurHost()

        /// <summary>
        /// Determines whether the referrer hostname is our host (in the case where we have multiple hostnames/bindings).
        /// </summary>
        /// <param name="strReferrerHost">The referrer hostname to verify against all our hostnames</param>
        /// <returns>Returns 'true' if at least one of our bindings is hostname 'strReferrerHost'</returns>
        internal bool IsOurHost(string strReferrerHost)
        {
            // Scans the bindings directly without using the host cache. The result is true only
            // when a binding matches and the matched site is not the default site.
            SiteItem si = this.GetSiteForHost(strReferrerHost);

            if (si != null && !si.IsDefaultSite)
                return true;
            else
                return false;
        }

        #endregion
    }
}
