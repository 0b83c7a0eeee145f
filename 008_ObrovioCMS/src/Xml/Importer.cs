using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Obrovio.CMS.Security;

namespace Obrovio.CMS.Xml
{
    /// <summary>
    /// Implements logic needed to read CMS elements from exported XML data
    /// </summary>
    public class Importer : System.IDisposable
    {
        /// <summary>
        /// Set only by the stream constructor, so it stays null for an importer built over an
        /// existing reader.
        /// </summary>
        private XmlReaderSettings xmlReaderSettings;
        private XmlReader xmlReader;
        /// <summary>
        /// True only when this importer created the reader itself from a stream.
        /// </summary>
        private bool isFileReader;

        /// <summary>
        /// Prefix, local name and node type of the node last handed out, so Read can tell whether
        /// the reader has since moved by another path.
        /// </summary>
        private string currentPrefix;
        private string currentLocalName;
        private XmlNodeType currentNodeType;

        /// <summary>
        /// Initializes new instance of this class
        /// </summary>
        /// <param name="xmlReader">Xml reader for this Importer to read from</param>
        public Importer(XmlReader xmlReader)
        {
            this.xmlReader = xmlReader;
            this.isFileReader = false;
        }

        /// <summary>
        /// Initializes a new instance of this class
        /// </summary>
        /// <param name="inputStream">Stream that the data is read from</param>
        internal Importer(Stream inputStream)
        {
            // CloseInput ties the stream's lifetime to the reader, so disposing this importer also
            // closes the stream it was given.
            xmlReaderSettings = new XmlReaderSettings()
            {
                // To close the stream on a call to Close
                CloseInput = true,
                // To ignore comments
                IgnoreComments = true,
                // To ignore whitespace
                IgnoreWhitespace = true
            };
            // Comments and whitespace are skipped, so every Read lands on a markup node.
            xmlReader = XmlReader.Create(inputStream, xmlReaderSettings);
            this.isFileReader = true;
        }

        /// <summary>
        /// Reads next document (tree item) element
        /// </summary>
        /// <returns>True if element was read and object type name</returns>
        public KeyValuePair<bool, CmsObjectType> ReadDocumentElement()
        {
            // Skips forward only among siblings at the current depth. False is returned once no
            // further Element in the CMS namespace exists at that level.
            if (xmlReader.ReadToNextSibling("Element", "http://schemas.obrovio.example/CMS"))
            {
                // An element without the Type attribute, or with a name that is not a
                // CmsObjectType, also ends in the default (false) result.
                if (xmlReader.MoveToAttribute("Type", "http://schemas.obrovio.example/CMS"))
                {
                    string objectTypeName = xmlReader.Value;
                    if (Enum.TryParse(objectTypeName, out CmsObjectType objectType))
                    {
                        // Moves off the attribute onto the element's first child and records it,
                        // so the next Read call returns that child first.
                        xmlReader.Read();
                        this.SetCurrentValues();
                        return new KeyValuePair<bool, CmsObjectType>(true, objectType);
                    }
                }
            }
            // The default pair is (false, default CmsObjectType). Callers must check Key before
            // using Value.
            return new KeyValuePair<bool, CmsObjectType>();
        }

        /// <summary>
        /// Sets current prefix and local name values
        /// </summary>
        private void SetCurrentValues()
        {
            currentPrefix = xmlReader.Prefix;
            currentLocalName = xmlReader.LocalName;
            currentNodeType = xmlReader.NodeType;
        }

        /// <summary>
        /// Reads next CMS element/end element
        /// </summary>
        /// <returns>True if element was read and its local name (empty for end element)</returns>
        public KeyValuePair<bool, string> Read()
        {
            // When another call such as ReadElementContentAsString or ReadSubtree has already
            // moved the reader, the node it stopped on is returned without reading further.
            if (xmlReader.Prefix != currentPrefix || xmlReader.LocalName != currentLocalName)
            {
                SetCurrentValues();
                return new KeyValuePair<bool, string>(true, currentLocalName);
            }
            else
            {
                // When the reader is at the end of its input, or at the end of a subtree, nothing
                // is read and false is returned.
                if (xmlReader.Read())
                {
                    // A node whose prefix is not cms ends the walk with false, although the reader
                    // has already advanced past it.
                    if (xmlReader.Prefix == "cms")
                    {
                        SetCurrentValues();
                        if (xmlReader.NodeType == XmlNodeType.EndElement)
                            return new KeyValuePair<bool, string>(true, String.Empty);
                        else
                            return new KeyValuePair<bool, string>(true, xmlReader.LocalName);
                    }
                }
            }
            return new KeyValuePair<bool, string>();
        }

        /// <summary>
        /// Gets current attributes values
        /// </summary>
        /// <returns>Returns dictionary of all attributes (attribute name - value pair)</returns>
        public AttributesCollection GetAttributes()
        {
            AttributesCollection attributes = new AttributesCollection();
            while (xmlReader.MoveToNextAttribute())
            {
                if (xmlReader.Prefix == "cms")
                    attributes.Add(xmlReader.LocalName, xmlReader.Value);
            }
            xmlReader.MoveToElement();
            return attributes;
        }

        /// <summary>
        /// Returns importer for subtree readen from this importer
        /// </summary>
        /// <returns>New Importer for reading subtree readen from this importer</returns>
        public Importer GetSubTreeImporter()
        {
            // The subtree reader shares this reader's position. Reading through the new importer
            // and disposing it moves this reader to the end of the current element.
            return new Importer(xmlReader.ReadSubtree());
        }

        /// <summary>
        /// Reads content of current element
        /// </summary>
        /// <returns>String representation of read element content</returns>
        public string ReadElementContentAsString()
        {
            // Consumes the element up to and including its end tag. It throws if the element has
            // child elements.
            return xmlReader.ReadElementContentAsString();
        }

        /// <summary>
        /// Disposes this Importer instance
        /// </summary>
        public void Dispose()
        {
            // Setting the field to null makes a second Dispose call a no-op. Any later call to a
            // read method then throws NullReferenceException.
            if (xmlReader != null)
            {
                xmlReader.Dispose();
            }
            xmlReader = null;
        }
    }
}
