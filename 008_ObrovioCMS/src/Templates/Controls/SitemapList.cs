/*
 * Template control value for a sitemap list whose display options come from the template control's
 * defaults for this value's language. The options are deserialized from XML on first access and
 * then cached.
 */
using System;
using Obrovio.CMS.Security;
using Obrovio.Common;
using Obrovio.CMS.SiteMaps;

namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class SitemapList : TemplateControlValueBase
    {
        /// <summary>
        /// NonSerialized, so a deserialized copy starts with no cache and reads the options again.
        /// </summary>
        [NonSerialized]
        private SitemapListOptions tplSitemapListOptions;


        internal SitemapList(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }


        public override object Clone()
        {
            return new SitemapList(this.templateControl, this);
        }

        public SitemapListOptions SitemapListOptions
        {
            get
            {
                // Falls back to new SitemapListOptions when there is no template control, no
                // defaults for this language, empty XML, or XML that does not yield a
                // SitemapListOptions. The fallback is cached as well, so the lookup is not
                // retried.
                if (this.tplSitemapListOptions == null)
                {
                    if (this.templateControl != null)
                    {
                        TemplateControlDefaults tcDefaults = null;

                        if (this.templateControl.Defaults.TryGetValue(this.LanguageId, out tcDefaults))
                        {
                            if (!String.IsNullOrEmpty(tcDefaults.XmlStringOptions))
                            {
                                this.tplSitemapListOptions = SerializableBase.Deserialize(tcDefaults.XmlStringOptions, typeof(SitemapListOptions)) as SitemapListOptions;

                                if (this.tplSitemapListOptions != null)
                                    return this.tplSitemapListOptions;
                            }
                        }
                    }

                    this.tplSitemapListOptions = new SitemapListOptions();
                }

                return this.tplSitemapListOptions;

            }
        }

    }
}
