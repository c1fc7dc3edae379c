using System.Drawing;
using System.Windows.Forms;

namespace UninstallExtension.UI
{
    /// <summary>
    /// Makes the picture of MyMessageBox.
    /// </summary>
    public static class MyImage
    {
        /// <summary>
        /// A picture box of the size given; without an image it shows the question icon.
        /// </summary>
        public static PictureBox Set(Image image, int width, int height)
        {
            return new PictureBox
            {
                Image = image ?? SystemIcons.Question.ToBitmap(),
                Size = new Size(width, height),
                SizeMode = PictureBoxSizeMode.Zoom
            };
        }
    }
}
