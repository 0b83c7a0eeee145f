/*
 * Adds an optional agent id to the shared paging request parameters.
 */
using Obrovio.Common.DAL.Paging;

namespace Evvitor.API.ViewModels
{
    public class ForListPageParameters : PageRequestParameters
    {
        public int? IdAgenta { get; set; }
    }
}
