/*
 * Chooses the password hashing scheme from the row version stored with each user. The static
 * constructor registers the known versions by number and makes the highest one current. New and
 * changed passwords are hashed with the current version. CheckPasswordUpdateVersion checks a login
 * with the user's stored version; on success it rehashes with the current version and reloads the
 * user, so users move to the newest scheme on their next successful login.
 */
using System.Collections.Generic;
using System.Linq;

using Obrovio.Common.DAL;

namespace Obrovio.Common.Security.UserRowVersions
{
    public class UserRowVersions
    {
        /// <summary>
        /// Keyed by RowVersionNumber. ToDictionary throws during type initialization if two
        /// versions share a number.
        /// </summary>
        private static readonly Dictionary<int, IUserRowVersion> userRowVersionsDictionary;

        private static readonly IUserRowVersion currentUserRowVersion;

        public static int CurrentUserRowVersionNumber
        {
            get { return currentUserRowVersion.RowVersionNumber; }
        }

        static UserRowVersions()
        {
            var versions = new IUserRowVersion[] { new UserRowVersion1(), new UserRowVersion2() };
            userRowVersionsDictionary = versions.ToDictionary(u => u.RowVersionNumber);
            // The highest number wins. With versions 1 and 2 registered, UserRowVersion2 is
            // current.
            currentUserRowVersion = versions.OrderByDescending(u => u.RowVersionNumber).FirstOrDefault();
        }

        public string ComputePasswordHashForNewUser(string password, string salt)
        {
            return currentUserRowVersion.ComputePasswordHash(password, salt);
        }

        public bool CheckPasswordUpdateVersion(string password, ref MembershipUser membershipUser)
        {
            userRowVersionsDictionary.TryGetValue(membershipUser.RowVersion, out IUserRowVersion passwordChecker);

            // Rehashes the given password with the stored salt and compares it exactly with the
            // stored hash. A null stored hash always fails.
            if ((membershipUser.EncryptedPassword != null) && (passwordChecker.ComputePasswordHash(password, membershipUser.PasswordSalt) == membershipUser.EncryptedPassword))
            {
                if (passwordChecker.RowVersionNumber != CurrentUserRowVersionNumber)
                {
                    // Keeps the existing salt and changes only the algorithm. For example, a
                    // version-1 user gets a version-2 hash of the same password and salt.
                    var newPasswordHash = currentUserRowVersion.ComputePasswordHash(password, membershipUser.PasswordSalt);

                    // If saving fails, the login is reported as failed even though the password
                    // matched.
                    if (UniformDatabaseAccess<MembershipDALBase>.Instance.ChangePassword(ApplicationContext.Current.MembershipProvider.ApplicationID, membershipUser.UserName, newPasswordHash, membershipUser.PasswordSalt, CurrentUserRowVersionNumber))
                    {
                        ApplicationContext.Current.MembershipProvider.RemoveUserFromCache(membershipUser.UserName);
                        // The cache entry is dropped first so that the reload reads fresh data.
                        // The user is then replaced through ref, so the caller sees the new hash
                        // and version.
                        membershipUser = ApplicationContext.Current.MembershipProvider.GetUserByUsernameThenEmail(membershipUser.UserName, false);
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool ChangePasswordUpdateVersion(string newPassword, MembershipUser membershipUser)
        {
            // A new salt is generated for every change, and the old salt is discarded.
            string passwordSalt = MembershipProvider.GeneratePassword(32, 0);

            // calc the hash using NEW password and NEW salt
            var newPasswordHash = currentUserRowVersion.ComputePasswordHash(newPassword, passwordSalt);

            // change password and save Current VersionNumber
            if (UniformDatabaseAccess<MembershipDALBase>.Instance.ChangePassword(ApplicationContext.Current.MembershipProvider.ApplicationID, membershipUser.UserName, newPasswordHash, passwordSalt, CurrentUserRowVersionNumber))
            {
                ApplicationContext.Current.MembershipProvider.RemoveUserFromCache(membershipUser.UserName);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
