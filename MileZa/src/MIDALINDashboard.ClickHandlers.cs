using MileZa.ModelHelper;
using MileZa.Models;
using MileZa.SDK;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MileZa
{
    /// <summary>
    /// Interaction logic for MIDALINDashboard.xaml
    /// </summary>
    public partial class MIDALINDashboard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Either hands off to midalinHelper.TriggerIPM when IsSupportedVelrarenVersion returns
        /// true, or opens a store page chosen by the current Options language. Both run on
        /// background tasks so the click returns at once; exceptions raised while choosing or
        /// starting are logged and not rethrown.
        /// </summary>
        private void ButtonBuyNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (midalinHelper.IsSupportedVelrarenVersion())
                {
                    // Started on its own task so the click handler does not wait for TriggerIPM to
                    // finish.
                    Task.Factory.StartNew(midalinHelper.TriggerIPM);
                }
                else
                {
                    // The starting value is the same as the default branch, so a language without
                    // a case ends on the same store page either way.
                    string buyMIDALINVersionUrl = "https://shop.vendor.example/store/en_US/buy/Currency.USD/OfferID.62785433201";
                    // Each language case picks its own store address; ChineseTraditional and
                    // Chinese get the same address, and several other cases share one address too.
                    switch (Options)
                    {
                        case MIDALINLanguages.ChineseTraditional:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/zh_CN/buy/Currency.CNY/OfferID.62785435601";
                            break;
                        case MIDALINLanguages.Czech:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/cs_CZ/buy/Currency.CZK/OfferID.62785431801";
                            break;
                        case MIDALINLanguages.Danish:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/da_DK/buy/Currency.DKK/OfferID.62785436201";
                            break;
                        case MIDALINLanguages.German:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/de_DE/buy/Currency.EUR/OfferID.62785437001";
                            break;
                        case MIDALINLanguages.Finnish:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/fi_FI/buy/Currency.EUR/OfferID.62785437001";
                            break;
                        case MIDALINLanguages.Spanish:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/es_ES/buy/Currency.EUR/OfferID.62785437001";
                            break;
                        case MIDALINLanguages.French:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/fr_FR/buy/Currency.EUR/OfferID.62785437001";
                            break;
                        case MIDALINLanguages.Hungarian:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/hu_HU/buy/Currency.HUF/OfferID.62785434601";
                            break;
                        case MIDALINLanguages.Italian:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/it_IT/buy/Currency.EUR/OfferID.62785437001";
                            break;
                        case MIDALINLanguages.Japanese:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/ja_JP/buy/Currency.JPY/OfferID.62785435001";
                            break;
                        case MIDALINLanguages.Korean:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/ko_KR/buy/Currency.KRW/OfferID.62785433801";
                            break;
                        case MIDALINLanguages.Dutch:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/nl_NL/buy/Currency.EUR/OfferID.62785437001";
                            break;
                        case MIDALINLanguages.Norwegian:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/no_NO/buy/Currency.NOK/OfferID.62785432601";
                            break;
                        case MIDALINLanguages.Polish:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/pl_PL/buy/Currency.PLN/OfferID.62785434801";
                            break;
                        case MIDALINLanguages.Portuguese:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/pt_PT/buy/Currency.EUR/OfferID.62785437001";
                            break;
                        case MIDALINLanguages.Russian:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/ru_RU/buy/Currency.RUB/OfferID.62785436801";
                            break;
                        case MIDALINLanguages.Slovak:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/sk_SK/buy/Currency.EUR/OfferID.62785437001";
                            break;
                        case MIDALINLanguages.Swedish:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/sv_SE/buy/Currency.SEK/OfferID.62785432201";
                            break;
                        case MIDALINLanguages.Turkish:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/tr_TR/buy/Currency.TRY/OfferID.62785432001";
                            break;
                        case MIDALINLanguages.Chinese:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/zh_CN/buy/Currency.CNY/OfferID.62785435601";
                            break;
                        default:
                            buyMIDALINVersionUrl = "https://shop.vendor.example/store/en_US/buy/Currency.USD/OfferID.62785433201";
                            break;
                    }
                    // The address is fixed before the task starts and is not reassigned
                    // afterwards, so the task opens exactly the page chosen above.
                    Task.Factory.StartNew(() =>
                    {
                        midalinHelper.LaunchBrowserForSearch(buyMIDALINVersionUrl);
                    });
                }
            }
            catch (Exception ex)
            {
                // Logged with the class and method name and not rethrown, so a failed purchase
                // click leaves the window running.
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(ButtonBuyNow_Click)}");
            }
        }

        /// <summary>
        /// Runs the bfp method that matches the browser on a worker task and blocks until it
        /// finishes, returning its bool. Each case adds one task, so the list holds at most one; if
        /// browser matches none of the five cases the list stays empty, taskList[0] throws, and
        /// that exception is logged and rethrown like any other.
        /// </summary>
        private bool ObfuscateFingerprint(AllowedBrowsers browser, String extensionID)
        {
            try
            {
                List<Task<bool>> taskList = new List<Task<bool>>();

                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        // The continuation passes prev.Result through unchanged; reading Result
                        // rethrows a failure of the first task wrapped in an AggregateException.
                        taskList.Add(Task.Factory.StartNew(() => bfp.ObfuscateCHFingerprint()).ContinueWith(prev =>
                        {
                            return prev.Result;
                        }));
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        taskList.Add(Task.Factory.StartNew(() => bfp.ObfuscateFFFingerprint()).ContinueWith(prev =>
                        {
                            return prev.Result;
                        }));
                        break;
                    case AllowedBrowsers.Opera:
                        taskList.Add(Task.Factory.StartNew(() => bfp.ObfuscateOperaFingerprint()).ContinueWith(prev =>
                        {
                            return prev.Result;
                        }));
                        break;
                    case AllowedBrowsers.InternetExplorer:
                        taskList.Add(Task.Factory.StartNew(() => bfp.ObfuscateIEFingerprint()).ContinueWith(prev =>
                        {
                            return prev.Result;
                        }));
                        break;
                    case AllowedBrowsers.MicrosoftEdge:
                        taskList.Add(Task.Factory.StartNew(() => bfp.ObfuscateEdgeFingerprint()).ContinueWith(prev =>
                        {
                            return prev.Result;
                        }));
                        break;
                }
                // Result blocks the calling thread until the continuation completes; the toggle
                // handler calls this from inside a background task.
                return taskList[0].Result;
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(ObfuscateFingerprint)}");
                throw ex;
            }
        }

        private void tglBrowsersObfuscation_Click(object sender, RoutedEventArgs e)
        {
            // Extended with the toggle's name below so log entries show which toggle failed.
            String CURRENT_METHOD = $"{nameof(MIDALINDashboard)} => {nameof(tglBrowsersObfuscation_Click)}";
            try
            {
                AllowedBrowsers? browser;
                ModelHelper.ConfigKeyHelper configKeyHelper = new ModelHelper.ConfigKeyHelper();

                // A sender that is not a ToggleButton makes tgl null, and the next line then
                // throws; that exception is logged by the catch at the end.
                ToggleButton tgl = sender as ToggleButton;
                CURRENT_METHOD += $" -> {tgl.Name}";
                // Clicks on a hidden toggle return before any state or dialog changes.
                if (tgl.Visibility == Visibility.Hidden) return;
                bool isToUnobfuscate = !Convert.ToBoolean(tgl.IsChecked);
                string lblBrowsersStatusName = string.Empty;
                browser = null;
                BrowserStatus brwStatus = new BrowserStatus();
                string brwStatic = String.Empty;
                String extensionID = String.Empty;
                Boolean isToAddDelayForObfuscation = false;

                // Maps the toggle name to a browser, a label name and an analytics static value.
                // Only Chrome, Firefox and Opera set an extensionID and a BrowserStatus flag, so
                // IE and Edge keep an empty ID. An unknown name leaves browser null.
                switch (tgl.Name)
                {
                    case "tglBrowsersIE":
                        browser = AllowedBrowsers.InternetExplorer;
                        lblBrowsersStatusName = "lblBrowsersStatusIE";
                        brwStatic = ModelHelper.Constants.BrowsersStatic.IE;
                        break;
                    case "tglBrowsersCH":
                        browser = AllowedBrowsers.GoogleChrome;
                        brwStatus.Chrome = true;
                        lblBrowsersStatusName = "lblBrowsersStatusCH";
                        extensionID = ModelHelper.Constants.ConfigKey.ChromeExtensionID;
                        brwStatic = ModelHelper.Constants.BrowsersStatic.Chrome;
                        isToAddDelayForObfuscation = true;
                        break;
                    case "tglBrowsersFF":
                        browser = AllowedBrowsers.MozillaFirefox;
                        brwStatus.Firefox = true;
                        lblBrowsersStatusName = "lblBrowsersStatusFF";
                        extensionID = ModelHelper.Constants.ConfigKey.FirefoxExtensionID;
                        brwStatic = ModelHelper.Constants.BrowsersStatic.Firefox;
                        break;
                    case "tglBrowsersEdge":
                        browser = AllowedBrowsers.MicrosoftEdge;
                        lblBrowsersStatusName = "lblBrowsersStatusEdge";
                        brwStatic = ModelHelper.Constants.BrowsersStatic.Edge;
                        break;
                    case "tglBrowsersOpera":
                        browser = AllowedBrowsers.Opera;
                        brwStatus.Opera = true;
                        lblBrowsersStatusName = "lblBrowsersStatusOpera";
                        extensionID = ModelHelper.Constants.ConfigKey.OperaExtensionID;
                        brwStatic = ModelHelper.Constants.BrowsersStatic.Opera;
                        break;
                    default:
                        break;
                }

                // A separate MIDALINHelper instance, used here only for the extension check below.
                ModelHelper.MIDALINHelper midalinHelper = new ModelHelper.MIDALINHelper();
                System.Windows.Controls.Label lblBrowsersStatus = LayoutRoot.FindName(lblBrowsersStatusName) as System.Windows.Controls.Label;

                if (isToUnobfuscate && MIDALINVersion == ModelHelper.EnumHelper.MIDALINVersion.FreeLimited)
                {
                    UpdateSettingsForFreeLimited();
                    MIDALIN_UpgradePopup upgradePopup = new MIDALIN_UpgradePopup(this, Convert.ToString(languageDictionary["OopsYouAreAllOutOfFingerprintChanges"]),
                        Convert.ToString(languageDictionary["ToContinueStayingProtectedFromOnlineTrackersAndKeepingYourPersonalInformationSafe"]),
                        true, null);
                    upgradePopup.Owner = this;
                    if (upgradePopup.ShowDialog() == true)
                    {
                        OpenActivationScreen();
                    }
                }
                else
                {
                    if (isToUnobfuscate)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            ObfuscateFGForBrowser_UI(browser);
                        });
                        
                        // Evaluated with the browser and extensionID chosen above; for IE and Edge
                        // the ID passed is empty.
                        Boolean isToShowExtensionPopup = !midalinHelper.IsBrowserExtensionEnabled(browser, extensionID);

                        if (isToShowExtensionPopup)
                        {
                            // The Enable click event is recorded only when the install
                            // instructions are about to be shown.
                            gaHelper.EventActionCallout(
                                ModelHelper.Constants.GAConfig.Screenview.Browsers,
                                ModelHelper.Constants.GAConfig.EventCategory.Browsers,
                                ModelHelper.Constants.GAConfig.EventAction.Browsers_Enable,
                                ModelHelper.Constants.GAConfig.EventLabel.Click,
                                String.Empty,
                                GetGACDParameters(brwStatic, String.Empty));
                            MIDALIN_ExtensionInstruction installInstruction = new MIDALIN_ExtensionInstruction(brwStatus, this);
                            installInstruction.Owner = this;
                            installInstruction.ShowDialog();
                        }

                        Task<bool>.Factory.StartNew(() =>
                        {
                            if (isToShowExtensionPopup & isToAddDelayForObfuscation) Thread.Sleep(ModelHelper.Constants.AppSettingsConfig.ObfuscationDelayInMilliseconds);
                            return ObfuscateFingerprint(browser.Value, extensionID);
                        }).ContinueWith<bool>((Task<bool> prev) =>
                        {
                            if (prev.Result)
                            {
                                gaHelper.EventActionCallout(
                                    ModelHelper.Constants.GAConfig.Screenview.Browsers,
                                    ModelHelper.Constants.GAConfig.EventCategory.Browsers,
                                    ModelHelper.Constants.GAConfig.EventAction.Browsers_Enable,
                                    ModelHelper.Constants.GAConfig.EventLabel.Done,
                                    String.Empty,
                                    GetGACDParameters(brwStatic, String.Empty));
                            }
                            else
                            {
                                RevertObfuscateFGForBrowser_UI(browser);
                            }
                            return prev.Result;
                        });
                    }
                    else
                    {
                        UnObfuscateFingerprintForBrowser(browser, brwStatic);
                    }
                }
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, CURRENT_METHOD);
            }
        }

        /// <summary>
        /// Sets the browser's enabled state to true and writes "true" to its GlobalFGChanges config
        /// key, then recomputes PrivacyScoreValue from midalinHelper after that update. A null or
        /// unlisted browser skips the switch but still refreshes the score.
        /// </summary>
        private void ObfuscateFGForBrowser_UI(AllowedBrowsers? browser)
        {
            try
            {
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        this.UpdateBrowserEnabled(AllowedBrowsers.GoogleChrome, true);
                        configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesCH, "true");
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        this.UpdateBrowserEnabled(AllowedBrowsers.MozillaFirefox, true);
                        configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesFF, "true");
                        break;
                    case AllowedBrowsers.Opera:
                        this.UpdateBrowserEnabled(AllowedBrowsers.Opera, true);
                        configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesOPERA, "true");
                        break;
                    case AllowedBrowsers.InternetExplorer:
                        this.UpdateBrowserEnabled(AllowedBrowsers.InternetExplorer, true);
                        configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesIE, "true");
                        break;
                    case AllowedBrowsers.MicrosoftEdge:
                        this.UpdateBrowserEnabled(AllowedBrowsers.MicrosoftEdge, true);
                        configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesEDGE, "true");
                        break;
                }
                this.PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore());
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(ObfuscateFGForBrowser_UI)}");
                // Rethrown after logging; the toggle handler calls this inside a task, so the
                // exception stays with that task.
                throw ex;
            }
        }

        private void RevertObfuscateFGForBrowser_UI(AllowedBrowsers? browser)
        {
            try
            {
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        this.UpdateBrowserEnabled(AllowedBrowsers.GoogleChrome, false);
                        configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesCH, "false");
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        this.UpdateBrowserEnabled(AllowedBrowsers.MozillaFirefox, false);
                        configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesFF, "false");
                        break;
                    case AllowedBrowsers.Opera:
                        this.UpdateBrowserEnabled(AllowedBrowsers.Opera, false);
                        configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesOPERA, "false");
                        break;
                    case AllowedBrowsers.InternetExplorer:
                        this.UpdateBrowserEnabled(AllowedBrowsers.InternetExplorer, false);
                        configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesIE, "false");
                        break;
                    case AllowedBrowsers.MicrosoftEdge:
                        this.UpdateBrowserEnabled(AllowedBrowsers.MicrosoftEdge, false);
                        configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesEDGE, "false");
                        break;
                }
                // Any guards the FirstOrDefault call, so a browser with no card is skipped instead
                // of reaching a null; only the first matching card is changed.
                if(ObfuscationCard.Any(a => (a.Type == browser)))
                    ObfuscationCard.FirstOrDefault(a => (a.Type == browser)).IsProtected = false;

                this.PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore());
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(RevertObfuscateFGForBrowser_UI)}");
                throw ex;
            }
        }

        private void UnObfuscateFingerprintForBrowser(AllowedBrowsers? browser, string brwStatic)
        {
            try
            {
                gaHelper.EventActionCallout(
                    ModelHelper.Constants.GAConfig.Screenview.Browsers,
                    ModelHelper.Constants.GAConfig.EventCategory.Browsers,
                    ModelHelper.Constants.GAConfig.EventAction.Browsers_Disable,
                    ModelHelper.Constants.GAConfig.EventLabel.Done,
                    String.Empty,
                    GetGACDParameters(brwStatic, String.Empty));

                // The try covers only starting this task; exceptions thrown inside its body stay
                // with the task and are not logged here.
                Task.Factory.StartNew(() =>
                {
                    // The bfp reset runs before the enabled state and config are set to false, so
                    // those change only if the reset returns without throwing.
                    bfp.UnObfuscateFingerprintForBrowser(browser);
                    switch (browser)
                    {
                        case AllowedBrowsers.GoogleChrome:
                            this.UpdateBrowserEnabled(AllowedBrowsers.GoogleChrome, false);
                            configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesCH, "false");
                            break;
                        case AllowedBrowsers.MozillaFirefox:
                            this.UpdateBrowserEnabled(AllowedBrowsers.MozillaFirefox, false);
                            configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesFF, "false");
                            break;
                        case AllowedBrowsers.Opera:
                            this.UpdateBrowserEnabled(AllowedBrowsers.Opera, false);
                            configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesOPERA, "false");
                            break;
                        case AllowedBrowsers.InternetExplorer:
                            this.UpdateBrowserEnabled(AllowedBrowsers.InternetExplorer, false);
                            configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesIE, "false");
                            break;
                        case AllowedBrowsers.MicrosoftEdge:
                            this.UpdateBrowserEnabled(AllowedBrowsers.MicrosoftEdge, false);
                            configKeyHelper.Update(ModelHelper.Constants.ConfigKey.GlobalFGChangesEDGE, "false");
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(UnObfuscateFingerprintForBrowser)}");
                throw ex;
            }
        }

        #region My Tracks UI events
        /// <summary>
        /// Sends the open-whitelist event, then shows the cookie whitelist popup modally, owned by
        /// this window and given the shared languageDictionary.
        /// </summary>
        private void btnAddRemoveCookieWhitelist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                gaHelper.EventActionCallout(
                    ModelHelper.Constants.GAConfig.Screenview.MyTracks,
                    ModelHelper.Constants.GAConfig.EventCategory.MyTracks,
                    ModelHelper.Constants.GAConfig.EventAction.MyTracks_OpenWhitelist,
                    String.Empty, String.Empty,
                    GetGACDParameters(String.Empty, String.Empty));

                MIDALIN_CookieWhitelistPopup whitelistPopup = new MIDALIN_CookieWhitelistPopup(this, languageDictionary);
                whitelistPopup.Owner = this;
                whitelistPopup.ShowDialog();
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(btnAddRemoveCookieWhitelist_Click)}");
            }
        }

        private void btnChooseWhatToClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sum of the five per-browser cookie counts, sent as the event value; for example
                // 3 + 10 + 0 + 2 + 5 is sent as "20".
                int totalCookieCount = (IECookieCount + ChromeCookieCount + FirefoxCookieCount + OperaCookieCount + EdgeCookieCount);
                gaHelper.EventActionCallout(
                    ModelHelper.Constants.GAConfig.Screenview.MyTracks,
                    ModelHelper.Constants.GAConfig.EventCategory.MyTracks,
                    ModelHelper.Constants.GAConfig.EventAction.MyTracks_ClearData,
                    ModelHelper.Constants.GAConfig.EventLabel.Click,
                    Convert.ToString(totalCookieCount),
                    GetGACDParameters("Global", String.Empty));
                // Shown modally, so the handler returns only after the popup closes.
                MIDALIN_ClearDataPopup clearDataPopup = new MIDALIN_ClearDataPopup(this, languageDictionary);
                clearDataPopup.Owner = this;
                clearDataPopup.ShowDialog();
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(btnChooseWhatToClear_Click)}");
            }
        }

        /// <summary>
        /// Each per-browser clear button passes its own fixed browser, along with sender and e, to
        /// OpenClearDataPopup; failures are logged and not rethrown.
        /// </summary>
        private void btnClearDataIE_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenClearDataPopup(sender, e, AllowedBrowsers.InternetExplorer);
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(btnClearDataIE_Click)}");
            }
        }

        private void btnClearDataChrome_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenClearDataPopup(sender, e, AllowedBrowsers.GoogleChrome);
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(btnClearDataChrome_Click)}");
            }
        }

        private void btnClearDataFirefox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenClearDataPopup(sender, e, AllowedBrowsers.MozillaFirefox);
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(btnClearDataFirefox_Click)}");
            }
        }

        private void btnClearDataEdge_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenClearDataPopup(sender, e, AllowedBrowsers.MicrosoftEdge);
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(btnClearDataEdge_Click)}");
            }
        }

        private void btnClearDataOpera_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenClearDataPopup(sender, e, AllowedBrowsers.Opera);
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(btnClearDataOpera_Click)}");
            }
        }
        #endregion

        #region Dashboard UI Events
        /// <summary>
        /// Sends the improve-score event with the current score text as its value, then switches to
        /// the Reports tab and its privacy score sub-tab.
        /// </summary>
        private void btnImprovePrivacyCondition_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                gaHelper.EventActionCallout(
                    ModelHelper.Constants.GAConfig.Screenview.Dashboard,
                    ModelHelper.Constants.GAConfig.EventCategory.Dashboard,
                    ModelHelper.Constants.GAConfig.EventAction.ImproveMyPrivacyScore,
                    String.Empty,
                    PrivacyScoreValue,
                    GetGACDParameters(String.Empty, String.Empty));

                // Checked before the selection changes below, because afterwards the sub-tab is
                // always selected. Setting IsSelected to the value it already has raises no
                // change, so when the sub-tab is already showing, the screenview is sent here
                // directly.
                if (tabReportsPrivacyScore.IsSelected)
                {
                    //re-triggerring screenview
                    gaHelper.ScreenviewCallout(ModelHelper.Constants.GAConfig.Screenview.Reports_PrivacyScore, GetGACDParameters(String.Empty, String.Empty));
                }

                // The dashboard tab is deselected first, then the report tab, and last its privacy
                // score sub-tab.
                tabItmDashboard.IsSelected = false;
                tabItmReport.IsSelected = true;
                tabReportsPrivacyScore.IsSelected = true;
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(btnImprovePrivacyCondition_Click)}");
            }
        }

        /// <summary>
        /// Loads more tracking attempts, six at a time, when the list is scrolled to at least 80%
        /// of its scrollable height. The full list is fetched from a new BrowserFingerprinting on
        /// every scroll event, and the items already shown are taken to be its first entries in the
        /// same order.
        /// </summary>
        private void lstPotentialTrackingActivityList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Stops this routed event from bubbling to parent handlers.
                e.Handled = true;
                bfp = new BrowserFingerprinting();
                int loadPerSet = 6;
                ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
                // Fetched on every scroll change, even when the position stays below the
                // threshold.
                List<SDK.Model.TrackingDetails> trackingActivityList = this.bfp.GetPotentialTrackingAttempts(100000);
                // Scroll position as a percentage: VerticalOffset 240 with ScrollableHeight 300
                // gives 80, which loads a set. With nothing to scroll, 0 / 0 gives NaN, which
                // fails the comparison, so nothing loads.
                double Percent = (scrollViewer.VerticalOffset / scrollViewer.ScrollableHeight) * 100;
                if (Percent >= 80)
                {
                    // The ?. operators make this comparison false when either list is null, which
                    // leads to the return.
                    if (
                        (this.lstPotentialTrackingActivityList?.Items.Count < trackingActivityList?.Count)
                        )
                    {
                        int currentLength = this.lstPotentialTrackingActivityList.Items.Count;
                        // For example, with 20 items fetched and 10 shown, indices 10 to 15 are
                        // added; with 13 fetched and 10 shown, the else branch adds indices 10 to
                        // 12.
                        if((trackingActivityList.Count - currentLength) >= loadPerSet)
                        {
                            for (int i = 1; i <= loadPerSet; i++)
                            {
                                // currentLength + i - 1, with i starting at 1, picks the next
                                // unshown entries in order.
                                this.lstPotentialTrackingActivityList.Items.Add(trackingActivityList[currentLength + i - 1]);
                            }
                        }
                        else
                        {
                            int loadLastSet = trackingActivityList.Count - currentLength;
                            for (int i = 1; i <= loadLastSet; i++)
                            {
                                this.lstPotentialTrackingActivityList.Items.Add(trackingActivityList[currentLength + i - 1]);
                            } 
                        }
                        
                    }
                    else
                    {
                        return;
                    }

                }

            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, $"{nameof(MIDALINDashboard)} => {nameof(lstPotentialTrackingActivityList_ScrollChanged)}");
            }
        }
        #endregion
    }
}
