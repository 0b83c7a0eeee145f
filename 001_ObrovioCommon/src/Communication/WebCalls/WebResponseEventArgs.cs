/*
 * Event data for a web call's Response event, carrying the response, the request that produced it
 * and the web call object.
 */
using System;

namespace Obrovio.Common.Communication.WebCalls
{
    public class WebResponseEventArgs : EventArgs
    {
        public WebResponseEventArgs(WebResponseInfo responseInfo, WebRequestInfo requestInfo, IWebCall webCallObject)
        {
            this.RequestInfo = requestInfo;
            this.ResponseInfo = responseInfo;
            this.WebCallObject = webCallObject;
        }

        public WebRequestInfo RequestInfo { get; private set; }
        public WebResponseInfo ResponseInfo { get; private set; }
        public IWebCall WebCallObject { get; private set; }
    }
}
