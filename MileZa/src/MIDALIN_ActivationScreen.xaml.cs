using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;

using MileZa.ModelHelper;

namespace MileZa
{
    /// <summary>
    /// Activation of a key the user enters: its form is checked first, then the licence service
    /// activates it through the dashboard's AutoActivation. A refusal shows the service's error
    /// code and message; an activation stores the key and works out the edition again.
    /// </summary>
    public partial class MIDALIN_ActivationScreen : Window
    {
        private readonly MIDALINDashboard dashboard;
        private readonly MIDALINHelper midalinHelper = new MIDALINHelper();

        /// <param name="owner">the dashboard whose key and edition follow the activation</param>
        public MIDALIN_ActivationScreen(MIDALINDashboard owner)
        {
            try
            {
                InitializeComponent();
                dashboard = owner;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_ActivationScreen");
            }
        }

        private void ButtonActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string activationKey = TextBoxActivationKey.Text;
                if (!midalinHelper.IsActivationKeyValid(activationKey))
                {
                    TextBlockResult.Text = "This is not an activation key. A key is five groups of four letters or digits joined by hyphens, such as AB12-CD34-EF56-GH78-IJ90, with no spaces and a zero rather than the letter O.";
                    return;
                }

                Cursor = Cursors.Wait;
                if (!dashboard.Aa.AutoActivate(dashboard.Kc, activationKey))
                {
                    TextBlockResult.Text = string.Format("The key was not activated (error {0}): {1}", dashboard.Aa.ErrCode, dashboard.Aa.ErrStr);
                    return;
                }

                // The key is stored where the licence status is read from, then the edition is
                // worked out again with it.
                midalinHelper.GAEventForActivation(Constants.GAConfig.EventAction.ActivationSuccess, string.Empty, string.Empty);
                new ConfigKeyHelper().Update(Constants.ConfigKey.ActivationKey, activationKey);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath))
                {
                    key.SetValue(Constants.ConfigKey.ActivationKey, activationKey);
                }
                dashboard.ActivationCode = activationKey;
                dashboard.MIDALINVersion = midalinHelper.GetLicenseVersion(activationKey, true, dashboard);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_ActivationScreen => ButtonActivate_Click");
            }
            finally
            {
                Cursor = null;
            }
        }
    }
}
