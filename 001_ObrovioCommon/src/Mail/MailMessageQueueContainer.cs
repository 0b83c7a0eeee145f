using System.Collections.Generic;
using MimeKit;

namespace Obrovio.Common.Mail
{
	/// <summary>
	/// Pairs a mail with its built MimeMessage and the send settings for queue processing.
	/// </summary>
	public class MailMessageQueueContainer : MessageQueueContainer
	{
		#region Private fields
		
		private Mail message;
		
		#endregion
		
		#region Constructors

		public MailMessageQueueContainer(Mail message, MimeMessage MailMessage, List<MailAttachment> attachements)
			: base(MessageType.Mail)
		{
			this.MailMessage = MailMessage;
			MailAttachments = attachements;
			this.message = message;
		}
		
		#endregion
		
		#region Public properties
		
		public override Message Message
		{
			get { return message; }
		}
		
		/// <summary>
		/// Gets or sets SMTP server used to send the mail. Default: null.
		/// </summary>
		public string SMTPServer { get; set; }
		/// <summary>
		/// Gets or sets port on SMTP server used to send mail. Default: null.
		/// </summary>
		public int? SMTPPort { get; set; }
		
		public MimeMessage MailMessage { get; private set; }
		public string Attachements { get; set; }
		
		/// <summary>
		/// Gets or sets value indicating whether SMTP connection is secured by SSL. Default: null.
		/// </summary>
		public bool? SSL { get; set; }
		
		/// <summary>
		/// Gets or sets value indicating whether server and port should be changed.
		/// </summary>
		public bool HasCustomServer { get; set; }
		
		/// <summary>
		/// Gets all mail attachments.
		/// </summary>
		public List<MailAttachment> MailAttachments { get; private set; }
		#endregion

		#region IQueueProccessingViaThreads Members

		/// <summary>
		/// Disposes every attachment, which may delete files marked DeleteFileOnSend. The container
		/// must not be used after this call.
		/// </summary>
		public override void Dispose()
        {
            IsDisposed = true;
            if (MailAttachments != null)
            {
                foreach (var ma in MailAttachments) if (ma != null) ma.Dispose();
                MailAttachments.Clear();
            }
            if (MailMessage != null)
            {
                MailMessage.Dispose();
                MailMessage = null;
            }
        }
        #endregion
    }
}
