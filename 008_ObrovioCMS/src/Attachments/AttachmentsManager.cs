/*
 * Keeps an in-memory cache of attachments and attachment groups in front of the CmsDAL database
 * calls, along with, per tree item, the ids of its attachments and groups. Public read methods
 * first call BuildAttachments, which at most once per CacheGalleriesTime period queues a
 * background Load. Load reads all attachments, evicts entries that are unread too long or missing
 * from the database, replaces entries modified since their last refresh, drops stale id lists and
 * raises OnAttachmentsRefresh. Lookups go through the id lists and entry dictionaries and fall
 * back to the database, caching what they fetch. Write methods update the database first and then
 * patch or drop the matching cache entries; isRebuilding and dtLastRebuild are shared between
 * request threads and the loading thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;

using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;
using Obrovio.CMS.DAL;
using Obrovio.CMS.Pages;
namespace Obrovio.CMS.Attachments
{
    /// <summary>
    /// The Singleton base supplies the shared Instance used across the application. IAuditable lets
    /// Load pass this object to the audit manager as the source of a logged exception.
    /// </summary>
    public class AttachmentsManager : Singleton<AttachmentsManager>, IAuditable
    {
        private const string CACHE_KEY = "AttachmentsManager.Attachments";

        /// <summary>
        /// Cached attachments keyed by AttachmentId, filled by lookups and NewAttachment, and
        /// refreshed or evicted by Load.
        /// </summary>
        private ConcurrentDictionary<int, CacheItem<Attachment>> attachmentsCache;
        /// <summary>
        /// Cached groups keyed by GroupId, filled by AttachmentGroups_CacheList and removed by
        /// DeleteGroup; Load never touches this dictionary.
        /// </summary>
        private ConcurrentDictionary<int, CacheItem<AttachmentGroup>> attachmentGroupsCache;
        /// <summary>
        /// Maps a TreeItemId to the ids of its attachments. The list holds only ids, so a read
        /// resolves each one through attachmentsCache and skips any id whose entry has been
        /// evicted.
        /// </summary>
        private ConcurrentDictionary<int, CacheItem<List<int>>> attachmentsToTreeItemCache;
        /// <summary>
        /// Maps a TreeItemId to the ids of its attachment groups, resolved through
        /// attachmentGroupsCache the same way.
        /// </summary>
        private ConcurrentDictionary<int, CacheItem<List<int>>> attachmentGroupsToTreeItemCache;

        /// <summary>
        /// Volatile, so request threads see the false that the loading thread writes in Load's
        /// finally block; while it is true, neither rebuild entry point starts another load.
        /// </summary>
        private volatile bool isRebuilding = false;
        /// <summary>
        /// Earliest time the next rebuild may start. It starts a day in the past so the first
        /// BuildAttachments call triggers a load.
        /// </summary>
        private DateTime dtLastRebuild = DateTime.Now.AddDays(-1);

        /// <summary>
        /// Raised at the end of each Load that does not throw, carrying the ids of cache entries
        /// that were replaced.
        /// </summary>
        internal event EventHandler<AttachmentRefreshEventArgs> OnAttachmentsRefresh;

        public AttachmentsManager()
        {
            this.attachmentsCache = new ConcurrentDictionary<int, CacheItem<Attachment>>();
            this.attachmentGroupsCache = new ConcurrentDictionary<int, CacheItem<AttachmentGroup>>();
            this.attachmentsToTreeItemCache = new ConcurrentDictionary<int, CacheItem<List<int>>>();
            this.attachmentGroupsToTreeItemCache = new ConcurrentDictionary<int, CacheItem<List<int>>>();
        }

        /// <summary>
        /// One cache period; it is also the longest time a per-tree-item id list may go since its
        /// refresh before Load drops it.
        /// </summary>
        private TimeSpan CacheTime { get { return Settings.Configuration.AppSettings.CacheGalleriesTime.Value; } }
        /// <summary>
        /// Four cache periods, e.g. a 5-minute period gives 20 minutes; Load evicts entries not
        /// read for longer than this.
        /// </summary>
        private TimeSpan MaxAgeInCache { get { return new TimeSpan(Settings.Configuration.AppSettings.CacheGalleriesTime.Value.Ticks * 4); } }

        /// <summary>
        /// Removes nothing; it only moves the rebuild time back, so the next BuildAttachments call
        /// starts a load unless one is already running.
        /// </summary>
        public void InvalidateCache()
        {
            // The lock covers only this write; BuildAttachments reads and sets the field without
            // taking it.
            lock (this)
            {
                this.dtLastRebuild = DateTime.Now.AddDays(-1);
            }
        }

        /// <summary>
        /// With force, loads synchronously on the calling thread and passes the transaction on to
        /// the database read. Without force, the transaction is ignored and the normal background
        /// path is used.
        /// </summary>
        internal void BuildAttachments(bool force, SqlTransactionContainer transaction = null)
        {
            if (force)
            {
                // If a load is already running, BuildAttachmentsInternal does nothing, and the
                // reset time makes the next BuildAttachments call start a fresh load once the
                // running one ends.
                this.InvalidateCache();
                this.BuildAttachmentsInternal(transaction);
            }
            else
                BuildAttachments();
        }
        /// <summary>
        /// Returns at once and does not wait for the load, so callers read the cache as it
        /// currently is. Setting the rebuild time to now plus CacheTime before queuing makes calls
        /// within that period do nothing.
        /// </summary>
        public void BuildAttachments()
        {
            if (!isRebuilding && this.dtLastRebuild < DateTime.Now)
            {
                this.isRebuilding = true;
                this.dtLastRebuild = DateTime.Now.Add(CacheTime);
                // Load is queued with a null state, so this database read runs without a
                // transaction.
                ThreadPool.QueueUserWorkItem(this.Load);
            }
        }

        /// <summary>
        /// Synchronous counterpart of BuildAttachments: it ignores dtLastRebuild and checks only
        /// whether a load is already running.
        /// </summary>
        private void BuildAttachmentsInternal(SqlTransactionContainer transaction)
        {
            if (!this.isRebuilding)
            {
                this.isRebuilding = true;
                this.dtLastRebuild = DateTime.Now.Add(CacheTime);

                // The transaction travels as the object state, which Load casts back.
                Load(transaction);
            }
        }

        /// <summary>
        /// Refreshes only entries already in attachmentsCache; attachments returned by the database
        /// that are not cached yet are not added here. Those are added by lookups instead.
        /// </summary>
        private void Load(Object state)
        {
            // The as cast yields null for a null state, so the DAL call then receives no
            // transaction.
            SqlTransactionContainer transaction = state as SqlTransactionContainer;
            try
            {
                List<Attachment> list = UniformDatabaseAccess<CmsDAL>.Instance.Attachments_GetAll(transaction);

                AttachmentRefreshEventArgs args = new AttachmentRefreshEventArgs();

                // Iterates a ToList snapshot so that removing and updating entries inside the loop
                // does not disturb the enumeration.
                var list1 = this.attachmentsCache.ToList();
                foreach (KeyValuePair<int, CacheItem<Attachment>> ci in list1)
                {
                    // An entry unread for longer than MaxAgeInCache is evicted whatever its
                    // database state is.
                    if (DateTime.Now.Subtract(ci.Value.LastRead) > MaxAgeInCache)
                    {
                        CacheItem<Attachment> cachevalue;
                        //Evict from cache
                        this.attachmentsCache.TryRemove(ci.Key, out cachevalue);

                        // cachevalue is null when another thread removed the entry first, so no
                        // tree item can be looked up.
                        if (cachevalue != null)
                        {
                            CacheItem<List<int>> cachevalue2;
                            // Dropping both id lists of the entry's tree item makes the next
                            // lookup for that tree item reload from the database. Otherwise it
                            // would find the list and skip the evicted id, returning an incomplete
                            // set.
                            this.attachmentsToTreeItemCache.TryRemove(cachevalue.Item.TreeItemId, out cachevalue2);
                            this.attachmentGroupsToTreeItemCache.TryRemove(cachevalue.Item.TreeItemId, out cachevalue2);
                        }
                    }
                    else
                    {
                        // A linear search of the loaded list for each cached entry.
                        Attachment found = list.FirstOrDefault(a => a.AttachmentId == ci.Key);
                        // An entry absent from the loaded list is removed, and its tree item's id
                        // lists are dropped for the same reason as above.
                        if (found == null)
                        {
                            CacheItem<Attachment> cachevalue;
                            this.attachmentsCache.TryRemove(ci.Key, out cachevalue);

                            if (cachevalue != null)
                            {
                                CacheItem<List<int>> cachevalue2;
                                this.attachmentsToTreeItemCache.TryRemove(cachevalue.Item.TreeItemId, out cachevalue2);
                                this.attachmentGroupsToTreeItemCache.TryRemove(cachevalue.Item.TreeItemId, out cachevalue2);
                            }
                        }
                        else if (found.DateModified > ci.Value.LastRefresh)
                        {
                            CacheItem<Attachment> newcacheitem = new CacheItem<Attachment>(found);

                            CacheItem<List<int>> parentCache;
                            // Adds the id to the list of the tree item the attachment now belongs
                            // to, if that list is cached, so a move between tree items shows up
                            // there. Lists of other tree items are not changed here.
                            if (this.attachmentsToTreeItemCache.TryGetValue(found.TreeItemId, out parentCache))
                            {
                                if (!parentCache.Item.Contains(found.AttachmentId))
                                    parentCache.Item.Add(found.AttachmentId);
                            }

                            CacheItem<List<int>> parentgroupsCache;
                            // Likewise records the attachment's group id under its tree item's
                            // cached group list.
                            if (this.attachmentGroupsToTreeItemCache.TryGetValue(found.TreeItemId, out parentgroupsCache))
                            {
                                if (!parentgroupsCache.Item.Contains(found.GroupId))
                                    parentgroupsCache.Item.Add(found.GroupId);
                            }

                            //Lets update
                            if (this.attachmentsCache.TryUpdate(ci.Key, newcacheitem, ci.Value))
                            {
                                args.RefreshedAttachments.Add(ci.Key);
                            }
                            else
                            {
                                if (this.attachmentsCache.TryAdd(ci.Key, newcacheitem))
                                {
                                    args.RefreshedAttachments.Add(ci.Key);
                                }
                            }
                        }
                    }
                }


                //purge ids with no data
                var refList2 = this.attachmentsToTreeItemCache.ToList();
                // Drops an id list that is unread past MaxAgeInCache or older than one period
                // since refresh, so the next lookup rebuilds it from the database. With a 5-minute
                // period, a list refreshed 6 minutes ago is dropped even if it was just read.
                foreach (KeyValuePair<int, CacheItem<List<int>>> cv in refList2)
                {
                    if (DateTime.Now.Subtract(cv.Value.LastRead) > MaxAgeInCache || DateTime.Now.Subtract(cv.Value.LastRefresh) > this.CacheTime)
                    {
                        CacheItem<List<int>> value = null;
                        //Evict from cache
                        this.attachmentsToTreeItemCache.TryRemove(cv.Key, out value);
                    }
                }

                //purge ids with no data
                var refList3 = this.attachmentGroupsToTreeItemCache.ToList();
                // The same expiry rule applied to the per-tree-item group id lists.
                foreach (KeyValuePair<int, CacheItem<List<int>>> cv in refList3)
                {
                    if (DateTime.Now.Subtract(cv.Value.LastRead) > MaxAgeInCache || DateTime.Now.Subtract(cv.Value.LastRefresh) > this.CacheTime)
                    {
                        CacheItem<List<int>> value = null;
                        //Evict from cache
                        this.attachmentGroupsToTreeItemCache.TryRemove(cv.Key, out value);
                    }
                }


                // Handlers run on the thread doing the load, which is a thread-pool thread on the
                // background path.
                if (OnAttachmentsRefresh != null)
                    OnAttachmentsRefresh(this, args);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a failed background load does not
                // end the pool thread. The cache keeps its contents and the next load waits until
                // dtLastRebuild passes.
                ApplicationContext.Current.AuditManager.LogException(ex, this);
            }
            finally
            {
                // Cleared in finally so that a failed load does not block every later rebuild.
                this.isRebuilding = false;
            }
        }

        /// <summary>
        /// TryAdd stores the tree item's id list only if none exists and caches each attachment
        /// only if its id is not cached yet, so existing entries win. The returned list holds the
        /// objects as passed in, not the cached ones.
        /// </summary>
        private List<Attachment> Attachments_CacheList(IEnumerable<Attachment> list, int? treeItemId)
        {
            if (treeItemId.HasValue)
                this.attachmentsToTreeItemCache.TryAdd(treeItemId.Value, new CacheItem<List<int>>(list.Select(a => a.AttachmentId).ToList()));

            foreach (Attachment a in list)
                this.attachmentsCache.TryAdd(a.AttachmentId, new CacheItem<Attachment>(a));

            List<Attachment> returnlist = list.ToList();
            return returnlist;
        }
        /// <summary>
        /// Unlike the attachment version, existing group entries are overwritten with the fresh
        /// objects. The tree item's id list is still stored only if none exists.
        /// </summary>
        private List<AttachmentGroup> AttachmentGroups_CacheList(IEnumerable<AttachmentGroup> list, int? treeItemId)
        {
            if (treeItemId.HasValue)
                this.attachmentGroupsToTreeItemCache.TryAdd(treeItemId.Value, new CacheItem<List<int>>(list.Select(a => a.GroupId).ToList()));

            foreach (AttachmentGroup ag in list)
            {
                CacheItem<AttachmentGroup> newCacheItem = new CacheItem<AttachmentGroup>(ag);
                // The update delegate ignores the old value and returns the newly built item.
                this.attachmentGroupsCache.AddOrUpdate(ag.GroupId, newCacheItem, (a, b) => newCacheItem);
            }

            List<AttachmentGroup> returnlist = list.ToList();
            return returnlist;
        }
        /// <summary>
        /// Caches both the attachments and the tree item's id list built from them.
        /// </summary>
        private List<Attachment> Attachments_GetFromDbByTreeItemId(int treeItemId)
        {
            return Attachments_CacheList(UniformDatabaseAccess<CmsDAL>.Instance.Attachments_GetByTreeItemId(treeItemId), treeItemId);
        }

        /// <summary>
        /// No tree item id is given because this list answers a single id, not a whole tree item.
        /// </summary>
        private List<Attachment> Attachments_GetFromDbById(int attachmentId)
        {
            return Attachments_CacheList(UniformDatabaseAccess<CmsDAL>.Instance.Attachments_GetById(attachmentId), null);
        }
        /// <summary>
        /// Bypasses the cache entirely and returns the DAL's list as is.
        /// </summary>
        private List<Attachment> Attachments_GetFromDbByIdIncludingDeleted(int attachmentId, SqlTransactionContainer transaction = null)
        {
            return UniformDatabaseAccess<CmsDAL>.Instance.Attachments_GetById(attachmentId, true, transaction);
        }
        /// <summary>
        /// The treeItemId argument is passed on as the id argument of AttachmentsGroups_GetById;
        /// nothing is cached.
        /// </summary>
        private List<AttachmentGroup> AttachmentsGroups_GetFromDbByIdIncludingDeleted(int treeItemId, SqlTransactionContainer transaction = null)
        {
            return UniformDatabaseAccess<CmsDAL>.Instance.AttachmentsGroups_GetById(treeItemId, true, transaction);
        }
        /// <summary>
        /// Uses the tree item's cached id list when present, otherwise loads and caches from the
        /// database, then filters. For example, attachment 7 on item 3 plus a link 9 with
        /// ParentAttachmentId 7 yields only 7 with the defaults; includeParents false drops
        /// attachments whose TreeItemId differs from the one asked for.
        /// </summary>
        private List<Attachment> Attachments_GetByTreeItemId(int treeItemId, bool includeLinks = false, bool includeParents = true)
        {
            CacheItem<List<int>> idsCache;
            List<Attachment> list = new List<Attachment>();

            if (this.attachmentsToTreeItemCache.TryGetValue(treeItemId, out idsCache))
            {
                // Copies the shared id list to an array before iterating, since other threads add
                // to and remove from it.
                int[] arr = idsCache.Item.ToArray();
                foreach (int i in arr)
                {
                    CacheItem<Attachment> valueCache;
                    if (this.attachmentsCache.TryGetValue(i, out valueCache))
                        list.Add(valueCache.Item);
                }
            }
            else
            {
                // On a miss the database result is cached, so the next call takes the first
                // branch.
                list = this.Attachments_GetFromDbByTreeItemId(treeItemId);
            }

            if (!includeParents)
            {
                // Iterates a copy because removing from the list inside its own foreach would
                // throw.
                foreach (Attachment a in list.ToList())
                {
                    if (a.TreeItemId != treeItemId)
                        list.Remove(a);
                }
            }

            if (!includeLinks)
            {
                foreach (Attachment a in list.ToList())
                {
                    if (a.ParentAttachmentId.HasValue)
                        list.Remove(a);
                }
            }

            return list;
        }
        /// <summary>
        /// The attachmentId argument is passed on as the DAL's tree item id together with
        /// dateDeleted; the result is not cached.
        /// </summary>
        private List<Attachment> Attachments_GetFromDbByTreeItemIdIncludingDeleted(int attachmentId, DateTime dateDeleted)
        {
            return UniformDatabaseAccess<CmsDAL>.Instance.Attachments_GetByTreeItemId(attachmentId, dateDeleted);
        }
        /// <summary>
        /// On a cache hit, returns the item itself unless getParent is set and it is a link; a link
        /// yields its parent when the parent is cached.
        /// </summary>
        private Attachment Attachments_GetByAttachmentId(int attachmentId, bool getParent = true)
        {
            CacheItem<Attachment> value;
            if (this.attachmentsCache.TryGetValue(attachmentId, out value))
            {
                if (!getParent || !value.Item.ParentAttachmentId.HasValue)
                    return value.Item;
            

                // If the parent is not cached, execution falls through to a database lookup of the
                // link's own id.
                if (this.attachmentsCache.TryGetValue(value.Item.ParentAttachmentId.Value, out value))
                {
                    return value.Item;
                }
            }

            // The parent is searched for only in the list Attachments_GetById returned, so a link
            // whose parent is not in that list yields null.
            List<Attachment> list = this.Attachments_GetFromDbById(attachmentId);
            if (list != null)
            {
                Attachment a = list.FirstOrDefault(item => item.AttachmentId == attachmentId);
                if (a != null && getParent != false && a.ParentAttachmentId.HasValue)
                    return list.FirstOrDefault(item => item.AttachmentId == a.ParentAttachmentId);
                else
                    return a;
            }

            return null;
        }

        /// <summary>
        /// Checks whether a rebuild is due, then looks the id up in the cache and falls back to the
        /// database.
        /// </summary>
        public Attachment GetAttachment(int attachmentId, bool getParent = true)
        {
            this.BuildAttachments();
            return this.Attachments_GetByAttachmentId(attachmentId, getParent);
        }
        /// <summary>
        /// Always reads from the database, including deleted rows; BuildAttachments here only
        /// schedules the usual background refresh.
        /// </summary>
        public Attachment GetAttachmentIncludingDeleted(int attachmentId, SqlTransactionContainer transaction = null)
        {
            this.BuildAttachments();
            List<Attachment> list = this.Attachments_GetFromDbByIdIncludingDeleted(attachmentId, transaction);
            if (list != null)
            {
                return list.FirstOrDefault(a => a.AttachmentId == attachmentId);
            }
            else
                return null;
        }

        public List<AttachmentGroup> GetAttachmentsGroupIncludingDeleted(int treeItemId, SqlTransactionContainer transaction = null)
        {
            this.BuildAttachments();
            return AttachmentsGroups_GetFromDbByIdIncludingDeleted(treeItemId, transaction);
        }

        /// <summary>
        /// Matches fileName case-insensitively against GetName rather than the stored Name, so a
        /// language-prefixed name such as "en_a.pdf" finds the attachment whose LanguageId is that
        /// language.
        /// </summary>
        public Attachment GetAttachment(int treeItemId, string fileName, int languageId)
        {
            this.BuildAttachments();

            List<Attachment> list = this.Attachments_GetByTreeItemId(treeItemId);
            if (list != null)
                return list.FirstOrDefault(a => string.Compare(fileName, GetName(a.AttachmentId, languageId), true) == 0);
            else
                return null;
        }


        /// <summary>
        /// Returns the plain name unless the attachment's own language is asked for and another
        /// attachment on the same tree item shares its name. In that case the name is prefixed with
        /// the language short name and "_".
        /// </summary>
        public string GetName(int attachmentId, int languageId)
        {
            this.BuildAttachments();

            // getParent is left true, so a link reports its parent's name and language.
            Attachment att = this.GetAttachment(attachmentId);
            if (att == null)
                return null;

            //is not translation
            if (languageId != att.LanguageId)
            {
                return att.Name;
            }

            // Counts among the tree item's attachments with the defaults, that is without links.
            List<Attachment> attachments = this.GetAttachments(att.TreeItemId);
            //if more than one attachment with same name
            if (attachments.Count(a => a.Name == att.Name) > 1)
            {
                // For example, two attachments named "a.pdf" and short name "en" give "en_a.pdf".
                return Singleton<Languages>.Instance.GetLanguageShortNameById(languageId) + "_" + att.Name;
            }
            else
                return att.Name;
        }

        /// <summary>
        /// The caller gets its own list, but the Attachment objects in it are the cached instances.
        /// </summary>
        public List<Attachment> GetAttachments(int treeItemId, bool includeLinks = false, bool includeParents = true)
        {
            this.BuildAttachments();
            return this.Attachments_GetByTreeItemId(treeItemId, includeLinks, includeParents).ToList();
        }

        public List<AttachmentGroup> GetAttachmentGroups(int treeItemId, SqlTransactionContainer transaction = null)
        {
            this.BuildAttachments();
            return this.AttachmentGroups_GetByTreeItemId(treeItemId).ToList();
        }

        /// <summary>
        /// Reads the tree item's attachments for dateDeleted from the database without caching
        /// them.
        /// </summary>
        internal List<Attachment> GetAttachmentsIncludingDeleted(int treeItemId, DateTime dateDeleted)
        {
            this.BuildAttachments();
            return this.Attachments_GetFromDbByTreeItemIdIncludingDeleted(treeItemId, dateDeleted);
        }

        /// <summary>
        /// Inserts the row; the DAL returns the new id and fills the order through the out
        /// parameter. The cached object is built locally with the current time as its dates instead
        /// of being read back.
        /// </summary>
        public Attachment NewAttachment(int treeItemId, int groupId, bool isVisible, bool insertAtStart, int userId, string fileName, int? languageId, string title, int? parentAttachmentId = null)
        {
            try
            {
                int attachmentOrder;

                int attachmentId = UniformDatabaseAccess<CmsDAL>.Instance.Attachments_Add(
                                                                                                  userId
                                                                                                , treeItemId
                                                                                                , groupId
                                                                                                , isVisible
                                                                                                , fileName
                                                                                                , insertAtStart
                                                                                                , out attachmentOrder
                                                                                                , languageId
                                                                                                , parentAttachmentId
                                                                                            );

                // The title is stored only for a positive id and a given language.
                if (attachmentId > 0 && languageId.HasValue)
                    UniformDatabaseAccess<CmsDAL>.Instance.Attachments_Languages_AddOrEdit(userId, attachmentId, languageId.Value, title);

                // Languages holds one language/title pair, or is null when no language is given.
                Attachment att = new Attachment(attachmentId, treeItemId, groupId, isVisible, attachmentOrder, languageId, fileName, DateTime.Now, DateTime.Now, parentAttachmentId, languageId.HasValue ? new KeyValuePair<int, string>[] { new KeyValuePair<int, string>(languageId.Value, title) } : null);

                this.attachmentsCache.TryAdd(attachmentId, new CacheItem<Attachment>(att));

                CacheItem<List<int>> treeItemCache;
                // The id is appended only if the tree item's list is cached; if it is not, the
                // next lookup loads the full set from the database anyway.
                if (this.attachmentsToTreeItemCache.TryGetValue(treeItemId, out treeItemCache))
                {
                    treeItemCache.Item.Add(attachmentId);
                }

                return att;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Content is stored in the database only; the attachment cache is unaffected.
        /// </summary>
        public void NewAttachmentContent(int attachmentId, byte[] content)
        {
            try
            {
                UniformDatabaseAccess<CmsDAL>.Instance.AttachmentsContents_AddOrEdit(attachmentId, content);
            }
            finally
            {
            }
        }


        /// <summary>
        /// getParent is false, so a link is deleted itself rather than its parent. The database
        /// removal receives an audit path built from the tree item path in the default language
        /// plus the group name or id; the cache is cleaned afterwards.
        /// </summary>
        public void Delete(int attachmentId, DateTime dateDeleted, Http.IHttpContext httpContext, SqlTransactionContainer transaction = null)
        {
            Attachment att = this.GetAttachment(attachmentId, false);
            if (att != null)
            {
                // Instance is this same singleton; the group is needed only for its name in the
                // path.
                AttachmentGroup ag = Instance.GetAttachmentGroups(att.TreeItemId).FirstOrDefault(i => i.GroupId == att.GroupId);
                try
                {
                    MembershipUser usr = ApplicationContext.Current.MembershipProvider.GetUser();

                    string fullPath = string.Empty;
                    TreeItem ti = Singleton<PagesManager>.Instance.GetPathItem(att.TreeItemId);
                    if (ti != null)
                        fullPath = ti.GetFullNonEmptyPath(Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext));

                    string groupName = null;
                    if (ag != null)
                        ag.Languages.TryGetValue(Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext), out groupName);

                    // For example, path "/docs" with group name "Manuals" gives "/docs/Manuals",
                    // and with no name for group 12 gives "/docs/12".
                    if (!string.IsNullOrEmpty(groupName))
                        fullPath = fullPath + "/" + groupName;

                    if (string.IsNullOrEmpty(groupName))
                        fullPath = fullPath + "/" + att.GroupId;

                    // The database row is removed before any cache change, so a throwing DAL call
                    // leaves the cache untouched.
                    UniformDatabaseAccess<CmsDAL>.Instance.Attachments_Remove(attachmentId, usr.UserId, usr.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4, fullPath, dateDeleted, false, transaction);

                    CacheItem<List<int>> treeItemCache;
                    if (this.attachmentsToTreeItemCache.TryGetValue(att.TreeItemId, out treeItemCache))
                    {
                        treeItemCache.Item.Remove(attachmentId);

                        // An emptied list is dropped rather than kept, so the next lookup reloads
                        // the tree item from the database.
                        if (treeItemCache.Item.Count == 0)
                        {
                            CacheItem<List<int>> cachevalue;
                            this.attachmentsToTreeItemCache.TryRemove(att.TreeItemId, out cachevalue);
                        }
                    }
                    CacheItem<Attachment> cachevalue2;
                    this.attachmentsCache.TryRemove(att.AttachmentId, out cachevalue2);
                }
                finally
                {
                    ;
                }
            }
        }

        /// <summary>
        /// Picks the group name in the default language, then the first non-blank name in any
        /// language, then falls back to the group id. The DAL receives both the bare tree item path
        /// and the path with the group appended.
        /// </summary>
        public void DeleteGroup(int groupId, int treeItemId, DateTime dateDeleted, Http.IHttpContext httpContext)
        {
            var usr = ApplicationContext.Current.MembershipProvider.GetUser();
            string fullPath = string.Empty;
            TreeItem ti = Singleton<PagesManager>.Instance.GetPathItem(treeItemId);

            if (ti != null)
                fullPath = ti.GetFullNonEmptyPath(Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext));
            
            string preGroupPath = fullPath;
            var ags = this.GetAttachmentGroups(treeItemId);
            AttachmentGroup ag = ags.FirstOrDefault(g => g.GroupId == groupId);

            if (ag != null)
            {
                string groupName;
                if (!ag.Languages.TryGetValue(Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext), out groupName) || string.IsNullOrWhiteSpace(groupName))
                    groupName = ag.Languages.Where(kvp => !string.IsNullOrWhiteSpace(kvp.Value)).Select(kvp => kvp.Value).FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(groupName))
                    fullPath = fullPath + "/" + groupName;
                else
                    fullPath = fullPath + "/" + groupId;
            }
            else
                fullPath = fullPath + "/" + groupId;

            // No transaction is passed; the database removal runs before the cache changes.
            UniformDatabaseAccess<CmsDAL>.Instance.AttachmentGroups_Remove(groupId, usr.UserId, usr.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4, preGroupPath, fullPath, dateDeleted, false, null);

            CacheItem<List<int>> treeItemCache;
            // Removes the group id from its tree item's list, dropping the list once it is empty,
            // then evicts the group entry.
            if (this.attachmentGroupsToTreeItemCache.TryGetValue(treeItemId, out treeItemCache))
            {
                treeItemCache.Item.Remove(groupId);

                if (treeItemCache.Item.Count == 0)
                {
                    CacheItem<List<int>> cachevalue;
                    this.attachmentGroupsToTreeItemCache.TryRemove(treeItemId, out cachevalue);
                }
            }
            CacheItem<AttachmentGroup> cachevalue2;
            this.attachmentGroupsCache.TryRemove(groupId, out cachevalue2);
        }

        /// <summary>
        /// Writes the attachment row, then every language title, and only then touches the cache.
        /// </summary>
        public void Save(Attachment attachment, int userId, bool? isRemoved = null)
        {
            try
            {
                UniformDatabaseAccess<CmsDAL>.Instance.Attachments_Edit(userId
                                                                        , attachment.AttachmentId
                                                                        , attachment.GroupId
                                                                        , attachment.IsVisible
                                                                        , attachment.Order
                                                                        , attachment.Name
                                                                        , attachment.LanguageId
                                                                        , attachment.ParentAttachmentId
                                                                        , isRemoved);
                foreach (var kvp in attachment.Languages)
                    UniformDatabaseAccess<CmsDAL>.Instance.Attachments_Languages_AddOrEdit(userId, attachment.AttachmentId, kvp.Key, kvp.Value);

                this.attachmentsCache.AddOrUpdate(attachment.AttachmentId, new CacheItem<Attachment>(attachment), (a, b) => b);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Copies content straight from the database to the output stream without caching it.
        /// </summary>
        public void StreamAttachmentContent(Stream outputStream, int attachmentId)
        {
            UniformDatabaseAccess<CmsDAL>.Instance.StreamAttachmentContent(outputStream, attachmentId);
        }

        /// <summary>
        /// Returns the DAL's usage table for the attachment and language unchanged.
        /// </summary>
        public DataTable Attachment_FindUsage(int attachmentId, int languageId)
        {
            return UniformDatabaseAccess<CmsDAL>.Instance.Attachment_FindUsage(attachmentId, languageId);
        }

        /// <summary>
        /// Returns the DAL result. Dropping the tree item's group id list makes the next
        /// GetAttachmentGroups reload from the database, and AttachmentGroups_CacheList then
        /// overwrites the cached group objects.
        /// </summary>
        public int SaveGroup(int treeItemId, int? groupId, int languageId, string title, bool isVisible, bool? isRemoved = null)
        {
            int ret = UniformDatabaseAccess<CmsDAL>.Instance.AttachmentGroups_AddOrEdit(treeItemId, groupId, languageId, title, isVisible, isRemoved);

            CacheItem<List<int>> treeItemCache;
            //removes forcing reload
            this.attachmentGroupsToTreeItemCache.TryRemove(treeItemId, out treeItemCache);

            return ret;
        }

        /// <summary>
        /// Loads the tree item's groups and caches both the groups and their id list.
        /// </summary>
        private List<AttachmentGroup> AttachmentGroups_Get(int treeItemId, SqlTransactionContainer transaction = null)
        {
            return this.AttachmentGroups_CacheList(UniformDatabaseAccess<CmsDAL>.Instance.AttachmentGroups_Get(treeItemId, false, transaction), treeItemId);
        }
        /// <summary>
        /// Uses the cached id list when present, otherwise loads from the database; unlike
        /// attachments, no filtering follows.
        /// </summary>
        private List<AttachmentGroup> AttachmentGroups_GetByTreeItemId(int treeItemId, SqlTransactionContainer transaction = null)
        {
            CacheItem<List<int>> idsCache;
            List<AttachmentGroup> list = new List<AttachmentGroup>();

            if (this.attachmentGroupsToTreeItemCache.TryGetValue(treeItemId, out idsCache))
            {
                int[] arr = idsCache.Item.ToArray();
                foreach (int i in arr)
                {
                    CacheItem<AttachmentGroup> valueCache;
                    if (this.attachmentGroupsCache.TryGetValue(i, out valueCache))
                        list.Add(valueCache.Item);
                }
            }
            else
            {
                list = AttachmentGroups_Get(treeItemId, transaction);
            }

            return list;
        }

        /// <summary>
        /// Names this class as the source of audit entries.
        /// </summary>
        string IAuditable.AuditSourceName { get { return "AttachmentsManager"; } }
        string IAuditable.ItemID_Name { get { return "Name"; } }
        string IAuditable.ItemName_Description { get { return string.Empty; } }

    }
}
