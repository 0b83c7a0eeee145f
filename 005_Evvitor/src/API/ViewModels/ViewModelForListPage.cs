/*
 * Generic wrapper for one page of rows, with a count and page number.
 */
namespace Evvitor.API.ViewModels
{
    public class ViewModelForListPage<T> where T: class
    {
        public T[] Rows { get; set; }
        public int Count { get; set; }
        public int PageNumber { get; set; }
    }
}
