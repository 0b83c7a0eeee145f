/*
 * Runs queued outgoing web calls for one named queue, in order, against persisted call records.
 * Enqueue only buffers a request in dbSaveQueue. AutoExecute, when the queue may run, persists the
 * buffered requests through the manager, moves them into executionQueue, and then calls Execute.
 * Execute asks the database for the first uncompleted call and reloads it if it is not at the
 * head. It then dequeues items while each one's scheduled time has passed and every rate limit
 * allows another query. TryExecuteRequest runs one call with retries and saves each attempt's
 * response through the manager. The rate-limit classes at the end implement fixed time windows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Obrovio.Common.DAL;
using Obrovio.Common.Enums;
using Obrovio.Common.Security.Auditing;

namespace Obrovio.Common.Communication.WebCalls
{
    public class WebCallsQueue : IAuditable
    {
        /// <summary>
        /// Column names of the rows returned by WebCalls_Dequeue, read in
        /// GetWebRequestInfoFromDataRow.
        /// </summary>
        private const string WCA_CallId = "WCA_CallId";
        private const string WCA_Created = "WCA_Created";
        private const string WCA_Url = "WCA_Url";
        private const string WCA_Method = "WCA_Method";
        private const string WCA_ReqestHeaders = "WCA_ReqestHeaders";
        private const string WCA_RequestBody = "WCA_RequestBody";
        private const string WCA_ResponseCode = "WCA_ResponseCode";
        private const string WCA_OperationTimeTaken = "WCA_OperationTimeTaken";
        private const string WCA_ResponseBody = "WCA_ResponseBody";
        private const string WCA_ObjectState = "WCA_ObjectState";
        private const string WCA_OnRequest = "WCA_OnRequest";
        private const string WCA_OnResponse = "WCA_OnResponse";
        private const string WCA_ExecuteAtDate = "WCA_ExecuteAtDate";
        private const string WCA_MaxRetries = "WCA_MaxRetries";

        /// <summary>
        /// Set for the whole of Execute so that a second Execute call returns at once instead of
        /// running the queue twice.
        /// </summary>
        private volatile bool isExecuting;
        private int queueId;
        private int? maxRetries;
        private bool manualStartup;

        /// <summary>
        /// Refreshed from the database at the start of each Execute; null means no uncompleted call
        /// exists, and Execute stops.
        /// </summary>
        private int? firstUncompletedId;
        /// <summary>
        /// Resolved from the machine name in the constructor and passed to WebCalls_Dequeue by
        /// EnqueueFromDatabase.
        /// </summary>
        private byte serverId;
        /// <summary>
        /// Ensures the full reload from the database happens only on the first AutoExecute after a
        /// manual start.
        /// </summary>
        private bool isFirstRun;

        /// <summary>
        /// Items ready to run, in order; only SaveQueueToDatabase and the two database loaders add
        /// to it.
        /// </summary>
        private ConcurrentQueue<WebRequestInfo> executionQueue;
        /// <summary>
        /// Requests accepted by Enqueue but not yet persisted.
        /// </summary>
        private ConcurrentQueue<WebRequestInfo> dbSaveQueue;

        /// <summary>
        /// Guards queueId, maxRetries and manualStartup. UpdateQueueInfo holds it while the setters
        /// take it again, which works because Monitor locks are reentrant.
        /// </summary>
        private readonly object locker = new object();

        public int QueueId
        {
            get
            {
                lock (locker)
                {
                    return queueId;
                }
            }
            private set
            {
                lock (locker)
                {
                    queueId = value;
                }
            }
        }

        public bool IsExecuting
        {
            get
            {
                return isExecuting;
            }
        }

        internal bool HasItemsInQueue
        {
            get
            {
                return !executionQueue.IsEmpty || !dbSaveQueue.IsEmpty;
            }
        }

        public string Name
        {
            get;
            private set;
        }

        public int? MaxRetries
        {
            get
            {
                lock (locker)
                {
                    return maxRetries;
                }
            }
            private set
            {
                lock (locker)
                {
                    maxRetries = value;
                }
            }
        }

        public bool ManualStartup
        {
            get
            {
                lock (locker)
                {
                    return manualStartup;
                }
            }
            private set
            {
                lock (locker)
                {
                    manualStartup = value;
                }
            }
        }

        public List<WebCallsQueueRateLimit> RateLimits
        {
            get;
            private set;
        }

        /// <summary>
        /// One state per entry of RateLimits, built in the constructor; UpdateQueueInfo does not
        /// rebuild it.
        /// </summary>
        private List<WebCallsQueueRateLimitState> RateLimitStates
        {
            get;
            set;
        }

        /// <summary>
        /// rateLimits must not be null, because Select is called on it; an empty list means no rate
        /// limiting.
        /// </summary>
        public WebCallsQueue(int queueId, string name, int? maxRetries, bool manualStartup, List<WebCallsQueueRateLimit> rateLimits)
        {
            serverId = Singleton<CommonAuditManager>.Instance.GetServerIdByName(Environment.MachineName);

            dbSaveQueue = new ConcurrentQueue<WebRequestInfo>();
            executionQueue = new ConcurrentQueue<WebRequestInfo>();

            QueueId = queueId;
            Name = name;
            MaxRetries = maxRetries;
            ManualStartup = manualStartup;
            RateLimits = rateLimits;
            RateLimitStates = rateLimits.Select(l => new WebCallsQueueRateLimitState(l)).ToList();
            isFirstRun = true;
        }

        /// <summary>
        /// Name and rate limits stay as they were; only the id, retry count and startup mode
        /// change.
        /// </summary>
        public void UpdateQueueInfo(int queueId, int? maxRetries, bool manualStartup)
        {
            lock (locker)
            {
                QueueId = queueId;
                MaxRetries = maxRetries;
                ManualStartup = manualStartup;
            }
        }

        /// <summary>
        /// When ManualStartup is set and the manager reports no manual start, nothing runs, and
        /// buffered requests stay unsaved in dbSaveQueue.
        /// </summary>
        public void AutoExecute(WebCallsManagerBase webCallsManager)
        {
            if (ManualStartup && !webCallsManager.WasQueueStartedManually(Name))
            {
            }
            else
            {
                // With manual startup, the first run after the start loads every pending call for
                // this server from the database before handling new ones.
                if (isFirstRun && ManualStartup && webCallsManager.WasQueueStartedManually(Name))
                {
                    isFirstRun = false;
                    EnqueueFromDatabase();
                }
                // New requests are persisted before execution, so they reach executionQueue only
                // after the manager has saved them.
                SaveQueueToDatabase(webCallsManager);
                Execute(webCallsManager);
            }
        }

        private void Execute(WebCallsManagerBase webCallsManager)
        {
            if (isExecuting) return;

            try
            {
                isExecuting = true;

                var queueItem = (WebRequestInfo)null;

                UpdateFirstUncompletedCallId();

                if (!firstUncompletedId.HasValue)
                {
                    return;
                }

                // If the queue is empty or its head is not the database's first uncompleted call,
                // that call is loaded. The loader adds it at the tail, so with head 45 and first
                // uncompleted 42, item 45 still runs first.
                if (!executionQueue.TryPeek(out queueItem) || queueItem.CallId != firstUncompletedId)
                {
                    // On a machine whose name matches this fixed host name, compared
                    // case-insensitively, Execute returns without reloading and without running
                    // anything.
                    if (String.Equals(Environment.MachineName, "WEB22", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return;
                    }
                    EnqueueFromDatabaseByFirstUncompletedId();
                }

                // A future ExecuteAtDate or an exhausted rate limit ends this pass with the item
                // still at the head, and OnQueueEmpty is not called; a later Execute call retries
                // it.
                while (executionQueue.TryPeek(out queueItem))
                {
                    if (queueItem.ExecuteAtDate.HasValue && queueItem.ExecuteAtDate.Value > DateTime.Now)
                    {
                        return;
                    }
                    if (ShouldPauseDueToRateLimit())
                    {
                        return;
                    }
                    // The query is counted against every limit before the item is dequeued.
                    RateLimitStatesProcessNextQuery();
                    if (executionQueue.TryDequeue(out queueItem))
                    {
                        TryExecuteRequest(queueItem, webCallsManager);
                    }
                }

                webCallsManager.OnQueueEmpty(this);
            }
            finally
            {
                isExecuting = false;
            }
        }

        /// <summary>
        /// Pauses if even one limit cannot take another query in its current window.
        /// </summary>
        private bool ShouldPauseDueToRateLimit()
        {
            return RateLimitStates.Any(s => !s.CanExecuteNextQuery());
        }

        private void RateLimitStatesProcessNextQuery()
        {
            foreach (var state in RateLimitStates)
            {
                state.NextQuery();
            }
        }

        public WebQueueItemProcessingStatus ItemProcessingStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// ItemProcessingStatus holds a clone of the request for status reporting while the call
        /// runs and is cleared in the finally block. The optional handler types are instantiated
        /// with their parameterless constructors and attached to the call's Request and Response
        /// events.
        /// </summary>
        internal WebResponseInfo TryExecuteRequest(WebRequestInfo webRequestInfo, WebCallsManagerBase webCallsManager)
        {
            ItemProcessingStatus = new WebQueueItemProcessingStatus();
            ItemProcessingStatus.QueueName = Name;
            ItemProcessingStatus.WebRequestInfo = ((ICloneable)webRequestInfo).Clone() as WebRequestInfo;
            ItemProcessingStatus.CallId = webRequestInfo.CallId ?? 0;

            var iFactory = webCallsManager.GetWebCallFactory(webRequestInfo.Url, webRequestInfo.QueueName);
            var webCall = iFactory.GetWebCallObject(webRequestInfo.Url);
            webCall.Prepare(webRequestInfo);

            IWebRequestEventHandler wreh = null;
            IWebResponseEventHandler wrseh = null;
            if (webRequestInfo.OnRequestHandlerType != null)
            {
                wreh = Activator.CreateInstance(webRequestInfo.OnRequestHandlerType) as IWebRequestEventHandler;
                webCall.Request += wreh.OnWebRequest;
            }
            if (webRequestInfo.OnResponseHandlerType != null)
            {
                wrseh = Activator.CreateInstance(webRequestInfo.OnResponseHandlerType) as IWebResponseEventHandler;
                webCall.Response += wrseh.OnWebReResponse;
            }

            try
            {
                WebResponseInfo retValue = null;
                // The request's own MaxRetries wins over the queue's. If both are null, the loop
                // has no bound and ends only on a success. For example, 3 gives attempts with
                // retry 0, 1 and 2.
                var maxRetries = webRequestInfo.MaxRetries ?? MaxRetries;
                for (int retry = 0; !maxRetries.HasValue || retry < maxRetries.Value; retry++)
                {
                    var callStartTime = DateTime.Now;
                    ItemProcessingStatus.CurrentRetry = retry;
                    ItemProcessingStatus.CurrentCallStarted = callStartTime;
                    try
                    {
                        retValue = webCall.GetResponse(webRequestInfo);

                        // Every response is saved before the success check, so failed attempts are
                        // recorded too.
                        webCallsManager.SaveWebCall(webRequestInfo, retValue);

                        if (retValue.IsSuccess)
                        {
                            return retValue;
                        }
                    }
                    catch (WebException wex)
                    {
                        ItemProcessingStatus.LastCallException = wex.Message;

                        // The web call gets the first chance to turn the exception into a
                        // response; if it returns one, that response is saved and may end the loop
                        // as a success.
                        retValue = webCall.OnResponseException(webRequestInfo, wex);
                        if (retValue != null)
                        {
                            webCallsManager.SaveWebCall(webRequestInfo, retValue);

                            if (retValue.IsSuccess)
                            {
                                return retValue;
                            }
                        }
                        else if (wex.Status == WebExceptionStatus.ProtocolError)
                        {
                            using (var resp = wex.Response as HttpWebResponse)
                            if (resp != null)
                            {
                                var tmpResponse = new WebResponseInfo
                                {
                                    Created = callStartTime
                                };

                                for (var i = 0; i < resp.Headers.Keys.Count; i++)
                                    tmpResponse.Headers.Add(resp.Headers.Keys[i],
                                        resp.Headers[resp.Headers.Keys[i]]);

                                tmpResponse.ResponseCode = (int)resp.StatusCode;
                                tmpResponse.Url = resp.ResponseUri.ToString();

                                // The error body is read only when sequencing is not required; a
                                // failed read is ignored, and the body is left unset.
                                if (!webRequestInfo.RequireSequence)
                                {
                                    try
                                    {
                                        using (var memoryStream = new MemoryStream())
                                        {
                                            using (var responseStream = resp.GetResponseStream())
                                            {
                                                responseStream.CopyTo(memoryStream);
                                                tmpResponse.ResponseBody = Encoding.UTF8.GetString(memoryStream.ToArray());
                                            }
                                        }
                                    }
                                    catch { }
                                }

                                webCallsManager.SaveWebCall(webRequestInfo, tmpResponse);

                                // When RequireSequence is set, the error response is saved but not
                                // returned, so retValue keeps its earlier value, which is null on
                                // the first attempt.
                                if (!webRequestInfo.RequireSequence)
                                {
                                    retValue = tmpResponse;
                                }
                            }
                            else
                            {
                                // Without an HTTP response, the failure is saved as a response
                                // with code -1 that carries the exception message.
                                webCallsManager.SaveWebCall(webRequestInfo, GetExceptionResponse(callStartTime, webRequestInfo, wex.Message));
                            }
                        }
                        else
                        {
                            webCallsManager.SaveWebCall(webRequestInfo, GetExceptionResponse(callStartTime, webRequestInfo, wex.Message));
                        }

                        Singleton<CommonAuditManager>.Instance.LogException(wex, this, webRequestInfo.CallId);
                    }
                    catch (Exception ex)
                    {
                        // Saves a -1 response and writes an exception log plus a failure audit
                        // entry containing the request fields. Any error raised while doing so is
                        // swallowed, so the retry loop continues.
                        try
                        {
                            Debugger.Debug(ex);
                            ItemProcessingStatus.LastCallException = ex.Message;

                            retValue = GetExceptionResponse(callStartTime, webRequestInfo, ex.Message);
                            webCallsManager.SaveWebCall(webRequestInfo, retValue);

                            Singleton<CommonAuditManager>.Instance.LogException(ex, this);

                            string auditMessage = String.Format("CallId={0}; " +
                                          "Url={1}; " +
                                          "Method={2}; " +
                                          "Headers={3}; " +
                                          "RequestBody={4}; " +
                                          "ObjectState={5}; ",
                                          (webRequestInfo.CallId ?? 0).ToString(),
                                          webRequestInfo.Url,
                                          webRequestInfo.Method,
                                          webRequestInfo.Headers,
                                          webRequestInfo.RequestBody,
                                          webRequestInfo.ObjectState);

                            Singleton<CommonAuditManager>.Instance.LogEntry(Singleton<CommonAuditManager>.Instance.Create(this, "TryExecuteRequestEx", auditMessage, AuditType.Failure, webRequestInfo.CallId, "WebCallsManager"));
                        }
                        catch (Exception iex)
                        {
                            var iS = iex.ToString();
                            iS.ToString();
                        }
                    }

                    // The pause follows every attempt that did not return, including the last,
                    // unless the limit is exactly 1. With 3 allowed attempts that all fail, the
                    // method sleeps three times.
                    if (maxRetries != 1)
                        Thread.Sleep(webCallsManager.RetryIntervalSeconds * 1000);
                }

                // After the attempts run out, the last assigned response is returned; it may be
                // null.
                return retValue;
            }
            finally
            {
                iFactory.DisposeWebCallObject(webCall);

                if (wreh != null)
                {
                    webCall.Request -= wreh.OnWebRequest;
                }
                if (wrseh != null)
                {
                    webCall.Response -= wrseh.OnWebReResponse;
                }

                webCall.Dispose();

                ItemProcessingStatus = null;
            }
        }

        private void UpdateFirstUncompletedCallId()
        {
            // DBNull becomes null; any other value must be a boxed int for the cast to succeed.
            var firstUncompletedIdObj = UniformDatabaseAccess<WebCallsDAL>.Instance.WebCalls_GetFirstUncompletedId(QueueId);
            firstUncompletedId = firstUncompletedIdObj is DBNull ? new int?() : (int)firstUncompletedIdObj;
        }

        /// <summary>
        /// Loads this server's pending calls for the queue and adds only those whose CallId is not
        /// already queued. The check reads CallId.Value, so every queued item needs a CallId.
        /// </summary>
        public void EnqueueFromDatabase()
        {
            if (String.Equals(Environment.MachineName, "WEB22", StringComparison.InvariantCultureIgnoreCase))
            {
            }
            else
            {
                var dataTable = UniformDatabaseAccess<WebCallsDAL>.Instance.WebCalls_Dequeue(serverId, QueueId);
                foreach (DataRow dr in dataTable.Rows)
                {
                    var newQueueItem = GetWebRequestInfoFromDataRow(dr);
                    // workaround, if when queue is readed from database a request is unsuccessfully enqueued first time, it will be enqueued twice.
                    if (!executionQueue.Any(wri => wri.CallId.Value == newQueueItem.CallId.Value))
                        executionQueue.Enqueue(newQueueItem);
                }
            }
        }

        private void EnqueueFromDatabaseByFirstUncompletedId()
        {
            // Unlike EnqueueFromDatabase, this passes the uncompleted call id where that method
            // passes serverId, and it uses only the first returned row.
            var dataTable = UniformDatabaseAccess<WebCallsDAL>.Instance.WebCalls_Dequeue(firstUncompletedId.Value, QueueId);
            if (dataTable.Rows.Count > 0)
            {
                var newQueueItem = GetWebRequestInfoFromDataRow(dataTable.Rows[0]);
                // workaround, if when queue is readed from database a request is unsuccessfully enqueued first time, it will be enqueued twice.
                if (!executionQueue.Any(wri => wri.CallId.Value == newQueueItem.CallId.Value))
                    executionQueue.Enqueue(newQueueItem);
            }
        }

        private WebRequestInfo GetWebRequestInfoFromDataRow(DataRow dr)
        {
            WebRequestInfo webRequestInfo = new WebRequestInfo();
            webRequestInfo.CallId = Convert.ToInt32(dr[WCA_CallId]);
            webRequestInfo.Created = Convert.ToDateTime(dr[WCA_Created]);
            // The method is parsed by enum member name; a null column yields a null method instead
            // of the POST default.
            webRequestInfo.Method = !dr.IsNull(WCA_Method) ? (HttpMethod)Enum.Parse(typeof(HttpMethod), Convert.ToString(dr[WCA_Method])) : new HttpMethod?();
            webRequestInfo.Headers = dr.IsNull(WCA_ReqestHeaders) ? new WebHeadersCollection() : DeserializeHeaders(Convert.ToString(dr[WCA_ReqestHeaders]));
            webRequestInfo.RequestBody = Convert.ToString(dr[WCA_RequestBody]);
            // Calls loaded from the database always require sequencing, whatever they had when
            // first queued.
            webRequestInfo.RequireSequence = true;
            webRequestInfo.Url = dr.IsNull(WCA_Url) ? null : Convert.ToString(dr[WCA_Url]);
            // Type.GetType returns null for a name it cannot resolve, so no handler is attached in
            // that case.
            webRequestInfo.OnRequestHandlerType = dr.IsNull(WCA_OnRequest) ? null : Type.GetType(Convert.ToString(dr[WCA_OnRequest]));
            webRequestInfo.OnResponseHandlerType = dr.IsNull(WCA_OnResponse) ? null : Type.GetType(Convert.ToString(dr[WCA_OnResponse]));
            webRequestInfo.ObjectState = dr.IsNull(WCA_ObjectState) ? null : Convert.ToString(dr[WCA_ObjectState]);
            webRequestInfo.ExecuteAtDate = dr.IsNull(WCA_ExecuteAtDate) ? new DateTime?() : Convert.ToDateTime(dr[WCA_ExecuteAtDate]);
            webRequestInfo.MaxRetries = dr.IsNull(WCA_MaxRetries) ? (int?)null : Convert.ToInt32(dr[WCA_MaxRetries]);
            webRequestInfo.QueueName = Name;
            webRequestInfo.IsEnqueuedFromDatabase = true;
            return webRequestInfo;
        }

        private WebHeadersCollection DeserializeHeaders(string serializedHeaders)
        {
            // A blank value gives an empty collection; otherwise the headers are read as XML
            // written by XmlSerializer for WebHeadersCollection.
            if (String.IsNullOrWhiteSpace(serializedHeaders))
                return new WebHeadersCollection();

            XmlSerializer serializer = new XmlSerializer(typeof(WebHeadersCollection));
            using (TextReader sr = new StringReader(serializedHeaders))
            {
                return (WebHeadersCollection)serializer.Deserialize(sr);
            }
        }

        /// <summary>
        /// Each request is saved with no response and then moved to executionQueue, keeping the
        /// order in which Enqueue received them.
        /// </summary>
        internal void SaveQueueToDatabase(WebCallsManagerBase webCallsManager)
        {
            WebRequestInfo wri = null;
            while (dbSaveQueue.TryDequeue(out wri))
            {
                webCallsManager.SaveWebCall(wri, null);
                executionQueue.Enqueue(wri);
            }
        }

        /// <summary>
        /// Only buffers the request; nothing is persisted or executed until the next AutoExecute.
        /// </summary>
        public void Enqueue(WebRequestInfo webRequestInfo)
        {
            dbSaveQueue.Enqueue(webRequestInfo);
        }

        private WebResponseInfo GetExceptionResponse(DateTime callStartTime, WebRequestInfo webRequestInfo, string message)
        {
            // ResponseCode -1 falls outside 200–299, so IsSuccess is false unless it is set
            // explicitly.
            return new WebResponseInfo
                        {
                            Created = callStartTime,
                            ResponseCode = -1,
                            Url = webRequestInfo.Url,
                            CallId = webRequestInfo.CallId,
                            ResponseBody = message
                        };
        }

        internal WebRequestInfo[] QueueItems
        {
            get
            {
                // A point-in-time snapshot of both queues. Union compares by reference, so only an
                // object present in both snapshots appears once.
                return this.executionQueue.ToArray().Union(dbSaveQueue.ToArray()).ToArray();
            }
        }

        string IAuditable.AuditSourceName
        {
            get
            {
                return this.GetType().Name;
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

    /// <summary>
    /// Allows at most MaxQueries calls in each window of PeriodInSeconds.
    /// </summary>
    public class WebCallsQueueRateLimit
    {
        public int LimitId { get; set; }
        public int PeriodInSeconds { get; set; }
        public int MaxQueries { get; set; }
    }

    /// <summary>
    /// Fixed-window counter for one limit. WindowStart starts at DateTime.MinValue, so the first
    /// NextQuery always opens a new window.
    /// </summary>
    class WebCallsQueueRateLimitState
    {
        public DateTime WindowStart { get; set; }
        public int QueriesCount { get; set; }
        private WebCallsQueueRateLimit RateLimit { get; set; }

        public WebCallsQueueRateLimitState(WebCallsQueueRateLimit rateLimit)
        {
            this.RateLimit = rateLimit;
        }

        /// <summary>
        /// With MaxQueries 5 and PeriodInSeconds 60, five queries fill a window. The sixth waits
        /// until 60 seconds after WindowStart have passed; then NextQuery resets the count and
        /// records it as 1.
        /// </summary>
        public void NextQuery()
        {
            if (this.HasExceededWindow())
            {
                WindowStart = DateTime.Now;
                QueriesCount = 0;
            }

            QueriesCount++;
        }

        public bool CanExecuteNextQuery()
        {
            return QueriesCount < RateLimit.MaxQueries || this.HasExceededWindow();
        }

        private bool HasExceededWindow()
        {
            // The comparison is strict, so the window counts as exceeded only after its full
            // period has elapsed.
            return WindowStart.AddSeconds(RateLimit.PeriodInSeconds) < DateTime.Now;
        }
    }
}
