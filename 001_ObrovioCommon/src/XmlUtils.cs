/*
 * Reads attribute or element text from System.Xml or LINQ to XML objects, falling back to a
 * default value.
 */
#region

using System.Xml;
using System.Xml.Linq;

#endregion

namespace Obrovio.Common
{
    /// <summary>
    ///   Summary description for XmlUtils.
    /// </summary>
    public class XmlUtils
    {
        #region Methods

        /// <summary>
        /// A missing node and an empty value both give defaultValue, so an empty string comes back
        /// only when it is the default.
        /// </summary>
        public static string GetXmlAttribute(XmlAttribute attrib, string defaultValue)
        {
            return attrib != null && !string.IsNullOrEmpty(attrib.Value) ? attrib.Value : defaultValue;
        }


        public static string GetXmlAttribute(XAttribute a, string defaultValue)
        {
            return a != null && !string.IsNullOrEmpty(a.Value) ? a.Value : defaultValue;
        }


        public static string GetXmlValue(XElement e, string defaultValue)
        {
            return e != null && !string.IsNullOrEmpty(e.Value) ? e.Value : defaultValue;
        }

        #endregion
    }
}
