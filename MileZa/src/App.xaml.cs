using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

using MileZa.ModelHelper;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MileZa
{
    /// <summary>
    /// The start: reads the installer's language, loads its dictionary and opens the dashboard.
    /// </summary>
    public partial class App : Application
    {
        #region Properties

        /// <summary>
        /// The language as its LCID, for example 1033 for English.
        /// </summary>
        public static int languageInteger = (int)MIDALINLanguages.English;

        /// <summary>
        /// The application's resource dictionaries, listed by the dashboard.
        /// </summary>
        public static Collection<ResourceDictionary> styleResources = new Collection<ResourceDictionary>();

        public ResourceDictionary languageDictionary { get; private set; }

        public MIDALINLanguages Options { get; private set; }

        /// <summary>
        /// The command line: -minimizedBoot starts in the tray, -restart follows a language change.
        /// </summary>
        public IEnumerable<string> Args { get; private set; }

        #endregion

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                Args = e.Args;

                // A second start brings the running dashboard to the front and ends. A restart does
                // not ask, since the instance that started it is closing.
                EventWaitHandle running;
                if (!Args.Contains(Constants.ApplicationConst.IsToRestart) && EventWaitHandle.TryOpenExisting("MIDALIN-GLOBAL_SetForeground", out running))
                {
                    running.Set();
                    Shutdown();
                    return;
                }

                Options = ReadInstallerLanguage();
                languageInteger = (int)Options;
                languageDictionary = LoadLanguageDictionary(Options);
                Constants.Dictionary.LanguageDictionary = languageDictionary;
                Resources.MergedDictionaries.Add(languageDictionary);

                MIDALINDashboard dashboard = new MIDALINDashboard();
                MainWindow = dashboard;
                // For a minimized start the dashboard has hidden itself and stays in the tray.
                if (!dashboard.IsMinimizedAtStart && !Args.Contains("-minimizedBoot"))
                    dashboard.Show();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "App => OnStartup");
                Shutdown();
            }
        }

        /// <summary>
        /// The installer's language (InstallerLanguage in the install key); English when it is
        /// missing or not one of the program's languages.
        /// </summary>
        private static MIDALINLanguages ReadInstallerLanguage()
        {
            try
            {
                Dictionary<string, string> keys = new Dictionary<string, string> { { Constants.RegistryPath.InstallerLanguage, "" } };
                new SDK.Helper.RegistryHelper().ReadRegistryKey(ref keys, SDK.Helper.RegistryHelper.InitializeRegistry());
                int lcid;
                if (int.TryParse(keys[Constants.RegistryPath.InstallerLanguage], out lcid) && Enum.IsDefined(typeof(MIDALINLanguages), lcid))
                    return (MIDALINLanguages)lcid;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "App => ReadInstallerLanguage");
            }
            return MIDALINLanguages.English;
        }

        /// <summary>
        /// Languages/&lt;culture&gt;.xaml of the language; a language without a dictionary of its
        /// own gets the English one.
        /// </summary>
        private static ResourceDictionary LoadLanguageDictionary(MIDALINLanguages language)
        {
            try
            {
                return new ResourceDictionary { Source = new Uri("/MileZa;component/src/Languages/" + new CultureInfo((int)language).Name + ".xaml", UriKind.Relative) };
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "App => LoadLanguageDictionary");
                return new ResourceDictionary { Source = new Uri("/MileZa;component/src/Languages/en-US.xaml", UriKind.Relative) };
            }
        }

        /// <summary>
        /// Stores the language as InstallerLanguage in the install key, where the next start reads
        /// it. The install key is under HKLM, so writing it takes the rights the installer had.
        /// </summary>
        public static void UpdateLanguageRegistryEntry(MIDALINLanguages language)
        {
            try
            {
                // InitializeRegistry opens the install key read-only; it is opened again by its
                // path for writing.
                RegistryKey installKey = SDK.Helper.RegistryHelper.InitializeRegistry();
                if (installKey == null)
                    return;
                using (RegistryKey writableKey = Registry.LocalMachine.OpenSubKey(installKey.Name.Substring(installKey.Name.IndexOf('\\') + 1), true))
                {
                    Dictionary<string, string> keys = new Dictionary<string, string> { { Constants.RegistryPath.InstallerLanguage, Convert.ToString((int)language) } };
                    new SDK.Helper.RegistryHelper().WriteRegistryKey(ref keys, writableKey);
                }
                installKey.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "App => UpdateLanguageRegistryEntry");
            }
        }
    }
}
