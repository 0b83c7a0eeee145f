/*
 * Shared base for the SMS providers, giving them the validation messages, a source id and the
 * maintenance-mode phone number.
 */
using System;
using System.Configuration;
using Obrovio.Common.Security;

namespace Obrovio.Common.Mail
{
    /// <summary>
    /// Base SMS message provider class
    /// </summary>
    internal abstract class SmsProviderBase
    {
        #region Constants
        protected const string C_RecipientNumberIncorrect = "Recipient phone number is incorrect";
        protected const string C_MaxLengthExceeded = "Max message length exceeded";
        #endregion

        protected Guid SourceId
        {
            get
            {
                // Read on each access: a valid GUID in the CMS.Id setting wins, while a missing,
                // empty or unparsable value gives the fixed GUID below.
                var setting = ApplicationContext.Current.Settings["CMS.Id"];
                if (setting != null && !string.IsNullOrEmpty(setting.String_Value) && Guid.TryParse(setting.String_Value, out var value))
                    return value;
                return new Guid("9FB54E77-D198-44F8-BEB5-338600B850B5");
            }
        }

        public string MaintenanceModePhoneNumber
        {
            get { return ConfigurationManager.AppSettings["CMS.MaintenanceModePhoneNumber"]; }
        }
    }
}
