/*
 * Pairs an antenna number with an RF mode table index, both written as XML attributes named after
 * the properties.
 */
using System;
using System.Xml.Serialization;

namespace RFIDReaderTool.Common.Model
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ReaderConfigAntennaRFMode {
        
        private ushort antennaIDField;
        
        private uint rFModeTableIndexField;
        
        /// <summary>
        /// Written on every serialization, including the default 0.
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
        /// Unsigned, so it cannot be negative; nothing here checks it against a mode table's size.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint RFModeTableIndex {
            get {
                return this.rFModeTableIndexField;
            }
            set {
                this.rFModeTableIndexField = value;
            }
        }
    }
}
