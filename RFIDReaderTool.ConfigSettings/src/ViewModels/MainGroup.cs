/*
 * One top-level entry in the settings navigation: a title, a longer description, a selection flag
 * that notifies on change, and the SubGroups shown beneath it, which stay null for placeholder
 * entries. OnPropertyChanged passes a null name unless given one, and WPF treats that as all
 * properties changed.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace RFIDReaderTool.ConfigSettings.ViewModels
{
    public class MainGroup : INotifyPropertyChanged
    {
        public string MainGroupDesc { get; set; }

        public string MainGroupDetailDesc { get; set; }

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
        public ObservableCollection<SubGroup> SubGroups { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name = null)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
