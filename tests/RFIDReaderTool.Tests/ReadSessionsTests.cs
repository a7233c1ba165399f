using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ReadSessions.ViewModel;
using Xunit;

namespace RFIDReaderTool.Tests
{
    // Of the read-session jobs only tag filtering runs without WPF: the tag list, export, access
    // operations and charts reach FxReader/FxTagDataSummary, which need brushes at run time.
    public class ReadSessionsTests
    {
        // Tag filtering: what the dialog holds is written into the tag list's filter on Apply,
        // an EPC pattern typed as ASCII being stored as hex.
        [Fact]
        public void AppliedTagFilterHoldsTheDialogsValues()
        {
            FxTagFilter filter = new FxTagFilter();
            TagFilteringViewModel vm = new TagFilteringViewModel(filter);
            vm.FilterEpc = true;
            vm.EpcPatternIncludeMode = false;
            vm.IsAsciiMode = true;
            vm.EpcPattern = "AB*";
            vm.FilterRssi = true;
            vm.RssiValue = -60;
            vm.FilterTimeLastSeen = true;
            vm.TimeLastSeenValue = 30;

            vm.ApplyValues();

            Assert.True(filter.FilterEpc);
            Assert.False(filter.EpcPatternMatchMode);
            Assert.Equal("4142*", filter.EpcPattern);
            Assert.True(filter.FilterRssi);
            Assert.Equal(-60, filter.RssiValue);
            Assert.True(filter.FilterTimeLastSeen);
            Assert.Equal(30, filter.TimeLastSeenValue);
        }

        // A hex pattern is stored upper-case; a ticked EPC filter without a pattern stays off.
        [Fact]
        public void HexPatternIsUpperCasedAndAnEmptyPatternTurnsTheEpcFilterOff()
        {
            FxTagFilter filter = new FxTagFilter();
            TagFilteringViewModel vm = new TagFilteringViewModel(filter);
            vm.FilterEpc = true;
            vm.EpcPattern = "e2*,0a1b";
            vm.ApplyValues();
            Assert.True(filter.FilterEpc);
            Assert.Equal("E2*,0A1B", filter.EpcPattern);

            vm.EpcPattern = "";
            vm.ApplyValues();
            Assert.False(filter.FilterEpc);
        }

        // Reset drops the edits and shows the filter as stored, in hex mode.
        [Fact]
        public void ResetShowsTheStoredFilterAgain()
        {
            FxTagFilter filter = new FxTagFilter { FilterEpc = true, EpcPatternMatchMode = false, EpcPattern = "3008" };
            TagFilteringViewModel vm = new TagFilteringViewModel(filter);
            vm.EpcPattern = "FFFF";
            vm.EpcPatternIncludeMode = true;
            vm.IsHexMode = false;

            vm.ResetValues();

            Assert.Equal("3008", vm.EpcPattern);
            Assert.False(vm.EpcPatternIncludeMode);
            Assert.True(vm.EpcPatternExcludeMode);
            Assert.True(vm.IsHexMode);
        }

        // Reset while ASCII is shown: HEX is checked, on which the view converts its text to hex
        // (asciiHexRadioButton_Click), before the stored pattern is put back, so it stays as stored.
        [Fact]
        public void ResetFromAsciiKeepsTheStoredHexPattern()
        {
            FxTagFilter filter = new FxTagFilter { FilterEpc = true, EpcPattern = "3008" };
            TagFilteringViewModel vm = new TagFilteringViewModel(filter);
            vm.IsHexMode = false;
            vm.IsAsciiMode = true;
            vm.EpcPattern = "0";
            bool hexShown = false;
            vm.PropertyChanged += (s, e) =>
            {
                if (vm.IsHexMode && !hexShown && (e.PropertyName == "IsHexMode" || e.PropertyName == ""))
                {
                    hexShown = true;
                    vm.EpcPattern = Utilities.MultiAsciiToHex(vm.EpcPattern);
                }
            };

            vm.ResetValues();

            Assert.Equal("3008", vm.EpcPattern);
            Assert.False(vm.IsAsciiMode);
        }
    }
}
