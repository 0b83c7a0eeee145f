/*
 * Control model that nests child controls in a string-keyed dictionary, forming a tree; the
 * constructor starts it empty.
 */
using System.Collections.Generic;

namespace Obrovio.CMS.WebApi.Model
{
    public class TreeItemControlWithChildrenModel : TreeItemControlModel
    {
        public TreeItemControlWithChildrenModel() : base()
        {
            Children = new Dictionary<string, TreeItemControlWithChildrenModel>();
        }
        public Dictionary<string, TreeItemControlWithChildrenModel> Children { get; set; }
    }
}
