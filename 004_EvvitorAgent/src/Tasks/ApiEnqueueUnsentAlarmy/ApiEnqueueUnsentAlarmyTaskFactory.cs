/*
 * Creates alarm enqueue tasks along with their parameter and result descriptors. The agent lives
 * in a static field shared by all factory instances, so SetAgent must run before GetTask.
 * Otherwise the task gets a null agent and returns code -2.
 */
using Evvitor.Agent.Tasks.ApiEnqueueUnsent;
using Obrovio.Common;
using Obrovio.Common.Tasks;

namespace Evvitor.Agent.Tasks.ApiEnqueueUnsentAlarmy;

public class ApiEnqueueUnsentAlarmyTaskFactory : ITaskFactory
{
    private static IAgent? agent;

    public static void SetAgent(IAgent agent)
    {
        ApiEnqueueUnsentAlarmyTaskFactory.agent = agent;
    }

    public ITask GetTask(TaskExecutionContext executionContext)
    {
        return new ApiEnqueueUnsentAlarmyTask(agent!);
    }

    public ITaskDescriptor GetTaskParametersDescriptor(string taskDescriptionStr)
    {
        return new ApiEnqueueUnsentParameters(taskDescriptionStr);
    }

    public ITaskDescriptor GetTaskResultDescriptor(string taskDescriptionStr)
    {
        // A null or empty string yields a fresh result object; anything else is deserialized from
        // JSON.
        if (!string.IsNullOrEmpty(taskDescriptionStr))
        {
            return JSONHelper.Deserialize<ApiEnqueueUnsentResult>(taskDescriptionStr);
        }
        else
        {
            return new ApiEnqueueUnsentResult();
        }
    }

    public ITaskDescriptor GetTotalTaskResultDescriptor(string taskDescriptionStr)
    {
        // The total result is kept as the raw string, unparsed.
        return new DefaultStringDescriptor(taskDescriptionStr);
    }
}
