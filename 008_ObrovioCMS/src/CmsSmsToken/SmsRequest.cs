/*
 * Represents one stored request tied to an SMS token (HTTP method, path and optional body) as a
 * change-tracked entity that SmsRequestDAL fills from rows and saves. New instances come from the
 * parameterless constructor and receive their RequestsId from the save; loaded ones come through
 * the full constructor. Setters flag IsModified only on real changes. ToString falls back to a
 * temporary per-instance Guid while the id is null.
 */
using System;
using System.Collections.Generic;

namespace Obrovio.CMS.CmsSmsToken
{
    public class SmsRequest
    {
        #region Constructors
        /// <summary>
        /// Marks the object new and unmodified and records its local creation time in a field that
        /// no public member exposes. RequestsId stays null until a save assigns it.
        /// </summary>
        public SmsRequest()
        {
            __isNew = true;
            __isModified = false;
            __isDeleted = false;
            __dateCreated = DateTime.Now;
            __tmpRequestsId = Guid.NewGuid( );
        }
        /// <summary>
        /// Loading constructor: values are stored as given, so a null body stays null here, though
        /// SmsRequestDAL passes an empty string for NULL bodies.
        /// </summary>
        public SmsRequest( Guid? _requestsId, Guid _tokenId, string _httpMethod, string _path, string _body )
        {
            this._requestsId = _requestsId;
            this._tokenId = _tokenId;
            this._httpMethod = _httpMethod;
            this._path = _path;
            this._body = _body;
            __isNew = false;
            __isModified = false;
            __isDeleted = false;
            __tmpRequestsId = Guid.NewGuid( );
        }
        #endregion
        
        #region Private Variables
        private Guid? _requestsId;
        private Guid _tokenId;
        private string _httpMethod;
        private string _path;
        private string _body;
        [NonSerialized] private bool __isNew;
        [NonSerialized] private bool __isModified;
        [NonSerialized] private bool __isDeleted;
        [NonSerialized] private DateTime __dateCreated;
        [NonSerialized] private DateTime? __dateModified;
		[NonSerialized] private Guid __tmpRequestsId;
        #endregion
        
        #region Public Accessors
        public Guid? RequestsId
        {
            get { return _requestsId; }
            // Nullable comparison: setting null over null, or the same Guid again, does not flag a
            // change, while null to a Guid does, which is what happens after a successful save.
            set { if (_requestsId != value) { _requestsId = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public Guid TokenId
        {
            get { return _tokenId; }
            set { if (_tokenId != value) { _tokenId = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public string HttpMethod
        {
            get { return _httpMethod; }
            set { if (_httpMethod != value) { _httpMethod = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        public string Path
        {
            get { return _path; }
            set { if (_path != value) { _path = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
        /// <summary>
        /// SmsRequestDAL sends a null Body as DBNull, so null here means no body is stored.
        /// </summary>
        public string Body
        {
            get { return _body; }
            set { if (_body != value) { _body = value; __isModified = true; __dateModified = DateTime.Now; } }
        }
		[System.Xml.Serialization.XmlIgnore]
		internal Guid TempLocalRequestsId
        {
			get { return __tmpRequestsId; }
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
            // Output example: "SmsRequest: <guid>" for a saved, unchanged request, with a trailing
            // * once any setter has changed a value.
            return string.Format( "{0}: {1}{2}", this.GetType().Name, RequestsId.GetValueOrDefault( this.TempLocalRequestsId ), IsModified ? "*" : string.Empty );
        }
        #endregion
    }
}
