/*
 * Carries one scanner configuration as a mutable object: version and name text, notes, RSM batch
 * values, several string lists, default buffers, and output options such as DataMatrixScaleFactor
 * and BorderSize. The constructor sets nothing, so the lists and ConfigOptionsDictionary stay null
 * until assigned. The backing fields supply defaults of 2 for the scale factor, 10 for the border
 * size and true for StartsWithSetDefaults.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;
using RFIDReaderTool.Common;

namespace RFIDReaderTool.ConfigSettings
{
    public class ScannerParams
    {
        public const string PluginIdentifier = "CONNECTION-MODE";


        #region Public Members
        public bool IsCableConnectionSupported { get; set; }
        public string Version { get; set; }
        public string AppVersion { get; set; }
        public string ConfigName { get; set; }
        public string ConfigVersion { get; set; }
        public string ConfigFileVersion { get; set; }
        public string Notes { get; set; }
        public string RsmAttributeBatchSize { get; set; }
        public string RsmBatchDelay { get; set; }
        public List<string> ExceptionList { get; set; }
        public List<string> RsmExceptionList { get; set; }
        public List<string> ExtendedAttribList { get; set; }
        public List<string> RsmAttribIncludesList { get; set; }
        public List<string> RsmSkipAttribsList { get; set; }
        public string DefaultADFBuffer { get; set; }
        public string DefaultSynapseBuffer { get; set; }
        /// <summary>
        /// A static field, not a const, so a change made through any code applies to every
        /// instance.
        /// </summary>
        public static string ValueChangedFlag = "^";
        /// <summary>
        /// A public field rather than a property, so it starts as false.
        /// </summary>
        public bool EnableSDFFormatting;
        #endregion

        #region Private Members
        private bool onlyChangedParams = false;
        private bool rfidSettingsOnly = false;
        private bool startsWithSetDefaults = true;
        private bool firstBarcodeEnableReading = false;
        private bool lastBarcodeDisableReading = false;
        private int dataMatrixScaleFactor = 2;
        private int borderSize = 10;
        #endregion

        public ScannerParams()
        {
        }

        #region Public Properties
        /// <summary>
        /// Has the same type as GlobalEnums.DefaultConfigOptionsDictionary; assigning that instance
        /// here shares it rather than copying it, so edits made through this property would change
        /// the static table.
        /// </summary>
        public Dictionary<string, int> ConfigOptionsDictionary { get; set; }
        public bool OnlyChangedParams { get => onlyChangedParams; set => onlyChangedParams = value; }
        public string OutputReportFolder { get; set; }
        public bool IncludeBarcodeReportCaptions { get; set; }
        public bool RFIDSettingsOnly { get => rfidSettingsOnly; set => rfidSettingsOnly = value; }
        public bool StartsWithSetDefaults { get => startsWithSetDefaults; set => startsWithSetDefaults = value; }
        public bool FirstBarcodeEnableReading { get => firstBarcodeEnableReading; set => firstBarcodeEnableReading = value; }
        public bool LastBarcodeDisableReading { get => lastBarcodeDisableReading; set => lastBarcodeDisableReading = value; }
        public int DataMatrixScaleFactor { get => dataMatrixScaleFactor; set => dataMatrixScaleFactor = value; }
        public int BorderSize { get => borderSize; set => borderSize = value; }
        #endregion
    }
}
