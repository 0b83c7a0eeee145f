/*
 * Holds one settings record: a name, type, enabled flag, sort order, API exposure flag, scope,
 * endpoint, shared secret, client id and secret, an options string, and thirteen per-operation
 * enable flags. It also tracks whether the object is new or has unsaved edits. The parameterless
 * constructor marks the object new, while the full constructor loads given values and marks it
 * clean. Each public setter writes its field only when the value differs, then sets the modified
 * flag and the modification time. The internal id setter clears all flags, and until an id exists,
 * ToString shows a negative temporary number drawn from a Random shared by the class.
 */
using System;

namespace Obrovio.Common.Security
{
    public class UsersAccountAuthorities
    {
        #region Fields

        /// <summary>
        /// Stays null after the parameterless constructor and is filled by the full constructor or
        /// the internal UserAccountAuthorityId setter; while it is null, ToString falls back to the
        /// temporary id.
        /// </summary>
        private int? _userAccountAuthorityId;

        private string _name;

        private string _type;

        private bool _isEnabled;

        private int _order;

        private bool _enableApiExposure;

        private string _scopeName;

        private string _endpoint;

        private string _sharedSecret;

        private string _clientId;

        private string _clientSecret;

        private string _options;

        private bool _enableCreateUser;

        private bool _enableDeleteUser;

        private bool _enableChangePassword;

        private bool _enableChangePasswordQuestionAndAnswer;

        private bool _enableFindUsersByEmail;

        private bool _enableFindUsersByName;

        private bool _enableGetAllUsers;

        private bool _enableGetPassword;

        private bool _enableGetUserNameByEmail;

        private bool _enableResetPassword;

        private bool _enableUnlockUser;

        private bool _enableUpdateUser;

        private bool _enableValidateUser;

        /// <summary>
        /// Shared by every instance of this class; each constructor draws exactly one value from
        /// it.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// The tracking fields are NonSerialized, so binary serialization drops them and a
        /// deserialized copy holds default values (false, default DateTime, 0) rather than the
        /// original state.
        /// </summary>
        [NonSerialized]private bool __isNew = false;

        [NonSerialized]private bool __isModified = false;

        [NonSerialized]private bool __isDeleted = false;

        [NonSerialized]private DateTime __dateCreated;

        /// <summary>
        /// Null until the first setter call that really changes a value, and overwritten with local
        /// time on each later change; the full constructor leaves it null.
        /// </summary>
        [NonSerialized]private DateTime? __dateModified;

        /// <summary>
        /// Temporary identifier computed as -1 times Random.Next(), so it lies between
        /// -(int.MaxValue - 1) and 0 and is never positive.
        /// </summary>
        [NonSerialized]private int __tmpUserAccountAuthorityId;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds an object that is not stored yet: marks it new and clean, stamps the creation
        /// time and draws a temporary id. The data fields keep their defaults (null id and strings,
        /// false flags, order 0).
        /// </summary>
        public UsersAccountAuthorities()
        {
            __isNew = true;
            __isModified = false;
            __isDeleted = false;
            __dateCreated = DateTime.Now;
            __tmpUserAccountAuthorityId = -1 * random.Next();
        }

        /// <summary>
        /// Loads an existing record by copying all twenty-five values straight into the fields
        /// without going through the setters. As a result nothing is flagged modified and the
        /// modification time stays null.
        /// </summary>
        public UsersAccountAuthorities(int? _userAccountAuthorityId, string _name, string _type, bool _isEnabled, int _order, bool _enableApiExposure, string _scopeName, string _endpoint, string _sharedSecret, string _clientId, string _clientSecret, string _options, bool _enableCreateUser, bool _enableDeleteUser, bool _enableChangePassword, bool _enableChangePasswordQuestionAndAnswer, bool _enableFindUsersByEmail, bool _enableFindUsersByName, bool _enableGetAllUsers, bool _enableGetPassword, bool _enableGetUserNameByEmail, bool _enableResetPassword, bool _enableUnlockUser, bool _enableUpdateUser, bool _enableValidateUser)
        {
            // Parameters share the field names, so the this. prefix is what reaches the field;
            // without it each parameter would be assigned to itself.
            this._userAccountAuthorityId = _userAccountAuthorityId;
            this._name = _name;
            this._type = _type;
            this._isEnabled = _isEnabled;
            this._order = _order;
            this._enableApiExposure = _enableApiExposure;
            this._scopeName = _scopeName;
            this._endpoint = _endpoint;
            this._sharedSecret = _sharedSecret;
            this._clientId = _clientId;
            this._clientSecret = _clientSecret;
            this._options = _options;
            this._enableCreateUser = _enableCreateUser;
            this._enableDeleteUser = _enableDeleteUser;
            this._enableChangePassword = _enableChangePassword;
            this._enableChangePasswordQuestionAndAnswer = _enableChangePasswordQuestionAndAnswer;
            this._enableFindUsersByEmail = _enableFindUsersByEmail;
            this._enableFindUsersByName = _enableFindUsersByName;
            this._enableGetAllUsers = _enableGetAllUsers;
            this._enableGetPassword = _enableGetPassword;
            this._enableGetUserNameByEmail = _enableGetUserNameByEmail;
            this._enableResetPassword = _enableResetPassword;
            this._enableUnlockUser = _enableUnlockUser;
            this._enableUpdateUser = _enableUpdateUser;
            this._enableValidateUser = _enableValidateUser;
            // A null id still yields IsNew false, because IsNew depends on which constructor ran,
            // not on the id value. A temporary id is drawn anyway, and ToString uses it when the
            // id passed in is null.
            __isNew = false;
            __isModified = false;
            __isDeleted = false;
            __tmpUserAccountAuthorityId = -1 * random.Next();
        }
        #endregion

        #region Properties

        public int? UserAccountAuthorityId
        {
            get
            {
                return _userAccountAuthorityId;
            }
            // Only this assembly can assign the id. The setter resets all three flags without
            // comparing values, even when the id is unchanged. Edits made before this call stop
            // showing in IsModified, while setter calls made afterwards flag the object again.
            internal set
            {
                _userAccountAuthorityId = value;
                __isModified = false;
                __isNew = false;
                __isDeleted = false;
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
                // String != compares by value, and null and "" count as different, so replacing
                // null with "" flags a change. Assigning the current value leaves the object clean
                // and the time stamp untouched.
                if (_name != value)
                {
                    _name = value;
                    __isModified = true;
                    // DateTime.Now is local time.
                    __dateModified = DateTime.Now;
                }
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (_type != value)
                {
                    _type = value;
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
                // Boolean properties follow the same rule: setting true on a flag that is already
                // true changes nothing.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                // There is no range check, so zero and negative orders are accepted, and changing
                // one object's order does not touch any other object.
                if (_order != value)
                {
                    _order = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableApiExposure
        {
            get
            {
                return _enableApiExposure;
            }
            set
            {
                if (_enableApiExposure != value)
                {
                    _enableApiExposure = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public string ScopeName
        {
            get
            {
                return _scopeName;
            }
            set
            {
                // Stored as given, with no trimming or validation, as with every string property
                // in this class.
                if (_scopeName != value)
                {
                    _scopeName = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public string Endpoint
        {
            get
            {
                return _endpoint;
            }
            set
            {
                if (_endpoint != value)
                {
                    _endpoint = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public string SharedSecret
        {
            get
            {
                return _sharedSecret;
            }
            set
            {
                // Returned exactly as set. ToString never includes it, since it prints only the
                // type name, id and change marker.
                if (_sharedSecret != value)
                {
                    _sharedSecret = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public string ClientId
        {
            get
            {
                return _clientId;
            }
            set
            {
                if (_clientId != value)
                {
                    _clientId = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public string ClientSecret
        {
            get
            {
                return _clientSecret;
            }
            set
            {
                if (_clientSecret != value)
                {
                    _clientSecret = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public string Options
        {
            get
            {
                return _options;
            }
            set
            {
                // Kept as one opaque string that this class never parses.
                if (_options != value)
                {
                    _options = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// From here on, the thirteen Enable flags are independent toggles with the same change
        /// tracking; nothing here restricts which combinations may be set.
        /// </summary>
        public bool EnableCreateUser
        {
            get
            {
                return _enableCreateUser;
            }
            set
            {
                if (_enableCreateUser != value)
                {
                    _enableCreateUser = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableDeleteUser
        {
            get
            {
                return _enableDeleteUser;
            }
            set
            {
                if (_enableDeleteUser != value)
                {
                    _enableDeleteUser = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableChangePassword
        {
            get
            {
                return _enableChangePassword;
            }
            set
            {
                if (_enableChangePassword != value)
                {
                    _enableChangePassword = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableChangePasswordQuestionAndAnswer
        {
            get
            {
                return _enableChangePasswordQuestionAndAnswer;
            }
            set
            {
                if (_enableChangePasswordQuestionAndAnswer != value)
                {
                    _enableChangePasswordQuestionAndAnswer = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableFindUsersByEmail
        {
            get
            {
                return _enableFindUsersByEmail;
            }
            set
            {
                if (_enableFindUsersByEmail != value)
                {
                    _enableFindUsersByEmail = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableFindUsersByName
        {
            get
            {
                return _enableFindUsersByName;
            }
            set
            {
                if (_enableFindUsersByName != value)
                {
                    _enableFindUsersByName = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableGetAllUsers
        {
            get
            {
                return _enableGetAllUsers;
            }
            set
            {
                if (_enableGetAllUsers != value)
                {
                    _enableGetAllUsers = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableGetPassword
        {
            get
            {
                return _enableGetPassword;
            }
            set
            {
                if (_enableGetPassword != value)
                {
                    _enableGetPassword = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableGetUserNameByEmail
        {
            get
            {
                return _enableGetUserNameByEmail;
            }
            set
            {
                if (_enableGetUserNameByEmail != value)
                {
                    _enableGetUserNameByEmail = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableResetPassword
        {
            get
            {
                return _enableResetPassword;
            }
            set
            {
                if (_enableResetPassword != value)
                {
                    _enableResetPassword = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableUnlockUser
        {
            get
            {
                return _enableUnlockUser;
            }
            set
            {
                if (_enableUnlockUser != value)
                {
                    _enableUnlockUser = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableUpdateUser
        {
            get
            {
                return _enableUpdateUser;
            }
            set
            {
                if (_enableUpdateUser != value)
                {
                    _enableUpdateUser = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        public bool EnableValidateUser
        {
            get
            {
                return _enableValidateUser;
            }
            set
            {
                // No shared helper exists for change tracking, so a new property must repeat the
                // same compare, assign, flag and stamp steps, or its edits will not show in
                // IsModified.
                if (_enableValidateUser != value)
                {
                    _enableValidateUser = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Excluded from XML serialization and visible only inside this assembly; it exposes the
        /// temporary id that ToString also uses while UserAccountAuthorityId is null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        internal int TempLocalUserAccountAuthorityId
        {
            get
            {
                return __tmpUserAccountAuthorityId;
            }
        }
        /// <summary>
        /// True once any setter has changed a value since construction or since the id was last
        /// assigned; the full constructor and the id setter both leave it false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsModified
        {
            get
            {
                return __isModified;
            }
        }

        /// <summary>
        /// True only for objects made with the parameterless constructor that have not yet had an
        /// id assigned through the internal setter.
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
            // Example: an unsaved object with temporary id -51234 and one edit prints
            // "UsersAccountAuthorities: -51234*". Once its id is set to 7 with no edits since, it
            // prints "UsersAccountAuthorities: 7". GetType().Name reports a derived type's name
            // when called on one.
            return string.Format("{0}: {1}{2}", this.GetType().Name, this.UserAccountAuthorityId.GetValueOrDefault(this.TempLocalUserAccountAuthorityId), this.IsModified ? "*" : string.Empty);
        }
        #endregion
    }
}
