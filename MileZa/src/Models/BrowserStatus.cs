/*
 * Plain data classes that carry browser flags, cookie counts, cookie-clear schedules, tracking
 * statistics, settings and window size. None has logic apart from AppDimension's constructor.
 * MIDALINDashboardModel composes the tracking, cookie-clearing and cookie-count classes into one
 * dashboard snapshot.
 */
using System;
using System.Collections.Generic;

namespace MileZa.Models
{
    /// <summary>
    /// One flag per browser; the same five browsers recur in BrowserCookieCount and
    /// CookieClearScheduler under other names.
    /// </summary>
    public class BrowserStatus
    {
        public bool Chrome { get; set; }

        public bool Firefox { get; set; }

        public bool Opera { get; set; }

        public bool Edge { get; set; }

        public bool IE { get; set; }
    }

    public class BrowsingDataCleared
    {
        /// <summary>
        /// Held as text rather than DateTime, so its format is up to whoever fills it.
        /// </summary>
        public string CookiesLastCleared { get; set; }

        public int TotalCookieCleared { get; set; }
    }

    public class BrowserCookieCount
    {
        public int GoogleChrome { get; set; }

        public int Opera { get; set; }

        public int MozillaFirefox { get; set; }

        public int InternetExplorer { get; set; }

        public int MicrosoftEdge { get; set; }

        /// <summary>
        /// Set on its own; nothing here keeps it equal to the sum of the per-browser counts.
        /// </summary>
        public int TotalCookies { get; set; }
    }

    /// <summary>
    /// Each Is...SchedulerEnabled flag has a matching int setting below, named by its suffix.
    /// </summary>
    public class CookieClearScheduler
    {
        public bool IsSchedulerOn { get; set; }

        public string SchedulerString { get; set; }

        public bool IsChromeSchedulerEnabled { get; set; }

        public bool IsOperaSchedulerEnabled { get; set; }

        public bool IsFirefoxSchedulerEnabled { get; set; }

        public bool IsIESchedulerEnabled { get; set; }

        public bool IsEdgeSchedulerEnabled { get; set; }

        public int CookieClearSchedulerIE { get; set; }

        public int CookieClearSchedulerEdge { get; set; }

        public int CookieClearSchedulerCH { get; set; }

        public int CookieClearSchedulerFF { get; set; }

        public int CookieClearSchedulerOpera { get; set; }
    }

    public class CookieWhitelist
    {
        /// <summary>
        /// Order is numeric and DisplayOrder is text, so the two can sort differently.
        /// </summary>
        public int Order { get; set; }

        public string DisplayOrder { get; set; }

        public string SiteName { get; set; }
    }

    public class MIDALINDashboardModel
    {
        public List<TopTrackingWebsites> TopFiveTrackingSites { get; set; }

        public TrackingAttempt TrackingAttemptCount { get; set; }

        public BrowsingDataCleared BrowsingDataCleared { get; set; }

        /// <summary>
        /// A plain int, so any range it keeps is set by whoever fills it.
        /// </summary>
        public int PrivacyScore { get; set; }

        public BrowserCookieCount BrowserCookieCount { get; set; }

        /// <summary>
        /// Nullable, so a missing count can be told apart from zero.
        /// </summary>
        public int? WeeklyCookiesCleared { get; set; }

        public int? TodayCookiesCleared { get; set; }
    }

    public class MIDALINSettingsModel
    {
        public bool IsTrackingEnabled { get; set; }

        public bool IsFingerprintNotificationEnabled { get; set; }

        public bool IsTrackingNotificationEnabled { get; set; }

        public bool IsAppToBootup { get; set; }

        public string CurrentVersion { get; set; }

        public string AppLastUpdate { get; set; }

        public DateTime LastUpdatedOn { get; set; }
    }

    public class ResellerStatus
    {
        public int status { get; set; }
    }

    public class AppDimension
    {
        public AppDimension(double width, double height)
        {
            try
            {
                Width = width;
                Height = height;
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "AppDimension");
            }
        }
        /// <summary>
        /// Both stay settable after construction, so the constructor's values can be replaced.
        /// </summary>
        public double Width { set; get; }
        public double Height { set; get; }
    }

    /* TopTrackingWebsites */
    public class TopTrackingWebsites
    {
        public string SiteName { get; set; }

        public int TrackingCount { get; set; }

        /// <summary>
        /// A double next to the integer count, so a site's weight can carry fractions.
        /// </summary>
        public double SiteWeightage { get; set; }
    }

    /* TrackingAttempt counter along with date type(Today, Yesterday, Weekly, Monthly, Yearly, Overall) */
    public class TrackingAttempt
    {
        /// <summary>
        /// Each period's count is set independently; Total need not equal the sum of the others.
        /// </summary>
        public int TrackingAttemptsBlocked_Total { get; set; }

        public int TrackingAttemptsBlocked_Year { get; set; }

        public int TrackingAttemptsBlocked_Month { get; set; }

        public int TrackingAttemptsBlocked_Week { get; set; }

        public int TrackingAttemptsBlocked_Yesterday { get; set; }

        public int TrackingAttemptsBlocked_Today { get; set; }
    }
}
