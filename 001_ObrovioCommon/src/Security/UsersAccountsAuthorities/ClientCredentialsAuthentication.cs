using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Obrovio.Common.Enums;
using Obrovio.Common.WebApi.Model;

namespace Obrovio.Common.Security.UsersAccountsAuthorities
{
    public class ClientCredentialsAuthentication
    {
        /// <summary>
        /// A single HttpClient is shared by all instances so that connections are reused.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        private readonly string clientId;
        private readonly string clientSecret;
        private readonly string endpointUrl;

        /// <summary>
        /// While true, calls return the cached token without contacting the endpoint. It is set
        /// before each attempt.
        /// </summary>
        private bool shouldNotTryClientCredentialsAuthentication;
        private ClientToken clientCredentialsToken;
        private DateTime lastTryTime;
        private readonly object locker = new object();

        public ClientCredentialsAuthentication(string clientId, string clientSecret, string endpointUrl)
        {
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            this.endpointUrl = endpointUrl;
        }

        /// <summary>
        /// Validates client using client credentails and saves token in local variable.
        /// </summary>
        /// <param name="accessToken">Client access token</param>
        /// <returns></returns>
        public bool TryValidateUsingClientCredentials(out string accessToken)
        {
            return TryValidateUsingClientCredentials(out accessToken, TimeSpan.Zero);
        }

        /// <summary>
        /// Validates client using client credentails and saves token in local variable.
        /// </summary>
        /// <param name="accessToken">Client access token</param>
        /// <param name="minimumRetryInterval">
        ///     Minimum interval between validation attempts.
        ///     
        ///     If shouldNotTryClientCredentialsAuthentication is True during creation of the client token,
        ///     and after the specified time shouldNotTryClientCredentialsAuthentication is True (the error has already been corrected),
        ///     new validation can be done (for example, when logging in again).
        /// </param>
        /// <returns></returns>
        public bool TryValidateUsingClientCredentials(out string accessToken, TimeSpan minimumRetryInterval)
        {
            accessToken = null;

            var shouldTryToGetData = false;

            // A token within 30 seconds of its expiry allows a new attempt, so a token close to
            // expiry is replaced early.
            if (clientCredentialsToken != null && clientCredentialsToken.TokenExpirationTime < DateTime.Now.AddSeconds(30))
            {
                lock (locker)
                {
                    shouldNotTryClientCredentialsAuthentication = false;
                }
            }

            // With a zero interval, only a call without a token (after a failed or thrown attempt)
            // tries again; a held token is kept until it is about to expire.
            if (minimumRetryInterval != TimeSpan.Zero || clientCredentialsToken == null)
            {
                lock (locker)
                {
                    if (DateTime.Now > lastTryTime.Add(minimumRetryInterval))
                    {
                        shouldNotTryClientCredentialsAuthentication = false;
                    }
                }
            }

            if (!shouldNotTryClientCredentialsAuthentication)
            {
                lock (locker)
                {
                    // Checked again inside the lock so that only one thread claims the attempt.
                    if (!shouldNotTryClientCredentialsAuthentication)
                    {
                        shouldNotTryClientCredentialsAuthentication = true;
                        shouldTryToGetData = true;
                    }
                }

                if (shouldTryToGetData)
                {
                    // The request runs outside the lock. Meanwhile, other callers get the previous
                    // token, or false.
                    lastTryTime = DateTime.Now;
                    // On failure, the out parameter is set to null, which also discards any
                    // previously cached token.
                    ValidateUsingClientCredentials(out var newToken);
                    clientCredentialsToken = newToken;
                }
            }

            var token = clientCredentialsToken;
            if (token != null)
            {
                accessToken = token.access_token;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Validates client using client credentails and saves token in local variable.
        /// </summary>
        /// <returns></returns>
        public AuthenticationResult ValidateUsingClientCredentials(out ClientToken clientToken)
        {
            clientToken = null;

            string address = endpointUrl;

            // The path is appended directly, so endpointUrl must end with "/".
            address += "api/login/single-step-default-scope";

            // Taken before sending, so the expiry counts from the send time and errs early.
            DateTime loginTime = DateTime.Now;

            var dataAsString = JsonSerializer.Serialize(new
            {
                ClientId = clientId,
                ClientSecret = clientSecret,
                LoginGrantType = "client_credentials"
            });

            var response = httpClient.PostAsync(address,
                new StringContent(dataAsString, Encoding.UTF8, "application/json")).Result;

            var content = response.Content.ReadAsStringAsync().Result;

            if (!response.IsSuccessStatusCode)
            {
                return ReadFailure(content);
            }
            else
            {
                var responseToken = JsonSerializer.Deserialize<ClientToken>(content);
                // For example, expires_in 3600 gives loginTime plus one hour. A missing expires_in
                // counts as 0, so the token is already expired.
                responseToken.TokenExpirationTime = loginTime.AddSeconds((double)responseToken.expires_in.GetValueOrDefault());
                clientToken = responseToken;
                return AuthenticationResult.ok;
            }
        }

        /// <summary>
        /// The result an error response names in its error field, which must match an
        /// AuthenticationResult member name exactly, including case. Any other name, no error, or
        /// a body that is not JSON gives server_error.
        /// </summary>
        internal static AuthenticationResult ReadFailure(string content)
        {
            string error;
            try
            {
                error = JsonSerializer.Deserialize<ClientToken>(content)?.error;
            }
            catch (JsonException)
            {
                error = null;
            }
            return error != null && Enum.IsDefined(typeof(AuthenticationResult), error) ? (AuthenticationResult)Enum.Parse(typeof(AuthenticationResult), error) : AuthenticationResult.server_error;
        }
    }


    public class ClientToken : TokenModel
    {
        public DateTime TokenExpirationTime { get; set; }
    }
}
