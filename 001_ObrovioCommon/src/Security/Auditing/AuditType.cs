using System;

namespace Obrovio.Common.Security.Auditing
{
    /// <summary>
    /// Severity of an audit entry; values start at 1.
    /// </summary>
    public enum AuditType
    {
        None = 1,
        Success = 2,
        Failure = 3,
        Exception = 4,
        Information = 5,
        Warning = 6,
        // Values from 7 on: the other names the code uses (their numbers in existing audit
        // tables are not known).
        System = 7,
        Error = 8,
        Info = 9,
        Other = 10,
        Add = 11,
        Delete = 12,
        EntryUpdated = 13,
        EntryUpdateFailed = 14,
        ErrorSave = 15,
        ErrorDelete = 16,
        Authentication = 17,
        StatusChangeNotification = 18,
        StatusChangeRejected = 19
    }
}
