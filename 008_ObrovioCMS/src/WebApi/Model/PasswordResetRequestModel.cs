/*
 * Adds an email and a captcha response, bound to the hyphenated JSON name, to the inherited
 * request fields.
 */
using Newtonsoft.Json;

namespace Obrovio.CMS.WebApi.Model
{
	public class PasswordResetRequestModel : UserAccountsListModel
	{
		public string Email { get; set; }

		[JsonProperty(PropertyName = "g-recaptcha-response")]
		public string g_recaptcha_response { get; set; }
	}
}
