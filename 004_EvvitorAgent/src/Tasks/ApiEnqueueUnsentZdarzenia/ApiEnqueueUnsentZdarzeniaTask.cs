/*
 * Copies unsent Zdarzenie rows from AgentDAL into agent.ApiSendQueue, reusing the ApiEnqueueUnsent
 * parameter and result types. Batches of parameters.BatchSize are fetched starting from the
 * queue's last known Zdarzenie id. Each row is converted with ToEvvitorModel and enqueued, and
 * paging moves to the highest id in each batch. The loop checks no queue-capacity flag, so it runs
 * until a fetch returns an empty batch.
 */
using System.Linq;
using Evvitor.Model;
using Evvitor.Agent.DAL.Model;
using Obrovio.Common.Tasks;

namespace Evvitor.Agent.Tasks.ApiEnqueueUnsentZdarzenia
{
    public class ApiEnqueueUnsentZdarzeniaTask : ITask
    {
        private readonly IAgent agent;
        private ApiEnqueueUnsent.ApiEnqueueUnsentResult result;

        public ApiEnqueueUnsentZdarzeniaTask(IAgent agent)
        {
            this.agent = agent;
        }

        public void Init(TaskExecutionContext context) { }

        public TaskResult ExecuteTask(TaskExecutionContext context)
        {
            return ExecuteTask(context.TaskParameters as ApiEnqueueUnsent.ApiEnqueueUnsentParameters);
        }

        public TaskResult ExecuteTask(ApiEnqueueUnsent.ApiEnqueueUnsentParameters parameters)
        {
            result = new ApiEnqueueUnsent.ApiEnqueueUnsentResult();

            if(agent == null)
            {
                // Uses the same AgentIsNull code (-2) as the OdczytSterownika task.
                return new TaskResult(result: false, resultCode: ApiEnqueueUnsent.ApiEnqueueUnsentResult.AgentIsNull, result);
            }

            result.InitialUnsentCount = agent.AgentDAL.Zdarzenia_GetUnsentCount();

            Evvitor.Agent.DAL.Model.Zdarzenie[] unsentBatch;
            // Seeds the lastKnownId filter for the first fetch, so paging starts from what the
            // queue already reports.
            long lastKnownIdFromQueue = agent.ApiSendQueue.GetLastKnownZdarzenieId();

            do
            {
                unsentBatch = agent.AgentDAL.Zdarzenia_GetUnsent(parameters.BatchSize, lastKnownId: lastKnownIdFromQueue);
                // Only the largest id matters for the next fetch: a batch with ids 7, 9 and 8
                // moves lastKnownIdFromQueue to 9.
                if (unsentBatch.Length > 0)
                {
                    // przypisujemy lastKnownIdFromQueue aby pobrać kolejną paczkę, które jeszcze nie były pobirane w pętli
                    lastKnownIdFromQueue = unsentBatch
                        .OrderByDescending(b => b.Id)
                        .First().Id;

                    for (int i = 0; i < unsentBatch.Length; i++)
                    {
                        // Unlike the OdczytSterownika task, no channel settings are applied before
                        // enqueueing.
                        Evvitor.Model.Zdarzenie unsentModel = unsentBatch[i].ToEvvitorModel();
                        agent.ApiSendQueue.Enqueue(unsentModel);
                        result.EnqueuedCount += 1;
                    }
                }
            } while (unsentBatch.Length > 0);
            
            // Returns code 1 however many items were enqueued, including zero.
            return new TaskResult(result: true, resultCode: 1, result);
        }

        public void OnTaskSuccess(TaskExecutionContext context) { }
        public void OnTaskFailure(TaskExecutionContext context) { }
        public TaskResult OnChildTasksResult(TaskExecutionContext context, bool allChildTasksCompletedSuccessully)
        {
            return new TaskResult(allChildTasksCompletedSuccessully);
        }
    }
}
