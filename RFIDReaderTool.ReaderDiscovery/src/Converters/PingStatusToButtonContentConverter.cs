using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace RFIDReaderTool.ReaderDiscovery.Converters
{
    /// <summary>
    /// To get the button content according to the value
    /// </summary>
    public class PingStatusToButtonContentConverter : IValueConverter
    {
        #region Methods
        /// <summary>
        /// To get the button content according to the value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool IsIPvalid = false;
            // The same check as in PingStatusButtonIsEnableConverter. Serial port entries give
            // false, and a null value throws.
            if (value.ToString().ToUpper().StartsWith("COM"))
            {
                return false;
            }

            // IsIPvalid is always false here, so the result is whatever ValidateIPv4 returns.
            if (!IsIPvalid)
            {
                IsIPvalid = ValidateIPv4(value.ToString().ToUpper());
                return IsIPvalid;
            }
            else
                return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter,

        CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// To check the given ip is valid or not
        /// </summary>
        /// <param name="ipString"></param>
        /// <returns></returns>
        bool ValidateIPv4(string ipString)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(ipString))
                {
                    return false;
                }

                string[] splitValues = ipString.Split('.');
                if (splitValues.Length != 4)
                {
                    return false;
                }

                byte tempForParsing;

                // A first octet of 0 is refused. A non-numeric first part throws inside the try
                // and yields false.
                if (System.Convert.ToInt32(splitValues[0]) == 0)
                    return false;
                else
                    return splitValues.All(r => byte.TryParse(r, out tempForParsing));
            }
            catch
            {
                return false;
            }
        } 
        #endregion
    }
}
