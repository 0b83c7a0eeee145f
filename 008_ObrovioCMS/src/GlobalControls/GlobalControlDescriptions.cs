/*
 * List of a control's descriptions that turns itself into XML text and back with XmlSerializer.
 * Serialize writes the whole list to a string. On the way back, Deserialize gives a new empty list
 * for null or empty input and when parsing fails, so callers always get a list object to work
 * with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Obrovio.CMS.Templates;
using Obrovio.Common;

namespace Obrovio.CMS.GlobalControls
{
    [Serializable]
    public class GlobalControlDescriptions : List<GlobalControlDescription>
    {
        public string Serialize()
        {
            using (StringWriter sw = new StringWriter())
            {
                // Builds the serializer from the runtime type, so the XML root matches the actual
                // list type.
                XmlSerializer xmls = new XmlSerializer(this.GetType());
                xmls.Serialize(sw, this);
                return sw.ToString();
            }
        }
        internal static GlobalControlDescriptions Deserialize(string obj)
        {
            // Blank input skips the serializer entirely and falls through to the empty list at the
            // end.
            if ((obj != null) && (!string.IsNullOrEmpty(obj)))
            {
                XmlSerializer xmls = new XmlSerializer(typeof(GlobalControlDescriptions));

                try
                {
                    using (StringReader sr = new StringReader(obj))
                    {
                        // Malformed XML makes Deserialize throw; the catch below logs it through
                        // Debugger.Debug and returns an empty list so loading can continue.
                        Object item = xmls.Deserialize(sr);

                        if (item != null)
                            return item as GlobalControlDescriptions;

                        return new GlobalControlDescriptions();
                    }
                }
                catch (Exception e)
                {
                    Debugger.Debug(e);
                    return new GlobalControlDescriptions();
                }
            }
            return new GlobalControlDescriptions();
        }
    }
}
