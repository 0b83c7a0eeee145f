/*
 * SMS provider that hands messages to a message queue instead of sending them directly.
 * GetMessageQueueContainer wraps a message with its credentials and the current user name.
 * ProcessMessageInQueue later builds one queue SmsMessage per recipient, validates it, and sends
 * the valid ones to the queue named by ObrovioSmsServerConnectionConfiguration. Validation
 * failures go both to the message history and to the audit log, and the audit entries are returned
 * in the Status. GetAbandonMessage gives the reason for dropping a message that can never be sent.
 * EMailsManager must be assigned before processing, since every maintenance-mode and validation
 * note goes through it.
 */
using System;
using System.Collections.Generic;

using Obrovio.Common.Communication.Messaging;
using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;

namespace Obrovio.Common.Mail
{
    /// <summary>
    /// Send SMS through message queue
    /// </summary>
    internal class ObrovioSmsProvider : SmsProviderBase, IMessageProvider, IAuditable
    {
        #region Constants
        private const string C_MessageValidationError = "Message validation error";
        #endregion
        private SMSApi.Api.Client client;

        public EMailsManager EMailsManager { get; set; }

        #region Public
        /// <summary>
        /// msg is cast with 'as', so a message of another type yields a container whose
        /// ObrovioSmsMessage is null. The container stores the message's own SecureString instance,
        /// not a copy.
        /// </summary>
        public MessageQueueContainer GetMessageQueueContainer(Message msg)
        {
            var container = new ObrovioSmsMessageQueueContainer(msg as ObrovioSmsMessage);
            container.UserName = msg.UserName;
            container.Password = msg.SecurePassword;
            container.ContextUserName = ApplicationContext.Current.CurrentUser.UserName;
            container.MessageProvider = this;

            return container;
        }

        /// <summary>
        /// Process sms in queue
        /// </summary>
        /// <returns></returns>
        public Status ProcessMessageInQueue(MessageQueueContainer mc)
        {
            bool result = true;
            var auditEntries = new List<AuditEntry>();
            // One queue sender is opened per call and disposed after all recipients are handled,
            // so every recipient of the message goes through the same sender.
            using (var mq = new MQSender(MQBase.GetPublicQueueFormatNameByLabel(ObrovioSmsServerConnectionConfiguration.QueueName)))
            {
                foreach (string number in mc.Message.Recipients)
                {
                    string recipient = number;
                    // In maintenance mode each recipient is redirected to the configured number
                    // when one is set, and validation below then checks that number, not the
                    // original. Without a configured number the original recipient is kept and
                    // only a warning is logged.
                    if (EMailsManager.MaintenanceModeEnabled)
                    {
                        if (!string.IsNullOrWhiteSpace(MaintenanceModePhoneNumber))
                        {
                            recipient = MaintenanceModePhoneNumber;
                            EMailsManager.AddHistory(mc.Message, MessageStatus.Sending, "MaintenanceModeEnabled, phone number " + number + " replaced with " + MaintenanceModePhoneNumber + ".", false);
                        }
                        else
                        {
                            EMailsManager.AddHistory(mc.Message, MessageStatus.Sending, "MaintenanceModeEnabled, WARNING! phone number " + number + " cannot be replaced with maintenance mode phone number, because no is set.", false);
                        }
                    }

                    var smsMessage = mc.Message as ObrovioSmsMessage;
                    // A blank user name falls back to the configured customer. The sender stays
                    // null when the message is not a ObrovioSmsMessage; otherwise the configured
                    // sender is used if the message has none.
                    var message = new Obrovio.Common.Communication.Messaging.SmsMessage
                    {
                        Message = mc.Message.MailBody,
                        To = recipient,
                        Username = string.IsNullOrWhiteSpace(mc.UserName) ? ConfigurationMail.ObrovioSmsCustomer : mc.UserName,
                        PartnerIp = mc.Message.ClientIP,
                        SourceId = SourceId,
                        LocalGuid = mc.Message.MailId,
                        Sender = smsMessage == null ? null : smsMessage.Sender ?? ConfigurationMail.ObrovioSmsSender
                    };

                    // Both checks always run, so a recipient whose message is too long and whose
                    // number is bad gets two history notes and two audit entries.
                    bool valid = true;
                    if (message.IsMaxLengthExceeded())
                    {
                        EMailsManager.AddHistory(mc.Message, MessageStatus.Sending, C_MaxLengthExceeded, false);
                        auditEntries.Add(LogValidationFailure(C_MaxLengthExceeded, mc.Message.MailId));
                        result = valid = false;
                    }

                    if (message.IsRecipientNumberIncorrect())
                    {
                        EMailsManager.AddHistory(mc.Message, MessageStatus.Sending, C_RecipientNumberIncorrect, false);
                        auditEntries.Add(LogValidationFailure(C_RecipientNumberIncorrect, mc.Message.MailId));
                        result = valid = false;
                    }

                    // A recipient that fails validation is not queued; result stays false for the
                    // returned status.
                    if (valid)
                    {
                        mq.Send(message, "SMS_OUT", string.Empty);
                    }
                }
            }
            return new Status(result, auditEntries.ToArray());
        }

        /// <summary>
        /// Message type
        /// </summary>
        public MessageType MessageType => MessageType.ObrovioSMS;

        public string GetAbandonMessage(Message msg)
        {
            if (msg is ObrovioSmsMessage)
            {
                // List.TrueForAll returns true for an empty list, so a message with no recipients
                // also gets this reason. The length check comes second, so a message failing both
                // checks reports the recipient reason.
                if (msg.Recipients.TrueForAll(Obrovio.Common.Communication.Messaging.SmsMessage.IsRecipientNumberIncorrect))
                {
                    return "abandoned due to no recipients having valid phone number";
                }

                if (Obrovio.Common.Communication.Messaging.SmsMessage.IsMaxLengthExceeded(msg.MailBody))
                {
                    return "abandoned due to maximum message length exceeded";
                }
            }

            // An empty string means there is no reason to abandon, including for any message that
            // is not an ObrovioSmsMessage.
            return string.Empty;
        }
        #endregion

        #region Private
        /// <summary>
        /// Logs the audit entry immediately and also returns it, so ProcessMessageInQueue can
        /// report the same entry in its Status.
        /// </summary>
        private AuditEntry LogValidationFailure(string errorMessage, Guid messageId)
        {
            var entry = ApplicationContext.Current.AuditManager.Create(this, ObrovioSmsProvider.C_MessageValidationError,
                errorMessage, AuditType.Failure, null, messageId.ToString());

            ApplicationContext.Current.AuditManager.LogEntry(entry);
            return entry;
        }
        #endregion

        #region IAuditable Members

        /// <summary>
        /// Type of an audited object
        /// </summary>
        public string AuditSourceName
        {
            get { return this.GetType().Name; }
        }

        /// <summary>
        /// ID column name.
        /// </summary>
        public string ItemID_Name
        {
            get { return ""; }
        }

        /// <summary>
        /// Name column description
        /// </summary>
        public string ItemName_Description
        {
            get { return "Message Id"; }
        }

        #endregion
    }
}
