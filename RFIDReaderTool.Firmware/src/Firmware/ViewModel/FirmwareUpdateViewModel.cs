/*
 * Runs a batch firmware update of RFID readers from a WPF list view. The user picks readers and a
 * firmware file or directory, confirms in a modal UpdateFirmwareWindow, and the view model then
 * logs in where needed and starts a worker thread for each reader it can start. The shared state
 * lives in two places: the per-reader flags in Globals.UpdatingFirmwareReaders (UpdateInProgress,
 * UpdateCompletedSuccessfully, UpdateCompletedWithError, UpdateStatusMessage,
 * IsSelectedForFirmwareUpdate) and the fields _isFirmwareUpdateRunning, _allReaderUpdateSuccess
 * and _currentBatchFirmwareUpdateReaders. Each worker's return paths clear UpdateInProgress, and a
 * watcher thread polls until none is left before it reports the result and unlocks the main
 * window. Rows are tinted light green while working and peach on failure, with UI work sent
 * through Globals.UIDispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

using RFIDReaderTool.Controls;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Firmware.View;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Symbol.RFID.SDK.Domain.Reader;
using Microsoft.Win32;

namespace RFIDReaderTool.Firmware.ViewModel
{
    /// <summary>
    /// This is the firmware update view model class to handle the all the logics and
    /// serving the front end a view controller when users interact with the UI
    /// </summary>
    public partial class FirmwareUpdateViewModel : ObservableObject, IObserver<System.ComponentModel.PropertyChangedEventArgs>
    {
        /// <summary>
        /// This is the firmware update window object runtime instance
        /// </summary>
        UpdateFirmwareWindow updateFirwareWindow;

        /// <summary>
        /// Variable declaration to check the firmware update is running or not
        /// </summary>
        bool _isFirmwareUpdateRunning = false;

        /// <summary>
        /// Variable declaration for observer variable
        /// </summary>
        private IDisposable _unsubscriber;

        /// <summary>
        /// Variable declaration of currently selected batch firmware updating readers 
        /// </summary>
        List<IReader> _currentBatchFirmwareUpdateReaders = new List<IReader>();

        /// <summary>
        /// Public variable declaration of Firmware Update ListView instance
        /// </summary>
        public ListView firmwareUpdateReadersListView;

        /// <summary>
        /// Variable declaration to check if all readers firmware update success
        /// </summary>
        bool _allReaderUpdateSuccess = true;

        /// <summary>
        /// Default constructor to instantiate the firmware update view model object
        /// </summary>
        public FirmwareUpdateViewModel()
        {
            // InitializeViewModel does its work only on the first successful call per instance,
            // because IsLoaded turns true at its end; IsAllHHReaderUpdated is reset afterwards.
            InitializeViewModel();
            IsAllHHReaderUpdated = false;
            try
            {
                // Removing the handler before adding it keeps at most one subscription of this
                // instance's handler on the static ReaderAppeared event.
                RFIDLibraryUtility.ReaderAppeared -= RFIDLibraryUtility_ReaderAppeared;
                RFIDLibraryUtility.ReaderAppeared += RFIDLibraryUtility_ReaderAppeared;
            }
            catch (Exception)
            {


            }
        }

        #region ReaderAppearedEvent
        /// <summary>
        /// Event handler for a new reader appearing on the network
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">eventargs</param>
        private void RFIDLibraryUtility_ReaderAppeared(object sender, string e)
        {
        }
        #endregion

        #region Method to do the initializtion of objects for firmware update view model
        /// <summary>
        /// Method to do the initializtion of objects for firmware update view model
        /// </summary>
        public void InitializeViewModel()
        {
            // One-shot guard. _isLoaded is set only at the end of the try block, so a call that
            // throws partway leaves it false and the next call starts over.
            if (IsLoaded)
            {
                return;
            }

            try
            {
                UpdateFirmwareCommand = new DelegateCommand(UpdateFirmwareAction);
                BrowseFirmwareFileCommand = new DelegateCommand(BrowseFirmwareFileAction);
                // Both Continue handlers close updateFirwareWindow first, so they only work after
                // UpdateFirmwareAction has created that window.
                ContinueUpdateFirmwareCommand = new DelegateCommand(ContinueUpdateFirmwareAction);
                ContinueUpdateFtpBasedFirmwareCommand = new DelegateCommand(ContinueUpdateFtpFirmwareAction);
                OpenReaderWebPageCommand = new DelegateCommand(OpenReaderWebPageAction);

                // The shared update list is rebuilt from the readers connected at this moment;
                // readers that connect later are not added here.
                Globals.UpdatingFirmwareReaders.Clear();
                Globals.UpdatingFirmwareReaders.AddRange(Globals.ConnectedReaders);

                // Subscribing routes the list's property-change notifications to OnNext; the
                // returned handle is kept in _unsubscriber.
                _unsubscriber = Globals.UpdatingFirmwareReaders.Subscribe(this);
                _isLoaded = true;

                // Default FTP credentials. ContinueUpdateFtpFirmwareAction turns an empty password
                // for the anonymous user into "anonymous".
                FtpUserName = "anonymous";
                FtpPassword = "";
            }
            catch (Exception)
            {
                
                
            }
        }
        #endregion

        /// <summary>
        /// method will use to check that the particular colored readers available or not and colored in the readers list
        /// </summary>
        public void InitTable()
        {

            // Recolors rows from the readers' flags after the list view has generated its
            // containers. ContainerFromItem returns null for a row with no generated container,
            // and such rows are skipped.
            foreach (IReader reader in Globals.UpdatingFirmwareReaders.Where(p => p.UpdateInProgress))
            {
                ListViewItem lvi = (ListViewItem)firmwareUpdateReadersListView.ItemContainerGenerator.ContainerFromItem(reader);
                if (lvi != null)
                {
                    SetBackgroundColor(lvi, Brushes.LightGreen);
                }
            }

            // The error pass runs after the in-progress pass, so a reader carrying both flags ends
            // up peach.
            foreach (IReader reader in Globals.UpdatingFirmwareReaders.Where(p => p.UpdateCompletedWithError))
            {
                ListViewItem lvi = (ListViewItem)firmwareUpdateReadersListView.ItemContainerGenerator.ContainerFromItem(reader);
                if (lvi != null)
                {
                    SetBackgroundColor(lvi, Brushes.PeachPuff);
                }
            }
        }


        #region ICommands public properties initializations
        public DelegateCommand UpdateFirmwareCommand { get; set; }
        public DelegateCommand BrowseFirmwareFileCommand { get; set; }

        public DelegateCommand ContinueUpdateFirmwareCommand { get; set; }
        public DelegateCommand ContinueUpdateFtpBasedFirmwareCommand { get; set; }
        public DelegateCommand OpenReaderWebPageCommand { get; set; }

        #endregion

        #region Private variablles reference for loaded and hh selected
        /// <summary>
        /// Private variablles reference for loaded and hh selected
        /// </summary>
        private bool _isLoaded = false;
        public bool IsLoaded
        {
            get { return _isLoaded; }
        }
        /// <summary>
        /// UpdateFirmwareAction sets this to whether any selected reader is a handheld, and resets
        /// it to false at the start of every run.
        /// </summary>
        public Boolean IsHHReaderSelected { get; set; }
        public bool IsAllHHReaderUpdated { get; set; }
        #endregion

        #region Public properties
        /// <summary>
        /// The view binds straight to the shared Globals list. The setter stores nothing and only
        /// raises a change notification for IsAtLeastOneReaderSelectedForUpdateFirmware.
        /// </summary>
        public ObservableList<IReader> FirmwareUpdateReaders
        {
            get
            {
                return Globals.UpdatingFirmwareReaders;
            }
            set
            {
                RaisePropertyChanged("IsAtLeastOneReaderSelectedForUpdateFirmware");
            }
        }

        public string SSIComPort { get; set; }
        public string SelectedFirmwareFilePath { get; set; }
        /// <summary>
        /// Source location for FTP updates; UpdateFtpBasedFirmwareOfReader copies it into each
        /// reader's UpdateFilePath.
        /// </summary>
        public string SelectedFirmwareFtpPath { get; set; }

        public string FtpUserName { get; set; }
        public string FtpPassword { get; set; }

        /// <summary>
        /// Label for the chosen firmware: a prompt when nothing is chosen, the file name for a
        /// file, or a platform name taken from a platform_* file inside a chosen directory.
        /// </summary>
        public string SelectedFirmwarePlatform
        {
            get
            {
                List<IReader> selectedHandhelds = Globals.UpdatingFirmwareReaders.Where(p => p.IsSelectedForFirmwareUpdate && p.ReaderType == READERTYPE.HANDHELD_READER).ToList<IReader>();
                
                // With no path, the prompt asks for a .DAT file when any selected reader is a
                // handheld, and for a directory otherwise.
                if (SelectedFirmwareFilePath == null || SelectedFirmwareFilePath.Length == 0)
                {
                    if (selectedHandhelds != null && selectedHandhelds.Count > 0)
                    {
                        return "Select a firmware file (.DAT)";
                    }
                    else
                    {
                        return "Select a directory";
                    }
                }

                string platform = "unknown package";
                try
                {
                    // A path that contains .fcdat or .dat anywhere, in any letter case, is treated
                    // as a single firmware file and shown by its file name.
                    if (SelectedFirmwareFilePath.ToLower().IndexOf(".fcdat") > -1 || SelectedFirmwareFilePath.ToLower().IndexOf(".dat") > -1)
                    {
                        platform = Path.GetFileName(SelectedFirmwareFilePath);
                    }
                    else
                    {
                        string manifestFolder = SelectedFirmwareFilePath;
                        // Directory.GetFiles returns full paths built from manifestFolder.
                        // Stripping the prefix manifestFolder + "\platform_" therefore leaves the
                        // platform name plus a six-character tail, and the tail is dropped too.
                        string[] manifest = Directory.GetFiles(manifestFolder, "platform_*");
                        if (manifest.Length > 0)
                        {
                            platform = manifest.FirstOrDefault(p => p.Contains("platform_"));
                            // Example: with folder C:\fw the prefix C:\fw\platform_ is 15
                            // characters. For C:\fw\platform_abc123456 (24 characters) the length
                            // is 24 - 6 - 15 = 3, which gives abc. A name too short for this
                            // throws, and the catch falls back to "unknown package".
                            platform = platform.Substring((manifestFolder + "\\platform_").Length, platform.Length - 6 - (manifestFolder + "\\platform_").Length);
                        }
                    }
                }
                catch
                {
                    platform = "unknown package";
                }

                // Each read of the label also asks the view to re-read IsValidFirmwareFilePath,
                // which keeps the validity binding in step with the path.
                RaisePropertyChanged("IsValidFirmwareFilePath");
                return platform;
            }
        }

        /// <summary>
        /// True only when the path exists as the kind it looks like: an existing file for a
        /// .fcdat/.dat path, or an existing directory otherwise. A null, empty or whitespace path
        /// gives false. It uses the same substring test as SelectedFirmwarePlatform.
        /// </summary>
        public bool IsValidFirmwareFilePath
        {
            get
            {
                bool retVal = false;

                if (!string.IsNullOrWhiteSpace(SelectedFirmwareFilePath))
                {
                    if (SelectedFirmwareFilePath.ToLower().IndexOf(".fcdat") > -1 || SelectedFirmwareFilePath.ToLower().IndexOf(".dat") > -1)
                    {
                        retVal = File.Exists(SelectedFirmwareFilePath);
                    }
                    else
                    {
                        retVal = Directory.Exists(SelectedFirmwareFilePath);
                    }
                }
                return retVal;
            }
        }
        public bool IsEnabledForFirmwareUpdate
        {
            // Update is allowed while at least one reader is selected and no batch is running.
            // Every change of _isFirmwareUpdateRunning is followed by a notification for this
            // property.
            get { return (Globals.UpdatingFirmwareReaders.Count(p => p.IsSelectedForFirmwareUpdate) > 0 && !_isFirmwareUpdateRunning); }
        }

        public bool IsAllReadersSelectedForUpdate
        {
            get
            {
                int countOfSelectedReaders = 0;
                int countOfAllReaders = 0;
                try
                {
                    countOfSelectedReaders = Globals.UpdatingFirmwareReaders.Count(x => x.IsSelectedForFirmwareUpdate);
                    countOfAllReaders = Globals.UpdatingFirmwareReaders.Count;
                }
                catch
                {
                }

                // Checked only when there is at least one reader and every reader is selected. For
                // example, 3 of 3 gives true, 2 of 3 gives false, and an empty list gives false.
                // An exception while counting leaves both counts at 0, which also gives false.
                if (countOfSelectedReaders > 0 && countOfAllReaders == countOfSelectedReaders)
                {
                    return true;
                }

                return false;

                
            }
            set
            {
                // Only readers marked IsAvailableForFirmwareUpdate change. After setting true, the
                // getter still reads false while any unavailable reader stays unselected.
                foreach (IReader reader in Globals.UpdatingFirmwareReaders)
                {
                    if (reader.IsAvailableForFirmwareUpdate)
                    {
                        reader.IsSelectedForFirmwareUpdate = value;
                    }
                }
                RaisePropertyChanged("UpdateFirmwareStatusText");
                RaisePropertyChanged("IsAllReadersSelectedForUpdate");
            }
        }


        public int SelectedNumberOfDevicesFoFirmwareUpdate
        {
            get
            {
                return Globals.UpdatingFirmwareReaders.Count(x => x.IsSelectedForFirmwareUpdate);
            }
        }

        string _updateFirmwareStatus;
        public string UpdateFirmwareStatusText
        {
            get
            {
                // While a batch runs, the text counts successes in the current batch, for example
                // "2/3 devices updated successfully". Otherwise it counts selected readers, giving
                // "1 device" in the singular and "0 devices" or "4 devices" in the plural.
                if (_isFirmwareUpdateRunning)
                {
                    int count = _currentBatchFirmwareUpdateReaders.Count(p => p.UpdateCompletedSuccessfully == true);
                    _updateFirmwareStatus = count.ToString() + "/" + _currentBatchFirmwareUpdateReaders.Count.ToString() + " devices updated successfully";
                }
                else
                {
                    int count = SelectedNumberOfDevicesFoFirmwareUpdate;
                    _updateFirmwareStatus = count.ToString() + " device" + (count == 1 ? "" : "s") + " selected for update";
                }
                return _updateFirmwareStatus;
            }
        }


        #endregion

        #region Action event handlers

        /// <summary>
        /// Starts a run: it validates the selection, marks rows as queued and shows
        /// UpdateFirmwareWindow modally. The batch itself is started from inside that dialog by one
        /// of the Continue commands.
        /// </summary>
        private void UpdateFirmwareAction(object commandParameter)
        {
            IsHHReaderSelected = false;

            // The run flag is set first so the Update button disables at once; every early return
            // below clears it again.
            _isFirmwareUpdateRunning = true;
            RaisePropertyChanged("IsEnabledForFirmwareUpdate");

            List<IReader> updatingReaders = Globals.UpdatingFirmwareReaders.Where(p => p.IsSelectedForFirmwareUpdate).ToList<IReader>();
            if (updatingReaders != null)
            {
                // Mixed reader types are refused. For example, one handheld plus one fixed reader
                // gives 2 distinct types and shows the error.
                int noOfReaderSeries = updatingReaders.Select(x => x.ReaderType).Distinct().Count();
                if (noOfReaderSeries > 1)
                {
                    MessageBoxEx.Show("The selection is allowed only for similar group of readers ...\n\nPlease select similar group of readers.", "Error",MessageBoxButtonEx.OK,MessageBoxImageEx.None);
                    _isFirmwareUpdateRunning = false;
                    RaisePropertyChanged("IsEnabledForFirmwareUpdate");
                    return;
                }
            }

            // A second grouping rule by model name: readers whose model contains 9600 or 7500
            // cannot share a batch with readers whose model contains 7000, even when all of them
            // have the same ReaderType.
            List<IReader> readers7500 = Globals.UpdatingFirmwareReaders.Where(p => p.IsSelectedForFirmwareUpdate && (p.modelName.Contains("9600") || p.modelName.Contains("7500"))).ToList<IReader>();
            List<IReader> readerDataPlan = Globals.UpdatingFirmwareReaders.Where(p => p.IsSelectedForFirmwareUpdate && p.modelName.Contains("7000")).ToList<IReader>();
            if (readerDataPlan != null && readerDataPlan.Count() > 0 && readers7500 != null && readers7500.Count > 0)
            {
                MessageBoxEx.Show("The selection is allowed only for similar group of readers ...\n\nPlease select similar group of readers.", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                _isFirmwareUpdateRunning = false;
                RaisePropertyChanged("IsEnabledForFirmwareUpdate");
                return;
            }

            foreach (IReader reader in Globals.UpdatingFirmwareReaders.Where(p => p.IsSelectedForFirmwareUpdate))
            {
                if (reader.ReaderType == READERTYPE.HANDHELD_READER)
                {
                    IsHHReaderSelected = true;
                }

                // Rows start the run with their default background. ContainerFromItem may return
                // null here, and ClearBackground ignores a null row.
                ListViewItem lvi = (ListViewItem)firmwareUpdateReadersListView.ItemContainerGenerator.ContainerFromItem(reader);
                ClearBackground(lvi);
                reader.UpdateStatusMessage = "Queued...";
                
            }

            _currentBatchFirmwareUpdateReaders.Clear();
            // A fresh dialog is created for each run. It gets this view model as DataContext, so
            // its bindings see the same file path, credentials and commands.
            updateFirwareWindow = new UpdateFirmwareWindow();
            updateFirwareWindow.Owner = Application.Current.MainWindow;
            updateFirwareWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            updateFirwareWindow.DataContext = this;
            // ShowDialog blocks until the dialog closes. The Continue handlers close it and then
            // run their whole login and launch loop before returning, so when this call returns
            // the batch list is filled and every launched reader has had UpdateInProgress set.
            updateFirwareWindow.ShowDialog();

            // Readers still showing "Queued..." but not in progress, as when the dialog was closed
            // without continuing, have that text cleared.
            foreach (IReader reader in Globals.UpdatingFirmwareReaders.Where(p => p.IsSelectedForFirmwareUpdate))
            {
                if (reader.UpdateInProgress == false && reader.UpdateStatusMessage.Contains("Queued"))
                {
                    reader.UpdateStatusMessage = "";
                }
            }

            // Closing the dialog without starting a batch ends the run state. A batch that a
            // continue action started ends it from its watcher thread.
            if (_currentBatchFirmwareUpdateReaders.Count == 0)
            {
                _isFirmwareUpdateRunning = false;
                RaisePropertyChanged("IsEnabledForFirmwareUpdate");
            }
        }

        /// <summary>
        /// Lets the user pick a firmware directory, or a firmware file when only handheld readers are selected
        /// </summary>
        /// <param name="commandParameter"></param>
        private void BrowseFirmwareFileAction(object commandParameter)
        {
            RaisePropertyChanged("SelectedFirmwareFilePath");
            RaisePropertyChanged("SelectedFirmwarePlatform");

            // A directory is requested when any selected connected reader is not a handheld. Only
            // an all-handheld or empty selection gets the file picker for .FCDAT/.DAT files.
            bool isDirectoryBased = Globals.ConnectedReaders.Where(p => p.IsSelectedForFirmwareUpdate).Any(p => p.ReaderType != READERTYPE.HANDHELD_READER);
            // The dialog opens at the current selection, or at Globals.FirmwareFilesPath when
            // nothing is chosen yet.
            string initialDirectory = string.IsNullOrWhiteSpace(SelectedFirmwareFilePath) ? Globals.FirmwareFilesPath : SelectedFirmwareFilePath;

            bool dialogResult = false;
            string selectedPath = string.Empty;

            if (isDirectoryBased)
            {
                FolderBrowser folderBrowser = new FolderBrowser();
                folderBrowser.Description = "Select Firmware Directory";
                folderBrowser.NewStyle = false;
                folderBrowser.ShowNewFolderButton = false;
                folderBrowser.ShowEditBox = false;
                folderBrowser.UsageHint = true;
                folderBrowser.ValidateSelection = true;
                folderBrowser.RootFolder = Environment.SpecialFolder.MyComputer;
                folderBrowser.InitialDirectory = initialDirectory;

                dialogResult = folderBrowser.ShowDialog();
                if (dialogResult)
                {
                    selectedPath = folderBrowser.SelectedPath;
                }
            }
            else
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Title = "Select Firmware File";
                fileDialog.Filter = "Firmware file(*.FCDAT; *.DAT;)| *.FCDAT; *.DAT|Firmware file(*.FCDAT)|*.FCDAT|DAT(*.DAT)|*.DAT";
                fileDialog.CheckFileExists = true;
                fileDialog.CheckPathExists = true;
                fileDialog.InitialDirectory = initialDirectory;

                dialogResult = fileDialog.ShowDialog().Value;
                if (dialogResult)
                {
                    selectedPath = fileDialog.FileName;
                }
            }

            // The choice is kept only if it exists as a file or directory. Cancelling, or picking
            // a path that does not exist, clears SelectedFirmwareFilePath, so a cancelled browse
            // also discards an earlier selection.
            if (dialogResult && (Directory.Exists(selectedPath) || File.Exists(selectedPath)))
            {
                SelectedFirmwareFilePath = selectedPath;
            }
            else
            {
                SelectedFirmwareFilePath = string.Empty;
            }
            // Refreshes the path box, the platform label and the validity flag after the choice.
            RaisePropertyChanged("SelectedFirmwareFilePath");
            RaisePropertyChanged("SelectedFirmwarePlatform");
            RaisePropertyChanged("IsValidFirmwareFilePath");
        }

        private static readonly object _lock = new object();
        /// <summary>
        /// The event is static, so a handler added through any instance hears every instance.
        /// ContinueUpdateFirmwareAction raises it with a null sender and a null argument when a
        /// batch finishes.
        /// </summary>
        public static event EventHandler<string> refresh;

        /// <summary>
        /// Runs the file-based batch. It executes on the UI thread inside the dialog's loop, so the
        /// per-reader pauses below hold the UI thread while readers are being started.
        /// </summary>
        private void ContinueUpdateFirmwareAction(object commandParameter)
        {
            updateFirwareWindow.Close();

            _currentBatchFirmwareUpdateReaders.Clear();
            // The batch is taken from Globals.ConnectedReaders, not from the update list. It fixes
            // the denominator of the "n/m devices updated" text for this run.
            _currentBatchFirmwareUpdateReaders.AddRange(Globals.ConnectedReaders.Where(p => p.IsSelectedForFirmwareUpdate));
            RaisePropertyChanged("UpdateFirmwareStatusText");

            // Locks the main window to the firmware tab until the watcher thread unlocks it.
            SetTabControl(false);
          
            foreach (IReader reader in _currentBatchFirmwareUpdateReaders)
            {
                // Outcome flags are reset so the success count reflects only this run.
                reader.UpdateCompletedSuccessfully = false;
                reader.UpdateCompletedWithError = false;
                        
                // Handhelds go straight to UpdateFirmware with a 1 s gap. Other readers must pass
                // LoginToReader first and get a 6 s gap. A reader that fails login is skipped
                // here, and LoginToReader has already marked it as failed.
                if (reader.ReaderType == READERTYPE.HANDHELD_READER)
                {
                    UpdateFirmware(reader);
                    Thread.Sleep(1000);
                }
                else if (LoginToReader(reader))
                {
                    UpdateFirmware(reader);
                    Thread.Sleep(6000);
                }
            }

            // Watcher thread: it waits until no reader in the update list is in progress, then
            // reports and restores the UI. UpdateFirmware sets UpdateInProgress before starting
            // its worker, so every launched reader is counted from the first poll.
            Thread updateFirmwareBackgroundThread = new Thread(() =>
            {
                while (Globals.UpdatingFirmwareReaders.Count(p => p.UpdateInProgress) > 0)
                    Thread.Sleep(1000);

                // Ends shared-login mode for the next batch; LoginToReader reuses PersistUserName
                // and PersistPassword only while this is true.
                IsUsedForSubsequentReaders = false;
                RaisePropertyChanged("FirmwareUpdateReaders");
                RaisePropertyChanged("UpdatingFirmwareReaders");

                // The flag is true at the start of a batch and any failure clears it. On failure
                // the message box shows UpdateFirmwareStatusText instead, such as "1/3 devices
                // updated successfully". Message boxes go through the dispatcher because this code
                // runs off the UI thread.
                if (_allReaderUpdateSuccess)
                {
                    Globals.UIDispatcher.Invoke((Action)(() =>
                    {
                        RaisePropertyChanged("FirmwareUpdateReaders");
                        RaisePropertyChanged("UpdatingFirmwareReaders");
                        MessageBoxEx.Show("All selected readers have been successfully updated.", "Update Complete", MessageBoxButtonEx.OK, MessageBoxImageEx.None);

                    }));

                }
                else
                {
                    Globals.UIDispatcher.Invoke((Action)(() =>
                    {
                        RaisePropertyChanged("UpdateFirmwareStatusText");
                        RaisePropertyChanged("FirmwareUpdateReaders");
                        RaisePropertyChanged("UpdatingFirmwareReaders");
                        MessageBoxEx.Show(UpdateFirmwareStatusText, "Update Complete", MessageBoxButtonEx.OK, MessageBoxImageEx.None);

                    }));
                }
                Thread.Sleep(1000);

                // Invoke waits for the message box to close, so the run state is reset only after
                // the user dismisses it. The success flag goes back to true for the next batch.
                _isFirmwareUpdateRunning = false;
                RaisePropertyChanged("IsEnabledForFirmwareUpdate");
                _allReaderUpdateSuccess = true;
                SetTabControl(true);
                // Tells refresh subscribers that the batch is over.
                if (refresh != null)
                    refresh(null, null);
                RaisePropertyChanged("FirmwareUpdateReaders");
                RaisePropertyChanged("Globals.UpdatingFirmwareReaders");
                Globals.UIDispatcher.Invoke((Action)(() =>
                {
                    RaisePropertyChanged("FirmwareUpdateReaders");
                    RaisePropertyChanged("UpdatingFirmwareReaders");

                }));
            });

            updateFirmwareBackgroundThread.SetApartmentState(ApartmentState.STA);
            // The watcher is a background thread, so it does not keep the process alive if the
            // application exits mid-batch.
            updateFirmwareBackgroundThread.IsBackground = true;
            updateFirmwareBackgroundThread.Start();
        }

        private void ContinueUpdateFtpFirmwareAction(object commandParameter)
        {
            // The password is read from the PasswordBox passed as the command parameter; without
            // one, FtpPassword keeps its earlier value.
            PasswordBox updateKeyBox = commandParameter as PasswordBox;
            if (updateKeyBox != null)
            {
                FtpPassword = updateKeyBox.Password;
            }

            // Rejects an empty user name. It also rejects any named user other than anonymous (in
            // any letter case) who has an empty password. The dialog stays open so the user can
            // correct the entry.
            if ((FtpUserName.ToLower() != "anonymous" && FtpPassword.Length == 0) || FtpUserName.Length == 0)
            {
                MessageBoxEx.Show("Invalid FTP username and password.\n\nPlease check the credentials and try again.", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                return;
            }

            // Example: user "Anonymous" with an empty password is sent with the password
            // "anonymous".
            if (FtpUserName.ToLower() == "anonymous" && FtpPassword.Length == 0)
            {
                FtpPassword = FtpUserName.ToLower();
            }

            updateFirwareWindow.Close();

            _currentBatchFirmwareUpdateReaders.Clear();
            _currentBatchFirmwareUpdateReaders.AddRange(Globals.ConnectedReaders.Where(p => p.IsSelectedForFirmwareUpdate));
            RaisePropertyChanged("UpdateFirmwareStatusText");

            SetTabControl(false);

            // Unlike the file batch, every reader here must pass LoginToReader, with a 6 s gap
            // after each started update.
            foreach (IReader reader in _currentBatchFirmwareUpdateReaders)
            {
                reader.UpdateCompletedSuccessfully = false;
                reader.UpdateCompletedWithError = false;

                if (LoginToReader(reader))
                {
                    UpdateFtpBasedFirmware(reader, FtpUserName, FtpPassword);
                    Thread.Sleep(6000);
                }
            }

            // Same watcher as the file batch, but it polls every 2 s, shows a message only when
            // all readers succeeded, and does not raise refresh.
            Thread updateFirmwareBackgroundThread = new Thread(() =>
            {
                while (Globals.UpdatingFirmwareReaders.Count(p => p.UpdateInProgress) > 0)
                    Thread.Sleep(2000);

                IsUsedForSubsequentReaders = false;

                if (_allReaderUpdateSuccess)
                {
                    Globals.UIDispatcher.Invoke((Action)(() =>
                    {
                        MessageBoxEx.Show("All selected readers have been successfully updated.", "Update Complete", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                    }));
                }
                Thread.Sleep(1000);

                _isFirmwareUpdateRunning = false;
                RaisePropertyChanged("IsEnabledForFirmwareUpdate");
                _allReaderUpdateSuccess = true;
                SetTabControl(true);

            });

            updateFirmwareBackgroundThread.SetApartmentState(ApartmentState.STA);
            updateFirmwareBackgroundThread.IsBackground = true;
            updateFirmwareBackgroundThread.Start();

        }

        /// <summary>
        /// Method invoked when the Checkbox is checked or unchecked
        /// </summary>
        /// <param name="isSelected">new selection state of the reader</param>
        public void ChangeSelectedReaderUpdateOrNot(bool isSelected)
        {
            // Refreshes the select-all state and the status text after a row checkbox changes.
            RaisePropertyChanged("IsAllReadersSelectedForUpdate");
            RaisePropertyChanged("UpdateFirmwareStatusText");
        }
          
        public void RaiseUpdatingFirmwareReadersChanged()
        {
            RaisePropertyChanged("IsAllReadersSelectedForUpdate");
            RaisePropertyChanged("UpdateFirmwareStatusText");
        }

        #endregion


        #region private routines

        /// <summary>
        /// Shared-login state. When the user picks share mode at a successful login,
        /// PersistUserName and PersistPassword hold those credentials. LoginToReader applies them
        /// to later readers until the batch watcher clears this flag.
        /// </summary>
        public bool IsUsedForSubsequentReaders { get; set; }
        public string PersistUserName = "";
        public string PersistPassword = "";

        /// <summary>
        /// Starts the update of one reader on its own thread after checking that it is connected,
        /// either directly or through IsRMConnected. UpdateInProgress is set before the thread
        /// starts, and the batch watcher relies on that.
        /// </summary>
        private void UpdateFirmware(IReader reader)
        {
            if (reader == null)
            {
                return;
            }
            if (reader == null || !reader.IsConnected && !reader.IsRMConnected)
            {
                // A disconnected reader fails the batch and gets a status message. The message box
                // goes through the dispatcher, so this path also works from a non-UI thread.
                _allReaderUpdateSuccess = false;
                Globals.UIDispatcher.Invoke((Action)(() =>
                {
                    MessageBoxEx.Show("Reader must be connected prior to performing firmware update.", "Update Error", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                }));
                RaisePropertyChanged("UpdateFirmwareStatusText");

                if (reader != null)
                {
                    reader.UpdateStatusMessage = "Reader not connected.";
                    reader.UpdateInProgress = false;
                }
                return;
            }

            reader.IsSelectedForFirmwareUpdate = true;
            reader.UpdateInProgress = true;

            // Worker: runs SoftwareUpdate through UpdateReader, then handles the reader by type.
            // Fixed readers reconnect at once, handhelds leave the list, and other readers go
            // through the reboot waits. Every return path ends with UpdateInProgress false.
            Thread updateFirmwareThread = new Thread(() =>
            {
                reader.UpdateCompletedSuccessfully = false;
                reader.UpdateCompletedWithError = false;
                System.Windows.Controls.ListViewItem lvi = (ListViewItem)firmwareUpdateReadersListView.ItemContainerGenerator.ContainerFromItem(reader);
                SetBackgroundColor(lvi, Brushes.LightGreen);
                reader.UpdateStatusMessage = "Pending...";
                if (UpdateReader(reader))
                {

                    #region Fixed Reader update
                    // Fixed readers reconnect right away. Setup_Reader_Connection runs on the UI
                    // thread through Invoke, and IsConnected afterwards decides between "Update
                    // Complete" and a reconnect warning.
                    if (reader.ReaderType == READERTYPE.FIXED_READER)
                    {
                        reader.Disconnect();

                        Globals.Log("Connecting to reader...");
                        Globals.UIDispatcher.Invoke((Action)(() =>
                        {
                            reader.Setup_Reader_Connection();
                        }));

                        if (reader.IsConnected)
                        {
                            Globals.Log("Update Complete");

                            reader.UpdateStatusMessage = "Update Complete";
                            reader.IsSelectedForFirmwareUpdate = false;
                        }
                        else
                        {
                            Globals.Log("Update Completed but Reconnect Failed.  Please reboot the reader");

                            reader.UpdateStatusMessage = "Reader available for reconnect";
                            reader.IsSelectedForFirmwareUpdate = false;
                            _allReaderUpdateSuccess = false;
                        }
                        // The update counts as successful in both cases; a failed reconnect only
                        // changes the message and clears _allReaderUpdateSuccess.
                        reader.UpdateCompletedSuccessfully = true;
                        reader.IsSelectedForFirmwareUpdate = false;
                        lvi = (ListViewItem)firmwareUpdateReadersListView.ItemContainerGenerator.ContainerFromItem(reader);
                        ClearBackground(lvi);
                    }
                    #endregion

                    #region  Handheld Reader update
                    else if (reader.ReaderType == READERTYPE.HANDHELD_READER)
                    {
                        reader.UpdateStatusMessage = "Reader available for reconnect";
                        RaisePropertyChanged("UpdateFirmwareStatusText");
                        Globals.Log("Reader available for reconnect");
                        Thread.Sleep(3000);
                        reader.IsSelectedForFirmwareUpdate = false;
                        reader.IsConnected = false;
                        // This clears the batch success flag even when the handheld update
                        // succeeded, so a batch containing handhelds ends with the counted status
                        // message rather than the all-updated message.
                        _allReaderUpdateSuccess = false;

                        // The reader is matched by HostName and removed from the update list,
                        // which also takes it out of the watcher's in-progress count.
                        IReader firmwarereader = Globals.UpdatingFirmwareReaders.FirstOrDefault(e => e.HostName == reader.HostName);
                        Globals.UpdatingFirmwareReaders.Remove(firmwarereader);
                        RaisePropertyChanged("FirmwareUpdateReaders");
                        RaisePropertyChanged("Globals.UpdatingFirmwareReaders");

                        // Success is still counted for the status text because
                        // _currentBatchFirmwareUpdateReaders keeps the reader.
                        reader.UpdateCompletedSuccessfully = true;
                        reader.IsSelectedForFirmwareUpdate = false;
                        lvi = (ListViewItem)firmwareUpdateReadersListView.ItemContainerGenerator.ContainerFromItem(reader);
                        ClearBackground(lvi);
                        reader.UpdateInProgress = false;
                    }
                    #endregion

                    #region RM Reader update
                    else
                    {
                        // Other reader types reboot after the update. The worker waits for the
                        // reader to drop off, then for ping replies, then for an open LLRP port,
                        // and pauses 15 s before reconnecting. The nominal budgets are 240 s for
                        // shutdown, 180 s for the network and 300 s for LLRP.
                        reader.UpdateStatusMessage = "Rebooting...";
                        reader.Disconnect();

                        // A shutdown timeout leaves the status at "Rebooting..." but fails the
                        // batch.
                        if (!WaitForShutdown(reader))
                        {
                            RaisePropertyChanged("UpdateFirmwareStatusText");
                            _allReaderUpdateSuccess = false;
                            reader.UpdateInProgress = false;
                            reader.IsSelectedForFirmwareUpdate = false;
                            return;
                        }

                        if (!WaitForNetwork(reader))
                        {
                            reader.UpdateStatusMessage = "Update Completed but Reconnect Failed.  Please reboot the reader";
                            RaisePropertyChanged("UpdateFirmwareStatusText");
                            _allReaderUpdateSuccess = false;
                            reader.UpdateInProgress = false;
                            reader.IsSelectedForFirmwareUpdate = false;
                            return;
                        }

                        if (!WaitForLLRP(reader))
                        {
                            reader.UpdateStatusMessage = "Update Completed but Reconnect Failed.  Please reboot the reader";
                            RaisePropertyChanged("UpdateFirmwareStatusText");
                            _allReaderUpdateSuccess = false;
                            reader.UpdateInProgress = false;
                            reader.IsSelectedForFirmwareUpdate = false;
                            return;
                        }

                        Globals.Log("Connecting to reader...");
                        Thread.Sleep(15000);                       

                        Globals.UIDispatcher.Invoke((Action)(() =>
                        {
                            reader.Setup_Reader_Connection();
                        }));

                        if (reader.IsConnected)
                        {
                            Globals.Log("Update Complete");

                            reader.UpdateStatusMessage = "Update Complete";
                            reader.IsSelectedForFirmwareUpdate = false;
                        }
                        else
                        {
                            Globals.Log("Update Completed but Reconnect Failed.  Please reboot the reader");

                            reader.UpdateStatusMessage = "Reader available for reconnect";
                            reader.IsSelectedForFirmwareUpdate = false;
                            _allReaderUpdateSuccess = false;
                        }
                        reader.UpdateCompletedSuccessfully = true;
                        reader.IsSelectedForFirmwareUpdate = false;
                        lvi = (ListViewItem)firmwareUpdateReadersListView.ItemContainerGenerator.ContainerFromItem(reader);
                        ClearBackground(lvi);
                    }
                    #endregion

                }
                else
                {
                    // Failure path: the row turns peach. For fixed and handheld readers the status
                    // shows the reader's UpdateStatusInfo, or the exception message if reading it
                    // throws. Other types keep their last status text.
                    reader.UpdateCompletedWithError = true;
                    if (reader.ReaderType == READERTYPE.FIXED_READER || reader.ReaderType == READERTYPE.HANDHELD_READER)
                    {
                        _allReaderUpdateSuccess = false;
                        try
                        {
                            reader.UpdateStatusMessage = reader.UpdateStatusInfo;
                            RaisePropertyChanged("UpdateFirmwareStatusText");
                        }
                        catch (Exception ex)
                        {
                            reader.UpdateStatusMessage = ex.Message;
                            RaisePropertyChanged("UpdateFirmwareStatusText");
                        }
                    }
                    reader.IsSelectedForFirmwareUpdate = false;
                    SetBackgroundColor(lvi, Brushes.PeachPuff);
                }
                // UpdateInProgress is cleared last, so the watcher can finish only after the
                // status text is final.
                RaisePropertyChanged("UpdateFirmwareStatusText");
                reader.UpdateInProgress = false;

            });

            updateFirmwareThread.SetApartmentState(ApartmentState.STA);
            // A foreground thread keeps the process alive until the update finishes, even if the
            // main window closes.
            updateFirmwareThread.IsBackground = false;
            updateFirmwareThread.Start();
        }

        /// <summary>
        /// FTP variant of UpdateFirmware. It requires IsConnected and does not accept an RM
        /// connection. It runs FtpBasedSoftwareUpdate and then always follows the reboot path,
        /// whatever the reader type.
        /// </summary>
        private void UpdateFtpBasedFirmware(IReader reader, string username, string password)
        {
            if (reader == null)
            {
                return;
            }
            if (reader == null || !reader.IsConnected)
            {
                _allReaderUpdateSuccess = false;
                Globals.UIDispatcher.Invoke((Action)(() =>
                {
                    MessageBoxEx.Show("Reader must be connected prior to performing firmware update.", "Update Error", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                }));
                RaisePropertyChanged("UpdateFirmwareStatusText");

                if (reader != null)
                {
                    reader.UpdateStatusMessage = "Reader not connected.";
                    reader.UpdateInProgress = false;
                }
                return;
            }
            reader.IsSelectedForFirmwareUpdate = true;
            reader.UpdateInProgress = true;

            Thread updateFirmwareThread = new Thread(() =>
            {
                reader.UpdateCompletedSuccessfully = false;
                reader.UpdateCompletedWithError = false;
                System.Windows.Controls.ListViewItem lvi = (ListViewItem)firmwareUpdateReadersListView.ItemContainerGenerator.ContainerFromItem(reader);
                SetBackgroundColor(lvi, Brushes.LightGreen);
                reader.UpdateStatusMessage = "Pending...";

                if (UpdateFtpBasedFirmwareOfReader(reader, FtpUserName, FtpPassword))
                {
                    // Same reboot, ping, LLRP and reconnect steps as the non-fixed, non-handheld
                    // branch of UpdateFirmware, with the same messages and flags.
                    reader.UpdateStatusMessage = "Rebooting...";
                    reader.Disconnect();

                    if (!WaitForShutdown(reader))
                    {
                        RaisePropertyChanged("UpdateFirmwareStatusText");
                        _allReaderUpdateSuccess = false;
                        reader.UpdateInProgress = false;
                        reader.IsSelectedForFirmwareUpdate = false;
                        return;
                    }

                    if (!WaitForNetwork(reader))
                    {
                        reader.UpdateStatusMessage = "Update Completed but Reconnect Failed.  Please reboot the reader";
                        RaisePropertyChanged("UpdateFirmwareStatusText");
                        _allReaderUpdateSuccess = false;
                        reader.UpdateInProgress = false;
                        reader.IsSelectedForFirmwareUpdate = false;
                        return;
                    }

                    if (!WaitForLLRP(reader))
                    {
                        reader.UpdateStatusMessage = "Update Completed but Reconnect Failed.  Please reboot the reader";
                        RaisePropertyChanged("UpdateFirmwareStatusText");
                        _allReaderUpdateSuccess = false;
                        reader.UpdateInProgress = false;
                        reader.IsSelectedForFirmwareUpdate = false;
                        return;
                    }

                    Globals.Log("Connecting to reader...");
                    Thread.Sleep(15000);

                    Globals.UIDispatcher.Invoke((Action)(() =>
                    {
                        reader.Setup_Reader_Connection();
                    }));

                    if (reader.IsConnected)
                    {
                        Globals.Log("Update Complete");

                        reader.UpdateStatusMessage = "Update Complete";
                        reader.IsSelectedForFirmwareUpdate = false;
                    }
                    else
                    {
                        Globals.Log("Update Completed but Reconnect Failed.  Please reboot the reader");

                        reader.UpdateStatusMessage = "Reader available for reconnect";
                        reader.IsSelectedForFirmwareUpdate = false;
                        _allReaderUpdateSuccess = false;
                    }
                    reader.UpdateCompletedSuccessfully = true;
                    reader.IsSelectedForFirmwareUpdate = false;
                    lvi = (ListViewItem)firmwareUpdateReadersListView.ItemContainerGenerator.ContainerFromItem(reader);
                    ClearBackground(lvi);
                }
                else
                {
                    // On failure the row turns peach; the status text is not changed here.
                    reader.UpdateCompletedWithError = true;
                    reader.IsSelectedForFirmwareUpdate = false;
                    SetBackgroundColor(lvi, Brushes.PeachPuff);
                }
                RaisePropertyChanged("UpdateFirmwareStatusText");
                reader.UpdateInProgress = false;
            });

            updateFirmwareThread.SetApartmentState(ApartmentState.STA);
            updateFirmwareThread.IsBackground = false;
            updateFirmwareThread.Start();
        }

        /// <summary>
        /// Tints one row through the UI dispatcher and waits for that to finish. A null row, as for
        /// an item with no generated container, is ignored.
        /// </summary>
        private void SetBackgroundColor(ListViewItem lvi, SolidColorBrush color)
        {
            Globals.UIDispatcher.Invoke((Action)(() =>
            {
                if (lvi != null)
                {
                    lvi.Background = color;
                }
            }));
        }

        /// <summary>
        /// Resets a row to the background its style gives it: the local Background value is
        /// replaced and then cleared, the list change is announced and the row takes focus. The
        /// notification is raised again after Invoke returns.
        /// </summary>
        private void ClearBackground(ListViewItem lvi)
        {
            Globals.UIDispatcher.Invoke((Action)(() =>
            {
                if (lvi != null)
                {
                    lvi.Background = (System.Windows.Media.Brush)System.Windows.Media.Brushes.Transparent;
                    lvi.ClearValue(ListView.BackgroundProperty);
                    RaisePropertyChanged("FirmwareUpdateReaders");
                    lvi.Focus();
                }
                
            }));

                RaisePropertyChanged("FirmwareUpdateReaders");
        }

        /// <summary>
        /// Logs in to one reader before its update. Shared credentials are applied first when share
        /// mode is active; then Login is retried with credentials typed into LoginDialog.
        /// </summary>
        private bool LoginToReader(IReader reader)
        {
            if (reader == null)
            {
                return false;
            }
            if (IsUsedForSubsequentReaders == true)
            {
                reader.UserName = PersistUserName;
                reader.Password = PersistPassword;
            }

            bool success = false;
            int count = 0;

            ListViewItem lvi = (ListViewItem)firmwareUpdateReadersListView.ItemContainerGenerator.ContainerFromItem(reader);
            SetBackgroundColor(lvi, Brushes.LightGreen);

            LoginDialogInfo loginInfo = new LoginDialogInfo();
            // Login runs before the count test, so the loop makes up to four logins around three
            // prompts: fail, prompt 1, fail, prompt 2, fail, prompt 3, then a fourth Login whose
            // failure ends the loop with count at 3. Cancelling a prompt ends the loop at once.
            while ((success = reader.Login()) == false  && count < 3)
            {

                string loginDialogText = "Updating Reader " + reader.NameWithIP + "\nSerial Number: " + reader.SerialNumber + "\n\nIn order to update the firmware on this reader, please enter \nthe admin password.";
                // The share option is offered only when more than one reader is selected.
                bool showShareMode = Globals.UpdatingFirmwareReaders.Count(p => p.IsSelectedForFirmwareUpdate) > 1;

                // The last argument is false for the first prompt and true for later ones.
                loginInfo = LoginDialog.Show(loginDialogText, "Login", "admin", showShareMode, (count > 0));

                if (!loginInfo.LoginSelected)
                {
                    break;
                }

                reader.UserName = loginInfo.UserName;
                reader.Password = loginInfo.Password;
                count++;


            }

            // Credentials are shared only after a successful login in which the user chose share
            // mode. Later readers in the same batch then skip the prompt if those credentials
            // work.
            if (success == true && loginInfo.ShareMode == true)
            {
                IsUsedForSubsequentReaders = true;
                PersistUserName = reader.UserName;
                PersistPassword = reader.Password;
            }

            // A failed or cancelled login marks the reader as failed and tints it peach; callers
            // then skip its update.
            if (!success)
            {
                _allReaderUpdateSuccess = false;
                reader.UpdateStatusMessage = "Failed Authorization";
                reader.UpdateCompletedWithError = true;
                SetBackgroundColor(lvi, Brushes.PeachPuff);
            }
            return success;

        }

        /// <summary>
        /// Hands the chosen file or directory to the reader through UpdateFilePath and returns the
        /// result of SoftwareUpdate; a failure also clears _allReaderUpdateSuccess.
        /// </summary>
        private bool UpdateReader(IReader reader)
        {
            if (reader == null)
            {
                return false;
            }
            reader.UpdateFilePath = SelectedFirmwareFilePath;
            bool success = reader.SoftwareUpdate();
            if (!success)
            {
                _allReaderUpdateSuccess = false;
            }
            return success;
        }

        /// <summary>
        /// FTP counterpart of UpdateReader: UpdateFilePath gets SelectedFirmwareFtpPath, and the
        /// given credentials go to FtpBasedSoftwareUpdate.
        /// </summary>
        private bool UpdateFtpBasedFirmwareOfReader(IReader reader, string username, string password)
        {
            if (reader == null)
            {
                return false;
            }
            reader.UpdateFilePath = SelectedFirmwareFtpPath;
            bool success = reader.FtpBasedSoftwareUpdate(username, password);
            if (!success)
            {
                _allReaderUpdateSuccess = false;
            }
            return success;
        }

        /// <summary>
        /// Waits for the reader to drop off after a reboot. It sleeps a fixed 60 s first, then
        /// polls IsConnected every 5 s for up to 180 s more. Only a reader still connected after
        /// that is reported as a timeout.
        /// </summary>
        private bool WaitForShutdown(IReader reader)
        {
            Globals.Log("Rebooting...");
            // Deselecting here drops the reader from the selected counts while it reboots.
            reader.IsSelectedForFirmwareUpdate = false;
            Thread.Sleep(60000);

            int delay = 0;
            while (reader.IsConnected && delay < 180)
            {
                delay = delay + 5;
                Thread.Sleep(5000);
            }
            // The loop leaves with delay at 180 when IsConnected never clears.
            if (reader.IsConnected)
            {
                Globals.Log("Reader shutdown timeout exceeded");
                return false;
            }
            return true;

        }

        /// <summary>
        /// Pings the reader's IP with a 2 s timeout every 10 s. i counts nominal seconds, so there
        /// are at most 18 attempts (i = 0 to 170). A reply breaks out with i below 180 and returns
        /// true; 18 failures leave i at 180 and return false. A ping that throws counts as a
        /// failure.
        /// </summary>
        private bool WaitForNetwork(IReader reader)
        {

            Globals.Log("Waiting for network...");
            const Int32 timeout = 180;
            Ping pingSender;

            int i = 0;
            for (; i < timeout; i += 10)
            {
                // A new Ping is created and disposed for each attempt.
                pingSender = new Ping();
                try
                {
                    if (pingSender.Send(reader.IP, 2000).Status == IPStatus.Success)
                    {
                        break;
                    }
                }
                catch (Exception)
                {                }
                finally
                {
                    if (pingSender != null)
                    {
                        pingSender.Dispose();
                    }
                }
                Thread.Sleep(10000);
            }
            if (i >= timeout)
            {
                Globals.Log("Network response timeout exceeded");
                return false;
            }
            return true;

        }

        /// <summary>
        /// Waits for the reader to accept a TCP connection on port 5084 or, failing that, 5085,
        /// with up to 30 attempts (i = 0 to 290) 10 s apart. A connection on either port closes the
        /// client and returns true; 30 failures leave i at 300 and return false.
        /// </summary>
        private bool WaitForLLRP(IReader reader)
        {
            Globals.Log("Waiting for LLRP...");
            const Int32 timeout = 300;
            TcpClient client;

            int i = 0;
            for (; i < timeout; i += 10)
            {
                client = new TcpClient();
                try
                {
                    client.Connect(reader.IP, 5084);
                    client.Close();
                    break;
                }
                catch (Exception)
                {
                }

                try
                {
                    client.Connect(reader.IP, 5085);
                    client.Close();
                    break;
                }
                catch (Exception)
                {
                }

                Thread.Sleep(10000);
            }
            if (i >= timeout)
            {
                Globals.Log("LLRP response timeout exceeded");
                return false;
            }

            return true;
        }



        #endregion


        #region IObserver

        /// <summary>
        /// Receives property changes from the reader list subscribed in InitializeViewModel. Only
        /// IsSelectedForFirmwareUpdate changes refresh the select-all state, the status text and
        /// the Update button.
        /// </summary>
        public void OnNext(System.ComponentModel.PropertyChangedEventArgs value)
        {
            if (value.PropertyName == "IsSelectedForFirmwareUpdate")
            {
                RaisePropertyChanged("IsAllReadersSelectedForUpdate");
                RaisePropertyChanged("UpdateFirmwareStatusText");
                RaisePropertyChanged("IsEnabledForFirmwareUpdate");
            }
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        #endregion

        private void SetTabControl(bool enableTabItem)
        {
            // Locks or unlocks the main window around a batch. Resizing, the connected-readers
            // button and the minimize and maximize buttons follow enableTabItem. Every tab except
            // FirmwareTabItem is enabled, or disabled and greyed to 0.6 opacity. It uses Invoke,
            // so the watcher threads can call it.
            Globals.UIDispatcher.Invoke((Action)(() =>
            {
                (MainUIWindow as Window).ResizeMode = enableTabItem ? ResizeMode.CanResize : ResizeMode.NoResize;
                MainUIWindow.GetConnectedReadersCountButton().IsEnabled = enableTabItem;
                System.Windows.Controls.Button minimizeButton = MainUIWindow.GetFlatWindowMinimizeButton();
                minimizeButton.IsEnabled = enableTabItem;
                minimizeButton.Background = Brushes.Transparent;
                minimizeButton.Visibility = enableTabItem ? Visibility.Visible : Visibility.Hidden;

                System.Windows.Controls.Button maximizeButton = MainUIWindow.GetFlatWindowMaximizeButton();
                maximizeButton.IsEnabled = enableTabItem;
                maximizeButton.Background = Brushes.Transparent;
                maximizeButton.Visibility = enableTabItem ? Visibility.Visible : Visibility.Hidden;
                foreach (TabItem tabItem in MainUIWindow.GetMainTabControl().Items)
                {
                    if (tabItem.Name != "FirmwareTabItem")
                    {
                        tabItem.IsEnabled = enableTabItem;
                        tabItem.Opacity = enableTabItem ? 1.0 : 0.6;
                    }
                }

            }));
        }

        /// <summary>
        /// Host window used by SetTabControl; it must be set before a batch starts.
        /// </summary>
        public IMainUI MainUIWindow;

        private bool IsNumeric(string value)
        {
            // True when every character is a Unicode number character; an empty string also gives
            // true.
            return value.All(char.IsNumber);
        }



    }
}
