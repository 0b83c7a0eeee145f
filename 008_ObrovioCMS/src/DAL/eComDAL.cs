/*
 * Gives the e-commerce side of the CMS access to SQL Server objects in the com schema. Constants
 * name table columns and stored procedures. The currency methods read com.Currencies into
 * CurrencyItem objects and save or delete currencies through stored procedures. Reads go through
 * GetDataTable and a row-mapping method. Writes build SqlParameters named "@" plus a column
 * constant and run through a private helper that also captures the procedure's return code, so
 * each procedure's parameter names must match these constants exactly. Besides constants the class
 * declares no fields of its own, and every write passes the caller's optional transaction on to
 * the base class unchanged.
 */
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using Obrovio.CMS.eCommerce;
using Obrovio.Common.DAL;
using static System.Convert;

namespace Obrovio.CMS.DAL
{
    /// <summary>
    /// Derives from the generic base with itself as the type argument, and calls its GetDataTable
    /// and ExecuteStoredProcedure members. The class is internal, so its internal column constants
    /// can be reused by other code in the same assembly, while private ones serve only this class.
    /// </summary>
    internal class eComDAL : UniformDatabaseAccess<eComDAL>
    {
        #region Column names
        /// <summary>
        /// Holds the character that marks a SQL parameter name; the currency methods write the same
        /// prefix inline inside interpolated strings.
        /// </summary>
        private const string At = "@";

        /// <summary>
        /// Address columns, each carrying the table prefix ADR_. The column constants double as
        /// DataRow indexers when reading and, with "@" in front, as stored procedure parameter
        /// names when writing.
        /// </summary>
        private const string ADR_AddressId = "ADR_AddressId";
        private const string ADR_AddressName = "ADR_AddressName";
        private const string ADR_Name = "ADR_Name";
        private const string ADR_StreetName = "ADR_StreetName";
        private const string ADR_StreetNumber = "ADR_StreetNumber";
        private const string ADR_SuiteNumber = "ADR_SuiteNumber";
        private const string ADR_City = "ADR_City";
        private const string ADR_PostCode = "ADR_PostCode";
        private const string ADR_Country = "ADR_Country";
        private const string ADR_TaxId = "ADR_TaxId";
        private const string ADR_PhoneNumber = "ADR_PhoneNumber";

        /// <summary>
        /// SMI_ItemId is internal and the other two are private, so only the item id column is
        /// meant to be read outside this class.
        /// </summary>
        private const string SMI_ParentItemId = "SMI_ParentItemId";
        private const string SMI_Order = "SMI_Order";
        internal const string SMI_ItemId = "SMI_ItemId";

        /// <summary>
        /// Product shipping and stock columns; all but PRD_SingleShippingPrice are internal so
        /// other classes can index product rows by the same names.
        /// </summary>
        internal const string PRD_MinimumSaleUnit = "PRD_MinimumSaleUnit";
        internal const string PRD_StockAvailabilityMode = "PRD_StockAvailabilityMode";
        internal const string PRD_StockQuantityDisplayMode = "PRD_StockQuantityDisplayMode";
        internal const string PRD_ShippingEnabled = "PRD_ShippingEnabled";
        internal const string PRD_FreeShipping = "PRD_FreeShipping";
        private const string PRD_SingleShippingPrice = "PRD_SingleShippingPrice";
        internal const string PRD_ShippingNettoPrice = "PRD_ShippingNettoPrice";

        private const string SMA_SiteMapId = "SMA_SiteMapId";

        private const string CAT_DateModified = "CAT_DateModified";

        /// <summary>
        /// Client and user columns used to identify a purchaser; they are internal, like the
        /// purchase columns below, so callers outside this class can read them from rows.
        /// </summary>
        internal const string CLI_ClientId = "CLI_ClientId";
        internal const string USR_UserId = "USR_UserId";
        internal const string USR_Login = "USR_Login";
        internal const string CLI_Type = "CLI_Type";
        internal const string CLI_Email = "CLI_Email";

        private const string CUR_Symbol = "CUR_Symbol";
        private const string CUR_Name = "CUR_Name";
        private const string CUR_IsEnabled = "CUR_IsEnabled";
        private const string CUR_IsPrimary = "CUR_IsPrimary";
        private const string CUR_IsCrypto = "CUR_IsCrypto";
        private const string CUR_Rate = "CUR_Rate";

        private const string MAN_ManufacturerId = "MAN_ManufacturerId";
        private const string MAN_Name = "MAN_Name";
        private const string MAN_DateModified = "MAN_DateModified";

        private const string TIT_TreeItemId = "TIT_TreeItemId";
        private const string PRG_PriceGroupId = "PRG_PriceGroupId";
        private const string PRG_Name = "PRG_Name";

        internal const string PRD_ProductId = "PRD_ProductId";
        internal const string PRD_ProductType = "PRD_ProductType";
        private const string PRD_ParentProductId = "PRD_ParentProductId";
        internal const string PRD_Name = "PRD_Name";
        internal const string PRD_Description = "PRD_Description";
        internal const string PRD_Code = "PRD_Code";
        internal const string PRD_ManufacturerCode = "PRD_ManufacturerCode";
        internal const string PRD_GTIN = "PRD_GTIN";
        private const string PRD_Created = "PRD_Created";
        private const string PRD_Modified = "PRD_Modified";
        internal const string PRD_ItemsInStock = "PRD_ItemsInStock";
        internal const string PRD_Weight = "PRD_Weight";
        internal const string PRD_Length = "PRD_Length";
        internal const string PRD_Width = "PRD_Width";
        internal const string PRD_Height = "PRD_Height";
        internal const string PRD_ShippingVatId = "PRD_ShippingVatId";

        internal const string PRD_Image = "PRD_Image";
        private const string PRD_Order = "PRD_Order";
        internal const string PRD_PackagingType = "PRD_PackagingType";
        internal const string PRD_Sellout = "PRD_Sellout";
        internal const string PRD_VariantGroupName = "PRD_VariantGroupName";

        private const string PRD_ProductPriceId = "PRD_ProductPriceId";
        private const string PRD_ValidFrom = "PRD_ValidFrom";
        private const string PRD_ValidTo = "PRD_ValidTo";
        private const string PRD_Comment = "PRD_Comment";
        private const string PRD_OldNettoPrice = "PRD_OldNettoPrice";
        private const string PRD_NettoPrice = "PRD_NettoPrice";
        private const string PRD_BruttoPrice = "PRD_BruttoPrice";
        private const string PRD_TaxAmount = "PRD_TaxAmount";
        private const string PRD_RelativeProductPriceId = "PRD_RelativeProductPriceId";
        private const string PRD_FixedNettoDiscount = "PRD_FixedNettoDiscount";
        private const string PRD_PercentageDiscount = "PRD_PercentageDiscount";
        private const string PRD_PriceType = "PRD_PriceType";

        private const string PPU_ProductPurchaseId = "PPU_ProductPurchaseId";
        private const string PPU_Date = "PPU_Date";
        private const string PPU_SinglePriceNetto = "PPU_SinglePriceNetto";
        private const string PPU_SingleVatAmount = "PPU_SingleVatAmount";
        private const string PPU_SinglePriceBrutto = "PPU_SinglePriceBrutto";
        private const string PPU_Amount = "PPU_Amount";
        private const string PPU_TotalNetto = "PPU_TotalNetto";
        private const string PPU_TotalVatAmount = "PPU_TotalVatAmount";
        private const string PPU_TotalBrutto = "PPU_TotalBrutto";
        private const string PPU_Name = "PPU_Name";
        private const string PPU_Code = "PPU_Code";
        private const string PPU_LocalName = "PPU_LocalName";

        private const string PRM_Order = "PRM_Order";
        private const string PAT_Boolean = "PAT_Boolean";
        private const string PAT_Number = "PAT_Number";
        private const string PAT_Text = "PAT_Text";
        private const string LNG_LanguageId = "LNG_LanguageId";
        private const string SMI_ValueItemId = "SMI_ValueItemId";

        /// <summary>
        /// Purchase header columns. The billing and shipping address sets mirror the ADR_ address
        /// fields, and PUR_IsShippingAddress sits between the two sets.
        /// </summary>
        internal const string PUR_PurchaseId = "PUR_PurchaseId";
        internal const string PUR_Date = "PUR_Date";
        internal const string PUR_IsPurchaseFromVendor = "PUR_IsPurchaseFromVendor";
        internal const string PUR_Billing_Name = "PUR_Billing_Name";
        internal const string PUR_Billing_StreetName = "PUR_Billing_StreetName";
        internal const string PUR_Billing_StreetNumber = "PUR_Billing_StreetNumber";
        internal const string PUR_Billing_SuiteNumber = "PUR_Billing_SuiteNumber";
        internal const string PUR_Billing_City = "PUR_Billing_City";
        internal const string PUR_Billing_PostCode = "PUR_Billing_PostCode";
        internal const string PUR_Billing_Country = "PUR_Billing_Country";
        internal const string PUR_Billing_TaxId = "PUR_Billing_TaxId";
        internal const string PUR_IsShippingAddress = "PUR_IsShippingAddress";
        internal const string PUR_Shipping_Name = "PUR_Shipping_Name";
        internal const string PUR_Shipping_StreetName = "PUR_Shipping_StreetName";
        internal const string PUR_Shipping_StreetNumber = "PUR_Shipping_StreetNumber";
        internal const string PUR_Shipping_SuiteNumber = "PUR_Shipping_SuiteNumber";
        internal const string PUR_Shipping_City = "PUR_Shipping_City";
        internal const string PUR_Shipping_PostCode = "PUR_Shipping_PostCode";
        internal const string PUR_Shipping_Country = "PUR_Shipping_Country";
        internal const string PUR_ClientNotes = "PUR_ClientNotes";
        internal const string PUR_PhoneNumber = "PUR_PhoneNumber";

        internal const string PST_StatusId = "PST_StatusId";
        private const string PST_Name = "PST_Name";
        private const string PST_AdminEmailId = "PST_AdminEmailId";
        private const string PST_AdminMsgId = "PST_AdminMsgId";
        private const string PST_ClientEmailId = "PST_ClientEmailId";
        private const string PST_ClientMsgId = "PST_ClientMsgId";
        private const string PST_NotifyAdmin = "PST_NotifyAdmin";
        private const string PST_NotifyClient = "PST_NotifyClient";

        internal const string VAT_VatId = "VAT_VatId";
        private const string VAT_Name = "VAT_Name";
        private const string VAT_Symbol = "VAT_Symbol";
        private const string VAT_Rate = "VAT_Rate";
        private const string VAT_IsVisible = "VAT_IsVisible";

        private const string PAY_PaymentId = "PAY_PaymentId";
        private const string PAY_Date = "PAY_Date";
        private const string PAY_Billing_Name = "PAY_Billing_Name";
        private const string PAY_Billing_StreetName = "PAY_Billing_StreetName";
        private const string PAY_Billing_StreetNumber = "PAY_Billing_StreetNumber";
        private const string PAY_Billing_SuiteNumber = "PAY_Billing_SuiteNumber";
        private const string PAY_Billing_City = "PAY_Billing_City";
        private const string PAY_Billing_PostCode = "PAY_Billing_PostCode";
        private const string PAY_Billing_Country = "PAY_Billing_Country";
        private const string PAY_IsClosed = "PAY_IsClosed";
        private const string PAY_DateClosed = "PAY_DateClosed";
        private const string PAY_StatusId = "PAY_StatusId";
        private const string PAY_ProviderServiceId = "PAY_ProviderServiceId";
        private const string PAY_PaymentStatusId = "PAY_PaymentStatusId";
        private const string PAY_ClientIp = "PAY_ClientIp";
        private const string PAY_ServerName = "PAY_ServerName";

        private const string SHI_ShipmentId = "SHI_ShipmentId";
        private const string SHI_Date = "SHI_Date";
        private const string SHI_Shipping_Name = "SHI_Shipping_Name";
        private const string SHI_Shipping_StreetName = "SHI_Shipping_StreetName";
        private const string SHI_Shipping_StreetNumber = "SHI_Shipping_StreetNumber";
        private const string SHI_Shipping_SuiteNumber = "SHI_Shipping_SuiteNumber";
        private const string SHI_Shipping_City = "SHI_Shipping_City";
        private const string SHI_Shipping_PostCode = "SHI_Shipping_PostCode";
        private const string SHI_Shipping_Country = "SHI_Shipping_Country";
        private const string SHI_ShippingProvider = "SHI_ShippingProvider";
        private const string SHI_IsClosed = "SHI_IsClosed";
        private const string SHI_DateClosed = "SHI_DateClosed";
        private const string SHI_StatusId = "SHI_StatusId";
        private const string SHI_TrackingNumber = "SHI_TrackingNumber";
        private const string SHI_TotalWeight = "SHI_TotalWeight";
        private const string SHI_TotalNetto = "SHI_TotalNetto";
        private const string SHI_TotalVatAmount = "SHI_TotalVatAmount";
        private const string SHI_TotalBrutto = "SHI_TotalBrutto";
        private const string SHI_ProviderServiceId = "SHI_ProviderServiceId";
        private const string SHI_ShipmentHistoryId = "SHI_ShipmentHistoryId";
        private const string SHI_ServerName = "SHI_ServerName";
        private const string SHI_Notes = "SHI_Notes";
        private const string SHI_DisplayToCustomer = "SHI_DisplayToCustomer";
        private const string SHI_ShippingLabel = "SHI_ShippingLabel";

        private const string SHP_Index = "SHP_Index";
        private const string SHP_Weight = "SHP_Weight";
        private const string SHP_Length = "SHP_Length";
        private const string SHP_Width = "SHP_Width";
        private const string SHP_Height = "SHP_Height";
        private const string SHP_Amount = "SHP_Amount";

        private const string PUH_PurchaseHistoryId = "PUH_PurchaseHistoryId";
        private const string PUH_Date = "PUH_Date";
        private const string PUH_ClientIp = "PUH_ClientIp";
        private const string PUH_ServerName = "PUH_ServerName";
        private const string PUH_StatusId = "PUH_StatusId";
        private const string PUH_Notes = "PUH_Notes";
        private const string PUH_DisplayToCustomer = "PUH_DisplayToCustomer";

        private const string PRO_ProviderId = "PRO_ProviderId";
        private const string PRO_Name = "PRO_Name";
        private const string PRO_Type = "PRO_Type";
        private const string PRO_ProviderType = "PRO_ProviderType";
        private const string PRO_IsDeleted = "PRO_IsDeleted";
        private const string PRO_ExtensionType = "PRO_ExtensionType";
        private const string PRO_ExtensionAssembly = "PRO_ExtensionAssembly";

        private const string PRS_ProviderServiceId = "PRS_ProviderServiceId";
        private const string PRS_ExternalName = "PRS_ExternalName";
        private const string PRS_Name = "PRS_Name";
        private const string PRS_Options = "PRS_Options";
        #endregion

        #region Stored Procedures
        /// <summary>
        /// Fully qualified stored procedure names in the com schema, passed as the procedure name
        /// to the base class's ExecuteStoredProcedure. Several of these strings end in a space, so
        /// any comparison against them must use the exact text.
        /// </summary>
        private const string spPricesGroups_Save = "com.PricesGroups_Save";
        private const string spPricesGroups_Delete = "com.PricesGroups_Delete";

        private const string spManufacturers_Save = "com.Manufacturers_Save ";
        private const string spManufacturers_Delete = "com.Manufacturers_Delete";

        private const string spCurrencies_Save = "com.Currencies_Save ";
        private const string spCurrencies_Delete = "com.Currencies_Delete";

        private const string spPurchaseStatuses_Save = "com.PurchaseStatuses_Save ";
        private const string spPurchaseStatuses_Delete = "com.PurchaseStatuses_Delete";

        private const string spProviders_Save = "com.Providers_Save ";
        private const string spProviders_Delete = "com.Providers_Delete";

        private const string spProviders_Services_Save = "com.Providers_Services_Save";
        private const string spProviders_Services_Delete = "com.Providers_Services_Delete";

        private const string spVatRates_Save = "com.VatRates_Save ";
        private const string spVatRates_Delete = "com.VatRates_Delete";

        private const string spClient_Save = "com.Client_Save";

        private const string spProduct_Save = "com.Product_Save";
        private const string spProduct_Delete = "com.Product_Delete";
        private const string spProduct_Move = "com.Product_Move";
        private const string spProduct_Restore = "com.Product_Restore";

        private const string spCategorySettings_Save = "com.CategorySettings_Save";
        private const string spPurchase_Save = "com.Purchase_Save";
        private const string spShipment_Save = "com.Shipment_Save";
        private const string spPayment_Save = "com.Payment_Save";
        #endregion

        /// <summary>
        /// A table name and a column name kept beside the procedure names; they are plain string
        /// constants like the column names above.
        /// </summary>
        private const string PricesGroups_UsersRoles = "PricesGroups_UsersRoles";
        private const string URO_UserRoleId = "URO_UserRoleId";
        /// <summary>
        /// The return code a stored procedure must give for a delete to count as done.
        /// CurrencyItems_Delete compares the helper's Value against it, so any other code, 0
        /// included, makes it return false.
        /// </summary>
        private const int Result_Ok = 1;
        /// <summary>
        /// Runs a stored procedure and returns two numbers: Key is whatever the base overload
        /// returns from the ExecuteNonQuery delegate, and Value is the procedure's RETURN code.
        /// Callers choose which one to use. Only the currency delete method in this class reads
        /// Value, and the currency save ignores both.
        /// </summary>
        private KeyValuePair<int, int> ExecuteStoredProcedure(string procedureName, SqlTransactionContainer transaction, params SqlParameter[] parameters)
        {
            // A parameter with Direction ReturnValue receives the integer that the procedure hands
            // back with RETURN. It needs no name, because ADO.NET binds the return value by
            // direction and not by name.
            var outputParameter = new SqlParameter { Direction = ParameterDirection.ReturnValue };
            // Union returns a new array with the return-value parameter added after the caller's
            // parameters. This leaves the caller's array untouched and puts the extra parameter on
            // every call without each method having to add it.
            parameters = parameters.Union(new[] { outputParameter }).ToArray();
            // Calls the base overload that takes a command delegate, so the procedure runs as a
            // non-query. The int it returns becomes the Key of the result pair.
            var result = ExecuteStoredProcedure(procedureName, transaction, cmd => cmd.ExecuteNonQuery(), parameters);
            // outputParameter.Value is only filled after the command has run, so it must be read
            // after the call above. Convert.ToInt32 turns the boxed value into the int that
            // callers compare against Result_Ok.
            return new KeyValuePair<int, int>(result, ToInt32(outputParameter.Value));
        }

        #region Currencies

        /// <summary>
        /// Reads every row of com.Currencies with no filter or ORDER BY, so the list follows the
        /// order in which the server returns the rows. An empty table gives an empty list. Each row
        /// is built by GetCurrencyFromDataRow, which reads only four of the currency columns.
        /// </summary>
        internal List<CurrencyItem> CurrencyItems_Get() =>
            GetDataTable($"SELECT * FROM com.Currencies").AsEnumerable().Select(dr => GetCurrencyFromDataRow(dr)).ToList();

        /// <summary>
        /// Sends a currency's symbol, enabled flag, primary flag and rate to com.Currencies_Save.
        /// Symbol is the only key-like value passed, and the return code and row count are thrown
        /// away, so the caller learns nothing about the outcome unless the call throws.
        /// </summary>
        internal void CurrencyItems_Save(string symbol, bool isEnabled, bool isPrimary, decimal rate, SqlTransactionContainer transaction = null) =>
            ExecuteStoredProcedure(spCurrencies_Save, transaction, new SqlParameter($"@{CUR_Symbol}", symbol), new SqlParameter($"@{CUR_IsEnabled}", isEnabled), new SqlParameter($"@{CUR_IsPrimary}", isPrimary), new SqlParameter($"@{CUR_Rate}", rate));

        /// <summary>
        /// Deletes a currency by symbol. It returns true only when the procedure returns exactly
        /// Result_Ok (1); the count of affected rows in Key is not checked.
        /// </summary>
        internal bool CurrencyItems_Delete(string symbol, SqlTransactionContainer transaction = null) =>
            ExecuteStoredProcedure(spCurrencies_Delete, transaction, new SqlParameter($"@{CUR_Symbol}", symbol)).Value == Result_Ok;

        /// <summary>
        /// Maps one com.Currencies row by column name, in the order symbol, enabled, primary, rate
        /// that the CurrencyItem constructor takes. A NULL symbol becomes an empty string through
        /// DBNull.ToString(). A NULL in the flag or rate columns makes Convert throw
        /// InvalidCastException, which stops CurrencyItems_Get.
        /// </summary>
        private CurrencyItem GetCurrencyFromDataRow(DataRow dr) => new CurrencyItem(dr[CUR_Symbol].ToString(), ToBoolean(dr[CUR_IsEnabled]), ToBoolean(dr[CUR_IsPrimary]), ToDecimal(dr[CUR_Rate]));
        #endregion
    }
}
