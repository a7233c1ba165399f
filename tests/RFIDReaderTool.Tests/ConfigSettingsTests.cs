using System.Collections.Generic;
using System.IO;
using DataFormattingLib;
using Interop.CoreScanner;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ConfigSettings;
using RFIDReaderTool.ConfigSettings.Models;
using RFIDReaderTool.ConfigSettings.NGValidator;
using Xunit;

namespace RFIDReaderTool.Tests
{
    public class ConfigSettingsTests
    {
        private static string TempFile(string name, string text)
        {
            string dir = Path.Combine(Path.GetTempPath(), "cfgtests_" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        // Parameter barcodes: the N6 rule a string setting is programmed with.
        [Fact]
        public void ParameterBarcodeRuleOfAStringSetting()
        {
            Assert.Equal("N6S1F30300ABC", ParamBarcodes.GenericN6Rule("1F3", "", "ABC", GlobalEnums.NGParaDataType.S, true, "", false));
        }

        // Rules after the first continue from the prefix instead of starting a new N6 record.
        [Fact]
        public void ParameterBarcodeRulesAfterTheFirstContinueFromThePrefix()
        {
            Assert.Equal("N6F0121", ParamBarcodes.GenericN6Rule("12", "1", "1", GlobalEnums.NGParaDataType.F, true, "", false));
            Assert.Equal("D02A000003E8", ParamBarcodes.GenericN6Rule("2A", "", "1000", GlobalEnums.NGParaDataType.I, false, "", false));
        }

        // The hex form of a rule writes a double word setting as a D record of eight hex digits.
        [Fact]
        public void ParameterBarcodeHexRuleOfADoubleWordSetting()
        {
            byte[] rule = ParamBarcodes.GenericN6HexRule(new byte[] { (byte)'0' }, new byte[] { 0x2A }, System.Text.Encoding.ASCII.GetBytes("000003E8"), GlobalEnums.NGParaDataType.D, true, null);
            Assert.Equal("N6D0*000003E8", System.Text.Encoding.ASCII.GetString(rule));
        }

        // A barcode report leaves out 5016 and 5018 without writing them into the exception list
        // that later saves of the configuration use.
        [Fact]
        public void BarcodeReportKeepsTheSavedExceptionList()
        {
            ScannerParams scnParams = new ScannerParams { ExceptionList = new List<string> { "1" } };
            ScannerConfigManager.exceptionAttribs = scnParams.ExceptionList;
            RFIDReaderTool.ConfigSettings.Models.Scanner scanner = null;
            ScannerConfigManager.GenerateBarcodeReport(ref scanner, scnParams, out string reportFile);
            Assert.Equal(new[] { "1" }, scnParams.ExceptionList);
            Assert.Contains("5016", ScannerConfigManager.exceptionAttribs);
        }

        // Save and load of config files: a saved file carries a self-hash that a later edit breaks.
        [Fact]
        public void SavedConfigFileHashCheck()
        {
            string file = TempFile("a.rfdcfg", "<?xml version=\"1.0\"?><scannerconfig version=\"1.0\"><metadata><models><model>RFD4031-G10B</model></models></metadata><attrib_list><attribute><id>1</id><datatype>F</datatype><value>True</value></attribute></attrib_list></scannerconfig>");
            Assert.True(Validator.AddSelfHash(file));
            Assert.True(Validator.CheckValidity(file));

            File.WriteAllText(file, File.ReadAllText(file).Replace("True", "False"));
            Assert.False(Validator.CheckValidity(file));
        }

        // Loading a config onto readers: the file's models must fit the reader's; its plug-in
        // without a build attribute is taken as build 1.
        [Fact]
        public void ConfigFileModelMustMatchTheReader()
        {
            string file = TempFile("b.rfdcfg", "<scannerconfig><metadata><plug-in>RFD40-PREMIUM-PLUS-S</plug-in><models><model>RFD4031-G10B</model></models></metadata></scannerconfig>");
            Assert.True(ScannerConfigManager.ValidateReaderConfigFileModel(file, "rfd4030-g00b"));
            Assert.False(ScannerConfigManager.ValidateReaderConfigFileModel(file, "RFD8500"));
            Assert.True(ScannerConfigManager.GetPlugInName(file, out string plugInName, out string plugInBuild));
            Assert.Equal("RFD40-PREMIUM-PLUS-S", plugInName);
            Assert.Equal("1", plugInBuild);
        }

        // Combined config DAT: its header names the model category and the region it was made for.
        [Fact]
        public void CombinedDatHeaderGivesModelAndRegion()
        {
            string file = TempFile("G1.DAT", "0305rest of the image");
            Assert.Equal(ScannerConfigManager.RFD40Model.PremiumPlus, ScannerConfigManager.GetRFD40DATFileScannerType(file));
            Assert.Equal("WR", ScannerConfigManager.GetRFD40DATFileSKU(file));
        }

        // Flashing: the update list comes as "file,scannerId" lines.
        [Fact]
        public void FirmwareUpdateListIsReadFromLines()
        {
            var list = new List<FirmwareParamInfo>();
            new CoreScannerManager().LoadFirmwareUpdateList("G1.DAT,3\nG2.DAT,12", list);
            Assert.Equal(2, list.Count);
            Assert.Equal("G2.DAT", list[1].FirmwareFile);
            Assert.Equal(12, list[1].ScannerId);
        }

        // Flashing: scanners attached to the host are found for the update, keyboard-only ones left out.
        [Fact]
        public void AttachedScannersAreDiscoveredForTheUpdate()
        {
            var rfd40 = new AttachedScanner { ScannerID = 7001, Type = "SNAPI", ModelNumber = "RFD4031-G10B", SerialNumber = "S7001" };
            var keyboard = new AttachedScanner { ScannerID = 7002, Type = "USBHIDKB", ModelNumber = "DS2208" };
            CCoreScanner.Attach(rfd40);
            CCoreScanner.Attach(keyboard);
            var manager = new CoreScannerManager();
            try
            {
                Assert.Equal(0, manager.Init());
                var found = new Dictionary<int, ScannerInfo>();
                Assert.Equal(0, manager.DiscoverScanners(found));
                Assert.Equal("RFD4031-G10B", found[7001].ModelNumber);
                Assert.False(found.ContainsKey(7002));
            }
            finally
            {
                manager.DeInit();
                CCoreScanner.Detach(rfd40);
                CCoreScanner.Detach(keyboard);
            }
        }

        // Flashing a DAT file from the update window: the scanner runs the file's firmware and its row ends
        // "Update Complete"; a missing file is refused with its code; a scanner unplugged mid-update fails its row.
        [Fact]
        public void ScannerFirmwareUpdateRunsTheFilesFirmware()
        {
            var scanner = new AttachedScanner { ScannerID = 7003, Type = "SNAPI", ModelNumber = "RFD4031-G10B", Firmware = "PAACWS00" };
            CCoreScanner.Attach(scanner);
            var reader = new ReaderStand().Reader;
            var update = new FirmwareParamInfo(TempFile("PAAFWS45.DAT", new string('0', 5000)), 7003) { FirmwareUpdateReader = reader };
            var missing = new FirmwareParamInfo(update.FirmwareFile + ".missing", 7003) { FirmwareUpdateReader = reader };
            var manager = new CoreScannerManager();
            try
            {
                Assert.Equal(0, manager.Init());
                manager.DoFirmwareUpdate(new List<FirmwareParamInfo> { update });
                Assert.Equal(0, update.StatusResult);
                Assert.Equal("Update Complete", reader.UpdateStatusMessage);
                Assert.Equal("PAAFWS45", scanner.Firmware);

                manager.DoFirmwareUpdate(new List<FirmwareParamInfo> { missing });
                Assert.Equal((int)CoreScannerWrapper.FirmwareUpdateErrorCode.FirmwareFileNotFound, missing.StatusResult);

                var unplugged = new FirmwareParamInfo(TempFile("PAAFWS46.DAT", new string('0', 5000)), 7003) { FirmwareUpdateReader = reader };
                bool pulled = false;
                manager.OnFirmwareUpdateProgressEvent += (sender, progress) => { if (!pulled && progress.CurrentValue >= 50) { pulled = true; CCoreScanner.Detach(scanner); } };
                manager.DoFirmwareUpdate(new List<FirmwareParamInfo> { unplugged });
                Assert.Equal((int)CoreScannerWrapper.FirmwareUpdateErrorCode.ScannerDetached, unplugged.StatusResult);
                Assert.Equal("Update Failed", reader.UpdateStatusMessage);
                Assert.True(reader.UpdateCompletedWithError);
            }
            finally
            {
                manager.DeInit();
                CCoreScanner.Detach(scanner);
            }
        }

        // Simple data formatting: the device's 0..7 codes map to prefix/suffix layouts and back.
        [Fact]
        public void DataFormattingCodesMapToLayouts()
        {
            var sdf = new DataFormatting();
            Assert.Equal(DataFormatting.PrefixSuffixSetting.PREFIX_SUFFIX1, sdf.GetDataFormattingValue("5"));
            Assert.Equal("5", sdf.GetDataFormattingValueCode(DataFormatting.PrefixSuffixSetting.PREFIX_SUFFIX1));
            Assert.Equal(DataFormatting.PrefixSuffixSetting.NONE, sdf.GetDataFormattingValue("9"));
        }

        // Importing a plug-in: the package name must end in a numeric revision.
        [Fact]
        public void PlugInImportRejectsANameWithoutRevision()
        {
            string msg;
            Assert.False(PlugInFile.ImportPlugIn("/tmp/RFD40-PLUGIN-REVX.scnplg", out msg));
            Assert.Equal(" Invalid revision.", msg);
        }

        // Configure tab: the shipped RFID plug-in is found where the program looks (its PlugIns folder), passes the
        // checks DiscoverPlugIns makes (PlugIn.Load itself needs WPF's Visibility), has its model picture, and is the
        // plug-in the online Scanner tab picks for its model (a Premium Plus reader takes RFD40-PREMIUM-PLUS-S).
        [Fact]
        public void ShippedPlugInIsDiscovered()
        {
            string folder = Path.Combine(Path.GetDirectoryName(typeof(PlugInFile).Assembly.Location), "PlugIns");
            PlugInFile plugIn = Assert.Single(PlugInFile.DiscoverPlugIns(folder, null));
            Assert.True(plugIn.IsRFIDScanner);
            Assert.EndsWith("RFD40-PREMIUM-PLUS-S-001.scndef", plugIn.AbsolutePath);
            Assert.True(plugIn.HasPicture);
            Assert.True(File.Exists(plugIn.PictureFile));
            Assert.Equal(ScannerConfigManager.RFD40Model.RFD40_Premium_Plus, ScannerConfigManager.GetRFD40ScannerType("RFD4031-G10B"));
            Assert.StartsWith("RFD40-PREMIUM-PLUS-S", plugIn.DetailModel);
        }

        // A plug-in imported as MODEL-NAME-REV sits in a MODEL-NAME folder, with one dash, and is found too.
        [Fact]
        public void ImportedPlugInFolderWithOneDashIsDiscovered()
        {
            string folder = Path.GetDirectoryName(TempFile("x", ""));
            string def = Path.Combine(folder, "ABC", "ABC-XYZ", "12", "ABC-XYZ-12.scndef");
            Directory.CreateDirectory(Path.GetDirectoryName(def));
            File.WriteAllText(def, "<scanner-def><parameter-categories><group name=\"RFID\"/></parameter-categories></scanner-def>");
            Validator.AddSelfHash(def);
            PlugInFile plugIn = Assert.Single(PlugInFile.DiscoverPlugIns(folder, null));
            Assert.Equal("ABC-XYZ-12", plugIn.DetailModel);
        }

        // Data formatting: the shipped key codes hold the plug-in's default prefix/suffix (Enter) in the Commands group.
        [Fact]
        public void ShippedKeyCodesGiveTheDefaultSuffix()
        {
            string path = DataFormatting.ADFDataFilesPath;
            DataFormatting.ADFDataFilesPath = Path.Combine(Path.GetDirectoryName(typeof(DataFormatting).Assembly.Location), "Specifications", "ADF") + "/";
            try
            {
                ADFKeyCode enter;
                Assert.True(new DataFormatting().GetADFKeyCode("0x07", "0x0D", out enter));
                Assert.Equal(DataFormatting.FIRST_GROUP_CODE, enter.GroupID);
            }
            finally
            {
                DataFormatting.ADFDataFilesPath = path;
            }
        }
    }
}
