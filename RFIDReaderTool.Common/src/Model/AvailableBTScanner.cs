/*
 * Plain data holder pairing a Bluetooth address and friendly name with a COM port.
 */
namespace RFIDReaderTool.Common.Model
{
   public class AvailableBTScanner
    {
        public string BTAddress;

        public string FriendlyName;

        public  string Comport ;
    }
}
