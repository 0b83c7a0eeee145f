/*
 * Holds a user, a list of claims and an access token as settable properties, grouping them into
 * one argument object.
 */
using System.Collections.Generic;
using System.Security.Claims;
using Obrovio.Common.Security.OAuth;

namespace Obrovio.Common.Security
{
    public class ClaimsAddingEventArgs
    {

        public MembershipUser User { get; set; }
        public List<Claim> AddedClaims { get; set; }
        public OAuthToken AccessToken { get; set; }

    }
}
