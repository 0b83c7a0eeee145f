/*
 * Outcome of saving a site map; zero means no save was attempted.
 */
namespace Obrovio.CMS.DAL
{
	public enum SiteMapSaveStatus : byte
	{
		WasNotSaving = 0,

		Success = 1,

		SiteMapHasBeenDeleted = 2,
		NewerVersionExists = 3,
	}
}
