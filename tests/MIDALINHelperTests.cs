/*
 * Drives MIDALINHelper on a database built from the schema and seeded by EnsureDBEntries, with
 * settings written through ConfigKeyHelper, browsers installed as per-user App Paths keys, and app
 * files under a temporary CalriVo folder. The constructor redirects the analytics endpoint,
 * XDG_CONFIG_HOME and the app data path before seeding; Dispose removes the keys it made, restores
 * XDG_CONFIG_HOME and disposes the database. xUnit makes a new instance per test, so each test
 * starts from this freshly seeded state.
 */
using MileZa.ModelHelper;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace MileZa.Tests
{
    /// <summary>
    /// MIDALINHelper as the window calls it, on a database made from the schema and seeded as at start-up.
    /// </summary>
    public class MIDALINHelperTests : IDisposable
    {
        /// <summary>
        /// A subkey under this path, named after the program file, holds that program's full path
        /// as its default value.
        /// </summary>
        private const string AppPaths = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";
        private readonly TestDatabase db = new TestDatabase();
        /// <summary>
        /// Names of the App Paths subkeys Install created, so Dispose deletes just those.
        /// </summary>
        private readonly List<string> madeBrowsers = new List<string>();
        private readonly ConfigKeyHelper store = new ConfigKeyHelper();
        private readonly MIDALINHelper helper = new MIDALINHelper();
        /// <summary>
        /// Field initialisers run before the constructor body, so this is the value from before the
        /// test changes it, restored in Dispose.
        /// </summary>
        private readonly string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public MIDALINHelperTests()
        {
            // Port 9 on the loopback address is the discard port, so analytics hits sent during
            // these tests stay on this machine.
            Environment.SetEnvironmentVariable("MILEZA_GA_ENDURI", "http://127.0.0.1:9");
            // The roaming application data folder, where Opera keeps its cookies, is Mono's XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", db.Folder);
            // Set before EnsureDBEntries, the first helper call, so the CalriVo path already
            // points into the test folder.
            Constants.LocalAppDataFolder.LocalAppDataMIDALINPath = Path.Combine(db.Folder, "CalriVo");
            helper.EnsureDBEntries();
        }

        public void Dispose()
        {
            // With false, DeleteSubKeyTree does not throw when a key is already gone.
            foreach (string exeName in madeBrowsers)
                Registry.CurrentUser.DeleteSubKeyTree(AppPaths + exeName, false);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            db.Dispose();
        }

        /// <summary>
        /// A browser is installed as an installer leaves it: App Paths names its program file.
        /// </summary>
        private void Install(string exeName)
        {
            string program = Path.Combine(db.Folder, exeName);
            File.WriteAllText(program, "");
            // A null value name writes the key's default value, which is where App Paths keeps the
            // program's path.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AppPaths + exeName))
                key.SetValue(null, program);
            madeBrowsers.Add(exeName);
        }

        private void WriteAppFile(string relativePath, params string[] lines)
        {
            // Paths are relative to the CalriVo folder set in the constructor; missing folders are
            // created first.
            string path = Path.Combine(Constants.LocalAppDataFolder.LocalAppDataMIDALINPath, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
        }

        [Fact]
        public void ScoreCountsTheFilterProtectionSchedulesAndWhitelist()
        {
            Install("chrome.exe");
            // With the filter, one protected browser on a 24-hour schedule and two whitelist
            // lines, the breakdown below gives 100 − 4 − 2 × 2 = 92.
            store.Update(Constants.ConfigKey.GlobalFGChangesCH, "true");
            store.Update(Constants.ConfigKey.CookieClearIntervalCH, "24");
            WriteAppFile(@"CalriVoFiles\CookieWhitelist.txt", "bank.example", "mail.example");

            // 20 for the filter, 80 for a browser, 4 for daily rather than hourly clearing, 2 a whitelisted site.
            Assert.Equal(92, helper.GetPrivacyScore());
        }

        [Fact]
        public void NothingProtectedOrScheduledCostsForEveryBrowserMissingToo()
        {
            // Five browsers at 10 plus 6 each: 100 − 5 × 16 = 20.
            Install("chrome.exe");

            // No whitelist file yet, as on a first start. 100, less 10 and 6 for Chrome unprotected and unscheduled, and 10 and 6 for each of the four missing.
            Assert.Equal(20, helper.GetPrivacyScore());
        }

        [Fact]
        public void CountersResetByPeriodAndTodayMovesToYesterday()
        {
            store.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Today, "7");
            // Clear dates are stored as DateTime.ToString text, in the current culture's format.
            store.Update(Constants.ConfigKey.TrackingAttemptsCleared_Today, DateTime.Now.AddDays(-2).ToString());
            store.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Week, "5");
            store.Update(Constants.ConfigKey.TrackingAttemptsCleared_Week, DateTime.Now.AddDays(-8).ToString());
            store.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Month, "9");

            // Today's clear date is two days old, so today's 7 moves to yesterday and today
            // restarts; the week's date is eight days old, so the week restarts; the month, given
            // no clear date by this test, keeps its 9. The increment then adds 1 to each counter
            // but yesterday, giving 1, 1, 10, 1, 7, 1.
            helper.ResetTrackingAttempt();
            helper.IncrementTrackingAttemptCount();
            Models.TrackingAttempt count = helper.GetTrackingAttemptCount();

            Assert.Equal(new[] { 1, 1, 10, 1, 7, 1 }, new[] { count.TrackingAttemptsBlocked_Total, count.TrackingAttemptsBlocked_Year,
                count.TrackingAttemptsBlocked_Month, count.TrackingAttemptsBlocked_Week, count.TrackingAttemptsBlocked_Yesterday, count.TrackingAttemptsBlocked_Today });
        }

        [Fact]
        public void CookieCountsLeaveOutTheDefaultWhitelist()
        {
            Install("chrome.exe");
            Install("opera.exe");
            // The default whitelist line differs in case and lacks the leading dot, yet the
            // expected counts show .bank.example is still left out.
            WriteAppFile(@"MIDALINAntiTrackFiles\DefaultCookieWhitelist.txt", "Bank.example");
            // Chrome's profile lies under LOCALAPPDATA and Opera's under the roaming folder; both
            // are db.Folder here.
            foreach (string profile in new[] { Path.Combine(db.Folder, "Google", "Chrome", "User Data", "Default"), Path.Combine(db.Folder, "Opera Software", "Opera Stable") })
                using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(Directory.CreateDirectory(profile).FullName, "Cookies")))
                {
                    connection.Open();
                    new SQLiteCommand("CREATE TABLE cookies (host_key TEXT); INSERT INTO cookies VALUES ('.tracker.example'), ('.bank.example'), ('.shop.example')", connection).ExecuteNonQuery();
                }

            var count = helper.GetCookieCount();

            // Each store has three cookies less the whitelisted one, so 2 apiece; the total 4 adds
            // them, with 0 for InternetExplorer.
            Assert.Equal(new[] { 2, 2, 0, 4 }, new[] { count.GoogleChrome, count.Opera, count.InternetExplorer, count.TotalCookies });
        }

        /// <summary>
        /// Only the first key passes; the others have a short last group, a space in place of a
        /// hyphen, or the letter O where the valid key has the digit 9.
        /// </summary>
        [Theory]
        [InlineData("AB12-CD34-EF56-GH78-IJ90", true)]
        [InlineData("AB12-CD34-EF56-GH78-IJ9", false)]
        [InlineData("AB12-CD34-EF56-GH78 IJ90", false)]
        [InlineData("AB12-CD34-EF56-GH78-IJO0", false)]
        public void ActivationKeysMustBeFiveGroupsOfFour(string key, bool valid)
        {
            Assert.Equal(valid, helper.IsActivationKeyValid(key));
        }

        [Fact]
        public void OnlyAVelrarenNewerThanSeventeenFiveTakesTheInAppOffer()
        {
            // Version is written as a string under the local machine key; 18 is accepted and 17 is
            // not.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Constants.RegistryPath.VelrarenPath))
                key.SetValue("Version", "18");
            Assert.True(helper.IsSupportedVelrarenVersion());

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Constants.RegistryPath.VelrarenPath))
                key.SetValue("Version", "17");
            Assert.False(helper.IsSupportedVelrarenVersion());
            Registry.LocalMachine.DeleteSubKeyTree(Constants.RegistryPath.VelrarenPath, false);
        }

        [Fact]
        public void AKeyTheLicenceServerRefusesLeavesTheEdition()
        {
            // The key is stored under the per-user uninstall path, with the ActivationKey setting
            // name as the value name.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath))
                key.SetValue(Constants.ConfigKey.ActivationKey, "AB12-CD34-EF56-GH78-IJ90");
            var keyCheck = new Ekc.KeyCheck(0u, 0, 0, 0, "YOUR_SOFTWARE_ID", "");

            // With the key refused, the edition passed in, FreeLimited, comes back unchanged and
            // the stored ActivationKey setting reads the text null.
            Assert.Equal(EnumHelper.MIDALINVersion.FreeLimited, helper.ProcessActivationKeyFromRegistry(keyCheck, new Ekc.AutoActivation(),
                EnumHelper.MIDALINVersion.FreeLimited, new Dictionary<string, string>(), null));
            Assert.Equal("null", store.GetAppValue(Constants.ConfigKey.ActivationKey));
        }

        [Fact]
        public void TheScheduledChangeMasksOnlyTheBrowsersSwitchedOn()
        {
            // The seeded settings switch no browser on, so nothing is masked and the call returns
            // false.
            Assert.False(helper.ObfuscationForRequestedBrowser());

            store.Update(Constants.ConfigKey.GlobalFGChangesIE, "true");

            Assert.True(helper.ObfuscationForRequestedBrowser());
            // The row with a nonzero status names InternetExplorer, the one browser switched on.
            Assert.Equal("InternetExplorer", db.Scalar("SELECT [BrowserFor] FROM UA_Intercept WHERE [UAInterceptStatus] <> 0"));
        }

        [Fact]
        public void BrowserCardsShowTheBrowsersSwitchedOn()
        {
            store.Update(Constants.ConfigKey.GlobalFGChangesFF, "true");

            Models.BrowserStatus status = helper.GetBrowsersObfuscationStatus();

            // Only GlobalFGChangesFF was turned on, so only status.Firefox is true; every other
            // flag stays as seeded.
            Assert.Equal(new[] { false, true, false, false, false }, new[] { status.Chrome, status.Firefox, status.Opera, status.IE, status.Edge });
        }

        [Fact]
        public void ClearedCookiesCountNoneWhileNeverCleared()
        {
            store.Update(Constants.ConfigKey.TotalCookiesCleared, "12");
            // With a real last-cleared time the stored total 12 is reported; the value Never makes
            // it 0 even though the total setting still holds 12.
            store.Update(Constants.ConfigKey.CookiesLastCleared, "2021-03-04 14:05:09");
            Assert.Equal(12, helper.GetBrowsingDataCleared().TotalCookieCleared);

            store.Update(Constants.ConfigKey.CookiesLastCleared, "Never");
            Assert.Equal(0, helper.GetBrowsingDataCleared().TotalCookieCleared);
        }

        /// <summary>
        /// The 2yr title gives 2, and the monthly 01mo title gives 1 rather than 0.
        /// </summary>
        [Theory]
        [InlineData("midalin_tos_prod_2yr_a", 2)]
        [InlineData("midalin_tos_pa_01mo_a", 1)]
        public void ALicenceRunsTheYearsItsTitleNames(string title, int years)
        {
            Assert.Equal(years, helper.GetYearCountFromProduct(title));
        }
    }
}
