/*
 * Code-behind for the firmware update reader list, sharing state through the static Globals
 * collections and the FirmwareUpdateViewModel in DataContext. On Loaded it gives the view model
 * the host window and the list view, then calls the view model's InitTable. Each time the control
 * becomes visible, it rebuilds Globals.UpdatingFirmwareReaders from the connected readers, sorts
 * it by ValidSSI and fills the parent window's help area. Header clicks re-sort the list's default
 * collection view and show an arrow template. Header drags hold each column above a minimum width.
 */
using Microsoft.Win32;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Firmware.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace RFIDReaderTool.Firmware.View
{
    /// <summary>
    /// Interaction logic for Firmware.xaml
    /// </summary>
    public partial class Firmware : UserControl
    {
        #region helpers

        /// <summary>
        /// Sort state kept between header clicks: clicking the same header again flips the
        /// direction, and clicking a different header resets it to Ascending.
        /// </summary>
        private ListSortDirection sortDirection = ListSortDirection.Ascending;
        private GridViewColumnHeader sortColumn = null;

        /// <summary>
        /// Used only by Refresh, to queue an empty callback.
        /// </summary>
        private delegate void NoArgDelegate();
        /// <summary>
        /// Caches the help RichTextBox after InitHelp builds it, so later visibility changes reuse
        /// it instead of reloading the RTF.
        /// </summary>
        private RichTextBox helpDialog;
        #endregion
        #region constructor

        public Firmware()
        {

            InitializeComponent();

            // The handler is attached through the type rather than an instance, so every
            // constructed Firmware control receives each refresh.
            FirmwareUpdateViewModel.refresh += FirmwareUpdateViewModel_refresh;

            // Only a view model that the XAML has already assigned is found here. If there is
            // none, this step is skipped, and UserControl_Loaded reads DataContext again later.
            FirmwareUpdateViewModel viewModel = this.DataContext as FirmwareUpdateViewModel;
            if (viewModel != null)
            {
                if (!viewModel.IsLoaded)
                    viewModel.InitializeViewModel();
            }
            // Passing true for handledEventsToo lets drag deltas from the header thumbs reach the
            // handler even after the header has marked them handled.
            this.updateFirmwareReadersListView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(this.connectedReadersListView_DragDelta), true);

        }

        /// <summary>
        /// Forces the main tab control to re-render the current tab by switching to tab 0 and back.
        /// The string argument is ignored.
        /// </summary>
        private void FirmwareUpdateViewModel_refresh(object sender, string e)
        {
            try
            {
                // The empty catch covers only the queuing of this action. Exceptions thrown inside
                // the action are not caught here.
                Globals.UIDispatcher.BeginInvoke((Action)(() =>
                {
                    // The sleep runs on the UI thread inside the dispatcher callback, so the UI is
                    // blocked for 500 ms.
                    System.Threading.Thread.Sleep(500);

                    // Nothing is done if the control is detached or the host window does not
                    // implement IMainUI, since the empty catch is outside the queued action.
                    IMainUI mainUI = Window.GetWindow(this) as IMainUI;
                    if (mainUI == null)
                        return;
                    var mainTabControl = mainUI.GetMainTabControl();
                    int current = mainTabControl.SelectedIndex;
                    mainTabControl.SelectedIndex = 0;
                    // UpdateLayout lets the switch to tab 0 take effect before the original index
                    // is restored. For example, current 2 goes to 0 and then back to 2.
                    mainTabControl.UpdateLayout();

                    mainTabControl.SelectedIndex = current;



                }));




            }
            catch { }
        }
        #endregion


        #region events

        private void GridViewColumnHeaderClickedHandler(object sender,
                                                    RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            String headerString = String.Empty;

            // Headers whose content contains "Checked", such as a checkbox column, are never
            // sorted.
            if (headerClicked == null ||
                headerClicked.Column == null ||
                headerClicked.Column.Header == null || headerClicked.Content.ToString().Contains("Checked"))
            {
                return;
            }

            if (sortColumn == headerClicked)
            {
                // Toggle sorting direction.
                sortDirection = sortDirection == ListSortDirection.Ascending
                                               ? ListSortDirection.Descending
                                               : ListSortDirection.Ascending;
            }
            else
            {
                // Remove arrow from previously sorted column.
                if (sortColumn != null && sortColumn.Column != null)
                    sortColumn.Column.HeaderTemplate = null;

                // A new column always starts ascending.
                sortColumn = headerClicked;
                sortDirection = ListSortDirection.Ascending;
            }

            if (sortDirection == ListSortDirection.Ascending)
                headerClicked.Column.HeaderTemplate = Resources["ArrowUp"] as DataTemplate;
            else
                headerClicked.Column.HeaderTemplate = Resources["ArrowDown"] as DataTemplate;

            // The sort path starts as the column's DisplayMemberBinding path. The switch below
            // overrides it for four captions, so "IP/COM Port" sorts by IP.
            if (sortColumn.Column != null)
            {
                Binding column_binding = sortColumn.Column.DisplayMemberBinding as Binding;
                if (column_binding != null && column_binding.Path != null && column_binding.Path.Path != null)
                    headerString = column_binding.Path.Path;
            }




            if (headerClicked != null && headerClicked.Column != null && headerClicked.Column.Header != null && headerClicked.Content != null)
            {
                // Captions not listed keep the binding path. If a column has no Binding,
                // headerString stays empty and no sort is applied, although the arrow template has
                // already been set.
                switch (headerClicked.Content.ToString().Trim())
                {
                    case "Reader Name":
                        headerString = "FriendlyName";
                        break;
                    case "IP/COM Port":
                        headerString = "IP";
                        break;
                    case "Firmware":
                        headerString = "Firmware";
                        break;
                    case "Update Status":
                        headerString = "UpdateStatusMessage";
                        break;
                }

                if (!string.IsNullOrEmpty(headerString))
                {
                    // Works on the same default view that InitTable sorts. It clears any earlier
                    // sort, so only one sort key is ever active.
                    ICollectionView dataView = CollectionViewSource.GetDefaultView(updateFirmwareReadersListView.ItemsSource);

                    dataView.SortDescriptions.Clear();
                    SortDescription sd = new SortDescription(headerString, sortDirection);
                    dataView.SortDescriptions.Add(sd);
                    dataView.Refresh();
                }
            }


        }

        /// <summary>
        /// Keeps each captioned column at a minimum width. Captions are trimmed and lowercased
        /// before matching. For example, dragging "Update Status" to 200 resets it to 260. Captions
        /// not listed have no minimum.
        /// </summary>
        private void connectedReadersListView_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb originalSource = e.OriginalSource as Thumb;
            if (originalSource == null)
                return;

            GridViewColumnHeader gridViewColumnHeader = originalSource.TemplatedParent as GridViewColumnHeader;
            if (gridViewColumnHeader == null)
                return;
            if (gridViewColumnHeader != null && gridViewColumnHeader.Content != null)
            {
                switch (gridViewColumnHeader.Content.ToString().Trim().ToLower())
                {
                    case "reader name":
                        if (gridViewColumnHeader.Column.ActualWidth < 150)
                            gridViewColumnHeader.Column.Width = 150;
                        break;
                    case "model":
                        if (gridViewColumnHeader.Column.ActualWidth < 50)
                            gridViewColumnHeader.Column.Width = 50;
                        break;
                    case "ip":
                        if (gridViewColumnHeader.Column.ActualWidth < 90)
                            gridViewColumnHeader.Column.Width = 90;
                        break;
                    case "reader id":
                        if (gridViewColumnHeader.Column.ActualWidth < 110)
                            gridViewColumnHeader.Column.Width = 110;
                        break;
                    case "firmware":
                        if (gridViewColumnHeader.Column.ActualWidth < 100)
                            gridViewColumnHeader.Column.Width = 100;
                        break;
                    case "serial number":
                        if (gridViewColumnHeader.Column.ActualWidth < 110)
                            gridViewColumnHeader.Column.Width = 110;
                        break;
                    case "mfg. date":
                        if (gridViewColumnHeader.Column.ActualWidth < 80)
                            gridViewColumnHeader.Column.Width = 80;
                        break;
                    case "locale":
                        if (gridViewColumnHeader.Column.ActualWidth < 90)
                            gridViewColumnHeader.Column.Width = 90;
                        break;
                    case "update status":
                        if (gridViewColumnHeader.Column.ActualWidth < 260)
                            gridViewColumnHeader.Column.Width = 260;
                        break;

                }
            }

        }


        private void IPButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the row's reader. Its IP is passed to the view model's
            // command, and nothing happens if either the reader or the view model is missing.
            IReader reader = ((Button)sender).DataContext as IReader;
            FirmwareUpdateViewModel viewModel = this.DataContext as FirmwareUpdateViewModel;
            if (reader != null && viewModel != null)
                viewModel.OpenReaderWebPageCommand.Execute(reader.IP);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {


            try
            {
                if (this.DataContext != null)
                {

                    FirmwareUpdateViewModel viewModel = this.DataContext as FirmwareUpdateViewModel;
                    if (viewModel == null)
                        return;

                    // The host window and the list view are handed to the view model before
                    // viewModel.InitTable runs. The two notifications then make bindings re-read
                    // those properties. Any exception in this step is swallowed.
                    viewModel.MainUIWindow = Window.GetWindow(this) as IMainUI;
                    viewModel.firmwareUpdateReadersListView = this.updateFirmwareReadersListView;
                    viewModel.InitTable();
                    viewModel.RaisePropertyChanged("IsEnabledForFirmwareUpdate");
                    viewModel.RaisePropertyChanged("UpdateFirmwareStatusText");
                }






            }
            catch
            {


            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Runs only when the control becomes visible, so the table and the help are
                // rebuilt each time the view is shown.
                if ((bool)e.NewValue)
                {
                    InitTable();
                    InitHelp();
                }

            }
            catch { }
        }



        #endregion
        #region methods
        /// <summary>
        /// Runs synchronously on the UI dispatcher. It keeps readers that were previously updated,
        /// are connected and are not SLED, then refills the list with the connected readers. A kept
        /// reader that is absent from the new list is appended again; one that is present passes on
        /// its flag and status message.
        /// </summary>
        private void InitTable()
        {
            Globals.UIDispatcher.Invoke((Action)(() =>
            {
                // The snapshot is taken into a separate list before Clear, because Clear empties
                // the collection it was filtered from.
                ObservableList<IReader> previousUpdatedReader = new ObservableList<IReader>();

                try
                {
                    previousUpdatedReader.AddRange(Globals.UpdatingFirmwareReaders.Where(r => (r.PreviouslyUpdated == true && r.IsConnected == true && r.ReaderType != READERTYPE.SLED)));
                }
                catch { }

                Globals.UpdatingFirmwareReaders.Clear();
                Globals.UpdatingFirmwareReaders.AddRange(Globals.ConnectedReaders.Where(r => r.IsConnected == true));

                foreach (IReader reader in previousUpdatedReader)
                {
                    // Readers are matched by ReaderID. If IDs are duplicated, only the first match
                    // gets the carried-over flag and status.
                    IReader exitingReader = Globals.UpdatingFirmwareReaders.FirstOrDefault<IReader>(r => r.ReaderID == reader.ReaderID);
                    if (exitingReader == null)
                    {


                        // For example, reader B updated earlier, still IsConnected but no longer
                        // in ConnectedReaders, is appended back with its old status.
                        Globals.UpdatingFirmwareReaders.Add(reader);

                    }

                    else
                    {
                        exitingReader.PreviouslyUpdated = true;
                        exitingReader.UpdateStatusMessage = reader.UpdateStatusMessage;
                    }

                }

                ICollectionView dataView = CollectionViewSource.GetDefaultView(updateFirmwareReadersListView.ItemsSource);

                dataView.SortDescriptions.Clear();
                // Resets the view to ValidSSI descending, replacing any sort chosen through the
                // headers.
                SortDescription sd = new SortDescription("ValidSSI", ListSortDirection.Descending);
                dataView.SortDescriptions.Add(sd);
                dataView.Refresh();



            }
            ));
        }

        public static void Refresh(DependencyObject obj)
        {
            // Invoke blocks until the dispatcher reaches ApplicationIdle priority, so all pending
            // work of higher priority is processed before this method returns.
            obj.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new NoArgDelegate(delegate { }));
        }

        private void InitHelp()
        {
            // The synchronous Invoke below lets exceptions reach the caller's catch. The
            // BeginInvoke work runs later, outside that catch.
            IMainUI parentWindow = (Window.GetWindow(this) as IMainUI);
            Globals.UIDispatcher.Invoke(new Action(() =>
            {
                parentWindow.SetHelpWith123RFIDText("Help with Firmware Update");

            }));

            // Queued at ApplicationIdle, so the help content is built after pending layout and
            // rendering.
            Globals.UIDispatcher.BeginInvoke((Action)(() =>
            {
                if (helpDialog == null)
                {


                    RichTextBox rtb = new RichTextBox() {
                        Background = Brushes.Transparent,
                        BorderBrush = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        IsReadOnly = true,
                        Width = 640
                    };

                    // The RTF is read from the entry assembly's manifest resources, not from this
                    // library's.
                    Stream documentStream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.FirmwareUpdateHelp.rtf");



                    // SelectAll followed by Selection.Load replaces the box's entire default
                    // document with the RTF content.
                    rtb.SelectAll();

                    rtb.Selection.Load(documentStream, DataFormats.Rtf);

                    helpDialog = rtb;
                }


                // The same cached instance is passed to the parent window on every call.
                parentWindow.SetHelpWith123RFIDContent(this.helpDialog);

            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }




        #endregion

    }

}
