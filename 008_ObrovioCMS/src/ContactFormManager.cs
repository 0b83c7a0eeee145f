/*
 * Defines the data carried by a submitted contact form and its XML export. ContactFormInfoWrapper
 * either takes every value directly or copies them from a ContactFormInfo together with message,
 * user and session identifiers. In the second case, any public member that a subclass of
 * ContactFormInfo adds is gathered by reflection into Values as text. WriteXml writes the fixed
 * fields as attributes and elements and each Values entry as its own element, while reading XML
 * back is not supported. ContactFormDataPageInfo is a small per-page count record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using Obrovio.CMS.DAL;
using Obrovio.CMS.Http;
using Obrovio.CMS.Pages;
using Obrovio.CMS.Xml;

using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Security.Auditing;





namespace Obrovio.CMS
{
    public class ContactFormInfoWrapper : ICmsXmlSerializable
    {
        private ContactFormInfo contactFormInfo;

        /// <summary>
        /// Used when every value, including the extra Values, is already known; no ContactFormInfo
        /// is kept, so the ContactFormInfo property returns null and the caller's dictionary is
        /// stored as Values itself.
        /// </summary>
        internal ContactFormInfoWrapper(
            int? contactFormDataId,
            string name,
            string email,
            string phone,
            string subject,
            string company,

            string message,
            string clientIP,
            string clientBrowser,
            DateTime dateTime,
            string serverName,
            string formAddress,
            string language,
            int treeItemID,
            int languageID,
            Guid? messageId,
            Guid? adminMessageId,
            Guid? userUniqueId,
            Guid? userSessionId,
            int? userId,
            string userLogin,
            Dictionary<string, string> values)
        {
            this.ContactFormDataId = contactFormDataId;
            this.Name = name;
            this.Email = email;
            this.Phone = phone;
            this.Subject = subject;
            this.Company = company;

            this.Message = message;
            this.ClientIP = clientIP;
            this.ClientBrowser = clientBrowser;
            this.DateTime = dateTime;
            this.ServerName = serverName;
            this.FormAddress = formAddress;
            this.Language = language;
            this.TreeItemID = treeItemID;
            this.LanguageID = languageID;
            this.MessageId = messageId;
            this.AdminMessageId = adminMessageId;
            this.UserUniqueId = userUniqueId;
            this.UserSessionId = userSessionId;
            this.UserId = userId;
            this.UserLogin = userLogin;
            this.Values = values;

            this.contactFormInfo = null;
        }
        
        public ContactFormInfoWrapper(
            ContactFormInfo contactFormInfo,            
            Guid? messageId,
            Guid? adminMessageId,
            Guid? userUniqueId,
            Guid? userSessionId,
            int? userId,
            string userLogin)
        {
            // contactFormInfo must not be null, since its members are read at once;
            // ContactFormDataId is not taken from it and stays null until set through its public
            // setter.
            this.contactFormInfo = contactFormInfo;
            this.Name = this.contactFormInfo.Name;
            this.Email = this.contactFormInfo.Email;
            this.Phone = this.contactFormInfo.Phone;
            this.Subject = this.contactFormInfo.Subject;
            this.Company = this.contactFormInfo.Company;

            this.Message = this.contactFormInfo.Message;
            this.ClientIP = this.contactFormInfo.ClientIP;
            this.ClientBrowser = this.contactFormInfo.ClientBrowser;
            this.DateTime = this.contactFormInfo.DateTime;
            this.ServerName = this.contactFormInfo.ServerName;
            this.FormAddress = this.contactFormInfo.FormAddress;
            this.Language = this.contactFormInfo.Language;
            this.TreeItemID = this.contactFormInfo.TreeItemID;
            this.LanguageID = this.contactFormInfo.LanguageID;
            this.MessageId = messageId;
            this.AdminMessageId = adminMessageId;
            this.UserUniqueId = userUniqueId;
            this.UserSessionId = userSessionId;
            this.UserId = userId;
            this.UserLogin = userLogin;

            // Values must exist before GetValues adds to it; for a plain ContactFormInfo with no
            // subclass members it stays empty.
            Values = new Dictionary<string, string>();
            GetValues();
        }        

        /// <summary>
        /// Cached per wrapper instance, not shared, so the reflection runs once for each wrapper
        /// that reads it.
        /// </summary>
        private List<string> cfiFields = null;
        private List<string> ContactFormInfoFields
        {
            get
            {
                if (cfiFields == null)
                {
                    // Collects the names of the public fields and the public-getter properties
                    // declared on ContactFormInfo itself; GetValues uses this list to tell base
                    // members from those a derived runtime type adds.
                    cfiFields = typeof(ContactFormInfo).
                        GetFields().
                        Where(fi => fi.IsPublic).
                        Select(fi => fi.Name).Concat(
                        typeof(ContactFormInfo).
                        GetProperties().
                        Where(pi => pi.GetGetMethod().IsPublic).
                        Select(pi => pi.Name)).ToList();
                }

                return cfiFields;
            }
        }

        /// <summary>
        /// Walks the public fields and properties of the object's runtime type and stores those
        /// whose names are not in ContactFormInfoFields. Example: for a subclass with a public
        /// field City holding Krakow, Values gets City = Krakow, while Name or Email are skipped
        /// because ContactFormInfo declares them. Null values are left out rather than stored as
        /// empty text.
        /// </summary>
        private void GetValues()
        {
            foreach (var field in contactFormInfo.GetType().GetFields())
            {
                if (!ContactFormInfoFields.Contains(field.Name))
                {
                    var v = field.GetValue(contactFormInfo);
                    if (v != null)
                    {
                        Values.Add(field.Name, v.ToString());
                    }
                }
            }

            foreach (var prop in contactFormInfo.GetType().GetProperties())
            {
                if (!ContactFormInfoFields.Contains(prop.Name))
                {
                    var v = prop.GetValue(contactFormInfo);
                    if (v != null)
                    {
                        Values.Add(prop.Name, v.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other values it has a public setter, so it can be filled in after
        /// construction.
        /// </summary>
        public int? ContactFormDataId { get; set; }
        public string Name { get; private set; }
        public string Email { get; private set; }
        public string Phone { get; private set; }
        public string Subject { get; private set; }
        public string Company { get; private set; }

        public string Message { get; private set; }
        public string ClientIP { get; private set; }
        public string ClientBrowser { get; private set; }
        public DateTime DateTime { get; private set; }
        public string ServerName { get; private set; }
        public string FormAddress { get; private set; }
        public string Language { get; private set; }
        public int TreeItemID { get; private set; }
        public int LanguageID { get; private set; }        
        public ContactFormInfo ContactFormInfo
        {
            get { return contactFormInfo; }
        }
        public Guid? MessageId { get; private set; }
        public Guid? AdminMessageId { get; private set; }
        public Guid? UserUniqueId { get; private set; }
        public Guid? UserSessionId { get; private set; }
        public int? UserId { get; private set; }
        public string UserLogin { get; private set; }

        public Dictionary<string, string> Values { get; private set; }

        /// <summary>
        /// Identifiers and the timestamp go out as attributes, with ContactFormDataId written as 0
        /// when it has no value and UserId omitted when null; the text fields follow as elements,
        /// and the optional Guids appear only when present.
        /// </summary>
        void ICmsXmlSerializable.WriteXml(Exporter xmlExporter)
        {
            xmlExporter.WriteAttribute("ContactFormDataId", this.ContactFormDataId.GetValueOrDefault());
            xmlExporter.WriteAttribute("TreeItemID", this.TreeItemID);
            xmlExporter.WriteAttribute("LanguageID", this.LanguageID);
            xmlExporter.WriteAttribute("DateTime", this.DateTime);
            if (this.UserId.HasValue) xmlExporter.WriteAttribute("UserId", this.UserId.Value);
            xmlExporter.WriteElement("Name", this.Name);
            xmlExporter.WriteElement("Email", this.Email);
            xmlExporter.WriteElement("Phone", this.Phone);
            xmlExporter.WriteElement("Subject", this.Subject);
            xmlExporter.WriteElement("Company", this.Company);
            xmlExporter.WriteElement("ClientIP", this.ClientIP);
            xmlExporter.WriteElement("ClientBrowser", this.ClientBrowser);
            xmlExporter.WriteElement("ServerName", this.ServerName);
            xmlExporter.WriteElement("FormAddress", this.FormAddress);
            xmlExporter.WriteElement("Language", this.Language);
            xmlExporter.WriteElement("UserLogin", this.UserLogin);
            if (this.MessageId.HasValue) xmlExporter.WriteElement("MessageId", this.MessageId.Value);
            if (this.AdminMessageId.HasValue) xmlExporter.WriteElement("AdminMessageId", this.AdminMessageId.Value);
            if (this.UserUniqueId.HasValue) xmlExporter.WriteElement("UserUniqueId", this.UserUniqueId.Value);
            if (this.UserSessionId.HasValue) xmlExporter.WriteElement("UserSessionId", this.UserSessionId.Value);
            // Message goes into a CDATA section, so markup typed into the form is kept as text
            // without entity escaping.
            xmlExporter.WriteCData("Message", this.Message);
            // Each Values entry becomes an element named after its key; keys come from member
            // names or, in the internal constructor, from the caller, and they must be valid XML
            // element names.
            xmlExporter.WriteStartElement("Values");
            foreach (var pair in this.Values)
                xmlExporter.WriteElement(pair.Key, pair.Value);
            xmlExporter.WriteFullEndElement();
        }

        /// <summary>
        /// Export only: importing a wrapper from XML throws NotSupportedException.
        /// </summary>
        void ICmsXmlSerializable.ReadXml(Importer xmlImporter)
        {
            throw new NotSupportedException();
        }
    }

    public class ContactFormDataPageInfo
    {
        public int TreeItemId { get; set; }
        public string PagePath { get; set; }
        public int Count { get; set; }

        /// <summary>
        /// For example, id 12, path /contact and count 4 give "12: /contact = 4".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1} = {2}", this.TreeItemId, this.PagePath, this.Count);
        }
    }
}
