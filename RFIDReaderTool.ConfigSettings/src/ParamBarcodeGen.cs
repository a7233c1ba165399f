/*
 * Turns a scanner's parameter catalog into a list of programming DataMatrix symbols.
 * CreateDataMatrixBarcodes first fills ConfigParamBarcodes with the parameters to send, keyed 1,
 * 2, 3 and so on in scan order. It also adds marker entries made from the numbers 1000001 to
 * 1000005, which later become fixed command strings, and LoadScannerCableConnections appends the
 * cable parameters and records the host-cable encoding. GenerateBarcodeList then walks those keys
 * in order, packing N5 and N6 rule text and binary array buffers built by ParamBarcodes into
 * BarcodeData items, and GenerateDataMatrixBarcodes renders every item to a bitmap. The steps
 * share state through instance fields such as ConfigParamBarcodes, TotalGenBarcodes, spHostNum and
 * cableConnMIAHostEncoding, so they give a consistent result only when run in that order.
 */
using System.Xml.Linq;
using RFIDReaderTool.ConfigSettings.Models;
using DTMXGenerator;
using System;
using System.Collections.Generic;
using System.Windows;
using static RFIDReaderTool.ConfigSettings.GlobalEnums;
using System.Linq;
using RFIDReaderTool.Common;
using System.Text;

namespace RFIDReaderTool.ConfigSettings
{
    public class ParamBarcodeGen
    {
        /// <summary>
        /// Parameters chosen for encoding, keyed by their position in the scan sequence starting at
        /// 1. GenerateBarcodeList reads keys 1 through Count one by one, so the keys must stay
        /// contiguous; LoadScannerCableConnections keeps that by starting at Count + 1. Entries
        /// built from the numbers 1000001 to 1000005 are markers for commands rather than scanner
        /// attributes.
        /// </summary>
        private Dictionary<int, ParamInfo> ConfigParamBarcodes = new Dictionary<int, ParamInfo>();
        /// <summary>
        /// Upper bound for barcodeCount in GenerateBarcodeList. Because barcodeCount starts at 1
        /// and the loops run only while it is below this value, one call stores at most nine
        /// barcode groups (counts 1 through 9). Any parameters still unread after the ninth group
        /// are left out of that list.
        /// </summary>
        private int barcodeCnt = 10;
        /// <summary>
        /// Cursor into ConfigParamBarcodes shared by both loops of GenerateBarcodeList. It is reset
        /// to 1 at the start of each call and advanced once for every parameter consumed.
        /// </summary>
        private int barcodeNum = 1;
        private List<String> tblBarcodeTypes = new List<String>();
        Dictionary<String, Object> tblBarcodeFormats = new Dictionary<String, Object>();
        /// <summary>
        /// Copied from ScannerParams.StartsWithSetDefaults when a run starts, and cleared once the
        /// first symbol has been rendered.
        /// </summary>
        private bool bDefaultsBarcode;
        /// <summary>
        /// Tells DisplayEncoding to take a fresh snapshot instead of computing a difference;
        /// GenerateBarcodeList sets it back to true at the start of every barcode group.
        /// </summary>
        private bool bFirstCycle = true;
        /// <summary>
        /// Segment strings as they stood at the previous DisplayEncoding call, in the same order as
        /// the segments of a barcode. Their lengths mark where newly appended text begins.
        /// </summary>
        string bcEnableParamScanningBarcodeString = "";
        string bcDefaultBarcodeString = "";
        string bcN5CommSetBarcodeString = "";
        string bcDisableAllRulesetsBarcodeString = "";
        string bcEraseAllADFRulesBarcodeString = "";
        string bcN6BarcodeString = "";
        string bcN5ADFBarcodeString = "";
        string bcDisableParamScanningBarcodeString = "";
        string bcCustomDefaultsBarcodeString = "";
        /// <summary>
        /// Host-cable encoding built by LoadScannerCableConnections when parameter 383 differs from
        /// its default, otherwise empty. While it is non-empty and spHostNum is set,
        /// GenerateBarcodeList appends the host number rule to every barcode group it builds.
        /// </summary>
        public string cableConnMIAHostEncoding = "";
        public const string PREFERRED_SYMBOL_TITLE = "Preferred Symbol";
        /// <summary>
        /// These are static fields, not constants, so their values can be changed at run time.
        /// </summary>
        public static int RESULT_SUCCESS = 0;
        public static int RESULT_FAIL = -1;
        /// <summary>
        /// Rendering in this class takes border and scale from ScannerParams.BorderSize and
        /// DataMatrixScaleFactor; it does not read these public constants.
        /// </summary>
        public const int DefaultBarcodeBorderSize = 10;
        public const int DefaultBarcodeScaleFactor = 2;

        /// <summary>
        /// Parameter 2115 as found during collection. While ProcessPLIBuffer is true,
        /// GenerateBarcodeList encodes its value as an array buffer once per call and retries on
        /// later parameters until that encoding succeeds.
        /// </summary>
        private Parameter PLIParam;
        /// <summary>
        /// Within this class these two flags are only read, in the emit test of
        /// GenerateBarcodeList. Either one being true lets a group be stored even when its text is
        /// empty.
        /// </summary>
        private bool ProcessDLParsingBuffer;
        private bool ProcessMDFBuffer;
        private bool ProcessPLIBuffer;

        /// <summary>
        /// Set when a parameter from a listing group (name notes, scanner modes, firmware list,
        /// scan tone details) is reached. It stops GenerateBarcodeList after the current group.
        /// </summary>
        bool Gen2DComplete;
        /// <summary>
        /// Counts parameters consumed by GenerateBarcodeList, one per inner-loop pass, not symbols
        /// produced. GenerateDataMatrixBarcodes derives count from it.
        /// </summary>
        int TotalGenBarcodes;
        /// <summary>
        /// Set after the last symbol is rendered, to TotalGenBarcodes + 1.
        /// </summary>
        int count = 0;
        /// <summary>
        /// Which prefix and suffix attribute pairs AddPrefixSuffixEncoding forces into its output.
        /// Because they are fields, a value of 235 outside 1 to 7 leaves whatever the previous call
        /// set.
        /// </summary>
        bool displayPrefix = false;
        bool displaySuffix1 = false;
        bool displaySuffix2 = false;

        /// <summary>
        /// Loop state for GenerateDataMatrixBarcodes. dtmBarcodeIndex is the next list entry to
        /// render, and barcodeGenComplete ends the loop after the last entry or once the index is
        /// past the list.
        /// </summary>
        private bool barcodeGenComplete;
        private int dtmBarcodeIndex;
        /// <summary>
        /// Number of list entries present after GenerateBarcodeList has finished packing.
        /// </summary>
        private int dtmBarcodeCount;
        /// <summary>
        /// When AppendPrefixSuffixBarcodes is true, the prefix and suffix rules are appended to one
        /// barcode group. PrefixSuffixBarcodesGenerated is set after that, and nothing in this
        /// class clears it, so this happens at most once per instance rather than once per run.
        /// </summary>
        private bool AppendPrefixSuffixBarcodes;
        private bool PrefixSuffixBarcodesGenerated;
        private BarcodeProgrammingDefaultTypes defaultType;
        /// <summary>
        /// Host cable parameter 383 as last seen by LoadScannerCableConnections. It is not cleared
        /// when a later catalog lacks 383, but cableConnMIAHostEncoding is cleared, which keeps the
        /// host rule out.
        /// </summary>
        public Parameter spHostNum;

        Dictionary<string, int> maxBarcodeHeights = new Dictionary<string, int>();
        /// <summary>
        /// Character budget per barcode group. GenerateBarcodeList closes a group after the
        /// parameter that takes its text past this value. With 1200, a group whose text grows from
        /// 1180 to 1215 characters ends holding those 1215.
        /// </summary>
        private int maxDataMatrixChars = 1200;

        public int BarcodeType { get; set; }

        /// <summary>
        /// Read when choosing the defaults marker in CreateDataMatrixBarcodes and the N591 or N592
        /// command in GenerateBarcodeList.
        /// </summary>
        public BarcodeProgrammingDefaultTypes DefaultType
        {
            get { return defaultType; }
            set { defaultType = value; }
        }

        public int MaxDataMatrixChars
        {
            get { return maxDataMatrixChars; }
            set { maxDataMatrixChars = value; }
        }

        /// <summary>
        /// Prepares the static tables of ParamBarcodes before any encoding, and starts with no 2D
        /// list finished and no PLI buffer pending.
        /// </summary>
        public ParamBarcodeGen()
        {
            ParamBarcodes.InitParams();
            Gen2DComplete = false;
            ProcessPLIBuffer = false;
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made by a caller show up here.
        /// </summary>
        public List<String> GetBarcodeTypes()
        {
            return tblBarcodeTypes;
        }
        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public Dictionary<String, Object> GetBarcodeFormats()
        {
            return tblBarcodeFormats;
        }
        /// <summary>
        /// Builds the full symbol list for one scanner: it collects the parameters to encode, packs
        /// them into groups and renders each group. It returns true, and the symbols come back
        /// through dataMatrixBarcodeList. The scnParams flags choose which parameters and control
        /// markers go in, and scnParams itself is only read.
        /// </summary>
        public bool CreateDataMatrixBarcodes(Scanner scannerObj, ref ScannerParams scnParams, out List<BarcodeData> dataMatrixBarcodeList)
        {
            dataMatrixBarcodeList = new List<BarcodeData>();
            // Sets the shared Synapse metadata on ParamBarcodes before any rule is built, so every
            // encoding in this run uses the codec's current metadata.
            ParamBarcodes.SynapseBufferData = SynapseDataParser.GetSynapseCodec().MetaObject;
            ParamBarcodes.SynapseMetaFileVersion = "1.0";
            bool bRFIDSettingsOnly = scnParams.RFIDSettingsOnly;
            // Clearing the map and numbering from 1 keeps the keys contiguous for
            // GenerateBarcodeList; a second run on the same instance starts from an empty map.
            ConfigParamBarcodes.Clear();
            int barNum = 1;
            bDefaultsBarcode = scnParams.StartsWithSetDefaults;
            ProcessPLIBuffer = false;
            dataMatrixBarcodeList.Clear();

            // Marker 1000002 becomes the enable-parameter-scanning command. When it is requested
            // it takes key 1, and its command opens the first symbol.
            if (scnParams.FirstBarcodeEnableReading)
            {
                ParamInfo enableReadingParamInfo = new ParamInfo(1000002);
                ConfigParamBarcodes.Add(barNum, enableReadingParamInfo);
                ++barNum;
            }

            // Choice of defaults marker: 1000001 for a non-RSM2 scanner or when DefaultType is
            // PRINT_DEFAULTS, otherwise 1000004. For example, an RSM2 scanner with any other
            // DefaultType gets 1000004. GenerateBarcodeList turns either marker into N591 or N592
            // using the same tests.
            if (scnParams.StartsWithSetDefaults)
            {
                if ((scannerObj != null && !scannerObj.IsRSM2) || defaultType == BarcodeProgrammingDefaultTypes.PRINT_DEFAULTS)
                {
                    ParamInfo setDefaultsParamInfo = new ParamInfo(1000001);
                    setDefaultsParamInfo.ItemName = "Set Defaults";
                    ConfigParamBarcodes.Add(barNum, setDefaultsParamInfo);
                    ++barNum;
                }
                else
                {
                    ParamInfo setDefaultsParamInfo = new ParamInfo(1000004);
                    setDefaultsParamInfo.ItemName = "Set Factory Defaults";
                    ConfigParamBarcodes.Add(barNum, setDefaultsParamInfo);
                    ++barNum;

                }
            }

            // Filters run in this order: 616 is handled first, then the RFID-only test, the skip
            // list, unchanged values and SDF filtering. A parameter that passes them can still add
            // a custom-defaults marker, set the PLI buffer and be listed itself.
            foreach (Parameter param in scannerObj.PlugIn.ParamCat.GetParameters())
            {
                // Attribute 616 takes the scanner's ConfigName, which is written back into the
                // Parameter itself, and it bypasses every other filter, including the RFID-only
                // one. In only-changed mode it is skipped when it already holds that name.
                if (param.AttribID == 616)
                {
                    if (scnParams.OnlyChangedParams && param.AttribValue == scannerObj.ConfigName)
                        continue;
                    param.AttribValue = scannerObj.ConfigName;
                    ParamInfo paramInfo = new ParamInfo(param);
                    // Pads the value to 16 characters with spaces; for example, a 10-character
                    // name gets 6 trailing spaces. Longer names are left as they are.
                    paramInfo.paramValue = paramInfo.paramValue.PadRight(16, ' ');
                    ConfigParamBarcodes.Add(barNum, paramInfo);
                    ++barNum;
                    continue;
                }
                else if (bRFIDSettingsOnly && param.AttribGroup != "RFID")
                    continue;

                // IDs listed in ScannerConfigManager.skipAttribs are dropped, matched on their
                // decimal text.
                if (ScannerConfigManager.skipAttribs.Contains(param.AttribID.ToString()))
                    continue;

                // Only-changed mode drops parameters still at their default, compared as exact
                // strings.
                if (scnParams.OnlyChangedParams && param.AttribValue == param.DefaultAttribValue)
                    continue;

                // Without SDF formatting, the attributes that AddPrefixSuffixEncoding reads (235,
                // 98, 99, 100, 104, 105 and 106) are dropped here. int.Parse of each literal
                // yields that plain number.
                if (!scnParams.EnableSDFFormatting)
                {
                    int paramID = int.Parse(param.AttribID.ToString());
                    if (paramID == int.Parse("235") || paramID == int.Parse("99") || paramID == int.Parse("105") ||
                         paramID == int.Parse("98") || paramID == int.Parse("104") ||
                         paramID == int.Parse("100") || paramID == int.Parse("106"))
                        continue;
                }

                // A Custom Defaults parameter set to "1" adds marker 1000005, which becomes the
                // N593 segment at the end of its barcode group. The parameter itself still goes on
                // through the filters below.
                if (param.AttribID == ParamBarcodes.CUSTOM_DEFAULTS_PARAM_ID && param.AttribValue == "1")
                {
                    ParamInfo customDefParamInfo = new ParamInfo(1000005);
                    customDefParamInfo.ItemName = "Custom Defaults";
                    ConfigParamBarcodes.Add(barNum, customDefParamInfo);
                    ++barNum;
                }

                // Attribute 2115 is only remembered here; whether it is also listed depends on the
                // tests below.
                if (param.AttribID == 2115)
                {
                    PLIParam = param;
                    ProcessPLIBuffer = true;
                }

                // Ordinary parameters are those not in CABLE or HIDDEN, not 616 or 392, and
                // outside 98 to 109. includeAttribs overrides exceptionAttribs, so an ID that
                // appears in both lists is kept.
                if (param.AttribGroup != "CABLE" && param.AttribGroup != "HIDDEN" && param.AttribID != 616 && param.AttribID != 392)
                {
                    if (param.AttribID < 98 || param.AttribID > 109)
                    {
                        if (ScannerConfigManager.includeAttribs.Contains(param.AttribID.ToString()) || !ScannerConfigManager.exceptionAttribs.Contains(param.AttribID.ToString()))
                        {
                            ParamInfo paramInfo = new ParamInfo(param);

                            // For 1509, the value sent comes from the description of the current
                            // choice: the text from index 4 up to the first colon, trimmed. With
                            // "Opt 12: x" that is Substring(4, 2), which is "12". The description
                            // needs a colon at index 4 or later, otherwise Substring throws.
                            if (param.AttribID == 1509)
                            {
                                var stateParam = param.AttribValuesList[param.AttribValue];
                                paramInfo.paramValue = stateParam.Description.Substring(4, (stateParam.Description.IndexOf(':') - 4)).Trim();
                            }

                            // Only writable parameters are listed; ItemPermission must contain W.
                            if (paramInfo.ItemPermission.Contains("W"))
                            {
                                ConfigParamBarcodes.Add(barNum, paramInfo);
                                ++barNum;
                            }
                        }
                    }
                }

                // HIDDEN parameters are listed only for 235 and 98 to 109, again only when
                // writable, and here they bypass the include and exception lists. With SDF
                // formatting off, several of these IDs never reach this point.
                if (param.AttribGroup == "HIDDEN")
                {
                    if (param.AttribID == 235 || (param.AttribID >= 98 && param.AttribID <= 109))
                    {
                        ParamInfo paramInfo = new ParamInfo(param);

                        if (paramInfo.ItemPermission.Contains("W"))
                        {
                            ConfigParamBarcodes.Add(barNum, paramInfo);
                            ++barNum;
                        }
                    }
                }
            }

            //Generate Cable connection barcode 
            LoadScannerCableConnections(barNum, scannerObj, scnParams.OnlyChangedParams,
                                        ParamGroup.CommunicationSettings, "CABLE", "CABLE", scannerObj.Model, true);
            // LoadScannerCableConnections receives barNum by value and adds its entries from
            // there, so the next free key is recomputed from the count. The count equals the last
            // key because keys run contiguously from 1.
            barNum = ConfigParamBarcodes.Count + 1;

            // Marker 1000003 becomes the disable-parameter-scanning command, which the
            // concatenation places after the rule segments.
            if (scnParams.LastBarcodeDisableReading)
            {
                ParamInfo disableReadingParamInfo = new ParamInfo(1000003);
                ConfigParamBarcodes.Add(barNum, disableReadingParamInfo);
                ++barNum;
            }

            // Packs the collected entries into barcode groups and then renders each group; both
            // steps work on the same list in place.
            GenerateBarcodeList(scannerObj, BarcodeListType.DataMatrix, ref dataMatrixBarcodeList);

            // Generate the current dataMatrixBarcode
            GenerateDataMatrixBarcodes(ref dataMatrixBarcodeList, scnParams);

            return true;
        }

        // Generate the dataMatrix barcode images for the barcode list.
        private void GenerateDataMatrixBarcodes(ref List<BarcodeData> dataMatrixBarcodeList, ScannerParams scnParams)
        {
            // Renders each BarcodeData in list order into its BarcodeBitmap, using
            // DataMatrixScaleFactor and BorderSize from scnParams. Entries are updated in place,
            // so the caller's list gains its bitmaps. An empty list returns at once.
            barcodeGenComplete = false;
            dtmBarcodeIndex = 0;
            if (dataMatrixBarcodeList.Count == 0)
                return;
            BarcodeData barcodeData = null;
            while (!barcodeGenComplete)
            {
                if (dtmBarcodeIndex < dataMatrixBarcodeList.Count && !barcodeGenComplete)
                {
                    barcodeData = dataMatrixBarcodeList[dtmBarcodeIndex];
                    string barcodeDataStr = barcodeData.StrData;
                    // An entry is rendered when it has text or a non-empty binary buffer.
                    if ((barcodeDataStr != null && barcodeDataStr != "") ||
                                 barcodeData.DataBuff.Length != 0)
                    {
                        var dataMatrix = new DataMatrix();
                        dataMatrix.IsProgrammingSymbol = true;
                        // A binary entry becomes one byte stream: the text as ASCII bytes first,
                        // then DataBuff. ASCII encoding turns any character above 127 into '?'.
                        if (barcodeData.BarcodeFormat == NGBarcodeDataFormat.Binary)
                        {
                            var dataMatrixBufferList = new List<byte>();
                            dataMatrixBufferList.AddRange(Encoding.ASCII.GetBytes(barcodeData.StrData));
                            dataMatrixBufferList.AddRange(barcodeData.DataBuff);
                            dataMatrix.EncodeBuffer(dataMatrixBufferList.ToArray(), EncodingType.Binary);
                        }
                        else
                        {
                            // A text entry is encoded straight from its string, with
                            // EncodingType.None.
                            dataMatrix.Encode(barcodeDataStr, EncodingType.None);
                        }
                        // SimpleResizeBmp receives the raw symbol image together with the scale
                        // factor and border size from scnParams.
                        dataMatrixBarcodeList[dtmBarcodeIndex].BarcodeBitmap = DTMXGraphics.SimpleResizeBmp(dataMatrix.SymbolImage, scnParams.DataMatrixScaleFactor, scnParams.BorderSize);
                        dtmBarcodeIndex++;
                        // Check if the new barCode generated was last one
                        if (dtmBarcodeIndex == dataMatrixBarcodeList.Count)
                        {
                            barcodeGenComplete = true;
                            // After the last entry, count becomes TotalGenBarcodes + 1. With 7
                            // parameters consumed, 10 - 7 = 3 and count = 10 - 3 + 1 = 8.
                            int DataMatrixBarCodeCount = barcodeCnt - TotalGenBarcodes;
                            count = barcodeCnt - DataMatrixBarCodeCount + 1;
                        }
                        // After the first rendered symbol, the defaults flag no longer holds.
                        bDefaultsBarcode = false;
                    }
                }
                else
                    barcodeGenComplete = true;
            }
        }


        // Generate a list of all barcode data that can be displayed as barcodes
        private void GenerateBarcodeList(Scanner scannerObj, BarcodeListType listType,
                                         ref List<BarcodeData> barcodeList)
        {
            // Consumes ConfigParamBarcodes from key 1 and builds one BarcodeData per group. The
            // inner loop appends each parameter's rule to the group's N5, N6 or array segment
            // until the text passes maxBarcodeChars, a forced-break item code appears or a listing
            // group stops the run. The outer loop then finishes the group, adds the host rule if
            // one is set and stores the group.
            Gen2DComplete = false;

            TotalGenBarcodes = 0;
            int barcodeCount = 1;
            // Budget applied to every group. It is read once per call, so a change to
            // MaxDataMatrixChars takes effect on the next call.
            int maxBarcodeChars = MaxDataMatrixChars; //display max as a DataMatrixBarcode
            barcodeNum = 1;
            bool plibuff = false;
            // Runs once per barcode group while fewer than nine groups are stored, no listing
            // group has been hit and unread keys remain.
            while ((barcodeCount < barcodeCnt) && Gen2DComplete == false && barcodeNum <= ConfigParamBarcodes.Count)
            {
                bool bMakeBarcode = false;   // Indicator to generate barcode
                bool bFirstCommParam = true;  // Indicator that next communication parameter is first
                bool bFirstNGEncoded = true;
                bool bPreferredCodeList = false;
                // Each group starts fresh with new empty segments. bFirstNGEncoded and
                // bFirstCommParam are set so that the first N6 and N5 rules of the group are built
                // with first = true and no prior text, and bFirstCycle restarts the snapshots in
                // DisplayEncoding.
                bFirstCycle = true;
                string N6Rule = "";
                string N5Rule = "";
                String EnableParamScanningBarcodeString = "", CommandGen = "", DisableAllRulesetsBarcodeString = "",
                        EraseAllADFRulesBarcodeString = "", N5ADFBarcodeString = "", DisableParamScanningBarcodeString = "", CustomDefaultsBarcodeString = "";
                bool ContainsArray = false;
                List<byte> dmBuffer = new List<byte>();
                List<byte[]> dataBuffList = new List<byte[]>();

                // Adds one parameter per pass to the current group until the group must close, a
                // listing group is reached, the group limit applies or the keys run out.
                while ((barcodeCount < barcodeCnt) && (bMakeBarcode == false) && (bPreferredCodeList == false) && (barcodeNum <= ConfigParamBarcodes.Count))
                {
                    ParamInfo paramInfo = ConfigParamBarcodes[barcodeNum];
                    // Either defaults marker becomes the command N591, or N592 for an RSM2
                    // scanner; PRINT_DEFAULTS forces N591. The command is assigned, not appended,
                    // so two markers in one group leave a single command.
                    if (paramInfo.paramCode == (1000001).ToString() || paramInfo.paramCode == (1000004).ToString())
                    {
                        CommandGen = ((scannerObj != null && scannerObj.IsRSM2) ? "N592" : "N591");
                        if (defaultType == BarcodeProgrammingDefaultTypes.PRINT_DEFAULTS)
                        {
                            CommandGen = "N591";
                        }
                    }
                    else if (paramInfo.paramCode == (1000005).ToString())
                    {
                        // The custom-defaults marker sets N593, which the concatenation puts last
                        // in the group.
                        CustomDefaultsBarcodeString = "N593";
                    }
                    else if (paramInfo.paramCode == (616).ToString())
                    {
                        // 616 carries the padded configuration name, so its code is passed in hex
                        // but its value goes in unchanged rather than through toHexStr.
                        if (bFirstNGEncoded)
                        {
                            N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), paramInfo.paramValue, paramInfo.paramValue, paramInfo.ItemDataType, true, "", false);
                            bFirstNGEncoded = false;
                        }
                        else
                        {
                            N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), paramInfo.paramValue, paramInfo.paramValue, paramInfo.ItemDataType, false, N6Rule, false);
                        }
                    }
                    else if (paramInfo.ParameterGroup == ParamGroup.CommunicationSettings)
                    {
                        // Communication parameters are routed by the data section of their
                        // encoding. Sections starting with N0, 1 or 2 go into the N6 rule with hex
                        // code and value; any other section is added as text to the N5 rule.
                        string paramDataSection = ParamBarcodes.GetParamDataSection(paramInfo.ParamEncoding);
                        if (paramDataSection.StartsWith("N0") || paramDataSection.StartsWith("1") || paramDataSection.StartsWith("2"))
                        {
                            if (bFirstNGEncoded)
                            {
                                N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.toHexStr(paramInfo.paramValue), ParamBarcodes.toHexStr(paramInfo.paramValue), paramInfo.ItemDataType, true, "", false);
                                bFirstNGEncoded = false;
                            }
                            else
                            {
                                N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.toHexStr(paramInfo.paramValue), ParamBarcodes.toHexStr(paramInfo.paramValue), paramInfo.ItemDataType, false, N6Rule, false);
                            }
                        }
                        else
                        {
                            if (bFirstCommParam)
                            {
                                // N5 rules chain the same way as N6 rules: the first call starts
                                // from empty text, and later calls extend the previous N5Rule.
                                N5Rule = ParamBarcodes.GenericN5Rule(paramDataSection, true, "", false);
                                bFirstCommParam = false;
                            }
                            else
                            {
                                N5Rule = ParamBarcodes.GenericN5Rule(paramDataSection, false, N5Rule, false);
                            }
                        } // if communication parameter
                    }   // otherwise parameters from other groups and not HIDDEN and CABLE
                    else
                    {
                        // the params with group = other features, standard features, imagesettings and also with itemcode 45xxx will be added to preferred symbologies.
                        if (((paramInfo.ItemID < 45000 || paramInfo.ItemID >= 46000) && (paramInfo.ParameterGroup == ParamGroup.Symbologies ||
                                paramInfo.ParameterGroup == ParamGroup.OtherSettings || paramInfo.ParameterGroup == ParamGroup.General || paramInfo.ParameterGroup == ParamGroup.ImageSettings)) && paramInfo.ParamSubGroup != PREFERRED_SYMBOL_TITLE)
                        {
                            // Covers symbology, other, general and image parameters outside 45000
                            // to 45999 that are not in the Preferred Symbol subgroup. Array
                            // parameters (type A and not hidden arrays) go into dmBuffer and leave
                            // bFirstNGEncoded set, so the next text rule still opens the N6 chain.
                            if (bFirstNGEncoded)
                            {
                                if (paramInfo.ItemDataType == NGParaDataType.A && !(ParamBarcodes.IsHiddenArrayParam(int.Parse(paramInfo.paramCode))))
                                {
                                    byte[] bufList = null;
                                    // A false result from GenericN6ArrayParamList leaves this
                                    // parameter out entirely, and ContainsArray stays as it was.
                                    if (ParamBarcodes.GenericN6ArrayParamList(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.ToHexBuffer(paramInfo.paramValue), 255, out bufList))
                                    {
                                        ContainsArray = true;
                                        dmBuffer.AddRange(bufList);
                                    }
                                }
                                else if (paramInfo.ItemDataType == NGParaDataType.S && !(ParamBarcodes.IsHiddenArrayParam(int.Parse(paramInfo.paramCode))))
                                {
                                    // String parameters pass their value unchanged; other types
                                    // pass it through toHexStr.
                                    N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), paramInfo.paramValue, paramInfo.paramValue, paramInfo.ItemDataType, true, "", false);
                                    bFirstNGEncoded = false;
                                }
                                else
                                {
                                    N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.toHexStr(paramInfo.paramValue), ParamBarcodes.toHexStr(paramInfo.paramValue), paramInfo.ItemDataType, true, "", false);
                                    bFirstNGEncoded = false;
                                }
                            }
                            else
                            {
                                if (paramInfo.ItemDataType == NGParaDataType.A && !(ParamBarcodes.IsHiddenArrayParam(int.Parse(paramInfo.paramCode))))
                                {
                                    byte[] bufList = null;
                                    if (ParamBarcodes.GenericN6ArrayParamList(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.ToHexBuffer(paramInfo.paramValue), 255, out bufList))
                                    {
                                        ContainsArray = true;
                                        dmBuffer.AddRange(bufList);
                                    }
                                }
                                else if (paramInfo.ItemDataType == NGParaDataType.S && !(ParamBarcodes.IsHiddenArrayParam(int.Parse(paramInfo.paramCode))))
                                {
                                    N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), paramInfo.paramValue, paramInfo.paramValue, paramInfo.ItemDataType, false, N6Rule, false);
                                }
                                else
                                {
                                    // When the rule is not the first of its group, IDs 98 to 109
                                    // are forced to type B, both on the ParamInfo and in the call.
                                    // The first value argument is the value with its first two
                                    // characters dropped, and the second is the full value in hex.
                                    // A value shorter than two characters makes Substring throw.
                                    int attrID = int.Parse(paramInfo.paramCode);
                                    if (attrID >= 98 && attrID <= 109)
                                    {
                                        paramInfo.ItemDataType = NGParaDataType.B;
                                        N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), paramInfo.paramValue.Substring(2), ParamBarcodes.toHexStr(paramInfo.paramValue), NGParaDataType.B, false, N6Rule, false);
                                    }
                                    else
                                    {
                                        N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.toHexStr(paramInfo.paramValue), ParamBarcodes.toHexStr(paramInfo.paramValue), paramInfo.ItemDataType, false, N6Rule, false);
                                    }
                                }
                            }

                        }   // end symbologies and otherfeatures parameter group
                        else
                        {
                            // Reaching a listing-group parameter ends the inner loop without
                            // encoding that parameter and sets Gen2DComplete. The outer loop
                            // therefore stops after this group, and later keys are not read.
                            if (paramInfo.ParameterGroup == ParamGroup.NameNotes || paramInfo.ParameterGroup == ParamGroup.SupportedScannerModes ||
                                paramInfo.ParameterGroup == ParamGroup.FirmwareList || paramInfo.ParameterGroup == ParamGroup.ScanToneDetails)
                            {
                                bPreferredCodeList = true;
                                Gen2DComplete = true;

                            }
                            else if (bFirstNGEncoded)
                            {
                                // The enable and disable markers add no rule here. Their commands
                                // are set after this branch, so they also leave bFirstNGEncoded
                                // unchanged.
                                if (paramInfo.paramCode == (1000003).ToString())
                                {
                                    ;   //Nothing to be done here
                                }
                                else if (paramInfo.paramCode == (1000002).ToString())
                                {
                                    ;   //Nothing to be done here
                                }
                                else
                                {
                                    if (paramInfo.ItemDataType == NGParaDataType.A && !(ParamBarcodes.IsHiddenArrayParam(int.Parse(paramInfo.paramCode))))
                                    {
                                        byte[] bufList = null;
                                        if (ParamBarcodes.GenericN6ArrayParamList(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.ToHexBuffer(paramInfo.paramValue), 255, out bufList))
                                        {
                                            ContainsArray = true;
                                            dmBuffer.AddRange(bufList);
                                        }
                                    }
                                    else if (paramInfo.ItemCode.StartsWith("45") && paramInfo.ItemCode.Length == 5)
                                    {
                                        // Items whose 5-character ItemCode starts with 45 use the
                                        // same data-section routing as communication parameters.
                                        string paramDataSection = ParamBarcodes.GetParamDataSection(paramInfo.ParamEncoding);
                                        if (paramDataSection.StartsWith("N0") || paramDataSection.StartsWith("1") || paramDataSection.StartsWith("2"))
                                        {
                                            if (bFirstNGEncoded)
                                            {
                                                N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.toHexStr(paramInfo.paramValue), ParamBarcodes.toHexStr(paramInfo.paramValue), paramInfo.ItemDataType, true, "", false);
                                                bFirstNGEncoded = false;
                                            }
                                            else
                                            {
                                                N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.toHexStr(paramInfo.paramValue), ParamBarcodes.toHexStr(paramInfo.paramValue), paramInfo.ItemDataType, false, N6Rule, false);
                                            }
                                        }
                                        else
                                        {
                                            if (bFirstCommParam)
                                            {
                                                N5Rule = ParamBarcodes.GenericN5Rule(paramDataSection, true, "", false);
                                                bFirstCommParam = false;
                                            }
                                            else
                                            {
                                                N5Rule = ParamBarcodes.GenericN5Rule(paramDataSection, false, N5Rule, false);
                                            }
                                        } // if communication parameter
                                    }
                                    else if (paramInfo.ItemDataType == NGParaDataType.S && !(ParamBarcodes.IsHiddenArrayParam(int.Parse(paramInfo.paramCode))))
                                    {
                                        // As in the symbology branch, string parameters keep their
                                        // raw value, and this rule opens the group's N6 chain.
                                        N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), paramInfo.paramValue, paramInfo.paramValue, paramInfo.ItemDataType, true, "", false);
                                        bFirstNGEncoded = false;
                                    }
                                    else if (paramInfo.paramCode == (1644).ToString() || paramInfo.paramCode == (1649).ToString() ||
                                        paramInfo.paramCode == (1635).ToString())
                                    {
                                        // IDs 1644, 1649 and 1635 are passed as raw values, not
                                        // hex.
                                        N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), paramInfo.paramValue, paramInfo.paramValue, paramInfo.ItemDataType, true, N6Rule, false);
                                        bFirstNGEncoded = false;
                                    }
                                    else
                                    {
                                        N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.toHexStr(paramInfo.paramValue), ParamBarcodes.toHexStr(paramInfo.paramValue), paramInfo.ItemDataType, true, "", false);
                                        bFirstNGEncoded = false;
                                    }
                                }
                            }
                            else
                            {
                                // Makes the same choices as the branch above, for a rule that is
                                // not the first of its group. Each call passes the current N6Rule
                                // or N5Rule, so the chain is extended rather than restarted.
                                if (paramInfo.paramCode == (1000003).ToString())
                                {
                                    ;   //Nothing to be done here
                                }
                                else if (paramInfo.paramCode == (1000002).ToString())
                                {
                                    ;   //Nothing to be done here
                                }
                                else
                                {
                                    if (paramInfo.ItemDataType == NGParaDataType.A && !(ParamBarcodes.IsHiddenArrayParam(int.Parse(paramInfo.paramCode))))
                                    {
                                        byte[] bufList = null;
                                        if (ParamBarcodes.GenericN6ArrayParamList(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.ToHexBuffer(paramInfo.paramValue), 255, out bufList))
                                        {
                                            ContainsArray = true;
                                            dmBuffer.AddRange(bufList);
                                        }
                                    }
                                    else if (paramInfo.ItemCode.StartsWith("45") && paramInfo.ItemCode.Length == 5)
                                    {
                                        string paramDataSection = ParamBarcodes.GetParamDataSection(paramInfo.ParamEncoding);
                                        if (paramDataSection.StartsWith("N0") || paramDataSection.StartsWith("1") || paramDataSection.StartsWith("2"))
                                        {
                                            if (bFirstNGEncoded)
                                            {
                                                N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.toHexStr(paramInfo.paramValue), ParamBarcodes.toHexStr(paramInfo.paramValue), paramInfo.ItemDataType, true, "", false);
                                                bFirstNGEncoded = false;
                                            }
                                            else
                                            {
                                                N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.toHexStr(paramInfo.paramValue), ParamBarcodes.toHexStr(paramInfo.paramValue), paramInfo.ItemDataType, false, N6Rule, false);
                                            }
                                        }
                                        else
                                        {
                                            if (bFirstCommParam)
                                            {
                                                N5Rule = ParamBarcodes.GenericN5Rule(paramDataSection, true, "", false);
                                                bFirstCommParam = false;
                                            }
                                            else
                                            {
                                                N5Rule = ParamBarcodes.GenericN5Rule(paramDataSection, false, N5Rule, false);
                                            }
                                        } // if communication parameter
                                    }
                                    else if (paramInfo.ItemDataType == NGParaDataType.S && !(ParamBarcodes.IsHiddenArrayParam(int.Parse(paramInfo.paramCode))))
                                    {
                                        N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), paramInfo.paramValue, paramInfo.paramValue, paramInfo.ItemDataType, false, N6Rule, false);
                                    }
                                    else if (paramInfo.paramCode == (1644).ToString() || paramInfo.paramCode == (1649).ToString() ||
                                        paramInfo.paramCode == (1635).ToString())
                                    {
                                        N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), paramInfo.paramValue, paramInfo.paramValue, paramInfo.ItemDataType, false, N6Rule, false);
                                    }
                                    else
                                    {
                                        N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(paramInfo.paramCode), ParamBarcodes.toHexStr(paramInfo.paramValue), ParamBarcodes.toHexStr(paramInfo.paramValue), paramInfo.ItemDataType, false, N6Rule, false);
                                    }
                                }
                            }

                        }   // end parameters from all other groups
                    }

                    // When AppendPrefixSuffixBarcodes is true, the rules from
                    // AddPrefixSuffixEncoding are appended to the N6 text of the group being
                    // built. The bFirstNGEncoded value passed in tells that method whether its
                    // output must open the chain.
                    if (!PrefixSuffixBarcodesGenerated)
                    {
                        if (AppendPrefixSuffixBarcodes)
                        {
                            string strInsertTextBarcode = "";
                            strInsertTextBarcode = AddPrefixSuffixEncoding(bFirstNGEncoded, scannerObj);
                            N6Rule = N6Rule + strInsertTextBarcode;
                            if (bFirstNGEncoded == true)
                                bFirstNGEncoded = false;
                            PrefixSuffixBarcodesGenerated = true;
                        }
                    }
                    // The markers become fixed command strings that the concatenation places first
                    // and near the end of the group.
                    if (paramInfo.paramCode == (1000002).ToString())
                        EnableParamScanningBarcodeString = "N6F0EC1";

                    if (paramInfo.paramCode == (1000003).ToString())
                        DisableParamScanningBarcodeString = "N6F0EC0";


                    {
                        string BarcodeString;

                        // Trial text of the group so far, used only for the size check. Its
                        // segment order matches the final string built after the loop.
                        BarcodeString = EnableParamScanningBarcodeString + CommandGen +
                                        N5Rule + DisableAllRulesetsBarcodeString + EraseAllADFRulesBarcodeString +
                                        N6Rule + N5ADFBarcodeString + DisableParamScanningBarcodeString +
                                        CustomDefaultsBarcodeString;

                        // The PLI array is encoded on the first pass that reaches here and
                        // appended to dmBuffer. plibuff is local, so each call to
                        // GenerateBarcodeList encodes it again, and a failed encoding is retried
                        // on the next pass.
                        if (ProcessPLIBuffer)
                        {
                            if (!plibuff)
                            {
                                byte[] bufList = null;
                                if (ParamBarcodes.GenericN6ArrayParamList(ParamBarcodes.toHexStr(PLIParam.AttribID.ToString()), ParamBarcodes.ToHexBuffer(PLIParam.AttribValue), 255, out bufList))
                                {
                                    ContainsArray = true;
                                    dmBuffer.AddRange(bufList);
                                    plibuff = true;
                                }
                            }

                        }
                        // When binary data is present, the byte count plus one is added to the
                        // text length. Text of 900, a buffer of 300 and a budget of 1200 give 900
                        // + 300 + 1 = 1201, which closes the group. Text-only groups close when
                        // the text alone exceeds the budget.
                        if (ContainsArray)
                        {
                            if ((BarcodeString.Length + dmBuffer.Count + 1 > maxBarcodeChars) || dataBuffList.Any())
                            {
                                bMakeBarcode = true;
                            }
                        }
                        else if ((BarcodeString.Length) > maxBarcodeChars)
                        {
                            bMakeBarcode = true;
                        }

                        // Item codes 45050 and 45138 always close the group after themselves, so
                        // the next parameter starts a new barcode.
                        if (!string.IsNullOrEmpty(paramInfo.ItemCode))
                        {
                            if ((string.Equals(paramInfo.ItemCode, "45050"))
                                || (string.Equals(paramInfo.ItemCode, "45138")))
                            {
                                bMakeBarcode = true;
                            }
                        }
                    }

                    // Both counters advance for every parameter, including markers and a
                    // listing-group parameter that ends the run.
                    barcodeNum++;
                    TotalGenBarcodes++;

                    // Reports the segment strings after this parameter, so DisplayEncoding can
                    // work out what the parameter added.
                    DisplayEncoding(EnableParamScanningBarcodeString, CommandGen, N5Rule, DisableAllRulesetsBarcodeString,
                                    EraseAllADFRulesBarcodeString, N6Rule, N5ADFBarcodeString, DisableParamScanningBarcodeString,
                                    CustomDefaultsBarcodeString);

                }

                // The host cable rule is appended to every group while cableConnMIAHostEncoding is
                // set. It is added after the size check, so it can take a group past the budget.
                // Enum.Parse maps the parameter's value-type text to NGParaDataType, ignoring
                // case, and throws if no member matches.
                if (cableConnMIAHostEncoding != "" && spHostNum != null)
                {
                    if (bFirstNGEncoded)
                    {
                        N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(spHostNum.AttribID.ToString()), ParamBarcodes.toHexStr(spHostNum.AttribValue), ParamBarcodes.toHexStr(spHostNum.AttribValue),
                            (GlobalEnums.NGParaDataType)Enum.Parse(typeof(GlobalEnums.NGParaDataType), spHostNum.AttribValueType, true), true, "", false);
                        bFirstNGEncoded = false;
                    }
                    else
                    {
                        N6Rule = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(spHostNum.AttribID.ToString()), ParamBarcodes.toHexStr(spHostNum.AttribValue), ParamBarcodes.toHexStr(spHostNum.AttribValue),
                            (GlobalEnums.NGParaDataType)Enum.Parse(typeof(GlobalEnums.NGParaDataType), spHostNum.AttribValueType, true), false, N6Rule, false);
                    }
                }

                //  Create the full barcode
                string barCode = EnableParamScanningBarcodeString + CommandGen +
                                 N5Rule + DisableAllRulesetsBarcodeString + EraseAllADFRulesBarcodeString +
                                 N6Rule + N5ADFBarcodeString + DisableParamScanningBarcodeString + CustomDefaultsBarcodeString;

                // A group is stored when it has text, binary data or one of the DL or MDF flags. A
                // group that ended on a listing parameter with nothing collected is dropped and
                // does not count toward the nine.
                if (!string.IsNullOrEmpty(barCode) || (ContainsArray) || ProcessDLParsingBuffer || ProcessMDFBuffer)
                {
                    // With several prepared buffers, the first entry carries the group text and
                    // the first buffer, and each further buffer becomes its own entry with empty
                    // text, so one group can yield several symbols.
                    if (dataBuffList.Any())
                    {
                        BarcodeData binBarcodeData = new BarcodeData(barCode);
                        binBarcodeData.BarcodeFormat = NGBarcodeDataFormat.Binary;
                        binBarcodeData.DataBuff = dataBuffList[0];
                        barcodeList.Add(binBarcodeData);

                        for (int i = 1; i < dataBuffList.Count; ++i)
                        {
                            BarcodeData nextBinBarcodeData = new BarcodeData(string.Empty);
                            nextBinBarcodeData.BarcodeFormat = NGBarcodeDataFormat.Binary;
                            nextBinBarcodeData.DataBuff = dataBuffList[i];
                            barcodeList.Add(nextBinBarcodeData);
                        }
                    }
                    else
                    {
                        // Otherwise a single entry is made. It is binary only when an array buffer
                        // was collected, and in that case it carries both the text and the whole
                        // dmBuffer.
                        BarcodeData barcodeData = new BarcodeData(barCode);

                        if (ContainsArray)
                        {
                            barcodeData.BarcodeFormat = NGBarcodeDataFormat.Binary;
                            barcodeData.DataBuff = dmBuffer.ToArray();
                        }
                        barcodeList.Add(barcodeData);
                    }

                    // Counts groups, not entries.
                    barcodeCount++;      // count the total number of barcodes
                }
            }   // end while

            // Recorded after packing and before rendering.
            dtmBarcodeCount = barcodeList.Count;
        }
        /// <summary>
        /// Builds N6 rules for attributes read straight from the catalog (99, 105, 98, 104, 100,
        /// 106, then 235), each as type B with its value passed through GetHexDigits. firstParam
        /// says whether the result opens a new N6 chain; if not, the result is a continuation that
        /// the caller appends to its own N6Rule. Any exception is swallowed.
        /// </summary>
        public string AddPrefixSuffixEncoding(bool firstParam, Scanner scannerObj)
        {
            string insertTextBarcode = "";
            bool attrConfigured = false;
            try
            {
                // 235 acts as a three-bit selector: bit 0 (value 1) turns on the first suffix
                // pair, bit 1 (value 2) the second suffix pair and bit 2 (value 4) the prefix
                // pair, so 5 = 4 + 1 selects the prefix and the first suffix. The value must parse
                // as an integer, otherwise int.Parse throws and the method returns empty text.
                if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(235))
                {
                    Parameter addPrefixSuffixTypeParam = scannerObj.PlugIn.ParamCat.AllParams[235];
                    int attrName = int.Parse(addPrefixSuffixTypeParam.AttribValue.ToUpper().Trim());
                    switch (attrName)
                    {
                        case 1:
                            displayPrefix = false;
                            displaySuffix1 = true;
                            displaySuffix2 = false;
                            break;
                        case 2:
                            displayPrefix = false;
                            displaySuffix1 = false;
                            displaySuffix2 = true;
                            break;
                        case 3:
                            displayPrefix = false;
                            displaySuffix1 = true;
                            displaySuffix2 = true;
                            break;
                        case 4:
                            displaySuffix1 = false;
                            displaySuffix2 = false;
                            displayPrefix = true;
                            break;
                        case 5:
                            displayPrefix = true;
                            displaySuffix2 = false;
                            displaySuffix1 = true;
                            break;
                        case 6:
                            displayPrefix = true;
                            displaySuffix1 = false;
                            displaySuffix2 = true;
                            break;
                        case 7:
                            displayPrefix = true;
                            displaySuffix1 = true;
                            displaySuffix2 = true;
                            break;
                    }
                }

                // 99 and 105 are included when their value differs from the default (compared
                // trimmed and upper-cased) or when the prefix pair is selected. Each included rule
                // sets attrConfigured. When firstParam is true, the first included rule starts the
                // chain and clears firstParam; later rules extend insertTextBarcode.
                if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(99))
                {
                    Parameter AimOffTimeoutParam = scannerObj.PlugIn.ParamCat.AllParams[99];
                    string cur = AimOffTimeoutParam.AttribValue.ToUpper().Trim();
                    string def = AimOffTimeoutParam.DefaultAttribValue.ToUpper().Trim();
                    if ((cur != def) || displayPrefix)
                    {
                        attrConfigured = true;
                        if (firstParam)
                        {
                            int attrName = AimOffTimeoutParam.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(AimOffTimeoutParam.AttribValue), ParamBarcodes.GetHexDigits(AimOffTimeoutParam.AttribValue),
                                NGParaDataType.B, true, "", false);
                            firstParam = false;
                        }
                        else
                        {
                            int attrName = AimOffTimeoutParam.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(AimOffTimeoutParam.AttribValue), ParamBarcodes.GetHexDigits(AimOffTimeoutParam.AttribValue),
                                NGParaDataType.B, false, insertTextBarcode, false);
                        }
                    }
                }


                // Uses the same test as 99 and is tied to the prefix selection.
                if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(105))
                {
                    Parameter PrefixValueParam = scannerObj.PlugIn.ParamCat.AllParams[105];
                    string cur = PrefixValueParam.AttribValue.ToUpper().Trim();
                    string def = PrefixValueParam.DefaultAttribValue.ToUpper().Trim();
                    if ((cur != def) || displayPrefix)
                    {
                        attrConfigured = true;
                        if (firstParam)
                        {
                            int attrName = PrefixValueParam.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(PrefixValueParam.AttribValue), ParamBarcodes.GetHexDigits(PrefixValueParam.AttribValue),
                                NGParaDataType.B, true, "", false);
                            firstParam = false;
                        }
                        else
                        {
                            int attrName = PrefixValueParam.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(PrefixValueParam.AttribValue), ParamBarcodes.GetHexDigits(PrefixValueParam.AttribValue),
                                NGParaDataType.B, false, insertTextBarcode, false);
                        }
                    }
                }

                // 98 and 104 follow the same pattern, tied to the first suffix selection.
                if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(98))
                {
                    Parameter Suffix1Param = scannerObj.PlugIn.ParamCat.AllParams[98];
                    string cur = Suffix1Param.AttribValue.ToUpper().Trim();
                    string def = Suffix1Param.DefaultAttribValue.ToUpper().Trim();
                    if ((cur != def) || displaySuffix1)
                    {
                        attrConfigured = true;
                        if (firstParam)
                        {
                            int attrName = Suffix1Param.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(Suffix1Param.AttribValue), ParamBarcodes.GetHexDigits(Suffix1Param.AttribValue),
                                NGParaDataType.B, true, "", false);
                            firstParam = false;
                        }
                        else
                        {
                            int attrName = Suffix1Param.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(Suffix1Param.AttribValue), ParamBarcodes.GetHexDigits(Suffix1Param.AttribValue),
                                NGParaDataType.B, false, insertTextBarcode, false);
                        }
                    }
                }

                // Paired with 98, this attribute is included under the first suffix selection even
                // when its own value is at the default.
                if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(104))
                {
                    Parameter Suffix1ValueParam = scannerObj.PlugIn.ParamCat.AllParams[104];
                    string cur = Suffix1ValueParam.AttribValue.ToUpper().Trim();
                    string def = Suffix1ValueParam.DefaultAttribValue.ToUpper().Trim();
                    if ((cur != def) || displaySuffix1)
                    {
                        attrConfigured = true;
                        if (firstParam)
                        {
                            int attrName = Suffix1ValueParam.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(Suffix1ValueParam.AttribValue), ParamBarcodes.GetHexDigits(Suffix1ValueParam.AttribValue),
                                NGParaDataType.B, true, "", false);
                            firstParam = false;

                        }
                        else
                        {
                            int attrName = Suffix1ValueParam.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(Suffix1ValueParam.AttribValue), ParamBarcodes.GetHexDigits(Suffix1ValueParam.AttribValue),
                                NGParaDataType.B, false, insertTextBarcode, false);
                        }
                    }
                }

                // 100 and 106 follow the same pattern for the second suffix selection.
                if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(100))
                {
                    Parameter Suffix2Param = scannerObj.PlugIn.ParamCat.AllParams[100];
                    string cur = Suffix2Param.AttribValue.ToUpper().Trim();
                    string def = Suffix2Param.DefaultAttribValue.ToUpper().Trim();
                    if ((cur != def) || displaySuffix2)
                    {
                        attrConfigured = true;
                        if (firstParam)
                        {
                            int attrName = Suffix2Param.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(Suffix2Param.AttribValue), ParamBarcodes.GetHexDigits(Suffix2Param.AttribValue),
                                NGParaDataType.B, true, "", false);
                            firstParam = false;
                        }
                        else
                        {
                            int attrName = Suffix2Param.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(Suffix2Param.AttribValue), ParamBarcodes.GetHexDigits(Suffix2Param.AttribValue),
                                NGParaDataType.B, false, insertTextBarcode, false);
                        }
                    }
                }
                // Paired with 100, this attribute is included under the second suffix selection.
                if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(106))
                {
                    Parameter Suffix2ValueParam = scannerObj.PlugIn.ParamCat.AllParams[106];
                    string cur = Suffix2ValueParam.AttribValue.ToUpper().Trim();
                    string def = Suffix2ValueParam.DefaultAttribValue.ToUpper().Trim();
                    if ((cur != def) || displaySuffix2)
                    {
                        attrConfigured = true;
                        if (firstParam)
                        {
                            int attrName = Suffix2ValueParam.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(Suffix2ValueParam.AttribValue), ParamBarcodes.GetHexDigits(Suffix2ValueParam.AttribValue),
                                NGParaDataType.B, true, "", false);
                            firstParam = false;
                        }
                        else
                        {
                            int attrName = Suffix2ValueParam.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(Suffix2ValueParam.AttribValue), ParamBarcodes.GetHexDigits(Suffix2ValueParam.AttribValue),
                                NGParaDataType.B, false, insertTextBarcode, false);
                        }
                    }
                }
                // 235 itself comes last. It is sent when its value has changed or when any of the
                // six attributes above was included, so within this method the selector goes out
                // whenever any of those values does.
                if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(235))
                {
                    Parameter addPrefixSuffixTypeParam = scannerObj.PlugIn.ParamCat.AllParams[235];
                    string cur = addPrefixSuffixTypeParam.AttribValue.ToUpper().Trim();
                    string def = addPrefixSuffixTypeParam.DefaultAttribValue.ToUpper().Trim();
                    if ((cur != def) || (attrConfigured == true))
                    {
                        if (firstParam)
                        {
                            int attrName = addPrefixSuffixTypeParam.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(addPrefixSuffixTypeParam.AttribValue), ParamBarcodes.GetHexDigits(addPrefixSuffixTypeParam.AttribValue),
                                NGParaDataType.B, true, "", false);
                            firstParam = false;
                        }
                        else
                        {
                            int attrName = addPrefixSuffixTypeParam.AttribID;
                            insertTextBarcode = ParamBarcodes.GenericN6Rule(ParamBarcodes.toHexStr(attrName.ToString()),
                                ParamBarcodes.GetHexDigits(addPrefixSuffixTypeParam.AttribValue), ParamBarcodes.GetHexDigits(addPrefixSuffixTypeParam.AttribValue),
                                NGParaDataType.B, false, insertTextBarcode, false);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            // Returns the rules built up to this point, whether the method completed or an
            // exception was caught; the result may be empty.
            return insertTextBarcode;
        }
        /// <summary>
        /// Adds cable parameters to ConfigParamBarcodes from startBarcodeNumber upward and records
        /// the host cable encoding. Parameters are gathered, reordered, pruned of defaults in
        /// only-changed mode (changed) and then encoded one by one. Any exception ends the method
        /// quietly, keeping the entries already added.
        /// </summary>
        protected void LoadScannerCableConnections(int startBarcodeNumber, Scanner scannerObj, bool changed, ParamGroup paramGrp, String paramGrpName, String paramDesc,
                                        String scannerFamily, bool genBarcode)
        {

            List<Parameter> cableParams = new List<Parameter>();
            List<Parameter> cableParamsHost = new List<Parameter>();

            String cableTypeMIA = "-";    // Default to no cable selected

            try
            {
                int modifiedParamsCount = 0;
                // Reset first, so a catalog without a changed host cable leaves
                // GenerateBarcodeList with nothing to append.
                cableConnMIAHostEncoding = "";

                // Determine what cable selected for the host connector
                if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(383))
                {
                    // Host cable number 383 determines cableTypeMIA, and it gets an encoding only
                    // when it differs from its default.
                    spHostNum = scannerObj.PlugIn.ParamCat.AllParams[383];
                    cableTypeMIA = ParamBarcodes.GetHostNumCableType(spHostNum.AttribValue);

                    if (spHostNum.AttribValue != spHostNum.DefaultAttribValue)
                    {
                        cableConnMIAHostEncoding = ParamBarcodes.GetBarcodeEncoding(
                                spHostNum.AttribName,
                                spHostNum.AttribID.ToString(),
                                spHostNum.AttribValue,
                                spHostNum.AttribValue,
                                (NGParaDataType)Enum.Parse(typeof(NGParaDataType), spHostNum.AttribValueType, true),
                                scannerFamily);
                    }
                }


                // Parse over each of the plugin parameters and select cable specific params
                foreach (Parameter parm in scannerObj.PlugIn.ParamCat.GetParameters())
                {
                    // Access cable connection params... both ones on main and on sub parameter tabs
                    if ((parm.AttribGroup == "CABLE") || (parm.AttribID >= 45000 && parm.AttribID < 46000))
                    {
                        // Only interested in configurable attributes and should exclude the Host Cable Parameter.
                        if (((parm.AttribPermission == "R W P") && (parm.AttribID != 383)) && parm.AttribID != 392 && parm.AttribID != 135)
                        {
                            // cableType is still empty at this comparison, so a parameter goes to
                            // cableParamsHost only when cableTypeMIA is also empty; with the
                            // starting value "-", every parameter lands in cableParams. Every
                            // parameter not at its default counts toward modifiedParamsCount.
                            String cableType = "";

                            if (parm.AttribValue != parm.DefaultAttribValue)
                                ++modifiedParamsCount;

                            if (cableType != cableTypeMIA)
                                cableParams.Add(parm);
                            // Host Cables placed in end of cable param list
                            else
                                cableParamsHost.Add(parm);
                        }
                    }
                }

                // Parameters in cableParamsHost are moved to the end, so they are encoded after
                // the others.
                for (int i = 0; i < cableParamsHost.Count; i++)
                {
                    cableParams.Add((Parameter)cableParamsHost[i]);
                }

                // If no params have been modified for a selected cable - then include the default cable parameters
                // If the cable parameter is mandatory then include it in the scanner barcode.
                if ((modifiedParamsCount == 0) && (changed == true))
                {
                    // In only-changed mode with no cable parameter modified, default entries are
                    // pruned. First the first 45001 entry found at its default is removed, then
                    // every default-valued entry whose ID is a mandatory parameter of one of the
                    // scanner's default cables.
                    bool foundTLDParam = false;
                    int paramIndex = 0;
                    int deletedParamInd = 0;

                    while ((paramIndex < cableParams.Count) && (foundTLDParam == false))
                    {
                        if ((cableParams[paramIndex].AttribID == 45001) && (cableParams[paramIndex].AttribValue == cableParams[paramIndex].DefaultAttribValue))
                        {
                            deletedParamInd = paramIndex;
                            foundTLDParam = true;
                        }
                        else
                            paramIndex++;
                    }

                    if (foundTLDParam)
                        cableParams.RemoveAt(deletedParamInd);

                    // Generate paramId list for default cables.
                    List<int> paramIDsList = new List<int>();
                    foreach (KeyValuePair<int, string> entry in scannerObj.DefaultCables)
                    {
                        // IDs of 0 or below from GetmandatoryParamID are ignored.
                        int mandatoryParamID = ParamBarcodes.GetmandatoryParamID(entry.Value);
                        if (mandatoryParamID > 0)
                        {
                            paramIDsList.Add(mandatoryParamID);
                        }

                    }

                    int count = 0;
                    List<Parameter> defParamsToDelete = new List<Parameter>();
                    foreach (Parameter item in cableParams)
                    {
                        // item and cableParams[count] are the same element, because count tracks
                        // the foreach position. An int's text is never empty, so paramID is always
                        // the AttribID.
                        int paramID = (!String.IsNullOrEmpty(item.AttribID.ToString())) ? item.AttribID : -1;
                        if ((paramIDsList.Contains(paramID)) && cableParams[count].AttribValue == cableParams[count].DefaultAttribValue)
                        {
                            defParamsToDelete.Add(cableParams[count]);
                        }
                        count++;
                    }

                    // Removal happens after the scan, because a List must not change while foreach
                    // runs over it.
                    foreach (Parameter item in defParamsToDelete)
                    {
                        cableParams.Remove(item);
                    }
                }
                // Each remaining parameter is checked again and encoded. GenerateSynapseBarcode
                // returns the encoding and reports through cableType which cable the parameter
                // belongs to, or empty text when none.
                for (int pnum = 0; pnum < cableParams.Count; pnum++)
                {
                    Parameter parm = cableParams[pnum];
                    // Only interested in configurable attributes and should exclude the Host Cable Parameter and not editable params
                    if (((parm.AttribPermission == "R W P") && (parm.AttribID != 383)) && parm.AttribID != 392 && parm.AttribID != 135)
                    {
                        string cableType = "";

                        String encoding = ParamBarcodes.GenerateSynapseBarcode(parm.AttribID.ToString(), (NGParaDataType)Enum.Parse(typeof(NGParaDataType), parm.AttribValueType), parm.AttribValue, ref cableType, true);

                        if (changed == true)
                        {

                            // In only-changed mode, default values are skipped unless they are
                            // mandatory for their cable type.
                            if ((parm.AttribValue == parm.DefaultAttribValue) && (!ParamBarcodes.IsMandatoryParam(parm.AttribID.ToString(), cableType)))
                                continue;

                            // A parameter tied to a cable that is not in ConfiguredCables is
                            // skipped; parameters with no cable type pass.
                            if ((scannerObj.ConfiguredCables.ContainsValue(cableType) == false) && (cableType != ""))
                                continue;

                            // If an entry with this attribute ID was already collected, only its
                            // encoding is replaced and it keeps its position; otherwise a new key
                            // is added.
                            if (cableType != "" && cableType != null)
                            {
                                ParamInfo paramInfo = new ParamInfo(parm);
                                paramInfo.ParamEncoding = encoding;
                                bool isAlreadyPresent = false;
                                foreach (KeyValuePair<int, ParamInfo> kvp in ConfigParamBarcodes)
                                {
                                    if (kvp.Value.ItemID == parm.AttribID)
                                    {
                                        kvp.Value.ParamEncoding = encoding;
                                        isAlreadyPresent = true;
                                        break;
                                    }
                                }
                                if (!isAlreadyPresent)
                                {
                                    ConfigParamBarcodes.Add(startBarcodeNumber, paramInfo);
                                    ++startBarcodeNumber;
                                }
                            }
                            else
                            {
                                // Without a cable type, the encoding comes from GetBarcodeEncoding
                                // with the scanner family, and the entry is added without looking
                                // for an earlier entry with the same attribute ID.
                                ParamInfo paramInfo = new ParamInfo(parm);
                                paramInfo.ParamEncoding = ParamBarcodes.GetBarcodeEncoding(
                                    parm.AttribName,
                                    parm.AttribID.ToString(),
                                    parm.AttribValue,
                                    parm.AttribValue,
                                    (NGParaDataType)Enum.Parse(typeof(NGParaDataType), parm.AttribValueType, true),
                                    scannerFamily);

                                ConfigParamBarcodes.Add(startBarcodeNumber, paramInfo);

                                ++startBarcodeNumber;
                            }

                        }
                        else
                        {
                            // Full mode applies the same cable filter but keeps default values and
                            // never merges with existing entries.
                            if ((scannerObj.ConfiguredCables.ContainsValue(cableType) == false) && (cableType != ""))
                                continue;

                            if (cableType != "" && cableType != null)
                            {
                                ParamInfo paramInfo = new ParamInfo(parm);
                                paramInfo.ParamEncoding = encoding;
                                ConfigParamBarcodes.Add(startBarcodeNumber, paramInfo);
                                ++startBarcodeNumber;
                            }
                            else
                            {
                                ParamInfo paramInfo = new ParamInfo(parm);
                                paramInfo.ParamEncoding = ParamBarcodes.GetBarcodeEncoding(
                                    parm.AttribName,
                                    parm.AttribID.ToString(),
                                    parm.AttribValue,
                                    parm.AttribValue,
                                    (NGParaDataType)Enum.Parse(typeof(NGParaDataType), parm.AttribValueType, true),
                                    scannerFamily);
                                ConfigParamBarcodes.Add(startBarcodeNumber, paramInfo);
                                ++startBarcodeNumber;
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
        /// Tracks how each segment grew between calls within one group. The first call after
        /// bFirstCycle is set only stores the strings. Later calls take, for each segment, the text
        /// past the previous length and then store the new strings.
        /// </summary>
        private void DisplayEncoding(string EnableParamScanningBarcodeString, string DefaultBarcodeString, string N5CommSetBarcodeString,
                                   string DisableAllRulesetsBarcodeString, string EraseAllADFRulesBarcodeString, string N6BarcodeString,
                                   string N5ADFBarcodeString, string DisableParamScanningBarcodeString, string CustomDefaultsBarcodeString)
        {
            if (bFirstCycle == true)
            {
                bcEnableParamScanningBarcodeString = EnableParamScanningBarcodeString;
                bcDefaultBarcodeString = DefaultBarcodeString;
                bcN5CommSetBarcodeString = N5CommSetBarcodeString;
                bcDisableAllRulesetsBarcodeString = DisableAllRulesetsBarcodeString;
                bcEraseAllADFRulesBarcodeString = EraseAllADFRulesBarcodeString;
                bcN6BarcodeString = N6BarcodeString;
                bcN5ADFBarcodeString = N5ADFBarcodeString;
                bcDisableParamScanningBarcodeString = DisableParamScanningBarcodeString;
                bcCustomDefaultsBarcodeString = CustomDefaultsBarcodeString;

                bFirstCycle = false;
            }
            else
            {

                // For example, a previous N6 text of "N6AB" and a current one of "N6ABCD" give
                // "CD". Each segment must be at least as long as before, or Substring throws.
                string enableParamScanning = EnableParamScanningBarcodeString.Substring(bcEnableParamScanningBarcodeString.Length);
                string setDefaults = DefaultBarcodeString.Substring(bcDefaultBarcodeString.Length);
                string n5CommSet = N5CommSetBarcodeString.Substring(bcN5CommSetBarcodeString.Length);
                string disableAllRulesets = DisableAllRulesetsBarcodeString.Substring(bcDisableAllRulesetsBarcodeString.Length);
                string eraseAllADFRules = EraseAllADFRulesBarcodeString.Substring(bcEraseAllADFRulesBarcodeString.Length);
                string n6 = N6BarcodeString.Substring(bcN6BarcodeString.Length);
                string n5ADF = N5ADFBarcodeString.Substring(bcN5ADFBarcodeString.Length);
                string disableParamScanning = DisableParamScanningBarcodeString.Substring(bcDisableParamScanningBarcodeString.Length);
                string customDefaults = CustomDefaultsBarcodeString.Substring(bcCustomDefaultsBarcodeString.Length);

                // The snapshots are refreshed so the next call measures from this point.
                bcEnableParamScanningBarcodeString = EnableParamScanningBarcodeString;
                bcDefaultBarcodeString = DefaultBarcodeString;
                bcN5CommSetBarcodeString = N5CommSetBarcodeString;
                bcDisableAllRulesetsBarcodeString = DisableAllRulesetsBarcodeString;
                bcEraseAllADFRulesBarcodeString = EraseAllADFRulesBarcodeString;
                bcN6BarcodeString = N6BarcodeString;
                bcN5ADFBarcodeString = N5ADFBarcodeString;
                bcDisableParamScanningBarcodeString = DisableParamScanningBarcodeString;
                bcCustomDefaultsBarcodeString = CustomDefaultsBarcodeString;
            }
        }
    }
}
