/*
 * Loads, creates, saves and removes access-control lists keyed by a byte object type id and an int
 * object id. It raises Saved and Deleted events and looks up entries for a user's roles, given by
 * role id or by role name, within a byte application id.
 */
using System;

namespace Obrovio.Common.Security.ACLs
{
    public interface IACLManager
    {
        /// <summary>
        /// Returns the ACL for one object, the same pair of keys that CreateACL takes along with a
        /// user id.
        /// </summary>
        ACL this[byte objectTypeId, int objectId] { get; }

        int ApplicationID { get; }
        string ApplicationName { get; }
        event EventHandler<ACLEventArgs> Deleted;

        event EventHandler<ACLEventArgs> Saved;

        ACL CreateACL(byte objectTypeId, int objectId, int userId);

        /// <summary>
        /// Gets list of acl entries based on provided role list
        /// </summary>
        bool GetACLEntries(byte objectTypeId, int objectId, byte applicationId, int[] userRolesId, out ACLEntry[] ACLEntries);

        /// <summary>
        /// Each Get method returns success as a bool and passes its result through the out
        /// parameter, so read the out value only after checking the return.
        /// </summary>
        bool GetACLEntries(byte objectTypeId, int objectId, byte applicationId, string[] userRolesNames, out ACLEntry[] ACLEntries);
        bool GetACLEntry(byte objectTypeId, int objectId, byte applicationId, int userRoleId, out ACLEntry ACLEntry);
        /// <summary>
        /// These singular lookups return one entry even when several roles are passed, while
        /// GetACLEntries returns one entry per match.
        /// </summary>
        bool GetACLEntry(byte objectTypeId, int objectId, byte applicationId, int[] userRolesId, out ACLEntry ACLEntry);
        bool GetACLEntry(byte objectTypeId, int objectId, byte applicationId, string userRoleName, out ACLEntry ACLEntry);
        bool GetACLEntry(byte objectTypeId, int objectId, byte applicationId, string[] userRolesNames, out ACLEntry ACLEntry);

        bool RemoveACL(ACL acl);
        void SaveACL(ACL acl);
    }
}
