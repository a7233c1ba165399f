namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// Error codes for building firmware configuration files. They start at 20001, so they can be
    /// told apart from other result codes.
    /// </summary>
    enum GenerateFCDATErrorCode : int
    {
        SaveConfigurationFailed                = 20001,	// Saving configuration to a PLg file failed
        ErrorExtractingPlugIn                  = 20002,	// Extracting a PLg file failed
        FirmwareFileNotFoundInPlugIn           = 20003,	// The firmware file is not found in the PLg file
        FirmwareFileNotFound                   = 20004,     // The firmware file is not found
        FCDATGenerationFailed                  = 20005,     // NGSynapseCodec failed to generate FCDAT file for device configuration
        FCDATCombiningFailed                   = 20006,     // NGSynapseCodec failed to combine device configuration FCDAT(s) with FW image
        FCDATPreprocessingFailed               = 20007,     // FCDAT preprocessing failed
        FCDATInvalidRegionSetting              = 20008,     // Invalid region setting was detected in a scanner
        FCDATInvalidScannerModel               = 20009,     // Invalid scanner model detected in a scanner
        FCDATFirmwareFileInvalidFormat         = 20010,     // FCDAT transforming failed, format of a firmware file is not correct

    }
}
