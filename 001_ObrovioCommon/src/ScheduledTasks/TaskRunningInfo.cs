using System;
using Obrovio.Common.Tasks;

namespace Obrovio.Common.ScheduledTasks
{
    /// <summary>
    /// TaskRunningInfo contains runtime data about ScheduledTask.
    /// </summary>
    public class TaskRunningInfo
    {
        /// <summary>
        /// Gets the ScheduledTask.
        /// </summary>
        /// <value>The ScheduledTask.</value>
        public ScheduledTask ScheduledTask { get; private set; }

        /// <summary>
        /// Gets the DateStarted.
        /// </summary>
        /// <value>The DateStarted.</value>
        public DateTime DateStarted { get; private set; }

        /// <summary>
        /// Assigned on the worker thread in RunTask, so it is null while the start is queued or
        /// cancelled.
        /// </summary>
        public TasksManager TasksManager { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is running; otherwise, <c>false</c>.
        /// </value>
        public bool IsRunning { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this instance is starting.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is starting; otherwise, <c>false</c>.
        /// </value>
        public bool IsStarting { get; internal set; }

        /// <summary>
        /// Gets the scheduled tasks manager.
        /// </summary>
        /// <value>The scheduled tasks manager.</value>
        public ScheduledTasksManager ScheduledTasksManager { get; private set; }

        /// <summary>
        /// Gets the task execution context.
        /// </summary>
        /// <value>The task execution context.</value>
        public TaskExecutionContext TaskExecutionContext { get; internal set; }

        /// <summary>
        /// Gets the Task.
        /// </summary>
        /// <value>The Task.</value>
        public Obrovio.Common.Tasks.DAL.Task Task { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the TaskRunningInfo class.
        /// </summary>
        /// <param name="ScheduledTasksManager">The ScheduledTasksManager.</param>
        /// <param name="ScheduledTask">The ScheduledTask.</param>
        internal TaskRunningInfo(ScheduledTasksManager ScheduledTasksManager, ScheduledTask ScheduledTask)
        {
            // Created under the running-tasks lock when a start is accepted; IsStarting stays true
            // until TaskCreated fires.
            this.ScheduledTasksManager = ScheduledTasksManager;
            this.ScheduledTask = ScheduledTask;
            // Records when the slot was taken, before any listener or thread-pool delay, not when
            // the task began executing.
            this.DateStarted = DateTime.Now;
            this.IsRunning = false;
            this.IsStarting = true;
        }
    }
}
