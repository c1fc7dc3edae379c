/*
 * Holds the dashboard window's state and the handlers its layout attaches. Each bound property
 * stores its value and raises PropertyChanged under its own name. A few setters also save the
 * value through configKeyHelper or start further work: the tracking timer, the expired balloon and
 * the valid-until date. MIDALIN_Loaded does the launch work once. A close from any source is
 * turned into CloseTrackOFF. The report lists grow six items at a time as they are scrolled. Card
 * commands reuse the tab and toggle handlers instead of duplicating them.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using Hardcodet.Wpf.TaskbarNotification;
using MileZa.CustomControl;
using MileZa.ModelHelper;
using MileZa.Models;
using MileZa.SDK.Model;
using static MileZa.ModelHelper.Constants;
#endregion

namespace MileZa
{
    /// <summary>
    /// The window's state, its bound properties and the handlers its hand-written layout attaches.
    /// </summary>
    public partial class MIDALINDashboard : Window, IComponentConnector, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Helpers the handlers below depend on. bfp gives the report lists. midalinHelper gives
        /// date statuses, the privacy score and links. midalinEntriesHelper deletes and counts
        /// stored entries. configKeyHelper saves settings. gaHelper sends screen views and events.
        /// A setter or handler that runs before these are assigned fails with a null reference, and
        /// only its catch block logs it.
        /// </summary>
        internal SDK.BrowserFingerprinting bfp;
        internal MIDALINHelper midalinHelper;
        internal MIDALINEntriesHelper midalinEntriesHelper;
        internal SDK.Helper.RegistryHelper midalinRegistryHelper;
        internal ConfigKeyHelper configKeyHelper;
        internal GoogleAnalyticsHelper gaHelper;

        /// <summary>
        /// The licence kit's key check, the online activation and the updater, made in the constructor.
        /// </summary>
        public Ekc.KeyCheck Kc;
        public Ekc.AutoActivation Aa;
        public Upd.UpdateCheck Uc;

        private DispatcherTimer dtClearCookieSchedulerIE, dtClearCookieSchedulerEdge, dtClearCookieSchedulerCH, dtClearCookieSchedulerOpera, dtClearCookieSchedulerFF;
        /// <summary>
        /// dTTrackingAttempt is stopped and restarted by the TrackingAttemptInterval setter. It
        /// must exist before that property is first assigned, because the setter calls Stop on it
        /// without a null check.
        /// </summary>
        private DispatcherTimer dTSettings, dTSettingsNF, dtNFCheckTimer, dTTrackingAttempt, dTExpiredBalloonPop;

        internal ResourceDictionary languageDictionary;
        private Collection<ResourceDictionary> styleResources;
        private TaskbarIcon notifyIcon;
        private Dictionary<AllowedBrowsers, string> BrowserVersion;

        /// <summary>
        /// IsApplicationLaunch lets MIDALIN_Loaded do its work only on its first run.
        /// IsToBlockApplication makes that first run do nothing beyond clearing the flag.
        /// </summary>
        private bool IsApplicationLaunch, IsToBlockApplication, HasSeenHowTo, IsOpenApplicationSysTrayEventOccurs, isTempEllaLioPathGet;
        /// <summary>
        /// trialExpiredInitiated is only ever set to true here, so the MIDALINVersion setter starts
        /// the expired balloon at most once per run.
        /// </summary>
        private bool IsFreemiumAvailable, IsLicInitSuccess, IsOpenKeySrvSuccess, IsRegistryKeyExists, IsUptoDate, trialExpiredInitiated;

        /// <summary>
        /// Set once the exit path has begun, so the window's own closing lets it through.
        /// </summary>
        private bool isClosingApplication;

        /// <summary>
        /// LastShownTrackingActivityID is the ID up to which tracking attempts have been announced.
        /// ShowCustomTrackingAttemptNotification advances it and saves it under
        /// ConfigKey.LastShownTrackingActivityID after each balloon.
        /// </summary>
        private DateTime AppInstalledOn;
        private int LastShownTrackingActivityID;
        /// <summary>
        /// The names MSIInfoCheck and UpdateResultProc write the settings' version lines under.
        /// </summary>
        private string lastUpdated { get { return LastUpdatedStatus; } set { LastUpdatedStatus = value; } }
        private string thisVersion { get { return CurrentVersion; } set { CurrentVersion = value; } }
        private string nextVersion { get { return LatestVersion; } set { LatestVersion = value; } }

        /// <summary>
        /// The operating system's name, such as "Microsoft Windows 10 Pro"; empty until read.
        /// </summary>
        private string machineConfig = string.Empty;
        /// <summary>
        /// This is the screen that events such as minimize and activation are reported under. The
        /// tab handler and MIDALIN_Loaded set it, and it stays empty until one of them runs.
        /// </summary>
        private string CurrentScreenName = string.Empty;

        private ObservableCollection<ObfuscationDetails> _fingerprintChangesReport;
        private SchedulerStatus cookieSchedulerStatus;
        private bool enableFingerprintObfuscation, notifySoftwareUpdates;
        /// <summary>
        /// Each browser's clearing interval. UpdateBrowserCookieSchedulerOption saves a value as
        /// its integer.
        /// </summary>
        private SchedulerOptions ieSchedulerOption, edgeSchedulerOption, chSchedulerOption, operaSchedulerOption, ffSchedulerOption;
        /// <summary>
        /// These are backing fields of the bound properties below. Assigning a field directly skips
        /// PropertyChanged, and for some properties it also skips the save or timer work, so the
        /// view keeps the old value.
        /// </summary>
        private bool _isTrackingDetectionEnabled, _isMinimizedAtStart, _isStartAppAtSystemBoot, _isFingerprintNotify, _isTrackingNotify;
        private string _actvationCode, _lastUpdated, lastUpdatedStatus, _currentVersion, _latestVersion, _latestVersionReleaseOn, _validUntil, trialDaysLeft;

        private bool _isBrowserEnabled, _isUnProtectedBrowserAvailable, showFingerprintChangedEmptyPanel;
        private ObservableCollection<ObfuscationCardModel> _obfuscationCard;
        private MIDALINLanguages _options;
        private int _trackingFilterTypeValue, _trackingFilterTimeValue;

        private string _applicationVersion, _cookiesLastCleared, _cookiesLastClearedStatus, _privacyScoreValue, _privacyScoreStartValue, _productTitle;
        private string _totalCookies, _totalTrackingAttempt, _unProtectedBrowserList;
        private string _trackingAttemptsBlockedToday, _trackingAttemptsBlockedYesterday, _trackingAttemptsBlockedWeek, _trackingAttemptsBlockedMonth, _trackingAttemptsBlockedYear;
        private int _chromeCookieCount, _firefoxCookieCount, _operaCookieCount, _ieCookieCount, _edgeCookieCount;
        private int _cookieClearedByWeek, _cookieClearedToday, _cookieWhiteListCount;
        /// <summary>
        /// The total is nullable, so it can be unset as well as zero.
        /// </summary>
        private int? _totalCookieCleared;
        private bool _isChromeBrowserSectionEnabled, _isFireFoxBrowserSectionEnabled, _isOperaBrowserSectionEnabled, _isIEBrowserSectionEnabled, _isEdgeBrowserSectionEnabled;
        private bool _isEmptyTopTrackingPanel, _isEmptyTrackingPanelDashboard;
        private EnumHelper.MIDALINVersion _midalinVersion;
        private ObservableCollection<TrackingDetails> _trackingActivityReport;
        private TrackingAttemptFrequency _trackingAttemptInterval;

        /// <summary>
        /// Each browser's protection setting, and the name its toggle had in the browsers tab.
        /// </summary>
        private static readonly Dictionary<AllowedBrowsers, string> BrowserProtectionKeys = new Dictionary<AllowedBrowsers, string>
        {
            { AllowedBrowsers.GoogleChrome, ConfigKey.GlobalFGChangesCH },
            { AllowedBrowsers.MozillaFirefox, ConfigKey.GlobalFGChangesFF },
            { AllowedBrowsers.Opera, ConfigKey.GlobalFGChangesOPERA },
            { AllowedBrowsers.InternetExplorer, ConfigKey.GlobalFGChangesIE },
            { AllowedBrowsers.MicrosoftEdge, ConfigKey.GlobalFGChangesEDGE }
        };
        private static readonly Dictionary<AllowedBrowsers, string> BrowserToggleNames = new Dictionary<AllowedBrowsers, string>
        {
            { AllowedBrowsers.GoogleChrome, "tglBrowsersCH" },
            { AllowedBrowsers.MozillaFirefox, "tglBrowsersFF" },
            { AllowedBrowsers.Opera, "tglBrowsersOpera" },
            { AllowedBrowsers.InternetExplorer, "tglBrowsersIE" },
            { AllowedBrowsers.MicrosoftEdge, "tglBrowsersEdge" }
        };

        #endregion

        #region Property Changed

        /// <summary>
        /// Every bound setter raises this with its property name as a string literal. Renaming a
        /// property without changing its literal leaves its bindings stale.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call lets setters run before any binding has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The layout is built in code by InitializeComponent, so there is no compiled markup to connect.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target)
        {
        }

        #endregion

        #region Properties

        public string ApplicationVersion
        {
            get { return _applicationVersion; }
            set
            {
                _applicationVersion = value;
                OnPropertyChanged("ApplicationVersion");
            }
        }

        /// <summary>
        /// The window's own size and minimum size, chosen for the language.
        /// </summary>
        public double AppWindowWidth
        {
            // There is no backing field here. The getter reads the window's own Width, so a resize
            // by the user changes the value without raising AppWindowWidth.
            get { return Width; }
            set
            {
                Width = value;
                OnPropertyChanged("AppWindowWidth");
            }
        }

        public double AppWindowHeight
        {
            get { return Height; }
            set
            {
                Height = value;
                OnPropertyChanged("AppWindowHeight");
            }
        }

        public double AppMinWindowWidth
        {
            get { return MinWidth; }
            set
            {
                MinWidth = value;
                OnPropertyChanged("AppMinWindowWidth");
            }
        }

        public double AppMinWindowHeight
        {
            get { return MinHeight; }
            set
            {
                MinHeight = value;
                OnPropertyChanged("AppMinWindowHeight");
            }
        }

        /// <summary>
        /// The language's LCID, such as 1033 for English.
        /// </summary>
        public int AvLanguage
        {
            // Read-only, with no notification of its own. Assigning Options does not tell bindings
            // on AvLanguage that it changed.
            get { return (int)Options; }
        }

        public int ChromeCookieCount
        {
            get { return _chromeCookieCount; }
            set
            {
                _chromeCookieCount = value;
                OnPropertyChanged("ChromeCookieCount");
            }
        }

        public int FirefoxCookieCount
        {
            get { return _firefoxCookieCount; }
            set
            {
                _firefoxCookieCount = value;
                OnPropertyChanged("FirefoxCookieCount");
            }
        }

        public int OperaCookieCount
        {
            get { return _operaCookieCount; }
            set
            {
                _operaCookieCount = value;
                OnPropertyChanged("OperaCookieCount");
            }
        }

        public int IECookieCount
        {
            get { return _ieCookieCount; }
            set
            {
                _ieCookieCount = value;
                OnPropertyChanged("IECookieCount");
            }
        }

        public int EdgeCookieCount
        {
            get { return _edgeCookieCount; }
            set
            {
                _edgeCookieCount = value;
                OnPropertyChanged("EdgeCookieCount");
            }
        }

        public int CookieClearedByWeek
        {
            get { return _cookieClearedByWeek; }
            set
            {
                _cookieClearedByWeek = value;
                // The count is saved on every assignment, before bindings are notified.
                // configKeyHelper must therefore exist before the first assignment.
                configKeyHelper.Update(ConfigKey.CookieClearedByWeek, Convert.ToString(value));
                OnPropertyChanged("CookieClearedByWeek");
            }
        }

        public int CookieClearedToday
        {
            get { return _cookieClearedToday; }
            set
            {
                _cookieClearedToday = value;
                // The count is saved on every assignment, like CookieClearedByWeek.
                configKeyHelper.Update(ConfigKey.CookieClearedToday, Convert.ToString(value));
                OnPropertyChanged("CookieClearedToday");
            }
        }

        public string CookiesLastCleared
        {
            get { return _cookiesLastCleared; }
            set
            {
                _cookiesLastCleared = value;
                OnPropertyChanged("CookiesLastCleared");
            }
        }

        public string CookiesLastClearedStatus
        {
            get { return _cookiesLastClearedStatus; }
            set
            {
                _cookiesLastClearedStatus = value;
                OnPropertyChanged("CookiesLastClearedStatus");
            }
        }

        public int CookieWhiteListCount
        {
            get { return _cookieWhiteListCount; }
            set
            {
                _cookieWhiteListCount = value;
                OnPropertyChanged("CookieWhiteListCount");
            }
        }

        public bool IsBrowserEnabled
        {
            get { return _isBrowserEnabled; }
            set
            {
                _isBrowserEnabled = value;
                OnPropertyChanged("IsBrowserEnabled");
            }
        }

        public bool IsChromeBrowserSectionEnabled
        {
            get { return _isChromeBrowserSectionEnabled; }
            set
            {
                _isChromeBrowserSectionEnabled = value;
                OnPropertyChanged("IsChromeBrowserSectionEnabled");
            }
        }

        public bool IsFireFoxBrowserSectionEnabled
        {
            get { return _isFireFoxBrowserSectionEnabled; }
            set
            {
                _isFireFoxBrowserSectionEnabled = value;
                OnPropertyChanged("IsFireFoxBrowserSectionEnabled");
            }
        }

        public bool IsOperaBrowserSectionEnabled
        {
            get { return _isOperaBrowserSectionEnabled; }
            set
            {
                _isOperaBrowserSectionEnabled = value;
                OnPropertyChanged("IsOperaBrowserSectionEnabled");
            }
        }

        public bool IsIEBrowserSectionEnabled
        {
            get { return _isIEBrowserSectionEnabled; }
            set
            {
                _isIEBrowserSectionEnabled = value;
                OnPropertyChanged("IsIEBrowserSectionEnabled");
            }
        }

        public bool IsEdgeBrowserSectionEnabled
        {
            get { return _isEdgeBrowserSectionEnabled; }
            set
            {
                _isEdgeBrowserSectionEnabled = value;
                OnPropertyChanged("IsEdgeBrowserSectionEnabled");
            }
        }

        public bool IsEmptyTopTrackingPanel
        {
            get { return _isEmptyTopTrackingPanel; }
            set
            {
                _isEmptyTopTrackingPanel = value;
                OnPropertyChanged("IsEmptyTopTrackingPanel");
            }
        }

        public bool IsEmptyTrackingPanelDashboard
        {
            get { return _isEmptyTrackingPanelDashboard; }
            set
            {
                _isEmptyTrackingPanelDashboard = value;
                OnPropertyChanged("IsEmptyTrackingPanelDashboard");
            }
        }

        public bool IsUnProtectedBrowserAvailable
        {
            get { return _isUnProtectedBrowserAvailable; }
            set
            {
                _isUnProtectedBrowserAvailable = value;
                OnPropertyChanged("IsUnProtectedBrowserAvailable");
            }
        }

        public bool ShowFingerprintChangedEmptyPanel
        {
            get { return showFingerprintChangedEmptyPanel; }
            set
            {
                showFingerprintChangedEmptyPanel = value;
                OnPropertyChanged("ShowFingerprintChangedEmptyPanel");
            }
        }

        /// <summary>
        /// The edition this copy runs as, from the licence and trial checks. The first time it is
        /// found Unlicensed (the trial is over), the risk balloon starts.
        /// </summary>
        public EnumHelper.MIDALINVersion MIDALINVersion
        {
            get { return _midalinVersion; }
            set
            {
                _midalinVersion = value;
                OnPropertyChanged("MIDALINVersion");
                // The flag is set before StartExpiredBalloon runs. A later Unlicensed assignment,
                // even one made inside that call, therefore starts no second balloon.
                if (value == EnumHelper.MIDALINVersion.Unlicensed && !trialExpiredInitiated)
                {
                    trialExpiredInitiated = true;
                    StartExpiredBalloon();
                }
            }
        }

        public ObservableCollection<ObfuscationCardModel> ObfuscationCard
        {
            get { return _obfuscationCard; }
            set
            {
                _obfuscationCard = value;
                OnPropertyChanged("ObfuscationCard");
            }
        }

        public MIDALINLanguages Options
        {
            get { return _options; }
            set
            {
                _options = value;
                OnPropertyChanged("Options");
            }
        }

        public string PrivacyScoreValue
        {
            get { return _privacyScoreValue; }
            set
            {
                _privacyScoreValue = value;
                OnPropertyChanged("PrivacyScoreValue");
            }
        }

        public string PrivacyScoreStartValue
        {
            get { return _privacyScoreStartValue; }
            set
            {
                _privacyScoreStartValue = value;
                OnPropertyChanged("PrivacyScoreStartValue");
            }
        }

        /// <summary>
        /// The licence's product title from the licence server, such as "midalin_tos_prod_1yr_a";
        /// the date the licence is valid until follows from it.
        /// </summary>
        public string ProductTitle
        {
            get { return _productTitle; }
            set
            {
                _productTitle = value;
                OnPropertyChanged("ProductTitle");
                // The valid-until date is refreshed on each assignment, including one with the
                // same title.
                UpdateValidTillProp(value);
            }
        }

        public int? TotalCookieCleared
        {
            get { return _totalCookieCleared; }
            set
            {
                _totalCookieCleared = value;
                OnPropertyChanged("TotalCookieCleared");
            }
        }

        public string TotalCookies
        {
            get { return _totalCookies; }
            set
            {
                _totalCookies = value;
                OnPropertyChanged("TotalCookies");
            }
        }

        public string TotalTrackingAttempt
        {
            get { return _totalTrackingAttempt; }
            set
            {
                _totalTrackingAttempt = value;
                OnPropertyChanged("TotalTrackingAttempt");
            }
        }

        public ObservableCollection<TrackingDetails> TrackingActivityReport
        {
            get { return _trackingActivityReport; }
            set
            {
                _trackingActivityReport = value;
                OnPropertyChanged("TrackingActivityReport");
            }
        }

        /// <summary>
        /// How often new tracking attempts are announced, saved on every assignment. Intervals in hours
        /// run the check at those hours; counted frequencies check every minute; Never stops the check.
        /// </summary>
        public TrackingAttemptFrequency TrackingAttemptInterval
        {
            get { return _trackingAttemptInterval; }
            set
            {
                _trackingAttemptInterval = value;
                OnPropertyChanged("TrackingAttemptInterval");
                // The interval is saved before the timer is touched, so a failure in the timer
                // code leaves the saved choice in place.
                configKeyHelper.Update(ConfigKey.TrackingAttemptInterval, Convert.ToString(value));

                // Stopping first leaves the timer stopped for Never, and restarts the count for
                // any other choice. Suppose the enum value 6 is an hour interval: the check then
                // runs six hours from now, not at the old timer's next tick.
                dTTrackingAttempt.Stop();
                if (value != TrackingAttemptFrequency.Never)
                {
                    // Values below EveryOneAttempt are read as hours, so an hour value of n gives
                    // TimeSpan.FromHours(n). The counted frequencies are thousands and would be
                    // far too many hours. They poll every minute, and the notification compares
                    // the count instead.
                    dTTrackingAttempt.Interval = value < TrackingAttemptFrequency.EveryOneAttempt ? TimeSpan.FromHours((int)value) : TimeSpan.FromMinutes(1);
                    dTTrackingAttempt.Start();
                }
            }
        }

        public string TrackingAttemptsBlockedToday
        {
            get { return _trackingAttemptsBlockedToday; }
            set
            {
                _trackingAttemptsBlockedToday = value;
                OnPropertyChanged("TrackingAttemptsBlockedToday");
            }
        }

        public string TrackingAttemptsBlockedYesterday
        {
            get { return _trackingAttemptsBlockedYesterday; }
            set
            {
                _trackingAttemptsBlockedYesterday = value;
                OnPropertyChanged("TrackingAttemptsBlockedYesterday");
            }
        }

        public string TrackingAttemptsBlockedWeek
        {
            get { return _trackingAttemptsBlockedWeek; }
            set
            {
                _trackingAttemptsBlockedWeek = value;
                OnPropertyChanged("TrackingAttemptsBlockedWeek");
            }
        }

        public string TrackingAttemptsBlockedMonth
        {
            get { return _trackingAttemptsBlockedMonth; }
            set
            {
                _trackingAttemptsBlockedMonth = value;
                OnPropertyChanged("TrackingAttemptsBlockedMonth");
            }
        }

        public string TrackingAttemptsBlockedYear
        {
            get { return _trackingAttemptsBlockedYear; }
            set
            {
                _trackingAttemptsBlockedYear = value;
                OnPropertyChanged("TrackingAttemptsBlockedYear");
            }
        }

        /// <summary>
        /// The report's filters, as the values of TrackingFilterType and TrackingFilterTime.
        /// </summary>
        public int TrackingFilterTypeValue
        {
            get { return _trackingFilterTypeValue; }
            set
            {
                _trackingFilterTypeValue = value;
                OnPropertyChanged("TrackingFilterTypeValue");
            }
        }

        public int TrackingFilterTimeValue
        {
            get { return _trackingFilterTimeValue; }
            set
            {
                _trackingFilterTimeValue = value;
                OnPropertyChanged("TrackingFilterTimeValue");
            }
        }

        /// <summary>
        /// How many installed browsers are unprotected, as text; null when none.
        /// </summary>
        public string UnProtectedBrowserList
        {
            get { return _unProtectedBrowserList; }
            set
            {
                _unProtectedBrowserList = value;
                OnPropertyChanged("UnProtectedBrowserList");
            }
        }

        #endregion

        #region Window Events

        /// <summary>
        /// The start-up work that waits for the window: the timers for scheduled fingerprint changes
        /// and the minute refresh; the old entries clean-up
        /// and the first screen view. It runs once: a minimized start calls it before the window is
        /// ever shown, and the launch ends with it.
        /// </summary>
        private void MIDALIN_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire again, for example when the window is shown after a minimized
                // start that already called this. Every run after the first returns here.
                if (!IsApplicationLaunch)
                    return;
                // The flag is cleared before the block check, so a blocked launch is not retried
                // by a later Loaded.
                IsApplicationLaunch = false;
                if (IsToBlockApplication)
                    return;

                StartTrackingTimer();
                StartNetFilterTimer();
                midalinHelper.ClearOldEllaLioEntries();
                MSIInfoCheck();

                // Setting the screen name here makes events sent before any tab change report the
                // dashboard.
                CurrentScreenName = GAConfig.Screenview.Dashboard;
                gaHelper.ScreenviewCallout(CurrentScreenName, GetGACDParameters());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => MIDALIN_Loaded");
            }
        }

        /// <summary>
        /// Closing the window any way ends the program through CloseTrackOFF, which restores the
        /// browsers; the close is cancelled here and CloseTrackOFF runs after it, closing everything.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Once CloseTrackOFF has started the exit, the close must go through. Without this
                // return, every close would be cancelled and would queue another CloseTrackOFF.
                if (isClosingApplication)
                    return;
                // BeginInvoke runs CloseTrackOFF after this handler returns, so the exit path does
                // not run inside the closing event it would itself raise.
                e.Cancel = true;
                Dispatcher.BeginInvoke(new Action(CloseTrackOFF));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => MainWindow_Closing");
            }
        }

        /// <summary>
        /// The window has no frame of its own, so it is dragged by any free part of it.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is down. Checking ButtonState avoids that
                // throw when the event arrives after a release.
                if (e.ButtonState == MouseButtonState.Pressed)
                    DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => Window_MouseLeftButtonDown");
            }
        }

        private void lnkSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                midalinHelper.LaunchBrowserForSearch(ApplicationConst.MIDALINSupportLink);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => lnkSupport_Click");
            }
        }

        private void btnMinimizeApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                gaHelper.EventActionCallout(CurrentScreenName, GAConfig.EventCategory.System, GAConfig.EventAction.Minimize, string.Empty, string.Empty, GetGACDParameters());
                // The event is sent before the state change, under the screen that was showing.
                WindowState = WindowState.Minimized;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => btnMinimizeApp_Click");
            }
        }

        private void btnCloseApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The close button goes straight to the exit path rather than through the window's
                // Closing event.
                CloseTrackOFF();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => btnCloseApp_Click");
            }
        }

        /// <summary>
        /// A tab the user opens is reloaded and reported as a screen view. The report tabs nest a tab
        /// control of their own, whose changes come here too; changes in lists and combo boxes do not
        /// count.
        /// </summary>
        private void TrackOFF_TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Changes raised while the window is still loading are ignored. The OriginalSource
                // test drops SelectionChanged events that bubble up from list boxes and combo
                // boxes inside the tabs.
                if (!IsLoaded || !(e.OriginalSource is TabControl))
                    return;

                string screenName = string.Empty;
                // The first selected outer tab wins. A change of the nested report tab arrives
                // while tabItmReport is selected, so it reloads the report and picks the
                // sub-screen name below.
                if (tabItmDashboard.IsSelected)
                {
                    screenName = GAConfig.Screenview.Dashboard;
                    LoadDashboardDetails();
                }
                else if (tabItmBrowsers.IsSelected)
                {
                    screenName = GAConfig.Screenview.Browsers;
                    LoadBrowsersTabDetails(false);
                }
                else if (tabItmCookieRemoval.IsSelected)
                {
                    screenName = GAConfig.Screenview.MyTracks;
                    LoadCookieRemovalDetails();
                }
                else if (tabItmReport.IsSelected)
                {
                    screenName = tabReportsPrivacyScore.IsSelected ? GAConfig.Screenview.Reports_PrivacyScore : GAConfig.Screenview.Reports_TrackingFingerprint;
                    LoadReportDetails();
                }
                else if (tabItmSettings.IsSelected)
                {
                    // The settings tab reloads nothing; it is only reported as a screen view.
                    screenName = GAConfig.Screenview.Settings;
                }

                // The name is stored even when empty. When no outer tab matched, later events
                // report no screen and no screen view is sent.
                CurrentScreenName = screenName;
                if (!string.IsNullOrWhiteSpace(screenName))
                    gaHelper.ScreenviewCallout(screenName, GetGACDParameters());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => TrackOFF_TabControl_SelectionChanged");
            }
        }

        private void lnkViewAllTrackingActivity_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each IsSelected change can raise the tab handler. Selecting the report tab and
                // then its inner tab may load the report more than once before it settles on the
                // tracking list.
                tabItmDashboard.IsSelected = false;
                tabItmReport.IsSelected = true;
                tabReportsTrackingFingerprint.IsSelected = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => lnkViewAllTrackingActivity_Click");
            }
        }

        #endregion

        #region Reports

        private void btnClearTrackingActivity_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                gaHelper.EventActionCallout(GAConfig.Screenview.Reports_TrackingFingerprint, GAConfig.EventCategory.Reports, GAConfig.EventAction.ClearTrackingActivity, GAConfig.EventLabel.Click, string.Empty, GetGACDParameters());
                // After the delete, the list is read again so the view shows the cleared state.
                midalinEntriesHelper.DeleteTracking();
                GetReportTrackingActivityDetails();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => btnClearTrackingActivity_Click");
            }
        }

        private void btnClearFingerprintChanges_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                gaHelper.EventActionCallout(GAConfig.Screenview.Reports_TrackingFingerprint, GAConfig.EventCategory.Reports, GAConfig.EventAction.ClearFPChangeHistoryActivity, GAConfig.EventLabel.Click, string.Empty, GetGACDParameters());
                // After the delete, the list is read again so the view shows the cleared state.
                midalinEntriesHelper.DeleteDG();
                GetFingerprintChanges();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => btnClearFingerprintChanges_Click");
            }
        }

        /// <summary>
        /// Near the end of the list (80 % scrolled), the next six attempts that pass the filters are added.
        /// </summary>
        private void ListBoxTrackingActivityReport_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Marking the event handled keeps this scroll from reaching handlers of outer
                // scroll viewers.
                e.Handled = true;
                if (!IsScrolledToLoadMore(e) || TrackingActivityReport == null)
                    return;
                // The shown count is used as the offset into the filtered list. With 12 attempts
                // shown, this skips 12 and adds items 13 to 18; fewer are added when fewer remain,
                // and none at the end. This only works if the list holds the filtered attempts in
                // the same order as this query. Each qualifying scroll event reads the store
                // again.
                foreach (TrackingDetails detail in bfp.GetPotentialTrackingAttempts(100000).Where(IsTrackingAttemptListed).Skip(TrackingActivityReport.Count).Take(6).ToList())
                {
                    // Each item gets its status text as it is added, so the new items look like
                    // those already listed.
                    detail.TrackingDateTimeStatus = midalinHelper.GetTrackingDateTimeStatus(detail.TrackingDateTime);
                    TrackingActivityReport.Add(detail);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ListBoxTrackingActivityReport_ScrollChanged");
            }
        }

        /// <summary>
        /// Near the end of the list (80 % scrolled), the next six fingerprint changes are added.
        /// </summary>
        private void ListBoxFingerprintChangesReport_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                e.Handled = true;
                if (!IsScrolledToLoadMore(e) || FingerprintChangesReport == null)
                    return;
                // These are paged like the tracking list but without a filter, so the shown count
                // maps directly onto the stored order.
                foreach (ObfuscationDetails detail in bfp.GetFingerprintChanges(100000).Skip(FingerprintChangesReport.Count).Take(6).ToList())
                {
                    detail.ObfuscationStatus = midalinHelper.GetTrackingDateTimeStatus(detail.ObfuscatedDateTime);
                    FingerprintChangesReport.Add(detail);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ListBoxFingerprintChangesReport_ScrollChanged");
            }
        }

        /// <summary>
        /// True once a list that can scroll is scrolled 80 % of the way down.
        /// </summary>
        private static bool IsScrolledToLoadMore(ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            // ScrollableHeight is 0 when everything fits, so the check returns false there instead
            // of dividing by zero. With ScrollableHeight 500, an offset of 400 gives 0.8 and loads
            // more; an offset of 390 gives 0.78 and does not.
            return scrollViewer != null && scrollViewer.ScrollableHeight > 0 && scrollViewer.VerticalOffset / scrollViewer.ScrollableHeight >= 0.8;
        }

        #endregion

        #region Commands

        /// <summary>
        /// A browser card's protection switch works as the browser's toggle did: the toggle handler
        /// gets a toggle of that name, checked while the browser is protected.
        /// </summary>
        private void OnToggleObfuscationCommand(ObfuscationCardModel card)
        {
            try
            {
                // A null card, an uninstalled browser, or a type with no toggle name does nothing,
                // so the handler is never given a name it cannot match.
                if (card == null || !card.Installed || !BrowserToggleNames.ContainsKey(card.Type))
                    return;
                tglBrowsersObfuscation_Click(new ToggleButton { Name = BrowserToggleNames[card.Type], IsChecked = card.IsProtected }, new RoutedEventArgs());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => OnToggleObfuscationCommand");
            }
        }

        /// <summary>
        /// Copies a tracking report's source to the clipboard.
        /// </summary>
        private void OnCopyCommand(string source)
        {
            try
            {
                // An empty source leaves the clipboard unchanged. A clipboard that another program
                // holds open makes SetText throw, and the catch below logs it.
                if (!string.IsNullOrEmpty(source))
                    Clipboard.SetText(source);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => OnCopyCommand");
            }
        }

        /// <summary>
        /// Each privacy score card leads to where its part of the score is improved: "Browsers" to the
        /// browsers tab, "CookieRemoval" to the cookie removal tab, "CookieWhitelist" to the whitelist
        /// and "TrackingDetection" to the settings.
        /// </summary>
        private void OnPrivacyScoreCardClickCommand(string cardType)
        {
            try
            {
                // An unknown card type falls through the switch and does nothing.
                switch (cardType)
                {
                    case "Browsers":
                        tabItmBrowsers.IsSelected = true;
                        break;
                    case "CookieRemoval":
                        tabItmCookieRemoval.IsSelected = true;
                        break;
                    case "CookieWhitelist":
                        // The whitelist opens through its button handler, with the window as
                        // sender.
                        btnAddRemoveCookieWhitelist_Click(this, new RoutedEventArgs());
                        break;
                    case "TrackingDetection":
                        tabItmSettings.IsSelected = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => OnPrivacyScoreCardClickCommand");
            }
        }

        #endregion

        #region Popups

        /// <summary>
        /// Opens the activation screen, where a key is entered and activated.
        /// </summary>
        public void OpenActivationScreen()
        {
            try
            {
                // The event is sent before the dialog opens. ShowDialog then blocks this handler
                // until the activation screen closes.
                gaHelper.EventActionCallout(CurrentScreenName, GAConfig.EventCategory.Licensing, GAConfig.EventAction.License_ActivateNow, GAConfig.EventLabel.Click, string.Empty, GetGACDParameters());
                MIDALIN_ActivationScreen activationScreen = new MIDALIN_ActivationScreen(this);
                // Owner keeps the dialog above the dashboard and ties it to the dashboard's
                // lifetime.
                activationScreen.Owner = this;
                activationScreen.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => OpenActivationScreen");
            }
        }

        /// <summary>
        /// A browser's own clear button opens the clear data popup; the browser names the click.
        /// </summary>
        private void OpenClearDataPopup(object sender, RoutedEventArgs e, AllowedBrowsers browser)
        {
            try
            {
                // The browser only labels the analytics event. The popup itself is built without
                // it, from the window and the language dictionary.
                gaHelper.EventActionCallout(GAConfig.Screenview.MyTracks, GAConfig.EventCategory.MyTracks, GAConfig.EventAction.MyTracks_ClearData, GAConfig.EventLabel.Click, string.Empty, GetGACDParameters(GetBrowserStaticForGA(browser), string.Empty));
                MIDALIN_ClearDataPopup clearDataPopup = new MIDALIN_ClearDataPopup(this, languageDictionary);
                clearDataPopup.Owner = this;
                clearDataPopup.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => OpenClearDataPopup");
            }
        }

        /// <summary>
        /// Asks the updater to check for an update; what it finds comes back to UpdateResultProc on
        /// the window's thread.
        /// </summary>
        private void btnUpdateMyself_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                gaHelper.EventActionCallout(GAConfig.Screenview.Settings, GAConfig.EventCategory.System, GAConfig.EventAction.Updates, GAConfig.EventLabel.Click, string.Empty, GetGACDParameters());
                // The updater's callback may arrive on another thread. BeginInvoke queues
                // UpdateResultProc on the window's dispatcher with the three values the updater
                // passed.
                Upd.ReturnStatus status = Uc.OpenUpdateSrv((nType, nMode, strParameter) => Dispatcher.BeginInvoke(new Action(() => UpdateResultProc(nType, nMode, strParameter))));
                if (!status.ErrorStatus)
                    Helper.WriteLog(status.ErrorMessage, "MIDALINDashboard => btnUpdateMyself_Click");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => btnUpdateMyself_Click");
            }
        }

        #endregion

        #region Browsers

        /// <summary>
        /// The free limited edition has no fingerprint changes left: protection is turned off for
        /// every browser.
        /// </summary>
        private void UpdateSettingsForFreeLimited()
        {
            try
            {
                // Every browser in BrowserProtectionKeys is saved as "false" and its enabled state
                // is updated in turn.
                foreach (KeyValuePair<AllowedBrowsers, string> browserKey in BrowserProtectionKeys)
                {
                    configKeyHelper.Update(browserKey.Value, "false");
                    UpdateBrowserEnabled(browserKey.Key, false);
                }
                // The score is recomputed once, after all browsers are switched off.
                PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => UpdateSettingsForFreeLimited");
            }
        }

        /// <summary>
        /// A browser that is no longer installed cannot stay protected: its protection is turned off.
        /// </summary>
        private void UpdateBrowsersStatus(BrowserStatus browserStatus)
        {
            try
            {
                // Maps each browser to whether BrowserStatus reports it installed.
                Dictionary<AllowedBrowsers, bool> installed = new Dictionary<AllowedBrowsers, bool>
                {
                    { AllowedBrowsers.GoogleChrome, browserStatus.Chrome },
                    { AllowedBrowsers.MozillaFirefox, browserStatus.Firefox },
                    { AllowedBrowsers.Opera, browserStatus.Opera },
                    { AllowedBrowsers.InternetExplorer, browserStatus.IE },
                    { AllowedBrowsers.MicrosoftEdge, browserStatus.Edge }
                };
                // Only browsers reported missing are changed. Installed ones keep their setting
                // and are never switched on here.
                foreach (KeyValuePair<AllowedBrowsers, bool> browser in installed.Where(b => !b.Value))
                {
                    configKeyHelper.Update(BrowserProtectionKeys[browser.Key], "false");
                    UpdateBrowserEnabled(browser.Key, false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => UpdateBrowsersStatus");
            }
        }

        /// <summary>
        /// Saves a browser's clearing interval, in hours, under its config key.
        /// </summary>
        private void UpdateBrowserCookieSchedulerOption(SchedulerOptions option, string configKey)
        {
            try
            {
                // The option is stored as its integer, so a value of 24 is saved as "24".
                configKeyHelper.Update(configKey, Convert.ToString((int)option));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => UpdateBrowserCookieSchedulerOption");
            }
        }

        #endregion

        #region Notification

        /// <summary>
        /// Announces new tracking attempts in the tray balloon, when tracking notifications are on.
        /// A counted frequency (its value is the count times 1000) waits for that many attempts.
        /// The announced attempts are then marked as shown.
        /// </summary>
        private void ShowCustomTrackingAttemptNotification(int trackingActivityCount)
        {
            try
            {
                // A counted frequency of 5000 needs at least 5 new attempts. With 3, this returns
                // without a balloon and without advancing LastShownTrackingActivityID, so those
                // attempts still count toward the next check. Hour intervals announce any count.
                if (!IsTrackingNotify || (TrackingAttemptInterval >= TrackingAttemptFrequency.EveryOneAttempt && trackingActivityCount < (int)TrackingAttemptInterval / 1000))
                    return;

                TrackingAttemptNotification balloon = new TrackingAttemptNotification(IsTrackingDetectionEnabled, trackingActivityCount, Convert.ToString(languageDictionary["TrackingScript"]));
                // Both links call Show, for a window hidden in the tray, and reset WindowState,
                // for one that is minimized, before switching tabs.
                balloon.OpenSettingView = () =>
                {
                    Show();
                    WindowState = WindowState.Normal;
                    tabItmSettings.IsSelected = true;
                };
                balloon.OpenReportsTrackingHistory = () =>
                {
                    Show();
                    WindowState = WindowState.Normal;
                    lnkViewAllTrackingActivity_Click(this, new RoutedEventArgs());
                };
                // The tray icon resource is looked up on the first balloon and reused afterwards.
                if (notifyIcon == null)
                    notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                // The last argument is the timeout in milliseconds, so the balloon closes after 10
                // seconds.
                notifyIcon.ShowCustomBalloon(balloon, PopupAnimation.Slide, 10000);

                // The previous ID is passed in. The new one is saved so a restart does not
                // announce the same attempts again.
                LastShownTrackingActivityID = midalinEntriesHelper.GetLastTrackingActivityID(LastShownTrackingActivityID);
                configKeyHelper.Update(ConfigKey.LastShownTrackingActivityID, Convert.ToString(LastShownTrackingActivityID));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ShowCustomTrackingAttemptNotification");
            }
        }

        #endregion

        #region System

        /// <summary>
        /// Countries under a comprehensive trade embargo, where the program is not run.
        /// </summary>
        private bool IsProhibitedCountry()
        {
            try
            {
                string[] prohibitedCountries = { "CU", "IR", "KP", "SY" };
                // RegionInfo.CurrentRegion follows the user's regional settings, not the machine's
                // location. The upper-casing makes the comparison independent of case.
                return prohibitedCountries.Contains(RegionInfo.CurrentRegion.TwoLetterISORegionName.ToUpperInvariant());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => IsProhibitedCountry");
                // A failure to read the region returns false, so the program keeps running.
                return false;
            }
        }

        /// <summary>
        /// Reads the operating system's name into machineConfig, such as "Microsoft Windows 10 Pro";
        /// where it can't be read, the version string stands in.
        /// </summary>
        private void GetSystemConfiguration()
        {
            try
            {
                // The version string is set first, so it stays in place when the WMI query throws.
                machineConfig = Environment.OSVersion.VersionString;
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
                {
                    // The last object's caption wins. A null caption becomes an empty string
                    // through Convert.ToString.
                    foreach (ManagementBaseObject os in searcher.Get())
                        machineConfig = Convert.ToString(os["Caption"]);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => GetSystemConfiguration");
            }
        }

        #endregion
    }
}
