/*
 * Turns reader notifications into a filtered list of per-tag summaries and drives reader GPO
 * outputs from what is or is not read. ReaderEventsProcessor subscribes to
 * Globals.ConnectedReaders when constructed, and OnNext passes each notification through
 * RouteReaderEvent. RouteReaderEvent sends read events to myUpdateRead and status events to
 * myUpdateStatus. myUpdateRead stores every fetched tag on its reader, then applies the EPC and
 * RSSI filters and merges the remaining tags into TagDataItems. UpdateTagList rebuilds
 * TagDataItems from the readers' stored tags and, when isAtlMode is set, marks each entry of the
 * selected asset list in assetTagDatabase as read ("y") or not ("n"). Those MatchCode values are
 * shared state: myUpdateRead only updates entries that already exist in that mode and
 * myUpdateStatus checks the marks, so UpdateTagList has to load the asset entries before reads can
 * be matched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using RFIDReaderTool.Common.Model;
using rfid.api;
using static rfid.api.Events;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using RFIDReaderTool.Common;
using System.Windows;
using RFIDReaderTool.ReadSessions.ViewModel;


namespace RFIDReaderTool.ReadSessions.ViewModel
{
    class ConnectedReaderViewModel
    {
        public ConnectedReaderViewModel()
        {

        }
    }

    class Filters
    {
        #region Constructor
        public Filters()
        {

        }
        #endregion Constructor

    }

    public partial class ReaderEventsProcessor : ObservableObject, IObserver<PropertyChangedEventArgs>
    {
        #region Attributes
        /// <summary>
        /// Handle returned by Subscribe in the constructor; disposing an IObservable subscription
        /// handle is how the subscription is ended.
        /// </summary>
        private IDisposable _unsubscriber;
        #endregion Attributes

        #region Members

        /// <summary>
        /// When set, myUpdateRead only updates entries already in TagDataItems and keeps the
        /// "y"/"n" marks, and myUpdateStatus uses the asset-list GPO triggers instead of
        /// NO_MATCH_TAG; CloseSessions sets it back to false.
        /// </summary>
        public bool isAtlMode;
        /// <summary>
        /// The setter takes a new value only when more than _atlImageDisplayTime (two seconds) has
        /// passed since the last accepted change to any of the three asset display properties,
        /// which share _atlImageTime; otherwise the value is dropped, not queued. Example: a change
        /// is accepted at 0 s, a set at 1.5 s is ignored, and one at 2.1 s is taken and restarts
        /// the window.
        /// </summary>
        public string AtlAssetImageFile
        {
            get
            {
                return _atlAssetImageFile;
            }

            set
            {
                if (DateTime.Now - _atlImageTime > _atlImageDisplayTime)
                    if (_atlAssetImageFile != value)
                    {
                        _atlAssetImageFile = value;
                        _atlImageTime = DateTime.Now;
                    }
            }
        }
        /// <summary>
        /// Same two-second hold and the same shared timestamp as AtlAssetImageFile, so an accepted
        /// name change also delays image and tag changes.
        /// </summary>
        public string AtlAssetName
        {
            get
            {
                return _atlAssetName;
            }
            set
            {
                if (DateTime.Now - _atlImageTime > _atlImageDisplayTime)
                    if (_atlAssetName != value)
                    {
                        _atlAssetName = value;
                        _atlImageTime = DateTime.Now;
                    }
            }
        }

        private FxTagDataSummary _atlAssetTag = null;
        /// <summary>
        /// Null clears the tag at once, bypassing the hold. A non-null value is taken only after
        /// the hold expires and only if its TagID differs from the current one, so repeated reads
        /// of the same asset do not restart the window.
        /// </summary>
        public FxTagDataSummary AtlAssetTag
        {
            get
            {
                return _atlAssetTag;
            }
            set
            {
                FxTagDataSummary value2 = value;
                if (value == null || value2 == null)
                {
                    _atlAssetTag = null;
                    return;
                }


                if (DateTime.Now - _atlImageTime > _atlImageDisplayTime)
                    if (_atlAssetTag == null || _atlAssetTag.TagID != value2.TagID)
                    {
                        _atlAssetTag = value2;
                        _atlImageTime = DateTime.Now;
                    }
            }
        }

        /// <summary>
        /// Time of the last accepted change to any asset display property. It starts at
        /// construction time, so every non-null set in the first two seconds is ignored.
        /// </summary>
        private DateTime _atlImageTime = DateTime.Now;
        /// <summary>
        /// Hold window of two seconds (hours, minutes, seconds) during which a shown asset is not
        /// replaced.
        /// </summary>
        private TimeSpan _atlImageDisplayTime = new TimeSpan(0, 0, 2);
        private string _atlAssetImageFile = string.Empty;
        private string _atlAssetName = string.Empty;
        /// <summary>
        /// Key into assetTagDatabase that selects the asset list UpdateTagList overlays in
        /// asset-list mode.
        /// </summary>
        public string AtlName { get; set; }

        /// <summary>
        /// Filter settings are read on each call of myUpdateRead and UpdateTagList, so a change
        /// takes effect on the next read event or list rebuild.
        /// </summary>
        public FxTagFilter fxTagFilter = new FxTagFilter();

        /// <summary>
        /// ReadSessionsViewModel Control for Parent Control reference.
        /// </summary>
        ///
        ReadSessionsViewModel readSessionsViewModel;

        /// <summary>
        /// Summaries of the tags read.
        /// </summary>
        public SynchronizedList<FxTagDataSummary> TagDataItems;

        /// <summary>
        /// Total read count.
        /// </summary>
        public uint TotalTagCount
        {
            // Recomputed on each get: sums ReadsCount over readers that are displayed and either
            // enabled or mid-update. Example: displayed readers with 120 and 30 reads and a hidden
            // one with 500 give 150.
            get
            {
                uint _count = 0;
                foreach (IReader r in Globals.ConnectedReaders)
                {
                    if (r.IsEnabled || r.UpdateInProgress)
                    {
                        if (r.IsDataDisplayed)
                        {
                            _count += r.ReadsCount;
                        }
                    }
                }
                return _count;
            }
        }

        /// <summary>
        /// Unique Tag Count.
        /// </summary>
        public uint UniqueTagCount;

        /// <summary>
        /// Number of entries left in TagDataItems after UpdateTagList's asset-list pass;
        /// CloseSessions resets it to zero.
        /// </summary>
        public uint TotalAtlCount;

        /// <summary>
        /// Total Read Rate.
        /// </summary>
        public uint TotalReadRate
        {
            // Same reader selection as TotalTagCount, summing ReadRate instead of ReadsCount.
            get
            {
                uint _rate = 0;
                foreach (IReader r in Globals.ConnectedReaders)
                {
                    if (r.IsEnabled || r.UpdateInProgress)
                    {
                        if (r.IsDataDisplayed)
                        {
                            _rate += r.ReadRate;
                        }
                    }
                }
                return _rate;
            }
        }

        /// <summary>
        /// Asset lists keyed by name. It starts empty, and UpdateTagList indexes it with AtlName,
        /// so that key must exist whenever isAtlMode is set.
        /// </summary>
        public Dictionary<string, List<AssetTag>> assetTagDatabase;
        #endregion Members


        #region Member Methods

        /// <summary>
        /// Constructor to start processing Events from Reader.
        /// </summary>
        ///
        public ReaderEventsProcessor()
        {
            // Registers this object as an observer of the connected readers, so their
            // property-change notifications arrive through OnNext.
            _unsubscriber = Globals.ConnectedReaders.Subscribe(this);

            // Private instance whose StartStopFlag carries the stop signal from myUpdateStatus to
            // myUpdateRead.
            readSessionsViewModel = new ReadSessionsViewModel();
            // Read through ToArray and ToList snapshots in myUpdateRead and modified by Add, Clear
            // and RemoveAll elsewhere in this class.
            TagDataItems = new SynchronizedList<FxTagDataSummary>();

            assetTagDatabase = new Dictionary<string, List<AssetTag>>();
        }

        /// <summary>
        /// update GPO outputs on status events
        /// </summary>
        /// <param name="readerHostName"></param>
        /// <param name="eventData"></param>
        private void myUpdateStatus(string readerHostName, StatusEventData eventData)
        {
            // Only inventory-stop and access-stop events do anything; other status types fall
            // through the switch untouched.
            switch (eventData.StatusEventType)
            {
                case STATUS_EVENT_TYPE.INVENTORY_STOP_EVENT:
                case STATUS_EVENT_TYPE.ACCESS_STOP_EVENT:
                    {
                        // Any exception from the lookups or from SetGPOValue is swallowed, so a
                        // failing GPO write skips the remaining triggers for this event without
                        // surfacing.
                        try
                        {
                            // Setting this flag lets the next read of an already found asset in
                            // asset-list mode set its reader, first-seen time and GPO outputs
                            // again in myUpdateRead; it is not counted again.
                            readSessionsViewModel.StartStopFlag = true;

                            // The reader is matched by HostName; an unknown name gives null and no
                            // output is driven.
                            IReader r = Globals.ConnectedReaders.FirstOrDefault(t => t.HostName == readerHostName);

                            if (r != null)
                            {
                                // Asset-list mode with nothing read: every NO_TAG_ATL trigger
                                // fires when no entry has MatchCode "y".
                                if (isAtlMode)
                                    if (r.GPOTriggers.Find(t => t.EventIndex == FxReader.GPOTrigger.NO_TAG_ATL) != null)
                                        if (TagDataItems.FirstOrDefault(t => t.MatchCode == "y") == null)
                                        {
                                            foreach (FxReader.GPOTrigger trigger in r.GPOTriggers.FindAll(t => t.EventIndex == FxReader.GPOTrigger.NO_TAG_ATL))
                                            {
                                                r.SetGPOValue(trigger.Port, trigger.State);
                                            }
                                        }

                                // Partial read: SOME_TAG_MISSING_ATL triggers fire when at least
                                // one entry is "y" and at least one is still "n". When every entry
                                // is "y", nothing fires here; ALL_TAG_ATL is handled in
                                // myUpdateRead.
                                if (isAtlMode)
                                    if (r.GPOTriggers.Find(t => t.EventIndex == FxReader.GPOTrigger.SOME_TAG_MISSING_ATL) != null)
                                        if (TagDataItems.FirstOrDefault(t => t.MatchCode == "y") != null)
                                            if (TagDataItems.FirstOrDefault(t => t.MatchCode == "n") != null)
                                            {
                                                foreach (FxReader.GPOTrigger trigger in r.GPOTriggers.FindAll(t => t.EventIndex == FxReader.GPOTrigger.SOME_TAG_MISSING_ATL))
                                                {
                                                    r.SetGPOValue(trigger.Port, trigger.State);
                                                }
                                            }


                                // Outside asset-list mode each NO_MATCH_TAG trigger is checked on
                                // its own. Its port is set when none of the reader's stored tags,
                                // including tags hidden by the display filters, has an ID
                                // containing the trigger's EventData. Example: EventData "ABCD"
                                // with stored IDs "11ABCD22" and "9999" finds a match, so that
                                // port is left alone.
                                if (!isAtlMode)
                                    if (r.GPOTriggers.Find(t => t.EventIndex == FxReader.GPOTrigger.NO_MATCH_TAG) != null)
                                    {
                                        foreach (FxReader.GPOTrigger trigger in (r.GPOTriggers.FindAll(t => t.EventIndex == FxReader.GPOTrigger.NO_MATCH_TAG)))
                                        {
                                            bool Match = r.Tags.Any(p => p.TagID.Contains(trigger.EventData));

                                            if (!Match)
                                            {
                                                r.SetGPOValue(trigger.Port, trigger.State);
                                            }
                                        }
                                    }
                            }
                        }
                        catch
                        {

                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// update tag data
        /// </summary>
        /// <param name="readerHostName"></param>
        /// <param name="eventData"></param>
        private void myUpdateRead(string readerHostName, ReadEventData eventData)
        {
            // In single-round inventory mode, read events are ignored here.
            if (Globals.IsSingleRoundInventory)
            {
                return;
            }

            // readerId is the reader's position in ConnectedReaders, and summaries store it as
            // ReaderID.
            IReader r = Globals.ConnectedReaders.FirstOrDefault(t => t.HostName == readerHostName);
            int readerId = Globals.ConnectedReaders.IndexOf(r);
            TagData[] tagData;

            // Pulls the batch of read tags through the reader's Actions; a null result means there
            // is nothing to process.
            tagData = r.Actions.GetReadTags(1000);
            if (tagData != null)
            {
                // Looked up once per batch only to test whether any trigger of each kind exists;
                // the loops below still use FindAll to fire every trigger of that kind.
                FxReader.GPOTrigger tag_trigger = r.GPOTriggers.Find(t => t.EventIndex == FxReader.GPOTrigger.MATCH_TAG);
                FxReader.GPOTrigger any_atl_trigger = r.GPOTriggers.Find(t => t.EventIndex == FxReader.GPOTrigger.ANY_TAG_ATL);
                FxReader.GPOTrigger all_atl_trigger = r.GPOTriggers.Find(t => t.EventIndex == FxReader.GPOTrigger.ALL_TAG_ATL);

                // Split once per batch on commas with no trimming, so any spaces around a comma
                // become part of a pattern.
                string[] epcPatterns = fxTagFilter.EpcPattern.Split(',');

                foreach (TagData tag in tagData)
                {
                    string epc = tag.TagID;

                    // Every fetched tag is stored on the reader before any filter runs, so
                    // UpdateTagList can rebuild the list later with other filter settings.
                    r.AddTag(tag);

                    // filtering
                    if (r.IsDataDisplayed)
                    {
                        // Pattern rules, repeated in every copy in this class: a pattern with no
                        // '*' matches when the tag ID contains it; a lone "*" matches nothing;
                        // "ABC*" is a prefix test and "*ABC" a suffix test; a '*' only in the
                        // middle matches nothing. An empty pattern, from an empty EpcPattern or a
                        // trailing comma, matches every ID because Contains("") is true. Example:
                        // "3000*,*0001" matches "300012340001" on its first pattern.
                        if (fxTagFilter.FilterEpc)
                        {
                            // Include mode: a tag that matches no pattern is dropped from display
                            // but stays stored on the reader.
                            if (fxTagFilter.EpcPatternMatchMode)
                            {
                                bool Match = false;
                                foreach (string epcPattern in epcPatterns)
                                {
                                    if (!epcPattern.Contains("*"))
                                        if (tag.TagID.Contains(epcPattern))
                                        {
                                            Match = true;
                                            break;
                                        }

                                    if (epcPattern.Contains("*"))
                                    {
                                        // A lone "*" is skipped. A pattern such as "AB*CD" neither
                                        // starts nor ends with '*', so neither test below applies
                                        // and it never matches.
                                        if (epcPattern.Contains("*") && epcPattern.Length == 1)
                                        { }
                                        else
                                        {
                                            // For "*ABC*" the prefix test runs with "*ABC" and
                                            // then the suffix test with "ABC*", with the remaining
                                            // star taken literally.
                                            if (epcPattern.EndsWith("*"))
                                                if (tag.TagID.StartsWith(epcPattern.Substring(0, epcPattern.Length - 1)))
                                                {
                                                    Match = true;
                                                    break;
                                                }

                                            if (epcPattern.StartsWith("*"))
                                                if (tag.TagID.EndsWith(epcPattern.Substring(1)))
                                                {
                                                    Match = true;
                                                    break;
                                                }
                                        }
                                    }
                                }

                                if (!Match)
                                    continue;
                            }
                            else
                            {
                                // Exclude mode: the same pattern rules apply, but a matching tag
                                // is the one dropped.
                                bool Match = false;

                                foreach (string epcPattern in epcPatterns)
                                {
                                    if (!epcPattern.Contains("*"))
                                        if (tag.TagID.Contains(epcPattern))
                                        {
                                            Match = true;
                                            break;
                                        }

                                    if (epcPattern.Contains("*"))
                                    {
                                        if (epcPattern.Contains("*") && epcPattern.Length == 1)
                                        { }
                                        else
                                        {
                                            if (epcPattern.EndsWith("*"))
                                                if (tag.TagID.StartsWith(epcPattern.Substring(0, epcPattern.Length - 1)))
                                                {
                                                    Match = true;
                                                    break;
                                                }

                                            if (epcPattern.StartsWith("*"))
                                                if (tag.TagID.EndsWith(epcPattern.Substring(1)))
                                                {
                                                    Match = true;
                                                    break;
                                                }
                                        }
                                    }
                                }

                                if (Match)
                                    continue;
                            }
                        }

                        // RSSI cut: drops tags whose PeakRSSI is below RssiValue, and equal values
                        // stay. Example: with RssiValue -60, a tag at -65 is dropped and one at
                        // -60 is kept.
                        if (fxTagFilter.FilterRssi && tag.PeakRSSI < fxTagFilter.RssiValue)
                            continue;

                        // MATCH_TAG triggers fire only for tags that passed the filters. Each
                        // trigger whose EventData is a substring of the EPC fires, and this
                        // happens on every such read, not just the first.
                        if (tag_trigger != null)
                            foreach (FxReader.GPOTrigger trigger in r.GPOTriggers.FindAll(t => t.EventIndex == FxReader.GPOTrigger.MATCH_TAG))
                            {
                                if (epc.Contains(trigger.EventData))
                                {
                                    r.SetGPOValue(trigger.Port, trigger.State);
                                }
                            }

                        int index = -1;
                        FxTagDataSummary _fxTagDataSummary = null;

                        // Any exception during the lookup leaves index at -1, which sends the tag
                        // down the not-found path below.
                        try
                        {
                            if (TagDataItems != null && TagDataItems.ToArray().Length > 0)
                            {
                                _fxTagDataSummary = TagDataItems.ToArray().FirstOrDefault(p => p.TagID == tag.TagID);

                                if (_fxTagDataSummary != null)
                                {
                                    try
                                    { index = TagDataItems.ToList().IndexOf(_fxTagDataSummary); }
                                    catch (Exception ex) { }
                                }
                            }
                        }
                        catch (Exception ex) { }
                        // The summary found is used directly because the list may have changed
                        // since the snapshot was taken.
                        if (_fxTagDataSummary != null && index >= 0)
                        {
                            // First read of a listed asset still marked "n": fires the ANY_TAG_ATL
                            // triggers, marks the entry "y", records the reader and the first-seen
                            // time shifted by the reader's DateTimeOffset, and adds one to
                            // UniqueTagCount. Later reads see "y" and skip this branch, so an
                            // asset is counted once here.
                            if (isAtlMode && _fxTagDataSummary.MatchCode.Equals("n"))
                            {
                                if (any_atl_trigger != null)
                                {
                                    foreach (FxReader.GPOTrigger trigger in r.GPOTriggers.FindAll(t => t.EventIndex == FxReader.GPOTrigger.ANY_TAG_ATL))
                                    {
                                        r.SetGPOValue(trigger.Port, trigger.State);
                                    }
                                }

                                _fxTagDataSummary.ReaderID = readerId;
                                _fxTagDataSummary.MatchCode = "y";

                                _fxTagDataSummary.FirstSeenUTC = tag.SeenTime.UTCTime.FirstSeenTimeStamp + r.DateTimeOffset;
                                UniqueTagCount++;
                            }
                            else if (isAtlMode && readSessionsViewModel.StartStopFlag && _fxTagDataSummary.MatchCode.Equals("y"))
                            {
                                // Runs on the first read of an already found asset after a stop
                                // event set StartStopFlag. It fires ANY_TAG_ATL again and
                                // refreshes the reader and first-seen time, then clears the flag.
                                // Because one flag is shared, only the first such asset read after
                                // each stop is refreshed.
                                if (any_atl_trigger != null)
                                {
                                    foreach (FxReader.GPOTrigger trigger in r.GPOTriggers.FindAll(t => t.EventIndex == FxReader.GPOTrigger.ANY_TAG_ATL))
                                    {
                                        r.SetGPOValue(trigger.Port, trigger.State);
                                    }
                                }

                                _fxTagDataSummary.ReaderID = readerId;
                                readSessionsViewModel.StartStopFlag = false;
                                _fxTagDataSummary.FirstSeenUTC = tag.SeenTime.UTCTime.FirstSeenTimeStamp + r.DateTimeOffset;
                            }

                            // Once no entry is still "n", every ALL_TAG_ATL trigger fires; this
                            // repeats on each later read of a listed asset.
                            if (isAtlMode)
                                if (all_atl_trigger != null)
                                    if (TagDataItems.FirstOrDefault(t => t.MatchCode == "n") == null)
                                        foreach (FxReader.GPOTrigger trigger in r.GPOTriggers.FindAll(t => t.EventIndex == FxReader.GPOTrigger.ALL_TAG_ATL))
                                        {
                                            r.SetGPOValue(trigger.Port, trigger.State);
                                        }

                            // An asset whose image file name is longer than four characters
                            // becomes AtlAssetTag, subject to that property's two-second hold.
                            if (isAtlMode)
                                if (_fxTagDataSummary.AssetImageFileName.Length > 4)
                                {
                                    AtlAssetTag = _fxTagDataSummary;
                                }

                            // Runs for every found entry in either mode, after the match
                            // bookkeeping above.
                            _fxTagDataSummary.UpdateTagSummary(readerId, r.DisplayedHostName, tag);
                        }
                        else
                        {
                            /// set default properties
                            if (!isAtlMode)
                            {
                                // Unknown tags become new summaries only outside asset-list mode.
                                // In that mode a tag that UpdateTagList did not load from the
                                // asset list is not displayed, though it is already stored on the
                                // reader.
                                TagDataItems.Add(new FxTagDataSummary(
                            readerId, r.DisplayedHostName, tag));

                                // Outside asset-list mode each entry is a distinct read tag, so
                                // the unique count is the list length.
                                UniqueTagCount = (uint)TagDataItems.Count;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the session: the display list, every reader's stored tags, both counters and
        /// asset-list mode. Clearing the reader tags also empties the source that UpdateTagList
        /// rebuilds from.
        /// </summary>
        private void CloseSessions()
        {
            TagDataItems.Clear();

            foreach (IReader r in Globals.ConnectedReaders)
            {
                r.ClearTags();
            }

            UniqueTagCount = 0;
            TotalAtlCount = 0;
            isAtlMode = false;
        }

        #endregion Member Methods

        #region Interface Inplementation

        /// <summary>
        /// Removing the TagData from TagDataItems
        /// </summary>
        public void Remove(FxTagDataSummary fxTagDataSummary)
        {
            // Exceptions from the removal are swallowed.
            try
            {
                TagDataItems.Remove(fxTagDataSummary);
            }
            catch { }
        }

        /// <summary>
        /// OnNext implementing IObserver: routes the readers' read and status events.
        /// </summary>
        public void OnNext(PropertyChangedEventArgs value)
        {
            // Routes notifications to this instance's read and status handlers.
            RouteReaderEvent(value, myUpdateRead, myUpdateStatus);
        }

        /// <summary>
        /// Hands a reader's READ_NOTIFY to onRead and its STATUS_NOTIFY to onStatus, with the
        /// reader's host name; other notifications are ignored.
        /// </summary>
        internal static void RouteReaderEvent(PropertyChangedEventArgs value, Action<string, ReadEventData> onRead, Action<string, StatusEventData> onStatus)
        {
            // Only an ObservablePropertyChangedEventArgs from a sender implementing IEvents is
            // routed; anything else returns quietly.
            ObservablePropertyChangedEventArgs args = value as ObservablePropertyChangedEventArgs;
            if (args == null || !(args.Sender is RFIDReaderTool.Common.Interface.IEvents))
            {
                return;
            }
            string hostName = ((RFIDReaderTool.Common.Interface.IEvents)args.Sender).HostName;
            switch (args.PropertyName)
            {
                case "READ_NOTIFY":
                    // The as-cast passes null when the argument is not a ReadEventArgs rather than
                    // throwing.
                    onRead(hostName, (args.EventArgs as ReadEventArgs)?.ReadEventData);
                    break;
                case "STATUS_NOTIFY":
                    // This is a direct cast, so a STATUS_NOTIFY whose EventArgs is not a
                    // StatusEventArgs throws out of OnNext instead of reaching onStatus.
                    onStatus(hostName, ((StatusEventArgs)args.EventArgs).StatusEventData);
                    break;
            }
        }

        /// <summary>
        /// OnError Abstract method implementing IObserver.
        /// </summary>
        public void OnError(Exception error)
        {

        }

        /// <summary>
        /// OnCompleted Abstract method implementing IObserver.
        /// </summary>
        public void OnCompleted()
        {

        }

        /// <summary>
        /// Rebuilds TagDataItems from scratch out of the tags stored on each displayed reader,
        /// applying the EPC, RSSI and last-seen filters. In asset-list mode it then overlays the
        /// selected asset list and sets the "y"/"n" marks that myUpdateRead and myUpdateStatus rely
        /// on.
        /// </summary>
        public void UpdateTagList()
        {
            // One catch wraps the whole rebuild and swallows every exception, so a failure part
            // way through leaves TagDataItems partly rebuilt.
            try
            {
                // Cleared first, so entries and marks from earlier reads are recreated only from
                // the readers' stored tags.
                TagDataItems.Clear();

                DateTime now = DateTime.Now;
                // now becomes the cut-off instant. Example: TimeLastSeenValue 30 puts it 30
                // seconds before the current time; the third TimeSpan argument is seconds, so
                // values of 60 or more also work.
                if (fxTagFilter.FilterTimeLastSeen)
                {
                    TimeSpan ts = new TimeSpan(0, 0, fxTagFilter.TimeLastSeenValue);
                    now = DateTime.Now - ts;
                }
                foreach (IReader r in Globals.ConnectedReaders)
                {
                    if (r.IsDataDisplayed)
                    {
                        // Same position-based id that myUpdateRead stores as ReaderID.
                        int readerId = Globals.ConnectedReaders.IndexOf(r);
                        foreach (TagData tag in r.Tags)
                        {
                            // filtering
                            if (fxTagFilter.FilterEpc)
                            {
                                if (fxTagFilter.EpcPatternMatchMode)
                                {
                                    // Same include and exclude pattern rules as in myUpdateRead.
                                    string[] epcPatterns = fxTagFilter.EpcPattern.Split(',');
                                    bool Match = false;

                                    foreach (string epcPattern in epcPatterns)
                                    {
                                        if (!epcPattern.Contains("*"))
                                            if (tag.TagID.Contains(epcPattern))
                                            {
                                                Match = true;
                                                break;
                                            }

                                        if (epcPattern.Contains("*"))
                                        {
                                            if (epcPattern.Contains("*") && epcPattern.Length == 1)
                                            { }
                                            else
                                            {
                                                if (epcPattern.EndsWith("*"))
                                                    if (tag.TagID.StartsWith(epcPattern.Substring(0, epcPattern.Length - 1)))
                                                    {
                                                        Match = true;
                                                        break;
                                                    }

                                                if (epcPattern.StartsWith("*"))
                                                    if (tag.TagID.EndsWith(epcPattern.Substring(1)))
                                                    {
                                                        Match = true;
                                                        break;
                                                    }
                                            }
                                        }
                                    }

                                    if (!Match)
                                        continue;
                                }
                                else
                                {
                                    string[] epcPatterns = fxTagFilter.EpcPattern.Split(',');
                                    bool Match = false;

                                    foreach (string epcPattern in epcPatterns)
                                    {
                                        if (!epcPattern.Contains("*"))
                                            if (tag.TagID.Contains(epcPattern))
                                            {
                                                Match = true;
                                                break;
                                            }

                                        if (epcPattern.Contains("*"))
                                        {
                                            if (epcPattern.Contains("*") && epcPattern.Length == 1)
                                            { }
                                            else
                                            {
                                                if (epcPattern.EndsWith("*"))
                                                    if (tag.TagID.StartsWith(epcPattern.Substring(0, epcPattern.Length - 1)))
                                                    {
                                                        Match = true;
                                                        break;
                                                    }

                                                if (epcPattern.StartsWith("*"))
                                                    if (tag.TagID.EndsWith(epcPattern.Substring(1)))
                                                    {
                                                        Match = true;
                                                        break;
                                                    }
                                            }
                                        }
                                    }

                                    if (Match)
                                        continue;
                                }
                            }

                            if (fxTagFilter.FilterRssi && tag.PeakRSSI < fxTagFilter.RssiValue)
                                continue;

                            // Drops tags last seen before the cut-off. The reader's last-seen
                            // time, converted to local time, is compared with the cut-off moved
                            // back by the reader's DateTimeOffset, which is the same as shifting
                            // the reader time forward by that offset. Example: with a zero offset
                            // and a 30-second cut-off, a tag last seen 45 seconds ago is dropped.
                            if (fxTagFilter.FilterTimeLastSeen)
                                if (tag.SeenTime.UTCTime.LastSeenTimeStamp.ToLocalTime() < (now - r.DateTimeOffset))
                                    continue;

                            // A tag stored on several displayed readers is merged into one entry;
                            // each further reader's copy is passed to UpdateTagSummary on that
                            // entry.
                            FxTagDataSummary _fxTagDataSummary = TagDataItems.FirstOrDefault(p => p.TagID == tag.TagID);

                            int index = -1;

                            if (_fxTagDataSummary != null && (index = TagDataItems.IndexOf(_fxTagDataSummary)) >= 0)
                            {
                                TagDataItems[index].UpdateTagSummary(readerId, r.DisplayedHostName, tag);
                            }
                            else
                                TagDataItems.Add(new FxTagDataSummary(
                                    readerId, r.DisplayedHostName, tag));
                        }
                    }
                }
                // Before the asset pass this is the count of distinct displayed tags; asset-list
                // mode replaces it below.
                UniqueTagCount = (uint)TagDataItems.Count;

                if (isAtlMode)
                {
                    // The indexer throws if AtlName is not a key or is null. The outer catch then
                    // ends the rebuild with the read tags listed and no asset marks set.
                    foreach (AssetTag assetTag in assetTagDatabase[AtlName])
                    {
                        FxTagDataSummary _fxTagDataSummary = TagDataItems.FirstOrDefault(p => p.TagID == assetTag.EPC);

                        int index = -1;

                        if (_fxTagDataSummary != null && (index = TagDataItems.IndexOf(_fxTagDataSummary)) >= 0)
                        {
                            // A read count above zero marks the asset "y", otherwise "n"; the
                            // asset's display fields are copied onto the summary either way.
                            if (TagDataItems[index].Count > 0)
                            {
                                TagDataItems[index].MatchCode = "y";
                            }
                            else
                            {
                                TagDataItems[index].MatchCode = "n";
                            }

                            TagDataItems[index].FriendlyName = assetTag.FriendlyName;
                            TagDataItems[index].AssetImageFileName = assetTag.ImageFileName;
                            TagDataItems[index].AssetLogoFileName = assetTag.LogoFileName;
                            TagDataItems[index].AssetTopText = assetTag.TopText;
                            TagDataItems[index].AssetBottomText = assetTag.BottomText;
                            TagDataItems[index].AssetForeground = assetTag.Foreground;
                            TagDataItems[index].AssetBackground = assetTag.Background;
                        }
                        else
                        {
                            // Unread assets become placeholder summaries built from the AssetTag.
                            // They pass through the same EPC pattern rules, so they obey the
                            // include or exclude filter like read tags.
                            if (fxTagFilter.FilterEpc)
                            {
                                // Include mode adds the placeholder on the first matching pattern
                                // and breaks, so an asset is added at most once.
                                if (fxTagFilter.EpcPatternMatchMode)
                                {
                                    string[] epcPatterns = fxTagFilter.EpcPattern.Split(',');

                                    foreach (string epcPattern in epcPatterns)
                                    {
                                        if (!epcPattern.Contains("*"))
                                            if (assetTag.EPC.Contains(epcPattern))
                                            {
                                                TagDataItems.Add(new FxTagDataSummary(assetTag));
                                                break;
                                            }

                                        if (epcPattern.Contains("*"))
                                        {
                                            if (epcPattern.Contains("*") && epcPattern.Length == 1)
                                            { }
                                            else
                                            {
                                                if (epcPattern.EndsWith("*"))
                                                    if (assetTag.EPC.StartsWith(epcPattern.Substring(0, epcPattern.Length - 1)))
                                                    {
                                                        TagDataItems.Add(new FxTagDataSummary(assetTag));
                                                        break;
                                                    }

                                                if (epcPattern.StartsWith("*"))
                                                    if (assetTag.EPC.EndsWith(epcPattern.Substring(1)))
                                                    {
                                                        TagDataItems.Add(new FxTagDataSummary(assetTag));
                                                        break;
                                                    }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Exclude mode adds the placeholder only when no pattern
                                    // matches.
                                    string[] epcPatterns = fxTagFilter.EpcPattern.Split(',');
                                    bool Match = false;

                                    foreach (string epcPattern in epcPatterns)
                                    {
                                        if (!epcPattern.Contains("*"))
                                            if (assetTag.EPC.Contains(epcPattern))
                                            {
                                                Match = true;
                                                break;
                                            }

                                        if (epcPattern.Contains("*"))
                                        {
                                            if (epcPattern.Contains("*") && epcPattern.Length == 1)
                                            { }
                                            else
                                            {
                                                if (epcPattern.EndsWith("*"))
                                                    if (assetTag.EPC.StartsWith(epcPattern.Substring(0, epcPattern.Length - 1)))
                                                    {
                                                        Match = true;
                                                        break;
                                                    }

                                                if (epcPattern.StartsWith("*"))
                                                    if (assetTag.EPC.EndsWith(epcPattern.Substring(1)))
                                                    {
                                                        Match = true;
                                                        break;
                                                    }
                                            }
                                        }
                                    }

                                    if(!Match)
                                        TagDataItems.Add(new FxTagDataSummary(assetTag));
                                }
                            }
                            else
                            {
                                TagDataItems.Add(new FxTagDataSummary(assetTag));
                            }
                        }
                    }


                    // Removes entries whose MatchCode is still empty; entries the asset pass
                    // marked "y" or "n" are not removed here.
                    TagDataItems.RemoveAll(p => p.MatchCode == string.Empty);

                    // Example: a list left holding A as "y" and B and C as "n" gives
                    // UniqueTagCount 1 and TotalAtlCount 3.
                    UniqueTagCount = (uint)TagDataItems.Count(t => t.MatchCode == "y");
                    TotalAtlCount = (uint)TagDataItems.Count;
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion Interface Implementation
    }

}
