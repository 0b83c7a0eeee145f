/*
 * Gives the CMS typed, static access to its stored settings and seeds default values for them.
 * Configuration.Init runs four nested Init methods. Each one checks
 * ApplicationContext.Current.Settings for a key and creates it with a default only when it is
 * missing, so values already stored are left as they are. A key is a prefix such as "CMS." or
 * "CMS.Security." plus an enum member name or a string constant, and the seeding code and the
 * accessor must build the same string. Telerik alone reads from the application's config file
 * through ConfigurationManager instead of the settings store.
 */
using System;
using System.Drawing;
using System.Configuration;
using Obrovio.Common;
using Obrovio.Common.Security;
using Obrovio.Common.Settings;

namespace Obrovio.CMS.Settings
{
	/// <summary>
	/// Groups the settings into nested static classes, one per key prefix. AppSettings,
	/// GallerySettings, SecuritySettings and StatisticsSettings are backed by
	/// ApplicationContext.Current.Settings and are seeded by Init below. Telerik is read from the
	/// config file and needs no seeding. Some groups hold ConfigurationItem wrappers built once in
	/// a static constructor. Others expose plain properties that look up the store on every get and
	/// set.
	/// </summary>
	public static class Configuration
	{
		/// <summary>
		/// Each member's ToString() name becomes the text after "CMS." in a stored key, so
		/// ConfigurationKey.SMTPPort yields "CMS.SMTPPort". Renaming a member therefore changes the
		/// key that is looked up and seeded. Settings stored under the old name would no longer be
		/// found, and Init would create a fresh default under the new one. Several wrapper
		/// properties are named differently from their keys, such as MaxFileUploadSize for
		/// MaxUploadFileSize, EditorCss for RadEditorCSS and ImageCacheResolutions for
		/// ImgCacheResolutions. Look keys up by the enum member, not the property.
		/// </summary>
		private enum ConfigurationKey { Id, ImagesId, WebPath, WebAdminPath, WebAdminSSL, DashboardStart, DashboardStartPageUrl, DefaultLanguage, PageDefault, Page403, Page404, Page500, DownloadPath, UploadPath, GalleryDownloadPath, GalleryUploadPath, ImagesDownloadPath, ImagesUploadPath, CacheServicesTime, CacheCouponsTime, CacheGalleriesTime, CacheCSSTime, MailFrom, MailTo, SMTPServer, SMTPPort, SMTPUserName, SMTPPassword, SMTPSSL, SMTPTimeout, SMTPIsPaused, SSLSupport, CacheTreeItemsTime, SetLastModified, CacheGlobalVarTime, RadEditorCSS, PDFPanelCSS, MaxUploadFileSize, DashboardTaskPanelConfig, eCommerceEnabled, ImgCacheResolutions, WebAdminRequireSSL, WebAdminAllowedIPs, WindowsAuthAllowedIPs, ProtectAttachments, SmsUserName, SmsPassword, ObrovioSmsCustomer, ObrovioSmsSender, SmsSender, IsSmsPasswordHashed, UserMailNotification_NewAccount, UserMailNotification_AccountUpdated, UserMailNotification_PasswordChanged, WorkflowEnabled, AllowHTMLSourceEdit, CmsMailEnabled, CmsMailNotificationsEnabled, ChatEnabled, ChatSessionProlongationInSec, ChatClientPingIntervalSeconds, OAuthDefaultRedirectUri, ProtectApi, RefreshDatesOfLastUpdatedDataBlock };

		/// <summary>
		/// Initializes the settings.
		/// </summary>
		public static void Init()
		{
			// AppSettings has an explicit static constructor, and C# runs it before the first
			// static member is used. This call therefore builds every AppSettings wrapper before
			// any AppSettings key is seeded. Each group's Init touches only keys with its own
			// prefix. Calling the four in another order would not change which keys exist or their
			// defaults.
			AppSettings.Init();
			GallerySettings.Init();
			// Like AppSettings, SecuritySettings has a static constructor, so this call first
			// builds its password-policy and API wrappers and then seeds the security keys.
			// GallerySettings and StatisticsSettings have no static constructor and only run their
			// Init.
			SecuritySettings.Init();
			StatisticsSettings.Init();
		}

		/// <summary>
		/// Holds the "CMS."-prefixed settings as ConfigurationItem wrappers and seeds their
		/// defaults in Init. Init also seeds the keys read by the nested ContactForm class, which
		/// shares this prefix. Every wrapper is created in the static constructor and exposed
		/// through a property with a private setter. Callers can use the wrapper but cannot swap it
		/// for another instance.
		/// </summary>
		public static class AppSettings
		{
			/// <summary>
			/// ContactForm is nested inside AppSettings, so it can read this private constant and
			/// builds its keys with the same "CMS." prefix.
			/// </summary>
			private const string Prefix = "CMS.";

			/// <summary>
			/// Getter delegate shared by every TimeSpan item. It reads the stored Int_Value as a
			/// count of seconds. A setting with no int value gives GetValueOrDefault(0), so the
			/// result is TimeSpan.Zero rather than an exception. Example: a stored 600 becomes new
			/// TimeSpan(0, 0, 600), which is 10 minutes.
			/// </summary>
			private static TimeSpan GetTimeSpanValue(ConfigurationItem<TimeSpan> ci)
			{
				return new TimeSpan(0, 0, ci.Setting.Int_Value.GetValueOrDefault(0));
			}

			/// <summary>
			/// Setter delegate paired with GetTimeSpanValue, so a value written here reads back in
			/// the same seconds encoding. Only whole seconds are kept, because the cast truncates
			/// TotalSeconds toward zero. Example: 90.7 seconds are stored as 90 and read back as 1
			/// minute 30 seconds.
			/// </summary>
			private static void SetTimeSpanValue(ConfigurationItem<TimeSpan> ci, TimeSpan newValue)
			{
				ci.Setting.Int_Value = (int)newValue.TotalSeconds;
			}

			/// <summary>
			/// Builds one wrapper per setting, and each key string must match the one Init seeds.
			/// Plain string, bool and int items pass only the key. TimeSpan and string[] items also
			/// pass string.Empty and a getter and setter delegate pair. That pair converts between
			/// the stored Int_Value or String_Value and the exposed type. New settings need a
			/// wrapper here, a property below and a seeding check in Init.
			/// </summary>
			static AppSettings()
			{
				// Id and ImagesId are plain string items. Init fills their keys with freshly
				// generated GUID text only when the keys are absent.
				Id = new ConfigurationItem<string>(Prefix + ConfigurationKey.Id.ToString());
				ImagesId = new ConfigurationItem<string>(Prefix + ConfigurationKey.ImagesId.ToString());
				WebPath = new ConfigurationItem<string>(Prefix + ConfigurationKey.WebPath.ToString());
				WebAdminPath = new ConfigurationItem<string>(Prefix + ConfigurationKey.WebAdminPath.ToString());
				WebAdminRequireSSL = new ConfigurationItem<bool>(Prefix + ConfigurationKey.WebAdminRequireSSL.ToString());
				// WebAdminAllowedIPs and WindowsAuthAllowedIPs are exposed as raw strings, and
				// this wrapper does no parsing of its own. Init seeds WindowsAuthAllowedIPs with
				// the text produced by IPRangeList.ToString() for two loopback ranges.
				WebAdminAllowedIPs = new ConfigurationItem<string>(Prefix + ConfigurationKey.WebAdminAllowedIPs.ToString());
				WindowsAuthAllowedIPs = new ConfigurationItem<string>(Prefix + ConfigurationKey.WindowsAuthAllowedIPs.ToString());
				DefaultLanguage = new ConfigurationItem<string>(Prefix + ConfigurationKey.DefaultLanguage.ToString());
				PageDefault = new ConfigurationItem<string>(Prefix + ConfigurationKey.PageDefault.ToString());
				Page403 = new ConfigurationItem<string>(Prefix + ConfigurationKey.Page403.ToString());
				Page404 = new ConfigurationItem<string>(Prefix + ConfigurationKey.Page404.ToString());
				Page500 = new ConfigurationItem<string>(Prefix + ConfigurationKey.Page500.ToString());
				// DashboardStart is an int item seeded to 1 by Init. DashboardStartPageUrl is a
				// string item seeded empty.
				DashboardStart = new ConfigurationItem<int>(Prefix + ConfigurationKey.DashboardStart.ToString());
				DashboardStartPageUrl = new ConfigurationItem<string>(Prefix + ConfigurationKey.DashboardStartPageUrl.ToString());
				// The download and upload path for each area are separate keys, even though Init
				// seeds both keys of a pair with the same value. Changing one path of a pair
				// therefore leaves the other as it was.
				DownloadPath = new ConfigurationItem<string>(Prefix + ConfigurationKey.DownloadPath.ToString());
				UploadPath = new ConfigurationItem<string>(Prefix + ConfigurationKey.UploadPath.ToString());
				GalleryDownloadPath = new ConfigurationItem<string>(Prefix + ConfigurationKey.GalleryDownloadPath.ToString());
				GalleryUploadPath = new ConfigurationItem<string>(Prefix + ConfigurationKey.GalleryUploadPath.ToString());
				ImagesDownloadPath = new ConfigurationItem<string>(Prefix + ConfigurationKey.ImagesDownloadPath.ToString());
				ImagesUploadPath = new ConfigurationItem<string>(Prefix + ConfigurationKey.ImagesUploadPath.ToString());
				DashboardTaskPanelConfig = new ConfigurationItem<string>(Prefix + ConfigurationKey.DashboardTaskPanelConfig.ToString());
				SSLSupport = new ConfigurationItem<bool>(Prefix + ConfigurationKey.SSLSupport.ToString());
				// The feature switches eCommerceEnabled, CmsMailEnabled,
				// CmsMailNotificationsEnabled and ChatEnabled are plain bool items. Init seeds
				// each to false.
				eCommerceEnabled = new ConfigurationItem<bool>(Prefix + ConfigurationKey.eCommerceEnabled.ToString());
				CmsMailEnabled = new ConfigurationItem<bool>(Prefix + ConfigurationKey.CmsMailEnabled.ToString());
				CmsMailNotificationsEnabled = new ConfigurationItem<bool>(Prefix + ConfigurationKey.CmsMailNotificationsEnabled.ToString());
				ChatEnabled = new ConfigurationItem<bool>(Prefix + ConfigurationKey.ChatEnabled.ToString());
				// Despite the "InSec" and "Seconds" suffixes, both chat items are exposed as
				// TimeSpan, and the stored integer is the second count. Example: Init's 604800
				// reads back as 7 days, because 604800 / 86400 = 7. The ping interval's 10 reads
				// back as 10 seconds.
				ChatSessionProlongationInSec = new ConfigurationItem<TimeSpan>(Prefix + ConfigurationKey.ChatSessionProlongationInSec.ToString(), string.Empty, new ConfigurationItem<TimeSpan>.GetSettingValue(GetTimeSpanValue), new ConfigurationItem<TimeSpan>.SetSettingValue(SetTimeSpanValue));
				ChatClientPingIntervalSeconds = new ConfigurationItem<TimeSpan>(Prefix + ConfigurationKey.ChatClientPingIntervalSeconds.ToString(), string.Empty, new ConfigurationItem<TimeSpan>.GetSettingValue(GetTimeSpanValue), new ConfigurationItem<TimeSpan>.SetSettingValue(SetTimeSpanValue));
				SetLastModified = new ConfigurationItem<bool>(Prefix + ConfigurationKey.SetLastModified.ToString());
				AllowHTMLSourceEdit = new ConfigurationItem<bool>(Prefix + ConfigurationKey.AllowHTMLSourceEdit.ToString());
				// The property is named MaxFileUploadSize, but the key is CMS.MaxUploadFileSize.
				// Init seeds this key with 25 << 20.
				MaxFileUploadSize = new ConfigurationItem<int>(Prefix + ConfigurationKey.MaxUploadFileSize.ToString());
				// Stores a list as one ';'-separated string under CMS.RadEditorCSS. Reading splits
				// on every ';' with no trimming or removal of empty entries. "a.css;b.css" gives
				// two items, "a.css;;b.css" gives three with an empty middle one, and a null or
				// empty string gives an empty array. Writing joins with ';' and turns null or an
				// empty array into string.Empty. An entry that itself contains ';' comes back as
				// two entries.
				EditorCss = new ConfigurationItem<string[]>(Prefix + ConfigurationKey.RadEditorCSS.ToString(), string.Empty,
					new ConfigurationItem<string[]>.GetSettingValue(ci => !string.IsNullOrEmpty(ci.Setting.String_Value) ? ci.Setting.String_Value.Split(';') : new string[0]),
					new ConfigurationItem<string[]>.SetSettingValue((ci, value) => ci.Setting.String_Value = (value != null && value.Length != 0) ? string.Join(";", value) : string.Empty));
				// Same ';' encoding as EditorCss, under the key CMS.PDFPanelCSS. The two lambdas
				// are written out separately for each item, so a change to the format has to be
				// made in both places.
				PdfPanelCss = new ConfigurationItem<string[]>(Prefix + ConfigurationKey.PDFPanelCSS.ToString(), string.Empty,
					new ConfigurationItem<string[]>.GetSettingValue(ci => !string.IsNullOrEmpty(ci.Setting.String_Value) ? ci.Setting.String_Value.Split(';') : new string[0]),
					new ConfigurationItem<string[]>.SetSettingValue((ci, value) => ci.Setting.String_Value = (value != null && value.Length != 0) ? string.Join(";", value) : string.Empty));
				// All cache durations use the seconds encoding of GetTimeSpanValue and
				// SetTimeSpanValue. With Init's defaults, CacheTreeItemsTime and CacheCouponsTime
				// read as 2 minutes (120). CacheServicesTime, CacheGalleriesTime and CacheCSSTime
				// read as 10 minutes (600), and CacheGlobalVarTime as 1 minute (60).
				CacheTreeItemsTime = new ConfigurationItem<TimeSpan>(Prefix + ConfigurationKey.CacheTreeItemsTime.ToString(), string.Empty, new ConfigurationItem<TimeSpan>.GetSettingValue(GetTimeSpanValue), new ConfigurationItem<TimeSpan>.SetSettingValue(SetTimeSpanValue));
				CacheServicesTime = new ConfigurationItem<TimeSpan>(Prefix + ConfigurationKey.CacheServicesTime.ToString(), string.Empty, new ConfigurationItem<TimeSpan>.GetSettingValue(GetTimeSpanValue), new ConfigurationItem<TimeSpan>.SetSettingValue(SetTimeSpanValue));
				CacheCouponsTime = new ConfigurationItem<TimeSpan>(Prefix + ConfigurationKey.CacheCouponsTime.ToString(), string.Empty, new ConfigurationItem<TimeSpan>.GetSettingValue(GetTimeSpanValue), new ConfigurationItem<TimeSpan>.SetSettingValue(SetTimeSpanValue));
				CacheGalleriesTime = new ConfigurationItem<TimeSpan>(Prefix + ConfigurationKey.CacheGalleriesTime.ToString(), string.Empty, new ConfigurationItem<TimeSpan>.GetSettingValue(GetTimeSpanValue), new ConfigurationItem<TimeSpan>.SetSettingValue(SetTimeSpanValue));
				CacheCSSTime = new ConfigurationItem<TimeSpan>(Prefix + ConfigurationKey.CacheCSSTime.ToString(), string.Empty, new ConfigurationItem<TimeSpan>.GetSettingValue(GetTimeSpanValue), new ConfigurationItem<TimeSpan>.SetSettingValue(SetTimeSpanValue));
				CacheGlobalVarTime = new ConfigurationItem<TimeSpan>(Prefix + ConfigurationKey.CacheGlobalVarTime.ToString(), string.Empty, new ConfigurationItem<TimeSpan>.GetSettingValue(GetTimeSpanValue), new ConfigurationItem<TimeSpan>.SetSettingValue(SetTimeSpanValue));
				// ImageCacheResolutions reads the key CMS.ImgCacheResolutions and is kept as a
				// plain string seeded empty. Unlike EditorCss, no splitting is done here.
				ImageCacheResolutions = new ConfigurationItem<string>(Prefix + ConfigurationKey.ImgCacheResolutions.ToString());
				// ProtectAttachments, WorkflowEnabled, ProtectApi and
				// RefreshDatesOfLastUpdatedDataBlock are bool items that Init seeds to false.
				// OAuthDefaultRedirectUri is a string seeded empty.
				ProtectAttachments = new ConfigurationItem<bool>(Prefix + ConfigurationKey.ProtectAttachments.ToString());
				WorkflowEnabled = new ConfigurationItem<bool>(Prefix + ConfigurationKey.WorkflowEnabled.ToString());
				OAuthDefaultRedirectUri = new ConfigurationItem<string>(Prefix + ConfigurationKey.OAuthDefaultRedirectUri.ToString());
				ProtectApi = new ConfigurationItem<bool>(Prefix + ConfigurationKey.ProtectApi.ToString());
				RefreshDatesOfLastUpdatedDataBlock = new ConfigurationItem<bool>(Prefix + ConfigurationKey.RefreshDatesOfLastUpdatedDataBlock.ToString());
			}

            /// <summary>
            /// The static constructor is the only place these properties are assigned. All code
            /// reading, for example, AppSettings.WebPath gets the same ConfigurationItem instance
            /// for its key.
            /// </summary>
            public static ConfigurationItem<string> Id{ get; private set; }
            public static ConfigurationItem<string> ImagesId{ get; private set; }
            public static ConfigurationItem<string> WebPath{ get; private set; }
            public static ConfigurationItem<string> WebAdminPath{ get; private set; }
            public static ConfigurationItem<bool> WebAdminRequireSSL{ get; private set; }
            public static ConfigurationItem<string> WebAdminAllowedIPs{ get; private set; }
            public static ConfigurationItem<string> WindowsAuthAllowedIPs { get; private set; }
            public static ConfigurationItem<string> DefaultLanguage{ get; private set; }
            public static ConfigurationItem<bool> SSLSupport{ get; private set; }
            public static ConfigurationItem<bool> eCommerceEnabled{ get; private set; }
            public static ConfigurationItem<bool> CmsMailEnabled{ get; private set; }
            public static ConfigurationItem<bool> CmsMailNotificationsEnabled{ get; private set; }
            public static ConfigurationItem<bool> ChatEnabled{ get; private set; }
            /// <summary>
            /// The chat items are the only TimeSpan-typed members outside the cache group. Their
            /// values pass through the same seconds-based delegates.
            /// </summary>
            public static ConfigurationItem<TimeSpan> ChatSessionProlongationInSec{ get; private set; }
            public static ConfigurationItem<TimeSpan> ChatClientPingIntervalSeconds{ get; private set; }
            public static ConfigurationItem<bool> AllowHTMLSourceEdit{ get; private set; }
			public static ConfigurationItem<string> PageDefault { get; private set; }
			public static ConfigurationItem<string> Page403 { get; private set; }
			public static ConfigurationItem<string> Page404 { get; private set; }
			public static ConfigurationItem<string> Page500 { get; private set; }
			public static ConfigurationItem<int> DashboardStart { get; private set; }
			public static ConfigurationItem<string> DashboardStartPageUrl { get; private set; }
            public static ConfigurationItem<string> DownloadPath { get; private set; }
            public static ConfigurationItem<string> UploadPath { get; private set; }
            public static ConfigurationItem<string> GalleryDownloadPath { get; private set; }
            public static ConfigurationItem<string> GalleryUploadPath { get; private set; }
            public static ConfigurationItem<string> ImagesDownloadPath { get; private set; }
            public static ConfigurationItem<string> ImagesUploadPath { get; private set; }
            public static ConfigurationItem<TimeSpan> CacheTreeItemsTime { get; private set; }
            public static ConfigurationItem<TimeSpan> CacheServicesTime { get; private set; }
            public static ConfigurationItem<TimeSpan> CacheCouponsTime { get; private set; }
            public static ConfigurationItem<TimeSpan> CacheGalleriesTime { get; private set; }
            public static ConfigurationItem<TimeSpan> CacheCSSTime { get; private set; }
			public static ConfigurationItem<TimeSpan> CacheGlobalVarTime { get; private set; }
            public static ConfigurationItem<bool> SetLastModified { get; private set; }
            /// <summary>
            /// EditorCss and PdfPanelCss are the two array-typed items in this class. Their storage
            /// format is set by the delegates passed in the static constructor.
            /// </summary>
            public static ConfigurationItem<string[]> EditorCss { get; private set; }
            public static ConfigurationItem<string[]> PdfPanelCss { get; private set; }
            /// <summary>
            /// The int value is whatever Init or a later write stored. No conversion or range check
            /// is applied by this wrapper declaration.
            /// </summary>
            public static ConfigurationItem<int> MaxFileUploadSize { get; private set; }
            public static ConfigurationItem<bool> ProtectAttachments { get; private set; }
            public static ConfigurationItem<bool> WorkflowEnabled { get; private set; }
            public static ConfigurationItem<string> OAuthDefaultRedirectUri { get; private set; }
            public static ConfigurationItem<bool> ProtectApi { get; private set; }
            public static ConfigurationItem<bool> RefreshDatesOfLastUpdatedDataBlock { get; private set; }
            public static ConfigurationItem<string> DashboardTaskPanelConfig { get; private set; }
            public static ConfigurationItem<string> ImageCacheResolutions { get; private set; }

            /// <summary>
            /// Mail, SMTP and SMS settings under the same "CMS." prefix. ContactForm has no Init of
            /// its own: AppSettings.Init seeds every key read here. Its own static constructor runs
            /// on the first access to a ContactForm member, separately from the outer AppSettings
            /// constructor.
            /// </summary>
            public static class ContactForm
            {
                /// <summary>
                /// Uses only the plain key constructor, except for SMTPPort, which needs a
                /// conversion from the stored int to short.
                /// </summary>
                static ContactForm()
                {
                    MailFrom = new ConfigurationItem<string>(Prefix + ConfigurationKey.MailFrom.ToString());
                    MailTo = new ConfigurationItem<string>(Prefix + ConfigurationKey.MailTo.ToString());
                    SMTPServer = new ConfigurationItem<string>(Prefix + ConfigurationKey.SMTPServer.ToString());
                    // UserName and Password read the keys CMS.SMTPUserName and CMS.SMTPPassword.
                    // The property names drop the "SMTP" part that the keys keep.
                    UserName = new ConfigurationItem<string>(Prefix + ConfigurationKey.SMTPUserName.ToString());
                    Password = new ConfigurationItem<string>(Prefix + ConfigurationKey.SMTPPassword.ToString());
                    // The port is stored as an int and narrowed to short on read with
                    // Convert.ToInt16. That call throws OverflowException for values outside
                    // -32768 to 32767. A missing int value reads as 0. Init seeds 25. Only a
                    // getter delegate is supplied here; the setter argument is passed as null.
                    SMTPPort = new ConfigurationItem<short>(Prefix + ConfigurationKey.SMTPPort.ToString(), string.Empty,
                        new ConfigurationItem<short>.GetSettingValue(ci => Convert.ToInt16(ci.Setting.Int_Value.GetValueOrDefault(0))),
                        (ConfigurationItem<short>.SetSettingValue)null);
                    SMTPSSL = new ConfigurationItem<bool>(Prefix + ConfigurationKey.SMTPSSL.ToString());
                    // SMTPTimeout is an int item seeded to 100000, and SMTPIsPaused is a bool item
                    // seeded to false.
                    SMTPTimeout = new ConfigurationItem<int>(Prefix + ConfigurationKey.SMTPTimeout.ToString());
                    SMTPIsPaused = new ConfigurationItem<bool>(Prefix + ConfigurationKey.SMTPIsPaused.ToString());
                    SmsUserName = new ConfigurationItem<string>(Prefix + ConfigurationKey.SmsUserName.ToString());
                    // SmsPassword is a plain string item. IsSmsPasswordHashed, seeded false, is a
                    // separate flag, and nothing in this class changes the stored password based
                    // on it.
                    SmsPassword = new ConfigurationItem<string>(Prefix + ConfigurationKey.SmsPassword.ToString());
                    ObrovioSmsCustomer = new ConfigurationItem<string>(Prefix + ConfigurationKey.ObrovioSmsCustomer.ToString());
                    ObrovioSmsSender = new ConfigurationItem<string>(Prefix + ConfigurationKey.ObrovioSmsSender.ToString());
                    SmsSender = new ConfigurationItem<string>(Prefix + ConfigurationKey.SmsSender.ToString());
                    IsSmsPasswordHashed = new ConfigurationItem<bool>(Prefix + ConfigurationKey.IsSmsPasswordHashed.ToString());
                    // The three user-notification items are integers, each seeded to 0 by Init.
                    UserMailNotification_NewAccount = new ConfigurationItem<int>(Prefix + ConfigurationKey.UserMailNotification_NewAccount.ToString());
                    UserMailNotification_AccountUpdated = new ConfigurationItem<int>(Prefix + ConfigurationKey.UserMailNotification_AccountUpdated.ToString());
                    UserMailNotification_PasswordChanged = new ConfigurationItem<int>(Prefix + ConfigurationKey.UserMailNotification_PasswordChanged.ToString());
                }

                public static ConfigurationItem<string> MailFrom{ get; private set; }
                public static ConfigurationItem<string> MailTo{ get; private set; }
                public static ConfigurationItem<string> SMTPServer{ get; private set; }
                /// <summary>
                /// SMTPPort is the only short-typed item in this file. Its getter delegate is what
                /// narrows the stored int.
                /// </summary>
                public static ConfigurationItem<short> SMTPPort{ get; private set; }
                public static ConfigurationItem<bool> SMTPSSL{ get; private set; }
                public static ConfigurationItem<int> SMTPTimeout{ get; private set; }
                public static ConfigurationItem<bool> SMTPIsPaused{ get; private set; }
                public static ConfigurationItem<string> UserName{ get; private set; }
                public static ConfigurationItem<string> Password{ get; private set; }
                public static ConfigurationItem<string> SmsUserName{ get; private set; }
                public static ConfigurationItem<string> SmsPassword{ get; private set; }
                public static ConfigurationItem<string> ObrovioSmsCustomer { get; private set; }
                public static ConfigurationItem<string> ObrovioSmsSender { get; private set; }
                public static ConfigurationItem<string> SmsSender { get; private set; }
                public static ConfigurationItem<bool> IsSmsPasswordHashed { get; private set; }

                public static ConfigurationItem<int> UserMailNotification_NewAccount { get; private set; }
                public static ConfigurationItem<int> UserMailNotification_AccountUpdated { get; private set; }
                public static ConfigurationItem<int> UserMailNotification_PasswordChanged { get; private set; }
            }

		    /// <summary>
		    /// Seeds every "CMS." key, including those read by ContactForm, with a default when the
		    /// key is missing. Keys that are present are left untouched, so repeated runs do not
		    /// overwrite stored values. All keys here are created with the two-argument NewSetting
		    /// overload, with no scope name or ScopeType. The Exists and NewSetting calls must
		    /// build the same key string as the wrapper in the static constructor; a mismatch would
		    /// seed one key and read another.
		    /// </summary>
		    internal static void Init()
			{
				// A new GUID is generated only when the key is absent, so once stored it is not
				// regenerated by later Init calls. Id uses GuidEx.ToStringDigitsWithHyphens and
				// ImagesId uses GuidEx.ToStringDigits, so the two stored strings are formatted
				// differently.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.Id.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.Id.ToString(), GuidEx.ToStringDigitsWithHyphens(Guid.NewGuid()));
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.ImagesId.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.ImagesId.ToString(), GuidEx.ToStringDigits(Guid.NewGuid()));
                // Each optional feature starts switched off until its key is changed in the store.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.eCommerceEnabled.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.eCommerceEnabled.ToString(), false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.CmsMailEnabled.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.CmsMailEnabled.ToString(), false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.CmsMailNotificationsEnabled.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.CmsMailNotificationsEnabled.ToString(), false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.ChatEnabled.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.ChatEnabled.ToString(), false);
                // 604800 = 7 × 24 × 3600 seconds. It is stored as a plain int because the TimeSpan
                // getter reads Int_Value.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.ChatSessionProlongationInSec.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.ChatSessionProlongationInSec.ToString(), 604800);
                // Read back through GetTimeSpanValue as a 10-second TimeSpan.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.ChatClientPingIntervalSeconds.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.ChatClientPingIntervalSeconds.ToString(), 10);

                // web i adm
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.WebPath.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.WebPath.ToString(), "http://");
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.WebAdminPath.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.WebAdminPath.ToString(), "http://");
                // Admin access starts with WebAdminRequireSSL false and an empty
                // WebAdminAllowedIPs string.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.WebAdminRequireSSL.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.WebAdminRequireSSL.ToString(), false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.WebAdminAllowedIPs.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.WebAdminAllowedIPs.ToString(), String.Empty);
                // default
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.WindowsAuthAllowedIPs.ToString()))
                {
                    // lets allow localhost
                    var ips = new IPRangeList();
                    // Ranges are inclusive From/To pairs. A single address is written with From
                    // equal to To. Both are stored together as one string produced by
                    // IPRangeList.ToString().
                    ips.Add(new IPRangeItem { RangeFrom = "::1", RangeTo = "::1" });
                    // IPv4 loopback, added after the IPv6 one. Both ranges are single addresses.
                    ips.Add(new IPRangeItem { RangeFrom = "127.0.0.1", RangeTo = "127.0.0.1" });
                    // This default is written only when the key is missing. A stored empty string
                    // is left as is, so clearing the list does not bring the loopback ranges back
                    // on the next Init.
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.WindowsAuthAllowedIPs.ToString(), ips.ToString());
                }

                // DefaultLanguage starts as "PL", and SSLSupport below starts as false.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.DefaultLanguage.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.DefaultLanguage.ToString(), "PL");
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SSLSupport.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SSLSupport.ToString(), false);
				
				// pages
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.PageDefault.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.PageDefault.ToString(), "/home");
				// The error pages default to site-relative paths named after the status code, such
				// as "/403". Like PageDefault's "/home", they are stored as plain strings.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.Page403.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.Page403.ToString(), "/403");
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.Page404.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.Page404.ToString(), "/404");
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.Page500.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.Page500.ToString(), "/500");

				// DashboardStart is seeded to 1 and DashboardStartPageUrl to an empty string.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.DashboardStart.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.DashboardStart.ToString(), 1);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.DashboardStartPageUrl.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.DashboardStartPageUrl.ToString(), string.Empty);

				// Each download and upload pair is seeded identically: "/Uploaded" for files,
				// "/Gallery" for galleries and "/Images" for images. All are site-relative and
				// start with '/'.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.DownloadPath.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.DownloadPath.ToString(), "/Uploaded");
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.UploadPath.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.UploadPath.ToString(), "/Uploaded");
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.GalleryDownloadPath.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.GalleryDownloadPath.ToString(), "/Gallery");
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.GalleryUploadPath.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.GalleryUploadPath.ToString(), "/Gallery");
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.ImagesDownloadPath.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.ImagesDownloadPath.ToString(), "/Images");
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.ImagesUploadPath.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.ImagesUploadPath.ToString(), "/Images");

				// DashboardTaskPanelConfig starts as an empty string.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.DashboardTaskPanelConfig.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.DashboardTaskPanelConfig.ToString(), string.Empty);

                // These are plain int seconds because the TimeSpan wrappers read Int_Value. For
                // example, 120 here reads back as 2 minutes through CacheTreeItemsTime.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.CacheTreeItemsTime.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.CacheTreeItemsTime.ToString(), 120);
				// 600 seconds, read back as 10 minutes by CacheServicesTime. The same value is
				// used below for galleries and CSS.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.CacheServicesTime.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.CacheServicesTime.ToString(), 600);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.CacheCouponsTime.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.CacheCouponsTime.ToString(), 120);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.CacheGalleriesTime.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.CacheGalleriesTime.ToString(), 600);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.CacheCSSTime.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.CacheCSSTime.ToString(), 600);
				// 60 seconds, read back as 1 minute by CacheGlobalVarTime.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.CacheGlobalVarTime.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.CacheGlobalVarTime.ToString(), 60);

				// The mail defaults point at the local machine. Sender and recipient are
				// "admin@localhost" and the server is "localhost". The port is 25 with SSL off,
				// and both credentials are empty strings.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.MailFrom.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.MailFrom.ToString(), "admin@localhost");
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.MailTo.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.MailTo.ToString(), "admin@localhost");
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SMTPServer.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SMTPServer.ToString(), "localhost");
				// Seeded as an int. The ContactForm.SMTPPort getter narrows it to short on read.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SMTPPort.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SMTPPort.ToString(), 25);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SMTPUserName.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SMTPUserName.ToString(), string.Empty);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SMTPPassword.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SMTPPassword.ToString(), string.Empty);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SMTPSSL.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SMTPSSL.ToString(), false);
				// SMTPTimeout starts at 100000, and SMTPIsPaused starts false.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SMTPTimeout.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SMTPTimeout.ToString(), 100000);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SMTPIsPaused.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SMTPIsPaused.ToString(), false);

                // SMS defaults: the user name, password and ObrovioSmsSender are empty.
                // ObrovioSmsCustomer is "Obrovio" and SmsSender is "ECO".
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SmsUserName.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SmsUserName.ToString(), String.Empty);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SmsPassword.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SmsPassword.ToString(), String.Empty);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.ObrovioSmsCustomer.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.ObrovioSmsCustomer.ToString(), "Obrovio");
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.ObrovioSmsSender.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.ObrovioSmsSender.ToString(), String.Empty);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SmsSender.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SmsSender.ToString(), "ECO");
                // A newly seeded SMS password is an empty string with the hashed flag false.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.IsSmsPasswordHashed.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.IsSmsPasswordHashed.ToString(), false);


				// The notification keys are checked in a different order from their declaration.
				// Each check stands alone, so the order has no effect on the result.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.UserMailNotification_AccountUpdated.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.UserMailNotification_AccountUpdated.ToString(), (int)0);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.UserMailNotification_NewAccount.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.UserMailNotification_NewAccount.ToString(), (int)0);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.UserMailNotification_PasswordChanged.ToString()))
					ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.UserMailNotification_PasswordChanged.ToString(), (int)0);

                // SetLastModified starts true, one of the few "CMS." flags seeded on.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.SetLastModified.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.SetLastModified.ToString(), true);

                // An empty string reads back through the EditorCss getter as an empty array, not
                // as an array holding one empty entry.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.RadEditorCSS.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.RadEditorCSS.ToString(), String.Empty);
                // Same as RadEditorCSS: an empty value gives PdfPanelCss an empty array.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.PDFPanelCSS.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.PDFPanelCSS.ToString(), String.Empty);

                // AllowHTMLSourceEdit starts true.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.AllowHTMLSourceEdit.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.AllowHTMLSourceEdit.ToString(), true);

                // 25 << 20 is 25 × 1,048,576 = 26,214,400.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.MaxUploadFileSize.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.MaxUploadFileSize.ToString(), 25 << 20);


                // Seeded empty. The wrapper returns this string unchanged.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.ImgCacheResolutions.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.ImgCacheResolutions.ToString(), "");

                // ProtectAttachments starts false.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.ProtectAttachments.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.ProtectAttachments.ToString(), false);

                // workflow
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.WorkflowEnabled.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.WorkflowEnabled.ToString(), false);

                // sso
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.OAuthDefaultRedirectUri.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.OAuthDefaultRedirectUri.ToString(), "");
                // OAuthDefaultRedirectUri starts empty, and ProtectApi starts false.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.ProtectApi.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.ProtectApi.ToString(), false);
                // RefreshDatesOfLastUpdatedDataBlock starts false.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.RefreshDatesOfLastUpdatedDataBlock.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.RefreshDatesOfLastUpdatedDataBlock.ToString(), false);
            }
		}

		/// <summary>
		/// Security settings under "CMS.Security.", built in two styles. The session, DOS,
		/// reset-token, cache-clear and view-state values are plain static properties that index
		/// the store with a string constant on every get and set. The password-policy and API
		/// values are ConfigurationItem wrappers created in the static constructor. Init seeds all
		/// of them, with machine scope, application scope or no scope depending on the group.
		/// </summary>
		public static class SecuritySettings {
		    /// <summary>
		    /// Every key below is this prefix plus a C_ constant's value. The getter, setter and
		    /// Init must use the same constant, so changing a constant's text changes the stored
		    /// key.
		    /// </summary>
		    private const string Prefix = "CMS.Security.";
            private const string C_SessionDOSPreventerEnabled = "SessionDOSPreventerEnabled";
            private const string C_PreventSessionHijacking = "PreventSessionHijacking";
            private const string C_MaxSessionRequestsPerSecond = "MaxSessionRequestsPerSecond";
            private const string C_ApplicationDOSPreventerEnabled = "ApplicationDOSPreventerEnabled";
            private const string C_MaxIPRequestsPerSecond = "MaxIPRequestsPerSecond";
            private const string C_DaysForTokenPasswordReset = "DaysForTokenPasswordReset";
            private const string C_HoursForTokenPasswordReset = "HoursForTokenPasswordReset";
            private const string C_MinutesForTokenPasswordReset = "MinutesForTokenPasswordReset";
            private const string C_SecondsForTokenPasswordReset = "SecondsForTokenPasswordReset";
            private const string C_RequestsBetweenCacheClear = "RequestsBetweenCacheClear";
            private const string C_SecondsBetweenCacheClear = "SecondsBetweenCacheClear";
            private const string C_MaxHitInfoSecondsAge = "MaxHitInfoSecondsAge";
            private const string C_AclCache = "AclCache";
            private const string C_AdminViewStateInSession = "AdminViewStateInSession";
            private const string C_UserViewStateInSession = "UserViewStateInSession";

		    /// <summary>
		    /// Bool_Value and Int_Value are nullable here, and .Value throws
		    /// InvalidOperationException when the stored setting holds no value of that type. These
		    /// direct properties therefore rely on Init having seeded the key with a matching type.
		    /// </summary>
		    public static bool SessionDOSPreventerEnabled
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_SessionDOSPreventerEnabled].Bool_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_SessionDOSPreventerEnabled].Bool_Value = value; }
            }

            /// <summary>
            /// PreventSessionHijacking is seeded true per machine, like both DOS preventer
            /// switches.
            /// </summary>
            public static bool PreventSessionHijacking
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_PreventSessionHijacking].Bool_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_PreventSessionHijacking].Bool_Value = value; }
            }

            /// <summary>
            /// Seeded to 160 per machine. MaxIPRequestsPerSecond is seeded to 320, twice this.
            /// </summary>
            public static int MaxSessionRequestsPerSecond
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_MaxSessionRequestsPerSecond].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_MaxSessionRequestsPerSecond].Int_Value = value; }
            }

            public static bool ApplicationDOSPreventerEnabled
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_ApplicationDOSPreventerEnabled].Bool_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_ApplicationDOSPreventerEnabled].Bool_Value = value; }
            }

            public static int MaxIPRequestsPerSecond
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_MaxIPRequestsPerSecond].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_MaxIPRequestsPerSecond].Int_Value = value; }
            }

            /// <summary>
            /// The password-reset token duration is split into four separate keys: days, hours,
            /// minutes and seconds, seeded 1, 0, 0 and 0. Each property reads or writes one part,
            /// and nothing in this class combines them.
            /// </summary>
            public static int DaysForTokenPasswordReset
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_DaysForTokenPasswordReset].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_DaysForTokenPasswordReset].Int_Value = value; }
            }

            public static int HoursForTokenPasswordReset
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_HoursForTokenPasswordReset].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_HoursForTokenPasswordReset].Int_Value = value; }
            }

            public static int SecondsForTokenPasswordReset
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_SecondsForTokenPasswordReset].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_SecondsForTokenPasswordReset].Int_Value = value; }
            }

		    public static int MinutesForTokenPasswordReset
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_MinutesForTokenPasswordReset].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_MinutesForTokenPasswordReset].Int_Value = value; }
            }

            /// <summary>
            /// Seeded to 1024 requests. SecondsBetweenCacheClear is seeded to 240 (4 minutes) and
            /// MaxHitInfoSecondsAge to 600 (10 minutes), all per machine.
            /// </summary>
            public static int RequestsBetweenCacheClear
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_RequestsBetweenCacheClear].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_RequestsBetweenCacheClear].Int_Value = value; }
            }

            public static int SecondsBetweenCacheClear
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_SecondsBetweenCacheClear].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_SecondsBetweenCacheClear].Int_Value = value; }
            }

            public static int MaxHitInfoSecondsAge
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_MaxHitInfoSecondsAge].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_MaxHitInfoSecondsAge].Int_Value = value; }
            }

            /// <summary>
            /// Seeded to 30 with no scope, unlike the machine-scoped request-limiting properties
            /// above.
            /// </summary>
            public static int AclCache
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_AclCache].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_AclCache].Int_Value = value; }
            }

            /// <summary>
            /// These property names differ from their keys. AdminEnableViewStateInSession reads
            /// CMS.Security.AdminViewStateInSession, seeded true. WebEnableViewStateInSession reads
            /// CMS.Security.UserViewStateInSession, seeded false.
            /// </summary>
            public static bool AdminEnableViewStateInSession
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_AdminViewStateInSession].Bool_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_AdminViewStateInSession].Bool_Value = value; }
            }

            public static bool WebEnableViewStateInSession
            {
                get { return ApplicationContext.Current.Settings[Prefix + C_UserViewStateInSession].Bool_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + C_UserViewStateInSession].Bool_Value = value; }
            }

            #region Hasła - zasady

            /// <summary>
            /// Key suffixes for the password policy. Unlike the properties above, they back
            /// ConfigurationItem wrappers, and most are seeded per application.
            /// </summary>
            private const string C_MaxInvalidPasswordAttempts = "MaxInvalidPasswordAttempts";
            private const string C_PasswordAttemptWindow = "PasswordAttemptWindow";
            private const string C_MinRequiredNonAlphanumericCharacters = "MinRequiredNonAlphanumericCharacters";
            private const string C_MinRequiredLowerCaseCharacters = "MinRequiredLowerCaseCharacters";
            private const string C_MinRequiredUpperCaseCharacters = "MinRequiredUpperCaseCharacters";
            private const string C_MinRequiredNumericCharacters = "MinRequiredNumericCharacters";
            private const string C_MinRequiredPasswordLength = "MinRequiredPasswordLength";
            private const string C_MaxPasswordAgeDays = "MaxPasswordAgeDays";
            private const string C_EnablePasswordReset = "EnablePasswordReset";
            private const string C_PasswordResetRequiresGoogleRecaptcha = "PasswordResetRequiresGoogleRecaptcha";
            private const string C_PasswordResetRequiresSmsCode = "PasswordResetRequiresSmsCode";
            private const string C_GoogleRecaptchaSecretKey = "GoogleRecaptchaSecretKey";
            private const string C_RequiresQuestionAndAnswer = "RequiresQuestionAndAnswer";
            private const string C_RequiresUniqueEmail = "RequiresUniqueEmail";
            private const string C_RequiresUniqueMobilePhone = "RequiresUniqueMobilePhone";
            private const string C_PasswordStrengthRegularExpression = "PasswordStrengthRegularExpression";
            
            /// <summary>
            /// The password-rule wrappers are assigned only in the static constructor.
            /// </summary>
            public static ConfigurationItem<int> MaxInvalidPasswordAttempts { get; private set; }
			public static ConfigurationItem<int> PasswordAttemptWindow { get; private set; }
			public static ConfigurationItem<int> MinRequiredNonAlphanumericCharacters { get; private set; }
			public static ConfigurationItem<int> MinRequiredLowerCaseCharacters { get; private set; }
			public static ConfigurationItem<int> MinRequiredUpperCaseCharacters { get; private set; }
			public static ConfigurationItem<int> MinRequiredNumericCharacters { get; private set; }
			public static ConfigurationItem<int> MinRequiredPasswordLength { get; private set; }
			/// <summary>
			/// PasswordStrengthRegularExpression is the only string item among the password rules
			/// and is seeded empty.
			/// </summary>
			public static ConfigurationItem<string> PasswordStrengthRegularExpression { get; private set; }
			public static ConfigurationItem<int> MaxPasswordAgeDays { get; private set; }
            public static ConfigurationItem<bool> EnablePasswordReset { get; private set; }
			public static ConfigurationItem<bool> PasswordResetRequiresGoogleRecaptcha { get; private set; }
			public static ConfigurationItem<bool> PasswordResetRequiresSmsCode { get; private set; }
			/// <summary>
			/// GoogleRecaptchaSecretKey is seeded empty with no scope, while most neighbouring
			/// rules are application-scoped.
			/// </summary>
			public static ConfigurationItem<string> GoogleRecaptchaSecretKey { get; private set; }
            public static ConfigurationItem<bool> RequiresQuestionAndAnswer { get; private set; }
			public static ConfigurationItem<bool> RequiresUniqueEmail { get; private set; }
			public static ConfigurationItem<bool> RequiresUniqueMobilePhone { get; private set; }
            #endregion

            #region API
            /// <summary>
            /// Key suffixes for the token and device authorization settings. Each one also appears
            /// in the static constructor and in Init.
            /// </summary>
            private const string C_MaxTokenRequests = "MaxTokenRequests";
            private const string C_TokenRequestsWindow = "TokenRequestsWindow";
            private const string C_TokenAuthorizationEnabled = "TokenAuthorizationEnabled";
            private const string C_SmsAuthorizationEnabledInApi = "SmsAuthorizationEnabledInApi";
            private const string C_AvaibleLoginSystemsViewEnabled = "AvaibleLoginSystemsViewEnabled";
            private const string C_RequiresAdditionalDeviceAuthorization = "RequiresAdditionalDeviceAuthorization";
            private const string C_DeviceAuthorizationExcludedUserName = "DeviceAuthorizationExcludedUserName";
            private const string C_SingleDeviceAuthorizationLimit = "SingleDeviceAuthorizationLimit";
            private const string C_RefreshTokenDurationInSeconds = "RefreshTokenDurationInSeconds";
            private const string C_RememberMeTokenDurationInSeconds = "RememberMeTokenDurationInSeconds";
            private const string C_EnableSuperPassword = "EnableSuperPassword";
            private const string C_SuperPassword = "SuperPassword";
            private const string C_CheckOAuthTokensInDatabase = "CheckOAuthTokensInDatabase";
            private const string C_OAuthTokenCachesDurationInSeconds = "OAuthTokenCachesDurationInSeconds";


            /// <summary>
            /// Only MaxTokenRequests and TokenRequestsWindow of this group are seeded per
            /// application. The rest use the unscoped NewSetting overload.
            /// </summary>
            public static ConfigurationItem<int> MaxTokenRequests { get; private set; }
            public static ConfigurationItem<int> TokenRequestsWindow { get; private set; }
            public static ConfigurationItem<bool> TokenAuthorizationEnabled { get; private set; }
            public static ConfigurationItem<bool> SmsAuthorizationEnabledInApi { get; private set; }
            public static ConfigurationItem<bool> AvaibleLoginSystemsViewEnabled { get; private set; }
            public static ConfigurationItem<bool> RequiresAdditionalDeviceAuthorization { get; private set; }
            public static ConfigurationItem<string> DeviceAuthorizationExcludedUserName { get; private set; }
            public static ConfigurationItem<bool> SingleDeviceAuthorizationLimit { get; private set; }
            /// <summary>
            /// Both durations are plain int items. Init seeds them as products of 60 * 60 * 24, so
            /// their values count seconds as their names say.
            /// </summary>
            public static ConfigurationItem<int> RefreshTokenDurationInSeconds { get; private set; }
            public static ConfigurationItem<int> RememberMeTokenDurationInSeconds { get; private set; }
            public static ConfigurationItem<bool> EnableSuperPassword { get; private set; }
            /// <summary>
            /// SuperPassword is a plain string item. Init seeds it empty, with EnableSuperPassword
            /// false.
            /// </summary>
            public static ConfigurationItem<string> SuperPassword { get; private set; }
            public static ConfigurationItem<bool> CheckOAuthTokensInDatabase { get; private set; }
            public static ConfigurationItem<int> OAuthTokenCachesDurationInSeconds { get; private set; }

            #endregion


            /// <summary>
            /// Runs before the first access to any SecuritySettings member, including the first
            /// call to Init. Each wrapper is assigned from Prefix plus its constant. The plain
            /// properties above need no construction because they build their key on each access.
            /// </summary>
            static SecuritySettings()
            {
                MaxInvalidPasswordAttempts = new ConfigurationItem<int>(Prefix + C_MaxInvalidPasswordAttempts);
                PasswordAttemptWindow = new ConfigurationItem<int>(Prefix + C_PasswordAttemptWindow);
                MinRequiredNonAlphanumericCharacters = new ConfigurationItem<int>(Prefix + C_MinRequiredNonAlphanumericCharacters);
                MinRequiredLowerCaseCharacters = new ConfigurationItem<int>(Prefix + C_MinRequiredLowerCaseCharacters);
                MinRequiredUpperCaseCharacters = new ConfigurationItem<int>(Prefix + C_MinRequiredUpperCaseCharacters);
                MinRequiredNumericCharacters = new ConfigurationItem<int>(Prefix + C_MinRequiredNumericCharacters);
                MinRequiredPasswordLength = new ConfigurationItem<int>(Prefix + C_MinRequiredPasswordLength);
                MaxPasswordAgeDays = new ConfigurationItem<int>(Prefix + C_MaxPasswordAgeDays);
                PasswordStrengthRegularExpression = new ConfigurationItem<string>(Prefix + C_PasswordStrengthRegularExpression);
                EnablePasswordReset = new ConfigurationItem<bool>(Prefix + C_EnablePasswordReset);
                PasswordResetRequiresGoogleRecaptcha = new ConfigurationItem<bool>(Prefix + C_PasswordResetRequiresGoogleRecaptcha);
                PasswordResetRequiresSmsCode = new ConfigurationItem<bool>(Prefix + C_PasswordResetRequiresSmsCode);
                GoogleRecaptchaSecretKey = new ConfigurationItem<string>(Prefix + C_GoogleRecaptchaSecretKey);
                RequiresQuestionAndAnswer = new ConfigurationItem<bool>(Prefix + C_RequiresQuestionAndAnswer);
                RequiresUniqueEmail = new ConfigurationItem<bool>(Prefix + C_RequiresUniqueEmail);
                RequiresUniqueMobilePhone = new ConfigurationItem<bool>(Prefix + C_RequiresUniqueMobilePhone);

                MaxTokenRequests = new ConfigurationItem<int>(Prefix + C_MaxTokenRequests);
                TokenRequestsWindow = new ConfigurationItem<int>(Prefix + C_TokenRequestsWindow);
                TokenAuthorizationEnabled = new ConfigurationItem<bool>(Prefix + C_TokenAuthorizationEnabled);
                SmsAuthorizationEnabledInApi = new ConfigurationItem<bool>(Prefix + C_SmsAuthorizationEnabledInApi);
                AvaibleLoginSystemsViewEnabled = new ConfigurationItem<bool>(Prefix + C_AvaibleLoginSystemsViewEnabled);
                RequiresAdditionalDeviceAuthorization = new ConfigurationItem<bool>(Prefix + C_RequiresAdditionalDeviceAuthorization);
                DeviceAuthorizationExcludedUserName = new ConfigurationItem<string>(Prefix + C_DeviceAuthorizationExcludedUserName);
                SingleDeviceAuthorizationLimit = new ConfigurationItem<bool>(Prefix + C_SingleDeviceAuthorizationLimit);
                RefreshTokenDurationInSeconds = new ConfigurationItem<int>(Prefix + C_RefreshTokenDurationInSeconds);
                RememberMeTokenDurationInSeconds = new ConfigurationItem<int>(Prefix + C_RememberMeTokenDurationInSeconds);
                EnableSuperPassword = new ConfigurationItem<bool>(Prefix + C_EnableSuperPassword);
                SuperPassword = new ConfigurationItem<string>(Prefix + C_SuperPassword);
                CheckOAuthTokensInDatabase = new ConfigurationItem<bool>(Prefix + C_CheckOAuthTokensInDatabase);
                OAuthTokenCachesDurationInSeconds = new ConfigurationItem<int>(Prefix + C_OAuthTokenCachesDurationInSeconds);
            }

            /// <summary>
            /// Seeds every "CMS.Security." key that is missing, using three NewSetting forms. The
            /// first passes Environment.MachineName with ScopeType.Machine. The second passes
            /// ApplicationContext.Current.ApplicationName with ScopeType.Application. The third
            /// passes no scope at all. The Exists check takes only the key, not the scope.
            /// </summary>
            internal static void Init()
		    {
		        #region Fingerprint

            // Both preventers and hijack prevention start enabled, scoped to the current machine's
            // name.
            if (!ApplicationContext.Current.Settings.Exists(Prefix + C_SessionDOSPreventerEnabled))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_SessionDOSPreventerEnabled, Environment.MachineName, ScopeType.Machine, true);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_PreventSessionHijacking))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_PreventSessionHijacking, Environment.MachineName, ScopeType.Machine, true);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MaxSessionRequestsPerSecond))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_MaxSessionRequestsPerSecond, Environment.MachineName, ScopeType.Machine, 160);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_ApplicationDOSPreventerEnabled))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_ApplicationDOSPreventerEnabled, Environment.MachineName, ScopeType.Machine, true);
                // The per-IP limit starts at 320, double the per-session limit of 160.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MaxIPRequestsPerSecond))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_MaxIPRequestsPerSecond, Environment.MachineName, ScopeType.Machine, 320);

                // The reset token starts at 1 day with the hour, minute and second parts at 0, all
                // machine-scoped.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_DaysForTokenPasswordReset))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_DaysForTokenPasswordReset, Environment.MachineName, ScopeType.Machine, 1);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_HoursForTokenPasswordReset))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_HoursForTokenPasswordReset, Environment.MachineName, ScopeType.Machine, 0);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MinutesForTokenPasswordReset))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_MinutesForTokenPasswordReset, Environment.MachineName, ScopeType.Machine, 0);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_SecondsForTokenPasswordReset))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_SecondsForTokenPasswordReset, Environment.MachineName, ScopeType.Machine, 0);

                // The cache-clear values start at 1024 requests and 240 seconds, and the hit-info
                // age at 600 seconds.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_RequestsBetweenCacheClear))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_RequestsBetweenCacheClear, Environment.MachineName, ScopeType.Machine, 1024);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_SecondsBetweenCacheClear))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_SecondsBetweenCacheClear, Environment.MachineName, ScopeType.Machine, 240);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MaxHitInfoSecondsAge))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_MaxHitInfoSecondsAge, Environment.MachineName, ScopeType.Machine, 600);

                // AclCache is seeded with the two-argument overload, so unlike its neighbours it
                // gets no machine scope.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_AclCache))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_AclCache, 30);

                // View state in session starts on for the admin side and off for the user side.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_AdminViewStateInSession))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_AdminViewStateInSession, true);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_UserViewStateInSession))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_UserViewStateInSession, false);
                #endregion

                #region Hasła - zasady

                // The attempt limit starts at 10 and PasswordAttemptWindow at 5, both scoped to
                // the application name.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MaxInvalidPasswordAttempts))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_MaxInvalidPasswordAttempts, ApplicationContext.Current.ApplicationName, ScopeType.Application, 10);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + C_PasswordAttemptWindow))
					ApplicationContext.Current.Settings.NewSetting(Prefix + C_PasswordAttemptWindow, ApplicationContext.Current.ApplicationName, ScopeType.Application, 5);
				// The four character-class minimums start at 0, and MinRequiredPasswordLength at
				// 7. A new installation therefore requires only the length.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MinRequiredNonAlphanumericCharacters))
					ApplicationContext.Current.Settings.NewSetting(Prefix + C_MinRequiredNonAlphanumericCharacters, ApplicationContext.Current.ApplicationName, ScopeType.Application, 0);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MinRequiredLowerCaseCharacters))
					ApplicationContext.Current.Settings.NewSetting(Prefix + C_MinRequiredLowerCaseCharacters, ApplicationContext.Current.ApplicationName, ScopeType.Application, 0);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MinRequiredUpperCaseCharacters))
					ApplicationContext.Current.Settings.NewSetting(Prefix + C_MinRequiredUpperCaseCharacters, ApplicationContext.Current.ApplicationName, ScopeType.Application, 0);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MinRequiredNumericCharacters))
					ApplicationContext.Current.Settings.NewSetting(Prefix + C_MinRequiredNumericCharacters, ApplicationContext.Current.ApplicationName, ScopeType.Application, 0);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MinRequiredPasswordLength))
					ApplicationContext.Current.Settings.NewSetting(Prefix + C_MinRequiredPasswordLength, ApplicationContext.Current.ApplicationName, ScopeType.Application, 7);
				// MaxPasswordAgeDays starts at 0 and the strength expression as an empty string.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MaxPasswordAgeDays))
					ApplicationContext.Current.Settings.NewSetting(Prefix + C_MaxPasswordAgeDays, ApplicationContext.Current.ApplicationName, ScopeType.Application, 0);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + C_PasswordStrengthRegularExpression))
					ApplicationContext.Current.Settings.NewSetting(Prefix + C_PasswordStrengthRegularExpression, ApplicationContext.Current.ApplicationName, ScopeType.Application, String.Empty);
				// Password reset starts enabled per application. Its reCAPTCHA and SMS-code
				// requirements below start off with no scope, and the secret key starts empty.
				if (!ApplicationContext.Current.Settings.Exists(Prefix + C_EnablePasswordReset))
					ApplicationContext.Current.Settings.NewSetting(Prefix + C_EnablePasswordReset, ApplicationContext.Current.ApplicationName, ScopeType.Application, true);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_PasswordResetRequiresGoogleRecaptcha))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_PasswordResetRequiresGoogleRecaptcha, false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_PasswordResetRequiresSmsCode))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_PasswordResetRequiresSmsCode, false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_GoogleRecaptchaSecretKey))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_GoogleRecaptchaSecretKey, string.Empty);
                // RequiresQuestionAndAnswer, RequiresUniqueEmail and RequiresUniqueMobilePhone all
                // start false per application.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_RequiresQuestionAndAnswer))
					ApplicationContext.Current.Settings.NewSetting(Prefix + C_RequiresQuestionAndAnswer, ApplicationContext.Current.ApplicationName, ScopeType.Application, false);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + C_RequiresUniqueEmail))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_RequiresUniqueEmail, ApplicationContext.Current.ApplicationName, ScopeType.Application, false);
				if (!ApplicationContext.Current.Settings.Exists(Prefix + C_RequiresUniqueMobilePhone))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_RequiresUniqueMobilePhone, ApplicationContext.Current.ApplicationName, ScopeType.Application, false);
                #endregion

                // Starts at 3 requests, and TokenRequestsWindow at 1440, both application-scoped.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_MaxTokenRequests))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_MaxTokenRequests, ApplicationContext.Current.ApplicationName, ScopeType.Application, 3);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_TokenRequestsWindow))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_TokenRequestsWindow, ApplicationContext.Current.ApplicationName, ScopeType.Application, 1440);
                // The token, SMS and device authorization switches and the login-systems view all
                // start off. The excluded user name starts empty.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_TokenAuthorizationEnabled))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_TokenAuthorizationEnabled, false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_SmsAuthorizationEnabledInApi))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_SmsAuthorizationEnabledInApi, false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_AvaibleLoginSystemsViewEnabled))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_AvaibleLoginSystemsViewEnabled, false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_RequiresAdditionalDeviceAuthorization))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_RequiresAdditionalDeviceAuthorization, false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_DeviceAuthorizationExcludedUserName))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_DeviceAuthorizationExcludedUserName, String.Empty);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_SingleDeviceAuthorizationLimit))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_SingleDeviceAuthorizationLimit, false);
                // 60 * 60 * 24 = 86,400 seconds, one day.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_RefreshTokenDurationInSeconds))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_RefreshTokenDurationInSeconds, 60 * 60 * 24);
                // 60 * 60 * 24 * 14 = 1,209,600 seconds, 14 days.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_RememberMeTokenDurationInSeconds))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_RememberMeTokenDurationInSeconds, 60 * 60 * 24 * 14);
                // EnableSuperPassword starts false and SuperPassword empty.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_EnableSuperPassword))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_EnableSuperPassword, false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_SuperPassword))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_SuperPassword, String.Empty);
                // Token checking against the database starts on, with
                // OAuthTokenCachesDurationInSeconds at 60.
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_CheckOAuthTokensInDatabase))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_CheckOAuthTokensInDatabase, true);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + C_OAuthTokenCachesDurationInSeconds))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + C_OAuthTokenCachesDurationInSeconds, 60);
            }
		}


        /// <summary>
        /// Statistics settings under "CMS.Statistics.". They are plain properties that index the
        /// store on each access, with defaults held in private constants and seeded by Init. Prefix
        /// and CN_GeoIPDatabasePage are public, so other code can build the full GeoIP key itself.
        /// </summary>
        public static class StatisticsSettings
        {
            public const string Prefix = "CMS.Statistics.";

            private const string CN_SleepIntervalMS = "SleepIntervalMS";
            private const string CN_MaxItemsInQueue = "MaxItemsInQueue";
            private const string CN_MaxTimeInQueue = "MaxTimeInQueue";
            private const string CN_Enabled = "Enabled";
            /// <summary>
            /// The stored key text is "GeoIPDBPath", while the constant and property are named
            /// GeoIPDatabasePage.
            /// </summary>
            public const string CN_GeoIPDatabasePage = "GeoIPDBPath";

            /// <summary>
            /// Defaults used only by Init: SleepIntervalMS 400, MaxItemsInQueue 15, MaxTimeInQueue
            /// 10000, and statistics switched off.
            /// </summary>
            private const int C_bkgWriter_SleepIntervalMS = 400;
            private const int C_bkgWriter_MaxItemsInQueue = 15;
            private const int C_bkgWriter_MaxTimeInQueue = 10000;
            private const bool C_Enabled = false;

            /// <summary>
            /// Like the other int and bool properties here, this uses .Value on a nullable, which
            /// throws InvalidOperationException when the key holds no int.
            /// </summary>
            public static int SleepIntervalMS
            {
                get { return ApplicationContext.Current.Settings[Prefix + CN_SleepIntervalMS].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + CN_SleepIntervalMS].Int_Value = value; }
            }

            public static int MaxItemsInQueue
            {
                get { return ApplicationContext.Current.Settings[Prefix + CN_MaxItemsInQueue].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + CN_MaxItemsInQueue].Int_Value = value; }
            }

            public static int MaxTimeInQueue
            {
                get { return ApplicationContext.Current.Settings[Prefix + CN_MaxTimeInQueue].Int_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + CN_MaxTimeInQueue].Int_Value = value; }
            }

            public static bool Enabled
            {
                get { return ApplicationContext.Current.Settings[Prefix + CN_Enabled].Bool_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + CN_Enabled].Bool_Value = value; }
            }

            /// <summary>
            /// Returns String_Value with no null check or fallback. Init seeds the bare file name
            /// "GeoLiteCity.dat", and no path is resolved here.
            /// </summary>
            public static string GeoIPDatabasePage
            {
                get { return ApplicationContext.Current.Settings[Prefix + CN_GeoIPDatabasePage].String_Value; }
                set { ApplicationContext.Current.Settings[Prefix + CN_GeoIPDatabasePage].String_Value = value; }
            }

            /// <summary>
            /// Creates each statistics key from its private default constant only when the key is
            /// missing. All are created with the unscoped two-argument overload.
            /// </summary>
            internal static void Init()
            {
                if (!ApplicationContext.Current.Settings.Exists(Prefix + CN_SleepIntervalMS))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + CN_SleepIntervalMS, C_bkgWriter_SleepIntervalMS);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + CN_MaxItemsInQueue))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + CN_MaxItemsInQueue, C_bkgWriter_MaxItemsInQueue);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + CN_MaxTimeInQueue))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + CN_MaxTimeInQueue, C_bkgWriter_MaxTimeInQueue);

                if (!ApplicationContext.Current.Settings.Exists(Prefix + CN_Enabled))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + CN_Enabled, C_Enabled);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + CN_GeoIPDatabasePage))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + CN_GeoIPDatabasePage, @"GeoLiteCity.dat");
            }
        }

        /// <summary>
        /// Two gallery image sizes, B and C, each with a width, a height and a crop flag. Their
        /// keys are built from GalleryKeys names, such as "CMS.Gallery.B_Width". The sizes are
        /// read-only here, while the crop flags can also be written.
        /// </summary>
        public static class GallerySettings {
            /// <summary>
            /// Member names become key suffixes through ToString(), so renaming one changes the
            /// stored key it reads.
            /// </summary>
            private enum GalleryKeys { B_Width, B_Height, B_Crop, C_Width, C_Height, C_Crop }
            private const string Prefix = "CMS.Gallery.";

            /// <summary>
            /// Returns the stored width and height only when both exist and are positive. Otherwise
            /// it returns an empty Size of 0 × 0. Example: the defaults 320 and 240 give 320 × 240,
            /// but a stored height of 0 gives 0 × 0 even with a valid width.
            /// </summary>
            public static System.Drawing.Size SizeB {
                get {
                    int? width = ApplicationContext.Current.Settings[Prefix + GalleryKeys.B_Width.ToString()].Int_Value;
                    int? height = ApplicationContext.Current.Settings[Prefix + GalleryKeys.B_Height.ToString()].Int_Value;
                    if (width.HasValue && height.HasValue && width.Value > 0 && height.Value > 0) return new System.Drawing.Size(width.Value, height.Value);
                    return new System.Drawing.Size();
                }
            }

            /// <summary>
            /// Same rule as SizeB, with defaults of 160 × 120, half of B's size on each side.
            /// </summary>
            public static System.Drawing.Size SizeC {
                get {
                    int? width = ApplicationContext.Current.Settings[Prefix + GalleryKeys.C_Width.ToString()].Int_Value;
                    int? height = ApplicationContext.Current.Settings[Prefix + GalleryKeys.C_Height.ToString()].Int_Value;
                    if (width.HasValue && height.HasValue && width.Value > 0 && height.Value > 0) return new System.Drawing.Size(width.Value, height.Value);
                    return new System.Drawing.Size();
                }
            }

            /// <summary>
            /// Bool_Value.Value throws InvalidOperationException when the key holds no bool. Init
            /// seeds CropB false and CropC true.
            /// </summary>
            public static bool CropB {
                get { return ApplicationContext.Current.Settings[Prefix + GalleryKeys.B_Crop.ToString()].Bool_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + GalleryKeys.B_Crop.ToString()].Bool_Value = value; }
            }

            public static bool CropC {
                get { return ApplicationContext.Current.Settings[Prefix + GalleryKeys.C_Crop.ToString()].Bool_Value.Value; }
                set { ApplicationContext.Current.Settings[Prefix + GalleryKeys.C_Crop.ToString()].Bool_Value = value; }
            }

            /// <summary>
            /// Seeds the four dimensions and both crop flags only when missing. The widths and
            /// heights are positive, so SizeB and SizeC return real sizes after a fresh seed.
            /// </summary>
            internal static void Init() {
                if (!ApplicationContext.Current.Settings.Exists(Prefix + GalleryKeys.B_Width.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + GalleryKeys.B_Width.ToString(), 320);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + GalleryKeys.B_Height.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + GalleryKeys.B_Height.ToString(), 240);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + GalleryKeys.C_Width.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + GalleryKeys.C_Width.ToString(), 160);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + GalleryKeys.C_Height.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + GalleryKeys.C_Height.ToString(), 120);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + GalleryKeys.B_Crop.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + GalleryKeys.B_Crop.ToString(), false);
                if (!ApplicationContext.Current.Settings.Exists(Prefix + GalleryKeys.C_Crop.ToString()))
                    ApplicationContext.Current.Settings.NewSetting(Prefix + GalleryKeys.C_Crop.ToString(), true);
            }
        }

        /// <summary>
        /// Reads the UI skin from the application config file's appSettings section, not from the
        /// settings store. Init therefore does not seed it, and changes are made in the config
        /// file.
        /// </summary>
        public static class Telerik {
            /// <summary>
            /// skin designer, can't be specified as const
            /// </summary>
            public static string Skin{
                get { 
                    // The setting is read on every access with no caching. Each use of
                    // RadGridCssClass also does this lookup.
                    string skin = ConfigurationManager.AppSettings["Telerik.Skin"];
                    // A missing or empty key falls back to "ObrovioSimple".
                    if (string.IsNullOrEmpty(skin)) return "ObrovioSimple";
                    return skin;
                }
            }

            /// <summary>
            /// Example: with the fallback skin this gives "RadGrid RadGrid_ObrovioSimple".
            /// </summary>
            public static string RadGridCssClass { get { return "RadGrid RadGrid_" + Skin; } }
        }
	}
}
