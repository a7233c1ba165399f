using System.Windows;
using System.Windows.Input;

namespace RFIDReaderTool.Controls
{
    /// <summary>
    /// Interaction logic for MessagePanel.xaml
    /// </summary>
    public partial class MessagePanel : Window
    {
        private string _contents = string.Empty;
        private string _caption = string.Empty;

        public MessagePanel(string contents = "", string caption = "")
        {  
            // Must come first: it creates ContentText, which InitializeDialog writes.
            InitializeComponent();

            _caption = caption;
            _contents = contents;

            // An empty caption leaves the title bar blank, and empty contents leave only the
            // margins at the minimum width of 300.
            InitializeDialog();
        }

        private void InitializeDialog()
        {
            Title = _caption;
            ContentText.Text = _contents;
        }
        /// <summary>
        /// Enable to drag the dialog and move it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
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
            }
            finally
            {
                this.Close();
            }
        }

        private void MessagePanelControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
