/*
 * Keeps an in-memory list of scheduled tasks, loaded from the database, and starts them on the
 * thread pool. A ThreadWorker built with a one-second TimeSpan runs MainLoop. Each pass of
 * MainLoop reloads the list when a minute has passed. It then starts, in order, the IDs queued by
 * StartTask, the enabled 'Once' tasks, the tasks matching event names queued by TriggerEvent, and
 * the schedule tasks that are due. Every start goes through MainLoop_StartIfNotAlreadyRunning,
 * which guards on the running list and on the last execution times, raises TaskStarting and queues
 * RunTask. RunTask executes the task through a fresh TasksManager and removes the running slot
 * when it ends. Optional verbose logging appends lines to a daily file.
 */
using Obrovio.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrovio.Common.DAL;
using Obrovio.Common.ScheduledTasks.DAL;
using Obrovio.Common.Schedules;
using Obrovio.Common.Schedules.Model;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Tasks;
using Obrovio.Common.Tasks.DAL;

namespace Obrovio.Common.ScheduledTasks
{
    /// <summary>
    ///  Generic ScheduledTastsManager Class
    /// </summary>
    public class ScheduledTasksManager : IDisposable, IAuditable
    {
        #region Singleton_Class
        /// <summary>
        /// Volatile so the unlocked null check in the getter sees a fully published reference.
        /// </summary>
        private static volatile ScheduledTasksManager instance;
        private static readonly object syncRoot = new object();

        /// <summary>
        /// Gets the singleton instance of the <see cref="ScheduledTasksManager"/> class.
        /// </summary>
        /// <value></value>
        public static ScheduledTasksManager Default
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once an instance exists,
                // and the inner check stops two racing threads from both constructing one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            try
                            {
                                instance = new ScheduledTasksManager();
                            }
                            catch (Exception ex)
                            {
                                Debugger.Debug(ex);
                                // The failure is logged and rethrown wrapped with the type name.
                                // The instance stays null, so the next access tries to construct
                                // again.
                                throw new Exception(string.Format("Error initializing singleton instance of type {0}.", typeof(ScheduledTasksManager).FullName), ex);
                            }
                        }
                    }
                }
                return instance;
            }
            set
            {
                lock (syncRoot)
                {
                    // Replacing an existing instance disposes it first, which aborts its worker
                    // thread. A dispose failure is only logged and the new value is still stored.
                    // Assigning null leaves no instance, so the next Default read builds a new
                    // one.
                    if (instance == null)
                        instance = value;
                    else
                    {
                        // Dispose old instance
                        try
                        {
                            ((IDisposable)instance).Dispose();
                            instance = null;
                        }
                        catch (Exception ex)
                        {
                            Debugger.Debug(ex);
                        }

                        instance = value;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates both verbose-logging settings with defaults when absent: logging off and folder
        /// "Log". This runs before the first instance or static member is used, so the property
        /// getters below always find the settings.
        /// </summary>
        static ScheduledTasksManager()
        {
            if (ApplicationContext.Current.Settings.Exists(EnableVerboseLoggingSettingName) == false)
            {
                ApplicationContext.Current.Settings.NewSetting(EnableVerboseLoggingSettingName, false);
            }

            if (ApplicationContext.Current.Settings.Exists(VerboseLoggingPathSettingName) == false)
            {
                ApplicationContext.Current.Settings.NewSetting(VerboseLoggingPathSettingName, DefaultVerboseLoggingPath);
            }
        }

        private const string EnableVerboseLoggingSettingName = "CMS.ScheduledTasksVerboseLoggingEnabled";
        private const string VerboseLoggingPathSettingName = "CMS.ScheduledTasksVerboseLoggingPath";
        private const string DefaultVerboseLoggingPath = "Log";

        public static bool EnableVerboseLogging
        {
            // A null Bool_Value counts as logging disabled.
            get { return (ApplicationContext.Current.Settings[EnableVerboseLoggingSettingName].Bool_Value ?? false); }
        }

        static private string VerboseLoggingPath
        {
            // Can be null; WaitForFile then falls back to DefaultVerboseLoggingPath.
            get { return (ApplicationContext.Current.Settings[VerboseLoggingPathSettingName].String_Value); }
        }

        #region Events
        /// <summary>
        /// Occurs when a task starting.
        /// Starting of the task can be cancelled by subscriber via setting TaskCancelEventArgs.Cancel to true.
        /// There is no TaskStarted event, because TaskStarted event is exactly this event but with Cancel = false.
        /// </summary>
        public event EventHandler<TaskCancelEventArgs> TaskStarting;

        /// <summary>
        /// Occurs when a task started, running is commensed.
        /// </summary>
        public event EventHandler<TaskEventArgs> TaskStarted;

        /// <summary>
        /// Occurs when a task completed.
        /// </summary>
        public event EventHandler<TaskEventArgs> TaskCompleted;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ScheduledTasksManager"/> class.
        /// </summary>
        public ScheduledTasksManager()
        {
            // One minute between reloads; MainLoop_Refresh compares elapsed seconds against this.
            this.TaskReloadInterval = new TimeSpan(0, 1, 0);
            this.isLoading = false;

            this.runningTasksObjLock = new Object();
            this.runningTasks = new List<TaskRunningInfo>();

            this.scheduledTasksObjLock = new Object();
            this.scheduledTasks = new List<ScheduledTask>();

            this.eventsToTriggerObjLock = new Object();
            this.eventsToTrigger = new ConcurrentQueue<string>();

            this.tasksToStartObjLock = new Object();
            this.tasksToStart = new ConcurrentQueue<int>();
            this.lastExecutionTimes = new ConcurrentDictionary<int, DateTime>();
        }
        #endregion

        #region Fields
        /// <summary>
        /// Null until the first load. It selects which DAL query LoadScheduledTasks uses and drives
        /// MainLoop_Refresh timing.
        /// </summary>
        private DateTime? dtLastRead;

        private object scheduledTasksObjLock;
        /// <summary>
        /// LoadScheduledTasks replaces this list wholesale rather than editing it, and Save edits
        /// it in place under scheduledTasksObjLock.
        /// </summary>
        private List<ScheduledTask> scheduledTasks;

        private List<Obrovio.Common.Schedules.Model.Schedule> schedulesList;
        /// <summary>
        /// Makes LoadScheduledTasks skip a load while another is in progress.
        /// </summary>
        private volatile bool isLoading;

        private ScheduleManager scheduleManager;

        private object runningTasksObjLock;
        private List<TaskRunningInfo> runningTasks;

        private object tasksToStartObjLock;
        /// <summary>
        /// IDs waiting for an explicit start. StartTask keeps each ID in the queue at most once
        /// until it is dequeued.
        /// </summary>
        private ConcurrentQueue<int> tasksToStart;

        private object eventsToTriggerObjLock;
        private ConcurrentQueue<string> eventsToTrigger;

        /// <summary>
        /// Holds the time of the latest start for each task ID; entries are updated but never
        /// removed. MainLoop_StartIfNotAlreadyRunning uses it to throttle restarts.
        /// </summary>
        private ConcurrentDictionary<int, DateTime> lastExecutionTimes;

        /// <summary>
        /// The flags separate "never set" from "set", so an explicit assignment, even of null,
        /// overrides the fallback.
        /// </summary>
        private bool isApplicationNameSet;
        private string strApplicationName;

        private bool isMachineNameSet;
        private string strMachineName;

        // Generic
        private ThreadWorker thread;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the name of application. If ApplicationName is not set, an empty string is returned.
        /// </summary>
        /// <value>The name of the application.</value>
        public virtual string ApplicationName
        {
            get
            {
                // Defaults to an empty string, which is what IsApplicationMatch receives when no
                // name was assigned.
                if (isApplicationNameSet)
                    return strApplicationName;
                else
                    return "";
            }
            set
            {
                strApplicationName = value;
                isApplicationNameSet = true;
            }
        }

        /// <summary>
        /// Gets or sets the name of the machine.
        /// </summary>
        /// <value>The name of the machine.</value>
        public virtual string MachineName
        {
            get
            {
                // Falls back to the host's machine name.
                if (isMachineNameSet)
                    return strMachineName;
                else
                    return System.Environment.MachineName;
            }
            set
            {
                strMachineName = value;
                isMachineNameSet = true;
            }
        }

        public ScheduleManager ScheduleManager 
        {
            get
            {
                // Creates a ScheduleManager on first use unless one was assigned through the
                // setter.
                if (scheduleManager == null)
                {
                    scheduleManager = new ScheduleManager();
                }
                return scheduleManager;
            }
            set { scheduleManager = value; }
        }

        /// <summary>
        /// Gets or sets the task reload interval. It indicates the interval between queries of database.
        /// </summary>
        /// <value>The task reload interval.</value>
        protected TimeSpan TaskReloadInterval { get; set; }

        /// <summary>
        /// Fixed labels used on every audit entry this class creates.
        /// </summary>
        string IAuditable.AuditSourceName { get => "ScheduledTasksManager"; }
        string IAuditable.ItemID_Name { get => "Task ID"; }
        string IAuditable.ItemName_Description { get => "Task name"; }
        #endregion

        #region Methods

        /// <summary>
        /// Loads list of tasks from database.
        /// </summary>
        private void LoadScheduledTasks()
        {
            // The first load (dtLastRead null) reads only active tasks through
            // ScheduledTask_GetActive; later loads read all tasks through ScheduledTask_Get.
            if (!isLoading)
            {
                try
                {
                    isLoading = true;

                    // Get list of existing schedules
                    schedulesList = ScheduleManager.Schedules_Get();

                    // Get list of ScheduledTasks
                    List<ScheduledTask> scheduledTasksList;
                    if (dtLastRead.HasValue)
                    {
                        scheduledTasksList = UniformDatabaseAccess<ScheduledTasksDAL>.Instance.ScheduledTask_Get().ToList();
                    }
                    else
                    {
                        scheduledTasksList = UniformDatabaseAccess<ScheduledTasksDAL>.Instance.ScheduledTask_GetActive().ToList();
                    }

                    // Attach proper schedule to schedule tasks
                    scheduledTasksList.Where(sc => sc.IsEnabled).ToList().ForEach((sc) =>
                    {
                        // Only enabled tasks with a Schedule trigger get a TaskSchedule, matched
                        // by ScheduleId. When no schedule matches it stays null, and
                        // MainLoop_StartOnSchedule then skips the task. Disabled tasks stay in the
                        // list, but every trigger filter excludes them.
                        if (sc.IsEnabled)
                        {
                            if (sc.StartTrigger == Common.ScheduledTasks.StartTriggerType.Schedule)
                            {
                                sc.TaskSchedule = schedulesList.FirstOrDefault(s => s.ScheduleId == sc.ScheduleId);
                            }
                        }
                    });

                    // The list swap and the timestamp change together under the lock, so Save and
                    // MainLoop_StartOnDemandLocal never see a half-replaced state.
                    lock (scheduledTasksObjLock)
                    {
                        // Replace scheduled tasks list
                        scheduledTasks = scheduledTasksList;
                        dtLastRead = DateTime.Now;
                    }
                }
                finally
                {
                    // Cleared in finally so a database exception does not block later loads. The
                    // exception itself still reaches MainLoop, which logs it.
                    isLoading = false;
                }
            }
        }

        /// <summary>
        /// Represents the main thread loop that evaluates the schedule and runs the needed tasks in threads.
        /// </summary>
        private void MainLoop()
        {
            try
            {
                // The refresh runs first so the triggers work on current data. An exception in any
                // step skips the remaining steps for this pass only; it is logged and the next
                // pass starts again from the refresh.
                MainLoop_Refresh();

                MainLoop_StartOnDemandLocal();
                MainLoop_StartOnDemand();
                MainLoop_StartOnEvent();
                MainLoop_StartOnSchedule();
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
            }
        }

        /// <summary>
        /// Loads scheduled tasks into container if it is time to refresh.
        /// </summary>
        private void MainLoop_Refresh()
        {
            // Example: with dtLastRead null, MinValue makes the elapsed time enormous, so the
            // first pass always loads. After that, a reload happens once more than 60 seconds have
            // passed since the last one.
            if (DateTime.Now.Subtract(dtLastRead ?? DateTime.MinValue).TotalSeconds > this.TaskReloadInterval.TotalSeconds)
            {
                LoadScheduledTasks();
            }
        }

        /// <summary>
        /// Starts the on demands local.
        /// </summary>
        private void MainLoop_StartOnDemandLocal()
        {
            int taskIdToStart;
            ScheduledTask taskToStart = null;
            // Drains every queued ID in one pass. The cached list is searched first and the
            // database by ID second, so tasks that are disabled or not loaded can still be
            // started. No trigger, machine or application filter applies here, and an unknown ID
            // is dropped.
            while (tasksToStart.TryDequeue(out taskIdToStart))
            {
                lock (scheduledTasksObjLock)
                {
                    taskToStart = scheduledTasks.FirstOrDefault(sch => (sch.ScheduledTaskId ?? 0) == taskIdToStart);
                }

                if (taskToStart == null)
                {
                    taskToStart = UniformDatabaseAccess<ScheduledTasksDAL>.Instance.ScheduledTask_GetByScheduledTaskId(taskIdToStart);
                }

                if (taskToStart != null)
                {
                    MainLoop_StartIfNotAlreadyRunning(taskToStart);
                }
            }
        }

        /// <summary>
        /// Starts the tasks that are triggered 'Once'.
        /// </summary>
        private void MainLoop_StartOnDemand()
        {
            // Selects enabled 'Once' tasks that match this machine and application.
            ScheduledTask[] tasksOnDemand =
                scheduledTasks.Where(sct => sct.IsEnabled && sct.StartTrigger == StartTriggerType.Once && sct.IsMachineNameMatch(this.MachineName) && sct.IsApplicationMatch(this.ApplicationName)).ToArray();
            this.LogInfo("MainLoop_StartOnDemand", String.Format("Looping through {0} tasks.", tasksOnDemand.Length), 100);
            for (int iTask = 0; iTask < tasksOnDemand.Length; iTask++)
            {
                ScheduledTask schTask = tasksOnDemand[iTask];
                try
                {
                    MainLoop_StartIfNotAlreadyRunning(schTask);
                }
                finally
                {
                    try
                    {
                        // Runs in finally, whether or not the start succeeded. Switching the
                        // trigger to Manual on the cached object keeps the next pass from starting
                        // the task again, even if the save fails, until a reload brings back the
                        // stored trigger. The warning below covers that case.
                        schTask.StartTrigger = StartTriggerType.Manual;

                        if (!(bool)UniformDatabaseAccess<ScheduledTasksDAL>.Instance.ScheduledTask_Save(schTask))
                        {
                            AuditEntry entry = Singleton<CommonAuditManager>.Instance.Create(this, "Task Save",
                                String.Format("Task {0} (ID: {1}) with schedule type 'Once' was not saved, and can potentially be repeatedly executed.", schTask.Name, schTask.ScheduledTaskId),
                                AuditType.Warning, schTask.ScheduledTaskId, schTask.Name);
                            Singleton<CommonAuditManager>.Instance.LogEntry(entry);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A save failure is logged without stopping the loop, so the remaining
                        // 'Once' tasks are still processed.
                        Singleton<CommonAuditManager>.Instance.LogException(ex, this, schTask?.ScheduledTaskId, schTask?.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the on event.
        /// </summary>
        private void MainLoop_StartOnEvent()
        {
            // The event-task filter is taken once per pass. Each dequeued name then starts every
            // task whose TriggerName equals it exactly, compared case-sensitively.
            ScheduledTask[] tasksOnEvent =
                scheduledTasks.Where(sct => sct.IsEnabled && sct.StartTrigger == StartTriggerType.Event && sct.IsMachineNameMatch(this.MachineName) && sct.IsApplicationMatch(this.ApplicationName)).ToArray();
            string eventName = String.Empty;
            while (eventsToTrigger.TryDequeue(out eventName))
            {
                var tasksToStart = tasksOnEvent.Where(sct => sct.TriggerName == eventName);
                foreach (var taskToStart in tasksToStart)
                {
                    MainLoop_StartIfNotAlreadyRunning(taskToStart);
                }
            }
        }

        /// <summary>
        /// Represents the main working loop of the thread.
        /// </summary>
        private void MainLoop_StartOnSchedule()
        {
            ScheduledTask[] tasksOnSchedule =
                scheduledTasks.Where(sct => sct.IsEnabled && sct.StartTrigger == StartTriggerType.Schedule && sct.IsMachineNameMatch(this.MachineName) && sct.IsApplicationMatch(this.ApplicationName)).ToArray();
            this.LogInfo("MainLoop_StartOnSchedule", String.Format("Looping through {0} tasks.", tasksOnSchedule.Length), 100);
            for (int iTask = 0; iTask < tasksOnSchedule.Length; iTask++)
            {
                ScheduledTask schTask = tasksOnSchedule[iTask];
                // Starts a task only when its schedule was attached during loading and Check(null)
                // returns true.
                if (schTask.TaskSchedule != null && schTask.TaskSchedule.Check(null))
                {
                    MainLoop_StartIfNotAlreadyRunning(schTask);
                }
            }
        }

        /// <summary>
        /// Starts the scheduled task in separate thread if it is not already running. 
        /// It assigns scheduled task to thread slot in TaskThreads container object when executing the task.
        /// </summary>
        /// <param name="schTask">The scheduled task that is to be executed.</param>
        private bool MainLoop_StartIfNotAlreadyRunning(ScheduledTask schTask)
        {
            TaskRunningInfo threadSlot = null;
            bool isTaskRunning;

            lock (runningTasksObjLock)
            {
                // ScheduledTaskId must have a value here; .Value throws on a null ID. The check
                // and the insert below share one lock, so two callers cannot both add a slot for
                // the same task.
                isTaskRunning = runningTasks.Any(rt => rt.ScheduledTask.ScheduledTaskId.Value == schTask.ScheduledTaskId.Value);

                if (!isTaskRunning)
                {
                    bool allowed = true;

                    DateTime lastExecutionTime;
                    if (lastExecutionTimes.TryGetValue(schTask.ScheduledTaskId.Value, out lastExecutionTime))
                    {
                        // Secondly schedules skip the throttle; only the running check applies to
                        // them.
                        if (schTask.TaskSchedule != null && schTask.TaskSchedule.ScheduleType == ScheduleTypeEnum.secondly)
                        {
                            // skip this case because the tasks should be repeated every ms (at best)
                        }
                        else
                        {
                            // Requires the current time and the last start to differ after
                            // DateTimeEx.TrimSeconds, and the repeat interval, when set, to have
                            // passed. Example: with a 5-minute RepeatTimeSpan, a start at 10:00:00
                            // and now 10:04:59, the added second gives 5:00, which is at least 5
                            // minutes, so the start is allowed. The extra second absorbs a loop
                            // tick that lands just before the interval ends.
                            allowed = (DateTimeEx.TrimSeconds(DateTime.Now) != DateTimeEx.TrimSeconds(lastExecutionTime))
                                && (schTask.TaskSchedule == null || !schTask.TaskSchedule.RepeatTimeSpan.HasValue
                                    || schTask.TaskSchedule.RepeatTimeSpan.HasValue
                                    && (DateTime.Now.AddSeconds(1).Subtract(lastExecutionTime) >= schTask.TaskSchedule.RepeatTimeSpan.Value));
                        }
                    }

                    // When there was no earlier start, lastExecutionTime holds default(DateTime)
                    // and is logged as such.
                    this.LogInfo("MainLoop_StartIfNotAlreadyRunning", String.Format("Task {0}, now = {1:yyyy-MM-dd HH:mm:ss.fff}, lastExecutionTime = {2:yyyy-MM-dd HH:mm:ss.fff}.", schTask.Name, DateTime.Now, lastExecutionTime), 100);

                    if (allowed)
                    {
                        // The slot is added and the time stamped before the lock is released, so
                        // concurrent callers see the task as running at once.
                        threadSlot = new TaskRunningInfo(this, schTask);
                        runningTasks.Add(threadSlot);
                        lastExecutionTimes.AddOrUpdate(schTask.ScheduledTaskId.Value, DateTime.Now, (id, time) => DateTime.Now);
                    }
                }
                else
                {
                    this.LogInfo("MainLoop_StartIfNotAlreadyRunning", "Task " + schTask.Name + ", isTaskRunning == true.", 100);
                }
            }
            if (threadSlot != null)
            {
                this.LogInfo("MainLoop_StartIfNotAlreadyRunning", "Starting task " + schTask.Name, 100);

                // The event is raised outside the lock. On cancel, lastExecutionTimes keeps the
                // new time, so a throttled task is not retried before the throttle allows it
                // again.
                if (TaskStarting != null)
                {
                    var args = new TaskCancelEventArgs(threadSlot);
                    TaskStarting(this, args);
                    if (args.Cancel)
                    {
                        this.LogInfo("MainLoop_StartIfNotAlreadyRunning", "Starting canceled by TaskStarting Event: " + schTask.Name, 100);
                        Debugger.Debug("Starting canceled by TaskStarting Event: " + schTask.Name);
                        // When a listener cancels, the slot added to runningTasks above is
                        // removed again and RunTask is never queued.
                        lock (runningTasksObjLock)
                        {
                            runningTasks.Remove(threadSlot);
                        }
                        return false;
                    }
                }

                string message = String.Format("Starting task {0}.", schTask);
                Debugger.Debug(message);
                var entry = Singleton<CommonAuditManager>.Instance.Create(this, "Task Start", message, AuditType.Information, schTask.ScheduledTaskId, schTask.Name);
                Singleton<CommonAuditManager>.Instance.LogEntry(entry);
                // Returns true once RunTask is queued, not when the task finishes.
                ThreadPool.QueueUserWorkItem(RunTask, threadSlot);

                return true;
            }
            else
            {
                // Reached both when the task is already running and when the throttle refused the
                // start.
                Debugger.Debug(String.Format("Task {0} cannot be started, because it is already running.", schTask));
                this.LogInfo("MainLoop_StartIfNotAlreadyRunning", "Task " + schTask.Name + " cannot be started, because it is already running.", 100);
                return false;
            }
        }

        /// <summary>
        /// Runs the task asynchronously.
        /// </summary>
        /// <param name="taskRunningInfoObj">The task running info object.</param>
        private void RunTask(object taskRunningInfoObj)
        {
            TaskRunningInfo taskRuningInfo = (TaskRunningInfo)taskRunningInfoObj;
            // A new TasksManager is created for each run. RuntimeContainer links it back to this
            // slot so TaskManager_TaskCreated can find the slot.
            taskRuningInfo.TasksManager = new Obrovio.Common.Tasks.TasksManager();
            taskRuningInfo.TasksManager.RuntimeContainer = taskRuningInfo;
            taskRuningInfo.TasksManager.TaskCreated += TaskManager_TaskCreated;
            taskRuningInfo.TasksManager.ConsoleOutputDebugInfo = false;
            try
            {
                // Runs synchronously on the pool thread; the returned task's ResultCode and
                // TimeTaken go into the completion audit entry.
                Obrovio.Common.Tasks.DAL.Task task = taskRuningInfo.TasksManager.ExecuteTask(taskRuningInfo.ScheduledTask.TaskFactoryType, taskRuningInfo.ScheduledTask.Parameters, String.Empty, taskRuningInfo.ScheduledTask.Name);
                string message = String.Format("Task {0} completed with code {1} ({2}ms).", taskRuningInfo.ScheduledTask, task.ResultCode, task.TimeTaken);
                Debugger.Debug(message);
                var entry = Singleton<CommonAuditManager>.Instance.Create(this, "Task Stop", message, AuditType.Information, taskRuningInfo.ScheduledTask.ScheduledTaskId, taskRuningInfo.ScheduledTask.Name);
                Singleton<CommonAuditManager>.Instance.LogEntry(entry);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; an unhandled exception on a pool thread
                // would end the process.
                string message = String.Format("Task {0} EXCEPTION.", taskRuningInfo != null ? taskRuningInfo.ScheduledTask.ToString() : String.Empty);
                string taskName = (taskRuningInfo != null && taskRuningInfo.Task != null && !string.IsNullOrEmpty(taskRuningInfo.Task.Name)) ? taskRuningInfo.Task.Name : "(null)";
                Singleton<CommonAuditManager>.Instance.LogException(ex, this, taskRuningInfo?.ScheduledTask?.ScheduledTaskId, taskName);
                Debugger.Debug(message);
                Debugger.Debug(ex);
            }
            finally
            {
                // Always runs. It frees the slot so the task can start again, detaches the
                // handler, and raises TaskCompleted even after a failure.
                taskRuningInfo.IsRunning = false;
                lock (runningTasksObjLock)
                {
                    this.runningTasks.Remove(taskRuningInfo);
                }
                taskRuningInfo.TasksManager.TaskCreated -= TaskManager_TaskCreated;
                if (TaskCompleted != null)
                {
                    TaskEventArgs args = new TaskEventArgs(taskRuningInfo);
                    TaskCompleted(this, args);
                }
            }
        }


        /// <summary>
        /// Handles the TaskCreated event of the TaskManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TaskEventEventArgs"/> instance containing the event data.</param>
        private void TaskManager_TaskCreated(object sender, TaskEventEventArgs e)
        {
            // The sender is the per-run TasksManager set up in RunTask. Its RuntimeContainer is
            // cast back to the slot that the TaskStarted listeners receive.
            Obrovio.Common.Tasks.TasksManager taskManager = (Obrovio.Common.Tasks.TasksManager)sender;
            TaskRunningInfo thisTaskInfo = (TaskRunningInfo)taskManager.RuntimeContainer;
            thisTaskInfo.Task = e.Task;
            thisTaskInfo.TaskExecutionContext = e.Context;
            // Moves the slot from the starting state to the running state once the task record
            // exists.
            thisTaskInfo.IsRunning = true;
            thisTaskInfo.IsStarting = false;

            if (TaskStarted != null)
            {
                TaskEventArgs args = new TaskEventArgs(thisTaskInfo);
                TaskStarted(this, args);
            }
        }
        #endregion

        #region ThreadWorker
        /// <summary>
        /// Starts the thread that monitors scheduled tasks stored in database.
        /// </summary>
        public void Start()
        {
            // Locking on this instance serializes Start with Dispose. The worker is created only
            // once, and each call writes an audit entry and calls Start(true) on it.
            lock (this)
            {
                if (this.thread == null)
                {
                    this.thread = new ThreadWorker(new TimeSpan(0, 0, 1), ThreadPriority.Normal, MainLoop, true, true);
                    this.thread.Name = "ScheduledTasksManager";
                }

                string message = String.Format("Starting ScheduledTasksManager as application '{0}' on {1}.", this.ApplicationName, this.MachineName);
                var entry = Singleton<CommonAuditManager>.Instance.Create(this, "ScheduledTasksManager Start", message, AuditType.Information, null, null);
                Singleton<CommonAuditManager>.Instance.LogEntry(entry);
                this.thread.Start(true);
            }
        }

        #endregion

        #region Utility methods
        /// <summary>
        /// Starts the specified task regardless of its trigger type.
        /// </summary>
        /// <param name="scheduledTaskId">The scheduled task identifier.</param>
        public void StartTask(int scheduledTaskId)
        {
            lock (tasksToStartObjLock)
            {
                // The lock makes Contains and Enqueue one step, so repeated requests for an ID
                // still waiting in the queue start it only once.
                if (!tasksToStart.Contains(scheduledTaskId))
                    tasksToStart.Enqueue(scheduledTaskId);
            }
        }

        /// <summary>
        /// Triggers an event of a specified name.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        public void TriggerEvent(string eventName)
        {
            lock (eventsToTriggerObjLock)
            {
                // Same rule as StartTask: an event name already queued is not added twice.
                if (!eventsToTrigger.Contains(eventName))
                    eventsToTrigger.Enqueue(eventName);
            }
        }

        /// <summary>
        /// Gets an array of all running tasks.
        /// </summary>
        /// <returns>An array of TaskRunningInfo objects.</returns>
        public TaskRunningInfo[] GetTaskRunningInfos()
        {
            lock (runningTasksObjLock)
            {
                // Copies the list under the lock. The TaskRunningInfo objects themselves are
                // shared and still change as tasks progress.
                return runningTasks.ToArray();
            }
        }

        /// <summary>
        /// Saves the specified scheduled task.
        /// </summary>
        /// <param name="scheduledTask">The scheduled task.</param>
        /// <returns>Boolean. It indicates whether the operation succeeded.</returns>
        public bool Save(ScheduledTask scheduledTask)
        {
            // After a successful save, an enabled task replaces the cached entry with the same ID
            // so triggers see it before the next reload. A disabled task leaves any cached copy
            // until the reload. No TaskSchedule is attached here, so a schedule task saved without
            // one is skipped until the reload attaches it.
            bool b = (bool)(UniformDatabaseAccess<ScheduledTasksDAL>.Instance.ScheduledTask_Save(scheduledTask));
            if (b)
            {
                if (scheduledTask.IsEnabled)
                {
                    lock (scheduledTasksObjLock)
                    {
                        var oldScheduledTask = scheduledTasks.FirstOrDefault(s => s.ScheduledTaskId == scheduledTask.ScheduledTaskId);

                        if (oldScheduledTask != null)
                        {
                            scheduledTasks.Remove(oldScheduledTask);
                        }

                        scheduledTasks.Add(scheduledTask);
                    }
                }
            }
            return b;
        }

        public void LogInfo(string eventName, string message, int numberOfTries = 100)
        {
            LogInfo("ScheduledTasksManager", eventName, message, numberOfTries);
        }
        
        /// <summary>
        /// Does nothing when verbose logging is off. Otherwise the write is queued to the pool with
        /// the time captured now, so entries keep the call time even when written later.
        /// </summary>
        public static void LogInfo(string source, string eventName, string message, int numberOfTries = 100)
        {
            if (EnableVerboseLogging == false) return;

            string logMessage = source + " " + eventName + " " + message;
            ThreadPool.QueueUserWorkItem(DoLog, new LoggerEntry() { Date = DateTime.Now, Message = logMessage, NumberOfTries = numberOfTries });
        }

        private class LoggerEntry
        {
            public DateTime Date { get; set; }
            public string Message { get; set; }
            public int NumberOfTries { get; set; }
        }

        private static object locker = new object();
        /// <summary>
        /// The static lock serializes writes from every instance in the process; the retries in
        /// WaitForFile cover other holders of the file.
        /// </summary>
        private static void DoLog(object entryObject)
        {
            var entry = (LoggerEntry)entryObject;

            lock (locker)
            {
                // A null stream after all retries means the entry is dropped.
                using (FileStream file = WaitForFile(entry.Date, entry.NumberOfTries))
                {
                    if (file != null)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", entry.Date, entry.Message, Environment.NewLine));
                        try
                        { 
                            file.Write(bytes, 0, bytes.Length);
                        }
                        catch
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// Makes up to numberOfTries attempts to open the day's file for exclusive append, sleeping
        /// 100 ms before every attempt except the first. With the default of 100, that is at most
        /// about 9.9 seconds of waiting. Any exception, including a missing folder, counts as a
        /// failed attempt.
        /// </summary>
        private static FileStream WaitForFile(DateTime date, int numberOfTries = 100)
        {
            for (int i = 0; i < numberOfTries; i++)
            {
                if(i > 0)
                {
                    Thread.Sleep(100);
                }

                try
                {
                    // The file is named from the entry's date as year, month and day plus ".txt",
                    // inside the configured folder.
                    return new FileStream(Path.Combine(VerboseLoggingPath ?? DefaultVerboseLoggingPath, string.Format("{0:yyyyMMdd}.txt", date)), FileMode.Append, FileAccess.Write, FileShare.None);
                }
                catch
                { }
            }

            return null;
        }
        #endregion


        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Logs an audit entry and aborts the worker thread under the same lock as Start. Tasks
        /// already queued or running are not stopped. disposedValue turns later calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                }

                var entry = Singleton<CommonAuditManager>.Instance.Create(this, "Dispose", "ScheduledTasksManager is disposing.", AuditType.Information, null, string.Empty);
                Singleton<CommonAuditManager>.Instance.LogEntry(entry);

                lock (this)
                {
                    if (thread != null)
                    {
                        thread.Abort();
                        thread = null;
                    }
                }
            }
            disposedValue = true;
        }

        /// <summary>
        /// Implemented explicitly, so it is reachable only through an IDisposable reference, as the
        /// Default setter uses it.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
        }
        #endregion
    }

}
