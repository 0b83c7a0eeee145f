/*
 * Sex of a person, with zero meaning none given.
 */
namespace Obrovio.CMS.Enums
{
	public enum Sex
	{
		None = 0,
		Male = 1,
		Female = 2,
	}
}
