/*
 * Filter group pairing a logic string with FlattenedFilter entries.
 */
using System.Collections.Generic;

namespace Evvitor.API.ViewModels
{
    public class FilterKendo
    {
        public string logic { get; set; }
        public List<FlattenedFilter> filters { get; set; }
    }
}
