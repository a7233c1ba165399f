/*
 * Shows the applications page for the selected reader and enables it only for FX readers. On load,
 * when the Applications tab is selected, the control logs in to the reader and prompts for
 * credentials after a failure. On success it has UserApplicationViewModel load its data; on
 * failure or cancel the page is disabled. A browse button stores the chosen package path in the
 * view model and shows its file name. The view model is the DataContext and is disposed on unload
 * when a reader is still selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Common;
using RFIDReaderTool.Configuration.ViewModel;
using System.Windows.Threading;
using RFIDReaderTool.ConfigSettings;
using RFIDReaderTool.ReaderDiscovery;
using RFIDReaderTool.Controls;
using Microsoft.Win32;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for UserApplicationsUserControl.xaml
    /// </summary>
    public partial class UserApplicationsUserControl : UserControl
    {
        UserApplicationViewModel ViewModel;
        public FxReader fxReader;
    
        public UserApplicationsUserControl()
        {
            InitializeComponent();
            this.ViewModel = new UserApplicationViewModel();
            this.DataContext = this.ViewModel;

        }
  
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            IReader item = Common.Globals.SelectedReader;
            // The view model's visibility flag is hidden on every load, even when no reader is
            // selected and the method returns.
            this.ViewModel.SetVisibility = Visibility.Hidden;

            if (Common.Globals.SelectedReader == null)
                return;

            try
            {
                // Readers of any other type disable the page.
                if ((item != null) && (item.ReaderType != READERTYPE.FX_READER))
                {
                    this.IsEnabled = false;
                }
                else
                {
                    this.IsEnabled = true;

                    if (Common.Globals.SelectedConfigTabItem == "ApplicationsTabItem")
                    {
                        this.ViewModel.EnableBusyIndicator();

                        bool loginStatus = false;
                        int nRetry = 0;
                        LoginDialogInfo loginDialogInfo = new LoginDialogInfo();
                        // The first Login uses the reader's current credentials. After each
                        // failure up to three prompts follow, and the last argument is true from
                        // the second prompt on. Example: three wrong entries make four Login
                        // calls, then the loop ends with loginStatus false. Cancelling a prompt
                        // leaves the loop at once with loginStatus false.
                        while (!(loginStatus = item.Login()) && nRetry < 3)
                        {
                            loginDialogInfo = LoginDialog.Show(null, "Login", "admin",false ,nRetry > 0);
                            if (!loginDialogInfo.LoginSelected)
                            {
                                break;
                            }
                            item.UserName = loginDialogInfo.UserName;
                            item.Password = loginDialogInfo.Password;
                            nRetry++;
                        }
                        if (loginStatus)
                        {
                            IsEnabled = true;
                            this.ViewModel.LoadInit();
                        }
                        else
                        {
                            this.ViewModel.SetVisibility = Visibility.Hidden;
                            this.ViewModel.DisableBusyIndicator();
                            this.IsEnabled = false;
                        }
                    }   
                    
                }
            }
            catch (Exception ex)
            {
                // Any exception, including from Login or LoadInit, disables the page and shows its
                // message.
                this.ViewModel.DisableBusyIndicator();
                this.IsEnabled = false;
                MessageBoxEx.Show(ex.Message, "Applications", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);

            }
        }
         

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog OpenFileDialog = new OpenFileDialog();
            // The path box is cleared before the dialog opens, so it shows nothing until a file is
            // chosen.
            txbApplicationPath.Text = null;
            OpenFileDialog.ShowDialog();
            // FileName is an empty string when the dialog is cancelled, and that empty value is
            // stored too. The box is then re-enabled with a prompt message.
            ViewModel.ApplicationPath = OpenFileDialog.FileName.ToString();
            if (string.IsNullOrEmpty(OpenFileDialog.FileName))
            {
                 txbApplicationPath.IsEnabled = true;
                ViewModel.CurrentStatus = "Select Package From Browse Button";
            }
            else
            {
                // Only the file name is displayed and the box is locked, while the view model
                // keeps the full path.
                txbApplicationPath.Text = System.IO.Path.GetFileName(OpenFileDialog.FileName.ToString());
                ViewModel.CurrentStatus = "Package File is Selected";
                txbApplicationPath.IsEnabled = false;
            }
           
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The view model is disposed only while a reader is still selected.
            if (Common.Globals.SelectedReader != null && this.ViewModel != null)
            {
                this.ViewModel.Dispose();
            }
        }
    }
}
