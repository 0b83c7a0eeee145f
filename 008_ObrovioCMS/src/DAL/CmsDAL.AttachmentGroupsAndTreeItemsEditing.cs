using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;

using Microsoft.Data.SqlClient;

using Obrovio.CMS.Attachments;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Pages.TreeItems;
using Obrovio.Common.DAL;

namespace Obrovio.CMS.DAL
{
	internal partial class CmsDAL : UniformDatabaseAccess<CmsDAL>
	{
		#region AttachmentsContents

		internal void AttachmentsContents_Copy(int sourceAttachmentId, int targetAttachmentId, SqlTransactionContainer transaction = null)
		{
			ExecuteStoredProcedure(
				"[cms].[Attachments_Contents_Copy]",
				transaction,
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@SourceAttachmentId", sourceAttachmentId),
				new SqlParameter("@TargetAttachmentId", targetAttachmentId)
			);
		}

		/// <summary>
		/// Writes the stored bytes of one attachment into outputStream. The caller owns the stream
		/// and must flush and dispose it; this method only writes to it.
		/// </summary>
		public void StreamAttachmentContent(Stream outputStream, int attachmentId)
		{
			using (var connection = GetSqlConnection())
			using (var command = connection.CreateCommand())
			{
				connection.Open();
				// "top 1" means at most one row is read, so the stream never holds the contents of
				// two rows back to back. If no row matches, nothing is written and no error is
				// raised.
				command.CommandText = "select top 1 ACT_Content from [cms].[Attachments_Contents] WHERE ATT_AttachmentId = @AttachmentId";
				command.Parameters.Add(new SqlParameter("@AttachmentId", attachmentId));

				// SequentialAccess reads the content in chunks instead of loading the whole value
				// into memory. Columns must then be read in order and each byte offset only moves
				// forward, which is why bytesOffset only ever grows.
				using (var reader = command.ExecuteReader(CommandBehavior.SequentialAccess))
				{
					var outByte = new byte[1024];

					while (reader.Read())
					{
						int bytesRead = 0;
						long bytesOffset = 0;

						// GetBytes copies at most 1024 bytes from the column, starting at
						// bytesOffset, and returns how many it copied; 0 means the end of the
						// value, which ends the loop. For example, 2500 bytes are written as 1024,
						// 1024 and 452, then the next call returns 0.
						while ((bytesRead = (int)reader.GetBytes(0, bytesOffset, outByte, 0, 1024)) > 0)
						{
							outputStream.Write(outByte, 0, bytesRead);
							bytesOffset += bytesRead;
						}
					}
				}
			}
		}

		internal DataTable Attachment_FindUsage(int attachmentId, int languageId)
		{
			return GetDataTable(
				"SELECT * FROM [cms].[Attachment_FindUsage](@AttachmentId, @LanguageId)",
				false,
				new SqlParameter("@AttachmentId", attachmentId),
				new SqlParameter("@LanguageId", languageId));
		}

		#endregion

		#region AttachmentGroups

		internal List<AttachmentGroup> AttachmentGroups_Get(
			int treeItemId,
			bool includeDeleted = false,
			SqlTransactionContainer transaction = null)
		{
			return GetDataTable(
				"SELECT * FROM [cms].[AttachmentGroups_Get](@TreeItemId, @IncludeDeleted)", transaction, false,
				new SqlParameter("@TreeItemId", treeItemId),
				new SqlParameter("@IncludeDeleted", includeDeleted))
				.AsEnumerable().Select(dr => GetAttachmentGroupFromDataRow(dr)).ToList();
		}

		internal List<AttachmentGroup> AttachmentGroups_GetAll(
			bool includeDeleted = false,
			SqlTransactionContainer transaction = null)
		{
			return GetDataTable(
				"SELECT * FROM [cms].[AttachmentGroups_GetAll](@IncludeDeleted)", transaction, false,
				new SqlParameter("@IncludeDeleted", includeDeleted))
				.AsEnumerable().Select(dr => GetAttachmentGroupFromDataRow(dr)).ToList();
		}

		public int AttachmentGroups_AddOrEdit(int treeItemId,
			int? groupId,
			int languageId,
			string title,
			bool isVisible,
			bool? isRemoved = null)
		{
			// @GroupId is both input and output. Null or absent means a new group, and on return
			// it holds the id of the added or edited group.
			var returnParamGroupId = new SqlParameter
			{
				Direction = ParameterDirection.InputOutput,
				ParameterName = "@GroupId",
				SqlDbType = SqlDbType.Int,
				Value = groupId
			};

			ExecuteStoredProcedure(
				"[cms].[AttachmentGroups_AddOrEdit]",
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@TreeItemId", treeItemId),
				returnParamGroupId,
				new SqlParameter("@LanguageId", languageId),
				new SqlParameter("@Title", string.IsNullOrEmpty(title) ? DBNull.Value : (object)title),
				new SqlParameter("@IsVisible", isVisible),
				new SqlParameter("@IsRemoved", isRemoved ?? (object)DBNull.Value)
			);

			// Reads the group id the procedure wrote back. Convert.ToInt32 throws if the procedure
			// leaves it NULL.
			return Convert.ToInt32(returnParamGroupId.Value);
		}

		public void AttachmentGroups_Remove(
			int groupId,
			int userId,
			string login,
			int clientIp,
			string groupLocation,
			string attachmentsLocation,
			DateTime dateDeleted,
			bool permanent,
			SqlTransactionContainer transaction = null)
		{
			ExecuteStoredProcedure("[cms].[AttachmentGroups_Remove]", transaction,
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@GroupId", groupId),
				new SqlParameter("@UserId", userId),
				new SqlParameter("@UserLogin", login),
				new SqlParameter("@ClientIp", clientIp),
				new SqlParameter("@GroupLocation", groupLocation),
				new SqlParameter("@AttachmentsLocation", attachmentsLocation),
				new SqlParameter("@DateDeleted", dateDeleted),
				new SqlParameter("@Permanent", permanent)
			);
		}

		#endregion

		#region TreeItems

		internal TreeItemSaveResult TreeItems_Edit(
			int userId,
			string login,
			int clientIp,
			int? treeItemId,
			int? treeItemHistoryId,
			int? parentItemId,
			int? defaultItemId,
			string icon,
			TreeItemType itemType,
			string typeName,
			bool isVisible,
			bool isRequireSsl,
			int? templateId,
			int? bindedId,
			bool blockUserEdit,
			int? folderTemplateId,
			DateTime? validFrom,
			DateTime? validTo,
			int? workflowId,
			string name,
			string componentName,
			bool forceOverwrite,
			bool publish,
			SqlTransactionContainer transaction = null)
		{
			// A parent id of -1 is treated as "no parent" and is sent as NULL, just like a null
			// parentItemId.
			if (parentItemId == -1) parentItemId = null;

			// The procedure's RETURN value is read back as the save status; other results come
			// through the output parameters.
			var @return = new SqlParameter { Direction = ParameterDirection.ReturnValue };
			var resultTreeItemId = SqlParameterEx.CreateOutput("@Result_NewItemId", SqlDbType.Int);
			var resultTreeItemHistoryId = SqlParameterEx.CreateOutput("@Result_NewItemHistoryId", SqlDbType.Int);
			var resultPublishedItemHistoryId = SqlParameterEx.CreateOutput("@Result_PublishedItemHistoryId", SqlDbType.Int);
			// The login output needs an explicit size. Without one, SqlClient cannot bind an
			// NVarChar output parameter, so the 256 must be at least the length the procedure can
			// return.
			var resultLogin = SqlParameterEx.CreateOutput("@ResultLogin", SqlDbType.NVarChar);
			resultLogin.Size = 256;

			ExecuteStoredProcedure(
				"cms.TreeItems_AddOrEdit",
				transaction,
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@USR_UserId", userId),
				new SqlParameter("@USR_Login", login),
				new SqlParameter("@TIH_ClientIp", clientIp),
				new SqlParameter("@TIT_TreeItemId", treeItemId ?? (object)DBNull.Value),
				new SqlParameter("@TIH_TreeItemHistoryId", treeItemHistoryId ?? (object)DBNull.Value),
				new SqlParameter("@TIT_ParentItemId", parentItemId.HasValue ? (object)parentItemId.Value : DBNull.Value),
				new SqlParameter("@TIT_DefaultItemId", defaultItemId.HasValue ? (object)defaultItemId.Value : DBNull.Value),
				new SqlParameter("@TIT_Icon", string.IsNullOrEmpty(icon) ? DBNull.Value : (object)icon),
				new SqlParameter("@TIT_IsVisible", isVisible),
				new SqlParameter("@TIT_IsRequireSSL", isRequireSsl),
				new SqlParameter("@TIT_TemplateId", templateId ?? (object)DBNull.Value),
				new SqlParameter("@TIT_ItemType", (byte)itemType),
				new SqlParameter("@TIT_TypeName", !string.IsNullOrEmpty(typeName) ? (object)typeName : DBNull.Value),
				new SqlParameter("@TIT_BindedId", bindedId ?? (object)DBNull.Value),
				new SqlParameter("@TIT_BlockUserEdit", blockUserEdit),
				new SqlParameter("@TIT_FolderTemplateId", folderTemplateId ?? (object)DBNull.Value),
				new SqlParameter("@TIT_ValidFrom", validFrom ?? (object)DBNull.Value),
				new SqlParameter("@TIT_ValidTo", validTo ?? (object)DBNull.Value),
				new SqlParameter("@WKF_WorkflowId", workflowId ?? (object)DBNull.Value),
				new SqlParameter("@TIT_Name", (object)name ?? DBNull.Value),
				new SqlParameter("@TIT_ComponentName", (object)componentName ?? DBNull.Value),
				new SqlParameter("@ForceOverwrite", forceOverwrite),
				new SqlParameter("@Publish", publish),
				resultTreeItemId,
				resultTreeItemHistoryId,
				resultPublishedItemHistoryId,
				resultLogin,
				@return
			);

			// The return code is cast straight to TreeItemSaveStatus, so its numbers must match
			// the values the procedure returns.
			return new TreeItemSaveResult
			(
				SqlParameterEx.GetValue<string>(resultLogin),
				(TreeItemSaveStatus)SqlParameterEx.GetValue<int>(@return),
				SqlParameterEx.GetValue<int>(resultTreeItemId),
				SqlParameterEx.GetValue<int>(resultTreeItemHistoryId),
				SqlParameterEx.GetValue<int>(resultPublishedItemHistoryId)
			);
		}

		/// <summary>
		/// A null parentItemId is sent as NULL.
		/// </summary>
		internal void TreeItems_Copy(int userId, int treeItemId, int? parentItemId, SqlTransactionContainer transaction = null)
		{
			ExecuteStoredProcedure(
				"[cms].[TreeItems_Copy]",
				transaction,
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@UserId", userId),
				new SqlParameter("@TreeItemId", treeItemId),
				new SqlParameter("@ParentItemId", parentItemId.HasValue ? (object)parentItemId.Value : DBNull.Value)
			);
		}

		/// <summary>
		/// A null parentItemId is sent as NULL.
		/// </summary>
		internal void TreeItems_Move(
			int userId,
			string login,
			int clientIp,
			int treeItemId,
			int? parentItemId,
			SqlTransactionContainer transaction = null)
		{
			ExecuteStoredProcedure(
				"[cms].[TreeItems_Move]",
				transaction,
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@UserId", userId),
				new SqlParameter("@UserLogin", login),
				new SqlParameter("@ClientIp", clientIp),
				new SqlParameter("@TreeItemId", treeItemId),
				new SqlParameter("@ParentItemId", parentItemId.HasValue ? (object)parentItemId.Value : DBNull.Value)
			);
		}

		internal void TreeItems_Remove(
			int treeItemId,
			int userId,
			string login,
			int clientIp,
			string location,
			DateTime dateDeleted,
			int languageId,
			bool permanent,
			SqlTransactionContainer transaction = null)
		{
			ExecuteStoredProcedure(
				"[cms].[TreeItems_Remove]",
				transaction,
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@TreeItemId", treeItemId),
				new SqlParameter("@UserId", userId),
				new SqlParameter("@UserLogin", login),
				new SqlParameter("@ClientIp", clientIp),
				new SqlParameter("@Location", location),
				new SqlParameter("@DateDeleted", dateDeleted),
				new SqlParameter("@LanguageId", languageId),
				new SqlParameter("@Permanent", permanent)
			);
		}

		internal void TreeItems_Publish(
			int treeItemId,
			int treeItemHistoryId,
			List<int> idsOfLanguagesToEnable,
			out List<int> idsOfUpdatedLanguages,
			SqlTransactionContainer transaction = null)
		{
			// Declared as an Xml output so the procedure can return the updated language ids as a
			// list in one value.
			var updatedLanguageIdParameter = new SqlParameter("@UpdatedLanguageIds", SqlDbType.Xml);
			updatedLanguageIdParameter.Direction = ParameterDirection.Output;

			ExecuteStoredProcedure(
				"[cms].[TreeItems_Publish]",
				transaction,
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@TIT_TreeItemId", treeItemId),
				new SqlParameter("@TIH_TreeItemHistoryId", treeItemHistoryId),
				new SqlParameter("@IdsOfLanguagesToEnable", new SqlXml(LanguageIds_ToXml(idsOfLanguagesToEnable).CreateReader())),
				updatedLanguageIdParameter);

			// A NULL or blank output means no languages were updated, and the result is an empty
			// list rather than null.
			if ((updatedLanguageIdParameter.Value == DBNull.Value) || String.IsNullOrWhiteSpace(Convert.ToString(updatedLanguageIdParameter.Value)))
			{
				idsOfUpdatedLanguages = new List<int>();
			}
			else
			{
				// The XML is expected to have one child element per language, each holding an
				// integer id. Convert.ToInt32 throws if a child's text is not a number.
				var updatedLanguageIdXml = System.Xml.Linq.XElement.Parse(
					Convert.ToString(updatedLanguageIdParameter.Value));

				idsOfUpdatedLanguages = updatedLanguageIdXml.Elements().Select(
					e => Convert.ToInt32(e.Value)).ToList();
			}
		}

		private System.Xml.Linq.XElement LanguageIds_ToXml(IEnumerable<int> languageIds)
		{
			// Builds <Language_Ids><Language_Id>n</Language_Id>...</Language_Ids>. An empty input
			// gives an empty root element, not NULL.
			return new System.Xml.Linq.XElement("Language_Ids",
				from i in languageIds
				select new System.Xml.Linq.XElement("Language_Id", i));
		}

		internal DataTable TreeItems_GetDeleted(
			int parentTreeItemId,
			DateTime? dateDeleted,
			SqlTransactionContainer transaction = null)
		{
			// A null dateDeleted is sent as NULL to the function.
			return GetDataTable(
				"SELECT * FROM [cms].[TreeItems_GetDeleted](@ParentTreeItemId,@DateDeleted)",
				transaction,
				false,
				new SqlParameter("@ParentTreeItemId", parentTreeItemId),
				new SqlParameter("@DateDeleted", dateDeleted ?? (object)DBNull.Value)
			);
		}

		internal void TreeItems_Restore(int treeItemId, int? parentTreeItemId, SqlTransactionContainer transaction = null)
		{
			ExecuteStoredProcedure(
				"[cms].[TreeItems_Restore]",
				transaction,
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@TreeItemId", treeItemId),
				new SqlParameter("@ParentTreeItemId", parentTreeItemId ?? (object)DBNull.Value)
			);
		}

		/// <summary>
		/// A null bindedId or parentTreeItemId is sent as NULL.
		/// </summary>
		internal void TreeItems_Restore(int treeItemId, int? parentTreeItemId, int? bindedId, SqlTransactionContainer transaction = null)
		{
			ExecuteStoredProcedure(
				"[cms].[TreeItems_Restore]",
				transaction,
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@TreeItemId", treeItemId),
				new SqlParameter("@ParentTreeItemId", parentTreeItemId ?? (object)DBNull.Value),
				new SqlParameter("@BindedId", bindedId ?? (object)DBNull.Value)
			);
		}

		internal DateTime? TreeItems_GetDateDeleted(int treeItemId, SqlTransactionContainer transaction = null)
		{
			// At most the first row is used. With no such item the result is null, the same as for
			// an item that is not deleted.
			return GetDataTable(
				"SELECT TIT_DateDeleted FROM [cms].[TreeItems] WHERE TIT_TreeItemId = @TreeItemId", transaction, false,
				new SqlParameter("@TreeItemId", treeItemId)
				).AsEnumerable().Select(
					dr => dr.IsNull("TIT_DateDeleted") ? (DateTime?)null : Convert.ToDateTime(dr["TIT_DateDeleted"])
				).FirstOrDefault();
		}

#if false // repeat of RenamePathResult in CmsDAL.WebCallsFirstUncompleted.cs, whose names the caller uses: out of the build
		/// <summary>
		/// The numbers match the return codes of cms.TreeItems_Language_RenamePath and must not be
		/// renumbered.
		/// </summary>
		internal enum RenamePathResult
		{
			Saved = 1,
			TreeItemNotFound = 2,
			ExistingTreeItemFound = 3,
		}
#endif

		internal RenamePathResult TreeItems_Language_RenamePath(
			int userId,
			string login,
			int clientIp,
			int treeItemId,
			int languageId,
			string path,
			out int? foundTreeItemId,
			out int? foundLngId,
			SqlTransactionContainer transaction = null)
		{
			// Out values start as null and are set only when the procedure returns a non-NULL id.
			// They describe the item and language found when the result is ExistingTreeItemFound.
			foundTreeItemId = null;
			foundLngId = null;

			var returnValue = new SqlParameter
			{
				Direction = ParameterDirection.ReturnValue
			};

			var treeItemIdOutput = new SqlParameter
			{
				Direction = ParameterDirection.Output,
				ParameterName = "@FoundTreeItemId",
				SqlDbType = SqlDbType.Int
			};

			var lngIdOutput = new SqlParameter
			{
				Direction = ParameterDirection.Output,
				ParameterName = "@FoundLngId",
				SqlDbType = SqlDbType.Int
			};

			ExecuteStoredProcedure(
				"cms.TreeItems_Language_RenamePath",
				transaction,
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@USR_UserId", userId),
				new SqlParameter("@TIT_TreeItemId", treeItemId),
				new SqlParameter("@LNG_LanguageId", languageId),
				new SqlParameter("@TIT_Path", path),
				new SqlParameter("@USR_Login", login),
				new SqlParameter("@TIH_ClientIp", clientIp),
				treeItemIdOutput,
				lngIdOutput,
				returnValue
			);

			// The return code is cast straight to RenamePathResult (CmsDAL.WebCallsFirstUncompleted.cs), so the procedure's
			// RETURN values must be those of that enum.
			var resultCode = (RenamePathResult)(int)returnValue.Value;

			// A DBNull check is done first so a NULL output leaves the out value null.
			if (treeItemIdOutput.Value != DBNull.Value)
				foundTreeItemId = SqlParameterEx.GetValue<int?>(treeItemIdOutput);

			if (lngIdOutput.Value != DBNull.Value)
				foundLngId = SqlParameterEx.GetValue<int?>(lngIdOutput);

			return resultCode;
		}

		internal void TreeItems_Languages_RemoveNotIn(
			int userId,
			int treeItemId,
			int[] languageIds,
			SqlTransactionContainer transaction = null)
		{
			// Builds a comma-separated list, so { 1, 3, 7 } becomes "1,3,7". Aggregate without a
			// seed throws InvalidOperationException on an empty array, so callers must pass at
			// least one language id. A null array throws before the procedure runs.
			var idsRangeSequence = languageIds.Select(lid => lid.ToString()).Aggregate((s1, s2) => s1 + "," + s2);

			ExecuteStoredProcedure(
				"[cms].[TreeItems_Languages_RemoveNotIn]",
				transaction,
				(sqlComm, result) => result = Convert.ToInt32(sqlComm.Parameters["@ResultValue"].Value),
				new SqlParameter("@UserId", userId),
				new SqlParameter("@TreeItemId", treeItemId),
				new SqlParameter("@LanguageIDsRange", idsRangeSequence));
		}

		/// <summary>
		/// Passing NULL for both ids asks the function for all tree items rather than a single one.
		/// </summary>
		private DataTable TreeItemsDataTable_Get(SqlTransactionContainer transaction = null)
		{
			return GetDataTable("select * from [cms].[TreeItems_Get](@TreeItemId,@TreeItemHistoryId)", transaction, false,
				new SqlParameter("@TreeItemId", DBNull.Value),
				new SqlParameter("@TreeItemHistoryId", DBNull.Value)
				);
		}

		/// <summary>
		/// A null history id is sent as NULL to the function. GetSingleRow decides what happens
		/// when no row matches.
		/// </summary>
		private DataRow TreeItemsDataTable_Get(int treeItemId, int? treeItemHistoryId, SqlTransactionContainer transaction = null)
		{
			return GetSingleRow("select * from [cms].[TreeItems_Get](@TreeItemId,@TreeItemHistoryId)", transaction, false,
				new SqlParameter("@TreeItemId", treeItemId),
				new SqlParameter("@TreeItemHistoryId", treeItemHistoryId ?? (object)DBNull.Value)
				);
		}

		internal TreeItemRow TreeItems_Get(int treeItemId, int? treeItemHistoryId = null)
		{
			return new TreeItemRow(TreeItemsDataTable_Get(treeItemId, treeItemHistoryId));
		}

		#endregion
	}
}
