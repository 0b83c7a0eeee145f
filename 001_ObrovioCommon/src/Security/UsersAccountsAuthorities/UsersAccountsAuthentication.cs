/*
 * Routes logins and password changes between the local membership store and external authorities.
 * Each authority definition from the membership provider becomes an AuthorityBase, created by
 * reflection from its Type name and cached by id. The cache is filled in the constructor, extended
 * on demand, and updated when the provider raises AuthoritiesRefreshed. ValidateUser checks the
 * local store first and offers unknown accounts to the enabled authorities in Order; the first
 * definite answer wins. Users linked to an authority are validated and have their passwords
 * changed at that authority; all other users are handled by the provider.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common.Enums;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Security.UserRowVersions;

namespace Obrovio.Common.Security.UsersAccountsAuthorities
{
    public class UsersAccountsAuthentication : Singleton<UsersAccountsAuthentication>, IAuditable
    {
        /// <summary>
        /// Implementations keyed by UserAccountAuthorityId. Entries are only ever added, never
        /// removed, and refreshes update them in place.
        /// </summary>
        private ConcurrentDictionary<int, AuthorityBase> authoritiesImplementations;
        /// <summary>
        /// Fetched from the membership provider on every read. This class does not keep its own
        /// copy.
        /// </summary>
        public List<UsersAccountAuthorities> UsersAccountsAuthoritiesDefinitions
        {
            get { return ApplicationContext.Current.MembershipProvider.GetUsersAccountAuthorities(); }
        }

        public UsersAccountsAuthentication()
        {
            authoritiesImplementations = new ConcurrentDictionary<int, AuthorityBase>();
            foreach (var a in UsersAccountsAuthoritiesDefinitions)
            {
                // The definition is passed to the constructor of the type named in it. TryAdd
                // keeps the first entry when ids are duplicated.
                authoritiesImplementations.TryAdd(a.UserAccountAuthorityId.Value, Activator.CreateInstance(Type.GetType(a.Type), a) as AuthorityBase);
            }
            // Subscribing here keeps the cached implementations in step with later definition
            // changes.
            ApplicationContext.Current.MembershipProvider.AuthoritiesRefreshed += MembershipProvider_AuthoritiesRefreshed;
        }

        public AuthenticationResult ValidateUser(string username, string password, out DateTime? tokenExpirationTime)
        {
            // Stays null unless an external authority sets it.
            tokenExpirationTime = null;
            bool isExternal;
            MembershipUser localMembershipUser;
            AuthenticationResult localResult = ApplicationContext.Current.MembershipProvider.ValidateUserDetailed(username, password, out isExternal, out localMembershipUser);
            // Only accounts unknown locally are offered to external authorities, in ascending
            // Order.
            if (localResult == AuthenticationResult.account_not_found)
            {
                foreach (var a in authoritiesImplementations.Values.OrderBy(a => a.UsersAccountsAuthority.Order))
                {
                    try
                    {
                        if (a.UsersAccountsAuthority.EnableValidateUser)
                        {
                            var externalResult = a.ValidateUser(username, password, out tokenExpirationTime);
                            // account_not_found from an authority means the account is not that
                            // authority's, so the loop moves on. Any other result, success or
                            // failure, ends the search.
                            if (externalResult != AuthenticationResult.account_not_found)
                            {
                                if (externalResult == AuthenticationResult.ok)
                                    Singleton<UserAccountsCopier>.Instance.CreateUser(username, password, a);
                                return externalResult;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from one authority is logged and the loop goes on to the
                        // next. If no authority answers, the local account_not_found is returned.
                        Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                        string desc = $"Error while validating user. Authority='{a.UsersAccountsAuthority.Name}', localResult='{localResult}'.";
                        Singleton<CommonAuditManager>.Instance.LogEntry(Singleton<CommonAuditManager>.Instance.Create(this, "ValidateUser", desc, AuditType.Exception, null, username));
                    }
                }
            }
            else
            {
                // A user linked to an authority (id above 0) is checked there even if the local
                // password check failed. A null id compares false, and the local result stands.
                if (localMembershipUser.UserAccountAuthorityId > 0)
                {
                    AuthorityBase authorityImplementation = GetAuthorityImplementation(localMembershipUser.UserAccountAuthorityId.Value);
                    try
                    {
                        if (authorityImplementation.UsersAccountsAuthority.EnableValidateUser)
                        {
                            var externalResult = authorityImplementation.ValidateUser(username, password, out tokenExpirationTime);
                            if (externalResult != AuthenticationResult.account_not_found)
                            {
                                if (externalResult == AuthenticationResult.ok)
                                {
                                    if (localResult == AuthenticationResult.invalid_password)
                                    {
                                        // Ak bol chybný iba password lokálne, uložíme aktuálny password s novým saltom a aktuálnou verziou hash-funkcie
                                        new UserRowVersions.UserRowVersions().ChangePasswordUpdateVersion(password, localMembershipUser);
                                    }
                                    // After an external success, user data from the authority is
                                    // copied onto the local user.
                                    Singleton<UserAccountsCopier>.Instance.CopyUserDataFromExternalAuthority(localMembershipUser);
                                }
                                // An external account_not_found falls through, and the local
                                // result is returned.
                                return externalResult;
                            }
                        }
                        else
                        {
                            // If validation is disabled for this authority, the login is rejected
                            // instead of falling back to the local result.
                            return AuthenticationResult.unauthorized_client;
                        }
                    }
                    catch (Exception ex)
                    {
                        // After an exception the local result is returned, so the local check
                        // becomes the fallback.
                        Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                        string desc = $"Error while validating user. Authority='{authorityImplementation?.UsersAccountsAuthority.Name}', localResult='{localResult}'.";
                        Singleton<CommonAuditManager>.Instance.LogEntry(Singleton<CommonAuditManager>.Instance.Create(this, "ValidateUser", desc, AuditType.Exception, null, username));
                    }
                }
            }
            return localResult;
        }

        public PasswordChangeResult ChangePassword(string username, string oldPassword, string newPassword)
        {
            bool isExternal = false;
            MembershipUser localMembershipUser;
            // A null old password skips verification and only requires the user to exist, so a
            // password can be set without the old one.
            if (oldPassword == null)
            {
                localMembershipUser = ApplicationContext.Current.MembershipProvider.GetUser(username);
                if (localMembershipUser == null)
                    return PasswordChangeResult.UserNotFound;
            }
            else
            {
                AuthenticationResult loginResult = ApplicationContext.Current.MembershipProvider.ValidateUserDetailed(username, oldPassword, out isExternal, out localMembershipUser);
                // Any other login result lets the change go ahead.
                if (loginResult == AuthenticationResult.account_not_found || loginResult == AuthenticationResult.invalid_password)
                    return PasswordChangeResult.InvalidOldPassword;
            }

            if (localMembershipUser.UserAccountAuthorityId > 0)
            {
                AuthorityBase authorityImplementation = GetAuthorityImplementation(localMembershipUser.UserAccountAuthorityId.Value);
                try
                {
                    // Linked users change their password at the authority only. The local hash is
                    // not updated here.
                    if (authorityImplementation.UsersAccountsAuthority.EnableChangePassword)
                        return authorityImplementation.ChangePassword(username, oldPassword, newPassword);
                    else
                        return PasswordChangeResult.NotAllowedPerApplication;
                }
                catch (Exception ex)
                {
                    Singleton<CommonAuditManager>.Instance.LogException(ex, this);

                    // The audit text prefers the inner exception's type name when there is one.
                    string exceptionTypeName = ex.InnerException != null ? ex.InnerException.GetType().Name : ex.GetType().Name;
                    string desc = $"{exceptionTypeName} occurred while calling external authority to change password. Authority name='{authorityImplementation?.UsersAccountsAuthority.Name}', endpoint= '{authorityImplementation?.UsersAccountsAuthority.Endpoint}'.";
                    Singleton<CommonAuditManager>.Instance.LogEntry(Singleton<CommonAuditManager>.Instance.Create(this, "ChangePassword", desc, AuditType.Exception, null, username));

                    return PasswordChangeResult.ExceptionOccurred;
                }
            }
            else
            {
                return ApplicationContext.Current.MembershipProvider.ChangePasswordDetailed(username, oldPassword, newPassword);
            }
        }

        public void AddLoginData(string clientId, object loginData)
        {
            // najprv sa vyberú iba autority príslušnej Aplikácie (resp. aktuálnej Application ktorá tento request spracováva)
            foreach (var a in authoritiesImplementations.Values.Where(a => a.ClientId == clientId))
            {
                // Every authority whose ClientId matches gets the same object. If none matches,
                // nothing happens.
                a.AddLoginData(loginData);
            }
        }

        /// <summary>
        /// Returns the cached implementation, or builds and caches one from the current
        /// definitions. Returns null when no definition has this id.
        /// </summary>
        public AuthorityBase GetAuthorityImplementation(int userAccountsAuthorityId)
        {
            authoritiesImplementations.TryGetValue(userAccountsAuthorityId, out AuthorityBase res);
            if (res != null)
                return res;

            return TryAddAuthorityImplementation(userAccountsAuthorityId);
        }

        private AuthorityBase TryAddAuthorityImplementation(int userAccountsAuthorityId)
        {
            var authority = UsersAccountsAuthoritiesDefinitions.FirstOrDefault(a => a.UserAccountAuthorityId == userAccountsAuthorityId);
            if (authority == null)
                return null;
            else
            {
                AuthorityBase res = Activator.CreateInstance(Type.GetType(authority.Type), authority) as AuthorityBase;
                authoritiesImplementations.TryAdd(authority.UserAccountAuthorityId.Value, res);
                // Reading back after TryAdd means that if another thread added an implementation
                // first, every caller gets that same instance.
                authoritiesImplementations.TryGetValue(userAccountsAuthorityId, out res);
                return res;
            }
        }

        /// <summary>
        /// For each refreshed definition, gets or creates its implementation and hands it the new
        /// definition.
        /// </summary>
        private void MembershipProvider_AuthoritiesRefreshed(object sender, List<UsersAccountAuthorities> authorities)
        {
            foreach (var a in authorities)
            {
                AuthorityBase impl = GetAuthorityImplementation(a.UserAccountAuthorityId.Value);
                impl.UpdateUsersAccountsAuthority(a);
            }
        }

        #region IAuditable
        public string AuditSourceName
        {
            get { return GetType().Name; }
        }

        public string ItemID_Name
        {
            get { return "User ID"; }
        }

        public string ItemName_Description
        {
            get { return "User Name"; }
        }
        #endregion
    }
}
