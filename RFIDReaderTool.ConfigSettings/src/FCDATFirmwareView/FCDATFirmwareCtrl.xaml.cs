/*
 * Code-behind for a firmware-update reader list: it passes a select-all click to the view model,
 * sorts the list view when a column header is clicked, and stops resized columns from shrinking
 * below a minimum width set for each column. Sorting keeps the last clicked header and its
 * direction in two fields between clicks. It swaps arrow header templates taken from the control's
 * resources and replaces the sort of the default collection view with one SortDescription. Column
 * minimums are enforced on each thumb drag by matching the header text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.ComponentModel;
using RFIDReaderTool.ConfigSettings.Models;
using System.Windows.Controls.Primitives;

namespace RFIDReaderTool.ConfigSettings.FCDATFirmwareView
{
    /// <summary>
    /// Interaction logic for FCDATFirmwareCtrl.xaml
    /// </summary>
    public partial class FCDATFirmwareCtrl : UserControl
    {
        /// <summary>
        /// Direction of the last sort; it flips when the same header is clicked again and goes back
        /// to Ascending when a different header is clicked.
        /// </summary>
        private ListSortDirection sortDirection;
        /// <summary>
        /// Header sorted last, or null before the first sort; used to spot repeat clicks and to
        /// clear its arrow template when another column takes over.
        /// </summary>
        private GridViewColumnHeader sortColumn;
        public FCDATFirmwareCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless the DataContext is an FCDATFirmwareUpdateViewModel; the view model
        /// does the selecting.
        /// </summary>
        private void AllReaderCheck_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as RFIDReaderTool.ConfigSettings.ViewModels.FCDATFirmwareUpdateViewModel)?.SelectAllReaders();
        }

        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            var clickedHeader = e.OriginalSource as GridViewColumnHeader;

            var property = string.Empty;

            // Clicks on the padding header, which has no Column, and on any header whose text
            // contains "Checked" end here without touching the sort.
            if (clickedHeader == null || clickedHeader.Column == null || 
                clickedHeader.Column.Header == null || clickedHeader.Content.ToString().Contains("Checked"))
            {
                return;
            }

            // Example: clicking IP first sorts ascending; clicking IP again flips to descending;
            // clicking Firmware next clears IP's arrow and sorts Firmware ascending.
            if (this.sortColumn == clickedHeader)
            {
                this.sortDirection = this.sortDirection == ListSortDirection.Ascending ? 
                    ListSortDirection.Descending : ListSortDirection.Ascending;
            }
            else
            {
                // remove arrow from previously sorted header
                if (this.sortColumn != null && this.sortColumn.Column != null)
                {
                    this.sortColumn.Column.HeaderTemplate = null;
                }

                this.sortColumn = clickedHeader;
                this.sortDirection = ListSortDirection.Ascending;

            }

            if (this.sortDirection == ListSortDirection.Ascending)
            {
                // ArrowUp and ArrowDown are expected as DataTemplate resources of this control;
                // the arrow is switched before any sort property is known.
                clickedHeader.Column.HeaderTemplate = this.Resources["ArrowUp"] as DataTemplate;
            }
            else
            {
                clickedHeader.Column.HeaderTemplate = this.Resources["ArrowDown"] as DataTemplate;
            }

            // if binding is by property. not display string, 
            // then use property path for sorting 
            if (this.sortColumn.Column != null)
            {
                // Only a column that uses DisplayMemberBinding gives a path here; template-based
                // columns leave property empty unless the header text below maps them.
                Binding binding = this.sortColumn.Column.DisplayMemberBinding as Binding;
                if (binding != null && binding.Path != null && binding.Path.Path != null)
                {
                    property = binding.Path.Path;
                }
            }

            // map other clicked headers to specific property 
            if (clickedHeader != null &&  
                clickedHeader.Column != null && 
                clickedHeader.Column.Header != null &&
                clickedHeader.Content != null)
            {
                // Header text wins over the binding path: a "Reader Name" column sorts on
                // FriendlyName whatever it is bound to. Headers not listed keep the binding path,
                // if there is one.
                switch (clickedHeader.Content.ToString().Trim())
                {
                    case "Reader Name":
                        property = "FriendlyName";
                        break;
                    case "IP":
                        property = "IP";
                        break;
                    case "Firmware":
                        property = "Firmware";
                        break;
                    case "Update Status":
                        property = "UpdateStatusMessage";
                        break;
                    default:
                        break;
                }

                // With no property found, the existing sort stays as it was, though the arrow
                // template was already switched above.
                if (!string.IsNullOrEmpty(property))
                {
                    // Sorting goes through the default view of the ItemsSource, so any other
                    // control bound to that collection's default view gets the same order;
                    // clearing first keeps a single sort key.
                    ICollectionView view = CollectionViewSource.GetDefaultView(this.updateFirmwareReadersListView.ItemsSource);
                    view.SortDescriptions.Clear();
                    view.SortDescriptions.Add(new SortDescription(property, this.sortDirection));
                    view.Refresh();
                }
            }
        }

        /// <summary>
        /// Runs on each drag step of a header resize thumb; the column can be dragged narrower, but
        /// once its actual width drops below its minimum it is set back to that minimum.
        /// </summary>
        private void connectedReadersListView_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var myThumb = e.OriginalSource as Thumb; //The thumb that is dropped to change column width.
            if (myThumb == null) { return; }

            var myHeader = myThumb.TemplatedParent as GridViewColumnHeader; //Gets ColumnHeader control's instance.
            if (myHeader == null) { return; }

            //Now, the column instance can be retrieved by ColumnHeader.Column.
            if (myHeader != null && myHeader.Content != null)
            {
                // Header text is trimmed and lowercased before matching, so "Update Status " and
                // "update status" reach the same case. Example: dragging Update Status to 200 sets
                // its width back to 260; headers not listed have no minimum.
                switch (myHeader.Content.ToString().Trim().ToLower())
                {
                    case "reader name":
                        if (myHeader.Column.ActualWidth < 150)
                        {
                            myHeader.Column.Width = 150;
                        }
                        break;
                    case "model":
                        if (myHeader.Column.ActualWidth < 50)
                        {
                            myHeader.Column.Width = 50;
                        }
                        break;
                    case "ip":
                        if (myHeader.Column.ActualWidth < 90)
                        {
                            myHeader.Column.Width = 90;
                        }
                        break;
                    case "reader id":
                        if (myHeader.Column.ActualWidth < 110)
                        {
                            myHeader.Column.Width = 110;
                        }
                        break;
                    case "firmware":
                        if (myHeader.Column.ActualWidth < 100)
                        {
                            myHeader.Column.Width = 100;
                        }
                        break;
                    case "serial number":
                        if (myHeader.Column.ActualWidth < 110)
                        {
                            myHeader.Column.Width = 110;
                        }
                        break;
                    case "mfg. date":
                        if (myHeader.Column.ActualWidth < 80)
                        {
                            myHeader.Column.Width = 80;
                        }
                        break;
                    case "locale":
                        if (myHeader.Column.ActualWidth < 90)
                        {
                            myHeader.Column.Width = 90;
                        }
                        break;
                    case "update status":
                        if (myHeader.Column.ActualWidth < 260)
                        {
                            myHeader.Column.Width = 260;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
