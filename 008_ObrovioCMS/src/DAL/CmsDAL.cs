namespace Obrovio.CMS.DAL
{
    using Common.DAL;

    /// <summary>
    /// Data access layer of the content management system
    /// </summary>
    internal partial class CmsDAL : UniformDatabaseAccess<CmsDAL>
    {
        #region CONSTANTS
        /// <summary>
        /// User Id
        /// </summary>
        internal const string USR_UserId = "USR_UserId";
        /// <summary>
        /// Tree Item Id
        /// </summary>
        internal const string TIT_TreeItemId = "TIT_TreeItemId";
        /// <summary>
        /// Tree Item Path
        /// </summary>
        internal const string TIT_Path = "TIT_Path";
        /// <summary>
        /// Tree Item History Id
        /// </summary>
        internal const string TIH_TreeItemHistoryId = "TIH_TreeItemHistoryId";
        /// <summary>
        /// Tree Item History Created
        /// </summary>
        internal const string TIH_Created = "TIH_Created";
        /// <summary>
        /// Tree Item History Client IP
        /// </summary>
        internal const string TIH_ClientIp = "TIH_ClientIp";
        #endregion // CONSTANTS
    }
}
