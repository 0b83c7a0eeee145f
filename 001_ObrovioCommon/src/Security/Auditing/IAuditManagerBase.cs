/*
 * Declares the same audit members as IAuditManager, except that ApplicationName can also be set
 * here. Entries are built with Create and stored with LogEntry, exceptions go to LogException, and
 * paged queries, counts, id lookups and ClearLog read or trim the stored log. Server names map to
 * byte ids and back.
 */
using System;
using System.Collections.Generic;

namespace Obrovio.Common.Security.Auditing
{
    public interface IAuditManagerBase
    {
        int ApplicationID { get; }
        /// <summary>
        /// Settable here, unlike the read-only ApplicationName of IAuditManager.
        /// </summary>
        string ApplicationName { get; set; }
        string ServerName { get; }

        void ClearLog(DateTime date);

        /// <summary>
        /// The Create overloads identify the user by Guid, by numeric id, by name, or not at all.
        /// ItemId and ItemName are optional and default to null.
        /// </summary>
        AuditEntry Create(IAuditable Source, Guid UserGuid, string EventName, string Message,
            AuditType AuditType, int? ItemId = null, string ItemName = null);
        AuditEntry Create(IAuditable Source, int UserId, string EventName, string Message,
            AuditType AuditType, int? ItemId = null, string ItemName = null);
        AuditEntry Create(IAuditable Source, string EventName, string Message,
            AuditType AuditType, int? ItemId = null, string ItemName = null);
        AuditEntry Create(IAuditable Source, string UserName, string EventName, string Message,
            AuditType AuditType, int? ItemId = null, string ItemName = null);

        List<AuditEntry> GetAllEvents(int pageIndex, int pageSize);
        /// <summary>
        /// The extended query takes a sort column, a nullable SortOrder and a where text as well as
        /// the page index and size.
        /// </summary>
        List<AuditEntry> GetAllEvents(int pageIndex, int pageSize, string sortColumn, SortOrder? sort, string where);

        AuditEntry GetEntryById(Guid AuditEntryId);

        int GetEventsCount();

        byte GetServerIdByName(string serverName);
        /// <summary>
        /// Converts a byte server id back to its name, the reverse of GetServerIdByName; a byte
        /// allows at most 256 ids.
        /// </summary>
        string GetServerNameById(byte serverId);

        List<AuditEntry> GetTopEntries();
        bool LogEntry(AuditEntry AuditEntry);
        /// <summary>
        /// The out Guid returns the stored entry's id, which GetEntryById accepts.
        /// </summary>
        bool LogEntry(AuditEntry AuditEntry, out Guid EntryGuid);
        AuditEntry LogException(Exception ex, IAuditable sender);
        AuditEntry LogException(Exception ex, IAuditable sender, int? itemId);
        AuditEntry LogException(Exception ex, IAuditable sender, int? itemId, string itemName);
        AuditEntry LogException(Exception ex, IAuditable sender, string itemName);
    }
}
