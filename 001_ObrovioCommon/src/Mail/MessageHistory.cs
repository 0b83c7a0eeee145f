/*
 * One status record in a message's history; Message.Status picks the entry with the latest
 * DateTime, and each new record gets a fresh HistoryId.
 */
using System;

namespace Obrovio.Common.Mail
{
    public class MessageHistory
    {
        public MessageHistory()
        {
            HistoryId = Guid.NewGuid();
        }
        public Guid HistoryId { get; set; }
        public MessageStatus Status { get; set; }
        public string ServerName { get; set; }
        public byte ApplicationId { get; set; }        
        public string Message { get; set; }
        public DateTime? DateTime { get; set; }
        public bool LastTryInCycle { get; set; }
    }
}
