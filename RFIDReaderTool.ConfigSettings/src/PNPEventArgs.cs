/*
 * Event data for plug-and-play notifications, carrying a scanner ID, a short event type and a
 * status string.
 */
using System;
namespace RFIDReaderTool.ConfigSettings
{
    public class PNPEventArgs : EventArgs
    {
        #region Constructor
        public PNPEventArgs()
        {
        }

        /// <summary>
        /// Sets only the status; EventType stays 0 and ScannerId stays 1.
        /// </summary>
        public PNPEventArgs(string statusArgs)
        {
            this.status = statusArgs;
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// Defaults to 1, not 0, when no sender sets it.
        /// </summary>
        public int ScannerId { get; set; } = 1;
        public short EventType
        {
            get { return this.eventType; }
            set { this.eventType = value; }
        }

        public string Status
        {
            get { return this.status; }
            set { this.status = value; }
        }
        #endregion Properties

        #region Declaration
        private short eventType = 0;
        private string status = "";
        #endregion Declaration

    }
}
