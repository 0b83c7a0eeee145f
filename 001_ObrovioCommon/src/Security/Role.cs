/*
 * Holds one role's fields and a name-keyed dictionary of its attribute values, and tracks in
 * isModified whether anything has changed since construction. Name, Description and
 * ActiveDirectoryGroupName set the flag on every assignment, even when the value is the same. The
 * indexer sets the flag only for a real change. It also writes an audit entry through
 * ApplicationContext.Current.AuditManager, passing the role itself as the IAuditable source and
 * naming the current user. New attributes can be added only under names that the membership
 * provider's user attribute list knows.
 */
using System.Collections.Concurrent;
using System;
using System.Linq;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Settings;

namespace Obrovio.Common.Security
{
    public class Role : IAuditable
    {
        #region Constants

        private const string E_AttributeChange = "Role Attribute Change";
        private const string E_AttributeChangeMessage = "The role attribute '{0}' has changed from '{1}' to '{2}'.";

        #endregion

        #region Private Fields

        private int roleId;
        private string roleName;
        private byte applicationId;
        private string description;
        private string activeDirectoryGroupName;
        private int numberOfUsersInRole;

        /// <summary>
        /// This is the dictionary passed to the constructor, not a copy, so attributes added
        /// through the indexer also appear in the caller's dictionary.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, RoleAttribute> dictAttributes;
        private bool isModified;

        #endregion

        #region Constructor

        internal Role(int roleId, string roleName, byte applicationId,
            string description, string activeDirectoryGroupName, int numberOfUsersInRole,
            System.Collections.Generic.Dictionary<string, RoleAttribute> roleAttributes)
        {

            this.roleId = roleId;
            this.roleName = roleName;
            this.applicationId = applicationId;
            this.description = description;
            this.activeDirectoryGroupName = activeDirectoryGroupName;
            this.numberOfUsersInRole = numberOfUsersInRole;
            this.dictAttributes = roleAttributes;

            // A freshly built role counts as unmodified, even though it was just filled with
            // values.
            this.isModified = false;
        }

        #endregion

        #region Public Properties

        public int RoleId => roleId;

        public string Name
        {
            get => roleName;
            set
            {
                roleName = value;
                isModified = true;
            }
        }

        public byte ApplicationId => applicationId;

        public string Description
        {
            get => description;
            set
            {
                description = value;
                isModified = true;
            }
        }

        public string ActiveDirectoryGroupName
        {
            get => activeDirectoryGroupName;
            set
            {
                activeDirectoryGroupName = value;
                isModified = true;
            }
        }

        public int NumberOfUsersInRole => numberOfUsersInRole;

        /// <summary>
        /// Uses resolveAsUserAttribute false, so attributes marked as role attributes are still
        /// returned.
        /// </summary>
        public object this[string attributeName]
        {
            get => this[attributeName, false];
            set => this[attributeName, false] = value;
        }

        /// <summary>
        /// With resolveAsUserAttribute true, an attribute whose definition has IsRoleAttribute set
        /// reads as null, just like a missing name.
        /// </summary>
        public object this[string attributeName, bool resolveAsUserAttribute]
        {
            get
            {
                if (dictAttributes.TryGetValue(attributeName, out var attr))
                {
                    if (resolveAsUserAttribute && attr.Attribute.IsRoleAttribute)
                        return null;

                    return attr.Value;
                }

                return null;
            }
            set
            {
                object old = null;
                RoleAttribute attr;
                bool doLog = false;

                // An unknown name is ignored with no flag change and no audit in three cases: a
                // null value, a name the provider does not define, or an empty string for a
                // String-typed attribute.
                if (!dictAttributes.TryGetValue(attributeName, out attr))
                {
                    if (value == null)
                        return;

                    var ua = ApplicationContext.Current.MembershipProvider.UserAttributes.Get(attributeName);
                    if (ua == null)
                        return;

                    if (ua.Type == SettingType.String)
                    {
                        if (string.IsNullOrEmpty(value.ToString()))
                            return;
                    }

                    dictAttributes.Add(attributeName, attr = new RoleAttribute(ua, value, true));
                    isModified = true;
                    doLog = true;
                }
                else
                {
                    // Compares through RoleAttribute.Equals with the raw value. On a difference,
                    // null is stored as an empty string, so assigning null never removes an
                    // existing attribute.
                    doLog = !attr.Equals(value);
                    old = attr.Value;

                    if (doLog)
                    {
                        attr.Value = value ?? string.Empty;
                        isModified = true;
                    }
                }

                // Example: changing attribute Color from red to blue logs "The role attribute
                // 'Color' has changed from 'red' to 'blue'." with this role's id and name. A null
                // old or new value shows as empty quotes.
                if (doLog)
                    ApplicationContext.Current.AuditManager.LogEntry(
                        ApplicationContext.Current.AuditManager.Create(
                            this, ApplicationContext.Current.CurrentUser.UserName,
                            E_AttributeChange,
                            string.Format(E_AttributeChangeMessage,
                            attributeName,
                            old ?? string.Empty,
                            value ?? string.Empty),
                            AuditType.Success,
                            this.roleId, this.roleName));
            }
        }

        public bool IsModified
        {
            get => isModified;
            // Only code inside this assembly can clear or set the flag directly.
            internal set => isModified = value;
        }

        /// <summary>
        /// Builds a new array on each read, so later indexer changes do not show in an array
        /// already returned.
        /// </summary>
        public RoleAttribute[] RoleAttributes => dictAttributes.Values.ToArray();

        #endregion

        #region IAuditable Members

        public string AuditSourceName => "Role";

        public string ItemID_Name => "Role ID";

        public string ItemName_Description => "Role Name";

        #endregion
    }
}
