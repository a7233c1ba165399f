/*
 * Models one connected reader for the UI and drives it through ScannerDiscovery.ExecCmd, which
 * every command here receives as an XML string carrying this device's ScannerID. A scan starts in
 * PullTrigger. When continuous reading is off, the scan ends on a barcode from the static
 * ScannerDiscovery.BarcodeEvent, on the 10 second PullTriggerTimer, or on ReleaseTrigger. The
 * shared Globals.ScanningInProgress flag tells every device that some scan is running. Incoming
 * barcode XML is deserialized into BarcodeData, decoded and added to Globals.BarcodeDataList on
 * that list's dispatcher, while attribute helpers read and write device attributes that the
 * host-mode switches are built from. Command results become a Message that clears itself after
 * five seconds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Holds the identity, firmware-update and scan state of one reader. Each instance receives all
    /// barcode events and keeps only those whose scannerID equals ScannerID.
    /// </summary>
    [Serializable]
    public class ScannerDevice : INotifyPropertyChanged
    {
        public string modelNumber { get; set; }
        public string firmwareVersion { get; set; }

        #region private variables
        /// <summary>
        /// Static, so one count is shared by every ScannerDevice. It grows with each barcode event
        /// matched by any instance, and it is reset to zero when any instance ends a scan or calls
        /// ClearScanCounter.
        /// </summary>
        private static int TotalscanReceived;
        private bool isTriggerEnabled;
        private string _message;
        private List<KeyValuePair<int, string[]>> lstAttributes;

        private string displayName;
        private bool _updateInProgress;
        private bool _softwareUpdateInProgress;
        private string friendlyName;

        #endregion


        /// <summary>
        /// Raised by RemoveScanner after the detach command has been sent, with this device as
        /// sender and EventArgs.Empty as arguments.
        /// </summary>
        public event EventHandler ScannerDisconnected;
        /// <summary>
        /// Filled by GetBTHidAttributeValue from a read of attribute 383. It becomes an empty list
        /// when that read returns a failure status, and it keeps its previous value if the read
        /// throws.
        /// </summary>
        public List<KeyValuePair<int, RSMAttribute>> BTHidModeAttribute { get; set; }

        /// <summary>
        /// Filled by GetUSBHidAttributeValue from a read of attribute 135, with the same empty-list
        /// and unchanged-on-exception behaviour as BTHidModeAttribute.
        /// </summary>
        public List<KeyValuePair<int, RSMAttribute>> USBHidModeAttribute { get; set; }

        /// <summary>
        /// Created together with the instance, so as a DispatcherTimer it ticks on the dispatcher
        /// of the thread that constructed this device. That thread needs a running dispatcher loop,
        /// or Message is never cleared.
        /// </summary>
        private readonly DispatcherTimer MessageTimer = new DispatcherTimer();

        /// <summary>
        /// Stopping first makes the timer fire once per message. The empty string assigned next
        /// does not restart it, because the Message setter starts the timer only for other values.
        /// </summary>
        void MessageTimer_Tick(object sender, EventArgs e)
        {
            MessageTimer.Stop();
            this.Message = "";

            // MESSAGE_REFRESH goes out with ScannerID and no value, so a view can drop the text it
            // was showing.
            RaisePropertyChanged(new ObservablePropertyChangedEventArgs(NotificationType.MESSAGE_REFRESH, this.ScannerID, null));
        }

        /// <summary>
        /// Any value other than the empty string, null included, starts the five second timer that
        /// later clears it.
        /// </summary>
        public string Message { get { return _message; } set { _message = value; if (value != "") { MessageTimer.Start(); } } }
        public bool IsScanInProgress { get; set; }
        #region public variables

        public List<KeyValuePair<int, string[]>> LstAttributes { get { return lstAttributes; } set { lstAttributes = value; } }
        public bool IsTriggerEnabled { get { return isTriggerEnabled; } set { isTriggerEnabled = value; } }

        public string Port { get; set; }

        #endregion

        public rfid.api.VersionInfo VersionInfo { get; set; }
        public string Name { get; set; }
        public string CommMode { get; set; }
        /// <summary>
        /// The getter is computed and does not read the stored friendlyName. It returns ReaderName
        /// when that has visible text, and otherwise IP, a colon and a space, and modelNumber. With
        /// ReaderName blank and IP at its empty default, the result is ": " followed by
        /// modelNumber.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(ReaderName))
                    return ReaderName;
                else
                    return this.IP + ": " + this.modelNumber;
            }
            set { friendlyName = value; }
        }
        /// <summary>
        /// Joins CommMode and ComInterface with one space. A null part concatenates as empty, so
        /// two nulls give a single space.
        /// </summary>
        public string Interface { get { return this.CommMode + " " + this.ComInterface; } }
        public string ReaderName { get; set; }
        public string modelName { get; set; }
        public string Model { get; set; }

        ICommand _PullReleaseCommand;

        /// <summary>
        /// Created on first read and cached in _PullReleaseCommand, so every binding shares one
        /// command object, which wraps PullTrigger.
        /// </summary>
        public ICommand EnrollorDisenrollCommand
        {
            get
            {
                return _PullReleaseCommand ?? (_PullReleaseCommand = new DelegateCommand(this.PullTrigger, null));
            }
        }
        /// <summary>
        /// Starts as an empty string rather than null, and FriendlyName concatenates it directly.
        /// </summary>
        string ipAddress = string.Empty;
        public string IP { get { return ipAddress; } set { ipAddress = value; } }

        string _firmware = string.Empty;
        public string Firmware { get { return _firmware; } set { _firmware = value; this.SetProperty(ref _firmware, value); } }

        public string DisplayName { get { return displayName; } set { displayName = value; this.SetProperty(ref displayName, value); } }


        // ----------------------------
        #region reader ID properties
        // ----------------------------
        public string ReaderID { get; set; }
        public string SerialNumber { get; set; }
        public string MfgDate { get; set; }
        public string CountryCode { get; set; }
        public int RegionTypeCode { get; set; }
        #endregion

        /// <summary>
        /// Key for every command sent to the reader and for matching barcode events; it is inserted
        /// into the request XML as it stands.
        /// </summary>
        public string ScannerID { get; set; }

        #region Firmware Download Properties
        public Boolean IsAvailableForFirmwareUpdate { get; set; }
        public bool IsSelectedForFirmwareUpdate { get; set; }
        public bool UpdateCompletedSuccessfully { get; set; }
        public bool UpdateCompletedWithError { get; set; }
        /// <summary>
        /// SetProperty raises PropertyChanged for UpdateInProgress only when the value actually
        /// changes. NoUpdateInProgress and IsEnabled read the same field, so their values follow
        /// it.
        /// </summary>
        public Boolean UpdateInProgress { get { return _updateInProgress; } set { this.SetProperty(ref _updateInProgress, value); RaisePropertyChanged("NoUpdateInProgress"); RaisePropertyChanged("IsAvailableForFirmwareUpdate"); RaisePropertyChanged("READER_ENABLED"); } }
        public Boolean SoftwareUpdateInProgress { get { return _softwareUpdateInProgress; } set { this.SetProperty(ref _softwareUpdateInProgress, value); } }
        public bool NoUpdateInProgress { get { return !UpdateInProgress; } }

        public Boolean PreviouslyUpdated { get; set; }
        public UInt32 UpdatePercent { get; set; }
        public string UpdateStatusInfo { get; set; }
        public string UpdateStatusMessage { get; set; }
        public string UpdateFilePath { get; set; }
        #endregion
        public string BluetoothAddress { get; set; }
        public READER_MODEL_NAME readerModelName { get; set; }
        /// <summary>
        /// Checks RFD40 before RFD90 and falls back to the RFD8500 picture for any other model. A
        /// null Model throws NullReferenceException here, because IndexOf is called on it.
        /// </summary>
        public string ImagePath
        {
            get
            {
                if (this.Model.IndexOf("RFD40") > -1)
                    return @"/Assets/RFD40S.png";
                else if (this.Model.IndexOf("RFD90") > -1)
                    return @"/Assets/RFD90.png";
                else
                    return @"/Assets/RFD8500.png";
            }
        }


        private Boolean _enabled = true;
        /// <summary>
        /// Reads false while a firmware update is running, whatever was last assigned. The assigned
        /// value shows again once UpdateInProgress goes back to false.
        /// </summary>
        public Boolean IsEnabled
        {
            get
            {
                return _enabled && !_updateInProgress;
            }

            set
            {
                _enabled = value;
                RaisePropertyChanged("READER_ENABLED");
            }
        }
        private const int DEVICE_PULL_TRIGGER = 2011;
        private const int DEVICE_RELEASE_TRIGGER = 2012;



        private Boolean _isDataDisplayed = true;
        public Boolean IsDataDisplayed { get { return _isDataDisplayed; } set { _isDataDisplayed = value; RaisePropertyChanged("IsDataDisplayed"); } }


        public TimeSpan TotalReadTime { get; set; }
        public Boolean IsSelected
        { get; set; }

        public string ComInterface
        { get; set; }

        #region property change notification
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion property change notification

        public int ScanReads { get; set; }

        /// <summary>
        /// Per-device list. FormatScanData adds decoded barcodes to Globals.BarcodeDataList, not to
        /// this one.
        /// </summary>
        ObservableList<BarCodeScanData> barcodeDataList;
        public ObservableList<BarCodeScanData> BarcodeDataList { get { return barcodeDataList; } set { barcodeDataList = value; RaisePropertyChanged("BarcodeDataList"); } }

        public int ScanCount { get; set; }
        private string batchModeImg = @"/Assets/BatchMode.png";
        public string BatchModeImg { get { return batchModeImg; } set { this.SetProperty(ref batchModeImg, value); RaisePropertyChanged("BatchModeImg"); } }

        /// <summary>
        /// Cached from attribute 649 at the start of each PullTrigger. The barcode handler and
        /// PullTrigger read it to decide whether a scan ends on its own.
        /// </summary>
        bool ISContinuousBarCodeReadEnabled { get; set; }
        //Timer for pulltrigger
        private readonly DispatcherTimer PullTriggerTimer = new DispatcherTimer();

        /// <summary>
        /// Status codes compared with the value ExecCmd returns. STATUS_SUCCESS is the only code
        /// any method here treats as success.
        /// </summary>
        const int STATUS_FALSE = 1;
        const int STATUS_SUCCESS = 0;
        const int STATUS_LOCKED = 10;
        //CDC
        const int ERROR_CDC_SCANNERS_NOT_FOUND = 150;
        const int ERROR_UNABLE_TO_OPEN_CDC_COM_PORT = 151;
        /// <summary>
        /// Command codes passed as the first ExecCmd argument. Several methods also declare local
        /// constants with the same names and values.
        /// </summary>
        public const int RSM_ATTR_GETALL = 5000;
        public const int RSM_ATTR_GET = 5001;
        public const int RSM_ATTR_GETNEXT = 5002;
        public const int RSM_ATTR_SET = 5004;
        public const int RSM_ATTR_STORE = 5005;
        const int DEVICE_SWITCH_HOST_MODE = 6200;
        const int SWITCH_CDC_DEVICES = 6201;
        public ScannerDevice()
        {
            this.MessageTimer.Tick += MessageTimer_Tick;
            this.PullTriggerTimer.Tick += PullTriggerTimer_Tick;
            // TimeSpan(days, hours, minutes, seconds): STATUS_LOCKED (10) serves as a 10 second
            // single-shot scan timeout, and MessageTimer gets 5 seconds. The trigger starts
            // enabled until RefreshScannerProperties decides otherwise.
            this.PullTriggerTimer.Interval = new TimeSpan(0, 0, 0, STATUS_LOCKED);
            this.MessageTimer.Interval = new TimeSpan(0, 0, 0, 5);
            this.IsTriggerEnabled = true;
        }
        /// <summary>
        /// Locks the trigger only while some other device is scanning, because
        /// Globals.ScanningInProgress is shared and IsScanInProgress belongs to this device.
        /// Example: while device A scans, refreshing B sets B's IsTriggerEnabled to false, and
        /// refreshing A keeps A's true.
        /// </summary>
        public void RefreshScannerProperties()
        {
            if (Globals.ScanningInProgress && !this.IsScanInProgress)
            {
                this.IsTriggerEnabled = false;
            }
            else
            {
                this.IsTriggerEnabled = true;
            }
            RaisePropertyChanged("IsTriggerEnabled");
        }
        /// <summary>
        /// Subscribed to the static ScannerDiscovery.BarcodeEvent, so every ScannerDevice receives
        /// every barcode and filters by scannerID. This first deserialization sits outside the try,
        /// so malformed XML throws back to the event source. FormatScanData parses the same string
        /// again.
        /// </summary>
        void M_pCoreScanner_BarcodeEvent(short eventType, ref string pscanData)
        {
            BarcodeData barcode1 = Deserialize<BarcodeData>(pscanData);
            if (barcode1.scannerId == this.ScannerID)
            {
                TotalscanReceived++;
                try
                {
                    // Exceptions from decoding and from listeners are swallowed here, so one bad
                    // event does not stop later ones.
                    FormatScanData(pscanData);

                    //Raise barcode event
                    RaisePropertyChanged(new ObservablePropertyChangedEventArgs(NotificationType.SCANNER_BARCODE_EVENT, eventType, null));
                }
                catch (Exception)
                { }
            }
            // This check sits outside the ID match. Any barcode event, including one for another
            // scanner, ends a single-shot scan running on this device, and it clears the shared
            // flag for all devices.
            if (this.IsScanInProgress && (!ISContinuousBarCodeReadEnabled))//if continuous read not enabled then stop scan
            {
                TotalscanReceived = 0;
                Globals.ScanningInProgress = false;
                this.IsScanInProgress = false;
                RaisePropertyChanged(new ObservablePropertyChangedEventArgs(NotificationType.SCAN_STOP, this.ScannerID, null));
            }
        }
        /// <summary>
        /// Prepares each scandata entry for display. It stamps the scanner ID and this device's
        /// DisplayName, counts the entry in ScanReads, decodes the label, and replaces the numeric
        /// symbology with its name.
        /// </summary>
        private void FormatScanData(string pscanData)
        {
            try
            {
                BarcodeData barcode = Deserialize<BarcodeData>(pscanData);
                // A missing or empty scandata list adds nothing.
                if (barcode != null && barcode.BarCodeScanDataList != null && barcode.BarCodeScanDataList.Length > 0)
                    foreach (BarCodeScanData barCodeScanData in barcode.BarCodeScanDataList)
                    {
                        barCodeScanData.scannerId = barcode.scannerId;
                        ScanReads++;
                        barCodeScanData.reader = DisplayName;
                        barCodeScanData.rawData = barCodeScanData.rawData;
                        // When dataLabel is null or empty, the first 55 characters of rawData are
                        // dropped and the rest is hex-decoded. A rawData shorter than that throws,
                        // and the outer catch then abandons this entry and every remaining entry
                        // of the event.
                        barCodeScanData.dataLabel = ConvertHex((barCodeScanData.dataLabel == null || barCodeScanData.dataLabel == "") ? barCodeScanData.rawData.Remove(0, 55) : barCodeScanData.dataLabel);
                        // symbology arrives as a numeric string. Null converts to 0 and shows as
                        // NOT APPLICABLE, a non-numeric value throws into the outer catch, and a
                        // code without a name becomes empty.
                        barCodeScanData.symbology = GetSymbology(Convert.ToInt32(barCodeScanData.symbology));
                        //dispatch the result to the Screen
                        Globals.BarcodeDataList.CollectionDispatcher.Invoke((Action)delegate { Globals.BarcodeDataList.Add(barCodeScanData); });
                    }
            }
            catch { }
        }
        /// <summary>
        /// Reads the string as space-separated hex numbers and returns one character per number, so
        /// "48 69" gives "Hi"; base 16 parsing also accepts a 0x prefix. An empty token (from a
        /// doubled space or empty input), a non-hex token, or a value above 0xFFFF that
        /// Convert.ToChar rejects is written to the console and skipped. A null argument throws
        /// from Split.
        /// </summary>
        public string ConvertHex(string hexString)
        {
            string[] hex = hexString.Split(' ');
            string newStr = string.Empty;
            foreach (string str in hex)
            {
                try
                {
                    char Ch = Convert.ToChar(Convert.ToUInt32(str, 16));
                    newStr += Ch;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            return newStr;
        }
        /// <summary>
        /// Maps the reader's numeric symbology code to a display name. Case order does not matter
        /// in a switch, and any unlisted code returns an empty string.
        /// </summary>
        string GetSymbology(int Code)
        {
            switch (Code)
            {
                case 0:
                    return "NOT APPLICABLE";
                case 1:
                    return "CODE 39";
                case 2:
                    return "CODABAR";
                case 3:
                    return "CODE 128";
                case 4:
                    return "DISCRETE 2 OF 5";
                case 5:
                    return "IATA";
                case 6:
                    return "INTERLEAVED 2 OF 5";
                case 7:
                    return "CODE 93";
                case 8:
                    return "UPC-A";
                case 9:
                    return "UPC-E0";
                case 10:
                    return "EAN-8";
                case 11:
                    return "EAN-13";
                case 12:
                    return "CODE 11";
                case 13:
                    return "CODE 49";
                case 14:
                    return "MSI";
                case 15:
                    return "EAN-128";
                case 16:
                    return "UPC-E1";
                case 17:
                    return "PDF-417";
                case 18:
                    return "CODE 16K";
                case 19:
                    return "CODE 39 FULL ASCII";
                case 20:
                    return "UPC-D";
                case 21:
                    return "CODE 39 TRIOPTIC";
                case 22:
                    return "BOOKLAND";
                case 23:
                    return "UPC-A w/Code 128 Supplemental";
                case 120:
                    return "EAN/JAN-13 w/Code 128 Supplemental";
                case 24:
                    return "NW-7";
                case 25:
                    return "ISBT-128";
                case 26:
                    return "MICRO PDF";
                case 27:
                    return "DATAMATRIX";
                case 28:
                    return "QR CODE";
                case 29:
                    return "MICRO PDF CCA";
                case 30:
                    return "POSTNET US";
                case 31:
                    return "PLANET CODE";
                case 32:
                    return "CODE 32";
                case 33:
                    return "ISBT-128 CON";
                case 34:
                    return "JAPAN POSTAL";
                case 35:
                    return "AUS POSTAL";
                case 36:
                    return "DUTCH POSTAL";
                case 37:
                    return "MAXICODE";
                case 38:
                    return "CANADIAN POSTAL";
                case 39:
                    return "UK POSTAL";
                case 40:
                    return "MACRO PDF";
                case 41:
                    return "MACRO QR CODE";
                case 44:
                    return "MICRO QR CODE";
                case 45:
                    return "AZTEC";
                case 46:
                    return "AZTEC RUNE";
                case 47:
                    return "DISTANCE";
                case 48:
                    return "GS1 DATABAR";
                case 49:
                    return "GS1 DATABAR LIMITED";
                case 50:
                    return "GS1 DATABAR EXPANDED";
                case 51:
                    return "PARAMETER";
                case 52:
                    return "USPS 4CB";
                case 53:
                    return "UPU FICS POSTAL";
                case 54:
                    return "ISSN";
                case 55:
                    return "SCANLET";
                case 56:
                    return "CUECODE";
                case 57:
                    return "MATRIX 2 OF 5";
                case 72:
                    return "UPC-A + 2 SUPPLEMENTAL";
                case 73:
                    return "UPC-E0 + 2 SUPPLEMENTAL";
                case 74:
                    return "EAN-8 + 2 SUPPLEMENTAL";
                case 75:
                    return "EAN-13 + 2 SUPPLEMENTAL";
                case 80:
                    return "UPC-E1 + 2 SUPPLEMENTAL";
                case 81:
                    return "CCA EAN-128";
                case 82:
                    return "CCA EAN-13";
                case 83:
                    return "CCA EAN-8";
                case 84:
                    return "GS1 DATABAR EXPANDED COMPOSITE (CCA)";
                case 85:
                    return "GS1 DATABAR LIMITED COMPOSITE (CCA)";
                case 86:
                    return "GS1 DATABAR COMPOSITE (CCA)";
                case 87:
                    return "CCA UPC-A";
                case 88:
                    return "CCA UPC-E";
                case 89:
                    return "CCA EAN-128";
                case 90:
                    return "TLC-39";
                case 97:
                    return "CCB EAN-128";
                case 98:
                    return "CCB EAN-13";
                case 99:
                    return "CCB EAN-8";
                case 100:
                    return "GS1 DATABAR EXPANDED COMPOSITE (CCB)";
                case 101:
                    return "GS1 DATABAR LIMITED COMPOSITE (CCB)";
                case 102:
                    return "GS1 DATABAR COMPOSITE (CCB)";
                case 103:
                    return "CCB UPC-A";
                case 104:
                    return "CCB UPC-E";
                case 105:
                    return "SIGNATURE CAPTUREE";
                case 106:
                    return "MOA";
                case 112:
                    return "PDF417 PARAMETER";
                case 114:
                    return "CHINESE 2 OF 5";
                case 115:
                    return "KOREAN 3 OF 5";
                case 116:
                    return "DATAMATRIX PARAM";
                case 117:
                    return "CODE Z";
                case 136:
                    return "UPC-A + 5 SUPPLEMENTAL";
                case 137:
                    return "UPC-E0 + 5 SUPPLEMENTAL";
                case 138:
                    return "EAN-8 + 5 SUPPLEMENTAL";
                case 139:
                    return "EAN-13 + 5 SUPPLEMENTAL";
                case 144:
                    return "UPC-E1 + 5 SUPPLEMENTAL";
                case 154:
                    return "MACRO MICRO PDF";
                case 160:
                    return "OCRB";
                case 161:
                    return "OCRA";
                case 177:
                    return "PARSED DRIVER LICENSE";
                case 178:
                    return "PARSED UID";
                case 179:
                    return "PARSED NDC";
                case 180:
                    return "DATABAR COUPON";
                case 182:
                    return "PARSED XML";
                case 183:
                    return "HAN XIN CODE";
                case 192:
                    return "CALIBRATION";
                case 193:
                    return "GS1 DATA MATRIX";
                case 194:
                    return "GS1 QR";
                case 195:
                    return "MAIL MARK";
                case 196:
                    return "DOT CODE";
                case 200:
                    return "GRID MATRIX";
                case 224:
                    return "EPC RAW";
                case 204:
                    return "UDI CODE";
                default:
                    return "";
            }
        }
        /// <summary>
        /// The type parameter is named BarcodeData and hides the BarcodeData class, so this works
        /// for any class with a parameterless constructor. A new XmlSerializer is built on each
        /// call. Malformed XML, or a root element that does not match the type, throws
        /// InvalidOperationException.
        /// </summary>
        public static BarcodeData Deserialize<BarcodeData>(string input) where BarcodeData : class, new()
        {
            XmlSerializer ser = new XmlSerializer(typeof(BarcodeData));

            using (StringReader sr = new StringReader(input))
            {
                return (BarcodeData)ser.Deserialize(sr);
            }
        }

        /// <summary>
        /// Copies the delegate to a local first, so a subscriber removed on another thread between
        /// the null check and the call cannot cause a NullReferenceException.
        /// </summary>
        void OnScannerDisconnected(EventArgs e)
        {
            EventHandler handler = ScannerDisconnected;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// TotalscanReceived is static, so this also resets the count seen by every other device.
        /// ScanReads belongs to this device only.
        /// </summary>
        public void ClearScanCounter()
        {
            TotalscanReceived = 0;
            ScanReads = 0;
        }

        /// <summary>
        /// Receives this scanner's barcodes from ScannerDiscovery; subscribing twice has no
        /// further effect.
        /// </summary>
        public void SubsCribeForEvent()
        {
            ScannerDiscovery.BarcodeEvent -= M_pCoreScanner_BarcodeEvent;
            ScannerDiscovery.BarcodeEvent += M_pCoreScanner_BarcodeEvent;
        }

        /// <summary>
        /// Stops receiving barcodes, detaches the device and raises ScannerDisconnected.
        /// </summary>
        public void RemoveScanner()
        {
            // Removes the reference the static event holds to this instance, before the reader is
            // detached and listeners are told.
            ScannerDiscovery.BarcodeEvent -= M_pCoreScanner_BarcodeEvent;
            DisconnectScanner();
            OnScannerDisconnected(EventArgs.Empty);
        }

        /// <summary>
        /// Sends the detach command for this ScannerID and returns ExecCmd's status, where 0 means
        /// success. RemoveScanner does not look at the result.
        /// </summary>
        public int DisconnectScanner()
        {
            int StatusValue;
            StatusValue = STATUS_FALSE;
            string outXml = GetScannerIDXml();
            const int DEVICE_DETACH = 2023;
            string rspXml = string.Empty;
            StatusValue = STATUS_FALSE;
            ScannerDiscovery.ExecCmd(DEVICE_DETACH, ref outXml, out rspXml, out StatusValue, false);
            return StatusValue;
        }

        /// <summary>
        /// Assigns the value and raises PropertyChanged with the caller's property name only when
        /// EqualityComparer&lt;T&gt;.Default finds the values different. The return value tells
        /// whether anything changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                var handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }
            return false;
        }
        /// <summary>
        /// Example: ScannerID "1" gives
        /// &lt;inArgs&gt;&lt;scannerID&gt;1&lt;/scannerID&gt;&lt;/inArgs&gt;, the form used by the
        /// trigger and detach commands.
        /// </summary>
        private string GetScannerIDXml()
        {
            return "<inArgs><scannerID>" + ScannerID + "</scannerID></inArgs>";
        }
        /// <summary>
        /// Bare scannerID element. Attribute and host-mode requests wrap it in inArgs together with
        /// their cmdArgs.
        /// </summary>
        private string GetOnlyScannerIDXml()
        {
            return "<scannerID>" + ScannerID + "</scannerID>";
        }
        /// <summary>
        /// Returns false only when attribute 649 reads exactly "False" (case-sensitive); any other
        /// value gives true. A failed read yields an empty list whose [0] throws, and the catch
        /// maps that case to false as well.
        /// </summary>
        private Boolean ContinuousBarCodeReadEnabled()
        {
            try
            {
                //we need to attribute value as false to enable continuous scan and true to disable Continuous scan
                //we are only concerned when it is false or not and hence sending any value as true
                KeyValuePair<int, RSMAttribute> Attrib649 = GetAttribute("649")[0];
                return Attrib649.Value.Value == "False" ? false : true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Starts a scan on this device. State is set before the command is sent, so the barcode
        /// handler and other devices already see it, and on failure it is rolled back.
        /// </summary>
        public void PullTrigger(object obj)
        {
            ISContinuousBarCodeReadEnabled = ContinuousBarCodeReadEnabled();
            PullTriggerTimer.Stop();
            IsScanInProgress = true;
            RaisePropertyChanged("IsScanInProgress");
            string outXml = GetScannerIDXml();
            const int DEVICE_PULL_TRIGGER = 2011;
            string rspXml = string.Empty;
            int StatusValue = STATUS_FALSE;
            int Status = 0;
            const int MAX_COUNT = 2;
            Globals.ScanningInProgress = true;

            // Makes at most MAX_COUNT (2) attempts and stops at the first success. Status 117
            // makes it sleep RSM_ATTR_GETALL milliseconds (5000, so five seconds) on the calling
            // thread, including after the last attempt. Example: 117 followed by 0 gives two
            // attempts, five seconds of waiting and success.
            while (Status < MAX_COUNT && StatusValue != STATUS_SUCCESS)
            {
                ScannerDiscovery.ExecCmd(DEVICE_PULL_TRIGGER, ref outXml, out rspXml, out StatusValue, true);
                Status++;

                if (StatusValue == 117)
                {
                    Thread.Sleep(RSM_ATTR_GETALL);
                }
            }
            // Logs the number of attempts made, which is 1 or 2.
            Globals.Log(Status.ToString());
            // Setting Message here also starts the five second clearing timer.
            DisplayResult(StatusValue, "SCAN_START");

            // If status returned is "0" then there were no errors sending request to reader

            if (StatusValue == STATUS_SUCCESS)
            {
                // The shared flag may have been cleared since it was set, for example by a barcode
                // event that ended the scan, and then no SCAN_START goes out.
                if (Globals.ScanningInProgress)
                {
                    RaisePropertyChanged(new ObservablePropertyChangedEventArgs(NotificationType.SCAN_START, this.ScannerID, StatusValue));
                }
                if (!ISContinuousBarCodeReadEnabled) //if continuous read is not enabled and scan is in progress, then start timer to stop scan after 10 seconds
                    PullTriggerTimer.Start();
            }

            else
            {
                // On failure both flags are rolled back and SCAN_START is still raised, carrying
                // the failing status as its value so listeners can tell it apart from success.
                Globals.ScanningInProgress = false;
                this.IsScanInProgress = false;
                RaisePropertyChanged(new ObservablePropertyChangedEventArgs(NotificationType.SCAN_START, this.ScannerID, StatusValue));
            }
        }
        /// <summary>
        /// Auto-stop for single-shot scans: it clears only local and shared state and raises
        /// SCAN_STOP, and no release command is sent to the reader. With no scan in progress the
        /// tick does nothing, and the timer keeps running until PullTrigger or ReleaseTrigger stops
        /// it.
        /// </summary>
        void PullTriggerTimer_Tick(object sender, EventArgs e)
        {
            if (this.IsScanInProgress)
            {
                PullTriggerTimer.Stop();
                TotalscanReceived = 0;
                Globals.ScanningInProgress = false;
                this.IsScanInProgress = false;
                RaisePropertyChanged(new ObservablePropertyChangedEventArgs(NotificationType.SCAN_STOP, this.ScannerID, null));
            }
        }
        /// <summary>
        /// Stopping the timer first keeps a pending auto-stop from firing after a manual release.
        /// The shared flag is cleared only if the reader accepts the command, but IsScanInProgress
        /// is cleared and SCAN_STOP is raised in every case.
        /// </summary>
        public void ReleaseTrigger()
        {
            PullTriggerTimer.Stop();
            this.IsScanInProgress = false;
            const int DEVICE_RELEASE_TRIGGER = 2012;
            string outXml = GetScannerIDXml();
            string rspXml = string.Empty;
            int StatusValue = STATUS_FALSE;
            ScannerDiscovery.ExecCmd(DEVICE_RELEASE_TRIGGER, ref outXml, out rspXml, out StatusValue, true);

            DisplayResult(StatusValue, "SCAN_STOP");
            if (StatusValue == STATUS_SUCCESS)
                Globals.ScanningInProgress = false;
            RaisePropertyChanged(new ObservablePropertyChangedEventArgs(NotificationType.SCAN_STOP, this.ScannerID, null));
        }
        /// <summary>
        /// Turns an ExecCmd status into Message text. Status 151 for SCAN_START gives "SCAN_START -
        /// Unable to open CDC port.  - Error:151", with two spaces from the joined literals, and
        /// unlisted codes use the generic failure text.
        /// </summary>
        private void DisplayResult(int status, string strCmd)
        {
            switch (status)
            {
                case STATUS_SUCCESS:
                    Message = strCmd + " - Command success.";
                    break;
                case STATUS_LOCKED:
                    Message = strCmd + " - Command failed. Device is locked by another application.";
                    break;
                case ERROR_CDC_SCANNERS_NOT_FOUND:
                    Message = strCmd + " - No CDC device found. " + " - Error:" + status.ToString();
                    break;
                case ERROR_UNABLE_TO_OPEN_CDC_COM_PORT:
                    Message = strCmd + " - Unable to open CDC port. " + " - Error:" + status.ToString();
                    break;
                default:
                    Message = strCmd + " - Command failed. " + "Error:" + status.ToString();
                    break;
            }
        }

        /// <summary>
        /// First asks for the list of attribute IDs, then reads their values in requests of at most
        /// five IDs; 12 IDs go out as 5, 5 and 2. A failed batch is skipped, so the result can be
        /// partial, and iStatus ends as the last request's status. If the ID-list request fails, an
        /// empty list returns with that status.
        /// </summary>
        public List<KeyValuePair<int, RSMAttribute>> GetAllAttributes(List<int> plugInParamIDs, out int iStatus)
        {
            List<KeyValuePair<int, RSMAttribute>> lstRSMAttributes = new List<KeyValuePair<int, RSMAttribute>>();
            string outXml = "<inArgs>" + GetOnlyScannerIDXml() + "</inArgs>";
            string rspXml = string.Empty;
            int RSM_ATTR_GETALL = 5000;
            iStatus = STATUS_FALSE;
            string AttrVals;
            ScannerDiscovery.ExecCmd(RSM_ATTR_GETALL, ref outXml, out rspXml, out iStatus, true);
            List<KeyValuePair<int, string>> lstIDList;

            // XmlReader here is a class with a static ReadXmlString_RSMIDList, not
            // System.Xml.XmlReader. It delivers the IDs as a comma-separated string in AttrVals.
            XmlReader.ReadXmlString_RSMIDList(rspXml, plugInParamIDs, out lstIDList, out AttrVals);

            // A trailing comma is trimmed before splitting, so "1,2,3," gives three IDs. An empty
            // string still gives one empty entry, which becomes a batch with an empty attrib_list.
            var attributeString = AttrVals.TrimEnd(',').Split(',');
            List<string> listAttr = new List<string>();
            if (iStatus == STATUS_SUCCESS)
            {
                const int MAX_ATTRIBUTES_PER_REQUEST = 5;
                for (int i = 0; i < attributeString.Length; i++)
                {
                    listAttr.Add(attributeString[i]);

                    // Sends a batch each time five IDs have gathered, and clears the list after
                    // every send, whether or not it succeeded.
                    if (listAttr.Count % MAX_ATTRIBUTES_PER_REQUEST == 0)
                    {
                        outXml = "<inArgs>" + GetOnlyScannerIDXml() + @"<cmdArgs>" +
                                    "<arg-xml>" +
                                        "<attrib_list>" + String.Join(",", listAttr).TrimEnd(',') + "</attrib_list>" +
                                   "</arg-xml>" +
                           "</cmdArgs></inArgs>";

                        const int RSM_ATTR_GET = 5001;
                        List<KeyValuePair<int, RSMAttribute>> lstRSMAttribute = null;

                        iStatus = STATUS_FALSE;
                        ScannerDiscovery.ExecCmd(RSM_ATTR_GET, ref outXml, out rspXml, out iStatus, true);
                        if (iStatus == STATUS_SUCCESS)
                        {
                            XmlReader.ReadXmlString_RSMIDProperty(rspXml, out lstRSMAttribute);
                            lstRSMAttributes.AddRange(lstRSMAttribute);
                        }
                        listAttr.Clear();
                    }
                }

                // Sends the remaining IDs when the total was not a multiple of five.
                if (listAttr.Count > 0)
                {
                    outXml = "<inArgs>" + GetOnlyScannerIDXml() + @"<cmdArgs>" +
                                        "<arg-xml>" +
                                            "<attrib_list>" + String.Join(",", listAttr).TrimEnd(',') + "</attrib_list>" +
                                       "</arg-xml>" +
                               "</cmdArgs></inArgs>";
                    const int RSM_ATTR_GET = 5001;
                    List<KeyValuePair<int, RSMAttribute>> lstRSMAttribute = null;
                    iStatus = STATUS_FALSE;
                    ScannerDiscovery.ExecCmd(RSM_ATTR_GET, ref outXml, out rspXml, out iStatus, true);
                    if (iStatus == STATUS_SUCCESS)
                    {
                        XmlReader.ReadXmlString_RSMIDProperty(rspXml, out lstRSMAttribute);
                        lstRSMAttributes.AddRange(lstRSMAttribute);
                    }
                }
            }
            return lstRSMAttributes;
        }
        /// <summary>
        /// Writes all given attributes in one RSM_ATTR_STORE request and returns ExecCmd's status.
        /// An empty list returns -1 without contacting the reader.
        /// </summary>
        public int SetAllAttributes(List<KeyValuePair<int, RSMAttribute>> lstAttrKeyValues)
        {
            string attrNumVals = GetAttrNumVals(lstAttrKeyValues);
            if (string.IsNullOrEmpty(attrNumVals)) //nothing to set
                return -1;
            string outXml = "<inArgs>" + GetOnlyScannerIDXml() + @"<cmdArgs><arg-xml><attrib_list>" + attrNumVals + @"</attrib_list></arg-xml></cmdArgs></inArgs>";
            string rspXml = "";
            int RSM_ATTR_STORE = 5005;
            int iStatus = STATUS_FALSE;
            ScannerDiscovery.ExecCmd(RSM_ATTR_STORE, ref outXml, out rspXml, out iStatus, true);
            return iStatus;
        }

        /// <summary>
        /// Same request as SetAttributeValue but with RSM_ATTR_STORE (5005) instead of RSM_ATTR_SET
        /// (5004). Returns true only for status 0.
        /// </summary>
        public bool SetStoreAttributeValue(string attribute, string dataType, string value)
        {
            string attrNumVals = GetAttrNumVals(attribute, dataType, value);
            string outXml = "<inArgs>" + GetOnlyScannerIDXml() + @"<cmdArgs><arg-xml><attrib_list>" + attrNumVals + @"</attrib_list></arg-xml></cmdArgs></inArgs>";
            string rspXml = "";
            int StatusValue = STATUS_FALSE;
            ScannerDiscovery.ExecCmd(RSM_ATTR_STORE, ref outXml, out rspXml, out StatusValue, true);
            if (StatusValue == STATUS_SUCCESS)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Writes one attribute with RSM_ATTR_SET. GetAttrNumVals sends the datatype codes 6000,
        /// 6001 and 6003 as X.
        /// </summary>
        public bool SetAttributeValue(string attribute, string dataType, string value)
        {
            string attrNumVals = GetAttrNumVals(attribute, dataType, value);
            string outXml = "<inArgs>" + GetOnlyScannerIDXml() + @"<cmdArgs><arg-xml><attrib_list>" + attrNumVals + @"</attrib_list></arg-xml></cmdArgs></inArgs>";
            string rspXml = "";
            int StatusValue = STATUS_FALSE;
            ScannerDiscovery.ExecCmd(RSM_ATTR_SET, ref outXml, out rspXml, out StatusValue, true);

            if (StatusValue == STATUS_SUCCESS)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The string goes into attrib_list unchanged. On a failure status an empty list is
        /// returned, and ContinuousBarCodeReadEnabled relies on index [0] throwing in that case.
        /// </summary>
        public List<KeyValuePair<int, RSMAttribute>> GetAttribute(string attribute)
        {
            string strAttributes = attribute;
            List<KeyValuePair<int, RSMAttribute>> lstAttributes = new List<KeyValuePair<int, RSMAttribute>>();
            string outXml = "<inArgs>" + GetOnlyScannerIDXml() + @"<cmdArgs><arg-xml><attrib_list>" + strAttributes + @"</attrib_list></arg-xml></cmdArgs></inArgs>";
            string rspXml = "";
            int RSM_ATTR_GET = 5001;
            int iStatus = STATUS_FALSE;
            ScannerDiscovery.ExecCmd(RSM_ATTR_GET, ref outXml, out rspXml, out iStatus, true);
            if (iStatus == STATUS_SUCCESS)
            {
                XmlReader.ReadXmlString_RSMIDProperty(rspXml, out lstAttributes);
            }
            return lstAttributes;
        }
        /// <summary>
        /// Builds one attribute element. For example ("383","B","17") gives
        /// &lt;attribute&gt;&lt;id&gt;383&lt;/id&gt;&lt;datatype&gt;B&lt;/datatype&gt;&lt;value&gt;17&lt;/value&gt;&lt;/attribute&gt;,
        /// and a datatype of 6000, 6001 or 6003 is replaced by X.
        /// </summary>
        private string GetAttrNumVals(string attribute, string dataType, string value)
        {
            StringBuilder strBuilder = new StringBuilder();

            strBuilder.Append(@"<attribute>");
            strBuilder.Append("<id>");
            strBuilder.Append(attribute);
            strBuilder.Append("</id>");
            strBuilder.Append("<datatype>");


            string dataTypeVal = dataType;
            switch (dataTypeVal)
            {
                case "6000":
                case "6001":
                case "6003":
                    strBuilder.Append("X");
                    break;
                default:
                    strBuilder.Append(dataType);
                    break;
            }
            strBuilder.Append("</datatype>");
            strBuilder.Append("<value>");
            strBuilder.Append(value);
            strBuilder.Append("</value>");
            strBuilder.Append("</attribute>");

            string attrNumVals = strBuilder.ToString();
            return attrNumVals;
        }

        /// <summary>
        /// Sends DEVICE_SWITCH_HOST_MODE with the property string and two boolean arguments. It
        /// then refreshes USBHidModeAttribute whatever the result, waits two seconds on the calling
        /// thread, and returns true only for status 0.
        /// </summary>
        public bool SwitchToUSBHidMode()
        {
            string propertyName = @"XUA-45001-3";
            string propertyAddRemove = @"FALSE";
            string propertyTempPers = @"TRUE";
            string outXml = "<inArgs>" + GetOnlyScannerIDXml() + @"<cmdArgs><arg-string>" + propertyName + @"</arg-string><arg-bool>" + propertyAddRemove + @"</arg-bool><arg-bool>" + propertyTempPers +
              @"</arg-bool></cmdArgs></inArgs>";
            string rspXml = "";
            int StatusValue = STATUS_FALSE;
            ScannerDiscovery.ExecCmd(DEVICE_SWITCH_HOST_MODE, ref outXml, out rspXml, out StatusValue, true);
            GetUSBHidAttributeValue();
            Thread.Sleep(2000);
            if (StatusValue == STATUS_SUCCESS)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Writes 20010 with SET and then 383 with STORE. Only the STORE result is returned, and
        /// BTHidModeAttribute is refreshed either way.
        /// </summary>
        public bool SwitchToBTHidMode()
        {
            this.SetAttributeValue("20010", "B", "1");
            bool status1 = this.SetStoreAttributeValue("383", "B", "17");
            GetBTHidAttributeValue();
            return status1;
        }
        /// <summary>
        /// Same sequence with value 25, but here the SET result is returned and the STORE result is
        /// ignored.
        /// </summary>
        public bool SwitchToBTSPPMode()
        {
            bool Status;
            Status = SetAttributeValue("20010", "B", "1");//Perm Host Mode write to false
            SetStoreAttributeValue("383", "B", "25");
            GetBTHidAttributeValue();
            return Status;
        }
        /// <summary>
        /// Same command shape as SwitchToUSBHidMode with another property string, and without the
        /// two second wait.
        /// </summary>
        public bool SwitchToUSBCDCSerialEmulation()
        {
            string propertyName = @"XUA-45001-14";
            string propertyAddRemove = @"FALSE";
            string propertyTempPers = @"TRUE";
            string outXml = "<inArgs>" + GetOnlyScannerIDXml() + @"<cmdArgs><arg-string>" + propertyName + @"</arg-string><arg-bool>" + propertyAddRemove + @"</arg-bool><arg-bool>" + propertyTempPers +
              @"</arg-bool></cmdArgs></inArgs>";
            string rspXml = "";
            int StatusValue = STATUS_FALSE;
            ScannerDiscovery.ExecCmd(DEVICE_SWITCH_HOST_MODE, ref outXml, out rspXml, out StatusValue, true);
            GetUSBHidAttributeValue();
            if (StatusValue == STATUS_SUCCESS)
                return true;
            else
                return false;
        }
        /// <summary>
        /// SETs 20010 to 1 and reads attribute 135 into USBHidModeAttribute. The SET result is not
        /// checked, and any exception is swallowed, leaving the previous value.
        /// </summary>
        public void GetUSBHidAttributeValue()
        {
            try
            {
                SetAttributeValue("20010", "B", "1");//Perm Host Mode write to false
                USBHidModeAttribute = GetAttribute("135");
            }
            catch (Exception) { }
        }
        /// <summary>
        /// SETs 20010 to 1 and reads attribute 383 into BTHidModeAttribute, with the same unchecked
        /// SET and swallowed exceptions.
        /// </summary>
        public void GetBTHidAttributeValue()
        {
            try
            {
                SetAttributeValue("20010", "B", "1");//Perm Host Mode write to false
                BTHidModeAttribute = GetAttribute("383");
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Joins one attribute element per pair, in list order. Unlike the single-attribute
        /// overload, the X substitution tests the attribute ID (pair.Key), and other entries use
        /// pair.Value.DataType. An empty list returns the empty string that SetAllAttributes treats
        /// as nothing to set.
        /// </summary>
        private string GetAttrNumVals(List<KeyValuePair<int, RSMAttribute>> updatedAttrKeyValues)
        {
            StringBuilder strBuilder = new StringBuilder();

            foreach (KeyValuePair<int, RSMAttribute> pair in updatedAttrKeyValues)
            {
                RSMAttribute rsmAttrib = new RSMAttribute();

                strBuilder.Append(@"<attribute>");
                strBuilder.Append("<id>");
                strBuilder.Append(pair.Key);
                strBuilder.Append("</id>");
                strBuilder.Append("<datatype>");

                string datatype = pair.Key.ToString();
                switch (datatype)
                {
                    case "6000":
                    case "6001":
                    case "6003":
                        strBuilder.Append("X");
                        break;
                    default:
                        strBuilder.Append(pair.Value.DataType);
                        break;
                }
                strBuilder.Append("</datatype>");
                strBuilder.Append("<value>");
                strBuilder.Append(pair.Value.Value);
                strBuilder.Append("</value>");
                strBuilder.Append("</attribute>");
            }

            if (updatedAttrKeyValues.Count == 0)
            {
                return "";
            }

            string attrNumVals = strBuilder.ToString();
            return attrNumVals;
        }
        public void RaisePropertyChangedEvent(string propertyEvent)
        {
            RaisePropertyChanged(propertyEvent);
        }

        protected void RaisePropertyChanged([CallerMemberName] String v = null)
        {
        }

        /// <summary>
        /// Delivers typed notifications such as SCAN_START, SCAN_STOP, SCANNER_BARCODE_EVENT and
        /// MESSAGE_REFRESH to PropertyChanged subscribers.
        /// </summary>
        protected void RaisePropertyChanged(ObservablePropertyChangedEventArgs args)
        {
            // The local copy keeps a subscriber removed on another thread from nulling the
            // delegate between the check and the call.
            var PropertyChanged = this.PropertyChanged;

            try
            {
                switch (args.PropertyName)
                {
                    case NotificationType.SCANNER_BARCODE_EVENT:
                        {
                            break;
                        }
                    case NotificationType.READ_NOTIFY:
                        {
                            break;
                        }
                    case NotificationType.STATUS_NOTIFY:
                        {
                            break;
                        }
                    case NotificationType.SCAN_START:
                        {
                            break;
                        }
                    case NotificationType.SCAN_STOP:
                        {
                            break;
                        }
                }
            }
            catch (InvalidOperationException ex1)
            {
            }
            catch (Exception ex)
            {
            }

            // Exceptions from subscribers are swallowed, so the timers and the barcode handler
            // never see them. As with any multicast delegate, handlers after the one that threw
            // are not called for that notification.
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new ObservablePropertyChangedEventArgs(args));
                }
            }
            catch (InvalidOperationException ex1)
            {
            }
            catch (Exception ex)
            {
            }
        }


    }

   
    /// <summary>
    /// XML shape of a barcode event: an outArgs root holding scannerID and an arg-xml element with
    /// one scandata child per decoded item.
    /// </summary>
    [XmlRoot(ElementName = "outArgs")]
    [XmlType("outArgs")]
    public class BarcodeData
    {
        [XmlElement("scannerID")]
        public String scannerId { get; set; }
        /// <summary>
        /// XmlArray names the wrapper element and XmlArrayItem its children. A missing arg-xml
        /// leaves the array null, which FormatScanData checks for.
        /// </summary>
        [XmlArray("arg-xml")]
        [XmlArrayItem("scandata")]
        public BarCodeScanData[] BarCodeScanDataList { get; set; }
    }
}
