/*
 * Shows or hides the serial-port sub-tab based on the selected reader's model, and records which
 * communication sub-tab is selected in a shared global that CommunicationUserControl reads. On
 * load, model names containing 7000 or 7500 hide the serial tab. When the communication tab is the
 * active configuration tab, the first sub-tab is selected and recorded.
 */
using System.Windows;
using System.Windows.Controls;
using RFIDReaderTool.Common;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for CommunicationTabControl.xaml
    /// </summary>
    public partial class CommunicationTabControl : UserControl
    {
        public CommunicationTabControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Globals.SelectedReader == null)
                return;

            if (Globals.SelectedReader.modelName.IndexOf("7000") > -1 || Globals.SelectedReader.modelName.IndexOf("7500") > -1)
            {
                SerialPortConfigurationTabItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                SerialPortConfigurationTabItem.Visibility = Visibility.Visible;
            }

            if (Globals.SelectedConfigTabItem == "CommunicationTabControl")
            {
                SelectedReaderConfigControl.SelectedIndex = 0;
                Globals.SelectedCommunicationSubTabItem = "CommunicationTabItem";
            }
        }

        private void SelectedReaderConfigControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised before the control has loaded are ignored, because the
            // Loaded handler sets the global itself.
            if (!this.IsLoaded)
                return;
            // Stores the Name of the chosen TabItem, which CommunicationUserControl compares with
            // "CommunicationTabItem" before it logs in.
            Globals.SelectedCommunicationSubTabItem = ((TabItem)SelectedReaderConfigControl.SelectedItem).Name;
        }
    }
}
