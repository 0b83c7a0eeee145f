/*
 * Holds the full record of one task: identity and parent, group, parameters, completion state,
 * outcome, factory type name, audit entry, originating server and time taken. Dates are strings,
 * and most outcome fields are nullable, so an unfinished task can leave them empty.
 */
using System;

namespace Obrovio.CMS.WebApi.Model
{
    public class TaskResultDetails
    {
        public long TaskId { get; set; }
        public long? ParentTaskId { get; set; }
        public string GroupName { get; set; }
        public string Name { get; set; }
        public string Parameters { get; set; }
        public bool IsCompleted { get; set; }
        public string DateCreated { get; set; }
        public string DateCompleted { get; set; }
        public bool? Result { get; set; }
        public int? ResultCode { get; set; }
        public string Results { get; set; }
        public string TaskFactoryType { get; set; }
        public string DateModified { get; set; }
        public Guid? AuditEntryId { get; set; }
        public string AuditEntryText { get; set; }
        public string OriginatingServerName { get; set; }
        public int? TimeTaken { get; set; }
        // aggregated results
        public bool? TotalResult { get; set; }
        /// <summary>
        /// The Total fields mirror the task's own result, result code, results, time taken and
        /// completion date, at the aggregated level.
        /// </summary>
        public int? TotalResultCode { get; set; }
        public string TotalResults { get; set; }
        public int? TotalTimeTaken { get; set; }
        public string TotalDateCompleted { get; set; }
    }
}
