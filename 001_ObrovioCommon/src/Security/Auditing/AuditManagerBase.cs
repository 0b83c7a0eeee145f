using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security.Auditing
{
    /// <summary>
    /// This is the base class representing basic audit manager functionality. This class doesn't hold an implementation of 
    /// message processing, queueing and buffering of messages. This is the job of descendant classes.
    /// </summary>
    public class AuditManagerBase : IAuditable, IAuditManager, IAuditManagerBase
    {
        #region private members
        /// <summary>
        /// A private collection of server ids keyed by the server name for caching
        /// </summary>
        private Dictionary<String, Byte> servers;
        /// <summary>
        /// A private collection of audit sources ids keyed by the audit source name
        /// </summary>
        private Dictionary<String, Int16> sources;
        /// <summary>
        /// A private collections of ids keyed by their URL strings
        /// </summary>
        private Dictionary<String, Int32> urls;
        /// <summary>
        /// A private collection of user IDs based on the user name
        /// </summary>
        private Dictionary<String, Int32> users;
        /// <summary>
        /// A private collection of codes
        /// </summary>
        private Dictionary<Int16, AuditEventSourceCodes> codes;

        /// <summary>
        /// An entry buffer for received entries
        /// </summary>
        private ConcurrentQueue<AuditEntry> entries;

        #endregion

        #region public members

        /// <summary>
        /// This is an event raised and fired on a successful log procedure
        /// </summary>
        public AuditEntryLogHandler OnAuditEntryLog;

        #endregion

        public AuditManagerBase() : base()
        {

            // The lookup caches are created on first use; only the queue and DAL are set here.
            entries = new ConcurrentQueue<AuditEntry>();

            dal = UniformDatabaseAccess<AuditManagerDAL>.Instance;
        }

        /// <summary>
        /// Runs only when LogToTextFile is overridden to return true and a path is set. Write
        /// errors are swallowed so the database write still follows.
        /// </summary>
        protected void SaveToTextLog(AuditEntry ae)
        {
            StreamWriter sw = null;
            if (LogToTextFile && !string.IsNullOrEmpty(TextFileLog))
            {
                try
                {
                    // write to text file
                    sw = new StreamWriter(TextFileLog, true);

                    sw.WriteLine(ae.AuditType.ToString());
                    sw.WriteLine(ae.EventDate.ToString());
                    sw.WriteLine(ae.EventName);
                    sw.WriteLine(ae.Message);
                    sw.WriteLine(ae.ServerName);
                    sw.WriteLine(ae.ItemId.GetValueOrDefault(0).ToString());
                    sw.WriteLine(ae.ItemName);

                    sw.WriteLine("==============================================");
                    sw.Flush();
                    sw.Close();
                }
                catch { }
                finally
                {
                    if (sw != null) { sw.Dispose(); sw = null; }
                }
            }
        }

        /// <summary>
        /// This method actually logs the cached entry prepared for logging
        /// </summary>
        private void LogEntry(AuditEntryEventArgs e)
        {
            // The source id is resolved first because event codes are cached per source id. A
            // false return or any exception counts as a failure.
            bool failed = false;
            try
            {
                SaveToTextLog(e.AuditEntry);

                Int16 sourceId = GetSourceIdByName(e.AuditEntry.Source);
                
                failed = !dal.SaveAuditEntry(e.AuditEntry, sourceId, 
                    GetUserIdByName(e.AuditEntry.UserName), GetServerIdByName(e.AuditEntry.ServerName), 
                    GetUrl(e.AuditEntry.Url), GetEventCodeId(sourceId, e.AuditEntry.EventName));
            }
            // just ignore the exception: logging will continue of the next attempt
            catch (Exception ex)
            {
                failed = true;
                // After an exception the worker pauses one second. It also queues an Exception
                // entry carrying this entry's id, which goes through this same path.
                Thread.Sleep(1000);
                LogException(ex, this, e.AuditEntry == null ? Guid.Empty.ToString() : e.AuditEntry.EntryID.ToString());
            }

            // if push to DB failed, put the entry back - and try to save it later
            if (failed && entries.Count < MaxQueueLength)
            {
                entries.Enqueue(e.AuditEntry);
            }
        }

        /// <summary>
        /// The count is taken once, so entries requeued or added during the pass wait for the next
        /// run. Entries more than one day old by EventDate are removed without a handler call or
        /// write.
        /// </summary>
        protected void QueueWorker()
        {
            if (entries.Count > 0)
            {
                var cnt = entries.Count;
                int processed = 0;
                while (processed < cnt)
                {
                    // if we've entered a situation where we have cnt number > 1 (says those x events must be processed)
                    // but the dequeue says there's nothing to process, than break (there's nothing)
                    if (!entries.TryDequeue(out AuditEntry ae)) return;

                    // if we've got a crappy - old entry, just remove - don't process it
                    if ((DateTime.Now - ae.EventDate).TotalDays > 1) { }
                    else
                    {
                        // here's where the extension shall occur
                        var e = new AuditEntryEventArgs(ae);

                        if (OnAuditEntryLog != null)
                        {
                            // Handlers run on the worker thread. If one throws, the pass ends with
                            // the dequeued entry already removed.
                            OnAuditEntryLog.Invoke(e);
                        }

                        if (!e.CancelEntry)
                        {
                            LogEntry(e);
                        }
                    }

                    processed++;
                }
            }
        }

        protected object GetUrl(String url)
        {
            // A null or empty URL is stored as NULL without a cache or database lookup.
            if (String.IsNullOrEmpty(url)) return DBNull.Value;

            return GetUrlIdByName(url);
        }

        /// <summary>
        /// This method returns the ID of a URL by its string name from cache, or from DB and store the cache for later rrequests
        /// </summary>
        /// <param name="url">The URL as entered into the audit manager</param>
        /// <returns>The Url ID as an Integer.</returns>
        protected Int32 GetUrlIdByName(String url)
        {
            if (urls == null) urls = new Dictionary<String, Int32>();

            Int32 id;
            // The lock spans the database call, so each URL is fetched once per instance. Cached
            // ids are never evicted.
            lock (urls)
            {
                if (urls.TryGetValue(url, out id)) return id;
                id = dal.GetUrlIdByName(url);
                urls.Add(url, id);
            }
            return id;
        }

        /// <summary>
        /// This method returns the ID of a server from cache or gets it from DB and stores it in cache for later requests
        /// </summary>
        /// <param name="serverName">The name of the server as provided on the entry</param>
        /// <returns>The server ID as a Byte.</returns>
        public Byte GetServerIdByName(String serverName)
        {
            if (servers == null) servers = new Dictionary<string, byte>();

            Byte id;
            // Same pattern as the URL cache. A null server name throws from the Dictionary lookup.
            lock (servers)
            {
                if (servers.TryGetValue(serverName, out id)) return id;
                id = dal.GetServerIdByName(serverName);
                servers.Add(serverName, id);
            }
            return id;
        }

        public String GetServerNameById(Byte serverId)
        {
            if (servers == null) servers = new Dictionary<string, byte>();

            lock (servers)
            {
                // This is a linear reverse lookup. A miss shows up as the default pair, a null key
                // with value 0. The name then read from the database is added to the forward
                // cache.
                var set = servers.FirstOrDefault((s) => s.Value == serverId);
                if (string.IsNullOrEmpty(set.Key) && set.Value == 0)
                {
                    string name = dal.GetServerNameById(serverId);
                    servers.Add(name, serverId);
                    return name;
                }
                else return set.Key;
            }
        }
        
        /// <summary>
        /// This method returns the ID of an Audit source from cache, or if not found - from DB and stores it in cache for later requests
        /// </summary>
        /// <param name="source">An IAuditble object reference (the Source parameter of an audit entry)</param>
        /// <returns>16-bit integer ID of the audit source</returns>
        protected Int16 GetSourceIdByName(IAuditable source)
        {
            if (sources == null) sources = new Dictionary<string, Int16>();

            Int16 id;
            lock (sources)
            {
                // Keyed by the source's AuditSourceName, so sources sharing a name share one id.
                if (sources.TryGetValue(source.AuditSourceName, out id)) return id;
                id = dal.GetSourceIdByName(source);
                sources.Add(source.AuditSourceName, id);
            }
            return id;
        }

        /// <summary>
        /// This method returns the ID of a user based on the user name
        /// </summary>
        /// <param name="userName">The name of the user as provided on the entry</param>
        /// <returns>The user record ID as an Integer.</returns>
        protected Int32? GetUserIdByName(String userName)
        {
            if (users == null) users = new Dictionary<String, Int32>();

            Int32 id;
            lock (users)
            {
                if (users.TryGetValue(userName, out id)) return id;
                // A null from the DAL makes .Value throw. LogEntry catches this and requeues the
                // entry, so the method never returns null.
                id = dal.GetUserIdByName(userName).Value;
                users.Add(userName, id);
            }
            return id;
        }

        /// <summary>
        /// This method will obtain the event code for a given audit source
        /// </summary>
        /// <param name="sourceId">The audit source id for which to obtain the code ID</param>
        /// <param name="eventName">The name of the event/code from the code collection for the source </param>
        /// <returns>A 4-byte integer ID of the event code</returns>
        protected virtual Int32 GetEventCodeId(Int16 sourceId, String eventName)
        {
            if (codes == null) codes = new Dictionary<short, AuditEventSourceCodes>();

            AuditEventSourceCodes c;
            // Only the per-source code map is created under this lock. Name lookups lock that map
            // alone, so different sources do not block each other.
            lock (codes)
            {
                if (!codes.TryGetValue(sourceId, out c))
                {
                    c = new AuditEventSourceCodes(sourceId);
                    codes.Add(sourceId, c);
                }
            }

            return c.GetEventCodeIdByName(eventName);
        }

        /// <summary>
        /// This method will append the Audit Entry passed to the buffer and queue it for writing to storage
        /// </summary>
        /// <param name="AuditEntry">The AuditEntry to log</param>
        /// <returns>TRUE on success, FALSE otherwise</returns>
        public bool LogEntry(AuditEntry AuditEntry)
        {
            Guid id;
            return LogEntry(AuditEntry, out id);
        }

        /// <summary>
        /// This method will add the entry to the queue for writing 
        /// </summary>
        /// <param name="AuditEntry">The AuditEntry to log</param>
        /// <param name="EntryGuid">The entry GUID</param>
        /// <returns>TRUE on success, FALSE otherwise</returns>
        public bool LogEntry(AuditEntry AuditEntry, out Guid EntryGuid)
        {
            // This only queues the entry; true means queued, not stored. This path ignores
            // MaxQueueLength, which only limits requeued failures.
            if (AuditEntry != null)
            {
                EntryGuid = AuditEntry.EntryID;
                entries.Enqueue(AuditEntry);
                return true;
            }
            else
            {
                EntryGuid = Guid.Empty;
                return false;
            }
        }

        /// <summary>
        /// This method returns the total count of audit entries in the database
        /// </summary>
        /// <returns>A positive integer value for the number of records in the database Audits_Entry table</returns>
        public Int32 GetEventsCount()
        {
            // The database count is reused for up to 30 seconds. It does not include entries still
            // queued.
            lock (this)
            {
                if (!eventsCount.HasValue ||
                    (eventsCount.HasValue && DateTime.Now.Subtract(dtEventsCountRead).TotalSeconds > 30))
                {
                    eventsCount = dal.LogItemsCount();
                    dtEventsCountRead = DateTime.Now;
                }

                return eventsCount.Value;
            }
        }

        /// <summary>
        /// This method is a method to clear the log table in the database by passing a specific date. All entries up to the date passed
        /// will be deleted from storage:
        /// Audits_Entries and subsequent detail tables
        /// </summary>
        public void ClearLog(DateTime date)
        {
            // The log is cleared only when the date is more than 7 days in the past; for example,
            // a date 3 days ago does nothing. The resulting Success entry
            // is added to this instance's queue.
            if (DateTime.Now.Subtract(date).TotalDays > 7)
            {
                dal.ClearLog(date);
                LogEntry(ApplicationContext.Current.AuditManager.Create
                (this, ApplicationContext.Current.CurrentUser.UserName, "Log Cleared", "All entries older than '" + date.ToString() + "' have been deleted.", AuditType.Success, null, String.Empty));
            }
        }

        /// <summary>
        /// This method will retrieve a single audit entry from the database based on the AuditEntryId
        /// </summary>
        /// <param name="AuditEntryId">The Guid of the audit entry to retrieve</param>
        /// <returns>An AuditEntry insatnce</returns>
        public AuditEntry GetEntryById(Guid AuditEntryId)
        {
            // The queue is checked first so entries not yet written are found. In that case the
            // queued object itself is returned.
            var e = entries.FirstOrDefault((ae) => ae.EntryID == AuditEntryId);
            if (e != null) return e;

            return dal.GetEntryById(AuditEntryId);
        }

        public List<AuditEntry> GetAllEvents(int pageIndex, int pageSize)
        {
            return GetAllEvents(pageIndex, pageSize, string.Empty, null, string.Empty);
        }


        public List<AuditEntry> GetAllEvents(int pageIndex, int pageSize, String sortColumn, SortOrder? sort, String where)
        {
            // combine the queue for the first page
            if (pageIndex == 1)
            {
                // Page 1 adds every queued entry to the database page, so it can hold more than
                // pageSize items. It is re-sorted by EventDate whatever sortColumn says. Union and
                // Distinct use reference equality, since AuditEntry only implements the
                // two-argument IEqualityComparer methods.
                return entries.AsEnumerable().ToList().Union(InternalGetAllEvents(pageIndex, pageSize, sortColumn, sort, where)).Distinct().OrderByDescending((ae) => ae.EventDate).ToList();
            }
            else
            {
                return InternalGetAllEvents(pageIndex, pageSize, sortColumn, sort, where);
            }
        }

        private List<AuditEntry> InternalGetAllEvents(int pageIndex, int pageSize)
        {
            return InternalGetAllEvents(pageIndex, pageSize, string.Empty, null, string.Empty);
        }

        private List<AuditEntry> InternalGetAllEvents(int pageIndex, int pageSize, String sortColumn, SortOrder? sort, String where)
        {
            return dal.GetAllEvents(pageIndex, pageSize, sortColumn, sort, where).ToList();
        }

        public List<AuditEntry> GetTopEntries()
        {
            int qCount = 0;
            int cnt = 0;

            List<AuditEntry> buffered = null;

            // The lock covers only the queue snapshot; the database read happens outside it.
            lock (this)
            {
                qCount = entries.Count;
                // With more than 10 queued entries the database is not read at all.
                if (qCount > 10) return entries.OrderByDescending((ae) => ae.EventDate).Take(10).ToList();

                cnt = 10 - qCount;

                buffered = entries.AsEnumerable().ToList();
            }

            return buffered.Union(InternalGetAllEvents(1, 10)).OrderByDescending((ae) => ae.EventDate).Take(10).ToList();
        }

        #region IAuditManager implementation
        public virtual String ApplicationName 
        { 
            get
            {
                // When no name is set, this falls back to the application context's name. Setting
                // a name clears the held id.
                if (string.IsNullOrEmpty(_applicationName))
                    return ApplicationContext.Current.ApplicationName;
                else return _applicationName;
            }

            set
            {
                _applicationName = value;
                _applicationId = null;
            }
        }

        public virtual Int32 ApplicationID 
        {
            get
            {
                // Returns 0 unless a name has been set and an id is held.
                if (!string.IsNullOrEmpty(_applicationName))
                {
                    if (_applicationId.HasValue)
                    {
                        return _applicationId.Value;
                    }
                }
                return 0;
            }
        }

        public virtual String ServerName
        {
            get
            {
                return ApplicationContext.Current.MachineName;
            }
        }

        protected virtual Boolean LogToTextFile { get { return false; } }

        protected virtual String TextFileLog
        {
            get
            {
                // Gives one file per server name, used only when LogToTextFile is overridden.
                return @"D:\Logs\" + ServerName + ".log";
            }
        }

        protected virtual Int32 MaxQueueLength { get { return 1000; } }

        private Int32? eventsCount;

        private DateTime dtEventsCountRead;

        private String _applicationName;
        private Int32? _applicationId;

        protected IAuditManagerDAL dal;
       
        public delegate void AuditEntryLogHandler(AuditEntryEventArgs e);

        public virtual AuditEntry Create(IAuditable Source, int UserId, string EventName, string Message, AuditType AuditType, int? ItemId = null, string ItemName = null) 
        { return null; }

        public virtual AuditEntry Create(IAuditable Source, string UserName, string EventName, string Message, AuditType AuditType, int? ItemId = null, string ItemName = null)
        {
            return new AuditEntry(this, Source, UserName, EventName, Message, AuditType, ItemId, ItemName);
        }

        public virtual AuditEntry Create(IAuditable Source, Guid UserGuid, string EventName, string Message, AuditType AuditType, int? ItemId = null, string ItemName = null) { return null; }

        public virtual AuditEntry Create(IAuditable Source, string EventName, string Message, AuditType AuditType, int? ItemId = null, string ItemName = null)
        {
            // Uses the current user's name, so ApplicationContext.Current.CurrentUser must be
            // available.
            return Create(Source, ApplicationContext.Current.CurrentUser.UserName, EventName, Message, AuditType, ItemId, ItemName);
        }

        public AuditEntry LogException(Exception ex, IAuditable sender)
        {
            return LogException(ex, sender, null, null);
        }

        public AuditEntry LogException(Exception ex, IAuditable sender, int? itemId)
        {
            return LogException(ex, sender, itemId, null);
        }

        public AuditEntry LogException(Exception ex, IAuditable sender, string itemName)
        {
            return LogException(ex, sender, null, itemName);
        }

        public AuditEntry LogException(Exception ex, IAuditable sender, int? itemId, string itemName)
        {
            if (ex != null)
            {
                // Only one level of InnerException is unwrapped.
                if (ex.InnerException != null) ex = ex.InnerException;

                // ex.Source becomes the event name; a null one is looked up under the empty
                // string. sender must not be null or the AuditEntry constructor throws.
                AuditEntry ae = Create(sender, ApplicationContext.Current.CurrentUser.UserName, ex.Source, ex.ToString(), AuditType.Exception, itemId, itemName);

             LogEntry(ae);
                return ae;
            }
            else return null;
        }

		#endregion
		
		#region IAuditable Members

        public string AuditSourceName
        {
            // This is the source name under which the manager's own entries, such as exceptions
            // and log clears, are cached and stored.
            get { return "AuditManager"; }
        }

        public string ItemID_Name
        {
            get { return string.Empty; }
        }

        public string ItemName_Description
        {
            get { return "AuditEntryId"; }
        }

        #endregion
    }
}
