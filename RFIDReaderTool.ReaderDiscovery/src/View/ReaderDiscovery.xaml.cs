/*
 * Code-behind for the reader discovery screen, which shows a list of connected readers and a list
 * of available readers, both bound to a view model taken from ViewModelStaticWrapper. Row buttons
 * read the ReaderModel from their DataContext and store it in the view model's
 * SelectedReaderToConnect or SelectedReaderToDisconnect before running a view-model command,
 * mostly with a null parameter. Column header clicks sort each list's default collection view, and
 * gripper drags hold columns at fixed or minimum widths. Between Loaded and Unloaded the control
 * observes Globals.ConnectedReaders and reacts to status, disconnect, login and logout
 * notifications on the dispatcher. Help text is loaded once from an embedded RTF and then cached.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using static rfid.api.Events;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ReaderDiscovery.Model;
using RFIDReaderTool.ReaderDiscovery.ViewModel;
using InTheHand.Windows.Forms;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using RFIDReaderTool.Controls;
using System.Diagnostics;
using System.Threading;

namespace RFIDReaderTool.ReaderDiscovery.View
{
    /// <summary>
    /// Interaction logic for ReaderDiscovery.xaml
    /// </summary>
    public partial class ReaderDiscovery : UserControl, IObserver<PropertyChangedEventArgs>
    {
        /// <summary>
        /// Together with sortColumn, remembers the last sorted header, so a second click on the
        /// same header reverses the direction instead of starting over.
        /// </summary>
        ListSortDirection sortDirection;
        GridViewColumnHeader sortColumn;
        /// <summary>
        /// Stays null if InitalizeViewModel returns false or throws in the constructor, which is
        /// why most handlers check it before use.
        /// </summary>
        ReaderDiscoveryViewModel viewModel;
        /// <summary>
        /// Built on the first InitHelp run and reused on every later visit, so the RTF resource is
        /// read only once.
        /// </summary>
        RichTextBox helpDialog = null;

        /// <summary>
        /// Token returned by Globals.ConnectedReaders.Subscribe in Loaded; Unloaded disposes it so
        /// a hidden control stops receiving notifications.
        /// </summary>
        IDisposable _unsubscriber;

        /// <summary>
        /// Used only by Refresh to queue an empty callback on the dispatcher.
        /// </summary>
        private delegate void NoArgDelegate();

        public ReaderDiscovery()
        {
            // Must run first, because the named list views and grid used below only exist after
            // the XAML is loaded.
            InitializeComponent();
            try
            {          

                // The shared view model becomes the DataContext only when the wrapper reports
                // success; otherwise bindings have no source and viewModel stays null.
                if (ViewModelStaticWrapper.InitalizeViewModel(this.Dispatcher) == true)
                {
                    this.viewModel = ViewModelStaticWrapper.readerDisocveryViewModel;
                    this.DataContext = viewModel;
                }
                // Passing true for handledEventsToo makes drag events that the column header has
                // already handled still reach the width handlers.
                DiscoverConnectedReadersListView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(connectedReadersListView_DragDelta), true);
                DiscoverAvailableReadersListView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(availableReadersListView_DragDelta), true);
            }
            catch
            {
            }
        }

        #region Event Handlers
        #region sorting
        /// <summary>
        /// Sorts one of the two lists by the clicked column and shows an up or down arrow template
        /// on that header.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            ListView lsView = sender as ListView;
            var headerClicked = e.OriginalSource as GridViewColumnHeader;
            ICollectionView dataView;
            string sortBy = string.Empty;

            // Ignores clicks that did not land on a real column header, and ignores the action
            // columns whose header text contains DISCONNECT or READ.
            if (headerClicked == null || headerClicked.Column == null || headerClicked.Column.Header == null
                || headerClicked.Content.ToString().Contains("DISCONNECT")
                || headerClicked.Content.ToString().Contains("READ") == true
                )
            {
                return;
            }

            // Clicking "Reader Name" twice gives Ascending and then Descending. A different header
            // removes the old header's arrow and starts again at Ascending.
            if (sortColumn == headerClicked)
            {
                sortDirection = sortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            }
            else
            {
                if (sortColumn != null && sortColumn.Column != null)
                    sortColumn.Column.HeaderTemplate = null;
                this.sortColumn = headerClicked;
                this.sortDirection = ListSortDirection.Ascending;
            }
            if (sortDirection == ListSortDirection.Ascending)
            {
                headerClicked.Column.HeaderTemplate =
                  Resources["ArrowUp"] as DataTemplate;
            }
            else
            {
                headerClicked.Column.HeaderTemplate =
                  Resources["ArrowDown"] as DataTemplate;
            }
            // The default sort key is the path of the column's DisplayMemberBinding. For three
            // header texts the switch below replaces it with a fixed property, so "IP/COM Port"
            // sorts on IPNumber.
            if (sortColumn.Column != null)
            {
                Binding b = sortColumn.Column.DisplayMemberBinding as Binding;
                if (b != null && b.Path != null && b.Path.Path != null)
                    sortBy = b.Path.Path;
            }
            if (headerClicked != null && headerClicked.Column != null && headerClicked.Column.Header != null
                && headerClicked.Content != null)
            {
                switch (headerClicked.Content.ToString().Trim())
                {
                    case "Reader Name":
                        sortBy = "ReaderHostName";
                        break;
                    case "IP/COM Port":
                        sortBy = "IPNumber";
                        break;
                    case "Antennas":
                        sortBy = "AntennaCount";
                        break;
                }
                // A column with no binding path and no switch entry leaves sortBy empty, so
                // nothing is sorted.
                if (!string.IsNullOrEmpty(sortBy))
                {
                    // Picks the view by the sending ListView's name; any sender other than the
                    // connected list sorts the available list.
                    if (lsView.Name == "DiscoverConnectedReadersListView")
                    {
                        dataView = CollectionViewSource.GetDefaultView(DiscoverConnectedReadersListView.ItemsSource);
                    }
                    else
                    { dataView = CollectionViewSource.GetDefaultView(DiscoverAvailableReadersListView.ItemsSource); }


                    // Clearing first leaves only one sort key active, so earlier column sorts do
                    // not act as tie-breakers.
                    dataView.SortDescriptions.Clear();
                    dataView.SortDescriptions.Add(new SortDescription(sortBy, sortDirection));
                    dataView.Refresh();
                }

            }
        }
        #endregion sorting





        /// <summary>
        /// Opens the Bluetooth device picker with unknown devices and the add-device wizard shown.
        /// ShowDialog blocks until the dialog closes, and its result is ignored: handheld
        /// rediscovery runs on the UI dispatcher whatever the user chose.
        /// </summary>
        private void PairNewReader()
        {
            SelectBluetoothDeviceDialog dialog = new SelectBluetoothDeviceDialog();
            dialog.ShowAuthenticated = false;
            dialog.ShowRemembered = false;
            dialog.ShowUnknown = true;
            dialog.AddNewDeviceWizard = true;
            dialog.ShowDialog();
            try
            {
                Globals.UIDispatcher.Invoke(new Action(() =>
                {
                    if (viewModel != null) viewModel.ReDiscoverHHReaderAction();
                }));
            }
            catch
            {
            }

        }

        /// <summary>
        /// Marks the row's reader as selected, then switches the main window to the tab named
        /// ConfigureTabItem. The hosting window must implement IMainUI.
        /// </summary>
        private void ConfigureReaderBtn_Click(object sender, RoutedEventArgs e)
        {
            TabControl tCtrl = (Window.GetWindow(this) as IMainUI).GetMainTabControl();
            Button b = sender as Button;
            if (b == null) return;
            ReaderModel rm = b.DataContext as ReaderModel;
            if (rm == null) return;
            if (viewModel != null)
            {
                viewModel.SelectedReaderToDisconnect = rm;

                // Matches on trimmed IPs and takes the first hit. If no connected reader matches,
                // Globals.SelectedReader becomes null.
                Globals.SelectedReader = Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == viewModel.SelectedReaderToDisconnect.IP.Trim());
            }

            try
            {
                foreach (TabItem item in tCtrl.Items)
                {
                    if (item.Name == "ConfigureTabItem")
                    {
                        item.IsSelected = true;
                        break;
                    }
                }
            }
            catch
            {
            }

        }


        /// <summary>
        /// Runs on both show and hide. When the control becomes visible, it refreshes the connected
        /// list and installs its help content again; exceptions are logged, not rethrown.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            try
            {
                viewModel.RaiseIsEnableChange();
                // NewValue is a boxed bool, so its ToString gives "True" or "False", which
                // bool.Parse accepts.
                if (bool.Parse(e.NewValue.ToString()))
                {
                    if (this.DiscoverConnectedReadersListView.ItemsSource != null)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            CollectionViewSource.GetDefaultView(DiscoverConnectedReadersListView.ItemsSource).Refresh();
                        }));
                    }
                    InitHelp();
                }
            }
            catch (Exception ex)
            {
                Globals.Log(ex.Message);
            }
        }

        #region IObserver Methods
        /// <summary>
        /// Reacts only to ObservablePropertyChangedEventArgs and only to four property names; every
        /// other notification is ignored.
        /// </summary>
        public void OnNext(PropertyChangedEventArgs value)
        {
            ObservablePropertyChangedEventArgs eventData = value as ObservablePropertyChangedEventArgs;
            if (eventData == null)
            { return; }
            if (value.PropertyName.Equals("STATUS_NOTIFY"))
            {
                // For STATUS_NOTIFY the payload is cast to StatusEventArgs, and only
                // INVENTORY_STOP_EVENT is acted on.
                switch (((StatusEventArgs)(eventData.EventArgs)).StatusEventData.StatusEventType)
                {
                    case STATUS_EVENT_TYPE.INVENTORY_STOP_EVENT:
                        // Because && binds tighter than ||, the grid is re-enabled when inventory
                        // is not running, or when it is running but no reader is both connected
                        // and enabled. Example: inventory running with one of two readers still
                        // enabled keeps the grid disabled.
                        if (Globals.ConnectedReaders.Count(p => p.IsConnected && p.IsEnabled) == 0 && Globals.IsInventoryRunning
                            || (Globals.IsInventoryRunning == false)
                            )
                        {
                            Globals.UIDispatcher.Invoke(new Action(() =>
                            {
                                DiscoveryGrid.IsEnabled = true;
                            }));
                        }
                        break;
                }
            }
            if (value.PropertyName.Equals("READER_DISCONNECT"))
            {
                // Invoke runs synchronously on this control's dispatcher, so the connected list
                // view is refreshed before the empty-list check below.
                this.Dispatcher.Invoke(new Action(() =>
            {
                CollectionViewSource.GetDefaultView(DiscoverConnectedReadersListView.ItemsSource).Refresh();
            }));

                // Once the last reader has gone, discovery is enabled again.
                if (Globals.ConnectedReaders.Count == 0)
                {
                    Globals.UIDispatcher.Invoke(new Action(() =>
                    {
                        DiscoveryGrid.IsEnabled = true;
                    }));

                }
            }
            if (value.PropertyName.Equals("LOGIN"))
            {
                // For LOGIN and LOGOUT the Sender is the reader's IP string. It is compared
                // against the trimmed model IP but is not trimmed itself, and an IP with no match
                // is ignored.
                string ip = (string)eventData.Sender;
                ReaderModel rm = viewModel.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == ip);

                if (rm != null)
                {
                    rm.IsRMConnected = true;
                }
            }
            if (value.PropertyName.Equals("LOGOUT"))
            {
                string ip = ((string)eventData.Sender);
                ReaderModel rm = viewModel.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == ip);

                if (rm != null)
                {
                    rm.IsRMConnected = false;
                }
            }
        }

        /// <summary>
        /// Errors from the observed collection are ignored.
        /// </summary>
        public void OnError(Exception error)
        {
        }

        /// <summary>
        /// Completion of the observed collection needs no action.
        /// </summary>
        public void OnCompleted()
        {
        }
        #endregion

        /// <summary>
        /// Called on every gripper drag in the connected list. Action columns are snapped back to
        /// fixed widths, and data columns are pushed back up to a minimum width.
        /// </summary>
        private void connectedReadersListView_DragDelta(object sender, DragDeltaEventArgs e)
        {
            #region to adjust column width
            #region adjust column widths
            var me = e.OriginalSource as Thumb;
            if (me == null)
                return;
            var columnHeader = me.TemplatedParent as GridViewColumnHeader;
            if (columnHeader == null)
                return;
            // These headers hold Buttons, and Button.ToString gives the type name followed by the
            // content, which is what these strings match. Forcing the width each time keeps the
            // READ and DISCONNECT ALL columns from being resized.
            if (columnHeader.Content.ToString() == "System.Windows.Controls.Button: READ")
            {
                columnHeader.Column.Width = 60;
            }
            if (columnHeader.Content.ToString() == "System.Windows.Controls.Button: DISCONNECT ALL")
            {
                columnHeader.Column.Width = 126;
            }
            if (columnHeader != null && columnHeader.Content != null)
            {
                // Compares the trimmed, lower-cased header text. A width is raised only when
                // ActualWidth is below the minimum, so dragging "Reader Name" to 120 resets it to
                // 150, while widening it is allowed.
                switch (columnHeader.Content.ToString().Trim().ToLower())
                {
                    case "reader name":
                        if (columnHeader.Column.ActualWidth < 150)
                        {
                            columnHeader.Column.Width = 150;
                        }
                        break;
                    case "model":
                        if (columnHeader.Column.ActualWidth < 50)
                        {
                            columnHeader.Column.Width = 50;
                        }
                        break;
                    case "ip/com port":
                        if (columnHeader.Column.ActualWidth < 90)
                        {
                            columnHeader.Column.Width = 90;
                        }
                        break;
                    case "reader id":
                        if (columnHeader.Column.ActualWidth < 110)
                        {
                            columnHeader.Column.Width = 110;
                        }
                        break;
                    case "firmware":
                        if (columnHeader.Column.ActualWidth < 70)
                        {
                            columnHeader.Column.Width = 70;
                        }
                        break;
                    case "serial number":
                        if (columnHeader.Column.ActualWidth < 110)
                        {
                            columnHeader.Column.Width = 110;
                        }
                        break;
                    case "mfg. date":
                        if (columnHeader.Column.ActualWidth < 80)
                        {
                            columnHeader.Column.Width = 80;
                        }
                        break;
                    case "antennas":
                        if (columnHeader.Column.ActualWidth < 100)
                        {
                            columnHeader.Column.Width = 100;
                        }
                        break;
                    case "country code":
                        if (columnHeader.Column.ActualWidth < 90)
                        {
                            columnHeader.Column.Width = 90;
                        }
                        break;
                }
            }
            #endregion
            #endregion
        }
        /// <summary>
        /// Same clamping for the available list, but here the action columns are identified by the
        /// ContentStringFormat set on their headers rather than by their header text.
        /// </summary>
        private void availableReadersListView_DragDelta(object sender, DragDeltaEventArgs e)
        {
            #region to adjust column width
            #region adjust column widths
            var me = e.OriginalSource as Thumb;
            if (me == null)
                return;
            var columnHeader = me.TemplatedParent as GridViewColumnHeader;
            if (columnHeader == null)
                return;
            if (columnHeader.ContentStringFormat == "RegionColumn")
            {
                columnHeader.Column.Width = 60;
            }
            if (columnHeader.ContentStringFormat == "PingColumn")
            {
                columnHeader.Column.Width = 100;
            }
            if (columnHeader.ContentStringFormat == "ConnectColumn")
            {
                columnHeader.Column.Width = 80;
            }

            if (columnHeader != null && columnHeader.Content != null)
            {
                switch (columnHeader.Content.ToString().Trim().ToLower())
                {
                    case "reader name":
                        if (columnHeader.Column.ActualWidth < 150)
                        {
                            columnHeader.Column.Width = 150;
                        }
                        break;
                    case "model":
                        if (columnHeader.Column.ActualWidth < 50)
                        {
                            columnHeader.Column.Width = 50;
                        }
                        break;
                    // In this list the address column is headed "IP", and there are no reader id,
                    // antennas or country code columns.
                    case "ip":
                        if (columnHeader.Column.ActualWidth < 90)
                        {
                            columnHeader.Column.Width = 90;
                        }
                        break;
                    case "firmware":
                        if (columnHeader.Column.ActualWidth < 70)
                        {
                            columnHeader.Column.Width = 70;
                        }
                        break;
                    case "serial number":
                        if (columnHeader.Column.ActualWidth < 110)
                        {
                            columnHeader.Column.Width = 110;
                        }
                        break;
                    case "mfg. date":
                        if (columnHeader.Column.ActualWidth < 80)
                        {
                            columnHeader.Column.Width = 80;
                        }
                        break;
                }
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Selects the row's reader as the disconnect target and then runs DisconnectCommand on the
        /// UI dispatcher; any exception is swallowed.
        /// </summary>
        private void DisconnectBtn_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b == null) return;
            ReaderModel rm = b.DataContext as ReaderModel;
            if (rm == null) return;
            if (viewModel != null)
            {
                viewModel.SelectedReaderToDisconnect = rm;

                try
                {
                    Globals.UIDispatcher.Invoke(new Action(() =>
                    {
                        viewModel.DisconnectCommand.Execute(null);
                    }));

                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// A synchronous Invoke at ApplicationIdle priority returns only after the dispatcher has
        /// finished all higher-priority work, including layout and render. This lets the busy
        /// indicator appear before the connect work blocks the UI thread.
        /// </summary>
        public void Refresh(DependencyObject obj)
        {
            obj.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new NoArgDelegate(() => { }));
        }

        /// <summary>
        /// Locks the available list and shows a busy state while a connection is made. The
        /// connection path depends on the reader type.
        /// </summary>
        private void ConnectBtn_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b == null) return;
            ReaderModel rm = b.DataContext as ReaderModel;
            if (rm == null) return;

            // Disabling the list and setting the wait cursor come before Refresh, so that both are
            // drawn before connecting starts.
            DiscoverAvailableReadersListView.IsEnabled = false;
            viewModel.EnableManualConnectionBusyIndicator();
            Mouse.OverrideCursor = Cursors.Wait;
            Refresh(this.ConnectedReadersListIsBusyControl);

            if (viewModel != null)
            {
                viewModel.SelectedReaderToConnect = rm;
                
               
                    // FX-series readers, and readers whose friendly name contains "RE40", are
                    // connected by IP. Other non-Bluetooth readers use their host name. Bluetooth
                    // readers leave the manual device type and address unchanged.
                    if ((rm.ReaderType == Common.Model.READERTYPE.FXSERIES) || (rm.FriendlyName.Contains("RE40")))
                {
                    viewModel.ManualConnectionDeviceType = "Fixed readers(FX9600/FX7500/ATR)";
                    viewModel.ManuallyEnteredIPAddress = rm.IP;
                }
                else if (rm.ReaderType != Common.Model.READERTYPE.BT)
                {
                    viewModel.ManualConnectionDeviceType = "Fixed readers(FX9600/FX7500/ATR)";
                    viewModel.ManuallyEnteredIPAddress = rm.ReaderHostName;
                }

                try
                {
                    // Bluetooth readers go through ConnectCommand with the model as parameter. All
                    // other readers go through ConnectReaderManuallyCommand with null, after the
                    // manual device type and address have been set above.
                    Globals.UIDispatcher.Invoke(new Action(() =>
                    {
                        if (rm.ReaderType == Common.Model.READERTYPE.BT)
                        {
                            viewModel.ConnectCommand.Execute(rm);
                        }
                        else
                        { 
                            viewModel.ConnectReaderManuallyCommand.Execute(null);
                        }
                       
                    }));
                }
                catch
                {
                    Globals.Log("Failed to connect!");
                }
            }

            // Only for Bluetooth readers is the busy indicator turned off here.
            if (viewModel != null && rm.ReaderType == Common.Model.READERTYPE.BT)
            {
                viewModel.DisableManualConnectionBusyIndicator();
            }

            // The cursor and the list are restored for every reader type, including after a failed
            // connect, because exceptions above are caught.
            Mouse.OverrideCursor = null;
            DiscoverAvailableReadersListView.IsEnabled = true;
        }

        private void PingBtn_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b == null) return;
            ReaderModel rm = b.DataContext as ReaderModel;
            if (rm == null) return;
            if (viewModel != null)
            {
                // PingSelectedReaderCommand takes no parameter, so the target reader is passed
                // through SelectedReaderToConnect; the row is selected so that it shows the result.
                viewModel.SelectedReaderToConnect = rm;
                DiscoverAvailableReadersListView.SelectedItem = rm;

                try
                {
                    // A failing ping is swallowed, so the click produces no error message.
                    viewModel.PingSelectedReaderCommand.Execute(null);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Enables discovery only when no inventory is running, starts observing the connected
        /// readers, and installs the help content. Any failure is logged with a panel prefix.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                viewModel.RaiseIsEnableChange();
                DiscoveryGrid.IsEnabled = !Globals.IsInventoryRunning;
                _unsubscriber = Globals.ConnectedReaders.Subscribe(this);
                InitHelp();
            }
            catch (Exception ex)
            {
                Globals.Log("DiscoveryPanel Load Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Drops the subscription taken in Loaded; clearing the field makes a repeated Unloaded
        /// harmless.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_unsubscriber != null)
            {
                _unsubscriber.Dispose();
            }
            _unsubscriber = null;
        }

        /// <summary>
        /// Opens the reader's web page. Addresses starting with "com" in any case, and Bluetooth
        /// readers found by network discovery, only log a message.
        /// </summary>
        private void IP_Click(object sender, RoutedEventArgs e)
        {
            var model = ((Button)sender).DataContext as ReaderModel;
            if (model.IP.ToLower().StartsWith("com") || ((model.ReaderType == READERTYPE.BT) && model.ReaderDiscoveryType == ReaderDiscoveryType.NETWORK))
            {
                Globals.Log("Link not required");
                return;
            }

            Button b = sender as Button;
            if (b == null) return;
            ReaderModel rm = b.DataContext as ReaderModel;
            if (rm == null) return;
            if (viewModel != null)
            {
                viewModel.SelectedReaderToConnect = rm;
                try
                {
                    // Sets the Windows Forms wait cursor around the command and resets it after a
                    // successful run.
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    viewModel.OpenReaderWebPageCommand.Execute(null);
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }
                catch
                {
                }
            }
        }

        #endregion

        #region Help
        /// <summary>
        /// Queued with BeginInvoke at ApplicationIdle, so it runs after layout, when the hosting
        /// window can be found. If the window does not implement IMainUI, nothing happens.
        /// </summary>
        private void InitHelp()
        {
            Globals.UIDispatcher.BeginInvoke(new Action(() =>
            {
                IMainUI mainpage = Window.GetWindow(this) as IMainUI;
                if (mainpage == null)
                    return;
                if (viewModel != null)
                {
                    // The "Help with Discovery" label is set only when this is not the first
                    // launch; the help content below is installed either way.
                    if (viewModel.IsFirstTimeLanuch == false)
                    {
                        mainpage.SetHelpWith123RFIDText("Help with Discovery");
                    }
                }
                if (helpDialog == null)
                {
                    RichTextBox rtbHelpText = new RichTextBox();
                    rtbHelpText.Background = Brushes.Transparent;
                    rtbHelpText.BorderBrush = Brushes.Transparent;
                    rtbHelpText.BorderThickness = new Thickness(0);
                    rtbHelpText.IsReadOnly = true;
                    rtbHelpText.Width = 640;
                    // SelectAll followed by Selection.Load replaces the whole document with the
                    // RTF read from the entry assembly's embedded resource.
                    using (Stream fileStream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.Discovery.rtf"))
                    {
                        rtbHelpText.SelectAll();
                        rtbHelpText.Selection.Load(fileStream, DataFormats.Rtf);
                    }
                    helpDialog = rtbHelpText;
                }
                mainpage.SetHelpWith123RFIDContent(helpDialog);
            }), DispatcherPriority.ApplicationIdle);
        }

        #endregion Help


        # region Region Methods
        /// <summary>
        /// Passes the row's reader to SwitchToSSICDCAction on the static view model directly, not
        /// through the viewModel field.
        /// </summary>
        private void SwitchBtn_Click(object sender, RoutedEventArgs e)
        {
            var model = ((Button)sender).DataContext as ReaderModel;
            ViewModelStaticWrapper.readerDisocveryViewModel.SwitchToSSICDCAction(model);
        }
        # endregion
        private void regionsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }


        /// <summary>
        /// Writes the chosen device type string into the same ManualConnectionDeviceType property
        /// that ConnectBtn_Click sets.
        /// </summary>
        private void cmbDeviceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModelStaticWrapper.readerDisocveryViewModel.ManualConnectionDeviceType = cmbDeviceType.SelectedItem.ToString();
        }


        /// <summary>
        /// After a Yes, runs a hidden, elevated ("runas") cmd to force-kill CoreScanner.exe, then
        /// restarts the service and shuts down the application.
        /// </summary>
        private void ResetScannerServiceButton_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Forms.MessageBox.Show("This action will reset CoreScanner Service and close 123RFID desktop. Do you want to proceed further ?", "Confirm Delete!!",System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                String strCmdText;
                strCmdText = "/C Taskkill /IM CoreScanner.exe /F";
                ProcessStartInfo info = new ProcessStartInfo
                {
                    FileName = Environment.ExpandEnvironmentVariables("%SystemRoot%") + "\\System32\\cmd.exe",
                    Arguments = strCmdText,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                };
                try
                {
                    Process.Start(info);
                    // Process.Start does not wait for the command to finish, so this fixed 800 ms
                    // pause is the only gap between the kill and the restart.
                    Thread.Sleep(800);
                    // Reuses the same elevated, hidden start info and changes only the command.
                    info.Arguments = "/C net start CoreScanner";
                    Process.Start(info);
                }
                catch (Win32Exception ex)
                {
                    // A Win32Exception, raised for example when the elevation prompt is declined,
                    // is logged and the application stays open.
                    Globals.Log(ex.Message);
                    return;
                }
                // Reached only when both commands were launched.
                Application.Current.Shutdown();
            }
        }
    

        /// <summary>
        /// Clicking the Bluetooth image starts pairing and is followed by handheld rediscovery.
        /// </summary>
        private void BluetoothImage_MouseDownEvent(object sender, MouseButtonEventArgs e)
        {
            PairNewReader();
        }
    }







}
