using System.Linq;

namespace MileZa.ModelHelper
{
    /// <summary>
    /// The frequencies at which tracking attempts are reported.
    /// </summary>
    public enum TrackingAttemptFrequency
    {
        EveryHundredAttempts = 100000,
        EveryFiftyAttempts = 50000,
        EveryThirtyAttempts = 30000,
        EveryTwentyAttempts = 20000,
        EveryTenAttempts = 10000,
        /// <summary>
        /// Attempt counts are stored multiplied by 1000, which keeps them apart from the hour
        /// values below: EveryTenAttempts is 10 × 1000 = 10000. EveryHundredAttempts is 100 × 1000
        /// = 100000.
        /// </summary>
        EveryOneAttempt = 1000,
        /// <summary>
        /// From here down the value is an interval in hours, with Never as 0. The two kinds can
        /// only be told apart by size.
        /// </summary>
        EverySixHours = 6,
        EveryFourHours = 4,
        EveryHour = 1,
        Never = 0
    }

    /// <summary>
    /// The sections in which the <para>TrackingStatisticEntries</para> are filtered.
    /// </summary>
    public enum TrackingFilterType
    {
        /// <summary>
        /// Both blocked and detected; no tracking attempts are filtered out.
        /// </summary>
        All = 0,

        /// <summary>
        /// Blocked only.
        /// </summary>
        Blocked = 1,

        /// <summary>
        /// Detected only.
        /// </summary>
        Detected = 2
    }

    /// <summary>
    /// The periods in which the <para>TrackingStatisticEntries</para> are filtered.
    /// </summary>
    public enum TrackingFilterTime
    {
        /// <summary>
        /// Only for today.
        /// </summary>
        Today = 0,

        /// <summary>
        /// For this week.
        /// </summary>
        ThisWeek = 1,

        /// <summary>
        /// For this month.
        /// </summary>
        ThisMonth = 2,

        /// <summary>
        /// Everything from the list of <para>TrackingStatisticEntries</para>.
        /// </summary>
        AllTime = 3
    }
}
