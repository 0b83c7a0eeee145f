/*
 * Carries a site map's id, name, description and type byte with a flat item list that stays null
 * until assigned.
 */
using System.Collections.Generic;

namespace Obrovio.CMS.WebApi.Model
{
    public class SiteMapModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public byte SiteMapType { get; set; }
        public List<SiteMapItemModel> Items { get; set; }
    }
}
