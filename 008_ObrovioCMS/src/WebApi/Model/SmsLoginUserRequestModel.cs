/*
 * Holds the fields of an SMS login request with snake_case property names and an optional token
 * expiration time.
 */
using System;

namespace Obrovio.CMS.WebApi.Model
{
    public class SmsLoginUserRequestModel
    {
        public string username { get; set; }
        public string authorization_code { get; set; }
        public string code { get; set; }
        public string client_id { get; set; }
        public DateTime? token_expiration_time { get; set; }
    }
}
