using Obrovio.Common.DAL;
using Microsoft.Data.SqlClient;

namespace Obrovio.CMS.DAL
{
    internal partial class CmsDAL
    {
        #region CONSTANTS
        /// <summary>
        /// Entry Id
        /// </summary>
        private const string USE_EntryId = "USE_EntryId";
        /// <summary>
        /// Server Id
        /// </summary>
        private const string USE_ServerId = "USE_ServerId";
        /// <summary>
        /// Update Started Date And Time
        /// </summary>
        private const string USE_DateStarted = "USE_DateStarted";
        /// <summary>
        /// Last Activity Date And Time
        /// </summary>
        private const string USE_DateLastActivity = "USE_DateLastActivity";
        /// <summary>
        /// Client IP
        /// </summary>
        private const string USE_ClientIP = "USE_ClientIP";
        /// <summary>
        /// Session Id
        /// </summary>
        private const string USE_SessionId = "USE_SessionId";
        #endregion
    }
}
