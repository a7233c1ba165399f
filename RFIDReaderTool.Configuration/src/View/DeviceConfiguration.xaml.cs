/*
 * Device configuration panel that navigates through its parent Configuration control and leaves
 * when the selected reader goes away. The constructor takes its DataContext as a
 * DeviceConfigurationViewModel and registers this control as its owner. While loaded, it observes
 * Globals.ConnectedReaders and refreshes the view model. LOGIN or READER_DISCONNECT notifications
 * send it back to the reader list when no usable reader remains, and unloading disposes the
 * subscription.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;


namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for DeviceConfiguration.xaml
    /// </summary>
    public partial class DeviceConfiguration : UserControl, IObserver<PropertyChangedEventArgs>, INotifyPropertyChanged
    {
        /// <summary>
        /// Set from the constructor's parent argument; it is null when the parent is not a
        /// Configuration.
        /// </summary>
        public Configuration configurationWrapper;
        private ViewModel.DeviceConfigurationViewModel vm;
        private IDisposable _unsubscriber;

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName supplies the calling member's name, and nothing is
        /// raised when there are no subscribers.
        /// </summary>
        protected void RaisePropertyChangedEvent([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                handler(this, args);
            }
        }

        #endregion

        public DeviceConfiguration(UIElement parent)
        {
            InitializeComponent();
            try
            {
                configurationWrapper = parent as Configuration;
               
                // The DataContext must already be a DeviceConfigurationViewModel here; otherwise
                // the cast throws, the catch below swallows it, and vm is left null.
                vm = (ViewModel.DeviceConfigurationViewModel)DataContext;
                vm.SetOwner(this);
            }
            catch
            {
	
            }

        }
        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears the global selection before returning to the reader list panel.
            Globals.SelectedReader = null;
            configurationWrapper.ShowPanel("ReaderConfiguration");
        }

        public void RFIDInitialCOnfiguration_CLick(object sender, RoutedEventArgs e)
        {
            configurationWrapper.ShowPanel("InitialConfiguration");
        }
        public void ScanInitialCOnfiguration_CLick(object sender, RoutedEventArgs e)
        {
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
               
                // This subscription is paired with the Dispose in UserControl_Unloaded, so that
                // notifications stop once the panel leaves the visual tree.
                _unsubscriber = Globals.ConnectedReaders.Subscribe(this);
                
                vm.RefreshViewModel();
            }
            catch { }
        }

        private void ScannerreaderItem_Click(object sender, RoutedEventArgs e)
        {
        }

        #region IObserver<PropertyChangedEventArgs> Members

        public void OnNext(PropertyChangedEventArgs value)
        {
            //To update the status in  control
            ObservablePropertyChangedEventArgs argument = value as ObservablePropertyChangedEventArgs;
            // Only the ObservablePropertyChangedEventArgs subtype is acted on; plain
            // PropertyChangedEventArgs are ignored.
            if (argument == null)
                return;

            string propertyName = argument.PropertyName;
            switch (propertyName)
            {
                case "LOGIN":
                case "READER_DISCONNECT":
                    // Both events leave this panel when no reader is selected, or when the
                    // selected reader is neither IsConnected nor IsRMConnected.
                    if (Globals.SelectedReader == null || (Globals.SelectedReader != null && !Globals.SelectedReader.IsConnected && !Globals.SelectedReader.IsRMConnected))
                        configurationWrapper.ShowPanel("ReaderConfiguration");
                    break;
            }

        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
        #endregion

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_unsubscriber != null)
                _unsubscriber.Dispose();
            // Cleared so that a later unload without a new load does not dispose twice.
            _unsubscriber = null;
        }
    }
}
