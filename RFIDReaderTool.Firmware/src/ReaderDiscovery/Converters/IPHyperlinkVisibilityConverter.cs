using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RFIDReaderTool.ReaderDiscovery.Converters
{
    class IPHyperlinkVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value starting with "COM", in any case, counts as a serial port and hides the IP
            // button. A null IP throws here.
            if (value.ToString().ToUpper().Trim().StartsWith("COM"))
                return Visibility.Collapsed;

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
