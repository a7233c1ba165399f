/*
 * A window whose handlers let the user move it by dragging, minimize it or close it; its layout
 * and the wiring of these handlers come from the XAML loaded by InitializeComponent.
 */
using System.Windows;
using System.Windows.Input;

namespace RFIDReaderTool.Controls
{
    /// <summary>
    /// Interaction logic for OkCancelPopUpWindow.xaml
    /// </summary>
    public partial class OkCancelPopUpWindow : Window
    {
        public OkCancelPopUpWindow()
        {
            InitializeComponent();
        }

        void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// DragMove works only while the left mouse button is down, which is why it runs from this
        /// event.
        /// </summary>
        void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
