namespace Obrovio.Common.WebApi.Model
{
    /// <summary>
    /// Property names follow the OAuth 2.0 token response fields, so they must stay as spelled.
    /// </summary>
    public class TokenModel
    {
        // access token
        public string access_token { get; set; }

        // token_type
        public string token_type { get; set; }

        // expires_in
        public int? expires_in { get; set; }

        // refresh_token (if you have enabled it)
        public string refresh_token { get; set; }

        // error (if exists)
        public string error { get; set; }

        // error_description (if exists)
        public string error_description { get; set; }
    }
}
