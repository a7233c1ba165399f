// Stand-in for the outside library rfid.api (fixed-reader API over LLRP and RM): the reader-management (RM)
// session and the settings it reaches (region, network, serial port, user apps, licences, updates, ...).
// Getters return what the setters stored; defaults are empty. The licence server refuses every request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace rfid.api
{
    public class LoginInfo
    {
        /// <summary>
        /// The baud rate is dropped in this stub, and only the host name is kept.
        /// </summary>
        public LoginInfo(string hostName, SUPPORTED_BAUDRATE baudRate)
        {
            HostName = hostName;
        }

        /// <summary>
        /// The user name, password, secure mode and force-login flag are dropped in this stub, and
        /// only the host name is kept for the session.
        /// </summary>
        public LoginInfo(string hostName, string userName, string password, SECURE_MODE secureMode, bool forceLogin)
        {
            HostName = hostName;
        }

        public string HostName { get; set; }
    }

    /// <summary>Reader-management session with one reader.</summary>
    public class ReaderManagement
    {
        private readonly Dictionary<ushort, CableLossCompensation> cableLoss = new Dictionary<ushort, CableLossCompensation>();
        private SystemInfo systemInfo = new SystemInfo();

        public ReaderManagement()
        {
            CloudCommunication = new CloudCommunicationImpl(this);
            Licensing = new LicensingImpl(this);
            LLRPConnection = new LLRPConnectionImpl(this);
            ManageFxConnect = new ManageFxConnectImpl();
            NetworkConfiguration = new NetworkConfigurationImpl(this);
            Profile = new Profile(this);
            ReaderRegion = new ReaderRegion(this);
            SerialPortConfiguration = new SerialPortConfigurationImpl(this);
            SoftwareUpdate = new SoftwareUpdateImpl(this);
            Temperature = new TemperatureImpl();
            UserApp = new UserAppImpl(this);
            WirelessConfigurations = new WirelessConfigurationsImpl(this);
        }

        public bool IsLoggedIn { get; private set; }
        public LoginInfo LoginInfo { get; private set; }
        public CloudCommunicationImpl CloudCommunication { get; set; }
        public LicensingImpl Licensing { get; set; }
        public LLRPConnectionImpl LLRPConnection { get; set; }
        public ManageFxConnectImpl ManageFxConnect { get; set; }
        public NetworkConfigurationImpl NetworkConfiguration { get; set; }
        public Profile Profile { get; set; }
        public ReaderRegion ReaderRegion { get; set; }
        public SerialPortConfigurationImpl SerialPortConfiguration { get; set; }
        public SoftwareUpdateImpl SoftwareUpdate { get; set; }
        public TemperatureImpl Temperature { get; set; }
        public UserAppImpl UserApp { get; set; }
        public WirelessConfigurationsImpl WirelessConfigurations { get; set; }

        /// <summary>
        /// This stub contacts no reader: it only rejects a null LoginInfo or an empty host name and
        /// then marks the session as logged in. Any non-empty host succeeds, and the reader type is
        /// ignored.
        /// </summary>
        public void Login(LoginInfo loginInfo, READER_TYPE readerType)
        {
            if (loginInfo == null || string.IsNullOrEmpty(loginInfo.HostName))
            {
                throw new InvalidUsageException("No host name given");
            }
            LoginInfo = loginInfo;
            IsLoggedIn = true;
        }

        public void Logout()
        {
            CheckLoggedIn();
            IsLoggedIn = false;
        }

        /// <summary>A restart ends the session.</summary>
        public void Restart()
        {
            CheckLoggedIn();
            IsLoggedIn = false;
        }

        public void Dispose()
        {
            IsLoggedIn = false;
        }

        /// <summary>
        /// The returned SystemInfo is never filled in this stub, so its antenna count is zero and
        /// its strings are null, instead of values read from the reader.
        /// </summary>
        public SystemInfo GetSystemInfo()
        {
            CheckLoggedIn();
            return systemInfo;
        }

        /// <summary>The LLRP service is healthy while a client holds an LLRP connection to the reader.</summary>
        public HEALTH_STATUS GetHealthStatus(SERVICE_ID serviceId)
        {
            // The service ID is ignored in this stub, and every service's health follows the LLRP
            // connection state alone. Without a login, the call throws through CheckLoggedIn.
            return LLRPConnection.GetLLRPConnectionStatus().IsConnected ? HEALTH_STATUS.SUCCESS : HEALTH_STATUS.FAILURE;
        }

        public CableLossCompensation GetCableLossCompensation(uint antennaId)
        {
            CheckLoggedIn();
            CableLossCompensation value;
            return cableLoss.TryGetValue((ushort)antennaId, out value) ? value : new CableLossCompensation((ushort)antennaId, 0, 0);
        }

        public void SetCableLossCompensation(CableLossCompensation[] values)
        {
            CheckLoggedIn();
            foreach (CableLossCompensation value in values)
            {
                cableLoss[value.AntennaID] = value;
            }
        }

        public List<string> GetUncommitedConfigChangesDescriptionList()
        {
            CheckLoggedIn();
            // There are never uncommitted changes in this stub, so the list is always empty.
            return new List<string>();
        }

        internal void CheckLoggedIn()
        {
            if (!IsLoggedIn)
            {
                throw new OperationFailureException(RFIDResults.RFID_API_CONNECTION_FAILURE, "Not logged in to the reader");
            }
        }
    }

    public class SystemInfo
    {
        public uint NumPhysicalAntennas { get; set; }
        public string RadioFirmwareVersion { get; set; }
        public string SerialNumber { get; set; }
        public string Model { get; set; }
    }

    public class CableLossCompensation
    {
        public CableLossCompensation(ushort antennaID, float cableLengthInFeet, float cableLossPer100Feet)
        {
            AntennaID = antennaID;
            CableLenghInFeet = cableLengthInFeet;
            CableLossPer100Feet = cableLossPer100Feet;
        }

        public ushort AntennaID { get; set; }
        public float CableLenghInFeet { get; set; }
        public float CableLossPer100Feet { get; set; }
    }

    public class LLRPConnectionImpl
    {
        private readonly ReaderManagement rm;

        internal LLRPConnectionImpl(ReaderManagement rm)
        {
            this.rm = rm;
        }

        public LLRPConnectionStatus GetLLRPConnectionStatus()
        {
            rm.CheckLoggedIn();
            return new LLRPConnectionStatus { IsConnected = RFIDReader.IsHostConnected(rm.LoginInfo.HostName) };
        }
    }

    public class LLRPConnectionStatus
    {
        public bool IsConnected { get; set; }
    }

    public class TemperatureImpl
    {
        public short AmbientTemperature { get; set; }
        public short PATemperature { get; set; }
    }

    /// <summary>Regulatory region of the reader.</summary>
    public class ReaderRegion
    {
        private readonly ReaderManagement rm;
        private readonly ActiveRegionInfo activeRegion = new ActiveRegionInfo();

        internal ReaderRegion(ReaderManagement rm)
        {
            this.rm = rm;
        }

        public ActiveRegionInfo GetActiveRegion()
        {
            rm.CheckLoggedIn();
            return activeRegion;
        }

        private static readonly Dictionary<string, Dictionary<string, CommunicationStandardInfo[]>> regionTables = new Dictionary<string, Dictionary<string, CommunicationStandardInfo[]>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Regions the reader at this host (or COM port) supports, each with its communication standards. Callers fill it.</summary>
        public static Dictionary<string, CommunicationStandardInfo[]> RegionTable(string hostName)
        {
            lock (regionTables)
            {
                Dictionary<string, CommunicationStandardInfo[]> table;
                if (!regionTables.TryGetValue(hostName ?? "", out table))
                    regionTables[hostName ?? ""] = table = new Dictionary<string, CommunicationStandardInfo[]>();
                return table;
            }
        }

        public string[] GetSupportedRegionList()
        {
            rm.CheckLoggedIn();
            return RegionTable(rm.LoginInfo.HostName).Keys.ToArray();
        }

        public CommunicationStandardInfo[] GetRegionStandardList(string region)
        {
            rm.CheckLoggedIn();
            CommunicationStandardInfo[] standards;
            return RegionTable(rm.LoginInfo.HostName).TryGetValue(region ?? "", out standards) ? standards : new CommunicationStandardInfo[0];
        }

        public void SetActiveRegion(string region, string standard)
        {
            rm.CheckLoggedIn();
            activeRegion.RegionName = region;
            activeRegion.StandardName = standard;
        }

        public void SetFrequencySetting(bool hopping, int[] channels)
        {
            rm.CheckLoggedIn();
            activeRegion.IsHoppingOn = hopping;
            activeRegion.ChannelIndexList = channels;
        }

        public class ActiveRegionInfo
        {
            public string RegionName { get; set; }
            public string StandardName { get; set; }
            public bool IsHoppingOn { get; set; }
            public int[] ChannelIndexList { get; set; } = new int[0];
        }

        public class CommunicationStandardInfo
        {
            public string RegionName { get; set; }
            public string StandardName { get; set; }
            public bool IsHoppingConfigurable { get; set; }
            public int[] ChannelIndexList { get; set; } = new int[0];
            public int[] ChannelFrequencyValueList { get; set; } = new int[0];
        }
    }

    /// <summary>Configuration profiles stored on the reader.</summary>
    public class Profile
    {
        private readonly ReaderManagement rm;
        private readonly List<string> profiles = new List<string>();
        private readonly Dictionary<string, string> contents = new Dictionary<string, string>();
        private int activeIndex = -1;

        internal Profile(ReaderManagement rm)
        {
            this.rm = rm;
        }

        /// <summary>Puts a profile (its stored name and its content) on the reader; one of the same name is replaced.</summary>
        public void Add(string profileName, string content)
        {
            if (!profiles.Contains(profileName))
            {
                profiles.Add(profileName);
            }
            contents[profileName] = content;
        }

        public string[] GetList(out int activeProfileIndex)
        {
            rm.CheckLoggedIn();
            activeProfileIndex = activeIndex;
            return profiles.ToArray();
        }

        public void SetActive(string profileName)
        {
            rm.CheckLoggedIn();
            int index = profiles.IndexOf(profileName);
            if (index < 0)
            {
                throw new OperationFailureException(RFIDResults.RFID_API_PARAM_ERROR, "No profile " + profileName + " on the reader");
            }
            activeIndex = index;
        }

        public void ImportFromReader(string profileName, string targetDirectory)
        {
            rm.CheckLoggedIn();
            if (!profiles.Contains(profileName))
            {
                throw new OperationFailureException(RFIDResults.RFID_API_PARAM_ERROR, "No profile " + profileName + " on the reader");
            }
            // The profile content given to Add is written to a file named after the profile in the
            // target directory.
            File.WriteAllText(Path.Combine(targetDirectory, profileName), contents[profileName]);
        }
    }

    public class SoftwareUpdateInfo
    {
        public SoftwareUpdateInfo(string path, string userName, string password)
        {
            Path = path;
        }

        public string Path { get; set; }
    }

    public class UpdateStatusImpl
    {
        public uint Percentage { get; set; }
        public string UpdateInfo { get; set; }
    }

    /// <summary>
    /// Firmware update from a package: a folder holding a platform_* manifest, or that manifest. Its files are sent
    /// one after the other and the percentage counts the bytes sent; the reader then runs the firmware the manifest
    /// names (its name after "platform_", less the 6-character suffix the program cuts too) from its next connection.
    /// </summary>
    public class SoftwareUpdateImpl
    {
        private readonly ReaderManagement rm;

        internal SoftwareUpdateImpl(ReaderManagement rm)
        {
            this.rm = rm;
        }

        public UpdateStatusImpl UpdateStatus { get; set; } = new UpdateStatusImpl();

        public void Update(SoftwareUpdateInfo info)
        {
            rm.CheckLoggedIn();
            UpdateStatus = new UpdateStatusImpl();
            if ((info.Path ?? "").StartsWith("ftp://", StringComparison.OrdinalIgnoreCase))
            {
                Refuse("The FTP server cannot be reached from this reader: " + info.Path);
            }
            string[] files = Directory.Exists(info.Path) ? Directory.GetFiles(info.Path) : File.Exists(info.Path) ? new[] { info.Path } : new string[0];
            string manifest = files.Select(Path.GetFileName).FirstOrDefault(f => f.StartsWith("platform_") && f.Length > "platform_".Length + 6);
            if (manifest == null)
            {
                Refuse((files.Length == 0 ? "Update files not found: " : "No firmware package (platform_* manifest) in ") + info.Path);
            }
            System.Threading.Tasks.Task.Run(() => Send(files, manifest));
        }

        /// <summary>Sends the package after Update has returned, while the caller polls UpdateStatus.</summary>
        private void Send(string[] files, string manifest)
        {
            long total = files.Sum(f => new FileInfo(f).Length), sent = 0;
            byte[] block = new byte[65536];
            foreach (string file in files)
            {
                UpdateStatus.UpdateInfo = "Sending " + Path.GetFileName(file);
                using (FileStream stream = File.OpenRead(file))
                {
                    for (int read; (read = stream.Read(block, 0, block.Length)) > 0; )
                    {
                        // The reader takes a 64 KB block in about 100 ms, so a package's progress is seen while it is sent.
                        System.Threading.Thread.Sleep(100);
                        sent += read;
                        // Progress stops at 99 until the install step sets 100. For example, with
                        // files of 131072 bytes in all, the first 65536-byte block gives 65536 *
                        // 99 / 131072 = 49.
                        UpdateStatus.Percentage = (uint)(sent * 99 / Math.Max(total, 1));
                    }
                }
            }
            RFIDReader.InstallFirmware(rm.LoginInfo.HostName, manifest.Substring("platform_".Length, manifest.Length - "platform_".Length - 6));
            UpdateStatus.UpdateInfo = "Firmware installed";
            UpdateStatus.Percentage = 100;
        }

        private void Refuse(string reason)
        {
            UpdateStatus.UpdateInfo = reason;
            throw new OperationFailureException(RFIDResults.RFID_API_PARAM_ERROR, reason);
        }
    }

    /// <summary>Cloud link of the reader; it keeps its enrolment and connection state.</summary>
    public class CloudCommunicationImpl
    {
        private readonly ReaderManagement rm;
        private bool enrolled;
        private bool connected;

        internal CloudCommunicationImpl(ReaderManagement rm)
        {
            this.rm = rm;
        }

        public bool IsEnrolledToCloud()
        {
            rm.CheckLoggedIn();
            return enrolled;
        }

        public bool IsConnectedToCloud()
        {
            rm.CheckLoggedIn();
            return connected;
        }

        public void EnrollToCloud(bool autoConnect, string config)
        {
            rm.CheckLoggedIn();
            enrolled = true;
            connected = autoConnect;
        }

        public void DisEnrollFromCloud(string config)
        {
            rm.CheckLoggedIn();
            enrolled = false;
            connected = false;
        }

        public void ConnectToCloud()
        {
            rm.CheckLoggedIn();
            if (!enrolled)
            {
                throw new OperationFailureException(RFIDResults.RFID_API_PARAM_ERROR, "Reader is not enrolled");
            }
            connected = true;
        }

        public void DisConnectFromCloud()
        {
            rm.CheckLoggedIn();
            connected = false;
        }
    }

    public class LicenseInfo
    {
        public string Index { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string ExpiryDate { get; set; }
        public string Count { get; set; }
        public string HostID { get; set; }
    }

    /// <summary>Licences: the licence server refuses every activation and return.</summary>
    public class LicensingImpl
    {
        private readonly ReaderManagement rm;

        internal LicensingImpl(ReaderManagement rm)
        {
            this.rm = rm;
        }

        /// <summary>
        /// This stub never reports an installed licence.
        /// </summary>
        public LicenseInfo[] AvailableLicenses()
        {
            rm.CheckLoggedIn();
            return new LicenseInfo[0];
        }

        /// <summary>
        /// Every activation and return in this stub throws after the login check, whatever server,
        /// ID or path is given.
        /// </summary>
        public void ActivateOnline(string serverUrl, string activationId, bool install)
        {
            Refuse();
        }

        public void ActivateOffline(string path, bool install)
        {
            Refuse();
        }

        public void Return(string serverUrl, string activationId)
        {
            Refuse();
        }

        private void Refuse()
        {
            rm.CheckLoggedIn();
            throw new OperationFailureException(RFIDResults.RFID_API_UNKNOWN_ERROR, "Licence request refused");
        }
    }

    public class UserAppInfo
    {
        public string AppName { get; set; }
        public bool AutoStart { get; set; }
        public bool RunStatus { get; set; }
        public string MetaData { get; set; }
    }

    /// <summary>User applications installed on the reader.</summary>
    public class UserAppImpl
    {
        private readonly ReaderManagement rm;
        private readonly List<UserAppInfo> apps = new List<UserAppInfo>();

        internal UserAppImpl(ReaderManagement rm)
        {
            this.rm = rm;
        }

        public UserAppInfo[] List()
        {
            rm.CheckLoggedIn();
            return apps.ToArray();
        }

        /// <summary>
        /// Nothing is installed on a reader in this stub: the package file only has to exist, and
        /// its name without extension is added to the list. Installing the same package twice adds
        /// a second entry with that name.
        /// </summary>
        public void Install(string packagePath)
        {
            rm.CheckLoggedIn();
            if (!File.Exists(packagePath))
            {
                throw new OperationFailureException(RFIDResults.RFID_API_PARAM_ERROR, "Package not found: " + packagePath);
            }
            apps.Add(new UserAppInfo { AppName = Path.GetFileNameWithoutExtension(packagePath), MetaData = "" });
        }

        public void Uninstall(string appName)
        {
            apps.Remove(Find(appName));
        }

        public void Start(string appName)
        {
            Find(appName).RunStatus = true;
        }

        public void Stop(string appName)
        {
            Find(appName).RunStatus = false;
        }

        public void GetRunStatus(string appName, ref bool running)
        {
            running = Find(appName).RunStatus;
        }

        public void AutoStart(string appName, bool autoStart)
        {
            Find(appName).AutoStart = autoStart;
        }

        private UserAppInfo Find(string appName)
        {
            rm.CheckLoggedIn();
            UserAppInfo app = apps.FirstOrDefault(a => a.AppName == appName);
            if (app == null)
            {
                throw new OperationFailureException(RFIDResults.RFID_API_PARAM_ERROR, "No application " + appName + " on the reader");
            }
            return app;
        }
    }

    public class NetworkInfo
    {
        public string Interface { get; set; }
        public string IPVersion { get; set; }
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
        public string DNSServer { get; set; }
        public string MACAddress { get; set; }
        public string DomainName { get; set; }
        public string IPV6Address { get; set; }
        public string IPV6GateWay { get; set; }
        public string IPV6Suffix { get; set; }
        public string IPV6DNS { get; set; }
        public bool isDHCPEnabled { get; set; }
        public bool isDHCPv6Enabled { get; set; }
    }

    public class BluetoothInfo
    {
        public bool isDiscoverable { get; set; }
        public bool isPairable { get; set; }
        public bool isPasskeyenabled { get; set; }
        public string passKey { get; set; }
        public string startIP { get; set; }
        public string endIP { get; set; }
    }

    /// <summary>Network interfaces and Bluetooth settings of the reader.</summary>
    public class NetworkConfigurationImpl
    {
        private readonly ReaderManagement rm;
        private readonly Dictionary<string, NetworkInfo> interfaces = new Dictionary<string, NetworkInfo>();
        private BluetoothInfo bluetooth = new BluetoothInfo();

        internal NetworkConfigurationImpl(ReaderManagement rm)
        {
            this.rm = rm;
        }

        public NetworkInfo GetNetworkInterfaceSettings(NETWORK_INTERFACE networkInterface)
        {
            rm.CheckLoggedIn();
            NetworkInfo info;
            return interfaces.TryGetValue(networkInterface.ToString(), out info) ? info : new NetworkInfo { Interface = networkInterface.ToString() };
        }

        public void SetNetworkInterfaceSettings(NetworkInfo info)
        {
            rm.CheckLoggedIn();
            interfaces[info.Interface ?? NETWORK_INTERFACE.ETH.ToString()] = info;
        }

        public void SetDHCPConfig(NetworkInfo info)
        {
            NetworkInfo current = GetNetworkInterfaceSettings((NETWORK_INTERFACE)Enum.Parse(typeof(NETWORK_INTERFACE), info.Interface));
            current.isDHCPEnabled = info.isDHCPEnabled;
            current.isDHCPv6Enabled = info.isDHCPv6Enabled;
            SetNetworkInterfaceSettings(current);
        }

        public BluetoothInfo GetBTConfig()
        {
            rm.CheckLoggedIn();
            return bluetooth;
        }

        public void SetBTConfig(BluetoothInfo info)
        {
            rm.CheckLoggedIn();
            bluetooth = info;
        }
    }

    public class SerialPortConfig
    {
        public uint Mode { get; set; }
        public uint Baudrate { get; set; }
        public uint Databits { get; set; }
        public uint Stopbits { get; set; }
        public uint TagMetaData { get; set; }
        public string Parity { get; set; }
        public string Flowcontrol { get; set; }
        public string InventoryControl { get; set; }
        public bool IsAutostart { get; set; }
    }

    public class SerialPortConfigurationImpl
    {
        private readonly ReaderManagement rm;
        private SerialPortConfig config = new SerialPortConfig();

        internal SerialPortConfigurationImpl(ReaderManagement rm)
        {
            this.rm = rm;
        }

        /// <summary>
        /// The current flag is ignored, and the last stored configuration is returned.
        /// </summary>
        public SerialPortConfig GetSerialConfig(bool current)
        {
            rm.CheckLoggedIn();
            return config;
        }

        public void SetSerialConfig(SerialPortConfig value)
        {
            rm.CheckLoggedIn();
            config = value;
        }
    }

    public class FxConnect
    {
        public string AuthenticationType { get; set; }
        public string DataPrefix { get; set; }
        public string DataSuffix { get; set; }
        public string Delimiter { get; set; }
        public string Format { get; set; }
        public uint HeartBeatPeriod { get; set; }
        public string HttpAuthenticationType { get; set; }
        public string HttpPassword { get; set; }
        public uint HttpPostInterval { get; set; }
        public string HttpServerURL { get; set; }
        public string HttpUserName { get; set; }
        public string InventoryControl { get; set; }
        public bool IsAutostart { get; set; }
        public bool IsProxyTunnel { get; set; }
        public bool IsVerifyHost { get; set; }
        public bool IsVerifyPeer { get; set; }
        public string LineEnding { get; set; }
        public uint Mode { get; set; }
        public string Password { get; set; }
        public uint Port { get; set; }
        public string PreFilterMode { get; set; }
        public string PreFilters { get; set; }
        public string ProxyPort { get; set; }
        public string ProxyServer { get; set; }
        public string ReaderName { get; set; }
        public string TagMetaData { get; set; }
        public string TimestampFormat { get; set; }
        public ushort[] TransmitPowerIndexValues { get; set; }
        public string UserName { get; set; }
    }

    public class ManageFxConnectImpl
    {
        public FxConnect Config { get; set; } = new FxConnect();
        public int[] TransmitPowerLevelValues { get; set; } = new int[0];
    }

    public class WirelessConfiguredParams
    {
        public string Essid { get; set; }
        public string PassKey { get; set; }
        public bool Autoconnect { get; set; }
    }

    public class WireLessDevice
    {
        public string Essid { get; set; } = "";
        public string SignalStrength { get; set; } = "";
    }

    public class WireLessProperties
    {
        public string Connectionstatus { get; set; } = "Disconnected";
        public string Essid { get; set; } = "";
        public string IPAddress { get; set; } = "";
        public string SignalStrength { get; set; } = "";
    }

    /// <summary>Wi-Fi of the reader: no network is in range of the stand-in, so it only keeps the configured one.</summary>
    public class WirelessConfigurationsImpl
    {
        private readonly ReaderManagement rm;
        private WirelessConfiguredParams configured = new WirelessConfiguredParams();

        internal WirelessConfigurationsImpl(ReaderManagement rm)
        {
            this.rm = rm;
        }

        /// <summary>
        /// No network is ever found in this stub, so the result always has an empty ESSID and
        /// signal strength.
        /// </summary>
        public WireLessDevice GetWireLessList()
        {
            rm.CheckLoggedIn();
            return new WireLessDevice();
        }

        public WireLessProperties GetWireLessProperties()
        {
            rm.CheckLoggedIn();
            return new WireLessProperties();
        }

        public WirelessConfiguredParams GetWirelessConfiguredParams()
        {
            rm.CheckLoggedIn();
            return configured;
        }

        public void AddWireless(WirelessConfiguredParams value)
        {
            rm.CheckLoggedIn();
            configured = value;
        }

        /// <summary>
        /// Apart from the login check, this stub does nothing here.
        /// </summary>
        public void DisconnectWireless()
        {
            rm.CheckLoggedIn();
        }
    }
}
