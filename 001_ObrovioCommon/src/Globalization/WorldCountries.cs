/*
 * Loads the country list from an XML resource embedded in this assembly during construction. Every
 * country is kept in a list and indexed by its Iso2 code. Each child node of the root countries
 * element becomes one Country via Country.Deserialize.
 */
using System.IO;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Obrovio.Common.Globalization
{
    public class WorldCountries : Singleton<WorldCountries>
    {

        private const string resName = "Obrovio.Common.Globalization.WorldCountries.xml";

        private List<Country> worldCountries;
        private Dictionary<string, Country> worldCountriesDictionary;

        private ReadOnlyCollection<Country> worldCountriesReadOnly;

        private XmlDocument GetResourceXml()
        {
            return GetResourceXml(resName);
        }

        /// <summary>
        /// Returns null when the assembly has no resource with the given name.
        /// </summary>
        private XmlDocument GetResourceXml(string resourcePath)
        {
            XmlDocument xmlResource = null;
            string xmlContent = string.Empty;

            Assembly assembly = Assembly.GetExecutingAssembly();

            if (assembly.GetManifestResourceNames().Contains(resourcePath))
            {
                using (Stream xmlStream = assembly.GetManifestResourceStream(resourcePath))
                {
                    xmlResource = new XmlDocument();
                    xmlResource.Load(XmlReader.Create(xmlStream));
                }
            }

            return xmlResource;
        }

        private void Load()
        {
            XmlDocument doc = GetResourceXml();
            worldCountries = new List<Country>(200);

            for (int i = 0; i < doc["countries"].ChildNodes.Count; i++)
                worldCountries.Add(Country.Deserialize(doc["countries"].ChildNodes[i]));

            // ToDictionary throws ArgumentException if two countries share an Iso2 code. Its
            // default comparer is case-sensitive, so only upper-case Iso2 values can match the
            // indexer's upper-cased key.
            worldCountriesDictionary = worldCountries.ToDictionary(key => key.Iso2);
        }

        public WorldCountries()
        {
            Load();
        }


        /// <summary>
        /// Returns null for an unknown code instead of throwing; "gb" is looked up as "GB".
        /// </summary>
        public Country this[string countryCode]
        {
            get
            {
                if (worldCountriesDictionary.TryGetValue(countryCode.ToUpper(), out Country result))
                    return result;
                else
                    return null;
            }
        }

        public IList<Country> WorldCountriesList
        {
            get
            {

                // The wrapper is created once and shares the underlying list rather than copying
                // it.
                if (worldCountriesReadOnly == null)
                    worldCountriesReadOnly = worldCountries.AsReadOnly();

                return worldCountriesReadOnly;
            }
        }
    }
}
