/*
 * Base for task engines. Init stores the context. ExecuteTask runs the subclass's
 * ExecuteTaskInternal and wraps its integer code in a TaskResult. The virtual hooks supply default
 * child, failure and success handling. Parameters and result descriptors are read from the stored
 * context, so Init must run before ExecuteTask or any of these properties.
 */
using System;

namespace Obrovio.Common.Tasks
{
    public abstract class TaskBase<T_ParamDescriptor,T_ResultDescriptor,T_TotalResultDescriptor>: ITask, IDisposable
        where T_ParamDescriptor : ITaskDescriptor
        where T_ResultDescriptor : ITaskDescriptor,new()
        where T_TotalResultDescriptor: ITaskDescriptor, new()
    {
        /// <summary>
        /// Zawiera informacje o bieżącym zadaniu.
        /// </summary>
        protected TaskExecutionContext Context;

        private T_ResultDescriptor taskResult;
        private T_TotalResultDescriptor totalTaskResult;

        /// <summary>
        /// Zawiera parametry przekazane do zadania.
        /// </summary>
        protected T_ParamDescriptor TaskParameters { get { return (T_ParamDescriptor)Context.TaskParameters; } }

        /// <summary>
        /// Zawiera informacje o wyniku zadania.
        /// </summary>
        protected T_ResultDescriptor TaskResult
        {
            get
            {
                // Read lazily from the context's result the first time it is needed. A null
                // descriptor there is replaced by a fresh instance, and a descriptor of another
                // type makes the cast throw.
                if (taskResult == null)
                {
                    taskResult = (T_ResultDescriptor)Context.TaskResult.ResultDescription;
                    if (taskResult == null)
                        taskResult = new T_ResultDescriptor();
                }

                return taskResult;
            }
            set { taskResult = value; }
        }

        protected T_TotalResultDescriptor TotalTaskResult
        {
            get
            {
                // Same lazy lookup as TaskResult, but it reads the context's total result.
                if (totalTaskResult == null)
                {
                    totalTaskResult = (T_TotalResultDescriptor)Context.TotalTaskResult.ResultDescription;
                    if (totalTaskResult == null)
                        totalTaskResult = new T_TotalResultDescriptor();
                }

                return totalTaskResult;
            }
            set { totalTaskResult = value; }
        }

        protected bool IsInitialized { get { return Context.TaskInitialized; } }

        public void Init(TaskExecutionContext context)
        {
            this.Context = context;
            InitInternal(context);
        }

        protected virtual void InitInternal(TaskExecutionContext context)
        {
        }

        protected abstract int ExecuteTaskInternal(TaskExecutionContext context);

        public TaskResult ExecuteTask(TaskExecutionContext context)
        {
            // Any positive code counts as success: 1 gives Result true, while 0 or -1 give false.
            // A code of 2 is also a success here, whereas the TaskResult(int) constructor accepts
            // only ResultOk.
            int tr = ExecuteTaskInternal(context);
            bool trb =tr > 0;
            return new TaskResult(trb, tr, TaskResult);
        }

        /// <summary>
        /// By default the parent's result is just whether every child succeeded, with code 1 or 0.
        /// </summary>
        public virtual TaskResult OnChildTasksResult(TaskExecutionContext context, bool allChildTasksCompletedSuccessully)
        {
            return new TaskResult(allChildTasksCompletedSuccessully);
        }

        public virtual void OnTaskFailure(TaskExecutionContext context)
        {
        }

        public virtual void OnTaskSuccess(TaskExecutionContext context)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
