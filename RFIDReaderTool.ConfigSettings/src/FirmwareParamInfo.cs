/*
 * Describes one firmware update job: the firmware file, the target scanner ID, and the status code
 * stored after the run, plus the wrapper that performs the update.
 */
using RFIDReaderTool.Common.Model;

namespace RFIDReaderTool.ConfigSettings
{
    public class FirmwareParamInfo
    {
        string firmwareFile = "";
        int scannerId = -1;
        /// <summary>
        /// Stays -1 until an update run stores a driver result or a cancel or not-found code.
        /// </summary>
        public int StatusResult { get; set; } = -1;

        public FirmwareParamInfo(string fwFile, int fwScannerId)
        {
            this.firmwareFile = fwFile;
            this.scannerId = fwScannerId;
        }

        public string FirmwareFile
        {
            get { return firmwareFile; }
            set { firmwareFile = value; }
        }

        public int ScannerId
        {
            get { return scannerId; }
            set { scannerId = value; }
        }

        /// <summary>
        /// Assigned by the update manager just before the job's task starts, and used again to
        /// abort it.
        /// </summary>
        public CoreScannerWrapper CoreScannerObj
        {
            get;
            set;
        }

        public IReader FirmwareUpdateReader { get; set; }

        public bool SSISerialReader { get; set; }
    }
}
