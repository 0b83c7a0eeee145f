/*
 * Holds a fixed list of the two admin-interface languages, English and Polish, built once in the
 * constructor and shared through the singleton instance; nothing here reads the database.
 */
using Obrovio.Common;


namespace Obrovio.CMS
{
    public class AdminLanguages: Singleton<AdminLanguages>
    {
        private const int LangCount = 2;
        private Language[] languages;

        // hard-coded admin languages
        public AdminLanguages() 
        {
            languages = new Language[LangCount];

            languages[0] = new Language
                (
                    1,
                    "EN",
                    "English",
                    1033,
                    "en-US"
                );

            languages[1] = new Language
                (
                    2,
                    "PL",
                    "Polski",
                    1045,
                    "pl-PL"
                );
        }


        /// <summary>
        /// Returns the stored array, not a copy, so a caller that replaces an element changes it
        /// for every later reader.
        /// </summary>
        public Language[] Languages
        {
          get
          {
            return languages;
          }
        }
    }
}
