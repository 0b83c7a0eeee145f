/*
 * Groups the filter, sort and paging inputs for a list query. No defaults are set, so a missing
 * sort list stays null and the page values stay 0.
 */
using System.Collections.Generic;
using Obrovio.Common.DAL.Paging;

using Newtonsoft.Json;

namespace Evvitor.Web.API.Models
{
    public class RequestParameters
    {
        public FilterContainer filter { get; set; }
        public List<SortDescription> sort { get; set; }
        public int pageNumber { get; set; }
        public int pageSize { get; set; }
    }
}
