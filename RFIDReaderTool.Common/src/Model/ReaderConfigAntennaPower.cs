/*
 * Pairs an antenna number with a power value for XML configuration files; both are written as
 * attributes named after the properties.
 */
using System;
using System.Xml.Serialization;

namespace RFIDReaderTool.Common.Model
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ReaderConfigAntennaPower {
        
        private ushort antennaIDField;
        
        private int antennaPowerValueField;
        
        /// <summary>
        /// Has no matching Specified member, so it is written on every serialization, even when 0.
        /// </summary>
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
        /// Plain int, so negative values are stored and written unchanged.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int AntennaPowerValue {
            get {
                return this.antennaPowerValueField;
            }
            set {
                this.antennaPowerValueField = value;
            }
        }
    }
}
