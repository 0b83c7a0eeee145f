/*
 * Chart request for one agent: a start date, an end date and an Interval.
 */
using System;

namespace Evvitor.API.ViewModels
{
   public class OdczytyForChartParametersViewModel
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Interval { get; set; }
        public int IdAgenta { get; set; }
    }
}
