using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Parsers for the XML the scanner service returns: scanner lists, plug and unplug events,
    /// RSM attributes and firmware update progress. Elements that are missing give empty values.
    /// </summary>
    public class XmlReader
    {
        /// <summary>
        /// Fills the given slots from a scanners/scanner list, at most count of them.
        /// connectionType is the ScannerDiscovery type code of the last scanner read (0 if none).
        /// </summary>
        public static void ReadXmlString_GetScanners(string xml, Scanner[] scanners, short count, out int connectionType)
        {
            connectionType = 0;
            int index = 0;
            foreach (XElement element in XDocument.Parse(xml).Descendants("scanner").Take(Math.Min(count, scanners.Length)))
            {
                Scanner scanner = scanners[index] ?? (scanners[index] = new Scanner());
                ReadScanner(element, scanner);
                connectionType = GetTypeCode(scanner.SCANNERTYPE);
                index++;
            }
        }

        /// <summary>
        /// Reads every scanner of a plug or unplug event and the event's status ("1" attached,
        /// "0" detached).
        /// </summary>
        public static void ReadXmlString_AttachDetachMulti(string xml, out Scanner[] scanners, out string status)
        {
            XDocument doc = XDocument.Parse(xml);
            scanners = doc.Descendants("scanner").Select(e => ReadScanner(e, new Scanner())).ToArray();
            status = Text(doc.Descendants("status").FirstOrDefault());
        }

        /// <summary>
        /// Reads the scanners the service reports as available for pairing.
        /// </summary>
        public static void ReadXmlString_GetAvailableScanners(string xml, List<AvailableBTScanner> availableScanners)
        {
            if (string.IsNullOrEmpty(xml))
                return;
            foreach (XElement element in XDocument.Parse(xml).Descendants("scanner"))
            {
                availableScanners.Add(new AvailableBTScanner
                {
                    BTAddress = Text(element.Element("btaddress")),
                    FriendlyName = Text(element.Element("friendlyname")),
                    Comport = Text(element.Element("comport"))
                });
            }
        }

        /// <summary>
        /// Forgets the values read from the scanner's attributes (firmware and date of
        /// manufacture).
        /// </summary>
        public static void clear_scanner_attributes(Scanner scanner)
        {
            scanner.SCANNERFIRMWARE = "";
            scanner.SCANNERMNFDATE = "";
        }

        /// <summary>
        /// Reads the attribute IDs of a GETALL reply. Only IDs in paramIDs are kept (all of them
        /// when paramIDs is null); attrVals lists them as "id,id,...,".
        /// </summary>
        public static void ReadXmlString_RSMIDList(string xml, List<int> paramIDs, out List<KeyValuePair<int, string>> idList, out string attrVals)
        {
            idList = new List<KeyValuePair<int, string>>();
            attrVals = "";
            if (string.IsNullOrEmpty(xml))
                return;
            foreach (XElement attribute in XDocument.Parse(xml).Descendants("attrib_list").Elements("attribute"))
            {
                if (int.TryParse(attribute.Value.Trim(), out int id) && (paramIDs == null || paramIDs.Contains(id)))
                {
                    idList.Add(new KeyValuePair<int, string>(id, attribute.Value.Trim()));
                    attrVals += id + ",";
                }
            }
        }

        /// <summary>
        /// Reads id, datatype and value of each attribute of a GET reply.
        /// </summary>
        public static void ReadXmlString_RSMIDProperty(string xml, out List<KeyValuePair<int, RSMAttribute>> attributes)
        {
            attributes = new List<KeyValuePair<int, RSMAttribute>>();
            foreach (XElement attribute in XDocument.Parse(xml).Descendants("attrib_list").Elements("attribute"))
            {
                RSMAttribute rsmAttribute = new RSMAttribute
                {
                    ID = int.Parse(Text(attribute.Element("id"))),
                    DataType = Text(attribute.Element("datatype")),
                    Value = Text(attribute.Element("value"))
                };
                attributes.Add(new KeyValuePair<int, RSMAttribute>(rsmAttribute.ID, rsmAttribute));
            }
        }

        /// <summary>
        /// Reads a firmware update event: the session's maximum count, the download progress,
        /// the status text and the scanner ID. A value the event does not carry comes out as 0 or
        /// empty.
        /// </summary>
        public static void ReadXmlString_FW(string xml, out int maxCount, out int progress, out string status, out string scannerID)
        {
            XDocument doc = XDocument.Parse(xml);
            int.TryParse(Text(doc.Descendants("maxcount").FirstOrDefault()), out maxCount);
            int.TryParse(Text(doc.Descendants("progress").FirstOrDefault()), out progress);
            status = Text(doc.Descendants("status").FirstOrDefault());
            scannerID = Text(doc.Descendants("scannerID").FirstOrDefault());
        }

        private static Scanner ReadScanner(XElement element, Scanner scanner)
        {
            scanner.ClearValues();
            scanner.SCANNERTYPE = (string)element.Attribute("type") ?? "";
            scanner.SCANNERID = Text(element.Element("scannerID"));
            scanner.SERIALNO = Text(element.Element("serialnumber"));
            scanner.GUID = Text(element.Element("GUID"));
            scanner.MODELNO = Text(element.Element("modelnumber"));
            scanner.SCANNERMNFDATE = Text(element.Element("DoM"));
            scanner.SCANNERFIRMWARE = Text(element.Element("firmware"));
            scanner.PORT = Text(element.Element("port"));
            return scanner;
        }

        private static int GetTypeCode(string scannerType)
        {
            switch (scannerType)
            {
                case "SNAPI": return ScannerDiscovery.SCANNER_TYPES_SNAPI;
                case "SSI": return ScannerDiscovery.SCANNER_TYPES_SSI;
                case "IBMHID": return ScannerDiscovery.SCANNER_TYPES_IBMHID;
                case "NIXMODB": return ScannerDiscovery.SCANNER_TYPES_NIXMODB;
                case "USBHIDKB": return ScannerDiscovery.SCANNER_TYPES_HIDKB;
                case "SSI_BT": return ScannerDiscovery.SCALE_TYPES_SSI_BT;
                default: return 0;
            }
        }

        private static string Text(XElement element)
        {
            return element == null ? "" : element.Value.Trim();
        }
    }
}
