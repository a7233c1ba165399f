using System.Collections.Generic;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Configuration.ViewModel;
using Xunit;

namespace RFIDReaderTool.Tests
{
    // No reader object runs under Mono (FxReader, HHReader and the test ScannerReader reach WPF
    // brushes), and the view models of save/load, region, prefilters, licences, user apps and
    // profiles hold WPF-typed fields, so those jobs are followed through the code only. What runs
    // here is the page logic that needs no reader.
    public class ConfigurationTests
    {
        // Serial port: push mode starts from its defaults, and then requires the value of the
        // chosen stop trigger.
        [Fact]
        public void SerialPushModeDefaultsAndMandatoryStopValue()
        {
            Globals.SelectedReader = null;
            var vm = new SerialPortConfigurationViewModel();
            Assert.Equal("", vm["AfterNumOfTags"]);

            vm.IsPushDataSelected = true;
            Assert.Equal("S1", vm.SelectedSession);
            Assert.Equal("GPI Trigger", vm.StopTrigger);
            Assert.True(vm.IsEPCSelected && vm.IsPCSelected && vm.IsAntennaIDSelected && vm.IsSeenCountSelected);
            Assert.False(vm.IsRSSISelected);

            vm.StopTrigger = "Tag Observation";
            vm.AfterNumOfTags = "";
            Assert.Equal("AfterNumOfTags is mandatory", vm["AfterNumOfTags"]);
            Assert.Equal("", vm["NumOfRounds"]);
        }

        // Advanced: a new longest tag ID is written with the reader's other tag storage settings kept.
        [Fact]
        public void MaxTagIdLengthKeepsTheOtherTagStorageSettings()
        {
            var fixedReader = new rfid.api.RFIDReader();
            fixedReader.Config.SetTagStorageSettings(new rfid.api.TagStorageSettings { MaxTagCount = 8192, MaxTagIDLength = 12 });
            var config = System.Activator.CreateInstance(typeof(IReader).Assembly.GetType("RFIDReaderTool.Common.Model.FxConfigModel"), fixedReader);
            Globals.SelectedReader = new ReaderStand(new Dictionary<string, object> { ["Config"] = config, ["IsConnected"] = true }).Reader;
            try
            {
                ConfigurationViewModel.Instance.MaxTagIdLength = 24;
                Assert.Equal(24, ConfigurationViewModel.Instance.MaxTagIdLength);
                Assert.Equal(8192u, fixedReader.Config.GetTagStorageSettings().MaxTagCount);
            }
            finally
            {
                Globals.SelectedReader = null;
            }
        }

        // Wi-Fi: the passkey is required only once an ESSID has been typed.
        [Fact]
        public void WifiPasskeyIsRequiredOnlyWithAnEssid()
        {
            var vm = new WirelessConfigViewModel();
            vm.Passkey = "";
            Assert.Equal("", vm["Passkey"]);

            vm.ESSIDCell = "Warehouse";
            Assert.Equal("Invalid Passkey!", vm["Passkey"]);
        }

        // Wi-Fi status: a state the page does not list (a handshake) is waited on like a pending
        // one, and the poll ends and frees the page.
        [Fact]
        public void WifiStatusPollEndsOnAnUnlistedState()
        {
            var properties = new rfid.api.WireLessProperties { Connectionstatus = "4WAY_HANDSHAKE" };
            Globals.SelectedReader = new ReaderStand(new Dictionary<string, object> { ["ireLessProperties"] = properties, ["IsConnected"] = true }).Reader;
            try
            {
                var vm = new WirelessConfigViewModel();
                vm.LoadInit();
                Assert.True(System.Threading.SpinWait.SpinUntil(() => vm.ConnectionStatus == "4WAY_HANDSHAKE", 5000));
                Assert.True(System.Threading.SpinWait.SpinUntil(() => vm.DisableUI, 30000));
            }
            finally
            {
                Globals.SelectedReader = null;
            }
        }
    }
}
