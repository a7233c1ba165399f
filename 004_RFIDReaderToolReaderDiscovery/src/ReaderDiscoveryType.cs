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
    }
}
