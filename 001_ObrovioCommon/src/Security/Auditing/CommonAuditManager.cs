using System;
using System.Threading;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security.Auditing
{
    /// <summary>
    /// This is the common Audit Manager implementation
    /// </summary>
    public class CommonAuditManager : AuditManagerBase
    {
        private ThreadWorker tWorker;

        public CommonAuditManager()
        {
            // Each instance drains only its own queue; QueueWorker is given a 10-second interval.
            tWorker = new ThreadWorker(new TimeSpan(0, 0, 10), new ThreadStart(QueueWorker));
            tWorker.Name = "AuditManager";
            tWorker.Start();
        }

        /// <summary>
        /// The audit manager of the current application context.
        /// </summary>
        public static IAuditManager Instance => ApplicationContext.Current.AuditManager;
    }
}
