/*
 * Decides whether an entry in a column list is shown, from the column's name string. Names in the
 * settings' ignore list are collapsed. Otherwise the second character is read as a reader number.
 * For seven-character names starting with "R", the seventh character is read as an antenna number
 * and checked against the matching connected reader.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using RFIDReaderTool.Common;

namespace RFIDReaderTool.ReadSessions.Converters
{
    class  ColumnListItemVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var checkBoxState = value as string;
            if (checkBoxState == null)
            {
                return Visibility.Collapsed;
            }
            // Exact, case-sensitive match against each ignored name.
            if (Globals.Settings.IgnoreColumns.Any(checkBoxState.Equals))
            {
                return Visibility.Collapsed;
            }

//attempt to ignore non-connected reader antennas by text
            try
            {
                int readerNum = 0;
                // A non-digit leaves readerNum at 0, which passes the count check. A name shorter
                // than two characters throws here, and the catch shows the item.
                Int32.TryParse(checkBoxState.Substring(1, 1), out readerNum);
                if (readerNum > Globals.ConnectedReaders.Count)
                {
                    return Visibility.Collapsed;
                }
                //attempt to check antenna number for reader
                if (checkBoxState.Length < 7)
                {
                    return Visibility.Visible;
                }
                var antenna = 0;
                Int32.TryParse(checkBoxState.Substring(6, 1), out antenna);
                
                // Example: a seven-character name starting with "R", with '2' at index 1 and '3'
                // at index 6, checks antenna 3 of the second connected reader. It is checked first
                // against the supported antenna count, then its a03 value, then its connection.
                if (antenna > 0 && checkBoxState.Length == 7)
                {
                    if (checkBoxState.StartsWith("R"))
                    {
                        if (antenna > Globals.ConnectedReaders[readerNum - 1].ReaderCapabilities.NumAntennaSupported)
                        {
                            return Visibility.Collapsed;
                        }
                        // Any nonzero value keeps the entry visible even when the antenna is
                        // disconnected, so this check must stay ahead of the connection check.
                        if ((uint)Globals.ConnectedReaders[readerNum - 1].GetPropertyValue("a0" + antenna) > 0u)
                        {
                            return Visibility.Visible;
                        }
                        if (!Globals.ConnectedReaders[readerNum - 1].FxReaderAntennas[antenna - 1].Connected)
                        {
                            return Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }

            // Also reached after any exception, such as readerNum 0 indexing entry -1.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
