/*
 * Checks a reCAPTCHA response token against the reCAPTCHA site-verify service. VerifyIfNecessary
 * returns true without any request unless password reset is configured to require reCAPTCHA.
 * Verify posts the configured secret key, the token and the client IP as form fields, waits for
 * the reply and returns its success flag.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Obrovio.CMS.Http;
using Obrovio.CMS.Settings;

namespace Obrovio.CMS.GoogleRecaptcha
{
    public class GoogleRecaptchaVerification
    {
        const string C_GoogleRecaptchaSiteVerifyUrl = "https://www.google.com/recaptcha/api/siteverify";

        /// <summary>
        /// A single static client with a JSON Accept header is shared by all instances.
        /// </summary>
        private static HttpClient httpClient;

        static GoogleRecaptchaVerification()
        {
            httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public bool VerifyIfNecessary(string response, IHttpContext httpContext)
        {
            if (!Configuration.SecuritySettings.PasswordResetRequiresGoogleRecaptcha)
            {
                return true; //no need for google recaptcha verification
            }

            return Verify(response, httpContext);
        }

        public bool Verify(string response, IHttpContext httpContext)
        {
            var task = httpClient.PostAsync(
                C_GoogleRecaptchaSiteVerifyUrl,
                new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("secret", Configuration.SecuritySettings.GoogleRecaptchaSecretKey),
                    new KeyValuePair<string, string>("response", response),
                    new KeyValuePair<string, string>("remoteip", httpContext.RemoteIpAddress)
                })
            );

            // Blocks the calling thread for the whole round trip; a network failure surfaces from
            // Wait as an AggregateException.
            task.Wait();

            var taskResult = task.Result.Content.ReadAsStringAsync();
            // Reads the body synchronously and maps it onto GoogleRecaptchaVerificationResponse.
            var responseObject = (GoogleRecaptchaVerificationResponse)JsonConvert.DeserializeObject(taskResult.Result, typeof(GoogleRecaptchaVerificationResponse));

            return responseObject.success;
        }
    }
}
