/*
 * Downloads export files from the agent's web API and streams them into a stream supplied by the
 * caller. Each of the three export methods builds a date-range body from an ExportToExcelCmd and
 * POSTs it as JSON to its own route under the base URL given to the constructor. It then copies
 * the response body into the target stream. Every call creates and disposes its own HttpClient, so
 * calls share no connection state. The private helpers cover a POST that returns the raw text with
 * a success flag instead of throwing, slash trimming and padding on paths, and parsing JSON text
 * into a CmsApiResponse.
 */
using Evvitor.API.ViewModels;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Obrovio.CMS.WebApi;

namespace Evvitor.WinForms
{
    internal class AgentClient
    {
        /// <summary>
        /// Base URL that each route is appended to directly; the export methods add no separator,
        /// e.g. base plus "/api/alarmy/get-export".
        /// </summary>
        private string endpointUrl;

        public AgentClient(string agentUrl)
        {
            this.endpointUrl = agentUrl;
        }

        /// <summary>
        /// The body carries only the date range. Any failure propagates to the caller: a network
        /// error, the timeout, or a non-success status raised by EnsureSuccessStatusCode. The
        /// target stream stays open and belongs to the caller, and it may hold partial data if the
        /// copy fails midway.
        /// </summary>
        public async Task OdczytyHistoria_GetToStream(ExportToExcelCmd excelCmd, Stream streamToWriteTo)
        {
            var vw = new AlarmForExportParametersViewModel()
            {
                DateMin = excelCmd.StartDate,
                DateMax = excelCmd.EndDate
            };

            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // 500 seconds, that is 8 minutes 20 seconds. PostAsync buffers the whole
                    // response before it returns, so this limit covers the full download.
                    httpClient.Timeout = new TimeSpan(0, 0, 500);
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json; charset=utf-8");

                    var httpResponse = await httpClient.PostAsync(this.endpointUrl + "/api/odczyty/get-export", new StringContent(JsonSerializer.Serialize(vw), Encoding.UTF8, "application/json"));
                    httpResponse.EnsureSuccessStatusCode();

                    using (var streamToReadFrom = await httpResponse.Content.ReadAsStreamAsync())
                    {
                        // Writes at the target stream's current position, from the start of the
                        // buffered response body.
                        await streamToReadFrom.CopyToAsync(streamToWriteTo);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                throw;
            }
        }

        /// <summary>
        /// Same flow as OdczytyHistoria_GetToStream, posting to the alarmy export route.
        /// </summary>
        public async Task Alarmy_GetToStream(ExportToExcelCmd excelCmd, Stream streamToWriteTo)
        {
            var vw = new AlarmForExportParametersViewModel()
            {
                DateMin = excelCmd.StartDate,
                DateMax = excelCmd.EndDate
            };

            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.Timeout = new TimeSpan(0, 0, 500);
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json; charset=utf-8");

                    var httpResponse = await httpClient.PostAsync(this.endpointUrl + "/api/alarmy/get-export", new StringContent(JsonSerializer.Serialize(vw), Encoding.UTF8, "application/json"));
                    httpResponse.EnsureSuccessStatusCode();

                    using (var streamToReadFrom = await httpResponse.Content.ReadAsStreamAsync())
                    {
                        await streamToReadFrom.CopyToAsync(streamToWriteTo);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                throw;
            }
        }

        /// <summary>
        /// Same flow as OdczytyHistoria_GetToStream, posting to the zdarzenia export route.
        /// </summary>
        public async Task Zdarzenia_GetToStream(ExportToExcelCmd excelCmd, Stream streamToWriteTo)
        {
            var vw = new AlarmForExportParametersViewModel()
            {
                DateMin = excelCmd.StartDate,
                DateMax = excelCmd.EndDate
            };

            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.Timeout = new TimeSpan(0, 0, 500);
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json; charset=utf-8");

                    var httpResponse = await httpClient.PostAsync(this.endpointUrl + "/api/zdarzenia/get-export", new StringContent(JsonSerializer.Serialize(vw), Encoding.UTF8, "application/json"));
                    httpResponse.EnsureSuccessStatusCode();

                    using (var streamToReadFrom = await httpResponse.Content.ReadAsStreamAsync())
                    {
                        await streamToReadFrom.CopyToAsync(streamToWriteTo);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                throw;
            }
        }

        /// <summary>
        /// Unlike the export methods, this never throws: any failure, including a non-success
        /// status, returns IsSuccess false with an empty RawResult. A null body is replaced by the
        /// empty string, which serializes to the JSON text "".
        /// </summary>
        private async Task<CloudRawResponse> PostAsync(string url, object body = null)
        {
            try
            {
                body = body ?? "";

                using (HttpClient httpClient = new HttpClient())
                {
                    // One leading slash is dropped from url before it is appended, so a base
                    // ending in "/" with "/api/x" gives a single slash between them. url must not
                    // be null, because TrimStartingSlash calls StartsWith on it.
                    var httpResponse = await httpClient.PostAsync(endpointUrl + TrimStartingSlash(url), new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"));
                    httpResponse.EnsureSuccessStatusCode();

                    string result = await httpResponse.Content.ReadAsStringAsync();

                    return new CloudRawResponse { IsSuccess = true, RawResult = result };
                }
            }
            catch (Exception)
            {
                return new CloudRawResponse { IsSuccess = false, RawResult = string.Empty };
            }
        }

        private string EnsureEndsWithSlash(string path)
        {
            string result = path ?? "";
            if (!result.EndsWith("/"))
            {
                result += "/";
            }
            return result;
        }

        /// <summary>
        /// Removes only one leading slash, so "//a" becomes "/a".
        /// </summary>
        private string TrimStartingSlash(string path)
        {
            if (path.StartsWith("/"))
            {
                return path.Substring(1);
            }
            return path;
        }

        /// <summary>
        /// Null, empty or unparsable input yields a response built with false and default values
        /// instead of an exception.
        /// </summary>
        private CmsApiResponse<T> Deserialize<T>(string input)
        {
            try
            {
                if (!string.IsNullOrEmpty(input))
                {
                    return System.Text.Json.JsonSerializer.Deserialize<CmsApiResponse<T>>(input);
                }
                return new CmsApiResponse<T>(false, default, default);
            }
            catch (Exception)
            {
                return new CmsApiResponse<T>(false, default, default);
            }
        }

        private class CloudRawResponse
        {
            internal bool IsSuccess;
            internal string RawResult;

            public override string ToString()
            {
                // Produces "OK: <text>" or "ERROR: <text>".
                return string.Format("{0}: {1}", this.IsSuccess ? "OK" : "ERROR", this.RawResult);
            }
        }
    }
}
