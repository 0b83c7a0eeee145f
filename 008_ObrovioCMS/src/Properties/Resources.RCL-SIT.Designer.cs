namespace Obrovio.CMS.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to Site cannot be deleted because it is used as a cross-site link target on {0}site tree items..
        /// </summary>
        public static string RCL_SiteDeleteError {
            get {
                return ResourceManager.GetString("RCL_SiteDeleteError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Template cannot be deleted because it is still bound by {0} page template instances..
        /// </summary>
        public static string RCL_TemplateDeleteError {
            get {
                return ResourceManager.GetString("RCL_TemplateDeleteError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item restore failed because attachments can not be restored without reparenting.
        /// </summary>
        public static string RCL_TreeItemRestore_AttachmentsNeedReparenting {
            get {
                return ResourceManager.GetString("RCL_TreeItemRestore_AttachmentsNeedReparenting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal link manager.
        /// </summary>
        public static string RE_InternalLinkManager {
            get {
                return ResourceManager.GetString("RE_InternalLinkManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CMS Rich Editor.
        /// </summary>
        public static string RE_RichEditor {
            get {
                return ResourceManager.GetString("RE_RichEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save and close.
        /// </summary>
        public static string RE_SaveAndClose {
            get {
                return ResourceManager.GetString("RE_SaveAndClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rich editor.
        /// </summary>
        public static string RE_WindowTitle {
            get {
                return ResourceManager.GetString("RE_WindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access denied.
        /// </summary>
        public static string SEC_AccessDenied {
            get {
                return ResourceManager.GetString("SEC_AccessDenied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You don&apos;t have required permissions to access this resource.
        /// </summary>
        public static string SEC_AccessDeniedInfo {
            get {
                return ResourceManager.GetString("SEC_AccessDeniedInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Account security.
        /// </summary>
        public static string SEC_AccountSecurity {
            get {
                return ResourceManager.GetString("SEC_AccountSecurity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Avaible login systems.
        /// </summary>
        public static string SEC_AccSec_AvaibleLoginSystemsViewEnabled {
            get {
                return ResourceManager.GetString("SEC_AccSec_AvaibleLoginSystemsViewEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable password reset.
        /// </summary>
        public static string SEC_AccSec_EnablePasswordReset {
            get {
                return ResourceManager.GetString("SEC_AccSec_EnablePasswordReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Google recaptcha secret key.
        /// </summary>
        public static string SEC_AccSec_GoogleRecaptchaSecretKey {
            get {
                return ResourceManager.GetString("SEC_AccSec_GoogleRecaptchaSecretKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max invalid password attempts.
        /// </summary>
        public static string SEC_AccSec_MaxInvalidPasswordAttempts {
            get {
                return ResourceManager.GetString("SEC_AccSec_MaxInvalidPasswordAttempts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max password age (days).
        /// </summary>
        public static string SEC_AccSec_MaxPasswordAgeDays {
            get {
                return ResourceManager.GetString("SEC_AccSec_MaxPasswordAgeDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max token requests.
        /// </summary>
        public static string SEC_AccSec_MaxTokenRequests {
            get {
                return ResourceManager.GetString("SEC_AccSec_MaxTokenRequests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum required lower case characters.
        /// </summary>
        public static string SEC_AccSec_MinRequiredLowerCaseCharacters {
            get {
                return ResourceManager.GetString("SEC_AccSec_MinRequiredLowerCaseCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum required non alphanumeric characters.
        /// </summary>
        public static string SEC_AccSec_MinRequiredNonAlphanumericCharacters {
            get {
                return ResourceManager.GetString("SEC_AccSec_MinRequiredNonAlphanumericCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum required numeric characters.
        /// </summary>
        public static string SEC_AccSec_MinRequiredNumericCharacters {
            get {
                return ResourceManager.GetString("SEC_AccSec_MinRequiredNumericCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum required password length.
        /// </summary>
        public static string SEC_AccSec_MinRequiredPasswordLength {
            get {
                return ResourceManager.GetString("SEC_AccSec_MinRequiredPasswordLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum required upper case characters.
        /// </summary>
        public static string SEC_AccSec_MinRequiredUpperCaseCharacters {
            get {
                return ResourceManager.GetString("SEC_AccSec_MinRequiredUpperCaseCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password attempt window (seconds).
        /// </summary>
        public static string SEC_AccSec_PasswordAttemptWindow {
            get {
                return ResourceManager.GetString("SEC_AccSec_PasswordAttemptWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password reset requires Google Recaptcha.
        /// </summary>
        public static string SEC_AccSec_PasswordResetRequiresGoogleRecaptcha {
            get {
                return ResourceManager.GetString("SEC_AccSec_PasswordResetRequiresGoogleRecaptcha", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password strength regular expression.
        /// </summary>
        public static string SEC_AccSec_PasswordStrengthRegularExpression {
            get {
                return ResourceManager.GetString("SEC_AccSec_PasswordStrengthRegularExpression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requires question and answer.
        /// </summary>
        public static string SEC_AccSec_RequiresQuestionAndAnswer {
            get {
                return ResourceManager.GetString("SEC_AccSec_RequiresQuestionAndAnswer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requires unique e-mail.
        /// </summary>
        public static string SEC_AccSec_RequiresUniqueEmail {
            get {
                return ResourceManager.GetString("SEC_AccSec_RequiresUniqueEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requires unique mobile phone.
        /// </summary>
        public static string SEC_AccSec_RequiresUniqueMobilePhone {
            get {
                return ResourceManager.GetString("SEC_AccSec_RequiresUniqueMobilePhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Token authorization enabled.
        /// </summary>
        public static string SEC_AccSec_TokenAuthorizationEnabled {
            get {
                return ResourceManager.GetString("SEC_AccSec_TokenAuthorizationEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Token requests window (minutes).
        /// </summary>
        public static string SEC_AccSec_TokenRequestsWindow {
            get {
                return ResourceManager.GetString("SEC_AccSec_TokenRequestsWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logon.
        /// </summary>
        public static string SEC_Auth_Login_Title {
            get {
                return ResourceManager.GetString("SEC_Auth_Login_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logout.
        /// </summary>
        public static string SEC_Auth_Logout_Title {
            get {
                return ResourceManager.GetString("SEC_Auth_Logout_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You didn&apos;t enter the right code. Please try again.
        /// </summary>
        public static string SEC_CaptchaLogin_Error {
            get {
                return ResourceManager.GetString("SEC_CaptchaLogin_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the code above.
        /// </summary>
        public static string SEC_CaptchaLogin_Label {
            get {
                return ResourceManager.GetString("SEC_CaptchaLogin_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh code.
        /// </summary>
        public static string SEC_CaptchaLogin_Refresh {
            get {
                return ResourceManager.GetString("SEC_CaptchaLogin_Refresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application DOS prevention.
        /// </summary>
        public static string SEC_DOS {
            get {
                return ResourceManager.GetString("SEC_DOS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application DOS preventer enabled.
        /// </summary>
        public static string SEC_DOS_ApplicationDOSPreventerEnabled {
            get {
                return ResourceManager.GetString("SEC_DOS_ApplicationDOSPreventerEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum hit info seconds age.
        /// </summary>
        public static string SEC_DOS_MaxHitInfoSecondsAge {
            get {
                return ResourceManager.GetString("SEC_DOS_MaxHitInfoSecondsAge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum IP requests per second.
        /// </summary>
        public static string SEC_DOS_MaxIPRequestsPerSecond {
            get {
                return ResourceManager.GetString("SEC_DOS_MaxIPRequestsPerSecond", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum session requests per second.
        /// </summary>
        public static string SEC_DOS_MaxSessionRequestsPerSecond {
            get {
                return ResourceManager.GetString("SEC_DOS_MaxSessionRequestsPerSecond", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prevent session hijacking.
        /// </summary>
        public static string SEC_DOS_PreventSessionHijacking {
            get {
                return ResourceManager.GetString("SEC_DOS_PreventSessionHijacking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requests between cache clear.
        /// </summary>
        public static string SEC_DOS_RequestsBetweenCacheClear {
            get {
                return ResourceManager.GetString("SEC_DOS_RequestsBetweenCacheClear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Seconds between cache clear.
        /// </summary>
        public static string SEC_DOS_SecondsBetweenCacheClear {
            get {
                return ResourceManager.GetString("SEC_DOS_SecondsBetweenCacheClear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Session DoS preventer enabled.
        /// </summary>
        public static string SEC_DOS_SessionDOSPreventerEnabled {
            get {
                return ResourceManager.GetString("SEC_DOS_SessionDOSPreventerEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid user name and/or password.
        /// </summary>
        public static string SEC_InvalidLogin {
            get {
                return ResourceManager.GetString("SEC_InvalidLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid login token.
        /// </summary>
        public static string SEC_InvalidToken {
            get {
                return ResourceManager.GetString("SEC_InvalidToken", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language:.
        /// </summary>
        public static string SEC_Language {
            get {
                return ResourceManager.GetString("SEC_Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Login.
        /// </summary>
        public static string SEC_Login {
            get {
                return ResourceManager.GetString("SEC_Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User name:.
        /// </summary>
        public static string SEC_LoginLabel {
            get {
                return ResourceManager.GetString("SEC_LoginLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User password:.
        /// </summary>
        public static string SEC_LoginPassword {
            get {
                return ResourceManager.GetString("SEC_LoginPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You are now logged out..
        /// </summary>
        public static string SEC_LogoutInfo {
            get {
                return ResourceManager.GetString("SEC_LogoutInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logon.
        /// </summary>
        public static string SEC_LogoutLoginLink {
            get {
                return ResourceManager.GetString("SEC_LogoutLoginLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password security.
        /// </summary>
        public static string SEC_PasswordSecurity {
            get {
                return ResourceManager.GetString("SEC_PasswordSecurity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the token shown on your mobile phone:.
        /// </summary>
        public static string SEC_TokenLogin_Label {
            get {
                return ResourceManager.GetString("SEC_TokenLogin_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auditing.
        /// </summary>
        public static string SECDEFAULTS_Auditing {
            get {
                return ResourceManager.GetString("SECDEFAULTS_Auditing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Emails.
        /// </summary>
        public static string SECDEFAULTS_Emails {
            get {
                return ResourceManager.GetString("SECDEFAULTS_Emails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms.
        /// </summary>
        public static string SECDEFAULTS_Forms {
            get {
                return ResourceManager.GetString("SECDEFAULTS_Forms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Master page.
        /// </summary>
        public static string SECDEFAULTS_MasterPage {
            get {
                return ResourceManager.GetString("SECDEFAULTS_MasterPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Newsletters.
        /// </summary>
        public static string SECDEFAULTS_Newsletters {
            get {
                return ResourceManager.GetString("SECDEFAULTS_Newsletters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pages.
        /// </summary>
        public static string SECDEFAULTS_Pages {
            get {
                return ResourceManager.GetString("SECDEFAULTS_Pages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recycle bin.
        /// </summary>
        public static string SECDEFAULTS_RecycleBin {
            get {
                return ResourceManager.GetString("SECDEFAULTS_RecycleBin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sitemaps.
        /// </summary>
        public static string SECDEFAULTS_Sitemaps {
            get {
                return ResourceManager.GetString("SECDEFAULTS_Sitemaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enables generation and distribution of sitemaps..
        /// </summary>
        public static string SECDEFAULTS_SitemapsDesc {
            get {
                return ResourceManager.GetString("SECDEFAULTS_SitemapsDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sites.
        /// </summary>
        public static string SECDEFAULTS_Sites {
            get {
                return ResourceManager.GetString("SECDEFAULTS_Sites", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Templates.
        /// </summary>
        public static string SECDEFAULTS_Templates {
            get {
                return ResourceManager.GetString("SECDEFAULTS_Templates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Certificate serial number.
        /// </summary>
        public static string SEL_Certificate {
            get {
                return ResourceManager.GetString("SEL_Certificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Client IP.
        /// </summary>
        public static string SEL_ClientIp {
            get {
                return ResourceManager.GetString("SEL_ClientIp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is backend.
        /// </summary>
        public static string SEL_IsBackend {
            get {
                return ResourceManager.GetString("SEL_IsBackend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is local.
        /// </summary>
        public static string SEL_IsLocal {
            get {
                return ResourceManager.GetString("SEL_IsLocal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last activity.
        /// </summary>
        public static string SEL_LastActivity {
            get {
                return ResourceManager.GetString("SEL_LastActivity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last URL.
        /// </summary>
        public static string SEL_LastUrl {
            get {
                return ResourceManager.GetString("SEL_LastUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Machine name.
        /// </summary>
        public static string SEL_MachineName {
            get {
                return ResourceManager.GetString("SEL_MachineName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Session ID.
        /// </summary>
        public static string SEL_SessionID {
            get {
                return ResourceManager.GetString("SEL_SessionID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Session started.
        /// </summary>
        public static string SEL_SessionStarted {
            get {
                return ResourceManager.GetString("SEL_SessionStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User ID.
        /// </summary>
        public static string SEL_UserId {
            get {
                return ResourceManager.GetString("SEL_UserId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User login.
        /// </summary>
        public static string SEL_UserLogin {
            get {
                return ResourceManager.GetString("SEL_UserLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allowed backend IP list.
        /// </summary>
        public static string SET_BackendAllowedIPs_Caption {
            get {
                return ResourceManager.GetString("SET_BackendAllowedIPs_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Administrators from this IP adresses are allowed.
        /// </summary>
        public static string SET_BackendAllowedIPs_Description {
            get {
                return ResourceManager.GetString("SET_BackendAllowedIPs_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cache.
        /// </summary>
        public static string SET_Cache {
            get {
                return ResourceManager.GetString("SET_Cache", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ACL cache interval (in minutes).
        /// </summary>
        public static string SET_Cache_AclCache {
            get {
                return ResourceManager.GetString("SET_Cache_AclCache", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Coupons cache interval (in minutes).
        /// </summary>
        public static string SET_Cache_Coupons {
            get {
                return ResourceManager.GetString("SET_Cache_Coupons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CSS cache interval (in minutes).
        /// </summary>
        public static string SET_Cache_CSS {
            get {
                return ResourceManager.GetString("SET_Cache_CSS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image galleries cache interval (in minutes).
        /// </summary>
        public static string SET_Cache_Galleries {
            get {
                return ResourceManager.GetString("SET_Cache_Galleries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Global variables cache interval (in minutes).
        /// </summary>
        public static string SET_Cache_GlobalVar {
            get {
                return ResourceManager.GetString("SET_Cache_GlobalVar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pages cache interval (in minutes)..
        /// </summary>
        public static string SET_Cache_Pages {
            get {
                return ResourceManager.GetString("SET_Cache_Pages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Services cache interval (in minutes)..
        /// </summary>
        public static string SET_Cache_Services {
            get {
                return ResourceManager.GetString("SET_Cache_Services", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set last modified cache interval (in hours)..
        /// </summary>
        public static string SET_Cache_SetLastModified {
            get {
                return ResourceManager.GetString("SET_Cache_SetLastModified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Obrovio Live.
        /// </summary>
        public static string SET_Chat {
            get {
                return ResourceManager.GetString("SET_Chat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Client ping interval (seconds).
        /// </summary>
        public static string SET_Chat_ClientPingIntervalSeconds {
            get {
                return ResourceManager.GetString("SET_Chat_ClientPingIntervalSeconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Obrovio Live enabled.
        /// </summary>
        public static string SET_Chat_Enabled {
            get {
                return ResourceManager.GetString("SET_Chat_Enabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Session prolongation (seconds)..
        /// </summary>
        public static string SET_Chat_SessionProlongationInSec {
            get {
                return ResourceManager.GetString("SET_Chat_SessionProlongationInSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image gallery.
        /// </summary>
        public static string SET_CMS_Gallery {
            get {
                return ResourceManager.GetString("SET_CMS_Gallery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allow editing of HTML source code.
        /// </summary>
        public static string SET_CMSD_AllowHTMLSourceEdit {
            get {
                return ResourceManager.GetString("SET_CMSD_AllowHTMLSourceEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default language.
        /// </summary>
        public static string SET_CMSD_DefaultLanguage {
            get {
                return ResourceManager.GetString("SET_CMSD_DefaultLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path to the editor CSS file.
        /// </summary>
        public static string SET_CMSD_EditorCSS {
            get {
                return ResourceManager.GetString("SET_CMSD_EditorCSS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group image B resolution.
        /// </summary>
        public static string SET_CMSD_GalleryB {
            get {
                return ResourceManager.GetString("SET_CMSD_GalleryB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group image B crop.
        /// </summary>
        public static string SET_CMSD_GalleryB_Crop {
            get {
                return ResourceManager.GetString("SET_CMSD_GalleryB_Crop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group image C resolution.
        /// </summary>
        public static string SET_CMSD_GalleryC {
            get {
                return ResourceManager.GetString("SET_CMSD_GalleryC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group image C crop.
        /// </summary>
        public static string SET_CMSD_GalleryC_Crop {
            get {
                return ResourceManager.GetString("SET_CMSD_GalleryC_Crop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum upload file size.
        /// </summary>
        public static string SET_CMSD_MaxUploadFileSize {
            get {
                return ResourceManager.GetString("SET_CMSD_MaxUploadFileSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page 403.
        /// </summary>
        public static string SET_CMSD_Page403 {
            get {
                return ResourceManager.GetString("SET_CMSD_Page403", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page 404.
        /// </summary>
        public static string SET_CMSD_Page404 {
            get {
                return ResourceManager.GetString("SET_CMSD_Page404", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page 500.
        /// </summary>
        public static string SET_CMSD_Page500 {
            get {
                return ResourceManager.GetString("SET_CMSD_Page500", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page default.
        /// </summary>
        public static string SET_CMSD_PageDefault {
            get {
                return ResourceManager.GetString("SET_CMSD_PageDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path to CSS file used to generate documents.
        /// </summary>
        public static string SET_CMSD_PDFPanelCSS {
            get {
                return ResourceManager.GetString("SET_CMSD_PDFPanelCSS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Protect attachments in media gallery.
        /// </summary>
        public static string SET_CMSD_ProtectAttachments {
            get {
                return ResourceManager.GetString("SET_CMSD_ProtectAttachments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SSL support.
        /// </summary>
        public static string SET_CMSD_SSLSupport {
            get {
                return ResourceManager.GetString("SET_CMSD_SSLSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable workflow.
        /// </summary>
        public static string SET_CMSD_WorkflowEnabled {
            get {
                return ResourceManager.GetString("SET_CMSD_WorkflowEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CMS.
        /// </summary>
        public static string SET_CMSDefaults {
            get {
                return ResourceManager.GetString("SET_CMSDefaults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Live Mail gateway.
        /// </summary>
        public static string SET_CmsMail {
            get {
                return ResourceManager.GetString("SET_CmsMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable live mail gateway service.
        /// </summary>
        public static string SET_CmsMail_Enabled {
            get {
                return ResourceManager.GetString("SET_CmsMail_Enabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable notifications.
        /// </summary>
        public static string SET_CmsMail_EnableNotifications {
            get {
                return ResourceManager.GetString("SET_CmsMail_EnableNotifications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category root folder.
        /// </summary>
        public static string SET_COM_CategoryRootFolder {
            get {
                return ResourceManager.GetString("SET_COM_CategoryRootFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Integrate documents.
        /// </summary>
        public static string SET_COM_CMS_Integration {
            get {
                return ResourceManager.GetString("SET_COM_CMS_Integration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default currency.
        /// </summary>
        public static string SET_COM_DefaultCurrency {
            get {
                return ResourceManager.GetString("SET_COM_DefaultCurrency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default price group.
        /// </summary>
        public static string SET_COM_DefaultPriceGroup {
            get {
                return ResourceManager.GetString("SET_COM_DefaultPriceGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-shop.
        /// </summary>
        public static string SET_COM_Defaults {
            get {
                return ResourceManager.GetString("SET_COM_Defaults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default stock availability when creating products.
        /// </summary>
        public static string SET_COM_DefaultStockAvailabilityMode {
            get {
                return ResourceManager.GetString("SET_COM_DefaultStockAvailabilityMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default method of displaying stock availability when displaying product.
        /// </summary>
        public static string SET_COM_DefaultStockQuantityDisplayMode {
            get {
                return ResourceManager.GetString("SET_COM_DefaultStockQuantityDisplayMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default VAT rate.
        /// </summary>
        public static string SET_COM_DefaultVatRate {
            get {
                return ResourceManager.GetString("SET_COM_DefaultVatRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        public static string SET_COM_Enabled {
            get {
                return ResourceManager.GetString("SET_COM_Enabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Main product categories site map.
        /// </summary>
        public static string SET_COM_MainCategoriesSitemap {
            get {
                return ResourceManager.GetString("SET_COM_MainCategoriesSitemap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manufacturer root folder.
        /// </summary>
        public static string SET_COM_ManufacturerRootFolder {
            get {
                return ResourceManager.GetString("SET_COM_ManufacturerRootFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quantity state considered low.
        /// </summary>
        public static string SET_COM_QuantityLowStock {
            get {
                return ResourceManager.GetString("SET_COM_QuantityLowStock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quantity.
        /// </summary>
        public static string SET_COM_QuantitySettings {
            get {
                return ResourceManager.GetString("SET_COM_QuantitySettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Main.
        /// </summary>
        public static string SET_COM_Tabs_Main {
            get {
                return ResourceManager.GetString("SET_COM_Tabs_Main", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Emails.
        /// </summary>
        public static string SET_Emails {
            get {
                return ResourceManager.GetString("SET_Emails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message service is suspended.
        /// </summary>
        public static string SET_Emails_IsPaused {
            get {
                return ResourceManager.GetString("SET_Emails_IsPaused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SMS password hashed.
        /// </summary>
        public static string SET_Emails_IsSmsPasswordHashed {
            get {
                return ResourceManager.GetString("SET_Emails_IsSmsPasswordHashed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password:.
        /// </summary>
        public static string SET_Emails_Password {
            get {
                return ResourceManager.GetString("SET_Emails_Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SMTP server port:.
        /// </summary>
        public static string SET_Emails_Port {
            get {
                return ResourceManager.GetString("SET_Emails_Port", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-mail recipient:.
        /// </summary>
        public static string SET_Emails_Recipient {
            get {
                return ResourceManager.GetString("SET_Emails_Recipient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sender&apos;s e-mail:.
        /// </summary>
        public static string SET_Emails_Sender {
            get {
                return ResourceManager.GetString("SET_Emails_Sender", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SMTP server:.
        /// </summary>
        public static string SET_Emails_Server {
            get {
                return ResourceManager.GetString("SET_Emails_Server", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SMS password:.
        /// </summary>
        public static string SET_Emails_SmsPassword {
            get {
                return ResourceManager.GetString("SET_Emails_SmsPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SMS sender:.
        /// </summary>
        public static string SET_Emails_SmsSender {
            get {
                return ResourceManager.GetString("SET_Emails_SmsSender", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SMS username:.
        /// </summary>
        public static string SET_Emails_SmsUserName {
            get {
                return ResourceManager.GetString("SET_Emails_SmsUserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SSL:.
        /// </summary>
        public static string SET_Emails_SSL {
            get {
                return ResourceManager.GetString("SET_Emails_SSL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Customer ID:.
        /// </summary>
        public static string SET_Emails_ObrovioSmsCustomer {
            get {
                return ResourceManager.GetString("SET_Emails_ObrovioSmsCustomer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sender&apos;s alias:.
        /// </summary>
        public static string SET_Emails_ObrovioSmsSender {
            get {
                return ResourceManager.GetString("SET_Emails_ObrovioSmsSender", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message sending timeout (in seconds):.
        /// </summary>
        public static string SET_Emails_Timeout {
            get {
                return ResourceManager.GetString("SET_Emails_Timeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Class of the notification mailer:.
        /// </summary>
        public static string SET_Emails_UserMailNotification {
            get {
                return ResourceManager.GetString("SET_Emails_UserMailNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Account was updated:.
        /// </summary>
        public static string SET_Emails_UserMailNotification_AccountUpdated {
            get {
                return ResourceManager.GetString("SET_Emails_UserMailNotification_AccountUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New account was created:.
        /// </summary>
        public static string SET_Emails_UserMailNotification_NewAccount {
            get {
                return ResourceManager.GetString("SET_Emails_UserMailNotification_NewAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password has changed:.
        /// </summary>
        public static string SET_Emails_UserMailNotification_PasswordChanged {
            get {
                return ResourceManager.GetString("SET_Emails_UserMailNotification_PasswordChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Username:.
        /// </summary>
        public static string SET_Emails_UserName {
            get {
                return ResourceManager.GetString("SET_Emails_UserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image cache.
        /// </summary>
        public static string SET_ImgCache_Caption {
            get {
                return ResourceManager.GetString("SET_ImgCache_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolution settings.
        /// </summary>
        public static string SET_ImgCache_ResolutionSettings {
            get {
                return ResourceManager.GetString("SET_ImgCache_ResolutionSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image crop.
        /// </summary>
        public static string SET_ImgCache_ResolutionSettings_Crop {
            get {
                return ResourceManager.GetString("SET_ImgCache_ResolutionSettings_Crop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolution enabled.
        /// </summary>
        public static string SET_ImgCache_ResolutionSettings_Enabled {
            get {
                return ResourceManager.GetString("SET_ImgCache_ResolutionSettings_Enabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Height.
        /// </summary>
        public static string SET_ImgCache_ResolutionSettings_Height {
            get {
                return ResourceManager.GetString("SET_ImgCache_ResolutionSettings_Height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width.
        /// </summary>
        public static string SET_ImgCache_ResolutionSettings_Width {
            get {
                return ResourceManager.GetString("SET_ImgCache_ResolutionSettings_Width", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backend IP range start.
        /// </summary>
        public static string SET_IPRange_Caption {
            get {
                return ResourceManager.GetString("SET_IPRange_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IP range from.
        /// </summary>
        public static string SET_IPRange_RangeFrom {
            get {
                return ResourceManager.GetString("SET_IPRange_RangeFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IP range to.
        /// </summary>
        public static string SET_IPRange_RangeTo {
            get {
                return ResourceManager.GetString("SET_IPRange_RangeTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backend is in maintenance mode. Only users with allowed IP address can login to the backend.
        /// </summary>
        public static string SET_MaintenanceModeActive {
            get {
                return ResourceManager.GetString("SET_MaintenanceModeActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Obrovio queue.
        /// </summary>
        public static string SET_MessagesQueue {
            get {
                return ResourceManager.GetString("SET_MessagesQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transaction timeout (in seconds).
        /// </summary>
        public static string SET_MessagesQueue_AbandonTimeInSeconds {
            get {
                return ResourceManager.GetString("SET_MessagesQueue_AbandonTimeInSeconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interval from which other application is considered as dead, meaning this application takes control of the queue (in seconds).
        /// </summary>
        public static string SET_MessagesQueue_AnotherServerOrAppIfOlderThanSeconds {
            get {
                return ResourceManager.GetString("SET_MessagesQueue_AnotherServerOrAppIfOlderThanSeconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interval between the dequeuing attempts (in seconds).
        /// </summary>
        public static string SET_MessagesQueue_DequeueIntervalSeconds {
            get {
                return ResourceManager.GetString("SET_MessagesQueue_DequeueIntervalSeconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is queue active.
        /// </summary>
        public static string SET_MessagesQueue_IsQueueActive {
            get {
                return ResourceManager.GetString("SET_MessagesQueue_IsQueueActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimal interval between the retries (in seconds).
        /// </summary>
        public static string SET_MessagesQueue_MinRetryIntervalInSeconds {
            get {
                return ResourceManager.GetString("SET_MessagesQueue_MinRetryIntervalInSeconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of dequeuing retries.
        /// </summary>
        public static string SET_MessagesQueue_RetryCount {
            get {
                return ResourceManager.GetString("SET_MessagesQueue_RetryCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interval after which messages can be sent again (in seconds).
        /// </summary>
        public static string SET_MessagesQueue_TimeToTrySendingAgainInSeconds {
            get {
                return ResourceManager.GetString("SET_MessagesQueue_TimeToTrySendingAgainInSeconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paths.
        /// </summary>
        public static string SET_Paths {
            get {
                return ResourceManager.GetString("SET_Paths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attachments download path:.
        /// </summary>
        public static string SET_Paths_DownloadPath {
            get {
                return ResourceManager.GetString("SET_Paths_DownloadPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gallery download path:.
        /// </summary>
        public static string SET_Paths_GalleryDownload {
            get {
                return ResourceManager.GetString("SET_Paths_GalleryDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gallery upload path:.
        /// </summary>
        public static string SET_Paths_GalleryUpload {
            get {
                return ResourceManager.GetString("SET_Paths_GalleryUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Images download path:.
        /// </summary>
        public static string SET_Paths_ImagesDownload {
            get {
                return ResourceManager.GetString("SET_Paths_ImagesDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Images upload path:.
        /// </summary>
        public static string SET_Paths_ImagesUpload {
            get {
                return ResourceManager.GetString("SET_Paths_ImagesUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attachments upload path:.
        /// </summary>
        public static string SET_Paths_UploadPath {
            get {
                return ResourceManager.GetString("SET_Paths_UploadPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settings saved successfully.
        /// </summary>
        public static string SET_SettingsSaved {
            get {
                return ResourceManager.GetString("SET_SettingsSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back-end.
        /// </summary>
        public static string SET_SSL_Back {
            get {
                return ResourceManager.GetString("SET_SSL_Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Analytics.
        /// </summary>
        public static string SET_Statistics {
            get {
                return ResourceManager.GetString("SET_Statistics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Analytics enabled.
        /// </summary>
        public static string SET_Statistics_Enabled {
            get {
                return ResourceManager.GetString("SET_Statistics_Enabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximal number of items in the queue.
        /// </summary>
        public static string SET_Statistics_MaxItemsInQueue {
            get {
                return ResourceManager.GetString("SET_Statistics_MaxItemsInQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximal time in the queue (in seconds).
        /// </summary>
        public static string SET_Statistics_MaxTimeInQueue {
            get {
                return ResourceManager.GetString("SET_Statistics_MaxTimeInQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sleep time (in milliseconds).
        /// </summary>
        public static string SET_Statistics_SleepIntervalMS {
            get {
                return ResourceManager.GetString("SET_Statistics_SleepIntervalMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Main.
        /// </summary>
        public static string SET_Tabs_Main {
            get {
                return ResourceManager.GetString("SET_Tabs_Main", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paths.
        /// </summary>
        public static string SET_Tabs_Paths {
            get {
                return ResourceManager.GetString("SET_Tabs_Paths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Security.
        /// </summary>
        public static string SET_Tabs_Security {
            get {
                return ResourceManager.GetString("SET_Tabs_Security", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System.
        /// </summary>
        public static string SET_Tabs_System {
            get {
                return ResourceManager.GetString("SET_Tabs_System", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back-end URL.
        /// </summary>
        public static string SET_URL_Back {
            get {
                return ResourceManager.GetString("SET_URL_Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back-end URL.
        /// </summary>
        public static string SET_URL_BackRequireSSL {
            get {
                return ResourceManager.GetString("SET_URL_BackRequireSSL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Public URL.
        /// </summary>
        public static string SET_URL_Front {
            get {
                return ResourceManager.GetString("SET_URL_Front", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to URLs.
        /// </summary>
        public static string SET_URLs {
            get {
                return ResourceManager.GetString("SET_URLs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allowed Windows authentication range.
        /// </summary>
        public static string SET_WindowsAuthAllowedIPs_Caption {
            get {
                return ResourceManager.GetString("SET_WindowsAuthAllowedIPs_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Users from this IP adresses are allowed to use domain Windows authentication validation
        /// if they have checked this option within their account. 
        ///This works with Windows accounts only.
        ///Written as IPv4 address ranges.
        ///Separated by semicolon..
        /// </summary>
        public static string SET_WindowsAuthAllowedIPs_Description {
            get {
                return ResourceManager.GetString("SET_WindowsAuthAllowedIPs_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add new record.
        /// </summary>
        public static string SIT_AddNewRecord {
            get {
                return ResourceManager.GetString("SIT_AddNewRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Analytics.
        /// </summary>
        public static string SIT_AnalyticsSection {
            get {
                return ResourceManager.GetString("SIT_AnalyticsSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Base path.
        /// </summary>
        public static string SIT_BasePath {
            get {
                return ResourceManager.GetString("SIT_BasePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default binding for site.
        /// </summary>
        public static string SIT_Binding_IsDefault {
            get {
                return ResourceManager.GetString("SIT_Binding_IsDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Require SSL.
        /// </summary>
        public static string SIT_Binding_RequireSsl {
            get {
                return ResourceManager.GetString("SIT_Binding_RequireSsl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No other hostnames (domain URLs) bound to this site..
        /// </summary>
        public static string SIT_BindingsListEmpty {
            get {
                return ResourceManager.GetString("SIT_BindingsListEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to URL.
        /// </summary>
        public static string SIT_BindingsSection {
            get {
                return ResourceManager.GetString("SIT_BindingsSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom redirect.
        /// </summary>
        public static string SIT_CustomRedirect {
            get {
                return ResourceManager.GetString("SIT_CustomRedirect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default language.
        /// </summary>
        public static string SIT_DefaultLanguage {
            get {
                return ResourceManager.GetString("SIT_DefaultLanguage", resourceCulture);
            }
        }
    }
}
