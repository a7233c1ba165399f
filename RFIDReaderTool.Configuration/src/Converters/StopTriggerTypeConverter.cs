/*
 * Converts antenna stop-trigger enum values to display strings and back for WPF bindings, using
 * the lookup table held on AntennaUserControl. Both directions scan the table in order and return
 * the first matching pair, and a value not in the table gives null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using RFIDReaderTool.Configuration.View;
using rfid.api;

namespace RFIDReaderTool.Configuration.Converters
{
    class StopTriggerTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws when value is null or not an ANTENNA_STOP_TRIGGER_TYPE.
            var stopTriggerType = (ANTENNA_STOP_TRIGGER_TYPE)value;
            foreach (KeyValuePair<ANTENNA_STOP_TRIGGER_TYPE, string> pair in AntennaUserControl.antenna_stop_trigger_type_table)
            {
                if (pair.Key == stopTriggerType) return pair.Value;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as cast yields null for any non-string, which matches only a table entry whose
            // text is null.
            var text = value as string;
            foreach (KeyValuePair<ANTENNA_STOP_TRIGGER_TYPE, string> pair in AntennaUserControl.antenna_stop_trigger_type_table)
            {
                if (pair.Value == text) return pair.Key;
            }

            return null;
        }
    }
}
