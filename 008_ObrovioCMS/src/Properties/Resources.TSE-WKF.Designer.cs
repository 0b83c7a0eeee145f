namespace Obrovio.CMS.Properties {
    /// <summary>
    ///   Třída prostředků se silnými typy pro vyhledávání lokalizovaných řetězců atd.
    /// </summary>
    // Tato třída byla automaticky vygenerována pomocí třídy StronglyTypedResourceBuilder.
    // s využitím programu, jako je ResGen nebo Visual Studio.
    // Chcete-li přidat nebo odebrat člena, upravte soubor .ResX a pak program ResGen
    // spusťte znovu nebo se znovu vygeneruje sestava VS.
    public partial class Resources {
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Platnost od {0} do {1}.
        /// </summary>
        public static string TSE_PageAction_Template_Name {
            get {
                return ResourceManager.GetString("TSE_PageAction_Template_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Item was not saved.
        /// </summary>
        public static string TSE_SaveFailed {
            get {
                return ResourceManager.GetString("TSE_SaveFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Item was saved.
        /// </summary>
        public static string TSE_SaveSuccessful {
            get {
                return ResourceManager.GetString("TSE_SaveSuccessful", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Jako první.
        /// </summary>
        public static string TSE_SitemapAction_ItemPositionType_First {
            get {
                return ResourceManager.GetString("TSE_SitemapAction_ItemPositionType_First", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Jako poslední.
        /// </summary>
        public static string TSE_SitemapAction_ItemPositionType_Last {
            get {
                return ResourceManager.GetString("TSE_SitemapAction_ItemPositionType_Last", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Délka názvu stránky: od {0} do {1}.
        /// </summary>
        public static string TSE_SitemapAction_MaxLength {
            get {
                return ResourceManager.GetString("TSE_SitemapAction_MaxLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Formát názvu stránky: Pouze základní znaky bez diakritiky.
        /// </summary>
        public static string TSE_SitemapAction_NameFormat {
            get {
                return ResourceManager.GetString("TSE_SitemapAction_NameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Formát adresy: Pouze základní znaky bez diakritiky, mezery budou nahrazeny pomlčkou. Spojování názvu adresy je v každé úrovni odděleno znakem &apos;/&apos;.
        /// </summary>
        public static string TSE_SitemapAction_PathFormat {
            get {
                return ResourceManager.GetString("TSE_SitemapAction_PathFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Pozice.
        /// </summary>
        public static string TSE_SitemapAction_PositionType {
            get {
                return ResourceManager.GetString("TSE_SitemapAction_PositionType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Nastavení.
        /// </summary>
        public static string TSE_SitemapAction_Settings {
            get {
                return ResourceManager.GetString("TSE_SitemapAction_Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Stránka.
        /// </summary>
        public static string TSE_SitemapAction_Sitemap {
            get {
                return ResourceManager.GetString("TSE_SitemapAction_Sitemap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný ID stránky.
        /// </summary>
        public static string TSE_SitemapAction_SitemapId {
            get {
                return ResourceManager.GetString("TSE_SitemapAction_SitemapId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Název stránky.
        /// </summary>
        public static string TSE_SitemapAction_SitemapName {
            get {
                return ResourceManager.GetString("TSE_SitemapAction_SitemapName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Akce.
        /// </summary>
        public static string TSE_Tabs_Actions {
            get {
                return ResourceManager.GetString("TSE_Tabs_Actions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Přístupnost.
        /// </summary>
        public static string TSE_Tabs_Availability {
            get {
                return ResourceManager.GetString("TSE_Tabs_Availability", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Hlavní.
        /// </summary>
        public static string TSE_Tabs_Main {
            get {
                return ResourceManager.GetString("TSE_Tabs_Main", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Název.
        /// </summary>
        public static string TSE_Task_Caption {
            get {
                return ResourceManager.GetString("TSE_Task_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Jazyky.
        /// </summary>
        public static string TSE_Task_Languages {
            get {
                return ResourceManager.GetString("TSE_Task_Languages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Plánovaná práce.
        /// </summary>
        public static string TSE_TaskId {
            get {
                return ResourceManager.GetString("TSE_TaskId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Typ.
        /// </summary>
        public static string TSE_TaskType {
            get {
                return ResourceManager.GetString("TSE_TaskType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Stránka.
        /// </summary>
        public static string TSE_TaskType_PageTask {
            get {
                return ResourceManager.GetString("TSE_TaskType_PageTask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Mapa stránek.
        /// </summary>
        public static string TSE_TaskType_SitemapTask {
            get {
                return ResourceManager.GetString("TSE_TaskType_SitemapTask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Nastavení.
        /// </summary>
        public static string TSE_Toolbox {
            get {
                return ResourceManager.GetString("TSE_Toolbox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Nová stránka.
        /// </summary>
        public static string URL_Add {
            get {
                return ResourceManager.GetString("URL_Add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Adresa.
        /// </summary>
        public static string URL_Address {
            get {
                return ResourceManager.GetString("URL_Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Aktivní.
        /// </summary>
        public static string URL_IsActive {
            get {
                return ResourceManager.GetString("URL_IsActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Opravdu chcete odstranit tento záznam?.
        /// </summary>
        public static string URL_RemoveConfirmation {
            get {
                return ResourceManager.GetString("URL_RemoveConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Smazat?.
        /// </summary>
        public static string URL_RemoveConfirmation_Title {
            get {
                return ResourceManager.GetString("URL_RemoveConfirmation_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Cíl.
        /// </summary>
        public static string URL_Target {
            get {
                return ResourceManager.GetString("URL_Target", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Uživatelské účty.
        /// </summary>
        public static string URO_AccountMembership {
            get {
                return ResourceManager.GetString("URO_AccountMembership", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Skupina stažená z Active Directory.
        /// </summary>
        public static string URO_ADGroupName {
            get {
                return ResourceManager.GetString("URO_ADGroupName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Smazání skupiny se nezdařilo: Skupina obsahuje uživatele.
        /// </summary>
        public static string URO_DeleteError {
            get {
                return ResourceManager.GetString("URO_DeleteError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Popis.
        /// </summary>
        public static string URO_Description {
            get {
                return ResourceManager.GetString("URO_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Upravit skupinu.
        /// </summary>
        public static string URO_EditRole {
            get {
                return ResourceManager.GetString("URO_EditRole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Popis.
        /// </summary>
        public static string URO_GroupDescription {
            get {
                return ResourceManager.GetString("URO_GroupDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Detaily skupiny.
        /// </summary>
        public static string URO_GroupDetails {
            get {
                return ResourceManager.GetString("URO_GroupDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný ID.
        /// </summary>
        public static string URO_GroupID {
            get {
                return ResourceManager.GetString("URO_GroupID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Název.
        /// </summary>
        public static string URO_GroupName {
            get {
                return ResourceManager.GetString("URO_GroupName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Název.
        /// </summary>
        public static string URO_Name {
            get {
                return ResourceManager.GetString("URO_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Skupina obsahuje {0} uživatelů.
        /// </summary>
        public static string URO_NumberOfUsersInRole {
            get {
                return ResourceManager.GetString("URO_NumberOfUsersInRole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný ID skupiny.
        /// </summary>
        public static string URO_UserRoleId {
            get {
                return ResourceManager.GetString("URO_UserRoleId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Správce účtů.
        /// </summary>
        public static string UserAccountAuthorityName {
            get {
                return ResourceManager.GetString("UserAccountAuthorityName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Jméno uživatele {0} ({1}).
        /// </summary>
        public static string USR_CaptionFormatString {
            get {
                return ResourceManager.GetString("USR_CaptionFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Komentář.
        /// </summary>
        public static string USR_Comment {
            get {
                return ResourceManager.GetString("USR_Comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Opravdu chcete odstranit tento záznam?.
        /// </summary>
        public static string USR_ConfirmDelete {
            get {
                return ResourceManager.GetString("USR_ConfirmDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Datum vytvoření.
        /// </summary>
        public static string USR_CreationDate {
            get {
                return ResourceManager.GetString("USR_CreationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Vytvořen.
        /// </summary>
        public static string USR_CreationDate_Short {
            get {
                return ResourceManager.GetString("USR_CreationDate_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Záznam se nepodařilo odstranit. Pouze administrátor nebo uživatel zapsaný ve skupině &apos;Správci účtů&apos; může odstranit tento uživatelský účet.
        /// </summary>
        public static string USR_DeleteError {
            get {
                return ResourceManager.GetString("USR_DeleteError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný E-mail.
        /// </summary>
        public static string USR_Email {
            get {
                return ResourceManager.GetString("USR_Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Počet pokusů s chybnou odpovědí.
        /// </summary>
        public static string USR_FailedPasswordAnswerAttemptCount {
            get {
                return ResourceManager.GetString("USR_FailedPasswordAnswerAttemptCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poslední pokus s chybnou odpovědí.
        /// </summary>
        public static string USR_FailedPasswordAnswerAttemptWindowStart {
            get {
                return ResourceManager.GetString("USR_FailedPasswordAnswerAttemptWindowStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Počet pokusů s chybným heslem.
        /// </summary>
        public static string USR_FailedPasswordAttemptCount {
            get {
                return ResourceManager.GetString("USR_FailedPasswordAttemptCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poslední pokus s chybným heslem.
        /// </summary>
        public static string USR_FailedPasswordAttemptWindowStart {
            get {
                return ResourceManager.GetString("USR_FailedPasswordAttemptWindowStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Jméno.
        /// </summary>
        public static string USR_FirstName {
            get {
                return ResourceManager.GetString("USR_FirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Přístup k účtu.
        /// </summary>
        public static string USR_Group_AccountAccessibility {
            get {
                return ResourceManager.GetString("USR_Group_AccountAccessibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Uživatelský účet.
        /// </summary>
        public static string USR_Group_AccountDetails {
            get {
                return ResourceManager.GetString("USR_Group_AccountDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Důležité datumy účtu.
        /// </summary>
        public static string USR_Group_Dates {
            get {
                return ResourceManager.GetString("USR_Group_Dates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Vlastník účtu.
        /// </summary>
        public static string USR_Group_OwnerName {
            get {
                return ResourceManager.GetString("USR_Group_OwnerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný GUID.
        /// </summary>
        public static string USR_Guid {
            get {
                return ResourceManager.GetString("USR_Guid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Vložit nový uživatelský účet.
        /// </summary>
        public static string USR_InsertCaption {
            get {
                return ResourceManager.GetString("USR_InsertCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Schválen.
        /// </summary>
        public static string USR_IsApproved {
            get {
                return ResourceManager.GetString("USR_IsApproved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Schválen.
        /// </summary>
        public static string USR_IsApproved_Short {
            get {
                return ResourceManager.GetString("USR_IsApproved_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Uzamčeno.
        /// </summary>
        public static string USR_IsLockedOut {
            get {
                return ResourceManager.GetString("USR_IsLockedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Uzamčen.
        /// </summary>
        public static string USR_IsLockedOut_Short {
            get {
                return ResourceManager.GetString("USR_IsLockedOut_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Online.
        /// </summary>
        public static string USR_IsOnLine {
            get {
                return ResourceManager.GetString("USR_IsOnLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Online.
        /// </summary>
        public static string USR_IsOnLine_Short {
            get {
                return ResourceManager.GetString("USR_IsOnLine_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Datum poslední činnosti.
        /// </summary>
        public static string USR_LastActivityDate {
            get {
                return ResourceManager.GetString("USR_LastActivityDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poslední aktivita.
        /// </summary>
        public static string USR_LastActivityDate_Short {
            get {
                return ResourceManager.GetString("USR_LastActivityDate_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Datum posledního odemknutí účtu.
        /// </summary>
        public static string USR_LastLockedOutDate {
            get {
                return ResourceManager.GetString("USR_LastLockedOutDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Datum posledního přihlášení.
        /// </summary>
        public static string USR_LastLoginDate {
            get {
                return ResourceManager.GetString("USR_LastLoginDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Datum poslední změny hesla.
        /// </summary>
        public static string USR_LastPasswordChangedDate {
            get {
                return ResourceManager.GetString("USR_LastPasswordChangedDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Přístupové jméno.
        /// </summary>
        public static string USR_Login {
            get {
                return ResourceManager.GetString("USR_Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Uživatelský účet.
        /// </summary>
        public static string USR_Manager_AccountDetails {
            get {
                return ResourceManager.GetString("USR_Manager_AccountDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Aktivita.
        /// </summary>
        public static string USR_Manager_ActivityTab {
            get {
                return ResourceManager.GetString("USR_Manager_ActivityTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Odpověď.
        /// </summary>
        public static string USR_Manager_Answer {
            get {
                return ResourceManager.GetString("USR_Manager_Answer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Při změně hesla musíte vždy zadávat odpověď na bezpečnostní otázku.
        /// </summary>
        public static string USR_Manager_AnswerTip {
            get {
                return ResourceManager.GetString("USR_Manager_AnswerTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Atributy.
        /// </summary>
        public static string USR_Manager_Attributes {
            get {
                return ResourceManager.GetString("USR_Manager_Attributes", resourceCulture);
            }
        }
        
        public static string USR_Manager_ChangePassword {
            get {
                return ResourceManager.GetString("USR_Manager_ChangePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Heslo (potvrzení).
        /// </summary>
        public static string USR_Manager_ConfirmPassword {
            get {
                return ResourceManager.GetString("USR_Manager_ConfirmPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Datum vytvoření.
        /// </summary>
        public static string USR_Manager_CreationDate {
            get {
                return ResourceManager.GetString("USR_Manager_CreationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Výchozí skupina.
        /// </summary>
        public static string USR_Manager_DefaultGroup {
            get {
                return ResourceManager.GetString("USR_Manager_DefaultGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný E-mail.
        /// </summary>
        public static string USR_Manager_Email {
            get {
                return ResourceManager.GetString("USR_Manager_Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Oddělený středníkem (;) seznam emailových adres.
        /// </summary>
        public static string USR_Manager_EmailTypeTip {
            get {
                return ResourceManager.GetString("USR_Manager_EmailTypeTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Počet pokusů s chybnou odpovědí.
        /// </summary>
        public static string USR_Manager_FailedAnswerAttempt {
            get {
                return ResourceManager.GetString("USR_Manager_FailedAnswerAttempt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poslední pokus.
        /// </summary>
        public static string USR_Manager_FailedAnswerWindow {
            get {
                return ResourceManager.GetString("USR_Manager_FailedAnswerWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Počet pokusů s chybným heslem.
        /// </summary>
        public static string USR_Manager_FailedPasswordAttempt {
            get {
                return ResourceManager.GetString("USR_Manager_FailedPasswordAttempt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poslední pokus.
        /// </summary>
        public static string USR_Manager_FailedPasswordAttemptWindow {
            get {
                return ResourceManager.GetString("USR_Manager_FailedPasswordAttemptWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Počet pokusů o zmenu.
        /// </summary>
        public static string USR_Manager_FailedTokenAttempt {
            get {
                return ResourceManager.GetString("USR_Manager_FailedTokenAttempt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poslední pokus.
        /// </summary>
        public static string USR_Manager_FailedTokenWindow {
            get {
                return ResourceManager.GetString("USR_Manager_FailedTokenWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Skupiny.
        /// </summary>
        public static string USR_Manager_GroupMembershipTab {
            get {
                return ResourceManager.GetString("USR_Manager_GroupMembershipTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný GUID.
        /// </summary>
        public static string USR_Manager_Guid {
            get {
                return ResourceManager.GetString("USR_Manager_Guid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Schválen.
        /// </summary>
        public static string USR_Manager_IsApproved {
            get {
                return ResourceManager.GetString("USR_Manager_IsApproved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Uzamčen.
        /// </summary>
        public static string USR_Manager_IsLockedOut {
            get {
                return ResourceManager.GetString("USR_Manager_IsLockedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poslední aktivita.
        /// </summary>
        public static string USR_Manager_LastActivity {
            get {
                return ResourceManager.GetString("USR_Manager_LastActivity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poslední odemčení.
        /// </summary>
        public static string USR_Manager_LastLockedOutDate {
            get {
                return ResourceManager.GetString("USR_Manager_LastLockedOutDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poslední přihlášení.
        /// </summary>
        public static string USR_Manager_LastLogin {
            get {
                return ResourceManager.GetString("USR_Manager_LastLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poslední změna hesla.
        /// </summary>
        public static string USR_Manager_LastPasswordChange {
            get {
                return ResourceManager.GetString("USR_Manager_LastPasswordChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Záznamy.
        /// </summary>
        public static string USR_Manager_Log {
            get {
                return ResourceManager.GetString("USR_Manager_Log", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Přístupové jméno.
        /// </summary>
        public static string USR_Manager_Login {
            get {
                return ResourceManager.GetString("USR_Manager_Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Hlavní informace.
        /// </summary>
        public static string USR_Manager_Main {
            get {
                return ResourceManager.GetString("USR_Manager_Main", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Jméno.
        /// </summary>
        public static string USR_Manager_Name {
            get {
                return ResourceManager.GetString("USR_Manager_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Nové heslo.
        /// </summary>
        public static string USR_Manager_NewPassword {
            get {
                return ResourceManager.GetString("USR_Manager_NewPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poznámka.
        /// </summary>
        public static string USR_Manager_Notes {
            get {
                return ResourceManager.GetString("USR_Manager_Notes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poznámky.
        /// </summary>
        public static string USR_Manager_NotesTab {
            get {
                return ResourceManager.GetString("USR_Manager_NotesTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Heslo.
        /// </summary>
        public static string USR_Manager_Password {
            get {
                return ResourceManager.GetString("USR_Manager_Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Heslo nemohlo být změněno. Další informace můžou být poskytnuty poskytovatelem aplikačních služeb.
        /// </summary>
        public static string USR_Manager_PasswordCantBeChanged {
            get {
                return ResourceManager.GetString("USR_Manager_PasswordCantBeChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Počet změn hesla.
        /// </summary>
        public static string USR_Manager_PasswordChangeCount {
            get {
                return ResourceManager.GetString("USR_Manager_PasswordChangeCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Heslo bude změněno při příštím uložení záznamu..
        /// </summary>
        public static string USR_Manager_PasswordChanged {
            get {
                return ResourceManager.GetString("USR_Manager_PasswordChanged", resourceCulture);
            }
        }
        
        public static string USR_Manager_PasswordNotChanged {
            get {
                return ResourceManager.GetString("USR_Manager_PasswordNotChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Hesla nesouhlasí.
        /// </summary>
        public static string USR_Manager_PasswordsMismatch {
            get {
                return ResourceManager.GetString("USR_Manager_PasswordsMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Nastavení hesla.
        /// </summary>
        public static string USR_Manager_PasswordTab {
            get {
                return ResourceManager.GetString("USR_Manager_PasswordTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Kontrola hesla.
        /// </summary>
        public static string USR_Manager_PasswordValidator {
            get {
                return ResourceManager.GetString("USR_Manager_PasswordValidator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Oprávnění.
        /// </summary>
        public static string USR_Manager_Permissions {
            get {
                return ResourceManager.GetString("USR_Manager_Permissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Otázka.
        /// </summary>
        public static string USR_Manager_Question {
            get {
                return ResourceManager.GetString("USR_Manager_Question", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Při změně hesla musíte vždy zadávat bezpečnostní otázku.
        /// </summary>
        public static string USR_Manager_QuestionTip {
            get {
                return ResourceManager.GetString("USR_Manager_QuestionTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Příjmení.
        /// </summary>
        public static string USR_Manager_Surname {
            get {
                return ResourceManager.GetString("USR_Manager_Surname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Počet pokusů o zmenu.
        /// </summary>
        public static string USR_Manager_TokenRequestsCount {
            get {
                return ResourceManager.GetString("USR_Manager_TokenRequestsCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Poslední pokus.
        /// </summary>
        public static string USR_Manager_TokenRequestsWindowStart {
            get {
                return ResourceManager.GetString("USR_Manager_TokenRequestsWindowStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Při vytvoření účtu musíte zadat typ emailu.
        /// </summary>
        public static string USR_Manager_TypeTip {
            get {
                return ResourceManager.GetString("USR_Manager_TypeTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný ID správce účtu.
        /// </summary>
        public static string USR_Manager_UserAccountAuthorityId {
            get {
                return ResourceManager.GetString("USR_Manager_UserAccountAuthorityId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný ID uživatele.
        /// </summary>
        public static string USR_Manager_UserId {
            get {
                return ResourceManager.GetString("USR_Manager_UserId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Upozornit uživatele.
        /// </summary>
        public static string USR_Manager_UserNotification {
            get {
                return ResourceManager.GetString("USR_Manager_UserNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Jméno.
        /// </summary>
        public static string USR_Name {
            get {
                return ResourceManager.GetString("USR_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Odpověď.
        /// </summary>
        public static string USR_PasswordAnswer {
            get {
                return ResourceManager.GetString("USR_PasswordAnswer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Počet změn hesla.
        /// </summary>
        public static string USR_PasswordChangedCount {
            get {
                return ResourceManager.GetString("USR_PasswordChangedCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Otázka.
        /// </summary>
        public static string USR_PasswordQuestion {
            get {
                return ResourceManager.GetString("USR_PasswordQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Příjmení.
        /// </summary>
        public static string USR_SurName {
            get {
                return ResourceManager.GetString("USR_SurName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný ID.
        /// </summary>
        public static string USR_UserId {
            get {
                return ResourceManager.GetString("USR_UserId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Datum vytvoření.
        /// </summary>
        public static string WKF_DateCreated {
            get {
                return ResourceManager.GetString("WKF_DateCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Datum modifikace.
        /// </summary>
        public static string WKF_DateModified {
            get {
                return ResourceManager.GetString("WKF_DateModified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Popis.
        /// </summary>
        public static string WKF_Description {
            get {
                return ResourceManager.GetString("WKF_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Povoleno.
        /// </summary>
        public static string WKF_Enabled {
            get {
                return ResourceManager.GetString("WKF_Enabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Schvalovací proces.
        /// </summary>
        public static string WKF_GeneralSettings {
            get {
                return ResourceManager.GetString("WKF_GeneralSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný ID.
        /// </summary>
        public static string WKF_Id {
            get {
                return ResourceManager.GetString("WKF_Id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Info.
        /// </summary>
        public static string WKF_Info {
            get {
                return ResourceManager.GetString("WKF_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Název.
        /// </summary>
        public static string WKF_Name {
            get {
                return ResourceManager.GetString("WKF_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Název (vyžadováno).
        /// </summary>
        public static string WKF_Name_Req {
            get {
                return ResourceManager.GetString("WKF_Name_Req", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Popis.
        /// </summary>
        public static string WKF_Step_Desc {
            get {
                return ResourceManager.GetString("WKF_Step_Desc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Schvalovatel.
        /// </summary>
        public static string WKF_Step_User {
            get {
                return ResourceManager.GetString("WKF_Step_User", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Role schvalovatele.
        /// </summary>
        public static string WKF_Step_UserRole {
            get {
                return ResourceManager.GetString("WKF_Step_UserRole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Schvalovací kroky.
        /// </summary>
        public static string WKF_Steps {
            get {
                return ResourceManager.GetString("WKF_Steps", resourceCulture);
            }
        }
        
        public static string WKF_StepsEmpty {
            get {
                return ResourceManager.GetString("WKF_StepsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Obecné.
        /// </summary>
        public static string WKF_Tab_General {
            get {
                return ResourceManager.GetString("WKF_Tab_General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Kroky.
        /// </summary>
        public static string WKF_Tab_Steps {
            get {
                return ResourceManager.GetString("WKF_Tab_Steps", resourceCulture);
            }
        }
    }
}
