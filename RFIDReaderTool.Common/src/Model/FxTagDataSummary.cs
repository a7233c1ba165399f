/*
 * Keeps one display row of tag-read statistics. A constructor builds a placeholder row, a
 * known-asset row or a row from a reader report, and UpdateTagSummary folds each later report into
 * it. Each update adds to the seen count and shifts the reader's timestamps by a per-reader clock
 * offset held in Globals.ConnectedReaders. It also tracks current, peak and recent RSSI, bumps
 * per-reader and per-antenna counters, and copies whichever memory bank the report carried. The
 * aging properties measure time since LastSeenUTC against Globals.Settings to give a fading factor
 * and a highlight brush.
 */
namespace RFIDReaderTool.Common.Model
{
	using System;
	using System.Linq;
	using System.Windows.Media;
	using rfid.api;

	public class FxTagDataSummary
	{
		#region Member Variables

        private TagData tagData;

		/// <summary>
		/// Last ten PeakRSSI values, newest at index 0. Slots not yet filled stay 0, and AvgRSSI is
		/// computed over this array.
		/// </summary>
		private int[] prevRSSI = new int[10];
		private string _assetFriendlyName;
		/// <summary>
		/// The starting value is never returned, because every read of AgingFactor overwrites it
		/// first.
		/// </summary>
		private double _agingFactor = 0.5;
		private Brush _agingColor = Brushes.Transparent;
		/// <summary>
		/// Correction added to reader timestamps to bring them onto this machine's UTC clock. It is
		/// copied from the reader's stored DateTimeOffset.
		/// </summary>
		private TimeSpan offset = new TimeSpan(0, 0, 0, 0, 0);

		#endregion Member Variables

		#region Properties

		public TagData TagData
		{
			get { return this.tagData; }
			set { this.tagData = value; }
		}

		public string FriendlyName
		{
			// The reader-report constructor sets an empty name, so rows built from reads display
			// their TagID until a name is assigned.
			get
			{
				if (!string.IsNullOrEmpty(this._assetFriendlyName))
				{
					return this._assetFriendlyName;
				}
				return this.TagID;
			}
			set { this._assetFriendlyName = value; }
		}

		public string TagID { get; set; }
        public uint Count { get; set; }
        public sbyte RSSI { get; set; }
        public sbyte MaxRSSI { get; set; }
		public sbyte AvgRSSI => (sbyte)this.prevRSSI.NoZeroAverage();
        public string TagEvent { get; set; }

        /// <summary>
        /// Shifts every entry one slot older and drops the last. For example, [a,b,c,…,j] plus r
        /// becomes [r,a,b,…,i].
        /// </summary>
        private void addRSSIHistory(sbyte rssi)
		{
			//push down the array ([i] = [i-1])
			for (int i = (this.prevRSSI.Length - 1); i > 0; --i)
			{
				this.prevRSSI[i] = this.prevRSSI[i - 1];
			}
			this.prevRSSI[0] = rssi;
		}

		public void ClearRSSIHistory()
		{
			// Resets every slot to 0, so AvgRSSI starts again from only the reads that follow.
			this.prevRSSI = new int[10];
		}

		public string TID { get; set; }
		/// <summary>
		/// Dummy and known-asset rows hold a fresh TagData, so CRC and PC here come from that empty
		/// object.
		/// </summary>
		public ushort CRC => this.tagData.CRC;
		public ushort PC => this.tagData.PC;
		public string EPC { get; set; }
		public string Reserved { get; set; }
		public string UserData { get; set; }
		public int ReaderID { get; set; }
        public string ReaderHostName { get; set; }
        public ushort AntennaID { get; set; }
        public DateTime FirstSeen => this.FirstSeenUTC.ToLocalTime();
        public DateTime FirstSeenUTC{ get; set; }
        public DateTime LastSeen => this.LastSeenUTC.ToLocalTime();
        public DateTime LastSeenUTC { get; set; }

		public uint R1 { get; set; }
		public uint R1_Ant1 { get; set; }
		public uint R1_Ant2 { get; set; }
		public uint R1_Ant3 { get; set; }
		public uint R1_Ant4 { get; set; }
		public uint R1_Ant5 { get; set; }
		public uint R1_Ant6 { get; set; }
		public uint R1_Ant7 { get; set; }
		public uint R1_Ant8 { get; set; }

		public uint R2 { get; set; }
		public uint R2_Ant1 { get; set; }
		public uint R2_Ant2 { get; set; }
		public uint R2_Ant3 { get; set; }
		public uint R2_Ant4 { get; set; }
		public uint R2_Ant5 { get; set; }
		public uint R2_Ant6 { get; set; }
		public uint R2_Ant7 { get; set; }
		public uint R2_Ant8 { get; set; }

		public uint R3 { get; set; }
		public uint R3_Ant1 { get; set; }
		public uint R3_Ant2 { get; set; }
		public uint R3_Ant3 { get; set; }
		public uint R3_Ant4 { get; set; }
		public uint R3_Ant5 { get; set; }
		public uint R3_Ant6 { get; set; }
		public uint R3_Ant7 { get; set; }
		public uint R3_Ant8 { get; set; }

		public uint R4 { get; set; }
		public uint R4_Ant1 { get; set; }
		public uint R4_Ant2 { get; set; }
		public uint R4_Ant3 { get; set; }
		public uint R4_Ant4 { get; set; }
		public uint R4_Ant5 { get; set; }
		public uint R4_Ant6 { get; set; }
		public uint R4_Ant7 { get; set; }
		public uint R4_Ant8 { get; set; }

		public uint R5 { get; set; }
		public uint R5_Ant1 { get; set; }
		public uint R5_Ant2 { get; set; }
		public uint R5_Ant3 { get; set; }
		public uint R5_Ant4 { get; set; }
		public uint R5_Ant5 { get; set; }
		public uint R5_Ant6 { get; set; }
		public uint R5_Ant7 { get; set; }
		public uint R5_Ant8 { get; set; }

		/// <summary>
		/// While inventory runs, this is the time since the tag was last seen. After inventory
		/// stops it is measured to the stop time, so the value freezes rather than growing.
		/// </summary>
		public TimeSpan TimeDelta
		{
			get
			{
				if (Globals.IsInventoryRunning)
				{
					return (DateTime.UtcNow - this.LastSeenUTC);
				}
				return (Globals.InventoryStopTime - this.LastSeenUTC);
			}
		}

		public double AgingFactor
		{
			get
			{
				// Falls linearly from 1 at the moment of the read. For example, with AgingDuration
				// 10 s, 3 s gives 0.7 and 15 s gives -0.5, which is clamped to 0.
				this._agingFactor = 1d - (this.TimeDelta.TotalSeconds / Globals.Settings.AgingDuration);
				if (this._agingFactor < 0d)
				{
					this._agingFactor = 0d;
				}

				return this._agingFactor;
			}
		}

		public Brush AgingColor
		{
			get
			{
				if (Globals.Settings.EnableAging)
				{
					// All three conditions must hold. The row is older than AgingDuration,
					// inventory started more than half a second ago, and the row is not a known
					// asset that has not been seen (MatchCode "n").
					if (this.TimeDelta.TotalSeconds >= Globals.Settings.AgingDuration &&
					(DateTime.UtcNow - Globals.InventoryStartTime).TotalSeconds > 0.5 && this.MatchCode != "n")
					{
						this._agingColor = Globals.Settings.AgingColor;
					}
					else
					{
						this._agingColor = Globals.Settings.DefaultColor;
					}
				}
				else
				{
					this._agingColor = Globals.Settings.DefaultColor;
				}
				return this._agingColor;
			}
		}

		/// <summary>
		/// AgingColor's string form is parsed back into a Color. This works for a solid brush,
		/// whose ToString gives a color string.
		/// </summary>
		public Brush AgingColorAlternate => new SolidColorBrush(Utilities.Blend((Color)ColorConverter.ConvertFromString(this.AgingColor.ToString()), (Color)ColorConverter.ConvertFromString("#FF0B0B0B"), .08)); //needed to create alternate color (standard is dull gray or null)

		/// <summary>
		/// Maps a tag event to a short display label. Any value without a case keeps the "None"
		/// default.
		/// </summary>
		private string getTagEvent(TAG_EVENT TagEvent)
		{
			string result = "None";

			switch (TagEvent)
			{
				case TAG_EVENT.NEW_TAG:
					result = "New";
					break;

				case TAG_EVENT.BACK_TO_VIEW:
					result = "Back";
					break;

				case TAG_EVENT.MISSING_TAG:
					result = "Gone";
					break;

				case TAG_EVENT.MOVING:
					result = "Moving";
					break;

				case TAG_EVENT.STATIONARY:
					result = "Stationary";
					break;

				case TAG_EVENT.INVALID:
					result = "None";
					break;
			}

			return result;
		}

		public string MatchCode { get; set; }
        public string AssetImageFileName { get; set; }
        public string AssetLogoFileName { get; set; }
        public string AssetTopText { get; set; }
        public string AssetBottomText { get; set; }
        public Brush AssetForeground { get; set; }
        public Brush AssetBackground { get; set; }

        #endregion Properties

        #region Constructors

        public FxTagDataSummary()
		{
			//Dummy Tag
			this.ReaderID = 0;
            this.tagData = new TagData();
            this.TagID = this.tagData.TagID;
			// The enum name is stored here, not the short label that getTagEvent produces.
			this.TagEvent = this.tagData.TagEvent.ToString("F");
			this.MatchCode = "u"; //Unknown
			// -128 is sbyte.MinValue, the lowest value the field can hold.
			this.RSSI = -128;
			this.MaxRSSI = this.RSSI;
			this.prevRSSI = new int[10];
			this.AssetForeground = Brushes.Black;
			this.AssetBackground = Brushes.White;
		}

		public FxTagDataSummary(AssetTag at)
		{
			//Known Tag
			this.ReaderID = -1;
            this.tagData = new TagData();
            this.TagID = at.EPC;
			this.MatchCode = "n"; //Not Found
			this.AssetImageFileName = at.ImageFileName;
			this.AssetLogoFileName = at.LogoFileName;
			this.FriendlyName = at.FriendlyName;
			this.AssetTopText = at.TopText;
			this.AssetBottomText = at.BottomText;
			this.AssetForeground = at.Foreground;
			this.AssetBackground = at.Background;
			this.RSSI = -128;
			this.MaxRSSI = this.RSSI;
			this.prevRSSI = new int[10];
		}

		public FxTagDataSummary(int reader, string HostName, TagData td)
		{
			this.tagData = td;
			this.TagID = td.TagID;
			// UpdateTagSummary, called below, overwrites this with the short label.
			this.TagEvent = td.TagEvent.ToString("F");
			this.MatchCode = string.Empty;
			this.AssetImageFileName = string.Empty;
			this.AssetLogoFileName = string.Empty;
			this.FriendlyName = string.Empty;
			this.AssetTopText = string.Empty;
			this.AssetBottomText = string.Empty;
			// Guards the index before reading the reader's stored offset. UpdateTagSummary itself
			// indexes ConnectedReaders without a check.
			if ((reader >= 0) && (reader < Globals.ConnectedReaders.Count))
			{
				this.offset = Globals.ConnectedReaders[reader].DateTimeOffset; //needs to be set to same as UpdateTagSummary
			}
			this.UpdateTagSummary(reader, HostName, td);
			// Taken after UpdateTagSummary has stored the reader's offset (set from this tag when
			// none was stored yet), so FirstSeenUTC and LastSeenUTC are on the same clock.
			this.FirstSeenUTC = this.tagData.SeenTime.UTCTime.FirstSeenTimeStamp + this.offset;
		}
		#endregion Constructors

		/// <summary>
		/// reader must be a valid index into Globals.ConnectedReaders. The offset lookup and the
		/// antenna lookup both index that list directly.
		/// </summary>
		public void UpdateTagSummary(int reader, string HostName, TagData tag)
		{	//Reader is a Global[] index == HostName (numeric)
			// Accumulates the report's seen count rather than adding one per call.
			this.Count = this.Count + tag.TagSeenCount;
			this.ReaderID = reader;
			this.ReaderHostName = HostName;
			this.AntennaID = tag.AntennaID;
			this.TagEvent = getTagEvent(tag.TagEvent);

			//Need to maintain a date offset because we are comparing local time to time from readers (after offset)
			if (Globals.ConnectedReaders[reader].DateTimeOffset == new TimeSpan(0, 0, 0, 0, 0))
			{
				// Only the first report from a reader with no stored offset sets the offset, and
				// it is stored on the reader so all its tags share it. For example, if the reader
				// stamps 10:00:00 when local UTC is 10:00:05, the offset is 5 s. A later stamp of
				// 10:01:00 then gives LastSeenUTC 10:01:05.
				this.offset =  Globals.ConnectedReaders[reader].DateTimeOffset = DateTime.UtcNow - tag.SeenTime.UTCTime.LastSeenTimeStamp;
			}
			else
			{
				this.offset = Globals.ConnectedReaders[reader].DateTimeOffset;
			}
			this.LastSeenUTC = tag.SeenTime.UTCTime.LastSeenTimeStamp + this.offset;
			this.RSSI = tag.PeakRSSI;
			// On the first report (Count was 0: a new row or one cleared) MaxRSSI starts from the
			// current value, whatever the report's seen count.
			if (this.Count == tag.TagSeenCount)
			{
				this.MaxRSSI = this.RSSI;
			}
			else
			{
				if (this.RSSI > this.MaxRSSI)
				{
					this.MaxRSSI = this.RSSI;
				}
			}

			//Count up the tag on what reader and what antenna
			this.addRSSIHistory(tag.PeakRSSI);
			// Only reader indices 0 to 4 have counters. Any other index is counted nowhere.
			switch (reader)
			{
				case 0:
					this.R1++;
					break;

				case 1:
					this.R2++;
					break;

				case 2:
					this.R3++;
					break;

				case 3:
					this.R4++;
					break;

				case 4:
					this.R5++;
					break;
			}

			// Single throws InvalidOperationException if no entry, or more than one entry, in the
			// reader's AntennaXRef maps to this antenna ID.
			int antennaIndex = Globals.ConnectedReaders[reader].AntennaXRef.Single(p => (p.Value == (ushort)(tag.AntennaID))).Key; //get antenna index from PhysicalAntenna ID
			// For example, reader 1 with antenna index 3 gives 11, which increments R2_Ant3. Index
			// 1 maps to R1_Ant1, and any index outside 1 to 40 increments nothing.
			int index = reader * 8 + antennaIndex; //8 antennas per reader see Globals

			switch (index)
			{
				case 1:
					this.R1_Ant1++;
					break;

				case 2:
					this.R1_Ant2++;
					break;

				case 3:
					this.R1_Ant3++;
					break;

				case 4:
					this.R1_Ant4++;
					break;

				case 5:
					this.R1_Ant5++;
					break;

				case 6:
					this.R1_Ant6++;
					break;

				case 7:
					this.R1_Ant7++;
					break;

				case 8:
					this.R1_Ant8++;
					break;

				case 9:
					this.R2_Ant1++;
					break;

				case 10:
					this.R2_Ant2++;
					break;

				case 11:
					this.R2_Ant3++;
					break;

				case 12:
					this.R2_Ant4++;
					break;

				case 13:
					this.R2_Ant5++;
					break;

				case 14:
					this.R2_Ant6++;
					break;

				case 15:
					this.R2_Ant7++;
					break;

				case 16:
					this.R2_Ant8++;
					break;

				case 17:
					this.R3_Ant1++;
					break;

				case 18:
					this.R3_Ant2++;
					break;

				case 19:
					this.R3_Ant3++;
					break;

				case 20:
					this.R3_Ant4++;
					break;

				case 21:
					this.R3_Ant5++;
					break;

				case 22:
					this.R3_Ant6++;
					break;

				case 23:
					this.R3_Ant7++;
					break;

				case 24:
					this.R3_Ant8++;
					break;

				case 25:
					this.R4_Ant1++;
					break;

				case 26:
					this.R4_Ant2++;
					break;

				case 27:
					this.R4_Ant3++;
					break;

				case 28:
					this.R4_Ant4++;
					break;

				case 29:
					this.R4_Ant5++;
					break;

				case 30:
					this.R4_Ant6++;
					break;

				case 31:
					this.R4_Ant7++;
					break;

				case 32:
					this.R4_Ant8++;
					break;

				case 33:
					this.R5_Ant1++;
					break;

				case 34:
					this.R5_Ant2++;
					break;

				case 35:
					this.R5_Ant3++;
					break;

				case 36:
					this.R5_Ant4++;
					break;

				case 37:
					this.R5_Ant5++;
					break;

				case 38:
					this.R5_Ant6++;
					break;

				case 39:
					this.R5_Ant7++;
					break;

				case 40:
					this.R5_Ant8++;
					break;
			}

			//Update the Attributes, since a new Attribute isn't created with each read - do it here
			switch (tag.MemoryBank)
			{
				// Only the bank carried by this report is overwritten. The other bank fields keep
				// the values from earlier reports.
				case MEMORY_BANK.MEMORY_BANK_EPC:
					this.EPC = tag.MemoryBankData; //Value is passed in as a hex string
					break;

				case MEMORY_BANK.MEMORY_BANK_RESERVED:
					this.Reserved = tag.MemoryBankData;
					break;

				case MEMORY_BANK.MEMORY_BANK_TID:
					this.TID = tag.MemoryBankData;
					break;

				case MEMORY_BANK.MEMORY_BANK_USER:
					this.UserData = tag.MemoryBankData;
					break;
			}
		}
	}
}
