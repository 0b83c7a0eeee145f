/*
 * Raises or clears the level-based ObumarcieMałż alarm on each controller reading, using the
 * settings entry for this alarm's level. When the state flips, an event is queued for saving, and
 * also for sending when KomunikacjaCloud is on, before IsAlarm is updated.
 */
using Evvitor.Enums;
using Evvitor.Model;
using System;
using System.Linq;

namespace Evvitor.Agent.Alarms
{
	public class AlarmObumarcia : AlarmLevelState
	{
		public AlarmObumarcia(byte StopieńAlarmu, IAgent agent) : base(RodzajAlarmu.ObumarcieMałż, StopieńAlarmu, agent) { }

		public AlarmObumarcia(byte StopieńAlarmu, DateTime dateAlarmStateChanged, bool isAlarm, IAgent agent, DateTime dataRozpoczęcia, DateTime? dataZakończenia) : base(RodzajAlarmu.ObumarcieMałż, StopieńAlarmu, dateAlarmStateChanged, isAlarm, agent, dataRozpoczęcia, dataZakończenia) { }


		public override void NewOdczyt(OdczytSterownika odczyt, UstawieniaAgenta ustawieniaAgenta, UstawieniaAlarmów ustawieniaAlarmów)
		{
			var alarmuObumarcia = ustawieniaAlarmów.GetUstawieniaAlarmówObumarcia(AlarmLevel);
			// A missing or disabled settings entry forces the alarm off and queues no event.
			if (alarmuObumarcia is not null && alarmuObumarcia.CzyWłączony)
			{
				bool newSattheir = ProcessAlarm(odczyt, ustawieniaAgenta, alarmuObumarcia, IsAlarm);

				if (IsAlarm != newSattheir)
				{
					var start = newSattheir ? "START" : "STOP";
					var zdarzenie = new Zdarzenie()
					{
						DataZdarzenia = odczyt.DataOdczytu,
						Opis = $"Alarm obumarcia małży. Stopień: {AlarmLevel}, {start}",
						RodzajZdarzenia = RodzajZdarzenia.Alarmy,
						TypZdarzenia = newSattheir ? TypZdarzenia.Ostrzeżenie : TypZdarzenia.Informacja
					};
					Agent.DbSaveQueue.Enqueue(zdarzenie);
					if (Agent.ConfigManager.KomunikacjaCloud)
					{
						Agent.ApiSendQueue.Enqueue(zdarzenie);
					}
				}

				IsAlarm = newSattheir;
			}
			else
			{
				IsAlarm = false;
			}
		}

		private bool ProcessAlarm(OdczytSterownika odczyt, UstawieniaAgenta ustawieniaAgenta, UstawieniaAlarmówObumarcia ustawieniaAlarmu, bool isAlarm)
		{
			// With CzasOdpięcia 5 the threshold is 300, and only entries that are active, in
			// StanMałży.Otwarty and with CzasStanu above 300 are counted. With LiczbaMałż 4 and
			// one inactive entry, at least 3 must match. CzasStanu values of 900, 400 and 350 give
			// a spread of 550, which is above 300, so the alarm starts. Once IsAlarm is true the
			// spread check is skipped, so the alarm holds while the count holds.
			var malze = Agent.SystemState.Małże.Where(m => m.IsActive && m.AktualnyStan == StanMałży.Otwarty && m.CzasStanu > (ustawieniaAlarmu.CzasOdpięcia * 60));
			var countMalze = malze.Count();
			if (countMalze > 0)
			{
				var pierwszaMalza = malze.Max(m => m.CzasStanu);
				var ostatniaMala = malze.Min(m => m.CzasStanu);
				var roznicaMalze = pierwszaMalza - ostatniaMala;
				if (countMalze >= ustawieniaAlarmu.LiczbaMałż - Agent.SystemState.Małże.IloscNieaktywnychOsobnikow)
				{
					if (isAlarm || roznicaMalze > (ustawieniaAlarmu.CzasOdpięcia * 60))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
