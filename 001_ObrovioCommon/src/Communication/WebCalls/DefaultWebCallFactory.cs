/*
 * Creates a new DefaultWebCall for any URL and forwards its Request and Response events to the
 * factory's own events, so subscribers to the factory see every call it hands out.
 * DisposeWebCallObject unhooks those forwarders.
 */
using System;

namespace Obrovio.Common.Communication.WebCalls
{
    public class DefaultWebCallFactory : IIWebCallFactory
    {
        public event EventHandler<WebRequestEventArgs> Request;

        public event EventHandler<WebResponseEventArgs> Response;

        /// <summary>
        /// Accepts every URL and queue name.
        /// </summary>
        public bool CanServeEndpoint(string url, string queueName)
        {
            return true;
        }

        public IWebCall GetWebCallObject(string url)
        {
            IWebCall webCall = new DefaultWebCall();
            webCall.Request += webCall_Request;
            webCall.Response += webCall_Response;
            return webCall;
        }

        public void DisposeWebCallObject(IWebCall webCallObject)
        {
            // A null object is ignored.
            if (webCallObject != null)
            {
                webCallObject.Request -= webCall_Request;
                webCallObject.Response -= webCall_Response;
            }
        }

        private void webCall_Response(object sender, WebResponseEventArgs e, object data = null)
        {
            if (Response != null)
                Response(sender, e);
        }

        private void webCall_Request(object sender, WebRequestEventArgs e)
        {
            if (Request != null)
                Request(sender, e);
        }
    }
}
