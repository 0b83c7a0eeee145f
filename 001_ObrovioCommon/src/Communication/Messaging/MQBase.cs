/*
 * Wraps one message queue from Experimental.System.Messaging, opened by format name. The
 * constructor configures the queue before it is used: every message property is read, the
 * formatter comes from the overridable GetMessageFormatter, and default send properties are set.
 * Subclasses keep the LastMessageDate property current. The static unique id and start ticks are
 * created once per process, and every instance shares them. MessageEventArgs carries a received
 * message both in decoded form and as the raw queue message.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization.Formatters;
using Obrovio.Common.Communication.Messaging;

namespace Obrovio.Common.Communication.Messaging
{
    public class MessageEventArgs : EventArgs
    {
        public string StringMessage { get; private set; }
        public Message Message { get; private set; }
        public Experimental.System.Messaging.Message QueueMessage { get; private set; }
        public string Label { get; private set; }
        public string Id { get; private set; }

        /// <summary>
        /// Label and Id are read from queueMessage here, so it must not be null.
        /// </summary>
        public MessageEventArgs(Message message, string stringMessage, Experimental.System.Messaging.Message queueMessage)
        {
            this.Message = message;
            this.StringMessage = stringMessage;
            this.QueueMessage = queueMessage;
            this.Label = queueMessage.Label;
            this.Id = queueMessage.Id;
        }
    }

    public abstract class MQBase : IDisposable
    {
        public const string SUFIX_PRIVATE = @"\PRIVATE$";
        public const string SUFIX_JOURNAL = @"\JOURNAL$";
        public const string SUFIX_DEADLETTER = @"\DEADLETTER$";
        public const string SUFIX_DEADXACT = @"\XACTDEADLETTER$";
        public const string PREFIX_LABEL = "LABEL:";
        public const string PREFIX_FORMAT_NAME = "FORMATNAME:";

        protected Experimental.System.Messaging.MessageQueue msgQueue;
        protected string formatName;
        /// <summary>
        /// Created once when the type is first used, so every instance in the process reports the
        /// same id through ThisInstanceUniqueId.
        /// </summary>
        protected readonly static Guid InstantiationUniqueId = Guid.NewGuid();
        protected readonly static Int64 InstanceStartTicks = DateTime.Now.Ticks;
        protected volatile bool _isDisposed = false;

        /// <summary>
        /// formatName is passed straight to the queue constructor, and QueueFormatName returns it
        /// unchanged.
        /// </summary>
        protected MQBase(string formatName)
        {
            this.formatName = formatName;
            msgQueue = new Experimental.System.Messaging.MessageQueue(formatName);
            // SetAll makes received messages carry every property, not only the default subset.
            msgQueue.MessageReadPropertyFilter.SetAll();
            // The formatter is chosen through a virtual call from the constructor, so an override
            // runs before the subclass constructor body has executed.
            msgQueue.Formatter = GetMessageFormatter();
            msgQueue.DefaultPropertiesToSend.HashAlgorithm = Experimental.System.Messaging.HashAlgorithm.Sha;
            msgQueue.DefaultPropertiesToSend.EncryptionAlgorithm = Experimental.System.Messaging.EncryptionAlgorithm.Rc2;
            msgQueue.DefaultPropertiesToSend.UseAuthentication = true;
            DateOpened = DateTime.Now;
            LastMessageDate = null;
        }

        /// <summary>
        /// Writes the top object with simple assembly names and writes type information only when
        /// the declared type does not settle it.
        /// </summary>
        protected virtual Experimental.System.Messaging.IMessageFormatter GetMessageFormatter()
        {
            return new Experimental.System.Messaging.BinaryMessageFormatter
            {
                TopObjectFormat = FormatterAssemblyStyle.Simple,
                TypeFormat = FormatterTypeStyle.TypesWhenNeeded
            };
        }

        public string QueueFormatName
        {
            get
            {
                return formatName;
            }
        }

        /// <summary>
        /// CanSend and CanRead both read the wrapped queue, so they are only usable before Dispose
        /// clears it.
        /// </summary>
        public bool CanSend
        {
            get
            {
                return msgQueue.CanWrite;
            }
        }

        public bool CanRead
        {
            get
            {
                return msgQueue.CanRead;
            }
        }

        public Experimental.System.Messaging.MessageQueue MessageQueue
        {
            get
            {
                return msgQueue;
            }
        }

        public DateTime DateOpened { get; private set; }
        public DateTime? LastMessageDate { get; protected set; }

        /// <summary>
        /// Clears the field after disposing, so a second Dispose call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (msgQueue != null)
            {
                msgQueue.Dispose();
                msgQueue = null;
            }
        }

        /// <summary>
        /// Asks for public queues whose label matches and returns the first one's format name
        /// behind PREFIX_FORMAT_NAME; a queue with FormatName X gives "FORMATNAME:X". When nothing
        /// matches, it returns an empty string.
        /// </summary>
        public static string GetPublicQueueFormatNameByLabel(string label)
        {
            var queues = Experimental.System.Messaging.MessageQueue.GetPublicQueues(new Experimental.System.Messaging.MessageQueueCriteria() { Label = label });
            if (queues != null && queues.Length > 0)
            {
                var queue = queues.FirstOrDefault();
                if (queue != null)
                    return $"{PREFIX_FORMAT_NAME}{queue.FormatName}";
            }
            return string.Empty;
        }

        public static Guid ThisInstanceUniqueId
        {
            get
            {
                return InstantiationUniqueId;
            }
        }
    }
}
