/*
 * Drives a dialog that applies a saved .cfg configuration to the selected reader.
 * ConfigurationFileList builds the combo entries: a hidden placeholder, the recent files in the
 * configuration folder newest first, and an entry that opens a file picker. Each selection reaches
 * SelectConfigurationCombo_SelectionChanged through the view model's own PropertyChanged event and
 * may set _isNotApplied, which CanApply uses to enable Apply. Apply asks for confirmation and
 * hands the file to SaveConfigViewModel.StaticInstance to load onto the current reader only. It
 * then shows a green or red status text that a DispatcherTimer clears after ten seconds.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;

namespace RFIDReaderTool.Configuration.ViewModel
{
    public class LoadConfigViewModel : ViewModelBase
    {
        private ComboBoxItem _selectConfigComboBoxItem;
        /// <summary>
        /// Shared instance created when the type is initialized; the public constructor still
        /// allows separate instances with their own timer and state.
        /// </summary>
        private static readonly LoadConfigViewModel _instance = new LoadConfigViewModel();
        /// <summary>
        /// Works as a one-shot timer: its tick clears the status text and stops it.
        /// </summary>
        DispatcherTimer _resultsTimer;

        /// <summary>
        /// The view must assign this before Apply runs, because the file path is read from the Tag
        /// of its selected item; ChooseFromDisk also resets its selection when the picker is
        /// cancelled.
        /// </summary>
        public ComboBox _selectConfigComboBox = null;
        /// <summary>
        /// Gate for CanApply: set true when a selection carries a file path, and false after a
        /// successful apply or when no reader is selected.
        /// </summary>
        private bool _isNotApplied = false;
        bool _result = false;
        public bool Result { get { return _result; } set { _result = value; } }

        public LoadConfigViewModel()
        {
            InitializeViewModel();
        }

        private void InitializeViewModel()
        {
            _resultsTimer = new DispatcherTimer();
            _resultsTimer.Tick += new EventHandler(ResultsTimer_Tick);

            // Subscribes to its own change events so that assigning SelectConfigComboBoxItem runs
            // the selection logic.
            this.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }

        private void ResultsTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer == null)
            {
                return;
            }
            // Clears the shared status box directly, whatever colour the last result set.
            _resultStatusValue.Text = "";
            timer.Stop();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectConfigComboBoxItem")
            {
                SelectConfigurationCombo_SelectionChanged(this, null);
            }
        }

        public static LoadConfigViewModel Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Private button whose Foreground is set when a file is chosen.
        /// </summary>
        private Button _applyButton = new Button();

        private TextBox _resultStatusValue = new TextBox();
        public TextBox ResultStatusValue
        {
            get
            {
                return _resultStatusValue;
            }
            set
            {
                SetProperty(ref _resultStatusValue, value, "ResultStatusValue");
            }
        }

        private Brush _resultStatusColor = Brushes.Green;
        public Brush ResultStatusColor
        {
            get
            {
                return _resultStatusColor;
            }
            set
            {
                SetProperty(ref _resultStatusColor, value, "ResultStatusColor");
            }
        }

        private Button _cancelButton = new Button();

        public Button CancelButtonValue
        {
            get
            {
                return _cancelButton;
            }
            set
            {
                SetProperty(ref _cancelButton, value, "CancelButtonValue");
            }
        }

        private DelegateCommand _applyCommand;
        public ICommand ApplyButton_Command
        {
            get
            {
                if (_applyCommand == null)
                {
                    _applyCommand = new DelegateCommand(OnApplyButton_Command, CanApply);
                }
                return _applyCommand;
            }
        }

        private void OnApplyButton_Command(object commandParameter)
        {
            // Reset before the confirmation, so a declined or failed apply leaves Result false.
            Result = false;
            if (MessageBoxResultEx.Yes != MessageBoxEx.Show("This configuration will override all settings on the reader.", "Loading Configuration", MessageBoxButtonEx.YesNo))
            {
                return;
            }
            //Loading configuration.
            if (Globals.SelectedReader != null)
            {
                SaveConfigViewModel loadConfig = SaveConfigViewModel.StaticInstance;
                // The Tag of the selected item is the full path of the file, either from the
                // recent list or from ChooseFromDisk.
                loadConfig.LoadConfigFileName = (_selectConfigComboBox.SelectedItem as ComboBoxItem).Tag as string;
                loadConfig.LoadToCurrentReaderOnly = true;
                // IsLoadSuccess is read right after Execute returns, and the antenna event is
                // raised whether or not the load succeeded.
                loadConfig.LoadConfigCommand.Execute(null);
                Globals.SelectedReader.RaisePropertyChangedEvent("ANTENNA_EVENT");
                if (loadConfig.IsLoadSuccess)
                {
                    Result = true;
                    _isNotApplied = false;
                    _resultStatusValue.Foreground = Brushes.Green;
                    _resultStatusValue.Text = "Configuration file applied successfully.";
                    // TimeSpan(0, 0, 0, 10, 0) is 0 days, 0 hours, 0 minutes, 10 seconds and 0
                    // milliseconds, so the message stays for ten seconds.
                    _resultsTimer.Interval = new TimeSpan(0, 0, 0, 10, 0);
                    _resultsTimer.Start();
                    // Only a successful apply relabels the cancel button to "Close".
                    _cancelButton.Content = "Close";
                }
                else
                {
                    // A failed load keeps Apply enabled so the user can retry the same file.
                    _isNotApplied = true;
                    _resultStatusValue.Foreground = Brushes.Red;
                    _resultStatusValue.Text = "Failed to apply configuration file.";
                    _resultsTimer.Interval = new TimeSpan(0, 0, 0, 10, 0);
                    _resultsTimer.Start();
                }
            }
            else
            {
                // With no reader, Apply stays disabled until a new file is selected.
                _isNotApplied = false;
                _resultStatusValue.Foreground = Brushes.Red;
                _resultStatusValue.Text = "Failed to apply configuration file.";
                _resultsTimer.Interval = new TimeSpan(0, 0, 0, 10, 0);
                _resultsTimer.Start();
            }
        }

        /// <summary>
        /// The parameter must be a boxed int other than 0; null, 0 or any non-int value such as the
        /// string "1" returns false. For example, parameter 1 with _isNotApplied true enables
        /// Apply.
        /// </summary>
        public bool CanApply(object commandParameter)
        {
            var tag = commandParameter as int?;
            if (tag == null || tag == 0)
            {
                return false;
            }
            return _isNotApplied;
        }

        public ObservableCollection<ComboBoxItem> ConfigurationFileList
        {
            // Builds a new list with new ComboBoxItem objects on every read, so each read by a
            // binding gets fresh items.
            get
            {
                ObservableCollection<ComboBoxItem> cfgFileList = new ObservableCollection<ComboBoxItem>();
                ComboBoxItem cbi = new ComboBoxItem();

                // Placeholder with an empty Tag, disabled and collapsed, so it can be selected at
                // index 0 without being clickable; the selection handler ignores it.
                cbi.Content = "Select a config";
                cbi.Tag = "";
                cbi.IsEnabled = false;
                cbi.IsSelected = true;
                cbi.HorizontalContentAlignment = HorizontalAlignment.Left;
                cbi.VerticalContentAlignment = VerticalAlignment.Center;
                cbi.Visibility = Visibility.Collapsed;
                cfgFileList.Add(cbi);

                try
                {
                    // With no connected reader, only the placeholder is returned.
                    if (Globals.ConnectedReaders.Count > 0)
                    {
                        string p = Globals.ConfigurationFilesPath;
                        if (Directory.Exists(p) && Directory.EnumerateFiles(p, "*.cfg").Count() > 0)
                        {
                            cbi = new ComboBoxItem();
                            cbi.Content = "RECENT CONFIG FILES";
                            cbi.FontSize = 9;
                            cbi.Foreground = Brushes.DarkGray;
                            cbi.Tag = "";
                            cbi.IsEnabled = false;
                            cbi.HorizontalContentAlignment = HorizontalAlignment.Left;
                            cbi.VerticalContentAlignment = VerticalAlignment.Center;
                            cfgFileList.Add(cbi);
                            // Lists files newest first by last write time; the disabled header
                            // entries keep empty Tags so selecting them does nothing.
                            foreach (string f in Directory.EnumerateFiles(p, "*.cfg").OrderByDescending(f => new FileInfo(f).LastWriteTime))
                            {
                                string n = f;
                                // Replaces each run of characters other than letters, digits and
                                // underscore with one underscore to make the item Name. For
                                // example, C:\cfg\a b.cfg becomes C_cfg_a_b_cfg.
                                n = Regex.Replace(n, @"[^0-9a-zA-Z_]+", "_");
                                cbi = new ComboBoxItem();
                                cbi.Name = n;
                                cbi.Content = "  " + Path.GetFileName(f);
                                cbi.Tag = f;
                                cbi.IsEnabled = true;
                                cbi.HorizontalContentAlignment = HorizontalAlignment.Left;
                                cbi.VerticalContentAlignment = VerticalAlignment.Center;
                                cfgFileList.Add(cbi);
                            }
                        }

                        cbi = new ComboBoxItem();
                        cbi.Content = "SELECT FROM ANOTHER FOLDER";
                        cbi.FontSize = 9;
                        cbi.Foreground = Brushes.DarkGray;
                        cbi.Tag = "";
                        cbi.IsEnabled = false;
                        cbi.HorizontalContentAlignment = HorizontalAlignment.Left;
                        cbi.VerticalContentAlignment = VerticalAlignment.Center;
                        cfgFileList.Add(cbi);

                        cbi = new ComboBoxItem();
                        cbi.Name = "ChooseFromDisk";
                        cbi.Content = "  Select another file";
                        // The "ChooseFromDisk" Tag is the marker that makes the selection handler
                        // open the file picker.
                        cbi.Tag = "ChooseFromDisk";
                        cbi.IsEnabled = true;
                        cbi.FontWeight = FontWeights.Bold;
                        cbi.HorizontalContentAlignment = HorizontalAlignment.Left;
                        cbi.VerticalContentAlignment = VerticalAlignment.Center;
                        cfgFileList.Add(cbi);
                    }
                }
                catch
                {

                }
                return cfgFileList;
            }
        }

        public ComboBoxItem SelectConfigComboBoxItem
        {
            get
            {
                return _selectConfigComboBoxItem;
            }
            set
            {
                SetProperty(ref _selectConfigComboBoxItem, value, "SelectConfigComboBoxItem");
            }
        }

        /// <summary>
        /// On OK, the chosen path and file name overwrite the Tag and Content of the selected
        /// picker entry itself, and Apply becomes available. On cancel, the items are refreshed on
        /// the UI dispatcher and the selection returns to the placeholder at index 0.
        /// </summary>
        private void ChooseFromDisk()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select File";
            openFileDialog.InitialDirectory = Globals.ConfigurationFilesPath;
            openFileDialog.FileName = "";
            openFileDialog.DefaultExt = ".cfg";
            openFileDialog.Filter = "Configuration files (.cfg)|*.cfg";
            if (openFileDialog.ShowDialog() == true)
            {
                string p = openFileDialog.FileName;
                string n = openFileDialog.SafeFileName;
                SelectConfigComboBoxItem.Tag = p;
                SelectConfigComboBoxItem.Content = n;
                _isNotApplied = true;
            }
            else
            {
                if (_selectConfigComboBox != null)
                {
                    Globals.UIDispatcher.Invoke(_selectConfigComboBox.Items.Refresh);
                    _selectConfigComboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Entries whose Tag is empty or whitespace, such as the placeholder and the headers, leave
        /// the Apply state unchanged.
        /// </summary>
        private void SelectConfigurationCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectConfigComboBoxItem == null)
            {
                return;
            }
            if (SelectConfigComboBoxItem.Tag.Equals("ChooseFromDisk"))
            {
                ChooseFromDisk();
                return;
            }
            if (!string.IsNullOrWhiteSpace(SelectConfigComboBoxItem.Tag as string))
            {
                _applyButton.Foreground = Brushes.Black;
                _isNotApplied = true;
            }
        }
    }
}
