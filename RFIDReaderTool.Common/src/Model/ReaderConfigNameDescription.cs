/*
 * Holds the identifying labels of a saved reader configuration: serial number, reader ID, name,
 * description and communication mode.
 */
using Symbol.RFID.SDK.Domain.Reader;
using System;
using System.Xml.Serialization;

namespace RFIDReaderTool.Common.Model
{
    [Serializable()]
    public class ReaderConfigNameDescription
    {
        public string SerialNumber { get; set; }
        public string ReaderID { get; set; }
        public string ConfigName { get; set; }
        public string ConfigDescription { get; set; }
        public ReaderCommunicationMode CommunicationMode { get; set; }
    }
}
