using System;
using System.Collections.Generic;

namespace Obrovio.Common
{
    /// <summary>
    /// One background thread that calls the RunTask of each registered client every
    /// DispatchInterval of that client.
    /// </summary>
    public class CmsBackgroundThread
    {
        private readonly Dictionary<IDispatcherClient, DateTime> clients = new Dictionary<IDispatcherClient, DateTime>();
        private readonly ThreadWorker worker;

        public CmsBackgroundThread()
        {
            worker = new ThreadWorker(TimeSpan.FromSeconds(1), Dispatch) { Name = "Obrovio.Common.CmsBackgroundThread" };
        }

        /// <summary>
        /// Registers a client once; its first run is one DispatchInterval from now.
        /// </summary>
        public void RegisterForDispatch(IDispatcherClient client)
        {
            lock (clients)
            {
                if (!clients.ContainsKey(client))
                    clients.Add(client, DateTime.Now.Add(client.DispatchInterval));
            }
        }

        public void StartDispatching()
        {
            worker.Start();
        }

        public void EnsureThreadIsRunning()
        {
            worker.EnsureThreadIsRunning();
        }

        private void Dispatch()
        {
            List<IDispatcherClient> due = new List<IDispatcherClient>();
            lock (clients)
            {
                foreach (var entry in clients)
                {
                    if (entry.Value <= DateTime.Now)
                        due.Add(entry.Key);
                }
            }

            foreach (IDispatcherClient client in due)
            {
                // One client's failure must not end the thread for the others.
                try
                {
                    client.RunTask();
                }
                catch (Exception ex)
                {
                    Debugger.Debug(ex);
                }

                lock (clients)
                {
                    clients[client] = DateTime.Now.Add(client.DispatchInterval);
                }
            }
        }
    }
}
