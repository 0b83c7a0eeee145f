namespace Obrovio.CMS.Properties {
    public partial class Resources {
        
        public static string SIT_Description {
            get {
                return ResourceManager.GetString("SIT_Description", resourceCulture);
            }
        }
        
        public static string SIT_Disabled {
            get {
                return ResourceManager.GetString("SIT_Disabled", resourceCulture);
            }
        }
        
        public static string SIT_EditButton {
            get {
                return ResourceManager.GetString("SIT_EditButton", resourceCulture);
            }
        }
        
        public static string SIT_EditorNewPageTitle {
            get {
                return ResourceManager.GetString("SIT_EditorNewPageTitle", resourceCulture);
            }
        }
        
        public static string SIT_EditorPageTitle {
            get {
                return ResourceManager.GetString("SIT_EditorPageTitle", resourceCulture);
            }
        }
        
        public static string SIT_Enabled {
            get {
                return ResourceManager.GetString("SIT_Enabled", resourceCulture);
            }
        }
        
        public static string SIT_GADisplayFeatures {
            get {
                return ResourceManager.GetString("SIT_GADisplayFeatures", resourceCulture);
            }
        }
        
        public static string SIT_GAEnabled {
            get {
                return ResourceManager.GetString("SIT_GAEnabled", resourceCulture);
            }
        }
        
        public static string SIT_GATrackingId {
            get {
                return ResourceManager.GetString("SIT_GATrackingId", resourceCulture);
            }
        }
        
        public static string SIT_GeneralSettings {
            get {
                return ResourceManager.GetString("SIT_GeneralSettings", resourceCulture);
            }
        }
        
        public static string SIT_Headers_BasePath {
            get {
                return ResourceManager.GetString("SIT_Headers_BasePath", resourceCulture);
            }
        }
        
        public static string SIT_Headers_Commands {
            get {
                return ResourceManager.GetString("SIT_Headers_Commands", resourceCulture);
            }
        }
        
        public static string SIT_Headers_HomePage {
            get {
                return ResourceManager.GetString("SIT_Headers_HomePage", resourceCulture);
            }
        }
        
        public static string SIT_Headers_HostHeader {
            get {
                return ResourceManager.GetString("SIT_Headers_HostHeader", resourceCulture);
            }
        }
        
        public static string SIT_Headers_Id {
            get {
                return ResourceManager.GetString("SIT_Headers_Id", resourceCulture);
            }
        }
        
        public static string SIT_Headers_Language {
            get {
                return ResourceManager.GetString("SIT_Headers_Language", resourceCulture);
            }
        }
        
        public static string SIT_Headers_Name {
            get {
                return ResourceManager.GetString("SIT_Headers_Name", resourceCulture);
            }
        }
        
        public static string SIT_Headers_Page404 {
            get {
                return ResourceManager.GetString("SIT_Headers_Page404", resourceCulture);
            }
        }
        
        public static string SIT_Headers_Page500 {
            get {
                return ResourceManager.GetString("SIT_Headers_Page500", resourceCulture);
            }
        }
        
        public static string SIT_Headers_SSL {
            get {
                return ResourceManager.GetString("SIT_Headers_SSL", resourceCulture);
            }
        }
        
        public static string SIT_HomePage {
            get {
                return ResourceManager.GetString("SIT_HomePage", resourceCulture);
            }
        }
        
        public static string SIT_HostRedirect {
            get {
                return ResourceManager.GetString("SIT_HostRedirect", resourceCulture);
            }
        }
        
        public static string SIT_Icon {
            get {
                return ResourceManager.GetString("SIT_Icon", resourceCulture);
            }
        }
        
        public static string SIT_IconPreview {
            get {
                return ResourceManager.GetString("SIT_IconPreview", resourceCulture);
            }
        }
        
        public static string SIT_LanguageSelection {
            get {
                return ResourceManager.GetString("SIT_LanguageSelection", resourceCulture);
            }
        }
        
        public static string SIT_LanguageSettings {
            get {
                return ResourceManager.GetString("SIT_LanguageSettings", resourceCulture);
            }
        }
        
        public static string SIT_MasterPage {
            get {
                return ResourceManager.GetString("SIT_MasterPage", resourceCulture);
            }
        }
        
        public static string SIT_MetaListEmpty {
            get {
                return ResourceManager.GetString("SIT_MetaListEmpty", resourceCulture);
            }
        }
        
        public static string SIT_MetaName {
            get {
                return ResourceManager.GetString("SIT_MetaName", resourceCulture);
            }
        }
        
        public static string SIT_MetaSection {
            get {
                return ResourceManager.GetString("SIT_MetaSection", resourceCulture);
            }
        }
        
        public static string SIT_MetaValue {
            get {
                return ResourceManager.GetString("SIT_MetaValue", resourceCulture);
            }
        }
        
        public static string SIT_Name {
            get {
                return ResourceManager.GetString("SIT_Name", resourceCulture);
            }
        }
        
        public static string SIT_NotSaved {
            get {
                return ResourceManager.GetString("SIT_NotSaved", resourceCulture);
            }
        }
        
        public static string SIT_Page403 {
            get {
                return ResourceManager.GetString("SIT_Page403", resourceCulture);
            }
        }
        
        public static string SIT_Page404 {
            get {
                return ResourceManager.GetString("SIT_Page404", resourceCulture);
            }
        }
        
        public static string SIT_Page500 {
            get {
                return ResourceManager.GetString("SIT_Page500", resourceCulture);
            }
        }
        
        public static string SIT_Path {
            get {
                return ResourceManager.GetString("SIT_Path", resourceCulture);
            }
        }
        
        public static string SIT_PathsSettings {
            get {
                return ResourceManager.GetString("SIT_PathsSettings", resourceCulture);
            }
        }
        
        public static string SIT_RedirectMode_Disabled {
            get {
                return ResourceManager.GetString("SIT_RedirectMode_Disabled", resourceCulture);
            }
        }
        
        public static string SIT_RedirectMode_RedirectToCustom {
            get {
                return ResourceManager.GetString("SIT_RedirectMode_RedirectToCustom", resourceCulture);
            }
        }
        
        public static string SIT_RedirectMode_RedirectToDefault {
            get {
                return ResourceManager.GetString("SIT_RedirectMode_RedirectToDefault", resourceCulture);
            }
        }
        
        public static string SIT_RedirectType_Gone {
            get {
                return ResourceManager.GetString("SIT_RedirectType_Gone", resourceCulture);
            }
        }
        
        public static string SIT_RedirectType_PermanentRedirect {
            get {
                return ResourceManager.GetString("SIT_RedirectType_PermanentRedirect", resourceCulture);
            }
        }
        
        public static string SIT_RedirectType_PermanentRedirectContinue {
            get {
                return ResourceManager.GetString("SIT_RedirectType_PermanentRedirectContinue", resourceCulture);
            }
        }
        
        public static string SIT_RedirectType_Redirect {
            get {
                return ResourceManager.GetString("SIT_RedirectType_Redirect", resourceCulture);
            }
        }
        
        public static string SIT_RedirectType_TemporaryRedirectContinue {
            get {
                return ResourceManager.GetString("SIT_RedirectType_TemporaryRedirectContinue", resourceCulture);
            }
        }
        
        public static string SIT_Req_Name {
            get {
                return ResourceManager.GetString("SIT_Req_Name", resourceCulture);
            }
        }
        
        public static string SIT_Req_Path {
            get {
                return ResourceManager.GetString("SIT_Req_Path", resourceCulture);
            }
        }
        
        public static string SIT_RobotsAllowIndexing {
            get {
                return ResourceManager.GetString("SIT_RobotsAllowIndexing", resourceCulture);
            }
        }
        
        public static string SIT_RobotsCustom {
            get {
                return ResourceManager.GetString("SIT_RobotsCustom", resourceCulture);
            }
        }
        
        public static string SIT_RobotsMode {
            get {
                return ResourceManager.GetString("SIT_RobotsMode", resourceCulture);
            }
        }
        
        public static string SIT_RobotsSection {
            get {
                return ResourceManager.GetString("SIT_RobotsSection", resourceCulture);
            }
        }
        
        public static string SIT_Saved {
            get {
                return ResourceManager.GetString("SIT_Saved", resourceCulture);
            }
        }
        
        public static string SIT_SiteFeatureMode_Auto {
            get {
                return ResourceManager.GetString("SIT_SiteFeatureMode_Auto", resourceCulture);
            }
        }
        
        public static string SIT_SiteFeatureMode_Disabled {
            get {
                return ResourceManager.GetString("SIT_SiteFeatureMode_Disabled", resourceCulture);
            }
        }
        
        public static string SIT_SiteFeatureMode_Manual {
            get {
                return ResourceManager.GetString("SIT_SiteFeatureMode_Manual", resourceCulture);
            }
        }
        
        public static string SIT_SiteLanguageSelection_1 {
            get {
                return ResourceManager.GetString("SIT_SiteLanguageSelection_1", resourceCulture);
            }
        }
        
        public static string SIT_SiteLanguageSelection_16 {
            get {
                return ResourceManager.GetString("SIT_SiteLanguageSelection_16", resourceCulture);
            }
        }
        
        public static string SIT_SiteLanguageSelection_2 {
            get {
                return ResourceManager.GetString("SIT_SiteLanguageSelection_2", resourceCulture);
            }
        }
        
        public static string SIT_SiteLanguageSelection_32 {
            get {
                return ResourceManager.GetString("SIT_SiteLanguageSelection_32", resourceCulture);
            }
        }
        
        public static string SIT_SiteLanguageSelection_4 {
            get {
                return ResourceManager.GetString("SIT_SiteLanguageSelection_4", resourceCulture);
            }
        }
        
        public static string SIT_SiteLanguageSelection_8 {
            get {
                return ResourceManager.GetString("SIT_SiteLanguageSelection_8", resourceCulture);
            }
        }
        
        public static string SIT_SitemapCustomXML {
            get {
                return ResourceManager.GetString("SIT_SitemapCustomXML", resourceCulture);
            }
        }
        
        public static string SIT_SitemapMode {
            get {
                return ResourceManager.GetString("SIT_SitemapMode", resourceCulture);
            }
        }
        
        public static string SIT_SitemapPath {
            get {
                return ResourceManager.GetString("SIT_SitemapPath", resourceCulture);
            }
        }
        
        public static string SIT_SitemapSection {
            get {
                return ResourceManager.GetString("SIT_SitemapSection", resourceCulture);
            }
        }
        
        public static string SIT_SSLDisabled {
            get {
                return ResourceManager.GetString("SIT_SSLDisabled", resourceCulture);
            }
        }
        
        public static string SIT_SupportSSL {
            get {
                return ResourceManager.GetString("SIT_SupportSSL", resourceCulture);
            }
        }
        
        public static string SIT_Title {
            get {
                return ResourceManager.GetString("SIT_Title", resourceCulture);
            }
        }
        
        public static string SLI_Options_Animation {
            get {
                return ResourceManager.GetString("SLI_Options_Animation", resourceCulture);
            }
        }
        
        public static string SLI_Options_Animation_BoxColumns {
            get {
                return ResourceManager.GetString("SLI_Options_Animation_BoxColumns", resourceCulture);
            }
        }
        
        public static string SLI_Options_Animation_BoxRows {
            get {
                return ResourceManager.GetString("SLI_Options_Animation_BoxRows", resourceCulture);
            }
        }
        
        public static string SLI_Options_Animation_Effect {
            get {
                return ResourceManager.GetString("SLI_Options_Animation_Effect", resourceCulture);
            }
        }
        
        public static string SLI_Options_Animation_PauseTime {
            get {
                return ResourceManager.GetString("SLI_Options_Animation_PauseTime", resourceCulture);
            }
        }
        
        public static string SLI_Options_Animation_Slices {
            get {
                return ResourceManager.GetString("SLI_Options_Animation_Slices", resourceCulture);
            }
        }
        
        public static string SLI_Options_Animation_TranSpeed {
            get {
                return ResourceManager.GetString("SLI_Options_Animation_TranSpeed", resourceCulture);
            }
        }
        
        public static string SLI_Options_ClientAfterLoad {
            get {
                return ResourceManager.GetString("SLI_Options_ClientAfterLoad", resourceCulture);
            }
        }
        
        public static string SLI_Options_ClientFunctions {
            get {
                return ResourceManager.GetString("SLI_Options_ClientFunctions", resourceCulture);
            }
        }
        
        public static string SLI_Options_ClientOnAfterChange {
            get {
                return ResourceManager.GetString("SLI_Options_ClientOnAfterChange", resourceCulture);
            }
        }
        
        public static string SLI_Options_ClientOnBeforeChange {
            get {
                return ResourceManager.GetString("SLI_Options_ClientOnBeforeChange", resourceCulture);
            }
        }
        
        public static string SLI_Options_ClientOnLastSlide {
            get {
                return ResourceManager.GetString("SLI_Options_ClientOnLastSlide", resourceCulture);
            }
        }
        
        public static string SLI_Options_ClientOnSlideshowEnd {
            get {
                return ResourceManager.GetString("SLI_Options_ClientOnSlideshowEnd", resourceCulture);
            }
        }
        
        public static string SLI_Options_Navigation {
            get {
                return ResourceManager.GetString("SLI_Options_Navigation", resourceCulture);
            }
        }
        
        public static string SLI_Options_Navigation_123 {
            get {
                return ResourceManager.GetString("SLI_Options_Navigation_123", resourceCulture);
            }
        }
        
        public static string SLI_Options_Navigation_NavHide {
            get {
                return ResourceManager.GetString("SLI_Options_Navigation_NavHide", resourceCulture);
            }
        }
        
        public static string SLI_Options_Navigation_NextPrev {
            get {
                return ResourceManager.GetString("SLI_Options_Navigation_NextPrev", resourceCulture);
            }
        }
        
        public static string SLI_Options_Navigation_NextTxt {
            get {
                return ResourceManager.GetString("SLI_Options_Navigation_NextTxt", resourceCulture);
            }
        }
        
        public static string SLI_Options_Navigation_PrevTxt {
            get {
                return ResourceManager.GetString("SLI_Options_Navigation_PrevTxt", resourceCulture);
            }
        }
        
        public static string SLI_Options_Navigation_UseThumbs {
            get {
                return ResourceManager.GetString("SLI_Options_Navigation_UseThumbs", resourceCulture);
            }
        }
        
        public static string SLI_Options_SlideShow {
            get {
                return ResourceManager.GetString("SLI_Options_SlideShow", resourceCulture);
            }
        }
        
        public static string SLI_Options_SlideShow_Manual {
            get {
                return ResourceManager.GetString("SLI_Options_SlideShow_Manual", resourceCulture);
            }
        }
        
        public static string SLI_Options_SlideShow_Random {
            get {
                return ResourceManager.GetString("SLI_Options_SlideShow_Random", resourceCulture);
            }
        }
        
        public static string SLI_Options_SlideShow_StartingSlide {
            get {
                return ResourceManager.GetString("SLI_Options_SlideShow_StartingSlide", resourceCulture);
            }
        }
        
        public static string SLI_Options_SlideShow_StopWhileHoover {
            get {
                return ResourceManager.GetString("SLI_Options_SlideShow_StopWhileHoover", resourceCulture);
            }
        }
        
        public static string SLI_Options_Theme {
            get {
                return ResourceManager.GetString("SLI_Options_Theme", resourceCulture);
            }
        }
        
        public static string SLI_Options_Theme_Combo {
            get {
                return ResourceManager.GetString("SLI_Options_Theme_Combo", resourceCulture);
            }
        }
        
        public static string SLT_DisplayKey {
            get {
                return ResourceManager.GetString("SLT_DisplayKey", resourceCulture);
            }
        }
        
        public static string SLT_ListSelector {
            get {
                return ResourceManager.GetString("SLT_ListSelector", resourceCulture);
            }
        }
        
        public static string SLT_SitemapListItemType_Baner {
            get {
                return ResourceManager.GetString("SLT_SitemapListItemType_Baner", resourceCulture);
            }
        }
        
        public static string SLT_SitemapListItemType_Headline {
            get {
                return ResourceManager.GetString("SLT_SitemapListItemType_Headline", resourceCulture);
            }
        }
        
        public static string SLT_SitemapListItemType_Index {
            get {
                return ResourceManager.GetString("SLT_SitemapListItemType_Index", resourceCulture);
            }
        }
        
        public static string SLT_SitemapListItemType_Keywords {
            get {
                return ResourceManager.GetString("SLT_SitemapListItemType_Keywords", resourceCulture);
            }
        }
        
        public static string SLT_SitemapListItemType_LinkTreeItemId {
            get {
                return ResourceManager.GetString("SLT_SitemapListItemType_LinkTreeItemId", resourceCulture);
            }
        }
        
        public static string SLT_SitemapListItemType_Name {
            get {
                return ResourceManager.GetString("SLT_SitemapListItemType_Name", resourceCulture);
            }
        }
        
        public static string SLT_SitemapListItemType_PathString {
            get {
                return ResourceManager.GetString("SLT_SitemapListItemType_PathString", resourceCulture);
            }
        }
        
        public static string SLT_SitemapListItemType_SiteMapId {
            get {
                return ResourceManager.GetString("SLT_SitemapListItemType_SiteMapId", resourceCulture);
            }
        }
        
        public static string SLT_SitemapListItemType_SiteMapItemId {
            get {
                return ResourceManager.GetString("SLT_SitemapListItemType_SiteMapItemId", resourceCulture);
            }
        }
        
        public static string SLT_SitemapListItemType_Text {
            get {
                return ResourceManager.GetString("SLT_SitemapListItemType_Text", resourceCulture);
            }
        }
        
        public static string SLT_SitemapListItemType_TreeItemHref {
            get {
                return ResourceManager.GetString("SLT_SitemapListItemType_TreeItemHref", resourceCulture);
            }
        }
        
        public static string SLT_ValueKey {
            get {
                return ResourceManager.GetString("SLT_ValueKey", resourceCulture);
            }
        }
        
        public static string SMI_AjaxLoadingPanel {
            get {
                return ResourceManager.GetString("SMI_AjaxLoadingPanel", resourceCulture);
            }
        }
        
        public static string SMI_ConfirmDelete {
            get {
                return ResourceManager.GetString("SMI_ConfirmDelete", resourceCulture);
            }
        }
        
        public static string SMI_ConfirmDelete_NoReferences {
            get {
                return ResourceManager.GetString("SMI_ConfirmDelete_NoReferences", resourceCulture);
            }
        }
        
        public static string SMI_ConfirmDeleteWindowTitle {
            get {
                return ResourceManager.GetString("SMI_ConfirmDeleteWindowTitle", resourceCulture);
            }
        }
        
        public static string SMI_DeleteConfirmation {
            get {
                return ResourceManager.GetString("SMI_DeleteConfirmation", resourceCulture);
            }
        }
        
        public static string SMI_Deleted {
            get {
                return ResourceManager.GetString("SMI_Deleted", resourceCulture);
            }
        }
        
        public static string SMI_Grid_Control {
            get {
                return ResourceManager.GetString("SMI_Grid_Control", resourceCulture);
            }
        }
        
        public static string SMI_Grid_Lang {
            get {
                return ResourceManager.GetString("SMI_Grid_Lang", resourceCulture);
            }
        }
        
        public static string SMI_Grid_Title {
            get {
                return ResourceManager.GetString("SMI_Grid_Title", resourceCulture);
            }
        }
        
        public static string SMI_Grid_URL {
            get {
                return ResourceManager.GetString("SMI_Grid_URL", resourceCulture);
            }
        }
        
        public static string SMI_NotDeleted {
            get {
                return ResourceManager.GetString("SMI_NotDeleted", resourceCulture);
            }
        }
        
        public static string SMI_NotSaved {
            get {
                return ResourceManager.GetString("SMI_NotSaved", resourceCulture);
            }
        }
        
        public static string SMI_OpenHistoryWindowTitle {
            get {
                return ResourceManager.GetString("SMI_OpenHistoryWindowTitle", resourceCulture);
            }
        }
        
        public static string SMI_Options_CustomSelectedItemCSSName {
            get {
                return ResourceManager.GetString("SMI_Options_CustomSelectedItemCSSName", resourceCulture);
            }
        }
        
        public static string SMI_Options_HideWhenEmpty {
            get {
                return ResourceManager.GetString("SMI_Options_HideWhenEmpty", resourceCulture);
            }
        }
        
        public static string SMI_Options_SelectCurrentUrl {
            get {
                return ResourceManager.GetString("SMI_Options_SelectCurrentUrl", resourceCulture);
            }
        }
        
        public static string SMI_Preview {
            get {
                return ResourceManager.GetString("SMI_Preview", resourceCulture);
            }
        }
        
        public static string SMI_ReferenceGridTitle {
            get {
                return ResourceManager.GetString("SMI_ReferenceGridTitle", resourceCulture);
            }
        }
        
        public static string SMI_Saved {
            get {
                return ResourceManager.GetString("SMI_Saved", resourceCulture);
            }
        }
        
        public static string SMI_SDeleteConfirmation {
            get {
                return ResourceManager.GetString("SMI_SDeleteConfirmation", resourceCulture);
            }
        }
        
        public static string SMI_Title {
            get {
                return ResourceManager.GetString("SMI_Title", resourceCulture);
            }
        }
        
        public static string SMI_treeItems_Delete {
            get {
                return ResourceManager.GetString("SMI_treeItems_Delete", resourceCulture);
            }
        }
        
        public static string SMI_treeItems_NewFolder {
            get {
                return ResourceManager.GetString("SMI_treeItems_NewFolder", resourceCulture);
            }
        }
        
        public static string SMI_treeItems_NewItem {
            get {
                return ResourceManager.GetString("SMI_treeItems_NewItem", resourceCulture);
            }
        }
        
        public static string SMI_treeItems_Rename {
            get {
                return ResourceManager.GetString("SMI_treeItems_Rename", resourceCulture);
            }
        }
        
        public static string SMI_txtName_EmptyMessage {
            get {
                return ResourceManager.GetString("SMI_txtName_EmptyMessage", resourceCulture);
            }
        }
        
        public static string SMI_Visible {
            get {
                return ResourceManager.GetString("SMI_Visible", resourceCulture);
            }
        }
        
        public static string STA_Caption {
            get {
                return ResourceManager.GetString("STA_Caption", resourceCulture);
            }
        }
        
        public static string STA_Content {
            get {
                return ResourceManager.GetString("STA_Content", resourceCulture);
            }
        }
        
        public static string STA_Languages {
            get {
                return ResourceManager.GetString("STA_Languages", resourceCulture);
            }
        }
        
        public static string STA_Overview {
            get {
                return ResourceManager.GetString("STA_Overview", resourceCulture);
            }
        }
        
        public static string STA_SitesPopularity {
            get {
                return ResourceManager.GetString("STA_SitesPopularity", resourceCulture);
            }
        }
        
        public static string TI_ACLWindowTitle {
            get {
                return ResourceManager.GetString("TI_ACLWindowTitle", resourceCulture);
            }
        }
        
        public static string TI_AddFolder {
            get {
                return ResourceManager.GetString("TI_AddFolder", resourceCulture);
            }
        }
        
        public static string TI_AddNew {
            get {
                return ResourceManager.GetString("TI_AddNew", resourceCulture);
            }
        }
        
        public static string TI_AddPage {
            get {
                return ResourceManager.GetString("TI_AddPage", resourceCulture);
            }
        }
        
        public static string TI_AttachmentsButton {
            get {
                return ResourceManager.GetString("TI_AttachmentsButton", resourceCulture);
            }
        }
        
        public static string TI_AvailableLanguages {
            get {
                return ResourceManager.GetString("TI_AvailableLanguages", resourceCulture);
            }
        }
        
        public static string TI_ChangeSettingsDenied {
            get {
                return ResourceManager.GetString("TI_ChangeSettingsDenied", resourceCulture);
            }
        }
        
        public static string TI_ComponentName {
            get {
                return ResourceManager.GetString("TI_ComponentName", resourceCulture);
            }
        }
        
        public static string TI_ComponentName_Empty {
            get {
                return ResourceManager.GetString("TI_ComponentName_Empty", resourceCulture);
            }
        }
        
        public static string TI_ConfirmDelete {
            get {
                return ResourceManager.GetString("TI_ConfirmDelete", resourceCulture);
            }
        }
        
        public static string TI_ConfirmDelete_NoReferences {
            get {
                return ResourceManager.GetString("TI_ConfirmDelete_NoReferences", resourceCulture);
            }
        }
        
        public static string TI_ConfirmDeleteGridCaption {
            get {
                return ResourceManager.GetString("TI_ConfirmDeleteGridCaption", resourceCulture);
            }
        }
        
        public static string TI_ConfirmDeleteWindowTitle {
            get {
                return ResourceManager.GetString("TI_ConfirmDeleteWindowTitle", resourceCulture);
            }
        }
        
        public static string TI_CurrentItemPath {
            get {
                return ResourceManager.GetString("TI_CurrentItemPath", resourceCulture);
            }
        }
        
        public static string TI_DefaultPage {
            get {
                return ResourceManager.GetString("TI_DefaultPage", resourceCulture);
            }
        }
        
        public static string TI_Deleted {
            get {
                return ResourceManager.GetString("TI_Deleted", resourceCulture);
            }
        }
        
        public static string TI_Description {
            get {
                return ResourceManager.GetString("TI_Description", resourceCulture);
            }
        }
        
        public static string TI_Description_Empty {
            get {
                return ResourceManager.GetString("TI_Description_Empty", resourceCulture);
            }
        }
        
        public static string TI_Edit {
            get {
                return ResourceManager.GetString("TI_Edit", resourceCulture);
            }
        }
        
        public static string TI_EditFolder {
            get {
                return ResourceManager.GetString("TI_EditFolder", resourceCulture);
            }
        }
        
        public static string TI_EditPage {
            get {
                return ResourceManager.GetString("TI_EditPage", resourceCulture);
            }
        }
        
        public static string TI_ExportToXmlButton {
            get {
                return ResourceManager.GetString("TI_ExportToXmlButton", resourceCulture);
            }
        }
        
        public static string TI_FolderTemplate {
            get {
                return ResourceManager.GetString("TI_FolderTemplate", resourceCulture);
            }
        }
        
        public static string TI_FV_ContextMenuCopy {
            get {
                return ResourceManager.GetString("TI_FV_ContextMenuCopy", resourceCulture);
            }
        }
        
        public static string TI_FV_ContextMenuDelete {
            get {
                return ResourceManager.GetString("TI_FV_ContextMenuDelete", resourceCulture);
            }
        }
        
        public static string TI_FV_ContextMenuEdit {
            get {
                return ResourceManager.GetString("TI_FV_ContextMenuEdit", resourceCulture);
            }
        }
        
        public static string TI_FV_ContextMenuMakeDefault {
            get {
                return ResourceManager.GetString("TI_FV_ContextMenuMakeDefault", resourceCulture);
            }
        }
        
        public static string TI_FV_ContextMenuMove {
            get {
                return ResourceManager.GetString("TI_FV_ContextMenuMove", resourceCulture);
            }
        }
        
        public static string TI_FV_ContextMenuNewFolder {
            get {
                return ResourceManager.GetString("TI_FV_ContextMenuNewFolder", resourceCulture);
            }
        }
        
        public static string TI_FV_ContextMenuNewPage {
            get {
                return ResourceManager.GetString("TI_FV_ContextMenuNewPage", resourceCulture);
            }
        }
        
        public static string TI_FV_ContextMenuSecurity {
            get {
                return ResourceManager.GetString("TI_FV_ContextMenuSecurity", resourceCulture);
            }
        }
        
        public static string TI_FV_ContextMenuSettings {
            get {
                return ResourceManager.GetString("TI_FV_ContextMenuSettings", resourceCulture);
            }
        }
        
        public static string TI_FV_DateMod {
            get {
                return ResourceManager.GetString("TI_FV_DateMod", resourceCulture);
            }
        }
        
        public static string TI_FV_Days {
            get {
                return ResourceManager.GetString("TI_FV_Days", resourceCulture);
            }
        }
        
        public static string TI_FV_DefaultPage {
            get {
                return ResourceManager.GetString("TI_FV_DefaultPage", resourceCulture);
            }
        }
        
        public static string TI_FV_DeleteConfirmation {
            get {
                return ResourceManager.GetString("TI_FV_DeleteConfirmation", resourceCulture);
            }
        }
        
        public static string TI_FV_DeleteMultipleConfirmation {
            get {
                return ResourceManager.GetString("TI_FV_DeleteMultipleConfirmation", resourceCulture);
            }
        }
        
        public static string TI_FV_DeleteSingleConfirmation {
            get {
                return ResourceManager.GetString("TI_FV_DeleteSingleConfirmation", resourceCulture);
            }
        }
        
        public static string TI_FV_FilterEmptyTxt {
            get {
                return ResourceManager.GetString("TI_FV_FilterEmptyTxt", resourceCulture);
            }
        }
        
        public static string TI_FV_Hours {
            get {
                return ResourceManager.GetString("TI_FV_Hours", resourceCulture);
            }
        }
        
        public static string TI_FV_ID {
            get {
                return ResourceManager.GetString("TI_FV_ID", resourceCulture);
            }
        }
        
        public static string TI_FV_Months {
            get {
                return ResourceManager.GetString("TI_FV_Months", resourceCulture);
            }
        }
        
        public static string TI_FV_Path {
            get {
                return ResourceManager.GetString("TI_FV_Path", resourceCulture);
            }
        }
        
        public static string TI_FV_SearchDateBetween {
            get {
                return ResourceManager.GetString("TI_FV_SearchDateBetween", resourceCulture);
            }
        }
        
        public static string TI_FV_SearchDateNotOlder {
            get {
                return ResourceManager.GetString("TI_FV_SearchDateNotOlder", resourceCulture);
            }
        }
        
        public static string TI_FV_SearchInTemplates {
            get {
                return ResourceManager.GetString("TI_FV_SearchInTemplates", resourceCulture);
            }
        }
        
        public static string TI_FV_SearchPagesContent {
            get {
                return ResourceManager.GetString("TI_FV_SearchPagesContent", resourceCulture);
            }
        }
        
        public static string TI_FV_SearchPanelLabel {
            get {
                return ResourceManager.GetString("TI_FV_SearchPanelLabel", resourceCulture);
            }
        }
        
        public static string TI_FV_SearchTxt {
            get {
                return ResourceManager.GetString("TI_FV_SearchTxt", resourceCulture);
            }
        }
        
        public static string TI_FV_SearchWholeSite {
            get {
                return ResourceManager.GetString("TI_FV_SearchWholeSite", resourceCulture);
            }
        }
        
        public static string TI_FV_Title {
            get {
                return ResourceManager.GetString("TI_FV_Title", resourceCulture);
            }
        }
        
        public static string TI_GalleryButton {
            get {
                return ResourceManager.GetString("TI_GalleryButton", resourceCulture);
            }
        }
        
        public static string TI_grid_CtrlId {
            get {
                return ResourceManager.GetString("TI_grid_CtrlId", resourceCulture);
            }
        }
        
        public static string TI_grid_CtrlValue {
            get {
                return ResourceManager.GetString("TI_grid_CtrlValue", resourceCulture);
            }
        }
        
        public static string TI_grid_ItemTitle {
            get {
                return ResourceManager.GetString("TI_grid_ItemTitle", resourceCulture);
            }
        }
        
        public static string TI_grid_ItemType {
            get {
                return ResourceManager.GetString("TI_grid_ItemType", resourceCulture);
            }
        }
        
        public static string TI_grid_Language {
            get {
                return ResourceManager.GetString("TI_grid_Language", resourceCulture);
            }
        }
        
        public static string TI_History_Ctrl {
            get {
                return ResourceManager.GetString("TI_History_Ctrl", resourceCulture);
            }
        }
        
        public static string TI_History_Date {
            get {
                return ResourceManager.GetString("TI_History_Date", resourceCulture);
            }
        }
        
        public static string TI_History_Empty {
            get {
                return ResourceManager.GetString("TI_History_Empty", resourceCulture);
            }
        }
        
        public static string TI_History_Language {
            get {
                return ResourceManager.GetString("TI_History_Language", resourceCulture);
            }
        }
        
        public static string TI_History_Modification {
            get {
                return ResourceManager.GetString("TI_History_Modification", resourceCulture);
            }
        }
        
        public static string TI_History_User {
            get {
                return ResourceManager.GetString("TI_History_User", resourceCulture);
            }
        }
        
        public static string TI_History_UserId {
            get {
                return ResourceManager.GetString("TI_History_UserId", resourceCulture);
            }
        }
        
        public static string TI_HistoryButton {
            get {
                return ResourceManager.GetString("TI_HistoryButton", resourceCulture);
            }
        }
        
        public static string TI_HistoryGrid_Caption {
            get {
                return ResourceManager.GetString("TI_HistoryGrid_Caption", resourceCulture);
            }
        }
        
        public static string TI_HistoryWindow {
            get {
                return ResourceManager.GetString("TI_HistoryWindow", resourceCulture);
            }
        }
        
        public static string TI_IconPath {
            get {
                return ResourceManager.GetString("TI_IconPath", resourceCulture);
            }
        }
    }
}
