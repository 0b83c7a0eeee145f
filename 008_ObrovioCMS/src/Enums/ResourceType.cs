/*
 * Where a resource comes from; zero means none is set.
 */
namespace Obrovio.CMS.Enums
{
	public enum ResourceType : byte
	{
		None = 0,
		Internal = 1,
		Resource = 2,
		LocalFile = 3,
		HttpResource = 4,
		Database = 5,
	}
}
