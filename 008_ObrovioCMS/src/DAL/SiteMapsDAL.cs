/*
 * Reads and writes site maps, their saved versions and their trees of items through SQL Server
 * table-valued functions and stored procedures in the cms schema. Each query method fetches a
 * DataTable through the inherited GetDataTable helper and maps every row with a private converter
 * into SiteMap, ItemRow, history-list or Usage objects. GetSiteMapItems also folds the
 * one-row-per-language result into one ItemRow per item and links each item to its parent. The
 * write methods build SqlParameter lists, turning null or empty values into DBNull, then run a
 * procedure through ExecuteStoredProcedure with an optional SqlTransactionContainer. Afterwards
 * they read back output parameters and the procedure's return value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using Obrovio.CMS.SiteMaps;
using Obrovio.Common.DAL;

namespace Obrovio.CMS.DAL
{
    /// <summary>
    /// Data access for site maps. It derives from UniformDatabaseAccess parameterised with itself,
    /// and uses GetDataTable for reads and ExecuteStoredProcedure for writes. Apart from string
    /// constants it has no fields of its own.
    /// </summary>
    internal class SiteMapsDAL : UniformDatabaseAccess<SiteMapsDAL>
    {
        /// <summary>
        /// Column and parameter names. The SQL text and the row readers below repeat the same names
        /// as string literals, so renaming a column means changing those literals too, not just
        /// these constants.
        /// </summary>
        private const string At = "@";
        private const string SMA_SiteMapId = "SMA_SiteMapId";
        private const string SMA_Name = "SMA_Name";
        private const string SMA_Description = "SMA_Description";
        private const string SMA_Type = "SMA_Type";
        private const string SMA_Options = "SMA_Options";
        private const string SMA_BlockUserEdit = "SMA_BlockUserEdit";
        private const string SMA_BindedId = "SMA_BindedId";
        private const string SMA_ApiAvailability = "SMA_ApiAvailability";
        private const string SMA_Created = "SMA_Created";
        private const string SMA_Modified = "SMA_Modified";
        private const string SMH_SiteMapHistoryId = "SMH_SiteMapHistoryId";
        private const string SMH_Created = "SMH_Created";
        private const string USR_UserId = "USR_UserId";
        private const string USR_Login = "USR_Login";
        private const string SMH_ClientIp = "SMH_ClientIp";
        private const string SMH_PublishedSiteMapHistoryId = "SMH_PublishedSiteMapHistoryId";
        private const string SMI_ItemId = "SMI_ItemId";
        private const string SMI_Path = "SMI_Path";
        private const string SMI_ParentItemId = "SMI_ParentItemId";
        private const string SMI_Order = "SMI_Order";
        private const string SMI_Unilanguage = "SMI_Unilanguage";
        private const string SMI_Options = "SMI_Options";
        private const string SMI_ValidFrom = "SMI_ValidFrom";
        private const string SMI_ValidTo = "SMI_ValidTo";
        private const string LNG_LanguageId = "LNG_LanguageId";
        private const string SMI_Name = "SMI_Name";
        private const string SMI_Baner = "SMI_Baner";
        private const string SMI_Headline = "SMI_Headline";
        private const string SMI_Text = "SMI_Text";
        private const string SMI_Keywords = "SMI_Keywords";
        private const string SMI_Visible = "SMI_Visible";

        #region GetHandlers

        /// <summary>
        /// Maps one row returned by cms.SiteMap_FindUsage. The integer columns go through
        /// Convert.ToInt32, which throws InvalidCastException on DBNull. The text columns use
        /// ToString, which turns DBNull into an empty string.
        /// </summary>
        private Usage GetUsageFromDataRow(DataRow dr)
        {
            return new Usage(Convert.ToInt32(dr["TIT_TreeItemControlId"]),
                Convert.ToInt32(dr["TIT_TreeItemId"]),
                dr["TIT_Path"].ToString(),
                dr["TIT_Title"].ToString(),
                dr["LNG_ShortName"].ToString(),
                Convert.ToInt32(dr["LNG_LanguageId"]),
                dr["TIT_ControlId"].ToString(),
                dr["TIT_Value"].ToString());
        }

        /// <summary>
        /// Used by both GetSiteMaps and GetSiteMap, so both database functions must return the same
        /// column set. That set includes the latest history, user and published-history columns.
        /// </summary>
        private SiteMap GetSiteMapFromDataRow(DataRow dr)
        {
            int siteMapId = Convert.ToInt32(dr["SMA_SiteMapId"]);
            var name = dr["SMA_Name"].ToString();
            // Nullable text columns become empty strings, while the nullable numeric columns below
            // become null. Callers therefore cannot tell a stored empty description from a missing
            // one.
            var description = dr.IsNull("SMA_Description") ? string.Empty : dr["SMA_Description"].ToString();
            var type = Convert.ToByte(dr["SMA_Type"]);
            var options = dr.IsNull("SMA_Options") ? string.Empty : dr["SMA_Options"].ToString();
            var blockUserEdit = Convert.ToBoolean(dr["SMA_BlockUserEdit"]);
            int? bindedId = dr.IsNull("SMA_BindedId") ? null : (int?)Convert.ToInt32(dr["SMA_BindedId"]);
            byte? apiAvailability = dr.IsNull("SMA_ApiAvailability") ? null : (byte?)Convert.ToByte(dr["SMA_ApiAvailability"]);
            var created = Convert.ToDateTime(dr["SMA_Created"]);
            var modified = Convert.ToDateTime(dr["SMA_Modified"]);
            // The history and user columns are read without a null check. A site map row carrying
            // DBNull in any of them makes Convert throw and aborts the whole list.
            var siteMapHistoryId = Convert.ToInt32(dr["SMH_SiteMapHistoryId"]);
            var historyCreated = Convert.ToDateTime(dr["SMH_Created"]);
            var userId = Convert.ToInt32(dr["USR_UserId"]);
            var login = Convert.ToString(dr["USR_Login"]);
            var clientIp = Convert.ToInt32(dr["SMH_ClientIp"]);
            var publishedSiteMapHistoryId = Convert.ToInt32(dr["SMH_PublishedSiteMapHistoryId"]);

            // The stored byte is cast straight to SiteMapType. A value with no matching enum
            // member still produces an enum value instead of an error.
            return new SiteMap(siteMapId, name, description, (SiteMapType)type, options, blockUserEdit,
                bindedId, apiAvailability, created, modified,
                siteMapHistoryId, historyCreated, userId, login, clientIp, publishedSiteMapHistoryId);
        }

        /// <summary>
        /// Reads the language-specific part of an item row. Item, language and visibility columns
        /// are required; banner, headline, text and keywords fall back to an empty string when the
        /// column is null.
        /// </summary>
        private LanguageRow GetLanguageRowFromDataRow(DataRow dr)
        {
            return new LanguageRow
            {
                ItemId = Convert.ToInt32(dr["SMI_ItemId"]),
                LanguageId = Convert.ToInt32(dr["LNG_LanguageId"]),
                Name = dr["SMI_Name"].ToString(),
                Baner = dr.IsNull("SMI_Baner") ? string.Empty : dr["SMI_Baner"].ToString(),
                Headline = dr.IsNull("SMI_Headline") ? string.Empty : dr["SMI_Headline"].ToString(),
                Text = dr.IsNull("SMI_Text") ? string.Empty : dr["SMI_Text"].ToString(),
                Keywords = dr.IsNull("SMI_Keywords") ? string.Empty : dr["SMI_Keywords"].ToString(),
                IsVisible = Convert.ToBoolean(dr["SMI_Visible"])
            };
        }

        /// <summary>
        /// Builds an ItemRow holding exactly one language, taken from the same row. GetSiteMapItems
        /// calls this for the first row of each item and adds the item's remaining languages
        /// itself.
        /// </summary>
        private ItemRow GetSiteMapItemFromDataRow(DataRow dr)
        {
            var itemState = new ItemRow
            {
                ItemId = Convert.ToInt32(dr["SMI_ItemId"]),
                SiteMapId = Convert.ToInt32(dr["SMA_SiteMapId"]),
                SiteMapHistoryId = Convert.ToInt32(dr["SMH_SiteMapHistoryId"]),
                Path = dr["SMI_Path"].ToString(),
                ParentItemId = dr.IsNull("SMI_ParentItemId") ? null : (int?)Convert.ToInt32(dr["SMI_ParentItemId"]),
                Order = Convert.ToInt32(dr["SMI_Order"]),
                ValidFrom = dr.IsNull("SMI_ValidFrom") ? null : (DateTime?)Convert.ToDateTime(dr["SMI_ValidFrom"]),
                ValidTo = dr.IsNull("SMI_ValidTo") ? null : (DateTime?)Convert.ToDateTime(dr["SMI_ValidTo"]),
                Languages = new Dictionary<int, LanguageRow>()
            };

            // The dictionary key is the row's LNG_LanguageId, which is the same value stored in
            // LanguageRow.LanguageId.
            itemState.Languages.Add(Convert.ToInt32(dr["LNG_LanguageId"]), GetLanguageRowFromDataRow(dr));

            return itemState;
        }

        /// <summary>
        /// One entry in a site map's version list. Only the identifiers, the creation time and the
        /// author's login are kept.
        /// </summary>
        private SiteMapHistoryListItem GetSiteMapHistoryItemFromDataRow(DataRow dr)
        {
            return new SiteMapHistoryListItem
            {
                SiteMapHistoryId = Convert.ToInt32(dr["SMH_SiteMapHistoryId"]),
                SiteMapId = Convert.ToInt32(dr["SMA_SiteMapId"]),
                Date = Convert.ToDateTime(dr["SMH_Created"]),
                Login = Convert.ToString(dr["USR_Login"])
            };
        }

        /// <summary>
        /// One entry in a single item's version list, without the author.
        /// </summary>
        private SiteMapItemHistoryListItem GetSiteMapItemHistoryItemFromDataRow(DataRow dr)
        {
            return new SiteMapItemHistoryListItem
            {
                SiteMapHistoryId = Convert.ToInt32(dr["SMH_SiteMapHistoryId"]),
                ItemId = Convert.ToInt32(dr["SMI_ItemId"]),
                Date = Convert.ToDateTime(dr["SMH_Created"])
            };
        }

        #endregion

        #region DatabaseAccess

        /// <summary>
        /// Vrati z databaze vsechny sitemapy i s baner informaci
        /// </summary>
        private DataTable Table_GetSiteMapsAndBaners()
        {
            // Returns every site map in a single query; no parameters are needed.
            const string SQL = @"SELECT * FROM cms.SiteMaps_GetAll()";

            return GetDataTable(SQL, false);
        }

        private DataTable Table_GetSiteMap(int siteMapId, int? siteMapHistoryId)
        {
            const string SQL = @"SELECT * FROM cms.SiteMap_Get (@SMA_SiteMapId, @SMH_SiteMapHistoryId)";

            var p1 = new SqlParameter("@SMA_SiteMapId", siteMapId);
            // A null history id is sent as DBNull, which leaves the choice of version to
            // cms.SiteMap_Get.
            var p2 = new SqlParameter("@SMH_SiteMapHistoryId", (object)siteMapHistoryId ?? DBNull.Value);

            return GetDataTable(SQL, false, p1, p2);
        }

        private DataTable Table_GetSiteMapsItems(int siteMapId, int? siteMapHistoryId)
        {
            // This ORDER BY fixes the order of language rows within an item. GetSiteMapItems
            // re-sorts the rows by item id but keeps this order within each item.
            const string SQL = @"SELECT * FROM cms.SiteMap_GetItems (@SMA_SiteMapId, @SMH_SiteMapHistoryId) ORDER BY SMI_Order, SMI_ItemId, LNG_LanguageId";

            var p1 = new SqlParameter("@SMA_SiteMapId", siteMapId);
            var p2 = new SqlParameter("@SMH_SiteMapHistoryId", (object)siteMapHistoryId ?? DBNull.Value);

            return GetDataTable(SQL, false, p1, p2);
        }

        private DataTable Table_GetSiteMapHistory(int siteMapId)
        {
            // Newest version first, so the first list entry is the latest save.
            const string SQL = @"SELECT * FROM cms.SiteMap_GetHistory (@SMA_SiteMapId) ORDER BY SMH_Created DESC";

            var p1 = new SqlParameter("@SMA_SiteMapId", siteMapId);

            return GetDataTable(SQL, false, p1);
        }

        private DataTable Table_GetSiteMapItemHistory(int itemId)
        {
            const string SQL = @"SELECT * FROM cms.SiteMapItem_GetHistory (@SMI_ItemId) ORDER BY SMH_Created DESC";

            var p1 = new SqlParameter("@SMI_ItemId", itemId);

            return GetDataTable(SQL, false, p1);
        }

        private DataTable Table_GetReferences(int siteMapId)
        {
            // This function takes @SiteMapId rather than the SMA_-prefixed name used by the other
            // site map functions.
            const string SQL = @"SELECT * FROM cms.SiteMap_FindUsage (@SiteMapId)";

            var p1 = new SqlParameter("@SiteMapId", siteMapId);

            return GetDataTable(SQL, false, p1);
        }

        internal List<Usage> FindSiteMapReferences(int siteMapId)
        {
            // Returns one Usage per row found by cms.SiteMap_FindUsage. A site map that is
            // referenced nowhere yields an empty list, not null.
            var table = Table_GetReferences(siteMapId);
            return table.AsEnumerable().Select(dr => GetUsageFromDataRow(dr)).ToList();
        }
        #endregion

        #region Queries

        /// <summary>
        /// Vrati z databaze vsechny sitemapy i s baner informaci
        /// </summary>
        internal List<SiteMap> GetSiteMaps()
        {
            // Every row becomes one SiteMap; an empty table gives an empty list.
            var table = Table_GetSiteMapsAndBaners();
            return table.AsEnumerable().Select(dr => GetSiteMapFromDataRow(dr)).ToList();
        }
        
        internal SiteMap GetSiteMap(int siteMapId, int? siteMapHistoryId)
        {
            var table = Table_GetSiteMap(siteMapId, siteMapHistoryId);
            // Returns null when the function gives no row. If it gives several rows, only the
            // first is mapped.
            return table.AsEnumerable().Select(dr => GetSiteMapFromDataRow(dr)).FirstOrDefault();
        }

        /// <summary>
        /// The database returns one row per item and language. This method merges consecutive rows
        /// with the same SMI_ItemId into one ItemRow whose Languages dictionary holds every
        /// language. It then sets each item's Parent from the same result list. The returned list
        /// is ordered by item id, not by SMI_Order.
        /// </summary>
        internal List<ItemRow> GetSiteMapItems(int siteMapId, int? siteMapHistoryId)
        {
            // Zero stands for "no item seen yet", so the first row always starts a new item as
            // long as real item ids are not zero.
            var lastId = 0;
            ItemRow currentItem = null;
            var result = new List<ItemRow>();

            // Enumerable.OrderBy is a stable sort, so rows of the same item stay in the SQL order
            // by language. Grouping needs all rows of one item to be adjacent, and this sort
            // guarantees that.
            var sitemapItemsK = Table_GetSiteMapsItems(siteMapId, siteMapHistoryId).AsEnumerable()
                .OrderBy(dr => Convert.ToInt32(dr["SMI_ItemId"]));

            foreach (var dr in sitemapItemsK)
            {
                // A changed item id starts a new ItemRow from this row, including its first
                // language.
                if (Convert.ToInt32(dr["SMI_ItemId"]) != lastId)
                {
                    currentItem = GetSiteMapItemFromDataRow(dr);
                    result.Add(currentItem);
                    lastId = currentItem.ItemId;
                }
                else
                {
                    // A further row of the current item contributes its language. A whole ItemRow
                    // is also built from it only to read its history id.
                    var itemLanguage = GetLanguageRowFromDataRow(dr);
                    var itemSm = GetSiteMapItemFromDataRow(dr);

                    // The merged item keeps the highest history id seen across its language rows.
                    // For example, item 7 with rows for language 1 at history 12 and language 2 at
                    // history 15 ends with SiteMapHistoryId 15 and languages 1 and 2.
                    if (itemSm.SiteMapHistoryId > currentItem.SiteMapHistoryId)
                        currentItem.SiteMapHistoryId = itemSm.SiteMapHistoryId;
                    // Dictionary.Add throws ArgumentException if the function returns two rows
                    // with the same item and language.
                    currentItem.Languages.Add(itemLanguage.LanguageId, itemLanguage);
                }
            }

            // Parents are linked only after all items exist, because a parent may appear after its
            // child in id order. Each lookup scans the whole list.
            foreach (var ir in result)
            {
                if (ir.ParentItemId != null)
                {
                    var parentItem = result.FirstOrDefault(irow => irow.ItemId == ir.ParentItemId.Value);
                    // If the parent id names an item not present in this result, Parent is left
                    // unset while ParentItemId still holds the id.
                    if (parentItem != null)
                        ir.Parent = parentItem;
                }
            }

            return result;
        }

        internal List<SiteMapHistoryListItem> GetSiteMapHistory(int siteMapId)
        {
            var table = Table_GetSiteMapHistory(siteMapId);
            return table.AsEnumerable().Select(dr => GetSiteMapHistoryItemFromDataRow(dr)).ToList();
        }

        internal List<SiteMapItemHistoryListItem> GetSiteMapItemHistory(int itemId)
        {
            var table = Table_GetSiteMapItemHistory(itemId);
            return table.AsEnumerable().Select(dr => GetSiteMapItemHistoryItemFromDataRow(dr)).ToList();
        }
        #endregion

        #region Modify

        /// <summary>
        /// Creates or updates a site map through [cms].[SiteMaps_AddOrEdit] and returns its
        /// outcome. The procedure's return value is cast to SiteMapSaveStatus. The output
        /// parameters supply the resulting site map id, history id, published history id and a
        /// login.
        /// </summary>
        private SiteMapSaveResult SaveSiteMap(int? siteMapId, int? siteMapHistoryId, int userId, string login, int clientIp, string name, string description, SiteMapType siteMapType, string options, bool blockUserEdit, int? bindedId, byte? apiAvailability, bool forceOverwrite, bool publish, SqlTransactionContainer transaction = null)
        {
            // A ReturnValue parameter captures the integer that the procedure returns. That value
            // becomes the SiteMapSaveStatus in the result.
            var outReturn = new SqlParameter { Direction = ParameterDirection.ReturnValue };
            var op_siteMapId = SqlParameterEx.CreateOutput("@ResultSiteMapId", SqlDbType.Int);
            var op_siteMapHistoryId = SqlParameterEx.CreateOutput("@ResultSiteMapHistoryId", SqlDbType.Int);
            var op_publishedSiteMapHistoryId = SqlParameterEx.CreateOutput("@ResultPublishedSiteMapHistoryId", SqlDbType.Int);
            var op_login = SqlParameterEx.CreateOutput("@ResultLogin", SqlDbType.NVarChar);
            // An NVarChar output parameter needs an explicit size, otherwise SqlClient rejects the
            // command. The login returned is therefore limited to 256 characters.
            op_login.Size = 256;
            string spName = "[cms].[SiteMaps_AddOrEdit]";
            var t = transaction;
            ExecuteStoredProcedure(spName, t, cmd => cmd.ExecuteNonQuery(), new SqlParameter("@SMA_SiteMapId", siteMapId),
                    new SqlParameter("@SMH_SiteMapHistoryId", siteMapHistoryId),
                    new SqlParameter("@USR_UserId", userId),
                    new SqlParameter("@USR_Login", login),
                    new SqlParameter("@SMH_ClientIp", clientIp),
                    new SqlParameter("@SMA_Name", name),
                    new SqlParameter("@SMA_Description", description),
                    new SqlParameter("@Publish", publish),
                    new SqlParameter("@SMA_Type", (byte)siteMapType),
                    new SqlParameter("@SMA_Options", !string.IsNullOrEmpty(options) ? (object)options : DBNull.Value),
                    new SqlParameter("@SMA_BlockUserEdit", blockUserEdit),
                    new SqlParameter("@SMA_BindedId", (object)bindedId ?? DBNull.Value),
                    new SqlParameter("@SMA_ApiAvailability", (object)apiAvailability ?? DBNull.Value),
                    new SqlParameter("@ForceOverwrite", forceOverwrite),
                    op_siteMapId,
                    op_siteMapHistoryId,
                    op_publishedSiteMapHistoryId,
                    op_login,
                    outReturn);

            // All output values are read only after ExecuteStoredProcedure has returned, because
            // SqlClient fills output and return parameters once the command has completed.
            return new SiteMapSaveResult(SqlParameterEx.GetValue<string>(op_login),
                (SiteMapSaveStatus)SqlParameterEx.GetValue<int>(outReturn),
                SqlParameterEx.GetValue<int>(op_siteMapId),
                SqlParameterEx.GetValue<int>(op_siteMapHistoryId),
                SqlParameterEx.GetValue<int>(op_publishedSiteMapHistoryId));
        }

        /// <summary>
        /// Runs [cms].[SiteMaps_Restore] for one site map, optionally inside the caller's
        /// transaction. Nothing is returned to the caller.
        /// </summary>
        internal void SiteMap_Restore(int siteMapId, SqlTransactionContainer transaction = null)
        {
            const string spName = "[cms].[SiteMaps_Restore]";

            ExecuteStoredProcedure(spName, transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@SMA_SiteMapId", siteMapId));
        }

        /// <summary>
        /// Shared by add, edit and delete of a single item-language entry through
        /// [cms].[SiteMaps_Node]. The delete flag selects removal. The new or existing item id and
        /// its history id come back through the out parameters.
        /// </summary>
        private void SaveSiteMapNode(int siteMapId, int siteMapHistoryId, out int returnSiteMapItemId, out int returnSiteMapItemHistoryId, int userId, string name, string path, bool delete, int? itemId, int? parentId, int languageId, string baner, string headline, string text, string keywords, int order, bool visible, bool unilanuage, DateTime? validFrom, DateTime? validTo, SqlTransactionContainer transaction = null)
        {
            var outReturn = new SqlParameter { Direction = ParameterDirection.ReturnValue };
            var op_itemId = SqlParameterEx.CreateOutput("@ResultItemId", SqlDbType.Int);
            var op_itemHistoryId = SqlParameterEx.CreateOutput("@ResultItemHistoryId", SqlDbType.Int);
            const string spName = "[cms].[SiteMaps_Node]";
            var t = transaction;
            ExecuteStoredProcedure(spName, t, cmd => cmd.ExecuteNonQuery(), new SqlParameter("@SMA_SiteMapId", siteMapId),
                    new SqlParameter("@SMH_SiteMapHistoryId", siteMapHistoryId),
                    new SqlParameter("@SMI_ItemId", itemId.HasValue ? (itemId.Value > 0 ? (object)itemId.Value : (object)DBNull.Value) : DBNull.Value),
                    new SqlParameter("@UserId", userId),
                    new SqlParameter("@Delete", delete),
                   new SqlParameter("@SMI_Path", string.IsNullOrEmpty(path) ? (object)DBNull.Value : path),
                   new SqlParameter("@SMI_ParentItemId", parentId.HasValue ? (object)parentId.Value : (object)DBNull.Value),
                   new SqlParameter("@SMI_Order", order),
                   new SqlParameter("@SMI_Unilanguage", unilanuage),
                   new SqlParameter("@SMI_Options", DBNull.Value),
                   new SqlParameter("@SMI_ValidFrom", (object)validFrom ?? DBNull.Value),
                   new SqlParameter("@SMI_ValidTo", (object)validTo ?? DBNull.Value),
                   new SqlParameter("@LNG_LanguageId", languageId),
                   new SqlParameter("@SMI_Name", name ?? string.Empty),
                   new SqlParameter("@SMI_Baner", string.IsNullOrEmpty(baner) ? (object)DBNull.Value : baner),
                   new SqlParameter("@SMI_Headline", string.IsNullOrEmpty(headline) ? (object)DBNull.Value : headline),
                   new SqlParameter("@SMI_Text", string.IsNullOrEmpty(text) ? (object)DBNull.Value : text),
                   new SqlParameter("@SMI_Keywords", string.IsNullOrEmpty(keywords) ? (object)DBNull.Value : keywords),
                   new SqlParameter("@SMI_Visible", visible),

                    op_itemId,
                    op_itemHistoryId,
                    outReturn);

            // The procedure's output values are copied into the out parameters once it has
            // finished.
            returnSiteMapItemId = SqlParameterEx.GetValue<int>(op_itemId);
            returnSiteMapItemHistoryId = SqlParameterEx.GetValue<int>(op_itemHistoryId);
            var result = SqlParameterEx.GetValue<int>(outReturn);
        }

        /// <summary>
        /// Thin internal entry point that forwards every argument unchanged to SaveSiteMap,
        /// including the optional transaction.
        /// </summary>
        internal SiteMapSaveResult SiteMap_AddOrEdit(int? siteMapId, int? siteMapHistoryId, int userId, string login, int clientIp, string name, string description, SiteMapType siteMapType, string options, bool blockUserEdit, int? bindedId, byte? apiAvailability, bool forceOverwrite, bool publish, SqlTransactionContainer transaction = null)
        {
            return SaveSiteMap(siteMapId, siteMapHistoryId, userId, login, clientIp, name, description, siteMapType, options, blockUserEdit, bindedId, apiAvailability, forceOverwrite, publish,  transaction);
        }

        internal void SiteMap_Delete(int siteMapId, int userId, string login, int clientIp, bool permanent = false, SqlTransactionContainer transaction = null)
        {
            const string spName = "[cms].[SiteMaps_Remove]";

            ExecuteStoredProcedure(spName, transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@SMA_SiteMapId", siteMapId),
                new SqlParameter("@USR_UserId", userId),
                new SqlParameter("@USR_Login", login),
                new SqlParameter("@SMH_ClientIp", clientIp),
                new SqlParameter("@Permanent", permanent));
        }

        /// <summary>
        /// Adds or edits one language of one item by calling SaveSiteMapNode with delete set to
        /// false. Pass an item id of zero or null to have a new item created; its id is returned
        /// through returnSiteMapItemId.
        /// </summary>
        internal void SiteMapNode_AddOrEdit(int siteMapId, int siteMapHistoryId, out int returnSiteMapItemId, out int returnSiteMapItemHistoryId, int userId, string name, string path, int? itemId, int? parentId, int languageId, string baner, string headline, string text, string keywords, int order, bool visible, bool unilanuage, DateTime? validFrom, DateTime? validTo, SqlTransactionContainer transaction = null)
        {
            SaveSiteMapNode(siteMapId, siteMapHistoryId, out returnSiteMapItemId, out returnSiteMapItemHistoryId, userId, name, path, false, itemId, parentId, languageId, baner, headline, text, keywords, order, visible,
                unilanuage, validFrom, validTo, transaction);
        }
        
        internal void SiteMapNode_Delete(int siteMapId, int siteMapHistoryId, int userId, int itemId, SqlTransactionContainer transaction = null)
        {
            int returnSiteMapItemId;
            int returnSiteMapItemHistoryId;
            // Only the site map, history, user and item ids matter for deletion. The other
            // arguments are placeholders: empty texts, language 0, order 0 and no parent or
            // validity dates. The returned ids are discarded.
            SaveSiteMapNode(siteMapId, siteMapHistoryId, out returnSiteMapItemId, out returnSiteMapItemHistoryId, userId, string.Empty, string.Empty, true, itemId, null, 0, string.Empty, string.Empty,
                string.Empty, string.Empty, 0, false, false, null, null, transaction);
        }
        #endregion
    }
}
