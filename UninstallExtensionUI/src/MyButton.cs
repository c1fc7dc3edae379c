using System.Drawing;
using System.Windows.Forms;

namespace UninstallExtension.UI
{
    /// <summary>
    /// Makes the buttons of MyMessageBox.
    /// </summary>
    public static class MyButton
    {
        /// <summary>
        /// A button with the text, size and image; Color.Empty keeps the default colour.
        /// </summary>
        public static Button Set(string text, int width, int height, Image image, Color backColor, Color foreColor)
        {
            Button button = new Button { Text = text, Size = new Size(width, height), Image = image };
            if (!backColor.IsEmpty)
                button.BackColor = backColor;
            if (!foreColor.IsEmpty)
                button.ForeColor = foreColor;
            return button;
        }
    }
}
