using System;
using System.Windows;

using MileZa.ModelHelper;

namespace MileZa
{
    /// <summary>
    /// A confirmation: OK gives ShowDialog true; Cancel, Esc or closing give false.
    /// </summary>
    public partial class MIDALIN_AlertPopup : Window
    {
        /// <param name="owner">the dashboard that asks</param>
        /// <param name="title">heading</param>
        /// <param name="message">the question</param>
        /// <param name="isTopmost">keeps the question above other windows, for one asked while the dashboard may be hidden</param>
        /// <param name="tag">kept in Tag for the caller</param>
        /// <param name="showInTaskbar">gives the question its own taskbar button</param>
        public MIDALIN_AlertPopup(MIDALINDashboard owner, string title, string message, bool isTopmost = false, object tag = null, bool showInTaskbar = false)
        {
            try
            {
                InitializeComponent();
                Title = title;
                TextBlockTitle.Text = title;
                TextBlockMessage.Text = message;
                Topmost = isTopmost;
                Tag = tag;
                ShowInTaskbar = showInTaskbar;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_AlertPopup");
            }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_AlertPopup => ButtonOK_Click");
            }
        }
    }
}
