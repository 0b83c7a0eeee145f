/*
 * Tracks in one shared instance whether the agent reaches the cloud and the controller and whether
 * readings are arriving, and combines the last two into one controller status. The setters share
 * one lock, but the getters read the properties without it. ErrorStartDate is set only when
 * readings stop, and losing the controller forces readings off.
 */
using System;

using Evvitor.Enums;

using Obrovio.Common.Security.Auditing;
namespace Evvitor.Controller
{
    public class AgentConnectionStatusManager : Obrovio.Common.Singleton<AgentConnectionStatusManager>, IAuditable
    {
        /// <summary>
        /// Serialises the setters so that compound updates, such as the readings flag with its
        /// error time, change together.
        /// </summary>
        private readonly object lockObject = new object();

        public bool IsConnectedToCloud { get; private set; }

        public bool IsConnectedToController { get; private set; }

        public bool IsGettingReadings { get; private set; }

        /// <summary>
        /// Local time at which readings last stopped. It stays null until readings have started and
        /// then stopped, and it returns to null when they resume.
        /// </summary>
        public DateTime? ErrorStartDate { get; private set; }

        public AgentControllerConnectionStatus AgentControllerConnectionStatus
        {
            get
            {
                // Readings count only while the controller is connected. A connection with no
                // readings yet reports Offline.
                if (IsConnectedToController && IsGettingReadings) {
                    return AgentControllerConnectionStatus.OK;
                } else if(IsConnectedToController) {
                    return AgentControllerConnectionStatus.Offline;
                }
                return AgentControllerConnectionStatus.Errors;
            }
        }

        public void SetControllerConnectionState(bool state)
        {
            lock (lockObject)
            {
                if (state)
                {
                    IsConnectedToController = true;
                }
                else
                {
                    // Losing the controller also clears the readings flag, so the status drops
                    // straight to Errors. ErrorStartDate is left as it was.
                    IsConnectedToController = false;
                    IsGettingReadings = false;
                }
            }
        }

        public void SetReadingsState(bool state)
        {
            lock (lockObject)
            {
                // Only a change of state touches ErrorStartDate, so repeated false calls keep the
                // time of the first failure.
                if (IsGettingReadings != state)
                {
                    IsGettingReadings = state;
                    ErrorStartDate = state ? null : DateTime.Now;
                }
            }
        }

        public void SetCloudConnectionState(bool state)
        {
            lock (lockObject)
            {
                IsConnectedToCloud = state;
            }
        }

        #region IAuditable
        /// <summary>
        /// Uses the runtime type name as the audit source and supplies no item id or description.
        /// </summary>
        public string AuditSourceName => GetType().Name;
        public string ItemID_Name => string.Empty;
        public string ItemName_Description => string.Empty;
        #endregion
    }
}
