using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RFIDReaderTool.Firmware.Converters
{
    /// <summary>
    /// An IValueConverter that returns visibility based on a string input.
    /// </summary>
    public class TextInputToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Convert the provided string into its Visibility equivalent.
        /// </summary>
        /// <param name="value">The string.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Visibility.Collapsed if the string had content; otherwise visible.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws InvalidCastException for a non-string value. Null and empty both
            // give Visible, for example to show a placeholder over an empty text box.
            if (!String.IsNullOrEmpty((string)value)) return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only, so the binding must not be TwoWay.
            throw new NotImplementedException();
        }
    }
}
