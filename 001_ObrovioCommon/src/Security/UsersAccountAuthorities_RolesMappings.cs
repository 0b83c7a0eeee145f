/*
 * Stores a mapping record that pairs an authority id with a role id, along with a name,
 * description and enabled flag, and tracks whether the record is new or changed. The parameterless
 * constructor marks it new, while the full constructor loads stored values in a clean state. Each
 * public setter flags a change only when the value differs, and the internal RoleMappingId setter
 * clears the flags. ToString shows the real id, or a negative temporary one while the id is null.
 */
using System;

namespace Obrovio.Common.Security
{
    public class UsersAccountAuthorities_RolesMappings
    {
        #region Fields

        private int? _roleMappingId;

        /// <summary>
        /// Not nullable, so a new mapping holds 0 here until it is set; nothing in this class
        /// checks that the value matches an existing authority.
        /// </summary>
        private int _userAccountAuthorityId;

        private string _name;

        private string _description;

        private int _userRoleId;

        private bool _isEnabled;

        /// <summary>
        /// Separate from the Random in the other record classes and shared only by instances of
        /// this one.
        /// </summary>
        private static Random random = new Random();

        [NonSerialized]private bool __isNew = false;

        [NonSerialized]private bool __isModified = false;

        [NonSerialized]private bool __isDeleted = false;

        [NonSerialized]private DateTime __dateCreated;

        [NonSerialized]private DateTime? __dateModified;

        [NonSerialized]private int __tmpRoleMappingId;
        #endregion

        #region Constructors

        public UsersAccountAuthorities_RolesMappings()
        {
            __isNew = true;
            __isModified = false;
            __isDeleted = false;
            __dateCreated = DateTime.Now;
            // Yields a value between -(int.MaxValue - 1) and 0.
            __tmpRoleMappingId = -1 * random.Next();
        }

        public UsersAccountAuthorities_RolesMappings(int? _roleMappingId, int _userAccountAuthorityId, string _name, string _description, int _userRoleId, bool _isEnabled)
        {
            this._roleMappingId = _roleMappingId;
            this._userAccountAuthorityId = _userAccountAuthorityId;
            this._name = _name;
            this._description = _description;
            this._userRoleId = _userRoleId;
            this._isEnabled = _isEnabled;
            // The loaded mapping counts as not new and clean even when the supplied id is null.
            __isNew = false;
            __isModified = false;
            __isDeleted = false;
            __tmpRoleMappingId = -1 * random.Next();
        }
        #endregion

        #region Properties

        public int? RoleMappingId
        {
            get
            {
                return _roleMappingId;
            }
            // Resets the flags without comparing values, so edits made before this call no longer
            // show in IsModified.
            internal set
            {
                _roleMappingId = value;
                __isModified = false;
                __isNew = false;
                __isDeleted = false;
            }
        }

        public int UserAccountAuthorityId
        {
            get
            {
                return _userAccountAuthorityId;
            }
            set
            {
                // Moving a mapping to another authority is tracked like any other edit, and 0 is
                // accepted.
                if (_userAccountAuthorityId != value)
                {
                    _userAccountAuthorityId = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public int UserRoleId
        {
            get
            {
                return _userRoleId;
            }
            set
            {
                // Integer comparison: assigning the same role id again does not mark the object
                // modified.
                if (_userRoleId != value)
                {
                    _userRoleId = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        internal int TempLocalRoleMappingId
        {
            get
            {
                return __tmpRoleMappingId;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public bool IsModified
        {
            get
            {
                return __isModified;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsNew
        {
            get
            {
                return __isNew;
            }
        }
        #endregion

        #region Methods
        public override string ToString()
        {
            // For example, this prints "UsersAccountAuthorities_RolesMappings: 12" for a clean
            // stored mapping, or a negative temporary id followed by * for an edited unsaved one.
            return string.Format("{0}: {1}{2}", this.GetType().Name, this.RoleMappingId.GetValueOrDefault(this.TempLocalRoleMappingId), this.IsModified ? "*" : string.Empty);
        }
        #endregion
    }
}
