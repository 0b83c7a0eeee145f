/*
 * Evaluates range alarms by comparing a reading value with min and max bounds taken from
 * UstawieniaAlarmówInnych. When the state changes, an event with a kind-specific description is
 * queued for saving, and also for sending when cloud communication is on, before IsAlarm is
 * updated and the base setter records the dates.
 */
using Evvitor.Enums;
using Evvitor.Model;
using System;

namespace Evvitor.Agent.Alarms
{
	public class AlarmWartosciowy : AlarmStateBase
	{
		public AlarmWartosciowy(RodzajAlarmu rodzajAlarmu, IAgent agent) : base(rodzajAlarmu, agent) { }

		public AlarmWartosciowy(RodzajAlarmu rodzajAlarmu, DateTime dateAlarmStateChanged, bool isAlarm, IAgent agent, DateTime dataRozpoczęcia, DateTime? dataZakończenia) : base(rodzajAlarmu, dateAlarmStateChanged, isAlarm, agent, dataRozpoczęcia, dataZakończenia)
		{
		}


		/// <summary>
		/// Kinds without bounds get default(ValuePair), whose null Min and Max disable the alarm.
		/// </summary>
		private ValuePair GetUstawieniaAlarmuWartosciowego(UstawieniaAlarmów ustawieniaAlarmów)
		{
			switch (RodzajAlarmu)
			{
				case RodzajAlarmu.TemperaturaPozaSkalą:
					return new ValuePair()
					{
						Min = ustawieniaAlarmów.UstawieniaAlarmówInnych.TemperaturaPozaSkaląTemperaturaMinimalna,
						Max = ustawieniaAlarmów.UstawieniaAlarmówInnych.TemperaturaPozaSkaląTemperaturaMaksymalna
					};
				case RodzajAlarmu.PrzepływPozaZakresemParametrów:
					return new ValuePair()
					{
						Min = ustawieniaAlarmów.UstawieniaAlarmówInnych.PrzepływPozaZakresemParametrówPrzepływMinimalny,
						Max = ustawieniaAlarmów.UstawieniaAlarmówInnych.PrzepływPozaZakresemParametrówPrzepływMaksymalny
					};
				default:
					return default(ValuePair);
			}
		}

		public override void NewOdczyt(OdczytSterownika odczyt, UstawieniaAgenta ustawieniaAgenta, UstawieniaAlarmów ustawieniaAlarmów)
		{
			var alarmuWartosciowego = GetUstawieniaAlarmuWartosciowego(ustawieniaAlarmów);

			// Both bounds must be set; if either is null, the alarm is cleared and no event is
			// queued.
			if (alarmuWartosciowego.IsNotEmpty)
			{
				bool newSatus = ProcessAlarm(odczyt, alarmuWartosciowego);

				// An event is queued only when the state flips, stamped with the reading's time.
				// It is Ostrzeżenie when the alarm starts and Informacja when it ends.
				if (IsAlarm != newSatus)
				{
					var opis = string.Empty;
					var rodzajZdarzenia = RodzajZdarzenia.Alarmy;
					switch (RodzajAlarmu)
					{
						case RodzajAlarmu.TemperaturaPozaSkalą:
							if (newSatus)
							{
								opis = "Temperatura poza skalą.";
								rodzajZdarzenia = RodzajZdarzenia.TemperaturaPozaSkalą;
							}
							else
							{
								opis = "Temperatura w normie.";
								rodzajZdarzenia = RodzajZdarzenia.TemperaturaWNormie;
							}
							break;
						case RodzajAlarmu.PrzepływPozaZakresemParametrów:
							if (newSatus)
							{
								opis = "Przepływ poza skalą.";
								rodzajZdarzenia = RodzajZdarzenia.PrzepływPozaSkalą;
							}
							else
							{
								opis = "Przepływ w normie.";
								rodzajZdarzenia = RodzajZdarzenia.PrzepływWNormie;
							}
							break;
						default:
							rodzajZdarzenia = RodzajZdarzenia.Alarmy;
							break;
					}

					var zdarzenie = new Zdarzenie()
					{
						DataZdarzenia = odczyt.DataOdczytu,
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
				IsAlarm = newSatus;
			}
			else
			{
				IsAlarm = false;
			}
		}

		private bool ProcessAlarm(OdczytSterownika odczyt, ValuePair ustawieniaAlarmu)
		{
			switch (RodzajAlarmu)
			{
				case RodzajAlarmu.TemperaturaPozaSkalą:
					// Bounds are exclusive, and a null reading value counts as no alarm. With Min
					// 5 and Max 25, a value of 27 starts the alarm, while 25 does not. IsNotEmpty
					// has already ensured that both bounds are set.
					if (odczyt.Temperatura != null && (odczyt.Temperatura.Value < ustawieniaAlarmu.Min.Value || odczyt.Temperatura.Value > ustawieniaAlarmu.Max.Value))
					{
						return true;
					}
					return false;
				case RodzajAlarmu.PrzepływPozaZakresemParametrów:
					// The integer bounds are compared as nullable doubles against the flow value,
					// with the same exclusive rule.
					if (odczyt.LitryPrzepływomierza != null && (odczyt.LitryPrzepływomierza.Value < (double?)ustawieniaAlarmu.Min || odczyt.LitryPrzepływomierza.Value > (double?)ustawieniaAlarmu.Max))
					{
						return true;
					}
					return false;
				default:
					return false;
			}
		}

		/// <summary>
		/// Pair of nullable integer bounds; IsNotEmpty is true only when both are set.
		/// </summary>
		struct ValuePair
		{
			public int? Min;
			public int? Max;

			internal bool IsNotEmpty
			{
				get { return Min != null && Max != null; }
			}
		}
	}
}
