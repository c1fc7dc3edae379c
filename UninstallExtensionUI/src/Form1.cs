/*
 * Runs the whole uninstall cleanup inside the form's constructor, before any window appears. It
 * asks two questions through MyMessageBox with custom buttons and acts on the returned button
 * text. The first answer decides whether the local app data folder from Helper is deleted entirely
 * or only its Log, Support and MIDALINAntiTrackFiles subfolders. The second decides whether the
 * extension is removed from Chrome, Opera and Firefox, closing each browser first. Exceptions are
 * logged through Helper.WriteLogEntries rather than thrown, and the process ends itself at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace UninstallExtension.UI
{
    public class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();

            // Each prompt has its own try block, so a failure during folder cleanup still lets the
            // extension prompt run.
            try
            {
                List<Button> listOfButtons = new List<Button>()
                {
                    MyButton.Set(Program.RemoveDataLocalized, 102, 30, null, Color.Empty, Color.Empty),
                    MyButton.Set(Program.KeepDataLocalized, 102, 30, null, Color.Empty, Color.Empty),
                };
                PictureBox pictureBox = MyImage.Set(null, 60, 60);
                string answer = MyMessageBox.Show(Program.FolderCleanupMessageLocalized, Program.FolderCleanupTitle, listOfButtons, pictureBox);

                // The answer is the label of the clicked button. Any answer other than the remove
                // label falls to the else branch, which keeps the folder but still deletes three
                // subfolders.
                if (answer == Program.RemoveDataLocalized)
                {
                    string localAppDataAntiTrackPath = Helper.GetLocalAppDataAntiTrackPath();
                    if (System.IO.Directory.Exists(localAppDataAntiTrackPath))
                        System.IO.Directory.Delete(localAppDataAntiTrackPath, true);
                }
                else
                {
                    string localAppDataAntiTrackPath = Helper.GetLocalAppDataAntiTrackPath();
                    if (System.IO.Directory.Exists(localAppDataAntiTrackPath))
                    {
                        // Only these three subfolders are removed, and each is checked first so a
                        // missing one is skipped. Anything else in the folder stays.
                        if (System.IO.Directory.Exists(localAppDataAntiTrackPath + @"\Log"))
                            System.IO.Directory.Delete(localAppDataAntiTrackPath + @"\Log", true);

                        if (System.IO.Directory.Exists(localAppDataAntiTrackPath + @"\Support"))
                            System.IO.Directory.Delete(localAppDataAntiTrackPath + @"\Support", true);

                        if (System.IO.Directory.Exists(localAppDataAntiTrackPath + @"\MIDALINAntiTrackFiles"))
                            System.IO.Directory.Delete(localAppDataAntiTrackPath + @"\MIDALINAntiTrackFiles", true);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UninstallExtension.UI -> FolderCleanUp");
            }

            try
            {
                List<Button> listOfButtons = new List<Button>()
                {
                    MyButton.Set(Program.RemoveExtensionsLocalized, 102, 30, null, Color.Empty, Color.Empty),
                    MyButton.Set(Program.KeepExtensionsLocalized, 102, 30, null, Color.Empty, Color.Empty),
                };
                PictureBox pictureBox = MyImage.Set(null, 60, 60);
                string answer = MyMessageBox.Show(Program.RemoveExtensionMessageLocalized, Program.RemoveExtensionTitle, listOfButtons, pictureBox);

                if (answer == Program.RemoveExtensionsLocalized)
                {
                    // A browser is skipped when its ID is blank or the extension is not installed
                    // there. Each browser has its own try block, so a failure in Chrome does not
                    // stop the Opera or Firefox removal.
                    if (!string.IsNullOrWhiteSpace(Program.ChromeExtensionID) && ExtensionHelper.IsChromeExtensionInstalled(Program.ChromeExtensionID))
                    {
                        try
                        {
                            // The shutdown comes before removal in the same try block, so an
                            // exception while closing the browser also skips the removal for that
                            // browser.
                            ExtensionHelper.ShutdownBrowserProcess("chrome.exe");
                            ExtensionHelper.ChromeRemoveExtension(Program.ChromeExtensionID);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "UninstallExtension.UI -> Chrome");
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(Program.OperaExtensionID) && ExtensionHelper.IsOperaExtensionInstalled(Program.OperaExtensionID))
                    {
                        try
                        {
                            ExtensionHelper.ShutdownBrowserProcess("opera.exe");
                            ExtensionHelper.OperaRemoveExtension(Program.OperaExtensionID);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "UninstallExtension.UI -> Opera");
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(Program.FirefoxExtensionID) && ExtensionHelper.IsFirefoxExtensionInstalled(Program.FirefoxExtensionID))
                    {
                        try
                        {
                            ExtensionHelper.ShutdownBrowserProcess("firefox.exe");
                            ExtensionHelper.FirefoxRemoveExtension(Program.FirefoxExtensionID);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "UninstallExtension.UI -> Firefox");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UninstallExtension.UI -> ExtensionRemove");
            }

            // Kill stops the process inside the constructor, so the constructor never returns and
            // the form is never shown.
            Application.Exit();
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// The components container is disposed only on an explicit dispose and only if it was
        /// created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Opacity 0, no icon and no taskbar entry keep the form invisible to the user.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // Form1
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Name = "Form1";
            this.Opacity = 0;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "AntiTrack";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components = null;
    }
}
