using System;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Settings
{
    public class DefaultSettingsManager
        : SettingsManagerBase
    {
        /// <summary>
        /// Runs the update loop in the background on a separate thread.
        /// </summary>
        private ThreadWorker updateLoopThreadWorker;

        public DefaultSettingsManager()
            : base()
        {
            // Start the update loop thread worker in the background.
            updateLoopThreadWorker = new ThreadWorker(TimeSpan.FromSeconds(15), UpdateLoop);
            updateLoopThreadWorker.Name = "SettingsManager";
            updateLoopThreadWorker.Start();
        }

        /// <summary>
        /// Lets the base class restart the worker if its thread has stopped.
        /// </summary>
        protected override void EnsureUpdateLoopIsRunning()
        {
            // Ensure the thread is running.
            updateLoopThreadWorker.EnsureThreadIsRunning();
        }
    }
}
