/*
 * Shows a window listing the connected readers' metrics, with a label for the currently selected
 * tag. While loaded it observes Globals.ConnectedReaders and refreshes the list on the UI thread
 * for reader enable, connect and disconnect notifications and for inventory start, stop and
 * disconnection status events. DataPropertyChanged is a separate entry point that updates the tag
 * label and also refreshes the list. The static isOpen flag is set on construction and cleared by
 * the close button.
 */
using Microsoft.Win32;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ReadSessions.View;
using rfid.api;
using static rfid.api.Events;
using Symbol.RFID;
using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace RFIDReaderTool.ReadSessions.View
{
    public partial class DataVisualizationControl : Window, IObserver<PropertyChangedEventArgs>
    {
        /// <summary>
        /// Defaults to an empty string, which the Length checks below treat as no selection.
        /// </summary>
        public static readonly DependencyProperty SelectedTagIDProperty =
            DependencyProperty.Register("SelectedTagID", typeof(string), typeof(DataVisualizationControl), new UIPropertyMetadata(""));
        public string SelectedTagID
        {
            get { return (string)GetValue(SelectedTagIDProperty); }
            set { SetValue(SelectedTagIDProperty, value); }
        }

        /// <summary>
        /// Static, so it is shared by all instances; within this class it is cleared only by the
        /// close button handler, not by other ways the window can close.
        /// </summary>
        public static bool isOpen = false;

        /// <summary>
        /// Subscription token from Globals.ConnectedReaders, created on Loaded and disposed on
        /// Unloaded so the window stops receiving OnNext calls.
        /// </summary>
        private IDisposable _unsubscriber;
        public DataVisualizationControl()
        {
            isOpen = true;
            this.InitializeComponent();
        }

        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        public event RoutedEventHandler CloseDialogHandler;

        /// <summary>
        /// When a handler is attached, closing is left to it; otherwise the window closes itself.
        /// isOpen is cleared in both cases.
        /// </summary>
        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            isOpen = false;
            if (CloseDialogHandler != null) { CloseDialogHandler(this, e); }
            else { this.Close(); };
        }

        private void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the disposal in Window_Unloaded, so a window that loads again gets a
            // fresh subscription.
            _unsubscriber = Globals.ConnectedReaders.Subscribe(this);
            // Selected Tag ID label
            if (SelectedTagID.Length > 0)
            {
                imageIcon.Visibility = Visibility.Visible;
                SelectedTagIDLabel.Text = "Selected Tag: " + SelectedTagID;
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_unsubscriber != null)
            {
                _unsubscriber.Dispose();
            }
            _unsubscriber = null;
        }

        /// <summary>
        /// Does nothing until the window is loaded. A change whose property name contains
        /// SelectedTagID, with a non-empty ID, shows the icon and the ID; any other change, or an
        /// empty ID, hides the icon and shows the prompt.
        /// </summary>
        public void DataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                if (e.PropertyName.Contains("SelectedTagID") && SelectedTagID.Length > 0)
                {
                    string lineText = "Selected Tag: " + SelectedTagID;
                    // Example: a 50-character ID makes 64 characters of text, so a space goes in
                    // at index 54, after the 40th ID character, giving the label a place to break;
                    // a 24-character ID makes 38 characters and is left whole.
                    if (lineText.Length > 54)
                    {
                        lineText = lineText.Insert(54, " ");
                    }

                    imageIcon.Visibility = Visibility.Visible;
                    SelectedTagIDLabel.Text = lineText;
                }
                else
                {
                    imageIcon.Visibility = Visibility.Hidden;
                    SelectedTagIDLabel.Text = "Select a tag to show Real-time RSSI";
                }
                // Reassigning the source and calling Refresh makes the list re-read each reader's
                // current values.
                ReaderMetricsListView.ItemsSource = Globals.ConnectedReaders;
                ReaderMetricsListView.Items.Refresh();
            }
        }

        /// <summary>
        /// Only ObservablePropertyChangedEventArgs carry the property name and inner event args
        /// used here, so any other notification is ignored. Each handled case reassigns and
        /// refreshes the list, and any exception is swallowed so it does not propagate back to the
        /// observable.
        /// </summary>
        public void OnNext(PropertyChangedEventArgs value)
        {
            try
            {
                if (!(value is ObservablePropertyChangedEventArgs eventArgs))
                {
                    return;
                }

                var sender = eventArgs.Sender;
                switch (eventArgs.PropertyName)
                {
                    case "STATUS_NOTIFY":
                        if (eventArgs.EventArgs != null && eventArgs.PropertyName.Contains("STATUS_NOTIFY"))
                        {
                            {
                                // The cast assumes status notifications carry StatusEventArgs; if
                                // they do not, the exception is swallowed by the outer catch.
                                var eventinfo = ((StatusEventArgs)eventArgs.EventArgs).StatusEventData;
                                switch (eventinfo.StatusEventType)
                                {
                                    case STATUS_EVENT_TYPE.INVENTORY_START_EVENT:
                                    case STATUS_EVENT_TYPE.INVENTORY_STOP_EVENT:
                                        // List updates go through Dispatcher.Invoke because
                                        // notifications can arrive off the UI thread; Invoke
                                        // blocks the caller until the UI thread has run them.
                                        this.Dispatcher.Invoke(() =>
                                        {
                                            ReaderMetricsListView.ItemsSource = Globals.ConnectedReaders;
                                            ReaderMetricsListView.Items.Refresh();
                                        });
                                        break;
                                    case STATUS_EVENT_TYPE.DISCONNECTION_EVENT:
                                        this.Dispatcher.Invoke(() =>
                                        {
                                            ReaderMetricsListView.ItemsSource = Globals.ConnectedReaders;
                                            ReaderMetricsListView.Items.Refresh();
                                        });
                                        break;
                                }
                            }
                        }
                        break;

                    case "READER_ENABLED":
                    case "READER_CONNECT":
                    case "READER_DISCONNECT":
                        this.Dispatcher.Invoke(() =>
                        {
                            ReaderMetricsListView.ItemsSource = Globals.ConnectedReaders;
                            ReaderMetricsListView.Items.Refresh();
                        });
                        break;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Errors and completion from the observable are ignored.
        /// </summary>
        public void OnError(Exception error) { }

        public void OnCompleted() { }
    }
}
