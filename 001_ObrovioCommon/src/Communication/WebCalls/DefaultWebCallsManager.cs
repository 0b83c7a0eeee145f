namespace Obrovio.Common.Communication.WebCalls
{
    /// <summary>
    /// The default web calls managers that extends the base <see cref="WebCallsManagerBase"/> class.
    /// </summary>
    public class DefaultWebCallsManager : WebCallsManagerBase
    {
        private ThreadWorker executionLoopThreadWorker;

        /// <summary>
        /// The minimum interval in seconds that will be reserved between calls. The outgoing service might impose a limit on allowed consecutive calls.
        /// </summary>
        public override int RetryIntervalSeconds
        {
            // Falls back to 15 seconds when the prefixed setting has no integer value.
            get { return ApplicationContext.Current.Settings[Prefix + ConfigurationKey.RetryIntervalSeconds.ToString()].Int_Value ?? 15; }
        }

        /// <summary>
        /// The interval in seconds that applies only between two consecutive calls for the same <see cref="WebCallsQueue"/>.
        /// </summary>
        protected override int CallsIntervalSeconds
        {
            // Falls back to 5 seconds when the prefixed setting has no integer value.
            get { return ApplicationContext.Current.Settings[Prefix + ConfigurationKey.CallsIntervalSeconds.ToString()].Int_Value ?? 5; }
        }

        /// <summary>
        /// Creates and starts a new instance.
        /// </summary>
        public DefaultWebCallsManager()
        {
            // The execution loop starts in the constructor, so creating an instance already begins
            // processing queues.
            executionLoopThreadWorker = new ThreadWorker(defaultExecutionInterval, ExecuteWebCallsIfNecessary);
            executionLoopThreadWorker.Name = "WebCallsManager";
            executionLoopThreadWorker.Start();
        }

        protected override void EnsureExecutionLoopIsRunning()
        {
            // Restarts the worker thread if it has stopped.
            executionLoopThreadWorker.EnsureThreadIsRunning();
        }
    }
}
