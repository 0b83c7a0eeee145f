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
        Warning = 6
    }
}
