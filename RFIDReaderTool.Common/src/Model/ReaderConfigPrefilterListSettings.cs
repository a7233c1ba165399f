using System;
using System.Xml.Serialization;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Describes one prefilter entry as a status string and an optional mask value, both as XML
    /// attributes.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ReaderConfigPrefilterListSettings {
        
        private string statusField;
        
        private string filterMaskValueField;
        
        /// <summary>
        /// XmlSerializer pairs this flag with FilterMaskValue by name to decide whether that
        /// attribute is written; XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FilterMaskValueSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FilterMaskValue {
            get {
                return this.filterMaskValueField;
            }
            // Any assignment marks the mask as specified, and it stays true until the public field
            // is cleared directly.
            set {
                this.filterMaskValueField = value;
                this.FilterMaskValueSpecified = true;
            }
        }
    }
}
