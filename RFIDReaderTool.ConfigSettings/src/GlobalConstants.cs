/*
 * Gathers fixed configuration values shared across the tool: parameter and attribute IDs, group
 * and description strings, a file extension, defaults, and enums whose members take sequential
 * values from zero. GlobalEnums holds the enums, a static table of default options keyed by
 * decimal-number strings, and a host-type lookup that is rebuilt on each call. GlobalConstants
 * holds only const fields. Const values are copied into the code that uses them, so changing one
 * means rebuilding every project that references it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// This class will have all the Global Enums that we need to identify
    /// a Parameter Barcode. 
    /// </summary>
    public  class GlobalEnums
    {
        #region MAX Data Matrix Chars
        /// <summary>
        /// Character limit for Data Matrix content, kept as an int const so it can be used in other
        /// constant expressions.
        /// </summary>
        public const int MAX_DATAMATRIX_CHARS = 1200;
        #endregion

        #region DEFAULT CONFIG OPTIONS DICTIONARY
        /// <summary>
        /// DEFAUL TCONFIG OPTIONS
        /// </summary>
        public static readonly Dictionary<string, int> DefaultConfigOptionsDictionary = new Dictionary<string, int>()
        {
            {$"{100304}", 1},
            {$"{100307}", 1},
            {$"{100100}", 0},
            {$"{100105}", 0},
            {$"{100101}", 100},
            {$"{100102}", 100},
            {$"{100103}", 75},
            {$"{100104}",75}
        };
        #endregion

        #region BAR CODE LIST TYPE ENUM
        /// <summary>
        /// DataMatrix is set to 0 explicitly, and PDF417 follows as 1.
        /// </summary>
        public enum BarcodeListType
        {
            DataMatrix = 0,
            PDF417
        }
        #endregion

        #region Barcode Programming Default Types
        /// <summary>
        /// Takes implicit values 0 to 2, so NO_DEFAULT is 0 and PRINT_DEFAULTS is 2; inserting a
        /// member shifts every value after it.
        /// </summary>
        public enum BarcodeProgrammingDefaultTypes
        {
            NO_DEFAULT,
            PRINT_FACTORY_DEFAULTS,
            PRINT_DEFAULTS
        };
        #endregion

        #region Configuration Protocols
        //! Enumeration to represent configuration protocols.
        public enum EConfigurationProtocols : int
        {
            /// <summary>
            /// Values run from 0 for USB_IBM_OPOS to 4 for GENERIC.
            /// </summary>
            USB_IBM_OPOS,
            USB_SNAPI,
            RS232_SSI,
            RS232_SPCI,
            GENERIC,
        };
        #endregion

        #region Scanner Communication modes
        //! enumeration to represent communication modes.
        public enum ScannerCommunicationMode : int
        {
            /// <summary>
            /// DATA_USB_OPOS is 1 and DATA_USBOPOS is 4; the names differ only by an underscore,
            /// yet they are separate members with different values.
            /// </summary>
            DATA_USB_HID,
            DATA_USB_OPOS,
            DATA_USB_SNAPI,
            IMAGE_USB_SNAPI,
            DATA_USBOPOS
        };
        #endregion


        #region NG Plugin Types
        /// <summary>
        /// CUSTOM is 0, which is also what default(NGPluginTypes) gives, and NONE is the last
        /// member at 5.
        /// </summary>
        public enum NGPluginTypes
        {
            CUSTOM,
            STANDARD,
            UNKNOWN,
            BETA,
            X_CUSTOM_BETA,
            NONE
        }
        #endregion


        #region NG Barcode Data Format
        /// <summary>
        /// Text is 0, so a field of this type that was never assigned reads as Text.
        /// </summary>
        public enum NGBarcodeDataFormat
        {
            Text,
            Binary
        }
        #endregion

        #region OPOS HOST TYPE MAPPING
        /// <summary>
        /// Builds a new dictionary on every call, so a caller can modify its copy without affecting
        /// others. Key 8 is absent: indexing with 8 throws KeyNotFoundException, while TryGetValue
        /// returns false.
        /// </summary>
        public static Dictionary<int, string> HostTypeMapping()
        {
            Dictionary<int, string> hostTypeDictionary = new Dictionary<int, string>();

            hostTypeDictionary.Add(1, "SYNAPSE");
            hostTypeDictionary.Add(2, "XUA");
            hostTypeDictionary.Add(3, "XPA");
            hostTypeDictionary.Add(4, "XAA");
            hostTypeDictionary.Add(5, "MHA");
            hostTypeDictionary.Add(6, "XSA");
            hostTypeDictionary.Add(7, "XGA");
            hostTypeDictionary.Add(9, "SSI");
            return hostTypeDictionary;
        }
        #endregion
        #region NG Para Data Type
        /// <summary>
        /// Single-letter members numbered from 0 (U) to 8 (A); each name is also its ToString()
        /// text, so F gives the same string as DATA_TYPE_FLAG.
        /// </summary>
        public enum NGParaDataType
        {
            U,
            B,
            C,
            F,
            W,
            I,
            D,
            S,
            A
        }
        #endregion
    }

    #region Constants Class
    /// <summary>
    /// Holds only const fields, so every value is fixed at compile time and can serve as a switch
    /// case label.
    /// </summary>
    public class GlobalConstants
    {
        #region Wedge
        /// <summary>
        /// Has the same value, 392, as ADF_BUFFER_PARAMETER_ID further down.
        /// </summary>
        public const int ADF_PARAM_ID = 392;
        #endregion

        #region Host Type
        public const int HOSTTYPE_PARAMETER_ID = 383;
        #endregion

        #region Synapse Buffer
        //! Parameter for Synapse Buffer
        public const int SYNAPSE_BUFFER_PARAMETER_ID = 135;
        //! Length of Synapse Buffer
        public const int SYNAPSE_BUFFER_PARAMETER_LENGTH = 80;
        #endregion

        #region Scanning allowed
        public const int PARAMETER_SCANNING_ALLOWED = 236;
        #endregion

        #region CONFIG NAME
        public const int CONFIG_NAME_PARAMETER_ID = 616;
        public const int SYNAPSE_PARA_RANGE_BOTTOM = 45000;
        public const int SYNAPSE_PARA_RANGE_TOP = 49999;
        public const int NGVALIDATIONENTRY = 999;
        #endregion

        #region File types
        /// <summary>
        /// Includes the leading dot, in the same form that Path.GetExtension returns.
        /// </summary>
        public const string SCANNER_CONFIG_FILE_TYPE = ".scndef";
        #endregion

        #region Suppoorted param groups
        /// <summary>
        /// Holds the same text as RFID_GROUP further down, so comparing against either one gives
        /// the same result.
        /// </summary>
        public const string RFID_PARAM_GROUP = "RFID";
        public const string GENERAL_PARAM_GROUP = "GENERAL";
        public const string HIDDEN_PARAM_GROUP = "HIDDEN";
        public const string CABLE_PARAM_GROUP = "CABLE";

        public const string MAIN_GROUP_DESC = "NAME NOTES";
        public const string ADF_GROUP_DESC = "MODIFY DATA";
        public const string LOAD_PRINT_DESC = "LOAD AND PRINT";

        public const string RFID_WITH_SCANNER_DESC = "RFID with Scanner";
        public const string RFID_WITHOUT_SCANNER_DESC = "RFID without Scanner";
        #endregion

        #region Range Type from XML
        /// <summary>
        /// Exact uppercase strings; ordinal comparison is case-sensitive, so text in a different
        /// case will not match them.
        /// </summary>
        public const string ATTRIBUTE_TYPE_ENUM = "ENUM";
        public const string ATTRIBUTE_TYPE_RANGE = "RANGE";
        public const string ATTRIBUTE_TYPE_FLAG = "FLAG";
        #endregion

        #region FLAG Data Type
        public const string DATA_TYPE_FLAG = "F";
        #endregion

        #region Default values
        public const string DEFAULT_VERSION = "1.0";
        public const string DEFAULT_APP_VERSION = "5.3.7.0";
        /// <summary>
        /// Kept as text to match the string type of ScannerParams.RsmAttributeBatchSize.
        /// </summary>
        public const string DEFAULT_RSM_ATTRIBUTE_BATCH_SIZE = "5";
        public const string DEFAULT_RFID_SCANNER_MODEL = "RFD8500";
        public const string DEFAULT_CABLE_GROUP_NAME = "Untitled";
        #endregion

        #region Default Values for Battery Charging settings
        public const string SLOWEST_DECODE_IMAGE_PARAMETER_ID = "1755";
        /// <summary>
        /// Stored as the string "08" so the leading zero is kept; parsing it to an int gives 8.
        /// </summary>
        public const string SLOWEST_DECODE_IMAGE_PARAMETER_ID_LENGTH = "08";
        public const string SLOWEST_DECODE_IMAGE_ACTION_ATTRIBUTE_ID = "6036";
        #endregion

        #region ADF Attribute IDs
        public const int ADF_PREFIX_KEYCAT_PARAMETER_ID = 99;
        public const int ADF_PREFIX_KEYCODE_PARAMETER_ID = 105;
        public const int ADF_SUFFIX1_KEYCAT_PARAMETER_ID = 98;
        public const int ADF_SUFFIX1_KEYCODE_PARAMETER_ID = 104;
        public const int ADF_SUFFIX2_KEYCAT_PARAMETER_ID = 100;
        public const int ADF_SUFFIX2_KEYCODE_PARAMETER_ID = 106;
        /// <summary>
        /// Ends with a space after 0x00, so exact comparisons must include that space.
        /// </summary>
        public const string ADF_EMPTY_BUFFER = "0x00 ";
        public const int ADF_DATA_FORMAT_PARAMETER_ID = 235;
        public const int ADF_BUFFER_PARAMETER_ID = 392;
        #endregion

        #region Reader Province Attribute IDs
        public const int LINK_PROFILE_ATTRIBUTE_ID = 1509;
        public const int REGION_ATTRIBUTE_ID = 1583;
        /// <summary>
        /// A string, unlike the int IDs beside it, so it must be compared as text rather than as a
        /// number.
        /// </summary>
        public const string REGION_NOT_SET_ID = "0";
        #endregion

        #region RFID Constants
        public const string RFID_GROUP = "RFID";
        public const string ADVANCED_CONFIG_SUBGROUP = "Advanced Configuration";
        #endregion

        #region BluetoothR2 Param IDs 
        public const int BT_DISCOVERY_ID = 610;
        public const int BT_DISCOVERABLE_TIMEOUT_ID = 1631;
        public const string BT_PARAM_SUBGROUP = "Bluetooth";
        #endregion

        #region ParamId and default value for updated UI RFID scanner
        public const int TAG_POPULATION_ID = 1644;
        public const int STOP_TRIGGER_TIME_OUT = 1649;
        public const int START_DELAY_AFTER_TRIGGER = 1635;
        #endregion

    }
    #endregion
}
