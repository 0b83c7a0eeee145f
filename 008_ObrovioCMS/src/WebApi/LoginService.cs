/*
 * Issues OAuth 2.0 tokens for the CMS Web API from password, authorization-code and
 * client-credentials requests, and rotates or revokes refresh tokens. GetLoginResponse picks the
 * grant path and checks the credentials, ValidatedGetResponse may require a device authorization
 * code, and GetNewRefreshTokenResponse creates the tokens, stores their hashes and builds the
 * bearer response. An optional two-step SMS login validates credentials first and then posts a
 * JSON request to the same host's step2-sms endpoint. Authorization codes for trusted clients are
 * generated here, checked against the client's allowed redirect URLs and saved for the signed-in
 * user. One random generator and one HttpClient are shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Enums;
using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Security.OAuth;
using Obrovio.Common.Security.UsersAccountsAuthorities;
using Obrovio.Common.WebApi.Model;
using Obrovio.CMS.Http;
using static Obrovio.CMS.Settings.Configuration;
using Obrovio.CMS.WebApi.Model;
using HttpMethod = System.Net.Http.HttpMethod;
using RandomNumberGenerator = System.Security.Cryptography.RandomNumberGenerator;

namespace Obrovio.CMS.WebApi
{
    /// <summary>
    /// Performs the service operations of the Login API (OAuth 2.0).
    /// </summary>
    public class LoginService : IAuditable
    {
        /// <summary>
        /// Name of the default account type, used as the scope that requests must carry and as the
        /// account type written into issued tokens; it is read from app settings on each access and
        /// falls back to "Default" when the setting is missing or blank.
        /// </summary>
        public static string DefaultAccountTypeName
        {
            get
            {
                string name = ConfigurationManager.AppSettings["Membership.Providers.DefaultScopeName"];
                if (string.IsNullOrWhiteSpace(name))
                {
                    return "Default";
                }
                return name;
            }
        }
        /// <summary>
        /// Request context used to read the device header, the caller's remote IP and the request
        /// URI.
        /// </summary>
        IHttpContext context;

        /// <summary>
        /// Values of the OAuth grant_type field that GetLoginResponse and GetRefreshTokenResponse
        /// compare against exactly; any other value falls through to an error result.
        /// </summary>
        private const string C_GrantTypePassword = "password";
        private const string C_GrantTypeAuthorizationCode = "authorization_code";
        private const string C_GrantTypeClientCredentials = "client_credentials";
        private const string C_GrantTypeRefreshToken = "refresh_token";

        /// <summary>
        /// Request header that identifies the caller's device for device authorization and for
        /// binding refresh tokens.
        /// </summary>
        private const string C_DeviceIdHeaderName = "X-Device-Id";
        /// <summary>
        /// Value written into token_type of every successful token response.
        /// </summary>
        public const string C_Bearer = "bearer";

        /// <summary>
        /// The 62-character alphabet that GenerateNewAuthCode draws from.
        /// </summary>
        private const string C_ValidAuthCodeChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        static RandomNumberGenerator random;
        static HttpClient httpClient;
        /// <summary>
        /// Runs once per process, so all instances share one RNG and one HttpClient; the client's
        /// default Accept header is set to JSON here so every SMS step-two request asks for JSON.
        /// </summary>
        static LoginService()
        {
            random = RandomNumberGenerator.Create();
            httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }
        public LoginService(IHttpContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Processes an access token request according to the grant type and returns an object that can be further processed according to the output contentType.
        /// </summary>
        /// <param name="model">Describes the access token request.</param>
        /// <param name="onlySpecifiedAccountType">Determines whether or not it should limit the response to the specified account type.</param>
        /// <returns>Returns an object that can be further processed in any output content type.</returns>
        public AuthenticationResultResponse GetLoginResponse(AccessTokenRequestModel model, bool onlySpecifiedAccountType)
        {
            // Stays null for the authorization-code and client-credentials grants; only the
            // password grant can set it, through ValidateUser.
            DateTime? tokenExpirationTime = default(DateTime?);
            if (model.grant_type == C_GrantTypePassword) // Resource Owner Password Credentials.
            {
                string accountType = DefaultAccountTypeName;
                MembershipUser user = null;

                // When SMS login is enabled for the API, a password grant is refused before any
                // credential check, and the client is expected to use the two-step SMS flow.
                if (SecuritySettings.SmsAuthorizationEnabledInApi)
                {
                    return new AuthenticationResultResponse(AuthenticationResult.sms_authorization_required, null);
                }
                else
                {
                    AuthenticationResult validateResult = ValidateUser(model, onlySpecifiedAccountType, out user, out tokenExpirationTime);
                    // On success, tokens are issued for the default account type and the client is
                    // looked up by client_id alone; any other validation result is returned to the
                    // caller unchanged.
                    return validateResult == AuthenticationResult.ok ? ValidatedGetResponse(model, user.UserId, user.UserName, accountType, ApplicationContext.Current.MembershipProvider.GetUsersExternalAuthenticationClient(model.client_id), tokenExpirationTime) : new AuthenticationResultResponse(validateResult);
                }
            }
            else if (model.grant_type == C_GrantTypeAuthorizationCode) // Authorization Code.
            {
                // With onlySpecifiedAccountType set, the request must name the default account
                // type in its scope; otherwise the scope is ignored.
                if (!onlySpecifiedAccountType || model.HasScope(DefaultAccountTypeName))
                {
                    if (!string.IsNullOrWhiteSpace(model.code))
                    {
                        // The code is looked up together with client_id, so a code issued to one
                        // client cannot be redeemed by another.
                        ApiAuthCode authCode = UniformDatabaseAccess<MembershipDALBase>.Instance.ApiAuthCode_Get(model.code, model.client_id);
                        if (authCode != null)
                        {
                            string username = null;
                            // Codes saved without a positive user ID yield a null username; the
                            // token is then issued for that user ID and no device check runs
                            // later.
                            if (authCode.UserId > 0)
                            {
                                username = ApplicationContext.Current.MembershipProvider.GetUser(authCode.UserId.Value).UserName;
                            }
                            UsersExternalAuthenticationClients extClient = ApplicationContext.Current.MembershipProvider.GetUsersExternalAuthenticationClientById(authCode.UsersExternalAuthenticationClientId);
                            // The secret is compared only when the client exists and its
                            // RequireClientSecretForAuthCode flag is set; otherwise the code alone
                            // is accepted.
                            if (extClient == null || !extClient.RequireClientSecretForAuthCode || model.client_secret == extClient.ClientSecret)
                            {
                                return ValidatedGetResponse(model, authCode.UserId, username, DefaultAccountTypeName, extClient, tokenExpirationTime);
                            }
                        }
                    }
                }
            }
            else if (model.grant_type == C_GrantTypeClientCredentials) // Client Credentials (system to system API operations).
            {
                if (!onlySpecifiedAccountType || model.HasScope(DefaultAccountTypeName))
                {
                    // Both client_id and client_secret must be non-blank; if either is missing,
                    // the request ends as invalid_grant rather than unauthorized_client.
                    if (!string.IsNullOrWhiteSpace(model.client_id) && !string.IsNullOrWhiteSpace(model.client_secret))
                    {
                        UsersExternalAuthenticationClients client = ApplicationContext.Current.MembershipProvider.GetUsersExternalAuthenticationClient(model.client_id, model.client_secret);
                        // A client matching id and secret must be linked to a user, because the
                        // issued token acts as that user.
                        if (client != null && client.UserId.HasValue)
                        {
                            MembershipUser user = ApplicationContext.Current.MembershipProvider.GetUser(client.UserId.Value);
                            string username = user.UserName;
                            return ValidatedGetResponse(model, client.UserId.Value, username, DefaultAccountTypeName, client, tokenExpirationTime);
                        }
                        return new AuthenticationResultResponse(AuthenticationResult.unauthorized_client, null);
                    }
                }
            }
            // Reached for an unknown grant type and for every failed authorization-code or
            // client-credentials check not handled above.
            return new AuthenticationResultResponse(AuthenticationResult.invalid_grant);
        }

        /// <summary>
        /// Validates the access token request according to the grant type.
        /// </summary>
        /// <param name="model">Describes the access token request.</param>
        /// <param name="user">If the request is valid, must receive the respective user. Otherwise, returns null.</param>
        /// <param name="onlySpecifiedAccountType">Determines whether or not it should limit the response to the specified account type.</param>
        /// <returns>The result of the validation which should be <c>AuthenticationResult.ok</c> for a valid login.</returns>
        public Obrovio.Common.Enums.AuthenticationResult ValidateUser(AccessTokenRequestModel model, bool onlySpecifiedAccountType, out MembershipUser user, out DateTime? tokenExpirationTime)
        {
            tokenExpirationTime = default(DateTime?);
            user = null;
            AuthenticationResult validateResult;
            bool passwordExpired;
            // Only requests limited to the default account type that also carry it as scope go
            // through the membership provider; its password-expired flag is not used, and
            // tokenExpirationTime stays null on this branch.
            if (onlySpecifiedAccountType && model.HasScope(DefaultAccountTypeName))
            {
                validateResult = ApplicationContext.Current.MembershipProvider.ValidateUserDetailed(model.username, model.password, out passwordExpired, out user);
            }
            else
            {
                // Every other request is checked by UsersAccountsAuthentication, which may also
                // cap the access token lifetime; the user is loaded by username only when that
                // check returns ok, so user stays null on any failure.
                validateResult = UsersAccountsAuthentication.Instance.ValidateUser(model.username, model.password, out tokenExpirationTime);
                if(validateResult == AuthenticationResult.ok)
                {
                    user = ApplicationContext.Current.MembershipProvider.GetUser(model.username);
                }
            }
            return validateResult;
        }

        /// <summary>
        /// Returns a valid response regarding a login which was successful.
        /// </summary>
        /// <param name="model">Describes the access token request.</param>
        /// <param name="userId">The ID of the user the request is related to.</param>
        /// <param name="userName">The username of the user the request is related to.</param>
        /// <param name="accountType">The account type of the user's login. Only one can be chosen. (Usually this is the default scope of the user).</param>
        public AuthenticationResultResponse ValidatedGetResponse(AccessTokenRequestModel model, int? userId, string userName, string accountType, UsersExternalAuthenticationClients client, DateTime? tokenExpirationTime)
        {
            // Callers may pass a blank account type, in which case the default name is used.
            if (string.IsNullOrWhiteSpace(accountType))
            {
                accountType = DefaultAccountTypeName;
            }

            // The device authorization check needs a user, so requests with a null userId (such as
            // authorization codes saved without a user) skip it.
            if (userId != null)
            {   // The application settings can be setup to request a device authorization code when a new device is used to login.
                AuthenticationResultResponse response = GetAdditionalDeviceAuthorizationResponse(model, userId.Value, client);
                if (response != null)
                {
                    return response;
                }
            }
            return GetNewRefreshTokenResponse(accountType, userId, userName, GetDeviceIdHeader(), client, model.code, tokenExpirationTime, model.remember_me);
        }

        /// <summary>
        /// Returns null when login may continue and a device_authorization_required response when
        /// it may not. The checks run in order: feature disabled, missing device header, excluded
        /// username, an existing valid refresh token for this user, device and client, then a
        /// submitted authorization code. If none of them decides, a new login token is created and
        /// sent and the response carries the masked phone number.
        /// </summary>
        private AuthenticationResultResponse GetAdditionalDeviceAuthorizationResponse(AccessTokenRequestModel model, int userId, UsersExternalAuthenticationClients client)
        {   // The application settings can be setup to request a device authorization code when a new device is used to login.
            if (!SecuritySettings.RequiresAdditionalDeviceAuthorization)
            {
                return null;
            }
            string deviceId = GetDeviceIdHeader();
            // The device header is required whenever the feature is on, even for a user who is
            // later excluded.
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                return new AuthenticationResultResponse(AuthenticationResult.device_authorization_required);
            }
            MembershipUser user = ApplicationContext.Current.MembershipProvider.GetUser(userId);
            // The comparison ignores case under the invariant culture.
            if (string.Compare(user.UserName, SecuritySettings.DeviceAuthorizationExcludedUserName, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return null;//The configured excluded username skips this deviceId validation.
            }
            MembershipDALBase dal = UniformDatabaseAccess<MembershipDALBase>.Instance;
            // A device that already holds a valid refresh token for this user and client has been
            // authorized before, so no code is asked for.
            int? refreshTokenId = dal.GetValidRefreshTokenId(userId, null, deviceId, null, client?.UsersExternalAuthenticationClientId);
            if (refreshTokenId != null)
            {
                return null;//Valid refresh token for this deviceId.
            }
            if (!string.IsNullOrWhiteSpace(model.authorization_code))
            {
                short authorizationCode;
                // A failed parse leaves 0, so text that is not a number, an out-of-range number
                // and zero or negative values all end up in the branch below.
                short.TryParse(model.authorization_code, out authorizationCode);
                if (authorizationCode <= 0)
                {
                    return new AuthenticationResultResponse(AuthenticationResult.device_authorization_required);//Invalid authorization code.
                }
                else if (ApplicationContext.Current.MembershipProvider.ValidateLoginToken(user.UserName, authorizationCode, context.RemoteIpAddress))
                {
                    return null;//Valid authorization code.
                }
                return new AuthenticationResultResponse(AuthenticationResult.device_authorization_required);//Invalid authorization code.
            }
            // No code was submitted, so one is created for this user and IP and sent out, and the
            // client must repeat the request with authorization_code filled in.
            short? tokenId = ApplicationContext.Current.MembershipProvider.CreateLoginToken(userId, context.RemoteIpAddress);
            ApplicationContext.Current.MembershipProvider.SendToken(tokenId, user, true);
            UserProfile profile = new UserProfile(user);
            // Only the digits of the profile phone are kept before masking.
            string phone = new String(profile.Phone.Where(Char.IsDigit).ToArray());
            if (!string.IsNullOrWhiteSpace(phone))
            {
                // Masking keeps the first two and last three digits, for example 5551234567 (10
                // digits) becomes 55*****567 with 10 - 5 = 5 stars; numbers of five digits or
                // fewer are reported as an empty string.
                if (phone.Length > 5)
                {
                    phone = phone.Substring(0, 2) + new string('*', phone.Length - 5) + phone.Substring(phone.Length - 3);
                }
                else phone = "";
            }
            return new AuthenticationResultResponse(AuthenticationResult.device_authorization_required, phone);//Authorization code was sent by SMS.
        }

        /// <summary>
        /// Returns a valid response regarding a login which was successful or a refresh token request.
        /// </summary>
        /// <param name="accountType">The account type to be used for the access token. Only one account type can be chosen. (Usually this should be the default scope value).</param>
        /// <param name="userId">The ID of the user the new token should be related to.</param>
        /// <param name="userName">The user's username.</param>
        public AuthenticationResultResponse GetNewRefreshTokenResponse(string accountType, int? userId, string userName, string deviceId, UsersExternalAuthenticationClients client, string authCode, DateTime? tokenExpirationTime, bool rememberMe)
        {
            // The refresh token lives for the remember-me duration when remember_me is set and for
            // the normal refresh duration otherwise; the access token's expiry comes from
            // CreateRefreshToken.
            CreateOAuthTokenResponse tokenCreation = OAuthToken.CreateRefreshToken(userId, userName, client, accountType, deviceId, DateTime.Now.AddSeconds(rememberMe ? SecuritySettings.RememberMeTokenDurationInSeconds : SecuritySettings.RefreshTokenDurationInSeconds));

            // A caller-supplied expiry shortens the access token only when it is earlier; it never
            // extends it.
            if(tokenExpirationTime != null && tokenExpirationTime < tokenCreation.AccessToken.ExpirationDate)
            {
                tokenCreation.AccessToken.ExpirationDate = (DateTime)tokenExpirationTime;
            }

            MembershipDALBase dal = UniformDatabaseAccess<MembershipDALBase>.Instance;
            // Only Base64 hashes of the two tokens are stored, together with device, client and
            // auth code; the SingleDeviceAuthorizationLimit setting is passed on as
            // deleteExistingTokens. A false result ends the request as server_error before
            // anything is returned to the client.
            if (!dal.CreateRefreshToken(userId: userId,
                                        statisticsUserId: null,
                                        deviceId: deviceId,
                                        refreshTokenHash: tokenCreation.RefreshToken.GetBase64Hash(),
                                        refreshTokenExpirationDate: tokenCreation.RefreshToken.ExpirationDate,
                                        accessTokenHash: tokenCreation.AccessToken.GetBase64Hash(),
                                        accessTokenExpirationDate: tokenCreation.AccessToken.ExpirationDate,
                                        clientId: client?.UsersExternalAuthenticationClientId,
                                        authCode: authCode,
                                        deleteExistingTokens: SecuritySettings.SingleDeviceAuthorizationLimit)
                )
            {
                return new AuthenticationResultResponse(AuthenticationResult.server_error);
            }
            // Login statistics and the audit entry are written only when an auth code came with
            // the request; token refreshes pass null, so they do not count as logins.
            if (!string.IsNullOrWhiteSpace(authCode))
            {
                MembershipUser user = ApplicationContext.Current.MembershipProvider.GetUser(userName);
                if(user != null)
                {
                    // Both dates are set to now, the login count is increased and the change is
                    // committed before the audit entry is written.
                    user.LastLoginDate = DateTime.Now;
                    user.LastActivityDate = DateTime.Now;
                    user.LoginCount++;
                    user.CommitChanges(false);

                    ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(this, "User Authentication", string.Format("User '{0}' has been authenticated from IP: '{1}'.", userName, ApplicationContext.Current.CurrentUser.ClientIp), AuditType.Authentication, user.UserId, userName));
                }
            }
            // expires_in is the remaining access token lifetime in whole seconds at the time of
            // the response, truncated by the int cast.
            return new AuthenticationResultResponse(new TokenModel()
            {
                expires_in = (int)(tokenCreation.AccessToken.ExpirationDate - DateTime.Now).TotalSeconds,
                access_token = tokenCreation.AccessToken.ToBase64String(),
                refresh_token = tokenCreation.RefreshToken.ToBase64String(),
                token_type = C_Bearer
            });
        }

        /// <summary>
        /// Processes a refresh token request according to the grant type and returns an object that can be further processed according to the output contentType.
        /// </summary>
        /// <param name="model">Describes the refresh token request.</param>
        /// <returns>Returns an object that can be further processed in any output content type.</returns>
        public AuthenticationResultResponse GetRefreshTokenResponse(RefreshTokenRequestModel model)
        {
            // Starts as invalid_token, so a grant_type other than refresh_token returns this
            // without decoding the token.
            var response = new AuthenticationResultResponse(AuthenticationResult.invalid_token);
            if (model.grant_type == C_GrantTypeRefreshToken)
            {
                // The token is decrypted from its Base64 form; null means it could not be decoded.
                OAuthToken refreshTokenValidation = OAuthToken.GetFromEncryptedBase64(model.refresh_token);
                if (refreshTokenValidation == null)
                {
                    return new AuthenticationResultResponse(AuthenticationResult.invalid_token);
                }
                else
                {

                    // An access token or an expired refresh token is rejected even if it decodes.
                    if (refreshTokenValidation.TokenType == OAuthTokenType.RefreshToken && !refreshTokenValidation.IsExpired)
                    {
                        string deviceId = GetDeviceIdHeader();
                        // When device authorization is on, a refresh must name the device it is
                        // bound to.
                        if (SecuritySettings.RequiresAdditionalDeviceAuthorization && string.IsNullOrWhiteSpace(deviceId))
                        {
                            response = new AuthenticationResultResponse(AuthenticationResult.device_authorization_required);
                        }
                        else
                        {
                            var extClient = ApplicationContext.Current.MembershipProvider.GetUsersExternalAuthenticationClient(refreshTokenValidation.ClientId);

                            // The database must still hold a valid row for this user, device,
                            // token hash and client; a token that was deleted or already replaced
                            // is not found here.
                            int? refreshTokenId = UniformDatabaseAccess<MembershipDALBase>.Instance.GetValidRefreshTokenId(refreshTokenValidation.UserId, null, deviceId, refreshTokenValidation.GetBase64Hash(), extClient?.UsersExternalAuthenticationClientId);
                            if (refreshTokenId == null)
                            {
                                response = new AuthenticationResultResponse(AuthenticationResult.invalid_token);
                            }
                            else
                            {
                                // A new token pair is issued with the account type and user taken
                                // from the old token, no auth code and no expiry cap.
                                response = GetNewRefreshTokenResponse(refreshTokenValidation.AccountType, refreshTokenValidation.UserId, refreshTokenValidation.UserName, deviceId, extClient, null, null, model.remember_me);
                            }
                        }
                    }
                    else
                    {
                        response = new AuthenticationResultResponse(AuthenticationResult.invalid_token);
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Processes a delete refresh token request.
        /// </summary>
        /// <param name="model">Describes the refresh token request.</param>
        /// <returns>Returns true if the token was deleted.</returns>
        public bool GetDeleteRefreshTokenResponse(RefreshTokenRequestModel model)
        {
            // Returns false only when the token cannot be decoded; any decodable token returns
            // true, and the delete call is made only for refresh tokens.
            OAuthToken refreshTokenValidation = OAuthToken.GetFromEncryptedBase64(model.refresh_token);
            if (refreshTokenValidation == null)
            {
                return false;
            }
            else
            {
                if (refreshTokenValidation.TokenType == OAuthTokenType.RefreshToken)
                {
                    var extClient = ApplicationContext.Current.MembershipProvider.GetUsersExternalAuthenticationClient(refreshTokenValidation.ClientId);

                    // The row is found by user, token hash and client, with no device filter.
                    UniformDatabaseAccess<MembershipDALBase>.Instance.DeleteRefreshToken(refreshTokenValidation.UserId, null, null, refreshTokenValidation.GetBase64Hash(), extClient?.UsersExternalAuthenticationClientId);
                }
                return true;
            }
        }

        /// <summary>
        /// Does some checkings and information processing before delivering a response, in the following of the username validation.
        /// </summary>
        public static UserAccountsListModel GetStep1Response(UserAccountsListModel model)
        {
            // Scopes other than the default name are dropped, and the default name is kept only
            // when a user with that username exists; an unknown username gets an empty scope list.
            List<string> newScopes = new List<string>();
            if (model.scopes.Contains(DefaultAccountTypeName))
            {
                MembershipUser user = ApplicationContext.Current.MembershipProvider.GetUser(model.username, true);
                if (user != null)
                {
                    newScopes.Add(DefaultAccountTypeName);
                }
            }
            UserAccountsListModel newModel = new UserAccountsListModel()
            {
                username = model.username,
                scopes = newScopes.ToArray()
            };
            return newModel;
        }

        /// <summary>
        /// First step of the SMS login: checks username and password and, on success, forwards the
        /// request to step two over HTTP and returns that response as it is; on failure the
        /// caller's creator turns the result into the response.
        /// </summary>
        public async Task<HttpResponseMessage> GetStep1SmsResponseAsync(AccessTokenRequestModel model, Func<AuthenticationResult, HttpResponseMessage> unauthorizedResponseCreator)
        {
            MembershipUser user;
            DateTime? tokenExpirationTime;
            // Passing false always uses the UsersAccountsAuthentication branch of ValidateUser,
            // which can also set the token expiry that is carried into step two.
            AuthenticationResult result = ValidateUser(model, false, out user, out tokenExpirationTime);
            if (result == AuthenticationResult.ok)
            {
                // Step two gets the canonical username from the validated user, together with the
                // device authorization code, auth code, client id and expiry.
                return await CreateRedirectToSmsStep2Async(new SmsLoginUserRequestModel() { username = user.UserName, authorization_code = model.authorization_code, code = model.code, client_id = model.client_id, token_expiration_time = tokenExpirationTime }).ConfigureAwait(true);
            }
            return unauthorizedResponseCreator(result);
        }

        public AuthenticationResultResponse GetStep2SmsResponse(SmsLoginUserRequestModel model)
        {
            // The username may also be an email address, since lookup falls back to email.
            MembershipUser user = ApplicationContext.Current.MembershipProvider.GetUserByUsernameThenEmail(model.username);
            // Only the fields that ValidatedGetResponse and the device check read are filled in;
            // remember_me keeps its default of false.
            var a = new AccessTokenRequestModel() { authorization_code = model.authorization_code, code = model.code };
            return ValidatedGetResponse(a, user.UserId, model.username, LoginService.DefaultAccountTypeName, ApplicationContext.Current.MembershipProvider.GetUsersExternalAuthenticationClient(model.client_id), model.token_expiration_time);
        }

        public AuthenticationResultResponse GetSingleStepDefaultScopeResponse(AccessTokenRequestModel model)
        {
            // Forces the default scope and limits the request to it, so the scope checks in
            // GetLoginResponse are made against the default name.
            model.scope = LoginService.DefaultAccountTypeName;
            return GetLoginResponse(model, true);
        }


        public Task<HttpResponseMessage> CreateRedirectToSmsStep2Async(SmsLoginUserRequestModel model)
        {
            try
            {
                // Keeps only scheme, host and port of the current request, so step two is posted
                // back to the same server.
                string authorityUri = context.RequestUri.GetLeftPart(UriPartial.Authority);
                var request = new HttpRequestMessage(HttpMethod.Post, authorityUri + "/api/login/step2-sms")
                {
                    Content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json")
                };
                // The task is returned without awaiting, so exceptions raised while sending
                // surface to the awaiting caller and not in the catch below.
                return httpClient.SendAsync(request);
            }
            catch (Exception ex)
            {
                // Exceptions thrown while building the request are logged against this service and
                // a null task is returned.
                ApplicationContext.Current.AuditManager.LogException(ex, this);
                return null;
            }
        }

        /// <summary>
        /// Gets the authentication code in string format.
        /// </summary>
        /// <param name="model">Holds the client_id from a trusted external client.</param>
        /// <returns>The authentication code encapsulated in a <c>CmsApiResponse</c> object.</returns>
        public CmsApiResponse<string> GetAuthCodeResponse(AuthCodeRequestModel model)
        {
            // The code is generated before the client is checked; it is discarded if the client is
            // rejected.
            string code = GenerateNewAuthCode();
            UsersExternalAuthenticationClients client = GetExternalAuthenticationClient(model.client_id, model.redirect_url);
            // The client must match client_id and one of its allowed URLs, and must allow the
            // authorization-code grant.
            if (client == null || !client.AllowGrantType_AuthorizationCode)
            {
                return new CmsApiResponse<string>(isSuccess: false, returnObject: null, errorCode: (int)CmsApiErrorCode.ClientIdInvalid);
            }
            else if (SaveApiAuthCode(code, client))
            {
                return new CmsApiResponse<string>(isSuccess: true, returnObject: code);
            }
            return new CmsApiResponse<string>(isSuccess: false, returnObject: null, errorCode: (int)CmsApiErrorCode.AuthCodeCouldNotBeSaved);
        }
        private UsersExternalAuthenticationClients GetExternalAuthenticationClient(string clientId, string redirectUri)
        {
            // All clients and all allowed URLs are loaded and filtered in memory; the first client
            // with the given id that has any allowed URL accepting the redirect is returned, or
            // null.
            List<UsersExternalAuthenticationClients> clients = ApplicationContext.Current.MembershipProvider.GetUsersExternalAuthenticationClients();
            List<UsersExternalAuthenticationClients_AlowedUrls> allowedUrls = ApplicationContext.Current.MembershipProvider.GetAllowedClientUrls();
            UsersExternalAuthenticationClients client = clients.FirstOrDefault(c => c.ClientId == clientId
                                                                                                                                    && allowedUrls.Any(u =>
                                                                                                                                                        u.UsersExternalAuthenticationClientId == c.UsersExternalAuthenticationClientId
                                                                                                                                                        && IsAllowedRedirectUrl(redirectUri, u.Url)));
            return client;
        }

        /// <summary>
        /// Prefix match on a path boundary: the redirect must start with the allowed URL and,
        /// unless it is equal or the allowed URL ends in '/', the next character must be '/', '?'
        /// or '#'. For example, with an allowed URL ending in /app, a redirect ending /app/cb
        /// passes, while one ending /apple fails because the next character is 'l'.
        /// </summary>
        private static bool IsAllowedRedirectUrl(string redirectUri, string allowedUrl)
        {
            if (!redirectUri.StartsWith(allowedUrl)) return false;
            if (redirectUri.Length == allowedUrl.Length || allowedUrl.EndsWith("/")) return true;
            char next = redirectUri[allowedUrl.Length];
            return next == '/' || next == '?' || next == '#';
        }

        private bool SaveApiAuthCode(string code, UsersExternalAuthenticationClients client)
        {
            // The code belongs to the currently signed-in user; without one, nothing is saved and
            // the request fails with AuthCodeCouldNotBeSaved.
            MembershipUser user = ApplicationContext.Current.MembershipProvider.GetUser();
            if (user == null) return false;
            // The saved code expires one day after creation; a client without an ID is stored as
            // 0.
            ApiAuthCode save = new ApiAuthCode()
            {
                ExpirationDate = DateTime.Now.AddDays(1),
                UsersExternalAuthenticationClientId = client.UsersExternalAuthenticationClientId.GetValueOrDefault(),
                AuthCode = code,
                UserId = user.UserId
            };
            return UniformDatabaseAccess<MembershipDALBase>.Instance.ApiAuthCode_Save(save);
        }

        /// <summary>
        /// Builds a 20-character code by rejection sampling with the shared cryptographic RNG,
        /// taking one byte per draw.
        /// </summary>
        public static string GenerateNewAuthCode()
        {
            StringBuilder sb = new StringBuilder();
            byte[] buffer = new byte[1];
            // With 62 characters, 256 % 62 = 8, so limit is 248; bytes 248 to 255 are thrown away,
            // and each character is then hit by exactly four byte values, for example bytes 0, 62,
            // 124 and 186 all give 'a'.
            int limit = 256 - 256 % C_ValidAuthCodeChars.Length;
            while (sb.Length < 20)
            {
                random.GetBytes(buffer);
                if (buffer[0] < limit)
                {
                    sb.Append(C_ValidAuthCodeChars[buffer[0] % C_ValidAuthCodeChars.Length]);
                }
            }
            return sb.ToString();
        }

        public string GetDeviceIdHeader()
        {
            return GetDeviceIdHeader(context);
        }

        /// <summary>
        /// Returns the X-Device-Id request header of the given context; the instance overload
        /// passes this service's own context.
        /// </summary>
        public static string GetDeviceIdHeader(IHttpContext context)
        {
            return context.GetRequestHeader(C_DeviceIdHeaderName);
        }

        #region IAuditable Members

        /// <summary>
        /// Audit entries are tagged with the runtime type name of this service.
        /// </summary>
        public string AuditSourceName
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Names the field that the audit entry's item ID stands for, here the user ID passed in
        /// LogEntry.
        /// </summary>
        public string ItemID_Name
        {
            get { return "UserID"; }
        }

        /// <summary>
        /// No item description is given for audit entries from this service.
        /// </summary>
        public string ItemName_Description
        {
            get { return ""; }
        }

        #endregion
    }
}
