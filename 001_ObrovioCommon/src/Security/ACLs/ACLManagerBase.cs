using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security.ACLs
{
    /// <summary>
    /// Common ACLManager class
    /// </summary>
    public class CommonACLManager : ACLManagerBase
	{
        /// <summary>
        /// Milliseconds between checks of the cache age.
        /// </summary>
        private const int msLoadCheckInterval = 2000;
		private Thread thLoad;

		public CommonACLManager()
		{
			// The base constructor has already run Load before this thread starts, so dtLastRead
			// is normally set.
			thLoad = new Thread(BackgroundJob);
			thLoad.Name			= "ACLManager";
			thLoad.IsBackground	= true;
			thLoad.Start();
		}

		/// <summary>
		/// Background job, loads acl's into structures
		/// </summary>
		private void BackgroundJob()
		{
			// Wait msLoadCheckInterval
			Thread.Sleep(msLoadCheckInterval);

            // dtLastRead is set only by a successful Load; this loop waits until the first load
            // has completed.
            while (!dtLastRead.HasValue)
			{
				// Wait msLoadCheckInterval until acl's are loaded in main thread
				Thread.Sleep(msLoadCheckInterval);
			}

			while (true)
			{
                Thread.Sleep(msLoadCheckInterval);
                // Reloads once the data is older than ACLCache seconds. With 30 s and 2 s checks,
                // a reload happens roughly 30 to 32 s after the last read.
                if (DateTime.Now.Subtract(dtLastRead.Value).TotalSeconds > ACLCache)
                {
                    try
                    {
                        // Exceptions are swallowed so the thread keeps running; dtLastRead stays
                        // unchanged, so the next tick retries.
                        this.Load();
                    }
                    catch { }
                }
			}
		}
	}

    /// <summary>
    /// Base abstract ACLManager class
    /// </summary>
    public abstract class ACLManagerBase : IACLManager
    {
        #region Events
        /// <summary>
        /// Event, raised, when ACL was saved
        /// </summary>
        public event EventHandler<ACLEventArgs> Saved;
        /// <summary>
        /// Event, raised, when ACL was deleted
        /// </summary>
        public event EventHandler<ACLEventArgs> Deleted;
        #endregion
        #region Fields
        /// <summary>
        /// Collection of ACLs
        /// </summary>
        protected Dictionary<Guid, ACL> acls;

        /// <summary>
        /// Collecion of Roles
        /// </summary>
        protected Dictionary<string, Role> roles;

        /// <summary>
        /// Datetime, when acl's were last read from the DB
        /// </summary>
        protected DateTime? dtLastRead;
        #endregion

        #region Properties

				#region DAL
				/// <summary>
				/// Data Access Layer class.
				/// Uses UniformDatabaseAccess singleton for thread-safety.
				/// To redifine DAL class, use inheritance.
				/// </summary>
				protected virtual ACLDALBase ACLDAL
				{
					get { return UniformDatabaseAccess<ACLDALBase>.Instance; }
				}

				/// <summary>
				/// Data Access Layer class.
				/// Uses UniformDatabaseAccess singleton for thread-safety.
				/// To redifine DAL class, use inheritance.
				/// </summary>
				protected virtual RoleDALBase RoleDAL
				{
					get { return UniformDatabaseAccess<RoleDALBase>.Instance; }
				}
				#endregion

				/// <summary>
        /// Gets application name
        /// </summary>
        public virtual string ApplicationName { get { return ApplicationContext.Current.MembershipProvider.ApplicationName; } }

        /// <summary>
        /// Gets application id
        /// </summary>
        public virtual int ApplicationID { get { return ApplicationContext.Current.MembershipProvider.ApplicationID; } }

        /// <summary>
        /// ACL cache time in seconds. Read freq foe ACLs.
        /// </summary>
        public virtual int ACLCache { get { return 30; } }
        #endregion
        #region Methods
        /// <summary>
        /// Reads acl's from DB
        /// </summary>
        protected void Load()
        {
            lock (locker)
            {
                // Passes the last read time and the existing dictionary, which the DAL fills;
                // roles is replaced as a whole.
                ACLDAL.GetACLs(this.dtLastRead, this.acls);
                roles = this.RoleDAL.GetRoles(this.ApplicationID);
                // Set only after both reads succeed, so a throw keeps the previous timestamp.
                this.dtLastRead = DateTime.Now;
            }
        }
        #endregion

        private readonly object locker = new object();

        /// <summary>
		/// ACLManagerBase constructor
		/// </summary>
		public ACLManagerBase()
		{
			// acls must exist before Load, which fills it.
			this.acls		= new Dictionary<Guid,ACL>();
			this.dtLastRead	= null;
			this.Load();
		}


        /// <summary>
        /// Gets acl by oblect type id and id
        /// </summary>
        /// <param name="objectTypeId">Object type</param>
        /// <param name="objectId">Object id</param>
        /// <returns>ACL which you search or null, if it doesn't exist</returns>
        public ACL this[byte objectTypeId, int objectId]
        {
            get 
            {
                lock (locker)
                {
                    // Linear scan; when several ACLs share the type and id, the first match is
                    // returned.
                    return acls.Values.FirstOrDefault(a => a.ObjectTypeId == objectTypeId && a.ObjectId == objectId);
                }
            }
        }

        /// <summary>
        /// Creates an ACL
        /// </summary>
        /// <param name="objectTypeId">Object type</param>
        /// <param name="objectId">Object id</param>
        /// <param name="userId">User id</param>
        /// <returns>Created ACL</returns>
        public ACL CreateACL(byte objectTypeId, int objectId, int userId)
        {
            // Not cached and not stored in the DB; Id stays null until the ACL is saved.
            ACL acl = new ACL(null, objectId, objectTypeId, DateTime.Now, 1, String.Empty, userId);
            return acl;
        }

        /// <summary>
        /// Raises Saved event, if nessesary, and invalidates old ACL
        /// </summary>
        /// <param name="acl">ACL</param>
        /// <param name="saveStatus">Status of save.</param>
        protected void SaveACL(ACL acl, ACLSaveStatus saveStatus)
        {
            SaveACL(acl, saveStatus, false);
        }

        /// <summary>
        /// Raises Saved event, if nessesary
        /// </summary>
        /// <param name="acl">ACL</param>
        /// <param name="saveStatus">Status of save.</param>
        /// <param name="enableEvents">Enables events. Events are raised, only when manual save was performed</param>
        private void SaveACL(ACL acl, ACLSaveStatus saveStatus, bool enableEvents)
        {
            ACLEventArgs e = new ACLEventArgs(acl, saveStatus);
            // Only NewACL and ACLUpdated change the cache and raise Saved; other statuses do
            // nothing. For NewACL, an instance already cached under the same id is kept.
            if (saveStatus == ACLSaveStatus.NewACL)
            {
                lock (locker)
                {
                    if (!acls.ContainsKey(acl.Id.Value))
                        acls.Add(acl.Id.Value, acl);
                }
                // Raised outside the lock, so handlers can call back into the manager.
                if (Saved != null)
                    Saved(this, e);
            }
            else if (saveStatus == ACLSaveStatus.ACLUpdated)
            {
                lock (locker)
                {
                    // acl.Id must have a value here; the indexer adds or replaces the entry.
                    acls[acl.Id.Value] = acl;
                }
                if (Saved != null)
                    Saved(this, e);
            }
        }

        /// <summary>
        /// Saves or updates an ACL
        /// </summary>
        /// <param name="acl">ACL to save or update</param>
        public void SaveACL(ACL acl)
        {
            // The DB save runs first, and the cache is updated according to the status the DAL
            // returns.
            ACLSaveStatus status =
                ACLDAL.SaveACL(acl);
            SaveACL(acl, status, true);
        }

		/// <summary>
		/// Invalidates old ACL
		/// </summary>
		/// <param name="aclId">Old ACL id</param>
		protected void RemoveACL(Guid aclId)
		{
			if (acls.ContainsKey(aclId))
			{
				acls.Remove(aclId);
			}
		}

		/// <summary>
		/// Removes ACL
		/// </summary>
		/// <param name="acl">ACL to remove</param>
		/// <returns>true, if operation succeded, otherwise false</returns>
		public bool RemoveACL(ACL acl)
		{
			if (acl.Id.HasValue)
			{
				bool success = false;
                lock (locker)
				{
					// The DB delete runs only for a cached ACL; otherwise nothing is deleted and
					// false is returned.
					if (acls.ContainsKey(acl.Id.Value))
					{
						ACLDAL.DeleteACL(acl.Id.Value);
						success = acls.Remove(acl.Id.Value);
					}
				}
				if (success)
				{
					// Deleted is raised outside the lock, with status Unknown.
					ACLEventArgs e = new ACLEventArgs(acl, ACLSaveStatus.Unknown);
					if (Deleted != null)
						Deleted(this, e);
				}
				return success;
			}
			else
				return false;
		}


        /// <summary>
        /// Gets ACL Entry, based on User Id, Application name and Object id
        /// </summary>
        /// <param name="objectTypeId">Object type</param>
        /// <param name="objectId">Object id</param>
        /// <param name="applicationId">Application id</param>
        /// <param name="userRoleId">User role id</param>
        /// <param name="ACLEntry">ACL Entry</param>
        /// <returns>true, if there is ACL for this object, false, is there is no ACL for this object</returns>
        public bool GetACLEntry(byte objectTypeId, int objectId, byte applicationId, int userRoleId, out ACLEntry ACLEntry)
        {
            // Default deny: with no ACL the method returns false, and with an ACL but no entry for
            // the role it returns true; in both cases the result is DefaultNoAccess.
            ACLEntry = ACLEntry.DefaultNoAccess;
            ACL acl = this[objectTypeId, objectId];
            if (acl != null)
            {
                ACLEntry entry = acl[applicationId, userRoleId];
                if (entry != null)
                {
                    ACLEntry = entry;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

		/// <summary>
		/// Gets ACL Entry, based on User Id, Application name and Object id using summed 
		/// access for all roles
		/// </summary>
		/// <param name="objectTypeId">Object type</param>
		/// <param name="objectId">Object id</param>
		/// <param name="applicationId">Application id</param>
		/// <param name="userRolesId">User role ids</param>
		/// <param name="ACLEntry">ACL Entry</param>
		/// <returns>true, if there is ACL for this object, false, is there is no ACL for this object</returns>
		public bool GetACLEntry(byte objectTypeId, int objectId, byte applicationId, int[] userRolesId, out ACLEntry ACLEntry)
		{
			List<ACLEntry> entries = new List<ACLEntry>();
			ACL acl = this[objectTypeId, objectId];
			ACLEntry = ACLEntry.DefaultNoAccess;
			if (acl != null)
			{
				foreach (int roleId in userRolesId)
				{
					ACLEntry entry = acl[applicationId, roleId];
					if (entry != null)
						entries.Add(entry);
				}
				if (entries.Count > 0)
				{
					// Folding with & gives the same result as Sum over all entries, and roles
					// without entries are ignored. Example: role 1 Allowed and role 2 NotAllowed
					// give NotAllowed.
					ACLEntry = entries[0];
					for (int i = 1; i < entries.Count; ++i)
						ACLEntry = ACLEntry & entries[i];
				}
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Gets ACL Entry list, based on User Id, Application name and Object id using summed 
		/// access for all roles
		/// </summary>
		/// <param name="objectTypeId">Object type</param>
		/// <param name="objectId">Object id</param>
		/// <param name="applicationId">Application id</param>
		/// <param name="userRolesId">User role id</param>
		/// <param name="ACLEntries">ACL Entries</param>
		/// <returns>true, if there is ACL for this object, false, is there is no ACL for this object</returns>
		public bool GetACLEntries(byte objectTypeId, int objectId, byte applicationId, int[] userRolesId, out ACLEntry[] ACLEntries)
		{
			List<ACLEntry> entries = new List<ACLEntry>();
			ACL acl = this[objectTypeId, objectId];
			ACLEntries = null;
			if (acl != null)
			{
				foreach (int roleId in userRolesId)
				{
					ACLEntry entry = acl[applicationId, roleId];
					if (entry != null)
					{
						entries.Add(entry);
					}
				}
				// When the ACL exists, the array is never empty.
				if (entries.Count == 0)
					entries.Add(ACLEntry.DefaultNoAccess);
				ACLEntries = entries.ToArray();
				return true;
			}
			else
				return false;
		}

        /// <summary>
        /// Gets ACL Entry, based on User Id, Application name and Object id
        /// </summary>
        /// <param name="objectTypeId">Object type</param>
        /// <param name="objectId">Object id</param>
        /// <param name="applicationId">Application id</param>
        /// <param name="userRoleName">User role name</param>
        /// <param name="ACLEntry">ACL Entry</param>
        /// <returns>true, if there is ACL for this object, false, is there is no ACL for this object</returns>
        public bool GetACLEntry(byte objectTypeId, int objectId, byte applicationId, string userRoleName, out ACLEntry ACLEntry)
        {
            Role role;
            // An unknown name gives role id 0, the same id used for "Anonymous".
            roles.TryGetValue(userRoleName, out role);

            return this.GetACLEntry(objectTypeId, objectId, applicationId, role != null ? role.RoleId : 0, out ACLEntry);
        }

		/// <summary>
		/// Gets ACL Entry, based on User Id, Application name and Object id
		/// </summary>
		/// <param name="objectTypeId">Object type</param>
		/// <param name="objectId">Object id</param>
		/// <param name="applicationId">Application id</param>
		/// <param name="userRolesNames">User role names</param>
		/// <param name="ACLEntry">ACL Entry</param>
		/// <returns>true, if there is ACL for this object, false, is there is no ACL for this object</returns>
		public bool GetACLEntry(byte objectTypeId, int objectId, byte applicationId, string[] userRolesNames, out ACLEntry ACLEntry)
        {
            return this.GetACLEntry(objectTypeId, objectId, applicationId, GetRolesIds(userRolesNames), out ACLEntry);
        }

		/// <summary>
		/// Gets ACL Entries, based on User Id, Application name and Object id
		/// </summary>
		/// <param name="objectTypeId">Object type</param>
		/// <param name="objectId">Object id</param>
		/// <param name="applicationId">Application id</param>
		/// <param name="userRolesNames">User role names</param>
		/// <param name="ACLEntries">ACL Entries</param>
		/// <returns>true, if there is ACL for this object, false, is there is no ACL for this object</returns>
		public bool GetACLEntries(byte objectTypeId, int objectId, byte applicationId, string[] userRolesNames, out ACLEntry[] ACLEntries)
		{
			return this.GetACLEntries(objectTypeId, objectId, applicationId, GetRolesIds(userRolesNames), out ACLEntries);
		}

        private int[] GetRolesIds(string[] userRolesNames)
        {
            // Names with no matching role are dropped; "Anonymous" always adds id 0.
            List<int> ids = roles.Where(kvp => userRolesNames.Contains(kvp.Key)).Select(r => r.Value.RoleId).ToList();
            if (userRolesNames.Contains("Anonymous"))
                ids.Add(0);

            return ids.ToArray();
        }
	}
}
