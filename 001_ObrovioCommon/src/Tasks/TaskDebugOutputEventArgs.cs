using System;

namespace Obrovio.Common.Tasks
{
    /// <summary>
    /// Informacje o wyjściu diagnostycznym.
    /// </summary>
    public class TaskDebugOutputEventArgs : EventArgs
    {
        /// <summary>
        /// Data generacji informacji.
        /// </summary>
        public DateTime Date { get; private set; }
        /// <summary>
        /// Kontekst zadania, w którym wygenerowana została informacja.
        /// </summary>
        public TaskExecutionContext Context { get; private set; }
        /// <summary>
        /// Linijki informacji diagnostycznej.
        /// </summary>
        public string[] OutputLines { get; private set; }

        /// <summary>
        /// Inicjalizuje nowy obiekt <see cref="TaskDebugOutputEventArgs"/>.
        /// </summary>
        /// <param name="taskContext">Kontekst zadania.</param>
        /// <param name="outputLines">Linijki informacji.</param>
        internal TaskDebugOutputEventArgs(TaskExecutionContext taskContext, string[] outputLines)
        {
            // Local time at the moment the arguments are created, not at the moment a handler
            // reads them.
            Date = DateTime.Now;
            Context = taskContext;
            // Keeps the caller's array, so later changes to that array are seen by handlers.
            OutputLines = outputLines;
        }

        /// <summary>
        /// Wraps a single line so that handlers always read OutputLines as an array.
        /// </summary>
        internal TaskDebugOutputEventArgs(TaskExecutionContext taskContext, string line)
        {
            Date = DateTime.Now;
            Context = taskContext;
            OutputLines = new[] { line };
        }
        public override string ToString()
        {
            return base.ToString();

        }
    }
}
