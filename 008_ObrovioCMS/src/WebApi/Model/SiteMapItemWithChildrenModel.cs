/*
 * Site map item model that nests its child items recursively; the constructor starts the list
 * empty, not null.
 */
using System.Collections.Generic;

namespace Obrovio.CMS.WebApi.Model
{
    public class SiteMapItemWithChildrenModel : SiteMapItemModel
    {
        public SiteMapItemWithChildrenModel() : base()
        {
            Children = new List<SiteMapItemWithChildrenModel>();
        }
        public List<SiteMapItemWithChildrenModel> Children { get; set; }
    }
}
