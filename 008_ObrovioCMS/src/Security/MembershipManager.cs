/*
 * Handles password-reset requests for the membership singleton. It computes an expiry time from
 * the configured token lifetime, then passes login, email, IP and that expiry to a reset function,
 * by default the membership data layer's.
 */
using System;
using static Obrovio.CMS.Settings.Configuration;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;

namespace Obrovio.CMS.Security
{
	public class MembershipManager : Singleton<MembershipManager>, IAuditable
	{
        #region IAuditable Members

        public string AuditSourceName
        {
            get { return "WFirmaManager"; }
        }

        public string ItemID_Name { get { return string.Empty; } }
        public string ItemName_Description { get { return string.Empty; } }

        #endregion

        #region Password - Reset

        public UserRequestResult RequestPasswordReset (string login, string email, string ip, Func<string, string, string, DateTime?, UserRequestResult> requestPasswordResetFunction = null)
        {
          // A caller-supplied function replaces the data-layer call, for example to avoid the
          // database; null selects the default.
          if (requestPasswordResetFunction == null) 
              requestPasswordResetFunction = UniformDatabaseAccess<MembershipDALBase>.Instance.RequestPasswordReset;

          DateTime validTo = PasswordReset_GetValidTo();

          return requestPasswordResetFunction(login, email, ip, validTo);
        }

        private DateTime PasswordReset_GetValidTo ()
        {
          int validDays = SecuritySettings.DaysForTokenPasswordReset;
          int validHours = SecuritySettings.HoursForTokenPasswordReset;
          int validMinutes = SecuritySettings.MinutesForTokenPasswordReset;
          int validSeconds = SecuritySettings.SecondsForTokenPasswordReset;

          // Adds each configured part to local time in turn: 1 day, 2 hours and 30 seconds from
          // 10:00 gives 12:00:30 the next day.
          return DateTime.Now
            .AddDays(validDays)
            .AddHours(validHours)
            .AddMinutes(validMinutes)
            .AddSeconds(validSeconds);
        }

        #endregion
    }
}
