using System;

namespace Obrovio.CMS.Pages.TreeItems
{
	/// <summary>
	/// Type of a redirect target - used by item to use as target for this link or
	/// </summary>
	[Serializable]
	public enum RedirectTarget
	{
		/// <summary>
		/// redirect to a selected item
		/// </summary>
		TreeItem = 0,

		/// <summary>
		/// Redirect to a selected gallery item
		/// </summary>
		GalleryItem = 1,

		/// <summary>
		/// Redirect to a selected attachment
		/// </summary>
		AttachmentItem = 2,

		/// <summary>
		/// Redirect to a selected file
		/// </summary>
		File = 3,

		/// <summary>
		/// Redirect to any external element selected by href
		/// </summary>
		External = 4,
	}
}
