/*
 * Edits the start, stop and report trigger settings of the globally selected RFID reader through a
 * WPF panel, moving values between the controls and the reader's triggerInfo object. When the
 * control loads, it shapes the panel for the reader type (handheld, RFD2X or other) and fills the
 * GPI port or handheld event lists. It then calls LoadTriggerInfo to copy triggerInfo into the
 * controls. SaveTriggerInfo copies the controls back when the control is hidden or a value box
 * loses focus; only for a handheld reader do these two methods also read from or write to the
 * device. Focus handlers on the value boxes check the matching option, so a typed value is saved
 * under the right trigger type.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;


namespace RFIDReaderTool.Configuration.View
{
    public partial class TriggerUserControl : System.Windows.Controls.UserControl, IObserver<PropertyChangedEventArgs>
    {
        /// <summary>
        /// Reader whose triggerInfo both LoadTriggerInfo and SaveTriggerInfo work on; it is taken
        /// from Globals.SelectedReader in the constructor and again on Loaded, and stays null if no
        /// reader was selected by then.
        /// </summary>
        public RFIDReaderTool.Common.Model.IReader fxReader;
        public TriggerUserControl()
        {
            InitializeComponent();
            // Any exception while reading the selected reader is swallowed, leaving the GPI
            // options as declared in XAML.
            try
            {
                if (RFIDReaderTool.Common.Globals.SelectedReader != null)
                {
                    fxReader = RFIDReaderTool.Common.Globals.SelectedReader;
                    // Handheld readers get no GPI start or stop option; every other reader type
                    // shows both.
                    if (fxReader.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.HH)
                    {
                        startTriggerGPI.Visibility = System.Windows.Visibility.Collapsed;
                        stopTriggerGPI.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        startTriggerGPI.Visibility = System.Windows.Visibility.Visible;
                        stopTriggerGPI.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            catch
            {
            }
        }
        private void LoadTriggerInfo()
        {
            // Only a handheld reader is queried for fresh settings here; for other readers the
            // cached triggerInfo is shown as it is, so their settings reach the controls only
            // through earlier saves or other code.
            if (fxReader.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.HH)
            {
                fxReader.triggerInfo = fxReader.GetTriggerInfo();
            }
            // Each option is checked when its type matches the stored trigger type, so at most one
            // start option and one stop option ends up checked from this data.
            startTriggerImmediate.IsChecked = (fxReader.triggerInfo.StartTrigger.Type == rfid.api.START_TRIGGER_TYPE.IMMEDIATE);
            startTriggerGPI.IsChecked = (fxReader.triggerInfo.StartTrigger.Type == rfid.api.START_TRIGGER_TYPE.GPI);
            if (startTriggerGPI.IsChecked == true)
            {
                // Port combo items are numbered from 1 (see UserControl_Loaded), so a stored port
                // number maps to index number minus one: port 2 selects index 1.
                startTriggerGpiPort.SelectedIndex = fxReader.triggerInfo.StartTrigger.GPI.PortNumber - 1;
                startTriggerGpiState.GPIOValue = fxReader.triggerInfo.StartTrigger.GPI.GPIEvent;
            }
            startHHtrigger.IsChecked = (fxReader.triggerInfo.StartTrigger.Type == rfid.api.START_TRIGGER_TYPE.HANDHELD);
            if (startHHtrigger.IsChecked == true)
            {
                // The handheld combos hold "Trigger Pressed" at index 0 and "Trigger Released" at
                // index 1, so PRESSED maps to 0 and any other event to 1.
                startHHTriggerComb.SelectedIndex = (fxReader.triggerInfo.StartTrigger.Handheld.HandheldEvent == rfid.api.HANDHELD_TRIGGER_EVENT_TYPE.PRESSED ? 0 : 1);
            }
            periodicTriggerDuration.IsChecked = (fxReader.triggerInfo.StartTrigger.Type == rfid.api.START_TRIGGER_TYPE.PERIODIC);
            if (periodicTriggerDuration.IsChecked == true)
                periodicTriggerDurationN.Text = fxReader.triggerInfo.StartTrigger.Periodic.Period.ToString();
            stopTriggerImmediate.IsChecked = (fxReader.triggerInfo.StopTrigger.Type == rfid.api.STOP_TRIGGER_TYPE.IMMEDIATE);
            stopTriggerTagObservation.IsChecked = (fxReader.triggerInfo.StopTrigger.Type == rfid.api.STOP_TRIGGER_TYPE.TAGEVENT);
            if (stopTriggerTagObservation.IsChecked == true)
                stopTriggerTagObservationN.Text = fxReader.triggerInfo.StopTrigger.TagObservation.N.ToString();
            stopTriggerNumAttempts.IsChecked = (fxReader.triggerInfo.StopTrigger.Type == rfid.api.STOP_TRIGGER_TYPE.NUMATTEMPTS);
            if (stopTriggerNumAttempts.IsChecked == true)
                stopTriggerNumAttemptsN.Text = fxReader.triggerInfo.StopTrigger.NumAttempts.N.ToString();
            stopTriggerDuration.IsChecked = (fxReader.triggerInfo.StopTrigger.Type == rfid.api.STOP_TRIGGER_TYPE.DURATION);
            if (stopTriggerDuration.IsChecked == true)
                stopTriggerDurationN.Text = fxReader.triggerInfo.StopTrigger.Duration.ToString();
            stopTriggerGPI.IsChecked = (fxReader.triggerInfo.StopTrigger.Type == rfid.api.STOP_TRIGGER_TYPE.GPI);
            if (stopTriggerGPI.IsChecked == true)
            {
                stopTriggerGpiPort.SelectedIndex = fxReader.triggerInfo.StopTrigger.GPI.PortNumber - 1;
                stopTriggerGpiState.GPIOValue = fxReader.triggerInfo.StopTrigger.GPI.GPIEvent;
            }
            stopHHtrigger.IsChecked = (fxReader.triggerInfo.StopTrigger.Type == rfid.api.STOP_TRIGGER_TYPE.HANDHELD);
            if (stopHHtrigger.IsChecked == true)
            {
                stopHHTriggerComb.SelectedIndex = (fxReader.triggerInfo.StopTrigger.Handheld.HandheldEvent == rfid.api.HANDHELD_TRIGGER_EVENT_TYPE.PRESSED ? 0 : 1);
            }
            // The report fields are filled on every load, whatever trigger types are chosen.
            reportTriggerTags.Text = fxReader.triggerInfo.TagReportTrigger.ToString();
            reportTriggerSec.Text = fxReader.triggerInfo.ReportTriggers.Period.ToString();
            autonomousMode.IsChecked = fxReader.triggerInfo.EnableTagEventReport;
            if (fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent == rfid.api.TAG_EVENT_REPORT_TRIGGER.NEW_TAG_EVENT)
            {
                autonomousModeEventType.SelectedIndex = 0;
                autonomousModeEventValue.Text = "";
            }
            // If ReportNewTagEvent matches none of the three values below, the event combo and
            // value box keep whatever they showed before.
            if (fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent == rfid.api.TAG_EVENT_REPORT_TRIGGER.NEW_AND_GONE_TAG_EVENT)
            {
                autonomousModeEventType.SelectedIndex = 1;
                autonomousModeEventValue.Text = "";
            }
            if (fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent == rfid.api.TAG_EVENT_REPORT_TRIGGER.NEW_AND_OR_GONE_TAG_EVENT_WITH_TIMEOUT_TIMEOUT_EVENT_MEETS_THRSHOLD)
            {
                // Setting SelectedIndex raises autonomousModeEventType_SelectionChanged
                // synchronously once the control is loaded, and that handler writes "0" into the
                // value box; the timeout must be written after it, or the stored value would be
                // lost.
                autonomousModeEventType.SelectedIndex = 2;
                autonomousModeEventValue.Text = fxReader.triggerInfo.TagEventReportInfo.NewTagEventModeratedTimeoutMilliseconds.ToString();
            }

        }
        private void SaveTriggerInfo()
        {
            // The checks run in a fixed order and each one overwrites Type, so if more than one
            // option were checked, the block that comes later wins. For example, periodic is
            // tested after GPI and handheld for the start trigger.
            if (startTriggerImmediate.IsChecked.Value)
            {
                fxReader.triggerInfo.StartTrigger.Type = rfid.api.START_TRIGGER_TYPE.IMMEDIATE;
            }
            if (startTriggerGPI.IsChecked.Value)
            {
                fxReader.triggerInfo.StartTrigger.Type = rfid.api.START_TRIGGER_TYPE.GPI;
                // The port number is read back from the text of the selected combo item, so an
                // item showing "3" stores port 3.
                fxReader.triggerInfo.StartTrigger.GPI.PortNumber = int.Parse(((System.Windows.Controls.ComboBoxItem)(startTriggerGpiPort.SelectedValue)).Content.ToString());
                fxReader.triggerInfo.StartTrigger.GPI.GPIEvent = startTriggerGpiState.GPIOValue;
            }
            if (startHHtrigger.IsChecked.Value)
            {
                fxReader.triggerInfo.StartTrigger.Type = rfid.api.START_TRIGGER_TYPE.HANDHELD;
                fxReader.triggerInfo.StartTrigger.Handheld.HandheldEvent = (startHHTriggerComb.SelectedIndex == 0 ? rfid.api.HANDHELD_TRIGGER_EVENT_TYPE.PRESSED : rfid.api.HANDHELD_TRIGGER_EVENT_TYPE.RELEASED);
            }
            if (stopTriggerImmediate.IsChecked.Value)
            {
                fxReader.triggerInfo.StopTrigger.Type = rfid.api.STOP_TRIGGER_TYPE.IMMEDIATE;
            }
            if (stopTriggerTagObservation.IsChecked.Value)
            {
                fxReader.triggerInfo.StopTrigger.Type = rfid.api.STOP_TRIGGER_TYPE.TAGEVENT;
                // TryParse leaves N unchanged when the text is empty, not a number, or outside 0
                // to 65535; for example, "70000" keeps the previous count, while the Type is still
                // changed.
                ushort n = 0;
                if (ushort.TryParse(stopTriggerTagObservationN.Text, out n))
                    fxReader.triggerInfo.StopTrigger.TagObservation.N = n;
            }
            if (stopTriggerNumAttempts.IsChecked.Value)
            {
                fxReader.triggerInfo.StopTrigger.Type = rfid.api.STOP_TRIGGER_TYPE.NUMATTEMPTS;
                ushort n = 0;
                if (ushort.TryParse(stopTriggerNumAttemptsN.Text, out n))
                    fxReader.triggerInfo.StopTrigger.NumAttempts.N = n;
            }
            if (periodicTriggerDuration.IsChecked.Value)
            {
                fxReader.triggerInfo.StartTrigger.Type = rfid.api.START_TRIGGER_TYPE.PERIODIC;
                uint p = 0;
                // Period and duration accept 0 to 4294967295; text that does not parse keeps the
                // previous value.
                if (uint.TryParse(periodicTriggerDurationN.Text, out p))
                    fxReader.triggerInfo.StartTrigger.Periodic.Period = p;
            }
            if (stopTriggerDuration.IsChecked.Value)
            {
                fxReader.triggerInfo.StopTrigger.Type = rfid.api.STOP_TRIGGER_TYPE.DURATION;
                uint p = 0;
                if (uint.TryParse(stopTriggerDurationN.Text, out p))
                    fxReader.triggerInfo.StopTrigger.Duration = p;
            }
            if (stopTriggerGPI.IsChecked.Value)
            {
                fxReader.triggerInfo.StopTrigger.Type = rfid.api.STOP_TRIGGER_TYPE.GPI;
                fxReader.triggerInfo.StopTrigger.GPI.PortNumber = int.Parse(((System.Windows.Controls.ComboBoxItem)(stopTriggerGpiPort.SelectedValue)).Content.ToString());
                fxReader.triggerInfo.StopTrigger.GPI.GPIEvent = stopTriggerGpiState.GPIOValue;
            }
            if (stopHHtrigger.IsChecked.Value)
            {
                fxReader.triggerInfo.StopTrigger.Type = rfid.api.STOP_TRIGGER_TYPE.HANDHELD;
                fxReader.triggerInfo.StopTrigger.Handheld.HandheldEvent = (stopHHTriggerComb.SelectedIndex == 0 ? rfid.api.HANDHELD_TRIGGER_EVENT_TYPE.PRESSED : rfid.api.HANDHELD_TRIGGER_EVENT_TYPE.RELEASED);
                // A stop on the handheld event always gets a fixed timeout of 10000, whatever was
                // stored before.
                fxReader.triggerInfo.StopTrigger.Handheld.Timeout = 10000;
            }
            // Blank report fields are skipped, so clearing a box leaves the stored report value
            // unchanged rather than setting it to zero.
            if (!string.IsNullOrWhiteSpace(reportTriggerTags.Text))
            {
                uint n = 0;
                if (uint.TryParse(reportTriggerTags.Text, out n))
                    fxReader.triggerInfo.TagReportTrigger = n;
            }
            if (!string.IsNullOrWhiteSpace(reportTriggerSec.Text))
            {
                uint n = 0;
                if (uint.TryParse(reportTriggerSec.Text, out n))
                    fxReader.triggerInfo.ReportTriggers.Period = n;
            }
            fxReader.triggerInfo.EnableTagEventReport = autonomousMode.IsChecked.Value;
            // Only index 2 carries a timeout value; choosing index 0 or 1 leaves
            // NewTagEventModeratedTimeoutMilliseconds as it was.
            if (autonomousModeEventType.SelectedIndex == 0)
            {
                fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent = rfid.api.TAG_EVENT_REPORT_TRIGGER.NEW_TAG_EVENT;
            }
            if (autonomousModeEventType.SelectedIndex == 1)
            {
                fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent = rfid.api.TAG_EVENT_REPORT_TRIGGER.NEW_AND_GONE_TAG_EVENT;
            }
            if (autonomousModeEventType.SelectedIndex == 2)
            {
                fxReader.triggerInfo.TagEventReportInfo.ReportNewTagEvent = rfid.api.TAG_EVENT_REPORT_TRIGGER.NEW_AND_OR_GONE_TAG_EVENT_WITH_TIMEOUT_TIMEOUT_EVENT_MEETS_THRSHOLD;
                ushort n = 0;
                if (ushort.TryParse(autonomousModeEventValue.Text, out n))
                    fxReader.triggerInfo.TagEventReportInfo.NewTagEventModeratedTimeoutMilliseconds = n;
            }
            // Only handheld readers get the edited settings pushed to the device here; for other
            // reader types only the in-memory triggerInfo changes.
            if (fxReader.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.HH)
            {
                fxReader.SetTriggerInfo(fxReader.triggerInfo);
            }
        }
        /// <summary>
        /// The IObserver&lt;PropertyChangedEventArgs&gt; members have empty bodies, so
        /// notifications sent to this control change nothing.
        /// </summary>
        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        public void OnNext(PropertyChangedEventArgs value)
        {
        }
        /// <summary>
        /// Prepares the panel each time the control loads: it returns early without a reader,
        /// disables the panel for a disconnected reader, and otherwise sets visibility per reader
        /// type, rebuilds the selection lists and loads the stored settings.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (RFIDReaderTool.Common.Globals.SelectedReader == null)
                {
                    return;
                }
                if (!RFIDReaderTool.Common.Globals.SelectedReader.IsConnected)
                {
                    TriggersPanel.IsEnabled = false;
                    return;
                }
                fxReader = RFIDReaderTool.Common.Globals.SelectedReader;
                // These lines first reset every reader-dependent element to its default; the
                // branches below then override only what differs for each reader type.
                lblReportTagData.Visibility = System.Windows.Visibility.Visible;
                lblotherTriggerSettings.Visibility = System.Windows.Visibility.Visible;
                chkIsControlValidation.IsChecked = false;
                startTriggerGPI.Visibility = System.Windows.Visibility.Visible;
                stopTriggerGPI.Visibility = System.Windows.Visibility.Visible;
                ReportAfterEachTag.Visibility = System.Windows.Visibility.Visible;
                periodicTriggerDuration.Visibility = System.Windows.Visibility.Visible;
                // Handheld readers hide GPI and per-tag reporting, show the handheld and periodic
                // options, and have unread reader responses cleared before LoadTriggerInfo queries
                // the device.
                if (fxReader.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.HH)
                {
                    lblReportTagData.Visibility = System.Windows.Visibility.Collapsed;
                    lblotherTriggerSettings.Visibility = System.Windows.Visibility.Collapsed;
                    chkIsControlValidation.IsChecked = true;
                    startTriggerGPI.Visibility = System.Windows.Visibility.Collapsed;
                    stopTriggerGPI.Visibility = System.Windows.Visibility.Collapsed;
                    ReportAfterEachTag.Visibility = System.Windows.Visibility.Collapsed;
                    lblstartReading.Text = " - Pressing of Start button and handheld button.";
                    lblStopReading.Text = " - Pressing Stop button and handheld button.";
                    periodicTriggerDuration.Visibility = System.Windows.Visibility.Visible;
                    stopHHtrigger.Visibility = System.Windows.Visibility.Visible;
                    startHHtrigger.Visibility = System.Windows.Visibility.Visible;
                    TriggerHelp.Visibility = System.Windows.Visibility.Visible;
                    ((HHReader)(RFIDReaderTool.Common.Globals.SelectedReader)).ClearUnreadReaderResponses();
                }
                else if (fxReader.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.RFD2X)
                {
                    chkIsControlValidation.IsChecked = true;
                    lblReportTagData.Visibility = System.Windows.Visibility.Visible;
                    lblotherTriggerSettings.Visibility = System.Windows.Visibility.Visible;
                    startTriggerGPI.Visibility = System.Windows.Visibility.Visible;
                    stopTriggerGPI.Visibility = System.Windows.Visibility.Visible;
                    ReportAfterEachTag.Visibility = System.Windows.Visibility.Visible;
                    periodicTriggerDuration.Visibility = System.Windows.Visibility.Collapsed;
                    stopHHtrigger.Visibility = System.Windows.Visibility.Collapsed;
                    startHHtrigger.Visibility = System.Windows.Visibility.Collapsed;
                    TriggerHelp.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    lblReportTagData.Visibility = System.Windows.Visibility.Visible;
                    lblotherTriggerSettings.Visibility = System.Windows.Visibility.Visible;
                    startTriggerGPI.Visibility = System.Windows.Visibility.Visible;
                    stopTriggerGPI.Visibility = System.Windows.Visibility.Visible;
                    ReportAfterEachTag.Visibility = System.Windows.Visibility.Visible;
                    periodicTriggerDuration.Visibility = System.Windows.Visibility.Collapsed;
                    stopHHtrigger.Visibility = System.Windows.Visibility.Collapsed;
                    startHHtrigger.Visibility = System.Windows.Visibility.Collapsed;
                    TriggerHelp.Visibility = System.Windows.Visibility.Visible;
                }
                // An address beginning with "COM" in any letter case (for example "com3") moves
                // ReportAfterEachTag up by 22 units; any other address gets a small top margin.
                if (RFIDReaderTool.Common.Globals.SelectedReader.IP.ToUpper().StartsWith("COM"))
                {
                    ReportAfterEachTag.Margin = new Thickness(0, -22, 0, 0);
                }
                else
                {
                    ReportAfterEachTag.Margin = new Thickness(0, 2, 0, 0);
                }
                // Value boxes and lists are emptied before being filled, so repeated Loaded events
                // do not duplicate combo items or show values from an earlier reader.
                stopTriggerTagObservationN.Text = "";
                stopTriggerNumAttemptsN.Text = "";
                stopTriggerDurationN.Text = "";
                periodicTriggerDurationN.Text = "";
                startTriggerGpiPort.Items.Clear();
                stopTriggerGpiPort.Items.Clear();
                stopHHTriggerComb.Items.Clear();
                startHHTriggerComb.Items.Clear();
                if (RFIDReaderTool.Common.Globals.SelectedReader.ReaderType != RFIDReaderTool.Common.Model.READERTYPE.HH)
                {
                    // One port item, numbered 1 to the length of the reader's GPI array, is added
                    // to each list; with four GPIs the lists hold "1" to "4", and with none they
                    // stay empty and nothing is selected.
                    for (ushort i = 1; i <= RFIDReaderTool.Common.Globals.SelectedReader.Config.GPI.Length; i++)
                    {
                        ComboBoxItem startComboBoxItem = new ComboBoxItem();
                        startComboBoxItem.Content = i.ToString();
                        startTriggerGpiPort.Items.Add(startComboBoxItem);
                        ComboBoxItem stopComboBoxItem = new ComboBoxItem();
                        stopComboBoxItem.Content = i.ToString();
                        stopTriggerGpiPort.Items.Add(stopComboBoxItem);
                    }

                    if (startTriggerGpiPort.Items.Count > 0)
                    {
                        startTriggerGpiPort.SelectedIndex = 0;
                    }
                    if (stopTriggerGpiPort.Items.Count > 0)
                    {
                        stopTriggerGpiPort.SelectedIndex = 0;
                    }
                }
                else
                {
                    // Handheld readers have no GPI lists to fill; their two event combos get
                    // Pressed and Released items instead, defaulting to Released for stop and
                    // Pressed for start until LoadTriggerInfo applies the stored values.
                    ComboBoxItem startComboBoxItem = new ComboBoxItem();
                    startComboBoxItem.Content = "Trigger Pressed";
                    stopHHTriggerComb.Items.Add(startComboBoxItem);
                    ComboBoxItem stopComboBoxItem = new ComboBoxItem();
                    stopComboBoxItem.Content = "Trigger Released";
                    stopHHTriggerComb.Items.Add(stopComboBoxItem);
                    stopHHTriggerComb.SelectedIndex = 1;

                    ComboBoxItem startHHComboBoxItem = new ComboBoxItem();
                    startHHComboBoxItem.Content = "Trigger Pressed";
                    startHHTriggerComb.Items.Add(startHHComboBoxItem);
                    ComboBoxItem stopHHComboBoxItem = new ComboBoxItem();
                    stopHHComboBoxItem.Content = "Trigger Released";
                    startHHTriggerComb.Items.Add(stopHHComboBoxItem);
                    startHHTriggerComb.SelectedIndex = 0;
                }
                LoadTriggerInfo();
            }
            catch
            {
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Hiding the control saves the edited settings; showing it reloads them and locks the
        /// panel while an inventory or an update is running. Exceptions from either path are
        /// swallowed, including those raised when no reader has been set yet.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if ((bool)e.NewValue == false)
                {
                    SaveTriggerInfo();
                }
                else
                {
                    LoadTriggerInfo();
                    // The panel's enabled state is set only when the control becomes visible, so
                    // it reflects inventory and update status at that moment.
                    if (Globals.IsInventoryRunning || (Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress))
                    {
                        TriggersPanel.IsEnabled = false;
                    }
                    else
                    {
                        TriggersPanel.IsEnabled = true;
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Index 2 is the timeout mode, the only one whose millisecond value box and units are
        /// shown. Every change resets the box to "0", and changes raised before the control
        /// finishes loading are ignored.
        /// </summary>
        private void autonomousModeEventType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLoaded == false)
            {
                return;
            }
            if ((sender as System.Windows.Controls.ComboBox).SelectedIndex == 2)
            {
                autonomousModeEventValue.Visibility = Visibility.Visible;
                autonomousModeEventValue.Text = "0";
                autonomousModeEventValueUnits.Visibility = Visibility.Visible;
            }
            else
            {
                autonomousModeEventValue.Visibility = Visibility.Collapsed;
                autonomousModeEventValue.Text = "0";
                autonomousModeEventValueUnits.Visibility = Visibility.Collapsed;
            }

        }
        /// <summary>
        /// Rejects typed input containing any non-digit: "7" passes, while "-", "." or "a" are
        /// blocked by marking the event handled.
        /// </summary>
        private void NumberOnlyTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// Saving on each focus loss keeps triggerInfo in step with the boxes; for a handheld
        /// reader this also writes the settings to the device every time.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveTriggerInfo();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Focusing a value box checks its option, so the value the user types is saved under that
        /// trigger type by SaveTriggerInfo.
        /// </summary>
        private void periodicTriggerDurationN_GotFocus(object sender, RoutedEventArgs e)
        {
            periodicTriggerDuration.IsChecked = true;

        }

        private void stopTriggerTagObservationN_GotFocus(object sender, RoutedEventArgs e)
        {
            stopTriggerTagObservation.IsChecked = true;

        }

        private void stopTriggerDurationN_GotFocus(object sender, RoutedEventArgs e)
        {
            stopTriggerDuration.IsChecked = true;

        }

        private void stopTriggerNumAttemptsN_GotFocus(object sender, RoutedEventArgs e)
        {
            stopTriggerNumAttempts.IsChecked = true;

        }

        private void stopTriggerGpiPort_GotFocus(object sender, RoutedEventArgs e)
        {
            stopTriggerGPI.IsChecked = true;
        }

        private void startTriggerGpiPort_GotFocus(object sender, RoutedEventArgs e)
        {
            startTriggerGPI.IsChecked = true;
        }

        /// <summary>
        /// Shows the trigger help text in a read-only, transparent rich text box loaded from an RTF
        /// resource embedded in the entry assembly.
        /// </summary>
        private void HelpWithTriggersButton_Click(object sender, RoutedEventArgs e)
        {
            RichTextBox docBox = new RichTextBox
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                IsReadOnly = true,
                Focusable = true
            };

            
            Stream documentStream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.TriggerHelp.rtf");
            // Selecting all before loading makes the loaded RTF replace the box's whole initial
            // document.
            docBox.SelectAll();
            docBox.Selection.Load(documentStream, DataFormats.Rtf);
            Controls.HelpDialog.Show(docBox, "Help with Trigger Settings", false, false);
        }

        private void stopHHTrigger_GotFocus(object sender, RoutedEventArgs e)
        {
            stopHHtrigger.IsChecked = true;
        }


        /// <summary>
        /// Focusing here changes nothing; the start handheld option is checked by
        /// startHHTriggerComb_GotFocus instead.
        /// </summary>
        private void startHHTrigger_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void startHHTriggerComb_GotFocus(object sender, RoutedEventArgs e)
        {
            startHHtrigger.IsChecked = true;

        }

        /// <summary>
        /// Here index 1 is the choice that shows the moving-mode value box and its units; every
        /// selection change resets the box to "0", and changes made before loading completes are
        /// ignored.
        /// </summary>
        private void MovingModeEventType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLoaded == false)
            {
                return;
            }
            if ((sender as System.Windows.Controls.ComboBox).SelectedIndex == 1)
            {
                movingAutonomousModeEventValue.Visibility = Visibility.Visible;
                movingAutonomousModeEventValue.Text = "0";
                movingAutonomousModeEventValue.Visibility = Visibility.Visible;
                movingAutonomousModeEventValueUnits.Visibility = Visibility.Visible;
            }
            else
            {
                movingAutonomousModeEventValue.Visibility = Visibility.Collapsed;
                movingAutonomousModeEventValue.Text = "0";
                movingAutonomousModeEventValue.Visibility = Visibility.Collapsed;
                movingAutonomousModeEventValueUnits.Visibility = Visibility.Collapsed;
            }
        }
    }
}
