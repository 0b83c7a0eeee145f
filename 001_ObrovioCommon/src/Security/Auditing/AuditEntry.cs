using System;
using System.Data;
using System.Security.Principal;

namespace Obrovio.Common.Security.Auditing
{
    /// <summary>
    /// This class is a unified way of storing and passing Audit data between objects representing a single Audit
    /// entry.
    /// </summary>
    public class AuditEntry : IComparable, System.Collections.IEqualityComparer
    {
        /// <summary>
        /// Builds an entry from application input. Source must not be null. The string limits
        /// passed to StringEx.Left are 64, 50, 4000 and 50, and ItemName is limited to 50 below.
        /// </summary>
        public AuditEntry(IAuditManager manager, IAuditable Source, string UserName,
                          string EventName, string Message, AuditType AuditType, int? ItemId, string ItemName,
                          DateTime? EventDate = null, string Url = null)
        {
            // The check runs before anything else because AuditSourceName later reads through
            // Source on every access.
            if (Source == null)
            {
                throw new NullReferenceException("'IAuditable Source' is null.");
            }

            // A fresh Guid per entry is the entry's identity: CompareTo, Equals and GetHashCode
            // all use only EntryID.
            EntryID = Guid.NewGuid();
            // Defaults to local time. QueueWorker compares this value with DateTime.Now and drops
            // entries more than one day old, so callers that pass an old date can have the entry
            // discarded.
            this.EventDate = EventDate ?? DateTime.Now;
            this.Source = new AuditSourceBag(Source);
            this.UserName = StringEx.Left(UserName, 64);
            this.EventName = StringEx.Left(EventName, 50);
            this.Message = StringEx.Left(Message, 4000);
            this.ServerName = StringEx.Left(manager.ServerName, 50);
            this.AuditType = AuditType;
            this.ItemId = ItemId;
            this.ItemName = ItemName;
            // Null and empty names are kept as they are; only names longer than 50 characters are
            // shortened.
            if (!string.IsNullOrEmpty(this.ItemName) && this.ItemName.Length > 50)
            {
                this.ItemName = StringEx.Left(this.ItemName, 50);
            }

            // If reading the application id or name throws, the entry keeps ApplicationID 0 and a
            // null ApplicationName instead of failing construction.
            try
            {
                ApplicationID = manager.ApplicationID;
                ApplicationName = manager.ApplicationName;
            } catch { } // theoretically we shouldn't get here but in case the app id and name are not valid, DON'T LOG them
            // A passed Url is kept as given. Only the fallback from the current user's request URL
            // goes through the 256 limit.
            this.Url = Url ?? StringEx.Left(ApplicationContext.Current.CurrentUser.RequestUrl, 256);
        }
        
        /// <summary>
        /// Used only by Create(DataRow), which fills the properties itself.
        /// </summary>
        private AuditEntry()
        {
        }

        /// <summary>
        /// An entry unique ID
        /// </summary>
        public Guid EntryID { get; private set; }
        /// <summary>
        /// A reference to the object that initiated the audit 
        /// </summary>
        public IAuditable Source { get; private set; }
        /// <summary>
        /// The user which's actions generated this audit entry
        /// </summary>
        public string UserName { get; private set; }
        /// <summary>
        /// A user specified event name
        /// </summary>
        public string EventName { get; private set; }
        /// <summary>
        /// A user specified message (description)
        /// </summary>
        public string Message { get; private set; }
        /// <summary>
        /// The date the Audit entry was created. This is not the date that it was logged on the server!!
        /// </summary>
        public DateTime EventDate { get; private set; }
        /// <summary>
        /// The name of the server on which the Audit entry has been registered and logged
        /// </summary>
        public string ServerName { get; private set; }
        /// <summary>
        /// The type of the audit such as Warning, Informational, etc.
        /// </summary>
        public AuditType AuditType { get; private set; }
        /// <summary>
        /// The application name as registered in the audit storage
        /// </summary>
        public string ApplicationName { get; private set; }
        /// <summary>
        /// The application ID as registered in the audit storage
        /// </summary>
        public int ApplicationID
        {
            get;
            private set;
        }
        /// <summary>
        /// A reference to an integer ID of an object that can be used in linking audited entries to objects
        /// </summary>
        public int? ItemId { get; private set; }
        /// <summary>
        /// A reference to a string name of an object that can be used giving readable information about the audited object
        /// </summary>
        public string ItemName { get; private set; }
        /// <summary>
        /// A reference to the audit source name (the name of the object that initiated this audit entry)
        /// </summary>
        public string AuditSourceName
        {
            get
            {
                // Read from Source on each access and capped at 50 characters.
                if (!string.IsNullOrEmpty(Source.AuditSourceName) && Source.AuditSourceName.Length > 50)
                {
                    return StringEx.Left(Source.AuditSourceName, 50);
                }
                return Source.AuditSourceName;
            }
        }
        /// <summary>
        /// A reference to the URL where the user was/is, or from where the audit entry was generated
        /// </summary>
        public string Url { get; private set; }

        internal byte ByteAuditType
        {
            get
            {
                // This is a narrowing cast, so AuditType values above 255 would wrap.
                return (byte)AuditType;
            }
        }

        /// <summary>
        /// This method is called to create an audit entry from a source row
        /// </summary>
        internal static AuditEntry Create(DataRow dr)
        {
            // AuditType is parsed by name, so ATY_Name must match an AuditType member or
            // Enum.Parse throws. ApplicationID is not read from the row and stays 0, and null
            // ItemName or Url columns become empty strings.
            AuditEntry entry = new AuditEntry()
            {
                ApplicationName = dr["APP_ApplicationName"].ToString(),
                AuditType = (AuditType)Enum.Parse(typeof(AuditType), dr["ATY_Name"].ToString()),
                EntryID = (Guid)dr["AUD_AuditEntryId"],
                EventDate = (DateTime)dr["AUD_DateTime"],
                EventName = dr["ASC_Name"].ToString(),
                Message = dr["AUD_Message"].ToString(),
                ServerName = dr["AUD_ServerName"].ToString(),
                Source = new EmptyAuditSource(dr["ASR_Name"].ToString(), dr["ASR_ItemIdName"].ToString(), dr["ASR_ItemNameDescription"].ToString()),
                UserName = dr["AUS_UserName"].ToString(),
                ItemId = dr.IsNull("AUD_ItemId") ? null : (int?)dr["AUD_ItemId"],
                ItemName = dr.IsNull("AUD_ItemName") ? String.Empty : (string)dr["AUD_ItemName"],
                Url = dr.IsNull("AUR_Url") ? String.Empty : (string)dr["AUR_Url"]
            };
            return entry;
        }

        public int CompareTo(object obj)
        {
            if (obj is AuditEntry)
            {
                return EntryID.CompareTo((obj as AuditEntry).EntryID);
            }
            // For a non-AuditEntry argument this falls to Guid.CompareTo(object), which throws
            // ArgumentException unless the argument is a Guid or null.
            return EntryID.CompareTo(obj);
        }

        public bool Equals(object x, object y)
        {
            // The same reference, including both null, counts as equal.
            if (x == y) return true;
            if (x == null || y == null) return false;

            if (x is AuditEntry && y is AuditEntry)
            {
                return (x as AuditEntry).EntryID == (y as AuditEntry).EntryID;
            }

            return false;
        }

        public int GetHashCode(object obj)
        {
            if (obj is AuditEntry)
            {
                return (obj as AuditEntry).EntryID.GetHashCode();
            }
            // A null argument throws NullReferenceException here.
            return obj.GetHashCode();
        }
    }
}
