using System;
using System.Collections.Generic;
using System.ComponentModel;
using rfid.api;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Holds count information for ZoneIDs to a respective tagID for the antenna in which these reads occurred
    /// </summary>
    /// 
    /// Counters for the antenna reads per zone as well as the zone that a tag is in is respectively
    /// accounted for the entire reader zone / tag quantity counters here
    /// 
    /// <child class="AntennaCount" objType="object" num="0-"></child>
    /// <member_list>
    /// <member type="property" name="readCount" datatype="UInt32">Sum of reads on this zone across all antenna's on this reader</member>
    /// <member type="property" name="tagCount" datatype="UInt32">Sum of unique tags read on this zone across all antenna's on this reader</member>
    /// <member type="property" name="zoneId" datatype="UInt16">Zone Key Identifier (ID)</member>
    /// <member type="property" name="uniqueTagZoneStatisticsDictionary" datatype="Dictionary<string, TagStatistics>">Hash key/pairing to unique tag ID and respective TagStatistics class object which holds a respective antenna zone counter grid (antenna key to antennaCount pairing)</member>
    /// <member type="property" name="zoneAntennaCount" datatype="AntennaCount[]">Array of AntennaCounts, length = MAX_NUMBER_OF_ANTENNA_PER_READER, counts the tags seen for this antenna but only for the specific location zone</member>
    /// <member type="property" name="readAndTagCount" datatype="string">Read count and Tag count seperated by a newline, used for inventory screen when we need both of these respective counts summed per zone id</member>
    /// </member_list>
    public class ZoneCount : INotifyPropertyChanged
    {
        /// <summary>
        /// Every ZoneCount allocates this many AntennaCount objects whatever the reader's real
        /// antenna count is. With 8 zones that is 3840 objects per reader. addTagData needs
        /// AntennaID from 1 to 480, because ID n goes to slot n-1.
        /// </summary>
        private const int MAX_NUMBER_OF_ANTENNA_PER_READER = 480;

        private ushort _zoneId = 0;
        private UInt32 _tagCount = 0;
        private UInt32 _readCount = 0;

        // dictionary of unique tags withing zone ID, TagStatistics contains antenna:count grid
        public Dictionary<string, TagStatistics> uniqueTagZoneStatisticsDictionary = new Dictionary<string, TagStatistics>();

        public AntennaCount[] zoneAntennaCount= new AntennaCount[MAX_NUMBER_OF_ANTENNA_PER_READER];

        public ushort zoneId
        {
            get { return _zoneId; }
            private set { this._zoneId = value; this.NotifyPropertyChanged("zoneId"); }
        }

        public UInt32 tagCount
        {
            get { return _tagCount; }
            set { this._tagCount = value; this.NotifyPropertyChanged("tagCount"); }
        }

        public UInt32 readCount
        {
            get { return _readCount; }
            set { this._readCount = value; this.NotifyPropertyChanged("readCount"); }
        }

        // initial value set to a format that can be split on newline
        string _read_tag_Count = "0\r\n0";
        /// <summary>
        /// addTagData rebuilds this after every read, with the read count on the first line and the
        /// unique tag count on the second.
        /// </summary>
        public string readAndTagCount
        {
            get { return _read_tag_Count; }
            set { this._read_tag_Count = value; this.NotifyPropertyChanged("readAndTagCount"); }
        }
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        /// <summary>
        /// constructor with instantiates the location zone specific antenna counting grid
        /// </summary>
        /// <param name="zoneID"></param>
        public ZoneCount(ushort zoneID)
        {
            // Assigns the field directly, so construction raises no PropertyChanged.
            _zoneId = zoneID;

            for (int i = 0; i < MAX_NUMBER_OF_ANTENNA_PER_READER; ++i)
            {
                zoneAntennaCount[i] = new AntennaCount();
            }
        }

        /// <summary>
        /// tally the summed total for this tag on its antenna, and its respective tag:zoneID:antenna id ant total count for update
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool addTagData(TagData tag)
        {
            // assign to antenna zone grid directly
            zoneAntennaCount[tag.AntennaID - 1].readCount += tag.TagSeenCount;  // sum added to count for respeective *Per location zone* location Server Zone ID

            TagStatistics tagStats;
            // Each TagID gets one TagStatistics per zone. The first read creates it, and later
            // reads add to it.
            if (uniqueTagZoneStatisticsDictionary.TryGetValue(tag.TagID, out tagStats))
            {
                // if not empty, just add it to that
                tagStats.addTag(tag);
            }
            else
            {
                tagStats = new TagStatistics(zoneId, tag.TagID);
                tagStats.addTag(tag);
                uniqueTagZoneStatisticsDictionary.Add(tag.TagID, tagStats);
            }

            // Repeats raise readCount but not tagCount. Tag A seen 3, then A seen 2, then B seen 1
            // gives readCount 6, tagCount 2 and the text "6\r\n2".
            this.readCount += tag.TagSeenCount;   // summed for location zone for all antennas and all tags for this zone
            this.tagCount = (uint)uniqueTagZoneStatisticsDictionary.Count;
            this.readAndTagCount = this.readCount.ToString() + "\r\n" + this.tagCount.ToString();

            // This method always returns true. Range checks on the zone happen in ReaderCounters
            // before it is called.
            return true;
        }
    }
}
