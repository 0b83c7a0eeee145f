/*
 * Keeps one OAuth token per session, stored as JSON, and a process-wide set of temporary tokens
 * shared by every instance. Setting SessionToken also adds the token to that set, and
 * GetTemporaryToken checks the set so that OAuthAuthentication can skip its further checks. Each
 * public member first removes expired tokens from the set.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

using Obrovio.CMS.Http;
using static Obrovio.CMS.Settings.Configuration;
using Obrovio.Common;
using Obrovio.Common.Security.OAuth;
using System.Security.Cryptography;
       
namespace Obrovio.CMS.Security.OAuth
{
    public class WebApiTokensManager
    {
        private const string C_SessionTokenKey = "WebApiToken";
        private ISession session;

        /// <summary>
        /// This set is static and thread-safe, so a token registered in one session is recognized
        /// in any request. The byte value only marks membership, and lookups depend on how
        /// OAuthToken compares for equality.
        /// </summary>
        private static ConcurrentDictionary<OAuthToken, byte> temporaryAccessTokens = new ConcurrentDictionary<OAuthToken, byte>();

        public OAuthToken SessionToken
        {
            get
            {
                ClearExpiredTokens();

                if (session != null)
                {
                    var stringValue = session.GetString(C_SessionTokenKey);       
                    if (!string.IsNullOrWhiteSpace(stringValue))
                    {
                        var token = JSONHelper.Deserialize<OAuthToken>(stringValue);
                        if( token == null || token.IsExpired )
                        {
                            return null;
                        }
                        else
                        {
                            // A null ClientId becomes empty. OAuthAuthenticateUser still treats an
                            // empty ClientId as a local token.
                            token.ClientId = token.ClientId ?? "";
                            return token;
                        }
                    }
                    else
                        return null;
                }
                else
                    return null;                
            }
            set
            {
                ClearExpiredTokens();

                if (session != null)
                {
                    string stringValue = null;
                    if (value != null)
                    {
                        stringValue = JSONHelper.Serialize(value);
                    }
                    // Assigning null writes null to the session key and adds nothing to the
                    // temporary set.
                    session.SetString(C_SessionTokenKey, stringValue);

                    if (value != null)
                        temporaryAccessTokens.TryAdd(value, (byte)1);
                }
            }
        }

        public WebApiTokensManager(ISession session)
        {
            this.session = session;            
        }

        public OAuthToken GetTemporaryToken(OAuthToken accessToken)
        {
            ClearExpiredTokens();

            byte isTemporary;
            temporaryAccessTokens.TryGetValue(accessToken, out isTemporary);

            // A missing key leaves isTemporary at 0, so an unknown token returns null.
            if (isTemporary <= 0 || accessToken.IsExpired)
                return null;

            return accessToken;
        }

        public CreateOAuthTokenResponse AddTemporaryToken(int userId, string accountType, string deviceId, string userName)
        {
            ClearExpiredTokens();

            // The token expires RefreshTokenDurationInSeconds from now. Its AccessToken becomes
            // the session token, which also registers it as temporary.
            var ret = OAuthToken.CreateRefreshToken(userId, userName, null, accountType, 
                deviceId, DateTime.Now.AddSeconds((int)SecuritySettings.RefreshTokenDurationInSeconds));

            SessionToken = ret.AccessToken;

            return ret;
        }

        public void ClearExpiredTokens()
        {
            // Loops over a snapshot of the keys, so entries can be removed during the loop.
            foreach (var accessToken in temporaryAccessTokens.Keys.ToArray())
            {
                if (accessToken.IsExpired)
                {
                    byte isTemporary;
                    temporaryAccessTokens.TryRemove(accessToken, out isTemporary);
                }
            }
        }
    }
}
