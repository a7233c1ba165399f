/*
 * One value set of a trigger parameter: the parameter ids and values it sets, and whether it is
 * currently enabled.
 */
using System.Collections.Generic;

namespace RFIDReaderTool.ConfigSettings.Models
{
    public class TriggerParamValueSet
    {
        public int TriggerParamID { get; set; }
        public string TriggerParamValue { get; set; }
        public Dictionary<int, string> SetParamList { get; set; } = new Dictionary<int, string>();
        public bool Enable { get; set; }
    }
}
