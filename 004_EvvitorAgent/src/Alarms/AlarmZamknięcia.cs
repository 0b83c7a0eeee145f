/*
 * Tracks a closure alarm at one StopieńAlarmu level and re-evaluates it on each controller reading
 * passed to NewOdczyt. When the settings for this level exist and are enabled, ProcessAlarm checks
 * the Małże in Agent.SystemState, and its result replaces IsAlarm. Each START or STOP transition
 * is written as a Zdarzenie to the database queue and, when cloud communication is on, to the API
 * queue. Missing or disabled settings clear the alarm without recording an event.
 */
using Evvitor.Enums;
using Evvitor.Model;

namespace Evvitor.Agent.Alarms
{
    public class AlarmZamknięcia : AlarmLevelState
    {
        public AlarmZamknięcia(byte StopieńAlarmu, IAgent agent) : base(RodzajAlarmu.ZamknięcieMałż, StopieńAlarmu, agent)
        {

        }

        public AlarmZamknięcia(byte StopieńAlarmu, DateTime dateAlarmStateChanged, bool isAlarm, IAgent agent, DateTime dataRozpoczęcia, DateTime? dataZakończenia) : base(RodzajAlarmu.ZamknięcieMałż, StopieńAlarmu, dateAlarmStateChanged, isAlarm, agent, dataRozpoczęcia, dataZakończenia)
        {

        }

        public override void NewOdczyt(OdczytSterownika odczyt, UstawieniaAgenta ustawieniaAgenta, UstawieniaAlarmów ustawieniaAlarmów)
        {
            var ustawieniaAlarmu = ustawieniaAlarmów.GetUstawieniaAlarmówZamknięcia(AlarmLevel);

            if (ustawieniaAlarmu != null && ustawieniaAlarmu.CzyWłączony)
            {
                var isNewAlarm = ProcessAlarm(odczyt, ustawieniaAgenta, ustawieniaAlarmu, IsAlarm);

                // Events are created only when the state changes, so repeated readings in the same
                // state enqueue nothing.
                if (IsAlarm != isNewAlarm)
                {
                    var stateStr = isNewAlarm ? "START" : "STOP";

                    Zdarzenie zdarzenie = new Zdarzenie()
                    {
                        DataZdarzenia = odczyt.DataOdczytu,
                        Opis = $"Alarm - zamknięcie małży. Stopień: {this.AlarmLevel}, {stateStr}",
                        RodzajZdarzenia = RodzajZdarzenia.Alarmy,
                        TypZdarzenia = isNewAlarm ? TypZdarzenia.Ostrzeżenie : TypZdarzenia.Informacja
                    };

                    this.Agent.DbSaveQueue.Enqueue(zdarzenie);

                    if (this.Agent.ConfigManager.KomunikacjaCloud)
                    {
                        this.Agent.ApiSendQueue.Enqueue(zdarzenie);
                    }
                }

                IsAlarm = isNewAlarm;
            }
            else
            {
                IsAlarm = false;
            }
        }

        private bool ProcessAlarm(OdczytSterownika odczyt, UstawieniaAgenta ustawieniaAgenta, UstawieniaAlarmówZamknięcia ustawieniaAlarmu, bool isAlarm)
        {
            // Keeps active Zamknięty items held longer than CzasUtrzymaniaZamkniętych * 60; for
            // example, a setting of 5 requires CzasStanu above 300.
            var zamknięteMałże = Agent.SystemState.Małże
                .Where(m => m.IsActive && m.AktualnyStan == Enums.StanMałży.Zamknięty && m.CzasStanu > ustawieniaAlarmu.CzasUtrzymaniaZamkniętych * 60).ToList();

            int length = zamknięteMałże.Count();

            // Inactive items lower the required count, so LiczbaMałż 8 with 2 inactive needs 6
            // closed. The length > 0 check stops a zero or negative threshold from firing when
            // none are closed.
            if (length > 0 &&
                length >= ustawieniaAlarmu.LiczbaMałż - Agent.SystemState.Małże.IloscNieaktywnychOsobnikow)
            {
                var maxClosureTime = zamknięteMałże.Max(m => m.CzasStanu);
                var minClosureTime = zamknięteMałże.Min(m => m.CzasStanu);

                var czasZamknięcia = maxClosureTime - minClosureTime;

                // The spread limit only gates a new alarm. For example, a spread of 400 with
                // CzasZamknięcia 5 (300) starts nothing, but it keeps an alarm that is already
                // running while the count holds.
                if (isAlarm || czasZamknięcia <= ustawieniaAlarmu.CzasZamknięcia * 60)
                    return true;
            }

            return false;
        }
    }
}
