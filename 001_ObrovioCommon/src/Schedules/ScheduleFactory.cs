/*
 * Turns a schedule read as the base type into the subtype that matches its ScheduleType, then
 * passes its start and expiry dates through DateTimeEx.TrimMilliseconds. One-time schedules come
 * back as the same instance, so the trimming changes the caller's object; every other type is a
 * new object built from the original.
 */
using System;

namespace Obrovio.Common.Schedules
{
	public class ScheduleFactory
	{
		public Model.Schedule GetSchedule(Model.Schedule schedule)
		{
			Model.Schedule result = GetProperTypeSchedule(schedule);
			result.StartDate = DateTimeEx.TrimMilliseconds(result.StartDate);
			if (result.ExpiryDate != null)
				result.ExpiryDate = DateTimeEx.TrimMilliseconds(result.ExpiryDate.Value);
			return result;
		}
		
		private Model.Schedule GetProperTypeSchedule(Model.Schedule schedule)
		{
			switch (schedule.ScheduleType)
			{
				case Model.ScheduleTypeEnum.oneTime:
					return schedule;
				case Model.ScheduleTypeEnum.secondly:
					// The periodic types share one class and differ only in the TimeSpan factory
					// they receive, which turns a number into seconds, minutes, hours or days.
					return new Model.PeriodicSchedule(schedule, TimeSpan.FromSeconds);
				case Model.ScheduleTypeEnum.minutely:
					return new Model.PeriodicSchedule(schedule, TimeSpan.FromMinutes);
				case Model.ScheduleTypeEnum.hourly:
					return new Model.PeriodicSchedule(schedule, TimeSpan.FromHours);
				case Model.ScheduleTypeEnum.daily:
					return new Model.PeriodicSchedule(schedule, TimeSpan.FromDays);
				case Model.ScheduleTypeEnum.weekly:
					return new Model.WeeklySchedule(schedule);
				case Model.ScheduleTypeEnum.monthly:
					return new Model.MonthlySchedule(schedule);
				default:
					// Any other value throws; ScheduleManager catches it, logs it and returns its
					// fallback.
					throw new Exception("Incorrect schedule type: " + schedule.ScheduleType);
			}
		}
	}
}
