/*
 * Describes what a reader supports: feature flags, antenna and GPIO port counts, firmware and
 * model strings, and arrays of allowed values for transmit power, receive sensitivity, fixed
 * frequencies and duty cycle. Every member has a setter, so any code holding the interface can
 * overwrite a capability value.
 */
using rfid.api;

namespace RFIDReaderTool.Common.Interface
{
    public interface IReaderCapabilities
    {
        /// <summary>
        /// RF modes, frequency hop info and reader identification are whole objects rather than
        /// flags.
        /// </summary>
        RFModes RFModes { get; set; }
        FrequencyHopInfo FrequencyHopInfo { get; set; }
        ReaderCapabilities.ReaderIdentification ReaderID { get; set; }

        bool IsSledBatteryStatusSupported { get; set; }

        bool IsPeriodicTagReportsSupported { get; set; }

        bool IsTagPhaseReportingSupported { get; set; }

        bool IsZoneSuppported { get; set; }

        bool IsTagMovingStationarySupported { get; set; }

        bool IsAntennaRFConfigSupported { get; set; }

        bool IsTagInventoryStateAwareSingulationSupported { get; set; }

        int MaxNumPreFilters { get; set; }

        bool IsImpinjCommandSupported { get; set; }

        int CountryCode { get; set; }

        COMMUNICATION_STANDARD CommunicationStandard { get; set; }

        /// <summary>
        /// Allowed values come as arrays; a null or empty array lists no entries, so code that
        /// indexes into them has to check the length first.
        /// </summary>
        int[] TransmitPowerLevelValues { get; set; }

        bool IsHoppingEnabled { get; set; }

        int[] FixedFreqValues { get; set; }

        bool IsTagEventReportingSupported { get; set; }

        int MaxNumOperationsInAccessSequence { get; set; }

        bool IsFujitsuCommandSupported { get; set; }

        bool IsTagLocationingSupported { get; set; }

        bool IsRssiFilterSupported { get; set; }

        /// <summary>
        /// The members are named FirwareVersion and IsZoneSuppported, and callers must use those
        /// exact names.
        /// </summary>
        string FirwareVersion { get; set; }

        string ModelName { get; set; }

        int NumAntennaSupported { get; set; }

        int NumGPIPorts { get; set; }

        int NumGPOPorts { get; set; }

        bool IsUTCClockSupported { get; set; }

        int[] ReceiveSensitivityValues { get; set; }

        bool IsNXPCommandSupported { get; set; }

        /// <summary>
        /// Firmware versions are an array of ReaderModuleVersion entries rather than the single
        /// FirwareVersion string above.
        /// </summary>
        ReaderModuleVersion[] Versions { get; set; }

        bool IsBlockEraseSupported { get; set; }

        bool IsBlockWriteSupported { get; set; }

        bool IsRecommissionSupported { get; set; }

        bool IsBlockPermalockSupported { get; set; }

        bool IsWriteUMISupported { get; set; }

        bool IsRadioPowerControlSupported { get; set; }

        bool IsRadioTransmitDelaySupported { get; set; }

        /// <summary>
        /// Duty cycle values are ushort, the same type as IConfig.DutyCycleIndex.
        /// </summary>
        ushort[] DutyCycleValues { get; set; }
    }
}
