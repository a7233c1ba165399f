/*
 * Adapts an IRfidReader to the IEvents interface by subscribing, when constructed, to the reader's
 * Inventory events and re-raising them as this model's events with the model as sender. The Notify
 * and Attach flags are plain auto-properties stored on this object and are not passed to the
 * reader. Inventory stop forwards its original arguments, while tag reads, inventory start and
 * batch mode are re-raised with null arguments.
 */
using System;
using RFIDReaderTool.Common.Interface;
using Symbol.RFID.SDK.Domain.Reader;
using static rfid.api.Events;

namespace RFIDReaderTool.Common.Model
{
    public class HHEventsModel : IEvents
    {
        public event ReadNotifyHandler ReadNotify;
        public event StatusNotifyHandler StatusNotify;
        public event EventHandler InventoryStarted;
        public event EventHandler InventoryStopped;
        public event EventHandler<ReadSessionBatchModeEventArgs> BatchMode;

        private IRfidReader reader;
        private string hostname;
        private string displayHostName;

        public bool NotifyTemperatureAlarmEvent { get; set; }
        public bool AttachRFSurveyDataWithReadEvent { get; set; }
        public bool AttachTagDataWithReadEvent { get; set; }
        public bool NotifyReaderDisconnectEvent { get; set; }
        public bool NotifyReaderExceptionEvent { get; set; }
        public bool NotifyAccessStopEvent { get; set; }
        public bool NotifyDebugInfoEvent { get; set; }
        public bool NotifyEASAlarmEvent { get; set; }
        public bool NotifyAccessStartEvent { get; set; }
        public bool NotifyRFSurveyStopEvent { get; set; }
        public bool NotifyRFSurveyStartEvent { get; set; }
        public bool NotifyInventoryStopEvent { get; set; }
        public bool NotifyInventoryStartEvent { get; set; }
        public bool NotifyAntennaEvent { get; set; }
        public bool NotifyBufferFullEvent { get; set; }
        public bool NotifyBufferFullWarningEvent { get; set; }
        public bool NotifyGPIEvent { get; set; }
        public bool NotifyHandheldTriggerEvent { get; set; }
        public string HostName
        {
            get { return hostname; }
        }
        public string DisplayedHostName
        {
            get { return displayHostName; }
        }


        /// <summary>
        /// Reader.Inventory is dereferenced at once, so a null reader throws here. Through these
        /// four handlers the Inventory holds a reference to this model, which keeps the model
        /// reachable as long as the Inventory is.
        /// </summary>
        public HHEventsModel(IRfidReader reader, string hostName, string displayHostName)
        {
            this.reader = reader;
            this.hostname = hostName;
            this.displayHostName = displayHostName;


            this.reader.Inventory.TagDataReceived += Inventory_TagDataReceived;
            this.reader.Inventory.InventoryStarted += Inventory_InventoryStarted;
            this.reader.Inventory.InventoryStopped += Inventory_InventoryStopped;
            this.reader.Inventory.BatchMode += Inventory_BatchMode;
        }

        private void Inventory_InventoryStopped(object sender, EventArgs e)
        {
            // The original EventArgs is forwarded here, whereas the start handler passes null, so
            // subscribers get a non-null argument only on stop.
            InventoryStopped?.Invoke(this, e);
        }

        private void Inventory_BatchMode(object sender, ReadSessionBatchModeEventArgs e)
        {
            BatchMode?.Invoke(this, null);
        }

        private void Inventory_InventoryStarted(object sender, EventArgs e)
        {
            InventoryStarted?.Invoke(this, null);
        }
        private void Inventory_TagDataReceived(object sender, TagDataReceivedEventArgs e)
        {
            // The TagDataReceivedEventArgs is not converted. ReadNotify subscribers receive null
            // arguments, so they learn only that tag data arrived, not what it was.
            ReadNotify?.Invoke(this, null);
        }
        private void Events_StatusNotify(object sender, StatusEventArgs statusEventArgs)
        {
            // Status arguments pass through unchanged, with this model as sender.
            StatusNotify?.Invoke(this, statusEventArgs);
        }
    }
}
