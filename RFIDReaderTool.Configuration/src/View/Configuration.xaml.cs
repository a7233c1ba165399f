/*
 * Hosts the configuration area as one content panel that swaps between five child views: the
 * reader list, the initial configuration, the device configuration, reader editing and the scanner
 * property grid. The child views are built once in the constructor and reused. ShowPanel, and the
 * grid's close handler, replace ContentPanel's child. It is called on load, on reader status
 * notifications and by other code through the public methods. While the control is loaded it
 * observes Globals.ConnectedReaders; the subscription taken in Loaded is disposed in Unloaded.
 * When the control becomes visible, it gives the hosting window a help text loaded once from an
 * embedded RTF resource.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Reflection;
using System.IO;
using System.ComponentModel;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ConfigSettings;
using static rfid.api.Events;


namespace RFIDReaderTool.Configuration.View
{
	/// <summary>
	/// Interaction logic for Configuration.xaml
	/// </summary>
	public partial class Configuration : UserControl, IObserver<PropertyChangedEventArgs>
	{
		/// <summary>
		/// Each child view is kept for the control's lifetime, so switching panels reuses the same
		/// instance and its state.
		/// </summary>
		private ReaderConfiguration readerConfiguration;
		private InitialConfiguration initialConfiguration;
		private DeviceConfiguration deviceConfiguration;
		private ScannerPropertyGrid scannerPropertyGrid = null;
		private EditReaderConfiguration editReaderConfiguration;
        private RichTextBox helpDialog;
        /// <summary>
        /// Subscription handle to Globals.ConnectedReaders; it is set in Loaded and cleared in
        /// Unloaded.
        /// </summary>
        private IDisposable _unsubscriber;

		public Configuration()
		{
			this.InitializeComponent();
          
            try
            {
                this.readerConfiguration = new ReaderConfiguration(this);
                this.initialConfiguration = new InitialConfiguration(this);
                this.editReaderConfiguration = new EditReaderConfiguration(this);
                this.deviceConfiguration = new DeviceConfiguration(this);
                scannerPropertyGrid = new ScannerPropertyGrid();
                // The grid starts in offline mode; ShowOfflineGrid and ExitOnlineFlow set it back
                // to false as well.
                scannerPropertyGrid.OnlineFlowMode = false;
                scannerPropertyGrid.CloseScannerPropGrid += new EventHandler(ScannerPropertyGrid_CloseScannerPropGrid);
            }
            catch
            {

            }
		}

		/// <summary>
		/// When the grid asks to close, the view returns to the reader list, the same result as
		/// ShowPanel("ReaderConfiguration").
		/// </summary>
		private void ScannerPropertyGrid_CloseScannerPropGrid(object sender, EventArgs e)
		{
			this.ContentPanel.Children.Clear();
			this.ContentPanel.Children.Add(readerConfiguration);
			this.readerConfiguration.Visibility = Visibility.Visible;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			try
            {
                
                this._unsubscriber = RFIDReaderTool.Common.Globals.ConnectedReaders.Subscribe(this);
                // Without a selected reader the reader list is shown, otherwise the initial
                // configuration page. If scanner configuration parameters were specified, the grid
                // then replaces that panel, because each ShowPanel call clears ContentPanel first.
                if(Globals.SelectedReader == null)
				{
					this.ShowPanel("ReaderConfiguration");
				}
				else
				{
					this.ShowPanel("InitialConfiguration");
				}
				if ( ScannerConfigManager.IsConfigParamSpecified() )
				{
					this.ShowPanel("scannerPropertyGrid");
				}
			}
            catch
            {
            }
		}
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Disposing ends the subscription so OnNext is not called on an unloaded control;
            // clearing the field lets the next Loaded subscribe afresh.
            if(_unsubscriber != null)
            {
                this._unsubscriber.Dispose();
            }
            this._unsubscriber = null;

        }
        /// <summary>
        /// Resets the grid to offline mode and reinitialises its data before showing whichever
        /// panel is named.
        /// </summary>
        public void ShowOfflineGrid(string panelName)
		{
			scannerPropertyGrid.OnlineFlowMode = false;
			scannerPropertyGrid.InitConfigData();
			this.ShowPanel(panelName);
		}
		public void ExitOnlineFlow()
		{
			scannerPropertyGrid.OnlineFlowMode = false;
		}
		/// <summary>
		/// Every case clears ContentPanel before adding, so only one child is shown at a time; a
		/// name matching no case leaves the current panel in place. Opacity 0.8 dims a page while
		/// the selected reader reports UpdateInProgress, and 1 restores it.
		/// </summary>
		public void ShowPanel(string panelName)
		{
			switch (panelName)
			{
				case "scannerPropertyGrid":
					this.ContentPanel.Children.Clear();
					this.ContentPanel.Children.Add(scannerPropertyGrid);
					this.scannerPropertyGrid.Visibility = Visibility.Visible;
					break;

				case "ReaderConfiguration":
					this.ContentPanel.Children.Clear();
					this.ContentPanel.Children.Add(readerConfiguration);
					this.readerConfiguration.Visibility = Visibility.Visible;
					break;

				case "DeviceConfiguration":
					this.ContentPanel.Children.Clear();
					this.ContentPanel.Children.Add(deviceConfiguration);
					this.deviceConfiguration.Visibility = Visibility.Visible;
					if (Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress)
						deviceConfiguration.Opacity = 0.8;
					else
						deviceConfiguration.Opacity = 1;
					break;

				case "InitialConfiguration":
					this.ContentPanel.Children.Clear();
					this.ContentPanel.Children.Add(initialConfiguration);
					this.initialConfiguration.Visibility = Visibility.Visible;
					if (Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress)
						initialConfiguration.Opacity = 0.8;
					else
						initialConfiguration.Opacity = 1;
					break;

				case "EditReaderConfiguration":
					this.ContentPanel.Children.Clear();
					this.ContentPanel.Children.Add(editReaderConfiguration);
					this.editReaderConfiguration.Visibility = Visibility.Visible;
					if (Globals.SelectedReader != null)
					{
						// With no selected reader the previous DataContext is kept.
						this.editReaderConfiguration.DataContext = Globals.SelectedReader;
					}
					if (Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress)
						this.editReaderConfiguration.Opacity = 0.8;
					else
						this.editReaderConfiguration.Opacity = 1;
					break;
			}
		}

		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				if ((bool)e.NewValue == true)
				{
					// Help is set at ApplicationIdle, after layout, once the control has become
					// visible. A window that does not implement IMainUI makes the cast null, and
					// then nothing is done.
					Globals.UIDispatcher.BeginInvoke(new Action(() =>
					{
						Common.Interface.IMainUI window = Window.GetWindow(this) as Common.Interface.IMainUI;
						if (window == null)
							return;

						window.SetHelpWith123RFIDText("Help with Configuration");
						// The help box is built on first display and cached, so the resource
						// stream is read only once.
						if (this.helpDialog == null)
						{
							RichTextBox helpBox = new RichTextBox { Background = Brushes.Transparent, BorderBrush = Brushes.Transparent, BorderThickness = new Thickness(0), IsReadOnly = true, Width = 640 };
							Stream rtfStream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.ConfigHelp.rtf");
							// Selecting all and loading into the selection replaces the whole
							// empty document with the RTF content.
							helpBox.SelectAll();
							helpBox.Selection.Load(rtfStream, System.Windows.DataFormats.Rtf);
							this.helpDialog = helpBox;
						}
						window.SetHelpWith123RFIDContent(helpDialog);

					}), System.Windows.Threading.DispatcherPriority.ApplicationIdle, null);
					
				}
			}
			catch
			{
 
			}
		}
        public void OnNext(PropertyChangedEventArgs value)
        {
            // Only ObservablePropertyChangedEventArgs carry the sender, property name and event
            // data read below; other arguments are ignored.
            if (value as Common.Model.ObservablePropertyChangedEventArgs == null) return;
            var sender = ((Common.Model.ObservablePropertyChangedEventArgs)value).Sender;
            switch (((Common.Model.ObservablePropertyChangedEventArgs)value).PropertyName)
            {
                case "ANTENNA_EVENT":
                    break;
                case "STATUS_NOTIFY":
                    var statusEventArgs = (((Common.Model.ObservablePropertyChangedEventArgs)value).EventArgs as StatusEventArgs);
                    STATUS_EVENT_TYPE eventType = statusEventArgs.StatusEventData.StatusEventType;
                    // A disconnection while no reader is selected sends the view back to the
                    // reader list; the other notification names are accepted and do nothing.
                    if (eventType == STATUS_EVENT_TYPE.DISCONNECTION_EVENT && Globals.SelectedReader == null)
                       {
                           this.ShowPanel("ReaderConfiguration");
                            
                       }
                    break;
                case "READ_NOTIFY":
                   
                    break;
                case "READER_ENABLED":
                    break;
                default:
                    break;
            }
        }
        public void OnError(Exception error)
        {
            
        }
        public void OnCompleted()
        {
            
        }
    }
}
