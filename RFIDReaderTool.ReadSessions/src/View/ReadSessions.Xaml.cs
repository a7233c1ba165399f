/*
 * Runs the WPF read-session view. It starts and stops inventory through ReadSessionsViewModel,
 * shows the tag rows and counters that a ReaderEventsProcessor gathers, and lets the user narrow
 * the rows by EPC, RSSI, time last seen, displayed reader, or an asset tag CSV held in the
 * processor's assetTagDatabase. Three DispatcherTimers poll the processor for counters, reader
 * metrics and the tag list, and each one stops itself on a tick where Globals.IsInventoryRunning
 * is false. The view subscribes to Globals.ConnectedReaders on load to react to reader connect,
 * disconnect, enable and inventory-stop notifications, and it unsubscribes on unload. State shared
 * with other views lives in the static Globals and ExportSessions, and almost all of the work here
 * runs on Globals.UIDispatcher.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Data;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.ReadSessions.ViewModel;
using RFIDReaderTool.ReadSessions.Converters;
using RFIDReaderTool.Controls;
using System.Windows.Media.Imaging;
using Symbol.RFID.SDK.Domain.Reader;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.Reflection;
using System.Data;
using Microsoft.Win32;
using System.Text;

namespace RFIDReaderTool.ReadSessions.View
{
    public partial class ReadSessions : UserControl, IObserver<PropertyChangedEventArgs>, INotifyPropertyChanged
    {
        /// <summary>
        /// Token returned by Globals.ConnectedReaders.Subscribe in UserControl_Loaded.
        /// UserControl_Unloaded disposes it and sets it to null, so OnNext only hears reader
        /// notifications while the control is loaded.
        /// </summary>
        private IDisposable _unsubscriber;

        /// <summary>
        /// Backing store for SelectedTagID. DataVisualizationThread reads this field directly to
        /// seed a newly opened popup with the current selection.
        /// </summary>
        private string selectedTagID = string.Empty;

        /// <summary>
        /// Id of the first selected row in tagDataListView. The data visualization popup follows it
        /// through PropertyChanged; it is set to "" when the grid is empty or nothing is selected,
        /// and on Clear.
        /// </summary>
        public string SelectedTagID
        {
            get { return selectedTagID; }
            // The setter raises PropertyChanged on every assignment, even when the value is
            // unchanged. Setting "" or reselecting the same tag therefore still reaches
            // DataVisualization_PropertyChanged while the popup is subscribed.
            set
            {
                selectedTagID = value;
                RaisePropertyChangedEvent();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the name of the calling member, so a call from the
        /// SelectedTagID setter raises "SelectedTagID". DataVisualizationThread passes the name
        /// explicitly because it calls from outside that property.
        /// </summary>
        protected void RaisePropertyChangedEvent([CallerMemberName] string propertyName = null)
        {
            // Does nothing when no handler is attached. The popup thread attaches and detaches its
            // handler as the popup opens and closes.
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs arg = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, arg);
            }
        }

        /// <summary>
        /// Dependency property so that XAML can bind ATL image visibility. Its default is Hidden;
        /// an asset file selection sets it to Visible and RemoveATLFilterButton_Click sets it back
        /// to Hidden.
        /// </summary>
        public static readonly DependencyProperty ShowAtlImageProperty = DependencyProperty.Register("ShowAtlImage", typeof(Visibility), typeof(ReadSessions), new UIPropertyMetadata(Visibility.Hidden));
        protected Visibility ShowAtlImage
        {
            get { return (Visibility)GetValue(ShowAtlImageProperty); }
            set { SetValue(ShowAtlImageProperty, value); }
        }

        public class BoolStringClass
        {
            public string ColumnName { get; set; }
            public int ColumnValue { get; set; }
        }
        protected ObservableCollection<BoolStringClass> ColumnList { get; set; }

        /// <summary>
        /// Property names of the tag columns to show. tagDataListView_AutoGeneratedColumns
        /// collapses any generated column whose header is not in this array, apart from a special
        /// case for TagEvent. UpdateColumns rebuilds the array from the columns that are visible at
        /// the time it runs.
        /// </summary>
        private string[] selectedColumns = new string[] { "TagID", "Count", "FirstSeen", "LastSeen", "RSSI" };

        /// <summary>
        /// The currentAtl* fields hold the asset whose image atlImage shows. ShowImage and
        /// atlImageContainer_Click copy them into the enlarged asset popup, metricsTimer_Tick and
        /// the row selection handler overwrite them, and clearSessionButton_Click empties them.
        /// </summary>
        private string currentAtlImageFile = string.Empty;
        private string currentAtlLogoFile = string.Empty;
        private string currentAtlAssetName = string.Empty;
        private string currentAtlAssetTopText = string.Empty;
        private string currentAtlAssetBottomText = string.Empty;
        /// <summary>
        /// metricsTimer, readerListTimer and tagListTimer are started together by startTimers and
        /// stopped together by stopTimers. The tick handlers of the list timers retune their own
        /// intervals from the unique tag count.
        /// </summary>
        private DispatcherTimer metricsTimer;
        private DispatcherTimer readerListTimer;
        private DispatcherTimer tagListTimer;
        private DispatcherTimer columnPopupTimer;
        /// <summary>
        /// Start of the current run. Elapsed time, the ResetUI read rate and both
        /// NO_TAG_FOUND_WITHIN GPO checks measure from it; starting inventory and clearing the
        /// session reset it to now.
        /// </summary>
        private DateTime m_InventoryStartTime = DateTime.Now;
        /// <summary>
        /// Column widths in pixels before scaling by Globals.UI_Scale_Factor. tagIdColumnWidth only
        /// grows, up to 280, in tagDataListView_LoadingRow; clearSessionButton_Click sets it back
        /// to 120.
        /// </summary>
        private double tagIdColumnWidth = 240;
        private double tidColumnWidth = 360;
        private double userDataColumnWidth = 320;
        /// <summary>
        /// isAtlMode is always assigned together with readerEventsProcessor.isAtlMode.
        /// isAtlModeFName decides whether the Friendly Name column is shown while ATL mode is on.
        /// </summary>
        private bool isAtlMode;
        private bool isAtlModeFName;
        private Brush currentATLAssetForeground;
        private Brush currentATLAssetBackground;
        /// <summary>
        /// Help document, built once by InitHelp and handed back to the parent window on each later
        /// visit.
        /// </summary>
        private RichTextBox helpDialog;
        /// <summary>
        /// This window is created on its own STA thread in DataVisualizationThread. Any access to
        /// it from here goes through its Dispatcher.
        /// </summary>
        private DataVisualizationControl dataVisualizationPopup;
        private ReaderEventsProcessor readerEventsProcessor;
        private ReadSessionsViewModel readSessionsViewModel;
        private AccessOperationsControl writePopup;
        /// <summary>
        /// Metric views of the connected readers, split by isAARDevice. Each refresh rebuilds them
        /// as new lists.
        /// </summary>
        private List<DataView> ATRConnectedReaders;
        private List<DataView> FXConnectedReaders;
        /// <summary>
        /// The prev* fields hold the last values written to the counters. metricsTimer_Tick
        /// compares against them to skip redundant text updates and render flushes, and the
        /// data-displayed handlers update them alongside the text.
        /// </summary>
        private uint prevReads;
        private uint prevTotalTagCount;
        private uint prevTotalAtlCount;
        private uint prevTotalReadRate;
        /// <summary>
        /// Set while OnNext handles a trigger-ended stop. It keeps the stop that OnNext runs from
        /// being started a second time by a re-entrant notification.
        /// </summary>
        private bool triggerBasedStopInProgress;
        private AssetTagImageControl assetTagImagePopup;

        /// <summary>
        /// Binds the reader combos and the tag grid, then creates the timers. The DispatcherTimer
        /// overload that takes a handler and a dispatcher starts each timer at once. The three
        /// refresh timers stop themselves on their first tick if no inventory is running, and
        /// columnPopupTimer stops itself on its first tick. Any exception here is swallowed, which
        /// can leave later fields null.
        /// </summary>
        public ReadSessions()
        {
            InitializeComponent();
            try
            {
                readSessionsViewModel = new ReadSessionsViewModel();
                // ExportSessions is static, so this flag stays on for every export made later in
                // the process.
                ExportSessions.SaveReaderInfoInTagFile = true;
                SelectedReadersCombo.ItemsSource = Globals.ConnectedReaders;
                SelectedReadersCombo.Text = this.ReaderFilterText();
                SelectedReadersCombo.IsEnabled = Globals.ConnectedReaders.Count > 0;
                // Makes this control the binding source for the XAML, which reaches properties
                // such as SelectedTagID and ShowAtlImage.
                DataContext = this;
                connectedReaderAntennas.ItemsSource = Globals.ConnectedReaders;
                connectedReaderGPIO.ItemsSource = Globals.ConnectedReaders;

                readerEventsProcessor = new ReaderEventsProcessor();
                // The grid is bound to the processor's current Items array rather than to a live
                // collection. After each UpdateTagList, code throughout this class assigns
                // ItemsSource again so that the grid shows the new rows.
                tagDataListView.ItemsSource = readerEventsProcessor.TagDataItems.Items;

                // Initialize timers
                metricsTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 67), DispatcherPriority.Send, metricsTimer_Tick, Globals.UIDispatcher);

                // Refresh reader list based on # tags found
                readerListTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), DispatcherPriority.DataBind, readerListTimer_Tick, Globals.UIDispatcher);

                // Refresh tag list based on # tags found
                tagListTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 334), DispatcherPriority.Background, tagListTimer_Tick, Globals.UIDispatcher);

                // Popup automatically closes after 5 seconds of inactivity
                columnPopupTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 5, 0), DispatcherPriority.Background, columnPopupTimer_Tick, Globals.UIDispatcher);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows the metrics of connected AAR readers in ATRReaderListView and collapses the list
        /// when there are none. Exceptions are swallowed, for example when a reader changes while
        /// the query runs.
        /// </summary>
        private void RefreshATRReaderListView()
        {
            try
            {
                ATRConnectedReaders = Globals.ConnectedReaders.Where(p => p.isAARDevice == true && p.IsConnected == true).Select(p => p.ReaderMetricsDataView).ToList();

                if (ATRConnectedReaders != null && ATRConnectedReaders.Count > 0)
                {
                    ATRReaderListView.ItemsSource = ATRConnectedReaders;
                    ATRReaderListView.Visibility = Visibility.Visible;
                }
                else
                {
                    ATRReaderListView.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same as RefreshATRReaderListView but for connected non-AAR readers. Items.Refresh
        /// redraws rows that are still bound to earlier metric views.
        /// </summary>
        private void RefreshReaderListView()
        {
            try
            {
                FXConnectedReaders = Globals.ConnectedReaders.Where(p => p.isAARDevice == false && p.IsConnected == true).Select(p => p.ReaderMetricsDataView).ToList();

                if (FXConnectedReaders != null && FXConnectedReaders.Count > 0)
                {
                    readerListView.ItemsSource = FXConnectedReaders;
                    readerListView.Items.Refresh();
                    readerListView.Visibility = Visibility.Visible;
                }
                else
                {
                    readerListView.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// With no connected reader the whole control is disabled, not just the reader grid. The
        /// control is enabled again as soon as any reader reports IsConnected.
        /// </summary>
        private void RefreshConnectedReadersGrid()
        {
            if (Globals.ConnectedReaders.FirstOrDefault(p => p.IsConnected == true) == null)
            {
                connectedReadersGrid.Visibility = Visibility.Collapsed;
                this.IsEnabled = false;
            }
            else
            {
                connectedReadersGrid.Visibility = Visibility.Visible;
                this.IsEnabled = true;
            }
        }
        /// <summary>
        /// Re-syncs everything with Globals.ConnectedReaders, because readers may have changed
        /// while the view was away. The tag list rebuild, the ATL file scan and the antenna refresh
        /// are queued on the dispatcher, so they run after this handler returns.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            bool hasEnabledReader = false;

            try
            {
                this.RefreshATRReaderListView();
                this.RefreshReaderListView();
                this.RefreshConnectedReadersGrid();

                SelectedReadersCombo.ItemsSource = Globals.ConnectedReaders;
                SelectedReadersCombo.Text = this.ReaderFilterText();
                SelectedReadersCombo.IsEnabled = Globals.ConnectedReaders.Count > 0;
                connectedReaderAntennas.ItemsSource = Globals.ConnectedReaders;
                connectedReaderGPIO.ItemsSource = Globals.ConnectedReaders;

                // Subscribing here and disposing in Unloaded limits OnNext to the time the view is
                // loaded.
                _unsubscriber = Globals.ConnectedReaders.Subscribe(this);

                // Deferred with BeginInvoke so that the processor's rebuild and the first counter
                // update happen after loading completes. The grid source is only replaced when the
                // rebuilt list is non-empty.
                Globals.UIDispatcher.BeginInvoke(new Action(() =>
                {
                    if (readerEventsProcessor != null)
                    {
                        readerEventsProcessor.UpdateTagList();
                        metricsTimer_Tick(null, null);
                        if (readerEventsProcessor.TagDataItems.Items != null && readerEventsProcessor.TagDataItems.Items.Length > 0)
                        {
                            tagDataListView.ItemsSource = readerEventsProcessor.TagDataItems.Items;
                        }
                    }
                }));

                // Looks for any enabled reader and stops at the first one. On each pass before
                // that, the first HHC reader in the collection, if there is one, is told to start
                // battery readings.
                foreach (IReader reader in Globals.ConnectedReaders)
                {
                    IReader rfidreader = Globals.ConnectedReaders.FirstOrDefault(ee => ee.ReaderType == READERTYPE.READER_TYPE_HHC);
                    if (rfidreader != null)
                    {
                        rfidreader.StartGetBatteryLevel();
                    }
                    if (reader.IsEnabled)
                    {
                        hasEnabledReader = true;
                        break;
                    }
                }

                if (Globals.ConnectedReaders != null)
                {
                    // The GPIO tab is shown only when an FX or INDY reader is present. box3 is
                    // shown when some reader has IsRMConnected set while IsConnected is false.
                    connectedReaderGPIOTab.Visibility = Globals.ConnectedReaders.FirstOrDefault(ee => ee.ReaderType == READERTYPE.READER_TYPE_FX || ee.ReaderType == READERTYPE.READER_TYPE_INDY) != null ? Visibility.Visible : Visibility.Collapsed;
                    box3.Visibility = Globals.ConnectedReaders.FirstOrDefault(ee => ee.IsConnected == false && ee.IsRMConnected == true) != null ? Visibility.Visible : Visibility.Collapsed;
                }

                // enable or disable inventory buttons
                inventoryButton.IsEnabled = hasEnabledReader;

                // show or hide the battery level readerings for HH readers
                bool ATR_Connected = Globals.ConnectedReaders.FirstOrDefault(ee => ee.ReaderType == READERTYPE.READER_TYPE_HHC) != null;
                // Hidden, not Collapsed, so the tab selector keeps its layout space when no HHC
                // reader is present.
                connectedReaderTabSelector.Visibility = (ATR_Connected == true ? Visibility.Visible : Visibility.Hidden);

                SelectedReadersCombo.Text = this.ReaderFilterText();

                // automatically start inventory if no readers are selected from config file
                if (e.Source == this && hasEnabledReader && Globals.AutoStartInventory && Globals.IsInventoryRunning == false)
                {
                    // Auto-start requires that this control is the event's source, that an enabled
                    // reader exists, that the global flag is set and that no inventory is running.
                    // The grid is enabled only if the start succeeded or rows already exist.
                    inventoryButton_Click(this, null);
                    tagDataListView.IsEnabled = Globals.IsInventoryRunning || readerEventsProcessor.TagDataItems.Count > 0;
                }
                // Cleared whatever the outcome, so at most the first load after the flag is set
                // attempts an auto-start.
                Globals.AutoStartInventory = false;

                // load the ATL dropdown
                AssetTagListFilesCombo.IsEnabled = false;
                // Building the list opens and reads CSV files, so it waits until the application
                // is idle. The combo stays disabled meanwhile, which prevents a selection against
                // a half-built list.
                Globals.UIDispatcher.BeginInvoke(new Action(() =>
                {
                    this.PopulateAssetTagListFilesCombo();
                    AssetTagListFilesCombo.IsEnabled = true;
                }), DispatcherPriority.ApplicationIdle);

                // Antenna rows are redrawn once the UI is idle, after the bindings set above have
                // settled.
                Globals.UIDispatcher.BeginInvoke(new Action(() =>
                {
                    connectedReaderAntennas.Items.Refresh();
                }), DispatcherPriority.ApplicationIdle);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Redraws the reader lists and combo after a reader change and recomputes the combo text,
        /// because the display flags of the readers may have changed.
        /// </summary>
        void RefreshConnectedReaderLists()
        {
            readerListView.Items.Refresh();
            ATRReaderListView.Items.Refresh();
            SelectedReadersCombo.Items.Refresh();
            SelectedReadersCombo.Text = this.ReaderFilterText();
        }
        /// <summary>
        /// Ends the observer subscription, closes any open tag edit window and stops battery
        /// readings on HHC readers. The timers keep running until a tick sees no inventory.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_unsubscriber != null)
            {
                _unsubscriber.Dispose();
            }
            _unsubscriber = null;

            if (writePopup != null)
            {
                writePopup.CloseWindow();
            }

            // stop battery level readings for the HH readers
            if (Globals.ConnectedReaders != null && Globals.ConnectedReaders.Count > 0)
            {
                // On every pass, the first HHC reader is cast to HHReader and asked to stop
                // battery readings, so the call repeats once for each connected reader.
                foreach (IReader reader in Globals.ConnectedReaders)
                {
                    IReader rfidreader = Globals.ConnectedReaders.FirstOrDefault(ee => ee.ReaderType == READERTYPE.READER_TYPE_HHC);
                    if (rfidreader != null)
                    {
                        ((HHReader)rfidreader).StopGetBatteryLevel();
                    }
                }
            }
        }

        /// <summary>
        /// Only the change to visible refreshes the help pane. Exceptions, including a parent
        /// window that does not implement IMainUI, are swallowed here.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if ((bool)e.NewValue)
                {
                    // show the reading help in the info pane
                    InitHelp();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The parent window must implement IMainUI. The help title is set synchronously; the
        /// reader controls and help content are updated later at Background priority. The RTF is
        /// loaded from an entry-assembly resource only on the first call and is cached in
        /// helpDialog.
        /// </summary>
        private void InitHelp()
        {
            IMainUI parentWindow = Window.GetWindow(this) as IMainUI;

            Globals.UIDispatcher.Invoke(new Action(() =>
            {
                parentWindow.SetHelpWith123RFIDText("Help with Reading");
            }));

            Globals.UIDispatcher.BeginInvoke(new Action(() =>
            {
                connectedReaderTabSelector.Visibility = Globals.ConnectedReaders.Count > 0 ? Visibility.Visible : Visibility.Hidden;
                SelectedReadersCombo.IsEnabled = Globals.ConnectedReaders.Count > 0;

                if (helpDialog == null)
                {
                    RichTextBox rtb = new RichTextBox
                    {
                        Background = Brushes.Transparent,
                        BorderBrush = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        IsReadOnly = true
                    };

                    var sr = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.Reading.rtf");
                    // SelectAll followed by Selection.Load replaces the whole empty document with
                    // the RTF stream instead of inserting it at the caret.
                    rtb.SelectAll();
                    rtb.Selection.Load(sr, DataFormats.Rtf);

                    helpDialog = rtb;
                }
                parentWindow.SetHelpWith123RFIDContent(helpDialog);
            }), DispatcherPriority.Background);
        }


        /// <summary>
        /// Starts all three refresh timers. Each one keeps ticking only while
        /// Globals.IsInventoryRunning stays true.
        /// </summary>
        private void startTimers()
        {
            metricsTimer.Start();
            readerListTimer.Start();
            tagListTimer.Start();
        }

        private void stopTimers()
        {
            metricsTimer.Stop();
            readerListTimer.Stop();
            tagListTimer.Stop();
        }

        /// <summary>
        /// Updates the elapsed time, unique count, read count, read rate and ATL image from the
        /// processor. Besides the timer, RefreshUI, the Loaded handler and the stop sequence call
        /// it directly with null arguments. It then resets the UI when no reader is left and checks
        /// the NO_TAG_FOUND_WITHIN GPO rule.
        /// </summary>
        private void metricsTimer_Tick(object sender, EventArgs args)
        {
            try
            {
                if (Globals.IsInventoryRunning)
                {
                    // The "dd\:hh\:mm\:ss" format gives days:hours:minutes:seconds. For example, 1
                    // h 2 min 5 s reads "00:01:02:05".
                    elapsedTimeLabel.Content = "Running Time: " + (DateTime.Now - m_InventoryStartTime).ToString(@"dd\:hh\:mm\:ss");
                }
                else {
                    // The timer stops on the first tick after inventory ends. Direct calls still
                    // update the counters below.
                    metricsTimer.Stop();
                }

                uint currentTagCount = readerEventsProcessor.UniqueTagCount;

                // The unique count is rewritten when it is zero, when it or the ATL total has
                // changed, or when the shown text does not match the current mode's format, such
                // as just after switching ATL mode. ATL mode shows found/total, for example 5 of
                // 12 as "5/12"; otherwise "N0" formatting applies, for example 1234 as "1,234"
                // under en-US.
                if (currentTagCount == 0 || (prevReads != currentTagCount || prevTotalAtlCount != readerEventsProcessor.TotalAtlCount || 
                    (isAtlMode  && (uniqueTagCount.Text != currentTagCount.ToString() + "/" + readerEventsProcessor.TotalAtlCount.ToString()) ||
                    (!isAtlMode && (uniqueTagCount.Text != currentTagCount.ToString("N0"))))))
                {
                    prevReads = currentTagCount;
                    if (isAtlMode)
                    {
                        prevTotalAtlCount = readerEventsProcessor.TotalAtlCount;
                        uniqueTagCount.Text = currentTagCount.ToString() + "/" + readerEventsProcessor.TotalAtlCount.ToString();
                    }
                    else
                    {
                        uniqueTagCount.Text = currentTagCount.ToString("N0");
                    }
                    // A synchronous empty Invoke at Render priority makes the dispatcher first run
                    // the pending work at Render priority and above. The new count is therefore
                    // laid out and drawn before the tick goes on.
                    uniqueTagCount.Dispatcher.Invoke(new Action(() => { }), DispatcherPriority.Render);
                }

                if (prevTotalTagCount != readerEventsProcessor.TotalTagCount)
                {
                    prevTotalTagCount = readerEventsProcessor.TotalTagCount;
                    readCount.Text = readerEventsProcessor.TotalTagCount.ToString("N0");
                    readCount.Dispatcher.Invoke(new Action(() => { }), DispatcherPriority.Render);
                }

                // The read rate is also rewritten when its text differs from the expected value,
                // for example after another handler has changed it.
                if (prevTotalReadRate != readerEventsProcessor.TotalReadRate || (readRate.Text != readerEventsProcessor.TotalReadRate.ToString("N0")))
                {
                    prevTotalReadRate = readerEventsProcessor.TotalReadRate;
                    readRate.Text = readerEventsProcessor.TotalReadRate.ToString("N0");
                    readRate.Dispatcher.Invoke(new Action(() => { }), DispatcherPriority.Render);
                }

                // In ATL mode the processor's AtlAssetTag drives the image panel. An asset is
                // taken over only if its image name has at least 4 characters and differs from the
                // one shown, and the panel stays visible only while the current image name has 4
                // or more characters.
                if (isAtlMode)
                {
                    if (readerEventsProcessor.AtlAssetTag != null && readerEventsProcessor.AtlAssetTag.AssetImageFileName.Length >= 4 && currentAtlImageFile != readerEventsProcessor.AtlAssetTag.AssetImageFileName)
                    {
                        currentAtlImageFile = readerEventsProcessor.AtlAssetTag.AssetImageFileName;
                        currentAtlLogoFile = readerEventsProcessor.AtlAssetTag.AssetLogoFileName;
                        currentAtlAssetName = readerEventsProcessor.AtlAssetTag.FriendlyName;
                        currentAtlAssetTopText = readerEventsProcessor.AtlAssetTag.AssetTopText;
                        currentAtlAssetBottomText = readerEventsProcessor.AtlAssetTag.AssetBottomText;
                        currentATLAssetForeground = readerEventsProcessor.AtlAssetTag.AssetForeground;
                        currentATLAssetBackground = readerEventsProcessor.AtlAssetTag.AssetBackground;

                        ShowImage(currentAtlImageFile);
                    }

                    if (currentAtlImageFile.Length < 4)
                    {
                        atlImageContainer.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        atlImageContainer.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    atlImageContainer.Visibility = System.Windows.Visibility.Hidden;
                }

                // With no connected reader, ResetUI recomputes the counters from the rows and
                // restores the idle button state.
                if (Globals.ConnectedReaders.Count == 0)
                {
                    ResetUI();
                }

                // Runs on every tick. Once the threshold has passed with no tag found, the GPO is
                // set again on each later tick.
                TriggerNoneFoundInXSeconds();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Redraws the reader metric lists and slows itself down as the tag count grows. It stops
        /// the timer on a tick where inventory is not running, but still redraws once.
        /// </summary>
        private void readerListTimer_Tick(object sender, EventArgs args)
        {
            try
            {
                if (Globals.IsInventoryRunning == false)
                {
                    readerListTimer.Stop();
                }
                // adjust the speed at which the list gets refreshed based on the number of tags found
                try
                {
                    // The interval is 250 ms plus 1 ms per 600 unique tags, capped at 1000 ms. For
                    // example, 3,000 tags give 255 ms, and 450,000 or more give 1000 ms, which
                    // splits into sec = 1 and ms = 0.
                    int newInterval = (int)readerEventsProcessor.UniqueTagCount / 600 + 250;
                    if (newInterval > 1000)
                    {
                        newInterval = 1000;
                    }
                    int sec = newInterval / 1000;
                    int ms = newInterval % 1000;
                    readerListTimer.Interval = new TimeSpan(0, 0, 0, sec, ms);
                }
                catch (Exception)
                {
                }

                readerListView.Items.Refresh();
                ATRReaderListView.Items.Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebinds the tag grid to the processor's latest Items array and slows itself down as the
        /// tag count grows. It stops the timer on a tick where inventory is not running.
        /// </summary>
        private void tagListTimer_Tick(object sender, EventArgs args)
        {
            try
            {
                if (Globals.IsInventoryRunning == false)
                {
                    tagListTimer.Stop();
                }
                // adjust the speed at which the list gets refreshed based on the number of tags found
                try
                {
                    // The interval is 500 ms plus 1 ms per 300 unique tags, capped at 2500 ms. For
                    // example, 30,000 tags give 600 ms, and 600,000 or more give 2500 ms, which
                    // splits into 2 s and 500 ms.
                    int newInterval = (int)readerEventsProcessor.UniqueTagCount / 300 + 500;
                    if (newInterval > 2500)
                    {
                        newInterval = 2500;
                    }
                    int sec = newInterval / 1000;
                    int ms = newInterval % 1000;
                    tagListTimer.Interval = new TimeSpan(0, 0, 0, sec, ms);
                }
                catch (Exception)
                {
                }

                // The source is replaced whenever rows exist. An empty array replaces it only
                // while the EPC filter is on, so a filter that matches nothing empties the grid;
                // otherwise an empty list leaves the grid on its previous array.
                if (readerEventsProcessor.TagDataItems.Items != null && readerEventsProcessor.TagDataItems.Items.Length > 0)
                {
                    tagDataListView.ItemsSource = readerEventsProcessor.TagDataItems.Items;
                }
                else if (readerEventsProcessor.TagDataItems.Items.Length == 0 && readerEventsProcessor.fxTagFilter.FilterEpc)
                {
                    tagDataListView.ItemsSource = readerEventsProcessor.TagDataItems.Items;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs all three tick handlers once, outside the timers. While no inventory runs, each
        /// handler also stops its own timer, which is why inventoryButton_Click calls this before
        /// startTimers.
        /// </summary>
        private void RefreshUI()
        {
            metricsTimer_Tick(null, null);
            readerListTimer_Tick(null, null);
            tagListTimer_Tick(null, null);
        }

        /// <summary>
        /// Recomputes the counters from the rows themselves instead of the processor totals. The
        /// rate is the summed row counts divided by the seconds since m_InventoryStartTime; for
        /// example, 900 reads over 30 s give 30. Math.Abs keeps the divisor positive.
        /// </summary>
        private void ResetUI()
        {
            var rate = (uint)(readerEventsProcessor.TagDataItems.Sum(t => t.Count) / Math.Abs((DateTime.Now - m_InventoryStartTime).TotalSeconds));
            uniqueTagCount.Dispatcher.Invoke(new Action(() => {
                uniqueTagCount.Text = readerEventsProcessor.TagDataItems.Count.ToString();
            }));
            readCount.Dispatcher.Invoke(new Action(() => {
                readCount.Text = readerEventsProcessor.TagDataItems.Sum(t => t.Count).ToString("N0");
            }));
            readRate.Dispatcher.Invoke(new Action(() => {
                readRate.Text = rate.ToString("N0");
            }));

            // The idle START state is restored only when nothing is running and no reader is
            // connected. The button is then enabled only if some reader is enabled.
            if (Globals.IsInventoryRunning == false && Globals.ConnectedReaders.Count == 0)
            {
                inventoryButton.Content = "START";
                inventoryButton.Background = new SolidColorBrush(Color.FromArgb(255, 124, 179, 66));
                inventoryButton.IsEnabled = Globals.ConnectedReaders.Where(p => p.IsEnabled).Count() > 0 ? true : false;
                connectedReaderGPIO.IsEnabled = true;
                clearSessionButton.IsEnabled = true;
                exportButton.IsEnabled = true;
                tagDataListView.Items.Refresh();
                SelectedReadersCombo.Text = this.ReaderFilterText();
                SelectedReadersCombo.IsEnabled = Globals.ConnectedReaders.Count > 0;
            }

            if (Globals.ConnectedReaders != null)
            {
                connectedReaderGPIOTab.Visibility = Globals.ConnectedReaders.FirstOrDefault(ee => ee.ReaderType == READERTYPE.READER_TYPE_FX || ee.ReaderType == READERTYPE.READER_TYPE_INDY) != null ? Visibility.Visible : Visibility.Collapsed;
                box3.Visibility = Globals.ConnectedReaders.FirstOrDefault(ee => ee.IsConnected == false && ee.IsRMConnected == true) != null ? Visibility.Visible : Visibility.Collapsed;
            }

            // The block below re-syncs reader-dependent visibility and lists, the same way
            // UserControl_Loaded does.
            connectedReaderTabSelector.Visibility = Globals.ConnectedReaders.Count > 0 ? Visibility.Visible : Visibility.Hidden;
            connectedReaderAntennas.Items.Refresh();
            readerListView.Items.Refresh();
            connectedReaderGPIO.Items.Refresh();

            this.RefreshReaderListView();
            this.RefreshConnectedReadersGrid();
        }

        /// <summary>
        /// Toggles inventory. The view model's inventoryButton_Click does the reader work.
        /// Afterwards, Globals.IsInventoryRunning as read after that call picks the branch: true
        /// runs the stop sequence and false the start sequence. This method sets the flag on both
        /// paths.
        /// </summary>
        private void inventoryButton_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.AppStarting;

            // "STOPPING..." is set before the view model call. The empty Render-priority Invoke
            // makes it visible while the stop blocks the UI thread.
            if (Globals.IsInventoryRunning)
            {
                Globals.UIDispatcher.Invoke(new Action(() =>
                {
                    inventoryButton.Content = "STOPPING...";
                    inventoryButton.IsEnabled = false;
                }), DispatcherPriority.Normal);
                inventoryButton.Dispatcher.Invoke(new Action(() => { }), DispatcherPriority.Render);
            }
            tagDataListView.SelectedItem = null;
            readSessionsViewModel.inventoryButton_Click(sender, e);

            if (Globals.IsInventoryRunning == true)
            {
                Mouse.OverrideCursor = Cursors.AppStarting;
                // The timers are stopped first. The final counter updates are then pulled
                // explicitly below instead of by timer ticks.
                this.stopTimers();

                bool anyRunning = false;
                // safeguard against accessing a reader that has beed disconnected
                try
                {
                    // Reading IsInventoryRunning can throw for a reader that has gone away.
                    // anyRunning then stays false, and the view goes through the full stop.
                    anyRunning = Globals.ConnectedReaders.Count(t => t.IsInventoryRunning == true) > 0;
                }
                catch (Exception)
                {
                }

                // Cleared before the final ticks, so each metricsTimer_Tick call below skips the
                // elapsed time and stops its timer.
                Globals.IsInventoryRunning = false;

                if (!anyRunning)
                {
                    // Three synchronous metric updates 500 ms apart, which block this thread for
                    // about 1.5 s, let the counters pick up late values. The tag list is then
                    // rebuilt, and the buttons return to their idle state.
                    for (int i = 0; i < 3; i++)
                    {
                        Globals.UIDispatcher.Invoke(new Action(() =>
                        {
                            metricsTimer_Tick(null, null);
                        }), DispatcherPriority.Normal);
                        Thread.Sleep(500);
                    }
                    readerEventsProcessor.UpdateTagList();
                    Globals.UIDispatcher.Invoke(new Action(() =>
                    {
                        inventoryButton.Content = "START";
                        inventoryButton.Background = new SolidColorBrush(Color.FromArgb(255, 124, 179, 66));
                        // START is enabled only if at least one reader is enabled.
                        inventoryButton.IsEnabled = Globals.ConnectedReaders.Count(p => p.IsEnabled == true) > 0 ? true : false;
                        connectedReaderGPIO.IsEnabled = true;
                        tagFocusButton.IsEnabled = true;
                        clearSessionButton.IsEnabled = true;
                        exportButton.IsEnabled= true;
                        selectColumnsButton.IsEnabled = true;
                    }), DispatcherPriority.Normal);
                    inventoryButton.Dispatcher.Invoke(new Action(() => { }), DispatcherPriority.Render);
                }
                Globals.UIDispatcher.Invoke(new System.Action(() =>
                {
                    this.RefreshUI();
                }));

                Mouse.OverrideCursor = null;
            }
            else     // start inventory
            {
                tagDataListView.IsEnabled = true;
                // The start time is reset before UpdateTagList and RefreshUI, so elapsed time and
                // GPO timing count from this click. RefreshUI runs while the flag is still false
                // and each handler stops its timer, which is why startTimers comes after it. The
                // flag is set last.
                m_InventoryStartTime = DateTime.Now;
                readerEventsProcessor.UpdateTagList();
                Globals.UIDispatcher.Invoke(new System.Action(() =>
                {
                    this.RefreshUI();
                }));
                this.startTimers();
                Globals.UIDispatcher.Invoke(new Action(() =>
                {
                    inventoryButton.Content = "STOP";
                    inventoryButton.Background = new SolidColorBrush(Color.FromArgb(255, 237, 28, 36));
                    connectedReaderGPIO.IsEnabled = false;
                    tagFocusButton.IsEnabled = false;
                    exportButton.IsEnabled = false;
                    selectColumnsButton.IsEnabled = false;
                }));
                Globals.IsInventoryRunning = true;
                Globals.InventoryStartTime = DateTime.UtcNow;
            }

            // Each reader raises "EnableConnectedAntennas", so the antenna controls bound to it
            // re-evaluate for the new run state.
            foreach (var reader in Globals.ConnectedReaders)
            {
                reader.RaisePropertyChangedEvent("EnableConnectedAntennas");
            }

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Acts only while no unique tag has been seen. For every NO_TAG_FOUND_WITHIN trigger of a
        /// reader, EventData is parsed as whole seconds, and once that many seconds have passed
        /// since the start the trigger's port is set to its state. For example, EventData "5" fires
        /// at 6.2 s. A non-numeric EventData throws into the caller's catch.
        /// </summary>
        private void TriggerNoneFoundInXSeconds()
        {
            if (readerEventsProcessor.UniqueTagCount == 0)
            {
                foreach (IReader reader in Globals.ConnectedReaders)
                {
                    FxReader.GPOTrigger gpoTrigger = reader.GPOTriggers.Find(t => t.EventIndex == FxReader.GPOTrigger.NO_TAG_FOUND_WITHIN);

                    if (gpoTrigger != null)
                    {
                        foreach (var trigger in reader.GPOTriggers.FindAll(t => t.EventIndex == FxReader.GPOTrigger.NO_TAG_FOUND_WITHIN)) 
                        { 
                            // seconds passed without any tags found
                            if ((DateTime.Now - m_InventoryStartTime).TotalSeconds >= int.Parse(trigger.EventData))
                            {
                                reader.SetGPOValue(trigger.Port, trigger.State);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called once from OnNext when a stop trigger ends the run. With no unique tag seen, each
        /// reader's NO_TAG_FOUND_WITHIN triggers whose EventData seconds have elapsed since the
        /// start get their port set to the trigger's state.
        /// </summary>
        private void TriggerSomeFoundInATLOnStop()
        {
            if (readerEventsProcessor.UniqueTagCount == 0)
            {
                foreach (IReader reader in Globals.ConnectedReaders)
                {
                    FxReader.GPOTrigger gpoTrigger = reader.GPOTriggers.Find(t => t.EventIndex == FxReader.GPOTrigger.NO_TAG_FOUND_WITHIN);

                    if (gpoTrigger != null)
                    {
                        foreach (var trigger in reader.GPOTriggers.FindAll(t => t.EventIndex == FxReader.GPOTrigger.NO_TAG_FOUND_WITHIN))
                        {
                            // seconds passed without any tags found
                            if ((DateTime.Now - m_InventoryStartTime).TotalSeconds >= int.Parse(trigger.EventData))
                            {
                                reader.SetGPOValue(trigger.Port, trigger.State);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the headers of the visible text columns in grid order. These are the display
        /// names after tagDataListView_AutoGeneratedColumns renamed them, such as "EPC ID" and
        /// "First Seen", and ExportSummary receives them as its column list.
        /// </summary>
        private String[] findheader()
        {
            var dg = this.tagDataListView;
            List<String> ColHeaderList = new List<string>();

            foreach (DataGridTextColumn column in dg.Columns)
            {
                if (column.Visibility == Visibility.Visible)
                {
                    ColHeaderList.Add(column.Header.ToString());
                }
            }

            return ColHeaderList.ToArray();
        }

        /// <summary>
        /// Loads shared static state into ExportSessions first: each reader's config, the total
        /// read count and the processor's rows. Only then does it export. An exception, such as a
        /// file that is open elsewhere, is shown with a prompt to close the file.
        /// </summary>
        private void exportSummary_Click(object sender, RoutedEventArgs e)
        {
            var columnheader = findheader();

            foreach (var reader in Globals.ConnectedReaders)
            {
                ExportSessions.saveReaderConfigSettings(reader, reader.readerConfig);
            }
            ExportSessions.TotalTagCount = (int)readerEventsProcessor.TotalTagCount;
            ExportSessions.tagDataItems = readerEventsProcessor.TagDataItems;

            try
            {
                ExportSessions.ExportSummary(columnheader);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message + " Please close the file and try again!", "Export Summary");
            }
        }

        /// <summary>
        /// Same staging as exportSummary_Click, but without the column list, and then ExportHistory
        /// runs.
        /// </summary>
        private void exportHistory_Click(object sender, RoutedEventArgs e)
        {
            foreach (var reader in Globals.ConnectedReaders)
            {
                ExportSessions.saveReaderConfigSettings(reader, reader.readerConfig);
            }
            ExportSessions.TotalTagCount = (int)readerEventsProcessor.TotalTagCount;
            ExportSessions.tagDataItems = readerEventsProcessor.TagDataItems;

            try
            {
                ExportSessions.ExportHistory();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message + " Please close the file and try again!", "Export History");
            }
        }

        private void checkBoxColumns_Checked(object sender, RoutedEventArgs e)
        {
            var actualCheckbox = (CheckBox)sender;
        }

        /// <summary>
        /// Builds the combo items in this order: a hidden, disabled placeholder at index 0 that
        /// stays selected; a disabled header; the ATL files from Globals.DataFilesPath; lists
        /// loaded earlier, inserted at index 2; a second header; and the "ChooseFromDisk" entry.
        /// assetTagListFilesCombo_SelectionChanged only acts on indexes above 0, so the placeholder
        /// never triggers a load.
        /// </summary>
        private void PopulateAssetTagListFilesCombo()
        {
            // populate the combobox with the Asset Tag List Files defined
            List<ComboBoxItem> cbItems = new List<ComboBoxItem> { };

            ComboBoxItem ci = new ComboBoxItem();
            ci.Content = "Select a file";
            ci.Tag = "";
            ci.IsEnabled = false;
            ci.IsSelected = true;
            ci.HorizontalContentAlignment = HorizontalAlignment.Left;
            ci.VerticalContentAlignment = VerticalAlignment.Center;
            ci.Visibility = Visibility.Collapsed;
            cbItems.Add(ci);

            // add available selections
            var atlDirectory = Globals.DataFilesPath;

            // The file header is added only when the data folder has at least one CSV file, even
            // if none of them passes isAtlFileType later.
            if (Directory.Exists(atlDirectory) && Directory.EnumerateFiles(atlDirectory, "*.csv").Count() > 0)
            {
                ci = new ComboBoxItem();
                ci.Name = "AvailableFilesLabel";
                ci.Content = "AVAILABLE ATL FILES";
                ci.FontSize = 9;
                ci.Foreground = Brushes.DarkGray;
                ci.Tag = "";
                ci.IsEnabled = false;
                ci.HorizontalContentAlignment = HorizontalAlignment.Left;
                ci.VerticalContentAlignment = VerticalAlignment.Center;
                cbItems.Add(ci);

                // Files are listed newest first by LastWriteTime. Each one is opened by
                // isAtlFileType, and only files that pass are listed.
                foreach (var file in Directory.EnumerateFiles(atlDirectory, "*.csv").OrderByDescending(f => new FileInfo(f).LastWriteTime))
                {
                    string fname = Path.GetFileName(file);
                    // The name is cut at its first dot unless the dot is the first character. For
                    // example, "Site A.v2.csv" becomes "Site A".
                    if (fname.IndexOf('.') > 0)
                    {
                        fname = fname.Substring(0, fname.IndexOf('.'));
                    }

                    if (isAtlFileType(file))
                    {
                        string cboItemName = fname;
                        // The item Name has to be a valid element name, so a prefix is added and
                        // runs of other characters become "_". For example, "Site A" gives
                        // "cboItemNameSite_A", which is the same key that UpdateATLDatabase uses
                        // for this file.
                        cboItemName = "cboItemName" + System.Text.RegularExpressions.Regex.Replace(cboItemName, "[^0-9a-zA-Z_]+", "_");
                        try
                        {
                            ci = new ComboBoxItem();
                            ci.Name = cboItemName;
                            ci.Content = "  " + fname;
                            ci.Tag = file;
                            ci.IsEnabled = true;
                            ci.HorizontalContentAlignment = HorizontalAlignment.Left;
                            ci.VerticalContentAlignment = VerticalAlignment.Center;
                            cbItems.Add(ci);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            else
            {
                // With no CSV in the folder, the header is still added when lists are already
                // loaded, so that those lists sit under it.
                if (readerEventsProcessor.assetTagDatabase.Keys.Count > 0)
                {
                    ci = new ComboBoxItem();
                    ci.Name = "AvailableFilesLabel";
                    ci.Content = "AVAILABLE ATL FILES";
                    ci.FontSize = 9;
                    ci.Foreground = Brushes.DarkGray;
                    ci.Tag = "";
                    ci.IsEnabled = false;
                    ci.HorizontalContentAlignment = HorizontalAlignment.Left;
                    ci.VerticalContentAlignment = VerticalAlignment.Center;
                    cbItems.Add(ci);
                }
            }

            // A loaded list with no item of the same Name, such as one picked from another folder,
            // is inserted at index 2. Its Tag is the database key, not a path, so selecting it
            // uses the in-memory list. The display text turns "cboItemNameSite_A" into "  Site A".
            foreach (var prevLoaded in readerEventsProcessor.assetTagDatabase.Keys)
            {
                if (cbItems.Find(p => p.Name == prevLoaded) == null) 
                {
                    try
                    {
                        ci = new ComboBoxItem();
                        ci.Name = prevLoaded;
                        ci.Content = "  " + System.Text.RegularExpressions.Regex.Replace(prevLoaded, "_+", " ");
                        if (((string)ci.Content).Contains("cboItemName"))
                        {
                            ci.Content = ((string)ci.Content).Replace("cboItemName", "");
                        }
                        ci.Tag = prevLoaded;
                        ci.IsEnabled = true;
                        ci.HorizontalContentAlignment = HorizontalAlignment.Left;
                        ci.VerticalContentAlignment = VerticalAlignment.Center;
                        cbItems.Insert(2, ci);
                    }
                    catch
                    {
                    }
                }
            }

            // Fixed tail of the list. Picking the entry whose Tag is "ChooseFromDisk" opens
            // SelectAssetTagListFile instead of loading a list.
            ci = new ComboBoxItem();
            ci.Content = "SELECT FROM ANOTHER FOLDER";
            ci.FontSize = 9;
            ci.Foreground = Brushes.DarkGray;
            ci.Tag = "";
            ci.IsEnabled = false;
            ci.HorizontalContentAlignment = HorizontalAlignment.Left;
            ci.VerticalContentAlignment = VerticalAlignment.Center;
            cbItems.Add(ci);

            ci = new ComboBoxItem();
            ci.Name = "ChooseFromDisk";
            ci.Content = "  Select another file";
            ci.Tag = "ChooseFromDisk";
            ci.IsEnabled = true;
            ci.FontWeight = FontWeights.Bold;
            ci.HorizontalContentAlignment = HorizontalAlignment.Left;
            ci.VerticalContentAlignment = VerticalAlignment.Center;
            cbItems.Add(ci);

            AssetTagListFilesCombo.ItemsSource = cbItems;
            // Returns to the hidden placeholder, so the combo shows "Select a file" and any later
            // pick raises SelectionChanged.
            AssetTagListFilesCombo.SelectedIndex = 0;
        }
        /// <summary>
        /// Reads only the first line. A non-blank third field turns the Friendly Name column on,
        /// and a blank or missing one turns it off. An empty file leaves the previous value, and an
        /// unreadable file shows an error.
        /// </summary>
        private void SetisAtlModeFName(string fullPathFileName) {
            try
            {
                using (var reader = new StreamReader(fullPathFileName))
                {
                    if (!reader.EndOfStream)
                    {
                        String[] parts = reader.ReadLine().Split(new char[] { ',' });
                        if (parts.Length > 2 && !string.IsNullOrWhiteSpace(parts[2]))
                        {
                            isAtlModeFName = true;
                        }
                        else {
                            isAtlModeFName = false;
                        }
                    }
                }

            }
            catch (Exception)
            {
                MessageBoxEx.Show("Unable to open file. Please verify the file is not open for editing.", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
            }
        }

        /// <summary>
        /// Checks whether a file looks like an ATL list. It reads at most 10 lines and requires
        /// that each of them starts with a non-blank, purely hexadecimal field once quotes are
        /// removed.
        /// </summary>
        private Boolean isAtlFileType(string fullPathFileName)
        {
            Boolean returnValue = false;

            // valid if each of the first lines starts with a hex EPC
            try
            {
                List<AssetTag> atlTags = new List<AssetTag> { };

                String fileName = Path.GetFileName(fullPathFileName);

                using (var reader = new StreamReader(fullPathFileName))
                {
                    int lineCount = 0;

                    while (!reader.EndOfStream)
                    {
                        lineCount++;
                        String[] parts = reader.ReadLine().Split(new char[] { ',' });

                        if (parts.Length >= 1 && !string.IsNullOrWhiteSpace(parts[0]))
                        {
                            parts[0] = parts[0].Replace('"', ' ').Trim();

                            // The pattern matches any run of non-hex characters, so IsMatch being
                            // true means that the field is not pure hex. For example, "EPC" or
                            // "E2-00" ends the scan.
                            System.Text.RegularExpressions.Regex rgxHexOnly = new System.Text.RegularExpressions.Regex("[^0-9a-fA-F]+");
                            if (rgxHexOnly.IsMatch(parts[0]) || string.IsNullOrWhiteSpace(parts[0]))
                            {
                                break;
                            }

                            AssetTag atlTag = new AssetTag(); 
                            atlTag.EPC = (parts[0]);

                            atlTags.Add(atlTag);
                        }
                        if (lineCount >= 10)
                        {
                            break;
                        }
                    }
                    if (atlTags.Count > 0 && atlTags.Count == lineCount) 
                    {
                        returnValue = true;
                    }
                }
            }
            catch (Exception)
            {
                returnValue = false;
                // File invalid or in use
            }
            return returnValue;
        }

        /// <summary>
        /// Parses up to 1000 lines into AssetTag entries and stores them in assetTagDatabase under
        /// the combo key, replacing any earlier list with that key. Lines whose first field is not
        /// hex are skipped. The fields are: 0 EPC, 1 image, 2 friendly name, 3 top text, 4 bottom
        /// text, 5 logo, 6 foreground colour and 7 background colour. It returns false, after
        /// showing a message, when no record is found or any exception occurs.
        /// </summary>
        private Boolean UpdateATLDatabase(string fullPathFileName)
        {
            Boolean returnValue = false;
            
            string fileName = Path.GetFileName(fullPathFileName);
            if (fileName.IndexOf('.') > 0)
            {
                fileName = fileName.Substring(0, fileName.IndexOf('.'));
            }

            Globals.Log("Reading Asset Tag File: " + fullPathFileName);

            try
            {

                List<AssetTag> atlTags = new List<AssetTag> { };

                using (var reader = new StreamReader(fullPathFileName))
                {
                    int lineCount = 0;
                    while (!reader.EndOfStream)
                    {
                        lineCount++;
                        String[] parts = reader.ReadLine().Split(new char[] { ',' });

                        if (parts.Length >= 1 && !string.IsNullOrWhiteSpace(parts[0]))
                        {
                            parts[0] = parts[0].Replace('"', ' ').Trim();

                            System.Text.RegularExpressions.Regex rgxHexOnly = new System.Text.RegularExpressions.Regex("[^0-9a-fA-F]+");
                            if (rgxHexOnly.IsMatch(parts[0]) || string.IsNullOrWhiteSpace(parts[0])) 
                            {
                                // just skip invalid tags causing error
                                continue;
                            }

                            AssetTag atlTag= new AssetTag(); 
                            atlTag.EPC = (parts[0]);


                            // asset image relative path & file name
                            if (parts.Length > 1 && !string.IsNullOrWhiteSpace(parts[1]))
                            {
                                string fileOrPath = parts[1].Replace('"', ' ').Trim();
                                if (System.IO.File.Exists(fileOrPath))
                                {
                                    atlTag.ImageFileName = fileOrPath;
                                }
                                else
                                {
                                    if (fullPathFileName != null)
                                    {
                                        FileInfo file = new FileInfo((fullPathFileName));
                                        fileOrPath = System.IO.Path.Combine(file.DirectoryName, fileOrPath);
                                        if (System.IO.File.Exists(fileOrPath))
                                        {
                                            atlTag.ImageFileName = fileOrPath;
                                        }
                                    }
                                }
                            }
                            // friendly name
                            if (parts.Length > 2 && !string.IsNullOrWhiteSpace(parts[2]))
                            {
                                atlTag.FriendlyName = parts[2].Replace('"', ' ').Trim();
                            }
                            // top text
                            if (parts.Length > 3 && !string.IsNullOrWhiteSpace(parts[3]))
                            {
                                atlTag.TopText = parts[3].Replace('"', ' ').Trim();
                                // Text over the limit is cut to MaxATLTextLength minus 1
                                // characters. For example, with a limit of 20 a 25-character text
                                // keeps 19 characters. The same rule applies to the bottom text.
                                if (atlTag.TopText.Length > Globals.Settings.MaxATLTextLength)
                                {
                                    atlTag.TopText = atlTag.TopText.Substring(0, Globals.Settings.MaxATLTextLength - 1);
                                }
                            }
                            // bottom text
                            if (parts.Length > 4 && !string.IsNullOrWhiteSpace(parts[4]))
                            {
                                atlTag.BottomText = parts[4].Replace('"', ' ').Trim();
                                if (atlTag.BottomText.Length > Globals.Settings.MaxATLTextLength)
                                {
                                    atlTag.BottomText = atlTag.BottomText.Substring(0, Globals.Settings.MaxATLTextLength - 1);
                                }
                            }
                            // logo image relative path & file name
                            if (parts.Length > 5 && !string.IsNullOrWhiteSpace(parts[5]))
                            {
                                // Logo paths resolve the same way as the image path above.
                                string fileOrPath = parts[5].Replace('"', ' ').Trim();
                                if (System.IO.File.Exists(fileOrPath))
                                {
                                    atlTag.LogoFileName = fileOrPath;
                                }
                                else
                                {
                                    if (fullPathFileName != null)
                                    {
                                        FileInfo file = new FileInfo((fullPathFileName));
                                        fileOrPath = System.IO.Path.Combine(file.DirectoryName, fileOrPath);
                                        if (System.IO.File.Exists(fileOrPath))
                                        {
                                            atlTag.LogoFileName = fileOrPath;
                                        }
                                    }
                                }
                            }
                            // Text and Background colors
                            if (parts.Length > 6 && !string.IsNullOrWhiteSpace(parts[6]))
                            {
                                // BrushConverter reads colour names or hex codes. An exception
                                // from the conversion or the cast goes to the catch below, which
                                // rejects the whole file.
                                string colorCode = (parts[6].Replace('"', ' ').Trim());
                                var converter = new System.Windows.Media.BrushConverter();
                                SolidColorBrush sb = (SolidColorBrush)converter.ConvertFromString(colorCode);
                                if (sb != null) { 
                                    atlTag.Foreground = sb;
                                }
                                else
                                {
                                    atlTag.Foreground = Brushes.Black;
                                }
                            }
                            if (parts.Length > 7 && !string.IsNullOrWhiteSpace(parts[7]))
                            {
                                string colorCode = (parts[7].Replace('"', ' ').Trim());
                                var converter = new System.Windows.Media.BrushConverter();
                                SolidColorBrush sb = (SolidColorBrush)converter.ConvertFromString(colorCode);
                                if (sb != null)
                                { 
                                    atlTag.Background = sb;
                                }
                                else
                                {
                                    atlTag.Background = Brushes.White;
                                }
                            }
                            atlTags.Add(atlTag);
                        }
                        // The cap counts every line read, including skipped ones, so a file's
                        // 1001st line is never parsed.
                        if (lineCount >= 1000)
                        {
                            break;
                        }
                    }
                }

                // Same key as the one PopulateAssetTagListFilesCombo gives the file's combo item.
                // The item's Name is then what assetTagListFilesCombo_SelectionChanged looks up in
                // the database.
                string cboItemName = fileName;
                cboItemName = "cboItemName" + System.Text.RegularExpressions.Regex.Replace(cboItemName, "[^0-9a-zA-Z_]+", "_");

                // An existing list under the same key is removed first, so reloading a file picks
                // up its edits and Add cannot hit a duplicate key.
                if (readerEventsProcessor.assetTagDatabase.Keys.Contains(cboItemName))
                {
                    readerEventsProcessor.assetTagDatabase.Remove(cboItemName);
                }
                if (atlTags.Count > 0)
                {
                    readerEventsProcessor.assetTagDatabase.Add(cboItemName, atlTags);
                }
                else
                {
                    MessageBoxEx.Show("File contains no records.", "Error");
                    return false;
                }

                returnValue = true;
            }
            catch (Exception)
            {
                returnValue = false;
                // File invalid or in use
                MessageBoxEx.Show("Unable to open file. Please verify the file is not open for editing.", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
            }

            return returnValue;
        }

        /// <summary>
        /// Lets the user pick a CSV or TXT file anywhere on disk. A file that validates and loads
        /// replaces any same-named item at index 2 and the header is added if missing. The item is
        /// then selected once to apply the list, and the combo returns to the placeholder. Cancel
        /// or failure also returns to the placeholder.
        /// </summary>
        private void SelectAssetTagListFile()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = Globals.DataFilesPath;
            dlg.FileName = "";
            dlg.DefaultExt = ".csv";
            dlg.Filter = "Asset Tag Listing File (*.CSV; *.TXT)|*.CSV;*.TXT;";

            // Display OpenFileDialog by calling ShowDialog method
            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                // Short-circuits: UpdateATLDatabase runs only if isAtlFileType passes. When
                // UpdateATLDatabase fails, its own message is shown before this one.
                if (!isAtlFileType(dlg.FileName) || !UpdateATLDatabase(dlg.FileName))
                {
                    MessageBoxEx.Show("Invalid Asset Tag File.  Please check the file and try again.", "Error");
                    AssetTagListFilesCombo.SelectedIndex = 0;
                    return;
                }
                String filesPath = dlg.FileName;
                String fName = dlg.SafeFileName;
                if (fName.IndexOf('.') > 0)
                {
                    fName = fName.Substring(0, fName.IndexOf('.'));
                }

                string cboItemName = fName;
                cboItemName = "cboItemName" + System.Text.RegularExpressions.Regex.Replace(cboItemName, "[^0-9a-zA-Z_]+", "_");

                // Removes an existing item with the same Name, so loading a file of the same name
                // from elsewhere does not list it twice.
                if (((List<ComboBoxItem>)AssetTagListFilesCombo.ItemsSource).Where(p => p.Name == cboItemName).Count() > 0)
                {
                    ((List<ComboBoxItem>)AssetTagListFilesCombo.ItemsSource).Remove(((List<ComboBoxItem>)AssetTagListFilesCombo.ItemsSource).Where(p => p.Name == cboItemName).First());
                }
                if (((List<ComboBoxItem>)AssetTagListFilesCombo.ItemsSource).Where(p => p.Name == "AvailableFilesLabel").Count() == 0)
                {
                    var ci = new ComboBoxItem
                    {
                        Name = "AvailableFilesLabel",
                        Content = "AVAILABLE ATL FILES",
                        FontSize = 9,
                        Foreground = Brushes.DarkGray,
                        Tag = "",
                        IsEnabled = false,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    try
                    {
                        ((List<ComboBoxItem>)AssetTagListFilesCombo.ItemsSource).Insert(1, ci);
                    }
                    catch
                    {
                    }
                }
                var cboItem = new ComboBoxItem
                {
                    Name = cboItemName,
                    Content = "  " + fName,
                    Tag = filesPath,
                    IsEnabled = true,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                try
                {
                    ((List<ComboBoxItem>)AssetTagListFilesCombo.ItemsSource).Insert(2, cboItem);
                }
                catch
                {
                }

                // refresh the combo box
                Globals.UIDispatcher.Invoke(AssetTagListFilesCombo.Items.Refresh);
                // Selecting index 2 raises SelectionChanged for the item just inserted. The key is
                // already in the database, so that handler applies the list without reading the
                // file again and resets the index to 0 itself. The second assignment leaves the
                // placeholder showing.
                AssetTagListFilesCombo.SelectedIndex = 2;
                AssetTagListFilesCombo.SelectedIndex = 0;
            }
            else
            {
                AssetTagListFilesCombo.SelectedIndex = 0;
            }
            return;
        }

        /// <summary>
        /// Applies the picked list and turns ATL mode on. It returns before the control has loaded
        /// and for the placeholder at index 0. Items not yet in the database are validated and
        /// loaded from the file named in their Tag.
        /// </summary>
        private void assetTagListFilesCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }

            var c = sender as ComboBox;
            if (c != null && c.SelectedIndex > 0)
            {
                if (((ComboBoxItem)c.SelectedItem).Tag.ToString() == "ChooseFromDisk")
                {
                    this.SelectAssetTagListFile();
                    return;
                }

                string filename = ((ComboBoxItem)c.SelectedItem).Tag.ToString();
                string itemname = ((ComboBoxItem)c.SelectedItem).Name;

                // if file list pre-added, don't read or update
                if (readerEventsProcessor.assetTagDatabase.Keys.Contains(itemname) == false)
                {
                    if (!isAtlFileType(filename) || !UpdateATLDatabase(filename))
                    {
                        MessageBoxEx.Show("Invalid Asset Tag File.  Please check the file and try again.", "Error");
                        AssetTagListFilesCombo.SelectedIndex = 0;
                        return;
                    }
                }

                // The key prefix is removed for the filter label. For example, "cboItemNameSite_A"
                // shows "Site_A"; a name no longer than the prefix is shown as it is.
                ATLFilterLabel.Text = ((itemname.Length > "cboItemName".Length) ? itemname.Substring("cboItemName".Length) : itemname);
                ATLFilterControl.Visibility = System.Windows.Visibility.Visible;

                ShowAtlImage = System.Windows.Visibility.Visible;
                // Resetting to the placeholder re-enters this handler with index 0, which returns
                // at once, and lets the same file be picked again later.
                AssetTagListFilesCombo.SelectedIndex = 0;
                isAtlMode = (readerEventsProcessor.isAtlMode = true);

                // When Tag is an existing path, the file's first line decides whether Friendly
                // Name is shown. For an in-memory list whose Tag is a key, the first stored tag's
                // FriendlyName decides instead.
                if (File.Exists(filename))
                {
                    SetisAtlModeFName(filename);
                }
                else
                {
                    var firstAtlTag = readerEventsProcessor.assetTagDatabase[itemname].FirstOrDefault();
                    isAtlModeFName = firstAtlTag != null && !string.IsNullOrWhiteSpace(firstAtlTag.FriendlyName);
                }

                // The processor then works with this key. UpdateTagList and RefreshUI rebuild the
                // grid and counters for the new mode.
                readerEventsProcessor.AtlName = itemname;
                tagDataListView.IsEnabled = true;
                atlImageContainer.Visibility = System.Windows.Visibility.Visible;

                filtersExpander.Header = FilterHeaderText();

                readerEventsProcessor.UpdateTagList();
                this.RefreshUI();
            }
        }

        /// <summary>
        /// Leaves ATL mode. The grid is bound again to the rebuilt array and is enabled only while
        /// inventory runs or rows remain.
        /// </summary>
        private void RemoveATLFilterButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ATLFilterControl.Visibility = System.Windows.Visibility.Collapsed;
            ShowAtlImage = System.Windows.Visibility.Hidden;
            isAtlMode = (readerEventsProcessor.isAtlMode = false);
            atlImageContainer.Visibility = System.Windows.Visibility.Hidden;
            filtersExpander.Header = FilterHeaderText();
            readerEventsProcessor.UpdateTagList();
            this.RefreshUI();

            tagDataListView.ItemsSource = readerEventsProcessor.TagDataItems.Items;
            tagDataListView.Items.Refresh();
            tagDataListView.IsEnabled = (Globals.IsInventoryRunning || readerEventsProcessor.TagDataItems.Count > 0);
        }

        /// <summary>
        /// Hover preview of a row's asset image. If the hovered element's DataContext is not an
        /// FxTagDataSummary, or the image file does not exist, no popup opens.
        /// </summary>
        private void viewAssetControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            String file = String.Empty;
            try
            {
                file = ((FxTagDataSummary)((FrameworkElement)e.OriginalSource).DataContext).AssetImageFileName;
            }
            catch
            {
            }

            if (String.IsNullOrWhiteSpace(file))
            {
                return;
            }
            if (!System.IO.File.Exists(file))
            {
                return;
            }

            BitmapImage myBitmapImage = new BitmapImage();
            myBitmapImage.BeginInit();
            myBitmapImage.UriSource = new Uri(file, UriKind.RelativeOrAbsolute);
            myBitmapImage.EndInit();
            atlPopupImage.Source = myBitmapImage;

            atlPopup.PlacementTarget = (UIElement)sender;
            atlPopup.IsOpen = true;
        }

        /// <summary>
        /// Loads the asset image into atlImage. Missing or blank paths are ignored. If the enlarged
        /// popup is open, the current asset fields and logo are pushed into it as well, and its
        /// MinWidth is kept at 40 or more: an AssetWidth of 25 gives 40, and 300 gives 300.
        /// </summary>
        private void ShowImage(string atlImageFile)
        {
            if (String.IsNullOrWhiteSpace(atlImageFile))
            {
                return;
            }
            if (!System.IO.File.Exists(atlImageFile))
            {
                return;
            }
            BitmapImage myBitmapImage = new BitmapImage();
            myBitmapImage.BeginInit();
            myBitmapImage.UriSource = new Uri(atlImageFile, UriKind.RelativeOrAbsolute);
            myBitmapImage.EndInit();
            atlImage.Source = myBitmapImage;

            if (assetTagImagePopup != null && assetTagImagePopup.IsVisible == true)
            {
                assetTagImagePopup.ViewModel.AssetImage = myBitmapImage;
                assetTagImagePopup.ViewModel.AssetName = currentAtlAssetName;
                assetTagImagePopup.ViewModel.AssetTopText = currentAtlAssetTopText;
                assetTagImagePopup.ViewModel.AssetBottomText = currentAtlAssetBottomText;
                assetTagImagePopup.ViewModel.AssetForeground = currentATLAssetForeground;
                assetTagImagePopup.ViewModel.AssetBackground = currentATLAssetBackground;

                if (!string.IsNullOrWhiteSpace(currentAtlLogoFile))
                {
                    BitmapImage logoImage = new BitmapImage();
                    logoImage.BeginInit();
                    logoImage.UriSource = new Uri(currentAtlLogoFile, UriKind.RelativeOrAbsolute);
                    logoImage.EndInit();
                    assetTagImagePopup.ViewModel.AssetLogo = logoImage;
                }
                else
                {
                    assetTagImagePopup.ViewModel.AssetLogo = null;
                }
                if (assetTagImagePopup.ViewModel.AssetWidth > 40)
                {
                    assetTagImagePopup.MinWidth = assetTagImagePopup.ViewModel.AssetWidth;
                }
                else
                {
                    assetTagImagePopup.MinWidth = 40;
                }
            }
        }

        /// <summary>
        /// The row is found by taking the Parent of the sender's TemplatedParent. The image is
        /// shown only if its file name is longer than 4 characters.
        /// </summary>
        private void viewAssetControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var row = (FrameworkElement)((FrameworkElement)((FrameworkElement)sender).TemplatedParent).Parent;

            string file = ((FxTagDataSummary)row.DataContext).AssetImageFileName;
            FxTagDataSummary sfd = (FxTagDataSummary)row.DataContext;

            if (file.Length > 4)
            {
                ShowImage(file);
            }
        }

        private void viewAssetControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            atlPopup.IsOpen = false;
        }

        #region Observer<PropertyChangedEventArgs> Methods

        /// <summary>
        /// Reacts to reader notifications. Only ObservablePropertyChangedEventArgs are handled, and
        /// the UI work is sent to the UI dispatcher with a synchronous Invoke. Exceptions are
        /// swallowed and the stop guard is reset.
        /// </summary>
        public void OnNext(PropertyChangedEventArgs value)
        {
            ObservablePropertyChangedEventArgs args = value as ObservablePropertyChangedEventArgs;
            if (args == null)
            {
                return;
            }
            try
            {
                switch (args.PropertyName)
                {
                    case "READER_DISCONNECT":
                        // On disconnect, the rows of readers that are no longer connected go
                        // first. The goto then runs the shared connect and enable refresh.
                        Globals.UIDispatcher.Invoke(new Action(() => ClearTagListForDisconnectedReader(args.Sender as string)));
                        goto case "READER_CONNECT";
                    case "READER_CONNECT":
                    case "READER_ENABLED":
                        Globals.UIDispatcher.Invoke(new Action(() =>
                        {
                            RefreshConnectedReaderLists();
                            RefreshReaderListView();
                            RefreshATRReaderListView();
                            ResetUI();
                            if (!Globals.IsInventoryRunning)
                                inventoryButton.IsEnabled = Globals.ConnectedReaders.Any(p => p.IsEnabled);
                        }));
                        break;
                    case "STATUS_NOTIFY":
                        // A stop trigger ended the inventory on every reader: run the on-stop GPO rule and bring the view back to START.
                        if (((rfid.api.Events.StatusEventArgs)args.EventArgs).StatusEventData.StatusEventType == rfid.api.Events.STATUS_EVENT_TYPE.INVENTORY_STOP_EVENT
                            && Globals.IsInventoryRunning && !triggerBasedStopInProgress && !Globals.ConnectedReaders.Any(r => r.IsInventoryRunning))
                        {
                            // The guard is set around the synchronous stop so that a notification
                            // arriving while it runs does not start another stop. It is cleared
                            // afterwards, and in the catch, so an exception cannot leave it set.
                            triggerBasedStopInProgress = true;
                            Globals.UIDispatcher.Invoke(new Action(() =>
                            {
                                TriggerSomeFoundInATLOnStop();
                                inventoryButton_Click(this, null);
                            }));
                            triggerBasedStopInProgress = false;
                        }
                        break;
                }
            }
            catch (Exception)
            {
                triggerBasedStopInProgress = false;
            }
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        #endregion Observer<PropertyChangedEventArgs> Methods

        /// <summary>
        /// Runs after the grid generates its columns from FxTagDataSummary properties. It renames
        /// headers, sets widths, visibility and converters, and collapses columns missing from
        /// selectedColumns. findheader and UpdateColumns later see the renamed headers.
        /// </summary>
        private void tagDataListView_AutoGeneratedColumns(object sender, EventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            if (dg == null) return;

            TagDateConverter tdc = new TagDateConverter();
            ReaderRSSIConverter rssic = new ReaderRSSIConverter();

            try
            {
                foreach (DataGridTextColumn column in dg.Columns)
                {
                    switch (column.Header.ToString())
                    {
                        case "TagID":
                            column.Visibility = System.Windows.Visibility.Visible;
                            column.Header = "EPC ID";
                            // Outside ATL mode, the EPC cell style depends on whether inventory is
                            // running at the time the columns are generated.
                            if (!isAtlMode)
                            {
                                if (!Globals.IsInventoryRunning)
                                {
                                    column.CellStyle = Resources["MyDataGridEPCCellStyle"] as Style;
                                }
                                else
                                {
                                    column.CellStyle = Resources["MyDataGridTagIdCellStyle"] as Style;
                                }
                            }

                            // Widths scale with the UI factor. For example, a factor of 1.5 makes
                            // the 240 px base 360 px.
                            column.Width = new DataGridLength(Globals.UI_Scale_Factor * tagIdColumnWidth, DataGridLengthUnitType.Pixel);
                            break;
                        case "FriendlyName":
                            if (isAtlMode)
                            {
                                column.Header = "Friendly Name";
                                if (isAtlModeFName)
                                {
                                    column.Visibility = System.Windows.Visibility.Visible;
                                }
                                else
                                {
                                    column.Visibility = System.Windows.Visibility.Collapsed;
                                }
                                column.CellStyle = Resources["MyDataGridAtlCellStyle"] as Style;
                            }
                            else
                            {
                                column.Header = "Friendly Name";
                                column.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            break;
                        default:
                            // Columns not in selectedColumns are collapsed. TagEvent is the
                            // exception and stays visible while any connected reader reports
                            // MOVING tag events. The break ends the outer case, so collapsed
                            // columns get no width or binding below.
                            if (!selectedColumns.Any(column.Header.ToString().Equals))
                            {
                                // we only want to show the trigger column if there's a reader/gpo event occurring that initiated the reads
                                if (column.Header.ToString() == "TagEvent" &&
                                    Globals.ConnectedReaders.FirstOrDefault(ee => ee.triggerInfo.TagEventReportInfo.ReportTagMovingEvent == rfid.api.TAG_MOVING_EVENT_REPORT.MOVING) != null)
                                {
                                    // Visible TagEvent columns continue to the inner switch, which
                                    // gives them a one-way binding.
                                    column.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    column.Visibility = Visibility.Collapsed;
                                    break;
                                }
                            }
                            // FirstSeen and LastSeen go through TagDateConverter, RSSI and AvgRSSI
                            // through ReaderRSSIConverter, and MaxRSSI is bound without a
                            // converter.
                            switch (column.Header.ToString())
                            {
                                case "TID":
                                    column.Width = new DataGridLength(Globals.UI_Scale_Factor * tidColumnWidth, DataGridLengthUnitType.Pixel);
                                    break;
                                case "UserData":
                                    column.Width = new DataGridLength(Globals.UI_Scale_Factor * userDataColumnWidth, DataGridLengthUnitType.Pixel);
                                    break;
                                case "FirstSeen":
                                    column.Header = "First Seen";
                                    column.Binding = new System.Windows.Data.Binding
                                    {
                                        Path = new PropertyPath("FirstSeen"),
                                        Mode = BindingMode.OneWay,
                                        Converter = tdc
                                    };
                                    break;
                                case "LastSeen":
                                    column.Header = "Last Seen";
                                    column.Binding = new System.Windows.Data.Binding
                                    {
                                        Path = new PropertyPath("LastSeen"),
                                        Mode = BindingMode.OneWay,
                                        Converter = tdc
                                    };
                                    break;
                                case "RSSI":
                                    column.Binding = new System.Windows.Data.Binding
                                    {
                                        Path = new PropertyPath("RSSI"),
                                        Mode = BindingMode.OneWay,
                                        Converter = rssic
                                    };
                                    break;
                                case "MaxRSSI":
                                    column.Binding = new System.Windows.Data.Binding
                                    {
                                        Path = new PropertyPath("MaxRSSI"),
                                        Mode = BindingMode.OneWay
                                    };
                                    break;
                                case "AvgRSSI":
                                    column.Binding = new System.Windows.Data.Binding
                                    {
                                        Path = new PropertyPath("AvgRSSI"),
                                        Mode = BindingMode.OneWay,
                                        Converter = rssic
                                    };
                                    break;
                                case "TagEvent":
                                    column.Binding = new System.Windows.Data.Binding { Path = new PropertyPath("TagEvent"), Mode = BindingMode.OneWay };
                                    break;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.Log("tagDataListView_AutoGeneratedColumns Exception: " + ex.Message);
            }
        }

        private void tagDataListView_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
        }

        /// <summary>
        /// Measures the row's TagID in 12 pt Arial and adds 40 px, capping the result at 280 px;
        /// tagIdColumnWidth only ever grows. For example, a 230 px text gives 270, which replaces
        /// the default 240. The new width is applied the next time the columns are generated.
        /// </summary>
        private void tagDataListView_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                if (sender as DataGrid == null) return;
                FxTagDataSummary tag = e.Row.DataContext as FxTagDataSummary;
                if (tag == null) return;
                FormattedText ft = new FormattedText(tag.TagID, System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight,
                    new Typeface("Arial"), 12, Brushes.Black, new System.Windows.Media.NumberSubstitution(), System.Windows.Media.TextFormattingMode.Display);
                var width = ft.Width + 40;
                if (width > 280) width = 280;   // limit column width to 280px
                if (width > tagIdColumnWidth)
                {
                    tagIdColumnWidth = width;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the first selected row's id into SelectedTagID. In ATL mode, a selected row that
        /// has an image becomes the current asset and is shown. Exceptions, such as a null row, are
        /// swallowed.
        /// </summary>
        private void tagDataListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DataGrid dg = sender as DataGrid;
                if (dg != null && dg.SelectedItems.Count > 0)
                {
                    FxTagDataSummary tag = dg.SelectedItems[0] as FxTagDataSummary;
                    SelectedTagID = tag.TagID;
                }
                if (dg != null && isAtlMode == true && dg.SelectedItems.Count > 0)
                {
                    FxTagDataSummary atlAssetData = dg.SelectedItems[0] as FxTagDataSummary;
                    if (atlAssetData != null)
                    {
                        if (!string.IsNullOrEmpty(atlAssetData.AssetImageFileName))
                        {
                            currentAtlImageFile = atlAssetData.AssetImageFileName;
                            currentAtlLogoFile = atlAssetData.AssetLogoFileName;
                            currentAtlAssetName = atlAssetData.FriendlyName;
                            currentAtlAssetTopText = atlAssetData.AssetTopText;
                            currentAtlAssetBottomText = atlAssetData.AssetBottomText;
                            currentATLAssetForeground = atlAssetData.AssetForeground;
                            currentATLAssetBackground = atlAssetData.AssetBackground;

                            ShowImage(currentAtlImageFile);
                            atlImageContainer.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds selectedColumns from the grid and passes the choice on to the access-operation
        /// settings and to HHC readers. It returns early when the grid has no columns yet.
        /// </summary>
        private void UpdateColumns()
        {
            if (tagDataListView != null && tagDataListView.Columns.Count == 0)
            {
                return;
            }

            try
            {
                List<string> ColHeaderList = new List<string> { };
                ColumnListItemVisibilityConverter conv = new ColumnListItemVisibilityConverter();

                foreach (var column in tagDataListView.Columns)
                {
                    // Looks at the visible columns and, outside ATL mode, at any column whose
                    // header contains "TagID"; it forces the latter to be visible.
                    if (column.Visibility == Visibility.Visible || (!isAtlMode && column.Header.ToString().Contains("TagID")))
                    {
                        switch(column.Header.ToString())
                        {
                            case "TagID":
                                ColHeaderList.Add("TagID");
                                if (!isAtlMode)
                                {
                                    column.Visibility = System.Windows.Visibility.Visible;
                                }
                                break;
                            // Display headers are mapped back to property names, for example
                            // "First Seen" to "FirstSeen", because selectedColumns is compared
                            // against the raw generated headers.
                            case "Friendly Name":
                                ColHeaderList.Add("FriendlyName");
                                break;
                            case "First Seen":
                                ColHeaderList.Add("FirstSeen");
                                break;
                            case "Last Seen":
                                ColHeaderList.Add("LastSeen");
                                break;
                            default:
                                // For other headers, ColumnListItemVisibilityConverter decides
                                // from the header text. Its answer sets both the column's
                                // visibility and whether the header joins the list.
                                if ((Visibility)conv.Convert(column.Header.ToString(), null, null, null) == Visibility.Visible)
                                {
                                    ColHeaderList.Add(column.Header.ToString());
                                    column.Visibility = System.Windows.Visibility.Visible;
                                }
                                else
                                {
                                    column.Visibility = System.Windows.Visibility.Collapsed;
                                }
                                break;
                        }
                    }
                }

                selectedColumns = ColHeaderList.ToArray();

                // "TID".Contains used as the predicate is true when a selected name is a substring
                // of "TID", such as "TID" itself. UserData works the same way.
                Globals.Settings.AccessOpModeTID = (selectedColumns.Any("TID".Contains) ? true : false);
                Globals.Settings.AccessOpModeUserData = (selectedColumns.Any("UserData".Contains) ? true : false);

                // HHC readers get new tag storage settings only while stopped. For example,
                // ["TagID","Count","RSSI"] turns RSSI on and both seen-time flags off.
                if (!Globals.IsInventoryRunning)
                {
                    foreach (var c in Globals.ConnectedReaders)
                    {
                        if (c.ReaderType == READERTYPE.READER_TYPE_HHC)
                        {
                            var tsc = new Symbol.RFID.SDK.Domain.Reader.ReportConfig();

                            if (ColHeaderList.Contains("RSSI"))
                            {
                                tsc.RSSI = true;
                            }
                            else
                            {
                                tsc.RSSI = false;
                            }

                            if (ColHeaderList.Contains("FirstSeen"))
                                tsc.FirstSeenTime = true;
                            else
                                tsc.FirstSeenTime = false;

                            if (ColHeaderList.Contains("LastSeen"))
                                tsc.LastSeenTime = true;
                            else
                                tsc.LastSeenTime = false;

                            c.Config.SetTagStorageSettings(tsc);
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calls DataGrid's non-public PerformSort method through reflection with the column at
        /// index col. If the method is not found, nothing happens; col has to be a valid column
        /// index.
        /// </summary>
        private static void SortColumn(DataGrid dg, int col)
        {
            MethodInfo pi = typeof(DataGrid).GetMethod("PerformSort", BindingFlags.NonPublic | BindingFlags.Instance);
            if (pi != null)
                pi.Invoke(dg, new object[] { dg.Columns[col] });
        }

        /// <summary>
        /// Resets the session: clears rows or per-tag statistics, each reader's stored tags and
        /// read time, the ATL asset fields, the counters and the start time, and then recalculates
        /// the columns and counters.
        /// </summary>
        private void clearSessionButton_Click(object sender, RoutedEventArgs e)
        {
            bool mbRes = true;

            if (Globals.ConnectedReaders.Count == 0 && readerEventsProcessor.TagDataItems.Count == 0)
            {
                return;
            }

            if (mbRes == false)
            {
                return;
            }

            // Outside ATL mode every row is dropped. In ATL mode the asset rows stay, but counts,
            // seen times, RSSI and RSSI history are reset, so each listed asset starts over.
            if (!isAtlMode)
            {
                readerEventsProcessor.TagDataItems.Clear();
            }
            else
            {
                foreach (var tag in readerEventsProcessor.TagDataItems)
                {
                    tag.Count = 0;
                    tag.FirstSeenUTC = DateTime.MinValue;
                    tag.LastSeenUTC = DateTime.MinValue;
                    tag.RSSI = -128;
                    tag.ClearRSSIHistory();
                    tag.MatchCode = "n";
                }
            }

            //Clear all previous tag data from readers
            foreach (var item in Globals.ConnectedReaders)
            {
                item.ClearTags();
                item.TotalReadTime = TimeSpan.Zero;
            }
            readerEventsProcessor.UniqueTagCount = 0;
            readerEventsProcessor.AtlAssetTag = null;
            currentAtlImageFile = "";
            currentAtlAssetName = "";
            currentAtlLogoFile = "";
            currentAtlAssetTopText = "";
            currentAtlAssetBottomText = "";
            currentATLAssetForeground = null;
            currentATLAssetBackground = null;

            if (!isAtlMode)
            {
                uniqueTagCount.Text = readerEventsProcessor.TagDataItems.Count.ToString();
            }
            else
            {
                // ATL mode shows "0/N", where N is the number of rows in the asset list, for
                // example "0/12".
                uniqueTagCount.Text = "0/" + readerEventsProcessor.TagDataItems.Count.ToString();
            }
            readCount.Text = "0";
            readRate.Text = "0";
            // The width starts small again so that tagDataListView_LoadingRow can grow it to fit
            // the next tags, since that method never shrinks it.
            tagIdColumnWidth = 120;

            // An empty grid is disabled only outside ATL mode and while stopped.
            if (!isAtlMode && !Globals.IsInventoryRunning)
            {
                tagDataListView.IsEnabled = false;
            }

            m_InventoryStartTime = DateTime.Now;
            elapsedTimeLabel.Content = "Running Time: " + (DateTime.Now - m_InventoryStartTime).ToString(@"dd\:hh\:mm\:ss");

            SelectedTagID = "";
            UpdateColumns();
            RefreshUI();
            
            tagDataListView.ItemsSource = readerEventsProcessor.TagDataItems.Items;
        }

        /// <summary>
        /// Walks backwards so that each Remove cannot shift rows that have not been checked yet.
        /// The grid is then bound to the resulting array.
        /// </summary>
        private void ClearTagListForDisconnectedReader(String HostName)
        {
            int count = readerEventsProcessor.TagDataItems.Items.Length-1;
            for (int i=count; i >= 0; i--)
            {
                FxTagDataSummary item= readerEventsProcessor.TagDataItems.Items[i];
                // Rows carry the reader's DisplayedHostName, not its HostName, and the reader has
                // already left ConnectedReaders: the rows of no connected reader go.
                if (item.ReaderHostName != null && !Globals.ConnectedReaders.Any(r => r.DisplayedHostName == item.ReaderHostName))
                {
                    readerEventsProcessor.TagDataItems.Remove(item);
                }
            }
            tagDataListView.ItemsSource = readerEventsProcessor.TagDataItems.Items;
            tagDataListView.Items.Refresh();
        }

        /// <summary>
        /// Opens the modal tag edit window on a copy of the clicked row, built from its ReaderID,
        /// host name and TagData. Rows with a negative ReaderID are ignored. writePopup is kept so
        /// that UserControl_Unloaded can close it.
        /// </summary>
        private void editTagControl_Click(object sender, RoutedEventArgs e)
        {
            // Tags cannot be edited while inventory is running.
            if (Globals.IsInventoryRunning)
            {
                return;
            }

            var button = sender as Button;
            if (button != null && button.DataContext is FxTagDataSummary && ((FxTagDataSummary)button.DataContext).ReaderID >= 0)
            {
                var tag = button.DataContext as FxTagDataSummary;
                if (tag != null)
                {
                    var tagData = new FxTagDataSummary(tag.ReaderID, tag.ReaderHostName, tag.TagData);
                    writePopup = new AccessOperationsControl();
                    writePopup.SelectedTag = tagData;
                    writePopup.Title = "Edit Tag Details";
                    writePopup.Owner = Application.Current.MainWindow;
                    writePopup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    writePopup.ShowDialog();
                }
            }
        }


        /// <summary>
        /// Puts the export combo back on its first item after each pick, so the same entry can be
        /// picked again and raise SelectionChanged.
        /// </summary>
        private void exportButton_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (exportButton.Items.Count > 0)
            {
                exportButton.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Runs after a reader's display flag is turned on. It refreshes the reader summary,
        /// rebuilds the rows, and writes read count and rate together with their prev* values, so
        /// the next metrics tick does not repeat the update.
        /// </summary>
        private void DataDisplayedCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Globals.UIDispatcher.Invoke(new System.Action(() =>
            {
                SelectedReadersCombo.Text = this.ReaderFilterText();
            }));
            readerEventsProcessor.UpdateTagList();
            tagDataListView.IsEnabled = Globals.IsInventoryRunning || readerEventsProcessor.TagDataItems.Count > 0;
            prevTotalTagCount = readerEventsProcessor.TotalTagCount;
            readCount.Text = readerEventsProcessor.TotalTagCount.ToString("N0");
            prevTotalReadRate = readerEventsProcessor.TotalReadRate;
            readRate.Text = readerEventsProcessor.TotalReadRate.ToString("N0");
            this.RefreshUI();
        }

        /// <summary>
        /// Same as the Checked handler. It also binds the grid to an empty list, which
        /// tagListTimer_Tick only does under an EPC filter.
        /// </summary>
        private void DataDisplayedCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Globals.UIDispatcher.Invoke(new System.Action(() =>
            {
                SelectedReadersCombo.Text = this.ReaderFilterText();
            }));
            readerEventsProcessor.UpdateTagList();
            tagDataListView.IsEnabled = Globals.IsInventoryRunning || readerEventsProcessor.TagDataItems.Count > 0;
            if (readerEventsProcessor.TagDataItems.Count == 0)
            {
                tagDataListView.ItemsSource = readerEventsProcessor.TagDataItems.Items;
            }
            prevTotalTagCount = readerEventsProcessor.TotalTagCount;
            readCount.Text = readerEventsProcessor.TotalTagCount.ToString("N0");
            prevTotalReadRate = readerEventsProcessor.TotalReadRate;
            readRate.Text = readerEventsProcessor.TotalReadRate.ToString("N0");
            this.RefreshUI();
        }

        /// <summary>
        /// Opens the modal filter dialog on the processor's fxTagFilter. Once it closes, the filter
        /// chips, filter count, rows and counters are rebuilt from the filter's flags. Example
        /// chips: EPC includes "E200", RSSI &gt; -60dBm, Read within 30 seconds.
        /// </summary>
        private void ShowTagFiltersButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender as System.Windows.Controls.Button != null)
            {
                var tagFilteingView = new TagFilteringControl(readerEventsProcessor.fxTagFilter) { Title = "Tag Filtering", Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                tagFilteingView.ShowDialog();

                filtersExpander.Header = FilterHeaderText();

                if (readerEventsProcessor.fxTagFilter.FilterEpc)
                {
                    EPCFilterLabel.Text = ("EPC " + (readerEventsProcessor.fxTagFilter.EpcPatternMatchMode ? "includes" : "excludes") + " \"" + readerEventsProcessor.fxTagFilter.EpcPattern + "\"");
                    EPCFilterControl.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    EPCFilterControl.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (readerEventsProcessor.fxTagFilter.FilterRssi)
                {
                    RSSIFilterLabel.Text = ("RSSI" + " > " + readerEventsProcessor.fxTagFilter.RssiValue.ToString() + "dBm");
                    RSSIFilterControl.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    RSSIFilterControl.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (readerEventsProcessor.fxTagFilter.FilterTimeLastSeen)
                {
                    TimeSpanFilterLabel.Text = ("Read within " + readerEventsProcessor.fxTagFilter.TimeLastSeenValue.ToString() + " seconds");
                    TimeSpanFilterControl.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    TimeSpanFilterControl.Visibility = System.Windows.Visibility.Collapsed;
                }

                readerEventsProcessor.UpdateTagList();
                this.RefreshUI();
            }
        }

        /// <summary>
        /// Counts the active filters, with ATL mode counted as one. For example, ATL plus RSSI
        /// gives "Filters (2)", and none gives "Filters".
        /// </summary>
        private string FilterHeaderText()
        {
            string filterCount = "Filters";
            int count = 0;

            if (isAtlMode)
            {
                count += 1;
            }
            if (readerEventsProcessor.fxTagFilter.FilterEpc)
            {
                count += 1;
            }
            if (readerEventsProcessor.fxTagFilter.FilterRssi)
            {
                count += 1;
            }
            if (readerEventsProcessor.fxTagFilter.FilterTimeLastSeen)
            {
                count += 1;
            }
            if (count > 0)
            {
                filterCount += " (" + count.ToString() + ")";
            }
            return filterCount;
        }

        /// <summary>
        /// Summarises which readers are displayed, numbering them from 1 in collection order. For
        /// three readers with the first and third displayed it gives "Readers: 1 3"; with all
        /// displayed, "All Readers"; with none displayed or no readers at all, "Readers: none".
        /// </summary>
        private string ReaderFilterText()
        {
            string filterText = "All Readers";

            var countOfDisplayable = Globals.ConnectedReaders.Where<IReader>((p) => p.IsDataDisplayed == true).ToList<IReader>();

            if (Globals.ConnectedReaders.Count != countOfDisplayable.Count)
            {
                filterText = "Readers:";
                for (int i = 0; i < Globals.ConnectedReaders.Count; i++)
                {
                    if (Globals.ConnectedReaders.ToList<IReader>()[i].IsDataDisplayed == true)
                    {
                        filterText += " " + (i + 1).ToString();
                    }
                }
                if (countOfDisplayable.Count == 0)
                {
                    filterText += " none";
                }
            }
            if (Globals.ConnectedReaders.Count == 0)
            {
                filterText = "Readers: none";
            }
            return filterText;
        }

        /// <summary>
        /// Lists every grid column in the chooser popup. columnPopupTimer closes it after 5 s
        /// unless the mouse enters first.
        /// </summary>
        private void selectColumnsButton_Click(object sender, RoutedEventArgs e)
        {
            columnPopupListView.ItemsSource = tagDataListView.Columns;
            columnPopupListView.Items.Refresh();
            columnPopup.IsOpen = true;
            columnPopupTimer.Start();
        }

        private void columnPopupTimer_Tick(object sender, EventArgs e)
        {
            columnPopup.IsOpen = false;
            columnPopupTimer.Stop();
        }

        /// <summary>
        /// The mouse entering keeps the popup open by stopping the close timer. Leaving closes it
        /// at once.
        /// </summary>
        private void columnPopup_MouseEnter(object sender, MouseEventArgs e)
        {
            columnPopup.IsOpen = true;
            columnPopupTimer.Stop();
        }

        private void columnPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            columnPopup.IsOpen = false;
            columnPopupTimer.Stop();
        }

        private void ColumnVisibilityCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.UpdateColumns();
        }

        /// <summary>
        /// Checked events raised before the check box has loaded are ignored, so setting up the
        /// popup does not rewrite the columns.
        /// </summary>
        private void ColumnVisibilityCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                if (checkBox.IsLoaded)
                {
                    this.UpdateColumns();
                    tagDataListView.ItemsSource = readerEventsProcessor.TagDataItems.Items;
                }
            }
        }

        /// <summary>
        /// Opens the data visualization window on a new STA background thread, since the window
        /// needs its own dispatcher there. It does nothing with no readers connected, and it clears
        /// SelectedTagID when the grid is empty or nothing is selected.
        /// </summary>
        private void showDataVisualizationButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender as Button != null)
            {

                if (Globals.ConnectedReaders.Count == 0)
                {
                    return;
                }

                // The popup's bottom-left corner sits 12 px in from the main window's bottom-left
                // corner.
                double popupX = Application.Current.MainWindow.Left + 12;
                double popupY = Application.Current.MainWindow.Height + Application.Current.MainWindow.Top - 12;

                var thread = new Thread(() => DataVisualizationThread(popupX, popupY, null, this));
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();

                if (tagDataListView.Items.Count == 0 || tagDataListView.SelectedItem == null)
                {
                    SelectedTagID = "";
                }
            }
        }

        /// <summary>
        /// Runs on the popup thread. It creates the window, gives it the main window as owner,
        /// subscribes it to SelectedTagID changes and pumps its dispatcher until the window closes.
        /// If the window is already open, it is only restored to its normal state.
        /// </summary>
        private void DataVisualizationThread(double x, double y, Binding sourceBinding, Object parent)
        {
            if (!DataVisualizationControl.isOpen)
            {
                dataVisualizationPopup = new DataVisualizationControl();
                dataVisualizationPopup.Title = "Data Visualization";

                string ThisName = AppDomain.CurrentDomain.FriendlyName;
                // Window.Owner cannot take a window from another thread, so the owner handle is
                // written into Window's non-public _ownerHandle field. The process is found by the
                // AppDomain name without its extension, for example "App.exe" gives "App", and the
                // first match is used.
                Process[] p = Process.GetProcessesByName(ThisName.Substring(0, ThisName.LastIndexOf('.')));
                typeof(Window).InvokeMember("_ownerHandle", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetField, null, dataVisualizationPopup, new object[] { p[0].MainWindowHandle });

                // set the initial location of the popup to overlap the bottom left of the parent window
                dataVisualizationPopup.WindowStartupLocation = WindowStartupLocation.Manual;
                dataVisualizationPopup.Left = x;
                // Subtracting the window's height places its bottom edge at y.
                dataVisualizationPopup.Top = ((y - dataVisualizationPopup.Height));
                PropertyChanged += new PropertyChangedEventHandler(DataVisualization_PropertyChanged);
                // On close, the handler is detached and the thread's dispatcher is shut down. This
                // ends Dispatcher.Run below and lets the thread exit.
                dataVisualizationPopup.Closed += (s, e) =>
                {
                    PropertyChanged -= new PropertyChangedEventHandler(DataVisualization_PropertyChanged);

                    dataVisualizationPopup.Close();
                    dataVisualizationPopup.Dispatcher.InvokeShutdown();
                };
                dataVisualizationPopup.Show();

                // Gives the new popup the current selection, then raises the change so the handler
                // attached above forwards it.
                dataVisualizationPopup.SelectedTagID = selectedTagID;
                RaisePropertyChangedEvent(nameof(SelectedTagID));

                // Blocks this thread and pumps messages for the popup until InvokeShutdown.
                Dispatcher.Run();
            }
            else
            {
                // An open popup belongs to another thread, so its WindowState is changed through
                // its own dispatcher.
                if (dataVisualizationPopup != null)
                {
                    dataVisualizationPopup.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        dataVisualizationPopup.WindowState = WindowState.Normal;
                    }));
                }
            }
        }

        /// <summary>
        /// Runs on the thread that raised PropertyChanged and forwards the change to the popup's
        /// dispatcher asynchronously. SelectedTagID is read again when the queued action runs.
        /// </summary>
        public void DataVisualization_PropertyChanged(Object sender, PropertyChangedEventArgs args)
        {
            dataVisualizationPopup.Dispatcher.BeginInvoke(new Action(() =>
            {
                dataVisualizationPopup.SelectedTagID = this.SelectedTagID;
                dataVisualizationPopup.DataPropertyChanged(sender, args);
            }));
        }

        /// <summary>
        /// Detaches the popup's DataPropertyChanged from PropertyChanged, closes the popup and
        /// shuts down its thread's dispatcher.
        /// </summary>
        public void DataVisualization_Closed(Object sender, RoutedEventArgs args)
        {
            PropertyChanged -= new PropertyChangedEventHandler(dataVisualizationPopup.DataPropertyChanged);

            dataVisualizationPopup.Close();
            dataVisualizationPopup.Dispatcher.InvokeShutdown();
        }

        /// <summary>
        /// Turns the EPC filter off, hides its chip, updates the filter count, and rebuilds the
        /// rows and counters. The RSSI and time-span handlers below follow the same steps for their
        /// own filters.
        /// </summary>
        private void RemoveEPCFilterButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            readerEventsProcessor.fxTagFilter.FilterEpc = false;
            EPCFilterControl.Visibility = System.Windows.Visibility.Collapsed;
            filtersExpander.Header = FilterHeaderText();
            readerEventsProcessor.UpdateTagList();
            this.RefreshUI();
        }

        private void RemoveRSSIFilterButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            readerEventsProcessor.fxTagFilter.FilterRssi = false;
            RSSIFilterControl.Visibility = System.Windows.Visibility.Collapsed;
            filtersExpander.Header = FilterHeaderText();
            readerEventsProcessor.UpdateTagList();
            this.RefreshUI();
        }

        private void RemoveTimeSpanFilterButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            readerEventsProcessor.fxTagFilter.FilterTimeLastSeen = false;
            TimeSpanFilterControl.Visibility = System.Windows.Visibility.Collapsed;
            filtersExpander.Header = FilterHeaderText();
            readerEventsProcessor.UpdateTagList();
            this.RefreshUI();
        }
        /// <summary>
        /// Opens the modal tag aging dialog. Afterwards the button colour reflects
        /// Globals.Settings.EnableAging, and the counters and lists are refreshed.
        /// </summary>
        private void showTagAgingButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender as System.Windows.Controls.Button != null)
            {
                var tagAgingView = new TagAgingControl() { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                tagAgingView.ShowDialog();

                if (Globals.Settings.EnableAging)
                {
                    showTagAgingButton.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFromString("#FF007CB0");
                }
                else
                {
                    showTagAgingButton.Foreground = System.Windows.Media.Brushes.DimGray;
                }
                this.RefreshUI();
            }
        }

        /// <summary>
        /// Opens the enlarged asset window unless one is already open, and fills it with the
        /// current asset fields. It is shown without blocking, so ShowImage can keep updating it
        /// while it stays visible.
        /// </summary>
        private void atlImageContainer_Click(object sender, RoutedEventArgs e)
        {
            if (sender as System.Windows.Controls.Button != null)
            {
                if (Application.Current.Windows.OfType<AssetTagImageControl>().Any())
                {
                    return;
                }

                assetTagImagePopup = new AssetTagImageControl();
                assetTagImagePopup.Owner = Application.Current.MainWindow;
                assetTagImagePopup.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                assetTagImagePopup.Show();

                var bitmapImage = atlImage.Source as BitmapImage;
                if (bitmapImage != null)
                {
                    assetTagImagePopup.ViewModel.AssetImage = bitmapImage;
                }
                assetTagImagePopup.ViewModel.AssetName = currentAtlAssetName;
                assetTagImagePopup.ViewModel.AssetTopText = currentAtlAssetTopText;
                assetTagImagePopup.ViewModel.AssetBottomText = currentAtlAssetBottomText;
                assetTagImagePopup.ViewModel.AssetForeground = currentATLAssetForeground;
                assetTagImagePopup.ViewModel.AssetBackground = currentATLAssetBackground;

                if (!string.IsNullOrWhiteSpace(currentAtlLogoFile))
                {
                    BitmapImage logoImage = new BitmapImage();
                    logoImage.BeginInit();
                    logoImage.UriSource = new Uri(currentAtlLogoFile, UriKind.RelativeOrAbsolute);
                    logoImage.EndInit();
                    assetTagImagePopup.ViewModel.AssetLogo = logoImage;
                }
                else
                {
                    assetTagImagePopup.ViewModel.AssetLogo = null;
                }

                // Here MinWidth takes AssetWidth as it is, without the 40 px floor that ShowImage
                // applies.
                assetTagImagePopup.MinWidth = assetTagImagePopup.ViewModel.AssetWidth;
            }
        }

        /// <summary>
        /// The reader summary update is deferred with BeginInvoke so that it runs after the combo
        /// has applied the selection. Handled stops the event from bubbling to ancestor
        /// SelectionChanged handlers.
        /// </summary>
        private void SelectedReadersCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Globals.UIDispatcher.BeginInvoke(new Action(() =>
            {
                SelectedReadersCombo.Text = this.ReaderFilterText();
                tagDataListView.IsEnabled = Globals.IsInventoryRunning || readerEventsProcessor.TagDataItems.Count > 0;
            }));
            e.Handled = true;
        }

        /// <summary>
        /// While stopped, a double click on a single selected row opens the modal tag edit window
        /// on a copy of that row, as editTagControl_Click does.
        /// </summary>
        private void tagDataListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (Globals.IsInventoryRunning)
            {
                return;
            }

            DataGrid dg = sender as DataGrid;
            if (dg != null && dg.SelectedItems != null && dg.SelectedItems.Count == 1)
            {
                var row = dg.ItemContainerGenerator.ContainerFromItem(dg.SelectedItem) as DataGridRow;
                var tag = row.DataContext as FxTagDataSummary;
                if (tag != null && tag.ReaderID >= 0)
                {
                    var td = new FxTagDataSummary(tag.ReaderID, tag.ReaderHostName, tag.TagData);
                    writePopup = new AccessOperationsControl();
                    writePopup.SelectedTag = td;
                    writePopup.Title = "Edit Tag Details";
                    writePopup.Owner = Application.Current.MainWindow;
                    writePopup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    writePopup.ShowDialog();
                }
            }
        }

        private void tagFocusButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            if (button == null) return;
            // The toggle state is passed to the view model as it is.
            readSessionsViewModel.TagFocusEnabled = (bool)button.IsChecked;

        }

        /// <summary>
        /// A Popup does not follow its window when the window moves. Each window move therefore
        /// nudges HorizontalOffset by 1 and back, which makes the popup recompute its position. A
        /// handler is added every time the popup loads.
        /// </summary>
        private void columnPopup_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;

            Popup popup = sender as Popup;
            if (popup == null) return;
            if (popup.PlacementTarget == null) return;
            Window window = Window.GetWindow(popup.PlacementTarget);
            if (window != null)
            {
                window.LocationChanged += (s, args) =>
                {
                    double offset = popup.HorizontalOffset;
                    popup.HorizontalOffset = offset + 1;
                    popup.HorizontalOffset = offset;
                };
            }
        }

        /// <summary>
        /// Applies the reader grid cell style to each generated column, renames the metric headers
        /// and hides the IsConnected and IsDataDisplayed columns.
        /// </summary>
        private void ATRReaderDataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            if (dg == null) return;
            foreach (DataGridColumn column in dg.Columns)
            {
                column.CellStyle = Resources["MyReaderGridCellStyle"] as Style;
                switch (column.Header.ToString())
                {
                    case "FriendlyName":
                        // The reader metrics list tags its grids with its own header.
                        column.Header = (dg.Tag as string) ?? "ATR Reader";
                        column.MinWidth = 200;
                        break;
                    case "UniqueReadsCount":
                        column.Header = "Tags";
                        break;
                    case "ReadsCount":
                        column.Header = "Reads";
                        break;
                    case "ReadRate":
                        column.Header = "Read Rate";
                        break;
                    case "IsConnected":
                        column.Visibility = Visibility.Collapsed;
                        break;
                    case "IsDataDisplayed":
                        column.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }
    }
}
