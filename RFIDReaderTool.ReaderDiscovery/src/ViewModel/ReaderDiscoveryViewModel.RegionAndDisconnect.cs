/*
 * Applies a region and channel selection to the reader picked for region setting, disconnects one
 * or all connected readers, and rebuilds the list of available readers from several discovery
 * passes. SetReaderRegion splits on reader type: SFX readers take a region, with a channel list
 * when hopping applies, and are then disconnected, while other readers take a region and standard
 * followed by an optional frequency setting. When the region window is open, success and failure
 * both close it on the dispatcher, clear the busy indicator and show a result popup on a separate
 * STA thread. Disconnecting moves a reader from the connected collections back to the available
 * ones on the UI dispatcher. Discovery clears the available list except readers in a firmware
 * update, merges network, handheld-over-IP and handheld results, drops readers already connected,
 * and wraps each remaining reader in a ReaderModel.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using Symbol.RFID.SDK.Domain.Reader;
using RFIDReaderTool.ReaderDiscovery.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using RFIDReaderTool.ReaderDiscovery.View;

namespace RFIDReaderTool.ReaderDiscovery.ViewModel
{
    public partial class ReaderDiscoveryViewModel : ViewModelBase, IObserver<PropertyChangedEventArgs>
    {
        /// <summary>
        /// Reads its inputs from ViewModelStaticWrapper.readerDisocveryViewModel (the reader, its
        /// RegionChannels, the hopping flag) and from this instance's SelectedRegion and
        /// SelectedCommustandard. Whatever the outcome, it ends by blocking the calling thread for
        /// three seconds and then clearing SetRegionInProgress on the reader.
        /// </summary>
        private void SetReaderRegion()
        {
            try
            {
                if (ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.ReaderType == READERTYPE.SFXREADER)
                {
                    // GetHopping decides whether the region takes a channel list. When it returns
                    // false, only the region is sent. Otherwise the checked channels go along with
                    // it.
                    if (!ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.GetHopping(SelectedRegion))
                    {
                        ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.SetRegion(SelectedRegion);
                    }
                    else
                    {
                        // The array is sized from the count of checked channels and then filled by
                        // a second pass in list order. For example, if channels 1 and 3 of 4 are
                        // checked, it holds two ChannelValue strings, channel 1's first.
                        var channels = ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Where(x => x.IsSet).ToList();
                        string[] channelValues = new string[(channels).Count];
                        var i = 0;
                        foreach (var channel in ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Where(x => x.IsSet))
                        {
                            channelValues[i] = channel.ChannelValue;
                            i++;
                        }
                        ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.SetRegion(SelectedRegion, channelValues);
                    }
                    // The closing, the list refresh, the disconnect and the popup all happen only
                    // when the region window object exists. Without it, the region is set and
                    // nothing else follows in this branch.
                    if (RegionConfigurationWindowObject != null)
                    {
                        Console.WriteLine("in region config");

                        DisableSetRegionBusyIndicator();
                        dispatcher.Invoke(new Action(() =>
                        {
                            RegionConfigurationWindowObject.Close();
                        }));
                        // IPs are compared after trimming. Only when the reader chosen for
                        // connecting is the one just configured is it marked as region-set, and
                        // the available-readers view is refreshed so the list shows the change.
                        if (SelectedReaderToConnect != null && SelectedReaderToConnect.IP.Trim() == SelectedReaderForRegionSetting.IP.Trim())
                        {
                            SelectedReaderToConnect.UpdateRegionSet();
                            dispatcher.Invoke(new Action(() =>
                            {
                                CollectionViewSource.GetDefaultView(availablereaders).Refresh();
                            }));
                        }
                        Console.WriteLine("in region config----Disconnecting");
                        // In this branch the SFX reader is disconnected after its region changes,
                        // which is why the popup asks the user to connect again.
                        ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.Disconnect();
                        // The popup runs on its own thread set to STA, because WPF windows need a
                        // single-threaded apartment. The thread is started but not joined, so this
                        // method carries on to the three-second sleep without waiting for the
                        // popup.
                        Thread th = new Thread(() =>
                        {
                            Console.WriteLine("in region config----message");
                            ShowRegionConfigurationSuccessPopupWindow("Reader has been successfuly updated. You can now CONNECT", "the reader.");
                        });
                        th.SetApartmentState(ApartmentState.STA);
                        th.Start();
                        Console.WriteLine("in region config----Thread started");
                    }
                }
                else
                {
                    // The hopping flag is read before any reader calls. Together with the number
                    // of checked channels, it decides which frequency setting is sent below.
                    var freqHop = ViewModelStaticWrapper.readerDisocveryViewModel.IsFrequencyHoppingOn;
                    ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.SetReaderActiveRegion(SelectedCommustandard.RegionName, SelectedCommustandard.StandardName);
                    // Non-SFX readers work with channel indices (ChannelIndexValue) rather than
                    // the string values the SFX branch uses. The indices are gathered in
                    // RegionChannels order.
                    int[] channelValues = new int[(ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Where(x => x.IsSet).ToList()).Count];
                    var i = 0;

                    foreach (var channel in ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Where(x => x.IsSet))
                    {
                        channelValues[i] = channel.ChannelIndexValue;
                        i++;
                    }
                    // Collects the indices of unchecked channels in the same list order.
                    int[] disabledChannelValues = new int[(ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Where(x => !x.IsSet).ToList()).Count];
                    var j = 0;
                    foreach (var channel in ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Where(x => !x.IsSet))
                    {
                        disabledChannelValues[j] = channel.ChannelIndexValue;
                        j++;
                    }
                    // With hopping off and exactly one channel checked, the reader is set to that
                    // single fixed channel, for example SetFrequncySetting(false, [5]).
                    if (!freqHop && channelValues != null && channelValues.Length == 1)
                    {
                        ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.SetFrequncySetting(false, channelValues);
                    }
                    // Hopping is switched on with a subset only when more than one channel is
                    // checked but not all of them. With 10 channels, 4 checked sends those 4
                    // indices, and all 10 checked sends nothing. With zero checked, neither call
                    // is made, so only the region and standard change.
                    if (channelValues != null && channelValues.Any() && channelValues.Length > 1 && channelValues.Length != ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Count)
                    {
                        ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.SetFrequncySetting(true, channelValues);
                    }

                    if (RegionConfigurationWindowObject != null)
                    {
                        DisableSetRegionBusyIndicator();
                        dispatcher.Invoke(new Action(() =>
                        {
                            RegionConfigurationWindowObject.Close();
                        }));
                        if (SelectedReaderToConnect != null && SelectedReaderToConnect.IP.Trim() == SelectedReaderForRegionSetting.IP.Trim())
                        {
                            SelectedReaderToConnect.UpdateRegionSet();
                            dispatcher.Invoke(new Action(() =>
                            {
                                CollectionViewSource.GetDefaultView(availablereaders).Refresh();
                            }));
                        }
                        // Unlike the SFX branch, the reader is not disconnected here before the
                        // success popup.
                        Thread th = new Thread(() => {
                            ShowRegionConfigurationSuccessPopupWindow("Reader has been successfuly updated. You can now CONNECT", "the reader.");

                        });
                        th.SetApartmentState(ApartmentState.STA);
                        th.Start();
                    }
                    
                }
            }
            catch (rfid.api.InvalidUsageException ex)
            {
                // The status message is the exception's Info, with the vendor message appended in
                // parentheses unless it is "None". For example, Info "X" with vendor message
                // "None" gives just "X".
                DisableSetRegionBusyIndicator();
                if (RegionConfigurationWindowObject != null)
                {
                    dispatcher.Invoke(new Action(() => { RegionConfigurationWindowObject.Close(); }));
                }
                ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.UpdateStatusMessage = ex.Info + (ex.VendorMessage == "None" ? string.Empty : " ( " + ex.VendorMessage + " )");
                Globals.Log(ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.UpdateStatusMessage);
                Thread th = new Thread(() =>
                {
                    ShowRegionConfigurationSuccessPopupWindow("Reader has failed to update.", "Try later.");
                });
                th.SetApartmentState(ApartmentState.STA);
                th.Start();

            }
            catch (rfid.api.OperationFailureException exc)
            {
                // Same handling as the case above, except the text comes from StatusDescription.
                DisableSetRegionBusyIndicator();
                if (RegionConfigurationWindowObject != null)
                {
                    dispatcher.Invoke(new Action(() => { RegionConfigurationWindowObject.Close(); }));
                }
                ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.UpdateStatusMessage = exc.StatusDescription + (exc.VendorMessage == "None" ? string.Empty : " ( " + exc.VendorMessage + " )");
                Globals.Log(ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.UpdateStatusMessage);
                Thread th = new Thread(() =>
                {
                    ShowRegionConfigurationSuccessPopupWindow("Reader has failed to update.", "Try later.");
                });
                th.SetApartmentState(ApartmentState.STA);
                th.Start();
            }
            catch (Exception exc)
            {
                // Any other exception uses its Message. The reader's status message is logged and
                // the failure popup is shown the same way.
                DisableSetRegionBusyIndicator();
                if (RegionConfigurationWindowObject != null)
                {
                    dispatcher.Invoke(new Action(() => { RegionConfigurationWindowObject.Close(); }));
                }
                ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.UpdateStatusMessage = exc.Message;
                Globals.Log(ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.UpdateStatusMessage);
                Thread th = new Thread(() =>
                {
                    ShowRegionConfigurationSuccessPopupWindow("Reader has failed to update.", "Try later.");
                });
                th.SetApartmentState(ApartmentState.STA);
                th.Start();
            }
            // Runs after success or after any of the handled failures, so SetRegionInProgress is
            // cleared only once the three-second pause is over.
            Thread.Sleep(3000);
            ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.SetRegionInProgress = false;
        }
        /// <summary>
        /// Restores the ping indicator to "NORMAL" and stops the timer, so each start of the timer
        /// produces a single reset. The sender must be a DispatcherTimer or the cast throws.
        /// </summary>
        private void pingButtonTimer_Tick(object sender, EventArgs e)
        {
            var timer = (System.Windows.Threading.DispatcherTimer)sender;
            PingStatus = "NORMAL";
            RaisePropertyChanged("PingStatus");
            timer.Stop();
        }
        /// <summary>
        /// Clears the connect-failure text on both screens that show it. Either label may be
        /// missing, so each is null-checked before it is cleared. The timer stops after one tick.
        /// </summary>
        private void errorMsgTimer_Tick(object sender, EventArgs e)
        {
            var timer = (System.Windows.Threading.DispatcherTimer)sender;
            var label = GetConnectFailedLabel("connectFaileStatuslb");
            var labelOnWelcomeScreen = GetConnectFailedLabel("connectionStatusOnWelcomescreen");
            if (label != null)
            {
                label.Content = "";
            }
            if (labelOnWelcomeScreen != null)
            {
                labelOnWelcomeScreen.Content = "";
            }
            timer.Stop();
        }

        /// <summary>
        /// Same one-shot reset as the ping button timer, but for the selected reader's ping status.
        /// </summary>
        private void selctedReaderpingTimer_Tick(object sender, EventArgs e)
        {
            var timer = (System.Windows.Threading.DispatcherTimer)sender;
            SelectedReaderPingStatus = "NORMAL";
            RaisePropertyChanged("SelectedReaderPingStatus");
            timer.Stop();
        }
        /// <summary>
        /// Works on SelectedReaderToDisconnect and ignores commandParameter. It does nothing when
        /// Globals.ConnectedReaders is empty. Any exception raised inside the try, including one
        /// from the dispatcher calls, is caught and discarded.
        /// </summary>
        private void DisconnectReaderAction(Object commandParameter)
        {
            try
            {

                if (Globals.ConnectedReaders.Any())
                {

                    // Matched by IP after trimming, as elsewhere in this method.
                    var readerToBeDisconnected = Globals.ConnectedReaders.FirstOrDefault(x => x.IP.Trim() == SelectedReaderToDisconnect.IP.Trim());

                    // Validation is disabled for readers whose IP contains PIXIE_COM and for SFX
                    // readers over BT_SPP, and enabled for all others. This is set before the
                    // model moves back to the available list.
                    if (readerToBeDisconnected != null)
                        SelectedReaderToDisconnect.IsEnabledValidation = (readerToBeDisconnected.IP.Contains(PIXIE_COM) || (readerToBeDisconnected.ReaderType == READERTYPE.SFXREADER && readerToBeDisconnected.CommunicationMode == ReaderCommunicationMode.BT_SPP) ) ? false : true;
                    // If Globals.AvailableReaders has no entry with this IP, the low-level reader
                    // is also moved from Globals.ConnectedReaders to Globals.AvailableReaders.
                    // Otherwise only the view-facing collections change. Both paths call
                    // DisconnectReader inside the same dispatcher call as the list moves.
                    if (Globals.AvailableReaders.FirstOrDefault(x => x.IP.Trim() == SelectedReaderToDisconnect.IP.Trim()) == null)
                    {
                        if (readerToBeDisconnected != null)
                        {
                            Globals.UIDispatcher.Invoke(new Action(() =>
                            {
                                availablereaders.Add(SelectedReaderToDisconnect);
                                ConnectedReaders.Remove(SelectedReaderToDisconnect);

                                Globals.AvailableReaders.Add(readerToBeDisconnected);
                                Globals.ConnectedReaders.Remove(readerToBeDisconnected);
                                rfidReaderManager.DisconnectReader(readerToBeDisconnected);

                            }));
                            // Once the removal is done, if no remaining connected SFX reader has a
                            // scanner, listeners are told the scanner is "DisConnected". This
                            // check runs only on the first path.
                            if (Globals.ConnectedReaders.FirstOrDefault(e => e.ReaderType == READERTYPE.SFXREADER && e.Scanner != null) == null)
                            {
                                ScannerConnectStatus?.Invoke("DisConnected", null);
                            }
                        }
                    }
                    else
                    {
                        if (readerToBeDisconnected != null)
                        {
                            Globals.UIDispatcher.Invoke(new Action(() =>
                            {
                                availablereaders.Add(SelectedReaderToDisconnect);
                                ConnectedReaders.Remove(SelectedReaderToDisconnect);
                                rfidReaderManager.DisconnectReader(readerToBeDisconnected);

                            }));
                        }
                    }

                    // Config names are reloaded and mapped to reader names because the set of
                    // connected readers has just changed.
                    LoadConfigNameDescriptions();
                    SetConfigNameToReaderName();
                }
            }
            catch
            {

            }
        }

        private void DisconnectAllReaderAction(Object commandParameter)
        {
            // Works on a copy of ConnectedReaders, because each disconnect removes an entry from
            // ConnectedReaders, and removing from a collection while enumerating it would throw
            // InvalidOperationException.
            ObservableCollection<ReaderModel> observableCollection = new ObservableCollection<ReaderModel>();

            foreach (ReaderModel reader in ConnectedReaders)
            {

                observableCollection.Add(reader);
            }

            foreach (ReaderModel reader in observableCollection)
            {

                // Each copied reader is looked up again by exact (untrimmed) IP and made the
                // selection before DisconnectCommand is executed, so the command acts on that
                // reader.
                SelectedReaderToDisconnect = ConnectedReaders.FirstOrDefault(x => x.IP == reader.IP);
                DisconnectCommand.Execute(null);
            }
        }
        /// <summary>
        /// Opens the web page of the reader currently selected for connecting.
        /// </summary>
        private void OpenReaderWebPageAction(Object commandParameter)
        {
            OpenReaderWebPage(SelectedReaderToConnect.IP);
        }

        /// <summary>
        /// Opens the web page of the reader at ip in the browser; the firmware view opens it too.
        /// </summary>
        public static void OpenReaderWebPage(string ip)
        {
            string adress = string.Empty;
            adress = "https://" + ip;
            try
            {
                RequestURL(adress);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("SSL") || ex.Message.Contains("trust"))
                {
                    adress = "https://" + ip;
                }
                else
                {
                    adress = "http://" + ip;
                }
            }
            Process.Start(adress);

        }
        /// <summary>
        /// Downloads the whole response body with WebClient and returns true only when it is
        /// non-empty and contains a fixed marker text. Network and TLS errors propagate as
        /// exceptions, which is what OpenReaderWebPage's fallback reacts to.
        /// </summary>
        private static Boolean RequestURL(string URL)
        {
            Boolean Found = false;
            WebClient client = new WebClient();
            Stream stream = client.OpenRead(URL);
            StreamReader reader = new StreamReader(stream);
            String content = "";
            content = reader.ReadToEnd();
            if ((content != null) && (content.Length > 0) && (content != ""))
            {
                if (content.Contains("Zebra RFID Reader"))
                    Found = true;
                else
                    Found = false;
            }
            stream.Close();
            return Found;
        }
        private void PopulateAvailableReaders()
        {
            Console.WriteLine("Discovery Start Time:"+DateTime.Now.ToString());
            // Timeout count, per-attempt timeout and local UDP port for the network discovery all
            // come from Globals.Settings.
            int udpTimeout = Globals.Settings.udpTimeOut;
            int noOfTimeOuts = Globals.Settings.maxNoOfTimeOuts;
            int udpLocalPort = Globals.Settings.udpLocalPort;
            // Repeatedly removes the first available reader that is not in a firmware update,
            // until none is left. For example, [A updating, B, C] loses B and then C and keeps A,
            // so readers being updated stay listed.
            if (availablereaders != null && availablereaders.Count > 0)
            {
                List<string> inProgressReaders = new List<string>();
                foreach (var updatingFWreader in Globals.UpdatingFirmwareReaders.Where(p => p.UpdateInProgress))
                {
                    inProgressReaders.Add(updatingFWreader.IP);
                }
                ReaderModel rm;
                do
                {
                    rm = availablereaders.FirstOrDefault(p => !inProgressReaders.Contains(p.IP));
                    dispatcher.Invoke(new Action(() =>
                    {
                        RemoveAvailableReaders(rm);
                    }));
                } while (rm != null);
            }

            // DiscoverPixie is started on a task and not awaited, so it runs alongside the
            // discovery passes below.
            Task.Factory.StartNew(() =>
             {
                 DiscoverPixie();
             });

            // Globals.AvailableReaders is rebuilt from scratch on each pass. Every source below
            // drops readers with an empty Model.
            Globals.AvailableReaders.Clear();

            var readers = rfidReaderManager.Discover(udpTimeout, noOfTimeOuts, udpLocalPort);
            Globals.AvailableReaders.AddRange(readers.Where(p => p.Model.Length > 0));
            try
            {
                Console.WriteLine("DiscoverHHOverIP called:");
                // A failure in handheld-over-IP discovery is only written to the console and does
                // not stop the other passes.
                var rdrsOverIP = DiscoverHHOverIP();
                if (rdrsOverIP != null)
                {
                    Globals.AvailableReaders.AddRange(rdrsOverIP.Where(p => p.Model.Length > 0).ToList());
                }
                Console.WriteLine("DiscoverHHOverIP ended:");
            }
            catch(Exception ex)
            {
                Console.WriteLine("DiscoverHHOverIP error:"+ex.Message);
            }
            try
            {
                IReader[] readersHH = null;
                // The handheld-discovery flag is cleared before DiscoverHH runs. A failure there
                // is logged and the readers already gathered are kept.
                IsHHDiscoveryInProgress = false;
                readersHH = rfidReaderManager.DiscoverHH();
                Globals.AvailableReaders.AddRange(readersHH.Where(p => p.Model.Length > 0).ToList());
            }
            catch (Exception ex)
            {
                Globals.Log("HHreader failed:" + ex?.ToString());
            }
            // Readers in a firmware update are removed from the fresh results, because their
            // entries were kept in the list above.
            foreach (var updatingFWreader in Globals.UpdatingFirmwareReaders.Where(p => p.UpdateInProgress))
            {
                var fwr = Globals.AvailableReaders.FirstOrDefault(p => p.IP == updatingFWreader.IP);
                if (fwr != null)
                {
                    Globals.AvailableReaders.Remove(fwr);
                }
            }
            // Each connected reader found again by exact IP takes the discovered scanner and its
            // ScannerID. Its discovered copy is then removed, so a connected reader never appears
            // in the available list too. Errors while copying the scanner are ignored, and the
            // removal still happens.
            if (Globals.ConnectedReaders != null && Globals.ConnectedReaders.Any())
            {
                foreach (var reader in Globals.ConnectedReaders)
                {
                    var discoveredReader = Globals.AvailableReaders.FirstOrDefault(x => x.IP == reader.IP);

                    if (discoveredReader != null)
                    {
                        try
                        {
                            if (discoveredReader.Scanner != null)
                            {

                                {

                                    if (reader.Scanner == null)
                                    {
                                        reader.Scanner = discoveredReader.Scanner;
                                        reader.ScannerID = discoveredReader.Scanner.ScannerID;
                                    }
                                    else
                                    {
                                        reader.Scanner.ScannerID = discoveredReader.Scanner.ScannerID;
                                        reader.ScannerID = discoveredReader.Scanner.ScannerID;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        Globals.AvailableReaders.Remove(discoveredReader);
                    }
                }
            }

            // Serial numbers come from the raw value for SFX readers, from ReaderID when the IP
            // contains PIXIE_COM, and from GetSerialNumber otherwise. HID mode is set only for SFX
            // readers whose name contains "HIDKB". Validation is also disabled for IPs containing
            // "-".
            foreach (var rdr in Globals.AvailableReaders)
            {
                ReaderModel r = null;
                // The reader at USB_FX_IP is treated as a fixed reader and starts as BACKTOBACK.
                // It becomes USB only if USB_FX_HOST_IP answers a ping.
                if (rdr.IP.Trim()== USB_FX_IP.Trim())
                {
                    r = new ReaderModel(this)
                    {
                        ReaderDiscoveryType = ReaderDiscoveryType.BACKTOBACK,
                        FriendlyName = rdr.FriendlyName,
                        ReaderHostName = rdr.ReaderName,
                        ReaderNetworkIPAddress = rdr.HostName,
                        IP = rdr.IP,
                        Firmware = rdr.firmwareVersion,
                        Model = rdr.Model,
                        SerialNumber = GetSerialNumber(rdr.SerialNumber),
                        ReaderID = rdr.ReaderID,
                        ManufactureDate = GetManufacturingDate(rdr.SerialNumber),
                        IsConnected = false,
                        IsEnabled = false,
                        ReaderType = READERTYPE.FIXEDREADER,
                        IsEnabledValidation = (rdr.IP.Contains(PIXIE_COM) || (rdr.ReaderType == READERTYPE.SFXREADER && rdr.CommunicationMode == ReaderCommunicationMode.BT_SPP) ) ? false : true
                    };
                    if (rfidReaderManager.Ping(USB_FX_HOST_IP))
                    {
                        r.ReaderDiscoveryType = ReaderDiscoveryType.USB;
                    }
                }
                else
                {
                    // Handhelds (HANDHELD and SFXREADER name the same type) map by communication
                    // mode: HHUsb over USB, BT over BLUETOOTH or BT_SPP, LE over BT_LE, and
                    // ETHERNET otherwise. All other readers map to ETHERNET.
                    r = new ReaderModel(this)
                    {
                        ReaderDiscoveryType = rdr.ReaderType == READERTYPE.HANDHELD && rdr.CommunicationMode == ReaderCommunicationMode.USB ? ReaderDiscoveryType.HHUsb : rdr.ReaderType == READERTYPE.HANDHELD && rdr.CommunicationMode == ReaderCommunicationMode.BLUETOOTH ? ReaderDiscoveryType.BT
                        : (rdr.ReaderType == READERTYPE.SFXREADER ? (rdr.CommunicationMode == ReaderCommunicationMode.BT_LE ? ReaderDiscoveryType.LE
                        : (rdr.CommunicationMode == ReaderCommunicationMode.BT_SPP ? ReaderDiscoveryType.BT : ReaderDiscoveryType.ETHERNET)) : ReaderDiscoveryType.ETHERNET),
                        FriendlyName = rdr.FriendlyName,
                        ReaderNetworkIPAddress = rdr.HostName,
                        ReaderHostName = rdr.ReaderName,
                        IP = rdr.IP,
                        Firmware = rdr.firmwareVersion,
                        Model = rdr.Model,
                        SerialNumber = rdr.ReaderType == READERTYPE.SFXREADER ? rdr.SerialNumber
                    : (rdr.IP.Contains(PIXIE_COM) ? rdr.ReaderID : GetSerialNumber(rdr.SerialNumber)),
                        ReaderID = rdr.ReaderID,
                        ManufactureDate = rdr.ReaderType == READERTYPE.SFXREADER ? rdr.MfgDate : GetManufacturingDate(rdr.SerialNumber),
                        IsConnected = false,
                        IsEnabled = false,
                        ReaderType = rdr.ReaderType,
                        IsHIDModeEnabled = rdr.ReaderType == READERTYPE.SFXREADER ? (rdr.ReaderName.Contains("HIDKB") ? true : false) : false,
                        IsEnabledValidation = (rdr.IP.Contains(PIXIE_COM) || rdr.IP.Contains("-") || (rdr.ReaderType == READERTYPE.SFXREADER && rdr.CommunicationMode == ReaderCommunicationMode.BT_SPP)) ? false : true
                    };
                }
                // For model 9500 readers other than the USB one, the network name is the first
                // dot-separated label of discoverHostName, uppercased. For example,
                // "rdr01.lab.local" gives "RDR01".
                if (rdr.modelNumber.Contains("9500") && rdr.IP.Trim() != USB_FX_IP.Trim())
                {
                    r.ReaderNetworkIPAddress = rdr.discoverHostName.Split('.')[0].ToUpper();
                }
                // For models 7500 and 9600 reached other than through USB_FX_IP, the network name
                // is the reader name uppercased.
                if (rdr.modelNumber.Contains("7500")||rdr.modelNumber.Contains("9600"))
                {
                    if (rdr.IP.Trim() != USB_FX_IP.Trim())
                    {
                        r.ReaderNetworkIPAddress = rdr.ReaderName.ToUpper();
                    }
                }
                try
                {
                    // Readers whose IP is already listed, such as those kept during a firmware
                    // update, are skipped. Adding goes through the dispatcher, and a failure
                    // adding one reader does not stop the loop.
                    if(!availablereaders.Any(x=>x.IP== r.IP))
                    dispatcher.Invoke(new Action(() =>
                    {
                        availablereaders.Add(r);
                    }));
                }
                catch (Exception ex)
                {

                }
            }
            // Only after every reader has been added is the busy indicator turned off, config
            // names remapped and the AvailableReaders change raised.
            DisableBusyIndicator();
            LoadConfigNameDescriptions();
            SetConfigNameToReaderName();
            RaisePropertyChanged("AvailableReaders");
            Console.WriteLine("Discovery End Time:" + DateTime.Now.ToString());
        }
    }
}
