/*
 * JSON-serialized task result recording the unsent count at start and the number enqueued;
 * AgentIsNull is the failure result code.
 */
using Obrovio.Common;
using Obrovio.Common.Tasks;

namespace Evvitor.Agent.Tasks.ApiEnqueueUnsent
{
    public class ApiEnqueueUnsentResult : ITaskDescriptor
    {
        public string SerializeToString()
        {
            return JSONHelper.Serialize(this);
        }

        public bool IsValid { get; }

        public const int AgentIsNull = -2;
        
        public int InitialUnsentCount { get; set; }

        public int EnqueuedCount { get; set; }
    }
}
