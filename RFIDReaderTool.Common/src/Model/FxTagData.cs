/*
 * Holds one tag read as a plain ITagdata record with no logic of its own, so each settable
 * property carries only what a caller assigns. It mirrors HHTagData member for member.
 */
using rfid.api;
using RFIDReaderTool.Common.Interface;
using System;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// No access modifier, so the class is internal and only code in this assembly can create it.
    /// </summary>
    class FxTagData : ITagdata
    {
        public AccessOperationResult AccessOperationResult { get; set; }

        public LocationInfo LocationInfo { get; set; }

        public SeenTime SeenTime { get; set; }

        public int AccessOptErrorCode { get; set; }

        public TagZoneInfo TagZoneInfo { get; set; }

        public DateTime TagEventTimeStamp { get; set; }

        public TAG_EVENT TagEvent { get; set; }

        public uint MemoryBankDataAllocated { get; set; }

        public uint MemoryBankDataOffset { get; set; }

        public string MemoryBankData { get; set; }

        public MEMORY_BANK MemoryBank { get; set; }

        public ACCESS_OPERATION_STATUS OpStatus { get; set; }

        public ACCESS_OPERATION_CODE OpCode { get; set; }

        public ushort TagSeenCount { get; set; }

        public ushort AntennaID { get; set; }

        /// <summary>
        /// Signed byte, so any stored value lies between -128 and 127.
        /// </summary>
        public sbyte PeakRSSI { get; set; }

        public AntennaPortInfo AntennaPortInfo { get; set; }

        public ushort CRC { get; set; }

        public ushort XPC_W2 { get; set; }

        public ushort XPC_W1 { get; set; }

        public byte BrandValid { get; set; }

        public ushort PC { get; set; }

        public uint TagIDAllocated { get; set; }

        public string TagID { get; set; }

        /// <summary>
        /// Get-only auto property with no constructor to set it, so it is always false for this
        /// class.
        /// </summary>
        public bool ContainsLocationInfo { get; }

        public ushort ChannelIndex { get; set; }

        public short PhaseInfo { get; set; }
    }
}
