/*
 * Popup offered when an LLRP connection to a reader fails. Cancel marks isCancled so the caller,
 * reading the flag after the window closes, can stop. Continue instead retries the reader login,
 * prompting for credentials between attempts, and records the outcome in the reader's
 * IsRMConnected flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;

namespace RFIDReaderTool.ReaderDiscovery.View
{
    /// <summary>
    /// Interaction logic for LLRPConnectionFailedPopupWindow.xaml
    /// </summary>
    public partial class LLRPConnectionFailedPopupWindow : Window
    {
        IReader fxReader;
        /// <summary>
        /// The caller reads this after the window closes: true only when Cancel was pressed.
        /// </summary>
        public bool isCancled;

        public LLRPConnectionFailedPopupWindow(IReader fxReader)
        {
            InitializeComponent();

            this.isCancled = false;
            this.fxReader = fxReader;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.isCancled = true;
            this.Close();
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            // Close runs first, but the handler keeps going, so the login prompts appear after the
            // popup is gone.
            this.Close();
            this.isCancled = false;

            bool isLoginSucc = false;
            int loginCount = 0;
            // Login runs before the count check. With repeated failures that means four Login
            // calls and three prompts: counts 0, 1 and 2 prompt, then the fourth failure exits
            // with count 3. The last argument passes true from the second prompt on.
            while (!(isLoginSucc = fxReader.Login()) && loginCount < 3)
            {
                LoginDialogInfo loginInfo = LoginDialog.Show(null, "Login", "admin", false, loginCount > 0);
                if (!loginInfo.LoginSelected)
                {
                    break;
                }

                fxReader.UserName = loginInfo.UserName;
                fxReader.Password = loginInfo.Password;
                // Cleared while retrying with new credentials, and set to true only after a
                // successful login.
                fxReader.IsRMConnected = false;   // need to login again so that rm status page is active
                loginCount++;
            }
            if (!isLoginSucc)
            {
                System.Windows.MessageBox.Show("Login to reader failed.", "Error");
            }
            else
            {
                fxReader.IsRMConnected = true;
            }
            this.Close();
        }

        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        //mouse down event
        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();//drag the window to another location on the screen
        }
    }
}
