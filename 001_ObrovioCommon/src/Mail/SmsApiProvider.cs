/*
 * SMS provider that sends each message directly through the SMSApi client library.
 * GetMessageQueueContainer wraps the message and also builds the client. It logs in with the
 * message's credentials when the message has a user name, and with the configured account
 * otherwise. ProcessMessageInQueue then validates every recipient and calls SendSms, which uses
 * that stored client, so a container must be created on this provider before it is processed.
 * Results and validation notes go only to the message history, through EMailsManager.
 */
using System;
using Obrovio.Common.Security;

namespace Obrovio.Common.Mail
{
    /// <summary>
    /// Send SMS through SMSApi.pl webservice
    /// </summary>
    internal class SmsApiProvider : SmsProviderBase, IMessageProvider
    {
        /// <summary>
        /// Replaced on every GetMessageQueueContainer call, so SendSms uses the credentials of the
        /// most recently created container on this instance.
        /// </summary>
        private SMSApi.Api.Client client;        

        public MessageQueueContainer GetMessageQueueContainer(Message msg)
        {
            var container = new SmsMessageQueueContainer(msg as SmsMessage);
            container.UserName = msg.UserName;
            container.Password = msg.SecurePassword;
            container.ContextUserName = ApplicationContext.Current.CurrentUser.UserName;
            container.MessageProvider = this;

            if (!string.IsNullOrWhiteSpace(container.UserName))
            {
                client = new SMSApi.Api.Client(container.UserName);
                // IsPasswordHashed chooses between passing the password as a hash or as raw text;
                // null counts as raw.
                if (container.SmsMessage.IsPasswordHashed.GetValueOrDefault())
                    client.SetPasswordHash(SecureStringEx.ConvertToUnsecureString(container.Password));
                else
                    client.SetPasswordRAW(SecureStringEx.ConvertToUnsecureString(container.Password));
            }
            else
            {
                client = new SMSApi.Api.Client(ConfigurationMail.SmsUserName);
                if (ConfigurationMail.IsSmsPasswordHashed)
                    client.SetPasswordHash(ConfigurationMail.SmsPassword);
                else
                    client.SetPasswordRAW(ConfigurationMail.SmsPassword);
            }

            return container;
        }

        /// <summary>
        /// Process SMS message in queue
        /// </summary>
        /// <returns></returns>
        public Status ProcessMessageInQueue(MessageQueueContainer mc)
        {            
            // A recipient that fails validation is not sent; result stays false for the returned
            // status.
            bool result = true;
            foreach (string number in mc.Message.Recipients)
            {
                string recipient = number;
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

                var smsMessage = mc.Message as SmsMessage;
                bool valid = true;
                // The body length is checked again for every recipient, so an over-long body adds
                // one history note per recipient.
                if (Obrovio.Common.Communication.Messaging.SmsMessage.IsMaxLengthExceeded(smsMessage.MailBody))
                {
                    EMailsManager.AddHistory(mc.Message, MessageStatus.Sending, C_MaxLengthExceeded, false);
                    result = valid = false;
                }

                // The number checked is the one actually sent to, which in maintenance mode is the
                // replacement number.
                if (Obrovio.Common.Communication.Messaging.SmsMessage.IsRecipientNumberIncorrect(recipient))
                {
                    EMailsManager.AddHistory(mc.Message, MessageStatus.Sending, C_RecipientNumberIncorrect, false);
                    result = valid = false;
                }

                if (valid)
                    SendSms(mc.Message, recipient, smsMessage);
            }
            return new Status(result);
        }

        public MessageType MessageType => MessageType.SMS;

        public EMailsManager EMailsManager { get; set; }

        public string GetAbandonMessage(Message msg)
        {
            if (msg is SmsMessage)
            {
                // An empty recipient list also matches here, since List.TrueForAll returns true
                // when there are no elements.
                if (msg.Recipients.TrueForAll(Obrovio.Common.Communication.Messaging.SmsMessage.IsRecipientNumberIncorrect))                
                {
                    return "abandoned due to no recipients having valid phone number";
                }

                if (Obrovio.Common.Communication.Messaging.SmsMessage.IsMaxLengthExceeded(msg.MailBody))
                {
                    return "abandoned due to maximum message length exceeded";
                }
            }

            return string.Empty;
        }

        private void SendSms(Message msg, string recipient, SmsMessage smsMessage)
        {
            SMSApi.Api.SMSFactory smsFactory = new SMSApi.Api.SMSFactory(client);
            // The IDx joins the source GUID and the message's MailId as digit strings separated by
            // a dot, so each sent SMS carries both identifiers.
            SMSApi.Api.Action.SMSSend s = smsFactory.ActionSend(null, null)
                .SetText(msg.MailBody)
                .SetTo(recipient)
                .SetIDx(GuidEx.ToStringDigits(this.SourceId) + "." + GuidEx.ToStringDigits(smsMessage.MailId));
            // With custom settings the message's own Sender is used, otherwise the configured
            // SmsSender; in either case a blank value leaves the sender unset rather than falling
            // back to the other.
            if (smsMessage.HasCustomPassword)
            {
                if(!string.IsNullOrWhiteSpace(smsMessage.Sender))
                    s.SetSender(smsMessage.Sender);                
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(ConfigurationMail.SmsSender))
                    s.SetSender(ConfigurationMail.SmsSender);
            }

            SMSApi.Api.Response.Status m = s.Execute();
            // Only the first status entry is recorded; a null or empty response is logged as "No
            // status received.".
            if (m != null && m.List?.Count > 0)
            {
                var status = m.List[0];
                EMailsManager.AddHistory(msg, MessageStatus.Sending, "Msg sent. Id: " + status.ID + ", status: " + status.Status + ", error: '" + status.Error + "'.", false);
            }
            else
            {
                EMailsManager.AddHistory(msg, MessageStatus.Sending, "No status received.", false);
            }
        }
    }
}
