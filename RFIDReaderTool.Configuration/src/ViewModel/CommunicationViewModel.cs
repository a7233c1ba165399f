/*
 * Mirrors a reader's Ethernet and Bluetooth network settings into bindable properties and pushes
 * edits back through Globals.SelectedReader. LoadInit and the IPVVersionSelected setter fill the
 * Ethernet fields through GetEthernetNetworkInterfaceSettingsAction. Expanding the Bluetooth
 * section fills the Bluetooth fields through GetBlueToothSettingsAction, and each load first
 * stores the device object that later comparisons use. After that, every tracked setter reruns
 * IsETHChkChanged or IsBTChkChanged, and their two flags feed ChkChange, switch on Bluetooth
 * validation and decide what SetNetworkConfig sends once IsValid passes. Toggling DHCPIPV4Switch
 * is the only edit sent to the device at once, through SetDFCPInfo, and IsBusy brackets the device
 * work, which runs on pool tasks.
 */
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using rfid.api;
using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using RFIDReaderTool.Controls;
using RFIDReaderTool.Common;
using System.Windows.Input;

namespace RFIDReaderTool.Configuration.ViewModel
{
    /// <summary>
    /// View model for the communication settings page. It loads Ethernet and Bluetooth settings
    /// from Globals.SelectedReader and tracks which fields differ from the device copy. It
    /// validates through IDataErrorInfo and writes back only the groups that changed.
    /// </summary>
    public class CommunicationViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// True only while LoadInit's task is loading. During that time both change checks report
        /// no change and the DHCPIPV4Switch setter sends nothing to the device. The DHCPIPV4Switch
        /// setter also clears it on any write.
        /// </summary>
        bool isPageLoad = false;
        /// <summary>
        /// Backing field for BTIsExpanded. The stored value only mirrors the view; the reload
        /// happens in the setter.
        /// </summary>
        bool btIsExpanded = false;

        /// <summary>
        /// Cleared at the start of GetEthernetNetworkInterfaceSettingsAction and set again after
        /// all fields are loaded. The DHCPIPV4Switch setter only sends DHCP to the device while it
        /// is true.
        /// </summary>
        bool callDHCPSet = true;

        #region Validation

        /// <summary>
        /// Backing field for Error. It is null when the column validated last passed and holds the
        /// text "Error" when it failed.
        /// </summary>
        string _error;
        /// <summary>
        /// Each name is raised as a change notification and also matched as a column in OnValidate,
        /// so spelling, including "Geteway", must match the property names exactly. Array order
        /// decides which failing field IsValid reports first.
        /// </summary>
        string[] ValidateProperties = new string[] { "IPv4EthernetAddress", "IPv4EthernetSubnetMaskAddress", "IPv4EthernetDNSServer", "IPv4EthernetGeteway", "IPv6EthernetAddress", "IPv6PrefixLength", "IPv6Geteway", "IPv6EthernetDNSServer", "IPv4BluetoothPassKey", "IPv4BluetoothDHCPStartAddress", "IPv4BluetoothDHCPEndAddress" };

        /// <summary>
        /// Written only by IsETHChkChanged. ChkChange reads it, and SetNetworkConfig reads it to
        /// decide whether to log in and send the Ethernet settings.
        /// </summary>
        bool _ChkETHChange = false;
        /// <summary>
        /// Written only by IsBTChkChanged. Besides feeding ChkChange and SetNetworkConfig, it gates
        /// the Bluetooth rules in OnValidate, so Bluetooth fields are checked only once one of them
        /// differs from the device copy.
        /// </summary>
        bool _CheckBTChange = false;

        #endregion

        #region Ethernet Network local Variable

        /// <summary>
        /// IPv4 DHCP switch as an int: 0 means DHCP on and 1 means DHCP off, as mapped from
        /// isDHCPEnabled during loading.
        /// </summary>
        int _dHCPIPV4Switch = 0;
        /// <summary>
        /// The start value 3 is not 0, so until the user picks a version OnValidate runs the IPv6
        /// rules and SetNetworkConfig labels the data "IPV6".
        /// </summary>
        int _iPVVersionSelected = 3;
        /// <summary>
        /// Editable IPv4 values bound to the view. Their setters compare them to
        /// ethernetNetworkInfo and validate them.
        /// </summary>
        string _iPv4EthernetAddress;
        string _iPv4EthernetSubnetMaskAddress;
        string _iPv4EthernetGeteway;
        string _iPv4EthernetDNSServer;
        string _iPv4EthernetDomainSearch;
        string _iPv4EthernetMacAddress;

        /// <summary>
        /// Hold the device values from the last Ethernet load. They are written next to each setter
        /// call in GetEthernetNetworkInterfaceSettingsAction, and change detection reads
        /// ethernetNetworkInfo instead.
        /// </summary>
        string _iPv4EthernetAddressCurrent;
        string _iPv4EthernetSubnetMaskAddressCurrent;
        string _iPv4EthernetGetewayCurrent;
        string _iPv4EthernetDNSServerCurrent;

        /// <summary>
        /// Editable IPv6 values. The MAC field is filled from the same MACAddress as the IPv4 MAC.
        /// </summary>
        string _iPv6EthernetAddress;
        string _iPv6PrefixLength;
        string _iPv6Geteway;
        string _iPv6EthernetDNSServer;
        string _iPv6EthernetMacAddress;

        /// <summary>
        /// Device IPv6 values from the last load, written alongside the setters, like the IPv4
        /// copies.
        /// </summary>
        string _iPv6EthernetAddressCurrent;
        string _iPv6PrefixLengthCurrent;
        string _iPv6GetewayCurrent;
        string _iPv6EthernetDNSServerCurrent;

        ICommand _dHCPIPV6SwitchCommand { get; set; }
        /// <summary>
        /// Backing store for DHCPIPV6Switch with the same mapping: 0 is on and 1 is off.
        /// </summary>
        int _dHCPIPV6Switch { get; set; }
        /// <summary>
        /// Incremented once per load branch in GetEthernetNetworkInterfaceSettingsAction and never
        /// reset. Only the test counterForUserClicks &gt; 0 in DHCPIPV6Switch reads it.
        /// </summary>
        int counterForUserClicks = 0;
        #endregion

        #region WIFI Network local Variable

        ICommand _wifiIPVCommand { get; set; }

        /// <summary>
        /// Wi-Fi values are display-only. Their setters raise PropertyChanged but do no change
        /// tracking or validation, and GetWifiSettingsAction fills them.
        /// </summary>
        string _iPv4WifiAddress;
        string _iPv4WiFiSubnetMask;
        string _iPv4WifiGeteway;
        string _iPv4WiFiDNSServer;
        string _iPv4WiFiMacAddress;

        #endregion

        #region Bluetooth Network local Variable

        ICommand _bluetoothIPVCommand { get; set; }

        /// <summary>
        /// Address, subnet and MAC are display values from the interface read. IsBTChkChanged does
        /// not compare them and SetNetworkConfig does not send them.
        /// </summary>
        string _iPv4BluetoothAddress;
        string _iPv4BluetoothSubnetMask;
        string _iPv4BluetoothMacAddress;
        /// <summary>
        /// 0 means discoverable and 1 means not, mapped from blueToothInfo.isDiscoverable. Pairable
        /// below uses the same mapping.
        /// </summary>
        int _iPv4BluetoothDiscoverable;
        int _iPv4BluetoothPairable;
        bool _iPv4BluetoothUsePasskey;
        string _iPv4BluetoothPassKey;
        string _iPv4BluetoothDHCPStartAddress;
        string _iPv4BluetoothDHCPEndAddress;

        /// <summary>
        /// Filled by GetBlueToothSettingsAction. Change detection compares against blueToothInfo,
        /// not against these fields.
        /// </summary>
        int _iPv4BluetoothDiscoverableCurrent;
        int _iPv4BluetoothPairableCurrent;
        string _iPv4BluetoothDHCPStartAddressCurrent;
        string _iPv4BluetoothDHCPEndAddressCurrent;
        bool _iPv4BluetoothUsePasskeyCurrent;
        string _iPv4BluetoothPassKeyCurrent;

        /// <summary>
        /// isEnableBluetooth returns true when any one of these six flags is set.
        /// </summary>
        bool enableSendBluetoothCase1 = false;
        bool enableSendBluetoothCase2 = false;
        bool enableSendBluetoothCase3 = false;
        bool enableSendBluetoothCase4 = false;
        bool enableSendBluetoothCase5 = false;
        bool enableSendBluetoothCase6 = false;
        #endregion

        

        /// <summary>
        /// Rebuilt from the current fields on every SetNetworkConfig call. SetNetworkInterface and
        /// SetBTConfig send these objects, so they must be built before either send runs.
        /// </summary>
        NetworkInfo updatedEthernetInfo;
        BluetoothInfo updatedBluetoothInfo;

        /// <summary>
        /// Device Ethernet copy from the last load and the baseline for IsETHChkChanged. While it
        /// is null, no Ethernet change is ever reported.
        /// </summary>
        NetworkInfo ethernetNetworkInfo;
        /// <summary>
        /// Interface-level Bluetooth read. It is used only to fill the Bluetooth address, subnet
        /// and MAC display fields.
        /// </summary>
        NetworkInfo bluetoothNetworkInfo;
        /// <summary>
        /// Device Bluetooth settings and the baseline for IsBTChkChanged. While it is null, no
        /// Bluetooth change is reported and the Bluetooth rules in OnValidate stay off.
        /// </summary>
        BluetoothInfo blueToothInfo;
        /// <summary>
        /// Wi-Fi interface read, stored by GetWifiSettingsAction.
        /// </summary>
        NetworkInfo wifiNetworkInfo;

        /// <summary>
        /// Starts with DisableUI true, the idle state. No device data is read here; LoadInit or the
        /// Bluetooth expander must run first.
        /// </summary>
        public CommunicationViewModel()
        {
            // IsBusy(false) both sets DisableUI and raises its change notification, which a plain
            // field initializer could not do.
            IsBusy(false);
        }

        private string message;

        /// <summary>
        /// Status line for the DHCP flow. SetDFCPInfo sets it and DispatcherTimer_Tick clears it.
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
                // Raised on every set, even when the text is unchanged.
                RaisePropertyChanged("Message");
            }
        }

        /// <summary>
        /// Created with the view model. LoadInit gives it its interval and Tick handler, and
        /// SetDFCPInfo starts it after a failed DHCP change.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Acts as a one-shot: it clears the status text and stops the timer, so each Start causes
        /// a single clear.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            Message = "";
            dispatcherTimer.Stop();
        }

        /// <summary>
        /// Loads Ethernet settings off the UI thread. isPageLoad stops the setters used for loading
        /// from marking fields as changed. Load errors are reported by GetEthernetNetworkInterfaceSettingsAction.
        /// </summary>
        public void LoadInit()
        {
            // The whole load runs inside one pool task, so the device read and every setter it
            // triggers run off the UI thread. The empty catch lets the busy reset and flag reset
            // below run even if the load throws past its own handler.
            Task.Factory.StartNew(() =>
            {
                // Set before the load so the setters called while loading do not mark fields as
                // changed against a half-filled form.
                this.isPageLoad = true;
                IsBusy(true);
                try
                {
                    GetEthernetNetworkInterfaceSettingsAction();
                }
                catch (Exception)
                {
                }
                // GetEthernetNetworkInterfaceSettingsAction already calls IsBusy(false). This
                // second call covers the case where an exception escapes it.
                IsBusy(false);
                // Cleared only after loading, so from here on every setter compares its field with
                // ethernetNetworkInfo.
                isPageLoad = false;
                // Subscribes again on every call. The handler only clears Message and stops the
                // timer, so duplicate handlers do no harm. Once started by SetDFCPInfo, the timer
                // clears the status message after 10 seconds.
                dispatcherTimer.Tick += DispatcherTimer_Tick;
                dispatcherTimer.Interval = new TimeSpan(0, 0, 10);
                
            });
        }

        /// <summary>
        /// Bound to the Bluetooth expander. Setting it true is what triggers the Bluetooth read.
        /// </summary>
        public bool BTIsExpanded
        {
            get
            {
                return btIsExpanded;
            }
            set
            {
                btIsExpanded = value;
                // Each expand reloads Bluetooth settings from the device. Collapsing loads
                // nothing.
                if (btIsExpanded)
                {
                    // The first task only switches to busy. The continuation then does the device
                    // read on a pool thread, so the expander's setter returns at once.
                    Task.Factory.StartNew(() =>
                    {
                        IsBusy(true);
                    }).ContinueWith(t =>
                    {
                        // On success GetBlueToothSettingsAction clears the busy state itself. On
                        // failure the catch below clears it, because that method has no handler of
                        // its own.
                        try
                        {
                            GetBlueToothSettingsAction();
                        }
                        catch (Exception)
                        {
                            IsBusy(false);
                            // The continuation runs on a pool thread, so the error box is shown
                            // through the dispatcher.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                RFIDReaderTool.Controls.MessageBoxEx.Show("Failed to read Bluetooth settings!", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                            }));
                        }
                    });
                }
                // Raised after the reload task is queued, whether it succeeds or not.
                RaisePropertyChanged("BTIsExpanded");
            }
        }

        /// <summary>
        /// IDataErrorInfo indexer. A bound view reads it once per property and shows the returned
        /// text as that field's error. An empty string means the field is valid.
        /// </summary>
        public string this[string columnName]

        {

            get
            {

                // Every read also updates Error as a side effect of OnValidate.
                return OnValidate(columnName);

            }
        }

        /// <summary>
        /// Returns the error text for one column. A column that has no rule, or that belongs to the
        /// inactive address family, gets an empty string.
        /// </summary>
        private string OnValidate(string columnName)
        {
            // Later checks in the same column can overwrite this value, so the message from the
            // last failing check wins.
            string error = string.Empty;


            // Case 0 runs the IPv4 checks. Every other value, including the initial 3, runs the
            // IPv6 checks, so only one address family is validated at a time.
            switch (IPVVersionSelected)
            {
                case 0: //IPv4
                    if (columnName == "IPv4EthernetAddress")
                    {
                        if (string.IsNullOrEmpty(IPv4EthernetAddress) || string.IsNullOrWhiteSpace(IPv4EthernetAddress))
                        {
                            error = "IPv4 ethernet address can not be empty";
                        }

                        IPAddress address;
                        if (IPv4EthernetAddress == "0.0.0.0" || !IPAddress.TryParse(IPv4EthernetAddress, out address))
                        {
                            error = "Invalid IPV4 address";
                        }
                    }
                    if (columnName == "IPv4EthernetSubnetMaskAddress")
                    {
                        if (string.IsNullOrEmpty(IPv4EthernetSubnetMaskAddress) || string.IsNullOrWhiteSpace(IPv4EthernetSubnetMaskAddress))
                        {
                            error = "IPv4 ethernet subnetmask address can not be empty";
                        }

                        IPAddress address;
                        if (IPv4EthernetSubnetMaskAddress == "0.0.0.0" || !IPAddress.TryParse(IPv4EthernetSubnetMaskAddress, out address))
                        {
                            error = "Invalid IPv4 ethernet subnetmask address";
                        }
                    }

                    if (columnName == "IPv4EthernetDNSServer")
                    {
                        IPAddress address;
                        if (IPv4EthernetDNSServer != "0.0.0.0" && !string.IsNullOrEmpty(IPv4EthernetDNSServer) && !IPAddress.TryParse(IPv4EthernetDNSServer, out address))
                        {
                            error = "Invalid IPv4 Ethernet DNS Server";
                        }
                    }

                    if (columnName == "IPv4EthernetGeteway")
                    {
                        IPAddress address;
                        // The gateway uses the same optional rule as DNS.
                        if (IPv4EthernetGeteway != "0.0.0.0" && !string.IsNullOrEmpty(IPv4EthernetGeteway) && !IPAddress.TryParse(IPv4EthernetGeteway, out address))
                        {
                            error = "Invalid IPv4 Ethernet Geteway";
                        }
                    }

                    break;
                default: //IPv6
                    // Runs for every IPVVersionSelected value other than 0.
                    if (columnName == "IPv6EthernetAddress")
                    {
                        if (string.IsNullOrEmpty(IPv6EthernetAddress) || string.IsNullOrWhiteSpace(IPv6EthernetAddress))
                        {
                            error = "IPv6 ethernet address can not be empty";
                        }

                        IPAddress address;
                        if (!IPAddress.TryParse(IPv6EthernetAddress, out address))
                        {
                            error = "Invalid IPV6 address";
                        }
                    }
                    if (columnName == "IPv6PrefixLength")
                    {
                        // Only emptiness is tested; the text is not parsed as a number here.
                        if (string.IsNullOrEmpty(IPv6PrefixLength) || string.IsNullOrWhiteSpace(IPv6PrefixLength))
                        {
                            error = "IPv6PrefixLength can not be empty";
                        }
                    }
                    if (columnName == "IPv6Geteway")
                    {
                        IPAddress address;
                        if (IPv6Geteway != "0.0.0.0" && !string.IsNullOrEmpty(IPv6Geteway) && !IPAddress.TryParse(IPv6Geteway, out address))
                        {
                            error = "Invalid IPv6Geteway";
                        }
                    }

                    if (columnName == "IPv6EthernetDNSServer")
                    {

                        IPAddress address;
                        if (IPv6EthernetDNSServer != "0.0.0.0" && !string.IsNullOrEmpty(IPv6EthernetDNSServer) && !IPAddress.TryParse(IPv6EthernetDNSServer, out address))
                        {
                            error = "Invalid IPv6EthernetDNSServer";
                        }
                    }

                    break;
            }

            //Bluetooth Changes

            if (_CheckBTChange)
            {
                // The passkey may be empty while passkeys are turned off.
                if (columnName == "IPv4BluetoothPassKey" && IPv4BluetoothUsePasskey==true)
                {
                    if (string.IsNullOrEmpty(IPv4BluetoothPassKey) || string.IsNullOrWhiteSpace(IPv4BluetoothPassKey))
                    {
                        error = "IPv4 Bluetooth PassKey can not be empty";
                    }
                }
                // The DHCP start and end addresses are required whenever Bluetooth has changes:
                // empty or null text fails, unlike the optional DNS and gateway.
                if (columnName == "IPv4BluetoothDHCPStartAddress")
                {
                    IPAddress address;
                    // TryParse fails on null, so a start address that was never loaded is an error
                    // whenever this block runs.
                    if (!IPAddress.TryParse(IPv4BluetoothDHCPStartAddress, out address))
                    {
                        error = "Invalid Bluetooth DHCP start address";
                    }
                }

                if (columnName == "IPv4BluetoothDHCPEndAddress")
                {
                    IPAddress address;
                    if (!IPAddress.TryParse(IPv4BluetoothDHCPEndAddress, out address))
                    {
                        error = "Invalid Bluetooth DHCP end address";
                    }
                }
            }

            // Error reflects only the column validated last, not the whole form. A valid field
            // clears it even if another field is still invalid.
            if (error == null || error == "")
            {
                // Null rather than an empty string, so the Error != null test in IsValid means a
                // failure.
                Error = null;
            }
            else
            {
                // A fixed marker. The real message is only in the return value.
                Error = "Error";
            }

            // The indexer returns this text to the view.
            return error;
        }

         

        /// <summary>
        /// Set only by OnValidate. IsValid reads it right after raising PropertyChanged for each
        /// validated name.
        /// </summary>
        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                // Raised only on a real change, so a run of valid columns does not flood the view
                // with notifications.
                if (_error != value)
                {
                    _error = value;
                    RaisePropertyChanged("Error");
                }
            }
        }

        /// <summary>
        /// Validates the listed properties in array order and stops at the first failure. This
        /// relies on the bound view re-reading the IDataErrorInfo indexer as soon as
        /// PropertyChanged is raised, which runs OnValidate and sets Error. With no bound view,
        /// Error keeps whatever value the last setter left.
        /// </summary>
        public bool IsValid()
        {
            // OnValidate checks only the active IP family, so names from the other family always
            // pass. The Bluetooth names pass unless _CheckBTChange is set.
            foreach (string property in ValidateProperties)
            {
                RaisePropertyChanged(property);
                if (Error != null)
                {
                    return false;
                }
            }
            return true;
        }



        #region Update Checked changes

        /// <summary>
        /// Read-only. Both change checks raise its notification, so a binding such as a save
        /// button's enabled state follows edits without a setter.
        /// </summary>
        public bool ChkChange
        {
            get
            {
                if (_ChkETHChange || _CheckBTChange)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Recomputes the whole Ethernet comparison against ethernetNetworkInfo on every call, so
        /// the flag is correct after whichever setter ran last. Until ethernetNetworkInfo is
        /// loaded, the flag stays false. While isPageLoad is true, the flag is
        /// forced to false.
        /// </summary>
        void IsETHChkChanged()
        {
            // Starts false and is set by any mismatch below, so one differing field is enough to
            // mark Ethernet as changed.
            bool Ischecked = false;
            if (!isPageLoad && ethernetNetworkInfo != null)
            {
                #region Ethernet Changes
                // Switch values are inverted booleans: 0 means DHCP on and 1 means off. For
                // example, isDHCPEnabled true maps to 0, so a switch at 1 counts as a change.
                if (DHCPIPV4Switch != (ethernetNetworkInfo.isDHCPEnabled ? 0 : 1)) { Ischecked = true; }
                if (_iPv4EthernetAddress != ethernetNetworkInfo.IPAddress) { Ischecked = true; }
                // A null field counts as unchanged, not as cleared. The IPv4 address above is
                // compared even when null.
                if (_iPv4EthernetSubnetMaskAddress != null)
                {
                    if (_iPv4EthernetSubnetMaskAddress != ethernetNetworkInfo.SubnetMask) { Ischecked = true; }
                }
                if (_iPv4EthernetGeteway != null)
                {
                    if (_iPv4EthernetGeteway != ethernetNetworkInfo.Gateway) { Ischecked = true; }
                }
                if (_iPv4EthernetDNSServer != null)
                {
                    if (_iPv4EthernetDNSServer != ethernetNetworkInfo.DNSServer) { Ischecked = true; }
                }
                if (_iPv4EthernetMacAddress != null)
                {
                    if (_iPv4EthernetMacAddress != ethernetNetworkInfo.MACAddress) { Ischecked = true; }
                }
                if (_iPv4EthernetDomainSearch != null)
                {
                    if (_iPv4EthernetDomainSearch != ethernetNetworkInfo.DomainName) { Ischecked = true; }
                }
                // The IPv6 switch is checked like the IPv4 one: a switch at 1 with isDHCPv6Enabled
                // true counts as a change.
                if (_dHCPIPV6Switch != (ethernetNetworkInfo.isDHCPv6Enabled ? 0 : 1)) { Ischecked = true; }
                if (_iPv6EthernetAddress != null)
                {
                    if (_iPv6EthernetAddress != ethernetNetworkInfo.IPV6Address) { Ischecked = true; }
                }
                if (_iPv6PrefixLength != null)
                {
                    if (_iPv6PrefixLength != ethernetNetworkInfo.IPV6Suffix) { Ischecked = true; }
                }
                if (_iPv6Geteway != null)
                {
                    if (_iPv6Geteway != ethernetNetworkInfo.IPV6GateWay) { Ischecked = true; }
                }
                if (_iPv6EthernetDNSServer != null)
                {
                    if (_iPv6EthernetDNSServer != ethernetNetworkInfo.IPV6DNS) { Ischecked = true; }
                }
                if (_iPv6EthernetMacAddress != null)
                {
                    // The IPv6 MAC is compared against the same MACAddress as the IPv4 MAC.
                    if (_iPv6EthernetMacAddress != ethernetNetworkInfo.MACAddress) { Ischecked = true; }
                }
                #endregion
            }
            
            // Replaced on every call rather than OR-ed in, so putting a field back to its device
            // value clears the flag again.
            _ChkETHChange = Ischecked;
            // ChkChange has no backing field, so this notification makes the view re-read it.
            RaisePropertyChanged("ChkChange");
        }

        /// <summary>
        /// Same scheme for Bluetooth, compared against blueToothInfo. Until blueToothInfo is
        /// loaded, the flag stays false. 0 means discoverable or pairable.
        /// </summary>
        void IsBTChkChanged()
        {
            // Checks the Bluetooth fields the same way as IsETHChkChanged, with the same
            // reset-per-call behavior.
            bool Ischecked = false;
            if (!isPageLoad && blueToothInfo != null)
            {
                #region Bluetooth Changes
                if (_iPv4BluetoothDiscoverable != (blueToothInfo.isDiscoverable ? 0 : 1)) { Ischecked = true; }
                if (_iPv4BluetoothPairable != (blueToothInfo.isPairable ? 0 : 1)) { Ischecked = true; }
                // The passkey flag is compared as a bool with no null guard, unlike the string
                // fields below.
                if (_iPv4BluetoothUsePasskey != blueToothInfo.isPasskeyenabled) { Ischecked = true; }
                if (_iPv4BluetoothPassKey != null)
                {
                    // The passkey text counts even while passkeys are off, so editing a hidden
                    // passkey still marks Bluetooth as changed.
                    if (_iPv4BluetoothPassKey != blueToothInfo.passKey) { Ischecked = true; }
                }
                
                if (_iPv4BluetoothDHCPStartAddress != null)
                {
                    if (_iPv4BluetoothDHCPStartAddress != blueToothInfo.startIP) { Ischecked = true; }
                }
                if (_iPv4BluetoothDHCPEndAddress != null)
                {
                    if (_iPv4BluetoothDHCPEndAddress != blueToothInfo.endIP) { Ischecked = true; }
                }
                #endregion
            }
            // Also switches the Bluetooth rules in OnValidate on or off, so revalidating after
            // this call can produce new errors.
            _CheckBTChange = Ischecked;
            RaisePropertyChanged("ChkChange");
        }

        #endregion

        #region Ethernet Network Properties

        /// <summary>
        /// Bound to the IPv4 DHCP toggle. It is the only setter here that talks to the device
        /// directly.
        /// </summary>
        public int DHCPIPV4Switch
        {
            get
            {
                return _dHCPIPV4Switch;
            }
            set
            {
                // Stored first, because SetDFCPInfo reads DHCPIPV4Switch in the continuation and
                // must see the new value.
                _dHCPIPV4Switch = value;

                if (!isPageLoad)
                {
                    // callDHCPSet is false while settings are reloading, so a write during a
                    // reload does not push DHCP to the device. SetDFCPInfo reloads the settings
                    // itself and would otherwise start another round.
                    if(callDHCPSet)
                    {
                        // The notice appears only when DHCP is switched off. Switching it back on
                        // (0) sends the change with no box.
                        if (value == 1)
                        {
                            // Value 1 means DHCP off, so the user must enter a static address.
                            MessageBoxEx.Show("DHCP Is being turned off. Please configure the correct IP address!", "Info", MessageBoxButtonEx.OK, MessageBoxImageEx.Information);
                        }

                        // The device call runs in a continuation after the busy state is set, so
                        // the DHCP change does not block the calling thread.
                        Task.Factory.StartNew(() =>
                        {
                            IsBusy(true);
                        }).ContinueWith(t =>
                        {
                            // Runs on a pool thread. SetDFCPInfo calls the device and then reloads
                            // the Ethernet settings, which replaces the form's values.
                            SetDFCPInfo();

                        });
                    }
                }

                // Any write ends page-load suppression, so later edits are tracked as changes.
                isPageLoad = false;

                // Runs after isPageLoad is cleared, so a toggle always counts against the device
                // copy.
                IsETHChkChanged();
                // Raised last, after the change flag is updated.
                RaisePropertyChanged("DHCPIPV4Switch");
            }
        }

        


        /// <summary>
        /// 0 selects IPv4. Any other value selects IPv6 for validation and for the IPVersion label
        /// that SetNetworkConfig sends.
        /// </summary>
        public int IPVVersionSelected
        {
            get
            {
                return _iPVVersionSelected;
            }
            set
            {
                // The new value is stored and announced before the reload, so the validation
                // triggered by the reload's setters already uses the new family.
                _iPVVersionSelected = value;
                RaisePropertyChanged("IPVVersionSelected");
                // Reloads all Ethernet settings from the device on the calling thread. Edits that
                // were not saved are replaced.
                GetEthernetNetworkInterfaceSettingsAction();
            }
        }

        public string IPv4EthernetAddress
        {
            get
            {
                return _iPv4EthernetAddress;
            }
            set
            {
                // The order in every tracked setter is: store, recompute the change flag, notify,
                // then validate. The validation therefore sees the new value and the updated
                // _CheckBTChange.
                _iPv4EthernetAddress = value;
                IsETHChkChanged();
                RaisePropertyChanged("IPv4EthernetAddress");
                // The result is discarded. The call only updates Error for this column.
                OnValidate("IPv4EthernetAddress");
            }
        }

        public string IPv4EthernetSubnetMaskAddress
        {
            get
            {
                return _iPv4EthernetSubnetMaskAddress;
            }
            set
            {
                _iPv4EthernetSubnetMaskAddress = value;
                // Same pattern as the address setter.
                IsETHChkChanged();
                RaisePropertyChanged("IPv4EthernetSubnetMaskAddress");
                OnValidate("IPv4EthernetSubnetMaskAddress");
            }
        }

        public string IPv4EthernetGeteway
        {
            get
            {
                return _iPv4EthernetGeteway;
            }
            set
            {
                _iPv4EthernetGeteway = value;
                // Same pattern. The gateway may be empty and still pass validation.
                IsETHChkChanged();
                RaisePropertyChanged("IPv4EthernetGeteway");
                OnValidate("IPv4EthernetGeteway");
            }
        }

        public string IPv4EthernetDNSServer
        {
            get
            {
                return _iPv4EthernetDNSServer;
            }
            set
            {
                _iPv4EthernetDNSServer = value;
                // Same pattern. The DNS server is optional under OnValidate.
                IsETHChkChanged();
                RaisePropertyChanged("IPv4EthernetDNSServer");
                OnValidate("IPv4EthernetDNSServer");
            }
        }

        public string IPv4EthernetDomainSearch
        {
            get
            {
                return _iPv4EthernetDomainSearch;
            }
            set
            {
                _iPv4EthernetDomainSearch = value;
                IsETHChkChanged();
                RaisePropertyChanged("IPv4EthernetDomainSearch");
                // OnValidate has no rule for this column, so this call always clears Error.
                OnValidate("IPv4EthernetDomainSearch");
            }
        }

        public string IPv4EthernetMacAddress
        {
            get
            {
                return _iPv4EthernetMacAddress;
            }
            set
            {
                _iPv4EthernetMacAddress = value;
                IsETHChkChanged();
                RaisePropertyChanged("IPv4EthernetMacAddress");
                // No rule exists for the MAC either, so this call also clears Error.
                OnValidate("IPv4EthernetMacAddress");
            }
        }

        /// <summary>
        /// Set only through IsBusy. An auto-property raises nothing, so IsBusy raises the
        /// notification itself.
        /// </summary>
        public bool DisableUI { get; set; }
        /// <summary>
        /// Unlike DHCPIPV4Switch, toggling this sends nothing to the device. The value goes out
        /// with the next SetNetworkConfig or SetDFCPInfo.
        /// </summary>
        public int DHCPIPV6Switch
        {
            get
            {
                return _dHCPIPV6Switch;
            }
            set
            {
                // GetEthernetNetworkInterfaceSettingsAction writes the backing store directly, so
                // loading never shows the notice below.
                _dHCPIPV6Switch = value;
                if (value == 1)
                {
                    // counterForUserClicks grows with every load, so this box appears only after
                    // settings have been loaded at least once. Writes made before the first load
                    // stay silent.
                    if (counterForUserClicks > 0)
                    {
                        MessageBoxEx.Show("DHCP IPV6 Switch is Off!", "Info", MessageBoxButtonEx.OK, MessageBoxImageEx.Information);
                    }
                }
                IsETHChkChanged();
                RaisePropertyChanged("DHCPIPV6Switch");
                // No rule exists for this column, so Error is cleared.
                OnValidate("DHCPIPV6Switch");
            }
        }

        public string IPv6EthernetAddress
        {
            get
            {
                return _iPv6EthernetAddress;
            }
            set
            {
                _iPv6EthernetAddress = value;
                IsETHChkChanged();
                RaisePropertyChanged("IPv6EthernetAddress");
                // Validated only when IPVVersionSelected is not 0; otherwise OnValidate returns
                // empty.
                OnValidate("IPv6EthernetAddress");
            }
        }

        public string IPv6PrefixLength
        {
            get
            {
                return _iPv6PrefixLength;
            }
            set
            {
                _iPv6PrefixLength = value;
                IsETHChkChanged();
                RaisePropertyChanged("IPv6PrefixLength");
                // Only emptiness is enforced for the prefix length.
                OnValidate("IPv6PrefixLength");
            }
        }

        public string IPv6Geteway
        {
            get
            {
                return _iPv6Geteway;
            }
            set
            {
                _iPv6Geteway = value;
                IsETHChkChanged();
                RaisePropertyChanged("IPv6Geteway");
                // Optional like the IPv4 gateway.
                OnValidate("IPv6Geteway");
            }
        }

        public string IPv6EthernetDNSServer
        {
            get
            {
                return _iPv6EthernetDNSServer;
            }
            set
            {
                _iPv6EthernetDNSServer = value;
                IsETHChkChanged();
                RaisePropertyChanged("IPv6EthernetDNSServer");
                // Optional like the IPv4 DNS.
                OnValidate("IPv6EthernetDNSServer");
            }
        }

        public string IPv6EthernetMacAddress
        {
            get
            {
                return _iPv6EthernetMacAddress;
            }
            set
            {
                _iPv6EthernetMacAddress = value;
                IsETHChkChanged();
                RaisePropertyChanged("IPv6EthernetMacAddress");
                // No rule exists for this column, so Error is cleared.
                OnValidate("IPv6EthernetMacAddress");
            }
        }

        #endregion

        #region WIFI Network Properties

        /// <summary>
        /// Plain notifying property: no change tracking and no validation.
        /// </summary>
        public string IPv4WifiAddress
        {
            get
            {
                return _iPv4WifiAddress;
            }
            set
            {
                _iPv4WifiAddress = value;
                // The other Wi-Fi properties below follow this same two-step pattern.
                RaisePropertyChanged("IPv4WifiAddress");
            }
        }

        public string IPv4WiFiSubnetMask
        {
            get
            {
                return _iPv4WiFiSubnetMask;
            }
            set
            {
                _iPv4WiFiSubnetMask = value;
                RaisePropertyChanged("IPv4WiFiSubnetMask");
            }
        }

        public string IPv4WifiGeteway
        {
            get
            {
                return _iPv4WifiGeteway;
            }
            set
            {
                _iPv4WifiGeteway = value;
                RaisePropertyChanged("IPv4WifiGeteway");
            }
        }

        public string IPv4WiFiDNSServer
        {
            get
            {
                return _iPv4WiFiDNSServer;
            }
            set
            {
                _iPv4WiFiDNSServer = value;
                RaisePropertyChanged("IPv4WiFiDNSServer");
            }
        }

        public string IPv4WiFiMacAddress
        {
            get
            {
                return _iPv4WiFiMacAddress;
            }
            set
            {
                _iPv4WiFiMacAddress = value;
                RaisePropertyChanged("IPv4WiFiMacAddress");
            }
        }

        #endregion

        #region Bluetooth Network Properties

        /// <summary>
        /// Display-only Bluetooth value. IsBTChkChanged ignores it.
        /// </summary>
        public string IPv4BluetoothAddress
        {
            get
            {
                return _iPv4BluetoothAddress;
            }
            set
            {
                _iPv4BluetoothAddress = value;
                RaisePropertyChanged("IPv4BluetoothAddress");
                // No rule exists for this column, so the call only clears Error.
                OnValidate("IPv4BluetoothAddress");
            }
        }

        public string IPv4BluetoothSubnetMask
        {
            get
            {
                return _iPv4BluetoothSubnetMask;
            }
            set
            {
                _iPv4BluetoothSubnetMask = value;
                RaisePropertyChanged("IPv4BluetoothSubnetMask");
                // No rule exists for this column either, so Error is cleared.
                OnValidate("IPv4BluetoothSubnetMask");
            }
        }

        public string IPv4BluetoothMacAddress
        {
            get
            {
                return _iPv4BluetoothMacAddress;
            }
            set
            {
                _iPv4BluetoothMacAddress = value;
                RaisePropertyChanged("IPv4BluetoothMacAddress");
                // Likewise, this only clears Error.
                OnValidate("IPv4BluetoothMacAddress");
            }
        }

        /// <summary>
        /// No OnValidate call here, because no rule exists for this column.
        /// </summary>
        public int IPv4BluetoothDiscoverable
        {
            get
            {
                return _iPv4BluetoothDiscoverable;
            }
            set
            {
                _iPv4BluetoothDiscoverable = value;
                // For example, a loaded isDiscoverable of true gives 0, so setting 1 marks
                // Bluetooth as changed.
                IsBTChkChanged();
                RaisePropertyChanged("IPv4BluetoothDiscoverable");
            }
        }

        public int IPv4BluetoothPairable
        {
            get
            {
                return _iPv4BluetoothPairable;
            }
            set
            {
                // Same mapping as Discoverable: 0 means pairable.
                _iPv4BluetoothPairable = value;
                IsBTChkChanged();
                RaisePropertyChanged("IPv4BluetoothPairable");
            }
        }

        public bool IPv4BluetoothUsePasskey
        {
            get
            {
                return _iPv4BluetoothUsePasskey;
            }
            set
            {
                // Stored before the change check, so IsBTChkChanged sees the new flag and may turn
                // on the Bluetooth rules before the passkey is revalidated.
                _iPv4BluetoothUsePasskey = value;
                IsBTChkChanged();
                // The passkey rule depends on this flag, so the passkey is revalidated and
                // re-notified.
                OnValidate("IPv4BluetoothPassKey");
                RaisePropertyChanged("IPv4BluetoothPassKey");
                RaisePropertyChanged("IPv4BluetoothUsePasskey");
            }
        }

        public string IPv4BluetoothPassKey
        {
            get
            {
                return _iPv4BluetoothPassKey;
            }
            set
            {
                // Same store, change-check, notify, validate order as the Ethernet setters.
                _iPv4BluetoothPassKey = value;
                IsBTChkChanged();
                RaisePropertyChanged("IPv4BluetoothPassKey");
                OnValidate("IPv4BluetoothPassKey");
            }
        }

        public string IPv4BluetoothDHCPStartAddress
        {
            get
            {
                return _iPv4BluetoothDHCPStartAddress;
            }
            set
            {
                // With _CheckBTChange set, an empty or unparsable start address fails validation.
                _iPv4BluetoothDHCPStartAddress = value;
                IsBTChkChanged();
                RaisePropertyChanged("IPv4BluetoothDHCPStartAddress");
                OnValidate("IPv4BluetoothDHCPStartAddress");
            }
        }

        public string IPv4BluetoothDHCPEndAddress
        {
            get
            {
                return _iPv4BluetoothDHCPEndAddress;
            }
            set
            {
                _iPv4BluetoothDHCPEndAddress = value;
                // Same rules as the start address.
                IsBTChkChanged();
                RaisePropertyChanged("IPv4BluetoothDHCPEndAddress");
                OnValidate("IPv4BluetoothDHCPEndAddress");
            }
        }

        #endregion

        #region Set Properties

        /// <summary>
        /// Always true, so Ethernet never blocks isSetPropertiesEnable.
        /// </summary>
        bool isEnableEthernet()
        {
            return true;
        }

        /// <summary>
        /// True if any of the six case flags is set.
        /// </summary>
        bool isEnableBluetooth()
        {
            if (enableSendBluetoothCase1 || enableSendBluetoothCase2 || enableSendBluetoothCase3 || enableSendBluetoothCase4 || enableSendBluetoothCase5 || enableSendBluetoothCase6)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Because isEnableEthernet is constant, this always returns true.
        /// </summary>
        bool isSetPropertiesEnable()
        {
            if (isEnableEthernet() || isEnableBluetooth())
            {
                return true;
            }
            return false;
        }

        ICommand _setPropertiesCommand { get; set; }
        /// <summary>
        /// Bound save command. It runs SetPropertiesAction.
        /// </summary>
        public ICommand SetPropertiesCommand
        {
            get
            {
                // Created on first read and cached, so every binding shares one command instance.
                return _setPropertiesCommand ?? (_setPropertiesCommand = new DelegateCommand(SetPropertiesAction));
            }
        }

        /// <summary>
        /// IsValid runs on the caller's thread before any task starts, because it raises
        /// notifications the view answers by validating.
        /// </summary>
        void SetPropertiesAction(object obj)
        {
            // With invalid input nothing is sent and no message box appears.
            if (IsValid())
            {
                // Same two-step task pattern as elsewhere: switch to busy, then do the device work
                // in the continuation.
                Task.Factory.StartNew(() =>
                {
                    IsBusy(true);
                }).ContinueWith(t =>
                {
                    // Runs on a pool thread. SetNetworkConfig clears the busy state when it
                    // finishes.
                    SetNetworkConfig();
                });
            }
        }

        /// <summary>
        /// Builds both the Ethernet and Bluetooth settings from the current fields, but sends only
        /// the groups whose change flag is set, after a single login. Each send reports success or
        /// failure on its own line. If neither flag is set, nothing is sent and the box shows an
        /// empty message.
        /// </summary>
        void SetNetworkConfig()
        {
            // The try covers both the build and the sends, so any error ends in the generic
            // failure box.
            try
            {
                updatedEthernetInfo = new NetworkInfo();
                updatedEthernetInfo.Interface = "ETH";
                // For example, IPVVersionSelected 0 gives "IPV4", and the initial 3 gives "IPV6".
                updatedEthernetInfo.IPVersion = IPVVersionSelected == 0 ? "IPV4" : "IPV6";
                // 0 means DHCP on, matching the switch mapping used when loading.
                if (DHCPIPV4Switch == 0)
                {
                    updatedEthernetInfo.isDHCPEnabled = true;
                }
                else
                {
                    updatedEthernetInfo.isDHCPEnabled = false;
                }
                // Both the IPv4 and IPv6 values are copied whatever version is selected. Only the
                // IPVersion label differs.
                updatedEthernetInfo.IPAddress = IPv4EthernetAddress;
                updatedEthernetInfo.SubnetMask = IPv4EthernetSubnetMaskAddress;
                updatedEthernetInfo.Gateway = IPv4EthernetGeteway;
                updatedEthernetInfo.DNSServer = IPv4EthernetDNSServer;
                updatedEthernetInfo.MACAddress = IPv4EthernetMacAddress;
                updatedEthernetInfo.DomainName = IPv4EthernetDomainSearch;

                // Same 0-is-on mapping as the IPv4 switch.
                if (DHCPIPV6Switch == 0)
                {
                    updatedEthernetInfo.isDHCPv6Enabled = true;
                }
                else
                {
                    updatedEthernetInfo.isDHCPv6Enabled = false;
                }
                updatedEthernetInfo.IPV6Address = IPv6EthernetAddress;
                updatedEthernetInfo.IPV6GateWay = IPv6Geteway;
                updatedEthernetInfo.IPV6Suffix = IPv6PrefixLength;
                updatedEthernetInfo.IPV6DNS = IPv6EthernetDNSServer;

                #region Bluetooth


                // Built even when only Ethernet changed. It is sent only when _CheckBTChange is
                // set.
                updatedBluetoothInfo = new BluetoothInfo();
                // Inverts the 0/1 switches back to the device booleans: 0 becomes true.
                if (IPv4BluetoothDiscoverable == 0)
                {
                    updatedBluetoothInfo.isDiscoverable = true;
                }
                else
                {
                    updatedBluetoothInfo.isDiscoverable = false;
                }
                if (IPv4BluetoothPairable == 0)
                {
                    updatedBluetoothInfo.isPairable = true;
                }
                else
                {
                    updatedBluetoothInfo.isPairable = false;
                }

                updatedBluetoothInfo.isPasskeyenabled = IPv4BluetoothUsePasskey;
                // With passkeys off, an empty passkey is sent whatever the field holds.
                if (IPv4BluetoothUsePasskey)
                {
                    updatedBluetoothInfo.passKey = IPv4BluetoothPassKey;
                }
                else
                {
                    updatedBluetoothInfo.passKey = "";
                }

                updatedBluetoothInfo.startIP = IPv4BluetoothDHCPStartAddress;
                updatedBluetoothInfo.endIP = IPv4BluetoothDHCPEndAddress;
                #endregion

                // This local hides the message field, so the Message status property is not
                // touched here.
                string message = "";

                // Logs in once for both sends, and only when there is something to send.
                if (_ChkETHChange || _CheckBTChange)
                {
                    Globals.SelectedReader.Login();
                }

                // SetNetworkInterface catches its own errors, so an Ethernet failure still lets
                // Bluetooth be tried.
                if (_ChkETHChange)
                {
                    // Sent first. Its outcome decides only the first line of the summary, not
                    // whether Bluetooth is tried.
                    if (!SetNetworkInterface())
                    {
                        message += "Falied to set Ethernet Settings!\n";
                    }
                    else
                    {
                        message += "Ethernet Settings set successfully.\n";
                    }
                }

                if (_CheckBTChange)
                {
                    // SetBTConfig also turns any exception into false.
                    if (!SetBTConfig())
                    {
                        message += "Falied to set Bluetooth Settings!";
                    }
                    else
                    {
                        message += "Bluetooth Settings set successfully.";
                    }
                }

                // This runs on a pool thread, so the box is shown through the dispatcher.
                Dispatcher.Invoke(new Action(() =>
                {
                    // With neither flag set, message is still empty.
                    RFIDReaderTool.Controls.MessageBoxEx.Show(message, "Network Settings", MessageBoxButtonEx.OK, MessageBoxImageEx.Information);
                }));




            }
            catch (Exception)
            {
                // Reached for errors outside the two sends, such as the login. No per-interface
                // line is shown then.
                Dispatcher.Invoke(new Action(() =>
                {
                    RFIDReaderTool.Controls.MessageBoxEx.Show("Failed to update configurations!", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                }));
            }
            // Runs on both paths so the UI leaves the busy state.
            IsBusy(false);
        }

        #endregion

        #region Get Properties

        /// <summary>
        /// Reads the ETH interface and fills both the IPv4 and IPv6 fields; every IPVersion branch
        /// loads the same fields. The DHCP switches are written to their fields directly, so their
        /// setter sends nothing to the device. Their change notifications are raised after all
        /// fields are set.
        /// </summary>
        public void GetEthernetNetworkInterfaceSettingsAction()
        {
            // Called from LoadInit's task, from the IPVVersionSelected setter and from
            // SetDFCPInfo, so it may run on the UI thread or on a pool thread.
            try
            {
                // Cleared first so the DHCP setter sends nothing while values are being replaced.
                callDHCPSet = false;
                // Assigned before any setter runs, since each setter compares against it. After
                // the last setter every field equals this copy, so _ChkETHChange ends false.
                ethernetNetworkInfo = Globals.SelectedReader.GetNetworkInterfaceSettings(NETWORK_INTERFACE.ETH);

                // The three branches do the same work, so the reported IPVersion does not change
                // which fields are filled.
                if (ethernetNetworkInfo.IPVersion == "Both")
                {


                    // Written to the backing field, not the setter, so no DHCP change is sent and
                    // no notice box is shown during loading.
                    _dHCPIPV4Switch = ethernetNetworkInfo.isDHCPEnabled ? 0 : 1;
                    // Each setter call runs IsETHChkChanged and OnValidate, so validation errors
                    // for loaded values show right away.
                    IPv4EthernetAddress = ethernetNetworkInfo.IPAddress;
                    // The device value is stored in the _Current copy next to each setter call.
                    _iPv4EthernetAddressCurrent = ethernetNetworkInfo.IPAddress;

                    IPv4EthernetSubnetMaskAddress = ethernetNetworkInfo.SubnetMask;
                    _iPv4EthernetSubnetMaskAddressCurrent = ethernetNetworkInfo.SubnetMask;

                    IPv4EthernetGeteway = ethernetNetworkInfo.Gateway;
                    _iPv4EthernetGetewayCurrent = ethernetNetworkInfo.Gateway;

                    IPv4EthernetDNSServer = ethernetNetworkInfo.DNSServer;
                    _iPv4EthernetDNSServerCurrent = ethernetNetworkInfo.DNSServer;

                    IPv4EthernetMacAddress = ethernetNetworkInfo.MACAddress;
                    IPv4EthernetDomainSearch = ethernetNetworkInfo.DomainName;

                    // Written directly for the same reason as the IPv4 switch: loading must not
                    // show the DHCP-off notice.
                    _dHCPIPV6Switch = ethernetNetworkInfo.isDHCPv6Enabled ? 0 : 1;
                    // Marks that settings have been loaded at least once; DHCPIPV6Switch checks
                    // this.
                    counterForUserClicks++;

                    IPv6EthernetAddress = ethernetNetworkInfo.IPV6Address;
                    _iPv6EthernetAddressCurrent = ethernetNetworkInfo.IPV6Address;

                    IPv6PrefixLength = ethernetNetworkInfo.IPV6Suffix;
                    _iPv6PrefixLengthCurrent = ethernetNetworkInfo.IPV6Suffix;

                    IPv6Geteway = ethernetNetworkInfo.IPV6GateWay;
                    _iPv6GetewayCurrent = ethernetNetworkInfo.IPV6GateWay;

                    IPv6EthernetDNSServer = ethernetNetworkInfo.IPV6DNS;
                    _iPv6EthernetDNSServerCurrent = ethernetNetworkInfo.IPV6DNS;

                    // The IPv6 MAC shows the same MACAddress as the IPv4 one.
                    IPv6EthernetMacAddress = ethernetNetworkInfo.MACAddress;
                }

                else if (ethernetNetworkInfo.IPVersion == "IPV4")
                {


                    _dHCPIPV4Switch = ethernetNetworkInfo.isDHCPEnabled ? 0 : 1;
                    IPv4EthernetAddress = ethernetNetworkInfo.IPAddress;
                    _iPv4EthernetAddressCurrent = ethernetNetworkInfo.IPAddress;

                    IPv4EthernetSubnetMaskAddress = ethernetNetworkInfo.SubnetMask;
                    _iPv4EthernetSubnetMaskAddressCurrent = ethernetNetworkInfo.SubnetMask;

                    IPv4EthernetGeteway = ethernetNetworkInfo.Gateway;
                    _iPv4EthernetGetewayCurrent = ethernetNetworkInfo.Gateway;

                    IPv4EthernetDNSServer = ethernetNetworkInfo.DNSServer;
                    _iPv4EthernetDNSServerCurrent = ethernetNetworkInfo.DNSServer;

                    IPv4EthernetMacAddress = ethernetNetworkInfo.MACAddress;
                    IPv4EthernetDomainSearch = ethernetNetworkInfo.DomainName;

                    _dHCPIPV6Switch = ethernetNetworkInfo.isDHCPv6Enabled ? 0 : 1;
                    counterForUserClicks++;

                    IPv6EthernetAddress = ethernetNetworkInfo.IPV6Address;
                    _iPv6EthernetAddressCurrent = ethernetNetworkInfo.IPV6Address;

                    IPv6PrefixLength = ethernetNetworkInfo.IPV6Suffix;
                    _iPv6PrefixLengthCurrent = ethernetNetworkInfo.IPV6Suffix;

                    IPv6Geteway = ethernetNetworkInfo.IPV6GateWay;
                    _iPv6GetewayCurrent = ethernetNetworkInfo.IPV6GateWay;

                    IPv6EthernetDNSServer = ethernetNetworkInfo.IPV6DNS;
                    _iPv6EthernetDNSServerCurrent = ethernetNetworkInfo.IPV6DNS;

                    IPv6EthernetMacAddress = ethernetNetworkInfo.MACAddress;
                }
                else
                {

                    _dHCPIPV4Switch = ethernetNetworkInfo.isDHCPEnabled ? 0 : 1;
                    IPv4EthernetAddress = ethernetNetworkInfo.IPAddress;
                    _iPv4EthernetAddressCurrent = ethernetNetworkInfo.IPAddress;

                    IPv4EthernetSubnetMaskAddress = ethernetNetworkInfo.SubnetMask;
                    _iPv4EthernetSubnetMaskAddressCurrent = ethernetNetworkInfo.SubnetMask;

                    IPv4EthernetGeteway = ethernetNetworkInfo.Gateway;
                    _iPv4EthernetGetewayCurrent = ethernetNetworkInfo.Gateway;

                    IPv4EthernetDNSServer = ethernetNetworkInfo.DNSServer;
                    _iPv4EthernetDNSServerCurrent = ethernetNetworkInfo.DNSServer;

                    IPv4EthernetMacAddress = ethernetNetworkInfo.MACAddress;
                    IPv4EthernetDomainSearch = ethernetNetworkInfo.DomainName;

                    _dHCPIPV6Switch = ethernetNetworkInfo.isDHCPv6Enabled ? 0 : 1;
                    counterForUserClicks++;

                    IPv6EthernetAddress = ethernetNetworkInfo.IPV6Address;
                    _iPv6EthernetAddressCurrent = ethernetNetworkInfo.IPV6Address;

                    IPv6PrefixLength = ethernetNetworkInfo.IPV6Suffix;
                    _iPv6PrefixLengthCurrent = ethernetNetworkInfo.IPV6Suffix;

                    IPv6Geteway = ethernetNetworkInfo.IPV6GateWay;
                    _iPv6GetewayCurrent = ethernetNetworkInfo.IPV6GateWay;

                    IPv6EthernetDNSServer = ethernetNetworkInfo.IPV6DNS;
                    _iPv6EthernetDNSServerCurrent = ethernetNetworkInfo.IPV6DNS;

                    IPv6EthernetMacAddress = ethernetNetworkInfo.MACAddress;

                }
                // Needed because both switches were set through their fields, which raise nothing.
                RaisePropertyChanged("DHCPIPV4Switch");
                RaisePropertyChanged("DHCPIPV6Switch");
                // Reached only after every field is set, so DHCP toggles send again only after a
                // complete load.
                callDHCPSet = true;
            }
            catch (Exception)
            {
                // The error box appears only while a reader is selected. With none selected the
                // failure passes silently.
                if (Globals.SelectedReader != null) Dispatcher.Invoke(new Action(() =>
                {
                    RFIDReaderTool.Controls.MessageBoxEx.Show("Failed to read Ethernet settings!", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                }));
            }
            // Runs on both paths. It also ends the busy state that BTIsExpanded or SetDFCPInfo
            // callers set, whichever started it.
            IsBusy(false);
        }

        /// <summary>
        /// Has no handler of its own, so any device error goes to the catch in BTIsExpanded, which
        /// also clears the busy state.
        /// </summary>
        private void GetBlueToothSettingsAction()
        {
            // Read first and kept only to fill the three display fields.
            bluetoothNetworkInfo = Globals.SelectedReader.GetNetworkInterfaceSettings(NETWORK_INTERFACE.BLUETOOTH);
            IPv4BluetoothAddress = bluetoothNetworkInfo.IPAddress == "true" ? "" : bluetoothNetworkInfo.IPAddress;
            IPv4BluetoothSubnetMask = bluetoothNetworkInfo.SubnetMask == "true" ? "0.0.0.0" : bluetoothNetworkInfo.SubnetMask;
            IPv4BluetoothMacAddress = bluetoothNetworkInfo.MACAddress == "true" ? "0.0.0.0" : bluetoothNetworkInfo.MACAddress;

            // Must be loaded before the setters below, which call IsBTChkChanged and compare
            // against it.
            blueToothInfo = Globals.SelectedReader.GetBluetoothInfo();
            // Discoverable and pairable keep the value shown before this reload. The other
            // _Current fields keep the device value.
            _iPv4BluetoothDiscoverableCurrent = IPv4BluetoothDiscoverable;
            // Goes through the setter, so IsBTChkChanged runs against the blueToothInfo just
            // loaded and reports no change for matching values.
            IPv4BluetoothDiscoverable = blueToothInfo.isDiscoverable ? 0 : 1;

            _iPv4BluetoothPairableCurrent = IPv4BluetoothPairable;
            IPv4BluetoothPairable = blueToothInfo.isPairable ? 0 : 1;

            _iPv4BluetoothUsePasskeyCurrent = blueToothInfo.isPasskeyenabled;
            // Set before the passkey, so the passkey rule is rechecked with the loaded flag.
            IPv4BluetoothUsePasskey = blueToothInfo.isPasskeyenabled;

            _iPv4BluetoothPassKeyCurrent = blueToothInfo.passKey;
            // Setting the passkey to the device value leaves the passkey comparison unchanged.
            IPv4BluetoothPassKey = blueToothInfo.passKey;

            

            _iPv4BluetoothDHCPStartAddressCurrent = blueToothInfo.startIP;
            // Once all fields equal blueToothInfo, _CheckBTChange ends false and the Bluetooth
            // rules in OnValidate are off again.
            IPv4BluetoothDHCPStartAddress = blueToothInfo.startIP;

            _iPv4BluetoothDHCPEndAddressCurrent = blueToothInfo.endIP;
            IPv4BluetoothDHCPEndAddress = blueToothInfo.endIP;
            // Clears the busy state that BTIsExpanded set before the read.
            IsBusy(false);
        }

        /// <summary>
        /// Reads the WIFI interface and copies its five values into the display properties. It has
        /// no handler, so errors go to the caller.
        /// </summary>
        private void GetWifiSettingsAction()
        {
            wifiNetworkInfo = Globals.SelectedReader.GetNetworkInterfaceSettings(NETWORK_INTERFACE.WIFI);
            IPv4WifiAddress = wifiNetworkInfo.IPAddress;
            IPv4WiFiDNSServer = wifiNetworkInfo.DNSServer;
            IPv4WiFiSubnetMask = wifiNetworkInfo.SubnetMask;
            IPv4WifiGeteway = wifiNetworkInfo.Gateway;
            IPv4WiFiMacAddress = wifiNetworkInfo.MACAddress;
        }
        #endregion

        #region Set Network Information

        /// <summary>
        /// Sends updatedEthernetInfo, which SetNetworkConfig must have built first.
        /// </summary>
        bool SetNetworkInterface()
        {
            try
            {
                // Any exception becomes false, which the caller turns into a failure line.
                Globals.SelectedReader.SetNetworkInterfaceSettings(updatedEthernetInfo);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern for Bluetooth: any exception becomes false.
        /// </summary>
        bool SetBTConfig()
        {
            try
            {
                // Sends updatedBluetoothInfo, built in SetNetworkConfig.
                Globals.SelectedReader.SetBluetoothInfo(updatedBluetoothInfo);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Sends only the interface name and the two DHCP flags, then reloads so the fields show
        /// what the device now holds.
        /// </summary>
        void SetDFCPInfo()
        {
            // The caller may already have set busy; calling again does no harm because IsBusy just
            // writes the same value.
            IsBusy(true);
            try
            {
                // Shown while the call runs and cleared on success.
                Message = "DHCP changes may take longer.Please wait!";
                // Only the interface name and the two DHCP flags are set. Every other NetworkInfo
                // member keeps its default.
                NetworkInfo networkInfo = new NetworkInfo();
                // For example, DHCPIPV4Switch 1 (off) gives isDHCPEnabled false.
                networkInfo.isDHCPEnabled = DHCPIPV4Switch == 0 ? true : false;
                networkInfo.isDHCPv6Enabled = DHCPIPV6Switch == 0 ? true : false;
                networkInfo.Interface = "ETH";
                // The call may throw OperationFailureException, which the first catch below
                // handles.
                Globals.SelectedReader.SetDHCPConfig(networkInfo);
                // The reload replaces the form with what the device now reports, including the new
                // switch state.
                GetEthernetNetworkInterfaceSettingsAction();
                // Reached only on success, so the wait message clears right away instead of
                // waiting for the timer.
                Message = "";
            }
            catch (OperationFailureException ex)
            {
                // Only this vendor text gets its own message. For any other
                // OperationFailureException the "may take longer" text stays until the timer
                // clears it 10 seconds later.
                if (ex.VendorMessage.IndexOf("Not a legal IP") > -1)
                {
                    // IndexOf with a culture-aware default comparison; the match only needs to be
                    // contained in the vendor text.
                    Message = "Not a legal IP address!";
                }

                // Revalidates the current field values, then reloads from the device.
                IsValid();
                // Starts the 10-second clear of the status text set above.
                dispatcherTimer.Start();

                // Replaces the form with device values, which also drops a switch position the
                // device refused.
                GetEthernetNetworkInterfaceSettingsAction();
            }
            catch
            {
                // Any other error is reported as an illegal address.
                Message = "Not a legal IP address!";
                // Same recovery steps as the first catch: revalidate, start the timer, reload.
                IsValid();
                dispatcherTimer.Start();

                GetEthernetNetworkInterfaceSettingsAction();
            }
            // Ends the busy state on every path. The reload above has already cleared it once.
            IsBusy(false);
        }
        
        /// <summary>
        /// Selects the first tab of the main window's tab control. The main window must implement
        /// IMainUI.
        /// </summary>
        void settab()
        {
            // GetWindow on the main window returns that window, and the as cast gives null when it
            // does not implement IMainUI.
            var i = System.Windows.Window.GetWindow(System.Windows.Application.Current.MainWindow) as IMainUI;
            // The first item of the tab control must be a TabItem, or the as cast below gives
            // null.
            var maintab = i.GetMainTabControl();
            (maintab.Items[0] as System.Windows.Controls.TabItem).IsSelected = true;
        }

        /// <summary>
        /// DisableUI holds the inverse of isBusy: true while idle, false while busy.
        /// </summary>
        public void IsBusy(bool isBusy)
        {
            // A true argument disables the view, so DisableUI is false while work runs.
            DisableUI = !isBusy;
            // DisableUI is an auto-property, so the notification is raised here.
            RaisePropertyChanged("DisableUI");
        }
    }
}
