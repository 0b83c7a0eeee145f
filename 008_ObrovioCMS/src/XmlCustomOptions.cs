/*
 * Holds another ISerializable object's serialized text together with its full type name, so the
 * pair can be stored as XML and read back. The constructor and SetOptions fill both properties
 * from a live object. Deserialize turns XML text back into an instance with DTDs prohibited, and
 * gives an empty instance on null, empty or unreadable input rather than throwing. Equality
 * compares type names first, then the Serialize output of both sides.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Obrovio.Common;

namespace Obrovio.CMS
{
    [Serializable]
    public sealed class XmlCustomOptions : SerializableBase, ISerializable
    {
        public XmlCustomOptions(ISerializable obj)
        {
            if (obj != null)
            {
                SetOptions(obj);
                TypeName = obj.GetType().FullName;
            }
        }
        public XmlCustomOptions() { }

        public string TypeName { get; set; }

        public string CustomOptions { get; set; }

        public void SetOptions(ISerializable obj)
        {
            if (obj != null)
            {
                // CustomOptions is the object's own Serialize text, stored unchanged.
                CustomOptions = obj.Serialize();
                TypeName = obj.GetType().FullName;
            }
        }

        internal static XmlCustomOptions Deserialize(string obj)
        {
            object result;
            MemoryStream memoryStream = null;
            if (obj != null)
            {
                if (!String.IsNullOrEmpty(obj))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(XmlCustomOptions));
                    try
                    {
                        StringReader stringReader = new StringReader(obj.ToString());
                        // DTDs are rejected and no XmlResolver is set, so no external resources
                        // are loaded while reading.
                        var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        using (XmlReader xmlReader = XmlReader.Create(stringReader, readerSettings))
                            result = serializer.Deserialize(xmlReader);

                        if (result != null)
                            return result as XmlCustomOptions;
                        else
                            return null;
                    }
                    catch (Exception exc)
                    {
                        // don't throw an exception!!
                        Debugger.Debug(exc);
                        // Failures are logged through Debugger.Debug and swallowed, and an empty
                        // instance is returned instead.
                        return new XmlCustomOptions();
                    }
                    finally
                    {
                        if (memoryStream != null) memoryStream.Dispose();
                        memoryStream = null;
                    }
                }
            }

            // no options
            return new Obrovio.CMS.XmlCustomOptions();
        }

        public override string ToString()
        {
            return "XmlCustomOptions of " + TypeName;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the two properties by multiply-by-23-and-add from a seed of 17, with
                // null counting as 0; unchecked lets the product wrap.
                int hash = 17;

                hash = hash * 23 + (TypeName != null ? TypeName.GetHashCode() : 0);
                hash = hash * 23 + (CustomOptions != null ? CustomOptions.GetHashCode() : 0);

                return hash;
            }
        }

        public override bool Equals(Object obj)
        {
            if (obj != null)
            {
                if (obj is XmlCustomOptions)
                {
                    XmlCustomOptions other = obj as XmlCustomOptions;
                    // Matching type names, including both null, lead to comparing the full
                    // serialized text of each side.
                    if (TypeName == other.TypeName)
                        return this.Serialize() == other.Serialize();
                }
            }
            return false;
        }
    }
}
