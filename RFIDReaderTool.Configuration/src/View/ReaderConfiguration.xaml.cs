/*
 * Shows the connected readers as a list of clickable items bound to the shared collection in
 * Globals.ConnectedReaders. When the control loads, it queues work at idle priority to place
 * configuration help in the main window's help area. That help text is built once and reused. The
 * instruction line is set right away, based on whether any reader is connected. Clicking a reader
 * item stores that reader as Globals.SelectedReader and asks the parent Configuration to show its
 * initial configuration panel. The offline item instead asks the parent for an offline property
 * grid.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for ReaderConfiguration.xaml
    /// </summary>
    public partial class ReaderConfiguration : UserControl
    {
        /// <summary>
        /// Assigned only when the constructor's parent is a Configuration. Both click handlers call
        /// through it to switch panels.
        /// </summary>
        private Configuration configurationWrapper;

        #region Properties

        public string Title { get; set; }

        /// <summary>
        /// Caches the help RichTextBox, so the RTF resource is read at most once for each instance
        /// of this control.
        /// </summary>
        RichTextBox helpDialog = null;

        #endregion Properties

        #region Constructors

        public ReaderConfiguration(UIElement parent)
        {
            this.InitializeComponent();

            if (parent is Configuration)
            {
                configurationWrapper = (Configuration)parent;
            }

            try
            {
                // DataContext and the list's ItemsSource are the same global collection object, so
                // readers added to or removed from it show up without rebinding.
                this.DataContext = Globals.ConnectedReaders;

                ObservableList<IReader> readers = new ObservableList<IReader>();

                this.readersListView.ItemsSource = (ObservableList<IReader>)this.DataContext;
            }
            catch (Exception ex)
            {
            }
        }

        #endregion Constructors

        #region Private Methods

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // ApplicationIdle priority runs the help setup after pending layout and input
                // work. By then Window.GetWindow can find the hosting window. The instruction text
                // below is set before this callback runs.
                Globals.UIDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    var mainUI = Window.GetWindow(this) as IMainUI;

                    if (mainUI != null)
                    {
                        mainUI.SetHelpWith123RFIDText("Help with Configuration");
                    }

                    if (helpDialog == null)
                    {
                        var richTextBox = new RichTextBox()
                        {
                            Background = Brushes.Transparent,
                            BorderBrush = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            IsReadOnly = true,
                            Width = 640
                        };

                        // Load the rtf into the flow document.
                        var assembly = System.Reflection.Assembly.GetEntryAssembly();
                        // The resource is looked up in the entry assembly, not in this library, so
                        // the name carries the UI assembly's namespace.
                        var resourceStream = assembly.GetManifestResourceStream("RFIDReaderToolUI.Assets.ConfigHelp.rtf");

                        // SelectAll followed by Selection.Load replaces the whole default document
                        // with the RTF content.
                        richTextBox.SelectAll();
                        richTextBox.Selection.Load(resourceStream, DataFormats.Rtf);
                        helpDialog = richTextBox;
                    }

                    if (mainUI != null)
                    {
                        mainUI.SetHelpWith123RFIDContent(helpDialog);
                    }
                }));

                // An empty reader collection gives a red warning. Otherwise the prompt tells the
                // user to click a reader picture.
                if (Globals.ConnectedReaders.Count == 0)
                {
                    this.instructionText.Text = "No readers to configure";
                    this.instructionText.Foreground = Brushes.Red;
                }
                else
                {
                    this.instructionText.Text = "Click picture below to edit reader settings";
                    this.instructionText.Foreground = Brushes.Black;
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion Private Methods

        #region Event Handlers

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Visibility can change before the first load; in that case nothing is refreshed.
            if (!this.IsLoaded) return;

            if (readersListView.Items.Count > 0)
            {
                // Refresh re-reads every item from the collection, so the tiles reflect reader
                // state changed while the control was hidden.
                readersListView.Items.Refresh();
            }
        }

        /// <summary>
        /// Reader item clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void readerItem_Click(object sender, RoutedEventArgs e)
        {
            IReader reader = null;
            // The button's DataContext is the reader bound to that list item. An HHReader is taken
            // as is; anything else is tried as an FxReader, and any other type yields null, so the
            // click does nothing.
            if (((System.Windows.Controls.Button)sender).DataContext is HHReader)
            {
                reader = ((System.Windows.Controls.Button)sender).DataContext as HHReader;
            }
            else
            {
                reader = ((System.Windows.Controls.Button)sender).DataContext as FxReader;
            }
            if (reader != null)
            {
                // The selection is stored before ShowPanel so the panel that opens can read
                // Globals.SelectedReader.
                Globals.SelectedReader = reader;
                configurationWrapper.ShowPanel("InitialConfiguration");
            }
        }

        /// <summary>
        /// Offline scanner item clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OfflineReaderItem_Click(object sender, RoutedEventArgs e)
        {
            configurationWrapper.ShowOfflineGrid("scannerPropertyGrid");
        }

        #endregion Event Handlers

        private void readersListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
