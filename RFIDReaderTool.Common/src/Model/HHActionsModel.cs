/*
 * Implements IActions for a handheld reader from the Symbol RFID SDK, wrapping the IRfidReader
 * given at construction. Only GetReadTags and PurgeTags reach the reader: the first converts the
 * SDK's ITagData list into rfid.api.TagData records, the second forwards to the reader's
 * inventory. The action-group properties and RF survey calls return null, and the prefilter and
 * stationary-tag methods do nothing.
 */
using System.Collections.Generic;
using RFIDReaderTool.Common.Interface;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.Common.Model
{
    public class HHActionsModel : IActions
    {
        private IRfidReader reader;

        public HHActionsModel(IRfidReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// Returns null, not an empty array, when the SDK gives no list or an empty one. Otherwise
        /// each tag yields one record per access operation that carried memory-bank data, or a
        /// single plain record when none did; three tags where one had EPC and TID reads give four
        /// records.
        /// </summary>
        public rfid.api.TagData[] GetReadTags(int numberOfTags)
        {
            List<ITagData> tags = reader.Inventory.GetReadTags(numberOfTags);
            if (tags == null || tags.Count == 0)
            {
                return null;
            }
            List<rfid.api.TagData> tagInfo = new List<rfid.api.TagData>();

            foreach (ITagData tag in tags)
            {
                rfid.api.TagData info = new rfid.api.TagData();
                info.TagID = tag.EPCId;
                info.ChannelIndex = (ushort)tag.ChannelIndex;
                info.PC = tag.PC;
                info.PeakRSSI = tag.RSSI;
                info.TagSeenCount = tag.TagSeenCount;
                info.AntennaID = (ushort)1;

                bool hasMemoryBankInfo = false;

                try
                {
                    // The access operations are reached by casting the tag through object to
                    // TagDataReceivedEventArgs; when that cast or any later step throws, the empty
                    // catch swallows it, keeping records already added, and the plain record is
                    // used only if none were.
                    List<TagAccessOperationInfo> tagAccessOperations = ((TagDataReceivedEventArgs)(object)tag).TagAccessOperations;
                    if (tagAccessOperations != null && tagAccessOperations.Count > 0)
                    {
                        foreach (TagAccessOperationInfo operation in tagAccessOperations)
                        {
                            rfid.api.TagData memoryBankInfo = new rfid.api.TagData();
                            // Operations with null or empty data add no record and do not set
                            // hasMemoryBankInfo.
                            if (!string.IsNullOrEmpty(operation.MemoryBankData))
                            {
                                // Bank names other than these three lowercase strings match no
                                // case, leaving MemoryBank as the new TagData had it; the record
                                // is still added.
                                switch (operation.MemoryBank)
                                {
                                    case "epc":
                                        memoryBankInfo.MemoryBank = rfid.api.MEMORY_BANK.MEMORY_BANK_EPC;
                                        break;
                                    case "user":
                                        memoryBankInfo.MemoryBank = rfid.api.MEMORY_BANK.MEMORY_BANK_USER;
                                        break;
                                    case "tid":
                                        memoryBankInfo.MemoryBank = rfid.api.MEMORY_BANK.MEMORY_BANK_TID;
                                        break;
                                }

                                memoryBankInfo.TagID = tag.EPCId;
                                memoryBankInfo.ChannelIndex = (ushort)tag.ChannelIndex;
                                memoryBankInfo.PC = tag.PC;
                                memoryBankInfo.PhaseInfo = (short)tag.Phase;
                                memoryBankInfo.PeakRSSI = tag.RSSI;
                                memoryBankInfo.TagSeenCount = tag.TagSeenCount;
                                memoryBankInfo.AntennaID = (ushort)1;
                                memoryBankInfo.MemoryBankData = operation.MemoryBankData;
                                // The status is set here for every record; the SDK operation's own
                                // result is not read.
                                memoryBankInfo.OpStatus = rfid.api.ACCESS_OPERATION_STATUS.ACCESS_SUCCESS;

                                tagInfo.Add(memoryBankInfo);
                                hasMemoryBankInfo = true;
                            }
                        }
                    }
                }
                catch { }
                // The plain record is added only when no memory-bank record was, so a tag is never
                // reported in both forms.
                if (!hasMemoryBankInfo)
                {
                    tagInfo.Add(info);
                }
            }

            return tagInfo.ToArray();
        }

        /// <summary>
        /// Empty body: calling it sends nothing to the reader.
        /// </summary>
        public void DeleteAllPrefilters()
        {
            
        }

        // The fixed-reader action groups and RF survey do not exist on a handheld.
        public rfid.api.Inventory Inventory => null;

        public rfid.api.RFSurvey RFSurvey => null;

        public rfid.api.TagAccess TagAccess => null;

        public rfid.api.PreFilters PreFilters => null;

        public rfid.api.TagLocationing TagLocationing => null;

        public rfid.api.BrandIDCheck BrandIdChk => null;

        /// <summary>
        /// Like the properties above, the survey methods return null whatever is passed.
        /// </summary>
        public rfid.api.RFSurveyData GetRFSurvey()
        {
            return null;
        }

        public rfid.api.RFSurveyData[] GetRFSurveyData(int dataCount)
        {
            return null;
        }

        /// <summary>
        /// Reports true unconditionally; an exception from the SDK call propagates to the caller.
        /// </summary>
        public bool PurgeTags()
        {
            reader.Inventory.PurgeTags();
            return true;
        }

        /// <summary>
        /// Empty body: no stationary-tag query is made.
        /// </summary>
        public void GetstationaryTags()
        {
        }
    }
}
