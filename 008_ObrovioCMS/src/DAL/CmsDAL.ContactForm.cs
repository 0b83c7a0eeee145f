using Obrovio.Common.DAL;

namespace Obrovio.CMS.DAL
{
    using Microsoft.Data.SqlClient;
    using System;

    internal partial class CmsDAL
    {
        #region CONSTANTS
        /// <summary>
        /// Website Access Attempt Id
        /// </summary>
        private const string FBA_Id = "FBA_Id";
        /// <summary>
        /// Website Access Attempt DateTime
        /// </summary>
        private const string FBA_DateTime = "FBA_DateTime";
        /// <summary>
        /// Website Access Attempt ClientIP
        /// </summary>
        private const string FBA_ClientIP = "FBA_ClientIP";
        /// <summary>
        /// Website Access Attempt RawUrl
        /// </summary>
        private const string FBA_RawUrl = "FBA_RawUrl";
        /// <summary>
        /// Website Access Attempt ApplicationId
        /// </summary>
        private const string FBA_ApplicationId = "FBA_ApplicationId";
        /// <summary>
        /// Website Access Attempt FacebookId
        /// </summary>
        private const string FBA_FacebookId = "FBA_FacebookId";
        /// <summary>
        /// Website Access Attempt Name
        /// </summary>
        private const string FBA_Name = "FBA_Name";
        /// <summary>
        /// Website Access Attempt Email
        /// </summary>
        private const string FBA_Email = "FBA_Email";
        /// <summary>
        /// Website Access Attempt Sex
        /// </summary>
        private const string FBA_Sex = "FBA_Sex";
        /// <summary>
        /// Website Access Attempt Picture
        /// </summary>
        private const string FPA_Picture = "FPA_Picture";

        /// <summary>
        /// ContactFormData Id
        /// </summary>
        private const string CFD_ContactFormDataId = "CFD_ContactFormDataId";
        /// <summary>
        /// ContactFormData Date
        /// </summary>
        private const string CFD_Date = "CFD_DateTime";
        /// <summary>
        /// ContactFormData FormAddress
        /// </summary>
        private const string CFD_FormAddress = "CFD_FormAddress";
        /// <summary>
        /// ContactFormData Language
        /// </summary>
        private const string CFD_Language = "CFD_Language";
        /// <summary>
        /// ContactFormData ServerName
        /// </summary>
        private const string CFD_ServerName = "CFD_ServerName";
        /// <summary>
        /// ContactFormData Name
        /// </summary>
        private const string CFD_Name = "CFD_Name";
        /// <summary>
        /// ContactFormData Email
        /// </summary>
        private const string CFD_Email = "CFD_Email";
        /// <summary>
        /// ContactFormData Phone
        /// </summary>
        private const string CFD_Phone = "CFD_Phone";
        /// <summary>
        /// ContactFormData Subject
        /// </summary>
        private const string CFD_Subject = "CFD_Subject";
        /// <summary>
        /// ContactFormData Company
        /// </summary>
        private const string CFD_Company = "CFD_Company";
        /// <summary>
        /// ContactFormData Message
        /// </summary>
        private const string CFD_Message = "CFD_Message";
        /// <summary>
        /// ContactFormData ClientIP
        /// </summary>
        private const string CFD_ClientIP = "CFD_ClientIP";
        /// <summary>
        /// ContactFormData ClientBrowser
        /// </summary>
        private const string CFD_ClientBrowser = "CFD_ClientBrowser";
        /// <summary>
        /// ContactFormData MessageId
        /// </summary>
        private const string MSG_MessageId = "MSG_MessageId";
        /// <summary>
        /// ContactFormData AdminMessageId
        /// </summary>
        private const string MSG_AdminMessageId = "MSG_AdminMessageId";
        /// <summary>
        /// ContactFormData STU_UserId
        /// </summary>
        private const string STU_UserId = "STU_UserId";
        /// <summary>
        /// ContactFormData SessionId
        /// </summary>
        private const string SSE_SessionId = "SSE_SessionId";
        /// <summary>
        /// ContactFormData User login
        /// </summary>
        private const string CFD_UserLogin = "CFD_UserLogin";

        /// <summary>
        /// ContactFormsData Values
        /// </summary>
        private const string ContactFormsData_Values = "Values";

        /// <summary>
        /// ContactFormData Value name
        /// </summary>
        private const string CFV_Name = "CFV_Name";
        /// <summary>
        /// ContactFormData Value
        /// </summary>
        private const string CFV_Value = "CFV_Value";
        #endregion // CONSTANTS
    }
}
