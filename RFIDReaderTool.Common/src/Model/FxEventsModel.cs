/*
 * Adapts an RFIDReader to the IEvents interface. Each Notify and Attach flag is a pass-through
 * property that reads and writes the matching flag on reader.Events, so the reader holds that
 * state and this class keeps no copy. The private handlers re-raise reader notifications as this
 * model's events, with the model in place of the SDK sender. Read and status notifications pass
 * their arguments through, while the batch-mode and inventory start/stop handlers drop the status
 * arguments and raise with null.
 */
using System;
using RFIDReaderTool.Common.Interface;
using rfid.api;
using Symbol.RFID.SDK.Domain.Reader;
using static rfid.api.Events;

namespace RFIDReaderTool.Common.Model
{
    public class FxEventsModel : IEvents
    {
        public event ReadNotifyHandler ReadNotify;
        public event StatusNotifyHandler StatusNotify;
        public event EventHandler InventoryStarted;
        public event EventHandler InventoryStopped;
        public event EventHandler<ReadSessionBatchModeEventArgs> BatchMode;

        /// <summary>
        /// Backs every flag property through its Events object; each accessor dereferences it
        /// directly, so it must be non-null before any flag is read or written.
        /// </summary>
        private RFIDReader reader;
        private string hostName;
        private string displayHostName;

        public bool NotifyTemperatureAlarmEvent { get { return reader.Events.NotifyTemperatureAlarmEvent; } set { reader.Events.NotifyTemperatureAlarmEvent = value; } }
        public bool AttachRFSurveyDataWithReadEvent { get { return reader.Events.AttachRFSurveyDataWithReadEvent; } set { reader.Events.AttachRFSurveyDataWithReadEvent = value; } }
        public bool AttachTagDataWithReadEvent { get { return reader.Events.AttachTagDataWithReadEvent; } set { reader.Events.AttachTagDataWithReadEvent = value; } }
        public bool NotifyReaderDisconnectEvent { get { return reader.Events.NotifyReaderDisconnectEvent; } set { reader.Events.NotifyReaderDisconnectEvent = value; } }
        public bool NotifyReaderExceptionEvent { get { return reader.Events.NotifyReaderExceptionEvent; } set { reader.Events.NotifyReaderExceptionEvent = value; } }
        public bool NotifyAccessStopEvent { get { return reader.Events.NotifyAccessStopEvent; } set { reader.Events.NotifyAccessStopEvent = value; } }
        public bool NotifyDebugInfoEvent { get { return reader.Events.NotifyDebugInfoEvent; } set { reader.Events.NotifyDebugInfoEvent = value; } }
        public bool NotifyEASAlarmEvent { get { return reader.Events.NotifyEASAlarmEvent; } set { reader.Events.NotifyEASAlarmEvent = value; } }
        public bool NotifyAccessStartEvent { get { return reader.Events.NotifyAccessStartEvent; } set { reader.Events.NotifyAccessStartEvent = value; } }
        public bool NotifyRFSurveyStopEvent { get { return reader.Events.NotifyRFSurveyStopEvent; } set { reader.Events.NotifyRFSurveyStopEvent = value; } }
        public bool NotifyRFSurveyStartEvent { get { return reader.Events.NotifyRFSurveyStartEvent; } set { reader.Events.NotifyRFSurveyStartEvent = value; } }
        public bool NotifyInventoryStopEvent { get { return reader.Events.NotifyInventoryStopEvent; } set { reader.Events.NotifyInventoryStopEvent = value; } }
        public bool NotifyInventoryStartEvent { get { return reader.Events.NotifyInventoryStartEvent; } set { reader.Events.NotifyInventoryStartEvent = value; } }
        public bool NotifyAntennaEvent { get { return reader.Events.NotifyAntennaEvent; } set { reader.Events.NotifyAntennaEvent = value; } }
        public bool NotifyBufferFullEvent { get { return reader.Events.NotifyBufferFullEvent; } set { reader.Events.NotifyBufferFullEvent = value; } }
        public bool NotifyBufferFullWarningEvent { get { return reader.Events.NotifyBufferFullWarningEvent; } set { reader.Events.NotifyBufferFullWarningEvent = value; } }
        public bool NotifyGPIEvent { get { return reader.Events.NotifyGPIEvent; } set { reader.Events.NotifyGPIEvent = value; } }
        public bool NotifyHandheldTriggerEvent { get { return reader.Events.NotifyHandheldTriggerEvent; } set { reader.Events.NotifyHandheldTriggerEvent = value; } }
        /// <summary>
        /// HostName and DisplayedHostName return the constructor arguments unchanged; nothing here
        /// validates them, so a null passed in comes back out as null.
        /// </summary>
        public string HostName
        {
            get { return hostName; }
        }
        public string DisplayedHostName
        {
            get { return displayHostName; }
        }


        /// <summary>
        /// Only stores its arguments, with no subscription and no validation, so a null reader is
        /// accepted here and fails on the first flag access instead.
        /// </summary>
        public FxEventsModel(RFIDReader reader, string HostName, string DisplayHostName)
        {
            this.reader = reader;
            this.hostName = HostName;
            this.displayHostName = DisplayHostName;
        }
        private void Events_ReadNotify(object sender, ReadEventArgs readEventArgs)
        {
            // The null-conditional invoke skips raising when there are no subscribers;
            // readEventArgs passes through unchanged.
            ReadNotify?.Invoke(this, readEventArgs);
        }
        private void Events_StatusNotify(object sender, StatusEventArgs statusEventArgs)
        {
            StatusNotify?.Invoke(this, statusEventArgs);
        }

        private void BatchMode_Notify(object sender, StatusEventArgs statusEventArgs)
        {
            // The status arguments are discarded and null is passed as the
            // ReadSessionBatchModeEventArgs, so BatchMode subscribers get no argument data from
            // this source.
            BatchMode?.Invoke(this, null);
        }

        private void InventoryStarted_Notify(object sender, StatusEventArgs statusEventArgs)
        {
            // InventoryStarted and InventoryStopped are both raised with null rather than
            // EventArgs.Empty, so a subscriber reading e gets null.
            InventoryStarted?.Invoke(this, null);
        }

        private void InventoryStopped_Notify(object sender, StatusEventArgs statusEventArgs)
        {
            InventoryStopped?.Invoke(this, null);
        }

    }
}
