using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace RFIDReaderTool.ReaderDiscovery.Converters
{
    /// <summary>
    /// To get the ping status button IsEnable value
    /// </summary>
    public class PingStatusButtonIsEnableConverter : IValueConverter
    {
        #region Methods
        /// <summary>
        /// To get the ping status button IsEnable value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool IsIPvalid = false;
            // Serial port entries such as "COM3" never enable the ping button; a null value throws
            // here.
            if (value.ToString().ToUpper().StartsWith("COM"))
            {
                return false;
            }

            // IsIPvalid is always false at this point, so the result is always that of
            // ValidateIPv4.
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

                // A first octet of 0 is refused. A non-numeric first part makes ToInt32 throw, and
                // the catch turns that into false.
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
