/*
 * Creates local membership users from accounts held by external authorities and keeps them in step
 * with the external data. GetUser returns a local user if one exists. Otherwise it asks each
 * configured authority in turn and creates the user locally from the first one that knows the
 * username. Sync copies mapped attributes and mapped roles, then mobile phone and email, and ends
 * by committing the user. If an authority returns no data, a warning is written to the audit log
 * under this class's IAuditable identity and the local user is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common.DAL;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Security.OAuth;

namespace Obrovio.Common.Security.UsersAccountsAuthorities
{
    public class UserAccountsCopier : Singleton<UserAccountsCopier>, IAuditable
    {
        /// <summary>
        /// Source name written into audit entries, such as the warning for missing external data.
        /// </summary>
        string IAuditable.AuditSourceName
        {
            get { return "UserAccountsCopier"; }
        }

        string IAuditable.ItemID_Name
        {
            get { return "Local User ID"; }
        }

        string IAuditable.ItemName_Description
        {
            get { return "Local User Name"; }
        }

        /// <summary>
        /// Resolves the authority implementation from its id, then fetches that user's external
        /// info.
        /// </summary>
        public MembershipUser CreateUser(string username, string password, int userAccountsAuthorityId)
        {
            var authorityImplementation = Singleton<UsersAccountsAuthentication>.Instance.GetAuthorityImplementation(userAccountsAuthorityId);
            return CreateUser(username, password, authorityImplementation);
        }

        public MembershipUser CreateUser(string username, string password, AuthorityBase authorityImplementation)
        {
            // This may be null, in which case the private overload returns null without creating
            // anything.
            var externalUserInfo = authorityImplementation.GetUserInfo(username);
            return CreateUser(username, password, authorityImplementation, externalUserInfo);
        }

        private MembershipUser CreateUser(string username, string password, AuthorityBase authorityImplementation, ExternalUserInfo externalUserInfo)
        {
            // A null info means the authority doesn't know the user or is unavailable: no user is
            // created, as in GetUser.
            if (externalUserInfo == null)
            {
                return null;
            }
            // The external user id, the username and the email fill the slots that the other
            // public overload fills with ExternalId, ExternalLogin and ExternalEmail. The fixed
            // question string and a generated answer are passed as they stand.
            var result = ApplicationContext.Current.MembershipProvider.CreateUser(
                username, password,
                externalUserInfo.Email,
                "Q",
                MembershipProvider.GeneratePassword(32),
                true,
                externalUserInfo.MobilePhone,
                externalUserInfo.UserId,
                username,
                externalUserInfo.Email,
                authorityImplementation.UserAccountAuthorityId,
                out ObrovioMembershipCreateStatus status
            );
            // Data is copied only after a successful create. Any other status returns whatever the
            // provider returned.
            if (status == ObrovioMembershipCreateStatus.Success)
            {
                // Reuses the info already fetched, so the authority is not called a second time.
                CopyUserDataFromExternalAuthority(authorityImplementation, externalUserInfo, result);
            }
            return result;
        }

        public MembershipUser CreateUser(MembershipUser externalUser, string authorityName)
        {
            // The name must match exactly, and the first matching definition is used. A definition
            // without an id makes the next line yield 0.
            var authorityDefinition = ApplicationContext.Current.MembershipProvider.GetUsersAccountAuthorities().FirstOrDefault(u => u.Name == authorityName);
            var userAccountsAuthorityId = authorityDefinition.UserAccountAuthorityId.GetValueOrDefault();
            // Unlike the other overloads, this one takes the password and external identifiers
            // from the external MembershipUser.
            var result = ApplicationContext.Current.MembershipProvider.CreateUser(
                externalUser.UserName,
                externalUser.GetPassword(),
                externalUser.Email,
                "Q",
                MembershipProvider.GeneratePassword(32),
                true,
                externalUser.MobilePhone,
                externalUser.ExternalId,
                externalUser.ExternalLogin,
                externalUser.ExternalEmail,
                userAccountsAuthorityId,
                out ObrovioMembershipCreateStatus status
            );
            if (status == ObrovioMembershipCreateStatus.Success)
            {
                var authorityImplementation = Singleton<UsersAccountsAuthentication>.Instance.GetAuthorityImplementation(userAccountsAuthorityId);
                // Copies from the external MembershipUser itself rather than fetching the profile
                // again.
                CopyUserDataFromExternalAuthority(authorityImplementation, externalUser, result);
            }
            return result;
        }

        public MembershipUser GetUser(string username)
        {
            var localUser = ApplicationContext.Current.MembershipProvider.GetUser(username);
            if (localUser != null)
            {
                return localUser;
            }

            // Authorities are asked in definition order, so when two know the same username the
            // first one wins.
            foreach (var usersAccountsAuthorityDefinition in Singleton<UsersAccountsAuthentication>.Instance.UsersAccountsAuthoritiesDefinitions)
            {
                var authorityImplementation = Singleton<UsersAccountsAuthentication>.Instance.GetAuthorityImplementation(usersAccountsAuthorityDefinition.UserAccountAuthorityId.Value);
                var externalUserInfo = authorityImplementation.GetUserInfo(username);
                if (externalUserInfo != null)
                {
                    // No real password is known here, so a generated one is stored for the new
                    // local user.
                    return CreateUser(username, MembershipProvider.GeneratePassword(32), authorityImplementation, externalUserInfo);
                }
            }
            return null;
        }

        public void CopyUserDataFromExternalAuthority(MembershipUser user)
        {
            // A null or non-positive authority id marks a purely local user, which has nothing to
            // sync.
            if ((user.UserAccountAuthorityId ?? 0) <= 0)
            {
                return;
            }
            var authorityImplementation = Singleton<UsersAccountsAuthentication>.Instance.GetAuthorityImplementation(user.UserAccountAuthorityId ?? 0);
            var externalUserInfo = authorityImplementation.GetUserInfo(user.UserName);
            // A null info from a failed fetch is handled by the overload, which logs a warning and
            // returns.
            CopyUserDataFromExternalAuthority(authorityImplementation, externalUserInfo, user);
        }

        public void CopyUserDataFromExternalAuthority(AuthorityBase authorityImplementation, MembershipUser externalUser, MembershipUser user)
        {
            CopyUserData(authorityImplementation, user, externalUser.GetAttributesForSerialization(), externalUser.RoleNames);
            CopyUserPropertiesFromExternalAuthority(user, externalUser);
            // Commits once after both the attribute and property copies. Role changes bypass this
            // and go straight to the RoleProvider.
            user.CommitChanges(true);
        }

        public void CopyUserDataFromExternalAuthority(AuthorityBase authorityImplementation, ExternalUserInfo externalUserInfo, MembershipUser user)
        {
            if (externalUserInfo == null)
            {
                // No fields are changed, so the local attributes and roles keep their last synced
                // values.
                ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(this, "External account synchronization", $"ExternalUserInfo is null. This may indicated that external account authority is unavailable. User account attributes and roles may get out of sync. This may pose a risk.", AuditType.Warning, user?.UserId, user ?.UserName));
                return;
            }
            CopyUserData(authorityImplementation, user, externalUserInfo.Attributes, externalUserInfo.RoleNames);
            CopyUserPropertiesFromExternalAuthority(user, externalUserInfo);
            user.CommitChanges(true);
        }

        private void CopyUserData(AuthorityBase authorityImplementation, MembershipUser user, Dictionary<string, string> attributes, string[] roleNames)
        {
            // Only mappings that belong to this authority apply. Other authorities' mappings are
            // ignored.
            var attributesMappings = ApplicationContext.Current.MembershipProvider.GetUserAttributesMappings().Where(m => m.UserAccountAuthorityId == authorityImplementation.UserAccountAuthorityId).ToArray();
            CopyUserAttributesFromExternalAuthority(user, attributes, attributesMappings);

            var rolesMappings = ApplicationContext.Current.MembershipProvider.GetRoleMappings().Where(m => m.UserAccountAuthorityId == authorityImplementation.UserAccountAuthorityId).ToArray();
            CopyUserRolesFromExternalAuthority(user, user.UserName, roleNames, rolesMappings);
        }

        /// <summary>
        /// Only roles covered by enabled mappings are touched. Roles without a mapping are never
        /// added or removed. A null roleNames, which the authority may give, leaves the roles as
        /// they are.
        /// </summary>
        private void CopyUserRolesFromExternalAuthority(MembershipUser user, string username, string[] roleNames, UsersAccountAuthorities_RolesMappings[] rolesMappings)
        {
            if (roleNames == null)
            {
                return;
            }
            var rolesToRemove = new List<string>();
            var rolesToAdd = new List<string>();
            foreach (var rolesMapping in rolesMappings)
            {
                if (!rolesMapping.IsEnabled)
                {
                    continue;
                }
                // A mapping whose local role no longer exists is skipped.
                var role = ApplicationContext.Current.RoleProvider.GetRole(rolesMapping.UserRoleId);
                if (role != null)
                {
                    // Example: a mapping named "Editors" points to local role 7. If the external
                    // names include "Editors" and the user lacks role 7, it is added. If they omit
                    // it and the user has role 7, it is removed. Otherwise nothing changes.
                    if (roleNames.Contains(rolesMapping.Name) && !user.RoleIDs.Contains(rolesMapping.UserRoleId))
                    {
                        // The local role name is collected because the RoleProvider calls take
                        // names. The mapping's Name is the external role name.
                        rolesToAdd.Add(role.Name);
                    }
                    else if (!roleNames.Contains(rolesMapping.Name) && user.RoleIDs.Contains(rolesMapping.UserRoleId))
                    {
                        rolesToRemove.Add(role.Name);
                    }
                }
            }
            if (rolesToAdd.Count > 0)
            {
                // Additions and removals are each sent in one batch, and an empty list makes no
                // call.
                ApplicationContext.Current.RoleProvider.AddUsersToRoles(new string[] { username }, rolesToAdd.ToArray());
            }

            if (rolesToRemove.Count > 0)
            {
                ApplicationContext.Current.RoleProvider.RemoveUsersFromRoles(new string[] { username }, rolesToRemove.ToArray());
            }
        }

        private void CopyUserPropertiesFromExternalAuthority(MembershipUser user, MembershipUser externalUser)
        {
            user.MobilePhone = externalUser.MobilePhone;
            user.Email = externalUser.Email;
            // The external email is also recorded as ExternalEmail, so both fields match after
            // every sync.
            user.ExternalEmail = externalUser.Email;
        }

        private void CopyUserPropertiesFromExternalAuthority(MembershipUser user, ExternalUserInfo externalUserInfo)
        {
            user.MobilePhone = externalUserInfo.MobilePhone;
            user.Email = externalUserInfo.Email;
            user.ExternalEmail = externalUserInfo.Email;
        }

        private void CopyUserAttributesFromExternalAuthority(MembershipUser user, Dictionary<string, string> attributes, UsersAccountAuthorities_UserAttributesMappings[] attributesMappings)
        {
            // A null attributes dictionary, which the authority may give, leaves the attributes as
            // they are.
            if (attributes == null)
            {
                return;
            }
            foreach (var attributesMapping in attributesMappings)
            {
                if (!attributesMapping.IsEnabled)
                {
                    continue;
                }
                // A mapped attribute that is absent from the external data sets the local
                // attribute to null.
                attributes.TryGetValue(attributesMapping.Name, out var strValue);
                // An attribute definition that no longer exists is skipped.
                var userAttribute = ApplicationContext.Current.MembershipProvider.UserAttributes.Get(attributesMapping.UserAttributeId);
                if (userAttribute != null)
                {
                    // The text is converted to the attribute's own type by
                    // UserAttributeToProperType. A null value is stored as null without
                    // conversion.
                    user[userAttribute.Name] = strValue != null ? UserAttributes.UserAttributeToProperType(userAttribute.Id, strValue, user.UserId, 0) : null;
                }
            }
        }
    }
}
