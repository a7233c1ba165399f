/*
 * Backs a serial port settings screen for an RFID reader. It reads the reader's current serial
 * settings, shows them as bindable strings and flags, checks user input and writes a new
 * configuration back. LoadInit starts two background chains: one fetches the configuration through
 * GetSerialConfig and the other fetches the pending-change message through ShowMessage. The three
 * mode flags map to numeric modes 0, 1 and 2, and choosing push mode either loads the reader's own
 * push values or fills in defaults. On save, IsValid gates SaveSettings, which rebuilds the
 * comma-separated inventory string and the metadata bit mask that FillPushDataValues parses, so
 * both must keep the same layout and bit order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Input;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using rfid.api;
using System.Collections.ObjectModel;

namespace RFIDReaderTool.Configuration.ViewModel
{
    /// <summary>
    /// CustomBinder resolves a serialized type by loading the named assembly
    /// and looking the type up in it.
    /// </summary>
    sealed class CustomBinder : SerializationBinder
    {
        /// <summary>
        /// Loads the given assembly and returns the named type from it.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Assembly.Load throws when the named assembly cannot be loaded, and Assembly.GetType
            // returns null rather than throwing when the type name is not found in it.
            return System.Reflection.Assembly.Load(assemblyName).GetType(typeName);
        }
    }

    /// <summary>
    /// View model for the serial settings screen. It raises change notifications through the base
    /// class and implements IDataErrorInfo, so bound fields can show the messages built in
    /// OnValidate.
    /// </summary>
    public class SerialPortConfigurationViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Backing value for Error. OnValidate sets it to "Error" or null after every check, so it
        /// reflects only the column that was validated last.
        /// </summary>
        private string _error;

        private ObservableCollection<string> _lstSerialPorts;
        private ObservableCollection<string> _lstBaudRate;
        private ObservableCollection<string> _lstDataBits;
        private ObservableCollection<string> _lstParity;
        private ObservableCollection<string> _lstFlowControl;
        private ObservableCollection<string> _lstStopBits;
        /// <summary>
        /// Selected values are held as the same strings that appear in the option lists.
        /// SaveSettings later converts baud rate, data bits and stop bits with Convert.ToUInt32.
        /// </summary>
        private string _selectedPort;
        private string _selectedBaudRate;
        private string _selectedDataBits;
        private string _selectedParity;
        private string _selectedFlowControl;
        private string _selectedStopBits;

        /// <summary>
        /// Mode flags for debug, free and push. SaveSettings checks push first, then free, and
        /// falls back to debug mode 0 when neither is set.
        /// </summary>
        private bool _isDebugPortSelected;
        private bool _isFreePortSelected;
        private bool _isPushDataSelected;
        private ObservableCollection<string> _lstStartTrigger;
        private ObservableCollection<string> _lstStopTrigger;
        private ObservableCollection<string> _lstSession;
        private ObservableCollection<string> _lstPorts;
        /// <summary>
        /// Trigger arguments and the reporting period are kept as raw strings, so OnValidate can
        /// flag empty ones and SaveSettings can copy them unchanged into the inventory string.
        /// </summary>
        private string _AfterNumOfTags;
        private string _NumOfRounds;

        /// <summary>
        /// Holds the first reader message that mentions the serial port, or an empty string. Set by
        /// ShowMessage.
        /// </summary>
        private string _uncommitMessage;
        private string _Session;
        private string _StartTrigger;
        private string _StopTrigger;
        private string _PortStartTrigger;
        private string _PeriodicReporting;
        private string _PortStopTrigger;
        private string _TimeDelayStartTrigger;
        private string _TimeDelayStopTrigger;
        private bool _isAutoStart;
        private bool _isEPC;
        private bool _isPC;
        private bool _isAntenna;
        private bool _isRSSI;
        private bool _isSeenCount;
        private bool _isTimeStamp;
        private bool _isPhase;
        private bool _isChannelIndex;

        /// <summary>
        /// Last configuration read from the reader. The field initializer runs before the
        /// constructor body, so the IsPushDataSelected setter can read Mode before GetSerialConfig
        /// has replaced this object.
        /// </summary>
        private SerialPortConfig serialPortConfig = new SerialPortConfig();

        /// <summary>
        /// Property names checked by IsValid. Each must match a property name exactly, because
        /// IsValid raises notifications with these strings and OnValidate compares columnName
        /// against the same text.
        /// </summary>
        string[] ValidateProperties = { "PeriodicReporting", "TimeDelayStartTrigger", "TimeDelayStopTrigger", "AfterNumOfTags", "NumOfRounds" };

        public SerialPortConfigurationViewModel()
        {
            // Display strings for the trigger lists. GetTriggerUICode and GetTriggerUICodeTOValue
            // translate between these and the short codes stored on the reader, so any text
            // changed here must also change there.
            _lstStartTrigger = new ObservableCollection<string>();
            _lstStartTrigger.Add("Immediate");
            _lstStartTrigger.Add("Time Delay");
            _lstStartTrigger.Add("GPI Trigger");
            _lstStartTrigger.Add("Periodic Trigger");
            _lstStopTrigger = new ObservableCollection<string>();
            _lstStopTrigger.Add("Time Delay");
            _lstStopTrigger.Add("GPI Trigger");
            _lstStopTrigger.Add("Tag Observation");
            _lstStopTrigger.Add("N Round(s)");
            _lstBaudRate = new ObservableCollection<string>();
            _lstBaudRate.Add("110");
            _lstBaudRate.Add("110");
            _lstBaudRate.Add("600");
            _lstBaudRate.Add("1200");
            _lstBaudRate.Add("2400");
            _lstBaudRate.Add("4800");
            _lstBaudRate.Add("9600");
            _lstBaudRate.Add("19200");
            _lstBaudRate.Add("38400");
            _lstBaudRate.Add("57600");
            _lstBaudRate.Add("115200");
            _lstParity = new ObservableCollection<string>();
            _lstParity.Add("none");
            _lstParity.Add("odd");
            _lstParity.Add("even");
            _lstDataBits = new ObservableCollection<string>();
            _lstDataBits.Add("7");
            _lstDataBits.Add("8");
            _lstFlowControl = new ObservableCollection<string>();

            _lstFlowControl.Add("none");
            _lstFlowControl.Add("hardware");
            // The escaped backslash makes the stored text xon\xoff with a single backslash.
            _lstFlowControl.Add("xon\\xoff");
            _lstStopBits = new ObservableCollection<string>();
            _lstStopBits.Add("1");
            _lstStopBits.Add("2");
            _lstSession = new ObservableCollection<string>();
            _lstSession.Add("S1");
            _lstSession.Add("S2");
            _lstSession.Add("S3");
            // The GPI port list depends on the selected reader: four ports when its model text
            // contains "9600", otherwise two, which also covers the case where no reader is
            // selected.
            if (Globals.SelectedReader != null && Globals.SelectedReader.Model.ToString().Contains("9600"))
            {
                _lstPorts = new ObservableCollection<string>();
                _lstPorts.Add("1");
                _lstPorts.Add("2");
                _lstPorts.Add("3");
                _lstPorts.Add("4");
            }
            else
            {
                _lstPorts = new ObservableCollection<string>();
                _lstPorts.Add("1");
                _lstPorts.Add("2");
            }

            // Assigning the properties, not the fields, runs their setters. IsFreePortSelected =
            // true fills in 115200 baud, 8 data bits, no parity, 1 stop bit and hardware flow
            // control, and IsBusy(false) leaves DisableUI true.
            InventoryControl = "";
            TagMetaData = 0;
            IsDebugPortSelected = false;
            IsFreePortSelected = true;
            IsPushDataSelected = false;
            IsBusy(false);
        }

        /// <summary>
        /// Make the screen ready to get the data from Reader. 
        /// Show some indication for the user that this window is loading and contetnts will be ready shortly.
        /// </summary>
        public void LoadInit()
        {
            // Both chains run on thread-pool threads and are not ordered against each other. Each
            // one marks the screen busy first, and only the GetSerialConfig chain ends by clearing
            // the busy state.
            Task.Factory.StartNew(() =>
            {
                IsBusy(true);
            }).ContinueWith(t =>
            {
                GetSerialConfig();
            });

            Task.Factory.StartNew(() =>
            {
                IsBusy(true);
            }).ContinueWith(t =>
            {
                // ShowMessage does not touch the busy state, so this chain leaves clearing it to
                // GetSerialConfig.
                ShowMessage();
            });
        }

        #region [Private Methods]

        /// <summary>
        /// Picks the first uncommitted reader message whose text contains "Serial Port". A null or
        /// empty list, or no match, leaves UncommitMessage empty.
        /// </summary>
        public void ShowMessage()
        {
            try
            {
                // Cleared first so a stale message does not stay on screen if the reader call
                // throws.
                UncommitMessage = "";
                List<string> lstMessages = Globals.SelectedReader.GetUncommitedMessage();
                int index = 0;
                if (lstMessages != null && lstMessages.Count >= 1)
                {
                    foreach (string strMessage in lstMessages)
                    {
                        if (strMessage.Contains("Serial Port"))
                        {
                            // index counts the loop position, so lstMessages[index] is the same
                            // string as strMessage. Returning here keeps the first match rather
                            // than the last.
                            UncommitMessage = lstMessages[index];
                            return;
                        }
                        index++;
                    }
                    UncommitMessage = "";
                }
                else
                {
                    UncommitMessage = "";
                }
            }
            catch (Exception exception)
            {
                // Any failure, including a null SelectedReader, is only logged. The message stays
                // at the empty string set above.
                Globals.Log("Failed to get Uncommited Message from reader" + exception.Message);
            }
        }

        /// <summary>
        /// Reads the reader's serial configuration and turns its Mode into one of the three mode
        /// flags. Their setters then fill in the dependent fields.
        /// </summary>
        private void GetSerialConfig()
        {
            try
            {
                IsBusy(true);
                // The read must finish before a mode flag is set, because the IsPushDataSelected
                // setter checks serialPortConfig.Mode to decide between the reader's values and
                // defaults.
                serialPortConfig = Globals.SelectedReader.GetSerialPortConfig();

                switch (serialPortConfig.Mode)
                {
                    // Mode 0 is the debug port, shown with fixed values of 115200 baud, 8 data
                    // bits, hardware flow control, no parity and 1 stop bit.
                    case 0:
                        {
                            IsDebugPortSelected = true;

                            SelectedBaudRate = "115200";
                            SelectedDataBits = "8";
                            SelectedFlowControl = "hardware";
                            SelectedParity = "none";
                            SelectedStopBits = "1";
                            break;
                        }
                    case 1:
                        {

                            // Mode 1 is push data. Because Mode is already 1, this setter calls
                            // FillPushDataValues to load the reader's own settings.
                            IsPushDataSelected = true;
                            break;
                        }
                    case 2:
                        {
                            // Mode 2 is the free port. Any other Mode value sets no flag here.
                            IsFreePortSelected = true;
                            break;
                        }

                }
            }
            catch (Exception exception)
            {
                Globals.Log("Failed to get SerialConfigurations! " + exception.Message);
            }
            // Reached both after a normal run and after a logged failure, so the screen leaves its
            // busy state either way.
            IsBusy(false);
        }


        /// <summary>
        /// Converts a short trigger code from the reader's inventory string into the display text
        /// used in the trigger lists; for example "TAG" becomes "Tag Observation". Unknown codes
        /// fall back to "Immediate".
        /// </summary>
        private string GetTriggerUICode(string triggerValue)
        {
            switch (triggerValue)
            {
                case "Immediate":
                    return "Immediate";
                case "Delay":
                    return "Time Delay";
                case "GPI":
                    return "GPI Trigger";
                case "Periodic":
                    return "Periodic Trigger";
                case "TAG":
                    return "Tag Observation";
                case "Round":
                    return "N Round(s)";
                default:
                    return "Immediate";
            }
        }

        /// <summary>
        /// Loads push-mode fields from serialPortConfig. The inventory string is read as four
        /// comma-separated parts: session, start trigger, stop trigger and reporting period, where
        /// a trigger may carry an argument after a colon. For example "S1,Delay:10000,TAG:100,5"
        /// gives session S1, start Time Delay with 10000, stop Tag Observation after 100 tags, and
        /// period 5.
        /// </summary>
        private void FillPushDataValues()
        {
            // Numeric reader values become strings so they can match entries in the option lists.
            SelectedBaudRate = serialPortConfig.Baudrate.ToString();
            SelectedDataBits = serialPortConfig.Databits.ToString();
            SelectedFlowControl = serialPortConfig.Flowcontrol.ToString();
            SelectedParity = serialPortConfig.Parity.ToString();
            SelectedStopBits = serialPortConfig.Stopbits.ToString();

            if (serialPortConfig.InventoryControl != null && serialPortConfig.InventoryControl != "")
            {
                InventoryControl = serialPortConfig.InventoryControl;
                string[] inventory = serialPortConfig.InventoryControl.Split(',');
                // Split returns at least one element even for text without commas. The reads of
                // elements 1 to 3 need four comma-separated parts, otherwise an
                // IndexOutOfRangeException is thrown; when reached from GetSerialConfig, that
                // exception is caught and logged there.
                if (inventory.Length > 0)
                {

                    SelectedSession = inventory[0]; // 0 = Session

                    // A colon means the trigger carries an argument. For example "GPI:2" sets
                    // StartTrigger to GPI Trigger and PortStartTrigger to "2".
                    if (inventory[1].IndexOf(":") > -1) //1 = Start Trigger
                    {
                        string[] startTrig = inventory[1].Split(':');
                        StartTrigger = GetTriggerUICode(startTrig[0]);
                        // Periodic and Delay both store their argument in TimeDelayStartTrigger,
                        // matching SaveSettings, which writes that same field for both.
                        if (startTrig[0] == "Periodic")
                            TimeDelayStartTrigger = startTrig[1];
                        else if (startTrig[0] == "Delay")
                            TimeDelayStartTrigger = startTrig[1];
                        else if (startTrig[0] == "GPI")
                            PortStartTrigger = startTrig[1];
                    }
                    else
                    {
                        StartTrigger = GetTriggerUICode(inventory[1]);
                    }
                }

                //2 = Stop Trigger
                if (inventory[2].IndexOf(":") > -1)
                {
                    // Splitting on ':' yields the code and its argument. For "Round:3",
                    // StopTrigger becomes N Round(s) and NumOfRounds becomes "3".
                    string[] stopTrig = inventory[2].Split(':');
                    StopTrigger = GetTriggerUICode(stopTrig[0]);
                    if (stopTrig[0] == "Delay")
                        TimeDelayStopTrigger = stopTrig[1];
                    else if (stopTrig[0] == "Round")
                        NumOfRounds = stopTrig[1];
                    else if (stopTrig[0] == "TAG")
                        AfterNumOfTags = stopTrig[1];
                    else if (stopTrig[0] == "GPI")
                        PortStopTrigger = stopTrig[1];
                }
                else
                {
                    StopTrigger = GetTriggerUICode(inventory[2]);
                }

                //3 = Reporting Periodicity
                PeriodicReporting = inventory[3];
            }


            // Assigning IsAutoStart also raises a change for IsAutoStartEnabled, its inverse.
            IsAutoStart = serialPortConfig.IsAutostart;

            // A zero mask leaves every metadata check box as it was. Otherwise each bit sets one
            // box, from bit 0 for EPC up to bit 7 for channel index.
            if (serialPortConfig.TagMetaData != 0)
            {
                TagMetaData = serialPortConfig.TagMetaData;

                //EPC
                uint bitMask = 1;
                // Convert.ToBoolean on an unsigned integer is true for any nonzero value, so each
                // masked result tests one bit. A mask of 9 checks only EPC and RSSI.
                IsEPCSelected = Convert.ToBoolean(serialPortConfig.TagMetaData & bitMask);

                //PC
                bitMask = 2;
                IsPCSelected = Convert.ToBoolean(serialPortConfig.TagMetaData & bitMask);

                //Antenna ID
                bitMask = 4;
                IsAntennaIDSelected = Convert.ToBoolean(serialPortConfig.TagMetaData & bitMask);

                //RSSI
                bitMask = 8;
                IsRSSISelected = Convert.ToBoolean(serialPortConfig.TagMetaData & bitMask);

                //Seen Count
                bitMask = 16;
                IsSeenCountSelected = Convert.ToBoolean(serialPortConfig.TagMetaData & bitMask);

                //Time Stamp
                bitMask = 32;
                IsTimeStampSelected = Convert.ToBoolean(serialPortConfig.TagMetaData & bitMask);

                //Phase
                bitMask = 64;
                IsPhaseSelected = Convert.ToBoolean(serialPortConfig.TagMetaData & bitMask);

                //Channel Index
                bitMask = 128;
                IsChannelIndexSelected = Convert.ToBoolean(serialPortConfig.TagMetaData & bitMask);
            }
        }

        /// <summary>
        /// Inverse of GetTriggerUICode: turns display text back into the short codes that
        /// SaveSettings writes. Unknown text, including null, becomes "Immediate".
        /// </summary>
        private string GetTriggerUICodeTOValue(string triggerValue)
        {
            switch (triggerValue)
            {
                case "Immediate":
                    return "Immediate";
                case "Time Delay":
                    return "Delay";
                case "GPI Trigger":
                    return "GPI";
                case "Periodic Trigger":
                    return "Periodic";
                case "Tag Observation":
                    return "TAG";
                case "N Round(s)":
                    return "Round";
                default:
                    return "Immediate";
            }
        }

        #endregion[Private Methods]

        #region -->Properties

        /// <summary>
        /// Created on first read and cached in _saveCommand, so every binding shares one command
        /// instance that runs SaveAction.
        /// </summary>
        public ICommand SaveCommand
        {
            get 
            { 
                return _saveCommand ?? (_saveCommand =
                    new DelegateCommand(SaveAction, null));
            }
        }

        //Serial Port
        public ObservableCollection<string> LstSerialPorts
        {
            get { return _lstSerialPorts; }
            set
            {
                _lstSerialPorts = value;
                RaisePropertyChanged("LstSerialPorts");
            }
        }

        public string SelectedPort
        {
            get { return _selectedPort; }
            set
            {
                _selectedPort = value;
                RaisePropertyChanged("SelectedPort");
            }
        }

        public ObservableCollection<string> LstBaudRate
        {
            get { return _lstBaudRate; }
            set
            {
                _lstBaudRate = value;
                RaisePropertyChanged("LstBaudRate");
            }
        }

        public string SelectedBaudRate
        {
            get { return _selectedBaudRate; }
            set
            {
                _selectedBaudRate = value;
                RaisePropertyChanged("SelectedBaudRate");
            }
        }

        public ObservableCollection<string> LstDataBits
        {
            get { return _lstDataBits; }
            set
            {
                _lstDataBits = value;
                RaisePropertyChanged("LstDataBits");
            }
        }

        public string SelectedDataBits
        {
            get { return _selectedDataBits; }
            set
            {
                _selectedDataBits = value;
                RaisePropertyChanged("SelectedDataBits");
            }
        }

        public ObservableCollection<string> LstParity
        {
            get { return _lstParity; }
            set
            {
                _lstParity = value;
                RaisePropertyChanged("LstParity");
            }
        }

        public string SelectedParity
        {
            get { return _selectedParity; }
            set
            {
                _selectedParity = value;
                RaisePropertyChanged("SelectedParity");
            }
        }

        public ObservableCollection<string> LstFlowControl
        {
            get { return _lstFlowControl; }
            set
            {
                _lstFlowControl = value;
                RaisePropertyChanged("LstFlowControl");
            }
        }

        /// <summary>
        /// Auto-property without change notification. FillPushDataValues copies the reader's raw
        /// inventory string here.
        /// </summary>
        public string InventoryControl
        {
            get;
            set;
        }

        /// <summary>
        /// Raw metadata mask last read from the reader, or 0 from the constructor. Like
        /// InventoryControl, it raises no change notification.
        /// </summary>
        public uint TagMetaData
        {
            get;
            set;
        }
        /// <summary>
        /// Exposes the GPI port list that the constructor sized from the reader model.
        /// </summary>
        public ObservableCollection<string> LstGPIPorts
        {
            get { return _lstPorts; }
            set
            {
                _lstPorts = value;
                RaisePropertyChanged("LstGPIPorts");
            }
        }

        public string SelectedFlowControl
        {
            get { return _selectedFlowControl; }
            set
            {
                _selectedFlowControl = value;
                RaisePropertyChanged("SelectedFlowControl");
            }
        }

        public ObservableCollection<string> LstStopBits
        {
            get { return _lstStopBits; }
            set
            {
                _lstStopBits = value;
                RaisePropertyChanged("LstStopBits");
            }
        }

        public string SelectedStopBits
        {
            get { return _selectedStopBits; }
            set
            {
                _selectedStopBits = value;
                RaisePropertyChanged("SelectedStopBits");
            }
        }

        /// <summary>
        /// Selecting push mode fills its fields. If the reader already reported Mode 1, its own
        /// settings are loaded; otherwise a full set of defaults is filled in. Clearing the flag
        /// only stores false and leaves the fields as they are.
        /// </summary>
        public bool IsPushDataSelected
        {
            get { return _isPushDataSelected; }

            set
            {
                _isPushDataSelected = value;

                if (_isPushDataSelected)
                {
                    if (serialPortConfig.Mode == 1)
                    {
                        FillPushDataValues();
                    }
                    else
                    {
                        SelectedBaudRate = "115200";
                        SelectedDataBits = "8";
                        SelectedFlowControl = "hardware";
                        SelectedParity = "none";
                        SelectedStopBits = "1";
                        IsAutoStart = true;



                        // The binary text converts to 23, which sets bits 0, 1, 2 and 4. That
                        // checks EPC, PC, antenna ID and seen count and clears RSSI, time stamp,
                        // phase and channel index; SaveSettings would write this back as 23.
                        int metaData = Convert.ToInt32("00010111", 2);
                        IsAntennaIDSelected = Convert.ToBoolean(metaData & 4);
                        IsRSSISelected = Convert.ToBoolean(metaData & 8);
                        IsEPCSelected = Convert.ToBoolean(metaData & 1);
                        IsTimeStampSelected = Convert.ToBoolean(metaData & 32);
                        IsPCSelected = Convert.ToBoolean(metaData & 2);
                        IsSeenCountSelected = Convert.ToBoolean(metaData & 16);
                        IsPhaseSelected = Convert.ToBoolean(metaData & 64);
                        IsChannelIndexSelected = Convert.ToBoolean(metaData & 128);

                        // Saved unchanged, these defaults produce the inventory string
                        // "S1,Immediate,GPI:1,5", since only the fields of the chosen triggers are
                        // written.
                        PeriodicReporting = "5";
                        NumOfRounds = "1";
                        AfterNumOfTags = "100";
                        TimeDelayStartTrigger = "10000";
                        TimeDelayStopTrigger = "10000";
                        IsAutoStart = true;
                        StopTrigger = "GPI Trigger";
                        StartTrigger = "Immediate";
                        SelectedSession = "S1";
                        PortStopTrigger = "1";
                        PortStartTrigger = "2";
                    }
                }

                RaisePropertyChanged("IsPushDataSelected");
            }
        }

        /// <summary>
        /// Setting true forces the fixed serial values. Setting false changes nothing but the flag.
        /// </summary>
        public bool IsDebugPortSelected
        {
            get { return _isDebugPortSelected; }

            set
            {
                _isDebugPortSelected = value;

                if (value)
                {
                    SelectedBaudRate = "115200";
                    SelectedDataBits = "8";
                    SelectedFlowControl = "hardware";
                    SelectedParity = "none";
                    SelectedStopBits = "1";
                }
                RaisePropertyChanged("IsDebugPortSelected");
            }
        }

        /// <summary>
        /// Same fixed serial values as the debug port. The fields are not reset when the flag is
        /// cleared.
        /// </summary>
        public bool IsFreePortSelected
        {
            get { return _isFreePortSelected; }
            set
            {
                _isFreePortSelected = value;

                if (value)
                {
                    SelectedBaudRate = "115200";
                    SelectedDataBits = "8";
                    SelectedFlowControl = "hardware";
                    SelectedParity = "none";
                    SelectedStopBits = "1";
                }
                RaisePropertyChanged("IsFreePortSelected");
            }
        }

        //Push Data

        public ObservableCollection<string> LstStartTrigger
        {
            get { return _lstStartTrigger; }
            set
            {
                _lstStartTrigger = value;
                RaisePropertyChanged("LstStartTrigger");
            }
        }
        /// <summary>
        /// Holds display text from LstStartTrigger. OnValidate and SaveSettings compare it against
        /// those exact strings.
        /// </summary>
        public string StartTrigger
        {
            get { return _StartTrigger; }
            set
            {
                _StartTrigger = value;
                RaisePropertyChanged("StartTrigger");
            }
        }

        public ObservableCollection<string> LstStopTrigger
        {
            get { return _lstStopTrigger; }
            set
            {
                _lstStopTrigger = value;
                RaisePropertyChanged("LstStopTrigger");
            }
        }
        /// <summary>
        /// Holds display text from LstStopTrigger. OnValidate and SaveSettings compare it against
        /// those exact strings.
        /// </summary>
        public string StopTrigger
        {
            get { return _StopTrigger; }
            set
            {
                _StopTrigger = value;
                RaisePropertyChanged("StopTrigger");
            }
        }

        public string UncommitMessage
        {
            get
            {
                return _uncommitMessage;
            }
            set
            {
                _uncommitMessage = value;
                RaisePropertyChanged("UncommitMessage");
            }
        }

        public string PeriodicReporting
        {
            get { return _PeriodicReporting; }
            set
            {
                _PeriodicReporting = value;
                RaisePropertyChanged("PeriodicReporting");
                // Validated setters call OnValidate right after notifying, so Error is updated as
                // values change, not only on save.
                OnValidate("PeriodicReporting");
            }
        }

        /// <summary>
        /// GPI port number as text, written after "GPI:" when the GPI start trigger is chosen.
        /// </summary>
        public string PortStartTrigger
        {
            get { return _PortStartTrigger; }
            set
            {
                _PortStartTrigger = value;
                RaisePropertyChanged("PortStartTrigger");
            }
        }

        /// <summary>
        /// GPI port number as text, written after "GPI:" when the GPI stop trigger is chosen.
        /// </summary>
        public string PortStopTrigger
        {
            get { return _PortStopTrigger; }
            set
            {
                _PortStopTrigger = value;
                RaisePropertyChanged("PortStopTrigger");
            }
        }
        public string NumOfRounds
        {
            get { return _NumOfRounds; }
            set
            {
                _NumOfRounds = value;
                RaisePropertyChanged("NumOfRounds");
                OnValidate("NumOfRounds");
            }
        }

        public string AfterNumOfTags
        {
            get { return _AfterNumOfTags; }
            set
            {
                _AfterNumOfTags = value;
                RaisePropertyChanged("AfterNumOfTags");
                OnValidate("AfterNumOfTags");
            }
        }

        public ObservableCollection<string> LstSession
        {
            get { return _lstSession; }
            set
            {
                _lstSession = value;
                RaisePropertyChanged("LstSession");
            }
        }

        /// <summary>
        /// Written as the first part of the inventory string, for example S1.
        /// </summary>
        public string SelectedSession
        {
            get { return _Session; }
            set
            {
                _Session = value;
                RaisePropertyChanged("SelectedSession");
            }
        }

        public string TimeDelayStartTrigger
        {
            get { return _TimeDelayStartTrigger; }
            set
            {
                _TimeDelayStartTrigger = value;
                RaisePropertyChanged("TimeDelayStartTrigger");
                OnValidate("TimeDelayStartTrigger");
            }
        }

        public string TimeDelayStopTrigger
        {
            get { return _TimeDelayStopTrigger; }
            set
            {
                _TimeDelayStopTrigger = value;
                RaisePropertyChanged("TimeDelayStopTrigger");
                OnValidate("TimeDelayStopTrigger");
            }
        }

        public bool IsAutoStart
        {
            get { return _isAutoStart; }
            set
            {
                _isAutoStart = value;
                RaisePropertyChanged("IsAutoStart");
                RaisePropertyChanged("IsAutoStartEnabled");
            }
        }

        /// <summary>
        /// Derived inverse with no field of its own. Bound views learn of changes only through the
        /// notification raised in the IsAutoStart setter.
        /// </summary>
        public bool IsAutoStartEnabled
        {
            get
            {
                return !IsAutoStart;
            }
        }

        /// <summary>
        /// Raises a change only when the value actually differs, so repeated checks with the same
        /// outcome send no notification.
        /// </summary>
        public string Error
        {
            get { return _error; }
            set
            {
                if (_error != value)
                {
                    _error = value;
                    RaisePropertyChanged("Error");
                }

            }
        }

        /// <summary>
        /// Each read re-runs the checks for that column and also overwrites Error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return OnValidate(columnName);
            }
        }

        /// <summary>
        /// Returns a message for an empty required field, or an empty string. Checks apply only in
        /// push mode, and trigger fields are required only when their trigger is chosen. With
        /// StopTrigger "Tag Observation" and AfterNumOfTags empty, column "AfterNumOfTags" yields
        /// "AfterNumOfTags is mandatory" and Error becomes "Error"; under "GPI Trigger" the same
        /// empty field yields an empty string.
        /// </summary>
        private string OnValidate(string columnName)
        {
            string result = string.Empty;
            if (_isPushDataSelected)
            {

                if (columnName == "PeriodicReporting")
                    if (string.IsNullOrEmpty(PeriodicReporting))
                        result = "Periodic Reporting is mandatory";

                // Time Delay and Periodic Trigger share TimeDelayStartTrigger, so both require it.
                if (StartTrigger == "Time Delay")
                {                   
                    if (columnName == "TimeDelayStartTrigger")
                        if (string.IsNullOrEmpty(TimeDelayStartTrigger))
                            result = "TimeDelay StartTrigger is mandatory";
                }

                if (StartTrigger == "Periodic Trigger")
                {
                    if (columnName == "TimeDelayStartTrigger")
                        if (string.IsNullOrEmpty(TimeDelayStartTrigger))
                            result = "TimeDelay StartTrigger is mandatory";
                }

                if (StopTrigger == "Time Delay")
                {
                    if (columnName == "TimeDelayStopTrigger")
                        if (string.IsNullOrEmpty(TimeDelayStopTrigger))
                            result = "TimeDelay StopTrigger is mandatory";
                }

                if (StopTrigger == "Tag Observation")
                {
                    if (columnName == "AfterNumOfTags")
                        if (string.IsNullOrEmpty(AfterNumOfTags))
                            result = "AfterNumOfTags is mandatory";
                }

                if (StopTrigger == "N Round(s)")
                {
                    if (columnName == "NumOfRounds")
                        if (string.IsNullOrEmpty(NumOfRounds))
                            result = "NumOfRounds is mandatory";
                }
            }
            // Error is overwritten on every call, so a later check of a valid column clears an
            // error set by an earlier one.
            if (result != null && result != String.Empty)
            {
                Error = "Error";
            }
            else
            {
                Error = null;
            }

            return result;
        }

        /// <summary>
        /// Walks ValidateProperties in order and returns false at the first one after which Error
        /// is set. Error changes only when OnValidate runs, either from a validated setter or from
        /// an indexer read that a bound view makes in response to the notification. Outside push
        /// mode OnValidate always clears it.
        /// </summary>
        public bool IsValid()
        {
            foreach (string property in ValidateProperties)
            {
                RaisePropertyChanged(property);
                if (Error != null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The eight metadata flags map to bits 0 to 7 of the mask in this order: EPC, PC, antenna
        /// ID, RSSI, seen count, time stamp, phase, channel index. FillPushDataValues and
        /// SaveSettings both depend on this order.
        /// </summary>
        public bool IsEPCSelected
        {
            get { return _isEPC; }
            set
            {
                _isEPC = value;
                RaisePropertyChanged("IsEPCSelected");
            }
        }

        public bool IsPCSelected
        {
            get { return _isPC; }
            set
            {
                _isPC = value;
                RaisePropertyChanged("IsPCSelected");
            }
        }

        public bool IsAntennaIDSelected
        {
            get { return _isAntenna; }
            set
            {
                _isAntenna = value;
                RaisePropertyChanged("IsAntennaIDSelected");
            }
        }

        public bool IsRSSISelected
        {
            get { return _isRSSI; }
            set
            {
                _isRSSI = value;
                RaisePropertyChanged("IsRSSISelected");
            }
        }

        public bool IsSeenCountSelected
        {
            get { return _isSeenCount; }
            set
            {
                _isSeenCount = value;
                RaisePropertyChanged("IsSeenCountSelected");
            }
        }

        public bool IsTimeStampSelected
        {
            get { return _isTimeStamp; }
            set
            {
                _isTimeStamp = value;
                RaisePropertyChanged("IsTimeStampSelected");
            }
        }

        public bool IsPhaseSelected
        {
            get { return _isPhase; }
            set
            {
                _isPhase = value;
                RaisePropertyChanged("IsPhaseSelected");
            }
        }

        public bool IsChannelIndexSelected
        {
            get { return _isChannelIndex; }
            set
            {
                _isChannelIndex = value;
                RaisePropertyChanged("IsChannelIndexSelected");
            }
        }

        /// <summary>
        /// Set only through IsBusy, which raises the change itself because this auto-property does
        /// not.
        /// </summary>
        public bool DisableUI { get; set; }

        #endregion [Properties]

        #region -->Events & Control Fields
        /// <summary>
        /// Backing store for the lazily created SaveCommand.
        /// </summary>
        private ICommand _saveCommand { get; set; }
        
        /// <summary>
        /// Validates first. On success, the save runs on a background chain after the screen is
        /// marked busy; otherwise the busy state is cleared and an error box is shown through the
        /// base class dispatcher.
        /// </summary>
        private void SaveAction(object obj)
        {
            if (IsValid())
            {
                Task.Factory.StartNew(() =>
                {
                    IsBusy(true);
                }).ContinueWith(t =>
                {
                    SaveSettings();
                });
            }
            else
            {
                IsBusy(false);
                base.Dispatcher.Invoke(
                        new Action(
                            () => MessageBoxEx.Show("Failed to set serial configurations due to empty fields", "Serial Config",
                            MessageBoxButtonEx.OK, MessageBoxImageEx.Error)));
            }
        }

        /// <summary>
        /// Builds a new configuration from the screen and writes it to the reader. In push mode the
        /// inventory string follows session,start[:arg],stop[:arg],period, the layout
        /// FillPushDataValues reads. The other modes send no inventory string or metadata, only
        /// Mode and the serial values.
        /// </summary>
        private void SaveSettings()
        {
            SerialPortConfig serialPortConfigTemp = new SerialPortConfig();

            // Push takes precedence over free, and free over debug. With no flag set, the
            // configuration is sent as Mode 0.
            if (_isPushDataSelected)
            {
                //Build the InventoryControl String
                string strInventoryControl = "";

                strInventoryControl = strInventoryControl + SelectedSession + ",";

                // Only Immediate has no argument. GPI adds the start port, and both Time Delay and
                // Periodic Trigger add TimeDelayStartTrigger, for example "Delay:10000,".
                switch (StartTrigger)
                {
                    case "Immediate":
                        strInventoryControl = strInventoryControl + GetTriggerUICodeTOValue(StartTrigger) + ",";
                        break;

                    case "GPI Trigger":
                        strInventoryControl = strInventoryControl + GetTriggerUICodeTOValue(StartTrigger) + ":" + PortStartTrigger + ",";
                        break;

                    case "Time Delay":
                        strInventoryControl = strInventoryControl + GetTriggerUICodeTOValue(StartTrigger) + ":" + TimeDelayStartTrigger + ",";
                        break;

                    case "Periodic Trigger":
                        strInventoryControl = strInventoryControl + GetTriggerUICodeTOValue(StartTrigger) + ":" + TimeDelayStartTrigger + ",";
                        break;

                }

                // Every listed stop trigger carries an argument: GPI port, delay, tag count or
                // round count, for example "Round:1,".
                switch (StopTrigger)
                {
                    case "Time Delay":
                        strInventoryControl = strInventoryControl + GetTriggerUICodeTOValue(StopTrigger) + ":" + TimeDelayStopTrigger + ",";
                        break;

                    case "GPI Trigger":
                        strInventoryControl = strInventoryControl + GetTriggerUICodeTOValue(StopTrigger) + ":" + PortStopTrigger + ",";
                        break;

                    case "Tag Observation":
                        strInventoryControl = strInventoryControl + GetTriggerUICodeTOValue(StopTrigger) + ":" + AfterNumOfTags + ",";
                        break;

                    case "N Round(s)":
                        strInventoryControl = strInventoryControl + GetTriggerUICodeTOValue(StopTrigger) + ":" + NumOfRounds + ",";
                        break;

                }
                // The period is appended last with no trailing comma, completing the four
                // comma-separated parts.
                strInventoryControl = strInventoryControl + PeriodicReporting;

                serialPortConfigTemp.InventoryControl = strInventoryControl;

                uint tagMetadataFlags = 0;

                // Convert.ToUInt32(bool) yields 1 or 0, and each shift puts the flag at the bit
                // FillPushDataValues tests. With EPC, PC and RSSI checked, the mask is 1 | 2 | 8 =
                // 11.
                tagMetadataFlags |= Convert.ToUInt32(_isEPC);
                tagMetadataFlags |= Convert.ToUInt32(_isPC) << 1;
                tagMetadataFlags |= Convert.ToUInt32(_isAntenna) << 2;
                tagMetadataFlags |= Convert.ToUInt32(_isRSSI) << 3;
                tagMetadataFlags |= Convert.ToUInt32(_isSeenCount) << 4;
                tagMetadataFlags |= Convert.ToUInt32(_isTimeStamp) << 5;
                tagMetadataFlags |= Convert.ToUInt32(_isPhase) << 6;
                tagMetadataFlags |= Convert.ToUInt32(_isChannelIndex) << 7;

                serialPortConfigTemp.TagMetaData = tagMetadataFlags;

                //AutoStart True for Push Port
                serialPortConfigTemp.IsAutostart = true;
                // Push mode always saves with auto start on and updates the screen to match.
                IsAutoStart = true;

                serialPortConfigTemp.Mode = 1;

            }
            else if (_isFreePortSelected)
            {
                serialPortConfigTemp.Mode = 2;

            }
            else
            {
                serialPortConfigTemp.Mode = 0;

            }
            // Expects numeric strings such as the option list entries. A null selection converts
            // to 0 and non-numeric text throws FormatException; these conversions run before the
            // try block below.
            serialPortConfigTemp.Baudrate = Convert.ToUInt32(SelectedBaudRate);
            serialPortConfigTemp.Databits = Convert.ToUInt32(SelectedDataBits);
            serialPortConfigTemp.Parity = SelectedParity;
            serialPortConfigTemp.Flowcontrol = SelectedFlowControl;
            serialPortConfigTemp.Stopbits = Convert.ToUInt32(SelectedStopBits);

            try
            {
                // After a successful write, ShowMessage re-reads the pending messages so the
                // screen picks up the reader's serial port message.
                Globals.SelectedReader.SetSerialPortConfig(serialPortConfigTemp);
                ShowMessage();
                IsBusy(false);
                base.Dispatcher.Invoke(
                    new Action(
                        () => MessageBoxEx.Show("Serial configuration set successfully.\n \nSerial Port Mode is changed. Needs reader reboot to take effect.", "Serial Config")));
            }
            catch (Exception exception)
            {
                // Failures are logged and reported with an error box; the busy state is cleared on
                // both paths.
                Globals.Log(exception.Message);
                IsBusy(false);
                base.Dispatcher.Invoke(
                                new Action(
                                    () => MessageBoxEx.Show("Failed to set serial configurations!.", "Serial Config",
                                    MessageBoxButtonEx.OK, MessageBoxImageEx.Error)));
            }
            IsBusy(false);
        }
        /// <summary>
        /// Inverted mapping: IsBusy(true) sets DisableUI to false and IsBusy(false) sets it to
        /// true. The change is raised here because DisableUI is an auto-property.
        /// </summary>
        private void IsBusy(bool isBusy)
        {
            DisableUI = !isBusy;
            RaisePropertyChanged("DisableUI");
        }
        #endregion
    }
}
