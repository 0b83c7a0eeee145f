/*
 * Redirect setting: off, to a default target, or to a custom target.
 */
namespace Obrovio.CMS.Enums
{
	public enum RedirectMode : byte
	{
		Disabled = 0,
		RedirectToDefault = 1,
		RedirectToCustom = 2,
	}
}
