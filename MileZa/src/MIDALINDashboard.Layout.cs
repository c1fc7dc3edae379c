/*
 * Holds the dashboard window's licence, settings and report logic, plus the code that builds its
 * whole layout. InitializeComponent creates every control in code, attaches the click and
 * selection handlers, and binds controls through property-name paths that resolve against the
 * DataContext at run time. The handlers read and write state through configKeyHelper and registry
 * keys. Several of them hand their work to thread-pool tasks that nothing awaits, so their
 * try/catch blocks cover only the start of that work. IsApplicationLaunch is shared by the
 * language and report combo handlers, so they skip selections made during start-up.
 */
using MileZa.CustomControl;
using MileZa.ModelHelper;
using static MileZa.ModelHelper.Constants;
using static MileZa.ModelHelper.EnumHelper;
using MileZa.Models;
using Lanrarix;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace MileZa
{
    /// <summary>
    /// MIDALINDashboard.xaml 的互動邏輯
    /// </summary>
    public partial class MIDALINDashboard : Window, INotifyPropertyChanged
    {
        private static int dTSettingsNFTick = 0;

        #region Methods

        //Activation Start
        public void CheckCalloutSuccess(MIDALINVersion LicenseVersion)
        {
            // The outer catch covers only the config reads and the task start. Anything thrown
            // inside the background task is not logged here.
            try
            {
                bool IsFreeCalloutSuccess = false;
                string appVersionKey = string.Empty;

                // Only these two editions set appVersionKey and read a stored flag. For any other
                // edition IsFreeCalloutSuccess stays false, so the callout runs on every call and
                // nothing is stored.
                switch (LicenseVersion)
                {
                    case MIDALINVersion.FreeUnlimited:
                        {
                            appVersionKey = ConfigKey.FreeCalloutSuccess;
                            // Convert.ToBoolean treats a null string as false. Text other than
                            // "true" or "false" (any case) throws, which skips the callout and
                            // only logs.
                            IsFreeCalloutSuccess = Convert.ToBoolean(configKeyHelper.GetAppValue(ConfigKey.FreeCalloutSuccess));
                            break;
                        }
                    case MIDALINVersion.Basic:
                        {
                            appVersionKey = ConfigKey.BasicCalloutSuccess;
                            IsFreeCalloutSuccess = Convert.ToBoolean(configKeyHelper.GetAppValue(ConfigKey.BasicCalloutSuccess));
                            break;
                        }
                }
                if (!IsFreeCalloutSuccess)
                {
                    // The lambda captures IsFreeCalloutSuccess and overwrites it, but the method
                    // has already returned by then. The stored config flag is the only lasting
                    // result.
                    Task.Factory.StartNew(() =>
                    {
                        // The current-user key is created when it is missing. A freshly created
                        // key has no GUID value, so that run makes no callout and stores no flag.
                        RegistryKey UnInstallKey = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallMIDALINTimeVersionPath);
                        if (UnInstallKey == null)
                            UnInstallKey = Registry.CurrentUser.CreateSubKey(RegistryPath.UninstallMIDALINTimeVersionPath);
                        if (UnInstallKey != null && UnInstallKey.GetValue("GUID") != null)
                        {
                            // Storing "true" makes later calls for the same edition skip the
                            // callout entirely. Storing "false" lets the next call try again.
                            IsFreeCalloutSuccess = midalinHelper.UserCalloutForTheLicense(Convert.ToString(UnInstallKey.GetValue("GUID")), Convert.ToString(LicenseVersion));
                            // Only FreeUnlimited and Basic have a flag to store.
                            if (appVersionKey != string.Empty) configKeyHelper.Update(appVersionKey, IsFreeCalloutSuccess ? "true" : "false");
                        }
                    }
                    );
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => CheckCalloutSuccess");
            }
        }
        //Activation End

        public Dictionary<string, string> GetGACDParameters(string browserName = "", string latestVersion="")
        {
            // The keys cd3 through cd20 are added only once each, so Add cannot hit a duplicate.
            // If a property getter throws, the partly filled dictionary is still returned after
            // logging.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            try
            {
                // Text values are left out when null, empty or whitespace. Booleans and the
                // scheduler options are always present.
                if(!string.IsNullOrWhiteSpace(PrivacyScoreValue)) parameters.Add("cd3", PrivacyScoreValue);
                if(!string.IsNullOrWhiteSpace(TrackingAttemptsBlockedToday)) parameters.Add("cd4", TrackingAttemptsBlockedToday);
                if(!string.IsNullOrWhiteSpace(TotalTrackingAttempt)) parameters.Add("cd5", TotalTrackingAttempt);
                if(!string.IsNullOrWhiteSpace(TotalCookies)) parameters.Add("cd6", TotalCookies);
                if(TotalCookieCleared.HasValue) parameters.Add("cd7", Convert.ToString(TotalCookieCleared.Value));
                // Booleans are written as "True"/"False", and scheduler options as their enum
                // integer values. For example, IsBrowserEnabled true with no browserName gives cd8
                // = "True" and no cd18 key.
                parameters.Add("cd8", IsBrowserEnabled ? "True" : "False");
                if(!string.IsNullOrWhiteSpace(UnProtectedBrowserList)) parameters.Add("cd9", UnProtectedBrowserList);
                if(!string.IsNullOrWhiteSpace(CookiesLastCleared)) parameters.Add("cd10", CookiesLastCleared);
                parameters.Add("cd11", IsTrackingDetectionEnabled ? "True" : "False");
                parameters.Add("cd12",Convert.ToString( (int)IESchedulerOption));
                parameters.Add("cd13",Convert.ToString( (int)EdgeSchedulerOption));
                parameters.Add("cd14",Convert.ToString( (int)CHSchedulerOption));
                parameters.Add("cd15",Convert.ToString((int) FFSchedulerOption));
                parameters.Add("cd16",Convert.ToString((int)OperaSchedulerOption));
                parameters.Add("cd17", Convert.ToString(CookieWhiteListCount));
                if(!string.IsNullOrWhiteSpace(browserName)) parameters.Add("cd18", browserName);
                if(!string.IsNullOrWhiteSpace(latestVersion)) parameters.Add("cd20", latestVersion);

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => GetGACDParameters");
            }
            return parameters;
        }
        #region ClearCookies

        /// <summary>
        /// Writes one flag under the current-user key: 0 when all five browser schedules are Never,
        /// otherwise 1. For example, one browser on any other option with the rest Never gives 1.
        /// </summary>
        private void UpdateAntitrackCookieClear()
        {
            try
            {
                bool allNever = chSchedulerOption == SchedulerOptions.Never
                       && ffSchedulerOption == SchedulerOptions.Never
                       && edgeSchedulerOption == SchedulerOptions.Never
                       && ieSchedulerOption == SchedulerOptions.Never
                       && operaSchedulerOption == SchedulerOptions.Never;
                // The key is opened writable but never created. When it is missing, nothing is
                // written and no error is logged.
                RegistryKey uninstallMIDALINTimeVersionKey = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallMIDALINTimeVersionPath, true);

                if (uninstallMIDALINTimeVersionKey != null)
                {
                    uninstallMIDALINTimeVersionKey.SetValue("p_atacc", allNever ? 0 : 1);
                    uninstallMIDALINTimeVersionKey.Close();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => UpdateAntitrackCookieClear");
            }
        }
        #endregion

        #region Privacy Score

        /// <summary>
        /// for each individual features popup
        /// </summary>
        private void InitializePrivacySettingPopupDetails()
        {
            try
            {
                // Every key is seeded so GetAppConfigItemValues can fill it by ref. The indexers
                // below rely on each key being present.
                Dictionary<string, string> dict = new Dictionary<string, string>(); dict.Add(ConfigKey.GlobalFGChangesNetFilter, ""); dict.Add(ConfigKey.MinimizedAtStart, ""); dict.Add(ConfigKey.IsFingerprintNotify, ""); dict.Add(ConfigKey.IsTrackingNotify, ""); dict.Add(ConfigKey.StartMIDALINAtBoot, "");
                configKeyHelper.GetAppConfigItemValues(ref dict);
                // This comparison maps null or any text other than "true" to false. The
                // Convert.ToBoolean reads after it throw on an empty or unknown value.
                _isTrackingDetectionEnabled = dict[ConfigKey.GlobalFGChangesNetFilter]?.ToLower() == "true";
                // The fields are assigned in order, so a value that fails to convert stops the
                // method there. That field and the ones after it keep their previous values.
                _isMinimizedAtStart = Convert.ToBoolean(dict[ConfigKey.MinimizedAtStart]);
                _isFingerprintNotify = Convert.ToBoolean(dict[ConfigKey.IsFingerprintNotify]);
                _isTrackingNotify = Convert.ToBoolean(dict[ConfigKey.IsTrackingNotify]);
                _isStartAppAtSystemBoot = Convert.ToBoolean(dict[ConfigKey.StartMIDALINAtBoot]);
            }
            catch (Exception exp)
            {
                Helper.WriteLogEntries(exp, "MIDALINDashboard => InitializePrivacySettingPopupDetails");
            }
        }

        /// <summary>
        /// This method is to add registry entries to start MIDALIN AntiTrack application at system boot.
        /// </summary>
        /// <param name="enable">true:enable ,false:disable</param>
        private void ExecuteAppStartAtSystemBootSettingFunctionality(bool enable)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    // The config value is saved before the OS entry is attempted, so it reflects
                    // the request even if the registry or schtasks step fails.
                    configKeyHelper.Update(ConfigKey.StartMIDALINAtBoot, enable.ToString());
                    //for Windows XP the logic is saving application path with registry Run/calrivo
                    //for above window security check was blocking any registry entry so used a different approach using schtask with xml
                    if (machineConfig.IndexOf("Windows XP", StringComparison.InvariantCultureIgnoreCase) > -1 || machineConfig.IndexOf("Vista", StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        // The machine-wide Run key is opened writable, trying the Wow6432Node path
                        // first and then the native path.
                        RegistryKey regApp = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run", true);

                        if (regApp == null)
                        {
                            regApp = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                        }

                        // Enabling stores the quoted path of a shortcut in the process working
                        // directory, not necessarily the executable's folder. Disabling overwrites
                        // the value with a single space instead of deleting it.
                        Dictionary<string, string> dict = new Dictionary<string, string> {
                        { "CalriVo",enable? "\"" + Directory.GetCurrentDirectory()+"\\CalriVoStart.lnk\"":" " }
                    };
                        midalinRegistryHelper.WriteRegistryKey(ref dict, regApp);
                    }
                    else
                    {
                        // /K keeps cmd.exe open after schtasks finishes, so the enable branch has
                        // to kill it. /C exits by itself, so the disable branch can wait for it.
                        string command = enable ? "/K schtasks /create /xml \"" + Directory.GetCurrentDirectory() + "\\CalriVoStart.xml\" /TN \\Microsoft\\Windows\\CalriVo\\CalriVoStart /f"
                                            : "/C schtasks /delete /TN \\Microsoft\\Windows\\CalriVo\\CalriVoStart /f";
                        var process = new Process();
                        //for disabling we need to wait or else it wont disable ,but for enabling we need to kill the process
                        process.StartInfo = new ProcessStartInfo() { WindowStyle = ProcessWindowStyle.Hidden, FileName = "cmd.exe", Verb = "runas", Arguments = command };
                        process.Start();
                        if (!enable)
                        {
                            process.WaitForExit();
                            process.Close();
                        }
                        else
                        {
                            Thread.Sleep(500);
                            process.Kill();
                        }
                    }
                });
            }
            catch (Exception exp)
            {
                Helper.WriteLogEntries(exp, "MIDALINDashboard => ExecuteAppStartAtSystemBootSettingFunctionality");
            }
        }

        private void UpdatePrivacyScoreAndTrackingDetectionStatus(bool value)//true:to start ,false:to stop
        {
            try
            {
                Task<bool> PrivacyTask;
                if (value)
                {
                    // ContinueWith runs whatever state the filter task ends in. The flag is
                    // written and the score recomputed even if RunMIDALINFilter throws, and
                    // prev.Result then rethrows inside the continuation.
                    PrivacyTask = Task.Factory.StartNew(bfp.RunMIDALINFilter)
                        .ContinueWith(prev => { configKeyHelper.Update("GlobalFGChangesNetFilter", "true"); PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore()); return prev.Result; }); // to update privacy score for start
                }
                else
                {
                    // Same chain for stopping. The continuation's result is never read because
                    // PrivacyTask is not awaited or returned.
                    PrivacyTask = Task.Factory.StartNew(bfp.StopMIDALINFilter).ContinueWith(prev =>
                        {
                            // The persisted detection flag follows the switch, on either path.
                            configKeyHelper.Update("GlobalFGChangesNetFilter", "false");
                            PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore()); return prev.Result;
                        });  //// to update privacy score for stopping
                }
            }
            catch (Exception exp)
            {
                Helper.WriteLogEntries(exp, "MIDALINDashboard => UpdatePrivacyScoreAndTrackingDetectionStatus");
            }
        }

        /// <summary>
        /// for checking new version
        /// </summary>
        private void ShowCheckForUpdateNotification(string title, string message, NotificationsType type)
        {
            try
            {
                // Dispatcher.Invoke is synchronous and ShowDialog is modal, so a background caller
                // is blocked until the user closes the notification.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MIDALIN_Notifications midaLin_Notifications = new MIDALIN_Notifications(this, title, message, type, IsUrlAvailable: true, onlyUrlText: "here");
                    midaLin_Notifications.Owner = this;
                    midaLin_Notifications.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ShowCheckForUpdateNotification");
            }
        }

        /// <summary>
        /// for the licence validity date shown in settings
        /// </summary>
        /// <param name="pTitle">licence title holding the number of years, e.g. "..._1yr"</param>
        private void UpdateValidTillProp(string pTitle)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(pTitle))
                {
                    // The title is split on '_' and the first part ending in "yr" (any case) is
                    // taken. For example, "x_2yr_pa" picks "2yr".
                    string[] titleParts = pTitle.Split('_');
                    if (titleParts != null && titleParts.Length != 0)
                    {
                        string yearsPart = titleParts.FirstOrDefault(part => part?.ToLower().EndsWith("yr") ?? false);
                        if (!string.IsNullOrWhiteSpace(yearsPart))
                        {
                            // Only the leading digits are kept, so "2yr" becomes "2". A part like
                            // "v2yr" yields nothing, and ValidUntil is then left as it was rather
                            // than cleared.
                            yearsPart = new string(yearsPart.TakeWhile(char.IsDigit).ToArray());
                            if (!string.IsNullOrWhiteSpace(yearsPart))
                            {
                                // The activation date must be stored in yyyyMMdd form. Any other
                                // value throws FormatException, which is logged and leaves
                                // ValidUntil unchanged.
                                DateTime activatedOn = DateTime.ParseExact(configKeyHelper.GetAppValue(ConfigKey.ActivatedLastUpdatedOn), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                                DateTime validTill = Extensions.ToLocalDateTime(activatedOn.AddYears(Convert.ToInt32(yearsPart)));
                                // "_pa" anywhere in the title adds 30 days. For "x_2yr_pa", the
                                // result is activation day plus two years plus 30 days.
                                if (pTitle?.ToLower().Contains("_pa") ?? false) validTill = validTill.AddDays(30);
                                ValidUntil = Extensions.ToMIDALINDate(validTill, (MileZa.ModelHelper.MIDALINLanguages)App.languageInteger, true);
                                if (AvLanguage == 1033)
                                {
                                    // Only for language 1033 is the days-remaining text appended.
                                    // TimeSpan.Days truncates, so 20 hours left counts as 0 days.
                                    ValidUntil = ValidUntil + " (" + midalinHelper.GetDaysRemaining((validTill - Extensions.ToLocalDateTime(DateTime.Now)).Days) + ")";
                                }
                            }
                        }
                        else
                        {
                            // Only a title with no "yr" part clears the date. A blank title leaves
                            // it untouched.
                            ValidUntil = "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => UpdateValidTillProp");
            }
        }

        //for language change
        private void ComboBoxSelectLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Starts as true so that during launch, when no popup is shown, the selection is
                // kept without a prompt.
                bool? OKSelected = true;
                if (ComboBoxSelectLanguage.SelectedItem != ComboBoxSelectLanguage.SelectionBoxItem)
                {
                    if (!IsApplicationLaunch && MileZa.ModelHelper.Constants.Dictionary.LanguageDictionary != null)
                    {
                        MIDALIN_AlertPopup confirmPopup = new MIDALIN_AlertPopup(this, Convert.ToString(MileZa.ModelHelper.Constants.Dictionary.LanguageDictionary["ChangeApplicationLanguage"]), Convert.ToString(MileZa.ModelHelper.Constants.Dictionary.LanguageDictionary["AreSureToChangeApplicationLanguage"]))
                        {
                            Owner = this
                        };
                        // ShowDialog returns null when the popup closes without a result. The
                        // check below treats that the same as cancel.
                        OKSelected = confirmPopup.ShowDialog();
                    }
                    if (OKSelected !=null && (bool)OKSelected)
                    {
                        if (!IsApplicationLaunch)
                        {
                            // The new language is saved to the registry first. A fresh instance of
                            // the same assembly is then started with the restart argument, and
                            // this window closes itself.
                            App.UpdateLanguageRegistryEntry((MileZa.ModelHelper.MIDALINLanguages)ComboBoxSelectLanguage.SelectedItem);
                            ProcessStartInfo info = new ProcessStartInfo(Application.ResourceAssembly.Location);
                            info.CreateNoWindow = true;
                            info.UseShellExecute = true;
                            info.Arguments = ApplicationConst.IsToRestart;
                            Process.Start(info);
                            CloseTrackOFF();
                        }
                    }
                    else
                    {
                        // On cancel, SelectionBoxItem is put back as the selection, so the combo
                        // box shows the language still in use.
                        ComboBoxSelectLanguage.SelectedItem = ComboBoxSelectLanguage.SelectionBoxItem;
                    }
                }
                // Every call clears the launch flag, whether or not anything changed. This is why
                // the layout attaches this handler only after the first selection is made.
                IsApplicationLaunch = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ComboBoxSelectLanguage_SelectionChanged");
            }
        }

        private void privacyActivationIndicator_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Tracking Activity
        #endregion

        #region Browser Extension

        /// <summary>
        /// for privacy score
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="isEnable"></param>
        public void UpdateBrowserEnabled(MileZa.Models.AllowedBrowsers browser, bool isEnable)
        {
            try
            {
                // Only the first card whose Type matches gets its IsProtected set. A null or empty
                // collection, or no match, leaves everything as it was.
                if (ObfuscationCard?.Any() ?? false)
                    if (ObfuscationCard.Any(a => a.Type == browser)) ObfuscationCard.FirstOrDefault(a => a.Type == browser).IsProtected = isEnable;
            }
            catch (Exception exp)
            {
                Helper.WriteLogEntries(exp, "MIDALINDashboard => UpdateBrowserEnabled");
            }
        }
        #endregion

        #region Report
        //for bandit report
        private void ComboBoxFilterType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged bubbles. Marking it handled keeps it from reaching
                // TrackOFF_TabControl_SelectionChanged, since the combo box sits inside that tab
                // control.
                e.Handled = true;
                if (ComboBoxFilterType.SelectedItem != ComboBoxFilterType.SelectionBoxItem)
                {
                    if (!IsApplicationLaunch)
                    {
                        // The selected item is a boxed filter enum, unboxed to its underlying int.
                        // The report is then reloaded with the new filter.
                        TrackingFilterTypeValue = (int)(ComboBoxFilterType.SelectedItem);
                        GetReportTrackingActivityDetails();
                    }
                }
            }
            catch (Exception exp) { Helper.WriteLogEntries(exp, "MIDALINDashboard => ComboBoxFilterType_SelectionChanged"); }
        }

        //for bandit report
        private void ComboBoxFilterTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Marked handled for the same reason as the type filter, so the tab control's
                // selection handler does not run.
                e.Handled = true;
                if (ComboBoxFilterTime.SelectedItem != ComboBoxFilterTime.SelectionBoxItem)
                {
                    if (!IsApplicationLaunch)
                    {
                        // The time filter value comes from the enum the same way, and the same
                        // report reload follows.
                        TrackingFilterTimeValue = (int)(ComboBoxFilterTime.SelectedItem);
                        GetReportTrackingActivityDetails();
                    }
                }
            }
            catch (Exception exp) { Helper.WriteLogEntries(exp, "MIDALINDashboard => ComboBoxFilterTime_SelectionChanged"); }
        }
        #endregion

        #region Settings
        private void btnSettingsActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenActivationScreen();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => btnSettingsActivate_Click");
            }
        }

        #endregion
        #endregion

        #region Events

        /// <summary>
        /// These one-line wrappers give the window's routines parameterless or task-taking shapes,
        /// so they can be passed straight to Task.Factory.StartNew or ContinueWith.
        /// </summary>
        private void RunCloseEventWait() => CloseEventWait();

        private void RunShowWindowToForegroundEventWait() => ShowWindowToForegroundEventWait();

        private void RunHideApplicationSysTray() => HideApplicationSysTray();

        private void RunOpenApplicationSysTray() => OpenApplicationSysTray();

        /// <summary>
        /// The returned version replaces MIDALINVersion, and the current version is passed in.
        /// </summary>
        private void ProcessActivationKey() => MIDALINVersion = midalinHelper.ProcessActivationKeyFromRegistry(Kc, Aa, MIDALINVersion, GetGACDParameters(), this);

        /// <summary>
        /// Takes the previous task so it can be chained with ContinueWith. For the Basic edition no
        /// activation listener is started. For any other edition the listener runs on a thread-pool
        /// task that is not awaited.
        /// </summary>
        private void StartActivationListener(Task prev)
        {
            if (MIDALINVersion != MIDALINVersion.Basic)
                Task.Factory.StartNew(() =>
                {
                    EventListenerForMIDALINActivation();
                });
        }

        private void WriteChromeExtensionJsonFile() => SetChromeExtensionJsonFile(LocalAppDataFolder.LocalAppDataMIDALINPath);

        private void WriteMozillaExtensionJsonFile() => SetMozillaExtensionJsonFile(LocalAppDataFolder.LocalAppDataMIDALINPath);

        private void WriteOperaExtensionJsonFile() => SetOperaExtensionJsonFile(LocalAppDataFolder.LocalAppDataMIDALINPath);

        private string GetApplicationCurrentVersion() => midalinHelper.GetCurrentVersion("CalriVo");

        /// <summary>
        /// Stores the version and passes it on, so later continuations in the chain still receive
        /// it. If the version task faulted, prev.Result rethrows here before anything is stored.
        /// </summary>
        private string UpdateApplicationVersion(Task<string> prev)
        {
            ApplicationVersion = prev.Result;
            return prev.Result;
        }

        /// <summary>
        /// Recomputes the score whatever the filter returned, then passes the filter's bool down
        /// the chain. A faulted filter task makes prev.Result rethrow after the score is updated.
        /// </summary>
        private bool UpdatePrivacyScoreAfterFilter(Task<bool> prev)
        {
            PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore());
            return prev.Result;
        }

        #endregion

        #region Layout

        /// <summary>
        /// These control fields are null until InitializeComponent assigns them, so code reading
        /// them must run after it. MainWindow is the window itself.
        /// </summary>
        internal MIDALINDashboard MainWindow;
        internal Grid LayoutRoot;
        internal Button btnUpgradeNow;
        internal Button SupportButtonMark;
        internal Button WindowButtonMinimize;
        internal Button ButtonClose;
        internal TabControl TrackOFF_TabControl;
        internal TabItem tabItmDashboard;
        internal CircularIndicator privacyActivationIndicator;
        internal ListBox lstTopFiveTrackingSites;
        internal Grid TrackingListPanel;
        internal ListBox lstPotentialTrackingActivityList;
        internal TabItem tabItmBrowsers;
        internal Grid BrowserPanelWidth;
        internal TabItem tabItmCookieRemoval;
        internal ContentControl ckRmIEBrowser;
        internal TextBlock TextBlockIECookieCount;
        internal Button btnClearDataIE;
        internal ContentControl ckRmChromeBrowser;
        internal TextBlock TextBlockChromeCookieCount;
        internal Button btnClearDataChrome;
        internal ContentControl ckRmOperaBrowser;
        internal TextBlock TextBlockOperaCookieCount;
        internal Button btnClearDataOpera;
        internal ContentControl ckRmEdgeBrowser;
        internal TextBlock TextBlockEdgeCookieCount;
        internal Button btnClearDataEdge;
        internal ContentControl ckRmFirefoxBrowser;
        internal TextBlock TextBlockFirefoxCookieCount;
        internal Button btnClearDataFirefox;
        internal Button btnChooseWhatToClear;
        internal Button btnAddRemoveCookieWhitelist;
        internal TextBlock TextBlockCookieRemovalClearedByWeek;
        internal TabItem tabItmReport;
        internal TabItem tabReportsTrackingFingerprint;
        internal Grid TrackingActivityPanel;
        internal Hyperlink btnClearTrackingActivity;
        internal ComboBox ComboBoxFilterType;
        internal ComboBox ComboBoxFilterTime;
        internal ListBox ListBoxTrackingActivityReport;
        internal Hyperlink btnClearFingerprintChanges;
        internal ListBox ListBoxFingerprintChangesReport;
        internal TabItem tabReportsPrivacyScore;
        internal TabItem tabItmSettings;
        internal TextBlock TextBlockSelectLanguage;
        internal ComboBox ComboBoxSelectLanguage;
        internal TextBlock TextBlockTrackingAttemptFrequency;
        internal ComboBox ComboBoxTrackingAttemptFrequency;
        internal CheckBox chkStartAppBootup;
        internal Button btnInfoStartAppBootup;
        internal CheckBox CheckBoxMinimize;
        internal Button btnInfoStart;
        internal CheckBox chkEnableTrackingDetection;
        internal Button btnInfoEnableTracking;
        internal CheckBox chkShowFingerprintNotification;
        internal Button btnInfoShowFingerprintNotification;
        internal Button btnSettingsActivate;

        /// <summary>
        /// builds the dashboard window: header buttons and the dashboard, browsers, cookie removal, report and settings tabs
        /// </summary>
        public void InitializeComponent()
        {
            MainWindow = this;
            MainWindow.MouseLeftButtonDown += Window_MouseLeftButtonDown;
            MainWindow.Closing += MainWindow_Closing;
            MainWindow.Loaded += MIDALIN_Loaded;

            LayoutRoot = new Grid();
            LayoutRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            LayoutRoot.RowDefinitions.Add(new RowDefinition());
            Content = LayoutRoot;

            //header
            btnUpgradeNow = new Button { Content = "Upgrade now" };
            btnUpgradeNow.Click += ButtonBuyNow_Click;
            SupportButtonMark = new Button { Content = "Support" };
            SupportButtonMark.Click += lnkSupport_Click;
            WindowButtonMinimize = new Button { Content = "_" };
            WindowButtonMinimize.Click += btnMinimizeApp_Click;
            ButtonClose = new Button { Content = "X" };
            ButtonClose.Click += btnCloseApp_Click;
            StackPanel headerPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Children = { btnUpgradeNow, SupportButtonMark, WindowButtonMinimize, ButtonClose }
            };
            Grid.SetRow(headerPanel, 0);
            LayoutRoot.Children.Add(headerPanel);

            TrackOFF_TabControl = new TabControl();
            TrackOFF_TabControl.SelectionChanged += TrackOFF_TabControl_SelectionChanged;
            Grid.SetRow(TrackOFF_TabControl, 1);
            LayoutRoot.Children.Add(TrackOFF_TabControl);

            //dashboard
            privacyActivationIndicator = new CircularIndicator();
            // the arc is drawn only with brushes and a size; the score is its end angle
            privacyActivationIndicator.Width = privacyActivationIndicator.Height = 120;
            privacyActivationIndicator.IndicatorBrush = System.Windows.Media.Brushes.SeaGreen;
            privacyActivationIndicator.BackgroundBrush = System.Windows.Media.Brushes.WhiteSmoke;
            privacyActivationIndicator.ProgressBorderBrush = System.Windows.Media.Brushes.Gainsboro;
            privacyActivationIndicator.SetBinding(CircularIndicator.ProgressValueProperty, nameof(PrivacyScoreValue));
            privacyActivationIndicator.SetBinding(CircularIndicator.ProgressStartValueProperty, nameof(PrivacyScoreStartValue));
            StackPanel dashboardStatistics = new StackPanel
            {
                Children =
                {
                    BindText(new TextBlock(), nameof(PrivacyScoreValue), "Privacy score"),
                    BindText(new TextBlock(), nameof(UnProtectedBrowserList), "Unprotected browsers"),
                    BindText(new TextBlock(), nameof(TotalTrackingAttempt), "Tracking attempts blocked"),
                    BindText(new TextBlock(), nameof(TrackingAttemptsBlockedToday), "Today"),
                    BindText(new TextBlock(), nameof(TrackingAttemptsBlockedYesterday), "Yesterday"),
                    BindText(new TextBlock(), nameof(TrackingAttemptsBlockedWeek), "This week"),
                    BindText(new TextBlock(), nameof(TrackingAttemptsBlockedMonth), "This month"),
                    BindText(new TextBlock(), nameof(TrackingAttemptsBlockedYear), "This year"),
                    BindText(new TextBlock(), nameof(TotalCookies), "Cookies"),
                    BindText(new TextBlock(), nameof(TotalCookieCleared), "Cookies cleared"),
                    BindText(new TextBlock(), nameof(CookiesLastClearedStatus), "Cookies last cleared"),
                    BindText(new TextBlock(), nameof(CookieWhiteListCount), "Whitelisted sites")
                }
            };
            Button improvePrivacyConditionButton = new Button { Content = "Improve my privacy" };
            improvePrivacyConditionButton.Click += btnImprovePrivacyCondition_Click;
            // one card per tracking row, here and in the report; its copy button runs CopySourceCommand with the row's source (OnCopyCommand)
            FrameworkElementFactory trackingCard = new FrameworkElementFactory(typeof(TrackingReportCard));
            trackingCard.SetBinding(TrackingReportCard.TrackSourceProperty, new System.Windows.Data.Binding(nameof(SDK.Model.TrackingDetails.TrackingSource)));
            trackingCard.SetBinding(TrackingReportCard.TrackScriptProperty, new System.Windows.Data.Binding(nameof(SDK.Model.TrackingDetails.TrackingChildSource)));
            trackingCard.SetBinding(TrackingReportCard.TrackingTimeProperty, new System.Windows.Data.Binding(nameof(SDK.Model.TrackingDetails.TrackingDateTimeStatus)));
            trackingCard.SetBinding(TrackingReportCard.IsBlockedProperty, new System.Windows.Data.Binding(nameof(SDK.Model.TrackingDetails.IsBlocked)));
            trackingCard.SetBinding(TrackingReportCard.ShowNewLabelProperty, new System.Windows.Data.Binding(nameof(SDK.Model.TrackingDetails.IsNew)));
            trackingCard.SetBinding(TrackingReportCard.CopyCommandProperty, new System.Windows.Data.Binding(nameof(CopySourceCommand)) { Source = this });
            DataTemplate trackingCardTemplate = new DataTemplate { VisualTree = trackingCard };
            // both lists are filled item by item (FillTopFiveTrackingSitesDetails, ReadTrackingEntries), so they take templates, not ItemsSource
            lstTopFiveTrackingSites = new ListBox { ItemTemplate = TextTemplate(nameof(TopTrackingWebsites.SiteName), nameof(TopTrackingWebsites.TrackingCount)) };
            lstPotentialTrackingActivityList = new ListBox { ItemTemplate = trackingCardTemplate, MaxHeight = 150 };
            lstPotentialTrackingActivityList.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(lstPotentialTrackingActivityList_ScrollChanged));
            Button viewAllTrackingActivityButton = new Button { Content = "View all tracking activity" };
            viewAllTrackingActivityButton.Click += lnkViewAllTrackingActivity_Click;
            TrackingListPanel = new Grid
            {
                Children = { new StackPanel { Children = { lstPotentialTrackingActivityList, viewAllTrackingActivityButton } } }
            };
            tabItmDashboard = new TabItem
            {
                Header = "Dashboard",
                Content = new StackPanel { Children = { privacyActivationIndicator, dashboardStatistics, improvePrivacyConditionButton, lstTopFiveTrackingSites, TrackingListPanel } }
            };
            TrackOFF_TabControl.Items.Add(tabItmDashboard);

            //browsers
            BrowserPanelWidth = new Grid();
            // one card per browser; its switch runs ToggleObfuscationCommand with the card's model (OnToggleObfuscationCommand -> tglBrowsersObfuscation_Click)
            FrameworkElementFactory browserCard = new FrameworkElementFactory(typeof(CustomControl.ObfuscationCard));
            browserCard.SetBinding(CustomControl.ObfuscationCard.BrowserIconProperty, new System.Windows.Data.Binding(nameof(ObfuscationCardModel.Icon)));
            browserCard.SetBinding(CustomControl.ObfuscationCard.BrowserNameProperty, new System.Windows.Data.Binding(nameof(ObfuscationCardModel.Name)));
            browserCard.SetBinding(CustomControl.ObfuscationCard.BrowserInstalledProperty, new System.Windows.Data.Binding(nameof(ObfuscationCardModel.Installed)));
            browserCard.SetBinding(CustomControl.ObfuscationCard.BrowserVersionProperty, new System.Windows.Data.Binding(nameof(ObfuscationCardModel.Version)));
            browserCard.SetBinding(CustomControl.ObfuscationCard.IsProtectedProperty, new System.Windows.Data.Binding(nameof(ObfuscationCardModel.IsProtected)));
            browserCard.SetBinding(CustomControl.ObfuscationCard.ToggleObfuscationParameterProperty, new System.Windows.Data.Binding());
            browserCard.SetBinding(CustomControl.ObfuscationCard.ToggleObfuscationCommandProperty, new System.Windows.Data.Binding(nameof(ToggleObfuscationCommand)) { Source = this });
            ItemsControl browserCards = new ItemsControl
            {
                ItemTemplate = new DataTemplate { VisualTree = browserCard },
                ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)))
            };
            browserCards.SetBinding(ItemsControl.ItemsSourceProperty, nameof(ObfuscationCard));
            BrowserPanelWidth.Children.Add(browserCards);
            Hyperlink whyBrowserExtensionLink = new Hyperlink(new Run("Why a browser extension?"));
            whyBrowserExtensionLink.Click += lnkWhyBrowserExtension_Click;
            TextBlock whyBrowserExtensionText = new TextBlock();
            whyBrowserExtensionText.Inlines.Add(whyBrowserExtensionLink);
            Hyperlink whatIsMyDigitalFPLink = new Hyperlink(new Run("What is my digital fingerprint?"));
            whatIsMyDigitalFPLink.Click += lnkWhatIsMyDigitalFP_Click;
            TextBlock whatIsMyDigitalFPText = new TextBlock();
            whatIsMyDigitalFPText.Inlines.Add(whatIsMyDigitalFPLink);
            tabItmBrowsers = new TabItem
            {
                Header = "Browsers",
                Content = new StackPanel { Children = { BrowserPanelWidth, whyBrowserExtensionText, whatIsMyDigitalFPText } }
            };
            TrackOFF_TabControl.Items.Add(tabItmBrowsers);

            //cookie removal
            ckRmIEBrowser = new ContentControl { Content = SchedulerOptionChoice("InternetExplorer", nameof(IESchedulerOption)) };
            ckRmIEBrowser.SetBinding(IsEnabledProperty, nameof(IsIEBrowserSectionEnabled));
            TextBlockIECookieCount = BindText(new TextBlock(), nameof(IECookieCount), "Cookies");
            btnClearDataIE = new Button { Content = "Clear now" };
            btnClearDataIE.Click += btnClearDataIE_Click;
            ckRmChromeBrowser = new ContentControl { Content = SchedulerOptionChoice("GoogleChrome", nameof(CHSchedulerOption)) };
            ckRmChromeBrowser.SetBinding(IsEnabledProperty, nameof(IsChromeBrowserSectionEnabled));
            TextBlockChromeCookieCount = BindText(new TextBlock(), nameof(ChromeCookieCount), "Cookies");
            btnClearDataChrome = new Button { Content = "Clear now" };
            btnClearDataChrome.Click += btnClearDataChrome_Click;
            ckRmOperaBrowser = new ContentControl { Content = SchedulerOptionChoice("Opera", nameof(OperaSchedulerOption)) };
            ckRmOperaBrowser.SetBinding(IsEnabledProperty, nameof(IsOperaBrowserSectionEnabled));
            TextBlockOperaCookieCount = BindText(new TextBlock(), nameof(OperaCookieCount), "Cookies");
            btnClearDataOpera = new Button { Content = "Clear now" };
            btnClearDataOpera.Click += btnClearDataOpera_Click;
            ckRmEdgeBrowser = new ContentControl { Content = SchedulerOptionChoice("MicrosoftEdge", nameof(EdgeSchedulerOption)) };
            ckRmEdgeBrowser.SetBinding(IsEnabledProperty, nameof(IsEdgeBrowserSectionEnabled));
            TextBlockEdgeCookieCount = BindText(new TextBlock(), nameof(EdgeCookieCount), "Cookies");
            btnClearDataEdge = new Button { Content = "Clear now" };
            btnClearDataEdge.Click += btnClearDataEdge_Click;
            ckRmFirefoxBrowser = new ContentControl { Content = SchedulerOptionChoice("MozillaFirefox", nameof(FFSchedulerOption)) };
            ckRmFirefoxBrowser.SetBinding(IsEnabledProperty, nameof(IsFireFoxBrowserSectionEnabled));
            TextBlockFirefoxCookieCount = BindText(new TextBlock(), nameof(FirefoxCookieCount), "Cookies");
            btnClearDataFirefox = new Button { Content = "Clear now" };
            btnClearDataFirefox.Click += btnClearDataFirefox_Click;
            btnChooseWhatToClear = new Button { Content = "Choose what to clear" };
            btnChooseWhatToClear.Click += btnChooseWhatToClear_Click;
            btnAddRemoveCookieWhitelist = new Button { Content = "Cookie whitelist" };
            btnAddRemoveCookieWhitelist.Click += btnAddRemoveCookieWhitelist_Click;
            TextBlockCookieRemovalClearedByWeek = BindText(new TextBlock(), nameof(CookieClearedByWeek), "Cookies cleared this week");
            tabItmCookieRemoval = new TabItem
            {
                Header = "Cookie removal",
                Content = new StackPanel
                {
                    Children =
                    {
                        new StackPanel { Orientation = Orientation.Horizontal, Children = { ckRmIEBrowser, TextBlockIECookieCount, btnClearDataIE } },
                        new StackPanel { Orientation = Orientation.Horizontal, Children = { ckRmChromeBrowser, TextBlockChromeCookieCount, btnClearDataChrome } },
                        new StackPanel { Orientation = Orientation.Horizontal, Children = { ckRmOperaBrowser, TextBlockOperaCookieCount, btnClearDataOpera } },
                        new StackPanel { Orientation = Orientation.Horizontal, Children = { ckRmEdgeBrowser, TextBlockEdgeCookieCount, btnClearDataEdge } },
                        new StackPanel { Orientation = Orientation.Horizontal, Children = { ckRmFirefoxBrowser, TextBlockFirefoxCookieCount, btnClearDataFirefox } },
                        btnChooseWhatToClear,
                        btnAddRemoveCookieWhitelist,
                        TextBlockCookieRemovalClearedByWeek
                    }
                }
            };
            TrackOFF_TabControl.Items.Add(tabItmCookieRemoval);

            //report
            btnClearTrackingActivity = new Hyperlink(new Run("Clear tracking activity"));
            btnClearTrackingActivity.Click += btnClearTrackingActivity_Click;
            TextBlock clearTrackingActivityText = new TextBlock();
            clearTrackingActivityText.Inlines.Add(btnClearTrackingActivity);
            // the items are the filter enums, whose values are their indexes; the handlers read the selected item as the value
            ComboBoxFilterType = new ComboBox { ItemsSource = Enum.GetValues(typeof(TrackingFilterType)) };
            ComboBoxFilterType.SetBinding(ComboBox.SelectedIndexProperty, nameof(TrackingFilterTypeValue));
            ComboBoxFilterType.SelectionChanged += ComboBoxFilterType_SelectionChanged;
            ComboBoxFilterTime = new ComboBox { ItemsSource = Enum.GetValues(typeof(TrackingFilterTime)) };
            ComboBoxFilterTime.SetBinding(ComboBox.SelectedIndexProperty, nameof(TrackingFilterTimeValue));
            ComboBoxFilterTime.SelectionChanged += ComboBoxFilterTime_SelectionChanged;
            ListBoxTrackingActivityReport = new ListBox { ItemTemplate = trackingCardTemplate, MaxHeight = 150 };
            ListBoxTrackingActivityReport.SetBinding(ItemsControl.ItemsSourceProperty, nameof(TrackingActivityReport));
            ListBoxTrackingActivityReport.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(ListBoxTrackingActivityReport_ScrollChanged));
            TrackingActivityPanel = new Grid
            {
                Children = { new StackPanel { Children = { clearTrackingActivityText, ComboBoxFilterType, ComboBoxFilterTime, ListBoxTrackingActivityReport } } }
            };
            btnClearFingerprintChanges = new Hyperlink(new Run("Clear fingerprint changes"));
            btnClearFingerprintChanges.Click += btnClearFingerprintChanges_Click;
            TextBlock clearFingerprintChangesText = new TextBlock();
            clearFingerprintChangesText.Inlines.Add(btnClearFingerprintChanges);
            ListBoxFingerprintChangesReport = new ListBox { DisplayMemberPath = nameof(SDK.Model.ObfuscationDetails.ObfuscationStatus), MaxHeight = 150 };
            ListBoxFingerprintChangesReport.SetBinding(ItemsControl.ItemsSourceProperty, nameof(FingerprintChangesReport));
            ListBoxFingerprintChangesReport.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(ListBoxFingerprintChangesReport_ScrollChanged));
            tabReportsTrackingFingerprint = new TabItem
            {
                Header = "Tracking and fingerprint",
                Content = new StackPanel { Children = { TrackingActivityPanel, clearFingerprintChangesText, ListBoxFingerprintChangesReport } }
            };
            // one card for each part of the score; a click runs PrivacyScoreCardClickCommand with the card's type (OnPrivacyScoreCardClickCommand)
            tabReportsPrivacyScore = new TabItem
            {
                Header = "Privacy score",
                Content = new StackPanel
                {
                    Children =
                    {
                        PrivacyScoreCard("Browsers", "Unprotected browsers", nameof(UnProtectedBrowserList)),
                        PrivacyScoreCard("CookieRemoval", "Cookie removal", nameof(CookieSchedulerStatus)),
                        PrivacyScoreCard("CookieWhitelist", "Whitelisted sites", nameof(CookieWhiteListCount)),
                        PrivacyScoreCard("TrackingDetection", "Tracking detection", nameof(IsTrackingDetectionEnabled))
                    }
                }
            };
            TabControl reportTabControl = new TabControl();
            reportTabControl.Items.Add(tabReportsTrackingFingerprint);
            reportTabControl.Items.Add(tabReportsPrivacyScore);
            tabItmReport = new TabItem { Header = "Report", Content = reportTabControl };
            TrackOFF_TabControl.Items.Add(tabItmReport);

            //settings
            TextBlockSelectLanguage = new TextBlock { Text = "Language" };
            // the shown language is selected before the handler is attached: the handler would otherwise take it for a change and
            // clear IsApplicationLaunch before MIDALIN_Loaded; Options is set once, before InitializeComponent
            ComboBoxSelectLanguage = new ComboBox { ItemsSource = Enum.GetValues(typeof(MIDALINLanguages)), SelectedItem = Options };
            ComboBoxSelectLanguage.SelectionChanged += ComboBoxSelectLanguage_SelectionChanged;
            TextBlockTrackingAttemptFrequency = new TextBlock { Text = "Notify me of tracking attempts" };
            ComboBoxTrackingAttemptFrequency = new ComboBox { ItemsSource = Enum.GetValues(typeof(TrackingAttemptFrequency)) };
            ComboBoxTrackingAttemptFrequency.SetBinding(ComboBox.SelectedItemProperty, nameof(TrackingAttemptInterval));
            chkStartAppBootup = new CheckBox { Content = "Start with Windows" };
            chkStartAppBootup.SetBinding(CheckBox.IsCheckedProperty, nameof(IsStartAppAtSystemBoot));
            btnInfoStartAppBootup = new Button { Content = "?", ToolTip = "Starts the program when you sign in to Windows." };
            CheckBoxMinimize = new CheckBox { Content = "Start minimized" };
            CheckBoxMinimize.SetBinding(CheckBox.IsCheckedProperty, nameof(IsMinimizedAtStart));
            btnInfoStart = new Button { Content = "?", ToolTip = "Starts the program in the notification area." };
            chkEnableTrackingDetection = new CheckBox { Content = "Detect tracking attempts" };
            chkEnableTrackingDetection.SetBinding(CheckBox.IsCheckedProperty, nameof(IsTrackingDetectionEnabled));
            btnInfoEnableTracking = new Button { Content = "?", ToolTip = "Detects and blocks tracking scripts in your browsers." };
            chkShowFingerprintNotification = new CheckBox { Content = "Notify me when my fingerprint changes" };
            chkShowFingerprintNotification.SetBinding(CheckBox.IsCheckedProperty, nameof(IsFingerprintNotify));
            btnInfoShowFingerprintNotification = new Button { Content = "?", ToolTip = "Shows a notice each time your digital fingerprint is changed." };
            btnSettingsActivate = new Button { Content = "Activate" };
            btnSettingsActivate.Click += btnSettingsActivate_Click;
            Button updateMyselfButton = new Button { Content = "Check for updates" };
            updateMyselfButton.Click += btnUpdateMyself_Click;
            StackPanel licenceAndVersion = new StackPanel
            {
                Children =
                {
                    BindText(new TextBlock(), nameof(MIDALINVersion), "Edition", new Converter.EnumVersionToLocalizedString()),
                    BindText(new TextBlock(), nameof(TrialDaysLeft)),
                    BindText(new TextBlock(), nameof(ValidUntil), "Valid until"),
                    BindText(new TextBlock(), nameof(ActivationCode), "Activation code"),
                    BindText(new TextBlock(), nameof(ApplicationVersion), "Version"),
                    BindText(new TextBlock(), nameof(CurrentVersion), "Current version"),
                    BindText(new TextBlock(), nameof(LatestVersion), "Latest version"),
                    BindText(new TextBlock(), nameof(LatestVersionReleaseOn), "Released on"),
                    BindText(new TextBlock(), nameof(LastUpdatedStatus), "Last updated")
                }
            };
            tabItmSettings = new TabItem
            {
                Header = "Settings",
                Content = new StackPanel
                {
                    Children =
                    {
                        TextBlockSelectLanguage,
                        ComboBoxSelectLanguage,
                        TextBlockTrackingAttemptFrequency,
                        ComboBoxTrackingAttemptFrequency,
                        new StackPanel { Orientation = Orientation.Horizontal, Children = { chkStartAppBootup, btnInfoStartAppBootup } },
                        new StackPanel { Orientation = Orientation.Horizontal, Children = { CheckBoxMinimize, btnInfoStart } },
                        new StackPanel { Orientation = Orientation.Horizontal, Children = { chkEnableTrackingDetection, btnInfoEnableTracking } },
                        new StackPanel { Orientation = Orientation.Horizontal, Children = { chkShowFingerprintNotification, btnInfoShowFingerprintNotification } },
                        licenceAndVersion,
                        btnSettingsActivate,
                        updateMyselfButton
                    }
                }
            };
            TrackOFF_TabControl.Items.Add(tabItmSettings);
        }

        /// <summary>
        /// binds a text block to one of the window's properties, shown after its label when one is given
        /// </summary>
        private static TextBlock BindText(TextBlock textBlock, string property, string label = null, System.Windows.Data.IValueConverter converter = null)
        {
            // Without a label the bound value is shown as is. With one, label "Today" and value 5
            // show as "Today: 5". The optional converter runs before the format is applied.
            textBlock.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(property) { StringFormat = label == null ? null : label + ": {0}", Converter = converter });
            return textBlock;
        }

        /// <summary>
        /// an item template showing the given fields of the item side by side
        /// </summary>
        private static DataTemplate TextTemplate(params string[] fields)
        {
            // Each field becomes a TextBlock with an 8-unit right margin, laid out in one
            // horizontal row. Fields SiteName and TrackingCount show as the site's name followed
            // by its count.
            FrameworkElementFactory row = new FrameworkElementFactory(typeof(StackPanel));
            row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            foreach (string field in fields)
            {
                FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
                text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(field));
                text.SetValue(MarginProperty, new Thickness(0, 0, 8, 0));
                row.AppendChild(text);
            }
            return new DataTemplate { VisualTree = row };
        }

        /// <summary>
        /// a privacy score card of the given type, showing one of the window's properties as its value
        /// </summary>
        private static PrivacyScoreStatusCard PrivacyScoreCard(string cardType, string title, string valueProperty)
        {
            // Both bindings have only a path and no Source, so they resolve against the
            // DataContext the card inherits, like the other path bindings in the layout.
            PrivacyScoreStatusCard card = new PrivacyScoreStatusCard { CardType = cardType, Title = title };
            card.SetBinding(PrivacyScoreStatusCard.TitleValueProperty, valueProperty);
            card.SetBinding(PrivacyScoreStatusCard.ClickCommandProperty, nameof(PrivacyScoreCardClickCommand));
            return card;
        }

        /// <summary>
        /// a browser's name from the language dictionary and its cookie clearing interval, bound both ways to the given scheduler option property
        /// </summary>
        private static StackPanel SchedulerOptionChoice(string browserKey, string schedulerOptionProperty)
        {
            TextBlock browserName = new TextBlock { Width = 120 };
            // SetResourceReference looks up the text by resource key at run time and follows later
            // changes to that resource. The fixed width lines up the browser rows.
            browserName.SetResourceReference(TextBlock.TextProperty, browserKey);
            ComboBox schedulerOptions = new ComboBox { ItemsSource = Enum.GetValues(typeof(SchedulerOptions)) };
            // SelectedItem binds two-way by default, so picking an option writes the
            // SchedulerOptions value back to the named property.
            schedulerOptions.SetBinding(ComboBox.SelectedItemProperty, schedulerOptionProperty);
            return new StackPanel { Orientation = Orientation.Horizontal, Children = { browserName, schedulerOptions } };
        }

        #endregion
    }
}
