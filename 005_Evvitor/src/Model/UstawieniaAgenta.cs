/*
 * Agent-wide configuration: sixteen bool flags M01–M16 and nullable NumerKanału channel numbers
 * with matching CzyKanałRW flags. It also has two Temperatura points, each pairing a raw int with
 * a Celsius decimal, plus mode flags, a local password, a status and the controller connection
 * state. Every bool starts false and every nullable member starts null, so a new instance has all
 * flags off.
 */
using Evvitor.Enums;

namespace Evvitor.Model
{
    public class UstawieniaAgenta
    {
        /// <summary>
        /// M01–M08 use the same names as the channel settings matched in OdczytSterownika; M09–M16
        /// extend the set to sixteen.
        /// </summary>
        public bool M01 { get; set; } = false;
        public bool M02 { get; set; } = false;
        public bool M03 { get; set; } = false;
        public bool M04 { get; set; } = false;
        public bool M05 { get; set; } = false;
        public bool M06 { get; set; } = false;
        public bool M07 { get; set; } = false;
        public bool M08 { get; set; } = false;

        public bool M09 { get; set; } = false;
        public bool M10 { get; set; } = false;
        public bool M11 { get; set; } = false;
        public bool M12 { get; set; } = false;
        public bool M13 { get; set; } = false;
        public bool M14 { get; set; } = false;
        public bool M15 { get; set; } = false;
        public bool M16 { get; set; } = false;
        public byte? TermometrNumerKanału { get; set; } = null;
        public byte? PrzepływomierzNumerKanału { get; set; } = null;
        public int? TemperaturaPunktNiskiWartośćSurowa { get; set; } = null;
        public decimal? TemperaturaPunktNiskiStopnieCelsjusza { get; set; } = null;
        public int? TemperaturaPunktWysokiWartośćSurowa { get; set; } = null;
        public decimal? TemperaturaPunktWysokiStopnieCelsjusza { get; set; } = null;
        public decimal? PrzepływomierzLitryNaImpuls { get; set; } = null;
        /// <summary>
        /// Has no initializer, so this and CzasTrwaniaAutokalibracjiWGodzinach are 0 until they are
        /// set.
        /// </summary>
        public int LiczbaDniLokalnieTrzymanejHistorii { get; set; }
        public byte? CzujnikOtwarciaPokrywyPrzódNumerKanału { get; set; } = null;
        public bool? CzujnikOtwarciaPokrywyPrzódCzyKanałRW { get; set; } = null;
        public byte? CzujnikOtwarciaPokrywyTyłNumerKanału { get; set; } = null;
        public bool? CzujnikOtwarciaPokrywyTyłCzyKanałRW { get; set; } = null;
        public byte? CzujnikPompyNumerKanału { get; set; } = null;
        public bool? CzujnikPompyCzyKanałRW { get; set; } = null;
        public int? PrógOdpięciaKanałówMałżowych { get; set; } = null;
        public string? UrlKamery { get; set; } = null;
        public bool TrybPracyCloud { get; set; } = false;
        public bool TrybSerwisowy { get; set; } = false;
        public int CzasTrwaniaAutokalibracjiWGodzinach { get; set; }
        public string? HasłoLokalne { get; set; } = null;
        /// <summary>
        /// Nullable; StatusAgenta.IsEmpty reports whether a status that is present has a start
        /// time.
        /// </summary>
        public StatusAgenta? StatusAgenta { get; set; }
        public DateTime DataModyfikacji { get; set; }
        public AgentControllerConnectionStatus? AgentControllerConnectionStatus { get; set; } = null;
    }
}
