/*
 * Hosts a borderless window around an asset tag image view model, with title bar handlers for
 * dragging, closing, minimizing and a maximize toggle. The maximize toggle leaves
 * WindowState.Maximized unused; instead it resizes the window to the work area and later restores
 * a saved rectangle.
 */
using RFIDReaderTool.ReadSessions.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RFIDReaderTool.ReadSessions.View
{
    /// <summary>
    /// Interaction logic for AssetTagImageControl.xaml
    /// </summary>
    public partial class AssetTagImageControl : Window
    {
        /// <summary>
        /// Read from DataContext in the constructor and again on Loaded, in case DataContext is
        /// assigned after construction; null when DataContext is not an AssetTagImageViewModel.
        /// </summary>
        public AssetTagImageViewModel ViewModel;

        /// <summary>
        /// Position and size saved just before maximizing, used to restore the window on the next
        /// toggle.
        /// </summary>
        Rect currentWindowRect;
        WindowState currentWindowState;

        public AssetTagImageControl()
        {
            InitializeComponent();
            ViewModel = this.DataContext as AssetTagImageViewModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel = this.DataContext as AssetTagImageViewModel;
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
            // currentWindowState starts at the enum default, Normal, so the first click maximizes.
            // The window's own WindowState is never changed here, and the work area excludes the
            // taskbar.
            if (currentWindowState == WindowState.Normal)
            {
                currentWindowRect = new Rect(this.Left, this.Top, this.Width, this.Height);
                currentWindowState = WindowState.Maximized;
                Left = SystemParameters.WorkArea.Left;
                Top = SystemParameters.WorkArea.Top;
                this.Width = SystemParameters.WorkArea.Width;
                this.Height = SystemParameters.WorkArea.Height;
            }
            else
            {
                currentWindowState = WindowState.Normal;
                Left = currentWindowRect.Left;
                Top = currentWindowRect.Top;
                this.Width = currentWindowRect.Width;
                this.Height = currentWindowRect.Height;
            }
        }

        private void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }
    }
}
