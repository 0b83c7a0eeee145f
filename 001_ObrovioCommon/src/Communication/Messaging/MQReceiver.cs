using System;
using System.Threading;
using Experimental.System.Messaging;
using Obrovio.Common.Communication.Messaging;

namespace Obrovio.Common.Communication.Messaging
{
    /// <summary>
    /// Listens on the queue named by the format string and raises Message for each peeked or
    /// received item that passes the instance and start-time filter.
    /// </summary>
    public class MQReceiver : MQBase, Security.Auditing.IAuditable
    {
        #region Private members

        private Cursor queueCursor;

        private IAsyncResult currentPeekRequest;

        private IAsyncResult currentReceiveRequest;

        /// <summary>
        /// False until the first BeginPeek, which reads the item under the cursor; later peeks
        /// advance with PeekAction.Next.
        /// </summary>
        private bool wasFirstPeek;

        #endregion

        #region Events

        public event EventHandler<MessageEventArgs> Message;

        #endregion

        #region Constructors

        public MQReceiver(string formatName)
            : base(formatName)
        {
            wasFirstPeek = false;
            queueCursor = msgQueue.CreateCursor();
            currentPeekRequest = null;
            currentReceiveRequest = null;
            // Seven days, so an idle queue rarely times out a pending peek or receive.
            ReceiveTimeout = new TimeSpan(days: 7, hours: 0, minutes: 0, seconds: 0);

            // Set up the event handler that will run when a message is peeked
            msgQueue.PeekCompleted += PeekCompleted;
            // Set up the event handler that will run when a message is received
            msgQueue.ReceiveCompleted += ReceiveCompleted;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets time for given message
        /// </summary>
        /// <value>The time for the queue to wait until a recieve or peak is timed out</value>
        public TimeSpan ReceiveTimeout { get; set; }

        #endregion

        #region Queue event handlers

        /// <summary>
        /// Always re-arms the peek in finally, so one bad message or a timeout does not stop
        /// listening.
        /// </summary>
        private void PeekCompleted(object sender, PeekCompletedEventArgs e)
        {
            try
            {
                Experimental.System.Messaging.Message nextMessage = msgQueue.EndPeek(e.AsyncResult);
                var messageObject = e.Message.Body as Obrovio.Common.Communication.Messaging.Message;
                var messageString = e.Message.Body as string;

                // && binds tighter than ||, so a plain string body passes unfiltered; a typed
                // message passes only if another instance sent it after this one started.
                if(messageString != null || messageObject != null
                    && messageObject.ThisInstanceId != InstantiationUniqueId
                    && messageObject.Ticks > InstanceStartTicks)
                {
                    LastMessageDate = DateTime.Now;
                    OnMessage(new MessageEventArgs(messageObject, messageString, nextMessage));
                }
            }
            catch(MessageQueueException)
            {
                // A queue error can leave the cursor unusable, so a new one is made before the
                // next peek.
                DelayedRecreateCursor();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Re-arming is wrapped so a failure here resets the cursor instead of escaping the
                // handler.
                try
                {
                    BeginPeek();
                }
                catch(MessageQueueException)
                {
                    DelayedRecreateCursor();
                }
                catch(Exception)
                {}
            }
        }

        /// <summary>
        /// Same filter and restart as PeekCompleted, but the message is removed from the queue.
        /// </summary>
        private void ReceiveCompleted(object sender, ReceiveCompletedEventArgs e)
        {
            try
            {
                Experimental.System.Messaging.Message nextMessage = msgQueue.EndReceive(e.AsyncResult);
                var messageObject = e.Message.Body as Obrovio.Common.Communication.Messaging.Message;
                var messageString = e.Message.Body as string;

                if (messageString != null || messageObject != null
                    && messageObject.ThisInstanceId != InstantiationUniqueId
                    && messageObject.Ticks > InstanceStartTicks)
                {
                    LastMessageDate = DateTime.Now;
                    OnMessage(new MessageEventArgs(messageObject, messageString, nextMessage));
                }
            }
            catch(MessageQueueException)
            {
                DelayedRecreateCursor();
            }
            catch (Exception ex)
            {
                // The message has already left the queue, so its loss is reported.
                ApplicationContext.Current.AuditManager.LogException(ex, this);
            }
            finally
            {
                // Re-arming is wrapped so a failure here resets the cursor instead of escaping the
                // handler.
                try
                {
                    BeginReceive();
                }
                catch(MessageQueueException)
                {
                    DelayedRecreateCursor();
                }
                catch(Exception)
                {}
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Start requesting and getting messages anonymously. Probably you would like to
        /// attach an event handler to the Message event.
        /// </summary>
        public void BeginPeek()
        {
            PeekAction peekAction = PeekAction.Next;

            if(!wasFirstPeek)
            {
                peekAction = PeekAction.Current;
                wasFirstPeek = true;
            }

            // Uses the shared cursor; DelayedRecreateCursor may replace it between calls.
            currentPeekRequest = msgQueue.BeginPeek(ReceiveTimeout, queueCursor, peekAction, null, null);
        }

        /// <summary>
        /// Start anonymously peeking message queue and receive first available message. Probably you would like to
        /// attach an event handler to the Message event.
        /// </summary>
        public void BeginReceive()
        {
            // Takes the message off the queue; mixing with peeking on the same cursor shifts where
            // the next peek lands.
            currentReceiveRequest = msgQueue.BeginReceive(ReceiveTimeout, queueCursor, null, null);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Copy Message to a local before the null check if handlers may unsubscribe from other
        /// threads.
        /// </summary>
        protected virtual void OnMessage(MessageEventArgs e)
        {
            if(Message != null)
            {
                Message(this, e);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Used as in the Auditing functionality to identify Audit source\producer
        /// </summary>
        /// <returns><i>"MQReceiver"</i></returns>
        public string AuditSourceName
        {
            get { return "MQReceiver"; }
        }

        #endregion

        /// <summary>
        /// Waits half a second before replacing the cursor so a failing queue is not hammered in a
        /// tight loop; the old cursor is disposed only after the new one exists.
        /// </summary>
        public void DelayedRecreateCursor()
        {
            Thread.Sleep(millisecondsTimeout: 500);
            var oldCursor = queueCursor;
            queueCursor = msgQueue.CreateCursor();
            oldCursor.Dispose();
        }

        public string ItemID_Name {
            get { return ""; }
        }

        public string ItemName_Description {
            get { return ""; }
        }
    }
}
