/*
 * Finds RFID readers by several routes and connects to them: a SOAP probe sent over UDP (multicast
 * in Discover, unicast in discoverSingleReader), the library's handheld reader list plus scanner
 * discovery in DiscoverHH, serial ports at a fixed baud rate in DiscoverPixie, and a ping plus
 * connect attempt or web page check for a reader at the configured USB address. Both probe paths
 * build the probe with a fresh GUID as MessageID and hand it to SendReceiveUDP, which starts a
 * thread-pool listener and sends from every local IPv4 address. The concatenated replies are
 * normalized, wrapped in one root element and matched on Action, RelatesTo and Types before
 * FxReader objects are built from XAddrs. ConnectReader applies the timeout and default settings
 * and records the result in ReaderConnected, and DisconnectReader ends the session. Settings come
 * from AppSettings and Globals.Settings, and many failures end in Globals.Log plus an empty or
 * null result rather than an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Xml;
using System.Windows;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ReaderDiscovery.Model;
using Symbol.RFID.SDK.Domain.Reader;
using Entity = System.Windows.Forms;
using System.Configuration;
using System.Management;
using Microsoft.Win32;
using RFIDLib = rfid.api;

namespace RFIDReaderTool.ReaderDiscovery
{
    public class RFIDReaderManager
    {
        /// <summary>
        /// Read from AppSettings when the instance is created; if the key is missing the value is
        /// null, and the per-interface Connect in SendReceiveUDP then throws, which is caught and
        /// logged there.
        /// </summary>
        public readonly string DISCOVERY_MULTICAST_ADDRESS = ConfigurationManager.AppSettings["DISCOVERY_MULTICAST_ADDRESS"];
        /// <summary>
        /// Set by ConnectReader to the reader it has just configured and set to null whenever
        /// ConnectReader fails; DisconnectReader does not touch it.
        /// </summary>
        public IReader ReaderConnected { get; set; }
        /// <summary>
        /// Destination UDP port for both the multicast and the unicast probes.
        /// </summary>
        public const int DISCOVERY_MULTICAST_PORT = 3702; 
        public const int HTTP_WEB_REQUEST_TIMEOUT = 1500;
        /// <summary>
        /// Address that the text "usb" maps to in DoUnicastGetAndAddReader, and the address that
        /// the USB checks in GetReaders and AddUSBBackToBackReaders ping and connect to.
        /// </summary>
        readonly string USB_FX_IP = ConfigurationManager.AppSettings["USB_FX_IP"];
        /// <summary>
        /// Pinged together with USB_FX_IP in GetReaders; both must answer before the USB reader is
        /// tried there.
        /// </summary>
        readonly string USB_FX_HOST_IP = ConfigurationManager.AppSettings["USB_FX_HOST_IP"];
        Dispatcher dispatcher = null;
        /// <summary>
        /// Serializes DiscoverHH, so a second caller waits until the first caller's handheld and
        /// scanner enumeration has ended.
        /// </summary>
        readonly object _lock = new object();
        private Dictionary<string, IReader> m_SelectedConnectedReaderDictionary = new Dictionary<string, IReader>();
        private ArrayList rfidReadersInComboBoxArrayList = new ArrayList();
        public const int HHREADER_DISCOVERY_TIMEOUT = 5000;
        /// <summary>
        /// Only stores the dispatcher; discovery settings are read from Globals.Settings on each
        /// call instead of being cached here.
        /// </summary>
        public RFIDReaderManager(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }
        bool IsHHDiscoveryInProgress;
        /// <summary>
        /// GetSSIPortNumber treats a Bluetooth service name that starts with this text as an SSI
        /// serial port.
        /// </summary>
        const string serviceDescription = "Scanner Serial";
        const string serviceDescription1 = "SSI Scanner Serial Port";
        /// <summary>
        /// Passed to the serial-port enumeration and, cast to the library's baud-rate enum, to each
        /// FxReader built by DiscoverPixie.
        /// </summary>
        const int BAUDRATE = 921600;
        #region Connection Management
        /// <summary>
        /// Connects and configures one reader. It refuses an IP already in
        /// Globals.ConnectedReaders, applies the LLRP timeout and display name, and opens the
        /// connection. For a connected reader it then reads capabilities, enables every antenna,
        /// and either queries handheld status or resets prefilters, triggers and tag storage.
        /// Returns true only when reader.IsConnected holds after setup. Every exception is rethrown
        /// after ReaderConnected is cleared, and because isRFIDDevice is passed by ref, the value a
        /// catch block sets still reaches the caller.
        /// </summary>
        public bool ConnectReader(IReader reader, ref bool isRFIDDevice)
        {
            bool connectionStatus = true;
            // Starts out true and each catch decides what it becomes; the AccessViolationException
            // path leaves it true.
            isRFIDDevice = true;
            try
            { 
                //check if already connected to same IP
                if(Globals.ConnectedReaders.Any() && Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == reader.IP.Trim()) != null)
                    throw new Exception("RFID_COMM_CONNECTION_ALREADY_EXISTS");
                
                // The duplicate check above throws a plain Exception, so it lands in the last
                // catch and the caller sees isRFIDDevice false. Both sides are trimmed, so leading
                // or trailing spaces do not make two entries differ.
                uint timeOutInMilliseconds = Globals.Settings.llrpTimeout;
                reader.TimeoutMilliseconds = timeOutInMilliseconds;
                // The shown name prefers Name and falls back to HostName, which can still be empty
                // at this point because HostName is filled from the IP only afterwards.
                if (!string.IsNullOrEmpty(reader.Name))
                {
                    reader.DisplayedHostName = reader.Name;
                }
                else
                {
                    reader.DisplayedHostName = reader.HostName;
                }
                // Without a host name the IP is used as one, so HostName is not left empty
                // whenever an IP is known.
                if (reader.IP != string.Empty && string.IsNullOrEmpty(reader.HostName))
                    reader.HostName = reader.IP;
                reader.Setup_Reader_Connection(); 
            }
            catch (RFIDLib.OperationFailureException exception)
            {
                // Only the already-exists result keeps the device marked as an RFID reader; any
                // other library failure marks it as not one.
                isRFIDDevice = (exception.Result == RFIDLib.RFIDResults.RFID_COMM_CONNECTION_ALREADY_EXISTS);
                connectionStatus = false; 
                ReaderConnected = null;
                throw;
            }
            catch (RFIDLib.InvalidUsageException)
            {
                // Invalid usage marks the target as not an RFID device.
                isRFIDDevice = false;
                connectionStatus = false;
                ReaderConnected = null;
                throw;
            }
            catch (AccessViolationException)
            {
                // On this path isRFIDDevice keeps the true value set on entry.
                connectionStatus = false; 
                ReaderConnected = null;
                throw;
            }
            catch (Exception)
            {
                isRFIDDevice = false;
                connectionStatus = false;
                ReaderConnected = null;
                throw;
            }
            if (!connectionStatus)
                return connectionStatus;

            // Setup can return without throwing and still leave the reader disconnected; that case
            // returns false and leaves ReaderConnected unchanged.
            if (reader.IsConnected)
            {
                reader.firmwareVersion = reader.ReaderCapabilities.FirwareVersion;
                reader.modelName = reader.ReaderCapabilities.ModelName;

                reader.updateConnectedAntennaInfo();
                // Antenna info is refreshed first, and the enabled list then numbers every
                // available antenna from one, so four available antennas give {1, 2, 3, 4}.
                ushort[] antennas = new ushort[reader.Config.AvailableAntennas.Length];
                for (ushort i = 0; i < antennas.Length; i++)
                    antennas[i] = (ushort)(i + 1);

                reader.enabledAntennaInfo = new RFIDLib.AntennaInfo(antennas);

                // Handheld readers only get a status query; the prefilter, trigger and tag-storage
                // defaults below apply to every other reader type.
                if (reader.ReaderType == READERTYPE.HANDHELD_READER)
                {
                    ((HHReader)reader).GetDeviceStatus();
                }
                else
                {
                    //Prefilter information
                    reader.Actions.DeleteAllPrefilters();

                    //Trigger Information
                    // Set the start trigger
                    reader.triggerInfo.StartTrigger.Type = RFIDLib.START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE;

                    // Set the stop trigger
                    reader.triggerInfo.StopTrigger.Type = RFIDLib.STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE;

                    // Configure tag report trigger
                    reader.triggerInfo.TagReportTrigger = 1;

                    //Trigger Event Trigger Information
                    reader.triggerInfo.EnableTagEventReport = false;
                    // Only new-tag events are reported, in moderated form, and back-to-visibility
                    // and invisible events are switched off; EnableTagEventReport above turns
                    // event reporting off as a whole.
                    reader.triggerInfo.TagEventReportInfo.ReportNewTagEvent = RFIDLib.TAG_EVENT_REPORT_TRIGGER.MODERATED;
                    reader.triggerInfo.TagEventReportInfo.ReportTagBackToVisibilityEvent =
                        RFIDLib.TAG_EVENT_REPORT_TRIGGER.NO_REPORT;
                    reader.triggerInfo.TagEventReportInfo.ReportTagInvisibleEvent =
                        RFIDLib.TAG_EVENT_REPORT_TRIGGER.NO_REPORT;

                    // The storage settings are read, changed and written back, so the other fields
                    // keep the reader's current values and only the tag cap becomes 8192.
                    RFIDLib.TagStorageSettings tagStorageSettings = reader.Config.GetTagStorageSettings();
                    tagStorageSettings.MaxTagCount = 8192;
                    reader.Config.SetTagStorageSettings(tagStorageSettings);
                }

                ReaderConnected = reader;
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Ends a reader session and does not throw: a null reader is ignored and any error is only
        /// logged.
        /// </summary>
        public void DisconnectReader(IReader reader)
        {
            if (reader == null) return;
            try
            {
                // A reader that has only the RM session open, with no reader connection, is logged
                // out; every other case goes through Disconnect.
                if (!reader.IsConnected && reader.IsRMConnected)
                    reader.Logout();
                else
                    reader.Disconnect();

                // For the two fixed USB addresses the identity fields are blanked, so that entry
                // shows no model, serial or firmware after it is disconnected.
                if (reader.IP == Globals.USB_FX_IP || reader.IP == Globals.USB_MOBILE_IP)
                {
                    reader.firmwareVersion = string.Empty;
                    reader.FriendlyName = string.Empty;
                    reader.manufacturer = string.Empty;
                    reader.manufacturerUrl = string.Empty;
                    reader.modelName = string.Empty;
                    reader.modelNumber = string.Empty;
                    reader.modelUrl = string.Empty;
                    reader.presentationUrl = string.Empty;
                    reader.SerialNumber = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Globals.Log("RFIDReaderManager.DisconnectReader Exception: " + ex.Message);
            }
        }

        #endregion

        #region Reader Discovery

        /// <summary>
        /// Turns a typed address into one reader. "usb" maps to USB_FX_IP, and text that is not an
        /// IP is resolved through DNS to its first address. A unicast probe is tried next, and if
        /// it gives no matching reader an FxReader is built directly. Returns false when DNS fails
        /// or construction throws; otherwise returns the FxReader constructor's status, forced to
        /// true for the USB address.
        /// </summary>
        public bool DoUnicastGetAndAddReader(string ipAddress, out IReader reader)
        {
            reader = null;

            string deviceIpAddress = ipAddress;
            uint portNumber = 0;
            // The comparison ignores case, so "USB" and "Usb" also select the configured USB
            // address.
            if (deviceIpAddress.Equals("usb", StringComparison.OrdinalIgnoreCase))
                deviceIpAddress = USB_FX_IP;

            IPHostEntry hostEntry = new IPHostEntry();
            IPAddress parsedIpAddress = null;
            // For a literal IP both variables hold it. For a host name, ipAddress keeps the name
            // for building the FxReader, while deviceIpAddress gets the resolved address used for
            // probing and for reader.IP.
            if (IPAddress.TryParse(deviceIpAddress, out parsedIpAddress))
                ipAddress = deviceIpAddress;
            else
            {
                try
                {
                    // Only the first address of the entry is used; an empty address list throws
                    // IndexOutOfRangeException, which is caught like a failed lookup.
                    deviceIpAddress = Dns.GetHostEntry(ipAddress).AddressList[0].ToString();
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // llrpTimeout is used only by the direct FxReader fallback; the three UDP settings
            // drive the probe.
            uint timeOutInMilliseconds = Globals.Settings.llrpTimeout;
            int udpTimeOut = Globals.Settings.udpTimeOut;
            int maxNoOfTimeOuts = Globals.Settings.maxNoOfTimeOuts;
            int udpLocalPort = Globals.Settings.udpLocalPort;
            reader = discoverSingleReader(deviceIpAddress, udpTimeOut, maxNoOfTimeOuts, udpLocalPort);
            // A probe result counts only if the reader it yields reports exactly deviceIpAddress
            // as its IP; otherwise it is replaced by the reader built below.
            if (reader != null && reader.IP == deviceIpAddress)
                return true;
            bool status;
            try
            {
                // Port 0 and an empty last string are passed here, unlike the probe paths, which
                // pass the port and Address text taken from the reply.
                reader = new FxReader(ipAddress, portNumber, timeOutInMilliseconds, true, 0, "", out status);
                reader.IP = deviceIpAddress;

                // For the USB address the result is true whatever status the constructor reported.
                if (reader != null && ipAddress == USB_FX_IP)
                    status = true;
            }
            catch (Exception)
            {
                reader = null;
                return false;
            }
            return status;
        }
        /// <summary>
        /// Sends one probe straight to a reader's address and turns a matching reply into an
        /// FxReader. Returns null when there is no reply, the XML does not load, the reply answers
        /// another probe, the Types value does not match, or any other exception occurs.
        /// </summary>
        private IReader discoverSingleReader(string readerIPAddress, int timeOut, int maxTimeOuts, int localPort)
        {
            IReader returnRdrObj;
            try
            {
                // Types restricts the probe to devices advertising the ISO 24791-3 type; the reply
                // is later checked against the rdmpdev prefix.
                string types =
                    "<wsd:Types xmlns:_0=\"http://standards.iso.org/iso/24791-3/2009/rdmp\">" +
                    "_0:ISO24791-3</wsd:Types>";
                string probeMessageFront =
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                    "<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" " +
                    "xmlns:wsa=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\" " +
                    "xmlns:wsd=\"http://schemas.xmlsoap.org/ws/2005/04/discovery\" " +
                    "xmlns:wsdp=\"http://schemas.xmlsoap.org/ws/2006/02/devprof\">" +
                    "<soap:Header><wsa:To>urn:schemas-xmlsoap-org:ws:2005:04:discovery</wsa:To>" +
                    "<wsa:Action>http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe</wsa:Action>" +
                    "<wsa:MessageID>";

                // A new GUID on each call becomes the MessageID and must come back in the reply's
                // RelatesTo, so a reply meant for another probe is rejected.
                string probeUUID = Guid.NewGuid().ToString();

                string probeMessageTail =
                    "</wsa:MessageID>" +
                    "</soap:Header>" +
                    "<soap:Body>" +
                    "<wsd:Probe>" +
                    types +
                    "</wsd:Probe>" +
                    "</soap:Body>" +
                    "</soap:Envelope>";

                string probe = probeMessageFront + probeUUID + probeMessageTail;



                string probeResponse = String.Empty;
                try
                {
                    Globals.Log("discoverSingleReader probe1: " + probe);
                    // Sent to the reader's own address rather than the multicast group, on the
                    // same port.
                    probeResponse = SendReceiveUDP(probe, readerIPAddress, DISCOVERY_MULTICAST_PORT, timeOut,
                                                          maxTimeOuts, localPort);
                    Globals.Log("discoverSingleReader probeResponse: " + (string.IsNullOrWhiteSpace(probeResponse) ? "null" : probeResponse));
                    if (probeResponse == null || probeResponse == string.Empty)
                        return null;
                }
                catch (Exception ex)
                {
                    Globals.Log("discoverSingleReader probeResponse exception: " + ex.Message);
                    return null;
                }

                // Line breaks become spaces and XML declarations are dropped because the listener
                // concatenates every datagram it receives; several declarations inside one string
                // would not load as one document.
                probeResponse = probeResponse.Replace('\n', ' ');
                probeResponse = probeResponse.Replace('\r', ' ');
                probeResponse = probeResponse.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", String.Empty);
                probeResponse = probeResponse.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", String.Empty);
                probeResponse = probeResponse.Replace("<?xml version=\"1.0\" ?>", String.Empty);

                // remove the spaces if any from tag blocks
                Regex rgx = new Regex(">\\s*<");
                probeResponse = rgx.Replace(probeResponse, "><");

                // The replies are wrapped in one root element named after a new GUID, giving a
                // single well-formed document even when several replies arrived. The leading
                // underscore is needed because a GUID can start with a digit, and an XML element
                // name may not.
                string tempUUID = Guid.NewGuid().ToString();

                string versionMsgFront =
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + "<_" + tempUUID + ">";
                string versionMsgTail = "</_" + tempUUID + ">";
                probeResponse = versionMsgFront + probeResponse + versionMsgTail;

                /* Just check that the reader whose IP we got from comes back as value response */
                XmlDocument doc = new XmlDocument();

                XmlNode action, relatesTo, address, types1, xAddrs;
                try
                {
                    // SelectSingleNode takes the first match of each element anywhere under the
                    // root, so when several replies arrived only the first one's values are
                    // checked.
                    doc.LoadXml(probeResponse);
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                    nsmgr.AddNamespace("wsd", "http://schemas.xmlsoap.org/ws/2005/04/discovery");
                    nsmgr.AddNamespace("wsa", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                    action = doc.SelectSingleNode(".//wsa:Action", nsmgr);
                    relatesTo = doc.SelectSingleNode(".//wsa:RelatesTo", nsmgr);
                    address = doc.SelectSingleNode(".//wsa:Address", nsmgr);
                    types1 = doc.SelectSingleNode(".//wsd:Types", nsmgr);
                    xAddrs = doc.SelectSingleNode(".//wsd:XAddrs", nsmgr);
                }
                catch (Exception ex)
                {
                    Globals.Log("Discover xml parse: " + ex.Message);
                    return null;
                }
                //Node attributes
                bool p1 = (action.FirstChild.Value.EndsWith("ProbeMatches", StringComparison.OrdinalIgnoreCase));
                bool p2 = (relatesTo.FirstChild.Value.Equals(probeUUID));
                bool p3 = (types1.FirstChild.Value.StartsWith("rdmpdev:ISO24791-3", StringComparison.OrdinalIgnoreCase));
                // All three tests must hold: Action ends in ProbeMatches, RelatesTo equals this
                // call's probe GUID, and Types starts with rdmpdev:ISO24791-3. A missing element
                // leaves its node null, the property access throws, and the outer catch returns
                // null.
                if (p1 && p2 && p3)
                {
                    string[] urls = xAddrs.FirstChild.Value.Split(' ');
                    string url = String.Empty;
                    foreach (string strUrl in urls)
                    {
                        if (strUrl.StartsWith("http"))
                            url = strUrl;
                    }
                    var uri = new Uri(url);
                    try
                    {
                        bool status;
                        // Host and port come from the chosen URL and the reply's wsa:Address text
                        // is the last string argument, as in GetReaders; both timeouts are 0 here.
                        returnRdrObj = new FxReader(uri.DnsSafeHost, 0, 0, true, uri.Port, address.FirstChild.Value, out status);
                    }
                    catch (Exception ex)
                    {
                        Globals.Log("Discover create richRFIDReader exception: " + ex.Message);
                        return null;
                    }
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Globals.Log("Discover general: " + ex.Message);
                return null;
            }
            return returnRdrObj;
        }
        /// <summary>
        /// Multicasts the probe to DISCOVERY_MULTICAST_ADDRESS and returns one reader per distinct
        /// IP, each marked as a standalone reader. With no reply at all, only
        /// AddUSBBackToBackReaders runs and its list is returned directly, skipping the dedup and
        /// type marking below. With replies, GetReaders builds the list and runs its own USB check.
        /// </summary>
        public IReader[] Discover(int timeOut, int maxTimeOuts, int localPort)
        {
            List<IReader> discoveredReaderList = new List<IReader>();
            try
            {
                string types =
                    "<wsd:Types xmlns:_0=\"http://standards.iso.org/iso/24791-3/2009/rdmp\">" +
                    "_0:ISO24791-3</wsd:Types>";
                string probeMessageFront =
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                    "<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" " +
                    "xmlns:wsa=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\" " +
                    "xmlns:wsd=\"http://schemas.xmlsoap.org/ws/2005/04/discovery\" " +
                    "xmlns:wsdp=\"http://schemas.xmlsoap.org/ws/2006/02/devprof\">" +
                    "<soap:Header><wsa:To>urn:schemas-xmlsoap-org:ws:2005:04:discovery</wsa:To>" +
                    "<wsa:Action>http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe</wsa:Action>" +
                    "<wsa:MessageID>";
                Guid probeUUIDTemp = Guid.NewGuid();
                string probeUUID = probeUUIDTemp.ToString();

                string probeMessageTail =
                    "</wsa:MessageID>" +
                    "</soap:Header>" +
                    "<soap:Body>" +
                    "<wsd:Probe>" +
                    types +
                    "</wsd:Probe>" +
                    "</soap:Body>" +
                    "</soap:Envelope>";

                string probe = probeMessageFront + probeUUID + probeMessageTail;

                string probeResponse = string.Empty;
                try
                {
                    Globals.Log("discoverMultipleReader probe1:" + probe);
                    // Every qualifying local interface sends to the group, and the listener
                    // gathers replies from all readers until the timeout rule in
                    // startUDPListenerCallback ends it.
                    probeResponse = SendReceiveUDP(probe, DISCOVERY_MULTICAST_ADDRESS, DISCOVERY_MULTICAST_PORT, timeOut,
                                                          maxTimeOuts, localPort);
                    Globals.Log("discoverMultipleReader probeResponse:" + (string.IsNullOrWhiteSpace(probeResponse) ? "null" : probeResponse));
                    if (probeResponse == null || probeResponse == string.Empty)
                    {
                        AddUSBBackToBackReaders(discoveredReaderList);
                        return (discoveredReaderList != null && discoveredReaderList.Any()) ? discoveredReaderList.ToArray() : new FxReader[] { };
                    }
                }
                catch (Exception ex)
                {
                    // A failure while sending or listening returns an empty array and skips the
                    // USB check.
                    Globals.Log("Discover probeResponse exception: " + ex.Message);
                    return new FxReader[] { };
                }

                // Same normalization and GUID-rooted wrapping as discoverSingleReader, needed
                // because replies from many readers arrive as one concatenated string.
                probeResponse = probeResponse.Replace("\n", "");
                probeResponse = probeResponse.Replace("\r", "");
                probeResponse = probeResponse.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", string.Empty);
                probeResponse = probeResponse.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", string.Empty);
                probeResponse = probeResponse.Replace("<?xml version=\"1.0\" ?>", string.Empty);

                // remove the spaces if any from tag blocks
                Regex rgx = new Regex(">\\s*<");
                probeResponse = rgx.Replace(probeResponse, "><");

                Guid tempUUIDobj = Guid.NewGuid();
                string tempUUID = tempUUIDobj.ToString();

                string versionMsgFront =
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + "<_" + tempUUID + ">";
                string versionMsgTail = "</_" + tempUUID + ">";
                probeResponse = versionMsgFront + probeResponse + versionMsgTail;

                XmlDocument doc = new XmlDocument();
                XmlNodeList action, relatesTo, address, types1, xAddrs;

                try
                {
                    doc.LoadXml(probeResponse);
                    // GetElementsByTagName returns all matches in document order, and GetReaders
                    // pairs the lists by index, taking the i-th entry of each as coming from the
                    // i-th reply.
                    action = doc.GetElementsByTagName("Action", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                    relatesTo = doc.GetElementsByTagName("RelatesTo", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                    address = doc.GetElementsByTagName("Address", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                    types1 = doc.GetElementsByTagName("Types", "http://schemas.xmlsoap.org/ws/2005/04/discovery");
                    xAddrs = doc.GetElementsByTagName("XAddrs", "http://schemas.xmlsoap.org/ws/2005/04/discovery");
                }
                catch (Exception ex)
                {
                    Globals.Log("Discover xml parse exception: " + ex.Message);
                    return new FxReader[] { };
                }

                GetReaders(action, relatesTo, address, types1, xAddrs, discoveredReaderList, probeUUID);
            }
            catch (Exception ex)
            {
                // A failure here, including an exception from the USB connect attempt in
                // GetReaders, is only logged; whatever is already in the list still goes through
                // the dedup below.
                Globals.Log("Discover general exception: " + ex.Message);
            }
            List<IReader> uniqueReadersList = new List<IReader>();
            // Null entries are dropped and readers are grouped by IP with the first of each kept,
            // so two replies naming one IP give one entry; every survivor is marked as a
            // standalone reader.
            foreach (IReader reader in discoveredReaderList.Where(p => (p != null)).GroupBy(p=>p.IP).Select(g=>g.First()).ToList())
            {
                if (uniqueReadersList.Find(x => x.IP == reader.IP) == null)
                {
                    reader.ReaderType = READERTYPE.STANDALONE_READER;
                    uniqueReadersList.Add(reader);
                }
            }
            return uniqueReadersList.ToArray();
        }

        /// <summary>
        /// Builds handheld reader entries from the library's reader list, matching each to a
        /// discovered scanner by serial number, and adds HID keyboard scanners as reader entries
        /// too. Returns null exactly when FillRFIDReadersItems gives null or an empty list. In that
        /// case scanners are never enumerated either, so the HID keyboard pass adds nothing.
        /// </summary>
        public IReader[] DiscoverHH()
        {
            IsHHDiscoveryInProgress = true;
            Globals.Log("DiscoverHH:----Started");
            lock (_lock)
            {
                List<IReader> rfidHandheldReaders = null;
                ScannerDevice[] scannerDevice = null;
                int index = 0;

                var rfidReaderItemInfoArray = FillRFIDReadersItems();

                if (rfidReaderItemInfoArray != null && rfidReaderItemInfoArray.Count > 0)
                {

                    scannerDevice = DiscoverScanner();

                    //Scanner BT COM POrt setup
                    foreach (var item in rfidReaderItemInfoArray.Where((ee) => ee.CommunicationMode == ReaderCommunicationMode.BLUETOOTH))
                    {
                        // The serial number is the friendly name's text after its last underscore,
                        // so "Name_12345" gives "12345"; a name without an underscore is used
                        // whole because LastIndexOf returns -1.
                        var serialNum = item.FriendlyName.Substring(item.FriendlyName.LastIndexOf("_") + 1);
                        item.SerialNum = serialNum;

                        // COM0 is what GetSSIPortNumber returns when it finds nothing, and such
                        // readers get no entry in the port map.
                        var btPortNum = GetSSIPortNumber(item.BluetoothAddress);
                        if (btPortNum != "COM0")
                        {
                            try
                            {
                                // The shared map goes from COM port to serial number. Old ports
                                // recorded for the same serial are removed first, so each serial
                                // keeps only its latest port.
                                if (ScannerDiscovery.BTScannersPort.ContainsValue(serialNum))
                                {
                                    foreach (var kpv in ScannerDiscovery.BTScannersPort.Where(kvp => kvp.Value == serialNum).ToList())
                                        ScannerDiscovery.BTScannersPort.Remove(kpv.Key);
                                    ScannerDiscovery.BTScannersPort.Add(btPortNum, serialNum);
                                }
                                else
                                    ScannerDiscovery.BTScannersPort.Add(btPortNum, serialNum);
                            }
                            catch
                            {
                                // If the add throws, it is tried once more only when no entry
                                // holds this serial.
                                if (!ScannerDiscovery.BTScannersPort.ContainsValue(serialNum))
                                    ScannerDiscovery.BTScannersPort.Add(btPortNum, serialNum);
                            }
                        }
                    }

                    rfidHandheldReaders = new List<IReader>();
                    foreach (var item in rfidReaderItemInfoArray)
                    {
                        // The same name filter as in FillRFIDReadersItems is applied again here.
                        if (!item.FriendlyName.Contains("RFD85"))
                        {
                            // The reader's scanner part: the scanner whose serial number ends its friendly name.
                            ScannerDevice device = scannerDevice?.FirstOrDefault(d => d.SerialNumber == item.FriendlyName.Substring(item.FriendlyName.LastIndexOf("_") + 1));

                            try
                            {
                                //Create readers
                                var handheldReader = new HHReader(item.Reader);

                                // For handheld readers IP holds the COM port text, so IP-based
                                // lookups such as the duplicate check in ConnectReader compare
                                // ports.
                                handheldReader.IP = item.ComPortNumber;
                                // Without a matched scanner, model, firmware and date fall back to
                                // placeholder text and Scanner stays null.
                                handheldReader.Model = device == null ? " " : device.FriendlyName;
                                handheldReader.modelName = item.FriendlyName;
                                handheldReader.firmwareVersion = device == null ? "" : device.firmwareVersion;
                                handheldReader.ReaderName = item.FriendlyName;
                                handheldReader.ReaderType = Common.Model.READERTYPE.HANDHELD_READER;
                                handheldReader.HostName = item.FriendlyName;
                                handheldReader.CommunicationMode = item.CommunicationMode;
                                handheldReader.MfgDate = device == null ? "" : device.MfgDate;
                                if (device != null)
                                {
                                    handheldReader.Scanner = device;
                                    // The communication mode's enum name, from the "F" format, is
                                    // written to the scanner object, which the reader and the
                                    // scanner array share.
                                    device.CommMode = handheldReader.Scanner.CommMode = item.CommunicationMode.ToString("F");
                                }
                                else
                                    handheldReader.Scanner = null;
                                rfidHandheldReaders.Add(handheldReader);
                                index++;

                            }
                            catch (Exception ex)
                            {
                                // A reader that fails is logged and skipped, and the remaining
                                // readers are still built.
                                Globals.Log("DiscoverHH: Error while discovering HH readers: " + ex.Message);
                            }
                        }
                    }
                }
                if (scannerDevice != null && scannerDevice.Length != 0)
                {
                    if (rfidHandheldReaders == null)
                        rfidHandheldReaders = new List<IReader>();

                    foreach (var device in scannerDevice)
                    {
                        // Scanners on the USB HID keyboard interface get a reader entry of their
                        // own, with placeholder fields and names built from the serial; serial ABC
                        // gives ReaderName "RFD-HIDKB-ABC".
                        if (device.ComInterface == "USBHIDKB")
                        {
                            var handheldReader = new HHReader();

                            handheldReader.IP = "-";
                            handheldReader.Model = device.modelName;
                            handheldReader.modelName = "-";
                            handheldReader.firmwareVersion = "-";
                            handheldReader.ReaderName = "RFD-HIDKB-" + device.SerialNumber;
                            handheldReader.ReaderType = Common.Model.READERTYPE.HANDHELD_READER;
                            handheldReader.HostName = "RFD-HIDKey_" + device.SerialNumber;
                            handheldReader.CommunicationMode = ReaderCommunicationMode.USBHIDKB;
                            handheldReader.MfgDate = "-";
                            handheldReader.Scanner = device;
                            rfidHandheldReaders.Add(handheldReader);
                        }
                    }
                }
                // Gives null, not an empty array, when the library listed no readers.
                return rfidHandheldReaders != null ? rfidHandheldReaders.ToArray() : null;
            }
        }
        /// <summary>
        /// Finds the COM port of the SSI serial service on a paired Bluetooth device, or returns
        /// "COM0" when none matches. Serial port devices come from WMI, and each one's Bluetooth
        /// address is read from its PnP device ID. The service name stored in the registry under
        /// the Bluetooth port driver's key for that address decides whether the port is the
        /// scanner's.
        /// </summary>
        private string GetSSIPortNumber(string bluetoothAddress)
        {
            string portNumber = "COM0";
            Regex rbtComPort = new Regex("(COM\\d+)");
            // Only working devices, those with ConfigManagerErrorCode 0, whose caption starts with
            // Standard Serial are considered.
            ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0 AND Caption Like \"Standard Serial%\"");

            // The results are copied to a list before the searcher is disposed, so the loop below
            // does not depend on the searcher.
            List<ManagementObject> serialPorts = searcher.Get().Cast<ManagementObject>().ToList();
            searcher.Dispose();
            foreach (ManagementObject device in serialPorts)
            {
                string id = device["PNPDeviceID"].ToString();
                string address = GetBluetoothAddressFromDevicePath(id);
                // The address is parsed as hex. A device ID that is not Bluetooth yields "0",
                // which parses to 0 and is skipped by the check below. The comparison itself is
                // between raw strings, so the caller's address must match the ID's text exactly,
                // case included.
                var address2 = long.Parse(address, System.Globalization.NumberStyles.HexNumber);

                if (address2 != long.MinValue && address2 != 0 && bluetoothAddress == address)
                {
                    // The registry key name is the address as 12 lowercase hex digits, zero
                    // padded, so 0x1122AABBCC becomes 001122aabbcc.
                    RegistryKey deviceKeys = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\BTHPORT\\Parameters\\Devices\\" + address2.ToString("x12"));
                    if (deviceKeys != null)
                    {
                        foreach (var subKeyName in deviceKeys.GetSubKeyNames().Where(o => o.StartsWith("ServicesFor")).ToList())
                        {
                            RegistryKey servicesForKey = deviceKeys.OpenSubKey(subKeyName);
                            // The service GUID is the text from the first { to the first } of the
                            // device ID, braces included, and the instance key name is the text
                            // after the ID's last underscore.
                            var GUIDPos = id.IndexOf("{");
                            string serialPortServiceGuid = id.Substring(GUIDPos, id.IndexOf("}") - GUIDPos + 1);
                            RegistryKey serialPortServicesForKey = servicesForKey.OpenSubKey(serialPortServiceGuid);
                            if (serialPortServicesForKey == null)
                                continue;

                            string instanceID = id.Substring(id.LastIndexOf("_") + 1);
                            RegistryKey instanceKey = serialPortServicesForKey.OpenSubKey(instanceID);
                            if (instanceKey == null)
                                continue;
                            var val = instanceKey.GetValue("PriLangServiceName");
                            if (val != null)
                            {
                                // The service name is stored as bytes; it is decoded as UTF-8 and
                                // its NUL characters are removed before the prefix test or the
                                // case-insensitive SSI test.
                                byte[] bytes = val as byte[];
                                string decriptedVal = Encoding.UTF8.GetString(bytes).Replace("\0", string.Empty).Trim();
                                if (decriptedVal.StartsWith(serviceDescription) || decriptedVal.ToUpper().IndexOf("SSI") > -1)
                                {
                                    string portName = device["Name"].ToString();
                                    // The port is taken from the device's display name, so a name
                                    // ending in "(COM7)" gives "COM7".
                                    Match matchRegex = rbtComPort.Match(portName);
                                    if (matchRegex.Success)
                                    {
                                        portNumber = matchRegex.Groups[1].ToString();
                                        break;
                                    }
                                }
                            }
                        }
                        // The inner break only leaves the subkey loop; this break stops the device
                        // scan once a port has been found.
                        if (portNumber != "COM0") break;
                    }
                }
            }
            return portNumber;
        }
        /// <summary>
        /// For a BTHENUM path, returns the text between the last &amp; and the last underscore:
        /// "BTHENUM\{guid}_X&amp;0\8&amp;1F&amp;0&amp;001122AABBCC_C00000000" gives "001122AABBCC".
        /// Any other path gives "0", which GetSSIPortNumber treats as no address.
        /// </summary>
        private string GetBluetoothAddressFromDevicePath(string path)
        {
            if (path.StartsWith("BTHENUM"))
            {
                int index1 = path.LastIndexOf('&');
                int index2 = path.LastIndexOf('_');

                return path.Substring(index1 + 1, index2 - index1 - 1);
            }
            return "0";
        }

        /// <summary>
        /// Asks the library for connected readers, skips names with the filtered prefix, wraps each
        /// remaining reader in an RFIDReaderItemInfo and sorts the result. Returns null when the
        /// library list is empty or when any step throws; a null list throws at OrderBy and is
        /// caught.
        /// </summary>
        private List<RFIDReaderItemInfo> FillRFIDReadersItems()
        {
            Globals.Log("DiscoverHH-FillRFIDReadersItems:----Started");
            List<RFIDReaderItemInfo> rfidReaderItemInfos = null;
            try
            {
                var rfidReaderInfoList = RFIDLibraryUtility.InitReaderList();

                if (rfidReaderInfoList != null && rfidReaderInfoList.Count > 0)
                    rfidReaderItemInfos = new List<RFIDReaderItemInfo>();
                foreach (var readerInfo in rfidReaderInfoList.OrderBy(o => o.FriendlyName))
                {
                    if (!readerInfo.FriendlyName.Contains("RFD85")) //Skip RADD Readers
                    {
                        RFIDReaderItemInfo rfidReaderItemInfo = CreateReaderInfoItem(readerInfo);
                        rfidReaderItemInfos.Add(rfidReaderItemInfo);
                    }
                }
                // Items are sorted by friendly name first and then, stably, by communication mode
                // with the highest enum value first, so names stay in order within each mode.
                if (rfidReaderItemInfos != null && rfidReaderItemInfos.Count > 1)
                    rfidReaderItemInfos = rfidReaderItemInfos.OrderByDescending(o => o.CommunicationMode).ToList();
                return rfidReaderItemInfos;
            }
            catch (Exception ex)
            {
                Globals.Log("FillRFIDReadersItems: Error while discovering HH readers: " + ex.Message);
            }
            // Reached only after an exception, because the normal path returns above.
            Globals.Log("DiscoverHH-FillRFIDReadersItems:----Ended");
            return rfidReaderItemInfos;
        }

        /// <summary>
        /// Creates the library reader for one entry and pairs it with the entry's connection
        /// details; FriendlyName comes from the created reader, not from readerInfo.
        /// </summary>
        private RFIDReaderItemInfo CreateReaderInfoItem(IRfidReaderInfo readerInfo)
        {
            var rfidReader = RFIDLibraryUtility.CreateReader(readerInfo);
            var rfidReaderInfo = new RFIDReaderItemInfo()
            {
                BluetoothAddress = readerInfo.BluetoothAddress,
                ComPortNumber = readerInfo.ComPortNumber,
                FriendlyName = rfidReader.FriendlyName,
                CommunicationMode = readerInfo.CommunicationMode,
                Status = readerInfo.Status,
                Reader = rfidReader
            };
            return rfidReaderInfo;
        }
        /// <summary>
        /// Converts the scanners found by ScannerDiscovery into ScannerDevice records. It never
        /// returns null, and a failure on one scanner only drops that scanner.
        /// </summary>
        public ScannerDevice[] DiscoverScanner()
        {
            Globals.Log("DiscoverHH-DiscoverScanner:----Started");
            List<ScannerDevice> scanObj = new List<ScannerDevice>();
            try
            {
                Scanner[] scObj = ScannerDiscovery.DiscoveredScanners();

                if (scObj != null && scObj.Length != 0)
                {
                    scanObj = new List<ScannerDevice>();

                    foreach (var device in scObj)
                    {
                        try
                        {
                            ScannerDevice scannerD = new ScannerDevice();
                            // HID keyboard scanners expose only a GUID, which with every X removed
                            // fills the model name, serial and model number.
                            if (device.SCANNERTYPE == "USBHIDKB")
                            {
                                scannerD.Port = "0";
                                scannerD.Model = "";
                                scannerD.modelName = device.GUID.Replace("X", "");
                                scannerD.SerialNumber = device.GUID.Replace("X", "");
                                scannerD.modelNumber = device.GUID.Replace("X", "");
                                scannerD.ReaderName = "";
                                scannerD.ScannerID = device.SCANNERID;
                                scannerD.firmwareVersion = "";
                                scannerD.MfgDate = "";
                                scannerD.ComInterface = device.SCANNERTYPE;

                            }
                            else
                            {
                                scannerD.Port = device.PORT;
                                scannerD.Model = device.MODELNO.Trim();
                                // The model name joins the model text before its first hyphen with
                                // the serial, so model "AB12-X" and serial "S9" give "AB12S9". A
                                // model with no hyphen makes Substring throw, and the catch below
                                // skips that scanner.
                                scannerD.modelName = string.IsNullOrEmpty(device.MODELNO) ? "" : string.Concat(device.MODELNO.Substring(0, device.MODELNO.IndexOf("-")), device.SERIALNO).Trim();
                                scannerD.SerialNumber = string.IsNullOrEmpty(device.SERIALNO) ? "" : device.SERIALNO.Trim();
                                scannerD.modelNumber = string.IsNullOrEmpty(device.MODELNO) ? "" : device.MODELNO.Trim();
                                scannerD.ReaderName = device.MODELNO.Trim();
                                scannerD.ScannerID = device.SCANNERID;
                                scannerD.ReaderID = device.SCANNERID;
                                scannerD.firmwareVersion = string.IsNullOrEmpty(device.SCANNERFIRMWARE) ? "" : device.SCANNERFIRMWARE;
                                scannerD.MfgDate = string.IsNullOrEmpty(device.SCANNERMNFDATE) ? "" : device.SCANNERMNFDATE;
                                scannerD.ComInterface = device.SCANNERTYPE;
                            }

                            scanObj.Add(scannerD);

                        }
                        catch (Exception ex)
                        {
                            Globals.Log(string.Concat("Scanner discovery failed: ", ex.Message));
                        }
                    }

                }
            }
            catch { }

            // An error from the discovery call itself is swallowed above, and the scanners
            // gathered so far are returned.
            Globals.Log("DiscoverHH-DiscoverScanner:----Ended");
            return scanObj.ToArray();
        }
        /// <summary>
        /// Builds a reader for every COM port the library reports at BAUDRATE. The array is sized
        /// to the port count and filled from the front, so ports that fail leave null slots at its
        /// end. Returns null when no port is reported.
        /// </summary>
        public FxReader[] DiscoverPixie()
        {
            FxReader[] thyRfidReadersArray = null;
            List<string> ports = RFIDLib.RFIDReader.GetAvailableCOMPorts(BAUDRATE);

            int index = 0;

            if (ports != null && ports.Count > 0)
            {
                thyRfidReadersArray = new FxReader[ports.Count];
                foreach (string item in ports)
                {
                    try
                    {
                        string port = item;
                        int tempPort = 0;
                        Regex r = new Regex(@"\d+");
                        // The digits in the port name appear only in the log line; a name with no
                        // digits makes Convert throw on the empty match, and that port is skipped.
                        tempPort = Convert.ToInt32(r.Match(port).Value);
                        string readerType = "Pixie";
                        Globals.Log("Get reader Pixie " + port + ":"
                                               + tempPort.ToString() + "/" + readerType);
                        thyRfidReadersArray[index] = new FxReader(port, (RFIDLib.SUPPORTED_BAUDRATE)BAUDRATE);
                        thyRfidReadersArray[index].Model = "RE40";
                        thyRfidReadersArray[index].SerialNumber = "";
                        thyRfidReadersArray[index].ReaderName = "RE40 " + port.Trim().ToUpper();
                        thyRfidReadersArray[index].ReaderType = Common.Model.READERTYPE.PIXIE_READER;
                        index++;
                    }
                    catch (Exception ex)
                    {
                        Globals.Log("GetReaders exception: " + ex.Message);
                    }
                }

            }
            return thyRfidReadersArray;
        }
        //IP address and discovery
        private string SendReceiveUDP(string msg, string ipAddress, int port, int timeOut, int maxTimeOuts,
                                     int localPort)
        {
            UDPListenerParams udpListenerParam = new UDPListenerParams();
            udpListenerParam.timeOut = timeOut;
            udpListenerParam.maxTimeOuts = maxTimeOuts;
            udpListenerParam.localPort = localPort;

            Byte[] sendBytes = new ASCIIEncoding().GetBytes(msg);

            ArrayList localIPArrayList = new ArrayList();
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if ((networkInterface.OperationalStatus == OperationalStatus.Up) &&
                    (networkInterface.SupportsMulticast) &&
                    (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    UnicastIPAddressInformationCollection unicastAddresses = networkInterface.GetIPProperties().UnicastAddresses;
                    foreach (IPAddressInformation unicastAddress in unicastAddresses)
                    {
                        // Only IPv6 is excluded, so every other address family on a qualifying
                        // interface is used as a send source.
                        if (unicastAddress.Address.AddressFamily != AddressFamily.InterNetworkV6)
                        {
                            Globals.Log("localIPArrayList: " + unicastAddress.Address.ToString());
                            localIPArrayList.Add(unicastAddress.Address);
                        }
                    }
                }
            }


            if (localIPArrayList.Count <= 0)
                return string.Empty;

            // The listener is queued before any send; its timeouts count toward the stop limit
            // only after udpListeningStart is set below.
            ThreadPool.QueueUserWorkItem(startUDPListenerCallback, udpListenerParam);

            foreach (IPAddress localIPAddress in localIPArrayList)
            {
                try
                {
                    // Each sender binds to its local address and localPort, the port the listener
                    // receives on; a failure on one interface is logged and the other interfaces
                    // still send.
                    UdpClient udpClient = new UdpClient(new IPEndPoint(localIPAddress, localPort));
                    Globals.Log("Udp send: " + ipAddress + " " + msg);
                    udpClient.Connect(ipAddress, port);
                    udpClient.Send(sendBytes, sendBytes.Length);
                    udpClient.Close();
                }
                catch (Exception ex)
                {
                    Globals.Log("Udp send exception: " + ipAddress + " " + ex.Message);
                    continue;
                }
            }

            // From this point each receive timeout counts toward maxTimeOuts.
            udpListenerParam.udpListeningStart = true;

            // This wait has no upper time bound and ends only when the listener sets the flag,
            // which every exit path of startUDPListenerCallback does.
            do
            {
                System.Threading.Thread.Sleep(200);
            } while (!udpListenerParam.udpListeningDone);

            return udpListenerParam.response;
        }
        /// <summary>
        /// Receives datagrams on localPort and appends each one, decoded as ASCII, to the shared
        /// response. The receive timeout is timeOut ms, or 500 when timeOut is zero or less.
        /// Listening ends after maxTimeOuts consecutive timeouts counted after the sends, and any
        /// datagram resets the count; timeOut 1000 with maxTimeOuts 3 ends about three seconds
        /// after the last reply. A socket error other than a timeout, or any other exception,
        /// clears response to empty and sets udpListeningDone.
        /// </summary>
        private void startUDPListenerCallback(object param)
        {
            UDPListenerParams udpListenerParam = (UDPListenerParams)param;

            ASCIIEncoding Encoding = new ASCIIEncoding();

            //receive bytes
            UdpClient udpClient;
            IPEndPoint anyIP;
            Byte[] recBytes;

            int timeOutCounter = 0;
            try
            {
                udpClient = new UdpClient(udpListenerParam.localPort);
                udpClient.Client.ReceiveTimeout = (udpListenerParam.timeOut <= 0 ? 500 : udpListenerParam.timeOut);

                do
                {
                    anyIP = new IPEndPoint(IPAddress.Any, 0);
                    try
                    {
                        recBytes = udpClient.Receive(ref anyIP);
                    }
                    catch (SocketException se)
                    {
                        // Timeouts that occur before the sends finish are not counted, so a slow
                        // send cannot use up the limit.
                        if (se.SocketErrorCode == SocketError.TimedOut)
                        {
                            if (udpListenerParam.udpListeningStart)
                                timeOutCounter++;
                            // continue in a do-while jumps to the loop condition, so with
                            // maxTimeOuts at 0 or below the loop ends after the first receive or
                            // timeout.
                            continue;
                        }
                        else
                        {
                            udpListenerParam.response = string.Empty;
                            udpListenerParam.udpListeningDone = true;
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Globals.Log("startUDPListenerCallback Exception: " + ex.Message);
                        udpListenerParam.response = string.Empty;
                        udpListenerParam.udpListeningDone = true;
                        return;
                    }

                    if (timeOutCounter > 0)
                        timeOutCounter = 0;

                    // Replies are appended with no separator, which is why the callers strip XML
                    // declarations and wrap the text in one root element.
                    String receivedMessage = Encoding.GetString(recBytes, 0, recBytes.Length);
                    udpListenerParam.response += receivedMessage;
                } while (timeOutCounter < udpListenerParam.maxTimeOuts);

                udpListenerParam.udpListeningDone = true;

                udpClient.Close();
            }
            catch (Exception ex)
            {
                Globals.Log("startUDPListenerCallback exception: " + ex.Message);
                udpListenerParam.response = string.Empty;
                udpListenerParam.udpListeningDone = true;
            }
        }
        /// <summary>
        /// Turns the probe replies into FxReader entries by pairing the i-th Action, RelatesTo,
        /// Address, Types and XAddrs elements. It then adds the reader at USB_FX_IP when both USB
        /// addresses answer a ping. A reply counts only when its action ends in ProbeMatches, its
        /// RelatesTo holds this probe's GUID and its Types value starts with rdmpdev:ISO24791-3.
        /// </summary>
        private void GetReaders(XmlNodeList actionNodeList, XmlNodeList relatesToNodeList,
                                     XmlNodeList addressNodeList, XmlNodeList typesNodeList,
                                     XmlNodeList xaddrsNodeList, List<IReader> discoveredReaderList,
                                      string probeUUID)
        {

            // The list is emptied first, so afterwards it holds only readers found by this call.
            discoveredReaderList.Clear();

            for (int i = 0; i < actionNodeList.Count; i++)
            {
                //Node attributes
                bool p1 = (actionNodeList[i].FirstChild.Value.EndsWith("ProbeMatches", StringComparison.OrdinalIgnoreCase));
                bool p2 = (relatesToNodeList[i].FirstChild.Value.Equals(probeUUID));
                // Replies beyond the number of Types elements are skipped rather than indexed past
                // the end of that list.
                if (i < typesNodeList.Count)
                {
                    if (typesNodeList[i].FirstChild.Value != null)
                    {
                        bool p3 = (typesNodeList[i].FirstChild.Value.StartsWith("rdmpdev:ISO24791-3", StringComparison.OrdinalIgnoreCase));
                        if (p1 && p2 && p3)
                        {
                            string[] urls = xaddrsNodeList[i].FirstChild.Value.Split(' ');
                            string url = String.Empty;
                            foreach (string strUrl in urls)
                            {
                                if (strUrl.StartsWith("http"))
                                    url = strUrl;
                            }
                            // Same rule as in discoverSingleReader: the last URL starting with
                            // http is used.
                            var uri = new Uri(url);
                            bool add = true;
                            // A reader whose HostName or IP already equals this URL's host is not
                            // added twice; readers with a null HostName are passed over in this
                            // check.
                            foreach (IReader reader in discoveredReaderList)
                            {
                                if (reader != null && reader.HostName != null)
                                {
                                    if (reader.HostName.Equals(uri.DnsSafeHost) || reader.IP.Equals(uri.DnsSafeHost))
                                    {
                                        add = false;
                                        break;
                                    }
                                }
                            }
                            if (add)
                            {
                                bool status = false;
                                IReader reader1 = null;
                                try
                                {
                                    var hostName = uri.DnsSafeHost;
                                    var port = uri.Port;
                                    var readerType = addressNodeList[i].FirstChild.Value;
                                    Globals.Log("Get reader " + hostName + ":"
                                                           + port.ToString() + "/" + readerType);
                                    // Both timeouts are 0, and the reply's port and Address text
                                    // go to the constructor; if it throws, that reply is logged
                                    // and skipped.
                                    reader1 = new FxReader(hostName, 0, 0, true, port, readerType,
                                                    out status);
                                }
                                catch (Exception ex)
                                {
                                    Globals.Log("GetReaders exception: " + ex.Message);
                                    continue;
                                }
                                discoveredReaderList.Add(reader1);
                            }
                        }
                    }
                }
            }

            // The USB reader is tried only when both USB_FX_IP and USB_FX_HOST_IP answer a ping.
            // If USB_FX_IP is already in Globals.ConnectedReaders, ConnectReader throws and the
            // exception leaves GetReaders, ending in the catch in Discover.
            if (Ping(USB_FX_IP) && (Ping(USB_FX_HOST_IP)))
            {
                IReader usbreader = new FxReader(USB_FX_IP, USB_FX_IP);
                bool isRFIDDevice = true;
                bool connected = ConnectReader(usbreader, ref isRFIDDevice);
                if (connected)
                {
                    // A new FxReader, not the probe connection, goes into the list, with identity
                    // copied from the connected reader and firmware read from its capabilities.
                    FxReader usbReader = new FxReader(USB_FX_IP, USB_FX_IP);
                    usbReader.IP = usbreader.IP;
                    usbReader.discoverHostName = usbreader.IP;
                    usbReader.FriendlyName = usbreader.IP;
                    usbReader.ReaderName = usbreader.IP;
                    usbReader.modelNumber = usbreader.modelName;
                    usbReader.SerialNumber = usbreader.SerialNumber;
                    usbReader.ReaderID = usbreader.ReaderID;
                    usbReader.firmwareVersion = usbreader.ReaderCapabilities.FirwareVersion;
                    discoveredReaderList.Add((FxReader)usbReader);

                    // The tool's existing connection at this IP, if any, and the probe connection
                    // are then both disconnected; DisconnectReader ignores null.
                    var rfExistingReader = Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == usbreader.IP.Trim());
                    DisconnectReader(rfExistingReader);
                    DisconnectReader(usbreader);
                }
                if (!connected)
                {
                    // Without a connection, the entry is still added when the reader's last error
                    // text is the parameter-error result's name and the reader's web page answers
                    // over https or http.
                    if (usbreader.LastErrorMessage == RFIDLib.RFIDResults.RFID_API_PARAM_ERROR.ToString())
                    {
                        var vRes1 = CheckForFXReader("https://" + USB_FX_IP + "/readerindex.html");
                        var vRes2 = CheckForFXReader("http://" + USB_FX_IP + "/readerindex.html");
                        if (vRes1 || vRes2)
                        {
                            FxReader usbReader = new FxReader(USB_FX_IP, USB_FX_IP);
                            usbReader.IP = usbreader.IP;
                            usbReader.discoverHostName = usbreader.IP;
                            usbReader.FriendlyName = usbreader.IP;
                            usbReader.ReaderName = usbreader.IP;
                            usbReader.modelNumber = usbreader.modelName == "" ? "--" : usbreader.modelName;
                            usbReader.SerialNumber = usbreader.SerialNumber;
                            usbReader.firmwareVersion = usbreader.modelName;
                            discoveredReaderList.Add((FxReader)usbReader);

                            var rfExistingReader = Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == usbreader.IP.Trim());
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds an entry for a reader at USB_FX_IP when Discover got no probe reply, based on a
        /// ping to that address alone. A successful connect or a parameter-error result adds the
        /// entry with details from the probe connection; otherwise the web page check decides.
        /// Exceptions, including any thrown by ConnectReader, skip the entry and are only logged.
        /// </summary>
        private void AddUSBBackToBackReaders(List<IReader> discoveredReaderList)
        {
            try
            {
                if (Ping(USB_FX_IP))
                {
                    IReader usbreader = new FxReader(USB_FX_IP, USB_FX_IP);
                    bool isRFIDDevice = true;
                    bool connected = ConnectReader(usbreader, ref isRFIDDevice);
                    // Unlike GetReaders, this branch tests LastRFIDResult rather than
                    // LastErrorMessage.
                    if (connected || usbreader.LastRFIDResult == RFIDLib.RFIDResults.RFID_API_PARAM_ERROR)//Modified for USB reader Discovery (USB Readers are accessible over IP address 169.254.10.1)
                    {
                        FxReader usbReader = new FxReader(USB_FX_IP, USB_FX_IP);
                        usbReader.IP = usbreader.IP;
                        usbReader.discoverHostName = usbreader.IP;
                        usbReader.FriendlyName = usbreader.IP;
                        usbReader.ReaderName = usbreader.IP;
                        usbReader.modelNumber = usbreader.modelName;
                        usbReader.SerialNumber = usbreader.SerialNumber;
                        usbReader.ReaderID = usbreader.ReaderID;
                        // Capabilities are read only when there is a live connection.
                        if(connected)
                            usbReader.firmwareVersion = usbreader.ReaderCapabilities.FirwareVersion;
                        discoveredReaderList.Add((FxReader)usbReader);

                        var rfExistingReader = Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == usbreader.IP.Trim());
                        if (rfExistingReader != null)
                            DisconnectReader(rfExistingReader);
                        DisconnectReader(usbreader);
                    }
                    else if (CheckForFXReader("https://" + USB_FX_IP + "/readerindex.html") ||
                        CheckForFXReader("http://" + USB_FX_IP + "/readerindex.html")) 
                    {
                        FxReader usbReader = new FxReader(USB_FX_IP, USB_FX_IP);
                        usbReader.IP = usbreader.IP;
                        usbReader.discoverHostName = usbreader.IP;
                        usbReader.FriendlyName = usbreader.IP;
                        usbReader.ReaderName = usbreader.IP;
                        usbReader.modelNumber = "--";
                        usbReader.SerialNumber = usbreader.SerialNumber;
                        usbReader.ReaderID = usbreader.ReaderID;
                        discoveredReaderList.Add((FxReader)usbReader);
                        // Set after Add, but the list holds this same object, so the listed entry
                        // shows "-".
                        usbReader.firmwareVersion = "-";
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.Log("AddUSBBackToBackReaders exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Requests the page at URL and returns true only when its body contains the marker text.
        /// Any failure, such as no response or an HTTP error status, makes GetResponse throw and
        /// the method return false. The certificate callback returns true, so an HTTPS request is
        /// not rejected over certificate errors.
        /// </summary>
        private bool CheckForFXReader(string URL)
        {
            bool FXReader = false;
            try
            {
                string readerInfoData;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
                request.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => true;
                WebResponse response = request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                readerInfoData = "";
                readerInfoData = reader.ReadToEnd();
                if ((readerInfoData != null) && (readerInfoData.Length > 0) && (readerInfoData != ""))
                {
                    if (readerInfoData.Contains("Zebra RFID Reader"))
                    {
                        FXReader = true;
                    }
                    else
                    {
                        FXReader = false;
                    }
                }
                responseStream.Close();
                response.Close();
            }
            catch { }
            return FXReader;
        }

        /// <summary>
        /// Sends one ICMP echo with the default timeout and returns true only on a Success reply; a
        /// null or unresolvable address throws inside the call and gives false after logging.
        /// </summary>
        public bool Ping(string ipAddress)
        {
            try
            {
                Ping pingSender = new Ping();
                PingReply reply = pingSender.Send(ipAddress);
                if (reply.Status == IPStatus.Success)
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                Globals.Log("Ping exception: " + ex.Message);
                return false;
            }
        }
        #endregion
    }
}
