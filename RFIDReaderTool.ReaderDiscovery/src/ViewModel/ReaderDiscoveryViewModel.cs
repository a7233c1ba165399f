/*
 * Drives reader discovery and connection for the UI: it keeps one observable list of ReaderModel
 * rows for connected readers and one for discovered but unconnected ones, and exposes commands
 * that the view binds to. Handheld rediscovery gathers candidates from DiscoverHHOverIP and the
 * manager's DiscoverHH, removes every HH entry from Globals.AvailableReaders and from the bound
 * list, then re-adds each candidate whose IP is not already connected, sending bound-list edits
 * through the stored dispatcher. Scanner and library events are routed to the matching entry in
 * Globals.ConnectedReaders by host name, IP or scanner ID. InitializeViewModel must run first,
 * because the lists, commands and dispatcher are only set there.
 */
namespace RFIDReaderTool.ReaderDiscovery.ViewModel
{
    using Model;
    using RFIDReaderTool.Common;
    using RFIDReaderTool.Controls;
    using RFIDReaderTool.ReaderDiscovery.View;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Configuration;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using RFIDReaderTool.Common.Model;
    using RFIDReaderTool.Common.Interface;
    using rfid.api;
    using System.ComponentModel;

    public partial class ReaderDiscoveryViewModel : ViewModelBase, IObserver<PropertyChangedEventArgs>
    {
        /// <summary>
        /// Readers shown as connected; the handler attached in InitializeViewModel raises
        /// NoConnectedReaders on every change.
        /// </summary>
        private ObservableCollection<ReaderModel> connectedReaders;
        /// <summary>
        /// Discovered, unconnected readers; ReDiscoverHHReader replaces its HH rows and makes each
        /// edit through dispatcher.Invoke, because the collection is bound to the view.
        /// </summary>
        private ObservableCollection<ReaderModel> availablereaders;
        private ICommand findReadersCommand;
        private ICommand setRegionCommand;
        /// <summary>
        /// Created on first read of its property, unlike the commands that InitializeViewModel
        /// builds.
        /// </summary>
        private ICommand findReadersWelcomeScreenCommand;
        /// <summary>
        /// The dispatcher passed to InitializeViewModel; the constructor supplies
        /// Globals.UIDispatcher.
        /// </summary>
        private Dispatcher dispatcher;
        private RFIDReaderManager rfidReaderManager;
        private DispatcherTimer pingButtonTimer;
        private DispatcherTimer errorMsgTimer;
        private IReader readerToBeAdded;
        private bool isConnected;
        private bool isConnectToRM = false;
        /// <summary>
        /// Substring looked for in a reader's IP to spot serial-port connections: such readers use
        /// ReaderID as their serial number and have validation turned off.
        /// </summary>
        const string PIXIE_COM = "COM";
        OkCancelPopUpWindow okCancelPopWindow;
        OkCancelPopUpWindow failedToConnectPopUp;
        OkCancelPopUpWindow readerAlreaddyConnectedopWindow;
        OkCancelPopUpWindow readerConnectedSuccessfullypopUpWindow;
        /// <summary>
        /// AppSettings yields null when the key is absent from the configuration file.
        /// </summary>
        private readonly string USB_FX_IP = ConfigurationManager.AppSettings["USB_FX_IP"];
        private readonly string USB_FX_HOST_IP = ConfigurationManager.AppSettings["USB_FX_HOST_IP"];
        private string directoryName;
        private string filePath;
        List<ReaderConfigNameDescription> ReaderConfigNameDescriptions;
        bool isFromWelcomeScreen;
        /// <summary>
        /// Static, so the FX/HH choice is shared by every instance; the ManualConnectionDeviceType
        /// property maps it to and from the display strings.
        /// </summary>
        public static string manualConnectionDeviceType;
        private SUPPORTED_BAUDRATE BAUDRATE = SUPPORTED_BAUDRATE.BAUDRATE_921600;
        /// <summary>
        /// Static, so the once-only rule in InitializeViewModel counts calls across all instances.
        /// </summary>
        private static bool _isLoaded;
        public Dictionary<string, RFIDReaderItemInfo> AvailableHHReaders;
        /// <summary>
        /// Guards ReDiscoverHHReader: a call made while a run is under way returns without
        /// discovering.
        /// </summary>
        private bool IsHHDiscoveryInProgress;
        private IReader selectedHHReader;
        private bool isHHReader;
        public static event EventHandler ScannerConnectStatus;
        /// <summary>
        /// Reads the static flag, so it is true for every instance once any one has initialized.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }
        }
        /// <summary>
        /// Every new instance calls this, but with the static guard only the first call in the
        /// process fills the fields.
        /// </summary>
        public ReaderDiscoveryViewModel()
        {
            // initialize the manage readers UI.
            this.InitializeViewModel(RFIDReaderTool.Common.Globals.UIDispatcher);
        }

        /// <summary>
        /// Sets up the shared view model: the reader manager on the given dispatcher, the reader
        /// lists, the commands, the saved config-name file, the manual-connection device types and
        /// the reader and scanner event subscriptions. The constructor and ViewModelStaticWrapper
        /// both call it; only the first call does the work.
        /// </summary>
        public void InitializeViewModel(Dispatcher dispatcher)
        {
            if (_isLoaded)
                return;
            // Set before any other step, so a repeated call returns at the check above even if a
            // later step throws.
            _isLoaded = true;
            this.dispatcher = dispatcher;
            // The manager gets the same dispatcher as this view model.
            rfidReaderManager = new RFIDReaderManager(dispatcher);
            connectedReaders = new ObservableCollection<ReaderModel>();
            availablereaders = new ObservableCollection<ReaderModel>();
            SelectedReadersToConnect = new ObservableCollection<IReader>();
            ReaderConfigNameDescriptions = new List<ReaderConfigNameDescription>();
            AvailableHHReaders = new Dictionary<string, RFIDReaderItemInfo>();
            // These handlers stay on the collections created here; a collection assigned later
            // through the ConnectedReaders or AvailableReaders setter gets no such handler.
            connectedReaders.CollectionChanged += (s, e) => RaisePropertyChanged("NoConnectedReaders");
            availablereaders.CollectionChanged += (s, e) => RaisePropertyChanged("NoAvailableReaders");

            // These commands are built up front, unlike the three lazily created in their property
            // getters.
            ConnectCommand = new DelegateCommand(ConnectReaderAction);
            ConnectSelectedReadersCommand = new DelegateCommand(ConnectSelectedReadersAction);
            DisconnectCommand = new DelegateCommand(DisconnectReaderAction);
            DisconnectAllConnectedReadersCommand = new DelegateCommand(DisconnectAllReaderAction);
            OpenReaderWebPageCommand = new DelegateCommand(OpenReaderWebPageAction);
            ConnectReaderManuallyCommand = new DelegateCommand(ConnectReaderManuallyAction);
            ConnectReaderManuallyFromWelcomeScreenCommand = new DelegateCommand(ConnectReaderManuallyFromWelcomeScreenAction);
            PingReaderManuallyCommand = new DelegateCommand(PingReaderManuallyAction);
            PingSelectedReaderCommand = new DelegateCommand(PingSelectedReaderAction);
            ReadCommand = new DelegateCommand(ReadAction);

            // The same file that the configuration's name page writes.
            directoryName = Utilities.getApplicationDataDirectory() + @"\Northwind Labs\123RFID";
            // Only the path is built here; nothing in this method reads or creates the file.
            filePath = directoryName + @"\ConfigNameDescriptions.dat";

            DeviceConnectionTypeList = new List<string> { "Fixed readers(FX9600/FX7500/ATR)", "RFD40&90" };
            // Index 0 is the fixed-reader entry, so the setter stores "FX", clears the typed
            // address and shows the IP-or-hostname prompt.
            ManualConnectionDeviceType = DeviceConnectionTypeList[0];
            PingStatus = "NORMAL";
            SelectedReaderPingStatus = "NORMAL";
            IsFirstTimeLanuch = true;

            // Registers this object with the global connected-reader list as an observer of
            // property changes.
            Globals.ConnectedReaders.Subscribe(this);
            // The handlers attached to these static events run synchronously on whatever thread
            // raises them.
            ScannerDiscovery.ScannerAttachedEvent += ScannerDiscovery_ScannerAttachedEvent;
            ScannerDiscovery.ScannerDiattachedEvent += ScannerDiscovery_ScannerDiattachedEvent;
            ScannerDiscovery.ScanRMDEvent += ScannerDiscovery_ScanRMDEvent;
            RFIDLibraryUtility.DisConnectHHReader += RFIDLibraryUtility_DisConnectHHReader;
            RFIDLibraryUtility.ReaderAppeared += RFIDLibraryUtility_ReaderAppeared;
        }

        /// <summary>
        /// Errors reported by the observed list are ignored.
        /// </summary>
        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        /// <summary>
        /// Finds a connected reader whose host name equals the event string or whose IP equals the
        /// scanner's port, and passes the disconnect to it. The sender is cast to Scanner and the
        /// match to HHReader, and either cast throws InvalidCastException on another type.
        /// </summary>
        private void ScannerDiscovery_ScannerDiattachedEvent(object sender, String e)
        {
            Globals.Log("ScannerDiscovery_ScannerDiattachedEvent" + e);
            var scanner = (Scanner)sender;
            IReader existingReader;
            // First match wins; when several readers pass either test, only the earliest is told.
            existingReader = Globals.ConnectedReaders.FirstOrDefault(ee => ee.HostName == Convert.ToString(e) || ee.IP == scanner.PORT);
            if (existingReader != null)
            {
                ( (HHReader)existingReader).DisconnectEventCall(sender, e);
            }
        }

        /// <summary>
        /// Matches only readers that already hold a Scanner with this ID, then hands the attach to
        /// that HHReader; any exception, a failed cast included, is swallowed.
        /// </summary>
        private void ScannerDiscovery_ScannerAttachedEvent(object sender, String e)
        {
            try
            {
                if (Globals.ConnectedReaders != null)
                {
                    var existingReader = Globals.ConnectedReaders.FirstOrDefault(ee => ee.Scanner != null && ee.Scanner.ScannerID == e);
                    if (existingReader != null)
                    {
                        ((HHReader)existingReader).ScannerAttached(sender, e);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Parses the RMD XML payload only to get the scanner ID, then forwards the event to the
        /// connected reader holding that scanner. The payload is passed on by reference, so the
        /// reader works on the caller's variable.
        /// </summary>
        private void ScannerDiscovery_ScanRMDEvent(short eventType, ref string prmdData)
        {
            int pmajorEvtNo = 0;
            int pminorEvtNo = 0;
            string pcomment = string.Empty;
            string strScannerID = string.Empty;
            XmlReader.ReadXmlString_FW(prmdData, out pmajorEvtNo, out pminorEvtNo, out pcomment, out strScannerID);
            if (Globals.ConnectedReaders != null)
            {
                var existingReader = Globals.ConnectedReaders.FirstOrDefault(e => e.Scanner != null && e.Scanner.ScannerID == strScannerID);
                if (existingReader != null)
                {
                    existingReader.OnScanRMDEvent(eventType, ref prmdData);
                }
            }
        }

        /// <summary>
        /// Same lookup as the scanner detach handler, but the event string is compared with both
        /// host name and IP.
        /// </summary>
        private void RFIDLibraryUtility_DisConnectHHReader(object sender, String e)
        {
            Globals.Log("RFIDLibraryUtility_DisConnectHHReader" + e);
            var existingReader = Globals.ConnectedReaders.FirstOrDefault(ee => ee.HostName == Convert.ToString(e) || ee.IP == e);
            if (existingReader != null)
            {
                ((HHReader)existingReader).DisconnectEventCall(sender, e);
            }
        }

        /// <summary>
        /// A newly appearing reader triggers a full handheld rediscovery on a background task.
        /// </summary>
        private void RFIDLibraryUtility_ReaderAppeared(object sender, string e)
        {
            ReDiscoverHHReaderAction();
        }

        /// <summary>
        /// Starts ReDiscoverHHReader on a thread-pool task and returns at once without waiting for
        /// it.
        /// </summary>
        public void ReDiscoverHHReaderAction()
        {
            Task.Factory.StartNew(() =>
            {
                ReDiscoverHHReader();
            });
        }
                
        /// <summary>
        /// Rebuilds the HH part of both available-reader lists. With three readers and one updating
        /// firmware, isUpdating is 1, so the method sleeps 1000 ms and then goes on; with two
        /// updating, it logs and returns without discovering.
        /// </summary>
        public void ReDiscoverHHReader()
        {
            Globals.Log("ReDiscoverHHReader STARTED");
            int isUpdating = Globals.UpdatingFirmwareReaders.Count(p => p.UpdateInProgress);
            if (isUpdating != 0 && isUpdating > 1)
            {
                Globals.Log("ReDiscoverHHReader : fw update is going on for more then 1 devices");
                return;
            }
            if(isUpdating == 1)
            {
                Thread.Sleep(1000);
            }
            // The flag is cleared at the end whether the body finished or threw, since the catch
            // below takes every exception.
            if (!IsHHDiscoveryInProgress)
            {
                this.IsHHDiscoveryInProgress = true;
                EnableBusyIndicator();
                try
                {
                    // Over-IP results come first, then the manager's; null or empty arrays add
                    // nothing.
                    List<IReader> existingReaderList = new List<IReader>();
                    IReader[] HHReaders = DiscoverHHOverIP();
                    IReader[] OtherHHReaders = rfidReaderManager.DiscoverHH();

                    if (HHReaders != null && HHReaders.Length > 0)
                    {
                        existingReaderList.AddRange(HHReaders);
                    }
                    if (OtherHHReaders != null && OtherHHReaders.Length > 0)
                    {
                        existingReaderList.AddRange(OtherHHReaders);
                    }

                    // Walks backwards so each removal leaves the indexes still to visit unchanged.
                    for (int i = Globals.AvailableReaders.Count - 1; i >= 0; i--)
                    {
                        if (Globals.AvailableReaders[i].ReaderType == READERTYPE.HH)
                        {
                            Globals.AvailableReaders.Remove(Globals.AvailableReaders[i]);
                        }
                    }

                    // Same backwards sweep on the bound list; Invoke blocks until the removal has
                    // run on the UI thread, so index i is still valid when the loop moves on.
                    for (int i = availablereaders.Count - 1; i >= 0; i--)
                    {
                        if (availablereaders[i].ReaderType == READERTYPE.HH)
                        {
                            dispatcher.Invoke(new Func<bool>(() =>  { return availablereaders.Remove(availablereaders[i]); } ));
                        }
                    }



                    // A discovered reader is added only when no connected row has the same IP, so
                    // a reader that is already connected appears in neither list.
                    foreach (IReader discoveredReader in existingReaderList)
                    {
                        if (connectedReaders == null || connectedReaders.FirstOrDefault(ee => ee.IP == discoveredReader.IP) == null)
                        {
                            Globals.AvailableReaders.Add(discoveredReader);
                            // Communication mode USB or Bluetooth maps to that discovery type and
                            // any other mode to Ethernet. HH readers keep their own serial and
                            // manufacture date; a COM-port reader uses ReaderID as serial; others
                            // get both from the raw serial via GetSerialNumber and
                            // GetManufacturingDate. HID mode is set only for an HH reader whose
                            // name contains "HIDKB". Validation is off for COM or hyphenated IPs
                            // and for Bluetooth HH readers.
                            ReaderModel rdr = new ReaderModel(this)
                            {
                                ReaderDiscoveryType = discoveredReader.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.USB ? ReaderDiscoveryType.USB : discoveredReader.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.BLUETOOTH ? ReaderDiscoveryType.BLUETOOTH : ReaderDiscoveryType.ETHERNET,
                                FriendlyName = discoveredReader.FriendlyName,
                                ReaderNetworkIPAddress = discoveredReader.HostName,
                                ReaderHostName = discoveredReader.ReaderName,
                                IP = discoveredReader.IP,
                                Firmware = discoveredReader.firmwareVersion,
                                Model = discoveredReader.Model,
                                SerialNumber = discoveredReader.ReaderType == READERTYPE.HH ? discoveredReader.SerialNumber : discoveredReader.IP.Contains(PIXIE_COM) ? discoveredReader.ReaderID : GetSerialNumber(discoveredReader.SerialNumber),
                                ReaderID = discoveredReader.ReaderID,
                                ManufactureDate = discoveredReader.ReaderType == READERTYPE.HH ? discoveredReader.MfgDate : GetManufacturingDate(discoveredReader.SerialNumber),
                                IsConnected = false,
                                IsEnabled = false,
                                ReaderType = discoveredReader.ReaderType,
                                IsHIDModeEnabled = discoveredReader.ReaderType == READERTYPE.HH ? discoveredReader.ReaderName.Contains("HIDKB") ? true : false : false,
                                IsEnabledValidation = (discoveredReader.IP.Contains(PIXIE_COM) || discoveredReader.IP.Contains("-") || (discoveredReader.ReaderType == READERTYPE.HH && discoveredReader.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.BLUETOOTH)) ? false : true,
                            };
                            // Added on the UI thread because the collection is bound to the view.
                            dispatcher.Invoke(new Action(() => { availablereaders.Add(rdr); } ));
                        }
                    }
                    // One second passes before the list change is announced and the busy indicator
                    // is cleared.
                    Thread.Sleep(1000);
                    RaisePropertyChanged("AvailableReaders");
                }
                catch (Exception)
                {
                }
                // Reached after the try block whether it completed or threw, since the catch takes
                // every exception.
                DisableBusyIndicator();
                this.IsHHDiscoveryInProgress = false;
            }
        }

        #region Properties
        /// <summary>
        /// Created on first read, like the find-readers commands.
        /// </summary>
        public ICommand SetRegionCommand
        {
            get
            {
                return setRegionCommand ?? (setRegionCommand = new DelegateCommand(SetRegionAction));
            }
        }
        public IReader SelectedReaderForRegionSetting { get; set; }

        public ReaderLoginWindow ReaderLoginWindow { get; set; }

        public bool IsRegionBeingSet { get; set; }

        public bool IsFrequencyHoppingOn { get; set; }
        public bool IsHoppingSupported { get; set; }
        public ObservableCollection<RegionChannel> RegionChannels { get; set; }
        /// <summary>
        /// The getter only reads the flag; the view shows new text only when a
        /// SetRegionButtonContent change is raised.
        /// </summary>
        public String SetRegionButtonContent
        {
            get
            {
                if (IsRegionBeingSet)
                {
                    return "UPDATING";
                }
                else
                {
                    return "SET";
                }
            }
        }
        public Window RegionConfigurationWindowObject { get; set; }
        public rfid.api.ReaderRegion.CommunicationStandardInfo SelectedCommustandard { get; set; }
        public string SelectedRegion { get; set; }

        /// <summary>
        /// Lets other code refresh bindings after changing RegionChannels, since the auto-property
        /// raises nothing itself.
        /// </summary>
        public void UpdateRegionChannelsPropertyChanged()
        {
            RaisePropertyChanged("RegionChannels");
        }

        public void UpdateFrequencyHoppingOnPropertyChanged()
        {
            RaisePropertyChanged("IsFrequencyHoppingOn");
        }

        /// <summary>
        /// Replacing the collection raises ConnectedReaders but leaves the NoConnectedReaders
        /// handler on the old collection.
        /// </summary>
        public ObservableCollection<ReaderModel> ConnectedReaders
        {
            get
            {
                return connectedReaders;
            }
            set
            {
                connectedReaders = value;
                RaisePropertyChanged("ConnectedReaders");
            }
        }

        public ObservableCollection<ReaderModel> AvailableReaders
        {
            get
            {
                return availablereaders;
            }
            set
            {
                availablereaders = value;
                RaisePropertyChanged("AvailableReaders");
            }
        }


        public ObservableCollection<IReader> SelectedReadersToConnect
        {
            get;
            set;
        }

        /// <summary>
        /// Hands out the global list itself; RaisePreviouslyConnectedReadersChange refreshes
        /// bindings to it.
        /// </summary>
        public ObservableList<IReader> PreviouslyConnectedReaders
        {
            get
            {
                return Globals.PreviouslyConnectedReaders;
            }
        }

        public ReaderModel SelectedReaderToConnect
        {
            get;
            set;
        }

        public ReaderModel SelectedReaderToDisconnect
        {
            get;
            set;
        }

        public DelegateCommand ConnectCommand { get; set; }

        public DelegateCommand ConnectSelectedReadersCommand { get; set; }

        public DelegateCommand DisconnectCommand { get; set; }

        public DelegateCommand DisconnectAllConnectedReadersCommand { get; set; }

        public DelegateCommand OpenReaderWebPageCommand { get; set; }

        public ICommand FindReadersCommand
        {
            get
            {
                return findReadersCommand ?? (findReadersCommand = new DelegateCommand(FindReadersAction));
            }
        }

        public ICommand FindReadersWelcomeScreenCommand
        {
            get
            {
                return findReadersWelcomeScreenCommand ?? (findReadersWelcomeScreenCommand = new DelegateCommand(FindReadersFromWelcomeScreenAction));
            }
        }

        public DelegateCommand ConnectReaderManuallyCommand { get; set; }
        public DelegateCommand ConnectReaderManuallyFromWelcomeScreenCommand { get; set; }

        public DelegateCommand ConnectHHReaderManuallyFromWelcomeScreenCommand { get; set; }

        public DelegateCommand PingReaderManuallyCommand { get; set; }

        public DelegateCommand PingSelectedReaderCommand { get; set; }

        public DelegateCommand ReadCommand { get; set; }

        public bool IsBusy { get; set; }
        public bool IsBusyWithRE40Discovery { get; set; }

        public bool IsManualConnection { get; set; }

        public string ManuallyEnteredIPAddress { get; set; }

        /// <summary>
        /// IsBusy raises no notification, so this label changes only when a
        /// FindReadersButtonContent change is raised.
        /// </summary>
        public string FindReadersButtonContent
        {
            get
            {
                if (IsBusy)
                {
                    return "FINDING READERS";
                }
                else
                {
                    return "FIND READERS";
                }
            }
        }

        public bool IsPixie { get; set; }

        public string PingButtonContent { get; set; }
        public string PingStatus { get; set; }
        public string SelectedReaderPingStatus { get; set; }
        /// <summary>
        /// True only when at least one connected reader is enabled, connected and not updating, and
        /// no inventory runs. With one reader mid-update and one idle connected, enabled reader, it
        /// is true until inventory starts.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return Globals.ConnectedReaders.Any(r => r.IsEnabled && r.IsConnected && !r.UpdateInProgress) && !Globals.IsInventoryRunning;
            }
        }

        public bool IsGridEnabled
        {
            get
            {
                return !Globals.IsInventoryRunning;
            }
        }

        /// <summary>
        /// Computed from the counts; the handlers attached in InitializeViewModel raise these
        /// names.
        /// </summary>
        public bool NoConnectedReaders => connectedReaders.Count == 0;
        public bool NoAvailableReaders => availablereaders.Count == 0;

        public bool IsFirstTimeLanuch { get; set; }

        public string ManualConnectionFailed { get; set; }
        public string BluetoothImage
        {
            get
            {

                return "/Assets/Bluetoothicon.png";
            }
        }
        public bool IsWelcomeScreenManualConnectionBusy { get; set; }

        private void RaiseWelcomeScreenManualConnectionBusyChange()
        {
            RaisePropertyChanged("IsWelcomeScreenManualConnectionBusy");
        }
        public string Password { get; set; }

        public string ManualConnectMessage { get; set; }
        /// <summary>
        /// Any stored value other than "FX", null included, reads as the handheld entry. The setter
        /// likewise treats any text but the fixed-reader label as handheld, and on both branches
        /// clears the typed address and swaps the prompt.
        /// </summary>
        public string ManualConnectionDeviceType
        {
            get
            {
                if (manualConnectionDeviceType == "FX")
                {
                    return "Fixed readers(FX9600/FX7500/ATR)";
                }
                return "RFD40&90";
            }
            set
            {
                if (value == "Fixed readers(FX9600/FX7500/ATR)")
                {
                    manualConnectionDeviceType = "FX";
                    ManuallyEnteredIPAddress = null;
                    ManualConnectMessage = " Enter IP or hostname";
                    RaisePropertyChanged("ManuallyEnteredIPAddress");
                    RaisePropertyChanged("ManualConnectMessage");
                }
                else
                {
                    manualConnectionDeviceType = "HH";
                    ManuallyEnteredIPAddress = null;
                    ManualConnectMessage = " Enter IP or COM port";
                    RaisePropertyChanged("ManuallyEnteredIPAddress");
                    RaisePropertyChanged("ManualConnectMessage");
                }
            }
        }

        public List<string> DeviceConnectionTypeList { get; set; }


        #endregion
        /// <summary>
        /// Also re-raises ManualConnectionDeviceType, so the selector re-reads the static choice.
        /// </summary>
        public void RaiseIsEnableChange()
        {
            RaisePropertyChanged("IsEnabled");
            RaisePropertyChanged("IsGridEnabled");
            RaisePropertyChanged("ManualConnectionDeviceType");
        }
        public void RaisePreviouslyConnectedReadersChange()
        {
            RaisePropertyChanged("PreviouslyConnectedReaders");
        }

        public void RaiseSelectedReadersToConnectChange()
        {
            RaisePropertyChanged("SelectedReadersToConnect");
        }

        #region Actions

        /// <summary>
        /// Turns on the busy indicator on a background task, then runs PopulateAvailableReaders
        /// once that task ends; the command returns before discovery finishes.
        /// </summary>
        private void FindReadersAction(object commandParameter = null)
        {
            Task.Factory.StartNew(() =>
            {
                EnableBusyIndicator();
            }).ContinueWith((t) =>
            {
                PopulateAvailableReaders();
            });
        }

        /// <summary>
        /// Starts discovery the same way as FindReadersAction, then clears IsFirstTimeLanuch and
        /// sets the help text. The main window must implement IMainUI; otherwise mainWindow is null
        /// and the next line throws NullReferenceException.
        /// </summary>
        private void FindReadersFromWelcomeScreenAction(object commandParameter = null)
        {
            var mainWindow = Window.GetWindow(Application.Current.MainWindow) as IMainUI;
            var tootControl = mainWindow.GetMainTabControl(); ;
            Task.Factory.StartNew(() =>
            {
                EnableBusyIndicator();
            }).ContinueWith((t) =>
            {
                PopulateAvailableReaders();
            });

            IsFirstTimeLanuch = false;
            RaisePropertyChanged("IsFirstTimeLanuch");
            mainWindow.SetHelpWith123RFIDText("Help with Discovery");
        }
        #endregion
    }
}
