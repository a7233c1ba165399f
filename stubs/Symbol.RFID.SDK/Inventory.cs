// Stand-in for the outside library Symbol.RFID.SDK (handheld RFID reader SDK): inventory, tag access and events.
// The tags in the field are RfidReader.TagPopulation, empty until a caller fills it; inventory reports those tags and
// tag access works on their memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symbol.RFID.SDK.Domain.Reader
{
    public partial class RfidReader
    {
        /// <summary>The tags in the reader's field.</summary>
        public List<TagDataReceivedEventArgs> TagPopulation { get; } = new List<TagDataReceivedEventArgs>();

        internal TagDataReceivedEventArgs FindTag(byte[] pattern)
        {
            string epc = pattern == null ? "" : BitConverter.ToString(pattern).Replace("-", "");
            TagDataReceivedEventArgs tag = TagPopulation.FirstOrDefault(t => string.Equals(t.EPCId, epc, StringComparison.OrdinalIgnoreCase));
            if (tag == null)
                throw new InvalidOperationException("No tag in field matches " + epc);
            return tag;
        }
    }

    public interface ITagData
    {
        string EPCId { get; }
        ushort PC { get; }
        sbyte RSSI { get; }
        int Phase { get; }
        int ChannelIndex { get; }
        ushort TagSeenCount { get; }
    }

    /// <summary>A tag as the reader reports it, with its memory.</summary>
    public class TagDataReceivedEventArgs : EventArgs, ITagData
    {
        public string EPCId { get; set; }
        public ushort PC { get; set; }
        public sbyte RSSI { get; set; }
        public int Phase { get; set; }
        public int ChannelIndex { get; set; }
        public ushort TagSeenCount { get; set; }
        /// <summary>Bank data read along with the tag by an access sequence.</summary>
        public List<TagAccessOperationInfo> TagAccessOperations { get; set; }
        /// <summary>The tag's memory banks; the EPC bank defaults to CRC, PC and EPC words.</summary>
        public Dictionary<MEMORY_BANK, byte[]> Memory { get; } = new Dictionary<MEMORY_BANK, byte[]>();

        internal byte[] Bank(MEMORY_BANK bank)
        {
            byte[] data;
            if (Memory.TryGetValue(bank, out data))
                return data;
            if (bank != MEMORY_BANK.EPC)
                return new byte[0];
            string hex = "0000" + PC.ToString("X4") + EPCId;
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }

    public class TagAccessOperationInfo
    {
        /// <summary>"epc", "tid", "user" or "access".</summary>
        public string MemoryBank { get; set; }
        /// <summary>Hex digits.</summary>
        public string MemoryBankData { get; set; }
    }

    public class ReadSessionBatchModeEventArgs : EventArgs { }

    public class BatteryStatusNotificationReceivedEventArgs : EventArgs
    {
        public int Level { get; set; }
    }

    public class PowerStatusNotificationReceivedEventArgs : EventArgs { }

    public class TemperatureStatusNotificationReceivedEventArgs : EventArgs { }

    public class ProximityPercentReceivedEventArgs : EventArgs
    {
        public int ProximityPercent { get; set; }
    }

    public class ReaderInventory
    {
        private readonly RfidReader reader;
        private readonly List<ITagData> readTags = new List<ITagData>();

        internal ReaderInventory(RfidReader reader) { this.reader = reader; }

        /// <summary>When false, TagDataReceived carries no tag and the tags are fetched with GetReadTags.</summary>
        public bool AttachTagDataWithTagDataReceivedEvent { get; set; }
        public bool IsRunning { get; private set; }

        public event EventHandler InventoryStarted;
        public event EventHandler InventoryStopped;
        public event EventHandler<TagDataReceivedEventArgs> TagDataReceived;
        public event EventHandler<ReadSessionBatchModeEventArgs> BatchMode;

        /// <summary>Starts an inventory, which reports every tag in the field once and runs until Stop.</summary>
        public void Perform()
        {
            Run(reader.TagPopulation.ToList());
        }

        internal void Run(List<TagDataReceivedEventArgs> tags)
        {
            if (IsRunning)
                throw new InvalidOperationException("Operation in progress");
            IsRunning = true;
            InventoryStarted?.Invoke(reader, EventArgs.Empty);
            foreach (TagDataReceivedEventArgs tag in tags)
            {
                // A tag read is seen at least once.
                tag.TagSeenCount = Math.Max((ushort)1, tag.TagSeenCount);
                lock (readTags)
                    readTags.Add(tag);
                TagDataReceived?.Invoke(reader, AttachTagDataWithTagDataReceivedEvent ? tag : new TagDataReceivedEventArgs());
            }
        }

        public void Stop()
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            InventoryStopped?.Invoke(reader, EventArgs.Empty);
        }

        /// <summary>Takes up to n of the tags read and not yet fetched.</summary>
        public List<ITagData> GetReadTags(int n)
        {
            lock (readTags)
            {
                List<ITagData> tags = readTags.Take(n).ToList();
                readTags.RemoveRange(0, tags.Count);
                return tags;
            }
        }

        public void PurgeTags()
        {
            lock (readTags)
                readTags.Clear();
        }
    }

    /// <summary>Locating a tag in the field reports its proximity from its RSSI: -100 dBm or weaker is 0%, 0 dBm is 100%.</summary>
    public class TagLocate
    {
        private readonly RfidReader reader;
        internal TagLocate(RfidReader reader) { this.reader = reader; }

        public event EventHandler<ProximityPercentReceivedEventArgs> ProximityPercentReceived;

        public void Perform(string tagId)
        {
            TagDataReceivedEventArgs tag = reader.TagPopulation.FirstOrDefault(t => string.Equals(t.EPCId, tagId, StringComparison.OrdinalIgnoreCase));
            if (tag != null)
                ProximityPercentReceived?.Invoke(reader, new ProximityPercentReceivedEventArgs { ProximityPercent = Math.Max(0, Math.Min(100, 100 + tag.RSSI)) });
        }

        public void Stop() { }
    }

    public class AccessOperations
    {
        internal AccessOperations(RfidReader reader)
        {
            TagRead = new TagReadOp(reader);
            TagWrite = new TagWriteOp(reader);
            TagLock = new TagLockOp(reader);
            TagKill = new TagKillOp(reader);
            Sequence = new AccessSequence(reader);
        }

        public TagReadOp TagRead { get; }
        public TagWriteOp TagWrite { get; }
        public TagLockOp TagLock { get; }
        public TagKillOp TagKill { get; }
        public AccessSequence Sequence { get; }
    }

    /// <summary>Reads Length words (0: to the end of the bank) from word Offset of the bank of the tag whose EPC is TagPattern.</summary>
    public class TagReadOp
    {
        private readonly RfidReader reader;
        internal TagReadOp(RfidReader reader) { this.reader = reader; }

        public MEMORY_BANK MemoryBank { get; set; }
        public short Offset { get; set; }
        public short Length { get; set; }
        public string Password { get; set; }
        public byte[] TagPattern { get; set; }
        public byte[] TagData { get; set; }

        public void Perform()
        {
            TagData = null;
            byte[] bank = reader.FindTag(TagPattern).Bank(MemoryBank);
            int start = Math.Min(Offset * 2, bank.Length);
            int count = Length == 0 ? bank.Length - start : Math.Min(Length * 2, bank.Length - start);
            TagData = bank.Skip(start).Take(count).ToArray();
        }
    }

    /// <summary>Writes TagData at word Offset of the bank of the tag whose EPC is TagPattern.</summary>
    public class TagWriteOp
    {
        private readonly RfidReader reader;
        internal TagWriteOp(RfidReader reader) { this.reader = reader; }

        public MEMORY_BANK MemoryBank { get; set; }
        public short Offset { get; set; }
        public string Password { get; set; }
        public byte[] TagPattern { get; set; }
        public byte[] TagData { get; set; }

        public void Perform()
        {
            TagDataReceivedEventArgs tag = reader.FindTag(TagPattern);
            byte[] bank = tag.Bank(MemoryBank);
            byte[] written = new byte[Math.Max(bank.Length, Offset * 2 + TagData.Length)];
            Array.Copy(bank, written, bank.Length);
            Array.Copy(TagData, 0, written, Offset * 2, TagData.Length);
            tag.Memory[MemoryBank] = written;
            if (MemoryBank == MEMORY_BANK.EPC)
                tag.EPCId = BitConverter.ToString(written, 4).Replace("-", "");
        }
    }

    public class TagLockOp
    {
        private readonly RfidReader reader;
        internal TagLockOp(RfidReader reader) { this.reader = reader; }

        public LOCK_MEMORY_BANK MemoryBank { get; set; }
        public ACCESS_PERMISSIONS Permission { get; set; }
        public string Password { get; set; }
        public byte[] TagPattern { get; set; }

        public void Perform()
        {
            reader.FindTag(TagPattern);
        }
    }

    /// <summary>A killed tag leaves the field.</summary>
    public class TagKillOp
    {
        private readonly RfidReader reader;
        internal TagKillOp(RfidReader reader) { this.reader = reader; }

        public string Password { get; set; }
        public byte[] TagPattern { get; set; }

        public void Perform()
        {
            reader.TagPopulation.Remove(reader.FindTag(TagPattern));
        }
    }

    public class AccessOperationReadInfo
    {
        public string TagPattern { get; set; }
        public MEMORY_BANK MemoryBank { get; set; }
        public int ByteOffset { get; set; }
        public int DataLength { get; set; }
        public string AccessPassword { get; set; }
    }

    /// <summary>Reads run on every tag of an inventory; each tag is reported with the banks read.</summary>
    public class AccessSequence
    {
        private readonly RfidReader reader;
        private readonly List<AccessOperationReadInfo> operations = new List<AccessOperationReadInfo>();
        internal AccessSequence(RfidReader reader) { this.reader = reader; }

        public void Begin() { operations.Clear(); }

        public void Add(AccessOperationReadInfo operation) { operations.Add(operation); }

        public void End() { }

        public void DeleteAll() { operations.Clear(); }

        public void PerformSequence()
        {
            reader.Inventory.Run(reader.TagPopulation.Select(t => new TagDataReceivedEventArgs
            {
                EPCId = t.EPCId, PC = t.PC, RSSI = t.RSSI, Phase = t.Phase, ChannelIndex = t.ChannelIndex, TagSeenCount = t.TagSeenCount,
                TagAccessOperations = operations.Select(o => new TagAccessOperationInfo
                {
                    MemoryBank = o.MemoryBank.ToString().ToLower(),
                    MemoryBankData = BitConverter.ToString(t.Bank(o.MemoryBank).Skip(o.ByteOffset)
                        .Take(o.DataLength == 0 ? int.MaxValue : o.DataLength).ToArray()).Replace("-", "")
                }).ToList()
            }).ToList());
        }
    }
}
