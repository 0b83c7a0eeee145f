namespace Obrovio.CMS.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to Trusted.
        /// </summary>
        public static string DSB_UserInfo_Title {
            get {
                return ResourceManager.GetString("DSB_UserInfo_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deleted.
        /// </summary>
        public static string DTP_Deleted {
            get {
                return ResourceManager.GetString("DTP_Deleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string DTP_Description {
            get {
                return ResourceManager.GetString("DTP_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document template ident..
        /// </summary>
        public static string DTP_DocumentTemplateId {
            get {
                return ResourceManager.GetString("DTP_DocumentTemplateId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot be blank.
        /// </summary>
        public static string DTP_EntryName {
            get {
                return ResourceManager.GetString("DTP_EntryName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string DTP_Name {
            get {
                return ResourceManager.GetString("DTP_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NEW DOCUMENT TEMPLATE.
        /// </summary>
        public static string DTP_NewId {
            get {
                return ResourceManager.GetString("DTP_NewId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document template cannot be deleted! Please, refresh your data!.
        /// </summary>
        public static string DTP_NotDeleted {
            get {
                return ResourceManager.GetString("DTP_NotDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document template cannot be saved! Please, refresh your data!.
        /// </summary>
        public static string DTP_NotSaved {
            get {
                return ResourceManager.GetString("DTP_NotSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renderer type name.
        /// </summary>
        public static string DTP_RendererTypeName {
            get {
                return ResourceManager.GetString("DTP_RendererTypeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Database.
        /// </summary>
        public static string DTP_Resource_Database {
            get {
                return ResourceManager.GetString("DTP_Resource_Database", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HTTP Resource.
        /// </summary>
        public static string DTP_Resource_HttpResource {
            get {
                return ResourceManager.GetString("DTP_Resource_HttpResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal.
        /// </summary>
        public static string DTP_Resource_Internal {
            get {
                return ResourceManager.GetString("DTP_Resource_Internal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Local file.
        /// </summary>
        public static string DTP_Resource_LocalFile {
            get {
                return ResourceManager.GetString("DTP_Resource_LocalFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string DTP_Resource_None {
            get {
                return ResourceManager.GetString("DTP_Resource_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resource.
        /// </summary>
        public static string DTP_Resource_Resource {
            get {
                return ResourceManager.GetString("DTP_Resource_Resource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resource path.
        /// </summary>
        public static string DTP_ResourcePath {
            get {
                return ResourceManager.GetString("DTP_ResourcePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resource type.
        /// </summary>
        public static string DTP_ResourceType {
            get {
                return ResourceManager.GetString("DTP_ResourceType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saved.
        /// </summary>
        public static string DTP_Saved {
            get {
                return ResourceManager.GetString("DTP_Saved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Template section.
        /// </summary>
        public static string DTP_TemplateSection {
            get {
                return ResourceManager.GetString("DTP_TemplateSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add from predefined templates.
        /// </summary>
        public static string EM_AddFromPredefinedTemplate {
            get {
                return ResourceManager.GetString("EM_AddFromPredefinedTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string EM_ContextMenu_Delete {
            get {
                return ResourceManager.GetString("EM_ContextMenu_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        public static string EM_ContextMenu_New {
            get {
                return ResourceManager.GetString("EM_ContextMenu_New", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string EM_Description {
            get {
                return ResourceManager.GetString("EM_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email.
        /// </summary>
        public static string EM_Email {
            get {
                return ResourceManager.GetString("EM_Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email template is empty. Please type or select predefined template first!.
        /// </summary>
        public static string EM_EmptyMsg {
            get {
                return ResourceManager.GetString("EM_EmptyMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string EM_Name {
            get {
                return ResourceManager.GetString("EM_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name field is empty â€“ please link a member first!

        ///
        ///First Name: {FIRST_NAME}
        ///Last Name: {LAST_NAME}
        ///Display Name: {DISPLAY_NAME}
        ///
        ///Hi {DISPLAY_NAME},
        ///
        ///Your registration on the site has been received.
        ///Site administrator has to approve your registration before you can login. Please wait for further notification.
        ///
        ///Thank you
        ///Site Administration.
        ///.
        /// </summary>
        public static string EM_Predefined_Contact_Admin_EN {
            get {
                return ResourceManager.GetString("EM_Predefined_Contact_Admin_EN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name pole jest puste - prosze linkowac z czlonkiem najpierw!
        ///
        ///Imie: {FIRST_NAME}
        ///Nazwsko: {LAST_NAME}
        ///Nazwa: {DISPLAY_NAME}
        ///
        ///Witaj {DISPLAY_NAME},
        ///
        ///otrzymalismy Twoj formualrz rejestracyjny na tej stronie.
        ///Administrator strony musi zatwierdzic Twoja rejestracje przed Twoim pierwszym logowaniem. Prosze poczekac na dalsze powiadomienie.
        ///
        ///Dziekuje
        ///Administrator Strony.
        ///.
        /// </summary>
        public static string EM_Predefined_Contact_Admin_PL {
            get {
                return ResourceManager.GetString("EM_Predefined_Contact_Admin_PL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name field is empty â€“ please link a member first!

        ///
        ///First Name: {FIRST_NAME}
        ///Last Name: {LAST_NAME}
        ///Display Name: {DISPLAY_NAME}
        ///
        ///Hi {DISPLAY_NAME},
        ///
        ///Your registration on the site has been received.
        ///Administrator has to approve your registration before you can login. You will receive a new email notification when your account is approved.
        ///
        ///Thank you
        ///Site Administration.
        ///.
        /// </summary>
        public static string EM_Predefined_Contact_User_EN {
            get {
                return ResourceManager.GetString("EM_Predefined_Contact_User_EN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name pole jest puste - prosze linkowac z czlonkiem najpierw!
        ///
        ///Imie: {FIRST_NAME}
        ///Nazwsko: {LAST_NAME}
        ///Nazwa konta: {DISPLAY_NAME}
        ///
        ///Witaj {DISPLAY_NAME},
        ///
        ///otrzymalismy Twoj formualrz rejestracyjny .
        ///Administrator strony musi zatwierdzic Twoja rejestracje przed Twoim pierwszym logowaniem. Otrzymasz oddzielna wiadomosc e-mail gdy Twoje konto zostanie zatwierdzone.
        ///
        ///Dziekuje
        ///Administrator Strony.
        ///.
        /// </summary>
        public static string EM_Predefined_Contact_User_PL {
            get {
                return ResourceManager.GetString("EM_Predefined_Contact_User_PL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name field is empty â€“ please link a member first!

        ///
        ///First Name: {FIRST_NAME}
        ///Last Name: {LAST_NAME}
        ///E-mail: {LOGIN_NAME}
        ///Password: {PASSWORD}
        ///Page link: {PAGE_URL}
        ///Display Name: {DISPLAY_NAME}
        ///
        ///Hi {DISPLAY_NAME},
        ///
        ///Your account on the website has been updated.
        ///Site link: {PAGE_URL}
        ///
        ///Thank you
        ///Site Administration.
        ///.
        /// </summary>
        public static string EM_Predefined_UserMailNotification_AccountUpdated {
            get {
                return ResourceManager.GetString("EM_Predefined_UserMailNotification_AccountUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name field is empty â€“ please link a member first!

        ///
        ///First Name: {FIRST_NAME}
        ///Last Name: {LAST_NAME}
        ///E-mail: {LOGIN_NAME}
        ///Password: {PASSWORD}
        ///Page link: {PAGE_URL}
        ///Display Name: {DISPLAY_NAME}
        ///
        ///Hi {DISPLAY_NAME},
        ///
        ///Your account to the website has been created.
        ///To login please use this temporary password: &lt;strong&gt;{PASSWORD}&lt;/strong&gt;
        ///Site link: {PAGE_URL}
        ///
        ///Thank you
        ///Site Administration.
        ///.
        /// </summary>
        public static string EM_Predefined_UserMailNotification_NewAccount {
            get {
                return ResourceManager.GetString("EM_Predefined_UserMailNotification_NewAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name field is empty â€“ please link a member first!

        ///
        ///First Name: {FIRST_NAME}
        ///Last Name: {LAST_NAME}
        ///E-mail: {LOGIN_NAME}
        ///Password: {PASSWORD}
        ///Page link: {PAGE_URL}
        ///Display Name: {DISPLAY_NAME}
        ///
        ///Hi {DISPLAY_NAME},
        ///
        ///please login to the site and change your temporary password as soon as possible.
        ///To login please use this temporary password: &lt;strong&gt;{PASSWORD}&lt;/strong&gt;.
        ///
        ///Site link: {PAGE_URL}
        ///
        ///Thank you
        ///Site Administration.
        ///.
        /// </summary>
        public static string EM_Predefined_UserMailNotification_PasswordChanged {
            get {
                return ResourceManager.GetString("EM_Predefined_UserMailNotification_PasswordChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subject.
        /// </summary>
        public static string EM_Subject {
            get {
                return ResourceManager.GetString("EM_Subject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///%PDF-1.4
        ///%ãÏÓÏ
        ///1 0 obj &lt;&lt; /Type /Catalog /Outlines 2 0 R /Pages 3 0 R &gt;&gt; endobj 2 0 obj &lt;&lt; /Type /Outlines /Count 0 &gt;&gt; endobj 3 0 obj &lt;&lt; /Type /Pages /Count 1 /Kids [4 0 R] &gt;&gt; endobj 4 0 obj &lt;&lt; /Type /Page /Parent 3 0 R /MediaBox [0 0 31 44] /Resources 5 0 R /Contents 7 0 R &gt;&gt; endobj 5 0 obj &lt;&lt; /ProcSet [/PDF /Text] /Font 6 0 R &gt;&gt; endobj 6 0 obj &lt;&lt; /F1 8 0 R &gt;&gt; endobj 7 0 obj &lt;&lt; /Length 28 &gt;&gt;
        ///stream
        ///BT /F1 12 Tf 1 20 Td (  ) Tj ET
        ///endstream
        ///endobj 8 0 obj &lt;&lt; /Type /Font /Subtype /Type1 /Name /F1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding &gt;&gt; endobj
        ///xref 0 9
        ///0000000000 65535 f 
        ///0000000010 00000 n 
        ///0000000053 00000 n 
        ///0000000102 00000 n 
        ///0000000149 00000 n 
        ///0000000219 00000 n 
        ///0000000244 00000 n 
        ///0000000275 00000 n 
        ///0000000369 00000 n 
        ///trailer [rest of string was truncated]&quot;;.
        /// </summary>
        public static byte[] EmptyPDF {
            get {
                object obj = ResourceManager.GetObject("EmptyPDF", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to or drag files here.
        /// </summary>
        public static string FMAN_AsyncUploadLabel {
            get {
                return ResourceManager.GetString("FMAN_AsyncUploadLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Created:.
        /// </summary>
        public static string FMAN_Caption_FileCreated {
            get {
                return ResourceManager.GetString("FMAN_Caption_FileCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description:.
        /// </summary>
        public static string FMAN_Caption_FileDescription {
            get {
                return ResourceManager.GetString("FMAN_Caption_FileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last modified:.
        /// </summary>
        public static string FMAN_Caption_FileModified {
            get {
                return ResourceManager.GetString("FMAN_Caption_FileModified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File name:.
        /// </summary>
        public static string FMAN_Caption_FileName {
            get {
                return ResourceManager.GetString("FMAN_Caption_FileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path:.
        /// </summary>
        public static string FMAN_Caption_FilePath {
            get {
                return ResourceManager.GetString("FMAN_Caption_FilePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size (kB):.
        /// </summary>
        public static string FMAN_Caption_FileSize {
            get {
                return ResourceManager.GetString("FMAN_Caption_FileSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title:.
        /// </summary>
        public static string FMAN_Caption_FileTitle {
            get {
                return ResourceManager.GetString("FMAN_Caption_FileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Owner:.
        /// </summary>
        public static string FMAN_Caption_Owner {
            get {
                return ResourceManager.GetString("FMAN_Caption_Owner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to delete the selected file{0}?.
        /// </summary>
        public static string FMAN_ConfirmDelete {
            get {
                return ResourceManager.GetString("FMAN_ConfirmDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No references have been found to this file..
        /// </summary>
        public static string FMAN_ConfirmDelete_NoReferences {
            get {
                return ResourceManager.GetString("FMAN_ConfirmDelete_NoReferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following references will be removed:.
        /// </summary>
        public static string FMAN_ConfirmDeleteGridCaption {
            get {
                return ResourceManager.GetString("FMAN_ConfirmDeleteGridCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm file deletion.
        /// </summary>
        public static string FMAN_ConfirmDeleteWindowTitle {
            get {
                return ResourceManager.GetString("FMAN_ConfirmDeleteWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File properties.
        /// </summary>
        public static string FMAN_FileProperties {
            get {
                return ResourceManager.GetString("FMAN_FileProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter:.
        /// </summary>
        public static string FMAN_FilterTextBoxLabel {
            get {
                return ResourceManager.GetString("FMAN_FilterTextBoxLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image preview:.
        /// </summary>
        public static string FMAN_ImagePreview {
            get {
                return ResourceManager.GetString("FMAN_ImagePreview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose a file.
        /// </summary>
        public static string FMAN_InfoLabel {
            get {
                return ResourceManager.GetString("FMAN_InfoLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select file.
        /// </summary>
        public static string FMAN_Label {
            get {
                return ResourceManager.GetString("FMAN_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No directories.
        /// </summary>
        public static string FMAN_NoDirectories {
            get {
                return ResourceManager.GetString("FMAN_NoDirectories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only files in directories, to which you have write access, will appear in this grid..
        /// </summary>
        public static string FMAN_PermissionToolTip {
            get {
                return ResourceManager.GetString("FMAN_PermissionToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        public static string GAL_Add {
            get {
                return ResourceManager.GetString("GAL_Add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto.
        /// </summary>
        public static string GAL_AutoThumb {
            get {
                return ResourceManager.GetString("GAL_AutoThumb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string GAL_Cancel {
            get {
                return ResourceManager.GetString("GAL_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Commands.
        /// </summary>
        public static string GAL_Commands {
            get {
                return ResourceManager.GetString("GAL_Commands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create.
        /// </summary>
        public static string GAL_CreateButton {
            get {
                return ResourceManager.GetString("GAL_CreateButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default picture.
        /// </summary>
        public static string GAL_DefaultPicture {
            get {
                return ResourceManager.GetString("GAL_DefaultPicture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete Selected.
        /// </summary>
        public static string GAL_DeleteSelected {
            get {
                return ResourceManager.GetString("GAL_DeleteSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add photos and arrange them in albums..
        /// </summary>
        public static string GAL_GalleryDescription {
            get {
                return ResourceManager.GetString("GAL_GalleryDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Photos from the World.
        /// </summary>
        public static string GAL_GalleryTitle {
            get {
                return ResourceManager.GetString("GAL_GalleryTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generate new thumbnail images from existing cropped images.
        /// </summary>
        public static string GAL_Generate {
            get {
                return ResourceManager.GetString("GAL_Generate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description:.
        /// </summary>
        public static string GAL_ImageDescription {
            get {
                return ResourceManager.GetString("GAL_ImageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active image properties.
        /// </summary>
        public static string GAL_ImageSettingsTitle {
            get {
                return ResourceManager.GetString("GAL_ImageSettingsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title:.
        /// </summary>
        public static string GAL_ImageTitle {
            get {
                return ResourceManager.GetString("GAL_ImageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to group.
        /// </summary>
        public static string GAL_ItemTypeGroup {
            get {
                return ResourceManager.GetString("GAL_ItemTypeGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to image.
        /// </summary>
        public static string GAL_ItemTypeImage {
            get {
                return ResourceManager.GetString("GAL_ItemTypeImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to video.
        /// </summary>
        public static string GAL_ItemTypeVideo {
            get {
                return ResourceManager.GetString("GAL_ItemTypeVideo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language (when empty - all):.
        /// </summary>
        public static string GAL_LanguageDropDownList {
            get {
                return ResourceManager.GetString("GAL_LanguageDropDownList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No gallery info available - check if module is properly installed and/or use [Add] to create.
        /// </summary>
        public static string GAL_NoGalleryInfo {
            get {
                return ResourceManager.GetString("GAL_NoGalleryInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gallery properties.
        /// </summary>
        public static string GAL_Options {
            get {
                return ResourceManager.GetString("GAL_Options", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum dimensions for the full size image.
        /// </summary>
        public static string GAL_Options_AutoDimensions {
            get {
                return ResourceManager.GetString("GAL_Options_AutoDimensions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automatically re-scale images when window is resized.
        /// </summary>
        public static string GAL_Options_AutoScale {
            get {
                return ResourceManager.GetString("GAL_Options_AutoScale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to When window is resized and content is allowed to be bigger than initial window size - scrolls so that current item is in the middle..
        /// </summary>
        public static string GAL_Options_CenterOnScroll {
            get {
                return ResourceManager.GetString("GAL_Options_CenterOnScroll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duration in milliseconds.
        /// </summary>
        public static string GAL_Options_ChangeFade {
            get {
                return ResourceManager.GetString("GAL_Options_ChangeFade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Length of animation in milliseconds.
        /// </summary>
        public static string GAL_Options_ChangeSpeed {
            get {
                return ResourceManager.GetString("GAL_Options_ChangeSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Crop image to mach side ration and fill target box size exactly.
        /// </summary>
        public static string GAL_Options_CropB {
            get {
                return ResourceManager.GetString("GAL_Options_CropB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Crop.
        /// </summary>
        public static string GAL_Options_CropC {
            get {
                return ResourceManager.GetString("GAL_Options_CropC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to When reaches the end of gallery, starts again from the beginning..
        /// </summary>
        public static string GAL_Options_Cyclic {
            get {
                return ResourceManager.GetString("GAL_Options_Cyclic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Easing for content size and position change.
        /// </summary>
        public static string GAL_Options_EasingIn {
            get {
                return ResourceManager.GetString("GAL_Options_EasingIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Easing for overlay close.
        /// </summary>
        public static string GAL_Options_EasingOut {
            get {
                return ResourceManager.GetString("GAL_Options_EasingOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If set to true, allows to close the viewer by pressing Esc button. If set to false, viewer cannot be closed by Esc button..
        /// </summary>
        public static string GAL_Options_EnableEscapeButton {
            get {
                return ResourceManager.GetString("GAL_Options_EnableEscapeButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sets the full size image scaling behavior..
        /// </summary>
        public static string GAL_Options_FullSizeImgType {
            get {
                return ResourceManager.GetString("GAL_Options_FullSizeImgType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The maximum height that the fancyBox viewer will try to scale to..
        /// </summary>
        public static string GAL_Options_Height {
            get {
                return ResourceManager.GetString("GAL_Options_Height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If set to true, removes current content from the viewer when clicked..
        /// </summary>
        public static string GAL_Options_HideOnContentClick {
            get {
                return ResourceManager.GetString("GAL_Options_HideOnContentClick", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removes current content from the viewer when clicked outside of it..
        /// </summary>
        public static string GAL_Options_HideOnOverlayClick {
            get {
                return ResourceManager.GetString("GAL_Options_HideOnOverlayClick", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scale images to mach side ratio without croping them. Returns the biggest possible image..
        /// </summary>
        public static string GAL_Options_ImageB {
            get {
                return ResourceManager.GetString("GAL_Options_ImageB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image.
        /// </summary>
        public static string GAL_Options_ImageC {
            get {
                return ResourceManager.GetString("GAL_Options_ImageC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image sizes.
        /// </summary>
        public static string GAL_Options_ImageSizes {
            get {
                return ResourceManager.GetString("GAL_Options_ImageSizes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Same as padding except, it adds spacing between viewer window and screen..
        /// </summary>
        public static string GAL_Options_Margin {
            get {
                return ResourceManager.GetString("GAL_Options_Margin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to When set to true, only allows to close the viewer using built in functionality..
        /// </summary>
        public static string GAL_Options_Modal {
            get {
                return ResourceManager.GetString("GAL_Options_Modal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default overlay opacity. Number in range from 0 to 1..
        /// </summary>
        public static string GAL_Options_Opacity {
            get {
                return ResourceManager.GetString("GAL_Options_Opacity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gallery options.
        /// </summary>
        public static string GAL_Options_Options {
            get {
                return ResourceManager.GetString("GAL_Options_Options", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color for the overlay that dims content area..
        /// </summary>
        public static string GAL_Options_OverlayColor {
            get {
                return ResourceManager.GetString("GAL_Options_OverlayColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggles overlay visibility..
        /// </summary>
        public static string GAL_Options_OverlayShow {
            get {
                return ResourceManager.GetString("GAL_Options_OverlayShow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines space between fancyBox wrapping element and its content (horizontal). Can be negative in order to make content spill outside the viewer..
        /// </summary>
        public static string GAL_Options_Padding {
            get {
                return ResourceManager.GetString("GAL_Options_Padding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Padding &amp; Margins.
        /// </summary>
        public static string GAL_Options_PaddingMargins {
            get {
                return ResourceManager.GetString("GAL_Options_PaddingMargins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scrolling handled by fancyBox, affecting mouse events on wrapping element in order to catch left/right click for navigation. Can be used to turn on default scrolling behaviour. Most times used set to &apos;no&apos;..
        /// </summary>
        public static string GAL_Options_Scrolling {
            get {
                return ResourceManager.GetString("GAL_Options_Scrolling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggles close button visibility..
        /// </summary>
        public static string GAL_Options_ShowCloseButton {
            get {
                return ResourceManager.GetString("GAL_Options_ShowCloseButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arrows will not be displayed below breakpoint, defined in this.[isMobile]..
        /// </summary>
        public static string GAL_Options_ShowNavArrows {
            get {
                return ResourceManager.GetString("GAL_Options_ShowNavArrows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size.
        /// </summary>
        public static string GAL_Options_Size {
            get {
                return ResourceManager.GetString("GAL_Options_Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scale to fit.
        /// </summary>
        public static string GAL_Options_SizeB {
            get {
                return ResourceManager.GetString("GAL_Options_SizeB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resize.
        /// </summary>
        public static string GAL_Options_SizeC {
            get {
                return ResourceManager.GetString("GAL_Options_SizeC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default length of &apos;show&apos; item animation in milliseconds..
        /// </summary>
        public static string GAL_Options_SpeedIn {
            get {
                return ResourceManager.GetString("GAL_Options_SpeedIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default length of &apos;hide&apos; item animation in milliseconds..
        /// </summary>
        public static string GAL_Options_SpeedOut {
            get {
                return ResourceManager.GetString("GAL_Options_SpeedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines mode of scaling for thumbnail images..
        /// </summary>
        public static string GAL_Options_ThumbnailType {
            get {
                return ResourceManager.GetString("GAL_Options_ThumbnailType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title position.
        /// </summary>
        public static string GAL_Options_TitlePosition {
            get {
                return ResourceManager.GetString("GAL_Options_TitlePosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggles title visibility within the content box..
        /// </summary>
        public static string GAL_Options_TitleShow {
            get {
                return ResourceManager.GetString("GAL_Options_TitleShow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type of animation when opening an item in a viewer: None, Elastic, Fade, Slide..
        /// </summary>
        public static string GAL_Options_TransitionIn {
            get {
                return ResourceManager.GetString("GAL_Options_TransitionIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type of animation when closing an item in a viewer..
        /// </summary>
        public static string GAL_Options_TransitionOut {
            get {
                return ResourceManager.GetString("GAL_Options_TransitionOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transitions.
        /// </summary>
        public static string GAL_Options_Transitions {
            get {
                return ResourceManager.GetString("GAL_Options_Transitions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The maximum width that the fancyBox viewer will try to scale to..
        /// </summary>
        public static string GAL_Options_Width {
            get {
                return ResourceManager.GetString("GAL_Options_Width", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh Thumbnails.
        /// </summary>
        public static string GAL_RefreshThumbnails {
            get {
                return ResourceManager.GetString("GAL_RefreshThumbnails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Regenerate.
        /// </summary>
        public static string GAL_RegenerateThumbnail {
            get {
                return ResourceManager.GetString("GAL_RegenerateThumbnail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string GAL_Remove {
            get {
                return ResourceManager.GetString("GAL_Remove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove All.
        /// </summary>
        public static string GAL_RemoveAll {
            get {
                return ResourceManager.GetString("GAL_RemoveAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to remove this gallery?.
        /// </summary>
        public static string GAL_RemoveConfirmation {
            get {
                return ResourceManager.GetString("GAL_RemoveConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove Gallery.
        /// </summary>
        public static string GAL_RemoveGallery {
            get {
                return ResourceManager.GetString("GAL_RemoveGallery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to remove this image?.
        /// </summary>
        public static string GAL_RemoveImageConfirmation {
            get {
                return ResourceManager.GetString("GAL_RemoveImageConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string GAL_Save {
            get {
                return ResourceManager.GetString("GAL_Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Visible.
        /// </summary>
        public static string GAL_Show {
            get {
                return ResourceManager.GetString("GAL_Show", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort.
        /// </summary>
        public static string GAL_Sort {
            get {
                return ResourceManager.GetString("GAL_Sort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Images.
        /// </summary>
        public static string GAL_TabImages {
            get {
                return ResourceManager.GetString("GAL_TabImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        public static string GAL_TabSettings {
            get {
                return ResourceManager.GetString("GAL_TabSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thumbnail mode.
        /// </summary>
        public static string GAL_ThumbMode {
            get {
                return ResourceManager.GetString("GAL_ThumbMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thumbnail.
        /// </summary>
        public static string GAL_Thumbnail {
            get {
                return ResourceManager.GetString("GAL_Thumbnail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thumbnail options.
        /// </summary>
        public static string GAL_ThumbnailOptions {
            get {
                return ResourceManager.GetString("GAL_ThumbnailOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title &amp; Description.
        /// </summary>
        public static string GAL_TitleAndDescription {
            get {
                return ResourceManager.GetString("GAL_TitleAndDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item type.
        /// </summary>
        public static string GAL_Type {
            get {
                return ResourceManager.GetString("GAL_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upload Image.
        /// </summary>
        public static string GAL_UploadImageTitle {
            get {
                return ResourceManager.GetString("GAL_UploadImageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to visible.
        /// </summary>
        public static string GAL_Visible {
            get {
                return ResourceManager.GetString("GAL_Visible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image Gallery.
        /// </summary>
        public static string GAL_WindowTitle {
            get {
                return ResourceManager.GetString("GAL_WindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Row.
        /// </summary>
        public static string GLOBAL_AddRow {
            get {
                return ResourceManager.GetString("GLOBAL_AddRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Availability.
        /// </summary>
        public static string GLOBAL_ApiAvailability {
            get {
                return ResourceManager.GetString("GLOBAL_ApiAvailability", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Browse.
        /// </summary>
        public static string GLOBAL_Browse {
            get {
                return ResourceManager.GetString("GLOBAL_Browse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string GLOBAL_Cancel {
            get {
                return ResourceManager.GetString("GLOBAL_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string GLOBAL_Close {
            get {
                return ResourceManager.GetString("GLOBAL_Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Commands.
        /// </summary>
        public static string GLOBAL_Commands {
            get {
                return ResourceManager.GetString("GLOBAL_Commands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Optimistic concurrency error! You fail to save your information because someone else has already did it. There is nothing you can do. Unfortunately you will loose your data. Apologize for that. Better luck next time..
        /// </summary>
        public static string GLOBAL_ConcurrenyError {
            get {
                return ResourceManager.GetString("GLOBAL_ConcurrenyError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        public static string GLOBAL_Copy {
            get {
                return ResourceManager.GetString("GLOBAL_Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copyright.
        /// </summary>
        public static string GLOBAL_Copyright {
            get {
                return ResourceManager.GetString("GLOBAL_Copyright", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string GLOBAL_Delete {
            get {
                return ResourceManager.GetString("GLOBAL_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string GLOBAL_Description {
            get {
                return ResourceManager.GetString("GLOBAL_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Down.
        /// </summary>
        public static string GLOBAL_Down {
            get {
                return ResourceManager.GetString("GLOBAL_Down", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download.
        /// </summary>
        public static string GLOBAL_Download {
            get {
                return ResourceManager.GetString("GLOBAL_Download", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        public static string GLOBAL_Edit {
            get {
                return ResourceManager.GetString("GLOBAL_Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string GLOBAL_Error {
            get {
                return ResourceManager.GetString("GLOBAL_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File name.
        /// </summary>
        public static string GLOBAL_FileName {
            get {
                return ResourceManager.GetString("GLOBAL_FileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Headlines.
        /// </summary>
        public static string GLOBAL_Headlines {
            get {
                return ResourceManager.GetString("GLOBAL_Headlines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to History.
        /// </summary>
        public static string GLOBAL_History {
            get {
                return ResourceManager.GetString("GLOBAL_History", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Id.
        /// </summary>
        public static string GLOBAL_Id {
            get {
                return ResourceManager.GetString("GLOBAL_Id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image.
        /// </summary>
        public static string GLOBAL_Image {
            get {
                return ResourceManager.GetString("GLOBAL_Image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert.
        /// </summary>
        public static string GLOBAL_Insert {
            get {
                return ResourceManager.GetString("GLOBAL_Insert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Label.
        /// </summary>
        public static string GLOBAL_Label {
            get {
                return ResourceManager.GetString("GLOBAL_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        public static string GLOBAL_Language {
            get {
                return ResourceManager.GetString("GLOBAL_Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CMS - Content PANEL.
        /// </summary>
        public static string GLOBAL_MasterPage_Title {
            get {
                return ResourceManager.GetString("GLOBAL_MasterPage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string GLOBAL_Name {
            get {
                return ResourceManager.GetString("GLOBAL_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        public static string GLOBAL_New {
            get {
                return ResourceManager.GetString("GLOBAL_New", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string GLOBAL_No {
            get {
                return ResourceManager.GetString("GLOBAL_No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string GLOBAL_OK {
            get {
                return ResourceManager.GetString("GLOBAL_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path.
        /// </summary>
        public static string GLOBAL_Path {
            get {
                return ResourceManager.GetString("GLOBAL_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preview.
        /// </summary>
        public static string GLOBAL_Preview {
            get {
                return ResourceManager.GetString("GLOBAL_Preview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh.
        /// </summary>
        public static string GLOBAL_Refresh {
            get {
                return ResourceManager.GetString("GLOBAL_Refresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string GLOBAL_Save {
            get {
                return ResourceManager.GetString("GLOBAL_Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save as new.
        /// </summary>
        public static string GLOBAL_SaveAsNew {
            get {
                return ResourceManager.GetString("GLOBAL_SaveAsNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test.
        /// </summary>
        public static string GLOBAL_Test {
            get {
                return ResourceManager.GetString("GLOBAL_Test", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text.
        /// </summary>
        public static string GLOBAL_Text {
            get {
                return ResourceManager.GetString("GLOBAL_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        public static string GLOBAL_Title {
            get {
                return ResourceManager.GetString("GLOBAL_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string GLOBAL_Unknown {
            get {
                return ResourceManager.GetString("GLOBAL_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Up.
        /// </summary>
        public static string GLOBAL_Up {
            get {
                return ResourceManager.GetString("GLOBAL_Up", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upload.
        /// </summary>
        public static string GLOBAL_Upload {
            get {
                return ResourceManager.GetString("GLOBAL_Upload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string GLOBAL_Yes {
            get {
                return ResourceManager.GetString("GLOBAL_Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] icon_blog {
            get {
                object obj = ResourceManager.GetObject("icon_blog", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text.
        /// </summary>
        public static string IMG_AltText {
            get {
                return ResourceManager.GetString("IMG_AltText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Css Class.
        /// </summary>
        public static string IMG_CssClass {
            get {
                return ResourceManager.GetString("IMG_CssClass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide.
        /// </summary>
        public static string IMG_Hide {
            get {
                return ResourceManager.GetString("IMG_Hide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset.
        /// </summary>
        public static string IMG_Reset {
            get {
                return ResourceManager.GetString("IMG_Reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tooltip.
        /// </summary>
        public static string IMG_ToolTip {
            get {
                return ResourceManager.GetString("IMG_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Css.
        /// </summary>
        public static string LINK_CSS {
            get {
                return ResourceManager.GetString("LINK_CSS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default.
        /// </summary>
        public static string LINK_CSS_Empty {
            get {
                return ResourceManager.GetString("LINK_CSS_Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Css class.
        /// </summary>
        public static string LINK_CssClass {
            get {
                return ResourceManager.GetString("LINK_CssClass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download.
        /// </summary>
        public static string LINK_Download {
            get {
                return ResourceManager.GetString("LINK_Download", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tip: To force a download of a file, check the &quot;Download&quot; checkbox located next to a file name in the file manager..
        /// </summary>
        public static string LINK_DownloadFileName {
            get {
                return ResourceManager.GetString("LINK_DownloadFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-mail.
        /// </summary>
        public static string LINK_EMail {
            get {
                return ResourceManager.GetString("LINK_EMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please, specify an E-mail address in the addres field..
        /// </summary>
        public static string LINK_EMail_Empty {
            get {
                return ResourceManager.GetString("LINK_EMail_Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-mail body.
        /// </summary>
        public static string LINK_EMailBody {
            get {
                return ResourceManager.GetString("LINK_EMailBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-mail body is empty. Use the E-mail Body field to specify it..
        /// </summary>
        public static string LINK_EMailBody_Empty {
            get {
                return ResourceManager.GetString("LINK_EMailBody_Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Format.
        /// </summary>
        public static string LINK_EMailOptions {
            get {
                return ResourceManager.GetString("LINK_EMailOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-mail subject.
        /// </summary>
        public static string LINK_EMailSubject {
            get {
                return ResourceManager.GetString("LINK_EMailSubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-mail subject is empty. Use the E-mail Subject field to specify it..
        /// </summary>
        public static string LINK_EMailSubject_Empty {
            get {
                return ResourceManager.GetString("LINK_EMailSubject_Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tooltip.
        /// </summary>
        public static string LINK_EMailTitle {
            get {
                return ResourceManager.GetString("LINK_EMailTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-mail title is empty. Use the Tooltip field to specify it..
        /// </summary>
        public static string LINK_EMailTitle_Empty {
            get {
                return ResourceManager.GetString("LINK_EMailTitle_Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download.
        /// </summary>
        public static string LINK_FileDownload {
            get {
                return ResourceManager.GetString("LINK_FileDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link.
        /// </summary>
        public static string LINK_Hyperlink {
            get {
                return ResourceManager.GetString("LINK_Hyperlink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email address is invalid..
        /// </summary>
        public static string LINK_InvalidEMail {
            get {
                return ResourceManager.GetString("LINK_InvalidEMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link is invalid..
        /// </summary>
        public static string LINK_InvalidLink {
            get {
                return ResourceManager.GetString("LINK_InvalidLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lang.
        /// </summary>
        public static string LINK_Lang {
            get {
                return ResourceManager.GetString("LINK_Lang", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Url.
        /// </summary>
        public static string LINK_Link {
            get {
                return ResourceManager.GetString("LINK_Link", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please, specify a URL address in the addres field. Use the Title field to specify it..
        /// </summary>
        public static string LINK_Link_Empty {
            get {
                return ResourceManager.GetString("LINK_Link_Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options.
        /// </summary>
        public static string LINK_LinkOptions {
            get {
                return ResourceManager.GetString("LINK_LinkOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CMS - LINKS MANAGER.
        /// </summary>
        public static string LINK_LinksManagerPage_Title {
            get {
                return ResourceManager.GetString("LINK_LinksManagerPage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Media.
        /// </summary>
        public static string LINK_Media {
            get {
                return ResourceManager.GetString("LINK_Media", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Media / Site links.
        /// </summary>
        public static string LINK_MediaLabel {
            get {
                return ResourceManager.GetString("LINK_MediaLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options.
        /// </summary>
        public static string LINK_Options {
            get {
                return ResourceManager.GetString("LINK_Options", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Properties.
        /// </summary>
        public static string LINK_Properties {
            get {
                return ResourceManager.GetString("LINK_Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rel Attribute.
        /// </summary>
        public static string LINK_Rel {
            get {
                return ResourceManager.GetString("LINK_Rel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset.
        /// </summary>
        public static string LINK_Reset {
            get {
                return ResourceManager.GetString("LINK_Reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Site Structure.
        /// </summary>
        public static string LINK_SiteStructure {
            get {
                return ResourceManager.GetString("LINK_SiteStructure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Styles.
        /// </summary>
        public static string LINK_Styles {
            get {
                return ResourceManager.GetString("LINK_Styles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-Mail.
        /// </summary>
        public static string LINK_Tab_EMail {
            get {
                return ResourceManager.GetString("LINK_Tab_EMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link.
        /// </summary>
        public static string LINK_Tab_Hyperlink {
            get {
                return ResourceManager.GetString("LINK_Tab_Hyperlink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Target.
        /// </summary>
        public static string LINK_Target {
            get {
                return ResourceManager.GetString("LINK_Target", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Label.
        /// </summary>
        public static string LINK_Title {
            get {
                return ResourceManager.GetString("LINK_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please, specify a display label in the text field..
        /// </summary>
        public static string LINK_Title_Empty {
            get {
                return ResourceManager.GetString("LINK_Title_Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tooltip.
        /// </summary>
        public static string LINK_Tooltip {
            get {
                return ResourceManager.GetString("LINK_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link.
        /// </summary>
        public static string LNK_Link {
            get {
                return ResourceManager.GetString("LNK_Link", resourceCulture);
            }
        }
    }
}
