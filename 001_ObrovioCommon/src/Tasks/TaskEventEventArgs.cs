using System;
using Obrovio.Common.Tasks.DAL;

namespace Obrovio.Common.Tasks
{
    /// <summary>
    /// Informacje o zdarzeniu związane z zadaniem.
    /// </summary>
    public class TaskEventEventArgs : EventArgs
    {
        /// <summary>
        /// Zadanie, którego dotyczy zdarzenie.
        /// </summary>
        public Task Task { get; private set; }
        /// <summary>
        /// Kontekst zadania.
        /// </summary>
        public TaskExecutionContext Context { get; private set; }

        internal TaskEventEventArgs(Task task, TaskExecutionContext context)
        {
            // Falls back to the context's task when no task is given; both null leave Task null.
            Task = task != null ? task : context != null ? context.Task : null;
            Context = context;
        }
    }
}
