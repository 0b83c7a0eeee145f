using System;

namespace Obrovio.CMS.CmsSmsToken.Models.Responses
{
    /// <summary>
    /// Response given to request token with id and token expiration date
    /// </summary>
    public class SmsTokenResponse
    {
        public const string C_ResponseType = "SmsAuth";
        
        public Guid Id { get; set; }
        
        /// <summary>
        /// Local server time, five minutes after generation.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
    }
}
