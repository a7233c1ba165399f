namespace RFIDReaderTool.Common.Model
{
	/// <summary>
	/// Tag Data Filter
	/// </summary>
	public class FxTagFilter
	{
		#region Constructors

		public FxTagFilter()
		{
			this.FilterEpc = false;
			this.EpcPatternMatchMode = true;
			this.EpcPattern = "";

			this.FilterRssi = false;
			// The flags start off, so filtering is disabled until a flag is set, whatever the
			// pattern or values hold.
			this.RssiMatchMode = false;
			// -120 sits near the bottom of the sbyte range that RSSI values use here.
			this.RssiValue = -120;

			this.FilterTimeLastSeen = false;
			this.TimeLastSeenMatchMode = false;
			// Zero for the last-seen value, along with an empty EPC pattern, leaves nothing chosen
			// until the user sets a value.
			this.TimeLastSeenValue = 0;
		}

		#endregion Constructors

		/// <summary>
		/// EPC Pattern
		/// </summary>
		public bool FilterEpc { get; set; }

		/// <summary>
		/// The match mode of the EPC pattern
		/// </summary>
		public bool EpcPatternMatchMode { get; set; }

		/// <summary>
		/// Contains EPC prefix or full EPC value
		/// </summary>
		public string EpcPattern { get; set; }

		/// <summary>
		/// RSSI
		/// </summary>
		public bool FilterRssi { get; set; }

		/// <summary>
		/// The match mode of the RSSI
		/// </summary>
		public bool RssiMatchMode { get; set; }

		/// <summary>
		/// The value of the RSSI
		/// </summary>
		public sbyte RssiValue { get; set; }

		/// <summary>
		/// The time of last seen
		/// </summary>
		public bool FilterTimeLastSeen { get; set; }

		/// <summary>
		/// The match mode of the time of last seen
		/// </summary>
		public bool TimeLastSeenMatchMode { get; set; }

		/// <summary>
		/// The value of the time of last seen
		/// </summary>
		public int TimeLastSeenValue { get; set; }
	}
}
