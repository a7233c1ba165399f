using System;
using System.Xml.Serialization;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Holds report trigger values as XML attributes, one always written and one written only once
    /// assigned.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ReaderConfigTriggerSettingsReportTriggerSettings {
        
        private uint tagReportTriggerValueField;
        
        private uint periodicReportTriggerValueField;
        
        /// <summary>
        /// Matched by name to PeriodicReportTriggerValue; while false that attribute is omitted.
        /// Example: a new instance with only TagReportTriggerValue set to 5 writes
        /// TagReportTriggerValue="5" and no periodic attribute.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PeriodicReportTriggerValueSpecified;
        
        /// <summary>
        /// No Specified member, so it is written even when 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint TagReportTriggerValue {
            get {
                return this.tagReportTriggerValueField;
            }
            set {
                this.tagReportTriggerValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint PeriodicReportTriggerValue {
            get {
                return this.periodicReportTriggerValueField;
            }
            // Setting 0 still marks the value specified, so an explicit 0 is written while an
            // untouched default is not.
            set {
                this.periodicReportTriggerValueField = value;
                this.PeriodicReportTriggerValueSpecified = true;
            }
        }
    }
}
