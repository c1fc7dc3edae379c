/*
 * Fills the dashboard's cookie and browser tabs, and handles install bookkeeping in the current
 * user's registry. For the tabs, background tasks ask a new MIDALINHelper for data, and
 * continuations copy the results into window properties and controls. The cookie-scheduler
 * continuation reads the result of the installation-status task, so that task must stay in scope.
 * The browser tab sets the per-browser section flags before the card builder runs, because the
 * builder reads those flags. The registry methods create the per-user key on first run, store a
 * GUID and install epoch times, and post form data to a reporting address.
 */
using Hardcodet.Wpf.TaskbarNotification;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Helper = MileZa.ModelHelper.Helper;

using MileZa.SDK.Helper;
using MileZa.ModelHelper;
using static MileZa.ModelHelper.Constants;
using MileZa.SDK;
using MileZa.Models;
using System.Xaml;
using System.Windows.Markup;
using SDK = MileZa.SDK;
using EnumHelper = MileZa.ModelHelper.EnumHelper;
using ApplicationConst = MileZa.ModelHelper.Constants.ApplicationConst;
using ConfigKey = MileZa.ModelHelper.Constants.ConfigKey;
using System.Management;


namespace MileZa
{
    /// <summary>
    /// Interaction logic for MIDALINDashboard.xaml
    /// </summary>
    public partial class MIDALINDashboard : Window, IComponentConnector, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts independent background queries and returns true as soon as they are queued, not
        /// when they finish; exceptions inside the tasks are not caught by this method's handler.
        /// </summary>
        private bool LoadCookieRemovalDetails()
        {
            try
            {
                MIDALINHelper midalinHelper = new MIDALINHelper();


                // Only this continuation gets the scheduler of the calling synchronization
                // context, so the checkbox and button changes run where the call came from; the
                // continuations below use the default scheduler.
                Task<BrowserStatus> tskBrowserInstallationStatus = Task.Factory.StartNew<BrowserStatus>(midalinHelper.GetBrowserInstallationStatus).
                                             ContinueWith(prev =>
                                             {

                                                 // Each installed browser gets both its checkbox and
                                                 // its clear-data button enabled, and each browser
                                                 // that is not installed gets both disabled, so the
                                                 // pair always matches.
                                                 if (prev.Result.Chrome)
                                                 {
                                                     ckRmChromeBrowser.IsEnabled = btnClearDataChrome.IsEnabled = true;
                                                 }
                                                 else
                                                 {
                                                     ckRmChromeBrowser.IsEnabled = btnClearDataChrome.IsEnabled = false;
                                                 }
                                                 if (prev.Result.Firefox)
                                                 {
                                                     ckRmFirefoxBrowser.IsEnabled = btnClearDataFirefox.IsEnabled = true;
                                                 }
                                                 else
                                                 {
                                                     ckRmFirefoxBrowser.IsEnabled = btnClearDataFirefox.IsEnabled = false;
                                                 }

                                                 if (prev.Result.Opera)
                                                 {
                                                     ckRmOperaBrowser.IsEnabled = btnClearDataOpera.IsEnabled = true;
                                                 }
                                                 else
                                                 {
                                                     ckRmOperaBrowser.IsEnabled = btnClearDataOpera.IsEnabled = false;
                                                 }
                                                 if (prev.Result.Edge)
                                                 {
                                                     ckRmEdgeBrowser.IsEnabled = btnClearDataEdge.IsEnabled = true;
                                                 }
                                                 else
                                                 {
                                                     ckRmEdgeBrowser.IsEnabled = btnClearDataEdge.IsEnabled = false;
                                                 }
                                                 if (prev.Result.IE)
                                                 {
                                                     ckRmIEBrowser.IsEnabled = btnClearDataIE.IsEnabled = true;
                                                 }
                                                 else
                                                 {
                                                     ckRmIEBrowser.IsEnabled = btnClearDataIE.IsEnabled = false;
                                                 }
                                                 return prev.Result;
                                             }, TaskScheduler.FromCurrentSynchronizationContext());

                // Cookie counts are skipped while the application is launching, and the count
                // properties keep their earlier values.
                if (!IsApplicationLaunch)
                {
                    Task<BrowserCookieCount> tskBrowserCookieCount = Task.Factory.StartNew<BrowserCookieCount>(midalinHelper.GetCookieCount).
                                                ContinueWith(prev =>
                                                {
                                                    ChromeCookieCount = prev.Result.GoogleChrome;
                                                    IECookieCount = prev.Result.InternetExplorer;
                                                    OperaCookieCount = prev.Result.Opera;
                                                    FirefoxCookieCount = prev.Result.MozillaFirefox;
                                                    EdgeCookieCount = prev.Result.MicrosoftEdge;
                                                    return prev.Result;

                                                });
                }


                // A null result from the helper is stored as 0, so the weekly and daily totals
                // never show an empty value.
                Task<int?> tskWeeklyCookiesCleared = Task.Factory.StartNew<int?>(midalinHelper.GetWeeklyCookiesCleared).
                                    ContinueWith(
                                    prev =>
                                    {
                                        CookieClearedByWeek = prev.Result.HasValue ? prev.Result.Value : 0;

                                        return prev.Result;
                                    }
                                    );

                Task<int?> tskCookiesClearedToday = Task.Factory.StartNew<int?>(midalinHelper.GetCookiesClearedToday).
                                   ContinueWith(
                                    prev =>
                                    {
                                        CookieClearedToday = prev.Result.HasValue ? prev.Result.Value : 0;

                                        return prev.Result;
                                    }
                                    );


                // Works out one overall scheduler status from the five per-browser scheduler
                // options combined with which browsers are installed.
                Task<CookieClearScheduler> tskCookieClearScheduler = Task.Factory.StartNew<CookieClearScheduler>(midalinHelper.GetCookieClearSchedulerParam).
                                  ContinueWith(
                                    prev =>
                                    {
                                        // On the FreeLimited version the stored options are not
                                        // read, and the checks below use whatever option values
                                        // the properties already hold.
                                        if (MIDALINVersion != EnumHelper.MIDALINVersion.FreeLimited)
                                        {
                                            CHSchedulerOption = (SchedulerOptions)prev.Result.CookieClearSchedulerCH;
                                            FFSchedulerOption = (SchedulerOptions)prev.Result.CookieClearSchedulerFF;
                                            OperaSchedulerOption = (SchedulerOptions)prev.Result.CookieClearSchedulerOpera;
                                            IESchedulerOption = (SchedulerOptions)prev.Result.CookieClearSchedulerIE;
                                            EdgeSchedulerOption = (SchedulerOptions)prev.Result.CookieClearSchedulerEdge;
                                        }

                                        // Reading Result waits for the installation-status task. A
                                        // browser counts as satisfied when it is not installed or
                                        // its option is EveryHour; for example, with Chrome
                                        // installed on EveryHour and the other four not installed,
                                        // all five flags are true.
                                        bool isIERequired = tskBrowserInstallationStatus.Result.IE ? IESchedulerOption == SchedulerOptions.EveryHour : true;
                                        bool isEdgeRequired = tskBrowserInstallationStatus.Result.Edge ? EdgeSchedulerOption == SchedulerOptions.EveryHour : true;
                                        bool isCHRequired = tskBrowserInstallationStatus.Result.Chrome ? CHSchedulerOption == SchedulerOptions.EveryHour : true;
                                        bool isFFRequired = tskBrowserInstallationStatus.Result.Firefox ? FFSchedulerOption == SchedulerOptions.EveryHour : true;
                                        bool isOperaRequired = tskBrowserInstallationStatus.Result.Opera ? OperaSchedulerOption == SchedulerOptions.EveryHour : true;
                                        bool isDone = false;

                                        // Complete requires all five flags. With Chrome installed
                                        // on Never and Firefox installed on EveryHour, Chrome's
                                        // flag is false, so the status falls through to Partial.
                                        if (isIERequired && isEdgeRequired && isCHRequired && isFFRequired && isOperaRequired)
                                        {
                                            CookieSchedulerStatus = SchedulerStatus.Complete;
                                            isDone = true;
                                        }

                                        // This check runs after the Complete check and overrides
                                        // it. If no browser is installed, every flag is true, but
                                        // when all five options are also Never, the final status
                                        // is Off.
                                        if (CHSchedulerOption == SchedulerOptions.Never && FFSchedulerOption == SchedulerOptions.Never && OperaSchedulerOption == SchedulerOptions.Never && IESchedulerOption == SchedulerOptions.Never && EdgeSchedulerOption == SchedulerOptions.Never)
                                        {
                                            CookieSchedulerStatus = SchedulerStatus.Off;
                                            isDone = true;
                                        }
                                        // Partial covers every mix that is neither Complete nor
                                        // Off.
                                        if (!isDone)
                                            CookieSchedulerStatus = SchedulerStatus.Partial;

                                        return prev.Result;
                                    }
                                    );





                // True here only means the tasks were queued without an exception.
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => LoadCookieRemovalDetails");
                return false;
            }
        }


        /// <summary>
        /// The fromLaunch argument decides whether UpdateBrowsersStatus runs once the installation
        /// status is known.
        /// </summary>
        private bool LoadBrowsersTabDetails(bool fromLaunch)
        {
            try
            {
                MIDALINHelper midalinHelper = new MIDALINHelper();

                // The continuation runs on the default scheduler, and it queues a second
                // background task for the per-browser protection status.
                Task.Factory.StartNew<BrowserStatus>(midalinHelper.GetBrowserInstallationStatus).
                                  ContinueWith(prev =>
                                  {
                                      // If the result is null, the section flags keep their
                                      // earlier values, and the card builder below reads those
                                      // values.
                                      if (prev != null && prev.Result != null)
                                      {
                                          IsChromeBrowserSectionEnabled = prev.Result.Chrome ? true : false;
                                          IsFireFoxBrowserSectionEnabled = prev.Result.Firefox ? true : false;
                                          IsOperaBrowserSectionEnabled = prev.Result.Opera ? true : false;
                                          IsIEBrowserSectionEnabled = prev.Result.IE ? true : false;
                                          IsEdgeBrowserSectionEnabled = prev.Result.Edge ? true : false;
                                      }


                                      Task.Factory.StartNew<BrowserStatus>(midalinHelper.GetBrowsersObfuscationStatus).
                                      ContinueWith(p =>
                                      {
                                          // The card collection is rebuilt on the window's
                                          // dispatcher thread, because the call is made from a
                                          // background continuation.
                                          this.Dispatcher.Invoke(new Action(() =>
                                          {
                                              InitializeBrowserObfuscationCard(p.Result);

                                          }));
                                          return prev.Result;
                                      });



                                      // During launch the status update is skipped; at other times
                                      // it receives the same installation status used for the
                                      // section flags.
                                      if (!fromLaunch)
                                          UpdateBrowsersStatus(prev.Result);

                                      return prev.Result;
                                  });

                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => LoadBrowsersTabDetails");
                return false;
            }

        }

        /// <summary>
        /// Builds one card for each browser whose section flag is set, then pads the collection
        /// with empty cards. The IsProtected value of each card comes from the matching field of
        /// the status argument.
        /// </summary>
        private void InitializeBrowserObfuscationCard(BrowserStatus obfuscationStatus)
        {
            try
            {
                // Each call replaces the whole collection instead of clearing it. Cards are added
                // in the order IE, Chrome, Opera, Edge, Firefox.
                ObfuscationCard = new ObservableCollection<ObfuscationCardModel>();

                if (IsIEBrowserSectionEnabled)
                {
                    // The Version comes from the first BrowserVersion entry with a matching key;
                    // when there is none, FirstOrDefault gives the default pair, so Version takes
                    // the default of the pair's Value type.
                    ObfuscationCard.Add(new ObfuscationCardModel()
                    {
                        Icon = FontAwesome.WPF.FontAwesomeIcon.InternetExplorer,
                        Name = Convert.ToString(languageDictionary["InternetExplorer"]),
                        Installed = true,
                        IsProtected = obfuscationStatus.IE,
                        Type = AllowedBrowsers.InternetExplorer,
                        Version = BrowserVersion.FirstOrDefault(f => f.Key == AllowedBrowsers.InternetExplorer).Value
                    });
                }
                if (IsChromeBrowserSectionEnabled)
                {
                    ObfuscationCard.Add(new ObfuscationCardModel()
                    {
                        Icon = FontAwesome.WPF.FontAwesomeIcon.Chrome,
                        Name = Convert.ToString(languageDictionary["GoogleChrome"]),
                        Installed = true,
                        IsProtected = obfuscationStatus.Chrome,
                        Type = AllowedBrowsers.GoogleChrome,
                        Version = BrowserVersion.FirstOrDefault(f => f.Key == AllowedBrowsers.GoogleChrome).Value
                    });
                }
                if (IsOperaBrowserSectionEnabled)
                {
                    ObfuscationCard.Add(new ObfuscationCardModel()
                    {
                        Icon = FontAwesome.WPF.FontAwesomeIcon.Opera,
                        Name = Convert.ToString(languageDictionary["Opera"]),
                        Installed = true,
                        IsProtected = obfuscationStatus.Opera,
                        Type = AllowedBrowsers.Opera,
                        Version = BrowserVersion.FirstOrDefault(f => f.Key == AllowedBrowsers.Opera).Value
                    });
                }
                if (IsEdgeBrowserSectionEnabled)
                {
                    ObfuscationCard.Add(new ObfuscationCardModel()
                    {
                        Icon = FontAwesome.WPF.FontAwesomeIcon.EdgeBrowser,
                        Name = Convert.ToString(languageDictionary["MicrosoftEdge"]),
                        Installed = true,
                        IsProtected = obfuscationStatus.Edge,
                        Type = AllowedBrowsers.MicrosoftEdge,
                        Version = BrowserVersion.FirstOrDefault(f => f.Key == AllowedBrowsers.MicrosoftEdge).Value
                    });
                }
                if (IsFireFoxBrowserSectionEnabled)
                {
                    ObfuscationCard.Add(new ObfuscationCardModel()
                    {
                        Icon = FontAwesome.WPF.FontAwesomeIcon.Firefox,
                        Name = Convert.ToString(languageDictionary["MozillaFirefox"]),
                        Installed = true,
                        IsProtected = obfuscationStatus.Firefox,
                        Type = AllowedBrowsers.MozillaFirefox,
                        Version = BrowserVersion.FirstOrDefault(f => f.Key == AllowedBrowsers.MozillaFirefox).Value
                    });
                }


                // Pads the collection to six entries with cards marked not installed. With three
                // browsers enabled, three placeholders are added. Only five browsers can be added
                // above, so at least one placeholder is always present.
                for (int i = ObfuscationCard.Count; i < 6; i++)
                {
                    ObfuscationCard.Add(new ObfuscationCardModel()
                    {
                        Installed = false
                    });
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => InitializeBrowserObfuscationCard");
            }
        }

        /// <summary>
        /// Returns a new GUID in its default hyphenated form, upper-cased, which is 36 characters;
        /// if that fails, it returns an empty string and logs the error.
        /// </summary>
        public static string GetRandomString()
        {
            string GeneratedString = string.Empty;
            try
            {
                GeneratedString = Guid.NewGuid().ToString().ToUpper();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => GetRandomString");
            }
            return GeneratedString;
        }



        /// <summary>
        /// Returns the DisplayVersion value of the key from RegistryHelper.InitializeRegistry, or
        /// an empty string when that key is null or an exception is logged.
        /// </summary>
        public string GetProductVersion()
        {
            string productVersion = "";
            try
            {
                var midalinBuildNumber = "";
                Microsoft.Win32.RegistryKey midalinKey = MileZa.SDK.Helper.RegistryHelper.InitializeRegistry();
                if (midalinKey != null)
                {
                    Dictionary<string, string> dicData = new Dictionary<string, string>()
	                {
		                { "DisplayVersion", "" }
	                };
                    // ReadRegistryKey fills the dictionary in place, so the DisplayVersion entry
                    // must exist beforehand with a blank default for the lookup on the next line.
                    midalinRegistryHelper.ReadRegistryKey(ref dicData, midalinKey);
                    midalinBuildNumber = Convert.ToString(dicData["DisplayVersion"]);
                    midalinKey.Close();
                }

                productVersion = midalinBuildNumber;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => GetProductVersion");
            }
            return productVersion;
        }

        /// <summary>
        /// Runs the first-run steps only when the per-user key does not exist yet. Once it has
        /// created the key, later calls just open it and close it again.
        /// </summary>
        public void SetFirstTimestamp()
        {
            try
            {
                // The key is opened read-only, because values are written only through the new key
                // that CreateSubKey returns.
                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallMIDALINTimeVersionPath);
                string timeNow = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:zzz");
                string guid = GetRandomString();
                string userEmail = configKeyHelper.GetAppValue("UserEmail");
                // All registry values are written before the event callout and the upload. If the
                // upload throws, the values are kept, so the next call finds the key and does not
                // report again.
                if (key == null)
                {
                    string productVersion = GetProductVersion();
                    // The key from CreateSubKey replaces the null reference, so the Close call at
                    // the end closes the new key.
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryPath.UninstallMIDALINTimeVersionPath);
                    key.SetValue("CalriVo", timeNow);
                    key.SetValue("GUID", guid);
                    var dicCustomParam = GetGACDParameters(string.Empty, string.Empty);
                    dicCustomParam.Add("cm1", "1");
                    gaHelper.EventActionCallout(GAConfig.Screenview.WelcomeScreen, GAConfig.EventCategory.Installation, productVersion,
                        string.Empty, string.Empty, dicCustomParam);
                    key.SetValue("ActNowSeen", "0");
                    key.SetValue("TrackingAttempts", "0");

                    // The report address comes from AddressSetting with a fallback. The body is
                    // form-encoded: the time, version and email are escaped, while the GUID is
                    // sent as it is.
                    string url = AddressSetting("MILEZA_REPORT_URI", "https://127.0.0.1") + "/reportfirstrun.php";
                    string result = "";
                    string data = "InstallDate=" + Uri.EscapeDataString(timeNow) + "&Version=" + Uri.EscapeDataString(productVersion) + "&Location=Elite-18" + "&GUID=" + guid + "&Email=" + Uri.EscapeDataString(userEmail);
                    using (WebClient client = new WebClient())
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                        result = client.UploadString(url, data);
                    }

                }
                // This line runs in both branches, closing either the opened key or the newly
                // created one.
                key.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => SetFirstTimestamp");
            }
        }

        /// <summary>
        /// This function sets first time stamp if not set already.
        /// epochAtInstall should present always after setting initially.
        /// </summary>
        public void SetATPFirstTimeStamp()
        {
            // The key is opened writable and created if it is missing, so both writes below act on
            // the same handle.
            try
            {
                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallMIDALINTimeVersionPath, true);
                if (key == null)
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryPath.UninstallMIDALINTimeVersionPath);
                // A missing GUID marks a first run for this method. It then stores a new GUID and
                // the current epoch time, and raises the installation event with the key's
                // app_version value.
                if (key != null && key.GetValue("GUID") == null)
                {
                    key.SetValue("GUID", GetRandomString());
                    key.SetValue(IPMConfig.epochAtInstall, midalinHelper.GetCurrentEpochTime()); // Current epoch time
                    var dicCustomParam = GetGACDParameters(string.Empty, string.Empty);
                    dicCustomParam.Add("cm1", "1");
                    gaHelper.EventActionCallout(GAConfig.Screenview.WelcomeScreen, GAConfig.EventCategory.Installation, Convert.ToString(key.GetValue("app_version")),
                        string.Empty, string.Empty, dicCustomParam);
                }

                // Not migrated IPM values
                if (key != null && key.GetValue(IPMConfig.epochAtInstall) == null)
                {
                    // When a GUID already exists but no install epoch was stored, the epoch is
                    // derived from a recorded install date instead of the current time.
                    UpdateEpochAtInstallForGuidExists(key);
                }
                key?.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => SetATPFirstTimeStamp");
            }
        }

        /// <summary>
        /// Derives the install epoch from a stored install date and schedules the next
        /// epochForNextIPM at the current UTC time plus IPMConfig.LaunchWait seconds; when no date
        /// is found, nothing is written.
        /// </summary>
        public void UpdateEpochAtInstallForGuidExists(Microsoft.Win32.RegistryKey key)
        {
            try
            {
                string midalinInstalledDate = Convert.ToString(key.GetValue("midalinInstalledDate"));
                // When the date is missing from this key, it is looked up in the key from
                // RegistryHelper.InitializeRegistry, first as CalriVoInstalledDate and then as
                // InstallDate.
                if (string.IsNullOrWhiteSpace(midalinInstalledDate))
                {
                    var midalinKey = MileZa.SDK.Helper.RegistryHelper.InitializeRegistry();
                    midalinInstalledDate = Convert.ToString(midalinKey?.GetValue("CalriVoInstalledDate"));
                    // Convert.ToString turns a missing value into an empty string, so the blank
                    // check picks the InstallDate fallback.
                    midalinInstalledDate = string.IsNullOrWhiteSpace(midalinInstalledDate)
                        ? Convert.ToString(midalinKey?.GetValue("InstallDate"))
                        : midalinInstalledDate;
                    midalinKey?.Close();
                }

                if (!string.IsNullOrWhiteSpace(midalinInstalledDate))
                {
                    try
                    {
                        // The first attempt expects exactly eight digits in yyyyMMdd order. Any
                        // other text throws and moves on to the next attempt.
                        DateTime dateTime = DateTime.ParseExact(midalinInstalledDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                        DateTime utcDateTime = TimeZoneInfo.ConvertTimeToUtc(dateTime, TimeZoneInfo.Local);
                        // The local midnight of the install day is converted to UTC and stored as
                        // seconds since the Unix epoch, including any fractional part.
                        key.SetValue(IPMConfig.epochAtInstall, (utcDateTime - new DateTime(1970, 1, 1)).TotalSeconds);
                        // The next-run time is truncated to whole seconds by the int cast, while
                        // the install epoch above keeps fractions.
                        key.SetValue(IPMConfig.epochForNextIPM, (int)((DateTime.UtcNow.AddSeconds(IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds));
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // Second attempt: the ToLocalDateTime extension parses the text, and
                            // its result goes through the same UTC and epoch steps.
                            DateTime dateTime = midalinInstalledDate.ToLocalDateTime();
                            DateTime utcDateTime = TimeZoneInfo.ConvertTimeToUtc(dateTime, TimeZoneInfo.Local);
                            key.SetValue(IPMConfig.epochAtInstall, (utcDateTime - new DateTime(1970, 1, 1)).TotalSeconds);
                            key.SetValue(IPMConfig.epochForNextIPM, (int)((DateTime.UtcNow.AddSeconds(IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds));
                        }
                        catch (Exception)
                        {
                            // Last resort when both parses fail: the install epoch becomes the
                            // current UTC time, so a value is still written.
                            key.SetValue(IPMConfig.epochAtInstall, (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
                            key.SetValue(IPMConfig.epochForNextIPM, (int)((DateTime.UtcNow.AddSeconds(IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateEpochAtInstallForGuidExists");
            }
        }

        /// <summary>
        /// Posts the stored GUID and the configured email to the report address. If the key or its
        /// GUID value is missing, the null access throws, the handler logs it, and nothing is sent.
        /// </summary>
        public void GUIDEmailCallout()
        {
            try
            {
                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallMIDALINTimeVersionPath);
                string userEmail = configKeyHelper.GetAppValue("UserEmail");
                // The key is opened read-only, since this method only reads the GUID.
                string guid = key.GetValue("GUID").ToString();
                string url = AddressSetting("MILEZA_REPORT_URI", "https://127.0.0.1") + "/reportrevwire.php";
                string result = "";
                string data = "GUID=" + guid + "&Email=" + Uri.EscapeDataString(userEmail);
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    result = client.UploadString(url, data);
                }

                key.Close();

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => GUIDEmailCallout");
            }
        }

        /// <summary>
        /// Returns the browser settings to their defaults, stops the filter and helper services,
        /// and halts every timer. Because everything runs inside one try block, an exception at any
        /// step skips all the steps after it.
        /// </summary>
        public void Restore()
        {

            try
            {
                // A new BrowserFingerprinting instance replaces any earlier one in bfp before the
                // per-browser restore calls.
                bfp = new BrowserFingerprinting();
                bfp.FontsRestoreToDefault();
                bfp.ChromeRestoreToDefault();
                bfp.IERestoreToDefault();
                bfp.FirefoxRestoreToDefault();
                bfp.EdgeRestoreToDefault();
                bfp.OperaRestoreToDefault();
                bfp.StopMIDALINFilter();

                // These two stop calls run after the restores and the filter stop, and before the
                // timers are stopped.
                StopEleckey();
                StopUpdateShield();

                // Each timer is stopped only if it was created; timers that were never created are
                // skipped.
                if (dTSettings != null)
                {
                    dTSettings.Stop();
                }
                if (dTSettingsNF != null)
                {
                    dTSettingsNF.Stop();
                }
                if (dtClearCookieSchedulerIE != null)
                {
                    dtClearCookieSchedulerIE.Stop();
                }
                if (dtClearCookieSchedulerEdge != null)
                {
                    dtClearCookieSchedulerEdge.Stop();
                }
                if (dtClearCookieSchedulerOpera != null)
                {
                    dtClearCookieSchedulerOpera.Stop();
                }
                if (dtClearCookieSchedulerCH != null)
                {
                    dtClearCookieSchedulerCH.Stop();
                }
                if (dtClearCookieSchedulerFF != null)
                {
                    dtClearCookieSchedulerFF.Stop();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => Restore");
            }


        }

        /// <summary>
        /// Call once: each call attaches another Tick handler to the same timer, so a second call
        /// would show the balloon twice per tick.
        /// </summary>
        public void StartExpiredBalloon()
        {
            try
            {
                dTExpiredBalloonPop.Tick += new EventHandler(dTExpiredBalloon_Pop);
                // A TimeSpan of 180 minutes normalizes to three hours, so the warning repeats
                // every three hours while the timer runs.
                dTExpiredBalloonPop.Interval = new TimeSpan(0, 180, 0);
                dTExpiredBalloonPop.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => StartExpiredBalloon");
            }
        }

        /// <summary>
        /// Each tick shows the localized privacy-at-risk text as a warning balloon through
        /// MIDALINNotifyMe.
        /// </summary>
        private void dTExpiredBalloon_Pop(object sender, EventArgs e)
        {
            try
            {
                MIDALINNotifyMe(Convert.ToString(languageDictionary["YOURPRIVACYMAYBEATRISK"]), ApplicationConst.PrivacyAtRisk, BalloonIcon.Warning);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => dTExpiredBalloon_Pop");
            }
        }

        /// <summary>
        /// Reads the installed version and install date from the key returned by
        /// InitializeRegistry, then sets lastUpdated, thisVersion and nextVersion.
        /// </summary>
        public void MSIInfoCheck()
        {
            try
            {
                string mainVersion = "";
                Microsoft.Win32.RegistryKey midalinKey = SDK.Helper.RegistryHelper.InitializeRegistry();
                DateTime dateinstalled;
                // A new DateTime equals DateTime.MinValue, which the check further down treats as
                // no known install date.
                dateinstalled = new DateTime();

                if (midalinKey != null)
                {
                    Dictionary<string, string> dicData = new Dictionary<string, string>()
	                {
		                { "DisplayVersion", "" },
                        {"InstallDate", ""}
	                };
                    midalinRegistryHelper.ReadRegistryKey(ref dicData, midalinKey);
                    midalinKey.Close();
                    var midalinDateinstalled = dicData["InstallDate"].ToString();
                    var midalinBuildNumber = Convert.ToString(dicData["DisplayVersion"]);


                    if (midalinDateinstalled != null)
                    {
                        // InstallDate must be in yyyyMMdd form; any other value, including an
                        // empty one, throws here and the handler below logs it, leaving all three
                        // fields unchanged.
                        var tempDate = DateTime.ParseExact(midalinDateinstalled.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
                        if (tempDate != DateTime.MinValue)
                        {
                            dateinstalled = tempDate;
                        }
                    }

                    mainVersion = midalinBuildNumber;
                }


                // When the key is missing, dateinstalled stays MinValue and lastUpdated is cleared
                // instead of asking the helper for a status.
                if (dateinstalled == DateTime.MinValue)
                    lastUpdated = "";
                else
                    lastUpdated = midalinHelper.GetLastUpdatedStatus(dateinstalled);

                // Both version fields are set to the installed version only when one was read;
                // otherwise they keep their earlier values.
                if (mainVersion != "")
                {
                    thisVersion = mainVersion;
                    nextVersion = mainVersion;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => MSIInfoCheck");
            }
        }

        /// <summary>
        /// Runs the text through cmd.exe /c with no window and blocks the caller until the command
        /// exits. The exit code and output are not returned.
        /// </summary>
        private static void ExecuteCommand(string command)
        {
            try
            {
                var processInfo = new ProcessStartInfo("cmd.exe", "/c " + command);
                processInfo.CreateNoWindow = true;
                processInfo.UseShellExecute = false;
                processInfo.RedirectStandardError = true;
                processInfo.RedirectStandardOutput = true;

                var process = Process.Start(processInfo);
                // Both redirected streams are drained as they fill, so a long output cannot block the command.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                process.WaitForExit();
                process.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => ExecuteCommand");
            }
        }

        /// <summary>
        /// Loads ActivationCode from the per-user key, creating the key if needed, and copies the
        /// code into the app config only when the config holds no key yet.
        /// </summary>
        private void CheckActivationKeyInRegistry()
        {
            try
            {
                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallMIDALINTimeVersionPath, true);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryPath.UninstallMIDALINTimeVersionPath);
                }
                // Convert.ToString turns a missing value into an empty string, so ActivationCode
                // is never null here.
                ActivationCode = Convert.ToString(key.GetValue("ActivationKey"));
                key?.Close();
                // The config counts as empty only when it holds the literal text "null"; a blank
                // registry value never overwrites it.
                if (configKeyHelper.GetAppValue(ConfigKey.ActivationKey) == "null" && !string.IsNullOrWhiteSpace(ActivationCode))
                {
                    configKeyHelper.Update(ConfigKey.ActivationKey, ActivationCode);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINDashboard => CheckActivationKeyInRegistry");
            }
        }

    }


}
