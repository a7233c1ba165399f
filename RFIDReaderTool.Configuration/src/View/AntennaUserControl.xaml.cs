/*
 * Drives the antenna settings page: a list of per-antenna rows bound to the selected reader's
 * FxReaderAntennas, where each row edits enable state, color, transmit power, RF mode, stop
 * trigger and stop value. While loaded, the control subscribes to Globals.ConnectedReaders and
 * rebinds the list when an inventory start status arrives. RF mode combo boxes are filled by code
 * rather than by binding. RfModeTableList builds the per-antenna strings, RfModeCombo_Loaded turns
 * the antenna's table index into a list position through ConvertRfModeTableIndexToSelectedIndex,
 * and RfModeCombo_SelectionChanged maps a picked position back to a table index and Tari. Handheld
 * readers take separate, simpler paths through most handlers, and the _isShowMoreInProgress and
 * _syncInProgress flags carry state between handlers so programmatic changes skip the normal edit
 * logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;

using rfid.api;
using static rfid.api.Events;

namespace RFIDReaderTool.Configuration.View
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// Interaction logic for AntennaUserControl.xaml
    /// </summary>
    public partial class AntennaUserControl : UserControl, IObserver<PropertyChangedEventArgs>
    {
        //----------------------------------------------------------------------
        #region Class Members
        //----------------------------------------------------------------------

        public enum SELECTEDREGIONINDEX
        {
            /// <summary>
            /// Values are compared with Globals.SelectedReader.RegionTypeCode. The same five codes
            /// key the region tables in RfModeCombo_Loaded, RfModeCombo_SelectionChanged and
            /// ConvertRfModeTableIndexToSelectedIndex. Any other code falls into the default
            /// branches of all three, where only table index 0 keeps the short mode list.
            /// </summary>
            JAPAN = 0,
            EUROPE = 1,
            US = 2,
            UAE = 3,
            BRAZIL = 4
        }

        // Stop Trigger Conditions Drop Down Menu Table
        public static KeyValuePair<ANTENNA_STOP_TRIGGER_TYPE, string>[] antenna_stop_trigger_type_table =
        {
            new KeyValuePair<ANTENNA_STOP_TRIGGER_TYPE, string>(ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_TRIGGER_TYPE_N_ATTEMPTS,        "N_Attempts"),
            new KeyValuePair<ANTENNA_STOP_TRIGGER_TYPE, string>(ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_TRIGGER_TYPE_N_MILLISECS,        "N_Millisecs"),
            new KeyValuePair<ANTENNA_STOP_TRIGGER_TYPE, string>(ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_TRIGGER_TYPE_N_SECS,             "N_Seconds"),
            new KeyValuePair<ANTENNA_STOP_TRIGGER_TYPE, string>(ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_TRIGGER_TYPE_N_MS_RANDOMIZE,     "N_Millisecs_1_Rnd")
        };

        /// <summary>
        /// Per-antenna slots, indexed by FxReaderAntenna.Index. They start with nine slots and
        /// are grown in RfModeCombo_Loaded when an antenna index needs more.
        /// </summary>
        private Boolean[] RfModeShowMore = new Boolean[9];
        /// <summary>
        /// Backing lists for RfModeTableList, one slot per antenna Index. Each slot is refilled in
        /// place on every read of that property, and it is resized together with RfModeShowMore.
        /// </summary>
        private List<string>[] _rfModeTableList = new List<string>[9];
        #endregion //class members

        //----------------------------------------------------------------------
        #region Public Properties
        //----------------------------------------------------------------------

        public KeyValuePair<ANTENNA_STOP_TRIGGER_TYPE, string>[] Antenna_Stop_Trigger_Type_Table
        {
            // Returns the shared static array itself, so every instance sees the same four entries
            // in the same order.
            get { return antenna_stop_trigger_type_table; }
        }
        /// <summary>
        /// Reads through to the selected reader on every access, so it follows a change of
        /// Globals.SelectedReader. Callers that index it, such as RfModeTable[0] and
        /// RfModeTable[idxselect], need a selected reader with a non-empty table.
        /// </summary>
        public List<RfMode> RfModeTable
        {
            get
            {
                if (Globals.SelectedReader != null)
                    return Globals.SelectedReader.RfModeTable;
                return null;
            }
        }
        /// <summary>
        /// Mode string list for each antenna, allowing us to only show modes that are appropriate
        /// re reader country selection
        /// </summary>
        public List<string>[] RfModeTableList
        {
            get
            {
                // Returns null when no reader is selected. Otherwise it refills the member arrays
                // and returns the same array instance on every read.
                if (Globals.SelectedReader != null)
                {
                    // Non-handheld readers get one list per slot, and its content depends on the
                    // reader type and on that slot's RfModeShowMore flag.
                    if (Globals.SelectedReader.ReaderType != READERTYPE.HANDHELD)
                    {
                        // Every slot is rebuilt on each read of this property, so
                        // callers always get lists that match the current reader type and
                        // show-more flags.
                        for (int i = 0; i < _rfModeTableList.Length; i++)
                        {
                            // Lists are cleared rather than replaced, so a caller that keeps an
                            // earlier list sees it change on the next read.
                            if (_rfModeTableList[i] == null)
                            { _rfModeTableList[i] = new List<string>(); }
                            else
                            { _rfModeTableList[i].Clear(); }

                            // For all readers except rfid-3 and hand held, add profiles 
                            if (Globals.SelectedReader.ReaderType != READERTYPE.R700_IOT_3 && Globals.SelectedReader.ReaderType != READERTYPE.HANDHELD)
                            {
                                // These four fixed entries take positions 0 to 3, which
                                // RfModeCombo_SelectionChanged translates per region into table
                                // indexes. When the slot is expanded, table modes start at
                                // position 4.
                                _rfModeTableList[i].Add("Default -Auto Mac");
                                _rfModeTableList[i].Add("Maximum Data Rate");
                                _rfModeTableList[i].Add("Dense Reader Mode (DRM)");
                                _rfModeTableList[i].Add("Super Dense Mode (SDM)");
                            }
                            else
                                _rfModeTableList[i].Add("Default -Auto Mac");


                            // A collapsed slot ends with one "Show more" entry. An expanded slot
                            // instead appends the table modes, so a non-R700_IOT_3 expanded list
                            // over a 10-entry table holds 4 + 10 = 14 items.
                            if (!RfModeShowMore[i])
                                _rfModeTableList[i].Add("Show more");
                            else
                            {
                                // Note that RFID-3 doesn't support AUTO MAC (index 0)
                                foreach (RfMode rfMode in Globals.SelectedReader.RfModeTable)
                                {
                                    // Table index 0 is skipped only for R700_IOT_3, so there the
                                    // fixed first entry is the sole entry for index 0. Other
                                    // reader types list index 0 a second time after the four fixed
                                    // entries.
                                    if (rfMode.RFModeTableIndex != 0 || Globals.SelectedReader.ReaderType != READERTYPE.R700_IOT_3)
                                        _rfModeTableList[i].Add(rfMode.ToString().TrimEnd());
                                }
                            }
                        }
                    }
                    else
                    {
                        // Handheld readers use only slot 0, which holds the whole table with no
                        // fixed or "Show more" entries. RfModeCombo_Loaded reads slot 0 for every
                        // handheld antenna.
                        if (_rfModeTableList[0] == null)
                        { _rfModeTableList[0] = new List<string>(); }
                        else
                        { _rfModeTableList[0].Clear(); }

                        foreach (RfMode rfMode in Globals.SelectedReader.RfModeTable)
                            _rfModeTableList[0].Add(rfMode.ToString().TrimEnd());
                    }

                    return _rfModeTableList;
                }
                return null;
            }
        }
        #endregion //properties

        /// <summary>
        /// Token returned by Globals.ConnectedReaders.Subscribe. It is disposed and cleared on
        /// unload so that notifications stop once the page leaves the tree.
        /// </summary>
        private IDisposable _unsubscriber;
        /// <summary>
        /// Set right before cb.Text is restored after a "Show more" rebuild. The next
        /// SelectionChanged on a non-handheld reader consumes it, clears it and returns without
        /// treating the event as a mode pick.
        /// </summary>
        private Boolean _isShowMoreInProgress = false;
        /// <summary>
        /// True while SyncButton_Click copies settings between antennas. The stop trigger and
        /// duration handlers return early while it is set, so the copied StopTriggerType does not
        /// reset each row's stop value to its default.
        /// </summary>
        private Boolean _syncInProgress = false;

        /// <summary>
        /// Reader whose antennas are listed. It is reassigned from Globals.SelectedReader in the
        /// load, data-context and visibility handlers.
        /// </summary>
        public IReader fxReader;

        //----------------------------------------------------------------------
        #region Constructor
        //----------------------------------------------------------------------
        public AntennaUserControl()
        {
            InitializeComponent();

            try
            {
                // Takes whatever reader is selected at construction. The load, data-context and
                // visibility handlers assign it again, so a null here is replaced later.
                if (Globals.SelectedReader != null)
                    fxReader = Globals.SelectedReader;
            }
            catch
            { }
        }
        #endregion //constructor

        //----------------------------------------------------------------------
        #region IObserver Interface
        //----------------------------------------------------------------------
        public void OnCompleted()
        { }

        /// <summary>
        /// Errors and completion from the reader collection are ignored; only OnNext has an effect.
        /// </summary>
        public void OnError(Exception error)
        { }

        /// <summary>
        /// Handle notifications from the Globals.ConnectedReaders (ReaderCollection object) when one
        /// or more of its readers publish changes.
        /// </summary>
        /// <param name="value"></param>
        public void OnNext(PropertyChangedEventArgs value)
        {
            // Only ObservablePropertyChangedEventArgs carry the wrapped reader event arguments, so
            // plain PropertyChangedEventArgs fail the cast and are dropped by the null check
            // below.
            ObservablePropertyChangedEventArgs observablePropertyChangedEventArgs = value as ObservablePropertyChangedEventArgs;

            // filter out invalid notifications
            if (observablePropertyChangedEventArgs == null)
                return;

            String propertyName = observablePropertyChangedEventArgs.PropertyName;

            switch (propertyName)
            {
                // ANTENNA_EVENT, READ_NOTIFY and READER_ENABLED are recognised but take no action
                // here, like any unlisted name.
                case "ANTENNA_EVENT":
                    break;

                case "STATUS_NOTIFY":
                    // The STATUS_NOTIFY payload is cast to StatusEventArgs. Of its status types
                    // only INVENTORY_START_EVENT acts: it rebinds ItemsSource and forces
                    // Items.Refresh so every row re-reads its bound antenna values.
                    StatusEventArgs sea = observablePropertyChangedEventArgs.EventArgs as StatusEventArgs;

                    if (sea.StatusEventData.StatusEventType == STATUS_EVENT_TYPE.INVENTORY_START_EVENT)
                    {
                        if (fxReader != null)
                        {
                            antennaListView.ItemsSource = fxReader.FxReaderAntennas;
                            antennaListView.Items.Refresh();
                        }
                    }
                    break;

                case "READ_NOTIFY":
                    break;

                case "READER_ENABLED":
                    break;

                default:
                    break;
            }
        }
        #endregion //IObserver

        //----------------------------------------------------------------------
        #region UserControl Events
        //----------------------------------------------------------------------

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A reader that is selected but disconnected leaves the list disabled and skips
                // the subscription. With no reader selected at all, the code still subscribes but
                // binds nothing.
                if (Globals.SelectedReader != null && !Globals.SelectedReader.IsConnected)
                {
                    antennaListView.IsEnabled = false;
                    return;
                }

                // Paired with the Dispose in UserControl_Unloaded.
                _unsubscriber = Globals.ConnectedReaders.Subscribe(this);

                if (Globals.SelectedReader != null)
                {
                    fxReader = Globals.SelectedReader;

                    // Initialize the page according to the currently connected reader
                    if (fxReader.Config.AvailableAntennas.Length <= 8)
                    {
                        // Readers with at most eight antennas get port wording and a visible
                        // enable column header, while larger counts switch to beam wording and
                        // hide that header. For example, 4 antennas give "Antenna Port Settings"
                        // and 32 give "Antenna Settings".
                        TitleText.Text = "Antenna Port Settings";
                        NameLabelText.Text = "Name and\nColor";
                        EnableAntennaLabelText.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        TitleText.Text = "Antenna Settings";
                        NameLabelText.Text = "Beam\nSettings";
                        EnableAntennaLabelText.Visibility = Visibility.Hidden;
                    }

                    // The reader becomes the page's DataContext before the list is bound to its
                    // antennas.
                    this.DataContext = fxReader;
                    // Handheld readers hide the dwell time and enable headers and clear unread
                    // reader responses each time the page loads.
                    if (fxReader.ReaderType == READERTYPE.HANDHELD)
                    {
                        lblDwellTime.Visibility = Visibility.Hidden;
                        EnableAntennaLabelText.Visibility = Visibility.Hidden;
                        ((HHReader)Globals.SelectedReader).ClearUnreadReaderResponses();
                    }
                    else
                    { lblDwellTime.Visibility = Visibility.Visible; }
                    antennaListView.ItemsSource = fxReader.FxReaderAntennas;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Disposing the token ends notifications from ConnectedReaders, and nulling it keeps a
        /// second unload from disposing the same token again.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_unsubscriber != null)
                _unsubscriber.Dispose();

            _unsubscriber = null;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Whatever DataContext arrives is replaced by the selected reader, so the page
                // binds to Globals.SelectedReader. When the incoming value differs, the
                // reassignment raises this event once more, and that pass sets the same value and
                // ends.
                if (Globals.SelectedReader != null)
                {
                    fxReader = Globals.SelectedReader;
                    this.DataContext = fxReader;
                    antennaListView.ItemsSource = fxReader.FxReaderAntennas;
                }
            }
            catch (Exception) { }
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Acts only when the control becomes visible, that is when (bool)e.NewValue is
                // true.
                if (Globals.SelectedReader != null && (bool)e.NewValue)
                {
                    fxReader = Globals.SelectedReader;
                    this.DataContext = fxReader;

                    // Each time the page is shown, editing is blocked while an inventory runs or
                    // the reader is updating, and re-enabled otherwise.
                    if (Globals.IsInventoryRunning || (Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress))
                        antennaListView.IsEnabled = false;
                    else
                        antennaListView.IsEnabled = true;

                    if (Globals.SelectedReader.ReaderType == READERTYPE.HANDHELD)
                        ((HHReader)Globals.SelectedReader).ClearUnreadReaderResponses(); 

                    // Items.Refresh rebuilds the row views so they show antenna values that
                    // changed while the page was hidden.
                    antennaListView.ItemsSource = fxReader.FxReaderAntennas;
                    antennaListView.Items.Refresh();
                }
            }
            catch { }
        }
        #endregion //UserControl Events

        //----------------------------------------------------------------------
        #region Custom Control EventHandling 
        //----------------------------------------------------------------------
        private void ColorSelectorControl_ColorSelectionHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selector's DataContext is its antenna row, and the selector sits in a Popup
                // whose PlacementTarget is the row's ToggleButton. If the layout differs, a null
                // cast ends the handler in the catch, and any steps that already ran stay applied.
                ColorSelectorControl colorSelectorControl = sender as ColorSelectorControl;

                Brush color = colorSelectorControl.SelectedColor;

                // Set the color of the antenna
                FxReaderAntenna rdrAntenna = colorSelectorControl.DataContext as FxReaderAntenna;
                rdrAntenna.Color = color;

                // Set the background color of the toggle button on the page
                Popup popup = colorSelectorControl.Parent as Popup;
                ToggleButton tb = popup.PlacementTarget as ToggleButton;
                // Unchecks the toggle that anchors the popup and then paints it with the chosen
                // brush, so the row shows the new color.
                tb.IsChecked = false;

                tb.Background = color;
            }
            catch { } // carry on
        }

        private void EnabledCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Writes straight to the antenna model, with no reader-type check, unlike the
            // unchecked handler.
            CheckBox cb = sender as CheckBox;
            FxReaderAntenna antenna = cb.DataContext as FxReaderAntenna;
            antenna.Enabled = true;
        }

        private void EnabledCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // Setting IsChecked back to true raises Checked again, which sets antenna.Enabled back
            // to true.
            if (Globals.SelectedReader.ReaderType == READERTYPE.HANDHELD)
            {
               // The HHR does not allow single antenna only. We always must read at least one antenna.
               cb.IsChecked = true;
               return;
            }
                
            FxReaderAntenna antenna = cb.DataContext as FxReaderAntenna;
            antenna.Enabled = false;
        }

        /*
         * Antenna Power text boxes contain the value from the slider control.
         * On a key pressed event (the user hits the return key) the entered
         * value is scaled, constrained and set as the slider value.
         */
        private void AntennaPowerText_KeyDown(object sender, KeyEventArgs e)
        {
            // Does nothing until the control is loaded, and only Return and Tab commit the typed
            // value.
            if (!IsLoaded || !(sender is TextBox))
                return;

            try
            {
                TextBox tb = sender as TextBox;

                if (e.Key == Key.Return || e.Key == Key.Tab)
                {
                    double value = 0.0;
                    // A failed parse leaves value at 0, which the lower clamp then turns into 10
                    // with the text "10".
                    double.TryParse(tb.Text, out value);

                    // Constrain the value
                    if (value > 30.0) 
                    { 
                        value = 30;
                        tb.Text = 30.ToString();
                    }
                    if (value < 10.0) 
                    { 
                        value = 10;
                        tb.Text = 10.ToString();
                    }
                    
                    // Maps the clamped entry to a slider position at ten steps per unit above 10,
                    // adding 0.5 before the int cast to round. For example, 20 gives (20 - 10) *
                    // 10 + 0.5 = 100.5, used as 100, and 30 gives 200.5 before the cap.
                    value = (value - 10.0) * 10 + 0.5;

                    // Relies on the row layout: the text box at Children[0] and the slider at
                    // Children[1] of the same StackPanel.
                    Slider slider = (tb.Parent as StackPanel).Children[1] as Slider; // this is the slider
                    value = value < 0.0 ? 0.0 : value;
                    // Caps the position at the last index of antenna 0's power level list, which
                    // is used as the scale for every antenna. With 150 levels, 200.5 becomes 149.
                    value = value > fxReader.FxReaderAntennas[0].TransmitPowerLevelValues.Count - 1 ? (double)(fxReader.FxReaderAntennas[0].TransmitPowerLevelValues.Count-1) : value;

                    // The index changes the datacontext
                    slider.Value = (int)value;

                    // The box then shows the level string for that position instead of the typed
                    // number; position 100 shows TransmitPowerLevelValues[100].
                    tb.Text = fxReader.FxReaderAntennas[0].TransmitPowerLevelValues[(int)((ushort)value)];
                }
            }
            catch { } // carry on
        }

        /*
         * When the slider moves, its value is clipped to the available power
         * levels and the corresponding text box is refreshed from its binding.
         */
        private void AntennaPowerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsLoaded || !(sender is Slider))
                return;

            try
            {
                Slider slider = sender as Slider;

                StackPanel sp = slider.Parent as StackPanel;  
                TextBox textBox = sp.Children[0] as TextBox; // this is the text box corresponding to this slider
                // A value past the last power level lowers Maximum to that last index and pulls
                // the value back to it, so the slider cannot be dragged beyond the list again.
                if (slider.Value > fxReader.FxReaderAntennas[0].TransmitPowerLevelValues.Count - 1)
                {
                    slider.Maximum = fxReader.FxReaderAntennas[0].TransmitPowerLevelValues.Count - 1;
                    slider.Value = slider.Maximum;
                }
                // UpdateTarget re-reads the text box's bound source, so the text follows the
                // slider through the binding rather than being set here.
                textBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            }
            catch { } // carry on
        }

        // Handles the RF Mode Table change for all readers
        private void RfModeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            #region FHH Selection
            // Handheld readers map the picked text directly to a table entry by comparing it with
            // RfMode.ToString(), with no region mapping or show-more handling.
            if (Globals.SelectedReader.ReaderType == READERTYPE.HANDHELD)
            {
                ComboBox box = sender as ComboBox;
                if (box == null)
                    return;

                FxReaderAntenna antenna = box.DataContext as FxReaderAntenna;
                if (antenna == null)
                    return;

                if (box.SelectedIndex < 0) 
                    return;

                ComboBoxItem selectedItem = box.SelectedItem as ComboBoxItem;

                // Find the first matching value, if not assign default
                RfMode rfmode = RfModeTable.FirstOrDefault(ee => ee.ToString() == selectedItem.Content.ToString());
                // The first mode whose text matches supplies both the table index and the Tari.
                // With no match, the antenna falls back to table entry 0 and its minimum Tari.
                if (rfmode != null)
                {
                    antenna.RfModeTableIndex = rfmode.RFModeTableIndex; // We can directly update index
                    antenna.Tari = rfmode.minTari;
                }
                else 
                { 
                    // Default
                    antenna.RfModeTableIndex = 0;
                    antenna.Tari = RfModeTable[0].minTari;
                }

                // Tag is reset to false, as in the non-handheld path below.
                box.Tag = false;
                return;
            }
            #endregion
            // Consumes the flag set after a "Show more" rebuild: this one event is marked handled
            // and ignored.
            if (_isShowMoreInProgress)
            {
                _isShowMoreInProgress = false;
                e.Handled = true;
                return;
            }
            
            if (!IsLoaded)
                return;

            ComboBox cb = sender as ComboBox;
            if (cb == null)
                return;
            
            FxReaderAntenna rdrAntenna = cb.DataContext as FxReaderAntenna;
            if (rdrAntenna == null)
                return;
            
            // A cleared selection of -1, such as the one raised when Items.Clear removes the
            // selected item, is ignored.
            Int32 idxselect = cb.SelectedIndex;
            if (idxselect < 0)
                return;

            ComboBoxItem cbi;
            string input = string.Empty;

            cbi = cb.SelectedItem as ComboBoxItem; // this is the item content selected
            if (cbi != null)
                input += (string)cbi.Content; // this is the item description name itself
                 
            // "Show more" is recognised by its text, compared case-insensitively, not by its
            // position.
            if (input.ToLower().StartsWith("show more"))  // Show More has been selected
            {
                // The slot is marked expanded before RfModeTableList is read, so the getter
                // returns the full list for this antenna.
                RfModeShowMore[rdrAntenna.Index] = true;

                // The text is saved before the rebuild and written back after it, so the combo
                // keeps showing the previous mode name wherever that name exists in the new list.
                string previousString = cb.Text;
                // Tag is true only while this handler has expanded the list. LostFocus and an
                // ordinary pick set it back to false.
                cb.Tag = true;
                e.Handled = true;
                cb.Items.Clear();
                foreach (String str in RfModeTableList[rdrAntenna.Index])
                {
                    cbi = new ComboBoxItem();
                    string con = str;
                    // Item names must be valid identifiers, so each run of other characters
                    // becomes one underscore; "Dense Reader Mode (DRM)" becomes
                    // cboItemNameDense_Reader_Mode_DRM_.
                    con = "cboItemName" + Regex.Replace(con, "[^0-9a-zA-Z_]+", "_"); // only can use letters, numbers, or underscore
                    cbi.Name = con;
                    cbi.Content = str;
                    cbi.IsEnabled = true;
                    cbi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    cbi.VerticalContentAlignment = VerticalAlignment.Center;
                    cb.Items.Add(cbi);
                }
                _isShowMoreInProgress = true;
                cb.Text = previousString;
                return;
            }
            else
            {
                // Other index handling
                cb.Tag = false;

                // For reader types with the four fixed entries, positions 0 to 3 are mapped
                // through the region code, and later positions drop the four fixed entries.
                if (Globals.SelectedReader.ReaderType != READERTYPE.R700_IOT_3 && Globals.SelectedReader.ReaderType != READERTYPE.HANDHELD)
                {
                    switch (idxselect)
                    {
                        case 0:
                            idxselect = 0;
                            break;

                        // Max Data Rate
                        case 1:
                            // Example: Maximum Data Rate at position 1 with region code 1 selects
                            // table index 10, and an unknown region code falls back to index 0.
                            switch (Globals.SelectedReader.RegionTypeCode)
                            {
                                case 0: idxselect = 1; break;
                                case 1: idxselect = 10; break;
                                case 2: idxselect = 11; break;
                                case 3: idxselect = 2; break;
                                case 4: idxselect = 21; break;
                                default: idxselect = 0; break;
                            }
                            break;

                        // DRM
                        case 2:
                            // Example: DRM at position 2 with region code 2 selects table index 9.
                            switch (Globals.SelectedReader.RegionTypeCode)
                            {
                                case 0: idxselect = 17; break;
                                case 1: idxselect = 20; break;
                                case 2: idxselect = 9; break;
                                case 3: idxselect = 4; break;
                                case 4: idxselect = 15; break;
                                default: idxselect = 0; break;
                            }
                            break;

                        // SDM
                        case 3:
                            // Example: SDM at position 3 with region code 3 selects table index 6;
                            // region codes 1 and 4 both use index 26.
                            switch (Globals.SelectedReader.RegionTypeCode)
                            {
                                case 0: idxselect = 30; break;
                                case 1: idxselect = 26; break;
                                case 2: idxselect = 14; break;
                                case 3: idxselect = 6; break;
                                case 4: idxselect = 26; break;
                                default: idxselect = 0; break;
                            }
                            break;

                        //values 0,1,2, and 3 has been accounted for above.
                        // this  else means that -4 values are now translated to the mode table list indexes
                        default:
                            // In an expanded list, position 9 becomes 9 - 4 = 5, which is then
                            // used to index RfModeTable.
                            idxselect = (idxselect - 4);
                            break;
                    }
                }
                // On R700_IOT_3 the single fixed entry at position 0 stands for table index 0, so
                // every position already equals the table index.

                if (idxselect > RfModeTable.Count - 1)
                    idxselect = 0;

                // A result past the end of the table has already fallen back to 0 just above, so
                // with a 12-entry table any result above 11 selects entry 0.
                rdrAntenna.RfModeTableIndex = (uint)idxselect;
                rdrAntenna.Tari = RfModeTable[idxselect].minTari; // Need to set the Tari immediately when the mode changes

            }
        }

        private void RfModeCombo_LostFocus(object sender, RoutedEventArgs e)
        {
            ComboBox tb = sender as ComboBox;
            if (tb == null)
                return;

            // Leaving the combo box clears Tag and closes its drop-down. The antenna's
            // RfModeShowMore flag is left as it is until the next Loaded recomputes it.
            tb.Tag = false;

            tb.IsDropDownOpen = false;
        }

        private void RfModeCombo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returns without filling the combo box when no reader is selected or it is
                // disconnected.
                if (Globals.SelectedReader == null)
                    return;

                if (!Globals.SelectedReader.IsConnected)
                    return;

                //Right now we populate FHH at initial run.
                if (Globals.SelectedReader.ReaderType == READERTYPE.HANDHELD)
                {
                    ComboBox c = sender as ComboBox;
                    c.Items.Clear();
                    FxReaderAntenna antenna = c.DataContext as FxReaderAntenna;
                    // Handheld combos list slot 0 and select the entry whose text equals the
                    // antenna's current mode. If no entry matches, or the lookup throws, position
                    // 0 is selected.
                    Int32 selectedIndex = 0;
                    Int32 selectingIndex = 0;
                    try
                    {
                        RfMode rfmode = RfModeTable.FirstOrDefault(ee => ee.RFModeTableIndex == antenna.RfModeTableIndex);

                        foreach (String str in RfModeTableList[0])
                        {
                            ComboBoxItem cbi = new ComboBoxItem();
                            string con = str;
                            con = "cboItemName" + Regex.Replace(con, "[^0-9a-zA-Z_]+", "_"); // only can use letters, numbers, or underscore
                            cbi.Name = con;
                            cbi.Content = str;
                            cbi.IsEnabled = true;
                            cbi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                            cbi.VerticalContentAlignment = VerticalAlignment.Center;
                            c.Items.Add(cbi);
  
                            //Match index with the old string
                            if (rfmode.ToString() == str)
                                selectedIndex = selectingIndex;
                            // selectingIndex holds the position of the item just added, so a match
                            // records that item's position.
                            selectingIndex = selectingIndex + 1;
                        }
                    }
                    catch (Exception)
                    { }
                    c.SelectedIndex = selectedIndex;
                    return;
                }
            
                
                // Each region's list holds the table indexes reachable from the four fixed
                // entries: the two indexes mapped to position 0, then those for positions 1 to 3.
                // An antenna whose current index lies outside the list needs the expanded list to
                // show its mode.
                List<UInt32> removeShowMoreModes = null; 
                ComboBox cb = sender as ComboBox;
                FxReaderAntenna rdrAntenna = cb.DataContext as FxReaderAntenna;
                if (cb == null)
                    return;
                    
                if (rdrAntenna == null)
                    return;

                if (Globals.SelectedReader.RegionTypeCode == (int)AntennaUserControl.SELECTEDREGIONINDEX.JAPAN)
                { removeShowMoreModes = new List<UInt32>() { 0, 23, 1, 17,30 }; }

                else if (Globals.SelectedReader.RegionTypeCode == (int)AntennaUserControl.SELECTEDREGIONINDEX.EUROPE)
                { removeShowMoreModes = new List<UInt32>() { 0, 21, 10, 20, 26 }; }

                else if (Globals.SelectedReader.RegionTypeCode == (int)AntennaUserControl.SELECTEDREGIONINDEX.US)
                { removeShowMoreModes = new List<UInt32>() { 0, 8, 11, 9, 14 }; }

                else if  (Globals.SelectedReader.RegionTypeCode == (int)AntennaUserControl.SELECTEDREGIONINDEX.UAE)
                { removeShowMoreModes = new List<UInt32>() { 0, 3, 2, 4, 6 }; }

                else if (Globals.SelectedReader.RegionTypeCode == (int)AntennaUserControl.SELECTEDREGIONINDEX.BRAZIL)
                { removeShowMoreModes = new List<UInt32>() { 0, 11, 21, 15, 26 }; }
              
                else    // default PROVIDE ALL CATEGORIES
                { removeShowMoreModes = new List<UInt32>() { 0,0,0,0,0 }; }

                // Both arrays grow together so that every antenna Index has a flag and a list
                // slot; Index 12 grows them from 9 to 13 slots. Resize keeps the existing entries,
                // and the new list slots start null until the getter fills them.
                if (rdrAntenna.Index >= RfModeShowMore.Length)
                {
                    Array.Resize(ref RfModeShowMore, rdrAntenna.Index + 1);
                    Array.Resize(ref _rfModeTableList, rdrAntenna.Index + 1);
                }

                // Example: for EUROPE, table index 5 is not in {0, 21, 10, 20, 26}, so the flag is
                // true and the expanded list is built, while index 20 keeps the short list. In the
                // default region only index 0 keeps the short list.
                RfModeShowMore[rdrAntenna.Index] = !removeShowMoreModes.Contains(rdrAntenna.RfModeTableIndex);
                //update cbolist

                cb.Items.Clear();
                foreach (String str in RfModeTableList[rdrAntenna.Index])
                {
                    ComboBoxItem cbi = new ComboBoxItem();
                    string con = str;
                    con = "cboItemName" + Regex.Replace(con, "[^0-9a-zA-Z_]+", "_"); // only can use letters, numbers, or underscore
                    cbi.Name = con;
                    cbi.Content = str;
                    cbi.IsEnabled = true;
                    cbi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    cbi.VerticalContentAlignment = VerticalAlignment.Center;
                    cb.Items.Add(cbi);
                }

                if (Globals.SelectedReader.ReaderType != READERTYPE.R700_IOT_3)
                {
                    // Turns the table index into a list position; for the US region, index 9 gives
                    // position 2, the DRM entry.
                    cb.SelectedIndex = ConvertRfModeTableIndexToSelectedIndex(rdrAntenna.RfModeTableIndex); // setup to show more
                } else 
                { cb.SelectedIndex = (int)rdrAntenna.RfModeTableIndex; }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Inverse of the position mapping in RfModeCombo_SelectionChanged. For each region, two
        /// table indexes map to position 0, three others map to positions 1 to 3, and every other
        /// index is shifted past the four fixed entries by adding 4. For JAPAN, 17 gives 2 and 5
        /// gives 9. It reads Globals.SelectedReader.RegionTypeCode, so a reader must be selected.
        /// </summary>
        public int ConvertRfModeTableIndexToSelectedIndex(UInt32 value)
        {
            Int32 selectedIndex = 0;
            if (value.GetType() == typeof(UInt32))
            {
                selectedIndex = (Int32)value; //just convert

                switch (Globals.SelectedReader.RegionTypeCode)
                {
                    case (int)SELECTEDREGIONINDEX.JAPAN:
                        switch (selectedIndex)
                        {
                            case 0:
                            case 23:
                                selectedIndex = 0;
                                break;
                            case 1:
                                selectedIndex = 1;
                                break;
                            case 17:
                                selectedIndex = 2;
                                break;
                            case 30:
                                selectedIndex = 3;
                                break;
                            default:
                                selectedIndex = selectedIndex + 4;
                                break;
                        }
                        break;
                    case (int)SELECTEDREGIONINDEX.EUROPE:
                        switch (selectedIndex)
                        {
                            case 0:
                            case 21:
                                selectedIndex = 0;
                                break;
                            case 10:
                                selectedIndex = 1;
                                break;
                            case 20:
                                selectedIndex = 2;
                                break;
                            case 26:
                                selectedIndex = 3;
                                break;
                            default:
                                selectedIndex = selectedIndex + 4;
                                break;
                        }
                        break;
                    case (int)SELECTEDREGIONINDEX.US:
                        switch (selectedIndex)
                        {
                            case 8:
                            case 0:
                                selectedIndex = 0;
                                break;
                            case 11:
                                selectedIndex = 1;
                                break;
                            case 9:
                                selectedIndex = 2;
                                break;
                            case 14:
                                selectedIndex = 3;
                                break;
                            default:
                                selectedIndex = selectedIndex + 4;
                                break;
                        }
                        break;
                    case (int)SELECTEDREGIONINDEX.UAE:
                        switch (selectedIndex)
                        {
                            case 3:
                            case 0:
                                selectedIndex = 0;
                                break;
                            case 2:
                                selectedIndex = 1;
                                break;
                            case 4:
                                selectedIndex = 2;
                                break;
                            case 6:
                                selectedIndex = 3;
                                break;
                            default:
                                selectedIndex = selectedIndex + 4;
                                break;
                        }
                        break;

                    case (int)SELECTEDREGIONINDEX.BRAZIL:
                        switch (selectedIndex)
                        {
                            case 11:
                            case 0:
                                selectedIndex = 0;
                                break;
                            case 21:
                                selectedIndex = 1;
                                break;
                            case 15:
                                selectedIndex = 2;
                                break;
                            case 26:
                                selectedIndex = 3;
                                break;
                            default:
                                selectedIndex = selectedIndex + 4;
                                break;
                        }
                        break;

                    default: // no other likely matches, so for safety shift the index by 4
                        // Outside the five regions, index 0 stays at position 0 and any other
                        // index n goes to n + 4. This matches the default list {0, 0, 0, 0, 0} in
                        // RfModeCombo_Loaded, under which only index 0 keeps the short list.
                        if (selectedIndex == 0)
                            selectedIndex = 0;
                        else
                            selectedIndex = selectedIndex + 4;
                        break;
                }
            }
            else
            {
                selectedIndex = 0;
            }
            return selectedIndex;
        }

        private void StopTriggerTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped during a sync and before the control has loaded, so the copy in
            // SyncButton_Click is the only thing that changes the model then.
            if (_syncInProgress || !IsLoaded || !(sender is ComboBox))
                return;

            ComboBox cb = sender as ComboBox;
            FxReaderAntenna rdrAntenna = cb.DataContext as FxReaderAntenna;

            if (cb.SelectedValue != null)
            {
                // Update the Stop Trigger Type in the data model
                ANTENNA_STOP_TRIGGER_TYPE sttt = (ANTENNA_STOP_TRIGGER_TYPE)cb.SelectedValue;
                // The new type is written to the model first, so the
                // DurationTextBox_SelectionChanged call below clips against that type's limit.
                rdrAntenna.StopTriggerType = sttt;

                // Set the Stop Condition span to the default value
                StackPanel sp = cb.Parent as StackPanel;
                TextBox tb = null;
                // Looks for DurationTextBox among the combo's siblings. If no TextBox has that
                // name, tb ends up as the last TextBox seen.
                foreach (UIElement uiele in sp.Children)
                {
                    if (uiele.GetType() == typeof(TextBox))
                    {
                        tb = uiele as TextBox;
                        if (tb.Name == "DurationTextBox")
                            break;
                    }
                }
                if (!_syncInProgress && tb != null)
                {
                    // A type change always resets the stop value text to the antenna's default and
                    // then clips it. If the default is above 65 when switching to N_Seconds, the
                    // text ends as 65.
                    tb.Text = rdrAntenna.StopConditionDefaultValue.ToString();
                    DurationTextBox_SelectionChanged(tb, null); // Clip to range if necessary by calling selection changed

                    tb.Focus(); // move the focus on to the text box to allow the field to be edited
                    tb.Select(tb.Text.Length, 0); // Place the caret after the value in the text box
                }
            }
        }

        private void DurationTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Clips the typed stop value to the limit for the antenna's stop trigger type. It only
            // rewrites the text, and the trailing comment below leaves the model update to the
            // binding.
            if (_syncInProgress || !IsLoaded || !(sender is TextBox))
                return;

            TextBox tb = sender as TextBox;
            FxReaderAntenna rdrAntenna = tb.DataContext as FxReaderAntenna;

            if (rdrAntenna == null)
                return;

            Int32 duration = 400;
            // Text that fails to parse, such as an empty box or a number beyond Int32, is treated
            // as 65535. Under N_Seconds it is then clipped and written back as "65"; under the
            // other types the text is left as typed.
            if (!Int32.TryParse(tb.Text, out duration))
            { duration = 65535; }

            switch (rdrAntenna.StopTriggerType)
            {
                case ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_TRIGGER_TYPE_N_MILLISECS:
                    if (duration > 65535)
                    {
                        duration = 65535;
                        tb.Text = duration.ToString();
                    }
                    break;

                case ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_TRIGGER_TYPE_N_SECS:
                    // Seconds are capped at 65 and the other three types at 65535, with no
                    // minimum. For example, "70" under N_Seconds becomes "65", and "70000" under
                    // N_Millisecs becomes "65535".
                    if (duration > 65)
                    {
                        duration = 65;
                        tb.Text = duration.ToString();
                    }
                    break;

                case ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_TRIGGER_TYPE_N_ATTEMPTS:
                    if (duration > 65535)
                    {
                        duration = 65535;
                        tb.Text = duration.ToString();
                    }
                    break;

                case ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_TRIGGER_TYPE_N_MS_RANDOMIZE:
                    if (duration > 65535)
                    {
                        duration = 65535;
                        tb.Text = duration.ToString();
                    }
                    break;

                default:
                    break;
            }

            // Do not do anything here as the data binding
            // will do the right thing
        }

        private void DecimalOnlyTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks the typed text handled, so it never reaches the box, whenever it contains any
            // character other than a digit or a dot.
            Regex regex = new Regex("[^0-9.]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void NumberOnlyTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same filter without the dot, so only digits get through.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
         
        private void SyncButton_Click(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded || !(sender is Button))
                return;

            Button btn = sender as Button;

            // The flag stays set for the whole copy, so the stop trigger and duration handlers
            // ignore the UI changes that the copy causes.
            _syncInProgress = true;

            FxReaderAntenna rdrAntenna = btn.DataContext as FxReaderAntenna;

            if (rdrAntenna != null)
            {
                IReader reader = rdrAntenna.Reader;

                // Set all other antenna controls to have the same settings
                for (int i = 0; i < reader.FxReaderAntennas.Length; i++)
                {
                    // Every antenna other than the button's own row receives seven settings from
                    // it. Antennas are matched by Index, not by their position in the array.
                    FxReaderAntenna antenna = reader.FxReaderAntennas[i];

                    if (antenna.Index != rdrAntenna.Index) // skip over the source antenna
                    {
                        // Each antenna is copied inside its own try, so a failure shows a warning
                        // and the loop continues with the next antenna. Settings assigned before
                        // the failing one stay changed.
                        try
                        {
                            antenna.Enabled = rdrAntenna.Enabled;
                            antenna.TransmitPowerIndex = rdrAntenna.TransmitPowerIndex;
                            antenna.RfModeTableIndex = rdrAntenna.RfModeTableIndex;
                            antenna.Tari = rdrAntenna.Tari;
                            antenna.StopTriggerActive = rdrAntenna.StopTriggerActive;
                            antenna.StopTriggerType = rdrAntenna.StopTriggerType;
                            antenna.StopConditionValue = rdrAntenna.StopConditionValue;
                        }
                        catch (Exception antSyncException)
                        {
                            MessageBoxEx.Show("There was a problem synchronizing antenna settings. " + antSyncException.Message,
                                "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Warning);
                        }
                    }
                }
                reader.RefreshAntennas(); // this invalidates the content of the pop up and shows the indexes
                // The list is rebound to fxReader's antennas and refreshed only after every copy,
                // so the rows redraw with all the new values.
                antennaListView.ItemsSource = fxReader.FxReaderAntennas;
                antennaListView.Items.Refresh();
            }

            _syncInProgress = false;
        }
        #endregion //Custom Control Event-handling

        //----------------------------------------------------------------------
        #region General Event-handling

        private void HelpWithAntennaSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // The read-only box has no visible border or background, so the dialog shows only the
            // help text.
            RichTextBox rt = new RichTextBox
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                IsReadOnly = true,
                Focusable = true,
            }; // end richtextbox
            // The help text is an RTF resource embedded in the entry assembly. Selecting all and
            // then loading into the selection replaces the box's empty document with it.
            Stream resource = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.AntennaHelp.rtf");
            rt.SelectAll();
            rt.Selection.Load(resource, DataFormats.Rtf);

            HelpDialog.Show(rt, "Help with Antenna Port Settings", false);
        }
        #endregion //General Event Handlers

        /// <summary>
        /// Provides smooth scrolling of the combobox content
        /// </summary>
        private void PART_Border_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            MouseWheelEventArgs e2 = e;
            // Handling the event stops the default scroll. One notch of a standard wheel, with a
            // Delta of 120, moves the drop-down by 120 / 40 = 3 units, upward for a positive
            // Delta.
            e.Handled = true;
            var border = sender as Border;
            if (border == null) return;

            // The scroll viewer is found by name inside the border's visual tree. If it is
            // missing, the wheel event is still consumed and nothing scrolls.
            var scrollViewer = Utilities.FindChild<ScrollViewer>(border, "DropDownScrollViewer");
            if (scrollViewer == null) return;

            double wheelDirection = e2.Delta / 40.0; 
            double offset = scrollViewer.VerticalOffset;
            scrollViewer.ScrollToVerticalOffset(offset - wheelDirection);           
        }

        /// <summary>
        /// Associates a LocationChanged event to the window and calls a closure that ensures the
        /// popup menue stays attached to the combobox no matter where on the screen the parent window
        /// moves.
        /// </summary>
        private void PART_Popup_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            var popup = sender as Popup;
            if (popup == null || popup.PlacementTarget == null) 
                return;

            Window wnd = Window.GetWindow(popup.PlacementTarget);
            
            // A handler is added to the window whenever a popup loads, and it runs on every move
            // of that window.
            if (wnd != null)  
                wnd.LocationChanged += (s, args) =>
               {
                   // Changing HorizontalOffset by one and straight back makes the popup reposition
                   // against its PlacementTarget, so it follows the combo box when the window
                   // moves.
                   double offset = popup.HorizontalOffset;
                   popup.HorizontalOffset = offset + 1.0;
                   popup.HorizontalOffset = offset;
               };
        }

        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // For handheld readers every text change is overwritten with "Antenna 1", so the box
            // cannot keep any other name.
            if (Globals.SelectedReader.ReaderType == READERTYPE.HANDHELD)
            {
                ((TextBox)sender).Text = ("Antenna 1");
                e.Handled = true;
            }
        }
    }
}
