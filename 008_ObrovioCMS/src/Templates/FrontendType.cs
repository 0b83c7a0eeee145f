/*
 * Where a template's frontend comes from: an external file or database content.
 */
namespace Obrovio.CMS.Templates
{
	public enum FrontendType : byte
	{
		ExternalFile = 1,
		DbContent = 2,
	}
}
