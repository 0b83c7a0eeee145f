/*
 * Summarizes one task for listing: its id, an optional parent id, whether it has children, its
 * dates as preformatted strings, its errors and an optional result code.
 */
namespace Obrovio.CMS.WebApi.Model
{
    public class TaskResult
    {
        public long TaskId { get; set; }
        public long? ParentTaskId { get; set; }
        public bool HasChildren { get; set; }
        public string Name { get; set; }
        public string Parameters { get; set; }
        public string DateCreated { get; set; }
        public string DateCompleted { get; set; }
        public string Errors { get; set; }
        public int? ResultCode { get; set; }
    }
}
