using MileZa.Filter;
using MileZa.Models;
using MileZa.SDK.Helper;
using MileZa.SDK.Model;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace MileZa.SDK
{
    /// <summary>
    /// Fingerprint masking per browser, clearing of the data browsers store, the tracking filter,
    /// and the history of tracking attempts and fingerprint changes.
    /// </summary>
    public class BrowserFingerprinting
    {
        #region Constants
        /// <summary>
        /// The program's own extensions, which mask the fingerprint in Chrome, Firefox and Opera.
        /// </summary>
        private const string ChromeExtensionID = "gncnfnokfcpgpflfikmgpncmleckjllf";
        private const string OperaExtensionID = "ogicpkbgnhjghmkopphhocdnjehfjjmj";
        private const string FirefoxExtensionID = "antitrack@midalin.com.xpi";
        /// <summary>
        /// App Paths lists programs by their file name; the WOW6432Node copy holds the entries that
        /// 32-bit installers write on 64-bit Windows, so both are searched.
        /// </summary>
        private const string AppPaths = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";
        private const string AppPathsWow64 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\App Paths\";
        /// <summary>
        /// Per-user key of the Edge app container; only its existence is tested, never its values.
        /// </summary>
        private const string EdgeDataStore = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppContainer\Storage\microsoft.microsoftedge_8wekyb3d8bbwe\MicrosoftEdge\DataStore";
        #endregion

        /// <summary>
        /// A new entries helper for each call: one helper's single connection field can't serve
        /// calls on two threads at once, as the Reports tab makes them.
        /// </summary>
        private MIDALINEntriesHelper entriesHelper => new MIDALINEntriesHelper();

        #region History
        /// <summary>
        /// Tracking attempts of the last given number of minutes, newest first.
        /// </summary>
        public List<TrackingDetails> GetPotentialTrackingAttempts(int minutesBefore)
        {
            // The store adds the number to the current time, so the last N minutes are -N.
            return entriesHelper.GetPotentialTrackingAttempts(-minutesBefore);
        }

        /// <summary>
        /// Fingerprint changes of the last given number of minutes, newest first.
        /// </summary>
        public List<ObfuscationDetails> GetFingerprintChanges(int minutesBefore)
        {
            // Same sign flip as for tracking attempts: asking for 30 minutes passes -30 to the
            // store.
            return entriesHelper.GetObfuscationHistory(-minutesBefore);
        }
        #endregion

        #region Browsers installed
        /// <summary>
        /// Each of these looks the program file up under App Paths; registry key names ignore case,
        /// so "IEXPLORE.EXE" and "chrome.exe" are matched however the installer spelled them.
        /// </summary>
        public bool IsChromeBrowserInstalled() { return IsAppPathInstalled("chrome.exe"); }

        public bool IsFirefoxBrowserInstalled() { return IsAppPathInstalled("firefox.exe"); }

        public bool IsOperaBrowserInstalled() { return IsAppPathInstalled("opera.exe"); }

        public bool IsIEBrowserInstalled() { return IsAppPathInstalled("IEXPLORE.EXE"); }

        /// <summary>
        /// Edge has no App Paths entry; it is installed when its per-user app store exists.
        /// </summary>
        public bool IsMicrosoftEdgeBrowserInstalled()
        {
            try
            {
                // OpenSubKey gives null for a missing key, which reads as not installed; a throw,
                // such as denied access, is logged and also gives false.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(EdgeDataStore))
                    return key != null;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsMicrosoftEdgeBrowserInstalled");
                return false;
            }
        }

        /// <summary>
        /// A browser is installed when App Paths, for all users or the current one, names its
        /// program file and that file exists.
        /// </summary>
        private static bool IsAppPathInstalled(string exeName)
        {
            try
            {
                // Four places are tried in order: machine App Paths, machine WOW6432Node, then the
                // same two under the current user. The key's default value (name null) is the
                // program path, possibly quoted, so quotes are trimmed before File.Exists; a key
                // without a default value converts to an empty string, fails the test, and the
                // search moves on.
                foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
                    foreach (string appPaths in new[] { AppPaths, AppPathsWow64 })
                        using (RegistryKey key = root.OpenSubKey(appPaths + exeName))
                            if (key != null && File.Exists(Convert.ToString(key.GetValue(null)).Trim('"')))
                                return true;
            }
            catch (Exception ex)
            {
                // A throw in any of the four places ends the whole search, and the browser then
                // reads as not installed.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsAppPathInstalled");
            }
            return false;
        }
        #endregion

        #region Extensions
        /// <summary>
        /// These checks read the preferences files on disk, so they see what the browser last wrote
        /// there, not its running state; a missing profile folder reads as not installed and not
        /// enabled.
        /// </summary>
        public bool IsChromeExtensionInstalled(string extensionID) { return ChromiumExtension(ChromeProfile(), extensionID) != null; }

        public bool IsChromeExtensionEnabled(string extensionID) { return IsChromiumExtensionEnabled(ChromiumExtension(ChromeProfile(), extensionID)); }

        public bool IsOperaExtensionInstalled(string extensionID) { return ChromiumExtension(OperaProfile(), extensionID) != null; }

        public bool IsOperaExtensionEnabled(string extensionID) { return IsChromiumExtensionEnabled(ChromiumExtension(OperaProfile(), extensionID)); }

        public bool IsFirefoxExtensionInstalled(string extensionID) { return FirefoxExtension(extensionID) != null; }

        /// <summary>
        /// Enabled: active and not turned off by the user.
        /// </summary>
        public bool IsFirefoxExtensionEnabled(string extensionID)
        {
            JToken addon = FirefoxExtension(extensionID);
            // Casting a missing token to bool? gives null, so a missing "active" reads as not
            // enabled while a missing "userDisabled" reads as not turned off.
            return addon != null && (bool?)addon["active"] == true && (bool?)addon["userDisabled"] != true;
        }

        /// <summary>
        /// The extension's entry (extensions.settings.&lt;id&gt;) in the preferences of a Chrome or
        /// Opera profile; null when it is not installed.
        /// </summary>
        private static JToken ChromiumExtension(string profile, string extensionID)
        {
            try
            {
                // Preferences is read first, Secure Preferences only when the first has no entry
                // for the ID; the first file holding an entry wins.
                foreach (string file in new[] { "Preferences", "Secure Preferences" })
                {
                    string path = Path.Combine(profile, file);
                    if (!File.Exists(path))
                        continue;
                    // SelectToken walks the dotted path; when extensions.settings is missing or
                    // not an object the as-cast gives null and ?. skips the lookup, so the loop
                    // goes on to the next file. The ID is matched as a property name, case
                    // included.
                    JToken extension = (JObject.Parse(File.ReadAllText(path)).SelectToken("extensions.settings") as JObject)?[extensionID];
                    if (extension != null)
                        return extension;
                }
            }
            catch (Exception ex)
            {
                // A file that can't be read or parsed ends the search, and the extension then
                // reads as not installed.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ChromiumExtension");
            }
            return null;
        }

        /// <summary>
        /// Where the browser writes a "state", 1 is enabled; newer versions write none and list
        /// the reasons an extension is off in "disable_reasons" (absent, empty or 0 when on).
        /// </summary>
        private static bool IsChromiumExtensionEnabled(JToken extension)
        {
            // Examples: "state": 1 gives true; "state": 0 or "state": "1" gives false, since only
            // an integer 1 counts. With no state, no disable_reasons gives true; [] gives true;
            // [1] gives false; 0 gives true; 2 gives false; any other type gives false.
            if (extension == null)
                return false;
            JToken state = extension["state"];
            if (state != null)
                return state.Type == JTokenType.Integer && (int)state == 1;
            JToken reasons = extension["disable_reasons"];
            if (reasons == null)
                return true;
            return reasons.Type == JTokenType.Array ? !reasons.HasValues : reasons.Type == JTokenType.Integer && (int)reasons == 0;
        }

        /// <summary>
        /// The extension's entry in extensions.json of the Firefox profile; null when it is not
        /// installed. The program's ID carries the ".xpi" of the extension's file name.
        /// </summary>
        private static JToken FirefoxExtension(string extensionID)
        {
            try
            {
                // The roaming Firefox folder is passed because extensions.json sits in the profile
                // itself, not in its local cache twin.
                string profile = FirefoxProfile(Path.Combine(AppData(), "Mozilla", "Firefox"));
                // No profile, or a profile without extensions.json, both mean not installed.
                if (profile == null || !File.Exists(Path.Combine(profile, "extensions.json")))
                    return null;
                JArray addons = JObject.Parse(File.ReadAllText(Path.Combine(profile, "extensions.json")))["addons"] as JArray;
                return addons?.FirstOrDefault(addon => (string)addon["id"] == extensionID || (string)addon["id"] + ".xpi" == extensionID);
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => FirefoxExtension");
                return null;
            }
        }
        #endregion

        #region Fingerprint masking
        /// <summary>
        /// These three pass the program's own extension IDs; the overloads below take any ID.
        /// </summary>
        public bool ObfuscateCHFingerprint() { return ObfuscateChromeFingerprint(ChromeExtensionID); }

        public bool ObfuscateFFFingerprint() { return ObfuscateFirefoxFingerprint(FirefoxExtensionID); }

        public bool ObfuscateOperaFingerprint() { return ObfuscateOperaFingerprint(OperaExtensionID); }

        public bool ObfuscateChromeFingerprint(string extensionID) { return Obfuscate(new ObfuscationRequest { Browser = Browsers.GoogleChrome, ExtensionID = extensionID }); }

        public bool ObfuscateFirefoxFingerprint(string extensionID) { return Obfuscate(new ObfuscationRequest { Browser = Browsers.Firefox, ExtensionID = extensionID }); }

        public bool ObfuscateOperaFingerprint(string extensionID) { return Obfuscate(new ObfuscationRequest { Browser = Browsers.Opera, ExtensionID = extensionID }); }

        public bool ObfuscateIEFingerprint() { return Obfuscate(new ObfuscationRequest { Browser = Browsers.InternetExplorer, ExtensionID = string.Empty }); }

        public bool ObfuscateEdgeFingerprint() { return Obfuscate(new ObfuscationRequest { Browser = Browsers.MicrosoftEdge, ExtensionID = string.Empty }); }

        /// <summary>
        /// Both pass the whole list as one batch, so at most one change row is recorded however
        /// many browsers it names.
        /// </summary>
        public bool ObfuscateForAll(List<ObfuscationRequest> requests) { return ObfuscateForRequested(requests); }

        public bool ObfuscateForRequested(List<ObfuscationRequest> requests) { return Obfuscate(requests.ToArray()); }

        /// <summary>
        /// Turns masking off for the browser.
        /// </summary>
        public void UnObfuscateFingerprintForBrowser(AllowedBrowsers? browser)
        {
            if (browser.HasValue)
                entriesHelper.SetUAInterceptStatus(browser.Value.ToString(), false);
        }

        /// <summary>
        /// Masking changes no fonts, so there are none to put back.
        /// </summary>
        public void FontsRestoreToDefault() { }

        /// <summary>
        /// Restoring a browser only turns its masking off; no browser files are touched.
        /// </summary>
        public void ChromeRestoreToDefault() { UnObfuscateFingerprintForBrowser(AllowedBrowsers.GoogleChrome); }

        public void IERestoreToDefault() { UnObfuscateFingerprintForBrowser(AllowedBrowsers.InternetExplorer); }

        public void FirefoxRestoreToDefault() { UnObfuscateFingerprintForBrowser(AllowedBrowsers.MozillaFirefox); }

        public void EdgeRestoreToDefault() { UnObfuscateFingerprintForBrowser(AllowedBrowsers.MicrosoftEdge); }

        public void OperaRestoreToDefault() { UnObfuscateFingerprintForBrowser(AllowedBrowsers.Opera); }

        /// <summary>
        /// Turns masking on for each browser asked for and records one fingerprint change when any
        /// was masked. Chrome, Firefox and Opera are masked by the program's extension, so without
        /// it enabled they are left as they are.
        /// </summary>
        private bool Obfuscate(params ObfuscationRequest[] requests)
        {
            try
            {
                // Starts false, so an empty request list, or one where every browser lacks its
                // enabled extension, writes no row and returns false; the insert after the loop
                // runs only when this is true, as && skips it otherwise.
                bool masked = false;
                foreach (ObfuscationRequest request in requests)
                {
                    // Unknown Browsers values fall to Chrome in the mapping below and then get
                    // Chrome's extension check.
                    AllowedBrowsers browser = ToAllowedBrowser(request.Browser);
                    // Each request is checked with its own ID, so one batch may ask for Chrome
                    // with one ID and Opera with another.
                    bool hasExtension = browser == AllowedBrowsers.GoogleChrome ? IsChromeExtensionEnabled(request.ExtensionID)
                        : browser == AllowedBrowsers.MozillaFirefox ? IsFirefoxExtensionEnabled(request.ExtensionID)
                        : browser == AllowedBrowsers.Opera ? IsOperaExtensionEnabled(request.ExtensionID)
                        : true;
                    // |= still runs every later write after one succeeds, where || would skip
                    // them. Example: Chrome without its extension is skipped, Edge's write
                    // succeeds, so masked is true and one row is inserted.
                    if (hasExtension)
                        masked |= entriesHelper.SetUAInterceptStatus(browser.ToString(), true);
                }
                // The fingerprint-change report reads a row with empty ParentURL and ChildURL.
                return masked && entriesHelper.Insert(DateTime.Now, string.Empty, string.Empty);
            }
            catch (Exception ex)
            {
                // A throw stops the remaining requests; browsers already switched on stay on, but
                // no change row is written.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => Obfuscate");
                return false;
            }
        }

        /// <summary>
        /// GoogleChrome and any value not listed map to Chrome.
        /// </summary>
        private static AllowedBrowsers ToAllowedBrowser(Browsers browser)
        {
            switch (browser)
            {
                case Browsers.InternetExplorer: return AllowedBrowsers.InternetExplorer;
                case Browsers.MicrosoftEdge: return AllowedBrowsers.MicrosoftEdge;
                case Browsers.Firefox: return AllowedBrowsers.MozillaFirefox;
                case Browsers.Opera: return AllowedBrowsers.Opera;
                default: return AllowedBrowsers.GoogleChrome;
            }
        }
        #endregion

        #region Tracking filter
        public bool RunMIDALINFilter()
        {
            try
            {
                // Any exception from starting the filter is logged and reported as false.
                return TrackingFilter.Start();
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => RunMIDALINFilter");
                return false;
            }
        }

        public bool StopMIDALINFilter()
        {
            try
            {
                // Stopping is wrapped the same way: a throw becomes false.
                return TrackingFilter.Stop();
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => StopMIDALINFilter");
                return false;
            }
        }

        /// <summary>
        /// Starts the filter again when it has stopped.
        /// </summary>
        public void CheckMIDALINFilter()
        {
            try
            {
                // Start's result is not passed on, so the caller learns nothing of a failed
                // restart; a throw is only logged.
                if (!TrackingFilter.IsRunning)
                    TrackingFilter.Start();
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => CheckMIDALINFilter");
            }
        }
        #endregion

        #region Clearing stored data
        public void ClearChromeHistoryAndStoredData(List<BrowserAttribute> attributes)
        {
            // Chrome keeps its cache inside the profile folder, so the profile serves as both
            // profile and cache root.
            ClearChromiumProfile(ChromeProfile(), ChromeProfile(), attributes);
        }

        /// <summary>
        /// Opera keeps its profile in the roaming folder and its cache in the local one.
        /// </summary>
        public void ClearOperaHistoryAndStoredData(List<BrowserAttribute> attributes)
        {
            ClearChromiumProfile(OperaProfile(), Path.Combine(LocalAppData(), "Opera Software", "Opera Stable"), attributes);
        }

        public void ClearFirefoxHistoryAndStoredData(List<BrowserAttribute> attributes)
        {
            try
            {
                // No Firefox profile means nothing is cleared, cache included.
                string profile = FirefoxProfile(Path.Combine(AppData(), "Mozilla", "Firefox"));
                if (profile == null)
                    return;
                // Distinct drops repeated values only; when both members of a pair such as
                // HistoryUrls and BrowserHistorys are given, the same deletes run twice.
                foreach (BrowserAttribute attribute in attributes.Distinct())
                {
                    switch (attribute)
                    {
                        case BrowserAttribute.Cookies:
                            // The whitelist is matched against baseDomain, the column Firefox keys
                            // cookies by.
                            ClearCookies(Path.Combine(profile, "cookies.sqlite"), "moz_cookies", "baseDomain");
                            break;
                        case BrowserAttribute.HistoryUrls:
                        case BrowserAttribute.BrowserHistorys:
                            // Visits go first, then every place not referenced by a bookmark, so
                            // bookmarked pages keep their place rows.
                            RunOnStore(Path.Combine(profile, "places.sqlite"), "DELETE FROM moz_historyvisits",
                                "DELETE FROM moz_places WHERE id NOT IN (SELECT fk FROM moz_bookmarks WHERE fk IS NOT NULL)");
                            break;
                        case BrowserAttribute.HistoryDownloads:
                        case BrowserAttribute.DownloadHistory:
                            // Downloads are kept as page annotations whose attribute name starts
                            // with "downloads/"; only those are removed.
                            RunOnStore(Path.Combine(profile, "places.sqlite"),
                                "DELETE FROM moz_annos WHERE anno_attribute_id IN (SELECT id FROM moz_anno_attributes WHERE name LIKE 'downloads/%')");
                            break;
                        case BrowserAttribute.HistorySearchTerms:
                        case BrowserAttribute.SearchHistory:
                            // Only search-bar entries go here; the form-entries case below removes
                            // the whole table, search-bar entries included.
                            RunOnStore(Path.Combine(profile, "formhistory.sqlite"), "DELETE FROM moz_formhistory WHERE fieldname = 'searchbar-history'");
                            break;
                        case BrowserAttribute.SavedFormEntries:
                        case BrowserAttribute.SavedFormInformation:
                            RunOnStore(Path.Combine(profile, "formhistory.sqlite"), "DELETE FROM moz_formhistory");
                            break;
                        case BrowserAttribute.Passwords:
                        case BrowserAttribute.SavedPasswords:
                            // The saved logins file is deleted whole; File.Delete does not throw
                            // when it is already gone.
                            File.Delete(Path.Combine(profile, "logins.json"));
                            break;
                        case BrowserAttribute.SavedSiteSettings:
                            // Every stored site permission is removed.
                            RunOnStore(Path.Combine(profile, "permissions.sqlite"), "DELETE FROM moz_perms");
                            break;
                        default:
                            // Every other attribute, the cache ones among them, clears cache2 in
                            // the local twin of the profile: a roaming Profiles/a.default gives
                            // Local AppData's Mozilla/Firefox/Profiles/a.default/cache2. With
                            // IsRelative=0 the absolute profile path comes back unchanged, so the
                            // cache is then looked for in that profile.
                            ClearFolder(Path.Combine(FirefoxProfile(Path.Combine(LocalAppData(), "Mozilla", "Firefox")), "cache2"));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The try wraps the whole loop, so a throw skips every attribute after the one
                // that failed.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearFirefoxHistoryAndStoredData");
            }
        }

        /// <summary>
        /// Internet Explorer keeps cookies, cache and history in folders of its own, and form
        /// entries, passwords and typed addresses in the user's registry.
        /// </summary>
        public void ClearIEHistoryAndStoredData(List<BrowserAttribute> attributes)
        {
            try
            {
                string roaming = AppData();
                foreach (BrowserAttribute attribute in attributes.Distinct())
                {
                    switch (attribute)
                    {
                        case BrowserAttribute.Cookies:
                            // The shell Cookies folder, the roaming Windows Cookies folder and the
                            // Flash shared-object folders are all cleared, the last two holding
                            // Flash's per-site stored data.
                            ClearFolder(Environment.GetFolderPath(Environment.SpecialFolder.Cookies));
                            ClearFolder(Path.Combine(roaming, "Microsoft", "Windows", "Cookies"));
                            ClearFolder(Path.Combine(roaming, "Macromedia", "Flash Player", "#SharedObjects"));
                            ClearFolder(Path.Combine(roaming, "Macromedia", "Flash Player", "macromedia.com"));
                            break;
                        case BrowserAttribute.HistoryUrls:
                        case BrowserAttribute.BrowserHistorys:
                            // The shell History folder holds Internet Explorer's visited
                            // addresses.
                            ClearFolder(Environment.GetFolderPath(Environment.SpecialFolder.History));
                            break;
                        case BrowserAttribute.HistoryDownloads:
                        case BrowserAttribute.DownloadHistory:
                            ClearFolder(Path.Combine(LocalAppData(), "Microsoft", "Windows", "IEDownloadHistory"));
                            break;
                        case BrowserAttribute.HistorySearchTerms:
                        case BrowserAttribute.SearchHistory:
                            // Typed addresses stand in for search terms here; false keeps a
                            // missing key from throwing.
                            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Internet Explorer\TypedURLs", false);
                            break;
                        case BrowserAttribute.SavedFormEntries:
                        case BrowserAttribute.SavedFormInformation:
                            // Storage1 holds IntelliForms form entries, removed as a whole key
                            // tree.
                            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Internet Explorer\IntelliForms\Storage1", false);
                            break;
                        case BrowserAttribute.Passwords:
                        case BrowserAttribute.SavedPasswords:
                            // Storage2 holds saved passwords, removed the same way.
                            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Internet Explorer\IntelliForms\Storage2", false);
                            break;
                        case BrowserAttribute.SavedSiteSettings:
                            // No site settings are cleared for Internet Explorer.
                            break;
                        default:
                            // Every other attribute clears the temporary Internet files folder.
                            ClearFolder(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other clearers, a throw skips the attributes still to come.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearIEHistoryAndStoredData");
            }
        }

        /// <summary>
        /// Edge keeps its cookies, site storage and cache in the folders of its app package; what it
        /// keeps elsewhere is left.
        /// </summary>
        public void ClearEdgeHistoryAndStoredData(List<BrowserAttribute> attributes)
        {
            try
            {
                string package = Path.Combine(LocalAppData(), "Packages", "Microsoft.MicrosoftEdge_8wekyb3d8bbwe", "AC");
                // Three places are cleared: the "#!001" and "#!002" containers and the AC folder
                // itself, since Path.Combine skips the empty string and gives AC\MicrosoftEdge.
                foreach (string container in new[] { "#!001", "#!002", "" })
                {
                    string edge = Path.Combine(package, container, "MicrosoftEdge");
                    // Contains is used instead of a switch, so each block runs at most once per
                    // container and attributes not named here are ignored.
                    if (attributes.Contains(BrowserAttribute.Cookies))
                    {
                        ClearFolder(Path.Combine(edge, "Cookies"));
                        // DOMStore holds sites' local storage, cleared together with cookies.
                        ClearFolder(Path.Combine(edge, "User", "Default", "DOMStore"));
                    }
                    // Any of the three cache attributes clears the one Cache folder.
                    if (attributes.Contains(BrowserAttribute.Cache) || attributes.Contains(BrowserAttribute.CachedImages) || attributes.Contains(BrowserAttribute.SaveCachedFiles))
                        ClearFolder(Path.Combine(edge, "Cache"));
                }
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearEdgeHistoryAndStoredData");
            }
        }

        /// <summary>
        /// Removes from a Chrome or Opera profile the stores each attribute names; the cache lies
        /// under cacheRoot.
        /// </summary>
        private static void ClearChromiumProfile(string profile, string cacheRoot, List<BrowserAttribute> attributes)
        {
            try
            {
                // Distinct drops repeated values, but both members of a pair still run their case,
                // repeating the same deletes.
                foreach (BrowserAttribute attribute in attributes.Distinct())
                {
                    switch (attribute)
                    {
                        case BrowserAttribute.Cookies:
                            // Both cookie locations are tried: the profile root and its Network
                            // folder; RunOnStore skips whichever file is absent.
                            ClearCookies(Path.Combine(profile, "Cookies"), "cookies", "host_key");
                            ClearCookies(Path.Combine(profile, "Network", "Cookies"), "cookies", "host_key");
                            break;
                        case BrowserAttribute.HistoryUrls:
                        case BrowserAttribute.BrowserHistorys:
                            // Visits are deleted before the URLs they point to.
                            RunOnStore(Path.Combine(profile, "History"), "DELETE FROM visits", "DELETE FROM urls");
                            break;
                        case BrowserAttribute.HistoryDownloads:
                        case BrowserAttribute.DownloadHistory:
                            // Download rows share the History store with visits and search terms.
                            RunOnStore(Path.Combine(profile, "History"), "DELETE FROM downloads");
                            break;
                        case BrowserAttribute.HistorySearchTerms:
                        case BrowserAttribute.SearchHistory:
                            // Only the search terms kept by keyword are removed; visited URLs stay
                            // unless history is cleared too.
                            RunOnStore(Path.Combine(profile, "History"), "DELETE FROM keyword_search_terms");
                            break;
                        case BrowserAttribute.Passwords:
                        case BrowserAttribute.SavedPasswords:
                            // Every saved login row goes, with no whitelist.
                            RunOnStore(Path.Combine(profile, "Login Data"), "DELETE FROM logins");
                            break;
                        case BrowserAttribute.SavedFormEntries:
                        case BrowserAttribute.SavedFormInformation:
                            // Only the autofill table is emptied; other tables in Web Data stay.
                            RunOnStore(Path.Combine(profile, "Web Data"), "DELETE FROM autofill");
                            break;
                        case BrowserAttribute.SavedSiteSettings:
                            // Only Preferences is edited, not Secure Preferences.
                            string preferencesPath = Path.Combine(profile, "Preferences");
                            if (!File.Exists(preferencesPath))
                                break;
                            JObject preferences = JObject.Parse(File.ReadAllText(preferencesPath));
                            // Each kind of site setting holds its per-site exceptions.
                            foreach (JProperty kind in (preferences.SelectToken("profile.content_settings.exceptions") as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                                kind.Value = new JObject();
                            // Each kind's exceptions become an empty object:
                            // {"cookies":{"a.com,*":{…}},"popups":{…}} turns into
                            // {"cookies":{},"popups":{}}. The file is written back compact even
                            // when no exceptions object was found.
                            File.WriteAllText(preferencesPath, preferences.ToString(Formatting.None));
                            break;
                        default:
                            // Every other attribute clears the Cache folder under the cache root.
                            ClearFolder(Path.Combine(cacheRoot, "Cache"));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A throw here, such as unparsable preferences, skips the remaining attributes.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearChromiumProfile");
            }
        }

        /// <summary>
        /// Deletes the cookies of a store but those of the sites on the user's cookie whitelist
        /// (which the whitelist popup writes) and on the default one, matched as the cookie counts
        /// match them.
        /// </summary>
        private static void ClearCookies(string file, string table, string column)
        {
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            // Both whitelist files are looked for under the program's local data folder; a list
            // that doesn't exist is skipped.
            string folder = Helper.Helper.GetLocalAppDataPath();
            foreach (string list in new[] { Path.Combine(folder, "CalriVoFiles", "CookieWhitelist.txt"), Path.Combine(folder, "MIDALINAntiTrackFiles", "DefaultCookieWhitelist.txt") }.Where(File.Exists))
                foreach (string site in File.ReadAllLines(list).Select(c => c.ToLower().Trim()).Distinct())
                    parameters.Add(new SQLiteParameter("@p" + parameters.Count, "%" + site + "%"));
            // With sites "a.com" and "b.org" this runs "DELETE FROM cookies WHERE host_key NOT
            // LIKE @p0 AND host_key NOT LIKE @p1" with @p0 = "%a.com%". SQLite's LIKE ignores
            // ASCII case. With no lists at all there is no WHERE, so every cookie in the store is
            // deleted.
            RunOnStore(file, parameters.ToArray(), "DELETE FROM " + table + string.Concat(parameters.Select((p, i) => (i == 0 ? " WHERE " : " AND ") + column + " NOT LIKE " + p.ParameterName)));
        }

        /// <summary>
        /// Runs the statements on one of a browser's SQLite stores, when the browser has it.
        /// </summary>
        private static void RunOnStore(string file, params string[] statements) { RunOnStore(file, new SQLiteParameter[0], statements); }

        /// <summary>
        /// Runs the statements, with the given parameters, on one of a browser's SQLite stores.
        /// </summary>
        private static void RunOnStore(string file, SQLiteParameter[] parameters, params string[] statements)
        {
            // A missing store is skipped before connecting, and FailIfMissing keeps SQLite from
            // creating an empty database in its place.
            if (!File.Exists(file))
                return;
            try
            {
                // Statements run one by one with no transaction, so those run before a failure
                // stay done.
                using (SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = file, FailIfMissing = true }.ConnectionString))
                {
                    connection.Open();
                    foreach (string statement in statements)
                        using (SQLiteCommand command = new SQLiteCommand(statement, connection))
                        {
                            // The same parameter objects are added to each statement's command.
                            command.Parameters.AddRange(parameters);
                            command.ExecuteNonQuery();
                        }
                }
            }
            catch (Exception ex)
            {
                // A locked or failing store is logged with its path, and the statements after the
                // failure are skipped.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => RunOnStore " + file);
            }
        }

        /// <summary>
        /// Deletes what a folder holds and keeps the folder; what is in use stays.
        /// </summary>
        private static void ClearFolder(string folder)
        {
            // A missing folder is not created.
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder))
            {
                // Each file has its own try, so one file in use does not stop the rest.
                try { File.Delete(file); }
                catch (Exception ex) { Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearFolder"); }
            }
            foreach (string subfolder in Directory.GetDirectories(folder))
            {
                // Subfolders are deleted with all their contents; one in use is logged and the
                // loop goes on.
                try { Directory.Delete(subfolder, true); }
                catch (Exception ex) { Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearFolder"); }
            }
        }
        #endregion

        #region Browser folders
        private static string LocalAppData() { return Helper.Helper.GetUserFolder("LOCALAPPDATA", Environment.SpecialFolder.LocalApplicationData); }

        private static string AppData() { return Helper.Helper.GetUserFolder("APPDATA", Environment.SpecialFolder.ApplicationData); }

        /// <summary>
        /// Only the Default profile is used; other Chrome profiles are never read or cleared.
        /// </summary>
        private static string ChromeProfile() { return Path.Combine(LocalAppData(), "Google", "Chrome", "User Data", "Default"); }

        /// <summary>
        /// Opera's profile is the Opera Stable folder itself, with no profile subfolder.
        /// </summary>
        private static string OperaProfile() { return Path.Combine(AppData(), "Opera Software", "Opera Stable"); }

        /// <summary>
        /// The folder, under the given Firefox folder, of the profile profiles.ini (in the roaming
        /// Firefox folder) marks Default=1, else of the last profile it lists; null when it lists
        /// none. The local Firefox folder holds the profile's cache under the same relative path.
        /// </summary>
        private static string FirefoxProfile(string firefoxFolder)
        {
            // profiles.ini is always read from the roaming Firefox folder, whichever folder is
            // passed; without it there is no profile.
            string ini = Path.Combine(AppData(), "Mozilla", "Firefox", "profiles.ini");
            if (!File.Exists(ini))
                return null;
            List<Dictionary<string, string>> profiles = new List<Dictionary<string, string>>();
            Dictionary<string, string> section = null;
            foreach (string line in File.ReadAllLines(ini).Select(l => l.Trim()))
            {
                if (line.StartsWith("["))
                {
                    // Only sections whose name starts with "[Profile", in any case, are kept;
                    // others such as [General] set section to null, so their keys are dropped.
                    // Keys then compare ignoring case.
                    section = line.StartsWith("[Profile", StringComparison.OrdinalIgnoreCase) ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) : null;
                    // Each line is split at its first '=': "Path=Profiles/a=b" gives key "Path"
                    // and value "Profiles/a=b"; a repeated key keeps its last value.
                    if (section != null)
                        profiles.Add(section);
                }
                else if (section != null && line.Contains("="))
                    section[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
            // Sections without a Path are ignored. Example: Profile0 with Path=Profiles/a.default
            // and Profile1 with Path=Profiles/b.release and Default=1 gives b.release; with no
            // Default=1 the last listed, b.release, is taken as well.
            Dictionary<string, string> profile = profiles.LastOrDefault(p => p.ContainsKey("Path") && p.ContainsKey("Default") && p["Default"] == "1")
                ?? profiles.LastOrDefault(p => p.ContainsKey("Path"));
            if (profile == null)
                return null;
            // profiles.ini writes forward slashes, turned into the platform separator here.
            string path = profile["Path"].Replace('/', Path.DirectorySeparatorChar);
            // Only IsRelative=0 marks an absolute path; a missing IsRelative counts as relative,
            // so Profiles\a.default becomes firefoxFolder\Profiles\a.default.
            return profile.ContainsKey("IsRelative") && profile["IsRelative"] == "0" ? path : Path.Combine(firefoxFolder, path);
        }
        #endregion
    }
}
