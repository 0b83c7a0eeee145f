using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Obrovio.Common;
using Obrovio.Common.Security.Auditing;
using Obrovio.CMS.CmsSmsToken.DAL;
using Obrovio.Common.DAL;

namespace Obrovio.CMS.CmsSmsToken
{
    /// <summary>
    /// Simple implementation of HttpClient SendAsync methods.
    /// </summary>
    public class CmsSmsTokenHttpHandler : Singleton<CmsSmsTokenHttpHandler>, IAuditable
    {
        /// <summary>
        /// One client is kept for the singleton's lifetime and shared by every replayed request, so
        /// per-request values go on the message, never on DefaultRequestHeaders.
        /// </summary>
        private HttpClient httpClient;
        
        public CmsSmsTokenHttpHandler()
        {
            httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }
        
        /// <summary>
        /// Replays the request stored under tokenGuid against baseAddress. Returns null, not a
        /// task, when nothing is stored for the token.
        /// </summary>
        public Task<HttpResponseMessage> ProcessRequestAsync(string authorizationHeader, string baseAddress, Guid tokenGuid)
        {
            var smsRequest = UniformDatabaseAccess<SmsRequestDAL>.Instance.SmsRequest_GetByTokenId(tokenGuid);

            if (smsRequest == null)
                return null;

            var request = new HttpRequestMessage(getMethod(smsRequest.HttpMethod), baseAddress + smsRequest.Path);
            
            if (!string.IsNullOrEmpty(authorizationHeader))
            {
                request.Headers.Add("Authorization", authorizationHeader);    
            }
            
            // AllowProcessMethod reads this header to accept the replayed call.
            request.Headers.Add("CmsSmsToken", tokenGuid.ToString());
            request.Content = new StringContent(smsRequest.Body, Encoding.UTF8, "application/json");

            return httpClient.SendAsync(request);
        }
        
        /// <summary>
        /// Matching is exact and case-sensitive; null, "post" or any other verb falls back to GET.
        /// </summary>
        private HttpMethod getMethod(string method)
        {
            switch (method)
            {
                case "GET": return HttpMethod.Get;
                case "POST": return HttpMethod.Post;
                case "PUT": return HttpMethod.Put;
                case "DELETE": return HttpMethod.Delete;
                default: return HttpMethod.Get;
            }
        }
        
        #region IAuditable Members
        
        /// <summary>
        /// Gets the source name of the item.
        /// </summary>
        /// <value>The source name of the item.</value>
        public string AuditSourceName
        {
            get { return this.GetType().ToString(); }
        }
        
        /// <summary>
        /// Gets the name of the ID column.
        /// </summary>
        /// <value>The name of the ID column.</value>
        public string ItemID_Name
        {
            get { return ""; }
        }
        
        /// <summary>
        /// Gets the name of the description column.
        /// </summary>
        /// <value>The name of the description column.</value>
        public string ItemName_Description
        {
            get { return ""; }
        }
        #endregion
    }
}
