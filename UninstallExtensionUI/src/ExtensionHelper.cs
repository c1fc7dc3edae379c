using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UninstallExtension.UI
{
    /// <summary>
    /// Finds and removes the program's extension in each browser's own profile files, and closes
    /// a browser before its profile is changed.
    /// </summary>
    public static class ExtensionHelper
    {
        #region Public Methods

        public static bool IsChromeExtensionInstalled(string id)
        {
            return IsChromiumExtensionInstalled(ChromeProfile(), id);
        }

        public static bool IsOperaExtensionInstalled(string id)
        {
            return IsChromiumExtensionInstalled(OperaProfile(), id);
        }

        /// <summary>
        /// True when a Firefox profile has the extension's file or its entry in extensions.json.
        /// </summary>
        public static bool IsFirefoxExtensionInstalled(string id)
        {
            return FirefoxProfiles().Any(profile => FirefoxExtensionFiles(profile, id).Any(p => File.Exists(p) || Directory.Exists(p))
                || FirefoxAddons(profile).Any(addon => IsFirefoxAddon(addon, id)));
        }

        public static void ChromeRemoveExtension(string id)
        {
            ChromiumRemoveExtension(ChromeProfile(), id);
        }

        public static void OperaRemoveExtension(string id)
        {
            ChromiumRemoveExtension(OperaProfile(), id);
        }

        /// <summary>
        /// Deletes the extension's file from every Firefox profile and its entry from extensions.json.
        /// </summary>
        public static void FirefoxRemoveExtension(string id)
        {
            foreach (string profile in FirefoxProfiles())
            {
                foreach (string path in FirefoxExtensionFiles(profile, id))
                {
                    if (File.Exists(path))
                        File.Delete(path);
                    else if (Directory.Exists(path))
                        Directory.Delete(path, true);
                }

                string extensionsJson = Path.Combine(profile, "extensions.json");
                if (!File.Exists(extensionsJson))
                    continue;
                JObject json = JObject.Parse(File.ReadAllText(extensionsJson));
                if (json["addons"] is JArray addons)
                {
                    List<JToken> found = addons.Where(addon => IsFirefoxAddon(addon, id)).ToList();
                    found.ForEach(addon => addon.Remove());
                    if (found.Count > 0)
                        File.WriteAllText(extensionsJson, json.ToString(Formatting.None));
                }
            }
        }

        /// <summary>
        /// Ends every running process of the browser (such as "chrome.exe") and waits for it.
        /// </summary>
        public static void ShutdownBrowserProcess(string exeName)
        {
            foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)))
            {
                try
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "ExtensionHelper => ShutdownBrowserProcess");
                }
            }
        }

        #endregion

        #region Private Methods

        private static string ChromeProfile()
        {
            return Path.Combine(MileZa.SDK.Helper.Helper.GetUserFolder("LOCALAPPDATA", Environment.SpecialFolder.LocalApplicationData), "Google", "Chrome", "User Data", "Default");
        }

        private static string OperaProfile()
        {
            return Path.Combine(MileZa.SDK.Helper.Helper.GetUserFolder("APPDATA", Environment.SpecialFolder.ApplicationData), "Opera Software", "Opera Stable");
        }

        /// <summary>
        /// Chrome and Opera keep an extension in Extensions\id and its settings under
        /// extensions.settings.id in Preferences (newer versions in Secure Preferences).
        /// </summary>
        private static IEnumerable<string> Preferences(string profile)
        {
            return new[] { "Preferences", "Secure Preferences" }.Select(name => Path.Combine(profile, name)).Where(File.Exists);
        }

        private static bool IsChromiumExtensionInstalled(string profile, string id)
        {
            return Directory.Exists(Path.Combine(profile, "Extensions", id))
                || Preferences(profile).Any(file => JObject.Parse(File.ReadAllText(file)).SelectToken("extensions.settings")?[id] != null);
        }

        private static void ChromiumRemoveExtension(string profile, string id)
        {
            string folder = Path.Combine(profile, "Extensions", id);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);

            foreach (string file in Preferences(profile))
            {
                JObject preferences = JObject.Parse(File.ReadAllText(file));
                if (preferences.SelectToken("extensions.settings") is JObject settings && settings.Remove(id))
                    File.WriteAllText(file, preferences.ToString(Formatting.None));
            }
        }

        /// <summary>
        /// The profile folders that profiles.ini lists; a relative Path is under the Firefox folder.
        /// </summary>
        private static IEnumerable<string> FirefoxProfiles()
        {
            string firefox = Path.Combine(MileZa.SDK.Helper.Helper.GetUserFolder("APPDATA", Environment.SpecialFolder.ApplicationData), "Mozilla", "Firefox");
            string profilesIni = Path.Combine(firefox, "profiles.ini");
            if (!File.Exists(profilesIni))
                return Enumerable.Empty<string>();
            return File.ReadAllLines(profilesIni)
                .Where(line => line.StartsWith("Path=", StringComparison.OrdinalIgnoreCase))
                .Select(line => line.Substring(5).Trim().Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar))
                .Select(path => Path.IsPathRooted(path) ? path : Path.Combine(firefox, path))
                .Where(Directory.Exists)
                .ToList();
        }

        /// <summary>
        /// The ID may carry the ".xpi" of its file name, as the program's own ID does.
        /// </summary>
        private static string FirefoxAddonId(string id)
        {
            id = id.Trim('{', '}');
            return id.EndsWith(".xpi", StringComparison.OrdinalIgnoreCase) ? id.Substring(0, id.Length - 4) : id;
        }

        private static IEnumerable<string> FirefoxExtensionFiles(string profile, string id)
        {
            string extensions = Path.Combine(profile, "extensions");
            string addonId = FirefoxAddonId(id);
            return new[] { addonId + ".xpi", addonId }.Select(name => Path.Combine(extensions, name));
        }

        private static IEnumerable<JToken> FirefoxAddons(string profile)
        {
            string extensionsJson = Path.Combine(profile, "extensions.json");
            if (!File.Exists(extensionsJson))
                return Enumerable.Empty<JToken>();
            return JObject.Parse(File.ReadAllText(extensionsJson))["addons"] as JArray ?? Enumerable.Empty<JToken>();
        }

        /// <summary>
        /// An addon's ID matches with or without the braces and ".xpi" the program's installer
        /// writes ("{antitrack@midalin.com.xpi}").
        /// </summary>
        private static bool IsFirefoxAddon(JToken addon, string id)
        {
            string addonId = (string)addon["id"];
            return addonId != null && string.Equals(FirefoxAddonId(addonId), FirefoxAddonId(id), StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
