using Obrovio.Common;

namespace Obrovio.Common.Security.Auditing
{
    /// <summary>
    /// This is an AuditManager._Singleton_. If you need a non Singleton Instance of the AuditManager, use <see cref="CommonAuditManager"/> class directly
    /// </summary>
    public class AuditManager : Singleton<CommonAuditManager>
    {
        /// <summary>
        /// The type argument is CommonAuditManager, whose constructor starts the queue worker
        /// thread.
        /// </summary>
        public AuditManager()
        {
        }
    }
}
