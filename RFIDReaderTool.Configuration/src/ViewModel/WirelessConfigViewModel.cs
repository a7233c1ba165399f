/*
 * Backs a WPF wireless-settings view for the selected RFID reader: it reads the reader's stored
 * Wi-Fi parameters and live link state, scans nearby networks, and connects or disconnects through
 * Globals.SelectedReader. Most commands start a background task that marks the view busy, then run
 * a private worker that calls the reader and clears the busy state at its end. Connect and
 * Disconnect finish by polling GetConnectionStatus until the link settles or its retry counters
 * run out. LoadInit creates the timer that clears ErrorMsg five seconds after a message is set.
 * IDataErrorInfo checks the typed network name and passkey.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using rfid.api;
using System;
using System.Threading;
using System.Windows;

namespace RFIDReaderTool.Configuration.ViewModel
{
    /// <summary>
    /// Supports two entry modes: typing a network name into ESSIDCell (IsEssidEnabled) or picking
    /// one from a scan (IsScanAndNetworkEnabled); Connect takes its ESSID from whichever source the
    /// scan flag selects.
    /// </summary>
    internal class WirelessConfigViewModel : ViewModelBase, IDataErrorInfo
    {
        private string _essId, _signalStrength, _status, _ipAddress;
        private string[] _essidNetworkValues;
        private string[] _signalStrengthValues;
        private string _passkey;
        private string _essidCell;

        private WirelessNetwork _selectedNetwork;

        /// <summary>
        /// The initial text is assigned to the field directly, so the setter's clear timer does not
        /// start for it.
        /// </summary>
        private string _errorMsg = "No wireless adapter found";
        private bool _connectAuto;
        private bool _isEssid;
        private bool _isScanAndConnect;
        /// <summary>
        /// _counter caps polls while the link is not Completed (18) and _iRefreshCount caps polls
        /// while Completed has no address (15); only Connect resets them to zero.
        /// </summary>
        private int _counter = 0;
        private bool _isValidIP = false;
        private int _iRefreshCount = 0;
        private DispatcherTimer clearMsgTimer;

        public bool isLoad = false;
        /// <summary>
        /// getStatus and getIpStatus form the loop condition of GetConnectionStatus; both are set
        /// true on entry and cleared together.
        /// </summary>
        private bool getStatus = false;
        private bool getIpStatus = false;

        private ObservableCollection<WirelessNetwork> availableWirelessNetworks = new ObservableCollection<WirelessNetwork>();


        private ICommand _getDetailsCommand { get; set; }
        private ICommand _disconnectCommand { get; set; }
        private ICommand _connectCommand { get; set; }
        private ICommand _refreshCommand { get; set; }
        /// <summary>
        /// Serializes network scans, since both the refresh command and switching to scan mode
        /// start GetWirelessDevices on separate tasks.
        /// </summary>
        private readonly object balanceLock = new object();

        

        public string ESSID
        {
            get { return _essId; }
            set
            {
                _essId = value;
                RaisePropertyChanged("ESSID");
            }
        }

        /// <summary>
        /// True while idle and false while work runs; it is set only through IsBusy, which raises
        /// the change itself because this auto-property does not.
        /// </summary>
        public bool DisableUI { get; set; }

        /// <summary>
        /// Readers SignalStrength
        /// </summary>
        public string SignalStrength
        {
            get { return _signalStrength; }
            set
            {
                _signalStrength = value;
                RaisePropertyChanged("SignalStrength");
            }
        }

        /// <summary>
        /// Readers ConnectionStatus
        /// </summary>
        public string ConnectionStatus
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("ConnectionStatus");
            }
        }

        /// <summary>
        /// Readers IPAddress
        /// </summary>
        public string IPAddress
        {
            get { return _ipAddress; }
            set
            {
                _ipAddress = value;
                RaisePropertyChanged("IPAddress");
            }
        }

        /// <summary>
        /// Wireless network name list
        /// </summary>
        public string[] EssidNetworkValues
        {
            get { return _essidNetworkValues; }
            set
            {
                _essidNetworkValues = value;
                RaisePropertyChanged("EssidNetworkValues");
            }
        }

        /// <summary>
        /// Wireless network signal strength list
        /// </summary>
        public string[] SignalStrengthValues
        {
            get { return _signalStrengthValues; }
            set
            {
                _signalStrengthValues = value;
                RaisePropertyChanged("SignalStrengthValues");
            }
        }

        /// <summary>
        /// Wireless network password property
        /// </summary>
        public string Passkey
        {
            get { return _passkey; }
            set
            {
                _passkey = value;
                RaisePropertyChanged("Passkey");
            }
        }

        /// <summary>
        /// Wireless network name property
        /// </summary>
        public string ESSIDCell
        {
            get { return _essidCell; }
            set
            {
                _essidCell = value;
                RaisePropertyChanged("ESSIDCell");
            }
        }

        /// <summary>
        /// Wireless networks collection
        /// </summary>
        public ObservableCollection<WirelessNetwork> AvailableNetworks
        {
            get { return availableWirelessNetworks; }
            set
            {
                availableWirelessNetworks = value;
                RaisePropertyChanged("AvailableNetworks");
            }
        }

        /// <summary>
        /// Selected wireless network
        /// </summary>
        public WirelessNetwork SelectedNetwork
        {
            get { return _selectedNetwork; }
            set
            {
                _selectedNetwork = value;
                RaisePropertyChanged("SelectedNetwork");
            }
        }

        /// <summary>
        /// Enable or disable Auto connect checkbutton
        /// </summary>
        public bool ConnectAuto
        {
            get { return _connectAuto; }
            set
            {
                _connectAuto = value;
                RaisePropertyChanged("ConnectAuto");
            }
        }

        /// <summary>
        /// Set isEssidEnabled property when one option is selected
        /// </summary>
        public bool IsEssidEnabled
        {
            get { return _isEssid; }
            set
            {
                _isEssid = value;
                if (value)
                {
                    // Switching to manual entry clears any earlier name and passkey; LoadInit sets
                    // this before reading the stored parameters, so those fields are then refilled
                    // from the reader.
                    Passkey = "";
                    ESSIDCell = "";
                }
                RaisePropertyChanged("IsEssidEnabled");
            }
        }

        /// <summary>
        /// Set isScanAndNetwork property when one option is selected
        /// </summary>
        public bool IsScanAndNetworkEnabled
        {
            get
            {
                return _isScanAndConnect;
            }

            set
            {
                _isScanAndConnect = value;
                // Passkey is cleared on every change of mode, and turning scan mode on starts a
                // fresh scan.
                Passkey = "";
                RaisePropertyChanged("IsScanAndNetworkEnabled");
                if (value)
                {
                    GetWirelessDevicesAction(null);
                }
            }
        }

        /// <summary>
        /// Error message display property
        /// </summary>
        public string ErrorMsg
        {
            get { return _errorMsg; }
            set
            {
                _errorMsg = value;
                // Any non-empty message other than the exact text "Adapter not found!" starts the
                // five-second clear timer; clearMsgTimer exists only after LoadInit has run with a
                // selected reader.
                if (_errorMsg != null && _errorMsg != "" && _errorMsg != "Adapter not found!")
                {
                    clearMsgTimer.Start();
                }
                RaisePropertyChanged("ErrorMsg");
            }
        }

        public string RefreshImage
        {
            get
            {
                return "/Assets/refresh.png";
            }
        }

        public ICommand GetDetailsCommand
        {
            // Each command is built on first read and cached in its backing property.
            get { return _getDetailsCommand ?? (_getDetailsCommand = new DelegateCommand(GetWirelessPropertiesAction)); }
        }

        public ICommand DisconnectCommand
        {
            get { return _disconnectCommand ?? (_disconnectCommand = new DelegateCommand(DisconnectAction)); }
        }

        public ICommand ConnectCommand
        {
            get { return _connectCommand ?? (_connectCommand = new DelegateCommand(ConnectAction)); }
        }

        public ICommand RefreshCommand
        {
            get { return _refreshCommand ?? (_refreshCommand = new DelegateCommand(RefreshAction)); }
        }
        public WirelessConfigViewModel()
        {

            // Starts idle, so DisableUI is true.
            IsBusy(false);
        }
        /// <summary>
        /// link up backend methods with the viewmodel commands
        /// </summary>
        public void LoadInit()
        {
            // With no selected reader nothing is set up, including the clear timer.
            if (Common.Globals.SelectedReader != null)
            {
                IsEssidEnabled = true;
                //clear message timer init
                clearMsgTimer = new DispatcherTimer();
                clearMsgTimer.Tick += ClearMsgTimer_Tick;
                // Five seconds, as TimeSpan(days, hours, minutes, seconds).
                clearMsgTimer.Interval = new TimeSpan(0, 0, 0, 5);
                // Stored parameters are read before the live status poll, on a background task so
                // the reader calls and the poll's one-second sleeps stay off the UI thread.
                Task.Factory.StartNew(() =>
                {
                    GetWirelessConfiguredParams();
                    GetConnectionStatus();
                });
            }
        }
        /// <summary>
        /// clearMsgTimer Tick method to clear the message after a time interval
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearMsgTimer_Tick(object sender, EventArgs e)
        {
            // Setting an empty message does not start the timer again, so each message gets one
            // tick.
            ErrorMsg = "";
            clearMsgTimer.Stop();


        }
        /// <summary>
        /// GetWirelessConfiguredParamsAction
        /// </summary>
        /// <param name="obj"></param>
        public void GetWirelessConfiguredParamsAction(object obj)
        {
            // The first task only marks the view busy; the reader call runs in its continuation.
            Task.Factory.StartNew(() => { IsBusy(true); }).ContinueWith(t =>
            {

                GetWirelessConfiguredParams();
            });

        }
        /// <summary>
        /// GetWirelessConfiguredParams
        /// </summary>
        private void GetWirelessConfiguredParams()
        {
            this.IsBusy(true);
            try
            {
                WirelessConfiguredParams wirelessConfiguredParams = Globals.SelectedReader.GetWirelessConfiguredParams();
                //wireless configured param
                if (wirelessConfiguredParams.Essid != null && wirelessConfiguredParams.Essid != "" && IsEssidEnabled)
                {
                    ESSIDCell = wirelessConfiguredParams.Essid;
                }
                Passkey = wirelessConfiguredParams.PassKey;
                ConnectAuto = wirelessConfiguredParams.Autoconnect;
            }
            catch (Exception)
            {
            }
            // Reached after success and after a swallowed failure alike, so the view is re-enabled
            // in both cases.
            this.IsBusy(false);
        }

        /// <summary>
        /// GetWirelessPropertiesAction
        /// </summary>
        /// <param name="obj"></param>
        public void GetWirelessPropertiesAction(object obj)
        {
            // No busy marking happens here first; GetConnectionStatus sets the busy state itself.
            Task.Factory.StartNew(() =>
            {
                GetConnectionStatus();
            });

            //connection status and signal strength
        }
        private void GetConnectionStatus()
        {
            try
            {

                // Both flags start true so the loop runs at least once.
                getStatus = true;
                getIpStatus = true;
                this.IsBusy(true);
                // Polls until both the status flag and the IP flag are cleared. Each wait lasts
                // one second, and the counters are not reset here. With leftover counts, a link in
                // a pending state, or "Completed" without an address, ends the poll at once.
                while (getStatus || getIpStatus)
                {
                    // Set again on each poll, which also restarts the clear timer.
                    ErrorMsg = "Getting Wifi network status...";
                    WireLessProperties wireLessProperties = Globals.SelectedReader.GetWireLessProperties();
                    if (wireLessProperties.Essid != null && wireLessProperties.Essid != "")
                    {
                        ESSID = wireLessProperties.Essid;
                    }
                    else
                    {
                        ESSID = "";
                    }
                    if (wireLessProperties.IPAddress != null && wireLessProperties.IPAddress != "")
                    {
                        IPAddress = wireLessProperties.IPAddress;
                        _isValidIP = true;
                    }
                    else
                    {
                        _isValidIP = false;
                        IPAddress = "";
                    }
                    // Disconnected is compared case-insensitively and ends the poll at once with
                    // 0% strength; the other states are compared exactly.
                    if (wireLessProperties.Connectionstatus.ToLower() == "disconnected")
                    {
                        SignalStrength = "0%";
                        ConnectionStatus = wireLessProperties.Connectionstatus;
                        ErrorMsg = "";
                        this.IsBusy(false);
                        return;
                    }
                    SignalStrength = wireLessProperties.SignalStrength;
                    ConnectionStatus = wireLessProperties.Connectionstatus;
                    // Any state other than "Completed" (such as Scanning, Associating, Associated,
                    // a handshake, Failed or Inactive) is transitional or failed. The poll retries
                    // once a second, up to 18 times, and then stops waiting.
                    if (wireLessProperties.Connectionstatus != "Completed")
                    {

                        // Example: a link stuck at Associating after Connect reset _counter to 0
                        // sleeps on polls 1 through 18, then the 19th poll finds _counter at 18
                        // and clears both flags.
                        if (_counter < 18)
                        {
                            ++_counter;
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            getStatus = false;
                            getIpStatus = false;
                        }

                    }
                    // Completed with an address ends the poll; Completed without one keeps waiting
                    // for the address.
                    if (wireLessProperties.Connectionstatus == "Completed" && _isValidIP)
                    {
                        getIpStatus = false;
                        getStatus = false;

                    }
                    else if (wireLessProperties.Connectionstatus == "Completed" && !_isValidIP)
                    {

                        // Up to 15 one-second waits for an address after Completed, counted apart
                        // from the status counter.
                        if (_iRefreshCount < 15)
                        {
                            ++_iRefreshCount;
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            getStatus = false;
                            getIpStatus = false;
                        }

                    }
                }
                // Reached when the loop ends normally; the Disconnected branch clears the message
                // itself before returning.
                ErrorMsg = "";
            }
            catch
            {
                // Any failure while polling blanks every displayed field instead of leaving older
                // values on screen.
                SignalStrength = "";
                ConnectionStatus = "";
                ErrorMsg = "";
                ESSID = "";
                IPAddress = "";
            }
            this.IsBusy(false);
        }

        /// <summary>
        /// DisconnectAction
        /// </summary>
        /// <param name="obj"></param>
        public void DisconnectAction(object obj)
        {
            // Exact match on the last polled status; the reader is not called when the view
            // already shows a disconnect.
            if (ConnectionStatus == "Disconnected")
            {
                return;
            }
            Task.Factory.StartNew(() => { IsBusy(true); }).ContinueWith(t =>
            {

                Disconnect();
            });
        }

        private void Disconnect()
        {
            try
            {
                Globals.SelectedReader.DisconnectWireless();
                // Polls afterwards so the view shows the new state; a Disconnected report ends the
                // poll on its first pass.
                GetConnectionStatus();
            }
            catch
            {
                // The message box is shown through the view model's Dispatcher because this code
                // runs on a background task.
                base.Dispatcher.Invoke(new System.Action(() =>
                {
                    MessageBoxEx.Show("Failed to disconnect from wireless Network!");
                }));
            }
            IsBusy(false);

        }

        private void IsBusy(bool isBusy)
        {
            // DisableUI holds the opposite of isBusy, so being busy makes it false.
            DisableUI = !isBusy;
            RaisePropertyChanged("DisableUI");
        }
        /// <summary>
        /// ConnectAction
        /// </summary>
        /// <param name="obj"></param>
        public void ConnectAction(object obj)
        {
            Task.Factory.StartNew(() => { IsBusy(true); }).ContinueWith(t =>
            {

                Connect();
            });
        }

        private void Connect()
        {
            // Re-raises change notifications for the validated fields so bound views re-query the
            // indexer and show errors; whether the connect goes ahead is decided by the checks
            // below.
            IsValid();
            if (IsScanAndNetworkEnabled)
            {
                // Scan mode needs a passkey and a picked network, and manual mode needs a passkey
                // and a typed name; if either is missing the method clears busy and returns
                // without calling the reader.
                if (String.IsNullOrEmpty(Passkey) || SelectedNetwork == null)
                {
                    IsBusy(false);
                    return;
                }
            }
            if (!IsScanAndNetworkEnabled)
            {
                if (String.IsNullOrEmpty(Passkey) || String.IsNullOrEmpty(ESSIDCell))
                {
                    IsBusy(false);
                    return;
                }
            }
            WirelessConfiguredParams wirelessConfiguredParams = new WirelessConfiguredParams();
            if (IsScanAndNetworkEnabled)
            {
                // Value holds the bare ESSID, without the signal text shown in NetworkName.
                wirelessConfiguredParams.Essid = SelectedNetwork.Value;
            }
            else
            {
                wirelessConfiguredParams.Essid = ESSIDCell;
            }
            wirelessConfiguredParams.PassKey = Passkey;
            wirelessConfiguredParams.Autoconnect = ConnectAuto;

            try
            {
                Globals.SelectedReader.ConnectWireless(wirelessConfiguredParams);
                // The counters are reset only here, which gives the following poll its full 18
                // status retries and 15 address retries.
                _counter = 0;
                _iRefreshCount = 0;
                // A three-second pause before the first status poll.
                Thread.Sleep(3000);
                GetConnectionStatus();
            }
            catch
            {
                base.Dispatcher.Invoke(new System.Action(() =>
                {
                    MessageBoxEx.Show("Failed to connect to wireless Network!");
                }));
            }
            IsBusy(false);
        }

        /// <summary>
        /// GetWirelessDevicesAction
        /// </summary>
        /// <param name="obj"></param>
        public void GetWirelessDevicesAction(object obj)
        {
            Task.Factory.StartNew(() => { IsBusy(true); }).ContinueWith(t =>
            {
                GetWirelessDevices();
            });
        }
        /// <summary>
        /// GetWirelessDevices
        /// </summary>
        private void GetWirelessDevices()
        {
            WireLessDevice wireLessDevice = null;
            // Held across the reader call and the parsing, so overlapping scans run one after
            // another and do not interleave additions to AvailableNetworks.
            lock (balanceLock)
            {
                try
                {

                    wireLessDevice = Globals.SelectedReader.GetWirelessDevices();
                    try
                    {
                        //Extract the information from the wireless devices
                        if (wireLessDevice.Essid != null && wireLessDevice.Essid.Length > 0)
                        {
                            // Example: an Essid text "x:ESSID=>NetA ESSID=>NetB" splits on the
                            // first separator into a prefix and "NetA ESSID=>NetB", and the second
                            // split of that gives NetA and NetB; signal strengths are parsed the
                            // same way.
                            string[] stringSeparators = new string[] { ":ESSID=>" };
                            string[] stringSeparators1 = new string[] { " ESSID=>" };
                            string[] result = wireLessDevice.Essid.Split(stringSeparators, StringSplitOptions.None);
                            // Only the part after the first separator is used; a text without that
                            // separator throws here and lands in the inner catch.
                            EssidNetworkValues = result[1].Split(stringSeparators1, StringSplitOptions.None);

                            string[] stringSeparators2 = new string[] { ":SignalStrength=>" };
                            string[] stringSeparators3 = new string[] { " SignalStrength=>" };
                            string[] result1 = wireLessDevice.SignalStrength.Split(stringSeparators2, StringSplitOptions.None);
                            SignalStrengthValues = result1[1].Split(stringSeparators3, StringSplitOptions.None);
                            // A new collection is assigned, raising the change, before items are
                            // added, so the previous scan's list is replaced.
                            AvailableNetworks = new ObservableCollection<WirelessNetwork>();
                            int j = 0;
                            foreach (string str in EssidNetworkValues)
                            {
                                WirelessNetwork wirelessNetwork = new WirelessNetwork();
                                // Strengths are paired with names by position, so a name NetA with
                                // strength 70 shows as "NetA (70%)".
                                wirelessNetwork.NetworkName = str + " (" + SignalStrengthValues[j++] + "%)";
                                wirelessNetwork.Value = str;
                                // Additions go through the UI dispatcher because changes to this
                                // collection update bound controls.
                                Globals.UIDispatcher.Invoke((Action)(() => { AvailableNetworks.Add(wirelessNetwork); }));
                            }
                            if (AvailableNetworks.Count > 0)
                            {
                                ErrorMsg = "";
                                // The first network found becomes the selection, so Connect has a
                                // target even when the user picks nothing.
                                SelectedNetwork = AvailableNetworks[0];
                            }
                        }
                        else
                        {
                            // An empty ESSID report is shown as having no adapter.
                            ErrorMsg = "No wireless adaptor found!";
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                catch
                {
                    // A failed device query is reported as no adapter too; a parsing failure in
                    // the inner catch leaves the message and any partly filled list as they are.
                    ErrorMsg = "No wireless adaptor found!";
                }
            }
            this.IsBusy(false);
        }

        /// <summary>
        /// RefreshAction
        /// </summary>
        /// <param name="obj"></param>
        public void RefreshAction(object obj)
        {
            GetWirelessDevicesAction(null);
        }

        #region IDataErrorInfo Members


        /// <summary>
        /// WPF queries this indexer for each bound property that has validation enabled; an empty
        /// string means the value is valid.
        /// </summary>
        public string this[string columnName]
        {

            get
            {

                return this.OnValidate(columnName);


            }

        }



        string[] ValidateProperties = { "Passkey", "ESSIDCell" };    // columns for validation




        private string OnValidate(string columnName)
        {
            string error = string.Empty;

            // A missing passkey is flagged only once a manual name is present, while an empty name
            // is flagged for ESSIDCell on every query.
            if (!String.IsNullOrEmpty(ESSIDCell) && (columnName == "Passkey" && String.IsNullOrEmpty(Passkey)))
            {
                error = "Invalid Passkey!";
            }
            if ((columnName == "ESSIDCell" && String.IsNullOrEmpty(ESSIDCell)))
            {
                error = "Invalid ESSID!";
            }

            // Error becomes "Error" when this column fails and null when it passes, so it reflects
            // the column validated most recently.
            if (error != null)
            {
                if (error == "" || error == null)
                {
                    this.Error = null;
                }
                else
                {
                    this.Error = "Error";
                }

            }

            return error;
        }

        private string error;

        public string Error
        {
            get { return error; }
            set
            {
                // The change is raised only when the value actually differs.
                if (error != value)
                {
                    error = value;
                    RaisePropertyChanged("Error");
                }
            }
        }






        /// <summary>
        /// Returns false at the first property whose notification leaves Error non-null; Error
        /// changes only if a binding re-queries the indexer in response.
        /// </summary>
        public bool IsValid()
        {


            foreach (string propertyName in ValidateProperties)
            {
                RaisePropertyChanged(propertyName);
                if (Error != null) return false;
            }

            return true;
        }
        #endregion
    }

    /// <summary>
    /// One scan result: NetworkName is the display text with signal strength, and Value is the bare
    /// ESSID sent to the reader.
    /// </summary>
    public class WirelessNetwork
    {
        public string NetworkName { get; set; }
        public string Value { get; set; }
    }
}
