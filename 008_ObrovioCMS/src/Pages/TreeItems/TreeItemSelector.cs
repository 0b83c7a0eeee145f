/*
 * Result of resolving a request to a tree item in one language, with any attachment file, gallery
 * image and remaining path. PathItem is the item itself. DisplayPathItem is the item to show: for
 * a folder, PagesManager resolves it from the folder's DefaultItemId, or from the folder's own id
 * when that is null.
 */
using System;
using Obrovio.CMS.Gallery;
using Obrovio.Common;

namespace Obrovio.CMS.Pages.TreeItems
{
	public class TreeItemSelector
	{
		public int LanguageId { get; private set; }
		public String AttachmentFile { get; private set; }
		internal ImageSelector GalleryImage { get; private set; }
		public SelectedTreeItem PathItem { get; private set; }
		public SelectedTreeItem DisplayPathItem { get; private set; }
		public String PathAfterCms { get; private set; }

		public bool HasAttachmentFile
		{
			get
			{
				// Previews never count as attachments.
				return IsPreview ? false : !string.IsNullOrEmpty(this.AttachmentFile);
			}
		}
		public bool IsPreview
		{
			get
			{
				// An attachment name that parses as a Guid marks a preview request.
				Guid _guid;
				if (!string.IsNullOrEmpty(AttachmentFile) && Guid.TryParse(AttachmentFile, out _guid))
					return true;
				else return false;
			}
		}

		public bool HasGalleryImage
		{
			get { return this.GalleryImage.HasValue; }
		}

		internal TreeItemSelector(int languageId, TreeItem pathItem, string attachmentFile, ImageSelector galleryImage, string pathAfterCms = null)
		{
			this.LanguageId = languageId;
			this.AttachmentFile = attachmentFile;
			this.GalleryImage = galleryImage;
			
			this.PathItem = new SelectedTreeItem(pathItem, this);
			this.DisplayPathItem = new SelectedTreeItem(pathItem, this);

			if (pathItem?.IsFolder == true)
				this.DisplayPathItem = new SelectedTreeItem(Singleton<PagesManager>.Instance.GetPathItem(pathItem.DefaultItemId ?? pathItem.TreeItemId), this);

			this.PathAfterCms = pathAfterCms;

		}

		/// <summary>
		/// Shorter form with no attachment, a default gallery image and a null PathAfterCms; a
		/// folder is not replaced by its default item here.
		/// </summary>
		internal TreeItemSelector(int languageId, TreeItem pathItem)
		{
			this.LanguageId = languageId;
			this.AttachmentFile = string.Empty;
			this.GalleryImage = default(ImageSelector);
			this.PathItem = new SelectedTreeItem(pathItem, this);
			this.DisplayPathItem = new SelectedTreeItem(pathItem, this);
		}
	}
}
