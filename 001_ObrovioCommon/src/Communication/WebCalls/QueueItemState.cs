/*
 * Holds a queued call's id, queue name and state object, settable only within this assembly.
 */
namespace Obrovio.Common.Communication.WebCalls
{
    public class QueueItemState
    {
        public int? CallId { get; internal set; }

        public string QueueName { get; internal set; }

        public object ObjectState { get; internal set; }
    }
}
