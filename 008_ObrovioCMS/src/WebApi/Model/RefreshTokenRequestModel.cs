/*
 * Carries the grant type, refresh token and remember-me flag of a refresh request.
 */
namespace Obrovio.CMS.WebApi.Model
{
	public class RefreshTokenRequestModel
	{
		public string grant_type { get; set; }

		public string refresh_token { get; set; }

		public bool remember_me { get; set; }
	}
}
