using System;
using Obrovio.Common.DAL;
using Microsoft.Data.SqlClient;

namespace Obrovio.CMS.DAL
{
    internal partial class CmsDAL
    {
        #region DocumentTemplates

        #region CONSTANTS
        /// <summary>
        /// Document Template Id
        /// </summary>
        internal const string PDT_TemplateId = "PDT_TemplateId";
        /// <summary>
        /// Document Template Name
        /// </summary>
        internal const string PDT_Name = "PDT_Name";
        /// <summary>
        /// Document Template Description
        /// </summary>
        internal const string PDT_Description = "PDT_Description";
        /// <summary>
        /// Page Document Template Deleted User Id
        /// </summary>
        internal const string PDT_DeletedUserId = "PDT_DeletedUserId";
        /// <summary>
        /// Page Document Template Deleted User Login
        /// </summary>
        internal const string PDT_DeletedLogin = "PDT_DeletedLogin";
        /// <summary>
        /// Page Document Template Deleted Client IP
        /// </summary>
        internal const string PDT_DeletedClientIp = "PDT_DeletedClientIp";

        /// <summary>
        /// Entry Id
        /// </summary>
        internal const string DTE_EntryId = "DTE_EntryId";
        /// <summary>
        /// Entry Order
        /// </summary>
        internal const string DTE_Order = "DTE_Order";
        /// <summary>
        /// Entry Name
        /// </summary>
        internal const string DTE_Name = "DTE_Name";
        /// <summary>
        /// Entry Resource Type
        /// </summary>
        internal const string DTE_ResourceType = "DTE_ResourceType";
        /// <summary>
        /// Entry Resource Path
        /// </summary>
        internal const string DTE_ResourcePath = "DTE_ResourcePath";
        /// <summary>
        /// Entry Renderer Type Name
        /// </summary>
        internal const string DTE_RendererTypeName = "DTE_RendererTypeName";
        /// <summary>
        /// Entry Options
        /// </summary>
        internal const string DTE_Options = "DTE_Options";

        /// <summary>
        /// Stored procedure names used to save, delete and restore document templates. They are
        /// schema-qualified like the other procedure names in this class, but without square
        /// brackets.
        /// </summary>
        internal const string spDocumentTemplates_Save = "cms.DocumentTemplates_Save";
        internal const string spDocumentTemplates_Delete = "cms.DocumentTemplates_Delete";
        internal const string spDocumentTemplates_Restore = "cms.DocumentTemplates_Restore";

        #endregion // CONSTANTS
        #endregion // DocumentTemplates
    }
}
