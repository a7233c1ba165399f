/*
 * A dialog that loads a configuration file or a Giga-DAT file onto matching readers, driving
 * FCDATFirmwareUpdateViewModel. It is built in one of two ways. The offline constructor takes a
 * ready Scanner. The online constructor takes an IReader, finds the plug-in whose model matches
 * the reader's model name, builds a Scanner from it, and adopts it once
 * ConfigSettingsAdapter.SaveScannerSettings succeeds. On Loaded the dialog creates the view model,
 * wires its status, progress and plug-and-play events, runs discovery and selects all found
 * readers. The update button then calls LoadFCDat, and the close paths call DeInit.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.ConfigSettings.Models;
using RFIDReaderTool.ConfigSettings.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace RFIDReaderTool.ConfigSettings
{
    public partial class FCDATLoadDialog : Window
    {
        /// <summary>
        /// Static, so it is shared by every instance of the dialog. Each OnLoaded replaces it, and
        /// all handlers act on whichever view model was created last.
        /// </summary>
        private static FCDATFirmwareUpdateViewModel fcDatViewModel;
        private Scanner scannerObj;
        private ScannerParams scannerParams;
        private bool filterByScannerId;
        private Common.Model.IReader CurrentReader;
        private string curConfigFile = "";
        private string curFCDATFile = "";
        private string caption = "Load Configuration";
        private string messageBoxContents = "";
        private Border titleBar = new Border();
        private Button titleBarCloseButton = new Button();

        #region Constructors
        /// <summary>
        /// Set to true only by the reader-based constructor. It hides the Discover button, is
        /// copied onto the view model, and its negation is the last argument to LoadFCDat.
        /// </summary>
        public bool OnlineScannerFlow { get; set; } = false;

        public FCDATLoadDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Offline path: the given scanner, parameters and filter flag are kept as they are and
        /// handed to the view model in OnLoaded. CurrentReader stays null.
        /// </summary>
        public FCDATLoadDialog(
            ref Scanner scnObj, 
            ScannerParams sParams, 
            bool filterByScnId, 
            string configFile,
            string fcDATFile
            )
        {
            InitializeComponent();
            scannerObj = scnObj;
            scannerParams = sParams;
            filterByScannerId = filterByScnId;
            curConfigFile = configFile;
            curFCDATFile = fcDATFile;
        }

        /// <summary>
        /// Online path: builds a Scanner and ScannerParams from the connected reader. If any step
        /// fails or returns early, scannerObj stays null and OnLoaded reports that no matching
        /// reader was found.
        /// </summary>
        public FCDATLoadDialog(
            ReaderSettings objSelctedConfig,
            Common.Model.IReader reader,
            string configFile,
            string fcDATFile
            )
        {
            InitializeComponent();

            try
            {
                OnlineScannerFlow = true;
                CurrentReader = reader;
                curConfigFile = configFile;
                curFCDATFile = fcDATFile;

                // With a null reader or a null reader.Scanner nothing is built, so scannerObj
                // stays null.
                if (reader != null && reader.Scanner != null)
                {
                    Scanner added = null;
                    added = new Scanner(reader.Scanner.SerialNumber, reader.Scanner.Model);

                    // int.Parse throws on a non-numeric ScannerID. The catch below shows the
                    // error, and the dialog opens without a scanner.
                    added.Id = int.Parse(reader.Scanner.ScannerID);

                    ScannerParams sParams = new ScannerParams();
                    ScannerConfigManager.InitConfigParams(ref sParams);
                    PlugInFile plugInFile = new PlugInFile();
                    
                    int scannerId = 0;
                    bool bPlugInFound = false;

                    // Plug-ins are checked in list order and the first one with a matching model
                    // wins. When the loop ends with a match, scannerId holds that plug-in's index;
                    // otherwise it equals the list count.
                    while (scannerId < PlugInFile.PluginFileList.Count && !bPlugInFound)
                    {
                        foreach (string selectedModel in PlugInFile.GetModels(
                            PlugInFile.PluginFileList[scannerId].AbsolutePath))
                        {
                            // Either of these two plug-in models matches a reader name starting
                            // with either prefix. For example, reader "RFD4031-X" against model
                            // "RFD40-STD" fails both prefixes, so continue moves on to the
                            // plug-in's next model.
                            if (selectedModel == "RFD40-STD" || selectedModel == "RFD4030-G0")
                            {
                                if (!reader.modelName.Trim().ToUpper().StartsWith("RFD40-STD")
                                && !reader.modelName.Trim().ToUpper().StartsWith("RFD4030-G0"))
                                {
                                    continue;
                                }
                                bPlugInFound = true;
                                break;
                            }
                            else if (reader.modelName.ToUpper().Contains("RFD90") &&
                                selectedModel.Contains("RFD90"))
                            {
                                bPlugInFound = true;
                                break;
                            }
                            else
                            {
                                // General case: a trimmed, case-insensitive prefix match. For
                                // example, reader " rfd8500i" matches model "RFD8500".
                                if (reader.modelName.Trim().ToUpper().StartsWith(selectedModel.Trim().ToUpper()))
                                {
                                    bPlugInFound = true;
                                    break;
                                }
                            }
                        }

                        if (!bPlugInFound)
                        {
                            scannerId++;
                            continue;
                        }
                        //plugin, we have found it, we can now exit.
                    }

                    if (bPlugInFound)
                    {
                        plugInFile = PlugInFile.PluginFileList[scannerId];
                    }
                    else
                    {
                        // Returns from the constructor without setting scannerObj, so the dialog
                        // still opens, in its no-reader state.
                        MessageBox.Show("Reader plug-in not found.");
                        return;
                    }

                    if (plugInFile != null)
                    {
                        added.PlugIn = new PlugIn();
                        added.PlugIn.Load(plugInFile.AbsolutePath);
                        added.PlugIn.PictureFile = plugInFile.PictureFile;
                    }

                    // The built scanner is adopted only if the settings save reports success. Only
                    // then does the filter flag passed to the view model become true.
                    if (ConfigSettingsAdapter.SaveScannerSettings(ref objSelctedConfig,
                            reader, ref added))
                    {
                        scannerObj = added;
                        scannerParams = sParams;
                        filterByScannerId = true;
                    }                    
                }
            }
            catch (Exception ex)
            {
                // Any failure during setup is shown as a message rather than thrown, so the window
                // is still constructed.
                MessageBox.Show("Error loading reader info : " + ex.ToString());
            }
        }
        #endregion

        #region FCDATLoadDialog Event Handlers
        private void FCDATLoadDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (OnlineScannerFlow)
            {
                btnDiscover.Visibility = Visibility.Hidden;
            }
            else
            {
                btnDiscover.Visibility = Visibility.Visible;
            }

            lblConfigFileTypeDesc.Content = "";
            lblConfigFileName.Content = "";

            // When both file names are given, the Giga-DAT file takes precedence for the label.
            if (!string.IsNullOrEmpty(curFCDATFile))
            {
                //Update file type..
                lblConfigFileTypeDesc.Content = "Giga-DAT File :";
                lblConfigFileName.Content = curFCDATFile;
            }
            else if(!string.IsNullOrEmpty(curConfigFile))
            {
                lblConfigFileTypeDesc.Content = "Configuration file :";
                lblConfigFileName.Content = curConfigFile;
            }

            // GetTemplateChild looks up named parts of the window's control template. If a part is
            // absent, the variable is null and no handler is attached.
            titleBar = GetTemplateChild("FlatTitleBar") as Border;
            if (titleBar != null)
            {
                titleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            }

            titleBarCloseButton = GetTemplateChild("FlatWindowCloseButton") as Button;

            if (titleBarCloseButton != null)
            {
                titleBarCloseButton.Click += TitleBarCloseButton_Click;
            }

            Title = caption;
            txtBox.Text = messageBoxContents;
            txtBox.Background = System.Windows.Media.Brushes.Transparent;
            txtBox.VerticalAlignment = VerticalAlignment.Stretch;
            txtBox.TextWrapping = TextWrapping.Wrap;
            txtBox.Focusable = false;
            // Load and Abort stay disabled until BtnUpdateReadersFirmware_Click switches them on
            // and off around the update.
            btnLoad.IsEnabled = false;
            btnAbort.IsEnabled = false;

            //Init FCDATViewModel.
            fcDatViewModel = new FCDATFirmwareUpdateViewModel(
               ref scannerObj,
               scannerParams,
               filterByScannerId
               );
            // The online flag and reader are assigned after the view model is constructed. Its
            // events are wired next, so they reach this dialog only after this point.
            fcDatViewModel.OnlineScannerFlow = OnlineScannerFlow;
            fcDatViewModel.CurrentOnlineReader = CurrentReader;

            fcDatViewModel.OnStatusMessage +=
              new FCDATFirmwareUpdateViewModel.StatusMessageHandler(FcDatViewModel_OnStatusMessage);
            fcDatViewModel.OnFCDATFirmwareUpdateProgressEvent +=
               new CoreScannerWrapper.ProgressEventHandler(FcDatViewModel_OnFCDATFirmwareUpdateProgressEvent);

            fcDatViewModel.OnPNPEvent += new CoreScannerWrapper.PNPEventHandler(FcDatViewModel_OnPNPEvent);  

            
            grdReaders.DataContext = fcDatViewModel;

            // A null scanner means neither constructor produced one, so updating is disabled.
            if (scannerObj != null)
            {
                // The checkbox is hidden, but its text still names the firmware of the plug-in the
                // view model reports.
                chkIncludeFirmware.Content =
                    "Include firmware (" + fcDatViewModel.GetPlugInScanner().PlugIn.Firmware + ") with configuration.";
                chkIncludeFirmware.Visibility = Visibility.Hidden;

                imgScanner.Source =
                    new System.Windows.Media.Imaging.BitmapImage(new Uri(scannerObj.PlugIn.PictureFile, UriKind.Absolute));
                txtScannerInfo.Text = scannerObj.PlugIn.FullName;

                // Discovery also sets the update button's enabled state. All readers are selected
                // only when discovery succeeds.
                if (DiscoverScanners())
                {                   
                    fcDatViewModel.SelectAllReaders();
                }
                else
                {
                    txtBox.Text = "No matching model reader(s) found.";
                }
            }
            else
            {
                txtBox.Text = "Error: No matching model reader(s) found.";
                btnUpdateReadersFirmware.IsEnabled = false;
            }
        }

        /// <summary>
        /// Each plug-and-play event reruns discovery on the UI thread. That can re-enable the
        /// update button while a load is running, which is why isLoadingFCDat exists.
        /// </summary>
        private void FcDatViewModel_OnPNPEvent(object sender, PNPEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                DiscoverScanners();
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Progress comes in from the view model and is applied on the UI thread through a
        /// synchronous Invoke at Background priority.
        /// </summary>
        private void FcDatViewModel_OnFCDATFirmwareUpdateProgressEvent(object sender, ProgressInfoEventArgs prg)
        {
            Dispatcher.Invoke(() =>
            {
                progressbar.Maximum = prg.Maximum;
                progressbar.Value = prg.CurrentValue;
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Writes txtBox directly with no Dispatcher, so the event has to be raised on the UI
        /// thread, as WPF requires for control access.
        /// </summary>
        private void FcDatViewModel_OnStatusMessage(StatusMessageEventArgs e)
        {
            txtBox.Text = e.StatusMessage;
        }            

        /// <summary>
        /// Keeps the update button's enabled state in step with the view model's discovery result,
        /// and passes that result back to the caller.
        /// </summary>
        private bool DiscoverScanners()
        {
            if (fcDatViewModel.DiscoverScanners())
            {
                btnUpdateReadersFirmware.IsEnabled = true;
                return true;
            }
            else
            {
                btnUpdateReadersFirmware.IsEnabled = false;
                return false;
            }
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// The title-bar close button and BtnClose_OnClick both call DeInit before closing.
        /// </summary>
        private void TitleBarCloseButton_Click(object sender, RoutedEventArgs e)
        {
            fcDatViewModel.DeInit();
            this.Close();
        }

        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            fcDatViewModel.DeInit();
            this.Close();
        }

        private void BtnDiscover_OnClick(object sender, RoutedEventArgs e)
        {
            DiscoverScanners();
        }

        /// <summary>
        /// Abort is enabled only while LoadFCDat is running (see BtnUpdateReadersFirmware_Click).
        /// </summary>
        private void BtnAbort_OnClick(object sender, RoutedEventArgs e)
        {
            fcDatViewModel.AbortFirmwareUpdate();           
        }

        /// <summary>
        /// Re-entry guard for BtnUpdateReadersFirmware_Click. It is true only for the duration of
        /// the LoadFCDat call.
        /// </summary>
        private bool isLoadingFCDat = false;

        private void BtnUpdateReadersFirmware_Click(object sender, RoutedEventArgs e)
        {
            // LoadFCDat pumps messages, and rediscovery enables this button again meanwhile.
            if (isLoadingFCDat)
                return;
            // The include-firmware flag is true only when the checkbox is explicitly checked; an
            // unchecked or indeterminate (null) state gives false.
            bool ifIncludeFirmware = false;
            if (chkIncludeFirmware.IsChecked == true)
            {
                ifIncludeFirmware = true;                
            }
            btnLoad.IsEnabled = false;
            btnAbort.IsEnabled = true; 
            
            isLoadingFCDat = true;
            // LoadFCDat runs synchronously. The button states set before and after it mark the
            // running period. The final argument is true only in the offline flow.
            fcDatViewModel.LoadFCDat(ifIncludeFirmware, curConfigFile, curFCDATFile, !OnlineScannerFlow);
            isLoadingFCDat = false;
           
            btnLoad.IsEnabled = true;
            btnAbort.IsEnabled = false;
        }
		
		/// <summary>
		/// When the dialog unloads, readers held by the view model are removed. The null check
		/// covers an unload that happens before OnLoaded created it.
		/// </summary>
		private void LoadConfigDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            if (fcDatViewModel != null)
                fcDatViewModel.RemoveAllReaders();
        }
		
        #endregion
    }
}
