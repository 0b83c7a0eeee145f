/*
 * Dashboard totals: LiczbaZakladowBezAlarmu and LiczbaZakladowZAlarmem counts, plus a list of
 * DashboardOverallAlarmViewModel entries, each giving an alarm type, a no-alarm count and optional
 * counts overall and for degrees 1 to 4.
 */
using System.Collections.Generic;

namespace Evvitor.API.ViewModels
{
    public class DashboardOverallAlarmViewModel
    {
        public byte Typ { get; set; }
        public int LicznikBrakuAlarmow { get; set; }
        public int? LicznikAlarmowOgolny { get; set; }
        public int? LicznikAlarmowStopien1 { get; set; }
        public int? LicznikAlarmowStopien2 { get; set; }
        public int? LicznikAlarmowStopien3 { get; set; }
        public int? LicznikAlarmowStopien4 { get; set; }
    }

    public class DashboardOverallViewModel
    {
        public int LiczbaZakladowBezAlarmu { get; set; }
        public int LiczbaZakladowZAlarmem { get; set; }
        public List<DashboardOverallAlarmViewModel> Alarmy { get; set; }
        /// <summary>
        /// Starting with an empty Alarmy list lets callers add entries without a null check.
        /// </summary>
        public DashboardOverallViewModel()
        {
            Alarmy = new List<DashboardOverallAlarmViewModel>();
        }
    }
}
