/*
 * Captures one contact form submission together with request details: the client address, the user
 * agent, the requested path and query, the server's machine name, the language and the time of
 * creation.
 */
using System;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.CMS.DAL;
using Obrovio.CMS.Http;
using Obrovio.CMS.Resources;

namespace Obrovio.CMS.Pages
{
    public class ContactFormInfo
    {
        #region Fields (14)

        public String ClientBrowser;
        public String ClientIP;
        public DateTime DateTime;
        public String Email;
        public String FormAddress;
        public String Language;

        public String Name;
        public String Phone;
        public String Subject;
        public String Company;
        public String Message;
        public String ServerName;
        public Int32 TreeItemID;
        public int LanguageID;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// httpContext must not be null, because it is read for the address, agent and path; a null
        /// treeItem leaves TreeItemID at 0.
        /// </summary>
        public ContactFormInfo(String name, String company, String email, String phone, String subject, String message,
            IHttpContext httpContext, TreeItem treeItem, Int32? languageId)
        {
            Name = name;
            Company = company;
            Email = email;
            Phone = phone;
            Subject = subject;
            Message = message;
            DateTime = DateTime.Now;
            if (treeItem != null)
            {
                TreeItemID = treeItem.TreeItemId;
            }

            // A null languageId falls back to the default language for the request, and Language
            // then holds that id's short name.
            LanguageID = languageId ?? Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext);
            Language = Singleton<Languages>.Instance.GetLanguageShortNameById(LanguageID);
            ClientIP = httpContext.RemoteIpAddress;
            ClientBrowser = httpContext.UserAgent;
            FormAddress = httpContext.RequestUri.PathAndQuery;
            ServerName = Environment.MachineName;
        }

        #endregion Constructors
    }
}
