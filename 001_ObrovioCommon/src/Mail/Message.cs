/*
 * Abstract base for outgoing mail and SMS messages. It holds the body, subject, recipients,
 * credentials and a status history, and subclasses supply the user name, password and message
 * type. Each instance gets a fresh MailId and a local-time generation date when it is built. Every
 * Add method replaces the recipient list rather than appending to it. The current status is
 * derived from the newest history entry rather than stored. The password is kept as a
 * SecureString, and GetPassword unwraps it only when a subclass has also recorded a plain-text
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace Obrovio.Common.Mail
{
    /// <summary>
    /// Obrovio API Message class
    /// </summary>
    public abstract class Message
    {
        #region Variables
        protected Guid mailId;
        protected Nullable<int> emailId;
        protected string clientIP;
        protected bool html;
        protected string url;
        protected string subject;
        protected string mailBody;
        protected string userName;
        /// <summary>
        /// Starts as an empty SecureString; the SmsMessage password setter replaces it, never with
        /// null.
        /// </summary>
        protected SecureString password;
        protected bool hasCustomPassword;
        protected List<MessageHistory> history;
        protected bool isSent;
        protected bool isAbandoned;
        protected Nullable<DateTime> sendAtDate;
        protected Nullable<DateTime> resumptionDate;
        protected DateTime dateGenerated;
        protected List<MessageAddress> recipients;
        private List<object> objects;
        /// <summary>
        /// Set only by subclasses; GetPassword treats a null or empty value as no password, even if
        /// the SecureString holds characters.
        /// </summary>
        protected string plainTextPassword;
        #endregion

        #region Properties

        /// <summary>
        /// User name used for SMTP authentication
        /// </summary>
        public abstract string UserName { get; set; }

        /// <summary>
        /// User password used for SMTP authentication
        /// </summary>
        public abstract string Password { get; set; }

        /// <summary>
        /// Message type
        /// </summary>
        public abstract MessageType MessageType { get; }


        public List<MessageHistory> History
        {
            get { return history; }
            set { history = value; }
        }

        /// <summary>
        /// Derived on each read: the history is sorted newest first and the first entry's status is
        /// returned. Entries with a null DateTime sort after dated ones, and an empty or null
        /// history yields the enum's default value. Example: entry A at 10:00 and entry B at 10:05
        /// give B's status.
        /// </summary>
        public MessageStatus Status
        {
            get
            {
                var history = History;
                var lastStatus = history?.OrderByDescending(h => h.DateTime).FirstOrDefault()?.Status;
                return lastStatus ?? default;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// emailId can only be set here, since EmailId has no setter.
        /// </summary>
        protected Message(Nullable<int> emailId, string url, string clientIp)
        {
            this.emailId = emailId;
            this.recipients = new List<MessageAddress>();
            this.objects = new List<object>();
            this.history = new List<MessageHistory>();
            this.url = url;
            this.clientIP = clientIp;
            this.mailId = Guid.NewGuid();
            this.dateGenerated = DateTime.Now;
            this.userName = string.Empty;
            this.password = new SecureString();
            this.hasCustomPassword = false;            
        }
        #endregion

        #region Public
        public DateTime DateGenerated
        {
            get { return dateGenerated; }
            set { dateGenerated = value; }
        }

        /// <summary>
        /// Email ID.
        /// </summary>
        public int? EmailId
        {
            get
            {
                return emailId;
            }
        }

        public Guid MailId
        {
            get { return mailId; }
            set { mailId = value; }
        }

        public SecureString SecurePassword
        {
            get { return password; }
        }

        public bool HasCustomPassword
        {
            get { return hasCustomPassword; }
            set { hasCustomPassword = value; }
        }
        /// <summary>
        /// Client IP
        /// </summary>
        public string ClientIP
        {
            get { return clientIP; }
            set { clientIP = value; }
        }

        /// <summary>
        /// Url
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Subject of message
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        /// <summary>
        /// Body of message
        /// </summary>
        public string MailBody
        {
            get { return mailBody; }
            set { mailBody = value; }
        }

        /// <summary>
        /// Sets format of message to HTML
        /// </summary>
        public bool Html
        {
            get { return html; }
            set { html = value; }
        }

        /// <summary>
        /// List of email recipients
        /// </summary>
        public List<string> Recipients
        {
            // Builds a new list on each read, so adding to the returned list does not change the
            // recipients; use the Add methods or RecipientsMessageAddresses instead.
            get { return recipients.Select(r => r.Address).ToList(); }
        }

        public List<MessageAddress> RecipientsMessageAddresses
        {
            // Returns the live list, so changes made through it do affect the message.
            get { return recipients; }
        }

        public bool IsAbandoned
        {
            get { return isAbandoned; }
            set { isAbandoned = value; }
        }

        public bool IsSent
        {
            get { return isSent; }
            set { isSent = value; }
        }

        public Nullable<DateTime> SendAtDate
        {
            get { return sendAtDate; }
            set { sendAtDate = value; }
        }

        public Nullable<DateTime> ResumptionDate
        {
            get { return resumptionDate; }
            set { resumptionDate = value; }
        }

        public List<object> Objects
        {
            get { return objects; }
        }
        #endregion

        /// <summary>
        /// Replaces every current recipient with the given addresses; a null sequence leaves the
        /// list untouched, while an empty one clears it. Each new entry gets a fresh AddressId.
        /// </summary>
        public void AddRecipients(IEnumerable<string> addresses)
        {
            if (addresses != null)
            {
                this.recipients.Clear();
                this.recipients.AddRange(addresses.Select(a => new MessageAddress { Address = a }));
            }
        }

        /// <summary>
        /// Copies each address into a new MessageAddress, keeping its AddressId and Name, so later
        /// edits to the caller's objects do not reach the message.
        /// </summary>
        public void AddRecipients(IEnumerable<MessageAddress> addresses)
        {
            if (addresses != null)
            {
                this.recipients.Clear();
                this.recipients.AddRange(addresses.Select(a => new MessageAddress { Address = a.Address, AddressId = a.AddressId, Name = a.Name }));
            }
        }

        /// <summary>
        /// Leaves exactly one recipient, because the list is cleared first; null or empty input is
        /// ignored and keeps the old recipients.
        /// </summary>
        public void AddRecipient(string address)
        {
            if (!string.IsNullOrEmpty(address))
            {
                this.recipients.Clear();
                this.recipients.Add(new MessageAddress { Address = address });
            }
        }
        /// <summary>
        /// Returns the unwrapped SecureString only when a plain-text copy also exists, and an empty
        /// string otherwise. For SmsMessage that means a Password that was never set, or was set to
        /// null or empty, yields an empty string.
        /// </summary>
        internal string GetPassword()
        {
            if (this.password != null && !string.IsNullOrEmpty(plainTextPassword))
            {                
               return SecureStringEx.ConvertToUnsecureString(this.password);               
            }
            return string.Empty;
        }
    }
}
