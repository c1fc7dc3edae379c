using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MileZa.SDK.Helper
{
    /// <summary>
    /// Shared helpers of the SDK: the database the install key names, the log, and reader dates.
    /// </summary>
    public static class Helper
    {
        #region Public Methods

        /// <summary>
        /// Connection string of the database that DBRelativePath names in the install key. A
        /// relative path is taken from the current directory.
        /// </summary>
        public static string GetConnectionString()
        {
            try
            {
                Dictionary<string, string> values = new Dictionary<string, string> { { "DBRelativePath", "" } };
                new RegistryHelper().ReadRegistryKey(ref values, RegistryHelper.InitializeRegistry());
                return "Data Source=" + values["DBRelativePath"].Trim('"') + ";";
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "Helper => GetConnectionString");
                return string.Empty;
            }
        }

        /// <summary>
        /// Converts a value read from the database to a local date and time.
        /// </summary>
        public static DateTime ToLocalDateTime(object value)
        {
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                return date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;
            }
            return DateTime.Parse(Convert.ToString(value), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The program's local app data folder, %LOCALAPPDATA%\CalriVo.
        /// </summary>
        public static string GetLocalAppDataPath()
        {
            return Path.Combine(GetUserFolder("LOCALAPPDATA", Environment.SpecialFolder.LocalApplicationData), "CalriVo");
        }

        /// <summary>
        /// A user folder as the environment variable names it (LOCALAPPDATA, APPDATA), else as the
        /// system gives it where the variable is unset.
        /// </summary>
        public static string GetUserFolder(string variable, Environment.SpecialFolder fallback)
        {
            string folder = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(folder) ? Environment.GetFolderPath(fallback) : folder;
        }

        /// <summary>
        /// Appends the exception to the program's log, in the Log folder of its local app data.
        /// Logging never throws.
        /// </summary>
        public static void WriteLogEntries(Exception ex, string source)
        {
            WriteLog(Convert.ToString(ex), source);
        }

        /// <summary>
        /// Appends a message to the program's log.
        /// </summary>
        public static void WriteLog(string message, string source)
        {
            try
            {
                string logFolder = Path.Combine(GetLocalAppDataPath(), "Log");
                Directory.CreateDirectory(logFolder);
                lock (typeof(Helper))
                {
                    File.AppendAllText(Path.Combine(logFolder, "MileZa.log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " [" + source + "] " + message + Environment.NewLine);
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
