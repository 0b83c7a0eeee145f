/*
 * Holds one role's six permission states on an access-control list, reads and writes them as XML
 * attributes, and merges several entries into one. For each permission, the Check methods merge a
 * set of entries so that any NotAllowed wins; otherwise any Allowed gives Allowed; otherwise the
 * result is NotSet. Sum and the & operator build a new detached entry from those merged states,
 * and ACLManagerBase uses them to fold a user's roles into one result. Property setters mark the
 * entry modified, and every constructor clears that flag. ACLEventArgs carries an ACL and its save
 * status to the manager's Saved and Deleted handlers.
 */
using System.Xml;
using System.ComponentModel.DataAnnotations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrovio.Common.Security.ACLs
{
    /// <summary>
    /// Permission class
    /// </summary>
    [Serializable]
    public class ACLEntry
    {
        #region XML constants
        /// <summary>
        /// These are the element and attribute names used by Export and by the XML constructor;
        /// both sides must use the same strings for a round trip.
        /// </summary>
        private const String XmlElementAclEntry								= "ACLEntry";
        private const String XmlAttributeRoleId								= "RoleId";
        private const String XmlAttributeRoleName                           = "RoleName";
		private const String XmlAttributeSecurity							= "Security";
        private const String XmlAttributeCanAccess							= "CanAccess";
        private const String XmlAttributeCanWrite							= "CanWrite";
        private const String XmlAttributeCanDelete							= "CanDelete";
        private const String XmlAttributeCanChangePermissions				= "CanChangePermissions";
        private const String XmlAttributeCanCreateSubObjects				= "CanCreateSubObjects";
		private const String XmlAttributeCanChangeSettings					= "CanChangeSettings";

        #endregion

        #region Fields
        /// <summary>
        /// Association with ACL
        /// </summary>
        ACL acl;

        /// <summary>
        /// Permission id
        /// </summary>
        Guid? id;

        /// <summary>
        /// User role id
        /// </summary>
        Int32 userRoleId;

		/// <summary>
		/// The other constructors assign every state. The XML constructor leaves a state null when
		/// its attribute is missing or is not a byte.
		/// </summary>
		ACLSecurityState canAccess;
		ACLSecurityState canWrite;
		ACLSecurityState canDelete;
		ACLSecurityState canChangePermissions;
		ACLSecurityState canCreateSubObjectes;
		ACLSecurityState canChangeSettings;

        /// <summary>
        /// Flag, that entry was changed(or not changed)
        /// </summary>
        private Boolean isModified;

		/// <summary>
		/// These are the lazily created shared instances behind Default and DefaultNoAccess.
		/// </summary>
		private static ACLEntry defaultACLEntry;
		private static ACLEntry defaultNoAccessACLEntry;

        /// <summary>
        /// Clears class 
        /// </summary>
        public ACLEntry()
        {
			// All states start as NotSet, so the entry neither grants nor denies anything in the
			// Check methods until it is set.
			acl						= null;
			id						= null;
			userRoleId				= 0;
			canAccess				= ACLSecurityState.NotSet;
			canWrite				= ACLSecurityState.NotSet;
			canDelete				= ACLSecurityState.NotSet;
			canChangePermissions	= ACLSecurityState.NotSet;
			canCreateSubObjectes	= ACLSecurityState.NotSet;
			canChangeSettings		= ACLSecurityState.NotSet;
            isModified				= false;
        }

        /// <summary>
        /// Builds a detached entry with no ACL and no id, using the states as given.
        /// </summary>
        public ACLEntry(Int32 userRoleId, ACLSecurityState canAccess, ACLSecurityState canWrite, ACLSecurityState canDelete, 
            ACLSecurityState canChangePermissions, ACLSecurityState canCreateSubObjectes, 
            ACLSecurityState canChangeSettings)
        {
			acl						= null;
			id						= null;
			this.userRoleId			= userRoleId;
			this.canAccess			= canAccess;
			this.canWrite			= canWrite;
			this.canDelete			= canDelete;
			this.canChangePermissions = canChangePermissions;
			this.canCreateSubObjectes = canCreateSubObjectes;
			this.canChangeSettings	= canChangeSettings;
            isModified				= false;
        }

        /// <summary>
        /// Each nullable flag goes through ACLSecurityState: true becomes Allowed, false becomes
        /// NotAllowed and null becomes NotSet.
        /// </summary>
        public ACLEntry(Int32 userRoleId, Boolean? canAccess, Boolean? canWrite, Boolean? canDelete,
            Boolean? canChangePermissions, Boolean? canCreateSubObjectes,
            Boolean? canChangeSettings)
        {
			acl						= null;
			id						= null;
			this.userRoleId			= userRoleId;
			this.canAccess			= new ACLSecurityState(canAccess);
			this.canWrite			= new ACLSecurityState(canWrite);
			this.canDelete			= new ACLSecurityState(canDelete);
			this.canChangePermissions = new ACLSecurityState(canChangePermissions);
			this.canCreateSubObjectes = new ACLSecurityState(canCreateSubObjectes);
			this.canChangeSettings	= new ACLSecurityState(canChangeSettings);
            isModified				= false;
        }

        /// <summary>
        /// Creates ACLEntry, based on parameters.
        /// </summary>
        /// <param name="acl">Entry's ACL</param>
        /// <param name="userRoleId">User role Id</param>
        internal ACLEntry(ACL acl, Int32 userRoleId,
			ACLSecurityState canAccess, ACLSecurityState canWrite, ACLSecurityState canDelete, 
			ACLSecurityState canChangePermissions, ACLSecurityState canCreateSubObjectes, 
			ACLSecurityState canChangeSettings)
        {
            // Id is copied from the ACL here, so a null acl throws NullReferenceException.
            this.acl				= acl;
            this.id					= acl.Id;
            this.userRoleId			= userRoleId;
			this.canAccess			= canAccess;
			this.canWrite			= canWrite;
			this.canDelete			= canDelete;
			this.canChangePermissions = canChangePermissions;
			this.canCreateSubObjectes = canCreateSubObjectes;
			this.canChangeSettings	= canChangeSettings;
            isModified				= false;
        }

        /// <summary>
        /// Loads ACLEntry data from the XML
        /// </summary>
        /// <param name="reader">XmlTextReader object, placed at element, which contains permission data</param>
        /// <param name="acl">Entry's ACL</param>
        internal ACLEntry(XmlReader reader, ACL acl)
        {
            this.acl = acl;
            this.id = acl.Id;
            // Moves the reader to an ACLEntry element, whose attributes are read below.
            reader.ReadToFollowing(XmlElementAclEntry);
            // A role id that is missing or is not an integer leaves userRoleId at 0, because
            // TryParse also writes 0 on failure.
            if (!String.IsNullOrEmpty(reader[XmlAttributeRoleId]))
                Int32.TryParse(reader[XmlAttributeRoleId], out userRoleId);
            // Each state is parsed as a byte, the form Export writes, so "2" becomes a state equal
            // to Allowed. A missing or unparsable attribute leaves the field null. Because ==
            // never matches null with a shared state, the Check methods treat a null state like
            // NotSet.
            if (!String.IsNullOrEmpty(reader[XmlAttributeCanAccess]))
            {
                byte out_state;
                if (Byte.TryParse(reader[XmlAttributeCanAccess], out out_state))
                    this.CanAccess = new ACLSecurityState(out_state);

            }
            if (!String.IsNullOrEmpty(reader[XmlAttributeCanWrite]))
            {
                byte out_state;
                if (Byte.TryParse(reader[XmlAttributeCanWrite], out out_state))
                    this.CanWrite = new ACLSecurityState(out_state);
            }
            if (!String.IsNullOrEmpty(reader[XmlAttributeCanDelete]))
            {
                byte out_state;
                if (Byte.TryParse(reader[XmlAttributeCanDelete], out out_state))
                    this.CanDelete = new ACLSecurityState(out_state);
            }
            if (!String.IsNullOrEmpty(reader[XmlAttributeCanChangePermissions]))
            {
                byte out_state;
                if (Byte.TryParse(reader[XmlAttributeCanChangePermissions], out out_state))
                    this.CanChangePermissions = new ACLSecurityState(out_state);
            }
            if (!String.IsNullOrEmpty(reader[XmlAttributeCanCreateSubObjects]))
            {
                byte out_state;
                if (Byte.TryParse(reader[XmlAttributeCanCreateSubObjects], out out_state))
                    this.CanCreateSubObjectes = new ACLSecurityState(out_state);
            }
            if (!String.IsNullOrEmpty(reader[XmlAttributeCanChangeSettings]))
            {
                byte out_state;
                if (Byte.TryParse(reader[XmlAttributeCanChangeSettings], out out_state))
                    this.CanChangeSettings = new ACLSecurityState(out_state);
            }
			// The property assignments above set isModified, so it is cleared here to make a
			// freshly loaded entry count as unchanged.
			isModified = false;

		}

		/// <summary>
		/// Only Sum, Default and DefaultNoAccess call this, to build detached entries with role id
		/// 0.
		/// </summary>
		private ACLEntry(ACLSecurityState canAccess, ACLSecurityState canWrite, ACLSecurityState canDelete, ACLSecurityState canChangePermissions,
			ACLSecurityState canCreateSubObjectes, ACLSecurityState canChangeSettings)
		{
			this.acl = null;
			this.id = null;
			this.userRoleId = 0;
			this.canAccess = canAccess;
			this.canWrite = canWrite;
			this.canDelete = canDelete;
			this.canChangePermissions = canChangePermissions;
			this.canCreateSubObjectes = canCreateSubObjectes;
			this.canChangeSettings = canChangeSettings;
			isModified = false;
		}


        #endregion

        #region Properties

        /// <summary>
        /// Association with ACL
        /// </summary>
		[System.Xml.Serialization.XmlIgnore]
        public ACL ACL 
        {
            get { return acl; }
            // Keeps id in step with the new ACL; a null value throws because acl.Id is read.
            internal set 
            { 
                acl = value;
                id = acl.Id;
            }
        }
          
        /// <summary>
        /// Permission id
        /// </summary>
		[System.Xml.Serialization.XmlIgnore]
        public Guid? Id 
        {
            get { return id; }
            internal set { id = value; }
        }
        
        /// <summary>
        /// User role id
        /// </summary>
        public Int32 UserRoleId 
        {
            get { return userRoleId; }
            // This setter and every setter below mark the entry modified, even when the value does
            // not change.
            set 
            { 
                userRoleId = value;
                isModified = true;
            }
        }

        public ACLSecurityState CanAccess
        {
            get { return canAccess; }
            set 
            {
                canAccess = value;
                isModified = true;
            }
        }

		public ACLSecurityState CanWrite
		{
			get { return canWrite; }
			set
			{
				canWrite = value;
				isModified = true;
			}
		}

		public ACLSecurityState CanDelete
		{
			get { return canDelete; }
			set
			{
				canDelete = value;
				isModified = true;
			}
		}

		public ACLSecurityState CanChangePermissions
		{
			get { return canChangePermissions; }
			set
			{
				canChangePermissions = value;
				isModified = true;
			}
		}
		
		public ACLSecurityState CanCreateSubObjectes
		{
			get { return canCreateSubObjectes; }
			set
			{
				canCreateSubObjectes = value;
				isModified = true;
			}
		}

		public ACLSecurityState CanChangeSettings
		{
			get { return canChangeSettings; }
			set
			{
				canChangeSettings = value;
				isModified = true;
			}
		}

		/// <summary>
        /// Flag, that entry was changed(or not changed)
        /// </summary>
		[System.Xml.Serialization.XmlIgnore]
        internal Boolean IsModified 
        {
            // Only the setters raise this flag, and each constructor resets it.
            get { return isModified; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Exports Permission to the XML
        /// </summary>
        /// <param name="writer">XmlWriter object</param>
        public void Export(XmlWriter writer)
        {
            // Writes one ACLEntry element with each state as its byte value (NotSet 0, NotAllowed
            // 1, Allowed 2), the format the XML constructor reads back. The ACL and Id are not
            // written; the XML constructor takes them from the ACL passed to it.
            writer.WriteStartElement(XmlElementAclEntry);
            writer.WriteAttributeString(XmlAttributeRoleId, UserRoleId.ToString());
			writer.WriteAttributeString(XmlAttributeRoleName, UserRoleId.ToString());
			writer.WriteAttributeString(XmlAttributeCanAccess, ((byte)CanAccess).ToString());
			writer.WriteAttributeString(XmlAttributeCanWrite, ((byte)CanWrite).ToString());
			writer.WriteAttributeString(XmlAttributeCanDelete, ((byte)CanDelete).ToString());
			writer.WriteAttributeString(XmlAttributeCanChangePermissions, ((byte)CanChangePermissions).ToString());
			writer.WriteAttributeString(XmlAttributeCanCreateSubObjects, ((byte)CanCreateSubObjectes).ToString());
			writer.WriteAttributeString(XmlAttributeCanChangeSettings, ((byte)CanChangeSettings).ToString());
			writer.WriteEndElement();
        }

		/// <summary>
		/// Deny wins: the first entry with NotAllowed ends the scan with NotAllowed; otherwise a
		/// single Allowed is enough for Allowed. A null or empty sequence, or one whose entries are
		/// all NotSet, gives NotSet. For example, NotSet, Allowed, NotSet gives Allowed, and
		/// Allowed, NotAllowed gives NotAllowed.
		/// </summary>
		public static ACLSecurityState CheckAccess(IEnumerable<ACLEntry> entries)
		{
			ACLSecurityState state = ACLSecurityState.NotSet;
			if (entries != null)
			{
				foreach (ACLEntry entry in entries)
				{
					// The early return does not make order matter, because a NotAllowed anywhere
					// in the sequence always decides the result.
					if (entry.CanAccess == ACLSecurityState.NotAllowed)
						return ACLSecurityState.NotAllowed;
					if (entry.CanAccess == ACLSecurityState.Allowed)
						state = ACLSecurityState.Allowed;
				}
			}
			return state;
		}

		/// <summary>
		/// This method and the four below repeat CheckAccess's deny-first merge, each on its own
		/// permission.
		/// </summary>
		public static ACLSecurityState CheckWrite(IEnumerable<ACLEntry> entries)
		{
			ACLSecurityState state = ACLSecurityState.NotSet;
			if (entries != null)
			{
				foreach (ACLEntry entry in entries)
				{
					if (entry.CanWrite == ACLSecurityState.NotAllowed)
						return ACLSecurityState.NotAllowed;
					if (entry.CanWrite == ACLSecurityState.Allowed)
						state = ACLSecurityState.Allowed;
				}
			}
			return state;
		}

		public static ACLSecurityState CheckDelete(IEnumerable<ACLEntry> entries)
		{
			ACLSecurityState state = ACLSecurityState.NotSet;
			if (entries != null)
			{
				foreach (ACLEntry entry in entries)
				{
					if (entry.CanDelete == ACLSecurityState.NotAllowed)
						return ACLSecurityState.NotAllowed;
					if (entry.CanDelete == ACLSecurityState.Allowed)
						state = ACLSecurityState.Allowed;
				}
			}
			return state;
		}


		public static ACLSecurityState CheckChangePermissions(IEnumerable<ACLEntry> entries)
		{
			ACLSecurityState state = ACLSecurityState.NotSet;
			if (entries != null)
			{
				foreach (ACLEntry entry in entries)
				{
					if (entry.CanChangePermissions == ACLSecurityState.NotAllowed)
						return ACLSecurityState.NotAllowed;
					if (entry.CanChangePermissions == ACLSecurityState.Allowed)
						state = ACLSecurityState.Allowed;
				}
			}
			return state;
		}


		public static ACLSecurityState CheckCreateSubObjectes(IEnumerable<ACLEntry> entries)
		{
			ACLSecurityState state = ACLSecurityState.NotSet;
			if (entries != null)
			{
				foreach (ACLEntry entry in entries)
				{
					if (entry.CanCreateSubObjectes == ACLSecurityState.NotAllowed)
						return ACLSecurityState.NotAllowed;
					if (entry.CanCreateSubObjectes == ACLSecurityState.Allowed)
						state = ACLSecurityState.Allowed;
				}
			}
			return state;
		}

		public static ACLSecurityState CheckChangeSettings(IEnumerable<ACLEntry> entries)
		{
			ACLSecurityState state = ACLSecurityState.NotSet;
			if (entries != null)
			{
				foreach (ACLEntry entry in entries)
				{
					if (entry.CanChangeSettings == ACLSecurityState.NotAllowed)
						return ACLSecurityState.NotAllowed;
					if (entry.CanChangeSettings == ACLSecurityState.Allowed)
						state = ACLSecurityState.Allowed;
				}
			}
			return state;
		}

		/// <summary>
		/// Combines two entries through Sum, so each permission follows the deny-first merge; the
		/// result has no ACL, no id and role id 0. For example, Allowed &amp; NotSet gives Allowed,
		/// and Allowed &amp; NotAllowed gives NotAllowed.
		/// </summary>
		public static ACLEntry operator &(ACLEntry ae1, ACLEntry ae2)
		{
			ACLEntry[] entries = new ACLEntry[2];
			entries[0] = ae1;
			entries[1] = ae2;
			return Sum(entries);
		}

		/// <summary>
		/// Enumerates the sequence once per permission, six times in all, so every enumeration must
		/// yield the same items for the six merged states to agree.
		/// </summary>
		public static ACLEntry Sum(IEnumerable<ACLEntry> entries)
		{
			return new ACLEntry(
				CheckAccess(entries),
				CheckWrite(entries),
				CheckDelete(entries),
				CheckChangePermissions(entries),
				CheckCreateSubObjectes(entries),
				CheckChangeSettings(entries));
		}

		/// <summary>
		/// Builds one all-Allowed entry on first use and returns that same instance on every call,
		/// so setting its properties changes it for every later caller.
		/// </summary>
		public static ACLEntry Default
		{
			get
			{
				if (defaultACLEntry == null)
					defaultACLEntry = new ACLEntry(
						ACLSecurityState.Allowed, 
						ACLSecurityState.Allowed, 
						ACLSecurityState.Allowed, 
						ACLSecurityState.Allowed, 
						ACLSecurityState.Allowed, 
						ACLSecurityState.Allowed);
				return defaultACLEntry;
			}
		}

		/// <summary>
		/// This is the all-NotAllowed counterpart; ACLManagerBase hands it out when no entry
		/// matches the requested roles.
		/// </summary>
		public static ACLEntry DefaultNoAccess
		{
			get
			{
				if (defaultNoAccessACLEntry == null)
					defaultNoAccessACLEntry = new ACLEntry(
						ACLSecurityState.NotAllowed,
						ACLSecurityState.NotAllowed,
						ACLSecurityState.NotAllowed,
						ACLSecurityState.NotAllowed,
						ACLSecurityState.NotAllowed,
						ACLSecurityState.NotAllowed);
				return defaultNoAccessACLEntry;
			}
		}

		#endregion

	}

    /// <summary>
    /// Class for passing with events.
    /// </summary>
    public class ACLEventArgs : EventArgs
    {
        public ACL ACL { get; private set; }
        public ACLSaveStatus SaveStatus { get; private set; }

        /// <summary>
        /// ACLManagerBase raises Saved with NewACL or ACLUpdated, and raises Deleted with
        /// ACLSaveStatus.Unknown.
        /// </summary>
        public ACLEventArgs(ACL acl, ACLSaveStatus saveStatus)
        {
            this.ACL = acl; 
            SaveStatus = saveStatus;
        }
    }

}
