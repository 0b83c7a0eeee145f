// Replacement for MSMQ's Message (Experimental.System.Messaging is not served): the properties the
// callers set and read. MessageQueue stores Label, CorrelationId, BodyType, the body, the response
// queue and the expiry (TimeToBeReceived); the hash, encryption and authentication choices are kept
// on the object only, since a message never leaves this machine.
using System;

namespace Experimental.System.Messaging
{
    public class Message
    {
        public Message(object body)
        {
            Body = body;
        }

        public object Body { get; set; }

        /// <summary>
        /// Given by MessageQueue.Send.
        /// </summary>
        public string Id { get; internal set; }

        public string Label { get; set; }

        public string CorrelationId { get; set; }

        public int BodyType { get; set; }

        public IMessageFormatter Formatter { get; set; }

        public MessageQueue ResponseQueue { get; set; }

        public TimeSpan TimeToBeReceived { get; set; } = TimeSpan.MaxValue;

        public TimeSpan TimeToReachQueue { get; set; } = TimeSpan.MaxValue;

        public HashAlgorithm HashAlgorithm { get; set; }

        public EncryptionAlgorithm EncryptionAlgorithm { get; set; }

        public bool UseAuthentication { get; set; }

        public bool UseEncryption { get; set; }
    }
}
