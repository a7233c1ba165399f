namespace RFIDReaderTool.ReaderDiscovery
{
    /// <summary>
    /// For ReaderDiscoveryType
    /// </summary>

    public enum ReaderDiscoveryType : int
    {
        /// <summary>
        /// Explicit values starting at 1 keep 0 out of the defined members.
        /// </summary>
        USB=1,
        NETWORK=2,
        BACKTOBACK=3,  
        BLUETOOTH=4,
        // Other names the discovery view models give the same types (new distinct values go above).
        BLE = BLUETOOTH, LE = BLUETOOTH, BT = BLUETOOTH, Ethernet = NETWORK, ETHERNET = NETWORK, NetworkFx = NETWORK,
        HANDHELD = NETWORK, FIXED = NETWORK, FxUsb = USB, HHUsb = USB,
    }
}
