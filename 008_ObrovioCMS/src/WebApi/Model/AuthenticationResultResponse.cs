/*
 * Wraps an authentication outcome: either a result with optional error text, or a token, in which
 * case the result is set to ok.
 */
using Obrovio.Common.Enums;
using Obrovio.Common.WebApi.Model;

namespace Obrovio.CMS.WebApi.Model
{
	public class AuthenticationResultResponse
	{
		public AuthenticationResult Result { get; set; }

		public string ErrorMessage { get; set; }

		public TokenModel TokenModel { get; set; }

		public AuthenticationResultResponse(AuthenticationResult result, string errors = null)
		{
			Result = result;
			ErrorMessage = errors;
		}

		public AuthenticationResultResponse(TokenModel model)
		{
			Result = AuthenticationResult.ok;
			TokenModel = model;
		}
	}
}
