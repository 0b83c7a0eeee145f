/*
 * Holds one external authentication client record in memory and tracks whether it has changed
 * since it was created or loaded. The parameterless constructor produces an object marked new,
 * while the full constructor fills every value at once and marks the object neither new nor
 * modified. Each public setter compares the incoming value with the current one and, only when
 * they differ, stores it, raises the modified flag and stamps the modification time. Assigning the
 * identifier through its internal setter clears the modified, new and deleted flags, which marks
 * the object as matching its stored row. Until an identifier exists, ToString shows a temporary
 * number drawn at construction.
 */
using System;

namespace Obrovio.Common.Security
{
    /// <summary>
    /// Represents a UsersExternalAuthenticationClients row in the UsersExternalAuthenticationClients table.
    /// </summary>
    public class UsersExternalAuthenticationClients
    {
        /// <summary>
        /// Initializes a new instance of the UsersExternalAuthenticationClients class.
        /// </summary>
        public UsersExternalAuthenticationClients()
        {
            // New objects start with IsNew true and IsModified false; only a later property change
            // that actually alters a value raises the modified flag.
            __isNew = true;
            __isModified = false;
            __isDeleted = false;
            // Creation time comes from the local clock via DateTime.Now, the same clock the
            // setters use for modification stamps.
            __dateCreated = DateTime.Now;
            // random.Next() returns a value from zero up to but not including int.MaxValue, so the
            // temporary id is zero or negative; for example, a draw of 42 gives -42. ToString
            // falls back to this value while UsersExternalAuthenticationClientId is null.
            __tmpUsersExternalAuthenticationClientId = -1 * random.Next();
        }
        
        /// <summary>
        /// Initializes a new instance of the UsersExternalAuthenticationClients class.
        /// </summary>
        public UsersExternalAuthenticationClients(System.Int32? _usersExternalAuthenticationClientId, System.String _name, System.Boolean _isEnabled, System.Boolean _allowGrantType_AuthorizationCode, System.Boolean _allowGrantType_Password, System.Boolean _allowGrantType_ClientCredentials, System.String _sharedSecret, System.String _clientId, System.String _clientSecret, System.String _options, System.Boolean _enableCreateUser, System.Boolean _enableDeleteUser, System.Boolean _enableChangePassword, System.Boolean _enableChangePasswordQuestionAndAnswer, System.Boolean _enableFindUsersByEmail, System.Boolean _enableFindUsersByName, System.Boolean _enableGetAllUsers, System.Boolean _enableGetPassword, System.Boolean _enableGetUserNameByEmail, System.Boolean _enableResetPassword, System.Boolean _enableUnlockUser, System.Boolean _enableUpdateUser, System.Boolean _enableValidateUser, System.Boolean _requireClientSecretForAuthCode, System.Int32? _userId, System.Boolean _enableGetUserById, System.Boolean _enableGetUserByUsername)
        {
            // The identifier is nullable, so a row passed in with a null id is still treated as
            // loaded, and ToString would then show the temporary number.
            this._usersExternalAuthenticationClientId = _usersExternalAuthenticationClientId;
            this._name = _name;
            this._isEnabled = _isEnabled;
            this._allowGrantType_AuthorizationCode = _allowGrantType_AuthorizationCode;
            this._allowGrantType_Password = _allowGrantType_Password;
            this._allowGrantType_ClientCredentials = _allowGrantType_ClientCredentials;
            // The secret and client credential strings are stored as given, without checking or
            // transformation in this class.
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
            this._requireClientSecretForAuthCode = _requireClientSecretForAuthCode;
            // UserId is nullable and is stored as passed, including null.
            this._userId = _userId;
            this._enableGetUserById = _enableGetUserById;
            this._enableGetUserByUsername = _enableGetUserByUsername;
            // Values passed here are treated as already persisted, so the object is neither new
            // nor modified. No modification time is recorded until a setter changes a value, and
            // __dateCreated is not assigned in this constructor, so it keeps the DateTime default.
            __isNew = false;
            __isModified = false;
            __isDeleted = false;
            // A temporary id is still drawn here, so TempLocalUsersExternalAuthenticationClientId
            // has a value whichever constructor ran.
            __tmpUsersExternalAuthenticationClientId = -1 * random.Next();
        }
    
        /// <summary>
        /// Anyone can read the identifier, but only code inside the same assembly can assign it.
        /// </summary>
        public System.Int32? UsersExternalAuthenticationClientId
        {
            get { return _usersExternalAuthenticationClientId; }
            internal set
            {
                // Unlike the other setters, this one writes without comparing against the old
                // value and does not touch __dateModified.
                _usersExternalAuthenticationClientId = value;
                // Clearing the flags here marks the object as in sync with storage. Any pending
                // change that IsModified reported before this assignment is no longer reported
                // after it, even though the other values are untouched.
                __isModified = false;
                __isNew = false;
                __isDeleted = false;
            }
        }
        
        public System.String Name
        {
            get { return _name; }
            set
            {
                // For strings, != compares contents ordinally, so assigning an equal string leaves
                // IsModified unchanged. Null and an empty string count as different values, so
                // switching between them marks the object modified.
                if (_name != value)
                {
                    // The field is written before the flag is raised, so by the time IsModified
                    // reads true the new value is already in place.
                    _name = value;
                    __isModified = true;
                    // __dateModified keeps the time of the most recent real change; assigning the
                    // same value again does not move it.
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        public System.Boolean IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Setting a flag to its current value, such as false to false, is ignored and does
                // not mark the object modified.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        /// <summary>
        /// Each grant-type flag is tracked on its own. Nothing in this class stops several from
        /// being true at once or all of them from being false.
        /// </summary>
        public System.Boolean AllowGrantType_AuthorizationCode
        {
            get { return _allowGrantType_AuthorizationCode; }
            set
            {
                if (_allowGrantType_AuthorizationCode != value)
                {
                    _allowGrantType_AuthorizationCode = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        public System.Boolean AllowGrantType_Password
        {
            get { return _allowGrantType_Password; }
            set
            {
                if (_allowGrantType_Password != value)
                {
                    _allowGrantType_Password = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        public System.Boolean AllowGrantType_ClientCredentials
        {
            get { return _allowGrantType_ClientCredentials; }
            set
            {
                if (_allowGrantType_ClientCredentials != value)
                {
                    _allowGrantType_ClientCredentials = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        /// <summary>
        /// SharedSecret, ClientId and ClientSecret are plain strings held in memory and compared
        /// with ordinary string equality. ToString leaves them out.
        /// </summary>
        public System.String SharedSecret
        {
            get { return _sharedSecret; }
            set
            {
                if (_sharedSecret != value)
                {
                    _sharedSecret = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        public System.String ClientId
        {
            get { return _clientId; }
            set
            {
                if (_clientId != value)
                {
                    // Changing ClientId goes through the same compare-then-mark step as the other
                    // strings; this class does not check it for uniqueness.
                    _clientId = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        public System.String ClientSecret
        {
            get { return _clientSecret; }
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
        
        /// <summary>
        /// Options is an opaque string here: its contents are neither parsed nor validated, so any
        /// difference, even in whitespace or letter case, counts as a modification.
        /// </summary>
        public System.String Options
        {
            get { return _options; }
            set
            {
                if (_options != value)
                {
                    _options = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        /// <summary>
        /// The Enable flags from here down follow the same compare-then-mark pattern. Within this
        /// class, each is independent of the others and of IsEnabled.
        /// </summary>
        public System.Boolean EnableCreateUser
        {
            get { return _enableCreateUser; }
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
        
        public System.Boolean EnableDeleteUser
        {
            get { return _enableDeleteUser; }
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
        
        public System.Boolean EnableChangePassword
        {
            get { return _enableChangePassword; }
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
        
        public System.Boolean EnableChangePasswordQuestionAndAnswer
        {
            get { return _enableChangePasswordQuestionAndAnswer; }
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
        
        public System.Boolean EnableFindUsersByEmail
        {
            get { return _enableFindUsersByEmail; }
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
        
        public System.Boolean EnableFindUsersByName
        {
            get { return _enableFindUsersByName; }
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
        
        public System.Boolean EnableGetAllUsers
        {
            get { return _enableGetAllUsers; }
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
        
        public System.Boolean EnableGetPassword
        {
            get { return _enableGetPassword; }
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
        
        public System.Boolean EnableGetUserNameByEmail
        {
            get { return _enableGetUserNameByEmail; }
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
        
        public System.Boolean EnableResetPassword
        {
            get { return _enableResetPassword; }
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
        
        public System.Boolean EnableUnlockUser
        {
            get { return _enableUnlockUser; }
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
        
        public System.Boolean EnableUpdateUser
        {
            get { return _enableUpdateUser; }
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
        
        public System.Boolean EnableValidateUser
        {
            get { return _enableValidateUser; }
            set
            {
                if (_enableValidateUser != value)
                {
                    _enableValidateUser = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        /// <summary>
        /// Within this class this flag is independent of AllowGrantType_AuthorizationCode; either
        /// can change without affecting the other.
        /// </summary>
        public System.Boolean RequireClientSecretForAuthCode
        {
            get { return _requireClientSecretForAuthCode; }
            set
            {
                if (_requireClientSecretForAuthCode != value)
                {
                    _requireClientSecretForAuthCode = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        public System.Int32? UserId
        {
            get { return _userId; }
            set
            {
                // Nullable ints compare with lifted equality, so null to null is no change, while
                // null to 5 or 5 to null marks the object modified.
                if (_userId != value)
                {
                    _userId = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        public System.Boolean EnableGetUserById
        {
            get { return _enableGetUserById; }
            set
            {
                if (_enableGetUserById != value)
                {
                    _enableGetUserById = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        public System.Boolean EnableGetUserByUsername
        {
            get { return _enableGetUserByUsername; }
            set
            {
                if (_enableGetUserByUsername != value)
                {
                    _enableGetUserByUsername = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        /// <summary>
        /// XmlIgnore keeps this temporary number out of XML serialization, and the internal getter
        /// keeps it out of reach of other assemblies.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        internal System.Int32 TempLocalUsersExternalAuthenticationClientId { get { return __tmpUsersExternalAuthenticationClientId; } }
        
        /// <summary>
        /// Gets a value indicating whether the object is modified and has not been saved to the repository.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsModified { get { return __isModified; } }
        
        /// <summary>
        /// Gets a value indicating whether the object is new and has not yet been loaded from the repository.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsNew { get { return __isNew; } }
        
        /// <summary>
        /// Returns a string representation of the entity. Useful for if you want to print the entity
        /// in a WriteLine statement
        /// </summary>
        public override string ToString()
        {
            // With identifier 17 and a pending change, this yields
            // "UsersExternalAuthenticationClients: 17*". An unsaved object whose draw was 42
            // yields "UsersExternalAuthenticationClients: -42". GetType().Name reports the runtime
            // type, so a derived class would show its own name.
            return string.Format("{0}: {1}{2}", GetType().Name, UsersExternalAuthenticationClientId ?? TempLocalUsersExternalAuthenticationClientId, IsModified ? "*" : string.Empty);
        }
        #region Private fields and properties
        /// <summary>
        /// These backing fields hold the row's values. Within this class they are written only by
        /// the constructors and property setters, which keeps the change flags in step with the
        /// values.
        /// </summary>
        private System.Int32? _usersExternalAuthenticationClientId;
        private System.String _name;
        private System.Boolean _isEnabled;
        private System.Boolean _allowGrantType_AuthorizationCode;
        private System.Boolean _allowGrantType_Password;
        private System.Boolean _allowGrantType_ClientCredentials;
        private System.String _sharedSecret;
        private System.String _clientId;
        private System.String _clientSecret;
        private System.String _options;
        private System.Boolean _enableCreateUser;
        private System.Boolean _enableDeleteUser;
        private System.Boolean _enableChangePassword;
        private System.Boolean _enableChangePasswordQuestionAndAnswer;
        private System.Boolean _enableFindUsersByEmail;
        private System.Boolean _enableFindUsersByName;
        private System.Boolean _enableGetAllUsers;
        private System.Boolean _enableGetPassword;
        private System.Boolean _enableGetUserNameByEmail;
        private System.Boolean _enableResetPassword;
        private System.Boolean _enableUnlockUser;
        private System.Boolean _enableUpdateUser;
        private System.Boolean _enableValidateUser;
        private System.Boolean _requireClientSecretForAuthCode;
        private System.Int32? _userId;
        private System.Boolean _enableGetUserById;
        private System.Boolean _enableGetUserByUsername;
        /// <summary>
        /// These tracking fields sit apart from the row's values; IsNew and IsModified read from
        /// the first two.
        /// </summary>
        [NonSerialized] private bool __isNew;
        [NonSerialized] private bool __isModified;
        [NonSerialized] private bool __isDeleted;
        [NonSerialized] private DateTime __dateCreated;
        [NonSerialized] private DateTime? __dateModified;
        [NonSerialized] private Int32 __tmpUsersExternalAuthenticationClientId;
        /// <summary>
        /// A single Random instance is shared by every object of this class, so successive
        /// constructions draw successive values from one sequence rather than reseeding per object.
        /// </summary>
        private static Random random = new Random();
        #endregion
    }
}
