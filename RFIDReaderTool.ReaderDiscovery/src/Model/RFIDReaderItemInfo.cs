/*
 * Holds one discovered reader's identity, address and connection details as plain settable
 * properties with no logic. Reader links the item to the SDK's IRfidReader object.
 */
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.ReaderDiscovery.Model
{
    public class RFIDReaderItemInfo
    {
        public string FriendlyName { get; set; }
        public string BluetoothAddress { get; set; }
        public string ComPortNumber { get; set; }
        public ReaderCommunicationMode CommunicationMode { get; set; }
        public ReaderStatus Status { get; set; }
        public IRfidReader Reader { get; set; }
        public string SerialNum { get; set; }
        public string Model { get; set; }
        public string FirmwareVersion { get; set; }
        public string MfgDate { get; set; }
        public string HostAddress { get; set; }
        public string PortNumber { get; set; }
    }
}
