/*
 * Shows the reader-name settings through a NameConfigViewModel. A fresh view model is built on
 * every load, so the text boxes show current values, and the grid is disabled while an inventory
 * or update is running.
 */
using System.Windows;
using System.Windows.Controls;
using RFIDReaderTool.Common;
using RFIDReaderTool.Configuration.ViewModel;

namespace RFIDReaderTool.Configuration.View
{
	/// <summary>
	/// Interaction logic for NameUserControl.xaml
	/// </summary>
	public partial class NameUserControl : UserControl
	{
		NameConfigViewModel viewModel = new NameConfigViewModel();

		public NameUserControl()
		{
			InitializeComponent();
            try
            {
                this.DataContext = viewModel;
            }
            catch { }
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
            try
            {
                // Replacing the view model and calling UpdateTarget forces both bound text boxes
                // to re-read their source values rather than keep stale text.
                viewModel = new NameConfigViewModel();
                this.DataContext = viewModel;
                nameTB.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                txtUserEntry2.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            }
            catch { }
        }

		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Runs only when the control becomes visible; hiding it leaves IsEnabled unchanged.
			if ((bool) e.NewValue)
			{
				// && binds tighter than ||, so the grid is disabled if inventory is running, or if
				// a selected reader is mid-update.
				if (Globals.IsInventoryRunning || Globals.SelectedReader != null && Globals.SelectedReader.UpdateInProgress)
					ConfigNameGrid.IsEnabled = false;
				else
					ConfigNameGrid.IsEnabled = true;
			}

		}
	}
}
