/*
 * Describes the web call that TryExecuteRequest is currently running, including the attempt
 * number, when that attempt started and the last exception message.
 */
using System;

namespace Obrovio.Common.Communication.WebCalls
{
    public class WebQueueItemProcessingStatus
    {
        public int CallId { get; set; }
        public string QueueName { get; set; }
        public WebRequestInfo WebRequestInfo { get; set; }
        public DateTime CurrentCallStarted { get; set; }
        public int CurrentRetry { get; set; }
        public string LastCallException { get; set; }

        public WebQueueItemProcessingStatus()
        {
            // This start time is a placeholder; TryExecuteRequest overwrites it at each attempt.
            this.CurrentCallStarted = DateTime.Now;
        }
    }
}
