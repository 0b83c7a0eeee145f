/*
 * Maps audit log rows and their lookup rows (source, event code, server, URL, user) as entity
 * classes, each linking to its lookups by an ID plus a navigation property. Audit.ToAuditEntry
 * turns a row into an AuditEntry bound to the current application's audit manager. It reads Source
 * and EventCode directly, so both must be loaded first; a missing User or Url only becomes a null
 * user name or URL.
 */
using System;
using Obrovio.Common;
using Obrovio.Common.Security.Auditing;

namespace Evvitor.Agent.DAL.Model
{
    public class Audit
    {
        public Guid EntryID { get; set; }

        public short SourceID { get; set; }
        public AuditSource Source { get; set; }

        public int EventCodeID { get; set; }
        public AuditSourceEventCode EventCode { get; set; }

        /// <summary>
        /// Byte key matching AuditServer.ServerId; ToAuditEntry does not pass the server on.
        /// </summary>
        public byte ServerID { get; set; }
        public AuditServer Server { get; set; }

        public int? UrlID { get; set; }
        public AuditUrl Url { get; set; }

        public int? UserID { get; set; }
        public AuditUser User { get; set; }

        public string Message { get; set; }
        public DateTime EventDate { get; set; }
        public AuditType AuditType { get; set; }

        public string ApplicationName { get; set; }
        public int ApplicationID { get; set; }

        public int? ItemId { get; set; }
        public string ItemName { get; set; }

        /// <summary>
        /// Names longer than 50 characters go through Left(50); null, empty or shorter names are
        /// returned unchanged. Reading this with Source not loaded throws a NullReferenceException.
        /// </summary>
        public string AuditSourceName
        {
            get
            {
                if ( !string.IsNullOrEmpty( Source.Name ) && Source.Name.Length > 50 )
                {
                    return Source.Name.Left( 50 );
                }
                return Source.Name;
            }
        }

        public AuditEntry ToAuditEntry()
        {
            // The source name, its item-id name and its item description are wrapped in an
            // EmptyAuditSource, and only the names of the event code, user and URL are passed on,
            // not their IDs.
            return new AuditEntry(
                ApplicationContext.Current.AuditManager,
                new EmptyAuditSource( AuditSourceName, Source.ItemIdName, Source.ItemNameDescription ),
                User?.UserName,
                EventCode.Name,
                Message,
                AuditType,
                ItemId,
                ItemName,
                EventDate,
                Url?.Url
            );
        }
    }

    public class AuditServer
    {
        public byte ServerId { get; set; }
        public string ServerName { get; set; }
    }

    /// <summary>
    /// ItemIdName and ItemNameDescription are copied into the EmptyAuditSource built by
    /// ToAuditEntry.
    /// </summary>
    public class AuditSource
    {
        public short SourceId { get; set; }
        public string Name { get; set; }
        public string ItemIdName { get; set; }
        public string ItemNameDescription { get; set; }
    }

    public class AuditSourceEventCode
    {
        public int AuditSourceCodeId { get; set; }
        public short SourceId { get; set; }
        public string Name { get; set; }
    }

    public class AuditUrl
    {
        public int UrlId { get; set; }
        public string Url { get; set; }
    }

    public class AuditUser
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
    }
}
