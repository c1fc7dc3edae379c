/*
 * Builds two columns of check boxes, one per AllowedBrowsers value and one per ClearChoices row,
 * and ticks them from the saved choice or from a default. On Clear, the ticked browsers and rows
 * are read back by tag and by position. Running browsers among them are closed once the user
 * agrees. Each browser is then cleared with the attribute set for its family, and its cookie count
 * is taken before and after. The choice is saved afterwards, and the cookies removed are added to
 * the config total, the dashboard counters and a registry total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

using MileZa.ModelHelper;
using MileZa.Models;
using MileZa.SDK.Model;

namespace MileZa
{
    /// <summary>
    /// Chooses the browsers and what to clear; closes the chosen browsers that run, once the user
    /// agrees, and clears through BrowserFingerprinting. With "Save my settings" on, the choice is
    /// kept for the next time.
    /// </summary>
    public partial class MIDALIN_ClearDataPopup : Window
    {
        /// <summary>
        /// What each choice clears, in Internet Explorer's and Edge's words and in Chrome's,
        /// Firefox's and Opera's words. A choice is stored by its first word.
        /// </summary>
        private static readonly List<Tuple<string, BrowserAttribute[], BrowserAttribute[]>> ClearChoices = new List<Tuple<string, BrowserAttribute[], BrowserAttribute[]>>
        {
            Tuple.Create("Cookies", new[] { BrowserAttribute.Cookies }, new[] { BrowserAttribute.Cookies }),
            Tuple.Create("Cached images and files", new[] { BrowserAttribute.Cache }, new[] { BrowserAttribute.CachedImages, BrowserAttribute.SaveCachedFiles }),
            Tuple.Create("Browsing history", new[] { BrowserAttribute.HistoryUrls }, new[] { BrowserAttribute.BrowserHistorys }),
            Tuple.Create("Download history", new[] { BrowserAttribute.HistoryDownloads }, new[] { BrowserAttribute.DownloadHistory }),
            Tuple.Create("Search history", new[] { BrowserAttribute.HistorySearchTerms }, new[] { BrowserAttribute.SearchHistory }),
            Tuple.Create("Saved passwords", new[] { BrowserAttribute.Passwords }, new[] { BrowserAttribute.SavedPasswords }),
            Tuple.Create("Saved form data", new[] { BrowserAttribute.SavedFormEntries }, new[] { BrowserAttribute.SavedFormInformation }),
            Tuple.Create("Site settings (Internet Explorer, Edge)", new[] { BrowserAttribute.SavedSiteSettings }, new BrowserAttribute[0])
        };

        private readonly MIDALINDashboard dashboard;
        private readonly ResourceDictionary languageDictionary;
        private readonly MIDALINHelper midalinHelper = new MIDALINHelper();
        private readonly ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        /// <summary>
        /// Does the actual clearing; ClearBrowser calls one of its per-browser methods.
        /// </summary>
        private readonly SDK.BrowserFingerprinting bfp = new SDK.BrowserFingerprinting();
        /// <summary>
        /// Holds one box per AllowedBrowsers value, in enum order; each Tag is the enum name, which
        /// ButtonClear_Click parses back.
        /// </summary>
        private readonly List<CheckBox> browserChoices = new List<CheckBox>();
        /// <summary>
        /// Holds one box per ClearChoices row, in the same order; ButtonClear_Click pairs row i
        /// with box i, so the two must stay aligned.
        /// </summary>
        private readonly List<CheckBox> dataChoices = new List<CheckBox>();

        /// <param name="owner">the dashboard whose counts follow the clearing</param>
        /// <param name="languageDictionary">the language dictionary, for the browser names and the question</param>
        public MIDALIN_ClearDataPopup(MIDALINDashboard owner, ResourceDictionary languageDictionary)
        {
            // A failure here is only logged, so the window can still open with the lists partly
            // built or unticked.
            try
            {
                InitializeComponent();
                dashboard = owner;
                this.languageDictionary = languageDictionary;
                foreach (AllowedBrowsers browser in Enum.GetValues(typeof(AllowedBrowsers)))
                    browserChoices.Add(AddChoice(PanelBrowsers, Convert.ToString(languageDictionary[browser.ToString()]), browser.ToString()));
                // A row's tag is its first IE/Edge attribute name, such as "Cookies", "Cache" or
                // "HistoryUrls"; this is the word saved and matched later.
                foreach (Tuple<string, BrowserAttribute[], BrowserAttribute[]> choice in ClearChoices)
                    dataChoices.Add(AddChoice(PanelData, choice.Item1, choice.Item2[0].ToString()));

                bool isSaveMySetting;
                // A missing or unparsable value leaves the flag false, which makes the default
                // choice apply.
                bool.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.IsSaveMySetting), out isSaveMySetting);
                CheckBoxSaveMySetting.IsChecked = isSaveMySetting;
                // Without a saved choice, every browser and their cookies are chosen.
                string savedSelection = isSaveMySetting ? configKeyHelper.GetAppValue(Constants.ConfigKey.ClearDataSelectionSetting) : "null";
                // The literal "null" is what SaveSelection writes when saving is off. For example,
                // a saved "GoogleChrome,Opera,Cache" ticks Chrome, Opera and the cached images
                // row; otherwise every browser and the "Cookies" row are ticked.
                List<string> chosen = string.IsNullOrWhiteSpace(savedSelection) || savedSelection == "null"
                    ? Enum.GetNames(typeof(AllowedBrowsers)).Concat(new[] { BrowserAttribute.Cookies.ToString() }).ToList()
                    : savedSelection.Split(',').ToList();
                // Tags are matched exactly, so a saved word that matches no box is ignored.
                foreach (CheckBox box in browserChoices.Concat(dataChoices))
                    box.IsChecked = chosen.Contains((string)box.Tag);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_ClearDataPopup");
            }
        }

        private static CheckBox AddChoice(Panel panel, string text, string tag)
        {
            CheckBox box = new CheckBox { Content = text, Tag = tag, Margin = new Thickness(0, 2, 0, 2) };
            panel.Children.Add(box);
            return box;
        }

        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Enum.Parse succeeds because each tag was set from the enum value's own name.
                List<AllowedBrowsers> browsers = browserChoices.Where(b => b.IsChecked == true).Select(b => (AllowedBrowsers)Enum.Parse(typeof(AllowedBrowsers), (string)b.Tag)).ToList();
                // The indexed Where relies on dataChoices being built in ClearChoices order.
                List<Tuple<string, BrowserAttribute[], BrowserAttribute[]>> choices = ClearChoices.Where((c, i) => dataChoices[i].IsChecked == true).ToList();
                // If nothing is ticked on either side, or the user refuses to close browsers, the
                // popup stays open and nothing is cleared or saved.
                if (!browsers.Any() || !choices.Any() || !CloseRunningBrowsers(browsers))
                    return;

                Cursor = Cursors.Wait;
                int cookiesCleared = 0;
                foreach (AllowedBrowsers browser in browsers)
                {
                    bool isIEOrEdge = browser == AllowedBrowsers.InternetExplorer || browser == AllowedBrowsers.MicrosoftEdge;
                    // A row gives IE and Edge its second item and the other browsers its third.
                    // For example, the cached images row gives Chrome CachedImages and
                    // SaveCachedFiles, but gives Edge only Cache. The site settings row adds
                    // nothing for Chrome, Firefox or Opera.
                    List<BrowserAttribute> attributes = choices.SelectMany(c => isIEOrEdge ? c.Item2 : c.Item3).ToList();
                    // A browser whose chosen rows all map to nothing is skipped.
                    if (attributes.Any())
                        cookiesCleared += ClearBrowser(browser, attributes);
                }

                // The choice is saved only after a clearing has run, so it always names at least
                // one browser and one row.
                SaveSelection();
                UpdateClearedTotals(cookiesCleared);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_ClearDataPopup => ButtonClear_Click");
            }
            finally
            {
                // The cursor is also restored after an early return or a logged failure.
                Cursor = null;
            }
        }

        /// <summary>
        /// Asks to close the chosen browsers that run and closes them on OK. False when the user
        /// refuses. With every browser chosen, one question covers them all.
        /// </summary>
        private bool CloseRunningBrowsers(List<AllowedBrowsers> browsers)
        {
            List<string> processes;
            string message;
            // Each browser has only one box, so the list holds no duplicates; an equal count
            // therefore means every browser is chosen.
            if (browsers.Count == Enum.GetValues(typeof(AllowedBrowsers)).Length)
            {
                midalinHelper.AllBrowserRunningCheck(out processes, out message);
            }
            else
            {
                processes = new List<string>();
                List<string> messages = new List<string>();
                foreach (AllowedBrowsers browser in browsers)
                {
                    string process, browserMessage;
                    if (midalinHelper.IsBrowserAlreadyRunning(browser, out process, out browserMessage))
                    {
                        processes.Add(process);
                        messages.Add(browserMessage);
                    }
                }
                // Each running browser's message goes on its own line of the question.
                message = string.Join(Environment.NewLine, messages);
            }

            // When nothing is running, no question is asked.
            if (!processes.Any())
                return true;
            // Setting Owner to this popup keeps the question over it instead of over the
            // dashboard.
            MIDALIN_AlertPopup confirmation = new MIDALIN_AlertPopup(dashboard, Convert.ToString(languageDictionary["Confirmation"]), message) { Owner = this };
            if (confirmation.ShowDialog() != true)
                return false;
            // Processes are killed only after OK.
            processes.ForEach(midalinHelper.KillProcess);
            return true;
        }

        /// <summary>
        /// Clears the browser's data and sets the dashboard's cookie count for it; returns the
        /// number of cookies removed (never below zero).
        /// </summary>
        private int ClearBrowser(AllowedBrowsers browser, List<BrowserAttribute> attributes)
        {
            int before, after;
            switch (browser)
            {
                case AllowedBrowsers.GoogleChrome:
                    before = midalinHelper.GetGoogleChromeCookieCount();
                    bfp.ClearChromeHistoryAndStoredData(attributes);
                    // The chained assignment also stores the new count on the dashboard for this
                    // browser.
                    after = dashboard.ChromeCookieCount = midalinHelper.GetGoogleChromeCookieCount();
                    break;
                case AllowedBrowsers.MozillaFirefox:
                    before = midalinHelper.GetMozillaFirefoxCookieCount();
                    bfp.ClearFirefoxHistoryAndStoredData(attributes);
                    after = dashboard.FirefoxCookieCount = midalinHelper.GetMozillaFirefoxCookieCount();
                    break;
                case AllowedBrowsers.Opera:
                    before = midalinHelper.GetOperaCookieCount();
                    bfp.ClearOperaHistoryAndStoredData(attributes);
                    after = dashboard.OperaCookieCount = midalinHelper.GetOperaCookieCount();
                    break;
                case AllowedBrowsers.InternetExplorer:
                    before = midalinHelper.GetIECookieCount();
                    bfp.ClearIEHistoryAndStoredData(attributes);
                    after = dashboard.IECookieCount = midalinHelper.GetIECookieCount();
                    break;
                case AllowedBrowsers.MicrosoftEdge:
                    before = midalinHelper.GetEdgeCookieCount();
                    bfp.ClearEdgeHistoryAndStoredData(attributes);
                    after = dashboard.EdgeCookieCount = midalinHelper.GetEdgeCookieCount();
                    break;
                default:
                    // An unlisted browser leaves the dashboard untouched and adds nothing.
                    return 0;
            }
            // For example, 120 cookies before and 20 after gives 100; if the count rises, say 120
            // then 130, this gives 0 rather than a negative number.
            return Math.Max(before - after, 0);
        }

        /// <summary>
        /// Stores whether the choice is kept (IsSaveMySetting) and the choice itself
        /// (ClearDataSelectionSetting, the chosen browsers and words, or "null").
        /// </summary>
        private void SaveSelection()
        {
            // Because IsChecked is nullable, only true counts as on.
            bool isSaveMySetting = CheckBoxSaveMySetting.IsChecked == true;
            configKeyHelper.Update(Constants.ConfigKey.IsSaveMySetting, isSaveMySetting ? "true" : "false");
            // When saving is off, the "null" written here makes the constructor fall back to the
            // default choice.
            configKeyHelper.Update(Constants.ConfigKey.ClearDataSelectionSetting, isSaveMySetting
                ? string.Join(",", browserChoices.Concat(dataChoices).Where(b => b.IsChecked == true).Select(b => (string)b.Tag))
                : "null");
        }

        /// <summary>
        /// Records the clearing: CookiesLastCleared now, and the cookies removed added to the
        /// stored total, the dashboard's week and day counts and the registry's running total p_atcd.
        /// </summary>
        private void UpdateClearedTotals(int cookiesCleared)
        {
            dashboard.RecordCookiesLastCleared();

            int totalCookiesCleared;
            // An unreadable stored total counts as 0, so the new total becomes just this
            // clearing's count.
            int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.TotalCookiesCleared), out totalCookiesCleared);
            totalCookiesCleared += cookiesCleared;
            configKeyHelper.Update(Constants.ConfigKey.TotalCookiesCleared, Convert.ToString(totalCookiesCleared));
            dashboard.TotalCookieCleared = totalCookiesCleared;
            // The week and day counters are increased in place and are not recomputed from config.
            dashboard.CookieClearedByWeek += cookiesCleared;
            dashboard.CookieClearedToday += cookiesCleared;

            // The key is opened writable but not created, so when it is absent the registry total
            // is skipped.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true))
            {
                if (key != null)
                {
                    int previousCookiesCleared;
                    // If p_atcd does not exist, it reads as an empty string and parses to 0. For
                    // example, a stored 40 plus 15 cookies cleared writes 55.
                    int.TryParse(Convert.ToString(key.GetValue("p_atcd")), out previousCookiesCleared);
                    key.SetValue("p_atcd", previousCookiesCleared + cookiesCleared);
                }
            }
        }
    }
}
