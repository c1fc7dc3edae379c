/*
 * Exercises the SDK's browser jobs on data the tests make themselves: tracking rows in the test
 * database, profile Preferences and SQLite cookie and login stores under the temporary folder, and
 * a profile list with an extensions file under a redirected APPDATA. TestDatabase also sets
 * LOCALAPPDATA to its folder, so browser paths built from it resolve there. Results are read back
 * through the SDK's own queries or straight from the SQLite files with Sql.
 */
using MileZa.SDK;
using MileZa.SDK.Model;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace MileZa.Tests
{
    /// <summary>
    /// The SDK's browser jobs, on browser profiles made in the test database's temporary folder.
    /// </summary>
    public class BrowserFingerprintingTests
    {
        [Fact]
        public void TrackingAttemptComesBackOnlyForAWindowThatCoversIt()
        {
            using (var db = new TestDatabase())
            {
                // The row is two hours old: a window of 180 covers it and one of 60 does not,
                // which fits a window given in minutes.
                db.Scalar("INSERT INTO TrackOFFEntries (TrackOFFEntryDate, ParentURL, ChildURL) VALUES (@date, 'http://site.example', 'http://tracker.example/t.js')",
                    new SQLiteParameter("@date", DateTime.Now.AddHours(-2)));
                var fingerprinting = new BrowserFingerprinting();

                Assert.Equal("http://site.example", Assert.Single(fingerprinting.GetPotentialTrackingAttempts(180)).TrackingSource);
                Assert.Empty(fingerprinting.GetPotentialTrackingAttempts(60));
            }
        }

        [Fact]
        public void MaskingRecordsAFingerprintChange()
        {
            using (var db = new TestDatabase())
            {
                string profile = Directory.CreateDirectory(Path.Combine(db.Folder, "Google", "Chrome", "User Data", "Default")).FullName;
                // The Preferences settings list one extension with state 1; with that entry
                // present, masking is expected to succeed.
                File.WriteAllText(Path.Combine(profile, "Preferences"), "{\"extensions\":{\"settings\":{\"gncnfnokfcpgpflfikmgpncmleckjllf\":{\"state\":1}}}}");
                var fingerprinting = new BrowserFingerprinting();

                Assert.True(fingerprinting.ObfuscateCHFingerprint());
                // Masking also records one fingerprint change, returned by
                // GetFingerprintChanges(5), and sets the browser's UA_Intercept status on.
                Assert.Single(fingerprinting.GetFingerprintChanges(5));
                Assert.True(Convert.ToBoolean(db.Scalar("SELECT UAInterceptStatus FROM UA_Intercept WHERE BrowserFor = 'GoogleChrome'")));
            }
        }

        [Fact]
        public void ClosingPutsEveryBrowserBackUnmasked()
        {
            using (var db = new TestDatabase())
            {
                // All three browsers start intercepted; each restore call is expected to set its
                // own row back to 0.
                db.Scalar("INSERT INTO UA_Intercept ([UAInterceptStatus], [BrowserFor]) VALUES (1, 'GoogleChrome'), (1, 'MozillaFirefox'), (1, 'Opera')");
                var fingerprinting = new BrowserFingerprinting();

                fingerprinting.ChromeRestoreToDefault();
                fingerprinting.FirefoxRestoreToDefault();
                fingerprinting.OperaRestoreToDefault();

                // SQLite returns COUNT(*) as a long, hence 0L.
                Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM UA_Intercept WHERE [UAInterceptStatus] <> 0"));
            }
        }

        [Fact]
        public void BrowserLackingTheExtensionIsNotMasked()
        {
            using (var db = new TestDatabase())
            {
                // APPDATA points at a folder with no browser profile, so no extension is found and
                // no change is recorded.
                Environment.SetEnvironmentVariable("APPDATA", Path.Combine(db.Folder, "Roaming"));
                var fingerprinting = new BrowserFingerprinting();

                Assert.False(fingerprinting.ObfuscateFFFingerprint());
                Assert.Empty(fingerprinting.GetFingerprintChanges(5));
            }
        }

        [Fact]
        public void ClearingCookiesKeepsTheWhitelistedAndLeavesTheRest()
        {
            using (var db = new TestDatabase())
            {
                string profile = Directory.CreateDirectory(Path.Combine(db.Folder, "Google", "Chrome", "User Data", "Default")).FullName;
                string cookies = Path.Combine(profile, "Cookies"), logins = Path.Combine(profile, "Login Data");
                // The whitelist lives in CalriVo\CalriVoFiles under local app data; the line
                // bank.example is expected to keep the cookie whose host_key is .bank.example.
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(db.Folder, "CalriVo", "CalriVoFiles")).FullName, "CookieWhitelist.txt"), "bank.example\n");
                Sql(cookies, "CREATE TABLE cookies (host_key TEXT); INSERT INTO cookies VALUES ('a.example'), ('.bank.example')");
                Sql(logins, "CREATE TABLE logins (origin_url TEXT); INSERT INTO logins VALUES ('https://a.example')");

                // Only Cookies is asked for, so the login store must come through unchanged.
                new BrowserFingerprinting().ClearChromeHistoryAndStoredData(new List<BrowserAttribute> { BrowserAttribute.Cookies });

                // group_concat joins the remaining host_key values; .bank.example alone means
                // a.example was deleted.
                Assert.Equal(".bank.example", Sql(cookies, "SELECT group_concat(host_key) FROM cookies"));
                Assert.Equal(1L, Sql(logins, "SELECT COUNT(*) FROM logins"));
            }
        }

        [Fact]
        public async Task ReportLoadsAtOnceBothReturnTheirRows()
        {
            using (var db = new TestDatabase())
            {
                // A row with a parent URL counts as a tracking attempt and the row with both URLs
                // empty as a fingerprint change, so each query expects one row.
                db.Scalar("INSERT INTO TrackOFFEntries (TrackOFFEntryDate, ParentURL, ChildURL) VALUES (@date, 'http://site.example', ''), (@date, '', '')",
                    new SQLiteParameter("@date", DateTime.Now));
                var fingerprinting = new BrowserFingerprinting();

                // Both queries run on the thread pool at the same time, fifty times over, and each
                // must still return exactly its own row.
                for (int i = 0; i < 50; i++)
                {
                    var attempts = Task.Run(() => fingerprinting.GetPotentialTrackingAttempts(5));
                    var changes = Task.Run(() => fingerprinting.GetFingerprintChanges(5));
                    Assert.Single(await attempts);
                    Assert.Single(await changes);
                }
            }
        }

        [Fact]
        public void ExtensionIsSeenFromTheProfileFiles()
        {
            using (var db = new TestDatabase())
            {
                Environment.SetEnvironmentVariable("APPDATA", Path.Combine(db.Folder, "Roaming"));
                string firefox = Path.Combine(db.Folder, "Roaming", "Mozilla", "Firefox");
                string profile = Directory.CreateDirectory(Path.Combine(firefox, "Profiles", "abc.default")).FullName;
                // profiles.ini names the profile relative to the Firefox folder; it has to be read
                // to reach that profile's extensions.json.
                File.WriteAllText(Path.Combine(firefox, "profiles.ini"), "[General]\nStartWithLastProfile=1\n\n[Profile0]\nName=default\nIsRelative=1\nPath=Profiles/abc.default\nDefault=1\n");
                File.WriteAllText(Path.Combine(profile, "extensions.json"), "{\"addons\":[{\"id\":\"antitrack@midalin.com\",\"active\":true,\"userDisabled\":false}]}");
                var fingerprinting = new BrowserFingerprinting();

                // The check takes the .xpi file name while extensions.json holds the id without
                // it; that is expected to match, and an unknown id gives false.
                Assert.True(fingerprinting.IsFirefoxExtensionInstalled("antitrack@midalin.com.xpi"));
                Assert.True(fingerprinting.IsFirefoxExtensionEnabled("antitrack@midalin.com.xpi"));
                Assert.False(fingerprinting.IsFirefoxExtensionInstalled("other@example.com"));
            }
        }

        /// <summary>
        /// Opens the given SQLite file, which SQLite creates if absent, runs the statements and
        /// returns the first column of the first row, or null when they return no rows.
        /// </summary>
        private static object Sql(string file, string sql)
        {
            using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = file }.ConnectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }
    }
}
