// Stand-in for the outside library rfid.api (fixed-reader API over LLRP and RM): the reader connection, its
// inventory and tag-access actions, and the tag records it reports. Tags come from an in-memory tag population per
// host (RFIDReader.TagsInField), empty until a caller puts tags into it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace rfid.api
{
    /// <summary>LLRP connection to one fixed reader.</summary>
    public class RFIDReader
    {
        private static readonly Dictionary<string, List<TagData>> tagPopulation = new Dictionary<string, List<TagData>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Tags in the field of the reader at this host (or COM port). Callers add and remove tags here.</summary>
        public static List<TagData> TagsInField(string hostName)
        {
            lock (tagPopulation)
            {
                List<TagData> tags;
                if (!tagPopulation.TryGetValue(hostName ?? "", out tags))
                {
                    tags = new List<TagData>();
                    tagPopulation[hostName ?? ""] = tags;
                }
                return tags;
            }
        }

        private static readonly HashSet<RFIDReader> connected = new HashSet<RFIDReader>();

        /// <summary>Whether a client holds an LLRP connection to the reader at this host.</summary>
        internal static bool IsHostConnected(string hostName)
        {
            lock (connected)
            {
                return connected.Any(r => string.Equals(r.Address, hostName, StringComparison.OrdinalIgnoreCase));
            }
        }

        private static readonly Dictionary<string, string> installedFirmware = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A firmware update of the reader at this host: it reports the new version from its next connection on.</summary>
        internal static void InstallFirmware(string hostName, string version)
        {
            string address = ReaderAddress(hostName);
            lock (installedFirmware)
            {
                installedFirmware[address] = version;
            }
        }

        /// <summary>One reader reached by its name and by its address: the IPv4 address the host resolves to, or the host itself.</summary>
        private static string ReaderAddress(string hostName)
        {
            try
            {
                return Dns.GetHostAddresses(hostName).First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
            }
            catch (Exception)
            {
                return hostName;
            }
        }

        /// <summary>Serial readers attached to this machine: COM port to the baud rate it answers at. Callers fill it.</summary>
        public static Dictionary<string, int> SerialReaders { get; } = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>COM ports with a serial reader answering at this baud rate.</summary>
        public static List<string> GetAvailableCOMPorts(int baudRate)
        {
            return SerialReaders.Where(p => p.Value == baudRate).Select(p => p.Key).ToList();
        }

        public RFIDReader()
        {
            Events = new Events { Sender = this };
            Actions = new ReaderActions(this);
            Config = new ReaderConfigImpl();
            ReaderCapabilities = new ReaderCapabilities();
        }

        public RFIDReader(string hostName, uint port, uint timeoutMilliseconds) : this()
        {
            HostName = hostName;
            Port = port;
            TimeoutMilliseconds = timeoutMilliseconds;
        }

        public string HostName { get; set; }
        public uint Port { get; set; }
        public uint TimeoutMilliseconds { get; set; }
        public SUPPORTED_BAUDRATE BaudRate { get; set; }
        public string Comport { get; set; }
        public SecureConnectionInfo SecureConnectionInfo { get; set; }
        public VersionInfo VersionInfo { get; set; }
        public bool IsConnected { get; private set; }
        public Events Events { get; private set; }
        public ReaderActions Actions { get; private set; }
        public ReaderConfigImpl Config { get; private set; }
        public ReaderCapabilities ReaderCapabilities { get; private set; }

        internal string Address { get { return string.IsNullOrEmpty(HostName) ? Comport : HostName; } }

        /// <summary>
        /// Opens no socket and reaches no reader: it only marks this object connected and succeeds
        /// for any non-empty host name or COM port, while the library makes an LLRP connection and
        /// throws OperationFailureException when the reader cannot be reached;
        /// SecureConnectionInfo, Port and TimeoutMilliseconds are not read here.
        /// </summary>
        public void Connect()
        {
            if (string.IsNullOrEmpty(Address))
            {
                throw new InvalidUsageException("No host name or COM port given");
            }
            if (IsConnected)
            {
                throw new OperationFailureException(RFIDResults.RFID_COMM_CONNECTION_ALREADY_EXISTS, "Already connected");
            }
            IsConnected = true;
            lock (connected)
            {
                connected.Add(this);
            }
            string address = ReaderAddress(Address);
            lock (installedFirmware)
            {
                if (installedFirmware.ContainsKey(address))
                {
                    ReaderCapabilities.FirwareVersion = installedFirmware[address];
                }
            }
        }

        public void Disconnect()
        {
            if (!IsConnected)
            {
                throw new InvalidUsageException("Not connected");
            }
            Actions.Inventory.Stop();
            IsConnected = false;
            lock (connected)
            {
                connected.Remove(this);
            }
        }

        internal void CheckConnected()
        {
            if (!IsConnected)
            {
                throw new OperationFailureException(RFIDResults.RFID_API_CONNECTION_FAILURE, "Not connected to the reader");
            }
        }

        internal TagData FindTag(string tagID)
        {
            CheckConnected();
            TagData tag;
            lock (tagPopulation)
            {
                tag = TagsInField(Address).FirstOrDefault(t => string.Equals(t.TagID, tagID, StringComparison.OrdinalIgnoreCase));
            }
            if (tag == null)
            {
                throw new OperationFailureException(RFIDResults.RFID_NO_TAG_IN_FIELD, "Tag " + tagID + " is not in the field");
            }
            return tag;
        }

        internal void Remove(TagData tag)
        {
            lock (tagPopulation)
            {
                TagsInField(Address).Remove(tag);
            }
        }

        internal TagData[] ReadField(AntennaInfo antennaInfo, PostFilter postFilter)
        {
            lock (tagPopulation)
            {
                return TagsInField(Address)
                    .Where(t => antennaInfo == null || antennaInfo.AntennaID == null || antennaInfo.AntennaID.Length == 0 || antennaInfo.AntennaID.Contains(t.AntennaID))
                    .Where(t => postFilter == null || !postFilter.UseRSSIRangeFilter
                        || (t.PeakRSSI >= postFilter.RssiRangeFilter.PeakRSSILowerLimit && t.PeakRSSI <= postFilter.RssiRangeFilter.PeakRSSIUpperLimit))
                    .ToArray();
            }
        }
    }

    /// <summary>Operations of a connected reader, and the buffer of tags read so far.</summary>
    public class ReaderActions
    {
        private readonly RFIDReader reader;
        private readonly Queue<TagData> readTags = new Queue<TagData>();

        internal ReaderActions(RFIDReader reader)
        {
            this.reader = reader;
            Inventory = new Inventory(reader);
            TagAccess = new TagAccess(reader);
            PreFilters = new PreFilters();
        }

        public Inventory Inventory { get; set; }
        public TagAccess TagAccess { get; set; }
        public PreFilters PreFilters { get; set; }
        public RFSurvey RFSurvey { get; set; }
        public TagLocationing TagLocationing { get; set; }
        public BrandIDCheck BrandIdChk { get; set; }

        /// <summary>Takes up to n buffered reads; null when none are buffered.</summary>
        public TagData[] GetReadTags(int n)
        {
            reader.CheckConnected();
            lock (readTags)
            {
                if (readTags.Count == 0)
                {
                    return null;
                }
                List<TagData> tags = new List<TagData>();
                while (tags.Count < n && readTags.Count > 0)
                {
                    tags.Add(readTags.Dequeue());
                }
                return tags.ToArray();
            }
        }

        public bool PurgeTags()
        {
            reader.CheckConnected();
            lock (readTags)
            {
                readTags.Clear();
            }
            return true;
        }

        /// <summary>RF survey data is not gathered by the stand-in.</summary>
        public RFSurveyData GetRFSurvey()
        {
            reader.CheckConnected();
            return null;
        }

        public RFSurveyData[] GetRFSurveyData(int n)
        {
            reader.CheckConnected();
            return null;
        }

        public void GetstationaryTags()
        {
            reader.CheckConnected();
        }

        internal void Report(TagData tag)
        {
            lock (readTags)
            {
                readTags.Enqueue(tag);
            }
            reader.Events.RaiseRead();
        }
    }

    /// <summary>Inventory of the tags in the field.</summary>
    public class Inventory
    {
        private readonly RFIDReader reader;
        private bool running;

        internal Inventory(RFIDReader reader)
        {
            this.reader = reader;
        }

        /// <summary>Reads every tag in the field once (on the given antennas, within the RSSI range of the post
        /// filter). A stop trigger other than immediate ends the run after that round.</summary>
        public void Perform(PostFilter postFilter, TriggerInfo triggerInfo, AntennaInfo antennaInfo)
        {
            reader.CheckConnected();
            if (running)
            {
                throw new OperationFailureException(RFIDResults.RFID_OPERATION_IN_PROGRESS, "Inventory is already running");
            }
            running = true;
            reader.Events.RaiseStatus(Events.STATUS_EVENT_TYPE.INVENTORY_START_EVENT);
            foreach (TagData tag in reader.ReadField(antennaInfo, postFilter))
            {
                reader.Actions.Report(tag.Seen());
            }
            if (triggerInfo != null && triggerInfo.StopTrigger.Type != STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE)
            {
                Stop();
            }
        }

        public void Stop()
        {
            if (running)
            {
                running = false;
                reader.Events.RaiseStatus(Events.STATUS_EVENT_TYPE.INVENTORY_STOP_EVENT);
            }
        }
    }

    /// <summary>Reads, writes, locks and kills single tags of the field.</summary>
    public class TagAccess
    {
        private readonly RFIDReader reader;

        internal TagAccess(RFIDReader reader)
        {
            this.reader = reader;
            OperationSequence = new OperationSequenceImpl(reader);
            NXP = new NXPImpl(reader);
        }

        public OperationSequenceImpl OperationSequence { get; set; }
        public NXPImpl NXP { get; set; }

        /// <summary>
        /// The access password and the antennas are ignored here, while the library sends the
        /// password to the tag, so a read of password-protected memory that would fail on a real
        /// tag succeeds in this stub.
        /// </summary>
        public TagData ReadWait(string tagID, ReadAccessParams readAccessParams, AntennaInfo antennaInfo)
        {
            TagData tag = reader.FindTag(tagID).Seen();
            string data = tag.Memory(readAccessParams.MemoryBank);
            int start = Math.Min(data.Length, (int)readAccessParams.ByteOffset * 2);
            int length = readAccessParams.ByteCount == 0 ? data.Length - start : Math.Min(data.Length - start, (int)readAccessParams.ByteCount * 2);
            tag.MemoryBank = readAccessParams.MemoryBank;
            tag.MemoryBankData = data.Substring(start, length);
            tag.OpStatus = ACCESS_OPERATION_STATUS.ACCESS_SUCCESS;
            return tag;
        }

        public void WriteWait(string tagID, WriteAccessParams writeAccessParams, AntennaInfo antennaInfo)
        {
            TagData tag = reader.FindTag(tagID);
            string data = tag.Memory(writeAccessParams.MemoryBank);
            int start = (int)writeAccessParams.ByteOffset * 2;
            string written = TagData.Hex(writeAccessParams.WriteData, writeAccessParams.WriteDataLength);
            data = data.PadRight(start + written.Length, '0');
            tag.SetMemory(writeAccessParams.MemoryBank, data.Substring(0, start) + written + data.Substring(start + written.Length));
        }

        public void WriteTagIDWait(string tagID, WriteSpecificFieldAccessParams writeAccessParams, AntennaInfo antennaInfo)
        {
            reader.FindTag(tagID).TagID = TagData.Hex(writeAccessParams.WriteData, writeAccessParams.WriteDataLength);
        }

        /// <summary>
        /// Only checks that the tag is in the field: no lock state is recorded, so later writes to
        /// a locked area still succeed here, unlike with the library, which locks the tag's memory
        /// on the reader.
        /// </summary>
        public void LockWait(string tagID, LockAccessParams lockAccessParams, AntennaInfo antennaInfo)
        {
            reader.FindTag(tagID);
        }

        /// <summary>A killed tag no longer answers: it leaves the tag population.</summary>
        public void KillWait(string tagID, KillAccessParams killAccessParams, AntennaInfo antennaInfo)
        {
            reader.Remove(reader.FindTag(tagID));
        }

        public class ReadAccessParams
        {
            public uint AccessPassword { get; set; }
            public MEMORY_BANK MemoryBank { get; set; }
            public uint ByteOffset { get; set; }
            public uint ByteCount { get; set; }
        }

        public class WriteAccessParams
        {
            public uint AccessPassword { get; set; }
            public MEMORY_BANK MemoryBank { get; set; }
            public uint ByteOffset { get; set; }
            public byte[] WriteData { get; set; }
            public uint WriteDataLength { get; set; }
        }

        public class WriteSpecificFieldAccessParams
        {
            public uint AccessPassword { get; set; }
            public byte[] WriteData { get; set; }
            public uint WriteDataLength { get; set; }
        }

        /// <summary>Lock privileges per memory area; the area properties give the index into LockPrivilege.</summary>
        public class LockAccessParams
        {
            public uint AccessPassword { get; set; }
            public LOCK_PRIVILEGE[] LockPrivilege { get; set; } = new LOCK_PRIVILEGE[5];
            public int TIDMemory { get { return 0; } }
            public int UserMemory { get { return 1; } }
            public int EPCMemory { get { return 2; } }
            public int AccessPasswordMemory { get { return 3; } }
            public int KillPasswordMemory { get { return 4; } }
        }

        public class KillAccessParams
        {
        }

        public class Sequence
        {
            public class Operation
            {
                public ACCESS_OPERATION_CODE AccessOperationCode { get; set; }
                public ReadAccessParams ReadAccessParams { get; set; } = new ReadAccessParams();
            }
        }

        /// <summary>Access operations run on every tag an inventory reads.</summary>
        public class OperationSequenceImpl
        {
            private readonly RFIDReader reader;
            private readonly List<Sequence.Operation> operations = new List<Sequence.Operation>();

            internal OperationSequenceImpl(RFIDReader reader)
            {
                this.reader = reader;
            }

            public int Length { get { return operations.Count; } }

            public void Add(Sequence.Operation operation)
            {
                operations.Add(operation);
            }

            public void DeleteAll()
            {
                operations.Clear();
            }

            /// <summary>Inventories the field and reports each tag once per read operation, with the bank read.</summary>
            public void PerformSequence(AccessFilter accessFilter, TriggerInfo triggerInfo, AntennaInfo antennaInfo)
            {
                reader.CheckConnected();
                reader.Events.RaiseStatus(Events.STATUS_EVENT_TYPE.ACCESS_START_EVENT);
                foreach (TagData tag in reader.ReadField(antennaInfo, null))
                {
                    foreach (Sequence.Operation operation in operations)
                    {
                        reader.Actions.Report(reader.Actions.TagAccess.ReadWait(tag.TagID, operation.ReadAccessParams, antennaInfo));
                    }
                }
            }

            public void StopSequence()
            {
                reader.CheckConnected();
                reader.Events.RaiseStatus(Events.STATUS_EVENT_TYPE.ACCESS_STOP_EVENT);
            }
        }

        /// <summary>EAS scan of NXP tags: the stand-in's tags carry no EAS bit, so no alarm is raised.</summary>
        public class NXPImpl
        {
            private readonly RFIDReader reader;

            internal NXPImpl(RFIDReader reader)
            {
                this.reader = reader;
            }

            /// <summary>
            /// Does nothing but check the connection; the library starts an EAS scan on the reader.
            /// </summary>
            public void PerformEASScan(TriggerInfo triggerInfo, AntennaInfo antennaInfo)
            {
                reader.CheckConnected();
            }
        }
    }

    /// <summary>One tag as read by the reader.</summary>
    public sealed class TagData
    {
        private readonly Dictionary<MEMORY_BANK, string> memory = new Dictionary<MEMORY_BANK, string>();

        public string TagID { get; set; }
        public ushort AntennaID { get; set; }
        public ushort ChannelIndex { get; set; }
        public ushort CRC { get; set; }
        public ushort PC { get; set; }
        public sbyte PeakRSSI { get; set; }
        public short PhaseInfo { get; set; }
        public ushort TagSeenCount { get; set; }
        public MEMORY_BANK MemoryBank { get; set; }
        public string MemoryBankData { get; set; }
        public ACCESS_OPERATION_STATUS OpStatus { get; set; }
        public TAG_EVENT TagEvent { get; set; }
        public SeenTime SeenTime { get; set; } = new SeenTime();
        public TagZoneInfo TagZoneInfo { get; set; }

        /// <summary>Contents of a memory bank as hex; the EPC bank holds the CRC and PC words, then the tag ID.</summary>
        internal string Memory(MEMORY_BANK bank)
        {
            if (bank == MEMORY_BANK.MEMORY_BANK_EPC)
            {
                return CRC.ToString("X4") + PC.ToString("X4") + (TagID ?? "");
            }
            string data;
            return memory.TryGetValue(bank, out data) ? data : (MemoryBank == bank && MemoryBankData != null ? MemoryBankData : "");
        }

        internal void SetMemory(MEMORY_BANK bank, string data)
        {
            if (bank == MEMORY_BANK.MEMORY_BANK_EPC)
            {
                CRC = Convert.ToUInt16(data.Substring(0, 4), 16);
                PC = Convert.ToUInt16(data.Substring(4, 4), 16);
                TagID = data.Substring(8);
            }
            else
            {
                memory[bank] = data;
            }
        }

        /// <summary>A copy of this tag as reported now.</summary>
        internal TagData Seen()
        {
            TagData copy = (TagData)MemberwiseClone();
            DateTime now = DateTime.UtcNow;
            copy.SeenTime = new SeenTime { UTCTime = new UTCTimeInfo { FirstSeenTimeStamp = now, LastSeenTimeStamp = now } };
            copy.TagSeenCount = Math.Max((ushort)1, TagSeenCount);
            return copy;
        }

        internal static string Hex(byte[] data, uint length)
        {
            return data == null ? "" : BitConverter.ToString(data, 0, Math.Min(data.Length, (int)length)).Replace("-", "");
        }
    }

    public class SeenTime
    {
        public UTCTimeInfo UTCTime { get; set; } = new UTCTimeInfo();
    }

    public class UTCTimeInfo
    {
        public DateTime FirstSeenTimeStamp { get; set; }
        public DateTime LastSeenTimeStamp { get; set; }
    }

    public class TagZoneInfo
    {
        public ushort ZoneID { get; set; }
    }

    public class AccessOperationResult { }
    public class AntennaPortInfo { }
    public class LocationInfo { }
    public class AccessFilter { }
    public class RFSurvey { }
    public class RFSurveyData { }
    public class TagLocationing { }
    public class BrandIDCheck { }

    /// <summary>Antennas an operation uses.</summary>
    public class AntennaInfo
    {
        public AntennaInfo(ushort[] antennaID)
        {
            AntennaID = antennaID;
        }

        public AntennaInfo(ushort[] antennaID, OPERATION_QUALIFER[] operationQualifier) : this(antennaID)
        {
        }

        public ushort[] AntennaID { get; set; }
    }

    public class PostFilter
    {
        public bool UseRSSIRangeFilter { get; set; }
        public RssiRangeFilterImpl RssiRangeFilter { get; set; } = new RssiRangeFilterImpl();
    }

    public class RssiRangeFilterImpl
    {
        public MATCH_RANGE MatchRange { get; set; }
        public sbyte PeakRSSILowerLimit { get; set; }
        public sbyte PeakRSSIUpperLimit { get; set; }
    }

    /// <summary>Pre-filters the reader keeps.</summary>
    public class PreFilters
    {
        private readonly List<PreFilter> filters = new List<PreFilter>();

        public int Length { get { return filters.Count; } }
        public PreFilter this[int index] { get { return filters[index]; } }

        public void Add(PreFilter filter)
        {
            filters.Add(filter);
        }

        public void Delete(PreFilter filter)
        {
            filters.Remove(filter);
        }

        public void DeleteAll()
        {
            filters.Clear();
        }

        public class PreFilter
        {
            public ushort AntennaID { get; set; }
            public uint BitOffset { get; set; }
            public FILTER_ACTION FilterAction { get; set; }
            public MEMORY_BANK MemoryBank { get; set; }
            public StateAwareActionParams StateAwareAction { get; set; } = new StateAwareActionParams();
            public byte[] TagPattern { get; set; }
            public uint TagPatternBitCount { get; set; }
        }

        public class StateAwareActionParams
        {
            public STATE_AWARE_ACTION Action { get; set; }
            public TARGET Target { get; set; }
        }
    }

    /// <summary>When an inventory starts, stops and reports.</summary>
    public class TriggerInfo
    {
        public StartTriggerInfo StartTrigger { get; set; } = new StartTriggerInfo();
        public StopTriggerInfo StopTrigger { get; set; } = new StopTriggerInfo();
        public ReportTriggersInfo ReportTriggers { get; set; } = new ReportTriggersInfo();
        public TagEventReportInfoImpl TagEventReportInfo { get; set; } = new TagEventReportInfoImpl();
        public bool EnableTagEventReport { get; set; }
        public uint TagReportTrigger { get; set; }
    }

    public class StartTriggerInfo
    {
        public START_TRIGGER_TYPE Type { get; set; }
        public GPITrigger GPI { get; set; } = new GPITrigger();
        public HandheldTrigger Handheld { get; set; } = new HandheldTrigger();
        public PeriodicTrigger Periodic { get; set; } = new PeriodicTrigger();
    }

    public class StopTriggerInfo
    {
        public STOP_TRIGGER_TYPE Type { get; set; }
        public uint Duration { get; set; }
        public GPITrigger GPI { get; set; } = new GPITrigger();
        public HandheldTrigger Handheld { get; set; } = new HandheldTrigger();
        public NTrigger NumAttempts { get; set; } = new NTrigger();
        public NTrigger TagObservation { get; set; } = new NTrigger();
    }

    public class GPITrigger
    {
        public int PortNumber { get; set; }
        public bool GPIEvent { get; set; }
    }

    public class HandheldTrigger
    {
        public HANDHELD_TRIGGER_EVENT_TYPE HandheldEvent { get; set; }
        public uint Timeout { get; set; }
    }

    public class PeriodicTrigger
    {
        public uint Period { get; set; }
    }

    public class NTrigger
    {
        public ushort N { get; set; }
        public uint Timeout { get; set; }
    }

    public class ReportTriggersInfo
    {
        public uint Period { get; set; }
    }

    public class TagEventReportInfoImpl
    {
        public TAG_EVENT_REPORT_TRIGGER ReportNewTagEvent { get; set; }
        public TAG_EVENT_REPORT_TRIGGER ReportTagBackToVisibilityEvent { get; set; }
        public TAG_EVENT_REPORT_TRIGGER ReportTagInvisibleEvent { get; set; }
        public TAG_MOVING_EVENT_REPORT ReportTagMovingEvent { get; set; }
        public ushort NewTagEventModeratedTimeoutMilliseconds { get; set; }
    }
}
