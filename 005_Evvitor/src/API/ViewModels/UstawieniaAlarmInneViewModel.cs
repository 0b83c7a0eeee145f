/*
 * Flat data object for one agent, keyed by IdAgenta. It groups several alarm settings, each
 * pairing bool flags with optional integers such as a minimum/maximum pair or a delay. There are
 * no initializers, so the bools start false and the int? values start null.
 */
namespace Evvitor.API.ViewModels
{
    public class UstawieniaAlarmInneViewModel
    {
        public int IdAgenta { get; set; }
        public bool PołączenieCloudProgram { get; set; }
        public bool PołączenieCloud { get; set; }
        public int? PołączenieCloudOpóźnienieAlarmu { get; set; }
        public bool TemperaturaPozaSkalaCzySygnalizacjaProgram { get; set; }
        /// <summary>
        /// Nothing here checks that the minimum is below the maximum, and either one may be null on
        /// its own.
        /// </summary>
        public int? TemperaturaPozaSkalaTemperaturaMinimalna { get; set; }
        public int? TemperaturaPozaSkalaTemperaturaMaksymalna { get; set; }
        public bool PrzeplywPozaZakresemParametrowCzySygnalizacjaProgram { get; set; }
        public int? PrzeplywPozaZakresemParametrowPrzeplywMinimalny { get; set; }
        public int? PrzeplywPozaZakresemParametrowPrzeplywMaksymalny { get; set; }
        public bool KomunikacjaSBMCzySygnalizacjaProgram { get; set; }
        public int? KomunikacjaSBMOpóźnienieAlarmu { get; set; }
        public bool OtwarciePokrywyCzySygnalizacjaProgram { get; set; }
        public bool OtwarciePokrywyCzyKontaktron { get; set; }
        public bool OtwarciePokrywyTylneCzySygnalizacjaProgram { get; set; }
        public bool OtwarciePokrywyTylneCzyKontaktron { get; set; }
        public bool PompaCzySygnalizacjaProgram { get; set; }
        public bool PompaCzyPodłączona { get; set; }
    }
}
