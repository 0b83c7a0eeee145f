/*
 * Holds a name and description for one admin language and round-trips them through the CMS XML
 * exporter and importer. Writing produces a LangDescription element with the language id as an
 * attribute and Name and Description child elements. Reading walks the importer's elements until
 * it signals the end, and picks each value by element name.
 */
using System;

using Obrovio.CMS.Xml;

namespace Obrovio.CMS.Templates
{
    [Serializable()]
    public class LangDescription : ICmsXmlSerializable
    {
        internal LangDescription(int languageId, string name, string description)
        {
            adminLanguageId = languageId;
            this.name = name;
            this.description = description;
        }

        #region Properties

        public int AdminLanguageId
        {
            get { return adminLanguageId; }
            set { adminLanguageId = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        #endregion

        #region ICmsXml serialization methods

        void ICmsXmlSerializable.WriteXml(Exporter xmlExporter)
        {
            xmlExporter.WriteStartElement(XmlLangDescription);
            xmlExporter.WriteAttribute(XmlAdminLanguageId, AdminLanguageId);

            xmlExporter.WriteElement(XmlName, Name);
            xmlExporter.WriteElement(XmlDescription, Description);

            xmlExporter.WriteEndElement();
        }

        void ICmsXmlSerializable.ReadXml(Importer xmlImporter)
        {
            // Each Read yields a pair: Key tells whether an element was read and ends the loop
            // when false, and Value is the element name.
            for (var element = xmlImporter.Read(); element.Key; element = xmlImporter.Read())
            {
                if (element.Value == XmlLangDescription)
                {
                    AttributesCollection attrib = xmlImporter.GetAttributes();
                    int langId;

                    // A missing or non-numeric attribute leaves the earlier language id unchanged.
                    if (int.TryParse(attrib[XmlAdminLanguageId], out langId))
                        adminLanguageId = langId;
                }
                if (element.Value == XmlName)
                    name = xmlImporter.ReadElementContentAsString();
                if (element.Value == XmlDescription)
                    description = xmlImporter.ReadElementContentAsString();
            }
        }

        #endregion

        internal const string XmlLangDescription = "LangDescription";
        internal const string XmlAdminLanguageId = "AdminLanguageId";
        private const string XmlName = "Name";
        private const string XmlDescription = "Description";

        /// <summary>
        /// ReadXml assigns these backing fields directly and does not go through the property
        /// setters.
        /// </summary>
        int adminLanguageId;
        string name;
        string description;
    }
}
