/*
 * Backs the initial configuration page for the reader in `Globals.SelectedReader`. Its display
 * properties read that reader's state, and its commands drive the owner window's built-in profile
 * combo box, so `SetOwner` must run before `RefreshViewModel` or any combo command, because those
 * use `_parent` without null checks. The combo is filled by `PopulateProfilesCombo` after logging
 * in to the reader. The selection-changed handler sets `_isNotApplied`, which gates `CanApply`.
 * Apply calls `SetActive` on a worker thread while a modal message panel is shown, then reconnects
 * and repopulates. The file also opens the load-configuration dialogs and builds a
 * `ReaderSettings` snapshot for the FCDAT load dialog.
 */
using System; using System.Collections.Generic; using System.Threading; using System.Windows; using System.Windows.Input; using System.Windows.Controls; using RFIDReaderTool.Common; using RFIDReaderTool.Common.Model; using RFIDReaderTool.Configuration.View; using RFIDReaderTool.Controls; using System.Windows.Threading; using RFIDReaderTool.ConfigSettings; namespace RFIDReaderTool.Configuration.ViewModel { public class InitialConfigurationViewModel : ViewModelBase { bool _isNotApplied = false; private const int MINIMUM_BATTERY_LEVEL_THRESHOLD=20; InitialConfiguration _parent = null;

        #region Constructor

        /// <summary>
        /// Nothing else is set up here, so the owner window stays null until `SetOwner` is called.
        /// </summary>
        public InitialConfigurationViewModel()
        {
            InitializeViewModel();
        }
        private void InitializeViewModel()
        {
        }
        #endregion

        #region 'Properties'

        public string ImagePath
        {
            get
            {
                // Falls back to the gray image when no reader is selected.
                return RFIDReaderTool.Common.Globals.SelectedReader != null ? RFIDReaderTool.Common.Globals.SelectedReader.ImagePath : "/Assets/gray.png";
            }
        }
        public string ScannerImagePath
        {
            get
            {
                // This path is fixed and does not depend on the selected reader.
                return "/Assets/RFD8500.png";

            }
        }
        public string FriendlyName
        {
            get
            {
                // Returns an empty string when no reader is selected.
                return RFIDReaderTool.Common.Globals.SelectedReader != null ? RFIDReaderTool.Common.Globals.SelectedReader.FriendlyName : string.Empty;
            }
        }

        public string ScannerFriendlyName
        {
            get
            {
                // Both the reader and its `Scanner` must be non-null; otherwise an empty string is
                // returned.
                return (RFIDReaderTool.Common.Globals.SelectedReader != null && RFIDReaderTool.Common.Globals.SelectedReader.Scanner != null) ? RFIDReaderTool.Common.Globals.SelectedReader.Scanner.FriendlyName : string.Empty;
            }
        }

        public string ConnectionIcon
        {
            get
            {
                return "/Assets/rmOnly.png";
            }
        }

        public bool IsConnected
        {
            get
            {
                // Reports false when no reader is selected.
                return (RFIDReaderTool.Common.Globals.SelectedReader != null && RFIDReaderTool.Common.Globals.SelectedReader.IsConnected);
            }
        }

        public string ConnectionToolTip
        {
            get
            {
                return "RM only Connection";
            }
        }

        #endregion

        /// <summary>
        /// Stores the window whose combo box, profile option panel and configuration wrapper the
        /// handlers below modify directly.
        /// </summary>
        public void SetOwner(InitialConfiguration owner)
        {
            _parent = owner;
        }

        /// <summary>
        /// Raises change notifications for the reader-dependent display properties. Clearing
        /// `_isNotApplied` keeps Apply disabled until a new profile is picked. The profile selector
        /// is then set up only for readers that support built-in profiles.
        /// </summary>
        public void RefreshViewModel()
        {
            RaisePropertyChanged("ImagePath");
            RaisePropertyChanged("FriendlyName");
            RaisePropertyChanged("ConnectionIcon");
            RaisePropertyChanged("ConnectionToolTip");
            RaisePropertyChanged("IsConnected");
            _isNotApplied = false;
            if (Globals.SelectedReader != null && Globals.SelectedReader.IsBuiltinProfilesSupported)
            {
                // With `ItemsSource` null, the next `PopulateProfilesCombo` sees the list as
                // needing a rebuild, and the placeholder or profile name can be shown through
                // `Text`.
                _parent.LoadReaderProfileComboBox.ItemsSource = null;

                if (String.IsNullOrWhiteSpace(Globals.SelectedReader.CurrentProfileName))
                {
                    // No current profile name is known yet, so placeholder text is shown instead.
                    _parent.LoadReaderProfileComboBox.Text = " - select -";
                }
                else if (String.IsNullOrWhiteSpace(Globals.SelectedReader.Password))
                {
                    // Without a stored password only the name is shown; the list is fetched later
                    // when the combo gains focus or its drop-down opens.
                    _parent.LoadReaderProfileComboBox.Text = Globals.SelectedReader.CurrentProfileName;
                }
                else
                {
                    _parent.LoadReaderProfileComboBox.Text = Globals.SelectedReader.CurrentProfileName;
                    // The deferral lets pending layout and input finish first. Because population
                    // opens the drop-down when it rebuilds the list, it is closed straight after
                    // so a refresh does not pop the list open.
                    Globals.UIDispatcher.BeginInvoke((Action)(() =>
                    {
                        PopulateProfilesCombo();
                        _parent.LoadReaderProfileComboBox.IsDropDownOpen = false;
                    }), DispatcherPriority.ApplicationIdle);
                }
                _parent.selectProfileOption.Visibility = Visibility.Visible;
                // enable only if there are no inventory running
                if (Globals.IsInventoryRunning || ( Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress))
                {
                    _parent.selectProfileOption.IsEnabled = false;
                }
                else
                {
                    _parent.selectProfileOption.IsEnabled = true;
                }
            }
            else
                _parent.selectProfileOption.Visibility = Visibility.Collapsed;
        }

        #region LoadExistingConfiguration_Command

        /// <summary>
        /// Created lazily on the first get and reused afterwards, like the other command fields
        /// below.
        /// </summary>
        private DelegateCommand _loadExistingConfigurationCommand;
        /// <summary>
        /// Return Command LoadExistingConfiguration_Command
        /// </summary>
        public ICommand LoadExistingConfiguration_Command
        {
            get
            {
                if (_loadExistingConfigurationCommand == null)
                {
                    _loadExistingConfigurationCommand = new DelegateCommand(
                        OnLoadExistingConfiguration_Command,
                    CanLoadExistingConfiguration
                    );
                }
                return _loadExistingConfigurationCommand;
            }
        }
        /// <summary>
        /// return true/false whether to execute LoadExistingConfiguration_Command Command
        /// </summary>  
        private bool CanLoadExistingConfiguration(object arg)
        {
            // Loading is blocked while an inventory runs or while a profile apply has
            // `UpdateInProgress` set.
            if (Globals.IsInventoryRunning || ( Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress))
            {
                return false;
            }
            return true;
        }

        private void OnLoadExistingConfiguration_Command(object obj)
        {
            // `ShowDialog` blocks until the load dialog closes.
            LoadConfigControl loadConfig = new LoadConfigControl();
            loadConfig.Owner = System.Windows.Application.Current.MainWindow; loadConfig.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            loadConfig.ShowDialog();
        }
        #endregion

        #region EditConfiguration_Command

        private DelegateCommand _editConfigurationCommand;
        /// <summary>
        /// Return Command EditConfiguration_Command
        /// </summary>
        public ICommand EditConfiguration_Command
        {
            get
            {
                if (_editConfigurationCommand == null)
                {
                    _editConfigurationCommand = new DelegateCommand(
                        OnEditConfiguration_Command,
                        CanEditConfiguration_Command
                    );
                }
                return _editConfigurationCommand;
            }
        }

        private bool CanEditConfiguration_Command(object arg)
        {
            return true;
        }

        #endregion

        private void OnEditConfiguration_Command(object obj)
        {
            // Switches the owner's wrapper to the panel registered under this name.
            _parent.configurationWrapper.ShowPanel("EditReaderConfiguration");
        }

        /// <summary>
        /// Rebuilds the profile list with a hidden placeholder at index 0, followed by one item per
        /// profile returned by the reader. The reader is logged in first. On cancel or repeated
        /// login failure the method returns without touching the combo. The new list replaces
        /// `ItemsSource` only when an existing entry's text is no longer present.
        /// </summary>
        public void PopulateProfilesCombo()
        {
            List<ComboBoxItem> builtinProfiles = new List<ComboBoxItem>();

            // add placeholder entry to give make sure we always get an event when selecting a file
            ComboBoxItem cbi;

            // Receives the reader's active profile index from `GetList`. It indexes the reader's
            // profile array, not the combo, and stays -1 when no reader is selected.
            int active = -1;
            cbi = new ComboBoxItem();
            cbi.Content = "- select -";
            cbi.Tag = "";
            cbi.IsEnabled = false;
            // The placeholder is disabled and collapsed so it cannot be chosen, but it starts
            // selected, so picking any real entry raises a selection change.
            cbi.IsSelected = true;
            cbi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            cbi.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            cbi.Visibility = Visibility.Collapsed;
            builtinProfiles.Add(cbi);
            if (Globals.SelectedReader != null)
            {

                bool value = false;
                int loginTries = 0;
                LoginDialogInfo ldi = new LoginDialogInfo();
                // `Login` runs before the counter is checked. A full failure trace: attempt,
                // dialog, tries=1; attempt, dialog, 2; attempt, dialog, 3; attempt, then exit.
                // That is four login attempts and three dialogs.
                while (!(value = Globals.SelectedReader.Login()) && loginTries < 3)
                {
                    // The last argument is true from the second dialog on, marking the prompt as a
                    // retry.
                    ldi = LoginDialog.Show(null, "Login", "admin", false, loginTries > 0);
                    // Cancelling the dialog leaves `value` false, so the method returns below
                    // without changing the list.
                    if (!ldi.LoginSelected)
                        break;
                    Globals.SelectedReader.UserName = ldi.UserName; Globals.SelectedReader.Password = ldi.Password;
                    loginTries++;
                }


                // If `GetList` throws, the exception is logged and `profiles` stays empty, leaving
                // only the placeholder in the new list.
                string[] profiles = new string[0];
                try
                {
                    if (value)
                        profiles = Globals.SelectedReader.BuiltinProfiles.GetList(out active);
                    else
                        return;
                }
                catch (Exception ex)
                {
                    Globals.Log("PopulateAssetTagListFilesCombo Exception: " + ex.Message);
                }


                int profileCount = 0;

                foreach (string storedProfile in profiles)
                {
                    // Keeps the text before the first dot, then replaces each run of characters
                    // other than letters, digits and underscore with one underscore. For example,
                    // "my-profile.v2.xml" becomes "my-profile", then "my_profile".
                    string profileName = storedProfile.Split('.')[0];
                    profileName = System.Text.RegularExpressions.Regex.Replace(profileName, "[^0-9a-zA-Z_]+", "_");
                    if (builtinProfiles.Find(p => p.Name == storedProfile) == null)
                    {
                        try
                        {
                            cbi = new ComboBoxItem();
                            cbi.Name = profileName;
                            // The active profile gets a " *" suffix; the selection handler relies
                            // on that star to recognise the profile already in effect.
                            cbi.Content = profileName + (profileCount == active ? " *" : "");
                            cbi.Tag = storedProfile;
                            // The entry named current_config (case-insensitive) is shown disabled
                            // at 0.7 opacity, so it cannot be applied.
                            cbi.IsEnabled = profileName.ToLower() != "current_config" ? true : false;
                            cbi.Opacity = profileName.ToLower() != "current_config" ? 1 : 0.7;
                            cbi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                            cbi.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                            cbi.Width = _parent.LoadReaderProfileComboBox.Width;
                            builtinProfiles.Add(cbi);
                        }
                        catch (Exception) { }
                    }
                    // If the reader has no current profile name yet, it adopts the sanitized name
                    // of the active profile.
                    if (profileCount == active && String.IsNullOrWhiteSpace(Globals.SelectedReader.CurrentProfileName))
                        Globals.SelectedReader.CurrentProfileName = profileName;
                    profileCount++;
                }
            }
            // Items are compared by displayed content, so a star that moved to another profile
            // changes the text and forces a rebuild.
            bool updateList = false;
            // see if we need to update the list
            if (_parent.LoadReaderProfileComboBox.ItemsSource == null)
                updateList = true;
            else
            {
                foreach (ComboBoxItem tsi in _parent.LoadReaderProfileComboBox.ItemsSource)
                {
                    string profileName = tsi.Content as string;
                    if (!builtinProfiles.Exists(p => (string)p.Content == profileName))
                        updateList = true;
                }
            }
            if (updateList)
            {
                _parent.LoadReaderProfileComboBox.ItemsSource = builtinProfiles;

                // The +1 skips the placeholder. With active=2 the combo selects index 3. With
                // active=-1 it selects index 0, the placeholder. The bound check stops an index
                // past the end from being set.
                if (active + 1 < _parent.LoadReaderProfileComboBox.Items.Count)
                    _parent.LoadReaderProfileComboBox.SelectedIndex = active + 1;
                // The drop-down opens after each rebuild; callers that only want the list
                // refreshed close it again afterwards.
                _parent.LoadReaderProfileComboBox.IsDropDownOpen = true;
            }

        }

        #region LoadReaderProfileSelectionChanged_Command

        private DelegateCommand _loadReaderProfileSelectionChanged_Command;
        /// <summary>
        /// Return Command LoadReaderProfileSelectionChanged_Command
        /// </summary>
        public ICommand LoadReaderProfileSelectionChanged_Command
        {
            get
            {
                if (_loadReaderProfileSelectionChanged_Command == null)
                {
                    _loadReaderProfileSelectionChanged_Command = new DelegateCommand(
                        LoadReaderProfileComboBox_SelectionChanged,
                        null
                    );
                }
                return _loadReaderProfileSelectionChanged_Command;
            }
        }

        /// <summary>
        /// Ignores events before the window has loaded, for non-combo senders, for the placeholder
        /// and for a null selection. Picking the starred active profile clears the pending flag.
        /// Picking the entry equal to the combo's text changes nothing. Any other pick sets
        /// `_isNotApplied`, which enables Apply.
        /// </summary>
        private void LoadReaderProfileComboBox_SelectionChanged(object sender)
        {
            if (!_parent.IsLoaded)
                return;

            ComboBox cb = sender as ComboBox;
            if (cb == null)
                return;

            if (cb.SelectedIndex == 0) return; // - Select - Tag is an empty string // dropdown was opened or closed without making a selection
            if (cb.SelectedItem == null) return;
            string selectedProfile = (string)((ComboBoxItem)cb.SelectedItem).Content;

            // Only the active entry carries the " * " suffix added in `PopulateProfilesCombo`.
            if (selectedProfile.Contains("*"))
            {
                _isNotApplied = false;
                return;
            }
            if (selectedProfile == cb.Text)
                return;

            _isNotApplied = true;

        }
        #endregion

        #region LoadReaderProfileComboBoxGotFocus_Command

        private DelegateCommand _loadReaderProfileComboBoxGotFocus_Command;
        /// <summary>
        /// Return Command LoadReaderProfileComboBoxGotFocus_Command
        /// </summary>
        public ICommand LoadReaderProfileComboBoxGotFocus_Command
        {
            get
            {
                if (_loadReaderProfileComboBoxGotFocus_Command == null)
                {
                    _loadReaderProfileComboBoxGotFocus_Command = new DelegateCommand(
                        LoadReaderProfileComboBox_GotFocus,
                        null
                    );
                }
                return _loadReaderProfileComboBoxGotFocus_Command;
            }
        }

        /// <summary>
        /// Refreshing on focus keeps the list current with the reader; the busy cursor covers the
        /// login and list round trip.
        /// </summary>
        private void LoadReaderProfileComboBox_GotFocus(object sender)
        {
            if (!_parent.IsLoaded)
                return;

            if (!(sender is ComboBox))
                return;
            Mouse.OverrideCursor = Cursors.AppStarting;
            PopulateProfilesCombo();
            Mouse.OverrideCursor = null;
        }
        #endregion

        #region LoadReaderProfileComboBoxDropDownOpened_Command

        private DelegateCommand _loadReaderProfileComboBoxDropDownOpened_Command;
        /// <summary>
        /// Return Command LoadReaderProfileComboBoxDropDownOpened_Command
        /// </summary>
        public ICommand LoadReaderProfileComboBoxDropDownOpened_Command
        {
            get
            {
                if (_loadReaderProfileComboBoxDropDownOpened_Command == null)
                {
                    _loadReaderProfileComboBoxDropDownOpened_Command = new DelegateCommand(
                        LoadReaderProfileComboBox_DropDownOpened,
                        null
                    );
                }
                return _loadReaderProfileComboBoxDropDownOpened_Command;
            }
        }

        /// <summary>
        /// Same refresh as on focus, so opening the drop-down also reloads the list from the
        /// reader.
        /// </summary>
        private void LoadReaderProfileComboBox_DropDownOpened(object sender)
        {
            if (!_parent.IsLoaded)
                return;

            if (!(sender is ComboBox))
                return;
            Mouse.OverrideCursor = Cursors.AppStarting;
            PopulateProfilesCombo();
            Mouse.OverrideCursor = null;

        }

        #endregion

        #region ApplyButton_Command

        private DelegateCommand _applyCommand;
        /// <summary>
        /// Return Command ApplyButton_Command
        /// </summary>
        public ICommand ApplyButton_Command
        {
            get
            {
                if (_applyCommand == null)
                {
                    _applyCommand = new DelegateCommand(
                        OnApplyButton_Command,
                        CanApply
                    );
                }
                return _applyCommand;
            }
        }

        /// <summary>
        /// The user confirms before anything is checked. The profile is then taken from the item's
        /// `Tag`, which holds the raw stored name without the " *" display suffix, and is sanitized
        /// the same way as in `PopulateProfilesCombo`.
        /// </summary>
        private void OnApplyButton_Command(object commandParameter)
        {

            if (MessageBoxResultEx.Yes != MessageBoxEx.Show("Warning: This operation will override all settings on the reader.  Do you wish to proceed?", "Set Active Profile", MessageBoxButtonEx.YesNo, MessageBoxImageEx.Information))
                return;


            var cb = commandParameter as ComboBox;
            if (cb == null)
                return;

            if (cb.SelectedIndex == 0) return; // - Select - Tag is an empty string
            if (cb.SelectedItem == null) return;

            int profileIndex = -1;

            string selectedProfile = (string)((ComboBoxItem)cb.SelectedItem).Tag;
            string profileName = selectedProfile.Split('.')[0];
            profileName = System.Text.RegularExpressions.Regex.Replace(profileName, "[^0-9a-zA-Z_]+", "_");

            IReader reader = Globals.SelectedReader;
            if (reader == null)
                return;

            if (reader.Login())
            {
                // Re-reads the active index from the reader; if the chosen entry is already
                // active, there is nothing to do.
                reader.BuiltinProfiles.GetList(out profileIndex);
                // Combo index 3 maps to profile index 2 because the placeholder occupies index 0.
                if (profileIndex == cb.SelectedIndex - 1)
                    return; // - select - is first, so we need to offset

                string password = reader.Password;
                Mouse.OverrideCursor = Cursors.AppStarting;

                // show a message panel to keep from trying to re-connect while we are setting
                var msgPanel = new RFIDReaderTool.Controls.MessagePanel("Please wait while reader profile settings are applied.", "");
                msgPanel.Owner = Application.Current.MainWindow; msgPanel.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                string applyError = null;
                // `SetActive` runs on a separate thread while the modal `MessagePanel` blocks the
                // UI thread. `ShowDialog` still pumps messages, so the worker's `Invoke` can run
                // and close the panel. That close is what lets `ShowDialog` return, after which
                // `applyError` is read.
                Thread t = new Thread(new ThreadStart(delegate()
                {
                    // While this flag is set, `CanApply`, `CanLoadExistingConfiguration` and the
                    // selector's enabled state in `RefreshViewModel` all block further changes.
                    reader.UpdateInProgress = true;
                    try
                    {
                        reader.BuiltinProfiles.SetActive(selectedProfile);
                        Globals.SelectedReader.CurrentProfileName = profileName;
                        // The pending flag is cleared only when `SetActive` succeeds, so after a
                        // failure Apply remains enabled.
                        _isNotApplied = false;
                    }
                    catch (rfid.api.OperationFailureException ex) { applyError = ex.Message; }
                    catch (rfid.api.InvalidUsageException ex) { applyError = ex.Message; }
                    catch (Exception ex) { applyError = ex.Message; }

                    // The five-second wait happens whether or not `SetActive` succeeded, giving
                    // the reader time to reset before the connection is checked.
                    Thread.Sleep(5000); // reader will reset and we can re-connect

                    Globals.UIDispatcher.Invoke(() =>
                    {
                        // Reconnects only when the connection was lost; the panel is closed in
                        // either case.
                        if (!reader.IsConnected)
                        {
                            reader.Disconnect();
                            reader.Setup_Reader_Connection();
                        }
                        msgPanel.Close();
                    });
                    reader.UpdateInProgress = false;
                }));

                // `IsBackground` set to false means this thread keeps the process alive until it
                // finishes.
                t.SetApartmentState(ApartmentState.STA);
                t.IsBackground = false;
                t.Start();

                msgPanel.ShowDialog();

                // The error is reported only after the panel has closed, so the message box is not
                // hidden behind it.
                if (applyError != null)
                {
                    Globals.Log("Set Active Profile failed: " + applyError);
                    MessageBoxEx.Show("The reader profile could not be set active: " + applyError, "Set Active Profile", MessageBoxButtonEx.OK, MessageBoxImageEx.Warning);
                }

                // Repopulation is deferred to idle so the star moves to the new active profile;
                // the drop-down it opens is closed again.
                if (reader.IsConnected)
                {
                    Globals.SelectedReader = reader;
                    Globals.UIDispatcher.BeginInvoke((Action)(() =>
                    {
                        PopulateProfilesCombo();
                        _parent.LoadReaderProfileComboBox.IsDropDownOpen = false;
                    }), DispatcherPriority.ApplicationIdle);
                }
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// return true/false whether to execute ApplyButton_Command Command
        /// </summary>  
        public bool CanApply(object commandParameter)
        {
            // The combo box is passed as the command parameter. Apply stays disabled during an
            // inventory or profile update, and otherwise depends on the selection handler having
            // set `_isNotApplied`.
            if (Globals.IsInventoryRunning || ( Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress))
            {
                return false;
            }
            if (!(commandParameter is ComboBox))
                return false;

            return _isNotApplied;
        }

        #endregion

        #region LoadReaderProfileComboBoxPreviewMouseRightButtonDown_Command

        private DelegateCommand _loadReaderProfileComboBoxPreviewMouseRightButtonDown_Command;
        /// <summary>
        /// Return Command LoadReaderProfileComboBoxPreviewMouseRightButtonDown_Command
        /// </summary>
        public ICommand LoadReaderProfileComboBoxPreviewMouseRightButtonDown_Command
        {
            get
            {
                if (_loadReaderProfileComboBoxPreviewMouseRightButtonDown_Command == null)
                {
                    _loadReaderProfileComboBoxPreviewMouseRightButtonDown_Command = new DelegateCommand(
                        LoadReaderProfileComboBox_PreviewMouseRightButtonDown,
                        null
                    );
                }
                return _loadReaderProfileComboBoxPreviewMouseRightButtonDown_Command;
            }
        }

        private void LoadReaderProfileComboBox_PreviewMouseRightButtonDown(object sender)
        {
        }

        #endregion

        /// <summary>
        /// Lets the user choose a .rfdcfg or .dat file and passes it to `FCDATLoadDialog` as either
        /// the config path or the dat path, with the other left empty. The dialog also receives a
        /// settings snapshot of the selected reader.
        /// </summary>
        public void LoadRFIDFCDATFile()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "Configuration file(*.rfdcfg; *.dat;)| *.rfdcfg; *.dat|Configuration file(*.rfdcfg)|*.rfdcfg|Configuration file(*.dat)|*.dat";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                RFIDReaderTool.Common.ReaderSettings readerSetting = GetReaderSetting();
                string selectedConfigfile = "";
                string selectedDatfile = "";
                // The extension match is case-insensitive; a file with any other extension leaves
                // both paths as empty strings.
                if (System.IO.Path.GetExtension(openFileDialog.FileName).ToLower() == ".rfdcfg")
                {
                    selectedConfigfile = openFileDialog.FileName;
                }
                else if (System.IO.Path.GetExtension(openFileDialog.FileName).ToLower() == ".dat")
                {
                    selectedDatfile = openFileDialog.FileName;
                }
                int val = 0;
                // The level string has its "%" removed before parsing. For example, "15%" gives 15
                // and "20%" gives 20, and both are blocked because the test is `<=` 20. An empty
                // or unparseable value lets the load continue.
                if(!string.IsNullOrEmpty(Globals.SelectedReader.BatteryLevel) && Int32.TryParse(Globals.SelectedReader.BatteryLevel.Replace("%", ""),out val) && val <= MINIMUM_BATTERY_LEVEL_THRESHOLD)
                 {
                    MessageBoxEx.Show("Battery status is less than 20%. Configuration load not allowed!", "Load configuration", MessageBoxButtonEx.OK, MessageBoxImageEx.Warning);
                    Globals.Log("Battery status is less than 20%.Configuration update not allowed!");
                    return;
                 }
                 
                 FCDATLoadDialog dialog = new FCDATLoadDialog(readerSetting, Globals.SelectedReader, selectedConfigfile, selectedDatfile);
                try
                {
                    // The owner assignment sits in a try block so that a failure there still lets
                    // the dialog open.
                    dialog.Owner = System.Windows.Application.Current.MainWindow; dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                catch
                {
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dialog.ShowDialog();
            }

        }
        /// <summary>
        /// Returns a settings object whose three collections always exist, so it is usable even
        /// with no reader or config. For each available antenna, it copies the singulation control
        /// and the RF, color, read-enable and stop-trigger settings, keyed by antenna id.
        /// `Dictionary.Add` throws if the same antenna id appears twice.
        /// </summary>
        private Common.ReaderSettings GetReaderSetting()
        {
            Common.ReaderSettings objReaderSetting = new Common.ReaderSettings()
            {
                AdvancedSettings = new Dictionary<int, Common.AntennaAdvancedSetting>(),
                AntennaGeneralSettings = new Dictionary<int, Common.AntennaGeneralSetting>(),
                GPOTriggerSettings = new List<Common.Model.FxReader.GPOTrigger>()
            };
            if (Globals.SelectedReader != null)
            {
                if (Globals.SelectedReader.Config != null)
                {
                    foreach (var antenna in Globals.SelectedReader.Config.AvailableAntennas)
                    {
                        rfid.api.Antennas.SingulationControl singulationControl = Globals.SelectedReader.Config.GetSingulationControl(antenna);
                        Common.AntennaAdvancedSetting antennaAdvanceSet = new Common.AntennaAdvancedSetting();
                        antennaAdvanceSet.SESSION = singulationControl.Session;
                        antennaAdvanceSet.PerformStateAwareSingulationAction = singulationControl.Action.PerformStateAwareSingulationAction;
                        antennaAdvanceSet.INVENTORY_STATE = singulationControl.Action.InventoryState;
                        antennaAdvanceSet.SL_FLAG = singulationControl.Action.SLFlag;
                        // The tag population is cast to `uint` to fit the setting's field.
                        antennaAdvanceSet.TagPopulation = (uint)singulationControl.TagPopulation;
                        objReaderSetting.AdvancedSettings.Add(antenna, antennaAdvanceSet);

                        rfid.api.Antennas.AntennaRfConfig currentConfig = Globals.SelectedReader.AntennaRfConfigs[antenna];
                        Common.AntennaGeneralSetting antennaSetting = new Common.AntennaGeneralSetting();
                        antennaSetting.ColorID = Globals.SelectedReader.AntennaColorID[antenna];
                        antennaSetting.EnableForReads = Globals.SelectedReader.AntennaEnableForReads[antenna];
                        antennaSetting.PowerIndex = currentConfig.TransmitPowerIndex;
                        antennaSetting.RFModeTableIndex = currentConfig.RfModeTableIndex;
                        antennaSetting.StopTriggerActive = Globals.SelectedReader.AntennaStopTriggerActive[antenna];
                        antennaSetting.StopTriggerType = currentConfig.AntennaStopTriggerConfig.StopTriggerType;
                        antennaSetting.StopConditionValue = currentConfig.AntennaStopTriggerConfig.AntennaStopConditionValue;
                        objReaderSetting.AntennaGeneralSettings.Add(antenna, antennaSetting);
                    }
                    // The tag length, GPO triggers and trigger info are filled only when the
                    // reader has a `Config`; otherwise they keep their defaults.
                    objReaderSetting.MaxTagIdLength = Globals.SelectedReader.Config.GetTagStorageSettings().MaxTagIDLength;
                    objReaderSetting.GPOTriggerSettings.AddRange(Globals.SelectedReader.GPOTriggers);
                    objReaderSetting.fxTriggerInfo = new Common.Model.FxReader.FxTriggerInfo(Globals.SelectedReader);
                }
            }
            return objReaderSetting;
        }
    }
}
