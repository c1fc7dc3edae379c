/*
 * Wraps a remote activation service behind a stateful client object that records the outcome of
 * each call in fields. Most public calls clear the error fields, create a fresh Service, call the
 * matching remote method, and copy the response's error code, message and any payload into
 * protected fields. They report success as error code zero. Caught exceptions become ERR_EXCEPTION
 * plus the exception message through HandleException and are logged through the SDK helper;
 * GetProductStatus alone rethrows. Every call overwrites shared fields, so callers must read the
 * properties before the next call on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;
using Lanrarix.Server;

namespace Lanrarix
{
    /// <summary>
    /// Holds the results of the most recent remote call on this instance; the read-only properties
    /// below expose the protected fields that each call fills.
    /// </summary>
    public class ActivationService
    {
        /// <summary>
        /// Activation mode values. In this class only MODE_NOT_APPLICABLE is used, as the reset
        /// value in InitStatusProp; otherwise ActivationMode holds whatever integer the status
        /// response carries.
        /// </summary>
        public const int MODE_NOT_APPLICABLE = 0;
        public const int MODE_LICENSE_ACTIVATION = 1;
        public const int MODE_LICENSE_TRANSFER = 2;
        public const int MODE_LICENSE_CUSTOMIZATION = 3;
        public const int MODE_LICENSE_REPLACEMENT_OR_DEACTIVATION = 4;
        public const int MODE_LICENSE_DEACTIVATION = 5;
        public const int MODE_LICENSE_DESTROYED = 6;
        public const int MODE_LICENSE_REACTIVATION = 7;
        /// <summary>
        /// Error code written by HandleException, so ErrCode reads 90 after any exception caught in
        /// this class.
        /// </summary>
        public const int ERR_EXCEPTION = 90;

        /*****************************\
        *    Properties declaration   *
        \*****************************/
        #region Properties
        protected String m_strLicenseKey;
        /// <summary>
        /// Status fields: filled by GetStatus and GetStatusDetail, and reset to defaults by
        /// InitStatusProp at the start of both.
        /// </summary>
        protected int m_nActivationMode;
        protected bool m_bActivated;
        protected bool m_bDestroyed;
        protected int m_nMaxActivation;
        protected int m_nActivationCount;
        /// <summary>
        /// Written by GetRegIDTran as well as by the two status calls, so it holds whichever of
        /// them ran last.
        /// </summary>
        protected String m_strRegIDTran;
        protected int m_nLicUpgradeID;
        /// <summary>
        /// Written only by CheckRegName and cleared by InitStatusProp, so a later status call
        /// empties it.
        /// </summary>
        protected String m_strRegIDPer;

        /// <summary>
        /// Result of the last call: InitResProp sets it to 0 at the start of most calls, zero means
        /// success, and anything else is a server code or ERR_EXCEPTION.
        /// </summary>
        protected int m_nErrCode;
        protected String m_strErrStr;
        #endregion // Properties

        /*****************************\
        *     Construct declaration   *
        \*****************************/
        public ActivationService()
        {
            // Runs the three initializers in turn so the object starts with an error code of 0,
            // empty strings and a mode of MODE_NOT_APPLICABLE.
            try
            {
                InitProp();
                InitStatusProp();
                InitResProp();
            }
            catch (Exception ex)
            {
                // A failure here is recorded in the error fields instead of propagating, so
                // construction still completes and ErrCode reads 90.
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => ActivationService");
            }
        }

        #region FirstStepFunctions

        /*****************************\
        *   GetProductStatus - level  *
        \*****************************/
        /// <summary>
        /// Gets status of activation for given product
        /// </summary>
        /// <param name="strActivationKey">User activation key</param>
        /// <returns>
        /// Status for given activation key 
        /// </returns>
		public GetProductStatusRes GetProductStatus(String strActivationKey)
        {
            // Unlike the other calls, this neither resets nor sets any field; it hands back the
            // server's response object as is and rethrows after logging.
            try
            {
                Service w = new Service();
                GetProductStatusRes t = w.GetProductStatus(strActivationKey);
                return t;
            }
            catch(Exception ex)
            {
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "GetProductStatus");
                throw ex;
            }
        }

        /*****************************\
        *    ActivateLicense - level  *
        \*****************************/
        /// <summary>
        /// Activate license online. Returns license key and status code.
        /// </summary>
        /// <param name="strActivationKey">User ativiation key</param>
        /// <param name="strRegistrationID">Registration ID computed by RegistrattionID function</param>
        /// <returns>False if error occurred</returns>
        public bool ActivateLicense(String strActivationKey, String strRegistrationID)
        {
            // Clears the previous call's error so a stale code is not read after this call
            // succeeds.
            InitResProp();

            // Cleared first so that if the call throws before the assignment below, LicenseKey
            // reads an empty string instead of an earlier key.
            m_strLicenseKey = "";

            try
            {
                Service wsActivationService = new Service();
                ActivateLicenseRes licRes = wsActivationService.ActivateLicense(strActivationKey, strRegistrationID);
                // The message and key are copied even when the code is nonzero, so LicenseKey
                // holds whatever the failed response carried.
                m_nErrCode = licRes.ErrorCode;
                m_strErrStr = licRes.ErrorMessage;
                m_strLicenseKey = licRes.LicenseKey;

                // Success is decided by the server code alone; for example, a response code of 3
                // gives false, ErrCode 3 and ErrStr set to the server message.
                if (m_nErrCode == 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                // The key stays empty from the reset above, ErrCode becomes 90 and ErrStr holds
                // the exception message.
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => ActivateLicense");
                return false;
            }
        }

        /*****************************\
        *   ReactivateLicense - level *
        \*****************************/
        /// <summary>
        /// Reactivate license online. Returns license key and status code.
        /// </summary>
        /// <param name="strActivationKey">User ativiation key</param>
        /// <param name="strRegistrationID">Registration ID computed by RegistrattionID function</param>
        /// <returns>False if error occurred</returns>
        public bool ReactivateLicense(String strActivationKey, String strLicKeyTran, String strRegistrationID)
        {
            // Same flow as ActivateLicense, with the transfer key passed through unchanged to the
            // server.
            InitResProp();

            m_strLicenseKey = "";

            try
            {
                Service wsActivationService = new Service();
                ReactivateLicenseRes licRes = wsActivationService.ReactivateLicense(strActivationKey, strLicKeyTran, strRegistrationID);
                m_nErrCode = licRes.ErrorCode;
                m_strErrStr = licRes.ErrorMessage;
                m_strLicenseKey = licRes.LicenseKey;

                if (m_nErrCode == 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                // On failure LicenseKey stays empty because it was cleared before the call.
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => ReactivateLicense");
                return false;
            }
        }

        /*****************************\
        *     CheckRegName - level    *
        \*****************************/
        /// <summary>
        /// Check if user name is available
        /// </summary>
        /// <param name="strActivationKey">User ativiation key</param>
        /// <param name="strRegName">User name</param>
        /// <param name="strRegOrg">Organization name</param>
        public bool CheckRegName(String strActivationKey, String strRegName, String strRegOrg)
        {
            InitResProp();

            // Cleared before the call so RegIDPer is empty if the request throws.
            m_strRegIDPer = "";

            try
            {
                Service wsActivationService = new Service();
                CheckRegNameRes regNameRes = wsActivationService.CheckRegName(strActivationKey, strRegName, strRegOrg);
                m_nErrCode = regNameRes.ErrorCode;
                m_strErrStr = regNameRes.ErrorMessage;
                // The registration ID is taken from the response whether or not the code is zero.
                m_strRegIDPer = regNameRes.RegIDPer;

                if (m_nErrCode == 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => CheckRegName");
                return false;
            }
        }

        /*****************************\
        *     CheckUserID - level   *
        \*****************************/
        /// <summary>
        /// Check whether user ID is available
        /// </summary>
        /// <param name="strActivationKey">User ativiation key</param>
        /// <param name="strUserID">User identificator</param>
        public bool CheckUserID(String strActivationKey, String strUserID)
        {
            // Only the error fields change here; no payload is kept.
            InitResProp();

            try
            {
                Service wsActivationService = new Service();
                CheckUserIDRes checkUserRes = wsActivationService.CheckUserID(strActivationKey, strUserID);
                m_nErrCode = checkUserRes.ErrorCode;
                m_strErrStr = checkUserRes.ErrorMessage;

                if (m_nErrCode == 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => CheckUserID");
                return false;
            }
        }

        /*****************************\
        *  ConfirmDestroyCode - level *
        \*****************************/
        /// <summary>
        /// Confirm destroy code
        /// </summary>
        /// <param name="strActivationKey">License key</param>
        /// <param name="strDestroyCode">Destroy code</param>
        public bool ConfirmDestroyCode(String strActivationKey, String strDestroyCode)
        {
            // Only the error fields change; the status properties keep their values from the last
            // status call.
            InitResProp();

            try
            {
                Service wsActivationService = new Service();
                ConfirmDestroyCodeRes confirmDestroyCodeRes = wsActivationService.ConfirmDestroyCode(strActivationKey, strDestroyCode);
                m_nErrCode = confirmDestroyCodeRes.ErrorCode;
                m_strErrStr = confirmDestroyCodeRes.ErrorMessage;

                if (m_nErrCode == 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => ConfirmDestroyCode");
                return false;
            }
        }

        /*****************************\
        *   DeactivateLicense - level *
        \*****************************/
        /// <summary>
        /// Deactivate license
        /// </summary>
        /// <param name="strActivationKey">License key</param>
        /// <param name="strLicKeyTran">License key for transfer</param>
        public bool DeactivateLicense(String strActivationKey, String strLicKeyTran)
        {
            // The status properties are not refreshed here, so Activated and ActivationCount still
            // show the last GetStatus result until it is called again.
            InitResProp();

            try
            {
                Service wsActivationService = new Service();
                DeactivateLicenseRes deacRes = wsActivationService.DeactivateLicense(strActivationKey, strLicKeyTran);
                m_nErrCode = deacRes.ErrorCode;
                m_strErrStr = deacRes.ErrorMessage;

                if (m_nErrCode == 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => DeactivateLicense");
                return false;
            }
        }

        /*****************************\
        *   GetRegIDTran - level      *
        \*****************************/
        /// <summary>
        /// Get Key for transfer
        /// </summary>
        /// <param name="strActivationKey">Activation key</param>
        public bool GetRegIDTran(String strActivationKey)
        {
            InitResProp();

            // Cleared so that RegIDTran is empty if the request throws.
            m_strRegIDTran = "";
            try
            {
                Service wsActivationService = new Service();
                GetRegIDTranRes regIDTranRes = wsActivationService.GetRegIDTran(strActivationKey);
                m_nErrCode = regIDTranRes.ErrorCode;
                m_strErrStr = regIDTranRes.ErrorMessage;
                // Overwrites the value that a previous status call may have stored.
                m_strRegIDTran = regIDTranRes.RegIDTran;

                if (m_nErrCode == 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => GetRegIDTran");
                return false;
            }
        }

        /*****************************\
        *     GetStatus - level       *
        \*****************************/
        /// <summary>
        /// Gets status of given activation key 
        /// </summary>
        /// <param name="strActivationKey">User ativiation key</param>
        public bool GetStatus(String strActivationKey)
        {
            // Both resets run, so if the call fails every status property reads its default.
            // InitStatusProp also clears LicenseKey and RegIDPer, which this method never refills,
            // so a status call after ActivateLicense empties LicenseKey.
            InitResProp();
            InitStatusProp();

            try
            {
                Service wsActivationService = new Service();
                GetStatusRes statusRes = wsActivationService.GetStatus(strActivationKey);
                m_nErrCode = statusRes.ErrorCode;
                m_strErrStr = statusRes.ErrorMessage;
                // Copies every status value from the response, including when the error code is
                // nonzero.
                m_nActivationMode = statusRes.ActivationMode;
                m_bActivated = statusRes.Activated;
                m_bDestroyed = statusRes.Destroyed;
                m_nMaxActivation = statusRes.MaxActivation;
                m_nActivationCount = statusRes.ActivationCount;
                m_strRegIDTran = statusRes.RegIDTran;
                m_nLicUpgradeID = statusRes.LicUpgradeID;

                // The returned flag and ErrCode come from the same server code; the status fields
                // are set either way.
                if (m_nErrCode == 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => GetStatus");
                return false;
            }
        }

        /// <summary>
        /// Gets status of given activation key 
        /// </summary>
        public StatusCode GetStatusDetail(String strActivationKey)
        {
            // Same resets as GetStatus, with the same effect of clearing LicenseKey and RegIDPer.
            InitResProp();
            InitStatusProp();

            // Created before the try block so it is returned even after an exception, with its
            // defaults of false and null.
            StatusCode _objStatusCode = new StatusCode();

            try
            {
                Service wsActivationService = new Service();
                GetStatusRes statusRes = wsActivationService.GetStatus(strActivationKey);
                m_nErrCode = statusRes.ErrorCode;
                m_strErrStr = statusRes.ErrorMessage;
                m_nActivationMode = statusRes.ActivationMode;
                m_bActivated = statusRes.Activated;
                m_bDestroyed = statusRes.Destroyed;
                m_nMaxActivation = statusRes.MaxActivation;
                m_nActivationCount = statusRes.ActivationCount;
                m_strRegIDTran = statusRes.RegIDTran;
                m_nLicUpgradeID = statusRes.LicUpgradeID;

                // StatusCode.ErrCode is true when the server code is zero, which is the reverse of
                // the class's own ErrCode, where zero means success.
                if (m_nErrCode == 0)
                    _objStatusCode.ErrCode = true;
                else
                    _objStatusCode.ErrCode = false;

                _objStatusCode.ErrMsg = m_strErrStr;
                // The message and code are joined without a separator or newline; a message "OK"
                // with code 0 appends "GetStatusDetail => OK0".
                WriteToFile("GetStatusDetail => " + m_strErrStr + m_nErrCode);

            }
            catch (Exception ex)
            {
                // On this path the returned object keeps ErrCode false and ErrMsg null, while the
                // class's ErrCode property reads 90.
                HandleException(ex.Message);

                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => GetStatusDetail");
            }
            return _objStatusCode;
        }

        /// <summary>
        /// Appends a message to the file named by the ErrorLogLocation registry value and logs any
        /// failure instead of throwing.
        /// </summary>
        public void WriteToFile(string msg)
        {
            try
            {
                var _objRegHndlr = MileZa.SDK.Helper.RegistryHelper.InitializeRegistry();
                var _objReadRegVal = new MileZa.SDK.Helper.RegistryHelper();
                // Seeded with the value name that ReadRegistryKey is asked to fill, with an empty
                // default.
                var _objRegValues = new Dictionary<string, string> {
                { "ErrorLogLocation", "" } };

                _objReadRegVal.ReadRegistryKey(ref _objRegValues, _objRegHndlr);
                // An empty or null registry value becomes string.Empty; File.Exists returns false
                // for it, so nothing is written.
                string _strErrLogPath = (string.IsNullOrEmpty(_objRegValues["ErrorLogLocation"]) ? string.Empty : _objRegValues["ErrorLogLocation"]);

                // Writes only to a file that already exists; a missing file is not created and the
                // message is dropped.
                if (File.Exists(_strErrLogPath))
                    File.AppendAllText(_strErrLogPath, msg);
            }
            catch (Exception ex)
            {
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => WriteToFile");
            }
        }

        /*****************************\
        *     SaveRegName - level     *
        \*****************************/
        /// <summary>
        /// Save registration name
        /// </summary>
        /// <param name="strActivationKey">User ativiation key</param>
        /// <param name="strRegName">User name</param>
        /// <param name="strRegOrg">Organization name</param>
        public bool SaveRegName(String strActivationKey, String strRegName, String strRegOrg)
        {
            // Only the error fields change; a successful save does not update RegIDPer.
            InitResProp();

            try
            {
                Service wsActivationService = new Service();
                SaveRegNameRes saveRegNameRes = wsActivationService.SaveRegName(strActivationKey, strRegName, strRegOrg);
                m_nErrCode = saveRegNameRes.ErrorCode;
                m_strErrStr = saveRegNameRes.ErrorMessage;

                if (m_nErrCode == 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => SaveRegName");
                return false;
            }
        }

        /*****************************\
        *      UpdateLog - level      *
        \*****************************/
        /// <summary>
        /// Request for log update
        /// </summary>
        /// <param name="strActivationKey">User ativiation key</param>
        /// <param name="strLogMessage">Log message</param>
        public bool UpdateLog(String strActivationKey, String strLogMessage)
        {
            // Sends the caller's message to the server log and keeps only the error code and
            // message.
            InitResProp();

            try
            {
                Service wsActivationService = new Service();
                UpdateLogRes upLog = wsActivationService.UpdateLog(strActivationKey, strLogMessage);
                m_nErrCode = upLog.ErrorCode;
                m_strErrStr = upLog.ErrorMessage;

                if (m_nErrCode == 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => UpdateLog");
                return false;
            }
        }

        /*****************************\
        *      HelloWorld - level     *
        \*****************************/
        /// <summary>
        /// Test function
        /// </summary>
        public String HelloWorld()
        {
            // The error fields are reset but the reply carries none, so after success they stay at
            // 0 and an empty string.
            InitResProp();

            try
            {
                Service wsActivationService = new Service();
                return wsActivationService.HelloWorld();
            }
            catch (Exception ex)
            {
                // The empty return value on failure matches what a reply could also contain, so
                // check ErrCode to tell them apart.
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "ActivationService => HelloWorld");
                return "";
            }
        }
        #endregion // FirstStepFunctions

        /*****************************\
        *     HandleException         *
        \*****************************/
        /// <summary>
        /// Sets error code and message when exception is caught
        /// </summary>
        /// <param name="strMessage">Exception message</param>
        protected void HandleException(String strMessage)
        {
            // Only the error fields change; payload fields keep whatever the failing method had
            // cleared or set.
            m_nErrCode = ERR_EXCEPTION;
            m_strErrStr = strMessage;
        }

        /*****************************\
        *     InitProp                *
        \*****************************/
        /// <summary>
        /// Initializes local proporties
        /// </summary>
        protected void InitProp()
        {
        }

        /*****************************\
        *     InitStatusProp          *
        \*****************************/
        /// <summary>
        /// Initializes status proporties
        /// </summary>
        protected void InitStatusProp()
        {
            // Resets more than the status fields: the license key and the non-transferable
            // registration ID are also emptied.
            m_nActivationMode = MODE_NOT_APPLICABLE;
            m_bActivated = false;
            m_bDestroyed = false;
            m_nMaxActivation = 0;
            m_nActivationCount = 0;
            m_strLicenseKey = "";
            m_strRegIDTran = "";
            m_strRegIDPer = "";
            m_nLicUpgradeID = 0;
        }

        /*****************************\
        *     InitResProp             *
        \*****************************/
        /// <summary>
        /// Initializes result status proporties
        /// </summary>
        protected void InitResProp()
        {
            // The success state every call starts from: code 0 and an empty message.
            m_nErrCode = 0;
            m_strErrStr = "";
        }

        /*****************************\
        *     Get LicenseKey          *
        \*****************************/
        /// <summary>
        /// Get license key
        /// </summary>
        public String LicenseKey
        {
            // Set by ActivateLicense and ReactivateLicense; emptied by the status calls and the
            // constructor.
            get { return m_strLicenseKey; }
        }

        /*****************************\
        *     Get ActivationMode      *
        \*****************************/
        /// <summary>
        /// Get activation mode
        /// </summary>
        public int ActivationMode
        {
            // Holds MODE_NOT_APPLICABLE until a status call stores the server's mode.
            get { return m_nActivationMode; }
        }

        /*****************************\
        *     Get Activated           *
        \*****************************/
        /// <summary>
        /// Dtermines whether or not license is activated
        /// </summary>
        public bool Activated
        {
            // Reads false after a failed status call because of the reset at its start.
            get { return m_bActivated; }
        }

        /*****************************\
        *     Get Destroyed           *
        \*****************************/
        /// <summary>
        /// Dtermines whether or not license is destroyed
        /// </summary>
        public bool Destroyed
        {
            get { return m_bDestroyed; }
        }

        /*****************************\
        *     Get MaxActivation       *
        \*****************************/
        /// <summary>
        /// Get maximal activation count
        /// </summary>
        public int MaxActivation
        {
            // Reads 0 until a status call succeeds in copying the server value.
            get { return m_nMaxActivation; }
        }

        /*****************************\
        *     Get ActivationCount     *
        \*****************************/
        /// <summary>
        /// Get activation count
        /// </summary>
        public int ActivationCount
        {
            get { return m_nActivationCount; }
        }

        /*****************************\
        *     Get RegIDTran           *
        \*****************************/
        /// <summary>
        /// Get key for transfer
        /// </summary>
        public String RegIDTran
        {
            // Filled by GetRegIDTran, GetStatus or GetStatusDetail, whichever ran last.
            get { return m_strRegIDTran; }
        }

        /*****************************\
        *     Get LicUpgradeID        *
        \*****************************/
        /// <summary>
        /// Get license for upgrade ID
        /// </summary>
        public int LicUpgradeID
        {
            // Reads 0 after a reset and otherwise holds the server's status value.
            get { return m_nLicUpgradeID; }
        }

        /*****************************\
        *     Get RegIDPer            *
        \*****************************/
        /// <summary>
        /// Get not transferable activation key
        /// </summary>
        public String RegIDPer
        {
            // Only CheckRegName fills this; status calls empty it.
            get { return m_strRegIDPer; }
        }

        /*****************************\
        *     Get ErrCode             *
        \*****************************/
        /// <summary>
        /// Error code
        /// </summary>
        public int ErrCode
        {
            // Reads 0 on success, 90 after a caught exception, and the server's own code
            // otherwise.
            get { return m_nErrCode; }
        }

        /*****************************\
        *     Get ErrStr              *
        \*****************************/
        /// <summary>
        /// Error string
        /// </summary>
        public String ErrStr
        {
            // Empty on success unless the server sent a message; after an exception it holds the
            // exception text.
            get { return m_strErrStr; }
        }

        #region Custom classes

        /// <summary>
        /// Clas to store the status code
        /// </summary>
        public class StatusCode
        {
            /// <summary>
            /// Holds the server message after a completed call, or null if an exception occurred
            /// first.
            /// </summary>
            public string ErrMsg
            {
                get;
                set;
            }

            /// <summary>
            /// True only when the server code was zero; it defaults to false, including after an
            /// exception.
            /// </summary>
            public bool ErrCode
            {
                get;
                set;
            }
        }

        #endregion
    }
}
