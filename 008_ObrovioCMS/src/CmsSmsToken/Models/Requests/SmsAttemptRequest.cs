using System;

namespace Obrovio.CMS.CmsSmsToken.Models.Requests
{
    /// <summary>
    /// Request given to enter token to be checked 
    /// </summary>
    public class SmsAttemptRequest
    {
        public Guid Id { get; set; }
        
        /// <summary>
        /// Compared with the stored token by exact string equality, leading zeros included.
        /// </summary>
        public string EnteredToken { get; set; }
    }
}
