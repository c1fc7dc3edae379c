/*
 * Sends screen-view and event hits to Google Analytics over its Measurement Protocol, each on a
 * background task so the caller returns at once. Both public methods build the same dictionary of
 * form fields in the same order. The fields are the fixed configuration values, then a client id
 * and app version from a current-user registry key, then an install version and language code read
 * through RegistryHelper, then the caller's extra pairs. The dictionary is joined into an escaped
 * form body and posted to the configured endpoint's /collect path, and the reply is logged when
 * debug logging is on. The small classes at the top give a typed shape to a hit-parsing reply.
 */
using MileZa.SDK.Helper;
using Microsoft.Win32;
using MyLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace MileZa.ModelHelper
{
    /// <summary>
    /// For google analytics
    /// </summary>
    #region Google Analytics

    public class ParserMessage
    {
        /// <summary>
        /// Lowercase property names match the reply's JSON field names.
        /// </summary>
        public string messageType { get; set; }

        public string description { get; set; }

        public string parameter { get; set; }
    }

    /// <summary>
    /// One entry of a parsed reply: whether the hit was valid, the hit string, and the messages
    /// explaining it.
    /// </summary>
    public class HitParsingResult
    {
        public bool valid { get; set; }

        public string hit { get; set; }

        public List<ParserMessage> parserMessage { get; set; }
    }

    /// <summary>
    /// Root of the reply; Newtonsoft can fill it from JSON whose fields carry these names.
    /// </summary>
    public class GAResponse
    {
        public List<HitParsingResult> hitParsingResult { get; set; }
    }

    /// <summary>
    /// Each task started here reads the registry afresh, so no hit data is kept between calls; only
    /// the RegistryHelper below is shared.
    /// </summary>
    public class GoogleAnalyticsHelper
    {
        #region Private Global Variables
        /// <summary>
        /// Shared by every task this instance starts; used only to read named values into a
        /// dictionary passed by ref.
        /// </summary>
        RegistryHelper midalinRegistryHelper = new RegistryHelper();
        #endregion

        #region Private Methods
        /// <summary>
        /// Mapping method to map language code from avglanguage enum
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        private string GetLanguageCodeFromId(MIDALINLanguages language)
        {
            try
            {
                // Maps the installer language number, cast to the enum, to the code sent as the ul
                // field. Czech, Norwegian, Slovak, Swedish, Korean and any number matching no
                // member reach default and give en-us.
                switch (language)
                {
                    case MIDALINLanguages.German: return "de";
                    // English carries a region subtag, unlike the other codes.
                    case MIDALINLanguages.English: return "en-us";
                    case MIDALINLanguages.Spanish: return "es";
                    case MIDALINLanguages.French: return "fr";
                    case MIDALINLanguages.Italian: return "it";
                    case MIDALINLanguages.Japanese: return "ja";
                    case MIDALINLanguages.Dutch: return "nl";
                    case MIDALINLanguages.Russian: return "ru";
                    case MIDALINLanguages.Chinese: return "zh";
                    default: return "en-us";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GoogleAnalyticsHelper => GetLanguageCodeFromId");
                // Same value as the default branch, so callers always get a non-null code.
                return "en-us";
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Method used to trigger screenview call to google analytics
        /// </summary>
        /// <param name="screenName">Called from screen name</param>
        /// <param name="additionalParam">Additional dynamic parameter which can be passed to google analytics</param>
        public void ScreenviewCallout(string screenName, Dictionary<string, string> additionalParam)
        {
            try
            {
                // The whole hit is built and sent on a thread-pool task that is not awaited;
                // exceptions thrown inside it outside the inner try, such as registry or
                // request-stream errors, stay in the task and never reach the catch below.
                Task.Factory.StartNew(() =>
                {
                    // Add throws on a key already present, so an extra pair reusing one of these
                    // keys ends the task before anything is sent.
                    Dictionary<string, string> paramData = new Dictionary<string, string>();
                    paramData.Add("v", Constants.GAConfig.ProtocolVersion);
                    paramData.Add("t", Constants.GAConfig.Hittype_Screenview);
                    paramData.Add("tid", Constants.GAConfig.TrackingID);
                    paramData.Add("an", Constants.GAConfig.ApplicationName);
                    // Unlike EventActionCallout, the production flag is title-cased here, so the
                    // two hit types can report it differently.
                    paramData.Add("cd1", Constants.GAConfig.IsProduction.ToTitleCase());
                    // A null screenName comes back null from ToTitleCase and makes
                    // Uri.EscapeDataString throw when the body is built, ending the task.
                    paramData.Add("cd", screenName.ToTitleCase());
                    // The second argument opens the key writable; a missing key returns null, and
                    // cid, cd2 and av are then left out.
                    RegistryKey reg = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true);
                    if (reg != null)
                    {
                        // The same GUID value fills both cid and cd2; a missing value becomes an
                        // empty string.
                        paramData.Add("cid", Convert.ToString(reg.GetValue("GUID")));
                        paramData.Add("cd2", Convert.ToString(reg.GetValue("GUID")));
                        // app_version is sent only when it has visible text, title-cased like the
                        // other strings.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(reg.GetValue("app_version"))))
                            paramData.Add("av", Convert.ToString(reg.GetValue("app_version")).ToTitleCase());
                        reg.Close();
                    }
                    RegistryKey regKey = RegistryHelper.InitializeRegistry();
                    if (regKey != null)
                    {
                        // The dictionary names the values to read, and each is read back by
                        // indexer afterwards, so both entries must still exist after
                        // ReadRegistryKey returns.
                        Dictionary<string, string> keys = new Dictionary<string, string>
                    {
                        { "DisplayVersion", "" },
                        { "InstallerLanguage", "" }
                    };

                        midalinRegistryHelper.ReadRegistryKey(ref keys, regKey);

                        // A blank DisplayVersion is still sent, as an empty aiid field.
                        paramData.Add("aiid", Convert.ToString(keys["DisplayVersion"]).ToTitleCase());
                        // A blank InstallerLanguage reads as 0. Numbers without a mapped code
                        // fall back to "en-us".
                        int installerLanguage;
                        int.TryParse(keys["InstallerLanguage"], out installerLanguage);
                        paramData.Add("ul", GetLanguageCodeFromId((MIDALINLanguages)installerLanguage));
                        regKey.Close();
                    }

                    #region Parameters
                    // Caller pairs go after the standard fields, unescaped keys and untitled
                    // values; a null or empty dictionary adds nothing.
                    if (additionalParam != null && additionalParam.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> data in additionalParam)
                        {
                            paramData.Add(data.Key, data.Value);
                        }
                    }
                    #endregion
                    // Aggregate starts from an empty string and prefixes '&' at every step, so
                    // TrimStart drops the leading one. Only values are escaped; e.g. the pair cd =
                    // "Home Page" becomes "cd=Home%20Page".
                    string body = paramData.Aggregate(string.Empty, (data, next) => string.Format("{0}&{1}={2}", data, next.Key, Uri.EscapeDataString(next.Value))).TrimStart('&').TrimEnd('&');
                    if (Constants.AppSettingsConfig.debugLogging)
                    {
                        // EscapeDataString already writes spaces as %20, so this only touches
                        // spaces in keys; it changes the body that is sent, not just the log line.
                        body = string.IsNullOrWhiteSpace(body) ? string.Empty : body.Replace(" ", "%20");
                        Helper.WriteLog("Viewmodel - " + body, "ScreenviewCallout");
                    }

                    // A new request per hit; KeepAlive false closes the connection after the
                    // reply.
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Constants.GAConfig.EndUri + "/collect");
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    req.KeepAlive = false;
                    // StreamWriter over the request stream writes UTF-8 without a byte order mark,
                    // so this count equals the bytes sent; it has to be set before
                    // GetRequestStream.
                    req.ContentLength = Encoding.UTF8.GetByteCount(body);
                    using (StreamWriter sw = new StreamWriter(req.GetRequestStream()))
                        sw.Write(body);
                    try
                    {
                        // GetResponse itself throws WebException for error statuses; the check
                        // below also turns any other non-200 code into an HttpException, and both
                        // land in the catch.
                        HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                        if (res.StatusCode != HttpStatusCode.OK)
                        {
                            throw new HttpException((int)res.StatusCode, "Google Analytics tracking did not return OK 200");
                        }
                        else
                        {
                            // The reply is read in full even when debug logging is off, then
                            // reader and response are closed.
                            StreamReader sr = new StreamReader(res.GetResponseStream());
                            string results = sr.ReadToEnd();
                            if (Constants.AppSettingsConfig.debugLogging)
                                Helper.WriteLog(results, "ScreenviewCallout");
                            sr.Close();
                            res.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Network and status failures are logged and dropped; the hit is not
                        // retried.
                        Helper.WriteLogEntries(ex, "GoogleAnalyticsHelper => ScreenviewCallout - WebResponse");
                    }
                });
            }
            catch (Exception ex)
            {
                // Only a failure to start the task arrives here.
                Helper.WriteLogEntries(ex, "GoogleAnalyticsHelper => ScreenviewCallout");
            }
        }

        /// <summary>
        /// Event call back to google analytics
        /// </summary>
        /// <param name="screenName">Called from screen name</param>
        /// <param name="eventCategory">Event category</param>
        /// <param name="eventAction">Event action</param>
        /// <param name="eventLabel">Event label</param>
        /// <param name="eventValue">Event value</param>
        /// <param name="additionalParam">Additional dynamic parameter which can be passed to google analytics</param>
        public void EventActionCallout(string screenName, string eventCategory, string eventAction, string eventLabel, string eventValue, Dictionary<string, string> additionalParam)
        {
            try
            {
                // Same steps as ScreenviewCallout, with the event hit type and up to four event
                // fields added.
                Task.Factory.StartNew(() =>
                {
                    Dictionary<string, string> eventParams = new Dictionary<string, string>();
                    eventParams.Add("v", Constants.GAConfig.ProtocolVersion);
                    eventParams.Add("t", Constants.GAConfig.Hittype_Event);
                    eventParams.Add("tid", Constants.GAConfig.TrackingID);
                    eventParams.Add("an", Constants.GAConfig.ApplicationName);
                    // Sent as configured, without title-casing.
                    eventParams.Add("cd1", Constants.GAConfig.IsProduction);
                    eventParams.Add("cd", screenName.ToTitleCase());

                    RegistryKey reg = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallMIDALINTimeVersionPath, true);
                    if (reg != null)
                    {
                        eventParams.Add("cid", Convert.ToString(reg.GetValue("GUID")));
                        eventParams.Add("cd2", Convert.ToString(reg.GetValue("GUID")));
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(reg.GetValue("app_version"))))
                            eventParams.Add("av", Convert.ToString(reg.GetValue("app_version")).ToTitleCase());
                        reg.Close();
                    }

                    RegistryKey regKey = RegistryHelper.InitializeRegistry();
                    if (regKey != null)
                    {
                        Dictionary<string, string> keys = new Dictionary<string, string>
                    {
                        { "DisplayVersion", "" },
                        { "InstallerLanguage", "" }
                    };

                        // Fills DisplayVersion and InstallerLanguage in place, as in
                        // ScreenviewCallout.
                        midalinRegistryHelper.ReadRegistryKey(ref keys, regKey);
                        eventParams.Add("aiid", Convert.ToString(keys["DisplayVersion"]).ToTitleCase());
                        int installerLanguage;
                        // A blank or non-numeric InstallerLanguage parses to 0 and is mapped like
                        // any other number.
                        int.TryParse(keys["InstallerLanguage"], out installerLanguage);
                        eventParams.Add("ul", GetLanguageCodeFromId((MIDALINLanguages)installerLanguage));
                        regKey.Close();
                    }

                    #region Parameters
                    // Each event field is sent only when it has visible text; all are title-cased,
                    // which leaves a numeric eventValue unchanged.
                    if (!string.IsNullOrWhiteSpace(eventAction))
                        eventParams.Add("ea", eventAction.ToTitleCase());
                    if (!string.IsNullOrWhiteSpace(eventCategory))
                        eventParams.Add("ec", eventCategory.ToTitleCase());
                    if (!string.IsNullOrWhiteSpace(eventLabel))
                        eventParams.Add("el", eventLabel.ToTitleCase());
                    if (!string.IsNullOrWhiteSpace(eventValue))
                        eventParams.Add("ev", eventValue.ToTitleCase());

                    if (additionalParam != null && additionalParam.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> data in additionalParam)
                        {
                            // A caller key equal to one already added, such as ea or cd, makes Add
                            // throw inside the task, so no hit is sent.
                            eventParams.Add(data.Key, data.Value);
                        }
                    }
                    #endregion

                    // Joined as in ScreenviewCallout; here debug logging shows the body as is and
                    // never alters it.
                    string body = eventParams.Aggregate(string.Empty, (data, next) => string.Format("{0}&{1}={2}", data, next.Key, Uri.EscapeDataString(next.Value))).TrimStart('&').TrimEnd('&');

                    if (Constants.AppSettingsConfig.debugLogging)
                        Helper.WriteLog("Viewmodel - " + body, "EventActionCallout");

                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Constants.GAConfig.EndUri + "/collect");
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    req.KeepAlive = false;
                    req.ContentLength = Encoding.UTF8.GetByteCount(body);
                    using (StreamWriter sw = new StreamWriter(req.GetRequestStream()))
                        sw.Write(body);
                    try
                    {
                        HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                        if (res.StatusCode != HttpStatusCode.OK)
                        {
                            throw new HttpException((int)res.StatusCode, "Google Analytics tracking did not return OK 200");
                        }
                        else
                        {
                            StreamReader sr = new StreamReader(res.GetResponseStream());
                            string results = sr.ReadToEnd();
                            if (Constants.AppSettingsConfig.debugLogging)
                                Helper.WriteLog(results, "EventActionCallout");
                            sr.Close();
                            res.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "GoogleAnalyticsHelper => EventActionCallout - WebResponse");
                    }
                });
            }
            catch (Exception ex)
            {
                // Reached only if starting the task fails; errors in the hit itself are logged by
                // the inner catch or stay in the task.
                Helper.WriteLogEntries(ex, "GoogleAnalyticsHelper => EventActionCallout");
            }
        }
        #endregion
    }

    #endregion
}
