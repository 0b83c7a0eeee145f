/*
 * Which page metadata a value binds to; zero means no binding.
 */
namespace Obrovio.CMS.Templates
{
	public enum MetaBinding : byte
	{
		NoBinding = 0,
		Title = 1,
		Description = 2,
		Keywords = 3,
		Meta = 4,
	}
}
