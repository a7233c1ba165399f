using rfid.api;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Base of FxReader: one LLRP connection (reader) to a fixed reader, its RM management session
    /// and the identity and settings the tool keeps for it. Serialization keeps the identity only
    /// (host, port, names, type, model); the SDK reader is created again from it.
    /// </summary>
    [Serializable]
    public class RFIDReaderEx : ISerializable
    {
        // Model name prefixes the readers report.
        public const string FX7500_MODEL_NAME_PREFIX = "FX75";
        public const string FX9500_MODEL_NAME_PREFIX = "FX95";
        public const string FX9600_MODEL_NAME_PREFIX = "FX96";

        public RFIDReader reader;
        protected READERTYPE readerType;
        protected string friendlyName;
        protected string readerDescription;
        protected string ipAddress;
        protected SUPPORTED_BAUDRATE baudrate;
        protected bool inventoryInProgress;
        protected bool discoveryResult;

        public string HostName { get; set; }
        public uint Port { get; set; }
        public string discoverHostName { get; set; }
        public ReaderManagement ReaderManagement { get; set; } = new ReaderManagement();
        public AARAntennaBeamSequence aarAntennaBeamSequence { get; set; } = new AARAntennaBeamSequence();
        public bool isAARDevice => readerModelName == READER_MODEL_NAME.AAR;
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
        public bool IsScannerSupported { get; set; }
        public byte[] PrefliterMaskLength { get; set; } = new byte[4];

        public RFIDReaderEx()
        {
            reader = new RFIDReader();
        }

        public RFIDReaderEx(SerializationInfo info, StreamingContext context)
        {
            HostName = info.GetString("HostName");
            Port = info.GetUInt32("Port");
            discoverHostName = info.GetString("discoverHostName");
            friendlyName = info.GetString("friendlyName");
            readerDescription = info.GetString("readerDescription");
            ipAddress = info.GetString("ipAddress");
            readerType = (READERTYPE)info.GetValue("readerType", typeof(READERTYPE));
            baudrate = (SUPPORTED_BAUDRATE)info.GetValue("baudrate", typeof(SUPPORTED_BAUDRATE));
            modelName = info.GetString("modelName");
            modelNumber = info.GetString("modelNumber");
            firmwareVersion = info.GetString("firmwareVersion");
            reader = readerType == READERTYPE.RE ? new RFIDReader { Comport = HostName, BaudRate = baudrate } : new RFIDReader(HostName, Port, 0);
        }

        /// <summary>
        /// A reader on a serial port (RE): HostName is the port name.
        /// </summary>
        public RFIDReaderEx(string comport, SUPPORTED_BAUDRATE baudrate)
        {
            HostName = comport;
            discoverHostName = comport;
            ipAddress = comport;
            this.baudrate = baudrate;
            reader = new RFIDReader { Comport = comport, BaudRate = baudrate };
        }

        public RFIDReaderEx(string hostName, string ipAddress)
        {
            HostName = hostName;
            discoverHostName = hostName;
            this.ipAddress = ipAddress;
            reader = new RFIDReader(hostName, 0, 0);
        }

        /// <summary>
        /// A reader found on the network. With resolveHostnames the host name is resolved to its
        /// IPv4 address, and discoveryResult tells whether that succeeded.
        /// </summary>
        public RFIDReaderEx(string hostName, uint llrpPort, uint timeout, bool resolveHostnames, int discoveryPort, string endPointReferenceAddress)
        {
            HostName = hostName;
            discoverHostName = hostName;
            Port = llrpPort;
            ipAddress = hostName;
            discoveryResult = !resolveHostnames;
            if (resolveHostnames)
            {
                try
                {
                    IPAddress address = Dns.GetHostAddresses(hostName).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                    discoveryResult = address != null;
                    if (address != null)
                        ipAddress = address.ToString();
                }
                catch (Exception)
                {
                    discoveryResult = false;
                }
            }
            reader = new RFIDReader(hostName, llrpPort, timeout);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("HostName", HostName);
            info.AddValue("Port", Port);
            info.AddValue("discoverHostName", discoverHostName);
            info.AddValue("friendlyName", friendlyName);
            info.AddValue("readerDescription", readerDescription);
            info.AddValue("ipAddress", ipAddress);
            info.AddValue("readerType", readerType);
            info.AddValue("baudrate", baudrate);
            info.AddValue("modelName", modelName);
            info.AddValue("modelNumber", modelNumber);
            info.AddValue("firmwareVersion", firmwareVersion);
        }

        /// <summary>
        /// Opens the LLRP connection; a network reader connects to HostName and Port. A management
        /// session dropped by an earlier disconnect is created again.
        /// </summary>
        public bool Connect()
        {
            if (ReaderManagement == null)
                ReaderManagement = new ReaderManagement();
            if (string.IsNullOrEmpty(reader.Comport))
            {
                reader.HostName = HostName;
                reader.Port = Port;
            }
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
            readerModelName = GetReaderModelName(reader.ReaderCapabilities.ModelName);
        }

        internal static READER_MODEL_NAME GetReaderModelName(string model)
        {
            model = (model ?? "").ToUpper();
            if (model.Contains("FX7400"))
                return READER_MODEL_NAME.FX7400;
            if (model.Contains(FX7500_MODEL_NAME_PREFIX))
                return READER_MODEL_NAME.FX7500;
            if (model.Contains(FX9500_MODEL_NAME_PREFIX))
                return READER_MODEL_NAME.FX9500;
            if (model.Contains(FX9600_MODEL_NAME_PREFIX))
                return READER_MODEL_NAME.FX9600;
            if (model.Contains("7000"))
                return READER_MODEL_NAME.AAR;
            if (model.Contains("RFD8500"))
                return READER_MODEL_NAME.RFD8500;
            if (model.Contains("RFD40"))
                return READER_MODEL_NAME.RFD40;
            return READER_MODEL_NAME.OTHER_RFID_DEVICE;
        }

        // Handheld features: a fixed reader has no SDK pre-filter list, channel list, tag locate
        // or scanner attributes.
        public void AddPreFilter(object preFilter)
        {
        }

        public object GetPreFilter()
        {
            return null;
        }

        public string[] GetEnabledChannels(string region)
        {
            return new string[0];
        }

        public bool GetHopping(string region)
        {
            return false;
        }

        public void PerfomTagLocate(string tagID)
        {
        }

        public void StopTagLocate()
        {
        }

        public bool SetAttribute(int attribute, string type, string value)
        {
            return false;
        }

        /// <summary>
        /// Lists the antennas the reader reports as physically connected.
        /// </summary>
        public void updateConnectedAntennaInfo()
        {
            connectedAntennas = reader.Config.Antennas.AvailableAntennas.Where(id => reader.Config.Antennas[id].GetPhysicalProperties().IsConnected).ToArray();
        }
    }
}
