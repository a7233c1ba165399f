using rfid.api;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Base of FxReader: one LLRP connection (reader) to a fixed reader, besides what ReaderEx
    /// keeps. Serialization keeps the identity and the baud rate; the SDK reader is created again
    /// from them.
    /// </summary>
    [Serializable]
    public class RFIDReaderEx : ReaderEx
    {
        public RFIDReader reader;
        protected SUPPORTED_BAUDRATE baudrate;
        protected bool discoveryResult;
        protected string serialNumber = string.Empty;

        public bool isAARDevice => readerModelName == READER_MODEL_NAME.AAR;
        public bool IsScannerSupported { get; set; }
        public byte[] PrefliterMaskLength { get; set; } = new byte[4];

        public RFIDReaderEx()
        {
            reader = new RFIDReader();
        }

        public RFIDReaderEx(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            baudrate = (SUPPORTED_BAUDRATE)info.GetInt32("baudrate");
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
        /// IPv4 address; the reader's device description is then fetched from its discovery
        /// address, and discoveryResult tells whether both succeeded.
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
            discoveryResult = discoveryResult && GetDeviceDescription(hostName, discoveryPort, endPointReferenceAddress);
        }

        /// <summary>
        /// WS-Transfer Get of the device's metadata (WS-Discovery devices profile), sent over HTTP
        /// to the discovery port and addressed to the reader's endpoint reference. ThisModel and
        /// ThisDevice fill the reader's identity; a field the reply leaves out stays empty.
        /// </summary>
        private bool GetDeviceDescription(string hostName, int discoveryPort, string endPointReferenceAddress)
        {
            string get =
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" " +
                "xmlns:wsa=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\">" +
                "<soap:Header><wsa:To>" + endPointReferenceAddress + "</wsa:To>" +
                "<wsa:Action>http://schemas.xmlsoap.org/ws/2004/09/transfer/Get</wsa:Action>" +
                "<wsa:MessageID>urn:uuid:" + Guid.NewGuid() + "</wsa:MessageID>" +
                "<wsa:ReplyTo><wsa:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:Address></wsa:ReplyTo>" +
                "</soap:Header><soap:Body/></soap:Envelope>";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder("http", hostName, discoveryPort).Uri);
                request.Method = "POST";
                request.ContentType = "application/soap+xml; charset=utf-8";
                request.Timeout = Globals.HTTP_WEB_REQUEST_TIMEOUT;
                request.ReadWriteTimeout = Globals.HTTP_WEB_REQUEST_TIMEOUT;
                byte[] body = Encoding.UTF8.GetBytes(get);
                using (Stream requestStream = request.GetRequestStream())
                    requestStream.Write(body, 0, body.Length);
                XmlDocument reply = new XmlDocument();
                using (WebResponse response = request.GetResponse())
                using (Stream responseStream = response.GetResponseStream())
                    reply.Load(responseStream);
                XmlNamespaceManager ns = new XmlNamespaceManager(reply.NameTable);
                ns.AddNamespace("wsdp", "http://schemas.xmlsoap.org/ws/2006/02/devprof");
                Func<string, string> field = name => reply.SelectSingleNode("//wsdp:" + name, ns)?.InnerText.Trim() ?? "";
                manufacturer = field("Manufacturer");
                manufacturerUrl = field("ManufacturerUrl");
                modelName = field("ModelName");
                modelNumber = field("ModelNumber");
                modelUrl = field("ModelUrl");
                presentationUrl = field("PresentationUrl");
                friendlyName = field("FriendlyName");
                firmwareVersion = field("FirmwareVersion");
                serialNumber = field("SerialNumber");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("baudrate", (int)baudrate);
        }

        /// <summary>
        /// Opens the LLRP connection; a network reader connects to HostName and Port. A management
        /// session dropped by an earlier disconnect is created again.
        /// </summary>
        public bool Connect()
        {
            EnsureReaderManagement();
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
