/*
 * Returns a site map through the web API, either as a nested tree or as a flat list ordered by
 * Order. GetSiteMap loads the site map and returns null if it is missing, unavailable, or blocked
 * by its ACL. It then loads the items for one language, with items hidden where the current user
 * lacks permission. The recursive helpers walk the item hierarchy depth first. Both output shapes
 * map each item through the same set of fields.
 */
using System.Collections.Generic;
using System.Linq;
using Obrovio.CMS.Http;
using Obrovio.CMS.SiteMaps;
using Obrovio.CMS.WebApi.Model;
using Obrovio.Common;
using Obrovio.Common.Security;

namespace Obrovio.CMS.WebApi
{
    public class SiteMapsService
    {
        public object GetSiteMap(int id, int languageId, bool? flat, IHttpContext httpContext)
        {
            var siteMap = Singleton<SiteMapsManager>.Instance.GetSiteMap(id);

            if (siteMap == null)
            {
                return null;
            }

            // Any availability value not listed here is treated like Unavailable and returns null.
            switch (siteMap.ApiAvailability)
            {
                case Enums.SiteMapAvailability.Unavailable:
                    return null;
                case Enums.SiteMapAvailability.AlwaysAvailable:
                    break;
                // With UseAcl, the current access entry of the site map decides; a denied entry
                // returns null, just as a missing map does.
                case Enums.SiteMapAvailability.UseAcl:
                    if (siteMap.GetACLEntry().CanAccess == false)
                    {
                        return null;
                    }
                    else
                    {
                        break;
                    }
                default:
                    return null;
            }

            var sitemaps = new HierarchicalSiteMapProvider(id, languageId, httpContext);
            // Configured before the items are fetched: items the current user may not see are
            // hidden, and that user is the one from the membership provider.
            sitemaps.HideTreeItemsWhenNoPermissions = true;
            sitemaps.MembershipUser = ApplicationContext.Current.MembershipProvider.GetUser();
            var siteMapItems = sitemaps.GetSiteMapItemsSingleLanguage();
            object result = null;

            // A null or false flat gives the nested tree; only an explicit true gives the flat
            // list.
            if (flat != true)
            {
                result = GetTree(siteMap, siteMapItems, languageId, httpContext);
            }
            else
            {
                var flatItems = Flatten(siteMapItems);
                // Sorts all levels together by Order, and OrderBy keeps ties in depth-first order.
                // For example, a root with order 2 and its child with order 1 come out child
                // first.
                result = new SiteMapModel() { Id = siteMap.SiteMapId, Name = siteMap.Name, Description = siteMap.Description, SiteMapType = (byte)siteMap.SiteMapType,
                    Items = flatItems.OrderBy(i => i.Order).Select(i => new SiteMapItemModel() { Id = i.ItemId, ParentItemId = i.ParentItemId, Path = i.Path, Link = i.GetLink()?.GetHref(languageId, httpContext), Order = i.Order, Name = i.Name, Text = i.Text, Baner = i.Baner, Headline = i.Headline, IsVisible = i.IsVisible, Keywords = i.Keywords}).ToList() };
            }

            return result;
        }

        private List<Obrovio.CMS.SiteMaps.SingleLanguageItemRow> Flatten(SiteMaps.HierarchicalList<SiteMaps.SingleLanguageItemRow> items)
        {
            var result = new List<Obrovio.CMS.SiteMaps.SingleLanguageItemRow>();
            Flatten(items, result);
            return result;
        }

        /// <summary>
        /// Adds each item before its sub-hierarchy, so a parent always comes before its
        /// descendants.
        /// </summary>
        private void Flatten(SiteMaps.HierarchicalList<SiteMaps.SingleLanguageItemRow> items, List<Obrovio.CMS.SiteMaps.SingleLanguageItemRow> result)
        {
            foreach(var item in items)
            {
                result.Add(item.Value);
                Flatten(item.SubHierarchy, result);
            }
        }


        /// <summary>
        /// Builds the top-level models from the root items, then recurses through FillChildren for
        /// each one.
        /// </summary>
        private SiteMapWithChildrenModel GetTree(SiteMaps.SiteMap siteMap, SiteMaps.HierarchicalList<SiteMaps.SingleLanguageItemRow> items, int languageId, IHttpContext httpContext)
        {
            var model = new SiteMapWithChildrenModel()
            {
                Id = siteMap.SiteMapId,
                Name = siteMap.Name,
                Description = siteMap.Description,
                SiteMapType = (byte)siteMap.SiteMapType,
                Items = new List<SiteMapItemWithChildrenModel>()
            };

            foreach (var item in items)
            {
                var itemModel = GetSiteMapItemModel(languageId, item, httpContext);
                model.Items.Add(itemModel);
                FillChildren(itemModel, item.SubHierarchy, languageId, httpContext);
            }

            return model;
        }

        /// <summary>
        /// Recurses depth first, adding each child model to Children before filling its own
        /// children; this relies on Children already existing on the new model.
        /// </summary>
        private void FillChildren(SiteMapItemWithChildrenModel siteMapItemModel, SiteMaps.HierarchicalList<SiteMaps.SingleLanguageItemRow> siteMapItems, int languageId, IHttpContext httpContext)
        {
            foreach (var siteMapItem in siteMapItems)
            {
                var itemModel = GetSiteMapItemModel(languageId, siteMapItem, httpContext);
                siteMapItemModel.Children.Add(itemModel);
                FillChildren(itemModel, siteMapItem.SubHierarchy, languageId, httpContext);
            }
        }

        /// <summary>
        /// Link stays null when the item has no link, because the null-conditional call skips
        /// GetHref.
        /// </summary>
        private static SiteMapItemWithChildrenModel GetSiteMapItemModel(int languageId, HierarchicalList<SiteMaps.SingleLanguageItemRow>.DataItem dataItem, IHttpContext httpContext)
        {
            return new SiteMapItemWithChildrenModel()
            {
                Id = dataItem.Value.ItemId,
                ParentItemId = dataItem.Value.ParentItemId,
                Path = dataItem.Value.Path,
                Link = dataItem.Value.GetLink()?.GetHref(languageId, httpContext),
                Order = dataItem.Value.Order,
                Name = dataItem.Value.Name,
                Text = dataItem.Value.Text,
                Baner = dataItem.Value.Baner,
                Headline = dataItem.Value.Headline,
                IsVisible = dataItem.Value.IsVisible,
                Keywords = dataItem.Value.Keywords
            };
        }
    }
}
