/*
 * Dictionary of attribute strings whose indexer reads a missing key as the empty string instead of
 * throwing.
 */
using System.Collections.Generic;

namespace Obrovio.CMS.Xml
{
    public class AttributesCollection : Dictionary<string, string>
    {
        public new string this[string key]
        {
            get
            {
                string result;
                if (TryGetValue(key, out result))
                    return result;

                return string.Empty;
            }
        }
    }
}
