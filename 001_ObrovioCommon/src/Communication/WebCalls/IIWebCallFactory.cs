/*
 * A source of IWebCall objects: it reports whether it can serve a URL and queue name, hands out a
 * call object for a URL, takes it back for disposal, and exposes request and response events.
 */
using System;

namespace Obrovio.Common.Communication.WebCalls
{
    public interface IIWebCallFactory
    {
        event EventHandler<WebRequestEventArgs> Request;
        event EventHandler<WebResponseEventArgs> Response;

        bool CanServeEndpoint(string url, string queueName);

        IWebCall GetWebCallObject(string url);

	    void DisposeWebCallObject(IWebCall webCallObject);

    }
}
