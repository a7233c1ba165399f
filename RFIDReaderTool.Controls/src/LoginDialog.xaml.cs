using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RFIDReaderTool.Controls
{
    /// <summary>
    /// Interaction logic for LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog : Window
    {
        /// <summary>
        /// The return value to the call LoginDialog
        /// </summary>
        public LoginDialogInfo LoginDialogResult;

        /// <summary>
        /// Show Share Mode
        /// </summary>
        private bool showShareMode = false;

        /// <summary>
        /// Show failure status
        /// </summary>
        private bool showFailStatus = false;

        /// <summary>
        /// MessageBox
        /// </summary>
        private string caption = "";

        /// <summary>
        /// The contents widget/text to be shown in the dialog
        /// </summary>
        private object loginDialogContents;


        /// <summary>
        /// Initilizes a new LoginDialog using the contents as a parameter
        /// </summary>
        /// <param name="text"></param>
        public LoginDialog(object loginDialogContents = null, string caption = "Login", string userName = "admin", bool showShareMode = false, bool showFailStatus = false)
        {
            // Kept in fields because LoginDialog_Loaded applies them once the window is shown.
            this.loginDialogContents = loginDialogContents;
            this.caption = caption;

            this.showShareMode = showShareMode;
            this.showFailStatus = showFailStatus;

            // Creates the LoginDialogInfo declared as DataContext in the XAML, so InitializeDialog
            // must run after this or LoginDialogResult stays null.
            InitializeComponent();

            // Initialize the user defined values
            InitializeDialog();

            // Null only when the DataContext is not a LoginDialogInfo; the preset user name is
            // then dropped.
            if (LoginDialogResult != null)
            {
                // The user name box is bound to UserName, so edits in it go into the same object
                // that Show returns.
                LoginDialogResult.UserName = userName;
                LoginDialogResult.RaisePropertyChanged("UserName");
            }


        }

        /// <summary>
        /// Initialize the return property values
        /// </summary>
        private void InitializeDialog()
        {
            LoginDialogResult = this.DataContext as LoginDialogInfo;
        }


        /// <summary>
        /// Take action according to the user's choice
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LoginDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Specify which buttons to display
            LoginButton.Visibility = Visibility.Visible;
            // Both buttons are Collapsed in the XAML and become visible only here.
            CancelButton.Visibility = Visibility.Visible;

            // The check box and the failure label start Collapsed and are shown only on request;
            // nothing hides them again.
            if (showShareMode)
            {
                ShareModeCheckBox.Visibility = Visibility.Visible;
            }

            if (showFailStatus)
            {
                FailStatusLabel.Visibility = Visibility.Visible;
            }

            // Set Caption
            Title = caption;

            try
            {
                if (loginDialogContents != null)
                {
                    // Any non-null contents collapse the icon area and clear the content area, but
                    // only a string is put back; other objects leave it empty.
                    iconArea.Visibility = Visibility.Collapsed;

                    // Clear current Canvas 
                    contentArea.Children.Clear();

                    if (loginDialogContents.GetType() == typeof(string))
                    {
                        // It's a text, therefore we need to create a UIElement and add it 
                        // before adding it to the canvas.
                        TextBox contentText = new TextBox();
                        contentText.Text = (string)loginDialogContents;
                        contentText.BorderBrush = Brushes.Transparent;
                        contentText.BorderThickness = new Thickness(0);
                        contentText.Background = Brushes.Transparent;
                        contentText.VerticalAlignment = VerticalAlignment.Stretch;
                        contentText.VerticalContentAlignment = VerticalAlignment.Center;
                        contentText.TextWrapping = TextWrapping.Wrap;
                        // Six wrapped lines at most, against four in MessageBoxDialog.
                        contentText.MaxLines = 6;
                        contentText.IsReadOnly = true;
                        // Not focusable, so keyboard focus stays with the user name and password
                        // fields.
                        contentText.Focusable = false;
                        contentArea.Children.Add(contentText);
                    }
                }
            }
            catch
            {
            }

        }


        /// <summary>
        /// Enable to drag the dialog and move it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, which is why it runs in
            // MouseLeftButtonDown.
            this.DragMove();
        }


        /// <summary>
        /// Closes itself when the mouse is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (LoginDialogResult != null)
                {
                    // Closing by the title bar or by Cancel leaves LoginSelected false and
                    // Password unset.
                    LoginDialogResult.LoginSelected = false;
                }
            }
            catch
            {
            }
            finally
            {
                this.Close();
            }
        }


        /// <summary>
        /// Cancel button actions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (LoginDialogResult != null)
                {
                    LoginDialogResult.LoginSelected = false;
                }
            }
            catch
            {
            }
            finally
            {
                this.Close();
            }
        }




        /// <summary>
        /// OK button actions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (LoginDialogResult != null)
                {
                    LoginDialogResult.LoginSelected = true;
                    // Read directly because PasswordBox.Password is not a dependency property and
                    // cannot be bound.
                    LoginDialogResult.Password = PwdTextBox.Password;
                }
            }
            catch
            {
            }
            finally
            {
                // Closes even if writing the result throws.
                this.Close();
            }
        }



        private void PwdTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the password box acts as Login; the handler does not use the null
                // sender and args.
                this.LoginButton_Click(null, null);
            }
        }


        /// <summary>
        /// This is called by the widget to shows itself
        /// </summary>
        /// <param name="messageBox"></param>
        /// <param name="caption"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        public static LoginDialogInfo Show(object loginDialogContents = null, string caption = "Login", string userName = "admin", bool showShareMode = false, bool showLoginUnsuccessful = false)
        {

            LoginDialog loginDialog = new LoginDialog(loginDialogContents, caption, userName, showShareMode, showLoginUnsuccessful);

            try
            {
                // If setting the owner throws, for example when there is no current Application,
                // the dialog centers on the screen instead.
                loginDialog.Owner = Application.Current.MainWindow;
                loginDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch
            {
                loginDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // Blocks until one of the close handlers runs.
            loginDialog.ShowDialog();

            // The same object is returned on cancel too, so callers check LoginSelected. It is
            // null when the DataContext is not a LoginDialogInfo.
            return loginDialog.LoginDialogResult;
        }



        /// <summary>
        /// Add support for the WatermarkTextBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PwdTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox loPasswordBox = sender as PasswordBox;
            if (loPasswordBox == null)
            {
                return;
            }
            // String has no characters
            if (string.IsNullOrEmpty(loPasswordBox.Password))
            {
                // The cue sits under a transparent PasswordBox and ignores hit testing, so it
                // shows through only while the password is empty.
                PasswordCue.Visibility = Visibility.Visible;
            }
            else
            {
                PasswordCue.Visibility = Visibility.Collapsed;
            }
        }
    }
}
