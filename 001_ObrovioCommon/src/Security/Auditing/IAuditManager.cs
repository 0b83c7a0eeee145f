/*
 * Writes and reads audit entries for an application on a server. Create builds entries that record
 * source, user, event name, message, AuditType and an optional item, and LogEntry stores an entry.
 * LogException records exceptions, and paged queries, counts, lookups by id and ClearLog work on
 * the stored log. Server names map to byte ids and back.
 */
using System;
using System.Collections.Generic;

namespace Obrovio.Common.Security.Auditing
{
    public interface IAuditManager
    {
        int ApplicationID { get; }
        string ApplicationName { get; }
        string ServerName { get; }

        void ClearLog(DateTime date);
        /// <summary>
        /// The Create overloads differ only in how the user is given: by Guid, by numeric id, by
        /// name, or not at all. ItemId and ItemName are optional and default to null.
        /// </summary>
        AuditEntry Create(IAuditable Source, Guid UserGuid, string EventName, string Message, AuditType AuditType,
            int? ItemId = null, string ItemName = null);
        AuditEntry Create(IAuditable Source, int UserId, string EventName, string Message, AuditType AuditType,
            int? ItemId = null, string ItemName = null);
        AuditEntry Create(IAuditable Source, string EventName, string Message, AuditType AuditType,
            int? ItemId = null, string ItemName = null);
        AuditEntry Create(IAuditable Source, string UserName, string EventName, string Message, AuditType AuditType,
            int? ItemId = null, string ItemName = null);

        List<AuditEntry> GetAllEvents(int pageIndex, int pageSize);
        /// <summary>
        /// Adds to the paged query a sort column, an optional SortOrder that may be null, and a
        /// where text.
        /// </summary>
        List<AuditEntry> GetAllEvents(int pageIndex, int pageSize, string sortColumn, SortOrder? sort, string where);

        AuditEntry GetEntryById(Guid AuditEntryId);

        int GetEventsCount();

        /// <summary>
        /// Server ids are bytes, so at most 256 distinct servers can be numbered.
        /// </summary>
        byte GetServerIdByName(string serverName);
        string GetServerNameById(byte serverId);

        List<AuditEntry> GetTopEntries();
        bool LogEntry(AuditEntry AuditEntry);
        /// <summary>
        /// Also returns the stored entry's Guid through the out parameter, for use with
        /// GetEntryById.
        /// </summary>
        bool LogEntry(AuditEntry AuditEntry, out Guid EntryGuid);
        /// <summary>
        /// The overloads differ only in the optional item details attached: an item id, an item
        /// name, or both.
        /// </summary>
        AuditEntry LogException(Exception ex, IAuditable sender);
        AuditEntry LogException(Exception ex, IAuditable sender, int? itemId);
        AuditEntry LogException(Exception ex, IAuditable sender, int? itemId, string itemName);
        AuditEntry LogException(Exception ex, IAuditable sender, string itemName);
    }
}
