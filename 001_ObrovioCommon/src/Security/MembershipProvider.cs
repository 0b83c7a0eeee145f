/*
 * Manages user accounts for one application. It creates, deletes, looks up and unlocks users,
 * checks and changes passwords, issues login tokens and reads external-authentication settings,
 * storing changes through the data-access singleton, MembershipUser and UserRowVersions, and
 * recording outcomes with the audit manager. Loaded MembershipUser objects are held in three
 * static dictionaries (by lowercased name, by id, and by authority id plus external id) that all
 * provider instances share under one static lock. A background ThreadWorker, started once by
 * InitializeCache, saves inactive or modified users, evicts users idle for over a minute and
 * rebuilds the three dictionaries from the survivors. Initialize must run after construction,
 * because it supplies the config that the policy properties read and creates the per-instance
 * caches of authorities, clients and mappings.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Obrovio.Common.DAL;
using Obrovio.Common.Enums;
using Obrovio.Common.Mail;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Security.UserRowVersions;
using Obrovio.Common.Security.UsersAccountsAuthorities;
using Obrovio.Common.Settings;

namespace Obrovio.Common.Security
{
    /// <summary>
    /// Implements IAuditable through AuditSourceName, ItemID_Name and ItemName_Description, and
    /// passes itself as the source of each audit entry and logged exception it writes.
    /// </summary>
    public class MembershipProvider : IAuditable
    {
        #region Static members

        /// <summary>
        /// Builds a random password of length characters drawn from digits, ASCII upper and lower
        /// case letters and the _punctuations set, with at least numberOfNonAlphanumericCharacters
        /// punctuation marks. The whole password is regenerated while
        /// CrossSiteScriptingValidation.IsDangerousString flags it, so a returned value is never
        /// one that check flags. CreateUser calls it with 32 and 0 to make password salts, and
        /// ResetPassword calls it with the configured minimum length and punctuation count.
        /// </summary>
        public static String GeneratePassword(int length, int numberOfNonAlphanumericCharacters = 0)
        {
            // Lengths outside 1 to 128 throw ArgumentException with a resource-style key as
            // message. The lower bound also keeps NextRandomIndex from being asked for a modulus
            // of zero during the top-up.
            if ((length < 1) || (length > 128))
                throw new ArgumentException("Membership_password_length_incorrect");
            // The punctuation count must fit in the password. When it equals length, every
            // character ends up as punctuation after the top-up step.
            if ((numberOfNonAlphanumericCharacters > length) || (numberOfNonAlphanumericCharacters < 0))
                throw new ArgumentException("Membership_min_required_non_alphanumeric_characters_incorrect");

            String pass;
            // matchIndex only satisfies IsDangerousString's out parameter and is not read.
            int matchIndex;

            do
            {
                byte[] randomBytes = new byte[length];
                char[] chArray = new char[length];

                // index counts how many characters the first pass already turned into punctuation,
                // which decides how many more the top-up must add.
                int index = 0;

                // One cryptographically random byte per character; a new RNGCryptoServiceProvider
                // is created for each attempt.
                new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);

                for (int j = 0; j < length; j++)
                {
                    // Reducing each byte modulo 87 yields 0 to 86: 0–9 become digits, 10–35 upper
                    // case letters, 36–61 lower case letters and 62–86 one of the 25 punctuation
                    // marks. For example, byte 200 gives 26, which maps to 0x41 + 16 = 'Q', and
                    // byte 70 gives 70, which maps to _punctuations[8] = '('.
                    int num6 = randomBytes[j] % 87;
                    if (num6 < 10)
                        chArray[j] = (char)(0x30 + num6);
                    else if (num6 < 36)
                        chArray[j] = (char)((0x41 + num6) - 10);
                    else if (num6 < 62)
                        chArray[j] = (char)((0x61 + num6) - 36);
                    else
                    {
                        chArray[j] = _punctuations[num6 - 62];
                        index++;
                    }
                }
                // When the random pass produced fewer punctuation marks than requested, the
                // shortfall is made up by overwriting letters or digits. For example, length 8
                // with 2 requested and 1 produced replaces exactly one more alphanumeric
                // character.
                if (index < numberOfNonAlphanumericCharacters)
                {
                    // A separate RandomNumberGenerator, disposed after the top-up, supplies both
                    // the positions and the replacement marks through NextRandomIndex.
                    using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
                    {
                        for (int k = 0; k < (numberOfNonAlphanumericCharacters - index); k++)
                        {
                            int num8;
                            // Positions are redrawn until one holds a letter or digit, so an
                            // existing mark is never overwritten and the count rises by exactly
                            // one per iteration. Exactly length minus index alphanumeric positions
                            // exist and at most that many are needed, so a free position is always
                            // there to find.
                            do
                            {
                                num8 = NextRandomIndex(random, length);
                            } while (!char.IsLetterOrDigit(chArray[num8]));
                            // The replacement mark comes from the whole punctuation set, using a
                            // fresh random index.
                            chArray[num8] = _punctuations[NextRandomIndex(random, _punctuations.Length)];
                        }
                    }
                }

                // The candidate is kept only if IsDangerousString reports no match. Otherwise the
                // do loop discards it and draws a fresh set of bytes, including a fresh top-up.
                pass = new string(chArray);
            }
            while (CrossSiteScriptingValidation.IsDangerousString(pass, out matchIndex));

            return pass;
        }

        /// <summary>
        /// Turns four random bytes into an unsigned 32-bit value and reduces it modulo
        /// maxExclusive, giving an index from 0 to maxExclusive − 1. For example, bytes producing
        /// 1,000,003 with maxExclusive 25 give index 3. A maxExclusive of zero throws
        /// DivideByZeroException.
        /// </summary>
        private static int NextRandomIndex(System.Security.Cryptography.RandomNumberGenerator rng, int maxExclusive)
        {
            byte[] buffer = new byte[4];
            rng.GetBytes(buffer);
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)maxExclusive);
        }

        public static bool ALLOW_XML_UPDATE = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Stores identity values only. config stays null until Initialize runs, so the policy
        /// properties and the methods that read config must not be used before that.
        /// </summary>
        public MembershipProvider(string membershipName, string membershipApplicationName, int membershipApplicationId)
        {
            this.Name = membershipName;
            this.ApplicationID = membershipApplicationId;
            this.ApplicationName = membershipApplicationName;

        }

        #endregion

        /// <summary>
        /// Set by the constructor or by a subclass.
        /// </summary>
        public string ApplicationName
        {
            get;
            protected set;
        }

        /// <summary>
        /// Passed as the provider name to the MembershipUser objects built on the cached and
        /// listing paths; the FindUsersBy methods pass AuditSourceName instead.
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Audit event names and message templates. Their composite-format placeholders are filled
        /// with user name, e-mail, client IP and failure reason in the order each template numbers
        /// them.
        /// </summary>
        const string E_ChangePassword = "Password change";
        const string E_ChangePasswordMessage = "The password has been changed from IP: '{0}'.";
        const string E_ChangePasswordFailedMessage = "The password has not been changed from IP: '{0}'.";

        const string E_ChangeQA = "QA change";
        const string E_ChangeQAMessage = "The password has been changed from IP: '{0}'.";
        const string E_ChangeQAFailedMessage = "The password has not been changed from IP: '{0}'.";

        const string E_NewUser = "New User";
        const string E_NewUserMessage = "New User '{0}', e-mail '{1}' has been created from IP: '{2}'.";
        const string E_NewUserFailedMessage = "User '{0}', e-mail '{1}' has not been created from IP: '{2}'. Reason: '{3}'";

        const string E_DeleteUser = "User Delete";
        const string E_DeleteUserMessage = "User '{0}', has been deleted from IP: '{1}'.";
        const string E_DeleteUserFailedMessage = "User '{0}' has not been deleted from IP: '{1}'.";

        const string E_ResetPassword = "Reset Password";
        const string E_ResetPasswordMessage = "User '{0}', has reset his password from IP: '{1}'.";
        const string E_ResetPasswordFailedMessage = "User '{0}', has failed to reset his password from IP: '{1}'. Reason: '{2}";

        const string E_UnlockUser = "Unlock User";
        const string E_UnlockMessage = "User '{0}' has been unlocked from IP: '{1}'.";
        const string E_UnlockFailedMessage = "User '{0}' has not been unlocked from IP: '{1}'.";

        /// <summary>
        /// The authentication event name and success template are public, so code outside this
        /// class can reference them.
        /// </summary>
        public const string E_AuthUser = "User Authentication";
        public const string E_AuthMessage = "User '{0}' has been authenticated from IP: '{1}'.";
        protected const string E_AuthFailedMessage = "User '{0}' has not been unlocked: '{1}'. IP: '{2}'.";

        /// <summary>
        /// Fixed parameters handed unchanged to each AESEncryptor call in Encrypt, Decrypt,
        /// EncryptBytes and DecryptBytes. Only the key varies per call, so changing any of these
        /// makes values encrypted earlier fail to decrypt.
        /// </summary>
        const string AES_SALT = "SALT_PLACEHOLDER";
        const string AES_HASH_ALGORITHM = "SHA1";
        const int AES_PASSWORD_ITERATIONS = 2;
        const string AES_INIT_VECTOR = "IV_PLACEHOLDER16";
        const int AES_KEY_SIZE = 256;

        /// <summary>
        /// Supplied by Initialize; null before then.
        /// </summary>
        protected ISecurityConfig config;

        /// <summary>
        /// IAuditable members: the source name labels audit entries, and the other two return fixed
        /// captions for the item id and the item name.
        /// </summary>
        public string AuditSourceName { get { return "Membership Provider"; } }
        public string ItemID_Name { get { return "User ID"; } }
        public string ItemName_Description { get { return "User Name"; } }

        #region ModuleProvider methods

        /// <summary>
        /// UPDATE_INTERVAL is handed to the background ThreadWorker together with PerformUpdate.
        /// USER_INACTIVITY_TIMEOUT is how long after LastActivityDate a cached user may go before
        /// PerformUpdate evicts it.
        /// </summary>
        static TimeSpan UPDATE_INTERVAL = new TimeSpan(0, 1, 0);
        static TimeSpan USER_INACTIVITY_TIMEOUT = new TimeSpan(0, 1, 0);
        /// <summary>
        /// Static maps shared by all provider instances and guarded by lockObj. dictUsers is keyed
        /// by lowercased, trimmed user name, dictIdToUsers by user id, and dictExternalIdToUsers by
        /// authority id and then external id. A user loaded from the database is added to every
        /// applicable map as the same object, so changes made through one lookup path are seen
        /// through the others.
        /// </summary>
        static Dictionary<string, MembershipUser> dictUsers = new Dictionary<string, MembershipUser>();
        static Dictionary<int, MembershipUser> dictIdToUsers = new Dictionary<int, MembershipUser>();
        static Dictionary<int, Dictionary<string, MembershipUser>> dictExternalIdToUsers = new Dictionary<int, Dictionary<string, MembershipUser>>();
        /// <summary>
        /// Static, so only the first InitializeCache call starts the background worker, bound to
        /// that instance's PerformUpdate.
        /// </summary>
        static ThreadWorker workerUpdate = null;

        /// <summary>
        /// Raised with the new list when the authorities cache adds or refreshes an entry. The
        /// provider, not the cache, is reported as the sender.
        /// </summary>
        internal event EventHandler<List<UsersAccountAuthorities>> AuthoritiesRefreshed;

        /// <summary>
        /// Per-instance caches for external clients, allowed URLs, authorities and their mappings.
        /// InitializeCache creates them, and each is read with key 0 to obtain its whole list.
        /// </summary>
        UsersExternalAuthenticationClientsCache externalAuthenticationClientsCache;
        UsersExternalAuthenticationClients_AlowedUrlsCache allowedUrlsCache;
        UsersAccountAuthoritiesCache usersAccountAuthoritiesCache;
        UsersAccountAuthorities_UserAttributesMappingsCache userAttributesMappingsCache;
        UsersAccountAuthorities_RolesMappingsCache rolesMappingsCache;

        /// <summary>
        /// Creates whatever is missing under lockObj. Repeated or concurrent Initialize calls
        /// therefore create each cache at most once per instance, and the worker once for all
        /// instances.
        /// </summary>
        private void InitializeCache()
        {
            lock (lockObj)
            {
                if (workerUpdate == null)
                {
                    // ThreadWorker's Start returns the worker, so construction and start happen in
                    // one expression; the thread name is set afterwards.
                    workerUpdate = new ThreadWorker(UPDATE_INTERVAL,
                        new ThreadStart(PerformUpdate)).Start();

                    workerUpdate.Name = "MembershipProvider";
                }

                if (externalAuthenticationClientsCache == null)
                {
                    externalAuthenticationClientsCache = new UsersExternalAuthenticationClientsCache();
                }

                if (allowedUrlsCache == null)
                {
                    allowedUrlsCache = new UsersExternalAuthenticationClients_AlowedUrlsCache();
                }

                if (usersAccountAuthoritiesCache == null)
                {
                    usersAccountAuthoritiesCache = new UsersAccountAuthoritiesCache();
                    // Both handlers read AuthoritiesRefreshed only when the cache fires, so
                    // subscribers added after initialization still receive later refreshes.
                    usersAccountAuthoritiesCache.ItemAdded += (sender, args) =>
                    {
                        if (AuthoritiesRefreshed != null)
                        {
                            AuthoritiesRefreshed(this, args.Value);
                        }
                    };
                    usersAccountAuthoritiesCache.ItemRefreshed += (sender, args) =>
                    {
                        if (AuthoritiesRefreshed != null)
                        {
                            AuthoritiesRefreshed(this, args.NewValue);
                        }
                    };
                }

                if (userAttributesMappingsCache == null)
                {
                    userAttributesMappingsCache = new UsersAccountAuthorities_UserAttributesMappingsCache();
                }

                if (rolesMappingsCache == null)
                {
                    rolesMappingsCache = new UsersAccountAuthorities_RolesMappingsCache();
                }
            }
        }

        /// <summary>
        /// Single static lock for the three user maps, PerformUpdate's sweep and cache
        /// initialization. Monitor locks are reentrant, so helpers such as AddExternalUserToCache
        /// may lock again while the caller already holds it.
        /// </summary>
        static object lockObj = new object();
        static int? applicationId = null;

        /// <summary>
        /// Returns the cached user for an id, or loads it from the database and caches it; null
        /// when the database has no such row. The database read happens between the two lock
        /// sections, so a slow query does not block other threads' cache hits. The read is scoped
        /// by the ApplicationID property.
        /// </summary>
        private MembershipUser GetUserFromCache(int applicationId, int id)
        {
            MembershipUser mu = null;

            lock (lockObj)
            {
                if (dictIdToUsers.TryGetValue(id, out mu))
                    return mu;
            }

            DataRow drUser = UniformDatabaseAccess<MembershipDALBase>.Instance.GetUser(ApplicationID, id);
            if (drUser == null)
                return null;

            // ContainsKey guards are needed because another thread may have cached the same user
            // between the two lock sections. In that case the earlier entry is kept and Add does
            // not throw, though this call still returns its own new object.
            lock (lockObj)
            {
                mu = new MembershipUser(ApplicationID, Name, drUser);
                    
                // The name key is normalized the same way GetUserFromCache(string) normalizes its
                // argument. For example, " Alice " becomes "alice", so both paths find the same
                // entry.
                string visibleUserName = mu.UserName.ToLower().Trim();
                if (dictUsers.ContainsKey(visibleUserName) == false)
                    dictUsers.Add(visibleUserName, mu);

                if (dictIdToUsers.ContainsKey((int)mu.ProviderUserKey) == false)
                    dictIdToUsers.Add((int)mu.ProviderUserKey, mu);

                AddExternalUserToCache(mu);
            }
            return mu;
        }

        /// <summary>
        /// Same cache-then-database flow as the id overload, keyed by lowercased, trimmed name.
        /// Null or empty names return null before any lookup. A database exception is logged and
        /// turned into a null result.
        /// </summary>
        private MembershipUser GetUserFromCache(int applicationId, string username)
        {
            if (String.IsNullOrEmpty(username))
                return null;

            username = username.ToLower().Trim();

            MembershipUser mu = null;
            lock (lockObj)
            {
                if (dictUsers.TryGetValue(username, out mu))
                    return mu;
            }

            DataRow drUser = null;
            try
            {
                drUser = UniformDatabaseAccess<MembershipDALBase>.Instance.GetUser(ApplicationID, username);
            }
            catch (Exception ex)
            {
                ApplicationContext.Current.AuditManager.LogException(ex, this);
            }
            if (drUser == null)
                return null;

            lock (lockObj)
            {
                mu = new MembershipUser(ApplicationID, Name, drUser);
                    
                if (dictUsers.ContainsKey(username) == false)
                    dictUsers.Add(username, mu);

                if (dictIdToUsers.ContainsKey((int)mu.ProviderUserKey) == false)
                    dictIdToUsers.Add((int)mu.ProviderUserKey, mu);

                AddExternalUserToCache(mu);
            }
            return mu;
        }
        
        /// <summary>
        /// Gets user from cache based on USER_ACCOUNT_AUTHORITY_ID and EXTERNAL_ID fields
        /// </summary>
        private MembershipUser GetExternalUserFromCache(int userAccountAuthorityId, string externalId)
        {
            MembershipUser mu = null;

            lock (lockObj)
            {
                Dictionary<string, MembershipUser> extIdToUsers;
                // A missing inner map for the authority simply falls through to the database read.
                dictExternalIdToUsers.TryGetValue(userAccountAuthorityId, out extIdToUsers);
                if (extIdToUsers != null)
                {
                    if (extIdToUsers.TryGetValue(externalId, out mu))
                        return mu;
                }
            }

            // The row is found by authority and external id alone. The user is then cached under
            // its name and id as well as its external key.
            DataRow drUser = UniformDatabaseAccess<MembershipDALBase>.Instance.GetUserByExternalId(userAccountAuthorityId, externalId);
            if (drUser == null)
                return null;

            lock (lockObj)
            {
                mu = new MembershipUser(ApplicationID, Name, drUser);
                    
                string visibleUserName = mu.UserName.ToLower().Trim();
                if (dictUsers.ContainsKey(visibleUserName) == false)
                    dictUsers.Add(visibleUserName, mu);

                if (dictIdToUsers.ContainsKey((int)mu.ProviderUserKey) == false)
                    dictIdToUsers.Add((int)mu.ProviderUserKey, mu);

                AddExternalUserToCache(mu);
            }
            return mu;
        }
        
        /// <summary>
        /// Each of these returns the list its cache holds under key 0. The caches are created in
        /// InitializeCache, so calling these before Initialize throws NullReferenceException.
        /// </summary>
        List<UsersExternalAuthenticationClients> GetExternalAuthenticationClientsFromCache()
        {
            return externalAuthenticationClientsCache.GetByKey(0);
        }
        
        List<UsersExternalAuthenticationClients_AlowedUrls> GetAllowedClientUrlsFromCache()
        {
            return allowedUrlsCache.GetByKey(0);
        }
        
        List<UsersAccountAuthorities> GetUsersAccountAuthoritiesFromCache()
        {
            return usersAccountAuthoritiesCache.GetByKey(0);
        }

        List<UsersAccountAuthorities_UserAttributesMappings> GetUserAttributesMappingsFromCache()
        {
            return userAttributesMappingsCache.GetByKey(0);
        }

        List<UsersAccountAuthorities_RolesMappings> GetRoleMappingsFromCache()
        {
            return rolesMappingsCache.GetByKey(0);
        }

        /// <summary>
        /// Reads the user straight from the database on each call and returns a new, uncached
        /// object named after the current application's provider. Changes made to it do not reach
        /// the cached copy of the same user.
        /// </summary>
        public static MembershipUser GetUser(int ApplicationID, int UserId)
        {
            var dataRow = UniformDatabaseAccess<MembershipDALBase>.Instance.GetUser(ApplicationID, UserId);
            if (dataRow == null)
                return null;

            var user = new MembershipUser(ApplicationID, ApplicationContext.Current.MembershipProvider.Name, dataRow);

            return user;
        }

        /// <summary>
        /// Uses the application id of ApplicationContext.Current's provider, not that of any
        /// particular instance.
        /// </summary>
        public static MembershipUser GetUserById(int UserId)
        {
            return GetUser(ApplicationContext.Current.MembershipProvider.ApplicationID, UserId);
        }

        /// <summary>
        /// Background sweep run by workerUpdate. Under lockObj it saves users that are inactive or
        /// modified, drops the inactive ones, rebuilds all three maps from what remains and then
        /// asks the role provider to save its changes. Any exception, including a duplicate-key
        /// failure from a rebuild, is logged rather than passed to the worker.
        /// </summary>
        private void PerformUpdate()
        {
            try
            {
                lock (lockObj)
                {
                    // With the one-minute timeout, at 12:00:00 the threshold is 11:59:00. A user
                    // last active at 11:58:30 is saved and evicted, while one active at 11:59:30
                    // stays and is saved only if IsModified.
                    DateTime inactiveThreshold = DateTime.Now.Subtract(USER_INACTIVITY_TIMEOUT);
                    List<MembershipUser> updateList = new List<MembershipUser>();
                    List<MembershipUser> keepList = dictUsers.Values.ToList();

                    // Walking backwards lets RemoveAt drop an entry without shifting the indexes
                    // still to be visited.
                    for (int i = keepList.Count - 1; i >= 0; i--)
                    {
                        MembershipUser mu = keepList[i];
                        if (mu.LastActivityDate < inactiveThreshold)
                        {
                            updateList.Add(mu);
                            keepList.RemoveAt(i);
                        }
                        else if (mu.IsModified)
                            updateList.Add(mu);
                    }

                    // Evicted users are written even when unmodified, so each user leaving the
                    // cache in this sweep passes through UpdateChanges.
                    if (updateList.Count > 0)
                        MembershipUser.UpdateChanges(ApplicationID, updateList);

                    // The maps are replaced, not edited. keepList comes from dictUsers alone, so a
                    // user held only in the other two maps is dropped. If one rebuild throws, the
                    // later rebuilds and the role provider update are skipped for this sweep, and
                    // the failed map keeps its previous contents.
                    UpdateDictUsers(keepList);
                    UpdateDictIdToUsers(keepList);
                    UpdateDictExternalIdToUsers(keepList);

                    // Role changes are saved in the same sweep while lockObj is still held.
                    ApplicationContext.Current.RoleProvider.UpdateChanges();
                }
            }
            catch (Exception ex)
            {
                ApplicationContext.Current.AuditManager.LogException(ex, this);
            }
        }

        /// <summary>
        /// ToDictionary throws ArgumentException on a repeated key, for example when users "Bob"
        /// and "BOB" both normalize to "bob". dictUsers is then left unchanged, up to ten offending
        /// names are logged (cut to 100 characters plus "..."), and the exception is rethrown to
        /// PerformUpdate.
        /// </summary>
        private void UpdateDictUsers(List<MembershipUser> listToFilter)
        {
            try
            {
                dictUsers = listToFilter.ToDictionary(ks => ks.UserName.ToLower().Trim());
            }
            catch (Exception ex)
            {
                //Let's log to indicate which users were duplicated
                var duplicatedUserNamesLowerCase = listToFilter
                    .GroupBy(ks => ks.UserName.ToLower().Trim())
                    .Where(g => g.Count() > 1)
                    .Select(g => g.Key)
                    .Take(10)
                    .ToArray();
                var distinctUserNames = listToFilter
                    .Where(ks => duplicatedUserNamesLowerCase.Contains(ks.UserName.ToLower()))
                    .Select(ks => ks.UserName)
                    .Take(10)
                    .ToArray();
                string allNicks = String.Join(",", distinctUserNames);
                if (allNicks.Length > 100)
                    allNicks = allNicks.Substring(0, 100) + "...";

                ApplicationContext.Current.AuditManager.LogException(new Exception("duplicated user names: " + allNicks), this);


                throw;
            }
        }
        /// <summary>
        /// Keyed by UserId. On a repeated id, up to ten duplicated ids are joined, cut to 100
        /// characters, logged, and the exception is rethrown with dictIdToUsers unchanged.
        /// </summary>
        private void UpdateDictIdToUsers(List<MembershipUser> listToFilter)
        {
            try
            {
                dictIdToUsers = listToFilter.ToDictionary(ks => ks.UserId);
            }
            catch (Exception ex)
            {
                //Let's log to indicate which users were duplicated
                string allNicks = String.Join(",", listToFilter
                    .GroupBy(ks => ks.UserId)
                    .Where(g => g.Count() > 1)
                    .Select(g => g.Key)
                       .Take(10)
                    );
                if (allNicks.Length > 100)
                    allNicks = allNicks.Substring(0, 100) + "...";

                ApplicationContext.Current.AuditManager.LogException(new Exception("duplicated user ids: " + allNicks), this);
                throw;
            }
        }
        /// <summary>
        /// Builds the two-level map from users whose authority id is positive, skipping null
        /// external ids. Within one authority only the first user of each external id is kept, so
        /// duplicates there do not throw. For example, users of authority 3 with external ids "a",
        /// "a" and "b" produce {3: {"a": first, "b": third}}. The catch writes the same
        /// duplicated-id report as UpdateDictIdToUsers.
        /// </summary>
        private void UpdateDictExternalIdToUsers(List<MembershipUser> listToFilter)
        {
            try
            {
                dictExternalIdToUsers = listToFilter.
                    Where(u => (u.UserAccountAuthorityId ?? 0) > 0).
                    GroupBy(u => u.UserAccountAuthorityId ?? 0).
                    Select(g => new { g.Key, Users = g.
                        Where(u => u.ExternalId != null).
                        GroupBy(u => u.ExternalId).
                            Select(g2 => new { g2.Key, User = g2.FirstOrDefault() }).
                            ToDictionary(u => u.Key, u => u.User)}).
                    ToDictionary(g => g.Key, g => g.Users);
            }
            catch (Exception ex)
            {
                //Let's log to indicate which users were duplicated
                string allNicks = String.Join(",", listToFilter
                    .GroupBy(ks => ks.UserId)
                    .Where(g => g.Count() > 1)
                    .Select(g => g.Key)
                    .Take(10)
                    );
                if (allNicks.Length > 100)
                    allNicks = allNicks.Substring(0, 100) + "...";

                ApplicationContext.Current.AuditManager.LogException(new Exception("duplicated user ids: " + allNicks), this);
                throw;
            }
        }

        /// <summary>
        /// Evicts a user from all three maps and, if the object has unsaved changes, writes them so
        /// they are not lost. A user not yet cached is first loaded from the database by
        /// GetUserFromCache and then removed. An unknown name just returns, and a null name throws
        /// NullReferenceException at ToLower.
        /// </summary>
        public void RemoveUserFromCache(string username)
        {
            username = username.ToLower().Trim();

            MembershipUser mu = GetUserFromCache(ApplicationID, username);
            if (mu == null)
                return;

            lock (lockObj)
            {
                dictUsers.Remove(username);
                dictIdToUsers.Remove((int)mu.ProviderUserKey);

                RemoveExternalUserFromCache(mu);
            }

            // The write runs after the lock is released, when the user is already gone from the
            // maps.
            if (mu.IsModified)
                MembershipUser.UpdateChanges(ApplicationID, new MembershipUser[] { mu });
        }

        /// <summary>
        /// Only users linked to an authority (positive id) with a non-null external id can be in
        /// the external map, so others are skipped.
        /// </summary>
        private void RemoveExternalUserFromCache(MembershipUser user)
        {
            if ((user.UserAccountAuthorityId ?? 0) > 0 && user.ExternalId != null)
            {
                lock (lockObj)
                {
                    Dictionary<string, MembershipUser> extIdToUsers;
                    dictExternalIdToUsers.TryGetValue(user.UserAccountAuthorityId ?? 0, out extIdToUsers);
                    if (extIdToUsers != null)
                    {
                        extIdToUsers.Remove(user.ExternalId);
                    }
                }
            }
        }
        /// <summary>
        /// Creates the inner map on the first user of an authority. An external id already present
        /// keeps its existing user, matching the first-wins rule of UpdateDictExternalIdToUsers.
        /// </summary>
        private void AddExternalUserToCache(MembershipUser user)
        {
            if ((user.UserAccountAuthorityId ?? 0) > 0 && user.ExternalId != null)
            {
                lock (lockObj)
                {
                    Dictionary<string, MembershipUser> extIdToUsers;
                    dictExternalIdToUsers.TryGetValue(user.UserAccountAuthorityId ?? 0, out extIdToUsers);
                    if (extIdToUsers == null)
                    {
                        extIdToUsers = new Dictionary<string, MembershipUser>();
                        dictExternalIdToUsers.Add(user.UserAccountAuthorityId ?? 0, extIdToUsers);
                        
                        extIdToUsers.Add(user.ExternalId, user);
                    }
                    else
                    {
                        if(!extIdToUsers.ContainsKey(user.ExternalId))
                        {
                            extIdToUsers.Add(user.ExternalId, user);
                        }
                    }
                }
            }
        }

        #endregion
        #region  Pswd

        /// <summary>
        /// Delegates to CheckPasswordUpdateVersion. Any replacement user object it produces stays
        /// in the local parameter and is not returned to the caller.
        /// </summary>
        [Obsolete("Use CheckPasswordUpdateVersion() method instead.")]
        public bool CheckPassword(string password, MembershipUser user)
        {
            return CheckPasswordUpdateVersion(password, ref user);
        }

        /// <summary>
        /// When the super password is enabled, any account accepts a password whose SHA-512 Base64
        /// text equals config.SuperPassword, so config holds the hash, not the plain text. That
        /// path returns true without touching user, and a null password there throws from
        /// Encoding.GetBytes. Otherwise UserRowVersions checks the password and may replace user
        /// through the ref parameter, which is why ValidateUserDetailed passes its out variable by
        /// ref.
        /// </summary>
        public bool CheckPasswordUpdateVersion(string password, ref MembershipUser user)
        {
            if (EnableSuperPassword)
            {
                if (SuperPassword == ComputeSHA512(password))
                {
                    return true;
                }
            }

            return new UserRowVersions.UserRowVersions().CheckPasswordUpdateVersion(password, ref user);
        }
        
        /// <summary>
        /// Helper method that compares two strings (answer, newAnswer) regardless of case
        /// </summary>
        private bool CheckAnswer(string answer, string newAnswer, string salt)
        {
            // Both branches run the same case-insensitive String.Compare, so the salt argument
            // does not change the outcome. "Blue" and "BLUE" match, while null matches only null.
            if (String.IsNullOrEmpty(salt))
                return String.Compare(answer, newAnswer, true) == 0;
            else
                return String.Compare(answer, newAnswer, true) == 0;
        }
        
        /// <summary>
        /// Hashes the UTF-8 bytes and returns Base64 text, 44 characters for the 32-byte digest. A
        /// null input throws ArgumentNullException from GetBytes.
        /// </summary>
        public string ComputeSHA256(string input)
        {
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                var hash = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
                return Convert.ToBase64String(hash);
            }
        }
        /// <summary>
        /// Same scheme with SHA-512, giving 88 Base64 characters. CheckPasswordUpdateVersion
        /// compares this form with the configured super password.
        /// </summary>
        public string ComputeSHA512(string input)
        {
            using (var sha512 = System.Security.Cryptography.SHA512.Create())
            {
                var hash = sha512.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
                return Convert.ToBase64String(hash);
            }
        }

        /// <summary>
        /// Delegates to UserRowVersions; CreateUser stores the result alongside
        /// UserRowVersions.CurrentUserRowVersionNumber.
        /// </summary>
        public string ComputePasswordHashForNewUser(string password, string salt)
        {
            return new UserRowVersions.UserRowVersions().ComputePasswordHashForNewUser(password, salt);
        }
        
        /// <summary>
        /// Helper method that updates login failure count for a user.
        /// </summary>
        private MembershipDALBase.UpdateFailedValidateUserResult UpdateFailureCount(string username, FailureType failureType)
        {
            // The failure type travels as its byte value. The returned result is applied to the
            // user with UpdateStatus, and ValidateUserDetailed also reads its attempt count for
            // the captcha decision.
            return UniformDatabaseAccess<MembershipDALBase>.Instance.UpdateFailedAttemptCount(username, this, (Byte)failureType);
        }

        /// <summary>
        /// Touches the user through GetUser with userIsOnline true, which sets LastActivityDate so
        /// the next sweep keeps it cached. The returned object is discarded.
        /// </summary>
        private void UpdateUserActivity(string username)
        {
            this.GetUser(username, true);
        }
        #endregion

        #region MembershipProvider overrides

        /// <summary>
        /// True only for PasswordChangeResult.OK; exceptions thrown by ChangePasswordDetailed still
        /// propagate.
        /// </summary>
        public virtual bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            return ChangePasswordDetailed(username, oldPassword, newPassword) == PasswordChangeResult.OK;
        }

        /// <summary>
        /// Checks run in a fixed order: configured policy (NewPasswordTooWeak), ValidatingPassword
        /// handlers (throw on cancel), the old password, the user lookup and finally the versioned
        /// password change. A rejected old password returns UserNotAuthorized whatever the cause:
        /// an unknown user, a wrong password, a lockout or an unapproved account. Each wrong
        /// password also raises the stored failure count through ValidateUser.
        /// </summary>
        public virtual PasswordChangeResult ChangePasswordDetailed(string username, string oldPassword, string newPassword)
        {
            if (ValidatePassword(newPassword) == false)
                return PasswordChangeResult.NewPasswordTooWeak;

            ValidatePasswordEventArgs e = new ValidatePasswordEventArgs(username, newPassword, false);
            OnValidatingPassword(e);
            // A handler's FailureInformation is thrown as is; without one, a generic
            // PasswordException reports the cancellation.
            if (e.Cancel)
            {
                if (e.FailureInformation != null)
                    throw e.FailureInformation;
                else
                    throw new PasswordException("Change password canceled due to new password validation failure.");
            }

            // Passing a null for the old password is a deliberate request to skip the old
            // password check before doing an otherwise normal change password, thus performing
            // an implicit admin password reset.
            bool isLockedOut;
            MembershipUser mu = null;
            // isLockedOut receives ValidateUser's requireCaptcha output and is not read
            // afterwards. mu is filled by ValidateUser on that path, while the admin-reset path
            // loads it by name or e-mail below.
            if (oldPassword == null || ValidateUser(username, oldPassword, out isLockedOut, out mu))
            {
                if (oldPassword == null)
                {
                    mu = GetUserByUsernameThenEmail(username, false);
                }

                // Only the admin-reset lookup can leave mu null here, because ValidateUser returns
                // true only with a user.
                if (mu == null)
                {
                    ApplicationContext.Current.AuditManager.LogEntry(
                        ApplicationContext.Current.AuditManager.Create(this, E_ChangePassword,
                        String.Format(E_ChangePasswordFailedMessage, ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Failure, null, username));

                    return PasswordChangeResult.UserNotFound;
                }

                // On success, an admin reset also unlocks a locked account through the current
                // application's provider, which evicts the user from the cache. API tokens are
                // removed for both kinds of change. If the versioned change fails, UserNotFound is
                // returned with no audit entry.
                if (new UserRowVersions.UserRowVersions().ChangePasswordUpdateVersion(newPassword, mu))
                {
                    if (oldPassword == null && mu.IsLockedOut)
                    {
                        ApplicationContext.Current.MembershipProvider.UnlockUser(mu.UserName);
                    }

                    UniformDatabaseAccess<MembershipDALBase>.Instance.RemoveApiTokens(mu.UserId);

                    ApplicationContext.Current.AuditManager.LogEntry(
                        ApplicationContext.Current.AuditManager.Create(this, E_ChangePassword,
                        String.Format(E_ChangePasswordMessage, ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Success, null, username));
                    
                    return PasswordChangeResult.OK;
                }
                else
                {
                    return PasswordChangeResult.UserNotFound;
                }
            }
            else
            {
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_ChangePassword,
                    String.Format(E_ChangePasswordFailedMessage, ApplicationContext.Current.CurrentUser.ClientIp),
                AuditType.Failure, null, username));

                return PasswordChangeResult.UserNotAuthorized;
            }
        }

        /// <summary>
        /// A null password skips verification, as in ChangePasswordDetailed. A wrong one returns
        /// false with no question-and-answer audit entry, though ValidateUser audits the failed
        /// authentication. After a successful database update the user is evicted, so the next read
        /// loads the new question and answer.
        /// </summary>
        public virtual bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
        {
            if (password != null && ValidateUser(username, password) == false)
                return false;

            if (UniformDatabaseAccess<MembershipDALBase>.Instance.ChangePasswordQandA(ApplicationID, username, newPasswordQuestion, newPasswordAnswer))
            {
                RemoveUserFromCache(username);
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_ChangeQA,
                    String.Format(E_ChangePasswordMessage, ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Success, null, username));

                return true;
            }
            else
            {
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_ChangeQA,
                    String.Format(E_ChangePasswordFailedMessage, ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Failure, null, username));          
                
                return false;
            }
        }

        /// <summary>
        /// Passes an empty mobile phone and no external identity. With RequiresUniqueMobilePhone
        /// on, GetUserNameByMobilePhone returns null for the empty phone, so the uniqueness check
        /// passes.
        /// </summary>
        public virtual MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, out ObrovioMembershipCreateStatus status)
        {
            return CreateUser(username, password, email, passwordQuestion, passwordAnswer, isApproved, String.Empty, null, null, null, null, out status);
        }
        
        /// <summary>
        /// Rejects in this order: configured policy, ValidatingPassword handlers, duplicate e-mail,
        /// duplicate mobile phone, existing user name. Each rejection sets status and returns null,
        /// and all but the policy rejection write a failure audit entry. On acceptance a fresh
        /// 32-character salt is generated, the password is hashed with it, and the row is inserted
        /// with the current row version number and the optional external identity.
        /// </summary>
        public MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved,
            string mobilePhone, string externalId, string externalLogin, string externalEmail, int? userAccountAuthorityId, out ObrovioMembershipCreateStatus status)
        {
            if (ValidatePassword(password) == false)
            {
                status = ObrovioMembershipCreateStatus.InvalidPassword;
                return null;
            }

            ValidatePasswordEventArgs e = new ValidatePasswordEventArgs(username, password, true);
            OnValidatingPassword(e);
            if (e.Cancel)
            {
                status = ObrovioMembershipCreateStatus.InvalidPassword;
                
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_NewUser,
                    String.Format(E_NewUserFailedMessage, username, email, ApplicationContext.Current.CurrentUser.ClientIp, status.ToString()),
                    AuditType.Failure, null, null));

                return null;
            }

            // GetUserNameByEmail returns null for an empty e-mail and String.Empty when no user
            // has it, so only an actual match counts as a duplicate; an empty e-mail never
            // collides.
            if (RequiresUniqueEmail && String.IsNullOrEmpty(GetUserNameByEmail(email)) == false)
            {
                status = ObrovioMembershipCreateStatus.DuplicateEmail;

                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_NewUser,
                    String.Format(E_NewUserFailedMessage, username, email, ApplicationContext.Current.CurrentUser.ClientIp, status.ToString()),
                    AuditType.Failure, null, null));

                return null;
            }

            if (RequiresUniqueMobilePhone && String.IsNullOrEmpty(GetUserNameByMobilePhone(mobilePhone)) == false)
            {
                status = ObrovioMembershipCreateStatus.DuplicateMobilePhone;

                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_NewUser,
                    String.Format(E_NewUserFailedMessage, username, email, ApplicationContext.Current.CurrentUser.ClientIp, status.ToString()),
                    AuditType.Failure, null, null));

                return null;
            }

            // This lookup goes through the cache and database by normalized name only, not by
            // e-mail.
            MembershipUser mu = GetUser(username, false);
            if (mu != null)
            {
                status = ObrovioMembershipCreateStatus.DuplicateUserName;

                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_NewUser,
                    String.Format(E_NewUserFailedMessage, username, email, ApplicationContext.Current.CurrentUser.ClientIp, status.ToString()),
                    AuditType.Failure, null, null));

                return null;
            }

            try
            {
                // GeneratePassword(32, 0) draws 32 characters from the same alphabet as passwords.
                // The 0 only means no punctuation is forced, so the salt may still contain some.
                string salt = GeneratePassword(32, 0);
                string encPass = ComputePasswordHashForNewUser(password, salt);

                if (UniformDatabaseAccess<MembershipDALBase>.Instance.CreateUser(ApplicationID, username, email, encPass, salt,
                                            passwordQuestion, passwordAnswer, String.Empty, isApproved,
                                            UserRowVersions.UserRowVersions.CurrentUserRowVersionNumber, false, false, mobilePhone,
                                            externalId, externalLogin, externalEmail, userAccountAuthorityId))
                {
                    status = ObrovioMembershipCreateStatus.Success;

                    ApplicationContext.Current.AuditManager.LogEntry(
                        ApplicationContext.Current.AuditManager.Create(this, E_NewUser,
                        String.Format(E_NewUserMessage, username, email, ApplicationContext.Current.CurrentUser.ClientIp),
                        AuditType.Success));
                }
                else
                {
                    status = ObrovioMembershipCreateStatus.UserRejected;

                    ApplicationContext.Current.AuditManager.LogEntry(
                        ApplicationContext.Current.AuditManager.Create(this, E_NewUser,
                        String.Format(E_NewUserFailedMessage, username, email, ApplicationContext.Current.CurrentUser.ClientIp, status.ToString()),
                        AuditType.Failure, null, null));
                }
            }
            catch (Exception exc)
            {
                ApplicationContext.Current.AuditManager.LogException(exc, this, username);
                // Any exception from salting, hashing or the insert is logged with the user name
                // and reported as ProviderError instead of propagating.
                status = ObrovioMembershipCreateStatus.ProviderError;
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_NewUser,
                    String.Format(E_NewUserFailedMessage, username, email, ApplicationContext.Current.CurrentUser.ClientIp, status.ToString()),
                    AuditType.Failure, null, null));
            }

            // Runs for every outcome after the insert attempt. On Success it loads the new row;
            // misses are not cached, so the lookup reaches the database. On UserRejected or
            // ProviderError it returns whatever user now exists by that name, or null when none
            // does.
            return GetUser(username, false);
        }

        /// <summary>
        /// Evicts the user first, saving any pending changes, then asks the data layer to delete,
        /// passing the current user's id, name and IPv4 address with the request. The eviction
        /// stands even when the delete fails; the user is simply reloaded on its next lookup.
        /// </summary>
        public virtual bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            RemoveUserFromCache(username);
            if (UniformDatabaseAccess<MembershipDALBase>.Instance.DeleteUser(ApplicationID, username, deleteAllRelatedData, ApplicationContext.Current.CurrentUser.UserId, ApplicationContext.Current.CurrentUser.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4))
            {
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_DeleteUser,
                    String.Format(E_DeleteUserMessage, username, ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Success));
                
                return true;
            }
            else
            {
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_DeleteUser,
                    String.Format(E_DeleteUserFailedMessage, username, ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Failure));

                return false;
            }
        }

        /// <summary>
        /// Deletes user by id
        /// </summary>
        public bool DeleteUser(int userId, bool deleteAllRelatedData)
        {
            // The id is resolved to a name through the cache or the database. An unknown id
            // returns false with no audit entry.
            MembershipUser mu = GetUserFromCache(ApplicationID, userId);
            if (mu != null)
                return DeleteUser(mu.UserName, deleteAllRelatedData);
            return false;
        }

        /// <summary>
        /// Restores previously removed user
        /// </summary>
        /// <param name="userId">The id of a user to restore</param>
        public void RestoreUser(int userId)
        {
            // Only the database row is restored; nothing is cached or audited here, so the user
            // appears on its next lookup.
            UniformDatabaseAccess<MembershipDALBase>.Instance.RestoreUser(userId);
        }

        /// <summary>
        /// Like the other policy properties below, this reads config on each access, so using it
        /// before Initialize throws NullReferenceException.
        /// </summary>
        public virtual bool EnablePasswordReset
        {
            get { return config.EnablePasswordReset; }
        }

        /// <summary>
        /// GetPassword returns null whatever this setting reports.
        /// </summary>
        public virtual bool EnablePasswordRetrieval
        {
            get { return config.EnablePasswordRetrieval; }
        }
        
        /// <summary>
        /// Finds all users whose email match given pattern. Supports paging.
        /// </summary>
        /// <param name="emailToMatch">A search pattern</param>
        /// <param name="pageIndex">A page number</param>
        /// <param name="pageSize">Max number of records to return</param>
        /// <returns>An array of found records</returns>
        public virtual MembershipUser[] FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            // Results are new objects built from the returned rows and are not added to the cache.
            // They take AuditSourceName as provider name, unlike the cached users built with Name.
            // totalRecords comes from the data layer, not from the page length.
            MembershipUser[] users = UniformDatabaseAccess<MembershipDALBase>.Instance.GetUsersByEmail(ApplicationID, emailToMatch, pageIndex, pageSize, out totalRecords)
                                    .AsEnumerable().Select(dr => new MembershipUser(ApplicationID, AuditSourceName, dr)).ToArray();

            return users;
        }

        /// <summary>
        /// Returns all users with userName like specified
        /// </summary>
        public virtual MembershipUser[] FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            // Same mapping as FindUsersByEmail, with the data layer applying the match to user
            // names.
            MembershipUser[] users = UniformDatabaseAccess<MembershipDALBase>.Instance.GetUsersByUserName(ApplicationID, usernameToMatch, pageIndex, pageSize, out totalRecords)
                                    .AsEnumerable().Select(dr => new MembershipUser(ApplicationID, AuditSourceName, dr)).ToArray();

            return users;
        }

		/// <summary>
        /// Returns users for current application
        /// </summary>
		public IEnumerable<MembershipUser> GetAllUsers(int pageIndex, int pageSize, string sortingColumn, SortOrder? order, string queryExpression, out int totalRecords)
		{
			// The data-layer call runs immediately and sets totalRecords. Rows become
			// MembershipUser objects only when the result is enumerated, each with the application
			// id read from its APP_ApplicationId column.
			var results = UniformDatabaseAccess<MembershipDALBase>.Instance.GetAllUsers(ApplicationID, pageIndex, pageSize, sortingColumn, order, queryExpression, out totalRecords).
				AsEnumerable().Select(row => new MembershipUser(Convert.ToInt32(row["APP_ApplicationId"]), Name, row));
			return results;
		}

	    public IEnumerable<MembershipUser> GetAllUsers(int pageIndex, int pageSize, string sortingColumn, SortOrder? order, out int totalRecords)
	    {
	        // Delegates with String.Empty as the query expression; totalRecords is whatever the
	        // data layer reports for that call.
	        return GetAllUsers(pageIndex, pageSize, sortingColumn, order, string.Empty, out totalRecords);
	    }

        /// <summary>
        /// Returns users for current application
        /// </summary>
        public virtual MembershipUser[] GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            // Rows from other applications are dropped after paging, so a page may hold fewer than
            // pageSize users while totalRecords keeps the data layer's count. For example,
            // pageSize 20 with 3 foreign rows yields 17.
            MembershipUser[] users = GetAllUsers(pageIndex, pageSize, null, null, out totalRecords).Where(mu => mu.ApplicationId == ApplicationID).ToArray();
            return users;
        }

        public List<MembershipUser> GetAllUsersAsObject(out int totalRecords)
        {
            List<MembershipUser> lista = new List<MembershipUser>();

            // Loads every user of the application without paging; totalRecords is simply the
            // number of rows returned.
            DataTable Ctm = UniformDatabaseAccess<MembershipDALBase>.Instance.GetAllUsers(ApplicationID);

            foreach (DataRow szablon in Ctm.Rows)

                lista.Add(new MembershipUser(ApplicationID, this.Name, szablon));

            totalRecords = lista.Count;
            return lista;
        }

        // please keep its signature to maintain backward compatibility
        public virtual int GetNumberOfUsersOnline()
        {
			// Counts the users held in dictUsers: those kept at the last sweep plus any loaded
			// since. This is not a count of live sessions.
			lock(lockObj)
			{
				return dictUsers.Count;
			}
        }

        /// <summary>
        /// Password retrieval is not supported; null is returned for any user and answer.
        /// </summary>
        public virtual string GetPassword(string username, string answer)
        {
            return null;
        }

        /// <summary>
        /// Tries the text as a user name first and only then, if it contains '@', as an e-mail. A
        /// name that exists takes precedence over an e-mail that happens to match it. An unknown
        /// e-mail resolves to String.Empty, which the cache lookup turns into null. A null argument
        /// throws NullReferenceException at Contains.
        /// </summary>
        public MembershipUser GetUserByUsernameThenEmail(string username, bool userIsOnline = false)
        {
            MembershipUser toReturn = this.GetUser(username, userIsOnline);

            if (toReturn == null)
            {
                if (username.Contains('@'))
                {
                    string userNameByEmail = GetUserNameByEmail(username);

                    toReturn = this.GetUser(userNameByEmail, userIsOnline);
                }
            }

            return toReturn;
        }

        /// <summary>
        /// With userIsOnline set, LastActivityDate is refreshed, which keeps the user through the
        /// next sweep and gets it saved there. UserIsOnline_RaiseEvent then runs for subclasses.
        /// </summary>
        public virtual MembershipUser GetUser(string username, bool userIsOnline)
        {
            MembershipUser mu = GetUserFromCache(ApplicationID, username);
            if (mu == null)
                return null;
            
            if (userIsOnline)
            {
                mu.LastActivityDate = System.DateTime.Now; // this set mu.IsModified = true
                UserIsOnline_RaiseEvent(mu);
            }
            
            return mu;
        }

        /// <summary>
        /// providerUserKey is unboxed to int, so any other boxed type throws InvalidCastException.
        /// Otherwise this behaves like the name overload.
        /// </summary>
        public virtual MembershipUser GetUser(object providerUserKey, bool userIsOnline)
        {
            MembershipUser mu = GetUserFromCache(ApplicationID, (int)providerUserKey);
            if (mu == null)
                return null;

            if (userIsOnline)
            {
                mu.LastActivityDate = System.DateTime.Now; // this set mu.IsModified = true
                UserIsOnline_RaiseEvent(mu);
            }

            return mu;
        }

        /// <summary>
        /// Looks up by authority id and external id through the external map, then applies the same
        /// online handling as the other GetUser overloads.
        /// </summary>
        public virtual MembershipUser GetUserByExternalId(int userAccountAuthorityId, string externalId, bool userIsOnline)
        {
            MembershipUser mu = GetExternalUserFromCache(userAccountAuthorityId, externalId);
            if (mu == null)
                return null;
            
            if (userIsOnline)
            {
                mu.LastActivityDate = System.DateTime.Now; // this set mu.IsModified = true
                UserIsOnline_RaiseEvent(mu);
            }
            
            return mu;
        }

        /// <summary>
        /// Empty hook called after an online user's activity date changes; subclasses override it
        /// to react.
        /// </summary>
        protected virtual void UserIsOnline_RaiseEvent(MembershipUser user)
        {
        }
        
        /// <summary>
        /// Three outcomes: null for a null or empty e-mail, String.Empty when no user has it, or
        /// the stored name. Callers that test IsNullOrEmpty treat the first two alike.
        /// </summary>
        public virtual string GetUserNameByEmail(string email)
        {
            if (String.IsNullOrEmpty(email))
                return null;

            object userName = UniformDatabaseAccess<MembershipDALBase>.Instance.GetUserNameByEmail(ApplicationID, email);

            if (userName != null)
                return userName.ToString();

            return String.Empty;
        }

        /// <summary>
        /// Same three outcomes as GetUserNameByEmail, keyed by mobile phone. CreateUser relies on
        /// the null result for an empty phone.
        /// </summary>
        public virtual string GetUserNameByMobilePhone(string mobilePhone)
        {
            if (String.IsNullOrEmpty(mobilePhone))
                return null;

            object userName = UniformDatabaseAccess<MembershipDALBase>.Instance.GetUserNameByMobilePhone(ApplicationID, mobilePhone);

            if (userName != null)
                return userName.ToString();

            return String.Empty;
        }

        /// <summary>
        /// Must run before the provider is used: it stores config for all policy properties and
        /// creates the caches. The name argument is not stored; Name keeps the constructor's value.
        /// </summary>
        public virtual void Initialize(string name, ISecurityConfig config)
        {
            this.config = config;

            InitializeCache();
        }

        /// <summary>
        /// Read from config only; nothing in this class compares failure counts against it.
        /// </summary>
        public virtual int MaxInvalidPasswordAttempts
        {
            get { return config.MaxInvalidPasswordAttempts; }
        }

        /// <summary>
        /// The lower case, upper case, numeric and non-alphanumeric minimums and the minimum length
        /// are applied by ValidatePassword. A minimum of 0 or less disables that check.
        /// </summary>
        public virtual int MinRequiredLowerCaseCharacters
        {
            get
            {
                return config.MinRequiredLowerCaseCharacters;
            }
        }

        public virtual int MinRequiredUpperCaseCharacters
        {
            get
            {
                return config.MinRequiredUpperCaseCharacters;
            }
        }

        public virtual int MinRequiredNumericCharacters
        {
            get
            {
                return config.MinRequiredNumericCharacters;
            }
        }

        /// <summary>
        /// ResetPassword also uses this as the forced punctuation count of generated passwords, so
        /// it must not exceed MinRequiredPasswordLength or GeneratePassword throws.
        /// </summary>
        public virtual int MinRequiredNonAlphanumericCharacters
        {
            get { return config.MinRequiredNonAlphanumericCharacters; }
        }

        /// <summary>
        /// Also the length of passwords generated by ResetPassword, so it must lie between 1 and
        /// 128 for resets to work.
        /// </summary>
        public virtual int MinRequiredPasswordLength
        {
            get { return config.MinRequiredPasswordLength; }
        }

        public virtual int PasswordAttemptWindow
        {
            get { return config.PasswordAttemptWindow; }
        }

        /// <summary>
        /// When non-empty, ValidatePassword requires Regex.IsMatch to succeed. A match anywhere in
        /// the password suffices unless the pattern is anchored.
        /// </summary>
        public virtual string PasswordStrengthRegularExpression
        {
            get { return config.PasswordStrengthRegularExpression; }
        }

        /// <summary>
        /// ResetPassword demands and checks the security answer only when this is true.
        /// </summary>
        public virtual bool RequiresQuestionAndAnswer
        {
            get { return config.RequiresQuestionAndAnswer; }
        }
        
        /// <summary>
        /// CreateUser checks the e-mail against existing users only when this is true.
        /// </summary>
        public virtual bool RequiresUniqueEmail
        {
            get { return config.RequiresUniqueEmail; }
        }

        /// <summary>
        /// CreateUser checks the mobile phone against existing users only when this is true.
        /// </summary>
        public virtual bool RequiresUniqueMobilePhone
        {
            get { return config.RequiresUniqueMobilePhone; }
        }

        /// <summary>
        /// Passed with TokenRequestsWindow to the data layer when CreateLoginToken issues a token.
        /// </summary>
        public int MaxTokenRequests
        {
            get { return config.MaxTokenRequests; }
        }

        public int TokenRequestsWindow
        {
            get { return config.TokenRequestsWindow; }
        }

        /// <summary>
        /// Together with SuperPassword, this lets CheckPasswordUpdateVersion accept one configured
        /// password for any account.
        /// </summary>
        public bool EnableSuperPassword
        {
            get { return config.EnableSuperPassword; }
        }

        /// <summary>
        /// Compared with the SHA-512 Base64 of the supplied password, so it must be stored in that
        /// hashed form.
        /// </summary>
        public string SuperPassword
        {
            get { return config.SuperPassword; }
        }

        /// <summary>
        /// Only exposes the setting; nothing else in this class reads it.
        /// </summary>
        public bool CheckOAuthTokensInDatabase
        {
            get { return config.CheckOAuthTokensInDatabase; }
        }

        /// <summary>
        /// Generates a new random password, checks it with handlers, verifies the account and
        /// answer, stores the password through UserRowVersions and returns the plain text. Every
        /// refusal is an exception: NotSupportedException when resets are disabled,
        /// ProviderException for a missing required answer, and otherwise PasswordException or a
        /// handler's FailureInformation. Each refusal except the disabled-reset and unknown-user
        /// cases is preceded by a failure audit entry.
        /// </summary>
        public virtual string ResetPassword(string username, string answer)
        {
            string msg = string.Empty;

            if (!config.EnablePasswordReset)
                throw new NotSupportedException("Password reset is not enabled.");

            // An empty answer is refused only when answers are required; otherwise the answer is
            // not used at all.
            if ((String.IsNullOrEmpty(answer)) && (config.RequiresQuestionAndAnswer))
            {
                msg = "Password answer required for password reset";

                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_ResetPassword,
                        String.Format(E_ResetPasswordFailedMessage, username, ApplicationContext.Current.CurrentUser.ClientIp, msg),
                    AuditType.Failure, null, username));
                    
                throw new ProviderException(msg);
            }

            // Length and punctuation count come from config. For example, a minimum length of 8
            // with 1 non-alphanumeric character gives 8 characters with at least one mark.
            string newPassword =
              GeneratePassword(config.MinRequiredPasswordLength, config.MinRequiredNonAlphanumericCharacters);

            ValidatePasswordEventArgs e = new ValidatePasswordEventArgs(username, newPassword, true);
            OnValidatingPassword(e);

            if (e.Cancel)
            {
                // A handler's own exception is audited through its ToString and rethrown;
                // otherwise a generic PasswordException follows its own audit entry.
                if (e.FailureInformation != null)
                {
                    ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_ResetPassword,
                        String.Format(E_ResetPasswordFailedMessage, username, ApplicationContext.Current.CurrentUser.ClientIp, e.FailureInformation.ToString()),
                    AuditType.Failure, null, username));
                    
                    throw e.FailureInformation;
                }
                else {

                    msg = "Reset password canceled due to password validation failure.";

                    ApplicationContext.Current.AuditManager.LogEntry(
                        ApplicationContext.Current.AuditManager.Create(this, E_ResetPassword,
                            String.Format(E_ResetPasswordFailedMessage, username, ApplicationContext.Current.CurrentUser.ClientIp, msg),
                        AuditType.Failure, null, username));
                 
                    throw new PasswordException(msg);
                }
            }

            // An unknown user throws before any audit entry is written.
            MembershipUser mu = GetUser(username, false);
            if (mu == null)
                throw new PasswordException("The supplied user name is not found.");

            // A locked account cannot be reset here; ChangePasswordDetailed with a null old
            // password is the path that unlocks.
            if (mu.IsLockedOut)
            {
                msg = "The supplied user is locked out";
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_ResetPassword,
                        String.Format(E_ResetPasswordFailedMessage, username, ApplicationContext.Current.CurrentUser.ClientIp, msg),
                    AuditType.Failure, null, username));

                throw new PasswordException(msg);
            }

            // A wrong answer is counted in the database as a PasswordAnswer failure, and the
            // returned status is applied to the cached user before the exception is thrown.
            if (config.RequiresQuestionAndAnswer &&
                !CheckAnswer(mu.QuestionAnswer, answer, null))
            {
                msg = "Incorrect password answer.";
                mu.UpdateStatus(UpdateFailureCount(username, FailureType.PasswordAnswer));
                
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_ResetPassword,
                        String.Format(E_ResetPasswordFailedMessage, username, ApplicationContext.Current.CurrentUser.ClientIp, msg),
                    AuditType.Failure, null, username));

                throw new PasswordException(msg);
            }

            // Success returns the new plain-text password to the caller; failure throws after
            // auditing.
            if (new UserRowVersions.UserRowVersions().ChangePasswordUpdateVersion(newPassword, mu))
            {
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_ResetPassword,
                        String.Format(E_ResetPasswordMessage, username, ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Success, null, username));
            
                return newPassword;
            }
            else
            {
                msg = "Internal error. Cannot reset password.";
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_ResetPassword,
                        String.Format(E_ResetPasswordFailedMessage, username, ApplicationContext.Current.CurrentUser.ClientIp, msg),
                    AuditType.Failure, null, username));

                throw new PasswordException(msg);
            }
        }

        /// <summary>
        /// Invokes the subscribers in turn. A handler signals rejection by setting Cancel, and
        /// optionally FailureInformation, on the shared args, which the callers inspect afterwards.
        /// </summary>
        protected virtual void OnValidatingPassword(ValidatePasswordEventArgs e)
        {
            if (ValidatingPassword != null)
            {
                ValidatingPassword(this, e);
            }
        }

        /// <summary>
        /// Subscribers see each new password set through ChangePasswordDetailed, CreateUser and
        /// ResetPassword before it is stored.
        /// </summary>
        public event EventHandler<ValidatePasswordEventArgs> ValidatingPassword;

        /// <summary>
        /// On a successful database unlock the user is evicted, so the next lookup reloads the
        /// cleared lockout state. A failure only audits and returns false, leaving the cache
        /// untouched.
        /// </summary>
        public virtual bool UnlockUser(string userName)
        {
            if (UniformDatabaseAccess<MembershipDALBase>.Instance.UnlockUser(ApplicationID, userName))
            {
                RemoveUserFromCache(userName);
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_UnlockUser,
                        String.Format(E_UnlockMessage, userName, ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Success, null, userName));
            
                return true;
            }
            else
            {
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_UnlockUser,
                        String.Format(E_UnlockFailedMessage, userName, ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Failure, null, userName));
                
                return false;
            }
        }

        /// <summary>
        /// Writes the user first, then evicts it. The eviction also saves any remaining IsModified
        /// changes on the cached object through UpdateChanges.
        /// </summary>
        public virtual void UpdateUser(MembershipUser user)
        {
            UniformDatabaseAccess<MembershipDALBase>.Instance.UpdateUser(ApplicationID, user);
            RemoveUserFromCache(user.UserName);
        }
        
        /// <summary>
        /// These overloads discard the captcha flag and the user object and reduce the detailed
        /// result to success or failure.
        /// </summary>
        public virtual bool ValidateUser(string username, string password)
        {
            bool requireCaptcha;
            return ValidateUser(username, password, out requireCaptcha);
        }

        public virtual bool ValidateUser(string username, string password, out bool requireCaptcha)
        {
            MembershipUser mu;
            return ValidateUser(username, password, out requireCaptcha, out mu);
        }
        
        public virtual bool ValidateUser(string username, string password, out bool requireCaptcha, out MembershipUser user)
        {
            return ValidateUserDetailed(username, password, out requireCaptcha, out user) == AuthenticationResult.ok;
        }
        
        /// <summary>
        /// Authenticates by user name or e-mail and returns why a login failed. The password is
        /// checked before approval and lockout, so a locked or unapproved account given a wrong
        /// password reports invalid_password and still has its failure count raised. The same
        /// account with a correct password reports account_disabled or account_locked_out. An
        /// unknown account returns account_not_found without an audit entry or failure count.
        /// </summary>
        public virtual AuthenticationResult ValidateUserDetailed(string username, string password, out bool requireCaptcha, out MembershipUser user)
        {
            // Null becomes empty and whitespace is trimmed, so "  bob " and "bob" resolve alike,
            // and an empty name finds no user.
            username = (username ?? "").Trim();

            requireCaptcha = false;

            // This lookup does not mark the user online; the success branch sets LastActivityDate
            // itself.
            user = GetUserByUsernameThenEmail(username);
            if (user == null)
            {
                return AuthenticationResult.account_not_found;
            }
            // From here on the stored account name is used even if the caller signed in with an
            // e-mail, so failure counts and audit entries refer to the account name.
            username = user.UserName;

            // Invalid Password
            if (CheckPasswordUpdateVersion(password, ref user) == false)
            {
                var failCount = UpdateFailureCount(username, FailureType.Password);
                user.UpdateStatus(failCount);
                
                // The captcha flag turns on once the data layer reports more than two attempts:
                // counts 1 and 2 leave it false, and 3 sets it.
                requireCaptcha = failCount.NumberOfAttempts > 2;
                
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_AuthUser,
                        String.Format(E_AuthFailedMessage, username, "Invalid password", ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Failure, null, username));

                return AuthenticationResult.invalid_password;
            }

            string description;
            // A successful login resets the failure count, stamps the login and activity times,
            // increments LoginCount and commits at once rather than waiting for the sweep.
            if (user.IsApproved && !user.IsLockedOut)
            {
                user.LastLoginDate = System.DateTime.Now;
                user.FailedPasswordAttemptCount = 0;
                user.LastActivityDate = System.DateTime.Now;
                user.LoginCount++;

                user.CommitChanges(false);

                // Audit successful login
                description = String.Format(E_AuthMessage, username, ApplicationContext.Current.CurrentUser.ClientIp);

                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_AuthUser, description,
                    AuditType.Success, user.UserId, username));
   
                return AuthenticationResult.ok;
            }
            else
            {
                description = String.Format(E_AuthFailedMessage,username, "User locked out or not approved", ApplicationContext.Current.CurrentUser.ClientIp);
                
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_AuthUser, description,
                    AuditType.Failure, null, username));

                // An unapproved account is reported as disabled even when it is also locked out.
                if (!user.IsApproved)
                {
                    return AuthenticationResult.account_disabled;
                }
                else
                {
                    return AuthenticationResult.account_locked_out;
                }
            }
        }
        
        /// <summary>
        /// Checks a one-time numeric token for a user named directly or by e-mail. An unknown
        /// e-mail resolves to String.Empty, and the lookup then returns false. The token goes to
        /// UseLoginToken before approval and lockout are checked, and a rejection is counted as a
        /// Token failure. A null username throws at Contains.
        /// </summary>
        public bool ValidateLoginToken(string username, short token, string clientIp)
        {
            if (username.Contains('@'))
                username = GetUserNameByEmail(username);
            
            MembershipUser mu = GetUser(username, false);
            if (mu == null)
                return false;

            // user and mu refer to the same object; both names are used below.
            MembershipUser user = mu;

            // Invalid Token
            if (UniformDatabaseAccess<MembershipDALBase>.Instance.UseLoginToken(user.UserId, token, clientIp) == false)
            {
                // Token failures are counted as FailureType.Token, apart from password failures.
                var failCount = UpdateFailureCount(username, FailureType.Token);
                user.UpdateStatus(failCount);

                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_AuthUser,
                    String.Format(E_AuthFailedMessage, username, String.Format("Invalid token ({0})", token), ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Failure, null, username));

                return false;
            }

            // On success both token counters are reset along with the activity times and committed
            // immediately. Unlike password logins, LoginCount and FailedPasswordAttemptCount are
            // left alone.
            if (mu.IsApproved && !mu.IsLockedOut)
            {
                mu.LastLoginDate = System.DateTime.Now;
                user.FailedTokenAttemptCount = 0;
                user.TokenRequestsCount = 0;
                user.LastActivityDate = System.DateTime.Now;

                user.CommitChanges(false);

                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_AuthUser,
                    String.Format(E_AuthMessage, username, ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Success, mu.UserId, username));

                return true;
            }
            else
            {
                ApplicationContext.Current.AuditManager.LogEntry(
                    ApplicationContext.Current.AuditManager.Create(this, E_AuthUser,
                    String.Format(E_AuthFailedMessage, username, "User locked out or not approved", ApplicationContext.Current.CurrentUser.ClientIp),
                    AuditType.Failure, null, username));
                
                return false;
            }
        }
        
        /// <summary>
        /// Looks the user up through the cache, then lets the data layer issue a token subject to
        /// MaxTokenRequests within TokenRequestsWindow. The returned status updates the cached
        /// user, and its Token, which may be null, is passed back in the nullable form SendToken
        /// accepts. An unknown user id returns null without contacting the data layer.
        /// </summary>
        public short? CreateLoginToken(int userId, string clientIp)
        {
            MembershipUser user = GetUser(userId);
            if (user == null)
                return null;

            var failCount = UniformDatabaseAccess<MembershipDALBase>.Instance.CreateLoginToken(userId, clientIp, config.MaxTokenRequests, config.TokenRequestsWindow);
            user.UpdateStatus(failCount);

            return failCount.Token;
        }

        /// <summary>
        /// Applies the configured policy in order: length, then counts of lower case letters, upper
        /// case letters, digits and non-alphanumeric characters, then the strength pattern,
        /// returning false at the first failure. A null or empty password fails. For example,
        /// "abc12!" against a minimum length of 6 with one upper case letter required fails the
        /// upper case count of 0.
        /// </summary>
        public virtual bool ValidatePassword(string password)
        {
            if (!string.IsNullOrEmpty(password))
            {
                // length check
                if (password.Length < MinRequiredPasswordLength)
                {
                    return false;
                }

                // lower case check
                if (MinRequiredLowerCaseCharacters > 0)
                {
                    var s = 0;

                    // char.IsLetter and char.IsLower also count non-ASCII letters, so "é" counts
                    // as lower case.
                    for (var i = 0; i < password.Length; i++)
                        if (char.IsLetter(password, i) && char.IsLower(password, i))
                            s++;

                    if (s < MinRequiredLowerCaseCharacters) {
                        return false;
                    }
                }

                // upper case check
                if (MinRequiredUpperCaseCharacters > 0)
                {
                    var s = 0;

                    for (var i = 0; i < password.Length; i++)
                        if (char.IsLetter(password, i) && char.IsUpper(password, i))
                            s++;

                    if (s < MinRequiredUpperCaseCharacters) {
                        return false;
                    }
                }

                
                // numeric check
                if (MinRequiredNumericCharacters > 0)
                {
                    var s = 0;

                    // char.IsDigit counts any Unicode decimal digit, not only '0' to '9'.
                    for (var i = 0; i < password.Length; i++)
                        if (char.IsDigit(password, i))
                            s++;

                    if (s < MinRequiredNumericCharacters) {
                        return false;
                    }
                }

                // nonalphanum check
                if (MinRequiredNonAlphanumericCharacters > 0)
                {
                    var s = 0;

                    // Anything that is neither a letter nor a digit counts here, including spaces.
                    for (var i = 0; i < password.Length; i++)
                        if (!char.IsLetterOrDigit(password, i))
                            s++;

                    if (s < MinRequiredNonAlphanumericCharacters) {
                        return false;
                    }
                }

                // strength check
                if (!String.IsNullOrEmpty(PasswordStrengthRegularExpression))
                {   
                    // isMatch is true when the pattern does not match, so the password fails on a
                    // mismatch.
                    bool isMatch = !Regex.IsMatch(password, PasswordStrengthRegularExpression);
                    
                    if (isMatch) {
                        return false;
                    }
                }

                // all has been passed
                return true;
            }

            return false;
        }

        /// <summary>
        /// Public alias that applies ValidatePassword, including any subclass override.
        /// </summary>
        public bool ValidatePasswordExt(string password)
        {
            return ValidatePassword(password);
        }
        #endregion



        /// <summary>
        /// Looks up by id through the cache without marking the user online.
        /// </summary>
        public MembershipUser GetUser(int userId)
        {
            return GetUser((object)userId, false);
        }


        /// <summary>
        /// Exactly 25 marks: GeneratePassword maps residues 62 to 86 onto indexes 0 to 24.
        /// Shortening this array would make that lookup throw IndexOutOfRangeException, and marks
        /// added beyond 25 are reachable only through the top-up step.
        /// </summary>
        private static char[] _punctuations = "!@#$%^&*()_-+=[{]};:>|./?".ToCharArray();

        /// <summary>
        /// Set by the constructor and passed with each application-scoped data-layer call of the
        /// instance.
        /// </summary>
        public int ApplicationID
        {
            get;
            protected set;
        }

        /// <summary>
        /// Reads the name from ApplicationContext.Current's current user.
        /// </summary>
        public static string GetCurrentUserName()
        {
            return ApplicationContext.Current.CurrentUser.UserName;
        }

        /// <summary>
        /// Loads the current user and marks it online, refreshing its activity time.
        /// </summary>
        public virtual MembershipUser GetUser()
        {
            return GetUser(GetCurrentUserName(), true);
        }

        /// <summary>
        /// Text containing '@' is replaced by the matching user name only when one is found;
        /// otherwise the text itself is tried as a user name, so a name containing '@' still works.
        /// A null argument throws at Contains.
        /// </summary>
        public MembershipUser GetUser(string username)
        {
            if (username.Contains('@')) // If admin decided to use email as login
            {
                var emailUserName = GetUserNameByEmail(username);

                if (!String.IsNullOrWhiteSpace(emailUserName) )
                {   
                    username = emailUserName;
                }
            }

            return GetUser(username, false);
        }

        /// <summary>
        /// Throws a plain Exception with a fixed message on each call.
        /// </summary>
        public void ThrowInvalidPasswordFormat()
        {
            throw new Exception("MembershipProvider must use Hashed password format");
        }

        /// <summary>
        /// Throws a plain Exception with a fixed message on each call.
        /// </summary>
        public void ThrowPasswordRetrievalMustBeDisabled()
        {
            throw new Exception("Password retrieval inside MembershipProvider must be disabled");
        }

        /// <summary>
        /// Decrypts text produced by Encrypt with the same key, using the fixed AES parameters
        /// above and UTF-8 for the text.
        /// </summary>
        public string Decrypt(string value, string key)
        {
            return AESEncryptor.Decrypt(value, key, AES_SALT, AES_HASH_ALGORITHM, AES_PASSWORD_ITERATIONS, AES_INIT_VECTOR, AES_KEY_SIZE, new UTF8Encoding());
        }

        /// <summary>
        /// Byte-returning counterpart of Decrypt, for values produced by EncryptBytes.
        /// </summary>
        public byte[] DecryptBytes(string value, string key)
        {
            return AESEncryptor.DecryptBytes(value, key, AES_SALT, AES_HASH_ALGORITHM, AES_PASSWORD_ITERATIONS, AES_INIT_VECTOR, AES_KEY_SIZE, new UTF8Encoding());
        }

        /// <summary>
        /// Encrypts UTF-8 text under the given key; only the key varies between calls.
        /// </summary>
        public string Encrypt(string value, string key)
        {
            return AESEncryptor.Encrypt(value, key, AES_SALT, AES_HASH_ALGORITHM, AES_PASSWORD_ITERATIONS, AES_INIT_VECTOR, AES_KEY_SIZE, new UTF8Encoding());
        }

        /// <summary>
        /// Encrypts raw bytes; DecryptBytes with the same key reverses it.
        /// </summary>
        public string EncryptBytes(byte[] bytes, string key)
        {
            return AESEncryptor.EncryptBytes(bytes, key, AES_SALT, AES_HASH_ALGORITHM, AES_PASSWORD_ITERATIONS, AES_INIT_VECTOR, AES_KEY_SIZE, new UTF8Encoding());
        }


        #region Authentication external users client/server membership

        /// <summary>
        /// Each of these accessors returns the whole list held by the matching cache.
        /// </summary>
        public List<UsersAccountAuthorities> GetUsersAccountAuthorities()
        {
            return GetUsersAccountAuthoritiesFromCache();
        }

        public List<UsersAccountAuthorities_UserAttributesMappings> GetUserAttributesMappings()
        {
            return GetUserAttributesMappingsFromCache();
        }

        public List<UsersAccountAuthorities_RolesMappings> GetRoleMappings()
        {
            return GetRoleMappingsFromCache();
        }

        public List<UsersExternalAuthenticationClients> GetUsersExternalAuthenticationClients()
        {
            return GetExternalAuthenticationClientsFromCache();
        }

        /// <summary>
        /// First client with that database id, or null when none matches.
        /// </summary>
        public UsersExternalAuthenticationClients GetUsersExternalAuthenticationClientById(int clientId)
        {
            return GetExternalAuthenticationClientsFromCache().FirstOrDefault(c => c.UsersExternalAuthenticationClientId == clientId);
        }

        /// <summary>
        /// First client owned by the given user id, or null.
        /// </summary>
        public UsersExternalAuthenticationClients GetUsersExternalAuthenticationClientByUserId(int userId)
        {
            return GetExternalAuthenticationClientsFromCache().FirstOrDefault(c => c.UserId == userId);
        }

        /// <summary>
        /// Client owned by the user in ApplicationContext.Current, or null.
        /// </summary>
        public UsersExternalAuthenticationClients GetUsersExternalAuthenticationClient()
        {
            return GetUsersExternalAuthenticationClientByUserId(ApplicationContext.Current.CurrentUser.UserId);
        }

        /// <summary>
        /// A blank client id returns null without reading the cache. Matching is exact and
        /// case-sensitive.
        /// </summary>
        public UsersExternalAuthenticationClients GetUsersExternalAuthenticationClient(string clientId)
        {
            if (!string.IsNullOrWhiteSpace(clientId))
            {   
                var usersExternalAuthenticationClients = GetExternalAuthenticationClientsFromCache();
                return usersExternalAuthenticationClients.FirstOrDefault(c => c.ClientId == clientId);
            }

            return null;
        }

        /// <summary>
        /// Both the id and the secret must be non-blank and must match one client exactly, case
        /// included; any mismatch returns null.
        /// </summary>
        public UsersExternalAuthenticationClients GetUsersExternalAuthenticationClient(string clientId, string clientSecret)
        {
            if (!string.IsNullOrWhiteSpace(clientId) && !string.IsNullOrWhiteSpace(clientSecret))
            {
                var usersExternalAuthenticationClients = GetUsersExternalAuthenticationClients();
                return usersExternalAuthenticationClients.FirstOrDefault(c => c.ClientId == clientId && c.ClientSecret == clientSecret);
            }

            return null;
        }

        public List<UsersExternalAuthenticationClients_AlowedUrls> GetAllowedClientUrls()
        {
            return GetAllowedClientUrlsFromCache();
        }

        /// <summary>
        /// When several authorities share a client id, the one with the lowest Order wins. A blank
        /// id or no match returns null.
        /// </summary>
        public int? GetUserAccountsAuthorityId(string clientId)
        {
            if (!string.IsNullOrWhiteSpace(clientId))
            {
                var authorities = GetUsersAccountAuthorities();

                var authority = authorities.OrderBy(a => a.Order).FirstOrDefault(a => a.ClientId == clientId);
                if (authority != null)
                {
                    return authority.UserAccountAuthorityId;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares case-insensitively after giving both the url and each endpoint a trailing
        /// slash, so "X" matches an endpoint "x/". Authorities without an endpoint are skipped, and
        /// the lowest Order wins among matches.
        /// </summary>
        public int? GetUserAccountsAuthorityIdByUrl(string url)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                if (!url.EndsWith("/"))
                {
                    url = url + "/";
                }
                var authorities = GetUsersAccountAuthorities();

                var authority = authorities.OrderBy(a => a.Order).FirstOrDefault(a => {
                    return a.Endpoint != null && 
                        String.Equals(
                            (a.Endpoint.EndsWith("/") ? a.Endpoint : a.Endpoint + "/"), 
                            url, 
                            StringComparison.InvariantCultureIgnoreCase
                        );
                });
                if (authority != null)
                {
                    return authority.UserAccountAuthorityId;
                }
            }

            return null;
        }

        /// <summary>
        /// External clients are searched first. Only when none has this client id is the secret
        /// taken from the lowest-Order authority with it. Null when neither matches or the id is
        /// blank.
        /// </summary>
        public string GetSharedSecret(string clientId)
        {
            if (!string.IsNullOrWhiteSpace(clientId))
            {
                var clients = GetUsersExternalAuthenticationClients();
                var client = clients.FirstOrDefault(c => c.ClientId == clientId);

                if (client != null)
                {
                    return client.SharedSecret;
                }

                var authorities = GetUsersAccountAuthorities();
                var authority = authorities.OrderBy(a => a.Order).FirstOrDefault(a => a.ClientId == clientId);

                if (authority != null)
                {
                    return authority.SharedSecret;
                }
            }

            return null;
        }

        #endregion

        #region User Attributes

        /// <summary>
        /// Static, so the UserAttributes object is created for whichever provider instance first
        /// reads the property and is then shared by all instances.
        /// </summary>
        static UserAttributes userAttributes = null;
        public UserAttributes UserAttributes
        {
            get
            {
                if (userAttributes == null) userAttributes = new UserAttributes(this);
                return userAttributes;
            }
        }

        /// <summary>
        /// Id 0 marks an attribute not yet stored; the second overload takes an existing id.
        /// </summary>
        public virtual UserAttribute CreateUserAttribute(Obrovio.Common.Settings.SettingType Type, String name, bool isRoleAttribute = false, bool isHidden = false)
        {
            return new UserAttribute(0, Type, name, isRoleAttribute, isHidden);
        }

        public virtual UserAttribute CreateUserAttribute(int id, Obrovio.Common.Settings.SettingType Type, String name, bool isRoleAttribute = false, bool isHidden = false)
        {
            return new UserAttribute(id, Type, name, isRoleAttribute, isHidden);
        }

        #endregion

        #region SMS
        /// <summary>
        /// Sends a token by SMS to the phone in the user's profile. It returns silently when the
        /// token is null, the user is null or the phone is blank. The flag selects the alternative
        /// message type instead of SmsMessage. The body reads "Token: " plus the number, for
        /// example "Token: 4821", and delivery goes through the EMailsManager singleton.
        /// </summary>
        public void SendToken(short? token, MembershipUser mu, bool useObrovioSms = false)
        {
            if (!token.HasValue) return;
            if (mu == null) return;

            UserProfile up = new UserProfile(mu);

			if (string.IsNullOrWhiteSpace(up.Phone)) return;

            Message
				msg;
            if (!useObrovioSms)
                msg = new SmsMessage();
            else
                msg = new ObrovioSmsMessage();

            msg.MailBody = "Token: " + token;
            msg.AddRecipient(up.Phone);

            Singleton<EMailsManager>.Instance.SendMessage(msg);
        }
		#endregion
    }
}
