/*
 * Exposes the tag-reporting and batch-mode settings of the globally selected reader for a view to
 * bind to. The constructor copies the reader's current report flags, unique-tag setting and batch
 * mode into fields. Each of the seven report-flag setters stores its value and then calls
 * SetTagReport, which rebuilds a whole ReportConfig and sends it to the reader. The batch-mode and
 * unique-tag setters write their single value straight to reader.Config. SetCommand writes batch
 * mode, unique tags and the report flags again in one action. Reader errors are logged during
 * loading and in SetTagReport, while SetAction shows a message box instead.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.Configuration.ViewModel
{
    internal class TagReportingViewModel : ViewModelBase
    {
        /// <summary>
        /// These mirror the reader's ReportConfig flags. SetTagReport reads all seven through their
        /// properties, so each field must hold the reader's current value before any one of them
        /// changes, or the unloaded flags are sent as false.
        /// </summary>
        private bool enablePC;
        private bool enableRSSI;
        private bool enablePhase;
        private bool enableChannelIndex;
        private bool enableFirstSeenTime;
        private bool enableLastSeenTime;
        private bool enabletagSeenCount;
        private bool reportUniqueTags;
        private ICommand setCommand;
        private IReader reader;
        string selectedBatchMode;
        /// <summary>
        /// This is the position in BatchMode and also the BATCH_MODE value, through a direct cast.
        /// </summary>
        int selectedBatchModeIndex;
        private List<string> batchMode = new List<string>();

        public ICommand SetCommand
        {
            get
            {
                // The command is created on first read and reused afterwards.
                return setCommand ?? (setCommand = new DelegateCommand(SetAction));
            }
        }

        public TagReportingViewModel()
        {

            // With no selected reader nothing is loaded, so the list stays empty and every flag
            // keeps false.
            if (Globals.SelectedReader != null)
            {
                reader = Globals.SelectedReader;
                try
                {
                    this.BatchMode.Add("AUTO");
                    this.BatchMode.Add("DISABLE");
                    this.BatchMode.Add("ENABLE");
                    this.BatchMode.Add("RESIDENT_ONLY");
                    // The batch mode list index is cast straight to and from BATCH_MODE, so the
                    // entries added above must stay in the enum's order.
                    this.selectedBatchModeIndex = (int)reader.Config.BatchModeConfig;
                    this.enablePhase = reader.Config.ReportConfig.Phase;
                    this.enableChannelIndex = reader.Config.ReportConfig.ChannelIndex;
                    this.enableFirstSeenTime = reader.Config.ReportConfig.FirstSeenTime;
                    this.enableLastSeenTime = reader.Config.ReportConfig.LastSeenTime;
                    this.enablePC = reader.Config.ReportConfig.PC;
                    this.enableRSSI = reader.Config.ReportConfig.RSSI;
                    this.enabletagSeenCount = reader.Config.ReportConfig.TagSeenCount;
                    this.reportUniqueTags = reader.Config.ReportUniqueTags;
                }
                catch (Exception ex)
                {
                    // A throw partway through leaves the fields not yet read at false and the
                    // index at 0. It is only logged, so the view still opens.
                    Globals.Log("Get tag storage failed - exception: " + ex.Message);
                }

            }

        }

        private void SetAction(object commandParameter = null)
        {
            try
            {
                // This writes batch mode and unique tags again even though their setters already
                // sent them, then sends the report flags.
                reader.Config.BatchModeConfig = (BATCH_MODE)selectedBatchModeIndex;
                reader.Config.ReportUniqueTags = this.ReportUniqueTags;
                this.SetTagReport();
            }
            catch
            {
                // Only exceptions from the two writes above reach here, because SetTagReport
                // catches and logs its own.
                MessageBoxEx.Show("Error while setting tag storage settings.", "Error");
            }
        }

        public bool EnablePC
        {
            get { return enablePC; }
            set
            {
                enablePC = value;
                // The field is set before SetTagReport because that method reads the new value
                // back through this getter.
                this.SetTagReport();
                RaisePropertyChanged("EnablePC");
            }
        }
        public bool EnableRSSI
        {
            get { return enableRSSI; }
            set
            {
                enableRSSI = value;
                this.SetTagReport();
                RaisePropertyChanged("EnableRSSI");
            }
        }
        public bool EnablePhase
        {
            get { return enablePhase; }
            set
            {
                enablePhase = value;
                this.SetTagReport();
                RaisePropertyChanged("EnablePhase");
            }
        }

        public bool EnableChannelIndex
        {
            get { return enableChannelIndex; }
            set
            {
                enableChannelIndex = value;
                this.SetTagReport();
                RaisePropertyChanged("EnableChannelIndex");
            }
        }
        public bool EnableFirstSeenTime
        {
            get { return enableFirstSeenTime; }
            set
            {
                enableFirstSeenTime = value;
                this.SetTagReport();
                RaisePropertyChanged("EnableFirstSeenTime");
            }
        }
        public bool EnableLastSeenTime
        {
            get { return enableLastSeenTime; }
            set
            {
                enableLastSeenTime = value;
                this.SetTagReport();
                RaisePropertyChanged("EnableLastSeenTime");
            }
        }
        public int SelectedBatchModeIndex
        {
            get { return selectedBatchModeIndex; }
            set
            {
                selectedBatchModeIndex = value;
                // The value goes to the reader on every change, not only through SetCommand; for
                // example, index 2 becomes (BATCH_MODE)2, listed as "ENABLE".
                reader.Config.BatchModeConfig = (BATCH_MODE)selectedBatchModeIndex;
                RaisePropertyChanged("SelectedBatchModeIndex");
            }
        }
        public bool EnableTagSeenCount
        {
            get { return enabletagSeenCount; }
            set
            {
                enabletagSeenCount = value;
                this.SetTagReport();
                RaisePropertyChanged("EnableTagSeenCount");
            }
        }
        public bool ReportUniqueTags
        {
            get { return reportUniqueTags; }
            set
            {
                reportUniqueTags = value;
                // Like the batch mode, this is pushed to the reader as soon as it is set.
                reader.Config.ReportUniqueTags = reportUniqueTags;
                RaisePropertyChanged("ReportUniqueTags");
            }
        }
        public List<string> BatchMode
        {
            get
            {
                return batchMode;
            }
            set
            {
                batchMode = value;
                RaisePropertyChanged("BatchMode");
            }
        }
        public string SelectedBatchMode
        {
            get
            {
                // The getter ignores selectedBatchMode and returns the name of the enum value the
                // reader currently holds.
                string bm = reader.Config.BatchModeConfig.ToString();
                return bm;
            }
            set
            {
                selectedBatchMode = value;
                RaisePropertyChanged("SelectedBatchMode");

            }
        }

        /// <summary>
        /// The method builds a new ReportConfig from all seven properties and sends it in one call,
        /// so changing one flag rewrites the other six with their stored values. Failures are only
        /// logged, and the field keeps the new value even if the reader did not accept it.
        /// </summary>
        private void SetTagReport()
        {
            try
            {
                ReportConfig report = new ReportConfig();
                report.ChannelIndex = this.EnableChannelIndex;
                report.FirstSeenTime = this.EnableFirstSeenTime;
                report.LastSeenTime = this.EnableLastSeenTime;
                report.PC = this.EnablePC;
                report.Phase = this.EnablePhase;
                report.RSSI = this.EnableRSSI;
                report.TagSeenCount = this.EnableTagSeenCount;
                reader.Config.SetTagStorageSettings(report);

            }
            catch (Exception ex)
            {
                Globals.Log("SetTagReport failed- exception: " + ex.Message);
            }


        }


    }
}
