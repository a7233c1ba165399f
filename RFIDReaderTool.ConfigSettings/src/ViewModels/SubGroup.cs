/*
 * Three nested node types make up the settings tree: SubGroup holds parameters and DetailGroups,
 * DetailGroup holds parameters and DetailGroupLevel2 items, and DetailGroupLevel2 holds only
 * parameters. Each reports Visible from the Visible flag of its CurrentGroup and counts as visible
 * when none is set. Only SubGroup raises change notifications, and only for IsSelected. Visible is
 * computed on each read and raises no event, so a changed Group flag shows only when a binding
 * reads the property again.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using RFIDReaderTool.ConfigSettings.Models;

namespace RFIDReaderTool.ConfigSettings.ViewModels
{
    public class SubGroup : INotifyPropertyChanged
    {
        public Group CurrentGroup { get; set; }

        public string SubGroupDesc { get; set; }

        /// <summary>
        /// Maps the catalog group's flag to WPF visibility: true gives Visible and false gives
        /// Collapsed, so a hidden subgroup takes up no layout space.
        /// </summary>
        public Visibility Visible {
            get
            {
                if(CurrentGroup == null)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return CurrentGroup.Visible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name = null)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged();
            }
        }

        // Dynamic Data 
        public ObservableCollection<Parameter> ScnParams { get; set; }

        public ObservableCollection<DetailGroup> DetailGroups { get; set; }
    }

    /// <summary>
    /// Implements no INotifyPropertyChanged, so replacing any of its properties raises nothing for
    /// bindings.
    /// </summary>
    public class DetailGroup
    {
        public Group CurrentGroup { get; set; }

        public string SubGroupDesc { get; set; }

        public Visibility Visible
        {
            get
            {
                if (CurrentGroup == null)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return CurrentGroup.Visible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        // Dynamic Data 
        public ObservableCollection<Parameter> ScnParams { get; set; }

        public ObservableCollection<DetailGroupLevel2> DetailLevel2Groups { get; set; }
    }

    /// <summary>
    /// Deepest node; its ScnParams can also hold parameters from one level further down the
    /// catalog, merged in by LoadPlugInSettings.
    /// </summary>
    public class DetailGroupLevel2
    {
        public Group CurrentGroup { get; set; }

        public string SubGroupDesc { get; set; }

        public Visibility Visible
        {
            get
            {
                if (CurrentGroup == null)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return CurrentGroup.Visible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public ObservableCollection<Parameter> ScnParams { get; set; }
    }
}
