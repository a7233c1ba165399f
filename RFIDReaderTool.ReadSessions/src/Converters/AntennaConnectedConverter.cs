/*
 * Derives, for one antenna column of a data grid, whether a cell is shown and how opaque it is. A
 * binding supplies the grid cell and a short antenna number. The cell's DataView is matched to a
 * connected reader through its table's first row. The reader's antenna state and that row's
 * per-antenna count columns then decide the result. Only Visibility and double targets get
 * computed answers, and any exception is swallowed so the shown defaults at the end are returned.
 */
using System;
using System.Windows;
using System.Data;
using System.Windows.Controls;
using System.Windows.Data;
using RFIDReaderTool.Common;
using System.Linq;

namespace RFIDReaderTool.ReadSessions.Converters
{
    class AntennaConnectedConverter: IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (values.Length >= 2)
                {
                    if (values[0] as DataGridCell is DataGridCell)
                    {
                        Common.Model.IReader fxReader = null;
                        DataView dv = null;
                        DataRow dr = null;
                        // Only a DataView context is read. Any other context leaves the view, row
                        // and reader null, which leads to the hidden or half-opacity branch below.
                        if (((DataGridCell)values[0]).DataContext is DataView) { dv = ((DataGridCell)values[0]).DataContext as DataView; }
                        if (dv != null)
                        {
                            // An empty table leaves no reader row to match, so the antenna is
                            // hidden or dimmed to 0.5. For other target types the next line throws
                            // and the catch returns the defaults.
                            if (dv.Table.Rows.Count == 0)
                            {
                                if (targetType == typeof(Visibility)) { return System.Windows.Visibility.Hidden; }
                                else if (targetType == typeof(double)) { return 0.5; }
                            }
                            // Takes the first row of the underlying table, not of the view's
                            // sorted or filtered rows, as the reader's identity.
                            dr = dv.Table.Rows[0];
                            if(Globals.ConnectedReaders != null && dr.ItemArray.Length > 0)
                            {
                                // Matches on either FriendlyName or IP, so the first connected
                                // reader sharing either value wins. A column that is not a string
                                // makes the cast throw into the catch.
                                fxReader = Globals.ConnectedReaders.FirstOrDefault(p => p.FriendlyName == (string)dr["FriendlyName"] || p.IP == (string)dr["IP"]);
                            }
                        }

                        if (fxReader == null || fxReader.IsConnected == false)
                        {
                            if (targetType == typeof(Visibility)) { return System.Windows.Visibility.Hidden; }
                            else if (targetType == typeof(double)) { return 0.5; }
                        }

                        if (values[1] is short)
                        {
                            short param = (short)values[1];
                            // Antenna numbers past the reader's configured antenna count get full
                            // opacity, and every non-double target gets Hidden.
                            if (param > fxReader.Config.AvailableAntennas.Length)
                            { if (targetType == typeof(double)) { return 1.0; } else { return System.Windows.Visibility.Hidden; } }

                            // Defaults to connected when the antenna number is beyond the reader's
                            // antenna list. The list is zero-based, hence param - 1.
                            bool connected = true;
                            if (param <= fxReader.FxReaderAntennas.Length)
                            {
                                connected = fxReader.FxReaderAntennas[param - 1].Connected;
                            }
                            bool isdata = false;
                            if (dr.ItemArray.Length > 0)
                            {
                                // Columns a01 to a08 are read as uint, and a nonzero value marks
                                // that the antenna has data. Numbers outside 1 to 8 leave isdata
                                // false, and a column holding another type throws into the catch.
                                switch (param)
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
                            }

                            // Visibility keeps an antenna with data visible even if it is
                            // disconnected, while opacity looks only at the connection. For
                            // example, a disconnected antenna with data is visible but drawn at
                            // 0.5.
                            if (targetType == typeof(Visibility)) { return ((connected || isdata) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden); }
                            else if (targetType == typeof(double)) { return (connected==true ? 1.0 : 0.5); }
                        }
                    }
                }
            }
            catch { }
            // Reached on too few values, a non-cell first value, a non-short antenna number, an
            // unsupported target type or any exception.
            if (targetType == typeof(double)) { return 1.0; }
            return System.Windows.Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
