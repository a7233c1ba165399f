namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// Start and End bracket the main groups, so the groups after End fall outside any Start-to-End
    /// range.
    /// </summary>
    public enum ParamGroup
    {

        Start,
        NameNotes,
            CommunicationSettings,
            Symbologies,
            AdvancedDataFormatting,
            ImageSettings,
            BluetoothSettings,
            General,
            OtherSettings,
            FirmwareList,
            SupportedScannerModes,
        End,

        DLParsing,
        ScanToneDetails,
        FlexiScript,
        RFID
    }

    public enum PLUGIN_BATCH_MODE
    {
        DISABLE,
        AUTO,
        ENABLE
    }

    /// <summary>
    /// The numeric values are explicit; 1 is not used.
    /// </summary>
    public enum PLUGIN_SL_FLAG
    {
        SL_FLAG_ASSERTED = 3,
        SL_FLAG_DEASSERTED = 2,
        SL_ALL = 0
    }
}
