// Stand-in for the outside library rfid.api (fixed-reader API over LLRP and RM): the reader's event switches,
// its two notifications (tag reads and status changes) and their argument types.
namespace rfid.api
{
    public enum ANTENNA_EVENT_TYPE { ANTENNA_DISCONNECTED, ANTENNA_CONNECTED }

    /// <summary>Event switches of one reader, and the events it raises.</summary>
    public class Events
    {
        public delegate void ReadNotifyHandler(object sender, ReadEventArgs e);
        public delegate void StatusNotifyHandler(object sender, StatusEventArgs e);

        public event ReadNotifyHandler ReadNotify;
        public event StatusNotifyHandler StatusNotify;

        public bool AttachRFSurveyDataWithReadEvent { get; set; }
        public bool AttachTagDataWithReadEvent { get; set; }
        public bool NotifyAccessStartEvent { get; set; }
        public bool NotifyAccessStopEvent { get; set; }
        public bool NotifyAntennaEvent { get; set; }
        public bool NotifyBufferFullEvent { get; set; }
        public bool NotifyBufferFullWarningEvent { get; set; }
        public bool NotifyDebugInfoEvent { get; set; }
        public bool NotifyEASAlarmEvent { get; set; }
        public bool NotifyGPIEvent { get; set; }
        public bool NotifyHandheldTriggerEvent { get; set; }
        public bool NotifyInventoryStartEvent { get; set; }
        public bool NotifyInventoryStopEvent { get; set; }
        public bool NotifyReaderDisconnectEvent { get; set; }
        public bool NotifyReaderExceptionEvent { get; set; }
        public bool NotifyRFSurveyStartEvent { get; set; }
        public bool NotifyRFSurveyStopEvent { get; set; }
        public bool NotifyTemperatureAlarmEvent { get; set; }

        internal object Sender { get; set; }

        internal void RaiseRead()
        {
            ReadNotify?.Invoke(Sender, new ReadEventArgs { ReadEventData = new ReadEventData() });
        }

        /// <summary>Raises a status event when its switch is on (disconnection, start and stop events).</summary>
        internal void RaiseStatus(STATUS_EVENT_TYPE type)
        {
            // Only the inventory start and stop, access start and stop, and disconnection switches
            // can lead to a status event in this stub; the other Notify switches are only stored,
            // and nothing here raises GPI, antenna, buffer-full or other status events, while a
            // real reader raises any status event whose switch is on.
            bool on = type == STATUS_EVENT_TYPE.INVENTORY_START_EVENT ? NotifyInventoryStartEvent
                : type == STATUS_EVENT_TYPE.INVENTORY_STOP_EVENT ? NotifyInventoryStopEvent
                : type == STATUS_EVENT_TYPE.ACCESS_START_EVENT ? NotifyAccessStartEvent
                : type == STATUS_EVENT_TYPE.ACCESS_STOP_EVENT ? NotifyAccessStopEvent
                : type == STATUS_EVENT_TYPE.DISCONNECTION_EVENT && NotifyReaderDisconnectEvent;
            if (on)
            {
                StatusNotify?.Invoke(Sender, new StatusEventArgs { StatusEventData = new StatusEventData { StatusEventType = type } });
            }
        }

        public enum STATUS_EVENT_TYPE
        {
            GPI_EVENT,
            BUFFER_FULL_WARNING_EVENT,
            ANTENNA_EVENT,
            INVENTORY_START_EVENT,
            INVENTORY_STOP_EVENT,
            ACCESS_START_EVENT,
            ACCESS_STOP_EVENT,
            DISCONNECTION_EVENT,
            BUFFER_FULL_EVENT,
            NXP_EAS_ALARM_EVENT,
            READER_EXCEPTION_EVENT,
            HANDHELD_TRIGGER_EVENT,
            DEBUG_INFO_EVENT,
            TEMPERATURE_ALARM_EVENT,
            CONNECTION_EVENT,
            BATCH_MODE_EVENT,
            BATTERY_EVENT,
            POWER_EVENT,
            UNEXPECTED_READER_HALT_EVENT,
            READ_ACCESS_FIELD_NOT_SUPPORTED_EVENT,
            WRITE_ACCESS_FIELD_NOT_SUPPORTED_EVENT
        }

        public class ReadEventData
        {
        }

        public class ReadEventArgs : System.EventArgs
        {
            public ReadEventData ReadEventData { get; set; }
        }

        public class GPIEventData
        {
            public ushort PortNumber { get; set; }
            public bool GPIEvent { get; set; }
        }

        public class AntennaEventData
        {
            public ushort AntennaID { get; set; }
            public ANTENNA_EVENT_TYPE AntennaEvent { get; set; }
        }

        public class StatusEventData
        {
            public STATUS_EVENT_TYPE StatusEventType { get; set; }
            public GPIEventData GPIEventData { get; set; }
            public AntennaEventData AntennaEventData { get; set; }
        }

        public class StatusEventArgs : System.EventArgs
        {
            public StatusEventData StatusEventData { get; set; }
        }
    }
}
