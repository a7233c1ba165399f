/*
 * Delegate type for the CoreScanner RMD event, receiving event data string.
 */
namespace Interop.CoreScanner
{
    using System.Runtime.InteropServices;

    public delegate void _ICoreScannerEvents_ScanRMDEventEventHandler([In] short eventType, [In, MarshalAs(UnmanagedType.BStr)] ref string prmdData);
}
