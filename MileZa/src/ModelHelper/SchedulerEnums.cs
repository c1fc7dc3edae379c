namespace MileZa.ModelHelper
{
    /// <summary>
    /// The methods in which the Scheduler represents its (applicable) time intervals.
    /// </summary>
    public enum SchedulerOptions
    {
        /// <summary>
        /// Each value is the interval length in hours, so casting gives hours directly: EveryDay is
        /// 24 and EveryWeek is 7 × 24 = 168. Never is 0, the default of the enum.
        /// </summary>
        EveryWeek = 168,
        EveryDay = 24,
        EveryTwelveHours = 12,
        EverySixHours = 6,
        Every3Hours = 3,
        EveryHour = 1,
        Never = 0
    }

    /// <summary>
    /// The possible statuses of scheduled scanning.
    /// </summary>
    public enum SchedulerStatus
    {
        /// <summary>
        /// No scanning is going on.
        /// </summary>
        Off,

        /// <summary>
        /// Partial scan.
        /// </summary>
        Partial,

        /// <summary>
        /// Complete scan.
        /// </summary>
        Complete
    }

    /// <summary>
    /// The kinds of scans.
    /// </summary>
    public enum SchedulerType
    {
        /// <summary>
        /// Automatic, scheduled scan.
        /// </summary>
        Scheduled,

        /// <summary>
        /// Manual scan, triggered by the user.
        /// </summary>
        Manual,
    }
}
