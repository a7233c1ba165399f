using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using rfid.api;

namespace RFIDReaderTool.Common.Model
{
///<summary>
/// Contains the count information from each respective antenna, for each respective reader
///</summary>
/// <child class="TagData" objType="object" num="0-"></child>
/// <child class ="TagStats" objType="object" num="and"></child>
/// <member_list>
/// <member type="property" name="readCount" datatype="UInt32">How may times this antenna was responsible for reading a Tag ID</member>
/// <member type="property" name="ReadHistory" datatype="List<TagStats>">Containts history of all tag read from this antenna period; TagStats is saved version of subset data source TagData container</member>
/// </member_list>
    public class AntennaCount : INotifyPropertyChanged
    {
        private UInt32 _readCount = 0;
        /// <summary>
        /// Only callers change this. Adding to ReadHistory leaves it as it is.
        /// </summary>
        public UInt32 readCount
        {
            get { return _readCount; }
            set { this._readCount = value; this.NotifyPropertyChanged("readCount"); }
        }

        // Maintains a historical list of any tags that are read on this antenna, each TagStat entry is a local copy of a subset of the TagData
        public List<TagStats> ReadHistory = new List<TagStats>();
        public AntennaCount() { }

        /// <summary>
        /// Builds a new TagStats from the TagData, unlike the other overload, which stores the
        /// instance it is given.
        /// </summary>
        public void addToReadHistory(TagData tag, DateTime localSeenTime)
        {
            ReadHistory.Add(new TagStats(localSeenTime, tag));
        }
        /// <summary>
        /// Empties the history only. readCount keeps its value.
        /// </summary>
        public void clearReadHistory()
        {
            ReadHistory.Clear();

        }
        /// <summary>
        /// Stores the caller's instance itself. RichTag passes the same object it keeps in its own
        /// tagReadHistory.
        /// </summary>
        public void addToReadHistory(TagStats tagStats)
        {
            ReadHistory.Add(tagStats);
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
    }

    ///<summary>
    /// Saves the local PC Tag Seen date time together with tag data associated parameters so that value may later be used in algorithms such as picking the strongest RSSI
    ///</summary>
    public class TagStats : INotifyPropertyChanged
    {
        /// <summary>
        /// The TagData-only constructor leaves this at DateTime.MaxValue, so such an entry always
        /// compares later than any recorded time.
        /// </summary>
        private DateTime _LocalSeenTime = DateTime.MaxValue;
        public DateTime LocalSeenTime
        {
            get { return _LocalSeenTime; }
            set { this._LocalSeenTime = value; this.NotifyPropertyChanged("LocalSeenTime"); }
        }

        private sbyte _Rssi = 0;
        /// <summary>
        /// RSSI Signal Strength property saved at the point of a tag insertion
        /// </summary>
        /// <member_list>
        /// <member type="property" name="Rssi" datatype="sbyte">Directly accessible same as TagData, subset of TagData PeakRSSI but still same value</member>
        /// </member_list>
        public sbyte Rssi
        {
            get { return _Rssi; }
            set { this._Rssi = value; this.NotifyPropertyChanged("Rssi"); }
        }

        private UInt16 _AntennaID = 0;
        public UInt16 AntennaID
        {
            get { return _AntennaID; }
            set { this._AntennaID = value; this.NotifyPropertyChanged("AntennaID"); }
        }

        private UInt16 _ChannelIndex = 0;
        public UInt16 ChannelIndex
        {
            get { return _ChannelIndex; }
            set { this._ChannelIndex = value; this.NotifyPropertyChanged("ChannelIndex"); }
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
        /// Takes a snapshot of the read's values into value-type properties, so later changes to
        /// the TagData do not show here.
        /// </summary>
        public TagStats(DateTime time, TagData tag)
        {
            this.LocalSeenTime = time;
            this.Rssi = tag.PeakRSSI;
            this.AntennaID = tag.AntennaID;
            this.ChannelIndex = tag.ChannelIndex;
        }

        public TagStats(TagData tag)
        {
            this.Rssi = tag.PeakRSSI;
            this.AntennaID = tag.AntennaID;
            this.ChannelIndex = tag.ChannelIndex;
        }
    }

    /// <summary>
    /// Contained in the 'ZoneCount' and 'ReaderCounters', the per Unique Tag statistics, this class contains an antenna count grid and
    /// carries the total count per each tag id that was either seen or updated; this data is just the statistics
    /// </summary>
    /// <member_list>
    /// <member type="property" name="readCount" datatype="UInt32">The sum of all read counts across all antennas per tag and its respective location zone</member>
    /// <member type="property" name="tagID" datatype="string">Using tagID as a property from tag.TagID</member>
    /// <member type="property" name="antennaReadCountDictionary" datatype="Dictionary<ushort, TagAntennaStatistics>">Holds the antenna id and also its antenna count information respectively</member>
    /// </member_list>
    public class TagStatistics
    {
        /// <summary>
        /// Gets the same increments as the per-antenna entries, so it always equals their sum.
        /// Antenna 1 seen 4 and antenna 2 seen 1 give readCount 5 with two dictionary entries.
        /// </summary>
        private UInt32 _readCount = 0;
        public UInt32 readCount
        {
            get { return _readCount; }
            private set { this._readCount = value; }
        }

        private string _tagID = String.Empty;
        public string tagID
        {
            get { return _tagID; }
            private set { this._tagID = value; }
        }

        private ushort _zoneId = 0;
        public ushort zoneId
        {
            get { return _zoneId; }
            private set { this._zoneId = value; }
        }

        public Dictionary<ushort, TagAntennaStatistics> antennaReadCountDictionary = new Dictionary<ushort, TagAntennaStatistics>();

        public TagStatistics(UInt16 zoneID, string tagID)
        {
            this.zoneId = zoneID;
            this.tagID = tagID;
        }

        /// <summary>
        /// Leaves zoneId at 0. ReaderCounters uses this for reader-wide statistics, and real zone
        /// IDs start at 1.
        /// </summary>
        public TagStatistics(string tagID)
        {
            this.zoneId = 0;
            this.tagID = tagID;
        }

        public void addTag(TagData tag)
        {
            this._readCount += tag.TagSeenCount;

            TagAntennaStatistics tagAntStats;
            // The first read on an antenna creates the entry with that read's count, and later
            // reads add to it.
            if (antennaReadCountDictionary.TryGetValue(tag.AntennaID, out tagAntStats))
            {
                tagAntStats.antennaReadCount += tag.TagSeenCount;
            }
            else
            {
                // lastSeen is stamped with local time when the entry is created. addTag does not
                // update it on later reads.
                tagAntStats = new TagAntennaStatistics(tag.AntennaID);
                tagAntStats.antennaReadCount = tag.TagSeenCount;
                antennaReadCountDictionary.Add(tag.AntennaID, tagAntStats);
            }
        }
    }

    /// <summary>
    /// Maintains a current count on the antenna and the time it was created
    /// </summary>
    /// <member_list>
    /// <member type="property" name="antennaReadCount" datatype="UInt32">Read count of the tag on this antenna</member>
    /// </member_list>
    public class TagAntennaStatistics
    {
        private ushort antennaID = 0;
        public UInt32 antennaReadCount = 0;
        public DateTime lastSeen = DateTime.Now;

        public TagAntennaStatistics(ushort antennaID)
        {
            this.antennaID = antennaID;
            this.antennaReadCount = 0;
            this.lastSeen = DateTime.Now;
        }
    }
}
