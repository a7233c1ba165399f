/*
 * Converts between a scanner plug-in's parameter values and Synapse cable-configuration buffers,
 * using one SynapseCodec shared by the whole class. Decoding takes its buffer from the plug-in's
 * EAS_DATA parameter value when that parameter exists, or else from the caller's string. It writes
 * each decoded value whose ID the plug-in defines, then may set the reboot default cable from
 * ADV_HOST_SERIAL. Encoding gathers changed parameters with five-digit IDs starting "45" and asks
 * the codec for a buffer. Private helpers walk the plug-in's Group tree to find cable subgroups by
 * parameter ID and to hide cable groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using RFIDReaderTool.ConfigSettings.Models;
using NGSynapseCodec;

namespace RFIDReaderTool.ConfigSettings
{
    public class SynapseDataParser
    {
        private const string SYNAPSE_METADATA_FILE_LOCATION = @"\Specifications\Synapse\SynapseBufferMeta.xml";
        /// <summary>
        /// Created once, during type initialization. The metadata path is appended to the process's
        /// current directory at that moment, so it depends on the working directory at first use of
        /// the class.
        /// </summary>
        private static readonly SynapseCodec synapseCodec = new NGSynapseCodec.SynapseCodec(Directory.GetCurrentDirectory()+SYNAPSE_METADATA_FILE_LOCATION);

        public static SynapseCodec GetSynapseCodec()
        {
            return synapseCodec;
        }

        /// <summary>
        /// Public, static and writable, so any code can replace this default for all users of the
        /// class.
        /// </summary>
        public static string DefaultCableSettingsBuffer = "0x01 0x00 0x58 0x55 0x41 0x00 0x0c 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00";

        public bool DecodeSynapseBuffer(ref Scanner scannerObject, string synapseBuffer)
        {
            // The int.Parse-of-ToString round trip simply yields the enum member's integer value.
            int paraIDToRead = int.Parse(((int)PIAttributeID.EAS_DATA).ToString());
            int advHostParaIDToRead = int.Parse(((int)PIAttributeID.ADV_HOST_SERIAL).ToString());

            // Decoding runs when the plug-in defines EAS_DATA or a non-empty buffer was passed.
            // Otherwise only the host-serial step below runs.
            if (scannerObject.PlugIn.ParamCat.AllParams.ContainsKey(paraIDToRead) || (synapseBuffer != string.Empty))
            {

                try
                {
                    Dictionary<int, string> out_data = new Dictionary<int, string>();

                    // When EAS_DATA exists, its trimmed value is decoded and the synapseBuffer
                    // argument is ignored.
                    if (scannerObject.PlugIn.ParamCat.AllParams.ContainsKey(paraIDToRead))
                    {
                        Parameter param = scannerObject.PlugIn.ParamCat.AllParams[paraIDToRead];
                        string synapseBufferDefault = param.AttribValue.Trim();
                        out_data = synapseCodec.GetCableConfiguration(synapseBufferDefault, "1.0");
                    }
                    else
                    {
                        out_data = synapseCodec.GetCableConfiguration(synapseBuffer.Trim(), "1.0");
                    }
                    
                    // Decoded IDs that the plug-in does not define are silently dropped.
                    foreach (int paraID in out_data.Keys)
                    {
                        if (scannerObject.PlugIn.ParamCat.AllParams.ContainsKey(paraID))
                        {
                            ScannerConfigManager.SetScannerParamValue(paraID, out_data[paraID], ref scannerObject);
                        }
                    }

                }
                catch (BufferDecodingFailedException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw;
                }

            }

            // A non-numeric ADV_HOST_SERIAL value makes TryParse yield 0, which is then looked up
            // in HostTypeMapping like any other key.
            if (scannerObject.PlugIn.ParamCat.AllParams.ContainsKey(advHostParaIDToRead))
            {
                int hostSerialOutCableID;
                int.TryParse(scannerObject.PlugIn.ParamCat.AllParams[advHostParaIDToRead].AttribValue, out hostSerialOutCableID);
                Dictionary<int, string> data = GlobalEnums.HostTypeMapping();
                if (data.ContainsKey(hostSerialOutCableID))
                {
                    // The mapped value is a cable name; it is set as the default cable only when
                    // that cable is configured, so the host type read is kept otherwise.
                    if (scannerObject.ConfiguredCables.ContainsValue(data[hostSerialOutCableID]))
                    {
                        scannerObject.RebootDefaultCable = data[hostSerialOutCableID];
                    }
                }
            }
            // The only return is true; decoding failures reach the caller as exceptions instead.
            return true;
        }
        /// <summary>
        /// Returns "found" when the ID is a direct parameter of cableGroup, otherwise the name of
        /// the direct subgroup whose subtree holds it, otherwise "". Empty subgroup names are
        /// renamed "Untitled" as a side effect. For example: root→"USB"→param 45010 gives "USB".
        /// </summary>
        private string GetCableNameForID(RFIDReaderTool.ConfigSettings.Models.Group cableGroup, int paraID)
        {
            foreach (RFIDReaderTool.ConfigSettings.Models.Parameter para in cableGroup.Parameters)
            {
                if (para.AttribID == paraID)
                {
                    return "found";
                }
            }

            foreach (RFIDReaderTool.ConfigSettings.Models.Group subgroup in cableGroup.Subgroups.Values)
            {
                if (subgroup.Name == "")
                {
                    subgroup.Name = "Untitled";
                }
                if (GetCableNameForID(subgroup, paraID) != "")
                {
                    return subgroup.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Returns "" when the codec throws, so callers must treat an empty result as failure.
        /// </summary>
        public string EncodeSynapseBuffer(Scanner ScannerObject)
        {
            string synapseBuffer;

            Dictionary<int, string> inputData = new Dictionary<int, string>();

            foreach (Parameter param in ScannerObject.PlugIn.ParamCat.AllParams.Values)
            {
                // Only IDs 45000–45999 whose value differs from the default are encoded. For
                // example, 45012 with a changed value passes; 4501 and 46012 do not.
                if (param.AttribID.ToString().Length == 5)
                {
                    if (param.AttribID.ToString().StartsWith("45") && param.AttribValue != param.DefaultAttribValue)
                    {
                        int paraID = param.AttribID;

                        // For a repeated ID, a later value replaces the stored one only if the
                        // stored value equals the default.
                        if (inputData.ContainsKey(paraID))
                        {
                            if (inputData[paraID] == param.DefaultAttribValue)
                                inputData[paraID] = param.AttribValue;
                        }
                        else
                        {
                            inputData.Add(paraID, param.AttribValue);
                        }
                    }
                }
                
            }

            try
            {
                synapseBuffer = synapseCodec.GetSynapseBuffer(inputData, "1.0");
            }
            catch (Exception)
            {
                synapseBuffer = "";
            }

            return synapseBuffer;
        }

        /// <summary>
        /// Recursively adds parameters with IDs 45000–49999. The starting group's own parameters
        /// are always included, but subgroups are visited only if Visible. Dictionary.Add throws
        /// ArgumentException on a duplicate ID.
        /// </summary>
        private void CreateParameterList(Dictionary<int, string> inputData, Group ParameterGroup)
        {
            foreach (Parameter param in ParameterGroup.Parameters)
            {
                int paraID = param.AttribID;

                if (paraID >= (int)45000 && paraID <= (int)49999)
                {
                    inputData.Add(paraID, param.AttribValue);
                }
            }

            foreach (Group childGroup in ParameterGroup.Subgroups.Values)
            {
                if (childGroup.Visible)
                {
                    CreateParameterList(inputData, childGroup);
                }
            }
        }

        /// <summary>
        /// Refills cableList with distinct, non-empty names returned by GetCableSubgroupFormID, in
        /// the order the synapseParameters keys are enumerated.
        /// </summary>
        private void GetSynapseCableList(Group cableCategory, Dictionary<int, string> synapseParameters, List<string> cableList)
        {
            cableList.Clear();

            foreach (int paraID in synapseParameters.Keys)
            {
                string subGroupName = GetCableSubgroupFormID(cableCategory, paraID);
                if (subGroupName != "" && !cableList.Contains(subGroupName))
                {
                    cableList.Add(subGroupName);
                }

            }
        }
        /// <summary>
        /// Returns the value GetCableNameForID gives for each child subgroup. With
        /// cableCategory→"CABLE"→"USB"→param, the call on "CABLE" returns "USB". A parameter
        /// sitting directly in a child gives "found", and a direct parameter of cableGroup also
        /// gives "found".
        /// </summary>
        private string GetCableSubgroupFormID(Group cableGroup, int paraID)
        {
            foreach (Parameter para in cableGroup.Parameters)
            {
                if (para.AttribID == paraID)
                {
                    return "found";
                }
            }

            foreach (Group subGroup in cableGroup.Subgroups.Values)
            {
                if (subGroup.Name == "")
                {
                    subGroup.Name = "Untitled";
                }
                string name = GetCableNameForID(subGroup, paraID);
                if (name != "")
                {
                    return name;
                }
                
            }
            return "";
        }

        private void EnableSynapseCabledGroups(ref Scanner scannerObject, List<string> enableCableList)
        {
            // Expects the path MainGroup→"CABLE"→"CABLE". If either key is absent, the dictionary
            // indexer throws KeyNotFoundException.
            var cblList = scannerObject.PlugIn.ParamCat.MainGroup.Subgroups["CABLE"].Subgroups["CABLE"].Subgroups.Values.ToList().Select(x => x.Name).ToList();
            foreach (string missedCable in cblList)
            {
                // Only hides cables; a cable named in the list keeps whatever Visible value it
                // already had.
                if (!enableCableList.Contains(missedCable))
                {
                    scannerObject.PlugIn.ParamCat.MainGroup.Subgroups["CABLE"].Subgroups["CABLE"].Subgroups[missedCable].Visible = false;
                }
            }              
        
        }


    }



}
