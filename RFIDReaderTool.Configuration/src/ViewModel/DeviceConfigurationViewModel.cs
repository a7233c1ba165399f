/*
 * Supplies display data for the device configuration screen: the image path and friendly name of
 * the globally selected reader, plus fixed values for the scanner. The reader-dependent properties
 * are computed on every get and hold no state of their own. RefreshViewModel raises change
 * notifications for them so that bound views read them again. When no reader is selected, the
 * image falls back to a gray placeholder and the name falls back to an empty string.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Configuration.View;
using RFIDReaderTool.ConfigSettings;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace RFIDReaderTool.Configuration.ViewModel
{
    public class DeviceConfigurationViewModel : ViewModelBase
    {
        #region Fields
        private RFIDReaderTool.Configuration.View.DeviceConfiguration _parent;
        #endregion Fields

        #region Construction
        public DeviceConfigurationViewModel()
        {
            InitializeViewModel();
        }
        #endregion Construction

        #region Properties
        public string ImagePath
        {
            get
            {
                
                // Null selection yields the gray placeholder image instead of throwing.
                return RFIDReaderTool.Common.Globals.SelectedReader != null ? Common.Globals.SelectedReader.ImagePath : "/Assets/gray.png";
                
            }
        }
        public string ScannerImagePath
        {
            get
            {
                return "/Assets/RFD8500.png";
            }
        }
        public string FriendlyName
        {
            get { return RFIDReaderTool.Common.Globals.SelectedReader != null ? Common.Globals.SelectedReader.FriendlyName : string.Empty; }
           
        }
        public string ScannerFriendlyName
        {
            get { return "Scanner"; }

        }
        #endregion Properties

        #region Methods
        public void SetOwner(RFIDReaderTool.Configuration.View.DeviceConfiguration owner)
        {
            _parent = owner;
        }
        private void InitializeViewModel()
        { 
        }
        /// <summary>
        /// Only the two reader-dependent properties are re-raised; the scanner values never change.
        /// </summary>
        internal void RefreshViewModel()
        {
            RaisePropertyChanged("ImagePath");
            RaisePropertyChanged("FriendlyName");
        }
        #endregion Methods
    }
}
