/*
 * Holds one agent's settings as flat properties: sixteen on/off flags, optional channel numbers
 * for sensors with read/write markers, a low and a high temperature point as raw value and degrees
 * Celsius, litres per pulse, days of local history and service and cloud mode switches. Nullable
 * members can be left out by a caller, while the non-nullable ints and bools fall back to 0 and
 * false when not set.
 */
namespace Evvitor.API.ViewModels
{
    public class AgentUstawieniaViewModel
    {
        /// <summary>
        /// Nullable, so the same model can travel without an id.
        /// </summary>
        public int? Id { get; set; }
        /// <summary>
        /// M01 to M08 share their names with the NazwaKanału keys that the reading view models look
        /// up; M09 to M16 have no such lookup here.
        /// </summary>
        public bool M01 { get; set; }
        public bool M02 { get; set; }
        public bool M03 { get; set; }
        public bool M04 { get; set; }
        public bool M05 { get; set; }
        public bool M06 { get; set; }
        public bool M07 { get; set; }
        public bool M08 { get; set; }
        public bool M09 { get; set; }
        public bool M10 { get; set; }
        public bool M11 { get; set; }
        public bool M12 { get; set; }
        public bool M13 { get; set; }
        public bool M14 { get; set; }
        public bool M15 { get; set; }
        public bool M16 { get; set; }
        public byte? TermometrNumerKanalu { get; set; }
        public byte? PrzeplywomierzNumerKanalu { get; set; }
        /// <summary>
        /// Each point pairs a raw reading with degrees Celsius, and any of the four may be null.
        /// </summary>
        public int? TemperaturaPunktNiskiWartoscSurowa { get; set; }
        public decimal? TemperaturaPunktNiskiStopnieCelsjusza { get; set; }
        public int? TemperaturaPunktWysokiWartoscSurowa { get; set; }
        public decimal? TemperaturaPunktWysokiStopnieCelsjusza { get; set; }
        public decimal? PrzepływomierzLitryNaImpuls { get; set; }
        public int LiczbaDniLokalnieTrzymanejHistorii { get; set; }
        public byte? CzujnikOtwarciaPokrywyPrzodNumerKanalu { get; set; }
        public bool? CzujnikOtwarciaPokrywyPrzodCzyKanalRW { get; set; }
        public byte? CzujnikOtwarciaPokrywyTylNumerKanalu { get; set; }
        public bool? CzujnikOtwarciaPokrywyTylCzyKanalRW { get; set; }
        public byte? CzujnikPompyNumerKanalu { get; set; }
        public bool? CzujnikPompyCzyKanalRW { get; set; }
        public int? ProgOdpieciaKanalowMalzowych { get; set; }
        public bool TrybSerwisowy { get; set; }
        public string UrlKamery { get; set; }
        public bool TrybPracyCloud { get; set; }
        public int CzasTrwaniaAutokalibracjiWGodzinach { get; set; }
    }
}
