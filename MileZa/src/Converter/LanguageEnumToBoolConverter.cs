/*
 * Links an enum value to a boolean by comparing the enum's name with the binding parameter's text;
 * the reverse direction turns true into the enum member named by the parameter and anything else
 * into null.
 */
using MileZa.ModelHelper;
using System;
using System.Globalization;
using System.Windows.Data;

namespace MileZa.Converter
{
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class LanguageEnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null || parameter == null) return false;
                string enumStr = value.ToString();
                string enumParam = parameter.ToString();
                // The comparison ignores case, so a member named Alpha with the parameter "alpha"
                // gives true.
                return enumStr.Equals(enumParam, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "LanguageEnumToBoolConverter-Convert");
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null || parameter == null) return null;
                bool enumVal = (bool)value;
                string enumParam = parameter.ToString();
                // Enum.Parse here is case-sensitive and throws if targetType is not an enum or has
                // no member with that name; the exception is logged and null is returned, the same
                // result as for false.
                if (enumVal)
                    return Enum.Parse(targetType, enumParam);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "LanguageEnumToBoolConverter-ConvertBack");
            }
            return null;
        }
    }
}
