/*
 * Reads and writes the audit log and resolves the lookup ids that audit rows refer to. The source,
 * user, server and url lookups call stored procedures that return the id in an output parameter.
 * SaveAuditEntry takes those ids as arguments and inserts one row into cms.Audits. Listing,
 * single-entry lookup, counting and purging work directly on the log through table functions or
 * plain SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security.Auditing
{
	internal class AuditManagerDAL : UniformDatabaseAccess<AuditManagerDAL>, IAuditManagerDAL
	{
		public IEnumerable<AuditEntry> GetAllEvents(int pageIndex, int pageSize)
		{
			// An empty sort column, an empty filter and a null sort order are all sent to the
			// procedure as DBNull.
			return GetAllEvents(pageIndex, pageSize, string.Empty, null, string.Empty);
		}

		public IEnumerable<AuditEntry> GetAllEvents(int pageIndex, int pageSize, string sortColumn, SortOrder? sort, string where)
		{
			// The sort order is passed by its enum name. Select is deferred, so AuditEntry.Create
			// runs over the already fetched table each time the result is enumerated.
			return GetDataTable("cms.Audits_GetAll", true, new SqlParameter(PageIndex, pageIndex), new SqlParameter(PageSize, pageSize), new SqlParameter("@SortColumn", string.IsNullOrEmpty(sortColumn) ? (object)DBNull.Value : sortColumn), new SqlParameter("@SortDir", !sort.HasValue ? (object)DBNull.Value : sort.ToString()), new SqlParameter("@WhereExp", !string.IsNullOrEmpty(where) ? where : (object)DBNull.Value)).AsEnumerable().Select(dr => AuditEntry.Create(dr));
		}

		public AuditEntry GetEntryById(Guid AuditEntryId)
		{
			return AuditEntry.Create(GetSingleRow("SELECT * FROM cms.Audits_GetAuditEntry(@AUD_AuditEntryId)", false, new SqlParameter("@AUD_AuditEntryId", AuditEntryId)));
		}

		public int LogItemsCount()
		{
			// The scalar is unboxed straight to int, so this depends on the function returning an
			// int.
			return (int)(base.ExecuteCommand("SELECT cms.AuditingLog_Size()", cmd => cmd.ExecuteScalar())!);
		}

		public bool SaveAuditEntry(AuditEntry ae, short audit_sourceId, int? audit_userid, byte audit_serverId, object audit_urlId, int audit_eventCodeId)
		{
			string StoredProcedureName = @"INSERT INTO cms.Audits 
(AUD_AuditEntryId,ASR_SourceId,AUS_UserId,AUD_DateTime,ASC_AuditSourceCodeId,AUD_ServerId,ATY_AuditTypeId,APP_ApplicationId,AUD_Message,AUD_ItemId,AUD_ItemName,AUR_UrlId) VALUES 
(@AuditEntryId,@SourceId,@UserId,@DateTime,@AuditSourceCodeId,@ServerId,@AuditTypeId,@ApplicationId,@Message,@ItemId,@ItemName,@UrlId)";
			// A missing user id, a missing item id or an empty item name is stored as NULL, while
			// the url id object is passed as given. Returns true when at least one row was
			// inserted.
			return base.ExecuteCommand(StoredProcedureName, cmd => cmd.ExecuteNonQuery(), new SqlParameter("@AuditEntryId", ae.EntryID), new SqlParameter("@SourceId", audit_sourceId), new SqlParameter("@UserId", (object)audit_userid ?? DBNull.Value), new SqlParameter("@DateTime", ae.EventDate), new SqlParameter("@AuditSourceCodeId", audit_eventCodeId), new SqlParameter("@ServerId", audit_serverId), new SqlParameter("@AuditTypeId", ae.ByteAuditType), new SqlParameter("@ApplicationId", ae.ApplicationID), new SqlParameter("@Message", ae.Message), new SqlParameter("@ItemId", ae.ItemId.HasValue ? ae.ItemId.Value : (object)DBNull.Value), new SqlParameter("@ItemName", !string.IsNullOrEmpty(ae.ItemName) ? ae.ItemName : (object)DBNull.Value), new SqlParameter("@UrlId", audit_urlId)) > 0;
		}

		public void ClearLog(DateTime date)
		{
			// Removes only entries strictly older than date; an entry stamped exactly at date is
			// kept.
			base.ExecuteCommand("DELETE FROM cms.Audits WHERE AUD_DateTime<@AUD_DateTime", cmd => cmd.ExecuteNonQuery(), new SqlParameter("@AUD_DateTime", date));
		}

		public int GetUrlIdByName(string url)
		{
			SqlParameter urlIdParam = SqlParameterEx.CreateOutput("@UrlId", SqlDbType.Int);
			ExecuteStoredProcedure("cms.Audits_GetUrl", cmd => cmd.ExecuteNonQuery(), new SqlParameter("@Url", url), urlIdParam);
			return SqlParameterEx.GetValue<int>(urlIdParam);
		}

		public byte GetServerIdByName(string serverName)
		{
			SqlParameter serverIdParam = SqlParameterEx.CreateOutput("@ServerId", SqlDbType.TinyInt);
			ExecuteStoredProcedure("cms.Audits_GetServer", cmd => cmd.ExecuteNonQuery(), new SqlParameter("@ServerName", serverName), serverIdParam);
			return SqlParameterEx.GetValue<byte>(serverIdParam);
		}

		public string GetServerNameById(byte serverId)
		{
			// When no server matches, ExecuteScalar gives null and the method returns an empty
			// string.
			object name = ExecuteCommand("SELECT [AUD_ServerName] FROM [cms].[Audits_Servers] WHERE [AUD_ServerId]=@AUD_ServerId;", cmd => cmd.ExecuteScalar()!, new SqlParameter("@AUD_ServerId", serverId));
			if (name != null)
			{
				return name.ToString()!;
			}
			return string.Empty;
		}

		public short GetSourceIdByName(IAuditable source)
		{
			SqlParameter sourceIdParam = SqlParameterEx.CreateOutput("@SourceId", SqlDbType.SmallInt);
			// A null ItemName_Description is sent as an empty string rather than NULL.
			ExecuteStoredProcedure("cms.Audits_GetSource", cmd => cmd.ExecuteNonQuery(), 
				 new SqlParameter("@SourceName", source.AuditSourceName), 
				 new SqlParameter("@ItemIDName", source.ItemID_Name), 
				 new SqlParameter("@ItemNameDescription", source.ItemName_Description ?? string.Empty), 
				 sourceIdParam);
			return SqlParameterEx.GetValue<short>(sourceIdParam);
		}

		public int? GetUserIdByName(string userName)
		{
			SqlParameter userIdParam = SqlParameterEx.CreateOutput("@UserId", SqlDbType.Int);
			ExecuteStoredProcedure("cms.Audits_GetUser", cmd => cmd.ExecuteNonQuery(), new SqlParameter("@UserName", userName), userIdParam);
			return SqlParameterEx.GetValue<int?>(userIdParam);
		}
	}
}
