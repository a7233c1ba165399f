using System;
using System.Windows.Data;

namespace RFIDReaderTool.ReadSessions.Converters
{
    /// <summary>
    /// RSSI cells of the tag list: -128 is the value of a tag that has no read yet and shows blank.
    /// </summary>
    public class ReaderRSSIConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || System.Convert.ToInt32(value) == -128)
            {
                return string.Empty;
            }
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
