/*
 * Shows the COM hyperlink only for values that start with "COM" after trimming, in any case; all
 * other values collapse it. A null value throws, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RFIDReaderTool.ReaderDiscovery.Converters
{
    class COMHyperlinkVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.ToString().ToUpper().Trim().StartsWith("COM"))
                return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
