using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ReaderDiscovery.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RFIDReaderTool.ReaderDiscovery.Model
{
    /// <summary>
    /// Row for one discovered reader. Several properties are looked up live in
    /// Globals.ConnectedReaders or Globals.AvailableReaders by matching trimmed IP, so IP must be
    /// set before they are read, or the lookups throw.
    /// </summary>
    public class ReaderModel : ObservableObject
    {
        #region DataMembers

        /// <summary>
        /// Used by the IsEnabled setter to tell the view model that the enabled state changed.
        /// </summary>
        ReaderDiscoveryViewModel disocveryViewModel;
        string _firmware;
        bool isConnect;

        /// <summary>
        /// Constructor for ReaderModel
        /// </summary>
        /// <param name="viewModel"></param>
        public ReaderModel(ReaderDiscoveryViewModel viewModel)
        {
            disocveryViewModel = viewModel;
        }

        #endregion
        #region Properties

        /// <summary>
        /// For getting the ReaderType such as Net or ComPort
        /// </summary>
        public ReaderDiscoveryType ReaderDiscoveryType { get; set; }

        /// <summary>
        /// For getting FriendlyName
        /// </summary>
        public string FriendlyName { get; set; }

        /// <summary>
        /// For getting ReaderHostName
        /// </summary>
        public string ReaderHostName { get; set; }

        /// <summary>
        /// For getting ReaderType
        /// </summary>
        public READERTYPE ReaderType { get; set; }

        /// <summary>
        /// For getting ReaderHostNameVisibility Type
        /// </summary>
        public Visibility ReaderHostNameVisibility
        {
            get
            {
                // The host name is hidden when it only repeats the friendly name or is empty; a
                // null host name that differs from the friendly name still counts as visible.
                if (ReaderHostName == FriendlyName || ReaderHostName == "")
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// For getting ReaderIP Address
        /// </summary>
        public string ReaderNetworkIPAddress { get; set; }

        /// <summary>
        /// For getting Model
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// For getting IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// For getting Firmware
        /// </summary>
        public string Firmware
        {
            get
            {
                // A connected reader with the same trimmed IP overrides the stored firmware, but
                // only when its firmware is non-empty; the value found is also written back into
                // _firmware.
                if (Globals.ConnectedReaders != null && Globals.ConnectedReaders.Any() && Globals.ConnectedReaders.Count(x => x.IP.Trim() == IP.Trim()) > 0)
                {
                    if (Globals.ConnectedReaders.First(x => x.IP.Trim() == IP.Trim()).Firmware.Length > 0)
                    {
                        _firmware = Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == IP.Trim()).Firmware;
                    }
                }

                return _firmware;
            }
            // This value is returned only while no connected reader with a non-empty firmware
            // matches the IP.
            set { _firmware = value; }
        }

        /// <summary>
        /// For getting IsConnected value
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return isConnect;
            }
            set
            {
                isConnect = value;
                // Raises a notification on every set, even when the value is unchanged.
                RaisePropertyChanged("IsConnected");
            }
        }

        public bool IsRMConnected { get; set; }

        /// <summary>
        /// For getting Serial Number
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// For geeting Manufacturing Date
        /// </summary>
        public string ManufactureDate { get; set; }

        /// <summary>
        /// For getting BluetoothIcon Path
        /// </summary>
        public string BluetoothImage
        {
            get
            {
                return "/Assets/Bluetoothicon.png";
            }
        }

        /// <summary>
        /// For getting NetworkIcon Path
        /// </summary>
        public string NetworkImage
        {
            get
            {
                return "/Assets/networkImage.png";
            }
        }

        /// <summary>
        /// For getting Available Antenna Count
        /// </summary>
        public int AvailabvleAntennasCount { get; set; }

        /// <summary>
        /// For getting Antennas
        /// </summary>
        public string Antennas { get; set; }

        /// <summary>
        /// For getting Connected Antennas list
        /// </summary>
        public List<AntennaInfo> ConnectedAntennas { get; set; }

        /// <summary>
        /// For getting Country Code
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// For getting IsEnabledValidation value
        /// </summary>
        public bool IsEnabledValidation { get; set; }

        /// <summary>
        /// For getting IsHIDModeEnabled 
        /// </summary>
        public bool IsHIDModeEnabled { get; set; }

        /// <summary>
        /// For getting NoUpdateInProgress Value
        /// </summary>
        public bool NoUpdateInProgress
        {
            get
            {
                // Connected readers take precedence over available ones; with no match in either
                // list the result is false.
                if (Globals.ConnectedReaders != null && Globals.ConnectedReaders.Any() && Globals.ConnectedReaders.Count(x => x.IP.Trim() == IP.Trim()) > 0)
                {
                    return Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == IP.Trim()).NoUpdateInProgress;
                }
                else if (Globals.AvailableReaders != null && Globals.AvailableReaders.Any() && Globals.AvailableReaders.Count(x => x.IP.Trim() == IP.Trim()) > 0)
                {
                    return Globals.AvailableReaders.FirstOrDefault(x => x.IP.Trim() == IP.Trim()).NoUpdateInProgress;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// For getting IsGridEnabled value
        /// </summary>
        public bool IsGridEnabled
        {
            get
            {
                // Reads the global flag on every get; this property raises no change notification
                // of its own.
                return !Globals.IsInventoryRunning;
            }
        }

        /// <summary>
        /// For getting IsEnabled value
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (Globals.ConnectedReaders != null && Globals.ConnectedReaders.Any() && Globals.ConnectedReaders.Count(x => x.IP.Trim() == IP.Trim()) > 0)
                {
                    // Enabled state lives on the matching connected reader, not on this row, so a
                    // reader that is not connected always reads false.
                    return Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == IP.Trim()).IsEnabled;
                }
                return false;
            }
            set
            {
                // With no connected reader for this IP the value is dropped and no notification is
                // raised.
                if (Globals.ConnectedReaders != null && Globals.ConnectedReaders.Any() && Globals.ConnectedReaders.Count(x => x.IP.Trim() == IP.Trim()) > 0)
                {
                    Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == IP.Trim()).IsEnabled = value;
                    disocveryViewModel.RaiseIsEnableChange();
                    // IsEnabledWithRM comes from the same connected reader, so it is refreshed
                    // together with IsEnabled.
                    RaisePropertyChanged("IsEnabledWithRM");
                }
            }
        }

        /// <summary>
        /// For getting IsEnabledWithRM value
        /// </summary>
        public bool IsEnabledWithRM
        {
            get
            {
                if (Globals.ConnectedReaders != null && Globals.ConnectedReaders.Any() && Globals.ConnectedReaders.Count(x => x.IP.Trim() == IP.Trim()) > 0)
                {
                    return Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == IP.Trim()).IsEnabledWithRM;
                }
                return false;
            }
        }

        /// <summary>
        /// For getting IPNumber
        /// </summary>
        public double IPNumber
        {
            get
            {
                if (!string.IsNullOrEmpty(IP))
                {
                    return Convert.ToDouble(IP.Replace(".", string.Empty).Trim());
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// For getting Connection Icon Path
        /// </summary>
        public string ConnectionIcon
        {
            get
            {
                return "/Assets/rmOnly.png";
            }
        }

        /// <summary>
        /// For getting Connection ToolTip
        /// </summary>
        public string ConnectionToolTip
        {
            get
            {
                return "RM only Connection";
            }
        }

        /// <summary>
        /// For getting Antennas Count
        /// </summary>
        public int AntennaCount
        {            
            get
            {
                // Throws when ConnectedAntennas has not been assigned.
                return ConnectedAntennas.Count;
            }
        }

        /// <summary>
        /// For getting IsRegionNotSet value
        /// </summary>
        public bool IsRegionNotSet { get; set; }

        /// <summary>
        /// For getting ReaderID
        /// </summary>
        public string ReaderID { get; set; }
        #endregion

        #region  Methods
        /// <summary>
        /// For Updating ReaderName
        /// </summary>
        /// <param name="readerName"></param>
        public void UpdateReaderName(string readerName)
        {
            FriendlyName = readerName;
        }

        /// <summary>
        /// For updating RegionNotSet 
        /// </summary>
        public void UpdateRegionNotSet()
        {
            IsRegionNotSet = true;
            // The property is auto-implemented, so the notification has to be raised here for
            // bound views to update.
            RaisePropertyChanged("IsRegionNotSet");
        }

        /// <summary>
        /// For Upadting RegionSet
        /// </summary>
        public void UpdateRegionSet()
        {
            IsRegionNotSet = false;
            RaisePropertyChanged("IsRegionNotSet");
        }
        #endregion
    }

    /// <summary>
    /// For AntennaInfo object 
    /// </summary>
    public class AntennaInfo
    {
        /// <summary>
        /// For getting Antennas ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// For getting IsConnected value
        /// </summary>
        public bool IsConnected { get; set; }
    }
}
