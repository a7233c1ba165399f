/*
 * Runs RFIDReaderManager's discovery against a fake device on loopback. A UdpClient bound to the
 * discovery port captures the probe and replies with a ProbeMatch whose RelatesTo is a fresh GUID.
 * The test checks the probe's Action and Types text and that no reader comes back.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ReaderDiscovery;
using Xunit;

namespace RFIDReaderTool.Tests
{
    public class ReaderDiscoveryTests
    {
        private readonly RFIDReaderManager manager = new RFIDReaderManager(Dispatcher.CurrentDispatcher);

        /// <summary>
        /// xUnit builds a new instance for each test, so every test's manager gets this redirect.
        /// </summary>
        public ReaderDiscoveryTests()
        {
            // The WS-Discovery probe goes to this address (App.config's DISCOVERY_MULTICAST_ADDRESS).
            typeof(RFIDReaderManager).GetField("DISCOVERY_MULTICAST_ADDRESS").SetValue(manager, "127.0.0.1");
        }

        // Find readers: the WS-Discovery probe reaches the network, and a ProbeMatch that relates to
        // another probe is not taken as a reader.
        [Fact]
        public void FindReadersProbesAndSkipsAnAnswerToAnotherProbe()
        {
            // The bind throws if another socket already holds the discovery port.
            using (UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Loopback, RFIDReaderManager.DISCOVERY_MULTICAST_PORT)))
            {
                // Makes Receive fail after five seconds, so the task faults instead of hanging
                // when no probe arrives.
                device.Client.ReceiveTimeout = 5000;
                Task<string> answer = Task.Run(() =>
                {
                    // Receive fills in the sender's endpoint, and the reply goes back to it.
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    string probe = Encoding.ASCII.GetString(device.Receive(ref from));
                    string match =
                        "<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:wsa=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\" xmlns:wsd=\"http://schemas.xmlsoap.org/ws/2005/04/discovery\">" +
                        "<soap:Header><wsa:Action>http://schemas.xmlsoap.org/ws/2005/04/discovery/ProbeMatches</wsa:Action>" +
                        "<wsa:RelatesTo>" + Guid.NewGuid() + "</wsa:RelatesTo></soap:Header>" +
                        "<soap:Body><wsd:ProbeMatches><wsd:ProbeMatch><wsa:EndpointReference><wsa:Address>urn:uuid:reader-1</wsa:Address></wsa:EndpointReference>" +
                        "<wsd:Types>rdmpdev:ISO24791-3</wsd:Types><wsd:XAddrs>http://127.0.0.1:80/rdmp</wsd:XAddrs></wsd:ProbeMatch></wsd:ProbeMatches></soap:Body></soap:Envelope>";
                    byte[] bytes = Encoding.ASCII.GetBytes(match);
                    // The pause lets Discover start listening before the reply is sent.
                    Thread.Sleep(200);
                    device.Send(bytes, bytes.Length, from);
                    return probe;
                });
                IReader[] readers = manager.Discover(300, 2, 50123);
                // Blocks until the fake device has replied, and rethrows a receive timeout wrapped
                // in an AggregateException.
                string sent = answer.Result;
                Assert.Contains("<wsa:Action>http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe</wsa:Action>", sent);
                Assert.Contains("_0:ISO24791-3</wsd:Types>", sent);
                Assert.Empty(readers);
            }
        }
    }
}
