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

    /// <summary>
    /// Results of CoreScannerManager. SUCCESS and FAILURE are the driver's STATUS_SUCCESS and
    /// STATUS_FAILED; the others are CoreScannerWrapper.FirmwareUpdateErrorCode values, so
    /// GetStatusCodeDetails can describe them.
    /// </summary>
    public enum ScannerApiError
    {
        SUCCESS = CoreScannerWrapper.STATUS_SUCCESS,
        FAILURE = CoreScannerWrapper.STATUS_FAILED,
        DEVICE_NOT_FOUND = (int)CoreScannerWrapper.FirmwareUpdateErrorCode.NoConnectedScannersFound,
        FW_SCANNER_NOT_FOUND = (int)CoreScannerWrapper.FirmwareUpdateErrorCode.NoScannerFoundWithScannerID,
        WARN_FIRMWARE_CANCELLED = (int)CoreScannerWrapper.FirmwareUpdateErrorCode.FirmwareUpdateAborted
    }

    /// <summary>
    /// Plug-in attribute IDs read by SynapseDataParser.
    /// </summary>
    public enum PIAttributeID
    {
        EAS_DATA = (int)ParamID.SynapseBuffer,
        ADV_HOST_SERIAL = (int)ParamID.HostType
    }
}

namespace RFIDReaderTool.ConfigSettings.Helpers
{
    /// <summary>
    /// Result of a configuration load (DAT generation and firmware update); Success is 0 like the
    /// scanner status codes.
    /// </summary>
    public enum FirmwareupdateRcode
    {
        Success = 0,
        Failure = 1
    }
}
