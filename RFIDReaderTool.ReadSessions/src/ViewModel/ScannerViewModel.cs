/*
 * Controls barcode scanners through the CoreScanner interop. PullTriggerCommand sends opcode 2011
 * to every enabled scanner in Globals.ConnectedScanners, counting each request, then raises
 * SCAN_START and sets Globals.ScanningInProgress. It then starts a background task that ends the
 * session after 8 seconds. ReleaseTriggerCommand sends opcode 2012 to each enabled scanner. Every
 * command's status is turned into a text message on the matching ScannerDevice.
 * ScannerDiscovery_BarcodeEvent, when invoked, counts and forwards each barcode and ends the
 * session once as many barcodes have arrived as triggers were pulled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Interop.CoreScanner;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Common;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;



namespace RFIDReaderTool.ReadSessions.ViewModel
{
    class ScannerViewModel : ViewModelBase, INotifyPropertyChanged
    {

        public delegate void ScannerEvents(object sender, EventArgs e);
        public event EventHandler<ScannerEventArgs> StatusEvent;
        public event _ICoreScannerEvents_BarcodeEventEventHandler BarcodeEvent;

        /// <summary>
        /// These counters are shared by PullTrigger, the barcode handler and the 8-second task;
        /// each of the last two resets both to 0.
        /// </summary>
        private int TotalscanRequested;
        private int TotalscanReceived;

        public int TotalReads { get; set; }

        public ObservableList<ScannerDevice> ConnectedScanners
        {
            get { return Globals.ConnectedScanners; }
        }

        public ObservableList<BarCodeScanData> BarcodeDataList
        {
            get
            {
                return barcodeDataList;
            }
            set
            {
                barcodeDataList = value;
                this.RaisePropertyChanged("BarcodeDataList");
            }
        }
        private ObservableList<BarCodeScanData> barcodeDataList = new ObservableList<BarCodeScanData>();

        public ScannerViewModel()
        {

        }

        private void ScannerDiscovery_BarcodeEvent(short eventType, ref string pscanData)
        {
            TotalscanReceived++;

            try
            {
                // Any exception thrown by a subscriber is swallowed so that counting and the stop
                // check below still run.
                BarcodeEvent?.Invoke(eventType, ref pscanData);
            }
            catch (Exception)
            {


            }

            // Example: two enabled scanners make TotalscanRequested 2; the second barcode makes
            // TotalscanReceived 2, so both reset and SCAN_STOP is raised.
            if (TotalscanReceived == TotalscanRequested)
            {
                TotalscanReceived = TotalscanRequested = 0;
                StatusEvent?.Invoke(this, new ScannerEventArgs("SCAN_STOP", null));
            }
        }

        private void ScannerDiscovery_BinaryDataEvent(short eventType, int size, short sDataFormat, ref object sfBinaryData, ref string pScannerData)
        {
        }

        public void PullTriggerCommand()
        {
            foreach (var it in ConnectedScanners)
            {
                if (it.IsEnabled)
                {
                    PullTrigger(Convert.ToInt32(it.ScannerID));
                }
            }

            StatusEvent?.Invoke(this, new ScannerEventArgs("SCAN_START", null));

            Globals.ScanningInProgress = true;
            // The timeout fires however many barcodes arrived, so one session can raise SCAN_STOP
            // twice: once from the count match and once after 8 seconds. This task raises
            // StatusEvent on a thread-pool thread, so handlers that touch UI elements must marshal
            // to the dispatcher.
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(8000);
                TotalscanReceived = TotalscanRequested = 0;
                RFIDReaderTool.Common.Globals.ScanningInProgress = false;
                StatusEvent?.Invoke(this, new ScannerEventArgs("SCAN_STOP", null));
            });
        }

        private void PullTrigger(int ScannerID)
        {
            // The request is counted before the command runs, and the status is not checked, so a
            // failed pull still counts toward the expected barcode total.
            TotalscanRequested++;
            string in_xml = GetScannerIDXml(ScannerID);
            int opCode = 2011;
            string out_xml = "";
            int status_result = 1;
            // The scanner is named by the XML argument; status_result receives the command's
            // status, which DisplayResult maps to a message.
            ScannerDiscovery.ExecCmd(opCode, ref in_xml, out out_xml, out status_result);
            DisplayResult(status_result, "PULL_TRIGGER", ScannerID);// For save Trigger

        }

        private void DisplayResult(int status, string strCmd)
        {
            if (status == 0 || status == 150)
            {
            }
        }

        /// <summary>
        /// Maps a command status to message text: 0 is success, 10, 150 and 151 have their own
        /// texts, and any other value gets a generic failure with the number. The message is stored
        /// on the connected scanner whose string ScannerID equals the decimal text of scannerID.
        /// </summary>
        private void DisplayResult(int status, string strCmd, int scannerID)
        {
            string msg = "";
            switch (status)
            {
                case 0:
                    {
                        msg = strCmd + " - Command success.";
                        break;
                    }

                case 10:
                    {
                        msg = strCmd + " - Command failed. Device is locked by another application.";
                        break;
                    }

                case 150:
                    {
                        msg = strCmd + " - No CDC device found. - Error:" + status;
                        break;
                    }
                case 151:
                    {
                        msg = strCmd + " - Unable to open CDC port. - Error:" + status;
                        break;
                    }

                default:
                    {
                        msg = strCmd + " - Command failed. Error:" + status;
                        break;
                    }
            }

            var scanner = ConnectedScanners.FirstOrDefault(e => e.ScannerID == scannerID.ToString());

            scanner.Message = msg;

        }

        private string GetScannerIDXml(int ScannerID)
        {
            // For example, ScannerID 3 gives "<inArgs><scannerID>3</scannerID></inArgs>".
            return "<inArgs><scannerID>" + ScannerID + "</scannerID></inArgs>";
        }

        public void ReleaseTrigger(int ScannerID)
        {
            string in_xml = GetScannerIDXml(ScannerID);

            int opCode = 2012;// Release trigger
            string out_xml = "";
            int status_result = 1;

            ScannerDiscovery.ExecCmd(opCode, ref in_xml, out out_xml, out status_result);
            DisplayResult(status_result, "RELEASE_TRIGGER", ScannerID);// For save Trigger

            // Only a successful release clears the scanning flag, but SCAN_STOP is raised whatever
            // the status.
            if (status_result == 0)
            {
                Globals.ScanningInProgress = false;
            }

            StatusEvent?.Invoke(this, new ScannerEventArgs("SCAN_STOP", null));
        }

        /// <summary>
        /// ReleaseTrigger raises SCAN_STOP once for each enabled scanner, so several scanners
        /// produce several SCAN_STOP events.
        /// </summary>
        public void ReleaseTriggerCommand()
        {
            foreach (var it in ConnectedScanners)
            {
                if (it.IsEnabled)
                {
                    ReleaseTrigger(Convert.ToInt32(it.ScannerID));
                }
            }

        }
    }

    /// <summary>
    /// Carries a status event type string; the shown code uses "SCAN_START" and "SCAN_STOP" and
    /// always passes null as EventData.
    /// </summary>
    public class ScannerEventArgs : EventArgs
    {
        public string EventType { get; set; }
        public object EventData { get; set; }

        public ScannerEventArgs(string type, object data)
        {
            EventData = data;
            EventType = type;

        }
    }
}
