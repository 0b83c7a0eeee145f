namespace Obrovio.Common.ScheduledTasks
{
    /// <summary>
    /// TaskCancelEventArgs contains event arguments for ScheduledTask starting event.
    /// </summary>
    public class TaskCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// Gets TaskRunningInfo.
        /// </summary>
        /// <value>The TaskRunningInfo.</value>
        public TaskRunningInfo TaskRunningInfo { get; private set; }

        /// <summary>
        /// Initializes a new instance of the TaskCancelEventArgs class.
        /// </summary>
        internal TaskCancelEventArgs(TaskRunningInfo taskRunningInfo)
        {
            // The same TaskRunningInfo placed in runningTasks, so listeners see the live slot.
            TaskRunningInfo = taskRunningInfo;
        }
    }
}
