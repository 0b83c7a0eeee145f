using Obrovio.Common.Security;

namespace Obrovio.Common.Mail
{
    /// <summary>
    /// Reads queue settings on every access, so changed values take effect without rebuilding this
    /// object; each key is Prefix plus the enum member name.
    /// </summary>
    internal class MessagesQueueSettings
    {
        private const string Prefix = "CMS.Messages.";
        /// <summary>
        /// 86400 seconds is one day.
        /// </summary>
        private const int DefaultAbandonTimeInSeconds = 86400;
        /// <summary>
        /// 900 seconds is fifteen minutes.
        /// </summary>
        private const int DefaultAnotherServerOrAppIfOlderThanSeconds = 900;
        private const int DefaultDequeueIntervalThanSeconds = 30;
        private const int DefaultRetryCount = 10;
        private const int DefaultMinRetryIntervalInSeconds = 10;
        /// <summary>
        /// 540 seconds is nine minutes.
        /// </summary>
        private const int DefaultTimeToTrySendingAgainInSeconds = 540;

        private const bool DefaultIsQueueActive = true;

        /// <summary>
        /// Abandon time in seconds
        /// </summary>
        public int AbandonTimeInSeconds
        {
            get
            {
                return ApplicationContext.Current.Settings[Prefix + ConfigurationKey.AbandonTimeInSeconds].Int_Value.GetValueOrDefault(DefaultAbandonTimeInSeconds);
            }
        }

        /// <summary>
        /// How oftne will be send status info, while email is being send (= 40 % of AnotherServerOrAppIfOlderThanSeconds)
        /// </summary>
        public int UpdateSendingStatusIntervalInSeconds
        {
            get
            {
                // Integer arithmetic: with the default 900 this gives 360 seconds, and any
                // fractional part is truncated, so 1 gives 0.
                return 40 * AnotherServerOrAppIfOlderThanSeconds / 100;
            }
        }

        /// <summary>
        /// If multiple servers are running, and one of them won't be able to send an email, this parameter will tell you 
        /// how old pices of unsent message content should be to considered by another server/app instance.
        /// </summary>
        public int AnotherServerOrAppIfOlderThanSeconds
        {
            get
            {
                return ApplicationContext.Current.Settings[Prefix + ConfigurationKey.AnotherServerOrAppIfOlderThanSeconds].Int_Value.GetValueOrDefault(DefaultAnotherServerOrAppIfOlderThanSeconds);
            }
        }

        /// <summary>
        /// Dequeue interval in seconds
        /// </summary>
        public int DequeueIntervalSeconds
        {
            get
            {
                return ApplicationContext.Current.Settings[Prefix + ConfigurationKey.DequeueIntervalSeconds].Int_Value.GetValueOrDefault(DefaultDequeueIntervalThanSeconds);
            }
        }

        /// <summary>
        /// How many times will queue try send a message
        /// </summary>
        public int RetryCount
        {
            get
            {
                return ApplicationContext.Current.Settings[Prefix + ConfigurationKey.RetryCount].Int_Value.GetValueOrDefault(DefaultRetryCount);
            }
        }

        /// <summary>
        /// The smallest allowed time between two send attempts
        /// </summary>
        public int MinRetryIntervalInSeconds
        {
            get
            {
                return ApplicationContext.Current.Settings[Prefix + ConfigurationKey.MinRetryIntervalInSeconds].Int_Value.GetValueOrDefault(DefaultMinRetryIntervalInSeconds);
            }
        }

        /// <summary>
        /// Maximum time in seconds for sending 1st attempt till the abondonment
        /// ( PerAttempt= min( base, min + base*(2exp(k)) <= max ).. 'max' of which is TimeToTrySendingAgainInSeconds ) )
        /// </summary>
        public int TimeToTrySendingAgainInSeconds
        {
            get
            {
                return ApplicationContext.Current.Settings[Prefix + ConfigurationKey.TimeToTrySendingAgainInSeconds].Int_Value.GetValueOrDefault(DefaultTimeToTrySendingAgainInSeconds);
            }
        }

        /// <summary>
        /// Gets whether queue is active.
        /// </summary>
        public bool IsQueueActive
        {
            get
            {
                return ApplicationContext.Current.Settings[Prefix + ConfigurationKey.IsQueueActive].Bool_Value.GetValueOrDefault(DefaultIsQueueActive);
            }
        }

        /// <summary>
        /// Creates only the settings that do not exist yet, with their defaults; values already
        /// stored are never overwritten.
        /// </summary>
        public MessagesQueueSettings()
        {
            // Create missing settings
            if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.IsQueueActive))
                ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.IsQueueActive, DefaultIsQueueActive);

            if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.AnotherServerOrAppIfOlderThanSeconds))
                ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.AnotherServerOrAppIfOlderThanSeconds, DefaultAnotherServerOrAppIfOlderThanSeconds);

            if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.DequeueIntervalSeconds))
                ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.DequeueIntervalSeconds, DefaultDequeueIntervalThanSeconds);

            if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.AbandonTimeInSeconds))
                ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.AbandonTimeInSeconds, DefaultAbandonTimeInSeconds);

            if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.RetryCount))
                ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.RetryCount, DefaultRetryCount);

            if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.MinRetryIntervalInSeconds))
                ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.MinRetryIntervalInSeconds, DefaultMinRetryIntervalInSeconds);

            if (!ApplicationContext.Current.Settings.Exists(Prefix + ConfigurationKey.TimeToTrySendingAgainInSeconds))
                ApplicationContext.Current.Settings.NewSetting(Prefix + ConfigurationKey.TimeToTrySendingAgainInSeconds, DefaultTimeToTrySendingAgainInSeconds);           
        }

        #region "Constants"

        /// <summary>
        /// The member names form the setting keys, so renaming a member changes which stored
        /// setting is read.
        /// </summary>
        private enum ConfigurationKey
        {
            AbandonTimeInSeconds,
            AnotherServerOrAppIfOlderThanSeconds,
            RetryCount,
            MinRetryIntervalInSeconds,
            TimeToTrySendingAgainInSeconds,
            IsQueueActive,
            DequeueIntervalSeconds
        }

        #endregion
    }
}
