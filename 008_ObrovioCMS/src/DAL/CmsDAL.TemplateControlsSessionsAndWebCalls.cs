/*
 * Reads and writes the CMS database for template controls and their per-language defaults, tree
 * items that use a template, user sessions, schema extended properties and queued web calls. Every
 * method sends its work through the inherited ExecuteStoredProcedure, ExecuteCommand and
 * GetDataTable helpers, and turns null arguments into DBNull.Value so that optional fields are
 * stored as SQL NULL. Rows that come back are mapped into ItemReference and UserSession objects by
 * private helpers. The web call methods take an optional SqlTransactionContainer, so a caller can
 * group a save, a history entry and a dequeue into one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;
using Obrovio.CMS.Http;
using Obrovio.CMS.Templates;
using Obrovio.Common;
using Obrovio.Common.Communication;
using Obrovio.Common.DAL;
using Obrovio.Common.Security;
using SqlParameter = Microsoft.Data.SqlClient.SqlParameter;

namespace Obrovio.CMS.DAL
{
	internal partial class CmsDAL : UniformDatabaseAccess<CmsDAL>
	{
		/// <summary>
		/// Inserts a control when controlId is null and otherwise updates the row with that id. The
		/// result is the id of the row, read either from the argument or from the output parameter.
		/// </summary>
		private int? SaveTemplateControl(int? controlId, int? templateId, int? parentControlId, int? order, string controlName, bool? isContainer, byte? controlType, string className, byte? metaBinding, byte? apiAvailability, int? adminLanguageId, string name, string description)
		{
			// The parameter is InputOutput so that it carries an existing id in and the new id
			// out. SqlDbType is set explicitly because DBNull.Value gives the provider no value
			// from which to infer the type.
			var controlIdParameter = new SqlParameter("@TPC_ControlId", (object)controlId ?? DBNull.Value) { Direction = ParameterDirection.InputOutput, SqlDbType = SqlDbType.Int };
			// The result of the row-reader lambda is thrown away, and only the output parameter
			// matters here.
			ExecuteStoredProcedure("cms.Templates_Controls_Save", r => (int)r[0], controlIdParameter,
				new SqlParameter("@TPL_TemplateId", (object)templateId ?? DBNull.Value),
				new SqlParameter("@TPC_ParentControlId", (object)parentControlId ?? DBNull.Value),
				new SqlParameter("@TPC_Order", (object)order ?? DBNull.Value),
				new SqlParameter("@TPC_ControlName", (object)controlName ?? DBNull.Value),
				new SqlParameter("@TPC_IsContainer", (object)isContainer ?? DBNull.Value),
				new SqlParameter("@TPC_ControlType", (object)controlType ?? DBNull.Value),
				new SqlParameter("@TPC_ClassName", (object)className ?? DBNull.Value),
				new SqlParameter("@TPC_MetaBinding", (object)metaBinding ?? DBNull.Value),
				new SqlParameter("@TPC_ApiAvailability", (object)apiAvailability ?? DBNull.Value),
				new SqlParameter("@TPC_AdminLanguageId", (object)adminLanguageId ?? DBNull.Value),
				new SqlParameter("@TPC_LocalName", (object)name ?? DBNull.Value),
				new SqlParameter("@TPC_Description", (object)description ?? DBNull.Value)
			);

			// An update returns the caller's id without reading the parameter. For an insert with
			// controlId null, where the procedure writes 42 back, the method returns 42.
			return controlId ?? (int?)controlIdParameter.Value;
		}

		/// <summary>
		/// Stores the default content of one control for one language. Each typed slot (text value,
		/// date, ident, state, meta, options) is optional and is sent as NULL when it is not given.
		/// </summary>
		private void SaveTemplateControlDefaults(int templateControlId, int languageId, string value, DateTime? date, int? ident, bool? state, string meta, string options)
		{
			ExecuteStoredProcedure("cms.Template_Controls_Defaults_Save", r => (int)r[0],
				new SqlParameter("@TPC_ControlId", templateControlId),
				new SqlParameter("@LNG_LanguageId", languageId),
				new SqlParameter("@TPC_Value", (object)value ?? DBNull.Value),
				new SqlParameter("@TPC_Date", (object)date ?? DBNull.Value),
				new SqlParameter("@TPC_Ident", (object)ident ?? DBNull.Value),
				new SqlParameter("@TPC_State", (object)state ?? DBNull.Value),
				new SqlParameter("@TPC_Meta", (object)meta ?? DBNull.Value),
				new SqlParameter("@TPC_Options", (object)options ?? DBNull.Value)
			);
		}

		/// <summary>
		/// A null languageId is sent as DBNull rather than left out, so the procedure always
		/// receives both parameters.
		/// </summary>
		private void DeleteTemplateControlDefaults(int controlId, int? languageId)
		{
			ExecuteStoredProcedure("cms.Template_Controls_Defaults_Delete", r => (int)r[0],
				new SqlParameter("@TPC_ControlId", controlId), 
				new SqlParameter("@LNG_LanguageId", (object)languageId ?? DBNull.Value));
		}

		private void DeleteTemplateControl(int controlId)
		{
			ExecuteStoredProcedure("cms.Templates_Controls_Delete", r => (int)r[0], new SqlParameter("@TPC_ControlId", controlId));
		}

		/// <summary>
		/// Moves every tree item from the old template to the new one, in both the live table and
		/// the history table, so that older revisions also point at the new template. The two
		/// updates are separate commands that run in this order.
		/// </summary>
		internal void UpgradeOldTemplates(int oldTemplateId, int newTemplateId)
		{
			ExecuteCommand("UPDATE cms.TreeItems SET TIT_TemplateId = @NewTemplateId WHERE TIT_TemplateId = @OldTemplateId", cmd => cmd.ExecuteNonQuery(),
				new SqlParameter("@OldTemplateId", oldTemplateId), new SqlParameter("@NewTemplateId", newTemplateId));

			ExecuteCommand("UPDATE cms.TreeItems_History SET TIT_TemplateId = @NewTemplateId WHERE TIT_TemplateId = @OldTemplateId", cmd => cmd.ExecuteNonQuery(),
				new SqlParameter("@OldTemplateId", oldTemplateId), new SqlParameter("@NewTemplateId", newTemplateId));
		}

		/// <summary>
		/// Builds one ItemReference from a row. The id, path, title and language columns must be
		/// present. The typed value columns are optional, because the row may come from a query
		/// that does not return them.
		/// </summary>
		private ItemReference GetItemReference(DataRow dr, IHttpContext httpContext)
		{
			var treeItemControlId = Convert.ToInt32(dr["TIT_TreeItemControlId"]);
			var treeItemId = Convert.ToInt32(dr[TIT_TreeItemId]);
			var path = Convert.ToString(dr[TIT_Path]);
			var title = Convert.ToString(dr["TIT_Title"]);
			var language = Convert.ToString(dr["LNG_ShortName"]);
			var languageId = Convert.ToInt32(dr[LNG_LanguageId]);
			var controlId = Convert.ToString(dr["TIT_ControlId"]);
			// Each optional column is checked first for its presence in the table and then for
			// NULL. A missing column and a NULL cell both give null, so that Convert never sees
			// DBNull.
			var value = dr.Table.Columns.Contains("TIT_Value") && !dr.IsNull("TIT_Value") ? Convert.ToString(dr["TIT_Value"]) : null;
			DateTime? date = (dr.Table.Columns.Contains("TIT_Date") && !dr.IsNull("TIT_Date")) ? Convert.ToDateTime(dr["TIT_Date"]) : (DateTime?)null;
			int? ident = (dr.Table.Columns.Contains("TIT_Ident") && !dr.IsNull("TIT_Ident")) ? Convert.ToInt32(dr["TIT_Ident"]) : (int?)null;
			bool? state = (dr.Table.Columns.Contains("TIT_State") && !dr.IsNull("TIT_State")) ? Convert.ToBoolean(dr["TIT_State"]) : (bool?)null;
			var meta = dr.Table.Columns.Contains("TIT_Meta") && !dr.IsNull("TIT_Meta") ? Convert.ToString(dr["TIT_Meta"]) : null;
			var text = dr.Table.Columns.Contains("TIT_Text") && !dr.IsNull("TIT_Text") ? Convert.ToString(dr["TIT_Text"]) : null;
			return new ItemReference(treeItemControlId, treeItemId, path, title, language, languageId, controlId, value, date, ident, state, meta, text, httpContext);
		}

		/// <summary>
		/// Maps the rows in table order, with the list pre-sized to the row count. An empty table
		/// gives an empty list.
		/// </summary>
		internal List<ItemReference> LoadItemReferences(DataTable dt, IHttpContext httpContext)
		{
			var temp = new List<ItemReference>(dt.Rows.Count);
			foreach (DataRow dr in dt.Rows)
				temp.Add(GetItemReference(dr, httpContext));

			return temp;
		}

		internal List<ItemReference> GetTemplateReferences(int templateId, IHttpContext httpContext)
		{
			// The false flag goes with plain SQL text here, while the paged session query passes
			// true together with a procedure name.
			return LoadItemReferences(GetDataTable("SELECT * FROM cms.Templates_FindUsage(@TPL_TemplateId)", false, new SqlParameter("@TPL_TemplateId", templateId)), httpContext);
		}

		#region Users.Sessions

		/// <summary>
		/// Writes the certificate as a ClientCertificate element whose children are named by the
		/// USC_ constants. This XML is what UsersSessions_Add stores.
		/// </summary>
		private XElement UsersSessions_ClientCertificateToXml(ClientCertificate cc)
		{
			return new XElement("ClientCertificate",
				new XElement(USC_Cookie, cc.Cookie),
				new XElement(USC_Issuer, cc.Issuer),
				new XElement(USC_KeySize, cc.KeySize),
				new XElement(USC_SerialNumber, cc.SerialNumber),
				new XElement(USC_Subject, cc.Subject),
				new XElement(USC_ValidFrom, cc.ValidFrom),
				new XElement(USC_ValidUntil, cc.ValidUntil)
			);
		}

		private ClientCertificate UsersSessions_GetClientCertificateFromXml(string xml)
		{
			// Parses the XML and takes the child nodes of the root. It treats the first one as an
			// element and reads the USC_ children from it. KeySize is read with int.Parse and the
			// validity dates with DateTime.Parse. A null or empty string gives null without
			// parsing.
			if (!string.IsNullOrEmpty(xml))
				return XElement.Parse(xml).Nodes().Select(n => { var e = n as XElement; return new ClientCertificate { Cookie = e.Element(USC_Cookie).Value, Issuer = e.Element(USC_Issuer).Value, KeySize = int.Parse(e.Element(USC_KeySize).Value), SerialNumber = e.Element(USC_SerialNumber).Value, Subject = e.Element(USC_Subject).Value, ValidFrom = DateTime.Parse(e.Element(USC_ValidFrom).Value), ValidUntil = DateTime.Parse(e.Element(USC_ValidUntil).Value) }; }).FirstOrDefault();

			return null;
		}

		private UserSession UsersSessions_GetUserSessionFromDataRow(DataRow dr)
		{
			// A certificate is attached only when the row has a non-null USC_SerialNumber.
			// Otherwise ClientCertificate stays null.
			return new UserSession { EntryId = new Guid(dr[USE_EntryId].ToString()), ServerId = Convert.ToByte(dr[USE_ServerId]), DateStarted = Convert.ToDateTime(dr[USE_DateStarted]), DateLastActivity = Convert.ToDateTime(dr[USE_DateLastActivity]), UserId = Convert.ToInt32(dr[USR_UserId]), Login = dr[USR_Login].ToString(), ClientIP = dr[USE_ClientIP].ToString(), SessionId = dr[USE_SessionId].ToString(), ClientCertificate = !dr.IsNull(USC_SerialNumber) ? new ClientCertificate(dr) : null };
		}

		/// <summary>
		/// Records a new session and returns the EntryId that the procedure generates. The
		/// ClientCertificate argument must not be null, because IsPresent is read from it whatever
		/// the case.
		/// </summary>
		internal Guid? UsersSessions_Add(byte ServerId, int UserId, string SessionId, string Login, DateTime DateStarted, DateTime LastActivity, string ClientIP, ClientCertificate ClientCertificate)
		{
			var outputParameter = CreateOutput("@EntryId", SqlDbType.UniqueIdentifier);
			// The certificate is passed as SqlXml through an XmlReader over the element built
			// above. When no certificate is present, NULL is stored.
			var clientCertificateParameter = new SqlParameter("@ClientCertificate", (!ClientCertificate.IsPresent ? (object)DBNull.Value : new System.Data.SqlTypes.SqlXml(UsersSessions_ClientCertificateToXml(ClientCertificate).CreateReader())));

			ExecuteStoredProcedure("[cms].[UsersSessions_Add]", r => (int)r[0], outputParameter,
				new SqlParameter("@ServerId", ServerId),
				new SqlParameter("@UserId", UserId),
				new SqlParameter("@SessionId", SessionId),
				new SqlParameter("@UserLogin", Login),
				new SqlParameter("@DateStarted", DateStarted),
				new SqlParameter("@DateLastActivity", LastActivity),
				new SqlParameter("@ClientIP", ClientIP),
				clientCertificateParameter);

			return outputParameter.GetValue<Guid?>();
		}

		internal bool UsersSessions_Update(Guid EntryId, DateTime LastActivity)
		{
			// Returns true only when the procedure's integer result is positive. A result of 0 or
			// less, meaning no matching session, gives false.
			return ExecuteStoredProcedure("[cms].[UsersSessions_Update]", r => (int)r[0], new SqlParameter("@EntryId", EntryId), new SqlParameter("@LastActivity", LastActivity)) > 0;
		}

		internal int UsersSessions_GetCount()
		{
			// COUNT(*) comes back as a boxed int, which is unboxed directly.
			return (int)ExecuteCommand<object>("SELECT COUNT(*) FROM [cms].[Users_Sessions];", cmd => cmd.ExecuteScalar());
		}

		internal List<UserSession> UsersSessions_GetAll()
		{
			// Loads every session with no paging and maps each row through the shared row helper.
			return GetDataTable("SELECT * FROM [cms].[UsersSessions_GetAll]()", false).AsEnumerable().Select(dr => UsersSessions_GetUserSessionFromDataRow(dr)).ToList();
		}

		internal List<UserSession> UsersSessions_GetAll(int pageIndex, int pageSize, string sortColumn, SortOrder? sort)
		{
			// An empty sort column and a null sort order are both sent as NULL. Otherwise the enum
			// member name, for example "Ascending", is sent as @SortDir.
			return GetDataTable("cms.UsersSessions_Get", true, new SqlParameter("@PageIndex", pageIndex), new SqlParameter("@PageSize", pageSize), new SqlParameter("@SortColumn", (!string.IsNullOrEmpty(sortColumn) ? (object)sortColumn : DBNull.Value)), new SqlParameter("@SortDir", (!sort.HasValue ? (object)DBNull.Value : sort.ToString()))).AsEnumerable().Select(dr => UsersSessions_GetUserSessionFromDataRow(dr)).ToList();
		}
		#endregion

		private DataTable GetSchemasVersionsTable()
		{
			// Lists the 'Version' extended property of every schema. Each row holds the schema
			// name in objname and its version in value.
			return GetDataTable("SELECT objtype, objname, name, value FROM fn_listextendedproperty('Version', N'SCHEMA', default, default, default, default, default)", false, (SqlParameter[])null);
		}

		private DataTable GetMultiLanguageAttachmentsVersionsTable()
		{
			// Unlike the version query, this one only looks at the cms schema.
			return GetDataTable("SELECT value FROM fn_listextendedproperty('HasMultiLanguageAttachments', N'SCHEMA', 'cms', default, default, default, default)", false, (SqlParameter[])null);
		}

		internal List<KeyValuePair<string, string>> GetSchemasVersions()
		{
			// Returns pairs of schema name and version text in the order that the function returns
			// them.
			return GetSchemasVersionsTable().AsEnumerable().Select(dr => new KeyValuePair<string, string>(dr["objname"].ToString(), dr["value"].ToString())).ToList<KeyValuePair<string, string>>();
		}

		internal bool HasMultiLanguageAttachments()
		{
			// True when any row's value converts to true. No rows, or only false values, give
			// false.
			return GetMultiLanguageAttachmentsVersionsTable().AsEnumerable().FirstOrDefault(dr => Convert.ToBoolean(dr["value"])) != null;
		}

		internal void SetMultiLanguageAttachmentsProperty()
		{
			// Adds the flag to the cms schema with the value "True". sp_addextendedproperty raises
			// an error if the property already exists, so this is meant to run only once per
			// database.
			ExecuteStoredProcedure("sp_addextendedproperty", cmd => cmd.ExecuteNonQuery(),
				new SqlParameter("@name", "HasMultiLanguageAttachments"),
				new SqlParameter("@value", "True"),
				new SqlParameter("@level0type", "Schema"),
				new SqlParameter("@level0name", "cms"));
		}

		#region WebCalls
		internal int WebCalls_Save(int? webCallId, DateTime created, bool requireSequence, bool isCompleted, byte originatingServerId, string url, string method, string requestHeaders, string requestBody, int? responseCode, int? operationTimeTaken, string responseBody, string objectState, string onRequest, string onResponse, DateTime? dateCompleted, SqlTransactionContainer transaction = null)
		{
			// The output parameter is seeded with webCallId. An existing call sends its id in and
			// gets it back, and a new call (null) receives the id that the procedure assigns.
			// Either way the value read after the call is returned.
			var outputParameter = CreateOutput("@WCA_CallId", SqlDbType.Int, webCallId ?? (object)DBNull.Value);
			ExecuteStoredProcedure("[cms].[WebCalls_AddOrEdit]", transaction, r => (int)r[0],
				new SqlParameter("@WCA_Created", created),
				new SqlParameter("@WCA_RequireSequence", requireSequence),
				new SqlParameter("@WCA_IsCompleted", isCompleted),
				new SqlParameter("@WCA_OriginatingServerId", originatingServerId),
				new SqlParameter("@WCA_Url", url),
				new SqlParameter("@WCA_Method", method),
				new SqlParameter("@WCA_ReqestHeaders", (object)requestHeaders ?? DBNull.Value),
				new SqlParameter("@WCA_RequestBody", (object)requestBody ?? DBNull.Value),
				new SqlParameter("@WCA_ResponseCode", (object)responseCode ?? DBNull.Value),
				new SqlParameter("@WCA_OperationTimeTaken", (object)operationTimeTaken ?? DBNull.Value),
				new SqlParameter("@WCA_ResponseBody", (object)responseBody ?? DBNull.Value),
				new SqlParameter("@WCA_ObjectState", (object)objectState ?? DBNull.Value),
				new SqlParameter("@WCA_OnRequest", (object)onRequest ?? DBNull.Value),
				new SqlParameter("@WCA_OnResponse", (object)onResponse ?? DBNull.Value),
				new SqlParameter("@WCA_DateCompleted", (object)dateCompleted ?? DBNull.Value),
				outputParameter);

			return outputParameter.GetValue<int>();
		}

		/// <summary>
		/// Adds one attempt record for a call and returns the GUID that the procedure generates for
		/// it.
		/// </summary>
		internal Guid WebCalls_History_Add(int webCallId, DateTime date, byte server, string url, int responseCode, int operationTimeTaken, string responseHeaders, string responseBody, SqlTransactionContainer transaction = null)
		{
			var outputParameter = CreateOutput("@WCH_CallHistoryId", SqlDbType.UniqueIdentifier);
			ExecuteStoredProcedure("[cms].[WebCalls_History_Add]", transaction, r => (int)r[0],
				new SqlParameter("@WCA_CallId", webCallId),
				new SqlParameter("@WCH_Date", date),
				new SqlParameter("@WCH_Server", server),
				new SqlParameter("@WCH_Url", url),
				new SqlParameter("@WCH_ResponseCode", responseCode),
				new SqlParameter("@WCH_OperationTimeTaken", operationTimeTaken),
				new SqlParameter("@WCH_ResponseHeaders", (object)responseHeaders ?? DBNull.Value),
				new SqlParameter("@WCH_ResponseBody", (object)responseBody ?? DBNull.Value),
				outputParameter);

			return outputParameter.GetValue<Guid>();
		}

		/// <summary>
		/// This overload is picked by a byte argument and returns the calls that the function
		/// yields for that server. An int argument binds to the overload below instead, so changing
		/// the argument's type changes which query runs.
		/// </summary>
		internal DataTable WebCalls_Dequeue(byte serverId, SqlTransactionContainer transaction = null)
		{
			return GetDataTable("select * from [cms].[WebCalls_Dequeue](@ServerId)", transaction, false, new SqlParameter("@ServerId", serverId));
		}

		/// <summary>
		/// Returns the call with this id through the not-completed lookup function, within the
		/// caller's transaction when one is given.
		/// </summary>
		internal DataTable WebCalls_Dequeue(int callId, SqlTransactionContainer transaction = null)
		{
			return GetDataTable("select * from [cms].[WebCalls_GetNotCompletedById](@CallId)", transaction, false, new SqlParameter("@CallId", callId));
		}
		#endregion
	}
}
