/*
 * Holds one API auth code record for an external authentication client, with an optional user and
 * an expiry, and tracks whether it is new or changed. The parameterless constructor starts a new
 * record. The six-argument one rebuilds a stored record as unchanged. The public setters flag a
 * change only when the value really differs, and the internal AuthCodeId setter clears every flag
 * once an id is assigned.
 */
namespace Obrovio.Common.Security
{
    using System;
    using System.Xml.Serialization;

    public class ApiAuthCode
    {
        /// <summary>
        /// Shared by all instances for temporary ids. Next() returns 0 up to int.MaxValue - 1, so a
        /// temporary id lies between -(int.MaxValue - 1) and 0; for example, 42 becomes -42.
        /// </summary>
        private static Random random = new Random();

        #region fields
        private long? _authCodeId;
        private int _usersExternalAuthenticationClientId;
        private int? _userId;
        private string _authCode;
        private DateTime _expirationDate;
        private DateTime _dateCreated;
        [NonSerialized]
        private bool __isNew;
        [NonSerialized]
        private bool __isModified;
        [NonSerialized]
        private bool __isDeleted;
        [NonSerialized]
        private DateTime? __dateModified;
        [NonSerialized]
        private long __tmpAuthCodeId;
        #endregion

        #region constructors
        /// <summary>
        /// Stamps local time here because DateCreated has no setter. AuthCodeId stays null until
        /// the internal setter gives it a value.
        /// </summary>
        public ApiAuthCode()
        {
            __isNew = true;
            __isModified = false;
            __isDeleted = false;
            this._dateCreated = DateTime.Now;
            __tmpAuthCodeId = -1 * random.Next();
        }

        /// <summary>
        /// Takes every stored value as given, DateCreated included, and marks the record neither
        /// new nor modified.
        /// </summary>
        public ApiAuthCode(long? _authCodeId, int _usersExternalAuthenticationClientId, int? _userId, string _authCode, DateTime _expirationDate, DateTime _dateCreated)
        {
            this._authCodeId = _authCodeId;
            this._usersExternalAuthenticationClientId = _usersExternalAuthenticationClientId;
            this._userId = _userId;
            this._authCode = _authCode;
            this._expirationDate = _expirationDate;
            this._dateCreated = _dateCreated;
            __isNew = false;
            __isModified = false;
            __isDeleted = false;
            __tmpAuthCodeId = -1 * random.Next();
        }
        #endregion
        
        #region public properties

        public long? AuthCodeId
        {
            get { return _authCodeId; }
            // An assigned id means the record matches storage, so the new, modified and deleted
            // flags are all reset.
            internal set
            {
              _authCodeId = value;
              __isModified = false;
              __isNew = false;
              __isDeleted = false;
            }
        }

        public int UsersExternalAuthenticationClientId
        {
            get { return _usersExternalAuthenticationClientId; }
            set
            {
                // Assigning the current value leaves IsModified and the change time untouched;
                // each setter below follows the same pattern.
                if (_usersExternalAuthenticationClientId != value)
                {
                    _usersExternalAuthenticationClientId = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }   
        public int? UserId
        {
            get { return _userId; }
            set
            {
                if (_userId != value)
                {
                    _userId = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
  
        public string AuthCode
        {
            get { return _authCode; }
            set
            {
                if (_authCode != value)
                {
                    _authCode = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
  
        public DateTime ExpirationDate
        {
            get { return _expirationDate; }
            set
            {
                // DateTime inequality compares ticks only, so a value with equal ticks but a
                // different Kind counts as unchanged.
                if (_expirationDate != value)
                {
                    _expirationDate = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
  
        public DateTime DateCreated
        {
            get { return _dateCreated; }
        }

        [XmlIgnore]
        internal long TempLocalAuthCodeId => __tmpAuthCodeId;
        
        [XmlIgnore]
        public bool IsModified { get { return __isModified; } }
        [XmlIgnore]
        public bool IsNew { get { return __isNew; } }
        #endregion
        
        public override string ToString()
        {
            // Shows the negative temporary id while AuthCodeId is null and adds an asterisk when
            // modified; for example, a fresh record prints "ApiAuthCode: -42".
            return $"{GetType().Name}: {AuthCodeId ?? TempLocalAuthCodeId}{(IsModified ? "*" : string.Empty)}";
        }
    }
}
