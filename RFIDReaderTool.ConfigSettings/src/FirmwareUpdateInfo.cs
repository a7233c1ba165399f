/*
 * Holds the status flags, progress counters and scanner id for one firmware download as plain
 * settable values with no logic of their own.
 */
namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// Firmware update info properties.
    /// </summary>
    public class FirmwareUpdateInfo
    {        
        #region Properties
        public bool FirmwareDownloadComplete { get; set; }
        public bool FirmwareDownloadAborted { get; set; }
        public bool ScannerReconnected { get; set; }
        public bool ScannerDetached { get; set; }
        public int MaxProgressValue { get; set; }
        public int CurrentProgressValue { get; set; }
        public int CurrentScannerId { get; set; } = 1;
        /// <summary>
        /// Starts at -1, while the other flags and counters start at false or 0 and
        /// CurrentScannerId at 1.
        /// </summary>
        public int FirmwareUpdateState { get; set; } = -1; // Not Initialized
        #endregion
      
    }
}
