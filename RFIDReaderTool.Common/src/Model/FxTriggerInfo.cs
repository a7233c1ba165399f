/*
 * Holds a serializable snapshot of a reader's start, stop, report and autonomous tag-event trigger
 * settings as plain bools, ints and strings shaped like form controls. The constructor reads the
 * reader's triggerInfo into these fields once, after which they can be edited or serialized.
 * SetReaderTriggerInfo writes them onto the triggerInfo of whichever reader it is given. The
 * rfid.api object sits in a NonSerialized field, so a serialized instance carries only the public
 * fields.
 */
using RFIDReaderTool.Common.Interface;
using System;
using rfidapi = rfid.api;

namespace RFIDReaderTool.Common.Model
{
    [Serializable()]
    public class FxTriggerInfo
    {
        /// <summary>
        /// Used only by PopulateFxTriggerInfo; SetReaderTriggerInfo writes through the reader
        /// passed to it instead.
        /// </summary>
        [NonSerialized]
        private rfidapi.TriggerInfo _triggerInfo;

        /// <summary>
        /// Each IsChecked flag stands for one trigger type; a freshly loaded snapshot sets at most
        /// one start flag and at most one stop flag, since each flag compares the same single Type
        /// value.
        /// </summary>
        public bool startTriggerImmediateIsChecked;
        public bool startTriggerGPIIsChecked;
        public int startTriggerGpiPortSelectedItem;
        public bool startTriggerGpiStateGPIOValue;

        public bool stopTriggerImmediateIsChecked;
        public bool stopTriggerTagObservationIsChecked;
        /// <summary>
        /// N and duration values are kept as ToString text so they can be edited and later parsed
        /// back by SetReaderTriggerInfo.
        /// </summary>
        public string stopTriggerTagObservationNText;
        public bool stopTriggerNumAttemptsIsChecked;
        public string stopTriggerNumAttemptsNText;
        public bool stopTriggerDurationIsChecked;
        public string stopTriggerDurationNText;
        public bool stopTriggerGPIIsChecked;
        public int stopTriggerGpiPortSelectedItem;
        public bool stopTriggerGpiStateGPIOValue;

        public string reportTriggerTagsText;
        public string reportTriggerSecText;

        // Autonomous Mode fields
        public bool autonomousModeIsChecked;
        /// <summary>
        /// 0, 1 and 2 stand for the NEVER, IMMEDIATE and MODERATED new-tag-event modes, mapped in
        /// both directions by the two methods below.
        /// </summary>
        public int autonomousModeEventTypeSelectedIndex;
        public string autonomousModeEventValueText;

        /// <summary>
        /// Reads fxReader.triggerInfo immediately, so the reader's trigger info must be non-null at
        /// construction.
        /// </summary>
        public FxTriggerInfo(IReader fxReader)
        {
            _triggerInfo = fxReader.triggerInfo;
            PopulateFxTriggerInfo();
        }

        /// <summary>
        /// Sets this object's values from the fx rfid readers original _TriggerInfo object.
        /// </summary>
        private void PopulateFxTriggerInfo()
        {
            startTriggerImmediateIsChecked = _triggerInfo.StartTrigger.Type == rfidapi.START_TRIGGER_TYPE.IMMEDIATE;
            startTriggerGPIIsChecked = _triggerInfo.StartTrigger.Type == rfidapi.START_TRIGGER_TYPE.GPI_TRIGGER;
            startTriggerGpiPortSelectedItem = _triggerInfo.StartTrigger.GPI.PortNumber;
            startTriggerGpiStateGPIOValue = _triggerInfo.StartTrigger.GPI.GPIEvent;
            stopTriggerImmediateIsChecked = _triggerInfo.StopTrigger.Type == rfidapi.STOP_TRIGGER_TYPE.IMMEDIATE;
            stopTriggerTagObservationIsChecked = _triggerInfo.StopTrigger.Type == rfidapi.STOP_TRIGGER_TYPE.UNIQUE_TAG_OBSERVATION;
            stopTriggerTagObservationNText = _triggerInfo.StopTrigger.TagObservation.N.ToString();
            stopTriggerNumAttemptsIsChecked = _triggerInfo.StopTrigger.Type == rfidapi.STOP_TRIGGER_TYPE.N_ATTEMPTS;
            stopTriggerNumAttemptsNText = _triggerInfo.StopTrigger.NumAttempts.N.ToString();
            stopTriggerDurationIsChecked = _triggerInfo.StopTrigger.Type == rfidapi.STOP_TRIGGER_TYPE.DURATION;
            stopTriggerDurationNText = _triggerInfo.StopTrigger.Duration.ToString();
            stopTriggerGPIIsChecked = _triggerInfo.StopTrigger.Type == rfidapi.STOP_TRIGGER_TYPE.GPI_TRIGGER;
            stopTriggerGpiPortSelectedItem = _triggerInfo.StopTrigger.GPI.PortNumber;
            stopTriggerGpiStateGPIOValue = _triggerInfo.StopTrigger.GPI.GPIEvent;
            reportTriggerTagsText = _triggerInfo.TagReportTrigger.ToString();
            reportTriggerSecText = _triggerInfo.ReportTriggers.Period.ToString();

            // Autonomous Mode fields
            autonomousModeIsChecked = _triggerInfo.EnableTagEventReport;
            // If ReportNewTagEvent is none of the three listed values, no branch runs and the
            // index keeps its current value, which is 0 for a new object.
            if (_triggerInfo.TagEventReportInfo.ReportNewTagEvent == rfidapi.TAG_EVENT_REPORT_TRIGGER.NEVER)
                autonomousModeEventTypeSelectedIndex = 0;
            if (_triggerInfo.TagEventReportInfo.ReportNewTagEvent == rfidapi.TAG_EVENT_REPORT_TRIGGER.IMMEDIATE)
                autonomousModeEventTypeSelectedIndex = 1;
            if (_triggerInfo.TagEventReportInfo.ReportNewTagEvent == rfidapi.TAG_EVENT_REPORT_TRIGGER.MODERATED)
                autonomousModeEventTypeSelectedIndex = 2;
            // The moderated timeout text is copied whatever the event type, so it is kept in the
            // snapshot even when unused.
            autonomousModeEventValueText = _triggerInfo.TagEventReportInfo.NewTagEventModeratedTimeoutMilliseconds.ToString();
        }

        /// <summary>
        /// Writes the fields back in a fixed order, so within the start group and within the stop
        /// group a later checked flag overwrites the Type set by an earlier one. If both
        /// stopTriggerImmediateIsChecked and stopTriggerDurationIsChecked are true, the reader ends
        /// up with DURATION. When no flag in a group is checked, that group's Type stays as the
        /// reader had it.
        /// </summary>
        public void SetReaderTriggerInfo(IReader fxReader)
        {
            if (startTriggerImmediateIsChecked)
            {
                fxReader.triggerInfo.StartTrigger.Type = rfidapi.START_TRIGGER_TYPE.IMMEDIATE;
            }

            if (startTriggerGPIIsChecked)
            {
                fxReader.triggerInfo.StartTrigger.Type = rfidapi.START_TRIGGER_TYPE.GPI_TRIGGER;
                // Caps the port at the reader's GPI count: with 4 GPI ports, a selected 6 becomes
                // 4 while 2 stays 2.
                fxReader.triggerInfo.StartTrigger.GPI.PortNumber = startTriggerGpiPortSelectedItem >= fxReader.Config.GPI.Length ? fxReader.Config.GPI.Length : startTriggerGpiPortSelectedItem;
                fxReader.triggerInfo.StartTrigger.GPI.GPIEvent = startTriggerGpiStateGPIOValue;
            }

            if (stopTriggerImmediateIsChecked)
            {
                fxReader.triggerInfo.StopTrigger.Type = rfidapi.STOP_TRIGGER_TYPE.IMMEDIATE;
            }

            if (stopTriggerTagObservationIsChecked)
            {
                fxReader.triggerInfo.StopTrigger.Type = rfidapi.STOP_TRIGGER_TYPE.UNIQUE_TAG_OBSERVATION;
                // The Type is set even when parsing fails, and N then keeps the reader's previous
                // value; text such as "abc" or "70000", which exceeds UInt16, leaves it unchanged.
                ushort num = 0;
                if (UInt16.TryParse(stopTriggerTagObservationNText, out num))
                {
                    fxReader.triggerInfo.StopTrigger.TagObservation.N = num;
                }
            }

            if (stopTriggerNumAttemptsIsChecked)
            {
                fxReader.triggerInfo.StopTrigger.Type = rfidapi.STOP_TRIGGER_TYPE.N_ATTEMPTS;
                ushort num = 0;
                if (UInt16.TryParse(stopTriggerNumAttemptsNText, out num))
                {
                    fxReader.triggerInfo.StopTrigger.NumAttempts.N = num;
                }
            }

            if (stopTriggerDurationIsChecked)
            {
                fxReader.triggerInfo.StopTrigger.Type = rfidapi.STOP_TRIGGER_TYPE.DURATION;
                UInt32 num = 0;
                if (UInt32.TryParse(stopTriggerDurationNText, out num))
                {
                    fxReader.triggerInfo.StopTrigger.Duration = num;
                }
            }

            if (stopTriggerGPIIsChecked)
            {
                fxReader.triggerInfo.StopTrigger.Type = rfidapi.STOP_TRIGGER_TYPE.GPI_TRIGGER;
                // Applies the same GPI port cap as the start trigger.
                fxReader.triggerInfo.StopTrigger.GPI.PortNumber = stopTriggerGpiPortSelectedItem >= fxReader.Config.GPI.Length ? fxReader.Config.GPI.Length : stopTriggerGpiPortSelectedItem;
                fxReader.triggerInfo.StopTrigger.GPI.GPIEvent = stopTriggerGpiStateGPIOValue;
            }

            // Blank report text is skipped and unparsable text is ignored, so the reader's
            // existing report values stay in place.
            if (string.IsNullOrWhiteSpace(reportTriggerTagsText) == false)
            {
                UInt32 num = 0;
                if (UInt32.TryParse(reportTriggerTagsText, out num))
                {
                    fxReader.triggerInfo.TagReportTrigger = num;
                }
            }

            if (string.IsNullOrWhiteSpace(reportTriggerSecText) == false)
            {
                UInt32 num = 0;
                if (UInt32.TryParse(reportTriggerSecText, out num))
                {
                    fxReader.triggerInfo.ReportTriggers.Period = num;
                }
            }

            // Tag-event reporting is always set from the flag, but the mode changes only for index
            // 0 to 2; any other index leaves the reader's mode as it was.
            fxReader.triggerInfo.EnableTagEventReport = autonomousModeIsChecked;
            if (autonomousModeEventTypeSelectedIndex == 0)
                fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent = rfidapi.TAG_EVENT_REPORT_TRIGGER.NEVER;
            if (autonomousModeEventTypeSelectedIndex == 1)
                fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent = rfidapi.TAG_EVENT_REPORT_TRIGGER.IMMEDIATE;
            if (autonomousModeEventTypeSelectedIndex == 2)
            {
                fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent = rfidapi.TAG_EVENT_REPORT_TRIGGER.MODERATED;
                // The timeout is written only for the moderated mode and only when the text parses
                // as a UInt16.
                ushort num = 0;
                if (UInt16.TryParse(autonomousModeEventValueText, out num))
                {
                    fxReader.triggerInfo.TagEventReportInfo.NewTagEventModeratedTimeoutMilliseconds = num;
                }
            }
        }
    }
}
