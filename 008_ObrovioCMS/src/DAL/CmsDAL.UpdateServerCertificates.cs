using Obrovio.Common.DAL;
using Microsoft.Data.SqlClient;

namespace Obrovio.CMS.DAL
{
    internal partial class CmsDAL
    {

        #region UpdateServerCertificate

        #region CONSTANTS
        /// <summary>
        /// Serial Number
        /// </summary>
        private const string USC_SerialNumber = "USC_SerialNumber";
        /// <summary>
        /// Cookie
        /// </summary>
        private const string USC_Cookie = "USC_Cookie";
        /// <summary>
        /// Issuer
        /// </summary>
        private const string USC_Issuer = "USC_Issuer";
        /// <summary>
        /// Key Size
        /// </summary>
        private const string USC_KeySize = "USC_KeySize";
        /// <summary>
        /// Subject
        /// </summary>
        private const string USC_Subject = "USC_Subject";
        /// <summary>
        /// Valid From
        /// </summary>
        private const string USC_ValidFrom = "USC_ValidFrom";
        /// <summary>
        /// Valid To
        /// </summary>
        private const string USC_ValidUntil = "USC_ValidUntil";
        #endregion // CONSTANTS
        #endregion // UpdateServerCertificate
    }
}
