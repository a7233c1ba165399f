/*
 * View model for a handheld reader's region settings screen. LoadInit copies the reader's
 * supported regions into SupportedRegions and selects the configured one, and the SelectedHHRegion
 * setter then rebuilds HHChannels with each channel's checked and hopping flags. SetRegionCommand
 * runs SetReaderRegion on pool threads, which sends the region and checked channels to the reader,
 * disconnects it through the discovery view model, reports the result and selects the first main
 * tab. Read failures open a popup on a separate STA thread. LoadInit must run first, because
 * GetChannels relies on the reader field and TempRegionHolder that it sets.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using RFIDReaderTool.ReaderDiscovery.ViewModel;
using Symbol.RFID.SDK.Domain.Reader;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace RFIDReaderTool.Configuration.ViewModel
{
    class HHRegionConfigViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Reader used for every region and channel query and for SetRegion; LoadInit fills it from
        /// Globals.SelectedReader, and while it is null GetChannels throws inside its try and shows
        /// the failure popup.
        /// </summary>
        private IReader selectedReaderForRegionSetting;
        private ObservableCollection<Region> supportedRegions = new ObservableCollection<Region>();

        Region selectedHHRegion;
        Dispatcher dispatcher;
        string selectedHHRegionValue;
        /// <summary>
        /// Region key configured on the reader at load time; GetChannels compares against it to
        /// decide whether checked channels come from the reader or whether every channel starts
        /// checked.
        /// </summary>
        string TempRegionHolder;
        bool confirmcheckbox;

        Visibility channelsLB;

        /// <summary>
        /// Holds the most recent popup so ButtonOk_Click can close it; each new popup replaces the
        /// reference.
        /// </summary>
        OkCancelPopUpWindow okCancelPopWindow;

        #endregion fields

        public bool Confirmcheckbox
        {
            get { return confirmcheckbox; }
            set { confirmcheckbox = value; RaisePropertyChanged("Confirmcheckbox"); }
        }

        private ObservableCollection<Region> hhChannels = new ObservableCollection<Region>();
        /// <summary>
        /// Channel rows reuse Region, filling only ChannelValue, IsSet (checked) and IsHop; the
        /// view binds to whichever collection GetChannels last assigned.
        /// </summary>
        public ObservableCollection<Region> HHChannels
        {
            get
            {
                return hhChannels;
            }
            set
            {
                hhChannels = value;
                RaisePropertyChanged("HHChannels");
            }
        }

        public string SetRegionButtonContent
        {
            get
            {
                // Derived from IsRegionBeingSet and raises no notification of its own, so the busy
                // helpers raise it alongside IsRegionBeingSet.
                return IsRegionBeingSet ? "UPDATING" : "SET";
            }
        }

        /// <summary>
        /// Raises no change notification when set; only EnableSetRegionBusyIndicator and
        /// DisableSetRegionBusyIndicator notify the view.
        /// </summary>
        public bool IsRegionBeingSet { get; set; }

        private void EnableSetRegionBusyIndicator()
        {
            IsRegionBeingSet = true;
            RaisePropertyChanged("IsRegionBeingSet");
            RaisePropertyChanged("SetRegionButtonContent");

        }

        public string SelectedHHRegionValue
        {
            get
            {
                return selectedHHRegionValue;
            }
            set
            {
                selectedHHRegionValue = value;
                RaisePropertyChanged("SelectedHHRegionValue"); ;
            }
        }

        public Visibility ChannelsLB
        {
            get
            {
                return channelsLB;
            }
            set
            {
                channelsLB = value;
                RaisePropertyChanged("ChannelsLB");
            }
        }


        public IReader SelectedReaderForRegionSetting
        {
            get { return selectedReaderForRegionSetting; }
            set
            {
                selectedReaderForRegionSetting = value;
                RaisePropertyChanged("SelectedReaderForRegionSetting");
            }
        }

        private void DisableSetRegionBusyIndicator()
        {
            IsRegionBeingSet = false;
            RaisePropertyChanged("IsRegionBeingSet");
            RaisePropertyChanged("SetRegionButtonContent");

        }

        public HHRegionConfigViewModel()
        {
           
        }

        public void LoadInit()
        {
            try
            {
                if (Globals.SelectedReader != null)
                {
                    selectedReaderForRegionSetting = Globals.SelectedReader;
                    // Each dictionary entry becomes one Region, with the key as Value and the
                    // value as Name; entries are appended without clearing SupportedRegions first.
                    Dictionary<string, string> allRegions = selectedReaderForRegionSetting.GetAllSupportedRegions();

                    if (allRegions != null && allRegions.Count > 0)
                    {
                        foreach (var item in allRegions)
                        {
                            Region reg = new Region();
                            reg.Name = item.Value;
                            reg.Value = item.Key;
                            SupportedRegions.Add(reg);
                        }
                    }
                    // If the configured key matches no supported region, TempRegionHolder stays
                    // null and nothing is selected, so no channel list is loaded; a null result
                    // here throws and shows the failure popup.
                    RegulatoryConfig regionConfigInfo = selectedReaderForRegionSetting.GetConfiguredRegion();
                    Region selectedRegion = SupportedRegions.FirstOrDefault(e => e.Value == regionConfigInfo.Region);
                    // Set before the selection below so that the first GetChannels call sees the
                    // configured region and reads its enabled channels from the reader.
                    TempRegionHolder = selectedRegion?.Value;
                    if (selectedRegion != null)
                    {
                        SelectedHHRegion = selectedRegion;
                    }
                }
            }
            catch
            {
                ShowRegionReadFailurePopup();
            }
        }

        #region properties

        public ObservableCollection<Region> SupportedRegions
        {
            get { return supportedRegions; }
            set
            {
                supportedRegions = value;
                RaisePropertyChanged("SupportedRegions");
            }
        }

        public Region SelectedHHRegion
        {
            get { return selectedHHRegion; }
            set
            {
                // Stored before GetChannels runs, because GetChannels reads SelectedHHRegion to
                // pick the region to query.
                selectedHHRegion = value;
                GetChannels();
                RaisePropertyChanged("SelectedHHRegion");
            }
        }

        #endregion properties

        private void GetChannels()
        {
            try
            {
                // Assigning a fresh collection raises HHChannels so the view rebinds; the list
                // stays empty if the method returns early or a reader call fails.
                HHChannels = new ObservableCollection<Region>();

                if (HHChannels != null)
                {
                    HHChannels.Clear();
                }

                // WPF sets the selection to null when the list behind it changes: that is no
                // failed read.
                if (SelectedHHRegion == null)
                {
                    return;
                }
                List<string> allChannels = selectedReaderForRegionSetting.GetChannels(SelectedHHRegion.Value);
                string[] enabledChannels;
                // Example: the configured region has channels A, B, C and the reader reports A and
                // C enabled, so B is unchecked; after switching to any other region, all its
                // channels start checked.
                if (SelectedHHRegion.Value == TempRegionHolder)
                {
                    enabledChannels = selectedReaderForRegionSetting.GetEnabledChannels(SelectedHHRegion.Value);
                }
                else
                {
                    enabledChannels = allChannels.ToArray();
                }


                bool hopping = false;
                // Hopping is queried once per region and the same flag is copied onto every
                // channel row.
                if (selectedReaderForRegionSetting.GetHopping(SelectedHHRegion.Value))
                {
                    hopping = true;
                }
                else
                {
                    hopping = false;
                }

                foreach (string item in allChannels)
                {
                    bool tempCheck = false;

                    if (enabledChannels.Contains(item))
                    {
                        tempCheck = true;
                    }
                    else
                    {
                        tempCheck = false;
                    }

                    HHChannels.Add(new Region() { ChannelValue = item, IsSet = tempCheck, IsHop = hopping });
                }

                // Shown only after all rows are built; the early return and the catch leave it
                // unchanged.
                ChannelsLB = Visibility.Visible;
            }
            catch
            {
                ShowRegionReadFailurePopup();
            }
        }


        /// <summary>
        /// Reports a failed region read on its own STA thread, because WPF windows need STA.
        /// </summary>
        private void ShowRegionReadFailurePopup()
        {
            // ShowDialog blocks this new thread rather than the caller, so LoadInit and
            // GetChannels continue without waiting for OK.
            Thread t = new Thread(() =>
            {
                ShowRegionConfigurationSuccessPopupWindow("Failed to region information.", "Try later.");
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        /// <summary>
        /// Builds a modal OK-only dialog with two text lines, finding its controls by name in the
        /// logical tree; any exception, such as a name not found or a null reader when building the
        /// title, is written to the console and no dialog appears.
        /// </summary>
        void ShowRegionConfigurationSuccessPopupWindow(string firstmessageLine, string secondmessageLine)
        {
            try
            {
                okCancelPopWindow = new OkCancelPopUpWindow();
                // Height and width are also set as maxima, so the dialog cannot be resized larger
                // than 200 by 450.
                int height = 200;

                List<Button> buttonList = new List<Button>();
                GetLogicalChildCollection(okCancelPopWindow, buttonList);
                buttonList.Find(x => x.Name == "btnCancel").Visibility = Visibility.Hidden;
                Button btnOk = buttonList.Find(x => x.Name == "btnOk");
                btnOk.Margin = new Thickness(0, 0, 20, 0);
                // The handler is attached to each newly created window's OK button and closes it
                // through okCancelPopWindow.
                btnOk.Click += new RoutedEventHandler(ButtonOk_Click);

                List<TextBlock> blocksList = new List<TextBlock>();
                GetLogicalChildCollection(okCancelPopWindow, blocksList);
                blocksList.Find(x => x.Name == "textBlockConfirmationTitileLine1").Text = firstmessageLine;
                blocksList.Find(x => x.Name == "textBlockConfirmationTitileLine2").Text = secondmessageLine;

                okCancelPopWindow.Height = height;
                okCancelPopWindow.Width = 450;
                okCancelPopWindow.MaxHeight = height;
                okCancelPopWindow.MaxWidth = 450;
                okCancelPopWindow.Title = SelectedReaderForRegionSetting.ReaderName + " Region Configuration";
                okCancelPopWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                okCancelPopWindow.ShowDialog();
            }
            catch (Exception Excp)
            {
                Console.WriteLine("Error in ShowRegionConfigurationSuccessPopupWindow " + Excp.Message);
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            okCancelPopWindow.Close();
           
        }

        /// <summary>
        /// Depth-first walk of the logical tree that adds every child of type T, a parent before
        /// its descendants; children that are not DependencyObjects, such as plain strings, are
        /// skipped and not descended into.
        /// </summary>
        private void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : System.Windows.DependencyObject
        {
            IEnumerable children = LogicalTreeHelper.GetChildren(parent);
            foreach (object child in children)
            {
                if (child is System.Windows.DependencyObject)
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

        #region commands

        ICommand setRegionCommand;
        public ICommand SetRegionCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return setRegionCommand ?? (setRegionCommand = new DelegateCommand(SetRegionAction));
            }
        }
        /// <summary>
        /// The first task raises the busy properties on a pool thread, and the continuation then
        /// runs SetReaderRegion on the default scheduler, keeping slow reader calls off the UI
        /// thread; the continuation runs whether or not the first task succeeds, and the parameter
        /// is ignored.
        /// </summary>
        private void SetRegionAction(object commandParameter = null)
        {
            Task.Factory.StartNew(() =>
            {
                //Enable the busy indicator
                EnableSetRegionBusyIndicator();
            }).ContinueWith(t =>
            {
                SetReaderRegion();
            });
            return;
        }

        private void SetReaderRegion()
        {
            EnableSetRegionBusyIndicator();
            // Captured from Globals for the disconnect and the Bluetooth check, while SetRegion
            // goes through selectedReaderForRegionSetting.
            IReader reader = Globals.SelectedReader;
            try
            {
                // Sized from the count of checked rows and then filled in row order; for rows A
                // (checked), B, C (checked) the array is ["A", "C"].
                string[] selectedhop = new string[HHChannels.Where(x => x.IsSet == true).ToList().Count];
                int i = 0;
                foreach (var itms in HHChannels.Where(x => x.IsSet == true))
                {
                    selectedhop[i] = itms.ChannelValue;
                    i++;
                }

                // When no reader was loaded, SetRegion is skipped but the disconnect and success
                // message below still run; a null SelectedHHRegion throws and takes the catch
                // path.
                if (selectedReaderForRegionSetting != null)
                {
                    selectedReaderForRegionSetting.SetRegion(SelectedHHRegion.Value, selectedhop);
                }

                //Disconnect the reader
                base.Dispatcher.Invoke(new Action(() =>
                {
                    //Disconnect the reader that we just set the Region                    
                    ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderToDisconnect =
                        ViewModelStaticWrapper.readerDisocveryViewModel.ConnectedReaders.FirstOrDefault(e => e.IP == reader.IP);
                    // Runs on the dispatcher because the discovery view model's collections and
                    // command belong to the UI; the connected reader is matched by IP and the same
                    // IP is passed to the command.
                    ViewModelStaticWrapper.readerDisocveryViewModel.DisconnectCommand.Execute(reader.IP);
                }));

                if (reader.CommunicationMode == ReaderCommunicationMode.BT)
                {
                    // Only Bluetooth readers get this two-second wait before the busy state is
                    // cleared and success is reported.
                    Thread.Sleep(2000); //give BT reader 2 seconds
                }

                DisableSetRegionBusyIndicator();

                //Show the message that the reader has been updated.
                base.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show("Reader has been successfuly updated. You can now CONNECT", "Region Configuration", MessageBoxButtonEx.OK, MessageBoxImageEx.Information);
                }));

                base.Dispatcher.Invoke(new Action(() =>
                {
                    // Runs after the modal success message is dismissed, returning the main window
                    // to its first tab.
                    settab();
                }));
            }
            catch (Exception excp)
            {
                DisableSetRegionBusyIndicator();
                if (RegionConfigurationWindowObject != null)//To handle the case auto disconnect case, The RegionConfigurationWindow will be closed already.
                {
                    RegionConfigurationWindowObject.Dispatcher.Invoke(new Action(() => RegionConfigurationWindowObject.Close()));
                }
                // The exception text is kept on the reader as its update status and written to the
                // log.
                Globals.SelectedReader.UpdateStatusMessage = excp.Message;
                Globals.Log(Globals.SelectedReader.UpdateStatusMessage);

                // Shown on its own STA thread so the failure message needs neither the dispatcher
                // nor the closed region window.
                Thread t = new Thread(() =>
                {
                    MessageBoxEx.Show("Reader has failed to update.", "Region Configuration", MessageBoxButtonEx.OK, MessageBoxImageEx.Information);
                });
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
            }
            finally
            {
                // Reached after both success and failure, re-enabling disconnect event
                // notification on the reader.
                Globals.SelectedReader.Events.NotifyReaderDisconnectEvent = true;
            }
        }

        /// <summary>
        /// Set by whoever opens the region window; used only to close that window when setting the
        /// region fails.
        /// </summary>
        public Window RegionConfigurationWindowObject { get; set; }

        /// <summary>
        /// Casts the main window to IMainUI and selects the first tab of its main tab control; it
        /// must be called on the UI thread, which SetReaderRegion does through the dispatcher.
        /// </summary>
        private void settab()
        {
            ((TabItem)((Window.GetWindow(Application.Current.MainWindow) as Common.Interface.IMainUI).GetMainTabControl().Items[0])).IsSelected = true;
        }
        #endregion commands
    }
    /// <summary>
    /// Serves both as a region list entry (Name, Value) and as a channel row (ChannelValue, IsSet,
    /// IsHop); each use fills only its own members.
    /// </summary>
    public class Region
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string ChannelValue { get; set; }
        public bool IsSet { get; set; }

        public bool IsHop { get; set; }

    }
}
