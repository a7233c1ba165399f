/*
 * Loads an FC DAT configuration onto handheld scanners through a CoreScannerManager.
 * InitializeViewModel starts the manager and subscribes to its progress and plug-and-play events.
 * DiscoverScanners fills the static FCDatUpdatingFirmwareReaders list, either with the current
 * online reader or with discovered scanners whose model matches. LoadFCDat then validates a given
 * DAT file, or generates one in a temporary folder from a config file. It builds one
 * FirmwareParamInfo per selected reader, calls DoFirmwareUpdate, reports the outcome through
 * OnStatusMessage and removes the temporary files. While this runs, progress events update each
 * row's message and are summed into one overall progress event. AbortFirmwareUpdate cancels
 * through the shared token source and the same firmwareUpdateInfoList.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Common;
using System.IO;
using System.Threading;
using RFIDReaderTool.ConfigSettings.Models;
using RFIDReaderTool.ConfigSettings.Helpers;
using Scanner = RFIDReaderTool.ConfigSettings.Models.Scanner;
using System;
using System.Windows.Forms;

namespace RFIDReaderTool.ConfigSettings.ViewModels
{
    public class FCDATFirmwareUpdateViewModel : INotifyPropertyChanged, IDisposable
    {
		public delegate void StatusMessageHandler(StatusMessageEventArgs e);
		/// <summary>
		/// These events are raised again from the manager's events, and status text is passed on to
		/// whoever displays it.
		/// </summary>
		public event StatusMessageHandler OnStatusMessage;
		public event CoreScannerWrapper.ProgressEventHandler OnFCDATFirmwareUpdateProgressEvent;
		public event CoreScannerWrapper.PNPEventHandler OnPNPEvent;
        public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The list is static, so every instance of this view model reads and changes the same list
		/// of readers.
		/// </summary>
		public static ObservableCollection<IReader> FCDatUpdatingFirmwareReaders = new ObservableCollection<IReader>();
		CoreScannerManager coreScannerManager = new CoreScannerManager();
		/// <summary>
		/// Filled by LoadFCDat for the selected readers. AbortFirmwareUpdate passes the same list
		/// to the manager.
		/// </summary>
		List<FirmwareParamInfo> firmwareUpdateInfoList = new List<FirmwareParamInfo>();
		Scanner scannerObj = null;
		ScannerParams scnParams;
		/// <summary>
		/// Chooses which text UpdateFirmwareStatusText builds: the success count while a run is
		/// active, the selected count otherwise.
		/// </summary>
		bool isFirmwareUpdateRunning = false;
        const bool DISCOVER_ALL_SCANNERS = false;
        bool isLoaded = false;
        string updateFirmwareStatus;
        /// <summary>
        /// LoadFCDat replaces this at the start of each run and disposes it and sets it to null at
        /// the end, so it is null between runs.
        /// </summary>
        CancellationTokenSource fwTokenSource = new CancellationTokenSource();
		/// <summary>
		/// Holds the latest progress value per scanner ID. The values are summed against
		/// firmwareUpdateProgressMax, which is 100 per reader in the run.
		/// </summary>
		Dictionary<int, int> firmwareUpdateProgress = new Dictionary<int, int>();
		int firmwareUpdateProgressMax = 100;
        public bool IsLoaded
        {
            get
            {
                return isLoaded;
            }
        }

        public bool FilterByScannerID { get; set; }
		public bool OnlineScannerFlow { get; set; }
		public IReader CurrentOnlineReader { get; set; }

        /// <summary>
        /// Initialization happens in the constructor, so the manager is started as soon as the view
        /// model is created.
        /// </summary>
        public FCDATFirmwareUpdateViewModel(ref Scanner scnObj, ScannerParams sParams, bool filterByScannerId = false)
		{
			scnParams = sParams;
			scannerObj = scnObj;
            FilterByScannerID = filterByScannerId;
            InitializeViewModel();
		}

		/// <summary>
		/// Idempotent through isLoaded. If Init throws, the exception is swallowed and isLoaded
		/// stays false, so a later call tries again.
		/// </summary>
		public void InitializeViewModel()
		{       
			if (IsLoaded)
			{
				//already initialized.
				return;
			}

			try
			{
                coreScannerManager.Init();
				coreScannerManager.OnFirmwareUpdateProgressEvent += CoreScannerManager_OnFirmwareUpdateProgressEvent;
				coreScannerManager.OnPNPEvent += CoreScannerManager_OnPNPEvent;
				isLoaded = true;
            }
			catch (Exception)
			{
			}
		}

		public bool DiscoverScanners()
		{
			// In the online flow the list is limited to CurrentOnlineReader. Otherwise it comes
			// from a full discovery.
			if (OnlineScannerFlow)
			{
				return DiscoverOnlineScanners();
			}
			return DiscoverAllScanners();
		}

		public bool DiscoverOnlineScanners()
		{
			// The list is rebuilt from scratch each time. A CurrentOnlineReader without a Scanner
			// leaves it empty and logs an error.
			FCDatUpdatingFirmwareReaders.Clear();
			if (CurrentOnlineReader != null && CurrentOnlineReader.Scanner != null)
			{
				FCDatUpdatingFirmwareReaders.Add(CurrentOnlineReader);
				return true;
			}
            LogStatusMessage("Error: No connected readers with matching model found.");
			return false;
		}

		/// <summary>
		/// Returns false both when discovery returns nonzero and when nothing matches. A listed
		/// reader stays while its scanner is attached or rebooting and leaves the list once it is
		/// unplugged; a scanner is added only if its ID is not present yet.
		/// </summary>
		public bool DiscoverAllScanners()
		{
			// Filled by the manager and keyed by scanner ID. A zero return from DiscoverScanners
			// means discovery succeeded.
			Dictionary<int, ScannerInfo> scList = new Dictionary<int, ScannerInfo>();
			if (coreScannerManager.DiscoverScanners(scList) == 0)
			{
				List<int> selectedIDs = new List<int>();

				bool isScannerFound = false;
				foreach (KeyValuePair<int, ScannerInfo> scn in scList)
				{
                    // A scanner matches if its model is in the plug-in's model list, or if the
                    // trimmed, uppercased model starts with RFD40 or RFD90.
                    if (scannerObj.PlugIn.Models.Contains(scn.Value.ModelNumber) ||
                        scn.Value.ModelNumber.ToUpper().Trim().StartsWith("RFD40") || scn.Value.ModelNumber.ToUpper().Trim().StartsWith("RFD90"))
					{
							// With FilterByScannerID set, only the scanner whose ID equals
							// scannerObj.Id is taken, and only it sets isScannerFound.
							if (FilterByScannerID)
							{
								if (scannerObj.Id == scn.Value.ScannerID)
								{
									// The duplicate check keeps an existing row, with its
									// selection and status, instead of adding a second row for the
									// same ID.
									if (FCDatUpdatingFirmwareReaders.Where(s => int.Parse(s.ScannerID) == scn.Value.ScannerID).Count() <= 0)
									{
										ScannerReader scrdr = new ScannerReader()
										{
											ScannerID = scn.Value.ScannerID.ToString(),
											ReaderID = scn.Value.ScannerID.ToString(),
											SerialNumber = scn.Value.Serial,
											Model = scn.Value.ModelNumber,
											Firmware = scn.Value.Firmware,
											MfgDate = scn.Value.DoM,
											IsAvailableForFirmwareUpdate = true,
											IsEnabled = true,
											IsConnected = true,
											ComInterface = scn.Value.ScannerType
										};

										FCDatUpdatingFirmwareReaders.Add(scrdr);
									}
									isScannerFound = true;
								}
							}
							else
							{
								if (FCDatUpdatingFirmwareReaders.Where(s => int.Parse(s.ScannerID) == scn.Value.ScannerID).Count() <= 0)
								{
									ScannerReader scrdr = new ScannerReader()
									{
										ScannerID = scn.Value.ScannerID.ToString(),
										ReaderID = scn.Value.ScannerID.ToString(),
										SerialNumber = scn.Value.Serial,
										Model = scn.Value.ModelNumber,
										Firmware = scn.Value.Firmware,
										MfgDate = scn.Value.DoM,
										IsAvailableForFirmwareUpdate = true,
										IsEnabled = true,
										IsConnected = true,
                                        ComInterface = scn.Value.ScannerType
									};

									FCDatUpdatingFirmwareReaders.Add(scrdr);
								}
								isScannerFound = true;
							}
					}
					// Every discovered ID is recorded, matching or not. A row already in the list
					// therefore survives as long as its scanner is still attached.
					selectedIDs.Add(scn.Value.ScannerID);
				}
				// ToList takes a snapshot, so rows can be removed from the collection while
				// looping over that copy.
				foreach (var r in FCDatUpdatingFirmwareReaders.Where(s => !selectedIDs.Contains(int.Parse(s.ScannerID)) && s.UpdateStatusMessage != "Rebooting...").ToList())
					FCDatUpdatingFirmwareReaders.Remove(r);
				return isScannerFound;
			}
			return false;
		}

        public void SelectAllReaders()
        {
            for (int i = 0; i < FCDatUpdatingFirmwareReaders.Count; i++)
            {
                FCDatUpdatingFirmwareReaders[i].IsSelectedForFirmwareUpdate = true;
            }
            UpdateAllStatus();
        }

        public void RemoveAllReaders()
        {
            FCDatUpdatingFirmwareReaders.Clear();
            UpdateAllStatus();
        }

        private void UpdateAllStatus(string msg = "")
        {
        }

        /// <summary>
        /// Resets the result flags and message of selected rows only, and marks them in progress
        /// before a run.
        /// </summary>
        private void InitAllStatus()
        {
            for (int i = 0; i < FCDatUpdatingFirmwareReaders.Count; i++)
            {
                if (FCDatUpdatingFirmwareReaders[i].IsSelectedForFirmwareUpdate)
                {
                    FCDatUpdatingFirmwareReaders[i].UpdateCompletedSuccessfully = false;
                    FCDatUpdatingFirmwareReaders[i].UpdateCompletedWithError = false;
                    FCDatUpdatingFirmwareReaders[i].UpdateStatusMessage = "";
                    FCDatUpdatingFirmwareReaders[i].UpdateInProgress = true;
                }
            }
        }

		/// <summary>
		/// Runs on the caller's thread and stays there until the update finishes. While generation
		/// runs it pumps WinForms messages so the UI can respond, for example to an abort. A
		/// non-empty fcDatFile is used as given. Otherwise a DAT is generated from rfdConfigFile
		/// into a unique temporary folder. IsOfflineConfig skips the region check and is passed on
		/// to the generator.
		/// </summary>
		public void LoadFCDat(bool includeFirmware, string rfdConfigFile, string fcDatFile, bool IsOfflineConfig)
		{
            string outputDATFilePath;
            string fcDatFileName;
            string outputFCDatFile = "";

            ScannerConfigManager.RFD40Model datFileScannerType = ScannerConfigManager.RFD40Model.Unknown;

            try
			{
                InitAllStatus();

                // A fresh source is needed because the previous run's source was disposed in the
                // finally block.
                fwTokenSource = new CancellationTokenSource();
                var ct = fwTokenSource.Token;

                UpdateAllStatus("Pending...");
                OnPropertyChanged("UpdateFirmwareStatusText");

				// The GUID gives each run its own folder under the temp path, so runs do not mix
				// generated files.
				string extractedPluginDir = "DatFiles_" + Guid.NewGuid().ToString();
                outputDATFilePath = Path.GetTempPath() + extractedPluginDir;
                if (DiscoverScanners())
                {
                    // Selection flags survive discovery for rows that remain, so the user's
                    // selection decides which readers are updated.
                    int selectedReaders = FCDatUpdatingFirmwareReaders.Where(s => s.IsSelectedForFirmwareUpdate).Count();
                    if (selectedReaders <= 0)
                    {
                        LogStatusMessage("Configuration loading failed: No selected readers found. Select a reader from the list of discovered readers in manageable mode (SNAPI/SSI).");
                        UpdateAllStatus();

                        OnPropertyChanged("UpdateFirmwareStatusText");
                        return;
                    }

                    isFirmwareUpdateRunning = true;

                    fcDatFileName = "";
                    int genoutput = (int)FirmwareupdateRcode.Failure;

					//when new fc dat file is provided, validate dat file with device model. otherwise generate from the configuration file.
					if (!string.IsNullOrEmpty(fcDatFile))
                    {
                        genoutput = (int)FirmwareupdateRcode.Success;
                        fcDatFileName = fcDatFile;

                        // The model and SKU are read from the supplied DAT file so they can be
                        // checked against each selected reader.
                        datFileScannerType = ScannerConfigManager.GetRFD40DATFileScannerType(fcDatFile);
                        string skuType = ScannerConfigManager.GetRFD40DATFileSKU(fcDatFile);
                        if (datFileScannerType == ScannerConfigManager.RFD40Model.Unknown)
                        {
                            LogStatusMessage("Configuration loading failed. Invalid/mismatching scanner model.\r\nError Code : " + CoreScannerWrapper.GetStatusCodeDetails(10016));
                            UpdateAllStatus("Error");
                        }
                        foreach (var rdr in FCDatUpdatingFirmwareReaders.Where(s => s.IsSelectedForFirmwareUpdate))
                        {
                            if (ScannerConfigManager.GetRFD40ScannerType(rdr.Model) != datFileScannerType)
                            {
                                LogStatusMessage("Configuration loading failed. Invalid/mismatching scanner model.\r\nError Code : " + CoreScannerWrapper.GetStatusCodeDetails(10015));
                                UpdateAllStatus("Error");
                                return;
                            }
                            // The region check compares the globally selected reader's SKU with
                            // "-" followed by the DAT file's SKU. If that reader is not an
                            // HHReader, the cast throws and the outer catch reports a loading
                            // failure.
                            if (Globals.SelectedReader != null && (!IsOfflineConfig && ((HHReader)Globals.SelectedReader).SKU != "-" + skuType))
                            {
                                LogStatusMessage("Configuration loading failed. Invalid/mismatching region configurations.\r\nError Code : " + CoreScannerWrapper.GetStatusCodeDetails(10015));
                                UpdateAllStatus("Error");
                                return;
                            }
                        }
                    }
                    else
                    {
                        LogStatusMessage("Generating Configuration File, please wait...");
						try
						{
							// The folder must exist before generation writes the DAT file into it.
							System.IO.Directory.CreateDirectory(outputDATFilePath);
						}
						catch (Exception)
						{
							LogStatusMessage("Configuration generation failed, error extracting plug-in.\r\nError Code : " + CoreScannerWrapper.GetStatusCodeDetails(20002));
							UpdateAllStatus("Error");
							return;
						}
						// A random file name stem keeps the generated DAT file name unique within
						// the folder.
						outputFCDatFile = outputDATFilePath + "\\FCConfig_" + Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".dat";
                        fcDatFileName = outputFCDatFile;

						Task<int> GenRfid = null;

                        if (!string.IsNullOrEmpty(rfdConfigFile))
                        {
                            //check cfg model with chosen reader
                            foreach (var rdr in FCDatUpdatingFirmwareReaders.Where(s => s.IsSelectedForFirmwareUpdate))
                            {
                                // Every selected reader must match the config file's model. The
                                // first mismatch stops the run and removes the folder.
                                if (!ScannerConfigManager.ValidateReaderConfigFileModel(rfdConfigFile, rdr.Model))
                                {
                                    LogStatusMessage("Configuration loading failed. Invalid/mismatching configuration file.\r\nError Code : " + CoreScannerWrapper.GetStatusCodeDetails(10015));
                                    UpdateAllStatus("Error");
									RemoveTempDatFilesDir(outputDATFilePath);
                                    return;
                                }
                            }

							// The token only keeps the task from starting once cancelled. A
							// generation that is already running is not interrupted; the wait loop
							// below just stops waiting.
							GenRfid = Task.Run(() =>
							{
								return ScannerConfigManager.GenerateFCDATFromConfigFile(rfdConfigFile, ref scannerObj, "", false, fcDatFileName, outputDATFilePath, IsOfflineConfig);
							}, ct);
                        }

						// DoEvents keeps the UI processing messages, and Wait(1) blocks for at
						// most one millisecond per pass. The loop ends when generation completes
						// or cancellation is requested.
						while (!GenRfid.IsCompleted && !ct.IsCancellationRequested)
						{
							System.Windows.Forms.Application.DoEvents();
							Thread.Sleep(0);
							GenRfid.Wait(1);
						}

						if (ct.IsCancellationRequested)
						{
							LogStatusMessage(CoreScannerWrapper.GetStatusCodeDetails(10009));
							UpdateAllStatus("Aborted.");
							isFirmwareUpdateRunning = false;
							RemoveTempDatFilesDir(outputDATFilePath);
							return;
						}
						// If generation threw, Result rethrows it wrapped in an
						// AggregateException, and the outer catch handles it.
						genoutput = GenRfid.Result;
					}
                    if (genoutput == (int)FirmwareupdateRcode.Success)
                    {
                        //first create fw update list.
                        LogStatusMessage("Loading configuration file, please wait...");
                        System.Windows.Forms.Application.DoEvents();
                        firmwareUpdateInfoList.Clear();

                        // In the online flow the ID and interface come from the wrapped Scanner,
                        // otherwise from the row itself. SSISerialReader is true only when the
                        // trimmed interface equals "SSI", ignoring case.
                        foreach (var rdr in FCDatUpdatingFirmwareReaders.Where(s => s.IsSelectedForFirmwareUpdate))
                        {
							if (OnlineScannerFlow)
							{
								FirmwareParamInfo fp = new FirmwareParamInfo(fcDatFileName, int.Parse(rdr.Scanner.ScannerID))
								{
									FirmwareUpdateReader = rdr
								};
								fp.SSISerialReader = (string.IsNullOrEmpty(rdr.Scanner.ComInterface) || rdr.Scanner.ComInterface.Trim().ToUpper() != "SSI") ? false : true;
								firmwareUpdateInfoList.Add(fp);
							}
							else
							{
								FirmwareParamInfo fp = new FirmwareParamInfo(fcDatFileName, int.Parse(rdr.ScannerID))
								{
									FirmwareUpdateReader = rdr
								};
								fp.SSISerialReader = (string.IsNullOrEmpty(rdr.ComInterface) || rdr.ComInterface.Trim().ToUpper() != "SSI") ? false : true;
								firmwareUpdateInfoList.Add(fp);
							}
							rdr.UpdateInProgress = true;
                            rdr.UpdateCompletedSuccessfully = false;
                            rdr.UpdateStatusMessage = "Pending...";
                        }
                        if (firmwareUpdateInfoList.Count == 0)
                        {
                            LogStatusMessage("Configuration loading failed.\r\nNo SSI scanners found.");
                            UpdateAllStatus("Configuration loading failed.\r\nNo SSI scanners found.");
                            isFirmwareUpdateRunning = false;
                            if (!string.IsNullOrEmpty(outputFCDatFile) && File.Exists(outputFCDatFile))
                            {
                                try
                                {
                                    File.Delete(outputFCDatFile);
                                }
                                catch (Exception)
                                {
                                }
                            }
							RemoveTempDatFilesDir(outputDATFilePath);
							return;
                        }
                        // Progress is reset for this run. With three readers the maximum is 300,
                        // and each reader contributes up to 100.
                        firmwareUpdateProgress = new Dictionary<int, int>();
                        firmwareUpdateProgressMax = firmwareUpdateInfoList.Count * 100;
                        OnPropertyChanged("UpdateFirmwareStatusText");

                        // The result of each entry is read right after this call returns, so the
                        // code treats its return as the end of all updates.
                        coreScannerManager.DoFirmwareUpdate(firmwareUpdateInfoList);

                        bool isAllSuccess = true;
                        int errCode = (int)FirmwareupdateRcode.Failure;
                        // Only the first failing entry's code is reported, and the loop stops
                        // there.
                        foreach (var f in firmwareUpdateInfoList)
                        {
                            if (f.StatusResult != (int)FirmwareupdateRcode.Success)
                            {

                                isAllSuccess = false;
                                errCode = f.StatusResult;
                                break;
                            }
                            
							OnPropertyChanged("UpdateFirmwareStatusText");
                        }
                        if (firmwareUpdateInfoList.Count > 0 & isAllSuccess)
                        {
                            LogStatusMessage("Configuration Loaded Successfully");
                        }
                        else
                        {
                            LogStatusMessage("Configuration loading failed.\r\nError Code : " + CoreScannerWrapper.GetStatusCodeDetails(errCode));
                            UpdateAllStatus("Error");
                        }
                        // outputFCDatFile is set only when a file was generated, so a DAT file
                        // supplied by the caller is never deleted. The file must be gone before
                        // the folder can be removed.
                        if (!string.IsNullOrEmpty(outputFCDatFile) && File.Exists(outputFCDatFile))
                        {
                            try
                            {
                                File.Delete(outputFCDatFile);
                            }
                            catch (Exception)
                            {
                            }
                        }
						RemoveTempDatFilesDir(outputDATFilePath);
                    }
                    else
                    {
                        LogStatusMessage("Configuration generation failed.\r\nError Code : " + CoreScannerWrapper.GetStatusCodeDetails(genoutput));
                        UpdateAllStatus("Error");
						RemoveTempDatFilesDir(outputDATFilePath);
                    }
                }
                else
                {
                    LogStatusMessage("Error discovering scanners");
                    UpdateAllStatus("Error");
                }                
			}
			catch (Exception)
			{
			
				// Any exception in the steps above ends up here and is reported with a fixed error
				// code.
				LogStatusMessage("Configuration loading failed (exception).Error Code\r\n : " + CoreScannerWrapper.GetStatusCodeDetails(10015));
                UpdateAllStatus("Error");
            }
            finally
            {
                // Runs on every exit, including the early returns. It clears the run flag and the
                // online reader's selection and progress flags, and drops the token source so
                // Abort afterwards only reaches the manager.
                isFirmwareUpdateRunning = false;
                if (CurrentOnlineReader != null)
                {
                    CurrentOnlineReader.IsSelectedForFirmwareUpdate = false;
                    CurrentOnlineReader.SoftwareUpdateInProgress = false;
                    CurrentOnlineReader.UpdateInProgress = false;
                }
                if (fwTokenSource != null)
                {
                    fwTokenSource.Dispose();
                    fwTokenSource = null;
                }
            }
			// Reached only when the try block runs to its end. The early returns skip this line.
			firmwareUpdateInfoList.Clear();
		}
		private void RemoveTempDatFilesDir(string outputDATFilePath)
		{
			try
			{
				if (Directory.Exists(outputDATFilePath))
				{
					// Directory.Delete without the recursive flag removes only an empty folder.
					// Any failure, such as a leftover file, is swallowed and the folder stays.
					Directory.Delete(outputDATFilePath);
				}
			}
			catch (Exception)
			{
			}
		}
		private void CoreScannerManager_OnFirmwareUpdateProgressEvent(object sender, ProgressInfoEventArgs prg)
		{
			// Keeps the latest value for each scanner, so repeated events replace its value
			// instead of adding to it.
			if (firmwareUpdateProgress.ContainsKey(prg.ScannerId))
			{
				firmwareUpdateProgress[prg.ScannerId] = prg.CurrentValue;
			}
			else
			{
				firmwareUpdateProgress.Add(prg.ScannerId, prg.CurrentValue);
			}
			// The online loop skips readers with a null Scanner and matches on the wrapped
			// Scanner's ID; the offline rows are ScannerReaders matched on their own ID.
			if (OnlineScannerFlow)
			{
				for (int i = 0; i < FCDatUpdatingFirmwareReaders.Count; i++)
				{
					if (FCDatUpdatingFirmwareReaders[i].Scanner != null && int.Parse(FCDatUpdatingFirmwareReaders[i].Scanner.ScannerID) == prg.ScannerId)
					{
						FCDatUpdatingFirmwareReaders[i].UpdateStatusMessage = "Updating(" + prg.CurrentValue.ToString() + " %) ";
					}
				}
			}
			else
			{
				for (int i = 0; i < FCDatUpdatingFirmwareReaders.Count; i++)
				{
					if (int.Parse(FCDatUpdatingFirmwareReaders[i].ScannerID) == prg.ScannerId)
					{
						FCDatUpdatingFirmwareReaders[i].UpdateStatusMessage = "Updating(" + prg.CurrentValue.ToString() + " %) ";
					}
				}
			}
			// The overall progress is the sum of the per-scanner values. Two readers at 40 and 100
			// give 140 of a maximum of 200.
			ProgressInfoEventArgs p = new ProgressInfoEventArgs();
			p.Maximum = firmwareUpdateProgressMax;
			p.CurrentValue = firmwareUpdateProgress.Values.Sum();
			OnFCDATFirmwareUpdateProgressEvent?.Invoke(sender, p);
		}
		/// <summary>
		/// Signals cancellation, which LoadFCDat sees while waiting for generation, and aborts the
		/// scanners' updates, which DoFirmwareUpdate waits on.
		/// </summary>
		public void AbortFirmwareUpdate()
        {
			// The token source is null between runs, so the conditional call skips it then.
			fwTokenSource?.Cancel();
			coreScannerManager.AbortAllFirmwareUpdate(firmwareUpdateInfoList);
        }
		public Scanner GetPlugInScanner()
		{
			return scannerObj;
		}
		public ObservableCollection<IReader> FirmwareUpdateReaders
        {
            get { return FCDatUpdatingFirmwareReaders; }
            // The setter replaces the static list, which changes it for every instance, and raises
            // a change notification.
            set { FCDatUpdatingFirmwareReaders = value; OnPropertyChanged(); }
        }

        public int SelectedNumberOfDevicesFoFirmwareUpdate
        {
            get { return FCDatUpdatingFirmwareReaders.Where(x => x.IsSelectedForFirmwareUpdate == true).Count();  }
        }
        /// <summary>
        /// Recomputed on every read: "successes/total devices updated successfully" during a run,
        /// "N device(s) selected for update" otherwise.
        /// </summary>
        public string UpdateFirmwareStatusText
        {
            get 
            {
                if (isFirmwareUpdateRunning)
                {
                    int successCount = FCDatUpdatingFirmwareReaders.Where(p => p.UpdateCompletedSuccessfully).Count();
                    updateFirmwareStatus = successCount.ToString() + "/" + FCDatUpdatingFirmwareReaders.Count.ToString() + " devices updated successfully";
                }
                else
                {
                    int selectedCount = SelectedNumberOfDevicesFoFirmwareUpdate;
                    updateFirmwareStatus = selectedCount.ToString() + " device" + ((selectedCount == 1) ? "" : "s") + " selected for update";
                }
                return updateFirmwareStatus;
            }
        }
        /// <summary>
        /// Passes the manager's plug-and-play events on unchanged to this view model's subscribers.
        /// </summary>
        private void CoreScannerManager_OnPNPEvent(object sender, PNPEventArgs e)
        {
            OnPNPEvent?.Invoke(sender, e);
        }
        private void LogStatusMessage(string msg)
        {
            OnStatusMessage?.Invoke(new StatusMessageEventArgs(msg));
        }
        protected void OnPropertyChanged(string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Shuts the manager down. Dispose does not do this, so callers need both.
        /// </summary>
        public void DeInit()
        {
            coreScannerManager.DeInit();
        }
        /// <summary>
        /// Releases only the token source. The manager is shut down separately through DeInit.
        /// </summary>
        public void Dispose()
		{
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(Boolean disposing)
		{
            if (disposing)
            {
                if (fwTokenSource != null)
                {
                    fwTokenSource.Dispose();
                    fwTokenSource = null;
                }
			}
		}
	}
}
