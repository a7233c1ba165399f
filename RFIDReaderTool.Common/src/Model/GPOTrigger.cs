/*
 * Describes one GPO trigger row for WPF binding: an event chosen by EventIndex, optional event
 * data, and a GPO port and state to drive. The two Visibility properties and Ports are computed on
 * each read from EventIndex and GPOPortCount.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace RFIDReaderTool.Common.Model
{
    [Serializable()]
    public class GPOTrigger
    {
        public Int64 TriggerID { get; set; }

        public int EventIndex { get; set; }

        public string EventType { get; set; }

        public string EventData { get; set; }

        public Visibility EventDataVisibility
        {
            get
            {
                Visibility visible = Visibility.Collapsed;
                // Event data is shown only for MATCH_TAG, NO_MATCH_TAG and NO_TAG_FOUND_WITHIN.
                // The default EventIndex of 0 matches no event type, so both data and units start
                // collapsed.
                if (EventIndex == MATCH_TAG || EventIndex == NO_MATCH_TAG || EventIndex == NO_TAG_FOUND_WITHIN)
                    visible = Visibility.Visible;
                return visible;
            }
        }

        public Visibility EventDataUnitsVisibility
        {
            get
            {
                Visibility visible = Visibility.Collapsed;
                if (EventIndex == NO_TAG_FOUND_WITHIN)
                    visible = Visibility.Visible;
                return visible;
            }
        }

        public int GPOPortCount { get; set; }

        private List<UInt16> ports;
        public List<UInt16> Ports
        {
            get
            {
                // Rebuilds and returns the same list instance on every read: GPOPortCount 3 gives
                // 1, 2, 3, and a count of 0 or less gives an empty list. Any reference taken from
                // an earlier read sees the new contents.
                ports.Clear();
                for (UInt16 i = 1; i <= GPOPortCount; i++)
                {
                    ports.Add(i);
                }
                return ports;
            }
        }

        public UInt16 Port { get; set; }

        public bool State { get; set; }

        public GPOTrigger()
        {
            EventIndex = 0;
            EventType = "";
            EventData = "";
            Port = 0;
            State = false;
            ports = new List<ushort>();
        }

        #region EventTypes
        public static int ANY_TAG_ATL = 1;
        public static int SOME_TAG_MISSING_ATL = 2;
        public static int NO_TAG_ATL = 3;
        public static int ALL_TAG_ATL = 4;
        public static int MATCH_TAG = 5;
        public static int NO_MATCH_TAG = 6;
        public static int NO_TAG_FOUND_WITHIN = 7;
        public static int READ_START = 8;
        public static int READ_STOP = 9;
        #endregion
    }
}
