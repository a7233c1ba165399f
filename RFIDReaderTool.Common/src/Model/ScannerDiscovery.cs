/*
 * Static service around one CoreScanner COM object. It opens the object for all scanner types,
 * registers for six event masks, and loads the attached scanners into a fixed 255-slot table.
 * Plug-and-play events then keep that table current. DiscoveredScanners drives the cycle: the
 * first call opens and queries, and each later call closes, reopens and queries again. The shared
 * state is Scanners, with m_nTotalScanners counting its live entries at the front; m_bSuccessOpen
 * gating registration and queries; and connectString choosing the next discovery mode. Commands go
 * through ExecCmd as XML argument strings, and failures surface through the StatusMessage event or
 * the log.
 */
using RFIDReaderTool.Common.Model;
using Symbol.RFID.SDK.Domain.Reader;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security;

namespace RFIDReaderTool.Common.Model
{
    public static class ScannerDiscovery
    {
        /// <summary>
        /// Length of the selection, packed type and per-type count arrays; in m_arSelectedTypes,
        /// index i stands for type code i + 1, as GetSelectedScannerTypes maps it.
        /// </summary>
        public const short TOTAL_SCANNER_TYPES = 14;
        //Used Scanner Types for Selection
        private static short[] m_arScannerTypes;

        //Type Selection flag array - By default all are not selected
        private static bool[] m_arSelectedTypes ;

        //Number Of Type Selected
        private static short m_nNumberOfTypes;

        //Number of Scanner Count
        private static int[] m_nArTotalScannersInType;

        /// <summary>
        /// Every slot holds a Scanner object from the static constructor on; only the first
        /// m_nTotalScanners slots describe attached scanners, and the PnP handler keeps those
        /// packed at the front by shifting on detach.
        /// </summary>
        public static Scanner[] Scanners;
        /// <summary>
        /// Keyed by port, with the serial number as the value. GetScanners marks a scanner as
        /// Bluetooth only when both the serial and the port match.
        /// </summary>
        public static Dictionary<string, string> BTScannersPort = new Dictionary<string, string>();
        private static XmlReader m_xml;
        /// <summary>
        /// Type codes written into m_arScannerTypes and passed to CCoreScanner.Open;
        /// FilterScannerList selects only SCANNER_TYPES_ALL.
        /// </summary>
        public const short SCANNER_TYPES_ALL = 1;
        public const short SCANNER_TYPES_SNAPI = 2;
        public const short SCANNER_TYPES_SSI = 3;
        public const short SCANNER_TYPES_RSM = 4;
        public const short SCANNER_TYPES_IMAGING = 5;
        public const short SCANNER_TYPES_IBMHID = 6;
        public const short SCANNER_TYPES_NIXMODB = 7;
        public const short SCANNER_TYPES_HIDKB = 8;
        public const short SCANNER_TYPES_IBMTT = 9;
        public const short SCALE_TYPES_IBM = 10;
        public const short SCALE_TYPES_SSI_BT = 11;

        // used for RMD nodes
        public const short CAMERA_TYPES_UVC = 14;

        public const int DEVICE_PULL_TRIGGER = 2011;
        public const int DEVICE_RELEASE_TRIGGER = 2012;

        //Event Masks for event Notification
        public const int SUBSCRIBE_BARCODE = 0x0001;    // Event Mask for barcode events
        public const int SUBSCRIBE_IMAGE = 0x0002;      // Event Mask for Image data
        public const int SUBSCRIBE_VIDEO = 0x0004;      // Event Mask for video data
        public const int SUBSCRIBE_RMD = 0x0008;        // Event Mask for binary data
        public const int SUBSCRIBE_PNP = 0x0010;        // Event Mask for device arrival / removal
        public const int SUBSCRIBE_OTHER = 0x0020;      // Event Mask for other unclassified events

        /// <summary>
        /// True only between a successful Open and a successful Close; Connect() returns early
        /// while it is set, and registerForEvents and GetScanners act only when it is set.
        /// </summary>
        public static bool m_bSuccessOpen = false;


        //Title string
        public const string APP_TITLE = "Scanner Multi-Interface Test Utility";

        //Button Lable
        public const string STR_OPEN = "Start";
        public const string STR_CLOSE = "Stop";
        public const string STR_REFRESH = "Rediscover Scanners";
        public const string STR_FIND = "Discover Scanners";

        //Number of Scanner Events
        public const int NUM_SCANNER_EVENTS = 6;

        //Command codes
        public const int CLAIM_DEVICE = 1500;

        //Command Execution Return Status
        public const int STATUS_FALSE = 1;
        /// <summary>
        /// Sizes both the Scanners table and the ID buffer handed to CCoreScanner.GetScanners.
        /// </summary>
        public const int MAX_NUM_DEVICES = 255;
        /// <summary>
        /// Open, Close and GetScanners must report STATUS_SUCCESS before any state changes.
        /// STATUS_FALSE (1) also serves as the not-found marker in the PnP handler and as the
        /// index-to-type offset in GetSelectedScannerTypes.
        /// </summary>
        public const int STATUS_SUCCESS = 0;
        public const int STATUS_LOCKED = 10;
        public const int ERROR_CDC_SCANNERS_NOT_FOUND = 150;
        public const int ERROR_UNABLE_TO_OPEN_CDC_COM_PORT = 151;

        public static List<string> claimlist = new List<string>();

        //List of SCANNER_TYPES
        public const int ST_NOT_APP = 0;
        public const int ST_CODE_39 = 1;
        public const int ST_CODABAR = 2;
        public const int ST_CODE_128 = 3;
        public const int ST_D2OF5 = 4;
        public const int ST_IATA = 5;
        public const int ST_I2OF5 = 6;
        public const int ST_CODE93 = 7;
        public const int ST_UPCA = 8;
        public const int ST_UPCE0 = 9;
        public const int ST_EAN8 = 10;
        public const int ST_EAN13 = 11;
        public const int ST_CODE11 = 12;
        public const int ST_CODE49 = 13;
        public const int ST_MSI = 14;
        public const int ST_EAN128 = 15;
        public const int ST_UPCE1 = 16;
        public const int ST_PDF417 = 17;
        public const int ST_CODE16K = 18;
        public const int ST_C39FULL = 19;
        public const int ST_UPCD = 20;
        public const int ST_TRIOPTIC = 21;
        public const int ST_BOOKLAND = 22;
        public const int ST_UPCA_W_CODE128 = 23;
        public const int ST_JAN13_W_CODE128 = 0x78;
        public const int ST_NW7 = 24;
        public const int ST_ISBT128 = 25;
        public const int ST_MICRO_PDF = 26;
        public const int ST_DATAMATRIX = 27;
        public const int ST_QR_CODE = 28;
        public const int ST_MICRO_PDF_CCA = 29;
        public const int ST_POSTNET_US = 30;
        public const int ST_PLANET_CODE = 31;
        public const int ST_CODE_32 = 32;
        public const int ST_ISBT128_CON = 33;
        public const int ST_JAPAN_POSTAL = 34;
        public const int ST_AUS_POSTAL = 35;
        public const int ST_DUTCH_POSTAL = 36;
        public const int ST_MAXICODE = 37;
        public const int ST_CANADIN_POSTAL = 38;
        public const int ST_UK_POSTAL = 39;
        public const int ST_MACRO_PDF = 40;
        public const int ST_MACRO_QR_CODE = 41;
        public const int ST_MICRO_QR_CODE = 44;
        public const int ST_AZTEC = 45;
        public const int ST_AZTEC_RUNE = 46;
        public const int ST_DISTANCE = 47;
        public const int ST_GS1_DATABAR = 48;
        public const int ST_GS1_DATABAR_LIMITED = 49;
        public const int ST_GS1_DATABAR_EXPANDED = 50;
        public const int ST_PARAMETER = 51;
        public const int ST_USPS_4CB = 52;
        public const int ST_UPU_FICS_POSTAL = 53;
        public const int ST_ISSN = 54;
        public const int ST_SCANLET = 55;
        public const int ST_CUECODE = 56;
        public const int ST_MATRIX2OF5 = 57;
        public const int ST_UPCA_2 = 72;
        public const int ST_UPCE0_2 = 73;
        public const int ST_EAN8_2 = 74;
        public const int ST_EAN13_2 = 75;
        public const int ST_UPCE1_2 = 80;
        public const int ST_CCA_EAN128 = 81;
        public const int ST_CCA_EAN13 = 82;
        public const int ST_CCA_EAN8 = 83;
        public const int ST_CCA_RSS_EXPANDED = 84;
        public const int ST_CCA_RSS_LIMITED = 85;
        public const int ST_CCA_RSS14 = 86;
        public const int ST_CCA_UPCA = 87;
        public const int ST_CCA_UPCE = 88;
        public const int ST_CCC_EAN128 = 89;
        public const int ST_TLC39 = 90;
        public const int ST_CCB_EAN128 = 97;
        public const int ST_CCB_EAN13 = 98;
        public const int ST_CCB_EAN8 = 99;
        public const int ST_CCB_RSS_EXPANDED = 100;
        public const int ST_CCB_RSS_LIMITED = 101;
        public const int ST_CCB_RSS14 = 102;
        public const int ST_CCB_UPCA = 103;
        public const int ST_CCB_UPCE = 104;
        public const int ST_SIGNATURE_CAPTURE = 105;
        public const int ST_MOA = 106;
        public const int ST_PDF417_PARAMETER = 112;
        public const int ST_CHINESE2OF5 = 114;
        public const int ST_KOREAN_3_OF_5 = 115;
        public const int ST_DATAMATRIX_PARAM = 116;
        public const int ST_CODE_Z = 117;
        public const int ST_UPCA_5 = 136;
        public const int ST_UPCE0_5 = 137;
        public const int ST_EAN8_5 = 138;
        public const int ST_EAN13_5 = 139;
        public const int ST_UPCE1_5 = 144;
        public const int ST_MACRO_MICRO_PDF = 154;
        public const int ST_OCRB = 160;
        public const int ST_OCRA = 161;
        public const int ST_PARSED_DRIVER_LICENSE = 177;
        public const int ST_PARSED_UID = 178;
        public const int ST_PARSED_NDC = 179;
        public const int ST_DATABAR_COUPON = 180;
        public const int ST_PARSED_XML = 182;
        public const int ST_HAN_XIN_CODE = 183;
        public const int ST_CALIBRATION = 192;
        public const int ST_GS1_DATAMATRIX = 193;
        public const int ST_GS1_QR = 194;
        public const int BT_MAINMARK = 195;
        public const int BT_DOTCODE = 196;
        public const int BT_GRID_MATRIX = 200;
        public const int BT_UDI_CODE = 204;
        public const int ST_EPC_RAW = 224;

        /// <summary>
        /// The one CCoreScanner shared by every method, created and wired once in the static
        /// constructor.
        /// </summary>
        private static Interop.CoreScanner.CCoreScanner m_pCoreScanner = null;
        /// <summary>
        /// Number of live entries at the front of Scanners; GetScanners and a successful Disconnect
        /// set it to 0 or to the queried count, and PnP attach and detach raise and lower it.
        /// </summary>
        private static int m_nTotalScanners = 0;

        //event codes
        private const int SCANNER_ATTACHED = 0;
        /// <summary>
        /// eventType values tested in M_pCoreScanner_PNPEvent.
        /// </summary>
        private const int SCANNER_DETTACHED = 1;

        /// <summary>
        /// Next discovery mode for DiscoveredScanners: empty or STR_FIND opens the service,
        /// STR_REFRESH closes and reopens it; Connect(String) moves it between the two.
        /// </summary>
        private static String connectString = "";
        /// <summary>
        /// Taken by GetScanners for its whole rebuild, so two concurrent calls rebuild the table
        /// one after the other.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Opcode registerForEvents sends to subscribe to the SUBSCRIBE_ masks.
        /// </summary>
        private const int REGISTER_FOR_EVENTS = 1001;

        /// <summary>
        /// BarcodeEvent and ScanRMDEvent relay the CoreScanner events with the same eventType and
        /// data string.
        /// </summary>
        public static event Interop.CoreScanner._ICoreScannerEvents_BarcodeEventEventHandler BarcodeEvent;
        public static event Interop.CoreScanner._ICoreScannerEvents_ScanRMDEventEventHandler ScanRMDEvent;
        /// <summary>
        /// The two attach events come from the PnP handler with the Scanner as sender and its ID as
        /// argument; StatusMessage carries DisplayResult text with a null sender.
        /// </summary>
        public static event EventHandler<string> ScannerDiattachedEvent;
        public static event EventHandler<string> ScannerAttachedEvent;
        public static event EventHandler<string> StatusMessage;

        /// <summary>
        /// Creates the scanner service object, the type and scanner tables (every scanner slot
        /// holds an empty Scanner) and attaches the service's event handlers.
        /// </summary>
        static ScannerDiscovery()
        {
            m_arScannerTypes = new short[TOTAL_SCANNER_TYPES];
            m_arSelectedTypes = new bool[TOTAL_SCANNER_TYPES];
            m_nArTotalScannersInType = new int[TOTAL_SCANNER_TYPES];
            Scanners = new Scanner[MAX_NUM_DEVICES];
            for (int i = 0; i < MAX_NUM_DEVICES; i++)
                Scanners[i] = new Scanner();
            m_xml = new XmlReader();
            // No code detaches these handlers, so they stay on this one object across every
            // Disconnect and Connect cycle.
            m_pCoreScanner = new Interop.CoreScanner.CCoreScanner();
            m_pCoreScanner.PNPEvent += M_pCoreScanner_PNPEvent;
            m_pCoreScanner.ScanRMDEvent += M_pCoreScanner_ScanRMDEvent;
            m_pCoreScanner.BarcodeEvent += M_pCoreScanner_BarcodeEvent;
            m_pCoreScanner.CommandResponseEvent += M_pCoreScanner_CommandResponseEvent;
            m_pCoreScanner.ScannerNotificationEvent += M_pCoreScanner_ScannerNotificationEvent;
        }


        /// <summary>
        /// Merges one plug-and-play notification into the Scanners table. The data string is parsed
        /// into Scanner objects plus a status string, and each object is applied only for an attach
        /// that comes with status "1" or a detach with status "0". Any exception ends the whole
        /// event silently.
        /// </summary>
        private static void M_pCoreScanner_PNPEvent(short eventType, ref string ppnpData)
        {
            try
            {
                Scanner[] scanners;
                string status;
                XmlReader.ReadXmlString_AttachDetachMulti(ppnpData, out scanners, out status);

                // Logging sits in its own try so a failure there cannot stop the table update; the
                // length check keeps scanners[0] from being read on an empty result.
                try
                {
                    if (scanners.Length > 0)
                    {
                        Globals.Log("M_pCoreScanner_PNPEvent Received:--------------------------" + scanners[0].PORT + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff"));
                    }
                }
                catch { }
                foreach (Scanner s in scanners)
                {
                    if (s != null)
                    {
                        // IDs are trimmed here and compared trimmed and upper-cased below, so "
                        // ab" and "AB" count as the same scanner.
                        if ((s.SCANNERID != null) && (s.SCANNERID != ""))
                        {
                            s.SCANNERID = s.SCANNERID.Trim();
                        }
                        if ((eventType == SCANNER_ATTACHED) && (status.Equals("1")) ||
                            (SCANNER_DETTACHED == eventType) && (status.Equals("0")))
                        {
                            // Ends as STATUS_FALSE (1) when the table is empty or no live entry
                            // matched, and as 2 on a match.
                            int bFind = 0;
                            if (m_nTotalScanners == 0)
                                bFind = STATUS_FALSE;
                            // Only the live prefix is searched; each pass resets bFind to
                            // STATUS_FALSE, so a loop that finishes without a match leaves it at
                            // 1.
                            for (int index = 0; index < m_nTotalScanners; index++)
                            {
                                bFind = STATUS_FALSE;
                                Scanner compare = (Scanner)Scanners.GetValue(index);
                                if ((compare != null) && (compare.SCANNERID != null) && (compare.SCANNERID != ""))
                                {
                                    compare.SCANNERID = compare.SCANNERID.Trim();
                                }
                                if (compare.SCANNERID.ToUpper().Trim() == s.SCANNERID.ToUpper().Trim())
                                {
                                    bFind = 2;
                                    if (SCANNER_ATTACHED == eventType)
                                    {
                                        // An attach of a known ID puts the new object in the old
                                        // slot; the count is unchanged.
                                        Scanners.SetValue(s, index);
                                        ScannerAttachedEvent?.Invoke(s, s.SCANNERID);
                                    }
                                    else if (SCANNER_DETTACHED == eventType)
                                    {
                                        Globals.Log("SCANNER_DETTACHED---_PNPEvent Received:--------------------------" + scanners[0].PORT + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff"));

                                        // Subscribers receive the old entry before ClearValues
                                        // wipes it.
                                        ScannerDiattachedEvent?.Invoke(compare, compare.SCANNERID.Trim());
                                        compare.ClearValues();
                                        // Later entries shift down one and the cleared object is
                                        // parked at the last live index. Example: count 3 holding
                                        // A, B, C, and B detaches at index 1. i = 1 copies C into
                                        // slot 1, i = 2 stores the cleared B in slot 2, and the
                                        // count drops to 2, leaving A, C live.
                                        if (index < m_nTotalScanners - 1)
                                        {
                                            for (int i = index; i < m_nTotalScanners; i++)
                                            {
                                                if (i == m_nTotalScanners - 1)
                                                    Scanners.SetValue(compare, i);
                                                else
                                                {
                                                    Scanner move = (Scanner)Scanners.GetValue(i + 1);
                                                    Scanners.SetValue(move, i);
                                                }
                                            }
                                        }
                                        else
                                            Scanners.SetValue(compare, index);

                                        m_nTotalScanners--;
                                    }
                                    // Only the first matching entry is updated.
                                    break;
                                }

                            }
                            // An attached ID not in the table is appended at the count and
                            // announced; a detach of such an ID changes nothing. SetValue throws
                            // when no slot is free, and the outer catch then drops the event.
                            if (STATUS_FALSE == bFind && SCANNER_ATTACHED == eventType)
                            {
                                Scanners.SetValue(s, m_nTotalScanners);
                                m_nTotalScanners++;
                                ScannerAttachedEvent?.Invoke(s, s.SCANNERID);

                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sends opcode 7040 with empty arguments through ExecCmd and hands the reply XML to
        /// ReadXmlString_GetAvailableScanners, which fills the new list; the returned status is not
        /// checked first.
        /// </summary>
        public static List<AvailableBTScanner> GetAvailableScanners()
        {
            List<AvailableBTScanner> availableScannerList = new List<AvailableBTScanner>();
            String inXML = "<inArgs></inArgs>";
            int opCode = 7040;
            String outXML = "";
            int status = STATUS_FALSE;

            ExecCmd(opCode, ref inXML, out outXML, out status, false);
            // Success
            XmlReader.ReadXmlString_GetAvailableScanners(outXML, availableScannerList);
            return availableScannerList;
        }
        /// <summary>
        /// The port name is upper-cased and XML-escaped, so a character such as &amp; becomes
        /// &amp;amp; inside arg-string. A null comport throws before any command is sent. Returns
        /// ExecCmd's status, STATUS_SUCCESS (0) on success.
        /// </summary>
        public static int ConnectScannerOverComPort(string comport)
        {
            int status = STATUS_FALSE;
            string inXML = "<inArgs><cmdArgs><arg-string>" + SecurityElement.Escape(comport.ToUpper()) + "</arg-string></cmdArgs></inArgs>";
            int opCode = 7017;
            string outXML = "";
            ExecCmd(opCode, ref inXML, out outXML, out status, false);
            return status;
        }
        /// <summary>
        /// Sends the trimmed, escaped address as arg-string and the port as arg-int text with
        /// opcode 7020, and returns ExecCmd's status unchanged; both arguments must be non-null
        /// because Trim is called on them.
        /// </summary>
        public static int ConnectScannerOverIP(string IP, string port)
        {
            Globals.Log("ConnectScannerOverIP Connect start:---------------------------" + IP + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff"));
            int status = STATUS_FALSE;
            string inXML = "<inArgs><cmdArgs><arg-string>" + SecurityElement.Escape(IP.Trim()) + "</arg-string><arg-int>" + SecurityElement.Escape(port.Trim()) + "</arg-int></cmdArgs></inArgs>";
            int opCode = 7020;
            string outXML = "";
            ExecCmd(opCode, ref inXML, out outXML, out status, false);
            return status;
        }
        /// <summary>
        /// Passes RMD data on to ScanRMDEvent; with no subscribers the null-conditional call does
        /// nothing.
        /// </summary>
        private static void M_pCoreScanner_ScanRMDEvent(short eventType, ref string prmdData)
        {
            ScanRMDEvent?.Invoke(eventType, ref prmdData);
        }
        /// <summary>
        /// Attached in the static constructor; scanner notifications and, below, command responses
        /// are received and discarded.
        /// </summary>
        private static void M_pCoreScanner_ScannerNotificationEvent(short notificationType, ref string pScannerData)
        {
        }
        private static void M_pCoreScanner_CommandResponseEvent(short status, ref string prspData)
        {
        }
        /// <summary>
        /// Passes eventType and scan data to BarcodeEvent unchanged; with no subscribers nothing
        /// happens.
        /// </summary>
        private static void M_pCoreScanner_BarcodeEvent(short eventType, ref string pscanData)
        {
            BarcodeEvent?.Invoke(eventType, ref pscanData);
        }
        /// <summary>
        /// Zeroes the first NUM_SCANNER_EVENTS (6) entries of the per-type count array, which has
        /// TOTAL_SCANNER_TYPES (14) entries; called after a successful Close.
        /// </summary>
        private static void InitScannersCount()
        {
            for (int i = 0; i < NUM_SCANNER_EVENTS; i++)
                m_nArTotalScannersInType[i] = 0;
        }
        /// <summary>
        /// The order matters. The type selection must exist before Connect opens the service. Event
        /// registration needs the open flag that Connect sets, and GetScanners queries only while
        /// the service is open.
        /// </summary>
        private static void performGetScanner(string connectString)
        {
            FilterScannerList();
            Connect(connectString);
            registerForEvents();
            GetScanners();
        }
        public static int getTotalNumOfScanners()
        {
            return m_nTotalScanners;
        }
        /// <summary>
        /// Method to get the connected scanners
        /// </summary>
        /// <returns></returns>
        public static Scanner[] getConnectedScanners()
        {
            // Copies the live prefix into a new array holding the same Scanner objects; returns
            // null, not an empty array, when the count is 0.
            Scanner[] tempScanners = null;
            if (m_nTotalScanners > 0)
            {
                tempScanners = new Scanner[m_nTotalScanners];
                for (int i = 0; i < m_nTotalScanners; i++)
                {
                    tempScanners[i] = Scanners[i];
                }
            }
            return tempScanners;
        }
        /// <summary>
        /// Method to get the latest scanner ID, after autorecovery
        /// </summary>
        /// <param name="serialNum"></param>
        /// <param name="scannerID"></param>
        /// <returns></returns>
        public static string GetLatestScannerID(string serialNum, string scannerID)
        {
            string scanID = scannerID;
            if (Scanners != null && Scanners.Length > 0)
            {
                // Searches every slot, not just the live prefix, by trimmed upper-case serial, and
                // the first slot with that serial decides; if it has no ID, or no slot matches,
                // the passed-in scannerID is returned.
                Scanner foundScanner = Scanners.FirstOrDefault(s => s.SERIALNO.Trim().ToUpper() == serialNum.Trim().ToUpper());
                if (foundScanner != null && (foundScanner.SCANNERID != null) && (foundScanner.SCANNERID != ""))
                {
                    scanID = foundScanner.SCANNERID;
                }
            }
            return scanID;
        }
        /// <summary>
        /// Discovery entry point. The first call (connectString empty) opens the service; once it
        /// is open, connectString becomes STR_REFRESH, so each later call closes, reopens and
        /// requeries. Returns null both when nothing is attached and when an exception escapes.
        /// </summary>
        public static Scanner[] DiscoveredScanners()
        {
            try
            {
                if (connectString == "")
                {
                    connectString = STR_FIND;
                }
                performGetScanner(connectString);
                return getConnectedScanners();
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Method to Get Number Of Connected Scanners
        /// </summary>
        /// <returns>
        /// Number Of Scanners connected 
        /// </returns>
        public static int NumberOfConnectedScanners()
        {
            return getTotalNumOfScanners();
        }
        /// <summary>
        /// Marks only index 0, which GetSelectedScannerTypes maps to SCANNER_TYPES_ALL (0 + 1);
        /// nothing else sets this array, so Open gets the single ALL type.
        /// </summary>
        private static void FilterScannerList()
        {
            //All scanner types
            m_arSelectedTypes[SCANNER_TYPES_ALL - 1] = true;
        }

        // Open CoreScanner server and selected scanner types
        private static void Connect(String getScannersType)
        {
            // STR_FIND just opens; STR_REFRESH closes first because Connect() does nothing while
            // open. If the close fails, the flag stays set, the reopen is a no-op and
            // connectString stays STR_REFRESH; any other string does nothing.
            if (STR_FIND == getScannersType)
            {
                Connect();
                if (m_bSuccessOpen)
                {
                    connectString = STR_REFRESH;
                }
            }
            else if (STR_REFRESH == getScannersType)
            {
                Disconnect();
                // A successful close resets the mode and wipes RSM attributes before reopening; if
                // the reopen then fails, the mode stays STR_FIND for the next call.
                if (!m_bSuccessOpen)
                {
                    connectString = STR_FIND;
                    ClearAllRsmData();
                }
                Connect();
                if (m_bSuccessOpen)
                {
                    connectString = STR_REFRESH;
                }
            }
        }

        /// <summary>
        /// Clear RSM scanner atrribute data from all the discoverd scanners
        /// </summary>
        private static void ClearAllRsmData()
        {
            // Covers all MAX_NUM_DEVICES slots, spare ones included.
            foreach (Scanner s in Scanners)
            {
                XmlReader.clear_scanner_attributes(s);
            }
        }
        /// <summary>
        /// Connect to core scanner
        /// </summary>
        public static void Connect()
        {
            if (m_bSuccessOpen)
                return; // Already Open

            // Rebuilds m_arScannerTypes and m_nNumberOfTypes from the selection flags; with
            // FilterScannerList's setting this yields one entry, SCANNER_TYPES_ALL, and a count of
            // 1.
            GetSelectedScannerTypes();

            short[] scannerTypes = m_arScannerTypes;
            short numberOfScannerTypes = m_nNumberOfTypes;
            int status = STATUS_FALSE;

            try
            {
                // Open CoreScanner API
                m_pCoreScanner.Open(0, scannerTypes, numberOfScannerTypes, out status);
                // Only a success status marks the service open; any other status, or a thrown
                // exception (logged), leaves m_bSuccessOpen false, so the next Connect() tries
                // again.
                if (status == STATUS_SUCCESS)
                {
                    m_bSuccessOpen = true;
                }
            }
            catch (Exception ex)
            {
                Globals.Log("Open Core Scanner command failed: " + ex.Message);
            }
        }


        // Get Scanners connected to host
        public static void GetScanners()
        {
            try
            {
                // Held for the whole rebuild, covering the query, the parse and the mode
                // assignment.
                lock (_lock)
                {
                    int status = STATUS_FALSE;

                    Scanners.Initialize();

                    if (m_bSuccessOpen)
                    {
                        // The count is zeroed before the query, so a thrown call or a non-success
                        // status leaves no live entries.
                        m_nTotalScanners = 0;
                        short numOfScanners = 0;
                        int connectionType = 0;
                        string scannerOut = "";
                        int[] aRscannerIDList = new int[MAX_NUM_DEVICES];
                        try
                        {
                            m_pCoreScanner.GetScanners(out numOfScanners, aRscannerIDList, out scannerOut, out status);
                            if (status == STATUS_SUCCESS)
                            {
                                // numOfScanners becomes the live count, and the parser fills the
                                // table from the reply XML.
                                m_nTotalScanners = numOfScanners;
                                XmlReader.ReadXmlString_GetScanners(scannerOut, Scanners, numOfScanners, out connectionType);
                                // Sets a CommunicationMode on every slot, spare ones included, in
                                // priority order: Bluetooth when BTScannersPort maps the PORT to
                                // exactly this SERIALNO, else Wifi when SCANNERTYPE contains
                                // "SSI_IP", else Usb. Example: port "COM5" mapped to "X1" gives
                                // Bluetooth only for serial "X1", compared case-sensitively and
                                // untrimmed.
                                for (int i = 0; i < Scanners.Length; i++)
                                {
                                    var scanner = (Scanner)Scanners.GetValue(i);

                                    // match serial num and port
                                    if (BTScannersPort.ContainsKey(scanner.PORT) && BTScannersPort[scanner.PORT] == scanner.SERIALNO)
                                    {
                                        scanner.CommunicationMode = ReaderCommunicationMode.Bluetooth;
                                    }
                                    else if (scanner.SCANNERTYPE.Contains("SSI_IP"))
                                    {
                                        scanner.CommunicationMode = ReaderCommunicationMode.Wifi;
                                    }
                                    else
                                    {
                                        scanner.CommunicationMode = ReaderCommunicationMode.Usb;
                                    }

                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Globals.Log("Get scanner action failed: " + ex.Message);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.Log("Get scanner action failed: " + ex.Message);

            }

        }

        public static void ExecCmd(int opCode, ref string inXml, out string outXml, out int status, bool isSync = false)
        {
            // Outputs are preset so callers get "" and STATUS_FALSE if ExecCommand throws. A throw
            // reports through DisplayResult, e.g. status 1 gives "EXEC_COMMAND - Command failed.
            // Error:1"; a non-zero status returned without a throw is only passed back.
            outXml = "";
            status = STATUS_FALSE;

            try
            {
                m_pCoreScanner.ExecCommand(opCode, ref inXml, out outXml, out status);

            }
            catch (Exception)
            {
                DisplayResult(status, "EXEC_COMMAND");

            }
        }
        public static void Disconnect()
        {
            try
            {
                if (m_bSuccessOpen)
                {
                    int opCode = 0; //Reserved for Future Use - Must be zero 
                    int status = STATUS_FALSE;
                    m_pCoreScanner.Close(opCode, out status);
                    // Only a successful close clears the open flag, the live count and the
                    // per-type counts; after a failed close the service is still treated as open,
                    // and Connect() keeps returning early.
                    if (status == STATUS_SUCCESS)
                    {
                        m_bSuccessOpen = false;
                        m_nTotalScanners = 0;
                        InitScannersCount();
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.Log("Disconnect failed: " + ex.Message);
            }
        }
        private static void DisplayResult(int status, String strCmd)
        {
            // Combines the command name with a text chosen by status, e.g. status 10 with
            // "EXEC_COMMAND" gives "EXEC_COMMAND - Command failed. Device is locked by another
            // application."; codes without a case get the generic Error text.
            String strStatus = "";
            switch (status)
            {
                case STATUS_SUCCESS:
                    strStatus = strCmd + " - Command success.";
                    break;
                case STATUS_LOCKED:
                    strStatus = strCmd + " - Command failed. Device is locked by another application.";
                    break;
                case ERROR_CDC_SCANNERS_NOT_FOUND:
                    strStatus = strCmd + " - No CDC device found. - Error:" + status.ToString();
                    break;
                case ERROR_UNABLE_TO_OPEN_CDC_COM_PORT:
                    strStatus = strCmd + " - Unable to open CDC port. - Error:" + status.ToString();
                    break;
                default:
                    strStatus = strCmd + " - Command failed. Error:" + status.ToString();
                    break;
            }
            StatusMessage?.Invoke(null, strStatus);
        }
        private static void GetSelectedScannerTypes()
        {
            // Packs into m_arScannerTypes, from index 0, the codes of selected types that have a
            // case below, counting every selected one. Index i maps to code i + STATUS_FALSE (i +
            // 1), so index 0 is ALL and index 1 SNAPI. ALL returns at once, so with only index 0
            // set the result is count 1 and buffer [1].
            m_nNumberOfTypes = 0;
            int bufferIndex = 0;

            for (int i = 0; i < TOTAL_SCANNER_TYPES; i++)
            {
                if (m_arSelectedTypes[i] == true)
                {
                    m_nNumberOfTypes++;
                    switch (i + STATUS_FALSE)
                    {
                        case SCANNER_TYPES_ALL:
                            {
                                m_arScannerTypes[bufferIndex++] = SCANNER_TYPES_ALL;
                                return;
                            }
                        case SCANNER_TYPES_SNAPI:
                            {
                                m_arScannerTypes[bufferIndex++] = SCANNER_TYPES_SNAPI;
                                break;
                            }
                        case SCANNER_TYPES_SSI:
                            {
                                m_arScannerTypes[bufferIndex++] = SCANNER_TYPES_SSI;
                                break;
                            }
                        case SCANNER_TYPES_NIXMODB:
                            {
                                m_arScannerTypes[bufferIndex++] = SCANNER_TYPES_NIXMODB;
                                break;
                            }
                        case SCANNER_TYPES_RSM:
                            {
                                m_arScannerTypes[bufferIndex++] = SCANNER_TYPES_RSM;
                                break;
                            }
                        case SCANNER_TYPES_IMAGING:
                            {
                                m_arScannerTypes[bufferIndex++] = SCANNER_TYPES_IMAGING;
                                break;
                            }
                        case SCANNER_TYPES_IBMHID:
                            {
                                m_arScannerTypes[bufferIndex++] = SCANNER_TYPES_IBMHID;
                                break;
                            }
                        case SCANNER_TYPES_HIDKB:
                            {
                                m_arScannerTypes[bufferIndex++] = SCANNER_TYPES_HIDKB;
                                break;
                            }
                        case SCALE_TYPES_SSI_BT:
                            {
                                m_arScannerTypes[bufferIndex++] = SCALE_TYPES_SSI_BT;
                                break;
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Register Event Method -Regitser Event with CoreScanner
        /// </summary>
        private static void registerForEvents()
        {
            // Skipped unless the service is open. The arguments carry the count and the masks as a
            // comma list in decimal: <arg-int>6</arg-int><arg-int>1,2,4,8,16,32</arg-int>, since
            // 0x0010 and 0x0020 print as 16 and 32.
            if (IsMotoConnected())
            {
                int numOfEvents = 0;
                string eventIDs = GetRegUnregIDs(out numOfEvents);

                string inXML = "<inArgs>" +
                    "<cmdArgs>" +
                    "<arg-int>" + numOfEvents.ToString() + "</arg-int>" +
                    "<arg-int>" + eventIDs + "</arg-int>" +
                    "</cmdArgs>" +
                    "</inArgs>";

                int opCode = REGISTER_FOR_EVENTS;
                string outXML = "";
                int status = STATUS_FALSE;
                ExecCmd(opCode, ref inXML, out outXML, out status, true);
            }
        }
        private static String GetRegUnregIDs(out int nEvents)
        {
            // The count must equal the number of masks joined below; adding a mask without raising
            // it sends a mismatched pair.
            nEvents = 6;
            return (SUBSCRIBE_BARCODE.ToString() + "," +
                SUBSCRIBE_IMAGE.ToString() + "," +
                SUBSCRIBE_VIDEO.ToString() + "," +
                SUBSCRIBE_RMD.ToString() + "," +
                SUBSCRIBE_PNP.ToString() + "," +
                SUBSCRIBE_OTHER.ToString()).ToString();
        }
        private static bool IsMotoConnected()
        {
            // Reflects only the open flag; it says nothing about whether any scanner is attached.
            return m_bSuccessOpen;
        }
    }
}
