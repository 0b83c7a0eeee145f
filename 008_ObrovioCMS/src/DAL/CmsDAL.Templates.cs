using Obrovio.Common.DAL;
using Obrovio.CMS.Templates;
using Microsoft.Data.SqlClient;

namespace Obrovio.CMS.DAL
{
    internal partial class CmsDAL
    {
        #region Templates

        #region CONSTANTS
        /// <summary>
        /// Template Id
        /// </summary>
        internal const string TPL_TemplateId = "TPL_TemplateId";
        /// <summary>
        /// Template Name
        /// </summary>
        internal const string TPL_Name = "TPL_Name";
        /// <summary>
        /// Template Image
        /// </summary>
        internal const string TPL_Image = "TPL_Image";
        /// <summary>
        /// Template DynamicUrls
        /// </summary>
        internal const string TPL_DynamicUrls = "TPL_DynamicUrls";
        /// <summary>
        /// Template BackendControlType
        /// </summary>
        internal const string TPL_BackendControlType = "TPL_BackendControlType";
        /// <summary>
        /// Template Frontend type
        /// </summary>
        internal const string TPL_FrontendType = "TPL_FrontendType";
        /// <summary>
        /// Template DateCreated
        /// </summary>
        internal const string TPL_DateCreated = "TPL_DateCreated";
        /// <summary>
        /// Template DateModified
        /// </summary>
        internal const string TPL_DateModified = "TPL_DateModified";
        /// <summary>
        /// Template MasterPage
        /// </summary>
        internal const string TPL_MasterPage = "TPL_MasterPage";
        /// <summary>
        /// Template PageAspx
        /// </summary>
        internal const string TPL_PageAspx = "TPL_PageAspx";
        /// <summary>
        /// Template Page
        /// </summary>
        internal const string TPL_Page = "TPL_Page";
        /// <summary>
        /// Template EditAscx
        /// </summary>
        internal const string TPL_EditAscx = "TPL_EditAscx";
        /// <summary>
        /// Template EditControl
        /// </summary>
        internal const string TPL_EditControl = "TPL_EditControl";
        /// <summary>
        /// Template AvailableByDefault
        /// </summary>
        internal const string TPL_AvailableByDefault = "TPL_AvailableByDefault";
        /// <summary>
        /// Template BlockUserEdit
        /// </summary>
        internal const string TPL_BlockUserEdit = "TPL_BlockUserEdit";
        /// <summary>
        /// Template ControlApiAvailability
        /// </summary>
        internal const string TPL_ControlsApiAvailability = "TPL_ControlsApiAvailability";

        /// <summary>
        /// Page IsDeleted
        /// </summary>
        internal const string TPL_IsDeleted = "TPL_IsDeleted";
        /// <summary>
        /// Page DeletedDate
        /// </summary>
        internal const string TPL_DateDeleted = "TPL_DateDeleted";
        /// <summary>
        /// Document Template Deleted User Id
        /// </summary>
        internal const string TPL_DeletedUserId = "TPL_DeletedUserId";
        /// <summary>
        /// Document Template Deleted User Login
        /// </summary>
        internal const string TPL_DeletedLogin = "TPL_DeletedLogin";
        /// <summary>
        /// Document Template Deleted Client IP
        /// </summary>
        internal const string TPL_DeletedClientIp = "TPL_DeletedClientIp";

        /// <summary>
        /// TemplateAvailability Id
        /// </summary>
        internal const string TPA_TemplateAvailabilityId = "TPA_TemplateAvailabilityId";
        /// <summary>
        /// TemplateAvailability Order
        /// </summary>
        internal const string TPA_Order = "TPA_Order";
        /// <summary>
        /// TemplateAvailability Enabled
        /// </summary>
        internal const string TPA_Enabled = "TPA_Enabled";
        /// <summary>
        /// TemplateAvailability IncludeSubItems
        /// </summary>
        internal const string TPA_IncludeSubItems = "TPA_IncludeSubItems";

        /// <summary>
        /// Template AdministrationLanguageId
        /// </summary>
        internal const string TPL_AdminLanguageId = "TPL_AdminLanguageId";
        /// <summary>
        /// Template LocalName
        /// </summary>
        internal const string TPL_LocalName = "TPL_LocalName";
        /// <summary>
        /// Template Description
        /// </summary>
        internal const string TPL_Description = "TPL_Description";

        /// <summary>
        /// Control Id
        /// </summary>
        internal const string TPC_ControlId = "TPC_ControlId";
        /// <summary>
        /// Control Parent Id
        /// </summary>
        internal const string TPC_ParentControlId = "TPC_ParentControlId";
        /// <summary>
        /// Control Order
        /// </summary>
        internal const string TPC_Order = "TPC_Order";
        /// <summary>
        /// Control Name
        /// </summary>
        internal const string TPC_ControlName = "TPC_ControlName";
        /// <summary>
        /// Control Is Container
        /// </summary>
        internal const string TPC_IsContainer = "TPC_IsContainer";
        /// <summary>
        /// Control Type
        /// </summary>
        internal const string TPC_ControlType = "TPC_ControlType";
        /// <summary>
        /// Control Class Name
        /// </summary>
        internal const string TPC_ClassName = "TPC_ClassName";
        /// <summary>
        /// Control Meta Binding
        /// </summary>
        internal const string TPC_MetaBinding = "TPC_MetaBinding";
        /// <summary>
        /// Control ApiAvailability
        /// </summary>
        internal const string TPC_ApiAvailability = "TPC_ApiAvailability";

        /// <summary>
        /// Control AdministrationLanguageId
        /// </summary>
        internal const string TPC_AdminLanguageId = "TPC_AdminLanguageId";
        /// <summary>
        /// Control LocalName
        /// </summary>
        internal const string TPC_LocalName = "TPC_LocalName";
        /// <summary>
        /// Control Description
        /// </summary>
        internal const string TPC_Description = "TPC_Description";

        /// <summary>
        /// Language Id
        /// </summary>
        internal const string LNG_LanguageId = "LNG_LanguageId";

        /// <summary>
        /// Control Value
        /// </summary>
        internal const string TPC_Value = "TPC_Value";
        /// <summary>
        /// Control Date
        /// </summary>
        internal const string TPC_Date = "TPC_Date";
        /// <summary>
        /// Control Identifier
        /// </summary>
        internal const string TPC_Ident = "TPC_Ident";
        /// <summary>
        /// Control State
        /// </summary>
        internal const string TPC_State = "TPC_State";
        /// <summary>
        /// Control Meta
        /// </summary>
        internal const string TPC_Meta = "TPC_Meta";
        /// <summary>
        /// Control Options
        /// </summary>
        internal const string TPC_Options = "TPC_Options";

        #endregion // CONSTANTS
        #endregion // Templates
    }
}
