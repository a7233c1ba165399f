/*
 * Hosts the communication settings for the globally selected reader, with a CommunicationViewModel
 * as its DataContext. On load, only FXRFID readers get an enabled panel, and models containing
 * 7000 hide Bluetooth and Wi-Fi. When the communication sub-tab is active, the control logs in to
 * the reader before asking the view model to load settings. Other handlers keep the Ethernet
 * IPv4/IPv6 grids, the pass key and the Wi-Fi settings in step with the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Configuration.ViewModel;
using RFIDReaderTool.ConfigSettings;
using RFIDReaderTool.Controls;


namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for CommunicationUserControl.xaml
    /// </summary>
    /// 
    public partial class CommunicationUserControl : UserControl
    {

        private CommunicationViewModel ViewModel;
        public CommunicationUserControl()
        {
            InitializeComponent();
            ViewModel = new CommunicationViewModel();
            this.DataContext = ViewModel;
            // This raises cmbEthernet_SelectionChanged, which is why ViewModel is assigned first;
            // settings are fetched there only if the selected reader is already logged in.
            cmbEthernet.SelectedIndex = 0;

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            IReader reader = Globals.SelectedReader;
            if (reader == null)
                return;
            // To Disable the passkey field to copy the value
            txtPasskey.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, DoNotCopyCut));
            txtPasskey.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, DoNotCopyCut));
            try
            {
                // Non-FXRFID readers get a disabled panel and no login attempt.
                if (reader != null && reader.ReaderType != Common.Model.READERTYPE.FXRFID)
                {
                    IsEnabled = false;
                    return;
                }
                if (reader.modelName.Contains("7000"))
                {
                    BTExpander.Visibility = Visibility.Collapsed;
                    WIFIExpander.Visibility = Visibility.Collapsed;
                }
                else
                {
                    BTExpander.Visibility = Visibility.Visible;
                    WIFIExpander.Visibility = Visibility.Visible;
                }

                if (Globals.SelectedCommunicationSubTabItem == "CommunicationTabItem")
                {
                    bool bResult = false;
                    int idx = 0;
                    LoginDialogInfo ldi = new LoginDialogInfo();
                    ViewModel.IsBusy(true);
                    // Login is tried before each prompt, so the sequence is: fail, prompt (idx
                    // 0→1), fail, prompt (1→2), fail, prompt (2→3), fail, then exit with bResult
                    // false. That gives four Login calls and three prompts at most, and Cancel
                    // stops early.
                    while (!(bResult = reader.Login()) && idx < 3)
                    {
                        // The last argument marks every prompt after the first as a retry; the
                        // entered credentials replace the reader's before the next Login call.
                        ldi = LoginDialog.Show(null, "Login", "admin", false, idx > 0 ? true : false);

                        if (!ldi.LoginSelected)
                        {
                            break;
                        }
                        reader.UserName = ldi.UserName;
                        reader.Password = ldi.Password;
                        idx = idx + 1;
                    }

                    if (bResult)
                    {
                        IsEnabled = true;
                        BTExpander.IsExpanded = false;
                        WIFIExpander.IsExpanded = false;
                        NetworkExpander.IsExpanded = true;
                        // Busy is cleared in this method only on the failure and exception paths.
                        this.ViewModel.LoadInit();
                    }
                    else
                    {
                        ViewModel.IsBusy(false);
                        IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while checking or logging in leaves the panel disabled and shows
                // its message.
                ViewModel.IsBusy(false);
                IsEnabled = false;
                MessageBoxEx.Show(ex.Message, "Communication", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
               
            }
        }

        private void DoNotCopyCut(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void cmbEthernet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = cmbEthernet.SelectedItem as ComboBoxItem;
            // Any selection other than an item whose content is exactly "IPV4", including no
            // selection, shows the IPv6 grid.
            if (item != null && item.Content.ToString() == "IPV4")
            {
                grdEthernetIPV4.Visibility = Visibility.Visible;
                grdEthernetIPV6.Visibility = Visibility.Collapsed;

            }
            else
            {
                grdEthernetIPV4.Visibility = Visibility.Collapsed;
                grdEthernetIPV6.Visibility = Visibility.Visible;
            }
            // Network settings are reread only for a logged-in reader, and any failure is
            // swallowed so that switching the view does not raise.
            if (ViewModel != null && Globals.SelectedReader != null && Globals.SelectedReader.IsLogin)
            {
                try
                {
                    ViewModel.GetEthernetNetworkInterfaceSettingsAction();
                }
                catch
                {

                }
            }
        }

        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            Expander exp = sender as Expander;
            // For 7000 models a collapse is undone at once, so the remaining sections stay open.
            if (Globals.SelectedReader != null && Globals.SelectedReader.modelName.Contains("7000"))
                exp.IsExpanded = true;

        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Copies the pass key into the view model by hand, since PasswordBox.Password does not
            // support data binding.
            if (DataContext != null)
            {
                (DataContext as CommunicationViewModel).IPv4BluetoothPassKey = ((PasswordBox)sender).Password;
            }
        }

        private void WIFIExpander_Expanded(object sender, RoutedEventArgs e)
        {
            // An unset DataContext on the wireless control skips loading.
            WirelessConfigViewModel vm = (RFIDReaderTool.Configuration.ViewModel.WirelessConfigViewModel)WirelessUserControl.DataContext;
            if (vm != null)
                vm.LoadInit();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
             // Collapsing Wi-Fi on unload means the next expansion raises Expanded again and
             // reloads the wireless settings.
             WIFIExpander.IsExpanded = false;
            
        }
    }
}
