/*
 * Loads a table of key codes from an XML file into a dictionary keyed by KeyCodeID. It also
 * converts between those IDs and hex key-category and key-code strings, and between the digits "0"
 * to "7" and prefix/suffix settings. The DataFormatting constructor calls LoadKeyCodes, so the
 * dictionary is filled before any lookup, or left empty when the file is absent. A KeyCodeID holds
 * the category in its thousands and the code in its remainder: GetKeyCatValue and GetKeyCodeValue
 * split it, and GetADFKeyCode rebuilds it from strings to search the loaded entries.
 */
namespace DataFormattingLib
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

/// <summary>
/// One loaded key code entry; ADFValue is read from the file as hex, and GroupID refers to a code
/// in DataFormatting.KeyCodeGroup.
/// </summary>
public class ADFKeyCode
{
    private string name;
    private int keyCodeID;
    private int adfValue;
    private string description = "";
    private int groupID;

    public ADFKeyCode(string keyCodeName, int keyCodeId,int adfKeyCodeValue, string desc, int groupId)
    {
        name = keyCodeName;
        keyCodeID = keyCodeId;
        adfValue = adfKeyCodeValue;            
        description = desc;
        groupID = groupId;
    }

    public string Name
    {
        set
        {
            name = value;
        }
        get
        {
            return name;
        }
    }

    public int KeyCodeID
    {
        set
        {
            keyCodeID = value;
        }
        get
        {
            return keyCodeID;
        }
    }

    public int GroupID
    {
        set
        {
            groupID = value;
        }
        get
        {
            return groupID;
        }
    }
    public int ADFValue
    {
        set
        {
            adfValue = value;
        }
        get
        {
            return adfValue;
        }
    }
    public string Description
    {
        set
        {
            description = value;
        }
        get
        {
            return description;
        }
    }
}

public class DataFormatting
{
        /// <summary>
        /// Relative path, so it resolves against the process working directory; being static, a
        /// change affects every later LoadKeyCodes call on any instance.
        /// </summary>
        public static string ADFDataFilesPath = "Specifications\\ADF\\";

        public const string ADF_PREFIX_KEYCAT_PARAMETER_ID = "99";
        public const string ADF_PREFIX_KEYCODE_PARAMETER_ID = "105";    

        public const string ADF_SUFFIX1_KEYCAT_PARAMETER_ID = "98";
        public const string ADF_SUFFIX1_KEYCODE_PARAMETER_ID = "104";

        public const string ADF_SUFFIX2_KEYCAT_PARAMETER_ID = "100";
        public const string ADF_SUFFIX2_KEYCODE_PARAMETER_ID = "106";    

        public const string ADF_DATA_FORMAT_PARAMETER_ID = "235";    
        private const string DATA_FORMATTING_FILE = "DataFormattingKeyCodesList.xml";

        public const int UNDEFINED_GROUP = -1;
        public const int FIRST_GROUP_CODE = 43;

        /// <summary>
        /// Group code to display name; GetGroupCode does the reverse lookup.
        /// </summary>
        public Dictionary<int, string> KeyCodeGroup = new Dictionary<int, string> { 
        { 41, "ASCII Characters"},
            { 42, "ALT"},
            { 43, "Commands"},
            { 44, "Special Characters"},
            { 45, "Functions"},
            { 46, "Numeric"},
            { 47, "Extended"},
        };

        /// <summary>
        /// Each index equals the matching PrefixSuffixSetting value, e.g. index 5
        /// "&lt;PREFIX&gt;&lt;DATA&gt;&lt;SUFFIX1&gt;" pairs with PREFIX_SUFFIX1 = 5.
        /// </summary>
        public readonly string[] DataFormmatingTypes = new string[]
        {"<NONE>",
            "<DATA><SUFFIX1>",
            "<DATA><SUFFIX2>",
            "<DATA><SUFFIX1><SUFFIX2>", 
            "<PREFIX><DATA>",
            "<PREFIX><DATA><SUFFIX1>",
            "<PREFIX><DATA><SUFFIX2>",
            "<PREFIX><DATA><SUFFIX1><SUFFIX2>", 
        };

    /// <summary>
    /// Values act as bit flags: 4 adds the prefix, 1 suffix 1, 2 suffix 2, so PREFIX_SUFFIX2 = 4 |
    /// 2 = 6.
    /// </summary>
    public enum PrefixSuffixSetting 
    {
        NONE           = 0x0000, 
        SUFFIX1        = 0x0001, 
        SUFFIX2        = 0x0002,
        SUFFIX1_SUFFIX2 = 0x0003,
        PREFIX_ONLY    = 0x0004, 
        PREFIX_SUFFIX1 = 0x0005,
        PREFIX_SUFFIX2 = 0x0006,
        PREFIX_SUFFIX1_SUFFIX2 = 0x0007
    }

    public Dictionary<int, ADFKeyCode> KeyCodeDictionary = new Dictionary<int, ADFKeyCode>();

    public DataFormatting()
    {
        LoadKeyCodes();
    }

    public void LoadKeyCodes()
    {
        // Clearing first makes a repeated call rebuild the table instead of adding to it.
        KeyCodeDictionary.Clear();
        if (File.Exists(ADFDataFilesPath + DATA_FORMATTING_FILE))
        {
            // The query is deferred, so a missing element or non-numeric text throws only when the
            // foreach below runs.
            var devices = from c in XElement.Load(ADFDataFilesPath + DATA_FORMATTING_FILE).Descendants("KeyCode")
                            select new
                            {
                                KeyCodeID = Convert.ToInt32(c.Element("KeyCodeID").Value),
                                ADFValue =  Convert.ToInt32(c.Element("ADFValue").Value, 16),
                                Name = c.Element("Name").Value,
                                Description = c.Element("Description").Value,
                                GroupID = Convert.ToInt32(c.Attribute("action-hex-value").Value),

                            };
                foreach (var device in devices)
                {
                    // Add throws on a duplicate KeyCodeID, leaving the entries read so far in the
                    // dictionary.
                    KeyCodeDictionary.Add(device.KeyCodeID, new ADFKeyCode(device.Name, device.KeyCodeID, device.ADFValue, device.Description, device.GroupID));
                }
        }
    }

    /// <summary>
    /// Returns the first code whose name matches exactly, or UNDEFINED_GROUP (-1) when no name
    /// matches.
    /// </summary>
    public int GetGroupCode(string groupName)
    {
        foreach(int code in KeyCodeGroup.Keys)
        {
            if (KeyCodeGroup[code] == groupName)
            {
                return code;
            }
        }
        return UNDEFINED_GROUP;
    }

    /// <summary>
    /// Any string outside "0" to "7", null included, falls to NONE.
    /// </summary>
    public PrefixSuffixSetting GetDataFormattingValue(string dataFormatValue)
    {
        switch (dataFormatValue)
        {
            case "0":
                return PrefixSuffixSetting.NONE;
            case "1":
                return PrefixSuffixSetting.SUFFIX1;
            case "2":
                return PrefixSuffixSetting.SUFFIX2;
            case "3":
                return PrefixSuffixSetting.SUFFIX1_SUFFIX2;
            case "4":
                return PrefixSuffixSetting.PREFIX_ONLY;
            case "5":
                return PrefixSuffixSetting.PREFIX_SUFFIX1;
            case "6":
                return PrefixSuffixSetting.PREFIX_SUFFIX2;
            case "7":
                return PrefixSuffixSetting.PREFIX_SUFFIX1_SUFFIX2;
            default:
                return PrefixSuffixSetting.NONE;
        }
    }

    /// <summary>
    /// Inverse of GetDataFormattingValue; a value outside the enum yields "0".
    /// </summary>
    public string GetDataFormattingValueCode(PrefixSuffixSetting dataFormatvalue)
    {
        switch (dataFormatvalue)
        {
            case PrefixSuffixSetting.NONE:
                return "0";
            case PrefixSuffixSetting.SUFFIX1:
                return "1";
            case PrefixSuffixSetting.SUFFIX2:
                return "2";
            case PrefixSuffixSetting.SUFFIX1_SUFFIX2:
                return "3";
            case PrefixSuffixSetting.PREFIX_ONLY:
                return "4";
            case PrefixSuffixSetting.PREFIX_SUFFIX1:
                return "5";
            case PrefixSuffixSetting.PREFIX_SUFFIX2:
                return "6";
            case PrefixSuffixSetting.PREFIX_SUFFIX1_SUFFIX2:
                return "7"; 
            default:
                return "0"; 
        }
    }

    public string GetKeyCatValue(ADFKeyCode keyCode)
    {
        // Integer division keeps the category, e.g. 3065 / 1000 = 3, giving "0x03".
        int keyCat = keyCode.KeyCodeID / 1000;
        return "0x" + keyCat.ToString("X2"); 
    }

    public string GetKeyCodeValue(ADFKeyCode keyCode)
    {
        // The remainder is the code, e.g. 3065 % 1000 = 65, giving "0x41"; X2 pads to at least two
        // digits, and remainders above 255 give three.
        int keyCat = keyCode.KeyCodeID % 1000;
        return "0x" + keyCat.ToString("X2");
    }

    public bool GetADFKeyCode(string keyCatValue, string keyCodeValue, out ADFKeyCode adfKeyCode)
    {
        adfKeyCode = null;
        bool success = false;

        // Expects forms such as "0x03" and "0x41": the fourth character of the category ('3')
        // gives 3000, and the two hex digits after "0x" give 65, so the result is 3065. Only a
        // single-digit category is read, and shorter strings throw.
        int keyCode = int.Parse(keyCatValue.Trim().Substring(3, 1)) * 1000 + Convert.ToInt32(keyCodeValue.Trim().Substring(2, 2), 16);

        // Scans the values one by one; when nothing matches, it returns false and adfKeyCode stays
        // null.
        foreach (ADFKeyCode key in KeyCodeDictionary.Values)
        {
            if (key.KeyCodeID == keyCode)
            {
                adfKeyCode = key;
                success = true;
                break;
            }
        }
        return success;
    }    

}
}
