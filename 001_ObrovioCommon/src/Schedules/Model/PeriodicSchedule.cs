using System;

namespace Obrovio.Common.Schedules.Model
{
    /// <summary>
    /// <para>Assumes, that schedule can't be <see cref="Schedule.ScheduleType"/>.<see cref="ScheduleTypeEnum.oneTime"/> or <see cref="Schedule.ScheduleType"/>.<see cref="ScheduleTypeEnum.weekly"/>.</para>
    /// <para>Assumes, that <see cref="Schedule.Check"/> method and it's sub-methods will be called in rapid succession, so delays will be <see cref="Schedule.DelayTolerance"/>.<see cref="TimeSpan.TotalSeconds"/> / 2 at most. This prevents cases, when there are delays in scheduler which causes repeated sql calls, which in turn causes database to go down / become unresponsive.</para>
    /// </summary>
    public class PeriodicSchedule : Schedule
    {
        /// <summary>
        /// Cached next due time; null until the first catch-up search, then always the last
        /// computed slot, advanced one period on each hit.
        /// </summary>
        private DateTime? nextRunDate;

        /// <summary>
        /// Converts a count in the schedule's unit to a TimeSpan, e.g. 5 minutely gives 5 minutes.
        /// </summary>
        private Func<double, TimeSpan> GetTimeSpanFunc { get; }

        public PeriodicSchedule(Schedule schedule, Func<double, TimeSpan> func)
        {
            UpdateSelf(schedule);
            GetTimeSpanFunc = func;
        }

        protected override bool CheckTime(DateTime date)
        {
            if (base.CheckTime(date))
                return true;
            else
            {
                bool result = false;

                // Fast path: the cached slot is still ahead of or within tolerance of now, so only
                // a single compare is needed.
                if (nextRunDate.HasValue && nextRunDate.Value >= date.AddMilliseconds(-1 * DelayTolerance.TotalMilliseconds))
                {
                    // check time for schedule that was calculated in previous run
                    result = date >= nextRunDate.Value && date <= nextRunDate.Value.Add(DelayTolerance);
                    if (result)
                    {
                        // add next time to local cache
                        nextRunDate = nextRunDate.Value.Add(GetTimeSpanFunc.Invoke(RepeatPeriod.Value));
                    }
                    return result;
                }
                else
                {
                    DateTime? deactivationDate = null;
                    if (TimeToDeactivate != null)
                    {
                        // TimeToDeactivate uses the same unit as RepeatPeriod, e.g. hourly with
                        // TimeToDeactivate 6 stops the search 6 hours after StartDate.
                        deactivationDate = StartDate.Add(GetTimeSpanFunc.Invoke(TimeToDeactivate.Value));
                    }

                    // calculate next run time
                    DateTime nextDate = nextRunDate ?? StartDate;
                    // Step forward from the cache or StartDate until a slot matches, passes now,
                    // or reaches the deactivation date; the first unmatched slot after now becomes
                    // the cache.
                    do
                    {
                        nextDate = nextDate.Add(GetTimeSpanFunc.Invoke(RepeatPeriod.Value));
                        result = date >= nextDate && date <= nextDate.Add(DelayTolerance);
                    } while (!result && nextDate < date && (deactivationDate == null || nextDate < deactivationDate));
                    nextRunDate = result ? nextDate.Add(GetTimeSpanFunc.Invoke(RepeatPeriod.Value)) : nextDate;
                    return result;
                }
            }
        }

        public override TimeSpan? RepeatTimeSpan
        {
            get
            {
                if (RepeatPeriod.HasValue)
                    return GetTimeSpanFunc.Invoke(RepeatPeriod.Value);
                else
                    return null;
            }
        }
    }
}
