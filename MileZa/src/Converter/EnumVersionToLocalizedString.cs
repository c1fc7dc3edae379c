using MileZa.ModelHelper;
using System;
using System.Globalization;
using System.Windows.Data;
using static MileZa.ModelHelper.EnumHelper;

namespace MileZa.Converter
{
    /// <summary>
    /// Converter to convert the midalin version enum to the corresponding string
    /// </summary>
    public class EnumVersionToLocalizedString : IValueConverter
    {
        /// <summary>
        /// Convert version enum to corresponding string
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null or non-enum value throws here and falls into the catch, which yields an
                // empty string.
                MIDALINVersion version = (MIDALINVersion)value;
                string retValue = string.Empty;
                // The labels do not follow the enum names: Basic shows the paid text,
                // FreeUnlimited the trial text and FreeLimited the expired-trial text.
                switch (version)
                {
                    case MIDALINVersion.Basic:
                        // A missing dictionary key throws and is caught below, so the label shows
                        // blank instead of failing the binding.
                        retValue = System.Convert.ToString(Constants.Dictionary.LanguageDictionary["Premium"]);
                        break;
                    case MIDALINVersion.FreeUnlimited:
                        retValue = System.Convert.ToString(Constants.Dictionary.LanguageDictionary["FreeTrial"]);
                        break;
                    case MIDALINVersion.FreeLimited:
                        retValue = System.Convert.ToString(Constants.Dictionary.LanguageDictionary["TrialExpired"]);
                        break;
                }
                // Any enum value not listed above keeps the empty string.
                return retValue;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EnumVersionToLocalizedString => Convert");
                return string.Empty;
            }
        }

        /// <summary>
        /// Not implemented, as it is a one time conversion
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Helper.WriteLogEntries(new NotImplementedException(), "EnumVersionToLocalizedString => ConvertBack");
            // Logged before throwing so that any two-way use of this one-way converter leaves a
            // trace.
            throw new NotImplementedException();
        }
    }
}
