namespace Obrovio.Common.Schedules.Model
{
    /// <summary>
    /// How often a schedule repeats.
    /// </summary>
    public enum ScheduleTypeEnum
    {
        /// <summary>
        /// One time schedule
        /// </summary>
        oneTime = 0,
        /// <summary>
        /// Schedule by seconds
        /// </summary>
        secondly = 1,
        /// <summary>
        /// Schedule by minutes
        /// </summary>
        minutely = 2,
        /// <summary>
        /// Schedule by hours
        /// </summary>
        hourly = 3,
        /// <summary>
        /// Schedule by days
        /// </summary>
        daily = 4,
        /// <summary>
        /// Schedule by weeks
        /// </summary>
        weekly = 5,
        /// <summary>
        /// Schedule by month
        /// </summary>
        monthly = 6
    }
}
