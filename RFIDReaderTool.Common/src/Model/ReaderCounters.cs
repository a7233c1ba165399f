using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using rfid.api;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Holds the Top Level object for Read Counters of a single reader
    /// Set at Zero for all time counters and Zone and Antenna Count at Runtime
    /// </summary>
    ///
    /// maintains count for reader tag read according to antenna id and zone id
    /// <child class="ZoneCount" objType="object" num="0-"></child>
    /// <child class="AntennaCount" objType="object" num="0-"></child>
    /// <member_list>
    /// <member type="property" name="readCount" datatype="UInt64">Sum of Read Counts</member>
    /// <member type="property" name="readRate" datatype="UInt32">Total Read Rate</member>
    /// <member type="property" name="peakRate" datatype="UInt32">Max Total Read Rate</member>
    /// 
    /// <member type="property" name="zoneCount" datatype="ZoneCount[8]">Pointer to array of 8 x ZoneCount container objects</member>
    /// <member type="property" name="antennaCount" datatype="AntennaCount[]">Pointer to array of AntennaCount container objects, array length number of supported antennas</member>
    /// 
    /// <member type="property" name="previousReadCount" datatype="UInt64">Variable that holds is used to hold the amount for the Read counter that was left accumulated</member>
    /// <member type="property" name="discardReadCount" datatype="UInt64">Number of Discard Reads</member>
    /// <member type="property" name="previousTagCount" datatype="UInt32">Variable that would relate to the previousReadCount, subtracted from the Unique Tag ID Count</member>
    /// <member type="property" name="tagCount" datatype="UInt32">Number of Unique Tags</member>
    /// <member type="property" name="antennaNumber" datatype="int">Property to set the value of the number of antenna's that this class will support</member>
    /// 
    /// <member type="property" name="enabledAntennaIDs" datatype="UInt16[]">Container for the Antenna ID's that were enabled and being used for Inventory, this field will be empty if using the general constructor without this container as an argument</member>
    /// <member type="property" name="readerName" datatype="string">In the case of it appearing useful in the business layer, this property will hold the RFID Reader's Name</member>
    /// <member type="function" name="addTagData">This function updates the the class counters and maps as neccessary for each tag read</member>
    /// <member type="function" name="addDiscardTagData">This function updated the collective Discard Read Counter Value</member>
    /// </member_list>
    /// <method name="ctor1" desc="Constructor to intialize ReaderCounters object not only for Antenna and Zone read counters but also with information for configuring the Antenna's on the reader to be used for inventoring">
    /// <parameter name="name">The Name of the Reader that this object container will be assigned to</parameter>
    /// <parameter name="antennaNum">Total number of Antenna's supported by that Reader, thus will set the length of antennaCount and also set the property for 'antennaNumber'</parameter>
    /// <parameter name="enabledAntIDs">The list of Antenna ID's that are Enabled and will be configured on the reader, thus will hold the container for the property of 'enabledAntennaIDs'</parameter>
    /// <returns type="ReaderCounters" />  
    /// </method>
    public class ReaderCounters : INotifyPropertyChanged
    {
        /// <summary>
        /// Zone IDs 1 to 8 map to slots 0 to 7. addTagData counts a read with any other zone ID
        /// toward the reader and antenna totals only.
        /// </summary>
        private const int MAX_NUMBER_OF_LOCATIONING_ZONES = 8;
        /// <summary>
        /// Only addDiscardTagData checks against this. addTagData checks against antennaNumber
        /// instead.
        /// </summary>
        private const int MAX_NUMBER_OF_ANTENNA_PER_READER = 480;

        private ulong _previousReadCount = 0;
        private ulong _readCount = 0;
        private ulong _discardReadCount = 0;
        private uint _previousTagCount = 0;
        private uint _tagCount = 0;
        private uint _readRate = 0;
        private uint _peakRate = 0;
        private int _antennaNumber = 0;

        public AntennaCount[] antennaCount;
        public ZoneCount[] zoneCount = new ZoneCount[MAX_NUMBER_OF_LOCATIONING_ZONES];
        /// <summary>
        /// Keyed by TagID. Its Count is the raw unique tag count stored through tagCount.
        /// </summary>
        internal Dictionary<string, TagStatistics> uniqueTagStatisticsDictionary = new Dictionary<string, TagStatistics>();

        /// <summary>
        /// Starts as an empty array rather than null when the two-argument constructor is used.
        /// </summary>
        ushort[] _enabledAntennaIDs = new ushort[0];
        string _readerName = string.Empty;

        #region native counters

        /// <summary>
        /// history of all read counts upon last clear for this reader
        /// </summary>
        public ulong previousReadCount
        {
            get { return _previousReadCount; }
            set { this._previousReadCount = value; this.NotifyPropertyChanged("previousReadCount"); }
        }

        /// <summary>
        /// read count for this reader
        /// </summary>
        public ulong readCount
        {
            get { return _readCount; }
            set { this._readCount = value; this.NotifyPropertyChanged("readCount"); }
        }

        public ulong discardReadCount
        {
            get { return _discardReadCount; }
            set { this._discardReadCount = value; this.NotifyPropertyChanged("discardReadCount"); }
        }

        /// <summary>
        /// count coming directly from the reader on a per reader basis
        /// </summary>
        public uint previousTagCount
        {
            get { return _previousTagCount; }
            set { this._previousTagCount = value; this.NotifyPropertyChanged("previousTagCount"); }
        }

        public uint tagCount
        {
            // Returns the count since the last baseline: 120 unique tags with previousTagCount 100
            // reads back as 20. previousTagCount must not exceed the stored count, or the uint
            // subtraction wraps around to a very large value.
            get { return (this._tagCount - this._previousTagCount); }
            // The setter stores the raw count while the getter returns the relative one, so
            // setting 120 with a baseline of 100 reads back 20, not 120.
            set { this._tagCount = value; this.NotifyPropertyChanged("tagCount"); }
        }

        public uint readRate
        {
            get { return _readRate; }
            set { this._readRate = value; this.NotifyPropertyChanged("readRate"); }
        }

        public uint peakRate
        {
            get { return _peakRate; }
            set { this._peakRate = value; this.NotifyPropertyChanged("peakRate"); }
        }

        public int antennaNumber
        {
            get { return _antennaNumber; }
            set { this._antennaNumber = value; this.NotifyPropertyChanged("antennaNumber"); }
        }

        public ushort[] enabledAntennaIDs
        {
            get { return _enabledAntennaIDs; }
            set { this._enabledAntennaIDs = value; }
        }

        public string readerName
        {
            get { return _readerName; }
            set { this._readerName = value; }
        }

        #endregion native counters

        #region relative counters
       
        #endregion relative counters

        #region Constructor

        /// <summary>
        /// setup of class that contains all time counters etc, needs information on maximum antennas
        /// </summary>
        /// <param name="name"></param>
        /// <param name="antennaNum"></param>
        public ReaderCounters(string name, int antennaNum)
        {
            // antennaNumber must be set before the array is allocated, because it gives the array
            // length.
            this.antennaNumber = antennaNum;
            this.readerName = name;

            this.antennaCount = new AntennaCount[this.antennaNumber];
            for (int i = 0; i < this.antennaCount.Length; ++i)
            {
                this.antennaCount[i] = new AntennaCount();    // for number of antennas create an object for readCount
            }

            for (int zone = 0; zone < MAX_NUMBER_OF_LOCATIONING_ZONES; ++zone)
            {
                this.zoneCount[zone] = new ZoneCount((ushort)(zone + 1));    // zone ids start at one
            }
        }

      
        /// <summary> Constructor to intialize ReaderCounters object, upload also with information for configuring the Antenna's on the reader to be used for inventory </summary>
        /// <param name="name">Name of the Reader that is now having this object assigned to it</param>
        /// <param name="antennaNum">Number of Antenna's that this reader has, is also the same length of the antennaCount array</param>
        /// <param name="enabledAntIDs">The Antenna ID's that are Enabled and will be configured on the reader that are being inventoried</param>
        public ReaderCounters(string name, int antennaNum, ushort[] enabledAntIDs)
            :this(name, antennaNum)
        {
            // The chained constructor has already built the antenna and zone counters. The ID
            // array is stored as given.
            this.enabledAntennaIDs = enabledAntIDs;
        }
        #endregion Constructor

        #region Operational Functions

        /// <summary>
        /// Processes applicable statistical upates and assignments to the approriate antenna and zone id's based upon
        /// the data that becomes passed to the counter in the form of the tag payload
        /// </summary>
        /// <param name="tag">tag read data including the count total for a particular tag id</param>
        /// <returns>false if the antenna id is out of range</returns>
        public bool addTagData(TagData tag)
        {
            // Accepts IDs 1 to antennaNumber. With antennaNumber 4, ID 4 goes to slot 3 and ID 5
            // is rejected. A rejected read changes no counter.
            if (tag.AntennaID <= 0 || tag.AntennaID > this.antennaNumber)
            {
                return false;
            }

            // assign to antenna zone grid directly
            this.antennaCount[tag.AntennaID - 1].readCount += tag.TagSeenCount;

            // Zone information is optional. A read with none still counts for the reader and the
            // antenna.
            if ((tag.TagZoneInfo != null) && (tag.TagZoneInfo.ZoneID > 0) && (tag.TagZoneInfo.ZoneID <= MAX_NUMBER_OF_LOCATIONING_ZONES))
            {
                this.zoneCount[tag.TagZoneInfo.ZoneID - 1].addTagData(tag);
            }

            // This readCount is incremented AFTER the method call above to the zoneCount has been called, this way if something goes wrong, the readCount is never incremented
            this.readCount += tag.TagSeenCount;

            TagStatistics tagStats;
            if (this.uniqueTagStatisticsDictionary.TryGetValue(tag.TagID, out tagStats))    // these lines call the internal 'addTag' inside TagStatistics
            {
                // A known tag leaves the unique count unchanged, so this returns before tagCount
                // is touched.
                tagStats.addTag(tag);
                return true;
            }

            tagStats = new TagStatistics(tag.TagID);   // these lines call the internal 'addTag' inside TagStatistics
            tagStats.addTag(tag);

            this.uniqueTagStatisticsDictionary.Add(tag.TagID, tagStats);
            // Stores the raw dictionary count. The getter then subtracts previousTagCount.
            this.tagCount = (uint)this.uniqueTagStatisticsDictionary.Count;

            return true;
        }


        public bool addDiscardTagData(TagData tag)
        {
            // Accepts IDs 1 to 480 whatever antennaNumber is. Discards are only totalled, with no
            // per-antenna or per-zone counts.
            if (tag.AntennaID <= 0 || tag.AntennaID > MAX_NUMBER_OF_ANTENNA_PER_READER)
                return false;

            this.discardReadCount += tag.TagSeenCount;
            return true;
        }

        #region INotifyPropertyChanged Members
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
    #endregion Operational Functions

    /// <summary>
    /// Building on ReaderCounter object, enhances the class by adding containers to hold and persist
    /// the total of all Read and Discard Counts as well as one for Unique Tag ID Count as well as Read Rate
    /// 
    /// Utilized for containing all tag / antenna / and zone read counts
    /// </summary>
    /// <child class="ReaderCounters" objType="object" num="?"></child>
    public class ReaderListCounters : INotifyPropertyChanged
    {
        // count all tags seen by all readers, since uniqueness is only on per readerID (not across readers) have to aggreggate all unique tags per all readers and compare list here
        // being of type Dictionary, add method <key> and <value> are necessary; in this case the value is unused since we are interested in collective unique count
        Dictionary<string, object> uniqueTotalTagList = new Dictionary<string, object>();

        /// <summary>
        /// Keyed by reader name, and each reader's counters are kept separately.
        /// </summary>
        internal Dictionary<string, ReaderCounters> readerCountersList = new Dictionary<string, ReaderCounters>();

        // indexer to return ReaderCounter class as indexed by call to ReaderName pertinent object instance
        public ReaderCounters this[string readerName]
        {
            get
            {
                // An unknown reader name gives null rather than KeyNotFoundException.
                try
                {
                    return this.readerCountersList[readerName];
                }
                catch (KeyNotFoundException)
                {
                    return null;
                }
            }
        }

        #region Native Counters

        private ulong _previousReadCount = 0;
        /// <summary>
        /// keeps a previous sum of successful reads across all antennas on all readers
        /// </summary>
        public ulong previousTotalReadCount
        {
            get { return _previousReadCount; }
            set { this._previousReadCount = value; NotifyPropertyChanged("previousTotalReadCount"); }
        }

        private ulong _readCount = 0;
        /// <summary>
        /// maintains a sum of successful reads across all antennas on all readers
        /// reset total occurs on restart of the RFIDReaderTool test application
        /// </summary>
        public ulong totalReadCount
        {
            get { return _readCount; }
            set { this._readCount = value; NotifyPropertyChanged("totalReadCount"); }
        }

        private ulong _discardReadCount = 0;
        public ulong discardReadCount
        {
            get { return _discardReadCount; }
            set { this._discardReadCount = value; NotifyPropertyChanged("discardReadCount"); }
        }

        private uint _tagCount = 0;
        /// <summary>
        /// Keeps a count of unique tag read across all antennas and all readers.
        /// </summary>
        public uint totalTagCount
        {
            get { return _tagCount; }
            set { this._tagCount = value; NotifyPropertyChanged("totalTagCount"); }
        }

        private uint _totalReadRate = 0;
        /// <summary>
        /// current read rate across the entire test application rather than a single reader basis read rate
        /// </summary>
        public uint totalReadRate
        {
            get { return _totalReadRate; }
            set { this._totalReadRate = value; NotifyPropertyChanged("totalReadRate"); }
        }

        #endregion Native Counters

        #region Relational Counters

        #endregion Relational Counters

        #region Operational Functions

        /// <summary>
        /// this function is to be called upon each reception of a tag from a read, the caller
        /// tells which reader the read came from and the tag that contains all the info about the tag seen
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool addTagData(string readerName, TagData tag)
        {
            ReaderCounters readerCounters;
            if (readerCountersList.TryGetValue(readerName, out readerCounters))
            {
                // A read the reader rejects returns here, before the cross-reader tag set or the
                // totals change.
                if (!readerCounters.addTagData(tag)) return false;

                object obj ;
                // The cross-reader set keeps each TagID once. A tag read by two readers adds 1 to
                // totalTagCount but 1 to each reader's own tagCount.
                if (!uniqueTotalTagList.TryGetValue(tag.TagID, out obj))
                {
                    uniqueTotalTagList.Add(tag.TagID, null);
                }
            }
            else
                return false;

            // Totals change only for reads a known reader accepted. Removing a reader later leaves
            // these totals as they are.
            this.totalReadCount += tag.TagSeenCount;
            this.totalTagCount = (uint)uniqueTotalTagList.Count;
            return true;
        }

        public bool addDiscardTagData(string readerName, TagData tag)
        {
            ReaderCounters readerCounters;
            if (readerCountersList.TryGetValue(readerName, out readerCounters))
            {
                if (!readerCounters.addDiscardTagData(tag)) return false;
            }
            else
                return false;

            // As with reads, only discards a known reader accepted reach the total.
            this.discardReadCount += tag.TagSeenCount;
            return true;
        }

        /// <summary>
        /// An existing name keeps its counters, and the new antennaNumber is ignored for it.
        /// </summary>
        public void addReaderCounters(string readerName, int antennaNumber)
        {
            ReaderCounters readerCounters;
            if (!readerCountersList.TryGetValue(readerName, out readerCounters))
                readerCountersList.Add(readerName, new ReaderCounters(readerName, antennaNumber));
        }

        /// <summary>
        /// An existing name keeps its counters, and the new antenna count and IDs are ignored for
        /// it.
        /// </summary>
        public void addReaderCounters(string readerName, int antennaNumber, ushort[] enabledAntIds)
        {
            ReaderCounters readerCounters;
            if (!readerCountersList.TryGetValue(readerName, out readerCounters))
                readerCountersList.Add(readerName, new ReaderCounters(readerName, antennaNumber, enabledAntIds));
        }



        /// <summary>
        /// A missing name is a no-op. A null name throws ArgumentNullException inside
        /// Dictionary.Remove, which the catch absorbs. Totals and the cross-reader tag set stay as
        /// they are.
        /// </summary>
        public void removeReaderCounters(string readerName)
        {
            try { this.readerCountersList.Remove(readerName); }
            catch (Exception) { }
        }

        /// <summary>
        /// Clears the readers only. Totals and the cross-reader tag set remain, unlike in clearAll.
        /// </summary>
        public void removeAllReaderCounters()
        {
            try { this.readerCountersList.Clear(); }
            catch (Exception) { }
        }

        /// <summary>
        /// Resets the readers, the cross-reader tag set and the totals. previousTotalReadCount
        /// keeps its value.
        /// </summary>
        public void clearAll()
        {
            try
            {
                this.readerCountersList.Clear();
                this.uniqueTotalTagList.Clear();
                this.totalReadCount = 0;
                this.totalTagCount = 0;
                this.totalReadRate = 0;
                this.discardReadCount = 0;
            }
            catch (Exception) { }
        }

        #endregion Operational Functions

        #region INotifyPropertyChanged Members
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
}
