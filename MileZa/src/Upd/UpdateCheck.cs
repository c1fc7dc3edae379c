/*
 * Wraps an update service in a native library, choosing the 32-bit or 64-bit DLL on every call by
 * the process pointer size, and reads the update status and settings INI files through the Windows
 * profile API. A typical path is to construct with the key and program IDs, call OpenUpdateSrv to
 * open the service and usually register a background check, then receive results through a static
 * callback that forwards them to a static event. Most wrappers clear ErrCode and ErrStr, store the
 * native result code, and turn it into text with GetErrStr, so callers read these after a false
 * return. A MODE_INITIALIZE result supplies the folder from which the status and settings file
 * paths are built, and the INI-backed properties read those paths. ReturnStatus carries a message
 * and a success flag back from the open that registers a managed handler.
 */
using MileZa.ModelHelper;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Upd
{
    /// <summary>
    /// Holds the IDs sent to the native service, the last result code and text, and the two INI
    /// paths; callback state is shared across instances through static fields.
    /// </summary>
    public class UpdateCheck
    {
        /// <summary>
        /// Leaves KeyID, ProgramID and KeyIDEx1 at zero, so they must be set through their
        /// properties before opening; the native calls send them as they stand.
        /// </summary>
        public UpdateCheck()
        {
            try
            {
                // Resets the IDs and INI paths first, then the result pair, so the status
                // properties read empty paths until a MODE_INITIALIZE callback arrives.
                InitProp();
                InitResProp();
                // No handler of this instance is on OnResultUpd yet; SetBackgroundCheck relies on
                // this being null to know there is nothing to unsubscribe.
                LastResultProcUpd = null;
                // The callback is stored in a static field so the managed delegate outlives the
                // native code's use of its function pointer. If a local delegate were collected,
                // the native call back into it would crash. Each new instance overwrites the
                // field, so later registrations go through the most recently built instance; a
                // delegate already handed to the native side stays in fnHandedCallBacksUpd.
                fnCallBackUpd = new UpdateCheck.cbResultProcUpd(this.ResultProcUpd);
                // GC.KeepAlive only extends lifetime up to this point. The native side can keep
                // holding the callback because SetBackgroundCheck roots it in a static list.
                GC.KeepAlive(UpdateCheck.fnCallBackUpd);
                GC.KeepAlive(this);
            }
            catch (Exception ex)
            {
                // Exceptions from the steps above are logged rather than thrown, so construction
                // completes even if a step failed.
                Helper.WriteLogEntries(ex, "UpdateCheck");
            }
        }

        /// <summary>
        /// Same setup as the three-argument form, plus AppPath, whose setter passes the path to the
        /// native library at once.
        /// </summary>
        public UpdateCheck(
          uint lKeyID,
          int nProgramID,
          uint lKeyIDEx1,
          string strAppPath)
        {
            try
            {
                InitProp();
                InitResProp();
                KeyID = lKeyID;
                ProgramID = nProgramID;
                KeyIDEx1 = lKeyIDEx1;
                // The setter calls into the native library now; if that call throws, the error is
                // swallowed and AppPath stays null.
                AppPath = strAppPath;
                LastResultProcUpd = null;
                fnCallBackUpd = new UpdateCheck.cbResultProcUpd(this.ResultProcUpd);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck-4 Parameter");
            }
        }

        /// <summary>
        /// Like the four-argument form but leaves AppPath unset, so no native call happens during
        /// construction.
        /// </summary>
        public UpdateCheck(uint lKeyID, int nProgramID, uint lKeyIDEx1)
        {
            try
            {
                InitProp();
                InitResProp();
                KeyID = lKeyID;
                ProgramID = nProgramID;
                KeyIDEx1 = lKeyIDEx1;
                LastResultProcUpd = null;
                fnCallBackUpd = new UpdateCheck.cbResultProcUpd(this.ResultProcUpd);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck-3 Parameter");
            }
        }

        /// <summary>
        /// Uses 4097 (CMD_FORCE_TO_TERMINATE 4096 | CMD_IMMEDIATELY_BACKGROUND_CHECK 1) and
        /// registers no managed callback, so no results reach OnResultUpd.
        /// </summary>
        public bool OpenUpdateSrv()
        {
            try
            {
                return this.OpenUpdateSrv(CMD_FORCE_TO_TERMINATE | CMD_IMMEDIATELY_BACKGROUND_CHECK);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => OpenUpdateSrv");
                return false;
            }
        }

        /// <summary>
        /// Opens the service without registering a background check; the updater startup string is
        /// handed to the native library first.
        /// </summary>
        public bool OpenUpdateSrv(string strUpdaterParam)
        {
            try
            {
                // The setter calls the native library; a failure there is swallowed and the open
                // still goes ahead.
                this.UpdaterStartup = strUpdaterParam;
                this.InitResProp();
                // ProgramID is narrowed to ushort, so values above 65535 wrap, for example 65537
                // becomes 1. The ushort result is widened to int for ErrCode.
                this.m_nErrCode = this.isProcess64() ? (int)UpdateCheck.fncOpenUpdateSrv64(SRV_UPDATER, this.m_lKeyID, (ushort)this.m_nProgramID) : (int)UpdateCheck.fncOpenUpdateSrv32(SRV_UPDATER, this.m_lKeyID, (ushort)this.m_nProgramID);
                this.m_strErrStr = this.GetErrStr(this.m_nErrCode);
                if (this.m_nErrCode == RES_SUCCESS)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                this.HandleException(ex.Message);
                Helper.WriteLogEntries(ex, "UpdateCheck => OpenUpdateSrv(string)");
                return false;
            }
        }

        public bool OpenUpdateSrv(uint dwCmd)
        {
            try
            {
                this.InitResProp();
                this.m_nErrCode = this.isProcess64() ? (int)UpdateCheck.fncOpenUpdateSrv64(SRV_UPDATER, this.m_lKeyID, (ushort)this.m_nProgramID) : (int)UpdateCheck.fncOpenUpdateSrv32(SRV_UPDATER, this.m_lKeyID, (ushort)this.m_nProgramID);
                this.m_strErrStr = this.GetErrStr(this.m_nErrCode);
                // The && skips registration after a failed open; ErrCode and ErrStr then hold the
                // result of whichever call ran last.
                if (this.m_nErrCode == RES_SUCCESS && this.SetBackgroundCheck(dwCmd))
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                this.HandleException(ex.Message);
                Helper.WriteLogEntries(ex, "UpdateCheck => OpenUpdateSrv(uint)");
                return false;
            }
        }

        public ReturnStatus OpenUpdateSrv(UpdateCheck.evResultProcUpd EventProcUpd)
        {
            try
            {
                // Uses 3 (CMD_IMMEDIATELY_BACKGROUND_CHECK 1 | CMD_CALLBACK_ALL_RESULTS 2), so
                // results are routed to EventProcUpd through OnResultUpd.
                return this.OpenUpdateSrv(CMD_IMMEDIATELY_BACKGROUND_CHECK | CMD_CALLBACK_ALL_RESULTS, EventProcUpd);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => OpenUpdateSrv(evResultProcUpd)");
                throw ex;
            }
        }

        public ReturnStatus OpenUpdateSrv(uint dwCmd, UpdateCheck.evResultProcUpd EventProc)
        {
            // ErrorStatus starts false, so it stays false when the open fails, with ErrorMessage
            // holding the open's error text.
            ReturnStatus returnStatus = new ReturnStatus();
            try
            {
                this.InitResProp();
                this.m_nErrCode = this.isProcess64() ? (int)UpdateCheck.fncOpenUpdateSrv64(SRV_UPDATER, this.m_lKeyID, (ushort)this.m_nProgramID) : (int)UpdateCheck.fncOpenUpdateSrv32(SRV_UPDATER, this.m_lKeyID, (ushort)this.m_nProgramID);
                this.m_strErrStr = this.GetErrStr(this.m_nErrCode);
                // Captured before registration; if SetBackgroundCheck fails, its error text is in
                // ErrStr, not in ErrorMessage.
                returnStatus.ErrorMessage = this.m_strErrStr;
                if (this.m_nErrCode == RES_SUCCESS)
                {
                    // ErrorStatus true means the open and the callback registration both
                    // succeeded.
                    if (this.SetBackgroundCheck(dwCmd, EventProc))
                        returnStatus.ErrorStatus = true;
                    else
                        returnStatus.ErrorStatus = false;
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex.Message);
                returnStatus.ErrorMessage = ex.Message;
                returnStatus.ErrorStatus = false;
                Helper.WriteLogEntries(ex, "UpdateCheck => OpenUpdateSrv(uint, evResultProcUpd)");
            }
            return returnStatus;
        }

        /// <summary>
        /// Returns nothing; callers check ErrCode and ErrStr to learn whether the close succeeded.
        /// </summary>
        public void CloseUpdateSrv()
        {
            try
            {
                this.InitResProp();
                this.m_nErrCode = this.isProcess64() ? (int)UpdateCheck.fncCloseUpdateSrv64(SRV_UPDATER) : (int)UpdateCheck.fncCloseUpdateSrv32(SRV_UPDATER);
                this.m_strErrStr = this.GetErrStr(this.m_nErrCode);
            }
            catch (Exception ex)
            {
                this.HandleException(ex.Message);
                Helper.WriteLogEntries(ex, "UpdateCheck => CloseUpdateSrv");
            }
        }

        /// <summary>
        /// Sends an action code such as ACTION_CHECK_FOR_UPDATE, keyed by KeyIDEx1 rather than
        /// KeyID.
        /// </summary>
        public bool SetAction(uint dwAction)
        {
            try
            {
                this.InitResProp();
                this.m_nErrCode = this.isProcess64() ? (int)UpdateCheck.fncSetAction64(SRV_UPDATER, this.m_lKeyIDEx1, dwAction) : (int)UpdateCheck.fncSetAction32(SRV_UPDATER, this.m_lKeyIDEx1, dwAction);
                this.m_strErrStr = this.GetErrStr(this.m_nErrCode);
                if (this.m_nErrCode == RES_SUCCESS)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                this.HandleException(ex.Message);
                Helper.WriteLogEntries(ex, "UpdateCheck => SetAction");
                return false;
            }
        }

        public bool SetUserID(string strUserID)
        {
            try
            {
                // Passes flag 0.
                return this.SetUserID(strUserID, 0);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => SetUserID(string)");
                return false;
            }
        }

        public bool SetUserID(string strUserID, ushort wFlag)
        {
            try
            {
                this.InitResProp();
                // The user ID is marshalled as an ANSI string, per the CharSet on the import.
                this.m_nErrCode = this.isProcess64() ? (int)UpdateCheck.fncSetUserID64(SRV_UPDATER, this.m_lKeyIDEx1, strUserID, wFlag) : (int)UpdateCheck.fncSetUserID32(SRV_UPDATER, this.m_lKeyIDEx1, strUserID, wFlag);
                this.m_strErrStr = this.GetErrStr(this.m_nErrCode);
                if (this.m_nErrCode == RES_SUCCESS)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                this.HandleException(ex.Message);
                Helper.WriteLogEntries(ex, "UpdateCheck => SetUserID(string, ushort)");
                return false;
            }
        }

        /// <summary>
        /// Registers with a null callback, so the native side has no managed function to report
        /// results to.
        /// </summary>
        public bool SetBackgroundCheck(uint dwCmd)
        {
            try
            {
                this.InitResProp();
                // Fixed values fill the reserved parameters; dwCmd is narrowed to ushort, which
                // keeps every CMD_ flag since the largest is 4096.
                this.m_nErrCode = this.isProcess64() ? (int)UpdateCheck.fncSetBackgroundCheck64(SRV_UPDATER, this.m_lKeyIDEx1, (ushort)0, (ushort)0, (ushort)0, -5, (ushort)dwCmd, (UpdateCheck.cbResultProcUpd)null) : (int)UpdateCheck.fncSetBackgroundCheck32(SRV_UPDATER, this.m_lKeyIDEx1, (ushort)0, (ushort)0, (ushort)0, -5, (ushort)dwCmd, (UpdateCheck.cbResultProcUpd)null);
                this.m_strErrStr = this.GetErrStr(this.m_nErrCode);
                if (this.m_nErrCode == RES_SUCCESS)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                this.HandleException(ex.Message);
                Helper.WriteLogEntries(ex, "UpdateCheck => SetBackgroundCheck(uint)");
                return false;
            }
        }

        /// <summary>
        /// Swaps this instance's subscriber on the static OnResultUpd event. The handler it added
        /// last time is removed first, so repeated calls leave one subscription per instance, while
        /// handlers added by other instances stay and receive the same results.
        /// </summary>
        public bool SetBackgroundCheck(uint dwCmd, UpdateCheck.evResultProcUpd Event)
        {
            try
            {
                if (this.LastResultProcUpd != null)
                    UpdateCheck.OnResultUpd -= this.LastResultProcUpd;
                this.LastResultProcUpd = Event;
                UpdateCheck.OnResultUpd += Event;
                // The static event field itself keeps its handlers reachable; this call adds
                // nothing beyond this point.
                GC.KeepAlive(UpdateCheck.OnResultUpd);
                this.InitResProp();
                // The native side receives the static fnCallBackUpd and not Event, and it stays
                // rooted even when a later instance replaces the field. Results reach
                // Event through ResultProcUpd, which raises OnResultUpd.
                if (!UpdateCheck.fnHandedCallBacksUpd.Contains(UpdateCheck.fnCallBackUpd))
                    UpdateCheck.fnHandedCallBacksUpd.Add(UpdateCheck.fnCallBackUpd);
                // Subscription happens before the native call, so a result delivered during the
                // call already finds Event.
                this.m_nErrCode = this.isProcess64() ? (int)UpdateCheck.fncSetBackgroundCheck64(SRV_UPDATER, this.m_lKeyIDEx1, (ushort)0, (ushort)0, (ushort)0, -5, (ushort)dwCmd, UpdateCheck.fnCallBackUpd) : (int)UpdateCheck.fncSetBackgroundCheck32(SRV_UPDATER, this.m_lKeyIDEx1, (ushort)0, (ushort)0, (ushort)0, -5, (ushort)dwCmd, UpdateCheck.fnCallBackUpd);
                this.m_strErrStr = this.GetErrStr(this.m_nErrCode);
                if (this.m_nErrCode == RES_SUCCESS)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                this.HandleException(ex.Message);
                Helper.WriteLogEntries(ex, "UpdateCheck => SetBackgroundCheck(uint, evResultProcUpd)");
                return false;
            }
        }

        public bool DoString(string str, uint dwCmd)
        {
            try
            {
                // Does not clear ErrCode and ErrStr first; both are overwritten by the result, or
                // by HandleException on failure.
                this.m_nErrCode = this.isProcess64() ? (int)UpdateCheck.fncDoString64(SRV_UPDATER, this.m_lKeyIDEx1, str, (ushort)dwCmd) : (int)UpdateCheck.fncDoString32(SRV_UPDATER, this.m_lKeyIDEx1, str, (ushort)dwCmd);
                this.m_strErrStr = this.GetErrStr(this.m_nErrCode);
                if (this.m_nErrCode == RES_SUCCESS)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                this.HandleException(ex.Message);
                Helper.WriteLogEntries(ex, "UpdateCheck => DoString");
                return false;
            }
        }

        /// <summary>
        /// Returns the native text for a result code, or an empty string if the native call throws,
        /// for example when the DLL cannot be loaded.
        /// </summary>
        public string GetErrStr(int nErrCode)
        {
            try
            {
                // The native call writes into this 128-byte buffer; CStrToStr then keeps only the
                // bytes before the first zero.
                byte[] ErrStr = new byte[128];
                if (this.isProcess64())
                    UpdateCheck.fncGetErrStr64(SRV_UPDATER, (ushort)nErrCode, ErrStr);
                else
                    UpdateCheck.fncGetErrStr32(SRV_UPDATER, (ushort)nErrCode, ErrStr);
                return this.CStrToStr(ErrStr);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => GetErrStr");
                return "";
            }
        }

        /// <summary>
        /// Target of the static callback. fnCallBackUpd is bound to the instance most recently
        /// constructed when SetBackgroundCheck ran, so that instance's INI paths are the ones
        /// updated, not necessarily the paths of the instance whose properties the caller reads.
        /// </summary>
        private void ResultProcUpd(ushort sType, ushort nMode, string strParameter)
        {
            try
            {
                if (nMode == MODE_INITIALIZE)
                {
                    // For a parameter A\B the status file becomes A\B\Status.ini and the settings
                    // file A\B\..\Settings.ini, which resolves to A\Settings.ini.
                    this.m_strStatusFile = strParameter + "\\Status.ini";
                    this.m_strSettingsFile = strParameter + "\\..\\Settings.ini";
                }
                // The ushort values widen to int for the event. With no subscriber the event is
                // null, the invocation throws, and the catch logs it.
                UpdateCheck.OnResultUpd(sType, nMode, strParameter);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => ResultProcUpd");
            }
        }

        /// <summary>
        /// Sent only when opening the service.
        /// </summary>
        public uint KeyID
        {
            get
            {
                return this.m_lKeyID;
            }
            set
            {
                this.m_lKeyID = value;
            }
        }

        public int ProgramID
        {
            get
            {
                return this.m_nProgramID;
            }
            set
            {
                this.m_nProgramID = value;
            }
        }

        /// <summary>
        /// Sent with every call made after opening: background check, action, user ID and DoString.
        /// </summary>
        public uint KeyIDEx1
        {
            get
            {
                return this.m_lKeyIDEx1;
            }
            set
            {
                this.m_lKeyIDEx1 = value;
            }
        }

        public string AppPath
        {
            get
            {
                return this.m_strAppPath;
            }
            set
            {
                try
                {
                    // The native call runs first, so the field changes only if it succeeds; any
                    // exception is swallowed without logging.
                    if (this.isProcess64())
                        UpdateCheck.fncSetAppPath64(value);
                    else
                        UpdateCheck.fncSetAppPath32(value);
                    this.m_strAppPath = value;
                }
                catch
                {
                }
            }
        }

        public string UpdaterStartup
        {
            get
            {
                return this.m_strUpdaterStartup;
            }
            set
            {
                try
                {
                    // Same order as AppPath: the field keeps its old value if the native call
                    // throws.
                    if (this.isProcess64())
                        UpdateCheck.fncSetUpdaterStartup64(value);
                    else
                        UpdateCheck.fncSetUpdaterStartup32(value);
                    this.m_strUpdaterStartup = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Last result code: RES_SUCCESS (0) after a success, a native error code, or ERR_EXCEPTION
        /// (90) when a wrapper caught an exception.
        /// </summary>
        public int ErrCode
        {
            get
            {
                return this.m_nErrCode;
            }
        }

        /// <summary>
        /// Text from GetErrStr for the last code, or the exception message when ErrCode is
        /// ERR_EXCEPTION.
        /// </summary>
        public string ErrStr
        {
            get
            {
                return this.m_strErrStr;
            }
        }

        /// <summary>
        /// Read from Status.ini on every access rather than cached; 0 when the key is missing,
        /// which is GetPrivateProfileInt's default here.
        /// </summary>
        public int Status
        {
            get
            {
                return this.ReadProfileInteger("Update", "Status", this.m_strStatusFile);
            }
        }

        public string Title
        {
            get
            {
                // Values longer than 255 characters are cut to fit ReadProfileString's 256-byte
                // buffer.
                return this.ReadProfileString("Update", "Title", this.m_strStatusFile);
            }
        }

        public string VersionStr
        {
            get
            {
                return this.ReadProfileString("Update", "Version", this.m_strStatusFile);
            }
        }

        public string ReleaseDateStr
        {
            get
            {
                return this.ReadProfileString("Update", "ReleaseDate", this.m_strStatusFile);
            }
        }

        public string DescriptionURL
        {
            get
            {
                return this.ReadProfileString("Update", "DescriptionURL", this.m_strStatusFile);
            }
        }

        public string DownloadURL
        {
            get
            {
                return this.ReadProfileString("Update", "DownloadURL", this.m_strStatusFile);
            }
        }

        public double DownloadSize
        {
            get
            {
                // Read as an integer and widened to double. GetPrivateProfileInt stops at the
                // first non-digit, so a stored "1.5" yields 1.
                return this.ReadProfileInteger("Update", "DownloadSize", this.m_strStatusFile);
            }
        }

        public string DownloadSizeStr
        {
            get
            {
                return this.ReadProfileString("Update", "DownloadSizeStr", this.m_strStatusFile);
            }
        }

        public string UpdateFile
        {
            get
            {
                return this.ReadProfileString("Update", "UpdateFile", this.m_strStatusFile);
            }
        }

        /// <summary>
        /// Kept in Settings.ini as 1 or 0; a missing key reads as false.
        /// </summary>
        public bool DisabledAutoUpdate
        {
            get
            {
                return this.ReadProfileBoolean("AutoUpdate", "Disabled", this.m_strSettingsFile);
            }
            set
            {
                this.WriteProfileBoolean("AutoUpdate", "Disabled", value, this.m_strSettingsFile);
            }
        }

        /// <summary>
        /// Kept in Settings.ini as decimal text, for example 30 is written as "30".
        /// </summary>
        public int PromptInterval
        {
            get
            {
                return this.ReadProfileInteger("Prompt", "Interval", this.m_strSettingsFile);
            }
            set
            {
                this.WriteProfileInteger("Prompt", "Interval", value, this.m_strSettingsFile);
            }
        }

        /// <summary>
        /// Stops at the first zero byte, or decodes the whole buffer when there is none;
        /// ASCIIEncoding turns bytes above 127 into '?'.
        /// </summary>
        private string CStrToStr(byte[] CStr)
        {
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            int index;
            for (index = 0; index < CStr.Length; ++index)
            {
                if (CStr[index] == 0)
                    break;
            }
            return asciiEncoding.GetString(CStr, 0, index);
        }

        /// <summary>
        /// Decodes exactly nCount bytes, including any zero bytes inside that range.
        /// </summary>
        private string CStrToStr(byte[] CStr, int nCount)
        {
            return new ASCIIEncoding().GetString(CStr, 0, nCount);
        }

        /// <summary>
        /// No terminating zero byte is appended to the result.
        /// </summary>
        private byte[] StrToCStr(string str)
        {
            return new ASCIIEncoding().GetBytes(str);
        }

        /// <summary>
        /// Marks the last result as a caught exception so ErrCode and ErrStr report it like a
        /// native error.
        /// </summary>
        private void HandleException(string strMessage)
        {
            try
            {
                this.m_nErrCode = ERR_EXCEPTION;
                this.m_strErrStr = strMessage;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => HandleException");
            }
        }

        /// <summary>
        /// AppPath and UpdaterStartup are not reset here.
        /// </summary>
        private void InitProp()
        {
            try
            {
                this.m_lKeyID = 0U;
                this.m_nProgramID = 0;
                this.m_lKeyIDEx1 = 0U;
                this.m_strStatusFile = "";
                this.m_strSettingsFile = "";
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => InitProp");
            }
        }

        private void InitResProp()
        {
            try
            {
                this.m_nErrCode = RES_SUCCESS;
                this.m_strErrStr = "";
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => InitResProp");
            }
        }

        /// <summary>
        /// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one; every wrapper uses this to
        /// pick between the paired imports of each native function.
        /// </summary>
        private bool isProcess64()
        {
            try
            {
                if (IntPtr.Size == 8)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => isProcess64");
                return false;
            }
        }

        private string ReadProfileString(
          string strSectionName,
          string strKeyName,
          string strFileName)
        {
            try
            {
                // 256 bytes hold at most 255 characters plus the terminator.
                byte[] lpReturnedString = new byte[256];
                // A zero return means nothing was copied, which covers a missing key since the
                // default is empty.
                if (UpdateCheck.fncGetPrivateProfileString(strSectionName, strKeyName, "", lpReturnedString, (uint)lpReturnedString.Length, strFileName) != 0)
                    return this.CStrToStr(lpReturnedString);
                return "";
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => ReadProfileString");
                return string.Empty;
            }
        }

        private int ReadProfileInteger(
          string strSectionName,
          string strKeyName,
          string strFileName)
        {
            try
            {
                // The API's uint result is cast to int for the properties.
                return (int)UpdateCheck.fncGetPrivateProfileInt(strSectionName, strKeyName, 0, strFileName);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => ReadProfileInteger");
                return 0;
            }
        }

        /// <summary>
        /// Only a stored 0, or a missing key through the 0 default, reads as false; any other
        /// number, such as 2, reads as true.
        /// </summary>
        private bool ReadProfileBoolean(
          string strSectionName,
          string strKeyName,
          string strFileName)
        {
            try
            {
                switch (UpdateCheck.fncGetPrivateProfileInt(strSectionName, strKeyName, 0, strFileName))
                {
                    case 0:
                        return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => ReadProfileBoolean");
            }
            return true;
        }

        private bool WriteProfileString(
          string strSectionName,
          string strKeyName,
          string strString,
          string strFileName)
        {
            try
            {
                // Returns the API's success flag; a false result is not logged.
                return UpdateCheck.fncWritePrivateProfileString(strSectionName, strKeyName, strString, strFileName);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => WriteProfileString");
                return false;
            }
        }

        private bool WriteProfileInteger(
          string strSectionName,
          string strKeyName,
          int nValue,
          string strFileName)
        {
            try
            {
                // Writes decimal text, for example 30 as "30", which ReadProfileInteger reads
                // back.
                return UpdateCheck.fncWritePrivateProfileString(strSectionName, strKeyName, nValue.ToString(), strFileName);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => WriteProfileInteger");
                return false;
            }
        }

        private bool WriteProfileBoolean(
          string strSectionName,
          string strKeyName,
          bool bValue,
          string strFileName)
        {
            try
            {
                // Writes "1" for true and "0" for false, matching ReadProfileBoolean's zero test.
                int num = bValue ? 1 : 0;
                return UpdateCheck.fncWritePrivateProfileString(strSectionName, strKeyName, num.ToString(), strFileName);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCheck => WriteProfileBoolean");
                return false;
            }
        }

        /// <summary>
        /// The DllImport attributes repeat these names as literals, so renaming a DLL means
        /// changing both places.
        /// </summary>
        public const string EKCDLL32 = "Ekc3220.dll";
        public const string EKCDLL64 = "Ekc6420.dll";
        /// <summary>
        /// Service type passed as the first argument of every native update call.
        /// </summary>
        public const ushort SRV_UPDATER = 3;
        /// <summary>
        /// Native code for success; any other value is an error that GetErrStr can describe.
        /// </summary>
        public const int RES_SUCCESS = 0;
        /// <summary>
        /// Set by HandleException instead of a native code.
        /// </summary>
        public const int ERR_EXCEPTION = 90;
        /// <summary>
        /// These match the literal section names used by the INI-backed properties.
        /// </summary>
        public const string SECTION_UPDATE = "Update";
        public const string SECTION_AUTOUPDATE = "AutoUpdate";
        public const string SECTION_PROMPT = "Prompt";
        /// <summary>
        /// CMD_ values are distinct bits combined with |, then narrowed to ushort for the native
        /// call.
        /// </summary>
        public const int CMD_IMMEDIATELY_BACKGROUND_CHECK = 1;
        public const int CMD_CALLBACK_ALL_RESULTS = 2;
        public const int CMD_CALLBACK_WHEN_DOWNLOAD = 16;
        public const int CMD_CALLBACK_WHEN_INSTALL = 32;
        public const int CMD_CALLBACK_WHEN_UPTODATE = 64;
        public const int CMD_SILENT_MODE = 1024;
        public const int CMD_ADMIN_MODE = 512;
        public const int CMD_PERMISSION_MODE = 2048;
        public const int CMD_FORCE_TO_TERMINATE = 4096;
        /// <summary>
        /// Codes passed to SetAction.
        /// </summary>
        public const int ACTION_CHECK_FOR_UPDATE = 1;
        public const int ACTION_DOWNLOAD_UPDATE_FILE = 2;
        public const int ACTION_EXECUTE_UPDATE_FILE = 3;
        public const int ACTION_CANCEL_DOWNLOAD = 4;
        /// <summary>
        /// Values arriving as nMode in callbacks; MODE_INITIALIZE is the one ResultProcUpd acts on
        /// itself.
        /// </summary>
        public const int MODE_INITIALIZE = 0;
        public const int MODE_UP_TO_DATE = 1;
        public const int MODE_READY_TO_DOWNLOAD = 2;
        public const int MODE_READY_TO_INSTALL = 3;
        public const int MODE_DOWNLOAD_PROGRESS = 4;
        public const int MODE_DOWNLOAD_SUCCESS = 5;
        public const int MODE_FORCE_TO_TERMINATE = 6;
        public const int MODE_ERROR = 7;
        public const int MODE_DOWNLOAD_FAIL = 8;
        public const int MODE_DOWNLOAD_ABORT = 9;
        public const int DO_SET_OPTIONS = 1;
        public const int DO_SET_EXEC_PARAM = 2;
        public const int DO_SET_EXEC_CMDLINE = 3;
        public const int DO_SET_CAPTION_PREFIX = 4;
        /// <summary>
        /// Shared by all instances; holds the delegate bound to the most recently constructed
        /// instance.
        /// </summary>
        private static UpdateCheck.cbResultProcUpd fnCallBackUpd;
        /// <summary>
        /// Every callback handed to the native side, kept reachable after fnCallBackUpd moves on.
        /// </summary>
        private static readonly System.Collections.Generic.List<UpdateCheck.cbResultProcUpd> fnHandedCallBacksUpd = new System.Collections.Generic.List<UpdateCheck.cbResultProcUpd>();
        /// <summary>
        /// The handler this instance added to OnResultUpd, kept so the next registration can remove
        /// it.
        /// </summary>
        private UpdateCheck.evResultProcUpd LastResultProcUpd;
        private uint m_lKeyID;
        private int m_nProgramID;
        private uint m_lKeyIDEx1;
        protected string m_strAppPath;
        private string m_strUpdaterStartup;
        private int m_nErrCode;
        private string m_strErrStr;
        /// <summary>
        /// Both paths stay empty until a MODE_INITIALIZE callback reaches this instance.
        /// </summary>
        private string m_strStatusFile;
        private string m_strSettingsFile;

        /// <summary>
        /// Static, so every instance's subscriber receives each result from any registration.
        /// </summary>
        private static event UpdateCheck.evResultProcUpd OnResultUpd;

        /// <summary>
        /// Each native function has a 32-bit and a 64-bit import with the same entry point; the
        /// wrappers choose between them with isProcess64.
        /// </summary>
        [DllImport("Ekc3220.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H33")]
        private static extern ushort fncOpenUpdateSrv32(ushort sType, uint KeyID, ushort ProgramID);

        [DllImport("Ekc6420.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H33")]
        private static extern ushort fncOpenUpdateSrv64(ushort sType, uint KeyID, ushort ProgramID);

        [DllImport("Ekc3220.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H34")]
        private static extern ushort fncCloseUpdateSrv32(ushort sType);

        [DllImport("Ekc6420.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H34")]
        private static extern ushort fncCloseUpdateSrv64(ushort sType);

        /// <summary>
        /// Writes its text into the caller's buffer; GetErrStr passes 128 bytes.
        /// </summary>
        [DllImport("Ekc3220.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H35")]
        private static extern void fncGetErrStr32(ushort sType, ushort ErrCode, byte[] ErrStr);

        [DllImport("Ekc6420.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H35")]
        private static extern void fncGetErrStr64(ushort sType, ushort ErrCode, byte[] ErrStr);

        /// <summary>
        /// Takes four reserved arguments, which both SetBackgroundCheck overloads fill with the
        /// same fixed values.
        /// </summary>
        [DllImport("Ekc3220.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H37")]
        private static extern ushort fncSetBackgroundCheck32(
          ushort sType,
          uint KeyIDEx1,
          ushort Reserved1,
          ushort Reserved2,
          ushort Reserved3,
          int Reserved4,
          ushort wCmd,
          UpdateCheck.cbResultProcUpd CallBackUpd);

        [DllImport("Ekc6420.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H37")]
        private static extern ushort fncSetBackgroundCheck64(
          ushort sType,
          uint KeyIDEx1,
          ushort Reserved1,
          ushort Reserved2,
          ushort Reserved3,
          int Reserved4,
          ushort wCmd,
          UpdateCheck.cbResultProcUpd CallBackUpd);

        [DllImport("Ekc3220.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "HFA")]
        private static extern ushort fncSetAction32(ushort sType, uint KeyIDEx1, uint Action);

        [DllImport("Ekc6420.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "HFA")]
        private static extern ushort fncSetAction64(ushort sType, uint KeyIDEx1, uint Action);

        [DllImport("Ekc3220.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "HFB")]
        private static extern ushort fncSetUserID32(
          ushort sType,
          uint KeyIDEx1,
          string UserID,
          ushort Flag);

        [DllImport("Ekc6420.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "HFB")]
        private static extern ushort fncSetUserID64(
          ushort sType,
          uint KeyIDEx1,
          string UserID,
          ushort Flag);

        [DllImport("Ekc3220.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "HFE")]
        private static extern ushort fncDoString32(
          ushort sType,
          uint KeyIDEx1,
          string Str,
          ushort Cmd);

        [DllImport("Ekc6420.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "HFE")]
        private static extern ushort fncDoString64(
          ushort sType,
          uint KeyIDEx1,
          string Str,
          ushort Cmd);

        [DllImport("Ekc3220.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H9D")]
        private static extern void fncSetUpdaterStartup32(string StartupParam);

        [DllImport("Ekc6420.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H9D")]
        private static extern void fncSetUpdaterStartup64(string StartupParam);

        [DllImport("Ekc3220.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H9A")]
        private static extern void fncSetAppPath32(string AppPath);

        [DllImport("Ekc6420.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "H9A")]
        private static extern void fncSetAppPath64(string AppPath);

        /// <summary>
        /// ANSI profile API imports used by the Read and Write helpers for Status.ini and
        /// Settings.ini.
        /// </summary>
        [DllImport("kernel32", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "GetPrivateProfileString")]
        private static extern uint fncGetPrivateProfileString(
          string lpApplicationName,
          string lpKeyName,
          string lpDefault,
          byte[] lpReturnedString,
          uint nSize,
          string lpFileName);

        [DllImport("kernel32", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "GetPrivateProfileInt")]
        private static extern uint fncGetPrivateProfileInt(
          string lpApplicationName,
          string lpKeyName,
          int nDefault,
          string lpFileName);

        [DllImport("kernel32", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "WritePrivateProfileString")]
        private static extern bool fncWritePrivateProfileString(
          string lpApplicationName,
          string lpKeyName,
          string lpString,
          string lpFileName);

        /// <summary>
        /// Signature for managed handlers, with int arguments widened from the native ushorts in
        /// ResultProcUpd.
        /// </summary>
        public delegate void evResultProcUpd(int nType, int nMode, string strParameter);

        /// <summary>
        /// Signature the native side calls through fnCallBackUpd.
        /// </summary>
        public delegate void cbResultProcUpd(ushort nType, ushort nMode, string strParameter);
    }

    /// <summary>
    /// Result of OpenUpdateSrv(uint, evResultProcUpd): ErrorStatus true means both the open and the
    /// registration succeeded.
    /// </summary>
    public class ReturnStatus
    {

        public string ErrorMessage { get; set; }
        public bool ErrorStatus { get; set; }
    }
}
