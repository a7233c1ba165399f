/*
 * Backs a reader-profile picker. It offers a fixed list of combo box items, holds the chosen
 * profile name, and exposes an Apply command whose enabled state depends on the item passed as the
 * command parameter. The Apply command is built on first access and the same instance is returned
 * afterwards. Its can-execute check accepts only a ComboBoxItem whose Tag text is non-empty. A
 * shared instance is available through a static property, and the public constructor still allows
 * separate instances.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.Configuration.ViewModel
{
    public class LoadReaderProfileViewModel : ViewModelBase
    {
        #region
        /// <summary>
        /// Created once when the class is first used, and Instance returns this same object on
        /// every read.
        /// </summary>
        private static readonly LoadReaderProfileViewModel _instance = new LoadReaderProfileViewModel();

        public static LoadReaderProfileViewModel Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Stays null until ApplyButton_Command is first read, then is kept for every later read.
        /// </summary>
        DelegateCommand _applyCommand;

        #endregion

        #region Constructor
        public LoadReaderProfileViewModel()
        {
            InitializeViewModel();
        }

        #endregion

        #region Methods

        private void InitializeViewModel() 
        {
           
        }

        #endregion

        #region Commands
        public ICommand ApplyButton_Command
        {
            get
            {
                if (_applyCommand == null)
                    _applyCommand = new DelegateCommand(param => this.OnApplyButton_Command(param), param => this.EnableApplyButton_Command(param));
                return _applyCommand;
            }
        }

        private void OnApplyButton_Command(object commandParameter)
        {
        }

        /// <summary>
        /// Returns false for a parameter that is not a ComboBoxItem or whose Tag text is empty.
        /// With the list below, "test" enables Apply, while "non-item" and the hidden first entry
        /// do not.
        /// </summary>
        private bool EnableApplyButton_Command(object commandParameter)
        {
            ComboBoxItem selectedProfile = commandParameter as ComboBoxItem;

            if (selectedProfile == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(selectedProfile.Tag.ToString()))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Properties


        public List<ComboBoxItem> ReaderProfilesList
        {
            get
            {

                // A new list of new items is built on every read, so selection state set on items
                // from an earlier read is not carried over.
                List<ComboBoxItem> list = new List<ComboBoxItem>();

                // Placeholder entry: collapsed, disabled and with an empty Tag, so it is neither
                // shown nor able to enable Apply.
                ComboBoxItem item = new ComboBoxItem();
                item.Content = "Prompt for profile";
                item.Tag = "";
                item.IsEnabled = false;
                item.IsSelected = false;
                item.Visibility = System.Windows.Visibility.Collapsed;
                list.Add(item);

                item = new ComboBoxItem();
                item.Content = "test";
                item.Tag = "test";
                item.IsEnabled = true;
                item.IsSelected = false;
                item.Visibility = System.Windows.Visibility.Visible;
                list.Add(item);

                item = new ComboBoxItem();
                item.Content = "non-item";
                item.Tag = "";
                item.IsEnabled = true;
                item.IsSelected = false;
                item.Visibility = System.Windows.Visibility.Visible;
                list.Add(item);

                return list;                
            }
        }

        private string _selectedProfile = "";
        public string SelectedProfile
        {
            get { return _selectedProfile; }
            set
            {
                // Stores the value through the base class's SetProperty, passing the property name
                // "SelectedProfile".
                SetProperty<string>(ref _selectedProfile, value, "SelectedProfile");
            }
        }

        #endregion

    }
}
