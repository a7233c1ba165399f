/*
 * Tells the user the reader has no region set and, on Continue, routes to the right setup dialog.
 * Handheld readers go to HHRegionConfigWindow. Other readers with a stored password try Login
 * first and open RegionConfigurationWindow directly on success. With no stored password, or after
 * a failed login, ReaderLoginWindow opens and is registered on the view model; the login window
 * later closes itself through that reference. SetRegionInProgress is set on the reader on the
 * non-handheld paths, and every dialog is modal and owned by the main window.
 */
using System.Windows;
using System.Windows.Input;
using RFIDReaderTool.ReaderDiscovery.ViewModel;

namespace RFIDReaderTool.ReaderDiscovery.View
{
    /// <summary>
    /// Description for RegionNotSetPopWindow.
    /// </summary>
    public partial class RegionNotSetPopWindow : Window
    {
        /// <summary>
        /// RegionNotSetPopWindow Constructor
        /// </summary>
        public RegionNotSetPopWindow()
        {
            InitializeComponent();
            ///Sets the Datacontext
            this.DataContext = ViewModelStaticWrapper.readerDisocveryViewModel;
        }
        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //Sets the window close when clicked on cancel button
            Close();
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            //Closes the current window when clicked on continue button
            Close();
            // Close runs first so this prompt is gone before the next modal dialog opens; the rest
            // of the handler still runs after it.
            if (ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.ReaderType == Common.Model.READERTYPE.HANDHELD_READER)
            {
                HHRegionConfigWindow regionConfiguration = new HHRegionConfigWindow()
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                regionConfiguration.ShowDialog();
            }
            else
            {
                // This uses IsNullOrEmpty, while ReaderLoginWindow's load uses IsNullOrWhiteSpace.
                // A whitespace-only password is therefore tried here but not retried when the
                // login window loads.
                if (!string.IsNullOrEmpty(ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.Password))  // if reader has password in readerDB, we just login if it works
                {
                    // Set before the login attempt; nothing in this window resets it.
                    ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.SetRegionInProgress = true;

                    bool logged_in = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.Login();
                    if (logged_in)
                    {
                        RegionConfigurationWindow regionConfigurationWindow = new RegionConfigurationWindow
                        {
                            Owner = Application.Current.MainWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };
                        regionConfigurationWindow.ShowDialog();
                    }

                    // On load, the login window tries the same stored password again. If that
                    // fails, it clears the password and leaves the form for typing.
                    if (!logged_in) // if it doesnt work we open the login window with a password entry box
                    {
                        ReaderLoginWindow regionLoginWindow = new ReaderLoginWindow();
                        // Must be stored before ShowDialog, because btnLogin_Click opens region
                        // configuration only when this reference is non-null.
                        ViewModelStaticWrapper.readerDisocveryViewModel.ReaderLoginWindow = regionLoginWindow;
                        regionLoginWindow.Owner = Application.Current.MainWindow;
                        regionLoginWindow.Title = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.ReaderName + " Admin Login";
                        regionLoginWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        regionLoginWindow.ShowDialog();
                    }
                }

                else // if reader has no password in readerDB, we will create a new session and ask user for login 1st time.
                {
                    // With no stored password, the login window's load skips auto-login and waits
                    // for the user to type one.
                    ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.SetRegionInProgress = true;
                    ReaderLoginWindow regionLoginWindow = new ReaderLoginWindow();
                    ViewModelStaticWrapper.readerDisocveryViewModel.ReaderLoginWindow = regionLoginWindow;
                    regionLoginWindow.Owner = Application.Current.MainWindow;
                    regionLoginWindow.Title = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.ReaderName + " Admin Login";
                    regionLoginWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    regionLoginWindow.ShowDialog();
                }
            }
        }


    }
}
