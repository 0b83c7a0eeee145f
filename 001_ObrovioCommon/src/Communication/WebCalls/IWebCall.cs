/*
 * A single disposable web call that is prepared from a WebRequestInfo, run synchronously or as a
 * Task, and turned into a response when an exception occurs. Its Response event uses the
 * three-argument WebResponseEventHandler delegate.
 */
using System;
using System.Threading.Tasks;

namespace Obrovio.Common.Communication.WebCalls
{
    public interface IWebCall: IDisposable
    {
        event EventHandler<WebRequestEventArgs> Request;
        event WebResponseEventHandler<WebResponseEventArgs> Response;

        void Prepare(WebRequestInfo info);
        WebResponseInfo GetResponse(WebRequestInfo info);
        WebResponseInfo OnResponseException(WebRequestInfo info, Exception ex);
        Task<WebResponseInfo> GetResponseAsync(WebRequestInfo info);
    }
}
