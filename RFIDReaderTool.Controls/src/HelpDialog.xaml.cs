using System.Windows;

namespace RFIDReaderTool.Controls {
    /// <summary>
    /// Summary description for HelpDialog.
    /// </summary>
    public static class HelpDialog {
        //***************************************************************************
        // Statics

        static bool helpDialogResult = true;
        public static bool HelpDialogResult { get => helpDialogResult; set => helpDialogResult = value; }

        /// <summary>
        /// Blocks until the window closes and returns the checkbox state, which is also stored in
        /// HelpDialogResult for later reads. showCancel has no effect: the window has no Cancel button.
        /// </summary>
        public static bool Show(object contents, string title = "", bool showCheckbox = false, bool showCheckBoxValue = false, bool showCancel = false) {
            var d = new HelpDialogWindow(contents, title, showCheckbox, showCheckBoxValue) {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            d.ShowDialog();
            // ShowOnStartup reads HelpDialogResult itself, so this assignment writes the value
            // back unchanged.
            HelpDialogResult = d.ShowOnStartup;
            return HelpDialogResult;
        }


       


    }
}
