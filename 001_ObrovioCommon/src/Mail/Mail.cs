/*
 * Mail message for the queue: sender, reply-to, optional SMTP overrides, credentials and
 * attachments on top of the base Message. A new Mail is HTML, has empty body and subject, and
 * starts with the configured MailTo as a recipient. Setting the server, port or SSL marks it as
 * using a custom server. Setting the user name or password recomputes whether custom credentials
 * are in use.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Security;
using System.Text;
using Obrovio.Common.Validation;

namespace Obrovio.Common.Mail
{
    public class Mail : Message
    {
        #region Private fields

        private string mailFromAddress;
        private string mailFromName;

        private string smtpServer;
        private short? smtpPort;
        private bool? ssl;

        private string replyToName;
        private string replyToAddress;

        private bool hasCustomServer;

        private List<MailAttachment> attachements;

        #endregion

        #region Constructors

        /// <summary>
        /// Uses an empty URL and the current user's client IP.
        /// </summary>
        public Mail()
            : this(null, string.Empty, ApplicationContext.Current.CurrentUser.ClientIp)
        {
        }

        public Mail(int? emailId)
            : this(emailId, string.Empty, ApplicationContext.Current.CurrentUser.ClientIp)
        {
        }

        public Mail(int? emailId, string url, string clientIp)
            : base(emailId, url, clientIp)
        {
            mailBody = string.Empty;
            subject = string.Empty;

            // The configured default recipient is already present, so AddMailsTo appends to it
            // rather than replacing it.
            recipients.Add(new MessageAddress() { Address = ConfigurationMail.MailTo });
            html = true;
            attachements = new List<MailAttachment>();
            replyToAddress = string.Empty;
            hasCustomServer = false;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Exposes the base Recipients as address strings.
        /// </summary>
        public List<string> MailTo
        {
            get { return Recipients; }
        }

        public string MailFromName
        {
            get { return mailFromName; }
            set { mailFromName = value; }
        }

        public string MailFromAddress
        {
            get { return mailFromAddress; }
            set { mailFromAddress = value; }
        }

        [Obsolete("Use MailFromAddress instead")]
        public string MailFrom
        {
            get { return mailFromAddress; }
            set { mailFromAddress = value; }
        }

        public override string UserName
        {
            get
            {
                return userName;
            }

            set
            {
                userName = value;
                // True when a non-null user name differs from the configured one, or a non-null
                // password differs from the configured one. E.g. the configured user name with a
                // null password gives false; any other password gives true.
                hasCustomPassword = !(value == null || value == ConfigurationMail.UserName) || (Password != null && Password != ConfigurationMail.Password);
            }
        }

        public override string Password
        {
            get
            {
                return plainTextPassword;
            }
            set
            {
                plainTextPassword = value;
                // The plain text is kept for the getter; null stores an empty SecureString.
                if(value != null) password = value.ConvertToSecureString(false);
                else password = new SecureString();
                hasCustomPassword = !(value == null || value == ConfigurationMail.Password) || (UserName != null && UserName != ConfigurationMail.UserName);
            }
        }

        public string SmtpServer
        {
            get { return smtpServer; }
            // Any assignment, even null or the default value, sets hasCustomServer to true.
            set { smtpServer = value; hasCustomServer = true; }
        }

        public short? SmtpPort
        {
            get { return smtpPort; }
            set { smtpPort = value; hasCustomServer = true; }
        }

        public bool? Ssl
        {
            get { return ssl; }
            set { ssl = value; hasCustomServer = true; }
        }

        public bool HasCustomServer
        {
            get { return hasCustomServer; }
            // The setter stores the given value.
            set { hasCustomServer = value; }
        }

        public string ReplyToName
        {
            get { return replyToName; }
            set { replyToName = value; }
        }

        public string ReplyToAddress
        {
            get { return replyToAddress; }
            set { replyToAddress = value; }
        }

        [Obsolete("Use ReplyToAddress instead")]
        public string ReplyTo
        {
            get { return replyToAddress; }
            set { replyToAddress = value; }
        }

        public List<MailAttachment> Attachements
        {
            get { return attachements; }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// A null sequence is ignored; other attachments are appended to the existing list.
        /// </summary>
        public void AddAttachements(IEnumerable<MailAttachment> attachements)
        {
            if(attachements != null) this.attachements.AddRange(attachements);
        }

        public void AddMailsTo(IEnumerable<string> addresses)
        {
            AddRecipients(addresses);
        }

        public void AddMailsTo(string address)
        {
            AddRecipient(address);
        }
        #endregion

        public override MessageType MessageType
        {
            get { return MessageType.Mail; }
        }

        #region Encryption

        /// <summary>
        /// The AES key material depends on this mail's mailId, so decrypting needs the same mailId
        /// that was used when the value was encrypted.
        /// </summary>
        private SecureString Decode(string value)
        {
            return (AESEncryptor.Decrypt(value, mailId.ToString(), "salt-placeholder", "SHA1", 2, "IV-PLACEHOLDER16", 256, new UTF8Encoding()).ConvertToSecureString(false));
        }

        private string Encrypt(SecureString value)
        {
            return AESEncryptor.Encrypt(value.ConvertToUnsecureString(), mailId.ToString(), "salt-placeholder", "SHA1", 2, "IV-PLACEHOLDER16", 256, new UTF8Encoding());
        }
        #endregion
    }
}
