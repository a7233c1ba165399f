/*
 * Edits pre-filter settings through one PreFiltersViewModel created in the constructor. Loading
 * initialises the settings only when the prefilter tab is selected and an idle HH-type reader is
 * chosen; otherwise the control is disabled. The filter check boxes dim their grids when cleared,
 * and the help button shows an embedded RTF document in a dialog. On visibility changes the panel
 * is enabled or disabled from reader state, and hiding it while idle clears the pre-filter.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Configuration.ViewModel;
using RFIDReaderTool.Controls;

namespace RFIDReaderTool.Configuration.View
{
	/// <summary>
	/// Interaction logic for PrefilterUserControl.xaml
	/// </summary>
	public partial class PrefilterUserControl : UserControl
	{
		private PreFiltersViewModel preFiltersViewModel;

		#region Constructor

		public PrefilterUserControl()
		{
			InitializeComponent();
            preFiltersViewModel = new PreFiltersViewModel();
            this.DataContext = preFiltersViewModel;
		}

		#endregion
		#region GUI Helper Functions

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
            // Loaded also fires while another tab is selected, so nothing is done unless the
            // prefilter tab is current and a reader exists.
            if (Globals.SelectedConfigTabItem != "PrefilterTabItem" || Globals.SelectedReader == null)  {return;} 
            // Non-HH readers and busy readers get a disabled control, and LoadInit is skipped.
            if (Globals.SelectedReader.ReaderType != READERTYPE.READERTYPE_HH || Globals.SelectedReader.IsInventoryRunning || Globals.SelectedReader.UpdateInProgress)
			{
				IsEnabled = false;
				return;
			}
			IsEnabled = true;
            ((HHReader)Globals.SelectedReader).ClearUnreadReaderResponses();
            preFiltersViewModel?.LoadInit();
		}

		private void enableFilter1_Click(object sender, RoutedEventArgs e)
		{
			// IsChecked is nullable; only true gives full opacity, while false or null dims the
			// grid to half.
			if (enableFilter1.IsChecked == true)
			{
				gridFilter1.Opacity = 1;
				gridFilter1.Opacity = 1;
			}
			else
			{
				gridFilter1.Opacity = .50;
				gridFilter1.Opacity = .50;
			}
		}

		private void enableFilter2_Click(object sender, RoutedEventArgs e)
		{
			if (enableFilter2.IsChecked == true)
			{
				gridFilter2.Opacity = 1;
				gridFilter2.Opacity = 1;
			}
			else
			{
				gridFilter2.Opacity = .50;
				gridFilter2.Opacity = .50;
			}
		}

		private void enableFilter3_Click(object sender, RoutedEventArgs e)
		{
			if (enableFilter3.IsChecked == true)
			{
				gridFilter3.Opacity = 1;
				gridFilter3.Opacity = 1;
			}
			else
			{
				gridFilter3.Opacity = .50;
				gridFilter3.Opacity = .50;
			}
		}

		private void enableFilter4_Click(object sender, RoutedEventArgs e)
		{
			if (enableFilter4.IsChecked == true)
			{
				gridFilter4.Opacity = 1;
				gridFilter4.Opacity = 1;
			}
			else
			{
				gridFilter4.Opacity = .50;
				gridFilter4.Opacity = .50;
			}
		}

		private void enableFilter2_Unchecked(object sender, RoutedEventArgs e)
		{
		}
		private void enableFilter1_Checked(object sender, RoutedEventArgs e)
		{
		}

        private void HelpWithPreFilterButton_Click(object sender, RoutedEventArgs e)
        {
            // A read-only, transparent, borderless RichTextBox lets the RTF text sit directly on
            // the dialog background.
            var viewer = new RichTextBox
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                IsReadOnly = true,
                Focusable = true,
            };
            // The resource is looked up in the entry assembly, the running executable, not this
            // library, so the name must match the manifest name embedded there.
            Stream manifestResourceStream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.prefliterUI.rtf");
            // Selecting everything first makes Selection.Load replace the whole document with the
            // RTF content.
            viewer.SelectAll();
            viewer.Selection.Load(manifestResourceStream, System.Windows.DataFormats.Rtf);        
            HelpDialog.Show(viewer, "Help with PreFilter Settings", false, false);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // No selected reader always disables the panel, whether it is being shown or hidden.
            if (Globals.SelectedReader != null)
            {
                if (Globals.IsInventoryRunning || (Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress))
                {
                    prefilterPanel.IsEnabled = false;
                }
                else
                {
                    prefilterPanel.IsEnabled = true;
                    // Clearing happens only on hide and only when no inventory or update is
                    // running, so the pre-filter is not kept after leaving the tab.
                    if (!(bool)e.NewValue) // Set preselect filter as not persist
                    {
                        preFiltersViewModel?.SetPreFilter(null);
                    }
                }
            }
            else
            {
                prefilterPanel.IsEnabled = false;
            }
        }

        #endregion
    }
}
