/*
 * Summarizes one queue for status display. ToString gives, for example, "Q (id:3), Length=2,
 * CallId=7", and drops the CallId part when no item is running.
 */
using System;

namespace Obrovio.Common.Communication.WebCalls
{
    public class WebQueueStatus
    {
        public int QueueId { get; set; }
        public string QueueName { get; set; }
        public bool IsStarted { get; set; }
        public WebQueueItemProcessingStatus CurrentItemStatus { get; set; }
        public WebRequestInfo[] QueueItems { get; set; }

        public override string ToString()
        {
            return String.Format("{0} (id:{1}), Length={2}{3}", this.QueueName, this.QueueId, this.QueueItems != null ? this.QueueItems.Length : 0, this.CurrentItemStatus != null ? ", CallId=" + CurrentItemStatus.CallId.ToString() : String.Empty);
        }
    }
}
