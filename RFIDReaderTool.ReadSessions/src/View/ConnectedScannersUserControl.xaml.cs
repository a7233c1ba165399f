/*
 * Puts a start/stop scan trigger on a scanner's control and keeps the button in step with scanner
 * events. The ScannerDevice comes from the DataContext. A click shows a wait cursor and a disabled
 * "in progress" label, then runs PullTrigger or ReleaseTrigger on a worker task. The resulting
 * state comes back later through OnNext from Globals.ConnectedScanners, where SCAN_START and
 * SCAN_STOP re-enable the button, set its final label and brush and clear the cursor. Loaded
 * subscribes, restores the label from IsScanInProgress, disables IP-connected scanners and shows a
 * batch-mode overlay for an attached HHR reader. Unloaded disposes the subscription.
 */
namespace RFIDReaderTool.ReadSessions.View {
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using RFIDReaderTool.Common;
    using RFIDReaderTool.Common.Model;
    using System.ComponentModel;

    /// <summary>
    /// Interaction logic for ConnectedScannersUserControl.xaml
    /// </summary>
    public partial class ConnectedScannersUserControl : UserControl,IObserver<PropertyChangedEventArgs>
    {
        /// <summary>
        /// Holds the token from Globals.ConnectedScanners.Subscribe; it is disposed and cleared in
        /// Unloaded so events stop reaching a control that is off screen.
        /// </summary>
        private IDisposable _unsubscriber;

        public ConnectedScannersUserControl()
        {
            InitializeComponent();
        }

        private void readerEnabledCB_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void PullTriggerButton_Click(object sender, RoutedEventArgs e)
        {
            ScannerDevice Scanner = (ScannerDevice)this.DataContext;
            Button btrPullTrigger = (Button)sender;

            if (Scanner != null)
            {
                // The label picks the action: content containing "Start" pulls the trigger, and
                // anything else releases it. After either click the button stays disabled until
                // OnNext re-enables it.
                if (btrPullTrigger.Content.ToString().IndexOf("Start") > -1) 
                {
                    Globals.UIDispatcher.Invoke(() =>
                    {
                      
                        Mouse.OverrideCursor = Cursors.Wait;
                        PullTriggerButton.IsEnabled = false;
                        PullTriggerButton.Content = "Start Scan In Progress..";
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                    // An empty Invoke at Render priority lets queued dispatcher work down to that
                    // priority run first, so the wait cursor and disabled label are drawn before
                    // the trigger call starts.
                    PullTriggerButton.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Render);

                    // The trigger call runs on a thread-pool task so the UI thread is not blocked.
                    // Its outcome is reported back through OnNext and is not awaited here.
                    Task.Run(() => Scanner.PullTrigger("Pull"));
                }
                else 
                {
                    // Here the release task starts before the UI update, the reverse of the pull
                    // branch; in both cases SCAN_STOP handling re-enables the button.
                    Task.Run(() => Scanner.ReleaseTrigger());
                    Globals.UIDispatcher.Invoke(() =>
                    {
                        PullTriggerButton.Content = "Stop Scan In Progress..";
                        Mouse.OverrideCursor = Cursors.Wait;
                        PullTriggerButton.IsEnabled = false;
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                    PullTriggerButton.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Render);
                }
                
            }
        }


        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        public void OnNext(PropertyChangedEventArgs value)
        {
            try
            {
                ObservablePropertyChangedEventArgs observablePropertyChangedEventArgs = value as ObservablePropertyChangedEventArgs;
                if (observablePropertyChangedEventArgs == null) return;
                // Events that arrive before a ScannerDevice is bound are ignored.
                if (!(this.DataContext is ScannerDevice)) return;
                ScannerDevice Scanner = (ScannerDevice)this.DataContext;

                switch (observablePropertyChangedEventArgs.PropertyName)
                {
                    case "SCAN_START":
                        // The sender's string form is compared with ScannerID, so only this
                        // scanner's start events change the button.
                        if (Scanner.ScannerID == observablePropertyChangedEventArgs.Sender.ToString())
                            if (observablePropertyChangedEventArgs.EventArgs != null  && observablePropertyChangedEventArgs.EventArgs.ToString() == "0")
                            {
                                // A payload reading "0" switches the button to the stop label and
                                // brush. A missing or different payload returns it to "Start
                                // Scan", and either way the button is re-enabled and the cursor
                                // cleared.
                                Globals.UIDispatcher.Invoke(() =>
                                {
                                    PullTriggerButton.IsEnabled = true;
                                    PullTriggerButton.Content = "Stop Scan";
                                    PullTriggerButton.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFED1C24"));
                                    Mouse.OverrideCursor = null;
                                }, System.Windows.Threading.DispatcherPriority.Normal);
                                PullTriggerButton.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Render);

                            }
                            else 
                            {
                                Globals.UIDispatcher.Invoke(() =>
                                {
                                    PullTriggerButton.IsEnabled = true;
                                    PullTriggerButton.Content = "Start Scan";
                                    Mouse.OverrideCursor = null;
                                }, System.Windows.Threading.DispatcherPriority.Normal);
                                PullTriggerButton.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Render);
                            }
                        break;
                    case "SCAN_STOP":
                        // Every SCAN_STOP re-enables the button, including one from another
                        // scanner, before any check runs.
                        PullTriggerButton.IsEnabled = true;
                        try
                        {
                            // The label resets only when the first value of attribute "649" is
                            // "False" or the button shows the release-in-progress text. If the
                            // attribute read throws, the exception is swallowed and the reset is
                            // skipped.
                            if(Scanner.GetAttribute("649")[0].Value.Value =="False" || PullTriggerButton.Content  == "Stop Scan In Progress..")
                            {
                                if (Scanner.ScannerID == observablePropertyChangedEventArgs.Sender.ToString())
                                {
                                    // The shared scanning flag is cleared only for the scanner
                                    // that stopped.
                                    Globals.ScanningInProgress = false;
                                    Globals.UIDispatcher.Invoke(() =>
                                    {
                                        PullTriggerButton.Content = "Start Scan";
                                        PullTriggerButton.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF7CB342"));
                                    }, System.Windows.Threading.DispatcherPriority.Normal);
                                    PullTriggerButton.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Render);
                                    
                                }
                            }
                        }
                        catch (Exception) { }
                        // The wait cursor is cleared for any SCAN_STOP, matched or not.
                        Mouse.OverrideCursor = null;
                        break;
                }

            }
            catch
            {
            }

        }
        

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing before the try block means the subscription is made even when the rest
            // of setup fails.
            this._unsubscriber = Globals.ConnectedScanners.Subscribe(this);
            try
            {
                if (this.DataContext is ScannerDevice)
                {
                    ScannerDevice Scanner = (ScannerDevice)this.DataContext;
                    // A scanner whose ComInterface text contains "IP" gets the whole control
                    // disabled.
                    if (Scanner.ComInterface.ToString().Contains("IP")) this.IsEnabled = false;
                    else
                        this.IsEnabled = true;
                    if (Scanner != null)
                    {
                        // If the control is reloaded while a scan is still running, this restores
                        // the stop label and brush.
                        if (Scanner.IsScanInProgress)
                        {
                            Globals.UIDispatcher.Invoke(() =>
                            {
                                PullTriggerButton.Content = "Stop Scan";
                                PullTriggerButton.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFED1C24"));
                            }, System.Windows.Threading.DispatcherPriority.Normal);
                        }

                        #region Check HHR Batch Mode 
                        // The overlay starts hidden and is shown only when a matching reader
                        // reports batch mode.
                        lblBatchMode.Visibility = BatchModeImage.Visibility = Visibility.Collapsed;
                        //If attached reader is HHR and in Batch Mode then show HHR Batch Mode overlay           
                        RFIDReaderTool.Common.Model.IReader reader = Globals.ConnectedReaders.FirstOrDefault(ee => ee.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.HHR && ee.Scanner.ScannerID== Scanner.ScannerID );      
                        // The match is the first HHR reader whose attached scanner has this
                        // scanner's ID; if there is none, the overlay stays hidden.
                        if (reader != null)
                        {
                            BatchModeImage.Visibility = Visibility.Collapsed;
                            // Bluetooth readers report batch mode through their configuration,
                            // while Serial_USB readers report it through an attribute.
                            if (reader.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.Bluetooth)
                            {
                                if (reader.Config.BatchModeConfig == Symbol.RFID.SDK.Domain.Reader.BATCH_MODE.ENABLE)
                                {
                                    lblBatchMode.Visibility = BatchModeImage.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    lblBatchMode.Visibility = BatchModeImage.Visibility = Visibility.Collapsed;
                                }
                            }
                            else if (reader.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.Serial_USB)
                            {
                                //2325 is BATCH_MODE for the HHR Reader.
                                Symbol.RFID.SDK.Domain.Reader.RsmAttribute RsmAttributeBatchMode = ((HHReader)reader).USBBatchMode;
                                // The attribute is fetched from the reader once and cached in
                                // USBBatchMode, so later loads reuse the cached value.
                                if (RsmAttributeBatchMode == null)
                                {
                                    ((HHReader)reader).USBBatchMode = RsmAttributeBatchMode = reader.GetAttribute(2325);
                                }

                                // Only the value "2" shows the overlay; a null attribute or any
                                // other value hides it.
                                if (RsmAttributeBatchMode != null && RsmAttributeBatchMode.Value == "2")
                                {
                                    lblBatchMode.Visibility = BatchModeImage.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    lblBatchMode.Visibility = BatchModeImage.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                        #endregion
                    }
                }

            }
            catch { }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Disposing stops OnNext calls for this control, and clearing the field keeps a second
            // Unloaded from disposing it again.
            if (_unsubscriber != null)
                _unsubscriber.Dispose();

            _unsubscriber = null;
        }

    }
}
