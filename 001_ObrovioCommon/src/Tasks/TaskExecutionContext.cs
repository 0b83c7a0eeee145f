using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common.Tasks.DAL;

namespace Obrovio.Common.Tasks
{
    public class TaskExecutionContext
    {
        private TasksManager tasksManager;

        /// <summary>
        /// Występuje, gdy zadanie w trakcie wykonywania poleci wypisanie diagnostyki
        /// </summary>
        public event EventHandler<TaskDebugOutputEventArgs> TaskDebug;

        /// <summary>
        /// task must not be null, because its group and name are copied right away.
        /// </summary>
        internal TaskExecutionContext(TasksManager tasksManager, bool initFromDb, Task task, Task[] childTasks,
            TaskExecutionContext parentExecutionContext, ITaskFactory taskFactory,
            ITaskDescriptor taskParameters, int index)
        {
            this.tasksManager = tasksManager;
            InitFromDb = initFromDb;
            Task = task;
            TaskFactory = taskFactory;
            TaskParameters = taskParameters;
            GroupName = task.GroupName;
            TaskName = task.Name;
            ParentExecutionContext = parentExecutionContext;
            Index = index;
            TaskInitialized = false;

            ChildTasks = new List<ChildTask>();

            // Children known when the context is built become ChildTask entries whose parent is
            // this context.
            if (childTasks != null)
                ChildTasks.AddRange(childTasks.Select(ct => new ChildTask(ct, this)));
        }

        /// <summary>
        /// Informuje, czy zadanie zostało zainicjowane każdorazowe przy wywołaniu, czy zostało zainicjowane
        /// z plików zawartych w bazie danych.
        /// </summary>
        internal bool InitFromDb { get; private set; }

        /// <summary>
        /// Zapewnia dostęp do kontekstu zadania nadrzędnego.
        /// </summary>
        public TaskExecutionContext ParentExecutionContext { get; private set; }

        /// <summary>
        /// Obiekt reprezentujący zadanie.
        /// </summary>
        public Task Task { get; private set; }

        /// <summary>
        /// Fabryka zadania reprezentowanego przez obiekt <see cref="Task"/>.
        /// </summary>
        public ITaskFactory TaskFactory { get; private set; }

        /// <summary>
        /// Obiekt z parametrami zadania.
        /// </summary>
        public ITaskDescriptor TaskParameters { get; private set; }

        /// <summary>
        /// Nazwa grupy zadań.
        /// </summary>
        public string GroupName { get; private set; }

        /// <summary>
        /// Nazwa zadania.
        /// </summary>
        public string TaskName { get; private set; }

        /// <summary>
        /// Obiekt wykonujący zadanie reprezentowane przez obiekt <see cref="Task"/>.
        /// </summary>
        public ITask TaskEngine { get; internal set; }

        /// <summary>
        /// Zawiera obiekt informacji wynikowej (deskryptor) zadania.
        /// </summary>
        public TaskResult TaskResult { get; internal set; }

        /// <summary>
        /// Zawiera obiekt informacji wynikowej całej ścieżki zadań nadrzędnych i podrzędnych
        /// </summary>
        public TaskResult TotalTaskResult { get; internal set; }

        /// <summary>
        /// Zmienna będąca we władaniu zadań.
        /// </summary>
        public object RuntimeContainer { get; set; }

        /// <summary>
        /// Zapewnia dostęp do referencji do menadżera zadań.
        /// </summary>
        public TasksManager TasksManager { get { return tasksManager; } }

        /// <summary>
        /// Indeks wykonywanego zadania.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Informuje, czy to zadanie zostało zainicjalizowane.
        /// </summary>
        public bool TaskInitialized { get; internal set; }

        /// <summary>
        /// Zapewnia dostęp do listy wszystkich uruchomionych zadań podrzędnych.
        /// </summary>
        public List<ChildTask> ChildTasks { get; private set; }

        /// <summary>
        /// Wykonuje zadanie podrzędne.
        /// </summary>
        /// <param name="taskParameters">Parametry dla nowego zadania.</param>
        /// <param name="taskName">Nazwa nowego zadania.</param>
        public void ExecuteChildTask(ITaskDescriptor taskParameters, string taskName)
        {
            // The child is created with this task's own factory.
            ExecuteChildTask(TaskFactory, taskParameters, taskName);
        }

        /// <summary>
        /// Wykonuje zadanie podrzędne, tworząc fabrykę zadań podanego typu.
        /// </summary>
        /// <param name="taskFactoryType">Typ fabryki zadań.</param>
        /// <param name="taskParameters">Parametry dla nowego zadania.</param>
        /// <param name="taskName">Nazwa nowego zadania.</param>
        public void ExecuteChildTask(Type taskFactoryType, ITaskDescriptor taskParameters, string taskName)
        {
            if (taskFactoryType == null)
                throw new ArgumentNullException("taskFactoryType");

            // The type needs a public parameterless constructor. A type that is not an
            // ITaskFactory gives a null factory, with no error raised here.
            var factory = Activator.CreateInstance(taskFactoryType) as ITaskFactory;
            ExecuteChildTask(factory, taskParameters, taskName);
        }

        /// <summary>
        /// Wykonuje zadanie podrzędne.
        /// </summary>
        /// <param name="taskFactory">Fabryka zadań.</param>
        /// <param name="taskParameters">Parametry dla nowego zadania.</param>
        /// <param name="taskName">Nazwa nowego zadania.</param>
        public ChildTask ExecuteChildTask(ITaskFactory taskFactory, ITaskDescriptor taskParameters, string taskName)
        {
            // The manager runs the child; the returned Task is then recorded in ChildTasks, so
            // this list also holds every child started at run time.
            Task t = tasksManager.ExecuteChildTask(Task, taskFactory, taskParameters, taskName);
            var childTask = new ChildTask(t, this);
            ChildTasks.Add(childTask);
            return childTask;
        }

        public void Debug(string value)
        {
            Debug(new string[] { value });
        }

        public void Debug(string[] lines)
        {
            // Local handlers are called first; the manager is always told as well, even when no
            // handler is attached.
            if (TaskDebug != null)
            {
                var ev = new TaskDebugOutputEventArgs(this, lines);
                TaskDebug(this, ev);
            }

            tasksManager.TaskExecutionContext_Debug(this, lines);
        }
    }
}
