/*
 * Shows a configuration error for the reader held in the shared view model, titled with its name,
 * together with a link built from its IP. Clicking the link opens that address through
 * Process.Start, which hands the URL to the shell's default handler, typically the web browser.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Diagnostics;

using RFIDReaderTool.ReaderDiscovery.ViewModel;
using System.CodeDom.Compiler;

namespace RFIDReaderTool.ReaderDiscovery.View
{
    public partial class ReaderConfigurationErrorWindow : Window
    {
        public ReaderConfigurationErrorWindow()
        {
            InitializeComponent();
            this.DataContext = ViewModelStaticWrapper.readerDisocveryViewModel;

            Title = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.ReaderName + " Configuration Error";
            this.webLinkLabl.Content = "http://" + ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.IP;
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

        private void webLinkLabl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The IP is read again at click time, so it reflects whatever reader the shared view
            // model holds at that moment.
            OpenReaderWebPageAction(ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.IP);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OpenReaderWebPageAction(string ipAddress)
        {
            string commandline = string.Empty;
            if (!string.IsNullOrEmpty(ipAddress))
            {
                commandline = "http://" + ipAddress;
                Process.Start(commandline);
            }
        }
    }
}
