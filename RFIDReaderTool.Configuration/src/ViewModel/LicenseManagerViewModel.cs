/*
 * Backs a license manager screen that acquires or returns licenses on the currently selected RFID
 * reader, either online against a licensing server or offline from a license file. Combo-box
 * selections for operation, online/offline mode and server type feed setters and commands. These
 * switch which input grid is visible, fill in the server URL and set the install and device flags.
 * The activate command runs Activate on a background task, which validates inputs, calls the
 * reader, reloads the license list through LoadGrid and judges success by whether the license
 * count rose or fell. Messages from that worker go through a dispatcher, and IsBusy toggles
 * DisableUI around the work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using rfid.api;

namespace RFIDReaderTool.Configuration.ViewModel
{
    public class LicenseManagerViewModel : ViewModelBase
    {
        /// <summary>
        /// Caption text for the action button; the constructor sets it to "Activate" and no other
        /// code in this class assigns it.
        /// </summary>
        string _activateReturn;
        public string ActivateReturn
        {
            get { return _activateReturn; }
            set
            {
                _activateReturn = value;
                RaisePropertyChanged("ActivateReturn");
            }
        }

        /// <summary>
        /// License list shown in the grid, null until the first load. LoadGrid replaces it with a
        /// new collection on each reload, and Activate compares its Count before and after a reader
        /// call to decide success.
        /// </summary>
        ObservableCollection<LicenseInfo> _availableLicense;
        public ObservableCollection<LicenseInfo> AvailableLicense
        {
            get { return _availableLicense; }
            set
            {
                _availableLicense = value;
                RaisePropertyChanged("AvailableLicense");
            }
        }
       
        /// <summary>
        /// Operation choices "Acquire" and "Return", fixed in the constructor; index 0 is the
        /// default.
        /// </summary>
        ObservableCollection<string> _cbLicenseOperation;
        public ObservableCollection<string> CbLicenceOperation
        {
            get { return _cbLicenseOperation; }
            set
            {
                _cbLicenseOperation = value;
                RaisePropertyChanged("CbLicenceOperation");
            }
        }
        /// <summary>
        /// Mode choices "ON-Line" and "OFF-Line"; index 0, ON-Line, is the mode that Return and the
        /// operation handler fall back to.
        /// </summary>
        ObservableCollection<string> _cbLicenseDevice;
        public ObservableCollection<string> CbLicenceDevice
        {
            get { return _cbLicenseDevice; }
            set
            {
                _cbLicenseDevice = value;
                RaisePropertyChanged("CbLicenceDevice");
            }
        }
        /// <summary>
        /// Server choices whose text CbServerType matches by substring to pick a URL.
        /// </summary>
        ObservableCollection<string> _cbServerLicense;
        public ObservableCollection<string> CbServerLicense
        {
            get { return _cbServerLicense; }
            set
            {
                _cbServerLicense = value;
                RaisePropertyChanged("CbServerLicense");
            }
        }
        /// <summary>
        /// Bound command run when the operation combo changes; its parameter is the chosen
        /// operation string.
        /// </summary>
        private ICommand cbLicenseSelectionChanged;
        public ICommand CbLicenseSelectionChanged
        {
            get { return cbLicenseSelectionChanged; }
            set
            {
                cbLicenseSelectionChanged = value;
                RaisePropertyChanged("CbLicenseSelectionChanged");
            }
        }
        private ICommand cbDeviceLicenseSelectionChanged;
        public ICommand CbDeviceLicenseSelectionChanged
        {
            get { return cbDeviceLicenseSelectionChanged; }
            set
            {
                cbDeviceLicenseSelectionChanged = value;
                RaisePropertyChanged("CbDeviceLicenseSelectionChanged");
            }
        }
        /// <summary>
        /// Setting "Return" shows the online grid and forces the mode back to ON-Line, since
        /// Activate sends a return through the server URL and activation ID. A null value throws on
        /// the Equals call.
        /// </summary>
        string cbLicenseSelectedValue;
        public string CbLicenseSelectedValue
        {
            get { return cbLicenseSelectedValue; }
            set
            {
                cbLicenseSelectedValue = value;
                RaisePropertyChanged("CbLicenseSelectedValue");
                if (CbLicenseSelectedValue.Equals("Return"))
                {
                    GridOffline = Visibility.Hidden;
                    GridOnline = Visibility.Visible;
                    CbDeviceSelectedItem = CbLicenceDevice[0];
                }
            }
        }
        /// <summary>
        /// Activate reads this selection through its backing field; the constructor starts it at
        /// "Acquire".
        /// </summary>
        string cbLicenseSelectedItem;
        public string CbLicenseSelectedItem
        {
            get { return cbLicenseSelectedItem; }
            set
            {
                cbLicenseSelectedItem = value;
                RaisePropertyChanged("CbLicenseSelectedItem");
            if (CbLicenceOperation.Equals("Return"))
            {
                GridOffline = Visibility.Hidden;
                GridOnline = Visibility.Visible;
                CbDeviceSelectedItem = CbLicenceDevice[0];
            }
            }
        }

        /// <summary>
        /// Visibility of the online inputs; the handlers below always set it together with
        /// GridOffline, to the opposite value.
        /// </summary>
        Visibility gridOnline;
        public Visibility GridOnline
        {
            get { return gridOnline; }
            set
            {
                gridOnline = value;
                RaisePropertyChanged("GridOnline");

                if(_cbLicenseOperation.Equals("Return"))
                {
                    GridOnline = Visibility.Visible;
                    GridOffline = Visibility.Hidden;
                }
              }
        }
        Visibility gridOffline;
        public Visibility GridOffline
        {
            get { return gridOffline; }
            set
            {
                gridOffline = value;
                RaisePropertyChanged("GridOffline");
            }
        }

        /// <summary>
        /// Passed to both ActivateOnline and ActivateOffline; CbLicenseSelectionChange sets it true
        /// for Acquire and false for Return.
        /// </summary>
        bool isinstallrun;
        public bool IsInstallRun
        {
            get { return isinstallrun; }
            set
            {
                isinstallrun = value;
                RaisePropertyChanged("IsInstallRun");
            }
        }
        bool chkChecked;
        public bool ChkChecked
        {
            get { return chkChecked; }
            set
            {
                chkChecked = value;
                RaisePropertyChanged("ChkChecked");
            }
        }
        /// <summary>
        /// The constructor sets it true, and the operation handler sets it true for Acquire and
        /// false for Return.
        /// </summary>
        bool cbDeviceDisabled;
        public bool CbDeviceDisabled
        {
            get { return cbDeviceDisabled; }
            set
            {
                cbDeviceDisabled = value;
                RaisePropertyChanged("CbDeviceDisabled");
            }
        }

        /// <summary>
        /// Path picked in the file dialog; the offline branch of Activate refuses to run while it
        /// is null.
        /// </summary>
        string openFilePath;
        public string OpenFilePath
        {
            get { return openFilePath; }
            set
            {
                openFilePath = value;
                RaisePropertyChanged("OpenFilePath");
            }
        }
        /// <summary>
        /// Filled in from CbServerType or typed by the user; Activate rejects an empty value before
        /// calling the reader.
        /// </summary>
        string serverURL;
        public string ServerURL
        {
            get { return serverURL; }
            set
            {
                serverURL = value;
                RaisePropertyChanged("ServerURL");
            }
        }
        /// <summary>
        /// Activation ID sent with online acquire and with return; Activate rejects null or empty
        /// values.
        /// </summary>
        string activationID;
        public string ActivationID
        {
            get { return activationID; }
            set
            {
                activationID = value;
                RaisePropertyChanged("ActivationID");
            }
        }

        /// <summary>
        /// Setting the mode swaps the visible grid at once through CbDeviceLicenseSelectionChange,
        /// before the change notification is raised.
        /// </summary>
        string cbDeviceSelectedItem;
        public string CbDeviceSelectedItem
        {
            get
            {
                return cbDeviceSelectedItem;
            }
            set
            {
                cbDeviceSelectedItem = value;
                CbDeviceLicenseSelectionChange(cbDeviceSelectedItem);
                RaisePropertyChanged("CbDeviceSelectedItem");
            }
        }
        private ICommand activateLicense;
        public ICommand ActivateLicense
        {
            get
            {
                // A new DelegateCommand is built on every read of this property; the field only
                // keeps the latest one.
                return activateLicense = new DelegateCommand(ActivateAction);
            }
        }
        private ICommand selectFilePath;
        public ICommand SelectFiletPath
        {
            get
            {
                return selectFilePath = new DelegateCommand(OpenFileDocPath);
            }
        }
        /// <summary>
        /// Written only through IsBusy, which stores the negation of its argument, so it is true
        /// while idle and false while work runs.
        /// </summary>
        public bool DisableUI { get; set; }

        string cbServerType;
        public string CbServerType
        {
            get
            {
                return cbServerType;
            }
            set
            {
                cbServerType = value;
                // The URL is chosen by substring: text containing "Production" gets the production
                // endpoint, text containing "UAT" gets the test endpoint, and anything else clears
                // the URL for the user to type. For example, "Local License Server" contains
                // neither and leaves ServerURL empty.
                if (CbServerType.Contains("Production"))
                {
                    ServerURL = "https://licensing.example/flexnet/deviceservices";
                }
                else if (CbServerType.Contains("UAT"))
                {
                    ServerURL = "https://licensing-uat.example/flexnet/deviceservices";
                }
                else
                {
                    ServerURL = "";
                }
                RaisePropertyChanged("CbServerType");
            }
        }
        /// <summary>
        /// The collections are created before any selection is assigned. The selection setters and
        /// the handlers they call index CbLicenceDevice and read _cbLicenseOperation, so assigning
        /// selections first would throw.
        /// </summary>
        public LicenseManagerViewModel()
        {
            // Command fields are assigned directly, so no change notification is raised for them
            // here.
            cbLicenseSelectionChanged = new DelegateCommand(CbLicenseSelectionChange);
            cbDeviceLicenseSelectionChanged = new DelegateCommand(CbDeviceLicenseSelectionChange);

            _cbLicenseOperation = new ObservableCollection<string>
            {
                "Acquire",
                "Return"
            };

            _cbLicenseDevice = new ObservableCollection<string>
            {
                "ON-Line",
                "OFF-Line"
            };

            _cbServerLicense = new ObservableCollection<string>
            {
                "UAT Server",
                "Production Server",
                "Local License Server"
            };

            CbLicenseSelectedItem = CbLicenceOperation[0];
            CbDeviceSelectedItem = CbLicenceDevice[0];
            // Index 2 is "Local License Server", so the form starts with an empty server URL.
            CbServerType = CbServerLicense[2];
            CbDeviceDisabled = true;
            IsInstallRun = true;
            ActivateReturn = "Activate";
            // Leaves the view model idle, with DisableUI true.
            IsBusy(false);
        }
        /// <summary>
        /// Shows the standard file dialog and stores the path only when the user confirms; any
        /// exception is shown in a message box.
        /// </summary>
        public void OpenFileDocPath(object commandParameter = null)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                bool? result = dialog.ShowDialog();
                if (result == true)
                {
                    OpenFilePath = dialog.FileName;
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, "Message");
            }

        }
        /// <summary>
        /// Loads the license list on a thread-pool task so the caller returns at once; LoadGrid
        /// marshals each add to the UI dispatcher.
        /// </summary>
        public void LoadInit()
        {
            Task.Factory.StartNew(() =>
            {
                LoadGrid();
            });
        }
        /// <summary>
        /// Both Acquire and Return show the online grid and reset the mode to ON-Line, and only
        /// Acquire sets IsInstallRun and CbDeviceDisabled to true. Other strings change nothing; a
        /// null parameter throws inside the try and is logged and reported in a popup.
        /// </summary>
        void CbLicenseSelectionChange(object parameter = null)
        {
            try
            {
                if (parameter.Equals("Return") || parameter.Equals("Acquire"))
                {
                    GridOnline = Visibility.Visible;
                    GridOffline = Visibility.Hidden;
                    CbDeviceSelectedItem = CbLicenceDevice[0];
                    IsInstallRun = parameter.Equals("Acquire") ? true : false;
                    CbDeviceDisabled = parameter.Equals("Acquire") ? true : false;
                }
            }
            catch (Exception ex)
            {
                Globals.Log("Errors in License Manager " + ex.Message);
                PopupLMStatus("Error in License Selection Changed");
            }
        }
        /// <summary>
        /// Shows exactly one of the two grids for "OFF-Line" or "ON-Line". Any other string leaves
        /// both as they are, and null is caught, logged and shown in a popup.
        /// </summary>
        void CbDeviceLicenseSelectionChange(object parameter = null)
        {
            try
            {
                if (parameter.Equals("OFF-Line"))
                {
                    GridOnline = Visibility.Hidden;
                    GridOffline = Visibility.Visible;
                }
                else if (parameter.Equals("ON-Line"))
                {
                    GridOnline = Visibility.Visible;
                    GridOffline = Visibility.Hidden;
                }

            }
            catch (Exception ex)
            {
                Globals.Log("Errors in License Manager " + ex.Message);
                PopupLMStatus("Error in Device License Selection Changed");
            }
        }
        /// <summary>
        /// Runs Activate on a background task so the UI thread is not blocked; results reach the
        /// user through ShowMessage.
        /// </summary>
        void ActivateAction(object commandParameter = null)
        {
            Task.Factory.StartNew(() =>
            {
                Activate(commandParameter);
            });
        }
        /// <summary>
        /// Dispatches on the operation and the mode, and every path that calls the reader then
        /// reloads the license list and judges the outcome only by the count.
        /// </summary>
        void Activate(object commandParameter = null)
        {   
            // Count snapshot taken before the reader call, with a missing list counted as zero.
            // For example, 3 before and 2 after a return is success, and 3 before and 4 after an
            // acquire is success. An unchanged 3 is a failure either way.
            int licenseCountBefore = AvailableLicense != null ? AvailableLicense.Count : 0;
            IsBusy(true);
            try
            {
                IReader reader = Globals.SelectedReader;

                // Return is tested first, so a return always uses the server URL and activation
                // ID, whatever the mode.
                if (cbLicenseSelectedItem.Equals("Return"))
                {
                    try
                    {
                        // Each early exit clears the busy state itself, because the return skips
                        // the IsBusy(false) at the end of the method.
                        if (ServerURL.Equals(null) || ServerURL.Equals(""))
                        {
                            ShowMessage("Please input valid Server URL.", "Error");
                            IsBusy(false);
                            return;
                        }

                        if (ActivationID == null || ActivationID.Equals(""))
                        {
                            ShowMessage("Please input valid Activation ID.", "Error");
                            IsBusy(false);
                            return;
                        }

                        reader.Return(ServerURL, ActivationID);
                        // The reload replaces AvailableLicense, so the comparison below reads the
                        // fresh list; when the list is still null, no message is shown.
                        LoadGrid();
                        if (AvailableLicense != null)
                        {
                            // return licence success
                            if (AvailableLicense.Count < licenseCountBefore)
                            {
                                ShowMessage("Return License has been successfully updated.", "License Manager");
                            }
                            else
                            {
                                ShowMessage("Return License updation is Failed!", "Error");
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Globals.Log("Errors in License Manager " + ex.Message);
                        ShowMessage("Return License updation is Failed!", "Error");
                    }
                }
                else if (cbDeviceSelectedItem.Equals("OFF-Line") == false)
                {
                    if (ServerURL.Equals(null) || ServerURL.Equals(""))
                    {
                        ShowMessage("Please input valid Server URL.", "Error");
                        IsBusy(false);
                        return;
                    }

                    if (ActivationID == null || ActivationID.Equals(""))
                    {
                        ShowMessage("Please input valid Activation ID.", "Error");
                        IsBusy(false);
                        return;
                    }

                    if (ServerURL.Equals(null) == false && ActivationID.Equals(null) == false || ActivationID.Length <= 39)
                    {
                        // With the fixed combo values, this is Acquire in ON-Line mode.
                        if (cbLicenseSelectedItem.Equals("Acquire") && cbDeviceSelectedItem.Contains("ON-Line"))
                        {
                            try
                            {
                                // The selected server type text is passed along with the URL, the
                                // activation ID and the install flag.
                                reader.ActivateOnline(cbServerType, ServerURL, ActivationID, IsInstallRun);
                                LoadGrid();
                                if (AvailableLicense != null)
                                {
                                    if (AvailableLicense.Count > licenseCountBefore)
                                    {
                                        ShowMessage("Acquire License has been successfully updated.", "License Manager");
                                    }
                                    else
                                    {
                                        ShowMessage("License activation failed!", "Error");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Globals.Log("Errors in License Manager " + ex.Message);
                                ShowMessage("License activation failed!", "Error");
                            }
                        }
                    }
                }
                else if(cbDeviceSelectedItem.Equals("OFF-Line") == true )
                {
                    if (cbLicenseSelectedItem.Equals("Acquire") && CbDeviceSelectedItem.Equals("OFF-Line") || (cbLicenseSelectedItem.Equals("Return")))
                    {
                        try
                        {
                            // Only null is rejected; any other path goes to the reader, and an
                            // exception from it is handled by the catch below.
                            if(OpenFilePath == null)
                            {
                                ShowMessage("Please select valid license .bin file!", "Error");
                                IsBusy(false);
                                return;
                            }
                            reader.ActivateOffline(OpenFilePath, IsInstallRun);
                            LoadGrid();
                            if (AvailableLicense != null)
                            {
                                if (AvailableLicense.Count > licenseCountBefore)
                                {
                                    ShowMessage("Acquire License has been successfully updated.", "License Manager");
                                }
                                else
                                {
                                    ShowMessage("License activation failed!", "Error");
                                }
                            }
                        }
                        catch
                        {
                            // A failure of the offline call is not reported directly. The list is
                            // reloaded and the count decides, so an activation that took effect
                            // before the exception is still reported as success.
                            try
                            {
                                LoadGrid();
                                if (AvailableLicense != null)
                                {
                                    if (AvailableLicense.Count > licenseCountBefore)
                                    {
                                        ShowMessage("Acquire License has been successfully updated.", "License Manager");
                                    }
                                    else
                                    {
                                        ShowMessage("License activation failed!", "Error");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // If judging the count itself fails, the list is reloaded once
                                // more and a combined message says the license may already be
                                // active or activation failed.
                                LoadGrid();
                                Globals.Log("Errors in License Manager " + ex.Message);
                                ShowMessage("License activation failed..\n\nLicense is already activated or Error while activating License.", "Error");
                            }
                          
                        }
                    }
                }
            
            }
            catch (Exception ex)
            {
                // Errors outside the inner handlers, such as a null selection field, are logged
                // and shown in the status popup. Execution then falls through to clear the busy
                // state.
                Globals.Log(ex.Message);
                PopupLMStatus("License activation failed.");
            }
            IsBusy(false);
        }
        /// <summary>
        /// Dispatcher.Invoke runs the message box synchronously, so a background caller waits until
        /// the user closes it.
        /// </summary>
        void ShowMessage(string message, string caption)
        {
            Dispatcher.Invoke(() =>
            {
                MessageBoxEx.Show(message, caption);
            });
        }
        /// <summary>
        /// Kept in a field so buttonOk_Click can close the window it belongs to.
        /// </summary>
        OkCancelPopUpWindow okCancelPopup;
        /// <summary>
        /// Requires the popup to contain a Button named btnOk and a TextBlock named
        /// textBlockConfirmationTitileLine1; both are found through the logical tree. It then sizes
        /// the window to 350 by 200, centers it on the main window and shows it modally.
        /// </summary>
        private void PopupLMStatus(string Status)
        {
            okCancelPopup = new OkCancelPopUpWindow();
            int windowHeight = 200;

            List<Button> btnList = new List<Button>();
            // Get List of Buttons in the OkCancelPopup Window  
            GetLogicalChildCollection(okCancelPopup, btnList);
            Button okbutton = btnList.Find(x => x.Name == "btnOk");
            okbutton.Margin = new Thickness(0, 0, 20, 0);
            // Only the OK button gets a handler, and that handler closes the window.
            okbutton.Click += new RoutedEventHandler(buttonOk_Click);

            List<TextBlock> txtBlockList = new List<TextBlock>();
            // Get List of TextBlock in the OkCancelPopup Window  
            GetLogicalChildCollection(okCancelPopup, txtBlockList);
            TextBlock popupStatus = txtBlockList.Find(x => x.Name == "textBlockConfirmationTitileLine1");
            popupStatus.Text = Status;
           
            okCancelPopup.Height = windowHeight;
            okCancelPopup.Width = 350;
            okCancelPopup.MaxHeight = windowHeight;
            okCancelPopup.MaxWidth = 350;
            okCancelPopup.Title = "License Manager";

            okCancelPopup.Owner = Application.Current.MainWindow;
            okCancelPopup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            okCancelPopup.ShowDialog();
        }
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            okCancelPopup.Close();
        }
     
        /// <summary>
        /// Walks the logical tree depth first and appends every descendant of type T to the
        /// caller's list, in visit order. The parent itself is not added, and children that are not
        /// DependencyObjects, such as plain strings, are skipped.
        /// </summary>
        void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            IEnumerable children = LogicalTreeHelper.GetChildren(parent);
            foreach (object child in children)
            {
                if (child is DependencyObject)
                {
                    DependencyObject depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }
                    // Recurses into every DependencyObject child, matches included, so nested
                    // controls are found as well.
                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }
        /// <summary>
        /// Raises the change notification by hand, because DisableUI is an auto-property with no
        /// notification of its own.
        /// </summary>
        public void IsBusy(bool isBusy)
        {
            DisableUI = !isBusy;
            RaisePropertyChanged("DisableUI");
        }
        /// <summary>
        /// Reads the selected reader's licenses and republishes copies in a fresh collection, with
        /// one UI-dispatcher Invoke per license. With no reader selected, the existing list is left
        /// untouched.
        /// </summary>
        void LoadGrid()
        {
            IsBusy(true);
            try
            {
                IReader reader = Globals.SelectedReader;
                if (reader != null)
                {
                    LicenseInfo[] licenses = reader.AvailableLicenses();
                    // A new collection on each call, so the count that Activate captured earlier
                    // refers to the previous instance.
                    AvailableLicense = new ObservableCollection<LicenseInfo>();
                    AvailableLicense.Clear();

                    try
                    {
                        if (licenses != null)
                        {
                            foreach(var license in licenses)
                            {
                                // Each license is copied field by field into a new LicenseInfo
                                // rather than adding the reader's object.
                                Globals.UIDispatcher.Invoke(() => AvailableLicense.Add(new LicenseInfo
                                {
                                    Index = license.Index,
                                    Name = license.Name,
                                    Version = license.Version,
                                    ExpiryDate = license.ExpiryDate,
                                    Count = license.Count,
                                    HostID = license.HostID
                                }));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Globals.Log(ex.Message);
                        Dispatcher.Invoke(() =>
                        {
                            MessageBoxEx.Show("Failed to get License information.Please try later!", "Error");
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                IsBusy(true);
                Globals.Log(ex.Message);
                Dispatcher.Invoke(() =>
                {
                    MessageBoxEx.Show("Failed to get License information.Please try later!", "Error");
                });
            }
            IsBusy(false);
        }
    }
}
