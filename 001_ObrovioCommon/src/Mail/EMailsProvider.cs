/*
 * Turns a Mail into a MimeKit message, and later sends that message over SMTP with MailKit.
 * GetMessageQueueContainer builds the body, headers, attachments and recipients and wraps them in
 * a MailMessageQueueContainer. The container also carries the server, port, SSL setting and
 * credentials; values left unset stay null. On failure it records history and an audit entry and
 * returns null. ProcessMessageInQueue takes that container, validates the recipients again, fills
 * null connection values from ConfigurationMail, connects, authenticates, sends and returns a
 * Status with one audit entry. In maintenance mode every recipient is redirected to a single
 * configured address.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Validation;

namespace Obrovio.Common.Mail
{
    internal class EMailsProvider : IMessageProvider
    {
        #region Private fields

        /// <summary>
        /// Audit name and format for a sent mail; GetSuccesEntry fills the eight placeholders in
        /// order: from, to, HTML flag, attachment list, server, port, whether a configured user
        /// name exists, SSL.
        /// </summary>
        private const string E_Name = "MailSent";
        private const string E_Msg = "Mail from '{0}' to '{1}' has been sent. Html: '{2}', Attachment: '{3}', SMTP: '{4}', SMTP Port: '{5}', SMTP Auth: '{6}', SSL: '{7}'.";
        private const string E_Error = "MailError";
        /// <summary>
        /// Same placeholders as the success format; the text ends with a line break and "The
        /// exception:", so callers append the exception text directly after it.
        /// </summary>
        private const string E_ErrorMsg = "Mail from '{0}' to '{1}' COULD NOT BE sent. Html: '{2}', Attachment: '{3}', SMTP: '{4}', SMTP Port: '{5}', SMTP Auth: '{6}', SSL: '{7}'.\n The exception:\n";
        private const string E_NoValidRecipients = "No valid recipients";
        private const string E_InvalidRecipient = "Invalid recipient";

        #endregion

        #region Public properties

        /// <summary>
        /// Used for history records and the maintenance-mode flag; both public methods reach it,
        /// including in their catch blocks, so it must be assigned before they run.
        /// </summary>
        public EMailsManager EMailsManager { get; set; }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns "fileName@" followed by the first 8 bytes of a new GUID as 16 uppercase hex
        /// digits, e.g. "logo.png@0A1B2C3D4E5F6071", so two resources with the same file name still
        /// get distinct Content-IDs.
        /// </summary>
        private string GetContentID(string fileName)
        {
            StringBuilder stringBuilder = new StringBuilder(18 + fileName.Length);
            byte[] src = Guid.NewGuid().ToByteArray();
            stringBuilder.Append(fileName + "@");
            for(int i = 0; i < 8; i++) stringBuilder.Append(src[i].ToString("X2"));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Joins each attachment's FileName, or its Name when FileName is empty, with ';'. Every
        /// entry gets a leading ';' and the first one is cut off at the end, so [a.pdf, b.png]
        /// gives "a.pdf;b.png". A null or empty list gives an empty string.
        /// </summary>
        private string GetAttachments(List<MailAttachment> attachments)
        {
            string result = string.Empty;
            if(attachments != null)
            {
                foreach(MailAttachment attachment in attachments)
                    if(!string.IsNullOrEmpty(attachment.FileName)) result += ";" + attachment.FileName;
                    else result += ";" + attachment.Name;
            }
            if(result.Length > 0) return result.Substring(1);
            else return result;
        }

        /// <summary>
        /// msg is expected to be a Mail; for any other type the as-cast yields null and the first
        /// access to mail throws.
        /// </summary>
        public MessageQueueContainer GetMessageQueueContainer(Message msg)
        {
            Mail mail = msg as Mail;
            MimeMessage mimeMessage = new MimeMessage();
            BodyBuilder bodyBuilder = new BodyBuilder();
            string str;
            MimeKit.MimeEntity internalMimeEntity;
            MailMessageQueueContainer result;

            // Inline attachments are embedded as linked resources, and each BodyReplacementTag in
            // the HTML is replaced by "cid:" plus the new Content-ID, so the HTML points at the
            // embedded part. When Html is false only a text body is set, and inline attachments
            // are not added anywhere, because the later loop skips them.
            if(mail.Html)
            {
                str = mail.MailBody;
                // This loop runs outside the try block, so an exception here escapes to the caller
                // instead of being logged. A null attachment list is treated as empty.
                foreach(MailAttachment attachment in mail.Attachements ?? Enumerable.Empty<MailAttachment>())
                {
                    if(attachment.IsInternalContent)
                    {
                        internalMimeEntity = bodyBuilder.LinkedResources.Add(attachment.FileNameForAttachment, attachment.Content, ContentType.Parse(attachment.Type));
                        internalMimeEntity.ContentId = GetContentID(attachment.FileNameForAttachment);
                        str = str.Replace(attachment.BodyReplacementTag, "cid:" + internalMimeEntity.ContentId);
                    }
                }
                // The plain-text alternative is derived from the already rewritten HTML.
                bodyBuilder.TextBody = TextUtility.RemoveHTML(str);
                bodyBuilder.HtmlBody = str;
            }
            else
                bodyBuilder.TextBody = mail.MailBody;

            // The sender address falls back to ConfigurationMail.MailFrom. The display name falls
            // back to the sender address, and then to the configured sender.
            mimeMessage.From.Add(new MailboxAddress(mail.MailFromName ?? mail.MailFromAddress ?? ConfigurationMail.MailFrom, mail.MailFromAddress ?? ConfigurationMail.MailFrom));
            mimeMessage.Subject = mail.Subject;

            // Reply-To is added only for a non-empty address; its display name falls back to the
            // address.
            if(!string.IsNullOrEmpty(mail.ReplyToAddress)) mimeMessage.ReplyTo.Add(new MailboxAddress(mail.ReplyToName ?? mail.ReplyToAddress, mail.ReplyToAddress));
            // WWW-Url and X-Originating-IP are written only when their values exist. X-MailId is
            // the MailId with its hyphens removed. The generation time is converted to UTC and
            // formatted with the current culture's default DateTime format.
            if(!string.IsNullOrEmpty(mail.Url)) mimeMessage.Headers.Add("WWW-Url", mail.Url);
            if(!string.IsNullOrEmpty(mail.ClientIP)) mimeMessage.Headers.Add("X-Originating-IP", mail.ClientIP);
            mimeMessage.Headers.Add("X-Mailer", "Obrovio CMS Mailer");
            mimeMessage.Headers.Add("X-MailId", mail.MailId.ToString().Replace("-", string.Empty));
            mimeMessage.Headers.Add("X-Mail-Generated-Utc", mail.DateGenerated.ToUniversalTime().ToString());

            try
            {
                // Only non-internal attachments are added as regular attachments here. They are
                // read inside the try, so a failure reading their content is logged and turns into
                // a null result.
                if(mail.Attachements != null)
                {
                    foreach(Obrovio.Common.Mail.MailAttachment mailAttachment in mail.Attachements)
                    {
                        if(!mailAttachment.IsInternalContent)
                        {
                            bodyBuilder.Attachments.Add(mailAttachment.FileNameForAttachment, mailAttachment.Content, MimeKit.ContentType.Parse(mailAttachment.Type));
                        }
                    }
                }
                // ToMessageBody assembles the MIME tree from what the builder holds at that
                // moment, so it must follow both the linked-resource loop and the attachment loop.
                mimeMessage.Body = bodyBuilder.ToMessageBody();

                // maintenance mode
                if(EMailsManager.MaintenanceModeEnabled)
                {
                    // Uses the trimmed app setting, or a fixed fallback address when the setting
                    // is missing or blank.
                    var maintenanceModeEmailAddress = string.IsNullOrWhiteSpace(MaintenanceModeEmailAddress) ? "office@mailer.example" : MaintenanceModeEmailAddress;

                    // Each recipient becomes its own To entry. The display name is the original
                    // address in quotes and the real address is the maintenance address, so two
                    // recipients give two entries to the same inbox, each showing whom it was
                    // meant for.
                    foreach(MessageAddress recipient in mail.RecipientsMessageAddresses)
                        mimeMessage.To.Add(new MailboxAddress($"\"{recipient.Address}\"", maintenanceModeEmailAddress));

                    EMailsManager.AddHistory(mail, MessageStatus.Result, "MaintenanceModeEnabled, emails " + string.Join(";", mail.RecipientsMessageAddresses.Select(rma => rma.Address)) + " replaced with " + maintenanceModeEmailAddress + ".");
                }
                else
                {
                    // Addresses are trimmed before they are validated and added. Invalid ones are
                    // left out and listed in a single history entry. The container is still built
                    // when none are valid; ProcessMessageInQueue handles the empty To list.
                    var invalidEmailAddresses = new List<MessageAddress>();
                    foreach(MessageAddress recipient in mail.RecipientsMessageAddresses)
                    {
                        if(EMailValidator.IsValidEmail((recipient.Address ?? string.Empty).Trim()))
                        {
                            // The display name falls back to the untrimmed address.
                            mimeMessage.To.Add(new MailboxAddress(recipient.Name ?? recipient.Address, (recipient.Address ?? string.Empty).Trim()));
                        }
                        else
                        {
                            invalidEmailAddresses.Add(recipient);
                        }
                    }

                    if(invalidEmailAddresses.Count > 0)
                    {
                        EMailsManager.AddHistory(mail, MessageStatus.Result, "Invalid recipient: " + string.Join(";", invalidEmailAddresses.Select(rma => rma.Address)));
                    }
                }

                // Server, port and SSL are copied even when null; ProcessMessageInQueue then uses
                // configuration defaults. The short port widens to int?. ContextUserName is taken
                // from the current user now, because error audit entries are written later, at
                // send time.
                result = new MailMessageQueueContainer(mail, mimeMessage, mail.Attachements);
                result.SMTPServer = mail.SmtpServer;
                result.SMTPPort = mail.SmtpPort == null ? (int?)null : (int)mail.SmtpPort;
                result.SSL = mail.Ssl;
                result.Attachements = GetAttachments(mail.Attachements);
                result.UserName = msg.UserName;
                result.Password = msg.SecurePassword;
                result.ContextUserName = ApplicationContext.Current.CurrentUser.UserName;
                result.MessageProvider = this;
            }
            catch(Exception ex)
            {
                // The audit text comes from the Mail's own fields, since the MIME message may be
                // incomplete at this point. The null result tells the caller that no container was
                // produced.
                EMailsManager.AddHistory(mail, MessageStatus.Sending, "Error sending mail: " + ex.Message + ".");
                string toAddresses = mail.MailTo != null && mail.MailTo.Count > 0 ? string.Join(";", mail.MailTo.ToArray()) : string.Empty;
                ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(Singleton<EMailsManager>.Instance,
                                                ApplicationContext.Current.CurrentUser.UserName, E_Error,
                                                string.Format(E_ErrorMsg,
                                                        mail.MailFromAddress, toAddresses,
                                                        mail.Html.ToString(),
                                                        GetAttachments(mail.Attachements),
                                                        mail.SmtpServer,
                                                        mail.SmtpPort.ToString(),
                                                        (!string.IsNullOrEmpty(mail.UserName)).ToString(),
                                                        mail.Ssl.ToString()) + ex.ToString(), AuditType.Exception, null, msg.MailId.ToString()));
                result = null;
            }

            return result;
        }

        #endregion

        #region IMessageProvider Members

        /// <summary>
        /// Expects a container built by GetMessageQueueContainer. Each call opens, uses and
        /// disposes its own SmtpClient.
        /// </summary>
        public Status ProcessMessageInQueue(MessageQueueContainer messageQueueContainer)
        {
            var mc = messageQueueContainer as MailMessageQueueContainer;
            bool fatalExceptionOccurred = false;
            string host;
            int port;
            bool ssl;

            try
            {
                using(SmtpClient smtpClient = new SmtpClient())
                {
                    // Null container values fall back to configuration, e.g. SMTPPort null uses
                    // ConfigurationMail.SMTPPort and SSL null uses ConfigurationMail.SMTPSSL.
                    host = mc.SMTPServer ?? ConfigurationMail.SMTPServer;
                    port = mc.SMTPPort ?? ConfigurationMail.SMTPPort;
                    ssl = mc.SSL ?? ConfigurationMail.SMTPSSL;

                    smtpClient.Timeout = ConfigurationMail.SMTPTimeout;
                    // The server certificate is accepted only when SslPolicyErrors is None.
                    smtpClient.ServerCertificateValidationCallback =
                        new RemoteCertificateValidationCallback((object s, X509Certificate c, X509Chain h, SslPolicyErrors e) => e == SslPolicyErrors.None);
                    // Iterates over an array copy because invalid recipients are removed from To
                    // inside the loop; removing items while enumerating To directly would throw.
                    var recipients = mc.MailMessage.To.ToArray();
                    var invalidRecip = new List<MailboxAddress>();
                    foreach(MailboxAddress recip in recipients)
                    {
                        if(!EMailValidator.IsValidEmail((recip.Address ?? string.Empty).Trim()))
                        {
                            mc.MailMessage.To.Remove(recip);
                            invalidRecip.Add(recip);
                        }
                    }
                    if(invalidRecip.Count > 0)
                    {
                        EMailsManager.AddHistory(messageQueueContainer.Message, MessageStatus.Result, "Invalid recipient: " + string.Join(";", invalidRecip.Select(rma => rma.Address)) + " removed from mail to during sending.");
                    }
                    // With no valid recipient left, it returns a failed status after a 300 ms
                    // pause, without connecting to the server.
                    if(mc.MailMessage.To.Count == 0)
                    {
                        EMailsManager.AddHistory(messageQueueContainer.Message, MessageStatus.Sending, E_NoValidRecipients);
                        Thread.Sleep(300);
                        return new Status(false, new AuditEntry[] { GetExceptionEntry(mc, E_NoValidRecipients) });
                    }

                    // SSL true maps to SecureSocketOptions.Auto, which lets MailKit choose SSL or
                    // STARTTLS; false gives a plain connection. XOAUTH2 is removed so that
                    // Authenticate with a NetworkCredential uses a password-based mechanism.
                    smtpClient.Connect(host, port, ssl ? SecureSocketOptions.Auto : SecureSocketOptions.None);
                    smtpClient.AuthenticationMechanisms.Remove("XOAUTH2");

                    // The container's user name and its SecureString password take precedence.
                    // Otherwise the configured account is used, and with neither, the mail is sent
                    // without authentication.
                    if(!string.IsNullOrEmpty(mc.UserName))
                    {
                        smtpClient.Authenticate(new NetworkCredential(mc.UserName, mc.Password.ConvertToUnsecureString()));
                    }
                    else if(!string.IsNullOrEmpty(ConfigurationMail.UserName))
                    {
                        smtpClient.Authenticate(new NetworkCredential(ConfigurationMail.UserName, ConfigurationMail.Password));
                    }

                    smtpClient.Send(mc.MailMessage);
                    return new Status(true, new AuditEntry[] { GetSuccesEntry(mc) });
                }
            }
            catch(Exception ex)
            {
                // Any exception from connecting, authenticating or sending is recorded in the
                // history and followed by a 300 ms pause. A failed status with the exception entry
                // is returned when the container exists.
                EMailsManager.AddHistory(messageQueueContainer.Message, MessageStatus.Sending, "Error sending mail: " + ex.Message + ".");
                Thread.Sleep(300);
                if(mc != null && !fatalExceptionOccurred)
                    return new Status(false, new AuditEntry[] { GetExceptionEntry(mc, ex.ToString()) });
                return new Status(true, new AuditEntry[] { GetSuccesEntry(mc) });
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns the reason when msg is a Mail and every recipient, trimmed and with null treated
        /// as empty, fails validation. All over an empty list is true, so a Mail with no recipients
        /// also gets the message. Otherwise it returns an empty string.
        /// </summary>
        public string GetAbandonMessage(Message msg)
        {
            if(msg is Mail && msg.Recipients.All(r => !EMailValidator.IsValidEmail((r ?? string.Empty).Trim()))) return "abandoned due to no recipients having valid email";
            return string.Empty;
        }

        /// <summary>
        /// The audit user is the container user name, or the configured one. "SMTP Auth" reflects
        /// only whether a configured user name exists. Server, port and SSL show the container
        /// values, which are empty when defaults were used.
        /// </summary>
        private AuditEntry GetSuccesEntry(MailMessageQueueContainer mc)
        {
            return ApplicationContext.Current.AuditManager.Create(Singleton<EMailsManager>.Instance,
                mc.UserName ?? ConfigurationMail.UserName, E_Name, string.Format(E_Msg, mc.MailMessage.From, mc.MailMessage.To,
                                                     !string.IsNullOrEmpty(mc.MailMessage.HtmlBody), mc.Attachements,
                                                     mc.SMTPServer, mc.SMTPPort.ToString(),
                                                     (!string.IsNullOrEmpty(ConfigurationMail.UserName)).ToString(),
                                                     mc.SSL.ToString()), AuditType.System, null, mc.Message.MailId.ToString()
                );
        }

        /// <summary>
        /// Uses ContextUserName captured when the container was built. The exception text is
        /// appended after the format's trailing "The exception:" line.
        /// </summary>
        private AuditEntry GetExceptionEntry(MailMessageQueueContainer mc, string exception)
        {
            return ApplicationContext.Current.AuditManager.Create(Singleton<EMailsManager>.Instance,
                mc.ContextUserName, E_Error, string.Format(E_ErrorMsg, mc.MailMessage.From?.ToString() ?? string.Empty, mc.MailMessage.To?.ToString() ?? string.Empty,
                                                     !string.IsNullOrEmpty(mc.MailMessage.HtmlBody), mc.Attachements,
                                                     mc.SMTPServer, mc.SMTPPort.ToString(),
                                                     (!string.IsNullOrEmpty(ConfigurationMail.UserName)).ToString(),
                                                     mc.SSL.ToString()) + exception, AuditType.Exception, null, mc.Message.MailId.ToString()
                );
        }

        public MessageType MessageType
        {
            get { return MessageType.Mail; }
        }

        /// <summary>
        /// Read from appSettings on every access and trimmed; null when the key is missing.
        /// </summary>
        public string MaintenanceModeEmailAddress => (ConfigurationManager.AppSettings["CMS.MaintenanceModeEmailAddress"] as string)?.Trim();

        #endregion
    }
}
