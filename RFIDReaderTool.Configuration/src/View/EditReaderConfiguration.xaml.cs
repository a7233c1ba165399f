/*
 * Drives a step-through editor for the selected reader's configuration. It is a tab control whose
 * Previous and Next buttons walk tab indices from 1, skipping tabs that each reader type (FX, RM
 * or other) does not use. On load it subscribes to the connected-reader collection, shows or hides
 * tabs by reader type and connection state, and preloads scanner settings when the reader maps to
 * an RFD40 variant. Scanner settings are fetched on a background task and come back through the
 * property grid's update event, which is marshalled to the UI dispatcher; a flag stops overlapping
 * fetches. Connection events from the collection refresh which tabs are enabled and return to the
 * reader configuration panel when the reader drops.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ConfigSettings;
using RFIDReaderTool.ConfigSettings.Models;
using RFIDReaderTool.ConfigSettings.SDFView;
using static RFIDReaderTool.ConfigSettings.ScannerConfigManager;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for EditReaderConfiguration.xaml
    /// </summary>
    public partial class EditReaderConfiguration : UserControl, IObserver<PropertyChangedEventArgs>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Static, so it is shared by every instance of this control. LoadOnlineScannerSettings
        /// replaces it, and it is passed by ref into the property grid both when loading the config
        /// and when showing the online grid.
        /// </summary>
        public static RFIDReaderTool.ConfigSettings.Models.Scanner onlineScannerObj;

        /// <summary>
        /// Status code that ScannerPropertyGrid_OnUpdateScannerSettingsGrid treats as a successful
        /// fetch; any other value shows the reconnect error.
        /// </summary>
        const int STATUS_SUCCESS = 0;

        /// <summary>
        /// Set when a background scanner-settings fetch starts. It is cleared by the update handler
        /// or the not-found path, so repeated visits to the scanner tab while a fetch runs do not
        /// start another one.
        /// </summary>
        private bool OnlineScannerSettingsLoadingInProgress = false;

        /// <summary>
        /// Host panel, taken from the constructor's parent with a soft cast, so it is null when the
        /// parent is any other element; used to switch panels.
        /// </summary>
        Configuration configurationWrapper;

        /// <summary>
        /// Subscription token from Globals.ConnectedReaders, disposed and cleared on unload.
        /// </summary>
        private IDisposable _unsubscriber;

        /// <summary>
        /// The property name defaults to the calling member's name through CallerMemberName.
        /// </summary>
        protected void RaisePropertyChangedEvent([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        /// <summary>
        /// Starts the wizard on tab index 1; the buttons never reach index 0 because Previous stops
        /// at 1. Any exception while selecting the tab is swallowed.
        /// </summary>
        public EditReaderConfiguration(UIElement parent)
        {
            InitializeComponent();
            try
            {
                configurationWrapper = parent as Configuration;
                SelectedReaderConfigControl.SelectedIndex = 1;
            }
            catch
            {
            }

        }

        /// <summary>
        /// Steps back one tab, then corrects the landing index for tabs the reader type skips,
        /// mirroring the jumps in NextBtn_Click. Example: an FX reader whose model name contains
        /// 7000 on tab 13 steps back to 12, which case 12 turns into 9, undoing the forward jump
        /// from 10 to 13.
        /// </summary>
        private void PreviousBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tab 1 is the first wizard step, so Previous does nothing there.
            if (SelectedReaderConfigControl.SelectedIndex != 1)
            {
                SelectedReaderConfigControl.SelectedIndex = SelectedReaderConfigControl.SelectedIndex - 1;


                Int32 selected_tab_idx = SelectedReaderConfigControl.SelectedIndex;

                if (Globals.SelectedReader.ReaderType == READERTYPE.FX)
                {
                    switch (selected_tab_idx)
                    {
                        // Tabs 2 and 7 are skipped for FX readers, so landing on one moves one
                        // more step back.
                        case 2:
                        case 7:
                            {
                                SelectedReaderConfigControl.SelectedIndex = selected_tab_idx - 1;
                                break;
                            }
                        case 12: 
                            {
                                // These models skip tabs 10 to 12 going forward, so stepping back
                                // from 13 returns to 9.
                                if (Globals.SelectedReader.modelName.IndexOf("7000") > -1)
                                    SelectedReaderConfigControl.SelectedIndex = 9;
                                break;
                            }
                    }                    
                }
                else if (Globals.SelectedReader.ReaderType == READERTYPE.RM)
                {
                    switch (selected_tab_idx)
                    {
                        case 2:
                        case 7:
                            {
                                SelectedReaderConfigControl.SelectedIndex = selected_tab_idx - 1;
                                break;
                            }
                        // RM readers go forward from 8 past tabs 9 to 14, so landing on 13 falls
                        // back to 8.
                        case 13:
                            {
                                SelectedReaderConfigControl.SelectedIndex = 8;
                                break;
                            }
                    }
                }
                else 
                {
                    switch (selected_tab_idx)
                    {
                        // Other readers skip tab 6 going forward, so landing on it steps back to
                        // 5.
                        case 6:
                            {
                                SelectedReaderConfigControl.SelectedIndex = selected_tab_idx - 1;
                                break;
                            }
                        // Coming back from 14, a visible Scanner tab is kept and its grid
                        // refreshed; otherwise the step continues back to 12.
                        case 13:
                            {
                                if (ScannerConfigTabItem.Visibility == System.Windows.Visibility.Visible)
                                {
                                    UpdateScannerSettingsUIGrid();
                                    SelectedReaderConfigControl.SelectedIndex = 13;
                                }
                                else
                                {
                                    SelectedReaderConfigControl.SelectedIndex = 12;
                                }                                
                                break;
                            }
                        // Other readers jump from 8 past tabs 9 to 11 going forward, so 11 falls
                        // back to 8.
                        case 11: 
                            {
                                SelectedReaderConfigControl.SelectedIndex = 8;
                                break;
                            }

                    }
                }

                // Whatever path led to tab 12, the online SDF control is refreshed on arrival.
                if (SelectedReaderConfigControl.SelectedIndex == 12)
                {
                    sdfOnlineCtrl.UpdateOnlineSDFControlUI();
                }

                // Backing from Save lands on Misc (14). It refreshes the scanner grid when that
                // tab is shown, otherwise it returns to the last tab shown before Scanner for
                // this reader type.
                if (SelectedReaderConfigControl.SelectedIndex == 14)
                {
                    if (ScannerConfigTabItem.Visibility == System.Windows.Visibility.Visible)
                    {
                        UpdateScannerSettingsUIGrid();
                    } 
                    else
                    {
                        if (Globals.SelectedReader.ReaderType == READERTYPE.FX)
                            SelectedReaderConfigControl.SelectedIndex = Globals.SelectedReader.modelName.IndexOf("7000") > -1 ? 9 : 11;
                        else if (Globals.SelectedReader.ReaderType == READERTYPE.RM)
                            SelectedReaderConfigControl.SelectedIndex = 8;
                        else
                        {
                            SelectedReaderConfigControl.SelectedIndex = 12;
                            sdfOnlineCtrl.UpdateOnlineSDFControlUI();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Steps forward one tab and corrects the landing index for skipped tabs per reader type;
        /// the final checks then handle tabs 13 and 14. Example for an RM reader on 8: the step
        /// gives 9, which maps to 14, and the final else-if moves 14 to 15, so RM readers go from 8
        /// straight to 15.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            SelectedReaderConfigControl.SelectedIndex = SelectedReaderConfigControl.SelectedIndex + 1;

            Int32 selected_tab_idx = SelectedReaderConfigControl.SelectedIndex;

            if (Globals.SelectedReader.ReaderType == READERTYPE.FX)
            {
                switch(selected_tab_idx)
                {
                    case 2:
                    case 7:
                    {
                        SelectedReaderConfigControl.SelectedIndex = selected_tab_idx + 1;
                        break;
                    } 
                    case 10:
                    {
                        // FX models whose name contains 7000 skip from 10 straight to 13.
                        if (Globals.SelectedReader.modelName.IndexOf("7000") > -1)
                            SelectedReaderConfigControl.SelectedIndex = 13;
                        break;
                    }
                }
            }
            else if (Globals.SelectedReader.ReaderType == READERTYPE.RM)
            {
                switch (selected_tab_idx)
                {
                    case 2:
                    case 7:
                        {
                            SelectedReaderConfigControl.SelectedIndex = selected_tab_idx + 1;
                            break;
                        }
                    case 9:
                        {
                            SelectedReaderConfigControl.SelectedIndex = 14;
                            break;
                        }
                }
            }
            else 
            {
                switch (selected_tab_idx)
                {
                    // Other readers skip tab 6: landing on it moves on to 7.
                    case 6:
                        {
                            SelectedReaderConfigControl.SelectedIndex = 7;
                            break;
                        }
                    case 9:
                        {
                            // Landing on 9 jumps to 12, skipping tabs 9 to 11.
                            SelectedReaderConfigControl.SelectedIndex = 12;
                            break;
                        }
                }
            }

            if (SelectedReaderConfigControl.SelectedIndex == 12)
            {
                sdfOnlineCtrl.UpdateOnlineSDFControlUI();
            }

            // With the scanner tab hidden the step moves on to 14 and, because the next check is
            // an else branch, stays there; landing on 14 directly instead continues to 15.
            if (SelectedReaderConfigControl.SelectedIndex == 13)
            {
                if (ScannerConfigTabItem.Visibility == System.Windows.Visibility.Visible)
                {
                    UpdateScannerSettingsUIGrid();
                }
                else
                {
                    SelectedReaderConfigControl.SelectedIndex = 14;
                }
            }
            else if (SelectedReaderConfigControl.SelectedIndex == 14)
                SelectedReaderConfigControl.SelectedIndex = 15;

        }

        /// <summary>
        /// Runs on every load. It subscribes for reader events, resets to the first step, shows
        /// tabs for the reader type, resets the scanner grid and decides whether the scanner tab
        /// appears. Every exception in this sequence is swallowed, so a failure partway leaves the
        /// later steps undone.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                _unsubscriber = Globals.ConnectedReaders.Subscribe(this);
                SelectedReaderConfigControl.SelectedIndex = 1;
                if (Globals.SelectedReader != null)
                {
                    RefreshUI();
                    BitmapImage connectedReaderImageSource = new BitmapImage();
                    connectedReaderImageSource.BeginInit();
                    connectedReaderImageSource.UriSource = new Uri(Globals.SelectedReader.ImagePath, UriKind.RelativeOrAbsolute);
                    connectedReaderImageSource.EndInit();
                    ReaderImage.Source = connectedReaderImageSource;
                    ReaderNameLabel.Text = Globals.SelectedReader.FriendlyName;

                    // FX readers set the disconnected icon again here, repeating the choice
                    // RefreshUI has just made.
                    if (Globals.SelectedReader.ReaderType == READERTYPE.FX)
                    {
                        if (Globals.SelectedReader.IsConnected)
                            ConnectionIcon.Visibility = Visibility.Collapsed;
                        else
                            ConnectionIcon.Visibility = Visibility.Visible;

                        SDFTabItem.Visibility = Visibility.Collapsed;
                        GeneralSettingsTabItem.Visibility = Visibility.Collapsed;
                        GPOTabItem.Visibility = Visibility.Visible;
                        PrefilterTabItem.Visibility = Visibility.Collapsed;
                        CommunicationTabControl.Visibility = Visibility.Visible;
                        LicenseManagaerTabItem.Visibility = Visibility.Visible;
                        ApplicationsTabItem.Visibility = Visibility.Visible;
                        // Models with 7000 in the name hide the license manager tab that was made
                        // visible just above.
                        if (Globals.SelectedReader.modelName.IndexOf("7000") > -1)
                        {
                            LicenseManagaerTabItem.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            LicenseManagaerTabItem.Visibility = Visibility.Visible;
                        }

                    }
                    else if (Globals.SelectedReader.ReaderType == READERTYPE.RM)
                    {
                        SDFTabItem.Visibility = Visibility.Collapsed;
                        GeneralSettingsTabItem.Visibility = Visibility.Collapsed;
                        GPOTabItem.Visibility = Visibility.Visible;
                        PrefilterTabItem.Visibility = Visibility.Collapsed;
                        CommunicationTabControl.Visibility = Visibility.Collapsed;
                        LicenseManagaerTabItem.Visibility = Visibility.Collapsed;
                        ApplicationsTabItem.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        SDFTabItem.Visibility = Visibility.Visible;
                        GeneralSettingsTabItem.Visibility = Visibility.Visible;
                        GPOTabItem.Visibility = Visibility.Collapsed;
                        PrefilterTabItem.Visibility = Visibility.Visible;
                        CommunicationTabControl.Visibility = Visibility.Collapsed;
                        LicenseManagaerTabItem.Visibility = Visibility.Collapsed;
                        ApplicationsTabItem.Visibility = Visibility.Collapsed;
                    }

                }

                // The grid is reset and hidden before the update handler is attached;
                // LoadOnlineScannerSettings then makes it visible again.
                scannerPropertyGrid.DeInit();
                scannerPropertyGrid.Visibility = System.Windows.Visibility.Collapsed;

                scannerPropertyGrid.OnlineFlowMode = false;
                scannerPropertyGrid.OnUpdateScannerSettingsGrid += ScannerPropertyGrid_OnUpdateScannerSettingsGrid;

                //Preload Scanner Settings
                if (LoadOnlineScannerSettings())
                {
                    // A Scanner object whose ID is "-1" hides the tab just as a missing one does.
                    if (Globals.SelectedReader.Scanner != null && Globals.SelectedReader.Scanner.ScannerID != "-1")
                    {
                        //add scanner grid
                        ScannerConfigTabItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ScannerConfigTabItem.Visibility = Visibility.Collapsed;
                    }                    
                }
                else
                {
                    ScannerConfigTabItem.Visibility = Visibility.Collapsed;
                }


            }
            catch
            { }
        }

        /// <summary>
        /// Disables and greys the GPO, Antenna, Advanced and Trigger tabs and their controls while
        /// the selected reader is disconnected. When the reader is connected, and also when no
        /// reader is selected, it re-enables them in black and hides the connection icon.
        /// </summary>
        private void RefreshUI()
        {
            if (Globals.SelectedReader != null && !Globals.SelectedReader.IsConnected)
            {
                ConnectionIcon.Visibility = Visibility.Visible;
                GPOTabItem.IsEnabled = false;
                GPOTabItem.Foreground = Brushes.DarkGray;
                AntennaTabItem.IsEnabled = false;
                AntennaTabItem.Foreground = Brushes.DarkGray;
                AdvancedTabItem.IsEnabled = false;
                AdvancedTabItem.Foreground = Brushes.DarkGray;
                TriggerTabItem.IsEnabled = false;
                TriggerTabItem.Foreground = Brushes.DarkGray;
                AntennaTabItem.IsEnabled = false;
                AntennaTabItem.Foreground = Brushes.DarkGray;
                AntennaControl.IsEnabled = false;
                TriggerControl.IsEnabled = false;
                GPOControl.IsEnabled = false;
                AdvancedControl.IsEnabled = false;
            }
            else
            {
                ConnectionIcon.Visibility = Visibility.Collapsed;
                GPOTabItem.IsEnabled = true;
                AntennaTabItem.IsEnabled = true;
                AdvancedTabItem.IsEnabled = true;
                TriggerTabItem.IsEnabled = true;
                AntennaTabItem.IsEnabled = true;
                GPOTabItem.Foreground = Brushes.Black;
                AntennaTabItem.Foreground = Brushes.Black;
                AdvancedTabItem.Foreground = Brushes.Black;
                TriggerTabItem.Foreground = Brushes.Black;
                AntennaTabItem.Foreground = Brushes.Black;
                AntennaControl.IsEnabled = true;
                TriggerControl.IsEnabled = true;
                GPOControl.IsEnabled = true;
                AdvancedControl.IsEnabled = true;

            }
        }

        /// <summary>
        /// Returns to the host's initial configuration panel; this needs configurationWrapper to
        /// have been set from a Configuration parent.
        /// </summary>
        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            configurationWrapper.ShowPanel("InitialConfiguration");
        }

        /// <summary>
        /// Hides the scanner grid whenever another tab is selected, which lets
        /// UpdateScannerSettingsUIGrid fetch again the next time the scanner tab is shown. After
        /// load it records the tab name globally and keeps the Previous and Next buttons in step
        /// with the position.
        /// </summary>
        private void SelectedReaderConfigControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ScannerConfigTabItem.Visibility == System.Windows.Visibility.Visible)
            {
                var TabControl1 = sender as TabControl;
                if (TabControl1 != null)
                {
                    // The selected item is cast to TabItem directly, so every item in the tab
                    // control is expected to be one.
                    if(((TabItem)TabControl1.SelectedItem).Name != "ScannerConfigTabItem")
                    {
                        scannerPropertyGrid.Visibility = Visibility.Collapsed;
                    }
                }
            }

            // Selection changes before the control has loaded stop after the grid check.
            if (!this.IsLoaded)
                return;

            Globals.SelectedConfigTabItem = ((TabItem)SelectedReaderConfigControl.SelectedItem).Name;

            var tabControl = sender as TabControl;

            if (tabControl == null)
                return;


            if (ReaderNameLabel != null && Globals.SelectedReader != null)
                ReaderNameLabel.Text = Globals.SelectedReader.FriendlyName;

            // Index 1 is the first step, matching the Previous button's own guard.
            if (tabControl.SelectedIndex <= 1)
            {
                PreviousBtn.IsEnabled = false;
                NextBtn.IsEnabled = true;
            }
            else
            {
                PreviousBtn.IsEnabled = true;
                NextBtn.IsEnabled = true;
            }

            // On the last item Next is disabled; this check runs after the first one, so it takes
            // precedence.
            if (tabControl.Items != null && tabControl.SelectedIndex >= tabControl.Items.Count - 1)
            {
                PreviousBtn.IsEnabled = true;
                NextBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Receives change notifications from Globals.ConnectedReaders; only
        /// ObservablePropertyChangedEventArgs are acted on.
        /// </summary>
        public void OnNext(PropertyChangedEventArgs value)
        {

            var additionalEventArgs = value as ObservablePropertyChangedEventArgs;
            if (additionalEventArgs == null)
            {
                return;
            }

            string eventname = additionalEventArgs.PropertyName;
            switch (eventname)
            {
                case "READ_NOTIFY":
                    break;
                case "AUTO_CONNECT":
                case "LOGIN":
                case "READER_DISCONNECT":
                case "RM_MODE":
                    RefreshUI();
                    // When no reader remains, or the reader has neither a normal nor an RM
                    // connection, the editor gives way to the reader configuration panel.
                    if (Globals.SelectedReader == null || (Globals.SelectedReader != null && !Globals.SelectedReader.IsConnected && !Globals.SelectedReader.IsRMConnected))
                        configurationWrapper.ShowPanel("ReaderConfiguration");
                    break;
                default:
                    break;
            }
                        
        }

        /// <summary>
        /// Error and completion notifications from the reader collection take no action.
        /// </summary>
        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        /// <summary>
        /// Ends the reader subscription and returns the grid to its offline, uninitialized state;
        /// Loaded subscribes again if the control is shown again.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_unsubscriber != null)
                _unsubscriber.Dispose();
            _unsubscriber = null;

            
            scannerPropertyGrid.OnlineFlowMode = false;
            scannerPropertyGrid.DeInit();
        }

        /// <summary>
        /// Opens the scanner grid and loads the online configuration named for the reader's RFD40
        /// variant, into a fresh onlineScannerObj built from the reader's serial number and model
        /// name. Returns false when no reader is selected or the model is not one of the three
        /// RFD40 variants, which keeps the scanner tab hidden. The close handler is attached on
        /// every call.
        /// </summary>
        private bool LoadOnlineScannerSettings()
        {
            scannerPropertyGrid.CloseScannerPropGrid += ScannerPropertyGrid_CloseScannerPropGrid;
            scannerPropertyGrid.Visibility = Visibility.Visible;

            //Online Reader Flow
            if (Globals.SelectedReader != null)
            {
                RFD40Model currentRFD40Model = ScannerConfigManager.GetRFD40ScannerType(Globals.SelectedReader.Model);

                onlineScannerObj = new RFIDReaderTool.ConfigSettings.Models.Scanner(Globals.SelectedReader.SerialNumber, Globals.SelectedReader.modelName);
                if (currentRFD40Model == RFD40Model.RFD40_Standard)
                {
                    return scannerPropertyGrid.LoadOnlineConfig("RFD40-STANDARD-S", Globals.SelectedReader, ref onlineScannerObj);
                }
                else if (currentRFD40Model == RFD40Model.RFD40_Premium)
                {
                    return scannerPropertyGrid.LoadOnlineConfig("RFD40-PREMIUM-S", Globals.SelectedReader, ref onlineScannerObj);
                }
                else if (currentRFD40Model == RFD40Model.RFD40_Premium_Plus)
                {
                    return scannerPropertyGrid.LoadOnlineConfig("RFD40-PREMIUM-PLUS-S", Globals.SelectedReader, ref onlineScannerObj);
                }
            }
            return false;
        }

        /// <summary>
        /// After the grid closes, fetch results no longer reach this control until Loaded attaches
        /// the handler again.
        /// </summary>
        private void ScannerPropertyGrid_CloseScannerPropGrid(object sender, EventArgs e)
        {
            scannerPropertyGrid.OnUpdateScannerSettingsGrid -= ScannerPropertyGrid_OnUpdateScannerSettingsGrid;
            scannerPropertyGrid.OnlineFlowMode = false;
            scannerPropertyGrid.DeInit();
        }

        private void SDFConfigTabItem_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ScannerConfigTabItem_GotFocus(object sender, RoutedEventArgs e)
        {
            //Get the latest Scanner Settings when Scanner Configuration Tab is clicked
            if(ScannerConfigTabItem.Visibility == System.Windows.Visibility.Visible)
            {
                UpdateScannerSettingsUIGrid();
            }   
        }

        /// <summary>
        /// Starts a background fetch only while the grid is hidden and no fetch is running. The
        /// progress bar is shown either way and is hidden again by the update handler or the
        /// not-found path. Example: clicking the scanner tab twice during one fetch shows the bar
        /// and starts one task, because the second call finds the flag set.
        /// </summary>
        private void UpdateScannerSettingsUIGrid()
        {
            if (scannerPropertyGrid.Visibility != System.Windows.Visibility.Visible)
            {
                if (updateprogressbar.Visibility == Visibility.Collapsed)
                    updateprogressbar.Visibility = Visibility.Visible;

                if (!OnlineScannerSettingsLoadingInProgress)
                {
                    OnlineScannerSettingsLoadingInProgress = true;                    
                    if (Globals.SelectedReader != null && Globals.SelectedReader.Scanner != null)
                    {
                        //Show Wait Loader and get Scanner Settings in Background
                        Task.Run(() =>
                        {                            
                            // Runs off the UI thread so the fetch does not block the window; the
                            // result handler marshals back through Globals.UIDispatcher.
                            scannerPropertyGrid.GetOnlineScannerSettings();
                        });
                    }
                    else
                    {
                        // Without a reader or scanner the flag is cleared at once, so a later
                        // attempt can retry.
                        updateprogressbar.Visibility = Visibility.Collapsed;
                        OnlineScannerSettingsLoadingInProgress = false;
                        ScannerPropertyGrid.ShowErrorMessage("Error loading scanner settings, SSI scanner not found.");
                    }
                }
            }
        }

        /// <summary>
        /// Handles fetch results, which may arrive from the background task, by running all UI work
        /// synchronously on Globals.UIDispatcher. Success shows the attributes in the online grid
        /// and reveals it; any other status shows a reconnect error. Both paths clear the
        /// in-progress flag so the next visit to the scanner tab can fetch again.
        /// </summary>
        private void ScannerPropertyGrid_OnUpdateScannerSettingsGrid(List<KeyValuePair<int, RSMAttribute>> attributeList, int outStatus)
        {
            Globals.UIDispatcher.Invoke(() =>
            {                

                if (outStatus == STATUS_SUCCESS)
                {
                    scannerPropertyGrid.ShowOnlineGrid(ref EditReaderConfiguration.onlineScannerObj, attributeList);

                    if (updateprogressbar.Visibility == Visibility.Visible)
                        updateprogressbar.Visibility = Visibility.Collapsed;

                    if (scannerPropertyGrid.Visibility == Visibility.Collapsed)
                        scannerPropertyGrid.Visibility = Visibility.Visible;

                    OnlineScannerSettingsLoadingInProgress = false;
                }
                else
                {
                    updateprogressbar.Visibility = Visibility.Collapsed;
                    OnlineScannerSettingsLoadingInProgress = false;
                    ScannerPropertyGrid.ShowErrorMessage("Error loading scanner settings, Please reconnect!");
                }
            });
        }

        /// <summary>
        /// Clicking the SDF tab refreshes the online SDF control, as navigating to tab 12 does.
        /// </summary>
        private void SDFTab_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            sdfOnlineCtrl.UpdateOnlineSDFControlUI();
        }
    }
}
