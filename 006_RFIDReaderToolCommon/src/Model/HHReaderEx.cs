using rfid.api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using IRfidReader = Symbol.RFID.SDK.Domain.Reader.IRfidReader;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Base of HHReader: the handheld SDK reader (reader), an RM management object and the
    /// identity and settings the tool keeps for the reader. Serialization keeps the identity only;
    /// a deserialized reader has no SDK reader until discovery creates one.
    /// </summary>
    [Serializable]
    public class HHReaderEx : ISerializable
    {
        public const string FX7500_MODEL_NAME_PREFIX = RFIDReaderEx.FX7500_MODEL_NAME_PREFIX;
        public const string FX9500_MODEL_NAME_PREFIX = RFIDReaderEx.FX9500_MODEL_NAME_PREFIX;
        public const string FX9600_MODEL_NAME_PREFIX = RFIDReaderEx.FX9600_MODEL_NAME_PREFIX;

        public IRfidReader reader;
        protected READERTYPE readerType;
        protected string friendlyName;
        protected string readerDescription;
        protected string ipAddress;
        protected string readerName;
        protected string serialNumber;
        protected string bluethoothAddress;
        protected bool inventoryInProgress;

        public string HostName { get; set; }
        public uint Port { get; set; }
        public string discoverHostName { get; set; }
        public ReaderManagement ReaderManagement { get; set; } = new ReaderManagement();
        public AARAntennaBeamSequence aarAntennaBeamSequence { get; set; } = new AARAntennaBeamSequence();
        public bool isAARDevice => false;
        public ReaderConfig readerConfig { get; set; } = new ReaderConfig();
        public ushort[] connectedAntennas { get; private set; } = new ushort[0];
        public string modelName { get; set; }
        public string modelNumber { get; set; }
        public string firmwareVersion { get; set; }
        public string manufacturer { get; set; }
        public string manufacturerUrl { get; set; }
        public string modelUrl { get; set; }
        public string presentationUrl { get; set; }
        public TriggerInfo triggerInfo { get; set; }
        public PreFilterSetting preFilterSetting { get; set; }
        public READER_MODEL_NAME readerModelName { get; private set; } = READER_MODEL_NAME.OTHER_RFID_DEVICE;
        public AntennaInfo enabledAntennaInfo { get; set; }

        public HHReaderEx()
        {
        }

        public HHReaderEx(IRfidReader reader)
        {
            this.reader = reader;
        }

        public HHReaderEx(SerializationInfo info, StreamingContext context)
        {
            HostName = info.GetString("HostName");
            Port = info.GetUInt32("Port");
            discoverHostName = info.GetString("discoverHostName");
            friendlyName = info.GetString("friendlyName");
            readerDescription = info.GetString("readerDescription");
            ipAddress = info.GetString("ipAddress");
            readerName = info.GetString("readerName");
            serialNumber = info.GetString("serialNumber");
            bluethoothAddress = info.GetString("bluethoothAddress");
            readerType = (READERTYPE)info.GetValue("readerType", typeof(READERTYPE));
            modelName = info.GetString("modelName");
            modelNumber = info.GetString("modelNumber");
            firmwareVersion = info.GetString("firmwareVersion");
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("HostName", HostName);
            info.AddValue("Port", Port);
            info.AddValue("discoverHostName", discoverHostName);
            info.AddValue("friendlyName", friendlyName);
            info.AddValue("readerDescription", readerDescription);
            info.AddValue("ipAddress", ipAddress);
            info.AddValue("readerName", readerName);
            info.AddValue("serialNumber", serialNumber);
            info.AddValue("bluethoothAddress", bluethoothAddress);
            info.AddValue("readerType", readerType);
            info.AddValue("modelName", modelName);
            info.AddValue("modelNumber", modelNumber);
            info.AddValue("firmwareVersion", firmwareVersion);
        }

        /// <summary>
        /// Connects the SDK reader. A management object dropped by an earlier disconnect is
        /// created again.
        /// </summary>
        public bool Connect()
        {
            if (ReaderManagement == null)
                ReaderManagement = new ReaderManagement();
            reader.Connect();
            updateConnectedAntennaInfo();
            return reader.IsConnected;
        }

        public void Disconnect()
        {
            reader.Disconnect();
        }

        public void Reconnect()
        {
            if (reader.IsConnected)
                reader.Disconnect();
            Connect();
        }

        /// <summary>
        /// Sets readerModelName from the model name the reader reports.
        /// </summary>
        public void updateReaderModel()
        {
            readerModelName = RFIDReaderEx.GetReaderModelName(reader.Capabilities.ModelName);
        }

        /// <summary>
        /// A handheld's antennas are built in, so all of them count as connected (IDs from 1).
        /// </summary>
        public void updateConnectedAntennaInfo()
        {
            connectedAntennas = Enumerable.Range(1, reader.Configurations.Antennas.Length).Select(id => (ushort)id).ToArray();
        }

        // Fixed-reader features a handheld does not have: RSSI post-filter, licences, user apps,
        // cloud, wireless, network, Bluetooth and serial settings, system information.
        public string ScannerID { get; set; }
        public bool FilterRssi { get; set; }
        public int RssiUperValue { get; set; }
        public int RssiLowerValue { get; set; }

        public LicenseInfo[] AvailableLicenses()
        {
            return null;
        }

        public void ActivateOnline(string serverType, string serverURL, string activationID, bool installApp)
        {
        }

        public void ActivateOffline(string licenseBinFileLocation, bool installApp)
        {
        }

        public void Return(string licenseServerURL, string activationID)
        {
        }

        public UserAppInfo[] GetInstalledApps()
        {
            return null;
        }

        public void StartOrStopUserApplication(string AppName, bool IsStarted)
        {
        }

        public bool GetStatusofRunningApp(string AppName, bool IsRunning)
        {
            return false;
        }

        public void AutoStartUserApp(string AppName, bool IsAutoStart)
        {
        }

        public void UninstallSelectedApp(string AppName)
        {
        }

        public void InstallSelectedPackage(string PackagePath)
        {
        }

        public bool IsEnrolledToCloud()
        {
            return false;
        }

        public bool IsConnectedToCloud()
        {
            return false;
        }

        public bool EnrollorDisenrollCloud(bool isAutoConnect, string ClaimCode, bool IsEnrolled)
        {
            return false;
        }

        public bool EnrollToCloud(bool isAutoConnect, string ClaimCode)
        {
            return false;
        }

        public bool DisenrollCloudCommunication(string ClaimCode)
        {
            return false;
        }

        public bool ConnectOrDisconnectCloudCommunication(bool isAutoConnect, bool IsConnected)
        {
            return false;
        }

        public WireLessDevice GetWirelessDevices()
        {
            return null;
        }

        public WireLessProperties GetWireLessProperties()
        {
            return null;
        }

        public WirelessConfiguredParams GetWirelessConfiguredParams()
        {
            return null;
        }

        public void DisconnectWireless()
        {
        }

        public void ConnectWireless(WirelessConfiguredParams wireLessConfiguredParams)
        {
        }

        public NetworkInfo GetNetworkInterfaceSettings(NETWORK_INTERFACE nETWORK_INTERFACE)
        {
            return null;
        }

        public void SetNetworkInterfaceSettings(NetworkInfo networkInfo)
        {
        }

        public void SetDHCPConfig(NetworkInfo networkInfo)
        {
        }

        public BluetoothInfo GetBluetoothInfo()
        {
            return null;
        }

        public void SetBluetoothInfo(BluetoothInfo bluetoothInfo)
        {
        }

        public SerialPortConfig GetSerialPortConfig()
        {
            return null;
        }

        public void SetSerialPortConfig(SerialPortConfig serialPortConfig)
        {
        }

        public SystemInfo GetSystemInfo()
        {
            return null;
        }

        public List<string> GetUncommitedMessage()
        {
            return new List<string>();
        }
    }
}
