/*
 * Keeps the UI's lists of connected and available RFID readers in step with notifications pushed
 * to this view model as an observer, and shows a notice about the connected-reader limit. OnNext
 * tests the property name of each ObservablePropertyChangedEventArgs against a fixed set of string
 * keys and runs the block that matches. Disconnect handling removes a reader from ConnectedReaders
 * and rebuilds it twice: as a ReaderModel for AvailableReaders, and as an IReader for
 * Globals.AvailableReaders. Connect handling does the reverse. List changes and view refreshes are
 * run through a dispatcher, and any exception raised while handling a notification is caught and
 * dropped, so a failing step leaves the lists as far as they got.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using RFIDReaderTool.ReaderDiscovery.Model;
using rfid.api;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.ReaderDiscovery.ViewModel
{
    public partial class ReaderDiscoveryViewModel : ViewModelBase, IObserver<PropertyChangedEventArgs>
    {
        /// <summary>
        /// Entry point for each pushed notification. The blocks below are checked one after
        /// another, but the keys are all different, so at most one of them matches a given name.
        /// The type of args.Sender depends on the key: an IEvents for STATUS_NOTIFY and a string
        /// holding an IP or host name for the reader keys.
        /// </summary>
        public void OnNext(PropertyChangedEventArgs value)
        {
            try
            {
                // Only the derived ObservablePropertyChangedEventArgs carries Sender and
                // EventArgs, so a plain PropertyChangedEventArgs skips every block.
                if ((value as ObservablePropertyChangedEventArgs) is ObservablePropertyChangedEventArgs args)
                {
                    #region READER_ENABLED

                    // Refreshes the default collection view so that any filter or sort bound to
                    // ConnectedReaders is evaluated again after a reader's enabled state changes.
                    if (args.PropertyName.Equals("READER_ENABLED"))
                    {
                        dispatcher.Invoke(() =>
                        {
                            CollectionViewSource.GetDefaultView(ConnectedReaders).Refresh();
                        });
                    }

                    #endregion

                    #region STATUS_NOTIFY

                    if (args.PropertyName.Equals("STATUS_NOTIFY"))
                    {
                        // The status payload arrives as Events.StatusEventArgs in args.EventArgs.
                        // Its event type decides the action, and only antenna and disconnection
                        // events change any state here.
                        switch ((args.EventArgs as Events.StatusEventArgs).StatusEventData.StatusEventType)
                        {
                            // These status types are received and ignored on purpose so that they
                            // do not reach the default branch.
                            case Events.STATUS_EVENT_TYPE.GPI_EVENT:
                            case Events.STATUS_EVENT_TYPE.BUFFER_FULL_WARNING_EVENT:
                            case Events.STATUS_EVENT_TYPE.BUFFER_FULL_EVENT:
                            case Events.STATUS_EVENT_TYPE.NXP_EAS_ALARM_EVENT:
                            case Events.STATUS_EVENT_TYPE.READER_EXCEPTION_EVENT:
                            case Events.STATUS_EVENT_TYPE.HANDHELD_TRIGGER_EVENT:
                            case Events.STATUS_EVENT_TYPE.DEBUG_INFO_EVENT:
                            case Events.STATUS_EVENT_TYPE.TEMPERATURE_ALARM_EVENT:
                                {
                                    break;
                                }
                            // Updates the connected flag on a single antenna of the matching list
                            // entry. The work is done in UpdateAntennaInfo.
                            case Events.STATUS_EVENT_TYPE.ANTENNA_EVENT:
                                {
                                    UpdateAntennaInfo(args);
                                    break;
                                }
                            // The sender is the reader's IEvents source. An entry matches if its
                            // trimmed IP equals the sender's HostName, or if its trimmed host name
                            // equals that HostName with case ignored.
                            case Events.STATUS_EVENT_TYPE.DISCONNECTION_EVENT:
                                _ = Globals.SelectedReader;
                                var readerToBeDisconnected = ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == ((IEvents)args.Sender).HostName.Trim() || x.ReaderHostName.ToLower().Trim() == ((IEvents)args.Sender).HostName.ToLower().Trim());
                                // A reader that is still logged in (IsRMConnected) and still
                                // present in Globals.ConnectedReaders stays in the list, marked as
                                // not connected. In every other case it is moved back to the
                                // available lists below.
                                if (readerToBeDisconnected.IsRMConnected && Globals.ConnectedReaders.FirstOrDefault(xx => xx.IP == ((IEvents)args.Sender).HostName.Trim() || xx.HostName.ToLower().Trim() == ((IEvents)args.Sender).HostName.ToLower().Trim()) != null)
                                {
                                    readerToBeDisconnected.IsConnected = false;
                                }
                                else
                                {
                                    // The removal and additions change UI-bound collections, so
                                    // they run synchronously through the view model's dispatcher.
                                    dispatcher.Invoke(() =>
                                    {
                                        _ = ConnectedReaders.Remove(readerToBeDisconnected);
                                        // Builds a new model from the identity fields of the
                                        // dropped entry. IsEnabledValidation is false when the
                                        // host name contains PIXIE_COM in upper case, or when the
                                        // reader is a handheld discovered over USB, and true
                                        // otherwise. For example, ReaderType HH with USB discovery
                                        // gives false.
                                        var partiallyConnectedReader = new ReaderModel(this)
                                        {
                                            FriendlyName = readerToBeDisconnected.FriendlyName,
                                            ReaderHostName = readerToBeDisconnected.ReaderHostName,
                                            ReaderNetworkIPAddress = readerToBeDisconnected.ReaderNetworkIPAddress,
                                            IP = readerToBeDisconnected.IP,
                                            CountryCode = readerToBeDisconnected.CountryCode,
                                            Firmware = readerToBeDisconnected.Firmware,
                                            ManufactureDate = readerToBeDisconnected.ManufactureDate,
                                            Model = readerToBeDisconnected.Model,
                                            ReaderDiscoveryType = readerToBeDisconnected.ReaderDiscoveryType,
                                            SerialNumber = readerToBeDisconnected.SerialNumber,
                                            ReaderType = readerToBeDisconnected.ReaderType,
                                            IsEnabledValidation = (readerToBeDisconnected.ReaderHostName.ToUpper().IndexOf(PIXIE_COM) > -1) || (readerToBeDisconnected.ReaderType == READERTYPE.HH && readerToBeDisconnected.ReaderDiscoveryType == ReaderDiscoveryType.USB) ? false : true,
                                            ReaderID = readerToBeDisconnected.ReaderID
                                        };
                                        IReader reader = null;
                                        // An IP that contains PIXIE_COM names a serial port. That
                                        // reader is opened by port and BAUDRATE and typed SERIAL.
                                        // Any other reader is built from its host name and IP and
                                        // typed FIXED.
                                        if (partiallyConnectedReader.IP.Contains(PIXIE_COM))
                                        {
                                            reader = new FxReader(partiallyConnectedReader.IP, BAUDRATE)
                                            {
                                                FriendlyName = readerToBeDisconnected.FriendlyName,
                                                ReaderName = readerToBeDisconnected.ReaderHostName,
                                                HostName = readerToBeDisconnected.ReaderNetworkIPAddress,
                                                IP = readerToBeDisconnected.IP,
                                                Firmware = readerToBeDisconnected.Firmware,
                                                Model = readerToBeDisconnected.Model,
                                                ReaderType = READERTYPE.SERIAL,
                                                SerialNumber = readerToBeDisconnected.SerialNumber,
                                            };
                                        }
                                        else
                                        {
                                            reader = new FxReader(readerToBeDisconnected.ReaderHostName, readerToBeDisconnected.IP)
                                            {
                                                FriendlyName = readerToBeDisconnected.FriendlyName,
                                                ReaderName = readerToBeDisconnected.ReaderHostName,
                                                HostName = readerToBeDisconnected.ReaderNetworkIPAddress,
                                                IP = readerToBeDisconnected.IP,
                                                Firmware = readerToBeDisconnected.Firmware,
                                                Model = readerToBeDisconnected.Model,
                                                SerialNumber = readerToBeDisconnected.SerialNumber,
                                                ReaderType = READERTYPE.FIXED
                                            };
                                        }
                                        // All copies have been taken at this point, so the
                                        // captured reference is cleared before the lists are
                                        // changed.
                                        readerToBeDisconnected = null;
                                        AvailableReaders.Add(partiallyConnectedReader);
                                        // Globals.AvailableReaders is de-duplicated by ReaderName.
                                        // The model list AvailableReaders is added to without any
                                        // check.
                                        if (Globals.AvailableReaders.Count(p => p.ReaderName == reader.ReaderName) == 0)
                                        {
                                            Globals.AvailableReaders.Add(reader);
                                        }
                                    });
                                }
                                break;

                            default:
                                break;
                        }
                    }

                    #endregion

                    #region READER_DISCONNECT

                    // Here the sender is a string. An entry matches if its trimmed IP equals the
                    // sender exactly, or if its host name equals the sender with case ignored.
                    if (args.PropertyName.Equals("READER_DISCONNECT"))
                    {
                        var readerToBeDisconnected = ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == (string)args.Sender || x.ReaderHostName.ToLower() == ((string)args.Sender).ToLower());
                        // A disconnect for a reader that is not in the list has nothing to move,
                        // so handling stops.
                        if (readerToBeDisconnected is null)
                        {
                            return;
                        }

                        // The connected flag is cleared on the calling thread before the list work
                        // is queued, so bindings to this entry update first.
                        readerToBeDisconnected.IsConnected = false;
                        Globals.UIDispatcher.Invoke(() =>
                        {
                            _ = ConnectedReaders.Remove(readerToBeDisconnected);
                            // Unlike the status-event path, validation is enabled here only for
                            // readers discovered over the network.
                            var partiallyConnectedReader = new ReaderModel(this)
                            {
                                FriendlyName = readerToBeDisconnected.FriendlyName,
                                ReaderHostName = readerToBeDisconnected.ReaderHostName,
                                ReaderNetworkIPAddress = readerToBeDisconnected.ReaderNetworkIPAddress,
                                IP = readerToBeDisconnected.IP,
                                CountryCode = readerToBeDisconnected.CountryCode,
                                Firmware = readerToBeDisconnected.Firmware,
                                ManufactureDate = readerToBeDisconnected.ManufactureDate,
                                Model = readerToBeDisconnected.Model,
                                ReaderDiscoveryType = readerToBeDisconnected.ReaderDiscoveryType,
                                SerialNumber = readerToBeDisconnected.SerialNumber,
                                ReaderID = readerToBeDisconnected.ReaderID,
                                ReaderType = readerToBeDisconnected.ReaderType,
                                IsEnabledValidation = readerToBeDisconnected.ReaderDiscoveryType == ReaderDiscoveryType.NETWORK
                            };
                            IReader reader = null;
                            // The kind of IReader to rebuild is chosen by ReaderType. SERIAL gives
                            // an FxReader on the serial port. HH gives a handheld reader or a
                            // rediscovery. Anything else gives a fixed FxReader that uses
                            // ReaderNetworkIPAddress as both host and IP.
                            if (partiallyConnectedReader.ReaderType == READERTYPE.SERIAL)
                            {
                                reader = new FxReader(partiallyConnectedReader.IP, BAUDRATE)
                                {
                                    FriendlyName = readerToBeDisconnected.FriendlyName,
                                    ReaderName = readerToBeDisconnected.ReaderHostName,
                                    HostName = readerToBeDisconnected.ReaderNetworkIPAddress,
                                    IP = readerToBeDisconnected.IP,
                                    Firmware = readerToBeDisconnected.Firmware,
                                    Model = readerToBeDisconnected.Model,
                                    ReaderType = READERTYPE.SERIAL,
                                    SerialNumber = readerToBeDisconnected.SerialNumber
                                };
                            }
                            else if (partiallyConnectedReader.ReaderType == READERTYPE.HH)
                            {
                                // A handheld found over a non-network channel is not rebuilt here.
                                // The discovery flag is cleared and ReDiscoverHHReader runs as a
                                // separate task, and reader stays null.
                                if (partiallyConnectedReader.ReaderDiscoveryType != ReaderDiscoveryType.NETWORK)
                                {
                                    IsHHDiscoveryInProgress = false;
                                    _ = Task.Factory.StartNew(() =>
                                    {
                                        ReDiscoverHHReader();
                                    });
                                }
                                else
                                {
                                    // A network handheld is rebuilt from a ReaderInfo on TCP port
                                    // 5086 with status CONNECTED. CreateReaderInfoItem turns that
                                    // info into the SDK reader that HHReader wraps.
                                    var info = new ReaderInfo($"IP {readerToBeDisconnected.IP}:5086", readerToBeDisconnected.IP, "5086", ReaderStatus.CONNECTED, ReaderCommunicationMode.TCP);
                                    var readerInfoItem = CreateReaderInfoItem(info);
                                    reader = new HHReader(readerInfoItem.Reader)
                                    {
                                        IP = readerToBeDisconnected.IP,
                                        modelName = readerToBeDisconnected.Model,
                                        ReaderName = readerToBeDisconnected.ReaderHostName,
                                        ReaderType = READERTYPE.HH,
                                        HostName = readerToBeDisconnected.ReaderHostName,
                                        CommunicationMode = ReaderCommunicationMode.TCP,
                                        FriendlyName = readerToBeDisconnected.FriendlyName,
                                        SerialNumber = readerToBeDisconnected.SerialNumber,
                                        Firmware = readerToBeDisconnected.Firmware
                                    };
                                }
                            }

                            else
                            {
                                reader = new FxReader(readerToBeDisconnected.ReaderNetworkIPAddress, readerToBeDisconnected.ReaderNetworkIPAddress)
                                {
                                    FriendlyName = readerToBeDisconnected.FriendlyName,
                                    ReaderName = readerToBeDisconnected.ReaderHostName,
                                    HostName = readerToBeDisconnected.ReaderNetworkIPAddress,
                                    IP = readerToBeDisconnected.IP,
                                    Firmware = readerToBeDisconnected.Firmware,
                                    Model = readerToBeDisconnected.Model,
                                    SerialNumber = readerToBeDisconnected.SerialNumber,
                                    ReaderType = READERTYPE.FIXED
                                };
                            }

                            readerToBeDisconnected = null;
                            // The only case where reader is still null is the non-network handheld
                            // one. In that case neither available list gets an entry, and the
                            // handheld is left to the rediscovery task.
                            if (reader != null)
                            {
                                AvailableReaders.Add(partiallyConnectedReader);

                                if (Globals.AvailableReaders.Count(p => p.ReaderName == reader.ReaderName) == 0)
                                {
                                    Globals.AvailableReaders.Add(reader);
                                }
                            }
                        });

                        // The scanner is reported as disconnected only when no handheld left in
                        // Globals.ConnectedReaders still has a Scanner. As long as one handheld
                        // keeps a scanner, no disconnect is reported.
                        if (Globals.ConnectedReaders.FirstOrDefault(e => e.ReaderType == READERTYPE.HH && e.Scanner != null) is null)
                        {
                            ScannerConnectStatus?.Invoke("DisConnected", null);
                        }
                    }

                    #endregion

                    #region LOGIN

                    // Marks the matching entry as logged in and raises IsEnabled so that controls
                    // depending on the login state are evaluated again.
                    if (args.PropertyName.Equals("LOGIN"))
                    {
                        ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == (string)args.Sender || x.ReaderHostName.ToLower() == ((string)args.Sender).ToLower()).IsRMConnected = true;
                        RaisePropertyChanged("IsEnabled");
                    }

                    #endregion

                    #region LOGOUT

                    // Logout does the reverse of LOGIN, but a sender with no matching entry is
                    // ignored instead of being looked up further.
                    if (args.PropertyName.Equals("LOGOUT"))
                    {
                        var reader = ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == (string)args.Sender || x.ReaderHostName.ToLower() == ((string)args.Sender).ToLower());
                        if (reader is not null)
                        {
                            reader.IsRMConnected = false;
                            RaisePropertyChanged("IsEnabled");
                        }
                    }

                    #endregion

                    #region RM_MODE
                    // When a reader that is logged in switches mode, it stays listed but is marked
                    // as not connected. Readers that are not logged in are left unchanged.
                    if (args.PropertyName.Equals("RM_MODE"))
                    {
                        var reader = ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == args.Sender.ToString().Trim() || x.ReaderHostName.ToLower() == ((string)args.Sender).ToLower());
                        if (reader.IsRMConnected)
                        {
                            reader.IsConnected = false;
                        }
                    }

                    #endregion
                    #region AUTO_CONNECT

                    // Matches the same sender against the UI list by host name and against
                    // Globals.ConnectedReaders by ReaderName. It then copies the live reader's
                    // details onto the list entry and marks the entry both logged in and
                    // connected.
                    if (args.PropertyName.Equals("AUTO_CONNECT"))
                    {
                        var availableReader = ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == (string)args.Sender || x.ReaderHostName.ToLower() == ((string)args.Sender).ToLower());
                        var currentReader = Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == (string)args.Sender || x.ReaderName.ToLower() == ((string)args.Sender).ToLower());
                        availableReader.IsRMConnected = true;
                        availableReader.IsConnected = true;
                        availableReader.Firmware = currentReader.Firmware;
                        availableReader.Model = currentReader.Model;
                        availableReader.SerialNumber = currentReader.SerialNumber;
                        availableReader.ManufactureDate = currentReader.MfgDate;
                        // The antenna list for the entry is derived from the reader's configured
                        // antennas together with its currently connected set.
                        availableReader.ConnectedAntennas = GetConnectedAntennaInfo(currentReader.Config.AvailableAntennas, currentReader.connectedAntennas);
                        availableReader.CountryCode = currentReader.CountryCode;
                        RaisePropertyChanged("IsEnabled");
                    }

                    #endregion

                    #region READER_CONNECT

                    // READER_CONNECT is handled only while the live reader has UpdateInProgress
                    // set. Without that flag, or without a live reader, the method returns and
                    // nothing changes.
                    if (args.PropertyName.Equals("READER_CONNECT"))
                    {
                        var currentReader = Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == (string)args.Sender || x.ReaderName.ToLower() == ((string)args.Sender).ToLower());
                        if (currentReader is null || !currentReader.UpdateInProgress)
                        {
                            return;
                        }

                        // The reader may or may not already be in AvailableReaders. If it is not,
                        // nothing is removed and the discovery type keeps its NETWORK default.
                        var readerToBeConnected = AvailableReaders.FirstOrDefault(x => x.IP.Trim() == (string)args.Sender || x.ReaderHostName.ToLower() == ((string)args.Sender).ToLower());
                        Globals.UIDispatcher.Invoke(() =>
                        {
                            var readerType = ReaderDiscoveryType.NETWORK;
                            if (readerToBeConnected is not null)
                            {
                                RemoveAvailableReaders(readerToBeConnected);
                                readerType = readerToBeConnected.ReaderDiscoveryType;
                            }
                            // The new entry takes its data from the live reader in Globals, not
                            // from the available entry. Only the discovery type is carried over
                            // from the available entry.
                            var newReader = new ReaderModel(this)
                            {
                                FriendlyName = currentReader.FriendlyName,
                                ReaderHostName = currentReader.HostName,
                                ReaderNetworkIPAddress = currentReader.IP,
                                IP = currentReader.IP,
                                CountryCode = currentReader.CountryCode,
                                Firmware = currentReader.Firmware,
                                ManufactureDate = currentReader.MfgDate,
                                Model = currentReader.Model,
                                ReaderDiscoveryType = readerType,
                                SerialNumber = currentReader.SerialNumber,
                                ReaderID = currentReader.ReaderID,
                                IsConnected = true,
                                ConnectedAntennas = GetConnectedAntennaInfo(currentReader.Config.AvailableAntennas, currentReader.connectedAntennas),
                            };
                            readerToBeConnected = null;
                            // Adds the entry only if no connected entry has the same IP, so a
                            // repeated connect notification does not create a duplicate row.
                            if (ConnectedReaders != null && ConnectedReaders.FirstOrDefault(e => e.IP == newReader.IP) == null)
                            {
                                ConnectedReaders.Add(newReader);
                            }
                        });
                        // After the insert, the view is refreshed on the view model's dispatcher
                        // so that its sorting and filtering include the new entry.
                        dispatcher.Invoke(() =>
                        {
                            CollectionViewSource.GetDefaultView(ConnectedReaders).Refresh();
                        });
                    }

                    #endregion

                    #region DHCPSTatusChange

                    // A DHCP change means the reader's address may no longer be valid. A modal
                    // error box asking the user to reconnect is shown through Dispatcher.
                    if (args.PropertyName.Equals("DHCPSTatusChange"))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            _ = MessageBoxEx.Show("Reader disconnected.Please reconnect with new IP configurations!", "Network", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                        });
                    }

                    #endregion

                    #region SCANNER_CONNECT

                    // Reports the scanner as connected without checking which reader sent the
                    // notification.
                    if (args.PropertyName.Equals("SCANNER_CONNECT"))
                    {
                        ScannerConnectStatus?.Invoke("Connected", null);
                    }

                    #endregion

                    #region SCANNER_DISCONNECT

                    // Applies the same rule as the disconnect path: the status becomes
                    // DisConnected only when no handheld in Globals.ConnectedReaders still has a
                    // Scanner.
                    if (args.PropertyName.Equals("SCANNER_DISCONNECT"))
                    {
                        if (Globals.ConnectedReaders.FirstOrDefault(e => e.ReaderType == READERTYPE.HH && e.Scanner != null) is null)
                        {
                            ScannerConnectStatus?.Invoke("DisConnected", null);
                        }
                    }

                    #endregion

                    #region FriendlyName

                    // A rename always refers to Globals.SelectedReader. The list entry with the
                    // same trimmed IP receives the new friendly name, and then the view is
                    // refreshed so the row shows it.
                    if (args.PropertyName.Equals("FriendlyName"))
                    {
                        if (Globals.SelectedReader != null)
                        {
                            ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == Globals.SelectedReader.IP.Trim())
                                .UpdateReaderName(Globals.SelectedReader.FriendlyName);
                            dispatcher.Invoke(() =>
                            {
                                CollectionViewSource.GetDefaultView(ConnectedReaders).Refresh();
                            });
                        }
                    }

                    #endregion


                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Reads the antenna event type and ID from the status payload and finds the connected
        /// entry whose IP or host name matches the sender's HostName. It then sets IsConnected on
        /// the antenna with that ID. Event types other than connected and disconnected change
        /// nothing. Any exception is caught and ignored.
        /// </summary>
        private void UpdateAntennaInfo(ObservablePropertyChangedEventArgs args)
        {
            try
            {
                var eventType = (args.EventArgs as Events.StatusEventArgs).StatusEventData.AntennaEventData.AntennaEvent;
                var antennaId = (args.EventArgs as Events.StatusEventArgs).StatusEventData.AntennaEventData.AntennaID;
                if (ConnectedReaders != null)
                {
                    var readerToBeUpdated = ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == ((IEvents)args.Sender).HostName.Trim() || x.ReaderHostName.ToLower().Trim() == ((IEvents)args.Sender).HostName.ToLower().Trim());
                    if (readerToBeUpdated != null)
                    {
                        switch (eventType)
                        {
                            case ANTENNA_EVENT_TYPE.ANTENNA_DISCONNECTED:
                                {

                                    // Antennas are matched by Id against the AntennaID reported in
                                    // the event.
                                    var antenna = readerToBeUpdated.ConnectedAntennas.FirstOrDefault(x => x.Id == antennaId);
                                    antenna.IsConnected = false;

                                }
                                break;
                            case ANTENNA_EVENT_TYPE.ANTENNA_CONNECTED:
                                {
                                    var antenna = readerToBeUpdated.ConnectedAntennas.FirstOrDefault(x => x.Id == antennaId);
                                    antenna.IsConnected = true;
                                }
                                break;
                        }
                    }
                    // The refresh runs whenever ConnectedReaders exists, even if no entry matched
                    // the sender.
                    dispatcher.Invoke(() =>
                    {
                        CollectionViewSource.GetDefaultView(ConnectedReaders).Refresh();
                    });
                }
            }
            catch { }

        }
        /// <summary>
        /// Shows a modal notice with a single OK button stating the value of MAX_CONNECTED_READERS.
        /// For example, a setting of 4 produces "Maximum No Of RFID Readers that can be connected
        /// are 4." The window object is kept in okCancelPopWindow, and the OK button is wired to
        /// ButtonOk_Click.
        /// </summary>
        private void ShowPopupWindow()
        {
            okCancelPopWindow = new OkCancelPopUpWindow();
            var windowHeight = 200;
            List<Button> buttons = new List<Button>();
            // After GetLogicalChildCollection fills the typed list, the buttons are picked out by
            // their Name.
            GetLogicalChildCollection(okCancelPopWindow, buttons);
            // Hidden keeps the Cancel button's layout space, which is why the OK button is given a
            // right margin on the next lines.
            _ = buttons.Find(x => x.Name == "btnCancel").Visibility = Visibility.Hidden;
            var btnOk = buttons.Find(x => x.Name == "btnOk");
            btnOk.Margin = new Thickness(0, 0, 20, 0);
            btnOk.Click += ButtonOk_Click;
            List<TextBlock> textBlocks = new List<TextBlock>();
            GetLogicalChildCollection(okCancelPopWindow, textBlocks);
            // The first text line of the window is set to the limit message. The limit is read
            // from settings at the time the notice is shown.
            _ = textBlocks.Find(x => x.Name == "textBlockConfirmationTitileLine1").Text = "Maximum No Of RFID Readers that can be connected are " + Globals.Settings.MAX_CONNECTED_READERS + ".";
            okCancelPopWindow.Height = windowHeight;
            okCancelPopWindow.Width = 350;
            okCancelPopWindow.MaxHeight = windowHeight;
            okCancelPopWindow.MaxWidth = 350;
            okCancelPopWindow.Title = "Maximum No Of RFID Readers";
            // Setting the owner to the main window is what lets CenterOwner place the dialog over
            // it. ShowDialog then blocks until the user closes it.
            okCancelPopWindow.Owner = Application.Current.MainWindow;
            okCancelPopWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _ = okCancelPopWindow.ShowDialog();

        }
    }   
}
