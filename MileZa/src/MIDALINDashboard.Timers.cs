using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MileZa.Models;
using System.Windows.Threading;
using MileZa.ModelHelper;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Data.SqlServerCe;
using System.Data.SQLite;
using MileZa.SDK;
using Hardcodet.Wpf.TaskbarNotification;
using MileZa.SDK.Model;
using Microsoft.Win32;
using System.Data;
using System.Windows.Markup;


namespace MileZa
{
    /// <summary>
    /// Interaction logic for MIDALINDashboard.xaml
    /// </summary>
    public partial class MIDALINDashboard : Window, INotifyPropertyChanged
    {
        #region Click events

        #region clear cookies Chrome
        /// <summary>
        /// Reads the running process names and the current Chrome cookie count, then sends an
        /// analytics event with that count as its value. It clears the eight attributes unless the
        /// Chrome schedule is Never or chrome.exe is running. When Chrome is running it shows a
        /// balloon tip instead, and the cleared count stays 0.
        /// </summary>
        private void ClearCookiesCH(object sender, System.EventArgs e)
        {
            //Verify Process for Chrome to work
            HashSet<string> allFilesPath = ProcessFileNameFinderClass.GetAllRunningProcessFileNames();
            // bfp is a shared field. Each clear handler and StartNetFilterTimer replace it, and
            // dtNFCheckTimer_Tick uses whichever instance was set last.
            bfp = new BrowserFingerprinting();
            int totalCookiesCleared = 0;
            int newCookieCount = 0;
            ChromeCookieCount = midalinHelper.GetGoogleChromeCookieCount();
            gaHelper.EventActionCallout(Constants.GAConfig.Screenview.MyTracks, Constants.GAConfig.EventCategory.MyTracks, Constants.GAConfig.EventAction.MyTracks_ClearData, Constants.GAConfig.EventLabel.Timer, Convert.ToString(ChromeCookieCount), GetGACDParameters(Constants.BrowsersStatic.Chrome.ToLower(), ""));
            // The same eight attributes are passed in all three browser handlers, so clearing
            // removes much more than cookies.
            List<BrowserAttribute> Attributes = new List<BrowserAttribute>();
            Attributes.Add(BrowserAttribute.Cookies);
            Attributes.Add(BrowserAttribute.SavedFormInformation);
            Attributes.Add(BrowserAttribute.SavedPasswords);
            Attributes.Add(BrowserAttribute.CachedImages);
            Attributes.Add(BrowserAttribute.DownloadHistory);
            Attributes.Add(BrowserAttribute.BrowserHistorys);
            Attributes.Add(BrowserAttribute.SearchHistory);
            Attributes.Add(BrowserAttribute.SaveCachedFiles);

            try
            {
                // With Never nothing is cleared, totalCookiesCleared stays 0, and the second block
                // writes nothing.
                if(CHSchedulerOption != SchedulerOptions.Never)
                {
                    // The match is on the exact string "chrome.exe" within the set of running file
                    // names. A running Chrome skips clearing entirely, and the second block then
                    // records nothing.
                    if (allFilesPath.Contains("chrome.exe"))
                        MIDALINNotifyMe(Convert.ToString(languageDictionary["TrackOFFCannotClearCookiesWhileChrome"]), Constants.ApplicationConst.BrowserAlreadyOpen, BalloonIcon.Info);
                    else
                    {
                        bfp.ClearChromeHistoryAndStoredData(Attributes);
                        newCookieCount = midalinHelper.GetGoogleChromeCookieCount();
                        // The drop is floored at zero. For example, 120 cookies before and 35
                        // after adds 85. If the count rose from 10 to 14 in the meantime, it adds
                        // 0 rather than -4.
                        totalCookiesCleared += (ChromeCookieCount - newCookieCount) < 0 ? 0 : (ChromeCookieCount - newCookieCount);
                        // Keeps the property equal to what remains, so the next run measures its
                        // drop from this point.
                        ChromeCookieCount = newCookieCount;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while clearing is only logged. The bookkeeping block below still runs
                // with whatever count was reached, which is normally 0, so nothing is written.
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ClearCookiesCH => ScheduleClearCookiesCH");
            }

            try
            {
                // A new helper is stored in the shared field, and RecordCookiesLastCleared uses
                // that field.
                configKeyHelper = new ConfigKeyHelper();
                int totalCookiesRemoved = 0;
                string totalCookies = configKeyHelper.GetAppValue(Constants.ConfigKey.TotalCookiesCleared);
                // A missing or non-numeric stored total parses as 0. The new total then starts
                // from this run's count.
                int.TryParse(totalCookies, out totalCookiesRemoved);
                if (totalCookiesCleared > 0)
                {
                    // Example: a stored total of 400 and 85 cleared writes "485" to config and
                    // sets TotalCookieCleared to 485.
                    configKeyHelper.Update(Constants.ConfigKey.TotalCookiesCleared, Convert.ToString(totalCookiesRemoved + totalCookiesCleared));
                    TotalCookieCleared = totalCookiesRemoved + totalCookiesCleared;
                    // The weekly and daily counters grow by this run's count only. They are not
                    // read back from config here.
                    CookieClearedByWeek += totalCookiesCleared;
                    CookieClearedToday += totalCookiesCleared;
                    RecordCookiesLastCleared();

                    // Opens the key under HKEY_CURRENT_USER with write access. If the key is
                    // absent it comes back null, and the registry update is skipped.
                    using (RegistryKey uninstallKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true))
                    {
                        if (uninstallKey != null)
                        {
                            int previousCookiesCleared;
                            // A missing p_atcd value becomes a null string, which fails to parse
                            // and counts as 0. Example: 200 stored plus 85 cleared writes 285 as a
                            // DWORD.
                            int.TryParse(Convert.ToString(uninstallKey.GetValue("p_atcd")), out previousCookiesCleared);
                            uninstallKey.SetValue("p_atcd", totalCookiesCleared + previousCookiesCleared);
                            uninstallKey.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ClearCookiesCH");
            }
        }
        #endregion

        #region clear cookies Firefox
        /// <summary>
        /// Follows the same flow as ClearCookiesCH, but with Firefox's cookie count, schedule
        /// option, process name firefox.exe and clear method. It adds to the same shared totals,
        /// config key and registry value.
        /// </summary>
        private void ClearCookiesFF(object sender, System.EventArgs e)
        {
            //Verify Process for Firefox to work
            HashSet<string> allFilesPath = ProcessFileNameFinderClass.GetAllRunningProcessFileNames();
            bfp = new BrowserFingerprinting();
            int totalCookiesCleared = 0;
            int newCookieCount = 0;
            FirefoxCookieCount = midalinHelper.GetMozillaFirefoxCookieCount();
            gaHelper.EventActionCallout(Constants.GAConfig.Screenview.MyTracks, Constants.GAConfig.EventCategory.MyTracks, Constants.GAConfig.EventAction.MyTracks_ClearData, Constants.GAConfig.EventLabel.Timer, Convert.ToString(FirefoxCookieCount), GetGACDParameters(Constants.BrowsersStatic.Firefox.ToLower(), ""));
            List<BrowserAttribute> Attributes = new List<BrowserAttribute>();
            Attributes.Add(BrowserAttribute.Cookies);
            Attributes.Add(BrowserAttribute.SavedFormInformation);
            Attributes.Add(BrowserAttribute.SavedPasswords);
            Attributes.Add(BrowserAttribute.CachedImages);
            Attributes.Add(BrowserAttribute.DownloadHistory);
            Attributes.Add(BrowserAttribute.BrowserHistorys);
            Attributes.Add(BrowserAttribute.SearchHistory);
            Attributes.Add(BrowserAttribute.SaveCachedFiles);

            try
            {
                // Same rule as Chrome: Never means no clearing and no totals written.
                if(FFSchedulerOption != SchedulerOptions.Never)
                {
                    if (allFilesPath.Contains("firefox.exe"))
                        MIDALINNotifyMe(Convert.ToString(languageDictionary["TrackOFFCannotClearCookiesWhileFirefox"]), Constants.ApplicationConst.BrowserAlreadyOpen, BalloonIcon.Info);
                    else
                    {
                        bfp.ClearFirefoxHistoryAndStoredData(Attributes);
                        newCookieCount = midalinHelper.GetMozillaFirefoxCookieCount();
                        // Same floor at zero as for Chrome. For example, 50 before and 20 after
                        // adds 30.
                        totalCookiesCleared += (FirefoxCookieCount - newCookieCount) < 0 ? 0 : (FirefoxCookieCount - newCookieCount);
                        FirefoxCookieCount = newCookieCount;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ClearCookiesFF => ScheduleClearCookiesFF");
            }

            try
            {
                configKeyHelper = new ConfigKeyHelper();
                int totalCookiesRemoved = 0;
                string totalCookies = configKeyHelper.GetAppValue(Constants.ConfigKey.TotalCookiesCleared);
                int.TryParse(totalCookies, out totalCookiesRemoved);
                if (totalCookiesCleared > 0)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TotalCookiesCleared, Convert.ToString(totalCookiesRemoved + totalCookiesCleared));
                    TotalCookieCleared = totalCookiesRemoved + totalCookiesCleared;
                    CookieClearedByWeek += totalCookiesCleared;
                    CookieClearedToday += totalCookiesCleared;
                    RecordCookiesLastCleared();

                    using (RegistryKey uninstallKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true))
                    {
                        if (uninstallKey != null)
                        {
                            int previousCookiesCleared;
                            int.TryParse(Convert.ToString(uninstallKey.GetValue("p_atcd")), out previousCookiesCleared);
                            uninstallKey.SetValue("p_atcd", totalCookiesCleared + previousCookiesCleared);
                            uninstallKey.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ClearCookiesFF");
            }
        }
        #endregion

        #region clear cookies Opera
        /// <summary>
        /// Follows the same flow as ClearCookiesCH for Opera, using opera.exe, OperaSchedulerOption
        /// and the Opera clear method. It updates the same shared totals.
        /// </summary>
        private void ClearCookiesOpera(object sender, System.EventArgs e)
        {
            //Verify Process for Opera to work
            HashSet<string> allFilesPath = ProcessFileNameFinderClass.GetAllRunningProcessFileNames();
            bfp = new BrowserFingerprinting();
            int totalCookiesCleared = 0;
            int newCookieCount = 0;
            OperaCookieCount = midalinHelper.GetOperaCookieCount();
            gaHelper.EventActionCallout(Constants.GAConfig.Screenview.MyTracks, Constants.GAConfig.EventCategory.MyTracks, Constants.GAConfig.EventAction.MyTracks_ClearData, Constants.GAConfig.EventLabel.Timer, Convert.ToString(OperaCookieCount), GetGACDParameters(Constants.BrowsersStatic.Opera.ToLower(), ""));
            List<BrowserAttribute> Attributes = new List<BrowserAttribute>();
            Attributes.Add(BrowserAttribute.Cookies);
            Attributes.Add(BrowserAttribute.SavedFormInformation);
            Attributes.Add(BrowserAttribute.SavedPasswords);
            Attributes.Add(BrowserAttribute.CachedImages);
            Attributes.Add(BrowserAttribute.DownloadHistory);
            Attributes.Add(BrowserAttribute.BrowserHistorys);
            Attributes.Add(BrowserAttribute.SearchHistory);
            Attributes.Add(BrowserAttribute.SaveCachedFiles);

            try
            {
                // Same rule as Chrome: Never means no clearing and no totals written.
                if (OperaSchedulerOption != SchedulerOptions.Never)
                {
                    if (allFilesPath.Contains("opera.exe"))
                        MIDALINNotifyMe(Convert.ToString(languageDictionary["TrackOFFCannotClearCookiesWhileOpera"]), Constants.ApplicationConst.BrowserAlreadyOpen, BalloonIcon.Info);
                    else
                    {
                        bfp.ClearOperaHistoryAndStoredData(Attributes);
                        newCookieCount = midalinHelper.GetOperaCookieCount();
                        totalCookiesCleared += (OperaCookieCount - newCookieCount) < 0 ? 0 : (OperaCookieCount - newCookieCount);
                        OperaCookieCount = newCookieCount;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ClearCookiesOpera => ScheduleClearCookiesOpera");
            }

            try
            {
                configKeyHelper = new ConfigKeyHelper();
                int totalCookiesRemoved = 0;
                string totalCookies = configKeyHelper.GetAppValue(Constants.ConfigKey.TotalCookiesCleared);
                int.TryParse(totalCookies, out totalCookiesRemoved);
                if (totalCookiesCleared > 0)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TotalCookiesCleared, Convert.ToString(totalCookiesRemoved + totalCookiesCleared));
                    TotalCookieCleared = totalCookiesRemoved + totalCookiesCleared;
                    CookieClearedByWeek += totalCookiesCleared;
                    CookieClearedToday += totalCookiesCleared;
                    RecordCookiesLastCleared();

                    using (RegistryKey uninstallKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true))
                    {
                        if (uninstallKey != null)
                        {
                            int previousCookiesCleared;
                            int.TryParse(Convert.ToString(uninstallKey.GetValue("p_atcd")), out previousCookiesCleared);
                            uninstallKey.SetValue("p_atcd", totalCookiesCleared + previousCookiesCleared);
                            uninstallKey.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ClearCookiesOpera");
            }
        }
        #endregion
        #endregion



        #region Start/Stop Timer
        /// <summary>
        /// Acts only for the Basic and FreeUnlimited versions. It runs one fingerprint change at
        /// once, then hooks dTSettings_Tick and starts the timer. Other versions leave dTSettings
        /// untouched.
        /// </summary>
        public void StartTrackingTimer()
        {
            try
            {
                if (MIDALINVersion == EnumHelper.MIDALINVersion.Basic || MIDALINVersion == EnumHelper.MIDALINVersion.FreeUnlimited)
                {
                    StartObfuscation();
                    dTSettings.Tick += new EventHandler(dTSettings_Tick);
                    // The interval is a whole number of minutes from SetRandomTimer. With the
                    // default bounds it falls between 30 and 59 minutes.
                    dTSettings.Interval = TimeSpan.FromMinutes(SetRandomTimer());
                    dTSettings.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => StartTrackingTimer");
            }
        }

        private void dTSettings_Tick(object sender, EventArgs e)
        {
            try
            {
                if (MIDALINVersion == EnumHelper.MIDALINVersion.FreeUnlimited || MIDALINVersion == EnumHelper.MIDALINVersion.Basic)
                    dTSettings.Interval = TimeSpan.FromMinutes(SetRandomTimer());//starting again the timer
                else if (dTSettings.IsEnabled)
                {
                    dTSettings.Stop();
                    return;
                }
                StartObfuscation();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => dTSettings_Tick");
            }
        }

        /// <summary>
        /// Calls CheckMIDALINFilter on the shared bfp instance, but only while tracking detection
        /// is enabled. Errors are logged and the timer keeps running.
        /// </summary>
        private void dtNFCheckTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (_isTrackingDetectionEnabled)
                    bfp.CheckMIDALINFilter();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => dtNFCheckTimer_Tick");
            }
        }

        /// <summary>
        /// Reads two config keys into the dictionary through the ref call. Only
        /// LastShownTrackingActivityID is used here. A stored ID that is not a number makes
        /// Convert.ToInt32 throw, so that tick only logs.
        /// </summary>
        private void dTTrackingAttempt_Tick(object sender, EventArgs e)
        {
            try
            {
                Dictionary<string, string> appConfigItems = new Dictionary<string, string>()
                    {

                        { Constants.ConfigKey.LastShownTrackingActivityID, "" },
                        { Constants.ConfigKey.TrackingAttemptInterval, "" },
                    };

                configKeyHelper.GetAppConfigItemValues(ref appConfigItems);

                // The stored ID is passed as the argument. A notification is shown only when the
                // returned count is positive.
                int trackingActivityCount = midalinEntriesHelper.GetLatestTrackingActivityCount(Convert.ToInt32(appConfigItems[Constants.ConfigKey.LastShownTrackingActivityID]));

                if (trackingActivityCount > 0)
                {
                    ShowCustomTrackingAttemptNotification(trackingActivityCount);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => dTTrackingAttempt_Tick");
            }
        }
        #endregion



        #region Other Methods

        /// <summary>
        /// Records now as the time cookies were last cleared, in the config and on the dashboard.
        /// The scheduled clears and the clear-now popup call it.
        /// </summary>
        internal void RecordCookiesLastCleared()
        {
            // The timestamp string is formatted with the current UI culture, so its layout can
            // differ between machines. The same string goes to config, to the CookiesLastCleared
            // property and to the status text helper. The method uses the configKeyHelper field,
            // so that field must already be set; the clear handlers set it just before calling
            // here.
            string lastCleared = DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentUICulture);
            configKeyHelper.Update(Constants.ConfigKey.CookiesLastCleared, lastCleared);
            CookiesLastCleared = lastCleared;
            CookiesLastClearedStatus = midalinHelper.GetCookieLastCleared(lastCleared);
        }

        /// <summary>
        /// Reads the TimerStart and TimerEnd config values as minutes. If either converts to 0,
        /// both fall back to 30 and 60, giving 30 to 59 because the upper bound is exclusive. A
        /// non-numeric value throws in Convert.ToInt32, which is logged, and the method then
        /// returns 0.
        /// </summary>
        public int SetRandomTimer()
        {
            int randomMinutes = 0;
            try
            {
                int min = Convert.ToInt32(configKeyHelper.GetAppValue("TimerStart"));
                int max = Convert.ToInt32(configKeyHelper.GetAppValue("TimerEnd"));
                if (min == 0 || max == 0)
                {
                    min = 30;
                    max = 60;
                }
                // If min is greater than max, for example 60 and 30, Random.Next throws inside
                // GenerateRandomNumber, which then returns 1.
                randomMinutes = GenerateRandomNumber(min, max);

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => SetRandomTimer");
            }
            return randomMinutes;
        }

        /// <summary>
        /// For FreeLimited, it updates settings and shows a modal upgrade popup owned by the
        /// dashboard. A true dialog result runs the buy-now handler. Every other version starts two
        /// background tasks: one sends an analytics event for each browser whose fingerprint status
        /// is true, and the other performs the fingerprint change. The try block covers only
        /// starting these tasks, because their work and continuations run after the method returns.
        /// </summary>
        public void StartObfuscation()
        {
            try
            {
                if (MIDALINVersion == EnumHelper.MIDALINVersion.FreeLimited)
                {
                    UpdateSettingsForFreeLimited();
                    MIDALIN_UpgradePopup upgradePopup = new MIDALIN_UpgradePopup(this, Convert.ToString(languageDictionary["OopsYouAreAllOutOfFingerprintChanges"]), Convert.ToString(languageDictionary["ToContinueStayingProtectedFromOnlineTrackersAndKeepingYourPersonalInformationSafe"]), true, null);
                    upgradePopup.Owner = this;
                    // ShowDialog blocks until the popup closes. Closing it without a true result
                    // just ends the method.
                    bool? dialogResult = upgradePopup.ShowDialog();
                    if (dialogResult.HasValue && dialogResult.Value)
                    {
                        ButtonBuyNow_Click(null, null);
                    }
                }
                else
                {
                    // This continuation is given no scheduler, unlike the second one, so it does
                    // not post back to the UI thread. It only sends analytics events, one for each
                    // true flag among IE, Edge, Chrome, Firefox and Opera.
                    Task.Factory.StartNew(() => midalinHelper.GetFingerprintStatusforBrowsers()
  ).ContinueWith(prev =>
  {
      if (prev.Result.IE)
          gaHelper.EventActionCallout(Constants.GAConfig.Screenview.Browsers, Constants.GAConfig.EventCategory.Browsers, Constants.GAConfig.EventAction.Browsers_Enable, Constants.GAConfig.EventLabel.Timer, string.Empty, GetGACDParameters(Constants.BrowsersStatic.IE, ""));
      if (prev.Result.Edge)
          gaHelper.EventActionCallout(Constants.GAConfig.Screenview.Browsers, Constants.GAConfig.EventCategory.Browsers, Constants.GAConfig.EventAction.Browsers_Enable, Constants.GAConfig.EventLabel.Timer, string.Empty, GetGACDParameters(Constants.BrowsersStatic.Edge, ""));
      if (prev.Result.Chrome)
          gaHelper.EventActionCallout(Constants.GAConfig.Screenview.Browsers, Constants.GAConfig.EventCategory.Browsers, Constants.GAConfig.EventAction.Browsers_Enable, Constants.GAConfig.EventLabel.Timer, string.Empty, GetGACDParameters(Constants.BrowsersStatic.Chrome, ""));
      if (prev.Result.Firefox)
          gaHelper.EventActionCallout(Constants.GAConfig.Screenview.Browsers, Constants.GAConfig.EventCategory.Browsers, Constants.GAConfig.EventAction.Browsers_Enable, Constants.GAConfig.EventLabel.Timer, string.Empty, GetGACDParameters(Constants.BrowsersStatic.Firefox, ""));
      if (prev.Result.Opera)
          gaHelper.EventActionCallout(Constants.GAConfig.Screenview.Browsers, Constants.GAConfig.EventCategory.Browsers, Constants.GAConfig.EventAction.Browsers_Enable, Constants.GAConfig.EventLabel.Timer, string.Empty, GetGACDParameters(Constants.BrowsersStatic.Opera, ""));
  });

                    Task.Factory.StartNew(() => midalinHelper.ObfuscationForRequestedBrowser()
  ).ContinueWith(prev =>
  {
      string fingerprintNotify = string.Empty;
      ConfigKeyHelper keyHelper = new ConfigKeyHelper();
      fingerprintNotify = keyHelper.GetAppValue(Constants.ConfigKey.IsFingerprintNotify);
      // The config value is lowercased, so "True" or "TRUE" also enables the notification. A null
      // or empty value becomes empty and disables it.
      fingerprintNotify = string.IsNullOrEmpty(fingerprintNotify) ? string.Empty : fingerprintNotify.ToLower();
      GetFingerprintChanges();
      bool isAnyProtected = ObfuscationCard.Any(card => card.IsProtected);
      if (fingerprintNotify == "true" & isAnyProtected)
      {
          if (prev.Result)
              MIDALINNotifyMe(Convert.ToString(languageDictionary["FingerprintChanged"]), Constants.ApplicationConst.FingerprintChanged, BalloonIcon.Info);
      }
  }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => StartObfuscation");
            }
        }

        /// <summary>
        /// Creates a new clock-seeded Random on each call and returns a value from Min up to but
        /// not including Max. Example: (30, 60) gives 30 to 59, and (5, 5) gives 5. When Min is
        /// greater than Max, Next throws, and the exception is logged with 1 returned.
        /// </summary>
        public int GenerateRandomNumber(int Min, int Max)
        {
            int randomvalue = 1;
            try
            {
                System.Random rndval = new System.Random();
                randomvalue = rndval.Next(Min, Max);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => GenerateRandomNumber");
            }
            return randomvalue;
        }

        /// <summary>
        /// Replaces the shared bfp instance, then runs DTSettingsNFWriteNotify every minute.
        /// </summary>
        public void StartNetFilterTimer()
        {
            try
            {
                bfp = new BrowserFingerprinting();
                dTSettingsNF.Tick += new EventHandler(DTSettingsNFWriteNotify);
                // One minute per tick is what makes the 1440-tick threshold below equal to about
                // one day of uptime.
                dTSettingsNF.Interval = new TimeSpan(0, 1, 00);//one minut
                dTSettingsNF.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => StartNetFilterTimer");
            }
        }
        /// <summary>
        /// Does nothing while IsApplicationLaunch is true. Otherwise it counts ticks and rechecks
        /// the license once the counter reaches 1440, then loads dashboard details off the UI
        /// thread.
        /// </summary>
        private void DTSettingsNFWriteNotify(object sender, EventArgs e)
        {
            try
            {
                if (!IsApplicationLaunch)
                {
                    // Basic never rechecks, so its counter only grows. For other versions, at 1440
                    // the license version is fetched again from the stored activation key and the
                    // counter is reset. The increment below then makes it 1.
                    if (MIDALINVersion != EnumHelper.MIDALINVersion.Basic && dTSettingsNFTick >= 1440)
                    {
                        MIDALINVersion = midalinHelper.GetLicenseVersion(configKeyHelper.GetAppValue(Constants.ConfigKey.ActivationKey), true, this);
                        dTSettingsNFTick = 0;
                    }
                    dTSettingsNFTick++;

                    // GetDashboardDetails runs on the thread pool. UpdateAndResetTrackingCount
                    // then runs on the UI thread once it finishes, whether it succeeded or
                    // faulted, because ContinueWith is given no continuation condition.
                    Task.Factory.StartNew(() => GetDashboardDetails()
  ).ContinueWith(prev =>
  {
      UpdateAndResetTrackingCount();
  }, TaskScheduler.FromCurrentSynchronizationContext());

                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => DTSettingsNFWriteNotify");
            }
        }
        #endregion

        #region Hyper Links

        /// <summary>
        /// Opens the fixed "why browser extension" address through the helper. Any error is logged,
        /// and the click is otherwise ignored.
        /// </summary>
        private void lnkWhyBrowserExtension_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                midalinHelper.LaunchBrowserForSearch(Constants.ApplicationConst.MIDALINWhyBrowserExtension);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => lnkWhyBrowserExtension_Click");
            }

        }

        /// <summary>
        /// Opens the fixed "what is my digital fingerprint" address in the same way, with errors
        /// only logged.
        /// </summary>
        private void lnkWhatIsMyDigitalFP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                midalinHelper.LaunchBrowserForSearch(Constants.ApplicationConst.MIDALINWhatIsMyDigitalFingerprint);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => lnkWhatIsMyDigitalFP_Click");
            }

        }

        #endregion


    }
}
