using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace UninstallExtension.UI
{
    /// <summary>
    /// A modal message box with a picture and the caller's own buttons.
    /// </summary>
    public static class MyMessageBox
    {
        /// <summary>
        /// Shows the message and waits for a button; returns the clicked button's text, or an
        /// empty string when the box is closed without one.
        /// </summary>
        public static string Show(string message, string title, List<Button> buttons, PictureBox picture)
        {
            string answer = string.Empty;
            using (Form form = new Form
            {
                Text = title,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterScreen,
                MaximizeBox = false,
                MinimizeBox = false,
                ShowInTaskbar = false,
                TopMost = true
            })
            {
                picture.Location = new Point(12, 12);
                Label label = new Label { Text = message, Location = new Point(picture.Right + 12, 12) };
                label.Size = TextRenderer.MeasureText(message, label.Font, new Size(320, 0), TextFormatFlags.WordBreak);
                form.Controls.Add(picture);
                form.Controls.Add(label);

                int top = Math.Max(picture.Bottom, label.Bottom) + 16;
                int width = Math.Max(label.Right, buttons.Sum(b => b.Width + 8) + 4) + 12;
                int left = width - 4 - buttons.Sum(b => b.Width + 8);
                foreach (Button button in buttons)
                {
                    button.Location = new Point(left, top);
                    button.Click += (sender, e) => { answer = ((Button)sender).Text; form.Close(); };
                    form.Controls.Add(button);
                    left = button.Right + 8;
                }
                form.ClientSize = new Size(width, top + buttons.Max(b => b.Height) + 12);
                form.ShowDialog();
            }
            return answer;
        }
    }
}
