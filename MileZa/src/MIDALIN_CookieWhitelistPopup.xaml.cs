using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

using MileZa.ModelHelper;

namespace MileZa
{
    /// <summary>
    /// Shows, adds and removes the sites of the cookie whitelist, one site a line in the file that
    /// the privacy score and the dashboard's whitelist count read. Each change is saved at once.
    /// </summary>
    public partial class MIDALIN_CookieWhitelistPopup : Window
    {
        private static string WhitelistFolder => Constants.LocalAppDataFolder.LocalAppDataMIDALINPath + "\\CalriVoFiles";
        private static string WhitelistFile => WhitelistFolder + "\\CookieWhitelist.txt";

        private readonly MIDALINDashboard dashboard;
        private readonly MIDALINHelper midalinHelper = new MIDALINHelper();
        private readonly ObservableCollection<string> sites = new ObservableCollection<string>();

        /// <param name="owner">the dashboard whose count and score follow the changes</param>
        /// <param name="languageDictionary">the language dictionary</param>
        public MIDALIN_CookieWhitelistPopup(MIDALINDashboard owner, ResourceDictionary languageDictionary)
        {
            try
            {
                InitializeComponent();
                dashboard = owner;
                if (File.Exists(WhitelistFile))
                    sites = new ObservableCollection<string>(File.ReadAllLines(WhitelistFile).Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
                ListBoxDomains.ItemsSource = sites;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_CookieWhitelistPopup");
            }
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string site = TextBoxDomain.Text.Trim().ToLower();
                if (site.Length == 0 || sites.Contains(site))
                    return;
                sites.Add(site);
                TextBoxDomain.Clear();
                SaveWhitelist();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_CookieWhitelistPopup => ButtonAdd_Click");
            }
        }

        private void ButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (string site in ListBoxDomains.SelectedItems.Cast<string>().ToList())
                    sites.Remove(site);
                SaveWhitelist();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_CookieWhitelistPopup => ButtonRemove_Click");
            }
        }

        /// <summary>
        /// Writes the list and brings the dashboard's whitelist count and privacy score up to date.
        /// </summary>
        private void SaveWhitelist()
        {
            try
            {
                Directory.CreateDirectory(WhitelistFolder);
                File.WriteAllLines(WhitelistFile, sites);
                dashboard.CookieWhiteListCount = sites.Count;
                dashboard.PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_CookieWhitelistPopup => SaveWhitelist");
            }
        }
    }
}
