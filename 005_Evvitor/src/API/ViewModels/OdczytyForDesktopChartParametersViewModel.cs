/*
 * Chart request with start and end dates and an Interval, but no agent id.
 */
using System;

namespace Evvitor.API.ViewModels
{
    public class OdczytyForDesktopChartParametersViewModel
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Interval { get; set; }
    }
}
