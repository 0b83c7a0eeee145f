/*
 * Reports the outcome of saving a tree item: the save status, the item and history ids, the user
 * name and a Status. It can be built from a full save outcome, from a bare Status, or from an
 * earlier result with its Status replaced. The implicit conversion turns it back into a Status
 * that carries the item id on success.
 */
using System.Runtime.CompilerServices;
using Obrovio.Common;
using Obrovio.CMS;
using Obrovio.CMS.Pages;
using Obrovio.CMS.Pages.TreeItems;
using Obrovio.CMS.Enums;

namespace Obrovio.CMS.DAL
{
    public struct TreeItemSaveResult
    {
        public string UserName { get; private set; }
        public TreeItemSaveStatus Result { get; private set; }
        public int TreeItemId { get; private set; }
        public int TreeItemHistoryId { get; private set; }
        public int PublishedTreeItemHistoryId { get; private set; }

        public Status Status { get; set; }
        /// <summary>
        /// Status is successful only when result is TreeItemSaveStatus.Success. The this() call
        /// zero-initializes the struct so its auto-properties can be assigned.
        /// </summary>
        internal TreeItemSaveResult(string userName, TreeItemSaveStatus result, int treeItemId, int treeItemHistoryId, int publishedTreeItemHistoryId) :
            this()
        {
            this.UserName = userName;
            this.Result = result;
            this.TreeItemId = treeItemId;
            this.TreeItemHistoryId = treeItemHistoryId;
            this.PublishedTreeItemHistoryId = publishedTreeItemHistoryId;
            this.Status = new Status(result == TreeItemSaveStatus.Success);
        }
        /// <summary>
        /// The ids stay 0 and UserName stays null; Result is WasNotSaving.
        /// </summary>
        internal TreeItemSaveResult(Status status) :
            this()
        {
            this.Status = status;
            this.Result = TreeItemSaveStatus.WasNotSaving;
        }
        internal TreeItemSaveResult(TreeItemSaveResult originalResult, Status status) :
            this()
        {
            this.UserName = originalResult.UserName;
            this.Result = originalResult.Result;
            this.TreeItemId = originalResult.TreeItemId;
            this.TreeItemHistoryId = originalResult.TreeItemHistoryId;
            this.PublishedTreeItemHistoryId = originalResult.PublishedTreeItemHistoryId;
            this.Status = status;
        }

        /// <summary>
        /// Only a successful Status keeps the TreeItemId; a failed one is rebuilt as new
        /// Status(false).
        /// </summary>
        public static implicit operator Status(TreeItemSaveResult result)
        {
            if ((bool)result.Status)
            {
                return new Status((bool)result.Status, result.TreeItemId);
            }
            else
            {
                return new Status(false);
            }
        }
    }
}
