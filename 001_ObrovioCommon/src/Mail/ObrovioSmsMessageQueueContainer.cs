namespace Obrovio.Common.Mail
{
    /// <summary>
    /// ObroVio sms message structure
    /// </summary>
    internal class ObrovioSmsMessageQueueContainer : MessageQueueContainer
    {
        /// <summary>
        /// A message of another type becomes null here because the provider casts it with "as".
        /// </summary>
        internal ObrovioSmsMessageQueueContainer(ObrovioSmsMessage msg)
            : base(MessageType.ObrovioSMS)
        {
            this.ObrovioSmsMessage = msg;
        }

        /// <summary>
        /// Obrovio API sms message structure
        /// </summary>
        internal ObrovioSmsMessage ObrovioSmsMessage { get; private set; }

        /// <summary>
        /// Message
        /// </summary>
        public override Message Message => this.ObrovioSmsMessage;

        /// <summary>
        /// Only marks the container disposed; it releases nothing.
        /// </summary>
        public override void Dispose()
        {
            this.IsDisposed = true;
        }
    }
}
