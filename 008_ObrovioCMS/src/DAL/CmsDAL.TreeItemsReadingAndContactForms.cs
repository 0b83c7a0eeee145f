/*
 * Reads and writes CMS data in SQL Server: tree items with their per-language controls and
 * history, control and language edits, Facebook user activity, dashboard announcements and
 * contact-form submissions. Most methods build SqlParameters, pass them to the base class helpers
 * GetDataTable, ExecuteCommand or ExecuteStoredProcedure, and turn the returned DataRows into row
 * objects through private mapper methods. Contact-form extra values travel as XML. Saving writes
 * one Value element per dictionary entry, with a Key attribute and CDATA text. Reading turns child
 * elements back into a dictionary keyed by the attribute named by CFV_Name. Several methods take
 * an optional SqlTransactionContainer so they can run inside a caller's transaction.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Xml.Linq;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Pages;
using Obrovio.CMS.Pages.TreeItems;
using Obrovio.CMS.Templates;
using Obrovio.Common;
using Obrovio.Common.DAL;

namespace Obrovio.CMS.DAL
{
    internal partial class CmsDAL : UniformDatabaseAccess<CmsDAL>
    {
        #region TreeItems
        /// <summary>
        /// Wraps each row of TreeItemsDataTable_Get in a TreeItemRow, keeping the table's row
        /// order. The list is presized to the row count, and an empty table gives an empty list.
        /// </summary>
        internal List<TreeItemRow> TreeItems_Get(SqlTransactionContainer transaction = null)
        {
            DataTable dt = TreeItemsDataTable_Get(transaction);
            List<TreeItemRow> resArr = new List<TreeItemRow>(dt.Rows.Count);
            foreach (DataRow dr in dt.Rows) resArr.Add(new TreeItemRow(dr));
            return resArr;
        }

        /// <summary>
        /// Reads nothing from the database here; the language-filtered list comes from the
        /// PagesManager singleton.
        /// </summary>
        internal List<TreeItemRow> TreeItems_GetByLanguage(int languageId)
        {
            return PagesManager.Instance.GetByLanguage(languageId);
        }

        internal DataTable TreeItems_Controls_Get(int treeItemId, int? treeItemHistoryId, int languageId, SqlTransactionContainer transaction = null)
        {
            // A history id picks the function that returns the controls as they were in that
            // history entry. Without one, the current controls for the item and language are read.
            if (treeItemHistoryId != null)
            {
                return GetDataTable("select * from [cms].[TreeItems_Controls_GetByHistoryId](@TreeItemId, @TreeItemHistoryId, @LanguageId)", transaction, false,
                    new SqlParameter("@TreeItemId", treeItemId),
                    new SqlParameter("@TreeItemHistoryId", treeItemHistoryId),
                    new SqlParameter("@LanguageId", languageId)
                    );
            }
            return GetDataTable("select * from [cms].[TreeItems_Controls_Get](@TreeItemId, @LanguageId)", transaction, false,
                new SqlParameter("@TreeItemId", treeItemId),
                new SqlParameter("@LanguageId", languageId));
        }

        internal DataTable TreeItems_Controls_Get(IEnumerable<int> treeItemIds, int languageId)
        {
            // Packs the ids into XML for the table-valued function. For example, ids 3 and 7
            // become <TreeItems><Id>3</Id><Id>7</Id></TreeItems>, and an empty sequence gives an
            // empty TreeItems root.
            var innerXml = new XElement("TreeItems", treeItemIds.Select(id => new XElement("Id", id)));

            // Unlike the single-id overload, this one takes no transaction, so it always runs
            // outside any caller's transaction.
            return GetDataTable("SELECT * FROM [cms].[TreeItems_Controls_GetByIds] (@TreeItemIds,@LanguageId)", false,
                new SqlParameter("@TreeItemIds", new SqlXml(innerXml.CreateReader())),
                new SqlParameter("@LanguageId", languageId));
        }

        internal DataTable TreeItemsHistoryDataTable_Get(int treeItemId, bool onlyWithControlsChanged)
        {
            // Sorting on TIH_Created descending puts the newest history entry first, and
            // TreeItems_GetHistory keeps that order.
            return GetDataTable("select * from [cms].[TreeItems_GetHistory](@TreeItemId,@OnlyWithControlsChanged) ORDER BY TIH_Created DESC", false,
                new SqlParameter("@TreeItemId", treeItemId),
                new SqlParameter("@OnlyWithControlsChanged", onlyWithControlsChanged));
        }

        /// <summary>
        /// Convert.ToInt32 and Convert.ToDateTime throw on a DBNull id or date, so those columns
        /// must be filled. A DBNull login becomes an empty string through Convert.ToString.
        /// </summary>
        private TreeItemHistoryListItem GetTreeItemHistoryItemFromDataRow(DataRow dr)
        {
            return new TreeItemHistoryListItem
            {
                TreeItemHistoryId = Convert.ToInt32(dr[TIH_TreeItemHistoryId]),
                TreeItemId = Convert.ToInt32(dr[TIT_TreeItemId]),
                Date = Convert.ToDateTime(dr[TIH_Created]),
                UserLogin = Convert.ToString(dr[USR_Login])
            };
        }
        /// <summary>
        /// Maps every row of the history table through GetTreeItemHistoryItemFromDataRow and
        /// materializes the result so the DataTable is no longer needed.
        /// </summary>
        internal List<TreeItemHistoryListItem> TreeItems_GetHistory(int treeItemId, bool onlyWithControlsChanged)
        {
            return TreeItemsHistoryDataTable_Get(treeItemId, onlyWithControlsChanged).AsEnumerable().Select(dr => GetTreeItemHistoryItemFromDataRow(dr)).ToList();
        }

        internal void TreeItems_Languages_AddOrEdit(int userId, int treeItemId, int treeItemHistoryId, int languageId, string path, string description, string meta, string title, string keywords, bool isEnabled,
            SqlTransactionContainer transaction = null)
        {
            const string sp = "[cms].[TreeItems_Languages_AddOrEdit]";
            // The empty callback and the discarded result mean the procedure is run only for its
            // effect. Empty or null description, meta, title and keywords are stored as NULL. Path
            // is sent exactly as given.
            ExecuteStoredProcedure<int>(sp, transaction, (cmd) => { },
                new SqlParameter("@UserId", userId),
                new SqlParameter("@TreeItemId", treeItemId),
                new SqlParameter("@TreeItemHistoryId", treeItemHistoryId),
                new SqlParameter("@LanguageId", languageId),
                new SqlParameter("@Path", path),
                new SqlParameter("@Description", string.IsNullOrEmpty(description) ? DBNull.Value : (object) description),
                new SqlParameter("@Meta", string.IsNullOrEmpty(meta) ? DBNull.Value : (object) meta),
                new SqlParameter("@Title", string.IsNullOrEmpty(title) ? DBNull.Value : (object) title),
                new SqlParameter("@Keywords", string.IsNullOrEmpty(keywords) ? DBNull.Value : (object) keywords),
                new SqlParameter("@IsEnabled", isEnabled)
            );
        }
        #endregion

        #region Controls

        internal void TreeItems_Controls_AddOrEdit(int userId, int treeItemId, int treeItemHistoryId, int languageId, string controlId, bool publish, ControlType type, string value, DateTime? date,
            int? ident, bool? state, object xml, string text, SqlTransactionContainer transaction = null)
        {
            const string sp = "[cms].[TreeItems_Controls_AddOrEdit]";
            // The callback does nothing, so nothing is read back from the procedure.
            ExecuteStoredProcedure<int>(sp, transaction, (cmd) => { },
                new SqlParameter("@UserId", userId),
                new SqlParameter("@TreeItemId", treeItemId),
                new SqlParameter("@TreeItemHistoryId", treeItemHistoryId),
                new SqlParameter("@LanguageId", languageId),
                new SqlParameter("@ControlId", controlId),
                new SqlParameter("@Publish", publish),
                new SqlParameter("@Type", (byte)type),
                new SqlParameter("@Value", value == null ? DBNull.Value : (object)value),
                new SqlParameter("@Date", date ?? (object)DBNull.Value),
                new SqlParameter("@Ident", ident ?? (object)DBNull.Value),
                new SqlParameter("@State", state ?? (object)DBNull.Value),
                new SqlParameter("@Meta", xml ?? (object)DBNull.Value),
                new SqlParameter("@Text", text == null ? (object)DBNull.Value : (object)(text))
            );

        }

        #endregion

        #region Facebook
        /// <summary>
        /// Inserts one activity row and returns its new FBA_Id. OUTPUT INSERTED.FBA_Id makes the
        /// INSERT return that id as a one-value result set, which ExecuteScalar reads.
        /// </summary>
        internal int RegisterFacebookUsersActivity(string ip, string url, long appId, long fbId, string name, string email, Sex? sex, string picture)
        {
            //language=tsql
            const string sql = @"INSERT INTO cms.FacebookUsersActivity (FBA_ClientIP,FBA_RawUrl,FBA_ApplicationId,FBA_FacebookId,FBA_Name,FBA_Email,FBA_Sex,FPA_Picture)
OUTPUT INSERTED.FBA_Id VALUES (@FBA_ClientIP,@FBA_RawUrl,@FBA_ApplicationId,@FBA_FacebookId,@FBA_Name,@FBA_Email,@FBA_Sex,@FPA_Picture)";

            // Left caps each text at its column size. For example, a 600-character url is stored
            // as its first 500 characters. Url and name are passed straight to Left, while an
            // empty email or picture becomes NULL before any truncation.
            object insertedId = ExecuteCommand<object>(sql, cmd => cmd.ExecuteScalar(),
                new SqlParameter("@FBA_ClientIP", ip),
#pragma warning disable 618
                new SqlParameter("@FBA_RawUrl", url.Left(500)),
#pragma warning restore 618
                new SqlParameter("@FBA_ApplicationId", appId),
                new SqlParameter("@FBA_FacebookId", fbId),
#pragma warning disable 618
                new SqlParameter("@FBA_Name", name.Left(250)),
                new SqlParameter("@FBA_Email", string.IsNullOrEmpty(email) ? DBNull.Value : (object)email.Left(250)),
                new SqlParameter("@FBA_Sex", sex ?? (object)DBNull.Value),
                new SqlParameter("@FPA_Picture", string.IsNullOrEmpty(picture) ? DBNull.Value : (object)picture.Left(250))
#pragma warning restore 618
                );

            // ExecuteScalar hands back an object, so the identity value is converted to int here.
            return Convert.ToInt32(insertedId);
        }
        #endregion

        #region Announcements
        internal List<DashboardAnnouncementRow> DashboardAnnouncements_Get(int topN)
        {
            // TOP takes its count from text formatted into the query, not from a parameter.
            // Because topN is an int, only a number can reach the SQL. Sorting by id descending
            // returns the newest announcements first, and each row maps to a
            // DashboardAnnouncementRow.
            return GetDataTable(string.Format("SELECT TOP {0} DSA_AnnouncementId,DSA_Date,DSA_UserName,DSA_Post,USR_UserId FROM cms.DashboardAnnouncements ORDER BY DSA_AnnouncementId DESC", topN), false)
                .AsEnumerable().Select(dr => new DashboardAnnouncementRow(Convert.ToInt32(dr["DSA_AnnouncementId"]), Convert.ToDateTime(dr["DSA_Date"]), dr["DSA_UserName"].ToString(), dr["DSA_Post"].ToString(), Convert.ToInt32(dr[USR_UserId]))).ToList();
        }


		/// <summary>
		/// No date is sent with the insert. The user name is cut to 120 characters and the post to
		/// 1000 before the insert.
		/// </summary>
		internal void DashboardAnnouncements_Save(DashboardAnnouncementRow row)
        {
            ExecuteCommand<int>("INSERT INTO [cms].[DashboardAnnouncements] ([DSA_UserName],[DSA_Post],[USR_UserId]) VALUES (@DSA_UserName,@DSA_Post,@USR_UserId)", cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@DSA_UserName", row.UserName.Left(120)),
                new SqlParameter("@DSA_Post", row.Post.Left(1000)),
                new SqlParameter("@USR_UserId", row.UserId)
                );
        }
		#endregion

		#region ContactFormsData

		/// <summary>
		/// Turns one ContactFormsData row into a ContactFormInfoWrapper. Nullable text columns
		/// become empty strings, while nullable GUID and user-id columns become null. The data id,
		/// date, tree item id and language id are converted directly, so a NULL in any of them
		/// throws.
		/// </summary>
		private ContactFormInfoWrapper ContactFormsData_GetContactFormInfoWrapperFromDataRow(DataRow dr)
        {
            int? contactFormDataId = Convert.ToInt32(dr[CFD_ContactFormDataId]);
            string name = dr.IsNull(CFD_Name) ? string.Empty : dr[CFD_Name].ToString();
            string email = dr.IsNull(CFD_Email) ? string.Empty : dr[CFD_Email].ToString();
            string phone = dr.IsNull(CFD_Phone) ? string.Empty : dr[CFD_Phone].ToString();
            string subject = dr.IsNull(CFD_Subject) ? string.Empty : dr[CFD_Subject].ToString();
            string company = dr.IsNull(CFD_Company) ? string.Empty : dr[CFD_Company].ToString();
            string message = dr.IsNull(CFD_Message) ? string.Empty : dr[CFD_Message].ToString();
            string clientIP = dr.IsNull(CFD_ClientIP) ? string.Empty : dr[CFD_ClientIP].ToString();
            string clientBrowser = dr.IsNull(CFD_ClientBrowser) ? string.Empty : dr[CFD_ClientBrowser].ToString();
            var dateTime = Convert.ToDateTime(dr[CFD_Date]);
            string serverName = dr.IsNull(CFD_ServerName) ? string.Empty : dr[CFD_ServerName].ToString();
            string formAddress = dr.IsNull(CFD_FormAddress) ? string.Empty : dr[CFD_FormAddress].ToString();
            string language = dr.IsNull(CFD_Language) ? string.Empty : dr[CFD_Language].ToString();
            var treeItemID = Convert.ToInt32(dr[TIT_TreeItemId]);
            var languageId = Convert.ToInt32(dr[LNG_LanguageId]);
            Guid? messageId = dr.IsNull(MSG_MessageId) ? (Guid?) null : (Guid) dr[MSG_MessageId];
            Guid? adminMessageId = dr.IsNull(MSG_AdminMessageId) ? (Guid?) null : (Guid) dr[MSG_AdminMessageId];
            Guid? userUniqueId = dr.IsNull(STU_UserId) ? (Guid?) null : (Guid) dr[STU_UserId];
            Guid? userSessionId = dr.IsNull(SSE_SessionId) ? (Guid?) null : (Guid) dr[SSE_SessionId];
            int? userId = dr.IsNull(USR_UserId) ? (int?) null : Convert.ToInt32(dr[USR_UserId]);
            string userLogin = dr.IsNull(CFD_UserLogin) ? string.Empty : dr[CFD_UserLogin].ToString();
            // The values column holds XML text, which is parsed and flattened into a dictionary. A
            // NULL column gives an empty dictionary.
            var values = dr.IsNull(ContactFormsData_Values) ? new Dictionary<string, string>() : ContactFormsData_GetValuesFromXml(XElement.Parse(dr[ContactFormsData_Values].ToString()));
            
            return new ContactFormInfoWrapper(contactFormDataId, name, email, phone, subject, company, message, clientIP, clientBrowser, dateTime, serverName, formAddress, language, treeItemID, languageId, messageId, adminMessageId, userUniqueId, userSessionId, userId, userLogin, values);
        }

        private Dictionary<string, string> ContactFormsData_GetValuesFromXml(XElement xml)
        {
            // Every child node must be an element that carries the CFV_Name attribute; that
            // attribute becomes the key and the element text becomes the value. Two children with
            // the same name make ToDictionary throw.
            return xml.Nodes().ToDictionary(keyNode => (keyNode as XElement).Attribute(CFV_Name).Value, elementNode => (elementNode as XElement).Value);
        }

        private XElement ContactFormsData_GetXmlFromValues(Dictionary<string, string> dict)
        {
            // Each entry becomes a Value element under a root named by ContactFormsData_Values,
            // with its text wrapped in CDATA. For example, {"city": "Oslo"} becomes <Value
            // Key="city"><![CDATA[Oslo]]></Value>.
            return new XElement(ContactFormsData_Values, dict.Select(v => new XElement("Value", new XAttribute("Key", v.Key), new XCData(v.Value))));
        }

        /// <summary>
        /// Inserts or updates a submission through one procedure, depending on whether
        /// row.ContactFormDataId is null. Returns true only when the procedure reports success.
        /// </summary>
        internal bool ContactFormsData_Save(ContactFormInfoWrapper row)
        {
            // InputOutput lets one parameter do two jobs. It sends the existing id, or NULL for a
            // new record, and receives the id the procedure leaves in it.
            SqlParameter paramId = new SqlParameter("@CFD_ContactFormDataId", SqlDbType.Int) { Direction = ParameterDirection.InputOutput, Value = (object)row.ContactFormDataId ?? DBNull.Value };
            // Has no name because a ReturnValue parameter receives the procedure's RETURN status,
            // which is the success flag checked below.
            SqlParameter paramResult = new SqlParameter { SqlDbType = SqlDbType.Int, Direction = ParameterDirection.ReturnValue };
            ExecuteStoredProcedure<int>("cms.ContactFormsData_Save", cmd => { },
                paramId,
                new SqlParameter("@TIT_TreeItemId", row.TreeItemID),
                new SqlParameter("@LNG_LanguageId", row.LanguageID),
                new SqlParameter("@CFD_DateTime", row.DateTime),
                new SqlParameter("@CFD_FormAddress", row.FormAddress),
                new SqlParameter("@CFD_Language", row.Language),
                new SqlParameter("@CFD_ServerName", row.ServerName),
                new SqlParameter("@CFD_Name", row.Name),
                new SqlParameter("@CFD_Email", row.Email),
                new SqlParameter("@CFD_Phone", row.Phone),
                new SqlParameter("@CFD_Subject", row.Subject),
                new SqlParameter("@CFD_Company", row.Company),
                new SqlParameter("@CFD_Message", row.Message),
                new SqlParameter("@CFD_ClientIP", row.ClientIP),
                new SqlParameter("@CFD_ClientBrowser", row.ClientBrowser),
                new SqlParameter("@MSG_MessageId", row.MessageId ?? (object)DBNull.Value),
                new SqlParameter("@MSG_AdminMessageId", row.AdminMessageId ?? (object)DBNull.Value),
                new SqlParameter("@STU_UserId", row.UserUniqueId ?? (object)DBNull.Value),
                new SqlParameter("@SSE_SessionId", row.UserSessionId ?? (object)DBNull.Value),
                new SqlParameter("@USR_UserId", row.UserId ?? (object)DBNull.Value),
                new SqlParameter("@CFD_UserLogin", !string.IsNullOrEmpty(row.UserLogin) ? row.UserLogin : (object)DBNull.Value),
                new SqlParameter("@Values", new SqlXml(ContactFormsData_GetXmlFromValues(row.Values).CreateReader())),
                paramResult
                );

            // Only a return status of exactly 1 counts as success. The id is then copied back, so
            // a newly inserted row gets its database id. On any other status the row is left
            // untouched and false is returned.
            if (paramResult.GetValue<int>() == 1)
            {
                row.ContactFormDataId = paramId.GetValue<int>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes a single submission by its id. Nothing is returned, so a missing id cannot be
        /// told apart from a deleted one.
        /// </summary>
        internal void ContactFormsData_Delete(int contactFormDataId)
        {
            ExecuteStoredProcedure<int>("cms.ContactFormsData_Delete", cmd => { },
                new SqlParameter("@CFD_ContactFormDataId", contactFormDataId)
                );
        }

        /// <summary>
        /// Deletes all submissions linked to one tree item, using a separate procedure for the
        /// tree-item scope.
        /// </summary>
        internal void ContactFormsData_DeleteByTreeItemId(int treeItemId)
        {
            ExecuteStoredProcedure<int>("cms.ContactFormsData_DeleteByTreeItemId", cmd => { },
                new SqlParameter("@TIT_TreeItemId", treeItemId)
                );
        }

        /// <summary>
        /// Passing true with a procedure name makes this a stored-procedure call, where the text
        /// queries in this file pass false. A null tree item id, sort column, sort order or filter
        /// is sent as NULL. A given sort order is sent as its enum member name.
        /// </summary>
        internal IEnumerable<ContactFormInfoWrapper> ContactFormsData_Get(int? treeItemId, int pageIndex, int pageSize, string sortColumn, Obrovio.Common.SortOrder? sort, string whereExp, out int totalRecords)
        {
            // The out value must be set before anything can throw, so it starts at zero and is
            // replaced once the call returns.
            totalRecords = 0;

            SqlParameter paramTotalRecords = new SqlParameter { Direction = ParameterDirection.ReturnValue };
            DataTable dt = GetDataTable("cms.ContactFormsData_GetAll", true,
                new SqlParameter("@TIT_TreeItemId", treeItemId ?? (object)DBNull.Value),
                new SqlParameter("@PageIndex", pageIndex),
                new SqlParameter("@PageSize", pageSize),
                new SqlParameter("@SortColumn", string.IsNullOrEmpty(sortColumn) ? (object)DBNull.Value : sortColumn),
                new SqlParameter("@SortDir", !sort.HasValue ? (object)DBNull.Value : sort.ToString()),
                new SqlParameter("@WhereExp", string.IsNullOrEmpty(whereExp) ? (object)DBNull.Value : whereExp),
                paramTotalRecords
                );

            // The procedure's RETURN value carries the total match count across all pages. The row
            // count of dt is only the size of the current page.
            totalRecords = Convert.ToInt32(paramTotalRecords.Value);
            // ToList runs the mapping at once, so callers get a finished list instead of a lazy
            // query over the DataTable.
            return dt.AsEnumerable().Select(dr => ContactFormsData_GetContactFormInfoWrapperFromDataRow(dr)).ToList();
        }

        internal IEnumerable<ContactFormInfoWrapper> ContactFormsData_Get(int contactFormDataId)
        {
            // Returns a list, not a single object. It is empty when the id matches no row.
            DataTable dt = GetDataTable("SELECT * FROM cms.ContactFormsData_Get(@CFD_ContactFormDataId)", false, new SqlParameter("@CFD_ContactFormDataId", contactFormDataId));
            return dt.AsEnumerable().Select(dr => ContactFormsData_GetContactFormInfoWrapperFromDataRow(dr)).ToList();
        }

        internal IEnumerable<ContactFormDataPageInfo> ContactFormsData_GetTreeItems()
        {
            var dt = GetDataTable("SELECT * FROM cms.ContactFormsData_GetTreeItems()", false);
            // Gives one entry per tree item that the function returns. The form address becomes
            // the page path, and the Count column becomes the number of submissions.
            return dt.AsEnumerable().Select(dr => new ContactFormDataPageInfo {TreeItemId = Convert.ToInt32(dr[TIT_TreeItemId]), PagePath = Convert.ToString(dr[CFD_FormAddress]), Count = Convert.ToInt32(dr["Count"])}).ToList();
        }
        #endregion
    }
}
