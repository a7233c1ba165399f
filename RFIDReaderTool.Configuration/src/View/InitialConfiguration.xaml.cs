/*
 * Hosts the initial reader-configuration screen, whose view model comes from the XAML DataContext
 * and is handed this control as its owner. Each time the control loads it subscribes to the
 * connected-readers notifications, refreshes the view model, and shows either the FCDAT load
 * button (HHReader) or the load-existing button. LOGIN and READER_DISCONNECT notifications send
 * the host back to the ReaderConfiguration panel once no usable reader remains. Unloading disposes
 * the subscription, so each Loaded/Unloaded pair holds at most one subscription.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Configuration.ViewModel;

namespace RFIDReaderTool.Configuration.View
{
	/// <summary>
	/// Interaction logic for InitialConfiguration.xaml
	/// </summary>
	public partial class InitialConfiguration : UserControl, IObserver<PropertyChangedEventArgs>, INotifyPropertyChanged
	{
		/// <summary>
		/// Set from the constructor's parent argument and stays null when that parent is not a
		/// Configuration; the back button and OnNext both call through it.
		/// </summary>
		public Configuration configurationWrapper;
		
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChangedEvent(
			[CallerMemberName] string propertyName = null)
		{
			// Copying the delegate first keeps a handler removed between the null check and the
			// call from causing a null invocation.
			var handler = PropertyChanged;
			if (handler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}

		private InitialConfigurationViewModel vm;
		private IDisposable _unsubscriber;

		public InitialConfiguration(UIElement parent)
		{
			InitializeComponent();
            try
            {
                configurationWrapper = parent as Configuration;
                // DataContext is created by the XAML inside InitializeComponent, so this must come
                // after it; a failed cast lands in the catch and leaves vm null.
                vm = (InitialConfigurationViewModel)DataContext;
                vm.SetOwner(this);
            }
            catch { }
		}

		#region GUI helper Methods

		private void backButton_Click(object sender, RoutedEventArgs e)
		{
            // The online flow is exited whether or not a reader is selected; without a selected
            // reader the current panel stays shown.
            configurationWrapper.ExitOnlineFlow();
            //Show Reader Configuration Panel
            if (Globals.SelectedReader != null)
            {
                configurationWrapper.ShowPanel("ReaderConfiguration");
            }
        }

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Re-subscribing on every load is balanced by the dispose in UserControl_Unloaded.
                _unsubscriber = Globals.ConnectedReaders.Subscribe(this);
                vm.RefreshViewModel();
            }
            catch { }
            // Exactly one of the two load buttons is visible: FCDAT for HHReader instances, the
            // existing-configuration button for every other case, including no reader.
            if (Globals.SelectedReader is HHReader)
            {
                loadExistingConfiguration.Visibility = Visibility.Collapsed;
                loadFCDATConfiguration.Visibility = Visibility.Visible;
            }
            else
            {
                loadExistingConfiguration.Visibility = Visibility.Visible;
                loadFCDATConfiguration.Visibility = Visibility.Collapsed;
            }
        }

		private void LoadReaderProfileComboBox_DropDownOpened(object sender, EventArgs e)
		{
			if (!IsLoaded) return;
			var combo = sender as ComboBox;
			if (combo == null) return;
			// The profile list is rebuilt on every drop-down open, with the wait cursor shown
			// while it loads.
			Mouse.OverrideCursor = Cursors.AppStarting;
			vm.PopulateProfilesCombo();
			Mouse.OverrideCursor = null;
		}
		private void LoadReaderProfileComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// vm can be null if the constructor cast failed, hence the null-conditional.
			vm?.LoadReaderProfileSelectionChanged_Command.Execute(sender);
		}
		private void ScannerImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
		}
		private void RFIDImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
		}

		private void RfidreaderItem_Click(object sender, RoutedEventArgs e)
		{
		}
		private void ScannerreaderItem_Click(object sender, RoutedEventArgs e)
		{
		}

		private void LoadFCDATConfiguration_OnClick(object sender, RoutedEventArgs e)
		{
			if (vm == null)
				return;
			if (Globals.SelectedReader != null)
            {
			    vm.LoadRFIDFCDATFile();
            }
		}

		#endregion GUI helper Methods
		#region IObserver implementation
		public void OnNext(PropertyChangedEventArgs value)
		{
			// Only ObservablePropertyChangedEventArgs are acted on; plain PropertyChangedEventArgs
			// are ignored.
			var observerableValue = value as ObservablePropertyChangedEventArgs;
			if (observerableValue == null) return;
			string _changedItem = ((PropertyChangedEventArgs) observerableValue).PropertyName;
			if (_changedItem == "LOGIN" || _changedItem == "READER_DISCONNECT")
			{
				// Returns to ReaderConfiguration when no reader is selected, or when the selected
				// one has both IsConnected and IsRMConnected false; if either link is up, the
				// screen stays.
				if (Globals.SelectedReader == null || (Globals.SelectedReader != null && Globals.SelectedReader.IsConnected == false && Globals.SelectedReader.IsRMConnected == false))
					configurationWrapper.ShowPanel("ReaderConfiguration");
			}
		}

		public void OnError(Exception error)
		{
		}

		public void OnCompleted()
		{
		}
		#endregion IOberver Implementation

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
            if (_unsubscriber != null)
			{
                _unsubscriber.Dispose();
			}
            // Clearing the reference makes a second Unloaded a no-op.
            _unsubscriber = null;
		}
	}
}
