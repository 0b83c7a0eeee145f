/*
 * Enqueues every unsent alarm from the agent's data layer onto its API send queue, reading them in
 * batches of the configured size. Paging starts after the last alarm Id the queue reports. It
 * moves forward by the highest Id of each batch until a batch comes back empty.
 */
using Microsoft.AspNetCore.Mvc;
using Evvitor.Agent.Tasks.ApiEnqueueUnsent;
using Obrovio.Common;
using Obrovio.Common.Tasks;

namespace Evvitor.Agent.Tasks.ApiEnqueueUnsentAlarmy;

public class ApiEnqueueUnsentAlarmyTask : ITask
{
    private readonly IAgent agent;
    private ApiEnqueueUnsentResult result = null!;

    public ApiEnqueueUnsentAlarmyTask(IAgent agent)
    {
        this.agent = agent;
    }

    public void Init(TaskExecutionContext context)
    {
    }

    public TaskResult ExecuteTask(TaskExecutionContext context)
    {
        return this.ExecuteTask(context.TaskParameters as ApiEnqueueUnsentParameters);
    }

    public TaskResult ExecuteTask(ApiEnqueueUnsentParameters parameters)
    {
        this.result = new ApiEnqueueUnsentResult();

        if (this.agent == null)
        {
            // Code -2 reports a missing agent; nothing is read or enqueued.
            return new TaskResult(false, -2, this.result);
        }

        // Counted before anything is enqueued, so it can be compared with EnqueuedCount
        // afterwards.
        this.result.InitialUnsentCount = this.agent.AgentDAL.Alarmy_GetUnsentCount();

        var lastKnownAlarmId = this.agent.ApiSendQueue.GetLastKnownAlarmId();
        while (true)
        {
            var unsent = this.agent.AgentDAL.Alarmy_GetUnsent(parameters.BatchSize, lastKnownAlarmId);
            if (unsent.Length == 0)
            {
                break;
            }

            // The next page starts after the largest Id in this batch, whatever order the batch
            // came in. For example, Ids 5, 9, 7 give 9.
            lastKnownAlarmId = unsent.OrderByDescending(b => b.Id).First().Id;

            for (int i = 0; i < unsent.Length; i++)
            {
                var Alarm = unsent[i].ToEvvitorModel();
                this.agent.ApiSendQueue.Enqueue(Alarm);
                this.result.EnqueuedCount++;
            }
        }

        return new TaskResult(true, 1, this.result);
    }

    public void OnTaskSuccess(TaskExecutionContext context)
    {
    }

    public void OnTaskFailure(TaskExecutionContext context)
    {
    }

    public TaskResult OnChildTasksResult(TaskExecutionContext context, bool allChildTasksCompletedSuccessully)
    {
        return new TaskResult(allChildTasksCompletedSuccessully);
    }
}
