/*
 * Firmware update progress for one scanner, with a current value inside a range that defaults to 0
 * to 100.
 */
using System;
namespace RFIDReaderTool.ConfigSettings
{
    public class ProgressInfoEventArgs : EventArgs
    {
        public int ScannerId { get; set; } = 1;
        public int Maximum { get; set; } = 100;
        public int Minimum { get; set; }
        public int CurrentValue { get; set; }
    }
}
