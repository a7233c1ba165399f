/*
 * A WPF dialog for loading a configuration whose state lives in the shared LoadConfigViewModel
 * singleton rather than in the window. The constructor binds to that instance and hands it the
 * combo box, status text block and cancel button, so the view model can drive those controls
 * directly. Callers read Result, which forwards the view model's value and can be read after the
 * window closes.
 */
using System.Windows;
using System.Windows.Controls;
using RFIDReaderTool.Configuration.ViewModel;
using System.Windows.Input;
using System.Windows.Media;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for LoadConfigControl.xaml
    /// </summary>
    public partial class LoadConfigControl : Window
    {
        LoadConfigViewModel vm;
        /// <summary>
        /// Forwards the view model's value, so it reflects whatever the shared instance last set,
        /// including from an earlier dialog.
        /// </summary>
        public bool Result
        {
            get
            {
                return vm.Result;
            }
        }
        public LoadConfigControl( )
        {
            this.InitializeComponent();
            try
            {
                vm = LoadConfigViewModel.Instance;
                this.DataContext = vm;

                // The view model works on this control directly rather than only through bindings.
                vm._selectConfigComboBox = this.SelectConfigComboBox;

                this.SelectConfigComboBox.SelectedIndex = 0;
                // The shared instance keeps these controls and their text between dialogs, so the
                // status and button caption are reset for each new window.
                vm.ResultStatusValue = this.ResultStatus;
                vm.ResultStatusValue.Text = "";

                vm.CancelButtonValue = this.CancelButton;
                vm.CancelButtonValue.Content = "Cancel";
            }
            catch
            {
            }
        }
        /// <summary>
        /// Each time the window loads, any earlier message is cleared and the status colour is set
        /// back to green.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.ResultStatus.Foreground = Brushes.Green;
            this.ResultStatus.Text = "";
        }

        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void FlatWindowMaximizeButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Closing leaves Result at whatever the view model currently holds.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
