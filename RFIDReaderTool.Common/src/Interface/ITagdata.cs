/*
 * Describes one tag report: its ID and protocol words, antenna and signal readings, memory bank
 * data from an access operation with that operation's code, status and error code, and optional
 * zone, location, event and timing data.
 */
using System;
using rfid.api;

namespace RFIDReaderTool.Common.Interface
{
    public interface ITagdata
    {
        #region Public Properties
        AccessOperationResult AccessOperationResult { get; set; }
        LocationInfo LocationInfo { get; set; }
        SeenTime SeenTime { get; set; }
        int AccessOptErrorCode { get; set; }
        TagZoneInfo TagZoneInfo { get; set; }
        DateTime TagEventTimeStamp { get; set; }
        TAG_EVENT TagEvent  { get; set; }
        /// <summary>
        /// Memory bank data and the tag ID are strings, each paired with a separate uint allocation
        /// value.
        /// </summary>
        uint MemoryBankDataAllocated { get; set; }
        uint MemoryBankDataOffset { get; set; }
        string MemoryBankData { get; set; }
        MEMORY_BANK MemoryBank { get; set; }
        ACCESS_OPERATION_STATUS OpStatus { get; set; }
        ACCESS_OPERATION_CODE OpCode { get; set; }
        ushort TagSeenCount { get; set; }
        ushort AntennaID { get; set; }
        /// <summary>
        /// PeakRSSI is an sbyte, so it ranges from -128 to 127.
        /// </summary>
        sbyte PeakRSSI { get; set; }
        AntennaPortInfo AntennaPortInfo { get; set; }
        ushort CRC { get; set; }
        ushort XPC_W2 { get; set; }
        ushort XPC_W1 { get; set; }
        byte BrandValid { get; set; }
        ushort PC { get; set; }
        uint TagIDAllocated { get; set; }
        string TagID { get; set; }
        /// <summary>
        /// ContainsLocationInfo is get-only while LocationInfo is settable, so the implementation
        /// supplies the flag.
        /// </summary>
        bool ContainsLocationInfo { get; }
        ushort ChannelIndex { get; set; }
        short PhaseInfo { get; set; }
        #endregion
    }
}
