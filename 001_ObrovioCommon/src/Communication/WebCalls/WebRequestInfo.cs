/*
 * Describes one outgoing web call and how the queue should run it. The constructor's defaults are
 * POST, sequencing required, empty headers and queue name "Default". When sequencing is required,
 * TryExecuteRequest neither reads nor returns HTTP error bodies. A null MaxRetries defers to the
 * queue's setting. Clone copies the headers into a new collection but leaves out
 * ObjectStateReference, so the copy has null there.
 */
using System;
using Obrovio.Common.Enums;

namespace Obrovio.Common.Communication.WebCalls
{
    public class WebRequestInfo : ICloneable
    {
        public int? CallId { get; set; }
        public string QueueName { get; set; }
        public DateTime Created { get; set; }
        public string Url { get; set; }
        public DateTime? ExecuteAtDate { get; set; }
        public int? MaxRetries { get; set; }
        public bool RequireSequence { get; set; }
        public HttpMethod? Method { get; set; }
        public WebHeadersCollection Headers { get; set; }
        public string RequestBody { get; set; }

        public Type OnRequestHandlerType { get; set; }
        public Type OnResponseHandlerType { get; set; }
        public string ObjectState { get; set; }
        public object ObjectStateReference { get; set; }
        public bool IsEnqueuedFromDatabase { get; set; }

        public WebRequestInfo()
        {
            this.Created = DateTime.Now;
            this.RequireSequence = true;
            this.Method = HttpMethod.POST;
            this.Headers = new WebHeadersCollection();
            this.QueueName = "Default";
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            var retValue = new WebRequestInfo
            {
                CallId = this.CallId,
                QueueName = this.QueueName,
                Created = this.Created,
                Url = this.Url,
                ExecuteAtDate = this.ExecuteAtDate,
                MaxRetries = this.MaxRetries,
                RequireSequence = this.RequireSequence,
                Method = this.Method,
                RequestBody = this.RequestBody,
                OnRequestHandlerType = this.OnRequestHandlerType,
                OnResponseHandlerType = this.OnResponseHandlerType,
                IsEnqueuedFromDatabase = this.IsEnqueuedFromDatabase,
                ObjectState = this.ObjectState
            };

            foreach (var h in this.Headers)
                retValue.Headers.Add(h.Key, h.Value);

            return retValue;
        }

        #endregion
    }
}
