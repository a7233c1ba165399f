/*
 * Shows the connected barcode scanners and the scans they produce, and lets the user filter the
 * scan grid by scanner, clear the session and export scans to CSV. The constructor binds the grids
 * to the shared Globals lists. Each Loaded event subscribes this control as an observer of
 * Globals.ConnectedScanners and Globals.ConnectedReaders, and OnNext routes each notification by
 * PropertyName to list refreshes, count updates or removal of a disconnected scanner's scans.
 * UpdateTagList rebuilds the filtered TempBarcodeDataList from Globals.BarcodeDataList whenever a
 * filter checkbox changes or a barcode arrives. ScannersLoaded runs on a background task and keeps
 * the main grid disabled while any HH reader is still waiting for its PnP event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Symbol.RFID.SDK.Domain.Reader;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ReadSessions.ViewModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace RFIDReaderTool.ReadSessions.View
{
    /// <summary>
    /// Interaction logic for ScannerUserControl.xaml
    /// </summary>
    public partial class ScannerUserControl : UserControl, INotifyPropertyChanged, IObserver<PropertyChangedEventArgs>
    {
        /// <summary>
        /// Supplies the ConnectedScanners collection behind ScannerListView, the visibility checks
        /// for connectedScanners, and the scanners whose counters are reset when the session is
        /// cleared.
        /// </summary>
        private ScannerViewModel scannerViewModel;
        /// <summary>
        /// Built on the first visible event and handed to the main window again on every later one,
        /// so the RTF resource is read only once per control instance.
        /// </summary>
        private RichTextBox helpDialog;
        /// <summary>
        /// Filtered subset of Globals.BarcodeDataList. It becomes the grid's ItemsSource only after
        /// a filter checkbox changes; until then the grid shows the full shared list.
        /// </summary>
        public ObservableList<BarCodeScanData> TempBarcodeDataList;

        /// <summary>
        /// Kept so UserControl_Loaded can dispose the previous subscriptions before subscribing
        /// again, which stops repeated Loaded events from registering this observer twice.
        /// </summary>
        private IDisposable _unsubscriber;
        private IDisposable _unsubscriber1;

        public ScannerUserControl()
        {
            InitializeComponent();
            try
            {
                scannerViewModel = new ScannerViewModel();
                // The shared list is created only when it does not exist yet, so scans collected
                // while an earlier instance of this control was shown are kept.
                if (null == Globals.BarcodeDataList)
                {
                    Globals.BarcodeDataList = new ObservableList<BarCodeScanData>();
                }
                TempBarcodeDataList = new ObservableList<BarCodeScanData>();                
                // connectedScanners lists the global scanners, while ScannerListView lists the
                // view model's collection.
                connectedScanners.ItemsSource = Globals.ConnectedScanners;
                ScannerListView.ItemsSource = scannerViewModel.ConnectedScanners;
                ScannerDataListView.ItemsSource = Globals.BarcodeDataList;
            }
            catch
            {

            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only the change to visible does any work; hiding the control leaves the help
                // panel as it is.
                if ((bool)e.NewValue)
                {
                    // Queued at ApplicationIdle so the work runs after layout, when the hosting
                    // window can be found. If that window is not an IMainUI, nothing is set.
                    Globals.UIDispatcher.BeginInvoke(new Action(() =>
                    {
                        // This part will set the help text for the control
                        if (!(Window.GetWindow(this) is IMainUI mainUI)) return;
                        mainUI.SetHelpWith123RFIDText("Help with Scan");

                        if (helpDialog == null)
                        {
                            var rtfDialog = new RichTextBox
                            {
                                Background = Brushes.Transparent,
                                BorderBrush = Brushes.Transparent,
                                BorderThickness = new Thickness(0),
                                IsReadOnly = true,
                                Width = 640
                            };

                            // The help text comes from an RTF resource embedded in the entry
                            // assembly. Selecting all of the new, empty document and loading into
                            // that selection replaces its whole content.
                            var rtfStream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.Scaning.rtf");
                            rtfDialog.SelectAll();
                            rtfDialog.Selection.Load(rtfStream, DataFormats.Rtf);
                            helpDialog = rtfDialog;
                        }

                        mainUI.SetHelpWith123RFIDContent(helpDialog);
                    }), DispatcherPriority.ApplicationIdle);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Convert a string of HexValues into a string of associated Char values
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public string ConvertHex(String hexString)
        {
            // Each space-separated token is parsed as base 16 and turned into one char. For
            // example, "41 42" gives 0x41 = 65 = 'A' and 0x42 = 66 = 'B', so the result is "AB".
            var hexChars = hexString.Split(' ');


            var text = string.Empty;
            foreach (var str in hexChars)
            {
                try
                {
                    // A token that fails to parse or is too large for a char is written to the
                    // console and skipped, so the result can have fewer chars than there are
                    // tokens.
                    var element = Convert.ToChar(Convert.ToUInt32(str, 16));
                    //Add the element as char to the string
                    text += element.ToString();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

            }

            return text;

        }

        private void ExportButton_click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Configure save file dialog box
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.InitialDirectory = Globals.DataFilesPath;
                // The default name uses a 12-hour clock; the tt part adds the AM/PM designator, so
                // times in the morning and afternoon get different names.
                string DateString = string.Format("summary-{0:yyyy-MM-dd_hh-mm-ss-tt}", DateTime.Now);
                dlg.FileName = DateString;
                dlg.DefaultExt = ".csv";
                dlg.Filter = "CSV documents (.csv)|*.csv";

                // Show save file dialog box
                Nullable<bool> result = dlg.ShowDialog();

                // Process save file dialog box results
                if (result == true)
                {
                    using (StreamWriter fileStream = new StreamWriter(dlg.FileName))
                    {
                        // Write To File
                        //All Tag Data
                        saveTagDataSummary(fileStream);
                        fileStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as the target file being held open by another program, is
                // reported in a message box instead of being thrown.
                RFIDReaderTool.Controls.MessageBoxEx.Show(ex.Message + " Please close the file and try again!", "Export");
            }
        }

        /// <summary>
        /// Writes every scan in Globals.BarcodeDataList, not the filtered TempBarcodeDataList, so
        /// the export ignores the scanner filter. The header and each row begin with a tab and list
        /// the six columns in the same order.
        /// </summary>
        private void saveTagDataSummary(StreamWriter streamWriter)
        {
            var q =
                from tag in Globals.BarcodeDataList
                select tag;
            streamWriter.WriteLine("\t Reader, Serial Number, Model Number, Symbology, Barcode, Decoded Barcode");
            foreach (var tag in q)
            {
                streamWriter.WriteLine("\t{0}, {1}, {2}, {3}, {4},{5}", tag.reader, tag.serialNumber, tag.modelNum, tag.symbology, tag.rawData, tag.dataLabel);
            }

        }

        /// <summary>
        /// Empties the shared and filtered scan lists, resets the visible read count and every
        /// view-model scanner's counter, then refreshes ScannerListView so the zeroed counters are
        /// shown.
        /// </summary>
        private void clearSessionButton_Click(object sender, RoutedEventArgs e)
        {
            Globals.BarcodeDataList.Clear();
            readCount.Text = "0";
            foreach (var scanner in scannerViewModel.ConnectedScanners)
            {
                scanner.ClearScanCounter();
            }
            TempBarcodeDataList.Clear();
            ScannerListView.Items.Refresh();
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the name of the calling member when no name is passed. The
        /// handler is copied to a local so that an unsubscribe between the null check and the call
        /// cannot leave it null.
        /// </summary>
        protected void RaisePropertyChangedEvent([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs(propertyName);
                handler(this, eventArgs);
            }
        }
        #endregion

        /// <summary>
        /// Updates the filter text asynchronously on the UI dispatcher. Marking the event handled
        /// stops this SelectionChanged from bubbling to parent controls.
        /// </summary>
        private void SelectedScannerCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Globals.UIDispatcher.BeginInvoke(new Action(() =>
            {
                SelectedScannerCombo.Text = ReaderFilterText();
                // The grid is usable while inventory is running or while any scans exist.
                ScannerDataListView.IsEnabled = Globals.IsInventoryRunning || Globals.BarcodeDataList.Count > 0;
            }));
            e.Handled = true;

        }


        private void UpdateTagList()
        {
            // The filtered grid shows the scans of the scanners ticked in the scanner filter.
            TempBarcodeDataList.Clear();
            // Example: with scanners A and B connected and only A ticked, only A's scans are kept.
            // Scans from a scanner that is no longer in ConnectedScanners match nothing and drop
            // out.
            TempBarcodeDataList.AddRange(Globals.BarcodeDataList.Where(b => Globals.ConnectedScanners.Any(s => s.IsDataDisplayed && s.ScannerID == b.scannerId)));
        }

        /// <summary>
        /// Invoke is synchronous, so the filter text, the filtered list and the grid source are all
        /// updated before the checkbox event returns. From now on the grid shows the filtered list.
        /// </summary>
        private void DataDisplayedCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Globals.UIDispatcher.Invoke(new Action(() =>
            {
                SelectedScannerCombo.Text = ReaderFilterText();
                UpdateTagList();
                ScannerDataListView.ItemsSource = TempBarcodeDataList;                
                // Counted on the grid's items, which are now the filtered scans, so an empty
                // filter disables the grid unless inventory is running.
                ScannerDataListView.IsEnabled = Globals.IsInventoryRunning || ScannerDataListView.Items.Count > 0;
            }));
        }

        /// <summary>
        /// Does the same work as the Checked handler, so ticking and unticking a scanner both
        /// rebuild the filter.
        /// </summary>
        private void DataDisplayedCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Globals.UIDispatcher.Invoke(new Action(() =>
            {
                SelectedScannerCombo.Text = ReaderFilterText();
                UpdateTagList();
                ScannerDataListView.ItemsSource = TempBarcodeDataList;
                ScannerDataListView.IsEnabled = Globals.IsInventoryRunning || ScannerDataListView.Items.Count > 0;
            }));
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire more than once as the control re-enters the visual tree, so the
                // old subscriptions are released before new ones are made.
                _unsubscriber?.Dispose();
                _unsubscriber1?.Dispose();
                // The cast selects the Subscribe overload that takes this control as an IObserver
                // of PropertyChangedEventArgs.
                _unsubscriber = Globals.ConnectedScanners.Subscribe((IObserver<PropertyChangedEventArgs>)this);
                _unsubscriber1 = Globals.ConnectedReaders.Subscribe((IObserver<PropertyChangedEventArgs>)this);

                // Hidden rather than Collapsed keeps the list's layout space when no scanners are
                // connected.
                if (scannerViewModel.ConnectedScanners.Count > 0)
                {
                    connectedScanners.Visibility = Visibility.Visible;
                }
                else
                {
                    connectedScanners.Visibility = Visibility.Hidden;
                }
                connectedScanners.Items.Refresh();               
                SelectedScannerCombo.ItemsSource = Globals.ConnectedScanners;
                SelectedScannerCombo.Text = ReaderFilterText();
                // With no scanners connected, both the filter combo and the scan grid are
                // disabled.
                SelectedScannerCombo.IsEnabled = Globals.ConnectedScanners.Count > 0;
                ScannerDataListView.IsEnabled = Globals.ConnectedScanners.Count > 0;
                UpdateTagList();
                ScannerDataListView.Items.Refresh();
                ScannerListView.Items.Refresh();
                // ScannersLoaded busy-waits, so it runs on a task; run on the UI thread it would
                // block the dispatcher it relies on to re-enable the grid.
                Task.Factory.StartNew(() => 
                {
                    ScannersLoaded();
                });
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// First disables the main grid and shows the busy indicator, using a synchronous Invoke so
        /// both happen before the wait begins. It then loops until no HH reader reports
        /// WaitingForPNPEvent, and finally re-enables the grid asynchronously. The cast assumes
        /// every reader of type HH is an HHReader.
        /// </summary>
        private void ScannersLoaded()
        {
            Globals.UIDispatcher.Invoke(() =>
            {
                ScannerMainGrid.IsEnabled = false;
                ConnectedScannersIsBusyControl.Visibility = Visibility.Visible;
            });
            while (Globals.ConnectedReaders.FirstOrDefault(ee => ee.ReaderType == READERTYPE.HH && ((HHReader)ee).WaitingForPNPEvent) != null) ;
            Globals.UIDispatcher.BeginInvoke(new Action(() =>
            {
                ScannerMainGrid.IsEnabled = true;
                ConnectedScannersIsBusyControl.Visibility = Visibility.Hidden;
            }));

        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// BarcodeData is the generic type parameter here, not a concrete type. An XmlSerializer
        /// for that type reads the whole input string; XML that does not match the type makes
        /// XmlSerializer throw InvalidOperationException.
        /// </summary>
        public static BarcodeData Deserialize<BarcodeData>(string input) where BarcodeData : class, new()
        {
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(BarcodeData));

            using (StringReader sr = new StringReader(input))
            {
                return (BarcodeData)ser.Deserialize(sr);
            }
        }
        /// <summary>
        /// Does the same work as the scanner combo handler: updates the filter text and grid state
        /// asynchronously and stops the event from bubbling.
        /// </summary>
        private void SelectedReadersCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Globals.UIDispatcher.BeginInvoke(new Action(() =>
            {
                SelectedScannerCombo.Text = ReaderFilterText();
                ScannerDataListView.IsEnabled = Globals.IsInventoryRunning || Globals.BarcodeDataList.Count > 0;
            }));
            e.Handled = true;

        }

        /// <summary>
        /// Builds the combo text from 1-based positions in ConnectedScanners. With three scanners
        /// and the first and third ticked, it gives "Scanner: 1 3"; with all ticked, "All Scanner";
        /// with none ticked, "Scanner: none".
        /// </summary>
        private string ReaderFilterText()
        {
            var text = "All Scanner";
            var displayedScanners = Globals.ConnectedScanners.Where(p => p.IsDataDisplayed).ToList();

            if (Globals.ConnectedScanners.Count != displayedScanners.Count)
            {
                text = "Scanner:";
                for (int i = 0; i < Globals.ConnectedScanners.Count; i++)
                {
                    if (Globals.ConnectedScanners.ToList()[i].IsDataDisplayed)
                        text = text + " " + (i + 1).ToString();
                }

                if (displayedScanners.Count == 0)
                    text = text + " none";
            }

            // With no scanners the counts match (0 == 0) and the text would read "All Scanner", so
            // this case is set explicitly.
            if (Globals.ConnectedScanners.Count == 0)
                text = "Scanner: none";

            return text;
        }
        /// <summary>
        /// Maps a numeric symbology code to its display name; any code not listed returns an empty
        /// string. Case order does not matter in a switch, so 120 can sit among the low values.
        /// </summary>
        private string GetSymbology(int Code)
        {
            switch (Code)
            {
                case 0: return "NOT APPLICABLE";
                case 1: return "CODE 39";
                case 2: return "CODABAR";
                case 3: return "CODE 128";
                case 4: return "DISCRETE 2 OF 5";
                case 5: return "IATA";
                case 6: return "INTERLEAVED 2 OF 5";
                case 7: return "CODE 93";
                case 8: return "UPC-A";
                case 9: return "UPC-E0";
                case 10: return "EAN-8";
                case 11: return "EAN-13";
                case 12: return "CODE 11";
                case 13: return "CODE 49";
                case 14: return "MSI";
                case 15: return "EAN-128";
                case 16: return "UPC-E1";
                case 17: return "PDF-417";
                case 18: return "CODE 16K";
                case 19: return "CODE 39 FULL ASCII";
                case 20: return "UPC-D";
                case 21: return "CODE 39 TRIOPTIC";
                case 22: return "BOOKLAND";
                case 23: return "UPC-A w/Code 128 Supplemental";
                case 120: return "EAN/JAN-13 w/Code 128 Supplemental";
                case 24: return "NW-7";
                case 25: return "ISBT-128";
                case 26: return "MICRO PDF";
                case 27: return "DATAMATRIX";
                case 28: return "QR CODE";
                case 29: return "MICRO PDF CCA";
                case 30: return "POSTNET US";
                case 31: return "PLANET CODE";
                case 32: return "CODE 32";
                case 33: return "ISBT-128 CON";
                case 34: return "JAPAN POSTAL";
                case 35: return "AUS POSTAL";
                case 36: return "DUTCH POSTAL";
                case 37: return "MAXICODE";
                case 38: return "CANADIAN POSTAL";
                case 39: return "UK POSTAL";
                case 40: return "MACRO PDF";
                case 41: return "MACRO QR CODE";
                case 44: return "MICRO QR CODE";
                case 45: return "AZTEC";
                case 46: return "AZTEC RUNE";
                case 47: return "DISTANCE";
                case 48: return "GS1 DATABAR";
                case 49: return "GS1 DATABAR LIMITED";
                case 50: return "GS1 DATABAR EXPANDED";
                case 51: return "PARAMETER";
                case 52: return "USPS 4CB";
                case 53: return "UPU FICS POSTAL";
                case 54: return "ISSN";
                case 55: return "SCANLET";
                case 56: return "CUECODE";
                case 57: return "MATRIX 2 OF 5";
                case 72: return "UPC-A + 2 SUPPLEMENTAL";
                case 73: return "UPC-E0 + 2 SUPPLEMENTAL";
                case 74: return "EAN-8 + 2 SUPPLEMENTAL";
                case 75: return "EAN-13 + 2 SUPPLEMENTAL";
                case 80: return "UPC-E1 + 2 SUPPLEMENTAL";
                case 81: return "CCA EAN-128";
                case 82: return "CCA EAN-13";
                case 83: return "CCA EAN-8";
                case 84: return "GS1 DATABAR EXPANDED COMPOSITE (CCA)";
                case 85: return "GS1 DATABAR LIMITED COMPOSITE (CCA)";
                case 86: return "GS1 DATABAR COMPOSITE (CCA)";
                case 87: return "CCA UPC-A";
                case 88: return "CCA UPC-E";
                case 89: return "CCA EAN-128";
                case 90: return "TLC-39";
                case 97: return "CCB EAN-128";
                case 98: return "CCB EAN-13";
                case 99: return "CCB EAN-8";
                case 100: return "GS1 DATABAR EXPANDED COMPOSITE (CCB)";
                case 101: return "GS1 DATABAR LIMITED COMPOSITE (CCB)";
                case 102: return "GS1 DATABAR COMPOSITE (CCB)";
                case 103: return "CCB UPC-A";
                case 104: return "CCB UPC-E";
                case 105: return "SIGNATURE CAPTUREE";
                case 106: return "MOA";
                case 112: return "PDF417 PARAMETER";
                case 114: return "CHINESE 2 OF 5";
                case 115: return "KOREAN 3 OF 5";
                case 116: return "DATAMATRIX PARAM";
                case 117: return "CODE Z";
                case 136: return "UPC-A + 5 SUPPLEMENTAL";
                case 137: return "UPC-E0 + 5 SUPPLEMENTAL";
                case 138: return "EAN-8 + 5 SUPPLEMENTAL";
                case 139: return "EAN-13 + 5 SUPPLEMENTAL";
                case 144: return "UPC-E1 + 5 SUPPLEMENTAL";
                case 154: return "MACRO MICRO PDF";
                case 160: return "OCRB";
                case 161: return "OCRA";
                case 177: return "PARSED DRIVER LICENSE";
                case 178: return "PARSED UID";
                case 179: return "PARSED NDC";
                case 180: return "DATABAR COUPON";
                case 182: return "PARSED XML";
                case 183: return "HAN XIN CODE";
                case 192: return "CALIBRATION";
                case 193: return "GS1 DATA MATRIX";
                case 194: return "GS1 QR";
                case 195: return "MAIL MARK";
                case 196: return "DOT CODE";
                case 200: return "GRID MATRIX";
                case 224: return "EPC RAW";
                case 204: return "UDI CODE";
                default: return "";
            }
        }

        /// <summary>
        /// Errors from the observed collections are ignored, and the subscription stays active
        /// until the next Loaded event disposes it.
        /// </summary>
        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        /// <summary>
        /// Only ObservablePropertyChangedEventArgs are handled; all other arguments are ignored.
        /// Notifications can arrive off the UI thread, so UI work is marshalled to the dispatcher:
        /// plain list refreshes are queued at Background priority, while state that must be current
        /// before the notifier continues uses Invoke.
        /// </summary>
        public void OnNext(PropertyChangedEventArgs value)
        {
            if (!(value is ObservablePropertyChangedEventArgs observablePropertyChangedEventArgs)) return;
            switch (observablePropertyChangedEventArgs.PropertyName)
            {
                case "MESSAGE_REFRESH":
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        ScannerListView.Items.Refresh();
                    }));
                    break;
                case "SCAN_START":
                    // Each scanner's properties are refreshed with its own synchronous Invoke on
                    // the UI dispatcher, before the list refresh is queued.
                    foreach (var scanner in Globals.ConnectedScanners)
                    {
                        Globals.UIDispatcher.Invoke(new Action(() =>
                        {
                            scanner.RefreshScannerProperties();
                        }));
                    }
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        ScannerListView.Items.Refresh();
                    }));
                    break;
                case "SCAN_STOP":
                    try
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            ScannerListView.Items.Refresh(); //Update the scanner statistics
                        }));
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case "SCANNER_BARCODE_EVENT":
                    //update statistics for inventory
                    Globals.UIDispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UpdateUI(); }));
                    break;
                case "SCANNER_CONNECT":
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        ScannerListView.Items.Refresh();
                    }));
                    // Runs synchronously so the visibility of connectedScanners matches the view
                    // model's scanner count before the notification returns.
                    Globals.UIDispatcher.Invoke(new Action(() =>
                    {
                        if (scannerViewModel.ConnectedScanners.Count > 0)
                        {
                            connectedScanners.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            connectedScanners.Visibility = Visibility.Hidden;
                        }
                        connectedScanners.Items.Refresh();
                    }));
                    break;
                case "SCANNER_DISCONNECTED":
                    // The sender's string form is used as the scanner ID and compared with each
                    // scan's scannerId.
                    var scannerId = observablePropertyChangedEventArgs.Sender.ToString();
                    // The loop walks backwards so that removing an item does not shift the indices
                    // still to be visited. For example, with a count of 3 it checks indices 2, 1
                    // and 0.
                    for (int i = Globals.BarcodeDataList.Count; i > 0; i--)
                    {
                        if (Globals.BarcodeDataList[i - 1].scannerId == scannerId)
                        {
                            Globals.BarcodeDataList.Remove(Globals.BarcodeDataList[i-1]);
                        }
                    }
                    // Rebuilt after the removal so the filtered grid no longer shows the
                    // disconnected scanner's scans.
                    UpdateTagList();
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        ScannerDataListView.Items.Refresh();
                    }));
                    break;
            }
        }
        
        /// <summary>
        /// Update scanner statistics and the read count
        /// </summary>
        private void UpdateUI()
        {
            UpdateTagList();
            ScannerDataListView.IsEnabled = Globals.IsInventoryRunning || ScannerDataListView.Items.Count > 0;           
            // Shows the total of all scans, not the filtered count.
            readCount.Text = Globals.BarcodeDataList.Count.ToString();
            ScannerListView.Items.Refresh();
        }
        private void txtBB_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        //Loaded Row
        private void ScannerDataListView_LoadingRow(object sender, DataGridRowEventArgs e)
        {
        }

        //Loaded Row Details
        private void ScannerDataListView_LoadingRowDetails(object sender, DataGridRowDetailsEventArgs e)
        {
            // Looks up an element named "Test" in the row details template and sets its text only
            // if it exists and is a TextBlock.
            TextBlock myTextBlock = e.DetailsElement.FindName("Test") as TextBlock;
            if (myTextBlock != null)
            {
                myTextBlock.Text = "Juhuu";
            }
        }

        private void ScannerDataListView_CurrentCellChanged(object sender, EventArgs e)
        {
        }
    }
}
