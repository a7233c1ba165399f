/*
 * Describes the XML shape of a saved reader configuration for XmlSerializer. The root is a
 * ReaderConfig element with no namespace, carrying model name, tag ID length and enabled antenna
 * list as attributes. Inside are four per-antenna lists, whose entries are Antenna elements, and
 * nested trigger and pre-filter elements. Each setting is a plain property, and its attribute
 * decides whether it becomes an XML attribute or an element; null reference values are left out of
 * the output.
 */
using System;
using System.Xml.Serialization;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// A reader's saved configuration: antenna, trigger and pre-filter settings. The antenna
    /// stop triggers are written only once set (AntennaListStopTriggerSettingsSpecified).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ReaderConfig {

        /// <summary>
        /// Backing field, so that the setter can also raise
        /// AntennaListStopTriggerSettingsSpecified.
        /// </summary>
        private ReaderConfigAntennaStopTrigger[] antennaListStopTriggerSettingsField;

        /// <summary>
        /// Follows XmlSerializer's NameSpecified convention: while this is false, the stop trigger
        /// list is not written, and XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AntennaListStopTriggerSettingsSpecified;

        /// <summary>
        /// Each array entry becomes an Antenna child of an element named after the property.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Antenna", IsNullable=false)]
        public ReaderConfigAntennaSingulation[] AntennaListSingulationSettings { get; set; }

        [System.Xml.Serialization.XmlArrayItemAttribute("Antenna", IsNullable=false)]
        public ReaderConfigAntennaRFMode[] AntennaListRFModeSettings { get; set; }

        [System.Xml.Serialization.XmlArrayItemAttribute("Antenna", IsNullable=false)]
        public ReaderConfigAntennaPower[] AntennaListPowerSettings { get; set; }

        [System.Xml.Serialization.XmlArrayItemAttribute("Antenna", IsNullable=false)]
        public ReaderConfigAntennaStopTrigger[] AntennaListStopTriggerSettings {
            get {
                return this.antennaListStopTriggerSettingsField;
            }
            // Any assignment, null included, marks the list as specified, and deserialization
            // assigns through this setter too. To drop the list again, set the flag back to false
            // after assigning.
            set {
                this.antennaListStopTriggerSettingsField = value;
                this.AntennaListStopTriggerSettingsSpecified = true;
            }
        }

        public ReaderConfigTriggerSettings TriggerSettings { get; set; }

        public ReaderConfigPrefilterListSettings PrefilterListSettings { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ReaderModelName { get; set; }

        /// <summary>
        /// Value-type attributes such as this one have no Specified flag, so they are always
        /// written, 0 included; string attributes are left out when null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint MaxTagIDLength { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EnabledAntennaList { get; set; }
    }

    /// <summary>
    /// One antenna's singulation settings, all written as attributes of its Antenna element; bool
    /// and ushort values appear even when false or 0.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ReaderConfigAntennaSingulation {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort AntennaID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Session { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort TagPopulation { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort TagTransitTime { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PerformStateAwareSingulation { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InventoryState { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SLFlag { get; set; }
    }

    /// <summary>
    /// Groups the four trigger elements. A null child is not written, and when reading, a missing
    /// element leaves that property null.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ReaderConfigTriggerSettings {

        public ReaderConfigTriggerSettingsStartTriggerSettings StartTriggerSettings { get; set; }

        public ReaderConfigTriggerSettingsStopTriggerSettings StopTriggerSettings { get; set; }

        public ReaderConfigTriggerSettingsReportTriggerSettings ReportTriggerSettings { get; set; }

        public ReaderConfigTriggerSettingsAutonomousMode AutonomousMode { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ReaderConfigTriggerSettingsStartTriggerSettings {

        /// <summary>
        /// Start and stop settings each carry GPIPortNumber and GPIEvent as separate attributes,
        /// written whatever the trigger type.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StartTriggerType { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort GPIPortNumber { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool GPIEvent { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ReaderConfigTriggerSettingsStopTriggerSettings {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StopTriggerType { get; set; }

        /// <summary>
        /// Written as a plain unsigned number; how it is interpreted depends on StopTriggerType,
        /// which this class does not look at.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint StopTriggerValue { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort GPIPortNumber { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool GPIEvent { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ReaderConfigTriggerSettingsAutonomousMode {

        /// <summary>
        /// Always written, so a saved file states autonomous mode explicitly as true or false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Enabled { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NewTagEventReportTrigger { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint NewTagEventModeratedTimeout { get; set; }
    }
}
