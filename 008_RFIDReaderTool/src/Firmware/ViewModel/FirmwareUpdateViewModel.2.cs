using System;
using System.Diagnostics;
using System.Net;

namespace RFIDReaderTool.Firmware.ViewModel
{
    public partial class FirmwareUpdateViewModel
    {
        /// <summary>
        /// Opens the web page of the reader whose IP is the command parameter. The address is
        /// probed over https; https is kept when the probe succeeds or fails on the certificate,
        /// and any other failure falls back to http.
        /// </summary>
        private void OpenReaderWebPageAction(object commandParameter)
        {
            string address = "https://" + commandParameter;
            try
            {
                using (WebClient client = new WebClient())
                    client.OpenRead(address).Close();
            }
            catch (Exception ex)
            {
                if (!ex.Message.Contains("SSL") && !ex.Message.Contains("trust"))
                    address = "http://" + commandParameter;
            }
            Process.Start(address);
        }
    }
}
