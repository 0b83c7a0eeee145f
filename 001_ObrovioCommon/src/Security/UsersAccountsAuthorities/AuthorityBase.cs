/*
 * Base for account authorities. Each instance wraps one UsersAccountAuthorities record and leaves
 * user validation, lookup, profile and user updates, password changes, user creation and login
 * data to subclasses.
 */
using System;
using System.Collections.Generic;
using Obrovio.Common.Enums;

namespace Obrovio.Common.Security.UsersAccountsAuthorities
{
    public abstract class AuthorityBase
    {
        protected UsersAccountAuthorities usersAccountsAuthority;

        public UsersAccountAuthorities UsersAccountsAuthority
        {
            get { return usersAccountsAuthority; }
        }

        public int UserAccountAuthorityId
        {
            // Throws InvalidOperationException when the record's id has no value.
            get { return usersAccountsAuthority.UserAccountAuthorityId.Value; }
        }

        public string ClientId
        {
            get { return usersAccountsAuthority.ClientId; }
        }

        public AuthorityBase(UsersAccountAuthorities usersAccountsAuthority)
        {
            this.usersAccountsAuthority = usersAccountsAuthority;
        }

        /// <summary>
        /// Stores the new record before calling the protected overload, so overrides already see
        /// the new record in the field and get the old one as an argument for comparison.
        /// </summary>
        public void UpdateUsersAccountsAuthority(UsersAccountAuthorities newUsersAccountsAuthority)
        {
            bool credentialsChanged =
                UsersAccountsAuthority.ClientId != newUsersAccountsAuthority.ClientId ||
                UsersAccountsAuthority.ClientSecret != newUsersAccountsAuthority.ClientSecret ||
                UsersAccountsAuthority.Endpoint != newUsersAccountsAuthority.Endpoint;

            UsersAccountAuthorities oldUsersAccountsAuthority = usersAccountsAuthority;

            usersAccountsAuthority = newUsersAccountsAuthority;

            UpdateUsersAccountsAuthority(credentialsChanged, oldUsersAccountsAuthority);
        }

        /// <summary>
        /// Reports the outcome as an AuthenticationResult and returns the token expiry through the
        /// out parameter.
        /// </summary>
        public abstract AuthenticationResult ValidateUser(string username, string password,

                                                          out DateTime? tokenExpirationTime);

        public abstract ExternalUserInfo GetUserInfo(string username);

        public abstract bool UpdateUserProfile(ExternalUserInfo externalUserInfo);

        public abstract bool UpdateUser(string userId, string username, string email, bool isApproved,
                                        string mobilePhone, string comment, int? defaultRoleId,
                                        string[] roleNames, Dictionary<string, string> attributes,
                                        string[] mappingsRolesNames);


        public abstract PasswordChangeResult ChangePassword(string username, string oldPassword, string newPassword);

        public abstract bool ChangePasswordQuestionAndAnswer(string username, string password,
                                                             string newPasswordQuestion, string newPasswordAnswer);

        public abstract CreateUserResult CreateUser(string username, string password, string email,
                                                    string passwordQuestion, string passwordAnswer,
                                                    bool isApproved, string mobilePhone, string comment,
                                                    int? defaultRoleId, string[] roleNames,
                                                    Dictionary<string, string> attributes);


        /// <summary>
        /// credentialsChanged is true when ClientId, ClientSecret or Endpoint differ between the
        /// old and new record.
        /// </summary>
        protected abstract void UpdateUsersAccountsAuthority(bool credentialsChanged,
                                                             UsersAccountAuthorities oldUsersAccountsAuthority);

        public abstract void AddLoginData(object loginData);
    }
}
