/*
 * Carries a user's profile as read from an external authority: ids, username, contact data, role
 * names and free-form string attributes.
 */
using System.Collections.Generic;

namespace Obrovio.Common.Security.UsersAccountsAuthorities
{
    public class ExternalUserInfo
    {
        public string UserId { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        public string[] RoleNames { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
    }
}
