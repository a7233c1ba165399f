/*
 * Backs a WPF page that manages user applications on the currently selected reader: it lists the
 * installed apps, installs a package from a chosen path, uninstalls an app after a confirmation
 * dialog, starts or stops the selected app and switches its auto start on or off. Reader calls run
 * on tasks started with Task.Factory.StartNew, and message boxes go through a dispatcher.
 * IsLoading and SetVisibility drive a busy indicator around each call. LoadInit must run before
 * the page is used: it captures the UI dispatcher, creates the confirmation commands and the
 * status timer, then loads the list. Each selection change refreshes run state, auto start and
 * metadata, and the timer polls run state while the list is non-empty.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using rfid.api;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace RFIDReaderTool.Configuration.ViewModel
{
    /// <summary>
    /// Implements IObserver of property-change arguments, but the three observer members have empty
    /// bodies, so notifications delivered through it change nothing here.
    /// </summary>
    public class UserApplicationViewModel : ViewModelBase, IObserver<System.ComponentModel.PropertyChangedEventArgs>
    {
        #region Declarations

        /// <summary>
        /// Created only in LoadInit, so the InstalledUserAppsInfo setter and Dispose depend on
        /// LoadInit having run; each tick hands the status poll to a background task.
        /// </summary>
        private DispatcherTimer GetRUnStatusTimer;

        private ObservableCollection<UserAppInfo> _installedUserAppsInfo;

        private bool _isStarted = false;

        private bool _isAutoStart = false;

        private UserAppInfo _selectedInstalledUserAppInfo { get; set; }

        private ICommand _uninstallCommand { get; set; }

        private ICommand _installCommand { get; set; }

        private ICommand _startOrStopCommand { get; set; }

        private ICommand _autoStartCommand { get; set; }

        private ICommand _selectedAppCommand { get; set; }

        private bool _isLoading = false;

        private bool _isPathEnabled = false;

        private string _currentStatus;

        private string _applicationPath;

        private string _packageName;

        private string _metadata;

        private string[] _lstMetadata;

        /// <summary>
        /// Set by ConfirmToUninstall from the command parameter and read later by
        /// UninstallSelectedApp on a background task, carrying the app chosen for removal across
        /// the modal dialog.
        /// </summary>
        UserAppInfo SelectedApp;

        /// <summary>
        /// Captured from Globals.UIDispatcher in LoadInit; Install marshals its UI work through
        /// this field, while the other methods use base.Dispatcher.
        /// </summary>
        private Dispatcher dispatcher;
        
        private Visibility _setVisibility;

        /// <summary>
        /// Both commands are created in LoadInit and attached by ConfirmToUninstall to the dialog's
        /// continue and cancel buttons.
        /// </summary>
        public DelegateCommand ContinueCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// Kept as fields so that ContinueAction, CancelAction and buttonOk_Click can close the
        /// dialog that is currently open.
        /// </summary>
        private CancelContinuePopUpWindow ConfirmUninstall;
        private OkCancelPopUpWindow okCancelPopup;

        #endregion

        #region Properties

        public ObservableCollection<UserAppInfo> InstalledUserAppsInfo
        {
            get { return _installedUserAppsInfo; }
            // Starts status polling when a non-empty list arrives and the timer is not already
            // running, and stops it when the list is empty; for example three loaded apps start
            // the five-second poll, and zero apps stop it.
            set
            {
                _installedUserAppsInfo = value;
                if (_installedUserAppsInfo.Count > 0 && !GetRUnStatusTimer.IsEnabled)
                {
                    GetRUnStatusTimer.Start();
                }
                else if (_installedUserAppsInfo == null || _installedUserAppsInfo.Count == 0) {
                    GetRUnStatusTimer.Stop();
                } 
                RaisePropertyChanged("InstalledUserAppsInfo");
            }
        }

        public UserAppInfo SelectedInstalledUserAppInfo
        {
            get { return _selectedInstalledUserAppInfo; }
            // Every assignment also starts a background refresh through SelectedAppAction, so
            // IsStarted, IsAutoStart and the metadata follow each selection change.
            set
            {
                _selectedInstalledUserAppInfo = value;
                SelectedAppAction(null);
                RaisePropertyChanged("SelectedInstalledUserAppInfo");
            }
        }

        public Visibility SetVisibility
        {
            get
            {
                return _setVisibility;
            }

            set
            {
                _setVisibility = value;
                this.RaisePropertyChanged("SetVisibility");
            }
        }

        private bool _ChkForItemSource;

        /// <summary>
        /// Set true by LoadInstalledApps when the reader returns at least one app and false when it
        /// returns none.
        /// </summary>
        public bool ChkForItemSource
        {
            get { return _ChkForItemSource; }
            set { _ChkForItemSource = value; this.RaisePropertyChanged("ChkForItemSource"); }
        }
        /// <summary>
        /// Passed to StartOrStopUserApplication as the requested state, and overwritten by every
        /// status poll and selection refresh.
        /// </summary>
        public bool IsStarted
        {
            get { return _isStarted; }
            set
            {
                _isStarted = value;
                RaisePropertyChanged("IsStarted");
            }
        }

        public bool IsAutoStart
        {
            get { return _isAutoStart; }
            set
            {
                _isAutoStart = value;
                RaisePropertyChanged("IsAutoStart");
            }
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public bool IsPathEnabled
        {
            get
            {
                return _isPathEnabled;
            }
            set
            {
                _isPathEnabled = value;
                RaisePropertyChanged("IsPathEnabled");

            }
        }

        /// <summary>
        /// Holds the selected app's metadata with each "&lt;BR&gt; " replaced by "-", as produced
        /// in SelectedAppInfo.
        /// </summary>
        public string MetaData
        {
            get { return _metadata; }
            set
            {
                _metadata = value;
                RaisePropertyChanged("MetaData");
            }
        }

        /// <summary>
        /// Holds only the metadata pieces that mention the package name or package version.
        /// </summary>
        public string[] LstMetaData
        {
            get { return _lstMetadata; }
            set
            {
                _lstMetadata = value;
                RaisePropertyChanged("LstMetaData");
            }
        }

        /// <summary>
        /// The package path that Install sends to the reader; ResetToDefaultFiels clears it after
        /// each attempt.
        /// </summary>
        public string ApplicationPath
        {
            get
            {
                return _applicationPath;
            }
            set
            {
                _applicationPath = value;
                RaisePropertyChanged("ApplicationPath");
            }
        }

        /// <summary>
        /// After an install, LoadInstalledApps selects the first listed app whose name occurs in
        /// this value, then clears it.
        /// </summary>
        public string PackageName
        {
            get
            {
                return _packageName;
            }
            set
            {
                _packageName = value;
                RaisePropertyChanged("PackageName");
            }
        }

        public string CurrentStatus
        {
            get
            {
                return _currentStatus;
            }
            set
            {
                _currentStatus = value;
                RaisePropertyChanged("CurrentStatus");
            }
        }

        #endregion

        #region Commands

        public ICommand UninstallCommand
        {
            // Each command is created on first read and cached in its backing field, so bindings
            // always receive the same instance.
            get { return _uninstallCommand ?? (_uninstallCommand = new DelegateCommand(UninstallAction)); }
        }

        public ICommand InstallCommand
        {
            get { return _installCommand ?? (_installCommand = new DelegateCommand(InstallAction)); }
        }

        public ICommand StartOrStopCommand
        {
            get { return _startOrStopCommand ?? (_startOrStopCommand = new DelegateCommand(StartOrStopAction)); }
        }

        public ICommand AutoStartCommand
        {
            get { return _autoStartCommand ?? (_autoStartCommand = new DelegateCommand(AutoStartAction)); }
        }

        public ICommand SelectedAppCommand
        {
            get { return _selectedAppCommand ?? (_selectedAppCommand = new DelegateCommand(SelectedAppAction)); }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Runs Install on a background task so the reader call does not block the UI thread.
        /// </summary>
        private void InstallAction(object obj)
        {
            Task.Factory.StartNew(() => { Install(); });
        }

        /// <summary>
        /// With no path it only sets a status message. Otherwise it shows the busy indicator,
        /// installs through the reader, reloads the list with IsNewAppInstalled true so the new app
        /// is selected, then shows success and clears the user-app error flag and the path. A
        /// failure resets the fields, logs the message and shows a popup. The busy indicator is
        /// turned off at the end in every branch.
        /// </summary>
        private void Install()
        {
            if (!string.IsNullOrEmpty(ApplicationPath))
            {
                try
                {
                    CurrentStatus = "Installing New Package.. Please Wait...";
                    EnableBusyIndicator();
                    // If the reader throws here, the reload and the success message are skipped
                    // and control goes straight to the catch block.
                    Globals.SelectedReader.InstallSelectedPackage(ApplicationPath);
                    LoadInstalledApps(true);

                    dispatcher.Invoke((Action)(() => {
                        MessageBoxEx.Show("Package Installed Successfully..!", "Application");
                        FxReader.ErrorOnUserApp = null;
                        ResetToDefaultFiels();
                    }));
                }                
                catch (Exception ex)
                {
                    ResetToDefaultFiels();
                    DisableBusyIndicator();
                    Globals.Log("Errors in UserApp Installation " + ex.Message);
                    dispatcher.Invoke((Action)(() => { PopupAppStatus("User Application Installation Failed."); }));
                }
            }
            else
            {
                CurrentStatus = "Package file is not selected";
            }
            DisableBusyIndicator();
        }

        /// <summary>
        /// A null parameter does nothing; otherwise the modal confirmation dialog opens, and any
        /// exception raised while building it is logged and shown in a popup.
        /// </summary>
        private void UninstallAction(Object obj=null)
        {
            try
            {
                if (obj != null)
                {
                    ConfirmToUninstall(obj);
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
                Globals.Log("Errors in UserApp Uninstallation " + ex.Message);
                PopupAppStatus("User Application Uninstation Failed.");
            }
        }

        /// <summary>
        /// Restores the browse prompt and clears the chosen path so the next install needs a fresh
        /// selection.
        /// </summary>
        private void ResetToDefaultFiels()
        {
            CurrentStatus = "Select Package From Browse Button";
            RaisePropertyChanged("CurrentStatus");
            ApplicationPath = null;
        }

        /// <summary>
        /// Walks the logical tree depth-first, recursing into every DependencyObject child and
        /// collecting those of type T, with each parent added before its own children;
        /// non-DependencyObject children such as plain strings are skipped. The popup builders use
        /// it to find controls by Name inside windows they construct.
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

        /// <summary>
        /// Builds an OK-only message window: it finds the buttons and the title text block by name,
        /// hides cancel, sets the text, fixes the size at 350 by 200, centers it on the main window
        /// and shows it modally. Callers running on background tasks reach it through the
        /// dispatcher, as WPF windows must be created on the UI thread.
        /// </summary>
        private void PopupAppStatus(string Status)
        {
            okCancelPopup = new OkCancelPopUpWindow();
            Int32 height = 200; 

            List<System.Windows.Controls.Button> listOfButton = new List<System.Windows.Controls.Button>();
            GetLogicalChildCollection(okCancelPopup, listOfButton);

            var okbtn = listOfButton.Find(x => x.Name == "btnOk");
            okbtn.Margin = new Thickness(0,0,20,0);
            // Each call creates a new window, so the handler is attached to that window's button,
            // and buttonOk_Click closes whichever window the field holds, which is the latest one.
            okbtn.Click += buttonOk_Click;
            var cancelBtn = listOfButton.Find(x => x.Name == "btnCancel");
            cancelBtn.Visibility = Visibility.Hidden;
     
            List<TextBlock> listOfTextBlock = new List<TextBlock>();
            GetLogicalChildCollection(okCancelPopup, listOfTextBlock);
            var FwVersionCheckInfoBlock = listOfTextBlock.Find(x => x.Name == "textBlockConfirmationTitileLine1");
            FwVersionCheckInfoBlock.Text = Status;

            okCancelPopup.Height = height;
            okCancelPopup.Width = 350;

            okCancelPopup.MaxHeight = height;
            okCancelPopup.MaxWidth = 350;

            okCancelPopup.Title = "User application";
            okCancelPopup.Owner = Application.Current.MainWindow;
            okCancelPopup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            okCancelPopup.ShowDialog();
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            okCancelPopup.Close();
            return;
        }

        /// <summary>
        /// Stores the parameter as SelectedApp, puts the app name into the first text line, adds
        /// the question and an empty TextBlock to the content panel, widens grid row 2, binds the
        /// continue and cancel commands and shows the 400 by 150 dialog modally. The view model
        /// itself is passed to the window's constructor.
        /// </summary>
        private void ConfirmToUninstall(object commandParameter)
        {
            SelectedApp = commandParameter as UserAppInfo;
            Int32 height = 150;
            Int32 textHeight = 30; 
            ConfirmUninstall = new CancelContinuePopUpWindow(this);
            ConfirmUninstall.Title = " Uninstall User Application";
            ConfirmUninstall.HorizontalAlignment = HorizontalAlignment.Left;
            ConfirmUninstall.FontSize = 12;

            List<TextBlock> listOfTextBlock = new List<TextBlock>();
            GetLogicalChildCollection(ConfirmUninstall, listOfTextBlock);
            var firmwareDetailInfoBlock = listOfTextBlock.Find(x => x.Name == "textBlockConfirmationTitileLine1");
            firmwareDetailInfoBlock.FontFamily = new FontFamily("Arial");
            firmwareDetailInfoBlock.FontSize = 12;
            firmwareDetailInfoBlock.FontWeight = FontWeights.Normal;
            firmwareDetailInfoBlock.Text = SelectedApp.AppName + " will be removed from reader.";

            List<StackPanel> listOfStackPanel = new List<StackPanel>();
            GetLogicalChildCollection(ConfirmUninstall, listOfStackPanel);

            var stackPanel = listOfStackPanel.Find(x => x.Name == "contentStackPanel");

            TextBlock textBlock1 = new TextBlock();
            textBlock1.Text = "Would you like to proceed?";
            textBlock1.FontFamily = new FontFamily("Arial");
            textBlock1.FontSize = 14;
            stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
            stackPanel.Children.Add(textBlock1);

            TextBlock textBlock2 = new TextBlock();
            stackPanel.Children.Add(textBlock2);

            // Row height becomes 30 + 20 = 50 pixels, applied to the grid's third row, the one at
            // index 2.
            textHeight += 20;

            List<Grid> listOfMainGrids = new List<Grid>();
            GetLogicalChildCollection(ConfirmUninstall, listOfMainGrids);
            var mg = listOfMainGrids.Find(x => x.Name == "mainGrid");
            mg.RowDefinitions[2].Height = new GridLength(textHeight);

            List<System.Windows.Controls.Button> listOfButton = new List<System.Windows.Controls.Button>();
            GetLogicalChildCollection(ConfirmUninstall, listOfButton);

            var okbtn = listOfButton.Find(x => x.Name == "btnContinue");
            var cancelBtn = listOfButton.Find(x => x.Name == "btnCancel");
            okbtn.Command = ContinueCommand;
            cancelBtn.Command = CancelCommand;
            ConfirmUninstall.Height = 150;
            ConfirmUninstall.Width = (double)400;
            ConfirmUninstall.Owner = Application.Current.MainWindow;
            ConfirmUninstall.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ConfirmUninstall.ShowDialog();
        }


        /// <summary>
        /// Closes the dialog first, which lets ShowDialog in ConfirmToUninstall return, then
        /// removes the app on a background task.
        /// </summary>
        private void ContinueAction(Object commandParameter)
        {
            ConfirmUninstall.Close();
            Task.Factory.StartNew(() => { UninstallSelectedApp(); });
        }

        /// <summary>
        /// The inner try covers the reader call, the list reload and the success message, and
        /// reports failures as a possibly running app. After it, the busy indicator is hidden and
        /// the user-app error flag cleared. The outer catch handles failures outside that block,
        /// such as in showing the indicator. Reloading with false selects the first running app, or
        /// the first app when none runs.
        /// </summary>
        private void UninstallSelectedApp()
        {
            try
            {
                EnableBusyIndicator();
                try 
                {
                    Globals.SelectedReader.UninstallSelectedApp(SelectedApp.AppName.ToString());

                    LoadInstalledApps(false);

                    base.Dispatcher.Invoke((Action)(() => {
                        MessageBoxEx.Show("Package Uninstalled Successfully..!", "Application");
                    }));
                } 
                catch (Exception ex)
                {
                    Globals.Log("Error in Unistalling UserApp. Application may be running!" + ex.Message);
                    base.Dispatcher.Invoke((Action)(() => {
                        MessageBoxEx.Show("User Application Uninstation Failed.Application may be running!", "User Application");
                    }));
                }
                DisableBusyIndicator();
                FxReader.ErrorOnUserApp = null;
            }
            catch (Exception ex)
            {
                Globals.Log("Error in Unistalling UserApp " + ex.Message);
                base.Dispatcher.Invoke((Action)(() => {
                    MessageBoxEx.Show("User Application Uninstation Failed.!", "User Application");
                }));
            }
            DisableBusyIndicator();
        }

        private void CancelAction(Object commandParameter)
        {
            ConfirmUninstall.Close();
        }

        /// <summary>
        /// Runs the start or stop on a background task so the reader call and the wait below do not
        /// block the UI thread.
        /// </summary>
        private void StartOrStopAction(object obj)
        {
           Task.Factory.StartNew(() => { StartOrStopApp(obj); });
        }

        /// <summary>
        /// Sends the current IsStarted value with the app name, captured first as target. It then
        /// polls run status and keeps the indicator visible while waiting 8 seconds when target was
        /// false or 3 seconds when it was true. A parameter that is not a UserAppInfo skips the
        /// reader call but still polls and waits.
        /// </summary>
        private void StartOrStopApp(object obj)
        {
            EnableBusyIndicator();
            Boolean target = IsStarted;
            try
            {
                UserAppInfo userApp = obj as UserAppInfo;
                if (userApp != null)
                {                   
                    Globals.SelectedReader.StartOrStopUserApplication(userApp.AppName, IsStarted);                                       
                }
                GetRunStatus();
                EnableBusyIndicator();
                if (!target)
                {
                    Thread.Sleep(8000);
                }
                else { Thread.Sleep(3000); }
            }
            catch (Exception ex)
            {
                Globals.Log("Error in UserApp Start/Stop " + ex.Message);                
                // The message is chosen from IsStarted at the time of the failure, which
                // GetRunStatus may already have changed from target.
                if (IsStarted)
                {
                    base.Dispatcher.Invoke((Action)(() => {
                        MessageBoxEx.Show("User Application Stop Failed.!", "User Application");
                    }));
                }
                else
                {
                    base.Dispatcher.Invoke((Action)(() => {
                        MessageBoxEx.Show("User Application Start Failed!", "User Application");
                    }));
                }
            }
            DisableBusyIndicator();
        }


        /// <summary>
        /// Runs the auto start change on a background task.
        /// </summary>
        private void AutoStartAction(object obj)
        {
           Task.Factory.StartNew(() => { AutoStartApp(obj); });
        }

        /// <summary>
        /// Sends IsAutoStart with the app name; any exception, including one from a parameter that
        /// is not a UserAppInfo, is logged and reported as an auto start failure.
        /// </summary>
        private void AutoStartApp(object obj)
        {
            EnableBusyIndicator();
            try
            {
                UserAppInfo userApp = obj as UserAppInfo;
                Globals.SelectedReader.AutoStartUserApp(userApp.AppName, IsAutoStart);
            }
            catch (Exception ex)
            {
                Globals.Log("Error in UserApp AutoStart " + ex.Message);               
                base.Dispatcher.Invoke((Action)(() => {
                    MessageBoxEx.Show("User Application AutoStart Failed!", "User Application");
                }));
            }
            DisableBusyIndicator();
        }

        /// <summary>
        /// Fetches the installed apps from the reader. A non-empty result replaces the collection,
        /// which starts the timer, and the selection is chosen on the dispatcher: after an install,
        /// the first app whose name occurs in PackageName, so PackageName "abc-1.2" selects app
        /// "abc"; otherwise the first app with RunStatus true, else the first app. A null or empty
        /// result installs an empty collection and resets the start, auto start and metadata
        /// values.
        /// </summary>
        private void LoadInstalledApps(bool IsNewAppInstalled = false)
        {
            try
            {
                EnableBusyIndicator();
                var AppsInfo = Globals.SelectedReader.GetInstalledApps();
                if (AppsInfo != null && AppsInfo.Length > 0)
                {
                    InstalledUserAppsInfo = new ObservableCollection<UserAppInfo>(AppsInfo);
                    base.Dispatcher.Invoke((Action)(() =>
                    {  
                        if (IsNewAppInstalled)
                        {
                            SelectedInstalledUserAppInfo = InstalledUserAppsInfo.Where(i => PackageName.Contains(i.AppName)).Select(x => x).FirstOrDefault();
                            PackageName = null;
                        }
                        else
                        {
                            UserAppInfo appInfo = InstalledUserAppsInfo.FirstOrDefault(e => e.RunStatus == true);
                            if (appInfo != null)
                            {
                                SelectedInstalledUserAppInfo = appInfo;
                            }
                            else 
                            { 
                                SelectedInstalledUserAppInfo = InstalledUserAppsInfo[0];
                                SelectedInstalledUserAppInfo = InstalledUserAppsInfo[0]; 
                            }
                        }
                        ChkForItemSource = true;
                    }));
                }
                else 
                {
                    InstalledUserAppsInfo = new ObservableCollection<UserAppInfo>();
                    IsStarted = false;
                    IsAutoStart = false;
                    MetaData = "";
                    ChkForItemSource = false;
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
                Globals.Log("Error in UserApp Loading " + ex.Message);                
                base.Dispatcher.Invoke((Action)(() => {
                    MessageBoxEx.Show("User Application Loading Failed!", "User Application");
                }));
            }
            DisableBusyIndicator();

        }

        /// <summary>
        /// Shows the busy indicator by setting IsLoading and making SetVisibility Visible; called
        /// from background tasks as well as from the UI thread.
        /// </summary>
        public void EnableBusyIndicator()
        {
            IsLoading = true;
            RaisePropertyChanged("IsLoading");
            SetVisibility = Visibility.Visible;
            RaisePropertyChanged("SetVisibility");
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the indicator takes no layout space while it is off.
        /// </summary>
        public void DisableBusyIndicator()
        {
            IsLoading = false;
            RaisePropertyChanged("IsLoading");
            SetVisibility = Visibility.Collapsed;
            RaisePropertyChanged("SetVisibility");
        }

        /// <summary>
        /// Asks the reader for the selected app's run state, passing its name and last known
        /// RunStatus, and stores the answer in IsStarted. It does nothing without a selection or a
        /// name, and swallows every exception so the next timer tick simply tries again.
        /// </summary>
        private void GetRunStatus()
        {
            try
            {
                if (SelectedInstalledUserAppInfo != null && !String.IsNullOrEmpty(SelectedInstalledUserAppInfo.AppName))
                {
                    IsStarted = Globals.SelectedReader.GetStatusofRunningApp(SelectedInstalledUserAppInfo.AppName, SelectedInstalledUserAppInfo.RunStatus);
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Runs the refresh on a background task, because the selection setter calls it directly
        /// and the reader query would otherwise block.
        /// </summary>
        private void SelectedAppAction(object obj)
        {
            Task.Factory.StartNew(() => { SelectedAppInfo(obj); });
        }

        /// <summary>
        /// Reads IsStarted from the reader, then looks the selected app up by name in the list for
        /// AutoStart and MetaData. For "Package Name: abc&lt;BR&gt; Package Version: 1.0&lt;BR&gt;
        /// Size: 5" the replace gives "Package Name: abc-Package Version: 1.0-Size: 5", and the
        /// split keeps "Package Name: abc" and "Package Version: 1.0". A hyphen inside a value also
        /// splits it. Failures are only logged.
        /// </summary>
        private void SelectedAppInfo(object obj)
        {
            try
            {
                if (SelectedInstalledUserAppInfo != null)
                {
                    IsStarted = Globals.SelectedReader.GetStatusofRunningApp(SelectedInstalledUserAppInfo.AppName, SelectedInstalledUserAppInfo.RunStatus);
                    IsAutoStart = InstalledUserAppsInfo.FirstOrDefault(x => x.AppName == SelectedInstalledUserAppInfo.AppName.ToString()).AutoStart;
                    MetaData = InstalledUserAppsInfo.FirstOrDefault(x => x.AppName == SelectedInstalledUserAppInfo.AppName.ToString()).MetaData.Replace("<BR> ", "-");
                    LstMetaData = Regex.Split(MetaData, "-").Select(x => x).Where(y => y.Contains("Package Name:") || y.Contains("Package Version:")).ToArray();
                }
            }
            catch (Exception ex)
            {
                Globals.Log("Error in UserApp Start/Stop " + ex.Message);                
            }
        }

        #endregion  

        /// <summary>
        /// Only hides the busy indicator; the dispatcher, commands, timer and app list are set up
        /// later by LoadInit.
        /// </summary>
        public UserApplicationViewModel()
        {
            DisableBusyIndicator();
        }

        /// <summary>
        /// The dispatcher, commands and timer are created before the background load starts,
        /// because LoadInstalledApps assigns InstalledUserAppsInfo and its setter uses the timer.
        /// After loading, it resets the status text and clears PackageName and the user-app error
        /// flag.
        /// </summary>
        public void LoadInit()
        {            
            dispatcher = Globals.UIDispatcher;            
            ContinueCommand = new DelegateCommand(ContinueAction);
            CancelCommand = new DelegateCommand(CancelAction);

            GetRUnStatusTimer = new DispatcherTimer();
            GetRUnStatusTimer.Tick += GetRUnStatusTimer_Tick;
            // The four-argument TimeSpan constructor takes days, hours, minutes and seconds, so
            // the status is polled every 5 seconds.
            GetRUnStatusTimer.Interval = new TimeSpan(0, 0, 0, 5);
            Task.Factory.StartNew(() =>
            {
                try
                {
                    LoadInstalledApps();
                     
                    DisableBusyIndicator();
                    ResetToDefaultFiels();
                    CurrentStatus = "Select Package From Browse Button";
                    PackageName = null;
                    FxReader.ErrorOnUserApp = null;
                }                
                catch (Exception ex)
                {
                    Globals.Log("exception in UserApp ViewModel " + ex.Message);
                    base.Dispatcher.Invoke((Action)(() => {
                        MessageBoxEx.Show("User Application Loading Failed!", "User Application");
                    }));
                }
            });
        }

        /// <summary>
        /// Runs on the dispatcher thread, so the reader query is moved to a background task to keep
        /// the UI responsive.
        /// </summary>
        private void GetRUnStatusTimer_Tick(object sender, EventArgs e)
        {
            Task.Factory.StartNew(() => { GetRunStatus(); });
        }

        /// <summary>
        /// IObserver Interface Member
        /// </summary>
        public void OnCompleted()
        {
        }

        /// <summary>
        /// IObserver Interface Member
        /// </summary>
        public void OnError(Exception error)
        {
        }

        /// <summary>
        /// IObserver Interface Member
        /// </summary>
        public void OnNext(System.ComponentModel.PropertyChangedEventArgs value)
        {
        }

        /// <summary>
        /// Stops status polling; the timer is null when LoadInit never ran, hence the check.
        /// </summary>
        public void Dispose()
        {        
            if (GetRUnStatusTimer != null)
            {
                GetRUnStatusTimer.Stop();
            }
        }
    }
}
