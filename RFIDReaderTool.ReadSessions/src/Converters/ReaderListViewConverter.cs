/*
 * Picks the background brush for an antenna column cell. The cell's DataView is matched to a
 * connected reader through its table's first row. The antenna's configured colour is used when the
 * antenna is connected or has data, and antennas disabled for reads get the same colour with a
 * fixed low alpha. Empty tables, unmatched or disconnected readers, numbers past 8 or past the
 * configured count, and any exception give a transparent brush.
 */
using RFIDReaderTool.ReadSessions.View;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using RFIDReaderTool.Common.Model;
using ControlsEx = RFIDReaderTool.Controls.MessageBoxEx;


namespace RFIDReaderTool.ReadSessions.Converters
{
    class ReaderListViewConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Default result, returned on every path that does not reach the colour lookup.
            var RGBResult = (SolidColorBrush)new BrushConverter().ConvertFromString("Transparent");

            try
            {
                if (values.Length >= 2)
                {
                    if (values[0] as DataGridCell is DataGridCell && values[0] as DataGridCell is DataGridCell)
                    {
                        Common.Model.IReader fxReader = null;
                        DataView dv = null;
                        DataRow dr = null;
                        if (((DataGridCell)values[0]).DataContext is DataView) { dv = ((DataGridCell)values[0]).DataContext as DataView; }
                        if (dv != null)
                        {
                            if (dv.Table.Rows.Count == 0)
                            {
                                return RGBResult;
                            }
                            dr = dv.Table.Rows[0];
                            // ConnectedReaders is not null-checked here, so a null list throws
                            // into the catch and the result stays transparent.
                            fxReader = Common.Globals.ConnectedReaders.FirstOrDefault(p => p.FriendlyName == (string)dr["FriendlyName"] || p.IP == (string)dr["IP"]);
                        }

                        if (fxReader == null || fxReader.IsConnected == false)
                        {
                            return RGBResult;
                        }

                        if (values[1] is short)
                        {
                            short param = (short)values[1];
                            if (param > 8 || param > fxReader.Config.AvailableAntennas.Length) { return Brushes.Transparent; }

                            // Colour written as hex and padded on the right to 8 digits for
                            // #AARRGGBB. For example, 0xFF8000 gives "FF8000" and then "FF800000",
                            // so the leading two digits become alpha. AntennaColorID is indexed by
                            // the antenna number itself, while FxReaderAntennas below uses param -
                            // 1.
                            var hex = fxReader.AntennaColorID[param].ToString("X2").PadRight(8,'0');
                            if(!fxReader.AntennaEnableForReads[param])
                            {
                                //semi-transparent colour for antennas disabled for reads
                                hex = "44" + hex.Substring(2);
                            }

                            bool connected = true;
                            // Antennas beyond the antenna list count as connected.
                            if (param <= fxReader.FxReaderAntennas.Length)
                            {
                                connected = fxReader.FxReaderAntennas[param-1].Connected;
                            }
                            bool isdata=false;

                            switch(param)
                            {
                                case 1: isdata = ((uint)dr["a01"] != 0); break;
                                case 2: isdata = ((uint)dr["a02"] != 0); break;
                                case 3: isdata = ((uint)dr["a03"] != 0); break;
                                case 4: isdata = ((uint)dr["a04"] != 0); break;
                                case 5: isdata = ((uint)dr["a05"] != 0); break;
                                case 6: isdata = ((uint)dr["a06"] != 0); break;
                                case 7: isdata = ((uint)dr["a07"] != 0); break;
                                case 8: isdata = ((uint)dr["a08"] != 0); break;
                            }

                            // An antenna with a nonzero a0N value keeps its colour even when
                            // disconnected. Otherwise a disconnected antenna goes transparent.
                            RGBResult = ((connected || isdata) ? (SolidColorBrush)new BrushConverter().ConvertFromString("#" + hex) : Brushes.Transparent);
                        }
                    }
                }
            }
            catch { }
            return RGBResult;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
