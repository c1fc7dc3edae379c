/*
 * Holds the program's fixed text and numbers in nested static classes grouped by use: IPM timing
 * and codes, analytics hit fields, stored setting names, registry paths, browser names and keys,
 * help links and a language resource slot. Most members are static readonly fields, set once when
 * their class is first touched and unchangeable afterwards. AppSettingsConfig, LocalAppDataFolder,
 * ApplicationConst and Dictionary instead hold plain static fields that any code can overwrite, so
 * they act as state shared by the whole process. The analytics host is the one value here read
 * from the environment, and it is read again on every access through AddressSetting.
 */
using MyLibrary;
using System;
using System.Collections.Generic;

namespace MileZa.ModelHelper {
    /// <summary>
    /// Being static, the class cannot be instantiated; the nested classes give each group its own
    /// prefix, as in Constants.GAConfig.Screenview.Dashboard.
    /// </summary>
    public static class Constants {

        /// <summary>
        /// An address the program sends to: the environment variable of that name when it is set
        /// (runs and tests set it to an address on this machine), else the address given.
        /// </summary>
        public static string AddressSetting(string variable, string address) {
            // The process environment is read on every call and nothing is cached, so a variable
            // changed while the program runs takes effect on the next call.
            string value = Environment.GetEnvironmentVariable(variable);
            // Unset (null), empty and whitespace-only values all fall back. With the variable set
            // to three spaces, the given address is returned; with it set to a host name, that
            // text is returned exactly as stored, without trimming.
            return string.IsNullOrWhiteSpace(value) ? address : value;
        }

        /// <summary>
        /// IPM link
        /// </summary>
        public static class IPMConfig {

            /// <summary>
            /// Fixed at build time as a readonly field, unlike the analytics host, which an
            /// environment variable can redirect without rebuilding.
            /// </summary>
            public static readonly string IPMUrl = "https://ipm-provider.example/";
            /// <summary>
            /// The three wait values carry no unit in their type; the unit is set by whichever code
            /// waits on them.
            /// </summary>
            public static readonly int LaunchWait = 300;
            public static readonly int ExceptionWait = 300;
            /// <summary>
            /// According to the comment on p_atlt, reaching this count of exceptions is one of the
            /// two conditions that open IPM.
            /// </summary>
            public static readonly int MaxTryOnException = 5;
            public static readonly int IterationIPMWait = 86400;


            /// <summary>
            /// These are names of stored values, not times. The text of each one equals its own
            /// field name, so a stored entry can be found by searching for the field name.
            /// </summary>
            public static readonly string epochAtInstall = "epochAtInstall";
            public static readonly string epochForNextIPM = "epochForNextIPM";
            public static readonly string epochAtLastIPM = "epochAtLastIPM";
            public static readonly string epochAtLicenseActivate = "epochAtLicenseActivate";
            public static readonly string epochAtPreAuthActivate = "epochAtPreAuthActivate";
            /// <summary>
            /// Follows the same rule as the epoch names around it: its text is its own field name.
            /// </summary>
            public static readonly string avgpa = "avgpa";
            public static readonly string epochAtLicenseDisabled = "epochAtLicenseDisabled";




            // p_atlt (open IPM at timeout OR on maximum trie on exception)
            public static readonly int p_atlt = 0;
            //actionOnlineContent
            public static readonly int actionOnlineContent = 1;
            //actionRedirectWebsite 
            public static readonly int actionRedirectWebsite = 2;
            //prod code atl
            public static readonly int p_pro = 91;
            // Element ID for positive nag screen.
            public static readonly int elmNag = 2;
            // Element ID for toaster 
            public static readonly int elmToaster = 85;
            // Element ID for big popup nothing found when key expired
            public static readonly int elmWindow = 234;
        }

        /// <summary>
        /// Google Analytics Constant
        /// </summary>
        public static class GAConfig {
            /// <summary>
            /// Hits go to this host (or to MILEZA_GA_ENDURI when set) with protocol version "1" and
            /// the hit types "screenview" and "event" below. Every field is kept as a string.
            /// </summary>
            public static string EndUri { get { return AddressSetting("MILEZA_GA_ENDURI", "https://www.google-analytics.com"); } }
            /// <summary>
            /// As the summary above says, every field is a string, even where the content is a
            /// number. Code that compares them must use string equality, not numeric equality.
            /// </summary>
            public static readonly string TrackingID = "YOUR_GA_TRACKING_ID";
            public static readonly string ProtocolVersion = "1";
            public static readonly string ApplicationName = "MIDALIN AntiTrack";
            public static readonly string Hittype_Screenview = "screenview";
            public static readonly string Hittype_Event = "event";
            /// <summary>
            /// Held as the string "1", not as a bool. A check must compare against "1"; testing
            /// against true will not compile.
            /// </summary>
            public static readonly string IsProduction = "1";

            /// <summary>
            /// Screen names are lower case with spaces. Three of them share their text with
            /// EventCategory ("dashboard", "browsers" and "my tracks"), so a bare value does not
            /// show which group it came from.
            /// </summary>
            public static class Screenview {
                public static readonly string WelcomeScreen = "welcome";
                public static readonly string Dashboard = "dashboard";
                public static readonly string Browsers = "browsers";
                public static readonly string MyTracks = "my tracks";
                public static readonly string Reports_TrackingFingerprint = "reports tracking/fingerprint activity";
                public static readonly string Reports_PrivacyScore = "reports privacy score";
                /// <summary>
                /// The screen name ends in "popup", while the matching
                /// EventAction.MyTracks_ClearData is just "clear data". The two are not
                /// interchangeable.
                /// </summary>
                public static readonly string MyTracks_ClearData = "clear data popup";
                public static readonly string Settings = "settings popup";
                public static readonly string MyTracks_OpenWhitelist = "open whitelist popup";
                public static readonly string Browsers_ExtensionInstruction = "extension instruction popup";
                public static readonly string ReActivatePopup = "re-activate popup";
            }

            /// <summary>
            /// Eight fixed categories. Each event hit combines one of these with an action from
            /// EventAction and a label from EventLabel.
            /// </summary>
            public static class EventCategory {
                public static readonly string Installation = "installation";
                public static readonly string Dashboard = "dashboard";
                public static readonly string Licensing = "licensing";
                public static readonly string MyTracks = "my tracks";
                public static readonly string Browsers = "browsers";
                public static readonly string Uninstall = "uninstall";
                public static readonly string Reports = "reports";
                public static readonly string System = "system";
            }

            public static class EventLabel {
                public static readonly string Click = "click";
                public static readonly string Timer = "timer";
                public static readonly string Done = "done";
            }

            /// <summary>
            /// Case differs within this group: the three activation actions are capitalised and the
            /// rest are lower case. Ordinary string comparison is case-sensitive, so keep each
            /// value exactly as written.
            /// </summary>
            public static class EventAction {
                public static readonly string Updates = "updates";
                public static readonly string ActivationSuccess = "Activation Success";
                public static readonly string ReActivationSuccess = "ReActivation Success";
                public static readonly string ActivationFailure = "Activation Failure";
                public static readonly string ImproveMyPrivacyScore = "improve my privacy score";
                public static readonly string ClearTrackingActivity = "clear tracking activity";
                public static readonly string ClearFPChangeHistoryActivity = "clear fingerprint change history";
                public static readonly string License_BuyNow = "buy now";
                public static readonly string License_ActivateNow = "activate now";
                public static readonly string License_Confirmed = "confirmed";
                public static readonly string MyTracks_ClearData = "clear data";
                public static readonly string MyTracks_OpenWhitelist = "open whitelist";
                public static readonly string Browsers_Enable = "enable";
                public static readonly string Browsers_Disable = "disable";
                public static readonly string Minimize = "minimize";
                public static readonly string Hide = "hide";
                public static readonly string Close = "close";
            }

            /// <summary>
            /// Each failure reason comes as a pair: a text and a numeric code held as a string. The
            /// codes run 0 to 6 in declaration order, for example BadFormatting with "0",
            /// ActivationKeySpace with "1", up to ActivationFailureUnknown with "6". A new reason
            /// needs both members and the next free number.
            /// </summary>
            public static class EventValue {
                public static readonly string BadFormatting = "bad formatting";
                public static readonly string BadFormattingInt = "0";
                public static readonly string ActivationKeySpace = "activation key contains space";
                public static readonly string ActivationKeySpaceInt = "1";
                public static readonly string O_InsteadOf_0 = "O instead of 0";
                public static readonly string O_InsteadOf_0Int = "2";
                public static readonly string ActivationKeyNotFound = "activation key cannot be found";
                public static readonly string ActivationKeyNotFoundInt = "3";
                public static readonly string ActivationKeyMaxActivation = "activation key already used max activations";
                public static readonly string ActivationKeyMaxActivationInt = "4";
                public static readonly string AccountDisabled = "account disabled";
                public static readonly string AccountDisabledInt = "5";
                public static readonly string ActivationFailureUnknown = "unknown";
                public static readonly string ActivationFailureUnknownInt = "6";
            }
        }

        /// <summary>
        /// Application Configuration To save
        /// </summary>
        public static class AppSettingsConfig {

            /// <summary>
            /// Writable static fields, not readonly. They start with the values shown, and any
            /// assignment is seen by every reader in the process. The text "debugLogging" is also
            /// used by ConfigKey.debugLogging.
            /// </summary>
            public static bool debugLogging = false;
            /// <summary>
            /// Going by its name the unit is milliseconds, so the start value of 10000 equals 10
            /// seconds.
            /// </summary>
            public static int ObfuscationDelayInMilliseconds = 10000;
        }

        /// <summary>
        /// Local app data path
        /// </summary>
        public static class LocalAppDataFolder {

            /// <summary>
            /// Writable static fields rather than readonly ones. These paths can be assigned once
            /// the real folders are known, and are then shared by every user of the class.
            /// </summary>
            public static string LocalAppDataMIDALINPath = "";
            public static string LocalAppDataPath = "";
        }

        /// <summary>
        /// Display names for five browsers. The same five appear in BrowserKeys and in the
        /// per-browser ConfigKey names, but under different field names (Chrome, Google, CH).
        /// Adding a browser means updating every group by hand.
        /// </summary>
        public static class BrowsersStatic {
            public static readonly string Chrome = "Google Chrome";
            public static readonly string Firefox = "Mozilla Firefox";
            public static readonly string Opera = "Opera";
            public static readonly string IE = "Internet Explorer";
            public static readonly string Edge = "Microsoft Edge";
        }

        public static class RegistryPath {
            /// <summary>
            /// No path names a registry hive, so the root key is whichever one the caller opens.
            /// UninstallPath ends in a backslash and UninstallPathWow64 does not, so code that
            /// joins a subkey name onto them must handle both forms.
            /// </summary>
            public static readonly string UninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            public static readonly string UninstallPathWow64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            /// <summary>
            /// The Wow6432Node variants mirror the plain paths for the 32-bit view of the registry
            /// on 64-bit Windows. Keep each pair in step.
            /// </summary>
            public static readonly string UninstallMIDALINPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\CalriVo";
            public static readonly string UninstallMIDALINPathWow64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\CalriVo";
            public static readonly string VelrarenPath = @"SOFTWARE\VELRAREN Software\Velraren";
            public static readonly string VelrarenPathWow64 = @"SOFTWARE\WOW6432Node\VELRAREN Software\Velraren";
            /// <summary>
            /// This path starts with "Software" in mixed case where most others use "SOFTWARE".
            /// Registry key names are case-insensitive, so both forms open the same key.
            /// </summary>
            public static readonly string UninstallMIDALINTimeVersionPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\MIDALINTimenVersion";
            /// <summary>
            /// Unlike every other member here, this is a single name with no path separators.
            /// </summary>
            public static readonly string InstallerLanguage = "InstallerLanguage";
            public static readonly string DefaultBrowserPath = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
            public static readonly string DefaultSoundNotificationPath = @"AppEvents\Schemes\Apps\.Default\Notification.Default";
        }

        /// <summary>
        /// One string per browser, covering the same five as BrowsersStatic. Each is matched as
        /// written, so copy it character for character.
        /// </summary>
        public static class BrowserKeys {
            public static readonly string Google = "ChromeHTML";
            public static readonly string Firefox = "FirefoxURL";
            public static readonly string Edge = "AppXq0fevzme2pys62n3e0fbqa7peapykr8v";
            public static readonly string IE = "IE.HTTP";
            public static readonly string Opera = "OperaStable";
        }



        /// <summary>
        ///  Static Strings
        /// </summary>
        public static class ApplicationConst {

            /// <summary>
            /// Declared as String without readonly, so any code can reassign these for the whole
            /// process. The five status names hold their own field name as text.
            /// </summary>
            public static String FingerprintChanged = "FingerprintChanged";
            /// <summary>
            /// The only value in this group that begins with a hyphen. Compare it exactly, hyphen
            /// included.
            /// </summary>
            public static String IsToRestart = "-restart";

            public static String FingerprintRestored = "FingerprintRestored";
            public static String TrackingActivity = "TrackingActivity";
            public static String BrowserAlreadyOpen = "BrowserAlreadyOpen";
            public static String PrivacyAtRisk = "PrivacyAtRisk";

            /// <summary>
            /// The first three help links differ only in their final query parameter. A change to
            /// the shared part must be made in all three.
            /// </summary>
            public static String MIDALINSupportLink = "https://ipm-provider.example/?action=2&p_elm=334&p_lng=en&p_pro=110&p_vep=1&p_scr=Activate-MIDALIN-AntiTrack";
            public static String MIDALINWhyBrowserExtension = "https://ipm-provider.example/?action=2&p_elm=334&p_lng=en&p_pro=110&p_vep=1&p_scr=Install-MIDALIN-AntiTrack-browser-extensions";
            public static String MIDALINWhatIsMyDigitalFingerprint = "https://ipm-provider.example/?action=2&p_elm=334&p_lng=en&p_pro=110&p_vep=1&p_scr=MIDALIN-AntiTrack-FAQ#fingerprint";
            public static String MIDALINRenewSubscription = "https://support.example/SupportArticleView?l=en&urlName=MIDALIN-AntiTrack-FAQ&q=antitrack&supportType=home";
        }

        /// <summary>
        /// System Configuration Key string.
        /// </summary>
        public static class ConfigKey {
            /// <summary>
            /// These are stored setting names. Keep the exact spelling and case;
            /// startMIDALINAtBoot and hasSuccessfulExit begin in lower case.
            /// </summary>
            public static readonly string debugLogging = "debugLogging";
            /// <summary>
            /// The three Callout flags differ only in their tier word (Free, Basic, Elite), and
            /// each text equals its field name.
            /// </summary>
            public static readonly string FreeCalloutSuccess = "FreeCalloutSuccess";
            public static readonly string BasicCalloutSuccess = "BasicCalloutSuccess";
            public static readonly string EliteCalloutSuccess = "EliteCalloutSuccess";
            public static readonly string InstallDate = "InstallDate";
            public static readonly string GlobalFGChangesNetFilter = "GlobalFGChangesNetFilter";
            public static readonly string EnabledSchedCookieClearing = "EnabledSchedCookieClearing";


            // Extension file path
            public static readonly string ChromeExtensionID = "gncnfnokfcpgpflfikmgpncmleckjllf";
            /// <summary>
            /// The extension IDs are copied as given. Decoding or reformatting them would break any
            /// match against a store or installed browser profile.
            /// </summary>
            public static readonly string OperaExtensionID = "ogicpkbgnhjghmkopphhocdnjehfjjmj";
            public static readonly string OperaExtensionUrl = @"https://addons.opera.com/en/extensions/details/1a57624b000161f74983dd933061688e4e43b44d/";
            /// <summary>
            /// The escaped backslashes leave a stored value that starts with a single backslash.
            /// Appending it to a folder path with no trailing separator therefore gives exactly one
            /// separator. Its last segment must stay equal to OperaExtensionName.
            /// </summary>
            public static readonly string OperaExtensionPath = "\\CalriVo\\Support\\OperaExtension\\CalriVo_Opera.nex";
            public static readonly string OperaExtensionName = "CalriVo_Opera.nex";
            /// <summary>
            /// Written as a verbatim string, but it contains no backslashes, so the @ has no effect
            /// on its value.
            /// </summary>
            public static readonly string FirefoxExtensionID = @"antitrack@midalin.com.xpi";

            public static readonly string IsFingerprintNotify = "IsFingerprintNotify";
            public static readonly string IsTrackingNotify = "IsTrackingNotify";

            public static readonly string StartMIDALINAtBoot = "startMIDALINAtBoot";
            public static readonly string ActivationKey = "ActivationKey";
            public static readonly string MinimizedAtStart = "MinimizedAtStart";
            public static readonly string HasSuccessfulExit = "hasSuccessfulExit";

            public static readonly string EnableDigitalFingerprintObfuscation = "EnableDigitalFingerprintObfuscation";
            public static readonly string NotifyAboutSoftwareUpdates = "NotifyAboutSoftwareUpdates";
            public static readonly string ActivatedLastUpdatedOn = "ActivatedLastUpdatedOn";
            /// <summary>
            /// The last segment of this store address is ChromeExtensionID, so the two must change
            /// together. Unlike its neighbours, this member holds an address, not a setting name.
            /// </summary>
            public static readonly string ChromeExtensionPath = @"https://chrome.google.com/webstore/detail/midalin-antitrack/gncnfnokfcpgpflfikmgpncmleckjllf";

            public static readonly string HasSeenHowTo = "HasSeenHowTo";

            /// <summary>
            /// The stored texts "Fonts_Path" and "FF_PluginPath" differ from the field names. A
            /// search of stored data must use the text, not the field name.
            /// </summary>
            public static readonly string FontPath = "Fonts_Path";
            public static readonly string FFPluginPath = "FF_PluginPath";


            public static readonly string IsSaveMySetting = "IsSaveMySetting";
            public static readonly string ClearDataSelectionSetting = "ClearDataSelectionSetting";

            public static readonly string LastShownTrackingActivityID = "LastShownTrackingActivityID";
            public static readonly string TrackingAttemptInterval = "TrackingAttemptInterval";

            // Cookie Attempts
            public static readonly string TrackingAttemptsBlocked_Total = "TrackingAttemptsBlocked";
            /// <summary>
            /// The Blocked family has Total, Year, Month, Week, Yesterday and Today entries. The
            /// Total field's text is "TrackingAttemptsBlocked" with no suffix, so a lookup by text
            /// must leave out "_Total".
            /// </summary>
            public static readonly string TrackingAttemptsBlocked_Year = "TrackingAttemptsBlocked_Year";
            public static readonly string TrackingAttemptsBlocked_Month = "TrackingAttemptsBlocked_Month";
            public static readonly string TrackingAttemptsBlocked_Week = "TrackingAttemptsBlocked_Week";
            public static readonly string TrackingAttemptsBlocked_Yesterday = "TrackingAttemptsBlocked_Yesterday";
            public static readonly string TrackingAttemptsBlocked_Today = "TrackingAttemptsBlocked_Today";

            // Killed Cookies Attempts
            public static readonly string TrackingAttemptsCleared_Year = "TrackingAttemptsCleared_Year";
            /// <summary>
            /// The Cleared family has Year, Month, Week and Today entries only. It has no Total or
            /// Yesterday name, so code written for the Blocked family cannot be reused unchanged.
            /// </summary>
            public static readonly string TrackingAttemptsCleared_Month = "TrackingAttemptsCleared_Month";
            public static readonly string TrackingAttemptsCleared_Week = "TrackingAttemptsCleared_Week";
            public static readonly string TrackingAttemptsCleared_Today = "TrackingAttemptsCleared_Today";


            public static readonly string CookiesLastCleared = "CookiesLastCleared";
            public static readonly string TotalCookiesCleared = "TotalCookiesCleared";
            public static readonly string CookieClearedToday = "CookieClearedToday";
            public static readonly string LastTrackingCheck = "LastTrackingCheck";

            /// <summary>
            /// Per-browser names with the suffixes IE, Edge, CH, FF and Opera, in mixed case.
            /// </summary>
            public static readonly string CookieClearIntervalIE = "CookieClearIntervalIE";
            public static readonly string CookieClearIntervalEdge = "CookieClearIntervalEdge";
            public static readonly string CookieClearIntervalCH = "CookieClearIntervalCH";
            public static readonly string CookieClearIntervalFF = "CookieClearIntervalFF";
            public static readonly string CookieClearIntervalOpera = "CookieClearIntervalOpera";

            /// <summary>
            /// The same browsers, but with OPERA and EDGE in upper case, unlike the
            /// CookieClearInterval names. Copy the suffix exactly for each family.
            /// GlobalFGChangesNetFilter, declared above, belongs to this family as well.
            /// </summary>
            public static readonly string GlobalFGChangesCH = "GlobalFGChangesCH";
            public static readonly string GlobalFGChangesFF = "GlobalFGChangesFF";
            public static readonly string GlobalFGChangesOPERA = "GlobalFGChangesOPERA";
            public static readonly string GlobalFGChangesEDGE = "GlobalFGChangesEDGE";
            public static readonly string GlobalFGChangesIE = "GlobalFGChangesIE";

            public static readonly string CookieClearedByWeek = "CookieClearedByWeek";

            /// <summary>
            /// Six result names share the TempResult prefix, and each text equals its field name.
            /// </summary>
            public static readonly string TempResultTopFiveTrackingWebSites = "TempResultTopFiveTrackingWebSites";
            public static readonly string TempResultTrackingAttempt = "TempResultTrackingAttempt";
            public static readonly string TempResultBrowsingDataCleared = "TempResultBrowsingDataCleared";
            public static readonly string TempResultPrivacyScore = "TempResultPrivacyScore";
            public static readonly string TempResultBrowserCookieCount = "TempResultBrowserCookieCount";
            public static readonly string TempResultWeeklyCookiesCleared = "TempResultWeeklyCookiesCleared";

        }

        /// <summary>
        /// Holds a WPF ResourceDictionary reference that is null, the default for a static
        /// reference field, until code assigns one. Every reader sees the same instance, so
        /// assigning a new dictionary changes all later lookups through this field.
        /// </summary>
        public static class Dictionary {
            public static System.Windows.ResourceDictionary LanguageDictionary;

        }
    }
}
