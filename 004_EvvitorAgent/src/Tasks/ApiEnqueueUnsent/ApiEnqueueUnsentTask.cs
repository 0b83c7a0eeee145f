/*
 * Moves unsent OdczytSterownika rows from the database into agent.ApiSendQueue in batches of
 * parameters.BatchSize. The first fetch is filtered by the last id the queue already knows. Each
 * row is converted to the model type, passed through SetMinMaxAndOffsetChannelConfigs with
 * UstawieniaMałże loaded once per run, and enqueued. Paging advances to the highest id in each
 * batch, and the loop ends when a batch is empty or the queue reports full.
 */
using System.Linq;
using Evvitor.Model;
using Evvitor.Agent.DAL.Model;
using Obrovio.Common.Tasks;
using Evvitor.Agent.Tasks;

namespace Evvitor.Agent.Tasks.ApiEnqueueUnsent
{
    public class ApiEnqueueUnsentTask : ITask
    {
        private readonly IAgent agent;
        private ApiEnqueueUnsentResult result;

        public ApiEnqueueUnsentTask(IAgent agent)
        {
            this.agent = agent;
        }

        public void Init(TaskExecutionContext context) { }

        public TaskResult ExecuteTask(TaskExecutionContext context)
        {
            return ExecuteTask(context.TaskParameters as ApiEnqueueUnsentParameters);
        }

        public TaskResult ExecuteTask(ApiEnqueueUnsentParameters parameters)
        {
            result = new ApiEnqueueUnsentResult();
            
            // Result code -2 (AgentIsNull) is returned when the factory was never given an agent
            // through SetAgent.
            if(agent == null)
            {
                return new TaskResult(result: false, resultCode: ApiEnqueueUnsentResult.AgentIsNull, result);
            }

            result.InitialUnsentCount = agent.OdczytyDAL.Odczyty_GetUnsentCount();

            Evvitor.Agent.DAL.Model.OdczytSterownika[] unsentBatchDAL;
            // The queue's last known id seeds the lastKnownId filter for the first batch.
            long lastKnownIdFromQueue = agent.ApiSendQueue.GetLastKnownOdczytId();
            // Loaded once per run, so settings changed during the loop take effect only on the
            // next run.
            UstawieniaMałże[] ustawieniaMałże = agent.AgentDAL.UstawieniaMałże_Get();

            do
            {
                // A batch is still fetched when the queue is already full; it is not enqueued, and
                // those rows stay for a later pass.
                unsentBatchDAL = agent.OdczytyDAL.Odczyty_GetUnsent(parameters.BatchSize, lastKnownId: lastKnownIdFromQueue);
                // Once the queue is full the pass ends; the readings left in the database are
                // enqueued by a later pass.
                if (!agent.IsOdczytyQueueFull)
                {
                    // The highest id, not the last row's id, seeds the next fetch: a batch with
                    // ids 11, 15 and 12 moves lastKnownIdFromQueue to 15.
                    if (unsentBatchDAL.Length > 0)
                    {
                        // przypisujemy lastKnownIdFromQueue aby pobrać kolejną paczkę, które jeszcze nie były pobirane w pętli
                        lastKnownIdFromQueue = unsentBatchDAL
                            .OrderByDescending(b => b.Id)
                            .First().Id;

                        // Fullness is checked only between batches, so the whole batch is enqueued
                        // even if the queue fills partway through it.
                        for (int i = 0; i < unsentBatchDAL.Length; i++)
                        {
                            Evvitor.Model.OdczytSterownika unsentModel = new Evvitor.Model.OdczytSterownika();
                            ModelExt.FromOdczytSterownikaModel(unsentModel, unsentBatchDAL[i]);

                            unsentModel.SetMinMaxAndOffsetChannelConfigs(ustawieniaMałże);

                            agent.ApiSendQueue.Enqueue(unsentModel);
                            result.EnqueuedCount += 1;
                        }
                    }
                }
            } while (unsentBatchDAL.Length > 0 && !agent.IsOdczytyQueueFull);
            
            // Result code 1 is returned even when nothing was enqueued.
            return new TaskResult(result: true, resultCode: 1, result);
        }

        public void OnTaskSuccess(TaskExecutionContext context) { }
        public void OnTaskFailure(TaskExecutionContext context) { }
        /// <summary>
        /// Passes the child-task flag straight through.
        /// </summary>
        public TaskResult OnChildTasksResult(TaskExecutionContext context, bool allChildTasksCompletedSuccessully)
        {
            return new TaskResult(allChildTasksCompletedSuccessully);
        }
    }
}
