/*
 * Derives, for one antenna, its connection state, transmit power or display brush, depending on
 * the binding target type. The values are the antenna number (UInt16, default 1), a power index
 * (UInt16, default 0) and a ConnectedReader wrapper. The reader's antenna properties and power
 * table replace the defaults when they are available.
 */
using RFIDReaderTool.ReadSessions.View;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace RFIDReaderTool.ReadSessions.Converters
{
    class TxPowerConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With fewer than three values the result is false whatever the target type.
            if (values.Length < 3) { return false; }

            var type = Type.GetTypeCode(targetType);

            UInt16 antennaNumber = (UInt16)1;
            if (values[0] is UInt16)
            {
                antennaNumber = (UInt16)values[0];
            }
            else
            {
                antennaNumber = (UInt16)1;
            }

            UInt16 indexValue = (UInt16)0;
            if (values[1] is UInt16)
            {
                indexValue = (UInt16)values[1];
            }
            else
            {
                indexValue = (UInt16)0;
            }

            var isConnected = false;
            // Fallback power computed from the index: index 200 gives 200 / 10 + 10 = 30.0.
            var powerValue =(double)((indexValue / 10d) + 10);

            RFIDReaderTool.Common.Model.IReader fxReader;
            if (values[2] is ConnectedReader)
            { fxReader = ((ConnectedReader)values[2]).fxReader;
                try
                {
                    isConnected = fxReader.Config.GetAntennaPhysicalProperties(antennaNumber).IsConnected;
                    // Power table entries are divided by 100, so an entry of 3000 gives 30.0. A
                    // failing lookup or an out-of-range index sets the antenna disconnected and
                    // the power to 10.
                    powerValue = (double)fxReader.ReaderCapabilities.TransmitPowerLevelValues[(int)indexValue] / 100;
                }
                catch { isConnected = false;  powerValue = 10;}
            }
            else
            {
                fxReader = null;
            }


            // Brush targets are matched by type name, so any type named Brush takes this branch.
            if (targetType.Name == "Brush")
            {
                var color = ((isConnected && values[1] is string) ? (SolidColorBrush)new BrushConverter().ConvertFromString((string)values[1]) : Brushes.LightGray);

                if (fxReader != null)
                {
                    // Whenever a reader is present, this colour replaces the one chosen above: hex
                    // padded to 8 digits, with alpha set to 44 when the antenna is disabled for
                    // reads.
                    var hex = fxReader.AntennaColorID[antennaNumber].ToString("X2").PadRight(8, '0');
                    if(!fxReader.AntennaEnableForReads[antennaNumber])
                    {
                        hex = "44" + hex.Substring(2);
                    }
                    color = (SolidColorBrush)new BrushConverter().ConvertFromString("#" + hex);
                }

                // Disconnected antennas are always light grey, whatever colour was built.
                if (!isConnected) { return System.Windows.Media.Brushes.LightGray; }
                return color;
            }
            else if ((type == TypeCode.Boolean) || (type == TypeCode.Object))
            {
                return isConnected;
            }
            else if (type == TypeCode.Byte)
            {
                // Enum targets report their underlying type code, which for Visibility is Byte, so
                // this branch serves Visibility bindings.
                return (isConnected ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden);
            }
            // Any other target type gets the power value converted to it, for example to int or
            // string.
            return System.Convert.ChangeType(powerValue, targetType);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { false, true };

        }
    }
}
