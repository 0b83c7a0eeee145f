using System.Threading;
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;

namespace Obrovio.CMS.DAL
{
    /// <summary>
    /// Class used for Lock DAL operations
    /// </summary>
    internal partial class CmsDAL
    {
        /// <summary>
        /// Lock Id
        /// </summary>
        public const string LCK_LockId = "LCK_LockId";
        /// <summary>
        /// Object Type Id
        /// </summary>
        public const string LCK_ObjectTypeId = "LCK_ObjectTypeId";
        /// <summary>
        /// Object Id
        /// </summary>
        public const string LCK_ObjectId = "LCK_ObjectId";
        /// <summary>
        /// Obtained
        /// </summary>
        public const string LCK_Obtained = "LCK_Obtained";
        /// <summary>
        /// Valid To
        /// </summary>
        public const string LCK_ValidTo = "LCK_ValidTo";
        /// <summary>
        /// User Login
        /// </summary>
        public const string USR_Login = "USR_Login";
        /// <summary>
        /// Client IP
        /// </summary>
        public const string LCK_ClientIp = "LCK_ClientIp";
        /// <summary>
        /// URL
        /// </summary>
        public const string LCK_Url = "LCK_Url";
        /// <summary>
        /// Application Id
        /// </summary>
        public const string APP_ApplicationId = "APP_ApplicationId";
        /// <summary>
        /// Server Name
        /// </summary>
        public const string LCK_ServerName = "LCK_ServerName";
        /// <summary>
        /// Instance Name
        /// </summary>
        public const string LCK_InstanceName = "LCK_InstanceName";
    }

}
