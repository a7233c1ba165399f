/*
 * Runs the license-manager tab: on load, when this tab is selected in Globals and a reader is
 * chosen, it sets the offline grid's visibility, defaults the server type and prepares the view
 * model. A reader whose IP holds "COM" only gets a fresh view model, while any other reader must
 * log in, with up to three credential prompts, before license data loads. The operation combo
 * switches the action button between activate and return and locks the device choice for return. A
 * help button shows RTF text embedded in the entry assembly.
 */
using Microsoft.Win32;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Configuration.ViewModel;
using RFIDReaderTool.Controls;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for LicenseManager.xaml
    /// </summary>
    public partial class LicenseManager : UserControl
    {
        /// <summary>
        /// Reassigned for COM readers on load; the handlers reach the current instance through this
        /// field.
        /// </summary>
        private LicenseManagerViewModel ViewModel;
        public LicenseManager()
        {
            InitializeComponent();
           this.ViewModel = new LicenseManagerViewModel();
            this.DataContext = ViewModel;
            
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Globals.SelectedConfigTabItem == "LicenseManagaerTabItem")
                {
                    if (Globals.SelectedReader != null)
                    {
                        IReader reader = Globals.SelectedReader;

                        // The offline grid keeps its visibility only for an offline acquire; every
                        // other pairing of operation and device hides it.
                        if (!(CbLicenseOperation.SelectedItem.ToString() == "Acquire" && CbDevice.SelectedItem.ToString() == "OFF-Line"))
                        {
                            ViewModel.GridOffline = Visibility.Hidden;
                        }

                        CbServerType.SelectedItem = "Local License Server";
                        this.Cursor = Cursors.Wait;
                       
                        // The "COM" match ignores case, and that branch skips login and LoadInit
                        // entirely.
                        if (Globals.SelectedReader.IP.ToUpper().Contains("COM") )
                        {
                            this.ViewModel = new LicenseManagerViewModel();
                            this.DataContext = ViewModel;
                        }
                        else
                        {
                            bool IsLogedIn = false;
                            int retrycount = 0;
                            LoginDialogInfo dialogInfo = new LoginDialogInfo();
                            this.ViewModel.IsBusy(true);
                            // Each pass calls Login first and checks the count second, so Login
                            // runs up to four times: once at the start and once after each of
                            // three prompts. For example, two wrong entries and then a right one
                            // end the loop on the third pass with retrycount at 2.
                            while (!(IsLogedIn = reader.Login()) && retrycount < 3)
                            {
                                // The last argument becomes true from the second prompt on.
                                dialogInfo = LoginDialog.Show(null, "Login", "admin", false, retrycount > 0);

                                // Cancelling leaves IsLogedIn false from the last Login call, so
                                // the control ends disabled.
                                if (dialogInfo.LoginSelected == false)
                                    break;

                                reader.UserName = dialogInfo.UserName;
                                reader.Password = dialogInfo.Password;
                                IsLogedIn = (reader.Password.Equals("change"));
                                retrycount++;
                            }

                            // Success enables the control and loads license data; failure clears
                            // the busy state set before the loop and disables the whole control.
                            if (IsLogedIn)
                            {
                                IsEnabled = true;
                                ViewModel.ChkChecked = true;
                                this.ViewModel.LoadInit();
                            }
                            else
                            {
                                this.ViewModel.IsBusy(false);
                                IsEnabled = false;
                            }
                        }
                        this.Cursor = Cursors.Arrow;

                    }
                }
            }
            catch (Exception)
            {
                MessageBoxEx.Show("Loading screen is failed", "Message", MessageBoxButtonEx.OK, MessageBoxImageEx.Warning);
            }
        }

        /// <summary>
        /// Index 0 means activate and index 1 means return; return forces the first device entry
        /// and locks the device and install-run options, while activate unlocks them. Both show the
        /// online grid, and any other index changes nothing.
        /// </summary>
        private void CbLicenseOperation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (CbLicenseOperation.SelectedIndex == 0)
                {
                    ViewModel.GridOffline = Visibility.Hidden;
                    ViewModel.GridOnline = Visibility.Visible;
                    chkInstallRun.IsEnabled = true;
                    CbDevice.IsEnabled = true;
                    chkInstallRun.IsEnabled = true;
                    btnActivate.Content = "Activate";
                }
                else if (CbLicenseOperation.SelectedIndex == 1)
                {
                    ViewModel.GridOffline = Visibility.Hidden;
                    ViewModel.GridOnline = Visibility.Visible;
                    CbDevice.SelectedIndex = 0;
                    chkInstallRun.IsEnabled = false;
                    CbDevice.IsEnabled = false;
                    chkInstallRun.IsEnabled = false;
                    btnActivate.Content = "Return";
                }

            }
            catch(Exception ex)
            {
                MessageBoxEx.Show(ex.Message, "Message", MessageBoxButtonEx.OK, MessageBoxImageEx.Warning);
            }
}
        private void HelpWithLMSetupButton_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                RichTextBox helpFile = new RichTextBox
                {
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    IsReadOnly = true,
                    Focusable = false
                };

                // Like the general-settings help, the RTF comes from the entry assembly's embedded
                // resources, but this box cannot take focus.
                Stream stream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.RegionSetupHelp.rtf");

                helpFile.SelectAll();
                helpFile.Selection.Load(stream, DataFormats.Rtf);
                HelpDialog.Show(helpFile, "Help with License Manager Setup", false, false);
            }
            catch (Exception)
            {
                throw;
            }
            
            
        }

        private void updateprogressbar_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
