/*
 * Static holder for a pluggable current-user source; CurrentUser yields null until
 * CurrentUserProvider is assigned.
 */
using System.Web;
using System.Security.Claims;
namespace Obrovio.Common.Http
{
    /// <summary>
    /// Provides current user
    /// </summary>
    public static class HttpContextProvider
    {
        public static ICurrentUser CurrentUserProvider { get; set; }
        public static ClaimsPrincipal CurrentUser => CurrentUserProvider?.CurrentUser;
    }
}
