/*
 * Presents a reader's general settings to a WPF view as bindable properties, and most of its
 * setters write each change straight to the reader. LoadInit starts LoadInitAsync on a worker
 * task. LoadInitAsync copies Globals.SelectedReader into the shared reader field, reads each
 * setting from reader.Config or from numbered attributes, and fills the fields and selections,
 * using fixed defaults for most attributes it cannot find. Most selection and value setters call
 * reader.SetAttribute or assign reader.Config, so they need reader to be set, and anything the
 * load assigns through them is written back at once. USB and Bluetooth host modes change only
 * through the action methods. These compare the selection with the last confirmed mode, raise the
 * busy state, then run the switch and report the outcome in message boxes shown through the
 * dispatcher.
 */
using Symbol.RFID.SDK.Domain.Reader;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace RFIDReaderTool.Configuration.ViewModel
{
    class HHGeneralSettingsViewModel : ViewModelBase
    {
        #region Variables

        /// <summary>
        /// These flags back the two trigger-mode radio properties. The load sets them directly so
        /// that reading the mode does not write it back, and it announces them later.
        /// </summary>
        private bool rfidMode;
        private bool barcodeMode;

        /// <summary>
        /// Beeper flags, one per BEEPER_VOLUME value. The load sets the matching one directly and
        /// announces it afterwards, so loading writes no volume to the reader.
        /// </summary>
        private bool beepHigh;
        private bool beepLow;
        private bool beepMedium;
        private bool beepQuite;

        /// <summary>
        /// Scanner beeper flags. Their setters only store and announce the value; nothing here
        /// reads them from the scanner or writes them to it.
        /// </summary>
        private bool scannerBeepHigh;
        private bool scannerBeepLow;
        private bool scannerBeepMedium;
        private bool scannerBeepQuite;

        /// <summary>
        /// Backing values for PowerLevel and TempLevel, which the load leaves untouched.
        /// </summary>
        private string powerLevel;
        private string tempLevel;
        /// <summary>
        /// Paired flags for the dynamic power radio properties, set directly by the load from
        /// reader.Config.DynamicPower.
        /// </summary>
        private bool enableDynamicPower;
        private bool disableDynamicPower;
        private bool reportUniqueTags;

        /// <summary>
        /// The last applied discoverable-timeout selection. SelectedEnableDiscTimeout compares it
        /// with the new value to decide whether a zero timeout goes back to 40. On the first load
        /// it is still null when that setter runs, so the first load cannot trigger the restore.
        /// </summary>
        private string _prevselectedEnableDiscTimeout;

        /// <summary>
        /// Attribute numbers with names. NUM_ECONNEX_TYPE is only read, while the other two are
        /// also written, by SameTagReporting and SelectedEConnexCharge.
        /// </summary>
        const int NUM_ECONNEX_TYPE = 2356;
        const int NUM_RFID_SAME_TAG_TO = 0x280;//640
        const int NUM_ECONNEX_CHARGE_ENABLE = 2341;

        #endregion

        #region Constructor

        public HHGeneralSettingsViewModel()
        {
            // Each list holds the exact strings that the load assigns and the setters compare
            // against. Renaming an entry here without changing those comparisons sends the
            // matching setter into its fallback branch.
            _batchModeList = new ObservableCollection<string>();
            _batchModeList.Add("AUTO");
            _batchModeList.Add("DISABLE");
            _batchModeList.Add("ENABLE");

            _usbBatchModeList = new ObservableCollection<string>();
            _usbBatchModeList.Add("DISABLE");
            _usbBatchModeList.Add("ENABLE");

            _uSBHostModeList = new ObservableCollection<string>();
            _uSBHostModeList.Add("HID-Keyboard");
            _uSBHostModeList.Add("SSI over CDC");

            _bTHostModeList = new ObservableCollection<string>();
            _bTHostModeList.Add("HID-Keyboard");
            _bTHostModeList.Add("SPP and Mfi Combo");

            _beepReconnectList = new ObservableCollection<string>();
            _beepReconnectList.Add("DISABLE BEEP");
            _beepReconnectList.Add("ENABLE BEEP");

            _reconnectHostList = new ObservableCollection<string>();
            _reconnectHostList.Add("Never Attempt Reconnect");
            _reconnectHostList.Add("Attempt Reconnect on Data");
            _reconnectHostList.Add("Attempt Reconnect Immediately");

            // ENABLE comes first in this list, but SelectedEnableDiscTimeout matches by text, not
            // by position.
            _EnableDiscTimeoutList = new ObservableCollection<string>();
            _EnableDiscTimeoutList.Add("ENABLE");
            _EnableDiscTimeoutList.Add("DISABLE");


            // The EConnex choice is only read from the reader and shown; SelectedEConnex's setter
            // stores and announces the value without writing it.
            _EConnexList = new ObservableCollection<string>();
            _EConnexList.Add("Android");
            _EConnexList.Add("MIFI");

            _EConnexChargeList = new ObservableCollection<string>();
            _EConnexChargeList.Add("DISABLE");
            _EConnexChargeList.Add("ENABLE");
            _iosEjectList = new ObservableCollection<string>();
            _iosEjectList.Add("DISABLE");
            _iosEjectList.Add("ENABLE");
        }

        #endregion

        #region Functions

        /// <summary>
        /// Assigned by LoadInitAsync from Globals.SelectedReader. Every writing setter and every
        /// switch method dereferences it, so using them while it is unassigned throws
        /// NullReferenceException.
        /// </summary>
        public IReader reader { get; set; }

        /// <summary>
        /// Load the init values and page
        /// </summary>
        public void LoadInit()
        {
            // Returns at once while the load runs as a task that is not awaited. Errors therefore
            // go through Dispatcher.Invoke, and the end of the load shows only as DisableUI
            // turning true.
            Task.Factory.StartNew(() => { LoadInitAsync(); });
        }
        private void LoadInitAsync()
        {
            // With no selected reader nothing is read, and execution goes straight to the final
            // IsBusy(false).
            if (Globals.SelectedReader != null)
            {
                // IsBusy(true) sets DisableUI to false, so the view stays disabled for the whole
                // load and is re-enabled at the end.
                IsBusy(true);
                reader = Globals.SelectedReader;
                // Only failures outside the inner try blocks reach the outer catch: the reads of
                // trigger mode, unique-tag reporting, beeper volume and dynamic power, and the
                // RaisePropertyChanged calls. A failure inside an inner block is swallowed and
                // leaves that one setting at its previous value.
                try
                {
                    //Trigger Mode
                    if (reader.Config.TriggerModeConfig == TRIGGER_MODE.BARCODE_MODE)
                    {
                        // Any mode other than BARCODE_MODE is shown as RFID. Only the matching
                        // flag is assigned; the other one keeps its current value.
                        barcodeMode = true;
                    }
                    else
                    {
                        rfidMode = true;
                    }
                    //Read Setting
                    reportUniqueTags = reader.Config.ReportUniqueTags;


                    //Beep Settings
                    switch (reader.Config.BeeperVolume)
                    {
                        // A volume outside these four cases sets no flag.
                        case BEEPER_VOLUME.HIGH_BEEP:
                            beepHigh = true;
                            break;
                        case BEEPER_VOLUME.LOW_BEEP:
                            beepLow = true;
                            break;
                        case BEEPER_VOLUME.MEDIUM_BEEP:
                            beepMedium = true;
                            break;
                        case BEEPER_VOLUME.QUIET_BEEP:
                            beepQuite = true;
                            break;
                    }
                    //Dynamic Power

                    if (reader.Config.DynamicPower == DYNAMIC_POWER.DISABLE)
                    {
                        // Every value other than DISABLE counts as enabled.
                        disableDynamicPower = true;
                    }
                    else
                    {
                        enableDynamicPower = true;
                    }

                    try
                    {
                        // A missing attribute and a null or empty value both show Android. "0"
                        // shows Android and any other value shows MIFI.
                        RsmAttribute _ConType = reader.GetAttribute(NUM_ECONNEX_TYPE);
                        if ((_ConType != null))
                        {
                            if ((_ConType.Value != null && _ConType.Value != ""))
                            {
                                if (_ConType.Value == "0")
                                {
                                    SelectedEConnex = "Android";
                                }
                                else
                                {
                                    SelectedEConnex = "MIFI";
                                }
                            }
                            else
                            {
                                SelectedEConnex = "Android";
                            }
                        }
                        else
                        {
                            SelectedEConnex = "Android";
                        }
                    }
                    catch { }
                    try
                    {
                        // This assignment goes through a setter that writes
                        // NUM_ECONNEX_CHARGE_ENABLE, so loading writes "0" or "1" back. A missing
                        // attribute writes "0", and a null value counts as ENABLE.
                        RsmAttribute _ConCharge = reader.GetAttribute(NUM_ECONNEX_CHARGE_ENABLE);
                        if ((_ConCharge != null))
                        {
                            if (_ConCharge.Value == "0")
                            {
                                SelectedEConnexCharge = "DISABLE";
                            }
                            else
                            {
                                SelectedEConnexCharge = "ENABLE";
                            }
                        }
                        else
                        {
                            SelectedEConnexCharge = "DISABLE";
                        }
                    }
                    catch { }
                    try
                    {
                        // Maps by the enum's integer value: 0 shows AUTO, 1 shows DISABLE and
                        // anything else shows ENABLE. The setter then assigns
                        // reader.Config.BatchModeConfig back by enum name.
                        switch ((int)reader.Config.BatchModeConfig)
                        {
                            case 0:
                                SelectedBatchModeList = "AUTO";
                                break;
                            case 1:
                                SelectedBatchModeList = "DISABLE";
                                break;
                            default:
                                SelectedBatchModeList = "ENABLE";
                                break;
                        }
                    }
                    catch { }
                    try
                    {
                        // Attribute 2325 "0" shows DISABLE and any other value shows ENABLE, which
                        // the setter writes back as "2". For example, a stored "1" becomes "2".
                        // When the attribute is missing the selection keeps its earlier value and
                        // nothing is written. The setter also casts reader to HHReader, and for
                        // any other reader type that cast throws after the write; the exception is
                        // swallowed here.
                        RsmAttribute _batchmodevalue = reader.GetAttribute(2325);
                        if ((_batchmodevalue != null))
                        {
                            if ((_batchmodevalue.Value == "0"))
                            {
                                SelectedUSBBatchModeList = "DISABLE";
                            }
                            else
                            {
                                SelectedUSBBatchModeList = "ENABLE";
                            }
                        }
                    }
                    catch { }

                    try
                    {
                        // Attribute 1114 drives SelectediosEjectList. Both "false" and "0" mean
                        // DISABLE and anything else means ENABLE. A missing attribute is treated
                        // as DISABLE and written back as "0" by the setter.
                        RsmAttribute _ReconnectBeepvalue = reader.GetAttribute(1114);
                        if ((_ReconnectBeepvalue != null))
                        {
                            if ((_ReconnectBeepvalue.Value == "false") || (_ReconnectBeepvalue.Value == "0"))
                            {
                                SelectediosEjectList = "DISABLE";
                            }
                            else
                            {
                                SelectediosEjectList = "ENABLE";
                            }
                        }
                        else
                        {
                            SelectediosEjectList = "DISABLE";
                        }
                    }
                    catch { }
                    try
                    {
                        // Attribute 559 uses the same mapping: "false" or "0" shows DISABLE BEEP
                        // and anything else shows ENABLE BEEP. A missing attribute writes "0"
                        // through the setter.
                        RsmAttribute _ReconnectBeepvalue = reader.GetAttribute(559);
                        if ((_ReconnectBeepvalue != null))
                        {
                            if ((_ReconnectBeepvalue.Value == "false") || (_ReconnectBeepvalue.Value == "0"))
                            {
                                SelectedBeepReconnectList = "DISABLE BEEP";
                            }
                            else
                            {
                                SelectedBeepReconnectList = "ENABLE BEEP";
                            }
                        }
                        else
                        {
                            SelectedBeepReconnectList = "DISABLE BEEP";
                        }
                    }
                    catch { }

                    try
                    {
                        // Attribute 604 "2" and "1" pick their entries, and any other value, "0"
                        // included, shows Never Attempt Reconnect. A missing attribute defaults to
                        // reconnecting immediately, which the setter writes back as "2".
                        RsmAttribute _ReconnectHostValue = reader.GetAttribute(604);
                        if ((_ReconnectHostValue != null))
                        {
                            if (_ReconnectHostValue.Value == "2")
                            {
                                SelectedReconnectHost = "Attempt Reconnect Immediately";
                            }
                            else if (_ReconnectHostValue.Value == "1")
                            {
                                SelectedReconnectHost = "Attempt Reconnect on Data";
                            }
                            else
                            {
                                SelectedReconnectHost = "Never Attempt Reconnect";
                            }
                        }
                        else
                        {
                            SelectedReconnectHost = "Attempt Reconnect Immediately";
                        }
                    }
                    catch { }

                    try
                    {
                        // Numeric settings are kept as the attribute's string. A missing one gets
                        // a default (5 here) assigned through its setter, which writes it with
                        // type code "W". A value that is present is also written back unchanged.
                        RsmAttribute _ReconnectAttempts = reader.GetAttribute(558);
                        if ((_ReconnectAttempts != null))
                        {
                            ReconnectAttempts = _ReconnectAttempts.Value;
                        }
                        else
                        {
                            ReconnectAttempts = "5";
                        }
                    }
                    catch { }
                    try
                    {
                        // Default 5, written to attribute 1632 through Lowpowermodetimeout when
                        // the attribute is missing.
                        RsmAttribute _Lowpowermodetimeout = reader.GetAttribute(1632);
                        if ((_Lowpowermodetimeout != null))
                        {
                            Lowpowermodetimeout = _Lowpowermodetimeout.Value;
                        }
                        else
                        {
                            Lowpowermodetimeout = "5";
                        }
                    }
                    catch { }
                    try
                    {
                        // Default 1800, written to attribute 1633 through Offmodetimeout when the
                        // attribute is missing.
                        RsmAttribute _Offmodetimeout = reader.GetAttribute(1633);
                        if ((_Offmodetimeout != null))
                        {
                            Offmodetimeout = _Offmodetimeout.Value;
                        }
                        else
                        {
                            Offmodetimeout = "1800";
                        }
                    }
                    catch { }

                    try
                    {
                        // Assigned to the field, not the property, so neither the value read nor
                        // the default of 21 is written to the reader. SameTagReporting is
                        // announced with the flags below.
                        RsmAttribute _ReconnectHostValue = reader.GetAttribute(NUM_RFID_SAME_TAG_TO);
                        if ((_ReconnectHostValue != null))
                        {
                            _SameTagReporting = _ReconnectHostValue.Value;
                        }
                        else
                        {
                            _SameTagReporting = "21";
                        }
                    }
                    catch { }

                    try
                    {
                        // Default 300, written to attribute 2064 through RFIDmoduleofftime when
                        // the attribute is missing.
                        RsmAttribute _RFIDmoduleofftime = reader.GetAttribute(2064);
                        if ((_RFIDmoduleofftime != null))
                        {
                            RFIDmoduleofftime = _RFIDmoduleofftime.Value;
                        }
                        else
                        {
                            RFIDmoduleofftime = "300";
                        }
                    }
                    catch { }
                    try
                    {
                        // Read before attribute 610 so that, when the timeout is disabled below,
                        // the "0" assigned there replaces this value.
                        RsmAttribute _Discoverabletimeout = reader.GetAttribute(1631);
                        if ((_Discoverabletimeout != null))
                        {
                            Discoverabletimeout = _Discoverabletimeout.Value;
                        }
                        else
                        {
                            Discoverabletimeout = "40";
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        RsmAttribute _DiscTimeout = reader.GetAttribute(610);
                        if ((_DiscTimeout != null))
                        {
                            // "true" or "1" selects ENABLE. Any other value selects DISABLE, which
                            // through the setters writes 610 as "0" and the timeout attribute 1631
                            // as "0". A missing attribute selects ENABLE.
                            if ((_DiscTimeout.Value == "true") || (_DiscTimeout.Value == "1"))
                            {
                                SelectedEnableDiscTimeout = "ENABLE";
                                IsEnable = true;
                            }
                            else
                            {
                                SelectedEnableDiscTimeout = "DISABLE";
                                Discoverabletimeout = "0";
                                IsEnable = false;
                            }
                        }
                        else
                        {
                            SelectedEnableDiscTimeout = "ENABLE";
                            IsEnable = true;
                        }
                        _prevselectedEnableDiscTimeout = SelectedEnableDiscTimeout;
                    }
                    catch
                    {

                    }

                    // These notifications cover the values that were set through fields above; the
                    // values set through properties were announced by their own setters. Raising
                    // them after all reads refreshes those bindings in one pass.
                    RaisePropertyChanged("ReportUniqueTags");
                    RaisePropertyChanged("DisableDynamicPower");
                    RaisePropertyChanged("EnableDynamicPower");
                    RaisePropertyChanged("BeepMedium");
                    RaisePropertyChanged("BeepLow");
                    RaisePropertyChanged("BeepHigh");
                    RaisePropertyChanged("BeepQuite");
                    RaisePropertyChanged("ScannerBeepMedium");
                    RaisePropertyChanged("ScannerBeepLow");
                    RaisePropertyChanged("ScannerBeepHigh");
                    RaisePropertyChanged("ScannerBeepQuite");
                    RaisePropertyChanged("SameTagReporting");
                    RaisePropertyChanged("BarcodeMode");
                    RaisePropertyChanged("RfidMode");
                    try
                    {
                        try
                        {
                            // Attribute 383 "17" shows HID-Keyboard; any other value, or a missing
                            // attribute, shows SPP and Mfi Combo. The chained assignment also
                            // records it as the last confirmed Bluetooth mode, which
                            // BTHostModeSwitchAction compares against.
                            RsmAttribute _BTModeVal = reader.GetAttribute(383);
                            if ((_BTModeVal != null))
                            {
                                if (_BTModeVal.Value == "17")
                                {//Keyboard
                                    previousBTHostValue = SelectedBTModeSwitch = "HID-Keyboard";
                                }
                                else
                                {
                                    previousBTHostValue = SelectedBTModeSwitch = "SPP and Mfi Combo";
                                }
                            }
                            else
                            {
                                previousBTHostValue = SelectedBTModeSwitch = "SPP and Mfi Combo";
                            }
                        }
                        catch { }
                        try
                        {
                            // Attribute 20010 is written before attribute 135 is read. If that
                            // write throws, the whole USB mode read is skipped and the selection
                            // keeps its earlier value.
                            reader.SetAttribute(20010, "B", "1");
                            RsmAttribute _USBModeVal = reader.GetAttribute(135);
                            if ((_USBModeVal != null))
                            {
                                // Takes the two characters at offsets 14 and 15 as a hex byte;
                                // Convert.ToInt64 with base 16 accepts the added "0x" prefix. For
                                // "03" dt is 3 and the view shows HID-Keyboard. For "0E" dt is 14
                                // and any dt other than 3 shows SSI over CDC. A value shorter than
                                // 16 characters makes Substring throw, which leaves the USB
                                // selection unset.
                                byte dt = Convert.ToByte(Convert.ToInt64(_USBModeVal.Value.Substring(14, 2).Insert(0, "0x"), 16));
                                if (dt == 3)
                                {
                                    previousUSBHostValue = SelectedUSBModeSwitch = "HID-Keyboard";
                                }
                                else
                                {
                                    previousUSBHostValue = SelectedUSBModeSwitch = "SSI over CDC";
                                }
                            }
                            else
                            {
                                // A missing attribute 135 shows HID-Keyboard and records it as
                                // confirmed, so a later request for HID is refused as already
                                // done.
                                previousUSBHostValue = SelectedUSBModeSwitch = "HID-Keyboard";
                            }
                        }
                        catch { }
                    }
                    catch { }
                }
                catch (Exception ex)
                {
                    // The load runs off the UI thread, so the error dialog is shown through the
                    // dispatcher. Invoke blocks the load until the user closes the dialog.
                    Dispatcher.Invoke(() =>
                    {
                        showMessage("Error in loading HH GeneralSettings page." + ex.Message, "Error");
                    });
                    IsBusy(false);
                }

            }
            // Reached whether or not a reader was selected, and after the catch block too; it sets
            // DisableUI back to true.
            IsBusy(false);
        }
        #endregion

        #region Private Methods

        #region showMessage
        /// <summary>
        /// Shows an OK dialog with the error icon whatever msgType is; msgType is only passed
        /// through to the dialog. Its one caller wraps it in Dispatcher.Invoke.
        /// </summary>
        private void showMessage(string msg, string msgType)
        {
            MessageBoxDialog msgBox =
                new MessageBoxDialog(msg, msgType,
                          MessageBoxButtonEx.OK,
                          MessageBoxImageEx.Error);
            // If attaching the dialog to the main window throws, it is centred on the screen
            // instead. Either way ShowDialog then blocks until the dialog is closed.
            try
            {
                msgBox.Owner = Application.Current.MainWindow;
                msgBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch
            {
                msgBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            msgBox.ShowDialog();
        }
        #endregion

        #endregion

        #region Properties

        #region BatchModeList

        private ObservableCollection<string> _batchModeList;

        /// <summary>
        /// Replacing a list raises the change for that list only. The current selection string is
        /// not checked against the new entries.
        /// </summary>
        public ObservableCollection<string> BatchModeList
        {
            get { return _batchModeList; }
            set
            {
                _batchModeList = value;
                RaisePropertyChanged("BatchModeList");
            }
        }
        private ObservableCollection<string> _usbBatchModeList;

        public ObservableCollection<string> USBBatchModeList
        {
            get { return _usbBatchModeList; }
            set
            {
                _usbBatchModeList = value;
                RaisePropertyChanged("USBBatchModeList");
            }
        }
        private ObservableCollection<string> _iosEjectList;

        public ObservableCollection<string> iosEjectList
        {
            get { return _iosEjectList; }
            set
            {
                _iosEjectList = value;
                RaisePropertyChanged("iosEjectList");
            }
        }
        #endregion
        #region SelectedBeepReconnectList

        private string _selectedBeepReconnectList;

        public string SelectedBeepReconnectList
        {
            get { return _selectedBeepReconnectList; }
            set
            {
                // The field is stored before the reader write, so if SetAttribute throws, the new
                // value is kept but no change notification is raised.
                _selectedBeepReconnectList = value;
                // Any value other than "DISABLE BEEP", null included, writes "1".
                if (value == "DISABLE BEEP")
                {
                    reader.SetAttribute(559, "F", "0");
                }
                else
                {
                    reader.SetAttribute(559, "F", "1");
                }
                RaisePropertyChanged("SelectedBeepReconnectList");
            }
        }
        #endregion

        #region SelectedReconnectHost

        private string _selectedReconnectHost;

        public string SelectedReconnectHost
        {
            get { return _selectedReconnectHost; }
            set
            {
                _selectedReconnectHost = value;
                // Strings are matched exactly. Anything other than the first two entries, null
                // included, writes "2".
                if (value == "Never Attempt Reconnect")
                {
                    reader.SetAttribute(604, "B", "0");
                }
                else if (value == "Attempt Reconnect on Data")
                {
                    reader.SetAttribute(604, "B", "1");
                }
                else
                {
                    reader.SetAttribute(604, "B", "2");
                }
                RaisePropertyChanged("SelectedReconnectHost");
            }
        }
        #endregion
        #region SelectedEnableDiscTimeout

        private string _selectedEnableDiscTimeout;

        public string SelectedEnableDiscTimeout
        {
            get { return _selectedEnableDiscTimeout; }
            set
            {
                _selectedEnableDiscTimeout = value;
                // Enabling writes 610 as "1" and restores a zero timeout to 40 only when the
                // previous selection was DISABLE. Example: DISABLE sets and writes the timeout as
                // "0", and a following ENABLE sees "0" with previous DISABLE and writes "40" to
                // attribute 1631. A zero timeout whose previous selection was ENABLE stays at 0.
                if (value == "ENABLE")
                {
                    reader.SetAttribute(610, "F", "1");
                    IsEnable = true;
                    //If timeout is diable make it to 40 by default
                    if (Discoverabletimeout == "0" && _prevselectedEnableDiscTimeout == "DISABLE")
                    {
                        Discoverabletimeout = "40";
                    }
                }
                else
                {
                    // Disabling forces the timeout to "0" through Discoverabletimeout, which also
                    // writes attribute 1631. IsEnable false reports the disabled state to
                    // bindings.
                    reader.SetAttribute(610, "F", "0");
                    IsEnable = false;
                    Discoverabletimeout = "0";
                }
                // Updated only after the comparison above, so the check sees the previous
                // selection.
                _prevselectedEnableDiscTimeout = value;
                RaisePropertyChanged("SelectedEnableDiscTimeout");
            }
        }
        #endregion
        #region SelectedBatchModeList

        private string _selectedBatchModeList;

        public string SelectedBatchModeList
        {
            get { return _selectedBatchModeList; }
            set
            {
                _selectedBatchModeList = value;
                // Compares the stored field. Any value other than AUTO or DISABLE, null included,
                // sets BATCH_MODE.ENABLE.
                if (_selectedBatchModeList == "AUTO")
                {
                    reader.Config.BatchModeConfig = BATCH_MODE.AUTO;
                }
                else if (_selectedBatchModeList == "DISABLE")
                {
                    reader.Config.BatchModeConfig = BATCH_MODE.DISABLE;
                }
                else
                {
                    reader.Config.BatchModeConfig = BATCH_MODE.ENABLE;
                }
                RaisePropertyChanged("SelectedBatchModeList");
            }
        }
        #endregion
        #region SelectedUSBBatchModeList

        private string _selectedUSBBatchModeList;

        public string SelectedUSBBatchModeList

        {
            get { return _selectedUSBBatchModeList; }
            set
            {
                _selectedUSBBatchModeList = value;
                // DISABLE writes 2325 as "0" and any other value writes "2"; "1" is never written.
                // The same value is mirrored into HHReader.USBBatchMode, creating the RsmAttribute
                // when it is null, so this setter needs reader to be an HHReader.
                if (_selectedUSBBatchModeList == "DISABLE")
                {
                    reader.SetAttribute(2325, "B", "0");
                    if (((HHReader)reader).USBBatchMode == null)
                    {
                        ((HHReader)reader).USBBatchMode = new RsmAttribute();
                    }
                    ((HHReader)reader).USBBatchMode.Value = "0";
                }
                else
                {
                    reader.SetAttribute(2325, "B", "2");
                    if (((HHReader)reader).USBBatchMode == null)
                    {
                        ((HHReader)reader).USBBatchMode = new RsmAttribute();
                    }
                    ((HHReader)reader).USBBatchMode.Value = "2";
                }
                RaisePropertyChanged("SelectedUSBBatchModeList");
            }
        }
        #endregion
        #region SelectedIOSEjectMode

        private string _selectediosEjectList;

        public string SelectediosEjectList
        {
            get { return _selectediosEjectList; }
            set
            {
                _selectediosEjectList = value;
                // Only the exact text "ENABLE" writes "1"; anything else writes "0".
                if (value == "ENABLE")
                {
                    reader.SetAttribute(1114, "F", "1");
                }
                else
                {
                    reader.SetAttribute(1114, "F", "0");
                }
                RaisePropertyChanged("SelectediosEjectList");
            }
        }
        #endregion
        #region USBHostModeList

        private ObservableCollection<string> _uSBHostModeList;

        public ObservableCollection<string> USBHostModeList
        {
            get { return _uSBHostModeList; }
            set
            {
                _uSBHostModeList = value;
                RaisePropertyChanged("USBHostModeList");
            }
        }
        #endregion

        #region SelectedUSBHostMode

        private string _selectedUSBHostMode;

        /// <summary>
        /// Setting this only records the choice. The reader changes only when
        /// SwitchToUSBHIDModeAction runs, which compares this choice with previousUSBHostValue.
        /// </summary>
        public string SelectedUSBModeSwitch
        {
            get { return _selectedUSBHostMode; }
            set
            {
                _selectedUSBHostMode = value;
                RaisePropertyChanged("SelectedUSBModeSwitch");
            }
        }
        #endregion

        #region BeepReconnectList

        private ObservableCollection<string> _beepReconnectList;

        public ObservableCollection<string> BeepReconnectList
        {
            get { return _beepReconnectList; }
            set
            {
                _beepReconnectList = value;
                RaisePropertyChanged("BeepReconnectList");
            }
        }
        #endregion
        #region ReconnectHostList

        private ObservableCollection<string> _reconnectHostList;

        public ObservableCollection<string> ReconnectHostList
        {
            get { return _reconnectHostList; }
            set
            {
                _reconnectHostList = value;
                RaisePropertyChanged("ReconnectHostList");
            }
        }
        #endregion
        #region EnableDiscTimeoutList

        private ObservableCollection<string> _EnableDiscTimeoutList;

        public ObservableCollection<string> EnableDiscTimeoutList
        {
            get { return _EnableDiscTimeoutList; }
            set
            {
                _EnableDiscTimeoutList = value;
                RaisePropertyChanged("EnableDiscTimeoutList");
            }
        }
        #endregion
        #region BTHostModeList

        private ObservableCollection<string> _bTHostModeList;

        public ObservableCollection<string> BTHostModeList
        {
            get { return _bTHostModeList; }
            set
            {
                _bTHostModeList = value;
                RaisePropertyChanged("BTHostModeList");
            }
        }
        #endregion

        #region SelectedBTHostMode

        private string _selectedBTHostMode;

        /// <summary>
        /// Only records the choice; BTHostModeSwitchAction compares it with previousBTHostValue and
        /// performs the write.
        /// </summary>
        public string SelectedBTModeSwitch
        {
            get { return _selectedBTHostMode; }
            set
            {
                _selectedBTHostMode = value;
                RaisePropertyChanged("SelectedBTModeSwitch");
            }
        }
        #endregion

        /// <summary>
        /// The last confirmed host modes. They are set at load and after a successful switch, never
        /// after a failed one, so a failed switch can be retried with the same selection.
        /// </summary>
        private string previousBTHostValue;
        private string previousUSBHostValue;


        #region EConnexList

        private ObservableCollection<string> _EConnexList;

        public ObservableCollection<string> EConnexList
        {
            get { return _EConnexList; }
            set
            {
                _EConnexList = value;
                RaisePropertyChanged("EConnexList");
            }
        }
        #endregion
        #region EConnexChargeList

        private ObservableCollection<string> _EConnexChargeList;

        public ObservableCollection<string> EConnexChargeList
        {
            get { return _EConnexChargeList; }
            set
            {
                _EConnexChargeList = value;
                RaisePropertyChanged("EConnexChargeList");
            }
        }
        #endregion
        #region SelectedEConnex
        string _SelectedEConnex;
        public string SelectedEConnex
        {
            get
            {
                return _SelectedEConnex;
            }
            set
            {
                // Stores and announces only; no reader write happens here.
                _SelectedEConnex = value;
                RaisePropertyChanged("SelectedEConnex");
            }
        }
        #endregion
        #region SelectedEConnexCharge
        string _SelectedEConnexCharge;
        public string SelectedEConnexCharge
        {
            get
            {
                return _SelectedEConnexCharge;
            }
            set
            {
                _SelectedEConnexCharge = value;
                // Only "DISABLE" writes "0"; any other value, null included, writes "1".
                if (_SelectedEConnexCharge == "DISABLE")
                {
                    reader.SetAttribute(NUM_ECONNEX_CHARGE_ENABLE, "B", "0");
                }
                else
                {
                    reader.SetAttribute(NUM_ECONNEX_CHARGE_ENABLE, "B", "1");
                }
                RaisePropertyChanged("SelectedEConnexCharge");
            }
        }
        #endregion

        /// <summary>
        /// RFID
        /// </summary>
        public bool RfidMode
        {
            get
            {
                return rfidMode;
            }
            set
            {
                rfidMode = value;
                // Both radio properties write the same config value. If a view sets both when
                // switching, the result is the same in either order: choosing barcode sets
                // RfidMode false, which writes BARCODE_MODE, and BarcodeMode true, which writes
                // BARCODE_MODE again.
                reader.Config.TriggerModeConfig = rfidMode ? TRIGGER_MODE.RFID_MODE : TRIGGER_MODE.BARCODE_MODE;
                RaisePropertyChanged("RfidMode");
            }
        }

        /// <summary>
        /// Barcode
        /// </summary>
        public bool BarcodeMode
        {
            get
            {
                return barcodeMode;
            }
            set
            {
                barcodeMode = value;
                reader.Config.TriggerModeConfig = barcodeMode ? TRIGGER_MODE.BARCODE_MODE : TRIGGER_MODE.RFID_MODE;
                RaisePropertyChanged("BarcodeMode");
            }
        }

        public bool TriggerModeShouldEnable
        {
            get
            {
                // Computed on each read from Globals.SelectedReader, not from the reader field, so
                // it can be true before any load.
                if (Globals.SelectedReader != null && Globals.SelectedReader.Scanner != null)
                    return true;

                return false;
            }
        }
        #region Beep Settings

        public bool BeepHigh
        {
            get
            {
                return beepHigh;
            }
            set
            {
                beepHigh = value;
                // Only a true value writes the volume. Clearing this flag writes nothing, so the
                // reader keeps the volume of whichever flag was last set true.
                if (value) SetBeepLevel("High");
                RaisePropertyChanged("BeepHigh");
            }
        }

        public bool ScannerBeepHigh
        {
            get
            {
                return scannerBeepHigh;
            }
            set
            {
                scannerBeepHigh = value;
                // Stored and announced only; this setter does not call SetScannerBeepLevel.
                RaisePropertyChanged("ScannerBeepHigh");
            }
        }

        public bool BeepLow
        {
            get
            {
                return beepLow;
            }
            set
            {
                beepLow = value;
                if (value) SetBeepLevel("Low");
                RaisePropertyChanged("BeepLow");
            }
        }

        public bool ScannerBeepLow
        {
            get
            {
                return scannerBeepLow;
            }
            set
            {
                scannerBeepLow = value;
                RaisePropertyChanged("ScannerBeepLow");
            }
        }

        public bool BeepMedium
        {
            get
            {
                return beepMedium;
            }
            set
            {
                beepMedium = value;
                if (value) SetBeepLevel("Medium");
                RaisePropertyChanged("BeepMedium");
            }
        }

        public bool ScannerBeepMedium
        {
            get
            {
                return scannerBeepMedium;
            }
            set
            {
                scannerBeepMedium = value;
                RaisePropertyChanged("ScannerBeepMedium");
            }
        }

        public bool BeepQuite
        {
            get
            {
                return beepQuite;
            }
            set
            {
                beepQuite = value;
                if (value) SetBeepLevel("Quite");
                RaisePropertyChanged("BeepQuite");
            }
        }

        public bool ScannerBeepQuite
        {
            get
            {
                return scannerBeepQuite;
            }
            set
            {
                scannerBeepQuite = value;
                RaisePropertyChanged("ScannerBeepQuite");
            }
        }
        #endregion


        public string PowerLevel
        {
            get { return powerLevel; }
            // A plain stored value with notification and no reader access; TempLevel works the
            // same way.
            set { powerLevel = value; RaisePropertyChanged("PowerLevel"); }
        }

        /// <summary>
        /// Read Unique Tags
        /// </summary>
        public bool ReportUniqueTags
        {
            get
            {
                return reportUniqueTags;
            }
            set
            {
                reportUniqueTags = value;
                // The config is written on every set, even when the value is unchanged.
                reader.Config.ReportUniqueTags = reportUniqueTags;
                RaisePropertyChanged("ReportUniqueTags");
            }
        }

        string _ReconnectAttempts;
        public string ReconnectAttempts
        {
            get
            {
                return _ReconnectAttempts;
            }
            set
            {
                _ReconnectAttempts = value;

                // The string goes to the reader as given, with type code "W"; no parsing or range
                // check happens here.
                reader.SetAttribute(558, "W", value);
                RaisePropertyChanged("ReconnectAttempts");
            }
        }
        string _Lowpowermodetimeout;
        public string Lowpowermodetimeout
        {
            get
            {
                return _Lowpowermodetimeout;
            }
            set
            {
                _Lowpowermodetimeout = value;

                // Same pattern as ReconnectAttempts, for attribute 1632.
                reader.SetAttribute(1632, "W", value);

                RaisePropertyChanged("Lowpowermodetimeout");
            }
        }

        string _Offmodetimeout;
        public string Offmodetimeout
        {
            get
            {
                return _Offmodetimeout;
            }
            set
            {
                _Offmodetimeout = value;

                // Same pattern, for attribute 1633.
                reader.SetAttribute(1633, "W", value);

                RaisePropertyChanged("Offmodetimeout");
            }
        }

        string _SameTagReporting;
        public string SameTagReporting
        {
            get
            {
                return _SameTagReporting;
            }
            set
            {
                _SameTagReporting = value;

                // Unlike the other numeric settings, this one is written with type code "B". The
                // load sets the field directly, so only later assignments reach the reader.
                reader.SetAttribute(NUM_RFID_SAME_TAG_TO, "B", value);

                RaisePropertyChanged("SameTagReporting");
            }
        }
        string _RFIDmoduleofftime;
        public string RFIDmoduleofftime
        {
            get
            {
                return _RFIDmoduleofftime;
            }
            set
            {
                _RFIDmoduleofftime = value;

                // Same "W" pattern, for attribute 2064.
                reader.SetAttribute(2064, "W", value);

                RaisePropertyChanged("RFIDmoduleofftime");
            }
        }
        private bool _IsEnable;
        public bool IsEnable
        {
            get { return _IsEnable; }
            set
            {
                // Not tied to the reader. SelectedEnableDiscTimeout and the load keep it equal to
                // whether the discoverable timeout is enabled.
                _IsEnable = value;
                RaisePropertyChanged("IsEnable");
            }
        }

        string _Discoverabletimeout;
        public string Discoverabletimeout
        {
            get
            {
                return _Discoverabletimeout;
            }
            set
            {
                _Discoverabletimeout = value;
                // Written immediately, so the changes SelectedEnableDiscTimeout makes through this
                // property also reach attribute 1631.
                reader.SetAttribute(1631, "W", value);
                RaisePropertyChanged("Discoverabletimeout");
            }
        }

        public string TempLevel
        {
            get { return tempLevel; }
            set { tempLevel = value; RaisePropertyChanged("TempLevel"); }
        }
        /// <summary>
        /// Disable Dynamic Power
        /// </summary>
        public bool DisableDynamicPower
        {
            get
            {
                return disableDynamicPower;
            }
            set
            {
                disableDynamicPower = value;
                // Mirrors EnableDynamicPower. Both map true or false onto the same config value,
                // so the last one set decides the mode.
                reader.Config.DynamicPower = disableDynamicPower ? DYNAMIC_POWER.DISABLE : DYNAMIC_POWER.ENABLE;
                RaisePropertyChanged("DisableDynamicPower");
            }
        }
        /// <summary>
        /// Enable Dynamic Power
        /// </summary>
        public bool EnableDynamicPower
        {
            get
            {
                return enableDynamicPower;
            }
            set
            {
                enableDynamicPower = value;
                reader.Config.DynamicPower = enableDynamicPower ? DYNAMIC_POWER.ENABLE : DYNAMIC_POWER.DISABLE;
                RaisePropertyChanged("EnableDynamicPower");
            }
        }

        #region Private Methods

        /// <summary>
        /// Called only from the four beeper flag setters, and only when a flag becomes true.
        /// </summary>
        private void SetBeepLevel(string beepLevel)
        {
            // Matches exactly, including the spelling "Quite" used by BeepQuite; any other string
            // changes nothing.
            switch (beepLevel)
            {
                case "High":
                    reader.Config.BeeperVolume = BEEPER_VOLUME.HIGH_BEEP;
                    break;
                case "Low":
                    reader.Config.BeeperVolume = BEEPER_VOLUME.LOW_BEEP;
                    break;
                case "Medium":
                    reader.Config.BeeperVolume = BEEPER_VOLUME.MEDIUM_BEEP;
                    break;
                case "Quite":
                    reader.Config.BeeperVolume = BEEPER_VOLUME.QUIET_BEEP;
                    break;
            }
        }
        private void SetScannerBeepLevel(string scannerbeepLevel)
        {
            // Writes scanner attribute "140" through reader.Scanner, so it needs a reader with a
            // non-null Scanner. The codes are High "0", Medium "1", Low "2" and Quite "3", which
            // is not the order of the cases.
            switch (scannerbeepLevel)
            {
                case "High":
                    reader.Scanner.SetAttributeValue("140", "B", "0");
                    break;
                case "Low":
                    reader.Scanner.SetAttributeValue("140", "B", "2");
                    break;
                case "Medium":
                    reader.Scanner.SetAttributeValue("140", "B", "1");
                    break;
                case "Quite":
                    reader.Scanner.SetAttributeValue("140", "B", "3");
                    break;
            }
        }
        //Switch to usb hid
        public void SwitchToUSBHIDModeAction()
        {
            // The selection is compared against the mode last recorded (at load or after a
            // successful switch). If they are the same,
            // no write is made and the user is told.
            if (_selectedUSBHostMode == previousUSBHostValue)
            {
                // Before any load both values are null, so the request is refused here and the
                // message names an empty mode.
                Dispatcher.Invoke(() =>
                {
                    MessageBoxEx.Show("Device already in " + previousUSBHostValue + " mode!", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                });
                return;
            }
            // Any selection other than HID-Keyboard goes to SSI over CDC. The first task only
            // raises the busy state; the switch runs as a continuation after it, and ContinueWith
            // with no options runs whether the first task succeeded or faulted.
            if (_selectedUSBHostMode == "HID-Keyboard")
            {
                Task.Factory.StartNew(() =>
                {
                    IsBusy(true);
                }).ContinueWith(t =>
                {
                    SwitchToUSBHIDMode();
                });
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    IsBusy(true);
                }).ContinueWith(t =>
                {
                    SwitchToUSBSSICDCMode();
                });
            }
        }
        /// <summary>
        /// Switch to HID-USB mode
        /// </summary>
        void SwitchToUSBHIDMode()
        {
            // Rewrites only the two hex characters at positions 14–15 (the same byte read at load)
            // to 03 and keeps the rest of the value unchanged. A missing attribute or a value
            // shorter than 16 characters is reported as a failed switch.
            string _attValue = reader.GetAttribute(135)?.Value;
            // Attribute 135 is read again here, so every byte outside offsets 14 and 15 is
            // whatever the reader holds now, not what the load saw.
            bool iRet = false;
            if (_attValue != null && _attValue.Length >= 16)
            {
                _attValue = _attValue.Substring(0, 14) + "03" + _attValue.Substring(16);
                iRet = reader.SetAttribute(135, "A", _attValue);
            }
            // Over Bluetooth the worker waits five seconds after the write before reporting,
            // whether or not the write succeeded.
            if (reader.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.BLUETOOTH)
            {
                System.Threading.Thread.Sleep(5000);
            }
            // Only a successful write updates previousUSBHostValue. The message depends on whether
            // the current link is USB_HID; on any other link the user is told the device will
            // disconnect.
            if (iRet)
            {
                previousUSBHostValue = "HID-Keyboard";
                Dispatcher.Invoke(() =>
                {
                    if (reader.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.USB_HID)
                    {
                        MessageBoxEx.Show("Device switched to HID mode successfully.", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                    }
                    else
                    {
                        MessageBoxEx.Show("Device switched to HID mode successfully.This will disconnect the device from the app.", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                    }
                });
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    MessageBoxEx.Show("Switching to HID mode failed!", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                });
            }
            IsBusy(false);
        }
        /// <summary>
        /// Switch to USB-SSI over device CDC
        /// </summary>
        void SwitchToUSBSSICDCMode()
        {
            string _attValue = reader.GetAttribute(135)?.Value;
            bool iRet = false;
            if (_attValue != null && _attValue.Length >= 16)
            {
                // Same steps as SwitchToUSBHIDMode but with "0E" at offsets 14 and 15, which the
                // load reads back as 14 and shows as SSI over CDC. Here the success message does
                // not depend on the link type.
                _attValue = _attValue.Substring(0, 14) + "0E" + _attValue.Substring(16);
                iRet = reader.SetAttribute(135, "A", _attValue);
            }
            if (reader.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.BLUETOOTH)
            {
                System.Threading.Thread.Sleep(5000);
            }
            if (iRet)
            {
                previousUSBHostValue = "SSI over CDC";
                Dispatcher.Invoke(() =>
                {
                    MessageBoxEx.Show("Device switched to USB-SSI over CDC successfully.", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                });
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    MessageBoxEx.Show("Switched to USB-SSI over CDC failed!", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                });
            }
            IsBusy(false);
        }

        //Switch to BT HID 
        public void BTHostModeSwitchAction()
        {
            // The same guard as for USB: equal strings, including both null before a load, end in
            // a message and no write.
            if (_selectedBTHostMode == previousBTHostValue)
            {
                Dispatcher.Invoke(() =>
                {
                    MessageBoxEx.Show("Device is already in " + previousBTHostValue + " mode!", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                });
                return;
            }
            // Any selection other than HID-Keyboard runs SwitchToBTSPPMode.
            if (_selectedBTHostMode == "HID-Keyboard")
            {
                Task.Factory.StartNew(() =>
                {
                    IsBusy(true);
                }).ContinueWith(t =>
                {
                    SwitchToBTHIDMode();
                });
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    IsBusy(true);
                }).ContinueWith(t =>
                {
                    SwitchToBTSPPMode();
                });
            }
        }

        public void SwitchToBTHIDMode()
        {
            // Writes 383 as "17", the value the load reads as HID-Keyboard. Unlike the USB
            // switches, it does not read the attribute first.
            bool iRes = reader.SetAttribute(383, "B", "17");
            if (iRes)
            {
                previousBTHostValue = ("HID-Keyboard");
                Dispatcher.Invoke(() =>
                {
                    // All of this runs inside Dispatcher.Invoke, so on a Bluetooth link the
                    // message box, the one-second sleep and Disconnect all happen on the UI
                    // thread. Exceptions from them are swallowed.
                    try
                    {
                        if (reader.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.BLUETOOTH)
                        {
                            MessageBoxEx.Show("Switched to BT-HID mode successfully.This will disconnect the device from the app.", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                            System.Threading.Thread.Sleep(1000);
                            reader.Disconnect();
                        }
                        else
                        {
                            MessageBoxEx.Show("Switched to BT-HID mode successfully.", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                        }
                    }
                    catch { }
                });
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    MessageBoxEx.Show("Failed to Switch to BT-HID!", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                });
            }
            IsBusy(false);
        }


        public void SwitchToBTSPPMode()
        {
            // Writes 383 as "25". The load shows any value other than "17" as SPP and Mfi Combo,
            // so this reads back as that mode. No disconnect follows on any link.
            bool iRes = reader.SetAttribute(383, "B", "25");
            if (iRes)
            {
                previousBTHostValue = "SPP and Mfi Combo";
                Dispatcher.Invoke(() =>
                {
                    MessageBoxEx.Show("Switched to BT-SPP mode successfully.", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                });
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    MessageBoxEx.Show("Failed to Switch to BT-SPP!", "General", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                });
            }
            IsBusy(false);
        }


        #endregion


        /// <summary>
        /// An inverted busy flag: true when idle and false while a load or switch is running.
        /// </summary>
        public bool DisableUI { get; set; }
        private void IsBusy(bool isBusy)
        {
            // IsBusy(true) makes DisableUI false and IsBusy(false) makes it true, and each call
            // notifies bindings.
            DisableUI = !isBusy;
            RaisePropertyChanged("DisableUI");
        }

        #endregion
    }
}
