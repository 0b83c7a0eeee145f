/*
 * Writes CMS objects as indented XML into an in-memory string, with every element and attribute in
 * the "cms" prefix and Xml.Namespace. StartDocument must come first because it creates the
 * XmlWriter. Callers then nest StartObjectSection/EndObjectSection and the IXmlExporter write
 * calls, and EndDocument closes the innermost open element and returns the text. The writer field
 * is shared by all these methods and is null before StartDocument and after EndDocument or
 * Dispose, so calls outside that window throw.
 */
using System;
using System.Text;
using System.Xml;

namespace Obrovio.CMS.Xml
{
    /// <summary>
    /// A basic Xml exporter
    /// </summary>
    internal class Exporter : IXmlExporter
    {
        private const string XmlPrefix = "cms";

        private const string XmlNamespace = Xml.Namespace;

        private StringBuilder stringOutput;

        private XmlWriterSettings xmlSettings;

        private XmlWriter writer;

        internal Exporter()
        {
            stringOutput = new StringBuilder();
            // Output goes to a StringBuilder, so the declaration reports UTF-16 whatever Encoding
            // says; indentation is one space per level.
            xmlSettings = new XmlWriterSettings()
            {
                Encoding = Encoding.Unicode,
                Indent = true,
                IndentChars = " ",
                NamespaceHandling = NamespaceHandling.OmitDuplicates,
                NewLineChars = Environment.NewLine,
                NewLineHandling = NewLineHandling.None,
                NewLineOnAttributes = false,
                OmitXmlDeclaration = false
            };
        }

        private XmlWriter CreateWriter()
        {
            // Earlier output is cleared so one Exporter can produce a new document.
            stringOutput.Clear();
            writer = XmlWriter.Create(stringOutput, xmlSettings);

            return writer;
        }

        internal void StartDocument()
        {
            CreateWriter();
            // Passing true writes standalone="yes" into the declaration.
            writer.WriteStartDocument(true);
        }

        /// <summary>
        /// Opens a cms:Element with a cms:Type attribute from the enum name; further attributes for
        /// it must be written before any child content.
        /// </summary>
        internal void StartObjectSection(Security.CmsObjectType objectType)
        {
            writer.WriteStartElement(XmlPrefix, "Element", XmlNamespace);
            writer.WriteAttributeString(XmlPrefix, "Type", XmlNamespace,
                objectType.ToString());
        }

        internal void StartObjectSection(String collectionName)
        {
            // Opens a cms:Collection labelled by a cms:CollectionName attribute.
            writer.WriteStartElement(XmlPrefix, "Collection", XmlNamespace);
            writer.WriteAttributeString(XmlPrefix, "CollectionName",
                XmlNamespace, collectionName);
        }

        internal void EndObjectSection()
        {
            // Always writes a separate end tag, even for an empty section, rather than a
            // self-closing one.
            writer.WriteFullEndElement();
        }

        internal string EndDocument()
        {
            // Closes only the innermost open element, so every section opened inside it must
            // already be ended.
            writer.WriteFullEndElement();
            writer.Flush();
            writer.Close();
            writer = null;

            // stringOutput is read only after Flush and Close, so all buffered text is in it.
            return stringOutput.ToString();
        }

        #region IXmlExporter Members

        public void WriteAttribute(string localName, string value)
        {
            writer.WriteAttributeString(XmlPrefix, localName,
                XmlNamespace, value);
        }

        public void WriteAttribute(string localName, bool value)
        {
            // bool.ToString writes "True" or "False".
            writer.WriteAttributeString(XmlPrefix, localName,
                XmlNamespace, value.ToString());
        }

        public void WriteAttribute(string localName, int value)
        {
            writer.WriteAttributeString(XmlPrefix, localName,
                XmlNamespace, value.ToString());
        }

        public void WriteAttribute(string localName, byte value)
        {
            writer.WriteAttributeString(XmlPrefix, localName,
                XmlNamespace, value.ToString());
        }

        public void WriteAttribute(string localName, long value)
        {
            writer.WriteAttributeString(XmlPrefix, localName,
                XmlNamespace, value.ToString());
        }

        public void WriteAttribute(string localName, DateTime value)
        {
            // DateTime.ToString() follows the current culture, so the text differs between
            // machines with different settings.
            writer.WriteAttributeString(XmlPrefix, localName,
                XmlNamespace, value.ToString());
        }

        public void WriteStartElement(string localName)
        {
            writer.WriteStartElement(XmlPrefix, localName,
                XmlNamespace);
        }

        public void WriteFullEndElement()
        {
            writer.WriteFullEndElement();
        }

        /// <summary>
        /// Unlike WriteFullEndElement, this may self-close an element that has no content.
        /// </summary>
        public void WriteEndElement()
        {
            writer.WriteEndElement();
        }

        public void WriteElement(string localName, string value)
        {
            writer.WriteElementString(XmlPrefix, localName,
                XmlNamespace, value);
        }

        public void WriteElement(string localName, bool value)
        {
            writer.WriteElementString(XmlPrefix, localName,
                XmlNamespace, value.ToString());
        }

        public void WriteElement(string localName, int value)
        {
            writer.WriteElementString(XmlPrefix, localName,
                XmlNamespace, value.ToString());
        }

        public void WriteElement(string localName, byte value)
        {
            writer.WriteElementString(XmlPrefix, localName,
                XmlNamespace, value.ToString());
        }

        public void WriteElement(string localName, long value)
        {
            writer.WriteElementString(XmlPrefix, localName,
                XmlNamespace, value.ToString());
        }

        public void WriteElement(string localName, DateTime value)
        {
            writer.WriteElementString(XmlPrefix, localName,
                XmlNamespace, value.ToString());
        }

        public void WriteElement(string localName, byte[] data)
        {
            // Null data writes no element at all; otherwise the bytes become Base64 text inside
            // the element.
            if (data != null)
            {
                writer.WriteStartElement(XmlPrefix, localName, XmlNamespace);
                writer.WriteBase64(data, 0, data.Length);
                writer.WriteEndElement();
            }
        }

        public void WriteElement(string localName, Guid value)
        {
            writer.WriteElementString(XmlPrefix, localName,
                XmlNamespace, value.ToString());
        }

        public void WriteCData(string localName, string data)
        {
            // Null or empty text writes no element at all.
            if (!String.IsNullOrEmpty(data))
            {
                writer.WriteStartElement(XmlPrefix, localName, XmlNamespace);
                writer.WriteCData(data);
                writer.WriteEndElement();
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Disposing discards the writer without returning output, so the text must be taken
            // through EndDocument first.
            if (writer != null) writer.Dispose();
            writer = null;
        }

        #endregion
    }
}
