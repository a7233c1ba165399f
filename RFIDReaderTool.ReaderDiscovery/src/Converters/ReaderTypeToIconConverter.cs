/*
 * Maps a reader type value to a Canvas icon. It appends -ICON to the value's string form and looks
 * that key up in a dictionary reloaded from LocalResources.xaml on each call. Conversion only goes
 * one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RFIDReaderTool.ReaderDiscovery.Converters
{
    /// <summary>
    /// For getting ReaderIcon
    /// </summary>
    public class ReaderTypeToIconConverter : IValueConverter
    {
        #region DataMembers

        /// <summary>
        /// Reassigned on every Convert call rather than cached.
        /// </summary>
        ResourceDictionary resourceDictionary;

        #endregion

        #region Methods

        /// <summary>
        /// For Converting Reader type To Icon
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


            if (resourceDictionary != null && value != null)
            {
                // The key is ToString plus -ICON, so a value printing as ABC looks up ABC-ICON; a
                // non-Canvas resource gives null.
                return resourceDictionary[value.ToString() + "-ICON"] as Canvas;
            }
            // Reached only for a null value.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter,

        CultureInfo culture)
        {
            // Only one-way binding is supported.
            throw new NotSupportedException();
        }
        #endregion
    }
}
