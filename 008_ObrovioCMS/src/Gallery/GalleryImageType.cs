/*
 * Gallery image kind with three members numbered 0 to 2.
 */
namespace Obrovio.CMS.Gallery
{
	public enum GalleryImageType
	{
		A = 0,
		B = 1,
		C = 2,
	}
}
