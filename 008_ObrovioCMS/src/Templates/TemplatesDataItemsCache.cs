/*
 * Caches built template data items by key, for the configured tree item cache time.
 */
using Obrovio.CMS.Settings;
using Obrovio.Common;

namespace Obrovio.CMS.Templates
{
    class TemplatesDataItemsCache : Cache<string, TemplateDataItem>
    {
        public TemplatesDataItemsCache() : base()
        {
            MaxAgeInCache = Configuration.AppSettings.CacheTreeItemsTime;
        }
    }
}
