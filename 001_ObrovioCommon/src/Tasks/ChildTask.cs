/*
 * Pairs a task record with the execution context that started it and, once it is assigned, the
 * child's own context, from which the child's result is read.
 */
using Obrovio.Common.Tasks.DAL;

namespace Obrovio.Common.Tasks
{
    public class ChildTask
    {
        internal ChildTask(Task task, TaskExecutionContext parentExecutionContext)
        {
            Task = task;
            ParentExecutionContext = parentExecutionContext;
        }

        public Task Task { get; private set; }

        public TaskExecutionContext ParentExecutionContext { get; private set; }

        public TaskExecutionContext ExecutionContext { get; internal set; }

        public TaskResult Result
        {
            get
            {
                // Until the child's own context is set, an empty result is returned, which prints
                // as "???".
                if (ExecutionContext != null)
                    return ExecutionContext.TaskResult;

                return new TaskResult();
            }
        }

        public override string ToString()
        {
            return $"{Task} - {Result}";
        }
    }
}
