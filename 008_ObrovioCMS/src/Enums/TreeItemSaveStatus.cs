/*
 * Outcome of saving a tree item; zero means no save was attempted.
 */
namespace Obrovio.CMS.Enums
{
	public enum TreeItemSaveStatus : byte
	{
		WasNotSaving = 0,
		Success = 1,
		TreeItemHasBeenDeleted = 2,
		NewerVersionExists = 3,
	}
}
