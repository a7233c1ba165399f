/*
 * Models one handheld sled reader and its companion scanner as a notifying object, on top of the
 * inherited SDK connection. It covers connection, configuration, inventory, tag access, scanner
 * attachment, firmware update, and battery and temperature polling. Connect resets the error state
 * and builds the capabilities, the RF mode list and the events, actions and config models.
 * Setup_Reader_Connection then wires the SDK handlers, the antenna and metrics tables and the
 * scanner, and announces READER_CONNECT. AddTag keeps a bounded read history, a distinct-ID set,
 * per-antenna counters and a single metrics row, which ReadRate and bound views read. Firmware
 * update runs synchronously: SoftwareUpdate sends scanner commands and polls, once a second, the
 * progress fields that OnScanRMDEvent writes.
 */
using rfid.api;
using static rfid.api.Antennas;
using static rfid.api.TagAccess;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using RFIDReaderTool.Common.Interface;
using static rfid.api.ReaderRegion;
using Symbol.RFID.SDK.Domain.Reader;
using System.Management;
using Microsoft.Win32;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// One handheld sled reader together with its attached scanner. State changes go out through
    /// PropertyChanged. RaisePropertyChanged also acts on special names such as READER_CONNECT,
    /// READER_DISCONNECT and ANTENNA_EVENT before forwarding them.
    /// </summary>
    [Serializable]
    public class HHReader : HHReaderEx, ISerializable, INotifyPropertyChanged, IReader
    {
        public Dictionary<string, object> ReaderSettings { get; set; }
        public int MemoryBank { get; set; }

        private int MAX_TAGS = 0;
        private const int UPDATE_FIRMWARE = 5016;
        private const int STATUS_FALSE = 1;
        /// <summary>
        /// Event type codes that OnScanRMDEvent switches on. Session start records the progress
        /// maximum, the three download codes set the percentage, session end marks completion, and
        /// status marks an error. Any other code is ignored.
        /// </summary>
        private const int SCANNER_UF_SESS_START = 11;
        private const int SCANNER_UF_DL_START = 12;
        private const int SCANNER_UF_DL_PROGRESS = 13;
        private const int SCANNER_UF_DL_END = 14;
        private const int SCANNER_UF_SESS_END = 15;
        private const int SCANNER_UF_STATUS = 16;
        /// <summary>
        /// Passed as a string, together with the reader's IP, to
        /// ScannerDiscovery.ConnectScannerOverIP in AttachScannerDevice.
        /// </summary>
        private const string SSI_PORT = "5087";
        /// <summary>
        /// Has two roles. It is the number of one-second waits SoftwareUpdate allows for the
        /// scanner to attach again after the reboot command. It is also the battery percentage
        /// threshold used by SoftwareUpdate and BatteryThresholdCheck. Changing it changes all of
        /// these at once.
        /// </summary>
        private const int MAX_REBOOT_TIMEOUT = 20;
        /// <summary>
        /// Raised with the special names and ordinary property names alike. Handlers receive an
        /// ObservablePropertyChangedEventArgs copy from RaisePropertyChanged, but a plain
        /// PropertyChangedEventArgs from SetProperty.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Static, so a subscriber receives the readings of every HHReader instance. A handler
        /// added here stays referenced for the lifetime of the process unless it is removed.
        /// </summary>
        public static event EventHandler<Symbol.RFID.SDK.Domain.Reader.ProximityPercentReceivedEventArgs> ProximityPercentReceived;
        /// <summary>
        /// Taken only by AddTag around its queue, set and counter updates.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Held only while a READ_NOTIFY notification is raised. It is separate from _lock, so
        /// raising a notification and updating the tag counters do not wait on the same lock.
        /// </summary>
        private readonly object _object = new object();
        private DispatcherTimer timerGetBattery = new DispatcherTimer();
        /// <summary>
        /// Helper through which inventory start and stop, tag access, locate, singulation, region
        /// and trigger-repeat calls reach the SDK reader.
        /// </summary>
        RFIDLibraryUtility rFIDLibraryUtility = new RFIDLibraryUtility();
        public AvailableBTScanner AvailableBTScanner = new AvailableBTScanner();

        /// <summary>
        /// Start of the current inventory run. It is set by the inventory start events, the
        /// STATUS_NOTIFY start cases and ClearTags. ReadRate reads it, and so do InventoryStop and
        /// the stop handlers when they add a run to totalReadTime.
        /// </summary>
        DateTime InventoryStartTime;

        private Dictionary<int, string> countryCodes;

        /// <summary>
        /// Built anew by GetReaderCaps on each Connect and null before that. The Firmware getter
        /// checks it for null. Reconnect, InitializeTransmitPowerLevelValueStrings and
        /// SetMaxReaderProfile read it without a check.
        /// </summary>
        private IReaderCapabilities readerCapabilities;

        /// <summary>
        /// Created fresh in Connect from the current SDK reader. Events, Actions and Config return
        /// these fields, so they are null before the first successful Connect, and code that reads
        /// Config earlier throws.
        /// </summary>
        private IEvents events;
        private IActions actions;
        private IConfig config;

        /// <summary>
        /// Command ID that StartNewFirmware sends after a completed download. SoftwareUpdate shows
        /// "Rebooting..." right after sending it.
        /// </summary>
        private const int START_NEW_FIRMWARE = 5014;
        /// <summary>
        /// Backing field for Scanner. GetScannerIDXml and GetOnlyScannerIDXml read it directly, so
        /// they throw while no scanner is set.
        /// </summary>
        private ScannerDevice scanner;
        /// <summary>
        /// Chooses how AttachScannerDevice finds the scanner. It also makes IsEnabled read false
        /// over Ethernet and lets SoftwareUpdate skip its COM-name check over Ethernet. Its name is
        /// copied into each ScannerDevice.CommMode.
        /// </summary>
        public ReaderCommunicationMode CommunicationMode { get; set; }
        public bool IsScannerSupported { get; set; }
        /// <summary>
        /// Backing field for IsConnected. That property raises no notification, so views learn
        /// about connection changes only through READER_CONNECT, READER_DISCONNECT or the explicit
        /// IsConnected raise in UpdateInProgress.
        /// </summary>
        private bool isConnect = false;
        public bool BatchModeEventReceived { get; set; }
        string powerLevel = "";
        string tempLevel = "";
        /// <summary>
        /// Public field behind BatteryLevel. Reader_BatteryStatusNotification writes it as a number
        /// followed by "% ", and SoftwareUpdate parses that form. Writing the field directly skips
        /// the notification.
        /// </summary>
        public string batteryLevel;
        string batchModeImg = "/Assets/BatchMode.png";
        private bool enableConnectedAntennas;
        /// <summary>
        /// Last region configuration fetched by GetChannels, GetHopping or SetRegion. SetRegion
        /// fetches a new one only while this is null, so it otherwise works with whatever region
        /// was fetched last.
        /// </summary>
        private Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig RegionsChannels;
        public IRfidReaderInfo rfidReaderInfo;
        public bool IsSSIConnected;
        /// <summary>
        /// True while AttachScannerDeviceAsync polls for the scanner to appear after a port or IP
        /// connect. AttachScannerDevice also sets it just before starting that poll.
        /// </summary>
        public bool WaitingForPNPEvent;
        /// <summary>
        /// Dynamic power value saved by SetMaxReaderProfile before it disables dynamic power.
        /// SwitchToUserProfile writes it back.
        /// </summary>
        private DYNAMIC_POWER UserProfileDynamicPower;
        /// <summary>
        /// Pre-filter that DisableTagFocus deletes. If saved singulation controls exist,
        /// DisableTagFocus also writes them back to each available antenna, using the antenna ID as
        /// the array index.
        /// </summary>
        private rfid.api.PreFilters.PreFilter _tagFocusFilter;
        private rfid.api.Antennas.SingulationControl[] _preexistingTagFocusSingulationControl;
        /// <summary>
        /// When true at an inventory stop, the stop handling turns temperature auto refresh on
        /// again and checks the toggle. InventoryStart and the stop handling both clear it.
        /// </summary>
        private bool refreshPreviousState;

        private string _currentProfileName = string.Empty;
        private string _configName = string.Empty;
        private string _configDescription = string.Empty;
        private string _model = string.Empty;
        private string _firmware = string.Empty;
        private string _readerID = string.Empty;
        private string _updateStatusMessage = "";
        /// <summary>
        /// Default credentials exposed through UserName and Password. While the password is empty
        /// or blank, GetCableLossCompensation reads nothing and returns false.
        /// </summary>
        private string _userName = "admin";
        private string _password = "";
        private string _updateFilePath = "";
        /// <summary>
        /// Error text of the current firmware update. SoftwareUpdate clears it at the start. A
        /// status event sets it, and so does the 30-pass start timeout. A non-empty value ends the
        /// polling loop and selects the message shown to the user.
        /// </summary>
        private string updateError = "";

        /// <summary>
        /// Read history, oldest first. AddTag trims it to MAX_TAGS entries, and Tags returns a copy
        /// made by ToArray.
        /// </summary>
        private Queue<rfid.api.TagData> _tagTable;
        /// <summary>
        /// Distinct tag IDs seen since the last ClearTags. UniqueReadsCount reports its size.
        /// </summary>
        private HashSet<string> _uniqueTagsTable;
        /// <summary>
        /// Total reads since the last ClearTags. Repeats of a tag and reads already dropped from
        /// the history queue still count.
        /// </summary>
        private uint _readsCount;

        public RsmAttribute USBBatchMode { get; set; }
        /// <summary>
        /// The setter notifies on every assignment. AttachScannerDevice and
        /// AttachScannerDeviceAsync replace the value, and the READER_DISCONNECT handling reads its
        /// Port.
        /// </summary>
        public ScannerDevice Scanner
        {
            get => scanner;
            set
            {
                scanner = value;
                RaisePropertyChanged(nameof(Scanner));
            }
        }
        /// <summary>
        /// Backed by the inherited inventoryInProgress field. StartInventory and the stop paths
        /// also set this flag, so each set raises all three notifications.
        /// </summary>
        public bool IsInventoryRunning
        {
            get => inventoryInProgress;
            set
            {
                inventoryInProgress = value;
                // The firmware-update properties read IsInventoryRunning, so they are notified
                // with it.
                RaisePropertyChanged(nameof(IsInventoryRunning));
                RaisePropertyChanged(nameof(IsAvailableForFirmwareUpdate));
                RaisePropertyChanged(nameof(IsSelectedForFirmwareUpdate));
            }
        }
        /// <summary>
        /// The setter notifies once. Reader_BatteryStatusNotification raises the same name again
        /// after each set, so subscribers see two notifications per change.
        /// </summary>
        public string BatteryLevel
        {
            get
            {
                return batteryLevel;
            }
            set
            {
                batteryLevel = value;
                RaisePropertyChanged(nameof(BatteryLevel));
            }
        }
        public string PowerLevel
        {
            get
            {
                return powerLevel;
            }
            set
            {
                powerLevel = value;
                RaisePropertyChanged(nameof(PowerLevel));
            }
        }
        public string TempLevel
        {
            get
            {
                return tempLevel;
            }
            set
            {
                tempLevel = value;
                RaisePropertyChanged(nameof(TempLevel));
            }
        }

        public bool EnableConnectedAntennas
        {
            // The getter ignores the stored field and reports whether no global inventory is
            // running.
            get => !Globals.IsInventoryRunning;
            set
            {
                enableConnectedAntennas = value;
                RaisePropertyChanged(nameof(EnableConnectedAntennas));
            }
        }
        /// <summary>
        /// Region suffix derived from the model name in GetReaderCaps, for example "-FCC" for a
        /// model ending in "-us". It is null until then and keeps its earlier value when the model
        /// name has no hyphen.
        /// </summary>
        public string SKU { get; set; }
        public FxConnect FxConnect { get; set; }
        public SerialPortConfig SerialPortConfig { get; set; }
        public BluetoothInfo BluetoothInfo { get; set; }
        public WirelessConfiguredParams WireLessConfiguredParams { get; set; }
        public LicenseInformation LicenseInformation { get; set; }
        public bool AutoConnectToCloud { get; set; }
        public bool SetRegionInProgress { get; set; }
        public bool IsBluckUpdate { get; set; }

        /// <summary>
        /// SSI Batch Mode
        /// </summary>
        public string BatchModeImg
        {
            get => batchModeImg;
            set
            {
                // SetProperty already notifies when the value changes. The extra
                // RaisePropertyChanged call notifies again, and it does so even when the value is
                // unchanged.
                SetProperty(ref batchModeImg, value); RaisePropertyChanged(nameof(BatchModeImg));
            }
        }

        /// <summary>
        /// Clears the last error state, connects, and requires a regulatory region before
        /// configuring anything. Every failure path disconnects, sets LastRFIDResult and returns
        /// false.
        /// </summary>
        public new bool Connect()
        {
            // Resetting the error state first means callers afterwards see only this attempt's
            // failure. Each catch below fills the fields in again.
            LastOperationFailureException = null;
            LastErrorMessage = string.Empty;
            LastRFIDResult = RFIDResults.RFID_API_SUCCESS;
            // Nine entries so that antenna IDs 1 to 8 can index it directly.
            antennaStopTriggerActive = new bool[9];
            try
            {
                // Opens the SDK connection. Exceptions from here or from the configuration below
                // are routed by type to the catches, and each catch disconnects and returns false.
                base.Connect();
                // IsConnected mirrors the SDK reader's own state rather than assuming success
                // because base.Connect returned.
                this.IsConnected = this.reader.IsConnected;

                // Stops any inventory still running before configuration; failures are ignored.
                try { this.reader.Inventory.Stop(); } catch { }
                
                // Without a region the reader is disconnected again and the result is set to 107.
                // Setup_Reader_Connection and both disconnect handlers treat 107 as
                // region-not-configured and keep it.
                if (this.reader.Configurations.RegulatoryConfig == null)
                {
                    // Cleared before the disconnect, so the battery loop and other code that
                    // checks IsConnected see the reader as gone even if the disconnect throws.
                    this.IsConnected = false;

                    try
                    {
                        this.reader.Disconnect();
                    }
                    catch
                    {
                    }
                    Globals.Log("HHReader.Connect - Region not configured");
                    LastErrorMessage = "Region not configured";
                    LastRFIDResult = (RFIDResults)107;
                    return false;
                }
               // Refreshes the inherited model data from the reader. If the Model getter still
               // gives an empty string, the refresh is repeated and readerModelName is stored. The
               // Model setter ignores an empty value, so Model can stay empty.
               updateReaderModel();
               if (Model == "") { updateReaderModel(); Model = readerModelName.ToString(); }

                // Configuration runs only when the SDK reports a connection. Otherwise Connect
                // falls through and returns false without setting any error field.
                if (this.IsConnected)
                {
                    UpdateStatusMessage = "";  // To reset SW update status message 
                    // The explicit raise notifies even when the message was already empty, because
                    // SetProperty stays silent when the value does not change.
                    this._updateStatusMessage = ""; this.RaisePropertyChanged("UpdateStatusMessage");
                    // While the SSI port is empty, ValidSSI reports 0 and
                    // IsSelectedForFirmwareUpdate and IsValidForFirmwareUpdate refuse to be set.
                    // This lasts until AttachScannerDevice or SoftwareUpdate finds the scanner
                    // again.
                    SSIComPort = "";
                    
                    Globals.Log("HHReader.Connect - configuration started");                    
                    // Builds the RF mode list from antenna 0's link profiles. RegionTypeCode,
                    // SetMaxReaderProfile and the AntennaRfConfigs setter read that list.
                    this.CreateRfModeTable();

                    // Fills readerCapabilities, SKU and MfgDate. The trimmed power table it builds
                    // is used later by InitializeTransmitPowerLevelValueStrings and
                    // SetMaxReaderProfile.
                    this.GetReaderCaps();

                    // events, actions and config are replaced on each connect. Config must exist
                    // before RefreshAntennas below, which reads Config.AvailableAntennas.
                    this.events = new HHEventsModel(this.reader, this.HostName, this.DisplayedHostName);
                    // Wraps the same SDK reader. DisableTagFocus and DeletePreFilter reach the
                    // pre-filters through it.
                    this.actions = new HHActionsModel(this.reader);
                    this.config = new HHConfigModel(this.reader);
                    // The tag list's columns, the stop handler and the export read triggerInfo.
                    this.GetTriggerInfo();

                    /* To avoid attaching multiple handles */
                    reader.BatteryStatusNotification -= Reader_BatteryStatusNotification;
                    reader.TagLocate.ProximityPercentReceived -= TagLocate_ProximityPercentReceived;

                    // Battery notifications update BatteryLevel and BatteryImagePath through
                    // Reader_BatteryStatusNotification.
                    reader.BatteryStatusNotification += Reader_BatteryStatusNotification;
                    reader.TagLocate.ProximityPercentReceived += TagLocate_ProximityPercentReceived;

                    // EnableToggle, IsEnabled and IsDataDisplayed return to their enabled
                    // defaults. IsEnabled still reads false over Ethernet or while an update runs.
                    EnableToggle = true;
                    IsEnabled = true;
                    IsDataDisplayed = true;
                    // Turning temperature refresh off here also runs StopTemperatureThread, which
                    // ends any temperature loop left from an earlier session and blanks
                    // CurrentTemperature.
                    RefreshTemperature = false;
                    TemperatureImagePath = "/Assets/tempGray.png";
                    // Rebuilds the antenna objects and the metrics table from
                    // Config.AvailableAntennas. RefreshAntennas rethrows, so a failure here ends
                    // in the generic catch and fails the connect.
                    this.RefreshAntennas();
                    // RefreshAdvancedAntennas swallows its own errors. A failure there leaves the
                    // advanced antenna list empty without failing the connect.
                    this.RefreshAdvancedAntennas();

                    reader.Inventory.AttachTagDataWithTagDataReceivedEvent = false;

                    // Default to Phase reporting False
                    try
                    {
                        // A new ReportConfig with only Phase cleared is sent, so any other report
                        // field goes out with the SDK object's defaults. Errors are ignored.
                        Symbol.RFID.SDK.Domain.Reader.ReportConfig phr = new Symbol.RFID.SDK.Domain.Reader.ReportConfig();
                        phr.Phase = false;
                        Config.SetTagStorageSettings(phr);
                    }
                    catch { }

                    Globals.Log("HHReader.Connect - configuration Done");
                }
            }
            catch (OperationFailureException ex)
            {
                // Disconnect clears the Last* fields itself, so the error values are stored after
                // it has run, not before.
                try { Disconnect();  } catch {}
                Globals.Log("HHReader.Connect - exception: " + ex.Result.ToString() + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                LastErrorMessage = "Connect failed, Please try again!";
                LastRFIDResult = ex.Result;
                IsConnected = false;
                return false;
            }
            catch (InvalidUsageException ex)
            {
                // As in the catch above, the error fields are set after Disconnect has reset them.
                // The result is fixed to connection failure, whatever the SDK reported.
                try { Disconnect();  } catch {}                
                Globals.Log("HHReader.Connect - Invalid Usage Exception: " + ex.VendorMessage);
                LastErrorMessage = "Connect failed, Please try again!";
                LastRFIDResult = RFIDResults.RFID_API_CONNECTION_FAILURE;
                this.IsConnected = false;
                return false;
            }
            catch (System.Exception ex)
            {
                // Disconnect runs first here too, so the error values chosen below are the ones
                // that remain.
                try { Disconnect();  } catch {}
                // "Region Not Set" is matched with exact case, while "critical battery" is matched
                // in any case.
                if (ex.Message.IndexOf("Region Not Set") > -1)
                {
                    Globals.Log("HHReader.Connect - Region not configured");
                    LastErrorMessage = "Region not configured";
                    LastRFIDResult = (RFIDResults)107;
                }else if (ex.Message.ToLower().Contains("critical battery"))
                {
                    Globals.Log("HHReader.Connect - Exception: " + ex.Message);
                    LastErrorMessage = "Connect failed:- Critical low-battery!";
                    LastRFIDResult = RFIDResults.RFID_API_CONNECTION_FAILURE;
                }
                else
                {
                    Globals.Log("HHReader.Connect - Exception: " + ex.Message);
                    LastErrorMessage = "Connect failed, Please try again!";
                    LastRFIDResult = RFIDResults.RFID_API_CONNECTION_FAILURE;
                }
                IsConnected = false;
                return false;
            }
            // Reached after the configuration block, or directly when the SDK reported no
            // connection after base.Connect.
            return IsConnected;
        }
        
        private void Inventory_BatchMode(object sender, Symbol.RFID.SDK.Domain.Reader.ReadSessionBatchModeEventArgs e)
        {
            this.BatchModeEventReceived = true;
        }
        bool isDeviceAttachedBack = false;
        /// <summary>
        /// Scanner must be set. If it is null, the ID comparison throws a NullReferenceException
        /// back to whoever raised the attach event.
        /// </summary>
        public void ScannerAttached(object sender, string e)
        {
            if (e == this.Scanner.ScannerID)
            {
                // Set only when the attached scanner's ID matches this reader's scanner.
                // SoftwareUpdate polls the flag after sending the reboot command.
                this.isDeviceAttachedBack = true;
            }
        }

        private void TagLocate_ProximityPercentReceived(object sender, Symbol.RFID.SDK.Domain.Reader.ProximityPercentReceivedEventArgs e)
        {
            // Forwards to a static event, so subscribers receive proximity readings from every
            // HHReader instance.
            ProximityPercentReceived?.Invoke(sender, e);

        }

        private void Reader_TemperatureStatusNotification(object sender,
        Symbol.RFID.SDK.Domain.Reader.TemperatureStatusNotificationReceivedEventArgs e) { 
        }

        private void Reader_PowerStatusNotification(object sender,
        Symbol.RFID.SDK.Domain.Reader.PowerStatusNotificationReceivedEventArgs e)
        {
        }

        /// <summary>
        /// Builds a capability model from the SDK's capabilities. Feature flags are forced false
        /// and one antenna is reported, while the model name, firmware version and manufacturing
        /// date are copied.
        /// </summary>
        private void GetReaderCaps()
        {
            var _readCaps = this.reader.Capabilities;

            // A new model on each connect, so no value from an earlier reader survives into this
            // one.
            this.readerCapabilities = new ReaderCapabilitiesModel();

            // Every feature flag is reported false whatever the reader supports. As a result
            // NXPInventoryStart returns at its capability check for this class.
            this.readerCapabilities.IsBlockEraseSupported = false;
            this.readerCapabilities.IsBlockPermalockSupported = false;
            this.readerCapabilities.IsFujitsuCommandSupported = false;
            this.readerCapabilities.IsImpinjCommandSupported = false;
            this.readerCapabilities.IsNXPCommandSupported = false;
            this.readerCapabilities.IsPeriodicTagReportsSupported = false;
            this.readerCapabilities.IsRadioPowerControlSupported = false;
            this.readerCapabilities.IsRadioTransmitDelaySupported = false;
            this.readerCapabilities.IsRecommissionSupported = false;
            this.readerCapabilities.IsRssiFilterSupported = false;
            this.readerCapabilities.IsSledBatteryStatusSupported = false;
            this.readerCapabilities.IsTagEventReportingSupported = false;
            this.readerCapabilities.IsTagInventoryStateAwareSingulationSupported = false;
            this.readerCapabilities.IsTagLocationingSupported = false;
            this.readerCapabilities.IsTagPhaseReportingSupported = false;
            this.readerCapabilities.ModelName = _readCaps.ModelName;
            // One antenna is reported. NXPInventoryStart sizes its antenna and qualifier arrays
            // from this count.
            this.readerCapabilities.NumAntennaSupported = (ushort)1;

            // Holds the raw table only briefly. The trimmed, scaled copy below replaces it before
            // the method ends.
            this.readerCapabilities.TransmitPowerLevelValues = _readCaps.TransmitPowerLevelValues;
            // j is the write position in the trimmed array. It starts at 0 while r starts at 100.
            int j = 0;
            // The first 100 entries of the reader's power table are skipped and each later entry
            // is multiplied by 10. A table of 130 entries gives a 30-entry array whose index 0
            // holds ten times entry 100. The reader table must hold at least 100 entries: a
            // shorter one makes the array size negative, which throws OverflowException.
            int[] ary_tmpv = new int[_readCaps.TransmitPowerLevelValues.Length-100];
            for (int r = 100; r < _readCaps.TransmitPowerLevelValues.Length; r++)
            {
                ary_tmpv[j++] = _readCaps.TransmitPowerLevelValues[r]*10;
            }
            // From here on the class sees only this trimmed, scaled table. SetMaxReaderProfile
            // adds 100 back to turn an index into it into an index into the reader's own table.
            this.readerCapabilities.TransmitPowerLevelValues = ary_tmpv;

            // Fixed at 1 rather than read from the reader. The CountryCode property of this class
            // returns the configured region name instead.
            this.readerCapabilities.CountryCode = 1;

            // The manufacturing date comes straight from the capabilities. GetManufacturingDate's
            // serial-number parse is not used here.
            this.MfgDate = _readCaps.ManufacturingDate;
            this.readerCapabilities.FirwareVersion = this.reader.Version.Firmware;

            if (readerCapabilities.ModelName != null && readerCapabilities.ModelName != "")
            {
                int indexOfCountry = -1;
                // LastIndexOf keeps only the segment after the last hyphen, hyphen included. After
                // upper-casing, "ABC-12-us" gives "-US", which is renamed "-FCC". Suffixes not
                // listed are kept as they are.
                indexOfCountry = readerCapabilities.ModelName.LastIndexOf("-");
                // A model name without a hyphen leaves SKU at its previous value, which is null
                // for a new object.
                if (indexOfCountry > -1)
                {
                    SKU = readerCapabilities.ModelName.Substring(indexOfCountry).ToUpper().Trim();
                    switch (SKU)
                    {
                        case "-US":
                            SKU = "-FCC";
                            break;
                        case "-E8":
                            SKU = "-ETSI";
                            break;
                        case "-IL":
                            SKU = "-ISL";
                            break;
                        case "-JP":
                            SKU = "-JPN";
                            break;
                        default:
                            break;}
                }
            }
        }

        /// <summary>
        /// Clears the error state and stops the battery thread, then releases ReaderManagement and
        /// the base connection. Errors are stored in the Last* properties rather than thrown.
        /// </summary>
        public void Disconnect()
        {
            // Resetting first means only errors from this call remain afterwards.
            LastOperationFailureException = null;
            LastErrorMessage = string.Empty;
            LastRFIDResult = RFIDResults.RFID_API_SUCCESS;

            // The loop flags are cleared before the abort, so those loops also end on their own.
            runBatteryLevelThread = false;
            try
            {
                // Ends the temperature loop after its current 25-second sleep. The temperature
                // thread itself is not aborted here.
                gettempShoulddRun = false;
                if(BattryThread != null) { BattryThread.Abort(); }                
            }catch { }
            try
            {
                // Set false first, since the battery loop checks IsConnected on each pass.
                this.IsConnected = false;
                // Throws when ReaderManagement is already null, for example after a disconnect
                // handler has run. The generic catch then stores result 105, and READER_DISCONNECT
                // and base.Disconnect are skipped for this call.
                this.ReaderManagement.Dispose();
                this.ReaderManagement = null;
                var _scanner = this.Scanner;
                // Raised before base.Disconnect, with the SDK reader object as event data. The
                // handling removes this reader and its scanner from the global lists and aborts
                // the battery thread.
                RaisePropertyChanged("READER_DISCONNECT");
                base.Disconnect();               
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("HHReader.Disconnect - OperationFailureException: " + ex.Result.ToString() + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                LastErrorMessage = ex.StatusDescription;
                LastRFIDResult = ex.Result;
            }
            catch (System.Exception ex)
            {
                Globals.Log("HHReader.Disconnect - Exception: " + ex.Message);
                LastErrorMessage = ex.Message;
                // The fixed result 105 marks any non-SDK failure here. Only
                // OperationFailureException keeps the SDK's own result and status text.
                LastRFIDResult = (RFIDResults)105;
            }
        }

        /// <summary>
        /// Only raises READER_DISCONNECT. The special handling then clears the global entries
        /// without closing the SDK connection or disposing ReaderManagement.
        /// </summary>
        public void HandleHostDisconnect()
        {
            RaisePropertyChanged("READER_DISCONNECT");
        }

        /// <summary>
        /// Unlike Connect, rebuilds only the RF modes, antennas and GPIO tables. Capabilities and
        /// the events, actions and config models stay from the earlier Connect.
        /// </summary>
        public void Reconnect()
        {
            LastOperationFailureException = null;
            LastErrorMessage = string.Empty;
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
                    // The GPI and GPO tables are reset only on this path. Connect and
                    // Setup_Reader_Connection do not call these initializers.
                    InitializeGPI();
                    InitializeGPO();
                    // For a COM-port address, the serial number is taken from the capabilities'
                    // ReaderID.
                    if (IP.ToLower().StartsWith("com"))
                    {
                        // readerCapabilities is set only by Connect, so this path needs an earlier
                        // Connect. A null value throws into the generic catch, which only logs,
                        // and READER_CONNECT is then not raised.
                        this.serialNumber = this.readerCapabilities.ReaderID.ID;
                    }

                    // raise an event to alert the host controls that the reader is attached
                    RaisePropertyChanged("READER_CONNECT");
                }
            }
            catch (OperationFailureException opException)
            {
                Globals.Log("HHReader.Reconnect - exception: " + opException.Result.ToString() + " : " + opException.StatusDescription);
                LastOperationFailureException = opException;
                LastErrorMessage = opException.StatusDescription;
                LastRFIDResult = opException.Result;
            }
            catch (System.Exception ex)
            {
                // Other exceptions are only logged. The Last* fields stay as they were reset at
                // the start.
                Globals.Log(ex.Message);
            }
        }

        /// <summary>
        /// Asks the reader to store its current configuration. It returns false and records the
        /// error according to the exception type, and it does not clear the Last* fields
        /// beforehand.
        /// </summary>
        public bool SaveLLRP()
        {
            try
            {
                this.reader.Configurations.SaveConfig();
                return true;
            }
            catch (InvalidUsageException ex)
            {
                Globals.Log("HHReader.SaveLLRP - InvalidUsageException: " + ex.VendorMessage);
                LastErrorMessage = ex.Message;
                LastRFIDResult = RFIDResults.RFID_API_CONNECTION_FAILURE;
                return false;
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("HHReader.SaveLLRP - OperationFailureException: " + ex.Result.ToString() + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                LastErrorMessage = ex.StatusDescription;
                LastRFIDResult = ex.Result;
                return false;
            }
            catch (System.Exception ex)
            {
                Globals.Log("HHReader.SaveLLRP - Exception: " + ex.Message);
                // Unexpected exceptions are only logged. The error fields keep whatever an earlier
                // call left in them.
                return false;
            }
        }

        /// <summary>
        /// Login connects the SDK reader when IsConnected is false. The restart itself goes through
        /// ReaderManagement, which throws into the generic catch when it is null.
        /// </summary>
        public bool Restart()
        {
            try
            {
                // The restart is sent only after Login succeeds.
                if (Login())
                {
                    ReaderManagement.Restart();
                    return true;
                }
                return false;
            }
            catch (InvalidUsageException ex)
            {
                Globals.Log("HHReader.Restart - InvalidUsageException: " + ex.VendorMessage);
                LastErrorMessage = ex.Message;
                LastRFIDResult = RFIDResults.RFID_API_CONNECTION_FAILURE;
                return false;
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("HHReader.Restart - OperationFailureException: " + ex.Result.ToString() + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                LastErrorMessage = ex.StatusDescription;
                LastRFIDResult = ex.Result;
                return false;
            }
            catch (System.Exception ex)
            {
                Globals.Log("HHReader.Restart - Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Any failure of the reset is swallowed. Callers see the same disconnect notice either way
        /// and cannot tell whether the reset happened.
        /// </summary>
        public void ResetFactoryDefaults()
        {
            try
            {
                this.reader.ResetFactoryDefaults();
            }
            catch { }
            // The disconnect notice is raised whether or not the reset call succeeded.
            RaisePropertyChanged("READER_DISCONNECT");
        }

        /// <summary>
        /// Reads ReaderManagement on every access, so it throws after a disconnect has set
        /// ReaderManagement to null.
        /// </summary>
        public Profile BuiltinProfiles => this.ReaderManagement.Profile;

        public string CurrentProfileName
        {
            get => this._currentProfileName;
            set => this.SetProperty(ref this._currentProfileName, value, nameof(CurrentProfileName));
        }

        public string Name => this.ReaderName;

        public new AARAntennaBeamSequence aarAntennaBeamSequence { get => base.aarAntennaBeamSequence; set => base.aarAntennaBeamSequence = value; }
        /// <summary>
        /// Hides the inherited member and always reports false for this reader type.
        /// </summary>
        public new bool isAARDevice => false;

        public new ReaderConfig readerConfig { get => base.readerConfig; set => base.readerConfig = value; }

        public string FriendlyName
        {
            get => this.friendlyName;
            set
            {
                // SetProperty notifies only when the name changes, but the metrics row and the
                // scanner's display name below are updated on every set.
                this.SetProperty(ref this.friendlyName, value, nameof(FriendlyName));
                try
                {
                    // The first metrics row and the scanner's display name follow the friendly
                    // name. Failures here are ignored.
                    if (readerMetricsTable != null && readerMetricsTable.Rows != null && readerMetricsTable.Rows.Count > 0)
                    {
                        readerMetricsTable.Rows[0]["FriendlyName"] = value;
                    }

                    if (this.Scanner != null)
                    {
                        this.Scanner.DisplayName = value;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Shares base.readerType with the lower-case readerType property further down. Only this
        /// one raises a notification.
        /// </summary>
        public new READERTYPE ReaderType
        {
            get => base.readerType;
            set => this.SetProperty(ref base.readerType, value, nameof(ReaderType));
        }

        public int ValidSSI
        {
            get
            {
                // Reading this property sets the update status message when no SSI port is known.
                if (String.IsNullOrEmpty(SSIComPort))
                {
                    UpdateStatusMessage = "Reconnect for firmware update!";
                    UpdateCompletedSuccessfully = false;
                    RaisePropertyChanged("UpdateStatusMessage");                    
                    RaisePropertyChanged("UpdateCompletedSuccessfully");
                    return 0;
                }
                else
                    return 1;

            }
        }

        /// <summary>
        /// Display text of name and address. For readers built from an IRfidReader the address part
        /// is the Bluetooth address.
        /// </summary>
        public string NameWithIP => ReaderName + " (" + IP + ")";

        public string Description
        {
            get => this.readerDescription;
            set => this.SetProperty(ref this.readerDescription, value, nameof(Description));
        }

        public string ConfigName
        {
            get
            {
                // An empty config name falls back to FriendlyName.
                if (!string.IsNullOrEmpty(this._configName))
                    return this._configName;
                return FriendlyName;
            }
            set
            {
                // Setting the config name also renames the reader.
                this.FriendlyName = value;
                this.SetProperty(ref this._configName, value, nameof(ConfigName));
                // FriendlyName's own setter has already notified if the value changed. This raise
                // goes through RaisePropertyChanged and fires even when it did not.
                RaisePropertyChanged(nameof(FriendlyName));
            }
        }

        public string ConnectionIcon => "/Assets/rmOnly.png";

        public string ConnectionToolTip => "RM only Connection";

        public ReaderManagement ReaderManagement
        {
            get => base.ReaderManagement;
            set => base.ReaderManagement = value;
        }

        public string ConfigDescription
        {
            get
            {
                // A null or empty stored description is returned as an empty string, so the getter
                // never returns null.
                if (!string.IsNullOrEmpty(this._configDescription))
                    return this._configDescription;
                return string.Empty;
            }
            set => this.SetProperty(ref this._configDescription, value, nameof(ConfigDescription));
        }

        public new string HostName
        {
            get => base.HostName;
            set
            {
                base.HostName = value;
                // The discovery host name follows the host name, so the two match after any set
                // through this property.
                base.discoverHostName = value;
                RaisePropertyChanged(nameof(HostName));
            }
        }

        /// <summary>
        /// Passed to HHEventsModel on each Connect.
        /// </summary>
        public string DisplayedHostName { get; set; }

        public new string modelName { get => base.modelName; set => base.modelName = value; }
        public new ushort[] connectedAntennas => base.connectedAntennas;

        public string ReaderName
        {
            get => this.readerName;
            set => this.SetProperty(ref readerName, value, nameof(ReaderName));
        }

        public string Model
        {
            get
            {
                // The model number takes precedence over the model name. When both are empty, the
                // _model value left from the last read or set is used.
                if (!string.IsNullOrEmpty(base.modelNumber))
                    this._model = base.modelNumber;
                else if (!string.IsNullOrEmpty(base.modelName))
                    this._model = base.modelName;
                // A model name that contains a hyphen is returned unchanged.
                if (this._model.Contains("-"))
                {
                    return this._model;
                }
                else {
                    // For a name starting with "FX7500" or "FX9600" and lacking a hyphen, one is
                    // inserted after the sixth character: "FX7500ABC" becomes "FX7500-ABC".
                    if (this._model.Length >= 7)
                    {
                        if (this._model.IndexOf("FX7500") >= 0)
                            this._model = "FX7500-" + this._model.Substring(6);
                        if (this._model.IndexOf("FX9600") >= 0)
                            this._model = "FX9600-" + this._model.Substring(6);
                    }
                   
                }
                // The prefix checks below also run on the result of the block above.
                if (this._model.Length >= 5)
                {
                    // A match on the inherited prefix constant replaces the first four characters
                    // with the family name and a hyphen. This check also runs on names already
                    // rewritten above.
                    if (this._model.IndexOf(HHReader.FX7500_MODEL_NAME_PREFIX) >= 0)
                        this._model = "FX7500-" + this._model.Substring(4);
                    if (this._model.IndexOf(HHReader.FX9600_MODEL_NAME_PREFIX) >= 0)
                        this._model = "FX9600-" + this._model.Substring(4);                    
                }
                // Each read stores the normalized name back into _model without raising a
                // notification.
                return this._model;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Empty values are ignored. The name is also written to base.modelName, which
                    // ImagePath, DeviceType and the AntennaRfConfigs setter inspect.
                    base.modelName = value;
                    this._model = value;
                    this.SetProperty(ref this._model, value, nameof(Model));
                }
            }
        }

        /// <summary>
        /// SetProperty takes the caller's name here, so the notification is raised as "IP".
        /// </summary>
        public string IP
        {
            get => this.ipAddress;
            set => this.SetProperty(ref this.ipAddress, value);
        }

        public string Firmware
        {
            get
            {
                try
                {
                    // A reader's capabilities take precedence over the stored version, even when
                    // their version is empty.
                    if (this.ReaderCapabilities != null) {
                        this._firmware = this.ReaderCapabilities.FirwareVersion;
                    } else if (!string.IsNullOrEmpty(base.firmwareVersion))
                    {
                        this._firmware = base.firmwareVersion;
                    }
                }
                catch { }
                return this._firmware;
            }
            set
            {
                // The setter also writes base.firmwareVersion. The getter prefers
                // ReaderCapabilities whenever they exist, so a value set here can be replaced on
                // the next read.
                base.firmwareVersion = value;
                this.SetProperty(ref this._firmware, value, nameof(Firmware));
            }
        }

        /// <summary>
        /// While connected, this reports the same capability value as SerialNumber, so the two
        /// agree then.
        /// </summary>
        public string ReaderID
        {
            get
            {
                try
                {
                    // Re-read from the reader whenever it is connected. A failure keeps the cached
                    // value.
                    if (this.reader.IsConnected) { this._readerID = this.reader.Capabilities.SerialNumber; }
                }
                catch { }
                return this._readerID;
            }
            set
            {
                // Empty values are ignored, so a missing ID from a source cannot wipe a known one.
                if (!string.IsNullOrEmpty(value))
                    this.SetProperty(ref this._readerID, value, nameof(ReaderID));
            }
        }

        public string SerialNumber
        {
            get
            {
                try
                {
                    // Refreshed from the reader while connected. AttachScannerDevice compares
                    // scanner serial numbers with this property, and SoftwareUpdate with the field
                    // behind it.
                    if (this.reader.IsConnected) { this.serialNumber = this.reader.Capabilities.SerialNumber; }
                }
                catch { }
                return this.serialNumber;
            }
            set => this.SetProperty(ref this.serialNumber, value, nameof(SerialNumber));
        }
        string mfgDate;
        public string MfgDate
        {
            get { return mfgDate; }
            set { mfgDate = value; }
        }

        /// <summary>
        /// Separate from readerCapabilities.CountryCode, which GetReaderCaps fixes at 1. This
        /// returns the region name configured on the reader.
        /// </summary>
        public string CountryCode
        {
            get
            {
                try
                {
                    // Empty when disconnected or when the region cannot be read.
                    if (this.reader.IsConnected)
                        return this.reader.Configurations.RegulatoryConfig.Region;
                    else
                        return "";
                }
                catch (Exception)
                {
                }
                return "";
            }
        }
     
        public int RegionTypeCode
        {
            get
            {
                // The first entry of RfModeTable decides the region, and any other modeId gives
                // REGION_UNKNOWN. An empty table makes the indexer throw.
                if (RfModeTable[0].modeId == 23)
                    return REGION_FCC;
                else if (RfModeTable[0].modeId == 21)
                    return REGION_ETSI;
                else if (RfModeTable[0].modeId == 8)
                    return REGION_JP;
                else if (RfModeTable[0].modeId == 3)
                    return REGION_IL;
                else
                    return REGION_UNKNOWN;
            }
        }

        /// <summary>
        /// Values returned by RegionTypeCode, with -1 for any unrecognized first mode.
        /// </summary>
        public const int REGION_UNKNOWN = -1;
        public const int REGION_FCC = 0;
        public const int REGION_ETSI = 1;
        public const int REGION_JP = 2;
        public const int REGION_IL = 3;

        /// <summary>
        /// Firmware update state. The selection, validity and completion flags are set through
        /// their properties. _lastUpdatePercent and updateStatusInfo are written by OnScanRMDEvent
        /// and polled by both update loops.
        /// </summary>
        private bool _isSelectedForFirmwareUpdate = false;
        private bool isValidForFirmwareUpdate = false;
        private bool _updateCompletedSuccessfully = false;
        private bool _updateCompletedWithError = false;
        private bool _updateInProgress = false;
        private bool _softwareUpdateInProgress = false;
        private uint _lastUpdatePercent = 0;
        private string updateStatusInfo = default;
        /// <summary>
        /// Supported region map from the last GetSupportedRegions call, kept as the SDK returns it,
        /// with display names as values.
        /// </summary>
        private Dictionary<string, string> regions;
        /// <summary>
        /// Set by OnScanRMDEvent at session end, or by SoftwareUpdate when an error is detected. It
        /// ends SoftwareUpdate's polling loop and is cleared at the start of each update.
        /// </summary>
        private bool isUpdateDone;

        public bool IsAvailableForFirmwareUpdate
        {
            get
            {
                // Models containing the FX9500 prefix are never offered for update.
                return !IsInventoryRunning && NoUpdateInProgress && !Model.Contains(FX9500_MODEL_NAME_PREFIX);
            }
            // The assigned value is discarded and only the notification is raised again, so the
            // result is always computed by the getter.
            set
            {               
                RaisePropertyChanged(nameof(IsAvailableForFirmwareUpdate));
            }
        }

        public bool IsSelectedForFirmwareUpdate
        {
            get
            {
                // The stored choice counts only while the reader is also connected, idle and not
                // of the excluded family. A disconnect or a started inventory therefore reads as
                // deselected, but the stored flag keeps its value.
                return _isSelectedForFirmwareUpdate && !IsInventoryRunning && IsConnected && !Model.Contains(FX9500_MODEL_NAME_PREFIX);
            }
            set
            {
                // Ignored while no SSI port is known, so such a reader cannot be selected.
                // Selecting clears both completion flags.
                if (string.IsNullOrEmpty(SSIComPort))
                {
                    return;
                }
                if (value)
                {
                    UpdateCompletedSuccessfully = false;
                    UpdateCompletedWithError = false;
                }
                SetProperty(ref _isSelectedForFirmwareUpdate, value, nameof(IsSelectedForFirmwareUpdate));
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
                // Without an SSI port the flag is forced false, whatever value is set.
                if (string.IsNullOrEmpty(SSIComPort))
                {
                    SetProperty(ref isValidForFirmwareUpdate, false, nameof(IsValidForFirmwareUpdate));
                    return;
                }
                SetProperty(ref isValidForFirmwareUpdate, value, nameof(IsValidForFirmwareUpdate));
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
                SetProperty(ref _updateCompletedSuccessfully, value, nameof(UpdateCompletedSuccessfully));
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
                SetProperty(ref _updateCompletedWithError, value, nameof(UpdateCompletedWithError));
            }
        }

        public bool UpdateInProgress
        {
            get
            {
                return _updateInProgress;
            }
            set
            {
                // NoUpdateInProgress, IsAvailableForFirmwareUpdate and IsEnabled all read this
                // flag, so their notifications are raised with it.
                SetProperty(ref _updateInProgress, value, nameof(UpdateInProgress));
                RaisePropertyChanged(nameof(NoUpdateInProgress));
                RaisePropertyChanged(nameof(IsAvailableForFirmwareUpdate));
                RaisePropertyChanged("READER_ENABLED"); 
                RaisePropertyChanged("IsConnected");
            }
        }
        /// <summary>
        /// Set for SoftwareUpdate's polling and reboot wait and for FtpBasedSoftwareUpdate's loop.
        /// While it is true, RFIDLibraryUtility_DisConnectHHReader ignores disconnect notices.
        /// </summary>
        public bool SoftwareUpdateInProgress
        {
            get
            {
                return _softwareUpdateInProgress;
            }
            set
            {
                SetProperty(ref _softwareUpdateInProgress, value, nameof(SoftwareUpdateInProgress));
            }
        }
        public bool NoUpdateInProgress
        {
            get
            {
                return !UpdateInProgress;
            }
        }

        /// <summary>
        /// Set true when either update method starts and reset only in Initialize.
        /// </summary>
        public bool PreviouslyUpdated { get; set; }

        /// <summary>
        /// Read-only view of _lastUpdatePercent with no notification of its own, so the update
        /// loops raise it on each pass.
        /// </summary>
        public uint UpdatePercent
        {
            get
            {
                return _lastUpdatePercent;
            }
        }

        public string UpdateStatusInfo
        {
            get
            {
                return updateStatusInfo;
            }
        }
        public string UpdateStatusMessage
        {
            get
            {
                return _updateStatusMessage;
            }
            set
            {
                SetProperty(ref _updateStatusMessage, value, nameof(UpdateStatusMessage));
            }
        }
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                SetProperty(ref _userName, value, nameof(UserName));
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                SetProperty(ref _password, value, nameof(Password));
            }
        }

        public string UpdateFilePath
        {
            get
            {
                return _updateFilePath;
            }
            set
            {
                SetProperty(ref _updateFilePath, value, nameof(UpdateFilePath));
            }
        }
        /// <summary>
        /// Set by AttachScannerDevice, AttachScannerDeviceAsync or the discovery in SoftwareUpdate,
        /// and cleared on each Connect. Over Ethernet it holds the reader's IP instead of a COM
        /// name.
        /// </summary>
        public string SSIComPort { get; set; }

        public bool Login()
        {
            // Returns at once when already connected. Otherwise a failed connect is followed by a
            // disconnect and one more try, and an exception from that try reaches the caller.
            if (IsConnected)
            {
                return true;
            }

            try
            {
                reader.Connect();
            }
            catch (Exception)
            {
                try { reader.Disconnect(); } catch { }
                // A second failure propagates to the caller. Restart and GetCableLossCompensation
                // turn it into a false result in their catches.
                reader.Connect();
            }

            // Returns the SDK reader's state without updating IsConnected. The early return above
            // therefore relies on Connect having set IsConnected.
            return reader.IsConnected;
        }

        /// <summary>
        /// Errors are swallowed. IsConnected stays true when the disconnect throws, because it is
        /// set only after the call succeeds.
        /// </summary>
        public void Logout()
        {
            try
            {
                reader.Disconnect();
                IsConnected = false;
            }
            catch {}
        }

        public ActiveRegionInfo GetActiveRegion()
        {
            return ReaderManagement.ReaderRegion.GetActiveRegion();            
        }

        public ObservableCollection<string> GetSupportedRegions()
        {
            ObservableCollection<string> regionList = new ObservableCollection<string>();
            // Entry 0 is the placeholder "Select a Region", which
            // GetCommunicationStandardForRegion treats as no selection.
            regionList.Add("Select a Region");
            if (this.reader != null)
            {
                // The map is also kept in the regions field. Its values are added in the order the
                // dictionary enumerates them, after the placeholder.
                regions = this.reader.Configurations.SupportedRegions;
                if(regions!=null && regions != null && regions.Count > 0)
                {
                    foreach (var region in regions)
                    {
                        regionList.Add(region.Value);
                    }
                }
            }
            return regionList;
        }

        public Dictionary<string,string> GetAllSupportedRegions()
        {
            Dictionary<string, string> regionList = new Dictionary<string, string>();
            try
            {               
                // Sorted by display name. Any error gives an empty dictionary.
                if (this.reader != null)
                    regionList = (from x in this.reader.Configurations.SupportedRegions orderby x.Value select x).ToDictionary(x => x.Key, x => x.Value);
            }catch(Exception ex)
            {
                Globals.Log("hhreader failed to get supported regions :" + ex.Message);
            }           
            return regionList;
        }

        public CommunicationStandardInfo[] GetCommunicationStandardForRegion(string selectedRegion)
        {
            // Any real region gets a one-element array whose element is null.
            if (selectedRegion != "Select a Region")
            {
                return new CommunicationStandardInfo[1];
            }
            else
                return null;
        }

        /// <summary>
        /// Nothing is set unless both names are non-empty.
        /// </summary>
        public void SetReaderActiveRegion(string regionName, string communicationStandardName)
        {
            if (!string.IsNullOrEmpty(regionName) && !string.IsNullOrEmpty(communicationStandardName))
            {
                this.ReaderManagement.ReaderRegion.SetActiveRegion(regionName, communicationStandardName);
            }
        }

        /// <summary>
        /// Passed straight to the region manager. The hopping flag and channel list are not checked
        /// here, and a null ReaderManagement throws to the caller.
        /// </summary>
        public void SetFrequncySetting(bool isHoppingOn, int[] channlelList)
        {
            this.ReaderManagement.ReaderRegion.SetFrequencySetting(isHoppingOn, channlelList);
        }

        private bool IsNumeric(string value)
        {
            // An empty string counts as numeric, because All is true for no characters.
            // SoftwareUpdate only calls it after requiring more than three characters.
            return value.All(char.IsNumber);
        }

        /// <summary>
        /// Runs the scanner firmware update on the calling thread. It checks selection, file,
        /// battery and SSI port, starts the upload, then polls progress once a second. On success
        /// it sends the reboot command. It then waits for the scanner to attach again and
        /// disconnects. Its sleeps add up to several seconds even when nothing goes wrong.
        /// </summary>
        public bool SoftwareUpdate()
        {
            Globals.Log("Begin SoftwareUpdate");            
            // Cleared so the wait after the reboot ends only on an attach event raised during this
            // update, and the progress loop only on a done or error event of this update.
            this.isDeviceAttachedBack = false;
            this.isUpdateDone = false;
            this.updateError = "";
            // Fails at once unless the reader is selected, connected, idle and not of the excluded
            // family, as IsSelectedForFirmwareUpdate computes.
            if (!this.IsSelectedForFirmwareUpdate)
            {
              return false;
            }
            // UpdateFilePath may name a file or a folder. Anything that is neither ends the update
            // before any update state changes.
            if (!File.Exists(this.UpdateFilePath) && !Directory.Exists(this.UpdateFilePath)) { return false; }
           
            // batteryLevel has the form "57% ", built in Reader_BatteryStatusNotification. Once
            // "%" is removed, int.TryParse accepts the trailing space. A level of 20 or less
            // blocks the update: "20% " blocks and "21% " passes. An empty or unreadable level
            // does not block it.
            if (!String.IsNullOrEmpty(batteryLevel) && int.TryParse(batteryLevel.Replace("%", ""), out var batVal) && batVal <= MAX_REBOOT_TIMEOUT)
            {
                updateStatusInfo = "Battery status is less than 20%.Firmware update not allowed!";
                Globals.Log("Battery status is less than 20%.Firmware update not allowed!");
                return false;
            }
            // With no SSI port known, scanners are discovered again and matched to this reader, to
            // recover both the scanner and its port.
            if (SSIComPort == null || SSIComPort == "")
            {
                ScannerDevice[] _scannerDevices = this.DiscoverScanner();
                if (_scannerDevices != null)
                {
                    // The scanner is matched to this reader by serial number, trimmed and compared
                    // case-insensitively.
                    var _scannerDevice = _scannerDevices.FirstOrDefault(e => e.SerialNumber.Trim().ToLower() == this.serialNumber.Trim().ToLower());
                    if (_scannerDevice != null)
                    {
                        // Storing the matched scanner here is what GetScannerIDXml and
                        // UpdateFWThreadFunction rely on later.
                        this.Scanner = _scannerDevice;
                        this.SSIComPort = _scannerDevice.Port;
                    }
                    else
                    {
                        updateStatusInfo = "ERROR: Firmware update initialization failed.Please reconnect reader!";
                        Globals.Log("Exception: " + "Invalid SSI comport!");
                        return false;
                    }
                }
                else
                {
                    updateStatusInfo = "ERROR: Firmware update initialization failed.Please reconnect reader!";
                    Globals.Log("Exception: " + "Invalid SSI comport!");
                    return false;
                }

            }
            if(this.CommunicationMode != Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.Ethernet)
            {
                // Outside Ethernet the SSI port must be "COM" followed only by digits. "COM12"
                // passes, while "COM" and "COM1A" are rejected. Over Ethernet the port holds the
                // IP address and is not checked.
                if (SSIComPort.ToLower().IndexOf("com") == 0 && SSIComPort.Length > 3)
                {
                    if (!IsNumeric(SSIComPort.Substring(3, SSIComPort.Length - 3)))
                    {
                        updateStatusInfo = "ERROR: Firmware update initialization failed.Please reconnect reader!";
                        Globals.Log("Exception: " + "Invalid SSI comport!");
                        return false;
                    }
                }
                else
                {
                    updateStatusInfo = "ERROR: Firmware update initialization failed.Please reconnect reader!";
                    Globals.Log("Exception: " + "Invalid SSI comport!");
                    return false;
                }
            }  
            // Holds the file actually chosen. For a folder, the matching firmware file is found
            // and UpdateFilePath is rewritten to its full path, so the XML sent to the scanner
            // names that file.
            string cdatPath = "";
            // The path is used as given when it contains ".fcdat" or ".dat" anywhere, compared in
            // lower case.
            if (UpdateFilePath.Trim().ToLower().IndexOf(".fcdat") > -1 || UpdateFilePath.Trim().ToLower().IndexOf(".dat")>-1)
            {
                if (File.Exists(UpdateFilePath.Trim()))
                {

                    cdatPath = UpdateFilePath.Trim();
                }else
                {
                    return false;
                }
            }
            else
            {
                DirectoryInfo dirInfo = new DirectoryInfo(UpdateFilePath.Trim());
                // On a case-insensitive file system both patterns find the same files. The second
                // search therefore only runs when the folder has none.
                FileInfo[] cdatFiles = dirInfo.GetFiles("*.FCDAT");                           
                if (cdatFiles == null || cdatFiles.Length == 0)
                {
                    cdatFiles = dirInfo.GetFiles("*.fcdat");
                }
                if (cdatFiles != null && cdatFiles.Length > 0)
                {

                    // The first file whose name contains ".FCDAT" in any case is taken. With
                    // several firmware files, the choice follows the order GetFiles returns them
                    // in.
                    FileInfo cdatFile = cdatFiles.FirstOrDefault(e => e.Name.ToUpper().Contains(".FCDAT"));
                    if (cdatFile != null)
                    {
                        UpdateFilePath = cdatPath = cdatFile.FullName;
                    }else
                    {
                        return false;
                    }
                }else
                {
                    return false;
                }
            }

            Globals.Log("UpdateFilePath - " + this.UpdateFilePath);

            // Starts true and is cleared by any failure below. The catches of the upload step
            // decide whether polling runs at all.
            bool isSoftwareUpdateSucceded = true;
            // From here on IsEnabled reads false, GetTemperature returns at once and the battery
            // loop skips its requests. This method does not clear UpdateInProgress.
            this.PreviouslyUpdated = true;
            this.UpdateInProgress = true;
            try
            {
                Globals.Log("Uploading...");
                this.UpdateStatusMessage = "Uploading firmware...";
                // Sends the download command synchronously. A missing scanner or a non-zero status
                // throws, and the catches below map the message to user text.
                UpdateFWThreadFunction();
                isSoftwareUpdateSucceded = true;
            }
            catch (InvalidUsageException ex)
            {
                isSoftwareUpdateSucceded = false;
                // The vendor message is appended in parentheses unless it is the literal "None".
                Globals.Log("InvalidUsageException: " + ex.Info + (ex.VendorMessage == "None" ? string.Empty : " ( " + ex.VendorMessage + " )"));
            }
            catch (OperationFailureException ex)
            {
                isSoftwareUpdateSucceded = false;
                Globals.Log("OperationFailureException: " + ex.StatusDescription + (ex.VendorMessage == "None" ? string.Empty : " ( " + ex.VendorMessage + " )"));
            }
            catch (System.Exception ex)
            {
                isSoftwareUpdateSucceded = false;
                // The SDK error text is searched for numeric codes as substrings, and the first
                // match in this order wins. An unmatched message is shown behind an "Update
                // failed." prefix.
                if (ex.Message.ToUpper().Contains("112") || ex.Message.ToUpper().Contains("117"))
                { updateStatusInfo = "ERROR: Firmware update initialization failed, Please reconnect reader!"; }
                else if (ex.Message.ToUpper().Contains("500"))
                { updateStatusInfo = "ERROR: Invalid firmware file or path!"; }
                else if (ex.Message.ToUpper().Contains("506"))
                { updateStatusInfo = "ERROR: Reader disconnected while updating firmware, Please reconnect!"; }
                else if (ex.Message.ToUpper().Contains("507"))
                { updateStatusInfo = "ERROR: Device does not support firmware update!"; }
                else if (ex.Message.ToUpper().Contains("505"))
                { updateStatusInfo = "ERROR: FW Update aborted!"; }
                else if (ex.Message.ToUpper().Contains("504"))
                { updateStatusInfo = "ERROR: Firmware update has already been aborted!"; }
                else if (ex.Message.ToUpper().Contains("503"))
                { updateStatusInfo = "ERROR: Firmware Update is in progress, Cannot proceed another FW Update!"; }
                else if (ex.Message.ToUpper().Contains("502"))
                { updateStatusInfo = "ERROR: Failed to read firmware file!"; }
                else { updateStatusInfo = "ERROR: Update failed. " + ex.Message; }
                Globals.Log("Exception: " + ex.Message);
            }
            // A failed start returns here, before any polling, reboot command or disconnect.
            if (!isSoftwareUpdateSucceded)
            {
                Globals.Log("Firmware update failed with error: "+ updateStatusInfo);
                return false;
            }

            System.Threading.Thread.Sleep(1000);
            Globals.Log("Start progress indicator");
            // From here until the end of the method, disconnect notices from RFIDLibraryUtility
            // are ignored.
            this.SoftwareUpdateInProgress = true;
            // Reset so progress left from an earlier update does not count as a start for the
            // 30-pass timeout check.
            this._lastUpdatePercent = 0;
            // timeout counts polling passes. updatePercent and statusInfo hold the values read on
            // the current pass, so the timeout check sees the value from the previous pass.
            int timeout = 0;
            uint updatePercent = 0;
            string statusInfo = "";
            try
            {
                // Polled once a second. Once progress is above zero the loop has no time limit. It
                // ends only through isUpdateDone or updateError, and OnScanRMDEvent sets both.
                while (isSoftwareUpdateSucceded && !isUpdateDone)
                {
                    timeout = timeout + 1;
                    // Each pass takes about one second. If no progress has been reported after 30
                    // passes, the update is treated as not started.
                    if (timeout > 30 && UpdatePercent == 0 && updatePercent == 0)
                    {
                        this.updateError = "Failed to start update!";
                    }
                    updatePercent = UpdatePercent;
                    statusInfo = UpdateStatusInfo;
                    // A non-empty error ends polling on this pass, before the progress line is
                    // updated.
                    if (this.updateError != "")
                    {
                        isUpdateDone = true;
                        isSoftwareUpdateSucceded = false;
                        if (this.updateError.Contains("112") || this.updateError.Contains("117"))
                        { this.updateStatusInfo = "ERROR: Firmware update initialization failed, Please reconnect reader!"; }
                        else if (this.updateError.Contains("500"))
                        { this.updateStatusInfo = "ERROR: Invalid firmware file or path!"; }
                        else if (this.updateError.Contains("506"))
                        { this.updateStatusInfo = "ERROR: Reader disconnected while updating firmware, Please reconnect reader!"; }
                        else if (this.updateError.Contains("507"))
                        { this.updateStatusInfo = "ERROR: Device does not support firmware update!"; }
                        else if (this.updateError.Contains("505"))
                        { this.updateStatusInfo = "ERROR: FW Update aborted!"; }
                        else if (this.updateError.Contains("504"))
                        { this.updateStatusInfo = "ERROR: Firmware update has already been aborted!"; }
                        else if (this.updateError.Contains("503"))
                        { this.updateStatusInfo = "ERROR: Firmware Update is in progress, Cannot proceed another FW Update!"; }
                        else if (this.updateError.Contains("502"))
                        { this.updateStatusInfo = "ERROR: Failed to read firmware file!"; }

                        // Thrown only to leave the loop. The generic catch below stores the raw
                        // message, and the failure branch after it maps updateError to a user
                        // message again.
                        throw new Exception(this.updateError);
                    }
                    // The log line includes the pass count and status text, while the status
                    // message shows only the percentage.
                    Globals.Log("Updating (" + updatePercent.ToString() + "%) " + statusInfo + " | " + timeout.ToString());
                    UpdateStatusMessage = "Updating (" + updatePercent.ToString() + "%) ";
                    // UpdatePercent and UpdateStatusInfo raise nothing themselves, so each pass
                    // notifies them explicitly.
                    RaisePropertyChanged(nameof(UpdatePercent));
                    RaisePropertyChanged(nameof(UpdateStatusInfo));
                    System.Threading.Thread.Sleep(1000);
                }
            }
            catch (InvalidUsageException ex)
            {
                isSoftwareUpdateSucceded = false;
                Globals.Log("InvalidUsageException: " + ex.Info + (ex.VendorMessage == "None" ? string.Empty : " ( " + ex.VendorMessage + " )"));
            }
            catch (OperationFailureException ex)
            {
                isSoftwareUpdateSucceded = false;
                Globals.Log("OperationFailureException: " + ex.StatusDescription + (ex.VendorMessage == "None" ? string.Empty : " ( " + ex.VendorMessage + " )"));
            }
            catch (System.Exception ex)
            {
                isSoftwareUpdateSucceded = false;
                this.updateStatusInfo = ex.Message;
                Globals.Log("Exception: " + ex.Message);
            }
            // On success, 100% is shown with half-second pauses around the final notification, and
            // then the reboot command is sent.
            if (isSoftwareUpdateSucceded)
            {
                Thread.Sleep(500);
                UpdateStatusMessage = "Updating (100%) ";
                RaisePropertyChanged(nameof(UpdatePercent));
                RaisePropertyChanged(nameof(UpdateStatusInfo));
                Thread.Sleep(500);
                // StartNewFirmware ignores its own failures, so "Rebooting..." is shown whether or
                // not the command was accepted.
                StartNewFirmware();
                UpdateStatusMessage = "Rebooting...";
            }else
            {
                // Codes are found as substrings and checked in this order, so a message holding
                // both "112" and "500" is reported as an initialization failure. 501 is mapped
                // only here. When nothing matches, updateStatusInfo keeps the raw message and only
                // the status line changes.
                if (updateError.Contains("112") || updateError.Contains("117"))
                { updateStatusInfo = "ERROR: Firmware update initialization failed, Please reconnect reader!"; }
                else if (updateError.Contains("500"))
                { updateStatusInfo = "ERROR: Invalid firmware file or path!"; }
                else if (updateError.Contains("506"))
                { updateStatusInfo = "ERROR: Reader disconnected while updating firmware, Please reconnect reader!"; }
                else if (updateError.Contains("507"))
                { updateStatusInfo = "ERROR: Device does not support firmware update!"; }
                else if (updateError.Contains("505"))
                { updateStatusInfo = "ERROR: FW Update aborted!"; }
                else if (updateError.Contains("504"))
                { updateStatusInfo = "ERROR: Firmware update has already been aborted!"; }
                else if (updateError.Contains("503"))
                { updateStatusInfo = "ERROR: Firmware Update is in progress, Cannot proceed another FW Update!"; }
                else if (updateError.Contains("502"))
                { updateStatusInfo = "ERROR: Failed to read firmware file.Invalid firmware file or path!"; }
                else if (updateError.Contains("501"))
                { updateStatusInfo = "ERROR: Update failed from the device,Please reconnect reader and try again!"; }
                else { UpdateStatusMessage = "Update Failed.Rebooting..."; }
            }
            
            // After the reboot command, waits 3 s and then up to 20 more seconds, in one-second
            // steps, for ScannerAttached to report this scanner's ID. It goes on to disconnect
            // either way.
            Thread.Sleep(3000);
            int counter = 0;
            while (!this.isDeviceAttachedBack)
            {
                if (counter == MAX_REBOOT_TIMEOUT)
                {
                    break;
                }
                counter++;
                Thread.Sleep(1000);
            }
            try
            {                
                // Raised first, so the reader and its scanner leave the global lists and the
                // battery thread is aborted before the SDK connection closes.
                RaisePropertyChanged("READER_DISCONNECT");
                // Uses the base disconnect rather than this class's Disconnect, so
                // ReaderManagement is left as it is. The READER_DISCONNECT notice just raised
                // still stops the battery thread.
                base.Disconnect();    
            }
            catch {
            }

            // Cleared only after the disconnect, so a disconnect notice arriving meanwhile is
            // still ignored.
            this.SoftwareUpdateInProgress = false;
            // Notifies Firmware so bound views read the version again. While capabilities exist,
            // the getter still returns the version captured at connect.
            RaisePropertyChanged("Firmware");
           
            Globals.Log("End SoftwareUpdate - " + UpdateStatusMessage);
            return isSoftwareUpdateSucceded;
        }

        private void StartNewFirmware()
        {
            
                try
                {
                    // The scanner ID comes from the scanner field. A null scanner throws into the
                    // empty catch, and no command is sent.
                    string inXML = GetScannerIDXml();
                    int cmdID = START_NEW_FIRMWARE;
                    String outXML = "";
                    int status = STATUS_FALSE;
                    // The status of this command is not checked, and any exception is ignored.
                    ScannerDiscovery.ExecCmd(cmdID, ref inXML, out outXML, out status, true);

                }
                catch { }
           
        }

        /// <summary>
        /// Produces the same scannerID element as GetOnlyScannerIDXml, wrapped in inArgs, as
        /// StartNewFirmware sends it.
        /// </summary>
        private string GetScannerIDXml()
        {
            return "<inArgs>" + "<scannerID>" + this.scanner.ScannerID +"</scannerID>" + "</inArgs>";
        }

        private int UpdateFWThreadFunction()
        {
            // Keeps STATUS_FALSE when no scanner is set, and that value then appears in the error
            // text.
            int apiRetVal = STATUS_FALSE;            
            if (this.Scanner != null)
            {
                string firmwareType = "";
                if (IsBluckUpdate)
                {
                    firmwareType = "<arg-int>" + "2" + "</arg-int>";
                }
                else
                {
                    firmwareType = "<arg-int>" + "1" + "</arg-int>";
                }
                // Only the file path is escaped, so characters such as & or < in it do not break
                // the XML. The scanner ID is inserted as is. The type argument is 2 for a bulk
                // update and 1 otherwise.
                String inXML = "<inArgs>" + GetOnlyScannerIDXml() + "<cmdArgs>" + "<arg-string>" + System.Security.SecurityElement.Escape(this.UpdateFilePath) + "</arg-string>" + firmwareType + "</cmdArgs>" + "</inArgs>";
                int cmdID = UPDATE_FIRMWARE;
                String outXML = "";                
                ScannerDiscovery.ExecCmd(cmdID, ref inXML, out outXML, out apiRetVal, true);
                // A non-zero status is turned into an exception so that SoftwareUpdate reports a
                // failed start.
                if (apiRetVal != 0)
                {
                    throw new Exception("Failed to start firmware update, ERROR CODE:" + apiRetVal.ToString());
                }
            }
            else
            {
                throw new Exception("Failed to open SSI port,ERROR CODE:" + apiRetVal.ToString());
            }

            // Only 0 reaches this return, because any other status throws above.
            return apiRetVal;
        }

        public ScannerDevice[] DiscoverScanner()
        {
            // Null when discovery returns nothing or throws. Otherwise the array has one slot per
            // discovered scanner.
            ScannerDevice[] _scanner = null;
            try
            {
                var discoveredScanners = DiscoveredScanners();
                int index = 0;
                if (discoveredScanners != null && discoveredScanners.Length > 0)
                {
                    _scanner = new ScannerDevice[discoveredScanners.Length];
                    foreach (Scanner sdkScanner in discoveredScanners)
                    {
                        try
                        {
                            // The device is created in the current slot before its fields are
                            // read. If the last scanner fails, its slot keeps the partly filled
                            // device rather than null.
                            _scanner[index] = new ScannerDevice();
                            _scanner[index].Port = sdkScanner.PORT;
                            _scanner[index].Model = sdkScanner.MODELNO.Trim();
                            // The model name is the part of MODELNO before its first hyphen,
                            // followed by the serial number: "AB-CD" with serial "123" gives
                            // "AB123". A MODELNO without a hyphen makes Substring throw, and that
                            // scanner is skipped.
                            _scanner[index].modelName = (sdkScanner.MODELNO.Substring(0, sdkScanner.MODELNO.IndexOf("-")) + sdkScanner.SERIALNO).Trim();
                            _scanner[index].SerialNumber = sdkScanner.SERIALNO.Trim(); 
                            _scanner[index].modelNumber = sdkScanner.MODELNO.Trim();                            
                            _scanner[index].ReaderName = sdkScanner.MODELNO.Trim();
                            _scanner[index].ScannerID = sdkScanner.SCANNERID;
                            _scanner[index].ReaderID = sdkScanner.SCANNERID;                            
                            _scanner[index].firmwareVersion = sdkScanner.SCANNERFIRMWARE;
                            _scanner[index].MfgDate = sdkScanner.SCANNERMNFDATE;
                            _scanner[index].ComInterface = sdkScanner.SCANNERTYPE;
                            // Records this reader's communication mode, not the scanner's own.
                            // ToString("F") gives the enum member name.
                            _scanner[index].CommMode = CommunicationMode.ToString("F");                            
                            // index advances only after a complete entry, so the next scanner
                            // reuses a failed entry's slot. The skipped count is left as null
                            // slots at the end of the array, and callers must allow null entries.
                            index++;
                        }
                        catch (Exception ex)
                        {
                            Globals.Log("Scanner discovery failed: " + ex.Message);
                        }
                    }
                }
            }
            catch { }
            return _scanner;
        }

        /// <summary>
        /// Set only by session-start events and never reset by SoftwareUpdate. A later update
        /// without a session start therefore scales by the previous update's maximum.
        /// </summary>
        private int _maximum = 100;

        /// <summary>
        /// Stores firmware progress in fields that SoftwareUpdate polls. Any exception, including a
        /// failed parse of prmdData, is ignored, and the fields keep their previous values.
        /// </summary>
        public void OnScanRMDEvent(short eventType, ref string prmdData)
        {
            try
            {
                // Locals filled by ReadXmlString_FW. The first out value is the maximum for the
                // start and progress events and an index for the end and status events.
                int maxProgress = 0;
                int progressStep = 0;
                int index = 0;
                string info = string.Empty;
                string vendorMsg = string.Empty;
                switch (eventType)
                {
                    case SCANNER_UF_SESS_START:
                        // At session start and download start the reported step is stored as the
                        // percentage without scaling.
                        XmlReader.ReadXmlString_FW(prmdData, out maxProgress, out progressStep, out info, out vendorMsg);
                        this._lastUpdatePercent = (uint)progressStep;                       
                        updateStatusInfo = "SCANNER_UF_SESS_START: " + info;
                        // Kept for the progress events that follow. Until a session start arrives
                        // the field holds its initial 100, which gives a step of 1.
                        _maximum = maxProgress;
                        break;
                    case SCANNER_UF_DL_START:
                        XmlReader.ReadXmlString_FW(prmdData, out maxProgress, out progressStep, out info, out vendorMsg);                       
                        this._lastUpdatePercent = (uint)progressStep ;                        
                        updateStatusInfo = "SCANNER_UF_DL_START: " + info;
                        break;
                    case SCANNER_UF_DL_PROGRESS:
                        XmlReader.ReadXmlString_FW(prmdData, out maxProgress, out progressStep, out info, out vendorMsg);
                        // Progress is scaled by the integer step _maximum / 100. With a maximum of
                        // 2000 the step is 20, so a progressStep of 500 shows 25%. A maximum below
                        // 100 gives a step of 0; the division then throws and the empty catch
                        // keeps the previous percentage.
                        var step = _maximum / 100;
                        this._lastUpdatePercent = (uint)(progressStep / step);                        
                        updateStatusInfo = "SCANNER_UF_DL_PROGRESS: " + info;
                        break;
                    case SCANNER_UF_DL_END:
                        XmlReader.ReadXmlString_FW(prmdData, out maxProgress, out progressStep, out info, out vendorMsg);
                        // Download end forces 100%, but SoftwareUpdate keeps polling until the
                        // session-end event sets isUpdateDone.
                        this._lastUpdatePercent = 100;
                        updateStatusInfo = "SCANNER_UF_DL_END: " + info;
                        break;
                    case SCANNER_UF_SESS_END:
                        XmlReader.ReadXmlString_FW(prmdData, out index, out progressStep, out info, out vendorMsg);
                        this._lastUpdatePercent = 100;
                        updateStatusInfo = "SCANNER_UF_SESS_END: " + info;
                        // This is the only event that ends SoftwareUpdate's polling loop as a
                        // success.
                        isUpdateDone = true;
                        break;
                    case SCANNER_UF_STATUS:
                        XmlReader.ReadXmlString_FW(prmdData, out index, out progressStep, out info, out vendorMsg);
                        this._lastUpdatePercent = (uint)progressStep;
                        updateStatusInfo = "SCANNER_UF_STATUS: " + info;
                        // Every status event is stored as an error, and SoftwareUpdate's polling
                        // loop stops as soon as updateError is not empty.
                        this.updateError = "SCANNER_UF_STATUS: " + info;
                        break;

                }

            }
            catch (System.Exception)
            {
            }
        }

        private string GetOnlyScannerIDXml()
        {
            return "<scannerID>" + this.scanner.ScannerID +"</scannerID>";
        }

        /// <summary>
        /// Runs an update through ReaderManagement instead of scanner commands. It polls the same
        /// progress fields once a second for up to 600 passes and returns whether 100% was reached.
        /// </summary>
        public bool FtpBasedSoftwareUpdate(string username, string password)
        {
            Globals.Log("Begin SoftwareUpdate");
            // Needs a ReaderManagement session. Without one, nothing is attempted and no update
            // state changes.
            if (this.ReaderManagement == null)
            {
                return false;
            }
            if (!this.IsSelectedForFirmwareUpdate)
            {
                return false;
            }

            Globals.Log("UpdateFilePath - " + this.UpdateFilePath);

            bool isSoftwareUpdateSucceded = true;
            // The credentials come from the arguments, not from the UserName and Password
            // properties.
            SoftwareUpdateInfo softwareUpdateInfo = new SoftwareUpdateInfo(this.UpdateFilePath, username, password);
            this.PreviouslyUpdated = true;
            this.UpdateInProgress = true;
            try
            {
                Globals.Log("Uploading...");
                UpdateStatusMessage = "Uploading firmware...";
                // The loop below only reads UpdatePercent, which OnScanRMDEvent advances.
                ReaderManagement.SoftwareUpdate.Update(softwareUpdateInfo);
                isSoftwareUpdateSucceded = true;
            }
            catch (InvalidUsageException ex)
            {
                isSoftwareUpdateSucceded = false;
                Globals.Log("InvalidUsageException: " + ex.Info + (ex.VendorMessage == "None" ? string.Empty : " ( " + ex.VendorMessage + " )"));
            }
            catch (OperationFailureException ex)
            {
                isSoftwareUpdateSucceded = false;
                Globals.Log("OperationFailureException: " + ex.StatusDescription + (ex.VendorMessage == "None" ? string.Empty : " ( " + ex.VendorMessage + " )"));
            }
            catch (System.Exception ex)
            {
                isSoftwareUpdateSucceded = false;
                Globals.Log("Exception: " + ex.Message);
            }
            // This pause runs even after a failed start, before the loop sees the failure.
            System.Threading.Thread.Sleep(1000);
            Globals.Log("Start progress indicator");
            this.SoftwareUpdateInProgress = true;
            this._lastUpdatePercent = 0;
            int timeout = 0;
            uint updatePercent = 0;
            // This local hides the updateStatusInfo field inside the method. The field itself is
            // read only through UpdateStatusInfo.
            string updateStatusInfo = "";
            try
            {
                // Polls about once a second for at most 600 passes and stops early at 100%.
                while (isSoftwareUpdateSucceded && updatePercent < 100 && timeout < 600)
                {
                    timeout = timeout + 1;
                    updatePercent = UpdatePercent;
                    updateStatusInfo = UpdateStatusInfo;
                    Globals.Log("Updating (" + updatePercent.ToString() + "%) " + updateStatusInfo + " | " + timeout.ToString());
                    UpdateStatusMessage = "Updating (" + updatePercent.ToString() + "%) ";
                    RaisePropertyChanged(nameof(UpdatePercent));
                    RaisePropertyChanged(nameof(UpdateStatusInfo));
                    System.Threading.Thread.Sleep(1000);
                }
                // A run that ends below 100% (600 passes) is reported as failed.
                if (!isSoftwareUpdateSucceded || updatePercent < 100)
                {
                    isSoftwareUpdateSucceded = false;
                }
            }
            catch (InvalidUsageException ex)
            {
                isSoftwareUpdateSucceded = false;
                Globals.Log("InvalidUsageException: " + ex.Info + (ex.VendorMessage == "None" ? string.Empty : " ( " + ex.VendorMessage + " )"));
            }
            catch (OperationFailureException ex)
            {
                isSoftwareUpdateSucceded = false;
                Globals.Log("OperationFailureException: " + ex.StatusDescription + (ex.VendorMessage == "None" ? string.Empty : " ( " + ex.VendorMessage + " )"));
            }
            catch (System.Exception ex)
            {
                isSoftwareUpdateSucceded = false;
                Globals.Log("Exception: " + ex.Message);
            }
            System.Threading.Thread.Sleep(1000);
            if (!isSoftwareUpdateSucceded)
            {
                UpdateStatusMessage = "Update Failed";
                // UpdateInProgress is cleared only on failure; after a successful update it stays
                // set.
                this.SoftwareUpdateInProgress = false;
                this.UpdateInProgress = false;
            }

            RaisePropertyChanged("Firmware");
            Globals.Log("End SoftwareUpdate - " + UpdateStatusMessage);
            this.SoftwareUpdateInProgress = false;
            return isSoftwareUpdateSucceded;
        }

        public string ImagePath
        {
            get
            {

                // Checks run in order, so a name containing both "4030" and "G1" gets the first
                // image. modelName must not be null.
                if (modelName.IndexOf("4030") > -1) { return "/Assets/RFD40S.png"; }
                else if (modelName.IndexOf("RFD90") > -1) { return "/Assets/RFD90.png"; }
                else if (modelName.IndexOf("G1") > -1) { return "/Assets/RFD40PPluse.png"; }
                else if (modelName.IndexOf("+") > -1) { return "/Assets/RFD40P.png"; }
                else if (modelName.IndexOf("G0") > -1) { return "/Assets/RFD40P.png"; }
                else { return "/Assets/RFD40S.png"; }
            }
        }
        public string DeviceType
        {
            get
            {
                // Unlike ImagePath, a name containing "+" but none of "G1", "RFD90" or "G0" is
                // reported as Standard.
                if (modelName.IndexOf("4030") > -1) { return "Standard"; }
                else if (modelName.IndexOf("G1") > -1 || modelName.IndexOf("RFD90") > -1) { return "Premium+"; }
                else if (modelName.IndexOf("G0") > -1) { return "Premium"; }
                return "Standard";
            }
        }
        public string ScannerImagePath
        {
            get
            {
                return "/Assets/RFD40S.png";
            }
        }

        private OperationFailureException _lastOperationFailureException;
        public OperationFailureException LastOperationFailureException
        {
            get
            {
                return _lastOperationFailureException;
            }
            set
            {
                SetProperty(ref _lastOperationFailureException, value, nameof(LastOperationFailureException));
            }
        }

        /// <summary>
        /// Plain auto-property with no notification. Callers read it after a method returns false.
        /// </summary>
        public RFIDResults LastRFIDResult { get; set; }

        private string _lastErrorMessage;
        public string LastErrorMessage
        {
            get
            {
                return _lastErrorMessage;
            }
            set
            {
                SetProperty(ref _lastErrorMessage, value, nameof(LastErrorMessage));
            }
        }

        public void ClearTags()
        {
            try
            {
                // Clears history and counters but keeps totalReadTime, so ReadRate still divides
                // by time from earlier runs.
                _tagTable.Clear();
                _tagTable.TrimExcess();
                _uniqueTagsTable.Clear();

                // The start time is reset, so the live rate counts from this moment.
                InventoryStartTime = System.DateTime.Now;
                _lastReadRate = 0;
                _readsCount = 0;
                // The RSSI peak restarts at the lowest value, so the next tag sets it.
                _rssi = sbyte.MinValue;

                _a01 = _a02 = _a03 = _a04 = _a05 = _a06 = _a07 = _a08 = 0;

                // Throws when the metrics table has no row. The catch then skips the rest,
                // including READER_CLEARTAGS.
                readerMetricsTable.Rows[0]["FriendlyName"] = this.FriendlyName;
                // The bound stops two short of the column count. With 15 columns (FriendlyName,
                // three counters, a01 to a08, IsConnected, IsDataDisplayed, IP) it covers indexes
                // 1 to 12, including IsConnected, which the next lines set from live state.
                for (int i = 1; i < readerMetricsTable.Columns.Count - 1 - 1; i++)
                {
                    readerMetricsTable.Rows[0][i] = 0;
                }

                readerMetricsTable.Rows[0]["IsConnected"] = IsConnected;
                readerMetricsTable.Rows[0]["IsDataDisplayed"] = IsDataDisplayed;
                readerMetricsTable.Rows[0]["IP"] = IP;

                RaisePropertyChanged("READER_CLEARTAGS");
            }
            catch { }
        }

        /// <summary>
        /// Difference between the host clock and the last tag's seen time, as updated by AddTag.
        /// </summary>
        private TimeSpan _dateTimeOffset = new TimeSpan(0, 0, 0, 0, 0);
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

        public void AddTag(rfid.api.TagData tag)
        {
            // _lock serializes changes to the queue, the unique set and the counters.
            lock (_lock)
            {
                _tagTable.Enqueue(tag);
                // The queue keeps the newest MAX_TAGS reads and drops the oldest. With MAX_TAGS at
                // 0 every tag is dropped at once, while the unique and read counts still grow.
                if (_tagTable.Count > MAX_TAGS)
                {
                    _tagTable.Dequeue();
                }
                if (!_uniqueTagsTable.Contains(tag.TagID))
                {
                    _uniqueTagsTable.Add(tag.TagID);
                }
                // Offset between local time now and the tag's last-seen stamp converted to local
                // time.
                _dateTimeOffset = System.DateTime.Now - tag.SeenTime.UTCTime.LastSeenTimeStamp.ToLocalTime();
                // Every read counts, including repeats of the same tag.
                _readsCount++;

                // Set the max RSSI
                if (tag.PeakRSSI > _rssi)
                {
                    _rssi = tag.PeakRSSI;
                }

                // Antenna IDs outside 1 to 8 change no counter here.
                switch (tag.AntennaID)
                {
                    case 1:
                        _a01++;
                        break;
                    case 2:
                        _a02++;
                        break;
                    case 3:
                        _a03++;
                        break;
                    case 4:
                        _a04++;
                        break;
                    case 5:
                        _a05++;
                        break;
                    case 6:
                        _a06++;
                        break;
                    case 7:
                        _a07++;
                        break;
                    case 8:
                        _a08++;
                        break;

                }

                try
                {
                    // The row takes the values of the properties just updated, so ReadRate is
                    // computed again for every tag.
                    if (this.ReaderMetricsDataTable.Rows.Count > 0)
                    {
                        this.ReaderMetricsDataTable.Rows[0]["UniqueReadsCount"] = UniqueReadsCount;
                        this.ReaderMetricsDataTable.Rows[0]["ReadsCount"] = ReadsCount;
                        this.ReaderMetricsDataTable.Rows[0]["ReadRate"] = ReadRate;
                        // The cell is unboxed as UInt32, so the antenna columns must keep that
                        // type. An antenna ID above 8 has no column: the lookup throws and the
                        // catch skips the row update, after the counters above have already
                        // changed.
                        this.ReaderMetricsDataTable.Rows[0]["a" + tag.AntennaID.ToString("00")] = ((UInt32)this.ReaderMetricsDataTable.Rows[0]["a" + tag.AntennaID.ToString("00")]) + 1;
                    }

                }
                catch (Exception)
                {
                }
            }
        }

        public rfid.api.TagData[] Tags
        {
            get
            {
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
                // A new view is built on each read, always over the same table.
                return new DataView(readerMetricsTable);
            }
        }

        /// <summary>
        /// Single-row metrics table rebuilt by BuildReaderMetricsTable. Views bind to it through
        /// ReaderMetricsDataView.
        /// </summary>
        private DataTable readerMetricsTable = new DataTable();

        private void BuildReaderMetricsTable()
        {
            // Rows and columns are both removed, so the counts row starts again at zero each time
            // antennas are initialized.
            readerMetricsTable.Clear();
            readerMetricsTable.Columns.Clear();

            // FriendlyName must be column 0, because the zero-filling loops start at index 1 to
            // skip it.
            AddReaderMetricsTableColumn("FriendlyName");
            AddReaderMetricsTableColumn("UniqueReadsCount");
            AddReaderMetricsTableColumn("ReadsCount");
            AddReaderMetricsTableColumn("ReadRate");
            // Antenna columns come first, in AntennaXRef order, then a01 to a08 are added up to
            // eight. AddReaderMetricsTableColumn skips names already present, so with AntennaXRef
            // {1→1} each of a01 to a08 appears once.
            foreach (ushort i in AntennaXRef.Values)
            {
                AddReaderMetricsTableColumn("a" + i.ToString("00"));
            }
            if (AntennaXRef.Count < 8)
            {
                for (int i = AntennaXRef.Count + 1; i <= 8; ++i)
                {
                    AddReaderMetricsTableColumn("a" + i.ToString("00"));
                }
            }

            // These three must stay the last columns. ClearTags and the row setup below fill
            // columns by position, from index 1 up to the third-last.
            AddReaderMetricsTableColumn("IsConnected");
            AddReaderMetricsTableColumn("IsDataDisplayed");
            AddReaderMetricsTableColumn("IP");
            try
            {
                DataRow newRow = readerMetricsTable.NewRow();

                newRow["FriendlyName"] = this.FriendlyName;
                for (int i = 1; i < readerMetricsTable.Columns.Count - 1 - 1; i++)
                {
                    newRow[i] = 0;
                }

                newRow["IsConnected"] = IsConnected;
                newRow["IsDataDisplayed"] = IsDataDisplayed;
                newRow["IP"] = IP;

                // Any failure is swallowed and leaves a table without a row. AddTag then skips its
                // row update, and ClearTags stops at its first row access.
                readerMetricsTable.Rows.Add(newRow);
            }
            catch (System.Exception) { }
        }

        private void AddReaderMetricsTableColumn(string columnname)
        {
            if (!readerMetricsTable.Columns.Contains(columnname))
            {
                DataColumn dataColumn = new DataColumn();
                dataColumn.ColumnName = columnname;
                // Captions are the column headers. Antenna and status columns show their own
                // names.
                switch (columnname.ToLower())
                {
                    case "friendlyname":
                        dataColumn.Caption = "Reader";
                        break;
                    case "uniquereadscount":
                        dataColumn.Caption = "Tags";
                        break;
                    case "readscount":
                        dataColumn.Caption = "Reads";
                        break;
                    case "readrate":
                        dataColumn.Caption = "Read Rate";
                        break;
                    default:
                        dataColumn.Caption = columnname;
                        break;
                }
                // A column takes the type of the property with the same name on this class, and a
                // name without such a property gets UInt32.
                Type columnType = ControlExtensions.GetPropertyType(this, columnname);
                if (columnType != null)
                    dataColumn.DataType = columnType;
                else
                    dataColumn.DataType = Type.GetType("System.UInt32");

                readerMetricsTable.Columns.Add(dataColumn);
            }
        }

        public rfid.api.TriggerInfo triggerInfo { get => base.triggerInfo; set => base.triggerInfo = value; }

        public PreFilterSetting preFilterSetting { get => base.preFilterSetting ; set => base.preFilterSetting = value; }

        public new READERTYPE readerType
        {
            get =>  base.readerType;
            set => base.readerType = value;
        }

        public new string manufacturer { get => base.manufacturer; set => base.manufacturer = value; }

        public new string manufacturerUrl { get => base.manufacturerUrl; set => base.manufacturerUrl = value; }

        public new string modelNumber { get => base.modelNumber; set => base.modelNumber = value; }

        public new string modelUrl { get => base.modelUrl; set => base.modelUrl = value; }

        public new string presentationUrl { get => base.presentationUrl; set => base.presentationUrl = value; }

        /// <summary>
        /// Maps a 1-based position to an antenna ID. InitializeFxReaderAntennas gives it one entry,
        /// and RefreshAntennas(ushort) rebuilds it from AntennasString for readers with more than
        /// eight antennas.
        /// </summary>
        public Dictionary<ushort, ushort> AntennaXRef { get; set; }

        /// <summary>
        /// Filled with zero entries whenever AntennaXRef is rebuilt.
        /// </summary>
        public Dictionary<ushort, int> AntennaReads { get; set; }

        /// <summary>
        /// Comma-separated antenna list. InitializeAntennasString rewrites it from the reader's
        /// antennas, and RefreshAntennas(ushort) parses it with NumberStringToList.
        /// </summary>
        private string _antennasString = "0-1";
        public string AntennasString
        {
            get
            {
                return _antennasString;
            }
            set
            {
                this.SetProperty(ref this._antennasString, value, nameof(AntennasString));
            }
        }

        private void InitializeAntennasString()
        {
            // Initialize with a comma separated 
            // string encompassing all antennas
            AntennasString = "";
            // With antennas 1 and 2 the result is "1,2". With no available antennas LastIndexOf
            // returns -1 and the Substring below throws.
            foreach (ushort i in this.Config.AvailableAntennas)
            {
                // Each append goes through the notifying setter, so listeners see every partial
                // string, ending with the trailing comma.
                AntennasString += i.ToString() + ",";
            }

            // Remove the last comma
            AntennasString = AntennasString.Substring(0, AntennasString.LastIndexOf(','));

        }

        private FxReaderAntenna[] _fxReaderAntennas;

        private void InitializeFxReaderAntennas()
        {
            ushort i = 1;
            // Both maps are cleared first, so a failure below leaves them empty.
            AntennaXRef.Clear();
            AntennaReads.Clear();

            // With more than eight antennas no antenna objects are built here, but the metrics
            // table is still rebuilt below.
            if (this.Config.AvailableAntennas.Length <= 8)
            {
                // Replaced two lines later by an array sized to the antenna count.
                _fxReaderAntennas = new FxReaderAntenna[1];
                // AntennaXRef and AntennaReads get a single entry for position 1, whatever the
                // antenna count.
                this.AntennaXRef.Add(i, 1);
                this.AntennaReads.Add(i, 0);
                _fxReaderAntennas = new FxReaderAntenna[this.Config.AvailableAntennas.Length];
                foreach (ushort AntId in this.Config.AvailableAntennas)
                {
                    // Antenna IDs are used as array positions (ID - 1), so they must run from 1 to
                    // N without gaps, where N is the number of available antennas.
                    _fxReaderAntennas[AntId - 1] = new FxReaderAntenna(this, AntId);
                }
            }
            // Runs on every antenna refresh and rebuilds the metrics row with zero counts, while
            // AddTag's private counters keep their values.
            BuildReaderMetricsTable();
        }

        public FxReaderAntenna[] FxReaderAntennas => _fxReaderAntennas;
        
        public void RefreshAntennas()
        {
            try
            {
                InitializeFxReaderAntennas();
                RaisePropertyChanged(nameof(FxReaderAntennas));
            }
            catch (Exception ex)
            {
                // Failures reach the caller. Connect's catches turn them into a failed connect.
                throw ex;
            }
        }

        public void RefreshAntennas(ushort antId)
        {
            try
            {
                // Single throws when no entry, or more than one, maps to this antenna ID. The
                // empty catch then skips the refresh.
                int indexToRefresh = this.AntennaXRef.Single(p => p.Value == antId).Key;
                if (this.Config.AvailableAntennas.Length <= 8)
                {
                    // The AntennaXRef key is a 1-based position into FxReaderAntennas.
                    FxReaderAntennas[indexToRefresh - 1].Refresh();
                }
                else
                {
                    // With more than eight antennas the position map is rebuilt from
                    // AntennasString, numbered from 1 in list order. Only the first antenna object
                    // is refreshed.
                    ushort i = 1;
                    AntennaXRef.Clear();
                    AntennaReads.Clear();
                    foreach (ushort s in AntennasString.NumberStringToList(65535))
                    {
                        AntennaXRef.Add(i, s);
                        AntennaReads.Add(s, 0);
                        ++i;
                    }

                    FxReaderAntennas[0].Refresh();
                }
            }
            catch (Exception)
            {
            }

        }

        public void RefreshAdvancedAntennas()
        {
            try
            {
                // The list instance is kept and only cleared, so bindings to
                // FxReaderAdvancedAntennas keep the same reference.
                _fxReaderAdvancedAntennas.Clear();
                // Sized to the antenna count and indexed by ID - 1 in GetCableLossCompensation, so
                // IDs must be contiguous from 1.
                CurrentCableLossValues = new float?[Config.AvailableAntennas.Length];
                CurrentCableLengthValues = new float?[Config.AvailableAntennas.Length];
                foreach (ushort antId in this.Config.AvailableAntennas)
                {
                    _fxReaderAdvancedAntennas.Add(new FxReaderAdvancedAntenna(this, antId, true));
                }
                RaisePropertyChanged(nameof(FxReaderAdvancedAntennas));
            }
            catch (Exception)
            {
            }
        }

        private void InitializeTransmitPowerLevelValueStrings()
        {
            // Cleared first, so a repeated setup does not duplicate entries.
            _transmitPowerLevelValueStrings.Clear();

            for (int i = 0; i < this.ReaderCapabilities.TransmitPowerLevelValues.Length; i++)
            {
                // Values were multiplied by 10 in GetReaderCaps, so dividing by 100 shows a tenth
                // of the reader's figure. A reader value of 270 is stored as 2700 and listed here
                // as "27".
                _transmitPowerLevelValueStrings.Add((this.ReaderCapabilities.TransmitPowerLevelValues[i] / 100f).ToString());
            }
        }

        private List<string> _transmitPowerLevelValueStrings = new List<string>();

        public List<string> TransmitPowerLevelValueStrings
        {
            get
            {
                return _transmitPowerLevelValueStrings;
            }
        }

        private List<FxReaderAdvancedAntenna> _fxReaderAdvancedAntennas = new List<FxReaderAdvancedAntenna>();

        public float?[] CurrentCableLossValues { get; set; }
        public float?[] CurrentCableLengthValues { get; set; }

        public List<FxReaderAdvancedAntenna> FxReaderAdvancedAntennas
        {
            get
            {
                return _fxReaderAdvancedAntennas;
            }
        }

        private bool GetCableLossCompensation()
        {
            bool returnValue = false;
            try
            {
                bool loginSuccess = false;
                // Nothing is read without a non-blank Password. The result is the login result,
                // and an exception while reading returns false.
                if (!String.IsNullOrWhiteSpace(this.Password))
                {
                    // Login connects the SDK reader when IsConnected is false. A second failure
                    // there throws into the catch and returns false.
                    if ((loginSuccess = Login()) == true)
                    {
                        foreach (FxReaderAdvancedAntenna fxReaderAdvancedAntenna in FxReaderAdvancedAntennas)
                        {
                            // Each antenna reads its own values first. They are then copied into
                            // the arrays at index ID minus one.
                            fxReaderAdvancedAntenna.GetCableLossCompensation();
                            CurrentCableLossValues[fxReaderAdvancedAntenna.ID - 1] = fxReaderAdvancedAntenna.CableLoss;
                            CurrentCableLengthValues[fxReaderAdvancedAntenna.ID - 1] = fxReaderAdvancedAntenna.CableLength;
                        }
                    }
                }

                returnValue = loginSuccess;
            }
            catch (Exception)
            {
            }

            return returnValue;
        }

        public bool CableCompensationValueChanged { get; set; }

        public bool SetCableLossCompensation()
        {
            bool returnValue = false;
            try
            {
                // Slots follow ID - 1. An antenna missing its length or loss leaves its slot null,
                // and the array is sent with those nulls.
                CableLossCompensation[] cableLossConfig = new CableLossCompensation[_fxReaderAdvancedAntennas.Count];
                foreach (FxReaderAdvancedAntenna fxReaderAdvancedAntenna in _fxReaderAdvancedAntennas)
                {
                    if (fxReaderAdvancedAntenna.CableLength != null &&
                        fxReaderAdvancedAntenna.CableLoss != null)
                    {
                        cableLossConfig[fxReaderAdvancedAntenna.ID - 1] = new
                            CableLossCompensation(fxReaderAdvancedAntenna.ID,
                            (System.Single)fxReaderAdvancedAntenna.CableLength,
                            (System.Single)fxReaderAdvancedAntenna.CableLoss);
                    }
                }

                // Cleared before the call, so it is also false after a failed set.
                CableCompensationValueChanged = false;
                // Throws when ReaderManagement is null, and the generic catch returns false.
                ReaderManagement.SetCableLossCompensation(cableLossConfig);
                returnValue = true;
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("FxReader.SetCableLossCompensation - exception: " + ex.Result.ToString() + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                LastErrorMessage = ex.StatusDescription;
                LastRFIDResult = ex.Result;
                returnValue = false;
            }
            catch (InvalidUsageException ex)
            {
                Globals.Log("FxReader.SetCableLossCompensation - Invalid Usage Exception: " + ex.VendorMessage);
                LastErrorMessage = ex.Message;
                LastRFIDResult = RFIDResults.RFID_API_CONNECTION_FAILURE;
                returnValue = false;
            }
            catch (System.Exception ex)
            {
                Globals.Log("FxReader.SetCableLossCompensation Exception: " + ex.Message);
                returnValue = false;
            }

            return returnValue;
        }

        private uint[] antennaColorID = { 0, 4278236160, 4278210590, 4278222000, 4294934528, 4293729316, 4281548359, 4278222000, 4286482060 };

        /// <summary>
        /// Indexed by antenna ID, so entry 0 is unused and IDs 1 to 8 fit. InventoryStart reads it
        /// with the raw ID.
        /// </summary>
        private bool[] _antennaEnableForReads = { true, true, true, true, true, true, true, true, true };

        public uint[] AntennaColorID
        {
            get => this.antennaColorID;
            set
            {
                this.antennaColorID = value;
                // Replacing the array raises ANTENNA_EVENT without an antenna ID, which refreshes
                // every antenna on the UI thread.
                RaisePropertyChanged("ANTENNA_EVENT");
            }
        }

        public bool[] AntennaEnableForReads
        {
            get => this._antennaEnableForReads;
            set
            {
                bool[] antennaEnableForReads = value;
                ushort antennaID = 0;
                // Finds the last index whose flag differs, which is why the comparison must happen
                // before the field is replaced. When nothing differs antennaID stays 0, and
                // RaisePropertyChanged then refreshes every antenna instead of one. The new array
                // must be at least as long as the current one.
                for (ushort index = 0; index < this._antennaEnableForReads.Length; ++index)
                {
                    if (antennaEnableForReads[index] != this._antennaEnableForReads[index])
                        antennaID = index;
                }
                // The changed index becomes the event data. The ANTENNA_EVENT case reads it as the
                // ID of the one antenna to refresh.
                ObservablePropertyChangedEventArgs data = new ObservablePropertyChangedEventArgs("ANTENNA_EVENT", this, antennaID);
                this._antennaEnableForReads = value;
                RaisePropertyChanged(data);
            }
        }

        public bool[] antennaStopTriggerActive { get; set; }

        /// <summary>
        /// Connect assigns the lower-case auto-property directly, which skips this setter's
        /// ANTENNA_EVENT.
        /// </summary>
        public bool[] AntennaStopTriggerActive
        {
            get => antennaStopTriggerActive;
            set
            {
                this.antennaStopTriggerActive = value;
                RaisePropertyChanged("ANTENNA_EVENT");
            }
        }
        private Dictionary<ushort, Config> antennaConfigs = new Dictionary<ushort, Config>();

        public Dictionary<ushort, Config> AntennaConfigs
        {
            get
            {
                // The same dictionary instance is cleared and refilled on every read, so a
                // reference kept from an earlier read changes under the caller.
                antennaConfigs.Clear();
                foreach (ushort i in AntennaXRef.Values)
                {
                    // GetAntennaConfig is called for each mapped antenna, so every read of this
                    // property queries the reader.
                    antennaConfigs.Add(i, this.Config.GetAntennaConfig(i));
                }
                return antennaConfigs;
            }
            private set
            {
            }
        }
        private Dictionary<ushort, RFMode> antennaRFModes = new Dictionary<ushort, RFMode>();         
        public Dictionary<ushort, RFMode> AntennaRFModes
        {
            get
            {
                // Same shared instance as AntennaConfigs: each read clears and refills it.
                antennaRFModes.Clear();
                foreach (ushort i in AntennaXRef.Values)
                {                    
                    antennaRFModes.Add(i, this.Config.GetAntennaRFMode(i));
                }
                return antennaRFModes;
            }
            private set
            {
            }
        }
        private Dictionary<ushort, AntennaRfConfig> antennaRfConfigs = new Dictionary<ushort, AntennaRfConfig>();        
        public Dictionary<ushort, AntennaRfConfig> AntennaRfConfigs
        {
            get
            {
                // Shared instance, cleared on each read. A failure partway leaves it holding only
                // the antennas read so far.
                antennaRfConfigs.Clear();
                try
                {                   
                    foreach (ushort i in AntennaXRef.Values)
                    {                        
                        antennaRfConfigs.Add(i, this.Config.GetAntennaRfConfig(i));
                    }                   
                }
                catch { }
                return antennaRfConfigs;
            }
            set
            {
                // Entries whose key is above the antenna count are skipped.
                foreach (KeyValuePair<ushort, AntennaRfConfig> item in value)
                {
                    bool hasErrors = false;

                    if (item.Key <= Config.AvailableAntennas.Length)
                    {
                        // The current config is fetched and changed in place, so only the power
                        // index differs from what the reader already holds.
                        Config antConfig = this.Config.GetAntennaConfig(item.Key);

                        if (antConfig.TransmitPowerIndex != item.Value.TransmitPowerIndex)
                        {
                            antConfig.TransmitPowerIndex = item.Value.TransmitPowerIndex;
                            try
                            {
                                this.Config.SetAntennaConfig(antConfig, item.Key);
                                // hasErrors is set only after a write succeeds, so the
                                // ANTENNA_EVENT below fires only when at least one value was
                                // written.
                                hasErrors = true;
                            }
                            catch (System.Exception ex)
                            {
                                LastErrorMessage = ex.Message;
                            }
                        }

                        if (Config.GetAntennaRFMode(item.Key).TableIndex != item.Value.RfModeTableIndex)
                        {
                            // The RF mode is written only once the mode table has been loaded.
                            if (RfModeTable.Count > 0)
                            {
                                try
                                {
                                    // A new RFMode is built from the table index, with a second
                                    // argument of 0 as given.
                                    RFMode rFMode = new RFMode(item.Value.RfModeTableIndex, 0);
                                    Config.SetAntennaRFMode(rFMode, item.Key);
                                    hasErrors = true;
                                }
                                catch (System.Exception ex)
                                {
                                    LastErrorMessage = ex.Message;
                                }
                            }
                        }
                        // For a model containing the FX9500 prefix the setter returns here. Stop
                        // triggers are then not written, and the remaining entries are not
                        // processed.
                        if (modelName.Contains(FX9500_MODEL_NAME_PREFIX)) {  return; }
                        // The stop-trigger settings are read fresh, so other RF fields are written
                        // back unchanged.
                        AntennaRfConfig rfConfig = this.Config.GetAntennaRfConfig(item.Key);

                        if (rfConfig.AntennaStopTriggerConfig.StopTriggerType != item.Value.AntennaStopTriggerConfig.StopTriggerType ||
                            rfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue != item.Value.AntennaStopTriggerConfig.AntennaStopConditionValue)
                        {
                            rfConfig.AntennaStopTriggerConfig.StopTriggerType = item.Value.AntennaStopTriggerConfig.StopTriggerType;
                            rfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = item.Value.AntennaStopTriggerConfig.AntennaStopConditionValue;
                            try
                            {
                                Config.SetAntennaRfConfig(rfConfig, item.Key);
                                hasErrors = true;
                            }
                            catch (System.Exception ex)
                            {
                                LastErrorMessage = ex.Message;
                            }
                        }

                        if (hasErrors)
                        {
                            // Carries HostName as the second argument and the antenna key as data,
                            // so only that antenna is refreshed.
                            ObservablePropertyChangedEventArgs data = new ObservablePropertyChangedEventArgs("ANTENNA_EVENT", this.HostName, item.Key);
                            RaisePropertyChanged(data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These counters are exposed by name so the a01 to a08 columns of the metrics table take
        /// their uint type.
        /// </summary>
        public uint a01 => _a01;
        public uint a02 => _a02;
        public uint a03 => _a03;
        public uint a04 => _a04;
        public uint a05 => _a05;
        public uint a06 => _a06;
        public uint a07 => _a07;
        public uint a08 => _a08;

        private uint _a01 = 0;
        private uint _a02 = 0;
        private uint _a03 = 0;
        private uint _a04 = 0;
        private uint _a05 = 0;
        private uint _a06 = 0;
        private uint _a07 = 0;
        private uint _a08 = 0;
        #region GPIO
        /// <summary>
        /// Port states keyed by port number from 1. GPI entries are also updated by the GPI events
        /// in STATUS_NOTIFY.
        /// </summary>
        private Dictionary<ushort, bool> fxReaderGPI = new Dictionary<ushort, bool>();
        private Dictionary<ushort, bool> fxReaderGPO = new Dictionary<ushort, bool>();
        /// <summary>
        /// Time of each port's last change. SetGPOValue uses it to enforce the minimum spacing
        /// between changes.
        /// </summary>
        private Dictionary<ushort, DateTime> gpoLastAccessTime = new Dictionary<ushort, DateTime>();

        /// <summary>
        /// Its interval is set from GPOResetDuration each time a port changes.
        /// </summary>
        private DispatcherTimer gpoResetTimer = new DispatcherTimer();
        private TimeSpan gpoUpdateDelay = new TimeSpan(0, 0, 0, 0, 333);

        private void InitializeGPI()
        {
            fxReaderGPI.Clear();
            try
            {
                // Only port 1 is created, for inputs here and for outputs in InitializeGPO.
                for (ushort i = 1; i <= 1; i++)
                {
                    fxReaderGPI.Add(i, true);
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void InitializeGPO()
        {
            fxReaderGPO.Clear();
            gpoLastAccessTime.Clear();
            // Stops any pending reset while the tables are rebuilt.
            gpoResetTimer.IsEnabled = false;
            try
            {
                for (ushort i = 1; i <= 1; i++)
                {
                    fxReaderGPO.Add(i, true);
                    gpoLastAccessTime.Add(i, DateTime.Now);
                }
            }
            catch (System.Exception)
            {
            }
        }

        public Dictionary<ushort, bool> FxReaderGPI => fxReaderGPI;
        public Dictionary<ushort, bool> FxReaderGPO => fxReaderGPO;

        public List<FxReader.GPOTrigger> GPOTriggers { get; set; }
        /// <summary>
        /// Seconds after a port change at which every port is cleared. At 0 no reset is scheduled.
        /// </summary>
        private int _gpoResetDuration = 0;
        public int GPOResetDuration
        {
            get => _gpoResetDuration;
            set
            {
                SetProperty(ref _gpoResetDuration, value, nameof(GPOResetDuration));
            }
        }

        private bool gpoIsResetting = false;
        private void gpoResetTimer_Tick(object sender, EventArgs e)
        {
            gpoIsResetting = true;
            // Sets every port to false. gpoIsResetting keeps SetGPOValue from restarting the timer
            // during this loop.
            for (ushort i = 1; i <= Config.GPO.Length; i++)
            {
                SetGPOValue(i, false);
            }
            gpoIsResetting = false;
            // Disabling the timer after the loop makes the reset run once.
            gpoResetTimer.IsEnabled = false;
        }

        public void SetGPOValue(ushort id, bool value)
        {
            try
            {
                // A change goes through only for an existing port, when at least 333 ms have
                // passed since its last change and the value differs. Otherwise the call does
                // nothing. A port missing from gpoLastAccessTime throws, and the catch drops the
                // call.
                if (id > 0 && id <= Config.GPO.Length
                    && gpoLastAccessTime[id] + gpoUpdateDelay < DateTime.Now
                    && FxReaderGPO[id] != value)
                {
                    Config.GPO[id].PortState = (value ? rfid.api.GPOs.GPO_PORT_STATE.INITIAL_STATE_ON : rfid.api.GPOs.GPO_PORT_STATE.INITIAL_STATE_OFF);
                    FxReaderGPO[id] = value;
                    gpoLastAccessTime[id] = DateTime.Now;
                    // The timer is not armed while the tick handler clears ports, so a reset does
                    // not schedule another reset.
                    if (GPOResetDuration > 0 && !gpoIsResetting)
                    {
                        // GPOResetDuration is in whole seconds.
                        gpoResetTimer.Interval = new TimeSpan(0, 0, 0, GPOResetDuration);
                        gpoResetTimer.Start();
                    }

                    RaisePropertyChanged("GPO_EVENT");
                }
            }
            catch (System.Exception)
            {
            }
        }

        #endregion

        private List<RfMode> _rfModes = new List<RfMode>();

        private void CreateRfModeTable()
        {
            try
            {
                _rfModes.Clear();
                // Profiles come from antenna 0's list only. A parse failure stops the loop and
                // keeps the profiles read so far.
                foreach (var profile in reader.Configurations.Antennas[0].SupportedLinkProfiles)
                {
                    RFModeTableEntry newProfile = new RFModeTableEntry();
                    newProfile = GetRFModeTableEntry((ushort)profile.Key, profile.Value);
                    // Each RfMode pairs the parsed entry with its link profile key as the table
                    // index.
                    RfMode rfmodeConfig = new RfMode(newProfile, (uint)profile.Key);
                    _rfModes.Add(rfmodeConfig);
                }
            }
            catch { }
        }

        public List<RFModeTableEntry> GetSupportLinkProfiles()
        {
            List<RFModeTableEntry> result = new List<RFModeTableEntry>();
            // Unlike CreateRfModeTable, parse errors here reach the caller.
            foreach (var profile in reader.Configurations.Antennas[0].SupportedLinkProfiles)
            {
                RFModeTableEntry newProfile = new RFModeTableEntry();
                newProfile = GetRFModeTableEntry((ushort)profile.Key, profile.Value);
                result.Add(newProfile);
            }

            return result;
        }

        public RFModeTableEntry GetRFModeTableEntry(ushort key, string value)
        {
            // The profile text is split on single spaces into six fields: BDR, modulation name,
            // PIE, minimum Tari, maximum Tari and step Tari. "640000 MV_FM0 1500 6250 6250 0"
            // gives BDR 640000 with FM0. Fewer than six fields throws IndexOutOfRangeException,
            // and a non-numeric field throws FormatException.
            string[] description = value.Split(new[] { ' ' });

            RFModeTableEntry result = new RFModeTableEntry();
            result.ModeIdentifier = key;
            result.BdrValue = Convert.ToUInt32(description[0]);
            if (description[1] == "MV_4")
            {
                result.Modulation = MODULATION.MV_4;
            }
            else if (description[1] == "MV_8")
            {
                result.Modulation = MODULATION.MV_8;
            }
            else if (description[1] == "MV_2")
            {
                result.Modulation = MODULATION.MV_2;
            }
            else if (description[1] == "MV_FM0")
            {
                // Any other modulation name leaves Modulation at its default.
                result.Modulation = MODULATION.FM0;
            }
            result.PieValue = Convert.ToUInt32(description[2]);
            result.MinTariValue = Convert.ToUInt32(description[3]);
            result.MaxTariValue = Convert.ToUInt32(description[4]);
            result.StepTariValue = Convert.ToUInt32(description[5]);
            // Fields that the profile text lacks get fixed values: an unknown spectral mask,
            // PR-ASK forward link and conformance true.
            result.SpectralMaskIndicator = SPECTRAL_MASK_INDICATOR.UNKNOWN;
            result.ForwardLinkModulationType = FORWARD_LINK_MODULATION.PR_ASK;
            result.EPCHAGTCConformance = true;

            return result;
        }

        public List<RfMode> RfModeTable
        {
            get
            {
                return _rfModes;
            }
        }

        /// <summary>
        /// Set only by this class, not read from the SDK. Other members query the SDK's state
        /// directly as reader.IsConnected.
        /// </summary>
        public bool IsConnected { get => isConnect; set => this.isConnect = value; }

        public uint UniqueReadsCount
        {
            get
            {
                return (uint)(_uniqueTagsTable.Count);
            }
        }

        public uint ReadsCount
        {
            get
            {
                return _readsCount;
            }
        }

        /// <summary>
        /// Last live rate. It is returned when the live computation fails, or after a stop before
        /// any run time has been added.
        /// </summary>
        private uint _lastReadRate = 0;

        public uint ReadRate
        {
            get
            {
                if (IsInventoryRunning)
                {
                    uint readRate = 0;
                    try
                    {
                        // Live rate is reads / (seconds since the current start + seconds of
                        // earlier runs). 500 reads, 10 s into this run plus 15 s before, gives 20
                        // reads per second. The cast to uint truncates the result.
                        readRate = (uint)((double)ReadsCount / Math.Abs((System.DateTime.Now - InventoryStartTime).TotalSeconds + totalReadTime.TotalSeconds));
                        _lastReadRate = readRate;
                    }
                    catch (System.Exception) { readRate = _lastReadRate; }

                    return readRate;
                }
                else
                {
                    if (totalReadTime.TotalSeconds > 0)
                    {
                        // Once stopped, the rate uses only the accumulated run time. Before any
                        // run has been added it returns the last live value.
                        return (uint)(ReadsCount / totalReadTime.TotalSeconds);
                    }
                    else
                    {
                        return _lastReadRate;
                    }
                }
            }
        }

        public int ScanReads { get; set; } = 0;

        /// <summary>
        /// Highest peak RSSI since ClearTags. It starts at the lowest sbyte value, so any real
        /// reading replaces it.
        /// </summary>
        private sbyte _rssi = sbyte.MinValue;
        public sbyte RSSI { get => _rssi; }

        private bool _enabled;
        public bool IsEnabled
        {
            get
            {
                // Reads false during an update.
                return _enabled && !_updateInProgress;
            }
            set
            {
                // Over Ethernet the reader is never enabled, whatever value is set.
                if (CommunicationMode == ReaderCommunicationMode.Ethernet)
                    _enabled = false;
                else
                    _enabled = value;
                // READER_ENABLED is raised even when the stored value did not change.
                RaisePropertyChanged("READER_ENABLED");
            }
        }
        private bool _displayed = true;

        public bool IsEnabledWithRM => IsEnabled;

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

        /// <summary>
        /// Sum of finished run durations. InventoryStop, Events_InventoryStopped and the
        /// STATUS_NOTIFY stop cases add to it, and ClearTags leaves it alone.
        /// </summary>
        private TimeSpan totalReadTime = TimeSpan.Zero;
        public TimeSpan TotalReadTime
        {
            get => totalReadTime;
            set => totalReadTime = value;
        }

        public string ComInterface { get; set; }

        public string Message { get; set; }

        public bool IsSelected { get; set; }

        public new string discoverHostName
        {
            get => base.discoverHostName;
            set => base.discoverHostName = value;
        }

        public new string firmwareVersion { get => base.firmwareVersion; set => base.firmwareVersion = value; }

        private bool shouldAntennaEnable = true;

        public uint TimeoutMilliseconds { get; set; }
        public IEvents Events => this.events;
        public IActions Actions => this.actions;
        public IConfig Config => this.config;
        public SUPPORTED_BAUDRATE BaudRate { get; set; }

        public string Comport { get; set; }

        public new uint Port
        {
            get => base.Port;
            set => base.Port = value;
        }

        public SecureConnectionInfo SecureConnectionInfo { get; set; }
        /// <summary>
        /// Null until the first Connect.
        /// </summary>
        public IReaderCapabilities ReaderCapabilities => this.readerCapabilities;
        /// <summary>
        /// Always null for this reader type.
        /// </summary>
        public rfid.api.VersionInfo VersionInfo => null;
        public string BluetoothAddress
        {
            get => bluethoothAddress;
            set => bluethoothAddress = value;
        }

        public bool IsPinging { get; set; } = false;
        public DateTime TimeConnected { get; set; }

        /// <summary>
        /// Used when deserializing. The base restores its fields, and Initialize creates the tag
        /// tables, dictionaries and battery thread.
        /// </summary>
        public HHReader(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            Globals.Log("Create object HHReader(SerializationInfo info, StreamingContext ctxt)");
            Initialize();
        }

        public HHReader()
        {
            Globals.Log("Create object HHReader()");
            Initialize();
        }

        public HHReader(IRfidReader rfidReader) : base(rfidReader)
        {
            ReaderType = READERTYPE.HHRFID;
            // For this constructor, IP holds the Bluetooth address.
            IP = rfidReader.BluetoothAddress;
            friendlyName = rfidReader.FriendlyName;
            // ReaderID's setter ignores an empty ID.
            ReaderID = rfidReader.ID;
            // The friendly name also serves as host name and reader name. The disconnect handlers
            // compare their incoming names with HostName.
            HostName = rfidReader.FriendlyName;
            ReaderName = rfidReader.FriendlyName;
            Globals.Log("Create object FxReader(SerializationInfo info, StreamingContext ctxt)");
            Initialize();
        }

        private void ReaderDisconnectedHandler(object sender, ReaderStatusChangedEventArgs e)
        {
            // Acts only for this reader's port, and only when no available reader still uses it.
            if (e.RFIDReaderInfo.ComPortNumber == HostName
                && Globals.AvailableReaders.FirstOrDefault(r => r.HostName == e.RFIDReaderInfo.ComPortNumber) == null)
            {
                LastOperationFailureException = null;
                if (LastRFIDResult != (RFIDResults)107)
                {
                    LastErrorMessage = string.Empty;
                    LastRFIDResult = RFIDResults.RFID_API_SUCCESS;
                }
                gettempShoulddRun = false;
                IsConnected = false;
                ReaderManagement.Dispose();
                ReaderManagement = null;
                RaisePropertyChanged("READER_DISCONNECT");
            }
        }

        private void Initialize()
        {
            IsEnabled = true;
            PreviouslyUpdated = false;
            ReaderType = READERTYPE.HHRFID;
            _tagTable = new Queue<rfid.api.TagData>();
            _uniqueTagsTable = new HashSet<string>();
            _rssi = sbyte.MinValue;
            // Read once, when the object is created.
            MAX_TAGS = Globals.Settings.maxTagHistoryPerReader;
            IsBuiltinProfilesSupported = false;
            AntennaXRef = new Dictionary<ushort, ushort>();
            AntennaReads = new Dictionary<ushort, int>();
            GPOTriggers = new List<FxReader.GPOTrigger>();
            timerGetBattery = new DispatcherTimer();
            // Created but not started. StartGetBatteryLevel creates and starts its own thread.
            BattryThread = new System.Threading.Thread(GetBatteryLevel);
            BattryThread.IsBackground = true;
            timerGetBattery.Interval = new TimeSpan(0, 0, 0, 5);
            timerGetBattery.Tick -= TimerGetBattery_Tick;
            timerGetBattery.Tick += TimerGetBattery_Tick;
        }

        private void TimerGetBattery_Tick(object sender, EventArgs e)
        {
        }

        public bool Setup_Reader_Connection()
        {
            try
            {
                Globals.Log("Connecting to Reader: " + HostName);
                // An existing connection is reused, and Connect runs only when not connected.
                bool connected = IsConnected || Connect();
                if (connected)
                {
                    // The notification flags are set on the events model that Connect built,
                    // before any handler is attached.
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
                    // GPO triggers and the batch-mode attribute start empty on every setup.
                    GPOTriggers = new List<FxReader.GPOTrigger>();
                    USBBatchMode = new RsmAttribute();

                    // Handlers are removed before being added, so a repeated setup does not
                    // subscribe twice.
                    reader.Inventory.TagDataReceived -= Inventory_TagDataReceived;
                    Events.InventoryStarted -= Events_InventoryStarted;
                    Events.InventoryStopped -= Events_InventoryStopped;
                    reader.Inventory.TagDataReceived += Inventory_TagDataReceived;
                    Events.InventoryStarted += Events_InventoryStarted;
                    Events.InventoryStopped += Events_InventoryStopped;

                    // Reads the trimmed power table from readerCapabilities. If Connect never ran,
                    // the null value throws into the generic catch and the setup fails.
                    InitializeTransmitPowerLevelValueStrings();
                    // Throws when the reader reports no antennas. The generic catch then
                    // disconnects and returns false.
                    InitializeAntennasString();
                    // Runs again after Connect's refresh. It rebuilds the antenna objects and
                    // metrics table without raising FxReaderAntennas.
                    InitializeFxReaderAntennas();
                    // Scanner discovery runs on this thread. It can start a background task that
                    // keeps polling for the scanner for up to about 30 seconds.
                    AttachScannerDevice();
                    // READER_CONNECT adds this reader to the global list on the UI thread and then
                    // raises Firmware.
                    RaisePropertyChanged("READER_CONNECT");
                    Task.Factory.StartNew(() =>
                    {
                        // Read in the background, so USBBatchMode stays an empty attribute until
                        // it completes, and becomes null if the read fails.
                        USBBatchMode = GetAttribute(2325);
                    });
                }
                else if (LastRFIDResult != RFIDResults.RFID_API_SUCCESS && LastRFIDResult != (RFIDResults)107 && LastOperationFailureException != null)
                {
                    // Only failures other than the region result (107) get this generic message.
                    LastErrorMessage = "Connect failed, Please try again!";
                    Globals.Log("Connecting to Reader - Error: " + LastErrorMessage);
                }
                return connected;
            }
            catch (OperationFailureException ex)
            {
                // Only the SDK reader is disconnected here. ReaderManagement and the battery
                // thread are left as they are.
                try { reader.Disconnect(); } catch { }
                LastErrorMessage = "Connect failed, Please try again!";
                Globals.Log("HHReader.Setup_Reader_Connection - OperationFailureException:" + ex.Message);
                IsConnected = false;
                return false;
            }
            catch (InvalidUsageException ex)
            {
                try { reader.Disconnect(); } catch { }
                LastErrorMessage = "Connect failed, Please try again!";
                Globals.Log("HHReader.Setup_Reader_Connection - InvalidUsageException:" + ex.Message);
                IsConnected = false;
                return false;
            }
            catch (System.Exception ex)
            {
                try { reader.Disconnect(); } catch { }
                if (ex.Message.ToLower().Contains("critical battery"))
                {
                    LastErrorMessage = "Connect failed:-Critical low-battery!";
                }
                else
                {
                    LastErrorMessage = "Connect Error:-Connect failed, Please try again!";
                }
                Globals.Log("HHReader.Setup_Reader_Connection - Exception:" + ex.Message);
                IsConnected = false;
                return false;
            }
        }

        /// <summary>
        /// Requests a device status in the background with the three flags as given. Errors are
        /// ignored.
        /// </summary>
        public void GetDeviceStatus()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    reader.Configurations.GetDeviceStatus(true, false, false);
                }
                catch { }
            });
        }

        private void AttachScannerDevice()
        {
            Globals.Log("HHReader.AttachScannerDevice- started:");
            Scanner scannerDevice = null;
            try
            {
                // The first list is discarded. GetScanners refreshes discovery, and
                // getConnectedScanners supplies the list matched below.
                Scanner[] scanners = ScannerDiscovery.DiscoveredScanners();
                ScannerDiscovery.GetScanners();
                scanners = ScannerDiscovery.getConnectedScanners();

                // Over USB a scanner matches on an RFD model number, the reader's serial number
                // and any type except SSI_IP.
                Func<Scanner, bool> isUsbMatch = ee => !string.IsNullOrEmpty(ee.MODELNO) && ee.MODELNO.ToUpper().StartsWith("RFD")
                    && ee.SERIALNO.Trim() == SerialNumber.Trim() && ee.SCANNERTYPE != "SSI_IP";

                // Bluetooth and Ethernet readers look for the scanner on a known port or IP and
                // connect it themselves when it is absent. USB and other modes only match scanners
                // already connected.
                if (CommunicationMode == ReaderCommunicationMode.Bluetooth)
                {
                    // The Bluetooth SSI port is the one whose recorded value equals or contains
                    // the reader's serial number.
                    string SSIPort = ScannerDiscovery.BTScannersPort.FirstOrDefault(x => x.Value == SerialNumber.Trim() || x.Value.IndexOf(SerialNumber.Trim()) > -1).Key;
                    if (!string.IsNullOrEmpty(SSIPort))
                    {
                        Func<Scanner, bool> isPortMatch = ee => !string.IsNullOrEmpty(ee.MODELNO) && ee.MODELNO.ToUpper().StartsWith("RFD") && ee.PORT.Trim() == SSIPort.Trim();
                        if (scanners != null && scanners.Length > 0)
                        {
                            try
                            {
                                // A lookup failure triggers one fresh discovery and a retry. A
                                // failure in the retry reaches the outer catch.
                                scannerDevice = scanners.FirstOrDefault(isPortMatch);
                            }
                            catch
                            {
                                ScannerDiscovery.GetScanners();
                                scanners = ScannerDiscovery.getConnectedScanners();
                                scannerDevice = scanners.FirstOrDefault(isPortMatch);
                            }
                        }
                        if (scannerDevice == null)
                        {
                            // When no connected scanner is on that port, the scanner is connected
                            // over it. A ScannerDevice with ID "-1" is used until
                            // AttachScannerDeviceAsync finds the scanner on that port.
                            if (ScannerDiscovery.ConnectScannerOverComPort(SSIPort) == 0)
                            {
                                Globals.Log("ConnectScannerOverComPort Connected:-------------" + SSIPort);
                                WaitingForPNPEvent = true;
                                // Its model fields carry the SSI port, and its serial number and
                                // model number come from the reader.
                                this.Scanner = new ScannerDevice();
                                this.Scanner.SubsCribeForEvent();
                                this.Scanner.Port = SSIPort;
                                this.Scanner.Model = SSIPort;
                                this.Scanner.modelName = SSIPort;
                                this.Scanner.SerialNumber = SerialNumber;
                                this.Scanner.DisplayName = FriendlyName;
                                this.Scanner.modelNumber = modelNumber.Trim();
                                this.Scanner.ReaderName = modelNumber.Trim();
                                this.Scanner.ScannerID = "-1";
                                this.Scanner.ReaderID = "-1";
                                SSIComPort = SSIPort;
                                this.Scanner.CommMode = CommunicationMode.ToString("F");
                                // The placeholder is added and removed straight away, so it does
                                // not stay in the global list.
                                Globals.ConnectedScanners.Add(this.Scanner);
                                Globals.ConnectedScanners.Remove(this.Scanner);
                                RaisePropertyChanged("SCANNER_CONNECT");
                                // Returns without waiting. AttachScannerDeviceAsync finishes the
                                // attach on a worker thread.
                                Task.Factory.StartNew(() => AttachScannerDeviceAsync(SSIPort));
                                return;
                            }
                            // When the port connect fails, Scanner is cleared and the method goes
                            // on to log a failed discovery.
                            try { this.Scanner = null; } catch { }
                        }
                    }
                }
                else if (CommunicationMode == ReaderCommunicationMode.Ethernet)
                {
                    Func<Scanner, bool> isIpMatch = ee => !string.IsNullOrEmpty(ee.MODELNO) && ee.MODELNO.ToUpper().StartsWith("RFD")
                        && ee.PORT.Trim() == IP.Trim() && ee.SCANNERTYPE == "SSI_IP";
                    if (scanners != null && scanners.Length > 0)
                    {
                        try
                        {
                            scannerDevice = scanners.FirstOrDefault(isIpMatch);
                        }
                        catch
                        {
                            ScannerDiscovery.GetScanners();
                            scanners = ScannerDiscovery.getConnectedScanners();
                            scannerDevice = scanners.FirstOrDefault(isIpMatch);
                        }
                    }
                    if (scannerDevice == null)
                    {
                        // Over Ethernet the scanner is reached at the reader's IP on SSI_PORT.
                        if (ScannerDiscovery.ConnectScannerOverIP(IP, SSI_PORT) == 0)
                        {
                            Globals.Log("ConnectScannerOverIP Connected:---------------------------" + IP);
                            WaitingForPNPEvent = true;
                            this.Scanner = new ScannerDevice();
                            this.Scanner.SubsCribeForEvent();
                            this.Scanner.Port = IP;
                            this.Scanner.Model = this.Model;
                            this.Scanner.modelName = this.Model;
                            this.Scanner.SerialNumber = SerialNumber;
                            this.Scanner.DisplayName = FriendlyName;
                            this.Scanner.modelNumber = modelNumber.Trim();
                            this.Scanner.ReaderName = modelNumber.Trim();
                            this.Scanner.ScannerID = "-1";
                            this.Scanner.ReaderID = "-1";
                            SSIComPort = IP;
                            this.Scanner.CommMode = CommunicationMode.ToString("F");
                            Globals.ConnectedScanners.Add(this.Scanner);
                            Globals.ConnectedScanners.Remove(this.Scanner);
                            RaisePropertyChanged("SCANNER_CONNECT");
                            Task.Factory.StartNew(() => AttachScannerDeviceAsync(IP));
                            return;
                        }
                        try { this.Scanner = null; } catch { }
                    }
                }
                else if (CommunicationMode == ReaderCommunicationMode.Usb)
                {
                    // A null scanner list throws here, and the outer catch logs the failure.
                    scannerDevice = scanners.FirstOrDefault(isUsbMatch);
                    if (scannerDevice == null)
                    {
                        // One fresh discovery is tried when no connected scanner matches.
                        ScannerDiscovery.GetScanners();
                        scanners = ScannerDiscovery.getConnectedScanners();
                        scannerDevice = scanners.FirstOrDefault(isUsbMatch);
                    }
                }
                else if (scanners != null && scanners.Length > 0)
                {
                    // Other modes use the Bluetooth port map to leave out the scanner reached over
                    // Bluetooth. They prefer a USB scanner with the same serial number on a
                    // different port.
                    if (ScannerDiscovery.BTScannersPort != null && ScannerDiscovery.BTScannersPort.Count > 0)
                    {
                        string SSIPort = ScannerDiscovery.BTScannersPort.FirstOrDefault(x => x.Value == SerialNumber.Trim()).Key;
                        if (!string.IsNullOrEmpty(SSIPort))
                        {
                            try
                            {
                                scannerDevice = scanners.FirstOrDefault(ee => ee.PORT.Trim() != SSIPort.Trim() && ee.SERIALNO.Trim() == SerialNumber.Trim()
                                    && ee.MODELNO.ToUpper().StartsWith("RFD") && ee.CommunicationMode == ReaderCommunicationMode.Usb);
                            }
                            catch
                            {
                                scanners = ScannerDiscovery.DiscoveredScanners();
                                scannerDevice = scanners.FirstOrDefault(ee => ee.PORT.Trim() != SSIPort.Trim() && ee.SERIALNO.Trim() == SerialNumber.Trim()
                                    && ee.MODELNO.ToUpper().StartsWith("RFD"));
                            }
                        }
                        else
                        {
                            // Without a Bluetooth port for this serial number, any RFD scanner
                            // with a matching serial number is taken, whatever its type.
                            scannerDevice = scanners.FirstOrDefault(ee => !string.IsNullOrEmpty(ee.MODELNO) && ee.MODELNO.ToUpper().StartsWith("RFD")
                                && ee.SERIALNO.Trim() == SerialNumber.Trim());
                        }
                    }
                    else
                    {
                        scannerDevice = scanners.FirstOrDefault(isUsbMatch);
                    }
                    if (scannerDevice == null)
                    {
                        ScannerDiscovery.GetScanners();
                        scanners = ScannerDiscovery.getConnectedScanners();
                        scannerDevice = scanners.FirstOrDefault(isUsbMatch);
                    }
                }

                if (scannerDevice != null)
                {
                    try
                    {
                        // A new ScannerDevice is created and filled from the SDK scanner each time
                        // a match is found.
                        this.Scanner = new ScannerDevice();
                        this.Scanner.SubsCribeForEvent();
                        this.Scanner.Port = scannerDevice.PORT;
                        this.Scanner.Model = scannerDevice.MODELNO.Trim();
                        this.Scanner.modelName = scannerDevice.MODELNO;
                        this.Scanner.SerialNumber = scannerDevice.SERIALNO.Trim();
                        this.Scanner.DisplayName = FriendlyName;
                        this.Scanner.modelNumber = scannerDevice.MODELNO.Trim();
                        this.Scanner.ReaderName = scannerDevice.MODELNO.Trim();
                        this.Scanner.ScannerID = scannerDevice.SCANNERID;
                        this.Scanner.ReaderID = scannerDevice.SCANNERID;
                        this.Scanner.firmwareVersion = scannerDevice.SCANNERFIRMWARE;
                        this.Scanner.MfgDate = scannerDevice.SCANNERMNFDATE;
                        this.Scanner.ComInterface = scannerDevice.SCANNERTYPE;
                        // SSIComPort takes the scanner's port, which SoftwareUpdate later checks
                        // outside Ethernet mode.
                        SSIComPort = scannerDevice.PORT;
                        this.Scanner.CommMode = CommunicationMode.ToString("F");
                        // Only models containing "RFD4031-G1", "+" or "RFD90" count as supported.
                        // Only those are added to ConnectedScanners, once per port.
                        IsScannerSupported = scannerDevice.MODELNO.IndexOf("RFD4031-G1") > -1
                            || scannerDevice.MODELNO.IndexOf("+") > -1
                            || scannerDevice.MODELNO.IndexOf("RFD90") > -1;
                        if (Globals.ConnectedScanners.FirstOrDefault(e => e.Port == scannerDevice.PORT) == null && IsScannerSupported)
                        {
                            Globals.ConnectedScanners.Add(this.Scanner);
                        }
                        // The HID attribute reads run in the background, so the connect path does
                        // not wait for them.
                        Task.Factory.StartNew(() =>
                        {
                            this.Scanner.GetUSBHidAttributeValue();
                            this.Scanner.GetBTHidAttributeValue();
                            try
                            {
                                // Attribute 383 is requested through the reader and the result is
                                // discarded.
                                reader.RemoteScannerManagement.GetAttribute(383);
                            }
                            catch (Exception) { }
                        });
                    }
                    catch (Exception ex)
                    {
                        Globals.Log("Scanner discovery failed: " + ex.Message);
                    }
                }
                else
                {
                    Globals.Log("Scanner discovery failed: ");
                }
            }
            catch (Exception)
            {
                Globals.Log("Failed to get scanner for Device: " + HostName);
            }
        }

        private void AttachScannerDeviceAsync(string SSIPort)
        {
            Scanner[] scanners = null;
            Scanner scannerDevice = null;
            // Polls every 500 ms, up to 60 tries or about 30 s, until a scanner shows up on the
            // port. WaitingForPNPEvent is true for that time.
            WaitingForPNPEvent = true;
            int attempts = 0;
            do
            {
                Thread.Sleep(500);
                attempts++;
                scanners = ScannerDiscovery.getConnectedScanners();
                // Only the scanner's port is trimmed before the comparison, so SSIPort must
                // already carry no surrounding spaces.
                if (scanners != null && scanners.FirstOrDefault(e => !string.IsNullOrEmpty(e.PORT) && e.PORT.Trim() == SSIPort) != null)
                {
                    break;
                }
            } while (attempts != 60);
            WaitingForPNPEvent = false;

            if (scanners != null && scanners.Length > 0)
            {
                // After the 60 tries the last polled list is still searched, so a scanner that
                // appeared on the final try can match.
                scannerDevice = scanners.FirstOrDefault(ee => !string.IsNullOrEmpty(ee.MODELNO) && ee.MODELNO.ToUpper().StartsWith("RFD") && ee.PORT.Trim() == SSIPort.Trim());
            }
            if (scannerDevice != null)
            {
                try
                {
                    // An existing device on the same port is reused, so references held elsewhere
                    // stay valid.
                    this.Scanner = Globals.ConnectedScanners.FirstOrDefault(e => e.Port == SSIPort);
                    if (this.Scanner == null)
                    {
                        this.Scanner = new ScannerDevice();
                    }
                    this.Scanner.SubsCribeForEvent();
                    this.Scanner.Port = scannerDevice.PORT;
                    this.Scanner.Model = scannerDevice.MODELNO.Trim();
                    this.Scanner.modelName = scannerDevice.MODELNO;
                    this.Scanner.SerialNumber = scannerDevice.SERIALNO.Trim();
                    this.Scanner.DisplayName = FriendlyName;
                    this.Scanner.modelNumber = scannerDevice.MODELNO.Trim();
                    this.Scanner.ReaderName = scannerDevice.MODELNO.Trim();
                    this.Scanner.ScannerID = scannerDevice.SCANNERID;
                    this.Scanner.ReaderID = scannerDevice.SCANNERID;
                    this.Scanner.firmwareVersion = scannerDevice.SCANNERFIRMWARE;
                    this.Scanner.MfgDate = scannerDevice.SCANNERMNFDATE;
                    this.Scanner.ComInterface = scannerDevice.SCANNERTYPE;
                    SSIComPort = scannerDevice.PORT;
                    this.Scanner.CommMode = CommunicationMode.ToString("F");
                    IsScannerSupported = scannerDevice.MODELNO.IndexOf("RFD4031-G1") > -1
                        || scannerDevice.MODELNO.IndexOf("+") > -1
                        || scannerDevice.MODELNO.IndexOf("RFD90") > -1;
                    if (Globals.ConnectedScanners.FirstOrDefault(e => e.Port == scannerDevice.PORT) == null && IsScannerSupported)
                    {
                        // This method runs on a worker task, so ConnectedScanners is changed
                        // through the UI dispatcher.
                        Globals.UIDispatcher.Invoke(new Action(() =>
                        {
                            Globals.ConnectedScanners.Add(this.Scanner);
                            RaisePropertyChanged("SCANNER_CONNECT");
                        }));
                    }
                    Task.Factory.StartNew(() =>
                    {
                        this.Scanner.GetUSBHidAttributeValue();
                        this.Scanner.GetBTHidAttributeValue();
                    });
                }
                catch (Exception ex)
                {
                    Globals.Log("Scanner discovery failed: " + ex.Message);
                }
            }
            else
            {
                Globals.Log("Scanner discovery failed: ");
            }
        }

        private void Inventory_TagDataReceived(object sender, TagDataReceivedEventArgs e)
        {
            try
            {
                // Shares _object with Events_ReadNotify, so tag notifications are raised one at a
                // time.
                lock (_object)
                {
                    // Events must be the HHEventsModel built by Connect. Otherwise the cast throws
                    // and the notification is dropped.
                    HHEventsModel eventsModel = (HHEventsModel)Events;
                    RaisePropertyChanged(new ObservablePropertyChangedEventArgs("READ_NOTIFY", eventsModel, e));
                }
            }
            catch (Exception) { }
        }

        public bool IsMaxReadProfile
        {
            get => ((HHConfigModel)Config).MaxReadProfile;
            set
            {
                ((HHConfigModel)Config).MaxReadProfile = value;
                // Setting false only records the flag. The user settings come back only through
                // SwitchToUserProfile.
                if (value)
                {
                    SetMaxReaderProfile();
                }
                RaisePropertyChanged(nameof(IsMaxReadProfile));
            }
        }

        public void SetMaxReaderProfile()
        {
            try
            {
                try
                {
                    // The user's dynamic power, singulation and RF settings are copied before
                    // being overwritten, because SwitchToUserProfile restores from these copies.
                    // Writing the max-read values first would save those instead.
                    UserProfileDynamicPower = config.DynamicPower;
                    // Dynamic power is turned off for the max-read profile.
                    config.DynamicPower = DYNAMIC_POWER.DISABLE;
                }
                catch { }

                // Stays 0 when the region suffix is not listed or its preferred index is missing
                // from the mode table.
                uint linkProfile = 0;
                // The region is the last two characters of the model name, so a model name shorter
                // than two characters throws into the outer catch.
                string regionSuffix = readerCapabilities.ModelName.Substring(readerCapabilities.ModelName.Length - 2);
                try
                {
                    // The match is case-sensitive, so a lower-case suffix falls to the default.
                    switch (regionSuffix)
                    {
                        case "US":
                        case "CN":
                        case "WR":
                            // A link profile is chosen only when that index is in the mode table.
                            // Otherwise it stays 0.
                            if (_rfModes.FirstOrDefault(e => e.RFModeTableIndex == 1) != null)
                                linkProfile = 1;
                            break;
                        case "EU":
                        case "E8":
                        case "IN":
                        case "SL":
                        case "TU":
                        case "TH":
                            if (_rfModes.FirstOrDefault(e => e.RFModeTableIndex == 12) != null)
                                linkProfile = 12;
                            break;
                        case "JP":
                            if (_rfModes.FirstOrDefault(e => e.RFModeTableIndex == 0) != null)
                                linkProfile = 0;
                            break;
                        case "IL":
                            if (_rfModes.FirstOrDefault(e => e.RFModeTableIndex == 3) != null)
                                linkProfile = 3;
                            break;
                        default:
                            linkProfile = 0;
                            break;
                    }
                }
                catch { }

                // Antenna 1's singulation settings are copied field by field into
                // SingulationControlUserProfile, the copy that SwitchToUserProfile writes back.
                rfid.api.Antennas.SingulationControl currentSingulation = config.GetSingulationControl(1);
                config.SingulationControlUserProfile = new rfid.api.Antennas.SingulationControl();
                config.SingulationControlUserProfile.Action.InventoryState = currentSingulation.Action.InventoryState;
                config.SingulationControlUserProfile.Action.PerformStateAwareSingulationAction = currentSingulation.Action.PerformStateAwareSingulationAction;
                config.SingulationControlUserProfile.Action.SLFlag = currentSingulation.Action.SLFlag;
                config.SingulationControlUserProfile.Session = currentSingulation.Session;
                config.SingulationControlUserProfile.TagPopulation = currentSingulation.TagPopulation;
                config.SingulationControlUserProfile.TagTransitTime = currentSingulation.TagTransitTime;

                // Max read uses session S0 with A/B flip and all SL flags, keeping the user's tag
                // population.
                Symbol.RFID.SDK.Domain.Reader.SingulationControl maxReadSingulation = new Symbol.RFID.SDK.Domain.Reader.SingulationControl();
                maxReadSingulation.Session = SESSION.S0;
                maxReadSingulation.State = STATE.AB_FLIP;
                maxReadSingulation.SLFlag = Symbol.RFID.SDK.Domain.Reader.SL_FLAG.ALL;
                maxReadSingulation.TagPopulation = currentSingulation.TagPopulation;
                // Applied through the helper with antenna index 0 as given.
                rFIDLibraryUtility.SetSingulation(reader, 0, maxReadSingulation);

                // Only Tari, frequency, power, mode and sensitivity indexes are kept for the
                // restore.
                AntennaRfConfig currentRfConfig = config.GetAntennaRfConfig(1);
                Config.AntennaRFConfigUserProfile = new AntennaRfConfig();
                Config.AntennaRFConfigUserProfile.Tari = currentRfConfig.Tari;
                Config.AntennaRFConfigUserProfile.TransmitFrequencyIndex = currentRfConfig.TransmitFrequencyIndex;
                Config.AntennaRFConfigUserProfile.TransmitPowerIndex = currentRfConfig.TransmitPowerIndex;
                Config.AntennaRFConfigUserProfile.RfModeTableIndex = currentRfConfig.RfModeTableIndex;
                Config.AntennaRFConfigUserProfile.ReceiveSensitivityIndex = currentRfConfig.ReceiveSensitivityIndex;

                // The max-read configuration keeps the user's Tari, with the chosen link profile
                // and the highest power.
                AntennaConfiguration maxReadConfig = new AntennaConfiguration();
                maxReadConfig.LinkProfile = (ushort)linkProfile;
                maxReadConfig.Tari = currentRfConfig.Tari;
                // Converts the last index of the trimmed table back to the reader's table by
                // adding the 100 entries dropped in GetReaderCaps. A trimmed table of 30 entries
                // gives 29 + 100 = 129, the reader's last entry.
                maxReadConfig.TransmitPowerIndex = (ushort)(readerCapabilities.TransmitPowerLevelValues.Length - 1 + 100);
                // Written to entry 0 of the SDK's antenna list.
                reader.Configurations.Antennas[0].Configuration = maxReadConfig;

                ((HHConfigModel)Config).MaxReadProfile = true;
                // Dispatcher.Invoke runs the refresh on the UI thread and waits for it to finish.
                Globals.UIDispatcher.Invoke(new Action(() =>
                {
                    RefreshAntennas((ushort)1);
                    RefreshAdvancedAntennas();
                }));
            }
            catch (Exception)
            {
                Globals.Log("HHReader.failed to set SetMaxReaderProfile ");
            }
        }

        public void SwitchToUserProfile()
        {
            try
            {
                // The saved singulation goes to antenna 0, where the max-read singulation was
                // applied. The RF config goes to antenna 1, where it was read.
                config.SetSingulationControl(config.SingulationControlUserProfile, 0);
                config.SetAntennaRfConfig(Config.AntennaRFConfigUserProfile, 1);
                Globals.UIDispatcher.Invoke(new Action(() =>
                {
                    RefreshAntennas((ushort)1);
                    RefreshAdvancedAntennas();
                }));
                // Dynamic power is restored last, after the refresh, so a failure earlier skips
                // it. MaxReadProfile is not cleared here.
                config.DynamicPower = UserProfileDynamicPower;
            }
            catch
            {
                Globals.Log("HHReader.failed to set UserProfile");
            }
        }

        private void RFIDLibraryUtility_DisConnectHHReader(object sender, string hostName)
        {
            // Ignored while a firmware update runs, because SoftwareUpdate reboots the device and
            // disconnects it itself.
            if (SoftwareUpdateInProgress)
            {
                return;
            }
            try
            {
                // Matches either the sender's text against the SDK friendly name or the given host
                // name against HostName.
                if (Convert.ToString(sender) == reader.FriendlyName || hostName == HostName)
                {
                    // Acts only when the reader is no longer connected, or when its host name has
                    // left the available readers.
                    if (!reader.IsConnected || Globals.AvailableReaders.FirstOrDefault(r => r.HostName == hostName) == null)
                    {
                        LastOperationFailureException = null;
                        // A stored 107 result survives the disconnect, so the region message stays
                        // visible.
                        if (LastRFIDResult != (RFIDResults)107)
                        {
                            LastErrorMessage = string.Empty;
                            LastRFIDResult = RFIDResults.RFID_API_SUCCESS;
                        }
                        gettempShoulddRun = false;
                        IsConnected = false;
                        ReaderManagement.Dispose();
                        ReaderManagement = null;
                        Globals.Log("ReaderDisconnectedHandler done event for " + hostName + " Current  " + HostName);
                        IsConnected = false;
                        IsInventoryRunning = false;
                        // Both notices are raised after the state reset. READER_DISCONNECT clears
                        // the global entries on the UI thread.
                        RaisePropertyChanged("READER_DISCONNECT");
                        RaisePropertyChanged("SCANNER_DISCONNECTED");
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.Log("RFIDLibraryUtility_DisConnectHHReader: Error on Disconnect : " + hostName + " Error: " + ex.Message);
            }
        }

        public Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig GetConfiguredRegion()
        {
            Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig region = null;
            try
            {
                if (reader != null)
                {
                    region = rFIDLibraryUtility.GetRegion(reader);
                    // When no region is read back, the default is set and read again.
                    if (region == null)
                    {
                        rFIDLibraryUtility.SetDefaultRegion(reader);
                        region = rFIDLibraryUtility.GetRegion(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                // If the read fails with the region-not-configured error, the default is set but
                // null is still returned.
                if (ex.Message == reader.Configurations.ERROR_REGION_NOT_CONFIGURED)
                {
                    rFIDLibraryUtility.SetDefaultRegion(reader);
                }
            }
            return region;
        }

        /// <summary>
        /// Stores the fetched configuration in RegionsChannels for a later SetRegion. Any failure
        /// returns an empty list.
        /// </summary>
        public List<string> GetChannels(string region)
        {
            List<string> channels = new List<string>();
            try
            {
                if (reader != null)
                {
                    RegionsChannels = reader.Configurations.GetRegionConfiguration(region);
                    channels = RegionsChannels.Channels.ToList();
                }
            }
            catch { }
            return channels;
        }

        /// <summary>
        /// The region argument is not used. The reader's currently enabled channels are returned.
        /// </summary>
        public string[] GetEnabledChannels(string region)
        {
            return reader.Configurations.GetEnabledChannels();
        }

        public bool GetHopping(string region)
        {
            RegionsChannels = reader.Configurations.GetRegionConfiguration(region);
            return RegionsChannels.Hopping;
        }

        public void SetRegion(string SelectedRegion, string[] ChannelList)
        {
            // RegionsChannels is fetched here only when null. Otherwise it comes from the last
            // GetChannels or GetHopping call, so call one of them for the same region first.
            if (RegionsChannels == null)
            {
                RegionsChannels = reader.Configurations.GetRegionConfiguration(SelectedRegion);
            }
            // Channels are sent only for a hopping region. A fixed region sends just the name and
            // the hopping flag.
            if (RegionsChannels.Hopping)
            {
                if (reader != null)
                {
                    Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig regulatoryConfig = new Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig();
                    regulatoryConfig.Region = SelectedRegion;
                    // The caller's channel list replaces the region's enabled channels.
                    regulatoryConfig.EnabledChannels = ChannelList;
                    regulatoryConfig.Hopping = RegionsChannels.Hopping;
                    reader.Configurations.RegulatoryConfig = regulatoryConfig;
                }
            }
            else
            {
                Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig regulatoryConfig = new Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig();
                regulatoryConfig.Region = SelectedRegion;
                regulatoryConfig.Hopping = RegionsChannels.Hopping;
                reader.Configurations.RegulatoryConfig = regulatoryConfig;
            }
        }

        /// <summary>
        /// Unlike the overload above, the hopping path sends the region's own enabled channels, and
        /// the fixed path sends no hopping flag.
        /// </summary>
        public void SetRegion(string SelectedRegion)
        {
            if (RegionsChannels == null)
            {
                RegionsChannels = reader.Configurations.GetRegionConfiguration(SelectedRegion);
            }
            if (RegionsChannels.Hopping)
            {
                string[] enabledChannels = RegionsChannels.EnabledChannels;
                if (reader != null)
                {
                    Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig regulatoryConfig = new Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig();
                    regulatoryConfig.Region = SelectedRegion;
                    regulatoryConfig.EnabledChannels = enabledChannels;
                    regulatoryConfig.Hopping = RegionsChannels.Hopping;
                    reader.Configurations.RegulatoryConfig = regulatoryConfig;
                }
            }
            else
            {
                Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig regulatoryConfig = new Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig();
                regulatoryConfig.Region = SelectedRegion;
                reader.Configurations.RegulatoryConfig = regulatoryConfig;
            }
        }

        public bool TagFocusEnabled { get; set; }

        public bool IsTagFocusSupported
        {
            get
            {
                // Firmware whose version starts with "3" is treated as supporting tag focus.
                return !string.IsNullOrEmpty(Firmware) && Firmware.Substring(0, 1).Equals("3");
            }
        }

        private void EnableTagFocus()
        {
        }

        public void PullTrigger()
        {
        }

        public void ReleaseTrigger()
        {
        }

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
                        foreach (ushort antennaId in Config.AvailableAntennas)
                        {
                            // Saved controls are indexed by antenna ID, so the array needs a slot
                            // for the highest ID.
                            Config.SetSingulationControl(_preexistingTagFocusSingulationControl[antennaId], antennaId);
                        }
                        _preexistingTagFocusSingulationControl = null;
                    }
                }
            }
            catch { }
        }

        public void SetTriggerInfo(rfid.api.TriggerInfo triggerInfo)
        {
            try
            {
                // The cached copy is updated before the SDK write, so it changes even when the
                // write fails.
                this.triggerInfo = triggerInfo;
                Symbol.RFID.SDK.Domain.Reader.TriggerInfo sdkTriggerInfo = new Symbol.RFID.SDK.Domain.Reader.TriggerInfo();
                // Trigger types not handled here leave the SDK object at its defaults.
                switch (triggerInfo.StartTrigger.Type)
                {
                    case rfid.api.START_TRIGGER_TYPE.START_TRIGGER_TYPE_HANDHELD:
                        sdkTriggerInfo.StartTrigger.Type = Symbol.RFID.SDK.Domain.Reader.START_TRIGGER_TYPE.HANDHELD;
                        sdkTriggerInfo.StartTrigger.Handheld = new Symbol.RFID.SDK.Domain.Reader.HandheldTrigger();
                        sdkTriggerInfo.StartTrigger.Handheld.HandheldEvent = triggerInfo.StartTrigger.Handheld.HandheldEvent;
                        break;
                    case rfid.api.START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE:
                        sdkTriggerInfo.StartTrigger.Type = Symbol.RFID.SDK.Domain.Reader.START_TRIGGER_TYPE.IMMEDIATE;
                        break;
                    case rfid.api.START_TRIGGER_TYPE.START_TRIGGER_TYPE_PERIODIC:
                        sdkTriggerInfo.StartTrigger.Type = Symbol.RFID.SDK.Domain.Reader.START_TRIGGER_TYPE.PERIODIC;
                        sdkTriggerInfo.StartTrigger.Periodic.Period = triggerInfo.StartTrigger.Periodic.Period;
                        break;
                }
                // The reader's stop trigger is reset before the new object replaces the whole
                // TriggerInfo.
                reader.Configurations.TriggerInfo.StopTrigger = new Symbol.RFID.SDK.Domain.Reader.StopTrigger();
                switch (triggerInfo.StopTrigger.Type)
                {
                    case rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_HANDHELD_WITH_TIMEOUT:
                        sdkTriggerInfo.StopTrigger.Type = Symbol.RFID.SDK.Domain.Reader.STOP_TRIGGER_TYPE.HANDHELD_WITH_TIMEOUT;
                        sdkTriggerInfo.StopTrigger.Handheld = new Symbol.RFID.SDK.Domain.Reader.HandheldTrigger();
                        sdkTriggerInfo.StopTrigger.Handheld.HandheldEvent = triggerInfo.StopTrigger.Handheld.HandheldEvent;
                        sdkTriggerInfo.StopTrigger.Handheld.Timeout = triggerInfo.StopTrigger.Handheld.Timeout;
                        break;
                    case rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE:
                        sdkTriggerInfo.StopTrigger.Type = Symbol.RFID.SDK.Domain.Reader.STOP_TRIGGER_TYPE.IMMEDIATE;
                        break;
                    case rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_DURATION:
                        sdkTriggerInfo.StopTrigger.Type = Symbol.RFID.SDK.Domain.Reader.STOP_TRIGGER_TYPE.DURATION;
                        sdkTriggerInfo.StopTrigger.Duration = triggerInfo.StopTrigger.Duration;
                        break;
                    case rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_N_ATTEMPTS_WITH_TIMEOUT:
                        sdkTriggerInfo.StopTrigger.Type = Symbol.RFID.SDK.Domain.Reader.STOP_TRIGGER_TYPE.N_ATTEMPTS_WITH_TIMEOUT;
                        sdkTriggerInfo.StopTrigger.NumAttempts.N = triggerInfo.StopTrigger.NumAttempts.N;
                        sdkTriggerInfo.StopTrigger.NumAttempts.Timeout = triggerInfo.StopTrigger.NumAttempts.Timeout;
                        break;
                    case rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_TAG_OBSERVATION_WITH_TIMEOUT:
                        sdkTriggerInfo.StopTrigger.Type = Symbol.RFID.SDK.Domain.Reader.STOP_TRIGGER_TYPE.TAG_OBSERVATION_WITH_TIMEOUT;
                        sdkTriggerInfo.StopTrigger.TagObservation.N = triggerInfo.StopTrigger.TagObservation.N;
                        sdkTriggerInfo.StopTrigger.TagObservation.Timeout = triggerInfo.StopTrigger.TagObservation.Timeout;
                        break;
                }
                reader.Configurations.TriggerInfo = sdkTriggerInfo;
                // The repeat mode is read again after the new triggers are written.
                ActiveReaderStatus.IsTriggerRepeat = rFIDLibraryUtility.IsTriggerRepeat(reader);
            }
            catch (Exception ex)
            {
                // Failures reach the caller with their type unchanged.
                throw ex;
            }
        }

        public rfid.api.TriggerInfo GetTriggerInfo()
        {
            // Trigger types not listed below leave this new object's defaults in place.
            rfid.api.TriggerInfo readTriggerInfo = new rfid.api.TriggerInfo();
            switch (reader.Configurations.TriggerInfo.StartTrigger.Type)
            {
                case Symbol.RFID.SDK.Domain.Reader.START_TRIGGER_TYPE.HANDHELD:
                    readTriggerInfo.StartTrigger.Type = rfid.api.START_TRIGGER_TYPE.START_TRIGGER_TYPE_HANDHELD;
                    readTriggerInfo.StartTrigger.Handheld = new rfid.api.HandheldTrigger();
                    readTriggerInfo.StartTrigger.Handheld.HandheldEvent = reader.Configurations.TriggerInfo.StartTrigger.Handheld.HandheldEvent;
                    break;
                case Symbol.RFID.SDK.Domain.Reader.START_TRIGGER_TYPE.IMMEDIATE:
                    readTriggerInfo.StartTrigger.Type = rfid.api.START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE;
                    break;
                case Symbol.RFID.SDK.Domain.Reader.START_TRIGGER_TYPE.PERIODIC:
                    readTriggerInfo.StartTrigger.Periodic.Period = reader.Configurations.TriggerInfo.StartTrigger.Periodic.Period;
                    readTriggerInfo.StartTrigger.Type = rfid.api.START_TRIGGER_TYPE.START_TRIGGER_TYPE_PERIODIC;
                    break;
            }
            switch (reader.Configurations.TriggerInfo.StopTrigger.Type)
            {
                case Symbol.RFID.SDK.Domain.Reader.STOP_TRIGGER_TYPE.HANDHELD_WITH_TIMEOUT:
                    readTriggerInfo.StopTrigger.Type = rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_HANDHELD_WITH_TIMEOUT;
                    readTriggerInfo.StopTrigger.Handheld = new rfid.api.HandheldTrigger();
                    // The handheld-with-timeout case copies only the event here, while
                    // SetTriggerInfo also writes a timeout.
                    readTriggerInfo.StopTrigger.Handheld.HandheldEvent = reader.Configurations.TriggerInfo.StopTrigger.Handheld.HandheldEvent;
                    break;
                case Symbol.RFID.SDK.Domain.Reader.STOP_TRIGGER_TYPE.IMMEDIATE:
                    readTriggerInfo.StopTrigger.Type = rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE;
                    break;
                case Symbol.RFID.SDK.Domain.Reader.STOP_TRIGGER_TYPE.DURATION:
                    readTriggerInfo.StopTrigger.Type = rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_DURATION;
                    readTriggerInfo.StopTrigger.Duration = reader.Configurations.TriggerInfo.StopTrigger.Duration;
                    break;
                case Symbol.RFID.SDK.Domain.Reader.STOP_TRIGGER_TYPE.N_ATTEMPTS_WITH_TIMEOUT:
                    readTriggerInfo.StopTrigger.Type = rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_N_ATTEMPTS_WITH_TIMEOUT;
                    readTriggerInfo.StopTrigger.NumAttempts.N = reader.Configurations.TriggerInfo.StopTrigger.NumAttempts.N;
                    readTriggerInfo.StopTrigger.NumAttempts.Timeout = reader.Configurations.TriggerInfo.StopTrigger.NumAttempts.Timeout;
                    break;
                case Symbol.RFID.SDK.Domain.Reader.STOP_TRIGGER_TYPE.TAG_OBSERVATION_WITH_TIMEOUT:
                    readTriggerInfo.StopTrigger.Type = rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_TAG_OBSERVATION_WITH_TIMEOUT;
                    readTriggerInfo.StopTrigger.TagObservation.N = reader.Configurations.TriggerInfo.StopTrigger.TagObservation.N;
                    readTriggerInfo.StopTrigger.TagObservation.Timeout = reader.Configurations.TriggerInfo.StopTrigger.TagObservation.Timeout;
                    break;
            }
            // The cached triggerInfo is replaced by what the reader reports.
            // Events_InventoryStopped and STATUS_NOTIFY_STOP read it.
            triggerInfo = readTriggerInfo;
            return readTriggerInfo;
        }

        public void SetPreFilter()
        {
        }

        public void DeletePreFilter()
        {
            Actions.PreFilters.DeleteAll();
        }

        public bool NXPInventoryStart()
        {
            try
            {
                if (UpdateInProgress)
                {
                    return false;
                }
                // GetReaderCaps sets this flag false, so for this class the method returns here.
                if (!ReaderCapabilities.IsNXPCommandSupported)
                {
                    return false;
                }
                // Antenna IDs run from 1 to NumAntennaSupported, and each gets the EAS scan
                // qualifier.
                ushort[] antennaIds = new ushort[ReaderCapabilities.NumAntennaSupported];
                for (int i = 0; i < antennaIds.Length; i++)
                {
                    antennaIds[i] = (ushort)(i + 1);
                }
                rfid.api.OPERATION_QUALIFER[] qualifiers = new rfid.api.OPERATION_QUALIFER[ReaderCapabilities.NumAntennaSupported];
                for (int i = 0; i < qualifiers.Length; i++)
                {
                    qualifiers[i] = rfid.api.OPERATION_QUALIFER.NXP_EAS_SCAN;
                }
                rfid.api.AntennaInfo antennaInfo = new rfid.api.AntennaInfo(antennaIds, qualifiers);
                InventoryStart(antennaInfo);
                return true;
            }
            catch (InvalidUsageException ex)
            {
                Globals.Log("HHReader.NXPInventoryStart - InvalidUsageException: " + ex.VendorMessage);
                LastErrorMessage = ex.Message;
                LastRFIDResult = RFIDResults.RFID_API_CONNECTION_FAILURE;
                return false;
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("HHReader.NXPInventoryStart - OperationFailureException: " + ex.Result.ToString() + " : " + ex.StatusDescription);
                LastOperationFailureException = ex;
                LastErrorMessage = ex.StatusDescription;
                LastRFIDResult = ex.Result;
                return false;
            }
            catch (System.Exception ex)
            {
                Globals.Log("HHReader.NXPInventoryStart - Exception: " + ex.Message);
                LastErrorMessage = ex.Message;
                LastRFIDResult = RFIDResults.RFID_API_CONNECTION_FAILURE;
                return false;
            }
        }

        private void StartInventory()
        {
            int retry = 0;
            while (true)
            {
                try
                {
                    // Pending reader responses are cleared before each attempt.
                    ClearUnreadReaderResponses();
                    rFIDLibraryUtility.InventoryPerfom(reader);
                    IsInventoryRunning = true;
                }
                catch (Exception ex)
                {
                    // Makes up to four attempts, 500 ms apart. The fourth failure is rethrown with
                    // its message only, and the original exception type is lost. If
                    // IsInventoryRunning is already true, the loop stops after the first attempt
                    // whatever its outcome.
                    if (retry == 3)
                    {
                        throw new Exception(ex.Message);
                    }
                }
                if (retry == 3 || IsInventoryRunning)
                {
                    break;
                }
                Thread.Sleep(500);
                retry++;
            }
        }

        public void InventorySingleRound()
        {
        }

        public void InventoryStart(rfid.api.AntennaInfo antennaInfo = null)
        {
            // Cleared on every start, so temperature auto refresh is not turned back on at the
            // next stop.
            refreshPreviousState = false;
            if (UpdateInProgress)
            {
                return;
            }
            // Any access sequence left from an earlier run is removed first, on both paths below.
            reader.AccessOperations.Sequence.DeleteAll();
            // With TID or user-data reading enabled, the inventory runs as an access sequence and
            // returns. antennaInfo and the antenna enable flags are not used on this path.
            if (Globals.Settings.AccessOpModeTID || Globals.Settings.AccessOpModeUserData)
            {
                // Begin, Add and End build the sequence, and PerformSequence then runs it as the
                // inventory.
                reader.AccessOperations.Sequence.Begin();
                if (Globals.Settings.AccessOpModeTID)
                {
                    AccessOperationReadInfo readTid = new AccessOperationReadInfo();
                    readTid.TagPattern = "";
                    readTid.MemoryBank = Symbol.RFID.SDK.Domain.Reader.MEMORY_BANK.TID;
                    readTid.DataLength = 0;
                    readTid.ByteOffset = 0;
                    // Each read uses password "00", offset 0 and length 0 as given.
                    readTid.AccessPassword = "00";
                    reader.AccessOperations.Sequence.Add(readTid);
                }
                if (Globals.Settings.AccessOpModeUserData)
                {
                    AccessOperationReadInfo readUser = new AccessOperationReadInfo();
                    readUser.TagPattern = "";
                    readUser.MemoryBank = Symbol.RFID.SDK.Domain.Reader.MEMORY_BANK.USER;
                    readUser.DataLength = 0;
                    readUser.ByteOffset = 0;
                    readUser.AccessPassword = "00";
                    reader.AccessOperations.Sequence.Add(readUser);
                }
                reader.AccessOperations.Sequence.End();
                reader.AccessOperations.Sequence.PerformSequence();
                // Marked as running right after the sequence starts, without waiting for a start
                // event.
                IsInventoryRunning = true;
                return;
            }
            try
            {
                List<ushort> enabledAntennas = new List<ushort>();
                foreach (ushort antennaId in Config.AvailableAntennas)
                {
                    // An ID beyond the array throws into the catch below, which records the error
                    // and rethrows.
                    if (AntennaEnableForReads[antennaId])
                    {
                        enabledAntennas.Add(antennaId);
                    }
                }
                // With no enabled antenna and no antennaInfo, the call returns without starting
                // anything or reporting an error.
                if (enabledAntennas.Count == 0 && antennaInfo == null)
                {
                    return;
                }
                if (antennaInfo == null)
                {
                    antennaInfo = new rfid.api.AntennaInfo(enabledAntennas.ToArray());
                }
                // StartInventory retries and sets IsInventoryRunning once a start succeeds.
                StartInventory();
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                LastRFIDResult = RFIDResults.RFID_API_CONNECTION_FAILURE;
                // throw ex starts the stack trace again at this line.
                throw ex;
            }
        }

        public void InventoryStop()
        {
            try
            {
                // Cleared first, so the reader shows as stopped even when the stop call throws.
                // The catch then skips the read-time update and the purge.
                IsInventoryRunning = false;
                rFIDLibraryUtility.StopInventory(reader);
                // The shared status flag is cleared only when the stop call succeeds.
                ActiveReaderStatus.IsInventoryRunning = false;
                // Adds this run to totalReadTime, which ReadRate divides by once the inventory has
                // stopped.
                totalReadTime += DateTime.Now - InventoryStartTime;
                reader.Inventory.PurgeTags();
                ClearUnreadReaderResponses();
            }
            catch (Exception)
            {
            }
        }

        private string GetManufacturingDate(string serialNumber)
        {
            string result;
            try
            {
                if (!string.IsNullOrEmpty(serialNumber) && Regex.IsMatch(serialNumber, "[a-zA-Z]"))
                {
                    return "   -";
                }
                if (string.IsNullOrEmpty(serialNumber) || serialNumber.Length < 5)
                {
                    return "   -";
                }
                int year = Convert.ToInt32(serialNumber.Substring(0, 2));
                int dayOfYear = Convert.ToInt32(serialNumber.Substring(2, 3));
                // The serial's first two digits are the year after 2000 and the next three the day
                // of the year: "21045..." gives 2021-02-14. A serial with any letter, or shorter
                // than five characters, gives a dash.
                DateTime manufacturingDate = new DateTime(year + 2000, 1, 1).AddDays(dayOfYear - 1);
                result = manufacturingDate.ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {
                // A parse or date error gives a dash with four leading spaces, one more than the
                // early returns give.
                result = "    -";
            }
            return result;
        }

        private void InitializeCountryCodes()
        {
            // Dictionary.Add throws on a repeated key, so each code may appear only once.
            countryCodes = new Dictionary<int, string>();
            countryCodes.Add(0, "US/CA");
            countryCodes.Add(32, "AR");
            countryCodes.Add(36, "AU");
            countryCodes.Add(76, "BR");
            countryCodes.Add(116, "KH");
            countryCodes.Add(124, "CA");
            countryCodes.Add(144, "LK");
            countryCodes.Add(152, "CL");
            countryCodes.Add(156, "CN");
            countryCodes.Add(158, "TW");
            countryCodes.Add(170, "CO");
            countryCodes.Add(344, "HK");
            countryCodes.Add(356, "IN");
            countryCodes.Add(360, "ID");
            countryCodes.Add(376, "IL");
            countryCodes.Add(392, "JP");
            countryCodes.Add(410, "KR");
            countryCodes.Add(458, "MY");
            countryCodes.Add(484, "MX");
            countryCodes.Add(554, "NZ");
            countryCodes.Add(604, "PE");
            countryCodes.Add(608, "PH");
            countryCodes.Add(643, "RU");
            countryCodes.Add(682, "SA");
            countryCodes.Add(702, "SG");
            countryCodes.Add(710, "ZA");
            countryCodes.Add(795, "TM");
            countryCodes.Add(784, "AE");
            countryCodes.Add(840, "US");
            countryCodes.Add(858, "UY");
            countryCodes.Add(862, "VE");
            countryCodes.Add(704, "VN");
            countryCodes.Add(418, "LA");
            countryCodes.Add(8, "AL");
            countryCodes.Add(40, "AT");
            countryCodes.Add(50, "BD");
            countryCodes.Add(56, "BE");
            countryCodes.Add(68, "BO");
            countryCodes.Add(70, "BA");
            countryCodes.Add(100, "BG");
            countryCodes.Add(188, "CR");
            countryCodes.Add(191, "HR");
            countryCodes.Add(196, "CY");
            countryCodes.Add(203, "CZ");
            countryCodes.Add(208, "DK");
            countryCodes.Add(214, "DO");
            countryCodes.Add(218, "EC");
            countryCodes.Add(222, "SV");
            countryCodes.Add(233, "EE");
            countryCodes.Add(246, "FI");
            countryCodes.Add(250, "FR");
            countryCodes.Add(268, "GE");
            countryCodes.Add(276, "DE");
            countryCodes.Add(300, "GR");
            countryCodes.Add(320, "GT");
            countryCodes.Add(340, "HN");
            countryCodes.Add(348, "HU");
            countryCodes.Add(352, "IS");
            countryCodes.Add(372, "IE");
            countryCodes.Add(380, "IT");
            countryCodes.Add(428, "LV");
            countryCodes.Add(438, "LI");
            countryCodes.Add(440, "LT");
            countryCodes.Add(442, "LU");
            countryCodes.Add(470, "MT");
            countryCodes.Add(498, "MD");
            countryCodes.Add(558, "NI");
            countryCodes.Add(528, "NL");
            countryCodes.Add(578, "NO");
            countryCodes.Add(616, "PL");
            countryCodes.Add(620, "PT");
            countryCodes.Add(630, "PR");
            countryCodes.Add(642, "RO");
            countryCodes.Add(703, "SK");
            countryCodes.Add(705, "SI");
            countryCodes.Add(724, "ES");
            countryCodes.Add(756, "CH");
            countryCodes.Add(752, "SE");
            countryCodes.Add(764, "TH");
            countryCodes.Add(792, "TR");
            countryCodes.Add(826, "EU");
            countryCodes.Add(850, "VI");
        }

        public bool IsLogin => this.ReaderManagement.IsLoggedIn;

        public bool ShouldAntennaEnable
        {
            get => this.shouldAntennaEnable;
            set
            {
                this.shouldAntennaEnable = value;
                // Listeners must match the name exactly as spelled here, which differs from the
                // property name.
                this.RaisePropertyChanged("SouldAntennaEnable");
            }
        }

        bool isToggleChecked = false;

        public bool IsToggleChecked
        {
            get => isToggleChecked;
            set
            {
                isToggleChecked = value;
                RaisePropertyChanged(nameof(IsToggleChecked));
            }
        }

        string currentTemperature = "";
        public string CurrentTemperature
        {
            get { return currentTemperature; }
            set { currentTemperature = value; RaisePropertyChanged(nameof(CurrentTemperature)); }
        }

        bool runBatteryLevelThread = false;
        System.Threading.Thread BattryThread;
        public void StartGetBatteryLevel()
        {
            // A second call while the loop is running does nothing.
            if (!runBatteryLevelThread)
            {
                // A new thread is created on each start, because a finished thread cannot be
                // started again.
                BattryThread = new System.Threading.Thread(GetBatteryLevel);
                BattryThread.IsBackground = true;
                runBatteryLevelThread = true;
                BattryThread.Start();
            }
        }
        void GetBatteryLevel()
        {
            // While connected and not updating, requests a device status every 180 s, sleeping
            // before the first request. The loop ends when runBatteryLevelThread or IsConnected
            // turns false.
            while (runBatteryLevelThread && IsConnected)
            {
                try
                {
                    if (!UpdateInProgress && IsConnected)
                    {
                        System.Threading.Thread.Sleep(180000);
                        Globals.Log("Reader_BatteryStatusNotification: GetDeviceStatus");
                        // The request runs on a task, so the loop goes straight on to its next
                        // check and sleep.
                        Task.Factory.StartNew(() =>
                        {
                            this.reader.Configurations.GetDeviceStatus(true, false, false);
                        });
                    }
                }
                catch (Exception err)
                {
                    Globals.Log("Reader_BatteryStatusNotification: Error calling GetDeviceStatus " + err.Message);
                }
            }

        }
        private void Reader_BatteryStatusNotification(object sender, Symbol.RFID.SDK.Domain.Reader.BatteryStatusNotificationReceivedEventArgs e)
        {
            try
            {
                var currentBattery = e.Level.ToString();
                Globals.Log("Reader_BatteryStatusNotification: " + currentBattery);
                if (e != null)
                {
                    // The level is blanked, then set after 400 ms in the form "57% ", which
                    // SoftwareUpdate parses.
                    BatteryLevel = " ";
                    RaisePropertyChanged(nameof(BatteryLevel));
                    // The handler blocks the notifying thread for these 400 ms.
                    System.Threading.Thread.Sleep(400);
                    BatteryLevel = currentBattery + "% ";
                    RaisePropertyChanged(nameof(BatteryLevel));
                    BatteryThresholdCheck(currentBattery);
                }
            }
            catch { Globals.Log("failed to get Battery level!"); }
        }

        void BatteryThresholdCheck(string batteryValue)
        {
            if (batteryValue != null )
            { var bv = Int16.Parse(batteryValue);
                // Below 20 is low, 20 to 50 medium, 51 to 85 major, and above 85 full. A
                // non-numeric value makes Int16.Parse throw into the caller's catch.
                if (bv < MAX_REBOOT_TIMEOUT)
                { BatteryImagePath = "/Assets/LowBattery.png"; }
                else if(bv >= MAX_REBOOT_TIMEOUT && bv <= 50)
                { BatteryImagePath = "/Assets/MediumBattery.png";  }
                else if (bv > 50 && bv <= 85)
                { BatteryImagePath = "/Assets/MajorBattery.png"; }
                else if (bv > 85)
                { BatteryImagePath = "/Assets/FullBattery.png"; }
                    }
        }

        public void StopGetBatteryLevel()
        {
            // Clearing the flag ends the loop at its next check, even if Abort fails.
            runBatteryLevelThread = false;
            try { BattryThread.Abort(); } catch { }
        }
        Thread thread;
        void StartTemperatureThread()
        {
            // A new thread on each call. An earlier thread keeps looping until gettempShoulddRun
            // is cleared.
            thread = new Thread(GetTemperatureThread);
            thread.IsBackground = true;
            gettempShoulddRun = true;
            TemperatureImagePath = "/Assets/tempGreen.png";
            thread.Start();
        }
        void StopTemperatureThread()
        {
            gettempShoulddRun = false;
            try
            {
                if (thread != null)
                {
                    if (thread.IsAlive)
                    {
                        thread.Abort();
                    }

                }
            }
            catch { }
            TemperatureImagePath = "/Assets/tempGray.png";
            CurrentTemperature ="";
        }
        bool gettempShoulddRun = false;
        void GetTemperatureThread()
        {
            // Reads every 25 s until stopped or until an update starts. A failed read is ignored.
            while (gettempShoulddRun && !UpdateInProgress)
            {
                try { GetTemperature(); }catch { }
                System.Threading.Thread.Sleep(25000);
            }

        }
        bool enableToggle = false;
        public bool EnableToggle
        {
            get { return enableToggle; }
            set {
                SetProperty(ref enableToggle, value, "EnableToggle");             
            }
        }

        bool refreshTemperature = false;
        public bool RefreshTemperature
        {
            get { return refreshTemperature; }
            set
            {
                if (value)
                {                    
                    // Turning it on reads once straight away and then starts the 25 s loop.
                    GetTemperature();
                    StartTemperatureThread();
                    RefreshBtnToolTip = "Toggle to disable temperature auto refresh";

                }
                else
                {                    
                    StopTemperatureThread();
                    RefreshBtnToolTip = "Toggle to enable temperature auto refresh";
                }
                refreshTemperature = value;
                RaisePropertyChanged(nameof(RefreshTemperature));
            }
        }
        /// <summary>
        /// Get Current temperature
        /// </summary>
        public void GetTemperature()
        {
            float temperature = 0;
            if (UpdateInProgress)
            { return; }
            try
            {
                // RE readers report the PA temperature, and all other types the ambient
                // temperature.
                if (ReaderType == READERTYPE.RE)
                {
                    temperature = ReaderManagement.Temperature.PATemperature;
                }else
                {
                    temperature = ReaderManagement.Temperature.AmbientTemperature;
                }
                // The value is blanked, then set after 200 ms.
                CurrentTemperature = " ";
                System.Threading.Thread.Sleep(200);
                // Shown as the float's default text followed by °C.
                CurrentTemperature = temperature.ToString() + "°C";
                TemperatureThresholdCheck(temperature);
                
            }
            catch (OperationFailureException ee)
            {
                // A lost RM session turns auto refresh off and greys the icon.
                if (ee.VendorMessage.Contains("Error Code: 65535") || ee.VendorMessage.Contains("Invalid session Id"))
                {
                    RefreshTemperature = false;
                    TemperatureImagePath = "/Assets/tempGray.png"; RaisePropertyChanged(nameof(TemperatureImagePath));
                    RefreshBtnToolTip = "Disabled due to RM logged out!";
                    IsToggleChecked = false;
                }
            }
            catch { }
        }
        public void TemperatureThresholdCheck(float tempertureValue)
        {
            // Uses the _model field as last computed by the Model getter. For FX7500, -40 or below
            // is low, 75 up to 85 is orange, and 85 or above is critical.
            if (_model.IndexOf("FX7500") >= 0)
            {
                if (tempertureValue <= -40)
                    TemperatureImagePath = "/Assets/tempRedLow.png";
                else if (tempertureValue >= 75 && tempertureValue < (125 - 40))
                    TemperatureImagePath = "/Assets/tempOrange.png";
                else if (tempertureValue >= (125 - 40))
                    TemperatureImagePath = "/Assets/tempRedCritical.png";
                else
                    TemperatureImagePath = "/Assets/tempGreen.png";
            }
            // The three model checks are separate ifs, so a name matching more than one gets the
            // image of the last match.
            if (_model.IndexOf("FX9600") >= 0)
            {
                if (tempertureValue <= -40)
                    TemperatureImagePath = "/Assets/tempRedLow.png";
                else if (tempertureValue >= 127 && tempertureValue < 127)
                    TemperatureImagePath = "/Assets/tempOrange.png";
                else if (tempertureValue >= 127)
                    TemperatureImagePath = "/Assets/tempRedCritical.png";
                else
                    TemperatureImagePath = "/Assets/tempGreen.png";
            }
            if (_model.IndexOf("RE40") >= 0)
            {
                // For RE40, orange runs from 100 up to 103 and critical starts at 103.
                if (tempertureValue <= -40)
                    TemperatureImagePath = "/Assets/tempRedLow.png";
                else if (tempertureValue >= (100) && tempertureValue < (103))
                    TemperatureImagePath = "/Assets/tempOrange.png";
                else if (tempertureValue >= (103))
                    TemperatureImagePath = "/Assets/tempRedCritical.png";
                else
                    TemperatureImagePath = "/Assets/tempGreen.png";
            }

        }

        string batteryImagePath = "/Assets/FullBattery.png";
        private string temperatureImagePath = "/Assets/tempGray.png";

        public string BatteryImagePath
        {
            get => batteryImagePath; set
            {
                // SetProperty's notification is followed by a second raise through
                // RaisePropertyChanged.
                this.SetProperty(ref this.batteryImagePath, value); RaisePropertyChanged(nameof(BatteryImagePath));
            }
        }

        public string TemperatureImagePath
        {
            get => temperatureImagePath; set
            {
                // Only SetProperty notifies here, so setting the current path again raises
                // nothing.
                this.SetProperty(ref this.temperatureImagePath, value);
            }
        }

        string refreshBtnToolTip = "Toggle to enable temperature auto refresh";
        public string RefreshBtnToolTip
        {
            get => refreshBtnToolTip; set
            {
                refreshBtnToolTip = value; RaisePropertyChanged(nameof(RefreshBtnToolTip));
            }
        }

        private void Events_InventoryStopped(object sender, EventArgs e)
        {
        
            // Acts only for start triggers other than periodic and handheld. Run time is added
            // only while the inventory is marked as running.
            if (this.triggerInfo.StartTrigger.Type != rfid.api.START_TRIGGER_TYPE.START_TRIGGER_TYPE_PERIODIC 
                && this.triggerInfo.StartTrigger.Type != rfid.api.START_TRIGGER_TYPE.START_TRIGGER_TYPE_HANDHELD)
            {
                if (this.IsInventoryRunning)
                {
                    this.totalReadTime += System.DateTime.Now - this.InventoryStartTime;
                }

                if (this.triggerInfo.StartTrigger.Type != rfid.api.START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE ||
                    this.triggerInfo.StopTrigger.Type != rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE || Globals.IsSingleRoundInventory)
                {
                    if (refreshPreviousState)
                    {
                        // Setting RefreshTemperature to true reads the temperature once and starts
                        // the polling thread.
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

                // Forwarded through RaisePropertyChanged, whose STATUS_NOTIFY_STOP case updates
                // the inventory flags.
                RaisePropertyChanged(new ObservablePropertyChangedEventArgs("STATUS_NOTIFY_STOP", sender, e));
            }
        }

        private void Events_InventoryStarted(object sender, EventArgs e)
        {
            // Marked as running before the start time is recorded for ReadRate and the stop
            // handling.
            IsInventoryRunning = true;
    
            InventoryStartTime = DateTime.Now;
            // The STATUS_NOTIFY_START case repeats both assignments inside RaisePropertyChanged
            // before forwarding.
            RaisePropertyChanged(new ObservablePropertyChangedEventArgs("STATUS_NOTIFY_START", sender, e));
        }

        private void Events_ReadNotify(object sender, rfid.api.Events.ReadEventArgs readEventArgs)
        {     
            try
            {
                lock (_object)
                {
                    // sender must be an HHEventsModel. Otherwise the cast throws and the read is
                    // dropped.
                    HHEventsModel eventsModel = (HHEventsModel)sender;
                    RaisePropertyChanged(new ObservablePropertyChangedEventArgs("READ_NOTIFY", eventsModel, readEventArgs));
                }
            }
            catch (Exception) { }
        }

        public byte[] prefliterMaskLength = new byte[4];

        public byte[] PrefliterMaskLength
        {
            get => this.prefliterMaskLength;
            set
            {
                this.prefliterMaskLength = value;
                // Notified under the field's name rather than the property's.
                RaisePropertyChanged("prefliterMaskLength");
            }
        }

        public void DisconnectEventCall(object sender, string hostName)
        {
            Globals.Log("HHReader: DisconnectEventCall:" + hostName);
            RFIDLibraryUtility_DisConnectHHReader(sender, hostName);
        }

        /// <summary>
        /// Explicit interface member that routes to the notifying property, so interface callers
        /// raise ANTENNA_EVENT.
        /// </summary>
        bool[] IReader.antennaStopTriggerActive { get => AntennaStopTriggerActive; set => AntennaStopTriggerActive = value; }

        public bool IsRMConnected { get; set; }

        public bool IsBuiltinProfilesSupported { get; set; }

        public void RaisePropertyChangedEvent(string propertyEvent)
        {
            RaisePropertyChanged(propertyEvent);
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (propertyName == "READER_DISCONNECT")
            {
                // READER_DISCONNECT carries the reader object as event data, and every other name
                // carries null.
                RaisePropertyChanged(new ObservablePropertyChangedEventArgs(propertyName, HostName, reader));
                return;
            }
            // HostName is passed as the sender argument of the event data.
            RaisePropertyChanged(new ObservablePropertyChangedEventArgs(propertyName, HostName, null));
        }

        protected void RaisePropertyChanged(ObservablePropertyChangedEventArgs args)
        {
            // The handler list is captured before the special handling, so subscribers added
            // during it are not called for this event.
            PropertyChangedEventHandler handler = PropertyChanged;
            try
            {
                switch (args.PropertyName)
                {
                    case "ANTENNA_EVENT":
                        // An antenna ID above 0 refreshes that antenna only. Null or 0 refreshes
                        // them all.
                        if (args.EventArgs != null && (ushort)args.EventArgs > 0)
                        {
                            Globals.UIDispatcher.Invoke(new Action(() =>
                            {
                                RefreshAntennas((ushort)args.EventArgs);
                                RefreshAdvancedAntennas();
                            }));
                        }
                        else
                        {
                            Globals.UIDispatcher.Invoke(new Action(() =>
                            {
                                RefreshAntennas();
                                RefreshAdvancedAntennas();
                            }));
                        }
                        break;
                    case "STATUS_NOTIFY":
                        if (args.EventArgs != null)
                        {
                            // STATUS_NOTIFY data must be StatusEventArgs. Any other type throws,
                            // and the catch skips the special handling, but the event is still
                            // forwarded.
                            rfid.api.Events.StatusEventData statusEventData = ((rfid.api.Events.StatusEventArgs)args.EventArgs).StatusEventData;
                            switch (statusEventData.StatusEventType)
                            {
                                case rfid.api.Events.STATUS_EVENT_TYPE.ANTENNA_EVENT:
                                    Globals.UIDispatcher.Invoke(new Action(() =>
                                    {
                                        RefreshAntennas();
                                        RefreshAdvancedAntennas();
                                    }));
                                    break;
                                case rfid.api.Events.STATUS_EVENT_TYPE.GPI_EVENT:
                                    ushort portNumber = statusEventData.GPIEventData.PortNumber;
                                    bool gpiEvent = statusEventData.GPIEventData.GPIEvent;
                                    // Setting by index adds the port if it was not present.
                                    fxReaderGPI[portNumber] = gpiEvent;
                                    break;
                                case rfid.api.Events.STATUS_EVENT_TYPE.INVENTORY_START_EVENT:
                                case rfid.api.Events.STATUS_EVENT_TYPE.ACCESS_START_EVENT:
                                    IsInventoryRunning = true;
                                    InventoryStartTime = DateTime.Now;
                                    break;
                                case rfid.api.Events.STATUS_EVENT_TYPE.INVENTORY_STOP_EVENT:
                                case rfid.api.Events.STATUS_EVENT_TYPE.ACCESS_STOP_EVENT:
                                    if (IsInventoryRunning)
                                    {
                                        ActiveReaderStatus.IsInventoryRunning = false;
                                        totalReadTime += DateTime.Now - InventoryStartTime;
                                    }
                                    break;
                                case rfid.api.Events.STATUS_EVENT_TYPE.DISCONNECTION_EVENT:
                                    // A disconnection only stops the temperature loop and removes
                                    // the reader from ConnectedReaders on that collection's
                                    // dispatcher.
                                    gettempShoulddRun = false;
                                    Globals.ConnectedReaders.CollectionDispatcher.Invoke(new Action(() =>
                                    {
                                        if (Globals.ConnectedReaders.Contains(this))
                                        {
                                            Globals.ConnectedReaders.Remove(this);
                                        }
                                    }));
                                    break;
                            }
                        }
                        break;
                    case "STATUS_NOTIFY_START":
                        IsInventoryRunning = true;
                        InventoryStartTime = DateTime.Now;
                        break;
                    case "STATUS_NOTIFY_STOP":
                        ActiveReaderStatus.IsInventoryRunning = false;
                        if (IsInventoryRunning)
                        {
                            totalReadTime += DateTime.Now - InventoryStartTime;
                        }
                        // With a handheld start or stop trigger, IsInventoryRunning is left
                        // unchanged here.
                        if (triggerInfo.StartTrigger.Type != rfid.api.START_TRIGGER_TYPE.START_TRIGGER_TYPE_HANDHELD
                            && triggerInfo.StopTrigger.Type != rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_HANDHELD_WITH_TIMEOUT)
                        {
                            IsInventoryRunning = false;
                        }
                        if (triggerInfo.StartTrigger.Type != rfid.api.START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE
                            || triggerInfo.StopTrigger.Type != rfid.api.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE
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
                        break;
                    case "READER_DISCONNECT":
                        _updateStatusMessage = "";
                        UpdateStatusMessage = "";
                        try
                        {
                            gettempShoulddRun = false;
                            if (BattryThread != null)
                            {
                                BattryThread.Abort();
                            }
                        }
                        catch { }
                        // The reader and its scanner are removed from the global lists on the UI
                        // thread.
                        Globals.UIDispatcher.Invoke(new Action(() =>
                        {
                            if (Globals.ConnectedReaders.Contains(this))
                            {
                                Globals.ConnectedReaders.Remove(this);
                            }
                        }));
                        if (this.Scanner != null)
                        {
                            // RemoveScanner runs on the raising thread, before the list removal
                            // below.
                            this.Scanner.RemoveScanner();
                        }
                        Globals.UIDispatcher.Invoke(new Action(() =>
                        {
                            // The lookup reads this.Scanner. A null Scanner throws inside the
                            // dispatcher call, which ends the special handling.
                            ScannerDevice connectedScanner = Globals.ConnectedScanners.FirstOrDefault(e => e.Port == this.Scanner.Port);
                            if (connectedScanner != null)
                            {
                                Globals.ConnectedScanners.Remove(connectedScanner);
                                RaisePropertyChanged("SCANNER_DISCONNECT");
                            }
                        }));
                        break;
                    case "READER_CONNECT":
                        Globals.UIDispatcher.Invoke(new Action(() =>
                        {
                            if (!Globals.ConnectedReaders.Contains(this))
                            {
                                try
                                {
                                    // Another entry with the same serial number is disconnected
                                    // before this one is added, so each reader appears only once.
                                    IReader sameReader = Globals.ConnectedReaders.FirstOrDefault(e => e.SerialNumber == serialNumber);
                                    if (sameReader != null)
                                    {
                                        sameReader.Disconnect();
                                    }
                                }
                                catch { }
                                Globals.ConnectedReaders.Add(this);
                            }
                        }));
                        // Firmware is raised again so bindings pick up the connected reader's
                        // version.
                        RaisePropertyChanged("Firmware");
                        break;
                }
            }
            catch (InvalidOperationException) { }
            catch (Exception) { }

            // Subscribers are called even when the special handling above failed.
            try
            {
                if (handler != null)
                {
                    // A new event-data object copied from args is passed to subscribers.
                    handler.Invoke(this, new ObservablePropertyChangedEventArgs(args));
                }
            }
            catch (InvalidOperationException) { }
            catch (Exception) { }
        }

        /// <summary>
        /// Looks up a public property by exact name. Unknown names and getter errors give null.
        /// </summary>
        public object GetPropertyValue(string PropName)
        {
            object value = null;
            try
            {
                var property = GetType().GetProperty(PropName);
                value = property == null ? null : property.GetValue(this, null);
            }
            catch
            {
                return null;
            }
            return value;
        }

        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            // Raises PropertyChanged directly, so values set this way skip the special handling in
            // RaisePropertyChanged. Returns true only when the value changed.
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }
            return false;
        }

        public Scanner[] DiscoveredScanners()
        {
            return ScannerDiscovery.DiscoveredScanners();
        }

        public void AddPreFilter(object preFilter)
        {
            List<Symbol.RFID.SDK.Domain.Reader.Filter> filterList = new List<Symbol.RFID.SDK.Domain.Reader.Filter>();
            // The argument must be a List of SDK Filter objects. Anything else becomes null
            // through "as", and the foreach throws.
            foreach (Symbol.RFID.SDK.Domain.Reader.Filter filter in preFilter as List<Symbol.RFID.SDK.Domain.Reader.Filter>)
            {
                filterList.Add(filter);
            }
            // The whole configured filter list is replaced by the given filters.
            reader.PreFilters.ConfiguredFilters = filterList;
        }

        public object GetPreFilter()
        {
            try
            {
                return this.reader.PreFilters.ConfiguredFilters;
            }
            catch { return null; }
        }

        public void PerfomTagLocate(string tagID)
        {
            // Pending responses are cleared before starting locate, as StopTagLocate does before
            // stopping.
            ClearUnreadReaderResponses();
            rFIDLibraryUtility.PerfomTagLocate(reader, tagID);
        }

        public void StopTagLocate()
        {
            ClearUnreadReaderResponses();
            rFIDLibraryUtility.StopTagLocate(reader);
        }

        public rfid.api.TagData ReadWaitAccess(string tag, ReadAccessParams readAccessParams, rfid.api.AntennaInfo antennaInfo, string pwd)
        {
            ClearUnreadReaderResponses();
            // The result starts with the tag ID and bank. Memory data and status are added only
            // after a non-empty read.
            rfid.api.TagData _returnData = new rfid.api.TagData() { TagID = tag, MemoryBank = readAccessParams.MemoryBank };
            try
            {
                switch (readAccessParams.MemoryBank)
                {
                    case rfid.api.MEMORY_BANK.RESERVED:
                        // RESERVED maps to the SDK's ACCESS bank.
                        reader.AccessOperations.TagRead.MemoryBank = Symbol.RFID.SDK.Domain.Reader.MEMORY_BANK.ACCESS;
                        break;
                    case rfid.api.MEMORY_BANK.EPC:
                        reader.AccessOperations.TagRead.MemoryBank = Symbol.RFID.SDK.Domain.Reader.MEMORY_BANK.EPC;
                        break;
                    case rfid.api.MEMORY_BANK.TID:
                        reader.AccessOperations.TagRead.MemoryBank = Symbol.RFID.SDK.Domain.Reader.MEMORY_BANK.TID;
                        break;
                    case rfid.api.MEMORY_BANK.USER:
                        reader.AccessOperations.TagRead.MemoryBank = Symbol.RFID.SDK.Domain.Reader.MEMORY_BANK.USER;
                        break;
                }

                // ByteCount and ByteOffset are halved into 16-bit words: 8 bytes at offset 4 reads
                // 4 words from word 2. An odd count loses its last byte, and Convert.ToInt16
                // throws above 32767 words.
                reader.AccessOperations.TagRead.Length = Convert.ToInt16(readAccessParams.ByteCount / 2);
                reader.AccessOperations.TagRead.Offset = Convert.ToInt16(readAccessParams.ByteOffset / 2);
                // An empty or null password is sent as "00".
                reader.AccessOperations.TagRead.Password = (pwd == "" || pwd == null) ? "00" : pwd;
                // The tag ID, a hex string, is turned into bytes to select the tag.
                reader.AccessOperations.TagRead.TagPattern = Utilities.getBytesFromHex(tag);

                rFIDLibraryUtility.ReadTag(reader);

                if (reader.AccessOperations.TagRead.TagData != null && reader.AccessOperations.TagRead.TagData.Length>0)
                {
                    _returnData.MemoryBankData = BitConverter.ToString(reader.AccessOperations.TagRead.TagData).Replace("-", "");
                    _returnData.OpStatus = rfid.api.ACCESS_OPERATION_STATUS.ACCESS_SUCCESS;
                }else
                {
                    Globals.Log("Read access failed");
                    // An empty result is treated as a failed read.
                    throw new Exception("Read access failed");
                }
                // Skipped when the read fails, because the throw leaves the block before it.
                ClearUnreadReaderResponses();
            }
            catch (Exception ex)
            {
                Globals.Log("Read access failed");
                Globals.Log((ex.Message));
                // Rethrown as a plain Exception with only the message, so callers cannot tell SDK
                // exception types apart.
                throw new Exception(ex.Message);
            }

            return _returnData;
        }

        public void WriteWaitAccess(string tag, WriteAccessParams writeAccessParams, rfid.api.AntennaInfo antennaInfo, string pwd)
        {
            try
            {
                ClearUnreadReaderResponses();
                switch (writeAccessParams.MemoryBank)
                {
                    case rfid.api.MEMORY_BANK.RESERVED:
                        reader.AccessOperations.TagWrite.MemoryBank = Symbol.RFID.SDK.Domain.Reader.MEMORY_BANK.ACCESS;
                        break;
                    case rfid.api.MEMORY_BANK.EPC:
                        reader.AccessOperations.TagWrite.MemoryBank = Symbol.RFID.SDK.Domain.Reader.MEMORY_BANK.EPC;
                        break;
                    case rfid.api.MEMORY_BANK.TID:
                        reader.AccessOperations.TagWrite.MemoryBank = Symbol.RFID.SDK.Domain.Reader.MEMORY_BANK.TID;
                        break;
                    case rfid.api.MEMORY_BANK.USER:
                        reader.AccessOperations.TagWrite.MemoryBank = Symbol.RFID.SDK.Domain.Reader.MEMORY_BANK.USER;
                        break;
                }

                // ByteOffset is halved into 16-bit words, as for the read.
                reader.AccessOperations.TagWrite.Offset = Convert.ToInt16(writeAccessParams.ByteOffset / 2);
                reader.AccessOperations.TagWrite.Password = (pwd == "" || pwd == null) ? "00" : pwd;
                reader.AccessOperations.TagWrite.TagPattern = Utilities.getBytesFromHex(tag);
                // Unlike the read, no length is set. The data array is passed as given.
                reader.AccessOperations.TagWrite.TagData = writeAccessParams.WriteData;

                rFIDLibraryUtility.WriteTag(reader);
                ClearUnreadReaderResponses();
            }
            catch (Exception ex)
            {
                Globals.Log((ex.Message));
                throw new Exception(ex.Message);
            }
        }

        public void WriteWaitEPCAccess(string tag, WriteSpecificFieldAccessParams writeAccessParams, rfid.api.AntennaInfo antennaInfo, string pwd)
        {
            try
            {
                ClearUnreadReaderResponses();
                reader.AccessOperations.TagWrite.MemoryBank = Symbol.RFID.SDK.Domain.Reader.MEMORY_BANK.EPC;
                // The offset is fixed at word 2 of the EPC bank. The parameters supply only the
                // data.
                reader.AccessOperations.TagWrite.Offset = 2;
                reader.AccessOperations.TagWrite.Password = (pwd == "" || pwd == null) ? "00" : pwd;
                reader.AccessOperations.TagWrite.TagPattern = Utilities.getBytesFromHex(tag);
                reader.AccessOperations.TagWrite.TagData = writeAccessParams.WriteData;

                rFIDLibraryUtility.WriteTag(reader);
                ClearUnreadReaderResponses();
            }
            catch (Exception ex)
            {
                Globals.Log((ex.Message));
                throw new Exception(ex.Message);
            }
        }

        public void LockWaitAccess(string tag, LockAccessParams lockAccessParams, rfid.api.AntennaInfo antennaInfo, string pwd)
        {
            ClearUnreadReaderResponses();

            int lockPos = 0;
            // The first privilege that is not NONE picks the bank by its position: 0 TID, 1 USER,
            // 2 EPC, 3 ACCESS_LOCK, 4 KILL_LOCK. Only that one is applied. If all are NONE,
            // lockPos equals the array length and the indexing below throws.
            for (lockPos = 0; lockPos < lockAccessParams.LockPrivilege.Length; lockPos++)
            {
                if (lockAccessParams.LockPrivilege[lockPos] != rfid.api.LOCK_PRIVILEGE.NONE)
                    break;
            }

            try
            {
                switch (lockPos)
                {
                    case 0:
                        reader.AccessOperations.TagLock.MemoryBank = Symbol.RFID.SDK.Domain.Reader.LOCK_MEMORY_BANK.TID;
                        break;
                    case 1:
                        reader.AccessOperations.TagLock.MemoryBank = Symbol.RFID.SDK.Domain.Reader.LOCK_MEMORY_BANK.USER;
                        break;
                    case 2:
                        reader.AccessOperations.TagLock.MemoryBank = Symbol.RFID.SDK.Domain.Reader.LOCK_MEMORY_BANK.EPC;
                        break;
                    case 3:
                        reader.AccessOperations.TagLock.MemoryBank = Symbol.RFID.SDK.Domain.Reader.LOCK_MEMORY_BANK.ACCESS_LOCK;
                        break;
                    case 4:
                        reader.AccessOperations.TagLock.MemoryBank = Symbol.RFID.SDK.Domain.Reader.LOCK_MEMORY_BANK.KILL_LOCK;
                        break;
                }

                // A privilege other than the four listed keeps the permission from the previous
                // lock call.
                switch (lockAccessParams.LockPrivilege[lockPos])
                {
                    case rfid.api.LOCK_PRIVILEGE.LOCK:
                        reader.AccessOperations.TagLock.Permission = Symbol.RFID.SDK.Domain.Reader.ACCESS_PERMISSIONS.LOCK;
                        break;
                    case rfid.api.LOCK_PRIVILEGE.UNLOCK:
                        reader.AccessOperations.TagLock.Permission = Symbol.RFID.SDK.Domain.Reader.ACCESS_PERMISSIONS.UNLOCK;
                        break;
                    case rfid.api.LOCK_PRIVILEGE.PERMANENTLY_LOCK:
                        reader.AccessOperations.TagLock.Permission = Symbol.RFID.SDK.Domain.Reader.ACCESS_PERMISSIONS.PERMANENTLY_LOCK;
                        break;
                    case rfid.api.LOCK_PRIVILEGE.PERMANENTLY_UNLOCK:
                        reader.AccessOperations.TagLock.Permission = Symbol.RFID.SDK.Domain.Reader.ACCESS_PERMISSIONS.PERMANENTLY_UNLOCK;
                        break;
                }

                // Unlike read, write and kill, the password is passed unchanged, with no "00"
                // default.
                reader.AccessOperations.TagLock.Password = pwd;
                reader.AccessOperations.TagLock.TagPattern = Utilities.getBytesFromHex(tag);

                rFIDLibraryUtility.LockTag(reader);
                ClearUnreadReaderResponses();
            }
            catch (Exception ex)
            {
                Globals.Log((ex.Message));
                throw new Exception(ex.Message);
            }
        }

        public void KillWaitAccess(string tag, KillAccessParams KillAccessParams, rfid.api.AntennaInfo antennaInfo, string pwd)
        {
            try
            {
                ClearUnreadReaderResponses();
                // The kill parameters are not read. Only the password and tag pattern are set.
                reader.AccessOperations.TagKill.Password = (pwd == "" || pwd == null) ? "00" : pwd;
                reader.AccessOperations.TagKill.TagPattern = Utilities.getBytesFromHex(tag);
                
                rFIDLibraryUtility.KillTag(reader);
                ClearUnreadReaderResponses();

            }
            catch (Exception ex)
            {
                Globals.Log((ex.Message));
                throw new Exception(ex.Message);
            }
        }

        public FxConnect GetFxConnectConfig()
        {
            FxConnect fxConnectConfig = null;
            return fxConnectConfig;
        }

        public void SetFxConnectConfig(FxConnect fxConnect)
        {
        }

        /// <summary>
        /// Reads a remote scanner attribute by number through the SDK reader. Failures return null.
        /// </summary>
        public Symbol.RFID.SDK.Domain.Reader.RsmAttribute GetAttribute(int attribute)
        {
            Symbol.RFID.SDK.Domain.Reader.RsmAttribute _rsmAttribute = null;
            try
            {
                _rsmAttribute = this.reader.RemoteScannerManagement.GetAttribute(attribute);
            }
            catch (System.Exception) { }

            return _rsmAttribute;
        }

        /// <summary>
        /// Failures return false, whether thrown or reported by the SDK.
        /// </summary>
        public bool SetAttribute(int attribute, string type, string value)
        {
            bool isAttibuteSet = false;
            try
            {
                isAttibuteSet = this.reader.RemoteScannerManagement.SetAttribute(attribute, type, value);

                if (!isAttibuteSet)
                {
                    Globals.Log("Set attribute failed");
                }
            }
            catch (System.Exception) { }

            return isAttibuteSet;
        }

        public void ClearUnreadReaderResponses()
        {
            try
            {
                this.reader.ClearUnreadReaderResponses();
            }
            catch { }
        }

        /// <summary>
        /// Finds the COM port of a paired Bluetooth device's "Scanner Serial" service by matching
        /// WMI serial ports against the Bluetooth registry entries.
        /// </summary>
        private string GetSSIPortNumber(string bluetoothAddress)
        {
            // "COM0" is returned when no matching port is found.
            string result = "COM0";
            Regex regComPort = new Regex(@"(COM\d+)");
            // Queries WMI for working devices whose caption starts with "Standard Serial".
            ManagementObjectSearcher mosBluetoothSerialPorts = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0 AND Caption Like \"Standard Serial%\"");
            var moArrBlutoothPorts = mosBluetoothSerialPorts.Get().Cast<ManagementObject>().ToList();
            // The searcher is disposed once its results have been copied to a list.
            mosBluetoothSerialPorts.Dispose();

            foreach (ManagementObject bluetoothSerialPort in moArrBlutoothPorts)
            {
                string pnpDeviceId = bluetoothSerialPort["PNPDeviceID"].ToString();
                string btAddress = GetBluetoothAddressFromDevicePath(pnpDeviceId);
                // long.Parse throws on text that is not hex, and the exception leaves
                // GetSSIPortNumber.
                long address = long.Parse(btAddress, System.Globalization.NumberStyles.HexNumber);
                // bluetoothAddress must match the parsed text exactly, case included.
                if (address != long.MinValue && address != 0 && bluetoothAddress == btAddress)
                {
                    // The registry key names the device by its address as 12 lower-case hex
                    // digits.
                    var key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\BTHPORT\\Parameters\\Devices\\" + address.ToString("x12"));
                    if (key != null)
                    {
                        // Each ServicesFor subkey is searched for the GUID and service number
                        // taken from the PnP device ID.
                        var servicesForNames = key.GetSubKeyNames().Where(o => o.StartsWith("ServicesFor")).ToList();

                        foreach (var serviceForName in servicesForNames)
                        {
                            var servicesFor = key.OpenSubKey(serviceForName);
                            var ss = pnpDeviceId.IndexOf("{");
                            // Cuts the GUID, braces included, from the PnP device ID. An ID
                            // without braces makes Substring throw out of this method.
                            var guid = pnpDeviceId.Substring(ss, pnpDeviceId.IndexOf("}") - ss + 1);
                            var service = servicesFor.OpenSubKey(guid);
                            var srv = pnpDeviceId.Substring(pnpDeviceId.LastIndexOf("_") + 1);
                            var ssp = service.OpenSubKey(srv);

                            var val = ssp.GetValue("PriLangServiceName");

                            if (val != null)
                            {
                                var t = val as byte[];
                                // The service name is stored as bytes. NUL characters are removed
                                // before it is compared with serviceDescription.
                                if (System.Text.Encoding.UTF8.GetString(t).Replace("\0", string.Empty).Trim().StartsWith(serviceDescription))
                                {
                                    string serialPort = bluetoothSerialPort["Name"].ToString();
                                    Match matchComPort = regComPort.Match(serialPort);
                                    if (matchComPort.Success)
                                    {
                                        // Takes the first COMn in the port's display name.
                                        result = matchComPort.Groups[1].ToString();
                                        break;
                                    }
                                }
                            }
                        }
                        // Stops scanning ports once a COM name has been found.
                        if (result != "COM0")
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }
        private const string serviceDescription = "Scanner Serial";
        private string GetBluetoothAddressFromDevicePath(string path)
        {
            if (path.StartsWith("BTHENUM"))
            {
                // The address is the text between the last '&' and the last '_' of the PnP device
                // ID: "...&0&AABBCCDDEEFF_C00000000" gives "AABBCCDDEEFF". A path not starting
                // with BTHENUM gives "0", which GetSSIPortNumber skips.
                int index1 = path.LastIndexOf('&');
                int index2 = path.LastIndexOf('_');
                return path.Substring(index1 + 1, index2 - index1 - 1);
            }
            else
            {
                return "0";
            }
        }
    }
}
