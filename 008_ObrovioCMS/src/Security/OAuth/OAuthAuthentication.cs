/*
 * Turns an encrypted base64 OAuth credential into a principal for the request, or returns null
 * when it fails. OAuthAuthenticateUser decodes the token and finds its user, either locally or
 * through an external authority. It then accepts the token if WebApiTokensManager's shared
 * temporary set holds it, or else if IsAuthorizedDevice passes and IsTokenDeleted reports false.
 * AuthenticateUser builds the principal and gives ClaimsAdding subscribers the claim list before
 * the claims are applied. Deletion results are cached per token hash in the request context's
 * cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Security.Claims;

using Obrovio.Common;
using Obrovio.Common.Enums;
using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Security.OAuth;
using Obrovio.Common.Security.UsersAccountsAuthorities;

using Obrovio.CMS.Http;
using static Obrovio.CMS.Settings.Configuration;
using Obrovio.Common.DAL;

namespace Obrovio.CMS.Security.OAuth
{
    public class OAuthAuthentication : Singleton<OAuthAuthentication>, IAuditable
    {        
        /// <summary>
        /// Request header whose value is passed to IsAuthorizedDevice as the device id.
        /// </summary>
        public const string C_DeviceIdHeaderName = "X-Device-Id";

        private const string C_Scope = "scope";

        private const string C_AccessTokenCacheKeyPrefix = "OAuthAccessToken.";

        public static event EventHandler<ClaimsAddingEventArgs> ClaimsAdding;

        public GenericPrincipal OAuthAuthenticateUser(object source, string credentials, IHttpContext context)
        {            
            try
            {
                // A decoding failure throws and ends in the catch block, so bad credentials are
                // logged and return null.
                OAuthToken accessToken = OAuthToken.GetFromEncryptedBase64(credentials);

                // Stays false on paths where no deletion check runs, which leaves the decision to
                // the device check alone.
                bool tokenIsDeleted = false;
                // Only unexpired access tokens that carry a user id are considered. Other token
                // types fall through to null.
                if (accessToken.TokenType == OAuthTokenType.AccessToken && !accessToken.IsExpired)
                {
                    if (accessToken.UserId.HasValue)
                    {
                        MembershipUser user = null;

                        // A token with a ClientId that maps to an external authority gets its user
                        // by name and created or synced locally; a ClientId with no authority is
                        // handled like a local token, and both are checked for deletion.
                        if( !string.IsNullOrWhiteSpace(accessToken.ClientId) )
                        {
                            int? authorityId = ApplicationContext.Current.MembershipProvider.GetUserAccountsAuthorityId(accessToken.ClientId);
                            if( !authorityId.HasValue )
                            {
                                user = ApplicationContext.Current.MembershipProvider.GetUser(accessToken.UserId.Value);                         

                                // Tokens from an external authority never get the deletion
                                // check.
                                tokenIsDeleted = IsTokenDeleted(accessToken.UserId.Value, accessToken.GetBase64Hash(), context.Cache);
                            }
                            else
                            {
                                #region Add login data from external authority

                                Singleton<UsersAccountsAuthentication>.Instance.AddLoginData(accessToken.ClientId, accessToken);

                                // External users are matched by name, not by the token's user id.
                                // A missing user is created with a generated password tied to the
                                // authority, and an existing one is refreshed from it.
                                user = ApplicationContext.Current.MembershipProvider.GetUser( accessToken.UserName, true );
                                if( user == null )
                                    user = Singleton<UserAccountsCopier>.Instance.CreateUser( accessToken.UserName, MembershipProvider.GeneratePassword( 32, 0 ), authorityId.Value );
                                else
                                    Singleton<UserAccountsCopier>.Instance.CopyUserDataFromExternalAuthority( user );

                                #endregion
                            }
                        }
                        else
                        {
                            user = ApplicationContext.Current.MembershipProvider.GetUser(accessToken.UserId.Value);                      
                            tokenIsDeleted = IsTokenDeleted(accessToken.UserId.Value, accessToken.GetBase64Hash(), context.Cache);
                        }

                        if (user != null)
                        {
                            var deviceIdHeader = context.GetRequestHeader(C_DeviceIdHeaderName);

                            var webApiTokenManager = new WebApiTokensManager(context.Session);
                            // A token found in the shared temporary set, such as one stored
                            // through AddTemporaryToken, is accepted without the device and
                            // deletion checks.
                            var temporaryToken = webApiTokenManager.GetTemporaryToken(accessToken);

                            if (temporaryToken != null)
                                return AuthenticateUser(source, user, accessToken.AccountType, accessToken);                            

                            if ((IsAuthorizedDevice(accessToken.UserId.Value, accessToken.GetBase64Hash(), deviceIdHeader) && !tokenIsDeleted))
                            {
                                return AuthenticateUser(source, user, accessToken.AccountType, accessToken);
                            }                                                        
                        }
                    }
                }
                
                return null;
            }
            catch (Exception ex)
            {
                ApplicationContext.Current.AuditManager.LogException(ex, this);            
                return null;
            }
        }

        /// <summary>
        /// The scope claim holds whatever is passed as scope, which OAuthAuthenticateUser fills
        /// from the token's AccountType. Roles come from user.RoleNames.
        /// </summary>
        public static GenericPrincipal AuthenticateUser(object source, MembershipUser user, string scope, OAuthToken accessToken)
        {
            GenericIdentity identity = new GenericIdentity(user.UserName);

            var claims = new List<Claim>();

            claims.Add( new Claim( C_Scope, scope ) );

            // Handlers receive this same list instance, so any claims they add end up on the
            // identity.
            if( ClaimsAdding != null )
            {
                ClaimsAdding( source, new ClaimsAddingEventArgs() { AddedClaims = claims, User = user, AccessToken = accessToken } );
            }

            foreach( var claim in claims )
            {
                identity.AddClaim( claim );
            }

            return new GenericPrincipal( identity, user.RoleNames );
        }

        /// <summary>
        /// Returns false without a lookup when database checking is off. Otherwise the database
        /// answer is cached under the prefix plus the token hash for
        /// OAuthTokenCachesDurationInSeconds. With a setting of 60, a token removed from the
        /// database keeps passing for up to 60 seconds after a cached false.
        /// </summary>
        private static bool IsTokenDeleted(int userId, string accessTokenHash, ICache cache)
        {
            if (!ApplicationContext.Current.MembershipProvider.CheckOAuthTokensInDatabase)
            {
                return false;
            }

            var cacheKey = C_AccessTokenCacheKeyPrefix + accessTokenHash;

            var isDeleted = cache.Get(cacheKey) as bool?;

            if (isDeleted.HasValue)
            {
                return isDeleted.Value;
            }

            isDeleted = !UniformDatabaseAccess<MembershipDALBase>.Instance.IsAccessTokenValid(userId, null, null, accessTokenHash);

            cache.Set(cacheKey, isDeleted, DateTime.Now.AddSeconds((int)SecuritySettings.OAuthTokenCachesDurationInSeconds));

            return isDeleted.Value;
        }

        /// <summary>
        /// With device authorization off, every device passes. With it on, a blank device header
        /// fails, and otherwise the database must confirm the token hash for that user and device.
        /// </summary>
        private static bool IsAuthorizedDevice(int userId, string accessTokenHash, string deviceIdHeader)
        {
            if (!(bool)SecuritySettings.RequiresAdditionalDeviceAuthorization)
                return true;

            if (String.IsNullOrWhiteSpace(deviceIdHeader))
                return false;

            return UniformDatabaseAccess<MembershipDALBase>.Instance.IsAccessTokenValid( userId, null, deviceIdHeader, accessTokenHash);
        }

        /// <summary>
        /// GetType().Name gives the runtime class name, which names this class as an audit source.
        /// </summary>
        public string AuditSourceName
        {
            get
            {
                return this.GetType().Name;
            }
        }

        public string ItemID_Name
        {
            get
            {
                return "User ID";
            }
        }

        public string ItemName_Description
        {
            get
            {
                return "";
            }
        }

    }
}
