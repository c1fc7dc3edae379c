using System;
using System.Globalization;
using System.Threading;
using System.Web;

namespace MileZa.ModelHelper
{
    public static class Extensions
    {
        /// <summary>
        /// Extension method to convert a string to title case
        /// </summary>
        /// <param name="text">String which needs to convert to title case</param>
        /// <returns>Title cased string</returns>
        public static string ToTitleCase(this string text)
        {
            try
            {
                // The result depends on the calling thread's culture. Words already in capitals
                // count as acronyms and stay as they are, e.g. "USA" remains "USA". Null input
                // throws here and comes back as null.
                CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
                TextInfo ti = ci.TextInfo;
                return ti.ToTitleCase(text);
            }
            catch(Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToTitleCase");
                return text;
            }
        }

        /// <summary>
        /// Extension method to encode the parameter value passed for request
        /// </summary>
        /// <param name="text">String which needs to encode</param>
        /// <returns></returns>
        public static string ToUrlEncode(this string text)
        {
            try
            {
                // Spaces become "+", not "%20", and null comes back as null.
                return HttpUtility.UrlEncode(text);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToUrlEncode");
                return text;
            }
        }

        /// <summary>
        /// Extension method to convert a string segmented date to local date and time.
        /// </summary>
        /// <param name="date">String date value</param>
        /// <returns>DateTime in local format</returns>
        public static DateTime ToLocalDateTime(this string date)
        {
            try
            {
                // Blank input returns DateTime.Now, so callers cannot tell an empty value from the
                // present moment.
                DateTime d = DateTime.Now;
                if (!string.IsNullOrWhiteSpace(date))
                    d = ConvertToLocalDateTime(date);
                return d;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToLocalDateTime-string");
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Extension method to convert a object segmented date to local date and time.
        /// </summary>
        /// <param name="date">Object date value</param>
        /// <returns>DateTime in local format</returns>
        public static DateTime ToLocalDateTime(this object date)
        {
            try
            {
                DateTime d = DateTime.Now;
                // Convert.ToString of null gives an empty string, so null and blank input both
                // yield the current time.
                if (!string.IsNullOrWhiteSpace(Convert.ToString(date)))
                    d = ConvertToLocalDateTime(date);
                return d;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToLocalDateTime-object");
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Extension method to convert a DateTime to local based on Current UI Culture/Current Culture/Invariant Culture
        /// </summary>
        /// <param name="date">DateTime needs to convert</param>
        /// <returns>DateTime in local format</returns>
        public static DateTime ToLocalDateTime(this DateTime date)
        {
            try
            {
                // The input comes back unchanged. Convert.ToDateTime returns a boxed DateTime as
                // it is, Kind included, so no time-zone shift is applied.
                return ConvertToLocalDateTime(date);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToLocalDateTime-DateTime");
                return DateTime.Now;
            }
        }

        #region Private Methods
        /// <summary>
        /// Method to convert a segmented date to local date and time.  
        /// </summary>
        /// <param name="date">Date to convert</param>
        /// <returns>Converted DateTime based on Current UI Culture/Current Culture/Invariant Culture</returns>
        private static DateTime ConvertToLocalDateTime(object date)
        {
            DateTime d = DateTime.Now;
            try
            {
                #region Date Validation
                string dateTime = Convert.ToString(date);
                // "never" matches in any letter case and yields the current time, the same result
                // as a failed parse.
                if (dateTime.ToLower() == "never")
                {
                    return d;
                }

                // Order matters, because an ambiguous text takes the first culture that accepts
                // it. Under an en-US UI culture "03/04/2021" becomes 4 March; trying a day-first
                // culture first would give 3 April.
                try
                {
                    d = Convert.ToDateTime(date, System.Globalization.CultureInfo.CurrentUICulture);
                }
                catch (Exception ex)
                {
                    try
                    {
                        d = Convert.ToDateTime(date, System.Globalization.CultureInfo.CurrentCulture);
                    }
                    catch (Exception exc)
                    {
                        try
                        {
                            d = Convert.ToDateTime(date, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch (Exception excep)
                        {
                            // Last resort. If this also throws, the outer catch logs it and the
                            // current time is returned.
                            d = Convert.ToDateTime(date, System.Globalization.CultureInfo.CreateSpecificCulture("nl-NL"));
                        }
                    }
                }
                #endregion
                return d;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ConvertToLocalDateTime");
                return d;
            }
        }
        #endregion

        /// <summary>
        /// Extension method to convert a DateTime to localized culture
        /// </summary>
        /// <param name="dateTime">DateTime to be converted</param>
        /// <param name="language">MIDALINLanguages to decide the date format</param>
        /// <returns>Localized format string</returns>
        public static string ToMIDALINDate(this DateTime dateTime, MIDALINLanguages language, bool isDateOnly)
        {
            // Stays empty if formatting throws.
            string rtnVal = string.Empty;
            try
            {
                switch(language)
                {
                    case MIDALINLanguages.English: 
                        // Example: 4 March 2021 14:05:09 gives "03-04-2021 14:05:09". HH is the
                        // 24-hour clock, and "-" is a literal.
                        rtnVal = isDateOnly ? dateTime.ToString("MM-dd-yyyy") : dateTime.ToString("MM-dd-yyyy HH:mm:ss");
                        break;

                    case MIDALINLanguages.Spanish: 
                    case MIDALINLanguages.French: 
                    case MIDALINLanguages.Italian: 
                        // In a custom format "/" and ":" are the culture's separators, so the
                        // invariant culture is given: every machine prints "04/03/2021".
                        rtnVal = isDateOnly ? dateTime.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : dateTime.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                        break;

                    case MIDALINLanguages.Japanese: 
                        rtnVal = isDateOnly ? dateTime.ToString("yyyy-MM-dd") : dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                        break;

                    case MIDALINLanguages.Dutch: 
                        rtnVal = isDateOnly ? dateTime.ToString("dd-MM-yyyy") : dateTime.ToString("dd-MM-yyyy HH:mm:ss");
                        break;

                    case MIDALINLanguages.Czech: 
                    case MIDALINLanguages.German: 
                    case MIDALINLanguages.Norwegian: 
                    case MIDALINLanguages.Russian: 
                    case MIDALINLanguages.Slovak: 
                        rtnVal = isDateOnly ? dateTime.ToString("dd.MM.yyyy") : dateTime.ToString("dd.MM.yyyy HH:mm:ss");
                        break;

                    // Gives the same output as Japanese.
                    case MIDALINLanguages.Korean: 
                    case MIDALINLanguages.Swedish: 
                    case MIDALINLanguages.Chinese: 
                        rtnVal = isDateOnly ? dateTime.ToString("yyyy-MM-dd") : dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                        break;

                    // Languages not listed above, and unknown enum values, get the English
                    // month-first form.
                    default: 
                        rtnVal = isDateOnly ? dateTime.ToString("MM-dd-yyyy") : dateTime.ToString("MM-dd-yyyy HH:mm:ss"); 
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToMIDALINDate");
            }
            return rtnVal;
        }
    }
}
