/*
 * Declares the data-access contract for the audit log: paged reads with optional sort and filter,
 * lookup by id, counting, saving, clearing by a date, and name-to-id lookups whose return types
 * match the id parameters that SaveAuditEntry takes.
 */
using System;
using System.Collections.Generic;

namespace Obrovio.Common.Security.Auditing
{
	public interface IAuditManagerDAL
	{
		IEnumerable<AuditEntry> GetAllEvents(int pageIndex, int pageSize);
		IEnumerable<AuditEntry> GetAllEvents(int pageIndex, int pageSize, string sortColumn, SortOrder? sort, string where);
		AuditEntry GetEntryById(Guid AuditEntryId);
		int LogItemsCount();
		bool SaveAuditEntry(AuditEntry? ae, short audit_sourceId, int? audit_userid, byte audit_serverId, object audit_urlId, int audit_eventCodeId);
		void ClearLog(DateTime date);
		int GetUrlIdByName(string url);
		byte GetServerIdByName(string serverName);
		string GetServerNameById(byte serverId);
		short GetSourceIdByName(IAuditable source);
		int? GetUserIdByName(string userName);
	}
}
