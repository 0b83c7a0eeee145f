/*
 * Receiver for web request events, in the same sender/event-args form as EventHandler.
 */
namespace Obrovio.Common.Communication.WebCalls
{
    public interface IWebRequestEventHandler
    {
        void OnWebRequest(object sender, WebRequestEventArgs eventArgs);
    }
}
