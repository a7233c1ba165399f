/*
 * Binds a new serial-port configuration view model to the control and, on load, decides whether
 * the panel is usable. Readers that are not fixed high-performance, or whose model name contains
 * 7000 or 7500, get a disabled panel. Otherwise the panel is enabled, and when the serial-port
 * sub-tab is selected the user must log in before the view model loads its settings.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Configuration.ViewModel;
using RFIDReaderTool.Controls;
using System;
using System.Windows.Controls;


namespace RFIDReaderTool.Configuration.View
{
	/// <summary>
	/// Interaction logic for SerialPortConfigurationUserControl.xaml
	/// </summary>
	public partial class SerialPortConfigurationUserControl : UserControl
	{
        /// <summary>
        /// The constructor sets this instance as DataContext, and it is the same instance whose
        /// LoadInit runs after a successful login.
        /// </summary>
        SerialPortConfigurationViewModel ViewModel;
		public SerialPortConfigurationUserControl()
		{
			this.InitializeComponent();
            ViewModel = new SerialPortConfigurationViewModel();
            this.DataContext = ViewModel;
        }
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            #region Check Connected Reader
            // With no reader connected, the enabled state is left as it is and nothing is loaded.
            if (Globals.SelectedReader == null)
            {
                return;
            }
            else
            {
                bool isLogin = false;
                IReader reader = Globals.SelectedReader;
                try
                {
                    if (reader.ReaderType != READERTYPE.FIXED_HIGH_PERF || Globals.SelectedReader.modelName.IndexOf("7000") > -1 || Globals.SelectedReader.modelName.IndexOf("7500") > -1)
                    {
                        //disable the configuration panel
                        this.IsEnabled = false;
                        return;
                    }
                    else
                    {
                        //Enable the configuration panel
                        this.IsEnabled = true;

                        #region Login Process
                        // On any other sub-tab the panel stays enabled but no login happens and
                        // nothing is loaded.
                        if (Globals.SelectedCommunicationSubTabItem == "SerialPortConfigurationTabItem")
                        {
                            isLogin = false;
                            int i = 0;
                            LoginDialogInfo info = new LoginDialogInfo();
                            // Login is tried first with the stored credentials, so no dialog
                            // appears if that succeeds. After a failed attempt the dialog asks for
                            // new credentials, and from the second prompt on it is flagged as a
                            // retry. With i capped at 3, there are at most three prompts and four
                            // Login calls. Cancelling the dialog ends the loop early.
                            while (!(isLogin = reader.Login()) && i < 3)
                            {
                                info = LoginDialog.Show(null, "Login", "admin", false, i > 0);

                                if (info.LoginSelected == false)
                                    break;
                                reader.UserName = info.UserName;
                                reader.Password = info.Password;
                                i++;
                            }
                            if (isLogin)
                            {
                                this.ViewModel.LoadInit();
                            }
                            else
                            {
                                // A failed or cancelled login disables the panel.
                                this.IsEnabled = false;
                            }
                        }
                        #endregion
                    }
                }
                catch (Exception) { }
            }
            #endregion
        }

        private void HelpWithSerialPortConfigButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}
