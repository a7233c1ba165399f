/*
 * Checks the tool's common helpers against in-memory devices: scanner discovery and the live
 * scanner table, scanner attribute writes and reads, firmware progress parsing, handheld reader
 * discovery, hex and ASCII helpers, IPv4 checks, handheld antenna settings, RF mode text and
 * network device description lookup. Tests that touch shared static state add their entries and
 * undo them in finally blocks, so every later test starts from the same baseline even when an
 * assertion fails. Each scanner test uses its own ID (41 to 45), so an entry left behind by one
 * test cannot match another test's Single lookup. Scanner counts are asserted relative to a
 * baseline taken at the start, never as absolute numbers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Interop.CoreScanner;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using Symbol.RFID.SDK;
using Symbol.RFID.SDK.Domain.Reader;
using Xunit;

// The device stand-ins keep their devices in static lists, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RFIDReaderTool.Tests
{
    // FxReader and HHReader need WPF at run time (Globals.Settings holds brushes), so the reader
    // jobs are not run here; the scanner, handheld discovery and tag data helpers are.
    public class CommonTests
    {
        /// <summary>
        /// The port is derived from the id, e.g. id 41 gives "COM41", which the discovery test
        /// expects back as PORT; the serial is the caller's, so the Bluetooth test can register the
        /// same serial against the port.
        /// </summary>
        private static AttachedScanner NewScanner(int id, string serial)
        {
            return new AttachedScanner { ScannerID = id, Type = "SNAPI", ModelNumber = "DS8178-SR", SerialNumber = serial, Firmware = "PAACWS00", DoM = "01Jan24", Port = "COM" + id };
        }

        // Find barcode scanners: the scanner service's list comes back as Scanner records.
        [Fact]
        public void DiscoveredScannersListTheAttachedScanners()
        {
            AttachedScanner attached = NewScanner(41, "S41");
            // The scanner goes into the static attached list before discovery runs, so the Scanner
            // record built from it can be found; the finally block takes it out again.
            CCoreScanner.AttachedScanners.Add(attached);
            try
            {
                // SCANNERID is a string, so numeric id 41 is matched as "41". With no Bluetooth
                // port entry for COM41, the expected mode is Usb; the next test shows the
                // contrast.
                Scanner scanner = ScannerDiscovery.DiscoveredScanners().Single(s => s.SCANNERID == "41");
                Assert.Equal("DS8178-SR", scanner.MODELNO);
                Assert.Equal("S41", scanner.SERIALNO);
                Assert.Equal("PAACWS00", scanner.SCANNERFIRMWARE);
                Assert.Equal("COM41", scanner.PORT);
                Assert.Equal(ReaderCommunicationMode.Usb, scanner.CommunicationMode);
            }
            finally
            {
                CCoreScanner.AttachedScanners.Remove(attached);
            }
        }

        // A scanner whose port and serial are registered as a Bluetooth SSI port is a Bluetooth scanner.
        [Fact]
        public void ScannerOnARegisteredBluetoothPortIsBluetooth()
        {
            AttachedScanner attached = NewScanner(42, "S42");
            CCoreScanner.AttachedScanners.Add(attached);
            // The map is keyed by port with the serial as value, and both must match the attached
            // scanner ("COM42" and "S42") for the mode to come out as Bluetooth.
            ScannerDiscovery.BTScannersPort["COM42"] = "S42";
            try
            {
                Scanner scanner = ScannerDiscovery.DiscoveredScanners().Single(s => s.SCANNERID == "42");
                Assert.Equal(ReaderCommunicationMode.Bluetooth, scanner.CommunicationMode);
            }
            finally
            {
                // Both static entries are removed so the port map and the scanner list are as they
                // were before the test.
                ScannerDiscovery.BTScannersPort.Remove("COM42");
                CCoreScanner.AttachedScanners.Remove(attached);
            }
        }

        // Plugging a scanner in adds it to the live table and announces it; unplugging removes it.
        [Fact]
        public void PlugAndUnplugUpdateTheScannerTable()
        {
            // Discovery fills the table first, so the before count comes from the same table that
            // Attach and Detach change later.
            ScannerDiscovery.DiscoveredScanners();
            int before = ScannerDiscovery.NumberOfConnectedScanners();
            List<string> attachedIds = new List<string>();
            List<string> detachedIds = new List<string>();
            // The handlers are kept in locals so the finally block can unsubscribe them; an inline
            // lambda could not be removed.
            System.EventHandler<string> onAttach = (s, id) => attachedIds.Add(id);
            System.EventHandler<string> onDetach = (s, id) => detachedIds.Add(id);
            ScannerDiscovery.ScannerAttachedEvent += onAttach;
            ScannerDiscovery.ScannerDiattachedEvent += onDetach;
            AttachedScanner attached = NewScanner(43, "S43");
            try
            {
                // One Attach must both raise the attach event with the id as text ("43") and grow
                // the table by one.
                CCoreScanner.Attach(attached);
                Assert.Equal(new[] { "43" }, attachedIds);
                Assert.Equal(before + 1, ScannerDiscovery.NumberOfConnectedScanners());

                CCoreScanner.Detach(attached);
                Assert.Equal(new[] { "43" }, detachedIds);
                Assert.Equal(before, ScannerDiscovery.NumberOfConnectedScanners());

                // Unplugging a scanner the table no longer holds neither adds nor announces it.
                CCoreScanner.Detach(attached);
                Assert.Equal(new[] { "43" }, attachedIds);
                Assert.Equal(before, ScannerDiscovery.NumberOfConnectedScanners());
            }
            finally
            {
                ScannerDiscovery.ScannerAttachedEvent -= onAttach;
                ScannerDiscovery.ScannerDiattachedEvent -= onDetach;
                // Removing the scanner here, whether or not the asserts passed, keeps id 43 out of
                // later discovery.
                CCoreScanner.AttachedScanners.Remove(attached);
            }
        }

        // Plugging in a scanner the table already holds replaces its row instead of adding a second one.
        [Fact]
        public void RepeatedAttachKeepsOneRowPerScanner()
        {
            ScannerDiscovery.DiscoveredScanners();
            int before = ScannerDiscovery.NumberOfConnectedScanners();
            AttachedScanner attached = NewScanner(45, "S45");
            try
            {
                CCoreScanner.Attach(attached);
                // Attaching the same scanner twice must still raise the count by only one: a
                // baseline of 2 gives 3, not 4.
                CCoreScanner.Attach(attached);
                Assert.Equal(before + 1, ScannerDiscovery.NumberOfConnectedScanners());

                CCoreScanner.Detach(attached);
                Assert.Equal(before, ScannerDiscovery.NumberOfConnectedScanners());
            }
            finally
            {
                // RemoveAll, unlike Remove, drops every list entry that is this scanner, so all
                // copies are cleared whatever the two Attach calls left.
                CCoreScanner.AttachedScanners.RemoveAll(s => s == attached);
            }
        }

        // Scanner settings: attributes written to the scanner are read back, only those of the plug-in's list.
        [Fact]
        public void ScannerAttributesAreReadBackForThePluginsParameters()
        {
            AttachedScanner attached = NewScanner(44, "S44");
            CCoreScanner.AttachedScanners.Add(attached);
            try
            {
                ScannerDiscovery.DiscoveredScanners();
                // The device refers to the scanner by its id as text, "44", matching the scanner
                // discovered on the line before.
                ScannerDevice device = new ScannerDevice { ScannerID = "44" };
                // Attribute 135 is written with SetAttributeValue and 383 with
                // SetStoreAttributeValue. Both take type "B" and a value given as text, and both
                // must report success.
                Assert.True(device.SetAttributeValue("135", "B", "7"));
                Assert.True(device.SetStoreAttributeValue("383", "B", "17"));

                int status;
                // Only 383 is requested, so exactly one attribute must come back even though 135
                // was also written; a status of 0 is expected.
                List<KeyValuePair<int, RSMAttribute>> attributes = device.GetAllAttributes(new List<int> { 383 }, out status);

                Assert.Equal(0, status);
                RSMAttribute attribute = Assert.Single(attributes).Value;
                Assert.Equal(383, attribute.ID);
                Assert.Equal("B", attribute.DataType);
                Assert.Equal("17", attribute.Value);
                // Attribute 135 stays readable on its own. GetAttribute returns a collection whose
                // single pair carries the attribute.
                Assert.Equal("7", device.GetAttribute("135").Single().Value.Value);
            }
            finally
            {
                CCoreScanner.AttachedScanners.Remove(attached);
            }
        }

        // Scanner firmware update: progress events carry the session size, the progress and the scanner.
        [Fact]
        public void FirmwareProgressEventsAreParsed()
        {
            int max, progress;
            string status, scannerId;
            // A session-start event fills max from maxcount (2000) and the scanner id from
            // scannerID ("7").
            XmlReader.ReadXmlString_FW("<outArgs><scannerID>7</scannerID><arg-xml><sess_start><maxcount>2000</maxcount></sess_start></arg-xml></outArgs>",
                out max, out progress, out status, out scannerId);
            Assert.Equal(2000, max);
            Assert.Equal("7", scannerId);

            // The same variables are reused. Out parameters must be assigned by the callee, so the
            // expected 0 for max comes from the parser and not from the earlier 2000.
            XmlReader.ReadXmlString_FW("<outArgs><scannerID>7</scannerID><arg-xml><dl_progress><progress>500</progress><status>downloading</status></dl_progress></arg-xml></outArgs>",
                out max, out progress, out status, out scannerId);
            Assert.Equal(0, max);
            Assert.Equal(500, progress);
            Assert.Equal("downloading", status);
        }

        // Handheld discovery: a reader appearing is announced with its port, listed and created.
        [Fact]
        public void HandheldReadersAreListedAndAnnounced()
        {
            // Port COM9 is the key this test checks; the name given first is what CreateReader
            // must report back as FriendlyName.
            ReaderInfo info = new ReaderInfo("RFD4031-G10B700-US", "00:11:22:33:44:55", "COM9", ReaderStatus.Running, ReaderCommunicationMode.BLUETOOTH);
            string announced = null;
            System.EventHandler<string> onAppeared = (s, port) => announced = port;
            RFIDLibraryUtility.ReaderAppeared += onAppeared;
            try
            {
                // Adding the reader to the management service is what must raise ReaderAppeared
                // with its port.
                RfidSdk.RemoteReaderManagementServicesFactory.Create().AddReader(info);
                Assert.Equal("COM9", announced);
                // InitReaderList must hold exactly one reader on COM9, and creating a reader from
                // that entry must give the name passed to ReaderInfo.
                IRfidReaderInfo listed = Assert.Single(RFIDLibraryUtility.InitReaderList(), r => r.ComPortNumber == "COM9");
                Assert.Equal("RFD4031-G10B700-US", RFIDLibraryUtility.CreateReader(listed).FriendlyName);
            }
            finally
            {
                RFIDLibraryUtility.ReaderAppeared -= onAppeared;
                // RemoveReader undoes AddReader, so later tests do not see a reader on COM9.
                RfidSdk.RemoteReaderManagementServicesFactory.Create().RemoveReader(info);
            }
        }

        // Tag data shown as ASCII: hex pairs become characters and back.
        [Fact]
        public void TagDataConvertsBetweenHexAndAscii()
        {
            // Each hex pair is one character: 0x41 is 'A' and 0x42 is 'B'. The conversion back
            // gives uppercase digits.
            Assert.Equal("AB", Utilities.HexToAscii("4142"));
            Assert.Equal("4142", Utilities.AsciiToHex("AB"));
            // Two hex digits make one byte, so "E200" gives 0xE2 and 0x00; bytes come back as
            // uppercase hex with no separators.
            Assert.Equal(new byte[] { 0xE2, 0x00 }, Utilities.getBytesFromHex("E200"));
            Assert.Equal("E200", Utilities.ByteArrayToHexString(new byte[] { 0xE2, 0x00 }));
        }

        // EPC filter patterns keep ',' and '*'; a byte with no printable character shows as 'Ø'.
        [Fact]
        public void EpcPatternListsKeepSeparatorsAndMarkUnprintableBytes()
        {
            // Traced: "41" and "42" give "AB", the '*' and ',' pass through unchanged, and "01",
            // which has no printable character, becomes 'Ø'. The reverse direction maps 'C' to
            // "43".
            Assert.Equal("AB*,Ø", Utilities.MultiHexToAscii("4142*,01"));
            Assert.Equal("4142*,43", Utilities.MultiAsciiToHex("AB*,C"));
        }

        // A manually entered reader address must be a dotted IPv4 quad.
        [Fact]
        public void OnlyDottedQuadsAreIPv4Addresses()
        {
            // Three parts fail, a part above 255 fails, and a host name fails even if it would
            // resolve.
            Assert.True(Utilities.ValidateIPv4("127.0.0.1"));
            Assert.False(Utilities.ValidateIPv4("127.0.0"));
            Assert.False(Utilities.ValidateIPv4("256.0.0.1"));
            Assert.False(Utilities.ValidateIPv4("reader.local"));
        }

        // Handheld antenna page: choosing RF modes keeps the transmit power that was set.
        [Fact]
        public void HandheldRfModeChangeKeepsThePower()
        {
            // A different port and address from the discovery test keep the two readers apart.
            ReaderInfo info = new ReaderInfo("RFD4031-G10B700-US", "00:11:22:33:44:66", "COM8", ReaderStatus.Running, ReaderCommunicationMode.BLUETOOTH);
            IRfidReader reader = RFIDLibraryUtility.CreateReader(info);
            // One antenna is declared so that antenna 1, used below, is within the reader's range.
            reader.Capabilities.NumAntennaSupported = 1;
            HHConfigModel config = new HHConfigModel(reader);
            // Power set through the RF config (30) lands in the user profile.
            config.SetAntennaRfConfig(new rfid.api.Antennas.AntennaRfConfig { TransmitPowerIndex = 30, RfModeTableIndex = 2 }, 1);
            Assert.Equal(30, config.AntennaRFConfigUserProfile.TransmitPowerIndex);
            // Power set later through the plain antenna config (150) replaces it in the same
            // profile.
            config.SetAntennaConfig(new rfid.api.Antennas.Config { TransmitPowerIndex = 150 }, 1);
            Assert.Equal(150, config.AntennaRFConfigUserProfile.TransmitPowerIndex);
            // Two RF mode changes in a row must leave power at 150 and the mode table index at 3;
            // the index is unsigned, hence 3u.
            config.SetAntennaRFMode(new rfid.api.Antennas.RFMode(2, 0), 1);
            config.SetAntennaRFMode(new rfid.api.Antennas.RFMode(3, 0), 1);
            Assert.Equal(150, config.GetAntennaConfig(1).TransmitPowerIndex);
            Assert.Equal(3u, config.GetAntennaRfConfig(1).RfModeTableIndex);
        }

        // RF mode combo: FM0 link modes are described like the Miller ones.
        [Fact]
        public void RfModeDescribesFm0AndMillerModes()
        {
            // The rate is shown in thousands with a K suffix: 640000 gives 640K and 250000 gives
            // 250K; FM0 keeps its name and MV_4 shows as M4. Only the start of the text is
            // checked.
            Assert.StartsWith("Mode 1: FM0/640K", new RfMode(new RFModeTableEntry { ModeIdentifier = 1, Modulation = rfid.api.MODULATION.FM0, BdrValue = 640000 }).ToString());
            Assert.StartsWith("Mode 3: M4/250K", new RfMode(new RFModeTableEntry { ModeIdentifier = 3, Modulation = rfid.api.MODULATION.MV_4, BdrValue = 250000 }).ToString());
        }

        /// <summary>
        /// The subclass lets the test read the base class's discovery result and serial number.
        /// </summary>
        private class NetworkReader : RFIDReaderEx
        {
            /// <summary>
            /// The device is contacted on the loopback host at the given port, and the request is
            /// addressed to the urn passed last. The asserts run straight after construction, so
            /// the lookup finishes inside the constructor.
            /// </summary>
            public NetworkReader(int discoveryPort) : base("127.0.0.1", 0, 0, true, discoveryPort, "urn:uuid:reader-1") { }
            public bool Found => discoveryResult;
            public string Serial => serialNumber;
        }

        // A reader found on the network: its device description (WS-Transfer Get to its discovery
        // address) fills model, firmware and serial; a device that answers nothing is not found.
        [Fact]
        public void NetworkReaderTakesItsDeviceDescription()
        {
            // Port 0 lets the operating system pick a free port, which is read back from the
            // endpoint.
            TcpListener device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            try
            {
                int port = ((IPEndPoint)device.LocalEndpoint).Port;
                // The fake device accepts one connection only; a second reader that connects is
                // never answered.
                Task<string> answer = Task.Run(() =>
                {
                    using (TcpClient client = device.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        string request = "";
                        // The request can arrive in several chunks, so reading goes on until the
                        // closing envelope tag appears.
                        while (!request.Contains("</soap:Envelope>"))
                        {
                            byte[] buffer = new byte[4096];
                            request += Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                        }
                        string body =
                            "<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:wsdp=\"http://schemas.xmlsoap.org/ws/2006/02/devprof\"><soap:Body>" +
                            "<wsdp:ThisModel><wsdp:Manufacturer>Maker</wsdp:Manufacturer><wsdp:ModelName>FX9600</wsdp:ModelName><wsdp:ModelNumber>FX9600-8</wsdp:ModelNumber></wsdp:ThisModel>" +
                            "<wsdp:ThisDevice><wsdp:FriendlyName>Dock 4</wsdp:FriendlyName><wsdp:FirmwareVersion>3.10.30</wsdp:FirmwareVersion><wsdp:SerialNumber>20123520100123</wsdp:SerialNumber></wsdp:ThisDevice>" +
                            "</soap:Body></soap:Envelope>";
                        // Content-Length counts the body's UTF-8 bytes rather than its characters,
                        // and Connection: close ends the exchange after one reply.
                        byte[] reply = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/soap+xml\r\nConnection: close\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body);
                        stream.Write(reply, 0, reply.Length);
                        return request;
                    }
                });
                NetworkReader reader = new NetworkReader(port);
                // The task ends only after the reader's request has arrived and the reply has been
                // written; five seconds caps the wait.
                Assert.True(answer.Wait(5000));
                Assert.Contains("<wsa:To>urn:uuid:reader-1</wsa:To>", answer.Result);
                Assert.Contains("http://schemas.xmlsoap.org/ws/2004/09/transfer/Get", answer.Result);
                Assert.True(reader.Found);
                Assert.Equal("FX9600-8", reader.modelNumber);
                Assert.Equal("3.10.30", reader.firmwareVersion);
                Assert.Equal("20123520100123", reader.Serial);

                // No task accepts this second connection, so nothing answers it: Found must be
                // false and the model number empty.
                NetworkReader silent = new NetworkReader(port);
                Assert.False(silent.Found);
                Assert.Equal("", silent.modelNumber);
            }
            finally
            {
                // Stopping the listener frees the port even when an assertion fails.
                device.Stop();
            }
        }
    }
}
