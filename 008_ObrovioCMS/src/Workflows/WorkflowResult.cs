/*
 * Workflow outcome: success, failure or canceled, numbered 1 to 3.
 */
namespace Obrovio.CMS.Workflows
{
	public enum WorkflowResult : byte
	{
		Success = 1,
		Failure = 2,
		Canceled = 3,
	}
}
