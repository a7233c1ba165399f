// Stand-in for the outside library Interop.CoreScanner: CCoreScanner, the scanner service's COM object.
// The service is one per host: its attached scanners are an in-memory list, empty until a caller attaches one, and
// its events reach every open CCoreScanner. Status codes are those the callers' status table documents.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Interop.CoreScanner
{
    public delegate void _ICoreScannerEvents_BarcodeEventEventHandler(short eventType, ref string pscanData);
    public delegate void _ICoreScannerEvents_CommandResponseEventEventHandler(short status, ref string prspData);
    public delegate void _ICoreScannerEvents_ScannerNotificationEventEventHandler(short notificationType, ref string pScannerData);

    /// <summary>A scanner attached to the host, with the RSM attributes it holds (id to datatype and value).</summary>
    public class AttachedScanner
    {
        public int ScannerID { get; set; }
        public string Type { get; set; } = "";
        public string ModelNumber { get; set; } = "";
        public string SerialNumber { get; set; } = "";
        public string GUID { get; set; } = "";
        public string DoM { get; set; } = "";
        public string Firmware { get; set; } = "";
        public string Port { get; set; } = "";
        /// <summary>The firmware downloaded to the scanner and not yet started, null when none is.</summary>
        public string DownloadedFirmware { get; set; }
        public Dictionary<int, KeyValuePair<string, string>> Attributes { get; } = new Dictionary<int, KeyValuePair<string, string>>();

        internal XElement ToXml()
        {
            return new XElement("scanner", new XAttribute("type", Type), new XElement("scannerID", ScannerID),
                new XElement("serialnumber", SerialNumber), new XElement("GUID", GUID), new XElement("modelnumber", ModelNumber),
                new XElement("DoM", DoM), new XElement("firmware", Firmware), new XElement("port", Port));
        }
    }

    public class CCoreScanner
    {
        public const int STATUS_SUCCESS = 0;
        public const int ERROR_DEVICE_UNAVAILABLE = 112;
        public const int ERROR_ALREADY_OPENED = 200;
        public const int ERROR_ALREADY_CLOSED = 201;
        public const int ERROR_CLOSED = 202;
        public const int ERROR_INVALID_INXML = 300;
        public const int ERROR_OPCODE_NOT_SUPPORTED = 116;
        public const int ERROR_OPERATION_FAILED = 117;
        public const int ERROR_FW_INVALID_DATFILE = 500;

        private const int RSM_ATTR_GETALL = 5000;
        private const int RSM_ATTR_GET = 5001;
        private const int RSM_ATTR_SET = 5004;
        private const int RSM_ATTR_STORE = 5005;
        private const int REGISTER_FOR_EVENTS = 1001;
        private const int UNREGISTER_FOR_EVENTS = 1002;
        private const int ABORT_UPDATE_FIRMWARE = 2001;
        private const int DEVICE_PULL_TRIGGER = 2011;
        private const int DEVICE_RELEASE_TRIGGER = 2012;
        private const int DEVICE_DETACH = 2023;
        private const int START_NEW_FIRMWARE = 5014;
        private const int UPDATE_FIRMWARE = 5016;
        private const int UPDATE_FIRMWARE_FROM_PLUGIN = 5017;
        private const int DEVICE_SWITCH_HOST_MODE = 6200;
        private const short SCANNER_UF_SESS_START = 11;
        private const short SCANNER_UF_DL_START = 12;
        private const short SCANNER_UF_DL_PROGRESS = 13;
        private const short SCANNER_UF_DL_END = 14;
        private const short SCANNER_UF_SESS_END = 15;

        /// <summary>The scanners attached to the host.</summary>
        public static readonly List<AttachedScanner> AttachedScanners = new List<AttachedScanner>();
        private static readonly List<CCoreScanner> openScanners = new List<CCoreScanner>();

        public event _ICoreScannerEvents_PNPEventEventHandler PNPEvent;
        public event _ICoreScannerEvents_BarcodeEventEventHandler BarcodeEvent;
        public event _ICoreScannerEvents_ScanRMDEventEventHandler ScanRMDEvent;
        public event _ICoreScannerEvents_CommandResponseEventEventHandler CommandResponseEvent;
        public event _ICoreScannerEvents_ScannerNotificationEventEventHandler ScannerNotificationEvent;

        public bool IsOpen { get; private set; }

        public void Open(int appHandle, short[] scannerTypes, short numberOfScannerTypes, out int status)
        {
            status = IsOpen ? ERROR_ALREADY_OPENED : STATUS_SUCCESS;
            IsOpen = true;
            lock (openScanners)
                if (!openScanners.Contains(this))
                    openScanners.Add(this);
        }

        public void Close(int appHandle, out int status)
        {
            status = IsOpen ? STATUS_SUCCESS : ERROR_ALREADY_CLOSED;
            IsOpen = false;
            lock (openScanners)
                openScanners.Remove(this);
        }

        /// <summary>Lists the attached scanners as scanners/scanner elements.</summary>
        public void GetScanners(out short numberOfScanners, int[] scannerIdList, out string outXml, out int status)
        {
            numberOfScanners = 0;
            outXml = "";
            status = ERROR_CLOSED;
            if (!IsOpen)
                return;
            List<AttachedScanner> scanners;
            lock (AttachedScanners)
                scanners = AttachedScanners.ToList();
            numberOfScanners = (short)scanners.Count;
            for (int i = 0; i < scanners.Count && i < scannerIdList.Length; i++)
                scannerIdList[i] = scanners[i].ScannerID;
            outXml = new XElement("scanners", scanners.Select(s => s.ToXml())).ToString();
            status = STATUS_SUCCESS;
        }

        /// <summary>
        /// A command naming a scannerID goes to that scanner, which must be attached. The scanner keeps the RSM
        /// attributes set or stored on it and answers GETALL and GET from them; it takes a firmware file (5016, 5017),
        /// starts it (5014) or drops it (abort), takes its trigger, detaches and switches host mode. Registering for events is accepted; an opcode not modelled here answers an error.
        /// </summary>
        public void ExecCommand(int opcode, ref string inXml, out string outXml, out int status)
        {
            outXml = "";
            status = ERROR_CLOSED;
            if (!IsOpen)
                return;
            XElement inArgs;
            try { inArgs = XElement.Parse(inXml); }
            catch (System.Xml.XmlException) { status = ERROR_INVALID_INXML; return; }
            status = STATUS_SUCCESS;
            XElement id = inArgs.Element("scannerID");
            if (id == null)
            {
                if (opcode != REGISTER_FOR_EVENTS && opcode != UNREGISTER_FOR_EVENTS)
                    status = ERROR_OPCODE_NOT_SUPPORTED;
                return;
            }
            AttachedScanner scanner;
            lock (AttachedScanners)
                scanner = AttachedScanners.FirstOrDefault(s => s.ScannerID.ToString() == id.Value.Trim());
            if (scanner == null)
            {
                status = ERROR_DEVICE_UNAVAILABLE;
                return;
            }
            XElement list = inArgs.Descendants("attrib_list").FirstOrDefault() ?? new XElement("attrib_list");
            XElement reply = new XElement("attrib_list");
            switch (opcode)
            {
                case RSM_ATTR_GETALL:
                    reply.Add(scanner.Attributes.Keys.Select(k => new XElement("attribute", k)));
                    break;
                case RSM_ATTR_GET:
                    foreach (string attribute in list.Value.Split(','))
                    {
                        int key;
                        if (int.TryParse(attribute.Trim(), out key) && scanner.Attributes.ContainsKey(key))
                            reply.Add(new XElement("attribute", new XElement("id", key),
                                new XElement("datatype", scanner.Attributes[key].Key), new XElement("value", scanner.Attributes[key].Value)));
                    }
                    break;
                case RSM_ATTR_SET:
                case RSM_ATTR_STORE:
                    foreach (XElement attribute in list.Elements("attribute"))
                        scanner.Attributes[int.Parse(attribute.Element("id").Value.Trim())] =
                            new KeyValuePair<string, string>((string)attribute.Element("datatype"), (string)attribute.Element("value"));
                    return;
                case UPDATE_FIRMWARE:
                case UPDATE_FIRMWARE_FROM_PLUGIN:
                    status = DownloadFirmware(scanner, (string)inArgs.Descendants("arg-string").FirstOrDefault());
                    return;
                case START_NEW_FIRMWARE:
                    if (scanner.DownloadedFirmware == null)
                    {
                        status = ERROR_OPERATION_FAILED;
                        return;
                    }
                    // The scanner reboots into the new firmware: it leaves the host and attaches again.
                    Detach(scanner);
                    scanner.Firmware = scanner.DownloadedFirmware;
                    scanner.DownloadedFirmware = null;
                    Attach(scanner);
                    return;
                case ABORT_UPDATE_FIRMWARE:
                    scanner.DownloadedFirmware = null;
                    return;
                case DEVICE_PULL_TRIGGER:
                case DEVICE_RELEASE_TRIGGER:
                    // The trigger is taken; with no symbol in front of the scanner nothing is decoded.
                    return;
                case DEVICE_DETACH:
                    Detach(scanner);
                    return;
                case DEVICE_SWITCH_HOST_MODE:
                    // The scanner reboots into the host mode it is given: it leaves the host and attaches again.
                    Detach(scanner);
                    Attach(scanner);
                    return;
                default:
                    status = ERROR_OPCODE_NOT_SUPPORTED;
                    return;
            }
            outXml = new XElement("outArgs", new XElement("scannerID", scanner.ScannerID),
                new XElement("arg-xml", new XElement("response", new XElement("opcode", opcode), reply))).ToString();
        }

        /// <summary>
        /// Sends a firmware file to the scanner: a session of ScanRMD events whose counts are the file's bytes, one
        /// progress event per percent sent. The firmware the file carries is named by the file (its name without
        /// the extension). A missing or empty file is an invalid firmware file.
        /// </summary>
        private static int DownloadFirmware(AttachedScanner scanner, string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file) || new FileInfo(file).Length == 0)
                return ERROR_FW_INVALID_DATFILE;
            long length = new FileInfo(file).Length;
            RaiseScanRMDEvent(SCANNER_UF_SESS_START, FirmwareXml(scanner, "sess_start", new XElement("maxcount", length)));
            RaiseScanRMDEvent(SCANNER_UF_DL_START, FirmwareXml(scanner, "dl_start"));
            for (int percent = 1; percent <= 100; percent++)
                RaiseScanRMDEvent(SCANNER_UF_DL_PROGRESS, FirmwareXml(scanner, "dl_progress",
                    new XElement("progress", length * percent / 100), new XElement("status", percent + "%")));
            RaiseScanRMDEvent(SCANNER_UF_DL_END, FirmwareXml(scanner, "dl_end"));
            scanner.DownloadedFirmware = Path.GetFileNameWithoutExtension(file);
            RaiseScanRMDEvent(SCANNER_UF_SESS_END, FirmwareXml(scanner, "sess_end"));
            return STATUS_SUCCESS;
        }

        private static string FirmwareXml(AttachedScanner scanner, string name, params XElement[] values)
        {
            return new XElement("outArgs", new XElement("scannerID", scanner.ScannerID),
                new XElement("arg-xml", new XElement(name, values))).ToString();
        }

        /// <summary>Attaches a scanner to the host and reports it with a PNP event of type 0, status 1.</summary>
        public static void Attach(AttachedScanner scanner)
        {
            lock (AttachedScanners)
                AttachedScanners.Add(scanner);
            RaisePNPEvent(0, PnpXml(scanner, "1"));
        }

        /// <summary>Detaches a scanner and reports it with a PNP event of type 1, status 0.</summary>
        public static void Detach(AttachedScanner scanner)
        {
            lock (AttachedScanners)
                AttachedScanners.Remove(scanner);
            RaisePNPEvent(1, PnpXml(scanner, "0"));
        }

        private static string PnpXml(AttachedScanner scanner, string status)
        {
            return new XElement("outArgs", new XElement("arg-xml",
                new XElement("scanners", scanner.ToXml()), new XElement("status", status))).ToString();
        }

        public static void RaisePNPEvent(short eventType, string xml) { foreach (CCoreScanner s in OpenInstances()) s.PNPEvent?.Invoke(eventType, ref xml); }

        public static void RaiseScanRMDEvent(short eventType, string xml) { foreach (CCoreScanner s in OpenInstances()) s.ScanRMDEvent?.Invoke(eventType, ref xml); }

        private static List<CCoreScanner> OpenInstances()
        {
            lock (openScanners)
                return openScanners.ToList();
        }
    }
}
