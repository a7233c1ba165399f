/*
 * Plain data holder for one RF mode of a reader, filled through its setters; RfMode reads its
 * identifier, BDR, modulation, PIE and Tari values to build a display description.
 */
using rfid.api;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// One entry of the RF mode table supported by a reader
    /// </summary>
    public class RFModeTableEntry
    {
        public RFModeTableEntry() { }

        public uint ModeIdentifier { get; set; }

        public uint BdrValue { get; set; }

        /// <summary>
        /// RfMode.ToString takes the last character of this value's enum name as the Miller digit,
        /// so renaming members changes the text.
        /// </summary>
        public MODULATION Modulation { get; set; }

        public DIVIDE_RATIO DivideRatio { get; set; }

        public FORWARD_LINK_MODULATION ForwardLinkModulationType { get; set; }

        public uint PieValue { get; set; }

        public uint MinTariValue { get; set; }

        public uint MaxTariValue { get; set; }

        public uint StepTariValue { get; set; }

        public SPECTRAL_MASK_INDICATOR SpectralMaskIndicator { get; set; }

        public bool EPCHAGTCConformance { get; set; }
    }
}
