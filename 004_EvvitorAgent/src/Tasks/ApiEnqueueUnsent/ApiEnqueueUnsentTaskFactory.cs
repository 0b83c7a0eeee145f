/*
 * Creates ApiEnqueueUnsentTask instances for the task framework and parses their descriptors. The
 * agent is a static field set through SetAgent and handed to every task created afterwards, so
 * SetAgent must run first or tasks end with AgentIsNull. Result text is read as JSON, and an empty
 * string gives a blank result.
 */
using Obrovio.Common;
using Obrovio.Common.Tasks;
using Evvitor.Agent.Tasks;

namespace Evvitor.Agent.Tasks.ApiEnqueueUnsent
{
    public class ApiEnqueueUnsentTaskFactory : ITaskFactory
    {
        private static IAgent agent;
        public static void SetAgent(IAgent agent) => ApiEnqueueUnsentTaskFactory.agent = agent;

        public ApiEnqueueUnsentTaskFactory() { }

        public ITask GetTask(TaskExecutionContext executionContext)
        {
            return new ApiEnqueueUnsentTask(agent);
        }

        public ITaskDescriptor GetTaskParametersDescriptor(string taskDescriptionStr)
        {
            // Returns an invalid descriptor for empty text or text without the EnqUnsent prefix
            // instead of throwing.
            return new ApiEnqueueUnsentParameters(taskDescriptionStr);
        }

        public ITaskDescriptor GetTaskResultDescriptor(string taskDescriptionStr)
        {
            if (!string.IsNullOrEmpty(taskDescriptionStr))
            {
                return JSONHelper.Deserialize<ApiEnqueueUnsentResult>(taskDescriptionStr);
            }
            return new ApiEnqueueUnsentResult();
        }

        public ITaskDescriptor GetTotalTaskResultDescriptor(string taskDescriptionStr)
        {
            return new DefaultStringDescriptor(taskDescriptionStr);
        }
    }
}
