using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;
using System.Net; //IPAddress, https://msdn.microsoft.com/en-us/library/system.net.ipaddress(v=vs.110).aspx
using System.Net.Sockets; //UdpClient, https://msdn.microsoft.com/en-us/library/system.net.sockets.udpclient%28v=vs.110%29.aspx

namespace RFIDReaderTool.ReaderDiscovery
{
    /// <summary>
    /// parameters for udp packets listening, since our archi
    /// </summary>
    class UDPListenerParams
    {
        public UDPListenerParams()
        {
            // Defaults for one listening pass. timeOut is in the same unit the listener uses for
            // its waits, and at most maxTimeOuts of them are tolerated before listening ends.
            timeOut = 500;
            maxTimeOuts = 3; //a maximum of 3 time outs could happen for each udp listening
            localPort = 65534; //udp port to listen on.
            // Both flags start false so a fresh instance reads as not started and not finished,
            // with no response yet.
            udpListeningStart = false;
            udpListeningDone = false;
            response = string.Empty;
        }
        public int timeOut;
        public int maxTimeOuts;
        public int localPort;
        public bool udpListeningStart;
        public bool udpListeningDone;
        public string response;
    }
}
