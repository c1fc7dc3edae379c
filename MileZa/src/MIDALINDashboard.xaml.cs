/*
 * Runs the main window and acts as its own binding source: each bound property raises
 * PropertyChanged, and several also write their new value to the app configuration through
 * configKeyHelper. The constructor builds helpers and timers first. It reads the registry and the
 * local database path, then follows one of two setups, chosen by IsProhibitedCountry. The full
 * setup loads saved settings, starts license and version lookups, wires the cookie timers and
 * starts background listeners on named system events. The per-browser scheduler setters save the
 * chosen interval and start or stop that browser's DispatcherTimer from a background task.
 * Exceptions in the constructor are logged, and the window is still built afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Hardcodet.Wpf.TaskbarNotification;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using System.Web;
using Microsoft.Win32;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Security;
using System.Security.Permissions;

using MileZa.ModelHelper;

using MileZa.SDK;

using MileZa.Models;
using MileZa.SDK.Model;

namespace MileZa
{
    public partial class MIDALINDashboard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The setter replaces the whole collection rather than its items, and it raises a change
        /// notice on every assignment, even when the same instance is set again, so bindings
        /// re-read the new collection.
        /// </summary>
        public ObservableCollection<ObfuscationDetails> FingerprintChangesReport
        {
            get { return _fingerprintChangesReport; }
            set
            {
                _fingerprintChangesReport = value;
                OnPropertyChanged("FingerprintChangesReport");
            }
        }

        /// <summary>
        /// Notifies on every assignment, with no equality check.
        /// </summary>
        public SchedulerStatus CookieSchedulerStatus
        {
            get { return cookieSchedulerStatus;}
            set
            {
                cookieSchedulerStatus = value;
                OnPropertyChanged("CookieSchedulerStatus");
            }
        }

        /// <summary>
        /// Writes to configuration and notifies only when the value really changes, so the startup
        /// assignment from saved config causes no write when the stored value already matches the
        /// default false. Convert.ToString(bool) stores "True" or "False", which the constructor
        /// reads back with Convert.ToBoolean.
        /// </summary>
        public bool EnableFingerprintObfuscation
        {
            get { return enableFingerprintObfuscation; }
            set
            {
                if (!(enableFingerprintObfuscation == value))
                {
                    enableFingerprintObfuscation = value;
                    configKeyHelper.Update(Constants.ConfigKey.EnableDigitalFingerprintObfuscation, Convert.ToString(value));
                    OnPropertyChanged("EnableFingerprintObfuscation");
                }
            }
        }

        /// <summary>
        /// Same pattern as the fingerprint setting above: a value equal to the current one is
        /// ignored, so nothing is written or raised.
        /// </summary>
        public bool NotifySoftwareUpdates
        {
            get { return notifySoftwareUpdates; }
            set
            {
                if (!(notifySoftwareUpdates == value))
                {
                    notifySoftwareUpdates = value;
                    configKeyHelper.Update(Constants.ConfigKey.NotifyAboutSoftwareUpdates, Convert.ToString(value));
                    OnPropertyChanged("NotifySoftwareUpdates");
                }
            }
        }

        /// <summary>
        /// Kept as display text, not a number; any formatting is done by whoever assigns it.
        /// </summary>
        public string TrialDaysLeft
        {
            get { return trialDaysLeft; }
            set
            {
                trialDaysLeft = value;
                OnPropertyChanged("TrialDaysLeft");
            }
        }

        /// <summary>
        /// The order is: store the new value, run UpdateAntitrackCookieClear, notify, and then do
        /// the slower work on background tasks, so the UI updates before the config write and the
        /// timer change happen.
        /// </summary>
        public SchedulerOptions IESchedulerOption
        {
            get { return ieSchedulerOption; }
            set
            {
                SchedulerOptions oldVal;
                oldVal = ieSchedulerOption;

                ieSchedulerOption = value;

                UpdateAntitrackCookieClear();

                OnPropertyChanged("IESchedulerOption");

                // The privacy score is recomputed only after launch and only on a real change, so
                // loading saved options at startup and re-assigning the same option both skip the
                // recalculation.
                if (!IsApplicationLaunch && !(oldVal == value))
                    Task.Factory.StartNew(() => { PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore()); });

                // The option is saved for every edition and every value, including Never, before
                // the edition check decides whether the timer runs.
                Task.Factory.StartNew(() => {
                    UpdateBrowserCookieSchedulerOption(value, Constants.ConfigKey.CookieClearIntervalIE);

                    // Scheduled clearing runs only for editions other than FreeLimited and Basic.
                    // For those two editions, or when the option is Never, the timer is stopped, but
                    // the chosen option is still saved above.
                    if (MIDALINVersion != EnumHelper.MIDALINVersion.FreeLimited &&
                        MIDALINVersion != EnumHelper.MIDALINVersion.Basic &&
                        value != SchedulerOptions.Never)
                    {
                        // The timer is restarted only when the option changed; assigning the same
                        // option again leaves a running timer's countdown as it was.
                        if (!(oldVal == value))
                        {
                            // The option's numeric value is read as a number of hours. For
                            // example, an option whose underlying value is 12 gives a 12-hour
                            // clearing interval. The Never option never reaches this line, so its value is
                            // never used as an interval.
                            dtClearCookieSchedulerIE.Interval = TimeSpan.FromHours(Convert.ToInt32(value));
                            dtClearCookieSchedulerIE.Start();
                        }
                    }
                    else
                        dtClearCookieSchedulerIE?.Stop();
                });
            }
        }

        /// <summary>
        /// Follows the same steps as IESchedulerOption, with the Edge config key and timer.
        /// </summary>
        public SchedulerOptions EdgeSchedulerOption
        {
            get { return edgeSchedulerOption; }
            set
            {
                SchedulerOptions oldVal;
                oldVal = edgeSchedulerOption;

                edgeSchedulerOption = value;
                
                UpdateAntitrackCookieClear();

                OnPropertyChanged("EdgeSchedulerOption");

                if (!IsApplicationLaunch && !(oldVal == value))
                    Task.Factory.StartNew(() => { PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore()); });

                Task.Factory.StartNew(() => {
                    UpdateBrowserCookieSchedulerOption(value, Constants.ConfigKey.CookieClearIntervalEdge);

                    // For FreeLimited, Basic or Never the Edge timer is stopped; otherwise a
                    // changed option sets its interval in hours and starts it.
                    if (MIDALINVersion != EnumHelper.MIDALINVersion.FreeLimited &&
                        MIDALINVersion != EnumHelper.MIDALINVersion.Basic &&
                        value != SchedulerOptions.Never)
                    {
                        if (!(oldVal == value))
                        {
                            dtClearCookieSchedulerEdge.Interval = TimeSpan.FromHours(Convert.ToInt32(value));
                            dtClearCookieSchedulerEdge.Start();
                        }
                    }
                    else
                        dtClearCookieSchedulerEdge?.Stop();
                });
            }
        }

        /// <summary>
        /// Follows the same steps as IESchedulerOption, with the CH config key and timer.
        /// </summary>
        public SchedulerOptions CHSchedulerOption
        {
            get { return chSchedulerOption; }
            set
            {
                SchedulerOptions oldVal;
                oldVal = chSchedulerOption;

                chSchedulerOption = value;
                
                UpdateAntitrackCookieClear();

                OnPropertyChanged("CHSchedulerOption");

                if (!IsApplicationLaunch && !(oldVal == value))
                    Task.Factory.StartNew(() => { PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore()); });

                Task.Factory.StartNew(() => {
                    UpdateBrowserCookieSchedulerOption(value, Constants.ConfigKey.CookieClearIntervalCH);

                    // For FreeLimited, Basic or Never the CH timer is stopped; otherwise a changed
                    // option sets an hour-based interval and starts it.
                    if (MIDALINVersion != EnumHelper.MIDALINVersion.FreeLimited &&
                        MIDALINVersion != EnumHelper.MIDALINVersion.Basic &&
                        value != SchedulerOptions.Never)
                    {
                        if (!(oldVal == value))
                        {
                            dtClearCookieSchedulerCH.Interval = TimeSpan.FromHours(Convert.ToInt32(value));
                            dtClearCookieSchedulerCH.Start();
                        }
                    }
                    else
                        dtClearCookieSchedulerCH?.Stop();
                });
            }
        }

        /// <summary>
        /// Follows the same steps as IESchedulerOption, with the Opera config key and timer.
        /// </summary>
        public SchedulerOptions OperaSchedulerOption
        {
            get { return operaSchedulerOption; }
            set
            {
                SchedulerOptions oldVal;
                oldVal = operaSchedulerOption;

                operaSchedulerOption = value;

                UpdateAntitrackCookieClear();

                OnPropertyChanged("OperaSchedulerOption");

                if (!IsApplicationLaunch && !(oldVal == value))
                    Task.Factory.StartNew(() => { PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore()); });

                Task.Factory.StartNew(() => {
                    UpdateBrowserCookieSchedulerOption(value, Constants.ConfigKey.CookieClearIntervalOpera);

                    // For FreeLimited, Basic or Never the Opera timer is stopped; otherwise a
                    // changed option sets an hour-based interval and starts it.
                    if (MIDALINVersion != EnumHelper.MIDALINVersion.FreeLimited &&
                        MIDALINVersion != EnumHelper.MIDALINVersion.Basic &&
                        value != SchedulerOptions.Never)
                    {
                        if (!(oldVal == value))
                        {
                            dtClearCookieSchedulerOpera.Interval = TimeSpan.FromHours(Convert.ToInt32(value));
                            dtClearCookieSchedulerOpera.Start();
                        }
                    }
                    else
                        dtClearCookieSchedulerOpera?.Stop();
                });
            }
        }

        /// <summary>
        /// Follows the same steps as IESchedulerOption, with the FF config key and timer.
        /// </summary>
        public SchedulerOptions FFSchedulerOption
        {
            get
            {
                return ffSchedulerOption;
            }
            set
            {
                SchedulerOptions oldVal;
                oldVal = ffSchedulerOption;

                ffSchedulerOption = value;

                UpdateAntitrackCookieClear();

                OnPropertyChanged("FFSchedulerOption");

                if (!IsApplicationLaunch && !(oldVal == value))
                    Task.Factory.StartNew(() => { PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore()); });

                Task.Factory.StartNew(() => {
                    UpdateBrowserCookieSchedulerOption(value, Constants.ConfigKey.CookieClearIntervalFF);

                    // For FreeLimited, Basic or Never the FF timer is stopped; otherwise a changed
                    // option sets an hour-based interval and starts it.
                    if (MIDALINVersion != EnumHelper.MIDALINVersion.FreeLimited &&
                        MIDALINVersion != EnumHelper.MIDALINVersion.Basic &&
                        value != SchedulerOptions.Never)
                    {
                        if (!(oldVal == value))
                        {
                            dtClearCookieSchedulerFF.Interval = TimeSpan.FromHours(Convert.ToInt32(value));
                            dtClearCookieSchedulerFF.Start();
                        }
                    }
                    else
                        dtClearCookieSchedulerFF?.Stop();
                });
            }
        }


        /// <summary>
        /// These three commands are assigned only in the constructor's non-blocked setup; on the
        /// blocked path, or if setup fails before that point, they stay null.
        /// </summary>
        public RelayCommand<ObfuscationCardModel> ToggleObfuscationCommand { get; set; }
        public RelayCommand<string> CopySourceCommand { get; set; }
        public RelayCommand<string> PrivacyScoreCardClickCommand { get; set; }

        /// <summary>
        /// Acts only on a real change. It notifies first and then passes the new value to
        /// UpdatePrivacyScoreAndTrackingDetectionStatus, so bound controls already show the new
        /// state when that call runs.
        /// </summary>
        public bool IsTrackingDetectionEnabled
        {
            get { return _isTrackingDetectionEnabled; }
            set
            {
                if (!(_isTrackingDetectionEnabled == value))
                {
                    _isTrackingDetectionEnabled = value;
                    OnPropertyChanged("IsTrackingDetectionEnabled");
                    UpdatePrivacyScoreAndTrackingDetectionStatus(value);
                }
            }
        }

        /// <summary>
        /// There is no equality check, so every assignment writes the value to configuration, even
        /// when it is unchanged.
        /// </summary>
        public bool IsMinimizedAtStart
        {
            get
            {
                return _isMinimizedAtStart;
            }
            set
            {
                _isMinimizedAtStart = value;
                OnPropertyChanged("IsMinimizedAtStart");
                configKeyHelper.Update(Constants.ConfigKey.MinimizedAtStart, Convert.ToString(value));
            }
        }

        /// <summary>
        /// The boot setting is applied before the field is stored. If
        /// ExecuteAppStartAtSystemBootSettingFunctionality throws, the field keeps its old value
        /// and no notice is raised.
        /// </summary>
        public bool IsStartAppAtSystemBoot
        {
            get
            {
                return _isStartAppAtSystemBoot;
            }
            set
            {
                ExecuteAppStartAtSystemBootSettingFunctionality(value);
                _isStartAppAtSystemBoot = value;
                OnPropertyChanged("IsStartAppAtSystemBoot");
            }
        }

        /// <summary>
        /// Each assignment notifies and then writes to configuration, with no change check.
        /// </summary>
        public bool IsFingerprintNotify
        {
            get
            {
                return _isFingerprintNotify;
            }
            set
            {
                _isFingerprintNotify = value;
                OnPropertyChanged("IsFingerprintNotify");
                configKeyHelper.Update(Constants.ConfigKey.IsFingerprintNotify, Convert.ToString(value));
            }
        }

        /// <summary>
        /// Each assignment notifies and then writes to configuration, with no change check.
        /// </summary>
        public bool IsTrackingNotify
        {
            get
            {
                return _isTrackingNotify;
            }
            set
            {
                _isTrackingNotify = value;
                OnPropertyChanged("IsTrackingNotify");
                configKeyHelper.Update(Constants.ConfigKey.IsTrackingNotify, Convert.ToString(value));
            }
        }

        /// <summary>
        /// The incoming value must not be null, because ToLower is called on it. The literal text
        /// "null", in any case, is swapped for the fixed XXXX-XXXX-XXXX-XXXX pattern before the
        /// notice is raised.
        /// </summary>
        public string ActivationCode
        {
            get
            {
                return _actvationCode;
            }
            set
            {
                _actvationCode = value;

                if (_actvationCode.ToLower() == "null")
                    _actvationCode = "XXXX-XXXX-XXXX-XXXX";

                OnPropertyChanged("ActivationCode");
            }
        }

        /// <summary>
        /// LastUpdated, LastUpdatedStatus and the version properties below hold display text and
        /// notify on every assignment.
        /// </summary>
        public string LastUpdated
        {
            get
            {
                return _lastUpdated;
            }
            set
            {
                _lastUpdated = value;
                OnPropertyChanged("LastUpdated");
            }
        }

        public string LastUpdatedStatus
        {
            get { return lastUpdatedStatus; }
            set
            {
                lastUpdatedStatus = value;
                OnPropertyChanged("LastUpdatedStatus");
            }
        }

        public string CurrentVersion
        {
            get
            {
                return _currentVersion;
            }
            set
            {
                _currentVersion = value;
                OnPropertyChanged("CurrentVersion");
            }
        }

        public string LatestVersion
        {
            get
            {
                return _latestVersion;
            }
            set
            {
                _latestVersion = value;
                OnPropertyChanged("LatestVersion");
            }
        }

        public string LatestVersionReleaseOn
        {
            get
            {
                return _latestVersionReleaseOn;
            }
            set
            {
                _latestVersionReleaseOn = value;
                OnPropertyChanged("LatestVersionReleaseOn");
            }
        }

        /// <summary>
        /// Starts as an empty string from the constructor rather than null.
        /// </summary>
        public string ValidUntil
        {
            get
            {
                return _validUntil;
            }
            set
            {
                _validUntil = value;
                OnPropertyChanged("ValidUntil");
            }
        }

        /// <summary>
        /// The constructor runs two separate try blocks. The first does the data and registry
        /// setup; the second always builds the visual tree, so a logged failure in setup still
        /// produces a window.
        /// </summary>
        public MIDALINDashboard()
        {
            bfp = new SDK.BrowserFingerprinting();
            isTempEllaLioPathGet = true;
            IsUptoDate = true;
            trialExpiredInitiated = false;
            // IsApplicationLaunch starts true, so the scheduler setters skip the privacy score
            // recalculation while saved options are being loaded.
            IsApplicationLaunch = true;
            IsOpenApplicationSysTrayEventOccurs = false;
            IsRegistryKeyExists = true;
            IsLicInitSuccess = false;
            IsOpenKeySrvSuccess = false;
            languageDictionary = new ResourceDictionary();
            styleResources = new Collection<ResourceDictionary>();

            // All timers are created before any property setter can run, because the scheduler
            // setters call Stop or Start on them. Their Tick handlers are attached later in the
            // full setup.
            dtClearCookieSchedulerIE = new DispatcherTimer();
            dtClearCookieSchedulerEdge = new DispatcherTimer();
            dtClearCookieSchedulerCH = new DispatcherTimer();
            dtClearCookieSchedulerFF = new DispatcherTimer();
            dtClearCookieSchedulerOpera = new DispatcherTimer();
            dtNFCheckTimer = new DispatcherTimer();

            dTSettings = new DispatcherTimer();
            dTSettingsNF = new DispatcherTimer();

            dTExpiredBalloonPop = new DispatcherTimer();
            dTTrackingAttempt = new DispatcherTimer();

            midalinHelper = new ModelHelper.MIDALINHelper();
            configKeyHelper = new ModelHelper.ConfigKeyHelper();
            gaHelper = new ModelHelper.GoogleAnalyticsHelper();
            midalinEntriesHelper = new ModelHelper.MIDALINEntriesHelper();
            midalinRegistryHelper = new SDK.Helper.RegistryHelper();
            BrowserVersion = new Dictionary<Models.AllowedBrowsers, string>();
            // Default filter, language and panel states are set before configuration is read, so
            // they apply whenever setup skips or fails.
            _trackingFilterTypeValue = (int)TrackingFilterType.All;
            _trackingFilterTimeValue = (int)TrackingFilterTime.AllTime;
            _options = MIDALINLanguages.English;
            _isBrowserEnabled = true;
            _isUnProtectedBrowserAvailable = true;
            _obfuscationCard = new ObservableCollection<ObfuscationCardModel>();
            showFingerprintChangedEmptyPanel = true;
            _validUntil = string.Empty;

            try
            {
                SetATPFirstTimeStamp();

                // Adding all the resource dictionary to the list
                languageDictionary = ((App)Application.Current).languageDictionary;
                // Each merged dictionary of the running application is added to the static
                // App.styleResources list; the null-conditional calls skip the step if either
                // collection is null.
                Application.Current.Resources?.MergedDictionaries?.ToList().ForEach(x =>
                {
                    App.styleResources?.Add(x);
                });
                // Adding all the resource dictionary to the list

                Options = ((App)Application.Current).Options;
                // The result decides which of the two setup paths runs inside the registry branch
                // below.
                IsToBlockApplication = IsProhibitedCountry();

                GetSystemConfiguration();              

                // The out parameter overwrites isTempEllaLioPathGet. Together with the registry
                // key, it decides whether the rest of the setup runs.
                Constants.LocalAppDataFolder.LocalAppDataMIDALINPath = midalinHelper.GetLocalAppDataEllaLioPath(out isTempEllaLioPathGet);

                // Both keys are opened read-only here and closed after the setup block. An
                // exception thrown before that point skips the Close calls.
                RegistryKey uninstallMIDALINTimeVersionPath = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath);
                RegistryKey registryKey = SDK.Helper.RegistryHelper.InitializeRegistry();

                // Setup goes on only when the registry key exists and the path lookup set the out
                // flag; otherwise the window is built with the constructor defaults alone.
                if (registryKey != null && isTempEllaLioPathGet)
                {
                    string dbPath = Convert.ToString(registryKey.GetValue("DBRelativePath"));

                    // Quote characters are trimmed from both ends, so a quoted path such as
                    // "C:\data\app.db" with its quotes becomes a plain path that File.Exists can
                    // check.
                    dbPath = string.IsNullOrWhiteSpace(dbPath) ? string.Empty : dbPath.Trim(new char[] { '"' });

                    // A blank or missing database file ends the setup here, with only the flag
                    // set.
                    if (string.IsNullOrWhiteSpace(dbPath) || !File.Exists(dbPath))
                    {
                        isTempEllaLioPathGet = true;
                    }
                    else
                    {
                        // The key is seeded with an empty value so ReadRegistryKey knows which
                        // entry to fill. Without it, the indexer read below would throw
                        // KeyNotFoundException.
                        Dictionary<string, string> dicInstalledDate = new Dictionary<string, string>();
                        dicInstalledDate.Add("midalinInstalledDate", "");
                        midalinRegistryHelper.ReadRegistryKey(ref dicInstalledDate, uninstallMIDALINTimeVersionPath);
                        string instlDateStr = String.Empty;
                        instlDateStr = dicInstalledDate["midalinInstalledDate"];
                        AppInstalledOn = instlDateStr.ToLocalDateTime();

                        // FindResource throws if no resource named NotifyIcon exists; the outer
                        // catch then logs it and skips the rest of the setup.
                        notifyIcon = (TaskbarIcon)this.FindResource("NotifyIcon");
                        // A double-click on the tray icon shows the window as the MIDALIN-GLOBAL_SetForeground listener does.
                        notifyIcon.TrayMouseDoubleClick += (s, e) => { ShowInTaskbar = true; Show(); WindowState = WindowState.Normal; };

                        // Both report collections are created before any load call, so the binding
                        // targets exist even if later steps fail.
                        TrackingActivityReport = new ObservableCollection<TrackingDetails>();
                        FingerprintChangesReport = new ObservableCollection<ObfuscationDetails>();

                        // The schema columns are added, if missing, before EnsureDBEntries runs,
                        // so the entries it checks can use them.
                        configKeyHelper.CreateFieldIfNotExists("UA_Intercept", "BrowserFor", "NVARCHAR(32)", true, string.Empty);
                        configKeyHelper.CreateFieldIfNotExists("EllaLioEntries", "Category", "NVARCHAR(64)", false, "'generic'");
                        configKeyHelper.CreateFieldIfNotExists("EllaLioEntries", "BrowserFor", "NVARCHAR(32)", true, string.Empty);

                        midalinHelper.EnsureDBEntries();
                        midalinHelper.EnsureRegEntries();

                        if (!IsToBlockApplication)
                        {
                            // Each listener blocks its own thread-pool thread waiting on a named
                            // system event. They are started only when the application is not
                            // blocked.
                            Task.Factory.StartNew(() => {
                                CloseEventWait();
                            });
                            Task.Factory.StartNew(() => {
                                ShowWindowToForegroundEventWait();
                            });
                            Task.Factory.StartNew(() => {
                                HideApplicationSysTray();
                            });
                            Task.Factory.StartNew(() => {
                                OpenApplicationSysTray();
                            });

                            ToggleObfuscationCommand = new RelayCommand<ObfuscationCardModel>(OnToggleObfuscationCommand);
                            CopySourceCommand = new RelayCommand<string>(OnCopyCommand);
                            PrivacyScoreCardClickCommand = new RelayCommand<string>(OnPrivacyScoreCardClickCommand);

                            // The registry activation check runs before the config values are read
                            // below.
                            CheckActivationKeyInRegistry();

                            // This key is reopened with write access, unlike the read-only handle
                            // above, so values can be set; it is closed after the last read
                            // further down.
                            RegistryKey aRedirect = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true);
                            if (aRedirect != null) aRedirect.SetValue("p_atlt", 0);
                            // Each key is seeded with an empty string so GetAppConfigItemValues
                            // fills exactly this set of entries.
                            Dictionary<string, string> dicConfiProp = new Dictionary<string, string>();
                            dicConfiProp.Add(Constants.ConfigKey.ActivationKey, "");
                            dicConfiProp.Add(Constants.ConfigKey.HasSeenHowTo, "");
                            dicConfiProp.Add(Constants.ConfigKey.LastShownTrackingActivityID, "");
                            dicConfiProp.Add(Constants.ConfigKey.TrackingAttemptInterval, "");
                            dicConfiProp.Add(Constants.ConfigKey.EnableDigitalFingerprintObfuscation, "");
                            dicConfiProp.Add(Constants.ConfigKey.NotifyAboutSoftwareUpdates, "");
                            dicConfiProp.Add(Constants.ConfigKey.LastTrackingCheck, "");
                            configKeyHelper.GetAppConfigItemValues(ref dicConfiProp);

                            HasSeenHowTo = Convert.ToBoolean(dicConfiProp[Constants.ConfigKey.HasSeenHowTo]);
                            ActivationCode = dicConfiProp[Constants.ConfigKey.ActivationKey];

                            // The ID is parsed only when it is neither blank nor the literal text
                            // "null". Text that is not a number makes Convert.ToInt32 throw, and
                            // the outer catch ends the setup.
                            if (!string.IsNullOrWhiteSpace(dicConfiProp[Constants.ConfigKey.LastShownTrackingActivityID]) && dicConfiProp[Constants.ConfigKey.LastShownTrackingActivityID] != "null")
                                LastShownTrackingActivityID = Convert.ToInt32(dicConfiProp[Constants.ConfigKey.LastShownTrackingActivityID]);
                            if ((dicConfiProp[Constants.ConfigKey.TrackingAttemptInterval]) != null && dicConfiProp[Constants.ConfigKey.TrackingAttemptInterval] != "null")
                                TrackingAttemptInterval = Helper.GetEnumValueFromString<TrackingAttemptFrequency>(dicConfiProp[Constants.ConfigKey.TrackingAttemptInterval]);

                            // Convert.ToBoolean on a string accepts only True or False, in any
                            // case and with surrounding spaces trimmed, and returns false for a
                            // null string. Any other text, including an empty string, throws and
                            // ends the setup through the outer catch.
                            EnableFingerprintObfuscation = Convert.ToBoolean(dicConfiProp[Constants.ConfigKey.EnableDigitalFingerprintObfuscation]);
                            NotifySoftwareUpdates = Convert.ToBoolean(dicConfiProp[Constants.ConfigKey.NotifyAboutSoftwareUpdates]);

                            Kc = new Ekc.KeyCheck(0u, 0, 0, 0, "YOUR_SOFTWARE_ID", Assembly.GetExecutingAssembly().Location);
                            Aa = new Ekc.AutoActivation();
                            Uc = new Upd.UpdateCheck(0u, 0, 0u);

                            // Both results are kept as flags; neither one stops the setup when it
                            // is false.
                            IsOpenKeySrvSuccess = Kc.OpenKeySrv(0);
                            IsLicInitSuccess = Kc.InitLicKey();

                            // The edition is first found from the stored activation key and the
                            // HasSeenHowTo flag. For every edition except Basic it is then refined
                            // on a background task.
                            MIDALINVersion = midalinHelper.GetLicenseVersion(Convert.ToString(dicConfiProp[Constants.ConfigKey.ActivationKey]), HasSeenHowTo, this);

                            if (MIDALINVersion != EnumHelper.MIDALINVersion.Basic)
                            {
                                Task.Factory.StartNew(() =>
                                {
                                    // The background result overwrites MIDALINVersion, and the
                                    // continuation reads that field again.
                                    MIDALINVersion = midalinHelper.ProcessActivationKeyFromRegistry(Kc, Aa, MIDALINVersion, GetGACDParameters(), this);
                                })
                                .ContinueWith(prev =>
                                    {
                                        // ContinueWith runs whether the first task succeeded or
                                        // faulted. If it faulted, the version is whatever was set
                                        // before, and the listener starts for any edition other
                                        // than Basic.
                                        if (MIDALINVersion != EnumHelper.MIDALINVersion.Basic)
                                            Task.Factory.StartNew(() => { EventListenerForMIDALINActivation(); });
                                    });
                            }

                            Constants.LocalAppDataFolder.LocalAppDataPath = midalinHelper.GetLocalAppDataPath();

                            // TryParse writes straight into the static setting. A missing key or
                            // value becomes an empty string, which fails to parse and leaves the
                            // setting false.
                            Boolean.TryParse(Convert.ToString(aRedirect?.GetValue(Constants.ConfigKey.debugLogging)), out Constants.AppSettingsConfig.debugLogging);

                            try
                            {
                                // A value that is present but not True or False makes
                                // Convert.ToBoolean throw, and the catch maps that case to false.
                                IsFreemiumAvailable =
                                    aRedirect != null && !string.IsNullOrEmpty(Convert.ToString(aRedirect?.GetValue("IsFreemiumAvailable")))
                                    ? Convert.ToBoolean(aRedirect?.GetValue("IsFreemiumAvailable"))
                                    : false;
                            }
                            catch (Exception)
                            { IsFreemiumAvailable = false; }
                            // The writable key is closed here, after its last read.
                            aRedirect?.Close();
                            

                            CheckCalloutSuccess(Helper.GetEnumValueFromString<EnumHelper.MIDALINVersion>(MIDALINVersion));

                            // The three browser extension files are written in parallel on
                            // background tasks, each given the same local data path.
                            Task.Factory.StartNew(() => { SetChromeExtensionJsonFile(Constants.LocalAppDataFolder.LocalAppDataMIDALINPath); });
                            Task.Factory.StartNew(() => { SetMozillaExtensionJsonFile(Constants.LocalAppDataFolder.LocalAppDataMIDALINPath); });
                            Task.Factory.StartNew(() => { SetOperaExtensionJsonFile(Constants.LocalAppDataFolder.LocalAppDataMIDALINPath); });

                            // The literal text false is written to the HasSuccessfulExit key every
                            // time this setup runs.
                            configKeyHelper.Update(Constants.ConfigKey.HasSuccessfulExit, "false");

                            // The version lookup runs off the UI thread. Its continuation uses the
                            // synchronization context captured here in the constructor, so
                            // ApplicationVersion is set on the UI thread.
                            Task.Factory.StartNew(() => {
                                return midalinHelper.GetCurrentVersion("CalriVo");
                            })
                            .ContinueWith((prev) =>
                            {
                                // If the lookup task faulted, reading Result throws an
                                // AggregateException inside the continuation, and
                                // ApplicationVersion keeps its previous value.
                                ApplicationVersion = prev.Result;
                                return prev.Result;
                            }, TaskScheduler.FromCurrentSynchronizationContext());

                            // Browser versions are fetched before the dashboard, browser tab,
                            // cookie and tracking load calls that follow.
                            BrowserVersion = midalinHelper.GetAvailableBrowserVersion();
                            LoadDashboardDetails();
                            LoadBrowsersTabDetails(true);
                            LoadCookieRemovalDetails();
                            UpdateAndResetTrackingCount();
                            InitializePrivacySettingPopupDetails();
                            // Each browser timer's Tick is wired to that browser's clearing
                            // method. Interval and Start are set only by the scheduler setters, so
                            // a timer with no chosen option never ticks.
                            dtClearCookieSchedulerIE.Tick += ClearCookiesIE;
                            dtClearCookieSchedulerEdge.Tick += ClearCookiesEdge;
                            dtClearCookieSchedulerCH.Tick += ClearCookiesCH;
                            dtClearCookieSchedulerOpera.Tick += ClearCookiesOpera;
                            dtClearCookieSchedulerFF.Tick += ClearCookiesFF;
                            dTTrackingAttempt.Tick += dTTrackingAttempt_Tick;
                            dtNFCheckTimer.Tick += dtNFCheckTimer_Tick;
                            // This timer, unlike the cookie timers, gets a fixed 10-minute
                            // interval and is started here on the full setup path only.
                            dtNFCheckTimer.Interval = new TimeSpan(0, 10, 0);
                            dtNFCheckTimer.Start();
                        }
                        else
                        {
                            // On the blocked path the edition is forced to FreeUnlimited, both
                            // privacy scores are set to "0", browser features and fingerprint
                            // notices are turned off, tracking checks are set to Never, and
                            // Restore is then called.
                            MIDALINVersion = EnumHelper.MIDALINVersion.FreeUnlimited;
                            PrivacyScoreStartValue = "0";
                            PrivacyScoreValue = "0";
                            IsBrowserEnabled = false;
                            IsFingerprintNotify = false;
                            TrackingAttemptInterval = TrackingAttemptFrequency.Never;

                            Restore();
                        }

                    }
                }
                uninstallMIDALINTimeVersionPath?.Close();
                registryKey?.Close();
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so construction goes on to the second
                // block with whatever state was reached.
                Helper.WriteLogEntries(ex, "MIDALINDashboard");
            }

            try
            {
                // The window is set as its own DataContext before InitializeComponent, so bindings
                // created while parsing the XAML resolve against these properties.
                this.DataContext = this;

                InitializeComponent();

                //Safeguard to ensure the window has the right dimensions on start.
                AppDimension appDimension = midalinHelper.GetApplicationDimensionByLanguage(Options);
                AppMinWindowWidth = AppWindowWidth = appDimension.Width;
                AppMinWindowHeight = AppWindowHeight = appDimension.Height;

                // Every part of the check guards against null, so a missing App instance or
                // missing arguments simply counts as not minimized.
                bool IsMinimized = ((App)Application.Current) != null && ((App)Application.Current).Args != null && ((App)Application.Current).Args.Contains("-minimizedBoot");

                // The Loaded handler is called directly, with a descriptive string as sender, so
                // its work runs even though the window is hidden right after and never shown.
                if (IsMinimizedAtStart || IsMinimized)
                {
                    RoutedEventArgs ev = new RoutedEventArgs();
                    string view1 = "MIDALINDashboard constructor";
                    MIDALIN_Loaded(view1, ev);
                    WindowState = WindowState.Normal;
                    this.Hide();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard");
            }
        }

        /// <summary>
        /// Waits for one signal on a named auto-reset event that other processes can open by name.
        /// After the first signal it does not wait again, so only one close request is handled.
        /// </summary>
        private void CloseEventWait()
        {
            try
            {
                EventWaitHandle h = new EventWaitHandle(false, EventResetMode.AutoReset, "MIDALIN-GLOBAL_CloseApplication");
                WaitHandle[] waitHandles = new WaitHandle[] { h };
                // With a single handle, WaitAny returns 0 when that handle is signalled. The wait
                // has no timeout, so this thread-pool thread stays blocked until then.
                if (WaitHandle.WaitAny(waitHandles) == 0)
                {
                    // BeginInvoke queues CloseTrackOFF on the window's dispatcher thread, because
                    // this method runs on a background thread.
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        CloseTrackOFF();
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => CloseEventWait");
            }
        }

        /// <summary>
        /// Unlike CloseEventWait, this listener starts a new wait after each signal, so every
        /// foreground request is handled. Each new wait opens a fresh handle to the same named
        /// event.
        /// </summary>
        private void ShowWindowToForegroundEventWait()
        {
            try
            {
                EventWaitHandle h = new EventWaitHandle(false, EventResetMode.AutoReset, "MIDALIN-GLOBAL_SetForeground");
                WaitHandle[] waitHandles = new WaitHandle[] { h };
                
                if (WaitHandle.WaitAny(waitHandles) == 0)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        // Acts on Application.Current.MainWindow, not on this instance, and is
                        // queued on this window's dispatcher so the UI calls run on its thread.
                        System.Windows.Application.Current.MainWindow.ShowInTaskbar = true;
                        System.Windows.Application.Current.MainWindow.Show();
                        System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }));

                    // The next wait starts on a new task once the show request has been queued, so
                    // the listener keeps running for the life of the process.
                    Task.Factory.StartNew(() => { ShowWindowToForegroundEventWait(); });
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ShowWindowToForegroundEventWait");
            }
        }

        /// <summary>
        /// Waits on the named hide event. Each signal queues one analytics callout on the UI
        /// thread, recording a System category Hide action for the current screen; the window
        /// itself is not changed here.
        /// </summary>
        private void HideApplicationSysTray()
        {
            try
            {
                EventWaitHandle h = new EventWaitHandle(false, EventResetMode.AutoReset, "MIDALIN-GLOBAL_HideAppSystemTray");
                WaitHandle[] waitHandles = new WaitHandle[] { h };
                
                if (WaitHandle.WaitAny(waitHandles) == 0)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        gaHelper.EventActionCallout(CurrentScreenName, Constants.GAConfig.EventCategory.System, Constants.GAConfig.EventAction.Hide, "", "", GetGACDParameters());
                    }));

                    // A new wait is started after each signal, in the same way as
                    // ShowWindowToForegroundEventWait, so repeated hide signals are each recorded.
                    Task.Factory.StartNew(() => { HideApplicationSysTray(); });
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => HideApplicationSysTray");

            }
        }

    }
}
