/*
 * Holds deserialized preview template data by key, with a maximum cache age of five seconds.
 */
using System;
using Obrovio.Common;

namespace Obrovio.CMS.Templates
{
    class TemplatesDataCache : Cache<string, TemplatesDataAccess.TemplateData>
    {
        public TemplatesDataCache() : base()
        {
            MaxAgeInCache = TimeSpan.FromSeconds(5);
        }
    }
}
