/*
 * Describes a built-in template by name and finds its XML definition among the executing
 * assembly's embedded resources. The constructor builds a localized description for each admin
 * language, keyed by language id, only when the template is user-available. Otherwise no
 * description dictionary is created, so Descriptions and GetDescription need a user-available
 * template. GetDescription returns the entry for the requested language, or the first entry when
 * there is none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

using Obrovio.Common;
using Obrovio.CMS.Properties;

namespace Obrovio.CMS.Templates
{
    public class PredefinedTemplate
    {
        /// <summary>
        /// The resource name is prefix + Name + suffix, so a template named Blank maps to
        /// Obrovio.CMS.WebCommon.Data.PredefinedTemplates.Blank.xml.
        /// </summary>
        const string prefix = "Obrovio.CMS.WebCommon.Data.PredefinedTemplates.";
        const string suffix = ".xml";

        private string name;
        private bool userAvailable;
        private Dictionary<int, LangDescription> descriptions;

        public PredefinedTemplate(string name, bool userAvailable)
        {
            this.name = name;
            this.userAvailable = userAvailable;
            if (this.userAvailable)
            {
                descriptions = new Dictionary<int, LangDescription>();
                // If a language id appeared twice in this list, Add would throw.
                foreach (Language lang in Singleton<AdminLanguages>.Instance.Languages)
                {
                    // The description comes from a resource named after the template, in the
                    // language's culture, falling back to the template name when the resource is
                    // missing or empty.
                    string desc = Properties.Resources.ResourceManager.GetString("TPL_Predefined_" + name, lang.CultureInfo);
                    if (string.IsNullOrEmpty(desc))
                        desc = name;
                    descriptions.Add(lang.LanguageId, new LangDescription(lang.LanguageId, desc, string.Empty));
                }
            }
        }

        public bool UserAvailable
        {
            get { return userAvailable; }
        }

        public string Name
        {
            get { return name; }
        }

        public List<LangDescription> Descriptions
        {
            get { return descriptions.Values.ToList<LangDescription>(); }
        }

        public LangDescription GetDescription(int adminLanguageId)
        {
            // When no key matches, FirstOrDefault gives a default pair whose Value is null, and
            // that is what the check below detects.
            var content = descriptions.FirstOrDefault(d => d.Key == adminLanguageId);
            if (content.Value != null)
                return content.Value;
            else
                return descriptions.FirstOrDefault().Value;
        }

        internal Stream GetResourceStream()
        {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();

            // Checking the manifest names first makes an unknown template return null.
            if (currentAssembly.GetManifestResourceNames().Contains(prefix + Name + suffix))
            {
                return currentAssembly.GetManifestResourceStream(prefix + Name + suffix);
            }

            return null;
        }
    }
}
