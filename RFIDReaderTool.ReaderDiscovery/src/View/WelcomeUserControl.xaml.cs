/*
 * Binds the control to a shared discovery view model, loads an embedded RTF overview into its
 * grid, and mirrors the checkbox selections of previously connected readers into the view model's
 * list of readers to connect. The constructor gets the view model through ViewModelStaticWrapper,
 * restores saved readers and raises the change so the bindings refresh. Visibility changes refresh
 * the enabled state and send empty help text to the hosting window. Helpers open a Bluetooth
 * pairing dialog and query Bluetooth and USB readers, building a dictionary keyed by Bluetooth
 * address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using InTheHand.Windows.Forms;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.ReaderDiscovery.Model;
using RFIDReaderTool.ReaderDiscovery.ViewModel;
using Symbol.RFID.SDK;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.ReaderDiscovery.View
{
    /// <summary>
    /// Provides the mechanisms to discover (Bluetooth) and other readers on the 'network side' of the wall 
    /// and then the ability to (ultimately) connect to rfid readers
    /// </summary>
    public partial class WelcomeUserControl : UserControl
    {
        /// <summary>
        /// Set only in the constructor; if initialization throws before assignment, it stays null
        /// and the handlers below depend on it.
        /// </summary>
        ReaderDiscoveryViewModel viewModel;
        /// <summary>
        /// Replaced with a new list each time GetAvailableRFIDReaderList runs, holding one created
        /// reader per discovered reader info.
        /// </summary>
        List<IRfidReader> readerList = new List<IRfidReader>();
        public WelcomeUserControl()
        {
            InitializeComponent();
            try
            {
                // InitalizeViewModel creates the view model only on its first call, so every
                // instance of this control shares one.
                if (ViewModelStaticWrapper.InitalizeViewModel(this.Dispatcher))
                {
                    viewModel = ViewModelStaticWrapper.readerDisocveryViewModel;
                    this.DataContext = viewModel;
                    // Saved readers are loaded before the change is raised, so bindings see the
                    // restored list.
                    viewModel.DeSerializeConnectedReaders();
                    viewModel.RaisePreviouslyConnectedReadersChange();
                }
            }
            catch  {  }
        }

        // remembering selections
        private void readerCB_Checked(object sender, RoutedEventArgs e)
        {
            // Ignores which checkbox fired and rescans all previously connected readers, adding
            // each selected one not already present, so repeated checks never add duplicates.
            foreach (var selectedPreviousReader in Globals.PreviouslyConnectedReaders.Where(x => x.IsSelected).ToList())
            {
                if (!viewModel.SelectedReadersToConnect.Contains(selectedPreviousReader))
                    viewModel.SelectedReadersToConnect.Add(selectedPreviousReader);
            }
            // Raised once after the loop, not per added reader.
            viewModel.RaiseSelectedReadersToConnectChange();
        }

        private void readerCB_Unchecked(object sender, RoutedEventArgs e)
        {
            // Removes every reader whose IsSelected is false, whichever checkbox was cleared.
            foreach (var notSelectedReader in Globals.PreviouslyConnectedReaders.Where(x => !x.IsSelected).ToList())
            {
                if (viewModel.SelectedReadersToConnect.Contains(notSelectedReader))
                    viewModel.SelectedReadersToConnect.Remove(notSelectedReader);
            }
            viewModel.RaiseSelectedReadersToConnectChange();
        }


        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                viewModel.RaiseIsEnableChange();
                // Dispatcher.Invoke runs the lambda synchronously on the UI thread.
                Globals.UIDispatcher.Invoke(() =>
                {
                    // The empty property pattern matches only when the window is non-null and
                    // implements IMainUI.
                    if (Window.GetWindow(this) is IMainUI { })
                        (Window.GetWindow(this) as IMainUI).SetHelpWith123RFIDText("");
                });
            }
            catch  {   }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var richtTextBox = new RichTextBox()
                {
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    IsReadOnly = true,             
                    Focusable = true,
                };

                // The resource is read from the entry assembly, not this library; if the name is
                // not found the stream is null, Load throws, the catch swallows it, and no text
                // box is added.
                Stream stream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.Overview.rtf");

                // Selecting all first makes Load replace the whole default document with the RTF
                // content.
                richtTextBox.SelectAll();                     
                richtTextBox.Selection.Load(stream, DataFormats.Rtf);
                OverviewGrid.Children.Add(richtTextBox);
            }
            catch  {  }

        }
  
        void ReaderDisappearedHandler(object sender, ReaderStatusChangedEventArgs e)
        {
        }

        void ReaderConnectedHandler(object sender, ReaderStatusChangedEventArgs e)
        {
        }

        void ReaderDisconnectedHandler(object sender, ReaderStatusChangedEventArgs e)
        {
        }

        private void PairNewReader()
        {
            // Lists only unknown devices and uses the add-device wizard for pairing; the dialog
            // result is not examined.
            var dialog = new SelectBluetoothDeviceDialog
            {
                ShowAuthenticated = false,
                ShowRemembered = false,
                ShowUnknown = true,
                AddNewDeviceWizard = true,
            };
            dialog.ShowDialog();
        }


        public static List<IRfidReaderInfo> InitReaderList()
        {
            // One call covers both transports because the search flags are combined.
            var readerManagement = RfidSdk.RemoteReaderManagementServicesFactory.Create();
            var readerInfos = readerManagement.GetReaders(ReaderSearchOptions.Bluetooth | ReaderSearchOptions.Usb);
            return readerInfos;
        }

        // for creating a list of RFID readers
        private Dictionary<string, RFIDReaderItemInfo> GetAvailableRFIDReaderList()
        {
            readerList = new List<IRfidReader>();
            var rfidReaders = new Dictionary<string, RFIDReaderItemInfo>();
            // Readers are sorted by friendly name before each one is created.
            foreach (var readerInfo in RFIDLibraryUtility.InitReaderList().OrderBy(o => o.FriendlyName))
            {
                var reader = RFIDLibraryUtility.CreateReader(readerInfo);
                readerList.Add(reader);
                var item = new RFIDReaderItemInfo(){ BluetoothAddress = readerInfo.BluetoothAddress, ComPortNumber = readerInfo.ComPortNumber, FriendlyName = reader.FriendlyName, Status = readerInfo.Status, Reader = reader };
                // Dictionary.Add throws on a null or duplicate Bluetooth address, ending the
                // method with earlier readers already in readerList.
                rfidReaders.Add(readerInfo.BluetoothAddress, item);
            }

            return rfidReaders;
        }
    }
}
