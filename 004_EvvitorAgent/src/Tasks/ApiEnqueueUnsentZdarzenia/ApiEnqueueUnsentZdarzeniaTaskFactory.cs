/*
 * Builds ApiEnqueueUnsentZdarzeniaTask instances with the same parameter and result descriptor
 * types that the alarm factory uses. Its static agent field is separate from the alarm factory's,
 * so this factory's own SetAgent must be called before GetTask hands the agent to a new task.
 */
using Evvitor.Agent.Tasks.ApiEnqueueUnsent;
using Obrovio.Common;
using Obrovio.Common.Tasks;

namespace Evvitor.Agent.Tasks.ApiEnqueueUnsentZdarzenia;

public class ApiEnqueueUnsentZdarzeniaTaskFactory : ITaskFactory
{
    private static IAgent? agent;

    public static void SetAgent(IAgent agent)
    {
        ApiEnqueueUnsentZdarzeniaTaskFactory.agent = agent;
    }

    public ITask GetTask(TaskExecutionContext executionContext)
    {
        return new ApiEnqueueUnsentZdarzeniaTask(agent!);
    }

    public ITaskDescriptor GetTaskParametersDescriptor(string taskDescriptionStr)
    {
        return new ApiEnqueueUnsentParameters(taskDescriptionStr);
    }

    public ITaskDescriptor GetTaskResultDescriptor(string taskDescriptionStr)
    {
        // An empty or missing string gives a new result object; anything else is read as JSON.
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
        // The total result stays the raw string wrapped in a default descriptor.
        return new DefaultStringDescriptor(taskDescriptionStr);
    }
}
