using Obrovio.Common.Tasks.DAL;

namespace Obrovio.Common.Tasks
{
    /// <summary>
    /// Informacje o zdarzeniu związane z zadaniem.
    /// </summary>
    public class TaskCancelEventEventArgs : TaskEventEventArgs
    {
        /// <summary>
        /// Informuje, czy operacja powinna zostać anulowana.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Inicjalizuje nową instancję klasy <see cref="TaskCancelEventEventArgs"/>.
        /// </summary>
        /// <param name="task">Zadanie.</param>
        /// <param name="context">Kontekst zadania.</param>
        public TaskCancelEventEventArgs(Task task, TaskExecutionContext context)
            : base(task, context)
        {
            // Handlers set Cancel to true to ask for the operation to be stopped.
            Cancel = false;
        }
    }
}
