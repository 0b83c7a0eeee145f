namespace Obrovio.CMS.Properties {
    public partial class Resources {
        
        public static string CFD_AttachmentType {
            get {
                return ResourceManager.GetString("CFD_AttachmentType", resourceCulture);
            }
        }
        
        public static string CFD_ClientBrowser {
            get {
                return ResourceManager.GetString("CFD_ClientBrowser", resourceCulture);
            }
        }
        
        public static string CFD_ClientIP {
            get {
                return ResourceManager.GetString("CFD_ClientIP", resourceCulture);
            }
        }
        
        public static string CFD_Company {
            get {
                return ResourceManager.GetString("CFD_Company", resourceCulture);
            }
        }
        
        public static string CFD_ContactFormsDataGrid_Attachments {
            get {
                return ResourceManager.GetString("CFD_ContactFormsDataGrid_Attachments", resourceCulture);
            }
        }
        
        public static string CFD_ContactFormsDataGrid_ClientIP {
            get {
                return ResourceManager.GetString("CFD_ContactFormsDataGrid_ClientIP", resourceCulture);
            }
        }
        
        public static string CFD_ContactFormsDataGrid_Company {
            get {
                return ResourceManager.GetString("CFD_ContactFormsDataGrid_Company", resourceCulture);
            }
        }
        
        public static string CFD_ContactFormsDataGrid_ContactFormDataId {
            get {
                return ResourceManager.GetString("CFD_ContactFormsDataGrid_ContactFormDataId", resourceCulture);
            }
        }
        
        public static string CFD_ContactFormsDataGrid_DateTime {
            get {
                return ResourceManager.GetString("CFD_ContactFormsDataGrid_DateTime", resourceCulture);
            }
        }
        
        public static string CFD_ContactFormsDataGrid_Email {
            get {
                return ResourceManager.GetString("CFD_ContactFormsDataGrid_Email", resourceCulture);
            }
        }
        
        public static string CFD_ContactFormsDataGrid_Name {
            get {
                return ResourceManager.GetString("CFD_ContactFormsDataGrid_Name", resourceCulture);
            }
        }
        
        public static string CFD_ContactFormsDataGrid_Phone {
            get {
                return ResourceManager.GetString("CFD_ContactFormsDataGrid_Phone", resourceCulture);
            }
        }
        
        public static string CFD_ContactFormsDataGrid_Subject {
            get {
                return ResourceManager.GetString("CFD_ContactFormsDataGrid_Subject", resourceCulture);
            }
        }
        
        public static string CFD_DateTime {
            get {
                return ResourceManager.GetString("CFD_DateTime", resourceCulture);
            }
        }
        
        public static string CFD_DeleteSelected {
            get {
                return ResourceManager.GetString("CFD_DeleteSelected", resourceCulture);
            }
        }
        
        public static string CFD_DeleteSelectedConfirmation {
            get {
                return ResourceManager.GetString("CFD_DeleteSelectedConfirmation", resourceCulture);
            }
        }
        
        public static string CFD_Email {
            get {
                return ResourceManager.GetString("CFD_Email", resourceCulture);
            }
        }
        
        public static string CFD_ExportToCSVButton {
            get {
                return ResourceManager.GetString("CFD_ExportToCSVButton", resourceCulture);
            }
        }
        
        public static string CFD_FormAddress {
            get {
                return ResourceManager.GetString("CFD_FormAddress", resourceCulture);
            }
        }
        
        public static string CFD_FormId {
            get {
                return ResourceManager.GetString("CFD_FormId", resourceCulture);
            }
        }
        
        public static string CFD_FormInfo {
            get {
                return ResourceManager.GetString("CFD_FormInfo", resourceCulture);
            }
        }
        
        public static string CFD_FormValues {
            get {
                return ResourceManager.GetString("CFD_FormValues", resourceCulture);
            }
        }
        
        public static string CFD_Language {
            get {
                return ResourceManager.GetString("CFD_Language", resourceCulture);
            }
        }
        
        public static string CFD_Message {
            get {
                return ResourceManager.GetString("CFD_Message", resourceCulture);
            }
        }
        
        public static string CFD_Name {
            get {
                return ResourceManager.GetString("CFD_Name", resourceCulture);
            }
        }
        
        public static string CFD_Phone {
            get {
                return ResourceManager.GetString("CFD_Phone", resourceCulture);
            }
        }
        
        public static string CFD_ServerName {
            get {
                return ResourceManager.GetString("CFD_ServerName", resourceCulture);
            }
        }
        
        public static string CFD_Subject {
            get {
                return ResourceManager.GetString("CFD_Subject", resourceCulture);
            }
        }
        
        public static string CFD_UserContactDetails {
            get {
                return ResourceManager.GetString("CFD_UserContactDetails", resourceCulture);
            }
        }
        
        public static string CFD_UserData {
            get {
                return ResourceManager.GetString("CFD_UserData", resourceCulture);
            }
        }
        
        public static string CFD_WindowTitle {
            get {
                return ResourceManager.GetString("CFD_WindowTitle", resourceCulture);
            }
        }
        
        public static string CHP_Button {
            get {
                return ResourceManager.GetString("CHP_Button", resourceCulture);
            }
        }
        
        public static string CHP_Caption {
            get {
                return ResourceManager.GetString("CHP_Caption", resourceCulture);
            }
        }
        
        public static string CHP_ChangePasswordError {
            get {
                return ResourceManager.GetString("CHP_ChangePasswordError", resourceCulture);
            }
        }
        
        public static string CHP_Info {
            get {
                return ResourceManager.GetString("CHP_Info", resourceCulture);
            }
        }
        
        public static string CHP_OldPassword {
            get {
                return ResourceManager.GetString("CHP_OldPassword", resourceCulture);
            }
        }
        
        public static string CHP_Password1 {
            get {
                return ResourceManager.GetString("CHP_Password1", resourceCulture);
            }
        }
        
        public static string CHP_Password1_Error {
            get {
                return ResourceManager.GetString("CHP_Password1_Error", resourceCulture);
            }
        }
        
        public static string CHP_Password2 {
            get {
                return ResourceManager.GetString("CHP_Password2", resourceCulture);
            }
        }
        
        public static string CHP_Password2_Error {
            get {
                return ResourceManager.GetString("CHP_Password2_Error", resourceCulture);
            }
        }
        
        public static string CHP_PasswordChanged {
            get {
                return ResourceManager.GetString("CHP_PasswordChanged", resourceCulture);
            }
        }
        
        public static string CLI_ConfirmDelete {
            get {
                return ResourceManager.GetString("CLI_ConfirmDelete", resourceCulture);
            }
        }
        
        public static byte[] CmsInternalError {
            get {
                object obj = ResourceManager.GetObject("CmsInternalError", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string COM_Attributes_NumberOfMainAttributes {
            get {
                return ResourceManager.GetString("COM_Attributes_NumberOfMainAttributes", resourceCulture);
            }
        }
        
        public static string COM_AttributesSelector_New {
            get {
                return ResourceManager.GetString("COM_AttributesSelector_New", resourceCulture);
            }
        }
        
        public static string COM_AttributesSelector_Null {
            get {
                return ResourceManager.GetString("COM_AttributesSelector_Null", resourceCulture);
            }
        }
        
        public static string COM_AttributeType_Auto {
            get {
                return ResourceManager.GetString("COM_AttributeType_Auto", resourceCulture);
            }
        }
        
        public static string COM_AttributeType_FreeText {
            get {
                return ResourceManager.GetString("COM_AttributeType_FreeText", resourceCulture);
            }
        }
        
        public static string COM_AttributeType_MultipleChoice {
            get {
                return ResourceManager.GetString("COM_AttributeType_MultipleChoice", resourceCulture);
            }
        }
        
        public static string COM_AttributeType_Number {
            get {
                return ResourceManager.GetString("COM_AttributeType_Number", resourceCulture);
            }
        }
        
        public static string COM_AttributeType_SingleChoice {
            get {
                return ResourceManager.GetString("COM_AttributeType_SingleChoice", resourceCulture);
            }
        }
        
        public static string COM_AttributeType_YesNo {
            get {
                return ResourceManager.GetString("COM_AttributeType_YesNo", resourceCulture);
            }
        }
        
        public static string COM_Category_Attributes {
            get {
                return ResourceManager.GetString("COM_Category_Attributes", resourceCulture);
            }
        }
        
        public static string COM_Category_AvailableManuCOM_Category_AvailableManufactures {
            get {
                return ResourceManager.GetString("COM_Category_AvailableManuCOM_Category_AvailableManufactures", resourceCulture);
            }
        }
        
        public static string COM_Category_DeleteFailed {
            get {
                return ResourceManager.GetString("COM_Category_DeleteFailed", resourceCulture);
            }
        }
        
        public static string COM_Category_DeleteOk {
            get {
                return ResourceManager.GetString("COM_Category_DeleteOk", resourceCulture);
            }
        }
        
        public static string COM_Category_Edit {
            get {
                return ResourceManager.GetString("COM_Category_Edit", resourceCulture);
            }
        }
        
        public static string COM_Category_ManufacturerAndShipping {
            get {
                return ResourceManager.GetString("COM_Category_ManufacturerAndShipping", resourceCulture);
            }
        }
        
        public static string COM_Category_Manufacturers {
            get {
                return ResourceManager.GetString("COM_Category_Manufacturers", resourceCulture);
            }
        }
        
        public static string COM_Category_ManufacturersAsignements {
            get {
                return ResourceManager.GetString("COM_Category_ManufacturersAsignements", resourceCulture);
            }
        }
        
        public static string COM_Category_NewCategory {
            get {
                return ResourceManager.GetString("COM_Category_NewCategory", resourceCulture);
            }
        }
        
        public static string COM_Category_NewProduct {
            get {
                return ResourceManager.GetString("COM_Category_NewProduct", resourceCulture);
            }
        }
        
        public static string COM_Category_NewSet {
            get {
                return ResourceManager.GetString("COM_Category_NewSet", resourceCulture);
            }
        }
        
        public static string COM_Category_Presentation {
            get {
                return ResourceManager.GetString("COM_Category_Presentation", resourceCulture);
            }
        }
        
        public static string COM_Category_Prices {
            get {
                return ResourceManager.GetString("COM_Category_Prices", resourceCulture);
            }
        }
        
        public static string COM_Category_ProductInfoAndSeo {
            get {
                return ResourceManager.GetString("COM_Category_ProductInfoAndSeo", resourceCulture);
            }
        }
        
        public static string COM_Category_ProductVariants {
            get {
                return ResourceManager.GetString("COM_Category_ProductVariants", resourceCulture);
            }
        }
        
        public static string COM_Category_Remove {
            get {
                return ResourceManager.GetString("COM_Category_Remove", resourceCulture);
            }
        }
        
        public static string COM_Category_SelectedManufactures {
            get {
                return ResourceManager.GetString("COM_Category_SelectedManufactures", resourceCulture);
            }
        }
        
        public static string COM_Category_Settings {
            get {
                return ResourceManager.GetString("COM_Category_Settings", resourceCulture);
            }
        }
        
        public static string COM_CatSet_AttributesEditor {
            get {
                return ResourceManager.GetString("COM_CatSet_AttributesEditor", resourceCulture);
            }
        }
        
        public static string COM_CatSet_AttributesSelector {
            get {
                return ResourceManager.GetString("COM_CatSet_AttributesSelector", resourceCulture);
            }
        }
        
        public static string COM_CatSet_FreeShipping {
            get {
                return ResourceManager.GetString("COM_CatSet_FreeShipping", resourceCulture);
            }
        }
        
        public static string COM_CatSet_MinimumSaleUnit {
            get {
                return ResourceManager.GetString("COM_CatSet_MinimumSaleUnit", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Name {
            get {
                return ResourceManager.GetString("COM_CatSet_Name", resourceCulture);
            }
        }
        
        public static string COM_CatSet_PathsSEO {
            get {
                return ResourceManager.GetString("COM_CatSet_PathsSEO", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Pricing {
            get {
                return ResourceManager.GetString("COM_CatSet_Pricing", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Publishing {
            get {
                return ResourceManager.GetString("COM_CatSet_Publishing", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Publishing_CatIcon {
            get {
                return ResourceManager.GetString("COM_CatSet_Publishing_CatIcon", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Publishing_Checkbox {
            get {
                return ResourceManager.GetString("COM_CatSet_Publishing_Checkbox", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Publishing_PageCheckbox {
            get {
                return ResourceManager.GetString("COM_CatSet_Publishing_PageCheckbox", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Publishing_PresentationPage {
            get {
                return ResourceManager.GetString("COM_CatSet_Publishing_PresentationPage", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Publishing_PresentationPageTpl {
            get {
                return ResourceManager.GetString("COM_CatSet_Publishing_PresentationPageTpl", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Publishing_SiteMapCheckbox {
            get {
                return ResourceManager.GetString("COM_CatSet_Publishing_SiteMapCheckbox", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Shipping {
            get {
                return ResourceManager.GetString("COM_CatSet_Shipping", resourceCulture);
            }
        }
        
        public static string COM_CatSet_ShippingEnabled {
            get {
                return ResourceManager.GetString("COM_CatSet_ShippingEnabled", resourceCulture);
            }
        }
        
        public static string COM_CatSet_ShippingNettoPrice {
            get {
                return ResourceManager.GetString("COM_CatSet_ShippingNettoPrice", resourceCulture);
            }
        }
        
        public static string COM_CatSet_SingleShippingPrice {
            get {
                return ResourceManager.GetString("COM_CatSet_SingleShippingPrice", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Stock {
            get {
                return ResourceManager.GetString("COM_CatSet_Stock", resourceCulture);
            }
        }
        
        public static string COM_CatSet_StockAvailabilityMode {
            get {
                return ResourceManager.GetString("COM_CatSet_StockAvailabilityMode", resourceCulture);
            }
        }
        
        public static string COM_CatSet_StockQuantityDisplayMode {
            get {
                return ResourceManager.GetString("COM_CatSet_StockQuantityDisplayMode", resourceCulture);
            }
        }
        
        public static string COM_CatSet_Vat {
            get {
                return ResourceManager.GetString("COM_CatSet_Vat", resourceCulture);
            }
        }
        
        public static string COM_Clients {
            get {
                return ResourceManager.GetString("COM_Clients", resourceCulture);
            }
        }
        
        public static string COM_Clients_AccountDetails {
            get {
                return ResourceManager.GetString("COM_Clients_AccountDetails", resourceCulture);
            }
        }
        
        public static string COM_Clients_ActivityTab {
            get {
                return ResourceManager.GetString("COM_Clients_ActivityTab", resourceCulture);
            }
        }
        
        public static string COM_Clients_Address {
            get {
                return ResourceManager.GetString("COM_Clients_Address", resourceCulture);
            }
        }
        
        public static string COM_Clients_AddressDeleteFailed {
            get {
                return ResourceManager.GetString("COM_Clients_AddressDeleteFailed", resourceCulture);
            }
        }
        
        public static string COM_Clients_Addresses {
            get {
                return ResourceManager.GetString("COM_Clients_Addresses", resourceCulture);
            }
        }
        
        public static string COM_Clients_AddressName {
            get {
                return ResourceManager.GetString("COM_Clients_AddressName", resourceCulture);
            }
        }
        
        public static string COM_Clients_AddressNameRequired {
            get {
                return ResourceManager.GetString("COM_Clients_AddressNameRequired", resourceCulture);
            }
        }
        
        public static string COM_Clients_AddressRequired {
            get {
                return ResourceManager.GetString("COM_Clients_AddressRequired", resourceCulture);
            }
        }
        
        public static string COM_Clients_Answer {
            get {
                return ResourceManager.GetString("COM_Clients_Answer", resourceCulture);
            }
        }
        
        public static string COM_Clients_AnswerTip {
            get {
                return ResourceManager.GetString("COM_Clients_AnswerTip", resourceCulture);
            }
        }
        
        public static string COM_Clients_Approved {
            get {
                return ResourceManager.GetString("COM_Clients_Approved", resourceCulture);
            }
        }
        
        public static string COM_Clients_CaptionFormatString {
            get {
                return ResourceManager.GetString("COM_Clients_CaptionFormatString", resourceCulture);
            }
        }
        
        public static string COM_Clients_ChangePassword {
            get {
                return ResourceManager.GetString("COM_Clients_ChangePassword", resourceCulture);
            }
        }
        
        public static string COM_Clients_City {
            get {
                return ResourceManager.GetString("COM_Clients_City", resourceCulture);
            }
        }
        
        public static string COM_Clients_CityRequired {
            get {
                return ResourceManager.GetString("COM_Clients_CityRequired", resourceCulture);
            }
        }
        
        public static string COM_Clients_ClientEmail {
            get {
                return ResourceManager.GetString("COM_Clients_ClientEmail", resourceCulture);
            }
        }
        
        public static string COM_Clients_ClientEmailColon {
            get {
                return ResourceManager.GetString("COM_Clients_ClientEmailColon", resourceCulture);
            }
        }
        
        public static string COM_Clients_ClientId {
            get {
                return ResourceManager.GetString("COM_Clients_ClientId", resourceCulture);
            }
        }
        
        public static string COM_Clients_ClientType {
            get {
                return ResourceManager.GetString("COM_Clients_ClientType", resourceCulture);
            }
        }
        
        public static string COM_Clients_Columns {
            get {
                return ResourceManager.GetString("COM_Clients_Columns", resourceCulture);
            }
        }
        
        public static string COM_Clients_ColumnsToolbox {
            get {
                return ResourceManager.GetString("COM_Clients_ColumnsToolbox", resourceCulture);
            }
        }
        
        public static string COM_Clients_ConfirmAddressDelete {
            get {
                return ResourceManager.GetString("COM_Clients_ConfirmAddressDelete", resourceCulture);
            }
        }
        
        public static string COM_Clients_ConfirmPassword {
            get {
                return ResourceManager.GetString("COM_Clients_ConfirmPassword", resourceCulture);
            }
        }
        
        public static string COM_Clients_Country {
            get {
                return ResourceManager.GetString("COM_Clients_Country", resourceCulture);
            }
        }
        
        public static string COM_Clients_CountryRequired {
            get {
                return ResourceManager.GetString("COM_Clients_CountryRequired", resourceCulture);
            }
        }
        
        public static string COM_Clients_CreationDate {
            get {
                return ResourceManager.GetString("COM_Clients_CreationDate", resourceCulture);
            }
        }
        
        public static string COM_Clients_CreationDateColon {
            get {
                return ResourceManager.GetString("COM_Clients_CreationDateColon", resourceCulture);
            }
        }
        
        public static string COM_Clients_DeleteError {
            get {
                return ResourceManager.GetString("COM_Clients_DeleteError", resourceCulture);
            }
        }
        
        public static string COM_Clients_Email {
            get {
                return ResourceManager.GetString("COM_Clients_Email", resourceCulture);
            }
        }
        
        public static string COM_Clients_EmailColon {
            get {
                return ResourceManager.GetString("COM_Clients_EmailColon", resourceCulture);
            }
        }
        
        public static string COM_Clients_EmailTypeTip {
            get {
                return ResourceManager.GetString("COM_Clients_EmailTypeTip", resourceCulture);
            }
        }
        
        public static string COM_Clients_FailedAnswerAttempt {
            get {
                return ResourceManager.GetString("COM_Clients_FailedAnswerAttempt", resourceCulture);
            }
        }
        
        public static string COM_Clients_FailedAnswerWindow {
            get {
                return ResourceManager.GetString("COM_Clients_FailedAnswerWindow", resourceCulture);
            }
        }
        
        public static string COM_Clients_FailedPasswordAttempt {
            get {
                return ResourceManager.GetString("COM_Clients_FailedPasswordAttempt", resourceCulture);
            }
        }
        
        public static string COM_Clients_FailedPasswordAttemptWindow {
            get {
                return ResourceManager.GetString("COM_Clients_FailedPasswordAttemptWindow", resourceCulture);
            }
        }
        
        public static string COM_Clients_Filtering {
            get {
                return ResourceManager.GetString("COM_Clients_Filtering", resourceCulture);
            }
        }
        
        public static string COM_Clients_FilteringByNames {
            get {
                return ResourceManager.GetString("COM_Clients_FilteringByNames", resourceCulture);
            }
        }
        
        public static string COM_Clients_FilteringByState {
            get {
                return ResourceManager.GetString("COM_Clients_FilteringByState", resourceCulture);
            }
        }
        
        public static string COM_Clients_FilteringByUserIdNull {
            get {
                return ResourceManager.GetString("COM_Clients_FilteringByUserIdNull", resourceCulture);
            }
        }
        
        public static string COM_Clients_FilteringCreationDate {
            get {
                return ResourceManager.GetString("COM_Clients_FilteringCreationDate", resourceCulture);
            }
        }
        
        public static string COM_Clients_FilteringLastActivityDate {
            get {
                return ResourceManager.GetString("COM_Clients_FilteringLastActivityDate", resourceCulture);
            }
        }
        
        public static string COM_Clients_FilteringTools {
            get {
                return ResourceManager.GetString("COM_Clients_FilteringTools", resourceCulture);
            }
        }
        
        public static string COM_Clients_GroupMembershipTab {
            get {
                return ResourceManager.GetString("COM_Clients_GroupMembershipTab", resourceCulture);
            }
        }
        
        public static string COM_Clients_Guid {
            get {
                return ResourceManager.GetString("COM_Clients_Guid", resourceCulture);
            }
        }
        
        public static string COM_Clients_InsertCaption {
            get {
                return ResourceManager.GetString("COM_Clients_InsertCaption", resourceCulture);
            }
        }
        
        public static string COM_Clients_IsApproved {
            get {
                return ResourceManager.GetString("COM_Clients_IsApproved", resourceCulture);
            }
        }
        
        public static string COM_Clients_IsDefault {
            get {
                return ResourceManager.GetString("COM_Clients_IsDefault", resourceCulture);
            }
        }
        
        public static string COM_Clients_IsLockedOut {
            get {
                return ResourceManager.GetString("COM_Clients_IsLockedOut", resourceCulture);
            }
        }
        
        public static string COM_Clients_IsUserIdNull {
            get {
                return ResourceManager.GetString("COM_Clients_IsUserIdNull", resourceCulture);
            }
        }
        
        public static string COM_Clients_LastActivity {
            get {
                return ResourceManager.GetString("COM_Clients_LastActivity", resourceCulture);
            }
        }
        
        public static string COM_Clients_LastActivityDate {
            get {
                return ResourceManager.GetString("COM_Clients_LastActivityDate", resourceCulture);
            }
        }
        
        public static string COM_Clients_LastLockedOutDate {
            get {
                return ResourceManager.GetString("COM_Clients_LastLockedOutDate", resourceCulture);
            }
        }
        
        public static string COM_Clients_LastLogin {
            get {
                return ResourceManager.GetString("COM_Clients_LastLogin", resourceCulture);
            }
        }
        
        public static string COM_Clients_LastPasswordChange {
            get {
                return ResourceManager.GetString("COM_Clients_LastPasswordChange", resourceCulture);
            }
        }
        
        public static string COM_Clients_LockedOut {
            get {
                return ResourceManager.GetString("COM_Clients_LockedOut", resourceCulture);
            }
        }
        
        public static string COM_Clients_Log {
            get {
                return ResourceManager.GetString("COM_Clients_Log", resourceCulture);
            }
        }
        
        public static string COM_Clients_Login {
            get {
                return ResourceManager.GetString("COM_Clients_Login", resourceCulture);
            }
        }
        
        public static string COM_Clients_Main {
            get {
                return ResourceManager.GetString("COM_Clients_Main", resourceCulture);
            }
        }
        
        public static string COM_Clients_MaxCreationDate {
            get {
                return ResourceManager.GetString("COM_Clients_MaxCreationDate", resourceCulture);
            }
        }
        
        public static string COM_Clients_MaxLastActivityDate {
            get {
                return ResourceManager.GetString("COM_Clients_MaxLastActivityDate", resourceCulture);
            }
        }
        
        public static string COM_Clients_MinCreationDate {
            get {
                return ResourceManager.GetString("COM_Clients_MinCreationDate", resourceCulture);
            }
        }
        
        public static string COM_Clients_MinLastActivityDate {
            get {
                return ResourceManager.GetString("COM_Clients_MinLastActivityDate", resourceCulture);
            }
        }
        
        public static string COM_Clients_Name {
            get {
                return ResourceManager.GetString("COM_Clients_Name", resourceCulture);
            }
        }
        
        public static string COM_Clients_NameColon {
            get {
                return ResourceManager.GetString("COM_Clients_NameColon", resourceCulture);
            }
        }
        
        public static string COM_Clients_NameRequired {
            get {
                return ResourceManager.GetString("COM_Clients_NameRequired", resourceCulture);
            }
        }
        
        public static string COM_Clients_NewPassword {
            get {
                return ResourceManager.GetString("COM_Clients_NewPassword", resourceCulture);
            }
        }
        
        public static string COM_Clients_Notes {
            get {
                return ResourceManager.GetString("COM_Clients_Notes", resourceCulture);
            }
        }
        
        public static string COM_Clients_NotesTab {
            get {
                return ResourceManager.GetString("COM_Clients_NotesTab", resourceCulture);
            }
        }
        
        public static string COM_Clients_Password {
            get {
                return ResourceManager.GetString("COM_Clients_Password", resourceCulture);
            }
        }
        
        public static string COM_Clients_PasswordCantBeChanged {
            get {
                return ResourceManager.GetString("COM_Clients_PasswordCantBeChanged", resourceCulture);
            }
        }
        
        public static string COM_Clients_PasswordChangeCount {
            get {
                return ResourceManager.GetString("COM_Clients_PasswordChangeCount", resourceCulture);
            }
        }
        
        public static string COM_Clients_PasswordChanged {
            get {
                return ResourceManager.GetString("COM_Clients_PasswordChanged", resourceCulture);
            }
        }
        
        public static string COM_Clients_PasswordNotChanged {
            get {
                return ResourceManager.GetString("COM_Clients_PasswordNotChanged", resourceCulture);
            }
        }
        
        public static string COM_Clients_PasswordsMismatch {
            get {
                return ResourceManager.GetString("COM_Clients_PasswordsMismatch", resourceCulture);
            }
        }
        
        public static string COM_Clients_PasswordTab {
            get {
                return ResourceManager.GetString("COM_Clients_PasswordTab", resourceCulture);
            }
        }
        
        public static string COM_Clients_PasswordValidator {
            get {
                return ResourceManager.GetString("COM_Clients_PasswordValidator", resourceCulture);
            }
        }
        
        public static string COM_Clients_Permissions {
            get {
                return ResourceManager.GetString("COM_Clients_Permissions", resourceCulture);
            }
        }
        
        public static string COM_Clients_PhoneNumber {
            get {
                return ResourceManager.GetString("COM_Clients_PhoneNumber", resourceCulture);
            }
        }
        
        public static string COM_Clients_PostCode {
            get {
                return ResourceManager.GetString("COM_Clients_PostCode", resourceCulture);
            }
        }
        
        public static string COM_Clients_PostCodeRequired {
            get {
                return ResourceManager.GetString("COM_Clients_PostCodeRequired", resourceCulture);
            }
        }
        
        public static string COM_Clients_Question {
            get {
                return ResourceManager.GetString("COM_Clients_Question", resourceCulture);
            }
        }
        
        public static string COM_Clients_QuestionTip {
            get {
                return ResourceManager.GetString("COM_Clients_QuestionTip", resourceCulture);
            }
        }
        
        public static string COM_Clients_SelectCountry {
            get {
                return ResourceManager.GetString("COM_Clients_SelectCountry", resourceCulture);
            }
        }
        
        public static string COM_Clients_StreetName {
            get {
                return ResourceManager.GetString("COM_Clients_StreetName", resourceCulture);
            }
        }
        
        public static string COM_Clients_StreetNumber {
            get {
                return ResourceManager.GetString("COM_Clients_StreetNumber", resourceCulture);
            }
        }
        
        public static string COM_Clients_SuiteNumber {
            get {
                return ResourceManager.GetString("COM_Clients_SuiteNumber", resourceCulture);
            }
        }
        
        public static string COM_Clients_Surname {
            get {
                return ResourceManager.GetString("COM_Clients_Surname", resourceCulture);
            }
        }
        
        public static string COM_Clients_TaxId {
            get {
                return ResourceManager.GetString("COM_Clients_TaxId", resourceCulture);
            }
        }
        
        public static string COM_Clients_TaxIdRequired {
            get {
                return ResourceManager.GetString("COM_Clients_TaxIdRequired", resourceCulture);
            }
        }
        
        public static string COM_Clients_TypeTip {
            get {
                return ResourceManager.GetString("COM_Clients_TypeTip", resourceCulture);
            }
        }
        
        public static string COM_Clients_UserEmail {
            get {
                return ResourceManager.GetString("COM_Clients_UserEmail", resourceCulture);
            }
        }
        
        public static string COM_Clients_UserEmailColon {
            get {
                return ResourceManager.GetString("COM_Clients_UserEmailColon", resourceCulture);
            }
        }
        
        public static string COM_Clients_UserId {
            get {
                return ResourceManager.GetString("COM_Clients_UserId", resourceCulture);
            }
        }
        
        public static string COM_Clients_UserIdColon {
            get {
                return ResourceManager.GetString("COM_Clients_UserIdColon", resourceCulture);
            }
        }
        
        public static string COM_Clients_UserName {
            get {
                return ResourceManager.GetString("COM_Clients_UserName", resourceCulture);
            }
        }
        
        public static string COM_Cur_DeleteFailed {
            get {
                return ResourceManager.GetString("COM_Cur_DeleteFailed", resourceCulture);
            }
        }
        
        public static string COM_Cur_DeleteOk {
            get {
                return ResourceManager.GetString("COM_Cur_DeleteOk", resourceCulture);
            }
        }
        
        public static string COM_Cur_Enabled {
            get {
                return ResourceManager.GetString("COM_Cur_Enabled", resourceCulture);
            }
        }
        
        public static string COM_Cur_Primary {
            get {
                return ResourceManager.GetString("COM_Cur_Primary", resourceCulture);
            }
        }
        
        public static string COM_Cur_Rate {
            get {
                return ResourceManager.GetString("COM_Cur_Rate", resourceCulture);
            }
        }
        
        public static string COM_Cur_SaveFailed {
            get {
                return ResourceManager.GetString("COM_Cur_SaveFailed", resourceCulture);
            }
        }
        
        public static string COM_Cur_SaveOk {
            get {
                return ResourceManager.GetString("COM_Cur_SaveOk", resourceCulture);
            }
        }
        
        public static string COM_Cur_Symbol {
            get {
                return ResourceManager.GetString("COM_Cur_Symbol", resourceCulture);
            }
        }
        
        public static string COM_Cur_Title {
            get {
                return ResourceManager.GetString("COM_Cur_Title", resourceCulture);
            }
        }
        
        public static string COM_Inherited {
            get {
                return ResourceManager.GetString("COM_Inherited", resourceCulture);
            }
        }
        
        public static string COM_Man_DeleteFailed {
            get {
                return ResourceManager.GetString("COM_Man_DeleteFailed", resourceCulture);
            }
        }
        
        public static string COM_Man_DeleteOk {
            get {
                return ResourceManager.GetString("COM_Man_DeleteOk", resourceCulture);
            }
        }
        
        public static string COM_Man_Empty {
            get {
                return ResourceManager.GetString("COM_Man_Empty", resourceCulture);
            }
        }
        
        public static string COM_Man_Name {
            get {
                return ResourceManager.GetString("COM_Man_Name", resourceCulture);
            }
        }
        
        public static string COM_Man_SaveFailed {
            get {
                return ResourceManager.GetString("COM_Man_SaveFailed", resourceCulture);
            }
        }
        
        public static string COM_Man_SaveOk {
            get {
                return ResourceManager.GetString("COM_Man_SaveOk", resourceCulture);
            }
        }
        
        public static string COM_Man_Tab_General {
            get {
                return ResourceManager.GetString("COM_Man_Tab_General", resourceCulture);
            }
        }
        
        public static string COM_Man_Tab_PageContent {
            get {
                return ResourceManager.GetString("COM_Man_Tab_PageContent", resourceCulture);
            }
        }
    }
}
