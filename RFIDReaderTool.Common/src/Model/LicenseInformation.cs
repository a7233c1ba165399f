/*
 * Serializable holder of license acquisition settings: acquire type, server type, server URL,
 * activation ID and an InstallRunApp flag, with no logic of its own.
 */
using System;

namespace RFIDReaderTool.Common.Model
{
    [Serializable]
    public class LicenseInformation
    {
        public string AcquireType { get; set; }
        public string ServerType { get; set; }
        public string ServerURL { get; set; }
        public string ActivationID { get; set; }
        /// <summary>
        /// InstallRunApp setting.
        /// </summary>
        public bool InstallRunApp { get; set; }
    }
}
