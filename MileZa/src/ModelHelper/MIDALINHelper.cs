/*
 * Gathers the desktop app's support routines around one key/value config store (ConfigKeyHelper),
 * the per-user and machine registry, and the browsers installed on the machine. At startup
 * EnsureDBEntries and EnsureRegEntries seed default values. Licensing then runs from
 * ProcessActivationKeyFromRegistry into GetLicenseVersion, which reads epoch values from the
 * registry, asks the product-status service, and writes the derived tier and status codes back.
 * IncrementTrackingAttemptCount adds to the blocked-tracking counters and ResetTrackingAttempt
 * rolls them over; the dashboard reads them back along with cookie counts and a privacy score.
 * Browser helpers detect, launch and kill browsers and count their cookie stores, sharing the bfp
 * and configKeyHelper fields, which many methods replace with fresh instances first.
 */
using Lanrarix;
using Ekc;
using MyLibrary.Helpers;
using SHDocVw;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using MileZa.Models;
using MileZa.SDK;
using MileZa.SDK.Helper;
using MileZa.SDK.Model;
using Microsoft.Win32;

namespace MileZa.ModelHelper
{
    public partial class MIDALINHelper
    {
        /// <summary>
        /// Shared handle to the app's key/value config. Most methods assign a new ConfigKeyHelper
        /// before using it, so reads reflect a fresh instance. GetVerifiedInstallDate and
        /// GetFingerprintStatusforBrowsers use whichever instance is current when they run.
        /// </summary>
        private ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        /// <summary>
        /// Browser detection and extension helper. GetExtensionBrowserInstallationStatus,
        /// IsExtensionInstalledForBrowser, IsBrowserExtensionEnabled and GetTopFiveTrackingWebsites
        /// each replace it. GetBrowserInstallationStatus and LaunchBrowserForSearch reuse whatever
        /// instance was stored last.
        /// </summary>
        private BrowserFingerprinting bfp = new BrowserFingerprinting();
        /// <summary>
        /// Source of the stored activity entries that ClearOldEllaLioEntries trims on a background
        /// task.
        /// </summary>
        private MIDALINEntriesHelper entriesHelper = new MIDALINEntriesHelper();
        private System.Windows.Threading.DispatcherTimer dTSettings = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Type.Missing, passed by ref for the optional COM arguments of Navigate2 in the two
        /// static Internet Explorer helpers; it is static because those helpers are static.
        /// </summary>
        private static object missing = Type.Missing;

        ///<summary>
        /// To findout the windows with window handle.
        ///</summary>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// Win32 SendMessage, which blocks the caller until the target window's procedure has
        /// handled the message. TriggerIPM uses it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        /// <summary>
        /// Update the values in config file which are newly added into the file.
        /// </summary>
        public void EnsureDBEntries()
        {
            // Every block below follows one pattern: read the key, and only if it reads back
            // empty, try Update with the default. If the value is still empty afterwards, the key
            // is treated as absent and Insert adds it. Non-empty values are never touched, so
            // calling this at every start keeps user choices. All blocks share this one try, so an
            // exception stops the blocks after it.
            try
            {
                // A fresh helper, so the reads below see the config store's current state rather
                // than whatever the field held before.
                configKeyHelper = new ConfigKeyHelper();

                //Reset the UAInterceptStatus of browsers
                configKeyHelper.ResetUAInterceptForBrowsers();

                //update fingerprinting font paths.
                configKeyHelper.Update(Constants.ConfigKey.FontPath, "\\Resources\\Fonts");

                // Unlike the keyed defaults below, both resource paths are rewritten on every
                // call, whatever they held before. The stored values are relative paths that begin
                // with a backslash.
                configKeyHelper.Update(Constants.ConfigKey.FFPluginPath, "\\Resources\\Plugins");

                // The callout flags for the three license tiers default to the text "false". The
                // same read, Update, re-read, Insert sequence repeats for every key that follows.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.FreeCalloutSuccess) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.FreeCalloutSuccess, "false");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.FreeCalloutSuccess) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.FreeCalloutSuccess, "false");
                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.BasicCalloutSuccess) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.BasicCalloutSuccess, "false");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.BasicCalloutSuccess) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.BasicCalloutSuccess, "false");
                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.EliteCalloutSuccess) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.EliteCalloutSuccess, "false");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.EliteCalloutSuccess) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.EliteCalloutSuccess, "false");
                    }
                }


                if (configKeyHelper.GetAppValue("SeeTrackingAttempts") == "")
                {
                    configKeyHelper.Update("SeeTrackingAttempts", "false");

                    if (configKeyHelper.GetAppValue("SeeTrackingAttempts") == "")
                    {
                        configKeyHelper.Insert("SeeTrackingAttempts", "false"); //we initially hide the details of Tracking Attempts
                    }
                }

                if (configKeyHelper.GetAppValue("GlobalFGChangesOPERA") == "")
                {
                    configKeyHelper.Update("GlobalFGChangesOPERA", "false");

                    if (configKeyHelper.GetAppValue("GlobalFGChangesOPERA") == "")
                    {
                        configKeyHelper.Insert("GlobalFGChangesOPERA", "false"); //we initially hide Global Fingerprinting Changes status of opera.
                    }
                }


                if (configKeyHelper.GetAppValue("GlobalFGChangesEDGE") == "")
                {
                    configKeyHelper.Update("GlobalFGChangesEDGE", "false");

                    if (configKeyHelper.GetAppValue("GlobalFGChangesEDGE") == "")
                    {
                        configKeyHelper.Insert("GlobalFGChangesEDGE", "false"); //we initially hide Global Fingerprinting Changes status of Edge browser.
                    }
                }

                // The two writes use different defaults. Update tries "false", but when the key
                // has to be inserted it is seeded with "Never". GetCookieLastCleared and
                // GetBrowsingDataCleared treat that text specially, in any letter case.
                if (configKeyHelper.GetAppValue("CookiesLastCleared") == "")
                {
                    configKeyHelper.Update("CookiesLastCleared", "false");

                    if (configKeyHelper.GetAppValue("CookiesLastCleared") == "")
                    {
                        configKeyHelper.Insert("CookiesLastCleared", "Never"); //we initially display never
                    }
                }
                if (configKeyHelper.GetAppValue("MinimizedAtStart") == "")
                {
                    configKeyHelper.Update("MinimizedAtStart", "True");

                    if (configKeyHelper.GetAppValue("MinimizedAtStart") == "")
                    {
                        configKeyHelper.Insert("MinimizedAtStart", "True"); //we initially minimized the app at start.
                    }
                }

                if (configKeyHelper.GetAppValue("HasSeenHowTo") == "")
                {
                    configKeyHelper.Update("HasSeenHowTo", "True");

                    if (configKeyHelper.GetAppValue("HasSeenHowTo") == "")
                    {
                        configKeyHelper.Insert("HasSeenHowTo", "True"); //we initially displayed how to window

                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.StartMIDALINAtBoot) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.StartMIDALINAtBoot, "True");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.StartMIDALINAtBoot) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.StartMIDALINAtBoot, "True"); //we initially make the Midalin start at boot

                    }
                }

                if (configKeyHelper.GetAppValue("sent30DayEmail") == "")
                {
                    configKeyHelper.Update("sent30DayEmail", "True");  //for old customer we reset this email

                    if (configKeyHelper.GetAppValue("sent30DayEmail") == "")
                    {
                        configKeyHelper.Insert("sent30DayEmail", "True");

                    }
                }

                if (configKeyHelper.GetAppValue("isEllaLioElite") == "")
                {
                    configKeyHelper.Update("isEllaLioElite", "false");

                    if (configKeyHelper.GetAppValue("isEllaLioElite") == "")
                    {
                        configKeyHelper.Insert("isEllaLioElite", "false");

                    }
                }

                // Scheduled clearing starts disabled. EnableCookieClearingScheduler and
                // DisableCookieClearingScheduler toggle this same key later.
                if (configKeyHelper.GetAppValue("EnabledSchedCookieClearing") == "")
                {
                    configKeyHelper.Update("EnabledSchedCookieClearing", "false");

                    if (configKeyHelper.GetAppValue("EnabledSchedCookieClearing") == "")
                    {
                        configKeyHelper.Insert("EnabledSchedCookieClearing", "false");

                    }
                }

                // Blocked-attempt counters start at "0". IncrementTrackingAttemptCount parses them
                // with int.TryParse and adds one, and ResetTrackingAttempt zeroes them per period.
                // In this class, the Yesterday counter is written only by ResetTrackingAttempt,
                // which copies Today into it.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Total) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Total, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Total) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsBlocked_Total, "0");

                    }
                }



                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Year) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Year, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Year) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsBlocked_Year, "0");

                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Month) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Month, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Month) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsBlocked_Month, "0");

                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Week) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Week, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Week) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsBlocked_Week, "0");

                    }
                }
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Yesterday) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Yesterday, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Yesterday) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsBlocked_Yesterday, "0");

                    }
                }
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Today) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Today, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Today) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsBlocked_Today, "0");

                    }
                }

                // Clear timestamps start at the current local time in DateTime.ToString's
                // culture-dependent default format. ResetTrackingAttempt parses them back with
                // ToLocalDateTime and compares them with now. Seeding them with now means no
                // counter rolls over on the first run.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Year) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Year, DateTime.Now.ToString());

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Year) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsCleared_Year, DateTime.Now.ToString());

                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Month) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Month, DateTime.Now.ToString());

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Month) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsCleared_Month, DateTime.Now.ToString());

                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Week) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Week, DateTime.Now.ToString());

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Week) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsCleared_Week, DateTime.Now.ToString());

                    }
                }
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Today) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Today, DateTime.Now.ToString());

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Today) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsCleared_Today, DateTime.Now.ToString());

                    }
                }
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TotalCookiesCleared) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TotalCookiesCleared, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TotalCookiesCleared) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TotalCookiesCleared, "0");

                    }
                }

                // The activation key defaults to the literal text "null", not an empty value.
                // GetLicenseVersion refuses the Basic tier when the key passed to it is blank or
                // equals "null" in any letter case, so this default counts as no key.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.ActivationKey) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.ActivationKey, "null");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.ActivationKey) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.ActivationKey, "null");

                    }
                }

                // Per-browser cookie clearing intervals are stored as hour counts in text. "0"
                // means no schedule, which GetCookieSchedulerScore maps to its highest penalty of
                // 6. GetPrivacyScore also checks whether all five are "0".
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalIE) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalIE, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalIE) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearIntervalIE, "0");

                    }
                }
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalEdge) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalEdge, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalEdge) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearIntervalEdge, "0");

                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalCH) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalCH, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalCH) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearIntervalCH, "0");

                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalFF) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalFF, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalFF) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearIntervalFF, "0");

                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalOpera) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalOpera, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalOpera) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearIntervalOpera, "0");

                    }
                }


                // Weekly cookie clear count. ResetTrackingAttempt zeroes it when a new week
                // starts, and GetWeeklyCookiesCleared reports 0 as null.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearedByWeek) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearedByWeek, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearedByWeek) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearedByWeek, "0");

                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.IsSaveMySetting) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.IsSaveMySetting, "false");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.IsSaveMySetting) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.IsSaveMySetting, "false");

                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.ClearDataSelectionSetting) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.ClearDataSelectionSetting, "null");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.ClearDataSelectionSetting) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.ClearDataSelectionSetting, "null");

                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.LastShownTrackingActivityID) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.LastShownTrackingActivityID, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.LastShownTrackingActivityID) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.LastShownTrackingActivityID, "0");

                    }
                }

                // Convert.ToString on an enum value yields the member's name, so the stored
                // default is the name EveryOneAttempt, not its number.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptInterval) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptInterval, Convert.ToString(TrackingAttemptFrequency.EveryOneAttempt));

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptInterval) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptInterval, Convert.ToString(TrackingAttemptFrequency.EveryOneAttempt));

                    }
                }

                // The install date is stored as yyyyMMdd. GetVerifiedInstallDate parses it with
                // exactly this format and the invariant culture, so any other format makes the
                // trial calculation use its catch value instead.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.InstallDate) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.InstallDate, DateTime.Now.ToString("yyyyMMdd"));

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.InstallDate) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.InstallDate, DateTime.Now.ToString("yyyyMMdd"));
                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearedToday) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearedToday, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearedToday) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearedToday, "0");
                    }
                }
                // These two switches default to "true", unlike most flags above.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.EnableDigitalFingerprintObfuscation) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.EnableDigitalFingerprintObfuscation, "true");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.EnableDigitalFingerprintObfuscation) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.EnableDigitalFingerprintObfuscation, "true");
                    }
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.NotifyAboutSoftwareUpdates) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.NotifyAboutSoftwareUpdates, "true");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.NotifyAboutSoftwareUpdates) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.NotifyAboutSoftwareUpdates, "true");
                    }
                }
                // LastTrackingCheck defaults to the text "null", like ActivationKey and
                // ClearDataSelectionSetting above.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.LastTrackingCheck) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.LastTrackingCheck, "null");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.LastTrackingCheck) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.LastTrackingCheck, "null");
                    }
                }

                // Stamps today's date as yyyyMMdd, but only when the key is first created; later
                // runs keep the first stamp.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.ActivatedLastUpdatedOn) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.ActivatedLastUpdatedOn, System.DateTime.Now.ToString("yyyyMMdd"));

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.ActivatedLastUpdatedOn) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.ActivatedLastUpdatedOn, System.DateTime.Now.ToString("yyyyMMdd"));
                    }
                }

            }
            catch (Exception ex)
            {
                // Logged and swallowed. A failure part way leaves the earlier keys written and the
                // later ones unseeded until the next call.
                Helper.WriteLogEntries(ex, "MIDALINHelper => EnsureDBEntries");
            }

        }

        /// <summary>
        /// Update the values in registry file which are newly added into the file.
        /// </summary>

        internal void EnsureRegEntries()
        {
            // Seeds the per-user registry values that GetLicenseVersion and related code read.
            // Each value is written only when absent, so existing values survive repeated calls.
            try
            {
                // Opened writable because values may be set. If the key does not exist yet it is
                // created, and CreateSubKey also returns a writable key, so both paths reach the
                // same code below.
                RegistryKey versionKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true);
                if (versionKey == null) versionKey = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath);

                if (versionKey != null)
                {
                    // Numeric defaults are written as int 0, which the registry stores as DWORD
                    // values. p_acp is the only string default, and epochSinceUILastUsed starts at
                    // the current time instead of 0.
                    if (versionKey.GetValue(Constants.IPMConfig.epochAtLicenseDisabled) == null) versionKey.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, 0);
                    if (versionKey.GetValue("p_atcd") == null) versionKey.SetValue("p_atcd", 0);
                    if (versionKey.GetValue("p_atfpc") == null) versionKey.SetValue("p_atfpc", 0);
                    if (versionKey.GetValue("p_atlex") == null) versionKey.SetValue("p_atlex", 0);
                    if (versionKey.GetValue("p_atlst") == null) versionKey.SetValue("p_atlst", 0);
                    if (versionKey.GetValue("p_atlt") == null) versionKey.SetValue("p_atlt", 0);
                    if (versionKey.GetValue("p_atps") == null) versionKey.SetValue("p_atps", 0);
                    if (versionKey.GetValue("p_atta") == null) versionKey.SetValue("p_atta", 0);
                    if (versionKey.GetValue("p_attd") == null) versionKey.SetValue("p_attd", 0);
                    if (versionKey.GetValue("p_attcd") == null) versionKey.SetValue("p_attcd", 0);
                    if (versionKey.GetValue("p_tos") == null) versionKey.SetValue("p_tos", 0);
                    if (versionKey.GetValue("p_atacc") == null) versionKey.SetValue("p_atacc", 0);
                    if (versionKey.GetValue("p_acp") == null) versionKey.SetValue("p_acp", string.Empty);
                    // GetCurrentEpochTime returns a double holding whole seconds, and
                    // Convert.ToInt32 narrows it to fit a DWORD value.
                    if (versionKey.GetValue("epochSinceUILastUsed") == null) versionKey.SetValue("epochSinceUILastUsed", Convert.ToInt32(GetCurrentEpochTime()));
                    versionKey.Close();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => EnsureRegEntries");
            }
        }

        /// <summary>
        /// To Retrieve current Epoch time.
        /// </summary>
        /// <returns>Epoch time.</returns>
        public double GetCurrentEpochTime()
        {
            // Seconds since the Unix epoch, measured from UtcNow. The int cast drops the
            // fractional part, so two calls within the same second return the same value, and the
            // result fits EnsureRegEntries' Convert.ToInt32.
            try
            {
                TimeSpan span = (DateTime.UtcNow - new DateTime(1970, 1, 1));
                return (int)span.TotalSeconds;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetCurrentEpochTime");
                // The fallback repeats the subtraction without the int cast, so this path can
                // return fractional seconds.
                var span = (DateTime.UtcNow - new DateTime(1970, 1, 1));
                return span.TotalSeconds;
            }
        }

        #region Methods - in two steps: get the Language from registry, then get the code from Enum
        /// <summary>
        /// Maps the installer language stored under the product's registry key to a two-letter
        /// code. Only nine languages are recognised; any other value, a null key, or an exception
        /// gives "en".
        /// </summary>
        public string GetLanguageCodeBasedOnIsoStandard()
        {
            try
            {
                RegistryKey key = RegistryHelper.InitializeRegistry();
                if (key != null)
                {
                    int language = (int)MIDALINLanguages.English;
                    // int.TryParse sets language to 0 when the value is absent or not numeric,
                    // overwriting the English preset. The switch then sees whichever enum member
                    // has the value 0, if any, and otherwise falls to the default branch.
                    int.TryParse(Convert.ToString(key.GetValue("InstallerLanguage")), out language);
                    switch ((MIDALINLanguages)language)
                    {
                        case MIDALINLanguages.German:
                            return "de";
                        case MIDALINLanguages.English:
                            return "en";
                        case MIDALINLanguages.Spanish:
                            return "es";
                        case MIDALINLanguages.French:
                            return "fr";
                        case MIDALINLanguages.Italian:
                            return "it";
                        case MIDALINLanguages.Japanese:
                            return "ja";
                        case MIDALINLanguages.Dutch:
                            return "nl";
                        case MIDALINLanguages.Russian:
                            return "ru";
                        case MIDALINLanguages.Chinese:
                            return "zh";
                        default:
                            return "en"; // fallback
                    }
                }
                return "en"; // fallback
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetLanguageCodeBasedOnIsoStandard");
                return "en";
            }
        }

        /// <summary>
        /// Same registry lookup and TryParse rule as above, but returns region-qualified tags where
        /// the table has them (German gives "de-de", Swedish "sv-se") and covers nine more
        /// languages. Several entries stay bare codes, such as "ja", "cs" or "ko". A null key or an
        /// unmatched value gives "en-us".
        /// </summary>
        public string GetLanguageCodeForRegional()
        {
            try
            {
                RegistryKey key = RegistryHelper.InitializeRegistry();
                string result = "en-us";
                if (key != null)
                {
                    int language = (int)MIDALINLanguages.English;
                    int.TryParse(Convert.ToString(key.GetValue("InstallerLanguage")), out language);
                    switch ((MIDALINLanguages)language)
                    {
                        case MIDALINLanguages.German:
                            result = "de-de";
                            break;
                        case MIDALINLanguages.English:
                            result = "en-us";
                            break;
                        case MIDALINLanguages.Spanish:
                            result = "es-es";
                            break;
                        case MIDALINLanguages.French:
                            result = "fr-fr";
                            break;
                        case MIDALINLanguages.Italian:
                            result = "it-it";
                            break;
                        case MIDALINLanguages.Japanese:
                            result = "ja";
                            break;
                        case MIDALINLanguages.Dutch:
                            result = "nl-nl";
                            break;
                        case MIDALINLanguages.Russian:
                            result = "ru";
                            break;
                        case MIDALINLanguages.Chinese:
                            result = "zh-cn";
                            break;
                        case MIDALINLanguages.ChineseTraditional:
                            result = "zh-cn";
                            break;
                        case MIDALINLanguages.Czech:
                            result = "cs";
                            break;
                        case MIDALINLanguages.Danish:
                            result = "da";
                            break;
                        case MIDALINLanguages.Finnish:
                            result = "fi";
                            break;
                        case MIDALINLanguages.Hungarian:
                            result = "hu";
                            break;
                        case MIDALINLanguages.Korean:
                            result = "ko";
                            break;
                        case MIDALINLanguages.Norwegian:
                            result = "no-no";
                            break;
                        case MIDALINLanguages.Polish:
                            result = "pl";
                            break;
                        case MIDALINLanguages.Portuguese:
                            result = "pt-pt";
                            break;
                        case MIDALINLanguages.Slovak:
                            result = "sk";
                            break;
                        case MIDALINLanguages.Swedish:
                            result = "sv-se";
                            break;
                        case MIDALINLanguages.Turkish:
                            result = "tr";
                            break;
                        default:
                            result = "en-us";
                            break;

                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetLanguageCodeForRegional");
                return "en-us"; // fallback
            }
        }
        #endregion


        /// <summary>
        /// We have supported 17.5 or above Velraren version..
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsSupportedVelrarenVersion()
        {
            // Reads the Version value from the Wow64 path first and falls back to the plain path
            // only if the first key is absent. Both are opened writable, so a failure to open
            // either one ends in the catch and returns false.
            try
            {
                bool Result = false;

                RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.VelrarenPathWow64, true);
                if (key == null)
                {
                    key = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.VelrarenPath, true);
                }

                string VelrarenVersion = String.Empty;

                if (key != null && !String.IsNullOrEmpty(Convert.ToString(key?.GetValue("Version"))))
                {
                    VelrarenVersion = Convert.ToString(key?.GetValue("Version"));

                    if (Convert.ToDouble(VelrarenVersion) > 17.5)
                    {
                        Result = true;
                    }
                }
                return Result;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => IsSupportedVelrarenVersion");
                return false;
            }
        }

        /// <summary>
        /// Send message to install protection manager service.
        /// </summary>
        public void TriggerIPM()
        {
            try
            {
                // Looks up a top-level window by class name only. FindWindow returns IntPtr.Zero
                // when no window with that class exists.
                IntPtr velrarenTooltipHwnd = FindWindow("midalin_av_tray_icon_wndclass", null);

                // Sends message number 33809 with wParam 1 and a zero lParam. SendMessage waits
                // until the window has processed it, so this call can block the caller for as long
                // as the other process takes.
                SendMessage(velrarenTooltipHwnd, 33809, 1, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => TriggerIPM");
            }
        }


        /// <summary>
        /// To check whether the Activation key is correct or not using regular expression.
        /// </summary>
        /// <param name="ActivationKey">Activation Key</param>
        /// <returns>True or False</returns>
        public bool IsActivationKeyValid(string ActivationKey)
        {
            // The checks run in order and stop at the first failure, and each failure reports one
            // analytics failure event with its own reason. A null key throws on Contains and ends
            // in the catch, which returns false without sending an event.
            try
            {
                if (ActivationKey.Contains(" "))
                {
                    GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.ActivationKeySpace, Constants.GAConfig.EventValue.ActivationKeySpaceInt);
                    return false;
                }


                // Case-sensitive: only a capital letter O is refused here. A lowercase o passes
                // this check and is accepted by the pattern below.
                if (ActivationKey.Contains("O"))
                {
                    GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.O_InsteadOf_0, Constants.GAConfig.EventValue.O_InsteadOf_0Int);
                    return false;
                }


                // Five groups of exactly four ASCII letters or digits joined by hyphens, anchored
                // at both ends. "AB12-CD34-EF56-GH78-IJ90" matches. A key whose last group has
                // three characters does not, and it reports the bad-formatting event.
                string pattern = "^[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}$";
                bool isKeyValid = Regex.IsMatch(ActivationKey, pattern);
                if (!isKeyValid)
                {
                    GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.BadFormatting, Constants.GAConfig.EventValue.BadFormattingInt);
                }

                return isKeyValid;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => IsActivationKeyValid");
                return false;
            }

        }

        /// <summary>
        /// To Ramdomly get string 
        /// </summary>
        public static string GetRandomString()
        {
            // Returns a new GUID in the default 36-character hyphenated form, upper-cased. The
            // empty string is returned only if generating it throws.
            string sNewGUID = String.Empty;
            try
            {
                sNewGUID = Guid.NewGuid().ToString().ToUpper();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetRandomString");
            }

            return sNewGUID;
        }

        /// <summary>
        /// Google Analytics for Activation_failure.
        /// </summary>
        /// <param name="eventAction">Event Action</param>
        /// <param name="eventValue">Event Value-String</param>
        /// <param name="eventValueInt">Event Value-Int</param>
        public bool GAEventForActivation(string eventAction, string eventValue, string eventValueInt)
        {
            // Sends one Licensing event tagged with the welcome screen view. The reason text goes
            // into custom dimension cd19 only when it is not blank, and the numeric form is passed
            // as the event's value argument. Returns true whenever EventActionCallout returns
            // without throwing.
            try
            {
                GoogleAnalyticsHelper gAHelper = new GoogleAnalyticsHelper();
                Dictionary<string, string> cd = new Dictionary<string, string>(); //Dictonary for Activation_failure
                if (!String.IsNullOrWhiteSpace(eventValue)) cd.Add("cd19", eventValue);
                gAHelper.EventActionCallout(Constants.GAConfig.Screenview.WelcomeScreen, Constants.GAConfig.EventCategory.Licensing, eventAction, eventValueInt, string.Empty, cd);
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GAEventForActivation");
                return false;
            }
        }

        /// <summary>
        /// Tries to activate with a key stored in the per-user registry. On success it copies the
        /// key into the config store and returns a freshly computed tier from GetLicenseVersion. A
        /// blank, malformed or refused key returns currentMIDALINVersion unchanged. An exception
        /// recomputes the tier with an empty key, which keeps GetLicenseVersion away from the Basic
        /// tier.
        /// </summary>
        public EnumHelper.MIDALINVersion ProcessActivationKeyFromRegistry(KeyCheck Kc, AutoActivation Aa, EnumHelper.MIDALINVersion currentMIDALINVersion, Dictionary<string, string> cd, MIDALINDashboard midalinDashboard)
        {
            try
            {
                // When this registry key does not exist, the GetValue call on the next line
                // throws. The method then ends in the catch branch and recomputes the tier with an
                // empty key.
                RegistryKey ExistingVersionKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true);
                string ActKeyFromRegistry = Convert.ToString(ExistingVersionKey.GetValue(Constants.ConfigKey.ActivationKey));

                // Validation runs before any activation attempt. IsActivationKeyValid reports its
                // own failure event, so a malformed key produces exactly one analytics event and
                // no call to AutoActivate.
                if (!String.IsNullOrWhiteSpace(ActKeyFromRegistry) && IsActivationKeyValid(ActKeyFromRegistry))
                {
                    // After a refusal, AutoActivate's ErrCode selects which failure event is sent
                    // below.
                    if (Aa.AutoActivate(Kc, ActKeyFromRegistry))
                    {
                        GAEventForActivation(Constants.GAConfig.EventAction.ActivationSuccess, string.Empty, string.Empty);

                        // The config store gets the same key, so later reads of ActivationKey from
                        // the config see the activated key.
                        configKeyHelper.Update(Constants.ConfigKey.ActivationKey, ActKeyFromRegistry);

                        if (ExistingVersionKey == null)
                        {
                            ExistingVersionKey = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath);
                        }


                        string currentDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:zzz");
                        string guid = GetRandomString();

                        if (ExistingVersionKey == null)
                        {
                            ExistingVersionKey = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath);
                            if (String.IsNullOrWhiteSpace(Convert.ToString(ExistingVersionKey?.GetValue("AVGIDProtection"))))
                            {
                                ExistingVersionKey?.SetValue("AVGIDProtection", currentDate);
                            }
                            if (String.IsNullOrWhiteSpace(Convert.ToString(ExistingVersionKey?.GetValue("GUID"))))
                            {
                                GoogleAnalyticsHelper gAHelper = new GoogleAnalyticsHelper();

                                ExistingVersionKey?.SetValue("GUID", guid);
                                cd.Add("cm1", "1");
                                gAHelper.EventActionCallout(Constants.GAConfig.Screenview.WelcomeScreen, Constants.GAConfig.EventCategory.Installation, Convert.ToString(ExistingVersionKey.GetValue("app_version")), string.Empty, string.Empty, cd);
                            }

                            if (String.IsNullOrWhiteSpace(Convert.ToString(ExistingVersionKey?.GetValue("ActNowSeen")))) {

                                ExistingVersionKey?.SetValue("ActNowSeen", "0");
                            }
                            if (String.IsNullOrWhiteSpace(Convert.ToString(ExistingVersionKey?.GetValue("TrackingAttempts")))) {
                                ExistingVersionKey?.SetValue("TrackingAttempts", "0");
                            }
                        }

                        ExistingVersionKey?.Close();
                        return GetLicenseVersion(ActKeyFromRegistry, true, midalinDashboard); //To force function to recompute as we have successfully activated the key.
                    }
                    else
                    {
                        // Error codes 124, 121 and 101 each map to a named failure reason: maximum
                        // activations, account disabled, and key not found. Any other code reports
                        // the unknown-failure reason. Code 121 is also the status that
                        // GetLicenseVersion handles separately.
                        if (Aa.ErrCode == 124)
                            GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.ActivationKeyMaxActivation, Constants.GAConfig.EventValue.ActivationKeyMaxActivationInt);
                        else if (Aa.ErrCode == 121)
                            GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.AccountDisabled, Constants.GAConfig.EventValue.AccountDisabledInt);
                        else if (Aa.ErrCode == 101)
                            GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.ActivationKeyNotFound, Constants.GAConfig.EventValue.ActivationKeyNotFoundInt);
                        else
                            GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.ActivationFailureUnknown, Constants.GAConfig.EventValue.ActivationFailureUnknownInt);
                    }
                }
                return currentMIDALINVersion;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => ProcessActivationKeyFromRegistry");
                // hasSeenHowTo is passed as true, so the recomputation takes the trial branch
                // rather than going straight to Unlicensed.
                return GetLicenseVersion("", true, midalinDashboard);
            }
        }

        ///<summary>
        /// Get the year count from midalin product title like midalin_tos_pa_01mo_a for PayAsYouGo and midalin_tos_prod_1yr_a for Yearly release
        ///</summary>
        public int GetYearCountFromProduct(string title)
        {
            // Returns the digit prefix of the first segment ending in "yr", else 1. Leading digits
            // are taken with TakeWhile, so "10yr" gives 10. A bare "yr" or "x1yr" yields no digits
            // and falls back to 1. A digit run too large for Int32 throws, and the catch also
            // returns 1.
            try
            {
                int noOfYears = 1;
                if (!string.IsNullOrWhiteSpace(title))
                {
                    string[] productCodeArr = title.Split('_');
                    if (productCodeArr != null && productCodeArr.Length > 0)
                    {
                        // Only the first underscore segment that ends in "yr" (case-insensitive)
                        // counts. For example, "midalin_tos_prod_1yr_a" gives "1yr", and
                        // "midalin_tos_pa_01mo_a" has no such segment, so it keeps the default of
                        // 1.
                        string productDuration = productCodeArr.FirstOrDefault(a => a?.ToLower().EndsWith("yr") ?? false);
                        if (!string.IsNullOrWhiteSpace(productDuration))
                        {
                            productDuration = new string(productDuration.TakeWhile(char.IsDigit).ToArray());
                            if (!string.IsNullOrWhiteSpace(productDuration))
                            {
                                return Convert.ToInt32(productDuration);
                            }
                        }

                    }
                }
                return noOfYears;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetYearCountFromProduct");
                return 1; //Default one year
            }
        }

        /// <summary>
        /// Get the license type based on activation key from GetProductStatus api.
        /// </summary>
        /// <param name="ActivationKey">ActivationKey</param>
        /// <param name="hasSeenHowTo">GUI seen or not</param>
        /// <returns>Unlicensed/FreeLimited/FreeUnlimited/Basic</returns>
        public EnumHelper.MIDALINVersion GetLicenseVersion(string ActivationKey, bool hasSeenHowTo, MIDALINDashboard midalinDashboard)
        {
            // Computes the license tier. As side effects it writes days remaining and two status
            // codes into the per-user registry and the trial text into the dashboard. The result
            // starts as Unlicensed and stays so unless a branch below upgrades it.
            EnumHelper.MIDALINVersion Version = EnumHelper.MIDALINVersion.Unlicensed;
            Lanrarix.Server.GetProductStatusRes statusRes = null;

            try
            {
                int TrialDaysRemaining = 0;
                int daysRemaining = 0;
                bool IsPAtoMonthCondition = false;

                // Opened writable because the method stores p_atlex, p_tos, p_atlst and some epoch
                // values. A key that does not exist leaves key null; the ?. reads then yield null,
                // and the registry writes after the inner try are skipped.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true);
                RegistryKey avastkey = RegistryHelper.InitializeRegistry();
                try
                {

                    // The product status is requested for the key stored in the registry, not for
                    // the ActivationKey argument. The argument is only checked below for being
                    // non-blank and not the literal "null".
                    statusRes = midalinDashboard.Aa.GetProductStatus(Convert.ToString(key?.GetValue(Constants.ConfigKey.ActivationKey)));

                    midalinDashboard.ProductTitle = statusRes?.ProductTitle;


                    // TryParse leaves each epoch at 0 when its registry value is absent or not
                    // numeric. Any date derived from such a value falls on the Unix epoch itself.
                    double.TryParse(Convert.ToString(key?.GetValue(Constants.IPMConfig.epochAtPreAuthActivate)), out double epochAtPreAuthActivate);
                    double.TryParse(Convert.ToString(key?.GetValue(Constants.IPMConfig.epochAtLicenseActivate)), out double epochAtLicenseActivate);
                    double.TryParse(Convert.ToString(key?.GetValue(Constants.IPMConfig.epochAtLicenseDisabled)), out double epochAtLicenseDisabled);

                    // Basic needs all of the following: a registered KeyCheck, a status response
                    // with ErrorCode 0, and an argument key that is neither blank nor "null" in
                    // any letter case. Everything else goes to the trial branch when hasSeenHowTo
                    // is true, or to Unlicensed otherwise.
                    if (midalinDashboard.Kc.IsRegistered() && statusRes != null && statusRes.ErrorCode == 0 && !String.IsNullOrWhiteSpace(ActivationKey) && ActivationKey.ToLower() != "null")
                    {
                        Version = EnumHelper.MIDALINVersion.Basic;

                        #region Basic Version

                        // Titles containing "_pa" are month-based and count from the
                        // pre-authorisation epoch. Example: a pre-authorisation stamped 20 days
                        // ago in a 30-day month is not yet past one month plus a day. The else
                        // branch then sets the month flag and gives daysRemaining of about 10.
                        if (midalinDashboard.ProductTitle?.ToLower()?.Trim()?.Contains("_pa") == true)
                        {
                            //Force change to PAtoMonth if Product is PAtoMonth
                            DateTime epochauthActivateDate = new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt64(epochAtPreAuthActivate));
                            DateTime localPAtoMonthDate = DateTime.SpecifyKind(epochauthActivateDate, DateTimeKind.Utc).ToLocalTime();
                            // Once the pre-authorisation is more than one month and one day old,
                            // the activation moment moves to one month after it and is stored as
                            // epochAtLicenseActivate, and avgpa is cleared to "0". Days then count
                            // the product's years from that moved date. Example: a 40-day-old
                            // pre-authorisation on a 1yr title gives about 365 - 10 = 355 days.
                            if (localPAtoMonthDate.AddMonths(1).AddDays(1) < DateTime.Now)
                            {
                                DateTime newCurrentEpochAuthActivateDate = epochauthActivateDate.AddMonths(1);
                                // The moved date is built from raw epoch seconds without a local
                                // conversion, so its offset from the epoch can be stored directly
                                // as whole Unix seconds.
                                int epochSeconds = (int)(newCurrentEpochAuthActivateDate - new DateTime(1970, 1, 1)).TotalSeconds;
                                key?.SetValue(Constants.IPMConfig.epochAtLicenseActivate, epochSeconds);
                                key?.SetValue(Constants.IPMConfig.avgpa, "0");
                                int noOfYear = GetYearCountFromProduct(midalinDashboard.ProductTitle);
                                // Math.Round on a decimal uses banker's rounding, so 10.5 days
                                // becomes 10 and 11.5 becomes 12.
                                daysRemaining = (int)Math.Round((decimal)(newCurrentEpochAuthActivateDate.AddYears(noOfYear) - DateTime.Now).TotalDays);
                            }
                            else
                            {
                                IsPAtoMonthCondition = true;
                                DateTime epochAtPreAuthActivateDate = new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt64(epochAtPreAuthActivate));
                                daysRemaining = (int)Math.Round((decimal)((DateTime.SpecifyKind(epochAtPreAuthActivateDate, DateTimeKind.Utc).ToLocalTime().AddMonths(1)) - DateTime.Now).TotalDays);
                            }
                        }
                        else
                        {
                            // Year-based titles count N years from the stored activation epoch,
                            // converted to local time. Example: a "1yr" title activated 100 days
                            // ago gives about 265 days; a "2yr" title gives about 630.
                            int noOfYear = GetYearCountFromProduct(midalinDashboard.ProductTitle);
                            DateTime epochAtAuthActivateDate = new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt64(epochAtLicenseActivate));
                            daysRemaining = (int)Math.Round((decimal)((DateTime.SpecifyKind(epochAtAuthActivateDate, DateTimeKind.Utc).ToLocalTime().AddYears(noOfYear)) - DateTime.Now).TotalDays);
                        }
                        #endregion


                    }
                    else if (hasSeenHowTo)
                    {
                        // A 121 status is stamped with the current time only the first time it is
                        // seen, while the stored disabled epoch is still 0. Later calls keep that
                        // first stamp.
                        if (statusRes?.ErrorCode == 121 && epochAtLicenseDisabled.ToString() == "0")
                        {
                            key?.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, GetCurrentEpochTime());
                        }
                        // Reset to 0 every time the trial path runs, matching the default
                        // EnsureRegEntries seeds.
                        key.SetValue("p_atlt", 0);

                        #region Trial Version
                        // avgpa "1" marks a pre-authorised trial, whose month runs from
                        // epochAtPreAuthActivate. Every other trial runs one month from the
                        // verified install date.
                        if (Convert.ToString(key.GetValue(Constants.IPMConfig.avgpa))?.Trim() == "1")
                        {
                            //For PA  - NPA to Monthly.
                            string epochSeconds = Convert.ToString(key?.GetValue(Constants.IPMConfig.epochAtPreAuthActivate));
                            double.TryParse(epochSeconds, out double epochSeconds1);
                            DateTime epochAtPreAuthActivateDate = new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt64(epochSeconds1));
                            TrialDaysRemaining = (int)Math.Round((decimal)((DateTime.SpecifyKind(epochAtPreAuthActivateDate, DateTimeKind.Utc).ToLocalTime().AddMonths(1)) - DateTime.Now).TotalDays);

                        }
                        else
                        {
                            DateTime installDate = GetVerifiedInstallDate();

                            // Math.Ceiling here, unlike the rounding elsewhere, so any part of a
                            // day left counts as a full day. Example: installed 10 days and 3
                            // hours ago in a 30-day month leaves 19.875 days, shown as 20.
                            TrialDaysRemaining = (int)Math.Ceiling((installDate.AddMonths(1) - DateTime.Now).TotalDays);

                        }
                        // The trial day count feeds both the tier decision below and the p_atlex
                        // value written after the switch.
                        daysRemaining = TrialDaysRemaining;

                        // Zero or fewer days means the trial is over and the tier is Unlicensed;
                        // anything above zero gives FreeLimited.
                        Version = TrialDaysRemaining <= 0 ? EnumHelper.MIDALINVersion.Unlicensed : EnumHelper.MIDALINVersion.FreeLimited;

                        // The localised template's placeholder token is replaced with the expired
                        // word, the expires-today word, or the number of days. daysRemaining is an
                        // int, so the middle test matches exactly 1.
                        string trialDaysLeft = Convert.ToString(Constants.Dictionary.LanguageDictionary["XTrialDaysLeft"]);
                        if (daysRemaining <= 0)
                            midalinDashboard.TrialDaysLeft = string.IsNullOrWhiteSpace(trialDaysLeft) ? "" : trialDaysLeft.Replace("#original_value", Convert.ToString(Constants.Dictionary.LanguageDictionary["ExpiredLower"]));
                        else if (daysRemaining <= 1 && daysRemaining > 0)
                            midalinDashboard.TrialDaysLeft = string.IsNullOrWhiteSpace(trialDaysLeft) ? "" : trialDaysLeft.Replace("#original_value", Convert.ToString(Constants.Dictionary.LanguageDictionary["ExpiresTodayLower"]));
                        else
                            midalinDashboard.TrialDaysLeft = string.IsNullOrWhiteSpace(trialDaysLeft) ? "" : trialDaysLeft.Replace("#original_value", TrialDaysRemaining.ToString());
                        #endregion
                    }
                    else
                    {
                        // Users who have not seen the how-to screen get the expired text and
                        // Unlicensed without any date arithmetic, even when a key is present.
                        midalinDashboard.TrialDaysLeft = Convert.ToString(Constants.Dictionary.LanguageDictionary["XTrialDaysLeft"]);
                        midalinDashboard.TrialDaysLeft = string.IsNullOrWhiteSpace(midalinDashboard.TrialDaysLeft) ? midalinDashboard.TrialDaysLeft : midalinDashboard.TrialDaysLeft.Replace("#original_value", Convert.ToString(Constants.Dictionary.LanguageDictionary["ExpiredLower"]));
                        Version = EnumHelper.MIDALINVersion.Unlicensed;
                    }
                }
                catch (Exception exI)
                {
                    // A failure inside the computation still lets the registry writes below run.
                    // The tier is forced to Unlicensed, and daysRemaining keeps whatever value it
                    // had reached.
                    Helper.WriteLogEntries(exI, "MIDALINHelper -> GetLicenseVersion-Inner");
                    Version = EnumHelper.MIDALINVersion.Unlicensed;
                }


                // Skipped when the per-user key could not be opened, so no status codes are
                // recorded in that case.
                if (key != null)
                {
                    // trackingOff becomes p_tos and licenseVersion becomes p_atlst; each switch
                    // arm below overwrites these starting values.
                    int trackingOff = 0;
                    int licenseVersion = 1;

                    // Written before the switch, so even an Unlicensed result records its day
                    // count, which can be zero or negative.
                    key.SetValue("p_atlex", daysRemaining);
                    switch (Version)
                    {
                        case EnumHelper.MIDALINVersion.Unlicensed:
                            trackingOff = 1;
                            licenseVersion = 0;
                            break;
                        case EnumHelper.MIDALINVersion.FreeLimited:
                            // FreeLimited with no activation key in the registry:
                            // isFreemiumAvailable "true" (any case) gives licenseVersion 2,
                            // anything else gives 0. Both cases set trackingOff to 1.
                            if (string.IsNullOrWhiteSpace(Convert.ToString(key?.GetValue(Constants.ConfigKey.ActivationKey))))
                            {
                                if (Convert.ToString(key?.GetValue("isFreemiumAvailable"))?.ToLower() == "true")
                                {
                                    licenseVersion = 2;
                                    trackingOff = 1;
                                }
                                else
                                {
                                    licenseVersion = 0;
                                    trackingOff = 1;
                                }
                            }
                            else
                            {
                                // The key is present but no activation epoch is stored. A
                                // pre-authorised user (avgpa "1") gets licenseVersion 2 with
                                // trackingOff 3; otherwise the freemium test above applies again.
                                if (key.GetValue(Constants.IPMConfig.epochAtLicenseActivate) == null)
                                {
                                    if (Convert.ToString(key.GetValue(Constants.IPMConfig.avgpa)) == "1")
                                    {
                                        licenseVersion = 2;
                                        trackingOff = 3;
                                    }
                                    else
                                    {
                                        if (Convert.ToString(key?.GetValue("isFreemiumAvailable"))?.ToLower() == "true")
                                        {
                                            licenseVersion = 2;
                                            trackingOff = 1;
                                        }
                                        else
                                        {
                                            licenseVersion = 0;
                                            trackingOff = 1;
                                        }
                                    }
                                }
                                else
                                {
                                    if (statusRes?.ErrorCode == 121) // Customer in Grace Period to post 30 days past expiry.
                                    {
                                        // The 60-day window counts from the stored activation
                                        // epoch in local time. Example: with status 121,
                                        // activation 70 days ago gives 6/1, and activation 50 days
                                        // ago gives 4/3.
                                        long epochEstablishedActDateTime = Convert.ToInt64(key.GetValue(Constants.IPMConfig.epochAtLicenseActivate));
                                        DateTime localEstablishedActDateTime = new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt64(epochEstablishedActDateTime));
                                        if (DateTime.SpecifyKind(localEstablishedActDateTime, DateTimeKind.Utc).ToLocalTime().AddDays(60) < DateTime.Now) // Customer has exceeded grace period i.e., 30 days past expiry.
                                        {
                                            licenseVersion = 6;
                                            trackingOff = 1;
                                        }
                                        else
                                        {
                                            trackingOff = 3;
                                            licenseVersion = 4;
                                        }
                                    }
                                    else
                                    {
                                        trackingOff = 3;
                                        licenseVersion = 4;
                                    }
                                }
                            }
                            break;
                        case EnumHelper.MIDALINVersion.FreeUnlimited:
                            trackingOff = 1;
                            licenseVersion = 1;
                            break;
                        // Basic always sets trackingOff to 2. licenseVersion is 1 only when a
                        // month-based title was still inside its first month, and 3 for every
                        // other Basic case.
                        case EnumHelper.MIDALINVersion.Basic:
                            trackingOff = 2; //In Activate License panel -> avgpa:2
                            licenseVersion = IsPAtoMonthCondition ? 1 : 3; //In Activate License panel -> avgpa:3
                            break;
                    }
                    key.SetValue("p_tos", trackingOff);
                    key.SetValue("p_atlst", licenseVersion);
                    key.Close();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper -> GetLicenseVersion");
            }
            return Version;
        }

        /// <summary>
        /// We want to verify install date with user registry key and if midalin installed with msi the create it from "timps.exe" on new versions.
        /// After this verification if we find empty value then we will calculate date from installtime registry key to determine the install date.
        /// We have to compare with the current system date also to verify whether we calculate the actual one or not.
        /// Final verified date is  the minimum date of three calculated values.
        /// </summary>
        /// <returns></returns>
        private DateTime GetVerifiedInstallDate()
        {
            // Reconciles two install records, the config value InstallDate (yyyyMMdd) and the
            // epochAtInstall value under the user registry key. It keeps the earlier one in the
            // registry and returns it. Example: config says 40 days ago and the registry says 5
            // days ago. The registry is rewritten to the config date, and the 40-day-old date is
            // returned, so the trial reads as expired.
            try
            {
                RegistryHelper velrarenRegistryHelper = new RegistryHelper();
                RegistryKey locServicesKey = RegistryHelper.InitializeUserRegistry();

                string epochAtInstallTime = Convert.ToString(locServicesKey.GetValue(Constants.IPMConfig.epochAtInstall));
                string installDate = configKeyHelper.GetAppValue("InstallDate");

                // ParseExact throws for an empty or malformed value, which sends the method to its
                // catch fallback. EnsureDBEntries seeds this key in the same yyyyMMdd format.
                DateTime offlineInstallDate = DateTime.ParseExact(installDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);

                // Stays at Now when the registry has no epoch. The final comparison then returns
                // the config date whenever it falls before today.
                DateTime epochLocalConvertedDate = DateTime.Now;

                if (!string.IsNullOrEmpty(epochAtInstallTime))
                {
                    DateTime epochDate = new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt64(epochAtInstallTime));
                    epochLocalConvertedDate = DateTime.SpecifyKind(epochDate, DateTimeKind.Utc).ToLocalTime();
                    DateTime now = DateTime.Now;

                    // Both spans are measured back from now, so a smaller span for the registry
                    // date means it is more recent than the config date; only then is the registry
                    // overwritten. The registry date is truncated to midnight first, so two
                    // records on the same day do not trigger a rewrite.
                    if (now - epochLocalConvertedDate.Date < now - offlineInstallDate)
                    {
                        // offlineInstallDate is local midnight. ToUniversalTime shifts it before
                        // it is turned into whole Unix seconds, the inverse of the UTC-to-local
                        // conversion used when reading it back.
                        locServicesKey.SetValue(Constants.IPMConfig.epochAtInstall, (int)(offlineInstallDate.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds);
                    }

                }
                else
                {
                    // With no epoch stored yet, the registry is seeded from the config date, so
                    // both records agree from then on.
                    locServicesKey.SetValue(Constants.IPMConfig.epochAtInstall, (int)(offlineInstallDate.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds);
                }
                locServicesKey.Close();

                // Returns the config date if it falls on an earlier day than the registry date;
                // otherwise it returns the registry time including its time of day. new
                // DateTime(ticks) yields an Unspecified kind in both cases.
                if (offlineInstallDate.Ticks < epochLocalConvertedDate.Date.Ticks) return new DateTime(offlineInstallDate.Ticks);

                return new DateTime(epochLocalConvertedDate.Ticks);

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper -> GetVerifiedInstallDate");
                // The fallback is 31 days ago. One month after that is never later than now, so a
                // trial computed from it comes out at zero or fewer days.
                return DateTime.Now.AddDays(-31);
            }

        }

        /// <summary>
        /// To Update the Settings in the config file on Version upgrade
        /// </summary>
        
        public void UpdateSettingsOnVersionUpgrade()
        {
            try
            {
                // Turns on the fingerprint-change flags for all five browsers and the tracking
                // notification unconditionally, overwriting any user choice. GetPrivacyScore later
                // sets a browser's flag back to "false" if that browser is not installed.
                configKeyHelper = new ConfigKeyHelper();

                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesCH, "true");
                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesOPERA, "true");
                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesFF, "true");
                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesIE, "true");
                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesEDGE, "true");
                configKeyHelper.Update(Constants.ConfigKey.IsTrackingNotify, "true");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => UpdateSettingsOnVersionUpgrade");
            }
        }

        /// <summary>
        /// Determine window dimension based on the language.
        /// </summary>
        /// <param name="language">language enum</param>
        /// <returns>Width and height of the window</returns>
        public AppDimension GetApplicationDimensionByLanguage(MIDALINLanguages language)
        {
            try
            {
                // Width then height. English, Japanese, both Chinese variants and any unlisted
                // language fall to 1024 by 640; each listed language gets its own fixed size.
                switch (language)
                {
                    case MIDALINLanguages.German:
                        return new AppDimension(1088, 660);
                    case MIDALINLanguages.Spanish:
                        return new AppDimension(1099, 665);
                    case MIDALINLanguages.French:
                        return new AppDimension(1098, 660);
                    case MIDALINLanguages.Dutch:
                        return new AppDimension(1072, 673);
                    case MIDALINLanguages.Russian:
                        return new AppDimension(1240, 675);
                    case MIDALINLanguages.Czech:
                        return new AppDimension(1070, 660);
                    case MIDALINLanguages.Danish:
                    case MIDALINLanguages.Korean:
                    case MIDALINLanguages.Norwegian:
                    case MIDALINLanguages.Swedish:
                        return new AppDimension(1054, 660);
                    case MIDALINLanguages.Hungarian:
                        return new AppDimension(1110, 660);
                    case MIDALINLanguages.Finnish:
                    case MIDALINLanguages.Italian:
                    case MIDALINLanguages.Portuguese:
                    case MIDALINLanguages.Slovak:
                    case MIDALINLanguages.Turkish:
                        return new AppDimension(1085, 660);
                    case MIDALINLanguages.Polish:
                        return new AppDimension(1244, 660);
                    case MIDALINLanguages.Chinese:
                    case MIDALINLanguages.ChineseTraditional:
                    default:
                        return new AppDimension(1024, 640);

                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetApplicationDimensionByLanguage");
                return new AppDimension(1024, 640);
            }

        }

        /// <summary>
        /// Returns true for every license.
        /// </summary>
        /// <param name="UserGUID">Unique user id</param>
        /// <param name="LicenseType">License type</param>
        /// <returns>true</returns>
        public bool UserCalloutForTheLicense(string UserGUID, string LicenseType)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => UserCalloutForTheLicense");
                return false;
            }

        }

        /// <summary>
        /// To Display the browser name based on localization.
        /// </summary>
        /// <param name="_browser"></param>
        
        public string GetBrowserDisplayName(AllowedBrowsers _browser)
        {
            try
            {
                // Each listed browser's name comes from the localised dictionary under a fixed
                // key. Any other enum value, or a lookup that throws, yields the enum member's
                // name.
                switch (_browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        return Convert.ToString(Constants.Dictionary.LanguageDictionary["GoogleChrome"]);
                    case AllowedBrowsers.MozillaFirefox:
                        return Convert.ToString(Constants.Dictionary.LanguageDictionary["MozillaFirefox"]);
                    case AllowedBrowsers.Opera:
                        return Convert.ToString(Constants.Dictionary.LanguageDictionary["Opera"]);
                    case AllowedBrowsers.InternetExplorer:
                        return Convert.ToString(Constants.Dictionary.LanguageDictionary["InternetExplorer"]);
                    case AllowedBrowsers.MicrosoftEdge:
                        return Convert.ToString(Constants.Dictionary.LanguageDictionary["MicrosoftEdge"]);
                    default:
                        return Convert.ToString(_browser);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetBrowserDisplayName");
                return Convert.ToString(_browser);
            }
        }

        /// <summary>
        /// To Get the LA data Ellalio path. Alternate solution provided for AVGTS-2598 
        /// </summary>
        /// <param name="isSucceeded">out bool. Yes if succeeded</param>
        
        public string GetLocalAppDataEllaLioPath(out bool isSucceeded)
        {
            // Resolves the per-user folder by appending "CalriVo" to LOCALAPPDATA or, when that
            // variable is empty, to the parent of TEMP. isSucceeded is true on both paths and
            // false only when building the path throws, for example when TEMP is also unset and
            // Directory.GetParent receives null. The folder is neither created nor checked here.
            isSucceeded = false;
            string LocalAppDataEllaLioPath = string.Empty;
            try
            {
                if (!String.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("LOCALAPPDATA")))
                {
                    isSucceeded = true;
                    LocalAppDataEllaLioPath = Path.Combine(Environment.GetEnvironmentVariable("LOCALAPPDATA"), "CalriVo");
                    return LocalAppDataEllaLioPath;
                }

                isSucceeded = true;
                // Example: a TEMP of ...\AppData\Local\Temp has the parent ...\AppData\Local.
                LocalAppDataEllaLioPath = Path.Combine(Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName, "CalriVo");
                return LocalAppDataEllaLioPath;

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetLocalAppDataEllaLioPath");
                isSucceeded = false;
                return LocalAppDataEllaLioPath;
            }

        }

        /// <summary>
        /// To Get the LA Data path. Alternate solution provided for AVGTS-2598 
        /// </summary>

        public string GetLocalAppDataPath()
        {
            // Same resolution without the subfolder. Returns an empty string when the fallback
            // throws.
            string LocalAppDataPath = string.Empty;
            try
            {
                if (!String.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("LOCALAPPDATA")))
                {
                    LocalAppDataPath = Environment.GetEnvironmentVariable("LOCALAPPDATA");
                    return LocalAppDataPath;
                }
                // This mirrors the TEMP-parent fallback in GetLocalAppDataEllaLioPath, so both
                // methods resolve the same base folder.
                LocalAppDataPath = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                return LocalAppDataPath;

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetLocalAppDataPath");
                return LocalAppDataPath;
            }

        }

        ///<summary>
        /// To get the current installed MIDALIN Anti track version from Registry Key.
        ///</summary>
        ///<param name="ProductCode">MIDALIN Anti track ProductCode</param>
        ///<returns>Installed Version</returns>
        public string GetCurrentVersion(string ProductCode)
        {
            // Stays "..." if the registry read throws, including when InitializeRegistry returns
            // null. A key without a DisplayVersion value gives an empty string instead.
            string CurrentVersion = "...";

            try
            {
                RegistryKey regkey = RegistryHelper.InitializeRegistry();
                CurrentVersion = Convert.ToString(regkey.GetValue("DisplayVersion"));

                return CurrentVersion;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetCurrentVersion");
                return CurrentVersion;
            }
        }

        ///<summary>
        /// To Launch browser with requested Url
        ///</summary>
        ///<param name="launchURL">requested url</param>
        
        public void LaunchBrowserToURL(string launchURL)
        {
            try
            {
                // Tries one launch route after another and stops at the first start. Order: the
                // http protocol's registered command; a running IE, Firefox or Chrome process, in
                // that order; then the App Paths entries for IE, Chrome and Firefox.
                bool IsExtensionPageOpened = false;
                RegistryKey regkey = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command");
                string url = null;
                if (regkey != null)
                {
                    url = (string)regkey.GetValue(null);
                    regkey.Close();
                }
                // The command is split on double quotes, so a quoted executable lands at index 1.
                // For example, "C:\app\browser.exe" -- "%1" gives parse[1] = C:\app\browser.exe.
                // An unquoted command yields one piece and is skipped.
                char[] separator = { '"' };
                string[] parse = url == null ? new string[0] : url.Split(separator);

                if (url != null && parse.Length > 1)
                {
                    Process.Start(parse[1], launchURL);
                    IsExtensionPageOpened = true;
                }

                // Process names here have no .exe suffix. The matching Process.Start calls pass
                // bare file names, which the shell has to resolve.
                Process[] ExplorerProcess = Process.GetProcessesByName("iexplore");
                if ((ExplorerProcess.Length != 0) && !IsExtensionPageOpened)
                {
                    Process.Start("iexplore.exe", launchURL);
                    IsExtensionPageOpened = true;
                }


                Process[] FirefoxProcess = Process.GetProcessesByName("firefox");
                if ((FirefoxProcess.Length != 0) && !IsExtensionPageOpened)
                {
                    Process.Start("firefox.exe", launchURL);
                    IsExtensionPageOpened = true;
                }

                Process[] ChromeProcess = Process.GetProcessesByName("chrome");
                if ((ChromeProcess.Length != 0) && !IsExtensionPageOpened)
                {
                    Process.Start("chrome.exe", launchURL);
                    IsExtensionPageOpened = true;
                }


                // Reached only when nothing was started above. The App Paths default values hold
                // full executable paths; all three are read, and IE's wins when present, then
                // Chrome's, then Firefox's.
                if (!(IsExtensionPageOpened))
                {

                    RegistryKey chromeRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe");
                    RegistryKey firefoxRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\firefox.exe");
                    RegistryKey IERegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\IEXPLORE.EXE");

                    string Chromeurl = null;
                    string FireFoxurl = null;
                    string IEurl = null;

                    if (chromeRegKey != null)
                    {
                        Chromeurl = (string)chromeRegKey.GetValue(null);
                        chromeRegKey.Close();
                    }

                    if (firefoxRegKey != null)
                    {
                        FireFoxurl = (string)firefoxRegKey.GetValue(null);
                        firefoxRegKey.Close();
                    }

                    if (IERegKey != null)
                    {
                        IEurl = (string)IERegKey.GetValue(null);
                        IERegKey.Close();
                    }
                    if (IEurl != null && !(IsExtensionPageOpened))
                    {
                        Process.Start(IEurl, launchURL);
                        IsExtensionPageOpened = true;
                    }

                    if (Chromeurl != null && !(IsExtensionPageOpened))
                    {
                        Process.Start(Chromeurl, launchURL);
                        IsExtensionPageOpened = true;
                    }

                    if (FireFoxurl != null && !(IsExtensionPageOpened))
                    {
                        Process.Start(FireFoxurl, launchURL);
                        IsExtensionPageOpened = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => LaunchBrowserToURL");
            }
        }


        /// <summary>
        /// To Set Resource file based on the localization.
        /// </summary>

        public ResXResourceSet SetResxFile()
        {
            // Chooses the .resx file by the installer language and sets both the formatting and
            // the UI culture, for the calling thread only. Seven languages have their own file;
            // any other value uses Resources.resx with English culture.
            try
            {
                RegistryKey key = RegistryHelper.InitializeRegistry();
                string sResXFileName;
                // GetValue returns null when InstallerLanguage is absent, so ToString throws and
                // the catch loads the default file. A non-numeric value throws in Convert.ToInt32
                // with the same result.
                int lcid = Convert.ToInt32(key.GetValue("InstallerLanguage").ToString());
                if (lcid == (int)MIDALINLanguages.English)
                {
                    sResXFileName = "\\Resources.en.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                }
                else if (lcid == (int)MIDALINLanguages.French)
                {
                    sResXFileName = "\\Resources.fr.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("fr");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
                }
                else if (lcid == (int)MIDALINLanguages.German)
                {
                    sResXFileName = "\\Resources.de.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                }
                else if (lcid == (int)MIDALINLanguages.Chinese)
                {
                    sResXFileName = "\\Resources.zh.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("zh");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh");
                }
                else if (lcid == (int)MIDALINLanguages.Russian)
                {
                    sResXFileName = "\\Resources.ru.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("ru");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru");
                }
                else if (lcid == (int)MIDALINLanguages.Japanese)
                {
                    sResXFileName = "\\Resources.ja.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("ja");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja");
                }
                else if (lcid == (int)MIDALINLanguages.Dutch)
                {
                    sResXFileName = "\\Resources.nl.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("nl");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("nl");
                }
                else
                {
                    sResXFileName = "\\Resources.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                }

                // The path is built from the process's current working directory, not the
                // executable's folder, so changing the working directory changes which file is
                // loaded.
                return new ResXResourceSet(Directory.GetCurrentDirectory() + sResXFileName);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => SetResxFile");
                string sResXFileName = "\\Resources.resx";
                ResXResourceSet resxSet = new ResXResourceSet(Directory.GetCurrentDirectory() + sResXFileName);
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                return resxSet;
            }
        }

        ///<summary>
        /// Read the file contents and return them as lines.
        ///</summary>
        ///<param name="filePath">File path to read</param>
        ///<returns>array of string from File.</returns>
        
        public string[] ReadFileFromPath(string filePath)
        {
            // Any read failure, including a missing file, is logged and yields an empty array, so
            // callers such as GetPrivacyScore can use Length without a null check.
            string[] fileContent = new string[] { };
            try
            {
                fileContent = File.ReadAllLines(filePath);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => ReadFileFromPath");
            }
            return fileContent;
        }

        ///<summary>
        /// To Get the Update URI from InstallPath location.
        ///</summary>
        ///<returns>Url</returns>

        public string GetUpdateIndexUrl()
        {
            try
            {
                string installDir;
                RegistryKey parentKey = RegistryHelper.InitializeRegistry();
                installDir = Convert.ToString(parentKey?.GetValue("InstallLocation"));
                // Surrounding double quotes are trimmed so the value can be used as a directory
                // path; a blank value becomes empty and fails the Directory.Exists test.
                installDir = string.IsNullOrWhiteSpace(installDir) ? string.Empty : installDir.Trim('\"');
                if (Directory.Exists(installDir) && File.Exists(installDir + "\\Updshlc.xml"))
                {
                    // Reads the IndexURL element directly under the root of Updshlc.xml. A missing
                    // element gives null, as does a missing folder or file.
                    XElement XMLElements = XElement.Load(installDir + "\\Updshlc.xml").Element("IndexURL");
                    return XMLElements?.Value;

                }

                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetUpdateIndexUrl");
                return null;
            }
        }
        

        ///<summary>
        /// To Get Download URL from Index URL XML.
        ///</summary>
        ///<param name="uri">Index URL.</param>
        ///<returns>Download URL</returns>
        public string GetUpdateDownloadUrl(string uri)
        {
            try
            {
                // Performs a blocking GET on the index URL and returns the DownloadURL element
                // under the root of the returned XML. Any failure returns null, including
                // non-success HTTP statuses, which GetResponse reports by throwing WebException.
                var browserRequest = (HttpWebRequest)WebRequest.Create(uri);

                var browserResponse = (HttpWebResponse)browserRequest.GetResponse();

                string result = string.Empty;
                // The body is decoded as ASCII, so bytes outside 7-bit ASCII become '?'. DTD
                // processing is prohibited and no resolver is set, so the document cannot pull in
                // external entities.
                using (var stream = new StreamReader(browserResponse.GetResponseStream(), Encoding.ASCII))
                using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XElement XMLElements = XElement.Load(reader).Element("DownloadURL");
                    result = XMLElements?.Value;
                }

                browserResponse.Close();

                return result;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetUpdateDownloadUrl");
                return null;
            }
        }

        ///<summary>
        /// To Verify that the Certificate provided url is valid or not
        ///</summary>
        ///<returns>true or false</returns>
        public bool IsUpdatesUrlCertificateValid()
        {
            try
            {
                // Returns true only when the index URL is reachable and the server certificate
                // from that connection passes X509Certificate2.Verify. Verify builds a chain under
                // the default policy, including revocation checking. A plain http URL has no
                // certificate, so it gives false.
                bool CertificateValidationResult = false;
                var url = GetUpdateIndexUrl();

                if (!string.IsNullOrWhiteSpace(url))
                {
                    var browserRequest = (HttpWebRequest)WebRequest.Create(url);

                    var browserResponse = (HttpWebResponse)browserRequest.GetResponse();
                    browserResponse.Close();

                    // ServicePoint.Certificate is filled during the TLS handshake made by
                    // GetResponse, so it is read after the request. The response can be closed
                    // first because only the certificate is used.
                    var certificate = browserRequest?.ServicePoint?.Certificate;

                    if (certificate != null)
                    {
                        X509Certificate2 cer = new X509Certificate2(certificate);

                        if (cer != null) CertificateValidationResult = cer.Verify();
                    }
                }

                return CertificateValidationResult;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => IsUpdatesUrlCertificateValid");
                return false;
            }
        }

        ///<summary>
        /// To get the file CheckSum.
        ///</summary>
        ///<param name="file">File path</param>
        ///<returns>Hashcode of type string</returns>
        
        public string GetChecksum(string file)
        {
            try
            {
                // SHA-256 of the whole file as 64 uppercase hex characters, with BitConverter's
                // dashes removed. An unreadable file gives an empty string, which never equals a
                // real digest.
                using (FileStream stream = File.OpenRead(file))
                {
                    var sha256 = new SHA256Managed();
                    byte[] checksum = sha256.ComputeHash(stream);
                    return BitConverter.ToString(checksum).Replace("-", string.Empty);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetChecksum");
                return string.Empty;
            }
        }

        ///<summary>
        /// To get the file CheckSum as Buffered.
        ///</summary>
        ///<param name="stream">Stream file</param>
        ///<returns>Hashcode of type string</returns>

        public string GetChecksumBuffered(Stream stream)
        {
            try
            {
                // Disposing the BufferedStream also disposes the stream passed in, so the caller's
                // stream is closed when this returns. The 32 KB buffer only changes read sizes;
                // the digest equals GetChecksum's for the same bytes.
                using (var bufferedStream = new BufferedStream(stream, 1024 * 32))
                {
                    var sha = new SHA256Managed();
                    byte[] checksum = sha.ComputeHash(bufferedStream);
                    return BitConverter.ToString(checksum).Replace("-", string.Empty);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetChecksumBuffered");
                return string.Empty;
            }
        }

        ///<summary>
        /// To get all Installed Browser Versions.
        ///</summary>
        ///<returns>List of Browsers with their installed version</returns>
        public Dictionary<AllowedBrowsers, string> GetAvailableBrowserVersion()
        {
            Dictionary<AllowedBrowsers, string> availableVersion = new Dictionary<AllowedBrowsers, string>();

            try
            {
                // App Paths under HKLM is tried first, and its WOW6432Node copy only if the first
                // is absent. With neither, the result is an empty dictionary.
                RegistryKey appRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths", false);
                if (appRegKey == null) appRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\App Paths", false);
                if (appRegKey == null) return availableVersion;

                string installedVersion = string.Empty;

                // Each App Paths subkey's default value is the executable path. GetFileVersion
                // reads that file's version, and a blank result leaves the browser out.
                if (appRegKey.OpenSubKey("chrome.exe") != null)
                {
                    installedVersion = GetFileVersion(Convert.ToString(appRegKey.OpenSubKey("chrome.exe").GetValue(null)));
                    if (!string.IsNullOrWhiteSpace(installedVersion)) availableVersion.Add(AllowedBrowsers.GoogleChrome, installedVersion);
                }

                installedVersion = string.Empty;
                if (appRegKey.OpenSubKey("firefox.exe") != null)
                {
                    installedVersion = GetFileVersion(Convert.ToString(appRegKey.OpenSubKey("firefox.exe").GetValue(null)));
                    if (!string.IsNullOrWhiteSpace(installedVersion)) availableVersion.Add(AllowedBrowsers.MozillaFirefox, installedVersion);
                }

                installedVersion = string.Empty;
                if (appRegKey.OpenSubKey("opera.exe") != null)
                {
                    installedVersion = GetFileVersion(Convert.ToString(appRegKey.OpenSubKey("opera.exe").GetValue(null)));
                    if (!string.IsNullOrWhiteSpace(installedVersion)) availableVersion.Add(AllowedBrowsers.Opera, installedVersion);
                }

                installedVersion = string.Empty;
                if (appRegKey.OpenSubKey("IEXPLORE.exe") != null)
                {
                    installedVersion = GetFileVersion(Convert.ToString(appRegKey.OpenSubKey("IEXPLORE.exe").GetValue(null)));
                    // Only the first space-separated token of the version is kept, dropping any
                    // trailing text after the number.
                    if (!string.IsNullOrWhiteSpace(installedVersion)) availableVersion.Add(AllowedBrowsers.InternetExplorer, installedVersion.Split(' ')[0]);
                }

                appRegKey?.Close();

                // Edge is found through its package data store rather than App Paths. Dashes in
                // LastBuildVersion become dots, and the entry is added even when the value is
                // blank.
                RegistryKey edgeRegKey = Registry.CurrentUser.OpenSubKey(@"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppContainer\Storage\microsoft.microsoftedge_8wekyb3d8bbwe\MicrosoftEdge\DataStore", false);
                if (edgeRegKey != null)
                {
                    installedVersion = string.Empty;

                    installedVersion = Convert.ToString(edgeRegKey.GetValue("LastBuildVersion"));
                    installedVersion = string.IsNullOrWhiteSpace(installedVersion) ? string.Empty : installedVersion.Replace("-", ".");

                    availableVersion.Add(AllowedBrowsers.MicrosoftEdge, installedVersion);

                    edgeRegKey.Close();
                }

            }
            catch (Exception ex)
            {
                // A failure part way keeps the entries already added, so the caller may get a
                // partial list.
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetAvailableBrowserVersion");
            }

            return availableVersion;
        }
        /// <summary>
        /// Get the file version of the file provided by file path
        /// </summary>
        /// <param name="filePath">FilePath</param>
        /// <returns>file version as string</returns>
        public string GetFileVersion(string filePath)
        {
            string fileVersion = string.Empty;
            try
            {
                // Quotes around App Paths values are stripped. A file that does not exist gives an
                // empty string, while a file without version info can give null from FileVersion.
                filePath = string.IsNullOrWhiteSpace(filePath) ? filePath : filePath.Trim('\"');

                if (!File.Exists(filePath)) return fileVersion;

                fileVersion = FileVersionInfo.GetVersionInfo(filePath)?.FileVersion;

                return fileVersion;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetFileVersion");
                return fileVersion;
            }
        }
        /// <summary>
        /// Need to diaplay either  Today,yesterday,one week ago, n days/day ago  based on the input date.
        /// If the input date is more than i week ago, we need to display the date with actual format other wise MIDALINDate feature will handle if it is not English culture. 
        /// <returns>Last cleared date as string</returns>
        ///</summary>
        public string GetCookieLastCleared(string lastClearedOn)
        {
            string result = string.Empty;
            try
            {
                // Blank input, or "never" in any letter case, shows the localised Never word.
                if (string.IsNullOrWhiteSpace(lastClearedOn) || lastClearedOn.ToLower() == "never") return Convert.ToString(Constants.Dictionary.LanguageDictionary["Never"]);

                DateTime now = DateTime.Now;
                // Any exception while parsing or formatting is logged, and the method then returns
                // an empty string.
                DateTime lastClearedDateTime = lastClearedOn.ToLocalDateTime();

                // Non-English languages, and anything older than seven whole days, get the full
                // localised date; English within a week gets relative text. TimeSpan.Days counts
                // whole days only: 1 day 23 hours is 1 and shows the singular day-ago word, while
                // 3 days shows the plural form.
                if (App.languageInteger != (int)MIDALINLanguages.English || ((now - lastClearedDateTime).Days > 7)) return lastClearedDateTime.ToMIDALINDate(((MIDALINLanguages)App.languageInteger), true);
                if ((now - lastClearedDateTime).Days == 0) result = Convert.ToString(Constants.Dictionary.LanguageDictionary["TodayLower"]);
                else if ((now - lastClearedDateTime).Days > 14) result = lastClearedDateTime.ToMIDALINDate(((MIDALINLanguages)App.languageInteger), true);
                else
                {
                    int days = (now - lastClearedDateTime).Days;
                    result = $"{days} {string.Format("{0}", (days > 1 ? Convert.ToString(Constants.Dictionary.LanguageDictionary["DaysAgoLower"]) : Convert.ToString(Constants.Dictionary.LanguageDictionary["DayAgoLower"])))}";

                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetCookieLastCleared");
            }
            return result;
        }
        /// <summary>
        /// Need to diaplay either  Today,yesterday,one week ago, n days/day ago  based on the input date.
        /// If the input date is more than i week ago, we need to display the date with actual format other wise MIDALINDate feature will handle if it is not English culture. 
        /// <returns>Last updated value as string</returns>
        ///</summary>
        public string GetLastUpdatedStatus(System.DateTime lastUpdatedOn)
        {
            var result = string.Empty;
            try
            {
                DateTime now = DateTime.Now;
                // Same rules as GetCookieLastCleared, except that exactly seven whole days shows
                // the week-ago word instead of a day count.
                if (App.languageInteger != (int)MIDALINLanguages.English || ((now - lastUpdatedOn).Days > 7)) return lastUpdatedOn.ToMIDALINDate(((MIDALINLanguages)App.languageInteger), true);
                if ((now - lastUpdatedOn).Days == 0) result = Convert.ToString(Constants.Dictionary.LanguageDictionary["TodayLower"]);
                else if ((now - lastUpdatedOn).Days == 7) result = Convert.ToString(Constants.Dictionary.LanguageDictionary["WeekAgoLower"]);
                else
                {
                    int days = (now - lastUpdatedOn).Days;
                    result = $"{days} {string.Format("{0}", (days > 1 ? Convert.ToString(Constants.Dictionary.LanguageDictionary["DaysAgoLower"]) : Convert.ToString(Constants.Dictionary.LanguageDictionary["DayAgoLower"])))}";

                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetLastUpdatedStatus");
            }
            return result;
        }
        /// <summary>
        /// Need to diaplay either  Today at HH:MM AM/PM,yesterday at HH:MM AM/PM,one week ago  at HH:MM AM/PM,  n days/day ago at HH:MM AM/PM based on the input date.
        /// If the input date is more than i week ago, we need to display the date with actual format other wise MIDALINDate feature will handle if it is not English culture. 
        /// <returns>Last Tracking date as string</returns>
        ///</summary>
        public string GetTrackingDateTimeStatus(DateTime trackingDateTime)
        {
            var result = string.Empty;
            try
            {
                DateTime now = DateTime.Now;
                // Like GetLastUpdatedStatus, but each relative form adds the time as hh:mm tt
                // (12-hour clock, with the current culture's AM/PM designator). The full-date path
                // passes false to ToMIDALINDate.
                if (App.languageInteger != (int)MIDALINLanguages.English || ((now - trackingDateTime).Days > 7)) return trackingDateTime.ToMIDALINDate((MIDALINLanguages)App.languageInteger, false);
                if ((now - trackingDateTime).Days == 0) result = Convert.ToString(Constants.Dictionary.LanguageDictionary["TodayAtFirstCapital"]) + " " + trackingDateTime.ToString("hh:mm tt");
                else if ((now - trackingDateTime).Days == 7) result = Convert.ToString(Constants.Dictionary.LanguageDictionary["WeekAgoAtLower"]) + " " + trackingDateTime.ToString("hh:mm tt");
                else
                {
                    int days = (now - trackingDateTime).Days;
                    // Example: a tracking time 2 days 5 hours ago at 3:07 PM gives "2", then the
                    // days-ago-at word, then "03:07 PM".
                    result = $"{days} {string.Format("{0}", (days > 1 ? Convert.ToString(Constants.Dictionary.LanguageDictionary["DaysAgoAtLower"]) : Convert.ToString(Constants.Dictionary.LanguageDictionary["DayAgoAtLower"])))} {trackingDateTime.ToString("hh:mm tt")}";

                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetTrackingDateTimeStatus");
            }
            return result;
        }
        /// <summary>
        /// Need to diaplay either n days/n day remaining based on the input value.
        /// If the input value is empty/null or not integer we will display the input value itself. 
        /// <returns>n days/n day remaining as string</returns>
        ///</summary>
        public string GetDaysRemaining(int noDaysRemaining)
        {
            string daysRemaining = Convert.ToString(noDaysRemaining);
            try
            {
                if (App.languageInteger != (int)MIDALINLanguages.English) return string.Format(daysRemaining + " {0}", (noDaysRemaining > 1 ? "days remaining" : "day remaining"));

                // In English, values above 1 take the plural word, and 1, 0 and negatives take the
                // singular. So 5 gives "5" plus the plural word, and 0 gives "0" plus the
                // singular.
                return string.Format(daysRemaining + " {0}", (noDaysRemaining > 1 ? Convert.ToString(Constants.Dictionary.LanguageDictionary["DaysRemainingLower"]) : Convert.ToString(Constants.Dictionary.LanguageDictionary["DayRemainingLower"])));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetDaysRemaining");
            }
            return daysRemaining;
        }

        ///<summary>
        /// Get top five tracking websites
        ///</summary>
        ///<returns>List of TopTrackingWebsites</returns>
        public List<MileZa.Models.TopTrackingWebsites> GetTopFiveTrackingWebsites()
        {
            try
            {
                // The window covers every minute since local midnight on the first day of the
                // current month, passed to bfp as a count of minutes.
                DateTime currentDateTime = DateTime.Now;
                DateTime firstdayOfTheMonth = new DateTime(currentDateTime.Year, currentDateTime.Month, 1);
                int diffInMinutes = (int)(currentDateTime - firstdayOfTheMonth).TotalMinutes;
                bfp = new BrowserFingerprinting();
                List<TrackingDetails> trackingDetails = bfp.GetPotentialTrackingAttempts(diffInMinutes);

                int websiteNameLength = 0;

                List<string> trackingSources = new List<string>();

                foreach (var aTrackingDetail in trackingDetails)
                {
                    aTrackingDetail.TrackingSource = string.IsNullOrEmpty(aTrackingDetail.TrackingSource) ? string.Empty : aTrackingDetail.TrackingSource.ToLower();
                    aTrackingDetail.TrackingSource = aTrackingDetail.TrackingSource.Replace("https://", "").Replace("http://", "").Replace("www.", "");
                    // IndexOf > 0, not >= 0, so a source that starts with "/" or "?" is not cut at
                    // that position.
                    aTrackingDetail.TrackingSource = aTrackingDetail.TrackingSource.IndexOf("/") > 0 ? aTrackingDetail.TrackingSource.Substring(0, aTrackingDetail.TrackingSource.IndexOf("/")) : aTrackingDetail.TrackingSource;
                    aTrackingDetail.TrackingSource = aTrackingDetail.TrackingSource.IndexOf("?") > 0 ? aTrackingDetail.TrackingSource.Substring(0, aTrackingDetail.TrackingSource.IndexOf("?")) : aTrackingDetail.TrackingSource;
                    if (aTrackingDetail.TrackingSource.Split('.')?.Length > 1)
                    {
                        websiteNameLength = Convert.ToInt32(aTrackingDetail.TrackingSource.Split('.')?.Length);
                        var splittedSites = aTrackingDetail.TrackingSource.Split('.');
                        aTrackingDetail.TrackingSource = splittedSites[websiteNameLength - 2] + "." + splittedSites[websiteNameLength - 1];
                    }

                    trackingSources.Add(aTrackingDetail.TrackingSource);
                }

                // Groups identical names, orders them by count descending and then by name
                // ascending for ties, and keeps the first five. An empty source forms a group of
                // its own.
                var result = from site in trackingSources
                             group site by site into siteGroup
                             select new TopTrackingWebsites
                             {
                                 TrackingCount = siteGroup.Count(),
                                 SiteName = siteGroup.Key
                             } into o
                             orderby o.TrackingCount descending, o.SiteName
                             select o;

                return result.Take(5).ToList();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetTopFiveTrackingWebsites");
                return new List<TopTrackingWebsites>();
            }
        }

        ///<summary>
        /// Midalin Tracking attempts count
        ///</summary>
        ///<returns>true or false</returns>
        public bool IncrementTrackingAttemptCount()
        {
            try
            {
                // Adds one to the Total, Year, Month, Week and Today counters; Yesterday is left
                // to ResetTrackingAttempt. A counter that is absent or not an integer restarts at
                // "1". Each counter is a separate read and write, so a failure part way leaves the
                // earlier counters incremented and returns false.
                configKeyHelper = new ConfigKeyHelper();
                int trackingAttempts = 0;
                bool IsSucceed = false;
                IsSucceed = int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Total), out trackingAttempts);
                if (IsSucceed)
                {
                    // Example: a stored "41" is written back as "42".
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Total, (++trackingAttempts).ToString());
                }
                else
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Total, "1");

                trackingAttempts = 0;
                IsSucceed = false;
                IsSucceed = int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Year), out trackingAttempts);
                if (IsSucceed)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Year, (++trackingAttempts).ToString());
                }
                else
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Year, "1");


                trackingAttempts = 0;
                IsSucceed = false;
                IsSucceed = int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Month), out trackingAttempts);
                if (IsSucceed)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Month, (++trackingAttempts).ToString());
                }
                else
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Month, "1");


                trackingAttempts = 0;
                IsSucceed = false;
                IsSucceed = int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Week), out trackingAttempts);
                if (IsSucceed)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Week, (++trackingAttempts).ToString());
                }
                else
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Week, "1");

                trackingAttempts = 0;
                IsSucceed = false;
                IsSucceed = int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Today), out trackingAttempts);
                if (IsSucceed)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Today, (++trackingAttempts).ToString());
                }
                else
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Today, "1");
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => IncrementTrackingAttemptCount");
                return false;
            }

        }

        ///<summary>
        /// Get the tracking attempt count from the config file.
        ///</summary>
        ///<returns>TrackingAttempt Model</returns>
        public TrackingAttempt GetTrackingAttemptCount()
        {
            try
            {
                configKeyHelper = new ConfigKeyHelper();
                Dictionary<string, string> appValues = new Dictionary<string, string>();
                // All six keys are fetched in one GetAppConfigItemValues call through the ref
                // dictionary, and their values are then read from that same dictionary.
                appValues.Add(Constants.ConfigKey.TrackingAttemptsBlocked_Total, "");
                appValues.Add(Constants.ConfigKey.TrackingAttemptsBlocked_Year, "");
                appValues.Add(Constants.ConfigKey.TrackingAttemptsBlocked_Month, "");
                appValues.Add(Constants.ConfigKey.TrackingAttemptsBlocked_Week, "");
                appValues.Add(Constants.ConfigKey.TrackingAttemptsBlocked_Yesterday, "");
                appValues.Add(Constants.ConfigKey.TrackingAttemptsBlocked_Today, "");
                configKeyHelper.GetAppConfigItemValues(ref appValues);

                // Convert.ToInt32 turns null into 0 but throws on empty or non-numeric text. One
                // bad value therefore makes the whole result the default TrackingAttempt from the
                // catch.
                return new TrackingAttempt
                {
                    TrackingAttemptsBlocked_Total = Convert.ToInt32(appValues[Constants.ConfigKey.TrackingAttemptsBlocked_Total]),
                    TrackingAttemptsBlocked_Year = Convert.ToInt32(appValues[Constants.ConfigKey.TrackingAttemptsBlocked_Year]),
                    TrackingAttemptsBlocked_Month = Convert.ToInt32(appValues[Constants.ConfigKey.TrackingAttemptsBlocked_Month]),
                    TrackingAttemptsBlocked_Week = Convert.ToInt32(appValues[Constants.ConfigKey.TrackingAttemptsBlocked_Week]),
                    TrackingAttemptsBlocked_Yesterday = Convert.ToInt32(appValues[Constants.ConfigKey.TrackingAttemptsBlocked_Yesterday]),
                    TrackingAttemptsBlocked_Today = Convert.ToInt32(appValues[Constants.ConfigKey.TrackingAttemptsBlocked_Today])
                };
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetTrackingAttemptCount");
                return new TrackingAttempt();
            }
        }

        ///<summary>
        /// Get the Browsing data cleared details. Total cookies cleared and last cleared on.
        ///</summary>
        ///<returns>BrowsingDataCleared Model</returns>
        public BrowsingDataCleared GetBrowsingDataCleared()
        {
            try
            {
                int totalCookiesCleared = 0;
                configKeyHelper = new ConfigKeyHelper();
                Dictionary<string, string> appValues = new Dictionary<string, string>();
                appValues.Add(Constants.ConfigKey.TotalCookiesCleared, "");
                appValues.Add(Constants.ConfigKey.CookiesLastCleared, "");
                configKeyHelper.GetAppConfigItemValues(ref appValues);

                int.TryParse(appValues[Constants.ConfigKey.TotalCookiesCleared], out totalCookiesCleared);

                // A stored "never" reports zero cookies cleared, whatever total is stored.
                if (!string.IsNullOrEmpty(appValues[Constants.ConfigKey.CookiesLastCleared]) && appValues[Constants.ConfigKey.CookiesLastCleared].ToLower() == "never")
                {
                    return new BrowsingDataCleared
                    {
                        CookiesLastCleared = appValues[Constants.ConfigKey.CookiesLastCleared],
                        TotalCookieCleared = 0
                    };
                }

                // Otherwise the last-cleared value is read again with GetAppValue rather than
                // taken from the dictionary. A total that is not an integer is reported as 0.
                return new BrowsingDataCleared
                {
                    CookiesLastCleared = configKeyHelper.GetAppValue(Constants.ConfigKey.CookiesLastCleared),
                    TotalCookieCleared = totalCookiesCleared
                };
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetBrowsingDataCleared");
                return new BrowsingDataCleared();
            }
        }

        ///<summary>
        /// Get the Midalin Anti Track privacy score.
        ///</summary>
        ///<returns>Score as integer</returns>
        public int GetPrivacyScore()
        {
            try
            {
                // Starts at 0, adds 20 for the network-filter flag and 80 when any browser is
                // installed, then subtracts penalties and clamps at 0. Example: filter on, Chrome
                // and Firefox installed, Chrome's fingerprint flag on and Firefox's off, Chrome
                // clearing every "24" hours and Firefox unscheduled ("0"), three whitelist lines.
                // That gives 20 + 80 - 10 - 4 - 6 - 6 = 74.
                int score = 0;
                configKeyHelper = new ConfigKeyHelper();

                // Convert.ToBoolean accepts only "true" or "false" (any case, surrounding spaces
                // allowed) and null. Empty text throws, and the catch then returns a score of 0.
                if (Convert.ToBoolean(configKeyHelper.GetAppValue(Constants.ConfigKey.GlobalFGChangesNetFilter)))
                    score += 20;

                // This getter also writes to the config: the fingerprint flag of every browser
                // that is not installed is set to "false" and stays that way.
                BrowserStatus browserStatus = GetBrowserInstallationStatus();
                if (!browserStatus.Chrome)
                {
                    configKeyHelper.Update("GlobalFGChangesCH", "false");
                }
                if (!browserStatus.Firefox)
                {
                    configKeyHelper.Update("GlobalFGChangesFF", "false");
                }
                if (!browserStatus.Opera)
                {
                    configKeyHelper.Update("GlobalFGChangesOPERA", "false");
                }
                if (!browserStatus.IE)
                {
                    configKeyHelper.Update("GlobalFGChangesIE", "false");
                }
                if (!browserStatus.Edge)
                {
                    configKeyHelper.Update("GlobalFGChangesEDGE", "false");
                }

                Dictionary<string, string> appValues = new Dictionary<string, string>();
                appValues.Add(Constants.ConfigKey.GlobalFGChangesIE, "");
                appValues.Add(Constants.ConfigKey.GlobalFGChangesFF, "");
                appValues.Add(Constants.ConfigKey.GlobalFGChangesCH, "");
                appValues.Add(Constants.ConfigKey.GlobalFGChangesOPERA, "");
                appValues.Add(Constants.ConfigKey.GlobalFGChangesEDGE, "");
                appValues.Add(Constants.ConfigKey.CookieClearIntervalCH, "");
                appValues.Add(Constants.ConfigKey.CookieClearIntervalOpera, "");
                appValues.Add(Constants.ConfigKey.CookieClearIntervalFF, "");
                appValues.Add(Constants.ConfigKey.CookieClearIntervalIE, "");
                appValues.Add(Constants.ConfigKey.CookieClearIntervalEdge, "");
                configKeyHelper.GetAppConfigItemValues(ref appValues);

                // If any browser is installed, add 80 points.
                if ((browserStatus.Chrome || browserStatus.Firefox || browserStatus.Opera || browserStatus.IE) || browserStatus.Edge)
                {
                    score += 80;
                }

                // Each installed browser whose fingerprint flag is off costs 10 points.
                if (browserStatus.Chrome && !Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesCH]))
                {
                    score -= 10;
                }
                if (browserStatus.Firefox && !Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesFF]))
                {
                    score -= 10;
                }
                if (browserStatus.Opera && !Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesOPERA]))
                {
                    score -= 10;
                }
                if (browserStatus.IE && !Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesIE]))
                {
                    score -= 10;
                }

                if (browserStatus.Edge && !Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesEDGE]))
                {
                    score -= 10;
                }

                // When no browser has its flag on, each browser that is not installed costs
                // another 10. Together with the checks above, the fingerprint penalty is then 50
                // however many browsers are installed.
                if (!Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesCH]) && !Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesFF]) && !Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesOPERA]) && !Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesIE]) && !Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesEDGE]))
                {

                    if (!browserStatus.Chrome)
                    {
                        score -= 10;
                    }
                    if (!browserStatus.Firefox)
                    {
                        score -= 10;
                    }
                    if (!browserStatus.Opera)
                    {
                        score -= 10;
                    }
                    if (!browserStatus.IE)
                    {
                        score -= 10;
                    }
                    if (!browserStatus.Edge)
                    {
                        score -= 10;
                    }
                }


                //Score for Cookie cleared Scheduler

                if (browserStatus.Chrome)
                    score -= GetCookieSchedulerScore(appValues[Constants.ConfigKey.CookieClearIntervalCH]);
                if (browserStatus.Opera)
                    score -= GetCookieSchedulerScore(appValues[Constants.ConfigKey.CookieClearIntervalOpera]);
                if (browserStatus.Firefox)
                    score -= GetCookieSchedulerScore(appValues[Constants.ConfigKey.CookieClearIntervalFF]);
                if (browserStatus.IE)
                    score -= GetCookieSchedulerScore(appValues[Constants.ConfigKey.CookieClearIntervalIE]);
                if (browserStatus.Edge)
                    score -= GetCookieSchedulerScore(appValues[Constants.ConfigKey.CookieClearIntervalEdge]);


                // Each installed browser has already paid its interval penalty through
                // GetCookieSchedulerScore, from 0 for hourly up to 6 for none. When all five
                // intervals are "0", each browser that is not installed pays 6 as well, making 30
                // in total. Convert.ToInt32 on an empty interval throws, and the catch returns 0.
                if (Convert.ToInt32(appValues[Constants.ConfigKey.CookieClearIntervalCH]) == 0 && Convert.ToInt32(appValues[Constants.ConfigKey.CookieClearIntervalOpera]) == 0 && Convert.ToInt32(appValues[Constants.ConfigKey.CookieClearIntervalFF]) == 0 && Convert.ToInt32(appValues[Constants.ConfigKey.CookieClearIntervalIE]) == 0 && Convert.ToInt32(appValues[Constants.ConfigKey.CookieClearIntervalEdge]) == 0)
                {


                    if (!browserStatus.Chrome)
                        score -= 6;
                    if (!browserStatus.Opera)
                        score -= 6;
                    if (!browserStatus.Firefox)
                        score -= 6;
                    if (!browserStatus.IE)
                        score -= 6;
                    if (!browserStatus.Edge)
                        score -= 6;
                }


                //score for white list
                string[] fileContent = ReadFileFromPath(Constants.LocalAppDataFolder.LocalAppDataMIDALINPath + "\\CalriVoFiles\\CookieWhitelist.txt");
                // Whitelist lines cost 2 points each, capped at 10: 3 lines cost 6, and 5 or more
                // lines cost 10. A file that cannot be read counts as empty and costs nothing.
                if (fileContent.Length > 5)
                    score -= 10;
                else
                    score -= fileContent.Length * 2;

                // Clamped so penalties cannot push the score below 0. The highest reachable value
                // is 100, with the filter on, a browser installed, and no penalties.
                score = score < 0 ? 0 : score;
                return score;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetPrivacyScore");
                return 0;
            }
        }

        ///<summary>
        /// Get the Midalin Anti Track Cookie Cleared Scheduler from the config file.
        ///</summary>
        ///<param name="scheduler">Cookie schedule value</param>
        ///<returns>Score as integer</returns>
        public int GetCookieSchedulerScore(string scheduler)
        {
            // Score for Cookie cleared scheduler

            try
            {
                // Maps a clearing interval in hours to a penalty: 168 gives 5, 24 gives 4, 12
                // gives 3, 6 gives 2, 3 gives 1, and 1 gives 0. Any other text gives the maximum
                // of 6, including "0" for no schedule or a value with spaces. These are the
                // strings EnableCookieClearingScheduler returns.
                switch (scheduler)
                {
                    case "168":
                        return 5;
                    case "24":
                        return 4;
                    case "12":
                        return 3;
                    case "6":
                        return 2;
                    case "3":
                        return 1;
                    case "1":
                        return 0;
                    default:
                        return 6;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetCookieSchedulerScore");
                return 0;
            }
        }

        /// <summary>
        /// Get the week number of the date.
        /// </summary>
        private int GetWeekNumber(DateTime date)
        {
            try
            {
                // Week numbering follows the current culture's calendar week rule and first day of
                // the week, so the same date can fall in different weeks under different cultures.
                CultureInfo cultureInfo = CultureInfo.CurrentCulture;
                return cultureInfo.Calendar.GetWeekOfYear(date, cultureInfo.DateTimeFormat.CalendarWeekRule, cultureInfo.DateTimeFormat.FirstDayOfWeek);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetWeekNumber");
                return 1;
            }
        }

        ///<summary>
        /// Reset the tracking attempt for the respective counts.
        ///</summary>

        public void ResetTrackingAttempt()
        {
            try
            {
                // Rolls each period's counters over when its period has changed since the stored
                // clear time, and resets that clear time to now. Counters read before this runs
                // may still hold the previous period's counts.
                configKeyHelper = new ConfigKeyHelper();
                DateTime now = DateTime.Now;
                DateTime lastClearedweek = configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Week).ToLocalDateTime();
                // A new week is a later year or a higher week number. The year test covers the
                // turn of the year: cleared in week 52 and now in week 1 of the next year still
                // rolls over.
                if (lastClearedweek.Year < now.Year || GetWeekNumber(now) > GetWeekNumber(lastClearedweek))
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearedByWeek, "0");
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Week, "0");
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Week, now.ToString());
                }

                DateTime lastClearedMonth = configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Month).ToLocalDateTime();
                // Same idea for months: a later year, or a higher month number within the same
                // year.
                if (lastClearedMonth.Year < now.Year || lastClearedMonth.Month < now.Month)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Month, "0");
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Month, now.ToString());
                }

                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Year).ToLocalDateTime().Year < now.Year)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Year, "0");
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Year, now.ToString());
                }

                DateTime lastClearedToday = configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Today).ToLocalDateTime();
                // Uses elapsed time, not calendar days, and more than one full day must pass.
                // Example: cleared at 09:00, the counters roll at 10:00 the next day (25 hours)
                // but not at 08:00 (23 hours).
                if ((now - lastClearedToday).TotalDays > 1)
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearedToday, "0");
                    // Today's count must be copied into Yesterday before Today is zeroed; swapping
                    // these two writes would always store 0 as yesterday's count.
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Yesterday, configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Today));

                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Today, "0");
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Today, now.ToString());
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => ResetTrackingAttempt");
            }
        }

        ///<summary>
        /// Kill process by process name
        ///</summary>
        ///<param name="processName">processName</param>

        public void KillProcess(string ProcessName)
        {
            try
            {
                // Runs taskkill with /t /f on the given image name (quotes stripped, lower-cased)
                // and waits for it to exit. It then kills any remaining process whose lower-cased
                // name starts with that name minus ".exe". Example: "Chrome.exe" becomes image
                // "chrome.exe" and prefix "chrome". A fixed 500 ms pause follows.
                ProcessName = ProcessName.ToLower();

                Process process = new Process();
                // Configure the process using the startInfo properties.
                string imageName = ProcessName.Replace("\"", string.Empty);
                ProcessStartInfo startInfo = new ProcessStartInfo("taskkill.exe", $"/im \"{imageName}\" /t /f");
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();

                ProcessName = ProcessName.Replace(".exe", "");

                // Process.Kill throws for a process that exits between the HasExited check and the
                // call. Such a throw ends the loop in the catch, and the pause is skipped.
                if (Process.GetProcesses().Any(a => !string.IsNullOrEmpty(a.ProcessName) && a.ProcessName.ToLower().StartsWith(ProcessName)))
                {
                    foreach (Process p in Process.GetProcesses().Where(a => !string.IsNullOrEmpty(a.ProcessName) && a.ProcessName.ToLower().StartsWith(ProcessName)))
                    {
                        if (!p.HasExited)
                            p.Kill();
                    }
                }
                Thread.Sleep(500);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => KillProcess");
            }
        }

        ///<summary>
        /// Find out all the browser processes are running.
        ///</summary>
        ///<param name="processes">Midalin Browser process</param>
        ///<param name="message">Browser Process name</param>
        ///<return>true or false</return>
        public bool AllBrowserRunningCheck(out List<string> processes, out string message)
        {
            processes = new List<string>();
            message = "";
            bool IsOpen = false;
            try
            {
                // Checks five process-name prefixes with a case-sensitive StartsWith and collects
                // the executable name of each browser found. The localised close-all message is
                // set only when at least one is running. A failure keeps whatever was collected so
                // far.
                Process[] p = Process.GetProcesses();
                if (p == null)
                    return false;

                Dictionary<string, string> browsers = new Dictionary<string, string>
                {
                    { "chrome","chrome.exe"},
                    { "firefox","firefox.exe"},
                    { "opera","opera.exe"},
                    { "iexplore","iexplore.exe"},
                    { "MicrosoftEdge","microsoftedge.exe"}
                };

                foreach (var browser in browsers)
                {
                    if (p.Any(a => a.ProcessName.StartsWith(browser.Key)))
                    {
                        processes.Add(browser.Value);
                        IsOpen = true;
                    }
                }

                message = !IsOpen ? "" : Convert.ToString(Constants.Dictionary.LanguageDictionary["ClearDataAllBrowsersCloseConfirmation"]);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => AllBrowserRunningCheck");
            }

            return IsOpen;
        }

        ///<summary>
        /// To find browser is running or not based on the browser type.
        ///</summary>
        ///<param name="browser">Browser type allowed browser</param>
        ///<param name="message">Browser is running or not</param>
        ///<return>true or false</return>
        public bool IsBrowserAlreadyRunning(AllowedBrowsers browser, out string processToKillIfAny, out string message)
        {
            processToKillIfAny = message = String.Empty;
            bool IsOpen = false;
            try
            {
                string processName = String.Empty;
                // The out values are filled before any process scan, so a caller gets the kill
                // target and the message even when the browser is not running. An unlisted browser
                // leaves both empty and returns false.
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        processName = "chrome";
                        processToKillIfAny = "chrome.exe";
                        message = Convert.ToString(Constants.Dictionary.LanguageDictionary["ChromeNeedsToBeClosedToClearProperly"]);
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        processName = "firefox";
                        processToKillIfAny = "firefox.exe";
                        message = Convert.ToString(Constants.Dictionary.LanguageDictionary["FirefoxNeedsToBeClosedToClearProperly"]);
                        break;
                    case AllowedBrowsers.Opera:
                        processName = "opera";
                        processToKillIfAny = "opera.exe";
                        message = Convert.ToString(Constants.Dictionary.LanguageDictionary["OperaNeedsToBeClosedToClearProperly"]);
                        break;
                    case AllowedBrowsers.InternetExplorer:
                        processName = "iexplore";
                        processToKillIfAny = "iexplore.exe";
                        message = Convert.ToString(Constants.Dictionary.LanguageDictionary["InternetExplorerNeedsToBeClosedToClearProperly"]);
                        break;
                    case AllowedBrowsers.MicrosoftEdge:
                        processName = "MicrosoftEdge";
                        processToKillIfAny = "microsoftedge.exe";
                        message = Convert.ToString(Constants.Dictionary.LanguageDictionary["EdgeNeedsToBeClosedToClearProperly"]);
                        break;
                }

                if (string.IsNullOrEmpty(processName)) return false;

                processName = processName.ToLower();

                Process[] p = Process.GetProcesses();
                foreach (Process pr in p)
                {
                    // Case-insensitive prefix match: any process whose name begins with the
                    // browser's base name counts as that browser.
                    if (pr.ProcessName.ToLower().StartsWith(processName))
                    {
                        IsOpen = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => IsBrowserAlreadyRunning");
            }
            return IsOpen;
        }


        /// <summary>
        /// Manage the Cookie's of Google Chrome.
        /// </summary>
        /// <returns></returns>
        public int GetGoogleChromeCookieCount()
        {
            try
            {
                // Counts rows in the Cookies SQLite database of the Default profile only; other
                // Chrome profiles are not included.
                string cookiePath = Path.Combine(GetLocalAppDataPath(), "Google\\Chrome\\User Data\\Default\\Cookies");

                // When the resolved base path contains "Local Settings", the path is rebuilt under
                // an "Application Data" subfolder of that base instead.
                if (cookiePath.Contains("Local Settings"))
                {
                    cookiePath = Path.Combine(GetLocalAppDataPath(), "Application Data\\Google\\Chrome\\User Data\\Default\\Cookies");
                }

                string commandText = string.Empty;
                var parameters = new List<System.Data.SQLite.SQLiteParameter>();
                var cookieWhitelists = ReadDefaultCookieWhiteListEntry();
                if (cookieWhitelists != null && cookieWhitelists.Count > 0)
                {
                    foreach (var pref in cookieWhitelists)
                    {
                        string parameterName = "@p" + parameters.Count;
                        // Each whitelist entry becomes a parameterised NOT LIKE test on host_key,
                        // all joined with AND inside one pair of parentheses. Example: entries
                        // "example.com" and "test.org" give (host_key not like @p0 and host_key
                        // not like @p1), with values "%example.com%" and "%test.org%". Any host
                        // containing either text is left out of the count.
                        commandText = string.IsNullOrEmpty(commandText) ? string.Format("(host_key not like {0}", parameterName) : string.Format("{0} and host_key not like {1}", commandText, parameterName);
                        parameters.Add(new System.Data.SQLite.SQLiteParameter(parameterName, "%" + pref + "%"));
                    }
                    commandText = string.IsNullOrEmpty(commandText) ? commandText : (commandText + ")");
                }
                // The database file is opened directly. If it is locked or missing, the exception
                // yields 0, which is logged only when debug logging is on.
                using (var connection = new System.Data.SQLite.SQLiteConnection($"Data Source={cookiePath}"))
                using (var command = new System.Data.SQLite.SQLiteCommand(string.IsNullOrEmpty(commandText) ? "SELECT COUNT(*) FROM COOKIES" : $"SELECT COUNT(*) FROM COOKIES WHERE {commandText}", connection))
                {
                    command.Parameters.AddRange(parameters.ToArray());

                    connection.Open();
                    return Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(ex, "MIDALINHelper => GetGoogleChromeCookieCount");
                return 0;
            }
        }

        /// <summary>
        /// Gets the cookie count from Opera browser
        /// </summary>

        public int GetOperaCookieCount()
        {
            try
            {
                // Same counting and host_key whitelist filter as for Chrome, against the Opera
                // Stable Cookies file in roaming AppData.
                string cookiePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Opera Software\Opera Stable\Cookies");
                string commandText = string.Empty;
                var parameters = new List<System.Data.SQLite.SQLiteParameter>();
                var cookieWhitelists = ReadDefaultCookieWhiteListEntry();
                if (cookieWhitelists != null && cookieWhitelists.Count > 0)
                {
                    foreach (var pref in cookieWhitelists)
                    {
                        string parameterName = "@p" + parameters.Count;
                        commandText = string.IsNullOrEmpty(commandText) ? string.Format("(host_key not like {0}", parameterName) : string.Format("{0} and host_key not like {1}", commandText, parameterName);
                        parameters.Add(new System.Data.SQLite.SQLiteParameter(parameterName, "%" + pref + "%"));
                    }
                    commandText = string.IsNullOrEmpty(commandText) ? commandText : (commandText + ")");
                }
                using (var connection = new System.Data.SQLite.SQLiteConnection($"Data Source={cookiePath}"))
                using (var command = new System.Data.SQLite.SQLiteCommand(string.IsNullOrEmpty(commandText) ? "SELECT COUNT(*) FROM COOKIES" : $"SELECT COUNT(*) FROM COOKIES WHERE {commandText}", connection))
                {
                    command.Parameters.AddRange(parameters.ToArray());

                    connection.Open();
                    return Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(ex, "MIDALINHelper => GetOperaCookieCount");
                return 0;
            }
        }

        ///<summary>
        /// Manage the Cookie's of Mozilla Firefox.
        ///</summary>
        ///<returns>Cookie count as integer</returns>
        public int GetMozillaFirefoxCookieCount()
        {
            try
            {
                // ReadFirefoxProfile returns the profile path relative to the Firefox folder, for
                // example "Profiles/abc.default". An empty profile makes this point at
                // cookies.sqlite directly in that folder.
                string cookiePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Mozilla\Firefox", ReadFirefoxProfile(), "cookies.sqlite");
                string commandText = string.Empty;
                var parameters = new List<System.Data.SQLite.SQLiteParameter>();
                var cookieWhitelists = ReadDefaultCookieWhiteListEntry();
                if (cookieWhitelists != null && cookieWhitelists.Count > 0)
                {
                    foreach (var pref in cookieWhitelists)
                    {
                        string parameterName = "@p" + parameters.Count;
                        // Firefox stores the domain in baseDomain, so the whitelist filter targets
                        // that column of moz_cookies.
                        commandText = string.IsNullOrEmpty(commandText) ? string.Format("(baseDomain not like {0}", parameterName) : string.Format("{0} and baseDomain not like {1}", commandText, parameterName);
                        parameters.Add(new System.Data.SQLite.SQLiteParameter(parameterName, "%" + pref + "%"));
                    }
                    commandText = string.IsNullOrEmpty(commandText) ? commandText : (commandText + ")");
                }
                using (var connection = new System.Data.SQLite.SQLiteConnection($"Data Source={cookiePath}"))
                using (var command = new System.Data.SQLite.SQLiteCommand(string.IsNullOrEmpty(commandText) ? "SELECT COUNT(*) FROM moz_cookies" : $"SELECT COUNT(*) FROM moz_cookies WHERE {commandText}", connection))
                {
                    command.Parameters.AddRange(parameters.ToArray());

                    connection.Open();
                    return Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(ex, "MIDALINHelper => GetMozillaFirefoxCookieCount");
                return 0;
            }
        }

        /// <summary>
        /// Get the File count without Whitelist.
        /// </summary>
        /// <param name="folderPath">Folder path</param>
        /// <returns>file count as int</returns>
        private int GetFileCountWithoutWhitelist(string folderPath)
        {
            // Counts files under the folder tree whose text contains none of the default whitelist
            // entries, compared in lower case. With an empty whitelist every readable file counts.
            // A file that throws while being read is skipped without counting. An error while
            // listing the folder returns 0.
            int count = 0;
            bool isCookieNotPresent = true;
            var cookieWhitelists = ReadDefaultCookieWhiteListEntry();
            try
            {
                foreach (var file in Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories))
                {
                    try
                    {
                        if (!File.Exists(file))
                        {
                            continue;
                        }
                        foreach (string wl in cookieWhitelists)
                        {
                            // The file is read up to twice for each whitelist entry, so the cost
                            // grows with file size times the number of entries.
                            if (!String.IsNullOrEmpty(File.ReadAllText(file)) && File.ReadAllText(file).ToLower().Contains(wl.ToLower()))
                            {
                                isCookieNotPresent = false;
                                break;
                            }
                        }
                        if (isCookieNotPresent) count++;
                        isCookieNotPresent = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(ex, "MIDALINHelper => GetFileCountWithoutWhitelist");
            }
            return count;
        }

        ///<summary>
        /// Manage the Cookie's of Internet Explorer.
        ///</summary>
        ///<returns>Cookie count as integer</returns>
        public int GetIECookieCount()
        {
            try
            {
                int count = 0;

                // Counts files, not individual cookies. It counts the user's Cookies folder, or
                // the roaming Microsoft\Windows\Cookies folder when the first does not exist, plus
                // two shared-object folders under roaming AppData, each searched recursively.
                string cookiesPath = Environment.GetFolderPath(Environment.SpecialFolder.Cookies);//Check at first place the user's Cookies folder
                if (Directory.Exists(cookiesPath))
                {
                    count += Directory.GetFiles(cookiesPath, "*", SearchOption.AllDirectories).Length;
                }
                else
                {
                    cookiesPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Cookies");//Check at first place like Roaming\Microsoft\Windows\Cookies
                    if (Directory.Exists(cookiesPath))
                        count += Directory.GetFiles(cookiesPath, "*", SearchOption.AllDirectories).Length;
                }

                cookiesPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Macromedia\Flash Player\#SharedObjects");
                if (Directory.Exists(cookiesPath))
                {
                    count += Directory.GetFiles(cookiesPath, "*", SearchOption.AllDirectories).Length;
                }

                cookiesPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Macromedia\Flash Player\macromedia.com");
                if (Directory.Exists(cookiesPath))
                {
                    count += Directory.GetFiles(cookiesPath, "*", SearchOption.AllDirectories).Length;
                }

                return count;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(ex, "MIDALINHelper => GetIECookieCount");
                return 0;
            }
        }

        ///<summary>
        /// Manage the Cookie's of Microsoft Edge.
        ///</summary>
        ///<returns>Cookie count as integer</returns>
        public int GetEdgeCookieCount()
        {
            try
            {
                // Starts from the GetIECookieCount total, so Edge's figure includes those files.
                // Each Edge package folder below adds its Cookies or DOMStore files, but only if
                // it exists.
                int count = GetIECookieCount();
                // First type of edge cookie path (AC1 or AC2)
                string cookiesPath = System.Environment.GetEnvironmentVariable("LocalAppData") + @"\Packages\Microsoft.MicrosoftEdge_8wekyb3d8bbwe";
                string edgeCookiesPath = cookiesPath + @"\AC\#!001\MicrosoftEdge\Cookies";
                if (Directory.Exists(edgeCookiesPath)) count += Directory.GetFiles(edgeCookiesPath, "*", SearchOption.AllDirectories).Length;
                edgeCookiesPath = cookiesPath + @"\AC\#!002\MicrosoftEdge\Cookies";
                if (Directory.Exists(edgeCookiesPath)) count += Directory.GetFiles(edgeCookiesPath, "*", SearchOption.AllDirectories).Length;
                edgeCookiesPath = cookiesPath + @"\AC\MicrosoftEdge\Cookies";
                if (Directory.Exists(edgeCookiesPath)) count += Directory.GetFiles(edgeCookiesPath, "*", SearchOption.AllDirectories).Length;
                // second type of edge cookie path
                if (Directory.Exists(cookiesPath + @"\AC\#!001\MicrosoftEdge\User\Default\DOMStore"))
                    count += Directory.GetFiles(cookiesPath + @"\AC\#!001\MicrosoftEdge\User\Default\DOMStore", "*", SearchOption.AllDirectories).Length;
                if (Directory.Exists(cookiesPath + @"\AC\#!002\MicrosoftEdge\User\Default\DOMStore"))
                    count += Directory.GetFiles(cookiesPath + @"\AC\#!002\MicrosoftEdge\User\Default\DOMStore", "*", SearchOption.AllDirectories).Length;
                return count;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(ex, "MIDALINHelper => GetEdgeCookieCount");
                return 0;
            }
        }

        /// <summary>
        /// Get the Edge cookie count without Whitelist
        /// </summary>
        /// <param name="folderPath">Folder path</param>
        /// <returns>File count as int</returns>
        [Obsolete]
        private int GetEdgeFileCountWithoutWhitelist(string folderPath)
        {
            try
            {
                int count = 0;
                bool isCookieNotPresent = true;
                // Uses the merged user and default whitelist. Each file name is matched against a
                // pattern built from the part of an entry before its last dot, so "example.com"
                // contributes "example". Files that match any entry are left out of the count.
                var cookieWhitelists = ReadCookieWhiteListEntry();

                foreach (var file in Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories))
                {
                    if (!File.Exists(file))
                    {
                        continue;
                    }
                    foreach (string c in cookieWhitelists)
                    {
                        string validCookieString = c.Substring(0, c.LastIndexOf("."));
                        bool isRegex = false;
                        string pattern = "w*(" + validCookieString + "[[0-9]*].xml)$";
                        isRegex = Regex.IsMatch(Path.GetFileName(file), pattern);

                        if (isRegex)
                        {
                            isCookieNotPresent = false;
                            break;
                        }
                    }
                    if (isCookieNotPresent) count++;
                    isCookieNotPresent = true;
                }
                return count;

            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(ex, "MIDALINHelper => GetEdgeFileCountWithoutWhitelist");
                return 0;
            }
        }

        ///<summary>
        /// To list out the cookies count from available browsers
        ///</summary>
        ///<returns>Available browsers cookie count</returns>
        public MileZa.Models.BrowserCookieCount GetCookieCount()
        {
            try
            {
                BrowserFingerprinting browser = new BrowserFingerprinting();
                // Each browser is counted only when bfp reports it installed, otherwise 0. The
                // total is the plain sum of the five figures, and Edge's figure already contains
                // the IE file count.
                BrowserCookieCount browserCookieCount = new BrowserCookieCount
                {
                    GoogleChrome = browser.IsChromeBrowserInstalled() ? GetGoogleChromeCookieCount() : 0,
                    Opera = browser.IsOperaBrowserInstalled() ? GetOperaCookieCount() : 0,
                    MozillaFirefox = browser.IsFirefoxBrowserInstalled() ? GetMozillaFirefoxCookieCount() : 0,
                    InternetExplorer = browser.IsIEBrowserInstalled() ? GetIECookieCount() : 0,
                    MicrosoftEdge = browser.IsMicrosoftEdgeBrowserInstalled() ? GetEdgeCookieCount() : 0
                };
                browserCookieCount.TotalCookies = browserCookieCount.GoogleChrome + browserCookieCount.MozillaFirefox +
                                                  browserCookieCount.Opera + browserCookieCount.InternetExplorer +
                                                  browserCookieCount.MicrosoftEdge;

                return browserCookieCount;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(ex, "MIDALINHelper => GetCookieCount");
                return new BrowserCookieCount();
            }
        }

        ///<summary>
        /// Get the weekly Cookies cleared count.
        ///</summary>
        ///<returns>count value as integer</returns>
        public int? GetWeeklyCookiesCleared()
        {
            try
            {
                configKeyHelper = new ConfigKeyHelper();
                int weeklyCookiesCleared = 0;
                Int32.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearedByWeek), out weeklyCookiesCleared);

                // A zero or unparsable stored count is returned as null, while an exception
                // returns 0.
                return weeklyCookiesCleared != 0 ? weeklyCookiesCleared : default(int?);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetWeeklyCookiesCleared");
                return 0;
            }
        }

        ///<summary>
        /// Get the daily Cookies cleared count.
        ///</summary>
        ///<returns>count value as integer</returns>
        public int? GetCookiesClearedToday()
        {
            try
            {
                configKeyHelper = new ConfigKeyHelper();
                int dailyCookiesCleared = 0;
                Int32.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearedToday), out dailyCookiesCleared);

                // Same convention as the weekly figure: zero or unparsable gives null, and an
                // exception gives 0.
                return dailyCookiesCleared != 0 ? dailyCookiesCleared : default(int?);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetCookiesClearedToday");
                return 0;
            }
        }

        ///<summary>
        /// Get the cookie cleared schedular value by time.
        ///</summary>
        ///<returns>Cookie cleared scheduler value</returns>
        public CookieClearScheduler GetCookieClearSchedulerParam()
        {
            var cookieClearSchedulerParam = new CookieClearScheduler();
            try
            {
                configKeyHelper = new ConfigKeyHelper();

                Dictionary<string, string> appValues = new Dictionary<string, string>();
                appValues.Add(Constants.ConfigKey.CookieClearIntervalCH, "");
                appValues.Add(Constants.ConfigKey.CookieClearIntervalFF, "");
                appValues.Add(Constants.ConfigKey.CookieClearIntervalOpera, "");
                appValues.Add(Constants.ConfigKey.CookieClearIntervalIE, "");
                appValues.Add(Constants.ConfigKey.CookieClearIntervalEdge, "");
                configKeyHelper.GetAppConfigItemValues(ref appValues);

                // Fields are filled one at a time. Convert.ToInt16 throws on empty or non-numeric
                // text, which leaves that field and the later ones at their defaults while earlier
                // fields keep their parsed values.
                cookieClearSchedulerParam.CookieClearSchedulerCH = Convert.ToInt16(appValues[Constants.ConfigKey.CookieClearIntervalCH]);
                cookieClearSchedulerParam.CookieClearSchedulerFF = Convert.ToInt16(appValues[Constants.ConfigKey.CookieClearIntervalFF]);
                cookieClearSchedulerParam.CookieClearSchedulerOpera = Convert.ToInt16(appValues[Constants.ConfigKey.CookieClearIntervalOpera]);
                cookieClearSchedulerParam.CookieClearSchedulerIE = Convert.ToInt16(appValues[Constants.ConfigKey.CookieClearIntervalIE]);
                cookieClearSchedulerParam.CookieClearSchedulerEdge = Convert.ToInt16(appValues[Constants.ConfigKey.CookieClearIntervalEdge]);

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetCookieClearSchedulerParam");
            }
            return cookieClearSchedulerParam;
        }

        ///<summary>
        /// Enable the Cookie cleared scheduler by time.
        ///</summary>
        ///<param name="ClearCookiesIntervalSelection">ClearCookiesIntervalSelection</param>
        ///<param name="isChromeScheduled">isChromeScheduled</param>
        ///<param name="isFirefoxScheduled">isFirefoxScheduled</param>
        ///<param name="isOperaScheduled">isOperaScheduled</param>
        ///<param name="isIEScheduled">isIEScheduled</param>
        ///<param name="isEdgeScheduled">isEdgeScheduled</param>
        
        public string EnableCookieClearingScheduler(int ClearCookiesIntervalSelection, bool isChromeScheduled, bool isFirefoxScheduled, bool isOperaScheduled, bool isIEScheduled, bool isEdgeScheduled)
        {
            string value = String.Empty;
            configKeyHelper = new ConfigKeyHelper();
            try
            {
                // The enabled flag is written before the selection is checked, so a selection
                // outside 0 to 5 still enables scheduling and returns an empty string.
                configKeyHelper.Update(Constants.ConfigKey.EnabledSchedCookieClearing, "true");

                // Selections 0 to 5 map to 168, 24, 12, 6, 3 and 1 hours, the same strings
                // GetCookieSchedulerScore scores from 5 down to 0.
                switch (ClearCookiesIntervalSelection)
                {
                    case 0:
                        value = "168";
                        break;
                    case 1:
                        value = "24";
                        break;
                    case 2:
                        value = "12";
                        break;
                    case 3:
                        value = "6";
                        break;
                    case 4:
                        value = "3";
                        break;
                    case 5:
                        value = "1";
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => EnableCookieClearingScheduler");
            }
            return value;
        }

        ///<summary>
        /// Disable the Cookie cleared scheduler by time.
        ///</summary>
        
        public void DisableCookieClearingScheduler()
        {
            try
            {
                configKeyHelper = new ConfigKeyHelper();
                // Only the master flag is cleared. The stored per-browser intervals remain, and
                // GetPrivacyScore still counts them.
                configKeyHelper.Update(Constants.ConfigKey.EnabledSchedCookieClearing, "false");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => DisableCookieClearingScheduler");
            }
        }

        ///<summary>
        /// Read the Default Cookie Whitelist file content.
        ///</summary>
        ///<returns>List of Cookie Whitelist items</returns>
        private List<string> ReadDefaultCookieWhiteListEntry()
        {
            List<string> list = new List<string>();
            try
            {
                // Reads the default whitelist under the app's local data folder; a file that does
                // not exist gives an empty list. Lines are deduplicated as read, then null lines
                // are dropped and the rest lower-cased and trimmed, so blank lines remain as empty
                // strings.
                string defaultCookieWhiteListFilepath = Constants.LocalAppDataFolder.LocalAppDataMIDALINPath + @"\MIDALINAntiTrackFiles\DefaultCookieWhitelist.txt";
                if (File.Exists(defaultCookieWhiteListFilepath))
                {
                    list = File.ReadAllLines(defaultCookieWhiteListFilepath).Distinct().ToList();
                }

                list = list.Where(c => c != null).Select(c => c.ToLower().Trim()).ToList();

                return list;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(ex, "MIDALINHelper => ReadDefaultCookieWhiteListEntry:- Read the cookie-white-List entry's.");
                return new List<string>();
            }
        }

        ///<summary>
        /// Read the Cookie Whitelist file content.
        ///</summary>
        ///<returns>List of Default/User Cookie Whitelist items</returns>
        private List<string> ReadCookieWhiteListEntry()
        {
            List<string> list = new List<string>();
            try
            {
                string cookieWhiteListFilepath = Constants.LocalAppDataFolder.LocalAppDataMIDALINPath + @"\MIDALINAntiTrackFiles\CookieWhitelist.txt";
                string defaultCookieWhiteListFilepath = Constants.LocalAppDataFolder.LocalAppDataMIDALINPath + @"\MIDALINAntiTrackFiles\DefaultCookieWhitelist.txt";
                // The default list is merged only when the user list exists, so without the user
                // file the result is empty even if the default file exists. Union removes exact
                // duplicates before lower-casing.
                if (File.Exists(cookieWhiteListFilepath))
                {
                    list = File.ReadAllLines(cookieWhiteListFilepath).ToList();
                    if (File.Exists(defaultCookieWhiteListFilepath))
                    {
                        var defaultList = File.ReadAllLines(defaultCookieWhiteListFilepath).ToList();
                        list = list.Union(defaultList).ToList();
                    }
                }

                list = list.Where(c => c != null).Select(c => c.ToLower().Trim()).ToList();

                return list;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(ex, "MIDALINHelper => ReadCookieWhiteListEntry:- Read the cookie-white-List entry's.");
                return new List<string>();
            }
        }

        ///<summary>
        /// Get the browser Obfuscation Status.
        ///</summary>
        ///<returns>Browser Obfuscation Status</returns>
        public BrowserStatus GetBrowsersObfuscationStatus()
        {
            BrowserStatus browserobfuscationStatus = new BrowserStatus();
            try
            {
                configKeyHelper = new ConfigKeyHelper();

                Dictionary<string, string> appValues = new Dictionary<string, string>()
                {
                    {Constants.ConfigKey.GlobalFGChangesCH,""},
                    {Constants.ConfigKey.GlobalFGChangesFF,""},
                    {Constants.ConfigKey.GlobalFGChangesOPERA,""},
                    {Constants.ConfigKey.GlobalFGChangesIE,""},
                    {Constants.ConfigKey.GlobalFGChangesEDGE, ""}
                };

                configKeyHelper.GetAppConfigItemValues(ref appValues);

                // The status object is replaced only after all five conversions succeed. If any
                // flag is empty or not a boolean, the all-false status created at the start is
                // returned.
                browserobfuscationStatus = new BrowserStatus
                {
                    Chrome = Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesCH]),
                    Firefox = Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesFF]),
                    Opera = Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesOPERA]),
                    IE = Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesIE]),
                    Edge = Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesEDGE])
                };

                return browserobfuscationStatus;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetBrowsersObfuscationStatus");
                return browserobfuscationStatus;
            }
        }

        ///<summary>
        /// Get the browsers installed on this machine.
        ///</summary>
        ///<returns>Browser Installation Status</returns>
        public BrowserStatus GetBrowserInstallationStatus()
        {
            // The extension-browser check runs first and replaces bfp with a fresh instance, which
            // the IE and Edge checks below reuse. If those checks throw, Chrome, Firefox and Opera
            // keep their values.
            BrowserStatus browserInstallationStatus = GetExtensionBrowserInstallationStatus();
            try
            {
                browserInstallationStatus.IE = bfp.IsIEBrowserInstalled();
                browserInstallationStatus.Edge = bfp.IsMicrosoftEdgeBrowserInstalled();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetBrowserInstallationStatus");
            }
            return browserInstallationStatus;
        }

        ///<summary>
        /// Get the installed browsers that are protected through a browser extension: Chrome, Firefox and Opera.
        ///</summary>
        ///<returns>Browser Installation Status, IE and Edge false</returns>
        public BrowserStatus GetExtensionBrowserInstallationStatus()
        {
            BrowserStatus browserInstallationStatus = new BrowserStatus();
            try
            {
                // Starts all false, and IE and Edge are not set here. An exception keeps whatever
                // flags were set before it.
                bfp = new BrowserFingerprinting();
                browserInstallationStatus.Chrome = bfp.IsChromeBrowserInstalled();
                browserInstallationStatus.Firefox = bfp.IsFirefoxBrowserInstalled();
                browserInstallationStatus.Opera = bfp.IsOperaBrowserInstalled();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetExtensionBrowserInstallationStatus");
            }
            return browserInstallationStatus;
        }

        ///<summary>
        /// Check the extension is there for the selecte browser.
        ///</summary>
        ///<param name="browser">Midalin Browser type</param>
        ///<param name="extensionID">Browser extension id</param>
        ///<returns>true or false</returns>
        public bool IsExtensionInstalledForBrowser(MileZa.Models.AllowedBrowsers? browser, string extensionID)
        {
            // Defaults to true, so IE, Edge, a null browser and any failed check all report the
            // extension as installed. Only Chrome, Firefox and Opera are actually checked.
            bool isExtensionInstalled = true;

            bfp = new BrowserFingerprinting();
            try
            {
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        isExtensionInstalled = bfp.IsChromeExtensionInstalled(extensionID);
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        isExtensionInstalled = bfp.IsFirefoxExtensionInstalled(extensionID);
                        break;
                    case AllowedBrowsers.Opera:
                        isExtensionInstalled = bfp.IsOperaExtensionInstalled(extensionID);
                        break;
                    default:
                        isExtensionInstalled = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => IsExtensionInstalledForBrowser");
            }

            return isExtensionInstalled;
        }

        ///<summary>
        /// Check the extension is Enabled for the selecte browser.
        ///</summary>
        ///<param name="browser">Midalin Browser type</param>
        ///<param name="extensionID">Browser extension id</param>
        ///<returns>true or false</returns>
        public bool IsBrowserExtensionEnabled(MileZa.Models.AllowedBrowsers? browser, string extensionID)
        {
            // Same default-true rule as IsExtensionInstalledForBrowser: only Chrome, Firefox and
            // Opera are checked, and a failure reports enabled.
            bool isExtensionEnabled = true;

            bfp = new BrowserFingerprinting();
            try
            {
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        isExtensionEnabled = bfp.IsChromeExtensionEnabled(extensionID);
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        isExtensionEnabled = bfp.IsFirefoxExtensionEnabled(extensionID);
                        break;
                    case AllowedBrowsers.Opera:
                        isExtensionEnabled = bfp.IsOperaExtensionEnabled(extensionID);
                        break;
                    default:
                        isExtensionEnabled = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => IsBrowserExtensionEnabled");
            }

            return isExtensionEnabled;
        }

        /// <summary>
        /// Opens Chrome browser with extension page, since we can not do silent install of Chrome Extension.
        /// </summary>
        public void OpenChromeWithExtensionPage(string extensionPath)
        {
            try
            {
                // Looks for the executable at the two standard Program Files locations, then in
                // the CHROME_PATH environment variable, then in the App Paths default value. It
                // starts the first one found, with extensionPath as its argument.
                if (File.Exists("C:\\Program Files (x86)\\Google\\Chrome\\Application\\chrome.exe"))
                {
                    Process.Start("C:\\Program Files (x86)\\Google\\Chrome\\Application\\chrome.exe", extensionPath);
                }
                else if (File.Exists("C:\\Program Files\\Google\\Chrome\\Application\\chrome.exe"))
                {
                    Process.Start("C:\\Program Files\\Google\\Chrome\\Application\\chrome.exe", extensionPath);
                }
                else if (Environment.GetEnvironmentVariable("CHROME_PATH") != null)
                {
                    string ChromePath = Environment.GetEnvironmentVariable("CHROME_PATH");
                    Process.Start(ChromePath, extensionPath);
                }
                else
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe");
                    string Chromeurl = (string)key.GetValue(null);
                    Process.Start(Chromeurl, extensionPath);
                    key.Close();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => OpenChromeWithExtensionPage");
            }

        }

        /// <summary>
        /// Opens Opera browser with extension page, since we can not do silent install of Chrome Extension.
        /// </summary>
        public void OpenOperaWithExtensionPage()
        {
            try
            {
                // The argument is LOCALAPPDATA with OperaExtensionPath appended as plain text,
                // with no separator added in between.
                string baseAddress = Environment.GetEnvironmentVariable("localappdata");
                string extensionAddress = baseAddress + Constants.ConfigKey.OperaExtensionPath;

                // launcher.exe is looked up in both Program Files folders, then in OPERA_PATH,
                // then in the folder named by the per-user Last Stable Install Path value.
                if (File.Exists("C:\\Program Files (x86)\\Opera\\launcher.exe"))
                {
                    Process.Start("C:\\Program Files (x86)\\Opera\\launcher.exe", extensionAddress);
                }
                else if (File.Exists("C:\\Program Files\\Opera\\launcher.exe"))
                {
                    Process.Start("C:\\Program Files\\Opera\\launcher.exe", extensionAddress);
                }
                else if (Environment.GetEnvironmentVariable("OPERA_PATH") != null)
                {
                    string operaPath = Environment.GetEnvironmentVariable("OPERA_PATH");
                    Process.Start(operaPath, extensionAddress);
                }
                else
                {
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Opera Software");
                    string operaurl = (string)key.GetValue("Last Stable Install Path");
                    Process.Start(operaurl + "\\launcher.exe", extensionAddress);
                    key.Close();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => OpenOperaWithExtensionPage");
            }

        }

        /// <summary>
        /// Opens Firefox browser with extension page, since we can not do silent install of Chrome Extension.
        /// </summary>
        public void OpenFirefoxWithExtensionPage()
        {
            try
            {
                // Registers the app's extension in the Firefox profile. It copies every file from
                // the Support\FireFoxExtension folder into the profile's extensions folder and
                // inserts an add-on entry into extensions.json. It then kills Firefox and restarts
                // it on about:addons. Nothing is written when no profile is found, and nothing
                // after the copy runs when the support folder is empty.
                string profile = ReadFirefoxProfile();

                if (!string.IsNullOrEmpty(profile))
                {
                    configKeyHelper = new ConfigKeyHelper();

                    // The profile value is taken in the form "Profiles/<name>". Element 1 after
                    // splitting on '/' is the profile folder name; a value without a slash throws
                    // into the catch.
                    string[] profileArr = profile.Split('/');
                    string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string mozilla = Path.Combine(appData, "Mozilla");
                    string firefox = Path.Combine(mozilla, "firefox");
                    string profiles = Path.Combine(firefox, "Profiles");
                    string selectedProfile = Path.Combine(profiles, profileArr[1]);
                    string extensionsFolder = Path.Combine(selectedProfile, "extensions");
                    string extensionsJson = Path.Combine(selectedProfile, "extensions.json");
                    string extensionsContent = File.ReadAllText(extensionsJson);

                    bool isMidalinSupportExtensionExist = false;

                    string[] MidalinSupportExtension = Directory.GetFiles(Constants.LocalAppDataFolder.LocalAppDataMIDALINPath + "\\Support\\FireFoxExtension");
                    string MidalinSupportExtensionName = "";
                    string ExtensionPath = "";

                    foreach (string MidalinSupportExtensionFilePath in MidalinSupportExtension)
                    {
                        MidalinSupportExtensionName = Path.GetFileName(MidalinSupportExtensionFilePath);
                        ExtensionPath = Path.Combine(extensionsFolder, MidalinSupportExtensionName);
                        // Files with the same name are overwritten, so repeated runs refresh the
                        // copies.
                        File.Copy(MidalinSupportExtensionFilePath, ExtensionPath, true);
                        isMidalinSupportExtensionExist = true;
                    }


                    if (isMidalinSupportExtensionExist)
                    {
                        int extensionJsonContentLength = extensionsContent.Length;
                        // The new entry goes just before the last ']' in the file. Example:
                        // content ending in "...}]}" is split into everything before that bracket
                        // and "]}", then rejoined as the first part + "," + entry + "]}".
                        int lastIndexLength = extensionsContent.LastIndexOf(']');
                        int contentLength = extensionJsonContentLength - lastIndexLength;
                        int indexStartPosition = extensionsContent.Length - contentLength;
                        string json = extensionsContent.Substring(0, extensionsContent.Length - contentLength);
                        string json1 = extensionsContent.Substring(indexStartPosition, extensionJsonContentLength - indexStartPosition);
                        var builder = new StringBuilder();
                        builder.Append("{ \"id\":");
                        builder.Append("\"");
                        // The id is the FF_Extn_File file name wrapped in braces, and descriptor
                        // and sourceURI point at that file inside the extensions folder. The
                        // remaining fields are fixed values.
                        builder.Append("{" + Path.GetFileName(configKeyHelper.GetAppValue("FF_Extn_File")) + "}");
                        builder.Append("\"");

                        builder.Append(",\"syncGUID\":\"QLoNbLXNzfAJ\",\"location\":\"app-profile\",\"version\":\"0.1\",\"type\":\"extension\",\"internalName\":null,\"updateURL\":null,");
                        builder.Append("\"updateKey\":null,\"optionsURL\":null,\"optionsType\":null,\"aboutURL\":null,\"iconURL\":null,\"icon64URL\":null,");
                        builder.Append("\"defaultLocale\":{\"name\":\"EllaLio\",\"description\":\"a basic add-on\",\"creator\":null,\"homepageURL\":null},\"visible\":true,\"active\":true,\"userDisabled\":false,");
                        builder.Append("\"appDisabled\":false,\"descriptor\":\"");

                        builder.Append(Path.Combine(extensionsFolder, configKeyHelper.GetAppValue("FF_Extn_File")));

                        builder.Append("\",\"installDate\":");
                        // installDate and updateDate are written as an 18-digit local timestamp
                        // number in yyyyMMddHHmmssffff form.
                        builder.Append(DateTime.Now.ToString("yyyyMMddHHmmssffff"));
                        builder.Append(",\"updateDate\":");
                        builder.Append(DateTime.Now.ToString("yyyyMMddHHmmssffff"));
                        builder.Append(",\"applyBackgroundUpdates\":1,\"bootstrap\":true, \"size\":19495,");

                        builder.Append("\"sourceURI\":\"");
                        builder.Append("file:///" + Path.Combine(extensionsFolder, configKeyHelper.GetAppValue("FF_Extn_File")));
                        builder.Append("\",\"releaseNotesURI\":null,\"softDisabled\":false,\"foreignInstall\":false,\"hasBinaryComponents\":false,\"strictCompatibility\":false,\"locales\":[],");

                        builder.Append("\"targetApplications\":[{\"id\":\"{ec8030f7-c20a-464f-9b0e-13a3a9e97384}\",\"minVersion\":\"26.0\",\"maxVersion\":\"30.0\"}],\"targetPlatforms\":[],\"multiprocessCompatible\":false}");
                        string extension = builder.ToString();
                        string content = json + "," + extension + json1;
                        File.WriteAllText(extensionsJson, content);

                        // Every running process named exactly firefox is killed. Firefox then
                        // starts from the x86 Program Files path if that file exists, otherwise
                        // from the 64-bit path.
                        foreach (var process in Process.GetProcesses())
                        {
                            if (process.ProcessName.ToLower() == "firefox")
                                process.Kill();
                        }
                        if (File.Exists("C:\\Program Files (x86)\\Mozilla Firefox\\firefox.exe"))
                            Process.Start("C:\\Program Files (x86)\\Mozilla Firefox\\firefox.exe", "about:addons");
                        else
                            Process.Start("C:\\Program Files\\Mozilla Firefox\\firefox.exe", "about:addons");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => OpenFirefoxWithExtensionPage");
            }
        }

        ///<summary>
        /// Get the firefox  Profile
        ///</summary>
        ///<returns>Firefox profile path</returns>
        private string ReadFirefoxProfile()
        {
            try
            {
                // Parses profiles.ini through FireFox_Profile and returns the Path entry of a
                // profile section. With more than two sections, only sections whose name contains
                // "Profile" and that have an entry named Default count; otherwise any such section
                // counts. When several qualify, the last one read wins. Returns "" when none
                // qualifies or on error.
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string mozilla = Path.Combine(appData, "Mozilla");
                string firefox = Path.Combine(mozilla, "firefox");
                string profileINI = Path.Combine(firefox, "profiles.ini");
                FireFox_Profile firefoxProfile = new FireFox_Profile(profileINI);
                string profile = "";

                string[] FF_Profile_SectionHeader = firefoxProfile.GetSectionNames();
                if (FF_Profile_SectionHeader != null)
                {
                    if (FF_Profile_SectionHeader.Count() > 2)
                    {
                        foreach (string SectionKey in FF_Profile_SectionHeader)
                        {
                            if (SectionKey.Contains("Profile"))
                            {
                                string[] FF_Profile_Space = firefoxProfile.GetEntryNames(SectionKey);
                                if (FF_Profile_Space != null && FF_Profile_Space.Contains("Default"))
                                {
                                    foreach (string SpaceKey in FF_Profile_Space)
                                    {
                                        if (SpaceKey == "Path")
                                        {
                                            profile = Convert.ToString(firefoxProfile.GetEntryValue(SectionKey, SpaceKey));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (string SectionKey in FF_Profile_SectionHeader)
                        {
                            if (SectionKey.Contains("Profile"))
                            {
                                string[] FF_Profile_Space = firefoxProfile.GetEntryNames(SectionKey);
                                if (FF_Profile_Space != null)
                                {
                                    foreach (string SpaceKey in FF_Profile_Space)
                                    {
                                        if (SpaceKey == "Path")
                                        {
                                            profile = Convert.ToString(firefoxProfile.GetEntryValue(SectionKey, SpaceKey));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return profile;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => ReadFirefoxProfile");
                return "";
            }
        }

        ///<summary>
        /// Launch algoogles browse with the url
        ///</summary>
        ///<param name="url">url</param>
        public void LaunchBrowserForSearch(string url)
        {
            try
            {
                // Opens the URL in the first running browser (Chrome, Firefox, Edge, IE, Opera),
                // else in the default browser, else in the first installed one, in that same
                // order. Executables are started by bare name through the shell, and Edge is
                // started through the microsoft-edge: protocol with the URL appended.
                string UrlToLaunch = url;

                Process[] ExplorerProcess = Process.GetProcessesByName("chrome");
                if ((ExplorerProcess.Length != 0))
                {
                    Process.Start("chrome", UrlToLaunch);
                    return;
                }

                Process[] FireFoxProcess = Process.GetProcessesByName("firefox");
                if ((FireFoxProcess.Length != 0))
                {
                    Process.Start("firefox", UrlToLaunch);
                    return;
                }

                Process[] EdgeExplorerProcess = Process.GetProcessesByName("microsoft-edge:");
                if ((EdgeExplorerProcess.Length != 0))
                {
                    Process.Start("microsoft-edge:" + UrlToLaunch);
                    return;
                }

                Process[] IEExplorerProcess = Process.GetProcessesByName("iexplore");
                if ((IEExplorerProcess.Length != 0))
                {
                    Process.Start("iexplore", UrlToLaunch);
                    return;
                }
                Process[] OperaExplorerProcess = Process.GetProcessesByName("opera");
                if ((OperaExplorerProcess.Length != 0))
                {
                    Process.Start("opera", UrlToLaunch);
                    return;
                }

                if (LaunchDefaultBrowserForSearch(UrlToLaunch)) return;

                //Opens the browser with Priority manner.
                if (bfp.IsChromeBrowserInstalled())
                {
                    Process.Start("chrome", UrlToLaunch);
                    return;
                }
                if (bfp.IsFirefoxBrowserInstalled())
                {
                    Process.Start("firefox", UrlToLaunch);
                    return;
                }
                if (bfp.IsMicrosoftEdgeBrowserInstalled())
                {
                    Process.Start("microsoft-edge:" + UrlToLaunch);
                    return;
                }
                if (bfp.IsIEBrowserInstalled())
                {
                    Process.Start("iexplore", UrlToLaunch);
                    return;
                }
                if (bfp.IsOperaBrowserInstalled())
                {
                    Process.Start("opera", UrlToLaunch);
                    return;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => LaunchBrowserForSearch");
            }
        }

        /// <summary>
        ///  Launch the default browser with the url
        /// </summary>
        /// <param name="installURL"></param>
        /// <returns></returns>
        private bool LaunchDefaultBrowserForSearch(string installURL)
        {
            bool isDefaultBrowserOpened = false;
            try
            {
                // Reads Progid from the per-user default-browser key and starts the browser whose
                // key text it contains, checked in a fixed order. No match returns false, and a
                // key that does not exist throws into the catch, which also returns false.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.DefaultBrowserPath);
                string progId = Convert.ToString(key.GetValue("Progid"));
                key.Close();

                if (progId.Contains(Constants.BrowserKeys.Google))
                {
                    Process.Start("chrome", installURL);
                    isDefaultBrowserOpened = true;
                }

                else if (progId.Contains(Constants.BrowserKeys.Firefox))
                {
                    Process.Start("firefox", installURL);
                    isDefaultBrowserOpened = true;
                }

                else if (progId.Contains(Constants.BrowserKeys.Opera))
                {
                    Process.Start("opera", installURL);
                    isDefaultBrowserOpened = true;
                }
                else if (progId.Contains(Constants.BrowserKeys.IE))
                {
                    Process.Start("iexplore", installURL);
                    isDefaultBrowserOpened = true;
                }
                else if (progId.Contains(Constants.BrowserKeys.Edge))
                {
                    Process.Start("microsoft-edge:" + installURL);
                    isDefaultBrowserOpened = true;
                }

                return isDefaultBrowserOpened;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => LaunchDefaultBrowserForSearch");
                return false;
            }
        }

        /// <summary>
        /// Open New IE320 instance with Url.
        /// </summary>
        /// <param name="url">Url to Load</param>
        /// <returns>InternetExplorer Instance</returns>
        public static InternetExplorer openNewInternetExplorerInstance(string url)
        {
            // Creates the COM object from its fixed CLSID outside the try, so a failure to create
            // it reaches the caller; only navigation and showing the window are logged and
            // swallowed. The returned object can be passed to openNewInternetExplorerTab.
            InternetExplorer ie = (InternetExplorer)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0002DF01-0000-0000-C000-000000000046")));

            try
            {
                object target = url;
                // Type.Missing, passed by ref, fills the optional Flags, TargetFrameName, PostData
                // and Headers arguments of Navigate2.
                ie.Navigate2(ref target, ref missing, ref missing, ref missing, ref missing);
                ie.Visible = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => openNewInternetExplorerInstance");
            }

            return ie;
        }

        /// <summary>
        /// Open New IE320 instance with Url.
        /// </summary>
        /// <param name="ie">InternetExplorer Object</param>
        /// <param name="url">Url to Load</param>
        public static void openNewInternetExplorerTab(ref InternetExplorer ie, string url)
        {
            try
            {
                object target = url;
                // navOpenInNewTab in the Flags argument asks the existing window to open the URL
                // in a new tab rather than replacing its current page.
                object navOpenInNewTab = BrowserNavConstants.navOpenInNewTab;
                ie.Navigate2(ref target, ref navOpenInNewTab, ref missing, ref missing, ref missing);
                ie.Visible = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => openNewInternetExplorerTab");
            }
        }

        ///<summary>
        /// To delete File or Folder
        ///</summary>
        ///<param name="path">File or Folder Path</param>
        /// <param name="IsFolder">Is a Folder</param>

        public void DeleteFolderAndFile(string path, bool IsFolder)
        {
            try
            {
                // For a folder, only files are removed, recursively, and the folder and its
                // subfolders remain as an empty tree. For a single file, File.Delete does nothing
                // if the file does not exist.
                if (IsFolder)
                {
                    ClearFolder(new DirectoryInfo(path));
                }
                else
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => DeleteFolderAndFile");
            }
        }

        ///<summary>
        /// To Clear the Folder
        ///</summary>
        ///<param name="folder">Folder Info</param>

        private void ClearFolder(DirectoryInfo folder)
        {
            try
            {
                // Files are deleted before recursing. The first file that cannot be deleted ends
                // work on this folder and its subfolders, while the caller's loop goes on with
                // sibling folders.
                foreach (FileInfo file in folder.GetFiles()) { file.Delete(); }
                foreach (DirectoryInfo subFolder in folder.GetDirectories()) { ClearFolder(subFolder); }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => ClearFolder");
            }
        }

        ///<summary>
        /// Cleanup is performed at Application startup. CalriVo maintains 100 MIDALINList entries and 100 Fingerprint entries for last seven days. 
        ///</summary>

        public void ClearOldEllaLioEntries()
        {
            try
            {
                // The work runs on a thread-pool task, and this method returns at once. Exceptions
                // inside the task are captured by the task and do not reach the catch below, which
                // covers only starting the task.
                Task.Factory.StartNew(() =>
                {
                    var AllActivityDetailsList = entriesHelper.GetAllActivityDetailsList();
                    // Entries with a source URL are tracking entries and those without are
                    // fingerprint entries; each kind is trimmed separately with the same rule.
                    var filteredMIDALINList = AllActivityDetailsList?.Where(x => !string.IsNullOrWhiteSpace(x.SourceUrl));
                    if (filteredMIDALINList?.Any() == true)
                    {
                        MIDALINList lastrecord = new MIDALINList();
                        // Keeps at least 100 entries of each kind. Example: 30 entries in the last
                        // seven days means 70 older ones are kept too. Older entries are ordered
                        // by Id descending, 70 are skipped, and the next one's Id goes to the
                        // delete call. With 100 or more recent entries, the newest entry older
                        // than seven days is chosen instead.
                        int lastsevenDaysMIDALINListCount = filteredMIDALINList.Where(x => x.TrackedDate <= DateTime.Now && x.TrackedDate >= DateTime.Now.AddDays(-7)).Count();
                        if (lastsevenDaysMIDALINListCount < 100)
                        {
                            lastrecord = filteredMIDALINList?.Where(x => x.TrackedDate < DateTime.Now.AddDays(-7))?.OrderByDescending(y => y.Id)?.Skip(100 - lastsevenDaysMIDALINListCount).FirstOrDefault();
                        }
                        else
                        {
                            //Ignore where 1st 100 records containing last 7 days entry to delete closer entryID to beyond 7 days.
                            lastrecord = filteredMIDALINList?.Where(x => x.TrackedDate <= DateTime.Now.AddDays(-7))?.OrderByDescending(y => y.Id)?.FirstOrDefault();
                        }

                        if (lastrecord != null)
                        {
                            // Only the chosen Id is passed; which rows DeleteTrackOffEntries
                            // removes relative to it is decided there.
                            entriesHelper.DeleteTrackOffEntries(lastrecord.Id);
                        }
                    }

                    var filteredFingerPrintList = AllActivityDetailsList?.Where(x => string.IsNullOrWhiteSpace(x.SourceUrl));
                    if (filteredFingerPrintList?.Any() == true)
                    {
                        MIDALINList lastrecord = new MIDALINList();
                        // Same arithmetic as above, applied to fingerprint entries, with the
                        // chosen Id passed to DeleteFingerPrintEntries.
                        int lastsevenDaysFGListCount = filteredFingerPrintList.Where(x => x.TrackedDate <= DateTime.Now && x.TrackedDate >= DateTime.Now.AddDays(-7)).Count();
                        if (lastsevenDaysFGListCount < 100)
                        {
                            lastrecord = filteredFingerPrintList?.Where(x => x.TrackedDate < DateTime.Now.AddDays(-7))?.OrderByDescending(y => y.Id)?.Skip(100 - lastsevenDaysFGListCount).FirstOrDefault();
                        }
                        else
                        {
                            //Ignore where 1st 100 records containing last 7 days entry to delete closer entryID to beyond 7 days.
                            lastrecord = filteredFingerPrintList?.Where(x => x.TrackedDate <= DateTime.Now.AddDays(-7))?.OrderByDescending(y => y.Id)?.FirstOrDefault();
                        }

                        if (lastrecord != null)
                        {
                            entriesHelper.DeleteFingerPrintEntries(lastrecord.Id);
                        }
                    }
                });

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => ClearOldEllaLioEntries");
            }
        }

        ///<summary>
        /// Get the  Fingerprint status for browsers.
        ///</summary>
        ///<returns>Browser Status</returns>
        public BrowserStatus GetFingerprintStatusforBrowsers()
        {
            BrowserStatus browserStatus = new BrowserStatus();
            try
            {
                Dictionary<string, string> appValues = new Dictionary<string, string>() {
                    {Constants.ConfigKey.GlobalFGChangesIE,""},
                    {Constants.ConfigKey.GlobalFGChangesFF,""},
                    {Constants.ConfigKey.GlobalFGChangesCH,""},
                    {Constants.ConfigKey.GlobalFGChangesOPERA,""},
                    {Constants.ConfigKey.GlobalFGChangesEDGE, ""}
                };
                // Uses the current configKeyHelper instance without replacing it. Flags are
                // converted in order, so an empty or non-boolean value leaves that browser and the
                // ones after it false.
                configKeyHelper.GetAppConfigItemValues(ref appValues);

                browserStatus.IE = Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesIE]);
                browserStatus.Firefox = Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesFF]);
                browserStatus.Chrome = Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesCH]);
                browserStatus.Opera = Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesOPERA]);
                browserStatus.Edge = Convert.ToBoolean(appValues[Constants.ConfigKey.GlobalFGChangesEDGE]);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => GetFingerprintStatusforBrowsers");
            }
            return browserStatus;
        }

        ///<summary>
        /// Call the SDK Library to start Fingerprinting for requested browser based on the config value.
        ///</summary>
        ///<returns>true or false</returns>
        public bool ObfuscationForRequestedBrowser()
        {
            try
            {
                List<ObfuscationRequest> obfuscationRequests = new List<ObfuscationRequest>();
                bool result = false;
                BrowserStatus browserStatus = GetFingerprintStatusforBrowsers();

                // When all five fingerprint flags are on, one request per browser goes through
                // bfp's all-browsers call. Chrome, Firefox and Opera carry their extension IDs,
                // and IE and Edge carry an empty ID.
                bool isAllBrowserObfuscated = browserStatus.IE && browserStatus.Firefox && browserStatus.Chrome && browserStatus.Opera && browserStatus.Edge;
                if (isAllBrowserObfuscated)
                {
                    //Obfuscate for all the browsers.
                    obfuscationRequests.Add(new ObfuscationRequest { Browser = Browsers.InternetExplorer, ExtensionID = string.Empty });
                    obfuscationRequests.Add(new ObfuscationRequest { Browser = Browsers.MicrosoftEdge, ExtensionID = string.Empty });
                    obfuscationRequests.Add(new ObfuscationRequest { Browser = Browsers.GoogleChrome, ExtensionID = Constants.ConfigKey.ChromeExtensionID });
                    obfuscationRequests.Add(new ObfuscationRequest { Browser = Browsers.Firefox, ExtensionID = Constants.ConfigKey.FirefoxExtensionID });
                    obfuscationRequests.Add(new ObfuscationRequest { Browser = Browsers.Opera, ExtensionID = Constants.ConfigKey.OperaExtensionID });
                    result = bfp.ObfuscateForAll(obfuscationRequests);
                }
                else
                {
                    //Obfuscate for requested browsers only
                    if (browserStatus.IE)
                    {
                        obfuscationRequests.Add(new ObfuscationRequest { Browser = Browsers.InternetExplorer, ExtensionID = string.Empty });
                    }
                    if (browserStatus.Firefox)
                    {
                        obfuscationRequests.Add(new ObfuscationRequest { Browser = Browsers.Firefox, ExtensionID = Constants.ConfigKey.FirefoxExtensionID });
                    }
                    if (browserStatus.Edge)
                    {
                        obfuscationRequests.Add(new ObfuscationRequest { Browser = Browsers.MicrosoftEdge, ExtensionID = string.Empty });
                    }
                    if (browserStatus.Chrome)
                    {
                        obfuscationRequests.Add(new ObfuscationRequest { Browser = Browsers.GoogleChrome, ExtensionID = Constants.ConfigKey.ChromeExtensionID });
                    }
                    if (browserStatus.Opera)
                    {
                        obfuscationRequests.Add(new ObfuscationRequest { Browser = Browsers.Opera, ExtensionID = Constants.ConfigKey.OperaExtensionID });
                    }

                    // Otherwise only the flagged browsers are requested, through the per-browser
                    // call. With none flagged no call is made, and the result stays false.
                    if (obfuscationRequests.Any()) result = bfp.ObfuscateForRequested(obfuscationRequests);
                }

                return result;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINHelper => ObfuscationForRequestedBrowser");
                return false;
            }
        }
    }
}
