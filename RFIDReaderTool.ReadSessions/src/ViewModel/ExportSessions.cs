/*
 * Writes CSV exports of an RFID read session and captures a reader's settings into a ReaderConfig
 * object. ExportSummary and ExportHistory each ask for a file path and then write the same
 * preamble: a timestamp, optionally a configuration block per reader built by saveReaderConfigInfo
 * from that reader's stored readerConfig, a totals line and a per-reader read-count table. The
 * summary then writes one row per item in tagDataItems, and the history writes one row per reader
 * tag whose ID is also in tagDataItems. The static properties are shared state read by both
 * exports. saveReaderConfigSettings fills the ReaderConfig from a connected reader through four
 * helper steps, each of which returns false when the reader is disconnected or an exception
 * occurs.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using Microsoft.Win32;
using RFIDReaderTool.Common;
using rfid.api;
using RFIDReaderTool.Common.Model;

namespace RFIDReaderTool.ReadSessions.ViewModel
{
    /// <summary>
    /// Has only static members, so the properties below act as one process-wide state shared by
    /// every export call.
    /// </summary>
    public static class ExportSessions
    {
        #region [ Properties ]       
        /// <summary>
        /// When true, both exports insert a Reader Information block for every enabled and
        /// displayed reader before the totals line.
        /// </summary>
        public static bool SaveReaderInfoInTagFile
        {
            get;
            set;
        }

        /// <summary>
        /// Written unchanged as Total Tag Reads in both exports; nothing in this class computes or
        /// updates it.
        /// </summary>
        public static int TotalTagCount
        {
            get;
            set;
        }

        /// <summary>
        /// Supplies the summary rows and the unique-read count, and in the history export acts as
        /// the set of tag IDs that may appear. Both exports read its Count, so it must be assigned
        /// before either one runs.
        /// </summary>
        public static SynchronizedList<FxTagDataSummary> tagDataItems
        {
            get;
            set;
        }
        #endregion

        #region [ Methods ]
        /// <summary>
        /// headerlist chooses and orders the tag columns; each entry is either one of the names
        /// handled by a dedicated case in saveTagDataSummary or the exact name of a public property
        /// of the tag items.
        /// </summary>
        public static void ExportSummary(string[] headerlist)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            // The dialog opens in the application's data-files folder, proposes summary.csv and
            // lists only .csv files.
            dlg.InitialDirectory = Globals.DataFilesPath;
            dlg.FileName = "summary"; // Default file name
            dlg.DefaultExt = ".csv"; // Default file extension
            dlg.Filter = "CSV documents (.csv)|*.csv"; // Filter files by extension

            // Show save file dialog box
            bool? result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                using (StreamWriter streamWriter = new StreamWriter(dlg.FileName))
                {
                    // Runs only when the user confirmed a path: ShowDialog returns a nullable
                    // bool, and comparing with true treats both false and null as cancel.
                    // StreamWriter opened on a path creates the file or overwrites an existing
                    // one.
                    saveExportSummary(streamWriter, headerlist);
                    streamWriter.Close();
                }
            }
        }

        /// <summary>
        /// Section order is fixed: creation timestamp, optional reader configuration blocks, totals
        /// line, per-reader table, then the tag table. The totals line pairs TotalTagCount as all
        /// reads with tagDataItems.Count as unique reads.
        /// </summary>
        private static void saveExportSummary(StreamWriter streamWriter, string[] headerlist)
        {
            // The format string ends in a newline escape and WriteLine adds another, so a blank
            // line follows the timestamp.
            streamWriter.WriteLine("Tag Log File created at {0} \n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            if (SaveReaderInfoInTagFile)
            {
                streamWriter.WriteLine("Reader Information");
                foreach (IReader reader in Globals.ConnectedReaders)
                {
                    // Readers must be both enabled and displayed; the reader table and the history
                    // rows use the same filter, so all sections describe the same readers.
                    if (reader.IsEnabled && reader.IsDataDisplayed)
                    {
                        streamWriter.WriteLine(saveReaderConfigInfo(reader));
                    }
                }
            }
            streamWriter.WriteLine("Reader Summary");
            streamWriter.WriteLine("Total Tag Reads: {0}    Total Unique Tag Reads: {1}", TotalTagCount.ToString(), tagDataItems.Count.ToString());
            saveReaderListSummary(streamWriter);
            streamWriter.WriteLine("Tag Summary");
            saveTagDataSummary(streamWriter, headerlist);
        }

        #region [ Save Reader Configuration Settings ]
        /// <summary>
        /// Fills readerConfig from the live reader and reports success. The steps run in the order
        /// shown and the first false ends the method, so readerConfig may already hold the antenna
        /// or trigger section when false comes back. Any exception, including one from the last two
        /// reads, also yields false.
        /// </summary>
        public static bool saveReaderConfigSettings(IReader reader, ReaderConfig readerConfig)
        {
            try
            {
                // Retrieve reader configuration 
                if (!reader.IsConnected)
                    return false;

                // Antenna Settings - singulation, RFMode, Power
                if (!saveReaderConfigAntennaSettings(reader, readerConfig))
                    return false;

                // Trigger Settings
                if (!saveReaderConfigTriggerSettings(reader, readerConfig))
                    return false;

                // Prefilter Settings
                if (!saveReaderConfigPrefilterListSettings(reader, readerConfig))
                    return false;

                // Enabled Antenna List
                if (!saveReaderConfigEnabledAntennaList(reader, readerConfig))
                    return false;

                // Set only after all four sections were captured, so a false result never carries
                // a model name from this call.
                readerConfig.ReaderModelName = reader.modelName;
                readerConfig.MaxTagIDLength = reader.Config.GetTagStorageSettings().MaxTagIDLength;

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds one singulation, RF mode and power entry per available antenna that is marked
        /// connected, plus a stop-trigger entry for two reader models. For AAR devices the loop
        /// stops after the first connected antenna and that entry is stored with antenna ID 0,
        /// which saveReaderConfigInfo prints as ALL.
        /// </summary>
        private static bool saveReaderConfigAntennaSettings(IReader reader, ReaderConfig readerConfig)
        {
            var listSingulationSettings = new System.Collections.Generic.List<ReaderConfigAntennaSingulation>();
            var listRFModeSettings = new System.Collections.Generic.List<ReaderConfigAntennaRFMode>();
            var listPowerSettings = new System.Collections.Generic.List<ReaderConfigAntennaPower>();
            var listStopTriggerSettings = new System.Collections.Generic.List<ReaderConfigAntennaStopTrigger>();

            try
            {
                if (!reader.IsConnected)
                    return false;

                ushort[] antennaIDs = reader.Config.AvailableAntennas;
                // This is the capability table of transmit power values; each antenna's
                // configuration holds only an index into it.
                int[] powerLevels = reader.ReaderCapabilities.TransmitPowerLevelValues;

                foreach (ushort antennaId in antennaIDs)
                {
                    // Antenna IDs are used 1-based against the zero-based FxReaderAntennas array,
                    // so ID 3 reads element 2. Antennas not marked connected add no entry to any
                    // list.
                    if (reader.FxReaderAntennas[antennaId - 1].Connected)
                    {
                        // Singulation
                        ReaderConfigAntennaSingulation antennaSingulation = new ReaderConfigAntennaSingulation();
                        rfid.api.Antennas.SingulationControl sc = reader.Config.GetSingulationControl(antennaId);
                        antennaSingulation.Session = sc.Session.ToString();
                        antennaSingulation.TagPopulation = sc.TagPopulation;
                        antennaSingulation.TagTransitTime = sc.TagTransitTime;
                        antennaSingulation.PerformStateAwareSingulation = sc.Action.PerformStateAwareSingulationAction;
                        // Without capability support the flag is forced to false whatever the
                        // control reports, and InventoryState and SLFlag stay unset; they are
                        // copied only when support exists and the flag is true.
                        if (!reader.ReaderCapabilities.IsTagInventoryStateAwareSingulationSupported)
                        {
                            antennaSingulation.PerformStateAwareSingulation = false;
                        }
                        else if (antennaSingulation.PerformStateAwareSingulation)
                        {
                            antennaSingulation.InventoryState = sc.Action.InventoryState.ToString();
                            antennaSingulation.SLFlag = sc.Action.SLFlag.ToString();
                        }

                        // RFMode
                        ReaderConfigAntennaRFMode antennaRFMode = new ReaderConfigAntennaRFMode();
                        // Only the table index is kept; saveReaderConfigInfo later looks it up in
                        // the reader's RF mode table to print the mode details.
                        antennaRFMode.RFModeTableIndex = reader.Config.GetAntennaRFMode(antennaId).TableIndex;

                        // Power
                        ReaderConfigAntennaPower antennaPower = new ReaderConfigAntennaPower();
                        // Example: a TransmitPowerIndex of 5 stores powerLevels[5]. An index
                        // outside the table throws, and the catch below turns that into false.
                        antennaPower.AntennaPowerValue = powerLevels[reader.Config.GetAntennaConfig(antennaId).TransmitPowerIndex];

                        // Stop Trigger
                        if (reader.readerModelName == READER_MODEL_NAME.FX9600 ||
                            reader.readerModelName == READER_MODEL_NAME.SW_1206)
                        {
                            // Per-antenna stop triggers are read only for FX9600 and SW_1206
                            // readers; other models leave AntennaListStopTriggerSettings
                            // unassigned.
                            ReaderConfigAntennaStopTrigger stopTrigger = new ReaderConfigAntennaStopTrigger();
                            stopTrigger.AntennaStopTriggerType =
                                reader.Config.GetAntennaRfConfig(antennaId).AntennaStopTriggerConfig.StopTriggerType.ToString();
                            stopTrigger.AntennaStopTriggerValue =
                                reader.Config.GetAntennaRfConfig(antennaId).AntennaStopTriggerConfig.AntennaStopConditionValue;
                            // AAR devices store ID 0 here too, matching the other three lists.
                            stopTrigger.AntennaID = reader.isAARDevice ? (ushort)0 : antennaId;
                            listStopTriggerSettings.Add(stopTrigger);
                        }

                        // Add Singulation, RFMode and Power settings
                        ReaderConfigAntennaSingulation sc_p0 = antennaSingulation;
                        ReaderConfigAntennaRFMode rm_p0 = antennaRFMode;
                        ReaderConfigAntennaPower ap_p0 = antennaPower;
                        ushort randomId = reader.isAARDevice ? (ushort)0 : (ushort)antennaId; 
                        // The same ID, 0 on AAR devices and the real antenna ID otherwise, goes
                        // into all three entries through these aliases, so the three lists stay
                        // aligned by antenna.
                        ap_p0.AntennaID = rm_p0.AntennaID = sc_p0.AntennaID = randomId;
                        listSingulationSettings.Add(antennaSingulation);
                        listRFModeSettings.Add(antennaRFMode);
                        listPowerSettings.Add(antennaPower);

                        // An AAR device contributes exactly one entry per list, the first
                        // connected antenna standing for all of them.
                        if (reader.isAARDevice)
                            break;
                    }
                }
                // The lists become arrays even when empty, so a reader with no connected antenna
                // still succeeds, with zero entries.
                readerConfig.AntennaListSingulationSettings = listSingulationSettings.ToArray();
                readerConfig.AntennaListRFModeSettings = listRFModeSettings.ToArray();
                readerConfig.AntennaListPowerSettings = listPowerSettings.ToArray();
                // Mirrors the condition inside the loop, so the stop-trigger array is only
                // assigned for the models that could have filled it.
                if (reader.readerModelName == READER_MODEL_NAME.FX9600 ||
                    reader.readerModelName == READER_MODEL_NAME.SW_1206)
                {
                    readerConfig.AntennaListStopTriggerSettings = listStopTriggerSettings.ToArray();
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies start, stop, report and autonomous-mode triggers from the reader's triggerInfo
        /// into a new TriggerSettings section. Enum values are stored as their names so
        /// saveReaderConfigInfo can parse them back with Enum.Parse.
        /// </summary>
        private static bool saveReaderConfigTriggerSettings(IReader reader, ReaderConfig readerConfig)
        {
            ReaderConfigTriggerSettings triggerSettings = new ReaderConfigTriggerSettings();
            try
            {
                if (!reader.IsConnected)
                    return false;
                // Start Trigger
                ReaderConfigTriggerSettingsStartTriggerSettings startTriggerSettings = new ReaderConfigTriggerSettingsStartTriggerSettings();
                // Only GPI-with-timeout and periodic start triggers keep their own name; any other
                // start type is recorded as immediate. Only the GPI variant carries extra fields,
                // the port number and event.
                if (reader.triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_GPI_WITH_TIMEOUT)
                {
                    startTriggerSettings.StartTriggerType = START_TRIGGER_TYPE.START_TRIGGER_TYPE_GPI_WITH_TIMEOUT.ToString();
                    startTriggerSettings.GPIPortNumber = (ushort)reader.triggerInfo.StartTrigger.GPI.PortNumber;
                    startTriggerSettings.GPIEvent = reader.triggerInfo.StartTrigger.GPI.GPIEvent;
                }
                else if (reader.triggerInfo.StartTrigger.Type == START_TRIGGER_TYPE.START_TRIGGER_TYPE_PERIODIC)
                {
                    startTriggerSettings.StartTriggerType = START_TRIGGER_TYPE.START_TRIGGER_TYPE_PERIODIC.ToString();
                }
                else
                    startTriggerSettings.StartTriggerType = START_TRIGGER_TYPE.START_TRIGGER_TYPE_IMMEDIATE.ToString();
                triggerSettings.StartTriggerSettings = startTriggerSettings;

                // Stop Trigger
                ReaderConfigTriggerSettingsStopTriggerSettings stopTriggerSettings = new ReaderConfigTriggerSettingsStopTriggerSettings();
                // The type name is stored first and each case adds its matching value: duration as
                // is, attempt and observation counts cast to uint. Example: an N-attempts trigger
                // with N of 3 records the N_ATTEMPTS name and StopTriggerValue 3.
                stopTriggerSettings.StopTriggerType = reader.triggerInfo.StopTrigger.Type.ToString();
                switch (reader.triggerInfo.StopTrigger.Type)
                {
                    case STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_DURATION:
                        stopTriggerSettings.StopTriggerValue = reader.triggerInfo.StopTrigger.Duration;
                        break;
                    case STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_N_ATTEMPTS:
                        stopTriggerSettings.StopTriggerValue = (uint)(reader.triggerInfo.StopTrigger.NumAttempts.N);
                        break;
                    case STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_TAG_OBSERVATION:
                        stopTriggerSettings.StopTriggerValue = (uint)(reader.triggerInfo.StopTrigger.TagObservation.N);
                        break;
                    case STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_GPI_WITH_TIMEOUT:
                        stopTriggerSettings.GPIPortNumber = (ushort)reader.triggerInfo.StopTrigger.GPI.PortNumber;
                        stopTriggerSettings.GPIEvent = reader.triggerInfo.StopTrigger.GPI.GPIEvent;
                        break;
                    case STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE:
                        stopTriggerSettings.StopTriggerType = STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_IMMEDIATE.ToString();
                        break;
                    case STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_INVALID:
                        break;
                    // A type not listed above is recorded under the INVALID name, while a trigger
                    // already of type INVALID keeps the name set from ToString.
                    default:
                        stopTriggerSettings.StopTriggerType = STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_INVALID.ToString();
                        break;
                }
                triggerSettings.StopTriggerSettings = stopTriggerSettings;

                // Report Trigger
                ReaderConfigTriggerSettingsReportTriggerSettings reportTriggerSettings = new ReaderConfigTriggerSettingsReportTriggerSettings();
                reportTriggerSettings.TagReportTriggerValue = reader.triggerInfo.TagReportTrigger;
                // The report period is copied only for FX9600 and SW_1206 readers.
                if (reader.readerModelName == READER_MODEL_NAME.FX9600 ||
                    reader.readerModelName == READER_MODEL_NAME.SW_1206)
                {
                    reportTriggerSettings.PeriodicReportTriggerValue = reader.triggerInfo.ReportTriggers.Period;
                }
                triggerSettings.ReportTriggerSettings = reportTriggerSettings;

                // Autonomous Mode
                ReaderConfigTriggerSettingsAutonomousMode autonomousMode = new ReaderConfigTriggerSettingsAutonomousMode();
                // Autonomous mode is recorded as disabled whenever tag event reporting is
                // unsupported, regardless of triggerInfo. When enabled, the new-tag event type is
                // kept by name and the moderated timeout only for the unique-with-timeout variant.
                if (reader.ReaderCapabilities.IsTagEventReportingSupported)
                {
                    autonomousMode.Enabled = reader.triggerInfo.EnableTagEventReport;
                    if (autonomousMode.Enabled)
                    {
                        autonomousMode.NewTagEventReportTrigger = reader.triggerInfo.TagEventReportInfo.ReportNewTagEvent.ToString();
                        if (reader.triggerInfo.TagEventReportInfo.ReportNewTagEvent == TAG_EVENT_REPORT_TRIGGER.UNIQUE_TAG_REPORT_WITH_TIMEOUT)
                        {
                            autonomousMode.NewTagEventModeratedTimeout = reader.triggerInfo.TagEventReportInfo.NewTagEventModeratedTimeoutMilliseconds;
                        }
                    }
                }
                else
                {
                    autonomousMode.Enabled = false;
                }
                triggerSettings.AutonomousMode = autonomousMode;
                readerConfig.TriggerSettings = triggerSettings;

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Records prefilter status and a mask string. With no prefilters the status is None and no
        /// mask is set; otherwise the status comes from the reader's preFilterSetting.
        /// </summary>
        private static bool saveReaderConfigPrefilterListSettings(IReader reader, ReaderConfig readerConfig)
        {
            ReaderConfigPrefilterListSettings prefilterSettings = new ReaderConfigPrefilterListSettings();

            try
            {
                if (!reader.IsConnected)
                    return false;

                if (reader.Actions.PreFilters.Length == 0)
                {
                    prefilterSettings.Status = PreFilterSetting.None.ToString();
                }
                else
                {
                    prefilterSettings.Status = reader.preFilterSetting.ToString();

                    string filterMask = string.Empty;
                    // Each pattern is rendered as hex and marked with an asterisk, after the
                    // pattern when its BitOffset is 32 and before it for any other offset. A comma
                    // follows every entry but the last. Example: a first filter at offset 32
                    // rendering as AB and a second at offset 48 rendering as CD give AB*,*CD.
                    for (int i = 0; i < reader.Actions.PreFilters.Length; ++i)
                    {
                        string subString = (i != (reader.Actions.PreFilters.Length - 1)) ? "," : string.Empty;
                        if (reader.Actions.PreFilters[i].BitOffset == 32)
                        {
                            filterMask = filterMask +
                                    Utilities.ByteArrayToHexString(reader.Actions.PreFilters[i].TagPattern) + "*" + subString;
                        }
                        else
                        {
                            filterMask = filterMask +
                                    "*" + Utilities.ByteArrayToHexString(reader.Actions.PreFilters[i].TagPattern) + subString;
                        }
                    }
                    prefilterSettings.FilterMaskValue = filterMask;
                }

                readerConfig.PrefilterListSettings = prefilterSettings;

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the enabled antennas as a compact range string. A reader with no enabled antenna
        /// returns false, which makes saveReaderConfigSettings return false too.
        /// </summary>
        private static bool saveReaderConfigEnabledAntennaList(IReader reader, ReaderConfig readerConfig)
        {
            try
            {
                if (!reader.IsConnected)
                    return false;

                var activeAntennaList = new System.Collections.Generic.List<ushort>();
                foreach (FxReaderAntenna ra in reader.FxReaderAntennas)
                {
                    if (ra.Enabled)
                        activeAntennaList.Add(ra.Index);
                }
                ushort[] activeAntennas = activeAntennaList.ToArray();

                if (activeAntennas == null || activeAntennas.Length == 0)
                    return false;
            
                // For AAR devices with a beam sequence already set, that stored sequence string is
                // used in place of the range string.
                if(reader.isAARDevice && reader.aarAntennaBeamSequence.antennaBeamSequenceSet)
                {
                    readerConfig.EnabledAntennaList = reader.aarAntennaBeamSequence.antennaBeamSequenceStr;
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    int currentAntenna;
                    int prevAntenna = -1;
                    // intermediate is true while a run of consecutive indices is open: the run's
                    // start is already written followed by a dash, and its end is written when the
                    // run breaks or the list ends. The loop expects indices in ascending order
                    // without repeats.
                    bool intermediate = false;

                    // Construct string to be '1-4,6'
                    for (int i = 0; i < activeAntennas.Length; i++)
                    {
                        currentAntenna = activeAntennas[i];
                        // A gap above one starts a new item: close any open run with the previous
                        // index, add a comma unless this is the first item, then write the current
                        // index. Starting prevAntenna at -1 makes any first index of 1 or more
                        // count as a gap.
                        if (currentAntenna - prevAntenna > 1)
                        {
                            if (intermediate)
                            {
                                sb.Append(prevAntenna);
                                intermediate = false;
                            }
                            if (sb.Length > 0)
                            {
                                sb.Append(",");
                            }
                            sb.Append(currentAntenna);
                        }
                        else if (!intermediate)
                        {
                            // A step of exactly one opens a run by writing a dash; further steps
                            // of one write nothing.
                            sb.Append("-");
                            intermediate = true;
                        }
                       
                        prevAntenna = currentAntenna;
                        // Closes a run still open at the last index. Trace for 1,2,3,4,6: 1 is
                        // written, 2 adds a dash, 3 and 4 add nothing, 6 writes 4, a comma and 6,
                        // giving 1-4,6. For 2,3 this step writes 3, giving 2-3.
                        if(intermediate && i == activeAntennas.Length-1)
                        {
                            sb.Append(currentAntenna);
                        }
                    }
                    readerConfig.EnabledAntennaList = sb.ToString();
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the readable configuration block for one reader from its stored readerConfig;
        /// only the identity line and the RF mode details come from the live reader. Any exception
        /// ends formatting, and the text built up to that point is still returned.
        /// </summary>
        private static string saveReaderConfigInfo(IReader reader)
        {
            StringBuilder strReaderConfig = new StringBuilder();
            try
            {
                string indent1 = "      ";
                string indent2 = "    ";
                // The heading shows the friendly name with the description in parentheses, or the
                // host name when the description is null or empty.
                strReaderConfig.AppendLine(reader.FriendlyName + (!string.IsNullOrEmpty(reader.Description) ? " (" + reader.Description + ")" : " (" + reader.HostName + ")") + " Information: ");
                // Handheld readers omit the communication standard; otherwise the two identity
                // lines match. The serial number prefers the capability reader ID, and the antenna
                // count falls back to 1 when Config.Antennas is null.
                if (reader.ReaderType == READERTYPE.HH)
                {
                    strReaderConfig.AppendLine(indent1 + "Reader Connection Status: " + (reader.IsConnected ? "Connect" : "Disconnect") + indent2 +
                        "ReaderModel: " + reader.ReaderCapabilities.ModelName + indent2 +
                        "FirmwareVersion: " + reader.ReaderCapabilities.FirwareVersion + indent2 +
                        "Reader Serial Number: " + (reader.ReaderCapabilities.ReaderID != null ? reader.ReaderCapabilities.ReaderID.ID : reader.SerialNumber) + indent2 +
                        "Number Of Antennas: " + ((reader.Config.Antennas != null) ? reader.Config.AvailableAntennas.Length.ToString() : "1"));
                }
                else
                {
                    strReaderConfig.AppendLine(indent1 + "Reader Connection Status: " + (reader.IsConnected ? "Connect" : "Disconnect") + indent2 +
                        "ReaderModel: " + reader.ReaderCapabilities.ModelName + indent2 +
                        "FirmwareVersion: " + reader.ReaderCapabilities.FirwareVersion + indent2 +
                        "Communication Standard: " + reader.ReaderCapabilities.CommunicationStandard.ToString() + indent2 +
                        "Reader Serial Number: " + (reader.ReaderCapabilities.ReaderID != null ? reader.ReaderCapabilities.ReaderID.ID : reader.SerialNumber) + indent2 +
                        "Number Of Antennas: " + ((reader.Config.Antennas != null) ? reader.Config.AvailableAntennas.Length.ToString() : "1"));
                }

                // Reader Config
                ReaderConfig readerConfig = reader.readerConfig;

                // This is the range string or beam sequence built by
                // saveReaderConfigEnabledAntennaList.
                strReaderConfig.AppendLine(indent1 + "Enabled Antennas: " + readerConfig.EnabledAntennaList);

                strReaderConfig.AppendLine(indent1 + "Trigger Settings:");

                // Start Trigger
                var startTrigger = readerConfig.TriggerSettings.StartTriggerSettings;
                var stopTrigger = readerConfig.TriggerSettings.StopTriggerSettings;
                const string prefix = "START_TRIGGER_TYPE_";
                // The stored type is an enum name, so removing the prefix leaves the short form:
                // START_TRIGGER_TYPE_PERIODIC prints as PERIODIC. Enum.Parse on the next line
                // throws for a name that is not in the enum, which ends the block through the
                // outer catch.
                string startTriggerLog = indent1 + indent1 + "Start Trigger Settings:" + indent2 +
                    "StartTriggerType: " + startTrigger.StartTriggerType.Remove(0, prefix.Length);
                if ((START_TRIGGER_TYPE)Enum.Parse(typeof(START_TRIGGER_TYPE), startTrigger.StartTriggerType) == START_TRIGGER_TYPE.START_TRIGGER_TYPE_GPI_WITH_TIMEOUT)
                {
                    startTriggerLog = startTriggerLog +
                        indent2 + "GPI Port: " + startTrigger.GPIPortNumber +
                        indent2 + "GPI Event: " + startTrigger.GPIEvent;
                    // Besides logging, this writes the stored GPI event back onto the reader's
                    // live start trigger.
                    reader.triggerInfo.StartTrigger.GPI.GPIEvent = startTrigger.GPIEvent;
                }
                strReaderConfig.AppendLine(startTriggerLog);

                // Stop Trigger
                const string stopTriggerPrefix = "STOP_TRIGGER_TYPE_";
                // Same prefix trimming for the stop trigger; types without a case below, such as
                // IMMEDIATE, print only their name.
                string stopTriggerLog = indent1 + indent1 + "Stop Trigger Settings:" + indent2 +
                    "StopTriggerType: " + stopTrigger.StopTriggerType.Remove(0, stopTriggerPrefix.Length);
                switch ((STOP_TRIGGER_TYPE)Enum.Parse(typeof(STOP_TRIGGER_TYPE), stopTrigger.StopTriggerType))
                {
                    case STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_DURATION:
                        stopTriggerLog = stopTriggerLog +
                            indent2 + "DURATION Value(ms): " + stopTrigger.StopTriggerValue;
                        break;
                    case STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_N_ATTEMPTS:
                        stopTriggerLog = stopTriggerLog +
                            indent2 + "ATTEMPTS: " + stopTrigger.StopTriggerValue;
                        break;
                    case STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_TAG_OBSERVATION:
                        stopTriggerLog = stopTriggerLog +
                            indent2 + "Tag Observation: " + stopTrigger.StopTriggerValue;
                        break;
                    case STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_GPI_WITH_TIMEOUT:
                        stopTriggerLog = stopTriggerLog +
                            indent2 + "GPI Port: " + stopTrigger.GPIPortNumber +
                            indent2 + "GPI Event: " + stopTrigger.GPIEvent;
                        break;
                }

                strReaderConfig.AppendLine(stopTriggerLog);

                // Report Trigger
                var reportTrigger = readerConfig.TriggerSettings.ReportTriggerSettings;

                string reportTriggerLog = indent1 + indent1 + "Report Trigger Settings:" + indent2 +
                    "Tag Report Trigger: " + reportTrigger.TagReportTriggerValue;
                // The periodic value is appended only when its Specified flag is true.
                if (reportTrigger.PeriodicReportTriggerValueSpecified)
                    reportTriggerLog = reportTriggerLog + indent2 + "Periodic Report Trigger: " + reportTrigger.PeriodicReportTriggerValue;

                strReaderConfig.AppendLine(reportTriggerLog);

                // Autonomous Mode
                var autonomousMode = readerConfig.TriggerSettings.AutonomousMode;

                string autonomousModeLog = indent1 + indent1 + "Autonomous Mode Settings:" + indent2 +
                    "Autonomous Mode Enabled: " + autonomousMode.Enabled;
                if (autonomousMode.Enabled)
                {
                    autonomousModeLog = autonomousModeLog + indent2 + "NewTagEvent Type: " + autonomousMode.NewTagEventReportTrigger;
                    // The timeout is added only for the unique-tag-with-timeout event type, the
                    // only case in which saveReaderConfigTriggerSettings stored it.
                    if ((TAG_EVENT_REPORT_TRIGGER)Enum.Parse(typeof(TAG_EVENT_REPORT_TRIGGER), autonomousMode.NewTagEventReportTrigger) == TAG_EVENT_REPORT_TRIGGER.UNIQUE_TAG_REPORT_WITH_TIMEOUT)
                    {
                        autonomousModeLog = autonomousModeLog + indent2 + "Moderated Timeout(ms): " + autonomousMode.NewTagEventModeratedTimeout;
                    }
                }

                strReaderConfig.AppendLine(autonomousModeLog);

                // Antenna Settings - singulation, RFMode, Power
                strReaderConfig.AppendLine(indent1 + "Antenna Singulation Settings");
                // An ID of 0, the one stored for AAR devices, prints as ALL; inventory state and
                // SL flag follow only when state-aware singulation is on.
                foreach (var asi in readerConfig.AntennaListSingulationSettings)
                {
                    string antennaSettings = indent1 + indent1 + "AntennaID: " + (asi.AntennaID == 0 ? "ALL" : asi.AntennaID.ToString()) + indent2 +
                        "Session: " + asi.Session + indent2 +
                        "Tag Population: " + asi.TagPopulation + indent2 +
                        "TagTransitTIme: " + asi.TagTransitTime + indent2 +
                        "PerformStateAwareSingulation: " + asi.PerformStateAwareSingulation;
                    if (asi.PerformStateAwareSingulation)
                    {
                        antennaSettings = antennaSettings +
                            indent2 + "InventoryState: " + asi.InventoryState +
                            indent2 + "SLFlag: " + asi.SLFlag;
                    }
                    strReaderConfig.AppendLine(antennaSettings);
                }

                strReaderConfig.AppendLine(indent1 + "Antenna RFMode Settings");

                // Handheld readers look up the stored index in their supported link profiles and
                // print no antenna lines while disconnected. Other readers use the first RF mode
                // table of their capabilities when connected, and otherwise print each antenna ID
                // without mode details.
                if (reader.ReaderType == READERTYPE.HH)
                {
                    var rfModeTable = ((HHReader)reader).GetSupportLinkProfiles();
                    if (reader.IsConnected)
                    {
                        foreach (var ra in readerConfig.AntennaListRFModeSettings)
                        {
                            string antennaSettings = indent1 + indent1 + "AntennaID: " + ((ra.AntennaID == 0) ? "ALL" : ra.AntennaID.ToString());

                            if (reader != null)
                            {
                                // RFModeTableIndex is used directly as a position in the table; an
                                // index past its end throws and the block stops at the outer
                                // catch.
                                var modeTableEntry = rfModeTable[(int)ra.RFModeTableIndex];
                                const string prefix1 = "FORWARD_LINK_MODULATION_";
                                // The forward link modulation name is printed without its
                                // FORWARD_LINK_MODULATION_ prefix. The Tari field shows the
                                // minimum value first, then min, max and step in parentheses.
                                antennaSettings = antennaSettings + indent2 + "Mode Identifier: " + modeTableEntry.ModeIdentifier +
                                indent2 + "FLM: " + (modeTableEntry.ForwardLinkModulationType.ToString()).Remove(0, prefix1.Length) +
                                indent2 + "PIE: " + modeTableEntry.PieValue +
                                indent2 + "Divide Ratio: " + modeTableEntry.DivideRatio +
                                indent2 + "Tari: " + modeTableEntry.MinTariValue + " (Min Tari: " + modeTableEntry.MinTariValue + "; Max Tari: " + modeTableEntry.MaxTariValue + "; " + "Step Tari: " + modeTableEntry.StepTariValue + ")" +
                                indent2 + "Backscatter Modulation: " + modeTableEntry.Modulation +
                                indent2 + "Data Rate (bps): " + modeTableEntry.BdrValue;
                            }
                            strReaderConfig.AppendLine(antennaSettings);
                        }
                    }
                }
                else
                {

                    RFModeTable rfModeTable = null;
                    if (reader.IsConnected)
                        rfModeTable = reader.ReaderCapabilities.RFModes[0];

                    foreach (var ra in readerConfig.AntennaListRFModeSettings)
                    {
                        string antennaSettings = indent1 + indent1 + "AntennaID: " + ((ra.AntennaID == 0) ? "ALL" : ra.AntennaID.ToString());

                        if (rfModeTable != null)
                        {
                            var modeTableEntry = rfModeTable[(int)ra.RFModeTableIndex];
                            const string prefix1 = "FORWARD_LINK_MODULATION_";
                            antennaSettings = antennaSettings + indent2 + "Mode Identifier: " + modeTableEntry.ModeIdentifier +
                            indent2 + "FLM: " + (modeTableEntry.ForwardLinkModulationType.ToString()).Remove(0, prefix1.Length) +
                            indent2 + "PIE: " + modeTableEntry.PieValue +
                            indent2 + "Divide Ratio: " + modeTableEntry.DivideRatio +
                            indent2 + "Tari: " + modeTableEntry.MinTariValue + " (Min Tari: " + modeTableEntry.MinTariValue + "; Max Tari: " + modeTableEntry.MaxTariValue + "; " + "Step Tari: " + modeTableEntry.StepTariValue + ")" +
                            indent2 + "Backscatter Modulation: " + modeTableEntry.Modulation +
                            indent2 + "Data Rate (bps): " + modeTableEntry.BdrValue;
                        }
                        strReaderConfig.AppendLine(antennaSettings);
                    }
                }

                strReaderConfig.AppendLine(indent1 + "Antenna Power Settings");
                foreach (var ra in readerConfig.AntennaListPowerSettings)
                {
                    try
                    {
                        // Stored power values are divided by 100 for display, so 3000 prints as
                        // 30.
                        strReaderConfig.AppendLine(indent1 + indent1 + "AntennaID: " + ((ra.AntennaID == 0) ? "ALL" : ra.AntennaID.ToString()) + indent2 +
                                    "AntennaPowerValue: " + (ra.AntennaPowerValue / 100.0));
                    }
                    catch
                    {
                        strReaderConfig.AppendLine(indent1 + indent1 + "AntennaID: " + ((ra.AntennaID == 0) ? "ALL" : ra.AntennaID.ToString()) + indent2 +
                                   "AntennaPowerValue: " + ra.AntennaPowerValue);
                    }
                }
                // The section appears only when AntennaListStopTriggerSettingsSpecified is true;
                // each antenna stop trigger type and value is labelled DwellTimeType and
                // DwellTimeValue.
                if (readerConfig.AntennaListStopTriggerSettingsSpecified)
                {
                    strReaderConfig.AppendLine(indent1 + "Antenna Stop Trigger Settings");
                    foreach (var ast in readerConfig.AntennaListStopTriggerSettings)
                    {
                        strReaderConfig.AppendLine(indent1 + indent1 + "AntennaID: " + ((ast.AntennaID == 0) ? "ALL" : ast.AntennaID.ToString()) + indent2 +
                                    "DwellTimeType: " + ast.AntennaStopTriggerType + indent2 +
                                    "DwellTimeValue: " + ast.AntennaStopTriggerValue);
                    }
                }
            }

            catch (Exception ex)
            {
            }
            return strReaderConfig.ToString();
        }
        #endregion

        /// <summary>
        /// Writes one CSV row per enabled and displayed reader. The first two columns, headed index
        /// and reader, take FriendlyName and HostName; the eight antenna columns take a01 through
        /// a08 in order. A blank line ends the table.
        /// </summary>
        private static void saveReaderListSummary(StreamWriter streamWriter)
        {
            streamWriter.WriteLine("index, reader, unique reads, total reads, reads per second, Ant1, Ant2, Ant3, Ant4, Ant5, Ant6, Ant7, Ant8");
            foreach (var reader in Globals.ConnectedReaders)
            {
                if (reader.IsEnabled && reader.IsDataDisplayed)
                {
                    streamWriter.WriteLine("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}", 
                        reader.FriendlyName, 
                        reader.HostName, 
                        reader.UniqueReadsCount, 
                        reader.ReadsCount, 
                        reader.ReadRate,
                        reader.a01,
                        reader.a02,
                        reader.a03,
                        reader.a04,
                        reader.a05,
                        reader.a06,
                        reader.a07,
                        reader.a08
                        );
                }
            }
            streamWriter.WriteLine();
        }

        /// <summary>
        /// Writes the header row from headerlist, then one row per tagDataItems entry with cells in
        /// header order. Each written cell, the last included, is followed by a comma and a space
        /// before the newline.
        /// </summary>
        private static void saveTagDataSummary(StreamWriter streamWriter, string[] headerlist)
        {
            //to remove invalid DateTime in a log
            TimeSpan dateFilter = new TimeSpan(24, 0, 0);

            for (int i = 0; i < headerlist.Count(); i++)
            {
                streamWriter.Write("{0}, ", headerlist[i]);
            }
            streamWriter.Write("{0}\n", "");

            foreach (var exportingtag in tagDataItems)
            {
                foreach (var header in headerlist)
                {
                    switch (header)
                    {
                        case "EPC ID":
                            streamWriter.Write("{0}, ", exportingtag.TagID);
                            break;
                        case "First Seen":
                            // Times within 24 hours of DateTime.MinValue are treated as never set
                            // and print as a dash; an unassigned DateTime equals MinValue and so
                            // prints as a dash.
                            streamWriter.Write("{0}, ", (exportingtag.FirstSeen <= DateTime.MinValue + dateFilter) ? "-" : exportingtag.FirstSeen.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                            break;
                        case "Last Seen":
                            streamWriter.Write("{0}, ", (exportingtag.LastSeen <= DateTime.MinValue + dateFilter) ? "-" : exportingtag.LastSeen.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                            break;
                        case "Friendly Name":
                            // The header text contains a space, so it cannot name a property; the
                            // FriendlyName property is read by reflection instead.
                            streamWriter.Write("{0}, ", exportingtag.GetType().GetProperty("FriendlyName").GetValue(exportingtag, null));
                            break;
                        default:
                            try
                            {
                                // Other headers must equal a property name of the item's runtime
                                // type. When none exists, GetProperty returns null, GetValue then
                                // throws, and continue moves to the next header without writing
                                // any cell, not even the separator.
                                streamWriter.Write("{0}, ", exportingtag.GetType().GetProperty(header).GetValue(exportingtag, null));
                            }
                            catch
                            {
                                continue;
                            }
                            break;
                    }
                }
                streamWriter.Write("{0}\n", "");
            }
            streamWriter.WriteLine();
        }

        /// <summary>
        /// Same dialog flow as ExportSummary, proposing history.csv; nothing is written unless the
        /// user confirms.
        /// </summary>
        public static void ExportHistory()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.InitialDirectory = Globals.DataFilesPath;
            dlg.FileName = "history"; // Default file name
            dlg.DefaultExt = ".csv"; // Default file extension
            dlg.Filter = "CSV documents (.csv)|*.csv"; // Filter files by extension

            // Show save file dialog box
            bool? result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                using (StreamWriter streamWriter = new StreamWriter(dlg.FileName))
                {
                    saveExportHistory(streamWriter);
                    streamWriter.Close();
                }
            }
        }

        /// <summary>
        /// Shares the preamble of saveExportSummary, differing only in the title line and in ending
        /// with per-reader tag history instead of the tag summary.
        /// </summary>
        private static void saveExportHistory(StreamWriter streamWriter)
        {
            streamWriter.WriteLine("Tag Log History File created at {0} \n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            if (SaveReaderInfoInTagFile)
            {
                streamWriter.WriteLine("Reader Information");
                foreach (IReader reader in Globals.ConnectedReaders)
                {
                    if (reader.IsEnabled && reader.IsDataDisplayed)
                    {
                        streamWriter.WriteLine(saveReaderConfigInfo(reader));
                    }
                }
            }
            streamWriter.WriteLine("Reader Summary");
            streamWriter.WriteLine("Total Tag Reads: {0}    Total Unique Tag Reads: {1}", TotalTagCount.ToString(), tagDataItems.Count.ToString());
            saveReaderListSummary(streamWriter);
            streamWriter.WriteLine("Tag History");
            saveTagDataHistory(streamWriter);
        }

        /// <summary>
        /// The header depends on two access-operation settings: a tid column when TID mode is on
        /// and a user column when user-data mode is on, placed after epcid in that order. The row
        /// writer below emits the same optional cells, so the columns line up.
        /// </summary>
        private static void saveTagDataHistory(StreamWriter streamWriter)
        {
            // Adding access operation info to tag history csv
            if (Globals.Settings.AccessOpModeTID && Globals.Settings.AccessOpModeUserData)
                streamWriter.WriteLine("reader, epcid, tid, user, count, rssi, phase, first seen, last seen");
            else if(Globals.Settings.AccessOpModeTID && !Globals.Settings.AccessOpModeUserData)
                streamWriter.WriteLine("reader, epcid, tid, count, rssi, phase, first seen, last seen");
            else if(!Globals.Settings.AccessOpModeTID && Globals.Settings.AccessOpModeUserData) 
                streamWriter.WriteLine("reader, epcid, user, count, rssi, phase, first seen, last seen");
            else
                streamWriter.WriteLine("reader, epcid, count, rssi, phase, first seen, last seen");

            foreach (var reader in Globals.ConnectedReaders)
            {
                if (reader.IsEnabled && reader.IsDataDisplayed)
                {
                    foreach (var tag in reader.Tags)
                    {
                        // Rows come from each reader's own tag list, and a tag appears only if its
                        // ID is in tagDataItems; a tag seen by two readers gets a row for each.
                        // The lookup scans tagDataItems once per tag.
                        if (tagDataItems.Where(p => p.TagID == tag.TagID).FirstOrDefault() != null)
                        {
                            streamWriter.Write("{0}, ", reader.HostName);
                            // The EPC ID is written with a leading tab character inside its cell.
                            streamWriter.Write("\t{0}, ", tag.TagID);
                            // The tid cell holds the memory bank data only when that read came
                            // from the TID bank; otherwise, with TID mode on, an empty cell keeps
                            // the column count fixed. The user cell below follows the same rule.
                            if (Globals.Settings.AccessOpModeTID && (tag.MemoryBank == MEMORY_BANK.MEMORY_BANK_TID))
                            {
                                streamWriter.Write("{0}, ", tag.MemoryBankData);
                            }
                            else if (Globals.Settings.AccessOpModeTID)
                                streamWriter.Write("{0}, ", "");
                            if (Globals.Settings.AccessOpModeUserData && (tag.MemoryBank == MEMORY_BANK.MEMORY_BANK_USER))
                            {
                                streamWriter.Write("{0}, ", tag.MemoryBankData);
                            }
                            else if (Globals.Settings.AccessOpModeUserData)
                                streamWriter.Write("{0}, ", "");
                            streamWriter.Write("{0}, ", tag.TagSeenCount);
                            streamWriter.Write("{0}, ", tag.PeakRSSI);
                            streamWriter.Write("{0}, ", tag.PhaseInfo);
                            // Seen times are the tag's UTC timestamps shifted by the reader's
                            // DateTimeOffset, then converted to local time before formatting.
                            streamWriter.Write("{0}, ", (tag.SeenTime.UTCTime.FirstSeenTimeStamp + reader.DateTimeOffset).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff"));
                            streamWriter.Write("{0}\n", (tag.SeenTime.UTCTime.LastSeenTimeStamp + reader.DateTimeOffset).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff"));
                        }
                    }
                }
            }
            streamWriter.WriteLine();
        }

        private static string GetPhaseInDegree(short phase)
        {
            double phaseRad = (180.0 / 32767) * phase;
            return phaseRad.ToString("#0.00#");
        }
        #endregion
    }
}
