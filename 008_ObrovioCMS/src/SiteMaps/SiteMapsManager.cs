/*
 * Keeps an in-memory copy of all sitemaps and banners, plus a per-sitemap cache of their item
 * rows, and writes changes back through SiteMapsDAL. The constructor loads the list once and
 * registers with the CMS background thread, whose dispatch calls Load to reload the list and
 * refresh or drop cached item rows. Read methods serve from memory; only history lookups always go
 * to the database. Save and Delete check the caller's ACL entry, call the DAL, update the
 * in-memory list, and record an audit entry for success, refusal or failure. Loads and saves
 * coordinate through a running-save counter and a "not reading" event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common;
using Obrovio.Common.Security.Auditing;
using Obrovio.CMS.DAL;
using Obrovio.Common.DAL;
using Obrovio.Common.Security;
using Obrovio.Common.Security.ACLs;
using System.Threading;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Settings;

namespace Obrovio.CMS.SiteMaps
{
    /// <summary>
    /// A single shared instance. It is audited under the source name below, and the dispatcher
    /// calls it back through the IDispatcherClient members at the end.
    /// </summary>
    public class SiteMapsManager : Singleton<SiteMapsManager>, IAuditable, IDispatcherClient
    {
        /// <summary>
        /// Item rows for each sitemap, keyed by SiteMapId. Only current items are stored here; rows
        /// read for a history id never enter this cache.
        /// </summary>
        private ConcurrentDictionary<int, CacheItem<List<ItemRow>>> itemRowsCache;
        /// <summary>
        /// Number of Save calls in progress. While it is above zero, a non-forced Load skips its
        /// reload.
        /// </summary>
        private volatile int savingsCounter;
        /// <summary>
        /// Starts signalled. Load resets it while reading and sets it again in its finally block,
        /// so a forced Load can wait for a running read to end.
        /// </summary>
        private ManualResetEvent isNotReadingEvent = new ManualResetEvent(true);
        private volatile bool isReading;
        private DateTime lastRead;
        /// <summary>
        /// Replaced as a whole by each Load. Save and Delete add or remove entries in place between
        /// loads.
        /// </summary>
        private List<SiteMap> sitemaps;

        /// <summary>
        /// The nullable setting is cast to TimeSpan, so reading this while the setting is null
        /// throws InvalidOperationException.
        /// </summary>
        private TimeSpan CacheTime => (TimeSpan)Obrovio.CMS.Settings.Configuration.AppSettings.CacheServicesTime;
        /// <summary>
        /// Cache entries older than four cache periods are dropped. For example, a 5-minute
        /// CacheServicesTime gives 20 minutes.
        /// </summary>
        private TimeSpan MaxAgeInCache => new TimeSpan(Obrovio.CMS.Settings.Configuration.AppSettings.CacheServicesTime.Value.Ticks * 4);

        /// <summary>
        /// This only makes sure the background thread runs. It does not reload anything itself;
        /// reloading is left to dispatch.
        /// </summary>
        private void CheckLoad()
        {
            ApplicationContext.Current.CmsBackgroundThread.EnsureThreadIsRunning();
        }

        internal void Load(bool force = false)
        {
            Load(null, force);
        }

        /// <summary>
        /// Proceeds in two cases: no read is running and no save is in flight, or force is set and
        /// the running read ends within 30 seconds. A forced load therefore runs even while saves
        /// are in progress. When neither case holds, the call returns without doing anything.
        /// </summary>
        private void Load(object state, bool force)
        {
            if ((!isReading && savingsCounter == 0) ||
                (force && isNotReadingEvent.WaitOne(30000)))
            {
                isNotReadingEvent.Reset();
                isReading = true;
                
                try
                {
                    // Reads the new list into a local first, so readers keep using the old list
                    // until the swap on the next line.
                    var tmpsitemaps = UniformDatabaseAccess<SiteMapsDAL>.Instance.GetSiteMaps();
                    lock (this) this.sitemaps = tmpsitemaps;
                    var ea = new SiteMapRefreshEventArgs();
                    // Works on a snapshot of the cache so that entries can be removed or replaced
                    // during the loop.
                    var itemRowsToRefresh = itemRowsCache.ToList();
                    foreach (var ci in itemRowsToRefresh)
                    {
                        // Stale entries are dropped rather than refreshed. GetSiteMapItems reloads
                        // them from the database on the next request.
                        if (DateTime.Now.Subtract(ci.Value.LastRead) > MaxAgeInCache)
                        {
                            CacheItem<List<ItemRow>> dontcare;
                            itemRowsCache.TryRemove(ci.Key, out dontcare);
                            continue;
                        }                         
                        else
                        {
                            // An entry whose sitemap is missing from the newly read list is
                            // dropped. Otherwise the entry is reloaded only when the sitemap's
                            // Modified time is later than the entry's LastRefresh.
                            var sm = sitemaps.FirstOrDefault(sm0 => sm0.SiteMapId == ci.Key);
                            if (sm == null)
                            {
                                CacheItem<List<ItemRow>> dontcare;
                                itemRowsCache.TryRemove(ci.Key, out dontcare);
                            }
                            else if (sm != null && sm.Modified > ci.Value.LastRefresh)
                            {
                                var newItems = new CacheItem<List<ItemRow>>(LoadItemRows(ci.Key, null));
                                // TryUpdate succeeds only if the entry still holds the snapshot
                                // value. If another thread replaced or removed it meanwhile,
                                // TryAdd is tried instead. If that fails too, the other thread's
                                // entry stays and this id is not reported as refreshed. The
                                // GetSiteMapItems call that follows then copies whatever the cache
                                // holds into the sitemap's Items.
                                if (itemRowsCache.TryUpdate(ci.Key, newItems, ci.Value))
                                    ea.RefreshedSiteMapItems.Add(ci.Key);
                                else
                                    if (itemRowsCache.TryAdd(ci.Key, newItems))
                                    ea.RefreshedSiteMapItems.Add(ci.Key);
                                //then refresh siteMpa nodes
                                Instance.GetSiteMapItems(sm);
                            }
                        }
                    }
                    // Subscribers get the ids of every sitemap whose items were reloaded in this
                    // pass, which may be none.
                    if (OnSiteMapItemsRefresh != null) OnSiteMapItemsRefresh(this, ea);
                }
                catch (Exception ex)
                {
                    // A failed read is only logged. The old list and cache remain, and the finally
                    // block still clears the reading state so later loads can run.
                    ApplicationContext.Current.AuditManager.LogException(ex, this);
                }
                finally
                {
                    isReading = false;
                    lastRead = DateTime.Now;
                    isNotReadingEvent.Set();
                }
            }
        }

        private List<ItemRow> LoadItemRows(int siteMapId, int? siteMapHistoryId)
        {
            return UniformDatabaseAccess<SiteMapsDAL>.Instance.GetSiteMapItems(siteMapId, siteMapHistoryId);
        }

        /// <summary>
        /// itemRowsCache and sitemaps must exist before Load, because Load enumerates the cache. At
        /// this point no read or save can be running, so this non-forced Load always reaches the
        /// database.
        /// </summary>
        public SiteMapsManager()
        {
            this.savingsCounter = 0;
            this.itemRowsCache = new ConcurrentDictionary<int, CacheItem<List<ItemRow>>>();
            this.sitemaps = new List<Obrovio.CMS.SiteMaps.SiteMap>();
            this.isReading = false;
            this.Load(false);
            this.lastRead = DateTime.Now;
            // Registers with the background thread for dispatch. The dispatch task is the
            // non-forced Load in RunTask, and its interval is CacheTime.
            ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch(this);
        }

        internal event EventHandler<SiteMapRefreshEventArgs> OnSiteMapItemsRefresh;

        #region Read methods

        /// <summary>
        /// Looks the sitemap up in the in-memory list, not the database. On a hit, it fills Items
        /// and OryginalItems on that shared instance before returning it. It returns null when the
        /// id is not loaded.
        /// </summary>
        public SiteMap GetSiteMap(int id)
        {
            this.CheckLoad();
            var result = sitemaps.FirstOrDefault(sm => sm.SiteMapId == id);
            if (result != null)
                GetSiteMapItems(result);
            return result;
        }

        public SiteMap GetSiteMap(string name)
        {
            this.CheckLoad();
            // Matches the name case-insensitively with string.Compare and returns the first match.
            var result = sitemaps.FirstOrDefault(sm => string.Compare(sm.Name, name, true) == 0);
            if (result != null)
                GetSiteMapItems(result);
            return result;
        }

        /// <summary>
        /// Bypasses the in-memory list and reads the sitemap, optionally at a history version, from
        /// the database. With a history id, its items are loaded fresh and not cached.
        /// </summary>
        public SiteMap GetSiteMap(int id, int? siteMapHistoryId)
        {
            var sm = UniformDatabaseAccess<SiteMapsDAL>.Instance.GetSiteMap(id, siteMapHistoryId);
            if (sm != null)
                GetSiteMapItems(sm, siteMapHistoryId);
            return sm;
        }

        internal List<SiteMapHistoryListItem> GetSiteMapHistory(int siteMapId)
        {
            return UniformDatabaseAccess<SiteMapsDAL>.Instance.GetSiteMapHistory(siteMapId);
        }

        internal List<SiteMapItemHistoryListItem> GetSiteMapItemHistory(int itemId)
        {
            return UniformDatabaseAccess<SiteMapsDAL>.Instance.GetSiteMapItemHistory(itemId);
        }

        /// <summary>
        /// Returns the live list itself rather than a copy, unlike the filters and the SiteMaps
        /// property below.
        /// </summary>
        public List<SiteMap> GetSiteMapsAndBanners()
        {
            this.CheckLoad();
            return this.sitemaps;
        }

        public List<SiteMap> GetSiteMaps()
        {
            this.CheckLoad();
            return this.sitemaps.Where(sm => sm.SiteMapType == SiteMapType.SiteMap).ToList();
        }

        public List<SiteMap> GetBanners()
        {
            this.CheckLoad();
            return this.sitemaps.Where(sm => sm.SiteMapType == SiteMapType.Banner).ToList();
        }

        public List<SiteMap> SiteMaps
        {
            // A shallow copy: the list is new, but it holds the same SiteMap instances.
            get { return this.sitemaps.ToList(); }
        }

        /// <summary>
        /// Current items (no history id) come from the cache when present. Otherwise they are read
        /// from the database and cached. TryAdd keeps any entry another thread added first, and
        /// this call then returns its own freshly read list. History reads are never cached.
        /// </summary>
        private List<ItemRow> GetSiteMapItems(int siteMapId, int? siteMapHistoryId)
        {
            var siteMapItems = new List<ItemRow>();
            CacheItem<List<ItemRow>> ci;
            if (siteMapHistoryId == null && itemRowsCache.TryGetValue(siteMapId, out ci))
                siteMapItems = ci.Item;
            else
            {
                siteMapItems = LoadItemRows(siteMapId, siteMapHistoryId);
                if (siteMapHistoryId == null)
                    itemRowsCache.TryAdd(siteMapId, new CacheItem<List<ItemRow>>(siteMapItems));
            }
            return siteMapItems;
        }

        /// <summary>
        /// Only sitemaps with a positive id have stored items; a new, unsaved sitemap gets an empty
        /// list. OryginalItems is rebuilt as item-to-parent pairs only on the backend. On other
        /// hosts it stays empty, so a later Save finds no nodes to delete.
        /// </summary>
        internal void GetSiteMapItems(SiteMap sm, int? siteMapHistoryId = null)
        {
            if (sm.SiteMapId > 0)
            {
                sm.Items = GetSiteMapItems(sm.SiteMapId, siteMapHistoryId);
                sm.OryginalItems = new SiteMapNodesList();
                if (ApplicationConfiguration.Current.IsBackend)
                    sm.Items.ForEach(i => sm.OryginalItems.Add(i.ItemId, i.ParentItemId));
            }
            else
                sm.Items = new List<ItemRow>();
        }

        /// <summary>
        /// The next GetSiteMapItems for this id reads from the database again.
        /// </summary>
        internal void RemoveItemsFromCache(int siteMapId)
        {
            CacheItem<List<ItemRow>> ci;
            itemRowsCache.TryRemove(siteMapId, out ci);
        }

        public ACLEntry GetDefaultACLEntry()
        {
            var cu = ApplicationContext.Current.MembershipProvider.GetUser();
            return GetDefaultACLEntry(cu);
        }

        public ACLEntry GetDefaultACLEntry(MembershipUser mu)
        {
            ACLEntry res;
            // Looks up the entry for the user's roles, or for a one-element role array when there
            // is no user. It falls back to ACLEntry.Default when no entry is found.
            bool hasACL = ApplicationContext.Current.ACLManager.GetACLEntry((byte)3, 0, (byte)ApplicationContext.Current.MembershipProvider.ApplicationID,
                        mu != null ? mu.RoleIDs : new int[1], out res);
            if (hasACL)
                return res;
            else
                return ACLEntry.Default;
        }

        #endregion

        #region Write methods

        /// <summary>
        /// Saves as the current user. forceOverwrite and publish are passed straight to
        /// SiteMap_AddOrEdit.
        /// </summary>
        public SiteMapSaveResult Save(SiteMap sm, bool forceOverwrite = false, bool publish = true, SqlTransactionContainer transaction = null)
        {
            var userContext = ApplicationContext.Current.MembershipProvider.GetUser();
            return Save(userContext, sm, forceOverwrite, publish, transaction);
        }

        /// <summary>
        /// A zero SiteMapId means create, which needs CanCreateSubObjectes; any other id means
        /// edit, which needs CanWrite. Success returns from inside the try. Any other database
        /// status, an exception or a permission refusal falls through to the final return with a
        /// false status. An unhandled status creates no audit entry.
        /// </summary>
        private SiteMapSaveResult Save(MembershipUser userContext, SiteMap sm, bool forceOverwrite, bool publish, SqlTransactionContainer transaction = null)
        {
            int? siteMapId = null;
            AuditEntry ae = null;

            AuditEntry aeFailure = null;
            bool hasBeenInserted = false;
            int? siteMapParentHistoryId = null;

            // Starts as WasNotSaving with the sitemap's current ids. Paths that never reach the
            // database return this value.
            var result = new SiteMapSaveResult(string.Empty, SiteMapSaveStatus.WasNotSaving, sm.SiteMapId, sm.SiteMapHistoryId, sm.PublishedSiteMapHistoryId);
            if (sm.SiteMapId != 0)
            {
                siteMapId = sm.SiteMapId;
                siteMapParentHistoryId = sm.SiteMapHistoryId;
            }
            if (((siteMapId.HasValue && (bool)sm.GetACLEntry(userContext).CanWrite)) ||
                (!siteMapId.HasValue && (bool)sm.GetACLEntry(userContext).CanCreateSubObjectes))
                try
                {
                    Interlocked.Increment(ref savingsCounter);
                    
                    SiteMapNodesList itemsToDelete = null;

                    // The history id read earlier is passed as the parent version. The database
                    // then reports NewerVersionExists if someone else saved in between, unless
                    // forceOverwrite is set.
                    result = UniformDatabaseAccess<SiteMapsDAL>.Instance.SiteMap_AddOrEdit(siteMapId, siteMapParentHistoryId, userContext.UserId,
                                                            userContext.UserName, (int)ApplicationContext.Current.CurrentUser.ClientIpv4, sm.Name, sm.Description,
                                                            sm.SiteMapType, sm.Options.Serialize(), sm.BlockUserEdit, sm.BindedId,
                                                            sm.ApiAvailability == null ? (byte?)null : (byte)sm.ApiAvailability,
                                                            forceOverwrite, publish, transaction);
                    if (result.Result == SiteMapSaveStatus.Success)
                    {
                        //SiteMap.SiteMap_AddOrEdit returns negetive siteMapId for duplicated names and positive siteMapId for saved sitemap
                        if (siteMapId.HasValue)
                            hasBeenInserted = siteMapId.Value == result.SiteMapId;
                        else
                            hasBeenInserted = result.SiteMapId > 0;
                        // A duplicate name is reported as Success with a different or negative id,
                        // and it is audited as a failure. For an edit, the in-memory list below is
                        // still updated in that case.
                        if (hasBeenInserted)
                        {
                            // The database ids are copied back into the caller's object before the
                            // nodes are saved, because SaveNodes writes against sm.SiteMapId and
                            // sm.SiteMapHistoryId.
                            sm.SiteMapId = result.SiteMapId;
                            sm.SiteMapHistoryId = result.SiteMapHistoryId;
                            sm.PublishedSiteMapHistoryId = result.PublishedSiteMapHistoryId;
                            if (siteMapId.HasValue)
                            {
                                // Nodes to delete are those loaded into OryginalItems whose id no
                                // longer appears in Items. For example, originals 10, 11 and 12
                                // with current items 10 and 12 give a delete list of 11.
                                itemsToDelete = new SiteMapNodesList();
                                sm.OryginalItems.Items.Where(oi => sm.Items.All(i => i.ItemId != oi.Key)).ToList()
                                      .ForEach(oi => itemsToDelete.Add(oi.Key, oi.Value));
                                itemsToDelete.Sort();
                            }
                            // Saves the root rows in their Order sequence; SaveNodes then recurses
                            // into their children. Deletions run only after all current nodes are
                            // saved.
                            SaveNodes(userContext.UserId, sm, sm.Items.Where(i => i.ParentItemId == null).OrderBy(i => i.Order).ToArray(), null, transaction);
                            if (itemsToDelete != null)
                                DeleteNodes(userContext.UserId, sm, itemsToDelete, transaction);
                            ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                                siteMapId.HasValue ? AUDIT_SiteMapsEdit : AUDIT_SiteMapsNew,
                                string.Format(AUDIT_SiteMapsSaved, sm.SiteMapId.ToString(), sm.Name),
                                AuditType.EntryUpdated, sm.SiteMapId);
                        }
                        else
                        {
                            ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                                siteMapId.HasValue ? AUDIT_SiteMapsEdit : AUDIT_SiteMapsNew, AUDIT_SiteMapsFailed,
                                AuditType.EntryUpdateFailed, sm.SiteMapId);
                        }
                        if (ae != null) ApplicationContext.Current.AuditManager.LogEntry(ae);
                        if (siteMapId.HasValue)
                        {
                            // For an edit, the stored entry with the same id is replaced by the
                            // caller's object, so later reads return the instance that was just
                            // saved.
                            lock (this.sitemaps)
                            {
                                var sm1 = this.sitemaps.FirstOrDefault(s => s.SiteMapId == siteMapId);
                                if (sm1 != null) this.sitemaps.Remove(sm1);
                                this.sitemaps.Add(sm);
                            }
                        }
                        else
                        {
                            // A new sitemap joins the list only if the database actually inserted
                            // it.
                            lock (this.sitemaps)
                                if (hasBeenInserted && !this.sitemaps.Contains(sm)) this.sitemaps.Add(sm);
                        }
                        return new SiteMapSaveResult(result, new Obrovio.Common.Status(hasBeenInserted, result.SiteMapId, ae));
                    }
                    else if (result.Result == SiteMapSaveStatus.NewerVersionExists)
                    {
                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                                siteMapId.HasValue ? AUDIT_SiteMapsEdit : AUDIT_SiteMapsNew, AUDIT_NewerVersionExists + " " + result.UserName + '.',
                                AuditType.EntryUpdateFailed, sm.SiteMapId);
                        ApplicationContext.Current.AuditManager.LogEntry(ae);
                        return new SiteMapSaveResult(result, new Obrovio.Common.Status(false, result.SiteMapId, ae));
                    }
                    else if (result.Result == SiteMapSaveStatus.SiteMapHasBeenDeleted)
                    {
                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                                siteMapId.HasValue ? AUDIT_SiteMapsEdit : AUDIT_SiteMapsNew, AUDIT_SiteMapHasBeenDeleted + " " + result.UserName + '.',
                                AuditType.EntryUpdateFailed, sm.SiteMapId);
                        ApplicationContext.Current.AuditManager.LogEntry(ae);
                        return new SiteMapSaveResult(result, new Obrovio.Common.Status(false, result.SiteMapId, ae));
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged at once. The failure audit entry is logged after the
                    // finally block, together with the exception entry in the returned status.
                    aeFailure = ApplicationContext.Current.AuditManager.LogException(ex, this, sm.SiteMapId);
                    ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                        siteMapId.HasValue ? AUDIT_SiteMapsEdit : AUDIT_SiteMapsNew, AUDIT_SiteMapsFailed,
                        AuditType.EntryUpdateFailed, sm.SiteMapId);
                }
                finally
                {
                    // Decrements on every path, including exceptions. Increments and decrements
                    // are atomic, so concurrent saves keep an accurate count.
                    Interlocked.Decrement(ref savingsCounter);
                }
            else
                ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                    siteMapId.HasValue ? AUDIT_SiteMapsEdit : AUDIT_SiteMapsNew,
                    siteMapId.HasValue ? AUDIT_SiteMapsPermissionsSave : AUDIT_SiteMapsPermissionsNew, AuditType.EntryUpdateFailed, sm.SiteMapId);
            if (ae != null) ApplicationContext.Current.AuditManager.LogEntry(ae);
            return new SiteMapSaveResult(result, new Obrovio.Common.Status(false, ae, aeFailure));
        }

        /// <summary>
        /// Saves a single item row into the sitemap it belongs to. The sitemap must already be in
        /// the in-memory list. The header is re-saved without forceOverwrite and with publish on,
        /// so a newer version saved by someone else is reported instead of overwritten.
        /// </summary>
        internal SiteMapSaveResult Save(MembershipUser userContext, ItemRow ir, SqlTransactionContainer transaction = null)
        {
            SiteMap sm = null;
            AuditEntry ae = null;
            AuditEntry aeFailure = null;
            // An item with no positive SiteMapId leaves sm null, and the save is then refused with
            // the "not found" message.
            int? siteMapId = ir.SiteMapId > 0 ? ir.SiteMapId : (int?)null;
            if (siteMapId.HasValue)
                sm = sitemaps.FirstOrDefault(s => s.SiteMapId == siteMapId);

            // When the sitemap is unknown, the result carries zero for all three ids.
            SiteMapSaveResult result = sm != null ? new SiteMapSaveResult(string.Empty, SiteMapSaveStatus.WasNotSaving, sm.SiteMapId, sm.SiteMapHistoryId, sm.PublishedSiteMapHistoryId) : new SiteMapSaveResult(string.Empty, SiteMapSaveStatus.WasNotSaving, 0, 0, 0);
            if (((siteMapId.HasValue && sm != null && ((bool)sm.GetACLEntry(userContext).CanWrite))) ||
                (!siteMapId.HasValue && sm != null && (bool)sm.GetACLEntry(userContext).CanCreateSubObjectes))
                try
                {
                    var hasBeenSaved = false;
                    // A parent object, when set, must be one of the sitemap's loaded items.
                    // Otherwise nothing is written and an EntryUpdateFailed audit entry is logged.
                    if (ir.Parent == null || sm.Items.Contains(ir.Parent))
                    {
                        if (siteMapId.HasValue)
                            result = UniformDatabaseAccess<SiteMapsDAL>.Instance.SiteMap_AddOrEdit(siteMapId.Value, sm.SiteMapHistoryId,
                                userContext.UserId, userContext.UserName, (int)ApplicationContext.Current.CurrentUser.ClientIpv4, sm.Name, sm.Description,
                                sm.SiteMapType, sm.Options.Serialize(), sm.BlockUserEdit, sm.BindedId,
                                sm.ApiAvailability == null ? (byte?)null : (byte)sm.ApiAvailability,
                                false, true, transaction);
                        else
                            result = UniformDatabaseAccess<SiteMapsDAL>.Instance.SiteMap_AddOrEdit(null, null, userContext.UserId,
                                userContext.UserName, (int)ApplicationContext.Current.CurrentUser.ClientIpv4, sm.Name, sm.Description,
                                sm.SiteMapType, sm.Options.Serialize(), sm.BlockUserEdit, sm.BindedId, sm.ApiAvailability == null ? (byte?)null : (byte)sm.ApiAvailability,
                                false, true, transaction);
                        if (result.Result == SiteMapSaveStatus.Success)
                        {
                            sm.SiteMapId = result.SiteMapId;
                            sm.SiteMapHistoryId = result.SiteMapHistoryId;
                            sm.PublishedSiteMapHistoryId = result.PublishedSiteMapHistoryId;
                            // Only this row and its descendants found in sm.Items are written. The
                            // parent id comes from the Parent object when set, and from
                            // ParentItemId otherwise.
                            SaveNodes(userContext.UserId, sm, new ItemRow[] { ir }, ir.Parent != null ? (int?)ir.Parent.ItemId : ir.ParentItemId, transaction);
                            ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SiteMapsEdit,
                                string.Format(AUDIT_SiteMapsSaved, sm.SiteMapId.ToString(), sm.Name), AuditType.EntryUpdated, siteMapId ?? 0);
                            hasBeenSaved = true;
                        }
                        else if (result.Result == SiteMapSaveStatus.NewerVersionExists)
                        {
                            ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                                                siteMapId.HasValue ? AUDIT_SiteMapsEdit : AUDIT_SiteMapsNew, AUDIT_NewerVersionExists + " " + result.UserName + '.',
                                                AuditType.EntryUpdateFailed, sm.SiteMapId);
                        }
                        else if (result.Result == SiteMapSaveStatus.SiteMapHasBeenDeleted)
                        {
                            ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                                                siteMapId.HasValue ? AUDIT_SiteMapsEdit : AUDIT_SiteMapsNew, AUDIT_SiteMapHasBeenDeleted + " " + result.UserName + '.',
                                                AuditType.EntryUpdateFailed, sm.SiteMapId);
                        }
                    }
                    else ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                        AUDIT_SiteMapsEdit, string.Format(AUDIT_SiteMapsSaved, sm.SiteMapId.ToString(), sm.Name), AuditType.EntryUpdateFailed, siteMapId ?? 0);
                    if (ae != null) ApplicationContext.Current.AuditManager.LogEntry(ae);
                    // Reports the item id, which SaveNodes has already replaced with the id
                    // returned by the database.
                    return new SiteMapSaveResult(result, new Obrovio.Common.Status(hasBeenSaved, ir.ItemId, ae));
                }
                catch (Exception ex)
                {
                    aeFailure = ApplicationContext.Current.AuditManager.LogException(ex, this, sm.SiteMapId);
                    ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                        AUDIT_SiteMapsEdit, AUDIT_SiteMapsFailed, AuditType.EntryUpdateFailed, siteMapId ?? 0);
                }
            else
                if (!siteMapId.HasValue) ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SiteMapsEdit, AUDIT_SiteMapsNotFound, AuditType.EntryUpdateFailed, siteMapId ?? 0);
                else ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SiteMapsEdit, AUDIT_SiteMapsPermissionsSave, AuditType.EntryUpdateFailed, siteMapId ?? 0);
            if (ae != null) ApplicationContext.Current.AuditManager.LogEntry(ae);
            return new SiteMapSaveResult(result, new Obrovio.Common.Status(false, ae, aeFailure));
        }

        /// <summary>
        /// Writes the rows depth-first. nOrder gives each sibling its position 0, 1, 2 and so on in
        /// the order passed in, and that value is written as the node's order. A row with no
        /// languages makes no database call, so its ItemId stays unchanged.
        /// </summary>
        private void SaveNodes(int userId, SiteMap sm, IEnumerable<ItemRow> rows, int? parentId, SqlTransactionContainer transaction = null)
        {
            var nOrder = 0;
            foreach (var ir in rows)
            {
                foreach (var l in ir.Languages.Values)
                {
                    // Every language of a row is written separately. The first call for a new row
                    // (ItemId not positive) sends a null id and receives the new one. Later
                    // languages then pass that id, so they attach to the same node.
                    var oldItemId = ir.ItemId;
                    ir.SynchronizeLinks();
                    UniformDatabaseAccess<SiteMapsDAL>.Instance.SiteMapNode_AddOrEdit(sm.SiteMapId, sm.SiteMapHistoryId,
                        out int iid, out int result, userId, l.Name, ir.Path,
                        ir.ItemId > 0 ? (int?)ir.ItemId : null, parentId, l.LanguageId,
                        l.Baner, l.Headline, l.Text, l.Keywords, nOrder, l.IsVisible, false, ir.ValidFrom, ir.ValidTo, transaction);
                    //set new page id
                    ir.ItemId = iid;
                    l.ItemId = ir.ItemId;
                    // Children still point at the old id. For example, a new row with id -3 and
                    // children whose ParentItemId is -3 receives iid 57; those children are moved
                    // to 57, so the recursive call below, which selects children by ParentItemId,
                    // finds them.
                    sm.Items.Where(i => i.ParentItemId.HasValue && i.ParentItemId == oldItemId).ToList()
                      .ForEach(i => i.ParentItemId = ir.ItemId);
                }
                //go recursive
                SaveNodes(userId, sm, sm.Items.Where(i => i.ParentItemId == ir.ItemId).OrderBy(i => i.Order).ToArray(), ir.ItemId, transaction);
                nOrder += 1;
            }
        }

        /// <summary>
        /// Deletes one node per id in the list, against the sitemap's current history id.
        /// </summary>
        private void DeleteNodes(int userId, SiteMap sm, SiteMapNodesList rows, SqlTransactionContainer transaction = null)
        {
            foreach (var r in (IEnumerable<int>)rows)
            {
                UniformDatabaseAccess<SiteMapsDAL>.Instance.SiteMapNode_Delete(sm.SiteMapId, sm.SiteMapHistoryId, userId, r, transaction);
            }
        }

        #endregion

        #region Delete methods

        /// <summary>
        /// Looks the sitemap up in the in-memory list. An id that is not loaded yields null, and
        /// the delete then returns a false status without any audit entry.
        /// </summary>
        public Status Delete(int siteMapId, SqlTransactionContainer transaction = null)
        {
            return Delete(GetSiteMap(siteMapId), transaction);
        }

        /// <summary>
        /// does nothing if siteMap not exist
        /// </summary>
        public Status Delete(SiteMap sm, SqlTransactionContainer transaction = null)
        {
            var userContext = ApplicationContext.Current.MembershipProvider.GetUser();
            return Delete(userContext, sm, transaction);
        }

        /// <summary>
        /// A null sitemap or a non-positive id returns a false status with no audit entry. A
        /// refused CanDelete or a database error returns false with an audit entry. Success removes
        /// the sitemap from the in-memory list.
        /// </summary>
        private Status Delete(MembershipUser userContext, SiteMap sm, SqlTransactionContainer transaction = null)
        {
            AuditEntry ae = null;
            AuditEntry aeFailure = null;

            if (sm != null && sm.SiteMapId > 0)
            {
                if ((bool)sm.GetACLEntry(userContext).CanDelete)
                    try
                    {
                        UniformDatabaseAccess<SiteMapsDAL>.Instance.SiteMap_Delete(sm.SiteMapId, userContext.UserId, userContext.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4, transaction: transaction);
                        if (sitemaps.Contains(sm)) sitemaps.Remove(sm);
                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId, AUDIT_SiteMapsDelete,
                            string.Format(AUDIT_SiteMapsDeleted, sm.SiteMapId.ToString(), sm.Name), AuditType.EntryUpdated, sm.SiteMapId);
                        ApplicationContext.Current.AuditManager.LogEntry(ae);

                        return new Status(true, ae);
                    }
                    catch (Exception ex)
                    {
                        aeFailure = ApplicationContext.Current.AuditManager.LogException(ex, this, sm.SiteMapId);
                        ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                            AUDIT_SiteMapsDelete, AUDIT_SiteMapsFailed, AuditType.EntryUpdateFailed, sm.SiteMapId);
                    }
                else
                    ae = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
                        AUDIT_SiteMapsDelete, AUDIT_SiteMapsPermissionsDelete, AuditType.EntryUpdateFailed, sm.SiteMapId);
            }
            if (ae != null) ApplicationContext.Current.AuditManager.LogEntry(ae);
            return new Status(false, ae, aeFailure);
        }

        internal void Restore(int siteMapId, SqlTransactionContainer transaction = null)
        {
            UniformDatabaseAccess<SiteMapsDAL>.Instance.SiteMap_Restore(siteMapId, transaction);
            // The reload is not forced, so it is skipped while a read or save is running. The
            // restored sitemap then appears after a later dispatch.
            Load(false);
        }

        #endregion

        #region IAuditable

        /// <summary>
        /// Identifies this class as the source of its audit entries.
        /// </summary>
        public string AuditSourceName
        {
            get { return "SiteMapsManager"; }
        }

        public string ItemID_Name
        {
            get { return "ID"; }
        }

        public string ItemName_Description
        {
            get { return string.Empty; }
        }

        #endregion

        internal List<Usage> FindSiteMapReferences(int siteMapId)
        {
            return UniformDatabaseAccess<SiteMapsDAL>.Instance.FindSiteMapReferences(siteMapId);
        }

        #region Constants

        public const string AUDIT_SiteMapsEdit = "SiteMaps Edit";
        private const string AUDIT_SiteMapsNew = "New SiteMap";
        private const string AUDIT_SiteMapsDelete = "Delete SiteMap";
        
        /// <summary>
        /// Format strings: {0} is the sitemap id and {1} its name.
        /// </summary>
        private const string AUDIT_SiteMapsSaved = "SiteMap saved, ID='{0}', Name='{1}'.";
        private const string AUDIT_SiteMapsDeleted = "SiteMap deleted, ID='{0}', Name='{1}'.";
        private const string AUDIT_SiteMapsFailed = "There was a database error while saving the sitemap.";
        private const string AUDIT_SiteMapsNotFound = "Item does not belong to any valid sitemap.";

        private const string AUDIT_SiteMapsPermissionsSave = "Current user does not have permissions to edit this sitemap.";
        private const string AUDIT_SiteMapsPermissionsNew = "Current user does not have permissions to create new sitemap.";
        private const string AUDIT_SiteMapsPermissionsDelete = "Current user does not have permissions to delete this sitemap.";

        public const string AUDIT_SiteMapHasBeenDeleted = "Sitemap has already been deleted by user";
        public const string AUDIT_NewerVersionExists = "A newer version of sitemap has already been saved by user";

        #endregion

        #region IDispatcherClient

        /// <summary>
        /// A dispatch run is a non-forced Load, so it is skipped while a read or save is in
        /// progress.
        /// </summary>
        void IDispatcherClient.RunTask()
        {
            Load(false);
        }

        /// <summary>
        /// The dispatch interval follows CacheServicesTime and throws if that setting is null.
        /// </summary>
        TimeSpan IDispatcherClient.DispatchInterval => CacheTime;
        #endregion
    }
}
