/*
 * Copies the live settings of a connected RFID reader into a scanner plug-in's parameter catalogue
 * and then writes that catalogue to a config file. SaveReaderConfig checks its inputs, prepares
 * ScannerConfigManager and calls SaveScannerSettings. SaveScannerSettings fills filters, triggers,
 * region and antenna before walking the catalogue for the remaining per-parameter values. Every
 * write goes through the SetEnumValue, SetStringValue and SetRangeValue helpers, keyed by numeric
 * attribute id, and ids the catalogue lacks are skipped. A region that cannot be matched stops the
 * whole save, so no file is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ConfigSettings.Models;
using rfid.api;
using Symbol.RFID.SDK.Domain.Reader;
using DbParameter = RFIDReaderTool.ConfigSettings.Models.Parameter;
using TriggerInfo = rfid.api.TriggerInfo;
using START_TRIGGER_TYPE = rfid.api.START_TRIGGER_TYPE;
using STOP_TRIGGER_TYPE = rfid.api.STOP_TRIGGER_TYPE;
using SL_FLAG = rfid.api.SL_FLAG;
using Scanner = RFIDReaderTool.ConfigSettings.Models.Scanner;

namespace RFIDReaderTool.ConfigSettings
{
    public class ConfigSettingsAdapter
    {
        /// <summary>
        /// Option id written to attribute 1510 by SetAntennaSelect; SaveScannerSettings likewise
        /// reads index 1 of each per-antenna collection.
        /// </summary>
        private const int DefaultAntennaID = 1;
        private const string DEFAULT_REGION_USA = "UNITED_STATES";
        private const string REGION_UK = "UNITED_KINGDOM";
        private const int DEFAULT_CHANNEL_MASK = 0xF;

        /// <summary>
        /// Returns false without touching the file when the reader, its Config, the scanner or its
        /// PlugIn is null; otherwise returns true only if both the settings copy and the file write
        /// succeed.
        /// </summary>
        public static bool SaveReaderConfig(string filePath, ref ReaderSettings objReaderSettings, IReader reader, Scanner scanObj)
        {
            if (reader == null)
            {
                return false;
            }

            if (reader.Config == null)
            {
                return false;
            }

            if (scanObj == null)
            {
                return false;
            }

            if (scanObj.PlugIn == null)
            {
                return false;
            }

            ScannerParams objParams = new ScannerParams();

            ScannerConfigManager.InitConfigParams(ref objParams);
            // This is static state on ScannerConfigManager, set before either step runs, and it
            // stays set even when a later step fails.
            ScannerConfigManager.isSaveConfigFromConnectedReader = true;

            // The && short-circuits, so SaveConfig runs only after SaveScannerSettings has
            // returned true.
            return SaveScannerSettings(ref objReaderSettings, reader, ref scanObj)
                &&
                ScannerConfigManager.SaveConfig(filePath, ref scanObj, objParams);
            
        }

        /// <summary>
        /// Sets both the raw value and the selected combo item. If no option has Id equal to
        /// attrValue, First throws and the catch swallows it, leaving AttribValue updated but
        /// CurrentItem unchanged; an unknown attrId is skipped.
        /// </summary>
        static void SetEnumValue(ref Scanner scannerObj, int attrId, String attrValue)
        {
            try
            {
                if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(attrId))
                {

                    scannerObj.PlugIn.ParamCat.AllParams[attrId].AttribValue = attrValue;
                    scannerObj.PlugIn.ParamCat.AllParams[attrId].CurrentItem = scannerObj.PlugIn.ParamCat.AllParams[attrId].ComboValues.Where(x => x.Id == attrValue).First();
                }
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// Writes the text value only when the catalogue has attrId; there is no combo item to keep
        /// in step.
        /// </summary>
        static void SetStringValue(ref Scanner scannerObj, int attrId, String attrValue)
        {
            if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(attrId))
            {
                scannerObj.PlugIn.ParamCat.AllParams[attrId].AttribValue = attrValue;
            }
        }

        /// <summary>
        /// Writes the numeric range value only when the catalogue has attrId; no bounds are checked
        /// here.
        /// </summary>
        static void SetRangeValue(ref Scanner scannerObj, int attrId, int attrValue)
        {
            if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(attrId))
            {
                scannerObj.PlugIn.ParamCat.AllParams[attrId].RangeCurrentValue = attrValue;
            }
        }

        /// <summary>
        /// Two uppercase hex digits per byte with no separators, so {0x0A, 0xFF} becomes "0AFF" and
        /// an empty array gives "".
        /// </summary>
        public static string ByteArrayToHexString(byte[] bytes)
        {
            String hexStr = "";

            for (int i = 0; i < bytes.Length; i++)
            {
                hexStr += bytes[i].ToString("X2");
            }
            return hexStr;
        }

        /// <summary>
        /// Accepts space-separated hex tokens with optional 0x or 0X prefixes and returns an empty
        /// array for null or empty input. Any token that fails to parse, such as "1G" or the
        /// too-large "1A2B", makes the whole call return null.
        /// </summary>
        public static byte[] HexStringToByteArray(string hexStr)
        {
            if (string.IsNullOrEmpty(hexStr))
            {
                return new byte[] { };
            }

            try
            {
                hexStr = hexStr.Replace("0x", "");
                hexStr = hexStr.Replace("0X", "");

                // Repeated spaces give empty tokens, which the Length check below drops; "0x1A
                // 0xff" therefore yields {0x1A, 0xFF}.
                string[] hexBytes = hexStr.Split(new char[] { ' ' });
                List<byte> bytesList = new List<byte>();

                foreach (string value in hexBytes)
                {
                    if (value.Length > 0)
                    {
                        bytesList.Add(byte.Parse(value, NumberStyles.HexNumber));
                    }
                }
                return bytesList.ToArray();
            }
            catch (Exception e)
            {
                return null;
            }
        }


        /// <summary>
        /// Selects the catalogue's region option (attribute 1583) that matches the reader's
        /// configured region, then writes hopping and works out a channel mask. Returns false when
        /// no option matches, and on any exception.
        /// </summary>
        static bool SaveRegionSettings(IReader reader, ref Scanner scannerObj)
        {
            try
            {
                List<ParamOption> regionOpts = new List<ParamOption>();
                Dictionary<string, string> regParsedName = new Dictionary<string, string>();
                RegulatoryConfig regConfig = null;

                if (scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(1583))
                {
                    regionOpts = scannerObj.PlugIn.ParamCat.AllParams[1583].ComboValues;
                }

                if (reader is ITestReader)
                {
                    // For a test reader the region text comes from the option whose Id equals
                    // RegConfigID; when none matches, FirstOrDefault gives null, the Description
                    // access throws and the catch returns false.
                    regConfig = ((ITestReader)reader).RegConfig;
                    regConfig.Region = regionOpts.Where(s => int.Parse(s.Id) == ((ITestReader)reader).RegConfigID).FirstOrDefault().Description.Trim();
                }
                else
                {
                    // Here regParsedName is filled from the reader's supported regions, keyed by
                    // region code. The test-reader branch leaves it empty.
                    regConfig = ((HHReader)reader).GetConfiguredRegion();
                    regParsedName = ((HHReader)reader).GetAllSupportedRegions();
                }

                if (regConfig != null)
                {
                    if (regionOpts.Count > 0 && scannerObj.PlugIn.ParamCat.AllParams.ContainsKey(1583))
                    {
                        String regVal = "Empty";

                        // regVal keeps "Empty" unless the untrimmed region code is a key; the next
                        // check uses the trimmed, uppercased code instead.
                        if (regParsedName.ContainsKey(regConfig.Region))
                        {
                            regVal = regParsedName[regConfig.Region];
                        }

                        if (regParsedName.ContainsKey(regConfig.Region.Trim().ToUpper()))
                        {
                            ParamOption selectedCountryOption = null;

                            // First check Sku using PARAM_REGION
                            foreach (ParamOption option in regionOpts)
                            {
                                // Two forms of the reader's region text, one with spaces and one
                                // with underscores, are compared against each option in both
                                // directions by substring.
                                string regValUpper = regVal.Trim().ToUpper();
                                string regValUppper1 = regVal.Trim().ToUpper().Replace(' ', '_');

                                String parsed_region_name = ScannerConfigManager.GetRegionName(option.Description.Trim());
                                if (parsed_region_name == "BOSNIA_AND_HERZENGOVINA")
                                    parsed_region_name = "BOSNIA_AND_HERZEGOVINA"; //This is due to vendor provide the wrong text format on their xml file.
                                String option_sku = ScannerConfigManager.GetSKU(option.Description).Trim().ToUpper();

                                if (parsed_region_name == regConfig.Region || parsed_region_name.IndexOf(regValUppper1) > -1 ||
                                    regValUppper1.IndexOf(option.Description.Trim().ToUpper().Replace(' ', '_')) > -1 || parsed_region_name.IndexOf(regValUpper) > -1 || regValUpper.IndexOf(option.Description.Trim().ToUpper().Replace(' ', '_'))>-1)
                                {
                                    // A name match alone is not enough at this stage; the option's
                                    // SKU with a leading "-" must equal the reader's SKU, so "US"
                                    // matches SKU "-US".
                                    if (("-" + option_sku) == ((HHReader)reader).SKU)
                                    {
                                        selectedCountryOption = option;
                                        break;
                                    }
                                }
                            }

                            // If sku not found, match the country by region name
                            if (selectedCountryOption != null)
                            {
                                SetEnumValue(ref scannerObj, 1583, selectedCountryOption.Id.ToString());
                            }
                            else
                            {
                                // Fallback without SKU: compares each option's parsed region name,
                                // with and without underscores turned into spaces, against the
                                // region name the reader reported.
                                string strRegVal = regParsedName[regConfig.Region.Trim().ToUpper()].Trim().ToUpper();

                                ParamOption selectedCountryOptions = scannerObj.PlugIn.ParamCat.AllParams[1583].ComboValues.Where(
                                    x =>
                                        ScannerConfigManager.GetRegionName(x.Description.Trim().ToUpper()) == strRegVal
                                        ||
                                        ScannerConfigManager.GetRegionName(x.Description.Trim().ToUpper().Replace("_", " ")) == strRegVal
                                    ).FirstOrDefault();

                                if (selectedCountryOptions != null)
                                {
                                    // Sets CurrentItem and AttribValue directly instead of through
                                    // SetEnumValue, with the same effect on a found option.
                                    scannerObj.PlugIn.ParamCat.AllParams[1583].CurrentItem = selectedCountryOptions;
                                    scannerObj.PlugIn.ParamCat.AllParams[1583].AttribValue = selectedCountryOptions.Id;
                                }
                                else
                                {
                                    //Scanner Configuration not supported.
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            //Scanner Configuration not supported.
                            return false;
                        }

                    }
                    // Hopping and channel work run whenever regConfig is non-null, including when
                    // the catalogue has no region options.
                    SetEnumValue(ref scannerObj, 1584, regConfig.Hopping ? "1" : "0");
                    List<string> supportedChannels = reader.GetChannels(regConfig.Region.Trim().ToUpper());
                    List<string> enabledChannel = reader.GetEnabledChannels(regConfig.Region.Trim().ToUpper()).ToList();

                    // Builds a mask where bit i is set when supported channel i is also enabled;
                    // supported {A,B,C} with enabled {A,C} sets bits 0 and 2, giving 5. The
                    // under-32 check keeps the bits within the 4 bytes the conversion uses.
                    if (supportedChannels.Count < 32)
                    {
                        BitArray channelBitMaskArray = new BitArray(supportedChannels.Count);
                        for (int i = 0; i < supportedChannels.Count; i++)
                        {
                            if (enabledChannel.Contains(supportedChannels[i]))
                            {
                                channelBitMaskArray[i] = true;
                            }
                        }
                        BitMaskArrayToUInt32(channelBitMaskArray);
                    }


                }

            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// CopyTo packs bit 0 into the lowest bit of byte 0, and BitConverter reads the 4 bytes in
        /// machine byte order; on little-endian machines bit i of the array becomes bit i of the
        /// result. The array must have at most 32 bits.
        /// </summary>
        private static UInt32 BitMaskArrayToUInt32(BitArray selectedBitMaskArray)
        {
            byte[] array = new byte[4];
            selectedBitMaskArray.CopyTo(array, 0);
            return BitConverter.ToUInt32(array, 0);
        }

        /// <summary>
        /// Maps up to four reader pre-filters onto four fixed sets of catalogue attributes. All
        /// four enable flags are cleared first, so unused slots end up disabled.
        /// </summary>
        static void SaveFilters(IReader reader, ref Scanner scannerObj)
        {
            SetEnumValue(ref scannerObj, 1511, "0");
            SetEnumValue(ref scannerObj, 1517, "0");
            SetEnumValue(ref scannerObj, 1539, "0");
            SetEnumValue(ref scannerObj, 1545, "0");            

            // A result that is not a List<Filter> gives null, and then only the cleared enable
            // flags are written.
            List<Filter> filterList = reader.GetPreFilter() as List<Filter>;
            if (filterList != null)
                for (int i = 0; i < filterList.Count; i++)
                {
                    // There is no default case, so filters after the fourth are ignored.
                    switch (i + 1)
                    {
                        case 1:

                            SetEnumValue(ref scannerObj, 1511, "1");
                            SetEnumValue(ref scannerObj, 1513, ((int)filterList[i].Action).ToString());
                            // The stored option id is the reader's mask bank value plus one; a
                            // bank of 1 is written as "2".
                            SetEnumValue(ref scannerObj, 1514, ((int)(filterList[i].MaskBank + 1)).ToString());
                            SetRangeValue(ref scannerObj, 1624, filterList[i].MaskStartPos);
                            SetRangeValue(ref scannerObj, 1516, filterList[i].MatchLength);
                            // An empty or missing pattern is stored as "", and anything else as
                            // unbroken uppercase hex.
                            if(filterList[i].MatchPattern == null || filterList[i].MatchPattern.Length == 0){
                                SetStringValue(ref scannerObj, 1650, "");
                            }else{
                                SetStringValue(ref scannerObj, 1650, ByteArrayToHexString(filterList[i].MatchPattern));
                            }
                            
                            SetEnumValue(ref scannerObj, 1512, ((int)filterList[i].Target).ToString());
                            SetEnumValue(ref scannerObj, 1515, filterList[i].Truncate?"1":"0");
                            break;
                        case 2:

                            SetEnumValue(ref scannerObj, 1517, "1");
                            SetEnumValue(ref scannerObj, 1519, ((int)filterList[i].Action).ToString());
                            SetEnumValue(ref scannerObj, 1536, ((int)(filterList[i].MaskBank + 1)).ToString());
                            SetRangeValue(ref scannerObj, 1625, filterList[i].MaskStartPos);
                            SetRangeValue(ref scannerObj, 1538, filterList[i].MatchLength);
                            if (filterList[i].MatchPattern == null || filterList[i].MatchPattern.Length == 0)
                            {
                                SetStringValue(ref scannerObj, 1651, "");
                            }
                            else
                            {
                                SetStringValue(ref scannerObj, 1651, ByteArrayToHexString(filterList[i].MatchPattern));
                            }
                            
                            SetEnumValue(ref scannerObj, 1518, ((int)filterList[i].Target).ToString());
                            SetEnumValue(ref scannerObj, 1537, filterList[i].Truncate ? "1" : "0");
                            break;
                        case 3:

                            SetEnumValue(ref scannerObj, 1539, "1");
                            SetEnumValue(ref scannerObj, 1541, ((int)filterList[i].Action).ToString());
                            SetEnumValue(ref scannerObj, 1542, ((int)(filterList[i].MaskBank + 1)).ToString());
                            SetRangeValue(ref scannerObj, 1626, filterList[i].MaskStartPos);
                            SetRangeValue(ref scannerObj, 1544, filterList[i].MatchLength);
                            if (filterList[i].MatchPattern == null || filterList[i].MatchPattern.Length == 0)
                            {
                                SetStringValue(ref scannerObj, 1652, "");
                            }
                            else
                            {
                                SetStringValue(ref scannerObj, 1652, ByteArrayToHexString(filterList[i].MatchPattern));
                            }
                            
                            SetEnumValue(ref scannerObj, 1540, ((int)filterList[i].Target).ToString());
                            SetEnumValue(ref scannerObj, 1543, filterList[i].Truncate ? "1" : "0");
                            break;
                        case 4:

                            SetEnumValue(ref scannerObj, 1545, "1");
                            SetEnumValue(ref scannerObj, 1547, ((int)filterList[i].Action).ToString());
                            SetEnumValue(ref scannerObj, 1548, ((int)(filterList[i].MaskBank + 1)).ToString());
                            SetRangeValue(ref scannerObj, 1627, filterList[i].MaskStartPos);
                            SetRangeValue(ref scannerObj, 1550, filterList[i].MatchLength);
                            if (filterList[i].MatchPattern == null || filterList[i].MatchPattern.Length == 0)
                            {
                                SetStringValue(ref scannerObj, 1653, "");
                            }
                            else
                            {
                                SetStringValue(ref scannerObj, 1653, ByteArrayToHexString(filterList[i].MatchPattern));
                            }
                            
                            SetEnumValue(ref scannerObj, 1546, ((int)filterList[i].Target).ToString());
                            SetEnumValue(ref scannerObj, 1549, filterList[i].Truncate ? "1" : "0");
                            break;
                    }
                }
        }

        /// <summary>
        /// Turns the reader's start and stop trigger types into plug-in enable flags and values.
        /// Several attributes are written twice, so the later block decides the final value.
        /// </summary>
        static void SaveTriggers(TriggerInfo triggerInfo, ref Scanner scannerObj)
        {
            /* Start Trigger Immediate = START_TRIGGER_TYPE_IMMEDIATE */
            if (triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE ||
                triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_HANDHELD ||
                triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_PERIODIC ||
                triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_GPI)
            {
                SetEnumValue(ref scannerObj, 1593, "1");
                // Every start type in the list forces 1594 to "0"; the handheld block below then
                // overwrites it from the trigger event.
                SetEnumValue(ref scannerObj, 1594, "0"); //must only one be enabled, scan button and start trigger immediate not allowed together.
            }
            else
            {
            	SetEnumValue(ref scannerObj, 1593, "0");
            }
            
            if (triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_HANDHELD)
            {
                // A pressed event is stored as "0" and any other event as "1".
                SetEnumValue(ref scannerObj, 1594, triggerInfo.StartTrigger.Handheld.HandheldEvent == HANDHELD_TRIGGER_EVENT_TYPE.HANDHELD_TRIGGER_PRESSED ? "0" : "1");
            }

            if (triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_PERIODIC)
            {
                SetEnumValue(ref scannerObj, 1595, "1");
                SetRangeValue(ref scannerObj, 1635, (int)triggerInfo.StartTrigger.Periodic.Period);
            }
            else
            {
                SetEnumValue(ref scannerObj, 1595, "0");
            }

            /* Stop Trigger */
            if (triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE||
                triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_DURATION ||
                triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_TAG_OBSERVATION ||
                triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_ATTEMPTS ||
                triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_HANDHELD ||
                triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_GPI)
            {
                SetEnumValue(ref scannerObj, 1596, "1");
                // 1597 defaults to "1" for any listed stop type and is replaced below only for a
                // handheld stop.
                SetEnumValue(ref scannerObj, 1597, "1");
            }
            else
            {
                SetEnumValue(ref scannerObj, 1596, "0");
            }

            if (triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_TAG_OBSERVATION)
            {
                SetEnumValue(ref scannerObj, 1598, "1");
                SetRangeValue(ref scannerObj, 1636, (int)triggerInfo.StopTrigger.TagObservation.N);
            }
            else
            {
                SetEnumValue(ref scannerObj, 1598, "0");
            }

            if (triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_ATTEMPTS)
            {
                SetEnumValue(ref scannerObj, 1600, "1");
                SetRangeValue(ref scannerObj, 1637, (int)triggerInfo.StopTrigger.NumAttempts.N);
            }
            else
            {
                SetEnumValue(ref scannerObj, 1600, "0");
            }

            if (triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_DURATION)
            {
                SetEnumValue(ref scannerObj, 1599, "1");
                // 1649 holds the duration here, but a handheld stop writes its timeout into the
                // same attribute instead.
                SetRangeValue(ref scannerObj, 1649, (int)triggerInfo.StopTrigger.Duration);
            }
            else
            {
                SetEnumValue(ref scannerObj, 1599, "0");
            }

            if (triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_HANDHELD)
            {
                SetEnumValue(ref scannerObj, 1597, triggerInfo.StopTrigger.Handheld.HandheldEvent == HANDHELD_TRIGGER_EVENT_TYPE.HANDHELD_TRIGGER_PRESSED ? "0" : "1");
                SetRangeValue(ref scannerObj, 1649, (int)triggerInfo.StopTrigger.Handheld.Timeout);
            }
        }

        static void SetAntennaSelect(ref Scanner scannerObj)
        {
            SetEnumValue(ref scannerObj, 1510, DefaultAntennaID.ToString());
        }

        /// <summary>
        /// SaveScannerSettings
        /// </summary>
        /// <param name="readerSettings"></param>
        /// <param name="reader"></param>
        /// <param name="scannerObj"></param>
        /// <returns></returns>
        public static bool SaveScannerSettings(ref ReaderSettings readerSettings, IReader reader, ref Scanner scannerObj)
        {

            IConfig readerConfig = reader.Config;
            ReportConfig reportConfig = reader.Config.ReportConfig;

            // These lookups run before any write, so a missing index-1 entry throws here and
            // leaves scannerObj unchanged.
            var antennaRfConfig = reader.AntennaRfConfigs[1];
            AntennaGeneralSetting genSettings = readerSettings.AntennaGeneralSettings[1];
            AntennaAdvancedSetting advSettings = readerSettings.AdvancedSettings[1];


            SaveFilters(reader, ref scannerObj);
            SaveTriggers(reader.triggerInfo, ref scannerObj);
            if(!SaveRegionSettings(reader, ref scannerObj)){
                return false;
            }
            SetAntennaSelect(ref scannerObj);

            // Only parameters present in the catalogue are visited, so a setting the plug-in does
            // not define is never written.
            var parameters = scannerObj.PlugIn.ParamCat.GetParameters();

            foreach (var parameter in parameters)
            {
                var parameterId = parameter.AttribID;

                switch (parameterId)
                {
                    //General Settings
                    case 140:

                        SetEnumValue(ref scannerObj, 140, ((int)readerConfig.BeeperVolume).ToString());
                        break;
                    case 1664:
                        SetEnumValue(ref scannerObj, 1664, ((int)readerConfig.TriggerModeConfig).ToString());
                        break;
                    case 1676:
                        SetEnumValue(ref scannerObj, 1676, ((int)readerConfig.DynamicPower).ToString());
                        break;
                    case 1500:
                        // The option id here is the plug-in enum's name, not its number; a reader
                        // value outside the three cases leaves AUTO.
                        string batchMode = PLUGIN_BATCH_MODE.AUTO.ToString();
                        switch (readerConfig.BatchModeConfig)
                        {
                            case BATCH_MODE.BATCH_MODE_AUTO:
                                batchMode = PLUGIN_BATCH_MODE.AUTO.ToString();
                                break;
                            case BATCH_MODE.BATCH_MODE_ENABLE:
                                batchMode = PLUGIN_BATCH_MODE.ENABLE.ToString();
                                break;
                            case BATCH_MODE.BATCH_MODE_DISABLE:
                                batchMode = PLUGIN_BATCH_MODE.DISABLE.ToString();
                                break;
                        }
                        SetEnumValue(ref scannerObj, 1500, batchMode);
                        break;
                    case 1580:
                        SetEnumValue(ref scannerObj, 1580, readerConfig.ReportUniqueTags ? "1" : "0");
                        break;

                    //Int-Rpt Settings
                    case 1506:
                        SetEnumValue(ref scannerObj, 1506, reportConfig.ChannelIndex ? "1" : "0");
                        break;
                    case 1501:
                        SetEnumValue(ref scannerObj, 1501, reportConfig.FirstSeenTime ? "1" : "0");
                        break;
                    case 1502:
                        SetEnumValue(ref scannerObj, 1502, reportConfig.LastSeenTime ? "1" : "0");
                        break;
                    case 1503:
                        SetEnumValue(ref scannerObj, 1503, reportConfig.PC ? "1" : "0");
                        break;
                    case 1505:
                        SetEnumValue(ref scannerObj, 1505, reportConfig.Phase ? "1" : "0");
                        break;
                    case 1504:
                        SetEnumValue(ref scannerObj, 1504, reportConfig.RSSI ? "1" : "0");
                        break;
                    case 1507:
                        SetEnumValue(ref scannerObj, 1507, reportConfig.TagSeenCount ? "1" : "0");
                        break;
                    case 1623:
                        // Get antenna power index.
                        SetRangeValue(ref scannerObj, 1623, genSettings.PowerIndex);
                        break;
                    // Tag link profile
                    case 1643:
                        // Tari is written in its ToString form, unlike the mode index below, which
                        // is cast to int first.
                        SetEnumValue(ref scannerObj, 1643, antennaRfConfig.Tari.ToString());
                        break;
                    case 1509:
                        // Set antenna reader mode.                        
                        SetEnumValue(ref scannerObj, 1509, ((int)antennaRfConfig.RfModeTableIndex).ToString());
                        break;

                    case 1644:
                        // Get tag population.
                        SetRangeValue(ref scannerObj, 1644, (int)advSettings.TagPopulation);
                        break;
                    // Gen2 Settings
                    // Session
                    case 1552:
                        SetEnumValue(ref scannerObj, 1552, ((int)advSettings.SESSION).ToString());
                        break;
                    // Inventory state
                    case 1553:
                        SetEnumValue(ref scannerObj, 1553, ((int)advSettings.INVENTORY_STATE).ToString());
                        break;
                    // SL Flag
                    case 1551:
                        // The reader's flag is mapped to the plug-in's option IDs (PLUGIN_SL_FLAG).
                        // Any other value also gives "0".
                        string selectedOption = "0";
                        switch (advSettings.SL_FLAG)
                        {
                            case SL_FLAG.ALL:
                                selectedOption = Convert.ToString((int)PLUGIN_SL_FLAG.SL_ALL);
                                break;
                            case SL_FLAG.ASSERTED:
                                selectedOption = Convert.ToString((int)PLUGIN_SL_FLAG.SL_FLAG_ASSERTED);
                                break;
                            case SL_FLAG.DEASSERTED:
                                selectedOption = Convert.ToString((int)PLUGIN_SL_FLAG.SL_FLAG_DEASSERTED);
                                break;
                        }
                        SetEnumValue(ref scannerObj, 1551, selectedOption);
                        break;
                }
            }
            return true;
        }

        
    }
}
