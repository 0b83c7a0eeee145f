// Replacement for MSMQ's MessageQueue (Experimental.System.Messaging is not served and MSMQ does not
// run here). A queue is a folder under $MESSAGING_QUEUES_PATH (default <temp>/messaging-queues), named
// by the queue path without its machine part (".\private$\x" -> private$/x); each message is one file
// in it, named so that the files sort in sending order. A public queue's label is its folder name.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Experimental.System.Messaging
{
    public class MessageQueue : IDisposable
    {
        private const string FormatNamePrefix = "FORMATNAME:";
        private const string LabelPrefix = "LABEL:";
        private const string DirectPrefix = "DIRECT=";
        private const string PrivateFolder = "private$";
        private const string Extension = ".msg";
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(50);

        private readonly string folder;
        private readonly CancellationTokenSource closing = new CancellationTokenSource();

        /// <summary>
        /// Opens the queue named by a path ("machine\name", ".\private$\name"), a format name
        /// ("FORMATNAME:DIRECT=OS:machine\name") or a label ("LABEL:name"); the queue's folder is made
        /// when it is missing.
        /// </summary>
        public MessageQueue(string path)
        {
            string name = path ?? string.Empty;
            if (name.StartsWith(LabelPrefix, StringComparison.OrdinalIgnoreCase))
                name = GetPublicQueues(new MessageQueueCriteria { Label = name.Substring(LabelPrefix.Length) }).FirstOrDefault()?.FormatName ?? string.Empty;
            if (name.StartsWith(FormatNamePrefix, StringComparison.OrdinalIgnoreCase))
                name = name.Substring(FormatNamePrefix.Length);
            if (name.StartsWith(DirectPrefix, StringComparison.OrdinalIgnoreCase))
                name = name.Substring(name.IndexOf(':') + 1);

            // Queue names are case-insensitive; the first part names the machine, and every
            // machine's queues are kept on this one.
            var parts = name.ToLowerInvariant().Split('\\', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 1)
                parts = parts.Skip(1).ToArray();
            if (parts.Length > 0)
            {
                folder = Path.Combine(new[] { Root }.Concat(parts).ToArray());
                Directory.CreateDirectory(folder);
                FormatName = DirectPrefix + "OS:.\\" + string.Join("\\", parts);
            }
        }

        private static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("MESSAGING_QUEUES_PATH");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "messaging-queues") : root;
            }
        }

        public string FormatName { get; private set; }

        public MessagePropertyFilter MessageReadPropertyFilter { get; } = new MessagePropertyFilter();

        public IMessageFormatter Formatter { get; set; }

        public DefaultPropertiesToSend DefaultPropertiesToSend { get; } = new DefaultPropertiesToSend();

        public bool CanRead => folder != null && Directory.Exists(folder);

        public bool CanWrite => CanRead;

        public event EventHandler<PeekCompletedEventArgs> PeekCompleted;

        public event EventHandler<ReceiveCompletedEventArgs> ReceiveCompleted;

        /// <summary>
        /// The public queues (folders outside private$) whose label is the one asked for.
        /// </summary>
        public static MessageQueue[] GetPublicQueues(MessageQueueCriteria criteria)
        {
            if (!Directory.Exists(Root))
                return new MessageQueue[0];
            return Directory.GetDirectories(Root).Select(Path.GetFileName)
                .Where(name => name != PrivateFolder && (criteria?.Label == null || string.Equals(name, criteria.Label, StringComparison.OrdinalIgnoreCase)))
                .Select(name => new MessageQueue(".\\" + name)).ToArray();
        }

        public Cursor CreateCursor()
        {
            return new Cursor();
        }

        /// <summary>
        /// Writes the message's file (first under a temporary name, so no reader sees it half
        /// written) and gives the message its Id.
        /// </summary>
        public void Send(Message message)
        {
            if (!CanWrite)
                throw new MessageQueueException("The queue does not exist: " + FormatName);
            var stored = new StoredMessage
            {
                Label = message.Label,
                CorrelationId = message.CorrelationId,
                BodyType = message.BodyType,
                Body = (message.Formatter ?? Formatter).Write(message.Body),
                ResponseQueue = message.ResponseQueue?.FormatName,
                ExpiresUtc = message.TimeToBeReceived < DateTime.MaxValue - DateTime.UtcNow ? DateTime.UtcNow + message.TimeToBeReceived : (DateTime?)null
            };
            string temp = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
            File.WriteAllText(temp, JsonSerializer.Serialize(stored));
            // Named when it arrives, so a queue's files sort in arrival order.
            string id = DateTime.UtcNow.Ticks.ToString("D19") + "-" + Guid.NewGuid().ToString("N");
            File.Move(temp, Path.Combine(folder, id + Extension));
            message.Id = id;
        }

        /// <summary>
        /// Waits (up to timeout) for the message under the cursor (Current) or the one after it
        /// (Next), moves the cursor there and leaves the message in the queue.
        /// </summary>
        public IAsyncResult BeginPeek(TimeSpan timeout, Cursor cursor, PeekAction action, object state, AsyncCallback callback)
        {
            return Begin(timeout, cursor, action == PeekAction.Next, false, state, callback);
        }

        /// <summary>
        /// Waits (up to timeout) for the message under the cursor and takes it off the queue.
        /// </summary>
        public IAsyncResult BeginReceive(TimeSpan timeout, Cursor cursor, object state, AsyncCallback callback)
        {
            return Begin(timeout, cursor, false, true, state, callback);
        }

        public Message EndPeek(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        public Message EndReceive(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>
        /// Pending peeks and receives end without completing.
        /// </summary>
        public void Dispose()
        {
            closing.Cancel();
        }

        private IAsyncResult Begin(TimeSpan timeout, Cursor cursor, bool next, bool receive, object state, AsyncCallback callback)
        {
            if (cursor == null)
                throw new ArgumentNullException(nameof(cursor));
            var result = new QueueAsyncResult(state);
            var token = closing.Token;
            var deadline = timeout < DateTime.MaxValue - DateTime.UtcNow ? DateTime.UtcNow + timeout : DateTime.MaxValue;
            Task.Run(async () =>
            {
                while (result.Message == null && result.Error == null)
                {
                    try
                    {
                        result.Message = Take(cursor, next, receive);
                    }
                    catch (Exception ex)
                    {
                        result.Error = ex as MessageQueueException ?? new MessageQueueException(ex.Message, ex);
                    }
                    if (result.Message == null && result.Error == null)
                    {
                        if (DateTime.UtcNow >= deadline)
                            result.Error = new MessageQueueException("Timeout for the requested operation has expired.");
                        else if (!await Wait(token))
                            return;
                    }
                }
                result.Complete();
                // As in MSMQ: a callback, when given, is called instead of the event.
                if (callback != null)
                    callback(result);
                else if (receive)
                    ReceiveCompleted?.Invoke(this, new ReceiveCompletedEventArgs(this, result));
                else
                    PeekCompleted?.Invoke(this, new PeekCompletedEventArgs(this, result));
            });
            return result;
        }

        private static async Task<bool> Wait(CancellationToken token)
        {
            try
            {
                await Task.Delay(PollInterval, token);
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        private static Message End(IAsyncResult asyncResult)
        {
            var result = (QueueAsyncResult)asyncResult;
            result.AsyncWaitHandle.WaitOne();
            if (result.Error != null)
                throw result.Error;
            return result.Message;
        }

        /// <summary>
        /// The cursor holds the file name it stands on; a message taken off the queue meanwhile
        /// leaves it standing before the next one.
        /// </summary>
        private Message Take(Cursor cursor, bool next, bool receive)
        {
            if (!Directory.Exists(folder ?? string.Empty))
                throw new MessageQueueException("The queue does not exist: " + FormatName);
            foreach (string file in Directory.GetFiles(folder, "*" + Extension).OrderBy(f => f, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(file);
                int order = cursor.Position == null ? 1 : string.CompareOrdinal(name, cursor.Position);
                if (order < 0 || (order == 0 && next))
                    continue;
                var message = Read(file, receive);
                if (message == null)
                    continue;
                cursor.Position = name;
                return message;
            }
            return null;
        }

        /// <summary>
        /// Null when another reader took the file first or its time to be received is over (then
        /// the file is dropped).
        /// </summary>
        private Message Read(string file, bool receive)
        {
            string id = Path.GetFileNameWithoutExtension(file);
            string text;
            try
            {
                if (receive)
                {
                    // The move is the claim: of two readers only one gets the file.
                    string taken = file + ".taken";
                    File.Move(file, taken);
                    file = taken;
                }
                text = File.ReadAllText(file);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            var stored = JsonSerializer.Deserialize<StoredMessage>(text);
            bool expired = stored.ExpiresUtc < DateTime.UtcNow;
            if (receive || expired)
                File.Delete(file);
            if (expired)
                return null;
            return new Message(Formatter.Read(stored.Body))
            {
                Id = id,
                Label = stored.Label,
                CorrelationId = stored.CorrelationId,
                BodyType = stored.BodyType,
                Formatter = Formatter,
                ResponseQueue = stored.ResponseQueue == null ? null : new MessageQueue(stored.ResponseQueue)
            };
        }

        private class StoredMessage
        {
            public string Label { get; set; }
            public string CorrelationId { get; set; }
            public int BodyType { get; set; }
            public string Body { get; set; }
            public string ResponseQueue { get; set; }
            public DateTime? ExpiresUtc { get; set; }
        }

        private class QueueAsyncResult : IAsyncResult
        {
            private readonly ManualResetEvent done = new ManualResetEvent(false);

            public QueueAsyncResult(object state)
            {
                AsyncState = state;
            }

            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle => done;
            public bool CompletedSynchronously => false;
            public bool IsCompleted { get; private set; }
            public Message Message { get; set; }
            public MessageQueueException Error { get; set; }

            public void Complete()
            {
                IsCompleted = true;
                done.Set();
            }
        }
    }
}
