using System.Windows;

namespace RFIDReaderTool.Firmware.View
{
    /// <summary>
    /// Modal window in which the firmware file, folder or FTP location is chosen; its DataContext is
    /// the FirmwareUpdateViewModel, whose Continue commands close it.
    /// </summary>
    public partial class UpdateFirmwareWindow : Window
    {
        public UpdateFirmwareWindow()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
