/*
 * Checks whether the signed-in user may change a given account, and fetches a user's data from a
 * named external authority, optionally copying it into a local account. GetExternalUserInfo throws
 * ArgumentException when the client, its permission, the authority or the authority's
 * implementation is missing.
 */
using System;
using System.Linq;
using Obrovio.CMS.Enums;
using Obrovio.CMS.WebApi.Model;
using Obrovio.Common;
using Obrovio.Common.Enums;
using Obrovio.Common.Security;
using Obrovio.Common.Security.UsersAccountsAuthorities;
using Obrovio.Common.WebApi.Model;

namespace Obrovio.CMS.WebApi
{
	public class UsersService
	{
		public static bool HasPermissionToChangeUser(string userName)
		{
			var currentUser = ApplicationContext.Current.MembershipProvider.GetUser();

			if (currentUser == null)
			{
				return false;
			}

			// A blank name counts as the signed-in user's own account and is allowed, in line with
			// the fallback in UserProfileService.GetUserName.
			if (string.IsNullOrWhiteSpace(userName))
			{
				return true;
			}

			if (ApplicationContext.Current.RoleProvider.IsUserInRole(currentUser.UserName, "Account and Security Manager"))
			{
				return true;
			}
			else
			{
				// Without the role, only the user's own name passes, in any letter case: "alice"
				// matches "Alice".
				return string.Equals(userName, currentUser.UserName, StringComparison.InvariantCultureIgnoreCase);
			}
		}

		public static ExternalUserInfo GetExternalUserInfo(string userName, string authorityName, bool copyUserData)
		{
			var client = ApplicationContext.Current.MembershipProvider.GetUsersExternalAuthenticationClient();

			if(client == null)
			{
				throw new ArgumentException("Client not found");
			}
			
			if(!client.EnableGetUserByUsername)
			{
				throw new ArgumentException("Client not authorized");
			}

			// Authority names are compared with ==, so the match is exact and case-sensitive.
			var authority = ApplicationContext.Current.MembershipProvider.GetUsersAccountAuthorities().FirstOrDefault(u => u.Name == authorityName);

			if (authority == null)
			{
				throw new ArgumentException("Authority not found", nameof(authorityName));
			}

			var implementation = UsersAccountsAuthentication.Instance.GetAuthorityImplementation(authority.UserAccountAuthorityId.Value);

			if(implementation == null)
			{
				throw new ArgumentException("Authority implementation not found", nameof(authorityName));
			}

			var userInfo = implementation.GetUserInfo(userName);

			// An unknown user returns null before any local account is created or changed.
			if(userInfo == null)
			{
				return null;
			}

			if(copyUserData)
			{
				var user = ApplicationContext.Current.MembershipProvider.GetUser(userName);
				if (user == null)
				{
					UserAccountsCopier.Instance.CreateUser(userName, "", implementation);
				}
				else
				{
					UserAccountsCopier.Instance.CopyUserDataFromExternalAuthority(implementation, userInfo, user);
				}
			}

			return userInfo;
		}
	}
}
