/*
 * Pairs the refresh token and access token created together for one login.
 */
namespace Obrovio.Common.Security.OAuth
{
    public class CreateOAuthTokenResponse
    {
        public OAuthToken RefreshToken { get; set; }
        public OAuthToken AccessToken { get; set; }
    }
}
