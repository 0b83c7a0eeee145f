/*
 * Settings for alarms outside the per-level arrays. Each kind has a bool ending in Program, and
 * some kinds add nullable limits or delays or a second bool.
 */
namespace Evvitor.Model
{
    public class UstawieniaAlarmówInnych
    {
        public bool PołączenieCloudProgram { get; set; }
        public bool PołączenieCloud { get; set; }
        /// <summary>
        /// Nullable, so a delay may be absent even when its Program flag is true; this class does
        /// not link the two.
        /// </summary>
        public int? PołączenieCloudOpóźnienieAlarmu { get; set; }
        public bool TemperaturaPozaSkaląCzySygnalizacjaProgram { get; set; }
        /// <summary>
        /// Minimum and maximum are separate nullable ints, so either bound may be absent.
        /// </summary>
        public int? TemperaturaPozaSkaląTemperaturaMinimalna { get; set; }
        public int? TemperaturaPozaSkaląTemperaturaMaksymalna { get; set; }
        public bool PrzepływPozaZakresemParametrówCzySygnalizacjaProgram { get; set; }
        public int? PrzepływPozaZakresemParametrówPrzepływMinimalny { get; set; }
        public int? PrzepływPozaZakresemParametrówPrzepływMaksymalny { get; set; }
        public bool KomunikacjaSBMCzySygnalizacjaProgram { get; set; }
        public int? KomunikacjaSBMOpóźnienieAlarmu { get; set; }
        public bool OtwarciePokrywyCzySygnalizacjaProgram { get; set; }
        public bool OtwarciePokrywyCzyKontaktron { get; set; }
        public bool OtwarciePokrywyTylneCzySygnalizacjaProgram { get; set; }
        public bool OtwarciePokrywyTylneCzyKontaktron { get; set; }
        public bool PompaCzySygnalizacjaProgram { get; set; }
        public bool PompaCzyPodłączona { get; set; }
        /// <summary>
        /// Uses DateCreated and DateModified names, not the DataModyfikacji used by the per-level
        /// classes.
        /// </summary>
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
    }
}
