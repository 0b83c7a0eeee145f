/*
 * Holds one controller reading: an int and a short for each of eight channels K1–K8, an int and a
 * double each for temperature and flow, two lid sensors and pump state. It also holds per-channel
 * WartośćKnZeroProcentSterownik, WartośćKnStoProcentSterownik and OffsetKn fields. These start
 * null and are filled by SetMinMaxAndOffsetChannelConfigs only from settings already in force at
 * DataOdczytu, so DataOdczytu must be set before that call. IsSentToCloud starts false on each new
 * instance.
 */
using Newtonsoft.Json;
using Evvitor.Interfaces;

namespace Evvitor.Model
{
    public class OdczytSterownika
    {
        /// <summary>
        /// Public per-instance lock target; nothing in this class locks on it, so any
        /// synchronisation over a reading depends on callers sharing this object.
        /// </summary>
        public object LockObj = new object();

        public long Id { get; set; }
        public DateTime DataOdczytu { get; set; }

        /// <summary>
        /// Each channel Kn pairs an int WartośćKn with a short ProcentKn; both are nullable, and
        /// this class does not derive one from the other.
        /// </summary>
        public int? WartośćK1 { get; set; }
        public short? ProcentK1 { get; set; }

        public int? WartośćK2 { get; set; }
        public short? ProcentK2 { get; set; }

        public int? WartośćK3 { get; set; }
        public short? ProcentK3 { get; set; }

        public int? WartośćK4 { get; set; }
        public short? ProcentK4 { get; set; }

        public int? WartośćK5 { get; set; }
        public short? ProcentK5 { get; set; }

        public int? WartośćK6 { get; set; }
        public short? ProcentK6 { get; set; }

        public int? WartośćK7 { get; set; }
        public short? ProcentK7 { get; set; }

        public int? WartośćK8 { get; set; }
        public short? ProcentK8 { get; set; }

        public int? WartośćTemperatury { get; set; }
        public double? Temperatura { get; set; }

        public int? WartośćPrzepływomierza { get; set; }
        public double? LitryPrzepływomierza { get; set; }

        public bool? CzujnikOtwarciaPokrywyPrzód { get; set; }
        public bool? CzujnikOtwarciaPokrywyTył { get; set; }

        public bool? StanPompy { get; set; }

        /// <summary>
        /// Filled by SetMinMaxAndOffsetChannelConfigs: setting M01 fills the K1 fields, M02 fills
        /// K2, and so on up to M08 and K8.
        /// </summary>
        public int? WartośćK1ZeroProcentSterownik { get; set; }
        public int? WartośćK1StoProcentSterownik { get; set; }

        public int? WartośćK2ZeroProcentSterownik { get; set; }
        public int? WartośćK2StoProcentSterownik { get; set; }

        public int? WartośćK3ZeroProcentSterownik { get; set; }
        public int? WartośćK3StoProcentSterownik { get; set; }

        public int? WartośćK4ZeroProcentSterownik { get; set; }
        public int? WartośćK4StoProcentSterownik { get; set; }

        public int? WartośćK5ZeroProcentSterownik { get; set; }
        public int? WartośćK5StoProcentSterownik { get; set; }

        public int? WartośćK6ZeroProcentSterownik { get; set; }
        public int? WartośćK6StoProcentSterownik { get; set; }

        public int? WartośćK7ZeroProcentSterownik { get; set; }
        public int? WartośćK7StoProcentSterownik { get; set; }

        public int? WartośćK8ZeroProcentSterownik { get; set; }
        public int? WartośćK8StoProcentSterownik { get; set; }
        public int? OffsetK1 { get; set; }
        public int? OffsetK2 { get; set; }
        public int? OffsetK3 { get; set; }
        public int? OffsetK4 { get; set; }
        public int? OffsetK5 { get; set; }
        public int? OffsetK6 { get; set; }
        public int? OffsetK7 { get; set; }
        public int? OffsetK8 { get; set; }

        /// <summary>
        /// Nothing in this class changes it after construction.
        /// </summary>
        public bool IsSentToCloud { get; set; } = false;

        /// <summary>
        /// Copies each applicable setting's WartośćDlaZeraProcent, WartośćDlaStuProcent and Offset
        /// into the matching channel's fields, including nulls, which overwrite the field. Channels
        /// with no applicable setting keep their current values, and a null configs does nothing.
        /// </summary>
        public void SetMinMaxAndOffsetChannelConfigs(IEnumerable<IUstawieniaMałże>? configs)
        {
            if (configs == null)
            {
                return;
            }
            
            foreach (var config in configs)
            {
                // Skips null entries, settings under autocalibration and settings modified after
                // DataOdczytu, so a reading keeps the values in force when it was taken. Example:
                // a setting modified one hour before DataOdczytu is copied, one modified one hour
                // after is skipped, and equal times count as applicable.
                if (config == null || config.CzyTrwaAutokalibracja || config.DataModyfikacji > DataOdczytu)
                {
                    continue;
                }

                // Names match exactly and case-sensitively. When several applicable settings share
                // a name, the last one in enumeration order wins, because each overwrites the
                // previous one.
                switch (config.NazwaKanału)
                {
                    case "M01":
                        WartośćK1ZeroProcentSterownik = config.WartośćDlaZeraProcent;
                        WartośćK1StoProcentSterownik = config.WartośćDlaStuProcent;
                        OffsetK1 = config.Offset;
                        break;

                    case "M02":
                        WartośćK2ZeroProcentSterownik = config.WartośćDlaZeraProcent;
                        WartośćK2StoProcentSterownik = config.WartośćDlaStuProcent;
                        OffsetK2 = config.Offset;
                        break;

                    case "M03":
                        WartośćK3ZeroProcentSterownik = config.WartośćDlaZeraProcent;
                        WartośćK3StoProcentSterownik = config.WartośćDlaStuProcent;
                        OffsetK3 = config.Offset;
                        break;

                    case "M04":
                        WartośćK4ZeroProcentSterownik = config.WartośćDlaZeraProcent;
                        WartośćK4StoProcentSterownik = config.WartośćDlaStuProcent;
                        OffsetK4 = config.Offset;
                        break;

                    case "M05":
                        WartośćK5ZeroProcentSterownik = config.WartośćDlaZeraProcent;
                        WartośćK5StoProcentSterownik = config.WartośćDlaStuProcent;
                        OffsetK5 = config.Offset;
                        break;

                    case "M06":
                        WartośćK6ZeroProcentSterownik = config.WartośćDlaZeraProcent;
                        WartośćK6StoProcentSterownik = config.WartośćDlaStuProcent;
                        OffsetK6 = config.Offset;
                        break;

                    case "M07":
                        WartośćK7ZeroProcentSterownik = config.WartośćDlaZeraProcent;
                        WartośćK7StoProcentSterownik = config.WartośćDlaStuProcent;
                        OffsetK7 = config.Offset;
                        break;

                    case "M08":
                        WartośćK8ZeroProcentSterownik = config.WartośćDlaZeraProcent;
                        WartośćK8StoProcentSterownik = config.WartośćDlaStuProcent;
                        OffsetK8 = config.Offset;
                        break;

                    // Names other than M01–M08 are ignored.
                    default:
                        break;
                }
            }
        }
    }
}
