/*
 * Shape of the verify service's JSON reply; the hyphenated error-codes field maps to error_codes.
 */
using Newtonsoft.Json;
using System;

namespace Obrovio.CMS.GoogleRecaptcha
{
	public class GoogleRecaptchaVerificationResponse
	{
		public bool success { get; set; }
		public DateTime? challenge_ts { get; set; }
		public string hostname { get; set; }
		[JsonProperty(PropertyName = "error-codes")]
		public string[] error_codes { get; set; }
	}
}
