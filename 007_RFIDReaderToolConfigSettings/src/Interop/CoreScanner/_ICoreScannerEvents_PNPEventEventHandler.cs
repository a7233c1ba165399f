namespace Interop.CoreScanner
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM event callback for plug-and-play events. The event data arrives as a BSTR passed by
    /// reference.
    /// </summary>
    [TypeIdentifier("DB07B9FC-18B0-4B55-9A44-31D2C2F87875", "Interop.CoreScanner._ICoreScannerEvents_PNPEventEventHandler")]
    public delegate void _ICoreScannerEvents_PNPEventEventHandler([In] short eventType, [In, MarshalAs(UnmanagedType.BStr)] ref string ppnpData);
}
