/*
 * Turns a reader's antenna list into a Canvas icon for binding. The sorted ids of the connected
 * antennas and the total antenna count form a resource key. That key is looked up in a dictionary
 * loaded from LocalResources.xaml on every call. Conversion only goes one way.
 */
using RFIDReaderTool.ReaderDiscovery.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RFIDReaderTool.ReaderDiscovery.Converters
{
    /// <summary>
    /// For getting IconCanvas by using NumberOfAntennas
    /// </summary>
    public class NumberOfAntennasToIconsConverter : IValueConverter
    {
        #region DataMembers

        /// <summary>
        /// Replaced by a fresh dictionary on each Convert call, so no state carries over between
        /// conversions.
        /// </summary>
        ResourceDictionary resourceDictionary;

        #endregion
        #region Methods

        /// <summary>
        /// For getting IconCanvas by using NumberOfAntennas
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            #region Initialize

            resourceDictionary = new ResourceDictionary();
            //For LocalResources
            resourceDictionary.Source = new Uri("/RFIDReaderTool.ReaderDiscovery;component/LocalResources.xaml", UriKind.RelativeOrAbsolute);

            #endregion
            // A direct cast: a null value stays null and reaches the null return, but a value of
            // any other type than List<AntennaInfo> throws.
            List<AntennaInfo> connectedAntennas = (List<AntennaInfo>)value;
            StringBuilder sbTemp = new StringBuilder();
            string iconKeyName = string.Empty;
            List<int> connectedAntennaIds = new List<int>();

            // Example: antennas 1 and 2 connected out of four give the key 4_1-2-ICON, and none
            // connected give 4_0-ICON. The leading number counts all antennas, not only the
            // connected ones.
            if (resourceDictionary != null && value != null && connectedAntennas != null)
            {
                foreach (var antenna in connectedAntennas.Where(x => x.IsConnected == true))
                {
                    connectedAntennaIds.Add(antenna.Id);
                }
                if (connectedAntennaIds.Any())
                {
                    // Sorting makes the key independent of list order, so ids 2,1 and 1,2 pick the
                    // same icon.
                    connectedAntennaIds.Sort();
                    foreach (var antennaId in connectedAntennaIds)
                    {
                        // Each id gets a trailing dash, so the key ends in -ICON with no extra
                        // separator.
                        sbTemp.Append(antennaId + "-");
                    }
                    if (sbTemp.Length > 0)
                        iconKeyName = connectedAntennas.Count + "_" + sbTemp + "ICON";
                }
                else
                {
                    iconKeyName = connectedAntennas.Count + "_" + "0-ICON";
                }
                // The as cast yields null when the stored resource is not a Canvas.
                return resourceDictionary[iconKeyName.Trim()] as Canvas;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter,

        CultureInfo culture)
        {
            // Binding back from an icon to antennas is not supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
