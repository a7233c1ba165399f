/*
 * Prompts for a reader's admin password and, once login succeeds, decides which dialog comes next.
 * On load, a non-blank stored password on SelectedReaderForRegionSetting is tried first. If it
 * works, the form is skipped by calling the Login handler directly; if it fails, the stored
 * password is cleared. The Login handler logs in and asks the reader for its active region. It
 * then opens RegionConfigurationWindow when no region is set, or ReaderConfigurationErrorWindow
 * when one already is. All reader access and shared state go through the view model in
 * ViewModelStaticWrapper.
 */
using System.Windows;
using System.Windows.Input;
using RFIDReaderTool.ReaderDiscovery.ViewModel;
using RFIDReaderTool.Common.Model;
using static rfid.api.ReaderRegion;

namespace RFIDReaderTool.ReaderDiscovery.View
{
    /// <summary>
    /// Interaction logic for ReaderLoginWindow.xaml
    /// </summary>
    public partial class ReaderLoginWindow : Window
    {
        /// <summary>
        /// Holds the result of the most recent Login call; it starts false and each attempt
        /// overwrites it.
        /// </summary>
        public bool IsReaderLoggedin { get; set; }

        public ReaderLoginWindow()
        {
            InitializeComponent();
            DataContext = ViewModelStaticWrapper.readerDisocveryViewModel;
            IsReaderLoggedin = false;
            loginFailStatuslb.Content = string.Empty;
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
            // Exit without login
            Close();
        }

        private void passwordEntry_KeyDown(object sender, KeyEventArgs e)
        {
            // btnLogin_Click reads the password box directly rather than this view model property.
            ViewModelStaticWrapper.readerDisocveryViewModel.Password = passwordEntry.Password.ToString();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled with a wait cursor while the blocking Login call runs, so it
            // cannot be clicked again. It is re-enabled at the end of the handler.
            btnLogin.IsEnabled = false;
            btnLogin.Cursor = Cursors.Wait;

            IReader currentReader = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting;
            if (currentReader != null)
            {
                // The typed password overwrites the reader's stored one before Login, so the
                // stored value is replaced even when the login then fails.
                currentReader.Password = passwordEntry.Password;

                //Try to login with the given password
                this.IsReaderLoggedin = currentReader.Login();

                ActiveRegionInfo info = null;

                if (this.IsReaderLoggedin)
                {
                    try
                    {
                        // Any exception from GetActiveRegion is swallowed and leaves info null,
                        // which the check below treats as no region set.
                        info = currentReader.GetActiveRegion();
                    }
                    catch
                    { }
                    
                    // A null result or either "not set" marker counts as unconfigured. Any other
                    // region name means the reader already has a region, so the error dialog is
                    // shown instead.
                    if(info == null || info.RegionName == "NO REGION SET" || info.RegionName == "Not Set") 
                    {
                        // Show Configuration Window
                        ViewModelStaticWrapper.readerDisocveryViewModel.IsHoppingSupported = false;
                        // Region configuration opens only when the view model holds a login window
                        // reference. RegionNotSetPopWindow stores this window there before showing
                        // it, so the Close below closes this window.
                        if (ViewModelStaticWrapper.readerDisocveryViewModel.ReaderLoginWindow != null)
                        {
                            ViewModelStaticWrapper.readerDisocveryViewModel.ReaderLoginWindow.Close();
                            RegionConfigurationWindow regionConfigurationWindow = new RegionConfigurationWindow
                            {
                                Owner = Application.Current.MainWindow,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner
                            };
                            // Modal, so this handler does not reach the button reset until region
                            // configuration is closed.
                            regionConfigurationWindow.ShowDialog();

                        }
                    }
                    else 
                    {
                        // Show Error Window
                        Close();
                        ReaderConfigurationErrorWindow window = new ReaderConfigurationErrorWindow()
                        {
                            Owner = Application.Current.MainWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };
                        window.ShowDialog();
                    }
                }
                else 
                {
                    // The window stays open and the button is re-enabled below, so the user can
                    // retry.
                    loginFailStatuslb.Content = "Authorization Failed.";                  
                }
            }

            btnLogin.IsEnabled = true;
            btnLogin.Cursor = Cursors.Hand;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Try to login with the given password
            var reader = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting;
            if (reader != null)
            {
                // A blank or whitespace-only stored password skips auto-login and leaves the form
                // for manual entry.
                if(!string.IsNullOrWhiteSpace(reader.Password))
                {
                    this.IsReaderLoggedin = reader.Login();
                    
                    if(this.IsReaderLoggedin)
                    {
                        // A working stored password skips the form and runs the same flow as a
                        // manual Login, which logs in a second time with the stored password put
                        // in the box (it copies the box over the stored password).
                        passwordEntry.Password = reader.Password;
                        btnLogin_Click(null, null);
                    }
                    else
                    {
                        // A stored password that fails is cleared, so it is not tried again on the
                        // next load.
                        reader.Password = "";
                    }
                }
                
            }
            
        }
    }
}
