/*
 * Shows a borderless pop-up window whose bindings use the caller's object, with a custom title bar
 * that drags the window, minimizes it, or closes it without setting a result.
 */
using System.Windows;
using System.Windows.Input;

namespace RFIDReaderTool.Controls {
    /// <summary>
    /// Interaction logic for CancelContinuePopUpWindow.xaml
    /// </summary>
    public partial class CancelContinuePopUpWindow : Window {
        public CancelContinuePopUpWindow(object dataContext) {
            InitializeComponent();
            // Assigned after InitializeComponent, so all bindings in the loaded XAML resolve
            // against the caller's object.
            DataContext = dataContext;
        }

        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e) {
            Close();

        }

        private void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e) {
            WindowState = WindowState.Minimized;
        }

        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

    }
}
