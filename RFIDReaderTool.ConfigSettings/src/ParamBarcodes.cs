/*
 * Turns scanner parameter IDs and values into parameter barcode text. It also builds the
 * byte-array rule records, the cable records and the small conversions that the encoders share.
 * All state is static: InitParams (through LoadParamBarcodeTable) fills the per-scanner table from
 * XML, LoadMandatoryParamList fills the mandatory-group table, and SynapseBufferData with
 * SynapseMetaFileVersion must be set before cable parameters can be encoded. GetBarcodeEncoding is
 * the main path: it tries fixed pseudo-IDs first, then the legacy tables through
 * GetBarcodeParameterEncoding when LegacyScanner is set, then GenerateSynapseBarcode for IDs 45000
 * to 45999, and finally NewGenericRuleN0 or GenericN6Rule by data type. Many methods catch their
 * own exceptions and return "", null, -1 or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NGSynapseCodec;
using System.Xml.XPath;
using System.Xml;
using System.IO;
using System.Text;


namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// This class encapsulates all scanner-side paramter barcodes
    /// </summary>
    public class ParamBarcodes
    {
        /// <summary>
        /// Shown as Look for -> "mandatory_params.xml" under MainApplication.txt
        /// </summary>
        private const string MANDATORY_PARAMS_FILES = "mparams.xml";
        private const string PARAM_BARCODES_FILE = "BarcodeDef.XML";
        /// <summary>
        /// Upper bound of the last band in SaveSynapseCableSetXML, so group IDs 900 to 999 all get
        /// that band's name.
        /// </summary>
        private const int MAX_PARAM_BAROCDES = 1000;

        private const string LEGEND_BOOL_RULE = "1";
        private const string LEGEND_BYTE_RULE = "2";
        private const string LEGEND_KEYPAD_RULE = "3";
        private const string LEGEND_KEYCODE_RULE = "5";
        private const string NEW_RULE = "N";

        private const string PARAM_TYPE_BIT = "FLAG";
        private const string PARAM_TYPE_BYTE = "BYTE";
        private const string PARAM_TYPE_WORD = "DWORD";
        private const string PARAM_TYPE_STRING = "STRING";
        private const string PARAM_TYPE_ARRAY = "ARRAY";

        /// <summary>
        /// Shared by all callers. When set, GetBarcodeEncoding tries the per-scanner legacy tables
        /// first.
        /// </summary>
        static  bool legacyScanner = false;
        /// <summary>
        /// Folder segment placed between the common application data folder and the file name when
        /// LoadParamBarcodeTable reads its table. It is public and writable, so a caller that
        /// changes it must do so before InitParams or LoadParamBarcodeTable runs; a change made
        /// afterwards has no effect on a table already loaded. The backslashes are written into the
        /// path literally, so the segment uses Windows separators.
        /// </summary>
        public static string DataFilePath = "Specifications\\Barcodes";

        /// <summary>
        /// Static, so setting it switches the legacy table lookup on or off for every later
        /// GetBarcodeEncoding call in the process, not just for one scanner. It defaults to false,
        /// which skips both the per-scanner and the "COMMON" lookups and goes straight to the cable
        /// and generic steps.
        /// </summary>
        public static bool LegacyScanner
        {
            get { return legacyScanner; }
            set { legacyScanner = value; }
        }

        /// <summary>
        /// Array parameters in this list are left out of the normal parameter display;
        /// IsHiddenArrayParam checks against it.
        /// </summary>
        private static List<int> HiddenArrayParams = new List<int> { 
            392,
            98, // Front Panel Beeps in a List 
            99, // Common Directive Beeps in a List 
            100, // Back Panel Host Directive Beeps in a List 
            101, // Beeper Tone for Front Panel Beeps in a List 
            102, // Beeper Tone for Common Directive Beeps in a List 
            103, // Beeper Tone for Back Panel Host Beeps in a List 
            104, // Beeper Frequency for Front Panel Beeps in a List 
            105, // Beeper Frequency for Common Directive Beeps in a List 
            106, // Beeper Frequency for Back Panel Host Beeps in a List 
            107, // Beeper Duration for Front Panel Beeps in a List 
            108, // Beeper Duration for Common Directive Beeps in a List 
            109, // Beeper Duration for Back Panel Host Beeps in a List 
            135, // BarcodeConfigPacket 
            646, // DL barcode parsing buffer 
        };
           
        /// <summary>
        /// Scanner name to its parameter list, filled once by LoadParamBarcodeTable.
        /// </summary>
        private static Dictionary<string, List<ParamInfo>> tblScannerParams = new Dictionary<string, List<ParamInfo>>();

        /// <summary>
        /// These parameter IDs are kept as decimal text so they can be compared directly with the
        /// string codes the encoders take, while PLI_BUFFER_PARAM_ID is an int. 646 also appears in
        /// HiddenArrayParams, so IsHiddenArrayParam(646) is true.
        /// </summary>
        public const string DL_PARSING_BUFFER_PARAM_ID = "646";
        public const string ENABLE_DL_PARSING_ID = "645";
        public const string MDF_BUFFER_PARAM_ID = "834";
        public const int PLI_BUFFER_PARAM_ID = 2115;

        /// <summary>
        /// Enhanced Defaults param, 0 represents current settings other
        /// custom indices
        /// </summary>
        public static int CUSTOM_DEFAULTS_PARAM_ID = 100400;


        /// <summary>
        /// Encaplsulates parameter group and value
        /// </summary>
        private static   Dictionary<string, string> MandatoryParamTable = new Dictionary<string, string>();
        /// <summary>
        /// Keys are unpadded decimal host numbers, so GetHostNumCableType("9") finds "SSI" while
        /// "09" finds nothing. The same numbers are the *_HOST_NUM constants that
        /// GenerateSynapseBarcode appends after certain cable parameters.
        /// </summary>
        private static  Dictionary<string, string> ParamHostNumTable =new Dictionary<string, string>() { { "2", "XUA" }, { "3", "XPA" }, { "4", "XAA" }, { "5", "MHA" }, { "6", "XSA" }, { "7", "XGA" }, { "9", "SSI" } };

        /// <summary>
        /// Prefix placed in front of the full barcodes built here when a prefix is requested, and
        /// the first thing GetParamDataSection strips. The ^{...} tokens stay in the string as
        /// literal text, so any length or substring taken over a prefixed barcode counts those
        /// characters too.
        /// </summary>
        public const string PARAM_BARCODE_START = "^{STARTCODE B}^{FNC3}";
        public const string CODE_A_SHIFT = "^{CODE A}";
        public const string CODE_B_SHIFT = "^{CODE B}";
        public const string CODE_C_SHIFT = "^{CODE C}";
        public const string CODE_A_START = "^{STARTCODE A}";
        public const string CODE_B_START = "^{STARTCODE B}";
        public const string CODE_C_START = "^{STARTCODE C}";
        /// <summary>
        /// Same text as NUMERIC_PREFIX. GenerateNumericBarcode appends a digit to this one and
        /// CreateADFNumericBarcode appends a character to the other, so the two methods give
        /// identical strings for '0' to '9'.
        /// </summary>
        public const string NUMERIC_BARCODE_PREFIX = "^{STARTCODE B}^{FNC3}A";
        /// <summary>
        /// Returned unchanged by GetBarcodeEncoding for pseudo-ID 1000001. The factory form is used
        /// for 1000004 when the scanner's table has no entry of its own, and the custom form for
        /// 1000005.
        /// </summary>
        public const string SET_DEFAULTS_PARAM_BARCODE = "^{STARTCODE B}^{FNC3}91";
        public const string SET_FACTORY_DEFAULTS_PARAM_BARCODE = "^{STARTCODE B}^{FNC3}92";
        public const string SET_CUSTOM_FACTORY_DEFAULTS_PARAM_BARCODE = "^{STARTCODE B}^{FNC3}93";
        public const string BLUETOOTH_SPP_MASTER_PARAM_BARCODE = "^{STARTCODE B}^{FNC3}N017F0E";
        public const string BLUETOOTH_CRADLE_HOST_BARCODE= "^{STARTCODE B}^{FNC3}N017F0C";
        public const string BLUETOOTH_FRIENDLY_NAME_PARAM = "607";
        public const string BLUETOOTH_SPP_SLAVE_PARAM_BARCODE = "^{STARTCODE B}^{FNC3}N017F0F";
        public const string BLUETOOTH_HIDP_SLAVE_PARAM_BARCODE = "^{STARTCODE B}^{FNC3}N017F11";

        public const string N5_DEFAULTS_PARAM_BARCODE = "N591";
        public const string N5_FACTORY_DEFAULTS_PARAM_BARCODE = "N592";
        public const string N5_CUSTOM_FACTORY_DEFAULTS_PARAM_BARCODE = "N593";
        public const string N5_ERASE_ALL_ADFRULES_PARAM_BARCODE = "N580";
        public const string N5_DISABLE_ALL_ADFRULESETS_PARAM_BARCODE = "N500";

        //Ds3608 ADF rules
        public const string ENABLE_PARAMETER_SCANNING = "^{STARTCODE B}^{FNC3}1040601";
        /// <summary>
        /// This pair is returned as is by GetBarcodeEncoding for pseudo-IDs 1000002 and 1000003,
        /// ahead of every table lookup, so scanner tables cannot override them.
        /// </summary>
        public const string DISABLE_PARAMETER_SCANNING = "^{STARTCODE B}^{FNC3}1040600";
        public const string N6_ENABLE_PARAMETER_SCANNING = "N6F0EC1";
        public const string N6_DISABLE_PARAMETER_SCANNING = "N6F0EC0";

        public const string SPCI_COMM_BARCODE = "^{STARTCODE B}^{FNC3}SXSAC10101016";
        public const string USB_COMM_BARCODE = "^{STARTCODE B}^{FNC3}SXUAH20001";

        /// <summary>
        /// Prefix for pairing barcode with BT address, This also means there is no host suffix
        /// required for the barcode
        /// </summary>
        public const string PAIRING_BARCODE_PREFIX_B = "^{STARTCODE B}^{FNC3}B";
        /// <summary>
        /// Prefix for pairing barcode with BT address but no suffix required, Changes the autodetect 
        /// timer from 0.05 to 3 seconds only. From SMA.
        /// </summary>
        public const string PAIRING_BARCODE_PREFIX_LNKB = "^{STARTCODE B}^{FNC3}LNKB";
        /// <summary>
        /// Prefix for pairing barcode with BT address but requires host suffix required for the barcode (Radio id address)
        /// </summary>
        public const string PAIRING_BARCODE_PREFIX_I = "^{STARTCODE B}^{FNC3}I";
        /// <summary>
        /// Prefix for pairing barcode with BT address but numeric suffix required 
        /// </summary>
        public const string PAIRING_BARCODE_PREFIX_P = "^{STARTCODE B}^{FNC3}P";

        public const string ENABLE_PARAM_SCANNING_ID = "236";
        
        /// <summary>
        /// 392 is also the first entry of HiddenArrayParams, so IsHiddenArrayParam reports it as
        /// hidden.
        /// </summary>
        public const int ADF_PARAMCODE = 392;
        public const int MIA_HOSTNUM = 383;

        /// <summary>
        /// These IDs lie in the 45000 to 45999 band that GetBarcodeEncoding sends to
        /// GenerateSynapseBarcode. 45050 and 45138 equal MHA_RETAIL_FMT_PARAM_ID and
        /// MHA_RETAIL_FMT_PARAM_EX_ID, and 45083 equals SSI_BAUD_PARAM_ID, so on the matching
        /// cables these parameters get a host number appended to their record.
        /// </summary>
        public const string CABLE_HOST_TYPE_PARAM_ID = "45050";
        public const string CABLE_HOST_TYPE_EXT_PARAM_ID = "45138";
        public const string SSI_BAUD_RATE_PARAM_ID = "45083";
        public const string RS232_BAUD_RATE_PARAM_ID = "45051";

        public const string SCAN_PREFIX_PATTERN = "^{STARTCODE B}^{FNC3}50C0107";
        public const string SCAN_SUFFIX1_PATTERN = "^{STARTCODE B}^{FNC3}50C0006";
        public const string SCAN_SUFFIX2_PATTERN = "^{STARTCODE B}^{FNC3}50C0208";
        public const string DATA_FORMAT_CANCEL = "^{STARTCODE B}^{FNC3}6Q";
        public const string NUMERIC_PREFIX = "^{STARTCODE B}^{FNC3}A";
        public const string SCAN_DATA_FORMAT_START_PATTERN = "20C1";

        /// <summary>
        /// 616 converts to hex "268", the property that GenericN6Rule cuts or pads to exactly 16
        /// characters for S values. GetBarcodeEncoding compares PropNameCode with this number's
        /// decimal text "616".
        /// </summary>
        public const int CONFIG_NAME_PARAM = 616;

        public const string SYNAPSE_FILE_PATH = "\\Synapse\\SynapseBufferMeta.xml";
        public const string SYNAPSE_VERSION = "1.0";

        private const string SYNAPSE_BARCODES_FILE = "SynapseCableConn.XML";
        /// <summary>
        /// The range 45000 to 45999 is matched with literal numbers in GetBarcodeEncoding, not with
        /// these constants.
        /// </summary>
        private const int SYNAPSE_LOW_PARAM_LIMIT = 45000;
        private const int SYNAPSE_HIGH_PARAM_LIMIT = 45999;
        public const string SYNAPSE_BYTE_PARAM_TYPE = "2";

        private const int SYNAPSE_BIT_PARAM = 1;
        private const int SYNAPSE_BYTE_PARAM = 2;
        private const int SYNAPSE_KEYPAD_PARAM = 3;
        private const int SYNAPSE_KEYPAD_DIGIT_PARAM = 4;
        private const int SYNAPSE_IMAGE_PARAM = 5;
        private const int SYNAPSE_SET_DEFAULTS_CURRENT_LOCATION = 6;
        private const int SYNAPSE_SET_DEFAULTS_ANY_LOCATION = 7;
        private const int SYNAPSE_SET_DEFAULTS_ALL_CABLES = 8;
        private const int SYNAPSE_ENABLE_CABLE = 9;
        private const int SYNAPSE_SET_CURRENT_LOCATION = 10;

        /// <summary>
        /// Record-kind markers written after the cable id and the H, N or L prefix.
        /// CreateSynapseBarcode uses the bit marker "1" when fewer than eight bits change and the
        /// byte marker "2" otherwise.
        /// </summary>
        private const string SYNAPSE_BIT_PARAM_PREFIX = "1";
        private const string SYNAPSE_BYTE_PARAM_PREFIX = "2";
        private const string SYNAPSE_KEYPAD_PARAM_PREFIX = "3";
        private const string SYNAPSE_KEYPAD_DIGIT_PARAM_PREFIX = "A";
        private const string SYNAPSE_IMAGE_PARAM_PREFIX = "I";
        private const string SYNAPSE_SET_DEFAULTS_CURRENT_LOCATION_PREFIX = "9L";
        private const string SYNAPSE_SET_DEFAULTS_ANY_LOCATION_PREFIX = "9A";
        private const string SYNAPSE_SET_DEFAULTS_ALL_CABLES_PREFIX = "9*";
        private const string SYNAPSE_ENABLE_CABLE_PREFIX = "E";
        private const string SYNAPSE_SET_CURRENT_LOCATION_PREFIX = "L";
        private const string SYNAPSE_HEX_PREFIX = "H";
        private const string SYNAPSE_LEN_PREFIX = "H";
        /// <summary>
        /// Leads each cable record built by CreateSynapseBarcode, before the three-letter cable id,
        /// so an SSI record starts "SSSI".
        /// </summary>
        private const string SYNAPSE_CABLE_TYPE_PREFIX = "S";

        /// <summary>
        /// 135 is also in HiddenArrayParams, so IsHiddenArrayParam(135) is true.
        /// </summary>
        public const int SYNAPSE_PARAMCODE = 135;

        /// <summary>
        /// Each block below pairs one parameter ID with the cable id it must sit under and the host
        /// number that GenerateSynapseBarcode appends. Both the ID and the cable id read from the
        /// metadata must match, so the same ID under another cable gets nothing appended.
        /// </summary>
        private const int SSI_BAUD_PARAM_ID = 45083;
        private const string SSI_CABLE_TYPE = "SSI";
        private const string SSI_HOST_NUM = "9";

        private const int XPA_PORT_ADDR_PARAM_ID = 45030;
        private const string XPA_CABLE_TYPE = "XPA";
        private const string XPA_HOST_NUM = "3";

        private const int XAA_TERM_TYPE_PARAM_ID = 45038;
        private const string XAA_CABLE_TYPE = "XAA";
        private const string XAA_HOST_NUM = "4";

        /// <summary>
        /// MHA has two such parameters, the retail format and its extended ID, and both take host
        /// number "5".
        /// </summary>
        private const int MHA_RETAIL_FMT_PARAM_ID = 45050;
        private const int MHA_RETAIL_FMT_PARAM_EX_ID = 45138;
        private const string MHA_CABLE_TYPE = "MHA";
        private const string MHA_HOST_NUM = "5";

        private const int XSA_SPCI_PARAM_ID = 45078;
        private const string XSA_CABLE_TYPE = "XSA";
        private const string XSA_HOST_NUM = "6";

        
        /// <summary>
        /// Only the per-scanner table is loaded here. The mandatory list, the cable metadata and
        /// its version are supplied separately through LoadMandatoryParamList, SynapseBufferData
        /// and SynapseMetaFileVersion.
        /// </summary>
        public static void InitParams()
        {
            LoadParamBarcodeTable();
        }

        /// <summary>
        /// Fills the group-to-ID table from the XML nodes selected by xPath, where each node's text
        /// is a comma-separated ID list. A duplicate group throws; the exception is caught and the
        /// remaining groups are skipped.
        /// </summary>
        public static void LoadMandatoryParamList(string xmlStr, string xPath)
        {
            try
            {
                // Clearing first lets a reload replace the whole table. Without it, Add would
                // throw on the first group already present, and the rest of the new list would be
                // lost in the catch.
                ParamBarcodes.MandatoryParamTable.Clear();

                XmlDocument modXML = new XmlDocument();
                // Malformed XML throws here and is caught below, which leaves the table empty
                // because it was already cleared.
                modXML.LoadXml(xmlStr);

                // Each node matched by xPath must carry a group attribute. Without one, the
                // attribute lookup gives null, the access throws, and loading stops with the
                // groups read so far.
                XmlNodeList Nodes = modXML.SelectNodes(xPath);

                foreach (XmlNode mandNode in Nodes)
                {
                    // Group names are stored as written, but GetmandatoryParamID and
                    // IsMandatoryParam look them up upper-cased. A group written as "ssi" in the
                    // XML is therefore never found, so groups must be upper case in the source.
                    string group = mandNode.Attributes["group"].InnerText.ToString();
                    // The ID list is kept as raw text. IsMandatoryParam splits it on commas with
                    // no trimming, so "45050, 45138" stores " 45138" with a leading space, which
                    // paramID "45138" does not equal.
                    string paramID = mandNode.InnerText.ToString();
                    MandatoryParamTable.Add(group, paramID);
                }

            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Maps a host number to its three-letter cable id, for example "9" to "SSI"; unknown
        /// numbers give "".
        /// </summary>
        public static string GetHostNumCableType(string miaNum)
        {
            if(ParamHostNumTable.ContainsKey(miaNum))
            {
                return ParamHostNumTable[miaNum];
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// Returns the group's ID only when its entry holds a single number; a comma list fails to
        /// convert and gives -1, as does an unknown or null cable type.
        /// </summary>
        public static int GetmandatoryParamID(string cableType)
        {
            // -1 is the not-found value, and a caller must test for it before using the result as
            // an ID.
            int paraId = -1;
            try
            {
               // Example: entry "45050" gives 45050. An empty entry, from an empty XML element,
               // throws inside Convert.ToInt32, and the catch leaves -1 as well.
               if(cableType!=null && MandatoryParamTable.ContainsKey(cableType.ToUpper()))
                    paraId = Convert.ToInt32(MandatoryParamTable[cableType.ToUpper()]);

            }
            catch(Exception)
            {

            }

            return paraId;
        }

        /// <summary>
        /// cableType is upper-cased and must not be null. paramID must equal one list entry
        /// exactly, so "045" does not match "45".
        /// </summary>
        public static bool IsMandatoryParam(string paramID, string cableType)
        {
            if (MandatoryParamTable.ContainsKey(cableType.ToUpper()))
            {
                // Example: entry "45050,45138" with paramID "45138" returns true at the second
                // element. The comparison is exact text, so the IDs must be written the same way
                // in both places.
                string[] values = MandatoryParamTable[cableType.ToUpper()].Split(',');
                for(int i=0; i < values.Length;i++)
                {
                    if (paramID == values[i])
                        return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Rows are {group, paramCode, paramName, ParamValue, Encoding}, matching the element names
        /// that SaveSynapseCableSetXML writes, and that method is the only reader here. The group
        /// column picks a group name by hundreds, so all rows of one cable share a band. Group
        /// values repeat across rows because each option of a setting is its own row.
        /// </summary>
        private static string[,] SynapseBarcodeTable = { 
  { "0", "0", "Auto-Detection Type", "Standard Synapse Connection", "2053001" }, 
  { "0", "1", "Auto-Detection Type", "Plug and Play Synapse Connection", "205300A" }, 
  { "0", "2", "Auto-Detection Type", "Auxiliary Synapse Port Connection", "2053032" }, 

  { "1", "0", "FN1 Substitution Value", "FN1 Substitution Value", "50C050B" }, 

  { "2", "0", "USB Type","Factory Default", "SXUAH20000"}, 
  { "2", "1", "USB Type","IBM Retail Handheld", "SXUAH20001"}, 
  { "2", "2", "USB Type","IBM Retail Table Top", "SXUAH20002"}, 
  { "2", "3", "USB Type","HID Keyboard Emulation", "SXUAH20003"}, 
  { "2", "4", "USB Type","COM Port Emulation (SUPA)", "SXUAH20004"}, 
  { "2", "5", "USB Type","Simple COM Port Emulation", "SXUAH20005"}, 
  { "2", "6", "USB Type","IBM Retail Handheld II", "SXUAH20006"}, 
  { "2", "7", "USB Type","IBM Retail Table Top II", "SXUAH20007"}, 
  { "2", "8", "USB Type","USB OPOS Handheld", "SXUAH20008"}, 
  { "2", "9", "USB Type","SNAPI (Symbol Native API) With Imaging Interface", "SXUAH20009"}, 
  { "2", "10", "USB Type","SNAPI (Symbol Native API) Without Imaging Interface", "SXUAH2000A"}, 
  { "2", "11", "USB Type","Flash Update", "SXUAH2000B"}, 
  { "2", "12", "USB Type","Toshiba Tec POS terminal", "SXUAH2000C"}, 


  { "3", "0", "USB Country Code","North American", "SXUAH20100"}, 
  { "3", "1", "USB Country Code","French Windows", "SXUAH20109"}, 
  { "3", "2", "USB Country Code","German Windows", "SXUAH2010A"}, 
  { "3", "3", "USB Country Code","French Canadian Windows 98", "SXUAH2010B" }, 
  { "3", "4", "USB Country Code","Spanish Windows", "SXUAH2010C"}, 
  { "3", "5", "USB Country Code","Italian Windows", "SXUAH2010D"}, 
  { "3", "6", "USB Country Code","Swedish Windows", "SXUAH2010E"}, 
  { "3", "7", "USB Country Code","UK English Windows", "SXUAH2010F"}, 
  { "3", "8", "USB Country Code","Japanese Windows", "SXUAH20110"}, 
  { "3", "9", "USB Country Code","French Canadian Windows 2000/XP", "SXUAH20111"}, 
  { "3", "10", "USB Country Code","Portuguese/Brazilian Windows", "SXUAH20112"}, 

  { "4", "0", "Keystroke Delay","None – 0 msec", "SXUAH20200" },
  { "4", "1", "Keystroke Delay","Medium – 20 msec", "SXUAH20214" },
  { "4", "2", "Keystroke Delay","High – 40 msec", "SXUAH20228"}, 

  { "5", "0", "Ignore Char","Ignore Unknown Characters", "SXUAH1030100"}, 
  { "5", "1", "Ignore Char","Abort on Unknown Character", "SXUAH1030101"}, 

  { "6", "0", "Caps Lock Override","Disable", "SXUAH1036100"}, 
  { "6", "1", "Caps Lock Override","Enable", "SXUAH1036101"}, 

  { "7", "0", "Emulate Keypad","Disable", "SXUAH1052100"}, 
  { "7", "1", "Emulate Keypad","Enable", "SXUAH1052101"}, 

  { "8", "0", "Send Leading Zero","Disable", "SXUAH1046100"}, 
  { "8", "1", "Send Leading Zero","Enable", "SXUAH1046101"}, 

  { "9", "0", "Function Key Mapping","Disable", "SXUAH1055100"}, 
  { "9", "1", "Function Key Mapping","Enable", "SXUAH1055101"}, 

  { "10", "0", "SNAPI Status Handshake","Enable SNAPI Status Handshake", "SXUAH1042100"}, 
  { "10", "1", "SNAPI Status Handshake","Disable SNAPI Status Handshake", "SXUAH1042101"}, 

  { "11", "0", "Simulated Caps Lock","Disable", "SXUAH1056100"}, 
  { "11", "1", "Simulated Caps Lock","Enable", "SXUAH1056101"}, 

  { "12", "0", "Convert Case","No Conversion",     "SXUAH1053200"}, 
  { "12", "1", "Convert Case","Upper Case",        "SXUAH1053201"}, 
  { "12", "1", "Convert Case","Lower Case",        "SXUAH1053202"}, 

  { "13", "0", "FN1 Substitution","Disable", "SXUAH1040100" }, 
  { "13", "1", "FN1 Substitution","Enable",  "SXUAH1040101" }, 

  { "14", "0", "COM Port Emulation Type","SSI+ Over USB",          "SXUAH1050200"}, 
  { "14", "1", "COM Port Emulation Type","Scan 123 Over USB",      "SXUAH1050201"}, 
  { "14", "2", "COM Port Emulation Type","Unformatted Decode Data","SXUAH1050202"}, 
  { "15", "0", "Ignore Beep","Disable", "SXUAH1031100"}, 
  { "15", "1", "Ignore Beep","Enable",  "SXUAH1031101"}, 

  { "16", "0", "Ignore Type","Disable", "SXUAH1032100"}, 
  { "16", "1", "Ignore Type","Enable",  "SXUAH1032101"}, 

  { "17", "0", "Ignore Disable","Disable", "SXUAH1033100"}, 
  { "17", "1", "Ignore Disable","Enable",  "SXUAH1033101"}, 

  { "18", "0", "Ignore Direct IO","Disable", "SXUAH1034100"}, 
  { "18", "1", "Ignore Direct IO","Enable",  "SXUAH1034101"}, 

  { "19", "0", "Convert to Code 39","Disable", "SXUAH1035100"}, 
  { "19", "1", "Convert to Code 39","Enable",  "SXUAH1035101"}, 

  { "20", "0", "IBM Max Length Check","Disable", "SXUAH1057100"}, 
  { "20", "1", "IBM Max Length Check","Enable",  "SXUAH1057101"}, 

  { "21", "0", "IBM HID Polling Interval","1 mSec (Sears POS)",     "SXUAH20601"}, 
  { "21", "1", "IBM HID Polling Interval","2 mSec Polling Interval","SXUAH20602"}, 
  { "21", "2", "IBM HID Polling Interval","3 mSec Polling Interval","SXUAH20603"}, 
  { "21", "3", "IBM HID Polling Interval","4 mSec Polling Interval","SXUAH20604"}, 
  { "21", "4", "IBM HID Polling Interval","5 mSec Polling Interval","SXUAH20605"}, 
  { "21", "5", "IBM HID Polling Interval","6 mSec Polling Interval","SXUAH20606"}, 
  { "21", "6", "IBM HID Polling Interval","7 mSec Polling Interval","SXUAH20607"}, 
  { "21", "7", "IBM HID Polling Interval","8 mSec Polling Interval","SXUAH20608"}, 
  { "21", "8", "IBM HID Polling Interval","9 mSec Polling Interval","SXUAH20609"}, 
  { "21", "9", "IBM HID Polling Interval","Default: 10 mSec Polling Interval","SXUAH20600"}, 

  { "22", "0", "IBM Overrun Beep","Disable", "SXUAH1041100"}, 
  { "22", "1", "IBM Overrun Beep","Enable",  "SXUAH1041101"}, 

  { "23", "0", "IBM Type99 Inter Packet Delay", "DDefault: 300 mSec", "SXUAH1043300"}, 
  { "23", "1", "IBM Type99 Inter Packet Delay", "DDefault: 100 mSec", "SXUAH1043301"}, 
  { "23", "2", "IBM Type99 Inter Packet Delay", "DDefault: 200 mSec", "SXUAH1043302"}, 
  { "23", "3", "IBM Type99 Inter Packet Delay", "DDefault: 300 mSec", "SXUAH1043303"}, 
  { "23", "4", "IBM Type99 Inter Packet Delay", "DDefault: 400 mSec", "SXUAH1043304"}, 
  { "23", "5", "IBM Type99 Inter Packet Delay", "DDefault: 500 mSec", "SXUAH1043305"}, 
  { "23", "6", "IBM Type99 Inter Packet Delay", "DDefault: 600 mSec", "SXUAH1043306"}, 
  { "23", "7", "IBM Type99 Inter Packet Delay", "DDefault: 0 mSec",   "SXUAH1043307"}, 

  { "24", "0", "Toshiba Tec Specific Parameters", "Use Table 0", "SXUAL1070100"}, 
  { "24", "1", "Toshiba Tec Specific Parameters", "Use Table 1", "SXUAL1070101"}, 

  { "25", "0", "Toshiba Tec Use Symbol Type", "Add Symbol Types",         "SXUAL1071100"}, 
  { "25", "1", "Toshiba Tec Use Symbol Type", "Do Not Add Symbol Types",   "SXUAL1071101"}, 

  { "26", "0", "Toshiba Tec Include Character Counts", "Add Character Counts",    "SXUAL1072100"}, 
  { "26", "1", "Toshiba Tec Include Character Counts", "Do Not Add Character Counts","SXUAL1072101"}, 
  { "27", "0", "Toshiba Tec Include Header","Add Header Character",   "SXUAL1073100"}, 
  { "27", "1", "Toshiba Tec Include Header","Do Not Add Header Character",   "SXUAL1073101"}, 

  { "28", "0", "Toshiba Tec Include Terminator","Add Terminator Character(s)",    "SXUAL1074100"}, 
  { "28", "1", "Toshiba Tec Include Terminator","Do Not Add Terminator Character(s)","SXUAL1074101"}, 

  { "29", "0", "Toshiba Tec Header Character", "Add STX (0x03)", "SXUAL20800"}, 

  { "30", "0", "Toshiba Tec Terminator Character", "Add ETX (0x02)", "SXUAL20900" },
  { "30", "0", "Toshiba Tec Terminator Character", "Do Not add the second Terminator", "SXUAL20A00" },

  { "100", "0", "Port Address", "None Selected", "SXPAB10002003"}, 
  { "100", "1", "Port Address", "Port 5B", "SXPAB10002013"}, 
  { "100", "2", "Port Address", "Port 9B", "SXPAB10002023"}, 
  { "100", "3", "Port Address", "Port 17", "SXPAB10002033"}, 

  { "101", "0", "Convert to Code 39", "Disable", "SXPAB1005100"}, 
  { "101", "0", "Convert to Code 39", "Enable",  "SXPAB1005101"}, 

  { "102", "0", "Ignore Beep", "Disable", "SXPAB1002100"}, 
  { "102", "1", "Ignore Beep", "Enable",  "SXPAB1002101"}, 

  { "103", "0", "Ignore Configuration Directives","Honor Configuration Directives", "SXPAB1003100"}, 
  { "103", "1", "Ignore Configuration Directives","Ignore Configuration Directives", "SXPAB1003101"}, 

  { "104", "0", "Ignore Disable", "Honor Scanner Disable", "SXPAB1004100" }, 
  { "104", "1", "Ignore Disable", "Ignore Scanner Disable", "SXPAB1004101" }, 
  { "105", "0", "Ignore Port 9B Beep", "Ignore Port 9B Beep", "SXPAB1006100" }, 
  { "105", "1", "Ignore Port 9B Beep", "Honor Port 9B Beep", "SXPAB1006101" }, 

  { "106", "0", "Port 17 Status", "Status Bits Cleared", "SXPAB1007100"}, 
  { "106", "1", "Port 17 Status", "Status Bits Set", "SXPAB1007101"}, 

  { "107", "0", "Port 5B Status", "Port 5B Status Bit 1.7 Cleared", "SXPAB1010100" }, 
  { "107", "1", "Port 5B Status", "Port 5B Status Bit 1.7 Set", "SXPAB1010101" }, 

  { "200", "0","Terminal Type", "IBM AT",  "SXAAH200004" },
  { "200", "1","Terminal Type", "IBM XT",  "SXAAH200014" },
  { "200", "2","Terminal Type", "NCR 7052","SXAAH200024" },
  { "200", "3","Terminal Type", "IBM PS2-30","SXAAH200034" },

  { "201", "0","USB Country Code","North American",        "SXAAH20100" },
  { "201", "1","USB Country Code","French Windows",         "SXAAH20101" },
  { "201", "2","USB Country Code","German Windows",         "SXAAH20102" },
  { "201", "3","USB Country Code","French Canadian 95/98",  "SXAAH20103" },
  { "201", "4","USB Country Code","Spanish Windows",        "SXAAH20104" },
  { "201", "5","USB Country Code","Italian Windows",        "SXAAH20105" },
  { "201", "6","USB Country Code","Swedish Windows",        "SXAAH20106" },
  { "201", "7","USB Country Code","UK English Windows",     "SXAAH20107" },
  { "201", "8","USB Country Code","Japanese Windows",       "SXAAH20108" },
  { "201", "9","USB Country Code","Portuguese/Brazilian Windows","SXAAH20109" },
  { "201", "10","USB Country Code","French Canadian Windows 2000/XP","SXAAH2010A" },

  { "202", "0","Keystroke Delay","None – 0 msec",     "SXAAH20200"     },
  { "202", "1","Keystroke Delay","Medium – 20 msec",  "SXAAH20214"     },
  { "202", "2","Keystroke Delay","High – 40 msec",    "SXAAH20228"     },

  { "203", "0","Ignore Char","Ignore Unknown Characters",    "SXAAH1030100" },
  { "203", "1","Ignore Char","Abort on Unknown Character",   "SXAAH1030101" },

  { "204", "0","Emulate Keypad","Disable",  "SXAAH1062100" },
  { "204", "1","Emulate Keypad","Enable",   "SXAAH1062101" },

  { "205", "0","Send Make Break","Disable",  "SXAAH1032100" },
  { "205", "1","Send Make Break","Enable",   "SXAAH1032101" },

  { "206", "0","Intra-Keystroke Delay","Disable",  "SXAAH1033100" },
  { "206", "1","Intra-Keystroke Delay","Enable",   "SXAAH1033101" },

  { "207", "0","Function Key Mapping","Disable",  "SXAAH1034100" },
  { "207", "1","Function Key Mapping","Enable",   "SXAAH1034101" },

  { "207", "0","Simulated Caps Lock","Disable",  "SXAAH1060100" },
  { "207", "1","Simulated Caps Lock","Enable",   "SXAAH1060101" },

  { "208", "0","Caps Lock Override","Disable",   "SXAAH1061100" },
  { "208", "1","Caps Lock Override","Enable",    "SXAAH1060101" },

  { "208", "0","Convert Case","No Conversion",   "SXAAH1063200" },
  { "208", "1","Convert Case","Upper Case",      "SXAAH1063201" },
  { "208", "2","Convert Case","Lower Case",      "SXAAH1063202" },

  { "209", "0","FN1 Substitution","Disable",   "SXAAH1065100" },
  { "209", "1","FN1 Substitution","Enable",    "SXAAH1065101" },

  { "300", "0","Retail Format Type","Standard Host",  "SMHAH10403005"},
  { "300", "1","Retail Format Type","ICL Host",       "SMHAH10403015"},
  { "300", "2","Retail Format Type","Fujitsu Host",   "SMHAH10403025"},
  { "300", "3","Retail Format Type","Nixdorf Mode A or BULL BRT",     "SMHAH10403035"},
  { "300", "4","Retail Format Type","Nixdorf Mode B or OPOS",     "SMHAH10403045"},
  { "300", "5","Retail Format Type","Olivetti ORS4500",        "SMHAH10403055"},
  { "300", "6","Retail Format Type","Omron",        "SMHAH10403065"},
  { "300", "7","Retail Format Type","Symbol OPOS",  "SMHAH10403075"},

  { "301", "0","Baud Rate","9600 Baud",  "SMHAH20000"},
  { "301", "1","Baud Rate","600 Baud",   "SMHAH20003"},
  { "301", "2","Baud Rate","1200 Baud",  "SMHAH20004"},
  { "301", "3","Baud Rate","2400 Baud",  "SMHAH20005"},
  { "301", "4","Baud Rate","4800 Baud",  "SMHAH20006"},
  { "301", "5","Baud Rate","19200 Baud", "SMHAH20007"},
  { "301", "6","Baud Rate","38400 Baud", "SMHAH20008"},
  { "301", "7","Baud Rate","57600 Baud", "SMHAH20009"},
  { "301", "8","Baud Rate","115200 Baud","SMHAH2000A"},

  { "302", "0","Stop Bits","One Stop Bit",  "SMHAH1017100"},
  { "302", "1","Stop Bits","Two Stop Bits",  "SMHAH017101"},

  { "303", "0","Parity","None",  "SMHAH1014300"},
  { "303", "1","Parity","Even",  "SMHAH014301"},
  { "303", "2","Parity","Odd",   "SMHAH014302"},
  { "303", "3","Parity","Mark",  "SMHAH014303"},
  { "303", "4","Parity","Space", "SMHAH014304"},

  { "304", "0","Data Bits","Eight Bits",  "SMHAH1013100"},
  { "304", "1","Data Bits","Seven Bits",  "SMHAH1013101"},

  { "305", "0","Ignore Char","Enable",   "SMHAH1012100"},
  { "305", "1","Ignore Char","Disable",  "SMHAH1012101"},

  { "306", "0","Beep on BEL","Enable",   "SMHAH1011100"},
  { "306", "1","Beep on BEL","Disable",  "SMHAH1011101"},

  { "307", "0","Check Receive Errors","Enable",   "SMHAH1010100"},
  { "307", "1","Check Receive Errors","Disable",  "SMHAH1010101"},

  { "307", "0","Software Handshaking","None",      "SMHAH1024400"},
  { "307", "1","Software Handshaking","ACK/NAK",   "SMHAH1024401"},
  { "307", "2","Software Handshaking","ACK/NAK with ENQ","SMHAH1024402"},
  { "307", "3","Software Handshaking","ENQ Only",  "SMHAH1024403"},
  { "307", "4","Software Handshaking","XON/XOFF",  "SMHAH1024404"},

  { "308", "0","Hardware Handshaking","None",   "SMHAH1020400"},
  { "308", "1","RTS/CTS Standard","None",       "SMHAH1020401"},
  { "308", "2","RTS/CTS Option 1","None",       "SMHAH1020402"},
  { "308", "3","RTS/CTS Option 2","None",       "SMHAH1020403"},
  { "308", "4","RTS/CTS Option 3","None",       "SMHAH1020404"},

  { "309", "0","Serial Response Timeout","Minimum – 2 Sec", "SMHAH20300"},
  { "309", "1","Serial Response Timeout","Low – 2.5 Sec",   "SMHAH20319"},
  { "309", "2","Serial Response Timeout","Medium – 5 Sec",  "SMHAH20332"},
  { "309", "3","Serial Response Timeout","High – 7.5 Sec",  "SMHAH2034B"},
  { "309", "4","Serial Response Timeout","Maximum – 9.9 Sec","SMHAH20363"},

  { "310", "0","RTS State","Low",  "SMHAH1043100"},
  { "310", "1","RTS State","High", "SMHAH1043101"},

  { "311", "0","Nixdorf Beep/Led Options","Normal Operation (Beep/led immediately after decode)", "SMHAH1044200"},
  { "311", "1","Nixdorf Beep/Led Options","Beep/Led After Transmission",                      "SMHAH1044201"},
  { "311", "2","Nixdorf Beep/Led Options","Beep/Led After CTS Pulse after Transmission",        "SMHAH1044202"},

  { "312", "0","Intercharacter Delay","Minimum – 0 Msec", "SMHAH20500"},
  { "312", "1","Intercharacter Delay","Low – 25 Msec",    "SMHAH20519"},
  { "312", "2","Intercharacter Delay","Medium – 50 Msec",  "SMHAH20532"},
  { "312", "3","Intercharacter Delay","High – 75 Msec",  "SMHAH2054B"},
  { "312", "4","Intercharacter Delay","Maximum – 99 Msec",  "SMHAH20563"},

  { "400", "0","Terminal Type","Symbol",   "SXGAF200007" },
  { "400", "1","Terminal Type","MSI",      "SXGAF200017" },
  { "400", "2","Terminal Type","Symbol (Telxon)","SXGAF200027" },
  { "400", "3","Terminal Type","Undecoded Scanner Emulation","SXGAF20000B" },

  
  
  { "401", "0","Wand Leading Margin","80 msec",   "SXGAF20100" },
  { "401", "1","Wand Leading Margin","140 msec",  "SXGAF2018C" },
  { "401", "2","Wand Leading Margin","200 msec",  "SXGAF201C8" },

  { "402", "0","Transmission Timeout","3  seconds (default)","SXGAF20203" },
  { "402", "1","Transmission Timeout","4  seconds",          "SXGAF20204" },
  { "402", "2","Transmission Timeout","5  seconds",          "SXGAF20205" },
  { "402", "3","Transmission Timeout","10 seconds",          "SXGAF2020A" },

  { "402", "0","Convert Newer Code Types","Newer Code Types (default)","SXGAF1037100" },
  { "402", "1","Convert Newer Code Types","Reject Newer Code Types",    "SXGAF1037101" },

  { "403", "0","Parameter Pass-Through","Parameter Process and Pass-Through (default)", "SXGAF1036100" },
  { "403", "1","Parameter Pass-Through","Parameter Process Only",                       "SXGAF1036101" },

  
  { "404", "0","Module Width","20us Module Width (default)","SXGAF1035100" },
  { "404", "1","Module Width","50us Module Width",           "SXGAF1035101" },

  { "405", "0","Ignore Char","Enable",   "SXGAF1030100"},
  { "405", "1","Ignore Char","Disable",  "SXGAF1030101"},

  { "406", "0","Wand Bar Out","High",  "SXGAF1031100"},
  { "406", "1","Wand Bar Out","Low",   "SXGAF1031101"},

  { "407", "0","Convert to Code 39","Disable",   "SXGAF1032100"},
  { "407", "1","Convert to Code 39","Enable",    "SXGAF1032101"},

  { "407", "0","Full ASCII Conversion","Disable",   "SXGAF1032100"},
  { "407", "1","Full ASCII Conversion","Enable",    "SXGAF1032101"},

  { "408", "0","Beep Style","Beep on Successful Transmit (default)",  "SXGAF1040200"},
  { "408", "1","Beep Style","Beep at Decode Time",                    "SXGAF1040201"},
  { "408", "2","Beep Style","Do Not Beep",                            "SXGAF1040202"},

  { "409", "0","Leading Margin for Emulation","1 Ms Leading Margin", "SXGAF2050A" },
  { "409", "1","Leading Margin for Emulation","2 Ms Leading Margin (default)", "SXGAF20514" },
  { "409", "2","Leading Margin for Emulation","3 Ms Leading Margin", "SXGAF2051F" },
  { "409", "3","Leading Margin for Emulation","5 Ms Leading Margin", "SXGAF20532" },
  { "409", "4","Leading Margin for Emulation","10 Ms Leading Margin","SXGAF20564" },

  { "410", "0","Trigger Timeout","100ms",           "SXGAF1043301" },
  { "410", "1","Trigger Timeout","200ms",           "SXGAF1043302" },
  { "410", "2","Trigger Timeout","300ms (default)", "SXGAF1043303" },

  { "500", "0","SPCI Mode","Normal Mode",            "SXSAC10101006"},
  { "500", "1","SPCI Mode","Configure Mode",         "SXSAC10101016"},

  { "501", "0","Baud Rate","9600 Baud",  "SXSAC1000400"},
  { "501", "1","Baud Rate","600 Baud",   "SXSAC1000403"},
  { "501", "2","Baud Rate","1200 Baud",  "SXSAC1000404"},
  { "501", "3","Baud Rate","2400 Baud",  "SXSAC1000405"},
  { "501", "4","Baud Rate","4800 Baud",  "SXSAC1000406"},
  { "501", "5","Baud Rate","19200 Baud", "SXSAC1000407"},
  { "501", "6","Baud Rate","38400 Baud", "SXSAC1000408"},
  { "501", "7","Baud Rate","57600 Baud", "SXSAC1000409"},
  { "501", "8","Baud Rate","115200 Baud","SXSAC100040A"},

  { "502", "0","Parity","None",  "SXSAC1004200"},
  { "502", "1","Parity","Even",  "SXSAC1004201"},
  { "502", "2","Parity","Odd",   "SXSAC1004202"},

  { "503", "0","Stop Bits","One Stop Bit",  "SXSAC1006100"},
  { "503", "1","Stop Bits","Two Stop Bits", "SXSAC1006101"},

  { "504", "0","Ignore Char","Enable",   "SXSAC1007100"},
  { "504", "1","Ignore Char","Disable",  "SXSAC1007101"},

  { "600", "0","Baud Rate","9600 Baud",  "SSSIH200009"},
  { "600", "1","Baud Rate","600 Baud",   "SSSIH200039"},
  { "600", "2","Baud Rate","1200 Baud",  "SSSIH200049"},
  { "600", "3","Baud Rate","2400 Baud",  "SSSIH200059"},
  { "600", "4","Baud Rate","4800 Baud",  "SSSIH200069"},
  { "600", "5","Baud Rate","19200 Baud", "SSSIH200079"},
  { "600", "6","Baud Rate","38400 Baud", "SSSIH200089"},  
  { "600", "7","Baud Rate","57600 Baud", "SSSIH200099"},

  { "601", "0","Stop Bits","One Stop Bit",  "SSSIH1017100"},
  { "601", "1","Stop Bits","Two Stop Bits",  "SSSIH1017101"},

  { "602", "0","Parity","None",  "SSSIH1014300"},
  { "602", "1","Parity","Even",  "SSSIH1014301"},
  { "602", "2","Parity","Odd",   "SSSIH10143002"},
  { "602", "3","Parity","Mark",  "SSSIH1014303"},
  { "602", "4","Parity","Space", "SSSIH1014304"},

  { "603", "0","Ignore Char","Enable",   "SSSIH1012100"},
  { "603", "1","Ignore Char","Disable",  "SSSIH1012101"},

  { "604", "0","Decode Data Packet Format","Unpacketed",   "SSSIH1011100"},
  { "604", "1","Decode Data Packet Format","Packeted",  "SSSIH1011101"},

  { "605", "0","Check Parity","Enable",   "SSSIH1010100"},
  { "605", "1","Check Parity","Disable",  "SSSIH1010101"},

  { "606", "0","Software Handshaking","ACK/NAK",   "SSSIH1013100"},
  { "606", "1","Software Handshaking","None",   "SSSIH1013101"},

  { "607", "0","Serial Response Timeout","Minimum – 2 Sec", "SSSIH20300"},
  { "607", "1","Serial Response Timeout","Low – 2.5 Sec",   "SSSIH20319"},
  { "607", "2","Serial Response Timeout","Medium – 5 Sec",  "SSSIH20332"},
  { "607", "3","Serial Response Timeout","High – 7.5 Sec",  "SSSIH2034B"},
  { "607", "4","Serial Response Timeout","Maximum – 9.9 Sec","SSSIH20363"},

  { "607", "0","RTS State","Low",  "SSSIH1043100"},
  { "607", "1","RTS State","High", "SSSIH1043101"},

  { "608", "0","Inter Character Delay","Minimum – 0 Msec", "SSSIH20500"},
  { "608", "1","Inter Character Delay","Low – 25 Msec",    "SSSIH20519"},
  { "608", "2","Inter Character Delay","Medium – 50 Msec",  "SSSIH20532"},
  { "608", "3","Inter Character Delay","High – 75 Msec",  "SSSIH2054B"},
  { "608", "4","Inter Character Delay","Maximum – 99 Msec",  "SSSIH20563"},

  { "609", "0","Host Character Timeout","Low - .1Sec",   "SSSIH20200"},
  { "609", "1","Host Character Timeout","Medium - .5 Sec",  "SSSIH20232"},
  { "609", "2","Host Character Timeout","High – .75 Sec",  "SSSIH2024B"},
  { "609", "3","Host Character Timeout","Maximum – .99 Sec",  "SSSIH20263"},
 
  { "610", "0","Interpacket Delay","Minimum – 0 Msec", "SSSIH20600"},
  { "610", "1","Interpacket Delay","Low – 25 Msec",    "SSSIH20619"},
  { "610", "2","Interpacket Delay","Medium – 50 Msec",  "SSSIH20632"},
  { "610", "3","Interpacket Delay","High – 75 Msec",  "SSSIH2064B"},
  { "610", "4","Interpacket Delay","Maximum – 99 Msec",  "SSSIH20663"},

  { "611", "0","Multi-Packet Type","Default- Multi-Packet Option 1","SSSIH1040300" },
  { "611", "1","Multi-Packet Type","Multi-Packet Option 2",         "SSSIH1040302" },
  { "611", "2","Multi-Packet Type","Multi-Packet Option 3",         "SSSIH1040303" },

  { "700", "0","USB Type","IBM Handheld",    "SMSBD1021401" },
  { "700", "1","USB Type","IBM Table Top",    "SMSBD1021402" },
  { "700", "1","USB Type","HID Keyboard Emulation",    "SMSBD1021403" },

  { "700", "0","USB Country Code","North American",  "SMSBD20100" },
  { "700", "1","USB Country Code","French Windows",  "SMSBD20109" },
  { "700", "2","USB Country Code","German Windows",  "SMSBD2010A" },
  { "700", "3","USB Country Code","French Canadian ",  "SMSBD2010B"},
  { "700", "4","USB Country Code","Spanish Windows",  "SMSBD2010C" },
  { "700", "5","USB Country Code","Italian Windows",  "SMSBD2010D" },
  { "700", "6","USB Country Code","Swedish Windows",  "SMSBD2010E" },
  { "700", "7","USB Country Code","UK English Windows",  "SMSBD2010F" },
  { "700", "8","USB Country Code","Japanese Windows",  "SMSBD20110" },

  { "800", "0","Self Powered","Bus Powered",  "SMSBD1020100" },
  { "800", "1","Self Powered","Self Powered",  "SMSBD1020101" },

  { "801", "0","Sleep on Suspend","Power Down on Suspend",  "SMSBD1025100" }, 
  { "801", "1","Sleep on Suspend","Self Powered",  "SMSBD1025101" }, 

  { "802", "0","Remote Wake","Wake Scanner on USB Host signals only",  "SMSBD1026100" }, 
  { "802", "1","Remote Wake","Wake Scanner on Trigger and USB Host signals (Remote Wake)",  "SMSBD1026101" }, 

  { "803", "0","CRC Error Reporting","Ignore ROM CRC Errors",  "SMSBD1027100" }, 
  { "803", "1","CRC Error Reporting","Report ROM CRC Errors to Scanner",  "SMSBD1027101" }, 

  { "804", "0","Maximum Auto Detect Time","Default Synapse Auto-detect time (0.3 seconds)",  "SMSBD20300" }, 
  { "804", "1","Maximum Auto Detect Time","Intermediate Synapse Auto-detect time (2.5 seconds)",  "SMSBD20319" }, 
  { "804", "2","Maximum Auto Detect Time","Extended Auto-detect Time(5 seconds)",  "SMSBD20332" }, 

  {"900", "0", "Response Timeout", "Response Timeout", "SBTRL30020563"},
  {"901", "0", "Link Supervision Timeout", "Link Supervision Timeout", "SBTRL30120563"},
  { "902", "0", "Connection Maintenance Interval","Connection Interval – 15 minutes",  "SBTRL20200" }, 
  { "902", "0", "Connection Maintenance Interval","Connection Interval – 30 minutes",  "SBTRL20201" }, 
  { "902", "0", "Connection Maintenance Interval","Connection Interval – 1 hour",  "SBTRL20202" }, 
  { "902", "0", "Connection Maintenance Interval","Connection Interval – 2 hour",  "SBTRL20203" },
  { "902", "0", "Connection Maintenance Interval","Connection Interval – 4 hour",  "SBTRL20204" },
  { "902", "0", "Connection Maintenance Interval","Connection Interval – 8 hour",  "SBTRL20205" },
  { "902", "0", "Connection Maintenance Interval","Connection Interval – 24 hour",  "SBTRL20206" },
  { "902", "0", "Connection Maintenance Interval","Connection Interval – Forever",  "SBTRL20207" },
  {"903", "0", "Radio Mode", "Radio Full Power Mode", "SBTRL20300"},
  {"903", "0", "Radio Mode", "Radio Low Power Mode", "SBTRL20301"},
  {"904", "0", "Radio Channel", "Radio Channel", "SBTRL3042014F"},
  {"905", "0", "Device Under Test Mode", "DUT mode FALSE", "SBTRL20500"},
  {"905", "0", "Device Under Test Mode", "DUT mode TRUE", "SBTRL20501"},
    };

        private static string[,] ParamBarcodeTable = {
            { "0", "1", "^{STARTCODE B}^{FNC3}1000001", "Code39", "Enable"},
            { "0", "0", "^{STARTCODE B}^{FNC3}1000000", "Code39", "Disable"},

            { "1", "1", "^{STARTCODE B}^{FNC3}1000011", "UPC-A", "Enable"},
            { "1", "0", "^{STARTCODE B}^{FNC3}1000010", "UPC-A", "Disable"},

            { "2", "1", "^{STARTCODE B}^{FNC3}1000021", "UPC-E", "Enable"},
            { "2", "0", "^{STARTCODE B}^{FNC3}1000020", "UPC-E", "Disable"},

            { "3", "1", "^{STARTCODE B}^{FNC3}1000031", "EAN-13/JAN-13", "Enable"},
            { "3", "0", "^{STARTCODE B}^{FNC3}1000030", "EAN-13/JAN-13", "Disable"},

            { "4", "1", "^{STARTCODE B}^{FNC3}1000041", "EAN-8/JAN-8", "Enable"},
            { "4", "0", "^{STARTCODE B}^{FNC3}1000040", "EAN-8/JAN-8", "Disable"},

            { "5", "1", "^{STARTCODE B}^{FNC3}1000051", "Discrete2of5", "Enable"},
            { "5", "0", "^{STARTCODE B}^{FNC3}1000050", "Discrete2of5", "Disable"},

            { "6", "1", "^{STARTCODE B}^{FNC3}1000061", "Interleaved2of5", "Enable"},
            { "6", "0", "^{STARTCODE B}^{FNC3}1000060", "Interleaved2of5", "Disable"},

            { "7", "1", "^{STARTCODE B}^{FNC3}1000071", "CodeBar", "Enable"},
            { "7", "0", "^{STARTCODE B}^{FNC3}1000070", "CodeBar", "Disable"},

            { "8", "1", "^{STARTCODE B}^{FNC3}1000101", "Code128", "Enable"},
            { "8", "0", "^{STARTCODE B}^{FNC3}1000100", "Code128", "Disable"},

            { "9", "1", "^{STARTCODE B}^{FNC3}1000111", "Code93", "Enable"},
            { "9", "0", "^{STARTCODE B}^{FNC3}1000110", "Code93", "Disable"},

            { "10", "1", "^{STARTCODE B}^{FNC3}1000121", "Code11", "Enable"},
            { "10", "0", "^{STARTCODE B}^{FNC3}1000120", "Code11", "Disable"},

            { "11", "1", "^{STARTCODE B}^{FNC3}1000141", "MSI", "Enable"},
            { "11", "0", "^{STARTCODE B}^{FNC3}1000140", "MSI", "Disable"},

            { "12", "1", "^{STARTCODE B}^{FNC3}1000151", "UPC-E1", "Enable"},
            { "12", "0", "^{STARTCODE B}^{FNC3}1000150", "UPC-E1", "Disable"},

            { "15", "1", "^{STARTCODE B}^{FNC3}1000161", "PDF417", "Enable"},
            { "15", "0", "^{STARTCODE B}^{FNC3}1000160", "PDF417", "Disable"},
            /*
             * DS8100
             */

	          { "20", "1", "^{STARTCODE B}^{FNC3}1000011", "UPC-A", "Enable" },
  	          { "20", "0", "^{STARTCODE B}^{FNC3}1000010", "UPC-A", "Disable" },
    
	          { "21", "1", "^{STARTCODE B}^{FNC3}1000021", "UPC-E", "Enable" },
  	          { "21", "0", "^{STARTCODE B}^{FNC3}1000020", "UPC-E", "Disable" },

              { "22", "1", "^{STARTCODE B}^{FNC3}1000151", "UPC-E1", "Enable" },
  	          { "22", "0", "^{STARTCODE B}^{FNC3}1000150", "UPC-E1", "Disable" },

	          { "23", "1", "^{STARTCODE B}^{FNC3}1000041", "EAN-8/JAN-8", "Enable" },
  	          { "23", "0", "^{STARTCODE B}^{FNC3}1000040", "EAN-8/JAN-8", "Disable" },

	          { "24", "1", "^{STARTCODE B}^{FNC3}1000031", "EAN-13/JAN-13", "Enable" },
  	          { "24", "0", "^{STARTCODE B}^{FNC3}1000030", "EAN-13/JAN-13", "Disable" },

	          { "25", "1", "^{STARTCODE B}^{FNC3}1000231", "Bookland", "Enable" },
  	          { "25", "0", "^{STARTCODE B}^{FNC3}1000230", "Bookland", "Disable" },


	          { "26", "1", "^{STARTCODE B}^{FNC3}91", "Coupon Codes", "Enable" },
  	          { "26", "0", "^{STARTCODE B}^{FNC3}91", "Coupon Codes", "Disable" },

	          { "30", "1", "^{STARTCODE B}^{FNC3}91", "CODE 128-A", "Enable" },
  	          { "30", "0", "^{STARTCODE B}^{FNC3}91", "CODE 128-A", "Disable" },

	          { "31", "1", "^{STARTCODE B}^{FNC3}91", "CODE 128-E", "Enable" },
  	          { "31", "0", "^{STARTCODE B}^{FNC3}91", "CODE 128-E", "Disable" },

	          { "32", "1", "^{STARTCODE B}^{FNC3}91", "CODE 128-E1", "Enable" },
  	          { "32", "0", "^{STARTCODE B}^{FNC3}91", "CODE 128-E1", "Disable" },
          
	          { "33", "1", "^{STARTCODE B}^{FNC3}91", "CODE 128 8/Jan 8", "Enable" },
  	          { "33", "0", "^{STARTCODE B}^{FNC3}91", "CODE 128 8/Jan 8", "Disable" },
          
	          { "34", "1", "^{STARTCODE B}^{FNC3}91", "CODE 128 13/Jan 13", "Enable" },
  	          { "34", "0", "^{STARTCODE B}^{FNC3}91", "CODE 128 13/Jan 13", "Disable" },

	          { "35", "1", "^{STARTCODE B}^{FNC3}91", "CODE 128 EAN", "Enable" },
  	          { "35", "0", "^{STARTCODE B}^{FNC3}91", "CODE 128 EAN", "Disable" },

	          { "36", "1", "^{STARTCODE B}^{FNC3}91", "CODE 128 Codes", "Enable" },
  	          { "36", "0", "^{STARTCODE B}^{FNC3}91", "CODE 128 Codes", "Disable" },

	          { "140", "0", "^{STARTCODE B}^{FNC3}2^{CODE C}^{05}^{08}^{00}", "BeepVolume", "HighVolume" },
  	          { "140", "1", "^{STARTCODE B}^{FNC3}2^{CODE C}^{05}^{08}^{01}", "BeepVolume", "MeduiumVolume" },
              { "140", "2", "^{STARTCODE B}^{FNC3}2^{CODE C}^{05}^{08}^{02}", "BeepVolume", "LowVolume" },

              { "145", "0", "^{STARTCODE B}^{FNC3}^{CODE C}^{20}^{50}^{CODE B}E00", "BeeperFrequency", "HighFrequency" },
  	          { "145", "1", "^{STARTCODE B}^{FNC3}^{CODE C}^{20}^{50}^{CODE B}E01", "BeeperFrequency", "MeduimFrequency" },
              { "145", "2", "^{STARTCODE B}^{FNC3}^{CODE C}^{20}^{50}^{CODE B}E02", "BeeperFrequency", "LowFrequency" },

            { "998", "8", "^{STARTCODE B}^{FNC3}^{CODE C}^{10}^{40}^{CODE B}601", "Parameter Scanning", "Enable Parameter Scanning" },
  	        { "998", "8", "^{STARTCODE B}^{FNC3}^{CODE C}^{10}^{40}^{CODE B}600", "Parameter Scanning", "Disable Parameter Scanning" },

            { "999", "9", "^{STARTCODE B}^{FNC3}91", "SetDefaults", "SetDefaults" },
        };

        /// <summary>
        /// Writes the built-in Synapse table to SynapseCableConn.XML in the current directory. The
        /// group name comes from the first column by hundreds: below 2 is Misc, then one band per
        /// cable. IDs of 1000 and above keep the previous row's group name.
        /// </summary>
        public static void SaveSynapseCableSetXML()
        {
            string groupName = "";
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("cable-connection");
            string groupId = "";

            // GetLength(0) is the row count of the two-dimensional table, and each row becomes one
            // cable-type element, in table order.
            for (int i = 0; i < SynapseBarcodeTable.GetLength(0); i++)
            {
                groupId = SynapseBarcodeTable[i, 0];

                // Each branch reparses the same text. A group that is not an integer throws out of
                // the method, since nothing here catches it. Example: "23" is below 100 and gets
                // the USB band, "501" falls in the 500 band, and "905" in the last band.
                if (int.Parse(groupId) < 2)
                    groupName = "Misc";
                else if (int.Parse(groupId) < 100)
                    groupName = "USB Configuration Host Params (Cable ID = XUA)";
                else if (int.Parse(groupId) < 200)
                    groupName = "IBM RS485 (Cable ID = XPA)";
                else if (int.Parse(groupId) < 300)
                    groupName = "IBM Wedge (Cable ID = XAA)";
                else if (int.Parse(groupId) < 400)
                    groupName = "Single RS232C (Cable ID = MHA)";
                else if (int.Parse(groupId) < 500)
                    groupName = "Single RS232C (Cable ID = MHA)";
                else if (int.Parse(groupId) < 600)
                    groupName = "SPCI  (Cable ID = XSA)";
                else if (int.Parse(groupId) < 700)
                    groupName = "SSI  (Cable ID = SSI)";
                else if (int.Parse(groupId) < 800)
                    groupName = "Obsolete MIA USB Settings";
                else if (int.Parse(groupId) < 900)
                    groupName = "MIA Host Configuration (Cable ID = MSB)";
                else if (int.Parse(groupId) < MAX_PARAM_BAROCDES)
                    groupName = "Blue Tooth Host";

                // Each row becomes its own cable-type element, carrying the group name as an
                // attribute, so rows of the same group are not merged under one element.
                XmlElement cableNode = doc.CreateElement("cable-type");
                cableNode.SetAttribute("group", groupName);

                XmlElement codeNode = doc.CreateElement("paramCode");
                XmlElement nameNode = doc.CreateElement("paramName");
                XmlElement valueNode = doc.CreateElement("ParamValue");
                XmlElement encodingNode = doc.CreateElement("Encoding");

                codeNode.InnerText = SynapseBarcodeTable[i, 1];
                nameNode.InnerText = SynapseBarcodeTable[i, 2];
                valueNode.InnerText = SynapseBarcodeTable[i, 3];
                encodingNode.InnerText = SynapseBarcodeTable[i, 4];

                cableNode.AppendChild(codeNode);
                cableNode.AppendChild(nameNode);
                cableNode.AppendChild(valueNode);
                cableNode.AppendChild(encodingNode);

                root.AppendChild(cableNode);
            }

            doc.AppendChild(root);
            // Save writes to a relative path. Unlike the loaders in this class, this method lets
            // an IO failure propagate to the caller.
            doc.Save(SYNAPSE_BARCODES_FILE);
        }


        /// <summary>
        /// Reads the shared BarcodeDef.XML under CommonApplicationData\123Scan2\DataFilePath into
        /// one list per scanner name. Any error ends loading silently and keeps the scanners read
        /// so far. Scanner names must be unique, and the table is never cleared, so a second load
        /// fails at the first duplicate name.
        /// </summary>
        public static void LoadParamBarcodeTable()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // The path is made of the common application data folder, a fixed folder name,
                // DataFilePath and BarcodeDef.XML. A missing or unreadable file throws and is
                // caught, so the table keeps whatever it held before.
                string barcodeData = File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\123Scan2\\"+DataFilePath+"\\BarcodeDef.XML");
                doc.LoadXml(barcodeData);

                // The document root must be ParamBarcodeList. Any other root makes
                // SelectSingleNode return null, the next call throws, and the load ends with
                // nothing added.
                XmlNodeList scannerList = doc.SelectSingleNode("ParamBarcodeList").SelectNodes("Scanner");

                string paramCode = "";
                string paramName = "";
                string encoding = "";
                string dataType = "";
                string paramValue = "";

                foreach (XmlNode node in scannerList)
                {
                    // A Scanner element without a name attribute throws here, which ends the load
                    // and skips this scanner and every later one.
                    string scanner = ((XmlAttribute)node.Attributes.GetNamedItem("name")).Value;

                    List<ParamInfo> paramsList = new List<ParamInfo>();
                    paramsList.Clear();

                    XmlNodeList barcodeList = node.SelectNodes("BarcodeParam");
                    // count numbers the entries from zero within each scanner and restarts for
                    // every scanner. It is handed to ParamInfo as its first argument.
                    int count = 0;
                    foreach (XmlNode barcodeNode in barcodeList)
                    {
                        // The fields are reset for every entry, so a missing element cannot carry
                        // the previous entry's text into this one.
                        paramCode = "";
                        paramName = "";
                        encoding = "";
                        dataType = "";
                        paramValue = "";

                        // Every BarcodeParam must carry a group attribute; a missing one throws
                        // and stops the load for this and all later scanners.
                        string grp = ((XmlAttribute)barcodeNode.Attributes.GetNamedItem("group")).Value;

                        // The child elements are optional, and a missing one leaves its field as
                        // the empty string set above. Element names are case-sensitive, so an
                        // element named "Encoding" is not read as "encoding".
                        XmlNode prmCode = barcodeNode.SelectSingleNode("paramCode");
                        XmlNode prmName = barcodeNode.SelectSingleNode("paramName");
                        XmlNode prmEnc = barcodeNode.SelectSingleNode("encoding");
                        XmlNode prmValDesc = barcodeNode.SelectSingleNode("ParamValueDesc");
                        XmlNode prmValue = barcodeNode.SelectSingleNode("ParamValue");
                        XmlNode prmDataType = barcodeNode.SelectSingleNode("paramDataType");

                        if (prmCode != null)
                        {
                            paramCode = prmCode.InnerText;
                            // Codes written as hex with a trailing "h" are stored without it, in
                            // the form GetBarcodeParameterEncoding compares against.
                            if (paramCode.EndsWith("h"))
                            {
                                // Example: "ECh" is stored as "EC", and "EC" written without the
                                // suffix is stored unchanged, so both spellings give the same
                                // code.
                                paramCode = paramCode.Substring(0, paramCode.Length - 1);
                            }
                        }

                        if (prmName != null)
                        {
                            paramName = prmName.InnerText;
                        }

                        if (prmEnc != null)
                        {
                            // Encoding text is stored raw. Its first character later selects the
                            // rule in GetBarcodeParameterEncoding, and the rest is split by
                            // position there.
                            encoding = prmEnc.InnerText;
                        }

                        if (prmDataType != null)
                        {
                            dataType = prmDataType.InnerText;
                        }

                        if (prmValue != null)
                        {
                            // A value without the suffix is stored as written, so "10" and "0Ah"
                            // both end up as "10".
                            paramValue = prmValue.InnerText;
                            // Values with a trailing "h" are converted from hex to decimal text.
                            // Example: "0Ah" becomes "10". Values above 7FFF overflow Int16 and
                            // stop the load.
                            if (paramValue.EndsWith("h"))
                            {
                                paramValue = paramValue.Substring(0, paramValue.Length - 1);
                                int paramId = Convert.ToInt16(paramValue, 16);
                                paramValue = paramId.ToString();
                            }
                        }

                        // Every entry gets data type S and group Symbologies, whatever the XML
                        // says. The XML group text is passed separately as grp, and the encoding
                        // is stored as read, for GetBarcodeParameterEncoding to parse.
                        ParamInfo info = new ParamInfo(count, paramCode, paramName, paramValue, paramCode, GlobalEnums.NGParaDataType.S, ParamGroup.Symbologies, grp, false, encoding);
                        // Every paramCode must be valid hex; an empty or other code throws and
                        // stops the load.
                        int paramID = Convert.ToInt32(paramCode, 16);
                        string hexParamID = paramID.ToString().ToUpper();
                        
                        // Entries are added only after the hex check. A failing code also drops
                        // the scanner being read, because its list reaches the table only after
                        // all of its entries have parsed.
                        paramsList.Add(info);
                        count++;
                    }

                    tblScannerParams.Add(scanner, paramsList);
                }
            }
            catch(Exception)
            {

            }


        }

        /// <summary>
        /// Converts a decimal string, or True/Enable/False/Disable in any case, to uppercase hex of
        /// at least two digits. Example: "255" gives "FF", "10" gives "0A" and "enable" gives "01".
        /// The sign is dropped, so "-5" gives "05". Text that is not a number gives "".
        /// </summary>
        public static string toHexStr(string num)
        {
            string str = "";
            int val = 0;

            try
            {
                // The keyword checks are case-insensitive here, unlike the Legend rule methods,
                // which accept only the exact spellings True, Enable, False and Disable. A null
                // num throws on ToLower, and the catch returns "".
                if (num.ToLower() == "true" || num.ToLower() == "enable")
                    num = "1";
                else if (num.ToLower() == "false" || num.ToLower() == "disable")
                    num = "0";

                // TryParse accepts decimal only, so "1A" fails and the result stays "". Math.Abs
                // throws for int.MinValue, and the catch turns that into "" as well.
                if (int.TryParse(num, out val))
                {
                    // Values longer than two digits are not cut. Example: "300" becomes "12C" and
                    // "1000" becomes "3E8".
                    str = Math.Abs(val).ToString("X");

                    for (int i = str.Length; i < 2; i++)
                        str = "0" + str;
                }
            }
            catch(Exception)
            {
                return "";
            }           

            return str;
        }

        /// <summary>
        /// Parses space-separated hex bytes, with or without "0x". Example: "0x1A 0x2B" gives
        /// {0x1A, 0x2B}. Empty tokens from repeated spaces are skipped; any bad token makes the
        /// whole result null.
        /// </summary>
        public static byte[] ToHexBuffer(string hexStr)
        {
            try
            {
                // The markers go before the split, so "0x1A0x2B" with no space becomes the single
                // token "1A2B", which overflows a byte and gives null. A null hexStr also ends in
                // the catch and gives null.
                hexStr = hexStr.Replace("0x", "");
                hexStr = hexStr.Replace("0X", "");

                string[] hexValues = hexStr.Split(' ');
                List<byte> list = new List<byte>();

                foreach (string hexValue in hexValues)
                {
                    // Only single spaces separate tokens. Commas, or tabs between values, stay
                    // inside a token and make byte.Parse fail, which turns the whole result into
                    // null.
                    if(hexValue.Length> 0)
                    list.Add(byte.Parse(hexValue, System.Globalization.NumberStyles.HexNumber));
                }

                return list.ToArray();
            }
            catch(Exception)
            {

            }

            return null;
        }

        public static bool IsHiddenArrayParam(int paramID)
        {
            // Only the IDs in the static list return true. Example: 646 is listed and gives true,
            // while 645, its neighbour ENABLE_DL_PARSING_ID, gives false.
            return ParamBarcodes.HiddenArrayParams.Contains(paramID);
        }

        /// <summary>
        /// Same conversion padded to padLen digits. Example: ("26", 4) gives "001A". Unparsable
        /// text gives "" instead of throwing.
        /// </summary>
        public static string toHexStr(string num, int padLen)
        {
            string str = "";

            try
            {
                if (num.ToLower() == "true" || num.ToLower() == "enable")
                    num = "1";
                else if (num.ToLower() == "false" || num.ToLower() == "disable")
                    num = "0";

                // int.Parse throws on non-numeric or out-of-range text, and the catch turns that
                // into "". Example: "true" becomes "1", which with padLen 4 gives "0001".
                str = Math.Abs(int.Parse(num)).ToString("X");

                // padLen is a minimum, not a width. Zero or less adds nothing, and a longer result
                // is never cut, so ("70000", 4) gives "11170".
                for (int i = str.Length; i < padLen; i++)
                    str = "0" + str;
            }
            catch(Exception)
            {
                return "";
            }
            
            return str;
        }

        /// <summary>
        /// Short N0 form: start prefix + "N0" + three-digit hex name + value. F uses the last hex
        /// digit, B pads to two digits and W to four. Example: name "2C", byte value "1" gives
        /// start+"N002C01". Types I, D, S and A give "".
        /// </summary>
        private static string NewGenericRuleN0(string PropNameCodeStr, string PropValCodeStr, GlobalEnums.NGParaDataType paramType)
        {
            string barcode = "";
            string strval = "";
            strval = PropValCodeStr;
            if (PropValCodeStr == "" || PropValCodeStr == null)
                strval = "00";

            // The name is left-padded to three characters but never cut, so a four-digit hex name
            // lengthens the record by one character. Example: "EC" becomes "0EC".
            for (int i = PropNameCodeStr.Length; i < 3; i++)
                PropNameCodeStr = "0" + PropNameCodeStr;

            switch (paramType)
            {
                case GlobalEnums.NGParaDataType.F:

                    // The flag value is taken straight from the argument, so an empty value cannot
                    // be used with F.
                    strval = PropValCodeStr;
                    // Only the last character survives. Example: "01" gives "1" and "0A" gives
                    // "A". An empty value throws here and is caught by GetBarcodeEncoding or
                    // GetBarcodeParameterEncoding, which both call this method inside a try.
                    strval = strval.Substring(strval.Length - 1, 1);

                    barcode = PARAM_BARCODE_START + "N0" + PropNameCodeStr.ToUpper() + strval.ToUpper();
                    break;

                case GlobalEnums.NGParaDataType.B:

                    strval = PropValCodeStr;
                    // Values longer than two characters are kept whole, so "12C" gives a
                    // three-digit field. An empty value is padded up to "00".
                    for (int i = strval.Length; i < 2; i++)
                        strval = "0" + strval;

                    barcode = PARAM_BARCODE_START + "N0" + PropNameCodeStr.ToUpper() + strval.ToUpper();
                    break;

                case GlobalEnums.NGParaDataType.W:

                    strval = PropValCodeStr;
                    // Example: "3E8" becomes "03E8", and an empty value becomes "0000".
                    for (int i = strval.Length; i < 4; i++)
                        strval = "0" + strval;

                    barcode = PARAM_BARCODE_START + "N0" + PropNameCodeStr.ToUpper() + strval.ToUpper();
                    break;

                // These types make this method return "". GetBarcodeEncoding sends them to
                // GenericN6Rule instead, while GetBarcodeParameterEncoding's N branch passes them
                // here and gets "".
                case GlobalEnums.NGParaDataType.I:
                    break;
                case GlobalEnums.NGParaDataType.D:
                    break;
                case GlobalEnums.NGParaDataType.S:
                    break;

                case GlobalEnums.NGParaDataType.A:
                    break;
            }

            return barcode;
        }

        /// <summary>
        /// Strips the trailing V placeholders and appends the value sized by type: F takes the last
        /// hex digit, B two digits, W four. Example: template "50C05VV" with byte value "B" gives
        /// start+"50C050B". Types other than F, B and W give "".
        /// </summary>
        private static string GenericValueReplace(string encoding, string PropValCodeStr, GlobalEnums.NGParaDataType paramType)
        {
            string barcode = "";

            string strval = "";
            strval = PropValCodeStr;
            if (PropValCodeStr == "" || PropValCodeStr == null)
                strval = "00";

            char[] delChar = { 'V' };
            char[] delChar2 = { 'V', 'V' };
            char[] delChar3 = { 'V', 'V', 'V', 'V' };

            // TrimEnd removes every trailing 'V' on the first call, whatever the run length.
            encoding = encoding.TrimEnd(delChar);
            encoding = encoding.TrimEnd(delChar2);
            encoding = encoding.TrimEnd(delChar3);

            switch (paramType)
            {
                case GlobalEnums.NGParaDataType.F:

                    strval = PropValCodeStr;
                    // As in NewGenericRuleN0, only the last hex digit is kept and an empty value
                    // throws. GetBarcodeParameterEncoding, the only caller here, catches that and
                    // returns "".
                    strval = strval.Substring(strval.Length - 1, 1);

                    barcode = PARAM_BARCODE_START + encoding + strval.ToUpper();
                    break;

                case GlobalEnums.NGParaDataType.B:

                    strval = PropValCodeStr;
                    // Example: template "ABCVV" with value "5" gives start+"ABC05". With value
                    // "12C" the field grows to three digits, because nothing is cut.
                    for (int i = strval.Length; i < 2; i++)
                        strval = "0" + strval;

                    barcode = PARAM_BARCODE_START + encoding + strval.ToUpper();
                    break;

                case GlobalEnums.NGParaDataType.W:

                    strval = PropValCodeStr;
                    // Example: template "ABCVVVV" with value "3E8" gives start+"ABC03E8".
                    for (int i = strval.Length; i < 4; i++)
                        strval = "0" + strval;

                    barcode = PARAM_BARCODE_START + encoding + strval.ToUpper();
                    break;
            }

            return barcode;
        }

        /// <summary>
        /// Text N5 record followed by a space separator. The first record starts with "N5", and
        /// later ones continue from prefixParamData.
        /// </summary>
        public static string GenericN5Rule(string configBarcodes, bool firstParam, string prefixParamData, bool withPrefix)
        {
            string barcode = "";
            // prefixParamData is ignored for the first record, and configBarcodes is appended as
            // given. Example: "ABC" gives "N5ABC " as the first record and, with prefix "X", "XABC
            // " as a later one.
            if (firstParam)
                 barcode = "N5" + configBarcodes + " ";
                else
                 barcode = prefixParamData + configBarcodes + " ";

            // withPrefix puts PARAM_BARCODE_START in front of the whole result, including any
            // prefixParamData.
            if (withPrefix)
                barcode = PARAM_BARCODE_START + barcode;

            return barcode;
        }

        /// <summary>
        /// ADF variant: prefixParamData always comes first, "N5" is added only for the first
        /// record, and no separator is appended.
        /// </summary>
        public static string GenericN5ADFRule(string configBarcodes, bool firstParam, string prefixParamData, bool withPrefix)
        {
            string barcode = "";
            // Example: prefix "P" and "ABC" give "PN5ABC" for the first record and "PABC" for a
            // later one, with no trailing space in either.
            if (firstParam)
                barcode = prefixParamData + "N5" + configBarcodes;
            else
                barcode = prefixParamData + configBarcodes;

            if (withPrefix)
                barcode = PARAM_BARCODE_START + barcode;

            return barcode;
        }

        //f DS4308 CDRH ADF programmable rules with page&prop Name hex. 
        public static string GenericN6Rule(string PropNameHexStr, string PropValHexStr, string PropValue, GlobalEnums.NGParaDataType paramType, bool firstParam, string prefixParamData, bool withPrefix)
        {
            string barcode = "";
            string strval = PropValHexStr;
            // The "00" default is written into PropValHexStr, which the F, B and W cases read. An
            // empty value therefore gives "0", "00" or "0000" there, where NewGenericRuleN0 would
            // throw for F.
            if (PropValHexStr == "" || PropValHexStr == null)
                PropValHexStr = "00";

            for (int i = PropNameHexStr.Length; i < 3; i++)
                PropNameHexStr = "0" + PropNameHexStr;

            // barcode is still empty at this point, so it becomes just "N6" or the prefix before
            // the type letter is added.
            if (firstParam)
            {
                barcode = "N6" + barcode;
            }
            else
                barcode = prefixParamData + barcode;

            switch (paramType)
            {
                case GlobalEnums.NGParaDataType.F:
                    strval = PropValHexStr;
                    strval = strval.Substring(strval.Length - 1, 1);
                    // Example: name "EC" and value "01" give "0EC" and "1", so a first record
                    // reads "N6F0EC1".
                    barcode = barcode + "F" + PropNameHexStr.ToUpper() + strval.ToUpper();
                    break;

                case GlobalEnums.NGParaDataType.B:

                    strval = PropValHexStr;
                    for (int i = strval.Length; i < 2; i++)
                        strval = "0" + strval;

                    // Example: name "4A" and value "5" give "N6B04A05" as a first record.
                    barcode = barcode + "B" + PropNameHexStr.ToUpper() + strval.ToUpper();
                    break;

                case GlobalEnums.NGParaDataType.W:

                    strval = PropValHexStr;
                    for (int i = strval.Length; i < 4; i++)
                        strval = "0" + strval;

                    // Example: name "12C" and value "3E8" give "N6W12C03E8" as a first record.
                    barcode = barcode + "W" + PropNameHexStr.ToUpper() + strval.ToUpper();
                    break;

                case GlobalEnums.NGParaDataType.S:
                    // Property 268 (hex) is a fixed 16-character field: longer text is cut to 16
                    // characters and shorter text is padded with spaces.
                    if (PropNameHexStr == "268")//Scanner Identifier
                    {
                        // A null PropValue throws on Length, here or in the length field below,
                        // and the exception leaves this method; GetBarcodeEncoding catches it and
                        // returns "".
                        if (PropValue.Length > 16)
                        {
                            PropValue = PropValue.Substring(0, 16);
                        }
                        else if (PropValue.Length < 16)
                        {
                            // Example: "ABC" becomes "ABC" followed by thirteen spaces, so its
                            // length field below reads "10".
                            PropValue = PropValue.PadRight(16, ' ');
                        }
                    }

                    // String record: two-hex-digit length, a "00" current-length field, then the
                    // text itself. Example: "ABC" on "1F3" gives "N6S1F30300ABC".
                    string hex = PropValue.Length.ToString("X2");
                    String valLen = "00";
                    barcode = barcode + "S" + PropNameHexStr.ToUpper() + hex + valLen + PropValue;
                    break;
                case GlobalEnums.NGParaDataType.A:

                    // Array values arrive as "0x.." hex text; the prefixes and spaces are removed
                    // so only hex digits remain.
                    strval = PropValue.Replace("0x0", "").Replace("0x", "");
                    // Example: "0x1A 0x2B" becomes "1A2B", while "0x01 0x02" becomes "12", because
                    // each "0x0" is removed as a unit and takes the zero with it.
                    strval = strval.Replace("0X0", "").Replace("0X", "");
                    strval = strval.Replace(" ", "");
                    // toHexStr("1755") is "6DB". That property uses the "A" form with a fixed
                    // "0800" header; every other array is sent as an S record sized by its
                    // hex-digit count.
                    if (toHexStr("1755").ToUpper() == PropNameHexStr.ToUpper())
                    {
                        // Example: with value "0A0B" this gives "N6A6DB08000A0B" as a first
                        // record. The whole appended part is upper-cased, including the hex value.
                        barcode +=("A"+ PropNameHexStr+"0800" + strval).ToUpper();
                    }
                    else
                    { 
                        string hex1 = strval.Length.ToString("X2");
                        String valLen1 = "00";
                        // Example: "1A2B" on name "6B" gives "N6S06B04001A2B". Unlike the A form,
                        // the hex digits are not upper-cased here.
                        barcode = barcode + "S" + PropNameHexStr.ToUpper() + hex1 + valLen1 + strval;
                    }
                    break;
                case GlobalEnums.NGParaDataType.I:
                    try
                    {
                        int value;
                        // A value that does not parse leaves 0, so the rule carries "00000000"
                        // instead of failing. Example: 1000 becomes "000003E8". Negative values
                        // come out as eight digits of two's complement, for example -1 becomes
                        // "FFFFFFFF".
                        int.TryParse(PropValue, out value);
                        String hexVal = Convert.ToString(value, 16).ToUpper();
                        for (int i = hexVal.Length; i < 8; i++)
                            hexVal = "0" + hexVal;
                        barcode = barcode + "D" + PropNameHexStr.ToUpper() + hexVal;
                    }
                    catch (Exception)
                    {
                        //Invalid paramerter error                        
                    }
                    break;

                case GlobalEnums.NGParaDataType.D:
                    try
                    {
                        int value;
                        // D uses the same encoding as I, with the same "D" letter, eight-digit
                        // width and zero default for text that does not parse.
                        int.TryParse(PropValue, out value);
                        String hexVal = Convert.ToString(value, 16).ToUpper();
                        for (int i = hexVal.Length; i < 8; i++)
                            hexVal = "0" + hexVal;
                        barcode = barcode + "D" + PropNameHexStr.ToUpper() + hexVal;
                    }
                    catch (Exception)
                    {
                        //Invalid paramerter error                        
                    }
                    break;
            }

            if (withPrefix)
                barcode = PARAM_BARCODE_START + barcode;

            return barcode;
        }

        /// <summary>
        /// Removes "0x"/"0X" markers and spaces. A "0x0" is removed as a unit, so the zero after
        /// the marker goes with it.
        /// </summary>
        public static string GetHexDigits(string PropValStr)
        {
            char[] delChar = { 'x', 'X' };
            // Example: "0x10 0x20" becomes "1020", but "0x05" becomes "5". A null argument throws
            // on the first Replace.
            PropValStr = PropValStr.Replace("0x0", ""); 
            PropValStr = PropValStr.Replace("0x", "");
            PropValStr = PropValStr.Replace("0X0", "");
            PropValStr = PropValStr.Replace("0X", "");
            PropValStr = PropValStr.Replace(" ", "");

            return PropValStr;
        }

        //f DS4308 CDRH ADF programmable rules with page&prop Name hex. 
        public static byte[] GenericN6HexRule(byte[] page, byte[] PropName, byte[] PropValue, GlobalEnums.NGParaDataType paramType, bool firstParam, byte[] prefixParamData)
        {
            byte[] barcode = null;
              byte[] rule = null;

            byte[] n6 = System.Text.Encoding.ASCII.GetBytes("N6");

            switch (paramType)
            {
                case GlobalEnums.NGParaDataType.F:

                    // Example: page {0x00}, name {0xEC} and value {0x01} give {'F', 0x00, 0xEC,
                    // 0x01}.
                    rule = new byte[4];
                    System.Array.Copy(System.Text.Encoding.ASCII.GetBytes("F"), 0, rule, 0, 1);

                    System.Array.Copy(page, 0, rule, 1, 1);
                    System.Array.Copy(PropName, 0, rule, 2, 1);
                    System.Array.Copy(PropValue, 0, rule, 3, 1);

                    break;

                case GlobalEnums.NGParaDataType.B:

                    rule = new byte[5];
                    System.Array.Copy(System.Text.Encoding.ASCII.GetBytes("B"), 0, rule, 0, 1);

                    System.Array.Copy(page, 0, rule, 1, 1);
                    System.Array.Copy(PropName, 0, rule, 2, 1);
                    System.Array.Copy(PropValue, 0, rule, 3, 2);

                    break;

                case GlobalEnums.NGParaDataType.W:

                    rule = new byte[7];
                    System.Array.Copy(System.Text.Encoding.ASCII.GetBytes("W"), 0, rule, 0, 1);

                    System.Array.Copy(page, 0, rule, 1, 1);
                    System.Array.Copy(PropName, 0, rule, 2, 1);
                    System.Array.Copy(PropValue, 0, rule, 3, 4);
                
                    break;

                case GlobalEnums.NGParaDataType.S:

                    // The string rule is five header bytes plus the value. Example: a 3-byte value
                    // gives an 8-byte rule whose fourth byte is 3 and whose fifth byte is 0.
                    rule = new byte[5 + PropValue.Length];
                    byte[] MaxValLength = new byte[1];
                    byte[] CurValLength = new byte[1];
                    // The length is cast to a byte, so it wraps for values of 256 bytes or more.
                    MaxValLength[0] = (byte)PropValue.Length;
                    CurValLength[0] = 0;
                    
                    System.Array.Copy(System.Text.Encoding.ASCII.GetBytes("S"), 0, rule, 0, 1);

                    System.Array.Copy(page, 0, rule, 1, 1);
                    System.Array.Copy(PropName, 0, rule, 2, 1);
                    System.Array.Copy(MaxValLength, 0, rule, 3, 1);
                    System.Array.Copy(CurValLength, 0, rule, 4, 1);
                    System.Array.Copy(PropValue, 0, rule, 5, PropValue.Length);
                    break;
                case GlobalEnums.NGParaDataType.A:

                    // Arrays use the same "S" letter and five-byte header as strings, so the two
                    // kinds look alike in the output.
                    rule = new byte[5 + PropValue.Length];
                    byte[] MaxValLength1 = new byte[1];
                    byte[] CurValLength2 = new byte[1];
                    MaxValLength1[0] = (byte)PropValue.Length;
                    CurValLength2[0] = 0;

                    System.Array.Copy(System.Text.Encoding.ASCII.GetBytes("S"), 0, rule, 0, 1);

                    System.Array.Copy(page, 0, rule, 1, 1);
                    System.Array.Copy(PropName, 0, rule, 2, 1);
                    System.Array.Copy(MaxValLength1, 0, rule, 3, 1);
                    System.Array.Copy(CurValLength2, 0, rule, 4, 1);
                    System.Array.Copy(PropValue, 0, rule, 5, PropValue.Length);
                    break;
                case GlobalEnums.NGParaDataType.I:
                case GlobalEnums.NGParaDataType.D:

                    // Integer types take eight value bytes after a "D", the same count as the
                    // eight hex characters GenericN6Rule writes for them.
                    rule = new byte[11];
                    System.Array.Copy(System.Text.Encoding.ASCII.GetBytes("D"), 0, rule, 0, 1);

                    System.Array.Copy(page, 0, rule, 1, 1);
                    System.Array.Copy(PropName, 0, rule, 2, 1);
                    System.Array.Copy(PropValue, 0, rule, 3, 8);

                    break;
            }

            // The first rule of a barcode starts with "N6"; later rules are appended after
            // prefixParamData with no second "N6".
            if (firstParam)
            {
                // If paramType matched no case, rule is still null here, and rule.Length throws to
                // the caller.
                barcode = new byte[2 + rule.Length];
                System.Array.Copy(n6, 0, barcode, 0, 2);

                System.Array.Copy(rule, 0, barcode, 2, rule.Length);
            }
            else
            {
                // prefixParamData must be non-null for later records. It is copied whole in front
                // of the new rule, so passing the previous result chains several rules into one
                // buffer.
                barcode = new byte[prefixParamData.Length + rule.Length];
                System.Array.Copy(prefixParamData, 0, barcode, 0, prefixParamData.Length);
                System.Array.Copy(rule, 0, barcode, prefixParamData.Length, rule.Length);
            }

            return barcode;
        }

        //f DS4308 CDRH ADF params with page&prop Name hex. 
        public static bool GenericN6ArrayParam(string PropNameHexStr, byte[] PropVal, int offSet, out byte[] outputBuff)
        {
            // Builds one array record: "N6S", the three-digit hex name, a two-digit hex length and
            // a two-digit hex offset, then the raw bytes. Example: name "6DB" with 16 bytes at
            // offset 32 gives the header "N6S6DB1020", followed by the 16 bytes. A null PropVal
            // throws inside, and the catch returns false with null.
            try
            {
                for (int i = PropNameHexStr.Length; i < 3; i++)
                    PropNameHexStr = "0" + PropNameHexStr;

                int temp = PropVal.Length;
                string strTemp1 = temp.ToString("X2");

                string strTemp2 = offSet.ToString("X2");

                // Lengths or offsets above 0xFF format to three digits, and the record is refused.
                if (strTemp1.Length > 2 || strTemp2.Length > 2)
                {
                    outputBuff = null;
                    return false;
                }

                string temp2 = "N6S" + PropNameHexStr.ToUpper() + strTemp1 + strTemp2;

                byte[] array1 = System.Text.Encoding.ASCII.GetBytes(temp2);
                byte[] array2 = PropVal;

                // The header is ASCII, one byte per character, so the buffer holds exactly the
                // header followed by PropVal.
                byte[] ouputBuff = new byte[array1.Length + temp];

                System.Array.Copy(array1, 0, ouputBuff, 0, array1.Length);
                System.Array.Copy(array2, 0, ouputBuff, array1.Length, array2.Length);

                outputBuff = ouputBuff;

                return true;
            }
            catch(Exception)
            {

            }

            outputBuff = null;
            return false;
        }

        //f DS4308 CDRH ADF params with page&prop Name hex. 
        public static bool GenericN6ArrayParamList(string PropNameHexStr, byte[] PropVal, int BuffSize, out byte[] outBuffer)
        {
            // Splits PropVal into BuffSize-byte data chunks, encodes each with GenericN6ArrayParam
            // at its starting offset, and joins all the records into one array. Unlike the
            // extended form, BuffSize counts data bytes only, not the header. Example: 40 bytes
            // with BuffSize 16 give records at offsets 0 and 16, then an 8-byte remainder at
            // offset 32.
            try
            {
                // This divides by BuffSize, so BuffSize must be positive; zero throws, and the
                // exception is caught as a false return.
                int quotient = PropVal.Length / BuffSize;
                int offSet = 0;

                List<byte> list = new List<byte>();

                // A null PropVal, an empty name or a chunk size above 255 gives false with null;
                // 255 is the largest length the two-digit field can carry.
                if ((PropVal == null) || (PropNameHexStr.Length == 0))
                {
                    outBuffer = null;
                    return false;
                }
                else if (BuffSize > 255)
                {
                    outBuffer = null;
                    return false;
                }


                for (int i = 0; i < quotient; i++)
                {
                    byte[] substr = new byte[BuffSize];
                    // Each chunk is a copy, so PropVal itself is never modified.
                    System.Array.Copy(PropVal, offSet, substr, 0, BuffSize);

                    byte[] ouputBuff = null;

                    bool ret = GenericN6ArrayParam(PropNameHexStr, substr, offSet, out ouputBuff);
                    offSet += BuffSize;

                    // Once the offset passes 255 it no longer fits in a two-digit field, so
                    // building stops here and the records made so far are returned with false.
                    if ((ret == false) || offSet > 255)
                    {
                        outBuffer = list.ToArray();
                        return false;
                    }
                    else
                    {
                        list.AddRange(ouputBuff);
                    }
                }

                // The remainder chunk carries the final offset, which is at most 255 here.
                if (offSet < PropVal.Length)
                {
                    // This branch runs only when the length is not a multiple of BuffSize; an
                    // exact multiple finishes in the loop with no remainder record.
                    byte[] substr = new byte[PropVal.Length - offSet];
                    System.Array.Copy(PropVal, offSet, substr, 0, PropVal.Length - offSet);

                    byte[] ouputBuff = null;

                    bool ret = GenericN6ArrayParam(PropNameHexStr, substr, offSet, out ouputBuff);

                    if (ret == false)
                    {
                        outBuffer = list.ToArray();
                        return false;
                    }
                    else
                    {
                        list.AddRange(ouputBuff);
                    }
                }

                outBuffer = list.ToArray();
               
                 return true;
            }   
            catch(Exception)
            {

            }

            outBuffer = null;
            return false;
        }


        /// <summary>
        /// Splits propVal into "N6s" records that each fit in bufferSize bytes including the
        /// header, and returns one byte array per record. The header is "N6s" (3) + name (3) +
        /// length (4 hex) + offset (4 hex) = 14 bytes, so each chunk carries bufferSize - 14 data
        /// bytes. Example: bufferSize 64 gives 50-byte chunks; 120 bytes become records at offsets
        /// 0 and 50, then a 20-byte remainder at offset 100.
        /// </summary>
        public static bool GenericN6ExtendedArrayParamList(string propNameHexStr, byte[] propVal, int bufferSize, out List<byte[]> outBuffer)
        {
            try
            {
                //Validations
                if ((propVal == null) || (propNameHexStr.Length == 0))
                {
                    outBuffer = null;
                    return false;
                }
                else if (bufferSize > 65535)
                {
                    outBuffer = null;
                    return false;
                }

                int offSet = 0;

                //Calculate Header
                string header_sample = "N6s";
                int propNameHex_headerLength = 3;
                string propLengthHex_headerLength = "0000";
                string propOffsetHex_headerLength = "0000";

                int headerLength = header_sample.Length + propNameHex_headerLength + propLengthHex_headerLength.Length + propOffsetHex_headerLength.Length;
                // At exactly 14 the chunk size is zero, so the division below throws, and the
                // catch returns false with null.
                int buffer_eachIterationLength = bufferSize - headerLength;

                int quotient = propVal.Length / (buffer_eachIterationLength);

                outBuffer = new List<byte[]>();

                for (int i = 0; i < quotient; i++)
                {
                    byte[] substr = new byte[(bufferSize-headerLength)];
                    // Each full chunk is a copy of bufferSize minus 14 bytes, taken at the running
                    // offset.
                    System.Array.Copy(propVal, offSet, substr, 0, (bufferSize - headerLength));

                    byte[] outPutBuff = null;

                    bool ret = GenericN6ExtendedArrayParam(propNameHexStr, substr, offSet, out outPutBuff);
                    offSet += (bufferSize - headerLength);

                    // The running offset must stay within 65535 after every full chunk. On failure
                    // the method returns false, and outBuffer keeps the records already added.
                    if ((ret == false) || offSet > 65535)
                    {
                        return false;
                    }
                    else
                    {
                        outBuffer.Add(outPutBuff);
                    }
                }

                //For remaining property values
                if (offSet < propVal.Length)
                {
                    // The last record carries the final offset, which the loop has already checked
                    // is at most 65535.
                    byte[] substr = new byte[propVal.Length - offSet];
                    System.Array.Copy(propVal, offSet, substr, 0, propVal.Length - offSet);

                    byte[] outPutBuff = null;

                    bool ret = GenericN6ExtendedArrayParam(propNameHexStr, substr, offSet, out outPutBuff);

                    if (ret == false)
                    {
                        return false;
                    }
                    else
                    {
                        outBuffer.Add(outPutBuff);
                    }
                }

                return true;
            }
            catch(Exception)
            {

            }

            // Reached only through the catch. outBuffer is reset to null here, so records added
            // before the exception are discarded, unlike the false returns inside the loop, which
            // keep them.
            outBuffer = null;
            return false;
        }

        /// <summary>
        /// Builds one "N6s" record: name padded to three hex digits, then data length and offset as
        /// four hex digits each, then the raw bytes. Example: name "6B", 20 bytes at offset 100
        /// gives the header "N6s06B00140064".
        /// </summary>
        public static bool GenericN6ExtendedArrayParam(string propNameHexStr, byte[] propVal, int offSet, out byte[] outputBuff)
        {
            // Same layout as GenericN6ArrayParam, but with a lowercase "s" and four-digit length
            // and offset fields, so each can reach 0xFFFF. A null propVal throws inside, and the
            // catch returns false with null.
            try
            {
                //Validations
                for (int i = propNameHexStr.Length; i < 3; i++)
                    propNameHexStr = "0" + propNameHexStr;

                int temp = propVal.Length;
                string strTemp1 = temp.ToString("X4");

                string strTemp2 = offSet.ToString("X4");

                // "X4" yields more than four digits once a value exceeds 0xFFFF; such records are
                // refused.
                if (strTemp1.Length > 4 || strTemp2.Length > 4)
                {
                    outputBuff = null;
                    return false;
                }

                string temp2 = "N6s" + propNameHexStr.ToUpper() + strTemp1 + strTemp2;

                byte[] array1 = System.Text.Encoding.ASCII.GetBytes(temp2);
                byte[] array2 = propVal;

                byte[] ouputBuff = new byte[array1.Length + temp];

                System.Array.Copy(array1, 0, ouputBuff, 0, array1.Length);
                System.Array.Copy(array2, 0, ouputBuff, array1.Length, array2.Length);

                outputBuff = ouputBuff;

                return true;
            }
            catch(Exception)
            {

            }

            outputBuff = null;
            return false;
        }

        /// <summary>
        /// Rule 1 barcode: start + "1" + section + three-digit offset/bit + value. Example: section
        /// "05", offset "12", value "1" gives start+"1050121". The offset is cut to three
        /// characters or zero-padded up to them; a value that is not True/False/Enable/Disable must
        /// parse as an integer or this throws.
        /// </summary>
        private static string LegendBoolRule(string sectionNo, string ParamOffsetBitNum, string PropValCodeStr)
        {
            try
            {
                int val = 0;
                string temp = "";

                // Only these exact spellings map to 1 or 0. "true" in lower case falls through to
                // Int32.Parse and throws.
                if (PropValCodeStr == "True" || PropValCodeStr == "Enable")
                {
                    val = 1;
                    temp = val.ToString();
                }
                else if (PropValCodeStr == "False" || PropValCodeStr == "Disable")
                {
                    val = 0;
                    temp = val.ToString();
                }
                else
                {
                    // The parsed number is only a check, and the original text goes into the
                    // barcode. Int32.Parse is decimal, so a hex digit such as "A" throws, and
                    // GetBarcodeParameterEncoding's catch turns that into "".
                    val = Int32.Parse(PropValCodeStr);
                    temp = PropValCodeStr;
                }

                if (PropValCodeStr.Length >= 2)
                    PropValCodeStr = PropValCodeStr.Substring(PropValCodeStr.Length - 1, 1);

                // Example: "12" becomes "012", "1234" is cut to "123", and an empty offset stays
                // empty.
                if (ParamOffsetBitNum.Length > 3)
                    ParamOffsetBitNum = ParamOffsetBitNum.Substring(0, 3);
                else if (ParamOffsetBitNum.Length == 2)
                    ParamOffsetBitNum = "0" + ParamOffsetBitNum;
                else if (ParamOffsetBitNum.Length == 1)
                    ParamOffsetBitNum = "00" + ParamOffsetBitNum;

                return PARAM_BARCODE_START + "1" + sectionNo + ParamOffsetBitNum + temp;
            }
            catch (System.Exception)
            {
                // The catch only rethrows, so errors reach the caller unchanged.
                throw;
            }
        }

        private static string LegendKeyPadRule(string sectionNo, string ParamOffsetBitNum, string Numdigits, string LowBound, string HighBound)
        {
            if (ParamOffsetBitNum.Length > 2)
                ParamOffsetBitNum = ParamOffsetBitNum.Substring(0, 2);
            else if (ParamOffsetBitNum.Length == 1)
                ParamOffsetBitNum = "0" + ParamOffsetBitNum;

            return PARAM_BARCODE_START + "2" + sectionNo + ParamOffsetBitNum + Numdigits + LowBound + HighBound;
        }

        /// <summary>
        /// Rule 2 barcode: start + "2" + section + two-digit name + two-digit value. One-character
        /// inputs get a leading zero.
        /// </summary>
        private static string LegendByteRule(string sectionNo, string PropNameCodeStr, string PropValCodeStr)
        {
            int val = 0;
            string temp = "";

            // Only the exact words True, Enable, False and Disable are mapped. Any other text,
            // including hex already converted by the caller, is used unchanged.
            if (PropValCodeStr == "True" || PropValCodeStr == "Enable")
            {
                val = 1;
                temp = val.ToString();
            }
            else if (PropValCodeStr == "False" || PropValCodeStr == "Disable")
            {
                val = 0;
                temp = val.ToString();
            }
            else
                temp = PropValCodeStr;

            if (PropNameCodeStr.Length == 1)
                PropNameCodeStr = "0" + PropNameCodeStr;

            if (temp.Length == 1)
                temp = "0" + temp;

            // Example: section "12", name "3" and value "True" give start+"2120301". Names or
            // values longer than two characters are kept whole.
            return PARAM_BARCODE_START + "2" + sectionNo + PropNameCodeStr + temp;

        }

        /// <summary>
        /// Same layout as the byte rule but tagged "3" for keypad ranges.
        /// </summary>
        private static string KeyPadRangeRule(string sectionNo, string PropNameCodeStr, string PropValCodeStr)
        {
            int val = 0;
            string temp = "";

            // Example: section "05", name "10" and value "3" give start+"3051003".
            if (PropValCodeStr == "True" || PropValCodeStr == "Enable")
            {
                val = 1;
                temp = val.ToString();
            }
            else if (PropValCodeStr == "False" || PropValCodeStr == "Disable")
            {
                val = 0;
                temp = val.ToString();
            }
            else
                temp = PropValCodeStr;

            if (PropNameCodeStr.Length == 1)
                PropNameCodeStr = "0" + PropNameCodeStr;

            if (temp.Length == 1)
                temp = "0" + temp;

            return PARAM_BARCODE_START + "3" + sectionNo + PropNameCodeStr + temp;

        }

        /// <summary>
        /// Legacy lookup: finds the parameter in the scanner's table and encodes the value
        /// according to the first character of its stored encoding. An unknown scanner or parameter
        /// gives "".
        /// </summary>
        public static string GetBarcodeParameterEncoding(string PropNameCode, string PropValue, GlobalEnums.NGParaDataType datType, string scannerName)
        {
            string barcode = "";

            string PropNameHex = "";
            string encodingVal = "";
            String encType = "";

            PropNameHex = ParamBarcodes.toHexStr(PropNameCode);

            List<ParamInfo> paramsInfo = new List<ParamInfo>();
            
            try
            {
                // A scanner missing from the table returns "" here, which lets GetBarcodeEncoding
                // move on to its next lookup.
                if(tblScannerParams.ContainsKey(scannerName))
                {
                    paramsInfo = tblScannerParams[scannerName];
                }
                else
                {
                   
                    return "";
                }

            }
            catch(KeyNotFoundException)
            {
                scannerName = "DS6707";
                paramsInfo = tblScannerParams[scannerName];
            }

            try
            {
                ParamInfo matchParam = null;
                bool found = false;

                foreach(ParamInfo info in paramsInfo)
                {
                    // Table codes are stored as hex without the trailing "h", so the decimal ID is
                    // converted for comparison. Example: 236 becomes "EC". PropNameCode must be
                    // decimal, or the exception is caught and "" is returned.
                    string hexParamCode = Convert.ToInt32(PropNameCode).ToString("X");
                    // The stored code is upper-cased, so lowercase hex in the XML still matches,
                    // but leading zeros do not: "0EC" never equals "EC". The loop stops at the
                    // first match, so a code listed twice uses its first entry.
                    if (info.paramCode.ToUpper().Equals(hexParamCode))
                    {
                        matchParam = info;
                        found = true;
                        break;
                    }
                }

                if (!found)
                    return "";

                // Only the parameter code is matched, not the value, and the value is encoded into
                // the stored template below.
                encodingVal = matchParam.ParamEncoding;

                if (encodingVal != null && encodingVal.Length > 0)
                {
                    // The first character picks the rule. Encodings must be at least six
                    // characters long for rule 1 and five for rules 2, 3 and N; shorter ones throw
                    // in Substring, and the catch returns "".
                    encType = encodingVal.Substring(0, 1);

                    switch (encType)
                    {
                        case "1":
                            // Rule 1 encoding layout: character 0 is the rule, characters 1-2 the
                            // section, and characters 3-5 the offset and bit. The value is reduced
                            // to its last hex digit, so "01" becomes "1".
                            string sectionNo1 = encodingVal.Substring(1, 2);
                            // Example: encoding "105012" with value "1" gives section "05", offset
                            // "012" and hex "01", cut to "1", so the result is start+"1050121".
                            string paramOffsetBitNumber = encodingVal.Substring(3, 3);
                            string paramValue = toHexStr(PropValue);
                            paramValue = paramValue.Substring(paramValue.Length - 1, 1);
                            barcode = ParamBarcodes.LegendBoolRule(sectionNo1, paramOffsetBitNumber, paramValue);
                            break;

                        case "2":
                            // Rules 2 and 3 use a two-character offset at characters 3-4 after the
                            // two-character section.
                            string sectionNo = encodingVal.Substring(1, 2);
                            // Example: encoding "20508" with value "10" gives section "05", offset
                            // "08" and hex "0A", so the result is start+"205080A".
                            string paramOffbit = encodingVal.Substring(3, 2);
                            string paramHex = toHexStr(PropValue);
                            barcode = ParamBarcodes.LegendByteRule(sectionNo, paramOffbit, paramHex);
                            break;

                        case "3":
                            // Rule 3 splits the encoding exactly as rule 2 does and hands the
                            // parts to KeyPadRangeRule.
                            string sectionNo2 = encodingVal.Substring(1, 2);
                            string paramOffValue = encodingVal.Substring(3, 2);
                            string paramCode = toHexStr(PropValue);
                            barcode = ParamBarcodes.KeyPadRangeRule(sectionNo2, paramOffValue, paramCode);
                            break;

                        case "N":
                            // N rule layout: character 2 is the page and characters 3-4 the
                            // property offset; together they form the three-digit N0 name.
                            string curBit = encodingVal.Substring(0, 2);
                            // Example: encoding "N0123" gives page "1" and offset "23", so the
                            // name is "123"; with data type B and value "5" the result is
                            // start+"N012305".
                            string page = encodingVal.Substring(2, 1);
                            string propOffset = encodingVal.Substring(3, 2);

                            string propValStr = toHexStr(PropValue);
                            barcode = NewGenericRuleN0(page+propOffset, propValStr, datType);
                            break;

                        default:
                            // Any other encoding is a template ending in V placeholders that the
                            // hex value replaces.
                            if (encodingVal != "")//finally replace param value
                            {
                                // The number of value digits comes from datType alone, and the
                                // count of V placeholders in the template is not checked against
                                // it.
                                string valHex = toHexStr(PropValue);
                                barcode = GenericValueReplace(encodingVal, valHex, datType);
                            }
                            break;
                    }
                }

            }
            catch (Exception)
            {

            }

            return barcode;
        }

        /// <summary>
        /// Only '0' to '9' produce a barcode; any other character gives "".
        /// </summary>
        public static string GenerateNumericBarcode(char digit)
        {
            String barcode = "";

            if (digit >= '0' && digit <= '9')
            {
                // Example: '7' gives NUMERIC_BARCODE_PREFIX followed by "7".
                barcode = NUMERIC_BARCODE_PREFIX + digit;
            }

            return barcode;
        }

        /// <summary>
        /// Entry point that turns one parameter and value into barcode text. The order matters,
        /// because each earlier step returns as soon as it matches. First come the fixed pseudo-IDs
        /// 1000001 to 1000005 and 1303. Next come the legacy per-scanner and then "COMMON" tables,
        /// used only when LegacyScanner is set. Then Synapse cable parameters in the range 45000 to
        /// 45999. Last is the generic N0/N6 encoding chosen by data type. Any exception gives "".
        /// </summary>
        public static string GetBarcodeEncoding(string PropName, string PropNameCode, string PropValue, string PropValCode, GlobalEnums.NGParaDataType datatype, string scanner)
        {
            string barcode = "";
            string encodingVal = "";
            String  encType = "";

            string valCode = PropValCode;

            // The try covers every step, so a throw from any helper, such as GenericN6Rule on a
            // null string value, becomes "" in the catch at the end.
            try
            {
                //legacy 3608/4608 support
                if (PropNameCode == "1000001")//Defaults
                {
                    // The pseudo-IDs are matched as exact strings, so "01000001" is not recognised
                    // and goes on to the later steps.
                    barcode = ParamBarcodes.SET_DEFAULTS_PARAM_BARCODE;
                    return barcode;
                }
                else if (PropNameCode == "1000004")//Factory Defaults
                {
                    // A scanner that defines hex "F4244" (1000004) in its table uses that stored
                    // encoding instead of the shared factory-defaults barcode.
                    if (tblScannerParams.ContainsKey(scanner))
                    {
                        List<ParamInfo> paramsList = tblScannerParams[scanner];
                        // The stored code is compared case-sensitively here, unlike in
                        // GetBarcodeParameterEncoding, so only an entry stored in upper case, as
                        // "F4244", overrides the shared barcode.
                        string codeToFind = Convert.ToInt32(PropNameCode).ToString("X");

                        if (paramsList.Any(c => c.paramCode.Equals(codeToFind)))
                            barcode = paramsList.Where(c => c.paramCode.Equals(codeToFind)).ToList()[0].ParamEncoding;
                        else
                            barcode = ParamBarcodes.SET_FACTORY_DEFAULTS_PARAM_BARCODE;
                    }
                    else
                        barcode = ParamBarcodes.SET_FACTORY_DEFAULTS_PARAM_BARCODE;

                    return barcode;
                }
                else if (PropNameCode == "1303" && tblScannerParams.ContainsKey(scanner))//Param scanning 3608 temp
                {
                    List<ParamInfo> paramsList = tblScannerParams[scanner];
                    // PropValue is compared as text with the stored decimal value, so an XML value
                    // of "01h", stored as "1", matches "1" but not "01".
                    string codeToFind = Convert.ToInt32(PropNameCode).ToString("X");

                    // Parameter 1303 needs both code (hex "517") and value to match a table entry.
                    // With no match it falls through to the generic encoding below.
                    if (paramsList.Any(c => c.paramCode.Equals(codeToFind) && c.paramValue.Equals(PropValue)))
                    {
                        barcode = paramsList.Where(c => c.paramCode.Equals(codeToFind) && c.paramValue.Equals(PropValue)).ToList()[0].ParamEncoding;
                        return barcode;
                    }
                }
                else if (PropNameCode == "1000005")//Custom Factory Defaults
                {
                    barcode = ParamBarcodes.SET_CUSTOM_FACTORY_DEFAULTS_PARAM_BARCODE;
                    return barcode;
                }
                else if (PropNameCode == "1000002")//Param Scanning Enable
                {
                    barcode = ParamBarcodes.ENABLE_PARAMETER_SCANNING;
                    return barcode;
                }
                else if (PropNameCode == "1000003")//Param Scanning Disable
                {
                    barcode = ParamBarcodes.DISABLE_PARAMETER_SCANNING;
                    return barcode;
                }

                // Scanner-specific entries are tried before "COMMON", so a scanner can override a
                // common encoding.
                if (legacyScanner)
                {
                    // The legacy lookup encodes PropValCode. PropValue is used only by the 1303
                    // match and by the cable step below.
                    barcode = GetBarcodeParameterEncoding(PropNameCode, PropValCode, datatype, scanner);
                    if (barcode != "") return barcode;

                    barcode = GetBarcodeParameterEncoding(PropNameCode, PropValCode, datatype, "COMMON");
                    if (barcode != "") return barcode;
                }

                int intParamId = 0;

                // Non-numeric codes skip the cable step and go straight to the generic encoding.
                if (int.TryParse(PropNameCode, out intParamId))
                {

                    // IDs 45000 to 45999 are Synapse cable parameters. An empty Synapse result
                    // falls through to the generic encoding.
                    if (intParamId >= 45000 && intParamId <= 45999)
                    {
                        string cableType = "";

                        // true asks for PARAM_BARCODE_START on the cable record.
                        barcode = GenerateSynapseBarcode(PropNameCode, datatype, PropValue, ref cableType, true);

                        if (barcode != "") return barcode;
                    }
                }

                // Name and value both go through toHexStr, so they must be decimal text or the
                // words True, Enable, False or Disable. Anything else becomes "", which
                // NewGenericRuleN0 pads to a "000" name.
                string PropNameHex = ParamBarcodes.toHexStr(PropNameCode);
             
                // For the configuration-name parameter the numeric hex value is forced to "0x00";
                // the text itself reaches GenericN6Rule through PropValCode.
                string valueHex = (PropNameCode == CONFIG_NAME_PARAM.ToString()) ? "0x00" : ParamBarcodes.toHexStr(PropValCode);

                // F, B and W use the short N0 form; S, I, D and A go through the N6 form with the
                // start prefix.
                switch (datatype)
                {
                    case GlobalEnums.NGParaDataType.F:

                        // Example: code "236" as F with value "1" gives "EC" and "01", so the
                        // result is start+"N00EC1".
                        barcode = ParamBarcodes.NewGenericRuleN0(PropNameHex, valueHex ,datatype);
                        break;

                    case GlobalEnums.NGParaDataType.B:

                        barcode = ParamBarcodes.NewGenericRuleN0(PropNameHex, valueHex, datatype);
                        break;

                    case GlobalEnums.NGParaDataType.W:

                        barcode = ParamBarcodes.NewGenericRuleN0(PropNameHex, valueHex, datatype);
                        break;

                    case GlobalEnums.NGParaDataType.S:

                        // For S the hex value is not used, because GenericN6Rule writes the text
                        // in PropValCode. Example: code "616" with "ABC" gives start+"N6S2681000",
                        // followed by "ABC" padded with spaces to 16 characters.
                        barcode = ParamBarcodes.GenericN6Rule(PropNameHex, valueHex, PropValCode, datatype, true, "", true);
                        break;

                    case GlobalEnums.NGParaDataType.I:

                        // Example: code "300" with value "1000" gives name "12C" and
                        // start+"N6D12C000003E8".
                        barcode = ParamBarcodes.GenericN6Rule(PropNameHex, valueHex, PropValCode, datatype, true, "", true);
                        break;
                    case GlobalEnums.NGParaDataType.D:

                        barcode = ParamBarcodes.GenericN6Rule(PropNameHex, valueHex, PropValCode, datatype, true, "", true);
                        break;
                    case GlobalEnums.NGParaDataType.A:

                        barcode = ParamBarcodes.GenericN6Rule(PropNameHex, valueHex, PropValCode, datatype, true, "", true);
                        break;
                }
                
                // A data type with no case here leaves barcode as "".
                return barcode;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Used to get the param section of the barcode without any 
        /// perfix and suffixes. DSBT use 
        /// </summary>
        /// <param name="ADFEncoding"></param>
        /// <returns></returns>
        public static string GetParamDataSection(string ADFEncoding)
        {
            // Example: "^{STARTCODE B}^{FNC3}^{CODE C}^{10}^{40}^{CODE B}601" becomes
            // "^{10}^{40}601". The whole start prefix is removed first, then the shift and start
            // markers wherever they appear, while other tokens stay. A null argument throws.
            string Data = ADFEncoding.Replace(PARAM_BARCODE_START, "")
                                   .Replace(CODE_A_SHIFT, "")
                                   .Replace(CODE_B_SHIFT, "")
                                   .Replace(CODE_C_SHIFT, "")
                                   .Replace(CODE_A_START, "")
                                   .Replace(CODE_B_START, "")
                                   .Replace(CODE_C_START, "");
            return Data;
        }

        
        /// Synapse Connectivity Table section
        private static NGSynapseCodec.SynapseBufferMetaData synapseBufferData;
        /// <summary>
        /// Starts as "". GenerateSynapseBarcode compares it exactly with each metadata version, so
        /// it must be set to a version present in SynapseBufferData.
        /// </summary>
        private static string synapseMetaFileVersion = "";

        //This will be used in !NGConfigScan option when converting back barcodes to parameters
        public static NGSynapseCodec.SynapseBufferMetaData SynapseBufferData
        {
            // Write-only. Until it is set the field is null, and GenerateSynapseBarcode then
            // throws inside its try and returns "".
            set { ParamBarcodes.synapseBufferData = value; }
        }

        //This will be used in !NGConfigScan option when converting back barcodes to parameters
        public static string SynapseMetaFileVersion
        {
            get { return synapseMetaFileVersion; }
            set { ParamBarcodes.synapseMetaFileVersion = value; }
        }


        /// <summary>
        /// Looks up paramID in the Synapse metadata whose version equals SynapseMetaFileVersion and
        /// builds its cable barcode. Both SynapseBufferData and the version must be set first; with
        /// no metadata, no matching version or no matching parameter, the result is "". cableType
        /// comes back as the id of the cable that holds the parameter.
        /// </summary>
        public static string GenerateSynapseBarcode(string paramID, GlobalEnums.NGParaDataType paramType, string value, ref string cableType, bool withPrefix)
        {
            string encoding = "";
            try
            {
                // Version strings are compared with ==, so case and spacing must match exactly.
                foreach (NGSynapseCodec.SynapseVersion version in synapseBufferData.SynapseVersions)
                {
                    if (version.Version == ParamBarcodes.synapseMetaFileVersion)
                    {
                        foreach (NGSynapseCodec.SynapseCable cable in version.SynapseCables)
                        {
                            foreach (NGSynapseCodec.SynapseParameter para in cable.SynapseParameters)
                            {
                                // paramID must parse as an integer; if it doesn't, the exception
                                // is caught and whatever encoding has been built so far (normally
                                // "") is returned.
                                if (para.ID == Int32.Parse(paramID))
                                {
                                    // cableType is assigned before encoding, so the caller sees
                                    // the cable id even if CreateSynapseBarcode throws and the
                                    // result is "". Example: StartByteIndex 5, StartBitOffset 3,
                                    // LengthInBits 1 and value "1" pass "05", "3", "1" and "01".
                                    cableType = cable.Id;
                                    // value is converted to hex here, so CreateSynapseBarcode
                                    // always receives a hex value. The byte index is formatted as
                                    // two hex digits, and the bit offset and bit length as
                                    // decimal.
                                    encoding = ParamBarcodes.CreateSynapseBarcode(paramType, cable.Id, para.StartByteIndex.ToString("X2"), para.StartBitOffset.ToString(), para.LengthInBits.ToString(), ParamBarcodes.toHexStr(value), withPrefix);

                                    // Certain cable/parameter pairs get the cable's host number
                                    // appended after the encoding, for example "9" after the SSI
                                    // baud rate parameter. Keep these pairs in step with
                                    // ParamHostNumTable, which maps the same numbers back to cable
                                    // ids.
                                    if (cableType == SSI_CABLE_TYPE && para.ID == SSI_BAUD_PARAM_ID)
                                    {
                                        encoding += SSI_HOST_NUM;
                                    }
                                    else if (cableType == XPA_CABLE_TYPE && para.ID == XPA_PORT_ADDR_PARAM_ID)
                                    {
                                        encoding += XPA_HOST_NUM;
                                    }
                                    else if (cableType == XAA_CABLE_TYPE && para.ID == XAA_TERM_TYPE_PARAM_ID)
                                    {
                                        encoding += XAA_HOST_NUM;
                                    }
                                    else if (cableType == MHA_CABLE_TYPE && para.ID == MHA_RETAIL_FMT_PARAM_ID)
                                    {
                                        encoding += MHA_HOST_NUM;
                                    }
                                    else if (cableType == MHA_CABLE_TYPE && para.ID == MHA_RETAIL_FMT_PARAM_EX_ID)
                                    {
                                        encoding += MHA_HOST_NUM;
                                    }
                                    else if (cableType == XSA_CABLE_TYPE && para.ID == XSA_SPCI_PARAM_ID)
                                    {
                                        encoding += XSA_HOST_NUM;
                                    }

                                    // The first matching parameter wins; later cables or versions
                                    // are not searched.
                                    return encoding;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }
            // Reached with "" when no version, cable or parameter matched, or after an exception
            // was caught.
            return encoding;
        }

        /// <summary>
        /// This function creates the Synapse barcode using byte and bit offsets.
        /// </summary>
        /// <returns></returns>
        private static string CreateSynapseBarcode(GlobalEnums.NGParaDataType ParamDataType, string cableType, string bytePos, string bitPos, string numChangeBits, string value, bool withPrefix)
        {
            // Builds the cable record: "S", the cable id, an H, N or L prefix, then either a bit
            // record ("1" + byte + bit offset + bit count + value) or a byte record ("2" + byte +
            // value). Byte indexes above 0xFF format to three digits and throw the byte-position
            // error, which GenerateSynapseBarcode turns into "".
            string encoding = "";
            string filler = "";
            string hexPrefix = "";

            int bytePosVal = 0;
            // BTR cables take the set-location prefix "L" instead of a hex prefix.
            if (cableType == "BTR")
            {
                hexPrefix = SYNAPSE_SET_CURRENT_LOCATION_PREFIX;
            }

            else if (Int32.TryParse(bytePos.Trim(), System.Globalization.NumberStyles.HexNumber, null, out bytePosVal))
            {
                // A byte index of 0x09 or above switches the prefix from "H" to "N". A byte
                // position that is not valid hex falls back to "H".
                if (bytePosVal >= 0x09)
                {
                    // Example: bytePos "0A" selects "N", and "08" selects "H".
                    hexPrefix = "N";
                }
                else
                {
                    hexPrefix = SYNAPSE_HEX_PREFIX;
                }
            }
            else
                hexPrefix = SYNAPSE_HEX_PREFIX;

            // numChangeBits must be a decimal integer string; any other text throws here.
            if ((int.Parse(numChangeBits) < 8))
            {
                // The cable id must be exactly three characters and the byte position at most two
                // hex digits; anything else throws.
                if (cableType.Length != 3)
                    throw new Exception("Synapse cable type length error");

                if (bytePos.Length > 2)
                    throw new Exception("Synapse cable byte pos error");

                if (bytePos.Length < 2)
                {
                    for (int i = bytePos.Length; i < 2; i++)
                        bytePos = "0" + bytePos;
                }

                // value is left-padded to two hex digits, so "5" becomes "05". Longer values are
                // kept whole.
                if (value.Length < 2)
                {
                    for (int i = value.Length; i < 2; i++)
                        value = "0" + value;
                }

                // Example: cable "SSI", byte "05", bit "3", bit count "1" and value "01" give
                // "SSSIH1053101" after the optional start prefix.
                if (withPrefix)
                    encoding = PARAM_BARCODE_START + SYNAPSE_CABLE_TYPE_PREFIX + cableType + hexPrefix + SYNAPSE_BIT_PARAM_PREFIX + bytePos + bitPos + numChangeBits + value + filler;
                else
                    encoding = SYNAPSE_CABLE_TYPE_PREFIX + cableType + hexPrefix + SYNAPSE_BIT_PARAM_PREFIX + bytePos + bitPos + numChangeBits + value + filler;
            }
            else
            {
                if (cableType.Length != 3)
                    throw new Exception("Synapse cable type length error");

                if (bytePos.Length > 2)
                    throw new Exception("Synapse cable byte pos error");

                if (bytePos.Length < 2)
                {
                    for (int i = bytePos.Length; i < 2; i++)
                        bytePos = "0" + bytePos;
                }

                if (value.Length < 2)
                {
                    // An unparsable value reaches here as "" from toHexStr and is padded to "00".
                    for (int i = value.Length; i < 2; i++)
                        value = "0" + value;
                }

                // Eight or more changed bits drop the bit offset and count. Example: cable "MHA",
                // byte "0A" and value "05" give "SMHAN20A05", and a 16-bit value such as "3E8" is
                // kept whole.
                if (withPrefix)
                    encoding = PARAM_BARCODE_START + SYNAPSE_CABLE_TYPE_PREFIX + cableType + hexPrefix + SYNAPSE_BYTE_PARAM_PREFIX + bytePos + value + filler;
                else
                    encoding = SYNAPSE_CABLE_TYPE_PREFIX + cableType + hexPrefix + SYNAPSE_BYTE_PARAM_PREFIX + bytePos + value + filler;
            }

            return encoding;
        }

        /// <summary>
        /// This function creates the Synapse barcode using byte and bit offsets.
        /// </summary>
        /// <returns></returns>
        private static string CreateSynapseBarcode2(GlobalEnums.NGParaDataType ParamDataType, string cableType, string len, string bytePos, string bitPos, string numChangeBits, string value, string KeyPadDecValue,
                                    string NumKeyPadDegits, string lowHex1, string lowHex2, string highHex1, string highHex2,
                                    string ascImgData, string location, string HostNum)
        {
            string encoding = "";
            int encType = 0;

            if (ParamDataType == GlobalEnums.NGParaDataType.F)
                encType = SYNAPSE_BIT_PARAM;
            else if (ParamDataType == GlobalEnums.NGParaDataType.B)
                encType = SYNAPSE_BYTE_PARAM;
            else
                encType = -1;

            switch (encType)
            {
                case SYNAPSE_BIT_PARAM:

                    if (cableType.Length != 3)
                        throw new Exception("Synapse cable type length error");

                    if (bytePos.Length > 2)
                        throw new Exception("Synapse cable byte pos error");

                    if (bytePos.Length < 2)
                    {
                        for (int i = bytePos.Length; i < 2; i++)
                            bytePos = "0" + bytePos;
                    }

                    if (value.Length < 2)
                    {
                        for (int i = value.Length; i < 2; i++)
                            value = "0" + value;
                    }

                    // Bit form: "S"+cable+"H1"+byte+bit+bit count+value+host number.
                    encoding = "S" + cableType + SYNAPSE_HEX_PREFIX + SYNAPSE_BIT_PARAM_PREFIX + bytePos + bitPos + numChangeBits + value + HostNum;
                    break;

                case SYNAPSE_BYTE_PARAM:

                    if (cableType.Length != 3)
                        throw new Exception("Synapse cable type length error");

                    if (bytePos.Length > 2)
                        throw new Exception("Synapse cable byte pos error");

                    if (bytePos.Length < 2)
                    {
                        for (int i = bytePos.Length; i < 2; i++)
                            bytePos = "0" + bytePos;
                    }

                    if (value.Length < 2)
                    {
                        for (int i = value.Length; i < 2; i++)
                            value = "0" + value;
                    }

                    // Byte form: "S"+cable+"H2"+byte+value+host number.
                    encoding = "S" + cableType + SYNAPSE_HEX_PREFIX + SYNAPSE_BYTE_PARAM_PREFIX + bytePos + value + HostNum;
                    break;

                case SYNAPSE_KEYPAD_PARAM:

                    if (cableType.Length != 3)
                        throw new Exception("Synapse cable type length error");

                    if (bytePos.Length > 2)
                        throw new Exception("Synapse cable byte pos error");

                    if (bytePos.Length < 2)
                    {
                        for (int i = bytePos.Length; i < 2; i++)
                            bytePos = "0" + bytePos;
                    }

                    encoding = "S" + cableType + SYNAPSE_HEX_PREFIX + SYNAPSE_BYTE_PARAM_PREFIX + bytePos + NumKeyPadDegits + lowHex1 + lowHex2 + highHex1 + highHex2 + HostNum;
                    break;

                case SYNAPSE_KEYPAD_DIGIT_PARAM:
                    encoding = SYNAPSE_KEYPAD_DIGIT_PARAM_PREFIX + KeyPadDecValue + HostNum;
                    break;

                case SYNAPSE_IMAGE_PARAM:
                    {
                        if (cableType.Length != 3)
                            throw new Exception("Synapse cable type length error");

                        encoding = "S" + cableType + len + SYNAPSE_IMAGE_PARAM_PREFIX + ascImgData + HostNum;
                        break;
                    }

                case SYNAPSE_SET_DEFAULTS_CURRENT_LOCATION:
                    {
                        if (cableType.Length != 3)
                            throw new Exception("Synapse cable type length error");

                        encoding = "S" + cableType + SYNAPSE_HEX_PREFIX + SYNAPSE_SET_DEFAULTS_CURRENT_LOCATION_PREFIX;
                        break;
                    }

                case SYNAPSE_SET_DEFAULTS_ANY_LOCATION:
                    {
                        if (cableType.Length != 3)
                            throw new Exception("Synapse cable type length error");

                        encoding = "S" + cableType + SYNAPSE_HEX_PREFIX + SYNAPSE_SET_DEFAULTS_ANY_LOCATION_PREFIX;
                        break;
                    }

                case SYNAPSE_SET_DEFAULTS_ALL_CABLES:
                    {
                        if (cableType.Length != 3)
                            throw new Exception("Synapse cable type length error");

                        encoding = "S" + cableType + SYNAPSE_HEX_PREFIX + SYNAPSE_SET_DEFAULTS_ALL_CABLES_PREFIX;
                        break;
                    }

                case SYNAPSE_ENABLE_CABLE:
                    {
                        if (cableType.Length != 3)
                            throw new Exception("Synapse cable type length error");

                        encoding = "S" + cableType + SYNAPSE_HEX_PREFIX + SYNAPSE_ENABLE_CABLE_PREFIX;
                        break;
                    }

                case SYNAPSE_SET_CURRENT_LOCATION:
                    {
                        if (cableType.Length != 3)
                            throw new Exception("Synapse cable type length error");

                        encoding = "S" + cableType + SYNAPSE_HEX_PREFIX + SYNAPSE_SET_CURRENT_LOCATION_PREFIX + location;
                        break;
                    }
                default:
                    throw new Exception("Invalid Synapse cable param type ");
            }
            return encoding;
        }

        #region Numeric and ADF Barcodes

        /// <summary>
        /// Only the first character is used; an empty string gives "".
        /// </summary>
        public static string CreateADFNumericBarcode(string ch)
        {
            // A null ch throws on Length. Longer text uses only its first character, so "12" gives
            // NUMERIC_PREFIX followed by "1".
            string barcode = "";
            if (ch.Length > 0)
            {
                barcode = NUMERIC_PREFIX + ch.Substring(0, 1);
            }
            return barcode;
        }
        #endregion




    }
}
