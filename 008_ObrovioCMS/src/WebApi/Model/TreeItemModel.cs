/*
 * Copies a tree item's fields for one language into a model: id, parent id, folder flag, full
 * path, title, visibility, name and component name. The parameterless constructor leaves every
 * field at its default, to be filled through the setters.
 */
using Obrovio.CMS.Http;
using Obrovio.CMS.Pages;

namespace Obrovio.CMS.WebApi.Model
{
    public class TreeItemModel
    {
        public TreeItemModel() { }

        public TreeItemModel(
            TreeItem treeItem,
            int language,
            IHttpContext httpContext)
        {
            Id = treeItem.TreeItemId;
            // An item with no parent gets a null ParentId.
            ParentId = treeItem.Parent?.TreeItemId;
            IsFolder = treeItem.IsFolder;
            Path = treeItem.GetFullPath(language, httpContext);
            // Title is null when the item has no meta for that language.
            Title = treeItem.GetMeta(language)?.Title;
            IsVisible = treeItem.IsVisible;
            Name = treeItem.Name;
            ComponentName = treeItem.ComponentName;
        }

        public int Id { get; set; }
        public int? ParentId { get; set; }
        public bool IsFolder { get; set; }
        public string Path { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; }
        public string Name { get; set; }
        public string ComponentName { get; set; }
    }
}
