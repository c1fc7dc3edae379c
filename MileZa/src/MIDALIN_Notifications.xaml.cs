using System;
using System.Windows;
using System.Windows.Media;

using MileZa.ModelHelper;
using MileZa.Models;

namespace MileZa
{
    /// <summary>
    /// An information message, coloured by its type, with a link after it when IsUrlAvailable.
    /// </summary>
    public partial class MIDALIN_Notifications : Window
    {
        private readonly string linkUrl;

        /// <param name="owner">the dashboard that informs</param>
        /// <param name="title">heading</param>
        /// <param name="message">the message</param>
        /// <param name="type">Info, Warning or Error</param>
        /// <param name="IsUrlAvailable">shows the link after the message</param>
        /// <param name="url">the page the link opens; the support page when null</param>
        /// <param name="onlyUrlText">the link's text; the address when null</param>
        public MIDALIN_Notifications(MIDALINDashboard owner, string title, string message, NotificationsType type, bool IsUrlAvailable = false, object url = null, string onlyUrlText = null)
        {
            try
            {
                InitializeComponent();
                Title = title;
                TextBlockTitle.Text = title;
                TextBlockTitle.Foreground = type == NotificationsType.Error ? Brushes.Firebrick : type == NotificationsType.Warning ? Brushes.DarkOrange : Brushes.SteelBlue;
                RunMessage.Text = message + " ";
                linkUrl = Convert.ToString(url ?? Constants.ApplicationConst.MIDALINSupportLink);
                RunUrlText.Text = onlyUrlText ?? linkUrl;
                if (!IsUrlAvailable)
                    TextBlockMessage.Inlines.Remove(LinkUrl);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_Notifications");
            }
        }

        private void LinkUrl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                new MIDALINHelper().LaunchBrowserForSearch(linkUrl);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_Notifications => LinkUrl_Click");
            }
        }
    }
}
