/*
 * Seven byte levels, numbered 0 to 6 in order from year to millisecond.
 */
namespace Evvitor.Enums
{
    public enum DateComparisonLevel : byte
    {
        UpToYear = 0,
        UpToMonth = 1,
        UpToDay = 2,
        UpToHour = 3,
        UpToMinute = 4,
        UpToSecond = 5,
        UpToMillisecond = 6,
    }
}
