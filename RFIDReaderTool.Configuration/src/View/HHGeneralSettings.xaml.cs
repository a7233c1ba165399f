/*
 * Runs the handheld general-settings tab: it binds a view model and, when the control loads while
 * this tab is selected in Globals and the selected reader is a handheld, rebuilds that view model
 * and shows or collapses the Bluetooth host-mode and batch-mode controls by device type. When no
 * inventory or update is running, it reads the reader's trigger mapping into the upper and lower
 * trigger combo boxes and then asks the view model to load its values. A change in either combo
 * writes both selections back to the reader as one mapping. Visibility changes only switch the
 * inner settings panel on or off.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Configuration.ViewModel;
using RFIDReaderTool.Controls;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Security.RightsManagement;
using Symbol.RFID.SDK.Domain.Reader;
using System.Runtime.Versioning;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for HHGeneralSettings.xaml
    /// </summary>
    public partial class HHGeneralSettings : UserControl
    {
        /// <summary>
        /// Replaced on each qualifying load, and the button handlers call whichever instance this
        /// field holds at the time.
        /// </summary>
        private HHGeneralSettingsViewModel hHGeneralSettingsViewModel;
        public HHGeneralSettings()
        {
            InitializeComponent();
            hHGeneralSettingsViewModel = new HHGeneralSettingsViewModel();
            DataContext = hHGeneralSettingsViewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Nothing in the view changes unless the globally selected config tab is this one and
            // the selected reader is a handheld.
            if (Globals.SelectedConfigTabItem == "GeneralSettingsTabItem")
            {
                if (Globals.SelectedReader != null && Globals.SelectedReader.ReaderType == READERTYPE.HANDHELD)
                {
                    // A fresh view model per load drops values from a previously selected reader;
                    // the field and DataContext are swapped together so the bindings and the
                    // button handlers address the same instance.
                    hHGeneralSettingsViewModel = new HHGeneralSettingsViewModel();
                    DataContext = hHGeneralSettingsViewModel;

                    if (Globals.SelectedReader.ReaderType == READERTYPE.HANDHELD)
                    {
                        BlueToothSettings.Visibility = Visibility.Visible;
                        // A "Standard" device hides the Bluetooth host-mode, switch and batch-mode
                        // controls; any other DeviceType string shows them all.
                        if (Globals.SelectedReader.DeviceType == "Standard")
                        {
                            TextBTHostModeMode.Visibility = Visibility.Collapsed;
                            BtHostModeContainer.Visibility = Visibility.Collapsed;
                            BTHostSwitchComb.Visibility = Visibility.Collapsed;
                            btnBTSwitch.Visibility = Visibility.Collapsed;
                            BlueToothSettings.Visibility = Visibility.Collapsed;

                            TextBatchMode.Visibility = Visibility.Collapsed;
                            ComboBatchMode.Visibility = Visibility.Collapsed;

                        }
                        else
                        {
                            TextBTHostModeMode.Visibility = Visibility.Visible;
                            BtHostModeContainer.Visibility = Visibility.Visible;
                            BTHostSwitchComb.Visibility = Visibility.Visible;
                            btnBTSwitch.Visibility = Visibility.Visible;
                            BlueToothSettings.Visibility = Visibility.Visible;

                            TextBatchMode.Visibility = Visibility.Visible;
                            ComboBatchMode.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        TextBatchMode.Visibility = Visibility.Collapsed;
                        ComboBatchMode.Visibility = Visibility.Collapsed;

                        lblSUBModeSwitch.Visibility = Visibility.Visible;

                        BlueToothSettings.Visibility = Visibility.Collapsed;
                    }
                    if (Globals.SelectedReader != null && Globals.SelectedReader.Scanner == null)
                        lblScannerBeeper.Visibility = scannerBeeperPanel.Visibility = Visibility.Collapsed;
                    else
                        lblScannerBeeper.Visibility = scannerBeeperPanel.Visibility = Visibility.Collapsed;

                    // The reader is queried only when no inventory is running and no update is in
                    // progress; otherwise the control keeps its current enabled state and its old
                    // values.
                    if (Globals.SelectedReader != null && !Globals.IsInventoryRunning && !Globals.SelectedReader.UpdateInProgress)
                    {
                        IsEnabled = true;
                        (Globals.SelectedReader as HHReader).ClearUnreadReaderResponses();
                        // Setting the combo indices inside GetTriggerMapping raises their
                        // SelectionChanged handlers whenever an index changes, so the mapping just
                        // read is written straight back through SetTriggerMapping before LoadInit
                        // runs.
                        GetTriggerMapping();
                        hHGeneralSettingsViewModel.LoadInit();
                    }
                }
            }
        }

        /// <summary>
        /// Runs on both show and hide: the inner panel is disabled when no reader is selected or an
        /// inventory or update is active, and enabled otherwise; the control's own IsEnabled is
        /// left alone.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Globals.SelectedReader != null)
            {
                if (Globals.IsInventoryRunning ||
                    (Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress)
                    )
                {
                    HHGeneralSettingsPanel.IsEnabled = false;
                }
                else
                {
                    HHGeneralSettingsPanel.IsEnabled = true;
                }
            }
            else
            {
                HHGeneralSettingsPanel.IsEnabled = false;
            }
        }

        private void tgbutton_Click(object sender, RoutedEventArgs e)
        {
            hHGeneralSettingsViewModel.SwitchToUSBHIDModeAction();
        }

        private void tgBTbutton_Click(object sender, RoutedEventArgs e)
        {
        }
        private void btnBTSwitch_Click(object sender, RoutedEventArgs e)
        {
            hHGeneralSettingsViewModel.BTHostModeSwitchAction();
        }

        private void combLowerTrigger_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetTriggerMapping();
        }

        private void combUpperTrigger_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetTriggerMapping();
        }

        private void HelpWithGeneralButton_Click(Object sender, RoutedEventArgs e)
        {
            RichTextBox helpFile = new RichTextBox
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                IsReadOnly = true,
                Focusable = true
            };

            // The help text is an RTF file embedded in the entry assembly rather than this
            // library; SelectAll followed by Selection.Load replaces the whole content of the box
            // with it.
            Stream stream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.GeneralSetting.rtf");
            helpFile.SelectAll();
            helpFile.Selection.Load(stream, DataFormats.Rtf);
            HelpDialog.Show(helpFile, "Help with General Settings", false, false);
        }
        /// <summary>
        /// Shows each trigger's enum value as the combo's index, so the combo items must be in
        /// TRIGGER_MAPPING order; for example, an UpperTrigger whose value is 2 selects the third
        /// item. Any failure is swallowed and the previous selections stay.
        /// </summary>
        private void GetTriggerMapping()
        {
            try
            {
                if (Globals.SelectedReader != null)
                {
                    (Globals.SelectedReader as HHReader).ClearUnreadReaderResponses();
                    // The selected reader must be an HHReader that is also an HHReaderEx, whose
                    // reader field is the SDK object the library utility takes; any other type
                    // throws and the catch below absorbs it.
                    TriggerMapping objTrigger = RFIDLibraryUtility.GetTriggerMapping(((HHReaderEx)(Globals.SelectedReader as HHReader)).reader);

                    combUpperTrigger.SelectedIndex = (int)objTrigger.UpperTrigger;
                    combLowerTrigger.SelectedIndex = (int)objTrigger.LowerTrigger;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Both triggers are always sent together, so changing one combo re-sends the other's
        /// current value as well. Nothing is sent while either combo has no selection (index -1),
        /// and errors are shown to the user instead of being swallowed.
        /// </summary>
        private void SetTriggerMapping()
        {
            try
            {
                if (Globals.SelectedReader != null && combUpperTrigger.SelectedIndex >= 0 && combLowerTrigger.SelectedIndex >= 0)
                {
                    TriggerMapping lTriggerMapping = new TriggerMapping();
                    // Indices map back to enum values by position, the reverse of
                    // GetTriggerMapping; index 1 becomes the member whose value is 1.
                    lTriggerMapping.UpperTrigger = (TRIGGER_MAPPING)combUpperTrigger.SelectedIndex;
                    lTriggerMapping.LowerTrigger = (TRIGGER_MAPPING)combLowerTrigger.SelectedIndex;
                    RFIDLibraryUtility.SetTriggerMapping(((HHReaderEx)(Globals.SelectedReader as HHReader)).reader, lTriggerMapping);
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, "Trigger Mapping", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
            }
        }
    }
}
