namespace Obrovio.Common.Mail
{
    /// <summary>
    /// ObroVio sms message structure
    /// </summary>
    public class ObrovioSmsMessage : Message
    {
        private string sender;


        public ObrovioSmsMessage()
            : this(null, string.Empty, Obrovio.Common.ApplicationContext.Current.CurrentUser.ClientIp)
        {
        }

        public ObrovioSmsMessage(int? emailId, string url, string clientIp)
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
                // Flags custom settings when the user name or sender differs from the configured
                // ObrovioSMS customer or sender; the password is not part of this check.
                hasCustomPassword = (this.UserName != null && this.UserName != ConfigurationMail.ObrovioSmsCustomer) || (this.Sender != null && this.Sender != ConfigurationMail.ObrovioSmsSender);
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
                hasCustomPassword = (this.Sender != null && this.Sender != ConfigurationMail.ObrovioSmsSender) || (this.UserName != null && this.UserName != ConfigurationMail.ObrovioSmsCustomer);
            }
        }

        public override string Password { get; set; }

        /// <summary>
        /// Message type
        /// </summary>
        public override MessageType MessageType
        {
            get { return MessageType.ObrovioSMS; }
        }
    }
}
