/*
 * Exposes mail, SMTP, SMS, user-notification and cache settings as static ConfigurationItem
 * objects whose keys start with the "CMS." prefix. The static constructor runs once, on first use
 * of any member. It first makes sure the SMTP pause setting exists and then builds every item.
 * Most items use the default handling of ConfigurationItem, but SMTPPort and CacheServicesTime
 * supply their own conversion from the stored integer value. The properties can only be assigned
 * inside this class, so the set of items stays fixed after the constructor has run.
 */
using Obrovio.Common.Settings;
using System;

namespace Obrovio.Common.Mail
{
    public static class ConfigurationMail
    {
        /// <summary>
        /// Prepended to each setting key built in the static constructor. The pause check at the
        /// top of the constructor spells the same full key out by hand, so the two must change
        /// together.
        /// </summary>
        private const string Prefix = "CMS.";
        /// <summary>
        /// The pause setting is created here, before SMTPIsPaused is built, so that item is built
        /// over a setting that already exists and starts at false when none was stored.
        /// </summary>
        static ConfigurationMail()
        {
            // SMTP service if paused or not?
            #region When were are saving SMTP paused of domain 
            if (!ApplicationContext.Current.Settings.Exists("CMS.SMTPIsPaused"))
            {
                //if SMTP is not exist then new set it to off
                ApplicationContext.Current.Settings.NewSetting("CMS.SMTPIsPaused", false);
            }
            #endregion

            #region Default Domain Specific Setting
            MailFrom = new ConfigurationItem<string>(Prefix + "MailFrom");//CMS.mailfrom
            MailTo = new ConfigurationItem<string>(Prefix + "MailTo");//cms.mailTo
            #endregion

            #region Profile Specific Setting
            SMTPServer = new ConfigurationItem<string>(Prefix + "SMTPServer");//CMS.SMTPServer
            UserName = new ConfigurationItem<string>(Prefix + "SMTPUserName");
            Password = new ConfigurationItem<string>(Prefix + "SMTPPassword");
            // The port is held in the integer value. A missing value reads as 0, and a stored
            // number outside the short range makes Convert.ToInt16 throw OverflowException.
            SMTPPort = new ConfigurationItem<short>(Prefix + "SMTPPort", string.Empty
                , setting => Convert.ToInt16(setting.Setting.Int_Value ?? 0) //here get is overrriden to get Int_value
                );
            SMTPSSL = new ConfigurationItem<bool>(Prefix + "SMTPSSL");
            // Stored as a plain int with no unit conversion, unlike CacheServicesTime.
            SMTPTimeout = new ConfigurationItem<int>(Prefix + "SMTPTimeout");
            SMTPIsPaused = new ConfigurationItem<bool>(Prefix + "SMTPIsPaused");
            #endregion

            #region SMS config (domain specific)
            SmsUserName = new ConfigurationItem<string>(Prefix + "SmsUserName");
            SmsPassword = new ConfigurationItem<string>(Prefix + "SmsPassword");
            ObrovioSmsCustomer = new ConfigurationItem<string>(Prefix + "ObrovioSmsCustomer");
            ObrovioSmsSender = new ConfigurationItem<string>(Prefix + "ObrovioSmsSender");
            SmsSender = new ConfigurationItem<string>(Prefix + "SmsSender");
            IsSmsPasswordHashed = new ConfigurationItem<bool>(Prefix + "IsSmsPasswordHashed");
            #endregion

            #region Mail Notification (domain specific)
            UserMailNotification_NewAccount = new ConfigurationItem<int>(Prefix + "UserMailNotification_NewAccount");
            UserMailNotification_AccountUpdated = new ConfigurationItem<int>(Prefix + "UserMailNotification_AccountUpdated");
            UserMailNotification_PasswordChanged = new ConfigurationItem<int>(Prefix + "UserMailNotification_PasswordChanged");
            #endregion

            //TimeSpan is storing in seconds  
            #region Caching services
            CacheServicesTime = new ConfigurationItem<TimeSpan>(Prefix + "CacheServicesTime", string.Empty // display string
                , GetTimeSpanValue // getter
                , SetTimeSpanValue); // setter
            #endregion
        }

        /// <summary>
        /// Reads the stored integer as whole seconds, so 90 becomes 00:01:30; a missing value gives
        /// TimeSpan.Zero.
        /// </summary>
        private static TimeSpan GetTimeSpanValue(ConfigurationItem<TimeSpan> ci)
        {
            return new TimeSpan(0, 0, ci.Setting.Int_Value ?? 0);
        }
        /// <summary>
        /// Stores the span back as whole seconds. The cast drops any fraction, so 1.9 seconds is
        /// saved as 1.
        /// </summary>
        private static void SetTimeSpanValue(ConfigurationItem<TimeSpan> ci, TimeSpan newValue)
        {
            ci.Setting.Int_Value = (int)newValue.TotalSeconds;
        }

        public static ConfigurationItem<TimeSpan> CacheServicesTime { get; private set; }
        #region Properties Setting
        /// <summary>
        /// Each property has a private setter and is assigned only in the static constructor, so
        /// all callers share the same item instances.
        /// </summary>
        public static ConfigurationItem<string> MailFrom { get; private set; }
        public static ConfigurationItem<string> MailTo { get; private set; }

        public static ConfigurationItem<string> SMTPServer { get; private set; }

        public static ConfigurationItem<short> SMTPPort { get; private set; }

        public static ConfigurationItem<bool> SMTPSSL { get; private set; }

        public static ConfigurationItem<int> SMTPTimeout { get; private set; }

        public static ConfigurationItem<bool> SMTPIsPaused { get; private set; }

        public static ConfigurationItem<string> UserName { get; private set; }

        public static ConfigurationItem<string> Password { get; private set; }

        public static ConfigurationItem<string> SmsUserName { get; private set; }

        public static ConfigurationItem<string> SmsPassword { get; private set; }

        public static ConfigurationItem<string> ObrovioSmsCustomer { get; private set; }

        public static ConfigurationItem<string> ObrovioSmsSender { get; private set; }

        public static ConfigurationItem<string> SmsSender { get; private set; }

        public static ConfigurationItem<bool> IsSmsPasswordHashed { get; private set; }
        #region User mail notification settings Properties

        public static ConfigurationItem<int> UserMailNotification_NewAccount { get; private set; }

        public static ConfigurationItem<int> UserMailNotification_AccountUpdated { get; private set; }

        public static ConfigurationItem<int> UserMailNotification_PasswordChanged { get; private set; }

        #endregion

        #endregion
    }
}
