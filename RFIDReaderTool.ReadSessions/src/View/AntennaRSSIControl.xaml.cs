/*
 * Shows an RSSI chart for one antenna and refreshes it while that antenna's reader is running an
 * inventory. The antenna comes from the DataContext and is passed to AntennaRSSIViewModel, whose
 * AntennaRSSIChart is placed into AntennaRSSIViewbox. A 100 ms DispatcherTimer drives the refresh.
 * It starts on load if an inventory is already running, or later in OnNext when this reader
 * reports an inventory or access start, and it stops itself once the antenna is missing,
 * disconnected or disabled. Loaded subscribes to Globals.ConnectedReaders and Unloaded disposes
 * that subscription.
 */
namespace RFIDReaderTool.ReadSessions.View {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.ComponentModel;
    using RFIDReaderTool.ReadSessions.ViewModel;
    using rfid = rfid.api;
    using RFIDReaderTool.Common;
    using RFIDReaderTool.Common.Model;

    /// <summary>
    /// Interaction logic for AntennaRSSIControl.xaml
    /// </summary>
    public partial class AntennaRSSIControl : UserControl,System.IObserver<PropertyChangedEventArgs> 
    {
        /// <summary>
        /// Bindable tag ID with an empty-string default; it is copied into the view model on load,
        /// on the first antenna assignment and on every tick during an inventory.
        /// </summary>
        public static readonly DependencyProperty SelectedTagIDProperty =
       DependencyProperty.Register("SelectedTagID", typeof(string), typeof(AntennaRSSIControl), new UIPropertyMetadata(""));

        public string SelectedTagID
        {
            get {return (string)GetValue(SelectedTagIDProperty);}
            set {SetValue(SelectedTagIDProperty,value);}
        }
        private AntennaRSSIViewModel antennaRSSIViewModel;
        private DispatcherTimer dispatcherTimer;

        private IDisposable _unsubscriber;

        public AntennaRSSIControl()
        {
            InitializeComponent();
            try
            {
                // Any failure here is swallowed, so the control still loads but the view model or
                // timer may stay null.
                antennaRSSIViewModel = new AntennaRSSIViewModel();
                dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            }catch {
            }
        }
        
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Once stopped here, the timer restarts only through Loaded or a later start status
            // event.
            if (antennaRSSIViewModel.antenna == null || !antennaRSSIViewModel.antenna.Connected || !antennaRSSIViewModel.antenna.Enabled) 
            {
                dispatcherTimer.Stop();
                return;
            }
            if (Globals.IsInventoryRunning)
            {
                // During an inventory the current selection is pushed and the chart is reassigned
                // on every tick, so the Viewbox follows the view model.
                antennaRSSIViewModel.selectedTagID = SelectedTagID;
                AntennaRSSIViewbox.Child = antennaRSSIViewModel.AntennaRSSIChart;
            }
            else 
            {
                // Outside an inventory the chart is refreshed only while the reader holds no tags.
                if (antennaRSSIViewModel.antenna.Reader.Tags.Length == 0)
                    AntennaRSSIViewbox.Child = antennaRSSIViewModel.AntennaRSSIChart;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Until Unloaded disposes this subscription, reader notifications arrive in OnNext.
            _unsubscriber = Globals.ConnectedReaders.Subscribe(this);
            antennaRSSIViewModel.selectedTagID = SelectedTagID; 
            AntennaRSSIViewbox.Child = antennaRSSIViewModel.AntennaRSSIChart;
            // If no inventory is running yet, the timer waits for OnNext to start it.
            if (Globals.IsInventoryRunning)
            {
                dispatcherTimer.Start();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_unsubscriber != null)
                _unsubscriber.Dispose();

            _unsubscriber = null;
            // Stopping the timer ends refreshes once the control leaves the visual tree.
            dispatcherTimer.Stop();
        }




        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The antenna is set only while none is held, so later DataContext changes do not
                // switch antennas. A DataContext that is not an FxReaderAntenna gives null, which
                // leaves the slot open for the next change.
                if (antennaRSSIViewModel.antenna == null)
                {
                    antennaRSSIViewModel.antenna = this.DataContext as FxReaderAntenna;
                    antennaRSSIViewModel.selectedTagID = SelectedTagID; 
                }
            }
            catch (Exception) { }
        }



        public void OnNext(PropertyChangedEventArgs value)
        {
            try
            {
             
              ObservablePropertyChangedEventArgs observablePropertyChangedEventArgs = value as ObservablePropertyChangedEventArgs;
              if (observablePropertyChangedEventArgs == null) return;
                object sender = observablePropertyChangedEventArgs.Sender;
                switch (observablePropertyChangedEventArgs.PropertyName)
                {
                    case "STATUS_NOTIFY":
                        // Only notifications whose sender HostName matches this antenna's reader
                        // are acted on. A sender or payload of an unexpected type is swallowed by
                        // the outer catch.
                        if(observablePropertyChangedEventArgs.EventArgs!=null && (observablePropertyChangedEventArgs.Sender as RFIDReaderTool.Common.Interface.IEvents).HostName.Equals(antennaRSSIViewModel.antenna.Reader.HostName))
                            switch ((observablePropertyChangedEventArgs.EventArgs as rfid.Events.StatusEventArgs).StatusEventData.StatusEventType)
                            {
                                case rfid.Events.STATUS_EVENT_TYPE.INVENTORY_START_EVENT:     
                                case rfid.Events.STATUS_EVENT_TYPE.ACCESS_START_EVENT:
                                    // The IsEnabled check stops a running timer from being
                                    // restarted when both start events arrive.
                                    if(!dispatcherTimer.IsEnabled)
                                        dispatcherTimer.Start();
                                    break;
                            }
                        break;
                   
                    
                }

            }
            catch (Exception) { }
        }

   
        /// <summary>
        /// Errors and completion from the reader collection are ignored, and the subscription ends
        /// only in Unloaded.
        /// </summary>
        public void OnError(Exception error)
        {
          
        }


        public void OnCompleted()
        {
            
        }

    
 
    }   
}
