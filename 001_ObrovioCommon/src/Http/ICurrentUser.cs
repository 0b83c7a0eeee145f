/*
 * Gives access to the current user as a claims principal.
 */
using System.Security.Claims;

namespace Obrovio.Common.Http
{
    public interface ICurrentUser
    {
        ClaimsPrincipal CurrentUser { get; }
    }
}
