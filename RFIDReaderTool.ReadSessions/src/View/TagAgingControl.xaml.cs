using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Text.RegularExpressions;
using RFIDReaderTool.ReadSessions.ViewModel;


namespace RFIDReaderTool.ReadSessions.View
{
    /// <summary>
    /// Interaction logic for TagAgingControl.xaml
    /// </summary>
    public partial class TagAgingControl : Window
    {
        public TagAgingControl()
        {
            InitializeComponent();
        }

        #region Window Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //This allows us to drag the window when the mouse is held down on the title bar.
            this.DragMove();
        }

        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null)
            {
                return;
            }

            // The view model is taken from the button's inherited DataContext, the window's
            // TagAgingViewModel.
            TagAgingViewModel viewModel = button.DataContext as TagAgingViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.ApplyValues();
            this.Close();
        }

        private void DecimalOnlyTextInput(object sender, TextCompositionEventArgs e)
        {
            // This only filters typed characters: "1.2.3" still passes, and pasted text skips
            // PreviewTextInput entirely.
            Regex regex = new Regex("[^0-9.]+");
            // Handled set to true discards the typed text, so any character outside digits and '.'
            // is dropped.
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
