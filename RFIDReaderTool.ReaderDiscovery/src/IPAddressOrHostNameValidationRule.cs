using System;
using System.Linq;
using System.Windows.Controls;

namespace RFIDReaderTool.ReaderDiscovery
{
    public class IPAddressOrHostNameValidationRule : ValidationRule
    {
        private const string NOTVALIDIPADDREESORHOSTNAME = "Not a valid IP Address";

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string ip = value as string;
            if (ip == null)
                return new ValidationResult(true, NOTVALIDIPADDREESORHOSTNAME);

            bool bValid = true;
            try
            {
                if (ip != null)
                {
                    // Text starting with "com" and longer than three characters is treated as a port
                    // name; everything after the first three characters must be digits, so "COM12"
                    // passes and "COMx" fails.
                    if (ip.ToLower().StartsWith("com", StringComparison.Ordinal) && ip.Length > 3)
                    {
                        if (IsNumeric(ip.Substring(3, (ip.Length - 3))))
                        {
                            bValid = true;
                        }
                        else
                        {
                            bValid = false;
                        }
                    }
                    else if (!string.IsNullOrEmpty(ip))
                    {
                        // The full-address rule applies only when the manual connection device
                        // type is "RFD40&90"; any other type accepts any non-empty text.
                        if (RFIDReaderTool.ReaderDiscovery.ViewModel.ViewModelStaticWrapper.readerDisocveryViewModel.ManualConnectionDeviceType == "RFD40&90")
                        {
                            bValid = ValidateIP(ip);
                        }
                        
                        else 
                        {
                                bValid = true;
                        }
                           
                    }
                    else
                    {
                        bValid = false;
                    }
                }
                return new ValidationResult(bValid, NOTVALIDIPADDREESORHOSTNAME);
            }
            catch (Exception)
            {
                // Any exception while validating is reported as invalid.
                return new ValidationResult(false, NOTVALIDIPADDREESORHOSTNAME);
            }
        }

        private bool IsNumeric(string value)
        {
            // char.IsNumber also accepts non-ASCII numeric characters, not only 0-9.
            return value.All(char.IsNumber);
        }

        private bool ValidateIP(string ipString)
        {
            if (string.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            if (!System.Net.IPAddress.TryParse(ipString, out System.Net.IPAddress ipAddress))
            {
                return false;
            }

            // IPv6 text also parses, so this keeps only IPv4.
            if (ipAddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
            {
                return false;
            }

            if (ipString.Split('.').Length < 4)
            {
                return false;
            }

            return true;
        }
    }
}
