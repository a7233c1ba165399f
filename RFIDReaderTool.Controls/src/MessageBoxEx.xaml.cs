using System.Windows.Controls;
using System.Windows;

namespace RFIDReaderTool.Controls
{
    /// <summary>
    /// Display what buttons are available to the user
    /// </summary>
    public enum MessageBoxButtonEx
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
        ContinueCancel = 5,
        ApplyCancel = 6,
        Continue = 7,
        ClearCancel = 8,
        Apply = 9
    }

    /// <summary>
    /// Display what images the caller wants to display
    /// </summary>
    public enum MessageBoxImageEx
    {
        //Summary:
        //    the messagebox contains no symbols.
        None = 0,
        //
        // Summary:
        //     the message box contains a symbol consisting of white X in a circle with
        //     a red background.
        Hand = 16,
        //
        // Summary:
        //     the message box contains a symbol consisting of a white X in a circle with
        //     a red background.
        Stop = 16,
        //
        // Summary:
        //     the message box contains a symbol consisting of white X in a circle with
        //     a red background.
        Error = 16,
        //
        // Summary:
        //     the message box contains a symbol consisting of a question mark in a circle.
        Question = 32,
        //
        // Summary:
        //     the message box contains a symbol consisting of an exclamation point in a
        //     triangle with a yellow background.
        Exclamation = 48,
        //
        // Summary:
        //     the message box contains a symbol consisting of an exclamation point in a
        //     triangle with a yellow background.
        Warning = 48,
        //
        // Summary:
        //     the message box contains a symbol consisting of a lowercase letter i in a
        //     circle.
        Asterisk = 64,
        //
        // Summary:
        //     the message box contains a symbol consisting of a lowercase letter i in a
        //     circle.
        Information = 64,
    }

    /// <summary>
    /// Tells the callers what action the user picked
    /// </summary>
    public enum MessageBoxResultEx
    {
        /// <summary>
        /// The numbers are not in declaration order (Yes 6, Clear 7, No 8), so compare by name, not
        /// by order.
        /// </summary>
        None = 0,
        OK = 1,
        Cancel = 2,
        Continue = 3,
        Apply = 4,
        Yes = 6,
        No = 8,
        Clear = 7,
    }


    public static class MessageBoxEx
    {

        /// <summary>
        /// One result shared by every MessageBoxDialog: its button handlers write it and Show reads
        /// it after ShowDialog returns.
        /// </summary>
        private static MessageBoxResultEx messageBoxResult;
        public static MessageBoxResultEx MessageBoxResult
        {
            get
            {
                return messageBoxResult;
            }
            set
            {
                messageBoxResult = value;
            }
        }


        /// <summary>
        /// Blocks until the dialog closes and returns the button chosen; the title-bar close button
        /// gives None.
        /// </summary>
        public static MessageBoxResultEx Show(object messageBoxContents, string caption = "Message", MessageBoxButtonEx button = MessageBoxButtonEx.OK, MessageBoxImageEx icon = MessageBoxImageEx.None, object options = null)
        {
            MessageBoxDialog messageBox = new MessageBoxDialog(messageBoxContents, caption, button, icon, options);
            try
            {
                // If setting the owner throws, for example when there is no current Application,
                // the dialog centers on the screen.
                messageBox.Owner = Application.Current.MainWindow;
                messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch
            {
                messageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // The enum is boxed here, so the DataContext keeps the value from before the dialog
            // opened.
            messageBox.DataContext = MessageBoxResult;

            messageBox.ShowDialog();

            return MessageBoxResult;
        }
    }
}
