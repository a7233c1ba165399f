using System;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Holds the sequence for the Beams of an antenna
    /// </summary>
    /// <member_list>
    /// <member type="property" name="antennaBeamSequenceStr" datatype="string">Container for Antenna Beam Sequence</member>
    /// <member type="property" name="antennaBeamSequenceSet" datatype="bool">Set only after confirmed beam sequence for given reader and can be utilized further</member>
    /// <member type="internal property" name="numOfBeamsInSequence" datatype="UInt16">Internally used only, track number of items in sequence</member>
    /// </member_list>
    public class AARAntennaBeamSequence
    {
        /// <summary>
        /// Container for string sequence for all beams
        /// </summary>
        public string antennaBeamSequenceStr { get; set; }

        public bool antennaBeamSequenceSet { get; set; }

        internal UInt16 numOfBeamsInSequence { get; set; }

        /// <summary> Default Constructor </summary>
        internal AARAntennaBeamSequence()
        {
            initiateAntennaBeamSequence();
        }

        /// <summary>
        /// Resets all three members to their empty state. The constructor calls this, so a new
        /// sequence always starts unconfirmed, with an empty string and zero beams.
        /// </summary>
        internal void initiateAntennaBeamSequence()
        {
            antennaBeamSequenceStr = string.Empty;
            antennaBeamSequenceSet = false;
            numOfBeamsInSequence = 0;
        }
    }

}
