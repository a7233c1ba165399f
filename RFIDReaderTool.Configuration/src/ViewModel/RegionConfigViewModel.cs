/*
 * Drives a region configuration screen for the reader held in Globals.SelectedReader. It reads the
 * reader's supported regions and active region, fills the communication-standard list and the
 * channel check list for the chosen region, checks the user's channel and hopping choices, and
 * writes the result back to the reader. Control flows from LoadInit, on a background task, to
 * SelectedRegion's setter, which calls CbRegionSelection, which drives
 * commuStandardCb_SelectionChanged to build RegionChannels and the hopping flags. SetRegionCommand
 * validates with IsHoppingValid, then runs SetReaderRegion on a background task that sends every
 * window and view change through the Dispatcher. The activeRegion snapshot taken at load is the
 * baseline for default channel ticks, hopping state and which reader calls are needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using rfid.api;
using static rfid.api.ReaderRegion;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using RFIDReaderTool.ReaderDiscovery.Model;
using RFIDReaderTool.ReaderDiscovery.ViewModel;
using RFIDReaderTool.Configuration.ViewModel;
using System.Windows;
using System.Threading;

using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace RFIDReaderTool.Configuration.ViewModel
{
    /// <summary>
    /// Auto-properties such as IsRegionBeingSet, IsFrequencyHoppingOn, IsHoppingSupported and
    /// RegionChannels raise nothing when assigned; the methods that change them raise the change
    /// events themselves.
    /// </summary>
    public class RegionConfigViewModel : ViewModelBase, IObserver<System.ComponentModel.PropertyChangedEventArgs>
    {
        #region Varibles

        /// <summary>
        /// Standards returned for the current region; CbRegionSelection fills it and
        /// commuStandardCb_SelectionChanged searches it by name, so the first must have run before
        /// the second can find a standard.
        /// </summary>
        private CommunicationStandardInfo[] commuList;
        private Dispatcher dispatcher;
        private ObservableCollection<ReaderModel> availablereaders;
        /// <summary>
        /// Most recently created popup; ButtonOk_Click closes whichever window this holds at the
        /// moment OK is clicked.
        /// </summary>
        private Controls.OkCancelPopUpWindow okCancelPopWindow;
        /// <summary>
        /// Snapshot of the reader's region, assigned only in LoadInit; it is the baseline for
        /// default channel ticks, hopping state and the check for an unchanged configuration.
        /// </summary>
        private ActiveRegionInfo activeRegion = null;
        private IReader selectedReaderForRegionSetting;
        private Visibility lstbox;
        private string cmbRegionCbSelectedValue;
        private int cmbRegionSelectedIndex;
        private ObservableCollection<FxReader> fxReaders;
        private ObservableCollection<string> commuStandardList = new ObservableCollection<string>();
        private ObservableCollection<string> supportedRegions = new ObservableCollection<string>();
        private Visibility frequencyHoppingtb;
        private Visibility frequencyHoppingStacks;
        private Visibility selectedChanels;
        private Visibility confirmCheckBoxes;
        private string commuCbSelectedItem;
        /// <summary>
        /// Set by LoadInit and cleared by the first CbRegionSelection that finds an active region,
        /// so only that first selection pre-selects the reader's current standard.
        /// </summary>
        private bool isControlLoad;
        private string commuCbSelectedValue;
        private Visibility channelsLB;
        private bool confirmcheckbox = false;
        private ICommand setRegionCommand;
        private string selectedRegion;

        #endregion Varibles

        #region Constructor

        /// <summary>
        /// Starts with the busy flag off, so SetRegionButtonContent reads SET before anything is
        /// loaded.
        /// </summary>
        public RegionConfigViewModel()
        {
            DisableSetRegionBusyIndicator();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Reader chosen for connecting elsewhere; SetReaderRegion compares its trimmed IP with the
        /// configured reader's.
        /// </summary>
        public ReaderModel SelectedReaderToConnect { get; set; }

        public string CommuCbSelectedValue
        {
            get
            {
                return commuCbSelectedValue;
            }
            set
            {
                commuCbSelectedValue = value;
                RaisePropertyChanged("CommuCbSelectedValue");
            }
        }

        public string CommuCbSelectedItem
        {
            get
            {
                return commuCbSelectedItem;
            }
            set
            {
                commuCbSelectedItem = value;
                RaisePropertyChanged("CommuCbSelectedValue");
                // Every assignment, including the ones made by CbRegionSelection, rebuilds the
                // channel rows and hopping flags.
                commuStandardCb_SelectionChanged();
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The work runs on a thread-pool task; the busy indicator stays on for the whole read and
        /// is switched off at the end, whether the read succeeded, failed or no reader was
        /// selected.
        /// </summary>
        public void LoadInit()
        {
            Task.Factory.StartNew(() =>
            {
                EnableSetRegionBusyIndicator();
                isControlLoad = true;
                if (Globals.SelectedReader != null)
                {
                    selectedReaderForRegionSetting = Globals.SelectedReader;
                    try
                    {
                        if (!Globals.SelectedReader.IsLogin)
                        {
                            // A reader that is not logged in is logged in first, but only if it is an
                            // FX9600 or its IP text starts with "com" in any case.
                            if (selectedReaderForRegionSetting.readerModelName == READER_MODEL_NAME.FX9600 || (selectedReaderForRegionSetting.IP.ToLower().StartsWith("com")))
                            {
                                selectedReaderForRegionSetting.Login();
                            }
                        }

                        // Both calls query the reader; an exception from either skips the rest of
                        // the block and shows the failure popup.
                        this.SupportedRegions = Globals.SelectedReader.GetSupportedRegions();
                        this.activeRegion = Globals.SelectedReader.GetActiveRegion();

                        if (activeRegion != null)
                        {
                            // Only the combo's value is set here; the standard and channel lists
                            // are rebuilt when SelectedRegion is assigned, because that setter is
                            // what calls CbRegionSelection.
                            CmbRegionCbSelectedValue = activeRegion.RegionName;
                        }

                        // Channel and hopping panels stay hidden until a standard is chosen.
                        ControlsCollapsed();
                    }
                    catch
                    {
                        // The popup is a window, so it is created on the UI thread through the
                        // Dispatcher rather than on this task.
                        base.Dispatcher.Invoke(new Action(() => { ShowRegionConfigurationSuccessPopupWindow("Failed to get active region information!", "Try later."); }));
                    }
                }
                DisableSetRegionBusyIndicator();
            });
        }
        /// <summary>
        /// Shows all five panels at once; ControlsCollapsed hides the same five.
        /// </summary>
        public void ControlsVisible()
        {
            FrequencyHoppingStacks = Visibility.Visible;
            ChannelsLB = Visibility.Visible;
            SelectedChanels = Visibility.Visible;
            ConfirmCheckBoxes = Visibility.Visible;
            FrequencyHoppingtb = System.Windows.Visibility.Visible;
        }

        public void ControlsCollapsed()
        {
            FrequencyHoppingStacks = Visibility.Collapsed;
            ChannelsLB = Visibility.Collapsed;
            SelectedChanels = Visibility.Collapsed;
            ConfirmCheckBoxes = Visibility.Collapsed;
            FrequencyHoppingtb = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Rebuilds the standard list for SelectedRegion and picks a standard, which in turn
        /// rebuilds the channel rows.
        /// </summary>
        public void CbRegionSelection()
        {
            // The placeholder entry means no region: panels are hidden and both lists emptied
            // without querying the reader.
            if (SelectedRegion.Equals("Select a Region"))
            {
                ControlsCollapsed();
                CommuStandardList.Clear();
                RegionChannels.Clear();
                return;
            }
            try
            {
                Lstbox = Visibility.Visible;
                // A newly chosen region always starts with the confirm box unticked.
                Confirmcheckbox = false;

                commuList = Globals.SelectedReader.GetCommunicationStandardForRegion(SelectedRegion);

                if (commuList != null)
                {
                    if (CommuStandardList != null && CommuStandardList.Any())
                    {
                        CommuStandardList.Clear();
                    }

                    // With several standards a placeholder heads the list, so nothing real is
                    // pre-selected; two standards give three entries with the placeholder first.
                    // With a single standard the list holds just its name.
                    if (commuList.Length > 1)
                    {
                        CommuStandardList.Clear();
                        CommuStandardList.Add("Choose Standard");
                    }

                    foreach (var standard in commuList)
                    {
                        CommuStandardList.Add(standard.StandardName);
                    }
                }
                else
                {
                    CommuStandardList.Clear();
                }
                // On the first selection after LoadInit the reader's own standard is picked; later
                // selections take the first entry, which is the placeholder when there are several
                // standards.
                if (activeRegion != null && isControlLoad == true)
                {
                    CommuCbSelectedValue = this.activeRegion.StandardName;
                    CommuCbSelectedItem = this.activeRegion.StandardName;
                    isControlLoad = false;
                }
                else
                {
                    CommuCbSelectedValue = CommuStandardList.FirstOrDefault();
                    CommuCbSelectedItem = CommuStandardList.FirstOrDefault();
                }

                // The CommuCbSelectedItem setter already ran this once; this call runs it again
                // with both values in place.
                commuStandardCb_SelectionChanged();
            }
            catch
            {
                ShowRegionConfigurationSuccessPopupWindow("Reader has failed to get region information.", "Try later.");
            }
        }

        /// <summary>
        /// Placeholder selections hide the panels; a real standard fills RegionChannels and sets
        /// the hopping flags, and the bindings are then notified.
        /// </summary>
        public void commuStandardCb_SelectionChanged()
        {
            if (CommuCbSelectedItem != null)
            {
                if (CommuCbSelectedItem.ToString() == "Choose Standard" || CommuCbSelectedItem.ToString() == "Select a Region")
                {
                    ControlsCollapsed();
                }
            }


            if (CommuCbSelectedItem != null && CommuCbSelectedItem.ToString() != "Select a Region" && CommuCbSelectedItem.ToString() != "Choose Standard")
            {

                ConfirmCheckBoxes = Visibility.Visible;

                FrequencyHoppingtb = Visibility.Collapsed;

                if (commuList != null && commuList.Length > 1)
                {
                    // Once a real standard is picked the placeholder is dropped so it cannot be
                    // chosen again; with a single standard it was never added.
                    commuStandardList.Remove("Choose Standard");
                }

                // Matched by display name against commuList from the last CbRegionSelection.
                SelectedCommustandard = commuList.FirstOrDefault(x => x.StandardName == CommuCbSelectedItem.ToString());
                if (SelectedCommustandard != null)
                {
                    RegionChannels = new ObservableCollection<RegionChannel>();

                    if (RegionChannels != null)
                    {
                        RegionChannels.Clear();
                    }
                    // Rows are built only when both the index list and the frequency list have
                    // entries; the two are read side by side at the same position i.
                    if (SelectedCommustandard.ChannelIndexList != null && SelectedCommustandard.ChannelIndexList.Any()
                        && SelectedCommustandard.ChannelFrequencyValueList != null && SelectedCommustandard.ChannelFrequencyValueList.Any())
                    {
                        for (int i = 0; i < SelectedCommustandard.ChannelIndexList.Count(); i++)
                        {
                            // The frequency's text needs at least five characters; the first three
                            // become the whole part and the next two the fraction, so 865700 gives
                            // 86570 and then 865.70.
                            var actualFreqencyValue = SelectedCommustandard.ChannelFrequencyValueList[i].ToString().Substring(0, 5);
                            var channelValue = actualFreqencyValue.Substring(0, 3) + "." + actualFreqencyValue.Substring(3, 2);
                            var channelSetting = true;
                            // Rows default to ticked; one is unticked only when the reader already
                            // uses this region with a non-empty channel list lacking its 1-based
                            // position, so row i = 2 is checked against 3.
                            if (activeRegion.ChannelIndexList != null && activeRegion.ChannelIndexList.Length != 0 && activeRegion.RegionName == SelectedRegion && !activeRegion.ChannelIndexList.Contains(i + 1))
                            {
                                channelSetting = false;
                            }

                            // ChannelIndex is the zero-based row, while ChannelIndexValue is the
                            // standard's own index, which SetReaderRegion sends to the reader.
                            RegionChannels.Add(new RegionChannel()
                            {
                                ChannelIndex = i,
                                ChannelIndexValue = SelectedCommustandard.ChannelIndexList[i],
                                ChannelValue = channelValue,
                                IsSet = channelSetting
                            });
                        }
                        FrequencyHoppingStacks = Visibility.Visible;
                        ChannelsLB = Visibility.Visible;
                        SelectedChanels = Visibility.Visible;
                        FrequencyHoppingtb = System.Windows.Visibility.Visible;
                    }
                }
                // A standard with no channel indices keeps the channel panels hidden even if a
                // previously chosen standard had shown them.
                if (!SelectedCommustandard.ChannelIndexList.Any())
                {
                    FrequencyHoppingStacks = Visibility.Collapsed;
                    ChannelsLB = Visibility.Collapsed;
                    SelectedChanels = Visibility.Collapsed;
                }
                // When hopping can be configured the toggle starts from the reader's stored
                // hopping state; otherwise only IsHoppingSupported is cleared and
                // IsFrequencyHoppingOn keeps its previous value.
                if (SelectedCommustandard.IsHoppingConfigurable)
                {
                    if (activeRegion.IsHoppingOn == false)
                    {
                        IsFrequencyHoppingOn = false;
                        IsHoppingSupported = true;

                    }
                    else
                    {
                        IsFrequencyHoppingOn = true;
                        IsHoppingSupported = true;

                    }
                }
                else
                {
                    IsHoppingSupported = false;
                }

                // IsFrequencyHoppingOn, IsHoppingSupported and RegionChannels are auto-properties that
                // raise no change event themselves, so the bindings are notified here.
                UpdateFrequencyHoppingOnPropertyChanged();
                UpdateRegionChannelsPropertyChanged();
            }
        }

        public void UpdateRegionChannelsPropertyChanged()
        {
            RaisePropertyChanged("RegionChannels");
        }

        public void UpdateFrequencyHoppingOnPropertyChanged()
        {
            RaisePropertyChanged("IsFrequencyHoppingOn");
            RaisePropertyChanged("IsHoppingSupported");
        }

        public IReader SelectedReaderForRegionSetting
        {
            get
            {
                return selectedReaderForRegionSetting;
            }
            set
            {
                selectedReaderForRegionSetting = value;
                RaisePropertyChanged("SelectedReaderForRegionSetting");
            }
        }

        public Visibility Lstbox
        {
            get
            {
                return lstbox;
            }
            set
            {
                lstbox = value;
                RaisePropertyChanged("Lstbox");
            }
        }


        public int CmbRegionSelectedIndex
        {
            get
            {
                return cmbRegionSelectedIndex;
            }
            set
            {
                cmbRegionSelectedIndex = value;
                RaisePropertyChanged("CmbRegionSelectedIndex");
            }
        }

        public string CmbRegionCbSelectedValue
        {
            get
            {
                return cmbRegionCbSelectedValue;
            }
            set
            {
                cmbRegionCbSelectedValue = value;
                RaisePropertyChanged("CmbRegionCbSelectedValue");
            }
        }

        public ObservableCollection<string> SupportedRegions
        {
            get
            {
                return supportedRegions;
            }

            set
            {
                supportedRegions = value;
                RaisePropertyChanged("SupportedRegions");
            }
        }

        public ObservableCollection<string> CommuStandardList
        {
            get
            {
                return commuStandardList;
            }

            set
            {
                commuStandardList = value;
                RaisePropertyChanged("CommuStandardList");
            }
        }

        public ObservableCollection<FxReader> FxReaders
        {
            get
            {
                return fxReaders;
            }
            set
            {
                fxReaders = value;
            }
        }

        public bool IsRegionBeingSet { get; set; }

        public bool IsFrequencyHoppingOn { get; set; }

        public bool IsHoppingSupported { get; set; }

        /// <summary>
        /// Replaced by a new collection for each real standard in commuStandardCb_SelectionChanged;
        /// bindings see the new instance only through UpdateRegionChannelsPropertyChanged.
        /// </summary>
        public ObservableCollection<RegionChannel> RegionChannels { get; set; }

        public Visibility FrequencyHoppingtb
        {
            get { return frequencyHoppingtb; }
            set
            {
                frequencyHoppingtb = value;
                RaisePropertyChanged("FrequencyHoppingtb");
            }
        }
        public Visibility FrequencyHoppingStacks
        {
            get { return frequencyHoppingStacks; }
            set
            {
                frequencyHoppingStacks = value;
                RaisePropertyChanged("FrequencyHoppingStacks");
            }
        }
        public Visibility ChannelsLB
        {
            get { return channelsLB; }
            set
            {
                channelsLB = value;
                RaisePropertyChanged("ChannelsLB");
            }
        }
        public Visibility SelectedChanels
        {
            get { return selectedChanels; }
            set
            {
                selectedChanels = value;
                RaisePropertyChanged("SelectedChanels");
            }
        }
        public Visibility ConfirmCheckBoxes
        {
            get { return confirmCheckBoxes; }
            set
            {
                confirmCheckBoxes = value;
                RaisePropertyChanged("ConfirmCheckBoxes");
            }
        }

        public bool Confirmcheckbox
        {
            get { return confirmcheckbox; }
            set
            {
                confirmcheckbox = value;
                RaisePropertyChanged("Confirmcheckbox");
            }
        }

        /// <summary>
        /// Computed from IsRegionBeingSet, so it updates only when the busy helpers raise its
        /// change event.
        /// </summary>
        public string SetRegionButtonContent
        {
            get
            {
                if (!IsRegionBeingSet)
                    return "SET";
                else
                    return "UPDATING";
            }
        }

        public string SelectedRegion
        {
            get
            {
                return selectedRegion;
            }
            set
            {
                selectedRegion = value;
                RaisePropertyChanged("SelectedRegion");
                // Assigning a region queries the reader for its standards at once, on whatever
                // thread makes the assignment.
                CbRegionSelection();
            }
        }
        /// <summary>
        /// Created on first access and reused afterwards, with SetRegionAction as its action.
        /// </summary>
        public ICommand SetRegionCommand
        {
            get
            {
                if (setRegionCommand == null)
                {
                    setRegionCommand = new DelegateCommand(SetRegionAction, null);
                }
                return setRegionCommand;
            }
        }

        /// <summary>
        /// Reuses the OK/Cancel popup as a single-button message box: the Cancel button is found
        /// through the logical tree and collapsed, and only the first text line is filled.
        /// </summary>
        public void ShowChannelSelectionErrorMessage(string message)
        {
            okCancelPopWindow = new OkCancelPopUpWindow();
            int height = 200;
            var lbt = new List<Button>();
            GetLogicalChildCollection(okCancelPopWindow, lbt);
            var button1 = lbt.Find(x => x.Name == "btnCancel");
            button1.Visibility = Visibility.Collapsed;

            var buttonOk = lbt.Find(x => x.Name == "btnOk");
            buttonOk.Margin = new Thickness(0, 0, 20, 0);
            buttonOk.Click += new RoutedEventHandler(ButtonOk_Click);

            var textblocks = new List<TextBlock>();

            GetLogicalChildCollection(okCancelPopWindow, textblocks);

            var textBlock1 = textblocks.Find(x => x.Name == "textBlockConfirmationTitileLine1");

            textBlock1.Text = Convert.ToString(message);

            okCancelPopWindow.Height = height;
            okCancelPopWindow.Width = 400;
            okCancelPopWindow.MaxHeight = height;
            okCancelPopWindow.MaxWidth = 450;
            // Relies on SelectedReaderForRegionSetting, which LoadInit takes from
            // Globals.SelectedReader.
            okCancelPopWindow.Title = string.Format("{0} Region Configuration", SelectedReaderForRegionSetting.ReaderName);
            // Owned by the main window and shown modally, so this method blocks until OK closes
            // the popup.
            okCancelPopWindow.Owner = Application.Current.MainWindow;
            okCancelPopWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            okCancelPopWindow.ShowDialog();
        }

        /// <summary>
        /// Validation runs on the caller's thread so error popups appear at once; only when it
        /// passes does a task turn on the busy indicator, and its continuation runs the slower
        /// reader update away from the UI thread.
        /// </summary>
        private void SetRegionAction(object commandParameter = null)
        {
            if (IsHoppingValid())
            {
                Task t = Task.Factory.StartNew(() =>
                {
                    EnableSetRegionBusyIndicator();
                });
                t.ContinueWith((tsk) =>
                {
                    SetReaderRegion();
                });
            }
        }

        /// <summary>
        /// With n ticked rows the checks run in order: n = 0 while rows exist fails; supported
        /// hopping switched on with n &lt; 2 fails; supported hopping switched off with n &gt;= 2
        /// fails. Three ticked rows with hopping off give the single-channel message.
        /// </summary>
        private bool IsHoppingValid()
        {
            // The array is only sized, never filled; its length is the number of ticked rows.
            int[] channels = new int[RegionChannels.Where(x => x.IsSet == true).ToList().Count];
            if (channels.Length == 0 && RegionChannels.Count != 0)
            {

                ShowChannelSelectionErrorMessage("Please select atleast one channel for RF operation.");
                return false;
            }
            if (IsHoppingSupported && channels.Length < 2 && IsFrequencyHoppingOn == true)
            {
                ShowChannelSelectionErrorMessage("Hopping not supported for single channel selection.");
                return false;
            }
            if (IsHoppingSupported == true && channels.Length >= 2 && IsFrequencyHoppingOn == false)
            {
                ShowChannelSelectionErrorMessage("Single channel must be selected when hopping is not configured.");
                return false;
            }
            // Reached with n = 0 only when RegionChannels is empty, because the first check
            // catches zero ticks otherwise.
            if (IsHoppingSupported == true && channels.Length == 0 && IsFrequencyHoppingOn == false)
            {
                ShowChannelSelectionErrorMessage("Please select atleast one channel for RF operation.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both events are raised because SetRegionButtonContent is computed from IsRegionBeingSet.
        /// </summary>
        private void EnableSetRegionBusyIndicator()
        {
            IsRegionBeingSet = true;
            RaisePropertyChanged("IsRegionBeingSet");
            RaisePropertyChanged("SetRegionButtonContent");
        }

        /// <summary>
        /// Standard whose channels are shown; its RegionName and StandardName are what
        /// SetReaderRegion writes to the reader.
        /// </summary>
        public CommunicationStandardInfo SelectedCommustandard { get; set; }

        /// <summary>
        /// Window that SetReaderRegion closes on the UI thread when writing fails; when null,
        /// nothing is closed.
        /// </summary>
        public Window RegionConfigurationWindowObject { get; set; }


        private void DisableSetRegionBusyIndicator()
        {
            IsRegionBeingSet = false;
            RaisePropertyChanged("IsRegionBeingSet");
            RaisePropertyChanged("SetRegionButtonContent");
        }

        /// <summary>
        /// Runs on a background task after IsHoppingValid has passed; all UI work below goes
        /// through the Dispatcher or through a separate STA thread.
        /// </summary>
        private void SetReaderRegion()
        {
            try
            {
                EnableSetRegionBusyIndicator();

                bool isHoppingOn = IsFrequencyHoppingOn;
                READER_MODEL_NAME readerType = Globals.SelectedReader.readerModelName;
                // Collects the ChannelIndexValue of every ticked row, in row order.
                int[] channels = new int[RegionChannels.Where(x => x.IsSet == true).ToList().Count];
                int i = 0;
                foreach (var channel in RegionChannels.Where(x => x.IsSet == true))
                {
                    channels[i] = channel.ChannelIndexValue;
                    i++;
                }
                int[] channelsNotSetList = new int[RegionChannels.Where(x => x.IsSet == false).ToList().Count];
                int c = 0;
                foreach (var channel in RegionChannels.Where(x => x.IsSet == false))
                {
                    channelsNotSetList[c] = channel.ChannelIndexValue;
                    c++;
                }
                // IsChannelListModified returns true when both lists hold the same values in any
                // order, so this stops when region, standard and channel set all match the
                // reader's, for example active [3,1] and ticked [1,3].
                if (activeRegion.RegionName == this.SelectedCommustandard.RegionName && activeRegion.StandardName == this.SelectedCommustandard.StandardName
                    && IsChannelListModified(activeRegion.ChannelIndexList, channels))
                {
                    DisableSetRegionBusyIndicator();
                    base.Dispatcher.Invoke(new Action(() =>
                    {
                        ShowRegionConfigurationSuccessPopupWindow("Reader has failed to update.", "Similar region configuratons are already exists.");
                    }));
                    return;
                }
                // Disconnect notification is turned off during the write for connected readers
                // other than FX9600; the finally block turns it back on under the same test,
                // evaluated again at that point.
                if (Globals.SelectedReader.readerModelName != READER_MODEL_NAME.FX9600 && Globals.SelectedReader.IsConnected)
                {
                    Globals.SelectedReader.Events.NotifyReaderDisconnectEvent = false;
                }
                // Several channels, every row ticked and the same set as the reader's: only region
                // and standard are written. Otherwise the region is written only if it differs,
                // one channel with hopping off is written as a fixed setting, and a partial set of
                // several channels as a hopping list; ticking every row when the set differs
                // writes no channel setting.
                if (channels != null && channels.Any() && channels.Length > 1 && IsChannelListModified(activeRegion.ChannelIndexList, channels) == false
                     && channels.Length == RegionChannels.Count)
                {
                    Globals.SelectedReader.SetReaderActiveRegion(this.SelectedCommustandard.RegionName, this.SelectedCommustandard.StandardName);
                }
                else
                {
                    if (activeRegion.RegionName != this.SelectedCommustandard.RegionName || activeRegion.StandardName != this.SelectedCommustandard.StandardName)
                    {
                        Globals.SelectedReader.SetReaderActiveRegion(this.SelectedCommustandard.RegionName, this.SelectedCommustandard.StandardName);
                    }
                    if (isHoppingOn == false && channels != null && channels.Length == 1)
                    {
                        Globals.SelectedReader.SetFrequncySetting(false, channels);
                    }
                    else if (channels != null && channels.Any() && channels.Length > 1 && channels.Length != RegionChannels.Count)
                    {
                        Globals.SelectedReader.SetFrequncySetting(true, channels);
                    }
                }

                // For an FX9600 matching the reader chosen for connecting by trimmed IP, the model
                // is marked as having its region set and the reader list view is refreshed on the
                // UI thread.
                if ((readerType == READER_MODEL_NAME.FX9600) && (SelectedReaderToConnect != null && SelectedReaderToConnect.IP.Trim() == SelectedReaderForRegionSetting.IP.Trim()))
                {
                    SelectedReaderToConnect.UpdateRegionSet();
                    base.Dispatcher.Invoke(new Action(() =>
                    {
                        var readersView = CollectionViewSource.GetDefaultView(availablereaders);
                        if (readersView != null)
                        {
                            readersView.Refresh();
                        }
                    }));
                }

                // Captured in a local before the Dispatcher call; on the UI thread the connected
                // reader with the same IP is picked and disconnected through the discovery view
                // model.
                IReader reader = Globals.SelectedReader;
                base.Dispatcher.Invoke(new Action(() =>
                {
                    ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderToDisconnect = ViewModelStaticWrapper.readerDisocveryViewModel.ConnectedReaders.FirstOrDefault(e => e.IP == reader.IP);
                    ViewModelStaticWrapper.readerDisocveryViewModel.DisconnectCommand.Execute(reader.IP);
                }));
                DisableSetRegionBusyIndicator();
                base.Dispatcher.Invoke(new Action(() =>
                {
                    // Dispatcher.Invoke waits for the modal popup, so the tab switch below happens
                    // only after it is closed.
                    ShowRegionConfigurationSuccessPopupWindow("Reader has been successfuly updated. You can now CONNECT", "the reader.");
                }));
                base.Dispatcher.Invoke(new Action(() => { settab(); }));
            }

            catch (InvalidUsageException ex)
            {
                // Each failure branch turns off the busy state, closes the region window, records
                // and logs a status message, then shows the popup on a new STA thread, since WPF
                // windows need an STA thread.
                DisableSetRegionBusyIndicator();
                if (RegionConfigurationWindowObject != null)
                {
                    base.Dispatcher.Invoke(new Action(() => { RegionConfigurationWindowObject.Close(); }));
                }
                // VendorMessage is appended in parentheses unless it is the text None; Info A with
                // VendorMessage B gives A ( B ).
                Globals.SelectedReader.UpdateStatusMessage = ex.Info + (ex.VendorMessage == "None" ? String.Empty : " ( " + ex.VendorMessage + " )");
                Globals.Log(Globals.SelectedReader.UpdateStatusMessage);
                Thread popup = new Thread(new ThreadStart(() =>
                {
                    ShowRegionConfigurationSuccessPopupWindow("Reader has failed to update.", "Try later.");
                }));

                // The popup thread is started and not joined, so this method returns while the
                // popup may still be open.
                popup.SetApartmentState(ApartmentState.STA);
                popup.Start();
            }

            catch (OperationFailureException oe)
            {
                DisableSetRegionBusyIndicator();
                if (RegionConfigurationWindowObject != null)
                {
                    base.Dispatcher.Invoke(new Action(() => { RegionConfigurationWindowObject.Close(); }));
                }
                // Built the same way as above, with StatusDescription in place of Info.
                Globals.SelectedReader.UpdateStatusMessage = oe.StatusDescription + (oe.VendorMessage == "None" ? String.Empty : " ( " + oe.VendorMessage + " )");
                Globals.Log(Globals.SelectedReader.UpdateStatusMessage);
                Thread popup = new Thread(new ThreadStart(() =>
                {
                    ShowRegionConfigurationSuccessPopupWindow("Reader has failed to update.", "Try later.");
                }));

                popup.SetApartmentState(ApartmentState.STA);
                popup.Start();
            }

            catch (Exception ex)
            {
                DisableSetRegionBusyIndicator();
                if (RegionConfigurationWindowObject != null)
                {
                    base.Dispatcher.Invoke(new Action(() => { RegionConfigurationWindowObject.Close(); }));
                }
                // Any other exception records only its Message.
                Globals.SelectedReader.UpdateStatusMessage = ex.Message;
                Globals.Log(Globals.SelectedReader.UpdateStatusMessage);
                Thread popup = new Thread(new ThreadStart(() =>
                {
                    ShowRegionConfigurationSuccessPopupWindow("Reader has failed to update.", "Try later.");
                }));
                popup.SetApartmentState(ApartmentState.STA);
                popup.Start();
            }
            finally
            {
                if (Globals.SelectedReader != null && Globals.SelectedReader.readerModelName != READER_MODEL_NAME.FX9600 && Globals.SelectedReader.IsConnected)
                {
                    Globals.SelectedReader.Events.NotifyReaderDisconnectEvent = true;
                }
            }
        }

        #region For internal use

        /// <summary>
        /// Returns true when both lists contain the same values after sorting, duplicates included;
        /// OrderBy throws on a null list.
        /// </summary>
        private bool IsChannelListModified(int[] oldChannelList, int[] newChannelList)
        {
            return oldChannelList.OrderBy(x => x).SequenceEqual(newChannelList.OrderBy(x => x));
        }

        /// <summary>
        /// Selects the first tab of the main window's tab control; the main window must implement
        /// IMainUI and the tab control's first item must be a TabItem.
        /// </summary>
        private void settab()
        {
            IMainUI mainWindow = Window.GetWindow(Application.Current.MainWindow) as IMainUI;
            TabControl tabControl = mainWindow.GetMainTabControl();
            TabItem targetTab = tabControl.Items[0] as TabItem;
            targetTab.IsSelected = true;
        }

        /// <summary>
        /// Two-line message popup used for success and failure alike; it has no owner, is centred
        /// on the screen, and any exception while building or showing it is written to the console
        /// instead of being rethrown.
        /// </summary>
        private void ShowRegionConfigurationSuccessPopupWindow(string firstmessageLine, string secondmessageLine)
        {
            try
            {
                okCancelPopWindow = new OkCancelPopUpWindow();

                int height = 200;
                var lbt = new List<Button>();
                GetLogicalChildCollection(okCancelPopWindow, lbt);
                var button1 = lbt.Find(x => x.Name == "btnCancel");
                button1.Visibility = Visibility.Collapsed;

                var buttonOk = lbt.Find(x => x.Name == "btnOk");
                buttonOk.Margin = new Thickness(0, 0, 20, 0);
                buttonOk.Click += new RoutedEventHandler(ButtonOk_Click);

                var textblocks = new List<TextBlock>();

                GetLogicalChildCollection(okCancelPopWindow, textblocks);

                var textBlock1 = textblocks.Find(x => x.Name == "textBlockConfirmationTitileLine1");
                var textBlock2 = textblocks.Find(x => x.Name == "textBlockConfirmationTitileLine2");

                textBlock1.Text = Convert.ToString(firstmessageLine);
                textBlock2.Text = Convert.ToString(secondmessageLine);

                okCancelPopWindow.Height = height;
                okCancelPopWindow.Width = 450;
                okCancelPopWindow.MaxHeight = height;
                okCancelPopWindow.MaxWidth = 450;
                okCancelPopWindow.Title = string.Format("{0} Region Configuration", SelectedReaderForRegionSetting.ReaderName);
                okCancelPopWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                okCancelPopWindow.ShowDialog();
            }

            catch (Exception ex)
            {
                Console.WriteLine("Error in ShowRegionConfigurationSuccessPopupWindow " + ex.Message);
            }
        }

        /// <summary>
        /// Handler attached by both popup builders; it closes the window held in okCancelPopWindow.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            okCancelPopWindow.Close();
        }

        /// <summary>
        /// Walks the logical tree depth-first from parent, adding every descendant of type T with
        /// each parent before its children; children that are not DependencyObjects are skipped.
        /// </summary>
        private void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            IEnumerable children = LogicalTreeHelper.GetChildren(parent);
            foreach (object child in children)
            {
                if (child is DependencyObject)
                {
                    DependencyObject depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }
                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }

        #endregion For internal use

        /// <summary>
        /// The observer members have empty bodies, so notifications pushed to this instance have no
        /// effect.
        /// </summary>
        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        public void OnNext(PropertyChangedEventArgs value)
        {
        }

        #endregion Methods
    }
}
