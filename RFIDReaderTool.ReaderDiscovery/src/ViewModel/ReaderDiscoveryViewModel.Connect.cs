/*
 * Connects RFID readers from the discovery view and keeps the global and view-side reader lists in
 * step. A selected discovered handheld reader is connected through rfidReaderManager, and on
 * success it becomes a new ReaderModel in ConnectedReaders and leaves the available lists. Other
 * reader types and typed-in addresses go through the manual path. That path checks for duplicates,
 * firmware updates in progress and the reader limit, prepares selectedHHReader when a handheld
 * type is chosen, and then runs myWorker_DoWork followed by myWorker_RunWorkerCompleted. Failed
 * connects lead to a region, LLRP or generic failure popup. Ping commands set a SUCCESS or FAIL
 * status and start a five-second timer, and region setting validates the channel and hopping
 * choice before running on tasks.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using RFIDReaderTool.ReaderDiscovery.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace RFIDReaderTool.ReaderDiscovery.ViewModel
{
    public partial class ReaderDiscoveryViewModel : ViewModelBase, IObserver<PropertyChangedEventArgs>
    {
        /// <summary>
        /// Only code inside the class can read this. The manual handheld paths set it to a network
        /// reader description built from the typed address on port 5086 in RDC mode.
        /// </summary>
        public Symbol.RFID.SDK.Domain.Reader.ReaderInfo ReaderInfo { private get; set; }

        /// <summary>
        /// Runs when a reader entry is chosen for connecting, and does nothing unless the parameter
        /// is a ReaderModel. Handheld entries are connected here directly. Every other type is
        /// handed to the manual path. For a handheld entry, nothing happens when
        /// Globals.AvailableReaders holds no reader whose trimmed IP matches.
        /// </summary>
        private void ConnectReaderAction(object commandParameter)
        {
            IReader fxReader = null;
            try
            {
                ReaderModel readerModel = commandParameter as ReaderModel;
                if (readerModel == null)
                {
                    return;
                }
                // Stored first because the lookups, the failure branches and both catch blocks
                // read SelectedReaderToConnect.
                SelectedReaderToConnect = readerModel;
                if (readerModel.ReaderType != READERTYPE.HHReader)
                {
                    // For non-handheld readers the discovered host name becomes the manual
                    // address. ConnectReaderManuallyAction then does its own duplicate and limit
                    // checks.
                    ManuallyEnteredIPAddress = readerModel.ReaderHostName;
                    ConnectReaderManuallyAction();
                    return;
                }
                // Refuses a new connection once the global connected count has reached the
                // configured maximum. For example, with a maximum of 4 and 4 readers connected,
                // the popup is shown.
                if (Globals.ConnectedReaders.Count >= Globals.Settings.MAX_CONNECTED_READERS)
                {
                    ShowPopupWindow();
                    return;
                }
                fxReader = Globals.AvailableReaders.FirstOrDefault((IReader x) => x.IP.Trim() == SelectedReaderToConnect.IP.Trim());
                if (fxReader != null)
                {
                    bool autoConnect = true;
                    bool flag = false;
                    // The lookup uses an exact, untrimmed IP comparison. A reader already
                    // connected at this address is disconnected before the new connect attempt.
                    IReader reader = Globals.ConnectedReaders.FirstOrDefault((IReader ee) => ee.IP == SelectedReaderToConnect.IP);
                    if (reader != null)
                    {
                        reader.Disconnect();
                    }
                    // Returns whether the connect succeeded. autoConnect is passed by reference,
                    // so the manager may change it.
                    flag = rfidReaderManager.ConnectReader(fxReader, ref autoConnect);
                    // Applies only to FX readers that failed for a reason other than a command
                    // timeout or a missing region, which is checked in two spellings. Those two
                    // reasons are excluded so they reach the region popup branch below. After the
                    // LLRP failure popup, an RM connection still counts as success. Without one,
                    // the reader is marked not connected and disabled, and the method stops.
                    if (fxReader.ReaderType == READERTYPE.FXReader && !flag && fxReader.LastErrorMessage != rfid.api.RFIDResults.RFID_API_COMMAND_TIMEOUT.ToString() && fxReader.LastErrorMessage != "Region not configured" && fxReader.LastErrorMessage != rfid.api.RFIDResults.RFID_READER_REGION_NOT_CONFIGURED.ToString())
                    {
                        ShowLLRPConnectionFailedPopup(fxReader);
                        if (fxReader.IsRMConnected)
                        {
                            flag = true;
                            fxReader.IsRMConnected = true;
                        }
                        else
                        {
                            SelectedReaderToConnect.IsConnected = false;
                            fxReader.IsEnabled = false;
                            return;
                        }
                    }
                    if (flag)
                    {
                        fxReader.TimeConnected = DateTime.Now;
                        _ = Globals.AvailableReaders;
                        // Finds the reader again by trimmed IP, first in the available list and
                        // then in the connected list, and removes it from the global available
                        // list.
                        IReader reader2 = Globals.AvailableReaders.FirstOrDefault((IReader x) => x.IP.Trim() == fxReader.IP.Trim());
                        if (reader2 == null)
                        {
                            reader2 = Globals.ConnectedReaders.FirstOrDefault((IReader x) => x.IP.Trim() == fxReader.IP.Trim());
                        }
                        Globals.AvailableReaders.Remove(reader2);
                        // The scanner status event is raised only for a handheld reader that has a
                        // scanner and whose model name contains one of the listed substrings.
                        if (reader2.ReaderType == READERTYPE.HHReader && reader2.Scanner != null && (reader2.modelName.IndexOf("RFD4031-G1") > -1 || reader2.modelName.IndexOf("+") > -1 || reader2.modelName.IndexOf("RFD8500") > -1 || reader2.modelName.IndexOf("RFD90") > -1))
                        {
                            ScannerConnectStatus?.Invoke("Connected", null);
                        }
                        ReaderModel readerModel2;
                        // Exactly one of three branches builds the view-side model. Kiosk readers
                        // come first, then the reader whose address equals USB_FX_IP, and then all
                        // remaining readers.
                        if (reader2.ReaderType == READERTYPE.KIOSK)
                        {
                            // Kiosk readers always appear as USB and set the global
                            // IsPixiesEnabled flag to false.
                            Globals.IsPixiesEnabled = false;
                            readerModel2 = new ReaderModel(this)
                            {
                                ReaderDiscoveryType = ReaderDiscoveryType.USB,
                                FriendlyName = fxReader.FriendlyName,
                                ReaderNetworkIPAddress = fxReader.HostName,
                                ReaderHostName = fxReader.ReaderName,
                                IP = fxReader.IP,
                                ReaderType = fxReader.ReaderType,
                                Firmware = fxReader.firmwareVersion,
                                Model = fxReader.Model,
                                SerialNumber = fxReader.ReaderID,
                                ReaderID = fxReader.ReaderID,
                                ConnectedAntennas = GetConnectedAntennaInfo(fxReader.Config.AvailableAntennas, fxReader.connectedAntennas),
                                CountryCode = fxReader.CountryCode,
                                ManufactureDate = GetManufacturingDate(fxReader.SerialNumber),
                                IsConnected = fxReader.IsConnected,
                                IsRMConnected = fxReader.IsRMConnected,
                                IsEnabled = true
                            };
                            fxReader.IsEnabled = true;
                            RemoveAvailableReaders(SelectedReaderToConnect);
                            ConnectedReaders.Add(readerModel2);
                        }
                        else if (reader2.IP.Trim() == USB_FX_IP.Trim())
                        {
                            // The address stands in for the friendly and host names. Serial
                            // number, antennas and manufacture date are filled only when the
                            // reader reports connected, and are otherwise empty or null. Firmware
                            // comes from the capabilities when they exist.
                            readerModel2 = new ReaderModel(this)
                            {
                                ReaderDiscoveryType = ReaderDiscoveryType.BACKTOBACK,
                                FriendlyName = fxReader.IP,
                                ReaderHostName = fxReader.IP,
                                IP = fxReader.IP,
                                Firmware = ((fxReader.ReaderCapabilities == null) ? fxReader.firmwareVersion : fxReader.ReaderCapabilities.FirwareVersion),
                                ReaderType = fxReader.ReaderType,
                                Model = fxReader.Model,
                                SerialNumber = (fxReader.IsConnected ? GetSerialNumber(fxReader.SerialNumber) : ""),
                                ReaderID = fxReader.ReaderID,
                                ConnectedAntennas = (fxReader.IsConnected ? GetConnectedAntennaInfo(fxReader.Config.AvailableAntennas, fxReader.connectedAntennas) : null),
                                CountryCode = fxReader.CountryCode,
                                ManufactureDate = (fxReader.IsConnected ? GetManufacturingDate(fxReader.SerialNumber) : ""),
                                IsConnected = fxReader.IsConnected,
                                IsRMConnected = fxReader.IsRMConnected,
                                IsEnabled = true
                            };
                            // If the host-side address USB_FX_HOST_IP answers a ping, the entry is
                            // shown as USB instead of back-to-back.
                            if (rfidReaderManager.Ping(USB_FX_HOST_IP))
                            {
                                readerModel2.ReaderDiscoveryType = ReaderDiscoveryType.USB;
                            }
                            fxReader.IsEnabled = true;
                            try
                            {
                                // Adds the reader to the global list only when no entry has the
                                // same IP. If the lookup itself throws, the reader is added
                                // anyway.
                                if (Globals.ConnectedReaders.FirstOrDefault((IReader ee) => ee.IP == fxReader.IP) == null)
                                {
                                    Globals.ConnectedReaders.Add(fxReader);
                                }
                            }
                            catch
                            {
                                Globals.ConnectedReaders.Add(fxReader);
                            }
                            RemoveAvailableReaders(SelectedReaderToConnect);
                            ConnectedReaders.Add(readerModel2);
                        }
                        else
                        {
                            // Discovery type for handheld readers: UCP mode gives BLE, MFI gives
                            // USB and any other mode gives Ethernet. Non-handheld readers are
                            // Ethernet. Handheld readers take their serial number and MfgDate
                            // directly, while the others derive both from SerialNumber when
                            // connected. The entry is disabled only for a handheld reader in RDC
                            // mode.
                            readerModel2 = new ReaderModel(this)
                            {
                                ReaderDiscoveryType = ((reader2.ReaderType == READERTYPE.KIOSK) ? ReaderDiscoveryType.USB : ((reader2.ReaderType == READERTYPE.HHReader) ? ((reader2.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.UCP) ? ReaderDiscoveryType.BLE : ((reader2.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.MFI) ? ReaderDiscoveryType.USB : ReaderDiscoveryType.Ethernet)) : ReaderDiscoveryType.Ethernet)),
                                FriendlyName = fxReader.FriendlyName,
                                ReaderNetworkIPAddress = fxReader.HostName,
                                ReaderHostName = fxReader.ReaderName,
                                IP = fxReader.IP,
                                Firmware = ((fxReader.ReaderCapabilities == null) ? fxReader.firmwareVersion : fxReader.ReaderCapabilities.FirwareVersion),
                                ReaderType = fxReader.ReaderType,
                                Model = fxReader.Model,
                                SerialNumber = ((reader2.ReaderType == READERTYPE.HHReader) ? reader2.SerialNumber : (fxReader.IsConnected ? GetSerialNumber(fxReader.SerialNumber) : "")),
                                ReaderID = fxReader.ReaderID,
                                ConnectedAntennas = (fxReader.IsConnected ? GetConnectedAntennaInfo(fxReader.Config.AvailableAntennas, fxReader.connectedAntennas) : null),
                                CountryCode = (fxReader.IsConnected ? fxReader.CountryCode : ""),
                                ManufactureDate = ((reader2.ReaderType == READERTYPE.HHReader) ? fxReader.MfgDate : (fxReader.IsConnected ? GetManufacturingDate(fxReader.SerialNumber) : "")),
                                IsConnected = fxReader.IsConnected,
                                IsRMConnected = fxReader.IsRMConnected,
                                IsEnabled = ((reader2.ReaderType != READERTYPE.HHReader || reader2.CommunicationMode != Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.RDC) ? true : false)
                            };
                            // For model numbers containing this substring and not at USB_FX_IP,
                            // the displayed network address becomes the first dot-separated label
                            // of the discovered host name, in upper case. For example,
                            // "reader01.lan" becomes "READER01".
                            if (fxReader.modelNumber.Contains("9500") && fxReader.IP.Trim() != USB_FX_IP.Trim())
                            {
                                readerModel2.ReaderNetworkIPAddress = fxReader.discoverHostName.Split(new char[1] { '.' })[0].ToUpper();
                            }
                            // For these model substrings the displayed network address is the
                            // reader name in upper case. Because this check comes after the
                            // previous one, it wins if both ever match.
                            if ((fxReader.modelNumber.Contains("7500") || fxReader.modelNumber.Contains("9600")) && fxReader.IP.Trim() != USB_FX_IP.Trim())
                            {
                                readerModel2.ReaderNetworkIPAddress = fxReader.ReaderName.ToUpper();
                            }
                            // Keeps the reader's enabled state equal to the IsEnabled value given
                            // to its model above.
                            if (reader2.ReaderType == READERTYPE.HHReader && reader2.CommunicationMode == Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.RDC)
                            {
                                fxReader.IsEnabled = false;
                            }
                            else
                            {
                                fxReader.IsEnabled = true;
                            }
                            try
                            {
                                if (Globals.ConnectedReaders.FirstOrDefault((IReader ee) => ee.IP == fxReader.IP) == null)
                                {
                                    Globals.ConnectedReaders.Add(fxReader);
                                }
                            }
                            catch
                            {
                                Globals.ConnectedReaders.Add(fxReader);
                            }
                            RemoveAvailableReaders(SelectedReaderToConnect);
                            ConnectedReaders.Add(readerModel2);
                        }
                        // Config names are refreshed only after the new reader has been added to
                        // the connected lists.
                        LoadConfigNameDescriptions();
                        SetConfigNameToReaderName();
                        // A handheld reader without a scanner object stays connected, but the user
                        // is told to reconnect. The wording differs for the "Premium+" device
                        // type.
                        if (fxReader != null && fxReader.ReaderType == READERTYPE.HHReader && fxReader.Scanner == null)
                        {
                            if (fxReader.DeviceType == "Premium+")
                            {
                                showMessage("Failed to connect scanner. Disconnecting and reconnecting the reader from application is recommended. If the problem persists, close 123rfid Desktop, restart the CoreScanner service (Services > CoreScanner) and run 123rfid Desktop again.", "Error");
                            }
                            else
                            {
                                showMessage("There is some problem with the connection, Firmware update may be affected. Disconnecting and reconnecting the reader from application is recommended. If the problem persists, close 123rfid Desktop, restart the CoreScanner service (Services > CoreScanner) and run 123rfid Desktop again.", "Error");
                            }
                        }
                    }
                    else if (fxReader.LastErrorMessage == rfid.api.RFIDResults.RFID_API_COMMAND_TIMEOUT.ToString() || fxReader.LastErrorMessage == "Region not configured" || fxReader.LastErrorMessage == rfid.api.RFIDResults.RFID_READER_REGION_NOT_CONFIGURED.ToString())
                    {
                        // A timeout or a missing region is handled as a region problem. The wait
                        // cursor is cleared, the reader is disabled and its model is flagged as
                        // region not set. The reader is then kept in
                        // SelectedReaderForRegionSetting so SetRegionAction can act on it once the
                        // popup is answered.
                        Mouse.OverrideCursor = null;
                        fxReader.IsEnabled = false;
                        SelectedReaderToConnect.IsConnected = false;
                        SelectedReaderToConnect.UpdateRegionNotSet();
                        SelectedReaderForRegionSetting = fxReader;
                        ShowRegionNotSetPopUp();
                    }
                    else
                    {
                        Mouse.OverrideCursor = null;
                        // Any other failure shows the reader's last error text and disables the
                        // reader.
                        ShowConnectFailPopUp(fxReader.LastErrorMessage);
                        fxReader.IsEnabled = false;
                    }
                }
            }
            catch (rfid.api.OperationFailureException ex)
            {
                // Both catch blocks do the same cleanup: they mark the selected model as not
                // connected, disable the reader and log the message.
                SelectedReaderToConnect.IsConnected = false;
                fxReader.IsEnabled = false;
                Globals.Log("connect reader action failed: " + ex.Message);
            }
            catch (Exception ex2)
            {
                SelectedReaderToConnect.IsConnected = false;
                fxReader.IsEnabled = false;
                Globals.Log("connect reader action failed: " + ex2.Message);
            }
        }

        /// <summary>
        /// Shows a modal error dialog with an OK button and blocks until it is closed. It centers
        /// on the main window, or on the screen when assigning the owner throws.
        /// </summary>
        private void showMessage(string msg, string msgType)
        {
            MessageBoxDialog messageBoxDialog = new MessageBoxDialog(msg, msgType, MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
            try
            {
                messageBoxDialog.Owner = Application.Current.MainWindow;
                messageBoxDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch
            {
                messageBoxDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            messageBoxDialog.ShowDialog();
        }

        /// <summary>
        /// Removes every available entry whose IP equals the given model's IP. It loops over a
        /// copied list, so removing items does not break the enumeration. Bindings are told to
        /// refresh afterwards, and any exception is swallowed.
        /// </summary>
        private void RemoveAvailableReaders(ReaderModel rd)
        {
            try
            {
                foreach (ReaderModel item in availablereaders.ToList())
                {
                    if (item.IP == rd.IP)
                    {
                        // When the last entry matches, the collection is emptied in place, so
                        // its NoAvailableReaders notification stays attached.
                        if (availablereaders.Count > 1)
                        {
                            availablereaders.Remove(item);
                        }
                        else
                        {
                            availablereaders.Clear();
                        }
                    }
                }
                RaisePropertyChanged("AvailableReaders");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing unless the manual address is valid IPv4. It pings synchronously once per
        /// second until a reply succeeds or 46 attempts have failed. The attempt counter is checked
        /// after it is incremented, so after attempt 46 it reads 46, which is over 45, and the loop
        /// ends after about 46 seconds. The manual connect runs only when at least one reply
        /// succeeded. Exceptions end the method quietly, and the Ping is disposed in every case.
        /// </summary>
        private void ConnectReaderManuallyAfterPing()
        {
            if (Utilities.ValidateIPv4(ManuallyEnteredIPAddress))
            {
                Ping ping = new Ping();
                int num = 0;
                int num2 = 0;
                try
                {
                    PingReply pingReply;
                    do
                    {
                        pingReply = ping.Send(ManuallyEnteredIPAddress);
                        if (pingReply.Status == IPStatus.Success)
                        {
                            num++;
                        }
                        // The one-second wait also happens after the successful reply, so the
                        // calling thread is blocked for the whole loop.
                        Thread.Sleep(1000);
                        num2++;
                    }
                    while (pingReply.Status != IPStatus.Success && num <= 5 && num2 <= 45);
                    if (num > 0)
                    {
                        ConnectReaderManuallyAction();
                    }
                }
                catch
                {
                }
                finally
                {
                    ping.Dispose();
                }
            }
        }

        /// <summary>
        /// Manual connect for the address in ManuallyEnteredIPAddress. It shows the same popup for
        /// an address that is already connected and for one whose firmware update is in progress,
        /// and it enforces the reader limit. Only after these checks does it show the busy
        /// indicator and queue the worker steps.
        /// </summary>
        private void ConnectReaderManuallyAction(object commandParameter = null)
        {
            isFromWelcomeScreen = false;
            try
            {
                if (Globals.ConnectedReaders.Any((IReader x) => x.IP.Trim() == ManuallyEnteredIPAddress.Trim()))
                {
                    ShowReaderAlreadyConnectedPopupWindow(ManuallyEnteredIPAddress);
                    return;
                }
                if (Globals.UpdatingFirmwareReaders.Any((IReader p) => p.IP.Trim() == ManuallyEnteredIPAddress.Trim() && p.UpdateInProgress))
                {
                    ShowReaderAlreadyConnectedPopupWindow(ManuallyEnteredIPAddress);
                    return;
                }
                if (Globals.ConnectedReaders.Count >= Globals.Settings.MAX_CONNECTED_READERS)
                {
                    ShowPopupWindow();
                    return;
                }
                EnableManualConnectionBusyIndicator();
                // This synchronous empty call waits until the dispatcher has handled queued work
                // down to Render priority, so the busy indicator can be drawn before the connect
                // work.
                Globals.UIDispatcher.Invoke(delegate
                {
                }, DispatcherPriority.Render);
                // The device type string selects handheld handling. selectedHHReader and
                // isHHReader are read later by the worker steps.
                if (manualConnectionDeviceType.Contains("HH"))
                {
                    isHHReader = true;
                    // Addresses starting with "COM" are treated as serial ports and are resolved
                    // through handheld discovery. If no discovered reader matches, the connection
                    // falls back to the non-handheld path.
                    if (ManuallyEnteredIPAddress.StartsWith("COM"))
                    {
                        try
                        {
                            // When discovery returns nothing or throws, isHHReader stays true and
                            // selectedHHReader keeps whatever value it had before.
                            IReader[] array = rfidReaderManager.DiscoverHH();
                            if (array != null && array.Length != 0)
                            {
                                selectedHHReader = array.FirstOrDefault((IReader e) => e.IP.ToUpper().Trim() == ManuallyEnteredIPAddress.ToUpper().Trim());
                                if (selectedHHReader != null)
                                {
                                    isHHReader = true;
                                }
                                else
                                {
                                    isHHReader = false;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // A network handheld is described by an ID of the form "IP
                        // <address>:5086", port 5086, Running status and RDC mode. It is wrapped
                        // in an HHReader whose model, reader and host names all take the library's
                        // friendly name.
                        ReaderInfo = new Symbol.RFID.SDK.Domain.Reader.ReaderInfo("IP " + ManuallyEnteredIPAddress.Trim() + ":5086", ManuallyEnteredIPAddress.Trim(), "5086", Symbol.RFID.SDK.Domain.Reader.ReaderStatus.Running, Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.RDC);
                        RFIDReaderItemInfo rFIDReaderItemInfo = CreateReaderInfoItem(ReaderInfo);
                        selectedHHReader = new HHReader(rFIDReaderItemInfo.Reader);
                        selectedHHReader.IP = ManuallyEnteredIPAddress.Trim();
                        selectedHHReader.modelName = rFIDReaderItemInfo.FriendlyName;
                        selectedHHReader.ReaderName = rFIDReaderItemInfo.FriendlyName;
                        selectedHHReader.ReaderType = READERTYPE.HHReader;
                        selectedHHReader.HostName = rFIDReaderItemInfo.FriendlyName;
                        selectedHHReader.CommunicationMode = rFIDReaderItemInfo.CommunicationMode;
                    }
                }
                // Queued at Background priority, so the work runs after this method returns and
                // after pending rendering. It calls DoWork and then RunWorkerCompleted on the
                // dispatcher thread, with null arguments.
                Globals.UIDispatcher.BeginInvoke((Action)delegate
                {
                    myWorker_DoWork(null, null);
                    myWorker_RunWorkerCompleted(null, null);
                }, DispatcherPriority.Background);
            }
            catch (Exception)
            {
                // Only exceptions reach this cleanup. The early returns above all happen before
                // the busy indicator is turned on.
                DisableManualConnectionBusyIndicator();
            }
        }

        /// <summary>
        /// Asks the library to create a reader for the description, then copies the ID as the host
        /// address, plus the port, mode and status. The friendly name and the reader object come
        /// from the created reader.
        /// </summary>
        private RFIDReaderItemInfo CreateReaderInfoItem(Symbol.RFID.SDK.Domain.Reader.IRfidReaderInfo readerInfo)
        {
            Symbol.RFID.SDK.Domain.Reader.IRfidReader reader = RFIDLibraryUtility.CreateReader(readerInfo);
            RFIDReaderItemInfo rFIDReaderItemInfo = new RFIDReaderItemInfo();
            rFIDReaderItemInfo.HostAddress = readerInfo.ID;
            rFIDReaderItemInfo.PortNumber = readerInfo.ComPortNumber;
            rFIDReaderItemInfo.FriendlyName = reader.FriendlyName;
            rFIDReaderItemInfo.CommunicationMode = readerInfo.CommunicationMode;
            rFIDReaderItemInfo.Status = readerInfo.Status;
            rFIDReaderItemInfo.Reader = reader;
            return rFIDReaderItemInfo;
        }

        /// <summary>
        /// Welcome-screen version of the manual connect. It prepares the handheld reader before any
        /// other check, matches "COM" without regard to case and leaves out the firmware-update
        /// check. It also runs the worker steps synchronously instead of queuing them.
        /// </summary>
        private void ConnectReaderManuallyFromWelcomeScreenAction(object commandParameter)
        {
            if (manualConnectionDeviceType.Contains("HH"))
            {
                isHHReader = true;
                if (ManuallyEnteredIPAddress.Trim().ToUpper().StartsWith("COM"))
                {
                    try
                    {
                        IReader[] array = rfidReaderManager.DiscoverHH();
                        if (array != null && array.Length != 0)
                        {
                            selectedHHReader = array.FirstOrDefault((IReader e) => e.IP.ToUpper().Trim() == ManuallyEnteredIPAddress.ToUpper().Trim());
                            // Unlike the main path, a COM port that discovery does not list stops
                            // here with a message, before the busy state is set. An empty
                            // discovery result or an exception still continues.
                            if (selectedHHReader == null)
                            {
                                MessageBoxEx.Show("Failed to connect reader :" + ManuallyEnteredIPAddress, "Message", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                                return;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        ReaderInfo = new Symbol.RFID.SDK.Domain.Reader.ReaderInfo("IP " + ManuallyEnteredIPAddress.Trim() + ":5086", ManuallyEnteredIPAddress.Trim(), "5086", Symbol.RFID.SDK.Domain.Reader.ReaderStatus.Running, Symbol.RFID.SDK.Domain.Reader.ReaderCommunicationMode.RDC);
                        RFIDReaderItemInfo rFIDReaderItemInfo = CreateReaderInfoItem(ReaderInfo);
                        selectedHHReader = new HHReader(rFIDReaderItemInfo.Reader);
                        selectedHHReader.IP = ManuallyEnteredIPAddress.Trim();
                        selectedHHReader.modelName = rFIDReaderItemInfo.FriendlyName;
                        selectedHHReader.ReaderName = rFIDReaderItemInfo.FriendlyName;
                        selectedHHReader.ReaderType = READERTYPE.HHReader;
                        selectedHHReader.HostName = rFIDReaderItemInfo.FriendlyName;
                        selectedHHReader.CommunicationMode = rFIDReaderItemInfo.CommunicationMode;
                    }
                    catch
                    {
                    }
                }
            }
            try
            {
                // This flag records which screen started the connect. The main path sets it to
                // false.
                isFromWelcomeScreen = true;
                IsWelcomeScreenManualConnectionBusy = true;
                RaiseWelcomeScreenManualConnectionBusyChange();
                if (Globals.ConnectedReaders.Any((IReader x) => x.IP.Trim() == ManuallyEnteredIPAddress.Trim()))
                {
                    ShowReaderAlreadyConnectedPopupWindow(ManuallyEnteredIPAddress);
                }
                else
                {
                    if (Globals.ConnectedReaders.Count >= Globals.Settings.MAX_CONNECTED_READERS)
                    {
                        ShowPopupWindow();
                        return;
                    }
                    EnableManualConnectionBusyIndicator();
                    // Both worker steps run right away on the calling thread, in order.
                    myWorker_DoWork(null, null);
                    myWorker_RunWorkerCompleted(null, null);
                }
            }
            catch (Exception)
            {
                // On an exception the welcome-screen busy flag and the general busy indicator are
                // both cleared.
                IsWelcomeScreenManualConnectionBusy = false;
                RaiseWelcomeScreenManualConnectionBusyChange();
                DisableManualConnectionBusyIndicator();
            }
        }

        /// <summary>
        /// Pings the manual address once and synchronously. Each call creates a new five-second
        /// timer that is started after the result is stored. COM addresses are not pinged: they get
        /// a message, the timer is not started, and the status is left unchanged.
        /// </summary>
        private void PingReaderManuallyAction(object commandParameter)
        {
            Ping ping = new Ping();
            try
            {
                pingButtonTimer = new DispatcherTimer();
                pingButtonTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
                pingButtonTimer.Tick += pingButtonTimer_Tick;
                if (ManuallyEnteredIPAddress.ToUpper().StartsWith("COM"))
                {
                    MessageBoxEx.Show("Ping is not supported for selected reader.", "Message", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                    return;
                }
                else if (ping.Send(ManuallyEnteredIPAddress).Status == IPStatus.Success)
                {
                    PingStatus = "SUCCESS";
                    RaisePropertyChanged("PingStatus");
                }
                else
                {
                    PingStatus = "FAIL";
                    RaisePropertyChanged("PingStatus");
                }
                pingButtonTimer.Start();
            }
            catch
            {
                // Any exception, such as a malformed address, is reported as FAIL and still starts
                // the timer.
                PingStatus = "FAIL";
                RaisePropertyChanged("PingStatus");
                pingButtonTimer.Start();
            }
        }

        /// <summary>
        /// Same as the manual ping, but it uses SelectedReaderToConnect.IP, writes
        /// SelectedReaderPingStatus and attaches a different tick handler. It has no COM check.
        /// </summary>
        private void PingSelectedReaderAction(object commandParameter)
        {
            Ping ping = new Ping();
            try
            {
                pingButtonTimer = new DispatcherTimer();
                pingButtonTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
                pingButtonTimer.Tick += selctedReaderpingTimer_Tick;
                if (ping.Send(SelectedReaderToConnect.IP).Status == IPStatus.Success)
                {
                    SelectedReaderPingStatus = "SUCCESS";
                    RaisePropertyChanged("SelectedReaderPingStatus");
                }
                else
                {
                    SelectedReaderPingStatus = "FAIL";
                    RaisePropertyChanged("SelectedReaderPingStatus");
                }
                pingButtonTimer.Start();
            }
            catch
            {
                SelectedReaderPingStatus = "FAIL";
                RaisePropertyChanged("SelectedReaderPingStatus");
                pingButtonTimer.Start();
            }
        }

        private void ReadAction(object commandParameter)
        {
            // Sets the inventory auto-start flag before selecting the second tab (index 1) of the
            // main window's tab control. The main window must implement IMainUI, or the cast gives
            // null and the call throws.
            Globals.AutoStartInventory = true;
            ((TabItem)(Window.GetWindow(Application.Current.MainWindow) as IMainUI).GetMainTabControl().Items[1]).IsSelected = true;
        }

        private void SetRegionAction(object commandParameter = null)
        {
            // Reads the reader through the shared static view-model instance. Handheld readers
            // skip the hopping check, and other readers continue only when IsHoppingValid passes.
            if (ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.ReaderType == READERTYPE.HHReader)
            {
                // The busy indicator runs on a pool task, and SetReaderRegion runs in its
                // continuation. A default ContinueWith runs after the first task ends whether or
                // not it failed.
                Task.Factory.StartNew(delegate
                {
                    EnableSetRegionBusyIndicator();
                }).ContinueWith(delegate
                {
                    SetReaderRegion();
                });
            }
            else if (IsHoppingValid())
            {
                Task.Factory.StartNew(delegate
                {
                    EnableSetRegionBusyIndicator();
                }).ContinueWith(delegate
                {
                    SetReaderRegion();
                });
            }
        }

        /// <summary>
        /// Checks the channel selection only when hopping is supported, and returns true otherwise.
        /// The checks are tried in order, so with 0 channels and hopping on, the first message is
        /// shown. Examples: 1 channel with hopping on is rejected, 3 channels with hopping off are
        /// rejected, 0 with hopping off is rejected, while 1 with hopping off and 2 or more with
        /// hopping on pass.
        /// </summary>
        private bool IsHoppingValid()
        {
            List<RegionChannel> list = ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Where((RegionChannel x) => x.IsSet).ToList();
            // The array is used only for its length, which is the number of selected channels. The
            // hopping switch is read from this instance, and the other values are read from the
            // shared static instance.
            int[] source = new int[list.Count];
            if (ViewModelStaticWrapper.readerDisocveryViewModel.IsHoppingSupported && source.Length < 2 && IsFrequencyHoppingOn)
            {
                ViewModelStaticWrapper.readerDisocveryViewModel.ShowChannelSelectionErrorMessage("Hopping not supported for single channel selection.");
                return false;
            }
            if (ViewModelStaticWrapper.readerDisocveryViewModel.IsHoppingSupported && source.Length >= 2 && !IsFrequencyHoppingOn)
            {
                ViewModelStaticWrapper.readerDisocveryViewModel.ShowChannelSelectionErrorMessage("Single channel must be selected when hopping is not configured.");
                return false;
            }
            if (ViewModelStaticWrapper.readerDisocveryViewModel.IsHoppingSupported && source.Length == 0 && !IsFrequencyHoppingOn)
            {
                ViewModelStaticWrapper.readerDisocveryViewModel.ShowChannelSelectionErrorMessage("Please select atleast one channel for RF operation.");
                return false;
            }
            return true;
        }
    }
}
