using RFIDReaderTool.Common;
using RFIDReaderTool.Configuration.ViewModel;
using RFIDReaderTool.Controls;
using System.Windows;
using System.Windows.Controls;
using WPFMessageBox = System.Windows.MessageBox;

namespace RFIDReaderTool.Configuration.View
{
	/// <summary>
	/// Interaction logic for TagReporting.xaml
	/// </summary>
	public partial class TagReporting : UserControl
	{
        public TagReporting()
        {
            this.InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // if it is not TagReporting subtab item no need to load
            if (Globals.SelectedConfigTabItem != "TagReportingTabItem")
            {
                return;
            }

            // Check the connection status of the reader
            if (Globals.SelectedReader == null)
            {
                return;
            }


            try
            {
                //Check the reader is in update mode, if not loaded into ViewModel
                if ((Globals.SelectedReader != null) && !Globals.SelectedReader.UpdateInProgress && !Globals.IsInventoryRunning)
                {
                    // A new view model is created on every load, so the fields reflect the
                    // reader's state each time the tab is shown.
                    TagReportingViewModel Tgrpviewmodel = new TagReportingViewModel();
                    this.DataContext = Tgrpviewmodel;

                    if (Globals.SelectedReader.ReaderType == Common.Model.READERTYPE.HANDHELD)
                    {
                        // A handheld reader without a scanner is forced to resident-only batch
                        // mode. The combo box shows that entry and is then locked.
                        if (Globals.SelectedReader.Scanner == null)
                        {
                            Globals.SelectedReader.Config.BatchModeConfig = Symbol.RFID.SDK.Domain.Reader.BATCH_MODE.RESIDENT_ONLY;
                            combBatchMode.SelectedIndex = (int)Symbol.RFID.SDK.Domain.Reader.BATCH_MODE.RESIDENT_ONLY;
                            combBatchMode.IsEnabled = false;
                        }
                    }
                }
            }
            catch
            {
                MessageBoxEx.Show("Error while loading tag storage settings.", "Error");   
            }
        }

        #region Utility Methods
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Globals.SelectedReader != null)
            {
                // These are the same conditions under which Loaded skips binding, so the panel
                // cannot be edited while it holds no fresh data.
                if (Globals.IsInventoryRunning || Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress)
                {
                    this.TagReportingPanel.IsEnabled = false;
                }
                else
                {
                    this.TagReportingPanel.IsEnabled = true;
                }
            }
            else
            {
                // With no reader selected, the panel is disabled.
                this.TagReportingPanel.IsEnabled = false;
            }

        }
        #endregion

    }
}
