using System;

namespace Obrovio.Common.Security.Auditing
{
    /// <summary>
    /// This class represents the event args to the OnAuditEntryLog event handler
    /// </summary>
    public class AuditEntryEventArgs : EventArgs
    {
        /// <summary>
        /// The Audit that's being logged
        /// </summary>
        public AuditEntry AuditEntry
        {
            get;
            private set;
        }
        /// <summary>
        /// Cancel logging the audit to storage
        /// </summary>
        public bool CancelEntry
        {
            // A handler sets this to true to skip the database write. A cancelled entry is not put
            // back in the queue.
            get;
            set;
        }

        internal AuditEntryEventArgs(AuditEntry AuditEntry)
        {
            this.AuditEntry = AuditEntry;
            CancelEntry = false;
        }
    }
}
