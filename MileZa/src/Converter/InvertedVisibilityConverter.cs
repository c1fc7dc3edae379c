/*
 * Inverts a Visibility value for bindings: Collapsed or Hidden become Visible and Visible becomes
 * Collapsed, with Convert and ConvertBack sharing the same mapping in ChangeVisibility. Failures
 * are logged and answered with Visible.
 */
using MileZa.ModelHelper;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MileZa.Converter
{
    public class InvertedVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return ChangeVisibility(value);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "InvertedVisibilityConverter-Convert");
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Because both directions use this one mapping, a round trip is not exact: Hidden converts
        /// to Visible, and Visible converts back to Collapsed.
        /// </summary>
        private static object ChangeVisibility(object value)
        {
            try
            {
                // Unboxing null or a non-Visibility value throws here, so such input is logged and
                // treated as Visible.
                if ((Visibility)value == Visibility.Collapsed || (Visibility)value == Visibility.Hidden)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "InvertedVisibilityConverter-ChangeVisibility");
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return ChangeVisibility(value);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "InvertedVisibilityConverter-ConvertBack");
                return Visibility.Visible;
            }
        }
    }
}
