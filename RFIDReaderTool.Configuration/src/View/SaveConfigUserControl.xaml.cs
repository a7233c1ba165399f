/*
 * Drives the print, save and reset page for the selected reader. Every instance binds to the
 * single SaveConfigViewModel.StaticInstance and registers itself with it through SetOwner. On
 * load, the control adjusts label text, section margins and panel visibility for the reader type.
 * It enables the save and reset actions only when the reader is connected and no inventory is
 * running. It then refreshes the view model and raises change notifications for two of its
 * properties. The save and JSON buttons forward to view model commands, but only when a reader is
 * selected.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using RFIDReaderTool.Configuration.ViewModel;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for SaveConfigUserControl.xaml
    /// </summary>
    public partial class SaveConfigUserControl : UserControl
    {
        /// <summary>
        /// Stays null if setting up the shared view model in the constructor throws. Each handler
        /// returns early in that case.
        /// </summary>
        private SaveConfigViewModel vm;
        public SaveConfigUserControl()
        {
            this.InitializeComponent();
            try
            {
                // The view model is shared, not created per control, so its state carries over
                // between instances of this page.
                this.vm = SaveConfigViewModel.StaticInstance;
                this.vm.SetOwner(this);
                this.DataContext = this.vm;
            }
            catch { }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null)
                return;
            // MC9190 readers get antenna-specific reset wording. Every other type, and no
            // selection, gets the general reader wording.
            if (Globals.SelectedReader != null && Globals.SelectedReader.ReaderType == Common.Model.READERTYPE.MC9190)
            {
                this.Resettb.Text = "Reset antenna settings to factory defaults:";
            }
            else
            {
                this.Resettb.Text = "Reset reader settings to factory defaults:";
            }
            if (Globals.SelectedReader != null)
            {
                // This is the default label for any selected reader; the handheld branch overrides
                // it.
                this.SaveSettings.Text = "Persist antenna settings on reader:";
                if (Globals.SelectedReader.ReaderType == Common.Model.READERTYPE.FX)
                {
                    // FX layout: negative top margins shift the print and reset sections upward
                    // while the LLRP and reboot panels are collapsed. The other two branches use
                    // positive margins.
                    this.PrintReadertb.Margin = new Thickness(25, -225, 0, 0);
                    this.PrintReaderStack.Margin = new Thickness(25, -230, 0, 0);
                    this.PrintReaderCan.Margin = new Thickness(10, -120, 10, 0);
                    this.Resettb.Margin = new Thickness(25, -255, 0, 0);
                    this.ResetStack.Margin = new Thickness(25, -260, 0, 0);
                    this.ResetCan.Margin = new Thickness(10, -135, 10, 0);
                    this.saveToLlrpPanel.Visibility = Visibility.Collapsed;
                    this.rebootBtnPanel.Visibility = Visibility.Collapsed;
                }
                else if (Globals.SelectedReader.ReaderType == Common.Model.READERTYPE.HH)
                {
                    // Handhelds show the LLRP save panel but hide the reboot panel.
                    this.SaveSettings.Text = "Save config to reader";
                    this.saveToLlrpPanel.Visibility = Visibility.Visible;
                    this.rebootBtnPanel.Visibility = Visibility.Collapsed;
                    this.PrintReadertb.Margin = new Thickness(25, 20, 0, 0);
                    this.PrintReaderStack.Margin = new Thickness(25, 10, 0, 0);
                    this.PrintReaderCan.Margin = new Thickness(10, 0, 10, 0);
                    this.Resettb.Margin = new Thickness(25, 20, 0, 0);
                    this.ResetStack.Margin = new Thickness(25, 10, 0, 0);
                    this.ResetCan.Margin = new Thickness(10, 0, 10, 0);
                    ((HHReader)Globals.SelectedReader).ClearUnreadReaderResponses();
                }
                else
                {
                    // Any type other than FX or HH shows both the LLRP save and reboot panels with
                    // the standard margins.
                    this.saveToLlrpPanel.Visibility = Visibility.Visible;
                    this.rebootBtnPanel.Visibility = Visibility.Visible;
                    this.PrintReadertb.Margin = new Thickness(25, 20, 0, 0);
                    this.PrintReaderStack.Margin = new Thickness(25, 10, 0, 0);
                    this.PrintReaderCan.Margin = new Thickness(10, 0, 10, 0);
                    this.Resettb.Margin = new Thickness(25, 20, 0, 0);
                    this.ResetStack.Margin = new Thickness(25, 10, 0, 0);
                    this.ResetCan.Margin = new Thickness(10, 0, 10, 0);
                }

                // For a disconnected reader, the three actions are disabled and their explanatory
                // labels are shown. For a connected reader, they are enabled only while no
                // inventory is running, and the labels are hidden.
                if (!Globals.SelectedReader.IsConnected)
                {
                    this.FactoryResetBtn.IsEnabled = this.SaveConfigBtn.IsEnabled = this.saveToLlrpPanel.IsEnabled = false;
                    this.lblFactoryReset.Visibility = this.lblSaveConfig.Visibility = this.lblSaveLLRP.Visibility = Visibility.Visible;
                }
                else
                {
                    this.FactoryResetBtn.IsEnabled = this.SaveConfigBtn.IsEnabled = this.saveToLlrpPanel.IsEnabled = !Globals.SelectedReader.IsInventoryRunning;
                    this.lblFactoryReset.Visibility = this.lblSaveConfig.Visibility = this.lblSaveLLRP.Visibility = Visibility.Collapsed;
                }
            }
            // The property names are passed as strings, so they must match the view model's
            // property names exactly for bindings to update.
            this.vm.RefreshViewModel();
            vm.RaisePropertyChanged("isGridEnabled");
            vm.RaisePropertyChanged("isInventoryNotRunning");
        }

        private void HelpWithPrintSaveButton_Click(object sender, RoutedEventArgs e)
        {
            var rtb = new RichTextBox()
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                IsReadOnly = true,
                Focusable = true
            };

            // Load the rtf into the flow document.
            var assembly = Assembly.GetEntryAssembly();
            var resourceStream = assembly.GetManifestResourceStream("RFIDReaderToolUI.Assets.PrintSaveHelp.rtf");

            rtb.SelectAll();
            rtb.Selection.Load(resourceStream, DataFormats.Rtf);

            // Same RTF-in-dialog pattern as the region help, using the print/save resource.
            HelpDialog.Show(rtb, "Help with Print/Save Configuration", showCancel: false);
        }

        private void SaveConfigBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.vm == null)
                return;
            if (Globals.SelectedReader != null)
            {
                // The command runs with a null parameter, and only after the null checks on the
                // view model and the selected reader.
                this.vm.SaveConfigCommand.Execute(null);
            }
        }

        private void GetJsonFile_Click(object sender, RoutedEventArgs e)
        {
            if (this.vm == null)
                return;
            if (Globals.SelectedReader != null)
            {
                // Follows the same guard as SaveConfigBtn_Click before running the JSON file
                // command.
                this.vm.GetJsonFileCommand.Execute(null);
            }
        }
    }
}
