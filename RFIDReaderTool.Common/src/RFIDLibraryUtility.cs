using Symbol.RFID.SDK;
using Symbol.RFID.SDK.Domain.Reader;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RFIDReaderTool.Common
{
    /// <summary>
    /// What the handheld readers are doing now, shared by all views.
    /// </summary>
    public static class ActiveReaderStatus
    {
        public static bool IsInventoryRunning { get; set; }
        public static bool IsTriggerRepeat { get; set; }
        public static bool IsTagLocateRunning { get; set; }
    }

    /// <summary>
    /// Helpers over the handheld SDK: finding and creating readers, passing the SDK's reader
    /// appeared/disappeared notices on (sender: friendly name, argument: COM port), and running
    /// the settings, inventory, locate and access operations of one reader.
    /// </summary>
    public class RFIDLibraryUtility
    {
        public static event EventHandler<string> ReaderAppeared;
        public static event EventHandler<string> DisConnectHHReader;

        private static readonly RemoteReaderManagementServices readerManagement = RfidSdk.RemoteReaderManagementServicesFactory.Create();

        static RFIDLibraryUtility()
        {
            readerManagement.ReaderAppeared += (sender, e) => ReaderAppeared?.Invoke(e.RFIDReaderInfo.FriendlyName, e.RFIDReaderInfo.ComPortNumber);
            readerManagement.ReaderDisappeared += (sender, e) => DisConnectHHReader?.Invoke(e.RFIDReaderInfo.FriendlyName, e.RFIDReaderInfo.ComPortNumber);
        }

        /// <summary>
        /// The handhelds attached over Bluetooth or USB.
        /// </summary>
        public static List<IRfidReaderInfo> InitReaderList()
        {
            return readerManagement.GetReaders(ReaderSearchOptions.Bluetooth | ReaderSearchOptions.Usb);
        }

        public static IRfidReader CreateReader(IRfidReaderInfo readerInfo)
        {
            return readerManagement.CreateReader(readerInfo);
        }

        public static TriggerMapping GetTriggerMapping(IRfidReader reader)
        {
            return reader.Configurations.TriggerMapping;
        }

        public static void SetTriggerMapping(IRfidReader reader, TriggerMapping triggerMapping)
        {
            reader.Configurations.TriggerMapping = triggerMapping;
        }

        public void SetTagReportConfig(IRfidReader reader, ReportConfig reportConfig)
        {
            reader.Configurations.ReportConfig = reportConfig;
        }

        public void SetSingulation(IRfidReader reader, ushort antenna, SingulationControl singulationControl)
        {
            reader.Configurations.Antennas[antenna].SingulationControl = singulationControl;
        }

        /// <summary>
        /// The configured region, null while none is set.
        /// </summary>
        public RegulatoryConfig GetRegion(IRfidReader reader)
        {
            return reader.Configurations.RegulatoryConfig;
        }

        /// <summary>
        /// Sets the first region the reader supports.
        /// </summary>
        public void SetDefaultRegion(IRfidReader reader)
        {
            reader.Configurations.RegulatoryConfig = reader.Configurations.GetRegionConfiguration(reader.Configurations.SupportedRegions.Keys.First());
        }

        /// <summary>
        /// True when the start trigger repeats the inventory periodically.
        /// </summary>
        public bool IsTriggerRepeat(IRfidReader reader)
        {
            return reader.Configurations.TriggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.PERIODIC;
        }

        public void InventoryPerfom(IRfidReader reader)
        {
            reader.Inventory.Perform();
            ActiveReaderStatus.IsInventoryRunning = true;
        }

        public void StopInventory(IRfidReader reader)
        {
            reader.Inventory.Stop();
        }

        public void PerfomTagLocate(IRfidReader reader, string tagID)
        {
            reader.TagLocate.Perform(tagID);
            ActiveReaderStatus.IsTagLocateRunning = true;
        }

        public void StopTagLocate(IRfidReader reader)
        {
            reader.TagLocate.Stop();
            ActiveReaderStatus.IsTagLocateRunning = false;
        }

        /// <summary>
        /// Runs the read set up in AccessOperations.TagRead; the data read is left in its TagData.
        /// </summary>
        public void ReadTag(IRfidReader reader)
        {
            reader.AccessOperations.TagRead.Perform();
        }

        public void WriteTag(IRfidReader reader)
        {
            reader.AccessOperations.TagWrite.Perform();
        }

        public void LockTag(IRfidReader reader)
        {
            reader.AccessOperations.TagLock.Perform();
        }

        public void KillTag(IRfidReader reader)
        {
            reader.AccessOperations.TagKill.Perform();
        }
    }
}
