/*
 * Holds a client id and redirect URL for an authorization-code request.
 */
namespace Obrovio.CMS.WebApi.Model
{
	public class AuthCodeRequestModel
	{
		public string client_id { get; set; }

		public string redirect_url { get; set; }
	}
}
