/*
 * Web API error categories: general is zero and validation is one.
 */
namespace Obrovio.CMS.WebApi
{
	public enum WebApiErrorCodes
	{
		general = 0,
		validation = 1,
	}
}
