/*
 * Per-channel settings record implementing IUstawieniaMałże; readings match records by NazwaKanału
 * values such as "M01".
 */
using Evvitor.Interfaces;

namespace Evvitor.Model
{
    public class UstawieniaAgentaMałże : IUstawieniaMałże
    {
        public string NazwaKanału { get; set; }
        public DateTime? DataOstatniejWymianyOsobnika { get; set; }
        public DateTime? DataZakończeniaOstatniejAutokalibracji { get; set; }
        public int? WartośćDlaZeraProcent { get; set; }
        public int? WartośćDlaStuProcent { get; set; }
        /// <summary>
        /// When true, OdczytSterownika.SetMinMaxAndOffsetChannelConfigs skips this record.
        /// </summary>
        public bool CzyTrwaAutokalibracja { get; set; }
        public DateTime? DataRozpoczęciaKalibracji { get; set; }
        public DateTime? DataZakończeniaKalibracji { get; set; }
        public DateTime DataUtworzenia { get; set; }
        /// <summary>
        /// Compared with a reading's DataOdczytu; a record modified later is not applied to that
        /// reading.
        /// </summary>
        public DateTime DataModyfikacji { get; set; }
        public int? Offset { get; set; }
    }
}
