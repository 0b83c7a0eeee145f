/*
 * Sends messages to the queue opened by MQBase. A typed Message is first stamped with the sender's
 * instance id, a new message id, the machine name and the current ticks, then serialised to JSON
 * and sent as a string body; a plain string is sent as given. Both overloads set the label, an
 * optional correlation id, the formatter, this queue as response queue, the two time limits and
 * the hash and encryption algorithms, then return the Id of the sent message. Only the typed
 * overload updates LastMessageDate and raises MessageSent.
 */
using System;
using Experimental.System.Messaging;
using Newtonsoft.Json;
using Obrovio.Common.Communication.Messaging;

namespace Obrovio.Common.Communication.Messaging
{
    public class MQSender : MQBase
    {
        #region Constants

        /// <summary>
        /// Body type code set on serialised typed messages; the string overload does not set
        /// BodyType.
        /// </summary>
        const int C_BodyTypeString = 8;

        #endregion

        #region Events

        public event EventHandler<MessageEventArgs> MessageSent;

        #endregion

        #region Constructors

        public MQSender(string formatName)
            : base (formatName)
        {
            // Defaults are 4 hours for the message to be received and 10 minutes for it to reach
            // the queue; change the properties before calling Send.
            TimeToBeReceived = new TimeSpan(days: 0, hours: 4, minutes: 0, seconds: 0);
            TimeToReachQueue = new TimeSpan(days: 0, hours: 0, minutes: 10, seconds: 0);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets how long the queue is allowed to hold the message before it is deleted.
        /// </summary>
        /// <value>The system is allowed to stop the timer earlier than this maximum, because otherwise unnecessary storage would be allocated.</value>
        public TimeSpan TimeToBeReceived { get; set; }

        /// <summary>
        /// Gets or sets the time allowed for the message to reach the queue.
        /// </summary>
        public TimeSpan TimeToReachQueue { get; set; }

        #endregion

        #region Public methods

        public string Send(Obrovio.Common.Communication.Messaging.Message objectToSend, string label, string corelationId)
        {
            // The caller's object is changed in place, so sending the same instance twice
            // overwrites these four fields with new values.
            objectToSend.ThisInstanceId = InstantiationUniqueId;
            objectToSend.ThisMessageId = Guid.NewGuid();
            objectToSend.MachineName = Environment.MachineName;
            objectToSend.Ticks = DateTime.Now.Ticks;
            var messageString = JsonConvert.SerializeObject(objectToSend);
            Experimental.System.Messaging.Message message = new Experimental.System.Messaging.Message(messageString);

            message.BodyType = C_BodyTypeString;
            message.Label = label;
            // A null or empty correlation id leaves the message's own correlation id untouched.
            if(!String.IsNullOrEmpty(corelationId))
                message.CorrelationId = corelationId;
            message.Formatter = GetMessageFormatter();
            // The reply queue is the same queue the message is sent to.
            message.ResponseQueue = msgQueue;
            message.TimeToBeReceived = TimeToBeReceived;
            message.TimeToReachQueue = TimeToReachQueue;
            message.HashAlgorithm = HashAlgorithm.Sha;
            message.EncryptionAlgorithm = EncryptionAlgorithm.Rc2;
            msgQueue.Send(message);
            // This line and the event run only after Send returns, so a Send that throws neither
            // updates LastMessageDate nor raises MessageSent.
            LastMessageDate = DateTime.Now;

            if (MessageSent != null)
            {
                // The event arguments hold the stamped object, null for the string body, and the
                // sent queue message.
                MessageEventArgs args = new MessageEventArgs(objectToSend, null, message);
                MessageSent(this, args);
            }

            return message.Id;
        }

        /// <summary>
        /// Sends the string exactly as given, without stamping, LastMessageDate update or
        /// MessageSent event.
        /// </summary>
        public string Send(string messageToSend, string label, string correlationId)
        {
            Experimental.System.Messaging.Message message = new Experimental.System.Messaging.Message(messageToSend);

            message.Label = label;
            if(!String.IsNullOrEmpty(correlationId))
                message.CorrelationId = correlationId;
            message.Formatter = GetMessageFormatter();
            message.ResponseQueue = msgQueue;
            message.TimeToBeReceived = TimeToBeReceived;
            message.TimeToReachQueue = TimeToReachQueue;
            message.UseAuthentication = true;
            message.UseEncryption = true;
            message.HashAlgorithm = HashAlgorithm.Sha;
            message.EncryptionAlgorithm = EncryptionAlgorithm.Rc2;
            msgQueue.Send(message);
            return message.Id;
        }

        #endregion
    }
}
