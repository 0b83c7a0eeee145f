/*
 * Four attachment sort orders, by title or date added, numbered from 1.
 */
namespace Obrovio.CMS.Attachments
{
	public enum AttachmentsSortOrder : byte
	{
		ByTitleAscending = 1,
		ByTitleDescending = 2,
		ByDateAddedAscending = 3,
		ByDateAddedDescending = 4,
	}
}
