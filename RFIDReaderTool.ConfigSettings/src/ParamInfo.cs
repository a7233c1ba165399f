/*
 * Holds one configuration parameter as a mutable record: id, name, description, value text, data
 * type, group, category, subgroup, encoding and a changed flag. Constructors fill it either from
 * raw values or from a Models.Parameter catalogue entry, and properties expose each field for
 * reading and editing. Each full constructor wraps its assignments in a try/catch, so a failure
 * part-way leaves the fields after the failing step at their defaults.
 */
using System;
using RFIDReaderTool.ConfigSettings.Models;

namespace RFIDReaderTool.ConfigSettings
{
	public class ParamInfo
    {
        private int itemID;
        private string itemCode;
        private int itemIndex;
        private string itemName;
        private string description;       
        private string itemValStr;
		private byte[] itemHexVal;
        private GlobalEnums.NGParaDataType dataType;
        private string itemPermission;
        private ParamGroup paramGroup;
        private string paramCategory;
        private string paramCategoryCode;
        private string paramSubGroup;
        private string paramEncoding;
        private const string PARAM_ENABLE_DESC = "Enable";
        private const string PARAM_DISABLE_DESC = "Disable";
        private const string ITEM_VAL_TRUE = "TRUE";
        private const string ITEM_VAL_FALSE = "FALSE";
        private const string PARAM_TYPE_BOOL = "FLAG";

        /// <summary>
        /// status indicating the changed parameter
        /// </summary>
        private bool changed;

        /// <summary>
        /// property indicating the status of changed symbol
        /// </summary>
        private bool showChangedSymbol = true;

		public ParamInfo()
		{}

        public ParamInfo(int itemId, string name, string desc,
            string itemValue, string ItemCode, GlobalEnums.NGParaDataType itemDataType, ParamGroup pGroup, string Paramcat, bool ParamChanged, string encoding)
        {
            try
            {
                itemID = itemId;
                itemName = name;
                description = desc;
                // A null itemValue throws here, and the catch leaves only id, name and description
                // set.
                itemValStr = itemValue.ToString();
                // An empty or null description falls back to the value text, so "5" with no
                // description also shows "5".
                if (desc == "" || desc == null)
                {
                    description = itemValStr;
                }
                changed = ParamChanged;
                itemCode = ItemCode;
                paramGroup = pGroup;
                paramCategory = Paramcat;
                this.paramEncoding = encoding;
                this.dataType = itemDataType;
            }
            catch (System.Exception e)
            {
            }
        }
        /// <summary>
        /// This overload and the next take the subgroup at different argument positions, so
        /// argument order decides which one a call binds to.
        /// </summary>
        public ParamInfo(int itemId, string name, string desc,
           string itemValue, string ItemCode, GlobalEnums.NGParaDataType itemDataType, ParamGroup pGroup, string Paramcat, bool ParamChanged, string encoding, string subGroup)
        {
            try
            {
                itemID = itemId;
                itemName = name;
                description = desc;
                itemValStr = itemValue.ToString();
                if (desc == "" || desc == null)
                {
                    description = itemValStr;
                }
                changed = ParamChanged;
                itemCode = ItemCode;
                paramGroup = pGroup;
                paramCategory = Paramcat;
                this.paramEncoding = encoding;
                this.dataType = itemDataType;
                ParamSubGroup = subGroup;
            }
            catch (System.Exception e)
            {
            }
        }
        public ParamInfo(int itemId, string name, string desc,
          string itemValue, string ItemCode, GlobalEnums.NGParaDataType itemDataType, ParamGroup pGroup, string pSubGroup, string Paramcat, bool ParamChanged, string encoding)
        {
            try
            {
                itemID = itemId;
                itemName = name;
                description = desc;
                itemValStr = itemValue.ToString();
                if (desc == "" || desc == null)
                {
                    description = itemValStr;
                }
                changed = ParamChanged;
                itemCode = ItemCode;
                paramGroup = pGroup;
                paramSubGroup = pSubGroup;
                paramCategory = Paramcat;
                this.paramEncoding = encoding;
                this.dataType = itemDataType;
            }
            catch (System.Exception e)
            {
            }
        }
        /// <summary>
        /// returns the item name
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Throws when itemName is null, for example after the int-only constructor.
            return itemName.ToString();
        }

        /// <summary>
        /// The changed flag is true whenever the current value text differs from the default, so
        /// "1" against "0" marks the item as changed.
        /// </summary>
        public ParamInfo(RFIDReaderTool.ConfigSettings.Models.Parameter sp)
        {
            try
            {
                itemID = sp.AttribID;
                itemName = sp.AttribName;
                description = sp.AttribDesc;
                itemValStr = sp.AttribValue;
                changed = sp.AttribValue != sp.DefaultAttribValue;
                itemCode = sp.AttribID.ToString();
                // Parsing ignores case; an unknown type name throws here, leaving permission and
                // group at their defaults.
                dataType = (GlobalEnums.NGParaDataType)System.Enum.Parse(typeof(GlobalEnums.NGParaDataType), sp.AttribValueType, true);
                itemPermission = sp.AttribPermission.ToString();
                paramGroup = GetParamGroup(sp.AttribGroup);
            }
            catch (System.Exception e)
            {
            }
        }

        /// <summary>
        /// Compares the trimmed, uppercased group text against five names, so " rfid " maps to
        /// RFID; any other text gives OtherSettings, and null throws.
        /// </summary>
        private ParamGroup GetParamGroup(string paramGroupStr)
        {
            if (paramGroupStr.Trim().ToUpper() == "CABLE")
            {
                return ParamGroup.CommunicationSettings;
            }
            else if (paramGroupStr.Trim().ToUpper() == "SYMBOLOGIES")
            {
                return ParamGroup.Symbologies;
            }
            else if (paramGroupStr.Trim().ToUpper() == "IMAGING")
            {
                return ParamGroup.ImageSettings;
            }
            else if (paramGroupStr.Trim().ToUpper() == "GENERAL")
            {
                return ParamGroup.General;
            }
            else if (paramGroupStr.Trim().ToUpper() == "RFID")
            {
                return ParamGroup.RFID;
            }
            else
            {
                return ParamGroup.OtherSettings;
            }
        }
        
        /// <summary>
        /// Sets only the item code; name, value and type keep their defaults.
        /// </summary>
        public ParamInfo(int specBarcode)
        {
            itemCode = specBarcode.ToString();
        }

        public int ItemID
        {
            get
            {
                return itemID;
            }
            set
            {
                itemID = value;
            }
        }

        public string ItemName
        {
            get
            {
                return itemName;
            }
            set
            {
                itemName = value;
            }
        }

        public GlobalEnums.NGParaDataType ItemDataType
        {
            get
            {
                return dataType;
            }
            set
            {
                dataType = value;
            }
        }

        public string ItemPermission
        {
            get
            {
                return itemPermission;
            }
            set
            {
                itemPermission = value;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// Read-only, so only the constructors that take or derive a group set it.
        /// </summary>
        public ParamGroup ParameterGroup
        {
            get
            {
                return paramGroup;
            }
        }

        public string ParamCategory
        {
            get
            {
                return paramCategory;
            }
            set
            {
                paramCategory = value;
            }
        }

        public string ParamSubGroup
        {
            get
            {
                return paramSubGroup;
            }
            set
            {
                paramSubGroup = value;
            }
        }

        public string ParamCategoryCode
        {
            get
            {
                return paramCategoryCode;
            }
            set
            {
                paramCategoryCode = value;
            }
        }

        public string ItemCode
        {
            get
            {
                return itemCode;
            }
            set
            {
                itemCode = value;
            }
        }

        public int ItemIndex
        {
            get
            {
                return itemIndex;
            }
            set
            {
                itemIndex = value;
            }
        }

        /// <summary>
        /// Alias of ItemCode over the same field; setting either changes both.
        /// </summary>
        public string paramCode
        {
            get
            {
                return itemCode;
            }
            set
            {
                itemCode = value;
            }
        }

        /// <summary>
        /// property indicating the status of changed symbol
        /// </summary>
        public bool ShowChangedSymbol
        {
            get
            {
                return showChangedSymbol;
            }
            set
            {
                showChangedSymbol = value;
            }
        }
        
        public string paramValue
        {
            get
            {
                return itemValStr;
            }
            set
            {
                itemValStr = value;
            }
        }

		/// <summary>
		/// No constructor sets this, so it stays null until assigned.
		/// </summary>
		public byte[] paramHexValue
		{
			get
			{
				return itemHexVal;
			}
			set
			{
				itemHexVal = value;
			}
		}

        public bool Changed
        {
            get
            {
                return changed;
            }
            set
            {
                changed = value;
            }
        }

        public string ParamEncoding
        {
            get { return paramEncoding; }
            set { this.paramEncoding = value; }
        }
    }
}
