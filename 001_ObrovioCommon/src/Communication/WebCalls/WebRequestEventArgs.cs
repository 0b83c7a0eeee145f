/*
 * Event data for a web call's Request event, pairing the request with the web call object that
 * sends it.
 */
using System;

namespace Obrovio.Common.Communication.WebCalls
{
    public class WebRequestEventArgs : EventArgs
    {
        public WebRequestEventArgs(WebRequestInfo requestInfo, IWebCall webCallObject)
        {
            this.RequestInfo = requestInfo;
            this.WebCallObject = webCallObject;
        }

        public WebRequestInfo RequestInfo { get; private set; }
        public IWebCall WebCallObject { get; private set; }
    }
}
