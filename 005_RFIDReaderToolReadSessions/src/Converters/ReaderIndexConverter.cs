using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RFIDReaderTool.Common.Model;
namespace RFIDReaderTool.ReadSessions.Converters
{
    /// <summary>
    /// Produces the 1-based display number for a list, grid or combo item; unknown containers get
    /// "0".
    /// </summary>
    public class ReaderIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int index = 0;
            try
            {
                if (value.GetType() == typeof(ListViewItem))
                {
                    var item = value as ListViewItem;
                    ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(item);
                    // Disconnected readers get no number and do not consume one.
                    if(!(item.DataContext as IReader).IsConnected)
                    {
                        return "";
                    }
                    // ListView numbers come from a static running counter, not the item position,
                    // so they depend on the order containers are converted.
                    readerCount++;
                    return readerCount.ToString();
                }
                else if (value.GetType() == typeof(DataGridRow))
                {
                    var item = value as DataGridRow;
                    ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(item);
                    var itemsDG = itemsControl as DataGrid;
                    // Grid and combo items use their container position, so index 0 shows as "1".
                    index = itemsDG.ItemContainerGenerator.IndexFromContainer(item);
                    index = index + 1;
                }
                else if (value.GetType() == typeof(ComboBoxItem))
                {
                    var item = value as ComboBoxItem;
                    ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(item);
                    var itemsCB = itemsControl as ComboBox;
                    index = itemsCB.ItemContainerGenerator.IndexFromContainer(item);
                    index = index + 1;
                }
            }
            catch
            {

            }
            return index.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        /// <summary>
        /// Static, so every instance shares the counter and each new instance resets it to zero.
        /// </summary>
        private static int readerCount;
        public  ReaderIndexConverter() 
        {
            readerCount = 0;
        }
    }
}
