/*
 * A receiver of web response events and the generic WebResponseEventHandler delegate. Both take an
 * extra data argument that defaults to null when a caller leaves it out.
 */
namespace Obrovio.Common.Communication.WebCalls
{
    public interface IWebResponseEventHandler
    {
        void OnWebReResponse(object sender, WebResponseEventArgs eventArgs, object data = null);
    }

    public delegate void WebResponseEventHandler<TEventArgs>(object sender, TEventArgs e, object data = null);
}
