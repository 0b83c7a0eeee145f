/*
 * Holds one entered-token attempt as an in-memory entity with change tracking. The parameterless
 * constructor makes a new, unsaved attempt stamped with the current time, and the full constructor
 * rebuilds a stored one. Each setter marks the object modified only when the value really changes.
 * A per-instance temporary Guid is shown in ToString in place of the id until AttemptId is set.
 */
using System;
using System.Collections.Generic;

namespace Obrovio.CMS.CmsSmsToken
{
    public class SmsAttempt
    {
        #region Constructors
        /// <summary>
        /// New attempts have no AttemptId or token yet. DateEntered is fixed to the local time now
        /// and cannot be changed afterwards, since the property has no setter.
        /// </summary>
        public SmsAttempt()
        {
            __isNew = true;
            __isModified = false;
            __isDeleted = false;
            _dateEntered = DateTime.Now;
            __tmpAttemptId = Guid.NewGuid( );
        }
        /// <summary>
        /// Used for already-stored attempts: the values are taken as given, and the object starts
        /// neither new nor modified.
        /// </summary>
        public SmsAttempt( int? _userId, Guid? _attemptId, Guid _tokenId, string _enteredToken, DateTime _dateEntered )
        {
            this._userId = _userId;
            this._attemptId = _attemptId;
            this._tokenId = _tokenId;
            this._enteredToken = _enteredToken;
            this._dateEntered = _dateEntered;
            __isNew = false;
            __isModified = false;
            __isDeleted = false;
            __tmpAttemptId = Guid.NewGuid( );
        }
        #endregion
        
        #region Private Variables
        private int? _userId;
        private Guid? _attemptId;
        private Guid _tokenId;
        private string _enteredToken;
        private DateTime _dateEntered;
        /// <summary>
        /// NonSerialized keeps the tracking fields out of runtime serialization, so they are not
        /// carried into a deserialized copy.
        /// </summary>
        [NonSerialized] private bool __isNew;
        [NonSerialized] private bool __isModified;
        [NonSerialized] private bool __isDeleted;
        [NonSerialized] private DateTime? __dateModified;
		[NonSerialized] private Guid __tmpAttemptId;
        #endregion
        
        #region Public Accessors
        public int? UserId
        {
            get { return _userId; }
            // The inequality check means assigning the current value leaves IsModified unchanged;
            // any real change sets it and records the local time.
            set { if (_userId != value) { _userId = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public Guid? AttemptId
        {
            get { return _attemptId; }
            set { if (_attemptId != value) { _attemptId = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public Guid TokenId
        {
            get { return _tokenId; }
            set { if (_tokenId != value) { _tokenId = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public string EnteredToken
        {
            get { return _enteredToken; }
            set { if (_enteredToken != value) { _enteredToken = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public DateTime DateEntered
        {
            get { return _dateEntered; }
        }
		[System.Xml.Serialization.XmlIgnore]
		internal Guid TempLocalAttemptId
        {
			get { return __tmpAttemptId; }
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
            // Prints the class name, then the stored AttemptId or, when that is null, the
            // temporary id, and a trailing * when modified, e.g. "SmsAttempt: <id>*".
            return string.Format( "{0}: {1}{2}", this.GetType().Name, AttemptId.GetValueOrDefault( this.TempLocalAttemptId ), IsModified ? "*" : string.Empty );
        }
        #endregion
    }
}
