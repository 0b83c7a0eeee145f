#pragma warning disable 1591

namespace Obrovio.CMS.Properties {
    public partial class Resources {

        public static string TI_IconPath_Empty {
            get {
                return ResourceManager.GetString("TI_IconPath_Empty", resourceCulture);
            }
        }

        public static string TI_Invisible {
            get {
                return ResourceManager.GetString("TI_Invisible", resourceCulture);
            }
        }

        public static string TI_IsPublished {
            get {
                return ResourceManager.GetString("TI_IsPublished", resourceCulture);
            }
        }

        public static string TI_Keywords {
            get {
                return ResourceManager.GetString("TI_Keywords", resourceCulture);
            }
        }

        public static string TI_Keywords_Empty {
            get {
                return ResourceManager.GetString("TI_Keywords_Empty", resourceCulture);
            }
        }

        public static string TI_Language_Add {
            get {
                return ResourceManager.GetString("TI_Language_Add", resourceCulture);
            }
        }

        public static string TI_Language_Remove {
            get {
                return ResourceManager.GetString("TI_Language_Remove", resourceCulture);
            }
        }

        public static string TI_LanguageSettings {
            get {
                return ResourceManager.GetString("TI_LanguageSettings", resourceCulture);
            }
        }

        public static string TI_LanguagesToolbox {
            get {
                return ResourceManager.GetString("TI_LanguagesToolbox", resourceCulture);
            }
        }

        public static string TI_LanguageWarning {
            get {
                return ResourceManager.GetString("TI_LanguageWarning", resourceCulture);
            }
        }

        public static string TI_Load {
            get {
                return ResourceManager.GetString("TI_Load", resourceCulture);
            }
        }

        public static string TI_Name {
            get {
                return ResourceManager.GetString("TI_Name", resourceCulture);
            }
        }

        public static string TI_Name_Empty {
            get {
                return ResourceManager.GetString("TI_Name_Empty", resourceCulture);
            }
        }

        public static string TI_NotDeleted {
            get {
                return ResourceManager.GetString("TI_NotDeleted", resourceCulture);
            }
        }

        public static string TI_NoTemplate {
            get {
                return ResourceManager.GetString("TI_NoTemplate", resourceCulture);
            }
        }

        public static string TI_NotRequireSSL {
            get {
                return ResourceManager.GetString("TI_NotRequireSSL", resourceCulture);
            }
        }

        public static string TI_NotSaved {
            get {
                return ResourceManager.GetString("TI_NotSaved", resourceCulture);
            }
        }

        public static string TI_NoWorkflow {
            get {
                return ResourceManager.GetString("TI_NoWorkflow", resourceCulture);
            }
        }

        public static string TI_Options {
            get {
                return ResourceManager.GetString("TI_Options", resourceCulture);
            }
        }

        public static string TI_PageLanguageWarning {
            get {
                return ResourceManager.GetString("TI_PageLanguageWarning", resourceCulture);
            }
        }

        public static string TI_PageOptionsHeader {
            get {
                return ResourceManager.GetString("TI_PageOptionsHeader", resourceCulture);
            }
        }

        public static string TI_Path {
            get {
                return ResourceManager.GetString("TI_Path", resourceCulture);
            }
        }

        public static string TI_Path_Empty {
            get {
                return ResourceManager.GetString("TI_Path_Empty", resourceCulture);
            }
        }

        public static string TI_Path_Exists {
            get {
                return ResourceManager.GetString("TI_Path_Exists", resourceCulture);
            }
        }

        public static string TI_Path_Invalid {
            get {
                return ResourceManager.GetString("TI_Path_Invalid", resourceCulture);
            }
        }

        public static string TI_Publish {
            get {
                return ResourceManager.GetString("TI_Publish", resourceCulture);
            }
        }

        public static string TI_Publish_CancelWorkflow {
            get {
                return ResourceManager.GetString("TI_Publish_CancelWorkflow", resourceCulture);
            }
        }

        public static string TI_Publish_CancelWorkflowConfirmation {
            get {
                return ResourceManager.GetString("TI_Publish_CancelWorkflowConfirmation", resourceCulture);
            }
        }

        public static string TI_Publish_History {
            get {
                return ResourceManager.GetString("TI_Publish_History", resourceCulture);
            }
        }

        public static string TI_Publish_Languages {
            get {
                return ResourceManager.GetString("TI_Publish_Languages", resourceCulture);
            }
        }

        public static string TI_Publish_Notes {
            get {
                return ResourceManager.GetString("TI_Publish_Notes", resourceCulture);
            }
        }

        public static string TI_Publish_Status {
            get {
                return ResourceManager.GetString("TI_Publish_Status", resourceCulture);
            }
        }

        public static string TI_PublishWindow {
            get {
                return ResourceManager.GetString("TI_PublishWindow", resourceCulture);
            }
        }

        public static string TI_RequireSSL {
            get {
                return ResourceManager.GetString("TI_RequireSSL", resourceCulture);
            }
        }

        public static string TI_Saved {
            get {
                return ResourceManager.GetString("TI_Saved", resourceCulture);
            }
        }

        public static string TI_Search {
            get {
                return ResourceManager.GetString("TI_Search", resourceCulture);
            }
        }

        public static string TI_SecurityButton {
            get {
                return ResourceManager.GetString("TI_SecurityButton", resourceCulture);
            }
        }

        public static string TI_Settings {
            get {
                return ResourceManager.GetString("TI_Settings", resourceCulture);
            }
        }

        public static string TI_SettingsButton {
            get {
                return ResourceManager.GetString("TI_SettingsButton", resourceCulture);
            }
        }

        public static string TI_SettingsFailure {
            get {
                return ResourceManager.GetString("TI_SettingsFailure", resourceCulture);
            }
        }

        public static string TI_SettingsWindowTitle {
            get {
                return ResourceManager.GetString("TI_SettingsWindowTitle", resourceCulture);
            }
        }

        public static string TI_SSLRequirement {
            get {
                return ResourceManager.GetString("TI_SSLRequirement", resourceCulture);
            }
        }

        public static string TI_Template {
            get {
                return ResourceManager.GetString("TI_Template", resourceCulture);
            }
        }

        public static string TI_Title {
            get {
                return ResourceManager.GetString("TI_Title", resourceCulture);
            }
        }

        public static string TI_Title_Empty {
            get {
                return ResourceManager.GetString("TI_Title_Empty", resourceCulture);
            }
        }

        public static string TI_Type {
            get {
                return ResourceManager.GetString("TI_Type", resourceCulture);
            }
        }

        public static string TI_Validator_checkBoxListLanguages {
            get {
                return ResourceManager.GetString("TI_Validator_checkBoxListLanguages", resourceCulture);
            }
        }

        public static string TI_Validator_ddlType {
            get {
                return ResourceManager.GetString("TI_Validator_ddlType", resourceCulture);
            }
        }

        public static string TI_ValidFrom {
            get {
                return ResourceManager.GetString("TI_ValidFrom", resourceCulture);
            }
        }

        public static string TI_ValidTo {
            get {
                return ResourceManager.GetString("TI_ValidTo", resourceCulture);
            }
        }

        public static string TI_Visibility {
            get {
                return ResourceManager.GetString("TI_Visibility", resourceCulture);
            }
        }

        public static string TI_Visible {
            get {
                return ResourceManager.GetString("TI_Visible", resourceCulture);
            }
        }

        public static string TI_VisitPage {
            get {
                return ResourceManager.GetString("TI_VisitPage", resourceCulture);
            }
        }

        public static string TI_Workflow {
            get {
                return ResourceManager.GetString("TI_Workflow", resourceCulture);
            }
        }

        public static string TIMENU_Edit {
            get {
                return ResourceManager.GetString("TIMENU_Edit", resourceCulture);
            }
        }

        public static string TIMENU_Options {
            get {
                return ResourceManager.GetString("TIMENU_Options", resourceCulture);
            }
        }

        public static string TIMENU_OptionsWindow {
            get {
                return ResourceManager.GetString("TIMENU_OptionsWindow", resourceCulture);
            }
        }

        public static string TOOLS_CopyTo {
            get {
                return ResourceManager.GetString("TOOLS_CopyTo", resourceCulture);
            }
        }

        public static string TOOLS_DeleteConfirmation {
            get {
                return ResourceManager.GetString("TOOLS_DeleteConfirmation", resourceCulture);
            }
        }

        public static string TOOLS_DeleteConfirmation_Title {
            get {
                return ResourceManager.GetString("TOOLS_DeleteConfirmation_Title", resourceCulture);
            }
        }

        public static string TOOLS_MoveTo {
            get {
                return ResourceManager.GetString("TOOLS_MoveTo", resourceCulture);
            }
        }

        public static string TPL_AjaxLoadingPanel {
            get {
                return ResourceManager.GetString("TPL_AjaxLoadingPanel", resourceCulture);
            }
        }

        public static string TPL_Avail_Folders {
            get {
                return ResourceManager.GetString("TPL_Avail_Folders", resourceCulture);
            }
        }

        public static string TPL_Avail_Label {
            get {
                return ResourceManager.GetString("TPL_Avail_Label", resourceCulture);
            }
        }

        public static string TPL_Avail_Languages {
            get {
                return ResourceManager.GetString("TPL_Avail_Languages", resourceCulture);
            }
        }

        public static string TPL_Avail_NoFolders {
            get {
                return ResourceManager.GetString("TPL_Avail_NoFolders", resourceCulture);
            }
        }

        public static string TPL_Avail_NoLangs {
            get {
                return ResourceManager.GetString("TPL_Avail_NoLangs", resourceCulture);
            }
        }

        public static string TPL_Avail_Permissions {
            get {
                return ResourceManager.GetString("TPL_Avail_Permissions", resourceCulture);
            }
        }

        public static string TPL_AvailableByDefault {
            get {
                return ResourceManager.GetString("TPL_AvailableByDefault", resourceCulture);
            }
        }

        public static string TPL_BackendControlType {
            get {
                return ResourceManager.GetString("TPL_BackendControlType", resourceCulture);
            }
        }

        public static string TPL_BackendControlType_Auto {
            get {
                return ResourceManager.GetString("TPL_BackendControlType_Auto", resourceCulture);
            }
        }

        public static string TPL_BackendControlType_Combo_Auto {
            get {
                return ResourceManager.GetString("TPL_BackendControlType_Combo_Auto", resourceCulture);
            }
        }

        public static string TPL_BackendControlType_Combo_DbControl {
            get {
                return ResourceManager.GetString("TPL_BackendControlType_Combo_DbControl", resourceCulture);
            }
        }

        public static string TPL_BackendControlType_Combo_ExternalFile {
            get {
                return ResourceManager.GetString("TPL_BackendControlType_Combo_ExternalFile", resourceCulture);
            }
        }

        public static string TPL_BackendControlType_DbControl {
            get {
                return ResourceManager.GetString("TPL_BackendControlType_DbControl", resourceCulture);
            }
        }

        public static string TPL_BackendControlType_ExternalFile {
            get {
                return ResourceManager.GetString("TPL_BackendControlType_ExternalFile", resourceCulture);
            }
        }

        public static string TPL_ConfirmDelete {
            get {
                return ResourceManager.GetString("TPL_ConfirmDelete", resourceCulture);
            }
        }

        public static string TPL_ConfirmDelete_NoReferences {
            get {
                return ResourceManager.GetString("TPL_ConfirmDelete_NoReferences", resourceCulture);
            }
        }

        public static string TPL_ControlType_Checkbox {
            get {
                return ResourceManager.GetString("TPL_ControlType_Checkbox", resourceCulture);
            }
        }

        public static string TPL_ControlType_ColorPicker {
            get {
                return ResourceManager.GetString("TPL_ControlType_ColorPicker", resourceCulture);
            }
        }

        public static string TPL_ControlType_DateTimePicker {
            get {
                return ResourceManager.GetString("TPL_ControlType_DateTimePicker", resourceCulture);
            }
        }

        public static string TPL_ControlType_DocumentTemplateSelector {
            get {
                return ResourceManager.GetString("TPL_ControlType_DocumentTemplateSelector", resourceCulture);
            }
        }

        public static string TPL_ControlType_DropDownList {
            get {
                return ResourceManager.GetString("TPL_ControlType_DropDownList", resourceCulture);
            }
        }

        public static string TPL_ControlType_EMailSelector {
            get {
                return ResourceManager.GetString("TPL_ControlType_EMailSelector", resourceCulture);
            }
        }

        public static string TPL_ControlType_Image {
            get {
                return ResourceManager.GetString("TPL_ControlType_Image", resourceCulture);
            }
        }

        public static string TPL_ControlType_Link {
            get {
                return ResourceManager.GetString("TPL_ControlType_Link", resourceCulture);
            }
        }

        public static string TPL_ControlType_Literal {
            get {
                return ResourceManager.GetString("TPL_ControlType_Literal", resourceCulture);
            }
        }

        public static string TPL_ControlType_MediaPlayer {
            get {
                return ResourceManager.GetString("TPL_ControlType_MediaPlayer", resourceCulture);
            }
        }

        public static string TPL_ControlType_Menu {
            get {
                return ResourceManager.GetString("TPL_ControlType_Menu", resourceCulture);
            }
        }

        public static string TPL_ControlType_NewsletterSelector {
            get {
                return ResourceManager.GetString("TPL_ControlType_NewsletterSelector", resourceCulture);
            }
        }

        public static string TPL_ControlType_NummericValue {
            get {
                return ResourceManager.GetString("TPL_ControlType_NummericValue", resourceCulture);
            }
        }

        public static string TPL_ControlType_SitemapList {
            get {
                return ResourceManager.GetString("TPL_ControlType_SitemapList", resourceCulture);
            }
        }

        public static string TPL_ControlType_Slider {
            get {
                return ResourceManager.GetString("TPL_ControlType_Slider", resourceCulture);
            }
        }

        public static string TPL_ControlType_TemplateSelector {
            get {
                return ResourceManager.GetString("TPL_ControlType_TemplateSelector", resourceCulture);
            }
        }

        public static string TPL_ControlType_Text {
            get {
                return ResourceManager.GetString("TPL_ControlType_Text", resourceCulture);
            }
        }

        public static string TPL_ControlType_TreeItemsList {
            get {
                return ResourceManager.GetString("TPL_ControlType_TreeItemsList", resourceCulture);
            }
        }

        public static string TPL_Ctrl_AddPredefinedCtrls {
            get {
                return ResourceManager.GetString("TPL_Ctrl_AddPredefinedCtrls", resourceCulture);
            }
        }

        public static string TPL_Ctrl_ApiAvailability {
            get {
                return ResourceManager.GetString("TPL_Ctrl_ApiAvailability", resourceCulture);
            }
        }

        public static string TPL_Ctrl_CustomeType {
            get {
                return ResourceManager.GetString("TPL_Ctrl_CustomeType", resourceCulture);
            }
        }

        public static string TPL_Ctrl_DefaultValue {
            get {
                return ResourceManager.GetString("TPL_Ctrl_DefaultValue", resourceCulture);
            }
        }

        public static string TPL_Ctrl_IsContainer {
            get {
                return ResourceManager.GetString("TPL_Ctrl_IsContainer", resourceCulture);
            }
        }

        public static string TPL_Ctrl_MetaBinding {
            get {
                return ResourceManager.GetString("TPL_Ctrl_MetaBinding", resourceCulture);
            }
        }

        public static string TPL_Ctrl_Name {
            get {
                return ResourceManager.GetString("TPL_Ctrl_Name", resourceCulture);
            }
        }

        public static string TPL_Ctrl_Type {
            get {
                return ResourceManager.GetString("TPL_Ctrl_Type", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_DateFormatting {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_DateFormatting", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_DateFormatting_Default {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_DateFormatting_Default", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_DateFormatting_Hide {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_DateFormatting_Hide", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_DateFormatting_Long {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_DateFormatting_Long", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_DateFormatting_ShortLocal {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_DateFormatting_ShortLocal", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_DateFormatting_ShortPolish {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_DateFormatting_ShortPolish", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_DateTimeType {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_DateTimeType", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_DateTimeType_Date {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_DateTimeType_Date", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_DateTimeType_DateTime {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_DateTimeType_DateTime", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_DateTimeType_Default {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_DateTimeType_Default", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_DateTimeType_Time {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_DateTimeType_Time", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_SetNow {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_SetNow", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_TimeFormatting {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_TimeFormatting", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_TimeFormatting_Default {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_TimeFormatting_Default", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_TimeFormatting_Hide {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_TimeFormatting_Hide", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_TimeFormatting_Time12H {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_TimeFormatting_Time12H", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_TimeFormatting_Time12HWithSeconds {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_TimeFormatting_Time12HWithSeconds", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_TimeFormatting_Time24H {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_TimeFormatting_Time24H", resourceCulture);
            }
        }

        public static string TPL_CtrlDt_TimeFormatting_Time24HWithSeconds {
            get {
                return ResourceManager.GetString("TPL_CtrlDt_TimeFormatting_Time24HWithSeconds", resourceCulture);
            }
        }

        public static string TPL_DateCreated {
            get {
                return ResourceManager.GetString("TPL_DateCreated", resourceCulture);
            }
        }

        public static string TPL_DateInfo {
            get {
                return ResourceManager.GetString("TPL_DateInfo", resourceCulture);
            }
        }

        public static string TPL_DateModified {
            get {
                return ResourceManager.GetString("TPL_DateModified", resourceCulture);
            }
        }

        public static string TPL_Delete_Failure {
            get {
                return ResourceManager.GetString("TPL_Delete_Failure", resourceCulture);
            }
        }

        public static string TPL_Delete_Success {
            get {
                return ResourceManager.GetString("TPL_Delete_Success", resourceCulture);
            }
        }

        public static string TPL_DoubledName {
            get {
                return ResourceManager.GetString("TPL_DoubledName", resourceCulture);
            }
        }

        public static string TPL_DynamicUrls {
            get {
                return ResourceManager.GetString("TPL_DynamicUrls", resourceCulture);
            }
        }

        public static string TPL_FrontendType {
            get {
                return ResourceManager.GetString("TPL_FrontendType", resourceCulture);
            }
        }

        public static string TPL_FrontendType_Combo_DbControl {
            get {
                return ResourceManager.GetString("TPL_FrontendType_Combo_DbControl", resourceCulture);
            }
        }

        public static string TPL_FrontendType_Combo_ExternalFile {
            get {
                return ResourceManager.GetString("TPL_FrontendType_Combo_ExternalFile", resourceCulture);
            }
        }

        public static string TPL_FrontendType_DbControl {
            get {
                return ResourceManager.GetString("TPL_FrontendType_DbControl", resourceCulture);
            }
        }

        public static string TPL_FrontendType_ExternalFile {
            get {
                return ResourceManager.GetString("TPL_FrontendType_ExternalFile", resourceCulture);
            }
        }

        public static string TPL_GlobalControlAvailability_AlwaysAvailable {
            get {
                return ResourceManager.GetString("TPL_GlobalControlAvailability_AlwaysAvailable", resourceCulture);
            }
        }

        public static string TPL_GlobalControlAvailability_Unavailable {
            get {
                return ResourceManager.GetString("TPL_GlobalControlAvailability_Unavailable", resourceCulture);
            }
        }

        public static string TPL_GlobalControlAvailability_UseAcl {
            get {
                return ResourceManager.GetString("TPL_GlobalControlAvailability_UseAcl", resourceCulture);
            }
        }

        public static string TPL_Icon {
            get {
                return ResourceManager.GetString("TPL_Icon", resourceCulture);
            }
        }

        public static string TPL_Icon_InvalidFile {
            get {
                return ResourceManager.GetString("TPL_Icon_InvalidFile", resourceCulture);
            }
        }

        public static string TPL_IncludeSubFolders {
            get {
                return ResourceManager.GetString("TPL_IncludeSubFolders", resourceCulture);
            }
        }

        public static string TPL_LocalDescription {
            get {
                return ResourceManager.GetString("TPL_LocalDescription", resourceCulture);
            }
        }

        public static string TPL_LocalName {
            get {
                return ResourceManager.GetString("TPL_LocalName", resourceCulture);
            }
        }

        public static string TPL_MasterPage {
            get {
                return ResourceManager.GetString("TPL_MasterPage", resourceCulture);
            }
        }

        public static string TPL_MetaBinding_Description {
            get {
                return ResourceManager.GetString("TPL_MetaBinding_Description", resourceCulture);
            }
        }

        public static string TPL_MetaBinding_Keywords {
            get {
                return ResourceManager.GetString("TPL_MetaBinding_Keywords", resourceCulture);
            }
        }

        public static string TPL_MetaBinding_Meta {
            get {
                return ResourceManager.GetString("TPL_MetaBinding_Meta", resourceCulture);
            }
        }

        public static string TPL_MetaBinding_NoBinding {
            get {
                return ResourceManager.GetString("TPL_MetaBinding_NoBinding", resourceCulture);
            }
        }

        public static string TPL_MetaBinding_Title {
            get {
                return ResourceManager.GetString("TPL_MetaBinding_Title", resourceCulture);
            }
        }

        public static string TPL_Name {
            get {
                return ResourceManager.GetString("TPL_Name", resourceCulture);
            }
        }

        public static string TPL_NoTemplateSelected {
            get {
                return ResourceManager.GetString("TPL_NoTemplateSelected", resourceCulture);
            }
        }

        public static string TPL_Predefined_AccountDeleteConfirmation {
            get {
                return ResourceManager.GetString("TPL_Predefined_AccountDeleteConfirmation", resourceCulture);
            }
        }

        public static string TPL_Predefined_ActivateAccount {
            get {
                return ResourceManager.GetString("TPL_Predefined_ActivateAccount", resourceCulture);
            }
        }

        public static string TPL_Predefined_ChangePassword {
            get {
                return ResourceManager.GetString("TPL_Predefined_ChangePassword", resourceCulture);
            }
        }

        public static string TPL_Predefined_ContactUs {
            get {
                return ResourceManager.GetString("TPL_Predefined_ContactUs", resourceCulture);
            }
        }

        public static string TPL_Predefined_LogIn {
            get {
                return ResourceManager.GetString("TPL_Predefined_LogIn", resourceCulture);
            }
        }

        public static string TPL_Predefined_Page {
            get {
                return ResourceManager.GetString("TPL_Predefined_Page", resourceCulture);
            }
        }

        public static string TPL_Predefined_Registration {
            get {
                return ResourceManager.GetString("TPL_Predefined_Registration", resourceCulture);
            }
        }

        public static string TPL_Predefined_RemoveAccount {
            get {
                return ResourceManager.GetString("TPL_Predefined_RemoveAccount", resourceCulture);
            }
        }

        public static string TPL_Predefined_ResetPassword {
            get {
                return ResourceManager.GetString("TPL_Predefined_ResetPassword", resourceCulture);
            }
        }

        public static string TPL_Predefined_ResetPasswordNewPasswordForm {
            get {
                return ResourceManager.GetString("TPL_Predefined_ResetPasswordNewPasswordForm", resourceCulture);
            }
        }

        public static string TPL_Predefined_UserProfile {
            get {
                return ResourceManager.GetString("TPL_Predefined_UserProfile", resourceCulture);
            }
        }

        public static string TPL_Predefined_UserProfileAddresses {
            get {
                return ResourceManager.GetString("TPL_Predefined_UserProfileAddresses", resourceCulture);
            }
        }

        public static string TPL_ReferenceGridTitle {
            get {
                return ResourceManager.GetString("TPL_ReferenceGridTitle", resourceCulture);
            }
        }

        public static string TPL_SaveFailed {
            get {
                return ResourceManager.GetString("TPL_SaveFailed", resourceCulture);
            }
        }

        public static string TPL_SaveSuccessful {
            get {
                return ResourceManager.GetString("TPL_SaveSuccessful", resourceCulture);
            }
        }

        public static string TPL_Tab_Availability {
            get {
                return ResourceManager.GetString("TPL_Tab_Availability", resourceCulture);
            }
        }

        public static string TPL_Tab_Icon {
            get {
                return ResourceManager.GetString("TPL_Tab_Icon", resourceCulture);
            }
        }

        public static string TPL_Tab_Main {
            get {
                return ResourceManager.GetString("TPL_Tab_Main", resourceCulture);
            }
        }

        public static string TPL_Tab_Structure {
            get {
                return ResourceManager.GetString("TPL_Tab_Structure", resourceCulture);
            }
        }

        public static string TPL_TemplateControlAvailability_AlwaysAvailable {
            get {
                return ResourceManager.GetString("TPL_TemplateControlAvailability_AlwaysAvailable", resourceCulture);
            }
        }

        public static string TPL_TemplateControlAvailability_Unavailable {
            get {
                return ResourceManager.GetString("TPL_TemplateControlAvailability_Unavailable", resourceCulture);
            }
        }

        public static string TPL_TemplateControlAvailability_UseTemplateAcl {
            get {
                return ResourceManager.GetString("TPL_TemplateControlAvailability_UseTemplateAcl", resourceCulture);
            }
        }

        public static string TPL_TemplateControlAvailability_UseTreeItemAcl {
            get {
                return ResourceManager.GetString("TPL_TemplateControlAvailability_UseTreeItemAcl", resourceCulture);
            }
        }

        public static string TS_AddFolder {
            get {
                return ResourceManager.GetString("TS_AddFolder", resourceCulture);
            }
        }

        public static string TS_AddPage {
            get {
                return ResourceManager.GetString("TS_AddPage", resourceCulture);
            }
        }

        public static string TS_Edit {
            get {
                return ResourceManager.GetString("TS_Edit", resourceCulture);
            }
        }

        public static string TS_EditFolder {
            get {
                return ResourceManager.GetString("TS_EditFolder", resourceCulture);
            }
        }

        public static string TS_Remove {
            get {
                return ResourceManager.GetString("TS_Remove", resourceCulture);
            }
        }

        public static string TSE_Acion_NoLangs {
            get {
                return ResourceManager.GetString("TSE_Acion_NoLangs", resourceCulture);
            }
        }

        public static string TSE_Action_Languages {
            get {
                return ResourceManager.GetString("TSE_Action_Languages", resourceCulture);
            }
        }

        public static string TSE_Action_Name {
            get {
                return ResourceManager.GetString("TSE_Action_Name", resourceCulture);
            }
        }

        public static string TSE_Action_SettingsCaption {
            get {
                return ResourceManager.GetString("TSE_Action_SettingsCaption", resourceCulture);
            }
        }

        public static string TSE_Action_Type {
            get {
                return ResourceManager.GetString("TSE_Action_Type", resourceCulture);
            }
        }

        public static string TSE_ContentAction_ControlName {
            get {
                return ResourceManager.GetString("TSE_ContentAction_ControlName", resourceCulture);
            }
        }

        public static string TSE_ContentAction_EditMode {
            get {
                return ResourceManager.GetString("TSE_ContentAction_EditMode", resourceCulture);
            }
        }

        public static string TSE_ContentAction_EditMode_Append {
            get {
                return ResourceManager.GetString("TSE_ContentAction_EditMode_Append", resourceCulture);
            }
        }

        public static string TSE_ContentAction_EditMode_Overwrite {
            get {
                return ResourceManager.GetString("TSE_ContentAction_EditMode_Overwrite", resourceCulture);
            }
        }

        public static string TSE_ContentAction_EditMode_Replace {
            get {
                return ResourceManager.GetString("TSE_ContentAction_EditMode_Replace", resourceCulture);
            }
        }

        public static string TSE_ContentAction_NewValue {
            get {
                return ResourceManager.GetString("TSE_ContentAction_NewValue", resourceCulture);
            }
        }

        public static string TSE_ContentAction_OldValue {
            get {
                return ResourceManager.GetString("TSE_ContentAction_OldValue", resourceCulture);
            }
        }

        public static string TSE_ContentAction_Settings {
            get {
                return ResourceManager.GetString("TSE_ContentAction_Settings", resourceCulture);
            }
        }

        public static string TSE_Delete_Failure {
            get {
                return ResourceManager.GetString("TSE_Delete_Failure", resourceCulture);
            }
        }

        public static string TSE_Delete_Success {
            get {
                return ResourceManager.GetString("TSE_Delete_Success", resourceCulture);
            }
        }

        public static string TSE_Name {
            get {
                return ResourceManager.GetString("TSE_Name", resourceCulture);
            }
        }

        public static string TSE_NoTaskSelected {
            get {
                return ResourceManager.GetString("TSE_NoTaskSelected", resourceCulture);
            }
        }

        public static string TSE_PageAction_ActionType {
            get {
                return ResourceManager.GetString("TSE_PageAction_ActionType", resourceCulture);
            }
        }

        public static string TSE_PageAction_Destination {
            get {
                return ResourceManager.GetString("TSE_PageAction_Destination", resourceCulture);
            }
        }

        public static string TSE_PageAction_Destination_Id {
            get {
                return ResourceManager.GetString("TSE_PageAction_Destination_Id", resourceCulture);
            }
        }

        public static string TSE_PageAction_Destination_Name {
            get {
                return ResourceManager.GetString("TSE_PageAction_Destination_Name", resourceCulture);
            }
        }

        public static string TSE_PageAction_PathFormat {
            get {
                return ResourceManager.GetString("TSE_PageAction_PathFormat", resourceCulture);
            }
        }

        public static string TSE_PageAction_Settings {
            get {
                return ResourceManager.GetString("TSE_PageAction_Settings", resourceCulture);
            }
        }

        public static string TSE_PageAction_TargetType {
            get {
                return ResourceManager.GetString("TSE_PageAction_TargetType", resourceCulture);
            }
        }

        public static string TSE_PageAction_Template {
            get {
                return ResourceManager.GetString("TSE_PageAction_Template", resourceCulture);
            }
        }

        public static string TSE_PageAction_Template_Id {
            get {
                return ResourceManager.GetString("TSE_PageAction_Template_Id", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
