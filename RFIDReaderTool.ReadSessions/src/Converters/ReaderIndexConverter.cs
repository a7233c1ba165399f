/*
 * Turns an item container into the 1-based number shown beside it. ListView items count only
 * connected readers up to their position, and disconnected ones get an empty string. DataGrid rows
 * and ComboBox items use their position plus one. Other container types, a null value or an
 * exception before counting yield "0".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RFIDReaderTool.Common.Model;
namespace RFIDReaderTool.ReadSessions.Converters
{
    public class ReaderIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int index = 0;
            try
            {
                // Exact type comparison, so subclasses of these containers fall through to "0".
                if (value.GetType() == typeof(ListViewItem))
                {
                    var item = value as ListViewItem;
                    ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(item);
                    // Example: with items connected, disconnected, connected, the third item
                    // counts two connected readers and shows "2", while the second shows nothing.
                    if(!(item.DataContext as IReader).IsConnected)
                    {
                        return "";
                    }
                    // ListView numbers count the connected readers up to and including this item,
                    // so they follow the item position.
                    int position = itemsControl.ItemContainerGenerator.IndexFromContainer(item);
                    for (int i = 0; i <= position; i++)
                    {
                        var reader = itemsControl.Items[i] as IReader;
                        if (reader != null && reader.IsConnected)
                        {
                            index++;
                        }
                    }
                    return index.ToString();
                }
                else if (value.GetType() == typeof(DataGridRow))
                {
                    var item = value as DataGridRow;
                    ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(item);
                    var itemsDG = itemsControl as DataGrid;
                    // IndexFromContainer returns -1 for a container the grid did not generate,
                    // which becomes "0" after the increment.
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
            // If an exception occurs inside the ListView counting loop, the partial count reached
            // so far is returned.
            return index.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
