/*
 * Describes the stop trigger for one antenna as three XML attributes: the antenna number, a
 * trigger type kept as free text, and a numeric trigger value.
 */
using System;
using System.Xml.Serialization;

namespace RFIDReaderTool.Common.Model
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ReaderConfigAntennaStopTrigger {
        
        private ushort antennaIDField;
        
        private string antennaStopTriggerTypeField;

        private ushort antennaStopTriggerValueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort AntennaID {
            get {
                return this.antennaIDField;
            }
            set {
                this.antennaIDField = value;
            }
        }
        
        /// <summary>
        /// Plain string with no check against a fixed set of types; XmlSerializer leaves a null
        /// attribute out of the output.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AntennaStopTriggerType {
            get {
                return this.antennaStopTriggerTypeField;
            }
            set {
                this.antennaStopTriggerTypeField = value;
            }
        }
        
        /// <summary>
        /// Always written, even when 0, since no Specified member exists; ushort limits it to 0 to
        /// 65535.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort AntennaStopTriggerValue {
            get {
                return this.antennaStopTriggerValueField;
            }
            set {
                this.antennaStopTriggerValueField = value;
            }
        }
    }
}
