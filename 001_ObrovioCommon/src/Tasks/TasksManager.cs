/*
 * Runs persisted tasks. Each task is a DAL.Task record that stores its factory type and parameters
 * as strings. The factory supplies an engine, which is initialised, executed, told of success or
 * failure, asked to judge its children's results, and finally disposed. The ExecuteTask overloads
 * either create and save a new record or load one by id. ExecuteTaskInternal then builds a
 * TaskExecutionContext, runs the engine unless a result is already stored, saves the result,
 * recurses depth first into child tasks and raises TaskCompleted. Each stage raises an event
 * through a protected virtual hook and then the public event, and handler exceptions are logged
 * and swallowed; engine exceptions are logged to the shared audit manager, have their entry id
 * saved on the task and raise TaskError.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Obrovio.Common.Security.Auditing;

namespace Obrovio.Common.Tasks
{
    /// <summary>
    /// Implements IAuditable so that this manager can be passed as the source in the audit calls
    /// below; the three members are at the end of the class.
    /// </summary>
    public class TasksManager : IAuditable
    {
        /// <summary>
        /// Stored as ResultCode when a TaskExecuting handler cancels a task. It is also returned
        /// when the engine fails to initialise, so a code of -1 alone does not tell these two cases
        /// apart.
        /// </summary>
        public const int ResultCode_TaskCanceled = -1;

        /// <summary>
        /// Used to save newly created records and to load tasks and their children by id. The
        /// result saves after execution go through
        /// UniformDatabaseAccess&lt;DAL.TasksDAL&gt;.Instance instead.
        /// </summary>
        private Obrovio.Common.Tasks.DAL.TasksDAL tasksDAL;

        /// <summary>
        /// Static, so a handler receives every manager constructed in the process. It is raised
        /// from the constructor, so only handlers attached before construction see it.
        /// </summary>
        public static event EventHandler TaskManagerCreated;
        /// <summary>
        /// Raised for every debug message, whatever the values of OutputDebugInfo and
        /// ConsoleOutputDebugInfo.
        /// </summary>
        public event EventHandler<TaskDebugOutputEventArgs> TaskDebug;

        /// <summary>
        /// The Creating, Executing and ChildsExecuting events carry a Cancel flag that the manager
        /// reads back; the Created, Executed and Completed events are informational only.
        /// </summary>
        public event EventHandler<TaskCancelEventEventArgs> TaskCreating;
        public event EventHandler<TaskEventEventArgs> TaskCreated;
        
        public event EventHandler<TaskCancelEventEventArgs> TaskExecuting;
        public event EventHandler<TaskEventEventArgs> TaskExecuted;
        
        public event EventHandler<TaskCancelEventEventArgs> TaskChildsExecuting;
        public event EventHandler<TaskEventEventArgs> TaskCompleted;

        public event EventHandler<TaskErrorEventArgs> TaskError;

        /// <summary>
        /// Uses the connection string named DefaultConnectionString.
        /// </summary>
        public TasksManager()
            : this("DefaultConnectionString")
        {
        }
        /// <summary>
        /// Has an initializer, so it is already false when the constructor body calls
        /// OnTaskManagerCreated. If the hook is called again later, the flag keeps the static event
        /// from firing twice for the same instance.
        /// </summary>
        private bool taskManagerCreatedEventFired = false;
        /// <summary>
        /// Both debug outputs start enabled; set the properties to false after construction to
        /// silence them.
        /// </summary>
        public TasksManager(string connectionStringName)
        {
            tasksDAL = new DAL.TasksDAL(connectionStringName);
            OutputDebugInfo = true;
            ConsoleOutputDebugInfo = true;

            // The hook is virtual and called from the base constructor, so an override in a
            // derived class runs before that class's own constructor body.
            OnTaskManagerCreated();
        }

        protected virtual void OnTaskManagerCreated()
        {
            if (!taskManagerCreatedEventFired && TaskManagerCreated != null)
                TaskManagerCreated(this, EventArgs.Empty);

            taskManagerCreatedEventFired = true;
        }

        #region Task events

        /// <summary>
        /// Every stage uses this pairing: a protected virtual hook for subclasses, and a private
        /// _Internal wrapper that calls the hook first and then the public event.
        /// </summary>
        protected virtual void OnTaskCreating(TaskCancelEventEventArgs e) { }
        /// <summary>
        /// Returns false when the hook or a handler set Cancel. The context argument is null
        /// because no execution context exists yet. If the hook throws, the event handlers are
        /// skipped, the error is logged and Cancel keeps its current value, so creation goes ahead
        /// unless it was already cancelled.
        /// </summary>
        private bool OnTaskCreating_Internal(DAL.Task task)
        {
            var e = new TaskCancelEventEventArgs(task, null);
            try
            {
                OnTaskCreating(e);

                if (TaskCreating != null)
                    TaskCreating(this, e);
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                // With a null context, the debug header contains no task ids or names.
                TaskExecutionContext_Debug(null, "OnTaskCreating EXCEPTION", ex.ToString());
            }

            return !e.Cancel;
        }
        protected virtual void OnTaskCreated(TaskEventEventArgs e) { }
        private void OnTaskCreated_Internal(DAL.Task task)
        {
            var e = new TaskEventEventArgs(task, null);
            try
            {
                OnTaskCreated(e);

                if (TaskCreated != null)
                    TaskCreated(this, e);
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                TaskExecutionContext_Debug(null, "OnTaskCreated EXCEPTION", ex.ToString());
            }
        }

        protected virtual void OnTaskExecuting(TaskCancelEventEventArgs e) { }
        /// <summary>
        /// Cancelling here stops only the engine run. The result save, the child tasks and
        /// TaskCompleted still follow; see ExecuteTaskInternal.
        /// </summary>
        private bool OnTaskExecuting_Internal(TaskExecutionContext context)
        {
            var e = new TaskCancelEventEventArgs(context.Task, context);
            try
            {
                OnTaskExecuting(e);

                if (TaskExecuting != null)
                    TaskExecuting(this, e);
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                TaskExecutionContext_Debug(context, "OnTaskExecuting EXCEPTION", ex.ToString());
            }

            return !e.Cancel;
        }
        protected virtual void OnTaskExecuted(TaskEventEventArgs e) { }
        private void OnTaskExecuted_Internal(TaskExecutionContext context)
        {
            var e = new TaskEventEventArgs(context.Task, context);
            try
            {
                OnTaskExecuted(e);

                if (TaskExecuted != null)
                    TaskExecuted(this, e);
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                TaskExecutionContext_Debug(context, "OnTaskExecuted EXCEPTION", ex.ToString());
            }
        }

        protected virtual void OnTaskChildsExecuting(TaskCancelEventEventArgs e) { }
        /// <summary>
        /// Cancelling here skips the whole child loop and both total-result steps, so the Total
        /// fields keep their loaded values.
        /// </summary>
        private bool OnTaskChildsExecuting_Internal(TaskExecutionContext context)
        {
            var e = new TaskCancelEventEventArgs(context.Task, context);
            try
            {
                OnTaskChildsExecuting(e);

                if (TaskChildsExecuting != null)
                    TaskChildsExecuting(this, e);
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                TaskExecutionContext_Debug(context, "OnTaskChildsExecuting EXCEPTION", ex.ToString());
            }

            return !e.Cancel;
        }
        protected virtual void OnTaskCompleted(TaskEventEventArgs e) { }
        /// <summary>
        /// Raised for every run, including cancelled and already completed tasks, and only after
        /// the task's children have been processed.
        /// </summary>
        private void OnTaskCompleted_Internal(TaskExecutionContext context)
        {
            var e = new TaskEventEventArgs(context.Task, context);
            try
            {
                OnTaskCompleted(e);

                if (TaskCompleted != null)
                    TaskCompleted(this, e);
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                TaskExecutionContext_Debug(context, "OnTaskCompleted EXCEPTION", ex.ToString());
            }
        }

        protected virtual void OnTaskError(TaskErrorEventArgs e) { }
        /// <summary>
        /// The exception is null when the error is a failed save rather than a thrown exception.
        /// Every caller in this class passes null for the task; the task is reachable through the
        /// context instead.
        /// </summary>
        private void OnTaskError_Internal(Exception exception, AuditEntry auditEntry, DAL.Task task, TaskExecutionContext context)
        {
            var e = new TaskErrorEventArgs(exception, auditEntry, task, context);
            try
            {
                OnTaskError(e);

                if (TaskError != null)
                    TaskError(this, e);
            }
            catch (Exception ex)
            {
                Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                TaskExecutionContext_Debug(context, "OnTaskError EXCEPTION", ex.ToString());
            }
        }


        #endregion
        #region Task execution (ExecuteTask)

        /// <summary>
        /// Builds a new, uncompleted record and saves it. Returns null when TaskCreating cancels or
        /// Task_Save returns false, and callers then skip execution. The factory type is stored
        /// assembly-qualified, the form Type.GetType accepts for types outside the calling
        /// assembly.
        /// </summary>
        private DAL.Task CreateTask(DAL.Task parentTask, ITaskFactory taskFactory, ITaskDescriptor taskParameters, string groupName, string taskName)
        {
            var task = new DAL.Task
            {
                GroupName = groupName,
                Name = taskName,
                Parameters = taskParameters.SerializeToString(),
                IsCompleted = false,
                TaskFactoryType = taskFactory.GetType().AssemblyQualifiedName,
                OriginatingServerName = Environment.MachineName
            };
            // A child always takes the parent's group, whatever groupName was passed, and is
            // linked to the parent through ParentTaskId.
            if (parentTask != null)
            {
                task.GroupName = parentTask.GroupName;
                task.ParentTaskId = parentTask.TaskId;
            }

            if (OnTaskCreating_Internal(task))
            {
                if (tasksDAL.Task_Save(task))
                {
                    OnTaskCreated_Internal(task);

                    return task;
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the factory from its type name and creates it with its parameterless
        /// constructor. The factory then parses the parameter string into a descriptor before the
        /// task runs.
        /// </summary>
        public DAL.Task ExecuteTask(string taskFactoryTypeStr, string taskParametersStr, string groupName, string taskName)
        {
            if (String.IsNullOrEmpty(taskFactoryTypeStr)) throw new ArgumentNullException("taskFactoryTypeStr");

            var taskFactoryType = Type.GetType(taskFactoryTypeStr);
                
            var taskFactory = Activator.CreateInstance(taskFactoryType) as ITaskFactory;
            var taskParameters = taskFactory.GetTaskParametersDescriptor(taskParametersStr);
            
            return ExecuteTask(taskFactory, taskParameters, groupName, taskName);
        }
        public DAL.Task ExecuteTask(string taskFactoryTypeStr, ITaskDescriptor taskParameters, string groupName, string taskName)
        {
            if (String.IsNullOrEmpty(taskFactoryTypeStr)) throw new ArgumentNullException("taskFactoryTypeStr");

            var taskFactoryType = Type.GetType(taskFactoryTypeStr);
            return ExecuteTask(taskFactoryType, taskParameters, groupName, taskName);            
        }
        public DAL.Task ExecuteTask(Type taskFactoryType, ITaskDescriptor taskParameters, string groupName, string taskName)
        {
            if (taskFactoryType == null) throw new ArgumentNullException("taskFactoryType");

            var taskFactory = Activator.CreateInstance(taskFactoryType) as ITaskFactory;
            
            return ExecuteTask(taskFactory, taskParameters, groupName, taskName);
        }
        /// <summary>
        /// Every string and Type overload ends here. The task is created with no parent and, unless
        /// creation was cancelled, run at once with initFromDb false and no child records loaded
        /// from the database. Returns the record, or null when it was not created.
        /// </summary>
        public DAL.Task ExecuteTask(ITaskFactory taskFactory, ITaskDescriptor taskParameters, string groupName, string taskName)
        {
            if (taskFactory == null) throw new ArgumentNullException("taskFactoryType");
            if (taskParameters == null) throw new ArgumentNullException("taskParameters");

            var task = CreateTask(null, taskFactory, taskParameters, groupName, taskName);
            if (task != null)
                ExecuteTaskInternal(false, task, null, null, 0, taskFactory, taskParameters);

            return task;
        }

        /// <summary>
        /// Only creates and saves the child record under parentTask. The empty group passed here is
        /// replaced by the parent's group in CreateTask, and the child is not run here.
        /// </summary>
        internal DAL.Task ExecuteChildTask(DAL.Task parentTask, ITaskFactory taskFactory, ITaskDescriptor taskParameters, string taskName)
        {
            if (taskFactory == null) throw new ArgumentNullException("taskFactoryType");
            if (taskParameters == null) throw new ArgumentNullException("taskParameters");

            var task = CreateTask(parentTask, taskFactory, taskParameters, string.Empty, taskName);                        
            return task;
        }

        /// <summary>
        /// Reloads a saved task and runs it with initFromDb true. A task whose Result is already
        /// set is not run again unless forceExecute clears Result, ResultCode and Results; its
        /// loaded children are still processed. Returns null when no record has this id.
        /// </summary>
        public DAL.Task ExecuteTask(long taskId, bool forceExecute = false, bool executeChildTasks = true)
        {
            var task = tasksDAL.Task_GetByTaskId(taskId);
            if (task != null)
            {
                var taskFactory = task.GetTaskFactory();
                var taskParameters = task.GetParameterDescriptor();
                DAL.Task[] childTasks = null;
                if (executeChildTasks)
                {
                    // Children are loaded here only for the top task. Deeper levels are loaded one
                    // child at a time inside the child loop.
                    childTasks = tasksDAL.Task_GetByParentTaskId(taskId, false);
                }
                if (forceExecute)
                {
                    task.Result = default(bool?);
                    task.ResultCode = default(int?);
                    task.Results = string.Empty;
                }

                ExecuteTaskInternal(true, task, childTasks, null, 0, taskFactory, taskParameters);
            }

            return task;
        }

        /// <summary>
        /// Runs one task and then, recursively, its children. childTaskContainer and index are set
        /// only for child runs; they link the new context to its parent context and to its slot in
        /// the parent's ChildTasks. The engine is obtained from the factory on every run, even when
        /// a stored result means it never executes, and it is disposed at the end.
        /// </summary>
        private void ExecuteTaskInternal(bool initFromDb, DAL.Task task, DAL.Task[] childTasks, ChildTask childTaskContainer, int index, ITaskFactory taskFactory = null, ITaskDescriptor taskParameters = null)
        {
            var exceptionAuditEntryGuid = Guid.Empty;
            var exceptionAuditEntryGuid2 = Guid.Empty;

            var taskExecutionContext = ExecuteTaskInternal_PrepareContext(initFromDb, task, childTasks, childTaskContainer, index, taskFactory, taskParameters);
            taskExecutionContext.TaskEngine = taskExecutionContext.TaskFactory.GetTask(taskExecutionContext);

            // A stored Result means the task finished earlier. The engine is then skipped, and the
            // stored result, code and description are rebuilt into TaskResult so the child loop
            // and the handlers can read them.
            var taskAlreadyCompleted = task.Result.HasValue;
            if (!taskAlreadyCompleted)
            {

                // When cancelled, the engine is not run. The success or failure hook below is
                // still chosen from the context's TaskResult, and the result is saved with code
                // -1.
                var isCanceled = !OnTaskExecuting_Internal(taskExecutionContext);
                if (!isCanceled)
                    taskExecutionContext.TaskResult = ExecuteTaskInternal_ExecuteTask(taskExecutionContext, out exceptionAuditEntryGuid);

                if (taskExecutionContext.TaskResult.Result)
                    ExecuteTaskInternal_OnSuccess(taskExecutionContext, out exceptionAuditEntryGuid2);
                else
                    ExecuteTaskInternal_OnFailure(taskExecutionContext, out exceptionAuditEntryGuid2);

                // The exception entry from the engine run takes priority over one from the success
                // or failure hook, so the saved AuditEntryId points at the first error.
                ExecuteTaskInternal_SaveTaskResult(taskExecutionContext, exceptionAuditEntryGuid != Guid.Empty ? exceptionAuditEntryGuid : exceptionAuditEntryGuid2, isCanceled);
                OnTaskExecuted_Internal(taskExecutionContext);
            }
            else
            {
                // GetValueOrDefault gives a code of 0 when no ResultCode was stored.
                taskExecutionContext.TaskResult = new TaskResult(task.Result.Value, task.ResultCode.GetValueOrDefault(), task.GetResultDescriptor());
            }

            // Children run after the parent's own result has been saved and before TaskCompleted,
            // so a parent's TaskCompleted fires only after its whole subtree has finished.
            ExecuteTaskInternal_ExecuteChildTasks(taskExecutionContext);

            OnTaskCompleted_Internal(taskExecutionContext);
            TaskExecutionContext_Debug(taskExecutionContext, "TASK COMPLETE");

            // Dispose resets TaskInitialized; the audit entry id it returns is not saved on the
            // task.
            ExecuteTaskInternal_Dispose(taskExecutionContext, out exceptionAuditEntryGuid);
        }

        /// <summary>
        /// Factory and parameters are rebuilt from the stored record when they are not supplied,
        /// which is the case for every child run. For a child, the new context is written back into
        /// its container so that the container refers to the child's context.
        /// </summary>
        private TaskExecutionContext ExecuteTaskInternal_PrepareContext(bool initFromDb, DAL.Task task, DAL.Task[] childTasks, ChildTask childTaskContainer, int index, ITaskFactory taskFactory = null, ITaskDescriptor taskParameters = null)
        {
            if (taskFactory == null) taskFactory = task.GetTaskFactory();
            if (taskParameters == null) taskParameters = task.GetParameterDescriptor();

            var tec = new TaskExecutionContext(this, initFromDb, task, childTasks, childTaskContainer != null ? childTaskContainer.ParentExecutionContext : null, taskFactory, taskParameters, index);
            if (childTaskContainer != null) childTaskContainer.ExecutionContext = tec;

            return tec;
        }

        /// <summary>
        /// Calls the engine's Init only while TaskInitialized is false. On failure the flag stays
        /// false, which callers treat as a failed run, and the audit entry id is returned so it can
        /// be saved.
        /// </summary>
        private void ExecuteTaskInternal_CheckInit(TaskExecutionContext taskExecutionContext, out Guid exceptionAuditEntryGuid)
        {
            exceptionAuditEntryGuid = Guid.Empty;
            if (!taskExecutionContext.TaskInitialized)
            {
                try
                {
                    taskExecutionContext.TaskEngine.Init(taskExecutionContext);

                    taskExecutionContext.TaskInitialized = true;
                }
                catch (Exception ex)
                {
                    var ae = Singleton<CommonAuditManager>.Instance.LogException(ex, this, taskExecutionContext.Task.TaskIdInt32);

                    exceptionAuditEntryGuid = ae.EntryID;

                    TaskExecutionContext_Debug(taskExecutionContext, "TASK EXCEPTION", ex.ToString());
                    OnTaskError_Internal(ex, ae, null, taskExecutionContext);
                }
            }
        }

        /// <summary>
        /// Only engines that implement IDisposable are disposed. Resetting TaskInitialized means a
        /// later CheckInit on this context would call Init again.
        /// </summary>
        private void ExecuteTaskInternal_Dispose(TaskExecutionContext taskExecutionContext, out Guid exceptionAuditEntryGuid)
        {
            exceptionAuditEntryGuid = Guid.Empty;
            if (taskExecutionContext.TaskEngine is IDisposable)
            {
                try
                {
                    (taskExecutionContext.TaskEngine as IDisposable).Dispose();
                    taskExecutionContext.TaskInitialized = false;
                }
                catch (Exception ex)
                {
                    var ae = Singleton<CommonAuditManager>.Instance.LogException(ex, this, taskExecutionContext.Task.TaskIdInt32);

                    exceptionAuditEntryGuid = ae.EntryID;

                    TaskExecutionContext_Debug(taskExecutionContext, "TASK EXCEPTION", ex.ToString());
                    OnTaskError_Internal(ex, ae, null, taskExecutionContext);
                }
            }
        }

        /// <summary>
        /// Always returns a non-empty TaskResult: the engine's result; a plain false when the
        /// engine threw or returned an empty result; or false with code -1 when Init failed.
        /// </summary>
        private TaskResult ExecuteTaskInternal_ExecuteTask(TaskExecutionContext taskExecutionContext, out Guid exceptionAuditEntryGuid)
        {
            exceptionAuditEntryGuid = Guid.Empty;
            var taskResult = new TaskResult();

            ExecuteTaskInternal_CheckInit(taskExecutionContext, out exceptionAuditEntryGuid);

            if (taskExecutionContext.TaskInitialized)
            {
                // Times only the engine's ExecuteTask call. The elapsed milliseconds are stored as
                // TimeTaken even when the call throws.
                var taskCompletedWatch = Stopwatch.StartNew();
                try
                {
                    TaskExecutionContext_Debug(taskExecutionContext, "TASK START");
                    taskResult = taskExecutionContext.TaskEngine.ExecuteTask(taskExecutionContext);
                    taskCompletedWatch.Stop();
                }
                catch (Exception ex)
                {
                    taskCompletedWatch.Stop();
                    var ae = Singleton<CommonAuditManager>.Instance.LogException(ex, this, taskExecutionContext.Task.TaskIdInt32);

                    exceptionAuditEntryGuid = ae.EntryID;

                    TaskExecutionContext_Debug(taskExecutionContext, "TASK EXCEPTION", ex.ToString());
                    OnTaskError_Internal(ex, ae, null, taskExecutionContext);
                }
                finally
                {
                    taskExecutionContext.Task.TimeTaken = Convert.ToInt32(taskCompletedWatch.ElapsedMilliseconds);

                    // An exception leaves taskResult as the empty default, and it is turned into a
                    // plain failure here.
                    if (taskResult.IsEmpty)
                    {
                        taskResult = new TaskResult(false);
                    }

                    TaskExecutionContext_Debug(taskExecutionContext, "TASK RESULT", $"Task result/code: {taskResult.ToString()}\nTime taken: {taskExecutionContext.Task.TimeTaken.Value.ToString()}\nChilds count: {taskExecutionContext.ChildTasks.Count}");
                }
            }
            else
            {
                TaskExecutionContext_Debug(taskExecutionContext, "TASK EXCEPTION", "Task not initialized");
                taskResult = new TaskResult(false, ResultCode_TaskCanceled);
            }
            return taskResult;
        }
        /// <summary>
        /// Runs only when the context lists at least one child. The engine is then asked for the
        /// total result, which is saved, so tasks without children never have their Total fields
        /// written here.
        /// </summary>
        private void ExecuteTaskInternal_ExecuteChildTasks(TaskExecutionContext taskExecutionContext)
        {
            if (taskExecutionContext.ChildTasks != null && taskExecutionContext.ChildTasks.Count > 0)
            {
                var isCanceled = !OnTaskChildsExecuting_Internal(taskExecutionContext);

                if (!isCanceled)
                {
                    bool allOk = ExecuteTaskInternal_ExecuteChildTasks_ForEach(taskExecutionContext);

                    ExecuteTaskInternal_ExecuteChildTasks_OnResult(taskExecutionContext, allOk);
                    ExecuteTaskInternal_SaveTaskTotalResult(taskExecutionContext);
                }
            }
        }
        /// <summary>
        /// Returns true only when every child's result is non-empty and true. A failing child does
        /// not stop the loop, so all children still run. For example, results true, false, true
        /// make allOk false after the second child, and the third still runs.
        /// </summary>
        private bool ExecuteTaskInternal_ExecuteChildTasks_ForEach(TaskExecutionContext taskExecutionContext)
        {
            bool allOk = true;
            var exceptionAuditEntryGuid = Guid.Empty;
            // The parent's engine must be initialised before its children run. This matters for a
            // task whose own run was skipped because its result was already stored.
            ExecuteTaskInternal_CheckInit(taskExecutionContext, out exceptionAuditEntryGuid);

            if (taskExecutionContext.TaskInitialized)
            {
                var childTasksCount = taskExecutionContext.ChildTasks.Count;

                TaskExecutionContext_Debug(taskExecutionContext, "CHILDTASKS START", $"Child tasks count: {childTasksCount}");
                var childTasksCompletedWatch = Stopwatch.StartNew();

                // childTasksCount is read again at the end of each pass, so entries appended to
                // ChildTasks while a child runs are reached in the same loop.
                for (int i = 0; i < childTasksCount; i++)
                {
                    var childTaskContainer = taskExecutionContext.ChildTasks[i];
                    try
                    {
                        DAL.Task[] grandChildTasks = null;

                        // Grandchildren are loaded from the database only for runs started from a
                        // stored record; otherwise the child run starts with no grandchild
                        // records.
                        if (taskExecutionContext.InitFromDb)
                        {
                            grandChildTasks = tasksDAL.Task_GetByParentTaskId(childTaskContainer.Task.TaskId.Value, false);
                        }

                        // Recursive call: the child's context gets this context as its parent, and
                        // the child runs its own children before this loop moves on, so the tree
                        // is processed depth first.
                        ExecuteTaskInternal(taskExecutionContext.InitFromDb, childTaskContainer.Task, grandChildTasks, childTaskContainer, i);
                    }
                    catch (Exception ex)
                    {
                        // Errors escaping a child run are logged against the parent's task id, and
                        // the loop carries on with the next child.
                        var ae = Singleton<CommonAuditManager>.Instance.LogException(ex, this, taskExecutionContext.Task.TaskIdInt32);

                        TaskExecutionContext_Debug(taskExecutionContext, "CHILDTASKS EXCEPTION", ex.ToString());
                        OnTaskError_Internal(ex, ae, null, taskExecutionContext);
                    }

                    // Reads the container's result after the run. Once allOk is false, && stops
                    // evaluating the rest of the expression.
                    allOk = allOk && (!childTaskContainer.Result.IsEmpty && childTaskContainer.Result.Result);
                    childTasksCount = taskExecutionContext.ChildTasks.Count();
                    TaskExecutionContext_Debug(taskExecutionContext, "CHILDTASKS CONTINUE", $"Current index: {i}\nChild tasks count: {childTasksCount}\nAll results ok:{allOk}");
                }

                childTasksCompletedWatch.Stop();
                // TotalTimeTaken covers only the child loop, not the parent's own run.
                taskExecutionContext.Task.TotalTimeTaken = Convert.ToInt32(childTasksCompletedWatch.ElapsedMilliseconds);

                TaskExecutionContext_Debug(taskExecutionContext, "CHILDTASKS COMPLETE", $"Child tasks count: {childTasksCount}\nAll results ok:{allOk}\nTotal time taken:{taskExecutionContext.Task.TotalTimeTaken}");
            }
            else
            {
                // When Init fails, allOk is derived from a failed TaskResult carrying code -1
                // rather than from any child.
                TaskExecutionContext_Debug(taskExecutionContext, "CHILDTASKS EXCEPTION", "Task not initialized");
                allOk = (bool)new TaskResult(false, ResultCode_TaskCanceled);
            }


            return allOk;
        }
        /// <summary>
        /// The engine turns allOk into the task's total result. An exception or an empty answer
        /// leaves a plain false total.
        /// </summary>
        private void ExecuteTaskInternal_ExecuteChildTasks_OnResult(TaskExecutionContext taskExecutionContext, bool allChildTasksCompletedSuccessully)
        {
            try
            {
                taskExecutionContext.TotalTaskResult = taskExecutionContext.TaskEngine.OnChildTasksResult(taskExecutionContext, allChildTasksCompletedSuccessully);
            }
            catch (Exception ex)
            {
                var ae = Singleton<CommonAuditManager>.Instance.LogException(ex, this, taskExecutionContext.Task.TaskIdInt32);
                TaskExecutionContext_Debug(taskExecutionContext, "CHILDTASKS EXCEPTION (OnResult)", AuditEntry_FormatForOutput(ae));
                OnTaskError_Internal(ex, ae, null, taskExecutionContext);
            }
            finally
            {
                if (taskExecutionContext.TotalTaskResult.IsEmpty)
                    taskExecutionContext.TotalTaskResult = new TaskResult(false);
            }
        }
        /// <summary>
        /// Marks the task completed with local time and copies TaskResult into the record.
        /// AuditEntryId is written only when there is an error entry; otherwise the id from an
        /// earlier run is kept.
        /// </summary>
        private void ExecuteTaskInternal_SaveTaskResult(TaskExecutionContext executionContext, Guid exceptionAuditEntryGuid, bool isCanceled)
        {
            executionContext.Task.IsCompleted = true;
            executionContext.Task.DateCompleted = DateTime.Now;
            if (exceptionAuditEntryGuid != Guid.Empty)
                executionContext.Task.AuditEntryId = exceptionAuditEntryGuid;

            // A cancelled run is stored as false with code -1 whatever TaskResult holds, but its
            // description, if any, is still serialized.
            if (isCanceled)
            {
                executionContext.Task.Result = false;
                executionContext.Task.ResultCode = TasksManager.ResultCode_TaskCanceled;
                executionContext.Task.Results = executionContext.TaskResult.ResultDescription != null ? executionContext.TaskResult.ResultDescription.SerializeToString() : string.Empty;
            }
            else
            {
                executionContext.Task.Result = executionContext.TaskResult.Result;
                executionContext.Task.ResultCode = executionContext.TaskResult.ResultCode;
                executionContext.Task.Results = executionContext.TaskResult.ResultDescription != null ? executionContext.TaskResult.ResultDescription.SerializeToString() : string.Empty;
            }

            // A failed save does not throw. Instead, a Failure audit entry is created and logged,
            // and TaskError is raised with a null exception.
            var result = Obrovio.Common.DAL.UniformDatabaseAccess<DAL.TasksDAL>.Instance.Task_Save(executionContext.Task);
            if (!result)
            {
                var ae = Singleton<CommonAuditManager>.Instance.Create(this, "ExecuteTaskInternal_SaveTask", "Task save FAILED", AuditType.Failure, executionContext.Task.TaskIdInt32, string.Empty);
                Singleton<CommonAuditManager>.Instance.LogEntry(ae);
                TaskExecutionContext_Debug(executionContext, "TASK EXCEPTION", AuditEntry_FormatForOutput(ae));
                OnTaskError_Internal(null, ae, null, executionContext);
            }
        }
        /// <summary>
        /// Saves the record a second time, after the children have run, with the completion time of
        /// the whole subtree.
        /// </summary>
        private void ExecuteTaskInternal_SaveTaskTotalResult(TaskExecutionContext executionContext)
        {
            executionContext.Task.TotalDateCompleted = DateTime.Now;

            // Total fields are written when none are stored yet, or when the context holds a
            // non-empty total. After the OnResult step the total is never empty, so on this path
            // the fields are always written.
            if (!executionContext.Task.TotalResult.HasValue || (executionContext.Task.TotalResult.HasValue && !executionContext.TotalTaskResult.IsEmpty))
            {
                executionContext.Task.TotalResult = executionContext.TotalTaskResult.Result;
                executionContext.Task.TotalResultCode = executionContext.TotalTaskResult.ResultCode;
                executionContext.Task.TotalResults = executionContext.TotalTaskResult.ResultDescription != null ? executionContext.TotalTaskResult.ResultDescription.SerializeToString() : string.Empty;
            }

            var result = Obrovio.Common.DAL.UniformDatabaseAccess<DAL.TasksDAL>.Instance.Task_Save(executionContext.Task);
            if (!result)
            {
                var ae = Singleton<CommonAuditManager>.Instance.Create(this, "ExecuteTaskInternal_SaveTaskTotalResult", "Task save FAILED", AuditType.Failure, executionContext.Task.TaskIdInt32, string.Empty);
                Singleton<CommonAuditManager>.Instance.LogEntry(ae);
                TaskExecutionContext_Debug(executionContext, "TASK EXCEPTION", AuditEntry_FormatForOutput(ae));
                OnTaskError_Internal(null, ae, null, executionContext);
            }
        }
        /// <summary>
        /// A failure in OnTaskSuccess is logged and reported but does not change the saved Result.
        /// Its entry id is saved only if the engine run itself produced none.
        /// </summary>
        private void ExecuteTaskInternal_OnSuccess(TaskExecutionContext taskExecutionContext, out Guid exceptionAuditEntryGuid)
        {
            exceptionAuditEntryGuid = Guid.Empty;
            try
            {
                taskExecutionContext.TaskEngine.OnTaskSuccess(taskExecutionContext);
            }
            catch (Exception ex)
            {
                var ae = Singleton<CommonAuditManager>.Instance.LogException(ex, this, taskExecutionContext.Task.TaskIdInt32);
                exceptionAuditEntryGuid = ae.EntryID;
                TaskExecutionContext_Debug(taskExecutionContext, "TASK EXCEPTION (OnSuccess)", AuditEntry_FormatForOutput(ae));
                OnTaskError_Internal(ex, ae, null, taskExecutionContext);
            }
        }
        /// <summary>
        /// Same handling as OnSuccess, but for the engine's OnTaskFailure callback.
        /// </summary>
        private void ExecuteTaskInternal_OnFailure(TaskExecutionContext taskExecutionContext, out Guid exceptionAuditEntryGuid)
        {
            exceptionAuditEntryGuid = Guid.Empty;
            try
            {
                taskExecutionContext.TaskEngine.OnTaskFailure(taskExecutionContext);
            }
            catch (Exception ex)
            {
                var ae = Singleton<CommonAuditManager>.Instance.LogException(ex, this, taskExecutionContext.Task.TaskIdInt32);
                exceptionAuditEntryGuid = ae.EntryID;
                TaskExecutionContext_Debug(taskExecutionContext, "TASK EXCEPTION (OnFailure)", AuditEntry_FormatForOutput(ae));
                OnTaskError_Internal(ex, ae, null, taskExecutionContext);
            }
        }

        #endregion
        #region Task execution debug
        /// <summary>
        /// Builds one header line: the time, the id path from the outermost task down to this one,
        /// the name path, and the header text. Walking up the parent contexts prepends each level,
        /// so a child 345 under parent 12 gives ids 12\345 and names Parent\Child. The id column
        /// width is the longest id times the depth, plus one separator per extra level: 3*2+1 = 7
        /// here.
        /// </summary>
        private string TaskExecutionContext_Debug_FormatHeader(TaskExecutionContext taskExecutionContext, string headerLine)
        {
            var ctx = taskExecutionContext;
            var taskIdLineStart = string.Empty;
            var taskNameLineStart = string.Empty;
            var contextCounter = 0;
            var maxTaskIdLength = 0;
            while (ctx != null)
            {
                // The separator goes in front of the part already built, which belongs to the
                // deeper levels.
                if (!String.IsNullOrEmpty(taskIdLineStart))
                    taskIdLineStart = @"\" + taskIdLineStart;

                if (!String.IsNullOrEmpty(taskNameLineStart))
                    taskNameLineStart = @"\" + taskNameLineStart;

                taskIdLineStart = ctx.Task.TaskId.ToString() + taskIdLineStart;
                taskNameLineStart = ctx.Task.Name + taskNameLineStart;

                contextCounter++;

                maxTaskIdLength = Math.Max(maxTaskIdLength, ctx.Task.TaskId.ToString().Length);

                ctx = ctx.ParentExecutionContext;
            }

            var headerFirstLineTaskIdMaxLen = (maxTaskIdLength * contextCounter + (contextCounter - 1));
            // When the ids fill that width exactly, three more characters are added (a backslash
            // plus " >"). For example, a single task 42 has width 2, which becomes 5.
            if (headerFirstLineTaskIdMaxLen == taskIdLineStart.Length)
                headerFirstLineTaskIdMaxLen += (@"\" + " >").Length;

            var header = $"{DateTime.Now.ToLongTimeString()}   {taskIdLineStart.ToFixedLength(headerFirstLineTaskIdMaxLen)}{taskNameLineStart}   {headerLine}";

            return header;
        }
        /// <summary>
        /// Indents each message line by three spaces per context level, the length of a backslash
        /// plus " &gt;", so a child of one parent gets six. Input lines are split again on CR and
        /// LF with empty pieces removed, which drops blank lines and the empty entries left by
        /// splitting CRLF text one character at a time.
        /// </summary>
        private string[] TaskExecutionContext_Debug_FormatLines(TaskExecutionContext taskExecutionContext, string[] lines)
        {
            var ctx = taskExecutionContext;
            var contextCounter = 0;
            while (ctx != null) { contextCounter += (@"\" + " >").Length; ctx = ctx.ParentExecutionContext; }
            var linesPrefix = new string(' ', contextCounter);

            var valueList = new List<string>(lines.Length);
            foreach (var line in lines)
            {
                var splitted = line.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (var s in splitted)
                {
                    valueList.Add(linesPrefix + s);
                }
            }

            return valueList.ToArray();
        }
        /// <summary>
        /// The console colour is set to red for errors and reset only when a non-error line follows
        /// a red one, so any other colour set by the host stays in place.
        /// </summary>
        private void TaskExecutionContext_Debug_WriteOut(string value, bool isError)
        {
            if (OutputDebugInfo)
            {
                Debugger.Debug(value);
            }
            if (ConsoleOutputDebugInfo)
            {
                if (isError)
                    Console.ForegroundColor = ConsoleColor.Red;

                if (!isError && Console.ForegroundColor == ConsoleColor.Red)
                    Console.ResetColor();

                Console.WriteLine(value);
            }
        }
        /// <summary>
        /// Any exception while formatting or writing is sent to the debugger only, so debug output
        /// never interrupts task execution.
        /// </summary>
        private void TaskExecutionContext_Debug_Write(TaskExecutionContext taskExecutionContext, string headerLine, string[] lines)
        {
            try
            {
                var header = TaskExecutionContext_Debug_FormatHeader(taskExecutionContext, headerLine);
                var formattedLines = TaskExecutionContext_Debug_FormatLines(taskExecutionContext, lines);

                // Headers mentioning "exception" or "error", compared case-insensitively, are
                // written in red together with all their lines.
                var isError = headerLine.Contains(StringComparison.InvariantCultureIgnoreCase, "exception", "error");
                TaskExecutionContext_Debug_WriteOut(header, isError);
                foreach (var value in formattedLines) TaskExecutionContext_Debug_WriteOut(value, isError);
                // A blank separator line follows any message that had body lines.
                if (formattedLines.Length > 0) TaskExecutionContext_Debug_WriteOut(String.Empty, false);
            }
            catch (Exception exc)
            {
                Debugger.Debug(exc);
            }
        }

        /// <summary>
        /// Shared empty array for messages that consist of a header only.
        /// </summary>
        static readonly string[] EmptyLines = new string[0];
        private void TaskExecutionContext_Debug(TaskExecutionContext taskExecutionContext, string headerLine)
        {
            TaskExecutionContext_Debug(taskExecutionContext, headerLine, EmptyLines);
        }
        /// <summary>
        /// Splits on each newline character separately, so CRLF text yields empty entries.
        /// FormatLines drops them for output, while TaskDebug handlers receive them as split.
        /// </summary>
        private void TaskExecutionContext_Debug(TaskExecutionContext taskExecutionContext, string headerLine, string lines)
        {
            TaskExecutionContext_Debug(taskExecutionContext, headerLine, lines.Split(Environment.NewLine.ToCharArray()));
        }
        /// <summary>
        /// Internal entry point with an empty header, for callers outside this class that have only
        /// message lines.
        /// </summary>
        internal void TaskExecutionContext_Debug(TaskExecutionContext taskExecutionContext, string[] lines)
        {
            TaskExecutionContext_Debug(taskExecutionContext, String.Empty, lines);
        }
        /// <summary>
        /// Writing is skipped when both outputs are off, but TaskDebug is raised regardless, and it
        /// receives only the lines, not the header text.
        /// </summary>
        private void TaskExecutionContext_Debug(TaskExecutionContext taskExecutionContext, string headerLine, string[] lines)
        {
            if (OutputDebugInfo || ConsoleOutputDebugInfo)
            {
                TaskExecutionContext_Debug_Write(taskExecutionContext, headerLine, lines);
            }

            if (TaskDebug != null)
            {
                try
                {
                    var e = new TaskDebugOutputEventArgs(taskExecutionContext, lines);
                    TaskDebug(this, e);
                }
                catch (Exception exc)
                {
                    // A failing TaskDebug handler is always logged. It is written to the output
                    // and reported through TaskError only when one of the outputs is enabled.
                    var ae = Singleton<CommonAuditManager>.Instance.LogException(exc, this, taskExecutionContext.Task.TaskIdInt32);
                    if (OutputDebugInfo || ConsoleOutputDebugInfo)
                    {
                        TaskExecutionContext_Debug_Write(taskExecutionContext, "TASKS MANAGER EXCEPTION (Debug)", AuditEntry_FormatForOutput(ae));

                        OnTaskError_Internal(exc, ae, null, taskExecutionContext);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// When true, debug lines are sent through Debugger.Debug.
        /// </summary>
        public bool OutputDebugInfo { get; set; }
        /// <summary>
        /// When true, debug lines are written to the console, in red for error headers.
        /// </summary>
        public bool ConsoleOutputDebugInfo { get; set; }

        public object RuntimeContainer { get; set; }


        /// <summary>
        /// A multi-line audit message becomes a header "EventName (EntryID)" followed by each
        /// message line; a single-line message becomes one "EventName: Message" line.
        /// </summary>
        private string[] AuditEntry_FormatForOutput(AuditEntry ae)
        {
            var hasNewLine = ae.Message.Contains(Environment.NewLine);
            if (hasNewLine)
            {
                var valueList = new List<string>();
                valueList.Add($"{ae.EventName} ({ae.EntryID})");
                var lines = ae.Message.Split(Environment.NewLine.ToCharArray());
                valueList.AddRange(lines);
                return valueList.ToArray();
            }
            else
            {
                var onlyLine = $"{ae.EventName}: {ae.Message}";
                return new string[] { onlyLine };
            }
        }

        #region IAuditable

        /// <summary>
        /// Source name recorded in audit entries where this manager is passed as the source.
        /// </summary>
        public string AuditSourceName => "TasksManager";

        /// <summary>
        /// Names the item id that the audit calls above pass as the task's TaskIdInt32.
        /// </summary>
        public string ItemID_Name => "TaskId";

        public string ItemName_Description => String.Empty;

        #endregion

    }
}
