/*
 * Decides whether a weekly schedule fires at a given moment, after Schedule.Check has passed
 * BasicCheck. It fires at the StartDate window itself, or on any day whose flag is set when the
 * clock time falls in the daily window.
 */
using System;

namespace Obrovio.Common.Schedules.Model
{
    public class WeeklySchedule : Schedule
    {
        public WeeklySchedule(Schedule schedule)
        {
            UpdateSelf(schedule);
        }

        protected override bool CheckTime(DateTime date)
        {
            // The first run matches StartDate plus DelayTolerance whatever the weekday flags say.
            if (base.CheckTime(date))
                return true;
            else
            {
                // DelayTolerance is 10 seconds here, so a start at 08:00:00 matches 08:00:00
                // through 08:00:10 on a flagged day.
                if (CheckTimeOfDay(date))
                {
                    switch (date.DayOfWeek)
                    {
                        case DayOfWeek.Monday: return CheckBool(RepeatOnMonday);
                        case DayOfWeek.Tuesday: return CheckBool(RepeatOnTuesday);
                        case DayOfWeek.Wednesday: return CheckBool(RepeatOnWednesday);
                        case DayOfWeek.Thursday: return CheckBool(RepeatOnThursday);
                        case DayOfWeek.Friday: return CheckBool(RepeatOnFriday);
                        case DayOfWeek.Saturday: return CheckBool(RepeatOnSaturday);
                        case DayOfWeek.Sunday: return CheckBool(RepeatOnSunday);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A null flag counts as an unselected day.
        /// </summary>
        private bool CheckBool(bool? value)
        {
            return value != null && value.Value == true;
        }
    }
}
