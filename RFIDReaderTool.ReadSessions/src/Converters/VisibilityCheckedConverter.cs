using System;
using System.Windows;
using System.Windows.Data;

namespace RFIDReaderTool.ReadSessions.Converters
{
    /// <summary>
    /// Column chooser: a tag list column's Visibility shown as its check box, and set back from it.
    /// </summary>
    public class VisibilityCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
