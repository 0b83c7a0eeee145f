/*
 * Holds one country's descriptive data (names, capital, language, continent, info and flag URIs,
 * and ISO codes) as read-only properties that are set only through Deserialize from an XML node.
 */
using System.Xml;

namespace Obrovio.Common.Globalization
{
    public class Country
    {
        public string Name { get; private set; }
        public string EnglishName { get; private set; }
        public string OfficialName { get; private set; }
        public string OriginalName { get; private set; }
        public string Capital { get; private set; }
        public string Language { get; private set; }
        public string Continent { get; private set; }
        public string InfoUri { get; private set; }
        public string FlagUri { get; private set; }
        public string Iso2 { get; private set; }
        public string Iso3 { get; private set; }

        /// <summary>
        /// Private, so instances come only from Deserialize; the arguments are stored unchanged.
        /// </summary>
        private Country(string name, string englishName, string officialName, string originalName,
            string capital, string language, string continent, string infoUri, string flagUri, string iso2, string iso3)
        {
            Name = name;
            EnglishName = englishName;
            OfficialName = officialName;
            OriginalName = originalName;
            Capital = capital;
            Language = language;
            Continent = continent;
            InfoUri = infoUri;
            FlagUri = flagUri;
            Iso2 = iso2;
            Iso3 = iso3;
        }

        /// <summary>
        /// Reads eleven child elements by their exact, case-sensitive names, such as infoURI and
        /// flagURI. A missing child makes the indexer return null, and InnerText then throws
        /// NullReferenceException. Values are passed in the constructor's parameter order, so
        /// reordering either side swaps fields.
        /// </summary>
        internal static Country Deserialize(XmlNode node)
        {
            Country c = new Country(
                node["name"].InnerText,
                node["englishName"].InnerText,
                node["officialName"].InnerText,
                node["originalName"].InnerText,
                node["capital"].InnerText,
                node["language"].InnerText,
                node["continent"].InnerText,
                node["infoURI"].InnerText,
                node["flagURI"].InnerText,
                node["iso2"].InnerText,
                node["iso3"].InnerText);

            return c;
        }
    }
}
