/*
 * Evaluates on/off alarms: two connection checks and three flags read directly from the controller
 * reading. On each reading it first re-reads whether this kind is enabled, then evaluates the
 * condition. On a change it queues an event with a kind-specific description before setting
 * IsAlarm, and the base setter then records the dates and raises the change notification. The
 * connection kinds keep a delay timer in AlarmConditionStartDate between calls, so NewOdczyt must
 * keep being called for a lost link to become an alarm.
 */
using Evvitor.Controller;
using Evvitor.Enums;
using Evvitor.Model;
using System;
using Obrovio.Common;

namespace Evvitor.Agent.Alarms
{
	public class AlarmStanowy : AlarmStateBase
	{
		public AlarmStanowy(RodzajAlarmu rodzajAlarmu, IAgent agent) : base(rodzajAlarmu, agent)
		{
		}

		public AlarmStanowy(RodzajAlarmu rodzajAlarmu, DateTime dateAlarmStateChanged, bool isAlarm, IAgent agent, DateTime dataRozpoczęcia, DateTime? dataZakończenia) : base(rodzajAlarmu, dateAlarmStateChanged, isAlarm, agent, dataRozpoczęcia, dataZakończenia)
		{
		}



		/// <summary>
		/// Refreshed from the settings on every NewOdczyt call, so a settings change takes effect
		/// on the next reading.
		/// </summary>
		public bool CzyWłączony { get; private set; }

		/// <summary>
		/// Time a lost connection was first seen; null while connected and before the first loss.
		/// </summary>
		private DateTime? AlarmConditionStartDate { get; set; }


		private void GetUstawieniaAlarmuWydarzeniowego(UstawieniaAlarmów ustawieniaAlarmów)
		{
			switch (RodzajAlarmu)
			{
				// KomunikacjaSbm is always enabled. The other listed kinds take their flag from
				// UstawieniaAlarmówInnych, and any unlisted kind is disabled.
				case RodzajAlarmu.KomunikacjaSbm:
					CzyWłączony = true;
					break;
				case RodzajAlarmu.AgentConnection:
					CzyWłączony = ustawieniaAlarmów.UstawieniaAlarmówInnych.PołączenieCloudProgram;
					break;
				case RodzajAlarmu.OtwarciePokrywy:
					CzyWłączony = ustawieniaAlarmów.UstawieniaAlarmówInnych.OtwarciePokrywyCzyKontaktron;
					break;
				case RodzajAlarmu.OtwarciePokrywyTylne:
					CzyWłączony = ustawieniaAlarmów.UstawieniaAlarmówInnych.OtwarciePokrywyTylneCzyKontaktron;
					break;
				case RodzajAlarmu.Pompa:
					CzyWłączony = ustawieniaAlarmów.UstawieniaAlarmówInnych.PompaCzyPodłączona;
					break;
				default:
					CzyWłączony = false;
					break;
			}
		}

		public override void NewOdczyt(OdczytSterownika odczyt, UstawieniaAgenta ustawieniaAgenta, UstawieniaAlarmów ustawieniaAlarmów)
		{
			GetUstawieniaAlarmuWydarzeniowego(ustawieniaAlarmów);

			// A disabled alarm is cleared and no event is queued.
			if (!CzyWłączony)
			{
				IsAlarm = false;
				return;
			}

			bool newSatus = ProcessAlarm(odczyt, ustawieniaAlarmów.UstawieniaAlarmówInnych);

			// Events are queued only when the state flips. TypZdarzenia is Ostrzeżenie when the
			// alarm starts and Informacja when it ends.
			if (IsAlarm != newSatus)
			{
				var opis = string.Empty;
				var rodzajZdarzenia = RodzajZdarzenia.Alarmy;
				switch (RodzajAlarmu)
				{
					case RodzajAlarmu.KomunikacjaSbm:
						if (newSatus)
						{
							opis = "Brak komunikacji ze sterownikiem.";
							rodzajZdarzenia = RodzajZdarzenia.UtrataŁącznościZKontrolerem;
						}
						else
						{
							opis = "Uzyskano komunikację ze sterownikiem.";
							rodzajZdarzenia = RodzajZdarzenia.NawiązaniePołączeniaZKontrolerem;
						}
						break;
					case RodzajAlarmu.AgentConnection:
						if (newSatus)
						{
							opis = "Brak komunikacji z Chmurą.";
							rodzajZdarzenia = RodzajZdarzenia.UtrataŁącznościZChmurą;
						}
						else
						{
							opis = "Uzyskano komunikację z Chmurą.";
							rodzajZdarzenia = RodzajZdarzenia.NawiązaniePołączeniaZChmurą;
						}
						break;
					case RodzajAlarmu.OtwarciePokrywy:
						if (newSatus)
						{
							opis = "Otwarcie pokrywy (przód).";
							rodzajZdarzenia = RodzajZdarzenia.OtwarcieObudowy;
						}
						else
						{
							opis = "Zamknięcie pokrywy (przód).";
							rodzajZdarzenia = RodzajZdarzenia.ZamknięcieObudowy;
						}
						break;
					case RodzajAlarmu.OtwarciePokrywyTylne:
						if (newSatus)
						{
							opis = "Otwarcie pokrywy (tył).";
							rodzajZdarzenia = RodzajZdarzenia.OtwarcieObudowy;
						}
						else
						{
							opis = "Zamknięcie pokrywy (tył).";
							rodzajZdarzenia = RodzajZdarzenia.ZamknięcieObudowy;
						}
						break;
					case RodzajAlarmu.Pompa:
						if (newSatus)
						{
							opis = "Wyłączenie pompy.";
							rodzajZdarzenia = RodzajZdarzenia.WyłączeniePompy;
						}
						else
						{
							opis = "Włączenie pompy.";
							rodzajZdarzenia = RodzajZdarzenia.WłączeniePompy;
						}
						break;
					// Unlisted kinds keep an empty description and the generic Alarmy kind.
					default:
						rodzajZdarzenia = RodzajZdarzenia.Alarmy;
						break;
				}

				// The event time falls back to DateTime.Now when there is no reading.
				var zdarzenie = new Zdarzenie()
				{
					DataZdarzenia = odczyt?.DataOdczytu ?? DateTime.Now,
					Opis = opis,
					RodzajZdarzenia = rodzajZdarzenia,
					TypZdarzenia = newSatus ? TypZdarzenia.Ostrzeżenie : TypZdarzenia.Informacja
				};
				Agent.DbSaveQueue.Enqueue(zdarzenie);
				if (Agent.ConfigManager.KomunikacjaCloud)
				{
					Agent.ApiSendQueue.Enqueue(zdarzenie);
				}
			}

			// Set after queuing, so the base setter's date updates and change notification come
			// after the queued event.
			IsAlarm = newSatus;
		}

		private bool ProcessAlarm(OdczytSterownika odczyt, UstawieniaAlarmówInnych ustawieniaAlarmówInnych)
		{
			switch (RodzajAlarmu)
			{
				case RodzajAlarmu.KomunikacjaSbm:
					// The alarm starts only after the link has been down longer than
					// KomunikacjaSBMOpóźnienieAlarmu seconds, or 4 when that is unset. With the
					// loss first seen at t=0, a call at t=3 returns false and a call at t=5
					// returns true.
					if (!Singleton<AgentConnectionStatusManager>.Instance.IsConnectedToController)
					{
						if (AlarmConditionStartDate == null)
						{
							AlarmConditionStartDate = DateTime.Now;
						}
						if ((DateTime.Now - AlarmConditionStartDate.Value).TotalSeconds > (ustawieniaAlarmówInnych.KomunikacjaSBMOpóźnienieAlarmu ?? 4))
						{
							return true;
						}
					}
					else
					{
						// Reconnecting clears the start time, so the next loss restarts the delay
						// from zero.
						if (AlarmConditionStartDate is not null)
						{
							AlarmConditionStartDate = null;
						}
					}
					return false;
				case RodzajAlarmu.AgentConnection:
					// Uses the same delay logic with PołączenieCloudOpóźnienieAlarmu. The
					// start-time field is shared between the cases, but each instance handles only
					// one kind.
					if (!Singleton<AgentConnectionStatusManager>.Instance.IsConnectedToCloud)
					{
						if (AlarmConditionStartDate == null)
						{
							AlarmConditionStartDate = DateTime.Now;
						}
						if ((DateTime.Now - AlarmConditionStartDate.Value).TotalSeconds > (ustawieniaAlarmówInnych.PołączenieCloudOpóźnienieAlarmu ?? 4))
						{
							return true;
						}
					}
					else
					{
						if (AlarmConditionStartDate is not null)
						{
							AlarmConditionStartDate = null;
						}
					}
					return false;
				case RodzajAlarmu.OtwarciePokrywy:
					// Takes the flag straight from the reading; a null value counts as no alarm.
					return odczyt.CzujnikOtwarciaPokrywyPrzód ?? false;
				case RodzajAlarmu.OtwarciePokrywyTylne:
					return odczyt.CzujnikOtwarciaPokrywyTył ?? false;
				case RodzajAlarmu.Pompa:
					return odczyt.StanPompy ?? false;
				default:
					return false;
			}
		}
	}
}
