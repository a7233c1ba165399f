/*
 * Keeps a reader's settings and status as settable properties and fields, and keeps a one-row
 * DataTable of read metrics. BuildReaderMetricsTable creates the columns and a zeroed row. AddTag
 * then copies the read counters into that row and adds one to the cell of the tag's antenna.
 * ClearTags resets the same row in place, so both depend on the row existing first. The
 * firmware-update flags and the status message raise PropertyChanged whenever they are assigned.
 * Several collection-typed members build a new one-entry collection keyed 0 on every read instead
 * of returning stored state.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Common.Interface;
using rfid.api;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Symbol.RFID.SDK.Domain.Reader;
using TriggerInfo = rfid.api.TriggerInfo;

namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// Implements IReader, ITestReader and INotifyPropertyChanged. Many IReader members are
    /// implemented explicitly further down, beside public fields of the same name. Which member a
    /// caller reaches depends on the static type it holds: a ScannerReader reference sees the
    /// public field, while an IReader reference goes to the explicit implementation.
    /// </summary>
    public class ScannerReader: IReader, ITestReader, INotifyPropertyChanged

    {
        #region Properties

        /// <summary>
        /// Like the other public fields in this group, this field shares its name with an explicit
        /// IReader member below. Assigning it changes only what ScannerReader-typed callers read,
        /// not what IReader-typed callers get.
        /// </summary>
        public IEvents Events;

        public IActions Actions;

        /// <summary>
        /// Holds the configuration passed to SetConfig. It is null until SetConfig runs and is
        /// exposed read-only through Config.
        /// </summary>
        TestConfig cfg;

        public IReaderCapabilities ReaderCapabilities;
      
        public VersionInfo VersionInfo;

        public Profile BuiltinProfiles;

        public string Name;

        public string NameWithIP;

        public ushort[] connectedAntennas;

        public string CountryCode;

        public int RegionTypeCode;

        /// <summary>
        /// The six private flags below back the notifying firmware-update properties. Writing them
        /// directly skips the PropertyChanged notification.
        /// </summary>
        private bool isAvailableForFirmwareUpdate;

        private bool isSelectedForFirmwareUpdate;

        private bool updateCompletedSuccessfully;

        private bool updateCompletedWithError;

        private bool updateInProgress;

        private bool noUpdateInProgress;

        public uint UpdatePercent;

        public string UpdateStatusInfo;

        public READER_MODEL_NAME readerModelName;

        public bool isAARDevice;

        public string ImagePath;

        public List<string> TransmitPowerLevelValueStrings;

        public uint UniqueReadsCount;

        public uint ReadsCount;

        public uint ReadRate;

        public sbyte RSSI;

        public string ScannerImagePath;

        /// <summary>
        /// Starts as an empty string rather than null, so UpdateStatusMessage has a value before
        /// anything assigns it.
        /// </summary>
        private string statusMsg = "";

        /// <summary>
        /// Created up front so triggerInfo returns an object even before any assignment. It is null
        /// only if someone assigns null.
        /// </summary>
        private TriggerInfo triggerInformation = new TriggerInfo();

        /// <summary>
        /// A ten-slot array whose elements all start as null; nothing here fills them.
        /// </summary>
        public global::rfid.api.TagData[] Tags = new global::rfid.api.TagData[10];

        /// <summary>
        /// Stays an empty table with no columns until BuildReaderMetricsTable runs. The DataTable
        /// and DataView properties below expose this one instance.
        /// </summary>
        private DataTable readerMetricsTable = new DataTable();

        /// <summary>
        /// A one-element array whose single slot starts as null.
        /// </summary>
        public FxReaderAntenna[] FxReaderAntennas = new FxReaderAntenna[1];

        public List<FxReaderAdvancedAntenna> FxReaderAdvancedAntennas = new List<FxReaderAdvancedAntenna>();

        public List<RfMode> RfModeTable = new List<RfMode>();

        public RegulatoryConfig RegConfig { get; set; }

        public int RegConfigID { get; set; }

        public Dictionary<string, object> ReaderSettings { get; set; }

        public string discoverHostName { get; set; }

        public string modelNumber { get; set; }

        public int MemoryBank { get; set; }

        public string firmwareVersion { get; set; }

        public uint TimeoutMilliseconds { get; set; }

        public bool IsInventoryRunning { get; set; }

        public Configurations Configurations { get; set; }

        /// <summary>
        /// Casts the argument to TestConfig. A null argument is stored as null, and any IConfig
        /// that is not a TestConfig raises InvalidCastException here, leaving the previous value in
        /// place.
        /// </summary>
        public void SetConfig(IConfig tcfg)
        {
            cfg = (TestConfig)(IConfig)tcfg;
        }
        public IConfig Config
        {
            get
            {
                return cfg;
            }
        }

        /// <summary>
        /// The name parameter defaults to null and has no caller-name attribute. Every setter here
        /// calls it with no argument, so events carry a null PropertyName, which WPF-style bindings
        /// treat as all properties having changed.
        /// </summary>
        protected void OnPropertyChanged(string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public bool IsConnected { get; set; }

        public string HostName { get; set; }

        public SUPPORTED_BAUDRATE BaudRate { get; set; }

        public string Comport { get; set; }

        public uint Port { get; set; }

        public SecureConnectionInfo SecureConnectionInfo { get; set; }

        public string ComInterface { get; set; }

        public string CurrentProfileName { get; set; }

        public int ScanReads { get; set; }

        public string FriendlyName { get; set; }

        public READERTYPE ReaderType { get; set; }

        public string Description { get; set; }

        public string ScannerID { get; set; }

        public string ConfigName { get; set; }
        public string ConfigDescription { get; set; }

        public string ReaderName { get; set; }

        public string modelName { get; set; }

        public string Model { get; set; }

        public string IP { get; set; }

        public string Firmware { get; set; }

        public string ReaderID { get; set; }

        public string SerialNumber { get; set; }

        public string MfgDate { get; set; }

        /// <summary>
        /// This and the next five flag properties store the value and then raise PropertyChanged on
        /// each assignment, even when the new value equals the old one.
        /// </summary>
        public bool IsAvailableForFirmwareUpdate
        {
            get
            {
                return isAvailableForFirmwareUpdate;
            }
            set
            {
                isAvailableForFirmwareUpdate = value;
                OnPropertyChanged();
            }
        }
        public bool IsSelectedForFirmwareUpdate
        {
            get
            {
                return isSelectedForFirmwareUpdate;
            }
            set
            {
                isSelectedForFirmwareUpdate = value;

                OnPropertyChanged();
            }
        }
        public bool UpdateCompletedSuccessfully
        {
            get
            {
                return updateCompletedSuccessfully;
            }
            set
            {
                updateCompletedSuccessfully = value;
                OnPropertyChanged();
            }
        }
        public bool UpdateCompletedWithError
        {
            get
            {
                return updateCompletedWithError;
            }
            set
            {
                updateCompletedWithError = value;
                OnPropertyChanged();
            }
        }
        public bool UpdateInProgress
        {
            get
            {
                return updateInProgress;
            }
            set
            {
                updateInProgress = value;
                OnPropertyChanged();
            }
        }
        public bool NoUpdateInProgress
        {
            get
            {
                return noUpdateInProgress;
            }
            set
            {
                noUpdateInProgress = value;
                OnPropertyChanged();
            }
        }

        public bool SoftwareUpdateInProgress { get; set; }

        public bool PreviouslyUpdated { get; set; }

        /// <summary>
        /// Like the flag properties, this raises PropertyChanged with a null name after storing the
        /// value. The value starts as an empty string.
        /// </summary>
        public string UpdateStatusMessage
        {
            get
            {
                return statusMsg;
            }
            set
            {
                statusMsg = value;
                OnPropertyChanged();
            }
        }
        public string UserName { get; set; }

        public string Password { get; set; }

        public string UpdateFilePath { get; set; }

        public string BluetoothAddress { get; set; }

        public AARAntennaBeamSequence aarAntennaBeamSequence { get; set; }

        public ReaderConfig readerConfig { get; set; }

        public string Message { get; set; }

        public AntennaInfo enabledAntennaInfo { get; set; }

        /// <summary>
        /// Plain wrapper over triggerInformation, with no change notification.
        /// </summary>
        public TriggerInfo triggerInfo
        {
            get
            {
                return triggerInformation;
            }
            set
            {
                triggerInformation = value;
            }
        }

        /// <summary>
        /// Every read returns a new default PreFilterSetting and the setter stores nothing. Changes
        /// made to an instance obtained from the getter are not seen on later reads.
        /// </summary>
        public PreFilterSetting preFilterSetting
        {
            get
            {
                return new PreFilterSetting();
            }
            set
            {
            }
        }

        public string manufacturer { get; set; }
        public string manufacturerUrl { get; set; }
        public string modelUrl { get; set; }
        public string presentationUrl { get; set; }

        public OperationFailureException LastOperationFailureException { get; set; }

        public RFIDResults LastRFIDResult { get; set; }

        public string LastErrorMessage { get; set; }

        public TimeSpan DateTimeOffset { get; set; }

        /// <summary>
        /// Returns the same table instance on every read, so every caller shares and edits one
        /// table.
        /// </summary>
        public DataTable ReaderMetricsDataTable 
        { 
            get
            {   
                return readerMetricsTable;
            }
        }

        /// <summary>
        /// Builds a new DataView over readerMetricsTable on each read. Each view reflects later
        /// changes to the shared table, but sort or filter settings made on one view do not carry
        /// over to the next read.
        /// </summary>
        public DataView ReaderMetricsDataView 
        { 
            get 
            {
                return new DataView(readerMetricsTable);
            } 
        }

        /// <summary>
        /// Rebuilds the metrics table from scratch. It removes rows and columns, adds FriendlyName,
        /// three counter columns, one column per antenna, padding columns up to a08, then
        /// IsConnected, IsDataDisplayed and IP. It finishes with a single row in which every
        /// counter and antenna cell is 0.
        /// </summary>
        private void BuildReaderMetricsTable()
        {
            readerMetricsTable.Clear();
            readerMetricsTable.Columns.Clear();


            AddReaderMetricsTableColumn("FriendlyName");
            AddReaderMetricsTableColumn("UniqueReadsCount");
            AddReaderMetricsTableColumn("ReadsCount");
            AddReaderMetricsTableColumn("ReadRate");

            // The antenna columns take their names from the AntennaXRef values, padded to two
            // digits: antenna 3 becomes "a03" and antenna 12 becomes "a12". These names must match
            // the ones AddTag builds from a tag's AntennaID.
            foreach (ushort antID in AntennaXRef.Values)
            {
                AddReaderMetricsTableColumn("a" + antID.ToString("00"));
            }

            // Pads up to eight antenna columns by counting on from the entry count, not from the
            // highest ID. For example, values {5,6} give a count of 2, so the loop tries a03
            // through a08. a05 and a06 already exist and are skipped, which leaves a05, a06, a03,
            // a04, a07, a08 in that order.
            if (AntennaXRef.Count < 8)
            {
                for (int ctr = AntennaXRef.Count + 1; ctr <= 8; ctr++ )
                {
                    AddReaderMetricsTableColumn("a" + ctr.ToString("00"));
                }
            }

            AddReaderMetricsTableColumn("IsConnected");

            AddReaderMetricsTableColumn("IsDataDisplayed");

            AddReaderMetricsTableColumn("IP");

            // Any exception while the row is filled and added is caught and ignored, leaving the
            // table with its columns but possibly no row. AddTag and ClearTags then have no row to
            // update.
            try
            {
                DataRow row = readerMetricsTable.NewRow();
                row["FriendlyName"] = FriendlyName;

                // Zeroes every column from index 1 up to, but not including, the last two. That
                // covers the counters, the antenna columns and IsConnected, which is overwritten
                // on the next lines. With eight antenna columns there are 15 columns, and ctr runs
                // from 1 to 12, where 12 is IsConnected.
                for (int ctr = 1; ctr < readerMetricsTable.Columns.Count - 2; ctr++)
                {
                    row[ctr] = 0;
                }

                row["IsConnected"] = IsConnected;
                row["IsDataDisplayed"] = IsDataDisplayed;
                row["IP"] = IP;
                readerMetricsTable.Rows.Add(row);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Adds a column only when no column of that name exists, so repeated names are ignored
        /// silently. This is what lets the padding loop in BuildReaderMetricsTable overlap real
        /// antenna IDs without failing.
        /// </summary>
        private void AddReaderMetricsTableColumn(string columnname)
        {
            if (!readerMetricsTable.Columns.Contains(columnname))
            {
                DataColumn col = new DataColumn();
                col.ColumnName = columnname;

                // The comparison is lower-cased, so any casing of these four names gets a friendly
                // caption. Every other column uses its own name as the caption, for example "a03"
                // or "IP".
                switch (columnname.ToLower())
                {
                    case "friendlyname":
                        col.Caption = "Reader";
                        break;
                    case "uniquereadscount":
                        col.Caption = "Tags";
                        break;
                    case "readscount":
                        col.Caption = "Reads";
                        break;
                    case "readrate":
                        col.Caption = "Read Rate";
                        break;
                    default:
                        col.Caption = columnname;
                        break;
                }

                // The column type comes from GetPropertyType for the given name. When that yields
                // null, the column falls back to UInt32. AddTag's antenna increment relies on the
                // cell holding a boxed uint.
                Type dataType = this.GetPropertyType(columnname);
                if (dataType != null)
                {
                    col.DataType = dataType;
                }
                else
                {
                    col.DataType = Type.GetType("System.UInt32");
                }
                
                readerMetricsTable.Columns.Add(col);
            }
        }

        public float?[] CurrentCableLossValues { get; set; }

        public float?[] CurrentCableLengthValues { get; set; }

        public ReaderManagement ReaderManagement { get; set; }

        public bool CableCompensationValueChanged { get; set; }

        /// <summary>
        /// Backing object for AntennaRfConfigs. The getter wraps this same instance, so edits to
        /// the returned value persist.
        /// </summary>
        private Antennas.AntennaRfConfig rfCfg = new Antennas.AntennaRfConfig();

        /// <summary>
        /// Each read returns a new one-element array of 0, and assignments are discarded.
        /// </summary>
        public uint[] AntennaColorID
        {
            get
            {
                return new uint[1];
            }
            set
            {

            }
        }

        /// <summary>
        /// Each read returns a new array holding a single true, and assignments are discarded. The
        /// two stop-trigger properties below behave the same way.
        /// </summary>
        public bool[] AntennaEnableForReads
        {
            get
            {
                return new bool[] { true };
            }
            set
            {

            }
        }

        public bool[] AntennaStopTriggerActive
        {
            get
            {
                return new bool[] { true };
            }
            set
            {

            }
        }

        public bool[] antennaStopTriggerActive
        {
            get
            {
                return new bool[] { true };
            }
            set
            {

            }
        }

        /// <summary>
        /// Backing object for AntennaConfigs. Edits to the dictionary's value object persist
        /// because the same instance is wrapped on every read.
        /// </summary>
        private Antennas.Config antCfg = new Antennas.Config();

        /// <summary>
        /// Each read builds a new dictionary whose only key is 0, mapped to antCfg. Keys added to a
        /// returned dictionary are lost, and the setter keeps nothing.
        /// </summary>
        public Dictionary<ushort, Antennas.Config> AntennaConfigs
        {
            get
            {
                return new Dictionary<ushort, Antennas.Config> { { 0, antCfg } };
            }
            set
            {

            }
        }

        private Antennas.RFMode antRfCfg = new Antennas.RFMode();

        /// <summary>
        /// Same pattern as AntennaConfigs, with antRfCfg as the value stored under key 0.
        /// </summary>
        public Dictionary<ushort, Antennas.RFMode> AntennaRFModes
        {
            get
            {
                return new Dictionary<ushort, Antennas.RFMode> { { 0, antRfCfg } };
            }
            set
            {

            }
        }

        /// <summary>
        /// The getter wraps rfCfg under key 0. The setter keeps only the entry at key 0 of the
        /// supplied dictionary: a dictionary without key 0 raises KeyNotFoundException, and a null
        /// dictionary raises NullReferenceException, leaving rfCfg unchanged in both cases.
        /// </summary>
        public Dictionary<ushort, Antennas.AntennaRfConfig> AntennaRfConfigs
        {
            get
            {
                return new Dictionary<ushort, Antennas.AntennaRfConfig> { { 0, rfCfg } };
            }
            set
            {
               Dictionary<ushort, Antennas.AntennaRfConfig> dict = value;
                rfCfg = dict[0];
            }
        }

        //GPI signal
        public Dictionary<ushort, bool> FxReaderGPI
        {
            // Each read returns a new dictionary with the single entry 0 → true, and the setter
            // discards its value. FxReaderGPO below behaves the same way.
            get
            {
                return new Dictionary<ushort, bool> { { 0, true } };
            }
            set
            {

            }
        }

        //GPO signal
        public Dictionary<ushort, bool> FxReaderGPO
        {
            get
            {
                return new Dictionary<ushort, bool> { { 0, true } };
            }
            set
            {

            }
        }

        /// <summary>
        /// Each read returns a new list holding one default GPOTrigger, and assignments are
        /// discarded.
        /// </summary>
        public List<Common.Model.FxReader.GPOTrigger> GPOTriggers
        {
            get
            {
                return new List<Common.Model.FxReader.GPOTrigger> { new Common.Model.FxReader.GPOTrigger() };
            }
            set
            {

            }
        }

        public int GPOResetDuration { get; set; }

        public bool IsEnabled { get; set; }
        public bool IsDataDisplayed { get; set; }
        public TimeSpan TotalReadTime { get; set; }
        public bool IsSelected { get; set; }
        public bool IsPinging { get; set; }
        public DateTime TimeConnected { get; set; }
        public bool TagFocusEnabled { get; set; }
        public bool IsTagFocusSupported { get; set; }
        public bool IsLogin { get; set; }
        public bool SouldAntennaEnable { get; set; }
        public bool IsToggleChecked { get; set; }

        public string CurrentTemperature { get; set; }

        public string TemperatureImagePath { get; set; }

        public bool EnableToggle { get; set; }

        public bool RefreshTemperature { get; set; }

        public string RefreshBtnToolTip { get; set; }

        public string BatteryLevel { get; set; }

        public string PowerLevel { get; set; }

        public string TempLevel { get; set; }

        public ScannerDevice Scanner { get; set; }

        public bool EnableConnectedAntennas { get; set; }

        public bool IsBluckUpdate { get; set; }

        /// <summary>
        /// From here down, the explicit IReader members are reached only through an IReader-typed
        /// reference. They do not read the public fields of the same names declared above.
        /// </summary>
        IEvents IReader.Events => throw new NotImplementedException();

        IActions IReader.Actions => throw new NotImplementedException();

        IReaderCapabilities IReader.ReaderCapabilities => throw new NotImplementedException();

        VersionInfo IReader.VersionInfo => throw new NotImplementedException();

        Profile IReader.BuiltinProfiles => throw new NotImplementedException();

        string IReader.Name => throw new NotImplementedException();

        string IReader.NameWithIP => throw new NotImplementedException();

        ushort[] IReader.connectedAntennas => throw new NotImplementedException();

        string IReader.CountryCode => throw new NotImplementedException();

        int IReader.RegionTypeCode => throw new NotImplementedException();

        bool IReader.NoUpdateInProgress => throw new NotImplementedException();

        uint IReader.UpdatePercent => throw new NotImplementedException();

        string IReader.UpdateStatusInfo => throw new NotImplementedException();

        READER_MODEL_NAME IReader.readerModelName => throw new NotImplementedException();

        bool IReader.isAARDevice => throw new NotImplementedException();

        string IReader.ImagePath => throw new NotImplementedException();

        string IReader.ScannerImagePath => throw new NotImplementedException();

        global::rfid.api.TagData[] IReader.Tags => throw new NotImplementedException();

        List<string> IReader.TransmitPowerLevelValueStrings => throw new NotImplementedException();

        FxReaderAntenna[] IReader.FxReaderAntennas => throw new NotImplementedException();

        List<FxReaderAdvancedAntenna> IReader.FxReaderAdvancedAntennas => throw new NotImplementedException();

        uint IReader.a01 => throw new NotImplementedException();

        uint IReader.a02 => throw new NotImplementedException();

        uint IReader.a03 => throw new NotImplementedException();

        uint IReader.a04 => throw new NotImplementedException();

        uint IReader.a05 => throw new NotImplementedException();

        uint IReader.a06 => throw new NotImplementedException();

        uint IReader.a07 => throw new NotImplementedException();

        uint IReader.a08 => throw new NotImplementedException();

        List<RfMode> IReader.RfModeTable => throw new NotImplementedException();

        uint IReader.UniqueReadsCount => throw new NotImplementedException();

        uint IReader.ReadsCount => throw new NotImplementedException();

        uint IReader.ReadRate => throw new NotImplementedException();

        sbyte IReader.RSSI => throw new NotImplementedException();

        public string ID => throw new NotImplementedException();

        public AccessOperations AccessOperations => throw new NotImplementedException();

        public Inventory Inventory => throw new NotImplementedException();

        public Capabilities Capabilities => throw new NotImplementedException();

        public PreFilters PreFilters => throw new NotImplementedException();

        public TagLocate TagLocate => throw new NotImplementedException();

        public Symbol.RFID.SDK.Domain.Reader.Version Version => throw new NotImplementedException();

        public byte[] PrefliterMaskLength { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string BatteryImagePath { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string SSIComPort { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public ReaderCommunicationMode CommunicationMode { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsRMConnected { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Dictionary<ushort, ushort> AntennaXRef { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Dictionary<ushort, int> AntennaReads { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string AntennasString { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool ShouldAntennaEnable { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsBuiltinProfilesSupported => throw new NotImplementedException();
        public bool IsEnabledWithRM => throw new NotImplementedException();
        public string ConnectionToolTip => throw new NotImplementedException();
        public string ConnectionIcon => throw new NotImplementedException();
        public FxConnect FxConnect { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public SerialPortConfig SerialPortConfig { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public BluetoothInfo BluetoothInfo { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public global::rfid.api.WirelessConfiguredParams WireLessConfiguredParams { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public LicenseInformation LicenseInformation { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool AutoConnectToCloud { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool SetRegionInProgress { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool FilterRssi { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int RssiUperValue { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int RssiLowerValue { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsScannerSupported { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string DeviceType => throw new NotImplementedException();
        public string BatchModeImg { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsValidForFirmwareUpdate { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int ValidSSI => throw new NotImplementedException();
        public string DisplayedHostName { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Raised by OnPropertyChanged from the notifying setters above.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does no work. All initial state comes from the field initializers.
        /// </summary>
        public ScannerReader()
        {
        }

        /// <summary>
        /// Stores the argument as-is, including null, for GetPreFilter to return later.
        /// </summary>
        public void AddPreFilter(object preFilter)
        {
            _preFilter = preFilter;
        }

        /// <summary>
        /// Copies the three counter fields into the first metrics row as they stand; it does not
        /// update the counters itself, so callers update them first. It then adds one to the
        /// antenna cell: a tag on antenna 3 turns a03 from 5 to 6.
        /// </summary>
        public void AddTag(TagData tag)
        {
            // Any failure is caught and ignored: no row, a tag whose antenna has no column, or a
            // cell that is not a uint. Cells written before the failure keep their new values.
            try
            {
                ReaderMetricsDataTable.Rows[0]["UniqueReadsCount"] = UniqueReadsCount;
                ReaderMetricsDataTable.Rows[0]["ReadsCount"] = ReadsCount;
                ReaderMetricsDataTable.Rows[0]["ReadRate"] = ReadRate;
                ReaderMetricsDataTable.Rows[0]["a" + tag.AntennaID.ToString("00")] = (uint)ReaderMetricsDataTable.Rows[0]["a" + tag.AntennaID.ToString("00")] + 1;
            }
            catch (Exception ex)
            {

            }
        }

        public void ClearTags()
        {
            // Needs the row added by BuildReaderMetricsTable. When the table has no row there is
            // nothing to clear.
            if (readerMetricsTable.Rows.Count == 0)
            {
                return;
            }

            // Rewrites the row the same way BuildReaderMetricsTable fills it, zeroing column index
            // 1 up to the last two and then restoring the identity fields, but without rebuilding
            // columns.
            readerMetricsTable.Rows[0]["FriendlyName"] = FriendlyName;

            for (int ctr = 1; ctr < readerMetricsTable.Columns.Count - 2; ctr++)
            {
                readerMetricsTable.Rows[0][ctr] = 0;
            }

            readerMetricsTable.Rows[0]["IsConnected"] = IsConnected;
            readerMetricsTable.Rows[0]["IsDataDisplayed"] = IsDataDisplayed;
            readerMetricsTable.Rows[0]["IP"] = IP;
        }

        /// <summary>
        /// Returns true at once without opening any connection or changing IsConnected.
        /// </summary>
        public bool Connect()
        {
            return true;
        }

        public void DeletePreFilter()
        {
        }

        public void Disconnect()
        {
        }

        /// <summary>
        /// Ignores both arguments and returns true.
        /// </summary>
        public bool FtpBasedSoftwareUpdate(string username, string password)
        {
            return true;
        }

        public ReaderRegion.ActiveRegionInfo GetActiveRegion()
        {
            throw new NotImplementedException();
        }

        public Dictionary<string, string> GetAllSupportedRegions()
        {
            throw new NotImplementedException();
        }

        public ReaderRegion.CommunicationStandardInfo[] GetCommunicationStandardForRegion(string selectedRegion)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a new, default RegulatoryConfig on every call. It is a separate object from the
        /// RegConfig property.
        /// </summary>
        public Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig GetConfiguredRegion()
        {
            return new Symbol.RFID.SDK.Domain.Reader.RegulatoryConfig();
        }

        /// <summary>
        /// Holds whatever AddPreFilter last stored; it is null until then. GetPreFilter returns
        /// this same reference.
        /// </summary>
        object _preFilter;
        public object GetPreFilter()
        {
            return _preFilter;
        }

        public object GetPropertyValue(string PropName)
        {
            throw new NotImplementedException();
        }

        public ObservableCollection<string> GetSupportedRegions()
        {
            throw new NotImplementedException();
        }

        public void GetTemperature()
        {
            throw new NotImplementedException();
        }

        public TriggerInfo GetTriggerInfo()
        {
            throw new NotImplementedException();
        }

        public void InventorySingleRound()
        {
            throw new NotImplementedException();
        }

        public void InventoryStart(AntennaInfo antennaInfo = null)
        {
            throw new NotImplementedException();
        }

        public void InventoryStop()
        {
            throw new NotImplementedException();
        }

        public bool Login()
        {
            throw new NotImplementedException();
        }

        public void Logout()
        {
            throw new NotImplementedException();
        }

        public bool NXPInventoryStart()
        {
            throw new NotImplementedException();
        }

        public void PullTrigger()
        {
            throw new NotImplementedException();
        }

        public void RaisePropertyChangedEvent(string propertyEvent)
        {
            throw new NotImplementedException();
        }

        public void Reconnect()
        {
            throw new NotImplementedException();
        }

        public void RefreshAdvancedAntennas()
        {
            throw new NotImplementedException();
        }

        public void RefreshAntennas()
        {
            throw new NotImplementedException();
        }

        public void ReleaseTrigger()
        {
            throw new NotImplementedException();
        }

        public void ResetFactoryDefaults()
        {
            throw new NotImplementedException();
        }

        public bool Restart()
        {
            throw new NotImplementedException();
        }

        public bool SaveLLRP()
        {
            throw new NotImplementedException();
        }

        public bool SetCableLossCompensation()
        {
            throw new NotImplementedException();
        }

        public void SetFrequncySetting(bool isHoppingOn, int[] channlelList)
        {
            throw new NotImplementedException();
        }

        public void SetGPOValue(ushort id, bool value)
        {
            throw new NotImplementedException();
        }

        public void SetPreFilter()
        {
            throw new NotImplementedException();
        }

        public void SetReaderActiveRegion(string regionName, string communicationStandardName)
        {
            throw new NotImplementedException();
        }

        public void SetRegion(string SelectedRegion)
        {
            throw new NotImplementedException();
        }

        public void SetTriggerInfo(TriggerInfo triggerInfo)
        {
            throw new NotImplementedException();
        }

        public bool Setup_Reader_Connection()
        {
            throw new NotImplementedException();
        }

        public bool SoftwareUpdate()
        {
            throw new NotImplementedException();
        }

        public void TemperatureThresholdCheck(float tempertureValue)
        {
            throw new NotImplementedException();
        }

        public void updateConnectedAntennaInfo()
        {
            throw new NotImplementedException();
        }

        public void PerfomTagLocate(string tagID)
        {
            throw new NotImplementedException();
        }

        public void StopTagLocate()
        {
            throw new NotImplementedException();
        }

        public TagData ReadWaitAccess(string tag, TagAccess.ReadAccessParams readAccessParams, AntennaInfo antennaInfo, string pwd)
        {
            throw new NotImplementedException();
        }

        public void WriteWaitAccess(string tag, TagAccess.WriteAccessParams writeAccessParams, AntennaInfo antennaInfo, string pwd)
        {
            throw new NotImplementedException();
        }

        public void LockWaitAccess(string tag, TagAccess.LockAccessParams lockAccessParams, AntennaInfo antennaInfo, string pwd)
        {
            throw new NotImplementedException();
        }

        public void KillWaitAccess(string tag, TagAccess.KillAccessParams killAccessParams, AntennaInfo antennaInfo, string pwd)
        {
            throw new NotImplementedException();
        }

        public void WriteWaitEPCAccess(string tag, TagAccess.WriteSpecificFieldAccessParams writeAccessParams, AntennaInfo antennaInfo, string pwd)
        {
            throw new NotImplementedException();
        }

        public void StartGetBatteryLevel()
        {
            throw new NotImplementedException();
        }

        public List<string> GetChannels(string region)
        {
            throw new NotImplementedException();
        }

        public void RefreshAntennas(ushort antId)
        {
            throw new NotImplementedException();
        }

        public FxConnect GetFxConnectConfig()
        {
            throw new NotImplementedException();
        }

        public void SetFxConnectConfig(FxConnect fxConnect)
        {
            throw new NotImplementedException();
        }

        public RsmAttribute GetAttribute(int attribute)
        {
            throw new NotImplementedException();
        }

        public bool SetAttribute(int attribute, string type, string value)
        {
            throw new NotImplementedException();
        }

        public UserAppInfo[] GetInstalledApps()
        {
            throw new NotImplementedException();
        }

        public void StartOrStopUserApplication(string AppName, bool IsStarted)
        {
            throw new NotImplementedException();
        }

        public bool GetStatusofRunningApp(string AppName, bool IsRunning)
        {
            throw new NotImplementedException();
        }

        public void AutoStartUserApp(string AppName, bool IsAutoStart)
        {
            throw new NotImplementedException();
        }

        public void UninstallSelectedApp(string AppName)
        {
            throw new NotImplementedException();
        }

        public void InstallSelectedPackage(string PackagePath)
        {
            throw new NotImplementedException();
        }

        public bool IsEnrolledToCloud()
        {
            throw new NotImplementedException();
        }

        public bool IsConnectedToCloud()
        {
            throw new NotImplementedException();
        }

        public bool EnrollorDisenrollCloud(bool isAutoConnect, string ClaimCode, bool IsEnrolled)
        {
            throw new NotImplementedException();
        }

        public bool EnrollToCloud(bool isAutoConnect, string ClaimCode)
        {
            throw new NotImplementedException();
        }

        public bool DisenrollCloudCommunication(string ClaimCode)
        {
            throw new NotImplementedException();
        }

        public bool ConnectOrDisconnectCloudCommunication(bool isAutoConnect, bool IsConnected)
        {
            throw new NotImplementedException();
        }

        public NetworkInfo GetNetworkInterfaceSettings(NETWORK_INTERFACE nETWORK_INTERFACE)
        {
            throw new NotImplementedException();
        }

        public BluetoothInfo GetBluetoothInfo()
        {
            throw new NotImplementedException();
        }

        public void SetBluetoothInfo(BluetoothInfo bluetoothInfo)
        {
            throw new NotImplementedException();
        }

        public void SetNetworkInterfaceSettings(NetworkInfo networkInfo)
        {
            throw new NotImplementedException();
        }

        public void SetDHCPConfig(NetworkInfo networkInfo)
        {
            throw new NotImplementedException();
        }

        public LicenseInfo[] AvailableLicenses()
        {
            throw new NotImplementedException();
        }

        public void ActivateOnline(string serverURL, string activationID, bool installApp)
        {
            throw new NotImplementedException();
        }

        public void Return(string licenseServerURL, string activationID)
        {
            throw new NotImplementedException();
        }

        public void ActivateOffline(string licenseBinFileLocation, bool installApp)
        {
            throw new NotImplementedException();
        }

        public SerialPortConfig GetSerialPortConfig()
        {
            throw new NotImplementedException();
        }

        public void SetSerialPortConfig(SerialPortConfig serialPortConfig)
        {
            throw new NotImplementedException();
        }

        public List<string> GetUncommitedMessage()
        {
            throw new NotImplementedException();
        }

        public WireLessDevice GetWirelessDevices()
        {
            throw new NotImplementedException();
        }

        public WireLessProperties GetWireLessProperties()
        {
            throw new NotImplementedException();
        }

        public global::rfid.api.WirelessConfiguredParams GetWirelessConfiguredParams()
        {
            throw new NotImplementedException();
        }

        public void DisconnectWireless()
        {
            throw new NotImplementedException();
        }

        public void ConnectWireless(global::rfid.api.WirelessConfiguredParams wireLessConfiguredParams)
        {
            throw new NotImplementedException();
        }

        public void SetRegion(string SelectedRegion, string[] ChannelList)
        {
            throw new NotImplementedException();
        }

        public string[] GetEnabledChannels(string region)
        {
            throw new NotImplementedException();
        }

        public bool GetHopping(string region)
        {
            throw new NotImplementedException();
        }

        public SystemInfo GetSystemInfo()
        {
            throw new NotImplementedException();
        }

        public void OnScanRMDEvent(short eventType, ref string prmdData)
        {
            throw new NotImplementedException();
        }

        public void ActivateOnline(string serverType, string serverURL, string activationID, bool installApp)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
