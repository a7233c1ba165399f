using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// One scanner as the scanner service lists it. The text values are never null: a new or
    /// cleared scanner holds empty strings.
    /// </summary>
    public class Scanner
    {
        public string SCANNERTYPE { get; set; }
        public string SCANNERID { get; set; }
        public string SERIALNO { get; set; }
        public string GUID { get; set; }
        public string MODELNO { get; set; }
        public string SCANNERMNFDATE { get; set; }
        public string SCANNERFIRMWARE { get; set; }
        public string PORT { get; set; }
        public ReaderCommunicationMode CommunicationMode { get; set; }

        public Scanner()
        {
            ClearValues();
        }

        public void ClearValues()
        {
            SCANNERTYPE = "";
            SCANNERID = "";
            SERIALNO = "";
            GUID = "";
            MODELNO = "";
            SCANNERMNFDATE = "";
            SCANNERFIRMWARE = "";
            PORT = "";
        }
    }
}
