using System;

namespace Obrovio.Common.ScheduledTasks
{
    /// <summary>
    /// TaskEventArgs contains event data for task event: TaskStarted or TaskCompleted.
    /// </summary>
    public class TaskEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the TaskRunningInfo.
        /// </summary>
        /// <value>The TaskRunningInfo.</value>
        public TaskRunningInfo TaskRunningInfo { get; private set; }


        /// <summary>
        /// Initializes a new instance of the TaskEventArgs class.
        /// </summary>
        /// <param name="taskRunningInfo">The TaskRunningInfo.</param>
        internal TaskEventArgs(TaskRunningInfo taskRunningInfo)
        {
            // Shared with the running slot; for TaskCompleted it has already been removed from the
            // running list.
            TaskRunningInfo = taskRunningInfo;
        }
    }
}
