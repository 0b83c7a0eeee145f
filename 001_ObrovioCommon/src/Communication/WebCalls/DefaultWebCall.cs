/*
 * Sends one HTTP call synchronously with HttpWebRequest and returns the result as a
 * WebResponseInfo. GetResponse builds the request and copies the headers onto it. It then raises
 * Request, copies the headers again, writes the body, and reads the status, headers, final URL and
 * body before raising Response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Obrovio.Common.Communication.WebCalls
{
    public class DefaultWebCall : IWebCall, IDisposable
    {
        /// <summary>
        /// Holds the request of the latest GetResponse call; the header helpers read it, so
        /// GetResponse must create it before any header is set.
        /// </summary>
        private HttpWebRequest webRequest = null;

        #region Headers used -> Content-Type / Content-Length / Accept

        const string C_ContentType = "Content-Type";
        const string C_ContentLength = "Content-Length";
        const string C_Accept = "Accept";

        #endregion

        #region IWebCall

        public event EventHandler<WebRequestEventArgs> Request;

        public event WebResponseEventHandler<WebResponseEventArgs> Response;

        public void Prepare(WebRequestInfo info)
        {
            
        }

        /// <summary>
        /// Applies the three known headers through typed properties, then copies every other
        /// header. Running it twice leaves properties that already hold the header value unchanged.
        /// </summary>
        void SetWebRequestHeaders(WebRequestInfo info)
        {
            //known and well-formed headers

            SetWebRequestPropertyFromHeader(webRequest, info.Headers, C_ContentType, (r,p)=>r.ContentType= p, (r,p)=>r.ContentType==p);
            SetWebRequestPropertyFromHeader(webRequest, info.Headers, C_Accept, (r, p) => r.Accept = p, (r, p) => r.Accept == p);
            // A Content-Length value that is not a whole number makes Int64.Parse throw, both in
            // the check and in the setter.
            SetWebRequestPropertyFromHeader(webRequest, info.Headers, C_ContentLength, (r, p) => r.ContentLength = Int64.Parse(p), (r, p) => r.ContentLength == Int64.Parse(p));

            //the rest of the headers
            foreach (var header in info.Headers.Where(h => String.Compare(h.Key, C_ContentType, StringComparison.InvariantCultureIgnoreCase) != 0 &&
                String.Compare(h.Key, C_Accept, StringComparison.InvariantCultureIgnoreCase) != 0 && 
                String.Compare(h.Key, C_ContentLength, StringComparison.InvariantCultureIgnoreCase) != 0))
            {
                // HttpWebRequest rejects these headers through its Headers indexer, so they go to
                // their own properties and are skipped here.
                if (!SetRestrictedHeader(header.Key, header.Value))
                    webRequest.Headers[header.Key] = header.Value;
            }
        }

        private bool SetRestrictedHeader(string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "user-agent": webRequest.UserAgent = value; return true;
                case "host": webRequest.Host = value; return true;
                case "referer": webRequest.Referer = value; return true;
                default: return false;
            }
        }

        /// <summary>
        /// The second comparison confirms that a header with this name was found, and the setter
        /// runs only when the request property differs from its value.
        /// </summary>
        void SetWebRequestPropertyFromHeader(HttpWebRequest request, WebHeadersCollection headers,string headerName, Action<HttpWebRequest, string> setPropertyAction, Func<HttpWebRequest, string, bool> isEqualPropertyAction)
        {
            var hdr = headers.FirstOrDefault(h => String.Compare(h.Key, headerName, StringComparison.InvariantCultureIgnoreCase) == 0);
            if (String.Compare(hdr.Key, headerName, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (!isEqualPropertyAction.Invoke(request, hdr.Value))
                {
                    setPropertyAction.Invoke(request, hdr.Value);
                }
            }
        }

        public WebResponseInfo GetResponse(WebRequestInfo info)
        {
            webRequest = WebRequest.CreateHttp(info.Url);
            webRequest.Method = info.Method.ToString();
            SetWebRequestHeaders(info);

            // Handlers receive the request info and this call object before anything is sent.
            if (Request !=null)
                Request(this, new WebRequestEventArgs(info, this));

            // Headers are applied again so that header changes made by Request handlers reach the
            // outgoing request.
            SetWebRequestHeaders(info); 
            
            // Without a body no request stream is opened; the text is sent as UTF-8 bytes.
            if (!String.IsNullOrEmpty(info.RequestBody))
            {
                var requestStream = webRequest.GetRequestStream();
                var rqBodyAsBytes = Encoding.UTF8.GetBytes(info.RequestBody);
                requestStream.Write(rqBodyAsBytes, 0, rqBodyAsBytes.Length);
            }

            WebResponseInfo respInfo = new WebResponseInfo();
            respInfo.Created = DateTime.Now;

            using (var response = webRequest.GetResponse() as HttpWebResponse)
            {
                foreach (string headerKey in response.Headers.Keys)
                    respInfo.Headers.Add(headerKey, response.Headers[headerKey]);
                respInfo.ResponseCode = (int)response.StatusCode;
                // Records the final response URI, which differs from info.Url after a followed
                // redirect; the body below is decoded as UTF-8 whatever charset the response
                // declares.
                respInfo.Url = response.ResponseUri.ToString();
                using (MemoryStream respMs = new MemoryStream())
                {
                    using (var respStream = response.GetResponseStream())
                    {
                        respStream.CopyTo(respMs);
                        respInfo.ResponseBody = Encoding.UTF8.GetString(respMs.ToArray());
                    }
                }
            }

            OnResponse(respInfo, info);

            return respInfo;
        }

        public System.Threading.Tasks.Task<WebResponseInfo> GetResponseAsync(WebRequestInfo info)
        {
            return System.Threading.Tasks.Task.Run(() => GetResponse(info));
        }

        public void Dispose()
        {
        }

        public virtual WebResponseInfo OnResponseException(WebRequestInfo info, Exception ex)
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Raised only after the response has been fully read.
        /// </summary>
        protected virtual void OnResponse(WebResponseInfo responseInfo, WebRequestInfo info)
        {
            if (Response != null)
            {
                Response(this, new WebResponseEventArgs(responseInfo, info, this));
            }
        }
    }
}
