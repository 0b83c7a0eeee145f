/*
 * Same shape as the flat site map model, but its items carry nested children; Items stays null
 * until assigned.
 */
using System.Collections.Generic;

namespace Obrovio.CMS.WebApi.Model
{
    public class SiteMapWithChildrenModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public byte SiteMapType { get; set; }
        public List<SiteMapItemWithChildrenModel> Items { get; set; }
    }
}
