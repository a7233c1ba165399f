namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Names of the notifications raised through PropertyChanged. READ_NOTIFY and STATUS_NOTIFY
    /// are the names the readers raise for tag reports and status events.
    /// </summary>
    public static class NotificationType
    {
        public const string MESSAGE_REFRESH = "MESSAGE_REFRESH";
        public const string SCANNER_BARCODE_EVENT = "SCANNER_BARCODE_EVENT";
        public const string SCAN_START = "SCAN_START";
        public const string SCAN_STOP = "SCAN_STOP";
        public const string READ_NOTIFY = "READ_NOTIFY";
        public const string STATUS_NOTIFY = "STATUS_NOTIFY";
    }
}
