/*
 * Wraps a CoreScanner COM object so the tool can open and close the driver, list attached
 * scanners, register for driver events and run a whole firmware update on one scanner. Most public
 * methods build an inArgs XML string, pass it with an opcode to ExecCommand and return the driver
 * status, 0 on success. UpdateFirmwareFile drives the update. It checks the file and the scanner,
 * registers for events and adds a FirmwareUpdateInfo entry keyed by scanner id. It then sends the
 * file and polls that entry until the event handlers mark the download complete, aborted or
 * detached, and finally starts the new firmware and waits for the scanner to attach again. The two
 * COM event handlers and the polling loops share firmwareUpdateInfoList through lock blocks on the
 * static lockObject. OpenScanner has to succeed first, because UpdateFirmwareFile refuses to run
 * while IsOpen is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using RFIDReaderTool.ConfigSettings;
using System.Xml.Linq;
using System.Threading;
using System.Windows.Forms;
using RFIDReaderTool.Common;
using NGSynapseCodec;


namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// Each instance owns its own CoreScanner COM object and event subscriptions, but the static
    /// lockObject is shared with every other instance.
    /// </summary>
    public class CoreScannerWrapper
    {

        #region Enums

        //Error codes maintained by Firmware Update API :
        public enum FirmwareUpdateErrorCode
        {
            /// <summary>
            /// These values sit above the driver status codes 0 to 600 listed in StatusCodes, so
            /// UpdateFirmwareFile can return either kind through one int and GetStatusCodeDetails
            /// can describe both from the same table.
            /// </summary>
            UndefinedError = 10000,
            NoFirmwareFileSpecified = 10001,
            FirmwareFileNotFound = 10002,
            InvalidFirmwareFileType = 10003,
            CoreScannerClosed = 10004,
            NoConnectedScannersFound = 10005,
            NoScannerFoundWithScannerID = 10006,
            FirmwareUpdateAlreadyInProgress = 10007,
            ScannerDetached = 10008,
            FirmwareUpdateAborted = 10009,
            FirmwareUpdateTimeout = 10010,
            FirmwareDownloadFailed = 10011,
            FirmwareRebootReconnectScannerFailed = 10012,
            RegisterForEventsFailed = 10013,
            UnregisterForEventsFailed = 10014,
            FirmwareUpdateMethodException = 10015,
            ScannerModelMismatch = 10016,
            ScannerNotDiscovered = 10017
        };
        #endregion Enums

        #region Private variables
        /// <summary>
        /// Static, so one lock is shared by every CoreScannerWrapper instance. Each lock block in
        /// this class uses it around firmwareUpdateInfoList, whose flags are written by the COM
        /// event handlers and read by the waits in UpdateFirmwareFile.
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Created and subscribed in the constructor; each driver call in this class goes through
        /// this object.
        /// </summary>
        private Interop.CoreScanner.CCoreScanner coreScannerObject;

        //Firmware update timeouts :
        private const long RECONNECT_TIMEOUT_MILLISECONDS = 40000; //Timeout value : firmware update reconnect timeout
        /// <summary>
        /// 3,600,000 ms is 60 minutes × 60 seconds × 1000, so the download wait loop in
        /// UpdateFirmwareFile gives up after one hour. The wait for the scanner to reattach uses
        /// RECONNECT_TIMEOUT_MILLISECONDS, 40,000 ms, instead.
        /// </summary>
        private const long FIRMWARE_UPDATE_COMPETE_TIMEOUT_MILLISECONDS = 3600000; //Timeout value : firmware update competion timeout = 1 hours
        /// <summary>
        /// Set as the reader's status message once the download wait has ended with a completed
        /// download, just before StartNewFirmware is sent.
        /// </summary>
        public const string REBOOTING_MESSAGE = "Rebooting...";

        // Firmware download privileged mode configuration (BIN 09355 9.33):
        private const int FIRMWARE_UPDATE_PRIVILEGED_MODE_PARAM_ID = 20010;
        /// <summary>
        /// Values that SetPrivilegedMode writes into the attribute. ON is written before a
        /// PremiumPlus download, and OFF after an abort, a timeout or a failed StartNewFirmware.
        /// </summary>
        private const int PRIVILEGED_MODE_OFF = 0;
        private const int PRIVILEGED_MODE_ON = 1;

        /// <summary>
        /// Passing this value as the scanner id makes UpdateFirmwareFile pick the first scanner in
        /// the GetScanners XML. That method tests the literal -1 rather than this name, so the two
        /// have to stay equal.
        /// </summary>
        public const int AUTO_SELECT_FIRST_SCANNER_ID = -1;

        //Firmware update info list for scanneres
        private Dictionary<int, FirmwareUpdateInfo> firmwareUpdateInfoList;

        /// <summary>
        /// Raised through LogProgress. During a download CurrentValue is a rounded percentage with
        /// Maximum 100, and a CurrentValue of 0 is sent when the download wait fails and again when
        /// an update completes.
        /// </summary>
        public event ProgressEventHandler OnFirmwareUpdateProgressEvent;
        /// <summary>
        /// Raised by CoreScannerObject_PNPEvent for each attach or detach event whose XML parses,
        /// after the matching update entry has been flagged. The raw event XML is passed on as
        /// Status.
        /// </summary>
        public event PNPEventHandler OnPNPEvent;

        /// <summary>
        /// Each row holds a name, the code as text and a description. GetStatusCodeDetails parses
        /// column 1 to int to find a row and returns column 1 and column 2. Codes 0 to 600 are
        /// driver statuses, 10000 upward mirror FirmwareUpdateErrorCode, and the 20001 upward rows
        /// have no enum in this class.
        /// </summary>
        private static string[,] StatusCodes = new string[,]
        {
            { "SUCCESS", "0", "Generic success" },
            { "LOCKED", "10", "Device is locked by another application." },
            { "ERROR_INVALID_APPHANDLE", "100", "Invalid application handle. Reserved parameter. Value is zero" },
            { "ERROR_COMMLIB_UNAVAILABLE", "101", "Required Comm Lib is unavailable to support the requested Type" },
            { "ERROR_NULL_BUFFER_POINTER", "102", "Null buffer pointer" },
            { "ERROR_INVALID_BUFFER_POINTER", "103", "Invalid buffer pointer" },
            { "ERROR_INCORRECT_BUFFER_SIZE", "104", "Incorrect buffer size" },
            { "ERROR_DUPLICATE_TYPES", "105", "Requested Type IDs are duplicated" },
            { "ERROR_INCORRECT_NUMBER_OF_TYPES", "106", "Incorrect value for number of Types" },
            { "ERROR_INVALID_ARG", "107", "Invalid argument" },
            { "ERROR_INVALID_SCANNERID", "108", "Invalid scanner ID" },
            { "ERROR_INCORRECT_NUMBER_OF_EVENTS", "109","Incorrect value for number of Event IDs" },
            { "ERROR_DUPLICATE_EVENTID", "110", "Event IDs are duplicated" },
            { "ERROR_INVALID_EVENTID", "111", "Invalid value for Event ID" },
            { "ERROR_DEVICE_UNAVAILABLE", "112", "Required device is unavailable" },
            { "ERROR_INVALID_OPCODE", "113", "Op-code is invalid" },
            { "ERROR_INVALID_TYPE", "114", "Invalid value for Type" },
            { "ERROR_ASYNC_NOT_SUPPORTED", "115", "Op-Code does not support asynchronous method" },
            { "ERROR_OPCODE_NOT_SUPPORTED", "116", "Device does not support the Op-Code" },
            { "ERROR_OPERATION_FAILED", "117", "Operation failed in device" },
            { "ERROR_REQUEST_FAILED", "118", "Request failed in CoreScanner" },
            { "ERROR_ALREADY_OPENED", "200", "CoreScanner is already opened" },
            { "ERROR_ALREADY_CLOSED", "201", "CoreScanner is already closed" },
            { "ERROR_CLOSED", "202", "CoreScanner is closed" },
            { "ERROR_INVALID_INXML", "300", "Malformed inXML" },
            { "ERROR_XMLREADER_NOT_CREATED", "301", "XML Reader could not be instantiated" },
            { "ERROR_XMLREADER_INPUT_NOT_SET", "302", "Input for XML Reader could not be set" },
            { "ERROR_XMLREADER_PROPERTY_NOT_SET", "303", "XML Reader property could not be set" },
            { "ERROR_XMLWRITER_NOT_CREATED", "304", "XML Writer could not be instantiated" },
            { "ERROR_XMLWRITER_OUTPUT_NOT_SET", "305", "Output for XML Writer could not be set" },
            { "ERROR_XMLWRITER_PROPERTY_NOT_SET", "306", "XML Writer property could not be set" },
            { "ERROR_XML_ELEMENT_CANT_READ", "307", "Cannot read element from XML input" },
            { "ERROR_XML_INVALID_ARG", "308", "Arguments in in-XML are not valid" },
            { "ERROR_XML_WRITE_FAIL", "309", "Write to XML output string failed" },
            { "ERROR_XML_INXML_EXCEED_LENGTH", "310", "InXML exceed length" },
            { "ERROR_XML_EXCEED_BUFFER_LENGTH", "311", "buffer length for type exceeded" },
            { "ERROR_NULL_POINTER", "400", "Null pointer" },
            { "ERROR_DUPLICATE_CLIENT", "401", "Cannot add a duplicate client" },
            { "ERROR_FW_INVALID_DATFILE", "500", "Invalid firmware file" },
            { "ERROR_FW_UPDATE_FAILED_IN_SCN", "501", "Firmware Update failed in scanner" },
            { "ERROR_FW_READ_FAILED_DATFILE", "502", "Failed to read DAT file" },
            { "ERROR_FW_UPDATE_INPROGRESS", "503", "Firmware Update is in progress (cannot proceed another firmware Update or another command)" },
            { "ERROR_FW_UPDATE_ALREADY_ABORTED", "504", "Firmware update is already aborted" },
            { "ERROR_FW_UPDATE_ABORTED","505", "Firmware update aborted" },
            { "ERROR_FW_SCN_DETTACHED", "506", "Reader disconnected while updating firmware" },
            { "ERROR_FW_SSI_COM_INIT_FAILED", "510", "ERROR_FW_SSI_COM_INIT_FAILED" },
            { "ERROR_FW_SSI_UPDATE_MODE_FAILED", "511", "ERROR_FW_SSI_UPDATE_MODE_FAILED" },
            { "ERROR_FW_SSI_PROG_COMPORT_FAILED", "512", "ERROR_FW_SSI_PROG_COMPORT_FAILED" },
            { "STATUS_FW_SWCOMP_RESIDENT", "600", "The software component is already resident in the scanner" },
            { "UndefinedError", "10000", "Undefined error." },
            { "NoFirmwareFileSpecified", "10001", "No firmware file specified." },
            { "FirmwareFileNotFound", "10002", "Firmware file not found." },
            { "InvalidFirmwareFileType", "10003", "Invalid firmware file type." },
            { "CoreScannerClosed", "10004", "Firmware update error (scanner connection closed)." },
            { "NoConnectedScannersFound", "10005", "No connected readers found." },
            { "NoScannerFoundWithScannerID", "10006", "No reader found with scanner ID." },
            { "FirmwareUpdateAlreadyInProgress", "10007", "Firmware update already in progress." },
            { "ScannerDetached", "10008", "Reader detached." },
            { "FirmwareUpdateAborted", "10009", "Firmware update aborted." },
            { "FirmwareUpdateTimeout", "10010", "Firmware update timeout." },
            { "FirmwareDownloadFailed", "10011", "Firmware download failed." },
            { "FirmwareRebootReconnectScannerFailed", "10012", "After firmware reboot, reconnecting to reader failed." },
            { "RegisterForEventsFailed", "10013", "Firmware update error (registering for events)." },
            { "UnregisterForEventsFailed", "10014", "Firmware update error (unregistering for events)." },
            { "FirmwareUpdateMethodException", "10015", "Firmware update exception occurred." },
            { "ScannerNotDiscovered", "10017", "Error discovering scanner." },

            {"SaveConfigurationFailed", "20001", "Saving configuration file failed."},
            {"ErrorExtractingPlugIn", "20002", "Extracting plug-in."},
            {"FirmwareFileNotFoundInPlugIn", "20003", "Firmware file not found in plug-in."},
            {"FirmwareFileNotFound", "20004", "Firmware file not found."},
            {"FCDATGenerationFailed", "20005", "Configuration DAT generation failed."},
            {"FCDATCombiningFailed", "20006", "Configuration DAT combining failed."},
            {"FCDATCombiningFailed", "20007", "Configuration-DAT preprocessing failed."},
            {"FCDATCombiningFailed", "20008", "Invalid region setting."},
            {"FCDATCombiningFailed", "20009", "Invalid/Mismatching scanner model."},
            {"FCDATCombiningFailed", "20010", "Firmware file specified in invalid format."}
        };

        //SCANNER TYPES
        private const short SCANNER_TYPES_ALL = 1;
        private const short SCANNER_TYPES_SNAPI = 2;
        private const short SCANNER_TYPES_SSI = 3;
        private const short SCANNER_TYPES_RSM = 4;
        private const short SCANNER_TYPES_IMAGING = 5;
        private const short SCANNER_TYPES_IBMHID = 6;
        private const short SCANNER_TYPES_NIXMODB = 7;
        private const short SCANNER_TYPES_HIDKB = 8;
        private const short SCANNER_TYPES_IBMTT = 9;

        private const short SCALE_TYPES_IBM = 10;

        /// <summary>
        /// Length of the scannerTypes array that OpenScanner builds. The count passed to Open is 1,
        /// matching the single element it fills.
        /// </summary>
        private const short TOTAL_SCANNER_TYPES = 10;

        //Status codes
        public const int STATUS_SUCCESS = 0;
        /// <summary>
        /// Returned by the wrappers when an exception is caught before the driver has set a status.
        /// CloseScanner starts from the literal 1, which has the same meaning.
        /// </summary>
        public const int STATUS_FAILED = 1;
        /// <summary>
        /// Same value as the LOCKED row in StatusCodes.
        /// </summary>
        public const int STATUS_LOCKED = 10;

        //PNP Event Types
        private const int SCANNER_ATTACHED = 0;
        /// <summary>
        /// Compared in CoreScannerObject_PNPEvent: attach sets ScannerReconnected and detach sets
        /// ScannerDetached on a tracked update entry. The log label treats any value other than
        /// SCANNER_ATTACHED as a detach.
        /// </summary>
        private const int SCANNER_DETACHED = 1;

        //Firmware updates events
        private const int SCANNER_UF_SESS_START = 11;
        /// <summary>
        /// Event types that the ScanRMD handler switches on; each one stores itself in
        /// FirmwareUpdateState. SCANNER_UF_SESS_END is the only one that sets
        /// FirmwareDownloadComplete to true, and that ends the download wait in UpdateFirmwareFile.
        /// </summary>
        private const int SCANNER_UF_DL_START = 12;
        private const int SCANNER_UF_DL_PROGRESS = 13;
        private const int SCANNER_UF_DL_END = 14;
        private const int SCANNER_UF_SESS_END = 15;
        private const int SCANNER_UF_STATUS = 16;

        /// <summary>
        /// GetScanners sizes its id buffer with the literal 255, which is the same count.
        /// </summary>
        private const int MAX_NUM_DEVICES = 255;

        private const int LED_1_ON = 43;
        private const int LED_2_ON = 45;
        private const int LED_3_ON = 47;

        private const int LED_1_OFF = 42;
        private const int LED_2_OFF = 46;
        private const int LED_3_OFF = 48;

        
        /// <summary>
        /// Opcodes passed as the first argument of ExecCommand. They are grouped by number range,
        /// and each wrapper builds the inXml that its opcode expects.
        /// </summary>
        private const int GET_VERSION = 1000;
        private const int REGISTER_FOR_EVENTS = 1001;
        private const int UNREGISTER_FOR_EVENTS = 1002;

        private const int CLAIM_DEVICE = 1500;
        private const int RELEASE_DEVICE = 1501;

        private const int ABORT_MACROPDF = 2000;
        private const int ABORT_UPDATE_FIRMWARE = 2001;
        private const int DEVICE_AIM_OFF = 2002;
        private const int DEVICE_AIM_ON = 2003;
        private const int FLUSH_MACROPDF = 2005;
        private const int GET_ALL_PARAMETERS = 2006;
        private const int GET_PARAMETERS = 2007;
        private const int DEVICE_GET_SCANNER_CAPABILITIES = 2008;
        private const int DEVICE_LED_OFF = 2009;
        private const int DEVICE_LED_ON = 2010;
        private const int DEVICE_PULL_TRIGGER = 2011;
        private const int DEVICE_RELEASE_TRIGGER = 2012;
        private const int DEVICE_SCAN_DISABLE = 2013;
        private const int DEVICE_SCAN_ENABLE = 2014;
        private const int SET_PARAMETER_DEFAULTS = 2015;
        private const int DEVICE_SET_PARAMETERS = 2016;
        private const int SET_PARAMETER_PERSISTANCE = 2017;
        private const int DEVICE_BEEP_CONTROL = 2018;
        private const int REBOOT_SCANNER = 2019;

        private const int DEVICE_CAPTURE_IMAGE = 3000;
        private const int ABORT_IMAGE_XFER = 3001;

        private const int DEVICE_CAPTURE_BARCODE = 3500;
        private const int DEVICE_CAPTURE_VIDEO = 4000;

        private const int RSM_ATTR_GETALL = 5000;
        private const int RSM_ATTR_GET = 5001;
        private const int RSM_ATTR_GETNEXT = 5002;
        private const int RSM_ATTR_SET = 5004;
        private const int RSM_ATTR_STORE = 5005;
        private const int GET_DEVICE_TOPOLOGY = 5006;
        private const int START_NEW_FIRMWARE = 5014;
        private const int UPDATE_ATTRIB_META_FILE = 5015;
        private const int UPDATE_FIRMWARE = 5016;
        private const int UPDATE_FIRMWARE_FROM_PLUGIN = 5017;
        private const int UPDATE_AUDIO_FILE = 5050;

        private const int SET_ACTION = 6000;

        private const int KEYBOARD_EMULATOR_ENABLE = 6300;
        private const int KEYBOARD_EMULATOR_SET_LOCALE = 6301;
        private const int KEYBOARD_EMULATOR_GET_CONFIG = 6302;

        private const int DEVICE_SET_SERIAL_PORT_SETTINGS = 6101;
        private const int DEVICE_SWITCH_HOST_MODE = 6200;

        //Scale
        private const int SCALE_READ_WEIGHT = 7000;
        private const int SCALE_ZERO_SCALE = 7002;
        private const int SCALE_SYSTEM_RESET = 7015;


        /// <summary>
        /// Only a successful OpenScanner sets this to true, and only a successful CloseScanner sets
        /// it back to false. A failed call leaves the previous value in place.
        /// </summary>
        private bool isOpen;

        #endregion Private variables

        #region Public properties

        public bool IsOpen
        {
            get { return isOpen; }
        }

        #endregion Public properties

        /// <summary>
        /// The dictionary is created before the handlers are subscribed, so a handler never runs
        /// against a null list. The driver itself is not opened until OpenScanner is called.
        /// </summary>
        public CoreScannerWrapper()
        {
            firmwareUpdateInfoList = new Dictionary<int, FirmwareUpdateInfo>();
            coreScannerObject = new Interop.CoreScanner.CCoreScanner();
            coreScannerObject.ScanRMDEvent += new Interop.CoreScanner._ICoreScannerEvents_ScanRMDEventEventHandler(CoreScannerObject_ScanRMDEvent);
            coreScannerObject.PNPEvent += new Interop.CoreScanner._ICoreScannerEvents_PNPEventEventHandler(CoreScannerObject_PNPEvent);
        }

        /// <summary>
        /// Removes every tracked update entry. A running UpdateFirmwareFile wait keeps the flags it
        /// read last, and from then on the event handlers ignore those scanner ids.
        /// </summary>
        public void ClearFirmwareUpdateList()
        {
            firmwareUpdateInfoList.Clear();
        }

        /// <summary>
        /// Opens the driver for all scanner types. Returns 0 on success; otherwise it returns the
        /// driver status, or 1 if an exception was caught before the driver set one. appHandle is
        /// passed straight to Open.
        /// </summary>
        public int OpenScanner(ref int appHandle)
        {

            int statusCode = STATUS_FAILED;

            try
            {
                // The array is sized to TOTAL_SCANNER_TYPES (10), but only element 0 is filled, so
                // the other nine entries stay 0.
                short[] scannerTypes = new short[TOTAL_SCANNER_TYPES];
                //Add device types to array
                scannerTypes[0] = SCANNER_TYPES_ALL;

                //single connect type
                //Scanner types are defined sampleconsole.h as
                //1 = SCANNER_TYPES_ALL
                //2 = SCANNER_TYPES_SNAPI
                //3 = SCANNER_TYPES_SSI
                //4 = SCANNER_TYPES_RSM
                //5 = SCANNER_TYPES_IMAGING
                //6 = SCANNER_TYPES_IBMHID
                //7 = SCANNER_TYPES_NIXMODB
                //8 = SCANNER_TYPES_HIDKB
                //9 = SCANNER_TYPES_IBMTT
                //10 = SCALE_TYPES_IBM

                short numberOfScannerTypes = 1;

                // The numberOfScannerTypes argument tells Open how many entries of scannerTypes to
                // use; with 1, only SCANNER_TYPES_ALL is requested.
                coreScannerObject.Open(appHandle, scannerTypes, numberOfScannerTypes, out statusCode);

                if (statusCode == STATUS_SUCCESS)
                {
                    //Accessing APIs here
                    Log("Open(ALL_SCANNERS)-> Success " + Environment.NewLine);
                    // Only this branch sets isOpen; UpdateFirmwareFile later checks it through
                    // IsOpen before it talks to the driver.
                    isOpen = true;
                    return STATUS_SUCCESS;
                }
                else
                {
                    Log("Open()-> Error : " + GetStatusCodeDetails(statusCode) + Environment.NewLine);
                }

            }
            catch (Exception ex)
            {
                Log("Open()-> Error : " + ex.ToString() + Environment.NewLine);
            }

            return statusCode;

        }


        /// <summary>
        /// Lists the attached scanners. outXml receives the driver's scanner XML, which
        /// UpdateFirmwareFile searches for scanners/scanner/scannerID elements, and numOfScanners
        /// receives the count. Returns 0 on success, otherwise the driver status, or 1 after a
        /// caught exception.
        /// </summary>
        public int GetScanners(ref string outXml, out short numOfScanners)
        {

            // Assigned first, so the out parameter holds 0 even when the driver call throws.
            numOfScanners = 0;
            int statusCode = STATUS_FAILED;
            // Id buffer for the driver to fill. The loop below reads only the first numOfScanners
            // entries.
            int[] scannerIdList = new int[255];

            try
            {
                coreScannerObject.GetScanners(out numOfScanners, scannerIdList, out outXml, out statusCode);


                if (statusCode == STATUS_SUCCESS)
                {
                    Log("GetScanners()->Total Scanners : " + numOfScanners.ToString() + Environment.NewLine);
                    Log("GetScanners()->Scanners IDs List : " + Environment.NewLine);
                    for (int i = 0; i < numOfScanners; i++)
                    {
                        Log("ScannerID : " + scannerIdList[i].ToString() + Environment.NewLine);
                    }

                    Log("GetScanners()->outXML : " + Environment.NewLine + outXml + Environment.NewLine);
                    return STATUS_SUCCESS;
                }
                else
                {
                    Log("GetScanners() Error : " + GetStatusCodeDetails(statusCode) + Environment.NewLine);
                }

            }
            catch (Exception ex)
            {
                Log("GetScanners() Error : " + ex.Message);
            }

            return statusCode;
        }

        /// <summary>
        /// Closes the driver and clears isOpen, but only on success. statusCode starts at 1
        /// (STATUS_FAILED), so a caught exception returns 1.
        /// </summary>
        public int CloseScanner(ref int appHandle)
        {
            int statusCode = 1;

            try
            {
                coreScannerObject.Close(appHandle, out statusCode);
                if (statusCode == STATUS_SUCCESS)
                {
                    Log("Close()-> Success " + Environment.NewLine);
                    isOpen = false;
                    return STATUS_SUCCESS;
                }
                else
                {
                    Log("Close()-> Error : " + GetStatusCodeDetails(statusCode) + Environment.NewLine);
                }

            }
            catch (Exception ex)
            {
                Log("Close()-> Error : " + ex.ToString() + Environment.NewLine);
            }
            return statusCode;

        }

        /// <summary>
        /// Registers for the listed driver event ids with REGISTER_FOR_EVENTS. UpdateFirmwareFile
        /// calls this before it adds its update entry, and stops with RegisterForEventsFailed if
        /// the call fails.
        /// </summary>
        public int RegisterAllForEvents()
        {
            int statusCode = STATUS_FAILED;

            try
            {
                // Comma-separated event ids. The count sent to the driver is derived from this
                // same string, so an edit here keeps both arg-int values consistent.
                string eventTypes = "1,2,4,8,16,32";

                // Drops one trailing comma so that Split does not count an empty item; "1,2,"
                // would otherwise count as 3 ids instead of 2.
                if (eventTypes.EndsWith(","))
                    eventTypes = eventTypes.Substring(0, eventTypes.Length - 1);

                // For "1,2,4,8,16,32", Split returns 6 items, so the first arg-int carries 6.
                int numberOfEvents = eventTypes.Split(',').Length;

                // The count goes in the first arg-int and the comma list itself in the second.
                string inXml = "<inArgs>"
                    + "<cmdArgs>"
                    + "<arg-int>" + numberOfEvents.ToString() + "</arg-int>"
                    + "<arg-int>" + eventTypes + "</arg-int>"
                    + "</cmdArgs>"
                    + "</inArgs>";

                int opcode = REGISTER_FOR_EVENTS;
                string outXML = "";

                coreScannerObject.ExecCommand(opcode, ref inXml, out outXML, out statusCode);

                if (statusCode == STATUS_SUCCESS)
                {
                    Log("RegisterForEvents(): Success" + Environment.NewLine);
                    return STATUS_SUCCESS;
                }
                else
                {
                    Log("RegisterForEvents() Error : " + GetStatusCodeDetails(statusCode) + Environment.NewLine);

                }
            }
            catch (Exception ex)
            {
                Log("RegisterForEvents()-> Error :" + ex.ToString() + Environment.NewLine);
            }

            return statusCode;
        }

        /// <summary>
        /// Uses the same event list and XML as RegisterAllForEvents, but with
        /// UNREGISTER_FOR_EVENTS. UpdateFirmwareFile calls it after removing its entry. A failure
        /// sets UnregisterForEventsFailed, but that code is only returned when the update itself
        /// did not succeed.
        /// </summary>
        public int UnRegisterForAllEvents()
        {

            int statusCode = STATUS_FAILED;

            try
            {

                // Has to list the same ids as RegisterAllForEvents, because both methods derive
                // their count from their own copy of this string.
                string eventTypes = "1,2,4,8,16,32";

                if (eventTypes.EndsWith(","))
                    eventTypes = eventTypes.Substring(0, eventTypes.Length - 1);

                int numberOfEvents = eventTypes.Split(',').Length;

                string inXml = "<inArgs>"
                    + "<cmdArgs>"
                    + "<arg-int>" + numberOfEvents.ToString() + "</arg-int>"
                    + "<arg-int>" + eventTypes + "</arg-int>"
                    + "</cmdArgs>"
                    + "</inArgs>";

                int opcode = UNREGISTER_FOR_EVENTS;
                string outXML = "";

                coreScannerObject.ExecCommand(opcode, ref inXml, out outXML, out statusCode);

                if (statusCode == STATUS_SUCCESS)
                {
                    Log("UnRegisterForEvents(): Success" + Environment.NewLine);
                    return STATUS_SUCCESS;
                }
                else
                {
                    Log("UnRegisterForEvents() Error : " + GetStatusCodeDetails(statusCode) + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                Log("UnRegisterForEvents()-> Error :" + ex.ToString() + Environment.NewLine);
            }

            return statusCode;
        }


        //Updates firmware for given scanner id.
        public int UpdateFirmware(int scannerId, string firmwareFile, bool bulk)
        {
            // Sends UPDATE_FIRMWARE for a .DAT file and returns as soon as the driver accepts the
            // command; progress and completion arrive later as ScanRMD events. Returns 0 on
            // acceptance and the driver status on refusal. It returns 1 when the file does not
            // exist or an exception is caught.
            int statusCode = STATUS_FAILED;
            try
            {
                // A missing file skips the driver call entirely, so statusCode stays 1.
                if (File.Exists(firmwareFile))
                {
                    string updateType;
                    // bulk true sends 2 and bulk false sends 1 as the second cmdArgs value.
                    // UpdateFirmwareFile passes its noBulk variable, which is true, so its calls
                    // send 2.
                    if (bulk)
                        updateType = "<arg-int>2</arg-int>";
                    else
                        updateType = "<arg-int>1</arg-int>";

                    //encode data
                    firmwareFile = firmwareFile.Replace("&", "&#38;");

                    // in xml for RSM devices
                    string inXml = "<inArgs>"
                        + "<scannerID>" + scannerId.ToString() + "</scannerID>"
                        + "<cmdArgs>"
                        + "<arg-string>" + firmwareFile + "</arg-string>"
                        + updateType
                        + "</cmdArgs>"
                        + "</inArgs>";

                    // The path was escaped above because it is embedded in arg-string. An
                    // ampersand in a path such as C:\A&B\fw.dat becomes &#38;, the numeric
                    // character reference that an XML parser turns back into &.
                    int opcode = UPDATE_FIRMWARE;
                    string outXML = "";

                    coreScannerObject.ExecCommand(opcode, ref inXml, out outXML, out statusCode);

                    if (statusCode == STATUS_SUCCESS)
                    {
                        Log("UpdateFirmware call : Success " + Environment.NewLine);
                        return STATUS_SUCCESS;
                    }
                    else
                    {
                        Log("UpdateFirmware call : Error : " + GetStatusCodeDetails(statusCode) + Environment.NewLine);

                    }
                }
                else
                {
                    Log("UpdateFirmware call -> Error :Invalid File : " + firmwareFile + Environment.NewLine);
                }

            }
            catch (Exception ex)
            {
                Log("UpdateFirmware call -> Error :" + ex.ToString() + Environment.NewLine);
            }

            return statusCode;
        }

        // Sets the requested privileged mode on the scanner
        private int SetPrivilegedMode(int scannerId, int modeValue)
        {
            // Writes attribute FIRMWARE_UPDATE_PRIVILEGED_MODE_PARAM_ID through RSM_ATTR_SET, with
            // datatype B and modeValue as the value. Returns 0 or the driver status. There is no
            // try/catch, so an exception reaches the caller; in UpdateFirmwareFile that is the
            // outer catch, which removes the entry and returns FirmwareUpdateMethodException.
            int statusCode = STATUS_FAILED;

            // Set privilege mode (0 = off, 1 = on)
            int opcode = RSM_ATTR_SET;
            string outXML = "";
            // The attrib_list holds exactly one attribute here, the id, datatype and value triple.
            string inXml = "<inArgs>"
                + "<scannerID>" + scannerId.ToString() + "</scannerID>"
                + "<cmdArgs>"
                + "<arg-xml>"
                + "<attrib_list>"
                + "<attribute>"
                + "<id>" + FIRMWARE_UPDATE_PRIVILEGED_MODE_PARAM_ID.ToString() + "</id>"
                + "<datatype>B</datatype>"
                + "<value>" + modeValue.ToString() + "</value>"
                + "</attribute>"
                + "</attrib_list>"
                + "</arg-xml>"
                + "</cmdArgs>"
                + "</inArgs>";

            coreScannerObject.ExecCommand(opcode, ref inXml, out outXML, out statusCode);

            if (statusCode == STATUS_SUCCESS)
            {
                Log("Set firmware update mode: Success " + Environment.NewLine);
                return STATUS_SUCCESS;
            }
            else
            {
                Log("UpdateFirmware: Set firmware update mode failed, error : " + GetStatusCodeDetails(statusCode) + Environment.NewLine);
            }

            return statusCode;
        }

        //Updates firmware for given scanner id.
        public int UpdateFirmwareFromPlugIn(int scannerId, string firmwareFile, bool bulk)
        {
            // Follows the same flow as UpdateFirmware, with the existence check, the bulk flag and
            // the ampersand escaping, but sends UPDATE_FIRMWARE_FROM_PLUGIN. UpdateFirmwareFile
            // routes .SCNPLG files here.
            int statusCode = STATUS_FAILED;
            try
            {
                if (File.Exists(firmwareFile))
                {
                    string updateType;

                    if (bulk)
                        updateType = "<arg-int>2</arg-int>";
                    else
                        updateType = "<arg-int>1</arg-int>";

                    //encode data
                    firmwareFile = firmwareFile.Replace("&", "&#38;");

                    string inXml = "<inArgs>"
                        + "<scannerID>" + scannerId.ToString() + "</scannerID>"
                        + "<cmdArgs>"
                        + "<arg-string>" + firmwareFile + "</arg-string>"
                        + updateType
                        + "</cmdArgs>"
                        + "</inArgs>";

                    int opcode = UPDATE_FIRMWARE_FROM_PLUGIN;
                    string outXML = "";

                    coreScannerObject.ExecCommand(opcode, ref inXml, out outXML, out statusCode);

                    if (statusCode == STATUS_SUCCESS)
                    {
                        Log("UpdateFirmware(): Success " + Environment.NewLine);
                        return STATUS_SUCCESS;
                    }
                    else
                    {
                        Log("UpdateFirmware() Error : " + GetStatusCodeDetails(statusCode) + Environment.NewLine);
                    }
                }
                else
                {
                    Log("UpdateFirmware()-> Error :Invalid File : " + firmwareFile + Environment.NewLine);
                }

            }
            catch (Exception ex)
            {
                Log("UpdateFirmware()-> Error :" + ex.ToString() + Environment.NewLine);
            }

            return statusCode;
        }


        //AbortUpdateFirmware
        public int AbortFirmwareUpdate(int scannerId)
        {
            // Asks the driver to abort a running download. FirmwareDownloadAborted is set on the
            // scanner's entry only when the driver accepts. That ends UpdateFirmwareFile's wait
            // loop on its next poll, and it returns FirmwareUpdateAborted unless the scanner was
            // also flagged as detached.
            int statusCode = STATUS_FAILED;
            try
            {
                string inXml = "<inArgs>"
                    + "<scannerID>" + scannerId.ToString() + "</scannerID>"
                    + "</inArgs>";

                int opcode = ABORT_UPDATE_FIRMWARE;
                string outXML = "";

                coreScannerObject.ExecCommand(opcode, ref inXml, out outXML, out statusCode);

                if (statusCode == STATUS_SUCCESS)
                {
                    // Locked because the wait loop in UpdateFirmwareFile reads this flag under the
                    // same lock. If there is no entry for the id, only the driver command is sent.
                    lock (lockObject)
                    {
                        if (firmwareUpdateInfoList.ContainsKey(scannerId))
                        {
                            firmwareUpdateInfoList[scannerId].FirmwareDownloadAborted = true;
                        }
                    }

                    Log("AbortUpdateFirmware(): Success " + Environment.NewLine);
                    return STATUS_SUCCESS;
                }
                else
                {
                    Log("AbortUpdateFirmware() Error : " + GetStatusCodeDetails(statusCode) + Environment.NewLine);
                }

            }
            catch (Exception ex)
            {
                Log("AbortUpdateFirmware()-> Error : " + ex.ToString() + Environment.NewLine);
            }

            return statusCode;
        }


        //START_NEW_FIRMWARE
        public int StartNewFirmware(int scannerId)
        {

            // Sends START_NEW_FIRMWARE for the scanner. UpdateFirmwareFile calls this only after
            // the download completes, and then waits for the attach event that sets
            // ScannerReconnected.
            int statusCode = STATUS_FAILED;
            try
            {
                string inXml = "<inArgs>"
                    + "<scannerID>" + scannerId.ToString() + "</scannerID>"
                    + "</inArgs>";

                int opcode = START_NEW_FIRMWARE;
                string outXML = "";

                coreScannerObject.ExecCommand(opcode, ref inXml, out outXML, out statusCode);

                if (statusCode == STATUS_SUCCESS)
                {
                    Log("Launch Firmware : StartNewFirmware(): Success " + Environment.NewLine);
                    return STATUS_SUCCESS;
                }
                else
                {
                    Log("Launch Firmware : StartNewFirmware() Error : " + GetStatusCodeDetails(statusCode) + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                Log("Launch Firmware : StartNewFirmware()-> Error : " + ex.ToString() + Environment.NewLine);
            }

            return statusCode;
        }
        #region General functions
        /// <summary>
        /// Handles firmware-update events from the driver: it parses the XML, reads
        /// outArgs/scannerID and changes only an entry that UpdateFirmwareFile has added for that
        /// id. Any parse or lookup failure, such as a missing element or a non-numeric value, is
        /// caught, and the event is dropped.
        /// </summary>
        private void CoreScannerObject_ScanRMDEvent(short eventType, ref string xmlData)
        {
            try
            {

                XDocument eventXML = new XDocument();
                eventXML = XDocument.Parse(xmlData);
                int scannerId = int.Parse(eventXML.Element("outArgs").Element("scannerID").Value);
                int currentScannerId = scannerId;

                // The id is checked once here and again inside each case, because
                // UpdateFirmwareFile can remove the entry between the two lock blocks.
                bool scannerExists;
                lock (lockObject)
                {
                    scannerExists = firmwareUpdateInfoList.ContainsKey(scannerId);
                }

                // Events for scanners with no running update stop here, before any progress is
                // raised.
                if (!scannerExists)
                {
                    return;
                }

                switch (eventType)
                {
                    case SCANNER_UF_SESS_START:
                        // maxcount from sess_start becomes MaxProgressValue, the denominator for
                        // the later DL_PROGRESS percentages.
                        int maxCount = int.Parse(eventXML.Element("outArgs").Element("arg-xml").Element("sess_start").Element("maxcount").Value);
                        lock (lockObject)
                        {
                            if (firmwareUpdateInfoList.ContainsKey(scannerId))
                            {
                                firmwareUpdateInfoList[currentScannerId].MaxProgressValue = maxCount;
                                // A new session clears FirmwareDownloadComplete, so a SESS_END
                                // left over from an earlier session does not count for this one.
                                firmwareUpdateInfoList[currentScannerId].FirmwareDownloadComplete = false;
                                firmwareUpdateInfoList[currentScannerId].FirmwareUpdateState = SCANNER_UF_SESS_START;
                            }
                        }
                        Log("Scanner: [" + currentScannerId.ToString() + "] ScanRMD Event fired - SCANNER_UF_SESS_START Max = " + maxCount.ToString());
                        break;
                    case SCANNER_UF_DL_START:
                        lock (lockObject)
                        {
                            if (firmwareUpdateInfoList.ContainsKey(scannerId))
                            {
                                firmwareUpdateInfoList[currentScannerId].FirmwareDownloadComplete = false;
                                firmwareUpdateInfoList[currentScannerId].FirmwareUpdateState = SCANNER_UF_DL_START;
                            }
                        }
                        Log("Scanner: [" + currentScannerId.ToString() + "] ScanRMD Event fired - SCANNER_UF_DL_START");
                        break;
                    case SCANNER_UF_DL_PROGRESS:
                        // progress is a raw count out of MaxProgressValue, not a percentage. If
                        // the entry has gone, maxValue stays at 100 and the raw count is used as
                        // the percentage.
                        int progressValue = int.Parse(eventXML.Element("outArgs").Element("arg-xml").Element("dl_progress").Element("progress").Value);
                        int maxValue = 100;

                        lock (lockObject)
                        {
                            if (firmwareUpdateInfoList.ContainsKey(scannerId))
                            {
                                firmwareUpdateInfoList[currentScannerId].CurrentProgressValue = progressValue;
                                firmwareUpdateInfoList[currentScannerId].FirmwareUpdateState = SCANNER_UF_DL_PROGRESS;
                                maxValue = firmwareUpdateInfoList[currentScannerId].MaxProgressValue;
                            }
                        }
                        // Example: progress 250 with maxcount 1000 gives 250 / 1000 × 100 = 25,
                        // sent as CurrentValue 25 of Maximum 100. Math.Round rounds halves to
                        // even, so 12.5 becomes 12 and 13.5 becomes 14.
                        int progPercentage = (int)(Math.Round((((float)progressValue / (float)maxValue) * (float)100)));
                        ProgressInfoEventArgs prg = new ProgressInfoEventArgs();
                        prg.ScannerId = currentScannerId;
                        prg.CurrentValue = progPercentage;
                        prg.Maximum = 100;
                        // Raised after the lock is released, so subscribers run without holding
                        // lockObject.
                        LogProgress(prg);
                        break;
                    case SCANNER_UF_DL_END:
                        lock (lockObject)
                        {
                            if (firmwareUpdateInfoList.ContainsKey(scannerId))
                            {
                                firmwareUpdateInfoList[currentScannerId].FirmwareUpdateState = SCANNER_UF_DL_END;
                            }
                        }
                        Log("Scanner: [" + currentScannerId.ToString() + "] ScanRMD Event fired - SCANNER_UF_DL_END");
                        break;
                    case SCANNER_UF_SESS_END:
                        lock (lockObject)
                        {
                            if (firmwareUpdateInfoList.ContainsKey(scannerId))
                            {
                                // Scanner is not detached. So let us assume the firmware file download is complete ...
                                firmwareUpdateInfoList[currentScannerId].FirmwareDownloadComplete = true;
                                // This is the step that ends the download wait:
                                // UpdateFirmwareFile's loop sees FirmwareDownloadComplete as true
                                // on its next poll and moves on to StartNewFirmware.
                                firmwareUpdateInfoList[currentScannerId].FirmwareUpdateState = SCANNER_UF_SESS_END;
                            }
                        }
                        Log("Scanner: [" + currentScannerId.ToString() + "] ScanRMD Event fired - SCANNER_UF_SESS_END");
                        break;
                    case SCANNER_UF_STATUS:
                        // The status text is read from dl_progress/status and only goes to the log
                        // line; the entry records the state alone.
                        string status = eventXML.Element("outArgs").Element("arg-xml").Element("dl_progress").Element("status").Value;
                        lock (lockObject)
                        {
                            if (firmwareUpdateInfoList.ContainsKey(scannerId))
                            {
                                firmwareUpdateInfoList[currentScannerId].FirmwareUpdateState = SCANNER_UF_STATUS;
                            }
                        }
                        Log("Scanner: [" + currentScannerId.ToString() + "] ScanRMD Event fired - SCANNER_UF_STATUS " + status);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the first scanner element of the event and flags a tracked update entry, as
        /// reconnected on attach or as detached on detach. It then raises OnPNPEvent for every
        /// parsed event, tracked or not. If the XML has no scanner element, FirstOrDefault returns
        /// null, the chained Element call throws, and the catch drops the event before OnPNPEvent.
        /// </summary>
        private void CoreScannerObject_PNPEvent(short eventType, ref string xmlData)
        {
            try
            {
                int scannerId = -1;
                // The XML parse runs inside the lock as well; the subscribers are called only
                // after the lock is released.
                lock (lockObject)
                {
                    XDocument eventXML = new XDocument();
                    eventXML = XDocument.Parse(xmlData);
                    scannerId = int.Parse(eventXML.Element("outArgs").Element("arg-xml").Element("scanners").Elements("scanner").FirstOrDefault().Element("scannerID").Value);
                    if (firmwareUpdateInfoList.ContainsKey(scannerId))
                    {
                        if (eventType == SCANNER_ATTACHED)
                        {
                            // ScannerReconnected is the flag that both post-reboot waits in
                            // UpdateFirmwareFile poll for.
                            firmwareUpdateInfoList[scannerId].ScannerReconnected = true;
                        }
                        else if (eventType == SCANNER_DETACHED)
                        {
                            // ScannerDetached ends the download wait loop and makes
                            // UpdateFirmwareFile return ScannerDetached (10008).
                            firmwareUpdateInfoList[scannerId].ScannerDetached = true;
                        }
                    }
                }

                // The delegate is copied to a local, so a subscriber removed between the null
                // check and the call cannot cause a null reference.
                var handler = OnPNPEvent;
                if (handler != null)
                {
                    handler(this, new PNPEventArgs { ScannerId = scannerId, EventType = eventType, Status = xmlData });
                }
                string attached = eventType == SCANNER_ATTACHED ? "[Attached]" : "[Detached]";
                Log("[PNP Event] : Scanner : " + scannerId.ToString() + " " + attached);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Runs a complete update for one scanner and returns 0 on success, a
        /// FirmwareUpdateErrorCode value, or a driver status. obj has to be a FirmwareParamInfo;
        /// the cast sits outside the try, so any other type throws to the caller. Its
        /// FirmwareUpdateReader receives UpdateInProgress, the completion flags and
        /// UpdateStatusMessage as the update moves on. The call blocks, polling for up to an hour
        /// for the download and then for the reboot while Application.DoEvents pumps window
        /// messages.
        /// </summary>
        public int UpdateFirmwareFile(ref object obj)
        {
            FirmwareParamInfo updateParamInfo = (FirmwareParamInfo)obj;
            string firmwareFile = updateParamInfo.FirmwareFile;
            int scannerId = updateParamInfo.ScannerId;
            // Stays UndefinedError (10000) on paths that never set it, for example when
            // GetScanners fails, or when StartNewFirmware fails and unregistering succeeds; that
            // value is returned then.
            FirmwareUpdateErrorCode errCode = FirmwareUpdateErrorCode.UndefinedError;
            // Starts as the requested id and becomes the first listed scanner's id when -1 is
            // passed. The driver calls and dictionary lookups from here on use it, while the log
            // lines still print scannerId.
            int currentScannerId = scannerId;

            try
            {
                int statusCode;
                string scannerListXmlResponse = "";
                short numOfScanners;
                bool frmwUpgradeSucess = false;

                // Four checks run in order: empty path, missing file, extension, then driver open.
                // Each returns its own code before anything is sent to a scanner.
                if (string.IsNullOrEmpty(firmwareFile))
                {
                    Log("Firmware update failed, scanner ID: [" + scannerId.ToString() + "], No firmware file specified");
                    return (int)FirmwareUpdateErrorCode.NoFirmwareFileSpecified;
                }

                if ((!File.Exists(firmwareFile)))
                {
                    Log("Firmware update failed, scanner ID: [" + scannerId.ToString() + "]. Firmware file not found. Path : " + firmwareFile);
                    return (int)FirmwareUpdateErrorCode.FirmwareFileNotFound;
                }

                // Upper-casing makes the comparison case-insensitive, so fw.dat and FW.DAT both
                // give .DAT. Any extension other than .DAT or .SCNPLG returns
                // InvalidFirmwareFileType (10003).
                string fwExtn = Path.GetExtension(firmwareFile).Trim().ToUpper();
                if (fwExtn.ToUpper().Trim() != ".DAT" && fwExtn.ToUpper().Trim() != ".SCNPLG")
                {
                    Log("Firmware update failed, scanner ID: [" + scannerId.ToString() + "]. Invalid firmware file type : " + firmwareFile);
                    return (int)FirmwareUpdateErrorCode.InvalidFirmwareFileType;
                }

                if (!IsOpen)
                {
                    Log("Firmware update failed, scanner ID: [" + scannerId.ToString() + "]. CoreScanner not open.");
                    return (int)FirmwareUpdateErrorCode.CoreScannerClosed;
                }

                statusCode = STATUS_FAILED;
                statusCode = GetScanners(ref scannerListXmlResponse, out numOfScanners);
                // Any status other than 0 skips the whole update body and falls through to return
                // errCode, which is still UndefinedError.
                if (statusCode == 0)
                {
                    if (numOfScanners <= 0)
                    {
                        Log("Firmware update failed, scanner ID: [" + scannerId.ToString() + "], no scanners found.");
                        return (int)FirmwareUpdateErrorCode.NoConnectedScannersFound;
                    }

                    XDocument scannerResponse = new XDocument();
                    scannerResponse = XDocument.Parse(scannerListXmlResponse);

                    //BIN 067240
                    XElement scannerDetails = null;
                    // Example: with scanners 3 and 7 listed, passing -1 picks scanner 3 and sets
                    // currentScannerId to 3. Passing 7 matches the scannerID text "7". Passing 9
                    // matches nothing, and NoScannerFoundWithScannerID (10006) is returned.
                    if (scannerId == -1)
                    {
                        scannerDetails = scannerResponse.Element("scanners").Elements("scanner").ToList().FirstOrDefault();
                        currentScannerId = int.Parse(scannerDetails.Element("scannerID").Value);
                    }
                    else
                    {
                        // Ids are compared as text, so a match needs the XML to hold the plain
                        // decimal form that int.ToString produces.
                        scannerDetails = scannerResponse.Element("scanners").Elements("scanner").ToList().Where(x => x.Element("scannerID").Value == currentScannerId.ToString()).FirstOrDefault();
                    }

                    if (scannerDetails == null)
                    {
                        Log("Firmware update failed, scanner ID: [" + scannerId.ToString() + "], no connected scanner found with scanner ID :  " + currentScannerId.ToString());
                        return (int)FirmwareUpdateErrorCode.NoScannerFoundWithScannerID;
                    }
                    else
                    {
                        Log("Starting firmware download to scanner ID :  " + currentScannerId.ToString());
                        Log("Downloading firmware please wait.");
                    }

                    statusCode = STATUS_FAILED;
                    // Registration comes before the entry is added. If it fails, no entry exists
                    // and the method returns RegisterForEventsFailed (10013).
                    statusCode = RegisterAllForEvents();

                    if (statusCode == STATUS_SUCCESS)
                    {
                        statusCode = STATUS_FAILED;

                        // Passed as the bulk argument, so the firmware command carries 2 in its
                        // second arg-int.
                        bool noBulk = true;

                        // A fresh entry with all four flags false. The ScanRMD and PNP handlers
                        // act on this scanner only once the entry is in firmwareUpdateInfoList.
                        FirmwareUpdateInfo firmwareUpdateInfo = new FirmwareUpdateInfo();

                        firmwareUpdateInfo.CurrentScannerId = currentScannerId;
                        firmwareUpdateInfo.FirmwareDownloadAborted = false;
                        firmwareUpdateInfo.ScannerDetached = false;
                        firmwareUpdateInfo.FirmwareDownloadComplete = false;
                        firmwareUpdateInfo.ScannerReconnected = false;

                        bool scannerExists = false;
                        // ContainsKey and Add share one lock block, so two calls for the same id
                        // cannot both add an entry; the second call sees scannerExists as true.
                        lock (lockObject)
                        {
                            scannerExists = firmwareUpdateInfoList.ContainsKey(currentScannerId);
                            if (!scannerExists)
                            {
                                firmwareUpdateInfoList.Add(currentScannerId, firmwareUpdateInfo);
                            }
                        } //lock

                        // A key that already existed belongs to an update that is still running.
                        // Its entry is left in place; this call only reports that an update is
                        // running.
                        if (scannerExists)
                        {
                            Log("Firmware update for scanner id :" + currentScannerId.ToString() + " already in progress.");
                            return (int)FirmwareUpdateErrorCode.FirmwareUpdateAlreadyInProgress;
                        }

                        // The reader status is set only after the duplicate check, so a rejected
                        // second call leaves the status of the running update untouched.
                        updateParamInfo.FirmwareUpdateReader.UpdateInProgress = true;
                        updateParamInfo.FirmwareUpdateReader.UpdateCompletedWithError = false;
                        updateParamInfo.FirmwareUpdateReader.UpdateCompletedSuccessfully = false;
                        updateParamInfo.FirmwareUpdateReader.UpdateStatusMessage = "Uploading firmware...";

                        // The model comes from the firmware file path passed in. Only PremiumPlus
                        // changes the flow, through the privileged-mode writes before the download
                        // and after a failure.
                        ScannerConfigManager.RFD40Model scannerModel = ScannerConfigManager.GetRFD40DATFileScannerType(firmwareFile);

                        // Only PremiumPlus firmware turns on privileged mode before sending the
                        // file. If that fails, the entry is removed, the status flags are set to
                        // failed and the method returns the driver status.
                        if (scannerModel == ScannerConfigManager.RFD40Model.PremiumPlus)
                        {
                            // Set privilege mode to true before download if the scanner is an PremPlus scanner and if firmware is an PremPlus firmware
                            statusCode = SetPrivilegedMode(currentScannerId, PRIVILEGED_MODE_ON);

                            if (statusCode != STATUS_SUCCESS)
                            {
                                lock (lockObject)
                                {
                                    if (firmwareUpdateInfoList.ContainsKey(currentScannerId))
                                    {
                                        firmwareUpdateInfoList.Remove(currentScannerId);
                                    }
                                }

                                updateParamInfo.FirmwareUpdateReader.UpdateStatusMessage = "Update Failed";
                                updateParamInfo.FirmwareUpdateReader.UpdateCompletedSuccessfully = false;
                                updateParamInfo.FirmwareUpdateReader.UpdateCompletedWithError = true;
                                return statusCode;
                            }

                            // Reset, so the next status comes only from the firmware command
                            // below.
                            statusCode = STATUS_FAILED;
                        }

                        // The extension was already limited to .DAT or .SCNPLG, so exactly one of
                        // these branches runs.
                        if (fwExtn.Trim().ToUpper() == ".DAT")
                        {
                            statusCode = UpdateFirmware(currentScannerId, firmwareFile, noBulk);
                        }
                        else if (fwExtn.Trim().ToUpper() == ".SCNPLG")
                        {
                            statusCode = UpdateFirmwareFromPlugIn(currentScannerId, firmwareFile, noBulk);
                        }

                        // A nonzero status means the driver refused the firmware command. The else
                        // branch below handles that by removing the entry and returning the driver
                        // status.
                        if (statusCode == STATUS_SUCCESS)
                        {
                            //Wait until download is complete or timeout occurs
                            long startTime = DateTime.Now.Ticks;
                            // latestTime holds the elapsed milliseconds. A tick is 100 ns, so
                            // 25,000,000 ticks divided by 10,000 gives 2,500 ms.
                            long latestTime = 0;
                            bool scannerDetached = false;
                            bool firmwareAborted = false;
                            bool firmwareDownloadComplete = false;

                            // The loop ends on whichever comes first: one hour elapsed,
                            // FirmwareDownloadComplete, FirmwareDownloadAborted or
                            // ScannerDetached. latestTime is measured before the sleep, so the
                            // last pass can run about 10 ms past the hour.
                            while ((latestTime < CoreScannerWrapper.FIRMWARE_UPDATE_COMPETE_TIMEOUT_MILLISECONDS)
                                && (!firmwareDownloadComplete)
                                && (!firmwareAborted)
                                && (!scannerDetached)
                                )
                            {
                                latestTime = (DateTime.Now.Ticks - startTime) / 10000L;//Convert to milliseconds
                                Thread.Sleep(10);
                                // Application.DoEvents processes pending window messages, so a
                                // caller on the UI thread keeps its window responsive while this
                                // loop blocks.
                                Application.DoEvents();

                                // The flags are copied under the lock. If the entry has been
                                // removed, the copies keep their last values, and only the timeout
                                // or an earlier flag ends the loop.
                                lock (lockObject)
                                {
                                    if (firmwareUpdateInfoList.ContainsKey(currentScannerId))
                                    {
                                        firmwareDownloadComplete = firmwareUpdateInfoList[currentScannerId].FirmwareDownloadComplete;
                                        firmwareAborted = firmwareUpdateInfoList[currentScannerId].FirmwareDownloadAborted;
                                        scannerDetached = firmwareUpdateInfoList[currentScannerId].ScannerDetached;
                                    }
                                }
                            }

                            //If firmware write complete/aborted/scanner detached : stop the timer
                            if ((!firmwareDownloadComplete) || (firmwareAborted) || (scannerDetached))
                            {
                                // Reached when the download did not complete, or was aborted or
                                // detached. The entry is removed first, so late events for this id
                                // are ignored.
                                lock (lockObject)
                                {
                                    if (firmwareUpdateInfoList.ContainsKey(currentScannerId))
                                    {
                                        firmwareUpdateInfoList.Remove(currentScannerId);
                                    }
                                }

                                // Priority when several flags are set: detached, then aborted,
                                // then timeout. Privileged mode is switched off for PremiumPlus on
                                // an abort or a timeout, but not on a detach.
                                if (scannerDetached)
                                {
                                    Log("Firmware update failed, scanner ID: [" + scannerId.ToString() + "], scanner detached.");
                                    errCode = FirmwareUpdateErrorCode.ScannerDetached;
                                }
                                else if (firmwareAborted)
                                {
                                    Log("Firmware update aborted.");
                                    errCode = FirmwareUpdateErrorCode.FirmwareUpdateAborted;

                                    if (scannerModel == ScannerConfigManager.RFD40Model.PremiumPlus)
                                        SetPrivilegedMode(currentScannerId, PRIVILEGED_MODE_OFF);

                                }
                                else if (!firmwareDownloadComplete)
                                {
                                    Log("Firmware update failed, scanner ID: [" + scannerId.ToString() + "] : timeout.");
                                    if (scannerModel == ScannerConfigManager.RFD40Model.PremiumPlus)
                                        SetPrivilegedMode(currentScannerId, PRIVILEGED_MODE_OFF);

                                    errCode = FirmwareUpdateErrorCode.FirmwareUpdateTimeout;
                                }

                                // A CurrentValue of 0 is sent for the scanner before the failure
                                // is returned.
                                ProgressInfoEventArgs progInfo1 = new ProgressInfoEventArgs();
                                progInfo1.ScannerId = currentScannerId;
                                progInfo1.CurrentValue = 0;
                                LogProgress(progInfo1);

                                updateParamInfo.FirmwareUpdateReader.UpdateStatusMessage = "Update Failed";
                                updateParamInfo.FirmwareUpdateReader.UpdateCompletedSuccessfully = false;
                                updateParamInfo.FirmwareUpdateReader.UpdateCompletedWithError = true;
                                return (int)errCode;
                            }

                            Thread.Sleep(5);

                            // Shown from here until the outcome below replaces it with the final
                            // message.
                            updateParamInfo.FirmwareUpdateReader.UpdateStatusMessage = REBOOTING_MESSAGE;

                            bool reconnectSuccess = false;
                            statusCode = STATUS_FAILED;
                            // After this command succeeds, the code waits for the attach event
                            // that sets ScannerReconnected.
                            statusCode = StartNewFirmware(currentScannerId);

                            if (statusCode == STATUS_SUCCESS)
                            {
                                Log("Start new firmware - Success.");

                                // SSISerialReader selects a fixed wait of up to 40 one-second
                                // polls instead of the RECONNECT_TIMEOUT_MILLISECONDS loop. Either
                                // way the outcome is decided by firmwareDownloadComplete as the
                                // download loop left it.
                                if (updateParamInfo.SSISerialReader)
                                {
                                    int count = 0;
                                    while (!firmwareUpdateInfoList[currentScannerId].ScannerReconnected)
                                    {
                                        // 40 polls at 1000 ms each come to about 40 seconds, the
                                        // same span as RECONNECT_TIMEOUT_MILLISECONDS.
                                        if (count == 40)
                                            break;

                                        Thread.Sleep(1000);
                                        count++;
                                    }
                                    //This call would yield a dummy error message, since the App has already lost connection w/ the Scanner. This is inevitable for SS-SPP Scanners...
                                    try
                                    {
                                        updateParamInfo.FirmwareUpdateReader.Disconnect();
                                    }
                                    catch (Exception)
                                    {

                                    }
                                    // A 3000 ms pause after the disconnect attempt, before the
                                    // outcome is recorded.
                                    Thread.Sleep(3000);
                                    reconnectSuccess = true;
                                    if (firmwareDownloadComplete)
                                    {
                                        ProgressInfoEventArgs progInfo = new ProgressInfoEventArgs();
                                        progInfo.ScannerId = currentScannerId;
                                        progInfo.CurrentValue = 0;
                                        LogProgress(progInfo);

                                        Log("Scanner [" + scannerId.ToString() + "] firmware update successful");
                                        frmwUpgradeSucess = true;
                                        // The serial path reports that the reader can be
                                        // reconnected, where the other path reports Update
                                        // Complete.
                                        updateParamInfo.FirmwareUpdateReader.UpdateStatusMessage = "Reader available for reconnect";
                                        updateParamInfo.FirmwareUpdateReader.UpdateCompletedSuccessfully = true;
                                        updateParamInfo.FirmwareUpdateReader.UpdateCompletedWithError = false;
                                        Log("Reader available for reconnect");
                                    }
                                    else
                                    {
                                        updateParamInfo.FirmwareUpdateReader.UpdateCompletedSuccessfully = false;
                                        updateParamInfo.FirmwareUpdateReader.UpdateCompletedWithError = true;
                                        updateParamInfo.FirmwareUpdateReader.UpdateStatusMessage = "Update Failed";
                                        Log("Scanner [" + scannerId.ToString() + "] Scanner firmware update failed.");

                                        errCode = FirmwareUpdateErrorCode.FirmwareDownloadFailed;
                                    }

                                }
                                else
                                {
                                    // Restarts the clock for the reconnect wait, which lasts at
                                    // most 40,000 ms or until the PNP handler sets
                                    // ScannerReconnected.
                                    startTime = DateTime.Now.Ticks;
                                    latestTime = 0;
                                    while ((latestTime < CoreScannerWrapper.RECONNECT_TIMEOUT_MILLISECONDS) && (!reconnectSuccess))
                                    {
                                        lock (lockObject)
                                        {
                                            if (firmwareUpdateInfoList.ContainsKey(currentScannerId))
                                            {
                                                reconnectSuccess = firmwareUpdateInfoList[currentScannerId].ScannerReconnected;
                                            }
                                        }
                                        latestTime = (DateTime.Now.Ticks - startTime) / 10000L;//Convert to milliseconds
                                        // Sleep(0) gives up the rest of the time slice without a
                                        // fixed delay, so this loop polls far more often than the
                                        // 10 ms download loop does.
                                        Thread.Sleep(0);
                                        Application.DoEvents();
                                    }

                                    // The result comes from firmwareDownloadComplete as the
                                    // download loop left it; reconnectSuccess only decides how
                                    // long the wait above lasted.
                                    if (firmwareDownloadComplete)
                                    {
                                        ProgressInfoEventArgs progInfo = new ProgressInfoEventArgs();
                                        progInfo.ScannerId = currentScannerId;
                                        progInfo.CurrentValue = 0;
                                        LogProgress(progInfo);

                                        Log("Scanner [" + scannerId.ToString() + "] firmware update successful");
                                        frmwUpgradeSucess = true;
                                        updateParamInfo.FirmwareUpdateReader.UpdateStatusMessage = "Update Complete";
                                        updateParamInfo.FirmwareUpdateReader.UpdateCompletedSuccessfully = true;
                                        updateParamInfo.FirmwareUpdateReader.UpdateCompletedWithError = false;
                                    }
                                    else
                                    {
                                        updateParamInfo.FirmwareUpdateReader.UpdateCompletedSuccessfully = false;
                                        updateParamInfo.FirmwareUpdateReader.UpdateCompletedWithError = true;
                                        updateParamInfo.FirmwareUpdateReader.UpdateStatusMessage = "Update Failed";
                                        Log("Scanner [" + scannerId.ToString() + "] Scanner firmware update failed.");

                                        errCode = FirmwareUpdateErrorCode.FirmwareDownloadFailed;
                                    }
                                }
                            }
                            else
                            {
                                // StartNewFirmware failed. PremiumPlus gets privileged mode
                                // switched off, the reader is marked failed, and the method goes
                                // on to remove the entry and unregister. It returns UndefinedError
                                // unless unregistering also fails.
                                if (scannerModel == ScannerConfigManager.RFD40Model.PremiumPlus)
                                    SetPrivilegedMode(currentScannerId, PRIVILEGED_MODE_OFF);

                                updateParamInfo.FirmwareUpdateReader.UpdateStatusMessage = "Update Failed";
                                updateParamInfo.FirmwareUpdateReader.UpdateCompletedSuccessfully = false;
                                updateParamInfo.FirmwareUpdateReader.UpdateCompletedWithError = true;
                                Log("Start new firmware failed.");
                            }

                        }
                        else
                        {
                            // The firmware command was refused. The entry is removed and the
                            // driver status is returned as is, so a caller can pass it to
                            // GetStatusCodeDetails.
                            lock (lockObject)
                            {
                                if (firmwareUpdateInfoList.ContainsKey(currentScannerId))
                                {
                                    firmwareUpdateInfoList.Remove(currentScannerId);
                                }
                            }

                            updateParamInfo.FirmwareUpdateReader.UpdateStatusMessage = "Update Failed";
                            updateParamInfo.FirmwareUpdateReader.UpdateCompletedSuccessfully = false;
                            updateParamInfo.FirmwareUpdateReader.UpdateCompletedWithError = true;
                            Log("Firmware update commmand API call failed scanner ID : [" + scannerId.ToString() + "]");

                            return statusCode;

                        }
                        //BIN 069725
                        lock (lockObject)
                        {
                            // Every path that gets past the firmware command ends up here. The
                            // entry is removed before unregistering, so events that arrive in
                            // between are ignored.
                            if (firmwareUpdateInfoList.ContainsKey(currentScannerId))
                            {
                                firmwareUpdateInfoList.Remove(currentScannerId);
                            }
                        }
                        // A failure here only affects the result when the update did not succeed,
                        // because the success check below returns 0 first.
                        statusCode = UnRegisterForAllEvents();
                        if (statusCode != STATUS_SUCCESS)
                        {
                            Log("Failed : Unregistering for events.");
                            errCode = FirmwareUpdateErrorCode.UnregisterForEventsFailed;
                        }

                    }
                    else
                    {
                        Log("Failed : Registering for events.");
                        errCode = FirmwareUpdateErrorCode.RegisterForEventsFailed;
                    }
                }
                // Success takes precedence over errCode, so an update that succeeded returns 0
                // even when unregistering failed. On the serial path Disconnect is called a second
                // time here; its exceptions are ignored both times.
                if (frmwUpgradeSucess)
                {
                    // This happens in case of SSI-SPP SERIAL Port Readers such as RTMC, RFD8500
                    try
                    {
                        updateParamInfo.FirmwareUpdateReader.Disconnect();
                    }
                    catch (Exception)
                    {

                    }
                    return STATUS_SUCCESS;
                }

                return (int)errCode;
            }
            catch (Exception)
            {
                //BIN 069725
                lock (lockObject)
                {
                    // Any exception inside the try, including one from SetPrivilegedMode or from a
                    // missing XML element, removes the entry and returns
                    // FirmwareUpdateMethodException (10015). The reader's status fields keep
                    // whatever values they had.
                    if (firmwareUpdateInfoList.ContainsKey(currentScannerId))
                    {
                        firmwareUpdateInfoList.Remove(currentScannerId);
                    }
                }
                return (int)FirmwareUpdateErrorCode.FirmwareUpdateMethodException;
            }
        }

        /// <summary>
        /// Raises OnFirmwareUpdateProgressEvent on the calling thread, which is the ScanRMD
        /// handler's thread during a download; with no subscribers, nothing is raised.
        /// </summary>
        private void LogProgress(ProgressInfoEventArgs prg)
        {
            var handler = OnFirmwareUpdateProgressEvent;
            if (handler != null)
            {
                handler(this, prg);
            }
        }

        private void Log(string message)
        {
        }

        #endregion

        /// <summary>
        /// Example: 108 returns "108   - Invalid scanner ID", 0 returns "0 SUCCESS", -1 returns
        /// "Invalid Command.", and 999, which matches no row, returns "Undefined status code :
        /// 999".
        /// </summary>
        public static string GetStatusCodeDetails(int statusCode)
        {
            try
            {
                // Handled before the scan, and formatted with the row's name rather than its
                // description.
                if (statusCode == STATUS_SUCCESS)
                    return statusCode.ToString() + " " + StatusCodes[0, 0];

                if (statusCode == -1)
                    return "Invalid Command.";

                // GetLongLength(0) is the row count. The scan is linear, and the first row whose
                // code column parses to statusCode supplies the text.
                for (int i = 0; i < StatusCodes.GetLongLength(0); i++)
                {
                    if (Int32.Parse(StatusCodes[i, 1]) == statusCode)
                    {
                        return StatusCodes[i, 1] + "   - " + StatusCodes[i, 2];
                    }
                }
            }
            catch (Exception)
            {

            }
            return "Undefined status code : " + statusCode.ToString();
        }

        /// <summary>
        /// Signature for OnFirmwareUpdateProgressEvent subscribers; sender is the wrapper that
        /// raised the event.
        /// </summary>
        public delegate void ProgressEventHandler(object sender, ProgressInfoEventArgs e);

        /// <summary>
        /// Signature for OnPNPEvent subscribers; the arguments carry the scanner id, the event type
        /// and the raw event XML.
        /// </summary>
        public delegate void PNPEventHandler(object sender, PNPEventArgs e);
    }
}
