using System;

namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// Event information for status messages
    /// </summary>
    public class StatusMessageEventArgs : EventArgs
    {
        private string statusMessage;
        /// <summary>
        /// Parameterized Constructor for event args
        /// </summary>
        public StatusMessageEventArgs(string msg)
        {
            statusMessage = msg;
        }
        public string StatusMessage
        {
            get
            {
                return statusMessage;
            }
            set
            {
                statusMessage = value;
            }
        }
    }
   


}
