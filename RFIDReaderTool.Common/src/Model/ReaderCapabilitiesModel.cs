/*
 * Holds one reader's capability description as a plain property bag behind IReaderCapabilities:
 * identification and firmware, RF mode and hopping data, power, sensitivity and duty-cycle tables,
 * port and antenna counts, and feature flags. No member computes or validates anything; whoever
 * fills the model sets each value, and anything left unset keeps its default of false, 0 or null.
 */
using rfid.api;
using RFIDReaderTool.Common.Interface;

namespace RFIDReaderTool.Common.Model
{
    public class ReaderCapabilitiesModel : IReaderCapabilities
    {
        /// <summary>
        /// Stored exactly as assigned; the model neither builds nor checks this table.
        /// </summary>
        public RFModes RFModes
        {
            get;
            set;
        }

        public FrequencyHopInfo FrequencyHopInfo
        {
            get;
            set;
        }

        public ReaderCapabilities.ReaderIdentification ReaderID
        {
            get;
            set;
        }

        /// <summary>
        /// Like every Is...Supported flag here, this reads false until assigned, so an unfilled
        /// model reports the feature as unsupported.
        /// </summary>
        public bool IsSledBatteryStatusSupported
        {
            get;
            set;
        }

        public bool IsPeriodicTagReportsSupported
        {
            get;
            set;
        }

        public bool IsTagPhaseReportingSupported
        {
            get;
            set;
        }

        public bool IsZoneSuppported
        {
            get;
            set;
        }

        public bool IsTagMovingStationarySupported
        {
            get;
            set;
        }

        public bool IsAntennaRFConfigSupported
        {
            get;
            set;
        }

        public bool IsTagInventoryStateAwareSingulationSupported
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 0 and is not compared with any other member.
        /// </summary>
        public int MaxNumPreFilters
        {
            get;
            set;
        }

        public bool IsImpinjCommandSupported
        {
            get;
            set;
        }

        public int CountryCode
        {
            get;
            set;
        }

        public COMMUNICATION_STANDARD CommunicationStandard
        {
            get;
            set;
        }

        /// <summary>
        /// The getter hands back the same array instance that was assigned, so a caller changing
        /// its elements changes what every other user of this model sees; null until set.
        /// </summary>
        public int[] TransmitPowerLevelValues
        {
            get;
            set;
        }

        public bool IsHoppingEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Null until set; nothing here ties its contents to IsHoppingEnabled.
        /// </summary>
        public int[] FixedFreqValues
        {
            get;
            set;
        }

        public bool IsTagEventReportingSupported
        {
            get;
            set;
        }

        public int MaxNumOperationsInAccessSequence
        {
            get;
            set;
        }

        public bool IsFujitsuCommandSupported
        {
            get;
            set;
        }

        public bool IsTagLocationingSupported
        {
            get;
            set;
        }

        public bool IsRssiFilterSupported
        {
            get;
            set;
        }

        /// <summary>
        /// Null until assigned; no format is enforced.
        /// </summary>
        public string FirwareVersion
        {
            get;
            set;
        }

        public string ModelName
        {
            get;
            set;
        }

        /// <summary>
        /// Not checked against the port counts or the lengths of any array in this model.
        /// </summary>
        public int NumAntennaSupported
        {
            get;
            set;
        }

        public int NumGPIPorts
        {
            get;
            set;
        }

        public int NumGPOPorts
        {
            get;
            set;
        }

        public bool IsUTCClockSupported
        {
            get;
            set;
        }

        public int[] ReceiveSensitivityValues
        {
            get;
            set;
        }

        public bool IsNXPCommandSupported
        {
            get;
            set;
        }

        /// <summary>
        /// Shared by reference like the other arrays; null until assigned.
        /// </summary>
        public ReaderModuleVersion[] Versions
        {
            get;
            set;
        }

        public bool IsBlockEraseSupported
        {
            get;
            set;
        }

        public bool IsBlockWriteSupported
        {
            get;
            set;
        }

        public bool IsRecommissionSupported
        {
            get;
            set;
        }

        public bool IsBlockPermalockSupported
        {
            get;
            set;
        }

        public bool IsWriteUMISupported
        {
            get;
            set;
        }

        public bool IsRadioPowerControlSupported
        {
            get;
            set;
        }

        public bool IsRadioTransmitDelaySupported
        {
            get;
            set;
        }

        /// <summary>
        /// Being ushort, each entry lies in 0 to 65535; null until assigned.
        /// </summary>
        public ushort[] DutyCycleValues
        {
            get;
            set;
        }
    }
}
