/*
 * Optional filter for exporting alarms: agent id and a date range.
 */
using System;

namespace Evvitor.API.ViewModels
{
    public class AlarmForExportParametersViewModel
    {
        public int? IdAgenta { get; set; }
        public DateTime? DateMin { get; set; }
        public DateTime? DateMax { get; set; }
    }
}
