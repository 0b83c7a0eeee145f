/*
 * Carries the user, client certificate, session id and client IP for a membership event; the
 * setters are private, so the constructor fixes every value.
 */
namespace Obrovio.Common.Security
{
    public class MembershipUserEventArgs
    {
        public MembershipUser User { get; private set; }
        public ClientCertificate ClientCertificate { get; private set; }
        public string SessionID { get; private set; }
        public string ClientIP { get; private set; }

        public MembershipUserEventArgs(MembershipUser user, ClientCertificate ClientCertificate, string sessionId, string clientIp)
        {
            this.User = user;
            this.ClientCertificate = ClientCertificate;
            this.SessionID = sessionId;
            this.ClientIP = clientIp;
        }
    }
}
