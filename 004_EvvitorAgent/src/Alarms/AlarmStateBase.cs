/*
 * Holds the common state of every alarm: its kind, its on/off flag, its change, start and end
 * times, and the owning agent. Subclasses implement NewOdczyt and assign IsAlarm, and the setter
 * performs all side effects on a real change. Those side effects are updating the dates, switching
 * the controller lamp and buzzer for level-based alarms, and calling Agent.RaiseChangeAlarmState.
 * ToStanAlarmuDb maps the state to a database record, and the level subclass adds its level to it.
 */
using Evvitor.Agent.DAL.Model;
using Evvitor.Enums;
using Evvitor.Model;
using System;
using System.Linq;
using OdczytSterownika = Evvitor.Model.OdczytSterownika;
using UstawieniaAgenta = Evvitor.Model.UstawieniaAgenta;

namespace Evvitor.Agent.Alarms
{
	public abstract class AlarmStateBase
	{
		protected IAgent Agent;
		private bool isAlarm;
		private DateTime dateAlarmStateChanged;
		private DateTime dataRozpoczęcia;
		private DateTime? dataZakończenia;

		public abstract void NewOdczyt(OdczytSterownika odczyt, UstawieniaAgenta ustawieniaAgenta, UstawieniaAlarmów ustawieniaAlarmów);

		protected AlarmStateBase(RodzajAlarmu rodzajAlarmu, IAgent agent)
		{
			RodzajAlarmu = rodzajAlarmu;
			Agent = agent;
			isAlarm = false;
			dateAlarmStateChanged = DateTime.Now;
			dataRozpoczęcia = DateTime.Now;
			dataZakończenia = null;
		}

		/// <summary>
		/// Restores saved state straight into the fields, bypassing the IsAlarm setter, so no lamp,
		/// buzzer or change notification fires on load.
		/// </summary>
		protected AlarmStateBase(RodzajAlarmu rodzajAlarmu, DateTime dateAlarmStateChanged, bool isAlarm, IAgent agent, DateTime dataRozpoczęcia, DateTime? dataZakończenia)
		{
			RodzajAlarmu = rodzajAlarmu;
			Agent = agent;
			this.isAlarm = isAlarm;
			this.dateAlarmStateChanged = dateAlarmStateChanged;
			this.dataRozpoczęcia = dataRozpoczęcia;
			this.dataZakończenia = dataZakończenia;
		}

		public RodzajAlarmu RodzajAlarmu { get; private set; }

		public DateTime DataZmianyStanu { get { return dateAlarmStateChanged; } }

		public DateTime DataRozpoczęcia { get { return dataRozpoczęcia; } }

		public DateTime? DataZakończenia { get { return dataZakończenia; } }

		public bool IsAlarm
		{
			get { return isAlarm; }
			set
			{
				// Assigning the current value does nothing, so subclasses may set IsAlarm on every
				// reading.
				if (isAlarm != value)
				{
					isAlarm = value;
					dateAlarmStateChanged = DateTime.Now;

					if (value)
					{
						dataRozpoczęcia = DateTime.Now;
						dataZakończenia = null;

						// Lamp and buzzer are switched on only for level-based alarms whose
						// settings for this kind and level ask for them. Any other alarm that
						// starts leaves both untouched.
						if (this is AlarmLevelState)
						{
							if (CheckLampSettings(RodzajAlarmu, (this as AlarmLevelState).AlarmLevel))
							{
								Agent.Sterownik.Lampa_Set(true);
							}
							if (CheckBuzzerSettings(RodzajAlarmu, (this as AlarmLevelState).AlarmLevel))
							{
								Agent.Sterownik.Dzwiek_Set(true);
							}
						}
					}
					else
					{
						dataZakończenia = DateTime.Now;

						// When a ZamknięcieMałż or ObumarcieMałż alarm clears, each signal is
						// turned off only if no other active alarm of these two kinds has a
						// settings entry for its level asking for it. This alarm's flag is already
						// false here, so it is not counted. For example, if a level 2
						// ObumarcieMałż alarm whose entry has only the lamp flag is still active,
						// the lamp stays on and the buzzer is turned off.
						if (RodzajAlarmu == RodzajAlarmu.ZamknięcieMałż || RodzajAlarmu == RodzajAlarmu.ObumarcieMałż)
						{
							bool buzerState = false;
							bool ledLampState = false;
							var otherCloseObumarciaAlarms = Agent.SystemState.Alarmy.Where(a => a.IsAlarm && (a.RodzajAlarmu == RodzajAlarmu.ObumarcieMałż || a.RodzajAlarmu == RodzajAlarmu.ZamknięcieMałż)).ToList();
							if (otherCloseObumarciaAlarms.Count > 0)
							{
								foreach (var otherAlarm in otherCloseObumarciaAlarms)
								{
									if (otherAlarm.RodzajAlarmu == RodzajAlarmu.ObumarcieMałż)
									{
										// Alarms of these two kinds are read as AlarmLevelState to
										// get their level.
										var alarmObumarcia = (otherAlarm as AlarmLevelState).AlarmLevel;
										var ustalertingAlarmObumarcia = Agent.ConfigManager.UstawieniaAlarmów.UstawieniaAlarmówObumarcia.FirstOrDefault(u => u.Stopień == alarmObumarcia);
										if (ustalertingAlarmObumarcia is not null)
										{
											if (ustalertingAlarmObumarcia.CzySygnalizacjaLampa)
											{
												ledLampState = true;
											}
											if (ustalertingAlarmObumarcia.CzySygnalizacjaDźwięk)
											{
												buzerState = true;
											}
										}
									}
									else if (otherAlarm.RodzajAlarmu == RodzajAlarmu.ZamknięcieMałż)
									{
										var alarmObumarcia = (otherAlarm as AlarmLevelState).AlarmLevel;
										var ustalertingAlarmObumarcia = Agent.ConfigManager.UstawieniaAlarmów.UstawieniaAlarmówZamknięcia.FirstOrDefault(u => u.Stopień == alarmObumarcia);
										if (ustalertingAlarmObumarcia is not null)
										{
											if (ustalertingAlarmObumarcia.CzySygnalizacjaLampa)
											{
												ledLampState = true;
											}
											if (ustalertingAlarmObumarcia.CzySygnalizacjaDźwięk)
											{
												buzerState = true;
											}
										}
									}
								}
							}
							if (!ledLampState)
							{
								Agent.Sterownik.Lampa_Set(false);
							}
							if (!buzerState)
							{
								Agent.Sterownik.Dzwiek_Set(false);
							}
						}
					}

					// Raised on every real change, after the dates and signals have been updated.
					Agent.RaiseChangeAlarmState(this);
				}
			}
		}

		/// <summary>
		/// Writes only the change time, the flag and the kind as a byte; the start and end times
		/// are not put into the record.
		/// </summary>
		internal virtual StanAlarmu ToStanAlarmuDb(StanAlarmu dbm)
		{
			dbm.DateAlarmStateChanged = dateAlarmStateChanged;
			dbm.IsAlarm = IsAlarm;
			dbm.RodzajAlarmu = (byte)RodzajAlarmu;

			return dbm;
		}

		internal StanAlarmu ToStanAlarmuDb()
		{
			return ToStanAlarmuDb(new StanAlarmu());
		}

		/// <summary>
		/// Returns true only when a level is given and the first settings entry with that Stopień
		/// for this kind has the lamp flag set. Kinds other than ZamknięcieMałż and ObumarcieMałż
		/// always return false.
		/// </summary>
		private bool CheckLampSettings(RodzajAlarmu rodzaj, byte? stopien)
		{
			if (stopien is not null)
			{
				if (rodzaj == RodzajAlarmu.ZamknięcieMałż)
				{
					var closeAlarmSettings = Agent.ConfigManager.UstawieniaAlarmów.UstawieniaAlarmówZamknięcia.FirstOrDefault(u => u.Stopień == stopien);
					if (closeAlarmSettings?.CzySygnalizacjaLampa ?? false)
					{
						return true;
					}
				}
				else if (rodzaj == RodzajAlarmu.ObumarcieMałż)
				{
					var obumarcieAlarmSettings = Agent.ConfigManager.UstawieniaAlarmów.UstawieniaAlarmówObumarcia.FirstOrDefault(u => u.Stopień == stopien);
					if (obumarcieAlarmSettings?.CzySygnalizacjaLampa ?? false)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same lookup as CheckLampSettings, reading the sound flag instead.
		/// </summary>
		private bool CheckBuzzerSettings(RodzajAlarmu rodzaj, byte? stopien)
		{
			if (stopien is not null)
			{
				if (rodzaj == RodzajAlarmu.ZamknięcieMałż)
				{
					var closeAlarmSettings = Agent.ConfigManager.UstawieniaAlarmów.UstawieniaAlarmówZamknięcia.FirstOrDefault(u => u.Stopień == stopien);
					if (closeAlarmSettings?.CzySygnalizacjaDźwięk ?? false)
					{
						return true;
					}
				}
				else if (rodzaj == RodzajAlarmu.ObumarcieMałż)
				{
					var obumarcieAlarmSettings = Agent.ConfigManager.UstawieniaAlarmów.UstawieniaAlarmówObumarcia.FirstOrDefault(u => u.Stopień == stopien);
					if (obumarcieAlarmSettings?.CzySygnalizacjaDźwięk ?? false)
					{
						return true;
					}
				}
			}
			return false;
		}

		public int? TmpId { get; set; }
	}
}
