/*
 * Connects a single RFID reader picked by the user and adds it to the view model's connected list,
 * splitting the work between a BackgroundWorker's DoWork handler and its completion handler.
 * myWorker_DoWork resolves the reader from a selected handheld, a serial-port style entry, the USB
 * FX address or a lookup by IP, host name or name. It then connects it through the dispatcher and
 * leaves the outcome in the shared fields readerToBeAdded and isConnected.
 * myWorker_RunWorkerCompleted reads those fields, builds a ReaderModel on success or picks an
 * error popup or label on failure, then clears busy state. AddRMOnlyReaders adds a reader
 * reachable only through its management login.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using RFIDReaderTool.ReaderDiscovery.Model;
using rfid.api;
using Symbol.RFID.SDK.Domain.Reader;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RFIDReaderTool.ReaderDiscovery.ViewModel
{
    public partial class ReaderDiscoveryViewModel : ViewModelBase, IObserver<System.ComponentModel.PropertyChangedEventArgs>
    {
        /// <summary>
        /// Runs as the DoWork handler, off the UI thread, so its only outputs are the fields
        /// readerToBeAdded and isConnected that myWorker_RunWorkerCompleted reads afterwards; no
        /// result is put on the DoWorkEventArgs.
        /// </summary>
        protected void myWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Passed by ref to every ConnectReader call in this method.
            bool isRFIDDevice = true;
            // A failed run must not leave an earlier run's success behind.
            isConnected = false;
            try
            {
                // The first matching source wins: a selected handheld, then the serial-port
                // prefix, then the USB FX address, then a lookup of the typed text.
                if (isHHReader)
                {
                    // The flag is cleared at once, so the next run only takes the handheld path if
                    // it is set again.
                    isHHReader = false;
                    readerToBeAdded = selectedHHReader;
                    selectedHHReader.ReaderType = READERTYPE.BT;
                    // ConnectReader runs on the dispatcher's thread through Invoke, and this
                    // worker thread waits for its boolean result before going on.
                    isConnected = dispatcher.Invoke(() => rfidReaderManager.ConnectReader(readerToBeAdded, ref isRFIDDevice));
                }
                else if (ManuallyEnteredIPAddress.Trim().ToUpper().StartsWith(PIXIE_COM))
                {
                    // Built from the typed text and a fixed baud rate instead of from discovery,
                    // so model and serial number start empty and the name is "RE40 " plus the
                    // trimmed, upper-cased entry.
                    readerToBeAdded = new FxReader(ManuallyEnteredIPAddress, BAUDRATE);
                    readerToBeAdded.Model = "";
                    readerToBeAdded.SerialNumber = "";
                    readerToBeAdded.ReaderName = "RE40 " + ManuallyEnteredIPAddress.Trim().ToUpper();
                    readerToBeAdded.ReaderType = READERTYPE.PIXIE_COM;
                    isConnected = dispatcher.Invoke(() => rfidReaderManager.ConnectReader(readerToBeAdded, ref isRFIDDevice));
                }
                else if (ManuallyEnteredIPAddress.Trim() == USB_FX_IP.Trim())
                {
                    // The fixed "usb" address is probed directly; its result is marked FX before
                    // connecting.
                    rfidReaderManager.DoUnicastGetAndAddReader("usb", out readerToBeAdded);
                    readerToBeAdded.ReaderType = READERTYPE.FX;
                    isConnected = dispatcher.Invoke(() => rfidReaderManager.ConnectReader(readerToBeAdded, ref isRFIDDevice));
                }
                else
                {
                    readerToBeAdded = null;
                    if (Globals.AvailableReaders != null && Globals.AvailableReaders.Count > 0)
                    {
                        // Matches on exact trimmed IP or host name, or on name ignoring case, and
                        // takes the first match only.
                        readerToBeAdded = Globals.AvailableReaders.FirstOrDefault(ee => ee.IP == ManuallyEnteredIPAddress.Trim() || ee.HostName == ManuallyEnteredIPAddress.Trim() || ee.Name.Trim().ToUpper() == ManuallyEnteredIPAddress.Trim().ToUpper());
                        if (readerToBeAdded != null)
                        {
                            // A match found by name gets its name copied into both host name
                            // fields, which the completion handler later shows as the network
                            // address.
                            readerToBeAdded.HostName = readerToBeAdded.Name;
                            readerToBeAdded.discoverHostName = readerToBeAdded.Name;
                        }
                    }
                    if (readerToBeAdded == null)
                    {
                        // Second lookup, in the view's own list of available readers, used only if
                        // the global list gave nothing.
                        var isTempReaderDetail = AvailableReaders.FirstOrDefault(ee => ee.IP == ManuallyEnteredIPAddress || ee.ReaderHostName == ManuallyEnteredIPAddress.Trim());
                        if (isTempReaderDetail != null)
                        {
                            readerToBeAdded = new FxReader(isTempReaderDetail.ReaderHostName, isTempReaderDetail.IP);
                        }
                    }
                    // Last resort is a unicast discovery of whatever the user typed.
                    if (readerToBeAdded == null)
                    {
                        rfidReaderManager.DoUnicastGetAndAddReader(ManuallyEnteredIPAddress, out readerToBeAdded);
                    }

                    // If no reader was found at all, nothing is connected and isConnected stays
                    // false, so the completion handler takes one of its readerToBeAdded == null
                    // branches.
                    if (readerToBeAdded != null)
                    {
                        // A reader whose trimmed IP is already among the connected readers is
                        // refused before connecting; the exception message doubles as a marker
                        // that the catch below tests for.
                        if (Globals.ConnectedReaders.Any() && Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == readerToBeAdded.IP.Trim()) != null)
                        {
                            throw new Exception("RFID_COMM_CONNECTION_ALREADY_EXISTS");
                        }
                        isConnected = dispatcher.Invoke(() => rfidReaderManager.ConnectReader(readerToBeAdded, ref isRFIDDevice));
                    }
                }
            }
            catch (Exception ex)
            {
                // Only an exact message match shows the already-connected popup; any other
                // exception, including ones from ConnectReader, gives the generic failure box.
                if (ex.Message == "RFID_COMM_CONNECTION_ALREADY_EXISTS")
                {
                    ShowReaderAlreadyConnectedPopupWindow(ManuallyEnteredIPAddress);
                }
                else
                {
                    MessageBoxEx.Show("Failed to connect reader :" + ManuallyEnteredIPAddress);
                }
            }
        }
        /// <summary>
        /// Runs after DoWork has finished and acts on the readerToBeAdded and isConnected it left
        /// behind; every branch ends by clearing the busy indicators.
        /// </summary>
        protected void myWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            System.Windows.Controls.Label connectStatus = new System.Windows.Controls.Label();
            System.Windows.Controls.Label wslblstatus = new System.Windows.Controls.Label();
            ReaderModel reader = null;
            try
            {
                // The fresh labels above are replaced here by the two status labels; both may come
                // back null, which is why each use below is guarded.
                connectStatus = GetConnectFailedLabel("connectFaileStatuslb");
                wslblstatus = GetConnectFailedLabel("connectionStatusOnWelcomescreen");
                if (connectStatus != null)
                {
                    connectStatus.Content = "";
                }
                if (wslblstatus != null)
                {
                    wslblstatus.Content = "";
                }
                // Success path: a connected reader is moved from the available lists into
                // ConnectedReaders as a new ReaderModel.
                if (isConnected && readerToBeAdded != null)
                {
                    readerToBeAdded.TimeConnected = DateTime.Now;
                    // An entry with the same IP is removed from both the global available list and
                    // the view's list, so the reader is not shown as available and connected at
                    // once.
                    if (Globals.AvailableReaders != null && Globals.AvailableReaders.Any())
                    {
                        var duplicate = Globals.AvailableReaders.FirstOrDefault(x => x.IP == readerToBeAdded.IP);
                        if (duplicate != null)
                        {
                            Globals.AvailableReaders.Remove(duplicate);
                            var removableReader = availablereaders.FirstOrDefault(x => x.IP == duplicate.IP);
                            if (removableReader != null)
                            {
                                dispatcher.Invoke(() =>
                                {
                                    RemoveAvailableReaders(removableReader);
                                });
                            }
                        }
                    }
                    // Discovery type trace: the USB FX address or a PIXIE_COM reader gives FxUsb;
                    // a BT reader gives HHUsb over USB, FxUsb over SSI and NetworkFx otherwise;
                    // any other reader gives NetworkFx. For BT readers SerialNumber and ReaderID
                    // are swapped, and only BT in barcode mode is disabled.
                    reader = new ReaderModel(this)
                    {
                        ReaderDiscoveryType = readerToBeAdded.IP.Equals(USB_FX_IP) || readerToBeAdded.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.PIXIE_COM ? ReaderDiscoveryType.FxUsb : readerToBeAdded.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.BT ? readerToBeAdded.CommunicationMode == ReaderCommunicationMode.USB ? ReaderDiscoveryType.HHUsb : readerToBeAdded.CommunicationMode == ReaderCommunicationMode.SSI ? ReaderDiscoveryType.FxUsb : ReaderDiscoveryType.NetworkFx : ReaderDiscoveryType.NetworkFx,
                        FriendlyName = readerToBeAdded.FriendlyName,
                        ReaderNetworkIPAddress = readerToBeAdded.discoverHostName,
                        ReaderHostName = readerToBeAdded.ReaderName,
                        IP = readerToBeAdded.IP,
                        Firmware = readerToBeAdded.firmwareVersion,
                        Model = readerToBeAdded.Model,
                        SerialNumber = readerToBeAdded.IP.Contains(PIXIE_COM) || readerToBeAdded.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.BT ? readerToBeAdded.ReaderID : GetSerialNumber(readerToBeAdded.SerialNumber),
                        ReaderID = readerToBeAdded.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.BT ? readerToBeAdded.SerialNumber : readerToBeAdded.ReaderID,
                        ConnectedAntennas = GetConnectedAntennaInfo(readerToBeAdded.Config.AvailableAntennas, readerToBeAdded.connectedAntennas),
                        CountryCode = readerToBeAdded.CountryCode,
                        ManufactureDate = readerToBeAdded.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.BT ? readerToBeAdded.MfgDate : GetManufacturingDate(readerToBeAdded.SerialNumber),
                        IsConnected = true,
                        IsRMConnected = false,
                        IsEnabled = !(readerToBeAdded.ReaderType == READERTYPE.BT && readerToBeAdded.CommunicationMode == ReaderCommunicationMode.BT_BARCODE) ? true : false,
                        ReaderType=readerToBeAdded.ReaderType
                    };

                    // The scanner status event is raised only for BT readers with a scanner whose
                    // model name contains one of the listed substrings.
                    if (readerToBeAdded.ReaderType == READERTYPE.BT && readerToBeAdded.Scanner != null)
                    {
                        if (readerToBeAdded.modelName.IndexOf("RFD4031-G1") > -1 || readerToBeAdded.modelName.IndexOf("+") > -1 || readerToBeAdded.modelName.IndexOf("RFD8500") > -1 || readerToBeAdded.modelName.IndexOf("RFD90") > -1)
                        {
                            ScannerConnectStatus?.Invoke("Connected", null);
                        }
                    }
                    // For model numbers containing "9500" the shown address is the first
                    // dot-separated part of the discovered host name, upper-cased, so "abc.def"
                    // becomes "ABC"; a 7500 or 9600 model instead shows its upper-cased reader
                    // name.
                    if (readerToBeAdded.modelNumber.Contains("9500"))
                    {
                        reader.ReaderNetworkIPAddress = readerToBeAdded.discoverHostName.Split('.')[0].ToUpper();
                    }
                    if (readerToBeAdded.modelNumber.Contains("7500") || readerToBeAdded.modelNumber.Contains("9600"))
                    {
                        reader.ReaderNetworkIPAddress = readerToBeAdded.ReaderName.ToUpper();
                    }
                    // ConnectedReaders is bound to the UI, so it is changed on the dispatcher
                    // thread.
                    dispatcher.Invoke(() =>
                    {
                        ConnectedReaders.Add(reader);
                        
                    });
                    // A BT reader can connect with no scanner attached; it stays in the list and
                    // the user is warned, with a separate text for the "Premium+" device type.
                    if (readerToBeAdded != null && readerToBeAdded.ReaderType == READERTYPE.BT && readerToBeAdded.Scanner == null)
                    {
                        if (readerToBeAdded.DeviceType == "Premium+")
                        {
                            showMessage("Failed to connect scanner. Disconnecting and reconnecting the reader from application is recommended. If the problem persists, close 123rfid Desktop, restart the CoreScanner service (Services > CoreScanner) and run 123rfid Desktop again.", "Error");
                        }
                        else
                        {
                            showMessage("There is some problem with the connection, Firmware update may be affected. Disconnecting and reconnecting the reader from application is recommended. If the problem persists, close 123rfid Desktop, restart the CoreScanner service (Services > CoreScanner) and run 123rfid Desktop again.", "Error");
                        }
                    }

                    // Cleared so the next run starts without this reader, and so the exception
                    // handler below does not disable a reader that was added.
                    readerToBeAdded = null;
                }
                else if (isFromWelcomeScreen && wslblstatus != null && readerToBeAdded != null && readerToBeAdded.LastErrorMessage == RFIDResults.RFID_READER_REGION_NOT_CONFIGURED.ToString())
                {
                    wslblstatus.Content = "Failed to connect.";
                    SelectedReaderForRegionSetting = readerToBeAdded;
                    ShowRegionNotSetPopUp();
                }
                else if (isFromWelcomeScreen && wslblstatus != null && readerToBeAdded != null && (readerToBeAdded.LastErrorMessage == RFIDResults.SIZE.ToString() || readerToBeAdded.LastErrorMessage == "Region not configured"))
                {
                    wslblstatus.Content = "Failed to connect.";
                    SelectedReaderForRegionSetting = readerToBeAdded;
                    ShowRegionNotSetPopUp();
                }
                else if (!isFromWelcomeScreen && readerToBeAdded != null && readerToBeAdded.LastErrorMessage == RFIDResults.RFID_READER_REGION_NOT_CONFIGURED.ToString())
                {
                    connectStatus.Content = "Reader Failed to connect.";
                    SelectedReaderForRegionSetting = readerToBeAdded;
                    ShowRegionNotSetPopUp();
                }
                else if (!isFromWelcomeScreen && readerToBeAdded != null && (readerToBeAdded.LastErrorMessage == RFIDResults.SIZE.ToString() || readerToBeAdded.LastErrorMessage == "Region not configured"))
                {
                    connectStatus.Content = "Reader Failed to connect.";
                    SelectedReaderForRegionSetting = readerToBeAdded;
                    ShowRegionNotSetPopUp();
                }
                else if (isFromWelcomeScreen && wslblstatus != null && readerToBeAdded != null && readerToBeAdded.ReaderType != READERTYPE.BT && readerToBeAdded.ReaderType != READERTYPE.PIXIE_COM)
                {
                    if (readerToBeAdded.LastErrorMessage != RFIDResults.RFID_READER_REGION_NOT_CONFIGURED.ToString())
                    {
                        try
                        {
                            // Looks for a connected reader with the same IP or, ignoring case, the
                            // same host name; only when one exists and the error says the name or
                            // IP already exists is the already-connected popup shown.
                            if (Globals.ConnectedReaders.FirstOrDefault(ee => (readerToBeAdded.IP != null && ee.IP == readerToBeAdded.IP) || (readerToBeAdded.HostName != null && ee.HostName.ToUpper() == readerToBeAdded.HostName.ToUpper())) != null)
                            {
                                if (readerToBeAdded.LastErrorMessage != null && readerToBeAdded.LastErrorMessage == RFIDResults.RFIDMGMT_READER_NAME_OR_IP_ALREADY_EXISTS.ToString())
                                {
                                    ShowReaderAlreadyConnectedPopupWindow(readerToBeAdded.IP);
                                }
                                else
                                {
                                    ShowLLRPConnectionFailedPopup(readerToBeAdded);
                                    // A reader that failed to connect but has a management
                                    // connection is still added, as an RM-only entry, by
                                    // AddRMOnlyReaders.
                                    if (readerToBeAdded.IsRMConnected)
                                    {
                                        reader = AddRMOnlyReaders();
                                    }
                                }
                            }
                            else
                            {
                                ShowLLRPConnectionFailedPopup(readerToBeAdded);
                                if (readerToBeAdded.IsRMConnected)
                                {
                                    reader = AddRMOnlyReaders();
                                }
                            }
                        }
                        catch
                        {
                            ShowLLRPConnectionFailedPopup(readerToBeAdded);
                            if (readerToBeAdded.IsRMConnected)
                            {
                                reader = AddRMOnlyReaders();
                            }
                        }
                    }
                }
                else if (isFromWelcomeScreen && wslblstatus != null && readerToBeAdded != null)
                {
                    errorMsgTimer = new DispatcherTimer();
                    // The arguments are days, hours, minutes, seconds and milliseconds, so the
                    // timer fires after five seconds and runs errorMsgTimer_Tick.
                    errorMsgTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
                    wslblstatus.Content = "Reader Failed to connect.";

                    errorMsgTimer.Tick += new EventHandler(errorMsgTimer_Tick);
                    errorMsgTimer.Start();
                }
                else if (isFromWelcomeScreen && wslblstatus != null && readerToBeAdded == null)
                {
                    MessageBoxEx.Show("Failed to connect reader :" + ManuallyEnteredIPAddress);
                }
                else if (!isFromWelcomeScreen && connectStatus != null && readerToBeAdded != null && readerToBeAdded.ReaderType == RFIDReaderTool.Common.Model.READERTYPE.FX)
                {
                    if (readerToBeAdded.LastErrorMessage != RFIDResults.RFID_READER_REGION_NOT_CONFIGURED.ToString())
                    {
                        try
                        {
                            if (Globals.ConnectedReaders.FirstOrDefault(ee => (readerToBeAdded.IP != null && ee.IP == readerToBeAdded.IP) || (readerToBeAdded.HostName != null && ee.HostName.ToUpper() == readerToBeAdded.HostName.ToUpper())) != null)
                            {
                                if (readerToBeAdded.LastErrorMessage != null && readerToBeAdded.LastErrorMessage == RFIDResults.RFIDMGMT_READER_NAME_OR_IP_ALREADY_EXISTS.ToString())
                                {
                                    ShowReaderAlreadyConnectedPopupWindow(readerToBeAdded.IP);
                                }
                                else
                                {
                                    ShowLLRPConnectionFailedPopup(readerToBeAdded);
                                    if (readerToBeAdded.IsRMConnected)
                                    {
                                        reader = AddRMOnlyReaders();
                                    }
                                }
                            }
                            else
                            {
                                ShowLLRPConnectionFailedPopup(readerToBeAdded);
                                if (readerToBeAdded.IsRMConnected)
                                {
                                    reader = AddRMOnlyReaders();
                                }
                            }
                        }
                        catch
                        {
                            ShowLLRPConnectionFailedPopup(readerToBeAdded);
                            if (readerToBeAdded.IsRMConnected)
                            {
                                reader = AddRMOnlyReaders();
                            }
                        }
                    }
                }
                else if (!isFromWelcomeScreen && connectStatus != null && readerToBeAdded == null)
                {

                    errorMsgTimer = new DispatcherTimer();
                    errorMsgTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
                    connectStatus.Content = "Reader Failed to connect.";

                    errorMsgTimer.Tick += new EventHandler(errorMsgTimer_Tick);
                    errorMsgTimer.Start();
                }
                else
                {
                    errorMsgTimer = new DispatcherTimer();
                    errorMsgTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
                    connectStatus.Content = "Reader Failed to connect.";

                    errorMsgTimer.Tick += new EventHandler(errorMsgTimer_Tick);
                    errorMsgTimer.Start();
                }
                // Runs after every branch that did not throw, whether or not a reader was added.
                LoadConfigNameDescriptions();
                SetConfigNameToReaderName();
                DisableManualConnectionBusyIndicator();
                if (isFromWelcomeScreen)
                {
                    // Navigation from the welcome screen needs a ReaderModel to have been built,
                    // either by the success path or by AddRMOnlyReaders setting isConnectToRM.
                    if (isConnected || isConnectToRM)
                    {
                        if (reader != null)
                        {
                            NavigateToDiscovery();
                        }
                    }
                }

                IsWelcomeScreenManualConnectionBusy = false;
                RaiseWelcomeScreenManualConnectionBusyChange();
            }
            catch (System.Exception)
            {
                IsWelcomeScreenManualConnectionBusy = false;
                RaiseWelcomeScreenManualConnectionBusyChange();
                DisableManualConnectionBusyIndicator();
                if (connectStatus != null)
                {
                    connectStatus.Content = "Reader Failed to connect.";
                }
                if (readerToBeAdded != null)
                {
                    readerToBeAdded.IsEnabled = false;
                }
            }
            // Outside the try, so the help text is reset after every outcome; an exception here is
            // not caught by this method.
            dispatcher.Invoke(() =>
            {
                (Window.GetWindow(Application.Current.MainWindow) as IMainUI).SetHelpWith123RFIDText("Help with Discovery");
            });

        }
        /// <summary>
        /// Returns null unless readerToBeAdded is logged in; otherwise adds it to ConnectedReaders
        /// as a management-only entry, sets isConnectToRM and clears readerToBeAdded.
        /// </summary>
        private ReaderModel AddRMOnlyReaders()
        {
            ReaderModel reader = null;
            if (readerToBeAdded.IsLogin)
            {

				rfid.api.SystemInfo systemInfo = null;
				// Errors from GetSystemInfo are ignored, leaving systemInfo null so the serial
				// number below is derived from the reader's own field.
				try
				{

					systemInfo = readerToBeAdded.GetSystemInfo();

                    // A null result sets an empty model name; a thrown error leaves modelName as
                    // it was.
                    readerToBeAdded.modelName = systemInfo == null ? "" : systemInfo.Model;
                    
				}
				catch
				{ }

				readerToBeAdded.TimeConnected = DateTime.Now;
				if (Globals.AvailableReaders != null && Globals.AvailableReaders.Any())
				{
					// Same same-IP removal as in the success path, but the view's entry is removed
					// from availablereaders directly rather than through RemoveAvailableReaders.
					var duplicate = Globals.AvailableReaders.FirstOrDefault(x => x.IP == readerToBeAdded.IP);
					if (duplicate != null)
					{
						Globals.AvailableReaders.Remove(duplicate);
						var removableReader = availablereaders.FirstOrDefault(x => x.IP == duplicate.IP);
						if (removableReader != null)
						{
							dispatcher.Invoke(() => availablereaders.Remove(removableReader));
						}
					}
				}
				// Only the USB FX address gives FxUsb here; the entry is marked not connected but
				// RM-connected and is always typed as FX.
				reader = new ReaderModel(this)
				{
					ReaderDiscoveryType = readerToBeAdded.IP.Equals(USB_FX_IP) ? ReaderDiscoveryType.FxUsb : ReaderDiscoveryType.NetworkFx,
					FriendlyName = readerToBeAdded.FriendlyName,
					ReaderNetworkIPAddress = readerToBeAdded.discoverHostName,
					ReaderHostName = readerToBeAdded.ReaderName,
					IP = readerToBeAdded.IP,
					Firmware = readerToBeAdded.firmwareVersion,
					Model = readerToBeAdded.Model,
					SerialNumber = systemInfo == null ? GetSerialNumber(readerToBeAdded.SerialNumber) : systemInfo.SerialNumber,
					ReaderID = readerToBeAdded.ReaderID,
					CountryCode = readerToBeAdded.CountryCode,
					IsConnected = false,
					IsRMConnected = true,
					ReaderType = READERTYPE.FX,
					IsEnabled = true
				};
				// isConnectToRM lets the completion handler navigate from the welcome screen even
				// though the normal connection failed.
				isConnected = false;
				isConnectToRM = true;
				// Same address-display rules as the success path: "9500" models show the first
				// host name part, "7500" and "9600" models the reader name.
				if (readerToBeAdded.modelNumber.Contains("9500"))
				{
					reader.ReaderNetworkIPAddress = readerToBeAdded.discoverHostName.Split('.')[0].ToUpper();
				}
				if (readerToBeAdded.modelNumber.Contains("7500") || readerToBeAdded.modelNumber.Contains("9600"))
				{
					reader.ReaderNetworkIPAddress = readerToBeAdded.ReaderName.ToUpper();
				}
				dispatcher.Invoke(() => ConnectedReaders.Add(reader));
				// Raises "READER_CONNECT" on the reader itself after the entry is added, then
				// drops the shared reference so later steps see no pending reader.
				readerToBeAdded.RaisePropertyChangedEvent("READER_CONNECT");
				readerToBeAdded = null;
            }

            return reader;
        }
    }
}
