/*
 * Abstract wrapper that carries one message through the send queue, together with the credentials,
 * the provider that will process it and bookkeeping about retries and status saves. A new
 * container starts with EnqueueCount 1 and DateEnqueue set to the local time of construction.
 * Subclasses expose the wrapped message and decide what Dispose does.
 */
using System;
using System.Security;

namespace Obrovio.Common.Mail
{
    // Container for message in message queue
    public abstract class MessageQueueContainer : IDisposable
    {
        private DateTime? _lastStatusInfoSaved;
        private bool _isStatusInfoSaved;

        protected MessageQueueContainer(MessageType messageType)
        {
            EnqueueCount = 1;
            DateEnqueue = DateTime.Now;
            Password = new SecureString();
            this.MessageType = messageType;
            IsStatusInfoSaved = false;
        }

        public MessageType MessageType { get; private set; }        

        public DateTime DateEnqueue { get; private set; }

        public string UserName { get; set; }

        public SecureString Password { get; set; }

        public string ContextUserName { get; set; }
        

        public IMessageProvider MessageProvider { get; set; }

        public int EnqueueCount { get; set; }

        public DateTime? LastSendTry { get; set; }

        public bool IsDisposed { get; protected set; }

        public abstract Message Message { get; }

        /// <summary>
        /// Setting true stamps StatusInfoSavedDate with the current local time, even if the flag
        /// was already true; setting false clears the date to null.
        /// </summary>
        public bool IsStatusInfoSaved
        {
            get { return _isStatusInfoSaved; }
            set
            {
                if (value) 
                    _lastStatusInfoSaved = DateTime.Now;
                else
                    _lastStatusInfoSaved = null;

                _isStatusInfoSaved = value;
            }
        }

        public DateTime? StatusInfoSavedDate
        {
            get { return _lastStatusInfoSaved; }
        }

        public abstract void Dispose();
    }
}
