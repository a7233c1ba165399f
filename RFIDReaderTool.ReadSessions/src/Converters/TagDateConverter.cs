using System;
using System.Windows.Data;

namespace RFIDReaderTool.ReadSessions.Converters
{
    /// <summary>
    /// First/Last Seen cells of the tag list: the same text the export writes, "-" for a tag not seen yet.
    /// </summary>
    public class TagDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is DateTime))
            {
                return string.Empty;
            }
            DateTime date = (DateTime)value;
            return (date <= DateTime.MinValue + new TimeSpan(24, 0, 0)) ? "-" : date.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
