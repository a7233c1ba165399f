using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using rfid.api;

namespace RFIDReaderTool.Common.Model
{
    // Since rfid.api.TagData is sealed, need to keep a reference and fields we want and get those from access to the reference

    /// <summary>
    /// contains an overall list of all data related to the tag and the read history for that tag
    /// </summary>
    /// <child class="TagStats" objType="object" num="0-"></child>
    /// <member_list>
    /// <member type="property" name="latest">Latest tag information including Read Count, Antenna ID, Zone ID, Tag ID /etc. </member>
    /// <member type="property" name="SeenCount" datatype="Int64">Last updated number of times the tag was seen</member>
    /// <member type="property" name="antennaReadCount" datatype="AntennaCount[]">Number of antenna's on this device respectively with Count and History data</member>
    /// <member type="property" name="Name">Text label assigned to manage / associate with the _tagID, thus keeps track of a tags friendly name as not to collide / bleed channels with the tagid property</member>
    /// </member_list>
    public class RichTag: INotifyPropertyChanged
    {
        public TagData latest;

        private Int64 _SeenCount = 0;

        public string Name = String.Empty;

        public bool isVisible = false;

        public AntennaCount[] antennaReadCount;  // in the same way none change their read type, nor should they change their counter type

        public List<TagStats> tagReadHistory = new List<TagStats>();

        #region Constructors

        /// <summary>
        /// This constructor does not create antennaReadCount, so addToTagReadHistory needs an
        /// instance built with the three-argument constructor. Name is set to the TagID here, while
        /// the other constructor leaves Name empty and ToString falls back to latest.TagID.
        /// </summary>
        public RichTag(TagData tag)
        {
            this.latest = tag;
            this.Name = tag.TagID;
        }

        /// <summary>
        /// Base case constructor given prior history of tag being sent as a parameter
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="localSeenTime"></param>
        /// <param name="antCount">Number device antenna's</param>
        public RichTag(TagData tag, DateTime localSeenTime, int antCount)
        {
            // The antenna slots must exist before the first history entry, because
            // addToTagReadHistory indexes antennaReadCount.
            _initAntennas(antCount);
            this.addToTagReadHistory(tag, localSeenTime);
        }

        /// <summary>
        /// Initializes the Antenna(s) Read Count array, containing Count and History
        /// </summary>
        /// <param name="antCount"></param>
        private void _initAntennas(int antCount)
        {
            antennaReadCount = new AntennaCount[antCount];
            for (int i = 0; i < antennaReadCount.Length; ++i)
            {
                antennaReadCount[i] = new AntennaCount();    // for number of antennas create an object for readCount
            }
        }
        #endregion Constructors

        #region Tag History Maintainence

        /// <summary> adds onto the SeenCount as well as to tagReadHistory list</summary>
        public void addToTagReadHistory(TagData tag, DateTime localSeenTime)
        {
            // AntennaID is 1-based: ID 1 goes to slot 0. An ID of 0 or above the antenna count
            // given to the constructor throws IndexOutOfRangeException.
            this.latest = tag;
            TagStats ts = new TagStats(localSeenTime, tag);
            // The same TagStats instance goes into this list and into the antenna's ReadHistory,
            // so both lists see any later change to it.
            tagReadHistory.Add(ts);
            antennaReadCount[latest.AntennaID - 1].addToReadHistory(ts);
            // Adds rather than replaces. Reads reporting TagSeenCount 3 and then 2 give SeenCount
            // 5, and each add raises PropertyChanged.
            SeenCount += tag.TagSeenCount;
        }
        /// <summary>
        /// Allows us to lookup the most recent TagStats entry so that the most recently seen one can be reported
        /// </summary>
        public DateTime lastLocalSeenTime
        {
            // Entries are appended in arrival order, so the last one is the most recent. With an
            // empty history this throws ArgumentOutOfRangeException.
            get { return tagReadHistory[tagReadHistory.Count - 1].LocalSeenTime; }
        }

        #endregion Tag History Maintainence

        #region Get/Set Properties
        public Int64 SeenCount
        {
            get { return _SeenCount; }
            set { _SeenCount = value; this.NotifyPropertyChanged("SeenCount"); }
        }

        #endregion Get/Set Properties

        #region INotifyPropertyChanged Handling

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion INotifyPropertyChanged Handling

        #region Rich Tag Filtering
        static public int MinimumTrend = 5;
        static public int ExcludeOlderThan = 2000;
        static public int AverageNumValues = 1;

        // These next lines contain the Filter Criteria that are set with global application of the latest Filter Criteria selected in the set filter interface and application of the latest
        // update to these tag fields will then be utilized in the various algorithms to determine whether or not the tag is excluded, these typically default to NotSet for first instantiation
        // of the application 
        static public FilterSetting rssiFilter = FilterSetting.NotSet;
        /// <summary>
        /// These bounds span the whole int range, so an RSSI filter whose bounds were never set
        /// matches every read.
        /// </summary>
        static public int minRssi = Int32.MinValue;
        static public int maxRssi = Int32.MaxValue;

        static public FilterSetting minimumReadCountFilter = FilterSetting.NotSet;
        static public int minimumReadCount = 1;

        static public FilterSetting epcPatternFilter = FilterSetting.NotSet;
        static public string epcPattern = string.Empty;

        // reads within this many milliseconds of the latest read are compared when picking the antenna
        private static int Simultaneous = 200;

        /// <summary>
        /// checks to see if the tags in the tag display table should also be checked against respective filtering information
        /// filtering is meant to include and exclude a tag from being displayed in the inventory grid screen table
        /// </summary>
        /// <returns></returns>
        public bool filter
        {
            get { return _filter(); }
        }

        private bool _filter()
        {
            // A filter left at NotSet keeps the result true. Set filters are ANDed, and the first
            // one that fails ends the check.
            bool bFilter = true;

            // Check RSSI
            bFilter = rssiFilter != FilterSetting.NotSet ? _rssiFilter() : bFilter & bFilter;
            if (!bFilter) return bFilter;   // since AND all filter return options if any of them are false we exit filter and do not display this tag in tag table

            // Check Minimum Read Count
            bFilter = minimumReadCountFilter != FilterSetting.NotSet ? _minimumReadCountFilter() : bFilter & bFilter;
            if (!bFilter) return bFilter;

            // Check Tag Pattern
            bFilter = epcPatternFilter != FilterSetting.NotSet ? _epcPatternFilter() : bFilter & bFilter;
            if (!bFilter) return bFilter;

            return bFilter;
        }

        /// <summary>
        /// simple includes or excludes tags from the inventory grid table display line based upon rssi filter information
        /// </summary>
        /// <returns></returns>
        private bool _rssiFilter()
        {
            // Both bounds are inclusive. With minRssi -70, maxRssi -40 and a PeakRSSI of -55 the
            // read is inside: Include shows the tag and Exclude hides it. At -30, Include hides it
            // and Exclude shows it.
            if ((minRssi <= latest.PeakRSSI) && (latest.PeakRSSI <= maxRssi))
                return (rssiFilter == FilterSetting.Include);
            else
                return (rssiFilter == FilterSetting.Exclude);
        }

        private bool _minimumReadCountFilter()
        {
            if (this.SeenCount >= minimumReadCount)
                return true;
            else
                return false;
        }


        private bool _epcPatternFilter()
        {
            // The pattern is compiled on every call and matched case-insensitively anywhere in
            // TagID unless it is anchored. An invalid pattern throws ArgumentException here.
            Regex rx = new Regex(epcPattern, RegexOptions.IgnoreCase);
            if (rx.IsMatch(latest.TagID))
                return (epcPatternFilter == FilterSetting.Include);
            else
                return (epcPatternFilter == FilterSetting.Exclude);
        }

        /// <summary>  picks the antenna of the strongest read among the most recent reads</summary>
        /// <returns>int (short presumably) of the antenna for the given tag</returns>
        public int getAntenna()
        {
            float[] ads = new float[antennaReadCount.Length];

            TagStats best = null;
            // Walks the history from newest to oldest. It starts with the latest read as best and
            // replaces it with any strictly stronger read, so on equal RSSI the newer read wins.
            // It stops once the read being looked at is more than Simultaneous milliseconds older
            // than the latest read.
            for (int i = tagReadHistory.Count - 1; i >= 0 ; i--) {
                if (best != null)
                 {
                        if (( (tagReadHistory[tagReadHistory.Count-1].LocalSeenTime - tagReadHistory[i].LocalSeenTime)
                            > new TimeSpan(0,0,0,0,Simultaneous)) )
                        break;   // enough old that we dont care
                    if (tagReadHistory[i].Rssi > best.Rssi)
                        best = tagReadHistory[i];
                }
                else
                    best = tagReadHistory[i];
            }
            // Only an empty history leaves best null, and that gives antenna 0, which no real read
            // has.
            if (best == null)
                return 0;
            return best.AntennaID;
        }

        #region ToString

        public override string ToString()
        {
            // An empty Name falls back to the TagID of the latest read.
            if (Name.Length > 0)
                return Name;
            else
                return latest.TagID;
        }

        #endregion ToString
    #endregion Rich Tag Filtering
    }
}
