/*
 * Manages outgoing web calls: each request either runs at once through its named queue or is
 * enqueued there for ordered background processing. The constructor seeds default settings, makes
 * sure a "Default" queue row exists in the database, and loads the queue rows (with their XML rate
 * limits) into a concurrent dictionary keyed by name. ExecuteWebCallsIfNecessary throttles
 * ExecuteWebCalls, which persists each queue and hands every queue with pending work or a manual
 * start to its own thread-pool worker. Calls and responses are written through the DAL, and the
 * returned call id is copied back onto the request and response. Factories are tried in list order
 * to find the one that serves an endpoint.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using Obrovio.Common.DAL;
using Obrovio.Common.Security.Auditing;

namespace Obrovio.Common.Communication.WebCalls
{
    public abstract class WebCallsManagerBase : IAuditable
    {
        /// <summary>
        /// Raised by OnQueueEmpty with the queue's name, on whichever thread calls OnQueueEmpty.
        /// </summary>
        public event EventHandler<QueueEmptyEventArgs> QueueEmpty;

        /// <summary>
        /// Guards only the check-and-set of isQueuing in ExecuteWebCalls.
        /// </summary>
        private readonly object locker = new object();
        private const int C_DefaultRetryCount = 5;

        protected const int C_DefaultRetryIntervalSeconds = 15;
        protected const int C_DefaultCallsIntervalSeconds = 5;
        protected readonly TimeSpan defaultExecutionInterval = TimeSpan.FromSeconds(C_DefaultCallsIntervalSeconds);
        /// <summary>
        /// Joined to a ConfigurationKey name with no separator, so the retry setting key is
        /// "CMS.Communication.WebCallsRetryCount".
        /// </summary>
        protected const string Prefix = "CMS.Communication.WebCalls";
        /// <summary>
        /// Column names read from rows returned by WebCalls_Queues_Get; the rate-limits column
        /// holds XML whose child elements carry the WQR_ attributes.
        /// </summary>
        private const string WCQ_QueueId = "WCQ_QueueId";
        private const string WCQ_Name = "WCQ_Name";
        private const string WCQ_MaxRetries = "WCQ_MaxRetries";
        private const string WCQ_ManualStartup = "WCQ_ManualStartup";
        private const string WQR_LimitId = "WQR_LimitId";
        private const string WQR_PeriodInSeconds = "WQR_PeriodInSeconds";
        private const string WQR_MaxQueries = "WQR_MaxQueries";
        private const string WebCalls_Queues_RateLimits = "WebCalls_Queues_RateLimits";

        public const string C_DefaultQueueName = "Default";
        private const string C_InvalidQueueName = "Invalid queue name";

        /// <summary>
        /// Starts at DateTime.MinValue so the first ExecuteWebCallsIfNecessary call always runs a
        /// pass.
        /// </summary>
        protected DateTime lastCallDate;
        private int? firstUncompletedId;
        /// <summary>
        /// Resolved once from the machine name and used for history rows; SaveWebCall resolves it
        /// again for the call row itself.
        /// </summary>
        private byte serverId;
        protected enum ConfigurationKey
        {
            RetryCount,
            RetryIntervalSeconds,
            CallsIntervalSeconds
        }
        //Dicionário com os queues que foram colocados a executar manualmente
        private ConcurrentDictionary<string, bool> manuallyStartedQueues;
        /// <summary>
        /// Volatile so the unlocked early-exit read in ExecuteWebCalls sees the value most recently
        /// written by another thread.
        /// </summary>
        private volatile bool isQueuing;
        private IIWebCallFactory defaultWebCallFactory;
        private List<IIWebCallFactory> webCallsFactories;
        /// <summary>
        /// Cache of the queue rows from the database; null makes the next read of Queues reload
        /// them.
        /// </summary>
        private WebCallsQueue[] __webCallsQueues;
        /// <summary>
        /// The live queue objects keyed by name; lookups, enqueuing and dispatch all go through
        /// this map.
        /// </summary>
        private ConcurrentDictionary<string, WebCallsQueue> queues;

        public WebCallsManagerBase()
        {
            webCallsFactories = new List<IIWebCallFactory>();
            queues = new ConcurrentDictionary<string, WebCallsQueue>();
            manuallyStartedQueues = new ConcurrentDictionary<string, bool>();
            lastCallDate = DateTime.MinValue;
            defaultWebCallFactory = new DefaultWebCallFactory();
            AddWebCallFactory(defaultWebCallFactory);
            serverId = Singleton<CommonAuditManager>.Instance.GetServerIdByName(Environment.MachineName);

            if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.RetryCount.ToString()))
            {
                ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.RetryCount.ToString(), C_DefaultRetryCount);
            }
            if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.RetryIntervalSeconds.ToString()))
            {
                ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.RetryIntervalSeconds.ToString(), C_DefaultRetryIntervalSeconds);
            }
            if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.CallsIntervalSeconds.ToString()))
            {
                ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.CallsIntervalSeconds.ToString(), C_DefaultCallsIntervalSeconds);
            }
            // Reading Queues fills the cache; if Default is missing it is saved and the cache
            // cleared so LoadQueues below rereads the rows including the new one.
            if (!Queues.Any(q => q.Name == C_DefaultQueueName))
            {
                UniformDatabaseAccess<WebCallsDAL>.Instance.WebCalls_Queues_Save(C_DefaultQueueName, null);
                __webCallsQueues = null;
            }
            LoadQueues();
        }

        public abstract int RetryIntervalSeconds { get; }
        protected abstract int CallsIntervalSeconds { get; }

        /// <summary>
        /// The setter removes the old default and appends the new one at the end, so factories
        /// added later through AddWebCallFactory, which go to the front, are tried before it; a
        /// null value leaves no default in the list.
        /// </summary>
        public IIWebCallFactory DefaultWebCallFactory
        {
            set
            {
                webCallsFactories.Remove(defaultWebCallFactory);
                defaultWebCallFactory = value;
                if (value != null)
                {
                    webCallsFactories.Add(value);
                }
            }
            get { return defaultWebCallFactory; }
        }

        protected virtual void EnsureExecutionLoopIsRunning() { }

        /// <summary>
        /// Inserting at index 0 gives the most recently added factory the highest priority in
        /// GetWebCallFactory; null is ignored.
        /// </summary>
        public void AddWebCallFactory(IIWebCallFactory webCallFactory)
        {
            if (webCallFactory != null)
                webCallsFactories.Insert(0, webCallFactory);
        }
        /// <summary>
        /// A blank queue name becomes Default. Sequenced requests are only enqueued and null is
        /// returned, while others are saved first, which gives them a CallId, then executed on the
        /// calling thread. An unknown queue name throws ArgumentException on both paths, though the
        /// direct path reaches SaveWebCall first.
        /// </summary>
        public WebResponseInfo ExecuteWebCall(WebRequestInfo webRequestInfo)
        {
            EnsureExecutionLoopIsRunning();

            if (string.IsNullOrWhiteSpace(webRequestInfo.QueueName))
            {
                webRequestInfo.QueueName = C_DefaultQueueName;
            }
            if (webRequestInfo.RequireSequence)
            {
                WebCallsQueue queue = GetQueue(webRequestInfo.QueueName);
                if (queue != null)
                {
                    queue.Enqueue(webRequestInfo);
                }
                else
                {
                    throw new ArgumentException($"{C_InvalidQueueName} \"{webRequestInfo.QueueName}\"");
                }
                return null;
            }
            else
            {
                SaveWebCall(webRequestInfo, null);
                return TryExecuteRequest(webRequestInfo);
            }
        }

        /// <summary>
        /// With a null response this records a pending call: success false, no HTTP code, no
        /// execution time. Otherwise the execution time is now minus the response's Created time,
        /// so a response created 250 ms ago gives 250. GetQueueId(...).Value throws
        /// InvalidOperationException when the queue name is not loaded.
        /// </summary>
        internal void SaveWebCall(WebRequestInfo webRequestInfo, WebResponseInfo webResponseInfo)
        {
            bool execute_success = webResponseInfo?.IsSuccess ?? false;
            int? httpCode = webResponseInfo?.ResponseCode;
            int? executionTime = webResponseInfo != null ? (int?)(int)(DateTime.Now - webResponseInfo.Created).TotalMilliseconds : null;
            string requestHandler = webRequestInfo.OnRequestHandlerType?.AssemblyQualifiedName;
            string responseHandler = webRequestInfo.OnResponseHandlerType?.AssemblyQualifiedName;
            DateTime? successAt = execute_success ? (DateTime?)DateTime.Now : null;

            // The request's current CallId is passed in and the id returned is stored back on the
            // request.
            webRequestInfo.CallId = UniformDatabaseAccess<WebCallsDAL>.Instance.WebCalls_Save(webRequestInfo.CallId, GetQueueId(webRequestInfo.QueueName).Value, webRequestInfo.Created, webRequestInfo.RequireSequence,
                      execute_success, Singleton<CommonAuditManager>.Instance.GetServerIdByName(Environment.MachineName), webRequestInfo.Url, webRequestInfo.Method?.ToString(),
                      SerializeHeaders(webRequestInfo.Headers), webRequestInfo.RequestBody, httpCode, executionTime, webResponseInfo?.ResponseBody, webRequestInfo.ObjectState,
                      requestHandler, responseHandler, successAt, webRequestInfo.ExecuteAtDate, webRequestInfo.MaxRetries);

            // A history row is added only when there is a response, carrying the same CallId and
            // execution time.
            if (webResponseInfo != null)
            {
                webResponseInfo.CallId = webRequestInfo.CallId;

                UniformDatabaseAccess<WebCallsDAL>.Instance.WebCalls_History_Add(webResponseInfo.CallId.Value, webResponseInfo.Created,
                    serverId, webResponseInfo.Url, webResponseInfo.ResponseCode, executionTime.Value, SerializeHeaders(webResponseInfo.Headers), webResponseInfo.ResponseBody);
            }
        }

        /// <summary>
        /// Returns the first non-null factory whose CanServeEndpoint accepts the url and queue
        /// name, or null when none does.
        /// </summary>
        internal IIWebCallFactory GetWebCallFactory(string url, string queueName)
        {
            for (int i = 0; i < webCallsFactories.Count; i++)
            {
                if (webCallsFactories[i] != null)
                {
                    if (webCallsFactories[i].CanServeEndpoint(url, queueName))
                    {
                        return webCallsFactories[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Throttle: with CallsIntervalSeconds at 5 and the last pass 3 seconds ago nothing runs;
        /// after 6 seconds a pass runs and the timestamp is reset, even if that pass returned early
        /// because another one was active.
        /// </summary>
        protected void ExecuteWebCallsIfNecessary()
        {
            if (DateTime.Now.Subtract(lastCallDate) > TimeSpan.FromSeconds(CallsIntervalSeconds))
            {
                ExecuteWebCalls();
                lastCallDate = DateTime.Now;
            }
        }
        /// <summary>
        /// Only one pass runs at a time; ownsQueuing makes sure the finally block clears isQueuing
        /// only on the thread that set it, so a thread that returns early never resets another
        /// thread's flag.
        /// </summary>
        protected void ExecuteWebCalls()
        {
            bool ownsQueuing = false;
            try
            {
                //Redundância da condição para melhorar o desempenho (não aceder ao locker)
                if (isQueuing)
                {
                    return;
                }
                lock (locker)
                {
                    if (isQueuing)
                    {
                        return;
                    }
                    isQueuing = true;
                    ownsQueuing = true;
                }
                foreach (WebCallsQueue queue in queues.Values.ToArray())
                {
                    try
                    {
                        // A failure to persist one queue is logged and does not stop that queue or
                        // the others from being dispatched.
                        queue.SaveQueueToDatabase(this);
                    }
                    catch (Exception ex)
                    {
                        Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                    }

                    bool retExecution;
                    manuallyStartedQueues.TryGetValue(queue.Name, out retExecution);
                    // The | operator binds tighter than &&, so this reads as not executing and
                    // (has items or manually started); a manual start is consumed by setting its
                    // flag to false.
                    if (!queue.IsExecuting && queue.HasItemsInQueue | retExecution)
                    {
                        if (retExecution)
                            manuallyStartedQueues[queue.Name] = false;
                        Debugger.Debug("Queuing " + queue.Name);
                        // Each qualifying queue gets its own thread-pool work item; the
                        // IsExecuting check keeps a queue from getting a second worker while its
                        // current one is still running.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteWebCallThread), queue);
                    }
                }
            }
            finally
            {
                if (ownsQueuing)
                    isQueuing = false;
            }
        }
        /// <summary>
        /// Names the pool thread after the queue for diagnostics; exceptions from AutoExecute are
        /// logged instead of rethrown, because an unhandled exception on a thread-pool thread ends
        /// the process.
        /// </summary>
        private void ExecuteWebCallThread(object objQueue)
        {
            WebCallsQueue queue = objQueue as WebCallsQueue;
            Thread.CurrentThread.Name = $"WebCallQueue:{queue.QueueId}:{queue.Name}";
            try
            {
                queue.AutoExecute(this);
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
            }
            finally
            {
                Debugger.Debug("Closing queue.AutoExecute for " + queue.Name);
            }
        }
        private WebResponseInfo TryExecuteRequest(WebRequestInfo webRequestInfo)
        {
            WebCallsQueue queue = GetQueue(webRequestInfo.QueueName);
            if (queue != null)
            {
                return queue.TryExecuteRequest(webRequestInfo, this);
            }
            else
            {
                throw new ArgumentException($"{C_InvalidQueueName} \"{webRequestInfo.QueueName}\"");
            }
        }
        private WebCallsQueue GetQueue(string queueName)
        {
            WebCallsQueue queue;
            queues.TryGetValue(queueName, out queue);
            return queue;
        }
        /// <summary>
        /// Turns a header collection into an XML string with a new XmlSerializer on each call; used
        /// for both request and response headers.
        /// </summary>
        private string SerializeHeaders(WebHeadersCollection headers)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(WebHeadersCollection));
            using (System.IO.StringWriter sw = new System.IO.StringWriter())
            {
                xmlSerializer.Serialize(sw, headers);
                return sw.ToString();
            }
        }

        private WebCallsQueue[] Queues
        {
            get
            {
                if (__webCallsQueues == null)
                {
                    __webCallsQueues = UniformDatabaseAccess<WebCallsDAL>.Instance.WebCalls_Queues_Get()
                                                                   .AsEnumerable().Select(dr => GetQueueInfo(dr)).ToArray();
                }
                return __webCallsQueues;
            }
        }
        /// <summary>
        /// Maps one queue row; a database null in the max-retries column becomes a null MaxRetries.
        /// </summary>
        private WebCallsQueue GetQueueInfo(DataRow dr)
        {
            int queueId = Convert.ToInt32(dr[WCQ_QueueId]);
            string queueName = Convert.ToString(dr[WCQ_Name]);
            int? maxRetries = (!dr.IsNull(WCQ_MaxRetries)) ? (int?)Convert.ToInt32(dr[WCQ_MaxRetries]) : null;
            return new WebCallsQueue(queueId, queueName, maxRetries, Convert.ToBoolean(dr[WCQ_ManualStartup]), GetRateLimits(dr));
        }
        /// <summary>
        /// A missing column, a null or a blank value gives an empty list. Otherwise each child
        /// element becomes one limit, so an element with LimitId 1, PeriodInSeconds 60 and
        /// MaxQueries 10 yields one limit of 10 queries per 60 seconds.
        /// </summary>
        private List<WebCallsQueueRateLimit> GetRateLimits(DataRow dr)
        {
            if (dr != null && dr.Table.Columns.Contains(WebCalls_Queues_RateLimits) &&
                !dr.IsNull(WebCalls_Queues_RateLimits) && !string.IsNullOrWhiteSpace(Convert.ToString(dr[WebCalls_Queues_RateLimits])))
            {
                XElement rateLimitsXml = XElement.Parse(Convert.ToString(dr[WebCalls_Queues_RateLimits]));
                return rateLimitsXml.Elements().Select(e => new WebCallsQueueRateLimit
                {
                    LimitId = Convert.ToInt32(e.Attribute(WQR_LimitId).Value),
                    PeriodInSeconds = Convert.ToInt32(e.Attribute(WQR_PeriodInSeconds).Value),
                    MaxQueries = Convert.ToInt32(e.Attribute(WQR_MaxQueries).Value)
                }).ToList();
            }
            else
                return new List<WebCallsQueueRateLimit>();
        }
        /// <summary>
        /// Syncs the live map with the database rows: new names are added and, unless set to manual
        /// startup, reload their pending items from the database; names already present keep their
        /// object and only have id, retries and startup mode updated; names no longer in the
        /// database are removed. ToDictionary throws if two rows share a name.
        /// </summary>
        private void LoadQueues()
        {
            var queuesfromDatabase = Queues.ToDictionary(q => q.Name);
            foreach (var qFromDbKey in queuesfromDatabase.Keys)
            {
                var qDB = queuesfromDatabase[qFromDbKey];
                if (queues.TryAdd(qDB.Name, qDB))
                {
                    if (!qDB.ManualStartup)
                        qDB.EnqueueFromDatabase();
                }
                else
                {
                    WebCallsQueue existingQueue;
                    queues.TryGetValue(qDB.Name, out existingQueue);
                    if (existingQueue != null)
                    {
                        existingQueue.UpdateQueueInfo(qDB.QueueId, qDB.MaxRetries, qDB.ManualStartup);
                    }
                }
            }

            var localQueues = queues.Keys.ToArray();
            foreach (var localQueueKey in localQueues)
            {
                if (!queuesfromDatabase.ContainsKey(localQueueKey))
                {
                    WebCallsQueue removedQueue;
                    queues.TryRemove(localQueueKey, out removedQueue);
                }
            }
        }

        /// <summary>
        /// Null when the name is not in the live map, which makes the .Value in SaveWebCall throw.
        /// </summary>
        private int? GetQueueId(string queueName)
        {
            WebCallsQueue queue;
            if (queues.TryGetValue(queueName, out queue))
                return queue.QueueId;
            return null;
        }

        public void ContinueQueueProcessing(string queueName)
        {
            manuallyStartedQueues.TryAdd(queueName, true);
        }

        /// <summary>
        /// Reports whether the name was ever registered, whatever its stored flag currently is.
        /// </summary>
        public bool WasQueueStartedManually(string queueName)
        {
            bool result = false;
            bool ret = false;
            result = manuallyStartedQueues.TryGetValue(queueName, out ret);
            return result;
        }
        /// <summary>
        /// Unknown queues count as not started and automatic queues as always started; only
        /// manual-startup queues depend on ContinueQueueProcessing having been called.
        /// </summary>
        public bool IsQueueStarted(string queueName)
        {
            WebCallsQueue queue = GetQueue(queueName);
            if (queue != null)
            {
                if (queue.ManualStartup)
                {
                    return WasQueueStartedManually(queueName);
                }
                else
                    return true;
            }
            else
                return false;
        }

        public string GetResponseBody(int callId)
        {
            object result = UniformDatabaseAccess<WebCallsDAL>.Instance.WebCalls_GetResponseBodyById(callId);
            // A database null maps to null; any other value is cast straight to string.
            return (result is DBNull) ? null : (string)result;
        }

        /// <summary>
        /// Returns the ObjectState of each queued item in queue order, or an empty array for an
        /// unknown name.
        /// </summary>
        public object[] GetQueuedItemsState(string queueName)
        {
            WebCallsQueue queue = null;
            if (queues.TryGetValue(queueName, out queue))
            {
                var result = queue.QueueItems.Select(qi => qi.ObjectState).ToArray();
                return result;
            }
            else
                return new object[] { };
        }

        public QueueItemState[] GetQueuedItemsState()
        {
            QueueItemState[] result = new QueueItemState[0];
            foreach (var queue in queues.Values.ToArray())
            {
                // Union adds each queue's items and also drops entries that are equal under
                // QueueItemState's equality.
                result = result.Union(queue.QueueItems.Select(qi => new QueueItemState
                {
                    CallId = qi.CallId,
                    QueueName = qi.QueueName,
                    ObjectState = qi.ObjectState
                }).ToArray()).ToArray();
            }
            return result;
        }

        /// <summary>
        /// Filters by culture-sensitive StartsWith, which throws ArgumentNullException for a null
        /// prefix; the items returned are Clone results, not the queued objects themselves.
        /// </summary>
        public WebQueueStatus[] GetWebQueueItemProcessingStatus(string queueNamePrefix)
        {
            WebQueueStatus[] result = queues.Values.ToArray().Where(q => q.Name.StartsWith(queueNamePrefix)).Select(q => new WebQueueStatus
            {
                QueueId = q.QueueId,
                QueueName = q.Name,
                CurrentItemStatus = q.ItemProcessingStatus,
                IsStarted = IsQueueStarted(q.Name),
                QueueItems = q.QueueItems.Select(qi => ((ICloneable)qi).Clone() as WebRequestInfo).ToArray()
            }).ToArray();
            return result;
        }

        public WebQueueStatus[] GetWebQueueItemProcessingStatus()
        {
            WebQueueStatus[] result = queues.Values.ToArray().Select(q => new WebQueueStatus
            {
                QueueId = q.QueueId,
                QueueName = q.Name,
                CurrentItemStatus = q.ItemProcessingStatus,
                IsStarted = IsQueueStarted(q.Name),
                QueueItems = q.QueueItems.Select(qi => ((ICloneable)qi).Clone() as WebRequestInfo).ToArray()
            }).ToArray();
            return result;
        }
        /// <summary>
        /// Does nothing for a null queue or when no handler is subscribed.
        /// </summary>
        internal void OnQueueEmpty(WebCallsQueue queue)
        {
            if (queue != null)
            {
                if (QueueEmpty != null)
                    QueueEmpty(this, new QueueEmptyEventArgs(queue.Name));
            }
        }

        /// <summary>
        /// Uses the runtime type name, so audit entries name the derived manager rather than this
        /// base class.
        /// </summary>
        string IAuditable.AuditSourceName
        {
            get
            {
                return GetType().Name;
            }
        }

        string IAuditable.ItemID_Name
        {
            get
            {
                return "CallID";
            }
        }

        string IAuditable.ItemName_Description
        {
            get
            {
                return "Url";
            }
        }
    }
}
