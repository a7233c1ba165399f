using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RFIDReaderTool.Controls
{
    /// <summary>
    /// Interaction logic for MessageBoxDialog.xaml
    /// </summary>
    public partial class MessageBoxDialog : Window
    {
        /// <summary>
        /// MessageBox
        /// </summary>
        private string caption = "Message";

        /// <summary>
        /// The contents widget/text to be shown in the messagebox
        /// </summary>
        private object messageBoxContents;

        /// <summary>
        /// Tells whether OK, Ok and Cancel, or Yes and No
        /// </summary>
        private MessageBoxButtonEx button;
        /// <summary>
        /// Tells what to display in the Icon space
        /// </summary>
        private MessageBoxImageEx icon;
        private object options;

        /// <summary>
        /// Initilizes a new MessageBox using the contents as a parameter
        /// </summary>
        /// <param name="text"></param>
        public MessageBoxDialog(object messageBoxContents,
                                string caption = "Message",
                                MessageBoxButtonEx button = MessageBoxButtonEx.OK,
                                MessageBoxImageEx icon = MessageBoxImageEx.None,
                                object options = null)
        {
            // Contents must not be null: MessageBoxControl_Loaded calls GetType on them outside
            // any try.
            this.messageBoxContents = messageBoxContents;
            this.caption = caption;
            this.button = button;
            this.icon = icon;
            this.options = options;

            // The stored fields are applied in MessageBoxControl_Loaded, after the named buttons
            // exist.
            InitializeComponent();
        }


        /// <summary>
        /// Take action according to the user's choice
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MessageBoxControl_Loaded(object sender, RoutedEventArgs e)
        {
            // All buttons start Collapsed in the XAML. On-screen order follows the XAML, not this
            // switch: YesNoCancel shows Cancel, No, Yes from left to right. Values outside the
            // enum fall to default and show OK alone.
            switch (button)
            {
                case MessageBoxButtonEx.OK:
                    OKButton.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButtonEx.OKCancel:
                    OKButton.Visibility = Visibility.Visible;
                    CancelButton.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButtonEx.ApplyCancel:
                    ApplyButton.Visibility = Visibility.Visible;
                    CancelButton.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButtonEx.ContinueCancel:
                    ContinueButton.Visibility = Visibility.Visible;
                    CancelButton.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButtonEx.Apply:
                    ApplyButton.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButtonEx.Continue:
                    ContinueButton.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButtonEx.YesNo:
                    YesButton.Visibility = Visibility.Visible;
                    NoButton.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButtonEx.YesNoCancel:
                    YesButton.Visibility = Visibility.Visible;
                    NoButton.Visibility = Visibility.Visible;
                    CancelButton.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButtonEx.ClearCancel:
                    ClearButton.Visibility = Visibility.Visible;
                    CancelButton.Visibility = Visibility.Visible;
                    break;
                default:
                    OKButton.Visibility = Visibility.Visible;
                    break;
            }

            // Set Caption
            Title = caption;

            // Set Content - only handle the simple cases:
            //      - text
            //      - and a real UIELEMENT
            // It's up to the caller to pass in textblocks not listboxes, etc
            if (messageBoxContents.GetType() == typeof(string))
            {
                // It's a text, therefore we need to create a UIElement and add it 
                // before adding it to the canvas.
                TextBox contentText = new TextBox();
                contentText.Text = (string)messageBoxContents;
                contentText.BorderBrush = Brushes.Transparent;
                contentText.BorderThickness = new Thickness(0);
                contentText.Background = Brushes.Transparent;
                contentText.VerticalAlignment = VerticalAlignment.Stretch;
                contentText.VerticalContentAlignment = VerticalAlignment.Center;
                contentText.TextWrapping = TextWrapping.Wrap;
                // Four wrapped lines at most, against six in LoginDialog.
                contentText.MaxLines = 4;
                contentText.IsReadOnly = true;
                contentText.Focusable = false;
                contentArea.Children.Add(contentText);
            }
            else
            {
                // The cast throws for contents that are not a UIElement, and Add throws for an
                // element that already has a parent; either way the content area stays empty.
                try
                {
                    // It's some sort of a UIELEMENT, therefore we can just add it.
                    contentArea.Children.Add((UIElement)messageBoxContents);
                }
                catch
                {
                }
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
                // Closing by the title bar reports None.
                MessageBoxEx.MessageBoxResult = MessageBoxResultEx.None;
            }
            catch
            {
                // The default result is nothing
                return;
            }
            finally
            {
                // Runs even after the catch returns, so the dialog always closes.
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
                // The result must be set before Close, because Show reads it as soon as ShowDialog
                // returns.
                MessageBoxEx.MessageBoxResult = MessageBoxResultEx.Cancel;
            }
            catch
            {
                // The default result is nothing
                return;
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
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxEx.MessageBoxResult = MessageBoxResultEx.OK;
            }
            catch
            {
                // The default result is nothing
                return;
            }
            finally
            {
                this.Close();
            }
        }

        /// <summary>
        /// Continue button actions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxEx.MessageBoxResult = MessageBoxResultEx.Continue;
            }
            catch
            {
                // The default result is nothing
                return;
            }
            finally
            {
                this.Close();
            }
        }

        /// <summary>
        /// Apply button actions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxEx.MessageBoxResult = MessageBoxResultEx.Apply;
            }
            catch
            {
                // The default result is nothing
                return;
            }
            finally
            {
                this.Close();
            }
        }


        /// <summary>
        /// Yes button actions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxEx.MessageBoxResult = MessageBoxResultEx.Yes;
            }
            catch
            {
                // The default result is nothing
                return;
            }
            finally
            {
                this.Close();
            }
        }

        /// <summary>
        /// No button actions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxEx.MessageBoxResult = MessageBoxResultEx.No;
            }
            catch
            {
                // The default result is nothing
                return;
            }
            finally
            {
                this.Close();
            }
        }


        /// <summary>
        /// Clear button actions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxEx.MessageBoxResult = MessageBoxResultEx.Clear;
            }
            catch
            {
                // The default result is nothing
                return;
            }
            finally
            {
                this.Close();
            }
        }
    }
}
