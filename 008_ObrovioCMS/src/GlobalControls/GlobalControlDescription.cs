/*
 * Localized name and description of a global control for one admin language, built on
 * LangDescription; the parameterless constructor gives language 0 with empty text and backs the
 * shared Empty instance returned by GlobalControl.GetDescription.
 */
using System;
using System.Xml.Serialization;
using Obrovio.CMS.Templates;
using Obrovio.Common;

namespace Obrovio.CMS.GlobalControls
{
    [Serializable]
    public class GlobalControlDescription : LangDescription
    {
        public static GlobalControlDescription Empty;

        internal GlobalControlDescription(int languageId, string name, string description)
            : base(languageId, name, description)
        {
        }
        internal GlobalControlDescription()
            : base(0, string.Empty, string.Empty)
        {
        }

        static GlobalControlDescription()
        {
            GlobalControlDescription.Empty = new GlobalControlDescription();
        }
    }
}
