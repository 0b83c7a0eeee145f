/*
 * Manages roles and user-role membership for one application, sends storage to the role data layer
 * and keeps two process-wide caches behind one lock. The role map, keyed by name, is reloaded in
 * full once it is 60 seconds old. Per-user role id lists are loaded on demand by lowercased
 * username, and that whole map is discarded every two minutes. Membership changes write to the
 * database, drop each affected user's entry, log one audit entry per user and role, then expire
 * both caches. Initialize supplies the config whose ApplicationName the first ApplicationID lookup
 * needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Obrovio.Common.Security;
using Obrovio.Common.DAL;
using Obrovio.Common.Security.Auditing;
using System.Data.SqlTypes;

namespace Obrovio.Common.Security
{
    public class RoleProvider
         : IAuditable
    {
        #region Properties

        /// <summary>
        /// Both expiry times start in the past, so the first read of either cache loads from the
        /// database.
        /// </summary>
        private static DateTime dateRolesExpires = DateTime.Now.AddMinutes(-1);
        private static Dictionary<string, Role> dictRoles = new Dictionary<string, Role>();
        private static DateTime dateRolesForUserExpires = DateTime.Now.AddMinutes(-1);
        private static Dictionary<string, List<int>> dictRolesForUser = new Dictionary<string, List<int>>();

        /// <summary>
        /// Guards both caches, their expiry times and the application id. Monitor locks are
        /// reentrant, so CachedGetRoles can read ApplicationID while it already holds this lock.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Fetched once per process by ApplicationName into the static applicationId, so every
        /// instance shares the first value found.
        /// </summary>
        private int ApplicationID
        {
            get
            {
                lock (lockObj)
                {
                    if (!applicationId.HasValue)
                        applicationId = UniformDatabaseAccess<MembershipDALBase>.Instance.GetApplicationId(ApplicationName);

                    return applicationId.Value;
                }
            }
        }

        #endregion

        #region Public Methods

        public virtual void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            #region prep

            // This query is lazy, so the lookup runs again for each username enumerated below. An
            // unknown role name maps to id 0.
            IEnumerable<int> roleIDs = roleNames.Select(roleName => CachedGetRoleId(roleName));

            #region listing of username/roleId pairs

            // Builds the cross product: users a and b with roles r1 and r2 give (a,r1), (a,r2),
            // (b,r1) and (b,r2). Aggregate has no seed, so usernames must be non-empty or it
            // throws InvalidOperationException.
            var query = usernames.Select(username => roleIDs.Select(roleId => new KeyValuePair<string, int>(username, roleId)))
                                    .Aggregate((x, y) => x.Concat(y));

            #endregion

            var pairs = query.ToArray();

            #endregion

            UniformDatabaseAccess<RoleDALBase>.Instance.AddUsersToRoles(ApplicationID, pairs);

            #region audit entry

            // Runs only after the database call has returned. Each entry names the current user as
            // the actor and the affected username as the item.
            foreach (string username in usernames)
            {
                CachedExpireUser(username);
                foreach (string roleName in roleNames)
                    ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(this, ApplicationContext.Current.CurrentUser.UserName, E_AddedToRole, string.Format(E_AddedToRoleMessage, roleName), AuditType.Success, null, username));
            }

            #endregion


            // Forces both the role map and the whole per-user map to reload on their next read.
            ExpireCache();
        }
        public virtual string ApplicationName
        {
            get { return config.ApplicationName; }
            // The name comes only from the config given to Initialize.
            set { throw new NotSupportedException(); }
        }
        public virtual void CreateRole(string roleName)
        {
            CreateRole(roleName, string.Empty, string.Empty);
        }
        /// <summary>
        /// A role id above zero means the row was created. The new role goes straight into the
        /// cached map without a reload, and Dictionary.Add throws ArgumentException if the map
        /// already holds that name. Any other id returns null.
        /// </summary>
        public Role CreateRole(string roleName, string description, string activeDirectoryGroupName)
        {
            int roleId = UniformDatabaseAccess<RoleDALBase>.Instance.CreateRole(ApplicationID, roleName, description, activeDirectoryGroupName);

            if (roleId > 0)
            {
                Role role = new Role(roleId, roleName, (byte)ApplicationID, description, string.Empty, 0, new Dictionary<string, RoleAttribute>());
                dictRoles.Add(role.Name, role);
                return role;
            }
            else
                return null;
        }
        public virtual bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            bool deleted = UniformDatabaseAccess<RoleDALBase>.Instance.DeleteRole(ApplicationID, roleName, throwOnPopulatedRole);

            // Drops only this name from the cached map; the other roles stay until their 60
            // seconds run out.
            if (deleted)
                CachedExpireRole(roleName);

            return deleted;
        }
        public virtual bool DeleteRole(int roleId, bool throwOnPopulatedRole)
        {
            // Resolves the id through the cached role map, so an id missing from the cache returns
            // false without calling the database.
            var roleNames = CachedGetRoleNames(new int[] { roleId });

            if (roleNames.Count() > 0)
                return DeleteRole(roleNames.FirstOrDefault(), throwOnPopulatedRole);
            else
                return false;
        }
        public virtual string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            var roleId = CachedGetRoleId(roleName);

            return UniformDatabaseAccess<RoleDALBase>.Instance.GetUsersInRole(ApplicationID, roleId, usernameToMatch);
        }
        public virtual string[] GetAllRoles()
        {
            return CachedGetRoles().Select(kvp => kvp.Key).ToArray();
        }
        public string[] GetRolesWithoutActiveDirectoryGroupName()
        {
            // Whitespace-only group names count as empty.
            return CachedGetRoles().Where(r => string.IsNullOrWhiteSpace(r.Value.ActiveDirectoryGroupName)).Select(r => r.Key).ToArray();
        }
        public virtual Role[] GetAllRolesAsObject()
        {
            return CachedGetRoles().Select(kvp => kvp.Value).ToArray();
        }
        public virtual string[] GetRolesForUser(string username)
        {
            IEnumerable<int> roleIDs = CachedGetRolesForUser(username);

            return CachedGetRoleNames(roleIDs);
        }
        public string[] GetUsersInRole(string roleName)
        {
            return FindUsersInRole(roleName, null);
        }
        public virtual void Initialize(string name, ISecurityConfig config)
        {
            this.config = config;

            InitializeCache();
        }
        public virtual bool IsUserInRole(string username, string roleName)
        {
            var roleId = CachedGetRoleId(roleName);

            // An unknown role name gives id 0, which is then looked up in the user's cached role
            // id list.
            return CachedGetRolesForUser(username).Contains(roleId);
        }
        public virtual void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            #region prep

            IEnumerable<int> roleIDs = roleNames.Select(roleName => CachedGetRoleId(roleName));

            #region listing of username/roleId pairs

            var query = usernames.Select(username => roleIDs.Select(roleId => new KeyValuePair<string, int>(username, roleId)))
                                    .Aggregate((x, y) => x.Concat(y));

            #endregion

            var pairs = query.ToArray();

            #endregion

            UniformDatabaseAccess<RoleDALBase>.Instance.RemoveUsersFromRoles(ApplicationID, pairs);

            #region audit entry

            foreach (string username in usernames)
            {
                CachedExpireUser(username);
                foreach (string roleName in roleNames)
                    ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(this, ApplicationContext.Current.CurrentUser.UserName, E_RemovedFromRole, string.Format(E_RemovedFromRoleMessage, roleName), AuditType.Success, null, username));
            }

            #endregion

            ExpireCache();
        }
        public virtual bool RoleExists(string roleName)
        {
            return CachedGetRoles().ContainsKey(roleName);
        }
        public virtual string[] GetRoleNames(params int[] roleIDs)
        {
            return CachedGetRoleNames(roleIDs);
        }
        public virtual void UpdateRole(Role role)
        {
            // Sends only attributes flagged modified, as Attribute elements with Id, Value and the
            // attribute type as a byte in DataType. A role with no changed attributes still sends
            // an empty Attributes element.
            XElement attributesNode = new XElement("Attributes",
                role.RoleAttributes.Where(ua => ua.IsModified).Select(ua =>
                    new XElement("Attribute", new XAttribute("Id", ua.Attribute.Id), new XAttribute("Value", ua.ToString()), new XAttribute("DataType", (byte)ua.Attribute.Type))
                ));

            UniformDatabaseAccess<RoleDALBase>.Instance.UpdateRole(role.RoleId, role.Name, role.Description, role.ActiveDirectoryGroupName, new SqlXml(attributesNode.CreateReader()));

            // Cleared only after the database call returns, so a failed update leaves the role
            // flagged for a later UpdateChanges.
            role.IsModified = false;

        }
        public virtual Role GetRole(int roleId)
        {
            // Scans the cached roles one by one and returns null when no role has this id.
            return CachedGetRoles().Values.ToList().FirstOrDefault(r => r.RoleId == roleId);
        }
        public virtual Role GetRole(string name)
        {
            Role result;

            if (CachedGetRoles().TryGetValue(name, out result))
                return result;

            return null;
        }

        #endregion

        #region Private Methods

        private ISecurityConfig config;

        private void InitializeCache()
        {
        }
        public void ExpireCache()
        {
            lock (lockObj)
            {
                // Putting both expiries a second in the past makes the next CachedGetRoles or
                // CachedGetRolesForUser call reload.
                dateRolesExpires = DateTime.Now.AddSeconds(-1);
                dateRolesForUserExpires = DateTime.Now.AddSeconds(-1);
            }
        }

        private void CachedExpireRole(string name)
        {
            lock (lockObj)
            {
                if (dictRoles.ContainsKey(name))
                    dictRoles.Remove(name);
            }
        }
        private void CachedExpireUser(string username)
        {
            // Keys are lowercased here and in CachedGetRolesForUser, so the case of a username
            // does not matter.
            username = username.ToLower();

            lock (lockObj)
            {
                if (dictRolesForUser.ContainsKey(username))
                    dictRolesForUser.Remove(username);
            }
        }
        private int CachedGetRoleId(string roleName)
        {
            Role result;

            if (CachedGetRoles().TryGetValue(roleName, out result))
                return result.RoleId;

            return 0;
        }
        private string[] CachedGetRoleNames(IEnumerable<int> roleIDs)
        {
            // An empty id list returns early and cannot trigger a role reload. Otherwise ids
            // missing from the cache are left out of the result.
            if (roleIDs.Count() == 0)
                return new string[0];
            else
                return CachedGetRoles().Where(pair => roleIDs.Contains(pair.Value.RoleId)).Select(pair => pair.Key).ToArray();
        }
        private Dictionary<string, Role> CachedGetRoles()
        {
            lock (lockObj)
            {
                // Swaps in a fresh map from the database and keeps it for 60 seconds. Callers
                // receive this same dictionary object.
                if (DateTime.Now >= dateRolesExpires)
                {
                    dictRoles = UniformDatabaseAccess<RoleDALBase>.Instance.GetRoles(ApplicationID);
                    dateRolesExpires = DateTime.Now.AddSeconds(60);
                }

                return dictRoles;
            }
        }
        private List<int> CachedGetRolesForUser(string username)
        {
            username = username.ToLower();
            lock (lockObj)
            {
                // Discards the whole per-user map every two minutes instead of refreshing it;
                // entries then refill one user at a time.
                if (DateTime.Now >= dateRolesForUserExpires)
                {
                    dictRolesForUser
                        = new Dictionary<string, List<int>>();

                    dateRolesForUserExpires = DateTime.Now.AddMinutes(2);
                }

                List<int> result;

                if (dictRolesForUser.TryGetValue(username, out result))
                    return result;

                // On a cache miss this database call runs while the lock is held, so other cache
                // readers wait for it.
                result = UniformDatabaseAccess<RoleDALBase>.Instance.GetRolesForUser(ApplicationID, username);
                dictRolesForUser.Add(username, result);

                return result;
            }
        }
        public void UpdateChanges()
        {
            // Copies the modified roles to a list before the loop, then writes each through
            // UpdateRole, which clears its flag.
            foreach (Role r in dictRoles.Values.Where(r => r.IsModified).ToList())
            {
                UpdateRole(r);
            }
        }

        #endregion

        #region IAuditable Members

        private static int? applicationId = null;

        private const string E_AddedToRole = "Added to role";
        private const string E_AddedToRoleMessage = "User has been added to role '{0}'.";

        private const string E_RemovedFromRole = "Removed from role";
        private const string E_RemovedFromRoleMessage = "User has been removed from role '{0}'.";

        /// <summary>
        /// Uses the runtime type name, so a subclass reports its own name.
        /// </summary>
        public string AuditSourceName
        {
            get { return this.GetType().Name; }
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
