/*
 * Tells whether an attachment list entry is a group or an attachment.
 */
namespace Obrovio.CMS.Attachments
{
	public enum AttachmentListItemType : int
	{
		Group = 0,
		Attachment = 1,
	}
}
