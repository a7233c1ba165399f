/*
 * Hosts help content in a modal-style window. Content is either a RichTextBox, whose document is
 * copied in as RTF, or any other UIElement, which is placed directly in a panel. ShowOnStartup has
 * no field of its own and reads and writes HelpDialog.HelpDialogResult, so every window shares one
 * flag. The constructor seeds that flag before the window is shown. The close paths empty the
 * panel, and Copy puts the active content on the clipboard.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RFIDReaderTool.Common;

namespace RFIDReaderTool.Controls {
    /// <summary>
    /// Interaction logic for HelpDialogWindow.xaml
    /// </summary>
    public partial class HelpDialogWindow : Window {
        /// <summary>
        /// Set in the constructor so CopyButton_Click knows which of the two content areas holds
        /// the text.
        /// </summary>
        bool isRTFContent = false;

        public bool ShowOnStartup {
            get { return HelpDialog.HelpDialogResult;}
            set { HelpDialog.HelpDialogResult = value; }
        }

        

        public HelpDialogWindow(object contents, string caption="", bool showCheckBox=false,bool showCheckBoxValue=false) {
			InitializeComponent();
            // Overwrites the shared static flag, so a value left from an earlier dialog is
            // replaced by this call's starting value.
            ShowOnStartup = showCheckBoxValue;
            Title = caption;
            // Makes the window its own binding source, so its XAML can bind to ShowOnStartup.
            this.DataContext = this;
            try {
                showOnStartUpCB.Visibility = showCheckBox ? Visibility.Visible : Visibility.Collapsed;
                if (contents != null) {
                    // An exact type test: a subclass of RichTextBox takes the other branch and is
                    // hosted as an element.
                    if (contents.GetType() == typeof(RichTextBox)) {
                        //we copy a RichTextBox over to avoid a cross thread problem
                        isRTFContent = true;
                        contentArea.Visibility = Visibility.Collapsed;
                        rtfContent.Visibility = Visibility.Visible;
                        RichTextBox copy = (RichTextBox)contents;
                        MemoryStream ms = new MemoryStream();
                        TextRange range = new TextRange(copy.Document.ContentStart, copy.Document.ContentEnd);
                        range.Save(ms, System.Windows.DataFormats.Rtf);
                        // Saving leaves the stream at its end, so it is rewound or Load would read
                        // nothing.
                        ms.Position = 0;
                        rtfContent.Selection.Load(ms, System.Windows.DataFormats.Rtf);
                        
                    } else {
                        isRTFContent = false;
                        contentArea.Visibility = Visibility.Visible;
                        rtfContent.Visibility = Visibility.Collapsed;
                        // Content that is not a UIElement throws here. The exception is discarded,
                        // and the window opens with an empty panel already made visible.
                        contentArea.Children.Add((UIElement)contents);
                    }
                }

            } catch (Exception) {
            }
		}




        //---------------------------------------------------------------------------
        #region UI event handlers
        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e) {
            // Detaches the hosted element. A WPF element can have only one parent, so the caller
            // can then place it in another panel.
            contentArea.Children.Clear();
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) {
            contentArea.Children.Clear();
            Close();
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e) {
            try {
                if (isRTFContent) {
                    // Copies the current selection of rtfContent.
                    rtfContent.Copy();
                } else {
                    if (contentArea.Children.Count > 0) {
                        // The same exact type test as the constructor. A RichTextBox child is
                        // fully selected first, so its whole text is copied.
                        if (contentArea.Children[0].GetType() == typeof(RichTextBox)) {
                            var contents = contentArea.Children[0] as RichTextBox;
                            contents.SelectAll();
                            contents.Copy();
                        } else
                            Utilities.CopyUIElementToClipboard(contentArea);
                    }
                }

            } catch (Exception) {

            }
        }

        private void Hyperlink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            Hyperlink link = sender as Hyperlink;
            if (link == null)
                return;
            // Starts a process with the link's full URI string. Any exception, such as a missing
            // NavigateUri, is not caught here.
            Process.Start(link.NavigateUri.ToString());

        }

        #endregion


    }

}
