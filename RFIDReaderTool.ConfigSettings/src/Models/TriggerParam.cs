/*
 * Keeps rules, read from an XML settings file, in which setting one trigger parameter to a given
 * value also sets a list of other parameters. LoadTriggerParamList fills the static
 * TriggerParamList. GetTriggerParameterSet enables the value set chosen for a trigger and returns
 * its settings, and GetTriggerParamValue later looks a parameter up among the enabled sets. The
 * Enable flags on the loaded sets are the state these calls share, so a lookup finds nothing until
 * a set has been enabled.
 */
using RFIDReaderTool.ConfigSettings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace RFIDReaderTool.ConfigSettings.Models
{
    public class TriggerParam
    {
        public static readonly string TriggerParamSettingsFile = @"Specifications\Config\TRIGGER_PARAM_SETTINGS_1.0.xml";

        public static Dictionary<int, TriggerParam> TriggerParamList { get; set; } = new Dictionary<int, TriggerParam>();
        public Dictionary<string, TriggerParamValueSet> TriggerParamValueList { get; set; } = new Dictionary<string, TriggerParamValueSet>();


        public int TriggerParamID { get; set; }

        public TriggerParam()
        {
        }

        public static void LoadTriggerParamList()
        {
            // The path is joined to the current directory, so loading depends on where the process
            // runs.
            XDocument xDoc = XDocument.Load(Directory.GetCurrentDirectory() + "\\" + TriggerParamSettingsFile);

            // Clearing before parsing means a parse failure leaves the list partly filled; missing
            // attributes, non-numeric ids and duplicate ids or values all throw.
            TriggerParamList. Clear();
            foreach (XElement xTriggerParamElement in xDoc.Element("TriggerParamData").Element("TriggerParamVersion").Elements("TriggerParameter"))
            {
                int nTriggerParamId = Int32.Parse(xTriggerParamElement.Attribute("id").Value);

                TriggerParam newTriggerParam = new TriggerParam() { TriggerParamID = nTriggerParamId };
                //All parameters that should be changed for the current trigger parameter value
                //Regarding parameters that are interchangeable by the values
                foreach (XElement xTriggerValueElement in xTriggerParamElement.Elements("TriggerValue"))
                {
                    string strTriggerValue = xTriggerValueElement.Attribute("value").Value;
                    //Create a (T.Paramid, T.Paramvalue) -> SetParamList
                    TriggerParamValueSet newTriggerParamValueSet = new TriggerParamValueSet() { TriggerParamID = nTriggerParamId, TriggerParamValue = strTriggerValue };
                    foreach (XElement xParamElement in xTriggerValueElement.Elements("ParametersList").Elements("parameter"))
                    {
                        int nParamID = Int32.Parse(xParamElement.Attribute("id").Value);
                        string strParamValue = xParamElement.Attribute("value").Value;

                        // Each parameter id may appear once per value set; a repeat throws.
                        newTriggerParamValueSet.SetParamList.Add(nParamID, strParamValue);
                    }
                    //Add into trigger param def
                    newTriggerParam.TriggerParamValueList.Add(strTriggerValue, newTriggerParamValueSet);
                }
                TriggerParamList.Add(nTriggerParamId, newTriggerParam);
            }
        }

        /// <summary>
        /// Scans every enabled value set for the parameter's ID, and returns the value that set
        /// gives it.
        /// </summary>
        public static bool GetTriggerParamValue(Parameter parameter, out string outParamValue)
        {
            // Trigger parameters and their value sets are visited in dictionary order, and only
            // enabled sets count; if two enabled sets list the same id, the first one visited
            // supplies the value.
            outParamValue = "";
            bool bRet = false;

                foreach (KeyValuePair<int, TriggerParam> keyValuePair in TriggerParamList)
                {
                    foreach (KeyValuePair<string, TriggerParamValueSet> triggerParamSetKeyValuePair in keyValuePair.Value.TriggerParamValueList)
                    {
                        if (triggerParamSetKeyValuePair.Value.Enable)
                        {
                            foreach (KeyValuePair<int, string> setParamKeyValuePair in triggerParamSetKeyValuePair.Value.SetParamList)
                            {
                                if (setParamKeyValuePair.Key == parameter.AttribID)
                                {
                                    outParamValue = setParamKeyValuePair.Value;
                                    return true;
                                }
                            }
                        }
                    }
                }
            return bRet;
        }

        /// <summary>
        /// For a parameter that is a trigger, every one of its value sets is disabled, then the set
        /// keyed by newValue (exact, case-sensitive match) is enabled and copied into paramSet. For
        /// example, with trigger 10 having sets "0" and "1", newValue "1" disables "0", enables "1"
        /// and returns true. An unknown value still leaves all of that trigger's sets disabled and
        /// returns false.
        /// </summary>
        public static bool GetTriggerParameterSet(Parameter parameter, string newValue, out Dictionary<int, string> paramSet)
        {
            paramSet = new Dictionary<int, string>();
            //Check if new value is trigger handling parameter value
            bool bRet = false;
            //See if param is in the list
            if (TriggerParamList.ContainsKey(parameter.AttribID))
            {
                //Disable the value set of the previous value
                foreach (TriggerParamValueSet valueSet in TriggerParamList[parameter.AttribID].TriggerParamValueList.Values)
                    valueSet.Enable = false;
                //See if the new value is interchangeable value
                if (TriggerParamList[parameter.AttribID].TriggerParamValueList.ContainsKey(newValue))
                {
                    //Enable the matching value set
                    TriggerParamList[parameter.AttribID].TriggerParamValueList[newValue].Enable = true;
                    bRet = true;
                }
            }

            if (!bRet)
            {
                return false;
            }
            
            // paramSet is a new dictionary, so changing it does not change the loaded rules.
            foreach(KeyValuePair<int, string> keyValuePair in TriggerParamList[parameter.AttribID].TriggerParamValueList[newValue].SetParamList)
            {
                paramSet.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return true;
        }


    }
}
