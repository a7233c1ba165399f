/*
 * Opens the system mail client's compose window through Simple MAPI, with a subject, a body and
 * optionally one attached file. ShowMailPopup fills a MapiMessage and, when an attachment is
 * given, copies one file descriptor into unmanaged memory and points the message at it. It then
 * calls MAPISendMail with the logon-prompt and dialog flags and frees that memory on every path
 * before returning.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RFIDReaderTool.ConfigSettings
{
    public class EMailClient
    {
        /// <summary>
        /// MAPI Structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MapiMessage
        {
            /// <summary>
            /// Field order and types follow the native MapiMessage layout that sequential layout
            /// preserves; reordering them breaks the call.
            /// </summary>
            public int reserved;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string subject;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string noteText;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string messageType;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string dateReceived;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string conversationId;
            public int flags;
            public IntPtr originator;
            public int recipientCount;
            public IntPtr recipients;
            public int fileCount;
            public IntPtr files;
        }
        /// <summary>
        /// MAPI File Description structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MapiFileDescription
        {
            /// <summary>
            /// Mirrors the native MapiFileDescription layout, so field order must stay as declared.
            /// </summary>
            public int reserved;
            public int flags;
            public int position;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string path;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string name;
            public IntPtr type;
        }
        /// <summary>
        /// Exactly one file descriptor is allocated, so an attached message always reports one
        /// file.
        /// </summary>
        private const int AttachmentCount = 1;        
        /// <summary>
        /// MAPI_LOGON_UI lets MAPI prompt for logon when needed, and MAPI_DIALOG shows the compose
        /// window instead of sending directly.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;

        /// <summary>
        /// P/ Invokes for MAPI
        /// </summary>
        private class NativeMethods
        {
            [DllImport("MAPI32.DLL", CharSet = CharSet.Unicode)]
            internal static extern int MAPISendMail(
                IntPtr lhSession,
                IntPtr hwnd,
                ref MapiMessage message,
                int flags,
                int reserved);
        }
        
        /// <summary>
        /// Popup the Mail UI.
        /// </summary>
        /// <param name="emailSubject">Email Subject</param>
        /// <param name="emailBody">Email Body</param>
        /// <param name="attachmentFile">Attachment File</param>
        /// <returns>true on success otherwise false</returns>
        public bool ShowMailPopup(string emailSubject, string emailBody, string attachmentFile)
        {
            // Allocated before the try block, so the cleanup after it can free the buffer even
            // when no attachment is given or an exception occurs.
            IntPtr bFileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiFileDescription)));
            MapiMessage msg = new MapiMessage();
            MapiFileDescription fileDesc = new MapiFileDescription();
            bool structureWritten = false;
            try {
                msg.subject = emailSubject;
                msg.noteText = emailBody;

                if (!string.IsNullOrEmpty(attachmentFile))
                {
                    // A position of -1 means the attachment is not placed at a point in the body
                    // text.
                    fileDesc.position = -1;
                    fileDesc.name = Path.GetFileName(attachmentFile);
                    fileDesc.path = attachmentFile;
                    // StructureToPtr also allocates native copies of the path and name strings.
                    // structureWritten records this, so DestroyStructure frees them only when they
                    // exist.
                    Marshal.StructureToPtr(fileDesc, bFileInfo, false);
                    structureWritten = true;
                    msg.files = bFileInfo;
                    msg.fileCount = AttachmentCount;
                }

                // Zero session and window handles mean MAPI opens its own session and has no owner
                // window.
                int rc = NativeMethods.MAPISendMail(new IntPtr(0), new IntPtr(0), ref msg, MAPI_DIALOG |
                                                                                         MAPI_LOGON_UI, 0);
                // Codes 0 and 1 count as success, so a dialog the user cancels (code 1 in Simple
                // MAPI) also returns true.
                if (rc <= 1)
                {                    
                    if (structureWritten)
                    {
                        Marshal.DestroyStructure(bFileInfo, typeof(MapiFileDescription));
                    }
                    Marshal.FreeHGlobal(bFileInfo);
                    return true;
                }
            }
            catch (Exception) {
            }
            // Failure codes and exceptions end up here; the same cleanup runs, then false is
            // returned.
            if (structureWritten)
            {
                Marshal.DestroyStructure(bFileInfo, typeof(MapiFileDescription));
            }
            Marshal.FreeHGlobal(bFileInfo);
            return false;
        }        
    }
}
