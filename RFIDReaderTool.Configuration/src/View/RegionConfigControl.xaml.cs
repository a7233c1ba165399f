/*
 * Lets the user view and edit the region settings of the selected reader. The constructor binds a
 * default RegionConfigViewModel. On load, nothing happens unless the region tab is the selected
 * tab and a reader is selected. If that reader is running an inventory or an update, the control
 * is disabled instead. Otherwise a view model is chosen by reader type: handhelds get the HH grid
 * and an HHRegionConfigViewModel, and FX readers get the standard grid. Other types must pass a
 * login loop before their view model loads. Visibility changes re-check whether the panel may be
 * edited.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using System.Reflection;
using RFIDReaderTool.Controls;
using RFIDReaderTool.Configuration.ViewModel;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for RegionConfigControl.xaml
    /// </summary>
    public partial class RegionConfigControl : UserControl
    {
        #region Constructors

        /// <summary>
        /// Replaced on each load for non-handheld readers. The handheld path sets DataContext to
        /// its own view model and leaves this field unchanged.
        /// </summary>
        private RegionConfigViewModel ViewModel;
        public RegionConfigControl()
        {
            this.InitializeComponent();
            this.ViewModel = new RegionConfigViewModel();
            this.DataContext = this.ViewModel;
        }

        #endregion Constructors

        #region Private Methods

        private void HelpWithRegionSetupButton_Click(object sender, RoutedEventArgs e)
        {
            var rtb = new RichTextBox()
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                IsReadOnly = true,
                Focusable = false                
            };

            // Load the rtf into the flow document.
            var assembly = Assembly.GetEntryAssembly();
            var resourceStream = assembly.GetManifestResourceStream("RFIDReaderToolUI.Assets.RegionSetupHelp.rtf");

            rtb.SelectAll();
            rtb.Selection.Load(resourceStream, DataFormats.Rtf);

            // Only an OK-style close is offered, since the dialog is purely informational.
            HelpDialog.Show(rtb, "Help with Region Setup", showCancel: false);
        }

        private void RegionConfig_Loaded(object sender, RoutedEventArgs e)
        {
            // The tab name is a plain string kept in Globals. This control only loads while that
            // string equals "RegionConfigTabItem".
            if (Globals.SelectedConfigTabItem != "RegionConfigTabItem" || Globals.SelectedReader == null)
            {
                return;
            }

            // Block update on the user if an inventory is running or if there is an update in progress.
            if (Globals.SelectedReader.IsInventoryRunning || Globals.SelectedReader.UpdateInProgress)
            {
                // The whole control is disabled and no view model is loaded, so settings cannot
                // change during an inventory or an update.
                this.IsEnabled = false;
                return;
            }
            else
            {
                this.IsEnabled = true;
            }

            // The wait cursor covers the synchronous loading below. Every path that gets past the
            // checks above reaches the reset to Arrow at the end.
            this.Cursor = Cursors.Wait;
            if (Globals.SelectedReader.ReaderType == Common.Model.READERTYPE.HH)
            {
                var hhViewModel = new HHRegionConfigViewModel();
                DataContext = hhViewModel;
                ((HHReader)Globals.SelectedReader).ClearUnreadReaderResponses();
                hhViewModel.LoadInit();
                this.HHRegionSettingsGrid.Visibility = Visibility.Visible;
                this.RegionSettingsGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.HHRegionSettingsGrid.Visibility = Visibility.Collapsed;
                this.RegionSettingsGrid.Visibility = Visibility.Visible;
                if (Globals.SelectedReader.ReaderType == Common.Model.READERTYPE.FX)
                {
                    this.ViewModel = new RegionConfigViewModel();
                    this.ViewModel.LoadInit();
                    this.DataContext = this.ViewModel;
                }
                else
                {
                    var reader = Globals.SelectedReader;

                    // Login with username and password
                    var isLoggedIn = false;
                    var count = 0;
                    var loginInfo = new LoginDialogInfo();

                    // The first Login uses the reader's stored credentials. Each failure opens the
                    // dialog, and from the second dialog on it shows an unsuccessful-login notice.
                    // Trace: a fail, then dialog with count 0→1, fail, dialog 1→2, fail, dialog
                    // 2→3, fail, and count<3 ends the loop. That makes at most four Login calls
                    // and three dialogs. Cancelling the dialog breaks out with isLoggedIn false.
                    while (!(isLoggedIn = reader.Login()) && count < 3)
                    {
                        loginInfo = LoginDialog.Show(null, "Login", "admin", false, showLoginUnsuccessful: count > 0);

                        if (!loginInfo.LoginSelected)
                        {
                            break;
                        }

                        reader.UserName = loginInfo.UserName;
                        reader.Password = loginInfo.Password;
                        count++;
                    }

                    if (isLoggedIn)
                    {
                        this.IsEnabled = true;
                        this.ViewModel = new RegionConfigViewModel();
                        this.DataContext = this.ViewModel;
                        this.ViewModel.LoadInit();
                    }
                    else
                    {
                        // On a failed or cancelled login, SelectedConfigTabItem is cleared, so
                        // later Loaded events return early at the tab check. The control also
                        // stays disabled.
                        this.progressControl.Visibility = Visibility.Collapsed;
                        Globals.SelectedConfigTabItem = "";
                        this.IsEnabled = false;
                    }
                }
            }

            this.Cursor = Cursors.Arrow;
        }

        private void _this_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion Private Methods

        private void listHHChannels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void _this_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Globals.SelectedReader != null)
            {
                // This uses the global inventory flag, whereas loading checks the selected
                // reader's own flag. With no reader selected, the panel is always disabled.
                if ((Globals.IsInventoryRunning) ||
                   (Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress))
                {
                    RegionConfigPanel.IsEnabled = false;
                }
                else
                {
                    RegionConfigPanel.IsEnabled = true;
                }
            }
            else
            {
                RegionConfigPanel.IsEnabled = false;
            }
        }
    }
}
