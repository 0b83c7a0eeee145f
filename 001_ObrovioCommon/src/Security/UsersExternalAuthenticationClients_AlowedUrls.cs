using System;

namespace Obrovio.Common.Security
{
    /// <summary>
    /// Represents a UsersExternalAuthenticationClients_AlowedUrls row in the UsersExternalAuthenticationClients_AlowedUrls table.
    /// </summary>
    public class UsersExternalAuthenticationClients_AlowedUrls
    {
        /// <summary>
        /// Initializes a new instance of the UsersExternalAuthenticationClients_AlowedUrls class.
        /// </summary>
        public UsersExternalAuthenticationClients_AlowedUrls()
        {
            // A record built with no arguments counts as new and unchanged, with a creation time
            // and a negative temporary id.
            __isNew = true;
            __isModified = false;
            __isDeleted = false;
            __dateCreated = DateTime.Now;
            // The temporary id falls between -2147483646 and 0 and labels the record in ToString
            // until a stored url id is assigned.
            __tmpUrlId = -1 * random.Next();
        }
        
        /// <summary>
        /// Initializes a new instance of the UsersExternalAuthenticationClients_AlowedUrls class.
        /// </summary>
        public UsersExternalAuthenticationClients_AlowedUrls(System.Int32? _urlId, System.Int32 _usersExternalAuthenticationClientId, System.String _url)
        {
            // This constructor rebuilds a record from stored values. Writing the fields directly
            // leaves the record unmodified and not new.
            this._urlId = _urlId;
            this._usersExternalAuthenticationClientId = _usersExternalAuthenticationClientId;
            this._url = _url;
            __isNew = false;
            __isModified = false;
            __isDeleted = false;
            __tmpUrlId = -1 * random.Next();
        }
    
        /// <summary>
        /// Assigning the url id is limited to this assembly. It clears every tracking flag, so the
        /// record then reads as saved.
        /// </summary>
        public System.Int32? UrlId
        {
            get { return _urlId; }
            internal set
            {
                _urlId = value;
                __isModified = false;
                __isNew = false;
                __isDeleted = false;
            }
        }
        
        /// <summary>
        /// The owning client id is not nullable, and changing it through this setter marks the
        /// record modified.
        /// </summary>
        public System.Int32 UsersExternalAuthenticationClientId
        {
            get { return _usersExternalAuthenticationClientId; }
            set
            {
                if (_usersExternalAuthenticationClientId != value)
                {
                    _usersExternalAuthenticationClientId = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        public System.String Url
        {
            get { return _url; }
            set
            {
                if (_url != value)
                {
                    _url = value;
                    __isModified = true;
                    __dateModified = DateTime.Now;
                }
            }
        }
        
        [System.Xml.Serialization.XmlIgnore]
        internal System.Int32 TempLocalUrlId { get { return __tmpUrlId; } }
        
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
            // The output is like "UsersExternalAuthenticationClients_AlowedUrls: 7", with a
            // trailing asterisk while changes are unsaved.
            return string.Format("{0}: {1}{2}", GetType().Name, UrlId ?? TempLocalUrlId, IsModified ? "*" : string.Empty);
        }
        #region Private fields and properties
        private System.Int32? _urlId;
        private System.Int32 _usersExternalAuthenticationClientId;
        private System.String _url;
        [NonSerialized] private bool __isNew;
        [NonSerialized] private bool __isModified;
        [NonSerialized] private bool __isDeleted;
        [NonSerialized] private DateTime __dateCreated;
        [NonSerialized] private DateTime? __dateModified;
        [NonSerialized] private Int32 __tmpUrlId;
        /// <summary>
        /// Sharing one generator keeps records created close together from drawing the same
        /// temporary id.
        /// </summary>
        private static Random random = new Random();
        #endregion
    }
}
