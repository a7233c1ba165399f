/*
 * A WPF dialog for choosing a reader profile, bound to the shared LoadReaderProfileViewModel
 * instance so the profile list and selection come from that singleton. The window code only sets
 * the data context, preselects a profile and handles dragging and closing.
 */
using RFIDReaderTool.ConfigSettings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RFIDReaderTool.Configuration.ViewModel;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for LoadReaderProfile.xaml
    /// </summary>
    public partial class LoadReaderProfileControl : Window
    {
        LoadReaderProfileViewModel vm;
        /// <summary>
        /// DragMove needs the left button held down, which this event guarantees.
        /// </summary>
        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void FlatWindowCloseButton_Click(object sender,
                                            RoutedEventArgs e)
        {
            this.Close();
        }

        private void FlatWindowMaximizeButton_Click(object sender,
                                            RoutedEventArgs e)
        {
        }

        private void FlatWindowMinimizeButton_Click(object sender,
                                            RoutedEventArgs e)
        {
        }

        public LoadReaderProfileControl()
        {
            this.InitializeComponent();
            try
            {
                // Every window binds to the same instance, so its state carries over between
                // dialogs.
                vm = LoadReaderProfileViewModel.Instance;
                this.DataContext = vm;
                // Preselects the first profile once the bound list is in place.
                this.SelectProfileCombo.SelectedIndex = 0;
            }
            catch
            {
            }

        }

        /// <summary>
        /// Cancel and the title-bar close button both just close the window.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
