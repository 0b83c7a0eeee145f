/*
 * Three option enums for a gallery plugin, each numbered from zero.
 */
namespace Obrovio.CMS.Gallery
{
	public enum Scrolling
	{
		auto = 0,
		yes = 1,
		no = 2,
	}

	public enum TitlePosition
	{
		outside = 0,
		inside = 1,
		over = 2,
	}

	public enum ImageTransition
	{
		elastic = 0,
		fade = 1,
		none = 2,
	}
}
