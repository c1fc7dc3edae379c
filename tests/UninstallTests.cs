/*
 * Runs the uninstall dialog as its own Mono process with LOCALAPPDATA, APPDATA and HOME pointed at
 * a temporary tree, answers its two message boxes with xdotool key presses, then checks what is
 * left. The constructor builds the tree for each test: a CalriVo folder with four subfolders and a
 * database file, a Chrome profile carrying the program's extension beside another, an Opera
 * profile with only the other, and a Firefox profile with the program's add-on beside another.
 * Answer starts the process, Press finds each box by title in turn, and Dispose deletes the tree.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UninstallExtension.UI;
using Xunit;

namespace MileZa.Tests
{
    /// <summary>
    /// The uninstall dialog run as a program (Form1 ends its process) on a made CalriVo folder and
    /// browser profiles, answered from the keyboard with xdotool on the tests' X display.
    /// </summary>
    public sealed class UninstallTests : IDisposable
    {
        /// <summary>
        /// Return presses the box's focused default button, taken here as remove; Tab then Return
        /// moves to the next button first, taken as keep.
        /// </summary>
        private const string Remove = "Return", Keep = "Tab Return";
        private const string FirefoxFile = "antitrack@midalin.com.xpi";

        /// <summary>
        /// A new folder per test instance; xUnit makes one instance per test, so no two tests share
        /// profiles.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "MileZaTests", Guid.NewGuid().ToString("N"));
        private string Local => Path.Combine(root, "Local");
        private string Roaming => Path.Combine(root, "Roaming");
        private string CalriVo => Path.Combine(Local, "CalriVo");
        private string Chrome => Path.Combine(Local, "Google", "Chrome", "User Data", "Default");
        private string Opera => Path.Combine(Roaming, "Opera Software", "Opera Stable");
        private string Firefox => Path.Combine(Roaming, "Mozilla", "Firefox", "Profiles", "abc.default");

        public UninstallTests()
        {
            // Each subfolder holds a file, so none is empty when the dialog runs.
            foreach (string folder in new[] { "Log", "Support", "MIDALINAntiTrackFiles", "CalriVoFiles" })
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(CalriVo, folder)).FullName, "file.txt"), folder);
            File.WriteAllText(Path.Combine(CalriVo, "MIDALIN.sdf"), "database");

            // Opera holds no program extension, so its profile must come through untouched.
            MakeChromiumProfile(Chrome, Program.ChromeExtensionID, "otherextension");
            MakeChromiumProfile(Opera, "otherextension");

            Directory.CreateDirectory(Path.Combine(Firefox, "extensions"));
            File.WriteAllText(Path.Combine(Roaming, "Mozilla", "Firefox", "profiles.ini"), "[General]\nStartWithLastProfile=1\n\n[Profile0]\nName=default\nIsRelative=1\nPath=Profiles/abc.default\nDefault=1\n");
            File.WriteAllText(Path.Combine(Firefox, "extensions", FirefoxFile), "xpi");
            File.WriteAllText(Path.Combine(Firefox, "extensions", "other@example.org.xpi"), "xpi");
            // The entry as the program's own installer writes it: the file name in braces.
            File.WriteAllText(Path.Combine(Firefox, "extensions.json"), "{\"schemaVersion\":31,\"addons\":[{\"id\":\"{" + FirefoxFile + "}\"},{\"id\":\"other@example.org\"}]}");
        }

        [Fact]
        public void RemoveDataDeletesTheWholeFolderAndKeepExtensionsKeepsThem()
        {
            // Remove answers the data box and Keep the extensions box.
            Answer(Remove, Keep);

            Assert.False(Directory.Exists(CalriVo));
            // The CalriVo folder goes entirely, while its parent Local stays.
            Assert.True(Directory.Exists(Local));
            Assert.True(Directory.Exists(Path.Combine(Chrome, "Extensions", Program.ChromeExtensionID)));
            Assert.True(File.Exists(Path.Combine(Firefox, "extensions", FirefoxFile)));
        }

        [Fact]
        public void KeepDataDeletesThreeFoldersAndRemoveExtensionsTakesThemOutOfTheProfiles()
        {
            string opera = File.ReadAllText(Path.Combine(Opera, "Preferences"));

            Answer(Keep, Remove);

            // Keeping data still deletes Log, Support and MIDALINAntiTrackFiles; only CalriVoFiles
            // and the database file remain.
            Assert.Equal(new[] { "CalriVoFiles" }, Directory.GetDirectories(CalriVo).Select(Path.GetFileName));
            Assert.True(File.Exists(Path.Combine(CalriVo, "MIDALIN.sdf")));

            // Removing extensions deletes both the program's extension folder and its Preferences
            // entry, while the other extension keeps its folder and entry.
            Assert.False(Directory.Exists(Path.Combine(Chrome, "Extensions", Program.ChromeExtensionID)));
            Assert.Equal(new[] { "otherextension" }, Settings(Chrome));
            Assert.True(Directory.Exists(Path.Combine(Chrome, "Extensions", "otherextension")));

            Assert.Equal(new[] { "other@example.org.xpi" }, Directory.GetFiles(Path.Combine(Firefox, "extensions")).Select(Path.GetFileName));
            // The add-on entry with its file name in braces is dropped from extensions.json and
            // its .xpi deleted; the other add-on stays in both.
            Assert.Equal(new[] { "other@example.org" }, JObject.Parse(File.ReadAllText(Path.Combine(Firefox, "extensions.json")))["addons"].Select(a => (string)a["id"]));

            // Opera has no CalriVo extension: its profile is left as it was.
            Assert.Equal(opera, File.ReadAllText(Path.Combine(Opera, "Preferences")));
            Assert.True(Directory.Exists(Path.Combine(Opera, "Extensions", "otherextension")));
        }

        private static void MakeChromiumProfile(string profile, params string[] ids)
        {
            foreach (string id in ids)
                Directory.CreateDirectory(Path.Combine(profile, "Extensions", id, "1.0"));
            // Each id gets a settings entry with state 1 in Preferences, matching its
            // Extensions\id\1.0 folder.
            var settings = new JObject(ids.Select(id => new JProperty(id, new JObject(new JProperty("state", 1)))));
            File.WriteAllText(Path.Combine(profile, "Preferences"), new JObject(new JProperty("extensions", new JObject(new JProperty("settings", settings)))).ToString());
        }

        private static string[] Settings(string profile)
        {
            // Returns the extension ids listed under extensions.settings in a profile's
            // Preferences.
            return ((JObject)JObject.Parse(File.ReadAllText(Path.Combine(profile, "Preferences")))["extensions"]["settings"]).Properties().Select(p => p.Name).ToArray();
        }

        /// <summary>
        /// Runs the dialog with the made folders as the user's and presses the keys given in each box.
        /// </summary>
        private void Answer(string dataKeys, string extensionKeys)
        {
            // The dialog runs in a separate process, so its ending its own process does not end
            // the test run.
            var start = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["LOCALAPPDATA"] = Local;
            start.EnvironmentVariables["APPDATA"] = Roaming;
            start.EnvironmentVariables["HOME"] = root;
            // MONO_IOMAP=all makes Mono resolve paths case-insensitively and accept backslashes,
            // for the dialog's Windows-style paths.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process dialog = Process.Start(start))
            {
                try
                {
                    // The boxes are answered in order, data first, then extensions; each Press
                    // waits up to 20 seconds for its box.
                    Press(Program.FolderCleanupTitle, dataKeys);
                    Press(Program.RemoveExtensionTitle, extensionKeys);
                    Assert.True(dialog.WaitForExit(20000), "the dialog did not end");
                }
                finally
                {
                    // Kills the process if it still runs after a failed wait or assertion, so it
                    // does not outlive the test.
                    if (!dialog.HasExited)
                        dialog.Kill();
                }
            }
        }

        private static void Press(string title, string keys)
        {
            string window = "";
            // Polls every 100 ms for up to 20 seconds; search prints one window id per line and
            // nothing while no window matches, so the first line is taken.
            for (var watch = Stopwatch.StartNew(); window == "" && watch.ElapsedMilliseconds < 20000; Thread.Sleep(100))
                window = Xdotool("search --onlyvisible --name \"" + title + "\"").Split('\n')[0].Trim();
            Assert.False(window == "", "no box titled " + title);
            // One xdotool chain focuses the window, waits 0.2 seconds, then sends the keys.
            Xdotool("windowfocus " + window + " sleep 0.2 key " + keys);
        }

        private static string Xdotool(string arguments)
        {
            // Returns xdotool's standard output, or an empty string if it is not complete within a
            // second after the wait; a run longer than 10 seconds is killed.
            var start = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process xdotool = Process.Start(start))
            {
                // Reading the output asynchronously before waiting keeps a full pipe from stalling
                // the child process.
                var output = xdotool.StandardOutput.ReadToEndAsync();
                if (!xdotool.WaitForExit(10000))
                    xdotool.Kill();
                return output.Wait(1000) ? output.Result : "";
            }
        }

        public void Dispose()
        {
            // A folder still in use is left behind rather than failing the test.
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}
