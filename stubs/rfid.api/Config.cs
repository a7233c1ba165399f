// Stand-in for the outside library rfid.api (fixed-reader API over LLRP and RM): the reader's configuration
// (antennas, GPIO, tag storage) and capabilities. Each object keeps what is set on it; defaults are empty.
using System.Collections.Generic;

namespace rfid.api
{
    public class ReaderConfigImpl
    {
        private TagStorageSettings tagStorageSettings = new TagStorageSettings();
        private bool llrpConfigSaved;

        public Antennas Antennas { get; set; } = new Antennas();
        public GPIs GPI { get; set; } = new GPIs();
        public GPOs GPO { get; set; } = new GPOs();
        public Zones Zones { get; set; }
        public TemperatureStatus TemperatureStatus { get; set; }
        public int DefaultReadTagsCount { get; set; }
        public int DefaultRFSurveyCount { get; set; }
        public ushort DutyCycleIndex { get; set; }
        public RADIO_POWER_STATE RadioPowerState { get; set; }
        public TRACE_LEVEL TraceLevel { get; set; }
        public uint SledBatteryLevel { get; set; }
        public BATTERY_STATUS SledBatteryStatus { get; set; }

        public TagStorageSettings GetTagStorageSettings()
        {
            return tagStorageSettings;
        }

        public void SetTagStorageSettings(TagStorageSettings settings)
        {
            tagStorageSettings = settings;
        }

        /// <summary>
        /// No reader is asked to save anything: the method only sets the flag that
        /// GetSaveLlrpConfigStatus returns, and ResetFactoryDefaults clears that flag again.
        /// </summary>
        public void SaveLlrpConfig()
        {
            llrpConfigSaved = true;
        }

        public bool GetSaveLlrpConfigStatus()
        {
            return llrpConfigSaved;
        }

        /// <summary>Drops every setting made on the reader.</summary>
        public void ResetFactoryDefaults()
        {
            Antennas = new Antennas();
            tagStorageSettings = new TagStorageSettings();
            DutyCycleIndex = 0;
            RadioPowerState = default(RADIO_POWER_STATE);
            TraceLevel = default(TRACE_LEVEL);
            llrpConfigSaved = false;
        }

        /// <summary>Nothing reads the debug mask back, so it is not kept.</summary>
        public void SetDebugMask(string mask, ushort byteOffset)
        {
        }
    }

    public class TagStorageSettings
    {
        public uint MaxTagCount { get; set; }
        public uint MaxTagIDLength { get; set; }
        public TAG_FIELD TagFields { get; set; }
    }

    public class TemperatureStatus { }
    public class Zones { }

    /// <summary>The reader's antennas, each reached by its antenna ID.</summary>
    public class Antennas
    {
        private readonly Dictionary<int, SingleAntenna> antennas = new Dictionary<int, SingleAntenna>();

        public ushort[] AvailableAntennas { get; set; } = new ushort[0];
        public int Length { get; set; }

        /// <summary>
        /// Any antenna ID gets an antenna, created on first access: the ID is not checked against
        /// AvailableAntennas or Length.
        /// </summary>
        public SingleAntenna this[int antennaId]
        {
            get
            {
                SingleAntenna antenna;
                if (!antennas.TryGetValue(antennaId, out antenna))
                {
                    antenna = new SingleAntenna();
                    antennas[antennaId] = antenna;
                }
                return antenna;
            }
        }

        public class SingleAntenna
        {
            private PhysicalProperties physicalProperties = new PhysicalProperties();
            // The antenna's one state: Config (power, sensitivity) and RFMode (table index, tari)
            // read and write their fields of it.
            private AntennaRfConfig rfConfig = new AntennaRfConfig();
            private SingulationControl singulationControl = new SingulationControl();

            public Config GetConfig() { return new Config { ReceiveSensitivityIndex = rfConfig.ReceiveSensitivityIndex, TransmitPowerIndex = rfConfig.TransmitPowerIndex }; }
            public void SetConfig(Config value) { rfConfig.ReceiveSensitivityIndex = value.ReceiveSensitivityIndex; rfConfig.TransmitPowerIndex = value.TransmitPowerIndex; }
            public PhysicalProperties GetPhysicalProperties() { return physicalProperties; }
            public AntennaRfConfig GetRfConfig() { return rfConfig; }
            public void SetRfConfig(AntennaRfConfig value) { rfConfig = value; }
            public RFMode GetRFMode() { return new RFMode(rfConfig.RfModeTableIndex, rfConfig.Tari); }
            public void SetRFMode(RFMode value) { rfConfig.RfModeTableIndex = value.TableIndex; rfConfig.Tari = value.Tari; }
            public SingulationControl GetSingulationControl() { return singulationControl; }
            public void SetSingulationControl(SingulationControl value) { singulationControl = value; }
        }

        public class Config
        {
            public ushort ReceiveSensitivityIndex { get; set; }
            public ushort TransmitPowerIndex { get; set; }
        }

        public class PhysicalProperties
        {
            public bool IsConnected { get; set; }
        }

        public class AntennaRfConfig
        {
            public ushort ReceiveSensitivityIndex { get; set; }
            public ushort TransmitPowerIndex { get; set; }
            public ushort TransmitFrequencyIndex { get; set; }
            public uint RfModeTableIndex { get; set; }
            public uint Tari { get; set; }
            public AntennaStopTrigger AntennaStopTriggerConfig { get; set; } = new AntennaStopTrigger();
        }

        public class AntennaStopTrigger
        {
            public ANTENNA_STOP_TRIGGER_TYPE StopTriggerType { get; set; }
            public ushort AntennaStopConditionValue { get; set; }
        }

        public class RFMode
        {
            public RFMode()
            {
            }

            public RFMode(uint tableIndex, uint tari)
            {
                TableIndex = tableIndex;
                Tari = tari;
            }

            public uint TableIndex { get; set; }
            public uint Tari { get; set; }
        }

        public class SingulationControl
        {
            public SESSION Session { get; set; }
            public ushort TagPopulation { get; set; }
            public ushort TagTransitTime { get; set; }
            public SingulationAction Action { get; set; } = new SingulationAction();
        }

        public class SingulationAction
        {
            public bool PerformStateAwareSingulationAction { get; set; }
            public INVENTORY_STATE InventoryState { get; set; }
            public SL_FLAG SLFlag { get; set; }
        }
    }

    /// <summary>General purpose inputs, numbered from 1 to Length.</summary>
    public class GPIs
    {
        private readonly Dictionary<int, GPIPort> ports = new Dictionary<int, GPIPort>();

        public int Length { get; set; }

        /// <summary>
        /// Any port number gets a port, created on first use: the number is not checked against
        /// Length. The GPO indexer below works the same way.
        /// </summary>
        public GPIPort this[int port]
        {
            get
            {
                GPIPort gpi;
                if (!ports.TryGetValue(port, out gpi))
                {
                    gpi = new GPIPort();
                    ports[port] = gpi;
                }
                return gpi;
            }
        }

        public enum GPI_PORT_STATE { GPI_STATE_LOW, GPI_STATE_HIGH }

        public class GPIPort
        {
            public GPI_PORT_STATE PortState { get; set; }
        }
    }

    /// <summary>General purpose outputs, numbered from 1 to Length.</summary>
    public class GPOs
    {
        private readonly Dictionary<int, GPOPort> ports = new Dictionary<int, GPOPort>();

        public int Length { get; set; }

        public GPOPort this[int port]
        {
            get
            {
                GPOPort gpo;
                if (!ports.TryGetValue(port, out gpo))
                {
                    gpo = new GPOPort();
                    ports[port] = gpo;
                }
                return gpo;
            }
        }

        public enum GPO_PORT_STATE
        {
            GPO_STATE_LOW,
            GPO_STATE_HIGH,
            INITIAL_STATE_OFF = GPO_STATE_LOW,
            INITIAL_STATE_ON = GPO_STATE_HIGH
        }

        public class GPOPort
        {
            public GPO_PORT_STATE PortState { get; set; }
        }
    }

    /// <summary>What the connected reader reports it can do; everything is empty until set.</summary>
    public class ReaderCapabilities
    {
        public COMMUNICATION_STANDARD CommunicationStandard { get; set; }
        public int CountryCode { get; set; }
        public ushort[] DutyCycleValues { get; set; } = new ushort[0];
        public string FirwareVersion { get; set; } = "";
        public int[] FixedFreqValues { get; set; } = new int[0];
        public FrequencyHopInfo FrequencyHopInfo { get; set; }
        public bool IsAntennaRFConfigSupported { get; set; }
        public bool IsBlockEraseSupported { get; set; }
        public bool IsBlockWriteSupported { get; set; }
        public bool IsFujitsuCommandSupported { get; set; }
        public bool IsHoppingEnabled { get; set; }
        public bool IsImpinjCommandSupported { get; set; }
        public bool IsNXPCommandSupported { get; set; }
        public bool IsPeriodicTagReportsSupported { get; set; }
        public bool IsRadioPowerControlSupported { get; set; }
        public bool IsRadioTransmitDelaySupported { get; set; }
        public bool IsRecommissionSupported { get; set; }
        public bool IsRssiFilterSupported { get; set; }
        public bool IsSledBatteryStatusSupported { get; set; }
        public bool IsTagEventReportingSupported { get; set; }
        public bool IsTagInventoryStateAwareSingulationSupported { get; set; }
        public bool IsTagLocationingSupported { get; set; }
        public bool IsTagMovingStationarySupported { get; set; }
        public bool IsTagPhaseReportingSupported { get; set; }
        public bool IsUTCClockSupported { get; set; }
        public bool IsWriteUMISupported { get; set; }
        public bool IsZoneSuppported { get; set; }
        public int MaxNumOperationsInAccessSequence { get; set; }
        public int MaxNumPreFilters { get; set; }
        public string ModelName { get; set; } = "";
        public int NumAntennaSupported { get; set; }
        public int NumGPIPorts { get; set; }
        public int NumGPOPorts { get; set; }
        public ReaderIdentification ReaderID { get; set; } = new ReaderIdentification();
        public int[] ReceiveSensitivityValues { get; set; } = new int[0];
        public RFModes RFModes { get; set; } = new RFModes();
        public int[] TransmitPowerLevelValues { get; set; } = new int[0];
        public ReaderModuleVersion[] Versions { get; set; } = new ReaderModuleVersion[0];

        public class ReaderIdentification
        {
            public string ID { get; set; }
        }
    }

    public class FrequencyHopInfo { }
    public class ReaderModuleVersion { }
    public class VersionInfo { }
    public class SecureConnectionInfo { }

    /// <summary>The RF mode tables of a reader.</summary>
    public class RFModes
    {
        private readonly RFModeTable[] tables;

        public RFModes(params RFModeTable[] tables)
        {
            this.tables = tables;
        }

        public int Length { get { return tables.Length; } }
        public RFModeTable this[int index] { get { return tables[index]; } }
    }

    public class RFModeTable
    {
        private readonly RFModeTableEntry[] entries;

        public RFModeTable(params RFModeTableEntry[] entries)
        {
            this.entries = entries;
        }

        public int Length { get { return entries.Length; } }
        public RFModeTableEntry this[int index] { get { return entries[index]; } }
    }

    public class RFModeTableEntry
    {
        public uint ModeIdentifier { get; set; }
        public uint BdrValue { get; set; }
        public uint PieValue { get; set; }
        public uint MinTariValue { get; set; }
        public uint MaxTariValue { get; set; }
        public uint StepTariValue { get; set; }
        public bool EPCHAGTCConformance { get; set; }
        public DIVIDE_RATIO DivideRatio { get; set; }
        public MODULATION Modulation { get; set; }
        public FORWARD_LINK_MODULATION ForwardLinkModulationType { get; set; }
        public SPECTRAL_MASK_INDICATOR SpectralMaskIndicator { get; set; }
    }
}
