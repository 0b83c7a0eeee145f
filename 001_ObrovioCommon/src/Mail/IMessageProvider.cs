/*
 * Handles one MessageType for the mail system: it wraps a message for queueing, processes the
 * queued container into a Status, and gives the text used when a message is abandoned.
 */
namespace Obrovio.Common.Mail
{
    public interface IMessageProvider
    {
        EMailsManager EMailsManager { get; set; }
        MessageQueueContainer GetMessageQueueContainer(Message msg);

        Status ProcessMessageInQueue(MessageQueueContainer mc);
        MessageType MessageType { get; }
        string GetAbandonMessage(Message msg);
    }
}
