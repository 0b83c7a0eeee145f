namespace Obrovio.Common.Tasks
{
	/// <summary>
	/// A queued job the host runs in order: Init, ExecuteTask, then OnTaskSuccess or OnTaskFailure.
	/// A parent job is afterwards given OnChildTasksResult.
	/// </summary>
	public interface ITask
    {
        /// <summary>
        /// Initializes the specified execution context.
        /// </summary>
        void Init(TaskExecutionContext context);

		/// <summary>
		/// Executes the task based on the execution context
		/// </summary>
		TaskResult ExecuteTask(TaskExecutionContext context);

		/// <summary>
		/// Called when the task was excecuted successfully
		/// </summary>
		void OnTaskSuccess(TaskExecutionContext context);

		/// <summary>
		/// Called when the task executed with error
		/// </summary>
		void OnTaskFailure(TaskExecutionContext context);

        /// <summary>
        /// Called when a Parent Task has child tasks that executed with the Child Task Status. the Parent can adjust and return its Status according
        /// to the statii of the child Tasks.
        /// </summary>
        TaskResult OnChildTasksResult(TaskExecutionContext context, bool allChildTasksCompletedSuccessully);
    }

	/// <summary>
	/// The host serialization process needs to know how to do this serialzation on the HOST side.
	/// </summary>
	public interface ITaskDescriptor
	{
		// Needs to be able to determine whether all the serialization strings are compatible
		public bool IsValid { get; }

		/// <summary>
		/// The string returned here must be accepted back by the matching ITaskFactory method that
		/// builds the descriptor from a string.
		/// </summary>
		public string SerializeToString();
	}

	/// <summary>
	/// This is the implementation of the Task Factory to be provided by the customer. 
	/// </summary>
	public interface ITaskFactory
    {
		/// <summary>
		/// Returns an instance of Task that has not yet been initialized. This is so we don't initialize Tasks that won't be run for a
		/// long time (e.g. if they are in a queue)
		/// </summary>
		ITask GetTask(TaskExecutionContext executionContext);

		/// <summary>
		/// Returns an instance of the Task Descriptor object. This will abstract the Host from how the parameters are 
		/// structured within the Task Paramteters. It will live on the Host's side for the lifetime of the job.
		/// </summary>
		ITaskDescriptor GetTaskParametersDescriptor(string taskDescriptionStr);

        /// <summary>
        /// Returns an instance of the Task Descriptor object. This will abstract the Host from how the parameters are 
        /// structured within the Task Paramteters. It will live on the Host's side for the lifetime of the job.
        /// NOTE this is only for testing purposes.
        /// </summary>
        ITaskDescriptor GetTaskResultDescriptor(string taskDescriptionStr);

        /// <summary>
        /// Returns an instance of the Task Descriptor object. This will abstract the Host from how the parameters are 
        /// structured within the Task Paramteters. It will live on the Host's side for the lifetime of the job.
        /// NOTE this is only for testing purposes.
        /// </summary>
        ITaskDescriptor GetTotalTaskResultDescriptor(string taskDescriptionStr);
    }
}
