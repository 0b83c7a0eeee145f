using System;
using Obrovio.Common.Tasks.DAL;
using Obrovio.Common.Security.Auditing;

namespace Obrovio.Common.Tasks
{
    /// <summary>
    /// Informacje o błędzie w wykonaniu zadania.
    /// </summary>
    public class TaskErrorEventArgs : TaskEventEventArgs
    {
        /// <summary>
        /// Wyjątek, który spowodował wystąpienie błędu.
        /// </summary>
        public Exception Exception { get; private set; }
        /// <summary>
        /// Zawiera opcjonalny wpis do systemu audytu.
        /// </summary>
        public AuditEntry AuditEntry { get; private set; }

        /// <summary>
        /// Inicjalizuje nową instancję obiektu <see cref="TaskErrorEventArgs"/>.
        /// </summary>
        /// <param name="ex">Wyjątek, który spowodował wystąpienie błędu.</param>
        /// <param name="ae">Wpis do systemu audytu.</param>
        /// <param name="task">Zadanie.</param>
        /// <param name="context">Kontekst zadania.</param>
        public TaskErrorEventArgs(Exception ex, AuditEntry ae, Task task, TaskExecutionContext context)
            : base(task, context)
        {
            // The audit entry may be null, since it is optional.
            AuditEntry = ae;
            Exception = ex;
        }
    }
}
