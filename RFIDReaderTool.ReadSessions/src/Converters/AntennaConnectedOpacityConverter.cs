/*
 * Derives the opacity of an antenna cell in a grid whose rows are readers themselves. The cell's
 * DataContext is cast to FxReader, and the short, 1-based antenna number picks one of its
 * antennas. A connected antenna gives 1.0 and a disconnected one 0.5. Errors, missing values and
 * non-short antenna numbers give 1.0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RFIDReaderTool.Common;

namespace RFIDReaderTool.ReadSessions.Converters
{
    class AntennaConnectedOpacityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (values.Length >= 2)
                {
                    if (values[0] as DataGridCell is DataGridCell)
                    {
                        var fxReader = ((DataGridCell)values[0]).DataContext as Common.Model.FxReader;

                        if (values[1] is short)
                        {
                            short param = (short)values[1];
                            // Antenna numbers past the configured count return Visibility.Hidden
                            // whatever the target type.
                            if (param > fxReader.Config.AvailableAntennas.Length) { return System.Windows.Visibility.Hidden; }

                            // The antenna list is zero-based. An antenna number of 0 or a null
                            // context throws here, and the catch returns 1.0.
                            bool connected=fxReader.FxReaderAntennas[param-1].Connected;

                            switch (param)
                            {
                                case 1: var a01 = fxReader.a01; break;
                                case 2: var a02 = fxReader.a02; break;
                                case 3: var a03 = fxReader.a03; break;
                                case 4: var a04 = fxReader.a04; break;
                                case 5: var a05 = fxReader.a05; break;
                                case 6: var a06 = fxReader.a06; break;
                                case 7: var a07 = fxReader.a07; break;
                                case 8: var a08 = fxReader.a08; break;
                            }

                            if (targetType == typeof(double)) { return (connected==true ? 1.0 : 0.5);}

                            // Non-double targets get null once a short antenna number is given.
                            return null;
                        }
                    }
                }
            }
            catch { }

            return 1.0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
