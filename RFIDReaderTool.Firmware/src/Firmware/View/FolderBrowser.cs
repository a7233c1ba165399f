using System;
using System.Windows.Forms;

namespace RFIDReaderTool.Firmware.View
{
    /// <summary>
    /// Folder picker shown over the WinForms folder dialog. NewStyle, ShowEditBox, UsageHint and
    /// ValidateSelection name options of the shell's folder dialog that the WinForms dialog sets
    /// for itself, so they are kept here without effect.
    /// </summary>
    public class FolderBrowser
    {
        public string Description { get; set; }
        public bool NewStyle { get; set; }
        public bool ShowNewFolderButton { get; set; }
        public bool ShowEditBox { get; set; }
        public bool UsageHint { get; set; }
        public bool ValidateSelection { get; set; }
        public Environment.SpecialFolder RootFolder { get; set; }
        public string InitialDirectory { get; set; }
        public string SelectedPath { get; private set; }

        /// <summary>
        /// Returns true when the user chose a folder; SelectedPath then holds it.
        /// </summary>
        public bool ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Description;
                dialog.ShowNewFolderButton = ShowNewFolderButton;
                dialog.RootFolder = RootFolder;
                dialog.SelectedPath = InitialDirectory;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
