/*
 * Installs an application context provider whose audit manager is created on its first request and
 * then reused. Init sets the provider only when no context exists yet.
 */
using Obrovio.Common;
using Obrovio.Common.Security.Auditing;

namespace Evvitor.Agent
{
    public class EvvitorApplicationContextProvider : ApplicationContextProvider
    {
        private IAuditManager __auditManager;
        public override IAuditManager AuditManager
        {
            get
            {
                if (this.__auditManager == null)
                {
                    this.__auditManager = new AuditManager();
                }
                return this.__auditManager;
            }
        }
    }

    public static class EvvitorApplicationContext
    {
        public static void Init()
        {
            // A context that is already installed is kept, so repeated calls leave it untouched.
            if (ApplicationContext.ContextExists == false)
            {
                ApplicationContext.Current = new EvvitorApplicationContextProvider();
            }
        }
    }
}
