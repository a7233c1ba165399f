/*
 * Wraps one fixed RFID reader, reached over the network or a COM port, and holds its LLRP
 * connection, a reader-management (RM) session and UI state: tag counters, antenna views, GPIO
 * maps and temperature. Constructors run Initialize. Setup_Reader_Connection then calls Connect,
 * which copies the capabilities and builds the Events, Actions and Config models that the later
 * setup reads. Reader callbacks and named state changes pass through RaisePropertyChanged, which
 * runs side effects before it notifies subscribers. When RM is up and LLRP is down,
 * IsAutoConnectRequired and the 10-second AutoConnectTimer drive TryAutoConnect; cloud, user-app,
 * DHCP and cable-loss operations pause or trigger it through shared flags.
 */
namespace RFIDReaderTool.Common.Model
{

    using rfid.api;

    using RFIDReaderTool.Common.Interface;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;

    using ActiveRegionInfo = rfid.api.ReaderRegion.ActiveRegionInfo;
    using AntennaConfig = rfid.api.Antennas.Config;
    using AntennaRfConfig = rfid.api.Antennas.AntennaRfConfig;
    using CommunicationStandardInfo = rfid.api.ReaderRegion.CommunicationStandardInfo;
    using KillAccessParams = rfid.api.TagAccess.KillAccessParams;
    using LockAccessParams = rfid.api.TagAccess.LockAccessParams;
    using PostFilter = rfid.api.PostFilter;
    using PreFilter = rfid.api.PreFilters.PreFilter;
    using ReadAccessParams = rfid.api.TagAccess.ReadAccessParams;
    using ReaderCommunicationMode = Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode;
    using RFMode = rfid.api.Antennas.RFMode;
    using SingulationControl = rfid.api.Antennas.SingulationControl;
    using TagData = rfid.api.TagData;
    using WriteAccessParams = rfid.api.TagAccess.WriteAccessParams;
    using WriteSpecificFieldAccessParams = rfid.api.TagAccess.WriteSpecificFieldAccessParams;

    /// <summary>
    /// Serialized through ISerializable using the special constructor below. The nested GPOTrigger
    /// and FxTriggerInfo types are serializable too; FxTriggerInfo skips its live trigger object.
    /// </summary>
    [Serializable]
    public class FxReader : RFIDReaderEx, ISerializable, INotifyPropertyChanged, IReader
    {
        /// <summary>
        /// Taken only by AddTag while it updates the queue, the unique-ID set, the counters and the
        /// metrics row. Tags, ClearTags and the counter getters read or reset the same data without
        /// taking it.
        /// </summary>
        private readonly Object _lock = new Object();

        // Defines the max number of TagData responses to save in memory.
        // After this maximum number of tags is reached, the old tags are dequeued and discarded as new ones are added
        int MAX_TAGS = Globals.Settings.maxTagHistoryPerReader;

        /// <summary>
        /// API reader type passed to ReaderManagement.Login. It is READER_TYPE_FX unless a path
        /// sets READER_TYPE_RE. Setup_Reader_Connection derives it again from ReaderType after
        /// every successful connection. Login reads it to skip auto-connect arming and the
        /// system-info fetch for the RE type.
        /// </summary>
        READER_TYPE aPIreaderType;
        /// <summary>
        /// Start of the current inventory run, set by the inventory/access start status event and
        /// by ClearTags. ReadRate divides by the time since this start, and the stop paths add the
        /// elapsed span to totalReadTime.
        /// </summary>
        DateTime InventoryStartTime;
        /// <summary>
        /// Maps a numeric country code to display text. InitializeCountryCodes builds it on the
        /// first read of CountryCode.
        /// </summary>
        Dictionary<int, string> countryCodes;
        /// <summary>
        /// Snapshot of the reader's capabilities, replaced by GetReaderCaps on every Connect and
        /// exposed as ReaderCapabilities. It stays null until the first Connect gets past
        /// base.Connect. CreateRfModeTable, InitializeTransmitPowerLevelValueStrings, Firmware and
        /// CountryCode read this copy rather than the device.
        /// </summary>
        IReaderCapabilities readerCapabilities;
        /// <summary>
        /// Models over the raw reader, created in Connect and exposed by Events, Actions and
        /// Config. They are rebuilt on each Connect because AutoConnect can replace the reader
        /// object. They are null before the first successful base connection.
        /// </summary>
        IEvents events;
        IActions actions;
        IConfig config;
        /// <summary>
        /// Cached RM system information, fetched once by the first successful non-RE Login.
        /// SerialNumber and firmwareVersion fall back to it; GetSystemInfo bypasses it.
        /// </summary>
        SystemInfo systemInfo;
        /// <summary>
        /// True while gpoResetTimer_Tick drives the GPOs low, so the SetGPOValue calls it makes do
        /// not start the reset timer again.
        /// </summary>
        bool gpoIsResetting;
        /// <summary>
        /// Set by SetDHCPConfig before the change is sent. While it is true, the disconnection
        /// handler skips its ping-and-reconnect path, drops the RM state and raises
        /// DHCPSTatusChange.
        /// </summary>
        bool isDHCPChangeCommandInProgress;
        /// <summary>
        /// Cleared at each login attempt. Login returns true whenever this is set, even if the
        /// login itself failed.
        /// </summary>
        bool readerNotReachable;
        /// <summary>
        /// User enable flag. IsEnabled and IsEnabledWithRM combine it with the update state and the
        /// connection state.
        /// </summary>
        bool _enabled;
        bool isToggleChecked;
        /// <summary>
        /// Counts every read since ClearTags, repeats of the same tag included. AddTag increments
        /// it, and it is the numerator of ReadRate.
        /// </summary>
        uint _readsCount;
        /// <summary>
        /// Last read rate computed while running. It is returned when the rate cannot be computed
        /// or when no read time has been accumulated.
        /// </summary>
        uint _lastReadRate;
        /// <summary>
        /// Highest PeakRSSI seen since ClearTags. -128 is the sbyte minimum, so any reading above
        /// it replaces the start value.
        /// </summary>
        sbyte _rssi = -128;
        /// <summary>
        /// Per-antenna read counts for antenna IDs 1 to 8, exposed as a01 to a08. AddTag counts
        /// reads from other IDs only in the metrics table, and only when a column for them exists.
        /// </summary>
        uint _a01;
        uint _a02;
        uint _a03;
        uint _a04;
        uint _a05;
        uint _a06;
        uint _a07;
        uint _a08;
        /// <summary>
        /// When true, InventoryStart attaches an RSSI range post filter built from RssiLowerValue
        /// and RssiUperValue.
        /// </summary>
        bool _filterRssi;
        /// <summary>
        /// Upper RSSI limit for that filter, default -20. InventoryStart casts it to sbyte, so it
        /// must stay within -128 to 127 to keep its meaning.
        /// </summary>
        int _rssiUperValue = -20;
        /// <summary>
        /// Lower RSSI limit for the post filter, default -100, cast to sbyte the same way as the
        /// upper limit.
        /// </summary>
        int _rssiLowerValue = -100;
        /// <summary>
        /// Backing field for IsValidForFirmwareUpdate. It starts true.
        /// </summary>
        bool isValidForFirmwareUpdate = true;

        /// <summary>
        /// Replaced with an empty dictionary on every Connect, so values stored here do not survive
        /// a reconnection.
        /// </summary>
        public Dictionary<string, object> ReaderSettings { get; set; }

        #region Properties
        public int MemoryBank { get; set; }

        /// <summary>
        /// Last FxConnect settings read by GetFxConnectConfig or written by SetFxConnectConfig.
        /// Initialize seeds an empty instance.
        /// </summary>
        public FxConnect FxConnect { get; set; }

        /// <summary>
        /// Last serial-port settings read or written through GetSerialPortConfig and
        /// SetSerialPortConfig.
        /// </summary>
        public SerialPortConfig SerialPortConfig { get; set; }

        /// <summary>
        /// Last Bluetooth settings read or written through GetBluetoothInfo and SetBluetoothInfo.
        /// </summary>
        public BluetoothInfo BluetoothInfo { get; set; }

        /// <summary>
        /// Last wireless parameters read by GetWirelessConfiguredParams or applied by
        /// ConnectWireless.
        /// </summary>
        public WirelessConfiguredParams WireLessConfiguredParams { get; set; }

        /// <summary>
        /// Replaced by ActivateOnline with the server type, URL and install choice of the last
        /// online activation.
        /// </summary>
        public LicenseInformation LicenseInformation { get; set; }

        /// <summary>
        /// Set by the enroll branch of EnrollorDisenrollCloud to the auto-connect choice sent to
        /// the reader.
        /// </summary>
        public bool AutoConnectToCloud { get; set; }

        /// <summary>
        /// While true, a successful FX Login does not mark RM as connected and does not arm
        /// auto-connect. Connect clears it.
        /// </summary>
        public bool SetRegionInProgress { get; set; }

        /// <summary>
        /// Follows the global inventory flag, not this reader's IsInventoryRunning.
        /// </summary>
        public bool EnableConnectedAntennas
        {
            get
            {
                return !Globals.IsInventoryRunning;
            }
        }

        /// <summary>
        /// Antenna count. Each Connect sets it to NumAntennaSupported from the capabilities, and
        /// the first successful non-RE Login sets it to NumPhysicalAntennas from system info;
        /// whichever ran last wins.
        /// </summary>
        public uint AvailableAntennaCount { get; set; }

        public ReaderCommunicationMode CommunicationMode { get; set; }

        public AARAntennaBeamSequence aarAntennaBeamSequence { get { return base.aarAntennaBeamSequence; } set { base.aarAntennaBeamSequence = value; } }

        public string BatchModeImg { get; set; }

        public string DeviceType { get; set; }

        public bool isAARDevice { get { return base.isAARDevice; } }

        public ReaderConfig readerConfig { get { return base.readerConfig; } set { base.readerConfig = value; } }

        public bool IsBluckUpdate { get; set; }

        public string ComInterface { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Backed by the base inventoryInProgress flag. The setter also notifies the two
        /// firmware-update properties, because both read this flag.
        /// </summary>
        public bool IsInventoryRunning
        {
            get
            {
                return inventoryInProgress;
            }
            set
            {
                inventoryInProgress = value;
                RaisePropertyChanged("IsInventoryRunning");
                RaisePropertyChanged("IsAvailableForFirmwareUpdate");
                RaisePropertyChanged("IsSelectedForFirmwareUpdate");
            }
        }

        public ReaderManagement ReaderManagement
        {
            get
            {
                return base.ReaderManagement;
            }
            set
            {
                base.ReaderManagement = value;
            }
        }

        /// <summary>
        /// The setter notifies LOGIN or LOGOUT instead of its own name. RaisePropertyChanged has no
        /// case for those names, so they only reach PropertyChanged subscribers.
        /// </summary>
        public bool IsRMConnected
        {
            get
            {
                return isRMConnected;
            }
            set
            {
                isRMConnected = value;
                if (IsRMConnected)
                {
                    RaisePropertyChanged("LOGIN");
                    return;
                }
                RaisePropertyChanged("LOGOUT");
            }
        }

        /// <summary>
        /// Read by InventoryStart through its backing field when it decides whether to build the
        /// post filter.
        /// </summary>
        public bool FilterRssi
        {
            get
            {
                return _filterRssi;
            }
            set
            {
                SetProperty(ref _filterRssi, value);
            }
        }

        public int RssiUperValue
        {
            get
            {
                return _rssiUperValue;
            }
            set
            {
                SetProperty(ref _rssiUperValue, value);
            }
        }

        public int RssiLowerValue
        {
            get
            {
                return _rssiLowerValue;
            }
            set
            {
                SetProperty(ref _rssiLowerValue, value);
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Builds an FX reader with no host. Initialize supplies the runtime state.
        /// </summary>
        public FxReader()
        {
            Globals.Log("Create object FxReader()");
            aPIreaderType = READER_TYPE.READER_TYPE_FX;
            Initialize();
        }

        /// <summary>
        /// Deserialization restores only what the base constructor reads; the reader is named by its
        /// host name, as a found one is. Initialize rebuilds the runtime state: queues, antenna maps
        /// and dispatcher timers.
        /// </summary>
        public FxReader(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            Globals.Log("Create object FxReader(SerializationInfo info, StreamingContext ctxt)");
            ReaderName = HostName;
            Initialize();
        }

        /// <summary>
        /// Serial-port reader. CommunicationMode SERIAL is set here, and Initialize runs last.
        /// </summary>
        public FxReader(string comport, SUPPORTED_BAUDRATE baudrate) : base(comport, baudrate)
        {
            ReaderType = READERTYPE.RE;
            aPIreaderType = READER_TYPE.READER_TYPE_RE;
            CommunicationMode = ReaderCommunicationMode.SERIAL;
            Globals.Log("Create object FxReader(SerializationInfo info, StreamingContext ctxt)");
            Initialize();
        }

        /// <summary>
        /// Network reader from a host name and an IP. ReaderName is left unset here, unlike in the
        /// deserialization and discovery constructors.
        /// </summary>
        public FxReader(string hostName, string ipAddress) : base(hostName, ipAddress)
        {
            Globals.Log("Create object FxReader(String hostName, String ipAddress)");
            CommunicationMode = ReaderCommunicationMode.ETHERNET;
            aPIreaderType = READER_TYPE.READER_TYPE_FX;
            Initialize();
        }

        /// <summary>
        /// The base constructor receives the discovery settings and sets the base discoveryResult
        /// field. That field is copied here to the out parameter.
        /// </summary>
        public FxReader(string hostName, uint llrpPort, uint t, bool resolveHostnames, int discoveryPort, string endPointReferenceAddress, out bool discoveryResult)
            : base(hostName, llrpPort, t, resolveHostnames, discoveryPort, endPointReferenceAddress)
        {
            Globals.Log("Create object FxReader(String hostName, uint llrpPort, uint t, bool resolveHostnames, int discoveryPort, string endPointReferenceAddress, out bool discoveryResult)");
            discoveryResult = this.discoveryResult;
            aPIreaderType = READER_TYPE.READER_TYPE_FX;
            CommunicationMode = ReaderCommunicationMode.ETHERNET;
            // The reader is named by its host name (a manual connect takes Name as the host to
            // reach); its device description's name stays its FriendlyName.
            ReaderName = HostName;
            Initialize();
        }

        /// <summary>
        /// Shared by every constructor and run after any constructor-specific assignments, so
        /// ReaderType and aPIreaderType always leave the constructor as FX. It builds empty tag
        /// storage and antenna maps, rereads the tag history limit from settings, creates the GPO
        /// reset timer and the 10-second auto-connect timer, and creates fresh empty management
        /// config objects.
        /// </summary>
        private void Initialize()
        {
            IsEnabled = true;
            PreviouslyUpdated = false;
            ReaderType = READERTYPE.FX;
            aPIreaderType = READER_TYPE.READER_TYPE_FX;
            _tagTable = new Queue<TagData>();
            _uniqueTagsTable = new HashSet<string>();
            _rssi = -128;
            AntennaXRef = new Dictionary<ushort, ushort>();
            AntennaReads = new Dictionary<ushort, int>();
            MAX_TAGS = Globals.Settings.maxTagHistoryPerReader;

            // A DispatcherTimer ticks on the dispatcher of the thread that creates it. A
            // constructor run on the UI thread therefore gets its GPO resets on the UI thread.
            gpoResetTimer = new DispatcherTimer();
            gpoResetTimer.Tick += gpoResetTimer_Tick;
            // GPOResetDuration is still 0 here. SetGPOValue sets the interval again from the
            // current duration each time it starts the timer.
            gpoResetTimer.Interval = new TimeSpan(0, 0, 0, GPOResetDuration);
            GPOTriggers = new List<GPOTrigger>();

            AutoConnectTimer = new DispatcherTimer();
            AutoConnectTimer.Tick += AutoConnectTimer_Tick;
            // Not started here. Login, the disconnection handler, SetCableLossCompensation and the
            // user-app methods start it; a successful TryAutoConnect, Disconnect, Logout and
            // Restart stop it.
            AutoConnectTimer.Interval = new TimeSpan(0, 0, 0, 10);

            FxConnect = new FxConnect();
            SerialPortConfig = new SerialPortConfig();
            BluetoothInfo = new BluetoothInfo();
            WireLessConfiguredParams = new WirelessConfiguredParams();
            LicenseInformation = new LicenseInformation();
        }

        /// <summary>
        /// Connects to the reader and initializes events, antennas and GPIO
        /// </summary>
        public bool Setup_Reader_Connection()
        {
            // Connects if needed, sets the event notifications and handlers, then builds the RF
            // mode table, power strings, antenna views and GPIO maps from the new connection. It
            // returns the connection state, or false with LastErrorMessage set on any exception.
            try
            {
                Globals.Log("Connecting to Reader: " + HostName);
                // An existing LLRP connection is reused; Connect runs only when there is none.
                bool isConnected = IsConnected || Connect();
                if (isConnected)
                {
                    // Read events carry no tag data. The notifications enabled here include the
                    // antenna, GPI, inventory/access start and stop, and disconnection events that
                    // the STATUS_NOTIFY case of RaisePropertyChanged acts on.
                    Events.AttachTagDataWithReadEvent = false;
                    Events.NotifyGPIEvent = true;
                    Events.NotifyBufferFullEvent = true;
                    Events.NotifyBufferFullWarningEvent = true;
                    Events.NotifyReaderDisconnectEvent = true;
                    Events.NotifyReaderExceptionEvent = true;
                    Events.NotifyAccessStartEvent = true;
                    Events.NotifyAccessStopEvent = true;
                    Events.NotifyInventoryStartEvent = true;
                    Events.NotifyInventoryStopEvent = true;
                    Events.NotifyAntennaEvent = true;

                    // Each successful setup discards the earlier GPO rules and trigger settings.
                    GPOTriggers = new List<GPOTrigger>();
                    triggerInfo = new TriggerInfo();

                    // Reader callbacks are forwarded to RaisePropertyChanged as READ_NOTIFY and
                    // STATUS_NOTIFY.
                    reader.Events.ReadNotify += Events_ReadNotify;
                    reader.Events.StatusNotify += Events_StatusNotify;

                    // Order matters. The RF mode table and power strings come from the capability
                    // snapshot. InitializeAntennasString must run before
                    // InitializeFxReaderAntennas and RefreshAdvancedAntennas parse AntennasString,
                    // and InitializeFxReaderAntennas also rebuilds the metrics table.
                    CreateRfModeTable();
                    InitializeTransmitPowerLevelValueStrings();
                    InitializeAntennasString();
                    InitializeFxReaderAntennas();
                    RefreshAdvancedAntennas();
                    InitializeGPI();
                    InitializeGPO();

                    // Cable loss is read from the reader only when the first advanced antenna
                    // already has a value. GetCableLossCompensation needs a non-blank Password to
                    // log in.
                    if (FxReaderAdvancedAntennas.Count > 0 && FxReaderAdvancedAntennas[0].CableLoss.HasValue)
                    {
                        GetCableLossCompensation();
                    }

                    // RE maps to the RE API type and a serial link; FX maps to the FX API type and
                    // Ethernet.
                    if (ReaderType == READERTYPE.FX || ReaderType == READERTYPE.RE)
                    {
                        aPIreaderType = ReaderType == READERTYPE.RE ? READER_TYPE.READER_TYPE_RE : READER_TYPE.READER_TYPE_FX;
                        if (ReaderType == READERTYPE.FX)
                        {
                            CommunicationMode = ReaderCommunicationMode.ETHERNET;
                        }
                        else
                        {
                            CommunicationMode = ReaderCommunicationMode.SERIAL;
                        }
                    }

                    // AUTO_CONNECT is raised for connections made by the timer. It resets
                    // triggers, pre-filters and tag storage settings. READER_CONNECT adds the
                    // reader to Globals.ConnectedReaders and notifies; Connect has already raised
                    // it once on success.
                    if (IsAutoConnectRequired)
                    {
                        RaisePropertyChanged("AUTO_CONNECT");
                    }
                    else
                    {
                        RaisePropertyChanged("READER_CONNECT");
                    }
                }
                else if (LastRFIDResult != RFIDResults.RFID_API_SUCCESS && LastOperationFailureException != null)
                {
                    // Reached only when Connect recorded both a non-success result and the
                    // exception. Only its OperationFailureException path records both, so only
                    // that kind of failure is logged here.
                    LastErrorMessage = LastRFIDResult.ToString();
                    Globals.Log("Connecting to Reader - Error: " + LastErrorMessage);
                }
                return isConnected;
            }
            catch (OperationFailureException ofEx)
            {
                // Exceptions thrown after Connect, while events, antennas or GPIO are being set
                // up, end in these handlers with false and a message in LastErrorMessage. Nothing
                // here closes the LLRP connection.
                LastErrorMessage = ofEx.Result.ToString();
                Globals.Log("FxReader.Setup_Reader_Connection - OperationFailureException:" + ofEx.Message);
                return false;
            }
            catch (InvalidUsageException Iex)
            {
                LastErrorMessage = Iex.Info;
                Globals.Log("FxReader.Setup_Reader_Connection - InvalidUsageException:" + Iex.Message);
                return false;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Globals.Log("FxReader.Setup_Reader_Connection - Exception:" + e.Message);
                return false;
            }
        }

        #endregion Constructors

        #region RFID Reader Interface

        /// <summary>
        /// Resets the error fields so callers see only this attempt's failure. It then connects
        /// through AutoConnect or base.Connect, copies the capabilities, builds the models and, if
        /// connected, sets the UI state and raises READER_CONNECT. Failures return false, and only
        /// OperationFailureException and InvalidUsageException set LastErrorMessage.
        /// </summary>
        public bool Connect()
        {
            /* Initialize the state of the object */
            LastOperationFailureException = null;
            LastErrorMessage = String.Empty;
            LastRFIDResult = RFIDResults.RFID_API_SUCCESS;
            SetRegionInProgress = false;
            // Nine stop-trigger flags, the same length as AntennaEnableForReads.
            antennaStopTriggerActive = new bool[9];

            try
            {
                base.HostName = HostName;
                // IsAutoConnectRequired is set when RM is logged in but LLRP is down. That path
                // builds a new reader object first.
                if (IsAutoConnectRequired)
                {
                    AutoConnect();
                }
                else
                {
                    base.Connect();
                }
                
                // Capabilities are copied before the models are built. GetReaderCaps reads them
                // from the device through the reader.
                GetReaderCaps();

                // Recreated on each connect so they wrap the current reader object, which
                // AutoConnect may have replaced.
                events = new FxEventsModel(reader, HostName, DisplayedHostName);
                actions = new FxActionsModel(reader);
                config = new FxConfigModel(reader);
                this.ReaderSettings = new Dictionary<string, object>();
                
                // Must exist before RefreshTemperature is set below, because that setter reads
                // triggerInfo's start and stop trigger types.
                triggerInfo = new TriggerInfo();
                updateReaderModel();
                // updateReaderModel belongs to the base class. If Model is still empty after one
                // call, it runs again and the base readerModelName text becomes the model.
                if (this.Model == "")
                {
                    updateReaderModel();
                    this.Model = readerModelName.ToString();
                }
                if (IsConnected)
                {
                    // Temperature refresh is set to false on every connection. The setter stops
                    // the polling thread when its trigger and inventory conditions allow, and the
                    // icon is reset to gray.
                    EnableToggle = true;
                    IsEnabled = true;
                    IsDataDisplayed = true;
                    RefreshTemperature = false;
                    TemperatureImagePath = "/Assets/tempGray.png";
                    CreateRfModeTable();
                    // READER_CONNECT adds the reader to Globals.ConnectedReaders on the UI
                    // dispatcher.
                    RaisePropertyChanged("READER_CONNECT");

                }
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("FxReader.Connect - exception: " + ex.Result + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                LastErrorMessage = ex.StatusDescription;
                LastRFIDResult = ex.Result;

                return false;
            }
            catch (InvalidUsageException ex)
            {
                Globals.Log("FxReader.Connect - Invalid Usage Exception: " + ex.VendorMessage);
                LastErrorMessage = ex.Message;
                LastRFIDResult = RFIDResults.RFID_API_UNKNOWN_ERROR;
                return false;
            }
            catch (Exception ex)
            {
                // Other exceptions return false without a new LastErrorMessage, which Connect
                // cleared at its start.
                Globals.Log("FxReader.Connect - Exception: " + ex.Message);
                return false;
            }
            return IsConnected;
        }

        /// <summary>
        /// Returns true or throws. It first replaces the reader object with a new RFIDReader for
        /// HostName and connects it. If that fails at any step, base.Connect is tried once more on
        /// whatever reader is now set, and a second failure is rethrown to Connect's handlers.
        /// </summary>
        private bool AutoConnect()
        {
            bool connect = false;
            try
            {
                reader = new RFIDReader(HostName, 0, 0);
                base.Connect();
                connect = true;
            }
            catch 
            {
                try
                {
                    base.Connect();
                    connect = true;
                }
                catch (OperationFailureException ofEx)
                {
                    throw ofEx;
                }
                catch (InvalidUsageException Iex)
                {
                    throw Iex;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            return connect;

        }

        /// <summary>
        /// Use for Reader Connection retrieval of Reader specific capabilities
        /// </summary>
        private void GetReaderCaps()
        {
            // Copies each capability into a new ReaderCapabilitiesModel, so later reads use this
            // snapshot instead of querying the reader. The antenna count and the base firmware
            // version are taken from it at the same time.
            readerCapabilities = new ReaderCapabilitiesModel();
            readerCapabilities.IsBlockEraseSupported = reader.ReaderCapabilities.IsBlockEraseSupported;

            readerCapabilities.IsBlockPermalockSupported = reader.ReaderCapabilities.IsBlockWriteSupported;
            readerCapabilities.IsFujitsuCommandSupported = reader.ReaderCapabilities.IsFujitsuCommandSupported;

            readerCapabilities.IsHoppingEnabled = reader.ReaderCapabilities.IsHoppingEnabled;

            readerCapabilities.IsImpinjCommandSupported = reader.ReaderCapabilities.IsImpinjCommandSupported;

            readerCapabilities.IsNXPCommandSupported = reader.ReaderCapabilities.IsNXPCommandSupported;

            readerCapabilities.IsPeriodicTagReportsSupported = reader.ReaderCapabilities.IsPeriodicTagReportsSupported;

            readerCapabilities.IsRadioPowerControlSupported = reader.ReaderCapabilities.IsRadioPowerControlSupported;
            readerCapabilities.IsRadioTransmitDelaySupported = reader.ReaderCapabilities.IsRadioTransmitDelaySupported;
            readerCapabilities.IsRecommissionSupported = reader.ReaderCapabilities.IsRecommissionSupported;
            readerCapabilities.IsRssiFilterSupported = reader.ReaderCapabilities.IsRssiFilterSupported;
            readerCapabilities.IsSledBatteryStatusSupported = reader.ReaderCapabilities.IsSledBatteryStatusSupported;
            readerCapabilities.IsTagEventReportingSupported = reader.ReaderCapabilities.IsTagEventReportingSupported;
            readerCapabilities.IsTagInventoryStateAwareSingulationSupported = reader.ReaderCapabilities.IsTagInventoryStateAwareSingulationSupported;
            readerCapabilities.IsTagLocationingSupported = reader.ReaderCapabilities.IsTagLocationingSupported;

            readerCapabilities.IsTagMovingStationarySupported = reader.ReaderCapabilities.IsTagMovingStationarySupported;
            readerCapabilities.IsTagPhaseReportingSupported = reader.ReaderCapabilities.IsTagPhaseReportingSupported;

            readerCapabilities.IsUTCClockSupported = reader.ReaderCapabilities.IsUTCClockSupported;

            readerCapabilities.IsWriteUMISupported = reader.ReaderCapabilities.IsWriteUMISupported;

            readerCapabilities.IsZoneSuppported = reader.ReaderCapabilities.IsZoneSuppported;

            readerCapabilities.MaxNumOperationsInAccessSequence = reader.ReaderCapabilities.MaxNumOperationsInAccessSequence;

            readerCapabilities.MaxNumPreFilters = reader.ReaderCapabilities.MaxNumPreFilters;

            readerCapabilities.ModelName = reader.ReaderCapabilities.ModelName;

            readerCapabilities.NumAntennaSupported = reader.ReaderCapabilities.NumAntennaSupported;

            // Also feeds AvailableAntennaCount. Login may later replace it with the physical
            // antenna count.
            AvailableAntennaCount = (uint)readerCapabilities.NumAntennaSupported;

            readerCapabilities.NumGPIPorts = reader.ReaderCapabilities.NumGPIPorts;

            readerCapabilities.NumGPOPorts = reader.ReaderCapabilities.NumGPOPorts;

            readerCapabilities.ReaderID = reader.ReaderCapabilities.ReaderID;

            readerCapabilities.ReceiveSensitivityValues = reader.ReaderCapabilities.ReceiveSensitivityValues;

            readerCapabilities.RFModes = reader.ReaderCapabilities.RFModes;

            readerCapabilities.TransmitPowerLevelValues = reader.ReaderCapabilities.TransmitPowerLevelValues;

            readerCapabilities.Versions = reader.ReaderCapabilities.Versions;

            readerCapabilities.CommunicationStandard = reader.ReaderCapabilities.CommunicationStandard;

            readerCapabilities.CountryCode = reader.ReaderCapabilities.CountryCode;

            readerCapabilities.DutyCycleValues = reader.ReaderCapabilities.DutyCycleValues;

            readerCapabilities.FirwareVersion = reader.ReaderCapabilities.FirwareVersion;
            // Assigns through this class's firmwareVersion property, whose setter writes the base
            // field.
            firmwareVersion = readerCapabilities.FirwareVersion;

            readerCapabilities.FixedFreqValues = reader.ReaderCapabilities.FixedFreqValues;

            readerCapabilities.FrequencyHopInfo = reader.ReaderCapabilities.FrequencyHopInfo;

            readerCapabilities.IsAntennaRFConfigSupported = reader.ReaderCapabilities.IsAntennaRFConfigSupported;

        }

        public void PullTrigger()
        {
        }

        public void ReleaseTrigger()
        {
        }

        /// <summary>
        /// Tears down in order: clears the errors, ends temperature polling and disables
        /// auto-connect. It then marks RM as disconnected, which raises LOGOUT, raises
        /// READER_DISCONNECT to remove the reader from Globals.ConnectedReaders, and closes the
        /// links. Errors are recorded or logged, never thrown.
        /// </summary>
        public void Disconnect()
        {
            /* Initialize the state of the object */
            LastOperationFailureException = null;
            LastErrorMessage = String.Empty;
            LastRFIDResult = RFIDResults.RFID_API_SUCCESS;

            /*Stop the temperature thread when Reader is disconnected manually*/
            gettempShoulddRun = false;
            // Clearing gettempShoulddRun ends the polling loop at its next check. Abort ends the
            // thread without waiting out its 25-second sleep.
            if (thread != null)
            {
                thread.Abort();
            }

            //Stop AutoConnect thread

            IsAutoConnectRequired = false;
            // IsAutoConnectRequired was cleared just before, so a tick already queued finds
            // nothing to do in TryAutoConnect.
            AutoConnectTimer.Stop();

            try
            {
                IsRMConnected = false;
                RaisePropertyChanged("READER_DISCONNECT");

                // For RE readers the RM object is disposed and set to null. Until a new
                // ReaderManagement is assigned, Login returns false and the other RM methods fail.
                if (readerType == READERTYPE.RE)
                {
                    base.Disconnect();
                    ReaderManagement.Dispose();
                    ReaderManagement = null;
                }
                else
                {
                    if (IsRMConnected)
                    {
                        IsAutoConnectRequired = false;
                        Logout();
                    }
                    base.Disconnect();
                }
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("FxReader.Disconnect - OperationFailureException: " + ex.Result + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                LastErrorMessage = ex.StatusDescription;
                LastRFIDResult = ex.Result;
            }
            catch (Exception e)
            {
                Globals.Log("FxReader.Disconnect - Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Runs the base reconnection. If it succeeds, the RF mode table, antenna views and GPIO
        /// maps are rebuilt from the existing capability snapshot, since GetReaderCaps is not
        /// called again, and READER_CONNECT is raised.
        /// </summary>
        public void Reconnect()
        {
            /* Initialize the state of the object */
            LastOperationFailureException = null;
            LastErrorMessage = String.Empty;
            LastRFIDResult = RFIDResults.RFID_API_SUCCESS;

            try
            {
                base.Reconnect();
                if (IsConnected)
                {
                    IsEnabled = true;
                    IsDataDisplayed = true;
                    CreateRfModeTable();
                    RefreshAntennas();
                    RefreshAdvancedAntennas();
                    InitializeGPI();
                    InitializeGPO();

                    // Any IP text starting with "com" in any case takes the serial path. This test is
                    // used throughout the class.
                    if (IP.ToLower().StartsWith("com"))
                    {
                        // Serial readers take their serial number from the capability snapshot's
                        // reader ID.
                        serialNumber = ReaderCapabilities.ReaderID.ID;
                    }
                    RaisePropertyChanged("READER_CONNECT");

                }
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("FxReader.Reconnect - exception: " + ex.Result + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                LastErrorMessage = ex.StatusDescription;
                LastRFIDResult = ex.Result;
            }
            catch (Exception e)
            {
                Globals.Log(e.Message);
            }
        }

        /// <summary>
        /// Use this function to store the configuration. 
        /// </summary>
        public bool SaveLLRP()
        {
            try
            {
                // save configuration changes
                Config.SaveLlrpConfig();
                return true;
            }
            catch (InvalidUsageException ex)
            {
                Globals.Log("FxReader.SaveLLRP - InvalidUsageException: " + ex.VendorMessage);
                LastErrorMessage = ex.Message;
                LastRFIDResult = RFIDResults.RFID_API_UNKNOWN_ERROR;
                return false;
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("FxReader.SaveLLRP - OperationFailureException: " + ex.Result + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                LastErrorMessage = ex.StatusDescription;
                LastRFIDResult = ex.Result;
                return false;
            }
            catch (Exception e)
            {
                Globals.Log("FxReader.SaveLLRP - Exception: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// This function will be useful to restart the reader, whenever users make any changes to any configuration
        /// </summary>
        public bool Restart()
        {
            // Delayed disconnect when the reader is not connected
            bool ReaderNotConnected = !IsConnected;

            // Needs a successful RM Login; without one it returns false and nothing restarts. It
            // flags the reboot for the disconnection handler and stops auto-connect before
            // returning true.
            try
            {
                if (Login() == true)
                {
                    // While this is set, the disconnection handler skips its ping-and-reconnect
                    // path and removes the reader from Globals.ConnectedReaders.
                    isRebootRequested = true;
                    ReaderManagement.Restart();
                    AutoConnectTimer.Stop();
                    // When LLRP was already down, READER_DISCONNECT is raised here after 2 seconds
                    // on a pool task. Its handler marshals the list change to the UI dispatcher.
                    if (ReaderNotConnected)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            Thread.Sleep(2000);
                            RaisePropertyChanged("READER_DISCONNECT");
                            return;
                        });
                    }
                    return true;
                }
                return false;
            }
            catch (InvalidUsageException ex)
            {
                Globals.Log("FxReader.Restart - InvalidUsageException: " + ex.VendorMessage);
                LastErrorMessage = ex.Message;
                LastRFIDResult = RFIDResults.RFID_API_UNKNOWN_ERROR;
                return false;
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("FxReader.Restart - OperationFailureException: " + ex.Result + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                LastErrorMessage = ex.VendorMessage;
                LastRFIDResult = ex.Result;
                return false;
            }
            catch (Exception e)
            {
                Globals.Log("FxReader.Restart - Exception: " + e.Message);
                return false;
            }
        }


        #region TriggerInfo methods

        public void SetTriggerInfo(TriggerInfo triggerInfo)
        {
            // Replaces the base trigger object. InventoryStart, the status handler and
            // FxTriggerInfo all read the object set here.
            this.triggerInfo = triggerInfo;
        }

        public TriggerInfo GetTriggerInfo()
        {
            return triggerInfo;
        }

        #endregion TriggerInfo methods


        #region Factory Reset Operations

        /// <summary>
        /// Reset to factory default values
        /// </summary>
        public void ResetFactoryDefaults()
        {
            // Resets and saves the configuration, then rebuilds the antenna views. SaveLLRP
            // reports failure only by returning false, and that value is not checked here.
            // Failures of the reset itself are recorded in LastErrorMessage and
            // FactoryResetProgressMessage and then rethrown.
            try
            {
                FactoryResetProgressMessage = "";
                // reset the config

                Config.ResetFactoryDefaults();

                // save configuration changes
                SaveLLRP();

                // Reinitialize Reader Model
                RefreshAntennas();
                RefreshAdvancedAntennas();
            }
            catch (InvalidUsageException ex)
            {
                Globals.Log("FxReader.ResetFactoryDefaults - InvalidUsageException: " + ex.VendorMessage);
                LastErrorMessage = ex.Message;
                FactoryResetProgressMessage = ex.Message;
                LastRFIDResult = RFIDResults.RFID_API_UNKNOWN_ERROR;
                throw ex;
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("FxReader.ResetFactoryDefaults - OperationFailureException: " + ex.Result + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                FactoryResetProgressMessage = ex.StatusDescription;
                LastErrorMessage = ex.StatusDescription;
                LastRFIDResult = ex.Result;
                throw ex;
            }
            catch (Exception e)
            {
                Globals.Log("FxReader.ResetFactoryDefaults - Exception: " + e.Message);
                FactoryResetProgressMessage = "Failed to reset!";
                throw e;
            }
        }


        /// <summary>
        /// Waits a fixed 60 seconds, then polls every 5 seconds while the reader stays connected,
        /// adding 5 per poll and stopping at 180. It returns false once the count has reached 100.
        /// A disconnect seen after 19 polls (count 95) gives true; one seen after 20 polls (count
        /// 100) gives false.
        /// </summary>
        private bool WaitForShutdown()
        {
            Globals.Log("Rebooting...");

            Thread.Sleep(60000);

            int shutdownWaitCount = 0;

            while (reader.IsConnected && shutdownWaitCount < 180)
            {
                shutdownWaitCount += 5;
                Thread.Sleep(5000);
            }

            if (shutdownWaitCount >= 100)
            {
                Globals.Log("Reader shutdown timeout exceeded");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pings IP with a 2-second timeout up to 18 times (counter 0 to 170 in steps of 10),
        /// sleeping 10 seconds after each failed attempt. A reply breaks out early with the counter
        /// below 180, which gives true. A Send that throws counts as a failed attempt.
        /// </summary>
        private bool WaitForNetwork()
        {
            Globals.Log("Waiting for network...");

            int networkWaitCountMax = 180;

            int networkWaitCount = 0;

            for (networkWaitCount = 0; networkWaitCount < networkWaitCountMax; networkWaitCount += 10)
            {
                Ping pingSender = new Ping();

                try
                {
                    if (pingSender.Send(IP, 2000).Status == IPStatus.Success)
                    {
                        break;
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    if (pingSender != null)
                    {
                        pingSender.Dispose();
                    }
                }

                Thread.Sleep(10000);
            }

            if (networkWaitCount >= networkWaitCountMax)
            {
                Globals.Log("Network response timeout exceeded");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens a TCP connection to port 5084 on IP, the port LLRP uses, up to 30 times (counter 0
        /// to 290), sleeping 10 seconds after each refusal. The first connection that opens ends
        /// the loop with true.
        /// </summary>
        private bool WaitForLLRP()
        {
            Globals.Log("Waiting for LLRP...");

            int llrpWaitCountMax = 300;

            int llrpWaitCount = 0;

            for (llrpWaitCount = 0; llrpWaitCount < llrpWaitCountMax; llrpWaitCount += 10)
            {
                TcpClient tcp = new TcpClient();

                try
                {
                    // test connection to LLRP port
                    tcp.Connect(IP, 5084);
                    tcp.Close();
                }
                catch (Exception)
                {
                    Thread.Sleep(10000);

                    continue;
                }

                // success
                break;
            }

            if (llrpWaitCount >= llrpWaitCountMax)
            {
                Globals.Log("LLRP response timeout exceeded");
                return false;
            }

            return true;
        }
        #endregion Factory Reset Operations


        #endregion RFID Reader Interface

        #region IReader Interface

        #region MANAGEMENT APIs

        #region SYSTEM
        /// <summary>
        /// Profiles 
        /// </summary>
        public Profile BuiltinProfiles
        {
            // Null unless the RM session is logged in.
            get
            {
                if (ReaderManagement != null && ReaderManagement.IsLoggedIn)
                {
                    return ReaderManagement.Profile;
                }
                return null;
            }
        }


        #region Variables

        string _currentProfileName = string.Empty;

        public string CurrentProfileName
        {
            get { return _currentProfileName; }
            set
            {
                SetProperty(ref _currentProfileName, value);
            }
        }
        #endregion Variables
        #endregion SYSTEM

        #region READER
        /// <summary>
        /// Gets Reader Name
        /// </summary>
        public string Name
        {
            get
            {
                return ReaderName;
            }
        }
        /// <summary>
        /// The property holds the Reader FriendlyName.
        /// </summary>
        public string FriendlyName
        {
            // Non-RE readers show their friendly name when it is not blank. Otherwise ReaderName
            // is shown, or HostName when ReaderName is blank. The setter also writes the first row
            // of the metrics table so it carries the new name, ignoring any error.
            get
            {
                if (readerType != READERTYPE.RE && !string.IsNullOrWhiteSpace(friendlyName))
                {
                    return friendlyName;
                }
                return (string.IsNullOrWhiteSpace(ReaderName)) ? HostName : ReaderName;
            }
            set
            {
                SetProperty(ref friendlyName, value);
                try
                {
                    if (readerMetricsTable != null)
                        if (readerMetricsTable.Rows != null)
                            if (readerMetricsTable.Rows.Count > 0)
                                readerMetricsTable.Rows[0]["FriendlyName"] = value;
                }
                catch { }
            }

        }
        /// <summary>
        /// SSI is not supported in FX Readers. Need only for Scanner.
        /// </summary>
        public int ValidSSI
        {
            get { return 1; }
        }

        /// <summary>
        /// The property indicates whether the reader was added via discovery (FX) or static (RFIDReader) entry.
        /// </summary>
        public READERTYPE ReaderType
        {
            get
            {
                return readerType;
            }
            // Sets the base field through SetProperty, so the change notifies "ReaderType" without
            // the side effects in RaisePropertyChanged.
            set
            {
                SetProperty(ref base.readerType, value);
            }
        }

        /// <summary>
        /// String containing both Name and IP when available.
        /// </summary>
        public string NameWithIP { get { return ReaderName + " (" + IP + ")"; } }

        /// <summary>
        /// The Description entered on the Device Properties screen
        /// </summary>
        public string Description
        {
            get
            {
                return readerDescription;
            }
            set
            {
                SetProperty(ref readerDescription, value);
            }
        }

        /// <summary>
        /// Returns the contents of the Configruation Name string
        /// </summary>
        string _configName = string.Empty;
        /// <summary>
        /// Falls back to FriendlyName when no name was set. Setting it sets FriendlyName too and
        /// notifies both.
        /// </summary>
        public string ConfigName
        {
            get
            {
                if (!string.IsNullOrEmpty(_configName))
                    return _configName;

                return FriendlyName;
            }
            set
            {
                this.FriendlyName = value;
                SetProperty(ref _configName, value);
                RaisePropertyChanged("FriendlyName");
            }
        }


        /// <summary>
        /// Returns the contents of the Configruation Description string
        /// </summary>
        string _configDescription = string.Empty;
        public string ConfigDescription
        {
            get
            {
                if (!string.IsNullOrEmpty(_configDescription))
                    return _configDescription;

                return string.Empty;
            }
            set
            {
                SetProperty(ref _configDescription, value);
            }
        }

        /// <summary>
        /// The host name property
        /// </summary>
        public string HostName
        {
            get
            {
                return base.HostName;
            }
            // Also sets the base discovery host name, so both names stay equal after a change
            // here.
            set
            {
                base.HostName = value;
                base.discoverHostName = value;
                RaisePropertyChanged("HostName");
            }
        }


        string displayedHostName;
        /// <summary>
        /// Passed to FxEventsModel when Connect builds the events model.
        /// </summary>
        public string DisplayedHostName
        {
            get
            {
                return displayedHostName;
            }
            set
            {
                displayedHostName = value;
                RaisePropertyChanged("DisplayedHostName");
            }
        }

        //Helper Property to get the model name
        public string modelName
        {
            get
            {
                return base.modelName;
            }
            set
            {
                base.modelName = value;
            }
        }

        //Helper Property
        public ushort[] connectedAntennas { get { return base.connectedAntennas; } }
        #endregion READER

        #region VERSION INFO

        /// <summary>
        /// Gets the Reader Name
        /// </summary>
        string readerName;
        /// <summary>
        /// Backing for Name. The deserialization and discovery constructors set it to HostName.
        /// </summary>
        public string ReaderName
        {
            get
            {
                return readerName;
            }
            set
            {
                SetProperty(ref readerName, value);
            }
        }


        private string _model = String.Empty;
        /// <summary>
        /// Gets the Model Name For Connected and Managed Devices
        /// </summary>
        public string Model
        {
            // Prefers the base model number, then the base model name, and keeps the last result
            // in _model, so an earlier value comes back when both base fields are empty. Text that
            // already contains a hyphen is returned unchanged. Text of 7 or more characters
            // holding one of the two six-character literals becomes that literal, a hyphen and
            // everything after the first six characters. The second block does the same for the
            // base prefix constants, cutting after four characters.
            get
            {
                if (!string.IsNullOrEmpty(base.modelNumber))
                    _model = base.modelNumber;
                else if (!string.IsNullOrEmpty(base.modelName))
                    _model = base.modelName;

                if (_model.Contains("-"))
                    return _model;

                if (_model.Length >= 7)
                {
                    if (_model.IndexOf("FX7500") >= 0)
                        _model = "FX7500-" + _model.Substring(6);

                    if (_model.IndexOf("FX9600") >= 0)
                        _model = "FX9600-" + _model.Substring(6);
                }


                if (_model.Length >= 5)
                {
                    if (_model.IndexOf(FX7500_MODEL_NAME_PREFIX) >= 0)
                    {
                        _model = "FX7500-" + _model.Substring(4);
                    }

                    if (_model.IndexOf(FX9600_MODEL_NAME_PREFIX) >= 0)
                    {
                        _model = "FX9600-" + _model.Substring(4);
                    }
                }
                return _model;
            }
            // Empty values are ignored. A value is written to the base model name and to _model,
            // which TemperatureThresholdCheck reads.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    base.modelName = value;
                    _model = value;
                    SetProperty(ref _model, value);
                }
            }
        }

        /// <summary>
        /// Gets the IP Address of the Connected or Managed Reader
        /// </summary>
        public string IP
        {
            // Base ipAddress field. Text starting with "com", in any case, marks a serial
            // connection in the rest of the class.
            get
            {
                return ipAddress;
            }
            set
            {
                SetProperty(ref ipAddress, value);
            }
        }


        /// <summary>
        /// Gets the Firmware Version
        /// </summary>
        string _firmware = string.Empty;
        public string Firmware
        {
            // Prefers the capability snapshot once Connect has filled it, otherwise the base
            // firmware version, and keeps the last value found. Errors leave the previous value.
            get
            {
                try
                {
                    if (ReaderCapabilities != null)
                    {
                        _firmware = ReaderCapabilities.FirwareVersion;
                    }
                    else if (!string.IsNullOrEmpty(base.firmwareVersion))
                    {
                        _firmware = base.firmwareVersion;
                    }
                }
                catch
                {
                }
                return _firmware;
            }
            set
            {
                base.firmwareVersion = value;
                SetProperty(ref _firmware, value);
            }
        }
        /// <summary>
        /// Gets the Reader ID
        /// </summary>
        string _readerID = string.Empty;
        /// <summary>
        /// Read live from the capability snapshot while connected, otherwise the last value read.
        /// The setter ignores empty text.
        /// </summary>
        public string ReaderID
        {
            get
            {
                try
                {
                    if (IsConnected)
                        _readerID = ReaderCapabilities.ReaderID.ID;

                }
                catch
                {
                }
                return _readerID;

            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    SetProperty(ref _readerID, value);
                }
            }
        }
        #endregion VERSION INFO


        public string ConnectionIcon
        {
            get
            {
                return "/Assets/rmOnly.png";
            }
        }

        public string ConnectionToolTip
        {
            get
            {
                return "RM only Connection";
            }
        }

        /// <summary>
        /// A connected RE reader uses the capability reader ID. Otherwise a logged-in RM session
        /// uses the cached system info, giving empty text when none was fetched. Failing both, the
        /// stored serial number is used, shown as "   -" when it is empty or contains a colon.
        /// </summary>
        public string SerialNumber
        {
            get
            {

                if (ReaderType == READERTYPE.RE && IsConnected)
                {
                    return ReaderCapabilities.ReaderID.ID;
                }
                else if (ReaderManagement.IsLoggedIn)
                {
                    string serial = string.Empty;
                    try
                    {
                        if (systemInfo != null)
                            serial = systemInfo.SerialNumber;
                    }
                    catch
                    {
                    }
                    return serial;
                }
                else
                {
                    if (serialNumber.Length == 0 || serialNumber.Contains(":"))
                    {
                        return "   -";
                    }
                    else
                        return serialNumber;
                }
            }
            set
            {
                SetProperty(ref serialNumber, value);
            }
        }

        /// <summary>
        /// Manufacturing Date
        /// </summary>
        public string MfgDate
        {
            // Derived from the stored serial number on every read.
            get
            {
                return GetManufacturingDate(serialNumber);
            }
            set
            {
                // The date always follows the serial number, so a set value is not kept.
            }
        }

        /// <summary>
        /// Retrieves the Country Code
        /// </summary>
        int _countryCode;
        /// <summary>
        /// Builds the lookup on first use, reads the code from the capability snapshot while
        /// connected, and keeps the last code otherwise. A failure sets -1. Both -1 and a code
        /// missing from the table yield " -".
        /// </summary>
        public string CountryCode
        {
            get
            {
                try
                {
                    if (countryCodes == null || countryCodes.Count == 0)
                    {
                        InitializeCountryCodes();
                    }
                    if (IsConnected)
                        _countryCode = ReaderCapabilities.CountryCode;
                }
                catch
                {
                    _countryCode = -1;
                }

                return (_countryCode != -1 && countryCodes.ContainsKey(_countryCode)) ? countryCodes[_countryCode].ToString() : " -";
            }
        }

        /// <summary>
        /// Retrieves the Region Type Code
        /// </summary>
        public const int REGION_UNKNOWN = -1;
        public const int REGION_FCC = 0;
        public const int REGION_ETSI = 1;
        public const int REGION_JP = 2;
        public const int REGION_IL = 3;
        public const int REGION_FCC_ATR = 4;
        /// <summary>
        /// Chosen from the mode identifier of the first RF mode: 23 gives FCC, 11 FCC_ATR, 21 ETSI,
        /// 8 JP, 3 IL, and anything else REGION_UNKNOWN. The table is filled from the capabilities
        /// on connect. While it is empty, the index throws ArgumentOutOfRangeException.
        /// </summary>
        public int RegionTypeCode
        {
            get
            {
                if (RfModeTable[0].modeId == 23)
                {
                    return REGION_FCC;
                }
                else if (RfModeTable[0].modeId == 11)
                {
                    return REGION_FCC_ATR;
                }
                else if (RfModeTable[0].modeId == 21)
                {
                    return REGION_ETSI;
                }
                else if (RfModeTable[0].modeId == 8)
                {
                    return REGION_JP;
                }
                else if (RfModeTable[0].modeId == 3)
                {
                    return REGION_IL;
                }
                return REGION_UNKNOWN;
            }
        }


        #region Firmware Update

        /// <summary>
        /// Per-reader update state. UpdateInProgress also feeds IsEnabled,
        /// IsAvailableForFirmwareUpdate and NoUpdateInProgress.
        /// </summary>
        bool _isSelectedForFirmwareUpdate;
        bool _updateCompletedSuccessfully;
        bool _updateCompletedWithError;
        bool _updateInProgress;
        bool _softwareUpdateInProgress;
        uint _lastUpdatePercent;
        /// <summary>
        /// True only when no inventory runs, no update is in progress and the model does not
        /// contain FX9500_MODEL_NAME_PREFIX. The setter ignores its value and only notifies.
        /// </summary>
        public bool IsAvailableForFirmwareUpdate
        {
            get
            {
                return !IsInventoryRunning &&
                       NoUpdateInProgress && !Model.Contains(FX9500_MODEL_NAME_PREFIX);
            }
            set
            {
                RaisePropertyChanged("IsAvailableForFirmwareUpdate");
            }
        }
        /// <summary>
        /// The selection counts only while no inventory runs and the model check passes. Selecting
        /// clears the results of an earlier update so they do not show for the new one.
        /// </summary>
        public bool IsSelectedForFirmwareUpdate
        {
            get
            {
                return _isSelectedForFirmwareUpdate && !IsInventoryRunning && !Model.Contains(FX9500_MODEL_NAME_PREFIX);
            }
            set
            {
                if (value == true)
                {
                    UpdateCompletedSuccessfully = false;
                    UpdateCompletedWithError = false;
                }
                SetProperty(ref _isSelectedForFirmwareUpdate, value);
            }
        }
        public bool UpdateCompletedSuccessfully
        {
            get
            {
                return _updateCompletedSuccessfully;
            }
            set
            {
                SetProperty(ref _updateCompletedSuccessfully, value);
            }
        }
        public bool UpdateCompletedWithError
        {
            get
            {
                return _updateCompletedWithError;
            }
            set
            {
                SetProperty(ref _updateCompletedWithError, value);
            }
        }
        public bool UpdateInProgress
        {
            get
            {
                return _updateInProgress;
            }
            // Notifies the properties derived from this value. READER_ENABLED covers IsEnabled,
            // which reads the same field.
            set
            {
                SetProperty(ref _updateInProgress, value);
                RaisePropertyChanged("NoUpdateInProgress");
                RaisePropertyChanged("IsAvailableForFirmwareUpdate");
                RaisePropertyChanged("READER_ENABLED");
            }
        }
        public bool SoftwareUpdateInProgress
        {
            get
            {
                return _softwareUpdateInProgress;
            }
            set
            {
                SetProperty(ref _softwareUpdateInProgress, value);
            }
        }
        public bool NoUpdateInProgress
        {
            get
            {
                return !UpdateInProgress;
            }
        }
        public bool PreviouslyUpdated { get; set; }
        /// <summary>
        /// Reads the SDK percentage only while SoftwareUpdateInProgress; a failed read is logged
        /// and counts as 0. A reading replaces the last one when it is not lower or is above 0, so
        /// only a drop to 0 is skipped: last 40 then 0 stays 40, last 40 then 35 becomes 35. Both
        /// update methods reset the last value to 0 before polling.
        /// </summary>
        public uint UpdatePercent
        {
            get
            {
                uint percentValue = 0;
                try
                {
                    if (SoftwareUpdateInProgress)
                    {
                        percentValue = ReaderManagement.SoftwareUpdate.UpdateStatus.Percentage;
                    }
                }
                catch (AccessViolationException aEx)
                {
                    Globals.Log("FxReader.UpdatePercent AccessViolationException: " + aEx.Message);
                }
                catch (OperationFailureException ofEx)
                {
                    Globals.Log("FxReader.UpdatePercent OperationFailureException: " + ofEx.Message + " : " + ofEx.VendorMessage);
                }
                catch (InvalidUsageException iEx)
                {
                    Globals.Log("FxReader.UpdatePercent InvalidUsageException Info: " + iEx.Info + " Message: " + iEx.Message + " VendorMessage: " + iEx.VendorMessage);
                }
                catch (Exception e)
                {
                    Globals.Log("FxReader.UpdatePercent Exception: " + e.Message);
                }

                if (percentValue >= _lastUpdatePercent || percentValue > 0)
                {
                    _lastUpdatePercent = percentValue;
                }
                else
                {
                    Globals.Log("FxReader.UpdatePercent skip value: " + percentValue.ToString());
                }

                return _lastUpdatePercent;
            }
        }
        /// <summary>
        /// Empty unless RM is logged in.
        /// </summary>
        public string UpdateStatusInfo
        {
            get
            {
                if (ReaderManagement != null && ReaderManagement.IsLoggedIn)
                {
                    return ReaderManagement.SoftwareUpdate.UpdateStatus.UpdateInfo;
                }
                return string.Empty;
            }
        }

        string _updateStatusMessage = "";
        /// <summary>
        /// Progress and failure text written by Login and the two update methods.
        /// </summary>
        public string UpdateStatusMessage
        {
            get
            {
                return _updateStatusMessage;
            }
            set
            {
                SetProperty(ref _updateStatusMessage, value);
            }
        }
        string _userName = "admin";
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                SetProperty(ref _userName, value);
            }
        }
        /// <summary>
        /// Non-RE logins refuse to start while this is blank. LoginRE40 fills it.
        /// </summary>
        string _password = "";
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                SetProperty(ref _password, value);
            }
        }
        /// <summary>
        /// SoftwareUpdate requires this to name an existing directory. FtpBasedSoftwareUpdate
        /// passes it on as given.
        /// </summary>
        string _updateFilePath = "";
        public string UpdateFilePath
        {
            get
            {
                return _updateFilePath;
            }
            set
            {
                SetProperty(ref _updateFilePath, value);
            }
        }

        readonly object LoginLock = new object();

        /// <summary>
        /// RM Login
        /// </summary>
        public bool Login()
        {
            // Returns false without an RM object, or for a non-RE reader without a password. RE
            // readers use the serial login; other readers use LoginWithRetrySecureMode. After a
            // successful non-RE login, unless a region change is running, RM is marked connected.
            // If the LLRP link is also down, inventory is marked stopped and auto-connect is
            // armed. Any exception becomes UpdateStatusMessage, and on failure the detail is
            // logged and replaced by "Authorization Failed". The first success fetches system info
            // once.
            bool Result = false;

            if (ReaderManagement == null)
            {
                return false;
            }

            if (readerType != READERTYPE.RE && string.IsNullOrWhiteSpace(Password))
            {
                return false;
            }

            readerNotReachable = false;

            try
            {
                if (readerType == READERTYPE.RE)
                {
                    Result = LoginRE40();
                }
                else
                {
                    Result = LoginWithRetrySecureMode();

                    if (Result && !SetRegionInProgress)
                    {
                        IsRMConnected = true;
                        // RM is up but LLRP is down, so TryAutoConnect tries to restore LLRP on
                        // the following timer ticks.
                        if (!IsConnected && aPIreaderType != READER_TYPE.READER_TYPE_RE)
                        {
                            IsInventoryRunning = false;

                            // Delayed connect when the reader is not connected
                            IsAutoConnectRequired = true;

                            if (!AutoConnectTimer.IsEnabled)
                            {
                                AutoConnectTimer.Start();
                            }
                        }
                        RaisePropertyChanged("LOGIN");
                    }
                }

            }
            catch (InvalidUsageException Iex)
            {
                Result = false;
                UpdateStatusMessage = Iex.Info + (Iex.VendorMessage == "None" ? string.Empty : " ( " + Iex.VendorMessage + " )");
            }
            catch (OperationFailureException ofEx)
            {
                Result = false;
                UpdateStatusMessage = ofEx.StatusDescription + (ofEx.VendorMessage == "None" ? string.Empty : " ( " + ofEx.VendorMessage + " )");
            }
            catch (Exception e)
            {
                Result = false;
                UpdateStatusMessage = e.Message;
            }
            System.Threading.Thread.Sleep(200);
            if (!Result)
            {
                Globals.Log(UpdateStatusMessage);
                UpdateStatusMessage = "Authorization Failed";
            }

            if (Result && aPIreaderType != READER_TYPE.READER_TYPE_RE)
            {
                try
                {
                    if (systemInfo == null)
                    {
                        systemInfo = ReaderManagement.GetSystemInfo();
                        AvailableAntennaCount = systemInfo.NumPhysicalAntennas;
                    }
                }
                catch { }
            }

            // readerNotReachable turns any outcome into true while it is set.
            return Result || readerNotReachable;
        }

        /// <summary>
        /// Network readers first log in with SECURE_WITH_AUTO_FALLBACK and, on any exception, once
        /// more with ENCRYPTED_ONLY. Serial readers (RE type, or an IP starting with "com") use the
        /// host name and baud rate both times. A failure of the second attempt propagates to Login.
        /// Returns true or throws.
        /// </summary>
        private bool LoginWithRetrySecureMode()
        {
            bool Result = false;
            try
            {
                LoginInfo oLoginInfo = null;
                if (ReaderType == READERTYPE.RE  || IP.ToLower().StartsWith("com"))
                {
                    oLoginInfo = new LoginInfo(HostName, baudrate);
                }
                else
                {
                    oLoginInfo = new LoginInfo(IP, UserName, Password, SECURE_MODE.SECURE_WITH_AUTO_FALLBACK, true);
                }

                readerNotReachable = false;
                ReaderManagement.Login(oLoginInfo, aPIreaderType);
                Result = true;
            }
            catch (Exception)
            {
                LoginInfo oLoginInfo = null;
                if (ReaderType == READERTYPE.RE || IP.ToLower().StartsWith("com"))
                {
                    oLoginInfo = new LoginInfo(HostName, baudrate);
                }
                else
                {
                    oLoginInfo = new LoginInfo(IP, UserName, Password, SECURE_MODE.ENCRYPTED_ONLY, true);
                }

                readerNotReachable = false;
                ReaderManagement.Login(oLoginInfo, aPIreaderType);
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// Logs in over the serial link with the host name and baud rate. It first sets Password to
        /// fixed non-blank text, so checks elsewhere that need a non-blank Password, as in
        /// GetCableLossCompensation, pass for this type. Returns false only when there is no RM
        /// object; login failures throw.
        /// </summary>
        public bool LoginRE40()
        {
            Password = "dummy";
            if (ReaderManagement == null)
            {
                return false;
            }

            LoginInfo oLoginInfo = new LoginInfo(HostName, baudrate);
            ReaderManagement.Login(oLoginInfo, READER_TYPE.READER_TYPE_RE);

            readerNotReachable = false;
            return true;
        }

        /// <summary>
        /// RM Log Out
        /// </summary>
        public void Logout()
        {
            // Clears the update flag without notification, along with the RM state, auto-connect
            // and the timer. When LLRP is also down, READER_DISCONNECT removes the reader from
            // Globals.ConnectedReaders. The RM session is logged out only if it is still logged
            // in. Every exception is ignored.
            try
            {
                _updateInProgress = false;
                IsRMConnected = false;
                IsAutoConnectRequired = false;
                AutoConnectTimer.Stop();
                if (!IsConnected)
                {
                    RaisePropertyChanged("READER_DISCONNECT");
                    RaisePropertyChanged("LOGOUT");
                }
                if (ReaderManagement.IsLoggedIn)
                {
                    ReaderManagement.Logout();
                }
            }
            catch (AccessViolationException)
            {
            }
            catch (Exception)
            {
            }
        }

        public Symbol.RFID.SDK.Domain.Reader.RsmAttribute GetAttribute(int attribute)
        {
            return null;
        }

        /// <summary>
        /// Gets current active region information
        /// </summary>
        /// <returns>Currently active region information</returns>
        public ActiveRegionInfo GetActiveRegion()
        {
            return ReaderManagement.ReaderRegion.GetActiveRegion();
        }

        /// <summary>
        /// The first entry is the "Select a Region" prompt, followed by the reader's supported
        /// regions. A null list leaves only the prompt.
        /// </summary>
        public ObservableCollection<string> GetSupportedRegions()
        {
            ObservableCollection<string> RegionTest = new ObservableCollection<string>();
            RegionTest.Add("Select a Region");
            string[] regions = ReaderManagement.ReaderRegion.GetSupportedRegionList();
            if (regions != null)
            {
                foreach (string region in regions)
                {
                    RegionTest.Add(region);
                }
            }
            return RegionTest;

        }

        /// <summary>
        /// The prompt entry from GetSupportedRegions gives null; the text must match that entry
        /// exactly.
        /// </summary>
        public CommunicationStandardInfo[] GetCommunicationStandardForRegion(string selectedRegion)
        {
            if (selectedRegion != "Select a Region")
            {
                return ReaderManagement.ReaderRegion.GetRegionStandardList(selectedRegion);
            }
            return null;
        }

        /// <summary>
        /// Selecting region for establishing radio link.
        /// </summary>
        /// <param name="regionName">Region name to set</param>
        /// <param name="communicationStandardName">Communication standard to set</param>
        public void SetReaderActiveRegion(string regionName, string communicationStandardName)
        {
            // Does nothing when either name is null or empty.
            if (!string.IsNullOrEmpty(regionName) && !string.IsNullOrEmpty(communicationStandardName))
            {
                ReaderManagement.ReaderRegion.SetActiveRegion(regionName, communicationStandardName);
            }
        }
        public void SetFrequncySetting(bool isHoppingOn, int[] channlelList)
        {
            ReaderManagement.ReaderRegion.SetFrequencySetting(isHoppingOn, channlelList);
        }

        #endregion Firmware Update

        #region FIRMWARE UPDATE

        /// <summary>
        /// Performs the reader firmware upgrade and waits for its end. Should return within 5-10 minutes.
        /// </summary>

        public bool SoftwareUpdate()
        {
            // Returns false unless there is an RM object, the reader is selected for update (which
            // already excludes running inventory and the model prefix) and UpdateFilePath names an
            // existing directory. After the upload it polls UpdatePercent once a second up to 600
            // times, about 10 minutes, and succeeds only if 100 is reached. UpdateInProgress is
            // cleared here only on failure; SoftwareUpdateInProgress is cleared on every path
            // after polling.
            Globals.Log("Begin SoftwareUpdate");

            if (ReaderManagement == null)
            {
                return false;
            }

            if (!IsSelectedForFirmwareUpdate)
            {
                return false;
            }

            if (!Directory.Exists(UpdateFilePath))
            {
                return false;
            }
            Globals.Log("UpdateFilePath - " + UpdateFilePath);

            bool success = true;

            SoftwareUpdateInfo oSoftwareUpdateInfo = new SoftwareUpdateInfo(UpdateFilePath, UserName, Password);

            PreviouslyUpdated = true;
            UpdateInProgress = true;
            try
            {
                Globals.Log("Uploading...");
                UpdateStatusMessage = "Uploading firmware...";
                // Stopping the timer keeps its ticks from trying to reconnect LLRP during the
                // upload, on top of the UpdateInProgress check in TryAutoConnect.
                AutoConnectTimer.Stop();

                // An upload failure sets success to false, which skips the polling loop and ends
                // with "Update Failed".
                ReaderManagement.SoftwareUpdate.Update(oSoftwareUpdateInfo);

                success = true;
            }
            catch (InvalidUsageException Iex)
            {
                success = false;
                Globals.Log("InvalidUsageException: " + Iex.Info + (Iex.VendorMessage == "None" ? string.Empty : " ( " + Iex.VendorMessage + " )"));
            }
            catch (OperationFailureException ofEx)
            {
                success = false;
                Globals.Log("OperationFailureException: " + ofEx.StatusDescription + (ofEx.VendorMessage == "None" ? string.Empty : " ( " + ofEx.VendorMessage + " )"));
            }
            catch (Exception e)
            {
                success = false;
                Globals.Log("Exception: " + e.Message);
            }
            System.Threading.Thread.Sleep(1000);
            Globals.Log("Start progress indicator");
            SoftwareUpdateInProgress = true;
            _lastUpdatePercent = 0;
            int loopIndex = 0;
            uint updatePercentValue = 0;
            // Local variable with the same name as the property. this.UpdateStatusInfo below still
            // reads the property.
            string UpdateStatusInfo = "";
            try
            {
                // A status that reaches 100 on the 250th poll ends the loop there. One stuck at 99
                // runs all 600 polls and fails.
                while (success && (updatePercentValue < 100 && loopIndex < 600))
                {
                    loopIndex++;
                    updatePercentValue = UpdatePercent;
                    UpdateStatusInfo = this.UpdateStatusInfo;
                    Globals.Log("Updating (" + updatePercentValue + "%) " + UpdateStatusInfo + " | " + loopIndex);
                    UpdateStatusMessage = "Updating (" + updatePercentValue + "%) ";
                    RaisePropertyChanged("UpdatePercent");
                    RaisePropertyChanged("UpdateStatusInfo");
                    System.Threading.Thread.Sleep(1000);
                }
                if (!success || updatePercentValue < 100)
                {
                    success = false;
                }
            }
            catch (InvalidUsageException Iex)
            {
                success = false;
                Globals.Log("InvalidUsageException: " + Iex.Info + (Iex.VendorMessage == "None" ? string.Empty : " ( " + Iex.VendorMessage + " )"));
            }
            catch (OperationFailureException ofEx)
            {
                success = false;
                Globals.Log("OperationFailureException: " + ofEx.StatusDescription + (ofEx.VendorMessage == "None" ? string.Empty : " ( " + ofEx.VendorMessage + " )"));
            }
            catch (Exception e)
            {
                success = false;
                Globals.Log("Exception: " + e.Message);
            }
            System.Threading.Thread.Sleep(1000);
            if (!success)
            {
                UpdateStatusMessage = "Update Failed";
                SoftwareUpdateInProgress = false;
                UpdateInProgress = false;
            }

            RaisePropertyChanged("Firmware");
            Globals.Log("End SoftwareUpdate - " + UpdateStatusMessage);

            SoftwareUpdateInProgress = false;
            return success;
        }
        /// <summary>
        /// Same flow as SoftwareUpdate, except that the credentials come from the arguments,
        /// UpdateFilePath is not checked for a directory, and the auto-connect timer is not stopped
        /// before the upload.
        /// </summary>
        public bool FtpBasedSoftwareUpdate(string username, string password)
        {
            Globals.Log("Begin SoftwareUpdate");
            if (ReaderManagement == null)
            {
                return false;
            }

            if (!IsSelectedForFirmwareUpdate)
            {
                return false;
            }
            Globals.Log("UpdateFilePath - " + UpdateFilePath);

            bool success = true;

            SoftwareUpdateInfo oSoftwareUpdateInfo = new SoftwareUpdateInfo(UpdateFilePath, username, password);

            PreviouslyUpdated = true;
            UpdateInProgress = true;
            try
            {
                Globals.Log("Uploading...");
                UpdateStatusMessage = "Uploading firmware...";
                ReaderManagement.SoftwareUpdate.Update(oSoftwareUpdateInfo);
                success = true;
            }
            catch (InvalidUsageException Iex)
            {
                success = false;
                Globals.Log("InvalidUsageException: " + Iex.Info + (Iex.VendorMessage == "None" ? string.Empty : " ( " + Iex.VendorMessage + " )"));
            }
            catch (OperationFailureException ofEx)
            {
                success = false;
                Globals.Log("OperationFailureException: " + ofEx.StatusDescription + (ofEx.VendorMessage == "None" ? string.Empty : " ( " + ofEx.VendorMessage + " )"));
            }
            catch (Exception e)
            {
                success = false;
                Globals.Log("Exception: " + e.Message);
            }
            System.Threading.Thread.Sleep(1000);
            Globals.Log("Start progress indicator");
            SoftwareUpdateInProgress = true;
            _lastUpdatePercent = 0;
            int loopIndex = 0;
            uint updatePercentValue = 0;
            string UpdateStatusInfo = "";
            try
            {
                while (success && (updatePercentValue < 100 && loopIndex < 600))
                {
                    loopIndex++;
                    updatePercentValue = UpdatePercent;
                    UpdateStatusInfo = this.UpdateStatusInfo;
                    Globals.Log("Updating (" + updatePercentValue + "%) " + UpdateStatusInfo + " | " + loopIndex);
                    UpdateStatusMessage = "Updating (" + updatePercentValue + "%) ";
                    RaisePropertyChanged("UpdatePercent");
                    RaisePropertyChanged("UpdateStatusInfo");
                    System.Threading.Thread.Sleep(1000);
                }
                if (!success || updatePercentValue < 100)
                {
                    success = false;
                }
            }
            catch (InvalidUsageException Iex)
            {
                success = false;
                Globals.Log("InvalidUsageException: " + Iex.Info + (Iex.VendorMessage == "None" ? string.Empty : " ( " + Iex.VendorMessage + " )"));
            }
            catch (OperationFailureException ofEx)
            {
                success = false;
                Globals.Log("OperationFailureException: " + ofEx.StatusDescription + (ofEx.VendorMessage == "None" ? string.Empty : " ( " + ofEx.VendorMessage + " )"));
            }
            catch (Exception e)
            {
                success = false;
                Globals.Log("Exception: " + e.Message);
            }
            System.Threading.Thread.Sleep(1000);
            if (!success)
            {
                UpdateStatusMessage = "Update Failed";
                SoftwareUpdateInProgress = false;
                UpdateInProgress = false;
            }

            RaisePropertyChanged("Firmware");
            Globals.Log("End SoftwareUpdate - " + UpdateStatusMessage);

            SoftwareUpdateInProgress = false;
            return success;
        }
        #endregion FIRMWARE UPDATE

        #region Device Pictures
        /// <summary>	
        /// The property holds Image URL of the Device.
        /// </summary>

        public string ImagePath
        {
            // Chosen from the model name (FX7500_MODEL_NAME_PREFIX first, then any name containing
            // "7000"), then from a serial IP starting with "com", and otherwise the generic image.
            get
            {
                if (modelName.Contains(FX7500_MODEL_NAME_PREFIX))
                {
                    return "/Assets/FX7500.png";
                }
                else if (modelName.ToLower().Contains("7000"))
                {
                    return "/Assets/ATR7000.png";
                }
                else if (IP.ToLower().StartsWith("com"))
                {
                    return "/Assets/pixie.png";
                }
                return "/Assets/reader.png";
            }
        }

        #endregion Device Pictures

        #region Operation helpers

        /// <summary>
        /// Gets the Exception information for last operation failure exception
        /// </summary>
        OperationFailureException _lastOperationFailureException = null;
        public OperationFailureException LastOperationFailureException
        {
            get
            {
                return _lastOperationFailureException;
            }
            set
            {
                SetProperty(ref _lastOperationFailureException, value);
            }
        }

        /// <summary>
        /// Result code of the last failed operation. Connect, Disconnect and Reconnect reset it to
        /// success.
        /// </summary>
        public RFIDResults LastRFIDResult
        {
            get;
            set;
        }

        /// <summary>
        /// Static, so every reader instance shares it. The cloud methods store their last error
        /// text here.
        /// </summary>
        private static string _errorOnUserApp;
        public static string ErrorOnUserApp
        {
            get { return _errorOnUserApp; }
            set
            {
                _errorOnUserApp = value;
            }
        }

        /// <summary>
        /// Gets the Error Message For last operation Failure
        /// </summary>
        string _lastErrorMessage = string.Empty;
        public string LastErrorMessage
        {
            get
            {
                return _lastErrorMessage;
            }
            set
            {
                SetProperty(ref _lastErrorMessage, value);
            }
        }
        string _factoryResetProgressMessage = String.Empty;
        /// <summary>
        /// Plain setter with no notification. ResetFactoryDefaults fills it.
        /// </summary>
        public string FactoryResetProgressMessage
        {
            get
            {
                return _factoryResetProgressMessage;
            }
            set
            {
                _factoryResetProgressMessage = value;
            }
        }
        #endregion Operation helpers

        #region Tag Operations

        #region Tag Storage

        /// <summary>
        /// Passthroughs to the base fields, exposed for IReader users such as FxTriggerInfo.
        /// </summary>
        public TriggerInfo triggerInfo { get { return base.triggerInfo; } set { base.triggerInfo = value; } }
        public PreFilterSetting preFilterSetting { get { return base.preFilterSetting; } set { base.preFilterSetting = value; } }
        public READERTYPE readerType { get { return base.readerType; } set { base.readerType = value; } }


        public string manufacturer { get { return base.manufacturer; } set { base.manufacturer = value; } }
        public string manufacturerUrl { get { return base.manufacturerUrl; } set { base.manufacturerUrl = value; } }
        public string modelNumber { get { return base.modelNumber; } set { base.modelNumber = value; } }
        public string modelUrl { get { return base.modelUrl; } set { base.modelUrl = value; } }
        public string presentationUrl { get { return base.presentationUrl; } set { base.presentationUrl = value; } }

        #endregion Tag Storage
        /// <summary>
        /// Clears the In-Memory Tag Cache.  No reads are stored except in memory.  
        /// </summary>
        public void ClearTags()
        {
            // Empties the tag queue and unique-ID set, resets the counters, peak RSSI and
            // per-antenna counts, and restarts the run clock at now; totalReadTime is kept. The
            // metrics row's numeric cells are zeroed and its connection and display cells
            // rewritten. Before BuildReaderMetricsTable has added a row, the indexing throws, the
            // catch ends the method and READER_CLEARTAGS is not raised.
            try
            {
                _tagTable.Clear();
                // Releases the spare capacity the queue gained while it held up to MAX_TAGS
                // entries.
                _tagTable.TrimExcess();
                _uniqueTagsTable.Clear();
                InventoryStartTime = System.DateTime.Now;
                _lastReadRate = 0;
                _readsCount = 0;
                _rssi = -128;
                _a01 = 0;
                _a02 = 0;
                _a03 = 0;
                _a04 = 0;
                _a05 = 0;
                _a06 = 0;
                _a07 = 0;
                _a08 = 0;
                readerMetricsTable.Rows[0]["FriendlyName"] = FriendlyName;
                // Zeros columns 1 to Count-3. With 4 leading, 8 antenna and 3 trailing columns (15
                // in all), it covers indexes 1 to 12. That includes IsConnected, which is
                // rewritten just below, but not IsDataDisplayed or IP.
                for (int i = 1; i < readerMetricsTable.Columns.Count - 2; i++)
                {
                    readerMetricsTable.Rows[0][i] = 0;
                }
                readerMetricsTable.Rows[0]["IsConnected"] = IsConnected;
                readerMetricsTable.Rows[0]["IsDataDisplayed"] = IsDataDisplayed;
                readerMetricsTable.Rows[0]["IP"] = IP;
                RaisePropertyChanged("READER_CLEARTAGS");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Difference between local now and the last tag's last-seen time converted to local time.
        /// AddTag recomputes it for every tag.
        /// </summary>
        TimeSpan _dateTimeOffset = new TimeSpan(0, 0, 0, 0, 0);
        public TimeSpan DateTimeOffset
        {
            get
            {
                return _dateTimeOffset;
            }
            set
            {
                _dateTimeOffset = value;
            }
        }

        /// <summary>
        /// Holds a queue of results from the last Inventory operation
        /// </summary>
        private Queue<TagData> _tagTable = new Queue<TagData>();
        /// <summary>
        /// Distinct tag IDs since ClearTags. Unlike the queue it has no size limit, and its count
        /// is UniqueReadsCount.
        /// </summary>
        private HashSet<string> _uniqueTagsTable = new HashSet<string>();

        /// <summary>
        /// Adds a tag the tag collecitons
        /// </summary>
        /// <param name="tag">Tag data to add</param>
        public void AddTag(TagData tag)
        {
            // Enqueues the tag, then drops the oldest entry once the queue exceeds MAX_TAGS, so
            // with MAX_TAGS at 1000 the 1001st tag evicts the first. It then records the tag ID,
            // time offset, read count, peak RSSI and antenna count, and updates the metrics row.
            lock (_lock)
            {
                _tagTable.Enqueue(tag);
                if (_tagTable.Count > MAX_TAGS) // If too many tags, dequeue old tags
                {
                    _tagTable.Dequeue();
                }

                if (!_uniqueTagsTable.Contains(tag.TagID))
                {
                    _uniqueTagsTable.Add(tag.TagID);
                }
                _dateTimeOffset = DateTime.Now - tag.SeenTime.UTCTime.LastSeenTimeStamp.ToLocalTime();

                _readsCount++;
                // PeakRSSI is compared as a signed byte, so -40 replaces -55.
                if (tag.PeakRSSI > _rssi)
                    _rssi = tag.PeakRSSI;

                // IDs outside 1 to 8 change none of the _a01 to _a08 counters.
                switch (tag.AntennaID)
                {
                    case 1: _a01++; break;
                    case 2: _a02++; break;
                    case 3: _a03++; break;
                    case 4: _a04++; break;
                    case 5: _a05++; break;
                    case 6: _a06++; break;
                    case 7: _a07++; break;
                    case 8: _a08++; break;
                }

                try
                {
                    // ReadRate is computed anew for every tag.
                    ReaderMetricsDataTable.Rows[0]["UniqueReadsCount"] = UniqueReadsCount;
                    ReaderMetricsDataTable.Rows[0]["ReadsCount"] = ReadsCount;
                    ReaderMetricsDataTable.Rows[0]["ReadRate"] = ReadRate;

                    // Column names follow BuildReaderMetricsTable. With up to 8 antennas (its
                    // "a01".."a08" columns) they are "a" plus two digits, such as "a03", otherwise
                    // the three-digit number. The unboxing cast needs the column DataType to be
                    // UInt32. A missing column throws and is ignored.
                    if (ReaderMetricsDataTable.Columns.Contains("a01"))
                        ReaderMetricsDataTable.Rows[0]["a" + tag.AntennaID.ToString("00")] = (uint)ReaderMetricsDataTable.Rows[0]["a" + tag.AntennaID.ToString("00")] + 1;
                    else
                        ReaderMetricsDataTable.Rows[0][tag.AntennaID.ToString("000")] = (uint)ReaderMetricsDataTable.Rows[0][tag.AntennaID.ToString("000")] + 1;
                }
                catch (System.Exception)
                {
                }
            }
        }


        /// <summary>
        /// Gets the queue of TagData objects that were stored.
        /// </summary>
        /// <returns>Array of TagData objects</returns>
        public TagData[] Tags
        {
            get
            {
                // ToArray copies the queue at the moment of reading, without taking _lock.
                return _tagTable.ToArray();
            }
        }

        public DataTable ReaderMetricsDataTable
        {
            get
            {
                return readerMetricsTable;
            }
        }
        public DataView ReaderMetricsDataView
        {
            get
            {

                // Returns a new view over the same table on every read.
                return new DataView(readerMetricsTable);
            }
        }
        DataTable readerMetricsTable = new DataTable();
        /// <summary>
        /// Clears and recreates the columns: FriendlyName, UniqueReadsCount, ReadsCount, ReadRate,
        /// one per mapped antenna, then IsConnected, IsDataDisplayed and IP, with a single row for
        /// the values. Antenna columns are "a" plus two digits when the config lists 8 or fewer
        /// antennas, otherwise the three-digit ID. Fewer than 8 mapped antennas are padded up to
        /// "a08": antennas 1 to 4 give "a01" to "a04" plus "a05" to "a08".
        /// </summary>
        private void BuildReaderMetricsTable()
        {
            readerMetricsTable.Clear();
            readerMetricsTable.Columns.Clear();
            AddReaderMetricsTableColumn("FriendlyName");
            AddReaderMetricsTableColumn("UniqueReadsCount");
            AddReaderMetricsTableColumn("ReadsCount");
            AddReaderMetricsTableColumn("ReadRate");
            if (AntennaXRef != null)
            {
                foreach (ushort antId in AntennaXRef.Values)
                {
                    if (config.AvailableAntennas.Length <= 8)
                        AddReaderMetricsTableColumn("a" + antId.ToString("00"));
                    else
                        AddReaderMetricsTableColumn(antId.ToString(("000")));
                }
                if (config != null && config.AvailableAntennas.Length <= 8 && AntennaXRef.Count < 8)
                {
                    for (int index = (AntennaXRef.Count + 1); index <= 8; index++)
                        AddReaderMetricsTableColumn("a" + index.ToString("00"));
                }

            }
            AddReaderMetricsTableColumn("IsConnected");
            AddReaderMetricsTableColumn("IsDataDisplayed");
            AddReaderMetricsTableColumn("IP");
            try
            {
                DataRow r = readerMetricsTable.NewRow();
                r["FriendlyName"] = FriendlyName;
                // Every column from position 1 up to the last two starts at 0, and the trailing
                // cells are then set from live state. An error leaves the table without a row;
                // later writes to it then fail inside their catches.
                for (int i = 1; i < ReaderMetricsDataTable.Columns.Count - 2; i++)
                {
                    r[i] = 0;
                }
                r["IsConnected"] = IsConnected;
                r["IsDataDisplayed"] = IsDataDisplayed;
                r["IP"] = IP;
                readerMetricsTable.Rows.Add(r);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Adds a column only when the name is new. The four counter columns get display captions
        /// and the others use their name. The type comes from GetPropertyType for the name and
        /// falls back to UInt32, which the (uint) unboxing in AddTag relies on for antenna columns.
        /// </summary>
        private void AddReaderMetricsTableColumn(string columnname)
        {
            if (!readerMetricsTable.Columns.Contains(columnname))
            {
                DataColumn dc = new DataColumn();
                dc.ColumnName = columnname;
                switch (columnname.ToLower())
                {
                    case "friendlyname":
                        dc.Caption = "Reader";
                        break;
                    case "uniquereadscount":
                        dc.Caption = "Tags";
                        break;
                    case "readscount":
                        dc.Caption = "Reads";
                        break;
                    case "readrate":
                        dc.Caption = "Read Rate";
                        break;
                    default:
                        dc.Caption = columnname;
                        break;
                }

                Type propType = this.GetPropertyType(columnname);
                if (propType != null)
                {
                    dc.DataType = propType;
                }
                else
                {
                    dc.DataType = Type.GetType("System.UInt32");
                }
                readerMetricsTable.Columns.Add(dc);
            }
        }

        #endregion Tag Operations

        /// <summary>
        /// Gets or sets a Dictionary of all antennas IndexID-AntName
        /// </summary>
        public Dictionary<ushort, ushort> AntennaXRef { get; set; }
        /// <summary>
        /// AntennaXRef, filled by InitializeFxReaderAntennas, maps a 1-based position to an antenna
        /// ID. This read map is keyed by position when 8 or fewer antennas are listed and by
        /// antenna ID otherwise, each entry starting at 0.
        /// </summary>
        public Dictionary<ushort, int> AntennaReads { get; set; }

        /// <summary>
        /// Antenna list text parsed by ControlExtensions.NumberStringToList. This range is kept
        /// when the reader lists more than 8 antennas.
        /// </summary>
        string _antennasString = "400-413";
        public string AntennasString
        {
            get
            {
                return _antennasString;
            }
            set
            {
                SetProperty(ref _antennasString, value);
            }
        }

        /// <summary>
        /// With 8 or fewer available antennas, joins their IDs with commas and trims the last one,
        /// so IDs 1, 2 and 4 give "1,2,4". An empty list makes LastIndexOf return -1 and Substring
        /// throw, which Setup_Reader_Connection catches.
        /// </summary>
        private void InitializeAntennasString()
        {
            if (Config.Antennas.AvailableAntennas.Length <= 8)
            {
                AntennasString = "";

                foreach (ushort antId in Config.Antennas.AvailableAntennas)
                {
                    AntennasString = AntennasString + antId.ToString() + ",";
                }
                AntennasString = AntennasString.Substring(0, AntennasString.LastIndexOf(','));
            }
            else
            {
                //Reader type Atr7000
                AntennasString = "400-413";
            }

        }

        /// <summary>
        /// With 8 or fewer antennas, maps positions 1 to 8 to the parsed IDs and makes one
        /// FxReaderAntenna per position. With more, maps up to 32 IDs and makes a single
        /// FxReaderAntenna for position 1. Both paths end by rebuilding the metrics table from the
        /// new map.
        /// </summary>
        private void InitializeFxReaderAntennas()
        {
            ushort index = 1;
            AntennaXRef.Clear();
            AntennaReads.Clear();

            if (Config.Antennas.AvailableAntennas.Length <= 8)
            {
                // Sized to the full parsed list, while the loop stops after position 8.
                _fxReaderAntennas = new FxReaderAntenna[ControlExtensions.NumberStringToList(AntennasString, 65535).Count];
                foreach (ushort antId in ControlExtensions.NumberStringToList(AntennasString, 65535))
                {
                    AntennaXRef.Add(index, antId);
                    AntennaReads.Add(index, 0);
                    _fxReaderAntennas[index - 1] = new FxReaderAntenna(this, index);
                    index++;
                    if (index > 8)
                        break;
                }
            }
            else
            {
                foreach (ushort antId in ControlExtensions.NumberStringToList(AntennasString, 65535))
                {
                    AntennaXRef.Add(index, antId);
                    AntennaReads.Add(antId, 0);
                    index++;
                    if (index > 32)
                        break;
                }
                _fxReaderAntennas = new FxReaderAntenna[1];
                _fxReaderAntennas[0] = new FxReaderAntenna(this, 1);
            }
            BuildReaderMetricsTable();

        }

        /// <summary>
        /// Antenna views built by InitializeFxReaderAntennas. Null until the first setup.
        /// </summary>
        FxReaderAntenna[] _fxReaderAntennas = null;
        public FxReaderAntenna[] FxReaderAntennas { get { return _fxReaderAntennas; } }

        public void RefreshAntennas()
        {
            try
            {
                InitializeFxReaderAntennas();
                RaisePropertyChanged("FxReaderAntennas");
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// With 8 or fewer antennas, refreshes only the view at the position that maps to antId.
        /// Single throws when no position or several positions hold it, and the catch leaves the
        /// views unchanged. With more, the map is rebuilt and the single view and the metrics table
        /// are refreshed.
        /// </summary>
        public void RefreshAntennas(ushort antId)
        {
            try
            {
                if (Config.Antennas.AvailableAntennas.Length <= 8)
                {
                    ushort index = this.AntennaXRef.Single(p => p.Value == antId).Key;
                    FxReaderAntennas[index - 1].Refresh();
                }
                else
                {
                    ushort index = 1;
                    AntennaXRef.Clear();
                    AntennaReads.Clear();

                    foreach (ushort tempAntId in ControlExtensions.NumberStringToList(AntennasString, 65535))
                    {
                        AntennaXRef.Add(index, tempAntId);
                        AntennaReads.Add(tempAntId, 0);
                        index++;
                        if (index > 32)
                            break;
                    }
                    FxReaderAntennas[0].Refresh();
                    BuildReaderMetricsTable();
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Rebuilds the advanced antenna list and empties the cable arrays, which
        /// GetCableLossCompensation indexes by antenna ID minus 1. With more than 8 antennas, only
        /// antenna 1 gets an entry.
        /// </summary>
        public void RefreshAdvancedAntennas()
        {
            try
            {
                _fxReaderAdvancedAntennas.Clear();
                CurrentCableLossValues = new float?[Config.Antennas.Length];
                CurrentCableLengthValues = new float?[Config.Antennas.Length];
                if (Config.Antennas.AvailableAntennas.Length <= 8)
                {
                    foreach (ushort antId in ControlExtensions.NumberStringToList(AntennasString, 65535))
                    {
                        _fxReaderAdvancedAntennas.Add(new FxReaderAdvancedAntenna(this, antId, true));
                    }
                }
                else
                {
                    _fxReaderAdvancedAntennas.Add(new FxReaderAdvancedAntenna(this, 1, true));
                }
                RaisePropertyChanged("FxReaderAdvancedAntennas");
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Turns each capability power value into text divided by 100. For example, 2950 gives
        /// "29.5", or "29,5" under a culture that uses a decimal comma.
        /// </summary>
        private void InitializeTransmitPowerLevelValueStrings()
        {
            _transmitPowerLevelValueStrings.Clear();
            for (int i = 0; i < ReaderCapabilities.TransmitPowerLevelValues.Length; i++)
            {
                _transmitPowerLevelValueStrings.Add((ReaderCapabilities.TransmitPowerLevelValues[i] / 100.0f).ToString());
            }
        }
        List<string> _transmitPowerLevelValueStrings = new List<string>();
        public List<string> TransmitPowerLevelValueStrings
        {
            get { return _transmitPowerLevelValueStrings; }
        }

        /// <summary>
        /// FX 7500 specific
        /// </summary>
        public float?[] CurrentCableLossValues
        {
            // One slot per antenna, at index antenna ID minus 1. A slot is null until it is read.
            get;
            set;
        }
        public float?[] CurrentCableLengthValues
        {
            get;
            set;
        }

        List<FxReaderAdvancedAntenna> _fxReaderAdvancedAntennas = new List<FxReaderAdvancedAntenna>();
        public List<FxReaderAdvancedAntenna> FxReaderAdvancedAntennas
        {
            get
            {
                return _fxReaderAdvancedAntennas;
            }
        }

        /// <summary>
        /// FX 7500 specific
        /// </summary>
        /// <returns></returns>
        private bool GetCableLossCompensation()
        {
            // Runs only with a non-blank Password and a successful Login. It asks each advanced
            // antenna to read its values and copies loss and length into the arrays at ID minus 1.
            // Returns the login result; any exception gives false.
            bool Result = false;

            try
            {
                bool bSucess = false;

                if (!string.IsNullOrWhiteSpace(Password))
                {
                    if ((bSucess = Login()) == true)
                    {
                        foreach (FxReaderAdvancedAntenna advAnt in FxReaderAdvancedAntennas)
                        {
                            advAnt.GetCableLossCompensation();
                            CurrentCableLossValues[advAnt.ID - 1] = advAnt.CableLoss;
                            CurrentCableLengthValues[advAnt.ID - 1] = advAnt.CableLength;
                        }
                    }
                }
                Result = bSucess;
            }
            catch (Exception)
            {

            }
            return Result;
        }
        public bool CableCompensationValueChanged { get; set; }
        public bool CableCompensationValueChangedInProgress { get; set; }
        /// <summary>
        /// FX 7500 specific
        /// </summary>
        public bool SetCableLossCompensation()
        {
            // Drops the LLRP link, sends the cable values through RM, then arms auto-connect and
            // waits up to about 30 seconds for the link to return. The in-progress flag makes the
            // disconnection handler return at once and lets TryAutoConnect run despite
            // UpdateInProgress. The flag is cleared on every path.
            CableCompensationValueChangedInProgress = true;

            bool Result = false;

            try
            {
                reader.Disconnect();
                RaisePropertyChanged("IsConnected");

                // system initiates the disconnect so when the status changed is triggered no auto connect is attempted. Application has to provide control for the autoconnect.

                // Persist all cable values.
                rfid.api.CableLossCompensation[] cableLossCompensations = new CableLossCompensation[_fxReaderAdvancedAntennas.Count];
                // One slot per advanced antenna, at ID minus 1. An antenna without both a length
                // and a loss leaves its slot null.
                foreach (FxReaderAdvancedAntenna advAnt in _fxReaderAdvancedAntennas)
                {
                    if (advAnt.CableLength.HasValue)
                    {
                        if (advAnt.CableLoss.HasValue)
                        {
                            cableLossCompensations[advAnt.ID - 1] = new CableLossCompensation(advAnt.ID, (float)advAnt.CableLength, (float)advAnt.CableLoss);
                        }
                    }
                }
                CableCompensationValueChanged = false;
                ReaderManagement.SetCableLossCompensation(cableLossCompensations);
                Result = true;
                Thread.Sleep(3000);
                IsAutoConnectRequired = true;
                AutoConnectTimer.Start();
                RaisePropertyChanged("RM_MODE");
                // Checks once a second. A connection seen on the 5th check leaves after about 4
                // seconds; no connection leaves after 30 sleeps. A further 2-second pause follows
                // either way.
                int loopCounter = 0;
                while (true)
                {
                    loopCounter++;
                    if (loopCounter > 30 || reader.IsConnected)
                    {
                        break;
                    }

                    Thread.Sleep(1000);
                }

                Thread.Sleep(2000);
            }
            catch (OperationFailureException ofEx)
            {
                Globals.Log("FxReader.SetCableLossCompensation - exception: " + ofEx.Result + " : " + ofEx.StatusDescription);
                LastOperationFailureException = ofEx;
                LastErrorMessage = ofEx.StatusDescription;
                LastRFIDResult = ofEx.Result;
                Result = false;
            }
            catch (InvalidUsageException Iex)
            {
                Globals.Log("FxReader.SetCableLossCompensation - Invalid Usage Exception: " + Iex.VendorMessage);
                LastErrorMessage = Iex.Message;
                LastRFIDResult = RFIDResults.RFID_API_UNKNOWN_ERROR;
                Result = false;
            }
            catch (Exception e)
            {
                Globals.Log("FxReader.SetCableLossCompensation Exception: " + e.Message);
                Result = false;
            }

            CableCompensationValueChangedInProgress = false;
            return Result;
        }
        /// <summary>
        /// Gets or sets the Antenna Color ID, used for antenna chart representation
        /// </summary>
        uint[] antennaColorID = new uint[] { 0, 4278236160, 4278210590, 4278222000, 4294934528, 4293729316, 4281548359, 4278222000, 4286482060 };
        /// <summary>
        /// Nine packed values, one per slot 0 to 8. The setter raises ANTENNA_EVENT without an
        /// antenna number, which rebuilds every antenna view.
        /// </summary>
        public uint[] AntennaColorID
        {
            get { return antennaColorID; }
            set
            {
                antennaColorID = value;
                RaisePropertyChanged("ANTENNA_EVENT");
            }
        }
        /// <summary>
        /// Gets or sets flags that store whether antenna is enabled for reads
        /// </summary>
        bool[] _antennaEnableForReads = new bool[9] { true, true, true, true, true, true, true, true, true };
        /// <summary>
        /// Nine flags. InventoryStart reads slot (position % 9), so positions 1 to 8 use slots 1 to
        /// 8.
        /// </summary>
        public bool[] AntennaEnableForReads
        {
            get
            {
                return _antennaEnableForReads;
            }
            // Finds the highest slot whose flag changed and sends it with ANTENNA_EVENT. For old
            // all true and new with slots 2 and 5 false, that is 5, and the handler refreshes the
            // view for that number. When nothing differs the value is 0 and all views are rebuilt.
            // The new array needs at least nine entries. Passing back the same array instance
            // after changing it finds no difference.
            set
            {
                bool[] newValue = value;
                ushort changedIndex = 0;
                for (ushort i = 0; i < _antennaEnableForReads.Length; i++)
                {
                    if (newValue[i] != _antennaEnableForReads[i])
                    {
                        changedIndex = i;
                    }
                }

                ObservablePropertyChangedEventArgs e = new ObservablePropertyChangedEventArgs("ANTENNA_EVENT", this, changedIndex);
                _antennaEnableForReads = value;

                RaisePropertyChanged(e);
            }
        }

        /// <summary>
        /// Gets or sets flags that store whether stop triggers are active on given antennas
        /// </summary>
        public bool[] antennaStopTriggerActive { get; set; }
        /// <summary>
        /// Connect recreates it with nine false entries each time.
        /// </summary>
        public bool[] AntennaStopTriggerActive
        {
            get
            {
                return antennaStopTriggerActive;
            }
            set
            {
                antennaStopTriggerActive = value;
                RaisePropertyChanged("ANTENNA_EVENT");
            }
        }


        /// <summary>
        /// Gets a dictionary of antenna configuration structs, IndexID-config
        /// </summary>
        Dictionary<ushort, AntennaConfig> antennaConfigs = new Dictionary<ushort, AntennaConfig>();
        /// <summary>
        /// Rebuilt on every read: the same dictionary is cleared and refilled by querying each
        /// mapped antenna ID, so a reference a caller keeps changes with the next read.
        /// </summary>
        public Dictionary<ushort, AntennaConfig> AntennaConfigs
        {
            get
            {
                antennaConfigs.Clear();
                foreach (ushort index in AntennaXRef.Values)
                {
                    antennaConfigs.Add(index, Config.Antennas[index].GetConfig());
                }

                return antennaConfigs;
            }
            private set { }

        }

        /// <summary>
        /// Gets a dictionary of antenna RF mode structs, IndexID-RFMode
        /// </summary>
        Dictionary<ushort, RFMode> antennaRFModes = new Dictionary<ushort, RFMode>();
        /// <summary>
        /// Same rebuild-on-read pattern as AntennaConfigs, for RF modes.
        /// </summary>
        public Dictionary<ushort, RFMode> AntennaRFModes
        {
            get
            {
                antennaRFModes.Clear();
                foreach (ushort index in AntennaXRef.Values)
                {
                    antennaRFModes.Add(index, Config.Antennas[index].GetRFMode());
                }

                return antennaRFModes;
            }
            private set { }

        }

        /// <summary>
        /// Gets or sets the RF config for each antenna
        /// </summary>
        Dictionary<ushort, AntennaRfConfig> antennaRfConfigs = new Dictionary<ushort, AntennaRfConfig>();
        /// <summary>
        /// Same pattern. A failed query stops the filling and returns the entries read so far.
        /// </summary>
        public Dictionary<ushort, AntennaRfConfig> AntennaRfConfigs
        {
            get
            {
                antennaRfConfigs.Clear();
                try
                {
                    foreach (ushort index in AntennaXRef.Values)
                    {
                        antennaRfConfigs.Add(index, Config.Antennas[index].GetRfConfig());
                    }
                }
                catch { }

                return antennaRfConfigs;
            }
            // For each entry whose key does not exceed the number of available antennas, applies
            // only what differs. First the power index, then the RF mode when its index lies
            // inside RfModeTable, then the stop trigger type and value, unless the model name
            // contains FX9500_MODEL_NAME_PREFIX. A failed write is kept in LastErrorMessage and
            // the rest continue. Any change raises ANTENNA_EVENT for that key.
            set
            {

                // The loop variable config hides the config field. Config, the property, still
                // reaches the field.
                foreach (KeyValuePair<ushort, AntennaRfConfig> config in value)
                {
                    bool hasChanges = false;
                    if (config.Key <= Config.Antennas.AvailableAntennas.Length)
                    {
                        //Update Transmit Power Index from combo box
                        AntennaConfig antennaConfig = Config.Antennas[config.Key].GetConfig();
                        if (antennaConfig.TransmitPowerIndex != config.Value.TransmitPowerIndex)
                        {
                            antennaConfig.TransmitPowerIndex = config.Value.TransmitPowerIndex;
                            try
                            {
                                Config.Antennas[config.Key].SetConfig(antennaConfig);
                                hasChanges = true;
                            }
                            catch (Exception ex)
                            {
                                LastErrorMessage = ex.Message;
                            }

                        }
                        //Update RF Mode from dropdown
                        if ((Config.Antennas[config.Key].GetRFMode().TableIndex != config.Value.RfModeTableIndex) && RfModeTable.Count > 0 && config.Value.RfModeTableIndex < RfModeTable.Count)
                        {
                            try
                            {
                                // The table index is the flat position from CreateRfModeTable.
                                RFMode rfMode = new RFMode(config.Value.RfModeTableIndex, 0);
                                Config.Antennas[config.Key].SetRFMode(rfMode);
                                hasChanges = true;
                            }
                            catch (Exception ex)
                            {
                                LastErrorMessage = ex.Message;
                            }
                        }


                        if (this.modelName.Contains(FX9500_MODEL_NAME_PREFIX))
                            continue;

                        AntennaRfConfig antennaRfConfig = Config.Antennas[config.Key].GetRfConfig();
                        //Update Stop Condition fields
                        if ((antennaRfConfig.AntennaStopTriggerConfig.StopTriggerType != config.Value.AntennaStopTriggerConfig.StopTriggerType) ||
                                (antennaRfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue != config.Value.AntennaStopTriggerConfig.AntennaStopConditionValue))
                        {
                            antennaRfConfig.AntennaStopTriggerConfig.StopTriggerType = config.Value.AntennaStopTriggerConfig.StopTriggerType;
                            antennaRfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = config.Value.AntennaStopTriggerConfig.AntennaStopConditionValue;
                            try
                            {
                                Config.Antennas[config.Key].SetRfConfig(antennaRfConfig);
                                hasChanges = true;
                            }
                            catch (Exception ex)
                            {
                                LastErrorMessage = ex.Message;
                            }
                        }

                        if (hasChanges)
                        {
                            ObservablePropertyChangedEventArgs e = new ObservablePropertyChangedEventArgs("ANTENNA_EVENT", this.HostName, config.Key);
                            RaisePropertyChanged(e);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Gets a value or tag reads by antennas
        /// </summary>
        public uint a01 { get { return _a01; } }
        public uint a02 { get { return _a02; } }
        public uint a03 { get { return _a03; } }
        public uint a04 { get { return _a04; } }
        public uint a05 { get { return _a05; } }
        public uint a06 { get { return _a06; } }
        public uint a07 { get { return _a07; } }
        public uint a08 { get { return _a08; } }

        #region GPI & GPO


        #region GPIO
        /// <summary>
        /// Maps a GPI port number to whether it is high. InitializeGPI fills it and GPI status
        /// events update it.
        /// </summary>
        Dictionary<ushort, bool> fxReaderGPI = new Dictionary<ushort, bool>();
        Dictionary<ushort, bool> fxReaderGPO = new Dictionary<ushort, bool>();
        /// <summary>
        /// Time of the last accepted write per GPO port. Together with gpoUpdateDelay it throttles
        /// writes in SetGPOValue.
        /// </summary>
        Dictionary<ushort, DateTime> gpoLastAccessTime = new Dictionary<ushort, DateTime>();
        TimeSpan gpoUpdateDelay = new TimeSpan(0, 0, 0, 0, 333);


        /// <summary>
        /// Rules applied by the start and stop status events. Every Setup_Reader_Connection
        /// replaces it with an empty list.
        /// </summary>
        public List<GPOTrigger> GPOTriggers { get; set; }
        /// <summary>
        /// A rule that sets GPO Port to State when the event given by EventIndex occurs, with
        /// EventType and EventData as text. EventData is shown only for the match, no-match and
        /// no-tag-found events, and its units only for no-tag-found.
        /// </summary>
        [Serializable]
        public class GPOTrigger
        {
            public long TriggerID { get; set; }
            public int EventIndex { get; set; }
            public string EventType { get; set; }
            public string EventData { get; set; }
            public Visibility EventDataVisibility
            {
                get
                {
                    if (EventIndex == MATCH_TAG || EventIndex == NO_MATCH_TAG || EventIndex == NO_TAG_FOUND_WITHIN)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
            }
            public Visibility EventDataUnitsVisibility
            {
                get
                {
                    if (EventIndex == NO_TAG_FOUND_WITHIN)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
            }
            public int GPOPortCount { get; set; }
            List<ushort> ports;
            /// <summary>
            /// Rebuilt on every read as 1 to GPOPortCount, in the same list instance.
            /// </summary>
            public List<ushort> Ports
            {
                get
                {
                    ports.Clear();
                    for (ushort index = 1; index <= GPOPortCount; index++)
                    {
                        ports.Add(index);
                    }
                    return ports;
                }
            }
            public ushort Port { get; set; }
            public bool State { get; set; }

            public GPOTrigger()
            {
                EventIndex = 0;
                EventType = "";
                EventData = "";
                Port = 0;
                State = false;

                ports = new List<ushort>();
            }

            /// <summary>
            /// Event codes compared with EventIndex. In this class only READ_START and READ_STOP
            /// are acted on, in the status handler.
            /// </summary>
            public static int ANY_TAG_ATL = 1;
            public static int SOME_TAG_MISSING_ATL = 2;
            public static int NO_TAG_ATL = 3;
            public static int ALL_TAG_ATL = 4;
            public static int MATCH_TAG = 5;
            public static int NO_MATCH_TAG = 6;
            public static int NO_TAG_FOUND_WITHIN = 7;
            public static int READ_START = 8;
            public static int READ_STOP = 9;
        }

        #endregion GPIO

        /// <summary>
        /// Gets GPI Ports
        /// </summary>
        public Dictionary<ushort, bool> FxReaderGPI
        {
            get
            {
                return fxReaderGPI;
            }
        }
        /// <summary>
        /// Gets GPO Ports
        /// </summary>
        public Dictionary<ushort, bool> FxReaderGPO
        {
            get
            {
                return fxReaderGPO;
            }
        }
        /// <summary>
        /// Ports are 1-based in Config.GPI. An exception ends the loop and keeps the ports already
        /// added.
        /// </summary>
        private void InitializeGPI()
        {
            fxReaderGPI.Clear();
            try
            {
                for (ushort index = 1; index <= Config.GPI.Length; index++)
                {
                    fxReaderGPI.Add(index, Config.GPI[index].PortState == GPIs.GPI_PORT_STATE.GPI_STATE_HIGH);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Also stamps every port's last access as now, so SetGPOValue drops any write to a GPO
        /// within 333 ms of this call. The reset timer is disabled.
        /// </summary>
        private void InitializeGPO()
        {
            fxReaderGPO.Clear();
            gpoLastAccessTime.Clear();
            gpoResetTimer.IsEnabled = false;
            try
            {
                for (ushort index = 1; index <= Config.GPO.Length; index++)
                {
                    fxReaderGPO.Add(index, Config.GPO[index].PortState == GPOs.GPO_PORT_STATE.GPO_STATE_HIGH);
                    gpoLastAccessTime.Add(index, DateTime.Now);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Created in Initialize, started by SetGPOValue, and disabled by InitializeGPO and by its
        /// own tick.
        /// </summary>
        DispatcherTimer gpoResetTimer;
        /// <summary>
        /// Runs once per start. It drives every port low through SetGPOValue, with gpoIsResetting
        /// set so those writes do not restart the timer, then disables the timer. A port written in
        /// the last 333 ms is skipped and stays high.
        /// </summary>
        private void gpoResetTimer_Tick(object sender, EventArgs e)
        {
            gpoIsResetting = true;

            // reset all GPOs to low
            for (ushort i = 1; i <= Config.GPO.Length; i++)
            {
                SetGPOValue(i, false);
            }

            gpoIsResetting = false;
            gpoResetTimer.IsEnabled = false;
        }
        /// <summary>
        /// Seconds before the automatic reset to low. 0 disables the reset.
        /// </summary>
        int _gpoResetDuration = 0;
        public int GPOResetDuration
        {
            get
            {
                return _gpoResetDuration;
            }
            set
            {
                SetProperty(ref _gpoResetDuration, value);
            }
        }
        bool _isAutoGPOReset = true;
        public bool IsAutoGPOReset
        {
            get
            {
                return _isAutoGPOReset;
            }
            set
            {
                SetProperty(ref _isAutoGPOReset, value);
            }
        }
        /// <summary>
        /// Sets the state of a GPO port
        /// </summary>
        /// <param name="id">GPO port number</param>
        /// <param name="value">New port state</param>
        public void SetGPOValue(ushort id, bool value)
        {
            // Writes only to a port in 1 to Config.GPO.Length whose state differs and whose last
            // write is over 333 ms old. Writes at 0 ms and 200 ms keep only the first; one at 400
            // ms is accepted. An accepted write raises GPO_EVENT and, when GPOResetDuration is
            // above 0, sets the interval and starts the reset timer. Errors, such as a port
            // missing from the maps before InitializeGPO, are ignored.
            try
            {
                if (id > 0 && id <= Config.GPO.Length && (gpoLastAccessTime[id] + gpoUpdateDelay) < DateTime.Now && fxReaderGPO[id] != value)
                {
                    Config.GPO[id].PortState = value ? GPOs.GPO_PORT_STATE.GPO_STATE_HIGH : GPOs.GPO_PORT_STATE.GPO_STATE_LOW;
                    fxReaderGPO[id] = value;
                    gpoLastAccessTime[id] = DateTime.Now;
                    if (GPOResetDuration > 0 && !gpoIsResetting)
                    {
                        gpoResetTimer.Interval = new TimeSpan(0, 0, 0, GPOResetDuration);
                        gpoResetTimer.Start();
                    }
                    RaisePropertyChanged("GPO_EVENT");
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion GPI & GPO

        #region Tag Operations

        #region RF Mode

        /// <summary>
        /// Gets a list of available RF modes
        /// </summary>
        List<RfMode> _rfModes = new List<RfMode>();
        /// <summary>
        /// Flattens every capability RF mode table into one list with a running index, so tables of
        /// 3 and 2 entries give indexes 0 to 4. RegionTypeCode reads the first entry, and the
        /// AntennaRfConfigs setter passes the index to the reader.
        /// </summary>
        private void CreateRfModeTable()
        {
            _rfModes.Clear();
            uint index = 0;
            for (int i = 0; i < ReaderCapabilities.RFModes.Length; i++)
            {
                RFModeTable rfModeTable = ReaderCapabilities.RFModes[i];
                for (int j = 0; j < rfModeTable.Length; j++)
                {
                    RfMode rfMode = new RfMode(GetRFModeTableEntry(rfModeTable[j]), index);
                    _rfModes.Add(rfMode);
                    index++;
                }
            }
        }
        /// <summary>
        /// Copies the SDK entry field by field into the application's own entry type.
        /// </summary>
        private RFModeTableEntry GetRFModeTableEntry(rfid.api.RFModeTableEntry rFModeTableEntry)
        {
            return new RFModeTableEntry
            {
                ModeIdentifier = rFModeTableEntry.ModeIdentifier,

                BdrValue = rFModeTableEntry.BdrValue,

                Modulation = rFModeTableEntry.Modulation,

                PieValue = rFModeTableEntry.PieValue,

                MinTariValue = rFModeTableEntry.MinTariValue,

                MaxTariValue = rFModeTableEntry.MaxTariValue,

                StepTariValue = rFModeTableEntry.StepTariValue,


                SpectralMaskIndicator = rFModeTableEntry.SpectralMaskIndicator,

                ForwardLinkModulationType = rFModeTableEntry.ForwardLinkModulationType,

                EPCHAGTCConformance = rFModeTableEntry.EPCHAGTCConformance
            };
        }
        public List<RfMode> RfModeTable
        {
            get
            {
                return _rfModes;
            }
        }

        #endregion RF Mode


        #region Wait Access
        /// <summary>
        /// Performs the read wait access operation
        /// </summary>
        /// <returns> TagData object with read wait access information</returns>
        public TagData ReadWaitAccess(string tag, ReadAccessParams readAccessParams, AntennaInfo antennaInfo, string pwd)
        {
            return reader.Actions.TagAccess.ReadWait(tag, readAccessParams, antennaInfo);
        }

        /// <summary>
        /// Performs the write wait access operation
        /// </summary>
        public void WriteWaitAccess(string tag, WriteAccessParams writeAccessParams, AntennaInfo antennaInfo, string pwd)
        {
            reader.Actions.TagAccess.WriteWait(tag, writeAccessParams, antennaInfo);
        }
        /// <summary>
        /// Performs the lock wait access operation
        /// </summary>
        public void LockWaitAccess(string tag, LockAccessParams lockAccessParams, AntennaInfo antennaInfo, string pwd)
        {
            reader.Actions.TagAccess.LockWait(tag, lockAccessParams, antennaInfo);
        }
        /// <summary>
        /// Performs the kill wait access operation
        /// </summary>
        public void KillWaitAccess(string tag, KillAccessParams killAccessParams, AntennaInfo antennaInfo, string pwd)
        {
            reader.Actions.TagAccess.KillWait(tag, killAccessParams, antennaInfo);
        }

        /// <summary>
        /// Performs the write wait access operation
        /// </summary>
        public void WriteWaitEPCAccess(string tag, WriteSpecificFieldAccessParams writeAccessParams, AntennaInfo antennaInfo, string pwd)
        {

            // RE readers get a plain EPC-bank write at byte offset 4 with the same password and
            // data; other readers use the SDK's tag ID write. Both calls pass null antenna info.
            if (ReaderType == READERTYPE.RE)
            {
                WriteAccessParams accessParams = new WriteAccessParams();
                accessParams.MemoryBank = MEMORY_BANK.MEMORY_BANK_EPC;
                accessParams.AccessPassword = writeAccessParams.AccessPassword;
                accessParams.ByteOffset = 4;
                accessParams.WriteDataLength = writeAccessParams.WriteDataLength;
                accessParams.WriteData = writeAccessParams.WriteData;
                reader.Actions.TagAccess.WriteWait(tag, accessParams, null);
            }
            else
            {
                reader.Actions.TagAccess.WriteTagIDWait(tag, writeAccessParams, null);
            }


        }

        #endregion Wait Access

        #endregion Tag Operations

        #endregion MANAGEMENT APIs

        #region INVENTORY

        #region variables

        /// <summary>
        /// Inventory time summed over runs by the stop status event and InventoryStop. ClearTags
        /// keeps it, so ReadRate after a clear still includes the time of earlier runs.
        /// </summary>
        TimeSpan totalReadTime = TimeSpan.Zero;
        bool _displayed = true;

        /// <summary>
        /// Always the raw reader's live state. The setter does nothing.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return reader.IsConnected;
            }
            set
            {
            }
        }

        public uint UniqueReadsCount
        {
            get
            {
                return (uint)_uniqueTagsTable.Count;
            }
        }

        public uint ReadsCount
        {
            get
            {
                return _readsCount;
            }
        }

        public uint ReadRate
        {
            // While running, divides the reads by the seconds since this run started plus the
            // earlier total: 600 reads over 20 plus 10 seconds gives 20. When stopped, divides by
            // the total read time, or returns the last rate when no time has been counted.
            get
            {
                if (IsInventoryRunning)
                {
                    uint readRate = 0;
                    try
                    {
                        readRate = (uint)(ReadsCount / Math.Abs((DateTime.Now - InventoryStartTime).TotalSeconds + totalReadTime.TotalSeconds));
                        _lastReadRate = readRate;
                    }
                    catch (Exception)
                    {
                        readRate = _lastReadRate;
                    }
                    return readRate;
                }
                if (totalReadTime.TotalSeconds > 0)
                {
                    return (uint)(ReadsCount / totalReadTime.TotalSeconds);
                }
                return _lastReadRate;
            }
        }

        public sbyte RSSI
        {
            get
            {
                return _rssi;
            }
        }

        public int ScanReads { get; set; }

        /// <summary>
        /// Requires the enable flag, no update in progress and a live LLRP link. IsEnabledWithRM
        /// also accepts an RM session.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _enabled && !_updateInProgress && IsConnected;
            }
            set
            {
                _enabled = value;
                RaisePropertyChanged("READER_ENABLED");
            }
        }

        public bool IsEnabledWithRM
        {
            get
            {
                return _enabled && !_updateInProgress && (IsConnected || isRMConnected);
            }
        }

        public bool IsDataDisplayed
        {
            get
            {
                return _displayed;
            }
            set
            {
                _displayed = value;
                RaisePropertyChanged("READER_DATADISPLAYED");
            }
        }

        public TimeSpan TotalReadTime
        {
            get
            {
                return totalReadTime;
            }
            set
            {
                totalReadTime = value;
            }
        }

        public bool IsValidForFirmwareUpdate
        {
            get
            {
                return isValidForFirmwareUpdate;
            }
            set
            {
                SetProperty(ref isValidForFirmwareUpdate, value);
            }
        }

        public bool IsSelected { get; set; }

        public string discoverHostName { get { return base.discoverHostName; } set { base.discoverHostName = value; } }

        /// <summary>
        /// Base value first. When it is empty, the radio firmware version from the cached system
        /// info.
        /// </summary>
        public string firmwareVersion
        {
            get
            {
                if (string.IsNullOrEmpty(base.firmwareVersion) && systemInfo != null)
                {
                    return systemInfo.RadioFirmwareVersion;
                }
                return base.firmwareVersion;
            }
            set
            {
                base.firmwareVersion = value;
            }
        }

        public uint TimeoutMilliseconds { get { return reader.TimeoutMilliseconds; } set { reader.TimeoutMilliseconds = value; } }

        /// <summary>
        /// Events, Actions and Config are null until Connect builds them.
        /// </summary>
        public IEvents Events { get { return events; } }

        public IActions Actions { get { return actions; } }

        public IConfig Config { get { return config; } }

        public SUPPORTED_BAUDRATE BaudRate { get { return reader.BaudRate; } set { reader.BaudRate = value; } }

        public string Comport { get { return reader.Comport; } set { reader.Comport = value; } }

        public uint Port { get { return base.Port; } set { base.Port = value; } }

        public SecureConnectionInfo SecureConnectionInfo { get { return reader.SecureConnectionInfo; } set { reader.SecureConnectionInfo = value; } }

        /// <summary>
        /// The snapshot from the last Connect, not live values.
        /// </summary>
        public IReaderCapabilities ReaderCapabilities { get { return readerCapabilities; } }

        public VersionInfo VersionInfo { get { return reader.VersionInfo; } }

        public string BluetoothAddress { get; set; }

        public bool IsPinging { get; set; }

        public DateTime TimeConnected { get; set; }

        /// <summary>
        /// Returns a list of all available channels
        /// </summary>
        ///<param name="region">String containing region code</param>
        ///<returns>List containing Strings representing available channel indicies</returns>
        public List<string> GetChannels(string region)
        {
            return new List<string>();
        }

        #endregion variables


        #region NXPInventory

        /// <summary>
        /// Refuses during an update or without the capability. Otherwise it lists antennas 1 to
        /// NumAntennaSupported, each with OP_PER_ANTENNA, and hands them to InventoryStart. There
        /// the list selects the EAS scan only when an access-read setting is on; otherwise it
        /// becomes a plain inventory on those antennas. A true result means InventoryStart
        /// returned, since InventoryStart records its own failures instead of throwing.
        /// </summary>
        public bool NXPInventoryStart()
        {
            try
            {
                if (UpdateInProgress == true)
                {
                    return false;
                }
                if (ReaderCapabilities.IsNXPCommandSupported == false)
                {
                    return false;
                }

                ushort[] supportedAntIDs = new ushort[ReaderCapabilities.NumAntennaSupported];
                for (uint i = 0; i < supportedAntIDs.Length; i++)
                {
                    supportedAntIDs[i] = (ushort)(i + 1);
                }
                OPERATION_QUALIFER[] opQual = new rfid.api.OPERATION_QUALIFER[ReaderCapabilities.NumAntennaSupported];
                for (uint i = 0; i < opQual.Length; i++)
                {
                    opQual[i] = OPERATION_QUALIFER.OP_PER_ANTENNA;
                }

                AntennaInfo antInfo = new AntennaInfo(supportedAntIDs, opQual);
                InventoryStart(antInfo);
                return true;
            }
            catch (InvalidUsageException Iex)
            {
                Globals.Log("FxReader.NXPInventoryStart - InvalidUsageException: " + Iex.VendorMessage);
                LastErrorMessage = Iex.Message;
                LastRFIDResult = RFIDResults.RFID_API_UNKNOWN_ERROR;
                return false;
            }
            catch (OperationFailureException ofex)
            {
                Globals.Log("FxReader.NXPInventoryStart - OperationFailureException: " + ofex.Result + " : " + ofex.StatusDescription);
                LastOperationFailureException = ofex;
                LastErrorMessage = ofex.StatusDescription;
                LastRFIDResult = ofex.Result;
                return false;
            }
            catch (Exception e)
            {
                Globals.Log("FxReader.NXPInventoryStart - Exception: " + e.Message);
                return false;
            }

        }
        #endregion NXPInventory


        /// <summary>
        ///Single round Inventory with the Reader in Soft Trigger.
        ///This method will Perform inventory for a single Round.
        /// </summary>
        public void InventorySingleRound()
        {
            //Save the current trigger before making to 1 round inventorty
            STOP_TRIGGER_TYPE currentStopTriggerType = triggerInfo.StopTrigger.Type;
            // Sets the stop trigger to one attempt, marks the run as single-round for the stop
            // event, and starts. The saved trigger type and count are put back once InventoryStart
            // returns.
            ushort currentNumAttempts = triggerInfo.StopTrigger.NumAttempts.N;

            triggerInfo.StopTrigger.Type = STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_NUM_ATTEMPTS;
            triggerInfo.StopTrigger.NumAttempts.N = 1;
            Globals.IsSingleRoundInventory = true;
            InventoryStart();

            //Restore trigger
            triggerInfo.StopTrigger.Type = currentStopTriggerType;
            triggerInfo.StopTrigger.NumAttempts.N = currentNumAttempts;
        }


        /// <summary>
        /// Remembers that temperature refresh was on when a triggered start turned it off, so the
        /// stop event can turn it on again.
        /// </summary>
        bool refreshPreviousState = false;
        /// <summary>
        /// Does nothing during an update. With any non-immediate trigger, temperature refresh and
        /// its toggle are turned off for the run. It clears earlier access operations, then runs
        /// either the access-read sequence (TID and/or user memory, per settings) or a plain
        /// inventory on the enabled antennas with an optional RSSI post filter. Failures are
        /// recorded, not thrown.
        /// </summary>
        public void InventoryStart(AntennaInfo antennaInfo = null)
        {
            refreshPreviousState = false;

            if (UpdateInProgress == true)
            {
                return;
            }

            if (triggerInfo.StartTrigger.Type != START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE ||
                triggerInfo.StopTrigger.Type != STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE)
            {

                // RefreshTemperature's setter applies a change only when the triggers are
                // immediate or no inventory runs, so with a triggered start it depends on the
                // inventory flag being clear.
                if (RefreshTemperature)
                {
                    refreshPreviousState = RefreshTemperature;
                }
                RefreshTemperature = false;
                IsToggleChecked = false;
                EnableToggle = false;
                RaisePropertyChanged("EnableToggle");
                TemperatureImagePath = "/Assets/tempGray.png";
                RefreshBtnToolTip = "Disabled due to trigger set!";
            }

            try
            {
                if (TagFocusEnabled)
                {
                    EnableTagFocus();
                }

                // Cleared on each start, so only the operations added below run. InventoryStop
                // chooses between stopping a sequence and stopping inventory by this list's
                // length.
                Actions.TagAccess.OperationSequence.DeleteAll();

                //If Settigns Properties Access are True.....
                if (Globals.Settings.AccessOpModeTID || Globals.Settings.AccessOpModeUserData)
                {
                    if (Globals.Settings.AccessOpModeTID)
                    {
                        TagAccess.Sequence.Operation operationTID = new TagAccess.Sequence.Operation();

                        // setting read operation as Access operation code
                        operationTID.AccessOperationCode = ACCESS_OPERATION_CODE.ACCESS_OPERATION_READ;
                        operationTID.ReadAccessParams.MemoryBank = MEMORY_BANK.MEMORY_BANK_TID;
                        operationTID.ReadAccessParams.ByteCount = 0;
                        operationTID.ReadAccessParams.ByteOffset = 0;
                        operationTID.ReadAccessParams.AccessPassword = 0;
                        Actions.TagAccess.OperationSequence.Add(operationTID);

                    }
                    if (Globals.Settings.AccessOpModeUserData)//userdata
                    {
                        TagAccess.Sequence.Operation operationUserData = new TagAccess.Sequence.Operation();

                        // setting read operation as Access operation code
                        operationUserData.AccessOperationCode = ACCESS_OPERATION_CODE.ACCESS_OPERATION_READ;
                        operationUserData.ReadAccessParams.MemoryBank = MEMORY_BANK.MEMORY_BANK_USER;
                        operationUserData.ReadAccessParams.ByteCount = 0;
                        operationUserData.ReadAccessParams.ByteOffset = 0;
                        operationUserData.ReadAccessParams.AccessPassword = 0;
                        Actions.TagAccess.OperationSequence.Add(operationUserData);
                    }
                    // Without an antenna list, the access sequence runs with an empty access
                    // filter. With one, as from NXPInventoryStart, the EAS scan runs instead.
                    if (antennaInfo == null)
                    {
                        AccessFilter accessFilter = new AccessFilter();
                        Actions.TagAccess.OperationSequence.PerformSequence(accessFilter, triggerInfo, antennaInfo);

                    }
                    else
                    {
                        //NXP Scan
                        Actions.TagAccess.NXP.PerformEASScan(triggerInfo, antennaInfo);

                    }
                }
                else
                {
                    List<ushort> enabledAntennas = new List<ushort>();
                    // A position is enabled when its slot (position % 9) in AntennaEnableForReads
                    // is true. The antenna ID, not the position, goes into the list.
                    foreach (ushort antID in AntennaXRef.Keys)
                    {
                        if (AntennaEnableForReads[antID % AntennaEnableForReads.Length])
                            enabledAntennas.Add(AntennaXRef[antID]);

                    }

                    // With no enabled antennas and no list from the caller, it returns without
                    // starting.
                    if (enabledAntennas.Count == 0 && antennaInfo == null)
                        return;
                    if (antennaInfo == null)
                        antennaInfo = new AntennaInfo(enabledAntennas.ToArray());
                    // With a GPI start trigger, the run counts as started now. The stop event
                    // keeps it marked running for this trigger type.
                    if (triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_GPI_WITH_TIMEOUT)
                    {
                        IsInventoryRunning = true;
                    }

                    PostFilter postFilter = null;
                    // Only an RSSI range is used, and both limits are cast to sbyte.
                    if (_filterRssi)
                    {
                        postFilter = new rfid.api.PostFilter();
                        // post filter only supports RSSIRange filters
                        postFilter.UseRSSIRangeFilter = true;

                        // set the required values for the filter
                        postFilter.RssiRangeFilter.MatchRange = MATCH_RANGE.RSSI_LOWER_UPPER;

                        postFilter.RssiRangeFilter.PeakRSSILowerLimit = (sbyte)RssiLowerValue;
                        postFilter.RssiRangeFilter.PeakRSSIUpperLimit = (sbyte)RssiUperValue;
                    }

                    Actions.Inventory.Perform(postFilter, triggerInfo, antennaInfo);
                }
            }
            catch (OperationFailureException ofEx)
            {
                Globals.Log("FxReader.InventoryStart - Operation Failure Exception: " + ofEx.Result + " : " + ofEx.StatusDescription);
                LastOperationFailureException = ofEx;
                LastErrorMessage = ofEx.StatusDescription;
                LastRFIDResult = ofEx.Result;
            }
            catch (InvalidUsageException Iex)
            {
                Globals.Log("FxReader.InventoryStart - Invalid Usage Exception: " + Iex.VendorMessage);
                LastErrorMessage = Iex.Message;
                LastRFIDResult = RFIDResults.RFID_API_UNKNOWN_ERROR;
            }
            catch (Exception e)
            {
                Globals.Log("FxReader.InventoryStart - Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Stops inventory operation on the reader.  This method is called automatically when stop trigger condition is reached.
        /// </summary>
        public void InventoryStop()
        {
            // Clears IsInventoryRunning first, so a stop event arriving afterwards does not add
            // this run's time to totalReadTime a second time. Tag focus is undone. Then the access
            // sequence is stopped if one was set up, or else the inventory is stopped and the
            // reader's tags purged. Errors are ignored.
            StopTagMovingMoniterTimer();
            IsInventoryRunning = false;
            try
            {
                if (_tagFocusFilter != null)
                {
                    DisableTagFocus();
                }
                if (Actions.TagAccess.OperationSequence.Length > 0)
                {//Stop inventory operation with access command
                    Actions.TagAccess.OperationSequence.StopSequence();
                }
                else
                {
                    //no access command - Plain inventory outpur
                    Actions.Inventory.Stop();
                    Actions.PurgeTags();
                }

                // Adding Read Time after manual stop
                totalReadTime += (DateTime.Now - InventoryStartTime);
            }
            catch (Exception)
            {
            }
        }

        #endregion INVENTORY

        #region MISC

        /// <summary>
        /// Reads the first two digits as years after 2000 and the next three as the day of the
        /// year: "21045..." gives 2021, day 45, so 2021-02-14. Text with any letter, or shorter
        /// than 5 characters, gives "   -". A conversion failure gives "    -".
        /// </summary>
        string GetManufacturingDate(string serialNumber)
        {
            try
            {
                if (!string.IsNullOrEmpty(serialNumber) && Regex.IsMatch(serialNumber, "[a-zA-Z]"))
                {
                    return "   -";
                }
                if (string.IsNullOrEmpty(serialNumber)
                                || serialNumber.Length < 5)
                {
                    return "   -";
                }

                int year = Convert.ToInt32(serialNumber.Substring(0, 2));
                int day = Convert.ToInt32(serialNumber.Substring(2, 3));
                DateTime d = new DateTime(year + 2000, 1, 1).AddDays(day - 1);
                return d.ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {
                return "    -";
            }
        }

        /// <summary>
        /// Maps the numeric codes the reader reports to the text CountryCode shows. Dictionary.Add
        /// throws on a repeated key.
        /// </summary>
        void InitializeCountryCodes()
        {
            // http://www.atsc.org/wp-content/uploads/2015/03/3-006r5-ISO-3166-1-2-Country-Codes.pdf
            countryCodes = new Dictionary<int, string>();
            countryCodes.Add(0x000, "US/CA");
            countryCodes.Add(0x020, "AR"); // Argentina
            countryCodes.Add(0x024, "AU"); // Australia
            countryCodes.Add(0x04C, "BR"); // Brazil
            countryCodes.Add(0x074, "KH"); // Cambodia
            countryCodes.Add(0x07C, "CA"); // Canada
            countryCodes.Add(0x090, "LK"); // Sri Lanka
            countryCodes.Add(0x098, "CL"); // Chile
            countryCodes.Add(0x09C, "CN"); // China
            countryCodes.Add(0x09E, "TW"); // Taiwan
            countryCodes.Add(0x0AA, "CO"); // Colombia
            countryCodes.Add(0x158, "HK"); // Hong Kong
            countryCodes.Add(0x164, "IN"); // India
            countryCodes.Add(0x168, "ID"); // Indonesia
            countryCodes.Add(0x178, "IL"); // Israel
            countryCodes.Add(0x188, "JP"); // Japan
            countryCodes.Add(0x19A, "KR"); // Korea
            countryCodes.Add(0x1CA, "MY"); // Malaysia
            countryCodes.Add(0x1E4, "MX"); // Mexico
            countryCodes.Add(0x22A, "NZ"); // New Zealand
            countryCodes.Add(0x25C, "PE"); // Peru
            countryCodes.Add(0x260, "PH"); // Philippines
            countryCodes.Add(0x283, "RU"); // Russia
            countryCodes.Add(0x2AA, "SA"); // Saudi Arabia
            countryCodes.Add(0x2BE, "SG"); // Singapore
            countryCodes.Add(0x2C6, "ZA"); // South Africa
            countryCodes.Add(0x31B, "TM"); // Turkmenistan
            countryCodes.Add(0x310, "AE"); // United Arab Emirates
            countryCodes.Add(0x348, "US"); // USA
            countryCodes.Add(0x35A, "UY"); // Uruguay
            countryCodes.Add(0x35E, "VE"); // Venezuela
            countryCodes.Add(0x2C0, "VN"); // Vietnam
            countryCodes.Add(0x1A2, "LA"); // Laos
            countryCodes.Add(0x008, "AL"); // Albania
            countryCodes.Add(0x028, "AT"); // Austria
            countryCodes.Add(0x032, "BD"); // Bangladesh
            countryCodes.Add(0x038, "BE"); // Belgium
            countryCodes.Add(0x044, "BO"); // Bolivia
            countryCodes.Add(0x046, "BA"); // Bosnia-Herzegovina
            countryCodes.Add(0x064, "BG"); // Bulgaria
            countryCodes.Add(0x0BC, "CR"); // Costa Rica
            countryCodes.Add(0x0BF, "HR"); // Croatia
            countryCodes.Add(0x0C4, "CY"); // Cyprus
            countryCodes.Add(0x0CB, "CZ"); // Czech Rep.
            countryCodes.Add(0x0D0, "DK"); // Denmark
            countryCodes.Add(0x0D6, "DO"); // Dominican Republic
            countryCodes.Add(0x0DA, "EC"); // Ecuador
            countryCodes.Add(0x0DE, "SV"); // El Salvador
            countryCodes.Add(0x0E9, "EE"); // Estonia
            countryCodes.Add(0x0F6, "FI"); // Finland
            countryCodes.Add(0x0FA, "FR"); // France
            countryCodes.Add(0x10C, "GE"); // Georgia
            countryCodes.Add(0x114, "DE"); // Germany
            countryCodes.Add(0x12C, "GR"); // Greece
            countryCodes.Add(0x140, "GT"); // Guatemala
            countryCodes.Add(0x154, "HN"); // Honduras
            countryCodes.Add(0x15C, "HU"); // Hungary
            countryCodes.Add(0x160, "IS"); // Iceland
            countryCodes.Add(0x174, "IE"); // Ireland
            countryCodes.Add(0x17C, "IT"); // Italy
            countryCodes.Add(0x1AC, "LV"); // Latvia
            countryCodes.Add(0x1B6, "LI"); // Liechtenstein
            countryCodes.Add(0x1B8, "LT"); // Lithuania
            countryCodes.Add(0x1BA, "LU"); // Luxembourg
            countryCodes.Add(0x1D6, "MT"); // Malta
            countryCodes.Add(0x1F2, "MD"); // Moldova
            countryCodes.Add(0x22E, "NI"); // Nicaragua
            countryCodes.Add(0x210, "NL"); // Netherlands
            countryCodes.Add(0x242, "NO"); // Norway
            countryCodes.Add(0x268, "PL"); // Poland
            countryCodes.Add(0x26C, "PT"); // Portugal
            countryCodes.Add(0x276, "PR"); // Puerto Rico
            countryCodes.Add(0x282, "RO"); // Romania
            countryCodes.Add(0x2BF, "SK"); // Slovakia
            countryCodes.Add(0x2C1, "SI"); // Slovenia
            countryCodes.Add(0x2D4, "ES"); // Spain
            countryCodes.Add(0x2F4, "CH"); // Switzerland
            countryCodes.Add(0x2F0, "SE"); // Sweden
            countryCodes.Add(0x2FC, "TH"); // Thailand
            countryCodes.Add(0x318, "TR"); // Turkey
            countryCodes.Add(0x33A, "EU"); // United Kingdom
            countryCodes.Add(0x352, "VI"); // United States Virgin Islands
        }



        bool shouldAntennaEnable = true;
        public bool ShouldAntennaEnable { get { return shouldAntennaEnable; } set { shouldAntennaEnable = value; RaisePropertyChanged("ShouldAntennaEnable"); } }

        public bool IsToggleChecked { get { return isToggleChecked; } set { isToggleChecked = value; RaisePropertyChanged("IsToggleChecked"); } }


        /// <summary>
        /// Display text set by GetTemperature and cleared by StopTemperatureThread.
        /// </summary>
        string currentTemperature = "";

        public string CurrentTemperature
        {
            get { return currentTemperature; }
            set { currentTemperature = value; RaisePropertyChanged("CurrentTemperature"); }
        }

        /// <summary>
        /// The temperature polling thread. Disconnect and StopTemperatureThread abort it.
        /// </summary>
        Thread thread;

        /// <summary>
        /// A background thread, so it does not keep the process running. It polls until
        /// gettempShoulddRun is cleared or an update starts.
        /// </summary>
        void StartTemperatureThread()
        {
            thread = new Thread(new ThreadStart(GetTemperatureThread));
            thread.IsBackground = true;
            gettempShoulddRun = true;
            TemperatureImagePath = "/Assets/tempGreen.png";
            thread.Start();
        }

        Thread reconnectThread;
        /// <summary>
        /// Gate for TryAutoConnect and for the AutoConnect path in Connect. Login, the
        /// disconnection handler, SetCableLossCompensation and the user-app start set it.
        /// Disconnect, Logout, SetDHCPConfig and a successful TryAutoConnect clear it.
        /// </summary>
        private bool IsAutoConnectRequired = false;

        void StartAutoConnectThread()
        {
            try
            {
                IsAutoConnectRequired = true;
                reconnectThread = new Thread(new ThreadStart(TryAutoConnect));
                reconnectThread.IsBackground = true;
                reconnectThread.Start();
            }
            catch (Exception)
            {
            }

        }

        DispatcherTimer AutoConnectTimer;

        /// <summary>
        /// Tries to reconnect. If that throws, as TryAutoConnect does on RM errors, it logs in
        /// again and retries once, ignoring a second failure. The user-app and cloud methods also
        /// call it directly with null arguments.
        /// </summary>
        private void AutoConnectTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                TryAutoConnect();
            }
            catch
            {
                try
                {
                    Login();
                    TryAutoConnect();
                }
                catch
                {
                }
            }
        }

        bool isRMConnected = false;

        /// <summary>
        /// Set by Restart. While it is set, the disconnection handler removes the reader from
        /// Globals.ConnectedReaders instead of pinging and re-arming auto-connect.
        /// </summary>
        private bool isRebootRequested = false;

        /// <summary>
        /// Acts only when reconnection is wanted, LLRP is down, no update runs (unless cable
        /// compensation is in progress) and no cloud or user-app operation is under way. It asks RM
        /// for the LLRP service health and client state and reconnects only when the health is
        /// FAILURE and no LLRP client is connected. Setup_Reader_Connection runs through
        /// Globals.UIDispatcher.Invoke, which blocks until it finishes, and success stops the
        /// timer. RM errors are rethrown to the caller.
        /// </summary>
        private void TryAutoConnect()
        {
            if (IsAutoConnectRequired && !IsConnected && (!UpdateInProgress || CableCompensationValueChangedInProgress) &&
                !isCloudOperation && !IsUserAppStartStopInProgress)
            {
                bool isConnect = false;
                try
                {
                    HEALTH_STATUS LLRP_STATUS = ReaderManagement.GetHealthStatus(SERVICE_ID.LLRP);

                    LLRPConnectionStatus llrpConnectionStatus = ReaderManagement.LLRPConnection.GetLLRPConnectionStatus();
                    if (LLRP_STATUS == HEALTH_STATUS.FAILURE && llrpConnectionStatus.IsConnected == false)
                    {
                        Globals.UIDispatcher.Invoke(() =>
                        {
                            isConnect = Setup_Reader_Connection();
                        });

                        if (isConnect == true)
                        {
                            IsAutoConnectRequired = false;
                            AutoConnectTimer.Stop();
                        }

                    }
                }
                catch (Exception e)
                {
                    throw e;
                }

            }

        }

        /// <summary>
        /// Stops polling, aborts a live thread and clears the display.
        /// </summary>
        void StopTemperatureThread()
        {
            //Stop thread
            gettempShoulddRun = false;
            try
            {
                if (thread != null && thread.IsAlive)
                    thread.Abort();
            }
            catch
            {
            }


            TemperatureImagePath = "/Assets/tempGray.png";
            CurrentTemperature = "";
        }

        /// <summary>
        /// Loop condition for the polling thread. Disconnect, StopTemperatureThread and the
        /// disconnection handler clear it.
        /// </summary>
        bool gettempShoulddRun = false;
        /// <summary>
        /// Takes one reading every 25 seconds and ignores errors. The loop also ends when an update
        /// starts.
        /// </summary>
        void GetTemperatureThread()
        {
            while (gettempShoulddRun && !UpdateInProgress)
            {
                try
                {
                    GetTemperature();
                }
                catch
                {
                }
                Thread.Sleep(25000);
            }
        }

        public void StartGetBatteryLevel()
        {
        }

        /// <summary>
        /// Gets Temperature
        /// </summary>
        public void GetTemperature()
        {
            // Skipped during an update. RE readers report the PA temperature, other readers the
            // ambient one. The text is first set to a blank and 200 ms later to the reading, such
            // as "42.5°C", which makes two notifications even when the reading repeats. The icon
            // then follows TemperatureThresholdCheck. A session error from RM turns auto refresh
            // off and grays the icon.
            float currentTemperature = 0.0f;
            if (this.UpdateInProgress)
            {
                return;
            }
            try
            {
                if (ReaderType == READERTYPE.RE)
                {
                    currentTemperature = ReaderManagement.Temperature.PATemperature;
                }
                else
                {
                    currentTemperature = ReaderManagement.Temperature.AmbientTemperature;
                }

                CurrentTemperature = " ";
                Thread.Sleep(200);
                CurrentTemperature = currentTemperature.ToString() + "°C";

                TemperatureThresholdCheck(currentTemperature);
            }
            catch (OperationFailureException ofex)
            {
                if (ofex.VendorMessage.Contains("Error Code: 65535") || ofex.VendorMessage.Contains("Invalid session Id"))
                {
                    RefreshTemperature = false;
                    TemperatureImagePath = "/Assets/tempGray.png";
                    RaisePropertyChanged("TemperatureImagePath");
                    RefreshBtnToolTip = "Disabled due to RM logged out!";
                    IsToggleChecked = false;
                }
            }
            catch
            {
            }


        }

        /// <summary>
        /// Sets the temperature image according to the model thresholds
        /// </summary>
        /// <param name="tempertureValue">Current temperature</param>
        public void TemperatureThresholdCheck(float tempertureValue)
        {

            // Uses the cached _model, so the model must have been read or set before. Each of
            // three model literals has its own bands. The first gives low at -40 or below, warning
            // from 75 up to 85 and critical from 85, so 80 is orange. The second gives critical
            // from 127. The third gives warning from 100 up to 103 and critical from 103. Other
            // readings are green; a model matching no literal keeps its icon.
            if (_model.IndexOf("FX7500") >= 0)
            {
                if (tempertureValue <= -40)
                {
                    TemperatureImagePath = "/Assets/tempRedLow.png";

                }
                else if (tempertureValue >= 75 && tempertureValue < 85)
                {
                    TemperatureImagePath = "/Assets/tempOrange.png";
                }
                else if (tempertureValue >= 85)
                {
                    TemperatureImagePath = "/Assets/tempRedCritical.png";

                }
                else
                {
                    TemperatureImagePath = "/Assets/tempGreen.png";
                }
            }
            if (_model.IndexOf("FX9600") >= 0)
            {
                if (tempertureValue <= -40)
                {
                    TemperatureImagePath = "/Assets/tempRedLow.png";
                }
                else if (tempertureValue >= 127 && tempertureValue < 127)
                {
                    TemperatureImagePath = "/Assets/tempOrange.png";
                }
                else if (tempertureValue >= 127)
                {
                    TemperatureImagePath = "/Assets/tempRedCritical.png";
                }
                else
                {
                    TemperatureImagePath = "/Assets/tempGreen.png";
                }
            }
            if (_model.IndexOf("RE40") >= 0)
            {
                if (tempertureValue <= -40)
                {
                    TemperatureImagePath = "/Assets/tempRedLow.png";
                }
                else if (tempertureValue >= 100 && tempertureValue < 103)
                {
                    TemperatureImagePath = "/Assets/tempOrange.png";
                }
                else if (tempertureValue >= 103)
                {
                    TemperatureImagePath = "/Assets/tempRedCritical.png";
                }
                else
                {
                    TemperatureImagePath = "/Assets/tempGreen.png";
                }
            }
        }
        public string BatteryImagePath { get; set; }
        string temperatureImagePath = "/Assets/tempGray.png";
        public string TemperatureImagePath
        {
            get
            {
                return temperatureImagePath;
            }
            set
            {
                SetProperty(ref temperatureImagePath, value);
            }
        }

        bool enableToggle = false;
        public bool EnableToggle
        {
            get
            {
                return enableToggle;
            }
            set
            {
                SetProperty(ref enableToggle, value);
            }
        }

        bool refreshTemperature = false;
        /// <summary>
        /// Applied only when both triggers are immediate or no inventory runs. Otherwise the value
        /// is dropped, but the notification still fires. True takes a reading at once and starts
        /// polling; false stops polling. triggerInfo must not be null.
        /// </summary>
        public bool RefreshTemperature
        {
            get
            {
                return refreshTemperature;
            }
            set
            {
                if ((triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE && triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE) || (!IsInventoryRunning))
                {
                    if (value) // Enable temperture refresh
                    {
                        GetTemperature();
                        StartTemperatureThread();
                        RefreshBtnToolTip = "Toggle to disable temperature auto refresh";
                    }
                    else // Desable temperture refresh
                    {
                        StopTemperatureThread();
                        RefreshBtnToolTip = "Toggle to enable temperature auto refresh";
                    }
                    refreshTemperature = value;
                }
                RaisePropertyChanged("RefreshTemperature");
            }
        }

        string refreshBtnToolTip = "Toggle to enable temperature auto refresh";
        public string RefreshBtnToolTip
        {
            get
            {
                return refreshBtnToolTip;
            }
            set
            {
                refreshBtnToolTip = value;
                RaisePropertyChanged("RefreshBtnToolTip");
            }
        }

        public string ScannerID { get; set; }

        public ScannerDevice Scanner { get; set; }

        public string ScannerImagePath { get; set; }

        public string BatteryLevel { get; set; }

        public string PowerLevel { get; set; }

        public string TempLevel { get; set; }

        public string SSIComPort { get; set; }

        /// <summary>
        /// Wrapped with the events model and the SDK arguments. RaisePropertyChanged has no
        /// side-effect case for READ_NOTIFY, so the event goes straight to subscribers. Errors are
        /// ignored.
        /// </summary>
        private void Events_ReadNotify(object sender, rfid.api.Events.ReadEventArgs readEventArgs)
        {
            try
            {
                RaisePropertyChanged(new ObservablePropertyChangedEventArgs("READ_NOTIFY", Events, readEventArgs));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Handled by the STATUS_NOTIFY case before subscribers see it.
        /// </summary>
        private void Events_StatusNotify(object sender, rfid.api.Events.StatusEventArgs statusEventArgs)
        {
            try
            {
                RaisePropertyChanged(new ObservablePropertyChangedEventArgs("STATUS_NOTIFY", Events, statusEventArgs));
            }
            catch (Exception)
            {

            }
        }

        public void RaisePropertyChangedEvent(string propertyEvent)
        {
            RaisePropertyChanged(propertyEvent);
        }

        /// <summary>
        /// Wraps a name with HostName and no payload. The default name is the calling member's.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string v = null)
        {
            RaisePropertyChanged(new ObservablePropertyChangedEventArgs(v, this.HostName, null));
        }

        /// <summary>
        /// Runs the side effects for named events, then passes a copy of the arguments to
        /// PropertyChanged subscribers, using the handler captured at entry. Exceptions in either
        /// phase are ignored, so a failed side effect still lets subscribers run.
        /// </summary>
        protected void RaisePropertyChanged(ObservablePropertyChangedEventArgs args)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            try
            {
                switch (args.PropertyName)
                {
                    case "ANTENNA_EVENT":
                        {
                            // A payload above 0 refreshes the view for that antenna number; 0 or
                            // no payload rebuilds all views. Each refresh runs synchronously on
                            // the UI dispatcher.
                            if (args.EventArgs != null)
                            {
                                if ((ushort)args.EventArgs > 0)
                                {
                                    Globals.UIDispatcher.Invoke(() =>
                                    {
                                        RefreshAntennas((ushort)args.EventArgs);
                                        RefreshAdvancedAntennas();
                                    });
                                }
                                else
                                {
                                    Globals.UIDispatcher.Invoke(() =>
                                    {
                                        RefreshAntennas();
                                        RefreshAdvancedAntennas();
                                    });
                                }
                            }
                            else
                            {
                                Globals.UIDispatcher.Invoke(() =>
                                {
                                    RefreshAntennas();
                                    RefreshAdvancedAntennas();
                                });
                            }
                        }
                        break;
                    case "STATUS_NOTIFY":
                        if (args.EventArgs != null)
                        {
                            rfid.api.Events.STATUS_EVENT_TYPE statusType = ((rfid.api.Events.StatusEventArgs)args.EventArgs).StatusEventData.StatusEventType;
                            rfid.api.Events.StatusEventData data = ((rfid.api.Events.StatusEventArgs)args.EventArgs).StatusEventData;
                            switch (statusType)
                            {
                                case rfid.api.Events.STATUS_EVENT_TYPE.ANTENNA_EVENT:
                                    {
                                        Globals.UIDispatcher.Invoke(() =>
                                        {
                                            RefreshAntennas();
                                            RefreshAdvancedAntennas();
                                        });
                                    }
                                    break;
                                case rfid.api.Events.STATUS_EVENT_TYPE.GPI_EVENT:
                                    {
                                        // The indexer also adds a port that InitializeGPI did not
                                        // list.
                                        ushort portNum = data.GPIEventData.PortNumber;
                                        bool portEvent = data.GPIEventData.GPIEvent;
                                        fxReaderGPI[portNum] = portEvent;
                                    }
                                    break;
                                case rfid.api.Events.STATUS_EVENT_TYPE.INVENTORY_START_EVENT:
                                case rfid.api.Events.STATUS_EVENT_TYPE.ACCESS_START_EVENT:
                                    {
                                        // The READ_START GPO rules run here, each still subject to
                                        // SetGPOValue's 333 ms throttle per port.
                                        IsInventoryRunning = true;
                                        InventoryStartTime = DateTime.Now;
                                        if (GPOTriggers.Find(t => t.EventIndex == GPOTrigger.READ_START) != null)
                                        {
                                            foreach (GPOTrigger trigger in GPOTriggers.FindAll(t => t.EventIndex == GPOTrigger.READ_START))
                                            {
                                                SetGPOValue(trigger.Port, trigger.State);
                                            }
                                        }
                                    }
                                    break;
                                case rfid.api.Events.STATUS_EVENT_TYPE.INVENTORY_STOP_EVENT:
                                case rfid.api.Events.STATUS_EVENT_TYPE.ACCESS_STOP_EVENT:
                                    {
                                        // Time is added only when the run was still marked
                                        // running, so a stop event after InventoryStop adds
                                        // nothing.
                                        if (IsInventoryRunning)
                                        {
                                            totalReadTime += (DateTime.Now - InventoryStartTime);
                                        }
                                        // With a GPI start trigger, the run stays marked running
                                        // after a stop event.
                                        if (triggerInfo.StartTrigger.Type != START_TRIGGER_TYPE.START_TRIGGER_TYPE_GPI_WITH_TIMEOUT)
                                        {
                                            IsInventoryRunning = false;
                                        }
                                        if (GPOTriggers.Find(t => t.EventIndex == GPOTrigger.READ_STOP) != null)
                                        {
                                            foreach (GPOTrigger trigger in GPOTriggers.FindAll(t => t.EventIndex == GPOTrigger.READ_STOP))
                                            {
                                                SetGPOValue(trigger.Port, trigger.State);
                                            }
                                        }
                                        // After triggered or single-round runs, the temperature
                                        // toggle is enabled again, and refresh is restored if
                                        // InventoryStart had turned it off.
                                        if (triggerInfo.StartTrigger.Type != START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE || triggerInfo.StopTrigger.Type != STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE
                                                || Globals.IsSingleRoundInventory)
                                        {
                                            if (refreshPreviousState)
                                            {
                                                RefreshTemperature = true;
                                                IsToggleChecked = true;
                                            }
                                            else
                                            {
                                                IsToggleChecked = false;
                                            }
                                            EnableToggle = true;
                                            refreshPreviousState = false;
                                        }
                                    }
                                    break;
                                case rfid.api.Events.STATUS_EVENT_TYPE.DISCONNECTION_EVENT:
                                    {
                                        // SetCableLossCompensation drops the link itself and
                                        // handles the reconnection, so the event is ignored.
                                        if (CableCompensationValueChangedInProgress)
                                            return;

                                        if (IsRMConnected && IsLogin && !isDHCPChangeCommandInProgress && !isRebootRequested && readerType != READERTYPE.RE)
                                        {
                                            // Ping.Send without a timeout blocks for up to its
                                            // default 5 seconds. If the reader replies,
                                            // IsConnected and RM_MODE are notified and
                                            // auto-connect is armed. If not, temperature polling
                                            // stops and the reader is removed from
                                            // Globals.ConnectedReaders on the list's dispatcher.
                                            Ping pingSender = new Ping();
                                            if (pingSender.Send(IP).Status == IPStatus.Success)
                                            {
                                                RaisePropertyChanged("IsConnected");
                                                RaisePropertyChanged("RM_MODE");
                                                // This setting is used for RestartRequest and DHCP setting changed so that the Auto conenct works
                                                if (isDHCPChangeCommandInProgress == false)
                                                {
                                                    IsAutoConnectRequired = true;
                                                    if (!AutoConnectTimer.IsEnabled)
                                                    {
                                                        AutoConnectTimer.Start();
                                                    }
                                                }
                                                
                                            }
                                            else
                                            {
                                                isRebootRequested = false;
                                                gettempShoulddRun = false;
                                                Globals.ConnectedReaders.CollectionDispatcher.Invoke(delegate
                                                {
                                                    if (Globals.ConnectedReaders.Contains(this))
                                                    {
                                                        Globals.ConnectedReaders.Remove(this);
                                                    }
                                                });
                                            }
                                        }
                                        else
                                        {
                                            // A DHCP change drops the RM state and raises
                                            // DHCPSTatusChange. In every case that reaches here,
                                            // polling stops and the reader leaves
                                            // Globals.ConnectedReaders.
                                            if (isDHCPChangeCommandInProgress == true)
                                            {
                                                IsRMConnected = false;
                                                RaisePropertyChanged("DHCPSTatusChange");
                                            }
                                            gettempShoulddRun = false;
                                            Globals.ConnectedReaders.CollectionDispatcher.Invoke(delegate
                                                                        {
                                                                            if (Globals.ConnectedReaders.Contains(this))
                                                                            {
                                                                                Globals.ConnectedReaders.Remove(this);
                                                                            }
                                                                        });
                                        }
                                    }
                                    break;
                            }
                        }
                        break;

                    case "READER_DISCONNECT":
                        // Notifies IsConnected, then removes the reader from
                        // Globals.ConnectedReaders on the UI dispatcher.
                        RaisePropertyChanged("IsConnected");
                        Globals.UIDispatcher.Invoke(delegate
                        {
                            if (Globals.ConnectedReaders.Contains(this))
                            {
                                Globals.ConnectedReaders.Remove(this);
                            }
                        });
                        break;
                    case "READER_CONNECT":
                        // Adds the reader once, then notifies Firmware and IsConnected.
                        Globals.UIDispatcher.Invoke(delegate
                        {
                            if (!Globals.ConnectedReaders.Contains(this))
                            {
                                Globals.ConnectedReaders.Add(this);
                            }
                        });
                        RaisePropertyChanged("Firmware");
                        RaisePropertyChanged("IsConnected");
                        break;
                    case "AUTO_CONNECT":
                        {
                            // Restores defaults after a timer-driven connection: firmware and
                            // model from the snapshot, all antennas 1 to N enabled and every
                            // pre-filter deleted. It also sets immediate start and stop triggers,
                            // a tag report for every tag, tag event reporting disabled with
                            // new-tag events immediate and the others off, and tag storage at 8192
                            // tags. Trigger and filter choices made before the drop are not kept.
                            firmwareVersion = ReaderCapabilities.FirwareVersion;
                            modelName = ReaderCapabilities.ModelName;
                            updateConnectedAntennaInfo();
                            ushort[] currentIDs = new ushort[Config.Antennas.AvailableAntennas.Length];
                            for (ushort index = 0; index < currentIDs.Length; index++)
                            {
                                currentIDs[index] = (ushort)(index + 1);
                            }
                            enabledAntennaInfo = new AntennaInfo(currentIDs);
                            Actions.PreFilters.DeleteAll();
                            triggerInfo.StartTrigger.Type = START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE;
                            triggerInfo.StopTrigger.Type = STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE;
                            triggerInfo.TagReportTrigger = 1;
                            triggerInfo.EnableTagEventReport = false;
                            triggerInfo.TagEventReportInfo.ReportNewTagEvent = TAG_EVENT_REPORT_TRIGGER.TAG_EVENT_REPORT_TRIGGER_IMMEDIATE;
                            triggerInfo.TagEventReportInfo.ReportTagBackToVisibilityEvent = TAG_EVENT_REPORT_TRIGGER.TAG_EVENT_REPORT_TRIGGER_OFF;
                            triggerInfo.TagEventReportInfo.ReportTagInvisibleEvent = TAG_EVENT_REPORT_TRIGGER.TAG_EVENT_REPORT_TRIGGER_OFF;

                            TagStorageSettings tagStorageSettings = Config.GetTagStorageSettings();
                            tagStorageSettings.MaxTagCount = 8192;
                            Config.SetTagStorageSettings(tagStorageSettings);

                            RaisePropertyChanged("IsConnected");
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (InvalidOperationException)
            {

            }
            catch (Exception)
            {

            }


            try
            {
                if (handler != null)
                {

                    // Subscribers get a new argument object copied from args.
                    handler(this, new ObservablePropertyChangedEventArgs(args));
                }
            }
            catch (InvalidOperationException)
            {

            }
            catch (Exception)
            {

            }

        }

        #region Property supporting methods


        /// <summary>
        /// Sets the value of a field and raises OnPropertyChanged only if the value of the field changes.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            // The notification bypasses the named-event side effects in RaisePropertyChanged. The
            // return value tells callers whether anything changed.
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
                return true;
            }
            return false;
        }
        #endregion Property supporting methods
        public event PropertyChangedEventHandler PropertyChanged;



        #endregion MISC

        public Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig GetConfiguredRegion()
        {
            // Throws on every call. The region methods above go through
            // ReaderManagement.ReaderRegion instead.
            throw new Exception("Function not supported");
        }

        public void SetRegion(string SelectedRegion)
        {
            throw new Exception("Function not supported");
        }

        public void SetRegion(string SelectedRegion, string[] ChannelList)
        {
            throw new Exception("Function not supported");
        }

        public Dictionary<string, string> GetAllSupportedRegions()
        {
            throw new Exception("Function not supported");
        }

        #region Tag Focus

        /// <summary>
        /// Non-null while tag focus is active. InventoryStop uses it to decide whether to undo tag
        /// focus.
        /// </summary>
        PreFilter _tagFocusFilter = null;
        /// <summary>
        /// Saved singulation settings indexed by antenna ID, with slot 0 not filled.
        /// </summary>
        SingulationControl[] _preexistingTagFocusSingulationControl = null;
        public bool TagFocusEnabled { get; set; }
        /// <summary>
        /// True when the firmware text starts with "3".
        /// </summary>
        public bool IsTagFocusSupported
        {
            get
            {
                if (!string.IsNullOrEmpty(Firmware) && Firmware.Substring(0, 1).Equals("3"))
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// True for the same firmware test, or for a model name containing "7000".
        /// </summary>
        public bool IsBuiltinProfilesSupported
        {
            get
            {
                if ((!string.IsNullOrEmpty(Firmware) && Firmware.Substring(0, 1).Equals("3")) || modelName.ToLower().Contains("7000"))
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Runs only on supported firmware. It saves each available antenna's singulation control,
        /// then sets each to state-aware singulation in session S1, inventory state A, SL
        /// deasserted. All pre-filters are then replaced by one state-aware TID-bank filter of 20
        /// bits at bit offset 6. Errors are ignored, possibly after part of this has been applied.
        /// </summary>
        private void EnableTagFocus()
        {
            try
            {
                if (!IsTagFocusSupported)
                    return;

                ushort[] availableAntennaWtihReads = Config.Antennas.AvailableAntennas;
                _preexistingTagFocusSingulationControl = new SingulationControl[Config.Antennas.Length + 1];
                foreach (ushort antennaID in availableAntennaWtihReads)
                {
                    _preexistingTagFocusSingulationControl[antennaID] = Config.GetSingulationControl(antennaID);
                }

                foreach (ushort antennaID in availableAntennaWtihReads)
                {
                    SingulationControl singulationControl = Config.GetSingulationControl(antennaID);
                    singulationControl.Action.PerformStateAwareSingulationAction = true;
                    singulationControl.Session = SESSION.SESSION_S1;
                    singulationControl.Action.InventoryState = INVENTORY_STATE.INVENTORY_STATE_A;
                    singulationControl.Action.SLFlag = SL_FLAG.SL_FLAG_DEASSERTED;

                    Config.SetSingulationControl(singulationControl, antennaID);

                }

                Actions.PreFilters.DeleteAll();
                _tagFocusFilter = new PreFilter();

                byte[] _tagFocusFilterByteTagPattern = new byte[] { 0x80, 0x06, 0x00 };
                _tagFocusFilter.BitOffset = 6;
                _tagFocusFilter.AntennaID = 0;
                _tagFocusFilter.TagPattern = _tagFocusFilterByteTagPattern;
                _tagFocusFilter.TagPatternBitCount = 20;
                _tagFocusFilter.MemoryBank = MEMORY_BANK.MEMORY_BANK_TID;

                _tagFocusFilter.FilterAction = FILTER_ACTION.FILTER_ACTION_STATE_AWARE;

                _tagFocusFilter.StateAwareAction.Target = TARGET.SL_FLAG_ASSERTED_S2;
                _tagFocusFilter.StateAwareAction.Action = STATE_AWARE_ACTION.PERFORM_STATE_AWARE_SINGULATION_ACTION_ON_TAG;

                Actions.PreFilters.Add(_tagFocusFilter);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes only its own filter and restores the saved singulation control of each currently
        /// available antenna. Pre-filters that EnableTagFocus removed are not restored.
        /// </summary>
        private void DisableTagFocus()
        {
            try
            {
                if (_tagFocusFilter != null)
                {
                    Actions.PreFilters.Delete(_tagFocusFilter);
                    _tagFocusFilter = null;
                    if (_preexistingTagFocusSingulationControl != null)
                    {

                        ushort[] availableAntennaWtihReads = Config.Antennas.AvailableAntennas;
                        foreach (ushort antennaID in availableAntennaWtihReads)
                        {
                            Config.SetSingulationControl(_preexistingTagFocusSingulationControl[antennaID], antennaID);

                        }

                        _preexistingTagFocusSingulationControl = null;
                    }
                }
            }
            catch
            {
            }
        }
        #endregion Tag Focus


        #region Custon Pre filter for selective reads

        /// <summary>
        /// Sets the pre filters and singulation control for selective reads
        /// </summary>
        public void SetPreFilter()
        {
            // Replaces all pre-filters with three state-aware EPC-bank filters at bit offset 32:
            // the first a select action, the others singulation actions, each with a bit count of
            // its pattern's bytes times 8. Every available antenna then gets the same singulation
            // control: session S2, state B, SL deasserted, state-aware. The calls go through the
            // IReader reference, which reaches the same Actions and Config. Finally it marks
            // inventory stopped.
            IReader fxReader = this;

            Actions.PreFilters.DeleteAll();

            //First Filter
            PreFilter preFilter = new PreFilter();
            byte[] tagPatternFilter = { 0xe2, 0x00 };
            preFilter.AntennaID = 0;
            preFilter.TagPattern = tagPatternFilter;
            preFilter.TagPatternBitCount = (uint)tagPatternFilter.Length * 8;
            preFilter.BitOffset = 32;
            preFilter.MemoryBank = MEMORY_BANK.MEMORY_BANK_EPC;
            preFilter.FilterAction = FILTER_ACTION.FILTER_ACTION_STATE_AWARE;
            preFilter.StateAwareAction.Target = TARGET.SL_FLAG_DEASSERTED_S0S1S2S3;
            preFilter.StateAwareAction.Action = STATE_AWARE_ACTION.PERFORM_SELECT_ACTION_ON_TAG;
            fxReader.Actions.PreFilters.Add(preFilter);


            //Second Filter - SGTIN pattern
            preFilter = new PreFilter();
            byte[] tagPatternSgtin = { 0x30, 0x34 };
            preFilter.AntennaID = 0;
            preFilter.TagPattern = tagPatternSgtin;
            preFilter.TagPatternBitCount = (uint)tagPatternSgtin.Length * 8;
            preFilter.BitOffset = 32;
            preFilter.MemoryBank = MEMORY_BANK.MEMORY_BANK_EPC;
            preFilter.FilterAction = FILTER_ACTION.FILTER_ACTION_STATE_AWARE;
            preFilter.StateAwareAction.Target = TARGET.SL_FLAG_DEASSERTED_S0S1S2S3;
            preFilter.StateAwareAction.Action = STATE_AWARE_ACTION.PERFORM_STATE_AWARE_SINGULATION_ACTION_ON_TAG;
            fxReader.Actions.PreFilters.Add(preFilter);

            //Third Filter
            preFilter = new PreFilter();
            byte[] tagPattern = { 0x11 };
            preFilter.AntennaID = 0;
            preFilter.TagPattern = tagPattern;
            preFilter.TagPatternBitCount = (uint)tagPattern.Length * 8;
            preFilter.BitOffset = 32;
            preFilter.MemoryBank = MEMORY_BANK.MEMORY_BANK_EPC;
            preFilter.FilterAction = FILTER_ACTION.FILTER_ACTION_STATE_AWARE;
            preFilter.StateAwareAction.Target = TARGET.SL_FLAG_DEASSERTED_S0S1S2S3;
            preFilter.StateAwareAction.Action = STATE_AWARE_ACTION.PERFORM_STATE_AWARE_SINGULATION_ACTION_ON_TAG;
            fxReader.Actions.PreFilters.Add(preFilter);

            //Antennas SingulationControl
            SingulationControl singulationControl = new SingulationControl();
            singulationControl.Session = SESSION.SESSION_S2;
            singulationControl.Action.InventoryState = INVENTORY_STATE.INVENTORY_STATE_B;
            singulationControl.Action.SLFlag = SL_FLAG.SL_FLAG_DEASSERTED;
            singulationControl.Action.PerformStateAwareSingulationAction = true;

            foreach (ushort antennaID in Config.Antennas.AvailableAntennas)
            {
                fxReader.Config.SetSingulationControl(singulationControl, antennaID);
            }

            IsInventoryRunning = false;
        }


        /// <summary>
        /// Deletes all pre filters
        /// </summary>
        public void DeletePreFilter()
        {
            Actions.PreFilters.DeleteAll();
        }

        #endregion Custon Pre filter for selective reads

        public bool IsLogin
        {
            // RM session state. It throws NullReferenceException when ReaderManagement is null.
            get
            {
                return ReaderManagement.IsLoggedIn;
            }
        }

        /// <summary>
        /// Pattern shared by the RM wrappers below. An OperationFailureException whose vendor
        /// message reports an invalid session or contains "logout" leads to a 2-second wait, a new
        /// Login and one retry, whose errors propagate. Other errors are rethrown.
        /// </summary>
        public UserAppInfo[] GetInstalledApps()
        {
            try
            {
                return ReaderManagement.UserApp.List();
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();

                    return ReaderManagement.UserApp.List();
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// While true, TryAutoConnect does nothing, so the timer does not reconnect during the app
        /// change.
        /// </summary>
        private bool IsUserAppStartStopInProgress = false;

        /// <summary>
        /// Starting with LLRP connected drops the link, logs in and starts the app; after 500 ms,
        /// auto-connect is armed and tried at once. Without LLRP, it only logs in and starts the
        /// app. Stopping runs only while LLRP is down and RM is connected: the timer is paused,
        /// then it logs in, stops the app, tries an auto-connect at once and rearms the timer.
        /// Errors are ignored, and the in-progress flag is cleared at the end.
        /// </summary>
        public void StartOrStopUserApplication(string AppName, bool IsStarted)
        {
            if (IsStarted == true)
            {
                try
                {
                    if (reader.IsConnected == true)
                    {
                        IsUserAppStartStopInProgress = true;
                        reader.Disconnect();
                        RaisePropertyChanged("IsConnected");
                        Login();
                        ReaderManagement.UserApp.Start(AppName);
                        Thread.Sleep(500); //This is to give reader some delay to start the app before we check the status
                        IsUserAppStartStopInProgress = false;
                        IsAutoConnectRequired = true;
                        AutoConnectTimer_Tick(null, null);
                        if (!AutoConnectTimer.IsEnabled)
                        {
                            AutoConnectTimer.Start();
                        }
                        RaisePropertyChanged("RM_MODE");
                    }
                    else
                    {
                        Login();
                        ReaderManagement.UserApp.Start(AppName);
                    }


                }
                catch { }
            }
            else
            {
                try
                {
                    IsUserAppStartStopInProgress = true;
                    if (!IsConnected && isRMConnected)
                    {
                        this.AutoConnectTimer.Stop();
                        Login();
                        ReaderManagement.UserApp.Stop(AppName);
                        IsUserAppStartStopInProgress = false;
                        AutoConnectTimer_Tick(null, null);
                        if (!AutoConnectTimer.IsEnabled)
                        {
                            AutoConnectTimer.Start();
                        }
                    }

                }
                catch { }
            }
            IsUserAppStartStopInProgress = false;
        }

        /// <summary>
        /// IsRunning is both the starting value and the result passed by reference. The return is
        /// the updated value.
        /// </summary>
        public bool GetStatusofRunningApp(string AppName, bool IsRunning)
        {
            try
            {
                ReaderManagement.UserApp.GetRunStatus(AppName, ref IsRunning);

                return IsRunning;
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    ReaderManagement.UserApp.GetRunStatus(AppName, ref IsRunning);

                    return IsRunning;
                }
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Same retry pattern as GetInstalledApps, used here for the auto-start setting.
        /// </summary>
        public void AutoStartUserApp(string AppName, bool IsAutoStart)
        {
            try
            {
                ReaderManagement.UserApp.AutoStart(AppName, IsAutoStart);
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    ReaderManagement.UserApp.AutoStart(AppName, IsAutoStart);
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void UninstallSelectedApp(string AppName)
        {
            try
            {
                ReaderManagement.UserApp.Uninstall(AppName);
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    ReaderManagement.UserApp.Uninstall(AppName);
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void InstallSelectedPackage(string PackagePath)
        {
            try
            {

                ReaderManagement.UserApp.Install(PackagePath);
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    ReaderManagement.UserApp.Install(PackagePath);
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Holds isCloudOperation for the call so TryAutoConnect waits, and clears it on every
        /// exit. Failures return false and leave their text in ErrorOnUserApp: the status
        /// description when an OperationFailureException has one, otherwise the message.
        /// </summary>
        public bool IsEnrolledToCloud()
        {
            isCloudOperation = true;
            try
            {
                try
                {
                    var response = ReaderManagement.CloudCommunication.IsEnrolledToCloud();
                    isCloudOperation = false;

                    return response;
                }
                catch (OperationFailureException Ofex)
                {
                    if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                    {
                        Thread.Sleep(2000);
                        Login();
                        var response = ReaderManagement.CloudCommunication.IsEnrolledToCloud();
                        isCloudOperation = false;

                        return response;
                    }
                    else
                    {
                        throw Ofex;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            catch (Exception ex)
            {
                OperationFailureException ofEx = ex as OperationFailureException;
                if (ofEx != null && !string.IsNullOrEmpty(ofEx.StatusDescription))
                {
                    Globals.Log("Error in Enroll to Cloud " + ofEx.StatusDescription);
                    ErrorOnUserApp = ofEx.StatusDescription;
                    isCloudOperation = false;
                    return false;
                }
                Globals.Log("Error in Enroll to Cloud " + ex.Message);
                ErrorOnUserApp = ex.Message;
                isCloudOperation = false;
                return false;
            }
        }

        /// <summary>
        /// Same flow as IsEnrolledToCloud, for the connection state.
        /// </summary>
        public bool IsConnectedToCloud()
        {
            isCloudOperation = true;
            try
            {
                try
                {
                    var response = ReaderManagement.CloudCommunication.IsConnectedToCloud();
                    isCloudOperation = false;

                    return response;
                }
                catch (OperationFailureException Ofex)
                {
                    if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                    {
                        Thread.Sleep(2000);
                        Login();
                        var response = ReaderManagement.CloudCommunication.IsConnectedToCloud();
                        isCloudOperation = false;

                        return response;
                    }
                    else
                    {
                        throw Ofex;
                    }
                }
            }
            catch (Exception ex)
            {
                OperationFailureException ofEx = ex as OperationFailureException;
                if (ofEx != null && !string.IsNullOrEmpty(ofEx.StatusDescription))
                {
                    Globals.Log("Error in Enroll to Cloud " + ofEx.StatusDescription);
                    ErrorOnUserApp = ofEx.StatusDescription;
                    isCloudOperation = false;
                    return false;
                }
                Globals.Log("Error in Enroll to Cloud " + ex.Message);
                ErrorOnUserApp = ex.Message;
                isCloudOperation = false;
                return false;
            }
        }

        /// <summary>
        /// IsEnrolled true disenrolls; false enrolls and records the auto-connect choice. Both
        /// paths log in first, ignoring the login result, and return the enrollment state
        /// afterwards, so a successful disenroll returns false.
        /// </summary>
        public bool EnrollorDisenrollCloud(bool isAutoConnect, string ClaimCode, bool IsEnrolled)
        {
            isCloudOperation = true;
            try
            {
                if (IsEnrolled == true)
                {
                    Login();
                    ReaderManagement.CloudCommunication.DisEnrollFromCloud(ClaimCode);
                    var disenrollResponse = ReaderManagement.CloudCommunication.IsEnrolledToCloud();
                    isCloudOperation = false;
                    return disenrollResponse;
                }
                else
                {
                    Login();
                    ReaderManagement.CloudCommunication.EnrollToCloud(isAutoConnect, ClaimCode);
                    AutoConnectToCloud = isAutoConnect;
                    var enrollResponse = ReaderManagement.CloudCommunication.IsEnrolledToCloud();
                    isCloudOperation = false;
                    return enrollResponse;
                }
            }
            catch (Exception e)
            {
                OperationFailureException ofEx = e as OperationFailureException;
                if (ofEx != null && !string.IsNullOrEmpty(ofEx.StatusDescription))
                {
                    Globals.Log("Error in Enroll to Cloud " + ofEx.StatusDescription);
                    ErrorOnUserApp = ofEx.StatusDescription;
                    isCloudOperation = false;
                    return false;
                }
                Globals.Log("Error in Enroll to Cloud " + e.Message);
                ErrorOnUserApp = e.Message;
                isCloudOperation = false;
                return false;
            }
        }
        private bool isCloudOperation = false;
        /// <summary>
        /// No login before the first try. The result is the enrollment state read through
        /// IsEnrolledToCloud, which clears isCloudOperation itself. Any failure returns false.
        /// </summary>
        public bool EnrollToCloud(bool isAutoConnect, string ClaimCode)
        {
            isCloudOperation = true;
            try
            {
                try
                {
                    ReaderManagement.CloudCommunication.EnrollToCloud(isAutoConnect, ClaimCode);
                    var response = IsEnrolledToCloud();
                    isCloudOperation = false;
                    return response;
                }
                catch (OperationFailureException Ofex)
                {
                    if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                    {
                        Thread.Sleep(2000);
                        Login();

                        ReaderManagement.CloudCommunication.EnrollToCloud(isAutoConnect, ClaimCode);
                        var response = IsEnrolledToCloud();
                        isCloudOperation = false;
                        return response;
                    }
                    else
                    {
                        throw Ofex;
                    }
                }
            }
            catch
            {
                isCloudOperation = false;
                return false;
            }
        }

        /// <summary>
        /// After disenrolling, reads the enrollment state, waits 5 seconds, logs in and tries an
        /// auto-connect once. Returns that state, or false on any failure.
        /// </summary>
        public bool DisenrollCloudCommunication(string ClaimCode)
        {
            isCloudOperation = true;
            try
            {
                try
                {
                    ReaderManagement.CloudCommunication.DisEnrollFromCloud(ClaimCode);
                    var response = IsEnrolledToCloud();
                    isCloudOperation = false;
                    Thread.Sleep(5000);
                    Login();
                    AutoConnectTimer_Tick(null, null);

                    return response;
                }
                catch (OperationFailureException Ofex)
                {
                    if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                    {
                        Thread.Sleep(2000);
                        Login();

                        ReaderManagement.CloudCommunication.DisEnrollFromCloud(ClaimCode);
                        var response = IsEnrolledToCloud();
                        isCloudOperation = false;
                        Thread.Sleep(5000);
                        Login();
                        AutoConnectTimer_Tick(null, null);

                        return response;
                    }
                    else
                    {
                        throw Ofex;
                    }
                }
            }
            catch
            {
                isCloudOperation = false;
                return false;
            }
        }

        /// <summary>
        /// The IsConnected parameter hides the property of the same name and selects the action:
        /// true disconnects from the cloud, false connects. Each path waits 3 seconds before
        /// reading the connection state; the disconnect path then waits 5 more seconds and tries an
        /// auto-connect. On failure the error is logged and the current state is read and returned.
        /// </summary>
        public bool ConnectOrDisconnectCloudCommunication(bool isAutoConnect, bool IsConnected)
        {
            isCloudOperation = true;
            try
            {
                if (IsConnected == true)
                {
                    try
                    {
                        ReaderManagement.CloudCommunication.DisConnectFromCloud();
                        Thread.Sleep(3000);
                        var response = IsConnectedToCloud();
                        isCloudOperation = false;
                        Thread.Sleep(5000);
                        AutoConnectTimer_Tick(null, null);


                        return response;
                    }
                    catch (OperationFailureException Ofex)
                    {
                        if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                        {
                            isCloudOperation = true;
                            Thread.Sleep(2000);
                            Login();

                            ReaderManagement.CloudCommunication.DisConnectFromCloud();
                            Thread.Sleep(3000);
                            var response = IsConnectedToCloud();
                            isCloudOperation = false;
                            Thread.Sleep(5000);
                            AutoConnectTimer_Tick(null, null);

                            return response;
                        }
                        else
                        {
                            throw Ofex;
                        }
                    }
                }
                else
                {
                    try
                    {
                        ReaderManagement.CloudCommunication.ConnectToCloud();

                        Thread.Sleep(3000);
                        var response = IsConnectedToCloud();
                        isCloudOperation = false;

                        return response;
                    }
                    catch (OperationFailureException Ofex)
                    {
                        if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                        {
                            Thread.Sleep(2000);
                            Login();

                            ReaderManagement.CloudCommunication.ConnectToCloud();

                            Thread.Sleep(3000);
                            var response = IsConnectedToCloud();
                            isCloudOperation = false;

                            return response;
                        }
                        else
                        {
                            throw Ofex;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Globals.Log("Error in Enroll to Cloud " + e.Message);
                ErrorOnUserApp = e.Message;
                var resp = IsConnectedToCloud();
                isCloudOperation = false;

                return resp;
            }
        }

        /// <summary>
        /// Same retry pattern as GetInstalledApps.
        /// </summary>
        public NetworkInfo GetNetworkInterfaceSettings(NETWORK_INTERFACE nETWORK_INTERFACE)
        {
            try
            {
                return ReaderManagement.NetworkConfiguration.GetNetworkInterfaceSettings(nETWORK_INTERFACE);
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    return ReaderManagement.NetworkConfiguration.GetNetworkInterfaceSettings(nETWORK_INTERFACE);
                }
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Caches the result in BluetoothInfo, on the retry path as well.
        /// </summary>
        public BluetoothInfo GetBluetoothInfo()
        {
            try
            {
                BluetoothInfo = ReaderManagement.NetworkConfiguration.GetBTConfig();
                return BluetoothInfo;
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    BluetoothInfo = ReaderManagement.NetworkConfiguration.GetBTConfig();
                    return this.BluetoothInfo;
                }
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void SetBluetoothInfo(BluetoothInfo bluetoothInfo)
        {
            try
            {
                ReaderManagement.NetworkConfiguration.SetBTConfig(bluetoothInfo);
                BluetoothInfo = bluetoothInfo;

            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    ReaderManagement.NetworkConfiguration.SetBTConfig(bluetoothInfo);
                    BluetoothInfo = bluetoothInfo;
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

        }
        public void SetNetworkInterfaceSettings(NetworkInfo networkInfo)
        {
            try
            {
                ReaderManagement.NetworkConfiguration.SetNetworkInterfaceSettings(networkInfo);
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    ReaderManagement.NetworkConfiguration.SetNetworkInterfaceSettings(networkInfo);
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Retries once after a new login like the other wrappers, setting both flags again before
        /// the second call.
        /// </summary>
        public void SetDHCPConfig(NetworkInfo networkInfo)
        {
            try
            {
                //This is required as the disconnect event triggers as soon as SetDhcp is set to true.
                //This trigges auto connection.
                isDHCPChangeCommandInProgress = true;
                IsAutoConnectRequired = false;
                ReaderManagement.NetworkConfiguration.SetDHCPConfig(networkInfo);
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    isDHCPChangeCommandInProgress = true;
                    IsAutoConnectRequired = false;
                    ReaderManagement.NetworkConfiguration.SetDHCPConfig(networkInfo);
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same retry pattern as GetInstalledApps.
        /// </summary>
        public LicenseInfo[] AvailableLicenses()
        {
            try
            {
                return ReaderManagement.Licensing.AvailableLicenses();
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    return ReaderManagement.Licensing.AvailableLicenses();
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Logs in, ignoring the result, activates online, then records the server type, URL and
        /// install choice locally. The server type is not passed to the activation call.
        /// </summary>
        public void ActivateOnline(string serverType, string serverURL, string activationID, bool installApp)
        {
            Login();
            ReaderManagement.Licensing.ActivateOnline(serverURL, activationID, installApp);
            LicenseInformation = new LicenseInformation();
            LicenseInformation.ServerType = serverType;
            LicenseInformation.AcquireType = "ON-Line";
            LicenseInformation.InstallRunApp = installApp;
            LicenseInformation.ServerURL = serverURL;
        }

        public void Return(string licenseServerURL, string activationID)
        {
            Login();
            ReaderManagement.Licensing.Return(licenseServerURL, activationID);
        }

        public void ActivateOffline(string licenseBinFileLocation, bool installApp)
        {
            Login();
            ReaderManagement.Licensing.ActivateOffline(licenseBinFileLocation, installApp);
        }

        public SerialPortConfig GetSerialPortConfig()
        {
            try
            {
                SerialPortConfig = ReaderManagement.SerialPortConfiguration.GetSerialConfig(false);
                return SerialPortConfig;
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    SerialPortConfig = ReaderManagement.SerialPortConfiguration.GetSerialConfig(false);
                    return SerialPortConfig;
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Logs in before the first try. The retry logs in again without the 2-second wait.
        /// </summary>
        public void SetSerialPortConfig(SerialPortConfig serialPortConfig)
        {
            try
            {
                Login();
                ReaderManagement.SerialPortConfiguration.SetSerialConfig(serialPortConfig);
                SerialPortConfig = serialPortConfig;
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Login();
                    ReaderManagement.SerialPortConfiguration.SetSerialConfig(serialPortConfig);
                    SerialPortConfig = serialPortConfig;
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public List<string> GetUncommitedMessage()
        {
            return ReaderManagement.GetUncommitedConfigChangesDescriptionList();
        }

        /// <summary>
        /// Logs in first, ignoring the result, and has no retry.
        /// </summary>
        public WireLessDevice GetWirelessDevices()
        {
            Login();
            return ReaderManagement.WirelessConfigurations.GetWireLessList();
        }

        public WireLessProperties GetWireLessProperties()
        {
            try
            {
                return ReaderManagement.WirelessConfigurations.GetWireLessProperties();
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    return ReaderManagement.WirelessConfigurations.GetWireLessProperties();
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public WirelessConfiguredParams GetWirelessConfiguredParams()
        {
            try
            {
                WireLessConfiguredParams = ReaderManagement.WirelessConfigurations.GetWirelessConfiguredParams();
                return WireLessConfiguredParams;
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    WireLessConfiguredParams = ReaderManagement.WirelessConfigurations.GetWirelessConfiguredParams();
                    return WireLessConfiguredParams;
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void DisconnectWireless()
        {
            try
            {
                ReaderManagement.WirelessConfigurations.DisconnectWireless();
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    ReaderManagement.WirelessConfigurations.DisconnectWireless();
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void ConnectWireless(WirelessConfiguredParams wireLessConfiguredParams)
        {

            try
            {
                ReaderManagement.WirelessConfigurations.AddWireless(wireLessConfiguredParams);
                WireLessConfiguredParams = wireLessConfiguredParams;
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    ReaderManagement.WirelessConfigurations.AddWireless(wireLessConfiguredParams);
                    WireLessConfiguredParams = wireLessConfiguredParams;
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void StartTagMovingMoniterTimer()
        {
        }

        public void StopTagMovingMoniterTimer()
        {
        }

        /// <summary>
        /// Only while global inventory runs and tag-moving reporting is on, asks the reader for
        /// stationary tags.
        /// </summary>
        private void TagMovingEventTimer_Tick(object sender, EventArgs e)
        {
            if (Globals.IsInventoryRunning)
            {
                if (triggerInfo.TagEventReportInfo.ReportTagMovingEvent == TAG_MOVING_EVENT_REPORT.TAG_MOVING_EVENT_REPORT_ON)
                    Actions.GetstationaryTags();
            }
        }

        /// <summary>
        /// Filled by GetFxConnectConfig and returned by GetTransmitPowerLevelValues. Null before
        /// the first read.
        /// </summary>
        int[] TransmitPowerLevelValues;

        /// <summary>
        /// Reads the config and the power levels and caches both.
        /// </summary>
        public FxConnect GetFxConnectConfig()
        {
            try
            {
                FxConnect = ReaderManagement.ManageFxConnect.Config;
                TransmitPowerLevelValues = ReaderManagement.ManageFxConnect.TransmitPowerLevelValues;
                return FxConnect;
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    FxConnect = ReaderManagement.ManageFxConnect.Config;
                    TransmitPowerLevelValues = ReaderManagement.ManageFxConnect.TransmitPowerLevelValues;
                    return FxConnect;
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void SetFxConnectConfig(FxConnect fxConnect)
        {
            try
            {
                ReaderManagement.ManageFxConnect.Config = fxConnect;
                FxConnect = fxConnect;
            }
            catch (OperationFailureException Ofex)
            {
                if (Ofex.VendorMessage.IndexOf("Cannot process request ( Invalid session Id )") > -1 || Ofex.VendorMessage.ToLower().IndexOf("logout") > -1)
                {
                    Thread.Sleep(2000);
                    Login();
                    ReaderManagement.ManageFxConnect.Config = fxConnect;
                    FxConnect = fxConnect;
                }
                else
                {
                    throw Ofex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        public int[] GetTransmitPowerLevelValues()
        {
            return TransmitPowerLevelValues;
        }

        /// <summary>
        /// Queries RM on every call, unlike the cached systemInfo used by Login and SerialNumber.
        /// </summary>
        public SystemInfo GetSystemInfo()
        {

            return ReaderManagement.GetSystemInfo();

        }

        #region ScanRMD

        public void OnScanRMDEvent(short eventType, ref string prmdData)
        {
        }

        #endregion ScanRMD
        #endregion IReader Interface

        /// <summary>
        /// Serializable snapshot of a reader's trigger settings as check flags and text fields; the
        /// live trigger object is not serialized. The constructor reads from one reader, and
        /// SetReaderTriggerInfo writes the flags back to any reader.
        /// </summary>
        [Serializable]
        public class FxTriggerInfo
        {
            [NonSerialized]
            private rfid.api.TriggerInfo _triggerInfo = null;
            public bool startTriggerImmediateIsChecked = false;
            public bool startTriggerGPIIsChecked = false;
            public int startTriggerGpiPortSelectedItem = 0;
            public bool startTriggerGpiStateGPIOValue = false;
            public bool stopTriggerImmediateIsChecked = false;
            public bool stopTriggerTagObservationIsChecked = false;
            public string stopTriggerTagObservationNText = String.Empty;
            public bool stopTriggerNumAttemptsIsChecked = false;
            public string stopTriggerNumAttemptsNText = String.Empty;
            public bool stopTriggerDurationIsChecked = false;
            public string stopTriggerDurationNText = String.Empty;
            public bool stopTriggerGPIIsChecked = false;
            public int stopTriggerGpiPortSelectedItem = 0;
            public bool stopTriggerGpiStateGPIOValue = false;
            public string reportTriggerTagsText = String.Empty;
            public string reportTriggerSecText = String.Empty;
            public bool autonomousModeIsChecked = false;
            public int autonomousModeEventTypeSelectedIndex = 0;
            public string autonomousModeEventValueText = string.Empty;

            public FxTriggerInfo(IReader fxReader)
            {
                this._triggerInfo = fxReader.triggerInfo;
                PopulateFxTriggerInfo();
            }

            /// <summary>
            /// Each type flag is true only for its matching trigger type. The event type index is
            /// 0, 1 or 2 for OFF, IMMEDIATE and MODERATED, and stays 0 for any other value.
            /// </summary>
            private void PopulateFxTriggerInfo()
            {
                startTriggerImmediateIsChecked = _triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE;
                startTriggerGPIIsChecked = _triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_GPI_WITH_TIMEOUT;
                startTriggerGpiPortSelectedItem = _triggerInfo.StartTrigger.GPI.PortNumber;
                startTriggerGpiStateGPIOValue = _triggerInfo.StartTrigger.GPI.GPIEvent;
                stopTriggerImmediateIsChecked = _triggerInfo.StopTrigger.Type == (STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE);
                stopTriggerTagObservationIsChecked = _triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_TAG_OBSERVATION;
                stopTriggerTagObservationNText = _triggerInfo.StopTrigger.TagObservation.N.ToString();
                stopTriggerNumAttemptsIsChecked = _triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_NUM_ATTEMPTS;
                stopTriggerNumAttemptsNText = _triggerInfo.StopTrigger.NumAttempts.N.ToString();
                stopTriggerDurationIsChecked = _triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_DURATION;
                stopTriggerDurationNText = _triggerInfo.StopTrigger.Duration.ToString();
                stopTriggerGPIIsChecked = _triggerInfo.StopTrigger.Type == STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_GPI_WITH_TIMEOUT;
                stopTriggerGpiPortSelectedItem = _triggerInfo.StopTrigger.GPI.PortNumber;
                stopTriggerGpiStateGPIOValue = _triggerInfo.StopTrigger.GPI.GPIEvent;
                reportTriggerTagsText = _triggerInfo.TagReportTrigger.ToString();
                reportTriggerSecText = _triggerInfo.ReportTriggers.Period.ToString();
                autonomousModeIsChecked = _triggerInfo.EnableTagEventReport;
                if (_triggerInfo.TagEventReportInfo.ReportNewTagEvent == TAG_EVENT_REPORT_TRIGGER.TAG_EVENT_REPORT_TRIGGER_OFF)
                {
                    autonomousModeEventTypeSelectedIndex = 0;
                }
                if (_triggerInfo.TagEventReportInfo.ReportNewTagEvent == TAG_EVENT_REPORT_TRIGGER.TAG_EVENT_REPORT_TRIGGER_IMMEDIATE)
                {
                    autonomousModeEventTypeSelectedIndex = 1;
                }
                if (_triggerInfo.TagEventReportInfo.ReportNewTagEvent == TAG_EVENT_REPORT_TRIGGER.TAG_EVENT_REPORT_TRIGGER_MODERATED)
                {
                    autonomousModeEventTypeSelectedIndex = 2;
                }
                autonomousModeEventValueText = _triggerInfo.TagEventReportInfo.NewTagEventModeratedTimeoutMilliseconds.ToString();
            }

            /// <summary>
            /// Flags are applied in order, so when several are set the later one wins; both start
            /// flags set gives the GPI trigger. GPI ports are capped at the port count, so with 4
            /// ports a selection of 6 becomes 4. Text that does not parse for its type, such as
            /// "70000" for a ushort, leaves the current value, and blank report texts are skipped.
            /// </summary>
            public void SetReaderTriggerInfo(IReader fxReader)
            {
                if (startTriggerImmediateIsChecked)
                {
                    fxReader.triggerInfo.StartTrigger.Type = START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE;
                }
                if (startTriggerGPIIsChecked)
                {
                    fxReader.triggerInfo.StartTrigger.Type = START_TRIGGER_TYPE.START_TRIGGER_TYPE_GPI_WITH_TIMEOUT;
                    fxReader.triggerInfo.StartTrigger.GPI.PortNumber = startTriggerGpiPortSelectedItem >= fxReader.Config.GPI.Length ? (ushort)fxReader.Config.GPI.Length : (ushort)startTriggerGpiPortSelectedItem;
                    fxReader.triggerInfo.StartTrigger.GPI.GPIEvent = startTriggerGpiStateGPIOValue;
                }
                if (stopTriggerImmediateIsChecked)
                {
                    fxReader.triggerInfo.StopTrigger.Type = STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE;
                }
                if (stopTriggerTagObservationIsChecked)
                {
                    fxReader.triggerInfo.StopTrigger.Type = STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_TAG_OBSERVATION;
                    ushort result = 0;
                    if (ushort.TryParse(stopTriggerTagObservationNText, out result))
                    {
                        fxReader.triggerInfo.StopTrigger.TagObservation.N = result;
                    }
                }
                if (stopTriggerNumAttemptsIsChecked)
                {
                    fxReader.triggerInfo.StopTrigger.Type = STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_NUM_ATTEMPTS;
                    ushort result = 0;
                    if (ushort.TryParse(stopTriggerNumAttemptsNText, out result))
                    {
                        fxReader.triggerInfo.StopTrigger.NumAttempts.N = result;
                    }
                }
                if (stopTriggerDurationIsChecked)
                {
                    fxReader.triggerInfo.StopTrigger.Type = STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_DURATION;
                    UInt32 result = 0;
                    if (UInt32.TryParse(stopTriggerDurationNText, out result))
                    {
                        fxReader.triggerInfo.StopTrigger.Duration = result;
                    }
                }
                if (stopTriggerGPIIsChecked)
                {
                    fxReader.triggerInfo.StopTrigger.Type = STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_GPI_WITH_TIMEOUT;
                    fxReader.triggerInfo.StopTrigger.GPI.PortNumber = stopTriggerGpiPortSelectedItem >= fxReader.Config.GPI.Length ? (ushort)fxReader.Config.GPI.Length : (ushort)stopTriggerGpiPortSelectedItem;
                    fxReader.triggerInfo.StopTrigger.GPI.GPIEvent = stopTriggerGpiStateGPIOValue;
                }
                if (!string.IsNullOrWhiteSpace(reportTriggerTagsText))
                {
                    UInt32 result = 0;
                    if (UInt32.TryParse(reportTriggerTagsText, out result))
                    {
                        fxReader.triggerInfo.TagReportTrigger = result;
                    }
                }
                if (!string.IsNullOrWhiteSpace(reportTriggerSecText))
                {
                    UInt32 result = 0;
                    if (UInt32.TryParse(reportTriggerSecText, out result))
                    {
                        fxReader.triggerInfo.ReportTriggers.Period = result;
                    }
                }
                fxReader.triggerInfo.EnableTagEventReport = autonomousModeIsChecked;
                if (autonomousModeEventTypeSelectedIndex == 0)
                {
                    fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent = TAG_EVENT_REPORT_TRIGGER.TAG_EVENT_REPORT_TRIGGER_OFF;
                }
                if (autonomousModeEventTypeSelectedIndex == 1)
                {
                    fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent = TAG_EVENT_REPORT_TRIGGER.TAG_EVENT_REPORT_TRIGGER_IMMEDIATE;
                }
                if (autonomousModeEventTypeSelectedIndex == 2)
                {
                    fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent = TAG_EVENT_REPORT_TRIGGER.TAG_EVENT_REPORT_TRIGGER_MODERATED;
                    UInt16 result = 0;
                    if (UInt16.TryParse(autonomousModeEventValueText, out result))
                    {
                        fxReader.triggerInfo.TagEventReportInfo.NewTagEventModeratedTimeoutMilliseconds = result;
                    }
                }

            }
        }
    }
}
