using System;
using System.Windows.Forms;

namespace UninstallExtension.UI
{
    /// <summary>
    /// Start of the uninstall dialog, and the texts and extension IDs Form1 reads.
    /// </summary>
    public static class Program
    {
        #region Texts

        public static string RemoveDataLocalized = "Remove";
        public static string KeepDataLocalized = "Keep";
        public static string FolderCleanupMessageLocalized = "Do you want to remove CalriVo's data (settings, logs and tracking history) from this computer?";
        public static string FolderCleanupTitle = "CalriVo - Remove data";
        public static string RemoveExtensionsLocalized = "Remove";
        public static string KeepExtensionsLocalized = "Keep";
        public static string RemoveExtensionMessageLocalized = "Do you want to remove the CalriVo extensions from Chrome, Opera and Firefox? Open browsers will be closed.";
        public static string RemoveExtensionTitle = "CalriVo - Remove extensions";

        #endregion

        #region Extension IDs

        /// <summary>
        /// The IDs of the program's browser extensions, as in MileZa's Constants.ConfigKey. A blank
        /// ID skips that browser.
        /// </summary>
        public static string ChromeExtensionID = "gncnfnokfcpgpflfikmgpncmleckjllf";
        public static string OperaExtensionID = "ogicpkbgnhjghmkopphhocdnjehfjjmj";
        public static string FirefoxExtensionID = @"antitrack@midalin.com.xpi";

        #endregion

        /// <summary>
        /// Form1's constructor asks both questions and ends the process.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
