/*
 * Delegate type for the CoreScanner plug-and-play event, receiving event data string.
 */
namespace Interop.CoreScanner
{
    using System.Runtime.InteropServices;

    public delegate void _ICoreScannerEvents_PNPEventEventHandler([In] short eventType, [In, MarshalAs(UnmanagedType.BStr)] ref string ppnpData);
}
