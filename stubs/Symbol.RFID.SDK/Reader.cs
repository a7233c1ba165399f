// Stand-in for the outside library Symbol.RFID.SDK (handheld RFID reader SDK): the reader and its settings.
// A reader connects to whatever it was created for and keeps what is set on it; its capabilities, regions and
// link profiles are empty until a caller fills them.
using System;
using System.Collections.Generic;
using System.Linq;
using Interop.CoreScanner;

namespace Symbol.RFID.SDK.Domain.Reader
{
    public interface IRfidReader
    {
        string ID { get; }
        string FriendlyName { get; }
        string BluetoothAddress { get; }
        bool IsConnected { get; }
        Configurations Configurations { get; }
        Capabilities Capabilities { get; }
        Version Version { get; }
        ReaderInventory Inventory { get; }
        AccessOperations AccessOperations { get; }
        TagLocate TagLocate { get; }
        ReaderPreFilters PreFilters { get; }
        RemoteScannerManagement RemoteScannerManagement { get; }
        event EventHandler<BatteryStatusNotificationReceivedEventArgs> BatteryStatusNotification;
        void Connect();
        void Disconnect();
        void ResetFactoryDefaults();
        void ClearUnreadReaderResponses();
    }

    public partial class RfidReader : IRfidReader
    {
        public RfidReader(IRfidReaderInfo info)
        {
            Info = info;
            Configurations = new Configurations(this);
            Inventory = new ReaderInventory(this);
            AccessOperations = new AccessOperations(this);
            TagLocate = new TagLocate(this);
        }

        public IRfidReaderInfo Info { get; }
        public string ID => Info.ID;
        public string FriendlyName => Info.FriendlyName;
        public string BluetoothAddress => Info.BluetoothAddress;
        public bool IsConnected { get; private set; }
        public Configurations Configurations { get; private set; }
        public Capabilities Capabilities { get; } = new Capabilities();
        public Version Version { get; } = new Version();
        public ReaderInventory Inventory { get; }
        public AccessOperations AccessOperations { get; }
        public TagLocate TagLocate { get; }
        public ReaderPreFilters PreFilters { get; } = new ReaderPreFilters();
        public RemoteScannerManagement RemoteScannerManagement { get; } = new RemoteScannerManagement();

        /// <summary>The battery level the reader reports when asked for its status.</summary>
        public int BatteryLevel { get; set; }

        public event EventHandler<BatteryStatusNotificationReceivedEventArgs> BatteryStatusNotification;

        /// <summary>
        /// A sled and its scanner are one device: on connecting, the reader reports the firmware of the scanner of
        /// its serial number attached to the scanner service.
        /// </summary>
        public void Connect()
        {
            // Connect opens no link to any device here: it only sets IsConnected and copies the
            // firmware of an attached scanner whose serial number matches, keeping the previous
            // firmware when none matches.
            IsConnected = true;
            lock (CCoreScanner.AttachedScanners)
                Version.Firmware = CCoreScanner.AttachedScanners.FirstOrDefault(s =>
                    string.Equals(s.SerialNumber, Capabilities.SerialNumber, StringComparison.OrdinalIgnoreCase))?.Firmware ?? Version.Firmware;
        }

        public void Disconnect() { IsConnected = false; }

        /// <summary>
        /// Resetting only swaps in a new Configurations, which drops antennas, triggers, region and
        /// reports set on this object; Capabilities, Version, PreFilters and scanner attributes
        /// stay as they were, and nothing is sent to a reader.
        /// </summary>
        public void ResetFactoryDefaults() { Configurations = new Configurations(this); }

        /// <summary>
        /// The body is empty, so no pending reader responses are read or dropped.
        /// </summary>
        public void ClearUnreadReaderResponses() { }

        internal void ReportBattery()
        {
            BatteryStatusNotification?.Invoke(this, new BatteryStatusNotificationReceivedEventArgs { Level = BatteryLevel });
        }
    }

    public class Capabilities
    {
        public string ModelName { get; set; } = "";
        public string SerialNumber { get; set; }
        public string ManufacturingDate { get; set; }
        public int NumAntennaSupported { get; set; }
        public int[] TransmitPowerLevelValues { get; set; } = new int[0];
    }

    public class Version
    {
        public string Firmware { get; set; } = "";
    }

    public class Configurations
    {
        private readonly RfidReader reader;

        internal Configurations(RfidReader reader)
        {
            this.reader = reader;
        }

        public string ERROR_REGION_NOT_CONFIGURED => "Region not configured";
        private Antenna[] antennas = new Antenna[0];

        // One antenna object per antenna the capabilities report; those already set are kept.
        public Antenna[] Antennas
        {
            get
            {
                if (antennas.Length != reader.Capabilities.NumAntennaSupported)
                {
                    Antenna[] resized = new Antenna[reader.Capabilities.NumAntennaSupported];
                    for (int i = 0; i < resized.Length; i++)
                        resized[i] = i < antennas.Length ? antennas[i] : new Antenna();
                    antennas = resized;
                }
                return antennas;
            }
        }
        public BATCH_MODE BatchModeConfig { get; set; }
        public BEEPER_VOLUME BeeperVolume { get; set; }
        public DYNAMIC_POWER DynamicPower { get; set; }
        public TRIGGER_MODE TriggerModeConfig { get; set; }
        public bool ReportUniqueTags { get; set; }
        public ReportConfig ReportConfig { get; set; } = new ReportConfig();
        public TriggerInfo TriggerInfo { get; set; } = new TriggerInfo();
        public TriggerMapping TriggerMapping { get; set; } = new TriggerMapping();
        /// <summary>Null until a region is set.</summary>
        public RegulatoryConfig RegulatoryConfig { get; set; }
        /// <summary>Region code to name.</summary>
        public Dictionary<string, string> SupportedRegions { get; } = new Dictionary<string, string>();
        /// <summary>Channels and hopping of each supported region, by region code.</summary>
        public Dictionary<string, RegulatoryConfig> RegionConfigurations { get; } = new Dictionary<string, RegulatoryConfig>();

        public RegulatoryConfig GetRegionConfiguration(string region)
        {
            RegulatoryConfig config;
            if (region == null || !RegionConfigurations.TryGetValue(region, out config))
                throw new ArgumentException("Region not supported: " + region);
            return config;
        }

        public string[] GetEnabledChannels()
        {
            if (RegulatoryConfig == null)
                throw new InvalidOperationException(ERROR_REGION_NOT_CONFIGURED);
            return RegulatoryConfig.EnabledChannels;
        }

        /// <summary>
        /// The power and temperature arguments are ignored: only a battery request has an effect,
        /// and it raises BatteryStatusNotification with BatteryLevel at once, inside this call.
        /// </summary>
        public void GetDeviceStatus(bool battery, bool power, bool temperature)
        {
            if (battery)
                reader.ReportBattery();
        }

        /// <summary>
        /// SaveConfig does nothing, so nothing is kept beyond this object's lifetime.
        /// </summary>
        public void SaveConfig() { }
    }

    public class Antenna
    {
        public AntennaConfiguration Configuration { get; set; } = new AntennaConfiguration();
        public SingulationControl SingulationControl { get; set; } = new SingulationControl();
        /// <summary>Link profile index to its description.</summary>
        public Dictionary<ushort, string> SupportedLinkProfiles { get; } = new Dictionary<ushort, string>();
    }

    public class AntennaConfiguration
    {
        public ushort LinkProfile { get; set; }
        public uint Tari { get; set; }
        public ushort TransmitPowerIndex { get; set; }
    }

    public class SingulationControl
    {
        public rfid.api.SESSION Session { get; set; }
        public rfid.api.INVENTORY_STATE State { get; set; }
        public SL_FLAG SLFlag { get; set; }
        public ushort TagPopulation { get; set; }
    }

    public class RegulatoryConfig
    {
        public string Region { get; set; }
        public bool Hopping { get; set; }
        public string[] Channels { get; set; }
        public string[] EnabledChannels { get; set; }
    }

    public class ReportConfig
    {
        public bool ChannelIndex { get; set; }
        public bool FirstSeenTime { get; set; }
        public bool LastSeenTime { get; set; }
        public bool PC { get; set; }
        public bool Phase { get; set; }
        public bool RSSI { get; set; }
        public bool TagSeenCount { get; set; }
    }

    public class TriggerInfo
    {
        public StartTrigger StartTrigger { get; set; } = new StartTrigger();
        public StopTrigger StopTrigger { get; set; } = new StopTrigger();
    }

    public class StartTrigger
    {
        public START_TRIGGER_TYPE Type { get; set; }
        public HandheldTrigger Handheld { get; set; }
        public PeriodicTriggerInfo Periodic { get; set; } = new PeriodicTriggerInfo();
    }

    public class StopTrigger
    {
        public STOP_TRIGGER_TYPE Type { get; set; }
        public HandheldTrigger Handheld { get; set; }
        public uint Duration { get; set; }
        public NTriggerInfo NumAttempts { get; set; } = new NTriggerInfo();
        public NTriggerInfo TagObservation { get; set; } = new NTriggerInfo();
    }

    public class HandheldTrigger
    {
        public rfid.api.HANDHELD_TRIGGER_EVENT_TYPE HandheldEvent { get; set; }
        public uint Timeout { get; set; }
    }

    public class PeriodicTriggerInfo
    {
        public uint Period { get; set; }
    }

    public class NTriggerInfo
    {
        public ushort N { get; set; }
        public uint Timeout { get; set; }
    }

    public class TriggerMapping
    {
        public TRIGGER_MAPPING UpperTrigger { get; set; }
        public TRIGGER_MAPPING LowerTrigger { get; set; }
    }

    public class ReaderPreFilters
    {
        /// <summary>The configured filters, a List of Filter.</summary>
        public object ConfiguredFilters { get; set; }
    }

    public class Filter
    {
        public FILTER_ACTION Action { get; set; }
        public FILTER_MASK_BANK MaskBank { get; set; }
        public FILTER_TARGET Target { get; set; }
        public int MaskStartPos { get; set; }
        public byte[] MatchPattern { get; set; }
        public bool Truncate { get; set; }
        /// <summary>Length of the pattern in bits.</summary>
        public int MatchLength => MatchPattern == null ? 0 : MatchPattern.Length * 8;
    }

    public class RsmAttribute
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class RemoteScannerManagement
    {
        /// <summary>Attributes held by the reader's scanner, by attribute number.</summary>
        public Dictionary<int, RsmAttribute> Attributes { get; } = new Dictionary<int, RsmAttribute>();

        /// <summary>Null when the attribute is not held.</summary>
        public RsmAttribute GetAttribute(int attribute)
        {
            RsmAttribute value;
            return Attributes.TryGetValue(attribute, out value) ? value : null;
        }

        public bool SetAttribute(int attribute, string type, string value)
        {
            Attributes[attribute] = new RsmAttribute { Type = type, Value = value };
            return true;
        }
    }
}
