/*
 * Kinds of OAuth token, stored as a byte: access token 1, refresh token 2.
 */
namespace Obrovio.Common.Enums
{
    public enum OAuthTokenType : byte
    {
        AccessToken =1,
        RefreshToken = 2
    }
}
