/*
 * Lets the user assign GPO trigger events to the selected reader and choose how its GPO outputs
 * reset. All state lives on Globals.SelectedReader, cast to FxReader: the loaded handler binds the
 * port list to the keys of its FxReaderGPO map and the event list to its GPOTriggers collection.
 * Adding validates the form and appends a trigger to that collection, and deleting removes one;
 * after each change the list is refreshed through the UI dispatcher. The two reset radio buttons
 * write IsAutoGPOReset and GPOResetDuration straight onto the reader. The delete handler and the
 * loaded handler call the radio handlers to keep the duration box in step.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for GPOUserControl.xaml
    /// </summary>
    public partial class GPOUserControl : UserControl
    {
        public GPOUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Users the control_ loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no reader selected the control is left unbound and unchanged.
                if (Globals.SelectedReader == null)
                {
                    return;
                }

                if (Globals.SelectedReader != null && !Globals.SelectedReader.IsConnected)
                {
                    // A disconnected reader disables the whole setter panel and returns before
                    // anything is bound.
                    GPOItemSetter.IsEnabled = false;
                    return;
                }

                // Handheld readers have no GPO ports, so they stop here.
                if (Globals.SelectedReader.ReaderType == READERTYPE.HHRFID)
                {
                    return;
                }

                // The cast through object throws if the selected reader is not an FxReader; the
                // empty catch below swallows it, leaving the control unbound.
                this.DataContext = (FxReader)(object)Globals.SelectedReader;
                if (this.DataContext == null)
                {
                    return;
                }

                // Selecting the first port gives gpoPort.SelectedValue a value, which
                // AddEventButton_Click later unboxes as UInt16.
                this.gpoPort.ItemsSource = ((FxReader)this.DataContext).FxReaderGPO.Keys;
                if (this.gpoPort.Items.Count > 0) this.gpoPort.SelectedIndex = 0;

                // The list is bound to the reader's own GPOTriggers collection, so adds and
                // removes on it show up once Items.Refresh runs.
                this.GPOEventList.ItemsSource = ((FxReader)DataContext).GPOTriggers;

                this.gpoEventData.Text = "";
                this.gpoEventData.Visibility = System.Windows.Visibility.Hidden;
                // Index 0 of the event type combo acts as a placeholder that AddEventButton_Click
                // refuses to add.
                if (this.gpoEventType.Items.Count > 0) this.gpoEventType.SelectedIndex = 0;

                // Reset options are enabled only while at least one trigger exists; otherwise the
                // "no events" label replaces the list.
                if (this.GPOEventList.Items.Count > 0)
                {
                    NoEventsLabel.Visibility = System.Windows.Visibility.Hidden;
                    GPOEventList.Visibility = System.Windows.Visibility.Visible;
                    GPOResetStackPanel.IsEnabled = true;
                }
                else
                {
                    NoEventsLabel.Visibility = System.Windows.Visibility.Visible;
                    GPOEventList.Visibility = System.Windows.Visibility.Hidden;
                    GPOResetStackPanel.IsEnabled = false;
                }

                GPOAutoReset.IsChecked = ((FxReader)DataContext).IsAutoGPOReset;
                GPODurationReset.IsChecked = !((FxReader)DataContext).IsAutoGPOReset;

                // Called with nulls to apply the radio state to txtGPOResetDuration: enabled and
                // showing the stored duration, or disabled with the duration zeroed.
                this.GPODurationReset_Click(null, null);

                // Add stays disabled until gpoEventType_SelectionChanged sees a non-placeholder
                // event type.
                this.AddEventButton.IsEnabled = false;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Adds the event button_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void AddEventButton_Click(object sender, RoutedEventArgs e)
        {
            // The placeholder entry is not an event, so nothing is added.
            if (gpoEventType.SelectedIndex == 0)
            {
                return;
            }

            // The limit counts list rows, which mirror GPOTriggers; with a limit of 4 and 4 rows
            // the fifth add is refused.
            if (GPOEventList.Items.Count >= Globals.Settings.MAX_GPO_FILTERS)
            {
                MessageBoxEx.Show("GPO trigger assignments are limited to " + Globals.Settings.MAX_GPO_FILTERS.ToString() + ". Please remove or edit an existing assignment and try again.", "Information");
                return;
            }

            // The ID comes from the current tick count, and EventType stores the display text of
            // the chosen ComboBoxItem.
            var item = new FxReader.GPOTrigger()
            {
                TriggerID = DateTime.Now.Ticks,
                EventIndex = gpoEventType.SelectedIndex,
                EventType = (string)((ComboBoxItem)gpoEventType.SelectedValue).Content
            };

            // This event needs a whole number of seconds: "30" is stored as "30", while "1A",
            // which the hex-only input filter lets through, fails TryParse and is rejected.
            if (item.EventIndex == FxReader.GPOTrigger.NO_TAG_FOUND_WITHIN)
            {
                int _result;
                if (Int32.TryParse(this.gpoEventData.Text, out _result))
                {
                    item.EventData = gpoEventData.Text.Trim();
                }
                else
                {
                    MessageBoxEx.Show("Please enter a valid number in seconds", "Error");
                    return;
                }
            }

            // Match and no-match need at least one hex character; the text is stored in upper
            // case, so "e200" becomes "E200".
            if (item.EventIndex == FxReader.GPOTrigger.MATCH_TAG || item.EventIndex == FxReader.GPOTrigger.NO_MATCH_TAG)
            {
                Regex re = new Regex(@"^[a-fA-F0-9]+$");
                if (re.IsMatch(gpoEventData.Text))
                {
                    item.EventData = gpoEventData.Text.ToUpper();
                }
                else
                {
                    MessageBoxEx.Show("Please enter a partial EPC in hexidecimal", "Error");
                    return;
                }
            }

            // The port is the selected key of FxReaderGPO, and State comes from the gpoState
            // toggle.
            item.GPOPortCount = Globals.SelectedReader.Config.GPO.Length;
            item.Port = (UInt16)gpoPort.SelectedValue;
            item.State = gpoState.GPIOValue;

            // Adds to Globals.SelectedReader's collection, the same object the loaded handler
            // bound as DataContext.
            Globals.SelectedReader.GPOTriggers.Add(item);

            NoEventsLabel.Visibility = System.Windows.Visibility.Hidden;
            GPOEventList.Visibility = System.Windows.Visibility.Visible;
            Globals.UIDispatcher.Invoke(new Action(GPOEventList.Items.Refresh));

            // Clears the form for the next entry, returning to the placeholder type and a false
            // state.
            gpoEventData.Visibility = Visibility.Hidden;
            gpoEventData.Text = "";
            if (gpoEventType.Items.Count > 0) gpoEventType.SelectedIndex = 0;
            AddEventButton.IsEnabled = false;
            gpoState.GPIOValue = false;

            GPOResetStackPanel.IsEnabled = true;
        }

        /// <summary>
        /// Deletes the event button_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void DeleteEventButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked button's DataContext is the trigger of its list row.
                var item = ((Button)sender).DataContext as FxReader.GPOTrigger;
                if (item != null)
                {
                    Globals.SelectedReader.GPOTriggers.Remove(item);

                    // The count is read after removal, so this branch runs only when the last
                    // trigger is gone. It falls back to auto reset and calls GPOAutoReset_Click to
                    // disable the duration box and zero GPOResetDuration.
                    if (GPOEventList.Items.Count == 0)
                    {
                        NoEventsLabel.Visibility = System.Windows.Visibility.Visible;
                        GPOEventList.Visibility = System.Windows.Visibility.Hidden;
                        GPOResetStackPanel.IsEnabled = false;

                        GPODurationReset.IsChecked = false;
                        GPOAutoReset.IsChecked = true;
                        ((FxReader)DataContext).IsAutoGPOReset = true;
                        GPOAutoReset_Click(null, null);
                    }

                    Globals.UIDispatcher.Invoke(new Action(GPOEventList.Items.Refresh));
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Gpoes the type of the event_ selection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void gpoEventType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised before the control has loaded are ignored.
            if (!IsLoaded)
                return;

            var comboBox = sender as ComboBox;
            if (comboBox == null) return;

            // Moving back to the placeholder does not disable Add here; the add handler itself
            // returns on index 0.
            if (comboBox.SelectedIndex > 0)
            {
                AddEventButton.IsEnabled = true;
            }

            // Only these three event types take data; of them, only NO_TAG_FOUND_WITHIN gets the
            // "seconds," postfix, and the others get an empty one.
            if (comboBox.SelectedIndex == FxReader.GPOTrigger.MATCH_TAG || comboBox.SelectedIndex == FxReader.GPOTrigger.NO_MATCH_TAG || comboBox.SelectedIndex == FxReader.GPOTrigger.NO_TAG_FOUND_WITHIN)
            {
                gpoEventData.Visibility = Visibility.Visible;
                gpoEventData.Text = comboBox.SelectedIndex == FxReader.GPOTrigger.NO_TAG_FOUND_WITHIN ? "" : "";
                EventDataPosfixLabel.Content = comboBox.SelectedIndex == FxReader.GPOTrigger.NO_TAG_FOUND_WITHIN ? "seconds," : "";
            }
            else
            {
                gpoEventData.Visibility = Visibility.Hidden;
                // Events without data read as "occurs," after the hidden box.
                EventDataPosfixLabel.Content = "occurs,";
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Acts only when the control becomes visible: it refreshes the list to pick up
                // trigger changes and disables the setter while a reader update is in progress.
                if ((bool)e.NewValue)
                {
                    Globals.UIDispatcher.Invoke(new Action(GPOEventList.Items.Refresh));
                    if (Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress)
                    {
                        GPOItemSetter.IsEnabled = false;
                    }
                    else
                    {
                        GPOItemSetter.IsEnabled = true;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Handles the PreviewTextInput event of the gpoEventData control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void gpoEventData_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text containing any non-hex character is marked handled, so only hex digits
            // reach the box.
            Regex re = new Regex(@"[^0-9a-fA-F]+");
            e.Handled = re.IsMatch(e.Text);
        }

        #region GPO Duration Implimentation

        /// <summary>
        /// Handles the PreviewTextInput event of the txtGPOResetDuration control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void txtGPOResetDuration_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only decimal digits are accepted as typed input for the reset duration.
            Regex re = new Regex(@"[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }
        #endregion

        private void HelpWithGPOButton_Click(object sender, RoutedEventArgs e)
        {
            RichTextBox outputtext = new RichTextBox();
            outputtext.Background = Brushes.Transparent;
            outputtext.BorderBrush = Brushes.Transparent;
            outputtext.BorderThickness = new Thickness(0);
            outputtext.IsReadOnly = true;
            outputtext.Focusable = true;

            // The help text is an RTF resource embedded in the entry assembly; loading it over a
            // full selection replaces the whole document.
            Stream infoFileStream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.GPOHelp.rtf");
            outputtext.SelectAll();
            outputtext.Selection.Load(infoFileStream, DataFormats.Rtf);

            RFIDReaderTool.Controls.HelpDialog.Show(outputtext, "Help with Programming GPO", false, false);
        }

        private void txtGPOResetDuration_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb == null) return;

            // A blank duration is not kept: UpdateTarget copies the bound source value back into
            // the box.
            if (string.IsNullOrWhiteSpace(tb.Text))
            {
                tb.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            }
        }

        /// <summary>
        /// Checked means auto reset, with the duration forced to 0 and its box disabled; unchecked
        /// switches to duration mode and enables the box. The delete handler also calls it with
        /// null arguments.
        /// </summary>
        private void GPOAutoReset_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.SelectedReader == null) return;

            if (GPOAutoReset.IsChecked.Value)
            {
                ((FxReader)(object)Globals.SelectedReader).IsAutoGPOReset = true;
                txtGPOResetDuration.IsEnabled = false;
                txtGPOResetDuration.Text = "0";
                ((FxReader)(object)Globals.SelectedReader).GPOResetDuration = 0;
            }
            else
            {
                ((FxReader)(object)Globals.SelectedReader).IsAutoGPOReset = false;
                txtGPOResetDuration.IsEnabled = true;
            }
        }

        /// <summary>
        /// This mirrors GPOAutoReset_Click. A stored duration of 5 shows "5", and 0 or less shows
        /// "0"; unchecked switches to auto reset and zeroes the duration.
        /// </summary>
        private void GPODurationReset_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.SelectedReader == null) return;

            if (GPODurationReset.IsChecked.Value)
            {
                ((FxReader)(object)Globals.SelectedReader).IsAutoGPOReset = false;
                txtGPOResetDuration.IsEnabled = true;
                txtGPOResetDuration.Text = ((FxReader)(object)Globals.SelectedReader).GPOResetDuration > 0 ? ((FxReader)(object)Globals.SelectedReader).GPOResetDuration.ToString() : "0";
            }
            else
            {
                ((FxReader)(object)Globals.SelectedReader).IsAutoGPOReset = true;
                txtGPOResetDuration.IsEnabled = false;
                ((FxReader)(object)Globals.SelectedReader).GPOResetDuration = 0;
            }
        }
    }
}
