/*
 * Models one SMS token record: the message it belongs to, the user, the token text, a used flag,
 * and its creation and expiry times, with the same change tracking as the other entities here.
 * SmsTokenDAL builds loaded instances through the full constructor and fills in TokenId after a
 * save. Code creating a token uses the parameterless constructor and sets the fields through the
 * setters, each of which marks the object modified only when the value changes.
 */
using System;
using System.Collections.Generic;

namespace Obrovio.CMS.CmsSmsToken
{
    public class SmsToken
    {
        #region Constructors
        /// <summary>
        /// CreationDate is taken as local now and has no setter, so it cannot be adjusted later.
        /// ExpirationDate keeps DateTime.MinValue and MessageId keeps Guid.Empty until set, and
        /// SmsTokenDAL saves them as they are.
        /// </summary>
        public SmsToken()
        {
            __isNew = true;
            __isModified = false;
            __isDeleted = false;
            _creationDate = DateTime.Now;
            __tmpTokenId = Guid.NewGuid( );
        }
        /// <summary>
        /// Rebuilds a stored token; it starts neither new nor modified, and its dates come straight
        /// from the row.
        /// </summary>
        public SmsToken( Guid _messageId, int _userId, Guid? _tokenId, string _token, bool _used, DateTime _creationDate, DateTime _expirationDate )
        {
            this._messageId = _messageId;
            this._userId = _userId;
            this._tokenId = _tokenId;
            this._token = _token;
            this._used = _used;
            this._creationDate = _creationDate;
            this._expirationDate = _expirationDate;
            __isNew = false;
            __isModified = false;
            __isDeleted = false;
            __tmpTokenId = Guid.NewGuid( );
        }
        #endregion
        
        #region Private Variables
        private Guid _messageId;
        private int _userId;
        private Guid? _tokenId;
        private string _token;
        /// <summary>
        /// Nothing in this class sets the used flag on its own, so callers assign it and save for
        /// the change to persist.
        /// </summary>
        private bool _used;
        private DateTime _creationDate;
        private DateTime _expirationDate;
        [NonSerialized] private bool __isNew;
        [NonSerialized] private bool __isModified;
        [NonSerialized] private bool __isDeleted;
        [NonSerialized] private DateTime? __dateModified;
		[NonSerialized] private Guid __tmpTokenId;
        #endregion
        
        #region Public Accessors
        public Guid MessageId
        {
            get { return _messageId; }
            set { if (_messageId != value) { _messageId = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public int UserId
        {
            get { return _userId; }
            set { if (_userId != value) { _userId = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public Guid? TokenId
        {
            get { return _tokenId; }
            set { if (_tokenId != value) { _tokenId = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public string Token
        {
            get { return _token; }
            set { if (_token != value) { _token = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public bool Used
        {
            get { return _used; }
            // Flipping Used from false to true flags the object modified; assigning true again
            // when it is already true does not.
            set { if (_used != value) { _used = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public DateTime CreationDate
        {
            get { return _creationDate; }
        }
        public DateTime ExpirationDate
        {
            get { return _expirationDate; }
            // The expiry can be changed after creation. It is compared with != on DateTime, which
            // compares ticks only and not Kind.
            set { if (_expirationDate != value) { _expirationDate = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
		[System.Xml.Serialization.XmlIgnore]
		internal Guid TempLocalTokenId
        {
			get { return __tmpTokenId; }
		}
		[System.Xml.Serialization.XmlIgnore]
        public bool IsModified
        {
            get { return __isModified; }
        }
		[System.Xml.Serialization.XmlIgnore]
        public bool IsNew
        {
            get { return __isNew; }
        }
        #endregion
        
        #region Object Methods
        public override string ToString()
        {
            // TokenId is null until saved, so an unsaved token shows its temporary id, e.g.
            // "SmsToken: <temp guid>*" once a field has been set.
            return string.Format( "{0}: {1}{2}", this.GetType().Name, TokenId.GetValueOrDefault( this.TempLocalTokenId ), IsModified ? "*" : string.Empty );
        }
        #endregion
    }
}
