/*
 * Handles the results reported by the updater object Uc, shuts the application down, stops
 * processes by name, and loads the data behind the report and dashboard views. Most loaders start
 * work with Task.Factory.StartNew and apply the result in a ContinueWith; where the continuation
 * is given TaskScheduler.FromCurrentSynchronizationContext, the context is captured when the
 * method is called, so these methods are meant to be called on the UI thread. The loaders share
 * the bfp field and the LastTrackingCheck config key, which is read to mark entries as new and
 * rewritten once a list is filled. Each method's try block only covers building the task chain, so
 * an exception thrown later inside a task or continuation is not caught or logged there.
 */
using MileZa.ModelHelper;
using MileZa.Models;
using MileZa.SDK;
using MileZa.SDK.Model;
using Hardcodet.Wpf.TaskbarNotification;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace MileZa
{
    using System.Runtime;
    using Constants = ModelHelper.Constants;

    /// <summary>
    /// Interaction logic for MIDALINDashboard.xaml
    /// </summary>
    public partial class MIDALINDashboard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Maps a browser enum value to its constant name lowercased with ToLower, which uses the
        /// current culture; any value outside the five listed browsers, or an exception, gives an
        /// empty string.
        /// </summary>
        public string GetBrowserStaticForGA(AllowedBrowsers browser)
        {
            try
            {
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        return Constants.BrowsersStatic.Chrome.ToLower();
                    case AllowedBrowsers.MozillaFirefox:
                        return Constants.BrowsersStatic.Firefox.ToLower();
                    case AllowedBrowsers.Opera:
                        return Constants.BrowsersStatic.Opera.ToLower();
                    case AllowedBrowsers.InternetExplorer:
                        return Constants.BrowsersStatic.IE.ToLower();
                    case AllowedBrowsers.MicrosoftEdge:
                        return Constants.BrowsersStatic.Edge.ToLower();
                    default:
                        return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => GetBrowserStaticForGA");
                return string.Empty;
            }
        }

        /// <summary>
        /// Chooses an action by nMode: 0 and any value not listed do nothing, 1 shows a notice, 2
        /// and 3 hand an action code to Uc.SetAction, and 6 closes the application; failures are
        /// logged and swallowed.
        /// </summary>
        public void UpdateResultProc(int nType, int nMode, string strParameter)
        {
            try
            {
                switch (nMode)
                {
                    case 0: //nothing_mode
                        {
                            break;
                        }
                    // Shows a modal information notice built from the title, the word for version,
                    // the version string and the up-to-date text, so the call blocks until the
                    // notice is closed.
                    case 1: //update_mode_allnew
                        {
                            IsUptoDate = false;
                            MIDALIN_Notifications notificationObj = new MIDALIN_Notifications(this, Convert.ToString(languageDictionary["Information"]), Uc.Title + Convert.ToString(languageDictionary["VersionLowercase"]) + Uc.VersionStr + Convert.ToString(languageDictionary["IsUpToDate"]), NotificationsType.Info, true, null, "here");
                            notificationObj.Owner = this;
                            notificationObj.ShowDialog();
                            break;
                        }
                    case 2: //update_mode_silent
                        {
                            // Records the offered version and its release date in fields before
                            // telling the updater to continue with action 2.
                            IsUptoDate = false;
                            nextVersion = Uc.VersionStr;
                            LatestVersionReleaseOn = Uc.ReleaseDateStr;
                            // Divides by 1024 × 1024, so a DownloadSize of 5,242,880 gives 5.0.
                            double DlSize = Uc.DownloadSize / 1048576.0;
                            bool res = true;
                            // res is set to true just above, so the analytics event and
                            // SetAction(2) run on every call in this mode.
                            if (res)
                            {
                                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.Screenview.Settings, ModelHelper.Constants.GAConfig.EventCategory.System, ModelHelper.Constants.GAConfig.EventAction.Updates, ModelHelper.Constants.GAConfig.EventLabel.Done, string.Empty, GetGACDParameters(string.Empty, Uc.VersionStr));
                                Uc.SetAction(2);
                            }
                            break;
                        }
                    case 3: //update_mode_all
                        {
                            // Before the user is asked anything, the downloaded file must match
                            // the checksum carried in its download URL; on a mismatch its folder
                            // is removed and nothing is installed.
                            IsUptoDate = false;
                            string indexFileUrl = midalinHelper.GetUpdateIndexUrl();
                            string expectedHash = string.Empty;                            
                            string fileUrl = midalinHelper.GetUpdateDownloadUrl(indexFileUrl);
                            // The expected checksum is the first path segment exactly 64
                            // characters long, e.g. for host/files/<64-character
                            // segment>/setup.exe that middle segment is taken.
                            string[] urlSegments = fileUrl.Split('/');                            
                            if (urlSegments.Any(a => a.Length == 64))
                                expectedHash = urlSegments.FirstOrDefault(a => a.Length == 64);
                            string fileHash = midalinHelper.GetChecksum(Uc.UpdateFile);
                            // The comparison ignores letter case, so a digest written in upper
                            // case matches the same digest in lower case.
                            if (string.Equals(fileHash, expectedHash, StringComparison.OrdinalIgnoreCase))
                            {
                                MIDALIN_AlertPopup notificationObj = new MIDALIN_AlertPopup(this, Convert.ToString(languageDictionary["Confirmation"]), string.Format("{0} {1}, {2}", Convert.ToString(languageDictionary["AntiTrackWillUpdateToVersion"]), Uc.VersionStr, Convert.ToString(languageDictionary["ClickOKToContinue"])), true, null, true);
                                notificationObj.Owner = this;
                                // Only an OK (true) from the confirmation dialog goes on;
                                // cancelling leaves the download in place and the application
                                // running.
                                if (notificationObj.ShowDialog() == true)
                                {
                                    gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.Screenview.Settings, ModelHelper.Constants.GAConfig.EventCategory.System, ModelHelper.Constants.GAConfig.EventAction.Updates, ModelHelper.Constants.GAConfig.EventLabel.Done, string.Empty, GetGACDParameters(string.Empty, Uc.VersionStr));
                                    // SetAction(3) is called before CloseTrackOFF because
                                    // CloseTrackOFF ends the process.
                                    Uc.SetAction(3);
                                    CloseTrackOFF();
                                }
                            }
                            else
                            {
                                // Deletes the whole parent folder of the update file, recursively,
                                // not just the file itself.
                                if (File.Exists(Uc.UpdateFile))
                                {
                                    Directory.Delete(Directory.GetParent(Uc.UpdateFile).FullName, true);
                                }
                                else
                                {
                                    // With the file already gone, the folder is removed only if it
                                    // exists and any error from that removal is ignored, so it
                                    // cannot reach the outer handler.
                                    try
                                    {
                                        if (Directory.Exists(Directory.GetParent(Uc.UpdateFile).FullName))
                                            Directory.Delete(Directory.GetParent(Uc.UpdateFile).FullName, true);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                }
                                // The log entry marks where the checksum check failed; no
                                // exception is thrown.
                                Exception ex = new Exception();
                                Helper.WriteLogEntries(ex, "MIDALINDashboard => UpdateResultProc => Hash comparison");
                            }
                            break;
                        }
                    case 6:
                        {
                            CloseTrackOFF();
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => UpdateResultProc");
            }
        }

        /// <summary>
        /// Shuts the application down: flags the closing state, sends a close event, stores
        /// HasSuccessfulExit as "true", calls Restore, removes the tray icon and then ends the
        /// process.
        /// </summary>
        public void CloseTrackOFF()
        {
            try
            {
                isClosingApplication = true;
                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.Screenview.Dashboard, ModelHelper.Constants.GAConfig.EventCategory.System, ModelHelper.Constants.GAConfig.EventAction.Close, string.Empty, string.Empty, new Dictionary<string, string>());
                ConfigKeyHelper confhelper = new ConfigKeyHelper();
                // The config value is written before the exit calls below, because nothing after
                // Environment.Exit runs.
                confhelper.Update(ModelHelper.Constants.ConfigKey.HasSuccessfulExit, "true");
                Restore();
                // Hiding, collapsing and disposing the tray icon removes it from the notification
                // area before the process exits.
                if (notifyIcon != null)
                {
                    notifyIcon.HideBalloonTip();
                    notifyIcon.Visibility = Visibility.Collapsed;
                    notifyIcon.Dispose();
                }
                System.Windows.Application.Current.Shutdown();
                // Environment.Exit(0) follows Shutdown and ends the process with exit code 0.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => CloseTrackOFF");
            }
        }

        /// <summary>
        /// Kills every running process with this name; none running means nothing happens.
        /// </summary>
        public void StopEleckey()
        {
            try
            {
                System.Diagnostics.Process[] processad = System.Diagnostics.Process.GetProcessesByName("Ekag20nt");
                // If Kill throws for one process, the loop stops there, the remaining processes
                // are not killed, and the exception is logged.
                foreach (Process p in processad)
                {
                    p.Kill();
                }
            }
            catch (System.Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => StopEleckey");
            }
        }

        /// <summary>
        /// Kills every running process with this name, pausing 50 ms after each kill; an exception
        /// stops the loop and is logged.
        /// </summary>
        public void StopUpdateShield()
        {
            try
            {
                System.Diagnostics.Process[] processad = System.Diagnostics.Process.GetProcessesByName("Updshl10");
                foreach (Process p in processad)
                {
                    p.Kill();
                    Thread.Sleep(50);
                }
            }
            catch (System.Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => StopUpdateShield");
            }
        }

        #region Private
        /// <summary>
        /// Refreshes the report view: privacy score status, the score itself, the tracking activity
        /// list and the fingerprint change list.
        /// </summary>
        private void LoadReportDetails()
        {
            try
            {
                // bfp is replaced first because LoadPrivacyScoreStatus and the two list loaders
                // below read it from their background tasks and continuations.
                bfp = new BrowserFingerprinting();
                LoadPrivacyScoreStatus();

                // The score is fetched on a worker thread and its string form is stored on the UI
                // thread.
                Task.Factory.StartNew(() => midalinHelper.GetPrivacyScore())
                .ContinueWith(prev =>
                {
                    PrivacyScoreValue = Convert.ToString((prev.Result));
                }, TaskScheduler.FromCurrentSynchronizationContext());

                GetReportTrackingActivityDetails();
                GetFingerprintChanges();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => LoadReportDetails");
            }
        }

        /// <summary>
        /// Sets the cookie scheduler status and the unprotected browser count on background tasks,
        /// and counts the cookie whitelist entries synchronously on the calling thread.
        /// </summary>
        private void LoadPrivacyScoreStatus()
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    // Both this task and the fingerprint continuation below write
                    // IsBrowserEnabled, and neither waits for the other.
                    IsBrowserEnabled = ObfuscationCard?.Any(a => a.IsProtected) == true;
                    var protBrowserStatus = midalinHelper.GetBrowserInstallationStatus();

                    // A browser counts as covered when its installation flag is false or its
                    // scheduler option is EveryHour.
                    var isIE = !protBrowserStatus.IE || IESchedulerOption == SchedulerOptions.EveryHour;
                    var isEdge = !protBrowserStatus.Edge || EdgeSchedulerOption == SchedulerOptions.EveryHour;
                    var isCh = !protBrowserStatus.Chrome || CHSchedulerOption == SchedulerOptions.EveryHour;
                    var isFF = !protBrowserStatus.Firefox || FFSchedulerOption == SchedulerOptions.EveryHour;
                    var isOpera = !protBrowserStatus.Opera || OperaSchedulerOption == SchedulerOptions.EveryHour;
                    bool isDone = false;

                    // Example: if only Chrome is flagged, with EveryHour, and the other four flags
                    // are false, all five are covered and the status is Complete.
                    if (isIE && isEdge && isCh && isFF && isOpera)
                    {
                        CookieSchedulerStatus = SchedulerStatus.Complete;
                        isDone = true;
                    }

                    // This check comes after the Complete check, so when all five options are
                    // Never the status is Off even if every browser counted as covered.
                    if (CHSchedulerOption == SchedulerOptions.Never
                        && FFSchedulerOption == SchedulerOptions.Never
                        && OperaSchedulerOption == SchedulerOptions.Never
                        && IESchedulerOption == SchedulerOptions.Never
                        && EdgeSchedulerOption == SchedulerOptions.Never)
                    {
                        CookieSchedulerStatus = SchedulerStatus.Off;
                        isDone = true;
                    }

                    if (!isDone)
                        CookieSchedulerStatus = SchedulerStatus.Partial;
                });

                // This continuation is not given the UI scheduler, unlike the other continuations
                // here.
                Task.Factory.StartNew(() => midalinHelper.GetFingerprintStatusforBrowsers())
                   .ContinueWith((prev) =>
                   {
                       if (prev != null && prev.Result != null)
                       {
                           UnProtectedBrowserList = String.Empty;

                           // Counts browsers that bfp reports installed but whose fingerprint
                           // protection flag is false.
                           int unprotectedbrowsercount = 0;
                           IsBrowserEnabled = prev.Result.IE || prev.Result.Firefox || prev.Result.Chrome || prev.Result.Opera || prev.Result.Edge;
                           if (bfp.IsIEBrowserInstalled() && !prev.Result.IE)
                           {
                               unprotectedbrowsercount++;
                           }
                           if (bfp.IsFirefoxBrowserInstalled() && !prev.Result.Firefox)
                           {
                               unprotectedbrowsercount++;
                           }
                           if (bfp.IsChromeBrowserInstalled() && !prev.Result.Chrome)
                           {
                               unprotectedbrowsercount++;
                           }
                           if (bfp.IsMicrosoftEdgeBrowserInstalled() && !prev.Result.Edge)
                           {
                               unprotectedbrowsercount++;
                           }
                           if (bfp.IsOperaBrowserInstalled() && !prev.Result.Opera)
                           {
                               unprotectedbrowsercount++;
                           }

                               IsUnProtectedBrowserAvailable = !(prev.Result.IE && prev.Result.Firefox && prev.Result.Chrome && prev.Result.Opera) || !prev.Result.Edge;
                               // Example: with Chrome and Firefox installed and only Chrome
                               // protected the count is 1 and the list text becomes "1"; a count
                               // of 0 sets the text to null and the flag to false.
                               if (unprotectedbrowsercount == 0)
                               {
                                   UnProtectedBrowserList = null;
                                   IsUnProtectedBrowserAvailable = false;
                               }
                               else
                               {
                                   UnProtectedBrowserList = Convert.ToString(unprotectedbrowsercount);
                               }                           
                       }
                   });

                // The file is read on the calling thread; the path is built from the local app
                // data folder constant.
                string[] whitelistLines = midalinHelper.ReadFileFromPath(Constants.LocalAppDataFolder.LocalAppDataMIDALINPath + "\\CalriVoFiles\\CookieWhitelist.txt").ToArray();
                // Blank and whitespace-only lines are not counted, so lines "a", "", " ", "b" give
                // 2.
                CookieWhiteListCount = whitelistLines.Where(x => !String.IsNullOrWhiteSpace(x)).Count();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => LoadPrivacyScoreStatus");
            }
        }

        private void GetFingerprintChanges()
        {
            try
            {
                // 100000 is passed through to bfp unchanged.
                Task.Factory.StartNew(() => bfp.GetFingerprintChanges(100000))
                .ContinueWith((prev) =>
                {
                    if (prev?.Result != null)
                    {
                        var total = 0;
                        // Caps the list at ten: 25 results show 10, 4 results show 4.
                        if (prev.Result?.Count > 10)
                            total = 10;
                        else
                            total = prev.Result == null ? 0 : prev.Result.Count;
                        // The old entries are cleared before the new ones are added, so a refresh
                        // does not append to the previous list.
                        if (FingerprintChangesReport?.Count > 0)
                            FingerprintChangesReport.Clear();
                        if (prev.Result?.Count > 0)
                        {
                            for (int i = 0; i < total; i++)
                            {
                                prev.Result[i].ObfuscationStatus = midalinHelper.GetTrackingDateTimeStatus(prev.Result[i].ObfuscatedDateTime);
                                FingerprintChangesReport?.Add(prev.Result[i]);
                            }
                        }
                        // The empty panel is shown only when no entry is listed.
                        ShowFingerprintChangedEmptyPanel = FingerprintChangesReport.Count < 1;                    
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => GetFingerprintChanges");
            }

        }
        /// <summary>
        /// Fills TrackingActivityReport with up to ten tracking attempts that pass the current type
        /// and time filters, marking each as new when it is later than the last check.
        /// </summary>
        private void GetReportTrackingActivityDetails()
        {
            try
            {
                Task.Factory.StartNew(() => bfp.GetPotentialTrackingAttempts(100000))
                .ContinueWith((prev) =>
                {
                    var total = 0;
                    // total caps the shown entries at ten, e.g. 3 results give 3.
                    if (prev.Result?.Count > 10)
                        total = 10;
                    else
                        total = prev.Result == null ? 0 : prev.Result.Count;

                    if (TrackingActivityReport?.Count > 0)
                        TrackingActivityReport.Clear();
                    if (prev.Result?.Count > 0)
                    {
                        // The last check is read inside the continuation, so a value already
                        // written by ReadTrackingEntries' continuation affects which entries are
                        // new here.
                        string lastChecked_str = configKeyHelper.GetAppValue(Constants.ConfigKey.LastTrackingCheck);
                        // With no stored last check, or the text "null", the current time is used,
                        // so only entries dated after now are marked new.
                        DateTime lastChecked = string.IsNullOrWhiteSpace(lastChecked_str) || lastChecked_str == "null" ? DateTime.Now : Convert.ToDateTime(lastChecked_str);

                        // Only one pass over the results happens: if it ends short of total the
                        // loop breaks, otherwise the while condition fails.
                        while (TrackingActivityReport?.Count < total)
                        {
                            for (int i = 0; i < prev.Result.Count; i++)
                            {
                                if (TrackingActivityReport?.Count >= total)
                                    break;

                                // Status and IsNew are set on every entry visited, including those
                                // the filter then skips.
                                prev.Result[i].TrackingDateTimeStatus = midalinHelper.GetTrackingDateTimeStatus(prev.Result[i].TrackingDateTime);
                                prev.Result[i].IsNew = lastChecked < prev.Result[i].TrackingDateTime;
                                // Entries rejected by the current filters are skipped, so fewer
                                // than ten may be listed even when more than ten results exist.
                                if (!IsTrackingAttemptListed(prev.Result[i]))
                                    continue;

                                TrackingActivityReport?.Add(prev.Result[i]);

                            }

                            if (TrackingActivityReport?.Count < total)
                                break;
                        }

                        // Storing the current time makes entries from this load count as old the
                        // next time the list is built.
                        configKeyHelper.Update(Constants.ConfigKey.LastTrackingCheck, DateTime.Now.ToString());
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => GetReportTrackingActivityDetails");
            }
        }
        /// <summary>
        /// Tests an entry against both the type filter and the time filter chosen in the view; it
        /// must pass both, and any exception rejects it.
        /// </summary>
        private bool IsTrackingAttemptListed(TrackingDetails detail)
        {
            try
            {
                var calendar = DateTimeFormatInfo.CurrentInfo.Calendar;
                bool bFilterType = false;
                // Unknown filter values fall to the default branch, which behaves as Blocked.
                switch ((TrackingFilterType)TrackingFilterTypeValue)
                {
                    case TrackingFilterType.All:
                        // All accepts every entry whether blocked or not.
                        bFilterType = detail.IsBlocked || !detail.IsBlocked;
                        break;
                    case TrackingFilterType.Detected:
                        bFilterType = !detail.IsBlocked;
                        break;
                    case TrackingFilterType.Blocked:
                    default:
                        bFilterType = detail.IsBlocked;
                        break;
                }

                bool bFilterTime = false;
                switch ((TrackingFilterTime)TrackingFilterTimeValue)
                {
                    case TrackingFilterTime.Today:
                        bFilterTime = detail.TrackingDateTime.Date == DateTime.Now.Date;
                        break;
                    case TrackingFilterTime.ThisWeek:
                        // Weeks start on Monday with week 1 beginning on January 1, so if January
                        // 1 is a Wednesday, January 1–5 are week 1 and Monday January 6 starts
                        // week 2.
                        bFilterTime = detail.TrackingDateTime.Year == DateTime.Now.Year
                           &&
                           calendar.GetWeekOfYear(detail.TrackingDateTime,
                            CalendarWeekRule.FirstDay, DayOfWeek.Monday)
                           ==
                           calendar.GetWeekOfYear(DateTime.Now,
                            CalendarWeekRule.FirstDay, DayOfWeek.Monday);

                        break;
                    case TrackingFilterTime.ThisMonth:
                        // Month matches only within the same year, so March of last year is
                        // excluded.
                        bFilterTime =
                         detail.TrackingDateTime.Year == DateTime.Now.Year &&
                         detail.TrackingDateTime.Month == DateTime.Now.Month;
                        break;
                    case TrackingFilterTime.AllTime:
                    // AllTime and unknown values accept any date.
                    default:
                        bFilterTime = true;
                        break;
                }
                return bFilterType && bFilterTime;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => IsTrackingAttemptListed");
                return false;
            }
        }

        /// <summary>
        /// Shows the first ten tracking attempts, unfiltered, in the dashboard list, and toggles
        /// its visibility and the empty-panel flag.
        /// </summary>
        private void ReadTrackingEntries()
        {
            try
            {
                // Unlike GetReportTrackingActivityDetails, the last check is read before the task
                // starts, so it reflects the value at call time.
                string lastChecked_str = configKeyHelper.GetAppValue(Constants.ConfigKey.LastTrackingCheck);
                DateTime lastChecked = string.IsNullOrWhiteSpace(lastChecked_str) || lastChecked_str == "null" ? DateTime.Now : Convert.ToDateTime(lastChecked_str);
                // A new bfp is created here, replacing the instance shared with the report
                // loaders.
                bfp = new BrowserFingerprinting();
                Task.Factory.StartNew(() => { return bfp.GetPotentialTrackingAttempts(100000); })
                .ContinueWith(prev =>
                {
                    var total = 0;
                    if (prev.Result?.Count > 10)
                        total = 10;
                    else
                        total = prev.Result == null ? 0 : prev.Result.Count;

                    // Existing items are cleared so a reload replaces rather than appends.
                    if (lstPotentialTrackingActivityList?.Items.Count > 0)
                        lstPotentialTrackingActivityList.Items.Clear();

                    if (prev.Result?.Count > 0)
                    {
                        // The list is visible only when at least one result exists; with no
                        // results it collapses and the empty panel flag becomes true.
                        lstPotentialTrackingActivityList.Visibility = Visibility.Visible;
                        for (int i = 0; i < total; i++)
                        {
                            prev.Result[i].IsNew = lastChecked < prev.Result[i].TrackingDateTime;
                            prev.Result[i].TrackingDateTimeStatus = midalinHelper.GetTrackingDateTimeStatus(prev.Result[i].TrackingDateTime);
                            lstPotentialTrackingActivityList.Items.Add(prev.Result[i]);
                        }
                    }
                    else
                    {
                        lstPotentialTrackingActivityList.Visibility = Visibility.Collapsed;
                    }

                    IsEmptyTrackingPanelDashboard = lstPotentialTrackingActivityList.Items.Count <= 0;
                    // The last check is updated even when there were no results.
                    configKeyHelper.Update(Constants.ConfigKey.LastTrackingCheck, DateTime.Now.ToString());
                    // The continuation returns the result, but no caller here reads it.
                    return prev.Result;

                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ReadTrackingEntries");
            }
        }
        /// <summary>
        /// Resets tracking attempts on a worker thread, then reads the cookie counts and attempt
        /// counts, and finally shows the attempt counts on the UI thread.
        /// </summary>
        private void UpdateAndResetTrackingCount()
        {
            try
            {
                Task.Factory.StartNew(() => midalinHelper.ResetTrackingAttempt())
                .ContinueWith((p) =>
                {
                    int? clearedThisWeek = midalinHelper.GetWeeklyCookiesCleared();
                    int? clearedToday = midalinHelper.GetCookiesClearedToday();
                    // A null count from the helper is shown as 0.
                    this.CookieClearedByWeek = clearedThisWeek != null ? (int)clearedThisWeek : 0;
                    this.CookieClearedToday = clearedToday != null ? (int)clearedToday : 0;
                    return midalinHelper.GetTrackingAttemptCount();
                })
                .ContinueWith((prev) =>
                {
                    // The six properties are the same ones set by
                    // UpdateBlockedTrackingAttemptDetails, here filled from the count read right
                    // after the reset.
                    this.TotalTrackingAttempt = Convert.ToString(prev.Result?.TrackingAttemptsBlocked_Total);
                    this.TrackingAttemptsBlockedYear = Convert.ToString(prev.Result?.TrackingAttemptsBlocked_Year);
                    this.TrackingAttemptsBlockedMonth = Convert.ToString(prev.Result?.TrackingAttemptsBlocked_Month);
                    this.TrackingAttemptsBlockedWeek = Convert.ToString(prev.Result?.TrackingAttemptsBlocked_Week);
                    this.TrackingAttemptsBlockedYesterday = Convert.ToString(prev.Result?.TrackingAttemptsBlocked_Yesterday);
                    this.TrackingAttemptsBlockedToday = Convert.ToString(prev.Result?.TrackingAttemptsBlocked_Today);
                }, TaskScheduler.FromCurrentSynchronizationContext());



            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => UpdateAndResetTrackingCount");
            }
        }
        /// <summary>
        /// Starts the dashboard loaders and returns true once they are started, not when their data
        /// has arrived; false only if starting them throws.
        /// </summary>
        private bool LoadDashboardDetails()
        {
            try
            {

                UpdateAndResetTrackingCount();
                ReadTrackingEntries();
                // The setting is compared in lower case, so "True" and "TRUE" enable detection,
                // and a missing value leaves it off.
                this.IsTrackingDetectionEnabled = configKeyHelper.GetAppValue(Constants.ConfigKey.GlobalFGChangesNetFilter)?.ToLower() == "true";
                // GetDashboardDetails runs on a worker thread and its task is not kept or awaited.
                Task<MIDALINDashboardModel>.Factory.StartNew(GetDashboardDetails);
                return true;

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => LoadDashboardDetails");
                return false;
            }

        }

        /// <summary>
        /// Fills the top tracking sites list, giving each site a bar width scaled so the first
        /// site's count maps to 176.
        /// </summary>
        private void FillTopFiveTrackingSitesDetails(List<TopTrackingWebsites> TopTrackingWebsites)
        {
            try
            {
                int MaxWeightage = 0;
                // The first item's count is the scale; a null or empty list gives 0, which clears
                // the view.
                MaxWeightage = TopTrackingWebsites?.FirstOrDefault() != null ?
                    TopTrackingWebsites.FirstOrDefault().TrackingCount : 0;
                List<TopTrackingWebsites> TopFiveTrackingSites = TopTrackingWebsites != null ? TopTrackingWebsites.ToList() : null;

                // Dispatcher.Invoke runs the list changes on the UI thread and waits for them, so
                // the method can be called from a worker thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (MaxWeightage == 0 || (TopFiveTrackingSites != null && TopFiveTrackingSites.Count < 1))
                    {
                        lstTopFiveTrackingSites.Items?.Clear();
                    }
                    else
                    {
                        lstTopFiveTrackingSites.Items?.Clear();
                        // Every site in the given list is added; no count limit is applied here.
                        foreach (var site in TopFiveTrackingSites)
                        {
                            // Example: with the first site at 50, a site with 25 gets (25 / 50) ×
                            // 176 = 88.
                            site.SiteWeightage = ((double)site.TrackingCount / MaxWeightage) * 176;
                            lstTopFiveTrackingSites.Items.Add(site);
                        }
                    }
                    // The empty panel flag follows the final item count, so it is true after a
                    // clear.
                    IsEmptyTopTrackingPanel = lstTopFiveTrackingSites?.Items.Count < 1;
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => FillTopFiveTrackingSitesDetails");
            }
        }

        /// <summary>
        /// Copies the six blocked-attempt counts into the display properties as strings; a null
        /// argument leaves them unchanged.
        /// </summary>
        private void UpdateBlockedTrackingAttemptDetails(TrackingAttempt TrackingAttemptCount)
        {
            try
            {
                if (TrackingAttemptCount != null)
                {
                    this.TotalTrackingAttempt = Convert.ToString(TrackingAttemptCount.TrackingAttemptsBlocked_Total);
                    this.TrackingAttemptsBlockedYear = Convert.ToString(TrackingAttemptCount.TrackingAttemptsBlocked_Year);
                    this.TrackingAttemptsBlockedMonth = Convert.ToString(TrackingAttemptCount.TrackingAttemptsBlocked_Month);
                    this.TrackingAttemptsBlockedWeek = Convert.ToString(TrackingAttemptCount.TrackingAttemptsBlocked_Week);
                    this.TrackingAttemptsBlockedYesterday = Convert.ToString(TrackingAttemptCount.TrackingAttemptsBlocked_Yesterday);
                    this.TrackingAttemptsBlockedToday = Convert.ToString(TrackingAttemptCount.TrackingAttemptsBlocked_Today);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => UpdateBlockedTrackingAttemptDetails");
            }
        }
        #endregion

    }
}
