namespace MileZa.Converter {
    using ModelHelper;
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Makes small letters in caps.
    /// </summary>
    public class SmallToCapsConverter : IValueConverter {

        /// <summary>
        /// Called when loading data into textbox. 
        ///  This is for binding from VM to view.
        /// </summary>
        /// <param name="value">Requested output text value</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Optional input parameter.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>Input value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Passes the bound value through unchanged, so text from the view model shows as
            // stored. Only what the user types is turned into capitals.
            try {
                return value;
            }
            catch (Exception e) {
                e.WriteLogEntries("SmallToCapsConverter-Convert");
                throw e;
            }
        }

        /// <summary>
        /// Called when the textbox content changes.
        ///  This is for converting from view to VM
        /// </summary>
        /// <param name="value">The vale to be converted</param>
        /// <param name="targetType">The desired return type</param>
        /// <param name="parameter">Optional parameter</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>See summary.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                // A null value fails this type test and falls through, so null and non-text values
                // come back unchanged.
                if (value is String) {

                    string aString = (String)value;

                    // ToUpper() uses the thread's current culture, not the culture argument, so
                    // casing follows the machine setting.
                    return aString.ToUpper();
                }

                // don't change it
                return value;
            }
            catch (Exception e) {
                // The error is logged under this tag and then thrown again, so the binding still
                // sees the failure.
                e.WriteLogEntries("SmallToCapsConverter-ConvertBack");
                throw e;
            }
        }
    }
}
