/*
 * Holds the agent's in-memory state for eight mussel channels and fifteen alarms, and restores
 * both from the database when it is constructed. Controller readings pass through several steps:
 * ProcessOdczyty stores values, ProcessStateChange raises events against a saved snapshot,
 * ProcessChannelsOpeningStates switches off channels above a threshold, and
 * StanAlarmowGetter.NowyOdczyt feeds the alarms. Every event goes to DbSaveQueue, and also to
 * ApiSendQueue when cloud communication is on. ProcessActiveSettingsChange fills the snapshot and
 * must run before ProcessStateChange. The two nested getter classes give out the arrays by
 * position or by kind without offering setters.
 */
using Evvitor.Agent.Alarms;
using Evvitor.Agent.DAL.Model;
using Evvitor.Agent.Logging;
using Evvitor.Enums;
using Evvitor.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Evvitor.Agent.State.SystemState;
using Zdarzenie = Evvitor.Model.Zdarzenie;
using OdczytSterownika = Evvitor.Model.OdczytSterownika;
using UstawieniaAgenta = Evvitor.Model.UstawieniaAgenta;

namespace Evvitor.Agent.State
{
	public class SystemState
	{
		private IAgent agent;
		/// <summary>
		/// Always eight entries: position i holds the channel whose IndexKanalu is i + 1.
		/// </summary>
		private StanMałży[] stanyMałż;
		/// <summary>
		/// Snapshot compared against by ProcessStateChange. Its entries stay null until
		/// ProcessActiveSettingsChange fills them.
		/// </summary>
		private StanMałży[] poprzedniStanMałż;

		/// <summary>
		/// Last known lid sensor values. Null until a stored reading or a changed reading sets
		/// them.
		/// </summary>
		private bool? poprzedniStanCzujnikOtwarciaPokrywyPrzód;
		private bool? poprzedniStanCzujnikOtwarciaPokrywyTył;

		/// <summary>
		/// Fixed at fifteen entries in the order UtworzAlarmy yields them. Positional lookups
		/// depend on that order.
		/// </summary>
		private AlarmStateBase[] alarmy;

		public SystemState(IAgent agent)
		{
			this.agent = agent;

			// The getter reads the arrays only when it is accessed, so creating it before they are
			// filled is harmless.
			this.Małże = new StanMałżyGetter(this);

			var stanMalzyDb = this.agent.AgentDAL.StanMalzy_LoadAll();
			// Builds channels 1 to 8 even when the database holds fewer rows. A missing row gives
			// a channel with default state.
			this.stanyMałż = Enumerable.Range(1, 8).Select(i =>
			{
				StanMalzy? db = null;
				if (stanMalzyDb != null)
				{
					db = stanMalzyDb.FirstOrDefault(db => db.IndexKanalu == i);
					if (db != null)
					{
						return new StanMałży(Convert.ToByte(i), db.DataZmianyStanu, db.AktualnyStan, db.Wartosc, db.WartoscProcentowa);
					}
				}

				return new StanMałży(Convert.ToByte(i));
			}).ToArray();

			this.poprzedniStanMałż = new StanMałży[8];

			// ToArray runs the iterator to its end. That is the only way its final save of newly
			// created alarms happens.
			this.alarmy = UtworzAlarmy().ToArray();

			this.Alarmy = new StanAlarmowGetter(this);
		}

		/// <summary>
		/// Yields 15 alarms in a fixed order: closing levels 1-4, die-off levels 1-4, the two
		/// value kinds (temperature, flow), then the five state kinds. Positional indexing through
		/// StanAlarmowGetter depends on this order. Alarms restored from the database are not
		/// written back; only newly created ones are collected and saved.
		/// </summary>
		private IEnumerable<AlarmStateBase> UtworzAlarmy()
		{
			var alarmyDb = this.agent.AgentDAL.StanAlarmu_LoadAll();
			// Reset after each lookup so that every pass starts from no match.
			StanAlarmu? alarmDb = null;

			var stany_alarmow = new List<AlarmStateBase>();

			for (byte i = 0; i < 4; i++)
			{
				if (alarmyDb != null)
				{
					alarmDb = alarmyDb.FirstOrDefault(a => a.RodzajAlarmu == (byte)RodzajAlarmu.ZamknięcieMałż && a.AlarmLevel == i + 1);
				}
				if (alarmDb != null)
				{
					// A restored alarm keeps its stored change date and flag. It gets an end date
					// only when it is not currently alarming.
					yield return new AlarmZamknięcia((byte)(i + 1), alarmDb.DateAlarmStateChanged, alarmDb.IsAlarm, this.agent, DateTime.Now, alarmDb.IsAlarm ? null : alarmDb.DateAlarmStateChanged);
				}
				else
				{
					var alarm = new AlarmZamknięcia((byte)(i + 1), this.agent);

					stany_alarmow.Add(alarm);

					yield return alarm;
				}

				alarmDb = null;
			}

			for (byte i = 0; i < 4; i++)
			{
				if (alarmyDb != null)
				{
					alarmDb = alarmyDb.FirstOrDefault(a => a.RodzajAlarmu == (byte)RodzajAlarmu.ObumarcieMałż && a.AlarmLevel == i + 1);
				}
				if (alarmDb != null)
				{
					yield return new AlarmObumarcia((byte)(i + 1), alarmDb.DateAlarmStateChanged, alarmDb.IsAlarm, this.agent, DateTime.Now, alarmDb.IsAlarm ? null : alarmDb.DateAlarmStateChanged);
				}
				else
				{
					var alarm = new AlarmObumarcia((byte)(i + 1), this.agent);

					stany_alarmow.Add(alarm);

					yield return alarm;
				}

				alarmDb = null;
			}

			var rodzajAlarmówWartościowych = new[] { RodzajAlarmu.TemperaturaPozaSkalą, RodzajAlarmu.PrzepływPozaZakresemParametrów };
			for (int i = 0; i < rodzajAlarmówWartościowych.Length; i++)
			{
				if (alarmyDb != null)
				{
					alarmDb = alarmyDb.FirstOrDefault(a => a.RodzajAlarmu == (byte)rodzajAlarmówWartościowych[i]);
				}
				if (alarmDb != null)
				{
					yield return new AlarmWartosciowy(rodzajAlarmówWartościowych[i], alarmDb.DateAlarmStateChanged, alarmDb.IsAlarm, this.agent, DateTime.Now, alarmDb.IsAlarm ? null : alarmDb.DateAlarmStateChanged);
				}
				else
				{
					var alarm = new AlarmWartosciowy(rodzajAlarmówWartościowych[i], this.agent);

					stany_alarmow.Add(alarm);

					yield return alarm;
				}

				alarmDb = null;
			}

			var rodzajeAlarmówWydarzeniowych = new[] { RodzajAlarmu.KomunikacjaSbm, RodzajAlarmu.AgentConnection, RodzajAlarmu.OtwarciePokrywy, RodzajAlarmu.OtwarciePokrywyTylne, RodzajAlarmu.Pompa };
			for (int i = 0; i < rodzajeAlarmówWydarzeniowych.Length; i++)
			{
				if (alarmyDb != null)
				{
					alarmDb = alarmyDb.FirstOrDefault(a => a.RodzajAlarmu == (byte)rodzajeAlarmówWydarzeniowych[i]);
				}
				if (alarmDb != null)
				{
					yield return new AlarmStanowy(rodzajeAlarmówWydarzeniowych[i], alarmDb.DateAlarmStateChanged, alarmDb.IsAlarm, this.agent, DateTime.Now, alarmDb.IsAlarm ? null : alarmDb.DateAlarmStateChanged);
				}
				else
				{
					var alarm = new AlarmStanowy(rodzajeAlarmówWydarzeniowych[i], this.agent);

					stany_alarmow.Add(alarm);

					yield return alarm;
				}

				alarmDb = null;
			}

			// Runs once, after the last yield. It stores only the alarms that had no database row.
			this.agent.AgentDAL.StanAlarmu_SaveAllAsAlarmStateBase(stany_alarmow.ToArray());
		}

		public StanMałżyGetter Małże { get; private set; }
		public StanAlarmowGetter Alarmy { get; private set; }

		/// <summary>
		/// Copies the channel on/off flags from the settings into the channel states. Each switch
		/// is logged and queued as an event. The method then takes a snapshot of every channel and
		/// seeds the lid sensor values from the latest stored reading.
		/// </summary>
		internal void ProcessActiveSettingsChange(UstawieniaAgenta ustawieniaAgenta)
		{
			var stany = ustawieniaAgenta.StanyWlaczeniaKanalow();
			for (int i = 0; i < 8; i++)
			{
				StanMałży stan = this.agent.SystemState.Małże[i];
				if (stan.IsActive != stany[i])
				{
					stan.IsActive = stany[i];
					this.agent.Logger.Write(LogEventLevel.Information, $"Kanał {stan.IndexKanalu} zmienił stan na: {stan.IsActive}.");

					var zdarzenie = new Zdarzenie()
					{
						DataZdarzenia = DateTime.Now,
						Opis = $"{(stany[i] ? "Włączenie" : "Wyłączenie")} kanału: M0{stan.IndexKanalu}",
						RodzajZdarzenia = stan.IsActive ? RodzajZdarzenia.WłączenieKanału : RodzajZdarzenia.WyłączenieKanału,
						TypZdarzenia = TypZdarzenia.Informacja
					};
					agent.DbSaveQueue.Enqueue(zdarzenie);
					if (agent.ConfigManager.KomunikacjaCloud)
					{
						agent.ApiSendQueue.Enqueue(zdarzenie);

					}
				}

				// Takes the snapshot for every channel, whether or not its state changed.
				// ProcessStateChange later compares against it.
				this.poprzedniStanMałż[i] = new StanMałży((byte)i, stan.DataZmianyStanu, (byte)stan.AktualnyStan, stan.Wartość, stan.WartośćProcentowa);
			}

			var odczyt = this.agent.OdczytyDAL.Odczyty_GetLatest();
			// With no stored reading, the lid values stay as they were, possibly null.
			if (odczyt != null)
			{
				this.poprzedniStanCzujnikOtwarciaPokrywyPrzód = odczyt.CzujnikOtwarciaPokrywyPrzód;
				this.poprzedniStanCzujnikOtwarciaPokrywyTył = odczyt.CzujnikOtwarciaPokrywyTył;
			}
		}

		/// <summary>
		/// Copies values and percentages into the current channel states. A null value leaves that
		/// channel's previous value unchanged.
		/// </summary>
		internal void ProcessOdczyty(OdczytSterownika odczyt)
		{
			var values = odczyt.GetValues();
			var percentageValues = odczyt.GetPercentageValues();

			for (int i = 0; i < 8; i++)
			{
				if (values[i].HasValue)
				{
					this.stanyMałż[i].Wartość = values[i].Value;
				}

				if (percentageValues[i].HasValue)
				{
					this.stanyMałż[i].WartośćProcentowa = percentageValues[i].Value;
				}
			}
		}

		/// <summary>
		/// Queues an event when a channel's state differs from the snapshot and the new state is
		/// Otwarty (opening) or Zamknięty (closing). Other states produce no event.
		/// </summary>
		internal void ProcessStateChange(OdczytSterownika odczyt)
		{
			var values = odczyt.GetValues();
			var percentageValues = odczyt.GetPercentageValues();

			for (int i = 0; i < 8; i++)
			{
				//Zdarzenia otwarcia/zamknięcia małży.
				var aktualnyDos = this.agent.SystemState.stanyMałż[i].AktualnyStan;
				// True only for Otwarty; this picks the "Otwarcie" text, and every other
				// state gets "Zamknięcie".
				bool nieObumarły = aktualnyDos == Evvitor.Enums.StanMałży.Otwarty;
				var poprzedniDos = this.agent.SystemState.poprzedniStanMałż[i].AktualnyStan;
				if (aktualnyDos != poprzedniDos)
				{
					if (aktualnyDos == Evvitor.Enums.StanMałży.Otwarty || aktualnyDos == Evvitor.Enums.StanMałży.Zamknięty)
					{
						var z = new Zdarzenie()
						{
							DataZdarzenia = odczyt.DataOdczytu,
							Opis = (nieObumarły ? "Otwarcie" : "Zamknięcie") + " małży w kanale: M0" + this.agent.SystemState.stanyMałż[i].IndexKanalu,
							RodzajZdarzenia = aktualnyDos == Evvitor.Enums.StanMałży.Otwarty ? RodzajZdarzenia.OtwarcieMałży : RodzajZdarzenia.ZamknięcieMałży,
							TypZdarzenia = TypZdarzenia.Informacja
						};
						this.agent.DbSaveQueue.Enqueue(z);
						if (this.agent.ConfigManager.KomunikacjaCloud)
						{
							this.agent.ApiSendQueue.Enqueue(z);
						}
					}
				}

				if (values[i].HasValue)
				{
					// Only the snapshot's values are refreshed here. Its AktualnyStan is not
					// changed by this method.
					this.poprzedniStanMałż[i].Wartość = values[i].Value;
				}

				if (percentageValues[i].HasValue)
				{
					this.poprzedniStanMałż[i].WartośćProcentowa = percentageValues[i].Value;
				}
			}
			
			// Null is compared as distinct from true or false. A reading with no sensor value
			// after a known one raises a closing event and stores null.
			if (this.poprzedniStanCzujnikOtwarciaPokrywyPrzód != odczyt.CzujnikOtwarciaPokrywyPrzód)
			{
				var z = new Zdarzenie()
				{
					DataZdarzenia = odczyt.DataOdczytu,
					Opis = (odczyt.CzujnikOtwarciaPokrywyPrzód.GetValueOrDefault() ? "Otwarcie" : "Zamknięcie") + " pokrywy przedniej.",
					RodzajZdarzenia = odczyt.CzujnikOtwarciaPokrywyPrzód.GetValueOrDefault() ? RodzajZdarzenia.OtwarcieObudowy : RodzajZdarzenia.ZamknięcieObudowy,
					TypZdarzenia = TypZdarzenia.Informacja
				};
				this.agent.DbSaveQueue.Enqueue(z);
				if (this.agent.ConfigManager.KomunikacjaCloud)
				{
					this.agent.ApiSendQueue.Enqueue(z);
				}

				this.poprzedniStanCzujnikOtwarciaPokrywyPrzód = odczyt.CzujnikOtwarciaPokrywyPrzód;
			}

			if (this.poprzedniStanCzujnikOtwarciaPokrywyTył != odczyt.CzujnikOtwarciaPokrywyTył)
			{
				var z = new Zdarzenie()
				{
					DataZdarzenia = odczyt.DataOdczytu,
					Opis = (odczyt.CzujnikOtwarciaPokrywyTył.GetValueOrDefault() ? "Otwarcie" : "Zamknięcie") + " pokrywy tylnej.",
					RodzajZdarzenia = odczyt.CzujnikOtwarciaPokrywyTył.GetValueOrDefault() ? RodzajZdarzenia.OtwarcieObudowy : RodzajZdarzenia.ZamknięcieObudowy,
					TypZdarzenia = TypZdarzenia.Informacja
				};
				this.agent.DbSaveQueue.Enqueue(z);
				if (this.agent.ConfigManager.KomunikacjaCloud)
				{
					this.agent.ApiSendQueue.Enqueue(z);
				}

				this.poprzedniStanCzujnikOtwarciaPokrywyTył = odczyt.CzujnikOtwarciaPokrywyTył;
			}

		}

		/// <summary>
		/// Switches off every enabled channel whose percentage is strictly above
		/// PrógOdpięciaKanałówMałżowych. It returns true only if a channel was switched off and the
		/// settings were saved. With no threshold set it does nothing and returns false.
		/// </summary>
		internal bool ProcessChannelsOpeningStates(OdczytSterownika odczyt, UstawieniaAgenta ustawieniaAgenta)
		{
			if (ustawieniaAgenta.PrógOdpięciaKanałówMałżowych == null)
			{
				return false;
			}
			
			var percentageValues = odczyt.GetPercentageValues();
			var stany = ustawieniaAgenta.StanyWlaczeniaKanalow();
			bool anyChanged = false;
			for (int i = 0; i < 8; i++)
			{
				// For example, with a threshold of 80, a reading of 85 on position 2 triggers,
				// while a reading of exactly 80 does not. Position 2 is reported as channel M03.
				if (percentageValues[i].HasValue && percentageValues[i] > ustawieniaAgenta.PrógOdpięciaKanałówMałżowych)
				{
					if (stany[i])
					{
						anyChanged = true;
					}
					// The threshold event below is queued whenever the value exceeds the
					// threshold, even for a channel that was already off. Only enabled channels
					// count toward anyChanged.
					stany[i] = false;

					var zdarzenie = new Zdarzenie()
					{
						DataZdarzenia = DateTime.Now,
						Opis = "Przekroczenie progu odpięcia w kanale: M0" + (i + 1).ToString(),
						RodzajZdarzenia = RodzajZdarzenia.PrzekroczenieProguOdpięcia,
						TypZdarzenia = TypZdarzenia.Informacja
					};
					agent.DbSaveQueue.Enqueue(zdarzenie);
					if (agent.ConfigManager.KomunikacjaCloud)
					{
						agent.ApiSendQueue.Enqueue(zdarzenie);
					}
				}
			}

			if (anyChanged)
			{
				// The settings object is changed in memory before the save. A failed save returns
				// false, but those changes remain in the object.
				this.SetChannelsStates(ustawieniaAgenta, stany);

				ustawieniaAgenta.DataModyfikacji = DateTime.Now;
				if (!agent.AgentDAL.UstawieniaAgenta_Save(ustawieniaAgenta))
				{
					return false;
				}
			}

			return anyChanged;
		}

		/// <summary>
		/// Returns the current state of all fifteen in-memory alarms, followed by the unsent
		/// computed alarms from the database, each mapped to the Alarm model.
		/// </summary>
		internal Alarm[] GetStateChangesToSend()
		{
			AlarmWyliczony[] alarms = this.agent.AgentDAL.Alarm_GetUnsent();
			return this.alarmy.Select(a =>
			{
				var al = new Alarm();
				al.FromAlarmStateBase(a);
				return al;
			}).Concat(alarms.Select(a => new Alarm()
			{
				DataZmianyStanu = a.DataAlarmu,
				IdWystapienia = a.IdWystapienia,
				RodzajAlarmu = a.RodzajAlarmu,
				StanAlarmu = a.StanAlarmu,
				StopienAlarmu = a.StopienAlarmu,
				DataRozpoczęcia = a.DataRozpoczęcia,
				DataZakończenia = a.DataZakończenia
			})).ToArray();
		}

		/// <summary>
		/// Maps unsent events from the database to the model type. It copies the date, description,
		/// kind and type.
		/// </summary>
		internal Zdarzenie[] GetZdarzeniaToSend()
		{
			return this.agent.AgentDAL.Zdarzenia_GetUnsent().Select(z => new Zdarzenie()
			{
				DataZdarzenia = z.DataZdarzenia,
				Opis = z.Opis,
				RodzajZdarzenia = z.RodzajZdarzenia,
				TypZdarzenia = z.TypZdarzenia
			}).ToArray();
		}

		/// <summary>
		/// Returns false when a percentage is present and above the threshold. Otherwise it returns
		/// currentSetting, so a missing reading keeps the current setting.
		/// </summary>
		private bool GetCheckedChannnelOpeningState(short? percent, int threshold, bool currentSetting)
		{
			if (percent.HasValue)
			{
				if (percent.Value > threshold)
				{
					return false;
				}
			}

			return currentSetting;
		}

		/// <summary>
		/// Needs at least eight entries. Position 0 goes to M01, and so on up to M08.
		/// </summary>
		private void SetChannelsStates(UstawieniaAgenta ustawieniaAgenta, bool[] states)
		{
			ustawieniaAgenta.M01 = states[0];
			ustawieniaAgenta.M02 = states[1];
			ustawieniaAgenta.M03 = states[2];
			ustawieniaAgenta.M04 = states[3];
			ustawieniaAgenta.M05 = states[4];
			ustawieniaAgenta.M06 = states[5];
			ustawieniaAgenta.M07 = states[6];
			ustawieniaAgenta.M08 = states[7];
		}

		public class StanMałżyGetter : IEnumerable<StanMałży>
		{
			private SystemState systemState;

			internal StanMałżyGetter(SystemState systemState)
			{
				this.systemState = systemState;
			}

			/// <summary>
			/// The int is narrowed to byte before the range check in the byte indexer.
			/// </summary>
			public StanMałży this[int index]
			{
				get => this[(byte)index];
			}

			public StanMałży this[byte index]
			{
				get
				{
					if (index < 0 || index >= 8)
					{
						throw new ArgumentOutOfRangeException(nameof(index));
					}

					// Position 0 holds channel 1.
					return this.systemState.stanyMałż[index];
				}
			}

			/// <summary>
			/// Counts the channels whose IsActive flag is false.
			/// </summary>
			public int IloscNieaktywnychOsobnikow => this.systemState.stanyMałż.Count(m => !m.IsActive);

			public IEnumerator<StanMałży> GetEnumerator()
			{
				return this.systemState.stanyMałż.AsEnumerable().GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.systemState.stanyMałż.GetEnumerator();
			}
		}

		public class StanAlarmowGetter : IEnumerable<AlarmStateBase>
		{
			private SystemState systemState;

			internal StanAlarmowGetter(SystemState systemState)
			{
				this.systemState = systemState;
			}

			public AlarmStateBase this[int index] => this[(byte)index];

			public AlarmStateBase this[byte index]
			{
				get
				{
					// The bound follows the array length, so with the fixed order the valid
					// positions are 0 to 14.
					if (index < 0 || index >= this.systemState.alarmy.Length)
					{
						throw new ArgumentOutOfRangeException(nameof(index));
					}

					return this.systemState.alarmy[index];
				}
			}

			/// <summary>
			/// Returns the first alarm of that kind, or null if there is none. For the closing and
			/// die-off kinds this is level 1, because levels are created in ascending order.
			/// </summary>
			public AlarmStateBase this[RodzajAlarmu rodzajAlarmu] => this.systemState.alarmy.FirstOrDefault(a => a.RodzajAlarmu == rodzajAlarmu);

			/// <summary>
			/// Matches on both kind and level. It returns null for kinds that are not
			/// AlarmLevelState, and for levels outside 1 to 4.
			/// </summary>
			public AlarmLevelState? this[RodzajAlarmu rodzajAlarmu, byte alarmLevel] => this.systemState.alarmy.FirstOrDefault(a => a is AlarmLevelState && a.RodzajAlarmu == rodzajAlarmu && (a as AlarmLevelState).AlarmLevel == alarmLevel) as AlarmLevelState;

			public IEnumerator<AlarmStateBase> GetEnumerator()
			{
				return this.systemState.alarmy.AsEnumerable().GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.systemState.alarmy.GetEnumerator();
			}

			/// <summary>
			/// Every alarm sees each non-null reading. When the reading is null, only the
			/// controller-link alarm is called, and it receives the null.
			/// </summary>
			internal void NowyOdczyt(OdczytSterownika? odczyt, UstawieniaAgenta ustawieniaAgenta, UstawieniaAlarmów ustawieniaAlarmów)
			{
				// The alarms are processed in array order.
				for (int i = 0; i < this.systemState.alarmy.Length; i++)
				{
					AlarmStateBase alarm = this.systemState.alarmy[i];
					if (odczyt != null || alarm.RodzajAlarmu == RodzajAlarmu.KomunikacjaSbm)
					{
						alarm.NewOdczyt(odczyt, ustawieniaAgenta, ustawieniaAlarmów);
					}
				}
			}
		}
	}
}
