/*
 * Declares the event side of a reader: boolean switches that choose which notifications and
 * attached data are wanted, two host name values, and the events subscribers attach to. ReadNotify
 * and StatusNotify use delegate types from the Events class, the inventory start and stop events
 * use plain EventHandler, and BatchMode carries ReadSessionBatchModeEventArgs.
 */
using System;
using rfid.api;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.Common.Interface
{
    public interface IEvents
    {
        #region Public Properties
        //Notifications
        bool NotifyTemperatureAlarmEvent { get; set; }

        bool AttachRFSurveyDataWithReadEvent { get; set; }

        bool AttachTagDataWithReadEvent { get; set; }

        bool NotifyReaderDisconnectEvent { get; set; }

        bool NotifyReaderExceptionEvent { get; set; }

        bool NotifyAccessStopEvent { get; set; }

        bool NotifyDebugInfoEvent { get; set; }

        bool NotifyEASAlarmEvent { get; set; }

        bool NotifyAccessStartEvent { get; set; }

        bool NotifyRFSurveyStopEvent { get; set; }

        bool NotifyRFSurveyStartEvent { get; set; }

        bool NotifyInventoryStopEvent { get; set; }

        bool NotifyInventoryStartEvent { get; set; }

        bool NotifyAntennaEvent { get; set; }

        bool NotifyBufferFullEvent { get; set; }

        bool NotifyBufferFullWarningEvent { get; set; }

        bool NotifyGPIEvent { get; set; }

        bool NotifyHandheldTriggerEvent { get; set; }

        /// <summary>
        /// Both host names are get-only here, while IReader declares settable properties with the
        /// same names.
        /// </summary>
        string HostName { get; }

        string DisplayedHostName { get; }

        #endregion
        #region Events

        event Events.ReadNotifyHandler ReadNotify;

        event Events.StatusNotifyHandler StatusNotify;

        event EventHandler InventoryStarted;

        event EventHandler InventoryStopped;

        event EventHandler<ReadSessionBatchModeEventArgs> BatchMode;
        #endregion
    }
}
