using System;

namespace UninstallExtension.UI
{
    /// <summary>
    /// The program's folder and log, through the SDK helper that the rest of the program uses.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The program's local app data folder, %LOCALAPPDATA%\CalriVo.
        /// </summary>
        public static string GetLocalAppDataAntiTrackPath()
        {
            return MileZa.SDK.Helper.Helper.GetLocalAppDataPath();
        }

        /// <summary>
        /// Appends the exception to the log in that folder's Log folder; never throws.
        /// </summary>
        public static void WriteLogEntries(Exception ex, string source)
        {
            MileZa.SDK.Helper.Helper.WriteLogEntries(ex, source);
        }
    }
}
