/*
 * Backs a tag-access dialog that reads, writes, locks and kills the selected RFID tag through
 * Globals.ConnectedReaders. The read command drives the main flow. It reads the EPC bank, which
 * also reads TID, then retries TID, reads user memory at a word offset, sets a status message and
 * queues the display update on Globals.UIDispatcher. The dialog starts in a small retry layout.
 * The first successful EPC read switches it to the edit layout and scans for nearby tags, whose
 * read events reach _tagData through OnNext and myUpdateRead. SetOwner must run before a read,
 * because the read path and IsCanRead use the owning window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Xml.Serialization;



using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using RFIDReaderTool.ReadSessions.View;
using rfid.api;
using System.ComponentModel;
using Symbol.RFID.SDK.Domain.Reader;
using static rfid.api.Events;
using TagAccess = rfid.api.TagAccess;
using MEMORY_BANK = rfid.api.MEMORY_BANK;
using System.Net.NetworkInformation;


namespace RFIDReaderTool.ReadSessions.ViewModel
{
    public partial class AccessOperationsViewModel : ViewModelBase, IObserver<PropertyChangedEventArgs>
    {
        #region Member Variables
        /// <summary>
        /// Antenna for every access call. It is passed as an AntennaInfo only when the reader
        /// reports isAARDevice; otherwise the antenna argument is null. Left unassigned it is 0.
        /// </summary>
        public UInt16 antennaId;
        private Boolean _supportsUserData;
        /// <summary>
        /// Both EPC strings are copied from SelectedTag.TagID after each successful read in
        /// OnReadButton_Command.
        /// </summary>
        public string workingEPC = string.Empty;
        public string originalEPC = string.Empty;
        /// <summary>
        /// workingUserData takes SelectedTag.UserData after every successful EPC read.
        /// originalUserData is refreshed only when the read starts at offset 0, so it keeps the
        /// data from the last full read, with null stored as "".
        /// </summary>
        public string workingUserData = string.Empty;
        public string originalUserData = string.Empty;
        /// <summary>
        /// The TagToReadOrWrite and TagUserData setters set these true on any assignment, including
        /// ones made by reads, so the read paths clear them again afterwards. CanWriteUserData also
        /// sets IsUserDataChanged to its own result.
        /// </summary>
        public Boolean IsEPCChanged = false;
        public Boolean IsUserDataChanged = false;
        /// <summary>
        /// True while the dialog is still in its small retry layout. The first successful EPC read
        /// in OnReadButton_Command switches the layout and sets this false. After that, later reads
        /// rescan nearby tags and combo selection changes are handled.
        /// </summary>
        public Boolean IsRetryDialog = false;
        private string _resultStatusText = string.Empty;
        private string _errorMessageText = string.Empty;
        private System.Windows.Media.Brush _resultStatusTextColor = Brushes.Green;
        private string _tagToReadOrWrite = string.Empty;
        private string _tagTID = string.Empty;
        private string _tagUserData = string.Empty;
        private bool _isAscii = false;
        /// <summary>
        /// When false, each command clears the status text before it runs and the read command
        /// writes its own success or failure summary. When true, those messages are left as they
        /// are.
        /// </summary>
        Boolean IsNewTagInField = false;
        private bool _isCanRead = true;
        private FxTagDataSummary _selectedTag;
        /// <summary>
        /// Tags gathered from read events during ReadTagsInRange, one entry per TagID.
        /// ReadTagsInRange clears it before each scan and ranks it afterwards.
        /// </summary>
        private List<TagData> _tagData = new List<TagData>();
        /// <summary>
        /// Offset into user memory in two-byte words. The read and write methods double it into a
        /// byte offset.
        /// </summary>
        private uint _tagUserDataOffset;
        private uint _tagUserDatalen;
        private string _lPassWord;
        private string _memory_Bank;
        private string _lockPrivilege;
        private string _kPassWord;

        /// <summary>
        /// Clears ResultStatusText when it fires. It is started with a 30-second interval after a
        /// read or a successful write, and its own tick stops it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _resultsTimer;
        private string _ErrorMessageTextDisplay;
        /// <summary>
        /// Subscription to Globals.ConnectedReaders. Disposing it in CloseViewModel stops OnNext
        /// from receiving reader events.
        /// </summary>
        private IDisposable _unsubscriber;
        private string _userLPassword;
        private string _epcLPassword;
        /// <summary>
        /// Owning control, given by SetOwner. The read command retitles and resizes it and fills
        /// its EPCBits combo box.
        /// </summary>
        private AccessOperationsControl _window;

        private Visibility _accessOperationGridVisibility;
        private double _windowWidth;
        private double _windowHeight;

        private DelegateCommand _readCommand;
        private DelegateCommand _lockCommand;
        private DelegateCommand _killCommand;
        private DelegateCommand _epcSelectionChangedCommand;
        private DelegateCommand _writeEPCCommand;
        private DelegateCommand _writeUserDataCommand;
        /// <summary>
        /// Lets EPCBits_SelectionChanged skip one selection event that names the tag already
        /// selected. The next event that reaches that check clears it either way.
        /// </summary>
        public Boolean IsToggleEvent = false;

        #endregion

        #region Constructor


        public AccessOperationsViewModel()
        {
            InitializeViewModel();
        }

        /// <summary>
        /// Sets the starting state of the retry layout and wires up the subscription and the timer.
        /// Any exception here is caught and dropped, so a failure part-way can leave later fields
        /// such as _resultsTimer or TagList null.
        /// </summary>
        private void InitializeViewModel()
        {
            try
            {

                this.IsAscii = false;
                this.IsEPCChanged = false;
                this.IsUserDataChanged = false;
                // Starting true means the first successful read in OnReadButton_Command switches
                // to the edit layout.
                this.IsRetryDialog = true;

                // Collapsed here makes ErrorReadingTagGridVisibility Visible. The 400 by 136 size
                // fits the small layout; the first successful read sets 540 by 258 directly on the
                // window.
                AccessOperationGridVisibility = Visibility.Collapsed;
                WindowWidth = 400;
                WindowHeight = 136;

                // From here on OnNext receives reader events; CloseViewModel undoes this.
                _unsubscriber = Globals.ConnectedReaders.Subscribe(this);
                this.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);

                // The interval is set each time the timer is started, not here.
                _resultsTimer = new DispatcherTimer();
                _resultsTimer.Tick += new EventHandler(resultsTimer_Tick);
                // Starts empty so that TagList.Clear and Count work before the first scan.
                this.TagList = new List<string>();

            }
            catch
            {

            }
        }
        #endregion

        #region Events

        private void HHReader_ProximityPercentReceived(object sender, ProximityPercentReceivedEventArgs e)
        {

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Ends the reader subscription. The null check and the reset make a second call do
        /// nothing.
        /// </summary>
        public void CloseViewModel()
        {
            if (_unsubscriber != null)
            {
                _unsubscriber.Dispose();
            }
            _unsubscriber = null;
        }

        /// <summary>
        /// Must be called before the read command runs or IsCanRead is assigned, because both
        /// dereference _window.
        /// </summary>
        public void SetOwner(AccessOperationsControl window)
        {
            _window = window;
        }

        public Visibility AccessOperationGridVisibility
        {
            get { return _accessOperationGridVisibility; }
            set
            {
                // ErrorReadingTagGridVisibility is derived from this value, so its bindings are
                // told to re-read only when this value really changes.
                if (SetProperty(ref _accessOperationGridVisibility, value, () => AccessOperationGridVisibility))
                {
                    RaisePropertyChanged(() => this.ErrorReadingTagGridVisibility);
                }
            }
        }

        /// <summary>
        /// Always the opposite of AccessOperationGridVisibility: Visible while the main grid is
        /// Collapsed, and Collapsed when it is Visible or Hidden.
        /// </summary>
        public Visibility ErrorReadingTagGridVisibility
        {
            get
            {
                if (AccessOperationGridVisibility == Visibility.Collapsed)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public System.Windows.Media.Brush ResultStatusTextColor
        {
            get { return _resultStatusTextColor; }
            set
            {
                if (SetProperty(ref _resultStatusTextColor, value, () => ResultStatusTextColor))
                {
                    this.RaisePropertyChanged(() => ResultStatusTextColor);
                }
            }
        }

        public double WindowWidth
        {
            get { return _windowWidth; }
            set
            {
                if (SetProperty(ref _windowWidth, value, () => this.WindowWidth))
                {

                }
            }
        }

        public double WindowHeight
        {
            get { return _windowHeight; }
            set
            {
                if (SetProperty(ref _windowHeight, value, () => this.WindowHeight))
                {

                }
            }
        }

        public Boolean IsAscii
        {
            get { return _isAscii; }
            set
            {
                if (SetProperty(ref _isAscii, value, () => this.IsAscii))
                {

                }
            }
        }
        /// <summary>
        /// Now holds the Tag that is SELECTED by the user
        /// </summary>
        public FxTagDataSummary SelectedTag
        {
            get { return _selectedTag; }
            set
            {
                if (SetProperty(ref _selectedTag, value, () => this.SelectedTag))
                {

                }
            }
        }

        /// <summary>
        /// Every assignment, even one made by a read, marks the EPC as changed and refreshes
        /// TagEPC_Bits_Label. The readers reset IsEPCChanged after assigning.
        /// </summary>
        public string TagToReadOrWrite
        {
            get { return _tagToReadOrWrite; }
            set
            {
                SetProperty(ref _tagToReadOrWrite, value, () => this.TagToReadOrWrite);
                this.RaisePropertyChanged(() => this.TagEPC_Bits_Label);
                this.IsEPCChanged = true;
            }
        }

        /// <summary>
        /// Counts 8 bits per character in ASCII mode and 4 per hex digit otherwise. "3000ABCD"
        /// gives "32 bits" in hex mode, and "ABCD" gives "32 bits" in ASCII mode. Spaces count as
        /// characters too.
        /// </summary>
        public string TagEPC_Bits_Label
        {
            get
            {
                if (TagToReadOrWrite.Length > 0)
                {
                    return (TagToReadOrWrite.Length * (IsAscii ? 8 : 4)).ToString() + " bits";
                }
                else
                {
                    return "0 bits";
                }
            }
        }

        /// <summary>
        /// All six TID-derived properties are recomputed from this string, so each one is announced
        /// whenever it is set.
        /// </summary>
        public string TagTID
        {
            get { return _tagTID; }
            set
            {
                SetProperty(ref _tagTID, value, () => TagTID);
                this.RaisePropertyChanged(() => this.TagTID_ISO);
                this.RaisePropertyChanged(() => this.TagTID_MFG);
                this.RaisePropertyChanged(() => this.TagTID_MFG_Label);
                this.RaisePropertyChanged(() => this.TagTID_Model);
                this.RaisePropertyChanged(() => this.TagTID_Bits);
                this.RaisePropertyChanged(() => this.TagTID_Bits_Label);
            }
        }

        /// <summary>
        /// The TID string is split at fixed character positions. For "E28FF123ABCDEF01", ISO gives
        /// "E2", MFG "8FF", Model "123" and Bits "ABCDEF01", which is "32 bits". Each part stays
        /// empty until the string is long enough to hold it.
        /// </summary>
        public string TagTID_ISO
        {
            get
            {
                if (TagTID.Length >= 2)
                {
                    return TagTID.Substring(0, 2);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string TagTID_MFG
        {
            get
            {
                if (TagTID.Length >= 5)
                {
                    return TagTID.Substring(2, 3);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Looks up the same three characters as TagTID_MFG in getTagMaskDesignerID. A code missing
        /// from that table gives an empty label.
        /// </summary>
        public string TagTID_MFG_Label
        {
            get
            {
                if (TagTID.Length >= 5)
                {

                    return getTagMaskDesignerID(TagTID.Substring(2, 3));

                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string TagTID_Model
        {
            get
            {
                if (TagTID.Length >= 8)
                {
                    return TagTID.Substring(5, 3);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Everything after the first eight characters. A string of exactly eight characters gives
        /// an empty string and "0 bits".
        /// </summary>
        public string TagTID_Bits
        {
            get
            {
                if (TagTID.Length > 8)
                {
                    return TagTID.Substring(8);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string TagTID_Bits_Label
        {
            get
            {
                if (TagTID.Length > 8)
                {
                    return (TagTID.Substring(8).Length * 4).ToString() + " bits";
                }
                else
                {
                    return "0 bits";
                }
            }
        }

        /// <summary>
        /// Like TagToReadOrWrite, any assignment marks the user data as changed and refreshes its
        /// label. "Unsupported" is stored here as a marker when user memory is treated as
        /// unsupported.
        /// </summary>
        public string TagUserData
        {
            get
            {
                return _tagUserData;
            }
            set
            {
                SetProperty(ref _tagUserData, value, () => TagUserData);
                this.RaisePropertyChanged(() => this.TagUserData_Label);
                this.IsUserDataChanged = true;
            }
        }

        /// <summary>
        /// Word offset for user-memory reads and writes. Reader_ReadTagUserData and
        /// Reader_WriteUserData multiply it by 2, and OnReadButton_Command refreshes
        /// originalUserData only when it is 0.
        /// </summary>
        public uint TagUserDataOffset
        {
            get
            {
                return _tagUserDataOffset;
            }
            set
            {

                if (value >= 0)
                {

                    if (SetProperty(ref _tagUserDataOffset, value, () => TagUserDataOffset))
                    {
                    }
                }
            }

        }
        public uint TagUserDatalen
        {
            get
            {
                return _tagUserDatalen;
            }
            set
            {
                if (value >= 0)
                {
                    _tagUserDatalen = value;
                    RaisePropertyChanged(() => this.TagUserDatalen);
                }
            }

        }
        /// <summary>
        /// Shows a bit count only when user data is supported, non-empty and not the "Unsupported"
        /// marker. For example, "00FF" in hex mode gives "Showing 16 bits"; every other case gives
        /// "0 bits".
        /// </summary>
        public string TagUserData_Label
        {
            get
            {
                if (SupportsUserData && !string.IsNullOrEmpty(TagUserData) && TagUserData.Length > 0 && TagUserData != "Unsupported")
                {
                    return "Showing " + (TagUserData.Length * (IsAscii ? 8 : 4)).ToString() + " bits";
                }
                else
                {
                    return "0 bits";
                }
            }
        }
        /// <summary>
        /// An empty or null value reads back as "00", and the setter stores "" as "00", so the hex
        /// parsing in the commands never gets an empty string. KPassWord, UserLPassword and
        /// EPCLPassword follow the same pattern.
        /// </summary>
        public string LPassWord
        {

            get
            {
                if (String.IsNullOrEmpty(_lPassWord))
                {
                    return "00";
                }
                else
                {
                    return _lPassWord;
                }
            }
            set
            {
                if (value == "")
                {
                    value = "00";
                }
                SetProperty(ref _lPassWord, value, () => LPassWord);
                RaisePropertyChanged(() => this.LPassWord);
            }
        }
        public string Memory_Bank
        {
            get { return _memory_Bank; }
            set
            {
                SetProperty(ref _memory_Bank, value, () => Memory_Bank);
                RaisePropertyChanged(() => this.Memory_Bank);
            }
        }
        public string LockPrivilege
        {
            get { return _lockPrivilege; }
            set
            {
                SetProperty(ref _lockPrivilege, value, () => LockPrivilege);
                RaisePropertyChanged(() => this.LockPrivilege);
            }
        }
        public string KPassWord
        {
            get
            {
                if (String.IsNullOrEmpty(_kPassWord))
                {
                    return "00";
                }
                else
                {
                    return _kPassWord;
                }
            }
            set
            {
                if (value == "")
                {
                    value = "00";
                }
                SetProperty(ref _kPassWord, value, () => KPassWord);
                RaisePropertyChanged(() => this.KPassWord);
            }
        }
        public string ErrorMessageTextDisplay
        {
            get { return _ErrorMessageTextDisplay; }
            set
            {
                SetProperty(ref _ErrorMessageTextDisplay, value, () => this.ErrorMessageTextDisplay);
                RaisePropertyChanged(ErrorMessageTextDisplay);
            }
        }

        public string ErrorMessageText
        {
            get { return _errorMessageText; }
            set
            {
                SetProperty(ref _errorMessageText, value, () => ErrorMessageText);
            }
        }

        public string ResultStatusText
        {
            get { return _resultStatusText; }
            set
            {
                SetProperty(ref _resultStatusText, value, () => ResultStatusText);
            }
        }

        public Boolean SupportsUserData
        {
            get { return _supportsUserData; }
            set
            {
                SetProperty(ref _supportsUserData, value, () => SupportsUserData);
            }
        }

        public List<string> TagList { get; set; }

        public string UserLPassword
        {
            get
            {
                if (String.IsNullOrEmpty(_userLPassword))
                {
                    return "00";
                }
                else
                {
                    return _userLPassword;
                }
            }
            set
            {
                if (value == "")
                {
                    value = "00";
                }
                SetProperty(ref _userLPassword, value, () => UserLPassword);
                RaisePropertyChanged(() => this.UserLPassword);
            }
        }

        public string EPCLPassword
        {
            get
            {
                if (String.IsNullOrEmpty(_epcLPassword))
                {
                    return "00";
                }
                else
                {
                    return _epcLPassword;
                }
            }
            set
            {
                if (value == "")
                {
                    value = "00";
                }
                SetProperty(ref _epcLPassword, value, () => EPCLPassword);
                RaisePropertyChanged(() => this.EPCLPassword);
            }
        }

        /// <summary>
        /// Commands are created on first access and cached. Read, lock and kill share CanRead, so
        /// all three follow IsCanRead, which the read command turns off while it runs.
        /// </summary>
        public ICommand ReadButton_Command
        {
            get
            {
                if (_readCommand == null)
                {
                    _readCommand = new DelegateCommand(this.OnReadButton_Command, this.CanRead);
                }
                return _readCommand;
            }
        }
        public ICommand LockButton_Command
        {
            get
            {
                if (_lockCommand == null)
                {
                    _lockCommand = new DelegateCommand(this.OnLockButton_Command, this.CanRead);
                }
                return _lockCommand;
            }
        }
        public ICommand KillButton_Command
        {
            get
            {
                if (_killCommand == null)
                {
                    _killCommand = new DelegateCommand(this.OnKillButton_Command, this.CanRead);
                }
                return _killCommand;
            }
        }
        /// <summary>
        /// Assigning this dereferences _window, so SetOwner must come first. The value also gates
        /// the read, lock and kill commands through CanRead.
        /// </summary>
        public bool IsCanRead
        {
            get { return _isCanRead; }
            set
            {

                SetProperty(ref _isCanRead, value, () => IsCanRead);
                _window.ReadButton.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                    }), DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Locks one memory bank of the tag named by the command parameter with the chosen
        /// privilege, and writes the outcome to the status text. An empty parameter returns before
        /// anything is sent to the reader.
        /// </summary>
        private void OnLockButton_Command(object commandParameter)
        {
            if (IsNewTagInField == false)
            {

                ResultStatusTextColor = System.Windows.Media.Brushes.Green;
                ResultStatusText = "";
            }
            string tag = commandParameter as string;
            if (string.IsNullOrEmpty(tag))
            {
                return;
            }


            TagAccess.LockAccessParams args = new TagAccess.LockAccessParams();


            // A password that is not valid hex falls back to parsing "00". The LPassWord text
            // itself is still passed to LockWaitAccess as well.
            try
            {
                args.AccessPassword = uint.Parse(LPassWord, System.Globalization.NumberStyles.HexNumber);

            }
            catch (Exception)
            {

                args.AccessPassword = uint.Parse("00", System.Globalization.NumberStyles.HexNumber);

            }

            // The bank name is turned into an index taken from the params object. A name that
            // matches no case leaves the index at 0.
            int memory_bank2 = 0;

            switch (Memory_Bank)
            {
                case "Kill Password Memory":
                    memory_bank2 = args.KillPasswordMemory;
                    break;

                case "Access Password Memory":
                    memory_bank2 = args.AccessPasswordMemory;
                    break;

                case "EPC Memory":
                    memory_bank2 = args.EPCMemory;
                    break;

                case "TID Memory":
                    memory_bank2 = args.TIDMemory;
                    break;

                case "User Memory":
                    memory_bank2 = args.UserMemory;
                    break;

            }


            // Only the entry for the chosen bank is set. An unmatched privilege name sets none,
            // and the call below is still made with the params as built.
            switch (LockPrivilege)
            {
                case "READ WRITE":
                    args.LockPrivilege[memory_bank2] = rfid.api.LOCK_PRIVILEGE.READ_WRITE;
                    break;

                case "PERMANENT LOCK":
                    args.LockPrivilege[memory_bank2] = rfid.api.LOCK_PRIVILEGE.PERMANENT_LOCK;
                    break;

                case "PERMANENT UNLOCK":
                    args.LockPrivilege[memory_bank2] = rfid.api.LOCK_PRIVILEGE.PERMANENT_UNLOCK;
                    break;

                case "UNLOCK":
                    args.LockPrivilege[memory_bank2] = rfid.api.LOCK_PRIVILEGE.UNLOCK;
                    break;

            }

            try
            {

                // Uses the reader that reported SelectedTag, so SelectedTag must be set. Any
                // exception is caught below and shown in red.
                Globals.ConnectedReaders[SelectedTag.ReaderID].LockWaitAccess(tag, args, null, LPassWord);

                ResultStatusTextColor = System.Windows.Media.Brushes.Green;
                ResultStatusText = "Lock was successful.";
            }
            catch (Exception ex)
            {
                Globals.Log(ex.Message);
                ResultStatusTextColor = System.Windows.Media.Brushes.Red;
                // Appends with +=, so any text left from earlier stays in front of the failure
                // message unless it was cleared at the start.
                ResultStatusText += "Lock failed:" + ex.Message;

            }
        }

        /// <summary>
        /// Kills the tag named by the command parameter on SelectedTag's reader, passing KPassWord
        /// as text. An empty parameter returns early.
        /// </summary>
        private void OnKillButton_Command(object commandParameter)
        {
            if (IsNewTagInField == false)
            {

                ResultStatusTextColor = System.Windows.Media.Brushes.Green;
                ResultStatusText = "";
            }
            string tag = commandParameter as string;
            if (string.IsNullOrEmpty(tag))
            {
                return;
            }


            TagAccess.KillAccessParams args = new TagAccess.KillAccessParams();

            // KPassWord falls back to "00" when empty, so a non-empty kill password string is
            // always passed.
            String kill_Password = KPassWord;

            try
            {

                Globals.ConnectedReaders[SelectedTag.ReaderID].KillWaitAccess(tag, args, null, kill_Password);

                ResultStatusTextColor = System.Windows.Media.Brushes.Green;
                ResultStatusText = "Kill was successful.";
            }
            catch (Exception ex)
            {

                Globals.Log(ex.Message);

                ResultStatusTextColor = System.Windows.Media.Brushes.Red;
                ResultStatusText += "Kill failed: " + ex.Message;

            }
        }

        /// <summary>
        /// Runs a full read of the selected tag: EPC, then TID with retries, then user data, then
        /// the status text, the queued display update and a nearby-tag scan. The cursor and
        /// IsCanRead are restored at the end, and also in the early return for an empty parameter.
        /// </summary>
        private void OnReadButton_Command(object commandParameter)
        {
            IsCanRead = false;
            Mouse.OverrideCursor = Cursors.AppStarting;
            string tag = commandParameter as string;
            if (string.IsNullOrEmpty(tag))
            {
                Mouse.OverrideCursor = null;
                IsCanRead = true;
                return;
            }
            if (IsNewTagInField == false)
            {

                ResultStatusTextColor = System.Windows.Media.Brushes.Green;
                ResultStatusText = "";
            }
            // On success, Reader_ReadTagEPC has already read TID once and refreshed SelectedTag
            // and TagToReadOrWrite.
            bool IsReadTagEPCSuccessful = Reader_ReadTagEPC(tag);
            Boolean IsReadTIDSuccessful = false;
            Boolean IsReadTagUserDataSuccessful = false;


            if (IsReadTagEPCSuccessful)
            {
                // Only the first successful read switches to the edit layout, by showing the main
                // grid and resizing the window. IsRetryDialog is set false further down.
                if (IsRetryDialog == true)
                {
                    AccessOperationGridVisibility = Visibility.Visible;
                    _window.Title = "Edit Tag Details";
                    _window.Width = 540;
                    _window.Height = 258;
                }
                workingEPC = SelectedTag.TagID;
                originalEPC = SelectedTag.TagID;

                IsReadTIDSuccessful = Reader_ReadTagTID();

                // Retries the TID read up to twice. If the call above fails, the loop's increment
                // step reads again with i becoming 1, then once more with i becoming 2, and stops
                // there even if the last read failed.
                for (int i = 0; IsReadTIDSuccessful == false && i < 2; IsReadTIDSuccessful = Reader_ReadTagTID(), i++) { };

                if (IsReadTIDSuccessful == false)
                {
                    ResultStatusTextColor = System.Windows.Media.Brushes.Red;
                    ResultStatusText = ResultStatusText + "The TID Memory Bank of the selected tag could not be read. ";
                }

                // Reader_ReadTagUserData sets SupportsUserData itself, and the checks below depend
                // on that.
                IsReadTagUserDataSuccessful = Reader_ReadTagUserData(TagUserDataOffset);
                workingUserData = SelectedTag.UserData;
                // originalUserData only tracks a read that starts at word 0.
                if (TagUserDataOffset == 0)
                    originalUserData = SelectedTag.UserData == null ? "" : SelectedTag.UserData;

                if (IsReadTagUserDataSuccessful == false && SupportsUserData == true)
                {
                    ResultStatusTextColor = System.Windows.Media.Brushes.Red;
                    ResultStatusText = ResultStatusText + "The User Data Memory Bank of the selected tag could not be read. ";
                }


                // The reads above assign TagToReadOrWrite and TagUserData, whose setters mark the
                // fields as changed. Clearing the flags here means freshly read values don't count
                // as edits.
                IsEPCChanged = false;
                IsUserDataChanged = false;
                // Success needs the TID read plus a user-data result that matches support: either
                // a read that worked (SupportsUserData true) or a tag reported as unsupported
                // (both false). A failed read of a bank still counted as present (read false,
                // SupportsUserData true) gives the retry message instead.
                if (IsNewTagInField == false && IsReadTIDSuccessful == true && ((IsReadTagUserDataSuccessful == true && SupportsUserData == true) || (IsReadTagUserDataSuccessful == false && SupportsUserData == false)))
                {
                    ResultStatusTextColor = System.Windows.Media.Brushes.Green;
                    ResultStatusText = "Read EPC was successful.";
                }
                else if (IsNewTagInField == false)
                {
                    ResultStatusTextColor = System.Windows.Media.Brushes.Red;
                    ResultStatusText = ResultStatusText + "Please try again. If the problem persists, the tag might be out of range or specific memory area might be locked.";
                }

            }

            else
            {
                // A failed EPC read clears TID and marks user data unsupported. That assignment
                // sets IsUserDataChanged, so the flags are reset just below.
                TagTID = string.Empty;
                TagUserData = "Unsupported";
                SupportsUserData = false;
                IsEPCChanged = false;
                IsUserDataChanged = false;
                if (IsNewTagInField == false)
                {
                    ResultStatusTextColor = System.Windows.Media.Brushes.Red;
                    ResultStatusText = "The EPC Memory Bank of the selected tag could not be read. Please try again. If the problem persists or the tag might be out of range or specific memory area might be locked.";
                }
            }


            // The display fields are refreshed through Globals.UIDispatcher.BeginInvoke, so they
            // change only after the current work. The changed flags are reset inside the callback
            // because the setters raise them again. In ASCII mode the hex values go through
            // Utilities.HexToAscii.
            if (IsAscii)
            {
                Globals.UIDispatcher.BeginInvoke((Action)(() =>
                {
                    TagToReadOrWrite = Utilities.HexToAscii(this.SelectedTag.TagID);
                    if (SupportsUserData)
                    {
                        TagUserData = Utilities.HexToAscii(this.SelectedTag.UserData);

                    }
                    IsEPCChanged = false;
                    IsUserDataChanged = false;

                }));
            }
            else
            {
                Globals.UIDispatcher.BeginInvoke((Action)(() =>
                {
                    TagToReadOrWrite = this.SelectedTag.TagID;
                    if (SupportsUserData)
                    {
                        TagUserData = this.SelectedTag.UserData;

                    }
                    IsEPCChanged = false;
                    IsUserDataChanged = false;

                }));

            }
            // After the first success, each read waits a second and rescans. If the scan finds
            // nothing, the selected tag alone is put in the list; a non-empty scan clears
            // IsNewTagInField.
            if (IsRetryDialog == false)
            {
                Thread.Sleep(1000);
                ReadTagsInRange();
                // ReadTagsInRange replaces TagList with a new list, so ItemsSource is reassigned
                // and the items refreshed.
                _window.EPCBits.ItemsSource = this.TagList;
                _window.EPCBits.Items.Refresh();

                if (this.TagList.Count == 0)
                {
                    TagList.Add(SelectedTag.TagID);
                    _window.EPCBits.ItemsSource = this.TagList;
                    _window.EPCBits.Items.Refresh();
                    if (this.TagList.Count == 0 && IsReadTagEPCSuccessful == false)
                    {
                        IsNewTagInField = false;
                        ResultStatusTextColor = System.Windows.Media.Brushes.Red;
                        ResultStatusText = ResultStatusText + " No additional tags in range. Please try again.";
                    }
                }
                else
                {
                    IsNewTagInField = false;
                }

            }

            else
            {
                // On the first successful read this leaves the retry layout for good. It scans
                // nearby tags and makes sure the selected tag heads the list, trimmed to five
                // entries.
                if (IsReadTagEPCSuccessful)
                {
                    IsRetryDialog = false;
                    IsNewTagInField = false;

                    ReadTagsInRange();
                    // For example, if the scan returns five other tags, the selected one is
                    // inserted at index 0 and the entry pushed to index 5 is removed.
                    if (!this.TagList.Any(p => p.Equals(SelectedTag.TagID)))
                    {
                        TagList.Insert(0, SelectedTag.TagID);
                        if (TagList.Count > 5) TagList.RemoveAt(5);
                    }
                    _window.EPCBits.ItemsSource = this.TagList;
                    _window.EPCBits.Items.Refresh();
                }
            }


            // Restarts the 30-second timer that clears ResultStatusText.
            _resultsTimer.Interval = new TimeSpan(0, 0, 0, 30, 0);
            _resultsTimer.Start();
            Mouse.OverrideCursor = null;
            IsCanRead = true;

        }

        /// <summary>
        /// Shared can-execute check for the read, lock and kill commands; the parameter is ignored.
        /// </summary>
        public bool CanRead(object commandParameter)
        {
            return IsCanRead;
        }

        public ICommand EPCSelectionChanged_Command
        {
            get
            {
                if (_epcSelectionChangedCommand == null)
                {
                    _epcSelectionChangedCommand = new DelegateCommand(this.EPCBits_SelectionChanged);
                }
                return _epcSelectionChangedCommand;
            }
        }

        public ICommand WriteEPCButton_Command
        {
            get
            {
                if (_writeEPCCommand == null)
                {
                    _writeEPCCommand = new DelegateCommand(this.OnWriteEPCButton_Command, this.CanWriteEPC);
                }
                return _writeEPCCommand;
            }
        }

        /// <summary>
        /// Writes the edited EPC. In ASCII mode the text goes through Utilities.AsciiToHex;
        /// otherwise whitespace is removed. The result must be a whole number of 4-hex-digit words.
        /// On success it starts the status timer and reads the EPC back using the new value.
        /// </summary>
        private void OnWriteEPCButton_Command(object commandParameter)
        {

            string tag;
            if (IsAscii)
            {
                tag = Utilities.AsciiToHex(TagToReadOrWrite);
            }
            else
            {
                tag = Regex.Replace(TagToReadOrWrite, @"\s+", "");
            }
            // For example, "3000 ABCD" becomes "3000ABCD", which is 8 digits or two words, and
            // passes. "3000A" has 5 digits and shows the error box without writing.
            if (tag.Length % 4 != 0)
            {
                MessageBoxEx.Show("Value is not word aligned. Please correct the value and try again.", "Error");
                return;

            }

            ResultStatusText = "";
            if (IsNewTagInField == false)
            {

                ResultStatusTextColor = System.Windows.Media.Brushes.Green;
                ResultStatusText = "";
            }
            Globals.Log("WriteTag:" + tag);

            // Reader_WriteTag sets SelectedTag.TagID to the new value, so the read-back below,
            // called with that same value, looks for the tag under its new EPC.
            if (Reader_WriteTag(tag) == true)
            {
                ResultStatusTextColor = System.Windows.Media.Brushes.Green;
                ResultStatusText = "Write was successful.";
                _resultsTimer.Interval = new TimeSpan(0, 0, 0, 30, 0);
                _resultsTimer.Start();
                Reader_ReadTagEPC(tag);
            }
            else
            {
                ResultStatusTextColor = System.Windows.Media.Brushes.Red;
                ResultStatusText = "The write to EPC Memory Bank operation failed.  Please try again.  If the problem persists, the tag might be out of range or specific memory area might be locked.";
            }
        }

        /// <summary>
        /// Enables the EPC write button only for non-empty printable ASCII (0x20 to 0x7E) whose hex
        /// form has a non-zero length that is a multiple of four. Any other character, such as a
        /// tab, disables it.
        /// </summary>
        public bool CanWriteEPC(object commandParameter)
        {
            string tag = commandParameter as string;
            if (string.IsNullOrEmpty(tag))
            {
                return false;
            }

            bool IsNotNumber = false;
            foreach (char c in tag)
            {
                if (c >= 0x20 && c <= 0x7e) continue; //check if ascii
                IsNotNumber = true;
                break;
            }

            if (IsNotNumber == true)
            {
                return false;
            }


            string hextTag;
            if (IsAscii)
            {
                hextTag = Utilities.AsciiToHex(tag);
            }
            else
            {
                hextTag = Regex.Replace(tag, @"\s+", "");
            }
            // In hex mode, for example, "3000 ABCD" strips to 8 digits and enables the button,
            // while "300" has 3 and does not. IsNotNumber is already false by this point.
            if (hextTag.Length > 0 && hextTag.Length % 4 == 0 && !IsNotNumber)
            {
                return true;
            }

            return false;
        }

        public ICommand WriteUserDataButton_Command
        {
            get
            {
                if (_writeUserDataCommand == null)
                {
                    _writeUserDataCommand = new DelegateCommand(this.OnWriteUserDataButton_Command, this.CanWriteUserData);
                }
                return _writeUserDataCommand;
            }
        }

        /// <summary>
        /// Writes TagUserData at TagUserDataOffset when user memory is supported, converting ASCII
        /// or stripping whitespace as the EPC write does. Here word alignment is checked only
        /// inside Reader_WriteUserData.
        /// </summary>
        private void OnWriteUserDataButton_Command(object commandParameter)
        {
            UInt32 offset = this.TagUserDataOffset;
            // Starts true, so the failure branch runs only when Reader_WriteUserData returns
            // false.
            Boolean IsWriteUserDataSuccessful = true;
            if (SupportsUserData)
            {
                string tag;
                if (IsAscii)
                {
                    tag = Utilities.AsciiToHex(TagUserData);
                }
                else
                {
                    tag = Regex.Replace(TagUserData, @"\s+", "");
                }
                if (IsNewTagInField == false)
                {

                    ResultStatusTextColor = System.Windows.Media.Brushes.Green;
                    ResultStatusText = "";
                }
                IsWriteUserDataSuccessful = Reader_WriteUserData(tag, offset);
            }
            if (IsWriteUserDataSuccessful == true)
            {
                ResultStatusTextColor = System.Windows.Media.Brushes.Green;
                ResultStatusText = "Write was successful.";
                _resultsTimer.Interval = new TimeSpan(0, 0, 0, 30, 0);
                _resultsTimer.Start();
            }
            else
            {
                ResultStatusTextColor = System.Windows.Media.Brushes.Red;
                ResultStatusText = "The write to User Memory Bank operation failed.  Please try again.  If the problem persists,the tag might be out of range or specific memory area might be locked.";
            }

        }

        /// <summary>
        /// Enables the user-data write button only when user memory is supported and the hex form
        /// has a non-zero length that is a multiple of four. The printable-ASCII check applies in
        /// ASCII mode only. Each evaluation also sets IsUserDataChanged to the result.
        /// </summary>
        public bool CanWriteUserData(object commandParameter)
        {
            string tag = commandParameter as string;
            if (string.IsNullOrEmpty(tag))
            {
                return false;
            }

            string hexTag;

            if (IsAscii)
            {
                bool IsNotNumber = false;
                foreach (char c in tag)
                {
                    if (c >= 0x20 && c <= 0x7e) continue; //check if ascii
                    IsNotNumber = true;
                    break;
                }

                if (IsNotNumber)
                {
                    return false;
                }
                hexTag = Utilities.AsciiToHex(tag);
            }
            else
            {
                hexTag = Regex.Replace(tag, @"\s+", "");
            }

            if (hexTag.Length > 0 && hexTag.Length % 4 == 0 && SupportsUserData)
            {
                IsUserDataChanged = true;
                return true;

            }
            IsUserDataChanged = false;
            return false;
        }

        #endregion

        #region Observer

        /// <summary>
        /// Hands every reader change to ReaderEventsProcessor.RouteReaderEvent, with myUpdateRead
        /// and myUpdateStatus as the read and status callbacks.
        /// </summary>
        public void OnNext(PropertyChangedEventArgs value)
        {
            ReaderEventsProcessor.RouteReaderEvent(value, myUpdateRead, myUpdateStatus);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
        #endregion

        #region DataOperations
        /// <summary>
        /// Reads the EPC bank of the given tag, or of SelectedTag when called without an argument,
        /// using EPCLPassword. On success it updates TagToReadOrWrite and SelectedTag and then also
        /// reads TID. It returns true whenever the EPC read succeeded, whatever the TID result.
        /// </summary>
        public bool Reader_ReadTagEPC(string tag = "")
        {
            if (tag == "")
            {
                Globals.Log("AccessOperationsControl.ReadTagEPC parameter = \"");
                tag = SelectedTag.TagID;
            }
            Globals.Log("AccessOperationsControl.ReadTagEPC tag = " + tag);

            TagAccess.ReadAccessParams args = new TagAccess.ReadAccessParams();
            try
            {
                // Invalid hex in the password falls back to 0 by parsing "00". The EPCLPassword
                // text itself is also passed to ReadWaitAccess.
                args.AccessPassword = uint.Parse(EPCLPassword, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                args.AccessPassword = uint.Parse("00", System.Globalization.NumberStyles.HexNumber);
            }

            args.MemoryBank = MEMORY_BANK.EPC;
            // Byte 4 is word 2 of the EPC bank, where EPC data begins in the Gen2 layout after the
            // CRC and PC words. The byte count is the length of the tag's byte array, so the read
            // covers an EPC of the same length.
            args.ByteOffset = 4;
            byte[] bytes = Utilities.getBytesFromHex(tag);
            args.ByteCount = (uint)bytes.Length;
            List<ushort> antennaList = new List<ushort>();
            antennaList.Add(antennaId);
            AntennaInfo antennaInfo = null;
            TagData tagData = null;
            // Only AAR devices get an explicit antenna list holding antennaId; other readers get
            // null.
            if (Globals.ConnectedReaders[SelectedTag.ReaderID].isAARDevice)
                antennaInfo = new AntennaInfo(antennaList.ToArray());

            // Each catch replaces this with a non-success value, and the method only compares it
            // with RFID_API_SUCCESS. The particular value a catch chooses therefore only marks
            // failure.
            RFIDResults results = RFIDResults.RFID_API_SUCCESS;
            try
            {

                tagData = Globals.ConnectedReaders[SelectedTag.ReaderID].ReadWaitAccess(tag, args, antennaInfo, EPCLPassword);
                Globals.Log("AccessOperationsControl.ReadTagEPC tagData.TagID = " + tagData.TagID);
                // This setter marks IsEPCChanged, which the callers reset afterwards.
                TagToReadOrWrite = tagData.TagID;


                //It's unlikely the tag is different but we need to set this value (which updates the grid)
                SelectedTag.TagID = tagData.TagID;
                SelectedTag.TagData = tagData;
                this.RaisePropertyChanged(() => this.SelectedTag);


            }
            catch (OperationFailureException ex)
            {
                Globals.Log("Result: " + ex.Result.ToString());
                Globals.Log("Message: " + ex.Message);
                Globals.Log("VendorMessage: " + ex.VendorMessage);
                ErrorMessageTextDisplay = ex.Message;
                results = ex.Result;
            }
            catch (InvalidUsageException ex)
            {
                ErrorMessageTextDisplay = ex.Message;
                results = RFIDResults.RFID_INVALID_ARGUMENTS;
            }
            catch (Exception ex)
            {
                // Messages that mention "trigger" or "Unread" are replaced with a general retry
                // hint; other messages are shown as they are.
                if (ex.Message.IndexOf("trigger") > -1 || ex.Message.IndexOf("Unread") > -1)
                {
                    ErrorMessageTextDisplay = "operation failed. Please try again.  If the problem persists, the tag might be out of range or specific memory area might be locked.";
                }
                else
                {
                    ErrorMessageTextDisplay = ex.Message;
                }
                results = RFIDResults.RFID_OPERATION_IN_PROGRESS;
            }

            if (results != RFIDResults.RFID_API_SUCCESS)
            {
                return false;
            }

            // Its result is ignored here. OnReadButton_Command checks TID separately with its own
            // retries.
            Reader_ReadTagTID();

            return true;
        }

        /// <summary>
        /// Reads TID memory for SelectedTag with offset 0, byte count 0 and access password 0, and
        /// stores the bank data in TagTID and SelectedTag.TID. Any exception makes it return false
        /// with TagTID left empty.
        /// </summary>
        public bool Reader_ReadTagTID()
        {

            string tag = SelectedTag.TagID;
            TagAccess.ReadAccessParams args = new TagAccess.ReadAccessParams();

            args.AccessPassword = 0;
            args.MemoryBank = MEMORY_BANK.TID;
            args.ByteOffset = 0;
            args.ByteCount = 0;

            List<ushort> antennaList = new List<ushort>();

            antennaList.Add(antennaId);
            AntennaInfo antennaInfo = null;
            TagData tagData = null;
            if (Globals.ConnectedReaders[SelectedTag.ReaderID].isAARDevice)
                antennaInfo = new AntennaInfo(antennaList.ToArray());

            // Cleared first so that a failed read leaves the TID fields and labels empty instead
            // of showing the previous tag's values.
            TagTID = "";
            RFIDResults results = RFIDResults.RFID_API_SUCCESS;


            try
            {
                tagData = Globals.ConnectedReaders[SelectedTag.ReaderID].ReadWaitAccess(tag, args, antennaInfo, null);

                TagTID = tagData.MemoryBankData;
                SelectedTag.TID = TagTID;
                this.RaisePropertyChanged(() => this.SelectedTag);
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("Result: " + ex.Result.ToString());
                Globals.Log("Message: " + ex.Message);
                Globals.Log("VendorMessage: " + ex.VendorMessage);
                ErrorMessageTextDisplay = ex.Message;
                results = ex.Result;


            }
            catch (InvalidUsageException ex)
            {
                ErrorMessageTextDisplay = ex.Message;
                results = RFIDResults.RFID_INVALID_ARGUMENTS;

            }
            catch (Exception ex)
            {
                if (ex.Message.IndexOf("trigger") > -1 || ex.Message.IndexOf("Unread") > -1)
                {
                    ErrorMessageTextDisplay = "Operation failed. Please try again.  If the problem persists, the tag might be out of range or specific memory area might be locked.";
                }
                else
                {
                    ErrorMessageTextDisplay = ex.Message;
                }
                results = RFIDResults.RFID_OPERATION_IN_PROGRESS;

            }




            if (results != RFIDResults.RFID_API_SUCCESS)
            {
                return false;
            }
            return true;
        }




        /// <summary>
        /// Reads user memory from the given word offset using UserLPassword. It sets TagUserData,
        /// SelectedTag.UserData and SupportsUserData from the outcome, and returns true only on a
        /// successful read.
        /// </summary>
        public bool Reader_ReadTagUserData(uint offset)
        {
            TagAccess.ReadAccessParams args = new TagAccess.ReadAccessParams();



            try
            {
                args.AccessPassword = uint.Parse(UserLPassword, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                args.AccessPassword = uint.Parse("00", System.Globalization.NumberStyles.HexNumber);
            }

            args.MemoryBank = MEMORY_BANK.USER;
            // Converts the word offset to a byte offset: offset 3 gives ByteOffset 6. A count of 0
            // is passed as is.
            args.ByteOffset = offset * 2;
            args.ByteCount = 0;



            string tag = SelectedTag.TagID;
            List<ushort> antennaList = new List<ushort>();

            antennaList.Add(antennaId);
            AntennaInfo antennaInfo = null;
            TagData tagData = null;


            if (Globals.ConnectedReaders[SelectedTag.ReaderID].isAARDevice)
                antennaInfo = new AntennaInfo(antennaList.ToArray());

            RFIDResults results = RFIDResults.RFID_API_SUCCESS;

            // Preset to the unsupported state, so any failure path that doesn't override these
            // values leaves user memory marked unsupported.
            TagUserData = "Unsupported";
            SupportsUserData = false;
            try
            {

                tagData = Globals.ConnectedReaders[SelectedTag.ReaderID].ReadWaitAccess(tag, args, antennaInfo, UserLPassword);

                SupportsUserData = true;


                TagUserData = tagData.MemoryBankData;
                SelectedTag.UserData = TagUserData;
                this.RaisePropertyChanged(() => this.SelectedTag);
            }
            catch (OperationFailureException ex)
            {

                Globals.Log("Result: " + ex.Result.ToString());
                Globals.Log("Message: " + ex.Message);
                Globals.Log("VendorMessage: " + ex.VendorMessage);
                ErrorMessageTextDisplay = ex.Message;
                results = ex.Result;

                // A failure counts as unsupported only when the vendor message contains "Tag does
                // not support" and the result is RFID_OPERATION_IN_PROGRESS. Any other operation
                // failure keeps user memory marked supported with empty data, which
                // OnReadButton_Command reports as a read failure.
                if (ex.VendorMessage != null && ex.VendorMessage.Contains("Tag does not support") == true && ex.Result == RFIDResults.RFID_OPERATION_IN_PROGRESS)
                {
                    SupportsUserData = false;
                    TagUserData = "Unsupported";
                }

                else
                {
                    SupportsUserData = true;
                    TagUserData = "";
                }

            }
            catch (InvalidUsageException ex)
            {

                Globals.Log("Message: " + ex.Message);
                Globals.Log("VendorMessage: " + ex.VendorMessage);

                ErrorMessageTextDisplay = ex.Message;
                results = RFIDResults.RFID_INVALID_ARGUMENTS;
                SupportsUserData = false;
            }
            catch (Exception ex)
            {
                Globals.Log("Source: " + ex.Source);
                Globals.Log("Message: " + ex.Message);
                if (ex.Message.IndexOf("trigger") > -1 || ex.Message.IndexOf("Unread") > -1)
                {
                    ErrorMessageTextDisplay = "operation failed. Please try again.  If the problem persists, the tag might be out of range or specific memory area might be locked.";
                }
                else
                {
                    ErrorMessageTextDisplay = ex.Message;
                }

                results = RFIDResults.RFID_OPERATION_IN_PROGRESS;

                SupportsUserData = false;
            }

            if (results != RFIDResults.RFID_API_SUCCESS)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes new EPC data to SelectedTag using EPCLPassword. Empty or non-word-aligned input
        /// returns false without a reader call. On success, TagToReadOrWrite and SelectedTag.TagID
        /// take the new value.
        /// </summary>
        public bool Reader_WriteTag(string tag)
        {
            if (string.IsNullOrEmpty(tag))
            {
                return false;
            }
            if (tag.Length % 4 != 0)
            {
                return false;
            }

            TagAccess.WriteSpecificFieldAccessParams args = new TagAccess.WriteSpecificFieldAccessParams();


            try
            {
                args.AccessPassword = uint.Parse(EPCLPassword, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                args.AccessPassword = uint.Parse("00", System.Globalization.NumberStyles.HexNumber);
            }

            byte[] bytes = Utilities.getBytesFromHex(tag);
            args.WriteData = bytes;
            args.WriteDataLength = (uint)bytes.Length;

            List<ushort> antennaList = new List<ushort>();
            antennaList.Add(antennaId);
            AntennaInfo antennaInfo = null;

            if (Globals.ConnectedReaders[SelectedTag.ReaderID].isAARDevice)
                antennaInfo = new AntennaInfo(antennaList.ToArray());

            RFIDResults results = RFIDResults.RFID_API_SUCCESS;
            try
            {

                // Addresses the tag by its current EPC. SelectedTag.TagID changes to the new value
                // only after the write succeeds.
                Globals.ConnectedReaders[SelectedTag.ReaderID].WriteWaitEPCAccess(SelectedTag.TagID, args, antennaInfo, EPCLPassword);

                TagToReadOrWrite = tag;
                SelectedTag.TagID = tag;
                this.RaisePropertyChanged(() => this.SelectedTag);
            }
            catch (OperationFailureException ex)
            {
                Globals.Log("Result: " + ex.Result.ToString());
                Globals.Log("Message: " + ex.Message);
                Globals.Log("VendorMessage: " + ex.VendorMessage);
                ErrorMessageTextDisplay = ex.Message;
                results = ex.Result;
            }
            catch (InvalidUsageException ex)
            {
                Globals.Log("Message: " + ex.Message);
                Globals.Log("VendorMessage: " + ex.VendorMessage);
                ErrorMessageTextDisplay = ex.Message;
                results = RFIDResults.RFID_INVALID_ARGUMENTS;
            }
            catch (Exception ex)
            {
                // Only marks failure; the caller sees false either way.
                results = RFIDResults.RFID_NO_TAG_IN_FIELD;
                if (ex.Message.IndexOf("trigger") > -1 || ex.Message.IndexOf("Unread") > -1)
                {
                    ErrorMessageTextDisplay = "operation failed. Please try again.  If the problem persists, the tag might be out of range or specific memory area might be locked.";
                }
                else
                {
                    ErrorMessageTextDisplay = ex.Message;
                }
            }
            if (results != RFIDResults.RFID_API_SUCCESS)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes hex user data at a word offset using UserLPassword. Empty or non-word-aligned
        /// input returns false before any reader call. Only the outcome is returned; on failure the
        /// one view field it changes is ErrorMessageTextDisplay.
        /// </summary>
        public bool Reader_WriteUserData(string userData, uint offset)
        {
            if (string.IsNullOrEmpty(userData))
            {
                return false;
            }
            if (userData.Length % 4 != 0)
            {
                return false;
            }

            // Converts the word offset to a byte offset: word 2 becomes ByteOffset 4.
            offset *= 2;


            TagAccess.WriteAccessParams args = new TagAccess.WriteAccessParams();

            args.MemoryBank = MEMORY_BANK.USER;

            try
            {
                args.AccessPassword = uint.Parse(UserLPassword, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                args.AccessPassword = uint.Parse("00", System.Globalization.NumberStyles.HexNumber);
            }

            byte[] bytes = Utilities.getBytesFromHex(userData);
            args.WriteData = bytes;
            args.WriteDataLength = (uint)bytes.Length;
            args.ByteOffset = offset;

            List<ushort> antennaList = new List<ushort>();
            antennaList.Add(antennaId);
            AntennaInfo antennaInfo = null;

            if (Globals.ConnectedReaders[SelectedTag.ReaderID].isAARDevice)
                antennaInfo = new AntennaInfo(antennaList.ToArray());

            RFIDResults results = RFIDResults.RFID_API_SUCCESS;
            try
            {

                Globals.ConnectedReaders[SelectedTag.ReaderID].WriteWaitAccess(SelectedTag.TagID, args, antennaInfo, UserLPassword);
            }
            catch (OperationFailureException ex)
            {
                ErrorMessageTextDisplay = ex.Message;
                results = ex.Result;
            }
            catch (InvalidUsageException ex)
            {
                ErrorMessageTextDisplay = ex.Message;
                results = RFIDResults.RFID_INVALID_ARGUMENTS;
            }
            catch (Exception ex)
            {
                results = RFIDResults.RFID_NO_TAG_IN_FIELD;
                if (ex.Message.IndexOf("trigger") > -1 || ex.Message.IndexOf("Unread") > -1)
                {
                    ErrorMessageTextDisplay = "operation failed. Please try again.  If the problem persists, the tag might be out of range or specific memory area might be locked.";
                }
                else
                {
                    ErrorMessageTextDisplay = ex.Message;
                }
            }
            if (results != RFIDResults.RFID_API_SUCCESS)
            {
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Handles a pick in the EPCBits combo box once the edit layout is shown. It points
        /// SelectedTag at the chosen EPC, clears its cached bank data and the offset, and reruns
        /// the read command for it. It returns early while still in the retry layout, or when the
        /// sender isn't a ComboBox with a selection.
        /// </summary>
        public void EPCBits_SelectionChanged(object sender)
        {
            if (IsRetryDialog == true)
                return;
            ComboBox cb = sender as ComboBox;
            if (cb == null) return;
            if (string.IsNullOrEmpty((string)cb.SelectedItem))
            {
                return;
            }
            // When IsToggleEvent is set, one event that carries the already-selected EPC is
            // skipped. Every event that reaches this check clears the flag.
            if (IsToggleEvent == true && (string)cb.SelectedItem == SelectedTag.TagID)
            {
                IsToggleEvent = false;
                return;
            }
            IsToggleEvent = false;

            // Cleared so that EPC, TID and user data from the previous tag aren't shown while the
            // new read runs. Offset 0 makes that read refresh originalUserData.
            SelectedTag.TagID = (string)cb.SelectedItem;
            SelectedTag.EPC = "";
            SelectedTag.TID = "";
            SelectedTag.UserData = "";

            TagUserDataOffset = 0;
            SupportsUserData = false;
            RaisePropertyChanged(() => this.SelectedTag);


            // Invoke runs the read synchronously on the UI dispatcher.
            Globals.UIDispatcher.Invoke(() =>
            {
                OnReadButton_Command(SelectedTag.TagID);
            });

        }
        /************************************************************************/
        /* Utilties
        /************************************************************************/

        public void ReadTagsInRange()
        {
            // Runs one inventory round on every enabled reader, waits two seconds while
            // myUpdateRead collects tags into _tagData, then lists up to five EPCs by descending
            // PeakRSSI. TagList is cleared first and then replaced with a new list, so views bound
            // to it need their ItemsSource reset, as the read command does.
            TagList.Clear();
            _tagData.Clear();
            RaisePropertyChanged(() => this.TagList);
            foreach (IReader reader in Globals.ConnectedReaders.Where(p => p.IsEnabled))
            {
                reader.InventorySingleRound();
            }
            Thread.Sleep(2000);
            // For example, say seven tags are seen and the selected one ranks sixth. The top five
            // are taken, the selected EPC is put at index 0, and the list is cut back to five,
            // dropping the fifth-strongest.
            TagList = _tagData.OrderByDescending(p => p.PeakRSSI).Select(p => p.TagID).Take(5).ToList();
            if (_tagData.Any(p => p.TagID == SelectedTag.TagID) && !TagList.Contains(SelectedTag.TagID))
            {
                TagList.Insert(0, SelectedTag.TagID);
                if (TagList.Count > 5) TagList.RemoveAt(5);
            }
        }

        /// <summary>
        /// Starts locating the given tag on SelectedTag's reader. Failures here and in
        /// StopTagLocate are only logged.
        /// </summary>
        public void StartTagLocate(string TagId)
        {
            try
            {

                Globals.ConnectedReaders[SelectedTag.ReaderID].PerfomTagLocate(TagId);

            }
            catch (Exception ex)
            {
                Globals.Log("Tag locate failed: " + ex.Message);
            }
        }
        public void StopTagLocate()
        {
            try
            {
                Globals.ConnectedReaders[SelectedTag.ReaderID].StopTagLocate();
            }
            catch (Exception ex)
            {
                Globals.Log("Stop tag locate failed: " + ex.Message);
            }
        }


        #region ISubscription implementation

        /// <summary>
        /// Only the inventory-stop and access-stop events do anything; both clear
        /// Globals.IsSingleRoundInventory. Every other status type is ignored.
        /// </summary>
        private void myUpdateStatus(string readerHostName, StatusEventData eventData)
        {
            switch (eventData.StatusEventType)
            {
                case STATUS_EVENT_TYPE.INVENTORY_START_EVENT:
                    break;

                case STATUS_EVENT_TYPE.INVENTORY_STOP_EVENT:
                    Globals.IsSingleRoundInventory = false;
                    break;

                case STATUS_EVENT_TYPE.ACCESS_START_EVENT:
                    break;

                case STATUS_EVENT_TYPE.ACCESS_STOP_EVENT:
                    Globals.IsSingleRoundInventory = false;
                    break;

                case STATUS_EVENT_TYPE.BATCH_MODE_EVENT:
                    break;

                case STATUS_EVENT_TYPE.UNEXPECTED_READER_HALT_EVENT:
                    break;

                case STATUS_EVENT_TYPE.WRITE_ACCESS_FIELD_NOT_SUPPORTED_EVENT:
                    break;

                case STATUS_EVENT_TYPE.READ_ACCESS_FIELD_NOT_SUPPORTED_EVENT:
                    break;

                case STATUS_EVENT_TYPE.BATTERY_EVENT:
                    break;

                case STATUS_EVENT_TYPE.TEMPERATURE_ALARM_EVENT:
                    break;

                case STATUS_EVENT_TYPE.POWER_EVENT:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Looks up the reader by host name, fetches tags with GetReadTags(1000) and adds each EPC
        /// that isn't yet in _tagData.
        /// </summary>
        private void myUpdateRead(string readerHostName, ReadEventData eventData)
        {
            IReader reader = Globals.ConnectedReaders.FirstOrDefault(t => t.HostName == readerHostName);

            TagData[] myTags = reader.Actions.GetReadTags(1000);


            if (myTags != null)
            {
                foreach (TagData tag in myTags)
                {
                    // The first report of an EPC is kept, so its PeakRSSI is the one
                    // ReadTagsInRange later ranks by.
                    if (_tagData.Exists(p => p.TagID == tag.TagID) == false)
                    {
                        _tagData.Add(tag);
                    }
                }
                RaisePropertyChanged(() => this.TagList);
            }

        }

        #endregion



        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Fires 30 seconds after a start and stops itself, so the status text is cleared once per
        /// start.
        /// </summary>
        private void resultsTimer_Tick(object sender, EventArgs e)
        {
            ResultStatusText = "";
            _resultsTimer.Stop();
        }

        /// <summary>
        /// Maps a three-character TID field to a name from a fixed table. Each name is reached by
        /// two codes that differ only in the first digit, 0 or 8, such as "001" and "801". Matching
        /// is case-sensitive, so lowercase hex letters and unknown codes give an empty string.
        /// </summary>
        private static string getTagMaskDesignerID(string id)
        {
            string designerID = string.Empty;

            switch (id)
            {
                case "001":
                case "801":
                    designerID = "Impinj";
                    break;
                case "002":
                case "802":
                    designerID = "Texas Instruments";
                    break;
                case "003":
                case "803":
                    designerID = "Alien Technology";
                    break;
                case "004":
                case "804":
                    designerID = "Intelleflex";
                    break;
                case "005":
                case "805":
                    designerID = "Atmel";
                    break;
                case "006":
                case "806":
                    designerID = "NXP";
                    break;
                case "007":
                case "807":
                    designerID = "ST Microelectronics";
                    break;
                case "008":
                case "808":
                    designerID = "EP Microelectronics";
                    break;
                case "009":
                case "809":
                    designerID = "Motorola";
                    break;
                case "00A":
                case "80A":
                    designerID = "Sentech Snd Bhd";
                    break;
                case "00B":
                case "80B":
                    designerID = "EM Microelectronics";
                    break;
                case "00C":
                case "80C":
                    designerID = "Renesas Technology Corp.";
                    break;
                case "00D":
                case "80D":
                    designerID = "MStar";
                    break;
                case "00E":
                case "80E":
                    designerID = "Tyco International";
                    break;
                case "00F":
                case "80F":
                    designerID = "Quanray Electronics";
                    break;
                case "010":
                case "810":
                    designerID = "Fujitsu";
                    break;
                case "011":
                case "811":
                    designerID = "LSIS";
                    break;
                case "012":
                case "812":
                    designerID = "CAEN RFID srl";
                    break;
                case "013":
                case "813":
                    designerID = "Productivity Engineering Gesellschaft fuer IC Design mbH";
                    break;
                default:
                    designerID = string.Empty;
                    break;
            }

            return designerID;

        }
    }


}
