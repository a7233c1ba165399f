/*
 * Holds the identifiers passed to the native DAT merge, each with a preset default value.
 */
namespace RFIDReaderTool.ConfigSettings
{
    public class DatInfo
    {
        public string ECLevel { get; set; } = "0000";
        public string PIDValue { get; set; } = "1900";
        public string TLRN { get; set; } = "CAAECS00-001-R07";
    }
}
