namespace RFIDReaderTool.Firmware.ViewModel
{
    public partial class FirmwareUpdateViewModel
    {
        /// <summary>
        /// Opens the web page of the reader whose IP is the command parameter, as discovery does.
        /// </summary>
        private void OpenReaderWebPageAction(object commandParameter)
        {
            RFIDReaderTool.ReaderDiscovery.ViewModel.ReaderDiscoveryViewModel.OpenReaderWebPage(commandParameter as string);
        }
    }
}
