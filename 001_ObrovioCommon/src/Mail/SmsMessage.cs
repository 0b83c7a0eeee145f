/*
 * SMS message for the SMSApi provider that stores plain-text and secure copies of the password and
 * tracks whether its credentials differ from the configured account. Each of the four setters
 * (UserName, Password, Sender, IsPasswordHashed) recomputes hasCustomPassword from all four
 * current values. The flag therefore comes out the same whatever order they are set in.
 */
using System.Security;

namespace Obrovio.Common.Mail
{
    /// <summary>
    /// Obrovio API sms message structure
    /// </summary>
    public class SmsMessage : Message
    {
        private string sender;
        protected bool? isPasswordHashed;


        /// <summary>
        /// Needs a current user in ApplicationContext, whose ClientIp becomes the message's client
        /// IP; emailId is null and url is empty.
        /// </summary>
        public SmsMessage()
            : this(null, string.Empty, Obrovio.Common.ApplicationContext.Current.CurrentUser.ClientIp)
        {
        }

        public SmsMessage(int? emailId, string url, string clientIp)
            : base(emailId, url, clientIp)
        {
            this.mailBody = string.Empty;
            this.subject = string.Empty;
        }

        /// <summary>
        /// User login
        /// </summary>
        public override string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                // A value counts as custom only when it is non-null and differs from
                // configuration. Example: a UserName equal to the configured one, with Password,
                // Sender and IsPasswordHashed left null, gives false; setting Sender to a
                // different value then gives true.
                hasCustomPassword = 
                    (this.UserName != null && this.UserName != ConfigurationMail.SmsUserName) ||
                    (this.Password != null && this.Password != ConfigurationMail.SmsPassword) ||
                    (this.Sender != null && this.Sender != ConfigurationMail.SmsSender) ||
                    (this.isPasswordHashed.HasValue && this.IsPasswordHashed != ConfigurationMail.IsSmsPasswordHashed);
            }
        }

        /// <summary>
        /// User password
        /// </summary>
        public override string Password
        {
            get { return plainTextPassword; }
            set
            {
                // Null replaces the secure copy with an empty SecureString; any other value, empty
                // included, is converted to a new one, while the getter returns the plain text.
                plainTextPassword = value;
                if (plainTextPassword != null)
                    this.password = StringEx.ConvertToSecureString(value, false);
                else
                    password = new SecureString();

                hasCustomPassword =
                    (this.Password != null && this.Password != ConfigurationMail.SmsPassword) ||
                    (this.UserName != null && this.UserName != ConfigurationMail.SmsUserName) ||
                    (this.Sender != null && this.Sender != ConfigurationMail.SmsSender) ||
                    (this.isPasswordHashed.HasValue && this.IsPasswordHashed != ConfigurationMail.IsSmsPasswordHashed);
            }
        }

        /// <summary>
        /// Sets message sender
        /// </summary>
        public string Sender
        {
            get { return sender; }
            set
            {
                sender = value;
                hasCustomPassword =
                    (this.Sender != null && this.Sender != ConfigurationMail.SmsSender) ||
                    (this.UserName != null && this.UserName != ConfigurationMail.SmsUserName) ||
                    (this.Password != null && this.Password != ConfigurationMail.SmsPassword) ||
                    (this.isPasswordHashed.HasValue && this.IsPasswordHashed != ConfigurationMail.IsSmsPasswordHashed);
            }
        }

        public bool? IsPasswordHashed
        {
            get { return isPasswordHashed; }
            set
            {
                // Only a non-null value that differs from ConfigurationMail.IsSmsPasswordHashed
                // counts as custom; null means the configured setting is used.
                isPasswordHashed = value;
                hasCustomPassword =
                    (this.IsPasswordHashed.HasValue && this.IsPasswordHashed != ConfigurationMail.IsSmsPasswordHashed) ||
                    (this.UserName != null && this.UserName != ConfigurationMail.SmsUserName) ||
                    (this.Password != null && this.Password != ConfigurationMail.SmsPassword) ||
                    (this.Sender != null && this.Sender != ConfigurationMail.SmsSender);
            }
        }

        public override MessageType MessageType
        {
            get { return MessageType.SMS; }
        }
    }
}
