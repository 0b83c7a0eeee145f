/*
 * Wraps an authenticated JSON-over-HTTP API. Each public method POSTs either a payload or a route
 * with path parameters to a relative address under the configured endpoint, then turns the reply
 * into an EvvitorCloudClientResponse. Every call goes through PostAsync, which builds a new
 * HttpClient, attaches a bearer token from SetToken, serializes the body with System.Text.Json and
 * reports success only for a 2xx status. Tokens are cached per client id in a static dictionary
 * shared by all instances, and are renewed through the client-credentials object when missing or
 * within 30 seconds of expiry. Typed calls pass the raw body through Deserialize, which unwraps a
 * CmsApiResponse envelope. Failures are logged and returned as Succeeded = false instead of being
 * thrown.
 */
using Evvitor.Model;
using Evvitor.Enums;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Obrovio.Common.Security.UsersAccountsAuthorities;
using Obrovio.Common.Enums;

namespace Evvitor.Agent
{
    /// <summary>
    /// One instance is bound to one client id; instances built with the same id also share the
    /// cached token through tokensDictionary.
    /// </summary>
    public class EvvitorCloudClient
    {
        /// <summary>
        /// Static, so cached tokens outlive any single instance. An entry is written only when
        /// SetToken gets AuthenticationResult.ok from a fresh validation.
        /// </summary>
        private static readonly Dictionary<string, ClientToken> tokensDictionary = new Dictionary<string, ClientToken>();
        private readonly ClientCredentialsAuthentication clientCredentialsAuthentication;
        private readonly string clientId;
        private readonly Logging.Logger logger; 
        private readonly string endpointUrl;


        public EvvitorCloudClient(string clientId, string clientSecret, string endpointUrl, Logging.Logger logger)
        {
            this.clientId = clientId;
            this.logger = logger;
            // The endpoint is normalized to end with '/' before the authentication object receives
            // it, so routes can be appended directly. A null endpoint becomes just '/'.
            this.endpointUrl = EnsureEndsWithSlash(endpointUrl);
            this.clientCredentialsAuthentication = new ClientCredentialsAuthentication(clientId, clientSecret, this.endpointUrl);
        }

        public async Task<EvvitorCloudClientResponse<string>> SaveOdczytSterownika(OdczytSterownika odczytSterownika)
        {
            // Wraps the single item in a one-element array, so this route always receives a JSON
            // array.
            return await SaveOdczytySterownika(new OdczytSterownika[] { odczytSterownika });
        }

        public async Task<EvvitorCloudClientResponse<string>> SaveOdczytySterownika(OdczytSterownika[] odczytySterownika)
        {
            try
            {
                CloudRawResponse response = await PostAsync("api/odczyty/save", odczytySterownika);
                // The reply body comes back as raw text without being unwrapped, so Succeeded
                // reflects only the HTTP outcome and not anything the body says.
                return new EvvitorCloudClientResponse<string>()
                {
                    Succeeded = response.IsSuccess,
                    Result = response.RawResult
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                // Result is string.Empty rather than null, so callers can use it without a null
                // check.
                return new EvvitorCloudClientResponse<string>()
                {
                    Succeeded = false,
                    Result = string.Empty
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<string>> SaveZdarzenia(Zdarzenie[] zdarzenia)
        {
            try
            {
                // Same raw-text contract as SaveOdczytySterownika: no envelope is parsed, and any
                // 2xx reply counts as success.
                CloudRawResponse response = await PostAsync("api/zdarzenia/save", zdarzenia);
                return new EvvitorCloudClientResponse<string>()
                {
                    Succeeded = response.IsSuccess,
                    Result = response.RawResult
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<string>()
                {
                    Succeeded = false,
                    Result = string.Empty
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<string>> SaveAlarmy(Alarm[] alarmy)
        {
            try
            {
                // Alarm states use their own route; as with the other raw-text saves, the reply
                // body is not inspected.
                CloudRawResponse response = await PostAsync("api/alarmy/stan/save", alarmy);
                return new EvvitorCloudClientResponse<string>()
                {
                    Succeeded = response.IsSuccess,
                    Result = response.RawResult
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<string>()
                {
                    Succeeded = false,
                    Result = string.Empty
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<Evvitor.Model.Agent>> GetAgent(DaneStartoweAgenta daneStartoweAgenta = null)
        {
            try
            {
                // With no start data an empty object is sent, which serializes to {}. A null would
                // instead become the empty-string body that PostAsync substitutes.
                CloudRawResponse response = await PostAsync("api/agenci", daneStartoweAgenta ?? new object());
                if (response.IsSuccess)
                {
                    // Succeeded comes from the envelope here, so a 2xx reply whose envelope says
                    // false, or whose body fails to parse, still reports failure.
                    return EvvitorCloudClientResponse<Evvitor.Model.Agent>.FromCmsApiResponse(Deserialize<Evvitor.Model.Agent>(response.RawResult));
                }

                // Result stays at default (null for a class) when the HTTP call itself failed.
                return new EvvitorCloudClientResponse<Evvitor.Model.Agent>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<Evvitor.Model.Agent>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<bool>> SaveAgent(Evvitor.Model.Agent agent)
        {
            try
            {
                CloudRawResponse response = await PostAsync("api/agenci/save", agent);
                if (response.IsSuccess)
                {
                    // Result and Succeeded both come from the envelope. On a parse failure both
                    // are false, because default(bool) is false.
                    return EvvitorCloudClientResponse<bool>.FromCmsApiResponse(Deserialize<bool>(response.RawResult));
                }

                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<bool>> SaveUstawieniaAgenta(UstawieniaAgenta ustawieniaAgenta)
        {
            try
            {
                // Follows the same pattern as SaveAgent: HTTP failure, an empty body and an
                // envelope-level failure all give Succeeded = false.
                CloudRawResponse response = await PostAsync("api/agenci/ustawienia/save", ustawieniaAgenta);
                if (response.IsSuccess)
                {
                    return EvvitorCloudClientResponse<bool>.FromCmsApiResponse(Deserialize<bool>(response.RawResult));
                }

                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<bool>> SaveUstawieniaMalze(UstawieniaAgentaMałżeSync ustawieniaMalze)
        {
            try
            {
                // The body is the whole UstawieniaAgentaMałżeSync object, serialized with default
                // System.Text.Json options.
                CloudRawResponse response = await PostAsync("api/configuration/ustawienia-malze-save", ustawieniaMalze);
                if (response.IsSuccess)
                {
                    return EvvitorCloudClientResponse<bool>.FromCmsApiResponse(Deserialize<bool>(response.RawResult));
                }

                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<bool>> SaveTrybPracyCloud(bool trybPracyCloud)
        {
            try
            {
                // The bare boolean is serialized as the JSON literal true or false, and that
                // literal is the entire request body.
                CloudRawResponse response = await PostAsync("api/configuration/send-to-cloud-save", trybPracyCloud);
                if (response.IsSuccess)
                {
                    return EvvitorCloudClientResponse<bool>.FromCmsApiResponse(Deserialize<bool>(response.RawResult));
                }

                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<List<UstawieniaAgentaMałże>>> GetUstawieniaMalze()
        {
            try
            {
                // No body is given, so PostAsync serializes an empty string and the request
                // carries the JSON text "".
                CloudRawResponse response = await PostAsync("api/configuration/ustawienia-malze-get");
                if (response.IsSuccess)
                {
                    return EvvitorCloudClientResponse<List<UstawieniaAgentaMałże>>.FromCmsApiResponse(Deserialize<List<UstawieniaAgentaMałże>>(response.RawResult));
                }

                return new EvvitorCloudClientResponse<List<UstawieniaAgentaMałże>>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<List<UstawieniaAgentaMałże>>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<bool>> SaveUstawieniaPowiadomien(UstawieniaPowiadomień ustawieniaPowiadomien)
        {
            try
            {
                // Uses the settings route family, separate from the configuration routes used for
                // the Małże settings.
                CloudRawResponse response = await PostAsync("api/settings/notifications-save", ustawieniaPowiadomien);
                if (response.IsSuccess)
                {
                    return EvvitorCloudClientResponse<bool>.FromCmsApiResponse(Deserialize<bool>(response.RawResult));
                }

                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<List<UstawieniaPowiadomień>>> GetUstawieniaPowiadomien()
        {
            try
            {
                // An empty or unparsable reply yields Succeeded = false with a null list, not an
                // empty list.
                CloudRawResponse response = await PostAsync("api/settings/notifications-get");
                if (response.IsSuccess)
                {
                    return EvvitorCloudClientResponse<List<UstawieniaPowiadomień>>.FromCmsApiResponse(Deserialize<List<UstawieniaPowiadomień>>(response.RawResult));
                }

                return new EvvitorCloudClientResponse<List<UstawieniaPowiadomień>>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<List<UstawieniaPowiadomień>>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<UstawieniaAlarmów>> GetUstawieniaAlarmów()
        {
            try
            {
                // Reads the alarm settings over POST with no body, the same transport the writes
                // use.
                CloudRawResponse response = await PostAsync("api/alarmy/ustawienia");
                if (response.IsSuccess)
                {
                    return EvvitorCloudClientResponse<UstawieniaAlarmów>.FromCmsApiResponse(Deserialize<UstawieniaAlarmów>(response.RawResult));
                }

                return new EvvitorCloudClientResponse<UstawieniaAlarmów>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<UstawieniaAlarmów>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<bool>> SaveUstawieniaAlarmów(UstawieniaAlarmów ustawieniaAlarmów)
        {
            try
            {
                // The reply is unwrapped as a boolean envelope, like the other typed saves.
                CloudRawResponse response = await PostAsync("api/alarmy/ustawienia/save", ustawieniaAlarmów);
                if (response.IsSuccess)
                {
                    return EvvitorCloudClientResponse<bool>.FromCmsApiResponse(Deserialize<bool>(response.RawResult));

                }

                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<bool>> AlarmStart(byte stopień, RodzajAlarmu rodzaj, byte? numerKanału)
        {
            try
            {
                // Parameters travel in the path, and the enum is rendered through its ToString. A
                // null numerKanału leaves an empty last segment: stopień 2 with no channel ends in
                // '/2/<rodzaj>/'.
                CloudRawResponse response = await PostAsync($"api/alarmy/start/{stopień}/{rodzaj}/{numerKanału}");
                if (response.IsSuccess)
                {
                    return EvvitorCloudClientResponse<bool>.FromCmsApiResponse(Deserialize<bool>(response.RawResult));
                }

                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<bool>> AlarmStop(byte stopień, RodzajAlarmu rodzaj)
        {
            try
            {
                // Same path scheme as AlarmStart, minus the channel segment.
                CloudRawResponse response = await PostAsync($"api/alarmy/stop/{stopień}/{rodzaj}");
                if (response.IsSuccess)
                {
                    return EvvitorCloudClientResponse<bool>.FromCmsApiResponse(Deserialize<bool>(response.RawResult));

                }

                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<bool>()
                {
                    Succeeded = false
                };
            }
        }

        public async Task<EvvitorCloudClientResponse<List<OdczytHistoria>>> GetOdczytyHistoria(DateTime dataRozpoczęcia, DateTime dataZakończenia, int rozdzielczośćSekund)
        {
            try
            {
                // Only the date parts are sent, formatted yyyy-MM-dd, so any time of day on either
                // bound is dropped. The resolution goes as a plain integer number of seconds.
                CloudRawResponse response = await PostAsync($"api/odczyty/history/{dataRozpoczęcia:yyyy-MM-dd}/{dataZakończenia:yyyy-MM-dd}/{rozdzielczośćSekund}");
                if (response.IsSuccess)
                {
                    return EvvitorCloudClientResponse<List<OdczytHistoria>>.FromCmsApiResponse(Deserialize<List<OdczytHistoria>>(response.RawResult));
                }

                return new EvvitorCloudClientResponse<List<OdczytHistoria>>()
                {
                    Succeeded = false
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                return new EvvitorCloudClientResponse<List<OdczytHistoria>>()
                {
                    Succeeded = false
                };
            }
        }

        /// <summary>
        /// Returns a failed envelope holding default(T) for null or empty input and for JSON that
        /// fails to parse, instead of throwing.
        /// </summary>
        private CmsApiResponse<T> Deserialize<T>(string input)
        {
            try
            {
                // Every response body is logged in full at Debug level before parsing.
                logger.Write(Logging.LogEventLevel.Debug, "JsonSerializer.Deserialize input: " + input);

                // With default serializer options, property-name matching is case-sensitive, so
                // the reply must use the names CmsApiResponse exposes, case included.
                if (!string.IsNullOrEmpty(input))
                    return JsonSerializer.Deserialize<CmsApiResponse<T>>(input);
                else
                    return new CmsApiResponse<T>(false, default);
            }
            catch(Exception e)
            {
                logger.Write(e);
                logger.Write(Logging.LogEventLevel.Error, "ERROR Deserialize input: " + input);
                return new CmsApiResponse<T>(false, default);
            }
        }

        /// <summary>
        /// Every request, read or write, is a POST. A non-2xx status throws in
        /// EnsureSuccessStatusCode and comes back as IsSuccess = false with an empty body, so
        /// callers cannot tell an HTTP error from a network failure.
        /// </summary>
        private async Task<CloudRawResponse> PostAsync(string url, object body = null, string contentType = "application/json")
        {
            HttpResponseMessage rawResult = null;

            try
            {
                // A null body becomes the empty string, which serializes to the two-character JSON
                // text "" rather than to an empty request body.
                body = body ?? "";

                // A new HttpClient per call means the Authorization header set by SetToken applies
                // only to this request.
                using var httpClient = new HttpClient();

                // If SetToken obtains no token, no Authorization header is set and the request is
                // still sent.
                SetToken(httpClient);

                // The trailing slash from the constructor plus TrimStartingSlash give exactly one
                // '/' at the join: endpoint 'base' becomes 'base/', route '/api/x' becomes
                // 'api/x', and the result is 'base/api/x'.
                rawResult = await httpClient.PostAsync(endpointUrl + TrimStartingSlash(url), new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, contentType));
                rawResult.EnsureSuccessStatusCode();

                string rawResultBody = await rawResult.Content.ReadAsStringAsync();

                return new CloudRawResponse()
                {
                    IsSuccess = true,
                    RawResult = rawResultBody
                };
            }
            catch (Exception e)
            {
                logger.Write(e);
                // rawResult is null when the failure happened before a response arrived. The body
                // is logged through ToString, not as the JSON that was sent.
                logger.Write(Logging.LogEventLevel.Debug, $"Error in url: '{url}', body: '{body?.ToString()}', rawResult: '{rawResult?.ToString()}'");

                return new CloudRawResponse()
                {
                    IsSuccess = false,
                    RawResult = string.Empty
                };
            }
        }

        /// <summary>
        /// Null becomes '/', and a path already ending in '/' is returned unchanged.
        /// </summary>
        private string EnsureEndsWithSlash(string path)
        {
            var result = path ?? "";

            if(!result.EndsWith("/"))
            {
                result += "/";
            }

            return result;
        }

        /// <summary>
        /// Removes only one leading slash, so '//a' becomes '/a'.
        /// </summary>
        private string TrimStartingSlash(string path)
        {
            if(path.StartsWith("/"))
            {
                return path.Substring(1);
            }

            return path;
        }

        /// <summary>
        /// Reuses the cached token while more than 30 seconds remain before it expires. Otherwise
        /// it asks ValidateUsingClientCredentials for a new token, caches it under clientId and
        /// sets it as the bearer header.
        /// </summary>
        private void SetToken(HttpClient httpClient)
        {
            try
            {
                tokensDictionary.TryGetValue(clientId, out ClientToken clientToken);

                // The 30-second margin keeps a token that is about to expire from being sent.
                // Expiry is compared against local time from DateTime.Now.
                if (clientToken != null && clientToken.TokenExpirationTime > DateTime.Now.AddSeconds(30))
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", clientToken.access_token);
                    return;
                }

                AuthenticationResult clientCredentialsRes = clientCredentialsAuthentication.ValidateUsingClientCredentials(out ClientToken newClientToken);
                // On any other result the old cache entry is kept and this request gets no
                // Authorization header.
                if (clientCredentialsRes == AuthenticationResult.ok)
                {
                    tokensDictionary[clientId] = newClientToken;
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", newClientToken.access_token);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged, so a failure while getting a token never stops
                // PostAsync from sending the request.
                logger.Write(e);
            }
        }


        /// <summary>
        /// Carrier between PostAsync and the public methods: a success flag plus the unparsed
        /// response text.
        /// </summary>
        private class CloudRawResponse
        {
            public override string ToString()
            {
                // Produces, for example, 'OK: <body>', or 'ERROR: ' followed by the empty body on
                // failure.
                return $"{(IsSuccess ? "OK" : "ERROR")}: {RawResult}";
            }

            internal bool IsSuccess;
            internal string RawResult;    
        }
    }

    /// <summary>
    /// Result shape returned by every public client method. Result is default(T) whenever failure
    /// was set directly rather than copied from an envelope.
    /// </summary>
    public class EvvitorCloudClientResponse<T>
    {
        public bool Succeeded { get; set; }
        public T Result { get; set; }

        /// <summary>
        /// Copies both fields from the envelope, so a failure reported inside a 2xx reply is kept.
        /// A null envelope, as from the JSON text null, throws here and is caught by the calling
        /// method.
        /// </summary>
        public static EvvitorCloudClientResponse<T> FromCmsApiResponse(CmsApiResponse<T> cmsApiResponse)
        {
            return new EvvitorCloudClientResponse<T>()
            {
                Result = cmsApiResponse.ResultObject,
                Succeeded = cmsApiResponse.Succeeded
            };
        }
    }


}
