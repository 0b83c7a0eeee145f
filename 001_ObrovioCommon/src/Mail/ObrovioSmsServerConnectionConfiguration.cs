
/*
 * Process-wide queue name setting that falls back to DefaultQueueName until QueueName is assigned.
 */
namespace Obrovio.Common.Mail
{
    public static class ObrovioSmsServerConnectionConfiguration
    {
        #region Constants
        public const string DefaultQueueName = "ObrovioSMS";
        #endregion
        #region Variables

        private static string _queueName;
        /// <summary>
        /// Tracks assignment separately, so assigning null or empty returns that value rather than
        /// the default.
        /// </summary>
        private static bool _queueNameSet;

        #endregion

        public static string QueueName
        {
            get
            {
                if (_queueNameSet)
                    return _queueName;
                else
                    return DefaultQueueName;
            }
            set
            {
                _queueName = value;
                _queueNameSet = true;
            }
        }
    }
}
