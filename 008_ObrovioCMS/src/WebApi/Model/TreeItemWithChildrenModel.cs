/*
 * Tree item model that nests child models recursively; both constructors start with an empty
 * Children list, and one also copies the tree item's fields for a language.
 */
using System.Collections.Generic;
using Obrovio.CMS.Http;
using Obrovio.CMS.Pages;

namespace Obrovio.CMS.WebApi.Model
{
    public class TreeItemWithChildrenModel : TreeItemModel
    {
        public TreeItemWithChildrenModel(
            TreeItem treeItem, 
            int language, 
            IHttpContext httpContext) 
            : base(treeItem, language, httpContext)
        {
            Children = new List<TreeItemWithChildrenModel>();
        }

        public TreeItemWithChildrenModel() 
        {
            Children = new List<TreeItemWithChildrenModel>();
        }

        public List<TreeItemWithChildrenModel> Children { get; set; }
    }
}
