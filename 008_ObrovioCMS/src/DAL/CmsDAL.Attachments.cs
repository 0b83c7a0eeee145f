/*
 * Converts attachment and attachment-group rows from SQL Server table-valued functions into
 * Attachment and AttachmentGroup objects, and sends add, edit, remove, restore, title and content
 * changes to stored procedures. Read methods run a SELECT against a cms function through
 * GetDataTable. They then turn each DataRow into an object with GetAttachmentFromDataRow or
 * GetAttachmentGroupFromDataRow, and both of those read per-language titles from a "Languages" XML
 * column through GetAttachmentDescriptionFromXml. Write methods go through ExecuteStoredProcedure
 * and take an optional SqlTransactionContainer, so several calls can share one transaction. Adding
 * and editing both use [cms].[Attachments_AddOrEdit]; a DBNull @AttachmentId marks an add.
 */
namespace Obrovio.CMS.DAL
{
    using Common;
    using Common.DAL;
    using Microsoft.Data.SqlClient;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Responsible for all attachments related data manipulations to be exectued against SQL server
    /// </summary>
    internal partial class CmsDAL
    {
        #region CONSTANTS

        /// <summary>
        /// Attachment Id
        /// </summary>
        private const string ATT_AttachmentId = "ATT_AttachmentId";

        /// <summary>
        /// Attachment IsRemoved
        /// </summary>
        private const string ATT_IsRemoved = "ATT_IsRemoved";

        /// <summary>
        /// Attachment Name
        /// </summary>
        private const string ATT_Name = "ATT_Name";
        /// <summary>
        /// Attachment Date Craeted
        /// </summary>
        private const string ATT_DateCreated = "ATT_DateCreated";
        /// <summary>
        /// Attachment Date Modifed
        /// </summary>
        private const string ATT_DateModified = "ATT_DateModified";
        /// <summary>
        /// Attachment ParentAttachmentId
        /// </summary>
        private const string ATT_ParentAttachmentId = "ATT_ParentAttachmentId";
        /// <summary>
        /// Attachment Title
        /// </summary>
        private const string ATT_Title = "ATT_Title";

        /// <summary>
        /// Attachment Group Id
        /// </summary>
        private const string AGR_GroupId = "AGR_GroupId";

        /// <summary>
        /// Attachment Order
        /// </summary>
        private const string ATT_Order = "ATT_Order";

        /// <summary>
        /// Attachment Group IsVisible
        /// </summary>
        private const string AGR_IsVisible = "AGR_IsVisible";
        /// <summary>
        /// Attachment Group IsRemoved
        /// </summary>
        private const string AGR_IsRemoved = "AGR_IsRemoved";
        /// <summary>
        /// Attachment IsVisible
        /// </summary>
        private const string ATT_IsVisible = "ATT_IsVisible";
        /// <summary>
        /// Attachment Group Date Created
        /// </summary>
        private const string AGR_DateCreated = "AGR_DateCreated";
        /// <summary>
        /// Attachment Group Date Modified
        /// </summary>
        private const string AGR_DateModified = "AGR_DateModified";
        #endregion // CONSTANTS

        /// <summary>
        /// Parses XML in which every child node of the root must be an element carrying an
        /// LNG_LanguageId attribute and, optionally, an ATT_Title attribute. For example, a root
        /// holding one child with LNG_LanguageId="2" and ATT_Title="Logo" yields the pair (2,
        /// "Logo"). XElement.Parse runs at once, but the Select projection is deferred, so a
        /// missing or non-numeric language id throws only when the caller enumerates the result.
        /// </summary>
        private IEnumerable<KeyValuePair<int, string>> GetAttachmentDescriptionFromXml(string xml)
        {
            // Null or empty input skips parsing entirely, so a row whose Languages column is
            // DBNull produces no titles instead of an XML parse error.
            if (!String.IsNullOrEmpty(xml))
                return XElement.Parse(xml).Nodes().Select(n =>
                {
                    // The cast uses "as", so a child node that is not an element becomes null and
                    // fails on the attribute lookup.
                    var element = (n as XElement);
                    // A missing ATT_Title attribute gives a null title for that language rather
                    // than skipping the language.
                    return new KeyValuePair<int, string>(
                        Convert.ToInt32(element.Attribute(LNG_LanguageId).Value),
                        element.Attribute(ATT_Title) != null ? element.Attribute(ATT_Title).Value : null
                    );
                });
            // Returns a fresh empty array, so callers can always enumerate the result.
            return new KeyValuePair<int, string>[] { };
        }

        /// <summary>
        /// Builds an Attachment from one function row. The row must have non-null id, tree item,
        /// group, visibility, order, name and date columns, plus a "Languages" column. Only
        /// LNG_LanguageId and ATT_ParentAttachmentId may be DBNull; they map to null.
        /// </summary>
        private Obrovio.CMS.Attachments.Attachment GetAttachmentFromDataRow(DataRow dr)
        {
            int id = Convert.ToInt32(dr[ATT_AttachmentId]);
            int itemId = Convert.ToInt32(dr[TIT_TreeItemId]);
            int groupId = Convert.ToInt32(dr[AGR_GroupId]);
            bool isVisible = Convert.ToBoolean(dr[ATT_IsVisible]);
            int order = Convert.ToInt32(dr[ATT_Order]);
            // The IsNull check comes before the conversion because Convert.ToInt32 throws on
            // DBNull; a row without a language therefore gets a null langId.
            int? langId = !dr.IsNull(LNG_LanguageId) ? (int?)Convert.ToInt32(dr[LNG_LanguageId]) : null;
            string name = dr[ATT_Name].ToString();
            DateTime dateCreated = Convert.ToDateTime(dr[ATT_DateCreated]);
            DateTime dateModified = Convert.ToDateTime(dr[ATT_DateModified]);
            // A null parentId is what marks an attachment that has no parent attachment.
            int? parentId = !dr.IsNull(ATT_ParentAttachmentId) ? (int?)Convert.ToInt32(dr[ATT_ParentAttachmentId]) : null;
            return new Obrovio.CMS.Attachments.Attachment(id, itemId, groupId, isVisible, order, langId, name, dateCreated,
                dateModified, parentId, GetAttachmentDescriptionFromXml(dr["Languages"].ToString()));
        }

        /// <summary>
        /// Builds an AttachmentGroup from one group row. The constructor's argument order (tree
        /// item, group, visibility, titles, created, modified) differs from the column order, so
        /// keep it matched when editing.
        /// </summary>
        private Obrovio.CMS.Attachments.AttachmentGroup GetAttachmentGroupFromDataRow(DataRow dr)
        {
            return new Obrovio.CMS.Attachments.AttachmentGroup(
                Convert.ToInt32(dr[TIT_TreeItemId]),
                Convert.ToInt32(dr[AGR_GroupId]),
                Convert.ToBoolean(dr[AGR_IsVisible]),
                GetAttachmentDescriptionFromXml(dr["Languages"].ToString()),
                Convert.ToDateTime(dr[AGR_DateCreated]),
                Convert.ToDateTime(dr[AGR_DateModified])
            );
        }

        /// <summary>
        /// Loads the attachments of one tree item. A null dateDeleted is sent as DBNull, and the
        /// function decides how it filters deleted rows.
        /// </summary>
        internal List<Attachments.Attachment> Attachments_GetByTreeItemId(int treeItemId, DateTime? dateDeleted = null)
        {
            // Sorting by ATT_ParentAttachmentId puts rows with a NULL parent first in SQL Server,
            // so parentless attachments come before their children.
            string selectCommand = $"SELECT * FROM cms.Attachments_GetByTreeItemId(@{TIT_TreeItemId}, @DateDeleted)" +
                $" ORDER BY {ATT_ParentAttachmentId}";

            return (from dr in GetDataTable(selectCommand, false,
                    new SqlParameter($"@{TIT_TreeItemId}", treeItemId),
                    new SqlParameter($"@DateDeleted", dateDeleted != null ? dateDeleted : DBNull.Value)
                ).AsEnumerable() select GetAttachmentFromDataRow(dr)).ToList();
        }

        internal List<Attachments.Attachment> Attachments_GetById(int attachmentId, bool includeDeleted = false,
            SqlTransactionContainer transaction = null)
        {
            return (from dr in GetDataTable($"SELECT * FROM cms.Attachments_GetById(@{ATT_AttachmentId}, @IncludeDeleted)", transaction, false,
                    new SqlParameter($"@{ATT_AttachmentId}", attachmentId), new SqlParameter("@IncludeDeleted", includeDeleted)).AsEnumerable()
                    select GetAttachmentFromDataRow(dr)).ToList();
        }

        /// <summary>
        /// Despite its name, this takes a tree item id and returns all attachment groups of that
        /// tree item from cms.AttachmentGroups_Get.
        /// </summary>
        internal List<Attachments.AttachmentGroup> AttachmentsGroups_GetById(int treeItemId, bool includeDeleted = false,
            SqlTransactionContainer transaction = null)
        {
            return (from dr in GetDataTable($"SELECT * FROM cms.AttachmentGroups_Get(@{TIT_TreeItemId}, @IncludeDeleted)", transaction, false,
                    new SqlParameter($"@{TIT_TreeItemId}", treeItemId), new SqlParameter("@IncludeDeleted", includeDeleted)).AsEnumerable()
                    select GetAttachmentGroupFromDataRow(dr)).ToList();
        }

        /// <summary>
        /// Returns every attachment row from cms.Attachments_GetAll with no filter. Unlike the
        /// other methods, it is public.
        /// </summary>
        public List<Obrovio.CMS.Attachments.Attachment> Attachments_GetAll(SqlTransactionContainer transaction = null)
        {
            return (from dr in GetDataTable("SELECT * FROM cms.Attachments_GetAll()", transaction, false
                    ).AsEnumerable()
                    select GetAttachmentFromDataRow(dr)).ToList();
        }

        internal int Attachments_Add(int userId, int? treeItemId, int? groupId, bool isVisible, string name, 
            bool insertAtStart, out int order, int? languageId = null, int? parentAttachmentId = null, 
            SqlTransactionContainer transaction = null)
        {
            // Both output parameters are created before the call so that the same instances can be
            // read once the command has finished.
            SqlParameter resultParam = SqlParameterEx.CreateOutput("@Result_NewAttachmentId", SqlDbType.Int);
            var orderParam = new SqlParameter("@Order", SqlDbType.Int) { Direction = ParameterDirection.InputOutput };
            ExecuteStoredProcedure<int>("[cms].[Attachments_AddOrEdit]", transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@AttachmentId", DBNull.Value),
                new SqlParameter("@TreeItemId", treeItemId != null ? treeItemId.Value : DBNull.Value),
                new SqlParameter("@GroupId", groupId != null ? groupId.Value : DBNull.Value),
                new SqlParameter("@IsVisible", isVisible),
                new SqlParameter("@InsertAtStart", insertAtStart),
                orderParam,
                new SqlParameter("@Name", name),
                new SqlParameter("@LanguageId", languageId != null ? languageId.Value : DBNull.Value),
                new SqlParameter($"@{ATT_ParentAttachmentId}", parentAttachmentId != null ? parentAttachmentId.Value : DBNull.Value),
                resultParam);
            // Output values are only filled in after ExecuteStoredProcedure returns, so these
            // reads must stay after the call.
            order = orderParam.GetValue<int>();
            return resultParam.GetValue<int>();
        }

        internal void Attachments_Edit(int userId, int attachmentId, int? groupId, bool isVisible, int order, 
            string name, int? languageId = null, int? parentAttachmentId = null, bool? isRemoved = null,
            SqlTransactionContainer transaction = null)
        {
            SqlParameter resultParam = SqlParameterEx.CreateOutput("@Result_NewAttachmentId", SqlDbType.Int);
            ExecuteStoredProcedure<int>("[cms].[Attachments_AddOrEdit]", transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@AttachmentId", attachmentId),
                new SqlParameter("@TreeItemId", DBNull.Value),
                new SqlParameter("@GroupId", groupId != null ? groupId.Value : DBNull.Value),
                new SqlParameter("@IsVisible", isVisible),
                new SqlParameter("@Order", order),
                new SqlParameter("@Name", name),
                new SqlParameter("@LanguageId", languageId != null ? languageId.Value : DBNull.Value),
                new SqlParameter($"@{ATT_ParentAttachmentId}", parentAttachmentId != null ? parentAttachmentId.Value : DBNull.Value),
                new SqlParameter($"@{ATT_IsRemoved}", isRemoved != null ? isRemoved.Value : DBNull.Value),
                resultParam);
        }

        /// <summary>
        /// Removes an attachment, passing the user id, login, client IP, attachment location and
        /// deletion date to the procedure along with the permanent flag.
        /// </summary>
        internal void Attachments_Remove(int attachmentId, 
            int userId, string login, int clientIp, string attachmentLocation,
            DateTime dateDeleted, bool permanent, SqlTransactionContainer transaction = null)
        {
            ExecuteStoredProcedure<int>("[cms].[Attachments_Remove]", transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@AttachmentId", attachmentId),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@UserLogin", login),
                new SqlParameter("@ClientIp", clientIp),
                new SqlParameter("@AttachmentLocation", attachmentLocation),
                new SqlParameter("@DateDeleted", dateDeleted),
                new SqlParameter("@Permanent", permanent));
        }

        /// <summary>
        /// Restores an attachment under the given name; a null parentAttachmentId is sent as
        /// DBNull.
        /// </summary>
        internal void Attachments_Restore(int attachmentId, int? parentAttachmentId, string name, 
            SqlTransactionContainer transaction = null)
        {
            ExecuteStoredProcedure<int>("[cms].[Attachments_Restore]", transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@AttachmentId", attachmentId),
                new SqlParameter("@ParentAttachmentId", parentAttachmentId != null ? parentAttachmentId.Value : DBNull.Value),
                new SqlParameter("@Name", name));
        }

        /// <summary>
        /// Restores one attachment group by id inside the optional transaction.
        /// </summary>
        internal void AttachmentGroups_Restore(int groupId,
            SqlTransactionContainer transaction = null)
        {
            ExecuteStoredProcedure<int>("[cms].[AttachmentGroups_Restore]", transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@GroupId", groupId));
        }

        /// <summary>
        /// Loads deleted attachments for several tree items in a single call by packing the ids
        /// into one XML parameter.
        /// </summary>
        internal List<Attachments.Attachment> Attachments_GetDeleted(List<int> treeItemIds,
            DateTime? dateDeleted,
            SqlTransactionContainer transaction = null)
        {
            // For ids [5, 9] this builds a TreeItems element holding two Id elements with values 5
            // and 9. An empty list gives an empty TreeItems element, and a null list throws from
            // Select before any database call.
            var xml = new XElement("TreeItems", treeItemIds.
                            Select(id => new XElement("Id", id)));
            return (from dr in GetDataTable("SELECT * FROM [cms].[Attachments_GetDeleted](@TreeItemIdsList,@DateDeleted)", transaction, false,
                    new SqlParameter("@TreeItemIdsList", new System.Data.SqlTypes.SqlXml(xml.CreateReader())),
                    new SqlParameter("@DateDeleted", dateDeleted != null ? dateDeleted : DBNull.Value)).
                    AsEnumerable() select GetAttachmentFromDataRow(dr)).ToList();
        }

        /// <summary>
        /// Runs the procedure with no parameters, inside the optional transaction.
        /// </summary>
        internal void Attachments_SetLanguageNullForAll(SqlTransactionContainer transaction = null)
        {
            ExecuteStoredProcedure<int>("[cms].[Attachments_SetLanguageNullForAll]", transaction, cmd => cmd.ExecuteNonQuery());
        }

        /// <summary>
        /// Adds or edits the title of one attachment for one language; userId is passed along with
        /// it.
        /// </summary>
        internal void Attachments_Languages_AddOrEdit(int userId, int attachmentId, int languageId, string title,
            SqlTransactionContainer transaction = null)
        {
            ExecuteStoredProcedure<int>("[cms].[Attachments_Languages_AddOrEdit]", transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@AttachmentId", attachmentId),
                new SqlParameter("@LanguageId", languageId),
                new SqlParameter("@Title", title));
        }

        internal void AttachmentsContents_AddOrEdit(int attachmentId, byte[] content, 
            SqlTransactionContainer transaction = null)
        {
            ExecuteStoredProcedure<int>("[cms].[Attachments_Contents_AddOrEdit]", transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@AttachmentId", attachmentId),
                new SqlParameter("@Content", content));
        }
    }
}
