/*
 * Maps CMS database calls for the recycle bin, full-text search, document templates, edit locks
 * and site XML onto typed objects. Reads go through GetDataTable, either as inline SELECTs over
 * database functions and views or as stored procedure calls, and a private helper turns each
 * result row into an object. A procedure's outcome comes back in a ReturnValue parameter that is
 * read only after the call has run, and a value of 1 is treated as success. Document templates are
 * sent as two XML documents, one of entry ids to delete and one of entries to save, and generated
 * ids are copied back by entry order. Site metas and bindings are written to and read from
 * attribute-only XML by matching helper pairs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Obrovio.CMS.Enums;
using Obrovio.CMS.PDF;
using Obrovio.CMS.RecycleBin;
using Obrovio.CMS.Security;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Microsoft.Data.SqlClient;

namespace Obrovio.CMS.DAL
{
    /// <summary>
    /// Data access layer class used for CMS database communication
    /// </summary>
    internal partial class CmsDAL : UniformDatabaseAccess<CmsDAL>
    {
        #region Recycle Bin

        /// <summary>
        /// Gets recycle bin entries.
        /// </summary>
        /// <param name="languageId">Language id</param>
        /// <returns>A enumeration of recycle bin entries</returns>
        internal IEnumerable<RecycleBinEntry> RecycleBin_Get(int languageId)
        {
            // Unpaged read through the RecycleBin table-valued function. The list is built at once
            // with ToList, so every row is mapped before the method returns.
            return GetDataTable("SELECT * FROM cms.RecycleBin(@LNG_LanguageId)", false,
                new SqlParameter("@LNG_LanguageId", languageId)
                ).AsEnumerable().Select(dr => GetRecycleBinEntryFromDataRow(dr)).ToList();
        }

        /// <summary>
        /// Gets recycle bin entries.
        /// </summary>
        /// <param name="languageId">Language id</param>
        /// <param name="pageIndex">Page index (0-based)</param>
        /// <param name="pageSize">Page size. How many data - rows should be retrieved</param>
        /// <param name="sortColumn">Column on which is based sort</param>
        /// <param name="sort">Sorts direction ascending/descending</param>
        /// <param name="totalRecords">Returned parameter that contains total amount of records</param>
        /// <returns>A enumeration of recycle bin entries</returns>
        internal IEnumerable<RecycleBinEntry> RecycleBin_GetAll(int languageId, int pageIndex, int pageSize, string sortColumn, Obrovio.Common.SortOrder? sort, string whereExp, out int totalRecords)
        {
            // Carries the total row count that the procedure returns as its return value.
            SqlParameter pTotalRecords = new SqlParameter
            {
                Direction = ParameterDirection.ReturnValue
            };
            string spName = "[cms].[RecycleBin_GetAll]";
            bool useTransaction = true;

            // Empty sort column, null sort order and empty filter are sent as DBNull, so the
            // procedure can fall back to its own defaults. A non-null sort is sent by its enum
            // name, for example "Ascending".
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@LNG_LanguageId", languageId), new SqlParameter("@PageIndex", pageIndex),new SqlParameter("@PageSize", pageSize), new SqlParameter("@SortColumn", string.IsNullOrEmpty(sortColumn)?DBNull.Value:(object)sortColumn), new SqlParameter("@SortDir", sort == null?DBNull.Value:(object)sort.ToString()), new SqlParameter("@WhereExp", string.IsNullOrEmpty(whereExp)?DBNull.Value:(object)whereExp), pTotalRecords 
            };

            // ToList forces the whole read before the return parameter is read below, because the
            // output value is only filled in once the command has finished.
            List<RecycleBinEntry> result = GetDataTable(spName, useTransaction, parameters).AsEnumerable().Select(dr => GetRecycleBinEntryFromDataRow(dr)).ToList();
            totalRecords = Convert.ToInt32(pTotalRecords.Value);

            return result;
        }

        /// <summary>
        /// Builds a recycle bin entry from a row of either recycle bin query. ObjectId and
        /// ObjectType must be present, and every other column may be NULL and maps to null.
        /// </summary>
        private RecycleBinEntry GetRecycleBinEntryFromDataRow(DataRow dr)
        {
            int objectId = Convert.ToInt32(dr["ObjectId"]);
            int? extraId = dr.IsNull("ExtraObjectId") ? (int?)null : Convert.ToInt32(dr["ExtraObjectId"]);
            string name = dr.IsNull("Name") ? null : dr["Name"].ToString();

            // Read as a byte and cast to CmsObjectType afterwards, so the column must hold a value
            // that fits in a byte.
            byte objectType = Convert.ToByte(dr["ObjectType"]);
            string location = dr.IsNull("Location") ? null : dr["Location"].ToString();
            DateTime? dateDeleted = dr.IsNull("DateDeleted") ? (DateTime?)null : Convert.ToDateTime(dr["DateDeleted"]);
            string deletedLogin = dr.IsNull("DeletedLogin") ? null : dr["DeletedLogin"].ToString();
            bool? isFolder = dr.IsNull("IsFolder") ? (bool?)null : Convert.ToBoolean(dr["IsFolder"]);

            return new RecycleBinEntry(objectId, extraId, name, (CmsObjectType)objectType, location, dateDeleted, deletedLogin, isFolder);
        }

        #endregion

        #region Search

        /// <summary>
        /// Returns FTS search string that will be used in db query
        /// </summary>
        /// <param name="searchVar">Original search string with keywords</param>
        /// <returns>FTS search string</returns>
        public object GetSearchVarForFullTextSearch(string searchVar)
        {
            // Null, empty or whitespace-only input is returned unchanged, so a null search string
            // reaches the SQL parameter as null.
            if (string.IsNullOrWhiteSpace(searchVar))
            {
                return searchVar;
            }
            else
            {
                // The input is cut to 50 characters before any replacement, so later replacements
                // can make the string shorter but never longer than 50.
                string result = searchVar.Left(50);
                // Each apostrophe is doubled here and then both copies become spaces on the next
                // replace, so "O'Neil" turns into "O  Neil" and is later split into the two
                // keywords "O" and "Neil".
                result = result.Replace("'", "''");

                result = result.Replace(";", " ");
                result = result.Replace("'", " ");
                result = result.Replace("--", " ");
                result = result.Replace("/*", " ");
                result = result.Replace("*/", " ");
                // Removes statement separators, comment markers and the "xp_" sequence by turning
                // each into a space, which also splits the text into separate keywords at those
                // points.
                result = result.Replace("xp_", " ");

                // Splitting on spaces and dropping empty parts means any run of spaces, including
                // those left by the replacements, counts as a single separator.
                string[] keywords = result.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                // Reached when only separators were left, for example for input ";--"; the text of
                // spaces is returned as it is, not a full-text expression.
                if (keywords.Length == 0) return result;

                StringBuilder resultBuilder = new StringBuilder();
                // Each keyword becomes a quoted prefix term, and the terms are joined with NEAR.
                // For "red car" the result is "red*" near "car*", with each term in double quotes.
                resultBuilder.AppendFormat("\"{0}*\"", keywords[0]);
                for (int i = 1; i < keywords.Length; i++)
                {
                    resultBuilder.AppendFormat(" near \"{0}*\"", keywords[i]);
                }

                return resultBuilder.ToString();
            }
        }

        /// <summary>
        /// Searches for requested keywords in content.
        /// </summary>
        /// <param name="searchVar">Keywords that are searched in Site.</param>
        /// <param name="languageId">Language id.</param>
        /// <returns>Search results.</returns>
        public List<KeyValuePair<int, int>> Search(string searchVar, int languageId)
        {
            // Returns pairs of tree item id and rank, in the order the Search function returns
            // them. The search text is first turned into a full-text expression by
            // GetSearchVarForFullTextSearch.
            return GetDataTable("SELECT * FROM [cms].[Search] (@SearchVar, @Language)", false,
                new SqlParameter("@SearchVar", this.GetSearchVarForFullTextSearch(searchVar)),
                new SqlParameter("@Language", languageId)
            ).AsEnumerable().Select(dr => new KeyValuePair<int, int>(Convert.ToInt32(dr[TIT_TreeItemId]), Convert.ToInt32(dr["Rank"]))).ToList();
        }

        #endregion

        #region PDF Template

        /// <summary>
        /// Returns null when the joined row has no entry id, which is how a template without
        /// entries appears in the view. Empty path, renderer name and options are read as empty
        /// strings, not null.
        /// </summary>
        private TemplateEntry GetTemplateEntryFromDataRow(DataRow dr, TemplateDefinition td)
        {
            if (dr.IsNull(DTE_EntryId)) return null;
            return new TemplateEntry(Convert.ToInt32(dr[DTE_EntryId]), Convert.ToByte(dr[DTE_Order]), dr[DTE_Name].ToString(), Convert.ToByte(dr[DTE_ResourceType]), dr.IsNull(DTE_ResourcePath) ? string.Empty : dr[DTE_ResourcePath].ToString(), dr.IsNull(DTE_RendererTypeName) ? string.Empty : dr[DTE_RendererTypeName].ToString(), dr.IsNull(DTE_Options) ? string.Empty : dr[DTE_Options].ToString(), td);
        }

        private TemplateDefinition GetTemplateDefinitionFromDataRow(DataRow dr)
        {
            // A NULL description is read as an empty string.
            return new TemplateDefinition(Convert.ToInt32(dr[PDT_TemplateId]), dr[PDT_Name].ToString(), dr.IsNull(PDT_Description) ? string.Empty : dr[PDT_Description].ToString());
        }

        internal List<TemplateDefinition> TemplateDefinition_GetAll()
        {
            // Tracks the template id of the previous row. The view is read as one row per template
            // entry, and a new definition starts whenever the id changes.
            int curId = 0;
            TemplateDefinition curTemplateDef = null;
            List<TemplateDefinition> retVal = new List<TemplateDefinition>();

            foreach (DataRow dr in GetDataTable("SELECT * FROM cms.DocumentTemplatesView", false, null).AsEnumerable())
            {
                // This grouping relies on the rows of each template being next to each other. If a
                // template id came back after rows of another template, a second definition with
                // the same id would be added.
                if (Convert.ToInt32(dr[PDT_TemplateId]) != curId)
                {
                    curTemplateDef = GetTemplateDefinitionFromDataRow(dr);
                    retVal.Add(curTemplateDef);
                    curId = curTemplateDef.DefinitionId.Value;
                }

                // A row with no entry still creates its definition above but adds no entry, so
                // empty templates come back with an empty Entries list.
                TemplateEntry tmpEntry = GetTemplateEntryFromDataRow(dr, curTemplateDef);
                if (tmpEntry != null)
                    curTemplateDef.Entries.Add(tmpEntry);

            }
            return retVal;

        }

        /// <summary>
        /// Lists ids that are in DBEntries but no longer in Entries. Entries without an id count as
        /// 0. For example, DBEntries {3,5,7} and entry ids {3,7,none} give
        /// &lt;EntriesToDelete&gt;&lt;Id&gt;5&lt;/Id&gt;&lt;/EntriesToDelete&gt;.
        /// </summary>
        private XElement GetEntriesToDelete(TemplateDefinition td)
        {
            return new XElement("EntriesToDelete", from id in td.DBEntries.Except(td.Entries.Select(e => e.EntryId.GetValueOrDefault(0)))
                                                   select new XElement("Id", id)
                                );
        }

        /// <summary>
        /// Writes one Entry element per template entry, with child elements named after the entry
        /// columns. An empty path or renderer name and null options become xsi:nil elements, so the
        /// procedure can read them as NULL.
        /// </summary>
        private XElement GetEntriesToSave(TemplateDefinition td)
        {
            XNamespace xsi = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
            XDocument xdoc = new XDocument();

            // An entry with no id yet gets an empty entry id element, which is how new entries
            // differ from existing ones in this XML.
            XElement rootNode = new XElement("EntriesToSave", from te in td.Entries
                                                              select new XElement("Entry",
                                                                  new XElement(DTE_EntryId, te.EntryId),
                                                                  new XElement(DTE_Order, te.Order),
                                                                  new XElement(DTE_Name, te.Name),
                                                                  new XElement(DTE_ResourceType, (byte)te.ResourceType),
                                                                  new XElement(DTE_ResourcePath, string.IsNullOrEmpty(te.ResourcePath) ? (object)new XAttribute(xsi + "nil", true) : (object)te.ResourcePath),
                                                                  new XElement(DTE_RendererTypeName, string.IsNullOrEmpty(te.RendererTypeName) ? (object)new XAttribute(xsi + "nil", true) : (object)te.RendererTypeName),
                                                                  new XElement(DTE_Options, te.Options == null ? (object)new XAttribute(xsi + "nil", true) : te.Options.Serialize())
                                                                  )
                                                            );

            // The element is first added to a document and then given the xsi namespace
            // declaration as root, so the returned element declares the prefix that its nil
            // attributes use.
            xdoc.Add(rootNode);
            xdoc.Root.Add(new XAttribute(XNamespace.Xmlns + "xsi", xsi.ToString()));
            return rootNode;
        }

        /// <summary>
        /// Create/Update document template with all data in given TemplateDefinition object.
        /// </summary>
        /// <param name="td">TempateDefinition object that contains information about Document template being created/updated.</param>
        /// <returns>Unique identifier of newly inserted document template.</returns>
        internal int? TemplateDefinition_Save(TemplateDefinition td)
        {
            XElement deleteXmlRoot = GetEntriesToDelete(td);
            XElement saveXmlRoot = this.GetEntriesToSave(td);
            // Input/output parameter: it carries the existing template id, or DBNull for a new
            // template, and holds the template's id after the call.
            SqlParameter pEntryIds = CreateOutput(PDT_TemplateId, SqlDbType.Int, td.DefinitionId.HasValue ? (object)td.DefinitionId.Value : DBNull.Value);

            string spName = spDocumentTemplates_Save;
            bool useTransaction = true;
            SqlParameter[] parameters = new []
            {
                CreateReturn(SqlDbType.Int),
                pEntryIds, 
                new SqlParameter("@PDT_Name",td.Name), 
                new SqlParameter("@PDT_Description",string.IsNullOrEmpty(td.Description)?DBNull.Value:(object)td.Description),
                new SqlParameter("@EntriesToDelete", deleteXmlRoot==null?DBNull.Value:(object)new System.Data.SqlTypes.SqlXml(deleteXmlRoot.CreateReader())),
                new SqlParameter("@EntriesToSave", saveXmlRoot==null?DBNull.Value:(object)new System.Data.SqlTypes.SqlXml(saveXmlRoot.CreateReader()))
            };

            // The procedure returns one row per entry, with its order and entry id.
            EnumerableRowCollection<DataRow> dr = GetDataTable(spName, useTransaction, parameters).AsEnumerable();

            // Keys on entry order, so two returned rows with the same order make ToDictionary
            // throw.
            Dictionary<byte, int> IdsDict = dr.ToDictionary(key => Convert.ToByte(key[DTE_Order]), value => Convert.ToInt32(value[DTE_EntryId]));

            // Only entries that had no id get one, looked up by their Order. A new entry whose
            // order has no returned row makes the indexer throw, and then no later ids are
            // assigned.
            td.Entries.ForEach(e => { if (!e.EntryId.HasValue) { e.EntryId = IdsDict[e.Order]; } });
            // Runs only after new entries have their database ids, and before the saved id is read
            // back.
            td.ResetEntriesRegistration();
            // Reads the template id from the output parameter, which for a new template is the id
            // that was just created.
            return pEntryIds.GetValue<int>();

        }

        /// <summary>
        /// Deletes document template with given identifier.
        /// </summary>
        /// <param name="id">Identifier of document template that has to be deleted.</param>
        /// <returns>True if document template with given identifier exists, false otherwise</returns>
        internal bool TemplateDefinition_Delete(int id, int userId, string login, int clientIp, bool permanent, SqlTransactionContainer transaction = null)
        {
            // The procedure's return value decides the result, and only 1 counts as success.
            SqlParameter retval = CreateReturn(SqlDbType.Int);

            // Records who deleted the template and from which client. The permanent flag is passed
            // on to the procedure, and a given transaction lets the call run in the caller's
            // transaction.
            ExecuteStoredProcedure<int>(spDocumentTemplates_Delete, transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@PDT_TemplateId", id),
                new SqlParameter("@PDT_DeletedUserId", userId),
                new SqlParameter("@PDT_DeletedLogin", login),
                new SqlParameter("@PDT_DeletedClientIp", clientIp),
                new SqlParameter("@Permanent", permanent),
                retval);

            return retval.GetValue<int>() == 1;
        }

        /// <summary>
        /// Recovers  document template with given identifier.
        /// </summary>
        /// <param name="id">Identifier of document template that has to be restored.</param>
        /// <returns>True if document template with given identifier exists, false otherwise</returns>
        internal bool TemplateDefinition_Restore(int id)
        {
            // Same return value rule as delete: only 1 counts as a successful restore. This call
            // runs without an external transaction.
            SqlParameter retval = CreateReturn(SqlDbType.Int);
            ExecuteStoredProcedure<int>(spDocumentTemplates_Restore, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@PDT_TemplateId", id),
                retval);

            return retval.GetValue<int>() == 1;
        }

        #endregion

        #region Locks

        /// <summary>
        /// Maps a lock row, which includes the owning user's id and login. The lock id is cast
        /// straight to Guid and dates and numbers are converted, so those columns must not be NULL.
        /// </summary>
        private LockItem GetLockItemFromDataRow(DataRow dr)
        {
            return new LockItem((Guid)dr[LCK_LockId], Convert.ToByte(dr[LCK_ObjectTypeId]), Convert.ToInt64(dr[LCK_ObjectId]), Convert.ToDateTime(dr[LCK_Obtained]), Convert.ToDateTime(dr[LCK_ValidTo]), Convert.ToInt32(dr[USR_UserId]), Convert.ToString(dr[USR_Login]), Convert.ToString(dr[LCK_ClientIp]), Convert.ToString(dr[LCK_Url]), Convert.ToByte(dr[APP_ApplicationId]), Convert.ToString(dr[LCK_ServerName]), Convert.ToString(dr[LCK_InstanceName]));
        }

        /// <summary>
        /// Tries to take a lock on one object, held until validTo, and records the user, client,
        /// URL, application, server and instance that asked for it.
        /// </summary>
        internal bool Lock_Obtain(byte objectTypeId, long objectId, DateTime validTo, int userId, string login, string clientIp, string url, byte applicationId, string serverName, string instanceName, out LockItem lockItem)
        {
            SqlParameter pReturnValue = new SqlParameter
            {
                Direction = ParameterDirection.ReturnValue
            };

            // The acquire procedure is run in a transaction, and its return value and first result
            // row are both used.
            DataTable dt = GetDataTable("cms.Locks_Acquire", true,
                new SqlParameter("@LCK_ObjectTypeId", objectTypeId),
                new SqlParameter("@LCK_ObjectId", objectId),
                new SqlParameter("@LCK_ValidTo", validTo),
                new SqlParameter("@USR_UserId", userId),
                new SqlParameter("@USR_Login", login),
                new SqlParameter("@LCK_ClientIp", clientIp),
                new SqlParameter("@LCK_Url", url),
                new SqlParameter("@APP_ApplicationId", applicationId),
                new SqlParameter("@LCK_ServerName", serverName),
                new SqlParameter("@LCK_InstanceName", instanceName),
                pReturnValue
            );

            // Read after GetDataTable has finished, when the return value is filled in.
            int result = pReturnValue.GetValue<int>();

            // lockItem comes from the first returned row even when the result is not 1, and it is
            // null only when no row comes back.
            if (dt.Rows.Count > 0)
                lockItem = GetLockItemFromDataRow(dt.Rows[0]);
            else
                lockItem = null;

            return result == 1;
        }

        /// <summary>
        /// Releases a lock by its id and returns true only when the procedure returns 1.
        /// </summary>
        internal bool Lock_Release(Guid lockId)
        {
            SqlParameter pReturnValue = new SqlParameter
            {
                Direction = ParameterDirection.ReturnValue
            };
            ExecuteStoredProcedure<int>("cms.Locks_Release", cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@LCK_LockId", lockId),
                pReturnValue);

            int result = pReturnValue.GetValue<int>();

            return result == 1;
        }

        /// <summary>
        /// Moves the expiry of a lock to validTo and returns true only when the procedure returns
        /// 1.
        /// </summary>
        internal bool Lock_Prolongue(Guid lockId, DateTime validTo)
        {
            SqlParameter pReturnValue = new SqlParameter
            {
                Direction = ParameterDirection.ReturnValue
            };

            ExecuteStoredProcedure<int>("cms.Locks_Prolongue", cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@LCK_LockId", lockId),
                new SqlParameter("@LCK_ValidTo", validTo),
                pReturnValue);

            int result = pReturnValue.GetValue<int>();

            return result == 1;
        }

        /// <summary>
        /// Reads every row of the cms.Locks view with no filter, and the array is built at once.
        /// </summary>
        internal LockItem[] Locks_Get()
        {
            return GetDataTable("SELECT * FROM cms.Locks;",
                false, null).AsEnumerable().Select(dr => GetLockItemFromDataRow(dr)).ToArray();
        }
        #endregion

        #region Sites

        /// <summary>
        /// Pairs each child element's sourceId with its insertedId. Every child node must be an
        /// element with both attributes holding short values. The sequence is lazy, so parsing
        /// happens while it is enumerated.
        /// </summary>
        private IEnumerable<KeyValuePair<short, short>> Sites_DecodeIds(XElement xml)
        {
            return xml.Nodes().Select(node => new KeyValuePair<short, short>(
                    short.Parse((node as XElement).Attribute("sourceId").Value),
                    short.Parse((node as XElement).Attribute("insertedId").Value)
                ));
        }

        /// <summary>
        /// A meta item with no site id is written with a site id of 0.
        /// </summary>
        private XElement GetXmlFromSiteMetaItems(IEnumerable<SiteMetaItem> items)
        {
            return new XElement(Sites_Metas,
                items.Select(smi => new XElement("Meta",
                    new XAttribute(SIM_MetaId, smi.MetaId),
                    new XAttribute(SIT_SiteId, smi.SiteId ?? 0),
                    new XAttribute(SIM_Order, smi.Order),
                    new XAttribute(SIM_Name, smi.MetaName),
                    new XAttribute(SIM_Value, smi.MetaValue)
                ))
            );
        }

        /// <summary>
        /// Null or empty XML gives an empty array. Otherwise each child element must carry all five
        /// attributes, and the result is lazy, so a missing or bad attribute throws while the items
        /// are enumerated, not here.
        /// </summary>
        private IEnumerable<SiteMetaItem> GetSiteMetaItemFromXml(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                XElement xResult = XElement.Parse(xml);
                if (xResult != null)
                {
                    return xResult.Nodes().Select(n =>
                        {
                            XElement nn = n as XElement;
                            short metaId = short.Parse(nn.Attribute(SIM_MetaId).Value);
                            short siteId = short.Parse(nn.Attribute(SIT_SiteId).Value);
                            short order = short.Parse(nn.Attribute(SIM_Order).Value);
                            string metaName = nn.Attribute(SIM_Name).Value;
                            string metaValue = nn.Attribute(SIM_Value).Value;
                            return new SiteMetaItem(metaId, siteId, order, metaName, metaValue);
                        });
                }
            }
            return new SiteMetaItem[0];
        }

        /// <summary>
        /// Writes each binding as one element of attributes. Flags are written as "1" or "0",
        /// redirect settings as their byte values, and a missing site id as 0.
        /// </summary>
        private XElement GetXmlFromSiteBindingItems(IEnumerable<SiteBindingItem> items)
        {
            return new XElement(Sites_Bindings,
                items.Select(sbi => new XElement("Binding",
                    new XAttribute(SIH_HostHeaderId, sbi.HostHeaderId),
                    new XAttribute(SIT_SiteId, sbi.SiteId ?? 0),
                    new XAttribute(SIH_Order, sbi.Order),
                    new XAttribute(SIH_HostHeader, sbi.HostHeader),
                    new XAttribute(SIH_Enabled, sbi.IsEnabled ? "1" : "0"),
                    new XAttribute(SIH_IsDefault, sbi.IsDefault ? "1" : "0"),
                    new XAttribute(SIH_RedirectMode, (byte)sbi.RedirectMode),
                    new XAttribute(SIH_RedirectTo, sbi.RedirectTo),
                    new XAttribute(SIH_RedirectType, (byte)sbi.RedirectType),
                    new XAttribute(SIH_IsSslRequired, sbi.IsSslRequired ? "1" : "0")
                ))
            );
        }

        /// <summary>
        /// Reads the format written by GetXmlFromSiteBindingItems. Null or empty XML gives an empty
        /// array, and parsing of attributes is deferred until the result is enumerated.
        /// </summary>
        private IEnumerable<SiteBindingItem> GetSiteBindingItemsFromXml(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                XElement xResult = XElement.Parse(xml);
                if (xResult != null)
                {
                    return xResult.Nodes().Select(n =>
                        {
                            XElement nn = n as XElement;
                            short hostHeaderId = short.Parse(nn.Attribute(SIH_HostHeaderId).Value);
                            short siteId = short.Parse(nn.Attribute(SIT_SiteId).Value);
                            short order = short.Parse(nn.Attribute(SIH_Order).Value);
                            string hostHeader = nn.Attribute(SIH_HostHeader).Value;
                            // A flag is true only for the text "1", so any other value, such as
                            // "true", reads as false.
                            bool isEnabled = nn.Attribute(SIH_Enabled).Value == "1";
                            bool isDefault = nn.Attribute(SIH_IsDefault).Value == "1";
                            // Redirect mode and type are parsed as bytes and cast to their enums
                            // without checking that the value is defined.
                            byte redirectMode = byte.Parse(nn.Attribute(SIH_RedirectMode).Value);
                            string redirectTo = nn.Attribute(SIH_RedirectTo).Value;
                            byte redirectType = byte.Parse(nn.Attribute(SIH_RedirectType).Value);
                            bool isSslRequired = nn.Attribute(SIH_IsSslRequired).Value == "1";
                            return new SiteBindingItem(hostHeaderId, siteId, order, hostHeader, isEnabled, isDefault, (RedirectMode)redirectMode, redirectTo, (RedirectType)redirectType, isSslRequired);
                        });
                }
            }
            return new SiteBindingItem[0];
        }
        
        #endregion
    }
}
