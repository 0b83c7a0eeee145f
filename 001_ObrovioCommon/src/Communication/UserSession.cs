using System;
using Obrovio.Common.Security;

namespace Obrovio.Common.Communication
{
    /// <summary>
    /// Describes a logged in user session.
    /// </summary>
    public class UserSession
    {
        /// <summary>
        /// Unique identifier for the current user session.
        /// </summary>
        public Guid EntryId { get; set; }
        /// <summary>
        /// Source server that handled the session.
        /// </summary>
        public byte ServerId { get; set; }
        /// <summary>
        /// Start date and time of the session.
        /// </summary>
        public DateTime DateStarted { get; set; }
        /// <summary>
        /// Last date and time this session made any calls to the server.
        /// </summary>
        public DateTime DateLastActivity { get; set; }
        /// <summary>
        /// The identifier of the logged in user.
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// The login name of the logged in user.
        /// </summary>
        public string Login { get; set; }
        /// <summary>
        /// Remote IP address that made the calls in this session.
        /// </summary>
        public string ClientIP { get; set; }
        /// <summary>
        /// The ASP or NetCore session identifier linking this audit trail to one user session.
        /// </summary>
        public string SessionId { get; set; }
        /// <summary>
        /// Public key certificate of the remote client.
        /// </summary>
        public ClientCertificate ClientCertificate { get; set; }
        /// <summary>
        /// Public key certificate of the remote client presentated as an html string for diagnostic purposes.
        /// </summary>
        public string ClientCertificateString
        {
            get
            {
                // A certificate that exists but is not present renders as empty, the same as no
                // certificate.
                if (ClientCertificate != null && ClientCertificate.IsPresent)
                {
                    // Line breaks become HTML breaks so the certificate text can be shown in a
                    // page.
                    return ClientCertificate.ToString().Replace("\n", "<br />");
                }
                else
                    return string.Empty;
            }
        }
        /// <summary>
        /// Public key certificate of the remote client presentated as an html with label USC serial number for diagnostic purposes.
        /// </summary>
        public string USC_SerialNumber
        {
            // Same value as ClientCertificateString under another label.
            get { return ClientCertificateString; }
        }

        /// <summary>
        /// Returns the name of the source server that handled this session. Defaults to an empty string otherwise.
        /// </summary>
        public string ServerName
        {
            get
            {
                // Resolved on every read through the shared application context, so this needs an
                // initialised context even for display.
                return ApplicationContext.Current.AuditManager.GetServerNameById(ServerId);
            }
        }
    }
}
