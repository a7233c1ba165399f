/*
 * Window displaying the configuration parameters report, bound to the shared SaveConfigViewModel
 * instance that is pointed at this window and refreshed when it loads. It supplies dragging and
 * closing for the custom title bar, rejects non-numeric margin input, and hides the document
 * viewer's copy button.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RFIDReaderTool.Common;
using RFIDReaderTool.Configuration.ViewModel;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for PrintParametersReport.xaml
    /// </summary>
    public partial class PrintParametersReport : Window
    {
        private const string ReportDir = @"C:\Users\Public\Documents\123RFID\Data Files";

        /// <summary>
        /// Matches any run of characters other than digits, '.' and '-'.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9.-]+");

        private SaveConfigViewModel vm;

        public PrintParametersReport()
        {
            InitializeComponent();
            try
            {
                // The same static view model serves every such window; SetOwner points it at this
                // one before it becomes the DataContext.
                vm = SaveConfigViewModel.StaticInstance;
                vm.SetOwner(this);
                DataContext = vm;
            }
            catch { }
        }

        
        #region Event Functions

        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, which this MouseLeftButtonDown handler
            // guarantees.
            DragMove();
        }

        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes only the popup; the window stays open.
            Popup.IsOpen = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null)
                return;
            vm.RefreshViewModel();
        }

        private void Margin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the input: typing "a" matches and is rejected, while
            // "5", "." or "-" pass through.
            e.Handled = _regex.IsMatch(e.Text);
        }

        private void documentViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // FindChild searches the viewer's visual tree for the button named CopyButton; Hidden
            // keeps its layout space, unlike Collapsed.
            var copySelectedToClipboardButton = Utilities.FindChild<Button>(documentViewer, "CopyButton");
            if (copySelectedToClipboardButton == null)
            {
                return;
            }
            copySelectedToClipboardButton.Visibility = Visibility.Hidden;
        }
        #endregion Event Functions
    }
}
