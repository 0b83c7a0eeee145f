// Replacement for the smaller MSMQ types (Experimental.System.Messaging is not served) that the
// callers of MessageQueue use: cursor, peek action, criteria, event arguments, options, exception.
using System;

namespace Experimental.System.Messaging
{
    /// <summary>
    /// A place in a queue: the file name of the message it stands on (none before the first peek).
    /// </summary>
    public class Cursor : IDisposable
    {
        internal string Position { get; set; }

        public void Dispose()
        {
        }
    }

    public enum PeekAction
    {
        Current,
        Next
    }

    public enum HashAlgorithm
    {
        Sha
    }

    public enum EncryptionAlgorithm
    {
        Rc2
    }

    public class MessageQueueCriteria
    {
        public string Label { get; set; }
    }

    /// <summary>
    /// Every stored property is always read, so there is nothing to choose.
    /// </summary>
    public class MessagePropertyFilter
    {
        public void SetAll()
        {
        }
    }

    public class DefaultPropertiesToSend
    {
        public HashAlgorithm HashAlgorithm { get; set; }

        public EncryptionAlgorithm EncryptionAlgorithm { get; set; }

        public bool UseAuthentication { get; set; }
    }

    public class PeekCompletedEventArgs : EventArgs
    {
        private readonly MessageQueue queue;

        internal PeekCompletedEventArgs(MessageQueue queue, IAsyncResult asyncResult)
        {
            this.queue = queue;
            AsyncResult = asyncResult;
        }

        public IAsyncResult AsyncResult { get; }

        public Message Message => queue.EndPeek(AsyncResult);
    }

    public class ReceiveCompletedEventArgs : EventArgs
    {
        private readonly MessageQueue queue;

        internal ReceiveCompletedEventArgs(MessageQueue queue, IAsyncResult asyncResult)
        {
            this.queue = queue;
            AsyncResult = asyncResult;
        }

        public IAsyncResult AsyncResult { get; }

        public Message Message => queue.EndReceive(AsyncResult);
    }

    public class MessageQueueException : Exception
    {
        public MessageQueueException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
