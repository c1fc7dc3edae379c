/*
 * Runs the dashboard window's background listeners and the helpers they call. Two listeners block
 * a pool thread on named, auto-reset system-wide events. The tray listener re-arms after every
 * signal; the activation listener re-arms only while the version stays FreeUnlimited or
 * Unlicensed. On an upgrade to Basic, the activation listener turns on fingerprint changes for all
 * five browsers and runs BrowserExtensionEnableFunctionality on the UI thread to set up
 * extensions. Other members patch paths into extension manifest files and show tray balloons, with
 * the Windows 10 notification sound blanked for a moment. They also gather dashboard figures
 * through independent tasks whose continuations set bound properties. The scheduled clearing
 * methods add each run's removed cookie count to the stored totals.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using MileZa.Models;
using Hardcodet.Wpf.TaskbarNotification;
using System.Web;
using MileZa.ModelHelper;
using static MileZa.ModelHelper.Constants;
using MileZa.SDK.Model;
using MyLibrary;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Data;
using System.Security.Cryptography;
using System.Windows.Resources;
using System.Reflection;
using MileZa.SDK;
using System.IO;
using System.Security.Principal;
#endregion

namespace MileZa
{
    #region Code
    /// <summary>
    /// Interaction logic for MIDALINDashboard.xaml
    /// </summary>
    public partial class MIDALINDashboard : Window, INotifyPropertyChanged
    {
        #region Event Listener for Open Application from the Shortcut in System Tray
        /// <summary>
        /// This method used to open and handle the events from the second instance of application called when it is open for second time.
        /// </summary>
        private void OpenApplicationSysTray()
        {
            try
            {
                // Opening an event with this name in another process yields the same kernel event,
                // so another instance can Set it to wake this thread. AutoReset means each Set
                // releases one wait and the event then returns to unsignaled.
                EventWaitHandle wt = new EventWaitHandle(false, EventResetMode.AutoReset, "MIDALIN-GLOBAL_OpenAppSystemTray");
                WaitHandle[] wh = { wt };

                // WaitAny over a one-element array blocks with no timeout and returns 0 once the
                // event is set, so this method must run on a background thread, never on the UI
                // thread.
                var signaledIndex = WaitHandle.WaitAny(wh);
                if (signaledIndex == 0)
                {
                    // The screen-view callout is skipped only for the first signal after a
                    // minimized start. IsOpenApplicationSysTrayEventOccurs becomes true below, so
                    // every later signal reports.
                    if (!IsMinimizedAtStart || IsOpenApplicationSysTrayEventOccurs)
                    {
                        // The tab controls belong to the UI thread, so their selection is read
                        // through the Dispatcher. BeginInvoke queues that work without making this
                        // listener wait for it.
                        this.Dispatcher.BeginInvoke((Action)delegate
                        {
                            // dashboardName stays empty when none of the five listed tabs is
                            // selected, and then no callout is sent.
                            string dashboardName = string.Empty;
                            if (tabItmDashboard.IsSelected)
                            {
                                dashboardName = MileZa.ModelHelper.Constants.GAConfig.Screenview.Dashboard;
                            }
                            else if (tabItmBrowsers.IsSelected)
                            {
                                dashboardName = MileZa.ModelHelper.Constants.GAConfig.Screenview.Browsers;
                            }
                            else if (tabItmCookieRemoval.IsSelected)
                            {
                                dashboardName = MileZa.ModelHelper.Constants.GAConfig.Screenview.MyTracks;
                            }
                            else if (tabReportsTrackingFingerprint.IsSelected)
                            {
                                dashboardName = MileZa.ModelHelper.Constants.GAConfig.Screenview.Reports_TrackingFingerprint;
                            }
                            else if (tabReportsPrivacyScore.IsSelected)
                            {
                                dashboardName = MileZa.ModelHelper.Constants.GAConfig.Screenview.Reports_PrivacyScore;
                            }

                            if (!string.IsNullOrWhiteSpace(dashboardName))
                            {
                                gaHelper.ScreenviewCallout(dashboardName, GetGACDParameters());
                            }
                        });

                    }
                    // The flag is set after the check above, so the skipped signal is exactly the
                    // first one after a minimized start.
                    IsOpenApplicationSysTrayEventOccurs = true;


                    // A fresh task waits for the next signal while this thread returns, so the
                    // repeated waiting never builds up on one thread's stack.
                    Task.Factory.StartNew(() =>
                    {
                        OpenApplicationSysTray();
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure, including while opening the event, is logged and ends this
                // listener; the catch does not start a new waiter.
                Helper.WriteLogEntries(ex, "MIDALINDashboard => OpenApplicationSysTray");
            }

        }
        #endregion

        #region Event Listener for MIDALIN Activation
        /// <summary>
        /// Waits for the activation-key event, reapplies the licence state from the registry and
        /// turns features on after an upgrade. It starts a new waiter only while the version is
        /// still FreeUnlimited or Unlicensed.
        /// </summary>
        private void EventListenerForMIDALINActivation()
        {
            try
            {
                // The event is shared by name across processes, so code that stores a new key can
                // Set it to wake this wait. The wait has no timeout.
                EventWaitHandle wt = new EventWaitHandle(false, EventResetMode.AutoReset, "MIDALIN-GLOBAL_ActivationKeyUpdated");
                WaitHandle[] wh = { wt };

                var signaledIndex = WaitHandle.WaitAny(wh);

                if (signaledIndex == 0)
                {
                    // The old version is kept so the upgrade check below can compare before and
                    // after.
                    EnumHelper.MIDALINVersion midalinOldVersion = MIDALINVersion;
                    // ProcessActivationKeyFromRegistry receives the current version and returns
                    // the new one, which replaces MIDALINVersion.
                    MIDALINVersion = midalinHelper.ProcessActivationKeyFromRegistry(Kc, Aa, MIDALINVersion, GetGACDParameters(), this);
                    // Only a move from FreeUnlimited or Unlicensed to Basic enters this block; any
                    // other outcome, Basic to Basic for example, skips it.
                    if ((midalinOldVersion == EnumHelper.MIDALINVersion.FreeUnlimited || midalinOldVersion == EnumHelper.MIDALINVersion.Unlicensed) && MIDALINVersion == EnumHelper.MIDALINVersion.Basic)
                    {
                        // These two browsers change their fingerprint directly, each on its own
                        // task, so neither blocks this listener or the other. Each task sets its
                        // config key and enabled flag only after its call returns.
                        Task.Factory.StartNew(() =>
                        {
                            bfp.ObfuscateEdgeFingerprint();
                            configKeyHelper.Update(ConfigKey.GlobalFGChangesEDGE, "true");
                            UpdateBrowserEnabled(Models.AllowedBrowsers.MicrosoftEdge, true);
                        });
                        Task.Factory.StartNew(() =>
                        {
                            bfp.ObfuscateIEFingerprint();
                            configKeyHelper.Update(ConfigKey.GlobalFGChangesIE, "true");
                            UpdateBrowserEnabled(Models.AllowedBrowsers.InternetExplorer, true);
                        });
                        // The remaining three browsers only get their config key and enabled flag
                        // here; their change is handled by the extension step below.
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesCH, "true");
                        UpdateBrowserEnabled(Models.AllowedBrowsers.GoogleChrome, true);
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesFF, "true");
                        UpdateBrowserEnabled(Models.AllowedBrowsers.MozillaFirefox, true);
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesOPERA, "true");
                        UpdateBrowserEnabled(Models.AllowedBrowsers.Opera, true);


                        // The dictionary holds just the three extension-based browser keys, each
                        // set to "true".
                        Dictionary<string, string> keyValues = new Dictionary<string, string>();
                        keyValues.Add(ConfigKey.GlobalFGChangesCH, "true");
                        keyValues.Add(ConfigKey.GlobalFGChangesFF, "true");
                        keyValues.Add(ConfigKey.GlobalFGChangesOPERA, "true");
                        // The instruction window belongs to this window, so it is shown on its thread.
                        Dispatcher.Invoke(() => BrowserExtensionEnableFunctionality(keyValues));
                    }
                    // Once the version is anything other than FreeUnlimited or Unlicensed, no new
                    // waiter starts, so later signals of this event go unheard in this process.
                    if ((MIDALINVersion == EnumHelper.MIDALINVersion.FreeUnlimited) || (MIDALINVersion == EnumHelper.MIDALINVersion.Unlicensed))
                        Task.Factory.StartNew(() =>
                        {
                            EventListenerForMIDALINActivation();
                        });
                }
            }
            catch (Exception ex)
            {
                // Logged, and no new waiter is started after a failure.
                Helper.WriteLogEntries(ex, "MIDALINDashboard => EventListenerForMIDALINActivation");
            }
        }
        #endregion

        #region Extension Obfuscation for Scheduler
        /// <summary>
        /// This method take care of the browsers extensions for the scheduler
        /// </summary>
        /// <param name="keyValues">List of browsers which are get into the scheduler</param>
        private void BrowserExtensionEnableFunctionality(Dictionary<string, string> keyValues)
        {
            try
            {
                BrowserStatus browserInstalled = new BrowserStatus();
                // bfp is replaced with a new BrowserFingerprinting, and the background call at the
                // end uses this same instance.
                bfp = new SDK.BrowserFingerprinting();
                // The BrowserStatus created above is replaced by the helper's result.
                browserInstalled = midalinHelper.GetExtensionBrowserInstallationStatus();

                List<SDK.Model.ObfuscationRequest> browserList = new List<SDK.Model.ObfuscationRequest>();
                // After these three lines, each flag is true only when the browser is installed
                // and its extension is not yet enabled. For example, installed with the extension
                // on gives true && !true, which is false, so that browser is left out.
                browserInstalled.Chrome = browserInstalled.Chrome && !(bfp.IsChromeExtensionEnabled(ConfigKey.ChromeExtensionID));
                browserInstalled.Opera = browserInstalled.Opera && !(bfp.IsOperaExtensionEnabled(ConfigKey.OperaExtensionID));
                browserInstalled.Firefox = browserInstalled.Firefox && !(bfp.IsFirefoxExtensionEnabled(ConfigKey.FirefoxExtensionID));

                if (browserInstalled.Chrome)
                    browserList.Add(new SDK.Model.ObfuscationRequest { Browser = Browsers.Chrome, ExtensionID = ConfigKey.ChromeExtensionID });

                if (browserInstalled.Firefox)
                    browserList.Add(new SDK.Model.ObfuscationRequest { Browser = Browsers.Firefox, ExtensionID = ConfigKey.FirefoxExtensionID });

                if (browserInstalled.Opera)
                    browserList.Add(new SDK.Model.ObfuscationRequest { Browser = Browsers.Opera, ExtensionID = ConfigKey.OperaExtensionID });

                // When no browser still needs its extension, no dialog shows and nothing else
                // runs.
                if (browserList.Any())
                {
                    // The instruction window receives the adjusted flags, not the raw installation
                    // status.
                    MIDALIN_ExtensionInstruction dashboard = new MIDALIN_ExtensionInstruction(browserInstalled, this);
                    dashboard.Owner = this;
                    // ShowDialog blocks until the user closes the window, so the fingerprint
                    // change below starts only after the dialog is closed.
                    dashboard.ShowDialog();

                    Task.Factory.StartNew(() =>
                    {
                        // The listed browsers are processed on a pool task, so the UI thread is
                        // free again as soon as the dialog closes.
                        bfp.ObfuscateForRequested(browserList);
                    });


                }
            }
            catch (Exception ex)
            {
                MileZa.ModelHelper.Helper.WriteLogEntries(ex, "MIDALINDashboard => BrowserExtensionEnableFunctionality");
            }
        }

        #endregion
        #region Method For fingerprint Obfuscation

        /// <summary>
        /// Method for Enabling or disabling Fingerprint Obfuscation
        /// </summary>
        public bool ObfuscateBrowserFingerprint(KeyValuePair<AllowedBrowsers?, string> browser)
        {
            try
            {
                // Both lambdas capture these two locals: the first task writes them and the
                // continuation reads them.
                bool responseobf = false;
                string currentBrowser = string.Empty;
                // The browser-specific call runs on a pool thread, so the caller is not blocked
                // while it works.
                Task.Factory.StartNew(() =>
                {

                    // Only the three extension-based browsers are handled. Any other key, null
                    // included, leaves currentBrowser empty and the result false.
                    switch (browser.Key)
                    {
                        case AllowedBrowsers.GoogleChrome:
                            currentBrowser = ConfigKey.GlobalFGChangesCH;
                            responseobf = bfp.ObfuscateChromeFingerprint(browser.Value);

                            break;
                        case AllowedBrowsers.MozillaFirefox:
                            currentBrowser = ConfigKey.GlobalFGChangesFF;
                            responseobf = bfp.ObfuscateFirefoxFingerprint(browser.Value);
                            break;
                        case AllowedBrowsers.Opera:
                            currentBrowser = ConfigKey.GlobalFGChangesOPERA;
                            responseobf = bfp.ObfuscateOperaFingerprint(browser.Value);
                            break;
                        default:
                            break;
                    }
                    return responseobf;
                }).ContinueWith((Task<bool> prevObf) =>
                {
                    // The result is written under the browser's key. Convert.ToString(bool) gives
                    // "True" or "False", and the switch below then writes lowercase "true" or
                    // "false" to the same key.
                    configKeyHelper.Update(currentBrowser, Convert.ToString(prevObf.Result));
                    if (prevObf.Result)
                    {
                        // The tray balloon depends on IsFingerprintNotify, but the privacy score
                        // is refreshed after every successful change.
                        if (IsFingerprintNotify)
                            MIDALINNotifyMe(Convert.ToString(languageDictionary["FingerprintChanged"]),
                                MileZa.ModelHelper.Constants.ApplicationConst.FingerprintChanged);
                        PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore());
                    }

                    responseobf = prevObf.Result;

                    // The browser's enabled flag follows the outcome, so a failed change shows
                    // that browser as off.
                    switch (browser.Key)
                    {
                        case AllowedBrowsers.GoogleChrome:
                            UpdateBrowserEnabled(AllowedBrowsers.GoogleChrome, responseobf);
                            configKeyHelper.Update(ConfigKey.GlobalFGChangesCH, responseobf ? "true" : "false");
                            break;
                        case AllowedBrowsers.MozillaFirefox:
                            UpdateBrowserEnabled(AllowedBrowsers.MozillaFirefox, responseobf);
                            configKeyHelper.Update(ConfigKey.GlobalFGChangesFF, responseobf ? "true" : "false");
                            break;
                        case AllowedBrowsers.Opera:
                            UpdateBrowserEnabled(AllowedBrowsers.Opera, responseobf);
                            configKeyHelper.Update(ConfigKey.GlobalFGChangesOPERA, responseobf ? "true" : "false");
                            break;
                    }
                    return prevObf.Result;
                }, TaskScheduler.FromCurrentSynchronizationContext());
                return responseobf;
            }
            catch (Exception ex)
            {
                // Only an exception raised while scheduling lands here. One thrown inside the
                // first task stays on that task, and prevObf.Result in the continuation rethrows
                // it wrapped in an AggregateException.
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ObfuscateBrowserFingerprint");
                return false;
            }
        }

        #endregion

        #region Set path details in supported exe json file
        /// <summary>
        /// This method is used for Chrome browser to enable and disable fingerprint.  
        /// </summary>
        private void SetChromeExtensionJsonFile(string appDirectoryPath)
        {
            try
            {
               
                // The file path is the given directory followed by Support\ChromeExtension and the
                // manifest file name; the caller supplies the directory without a trailing
                // backslash.
                string filepath = appDirectoryPath + "\\" + "Support" + "\\" + "ChromeExtension" + "\\" + "com.midalin.antitrack.chrome.json";
                // A missing file is skipped without logging.
                if (File.Exists(filepath))
                {
                    string txt = File.ReadAllText(filepath);
                    // The placeholder is replaced at most once per file. Once written, it no
                    // longer appears, so later calls leave the file as it is.
                    if (txt.Contains("#calrivochrome"))
                    {
                        // Each backslash is doubled because the path goes into a JSON string,
                        // where a single backslash starts an escape; for example, C:\App becomes
                        // C:\\App.
                        txt = txt.Replace("#calrivochrome", appDirectoryPath.Replace("\\", "\\\\"));
                        File.WriteAllText(filepath, txt);
                    }
                }
            }
            catch (Exception ex)
            {
                MileZa.ModelHelper.Helper.WriteLogEntries(ex, "MIDALINDashboard => SetChromeExtensionJsonFile");
            }
        }

        /// <summary>
        /// This method is used for Opera browser to enable and disable fingerprint.  
        /// </summary>
        private void SetOperaExtensionJsonFile(string appDirectoryPath)
        {
            try
            {
                // Follows the same steps as the Chrome version, with its own folder, file name and
                // placeholder.
                string filepath = appDirectoryPath + "\\" + "Support" + "\\" + "OperaExtension" + "\\" + "com.midalin.antitrack.opera.json";
                if (File.Exists(filepath))
                {
                    string txt = File.ReadAllText(filepath);
                    if (txt.Contains("#calrivoopera"))
                    {
                        txt = txt.Replace("#calrivoopera", appDirectoryPath.Replace("\\", "\\\\"));
                        File.WriteAllText(filepath, txt);
                    }
                }
            }
            catch (Exception ex)
            {
                MileZa.ModelHelper.Helper.WriteLogEntries(ex, "MIDALINDashboard => SetOperaExtensionJsonFile");
            }
        }

        /// <summary>
        /// This method is used for Mozilla browser to enable and disable fingerprint.  
        /// </summary>
        private void SetMozillaExtensionJsonFile(string appDirectoryPath)
        {
            try
            {
                // Follows the same steps as the Chrome version, with the Mozilla folder,
                // messanger.json and its own placeholder.
                string filepath = appDirectoryPath + "\\" + "Support" + "\\" + "MozillaExtension" + "\\" + "messanger.json";
                if (File.Exists(filepath))
                {
                    string txt = File.ReadAllText(filepath);
                    if (txt.Contains("#calrivomozilla"))
                    {
                        txt = txt.Replace("#calrivomozilla", appDirectoryPath.Replace("\\", "\\\\"));
                        File.WriteAllText(filepath, txt);
                    }
                }
            }
            catch (Exception ex)
            {
                MileZa.ModelHelper.Helper.WriteLogEntries(ex, "MIDALINDashboard => SetMozillaExtensionJsonFile");
            }
        }
        #endregion

        #region Notification

        /// <summary>
        /// This method is used to notify via system tray 
        /// </summary>
        private void MIDALINNotifyMe(string message, string type, BalloonIcon symbol = BalloonIcon.Info)
        {
            try
            {
                // The tray icon is looked up from the window's resources on first use and kept in
                // notifyIcon for later calls.
                if (notifyIcon == null)
                    notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");

                // machineConfig is searched case-insensitively, so any text that contains "windows
                // 10" takes the path that blanks the sound.
                if (machineConfig.IndexOf("Windows 10", StringComparison.InvariantCultureIgnoreCase) > -1)
                {

                    // The key is opened writable because the default values of its .Current and
                    // .Default subkeys are blanked and later restored.
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(MileZa.ModelHelper.Constants.RegistryPath.DefaultSoundNotificationPath, true);
                    RegistryKey regCurrentKey = key.OpenSubKey(".Current", true);
                    RegistryKey regDefaultKey = key.OpenSubKey(".Default", true);

                    // The values are saved before they are blanked. GetValue("") reads a key's
                    // unnamed default value, and a missing subkey yields null, which
                    // Convert.ToString turns into an empty string.
                    string CurrentSoundNotificationKey = Convert.ToString(regCurrentKey?.GetValue(""));
                    string DefaultSoundNotificationKey = Convert.ToString(regDefaultKey?.GetValue(""));

                    // Blanking both sound entries before the balloon appears keeps the
                    // notification from playing the configured sound file.
                    regCurrentKey?.SetValue("", string.Empty);
                    regDefaultKey?.SetValue("", string.Empty);

                    // The balloon and a 2000 ms sleep run on a pool task, so the entries stay
                    // blank for about two seconds before the continuation restores them.
                    Task.Factory.StartNew(() =>
                    {
                        notifyIcon.ShowBalloonTip("MIDALIN AntiTrack", message, type, symbol);
                        Thread.Sleep(2000);
                    }).ContinueWith((Task prev) =>
                    {
                        // Restores the saved values, then closes the subkeys before the parent
                        // key. A value saved blank was blanked by an earlier balloon still showing,
                        // whose own restore puts the user's value back, so it is not written.
                        if (!string.IsNullOrEmpty(CurrentSoundNotificationKey)) regCurrentKey?.SetValue("", CurrentSoundNotificationKey);
                        if (!string.IsNullOrEmpty(DefaultSoundNotificationKey)) regDefaultKey?.SetValue("", DefaultSoundNotificationKey);
                        regDefaultKey?.Close();
                        regCurrentKey?.Close();
                        key?.Close();
                    });
                }
                else
                {
                    // On other systems the balloon shows at once with no registry change.
                    notifyIcon.ShowBalloonTip("MIDALIN AntiTrack", message, type, symbol);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => MIDALINNotifyMe");
            }
        }

        #endregion

        #region Dashboard Property Value

        /// <summary>
        /// This method is used for GetDashboardDetails.  
        /// </summary>
        /// <returns>
        /// return the Object of dashboard details.
        /// </returns>
        private MIDALINDashboardModel GetDashboardDetails()
        {
            // None of the eight tasks below is awaited. Each continuation fills its field of
            // objDashboard and the bound properties whenever its query finishes.
            MIDALINDashboardModel objDashboard = new MIDALINDashboardModel();

            try
            {
                // Runs synchronously, before any of the tasks start.
                LoadPrivacyScoreStatus();
                ConfigKeyHelper objConfigKeyHelper = new ConfigKeyHelper();
                // Each figure follows one pattern: a pool task queries midalinHelper, and a
                // continuation, given no scheduler, copies the result into objDashboard and the
                // matching properties. The tasks run independently, in no set order.
                Task<List<TopTrackingWebsites>> topTrackingWebsites = Task.Factory.StartNew<List<TopTrackingWebsites>>(() =>
                {
                    return midalinHelper.GetTopFiveTrackingWebsites();
                }).ContinueWith((Task<List<TopTrackingWebsites>> prev) =>
                {
                    objDashboard.TopFiveTrackingSites = prev.Result;
                    FillTopFiveTrackingSitesDetails(prev.Result);
                    return prev.Result;
                });

                Task<TrackingAttempt> trackingAttempt = Task.Factory.StartNew<TrackingAttempt>(() =>
                {
                    return midalinHelper.GetTrackingAttemptCount();
                }).ContinueWith((Task<TrackingAttempt> prev) =>
                {
                    objDashboard.TrackingAttemptCount = prev.Result;
                    UpdateBlockedTrackingAttemptDetails(prev.Result);
                    return prev.Result;
                });

                Task<BrowsingDataCleared> browsingDataClear = Task.Factory.StartNew<BrowsingDataCleared>(() =>
                {
                    return midalinHelper.GetBrowsingDataCleared();
                }).ContinueWith((Task<BrowsingDataCleared> prev) =>
                {
                    objDashboard.BrowsingDataCleared = prev.Result;
                    // CookiesLastClearedStatus is derived from the same timestamp by
                    // GetCookieLastCleared.
                    CookiesLastCleared = prev?.Result?.CookiesLastCleared;
                    CookiesLastClearedStatus = midalinHelper.GetCookieLastCleared(prev.Result.CookiesLastCleared);
                    TotalCookieCleared = prev?.Result?.TotalCookieCleared;
                    return prev.Result;
                });

                Task<int> privacyScore = Task.Factory.StartNew<int>(() =>
                {
                    return midalinHelper.GetPrivacyScore();
                }).ContinueWith((Task<int> prev) =>
                {
                    objDashboard.PrivacyScore = prev.Result;
                    PrivacyScoreValue = Convert.ToString(prev.Result);
                    return prev.Result;
                });

                Task<BrowserCookieCount> browserCookieCount = Task.Factory.StartNew<BrowserCookieCount>(() =>
                {
                    return midalinHelper.GetCookieCount();
                }).ContinueWith((Task<BrowserCookieCount> prev) =>
                {
                    // When the query returns null, the cookie counts keep their earlier values.
                    if (prev != null && prev.Result != null)
                    {
                        objDashboard.BrowserCookieCount = prev.Result;
                        ChromeCookieCount = prev.Result.GoogleChrome;
                        IECookieCount = prev.Result.InternetExplorer;
                        OperaCookieCount = prev.Result.Opera;
                        FirefoxCookieCount = prev.Result.MozillaFirefox;
                        EdgeCookieCount = prev.Result.MicrosoftEdge;
                        TotalCookies = Convert.ToString(prev.Result.TotalCookies);
                    }
                    return prev.Result;
                });

                Task<int?> cookieClearedByWeek = Task.Factory.StartNew<int?>(() =>
                {
                    return midalinHelper.GetWeeklyCookiesCleared();
                }).ContinueWith((Task<int?> prev) =>
                {
                    objDashboard.WeeklyCookiesCleared = prev.Result;
                    // A null weekly count shows as 0; for example, null gives 0 and 12 gives 12.
                    CookieClearedByWeek = prev.Result != null ? prev.Result.Value : 0;
                    return prev.Result;
                });

                Task<int?> cookieClearedToday = Task.Factory.StartNew<int?>(() =>
                {
                    return midalinHelper.GetCookiesClearedToday();
                }).ContinueWith((Task<int?> prev) =>
                {
                    objDashboard.TodayCookiesCleared = prev.Result;
                    // Same null-to-zero rule as the weekly count, for today's figure.
                    CookieClearedToday = prev.Result != null ? prev.Result.Value : 0;
                    return prev.Result;
                });
                // IsBrowserEnabled is true when fingerprint changing is on for at least one of the
                // five browsers. For example, only Opera on gives true and all off gives false. A
                // null status keeps the earlier value.
                Task<bool> IsBrowserEnabledTask = Task.Factory.StartNew<BrowserStatus>(() => midalinHelper.GetFingerprintStatusforBrowsers()).ContinueWith((Task<BrowserStatus> prev) =>
                {
                    if (prev != null && prev.Result != null)
                    {
                        IsBrowserEnabled = (prev.Result.IE || prev.Result.Firefox || prev.Result.Chrome || prev.Result.Opera || prev.Result.Edge);
                    }
                    return IsBrowserEnabled;
                });
            }
            catch (Exception ex)
            {
                // Only an exception thrown while starting the tasks reaches this catch; failures
                // inside them stay on their tasks.
                Helper.WriteLogEntries(ex, "MIDALINDashboard => GetDashboardDetails");
            }

            return objDashboard;
        }

        #endregion

        #region Cookie Removal

        /// <summary>
        /// This method is used for scheduler.  
        /// </summary>
        private void ClearCookiesIE(object sender, EventArgs e)
        {
            // The running processes are read once at the start, so a browser started after this
            // point is not detected.
            HashSet<string> processList = ProcessFileNameFinderClass.GetAllRunningProcessFileNames();
            bfp = new MileZa.SDK.BrowserFingerprinting();
            int totalCookiesCleared = 0;
            int tempCookies = 0;

            // The count before clearing is kept in IECookieCount. It is sent as the event value
            // and is the baseline for the difference computed after clearing.
            IECookieCount = midalinHelper.GetIECookieCount();
            gaHelper.EventActionCallout(MileZa.ModelHelper.Constants.GAConfig.Screenview.MyTracks,
                                        MileZa.ModelHelper.Constants.GAConfig.EventCategory.MyTracks,
                                        MileZa.ModelHelper.Constants.GAConfig.EventAction.MyTracks_ClearData,
                                        MileZa.ModelHelper.Constants.GAConfig.EventLabel.Timer,
                                        Convert.ToString(IECookieCount),
                                        GetGACDParameters(BrowsersStatic.IE.ToLower()));
            // Beyond cookies, the list also covers cache, three kinds of history, passwords, form
            // entries and site settings.
            List<BrowserAttribute> CookieAttributes = new List<BrowserAttribute>();
            CookieAttributes.Add(BrowserAttribute.Cache);
            CookieAttributes.Add(BrowserAttribute.HistoryDownloads);
            CookieAttributes.Add(BrowserAttribute.HistorySearchTerms);
            CookieAttributes.Add(BrowserAttribute.HistoryUrls);
            CookieAttributes.Add(BrowserAttribute.Cookies);
            CookieAttributes.Add(BrowserAttribute.Passwords);
            CookieAttributes.Add(BrowserAttribute.SavedFormEntries);
            CookieAttributes.Add(BrowserAttribute.SavedSiteSettings);

            try
            {
                // With the option set to Never, nothing is cleared and the total stays 0, so the
                // bookkeeping below does nothing.
                if (IESchedulerOption != SchedulerOptions.Never)
                {
                    // Nothing is cleared while the browser process is running; a tray balloon
                    // tells the user instead.
                    if (processList.Contains("iexplore.exe"))
                    {
                        MIDALINNotifyMe(Convert.ToString(languageDictionary["TrackOFFCannotClearCookiesWhileIE"]),
                        MileZa.ModelHelper.Constants.ApplicationConst.BrowserAlreadyOpen);
                    }
                    else
                    {
                        bfp.ClearIEHistoryAndStoredData(CookieAttributes);
                        tempCookies = midalinHelper.GetIECookieCount();

                        // The cleared count is before minus after, floored at 0. For example, 120
                        // before and 15 after adds 105, while 10 before and 14 after adds 0.
                        totalCookiesCleared += ((IECookieCount - tempCookies) < 0) ? 0
                            : (IECookieCount - tempCookies);
                        IECookieCount = tempCookies;
                    }
                }
            }
            catch (Exception ex)
            {
                MileZa.ModelHelper.Helper.WriteLogEntries(ex, "MIDALINDashboard => ClearCookiesIE => ScheduleClearCookiesIE");
            }

            // This step has its own try, so it still runs when clearing threw, with whatever total
            // was reached by then.
            try
            {
                // The configKeyHelper field is replaced with a new instance here.
                configKeyHelper = new ConfigKeyHelper();
                int storedTotal = 0;
                string storedTotalText = configKeyHelper.GetAppValue(ConfigKey.TotalCookiesCleared);
                // A missing or non-numeric stored total parses as 0.
                int.TryParse(storedTotalText, out storedTotal);

                // For example, a stored total of 40 with 105 cleared writes 145 and sets
                // TotalCookieCleared to 145. The weekly and today figures each rise by 105 in
                // memory only.
                if (totalCookiesCleared > 0)
                {
                    //update with previous and total as current count.
                    configKeyHelper.Update(ConfigKey.TotalCookiesCleared, Convert.ToString(storedTotal + totalCookiesCleared));
                    // update the same in graph
                    TotalCookieCleared = storedTotal + totalCookiesCleared;
                    CookieClearedByWeek = CookieClearedByWeek + totalCookiesCleared;
                    CookieClearedToday = CookieClearedToday + totalCookiesCleared;
                    RecordCookiesLastCleared();
                    //updating the registry key of uninstall with p_atcd key.
                    var regHandle = Registry.CurrentUser.OpenSubKey(MileZa.ModelHelper.Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true);
                    // When the uninstall key is missing, the p_atcd update is skipped without
                    // error.
                    if (regHandle != null)
                    {
                        int previousCookiesCleared = 0;
                        // p_atcd is read as text and parsed, so a missing or unparsable value
                        // counts as 0 before the new amount is added.
                        int.TryParse(Convert.ToString(regHandle.GetValue("p_atcd")), out previousCookiesCleared);
                        // Passing an int to SetValue stores a DWORD value.
                        regHandle.SetValue("p_atcd", (totalCookiesCleared + previousCookiesCleared));
                        regHandle.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                MileZa.ModelHelper.Helper.WriteLogEntries(ex, "MIDALINDashboard => ClearCookiesIE");
            }
        }

        /// <summary>
        /// This method is used for scheduler.  
        /// </summary>
        private void ClearCookiesEdge(object sender, EventArgs e)
        {
            // Follows the same flow as ClearCookiesIE, with this browser's counts, process name
            // and scheduler option, plus one extra registry write.
            HashSet<string> processList = ProcessFileNameFinderClass.GetAllRunningProcessFileNames();
            bfp = new MileZa.SDK.BrowserFingerprinting();
            int totalCookiesCleared = 0;
            int tempCookies = 0;

            EdgeCookieCount = midalinHelper.GetEdgeCookieCount();
            gaHelper.EventActionCallout(MileZa.ModelHelper.Constants.GAConfig.Screenview.MyTracks,
                                        MileZa.ModelHelper.Constants.GAConfig.EventCategory.MyTracks,
                                        MileZa.ModelHelper.Constants.GAConfig.EventAction.MyTracks_ClearData,
                                        MileZa.ModelHelper.Constants.GAConfig.EventLabel.Timer,
                                        Convert.ToString(EdgeCookieCount),
                                        GetGACDParameters(BrowsersStatic.Edge.ToLower()));
            List<BrowserAttribute> CookieAttributes = new List<BrowserAttribute>();
            CookieAttributes.Add(BrowserAttribute.Cache);
            CookieAttributes.Add(BrowserAttribute.HistoryDownloads);
            CookieAttributes.Add(BrowserAttribute.HistorySearchTerms);
            CookieAttributes.Add(BrowserAttribute.HistoryUrls);
            CookieAttributes.Add(BrowserAttribute.Cookies);
            CookieAttributes.Add(BrowserAttribute.Passwords);
            CookieAttributes.Add(BrowserAttribute.SavedFormEntries);
            CookieAttributes.Add(BrowserAttribute.SavedSiteSettings);

            try
            {
                if (EdgeSchedulerOption != SchedulerOptions.Never)
                {
                    if (processList.Contains("MicrosoftEdge.exe"))
                    {
                        MIDALINNotifyMe(Convert.ToString(languageDictionary["TrackOFFCannotClearCookiesWhileEdge"]),
                        MileZa.ModelHelper.Constants.ApplicationConst.BrowserAlreadyOpen);
                    }
                    else
                    {
                        bfp.ClearEdgeHistoryAndStoredData(CookieAttributes);
                        tempCookies = midalinHelper.GetEdgeCookieCount();

                        // The same floored difference as in ClearCookiesIE; for example, 50 before
                        // and 50 after adds 0.
                        totalCookiesCleared += ((EdgeCookieCount - tempCookies) < 0) ? 0
                            : (EdgeCookieCount - tempCookies);
                        EdgeCookieCount = tempCookies;
                    }
                }
            }
            catch (Exception ex)
            {
                MileZa.ModelHelper.Helper.WriteLogEntries(ex, "MIDALINDashboard => ClearCookiesEdge => ScheduleClearCookiesEdge");
            }

            try
            {
                configKeyHelper = new ConfigKeyHelper();
                int storedTotal = 0;
                string storedTotalText = configKeyHelper.GetAppValue(ConfigKey.TotalCookiesCleared);
                int.TryParse(storedTotalText, out storedTotal);

                if (totalCookiesCleared > 0)
                {
                    //update with previous and total as current count.
                    configKeyHelper.Update(ConfigKey.TotalCookiesCleared, Convert.ToString(storedTotal + totalCookiesCleared));
                    // update the same in graph
                    TotalCookieCleared = storedTotal + totalCookiesCleared;
                    CookieClearedByWeek = CookieClearedByWeek + totalCookiesCleared;
                    CookieClearedToday = CookieClearedToday + totalCookiesCleared;
                    RecordCookiesLastCleared();
                    //updating the registry key of uninstall with p_atcd key.
                    var regHandle = Registry.CurrentUser.OpenSubKey(MileZa.ModelHelper.Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true);
                    if (regHandle != null)
                    {
                        // Missing or unparsable p_atcd counts as 0, the same as in ClearCookiesIE.
                        int previousCookiesCleared = 0;
                        int.TryParse(Convert.ToString(regHandle.GetValue("p_atcd")), out previousCookiesCleared);
                        regHandle.SetValue("p_atcd", (totalCookiesCleared + previousCookiesCleared));
                        regHandle.Close();
                    }
                    // Only the FreeUnlimited version writes the FCCC value, stored as a string
                    // under the same uninstall key.
                    if (MIDALINVersion == EnumHelper.MIDALINVersion.FreeUnlimited)
                    {
                        int fccc = 0;
                        var regHandleFccc = Registry.CurrentUser.OpenSubKey(MileZa.ModelHelper.Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true);
                        // A missing uninstall key skips this write without error.
                        if (regHandleFccc != null)
                        {                            
                            regHandleFccc.SetValue(EnumHelper.MIDALINRegistryEntries.FCCC.ToString(), Convert.ToString(fccc + totalCookiesCleared));
                            regHandleFccc.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged; the in-memory counts may already have been raised when a later registry
                // step throws.
                MileZa.ModelHelper.Helper.WriteLogEntries(ex, "MIDALINDashboard => ClearCookiesEdge");
            }
        }
        #endregion
    }
    #endregion
}
