using System;

namespace MileZa.ModelHelper
{
    /// <summary>
    /// The application's shared helpers. The log and the database are the SDK's, so these hand
    /// on to MileZa.SDK.Helper.Helper.
    /// </summary>
    public static class Helper
    {
        #region Public Methods

        /// <summary>
        /// Appends the exception to the program's log.
        /// </summary>
        public static void WriteLogEntries(this Exception ex, string source)
        {
            SDK.Helper.Helper.WriteLogEntries(ex, source);
        }

        /// <summary>
        /// Appends a message to the program's log.
        /// </summary>
        public static void WriteLog(string message, string source)
        {
            SDK.Helper.Helper.WriteLog(message, source);
        }

        /// <summary>
        /// Connection string of the program's database, the same one the SDK uses.
        /// </summary>
        public static string GetConnectionString()
        {
            return SDK.Helper.Helper.GetConnectionString();
        }

        /// <summary>
        /// The member of enum T named by the value's text (a stored setting or an enum value).
        /// Text that names no member gives default(T).
        /// </summary>
        public static T GetEnumValueFromString<T>(object value) where T : struct
        {
            try
            {
                return (T)Enum.Parse(typeof(T), Convert.ToString(value));
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "Helper => GetEnumValueFromString");
                return default(T);
            }
        }

        #endregion
    }
}
