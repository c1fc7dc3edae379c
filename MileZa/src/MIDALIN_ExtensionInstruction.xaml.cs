/*
 * Builds a window whose constructor decides once which browser panels show and whose click
 * handlers each pass straight to one MIDALINHelper call. Each step logs its exception through
 * Helper.WriteLogEntries and carries on, so a failure leaves the window open instead of closing
 * it.
 */
using System;
using System.Windows;

using MileZa.ModelHelper;
using MileZa.Models;

namespace MileZa
{
    /// <summary>
    /// How to add and enable the extension, for each browser flagged in the BrowserStatus given;
    /// each browser's button opens its extension page.
    /// </summary>
    public partial class MIDALIN_ExtensionInstruction : Window
    {
        /// <summary>
        /// One helper serves all three buttons; it is created with the window, before the
        /// constructor body runs.
        /// </summary>
        private readonly MIDALINHelper midalinHelper = new MIDALINHelper();

        /// <param name="browsers">the browsers whose extension is still to be added or enabled</param>
        /// <param name="owner">the dashboard that shows the steps</param>
        public MIDALIN_ExtensionInstruction(BrowserStatus browsers, MIDALINDashboard owner)
        {
            try
            {
                InitializeComponent();
                // Collapsed rather than Hidden, so an unflagged browser's panel takes no space and
                // the remaining panels close up.
                PanelChrome.Visibility = browsers.Chrome ? Visibility.Visible : Visibility.Collapsed;
                PanelFirefox.Visibility = browsers.Firefox ? Visibility.Visible : Visibility.Collapsed;
                PanelOpera.Visibility = browsers.Opera ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // When browsers is null, the error is only logged and the panels keep the
                // visibility their markup gives them.
                Helper.WriteLogEntries(ex, "MIDALIN_ExtensionInstruction");
            }
        }

        private void ButtonOpenChrome_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Chrome's call alone is given a path, the configured extension path; the Firefox
                // and Opera calls take no argument.
                midalinHelper.OpenChromeWithExtensionPage(Constants.ConfigKey.ChromeExtensionPath);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_ExtensionInstruction => ButtonOpenChrome_Click");
            }
        }

        private void ButtonOpenFirefox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                midalinHelper.OpenFirefoxWithExtensionPage();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_ExtensionInstruction => ButtonOpenFirefox_Click");
            }
        }

        private void ButtonOpenOpera_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                midalinHelper.OpenOperaWithExtensionPage();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_ExtensionInstruction => ButtonOpenOpera_Click");
            }
        }
    }
}
