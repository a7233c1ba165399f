/*
 * Shows per-antenna data and an antenna read-count pie chart for the single reader taken from the
 * control's DataContext. The reader is stored on a ReaderMetricsViewModel; DataContextChanged
 * binds it once and fills the antenna list with freshly built FxReaderAntenna objects. While
 * loaded the control observes Globals.ConnectedReaders and rebuilds the antenna list on antenna,
 * connection, enable and inventory notifications, while a 250 ms DispatcherTimer swaps in the view
 * model's pie chart. The timer starts on Loaded if an inventory is already running, or on
 * inventory start, stop and tag-clear notifications, and stops on Unloaded or once the reader is
 * null.
 */
using rfid.api;
using static rfid.api.Events;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ReadSessions.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RFIDReaderTool.Common;

namespace RFIDReaderTool.ReadSessions.View
{
    public partial class ReaderMetricsControl : UserControl, IObserver<PropertyChangedEventArgs>
    {
        public static readonly DependencyProperty SelectedTagIDProperty =
            DependencyProperty.Register("SelectedTagID", typeof(string), typeof(ReaderMetricsControl), new UIPropertyMetadata(""));
        public string SelectedTagID
        {
            get { return (string)GetValue(SelectedTagIDProperty); }
            set { SetValue(SelectedTagIDProperty, value); }
        }

        /// <summary>
        /// Holds this control's reader; the reader is null until DataContextChanged supplies an
        /// FxReader or HHReader.
        /// </summary>
        ReaderMetricsViewModel readerMetricsViewModel;
        DispatcherTimer dispatcherTimer;
        private IDisposable _unsubscriber;

        /// <summary>
        /// Builds a new array on every read, one FxReaderAntenna per entry of the reader's
        /// FxReaderAntennas, with 1-based ports: for four antennas, indexes 0 to 3 become ports 1
        /// to 4. Assigning it to ItemsSource therefore replaces the list items rather than updating
        /// them. Reading it with no reader throws, so most callers check the reader first.
        /// </summary>
        public FxReaderAntenna[] ReaderAntennas
        {
            get
            {
                _fxReaderAntennas = new FxReaderAntenna[readerMetricsViewModel.reader.FxReaderAntennas.Length];
                for (ushort i = 0; i < readerMetricsViewModel.reader.FxReaderAntennas.Length; i++)
                {
                    ushort port = (ushort)(i + 1);
                    _fxReaderAntennas[i] = new FxReaderAntenna(readerMetricsViewModel.reader, port);
                }
                return _fxReaderAntennas;
            }
        }

        /// <summary>
        /// Overwritten by each read of ReaderAntennas.
        /// </summary>
        private FxReaderAntenna[] _fxReaderAntennas;

        public ReaderMetricsControl()
        {
            InitializeComponent();

            // Any exception here is swallowed; the timer is created stopped and is started only
            // from Loaded or OnNext.
            try
            {
                readerMetricsViewModel = new ReaderMetricsViewModel();
                AntennaListView.IsEnabled = true;

                dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                // 250 ms, so the chart is swapped in about four times a second while the timer
                // runs.
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            }
            catch { }
        }

        /// <summary>
        /// Stops itself when there is no reader; otherwise replaces the viewbox child with the
        /// chart the view model returns.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (readerMetricsViewModel.reader == null)
                {
                    dispatcherTimer.Stop();
                    return;
                }

                AntennaReadsViewbox.Child = readerMetricsViewModel.AntennaCountsPieChart;
            }
            catch (Exception) { }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the disposal in Unloaded, so a control that is unloaded and loaded again
            // gets a fresh subscription.
            _unsubscriber = Globals.ConnectedReaders.Subscribe(this);
            if (this.IsLoaded)
            {
                AntennaReadsViewbox.Child = readerMetricsViewModel.AntennaCountsPieChart;
                // Only an inventory that is already running starts the timer here; otherwise
                // OnNext starts it on inventory or tag-clear notifications.
                if (Globals.IsInventoryRunning)
                {
                    dispatcherTimer.Start();
                }
            }
        }

        /// <summary>
        /// Unsubscribes and stops the timer; Loaded starts it again if an inventory is running.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_unsubscriber != null)
            {
                _unsubscriber.Dispose();
            }
            _unsubscriber = null;
            // Null-conditional because the constructor may have failed before the timer was
            // created.
            dispatcherTimer?.Stop();
        }

        /// <summary>
        /// Binds a reader only while none is set, so later DataContext changes are ignored once one
        /// is bound. A DataContext that is neither reader type leaves the reader null, and the next
        /// change tries again. The antenna list is filled only for a connected reader.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (readerMetricsViewModel.reader == null)
            {
                if (this.DataContext is FxReader)
                {
                    readerMetricsViewModel.reader = this.DataContext as FxReader;
                }
                else
                {
                    readerMetricsViewModel.reader = this.DataContext as HHReader;
                }

                if (readerMetricsViewModel.reader != null && readerMetricsViewModel.reader.IsConnected)
                {
                    AntennaListView.ItemsSource = this.ReaderAntennas;
                }
            }
        }

        /// <summary>
        /// Handles only ObservablePropertyChangedEventArgs. The outer catch swallows any failure,
        /// including one from a sender that is not IEvents or from a missing reader in the
        /// host-name check.
        /// </summary>
        public void OnNext(PropertyChangedEventArgs value)
        {
            try
            {
                if (!(value is ObservablePropertyChangedEventArgs eventArgs))
                {
                    return;
                }

                var sender = eventArgs.Sender as IEvents;
                switch (eventArgs.PropertyName)
                {
                    case "ANTENNA_EVENT":
                        try
                        {
                            // The list is rebuilt only for a connected reader but refreshed either
                            // way.
                            if (readerMetricsViewModel.reader != null && readerMetricsViewModel.reader.IsConnected)
                            {
                                AntennaListView.ItemsSource = this.ReaderAntennas;
                            }
                            AntennaListView.Items.Refresh();
                        }
                        catch { }
                        break;

                    case "STATUS_NOTIFY":
                        if (eventArgs.EventArgs != null)
                        {
                            // Status events from other readers are ignored by comparing host
                            // names.
                            if (sender.HostName.Equals(readerMetricsViewModel.reader.HostName))
                            {
                                var eventinfo = ((StatusEventArgs)eventArgs.EventArgs).StatusEventData;
                                switch (eventinfo.StatusEventType)
                                {
                                    // Disconnection and GPI events leave the list and the timer as
                                    // they are.
                                    case STATUS_EVENT_TYPE.DISCONNECTION_EVENT:
                                    case STATUS_EVENT_TYPE.GPI_EVENT:
                                        break;
                                    //connected
                                    case STATUS_EVENT_TYPE.CONNECTION_EVENT:
                                        try
                                        {
                                            if (readerMetricsViewModel.reader != null)
                                            {
                                                AntennaListView.ItemsSource = this.ReaderAntennas;
                                                AntennaListView.Items.Refresh();
                                            }
                                        }
                                        catch { }
                                        break;
                                    //start
                                    case rfid.api.Events.STATUS_EVENT_TYPE.INVENTORY_START_EVENT:
                                    //stop
                                    case rfid.api.Events.STATUS_EVENT_TYPE.INVENTORY_STOP_EVENT:
                                        if (readerMetricsViewModel.reader != null)
                                        {
                                            AntennaListView.ItemsSource = this.ReaderAntennas;
                                        }
                                        AntennaListView.Items.Refresh();
                                        // Both start and stop events start the timer if it is
                                        // idle; a stop event leaves it running, and it stops only
                                        // in the tick when there is no reader or on Unloaded.
                                        if (!dispatcherTimer.IsEnabled)
                                        {
                                            dispatcherTimer.Start();
                                        }
                                        break;
                                }
                            }
                        }
                        break;

                    case "READER_ENABLED":
                        // Unlike the antenna case, the reader does not need to be connected here.
                        if (readerMetricsViewModel.reader != null)
                        {
                            AntennaListView.ItemsSource = this.ReaderAntennas;
                        }
                        AntennaListView.Items.Refresh();
                        break;

                    // Starting the timer after tags are cleared lets the chart be swapped in
                    // again.
                    case "READER_CLEARTAGS":
                        if (!dispatcherTimer.IsEnabled)
                        {
                            dispatcherTimer.Start();
                        }
                        break;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Errors and completion from the observable are ignored.
        /// </summary>
        public void OnError(Exception error) { }

        public void OnCompleted() { }
    }
}
