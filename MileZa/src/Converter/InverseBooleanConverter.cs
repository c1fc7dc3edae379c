/*
 * Flips a nullable boolean in both binding directions, logging failures and returning a fixed
 * fallback instead of throwing.
 */
using MileZa.ModelHelper;
using System;
using System.Globalization;
using System.Windows.Data;

namespace MileZa.Converter
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Null yields false because null == false is false; a non-boolean value fails the
                // cast and the catch returns true.
                return ((bool?)value) == false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "InverseBooleanConverter-Convert");
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                bool? success = value as bool?;
                // The as cast turns null or non-boolean input into null, so this path returns null
                // rather than throwing.
                return success != null ? !success : null;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "InverseBooleanConverter-ConvertBack");
                return false;
            }
        }
    }
}
