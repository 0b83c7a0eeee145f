using System;
using System.Transactions;
using Obrovio.Common.DAL;

namespace Obrovio.CMS.DAL
{
    using Obrovio.Common;

    using Microsoft.Data.SqlClient;
    /// <summary>
    /// DAL functionality for sites and hosts management
    /// </summary>
    internal partial class CmsDAL
    {
        #region Sites

        /// <summary>
        /// Site Id
        /// </summary>
        internal const string SIT_SiteId = "SIT_SiteId";
        /// <summary>
        /// Site Name
        /// </summary>
        internal const string SIT_Name = "SIT_Name";
        /// <summary>
        /// Site Path
        /// </summary>
        internal const string SIT_Path = "SIT_Path";
        /// <summary>
        /// Site Language Base Tree Item Id
        /// </summary>
        internal const string SIT_BaseTreeItemId = "SIT_BaseTreeItemId";
        /// <summary>
        /// Site Home Page name
        /// </summary>
        internal const string SIT_HomePage = "SIT_HomePage";
        /// <summary>
        /// Site 403 page name
        /// </summary>
        internal const string SIT_Page403 = "SIT_Page403";
        /// <summary>
        /// Site 404 page name
        /// </summary>
        internal const string SIT_Page404 = "SIT_Page404";
        /// <summary>
        /// Site 500 page name
        /// </summary>
        internal const string SIT_Page500 = "SIT_Page500";
        /// <summary>
        /// Site Enable SSL 
        /// </summary>
        internal const string SIT_EnableSSL = "SIT_EnableSSL";
        /// <summary>
        /// Site Language Selection Mode
        /// </summary>
        internal const string SIT_LanguageSelection = "SIT_LanguageSelection";
        /// <summary>
        /// Site TrackingId
        /// </summary>
        internal const string SIT_TrackingId = "SIT_TrackingId";
        /// <summary>
        /// Site EnableAnalytic
        /// </summary>
        internal const string SIT_EnableAnalytic = "SIT_EnableAnalytic";
        /// <summary>
        /// Site EnableAnalyticDisplayFeatures
        /// </summary>
        internal const string SIT_EnableAnalyticDisplayFeatures = "SIT_EnableAnalyticDisplayFeatures";

        /// <summary>
        /// Site Enabled
        /// </summary>
        internal const string SIT_Enabled = "SIT_Enabled";
        /// <summary>
        /// Site MasterPage
        /// </summary>
        internal const string SIT_MasterPage = "SIT_MasterPage";
        /// <summary>
        /// Site Redirect
        /// </summary>
        internal const string SIT_Redirect = "SIT_Redirect";
        /// <summary>
        /// Site Icon
        /// </summary>
        internal const string SIT_Icon = "SIT_Icon";
        /// <summary>
        /// Site Content Type
        /// </summary>
        internal const string SIT_ContentType = "SIT_ContentType";
        /// <summary>
        /// Site DateModified
        /// </summary>
        internal const string SIT_DateModified = "SIT_DateModified";
        /// <summary>
        /// Site DateCreated
        /// </summary>
        internal const string SIT_DateCreated = "SIT_DateCreated";
        /// <summary>
        /// Site IsRemoved
        /// </summary>
        internal const string SIT_IsDeleted = "SIT_IsDeleted";
        /// <summary>
        /// Site DateRemoved
        /// </summary>
        internal const string SIT_DateDeleted = "SIT_DateDeleted";

        /// <summary>
        /// Sitemap XML
        /// </summary>
        internal const string SIT_XMLSiteMap = "SIT_XMLSiteMap";
        /// <summary>
        /// Sitemap XML
        /// </summary>
        internal const string SIT_XMLSiteMapPath = "SIT_XMLSiteMapPath";
        /// <summary>
        /// Transformed XML-based sitemap written into the Site
        /// </summary>
        internal const string SIT_XMLContent = "SIT_XMLContent";

        /// <summary>
        /// Use Robots.Txt
        /// </summary>
        internal const string SIT_RobotsTxt = "SIT_RobotsTxt";
        /// <summary>
        /// Allow indexing for Robots.txt
        /// </summary>
        internal const string SIT_RobotsAllowIndexing = "SIT_RobotsAllowIndexing";
        /// <summary>
        /// Robots.txt content
        /// </summary>
        internal const string SIT_RobotsTxtContent = "SIT_RobotsTxtContent";
        /// <summary>
        /// Site DeletedUser Id
        /// </summary>
        internal const string SIT_DeletedUserId = "SIT_DeletedUserId";
        /// <summary>
        /// Site DeletedLogin
        /// </summary>
        internal const string SIT_DeletedLogin = "SIT_DeletedLogin";
        /// <summary>
        /// Site DeletedClientIp
        /// </summary>
        internal const string SIT_DeletedClientIp = "SIT_DeletedClientIp";

        /// <summary>
        /// HostHeader Id
        /// </summary>
        internal const string SIH_HostHeaderId = "SIH_HostHeaderId";
        /// <summary>
        /// HostHeader Order
        /// </summary>
        internal const string SIH_Order = "SIH_Order";
        /// <summary>
        /// HostHeader Host Header
        /// </summary>
        internal const string SIH_HostHeader = "SIH_HostHeader";
        /// <summary>
        /// HostHeader Enabled
        /// </summary>
        internal const string SIH_Enabled = "SIH_Enabled";
        /// <summary>
        /// HostHeader IsDefault
        /// </summary>
        internal const string SIH_IsDefault = "SIH_IsDefault";
        /// <summary>
        /// HostHeader RedirectMode
        /// </summary>
        internal const string SIH_RedirectMode = "SIH_RedirectMode";
        /// <summary>
        /// HostHeader SIH_RedirectTo
        /// </summary>
        internal const string SIH_RedirectTo = "SIH_RedirectTo";
        /// <summary>
        /// HostHeader SIH_RedirectType
        /// </summary>
        internal const string SIH_RedirectType = "SIH_RedirectType";
        /// <summary>
        /// HostHeader SIH_IsSslRequired
        /// </summary>
        internal const string SIH_IsSslRequired = "SIH_IsSslRequired";

        /// <summary>
        /// Meta Id
        /// </summary>
        internal const string SIM_MetaId = "SIM_MetaId";
        /// <summary>
        /// Meta Order
        /// </summary>
        internal const string SIM_Order = "SIM_Order";
        /// <summary>
        /// Meta Name
        /// </summary>
        internal const string SIM_Name = "SIM_Name";
        /// <summary>
        /// Meta Value
        /// </summary>
        internal const string SIM_Value = "SIM_Value";

        /// <summary>
        /// Sites Bindings XML Element
        /// </summary>
        private const string Sites_Bindings = "Sites_Bindings";
        /// <summary>
        /// Sites Meta XML Element
        /// </summary>
        private const string Sites_Metas = "Sites_Metas";

        /// <summary>
        /// Result code that a procedure returns on success; callers compare against it.
        /// </summary>
        private const int Result_Ok = 1;

        /// <summary>
        /// @
        /// </summary>
        internal const string At = "@";

        #endregion // Sites
    }
}
