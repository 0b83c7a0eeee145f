using System;

namespace Obrovio.Common.Communication.WebCalls
{
    /// <summary>
    /// A static class that holds a shared instance of a WebCallsManager.
    /// </summary>
    public static class WebCallsManager
    {
        private static readonly object syncRoot = new object();
        private static volatile WebCallsManagerBase instance;

        /// <summary>
        /// Default singleton instance for a web calls manager. Can be overriden by assigning another instance to this property.
        /// </summary>
        public static WebCallsManagerBase Instance
        {
            get
            {
                // Double-checked locking; the field is volatile so a fully built instance is seen
                // by other threads.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            try
                            {
                                // Creating the default manager starts its background loop.
                                instance = new DefaultWebCallsManager();
                            }
                            catch (Exception ex)
                            {
                                throw new Exception(String.Format("Error initializing singleton instance of type {0}.", typeof(DefaultWebCallsManager).FullName), ex);
                            }
                        }
                    }
                }
                return instance;
            }
            set
            {
                // Assigning does not stop a manager already created, whose loop keeps running;
                // assigning null makes the next read create a new default.
                instance = value;
            }
        }
    }
}
