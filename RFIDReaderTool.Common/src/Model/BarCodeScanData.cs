/*
 * Plain data classes: BarCodeScanData maps lower-case XML elements of a scan record onto string
 * properties for XmlSerializer, and RSMAttribute pairs an integer ID with a data type name and a
 * value string.
 */
using System.Xml.Serialization;

namespace RFIDReaderTool.Common.Model
{
    public class BarCodeScanData
    {
        [XmlElement(ElementName = "modelnumber")]
        public string modelNum { get; set; }

        [XmlElement(ElementName = "datatype")]
        public string symbology { get; set; }

        [XmlElement(ElementName = "datalabel")]
        public string dataLabel { get; set; }

        [XmlElement(ElementName = "rawdata")]
        public string rawData { get; set; }

        [XmlElement(ElementName = "serialnumber")]
        public string serialNumber { get; set; }

        /// <summary>
        /// scannerId and reader have no XmlElement attribute, so XmlSerializer uses the property
        /// names themselves as element names.
        /// </summary>
        public string scannerId { get; set; }

        public string reader { get; set; }
    }
    public class RSMAttribute
    {
        public int ID { get; set; }
        public string DataType { get; set; }
        public string Value { get; set; }
    }
}
