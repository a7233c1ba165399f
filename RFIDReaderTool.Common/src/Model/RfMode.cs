using System;
using System.Text;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Wraps an RF mode table entry of a reader and gives a readable description of it
    /// </summary>
    public class RfMode
    {
        private RFModeTableEntry rfModeTableEntry;
        public uint minTari;
        public uint modeId;
        public uint RFModeTableIndex;
        private Encoding textencoding = Encoding.GetEncoding("iso-8859-1");

        /// <summary>
        /// This overload leaves RFModeTableIndex at 0.
        /// </summary>
        public RfMode(RFModeTableEntry rfmte)
        {
            this.rfModeTableEntry = rfmte;
            this.minTari = rfmte.MinTariValue;
            this.modeId = rfmte.ModeIdentifier;
        }

        public RfMode(RFModeTableEntry rfmte, uint RFModeTableIndex)
        {
            this.rfModeTableEntry = rfmte;
            this.minTari = rfmte.MinTariValue;
            this.modeId = rfmte.ModeIdentifier;
            this.RFModeTableIndex = RFModeTableIndex;
        }

        public override string ToString()
        {
            string description = string.Empty;
            string modulation = string.Empty;
            // The unit label is built through the Latin-1 encoding held in textencoding.
            string unit = textencoding.GetString(new byte[] { 181, 83 });

            // Any exception returns the text built so far.
            try
            {
                // the last character of the modulation name gives the Miller value ("MV_4" gives 4,
                // "FM0" gives 0)
                modulation = rfModeTableEntry.Modulation.ToString();
                modulation = modulation.Substring(modulation.Length - 1);

                description = "Mode " + rfModeTableEntry.ModeIdentifier.ToString() + ": ";
                // A Miller value of "0" gets an "F" prefix, giving "FM0"; others read like "M4".
                if (modulation == "0")
                    description += "F";
                description = description + "M" + modulation + "/";
                // Example: mode 3, Miller 4, BdrValue 250000, MaxTariValue 25000 and PieValue 2000
                // give "Mode 3: M4/250K Tari: 25 <unit>, (PIE: 2.0)". The decimal separator
                // follows the current culture.
                description = description + (rfModeTableEntry.BdrValue / 1000d).ToString("0.###") + "K ";
                description = description + "Tari: " + (rfModeTableEntry.MaxTariValue / 1000d).ToString() + " " + unit + ", ";
                description = description + "(PIE: " + (rfModeTableEntry.PieValue / 1000d).ToString("0.0##") + ")";
            }
            catch
            {
            }

            return description;
        }
    }
}
