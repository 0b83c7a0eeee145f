/*
 * Queue container for SmsMessage; Dispose only marks the container disposed and leaves the wrapped
 * message and password untouched.
 */
namespace Obrovio.Common.Mail
{
    internal class SmsMessageQueueContainer : MessageQueueContainer
    {
        internal SmsMessageQueueContainer(SmsMessage msg)
            : base(MessageType.SMS)
        {
            this.SmsMessage = msg;
        }

        internal SmsMessage SmsMessage { get; private set; }
        public override Message Message => this.SmsMessage;

        public override void Dispose()
        {
            this.IsDisposed = true;
        }
    }
}
