/*
 * Builds schedules through `ScheduleFactory` from one `Schedule` definition and checks when each
 * type reports itself due. The context from `TestContext` must be set first. The second test
 * checks that a periodic schedule fires only once within its tolerance window.
 */
using Obrovio.Common.Schedules;
using Obrovio.Common.Schedules.Model;

namespace Obrovio.Common.Tests;

public class ScheduleTests
{
    // Starts on Monday 2024-01-01 08:00:00; the tolerance after a due time is 10 s.
    [Theory]
    [InlineData(ScheduleTypeEnum.oneTime, "2024-01-01 08:00:05", true)]
    [InlineData(ScheduleTypeEnum.oneTime, "2024-01-01 08:00:30", false)]
    [InlineData(ScheduleTypeEnum.oneTime, "2023-12-31 08:00:05", false)]
    [InlineData(ScheduleTypeEnum.weekly, "2024-01-03 08:00:05", true)]
    [InlineData(ScheduleTypeEnum.weekly, "2024-01-04 08:00:05", false)]
    [InlineData(ScheduleTypeEnum.weekly, "2024-01-10 09:00:05", false)]
    [InlineData(ScheduleTypeEnum.monthly, "2024-02-15 08:00:03", true)]
    [InlineData(ScheduleTypeEnum.monthly, "2024-02-16 08:00:03", false)]
    [InlineData(ScheduleTypeEnum.hourly, "2024-01-01 12:00:02", true)]
    [InlineData(ScheduleTypeEnum.hourly, "2024-01-01 13:00:02", false)]
    [InlineData(ScheduleTypeEnum.hourly, "2024-01-02 12:00:02", false)]
    public void ScheduleIsDueOnlyAtItsTimes(ScheduleTypeEnum type, string date, bool expected)
    {
        // Cases: one-time fires at 08:00:05 but not at 08:00:30, nor on the day before the start.
        // Weekly fires Wednesday 3 January and not Thursday. Monthly fires on day 15. Hourly fires
        // at 12:00, which is start plus 2×2 h, but not at 13:00.
        TestContext.Ensure();
        var schedule = new ScheduleFactory().GetSchedule(new Schedule
        {
            ScheduleType = type,
            StartDate = new DateTime(2024, 1, 1, 8, 0, 0),
            ExpiryDate = new DateTime(2024, 12, 31),
            IsEnabled = true,
            RepeatPeriod = 2,
            TimeToDeactivate = 12,
            RepeatOnWednesday = true,
            RepeatDay = 15
        });

        Assert.Equal(expected, schedule.Check(DateTime.Parse(date)));
    }

    [Fact]
    public void PeriodicScheduleIsDueOnceWithinItsTolerance()
    {
        TestContext.Ensure();
        var schedule = new ScheduleFactory().GetSchedule(new Schedule
        {
            ScheduleType = ScheduleTypeEnum.hourly,
            StartDate = new DateTime(2024, 1, 1, 8, 0, 0),
            ExpiryDate = new DateTime(2024, 12, 31),
            IsEnabled = true,
            RepeatPeriod = 2,
            TimeToDeactivate = 12
        });

        // A true result consumes the slot: one second later, still inside the 10 s tolerance, the
        // same schedule reports false.
        Assert.True(schedule.Check(new DateTime(2024, 1, 1, 12, 0, 2)));
        Assert.False(schedule.Check(new DateTime(2024, 1, 1, 12, 0, 3)));
    }
}
