/*
 * Shows and edits the per-antenna advanced settings of the reader held in Globals.SelectedReader:
 * singulation options, cable loss and cable length, and an RSSI filter range. Load, visibility and
 * data-context handlers bind advancedSettingsListView to the reader's FxReaderAdvancedAntennas,
 * and the control subscribes to Globals.ConnectedReaders so it can refresh that list when a reader
 * exception arrives. Cable values are fetched lazily when a box gains focus and written back on
 * Enter, on lost focus while hidden, or when the control is hidden. Each read or write logs into
 * the reader first, then runs on a foreground STA thread behind a modal MessagePanel. The static
 * isAutoSaveInProgress flag keeps those writes from overlapping.
 */
using rfid.api;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Configuration.ViewModel;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Controls;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Reflection;
namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for AdvancedSettingsUserControl.xaml
    /// </summary>
    public partial class AdvancedSettingsUserControl : UserControl, IObserver<PropertyChangedEventArgs>
    {
        /// <summary>
        /// Last read state of EditAdvanceCkb; any value other than true, including null, leaves the
        /// settings grids dimmed.
        /// </summary>
        private bool? isChecked;
        /// <summary>
        /// Reader whose antennas are listed; several handlers reassign it from
        /// Globals.SelectedReader before use.
        /// </summary>
        public IReader fxReader = null;
        /// <summary>
        /// Subscription handle from Globals.ConnectedReaders, created in UserControl_Loaded and
        /// disposed in UserControl_Unloaded.
        /// </summary>
        private IDisposable _unsubscriber;
        /// <summary>
        /// Static, so it is shared by every instance of the control; it blocks auto-save from
        /// CableCompensationChanged and CableCompensationTextBox_LostFocus while a write is already
        /// running.
        /// </summary>
        private static bool isAutoSaveInProgress = false;
        /// <summary>
        /// Last vertical offset applied to the labels scroll viewer, reused when a scroll event
        /// comes from a nested scroll viewer.
        /// </summary>
        double _verticalOffset = 0;

        public AdvancedSettingsUserControl()
        {
            this.InitializeComponent();

            try
            {
                // Grid transparency behaviors based on isChecked check box.
                isChecked = EditAdvanceCkb.IsChecked;
                // Half opacity marks the labels and data grids as read-only until the edit check
                // box is ticked; EditAdvanceCkb_Click restores full opacity.
                if (isChecked != true)
                 {
                    advancedSettingsLabelsScrollViewer.Opacity = 0.5;
                    advancedSettingsDataScrollViewer.Opacity = 0.5;
                }
            }
            catch 
            {
                
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // With no selected reader the list keeps whatever source it already had.
                if (Globals.SelectedReader != null)
                {
                    fxReader = Globals.SelectedReader;
                    // Items.Refresh re-reads the same collection, so property changes on antennas
                    // that do not raise notifications still show up.
                    advancedSettingsListView.ItemsSource = fxReader.FxReaderAdvancedAntennas;                    
                    advancedSettingsListView.Items.Refresh();
                }
            }
            catch (Exception) { }            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed on every Loaded event; the handler copies the slider's displayed lower
            // and upper labels onto the selected reader.
            slider2.RangeSliderValueChanged += Slider2_RangeSliderValueChanged;

            // A known but disconnected reader disables the whole panel and returns early, so no
            // subscription is made and the auto-save flag is not reset.
            if (Globals.SelectedReader != null && !(Globals.SelectedReader.IsConnected))
            {
                AdvancedConfigurationPanel.IsEnabled = false;
                return;
            }
            if (Globals.SelectedReader != null)
                fxReader = Globals.SelectedReader;
            // Clears any flag left set by an earlier write so auto-save can run again for this
            // load.
            isAutoSaveInProgress = false;
            try
            {
                // Subscribes this control as an observer; OnNext then receives reader property
                // notifications until UserControl_Unloaded disposes the handle.
                _unsubscriber = Globals.ConnectedReaders.Subscribe(this);

                // Readers with at most 8 antennas get the "Name" header; more antennas, or no
                // reader or config, get the two-line "Antenna Sequence" header.
                if (fxReader != null && fxReader.Config != null && fxReader.Config.AvailableAntennas.Length <= 8)
                {
                    this.NameLabelText.Text = "Name";
                }                
                else
                {
                    this.NameLabelText.Text = "Antenna\nSequence";
                }

                // Readers flagged isAARDevice hide the cable compensation label column.
                if (fxReader.isAARDevice)
                {
                    CCLabelGrid.Visibility = Visibility.Hidden;
                }
                else
                {
                    CCLabelGrid.Visibility = Visibility.Visible;
                }

                DataContext = ConfigurationViewModel.Instance;
                if (Globals.SelectedReader != null)
                {
                    // Control validations are switched on only for FX and HH reader types and off
                    // for any other type.
                    chkIsControlValidations.IsChecked = Globals.SelectedReader.ReaderType == READERTYPE.FX  || Globals.SelectedReader.ReaderType == READERTYPE.HH;

                    //to display saved value.
                    slider2.UpperValue = Globals.SelectedReader.RssiUperValue;
                    // Restores the RSSI range, the filter check box and panel from values saved on
                    // the reader rather than from the slider's defaults.
                    slider2.LowerValue = Globals.SelectedReader.RssiLowerValue;
                    RssiFilterPanel.IsEnabled = Globals.SelectedReader.FilterRssi;
                    RssiRangeCB.IsChecked = Globals.SelectedReader.FilterRssi;

                    if (Globals.SelectedReader.ReaderType == READERTYPE.HH)
                        ((HHReader)Globals.SelectedReader).ClearUnreadReaderResponses();

                    fxReader = Globals.SelectedReader;
                    // The view model's MaxTagIdLength is read from the reader's tag storage
                    // settings each time the control loads.
                    ConfigurationViewModel.Instance.MaxTagIdLength = (int)Globals.SelectedReader.Config.GetTagStorageSettings().MaxTagIDLength;

                    foreach (FxReaderAdvancedAntenna fxReaderAdvancedAntenna in fxReader.FxReaderAdvancedAntennas)
                    {
                        // Antenna IDs start at 1 while the current-value arrays start at 0, so
                        // antenna ID 3 reads element 2 of CurrentCableLossValues and
                        // CurrentCableLengthValues.
                        fxReaderAdvancedAntenna.CableLoss = fxReader.CurrentCableLossValues[fxReaderAdvancedAntenna.ID - 1];
                        fxReaderAdvancedAntenna.CableLength = fxReader.CurrentCableLengthValues[fxReaderAdvancedAntenna.ID - 1];
                    }
                    advancedSettingsListView.ItemsSource = fxReader.FxReaderAdvancedAntennas;
                    advancedSettingsListView.Items.Refresh();
                    // The antennas now match the reader's current values, so the changed flag is
                    // cleared before any edit.
                    fxReader.CableCompensationValueChanged = false;
                }
            }
            catch (Exception) { }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Guards against Unloaded arriving without a prior subscription, for example after the
            // disconnected early return in Loaded.
            if (_unsubscriber != null)
                _unsubscriber.Dispose();
            _unsubscriber = null;
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // On becoming visible, editing is blocked while an inventory runs or the selected
                // reader is mid-update.
                if ((bool)e.NewValue == true)
                {
                    if ((Globals.IsInventoryRunning || (Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress)))
                        AdvancedConfigurationPanel.IsEnabled = false;
                    else
                        AdvancedConfigurationPanel.IsEnabled = true;
                }
                else
                {
                    // Hiding the control auto-saves any cable loss or length that differs from the
                    // reader's current values.
                    CableCompensationChanged(fxReader);
                }

                // For HH readers the panel is re-enabled regardless of the check above, and
                // EditAdvanceCkb_Click is replayed to reapply opacity and rebind the list.
                if (fxReader != null && fxReader.ReaderType == READERTYPE.HH)
                {
                    ((HHReader)Globals.SelectedReader).ClearUnreadReaderResponses();
                    AdvancedConfigurationPanel.IsEnabled = true;
                    EditAdvanceCkb_Click(null, null);
                }
                else
                {
                    advancedSettingsListView.ItemsSource = fxReader.FxReaderAdvancedAntennas;
                    advancedSettingsListView.Items.Refresh();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Compares every antenna's cable loss and length with the reader's current arrays and
        /// writes all antennas when any differ. It returns true only when a difference was found
        /// and the write succeeded; no difference, an auto-save already running or a null reader
        /// all give false.
        /// </summary>
        private bool CableCompensationChanged(IReader fxReader)
        {
            bool isChanged = false;
            bool result = false;
            if(!isAutoSaveInProgress)
            { 
                if (fxReader != null)
                {
                    foreach (FxReaderAdvancedAntenna fxReaderAdvancedAntenna in fxReader.FxReaderAdvancedAntennas)
                    {
                        if (fxReaderAdvancedAntenna.CableLoss != null)
                        {
                            try
                            {
                                // A difference in either value on any one antenna is enough; the
                                // loop stops at the first mismatch, since the write sends every
                                // antenna anyway.
                                if (!(fxReaderAdvancedAntenna.CableLoss == fxReader.CurrentCableLossValues[fxReaderAdvancedAntenna.ID - 1] && fxReaderAdvancedAntenna.CableLength == fxReader.CurrentCableLengthValues[fxReaderAdvancedAntenna.ID - 1]))                                    
                                {                                    
                                    isChanged = true;
                                    break;
                                }
                            }
                            catch
                            {

                            }
                        }
                        else
                            break;
                    }
                    if (isChanged)
                    {
                        // Set before the write so that focus and visibility changes raised while
                        // the login dialog or wait panel is open do not start a second write; this
                        // flag is static, so it covers every instance of the control, and it is
                        // cleared once the write has returned.
                        isAutoSaveInProgress = true;
                        // Marks the reader busy before the login dialog opens, so
                        // UserControl_IsVisibleChanged keeps the panel disabled meanwhile.
                        fxReader.UpdateInProgress = true;
                        result = SetCableLossCompensationAllAntennas(fxReader);                        
                        isAutoSaveInProgress = false;
                    }
                }
            }
            return isChanged && result;
        }

        private void HelpWithAdvancedSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // A read-only, transparent RichTextBox acts as a formatted text viewer inside the help
            // dialog.
            RichTextBox txb = new RichTextBox() { Background = Brushes.Transparent, BorderBrush = Brushes.Transparent, BorderThickness = new Thickness(0), IsReadOnly = true, Focusable = true };
            // The help text is an RTF file embedded in the entry assembly, looked up by its
            // manifest resource name.
            var resource = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.CableCompensationHelp.rtf");
            txb.SelectAll();                        
            // SelectAll followed by Selection.Load replaces the whole empty document with the RTF
            // content.
            txb.Selection.Load(resource, DataFormats.Rtf);
            HelpDialog.Show(txb, "Help with Advanced Settings", false, false);
        }

        private void EditAdvanceCkb_Click(object sender, RoutedEventArgs e)
        {
            isChecked = EditAdvanceCkb.IsChecked;
            // A null (indeterminate) check box state is treated like unchecked.
            if (isChecked != true)
            {
                advancedSettingsLabelsScrollViewer.Opacity = 0.5;
                advancedSettingsDataScrollViewer.Opacity = 0.5;
            }
            else
            {
                advancedSettingsLabelsScrollViewer.Opacity = 1;
                advancedSettingsDataScrollViewer.Opacity = 1;
            }
            try
            {
                if (Globals.SelectedReader != null)
                {
                    // Rebinding here also picks up a reader selected after the control loaded.
                    fxReader = Globals.SelectedReader;

                    advancedSettingsListView.ItemsSource = fxReader.FxReaderAdvancedAntennas;
                    advancedSettingsListView.Items.Refresh();
                }
            }
            catch (Exception) { }
        }

        private void NumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Cancels any typed or pasted composition that contains a non-digit, so only digits
            // reach the box.
            Regex regex = new Regex("[^0-9]");
            e.Handled = regex.IsMatch(e.Text);
        }
        private void DecimalTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            // Same filter as NumberTextBox_PreviewTextInput but the dot is also let through for
            // decimal values.
            Regex regex = new Regex("[^0-9.]");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void TextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox == null)
                return;
            int val = 0;
            // Text that does not parse leaves val at 0, so it is also raised to the minimum below.
            int.TryParse(txtBox.Text, out val);
            try
            {
                // Values under 12 are raised to 12 when focus leaves; for example, "5" becomes
                // "12" and empty text becomes "12".
                if (val < 12)
                {
                    val = 12;
                    txtBox.Text = val.ToString();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Event Handler for Synchronize Button
        /// </summary>
        private void SyncButton_Click(object sender, RoutedEventArgs e)
        {
            // The busy cursor is set before the checks so it is cleared at the end on every path.
            Mouse.OverrideCursor = Cursors.AppStarting;
            if(this.IsLoaded && sender is Button)
            { 
                // The clicked button's DataContext is the antenna row it sits in; that antenna is
                // the source copied to all the others.
                FxReaderAdvancedAntenna selectedFxReaderAntenna = (sender as Button).DataContext as FxReaderAdvancedAntenna;
                if (selectedFxReaderAntenna != null)
                {
                    foreach (FxReaderAdvancedAntenna fxReaderAdvancedAntenna in fxReader.FxReaderAdvancedAntennas)
                    {
                        // The source antenna itself is skipped; each other antenna is updated
                        // inside its own try, so one failure shows a message and the loop goes on.
                        if (fxReaderAdvancedAntenna.ID != selectedFxReaderAntenna.ID)
                        {
                            try
                            {
                                fxReaderAdvancedAntenna.SelectedSession = selectedFxReaderAntenna.SelectedSession;
                                // These checks run in sequence, so if more than one state flag is
                                // true on the source, the last matching one decides the target's
                                // InventoryState.
                                if (selectedFxReaderAntenna.IsStateA)
                                    fxReaderAdvancedAntenna.singulationControl.Action.InventoryState = INVENTORY_STATE.INVENTORY_STATE_A;
                                if (selectedFxReaderAntenna.IsStateB)
                                    fxReaderAdvancedAntenna.singulationControl.Action.InventoryState = INVENTORY_STATE.INVENTORY_STATE_B;
                                if (selectedFxReaderAntenna.IsStateAB)
                                    fxReaderAdvancedAntenna.singulationControl.Action.InventoryState = INVENTORY_STATE.INVENTORY_STATE_AB_FLIP;
                                if (selectedFxReaderAntenna.IsslFlagAsserted)
                                    fxReaderAdvancedAntenna.singulationControl.Action.SLFlag = SL_FLAG.SL_FLAG_ASSERTED;
                                if (selectedFxReaderAntenna.IsslFlagDeAsserted)
                                    fxReaderAdvancedAntenna.singulationControl.Action.SLFlag = SL_FLAG.SL_FLAG_DEASSERTED;
                                if (selectedFxReaderAntenna.IsslFlagAllAsserted)
                                    fxReaderAdvancedAntenna.singulationControl.Action.SLFlag = SL_FLAG.SL_FLAG_SELECT_ALL;

                                fxReaderAdvancedAntenna.singulationControl.Action.PerformStateAwareSingulationAction =
                                    selectedFxReaderAntenna.singulationControl.Action.PerformStateAwareSingulationAction;
                                // The booleans are copied too, so the bound radio buttons on each
                                // target row match the values just written to its singulation
                                // action.
                                fxReaderAdvancedAntenna.IsStateA = selectedFxReaderAntenna.IsStateA;
                                fxReaderAdvancedAntenna.IsStateB = selectedFxReaderAntenna.IsStateB;
                                fxReaderAdvancedAntenna.IsStateAB = selectedFxReaderAntenna.IsStateAB;
                                fxReaderAdvancedAntenna.IsslFlagAsserted = selectedFxReaderAntenna.IsslFlagAsserted;
                                fxReaderAdvancedAntenna.IsslFlagDeAsserted = selectedFxReaderAntenna.IsslFlagDeAsserted;
                                fxReaderAdvancedAntenna.IsslFlagDeAsserted = selectedFxReaderAntenna.IsslFlagDeAsserted;
                                fxReaderAdvancedAntenna.IsslFlagAllAsserted = selectedFxReaderAntenna.IsslFlagAllAsserted;
                                fxReaderAdvancedAntenna.TagPopulationEstimate = selectedFxReaderAntenna.TagPopulationEstimate;
                            }
                            catch(Exception ex)
                            {
                                MessageBoxEx.Show("There was a problem synchronizing advanced antenna settings. " + ex.Message, "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                            }
                        }
                    }

                    // Rebinding and refreshing shows the copied values, because the antenna
                    // objects were changed in place.
                    advancedSettingsListView.ItemsSource = fxReader.FxReaderAdvancedAntennas;
                    advancedSettingsListView.Items.Refresh();
                }
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Logs in, then reads cable compensation for every antenna on a worker thread while a
        /// modal wait panel blocks the UI. It returns true after a login and fetch attempt, and
        /// false on a failed or cancelled login or an exception outside the worker.
        /// </summary>
        private bool GetCableLossCompensation(IReader reader)
        {
            bool loggedIntoReader = false;
            bool result = false;
            try
            {                
                // Tries the stored credentials first; the dialog is shown only if that fails.
                loggedIntoReader = reader.Login();
                LoginDialogInfo loginInfo = new LoginDialogInfo();
                if (!loggedIntoReader)
                {
                    int i = 0;
                    // Up to 3 dialog attempts; Cancel leaves the loop at once, and the last
                    // argument is true from the second attempt on.
                    while (!loggedIntoReader && i < 3)
                    {
                        loginInfo = LoginDialog.Show(null, "Login", "admin", false, i > 0);
                        if(!loginInfo.LoginSelected)
                        {
                            break;
                        }
                        reader.UserName = loginInfo.UserName;
                        reader.Password = loginInfo.Password;
                        loggedIntoReader = reader.Login();
                        i++;
                    }
                }

                if (loggedIntoReader)
                {
                    MessagePanel msgPanel = new MessagePanel("Please wait while cable compensation values are updated.", "");
                    msgPanel.Owner = Application.Current.MainWindow;
                    msgPanel.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // result is set true before the fetch, so exceptions swallowed inside the
                    // worker still report success.
                    Thread thread = new Thread(() =>
                    {
                        result = true;
                        try
                        {
                            // ToList takes a snapshot so the loop does not run over the reader's
                            // collection while each GetCableLossCompensation call changes
                            // antennas.
                            var antennaList = reader.FxReaderAdvancedAntennas.ToList<FxReaderAdvancedAntenna>();
                            foreach (FxReaderAdvancedAntenna fxReaderAdvancedAntenna in antennaList)
                            {
                                fxReaderAdvancedAntenna.GetCableLossCompensation();
                            }
                            reader.CableCompensationValueChanged = false;
                        }
                        catch { }

                        // Closing must go through the UI dispatcher because the panel belongs to
                        // the UI thread; this ends the ShowDialog call below.
                        Globals.UIDispatcher.Invoke(new Action(() => msgPanel.Close()));
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    // A foreground thread keeps the process alive until the reader call returns,
                    // even if the window closes.
                    thread.IsBackground = false;
                    thread.Start();

                    // ShowDialog runs a nested message loop, so the UI thread stays responsive yet
                    // does not continue until the worker closes the panel.
                    msgPanel.ShowDialog();

                    // The rebind is queued after the dialog closes so the list shows the newly
                    // fetched values.
                    Globals.UIDispatcher.BeginInvoke(new Action(() =>
                    {                            
                        advancedSettingsListView.ItemsSource = reader.FxReaderAdvancedAntennas;
                        advancedSettingsListView.Items.Refresh();
                    }));
                }
                else
                {
                    // A cancelled dialog leaves LoginSelected false, so cancelling shows no error;
                    // only real failed logins do.
                    if (loginInfo.LoginSelected)
                    {
                        result = false;
                        MessageBoxEx.Show("Login to reader failed.", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                    }
                }
            }
            catch(Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Logs in like GetCableLossCompensation, then sends all antennas' cable values to the
        /// reader on a worker thread behind a modal panel. It returns the reader's
        /// SetCableLossCompensation result, or false on failed login or exception.
        /// </summary>
        private bool SetCableLossCompensationAllAntennas(IReader reader)
        {
            bool loggedIntoReader = false;
            bool result = false;
            try
            {
                loggedIntoReader = reader.Login();
                if (!loggedIntoReader)
                {
                    int i = 0;
                    while (!loggedIntoReader && i < 3)
                    {
                        LoginDialogInfo loginInfo = LoginDialog.Show(null, "Login", "admin", false, i > 0);
                        if (!loginInfo.LoginSelected)
                        {
                            break;
                        }
                        reader.UserName = loginInfo.UserName;
                        reader.Password = loginInfo.Password;
                        loggedIntoReader = reader.Login();
                        i++;
                    }
                }

                if (loggedIntoReader)
                {
                    MessagePanel msgPanel = new MessagePanel("Please wait while cable compensation settings are updated.", "");
                    msgPanel.Owner = Application.Current.MainWindow;
                    msgPanel.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    Thread thread = new Thread(() =>
                    {
                        // UpdateInProgress stays true for the whole write, so visibility changes
                        // during it keep the panel disabled.
                        reader.UpdateInProgress = true;
                        result = reader.SetCableLossCompensation();
                        Globals.UIDispatcher.Invoke(new Action(() => msgPanel.Close()));
                        // The flag is cleared only after the panel close has run, so it is still
                        // set when ShowDialog returns.
                        reader.UpdateInProgress = false;
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = false;
                    thread.Start();

                    msgPanel.ShowDialog();                    
                    
                    // Queued after the dialog closes; it reselects the reader and refreshes the
                    // list whether or not the control is on screen.
                    Globals.UIDispatcher.BeginInvoke(new Action(() =>
                    {
                        Globals.SelectedReader = reader;
                        if(this.IsVisible)
                        {                                                        
                            advancedSettingsListView.ItemsSource = reader.FxReaderAdvancedAntennas;
                            advancedSettingsListView.Items.Refresh();
                        }
                        else
                        {
                            // When hidden, the control finds its hosting tab and tab control so
                            // the refresh can be shown through a tab switch.
                            TabItem advancedConfig = Utilities.FindParent<TabItem>(this);
                            if(advancedConfig != null)
                            {
                                TabControl tc = advancedConfig.Parent as TabControl;
                                if (tc != null)
                                {
                                    advancedSettingsListView.ItemsSource = reader.FxReaderAdvancedAntennas;
                                    advancedSettingsListView.Items.Refresh();

                                    // Both tab indexes are saved first so the selection can be put
                                    // back after the switch below.
                                    int index = tc.SelectedIndex;
                                    IMainUI main = Window.GetWindow(this) as IMainUI;
                                    TabControl mainTab = main.GetMainTabControl();
                                    int mainIndex = mainTab.SelectedIndex;

                                    Globals.UIDispatcher.Invoke(new Action(() => {
                                        // Selects another fixed tab, forces a layout pass, then
                                        // restores the saved index, so the user ends on the same
                                        // tab; which control is switched depends on the main tab
                                        // index.
                                        if (mainIndex == 3)
                                        {
                                            tc.SelectedIndex = 8;
                                            tc.UpdateLayout();
                                            tc.SelectedIndex = index;
                                        }
                                        else
                                        {
                                            mainTab.SelectedIndex = 2;
                                            mainTab.UpdateLayout();
                                            mainTab.SelectedIndex = mainIndex;                                            
                                        }
                                    }));
                                }
                            }
                        }            
                    }));
                }
                else
                {
                    result = false;
                    // Clears the busy flag set by CableCompensationChanged, since no worker thread
                    // will run to clear it.
                    reader.UpdateInProgress = false;
                    MessageBoxEx.Show("Login to reader failed.", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                }
            }
            catch(Exception)
            {
                result = false;
            }
            return result;
        }

        private void CableCompensation_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                //NOTE - when txbox contents change by binding, focus does not change - this happens when multiple cable compensation values are retrieved we dont want to re-initialize every single one (not very time efficient)
                TextBox txbox = sender as TextBox;
                if (txbox == null)
                    return;
                FxReaderAdvancedAntenna currentAntenna = txbox.DataContext as FxReaderAdvancedAntenna;
                // Only antennas whose cable loss was never loaded trigger a read; already loaded
                // values are left as they are.
                if (currentAntenna.CableLoss == null)
                {
                    Mouse.OverrideCursor = Cursors.AppStarting;
                    bool result = false;
                    // The call is made through the UI dispatcher, and since this handler already
                    // runs on the UI thread it completes before result is read.
                    Globals.UIDispatcher.Invoke(new Action(() =>
                    {
                        result = GetCableLossCompensation(currentAntenna.fxReader);
                    }));
                    
                    if (!result)
                    {
                        // On failure focus goes to the first focusable ancestor, starting with the
                        // logical parent and then walking the visual tree, so the empty box does
                        // not keep focus.
                        DependencyObject parent = txbox.Parent;
                        while (parent != null)
                        {                            
                            UIElement p = parent as UIElement;

                            if (p != null && p.Focusable)
                            {
                                p.Focus();
                                break;
                            }
                            parent = VisualTreeHelper.GetParent(parent);
                        }
                    }
                    Mouse.OverrideCursor = null;
                }
            }
            catch(Exception) { }
        }

        private void CableLossTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                TextBox txbox = sender as TextBox;
                if (txbox == null)
                    return;
                FxReaderAdvancedAntenna currentAntenna = txbox.DataContext as FxReaderAdvancedAntenna;
                if (currentAntenna == null)
                    return;
                // Only Enter commits; other keys just edit the text.
                if (e.Key == Key.Return)
                {
                    bool isUpdated = false;
                    float newCableLossValue = 0;
                    float.TryParse(txbox.Text, out newCableLossValue);
                    // Unparsable text also yields 0, so both empty input and a zero value are
                    // ignored without writing.
                    if (newCableLossValue == 0)
                        return;
                    // An unchanged value skips the write entirely.
                    if (!(currentAntenna.CableLoss == newCableLossValue))
                    {
                        currentAntenna.CableLoss = newCableLossValue;
                        isUpdated = true;
                    }
                    if (fxReader != null && isUpdated)
                    {
                        Mouse.OverrideCursor = Cursors.AppStarting;
                        // Writes all antennas directly; on success the values are read back so the
                        // boxes show what the reader accepted.
                        bool result = SetCableLossCompensationAllAntennas(fxReader);
                        if (!result && isUpdated)
                        {
                            MessageBoxEx.Show("An error occurred while setting Cable Compensation values.  Please review the values and try again.", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                        }
                        if (result)
                            GetCableLossCompensation(fxReader);
                        Mouse.OverrideCursor = null;
                    }
                }
            }
            catch(Exception) { }
        }

        private void CableLengthTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                TextBox txbox = sender as TextBox;
                if (txbox == null)
                    return;
                FxReaderAdvancedAntenna currentAntenna = txbox.DataContext as FxReaderAdvancedAntenna;
                if (currentAntenna == null)
                    return;
                if (e.Key == Key.Return)
                {
                    bool isUpdated = false;
                    float newCableLengthValue = 0;
                    float.TryParse(txbox.Text, out newCableLengthValue);
                    // Same rules as the cable loss box: only Enter, and 0 or unparsable text is
                    // ignored.
                    if (newCableLengthValue == 0)
                        return;
                    if (!(currentAntenna.CableLength == newCableLengthValue))
                    {
                        currentAntenna.CableLength = newCableLengthValue;
                        isUpdated = true;
                    }
                    if (fxReader != null && isUpdated)
                    {
                        Mouse.OverrideCursor = Cursors.AppStarting;
                        // Goes through CableCompensationChanged, so the write also needs a
                        // detected difference and no auto-save in progress, otherwise the error
                        // message is shown.
                        bool result = CableCompensationChanged(fxReader);
                        if (!result && isUpdated)
                        {
                            MessageBoxEx.Show("An error occurred while setting Cable Compensation values.  Please review the values and try again.", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                        }
                        if (result)
                            GetCableLossCompensation(fxReader);
                        Mouse.OverrideCursor = null;
                    }
                }
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Called by Globals.ConnectedReaders for each reader property notification; only
        /// ObservablePropertyChangedEventArgs are handled and all others are ignored.
        /// </summary>
        public void OnNext(PropertyChangedEventArgs value)
        {
            ObservablePropertyChangedEventArgs eventArgs = value as ObservablePropertyChangedEventArgs;
            if (eventArgs == null)
                return;
            IReader sender = eventArgs.Sender as IReader;
            string PropertyName = eventArgs.PropertyName;
            switch (PropertyName)
            {
                case "READER_ENABLED":                    
                    break;
                case "STATUS_NOTIFY":
                    rfid.api.Events.StatusEventArgs statusArgs = eventArgs.EventArgs as rfid.api.Events.StatusEventArgs;
                    // Only reader exception status events refresh the list; every other status
                    // type and notification name leaves the view unchanged.
                    if (statusArgs.StatusEventData.StatusEventType == rfid.api.Events.STATUS_EVENT_TYPE.READER_EXCEPTION_EVENT)
                    {
                        if (fxReader != null)
                        {
                            advancedSettingsListView.ItemsSource = fxReader.FxReaderAdvancedAntennas;
                            advancedSettingsListView.Items.Refresh();
                        }
                    }
                    break;
                case "READ_NOTIFY":                    
                    break;
                case "ANTENNA_EVENT":
                default:
                    break;
            }
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        private void CableCompensationTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox != null)
            {
                // Focus lost because the control was hidden, for example on a tab switch, saves
                // any changed cable values instead of checking the text.
                if(!(this.IsVisible) && !isAutoSaveInProgress)
                {
                    CableCompensationChanged(this.fxReader);
                    return;
                }
                // A blank box is rolled back with Undo to its previous text instead of committing
                // an empty value.
                if(string.IsNullOrWhiteSpace(txtBox.Text))
                {
                    txtBox.Undo();
                }
            }
        }

        private void advancedSettingsDataScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer sv = sender as ScrollViewer;
            if (sv == null)
                return;

            // Scroll events bubble up from nested scroll viewers inside the list, so
            // OriginalSource tells whether the data viewer itself scrolled.
            ScrollViewer rightScrollViewer = e.OriginalSource as ScrollViewer;
            //Keep both list view vertical(Y-axis) solidarity.
            double verticalOffset = 0;
            // Only the data viewer's own scrolls move the labels; bubbled events reapply the last
            // stored offset so the two columns stay aligned.
            if (e != null && rightScrollViewer == sender)
                verticalOffset = e.VerticalOffset;
            else
                verticalOffset = _verticalOffset;

            advancedSettingsLabelsScrollViewer.ScrollToVerticalOffset(verticalOffset);
            _verticalOffset = verticalOffset;            
        }

        private void advancedSettingsLabelsScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the wheel as handled keeps the labels viewer still, so it moves only by
            // following the data viewer.
            e.Handled = true;
        }

        private void RssiRangeCB_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.SelectedReader != null)
            {
                IReader selectedReader = Globals.SelectedReader;
                // The check box's state becomes the reader's FilterRssi flag and enables or
                // disables the range panel with it.
                selectedReader.FilterRssi = bool.Parse(RssiRangeCB.IsChecked.ToString());
                RssiFilterPanel.IsEnabled = bool.Parse(RssiRangeCB.IsChecked.ToString());
            }
        }

        private void Slider2_RangeSliderValueChanged(object sender, EventArgs e)
        {
            if (Globals.SelectedReader != null)
            {
                // Values come from the labels next to the slider, converted to integers, rather
                // than from the slider properties themselves.
                Globals.SelectedReader.RssiLowerValue = Convert.ToInt32(txtRssiLowerValue.Content);
                Globals.SelectedReader.RssiUperValue = Convert.ToInt32(txtRssiUpperValue.Content);
            }
        }

    }

}
