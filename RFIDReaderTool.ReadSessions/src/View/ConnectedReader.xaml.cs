/*
 * Shows one connected reader in a WPF control: its antennas and transmit power, GPI/GPO ports,
 * temperature, batch-mode badge and max-read profile. The reader is taken from the DataContext on
 * the first DataContext change and kept in fxReader, which the Loaded handler and every other
 * handler read. Loaded subscribes the control as an observer of Globals.ConnectedReaders, and
 * Unloaded disposes that subscription. OnNext then refreshes the lists or enables and disables
 * them for each notification. Power edits from the slider or the text box are turned into
 * AntennaRfConfig entries and assigned to the reader's AntennaRfConfigs.
 */
using static rfid.api.Events;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace RFIDReaderTool.ReadSessions.View
{
    /// <summary>
    /// Interaction logic for ConnectedReaderUserControl.xaml
    /// </summary>
    public partial class ConnectedReader : UserControl, IObserver<System.ComponentModel.PropertyChangedEventArgs>
    {
        /// <summary>
        /// Assigned only while still null, in UserControl_DataContextChanged. Later DataContext
        /// changes do not replace it, so one control instance stays tied to the first reader it
        /// received.
        /// </summary>
        public RFIDReaderTool.Common.Model.IReader fxReader = null;
        /// <summary>
        /// Subscription token returned by ConnectedReaders.Subscribe in Loaded. Unloaded disposes
        /// it and sets it to null, so unloading stops notifications and loading again subscribes
        /// afresh.
        /// </summary>
        private IDisposable _unsubscriber;

        #region Dependency Properties
        /// <summary>
        /// Defaults to false. It is a dependency property, so markup, styles or bindings can set
        /// it.
        /// </summary>
        public static readonly DependencyProperty ShowAntennasProperty = DependencyProperty.Register("ShowAntennas", typeof(bool), typeof(ConnectedReader), new UIPropertyMetadata(false));
        public bool ShowAntennas
        {
            get { return (bool)GetValue(ShowAntennasProperty); }
            set { SetValue(ShowAntennasProperty, value); }
        }

        /// <summary>
        /// Defaults to false, like ShowAntennas.
        /// </summary>
        public static readonly DependencyProperty ShowGPIOProperty = DependencyProperty.Register("ShowGPIO", typeof(bool), typeof(ConnectedReader), new UIPropertyMetadata(false));
        public bool ShowGPIO
        {
            get { return (bool)GetValue(ShowGPIOProperty); }
            set { SetValue(ShowGPIOProperty, value); }
        }
        #endregion
        #region Constructor and Initialization
        public ConnectedReader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When fxReader was set, the control is collapsed unless the reader is connected. ET
        /// readers show the temperature grid, and HH readers show the batch-mode badge and hide the
        /// GPIO grid.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load creates a new subscription, which the Unloaded handler releases.
            _unsubscriber = RFIDReaderTool.Common.Globals.ConnectedReaders.Subscribe(this);
            txtcurrentTemperature.Text = "";
            if (fxReader != null)
            {
                if (!fxReader.IsConnected)
                {
                    Visibility = Visibility.Collapsed;
                }
                else
                {
                    Visibility = Visibility.Visible;
                }
                // The toggle mirrors RefreshTemperature. When refresh is already on, Login() (with
                // its retry dialog) runs first if needed, and then a temperature read is
                // requested.
                if (fxReader.ReaderType == READERTYPE.ET)
                {
                        tempGrid.Visibility = Visibility.Visible;
                        tgbutton.IsChecked = fxReader.RefreshTemperature;
                    if (fxReader.RefreshTemperature)
                    {
                        if (!fxReader.IsLogin)
                            Login();
                        fxReader.GetTemperature();
                    }
                }
                else
                {
                    tempGrid.Visibility = Visibility.Collapsed;
                }
                try
                {
                    // The badge starts collapsed, so it appears only when a branch below confirms
                    // batch mode. An exception later in this block leaves whatever visibility was
                    // last set.
                    this.BatchModeImage.Visibility = this.lblBatchMode.Visibility = System.Windows.Visibility.Collapsed;
                    if (fxReader.ReaderType == READERTYPE.HH)
                    {

                        if (fxReader.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.BD)
                        {
                            if (fxReader.Config.BatchModeConfig == Symbol.RFID.SDK.Domain.Reader.BATCH_MODE.ENABLE)
                            {
                                this.BatchModeImage.Visibility = this.lblBatchMode.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                this.BatchModeImage.Visibility = this.lblBatchMode.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                        else if (fxReader.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.USB)
                        {
                            // Attribute 2325 is read only when the cached USBBatchMode on the
                            // HHReader is null. Later loads reuse the stored value. The badge
                            // shows only when the value's text is exactly "2".
                            var usbBatchMode = ((HHReader)fxReader).USBBatchMode;
                            if (usbBatchMode == null)
                                usbBatchMode = ((HHReader)fxReader).USBBatchMode = fxReader.GetAttribute(2325);
                            if (usbBatchMode != null && usbBatchMode.Value == "2")
                            {
                                this.BatchModeImage.Visibility = this.lblBatchMode.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                this.BatchModeImage.Visibility = this.lblBatchMode.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                        gpioGrid.Visibility = Visibility.Collapsed;
                        // If Config is not an HHConfigModel, the as-cast yields null and the
                        // property access throws. The empty catch then skips this line.
                        this.chkMaxReadProfile.IsChecked = (fxReader.Config as HHConfigModel).MaxReadProfile;//MAXREADPROFILE
                    }
                    else
                    {
                        gpioGrid.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception exc)
                { }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_unsubscriber != null)
                _unsubscriber.Dispose();
            _unsubscriber = null;
        }

        /// <summary>
        /// Tries FxReader first, then HHReader. Any other DataContext leaves fxReader null. The
        /// lists are bound only if the reader is connected at this moment. Otherwise the antenna
        /// list is bound later, when OnNext receives an antenna notification.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (fxReader == null)
            {
                if (this.DataContext is RFIDReaderTool.Common.Model.FxReader)
                    fxReader = this.DataContext as RFIDReaderTool.Common.Model.FxReader;
                else
                    fxReader = this.DataContext as RFIDReaderTool.Common.Model.HHReader;
                if (fxReader != null && fxReader.IsConnected)
                {
                    antennaListView.ItemsSource = fxReader.FxReaderAntennas;
                    
                    // The max-read profile option applies only to HH readers.
                    if(fxReader.ReaderType == READERTYPE.HH)
                        this.MaxReadProfile.Visibility = Visibility.Visible;
                    else
                        this.MaxReadProfile.Visibility = Visibility.Collapsed;
                    gpiListView.ItemsSource = fxReader.FxReaderGPI;
                    gpoListView.ItemsSource = fxReader.FxReaderGPO;
                }
            }
        }

        /// <summary>
        /// Runs only when the control becomes visible and already lists antennas. The host name
        /// uses Hidden rather than Collapsed, so its layout space is kept when it equals the
        /// friendly name.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && antennaListView.Items.Count > 0 && fxReader != null)
            {
                if (fxReader.HostName == fxReader.FriendlyName)
                    hostNameText.Visibility = System.Windows.Visibility.Hidden;
                else
                    hostNameText.Visibility = System.Windows.Visibility.Visible;
                // Rebinding picks up a new FxReaderAntennas collection if the reader replaced it
                // while the control was hidden.
                antennaListView.ItemsSource = fxReader.FxReaderAntennas;
            }
        }

        #endregion

        #region Anenna Action

        #region Event handlers
        /// <summary>
        /// Notifications that are not ObservablePropertyChangedEventArgs are ignored. Any
        /// exception, for example from a null fxReader or from a status payload that is not
        /// StatusEventArgs, is swallowed, so a bad notification never reaches the publisher.
        /// </summary>
        public void OnNext(System.ComponentModel.PropertyChangedEventArgs value)
        {
            try
            {
                var mResult = value as ObservablePropertyChangedEventArgs;
                if (mResult == null) { return; }
                var source = mResult.Sender;
                switch (mResult.PropertyName)
                {
                    case ObservablePropertyChangedEventArgs.ANTENNA_EVENT:
                        // Reassigning ItemsSource handles a replaced collection. Refresh re-reads
                        // item values that changed inside the same collection.
                        antennaListView.ItemsSource = fxReader.FxReaderAntennas;
                        antennaListView.Items.Refresh();
                        break;
                    case ObservablePropertyChangedEventArgs.GPO_EVENT:
                        gpoListView.Items.Refresh();
                        break;
                    case ObservablePropertyChangedEventArgs.STATUS_NOTIFY:
                        // The nested switch handles only antenna, disconnection, connection and
                        // GPI status types. Any other status type is ignored.
                        var c = mResult.EventArgs as StatusEventArgs;
                        switch (c.StatusEventData.StatusEventType)
                        {
                            case STATUS_EVENT_TYPE.ANTENNA_EVENT:
                                antennaListView.ItemsSource = fxReader.FxReaderAntennas;
                                break;
                            case STATUS_EVENT_TYPE.DISCONNECTION_EVENT:
                                {
                                    // While disconnected, the GPIO lists are disabled and the
                                    // header is dimmed to 0.8 opacity. CONNECTION_EVENT restores
                                    // both.
                                    gpiListView.IsEnabled = false;
                                    gpoListView.IsEnabled = false;
                                    readerIdContainer.Opacity = 0.8;
                                }
                                break;
                            case STATUS_EVENT_TYPE.CONNECTION_EVENT:// reconnect
                                {
                                    gpiListView.IsEnabled = true;
                                    gpoListView.IsEnabled = true;
                                    readerIdContainer.Opacity = 1;
                                }
                                break;
                            case STATUS_EVENT_TYPE.GPI_EVENT:
                                gpiListView.Items.Refresh();
                                break;
                        }
                        break;
                    case ObservablePropertyChangedEventArgs.READER_ENABLED:

                        // Pushes the source value back into the checkbox, because the binding does
                        // not update the target by itself for this change.
                        this.readerEnabledCB.GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateTarget(); break;
                }
            }
            catch 
            { }
        }
        
        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
        #endregion

        #region Event Handler for power setting changes

        /// <summary>
        /// For HH readers, antenna enablement is managed through the user profile, so the button
        /// does nothing. For other readers, it flips Enabled on the FxReaderAntenna bound to the
        /// clicked button.
        /// </summary>
        private void AntennaPowerControl_ButtonClick(object sender, RoutedEventArgs e)
        {
            if (fxReader != null && fxReader.ReaderType == READERTYPE.HH)//set in userProfile
                return;
            var ctrl = sender as Button;
            if (ctrl == null)
                return;
            RFIDReaderTool.Common.Model.FxReaderAntenna antenna = ctrl.DataContext as RFIDReaderTool.Common.Model.FxReaderAntenna;
            if (antenna == null)
                return;
            antenna.Enabled = !antenna.Enabled;
        }


        /// <summary>
        /// The slider value is an index into the antenna's TransmitPowerLevelValues. Before loading
        /// completes, no config is sent. The HH checkbox resync at the end still runs.
        /// </summary>
        private void AntennaPowerControl_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (IsLoaded && sender is Slider)
            {
                var ctrl = sender as Slider;
                try
                {
                    if(ctrl.DataContext is FxReaderAntenna)
                    {
                        var fxAnt = (FxReaderAntenna)ctrl.DataContext;
                        var reader = fxAnt.Reader;
                        var antId = fxAnt.PhysicalID;
                        // Clamps both the slider's range and its value to the last valid index.
                        // For example, 201 level values give a maximum index of 200.
                        var maxvalue = fxAnt.TransmitPowerLevelValues.Count - 1;
                        if (ctrl.Value > maxvalue)
                        {
                            ctrl.Maximum = maxvalue;
                            ctrl.Value = ctrl.Maximum;
                        }
                        // Stop trigger and RF mode are copied from the antenna, so only the
                        // transmit power index changes.
                        rfid.api.Antennas.AntennaRfConfig rfConfig = new rfid.api.Antennas.AntennaRfConfig();
                        rfConfig.AntennaStopTriggerConfig.StopTriggerType = fxAnt.StopTriggerType;
                        rfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = fxAnt.StopConditionValue;
                        rfConfig.RfModeTableIndex = fxAnt.RfModeTableIndex;
                        // The cast truncates a fractional slider value, for example 12.7 becomes
                        // index 12.
                        rfConfig.TransmitPowerIndex = (ushort)ctrl.Value;

                        Dictionary<ushort, rfid.api.Antennas.AntennaRfConfig> rfConfigList = new Dictionary<ushort, rfid.api.Antennas.AntennaRfConfig>();
                        // With up to 8 available antennas, only this antenna's physical ID is
                        // configured. With more, the same config object is added under every ID in
                        // AntennaXRef.Values.
                        if (reader.Config.AvailableAntennas.Length <= 8)
                        {
                            rfConfigList.Add(antId, rfConfig);
                        }
                        else
                        {
                            var ids = reader.AntennaXRef.Values;
                            foreach (ushort id in ids)
                            {
                                rfConfigList.Add(id, rfConfig);
                            }
                        }

                        // Assigning the dictionary is how the new power setting is handed to the
                        // reader.
                        reader.AntennaRfConfigs = rfConfigList;
                    }
                }
                catch
                {
                }
            }
            // Re-reads MaxReadProfile from the HH config so the checkbox matches the configuration
            // after the power change.
            if (fxReader.ReaderType == READERTYPE.HH)//MAXREADPROFILE
                chkMaxReadProfile.IsChecked = (fxReader.Config as HHConfigModel).MaxReadProfile;
        }

        /// <summary>
        /// Handles both key presses and lost focus in the power text box. Lost focus is recognised
        /// because its handler type differs from the key-down handler type.
        /// </summary>
        private void AntennaPowerControl_ValueKeyDown(object sender, RoutedEventArgs e)
        {
            if (IsLoaded && sender is TextBox)
            {
                var ctrl = sender as TextBox;
                if (ctrl == null)
                    return;
                bool isLostFocus = false;
                if (e.RoutedEvent.HandlerType == UIElement.LostFocusEvent.HandlerType)
                    isLostFocus = true;
                KeyEventArgs key = e as KeyEventArgs;
                if (!isLostFocus && key == null)
                    return;
                // Other keys return without any action, so typing digits is not interrupted.
                if (isLostFocus || key.Key == Key.Return || key.Key == Key.Tab || key.Key == Key.OemPlus || key.Key == Key.OemMinus || key.Key == Key.Up || key.Key == Key.Down)
                {
                    double uiValue = 0.0;
                    // Text that fails to parse leaves 0, which the clamp then raises to 10 dBm.
                    double.TryParse(ctrl.Text, out uiValue);
                    if (uiValue > 30) uiValue = 30.0;
                    if (uiValue < 10) uiValue = 10.0;
                    // Converts dBm to a level index in steps of 0.1 dB. The +0.5 rounds before the
                    // uint truncation. For HH, 20.3 gives 203.5, then 203. For other readers, 20.3
                    // gives (10.3 × 10) + 0.5 = 103.5, then 103.
                    if (fxReader.ReaderType == READERTYPE.HH)
                        uiValue = uiValue * 10 + 0.5;
                    else
                        uiValue = (uiValue - 10) * 10 + 0.5;
                    // The index is capped to the last entry of TransmitPowerLevelValueStrings.
                    if (uiValue > fxReader.TransmitPowerLevelValueStrings.Count - 1)
                        uiValue = fxReader.TransmitPowerLevelValueStrings.Count - 1;
                    uiValue = (uint)uiValue;
                    if (!isLostFocus)
                    {
                        // Down or minus steps the index down by 10 (1 dB), not below 0. Only the
                        // text is updated, and nothing is sent to the reader until Return, Tab or
                        // lost focus. At index 0 the key falls through and applies the current
                        // value.
                        if (key.Key == Key.Down || key.Key == Key.OemMinus)
                        {
                            if (uiValue > 0)
                            {
                                uiValue -= 10;
                                uiValue = uiValue < 0 ? 0 : uiValue;
                                ctrl.Text = fxReader.TransmitPowerLevelValueStrings[(int)(ushort)uiValue];
                                return;
                            }
                        }
                        if (key.Key == Key.Up || key.Key == Key.OemPlus)
                        {
                            // Up or plus steps up by 10, capped at the last index. The text comes
                            // from the first antenna's level list. At 200 or above, no step is
                            // made and the current value is applied.
                            if (uiValue < 200)
                            {
                                uiValue += 10;
                                uiValue = uiValue > fxReader.TransmitPowerLevelValueStrings.Count - 1 ? fxReader.TransmitPowerLevelValueStrings.Count - 1 : uiValue;
                                ctrl.Text = fxReader.FxReaderAntennas[0].TransmitPowerLevelValues[(int)(ushort)uiValue];
                                return;
                            }
                        }
                    }
                    try
                    {
                        // Normalises the text to the exact level string for the index. It then
                        // sends the same per-antenna config as the slider handler.
                        ctrl.Text = fxReader.TransmitPowerLevelValueStrings[(int)(ushort)uiValue];
                        if (ctrl.DataContext is FxReaderAntenna)
                        {
                            var fxAnt = (FxReaderAntenna)ctrl.DataContext;
                            var reader = fxAnt.Reader;
                            var antId = fxAnt.PhysicalID;
                            rfid.api.Antennas.AntennaRfConfig rfConfig = new rfid.api.Antennas.AntennaRfConfig();
                            rfConfig.AntennaStopTriggerConfig.StopTriggerType = fxAnt.StopTriggerType;
                            rfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = fxAnt.StopConditionValue;
                            rfConfig.RfModeTableIndex = fxAnt.RfModeTableIndex;
                            rfConfig.TransmitPowerIndex = (ushort)uiValue;

                            Dictionary<ushort, rfid.api.Antennas.AntennaRfConfig> rfConfigList = new Dictionary<ushort, rfid.api.Antennas.AntennaRfConfig>();
                            if (reader.Config.AvailableAntennas.Length <= 8)
                            {
                                rfConfigList.Add(antId, rfConfig);
                            }
                            else
                            {
                                var ids = reader.AntennaXRef.Values;
                                foreach (ushort id in ids)
                                {
                                    rfConfigList.Add(id, rfConfig);
                                }
                            }

                            reader.AntennaRfConfigs = rfConfigList;
                        }
                    }
                    catch(Exception exc)
                    {
                    }
                }
            }
            if (fxReader.ReaderType == READERTYPE.HH)//MAXREADPROFILE
                chkMaxReadProfile.IsChecked = (fxReader.Config as HHConfigModel).MaxReadProfile;
        }
        #endregion

        #region Event Handler for GPO changes
        /// <summary>
        /// Each GPO button is bound to a KeyValuePair whose Key is the port ID. A null IsChecked or
        /// an unexpected DataContext throws, and the catch silently drops the click.
        /// </summary>
        private void gpos_ButtonClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton clickedButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            if (clickedButton == null) return;
            try
            {
                ushort gpoPortId = ((KeyValuePair<ushort, bool>)clickedButton.DataContext).Key;
                bool gpoState = (bool)clickedButton.IsChecked;
                fxReader.SetGPOValue(gpoPortId, gpoState);
            }
            catch (Exception exc)
            {

            }
        }
        #endregion

        #region Temperature
        /// <summary>
        /// For readers whose IP starts with "COM" (case-insensitive), one login attempt is made
        /// with no dialog, and the toggle is left checked even when login fails. For other readers,
        /// Login() with its dialog runs, and the toggle is unchecked on failure. Unchecking only
        /// turns refresh off. The wait cursor is shown during the call and restored to Hand
        /// afterwards.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)///Refresh Temperature
        {
            tgbutton.Cursor = Cursors.Wait;
            if (fxReader.IP.ToUpper().StartsWith("COM"))
            {
                if (Convert.ToBoolean(tgbutton.IsChecked))
                {
                    if (!fxReader.IsLogin)
                        fxReader.Login();
                    if (fxReader.IsLogin)
                    {
                        if (Convert.ToBoolean(tgbutton.IsChecked))
                        {
                            fxReader.RefreshTemperature = true;
                        }
                    }
                    else
                    {
                        MessageBoxEx.Show("Reader failed to login.", "Login", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                    }
                }
                else
                {
                    fxReader.RefreshTemperature = false;
                }
            }
            else
            {
                tgbutton.Cursor = Cursors.Wait;
                if (Convert.ToBoolean(tgbutton.IsChecked))
                {
                    if (Login())
                    {
                        tgbutton.IsChecked = true;
                        fxReader.RefreshTemperature = true;
                    }
                    else
                    {
                        tgbutton.IsChecked = false;
                        MessageBoxEx.Show("Login to reader failed.", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                    }
                }
                else
                {
                    fxReader.RefreshTemperature = false;
                }
            }
            tgbutton.Cursor = Cursors.Hand;
        }
        /// <summary>
        /// Login is attempted before the retry count is checked. Each failure unchecks the toggle
        /// and shows a dialog prefilled with "admin". Its last flag is set from the second dialog
        /// on. Cancel stops at once. Otherwise the entered credentials are stored on the reader and
        /// login is retried. Example: three failures lead to three dialogs and a fourth attempt,
        /// after which n is 3 and the loop ends with the last result.
        /// </summary>
        private bool Login()
        {
            bool ret = false;
            int n = 0;
            LoginDialogInfo di = new LoginDialogInfo();
            while (!(ret = fxReader.Login()) && n < 3)
            {
                tgbutton.IsChecked = false;
                di = LoginDialog.Show(null, "Login", "admin", false, (n > 0));
                if (!di.LoginSelected) 
                    break;

                fxReader.UserName = di.UserName;
                fxReader.Password = di.Password;
                n++;
            }
            return ret;
        }
        #endregion
        /// <summary>
        /// Switches an HH reader to the max-read profile when the box is checked, and back to the
        /// user profile otherwise. The antenna list is then rebound and refreshed to show the
        /// antenna values after the switch.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)//MAXREADPROFILE
        {
            if(chkMaxReadProfile.IsChecked == true && fxReader != null && fxReader.ReaderType == READERTYPE.HH)
            {
                (fxReader as HHReader).SetMaxReaderProfile();
                antennaListView.ItemsSource = fxReader.FxReaderAntennas;
                antennaListView.Items.Refresh();
            }
            else
            {
                (fxReader as HHReader).SwitchToUserProfile();
                antennaListView.ItemsSource = fxReader.FxReaderAntennas;
                antennaListView.Items.Refresh();
            }
        }

        #endregion
    }
}
