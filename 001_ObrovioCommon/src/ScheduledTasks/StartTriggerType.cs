namespace Obrovio.Common.ScheduledTasks
{
	/// <summary>
	/// What starts a scheduled task.
	/// </summary>
	public enum StartTriggerType
    {
		// manual or event driven tasks
		Manual,
		// scheduled tasks
		Schedule,
		// event driven tasks
		Event,
		// one time tasks
		Once
	}
}
