/*
 * Defines enums that classify readers (type, model name, filter settings, temperature limits) and
 * the IReader contract for one reader. IReader bundles connection parameters, identity strings,
 * firmware update state, antenna and GPIO state, read counters and display values, and hands out
 * its IEvents, IConfig, IActions and IReaderCapabilities parts as get-only objects. Its methods
 * cover connecting, regions and channels, inventory and tag access, triggers, prefilters, user
 * applications, cloud enrollment, network, licensing, serial and wireless settings.
 */
using rfid.api;
using RFIDReaderTool.Common.Interface;
using Symbol.RFID.SDK.Domain.Reader;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Collections.ObjectModel;
using TriggerInfo = rfid.api.TriggerInfo;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// None is declared equal to Disabled, so both names have the value 0 and no comparison can
    /// tell them apart; Include is 1 and Exclude is 2.
    /// </summary>
    public enum PreFilterSetting
    {
        Disabled,
        Include,
        Exclude,
        None = Disabled
    }
    /// <summary>
    /// ZoneFilterSetting and FilterSetting have the same three names with the same values 0, 1 and
    /// 2, but as separate types they need an explicit cast to convert between them.
    /// </summary>
    public enum ZoneFilterSetting
    {
        NotSet,
        Include,
        Exclude
    }
    public enum FilterSetting
    {
        NotSet,
        Include,
        Exclude
    }
    /// <summary>
    /// The distinct kinds run from XR = 0 to Barcode = 8, and every alias below reuses one of those
    /// values. So Enum.Parse of "SLED" yields HHRFID, and ToString on a value shared by several
    /// names may return any of them.
    /// </summary>
    public enum READERTYPE
    {
        XR,
        FX,
        MC,
        RE,
        HHRFID,
        R700_IOT_3,
        RFD2X,
        KIOSK,
        Barcode,
        // Other names the discovery, configuration and firmware views give the same reader kinds (new distinct values go above).
        HH = HHRFID, HHR = HHRFID, HHReader = HHRFID, HANDHELD_READER = HHRFID, BT = HHRFID, READERTYPE_HH = HHRFID,
        SFXREADER = HHRFID, HANDHELD = HHRFID, SLED = HHRFID, SSI_READER = HHRFID, READER_TYPE_HHC = HHRFID,
        FXReader = FX, FIXED = FX, FIXED_READER = FX, FIXEDREADER = FX, STANDALONE_READER = FX, FXSERIES = FX,
        READER_TYPE_FX = FX, READER_TYPE_INDY = FX, ET = FX, FXRFID = FX, FX_READER = FX, FIXED_HIGH_PERF = FX,
        PIXIE_COM = RE, PIXIE_READER = RE, SERIAL = RE, RFD40 = RE, RM = RE,
        MC9190 = MC
    }
    /// <summary>
    /// Values follow declaration order, FX7400 = 0 through SW_1206 = 8, so inserting a name shifts
    /// every later value that has been stored or cast to an int.
    /// </summary>
    public enum READER_MODEL_NAME
    {
        FX7400,
        FX7500,
        FX9500,
        FX9600,
        RFD8500,
        AAR,
        RFD40,
        OTHER_RFID_DEVICE,
        SW_1206
    }
    /// <summary>
    /// The enum values are the limits themselves: (int)Ambient_High is 75 and (int)Ambient_Critical
    /// is 85, so a reading of 80 lies between them.
    /// </summary>
    public enum TEMPERATURE_THRESHOLD_FX7500
    {
        Ambient_Critical = 85,
        Ambient_High = 75,
        Ambient_Low = -40
    }
    /// <summary>
    /// Same pattern with a narrow gap: PA_High is 100 and PA_Critical is 103.
    /// </summary>
    public enum TEMPERATURE_THRESHOLD_PIXIE
    {
        PA_Critical = 103,
        PA_High = 100,
        PA_Low = -40
    }
    /// <summary>
    /// Critical and High both equal 127, so they are one value with two names and no reading can
    /// fall between them.
    /// </summary>
    public enum TEMPERATURE_THRESHOLD_FX9600
    {
        Ambient_Critical = 127,
        Ambient_High = 127,
        Ambient_Low = -40
    }

    public interface IReader
    {
        #region Public Properties

        /// <summary>
        /// Values are typed object, so whoever reads a setting has to cast it back to the type it
        /// was stored with.
        /// </summary>
        Dictionary<string, object> ReaderSettings { get; set; }
        string discoverHostName { get; set; }
        string DisplayedHostName { get; set; }
        string modelNumber { get; set; }
        int MemoryBank { get; set; }
        string firmwareVersion { get; set; }
        /// <summary>
        /// Unsigned, so a timeout cannot be negative; 0 is still a legal value.
        /// </summary>
        uint TimeoutMilliseconds { get; set; }

        /// <summary>
        /// Only the implementing class can raise this event; code outside it goes through
        /// RaisePropertyChangedEvent.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        bool IsInventoryRunning { get; set; }

        /// <summary>
        /// Events, Actions, Config and ReaderCapabilities are get-only, so callers work through the
        /// objects the reader supplies and cannot replace them.
        /// </summary>
        IEvents Events { get; }

        IActions Actions { get; }
        IConfig Config { get; }

        bool IsConnected { get; set; }

        /// <summary>
        /// Connection parameters: host name and port, baud rate and COM port, and secure connection
        /// info, with SSIComPort and BluetoothAddress declared further down.
        /// </summary>
        string HostName { get; set; }

        SUPPORTED_BAUDRATE BaudRate { get; set; }

        string Comport { get; set; }

        uint Port { get; set; }

        SecureConnectionInfo SecureConnectionInfo { get; set; }

        IReaderCapabilities ReaderCapabilities { get; }

        string ComInterface { get; set; }

        VersionInfo VersionInfo { get; }

        Profile BuiltinProfiles { get; }

        string CurrentProfileName { get; set; }

        int ScanReads { get; set; }

        string Name { get; }

        string FriendlyName { get; set; }

        READERTYPE ReaderType { get; set; }

        string NameWithIP { get; }

        string Description { get; set; }

        string BatteryLevel { get; set; }

        string PowerLevel { get; set; }

        string TempLevel { get; set; }

        string ScannerID { get; set; }

        string ConfigName { get; set; }

        string ConfigDescription { get; set; }

        ushort[] connectedAntennas { get; }

        string ReaderName { get; set; }

        string modelName { get; set; }

        string Model { get; set; }

        string IP { get; set; }

        string Firmware { get; set; }

        string ReaderID { get; set; }

        string SerialNumber { get; set; }

        string MfgDate { get; set; }

        /// <summary>
        /// CountryCode is a string here, while IReaderCapabilities.CountryCode is an int, so
        /// comparing the two needs a conversion.
        /// </summary>
        string CountryCode { get; }

        int RegionTypeCode { get; }

        /// <summary>
        /// Firmware update state is a set of separate flags. Of these, only NoUpdateInProgress,
        /// UpdatePercent and UpdateStatusInfo are get-only, so the implementation supplies them and
        /// callers can set the rest.
        /// </summary>
        bool IsAvailableForFirmwareUpdate { get; set; }

        bool IsSelectedForFirmwareUpdate { get; set; }

        bool UpdateCompletedSuccessfully { get; set; }

        bool UpdateCompletedWithError { get; set; }

        bool UpdateInProgress { get; set; }

        bool SoftwareUpdateInProgress { get; set; }

        bool NoUpdateInProgress { get; }

        bool PreviouslyUpdated { get; set; }

        uint UpdatePercent { get; }

        string UpdateStatusInfo { get; }

        string UpdateStatusMessage { get; set; }

        string UserName { get; set; }

        string Password { get; set; }

        string UpdateFilePath { get; set; }

        string BluetoothAddress { get; set; }

        READER_MODEL_NAME readerModelName { get; }

        AARAntennaBeamSequence aarAntennaBeamSequence { get; set; }

        bool isAARDevice { get; }

        ReaderConfig readerConfig { get; set; }

        string Message { get; set; }

        ScannerDevice Scanner { get; set; }

        bool EnableConnectedAntennas { get; }

        string SSIComPort { get; set; }

        bool IsRMConnected { get; set; }

        /// <summary>
        /// Both dictionaries are keyed by ushort, the type used for antenna numbers throughout
        /// these interfaces.
        /// </summary>
        Dictionary<ushort, ushort> AntennaXRef { get; set; }

        Dictionary<ushort, int> AntennaReads { get; set; }

        string AntennasString { get; set; }

        string ConnectionToolTip { get; }

        string ConnectionIcon { get; }

        /// <summary>
        /// The RSSI bounds are ints while RSSI itself is an sbyte from -128 to 127, so a bound
        /// outside that range can be stored but no reading can reach it.
        /// </summary>
        bool FilterRssi { get; set; }

        int RssiUperValue { get; set; }

        int RssiLowerValue { get; set; }

        bool IsScannerSupported { get; set; }

        string DeviceType { get; }

        string BatchModeImg { get; set; }

        bool IsValidForFirmwareUpdate { get; set; }

        int ValidSSI { get; }

        FxConnect FxConnect { get; set; }

        SerialPortConfig SerialPortConfig { get; set; }

        BluetoothInfo BluetoothInfo { get; set; }

        WirelessConfiguredParams WireLessConfiguredParams { get; set; }

        LicenseInformation LicenseInformation { get; set; }

        bool AutoConnectToCloud { get; set; }

        ReaderCommunicationMode CommunicationMode { get; set; }

        bool SetRegionInProgress { get; set; }

        string ImagePath { get; }

        string ScannerImagePath { get;  }

        AntennaInfo enabledAntennaInfo { get; set; }

        /// <summary>
        /// The TriggerInfo alias at the top makes this type rfid.api.TriggerInfo, even if another
        /// imported namespace also declares a type with that name.
        /// </summary>
        TriggerInfo triggerInfo { get; set; }

        PreFilterSetting preFilterSetting { get; set; }

        string manufacturer { get; set; }

        string manufacturerUrl { get; set; }

        string modelUrl { get; set; }

        string presentationUrl { get; set; }

        /// <summary>
        /// The last failure is recorded three ways (an exception object, an RFIDResults code and a
        /// message string), and all three are settable.
        /// </summary>
        OperationFailureException LastOperationFailureException { get; set; }

        RFIDResults LastRFIDResult { get; set; }

        string LastErrorMessage { get; set; }

        /// <summary>
        /// This is a TimeSpan even though its name matches System.DateTimeOffset; inside the
        /// implementing class, the simple name DateTimeOffset refers to this property.
        /// </summary>
        TimeSpan DateTimeOffset { get; set; }


        /// <summary>
        /// Exposed as an array; ClearTags and AddTag are the declared ways to change the tag list.
        /// </summary>
        TagData[] Tags { get; }

        /// <summary>
        /// Both are get-only, so callers can read or bind to the table and view but cannot replace
        /// them.
        /// </summary>
        DataTable ReaderMetricsDataTable { get; }

        DataView ReaderMetricsDataView { get; }

        /// <summary>
        /// Transmit power levels appear here as strings, while
        /// IReaderCapabilities.TransmitPowerLevelValues holds them as ints.
        /// </summary>
        List<string> TransmitPowerLevelValueStrings { get; }

        FxReaderAntenna[] FxReaderAntennas { get; }

        /// <summary>
        /// Elements are nullable, so any index may hold null; code reading them has to check
        /// HasValue before using the number.
        /// </summary>
        float?[] CurrentCableLossValues { get; set; }

        float?[] CurrentCableLengthValues { get; set; }

        List<FxReaderAdvancedAntenna> FxReaderAdvancedAntennas { get; }

        ReaderManagement ReaderManagement { get; set; }

        bool CableCompensationValueChanged { get; set; }

        uint[] AntennaColorID { get; set; }

        bool[] AntennaEnableForReads { get; set; }

        /// <summary>
        /// antennaStopTriggerActive further down is a separate member; C# tells the two apart only
        /// by the case of the first letter.
        /// </summary>
        bool[] AntennaStopTriggerActive { get; set; }

        /// <summary>
        /// AntennaConfigs and AntennaRFModes are get-only, while AntennaRfConfigs can be replaced
        /// as a whole. All three are keyed by ushort, like the per-antenna methods of IConfig.
        /// </summary>
        Dictionary<ushort, Antennas.Config> AntennaConfigs { get; }

        Dictionary<ushort, Antennas.RFMode> AntennaRFModes { get; }

        Dictionary<ushort, Antennas.AntennaRfConfig> AntennaRfConfigs { get; set; }


        uint a01 { get; }

        uint a02 { get; }

        uint a03 { get; }

        uint a04 { get; }

        uint a05 { get; }

        uint a06 { get; }

        uint a07 { get; }

        uint a08 { get; }

        /// <summary>
        /// GPI and GPO states map a ushort key to a bool, and SetGPOValue takes the same pair of
        /// types.
        /// </summary>
        Dictionary<ushort, bool> FxReaderGPI { get; }
        Dictionary<ushort, bool> FxReaderGPO { get; }

        List<FxReader.GPOTrigger> GPOTriggers { get; set; }

        int GPOResetDuration { get; set; }

        List<RfMode> RfModeTable { get; }

        /// <summary>
        /// The read counters and rate are unsigned and get-only, so only the implementation changes
        /// them.
        /// </summary>
        uint UniqueReadsCount { get; }

        uint ReadsCount { get; }

        uint ReadRate { get; }

        sbyte RSSI { get; }

        bool[] antennaStopTriggerActive { get; set; }

        byte[] PrefliterMaskLength { get; set; }

        bool IsEnabled { get; set; }

        bool IsEnabledWithRM { get; }

        bool IsDataDisplayed { get; set; }

        /// <summary>
        /// TotalReadTime is a duration, while TimeConnected is a point in time.
        /// </summary>
        TimeSpan TotalReadTime { get; set; }

        bool IsSelected { get; set; }

        bool IsPinging { get; set; }

        DateTime TimeConnected { get; set; }

        bool TagFocusEnabled { get; set; }

        bool IsTagFocusSupported { get; }

        bool IsLogin { get; }

        bool ShouldAntennaEnable { get; set; }

        bool IsToggleChecked { get; set; }

        string CurrentTemperature { get; set; }

        string TemperatureImagePath { get; set; }

        string BatteryImagePath { get; set; }

        bool EnableToggle { get; set; }

        bool RefreshTemperature { get; set; }

        string RefreshBtnToolTip { get; set; }

        bool IsBluckUpdate { get; set; }

        bool IsBuiltinProfilesSupported { get; }
        #endregion

        #region Public Functions

        /// <summary>
        /// Connect, SaveLLRP and Restart report success as a bool, while Disconnect, Reconnect and
        /// ResetFactoryDefaults return nothing.
        /// </summary>
        bool Connect();

        void Disconnect();

        void Reconnect();

        /// <summary>
        /// Returns bool, whereas IConfig.SaveLlrpConfig is void and IConfig offers
        /// GetSaveLlrpConfigStatus separately.
        /// </summary>
        bool SaveLLRP();

        bool Restart();

        void ResetFactoryDefaults();

        bool Login();

        void Logout();

        ReaderRegion.ActiveRegionInfo GetActiveRegion();
        /// <summary>
        /// The property name is passed as a string that the compiler cannot check against real
        /// names; passing nameof keeps it correct across renames.
        /// </summary>
        void RaisePropertyChangedEvent(string propertyEvent);
        /// <summary>
        /// ObservableCollection raises CollectionChanged on add and remove, so a control bound to
        /// the result updates when the collection changes.
        /// </summary>
        ObservableCollection<string> GetSupportedRegions();

        ReaderRegion.CommunicationStandardInfo[] GetCommunicationStandardForRegion(string selectedRegion);


        /// <summary>
        /// Takes the region and communication standard as names, not as the ActiveRegionInfo or
        /// CommunicationStandardInfo objects the getters above return.
        /// </summary>
        void SetReaderActiveRegion(string regionName, string communicationStandardName);


        /// <summary>
        /// The hopping flag and the channel list are passed together, with the channels as an int
        /// array.
        /// </summary>
        void SetFrequncySetting(bool isHoppingOn, int[] channlelList);

        bool SoftwareUpdate();

        bool FtpBasedSoftwareUpdate(string username, string password);

        void updateConnectedAntennaInfo();

        void ClearTags();

        void AddTag(TagData tag);

        void RefreshAntennas();

        void RefreshAntennas(ushort antId);

        void RefreshAdvancedAntennas();

        bool SetCableLossCompensation();

        void SetGPOValue(ushort id, bool value);

        bool Setup_Reader_Connection();

        void SetPreFilter();

        void DeletePreFilter();

        bool NXPInventoryStart();
        void InventorySingleRound();
        /// <summary>
        /// The null default is compiled into each call site, so changing it needs callers to be
        /// recompiled before they pick it up.
        /// </summary>
        void InventoryStart(AntennaInfo antennaInfo = null);

        void InventoryStop();

        /// <summary>
        /// This is a second region API keyed by region name strings: channels come back as strings
        /// here, while SetFrequncySetting above takes them as ints.
        /// </summary>
        Dictionary<string, string> GetAllSupportedRegions();

        RegulatoryConfig GetConfiguredRegion();

        /// <summary>
        /// SetRegion also has an overload without a channel list.
        /// </summary>
        void SetRegion(string SelectedRegion, string[] ChannelList);

        void SetRegion(string SelectedRegion);

        List<string> GetChannels(string region);

        string[] GetEnabledChannels(string region);

        bool GetHopping(string region);

        /// <summary>
        /// GetTemperature and StartGetBatteryLevel return nothing, so any reading they obtain has
        /// to reach callers some other way than a return value.
        /// </summary>
        void GetTemperature();

        void StartGetBatteryLevel();

        /// <summary>
        /// The reading is a float while the threshold enums above hold ints, so comparing against
        /// them needs a cast.
        /// </summary>
        void TemperatureThresholdCheck(float tempertureValue);

        TriggerInfo GetTriggerInfo();

        void SetTriggerInfo(TriggerInfo triggerInfo);

        void PullTrigger();

        void ReleaseTrigger();

        /// <summary>
        /// The prefilter is passed and returned as object, so callers must know and cast to the
        /// concrete type.
        /// </summary>
        void AddPreFilter(object preFilter);

        object GetPreFilter();

        void PerfomTagLocate(string tagID);

        void StopTagLocate();

        /// <summary>
        /// Every tag-access method takes the target tag ID string, a parameter object, the
        /// AntennaInfo to use and a password string; only the read returns data, as a TagData.
        /// </summary>
        TagData ReadWaitAccess(string tag, TagAccess.ReadAccessParams readAccessParams, AntennaInfo antennaInfo, string pwd);

        void WriteWaitAccess(string tag, TagAccess.WriteAccessParams writeAccessParams, AntennaInfo antennaInfo, string pwd);

        void LockWaitAccess(string tag, TagAccess.LockAccessParams lockAccessParams, AntennaInfo antennaInfo, string pwd);

        void KillWaitAccess(string tag, TagAccess.KillAccessParams killAccessParams, AntennaInfo antennaInfo, string pwd);

        void WriteWaitEPCAccess(string tag, TagAccess.WriteSpecificFieldAccessParams writeAccessParams, AntennaInfo antennaInfo, string pwd);

        FxConnect GetFxConnectConfig();

        void SetFxConnectConfig(FxConnect fxConnect);

        RsmAttribute GetAttribute(int attribute);

        bool SetAttribute(int attribute, string type, string value);

        /// <summary>
        /// prmdData is passed by ref, so the method can replace the caller's string.
        /// </summary>
        void OnScanRMDEvent(short eventType, ref string prmdData);

        /// <summary>
        /// Installed user applications are addressed by name string in every method that follows.
        /// </summary>
        UserAppInfo[] GetInstalledApps();
        void StartOrStopUserApplication(string AppName, bool IsStarted);
        bool GetStatusofRunningApp(string AppName, bool IsRunning);

        void AutoStartUserApp(string AppName, bool IsAutoStart);

        void UninstallSelectedApp(string AppName);

        void InstallSelectedPackage(string PackagePath);

        bool IsEnrolledToCloud();
        bool IsConnectedToCloud();
        /// <summary>
        /// EnrollorDisenrollCloud takes an IsEnrolled flag next to the claim code, while
        /// EnrollToCloud and DisenrollCloudCommunication take no such flag.
        /// </summary>
        bool EnrollorDisenrollCloud(bool isAutoConnect, string ClaimCode, bool IsEnrolled);

        bool EnrollToCloud(bool isAutoConnect, string ClaimCode);

        bool DisenrollCloudCommunication(string ClaimCode);

        bool ConnectOrDisconnectCloudCommunication(bool isAutoConnect, bool IsConnected);

        /// <summary>
        /// The NETWORK_INTERFACE argument selects which interface's settings come back; the setters
        /// take a NetworkInfo.
        /// </summary>
        NetworkInfo GetNetworkInterfaceSettings(NETWORK_INTERFACE nETWORK_INTERFACE);

        BluetoothInfo GetBluetoothInfo();

        void SetBluetoothInfo(BluetoothInfo bluetoothInfo);

        void SetNetworkInterfaceSettings(NetworkInfo networkInfo);

        void SetDHCPConfig(NetworkInfo networkInfo);

        LicenseInfo[] AvailableLicenses();

        /// <summary>
        /// Both activation methods take an installApp flag; online activation needs a server type,
        /// URL and activation ID, and offline activation needs a license file location.
        /// </summary>
        void ActivateOnline(string serverType,string serverURL,string activationID,bool installApp);

        void Return(string licenseServerURL,string activationID);

        void ActivateOffline(string licenseBinFileLocation,bool installApp);

        /// <summary>
        /// These are a get and set pair over the same SerialPortConfig type.
        /// </summary>
        SerialPortConfig GetSerialPortConfig();

        void SetSerialPortConfig(SerialPortConfig serialPortConfig);

        List<string> GetUncommitedMessage();

        /// <summary>
        /// Wireless devices, properties and configured parameters come from three separate getters;
        /// ConnectWireless takes the configured parameters type.
        /// </summary>
        WireLessDevice GetWirelessDevices();

        WireLessProperties GetWireLessProperties();

        WirelessConfiguredParams GetWirelessConfiguredParams();

        void DisconnectWireless();

        void ConnectWireless(WirelessConfiguredParams wireLessConfiguredParams);

        SystemInfo GetSystemInfo();


        #endregion
    }

}
