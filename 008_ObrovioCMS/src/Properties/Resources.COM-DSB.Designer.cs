namespace Obrovio.CMS.Properties
{
    public partial class Resources {

        public static string COM_Purchases_MaxTotalBrutto {
            get {
                return ResourceManager.GetString("COM_Purchases_MaxTotalBrutto", resourceCulture);
            }
        }

        public static string COM_Purchases_MinDate {
            get {
                return ResourceManager.GetString("COM_Purchases_MinDate", resourceCulture);
            }
        }

        public static string COM_Purchases_MinProductsCount {
            get {
                return ResourceManager.GetString("COM_Purchases_MinProductsCount", resourceCulture);
            }
        }

        public static string COM_Purchases_MinTotalBrutto {
            get {
                return ResourceManager.GetString("COM_Purchases_MinTotalBrutto", resourceCulture);
            }
        }

        public static string COM_Purchases_Name {
            get {
                return ResourceManager.GetString("COM_Purchases_Name", resourceCulture);
            }
        }

        public static string COM_Purchases_Notes {
            get {
                return ResourceManager.GetString("COM_Purchases_Notes", resourceCulture);
            }
        }

        public static string COM_Purchases_OrderShipping {
            get {
                return ResourceManager.GetString("COM_Purchases_OrderShipping", resourceCulture);
            }
        }

        public static string COM_Purchases_OrderSubtotal {
            get {
                return ResourceManager.GetString("COM_Purchases_OrderSubtotal", resourceCulture);
            }
        }

        public static string COM_Purchases_OrderTax {
            get {
                return ResourceManager.GetString("COM_Purchases_OrderTax", resourceCulture);
            }
        }

        public static string COM_Purchases_OrderTotal {
            get {
                return ResourceManager.GetString("COM_Purchases_OrderTotal", resourceCulture);
            }
        }

        public static string COM_Purchases_Overview {
            get {
                return ResourceManager.GetString("COM_Purchases_Overview", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_Billing_Address {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_Billing_Address", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_Billing_City {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_Billing_City", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_Billing_Country {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_Billing_Country", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_Billing_Name {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_Billing_Name", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_Billing_PostCode {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_Billing_PostCode", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_ClientIp {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_ClientIp", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_Date {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_Date", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_DateClosed {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_DateClosed", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_IsClosed {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_IsClosed", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_PaymentId {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_PaymentId", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_PaymentStatusId {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_PaymentStatusId", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_ServerName {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_ServerName", resourceCulture);
            }
        }

        public static string COM_Purchases_PAY_StatusId {
            get {
                return ResourceManager.GetString("COM_Purchases_PAY_StatusId", resourceCulture);
            }
        }

        public static string COM_Purchases_PaymentHistory {
            get {
                return ResourceManager.GetString("COM_Purchases_PaymentHistory", resourceCulture);
            }
        }

        public static string COM_Purchases_Payments {
            get {
                return ResourceManager.GetString("COM_Purchases_Payments", resourceCulture);
            }
        }

        public static string COM_Purchases_PhoneNumber {
            get {
                return ResourceManager.GetString("COM_Purchases_PhoneNumber", resourceCulture);
            }
        }

        public static string COM_Purchases_PostCode {
            get {
                return ResourceManager.GetString("COM_Purchases_PostCode", resourceCulture);
            }
        }

        public static string COM_Purchases_PPR_PaymentProviderId {
            get {
                return ResourceManager.GetString("COM_Purchases_PPR_PaymentProviderId", resourceCulture);
            }
        }

        public static string COM_Purchases_PPU_Amount {
            get {
                return ResourceManager.GetString("COM_Purchases_PPU_Amount", resourceCulture);
            }
        }

        public static string COM_Purchases_PPU_Date {
            get {
                return ResourceManager.GetString("COM_Purchases_PPU_Date", resourceCulture);
            }
        }

        public static string COM_Purchases_PPU_ProductPurchaseId {
            get {
                return ResourceManager.GetString("COM_Purchases_PPU_ProductPurchaseId", resourceCulture);
            }
        }

        public static string COM_Purchases_PPU_SinglePriceBrutto {
            get {
                return ResourceManager.GetString("COM_Purchases_PPU_SinglePriceBrutto", resourceCulture);
            }
        }

        public static string COM_Purchases_PPU_SinglePriceNetto {
            get {
                return ResourceManager.GetString("COM_Purchases_PPU_SinglePriceNetto", resourceCulture);
            }
        }

        public static string COM_Purchases_PPU_SingleVatAmount {
            get {
                return ResourceManager.GetString("COM_Purchases_PPU_SingleVatAmount", resourceCulture);
            }
        }

        public static string COM_Purchases_PPU_TotalBrutto {
            get {
                return ResourceManager.GetString("COM_Purchases_PPU_TotalBrutto", resourceCulture);
            }
        }

        public static string COM_Purchases_PPU_TotalNetto {
            get {
                return ResourceManager.GetString("COM_Purchases_PPU_TotalNetto", resourceCulture);
            }
        }

        public static string COM_Purchases_PPU_TotalVatAmount {
            get {
                return ResourceManager.GetString("COM_Purchases_PPU_TotalVatAmount", resourceCulture);
            }
        }

        public static string COM_Purchases_PRD_ProductId {
            get {
                return ResourceManager.GetString("COM_Purchases_PRD_ProductId", resourceCulture);
            }
        }

        public static string COM_Purchases_ProductCode {
            get {
                return ResourceManager.GetString("COM_Purchases_ProductCode", resourceCulture);
            }
        }

        public static string COM_Purchases_ProductName {
            get {
                return ResourceManager.GetString("COM_Purchases_ProductName", resourceCulture);
            }
        }

        public static string COM_Purchases_ProductsCount {
            get {
                return ResourceManager.GetString("COM_Purchases_ProductsCount", resourceCulture);
            }
        }

        public static string COM_Purchases_ProductsToShip {
            get {
                return ResourceManager.GetString("COM_Purchases_ProductsToShip", resourceCulture);
            }
        }

        public static string COM_Purchases_ProviderColon {
            get {
                return ResourceManager.GetString("COM_Purchases_ProviderColon", resourceCulture);
            }
        }

        public static string COM_Purchases_PUH_ClientIp {
            get {
                return ResourceManager.GetString("COM_Purchases_PUH_ClientIp", resourceCulture);
            }
        }

        public static string COM_Purchases_PUH_Date {
            get {
                return ResourceManager.GetString("COM_Purchases_PUH_Date", resourceCulture);
            }
        }

        public static string COM_Purchases_PUH_DisplayToCustomer {
            get {
                return ResourceManager.GetString("COM_Purchases_PUH_DisplayToCustomer", resourceCulture);
            }
        }

        public static string COM_Purchases_PUH_Notes {
            get {
                return ResourceManager.GetString("COM_Purchases_PUH_Notes", resourceCulture);
            }
        }

        public static string COM_Purchases_PUH_PurchaseHistoryId {
            get {
                return ResourceManager.GetString("COM_Purchases_PUH_PurchaseHistoryId", resourceCulture);
            }
        }

        public static string COM_Purchases_PUH_ServerName {
            get {
                return ResourceManager.GetString("COM_Purchases_PUH_ServerName", resourceCulture);
            }
        }

        public static string COM_Purchases_PUH_StatusId {
            get {
                return ResourceManager.GetString("COM_Purchases_PUH_StatusId", resourceCulture);
            }
        }

        public static string COM_Purchases_PurchaseId {
            get {
                return ResourceManager.GetString("COM_Purchases_PurchaseId", resourceCulture);
            }
        }

        public static string COM_Purchases_PurchasePayments {
            get {
                return ResourceManager.GetString("COM_Purchases_PurchasePayments", resourceCulture);
            }
        }

        public static string COM_Purchases_PurchaseShipments {
            get {
                return ResourceManager.GetString("COM_Purchases_PurchaseShipments", resourceCulture);
            }
        }

        public static string COM_Purchases_PurchaseStatus {
            get {
                return ResourceManager.GetString("COM_Purchases_PurchaseStatus", resourceCulture);
            }
        }

        public static string COM_Purchases_QuantityOrdered {
            get {
                return ResourceManager.GetString("COM_Purchases_QuantityOrdered", resourceCulture);
            }
        }

        public static string COM_Purchases_QuantityShipped {
            get {
                return ResourceManager.GetString("COM_Purchases_QuantityShipped", resourceCulture);
            }
        }

        public static string COM_Purchases_QuantityToShip {
            get {
                return ResourceManager.GetString("COM_Purchases_QuantityToShip", resourceCulture);
            }
        }

        public static string COM_Purchases_ServiceColon {
            get {
                return ResourceManager.GetString("COM_Purchases_ServiceColon", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_Date {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_Date", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_DateClosed {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_DateClosed", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_DisplayToCustomer {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_DisplayToCustomer", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_IsClosed {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_IsClosed", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_Notes {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_Notes", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_ServerName {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_ServerName", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_ShipmentHistoryId {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_ShipmentHistoryId", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_ShipmentId {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_ShipmentId", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_Shipping_Address {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_Shipping_Address", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_Shipping_City {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_Shipping_City", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_Shipping_Country {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_Shipping_Country", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_Shipping_Name {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_Shipping_Name", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_Shipping_PostCode {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_Shipping_PostCode", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_ShippingProvider {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_ShippingProvider", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_StatusId {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_StatusId", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_TotalBrutto {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_TotalBrutto", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_TotalNetto {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_TotalNetto", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_TotalVatAmount {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_TotalVatAmount", resourceCulture);
            }
        }

        public static string COM_Purchases_SHI_TotalWeight {
            get {
                return ResourceManager.GetString("COM_Purchases_SHI_TotalWeight", resourceCulture);
            }
        }

        public static string COM_Purchases_ShipmentHistory {
            get {
                return ResourceManager.GetString("COM_Purchases_ShipmentHistory", resourceCulture);
            }
        }

        public static string COM_Purchases_ShipmentIdColon {
            get {
                return ResourceManager.GetString("COM_Purchases_ShipmentIdColon", resourceCulture);
            }
        }

        public static string COM_Purchases_Shipments {
            get {
                return ResourceManager.GetString("COM_Purchases_Shipments", resourceCulture);
            }
        }

        public static string COM_Purchases_ShippedProducts {
            get {
                return ResourceManager.GetString("COM_Purchases_ShippedProducts", resourceCulture);
            }
        }

        public static string COM_Purchases_ShippingAddress {
            get {
                return ResourceManager.GetString("COM_Purchases_ShippingAddress", resourceCulture);
            }
        }

        public static string COM_Purchases_ShippingCity {
            get {
                return ResourceManager.GetString("COM_Purchases_ShippingCity", resourceCulture);
            }
        }

        public static string COM_Purchases_ShippingCityColon {
            get {
                return ResourceManager.GetString("COM_Purchases_ShippingCityColon", resourceCulture);
            }
        }

        public static string COM_Purchases_ShippingCountry {
            get {
                return ResourceManager.GetString("COM_Purchases_ShippingCountry", resourceCulture);
            }
        }

        public static string COM_Purchases_ShippingName {
            get {
                return ResourceManager.GetString("COM_Purchases_ShippingName", resourceCulture);
            }
        }

        public static string COM_Purchases_ShippingPostCode {
            get {
                return ResourceManager.GetString("COM_Purchases_ShippingPostCode", resourceCulture);
            }
        }

        public static string COM_Purchases_ShippingStreetName {
            get {
                return ResourceManager.GetString("COM_Purchases_ShippingStreetName", resourceCulture);
            }
        }

        public static string COM_Purchases_ShippingStreetNumber {
            get {
                return ResourceManager.GetString("COM_Purchases_ShippingStreetNumber", resourceCulture);
            }
        }

        public static string COM_Purchases_ShippingSuiteNumber {
            get {
                return ResourceManager.GetString("COM_Purchases_ShippingSuiteNumber", resourceCulture);
            }
        }

        public static string COM_Purchases_SHP_Amount {
            get {
                return ResourceManager.GetString("COM_Purchases_SHP_Amount", resourceCulture);
            }
        }

        public static string COM_Purchases_SHP_Height {
            get {
                return ResourceManager.GetString("COM_Purchases_SHP_Height", resourceCulture);
            }
        }

        public static string COM_Purchases_SHP_Index {
            get {
                return ResourceManager.GetString("COM_Purchases_SHP_Index", resourceCulture);
            }
        }

        public static string COM_Purchases_SHP_Length {
            get {
                return ResourceManager.GetString("COM_Purchases_SHP_Length", resourceCulture);
            }
        }

        public static string COM_Purchases_SHP_Weight {
            get {
                return ResourceManager.GetString("COM_Purchases_SHP_Weight", resourceCulture);
            }
        }

        public static string COM_Purchases_SHP_Width {
            get {
                return ResourceManager.GetString("COM_Purchases_SHP_Width", resourceCulture);
            }
        }

        public static string COM_Purchases_StatusColon {
            get {
                return ResourceManager.GetString("COM_Purchases_StatusColon", resourceCulture);
            }
        }

        public static string COM_Purchases_StatusId {
            get {
                return ResourceManager.GetString("COM_Purchases_StatusId", resourceCulture);
            }
        }

        public static string COM_Purchases_StatusIdColon {
            get {
                return ResourceManager.GetString("COM_Purchases_StatusIdColon", resourceCulture);
            }
        }

        public static string COM_Purchases_StreetName {
            get {
                return ResourceManager.GetString("COM_Purchases_StreetName", resourceCulture);
            }
        }

        public static string COM_Purchases_StreetNumber {
            get {
                return ResourceManager.GetString("COM_Purchases_StreetNumber", resourceCulture);
            }
        }

        public static string COM_Purchases_SuiteNumber {
            get {
                return ResourceManager.GetString("COM_Purchases_SuiteNumber", resourceCulture);
            }
        }

        public static string COM_Purchases_TotalBrutto {
            get {
                return ResourceManager.GetString("COM_Purchases_TotalBrutto", resourceCulture);
            }
        }

        public static string COM_Purchases_TotalBruttoColon {
            get {
                return ResourceManager.GetString("COM_Purchases_TotalBruttoColon", resourceCulture);
            }
        }

        public static string COM_Purchases_TotalNetto {
            get {
                return ResourceManager.GetString("COM_Purchases_TotalNetto", resourceCulture);
            }
        }

        public static string COM_Purchases_TotalNettoColon {
            get {
                return ResourceManager.GetString("COM_Purchases_TotalNettoColon", resourceCulture);
            }
        }

        public static string COM_Purchases_TotalVatAmountColon {
            get {
                return ResourceManager.GetString("COM_Purchases_TotalVatAmountColon", resourceCulture);
            }
        }

        public static string COM_Purchases_TotalWeight {
            get {
                return ResourceManager.GetString("COM_Purchases_TotalWeight", resourceCulture);
            }
        }

        public static string COM_Purchases_TotalWeightColon {
            get {
                return ResourceManager.GetString("COM_Purchases_TotalWeightColon", resourceCulture);
            }
        }

        public static string COM_Purchases_TrackingNumber {
            get {
                return ResourceManager.GetString("COM_Purchases_TrackingNumber", resourceCulture);
            }
        }

        public static string COM_Purchases_UserId {
            get {
                return ResourceManager.GetString("COM_Purchases_UserId", resourceCulture);
            }
        }

        public static string COM_Purchases_UserLogin {
            get {
                return ResourceManager.GetString("COM_Purchases_UserLogin", resourceCulture);
            }
        }

        public static string COM_Purchases_VAT_VatId {
            get {
                return ResourceManager.GetString("COM_Purchases_VAT_VatId", resourceCulture);
            }
        }

        public static string COM_PurchaseStatuses {
            get {
                return ResourceManager.GetString("COM_PurchaseStatuses", resourceCulture);
            }
        }

        public static string COM_PurchaseStatusType_Canceled {
            get {
                return ResourceManager.GetString("COM_PurchaseStatusType_Canceled", resourceCulture);
            }
        }

        public static string COM_PurchaseStatusType_Complete {
            get {
                return ResourceManager.GetString("COM_PurchaseStatusType_Complete", resourceCulture);
            }
        }

        public static string COM_PurchaseStatusType_Pending {
            get {
                return ResourceManager.GetString("COM_PurchaseStatusType_Pending", resourceCulture);
            }
        }

        public static string COM_PurchaseStatusType_PendingForDeliveryFromVendor {
            get {
                return ResourceManager.GetString("COM_PurchaseStatusType_PendingForDeliveryFromVendor", resourceCulture);
            }
        }

        public static string COM_PurchaseStatusType_PendingForPayment {
            get {
                return ResourceManager.GetString("COM_PurchaseStatusType_PendingForPayment", resourceCulture);
            }
        }

        public static string COM_PurchaseStatusType_Processing {
            get {
                return ResourceManager.GetString("COM_PurchaseStatusType_Processing", resourceCulture);
            }
        }

        public static string COM_SettingsPage {
            get {
                return ResourceManager.GetString("COM_SettingsPage", resourceCulture);
            }
        }

        public static string COM_ShipmentStatusType_Collecting {
            get {
                return ResourceManager.GetString("COM_ShipmentStatusType_Collecting", resourceCulture);
            }
        }

        public static string COM_ShipmentStatusType_Delivered {
            get {
                return ResourceManager.GetString("COM_ShipmentStatusType_Delivered", resourceCulture);
            }
        }

        public static string COM_ShipmentStatusType_NotStarted {
            get {
                return ResourceManager.GetString("COM_ShipmentStatusType_NotStarted", resourceCulture);
            }
        }

        public static string COM_ShipmentStatusType_Shipped {
            get {
                return ResourceManager.GetString("COM_ShipmentStatusType_Shipped", resourceCulture);
            }
        }

        public static string COM_ShippingProviders {
            get {
                return ResourceManager.GetString("COM_ShippingProviders", resourceCulture);
            }
        }

        public static string COM_StockAvailabilityMode_DisableBuy {
            get {
                return ResourceManager.GetString("COM_StockAvailabilityMode_DisableBuy", resourceCulture);
            }
        }

        public static string COM_StockAvailabilityMode_NoAction {
            get {
                return ResourceManager.GetString("COM_StockAvailabilityMode_NoAction", resourceCulture);
            }
        }

        public static string COM_StockQuantityDisplayMode_AlwaysAvailable {
            get {
                return ResourceManager.GetString("COM_StockQuantityDisplayMode_AlwaysAvailable", resourceCulture);
            }
        }

        public static string COM_StockQuantityDisplayMode_AvailableOrLowOrOut {
            get {
                return ResourceManager.GetString("COM_StockQuantityDisplayMode_AvailableOrLowOrOut", resourceCulture);
            }
        }

        public static string COM_StockQuantityDisplayMode_AvailableOrOut {
            get {
                return ResourceManager.GetString("COM_StockQuantityDisplayMode_AvailableOrOut", resourceCulture);
            }
        }

        public static string COM_StockQuantityDisplayMode_DisplayExactQuantity {
            get {
                return ResourceManager.GetString("COM_StockQuantityDisplayMode_DisplayExactQuantity", resourceCulture);
            }
        }

        public static string COM_StockQuantityDisplayMode_DontDisplayAnyQuantityInfo {
            get {
                return ResourceManager.GetString("COM_StockQuantityDisplayMode_DontDisplayAnyQuantityInfo", resourceCulture);
            }
        }

        public static string COM_StockQuantityDisplayMode_HighOrLowOrOut {
            get {
                return ResourceManager.GetString("COM_StockQuantityDisplayMode_HighOrLowOrOut", resourceCulture);
            }
        }

        public static string COM_Vat_DeleteFailed {
            get {
                return ResourceManager.GetString("COM_Vat_DeleteFailed", resourceCulture);
            }
        }

        public static string COM_Vat_DeleteOk {
            get {
                return ResourceManager.GetString("COM_Vat_DeleteOk", resourceCulture);
            }
        }

        public static string COM_Vat_Name {
            get {
                return ResourceManager.GetString("COM_Vat_Name", resourceCulture);
            }
        }

        public static string COM_Vat_Rate {
            get {
                return ResourceManager.GetString("COM_Vat_Rate", resourceCulture);
            }
        }

        public static string COM_Vat_SaveFailed {
            get {
                return ResourceManager.GetString("COM_Vat_SaveFailed", resourceCulture);
            }
        }

        public static string COM_Vat_SaveOk {
            get {
                return ResourceManager.GetString("COM_Vat_SaveOk", resourceCulture);
            }
        }

        public static string COM_Vat_Symbol {
            get {
                return ResourceManager.GetString("COM_Vat_Symbol", resourceCulture);
            }
        }

        public static string COM_Vat_Title {
            get {
                return ResourceManager.GetString("COM_Vat_Title", resourceCulture);
            }
        }

        public static string COM_Vat_Visible {
            get {
                return ResourceManager.GetString("COM_Vat_Visible", resourceCulture);
            }
        }

        public static string CSS_Add {
            get {
                return ResourceManager.GetString("CSS_Add", resourceCulture);
            }
        }

        public static string CSS_Date {
            get {
                return ResourceManager.GetString("CSS_Date", resourceCulture);
            }
        }

        public static string CSS_ErrorExists {
            get {
                return ResourceManager.GetString("CSS_ErrorExists", resourceCulture);
            }
        }

        public static string CSS_HistoryWindow_Title {
            get {
                return ResourceManager.GetString("CSS_HistoryWindow_Title", resourceCulture);
            }
        }

        public static string CSS_Name {
            get {
                return ResourceManager.GetString("CSS_Name", resourceCulture);
            }
        }

        public static string CSS_Remove {
            get {
                return ResourceManager.GetString("CSS_Remove", resourceCulture);
            }
        }

        public static string CSS_Remove_Confirm {
            get {
                return ResourceManager.GetString("CSS_Remove_Confirm", resourceCulture);
            }
        }

        public static string CSS_ShowHistory {
            get {
                return ResourceManager.GetString("CSS_ShowHistory", resourceCulture);
            }
        }

        public static string CSS_User {
            get {
                return ResourceManager.GetString("CSS_User", resourceCulture);
            }
        }

        public static string CSS_Version {
            get {
                return ResourceManager.GetString("CSS_Version", resourceCulture);
            }
        }

        public static string CUE_FullScreen {
            get {
                return ResourceManager.GetString("CUE_FullScreen", resourceCulture);
            }
        }

        public static string DSB_Announcements {
            get {
                return ResourceManager.GetString("DSB_Announcements", resourceCulture);
            }
        }

        public static string DSB_Announcements_TopN {
            get {
                return ResourceManager.GetString("DSB_Announcements_TopN", resourceCulture);
            }
        }

        public static string DSB_CmsMail {
            get {
                return ResourceManager.GetString("DSB_CmsMail", resourceCulture);
            }
        }

        public static string DSB_CmsMail_GoToCmsMail {
            get {
                return ResourceManager.GetString("DSB_CmsMail_GoToCmsMail", resourceCulture);
            }
        }

        public static string DSB_CmsMail_NewMessagePopupTitle {
            get {
                return ResourceManager.GetString("DSB_CmsMail_NewMessagePopupTitle", resourceCulture);
            }
        }

        public static string DSB_CmsMail_PreviewMessagePopupTitle {
            get {
                return ResourceManager.GetString("DSB_CmsMail_PreviewMessagePopupTitle", resourceCulture);
            }
        }

        public static string DSB_CopyInfo {
            get {
                return ResourceManager.GetString("DSB_CopyInfo", resourceCulture);
            }
        }

        public static string DSB_CopyInfo_Cms {
            get {
                return ResourceManager.GetString("DSB_CopyInfo_Cms", resourceCulture);
            }
        }

        public static string DSB_CopyInfo_Notice {
            get {
                return ResourceManager.GetString("DSB_CopyInfo_Notice", resourceCulture);
            }
        }

        public static string DSB_CopyInfo_Support {
            get {
                return ResourceManager.GetString("DSB_CopyInfo_Support", resourceCulture);
            }
        }

        public static string DSB_CopyInfo_SupportCaption {
            get {
                return ResourceManager.GetString("DSB_CopyInfo_SupportCaption", resourceCulture);
            }
        }

        public static string DSB_MyProvision {
            get {
                return ResourceManager.GetString("DSB_MyProvision", resourceCulture);
            }
        }

        public static string DSB_MyWorkflows {
            get {
                return ResourceManager.GetString("DSB_MyWorkflows", resourceCulture);
            }
        }

        public static string DSB_Shortcuts {
            get {
                return ResourceManager.GetString("DSB_Shortcuts", resourceCulture);
            }
        }

        public static string DSB_SiteInfo_Email {
            get {
                return ResourceManager.GetString("DSB_SiteInfo_Email", resourceCulture);
            }
        }

        public static string DSB_SiteInfo_MailFrom {
            get {
                return ResourceManager.GetString("DSB_SiteInfo_MailFrom", resourceCulture);
            }
        }

        public static string DSB_SiteInfo_MailServer {
            get {
                return ResourceManager.GetString("DSB_SiteInfo_MailServer", resourceCulture);
            }
        }

        public static string DSB_SiteInfo_MailTo {
            get {
                return ResourceManager.GetString("DSB_SiteInfo_MailTo", resourceCulture);
            }
        }

        public static string DSB_SiteInfo_Sites {
            get {
                return ResourceManager.GetString("DSB_SiteInfo_Sites", resourceCulture);
            }
        }

        public static string DSB_SiteInfo_Title {
            get {
                return ResourceManager.GetString("DSB_SiteInfo_Title", resourceCulture);
            }
        }

        public static string DSB_StatsInfo {
            get {
                return ResourceManager.GetString("DSB_StatsInfo", resourceCulture);
            }
        }

        public static string DSB_StoresSales {
            get {
                return ResourceManager.GetString("DSB_StoresSales", resourceCulture);
            }
        }

        public static string DSB_TaskPanel {
            get {
                return ResourceManager.GetString("DSB_TaskPanel", resourceCulture);
            }
        }

        public static string DSB_TaskPanel_Caption {
            get {
                return ResourceManager.GetString("DSB_TaskPanel_Caption", resourceCulture);
            }
        }

        public static string DSB_TaskPanel_EmptyTasksList {
            get {
                return ResourceManager.GetString("DSB_TaskPanel_EmptyTasksList", resourceCulture);
            }
        }

        public static string DSB_TaskPanel_Task_Choice {
            get {
                return ResourceManager.GetString("DSB_TaskPanel_Task_Choice", resourceCulture);
            }
        }

        public static string DSB_TaskPanel_Task_Error {
            get {
                return ResourceManager.GetString("DSB_TaskPanel_Task_Error", resourceCulture);
            }
        }

        public static string DSB_TaskPanel_Task_Execute {
            get {
                return ResourceManager.GetString("DSB_TaskPanel_Task_Execute", resourceCulture);
            }
        }

        public static string DSB_TaskPanel_Task_Execute_Info {
            get {
                return ResourceManager.GetString("DSB_TaskPanel_Task_Execute_Info", resourceCulture);
            }
        }

        public static string DSB_TaskPanel_Task_Name {
            get {
                return ResourceManager.GetString("DSB_TaskPanel_Task_Name", resourceCulture);
            }
        }

        public static string DSB_TaskPanel_Task_Name_Empty {
            get {
                return ResourceManager.GetString("DSB_TaskPanel_Task_Name_Empty", resourceCulture);
            }
        }

        public static string DSB_TaskPanel_Task_Success {
            get {
                return ResourceManager.GetString("DSB_TaskPanel_Task_Success", resourceCulture);
            }
        }

        public static string DSB_UserInfo_EMail {
            get {
                return ResourceManager.GetString("DSB_UserInfo_EMail", resourceCulture);
            }
        }

        public static string DSB_UserInfo_LastLockout {
            get {
                return ResourceManager.GetString("DSB_UserInfo_LastLockout", resourceCulture);
            }
        }

        public static string DSB_UserInfo_LastLogin {
            get {
                return ResourceManager.GetString("DSB_UserInfo_LastLogin", resourceCulture);
            }
        }

        public static string DSB_UserInfo_LastPasswordChange {
            get {
                return ResourceManager.GetString("DSB_UserInfo_LastPasswordChange", resourceCulture);
            }
        }
    }
}
