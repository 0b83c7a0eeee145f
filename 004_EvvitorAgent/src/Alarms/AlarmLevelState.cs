/*
 * Adds a numeric alarm level to the shared alarm state, for alarm kinds whose settings exist per
 * level. The base IsAlarm setter reads this level to choose the lamp and buzzer settings.
 */
using Evvitor.Agent.DAL.Model;
using Evvitor.Enums;
using System;

namespace Evvitor.Agent.Alarms
{
	public abstract class AlarmLevelState : AlarmStateBase
	{
		public AlarmLevelState(RodzajAlarmu rodzajAlarmu, byte alarmLevel, IAgent agent) : base(rodzajAlarmu, agent)
		{
			AlarmLevel = alarmLevel;
		}

		public AlarmLevelState(RodzajAlarmu rodzajAlarmu, byte alarmLevel, DateTime dateAlarmStateChanged, bool isAlarm, IAgent agent, DateTime dataRozpoczęcia, DateTime? dataZakończenia) : base(rodzajAlarmu, dateAlarmStateChanged, isAlarm, agent, dataRozpoczęcia, dataZakończenia)
		{
			AlarmLevel = alarmLevel;
		}

		public byte AlarmLevel { get; private set; }

		internal override StanAlarmu ToStanAlarmuDb(StanAlarmu dbm)
		{
			// Fills the base fields first, then adds the level to the same record.
			base.ToStanAlarmuDb(dbm);

			dbm.AlarmLevel = AlarmLevel;

			return dbm;
		}
	}
}
