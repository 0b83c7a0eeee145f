/*
 * Returns the current user's name from the thread principal, falling back to the principal from
 * HttpContextProvider and then to the empty string. The other members return fixed values (0,
 * empty strings, -1), and all are virtual so subclasses can supply real ones.
 */
using System.Threading;
using Obrovio.Common.Http;

namespace Obrovio.Common.Application
{
    public class ApplicationUser : IApplicationUser
    {
        public virtual string UserName
        {
            get
            {
                // The thread principal wins whenever it has an identity, even one whose Name is
                // null, so the HTTP principal is consulted only when there is no thread identity.
                if(Thread.CurrentPrincipal != null
                    && Thread.CurrentPrincipal.Identity != null)
                    return Thread.CurrentPrincipal.Identity.Name;
                else if(HttpContextProvider.CurrentUser != null
                    && HttpContextProvider.CurrentUser.Identity != null)
                    return HttpContextProvider.CurrentUser.Identity.Name;
                return string.Empty;
            }
        }

        public virtual int UserId
        {
            get { return 0; }
        }

        public virtual string ClientIp
        {
            get { return string.Empty; }
        }

        public virtual string RequestUrl
        {
            get { return string.Empty; }
        }

        public virtual int ClientIpv4
        {
            get { return -1; }
        }
    }
}
