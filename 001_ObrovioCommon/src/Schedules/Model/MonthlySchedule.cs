/*
 * Extends the base time check so that a date also matches when its time of day matches and its day
 * of the month equals RepeatDay.
 */
using System;

namespace Obrovio.Common.Schedules.Model
{
	public class MonthlySchedule : Schedule
	{
		public MonthlySchedule(Schedule schedule)
		{
			UpdateSelf(schedule);
		}

		protected override bool CheckTime(DateTime date)
		{
			if (base.CheckTime(date))
				return true;
			if (RepeatDay != null)
			{
				if (CheckTimeOfDay(date))
				{
					return RepeatDay.Value == date.Day;
				}
			}
			return false;
		}
	}
}
