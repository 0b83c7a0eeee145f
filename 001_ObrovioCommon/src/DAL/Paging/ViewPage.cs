using System.Linq;

namespace Obrovio.Common.DAL.Paging
{
    /// <summary>
    /// Provides all the information required to display one page from a list containing multiple pages.
    /// </summary>
    public class ViewPage<T> where T: class
    {
        /// <summary>
        /// Total number of database rows, beyond the current page, that can be fetched and displayed.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// the current page number.
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// the current page size.
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// Set of rows in the current page size.
        /// </summary>
        public T[] Rows { get; set; }
    }
}
