/*
 * Stores a mapping record that pairs an authority id with a user attribute id, along with a name,
 * description and enabled flag. It follows the same new/modified tracking as the role mapping
 * class, field for field. The parameterless constructor marks the record new, and the full
 * constructor loads values clean. Setters flag a change and stamp local time only when a value
 * differs, and the internal UserAttributeMappingId setter clears every flag. ToString prints the
 * type name, the real or temporary id, and a trailing * when modified.
 */
using System;

namespace Obrovio.Common.Security
{
    public class UsersAccountAuthorities_UserAttributesMappings
    {
        #region Fields

        private int? _userAttributeMappingId;

        /// <summary>
        /// Holds 0 on a new mapping until it is set; it is not checked against any authority record
        /// here.
        /// </summary>
        private int _userAccountAuthorityId;

        private string _name;

        private string _description;

        private int _userAttributeId;

        private bool _isEnabled;

        /// <summary>
        /// Shared only by instances of this class; each constructor draws one value from it.
        /// </summary>
        private static Random random = new Random();

        [NonSerialized]private bool __isNew = false;

        [NonSerialized]private bool __isModified = false;

        [NonSerialized]private bool __isDeleted = false;

        [NonSerialized]private DateTime __dateCreated;

        [NonSerialized]private DateTime? __dateModified;

        [NonSerialized]private int __tmpUserAttributeMappingId;
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the id null, the strings null, UserAttributeId 0 and IsEnabled false until the
        /// setters fill them in.
        /// </summary>
        public UsersAccountAuthorities_UserAttributesMappings()
        {
            __isNew = true;
            __isModified = false;
            __isDeleted = false;
            __dateCreated = DateTime.Now;
            __tmpUserAttributeMappingId = -1 * random.Next();
        }

        /// <summary>
        /// Writes the fields directly instead of through the setters, so loading values does not
        /// mark the object modified or set a modification time.
        /// </summary>
        public UsersAccountAuthorities_UserAttributesMappings(int? _userAttributeMappingId, int _userAccountAuthorityId, string _name, string _description, int _userAttributeId, bool _isEnabled)
        {
            this._userAttributeMappingId = _userAttributeMappingId;
            this._userAccountAuthorityId = _userAccountAuthorityId;
            this._name = _name;
            this._description = _description;
            this._userAttributeId = _userAttributeId;
            this._isEnabled = _isEnabled;
            __isNew = false;
            __isModified = false;
            __isDeleted = false;
            __tmpUserAttributeMappingId = -1 * random.Next();
        }
        #endregion

        #region Properties

        public int? UserAttributeMappingId
        {
            get
            {
                return _userAttributeMappingId;
            }
            // Setting any value, including null or the current id, clears the new, modified and
            // deleted flags at once.
            internal set
            {
                _userAttributeMappingId = value;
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
                // Null and "" are different values here, so switching between them counts as a
                // change.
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

        public int UserAttributeId
        {
            get
            {
                return _userAttributeId;
            }
            set
            {
                // Pointing the mapping at another attribute id is a tracked edit; zero and
                // negative ids pass without checks.
                if (_userAttributeId != value)
                {
                    _userAttributeId = value;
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

        /// <summary>
        /// Kept out of XML serialization and internal to this assembly; it returns the negative
        /// temporary id drawn in whichever constructor ran.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        internal int TempLocalUserAttributeMappingId
        {
            get
            {
                return __tmpUserAttributeMappingId;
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

        /// <summary>
        /// False after the full constructor or after the id has been assigned, even when that id
        /// was null.
        /// </summary>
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
            // An edited mapping with id 5 prints "UsersAccountAuthorities_UserAttributesMappings:
            // 5*", and an unsaved one prints its negative temporary id instead.
            return string.Format("{0}: {1}{2}", this.GetType().Name, this.UserAttributeMappingId.GetValueOrDefault(this.TempLocalUserAttributeMappingId), this.IsModified ? "*" : string.Empty);
        }
        #endregion
    }
}
