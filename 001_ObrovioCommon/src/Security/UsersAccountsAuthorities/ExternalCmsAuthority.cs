/*
 * Connects users to an external HTTP user-management service. It logs users in with their
 * password, reads and writes profiles, creates and updates users, and changes passwords.
 * ValidateUser and AddLoginData store a bearer token per username in a dictionary guarded by a
 * lock. Post and Get attach that token when it has more than 30 seconds left, and otherwise one
 * obtained through client credentials. Every call blocks until its response arrives. The static
 * HttpClient is shared by all instances. A credentials change replaces the client-credentials
 * helper and empties the token cache.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Obrovio.Common.DAL;
using Obrovio.Common.Enums;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Security.OAuth;
using Obrovio.Common.WebApi.Model;

namespace Obrovio.Common.Security.UsersAccountsAuthorities
{
    public class ExternalCmsAuthority : AuthorityBase
    {
        /// <summary>
        /// GetToken uses this as the fallback source of a bearer token, and ValidateUser uses it to
        /// turn an error payload into a result. UpdateUsersAccountsAuthority replaces it when
        /// credentials change.
        /// </summary>
        public ClientCredentialsAuthentication ClientCredentialsAuthentication { get; private set; }

        /// <summary>
        /// Shared by every instance and request. Authorization is set on each HttpRequestMessage
        /// rather than on the client, so concurrent calls for different users don't share a header.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// Keyed by username. Entries are added by ValidateUser and AddLoginData and are dropped
        /// only when credentials change. Every access is guarded by tokensLock.
        /// </summary>
        private readonly Dictionary<string, ClientToken> tokensDictionary = new Dictionary<string,ClientToken>();

        /// <summary>
        /// Held only around single dictionary reads and writes, never during an HTTP call, so a
        /// slow request never blocks other users' token lookups.
        /// </summary>
        private readonly object tokensLock = new object();

        public ExternalCmsAuthority(UsersAccountAuthorities usersAccountsAuthority) : base(usersAccountsAuthority)
        {
            // GetEndpointUrl throws when the endpoint is blank, so an authority without an
            // endpoint cannot be constructed.
            ClientCredentialsAuthentication = new ClientCredentialsAuthentication(usersAccountsAuthority.ClientId, usersAccountsAuthority.ClientSecret, GetEndpointUrl());
        }

        public override AuthenticationResult ValidateUser(string username, string password, out DateTime? tokenExpirationTime)
        {
            tokenExpirationTime = null;
            var url = GetEndpointUrl();
            url += "api/login/single-step-default-scope";

            // The time is taken before sending, so the expiry counts from the request time. With
            // expires_in 3600 sent at time T, the token expires at T + 3600 s even if the reply is
            // late, which errs early rather than late.
            var tokenCalculationTime = DateTime.Now;
            var getTokenTask = httpClient.PostAsync(url, new StringContent(
                JsonSerializer.Serialize(
                    new
                    {
                        userName = username,
                        password = password,
                        grant_type = "password",
                    }), Encoding.UTF8, "application/json"));
            // Blocks the calling thread until the HTTP response arrives.
            getTokenTask.Wait();
            var response = getTokenTask.Result;

            // The body is read before the status check because both the failure and the success
            // path need it.
            var read = response.Content.ReadAsStringAsync();
            read.Wait();
            var s = read.Result;

            if (!response.IsSuccessStatusCode)
            {
                // The error name is read from the payload, as client credentials read it.
                return ClientCredentialsAuthentication.ReadFailure(s);
            }
            var token = JsonSerializer.Deserialize<ClientToken>(s);

            // A missing expires_in counts as 0, so the token expires at once. GetToken's 30-second
            // margin then rejects it and falls back to client credentials.
            token.TokenExpirationTime = tokenCalculationTime.AddSeconds(token.expires_in ?? 0);
            tokenExpirationTime = token.TokenExpirationTime;
            lock (tokensLock)
            {
                // Overwrites any earlier token for the same username. The key is the username
                // string as given, compared with the default case-sensitive comparer.
                tokensDictionary[username] = token;
            }
            return AuthenticationResult.ok;
        }

        /// <summary>
        /// Returns null on any non-success status. UserAccountsCopier takes that null to mean the
        /// user is unknown or the service is unreachable.
        /// </summary>
        public override ExternalUserInfo GetUserInfo(string username)
        {
            var url = GetEndpointUrl();
            // The username is appended to the path as given, with no escaping.
            url = url + "api/user-profile/fetch/" + username;

            var getUserInfoTask = Get(url, username);
            getUserInfoTask.Wait();
            var response = getUserInfoTask.Result;
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            var read = response.Content.ReadAsStringAsync();
            read.Wait();
            var s = read.Result;
            // Maps the snake_case profile fields onto ExternalUserInfo, turning the numeric id
            // into a string.
            var userInfo = JsonSerializer.Deserialize<ExtendedUserProfileModel>(s);

            var externalUserInfo = new ExternalUserInfo()
            {
                UserId = userInfo.user_id.ToString(),
                Username = username,
                Email = userInfo.email,
                MobilePhone = userInfo.mobile_phone,
                RoleNames = userInfo.role_names,
                Attributes = userInfo.attributes,
            };
            return externalUserInfo;
        }

        public override bool UpdateUserProfile(ExternalUserInfo externalUserInfo)
        {
            // A null profile returns false without sending any request.
            if (externalUserInfo == null)
            {
                return false;
            }
            var url = GetEndpointUrl();
            url += "api/user-profile/update";

            string przelewy24CheckboxValue = null;
            string firstname = null;
            string surname = null;
            // Attributes may be null. Any key missing from it leaves the matching local variable
            // null, which is then sent as null.
            if(externalUserInfo.Attributes != null)
            {
                externalUserInfo.Attributes.TryGetValue("Firstname", out firstname);
                externalUserInfo.Attributes.TryGetValue("Surname", out surname);
                externalUserInfo.Attributes.TryGetValue("Przelewy24TermsAccepted", out przelewy24CheckboxValue);
            }

            var postTask = Post(
                url,
                new UserProfileModel
                {
                    user_name = externalUserInfo.Username,
                    first_name = firstname,
                    surname = surname,
                    email = externalUserInfo.Email,
                    mobile_phone = externalUserInfo.MobilePhone,
                    przelewy24_terms_accepted = string.Equals(przelewy24CheckboxValue, bool.TrueString, StringComparison.InvariantCultureIgnoreCase)
                }, externalUserInfo.Username);
            postTask.Wait();
            var response = postTask.Result;
            return response.IsSuccessStatusCode;
        }

        public override bool UpdateUser(string userId, string username, string email, bool isApproved, string mobilePhone, string comment, int? defaultRoleId, string[] roleNames, Dictionary<string, string> attributes, string[] mappingsRolesNames)
        {
            var url = GetEndpointUrl();
            url += "api/users/update";

            var task = Post(
                url,
                new ExtendedUserUpdateModel
                {
                    user_id = int.Parse(userId),
                    user_name = username,
                    email = email,
                    is_approved = isApproved,
                    mobile_phone = mobilePhone,
                    attributes = attributes,
                    role_names = roleNames,
                    comment = comment,
                    default_role_id = defaultRoleId,
                    mappings_roles_names = mappingsRolesNames
                }, username);
            task.Wait();
            var response = task.Result;
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Returns the cached token for the user only if it expires more than 30 seconds from now,
        /// then falls back to a client-credentials token. It returns null if both fail, in which
        /// case the request goes out without an Authorization header.
        /// </summary>
        private AuthenticationHeaderValue GetToken(string username)
        {
            ClientToken token;
            lock (tokensLock)
            {
                tokensDictionary.TryGetValue(username, out token);
            }

            // Example: a token expiring 20 seconds from now fails this test and is replaced by a
            // client-credentials token. The margin keeps a token from expiring while a request is
            // in flight.
            if (token != null && token.TokenExpirationTime > DateTime.Now.AddSeconds(30))
            {
                return new AuthenticationHeaderValue("Bearer", token.access_token);
            }

            if (ClientCredentialsAuthentication.TryValidateUsingClientCredentials(out var accessToken))
            {
                return new AuthenticationHeaderValue("Bearer", accessToken);
            }

            return null;
        }

        /// <summary>
        /// A success status always yields OK whatever the body says. On failure, the body is parsed
        /// as a PasswordChangeResult member name.
        /// </summary>
        public override PasswordChangeResult ChangePassword(string username, string oldPassword, string newPassword)
        {
            var url = GetEndpointUrl();
            url += "api/user-profile/change-password";

            var task = Post(url, new UserProfileModel
            {
                user_name = username,
                old_password = oldPassword,
                new_password = newPassword
            }, username);

            task.Wait();
            var response = task.Result;

            var content = response.Content.ReadAsStringAsync().Result;
            // An unparsable body leaves result at the enum's default (zero) value. Enum.TryParse
            // also accepts numeric text such as "2".
            Enum.TryParse(content, out PasswordChangeResult result);
            return response.IsSuccessStatusCode ? PasswordChangeResult.OK : result;
        }

        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
        {
            var url = GetEndpointUrl();
            url += "api/user-profile/change-password-question-and-answer";

            var task = Post(url, new UserProfileModel
            {
                user_name = username,
                old_password = password,
                password_question = newPasswordQuestion,
                password_answer = newPasswordAnswer
            }, username);

            task.Wait();
            var response = task.Result;
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// On success the raw response body, without JSON parsing, becomes the new user's id.
        /// </summary>
        public override CreateUserResult CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, string mobilePhone, string comment, int? defaultRoleId, string[] roleNames, Dictionary<string, string> attributes)
        {
            var url = GetEndpointUrl();
            url += "api/users/create";

            var task = Post(
                url,
                new ExtendedUserModel
                {
                    user_name = username,
                    new_password = password,
                    email = email,
                    password_question = passwordQuestion,
                    password_answer = passwordAnswer,
                    is_approved = isApproved,
                    mobile_phone = mobilePhone,
                    comment = comment,
                    default_role_id = defaultRoleId,
                    role_names = roleNames,
                    attributes = attributes
                }, username);
            task.Wait();
            var response = task.Result;

            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                var userId = content;
                return new CreateUserResult
                {
                    Status = ObrovioMembershipCreateStatus.Success,
                    UserId = userId,
                    UserName = username,
                    Email = email
                };
            }
            else
            {
                // An error body that names a ObrovioMembershipCreateStatus member is passed
                // through. Anything else is reported as ProviderError.
                if (Enum.TryParse(content, out ObrovioMembershipCreateStatus status))
                {
                    return new CreateUserResult
                    {
                        Status = status
                    };
                }
                else
                {
                    return new CreateUserResult
                    {
                        Status = ObrovioMembershipCreateStatus.ProviderError
                    };
                }
            }
        }

        /// <summary>
        /// Only OAuthToken instances are stored. Any other object is ignored silently.
        /// </summary>
        public override void AddLoginData(object loginData)
        {
            if (loginData is OAuthToken oauthToken)
            {
                lock (tokensLock)
                {
                    tokensDictionary[oauthToken.UserName] = new ClientToken
                    {
                        access_token = oauthToken.ToBase64String(),
                        TokenExpirationTime = oauthToken.ExpirationDate,
                        expires_in = (int)(oauthToken.ExpirationDate - DateTime.Now).TotalSeconds,
                        token_type = "bearer"
                    };
                }
            }
        }

        /// <summary>
        /// Ensures a trailing slash so that the relative paths appended by callers join correctly.
        /// For example, an endpoint ending in "cms" becomes "cms/" and then "cms/api/users/create".
        /// </summary>
        public string GetEndpointUrl()
        {
            var url = UsersAccountsAuthority.Endpoint;

            if (string.IsNullOrWhiteSpace(url))
            {
                throw new Exception($"Endpoint not set for authority \"{UsersAccountsAuthority.Name}\".");
            }

            if (!url.EndsWith("/"))
            {
                url += "/";
            }
            return url;
        }

        /// <summary>
        /// Only a credentials change matters here. Cached tokens are dropped because they were
        /// issued under the old credentials.
        /// </summary>
        protected override void UpdateUsersAccountsAuthority(bool credentialsChanged, UsersAccountAuthorities oldUsersAccountsAuthority)
        {
            if (credentialsChanged)
            {
                ClientCredentialsAuthentication = new ClientCredentialsAuthentication(usersAccountsAuthority.ClientId, usersAccountsAuthority.ClientSecret, GetEndpointUrl());
                lock (tokensLock)
                {
                    tokensDictionary.Clear();
                }
            }
        }

        /// <summary>
        /// The token is resolved when the request is built, and the body is serialized to UTF-8
        /// JSON with System.Text.Json.
        /// </summary>
        private Task<HttpResponseMessage> Post(string url, object body, string userName)
        {
            var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Post, url);
            var token = GetToken(userName);
            if (token != null)
            {
                request.Headers.Authorization = token;
            }

            request.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");

            return httpClient.SendAsync(request);
        }

        /// <summary>
        /// Same token handling as Post, with no request body.
        /// </summary>
        private Task<HttpResponseMessage> Get(string url, string userName)
        {
            var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, url);
            var token = GetToken(userName);
            if (token != null)
            {
                request.Headers.Authorization = token;
            }
            return httpClient.SendAsync(request);
        }
    }
}
