// Replacement for the SMSApi client library (not served): the statuses the gateway returns for a send.
using System.Collections.Generic;

namespace SMSApi.Api.Response
{
    public class Status
    {
        public List<MessageStatus> List { get; } = new List<MessageStatus>();
    }

    public class MessageStatus
    {
        public string ID { get; set; }

        public string Status { get; set; }

        public string Error { get; set; }
    }
}
