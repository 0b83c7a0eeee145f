/*
 * Carries the outcome of an operation: a success flag, an optional returned id and audit entries.
 * The copy constructors combine results by ANDing the flags, keeping the first id that is set and
 * uniting the entry arrays. Implicit conversions let a Status be used directly as a bool or an id.
 */
using Obrovio.Common.Security.Auditing;
using System;
using System.Linq;
using System.Diagnostics;

namespace Obrovio.Common {
public struct Status {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool value;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AuditEntry[]? entries;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? returningId;
        /// <summary>
        /// Readonly and set only by constructors, so default(Status) reports IsEmpty true, while
        /// every constructor here marks the value non-empty.
        /// </summary>
        private readonly bool isNotEmpty;

        public bool Value { get => value; private set => this.value = value; }
        public AuditEntry[]? LogEntries { get => entries; private set => entries = value; }
        public int? ReturningId { get => returningId; private set => returningId = value; }
        public bool IsEmpty {
            get {
                return !isNotEmpty;
            }
        }

        /// <summary>
        /// Passing null explicitly for the params argument leaves LogEntries null, a case the
        /// merging constructors and GetResultingDescriptions handle.
        /// </summary>
        public Status(bool value, int? returningId, params AuditEntry[] entries) : this() {
            isNotEmpty = true;
            this.Value = value;
            this.ReturningId = returningId;
            this.LogEntries = entries;
        }

        public Status(bool value, int? returningId) : this() {
            isNotEmpty = true;
            this.Value = value;
            this.ReturningId = returningId;
            this.LogEntries = new AuditEntry[0];
        }

        public Status(bool value, params AuditEntry[] entries) : this() {
            isNotEmpty = true;
            this.Value = value;
            this.ReturningId = null;
            this.LogEntries = entries;
        }

        public Status(bool value) : this() {
            isNotEmpty = true;
            this.Value = value;
            this.ReturningId = null;
            this.LogEntries = new AuditEntry[0];
        }

        /// <summary>
        /// The new entries come first and the older status's entries follow; Union drops any entry
        /// equal to an earlier one. Example: a status with true and id 5, merged with true and a
        /// null id, gives Value true and id 5.
        /// </summary>
        internal Status(Status status, bool value, int? returningId, params AuditEntry[] entries) : this() {
            isNotEmpty = true;
            this.Value = value && status.Value;
            this.ReturningId = returningId.HasValue ? returningId : status.ReturningId;
            if (entries == null) this.LogEntries = status.LogEntries;
            else if (entries != null && status.LogEntries != null) this.LogEntries = entries.Union(status.LogEntries).ToArray();
            else this.LogEntries = entries;
        }

        /// <summary>
        /// Keeps the given status's entries as they are; a null returningId keeps its id.
        /// </summary>
        public Status(Status status, bool value, int? returningId) : this() {
            isNotEmpty = true;
            this.Value = value && status.Value;
            this.ReturningId = returningId.HasValue ? returningId : status.ReturningId;
            this.LogEntries = status.LogEntries;
        }

        internal Status(Status status, bool value, params AuditEntry[] entries) : this() {
            isNotEmpty = true;
            this.Value = value && status.Value;
            this.ReturningId = status.ReturningId;
            if (entries == null) this.LogEntries = status.LogEntries;
            else if (entries != null && status.LogEntries != null) this.LogEntries = entries.Union(status.LogEntries).ToArray();
            else this.LogEntries = entries;
        }

        internal Status(Status status, bool value) : this() {
            isNotEmpty = true;
            this.Value = value && status.Value;
            this.ReturningId = status.ReturningId;
            this.LogEntries = status.LogEntries;
        }

        /// <summary>
        /// status1 takes precedence for the id: ids 3 and 7 give 3, while null and 7 give 7. A null
        /// entry array on either side counts as having no entries.
        /// </summary>
        internal Status(Status status1, Status status2) : this() {
            isNotEmpty = true;
            this.Value = status1.Value && status2.Value;
            this.ReturningId = status1.ReturningId.HasValue ? status1.ReturningId : status2.ReturningId;
            if (status1.LogEntries == null) this.LogEntries = status2.LogEntries;
            else if (status2.LogEntries == null) this.LogEntries = status1.LogEntries;
            else this.LogEntries = status1.LogEntries.Union(status2.LogEntries).ToArray();
        }

        /// <summary>
        /// Each message goes on its own line after a leading newline, and null entries or messages
        /// become empty lines. Single quotes become double quotes, so messages "a" and "it's" yield
        /// a newline, a, a newline, then it"s.
        /// </summary>
        public string GetResultingDescriptions() {
            if (LogEntries != null && LogEntries.Length > 0)
                return (Environment.NewLine + string.Join(Environment.NewLine, LogEntries.Select(le => le?.Message ?? string.Empty))).Replace("'", "\"");
            else
                return string.Empty;
        }

        public static implicit operator bool(Status status) {
            return status.Value;
        }

        public static implicit operator int?(Status status) {
            return status.ReturningId;
        }

        /// <summary>
        /// A missing id converts to 0, so this conversion cannot tell a missing id from an id of 0.
        /// </summary>
        public static implicit operator int(Status status) {
            return status.ReturningId ?? 0;
        }
    }
}
