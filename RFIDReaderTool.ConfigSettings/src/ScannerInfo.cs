/*
 * Groups one scanner's integer ID with six descriptive strings; being a struct, assignment copies
 * all seven fields.
 */
namespace RFIDReaderTool.ConfigSettings
{
    public struct ScannerInfo
    {
        public int ScannerID;

        public string ModelNumber;

        public string Serial;

        public string ScannerType;

        public string GUID;

        public string Firmware;

        public string DoM;
    }
}
