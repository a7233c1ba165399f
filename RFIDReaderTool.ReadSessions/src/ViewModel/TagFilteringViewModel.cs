/*
 * Edits a copy of an FxTagFilter's settings. ResetValues loads the filter into the view model's
 * properties, and ApplyValues writes them back, so edits stay local until they are applied. Both
 * methods dereference the filter, so the filter-taking constructor is required before calling
 * either one.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using System;
using System.ComponentModel;
using System.Windows.Controls;


namespace RFIDReaderTool.ReadSessions.ViewModel
{
    public class TagFilteringViewModel : ViewModelBase
    {
        /// <summary>
        /// Filter being edited. ResetValues reads it and ApplyValues writes it, and the
        /// parameterless constructor leaves it null.
        /// </summary>
        private FxTagFilter fxTagFilter;

        public TagFilteringViewModel()
        {

        }
        public TagFilteringViewModel(FxTagFilter filter)
        {
            fxTagFilter = filter;
            ResetValues();
        }
        public string PreviousEPCHexPattern = string.Empty;

        public void ResetValues()
        {
            FilterEpc = fxTagFilter.FilterEpc;
            EpcPatternIncludeMode = fxTagFilter.EpcPatternMatchMode;
            // Exclude is set as the inverse of include, and ApplyValues writes only the include
            // flag back.
            EpcPatternExcludeMode = !(fxTagFilter.EpcPatternMatchMode);
            // The stored pattern is hex, so editing always starts in hex mode. The switch is
            // announced before the pattern is put back, because the view converts its text to hex
            // when HEX gets checked.
            IsHexMode = true;
            IsAsciiMode = false;
            RaisePropertyChanged(nameof(IsHexMode));
            EpcPattern = fxTagFilter.EpcPattern;
            FilterRssi = fxTagFilter.FilterRssi;
            RssiMatchMode = fxTagFilter.RssiMatchMode;
            RssiValue = fxTagFilter.RssiValue;
            FilterTimeLastSeen = fxTagFilter.FilterTimeLastSeen;
            TimeLastSeenMatchMode = fxTagFilter.TimeLastSeenMatchMode;
            TimeLastSeenValue = fxTagFilter.TimeLastSeenValue;
            // An empty property name signals that all properties changed. The auto-properties
            // raise nothing themselves, so this one call refreshes every binding after the reload.
            RaisePropertyChanged(new PropertyChangedEventArgs(""));
        }

        public void ApplyValues()
        {
            // An EPC filter with an empty pattern is stored as off. For example, FilterEpc true
            // with pattern "" saves false.
            fxTagFilter.FilterEpc = FilterEpc && EpcPattern.Length > 0;
            fxTagFilter.EpcPatternMatchMode = EpcPatternIncludeMode;
            if (IsAsciiMode)
            {
                // ASCII text is converted to hex, so the stored pattern is hex in either mode.
                fxTagFilter.EpcPattern = Utilities.MultiAsciiToHex(EpcPattern);
            }
            else
            {
                // Hex is stored upper-case, so "e2ab" becomes "E2AB".
                fxTagFilter.EpcPattern = EpcPattern.ToUpper();
            }
            fxTagFilter.FilterRssi = FilterRssi;
            fxTagFilter.RssiMatchMode = RssiMatchMode;
            fxTagFilter.RssiValue = RssiValue;
            fxTagFilter.FilterTimeLastSeen = FilterTimeLastSeen;
            fxTagFilter.TimeLastSeenMatchMode = TimeLastSeenMatchMode;
            fxTagFilter.TimeLastSeenValue = TimeLastSeenValue;
        }

        public bool FilterEpc
        {
            get;
            set;
        }

        public bool EpcPatternIncludeMode
        {
            get;
            set;
        }

        public bool EpcPatternExcludeMode
        {
            get;
            set;
        }

        public string EpcPattern
        {
            get;
            set;
        }

        public bool FilterRssi
        {
            get;
            set;
        }

        public bool RssiMatchMode
        {
            get;
            set;
        }

        /// <summary>
        /// Signed byte, so RSSI values range from -128 to 127.
        /// </summary>
        public sbyte RssiValue
        {
            get;
            set;
        }

        public bool FilterTimeLastSeen
        {
            get;
            set;
        }

        public bool TimeLastSeenMatchMode
        {
            get;
            set;
        }

        public int TimeLastSeenValue
        {
            get;
            set;
        }

        /// <summary>
        /// IsAsciiMode and IsHexMode are independent properties, and ApplyValues reads only
        /// IsAsciiMode to choose the conversion.
        /// </summary>
        public bool IsAsciiMode
        {
            get;
            set;
        }

        public bool IsHexMode
        {
            get;
            set;
        }

    }
}
