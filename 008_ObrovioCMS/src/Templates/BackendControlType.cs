/*
 * How a template's backend control is provided: auto, database control or external file.
 */
namespace Obrovio.CMS.Templates
{
	public enum BackendControlType : byte
	{
		Auto = 1,
		DbControl = 2,
		ExternalFile = 3,
	}
}
