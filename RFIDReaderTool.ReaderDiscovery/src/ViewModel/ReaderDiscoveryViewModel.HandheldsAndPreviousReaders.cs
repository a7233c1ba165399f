/*
 * Finds handheld RFID readers over mDNS and Pixie discovery, keeps several busy flags in step with
 * their bound button texts, formats serial numbers and manufacture dates for display, and
 * reconnects readers kept from earlier sessions. DiscoverHHOverIP runs BrowseHHOverIP on a worker
 * task and then polls; the two meet only through Globals.HHReadersOverIP, which the browse fills,
 * and Globals.isDiscoveryRunning, which it sets when it ends. DeSerializeConnectedReaders marks
 * readers from Globals.PreviouslyConnectedReaders as selected, by model, type or a ping, and
 * ConnectSelectedReadersAction later connects the ones still selected. Each reader that connects
 * becomes a ReaderModel, built with GetSerialNumber, GetManufacturingDate and
 * GetConnectedAntennaInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.ReaderDiscovery.Model;
using RFIDReaderTool.ReaderDiscovery.View;
using Symbol.RFID.SDK.Domain.Reader;
using System.Text.RegularExpressions;
using System.Windows.Automation.Peers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Makaretu.Dns;

namespace RFIDReaderTool.ReaderDiscovery.ViewModel
{
    public partial class ReaderDiscoveryViewModel : ViewModelBase, IObserver<PropertyChangedEventArgs>
    {
        /// <summary>
        /// Blocks the caller for at most about 7.5 s while the mDNS browse runs. It returns null
        /// when the browse found nothing at all. It returns an empty array when entries were found
        /// but all of them were filtered out or are already connected.
        /// </summary>
        public IReader[] DiscoverHHOverIP()
        {
            // The count logged here belongs to the previous run, because the list is replaced just
            // below.
            Globals.Log("calling  ZeroconfResolver: " + Globals.HHReadersOverIP.Count.ToString() + " " + DateTime.Now.ToString("yyyy.MM.dd HH: mm:ss: ffff"));
            List<IReader> FoundHHOverIP = null;
            // Both globals are reset before the browse starts. The wait loop below watches
            // isDiscoveryRunning, and the results are read back from HHReadersOverIP, which
            // BrowseHHOverIP fills.
            Globals.isDiscoveryRunning = false;
            Globals.HHReadersOverIP = new List<string>();
                // The task is not awaited. Its exceptions go only to the console, and the finally
                // block in BrowseHHOverIP still sets the flag, so the wait loop below ends early
                // on failure too.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // "_rfid._tcp.local.", asked 2 times, 2000 ms apart.
                        BrowseHHOverIP("_rfid._tcp", 2, 2000);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("HHreader failed:" + e);
                    }
                });
            // The loop polls 15 times at 500 ms, so it gives up after 7.5 s. The browse itself
            // sleeps 2 × 2000 = 4000 ms plus setup, so it normally sets the flag before the limit.
            int i = 0;
            while (!Globals.isDiscoveryRunning)
            {
                Thread.Sleep(500);
                i = i + 1;
                if (i == 15)
                    break;
            }
            Globals.Log("Got result from ZeroconfResolver: " + Globals.HHReadersOverIP.Count.ToString() + " " + DateTime.Now.ToString("yyyy.MM.dd HH: mm:ss: ffff"));
            if (Globals.HHReadersOverIP != null && Globals.HHReadersOverIP.Count > 0)
            {
                if (FoundHHOverIP == null)
                    FoundHHOverIP = new List<IReader>();

                foreach (string rdr in Globals.HHReadersOverIP)
                {
                    // Each entry has the form "instance name,ip". Index 0 becomes the model and
                    // reader name, and index 1 becomes the IP.
                    string[] Adparr = rdr.Split(',');
                    Globals.Log("Adding device " + Adparr[0]);
                    Globals.Log("Adding device IP " + Adparr[1]);
                    try
                    {
                        // Only instances whose name contains "RFD" are kept. Other services on the
                        // network that advertise the same type are skipped without being logged as
                        // added.
                        if (!Adparr[0].Contains("RFD"))
                            continue;
                    }
                    catch { }
                    bool Found = false;
                    // An address that already appears in Globals.ConnectedReaders is skipped, so
                    // rerunning discovery does not list a connected handheld twice.
                    if (Globals.ConnectedReaders != null && Globals.ConnectedReaders.Any())
                    {
                        if (Globals.ConnectedReaders.FirstOrDefault(tt => tt.IP == Adparr[1]) != null)
                            Found = true;
                    }
                    if (!Found)
                    {
                        // The reader is always addressed on port 5086, with status CONNECTED and
                        // mode RFD40, and the display name "IP <address>:5086".
                        // CreateReaderInfoItem then supplies the underlying reader object that
                        // HHReader wraps.
                        Globals.Log("Not found  " + Adparr[0]);
                        //Create the ReaderInfo
                        var ReaderInfo = new ReaderInfo("IP " + Adparr[1] + ":5086", Adparr[1], "5086", ReaderStatus.CONNECTED, ReaderCommunicationMode.RFD40);
                        //Create the RFIDReaderItem
                        var ConnectedReaderItem = CreateReaderInfoItem(ReaderInfo);
                        // If filling the reader from the instance name throws, the catch builds
                        // the same reader again and names it "RFD-" plus the IP. The device is
                        // listed either way.
                        try
                        {
                            var FoundReader = new HHReader(ConnectedReaderItem.Reader);
                            FoundReader.IP = Adparr[1];
                            FoundReader.Model = Adparr[0];
                            FoundReader.modelName = Adparr[0];
                            FoundReader.firmwareVersion = "";
                            FoundReader.ReaderName = Adparr[0];
                            FoundReader.ReaderType = READERTYPE.HHR;
                            FoundReader.SerialNumber = "";
                            FoundReader.HostName = FoundReader.ReaderName;
                            FoundReader.CommunicationMode = ReaderCommunicationMode.RFD40;
                            FoundReader.MfgDate = "";
                            // The add runs on the dispatcher thread, and Invoke waits until it
                            // finishes, so the list is complete before it is turned into an array.
                            dispatcher.Invoke(new Action(() => { FoundHHOverIP.Add(FoundReader); }));
                        }
                        catch
                        {
                            var FoundReader = new HHReader(ConnectedReaderItem.Reader);
                            FoundReader.IP = Adparr[1];
                            FoundReader.Model = "RFD-" + Adparr[1];
                            FoundReader.modelName = FoundReader.Model;
                            FoundReader.firmwareVersion = "";
                            FoundReader.ReaderName = FoundReader.Model;
                            FoundReader.ReaderType = READERTYPE.HHR;
                            FoundReader.SerialNumber = "";
                            FoundReader.HostName = FoundReader.ReaderName;
                            FoundReader.CommunicationMode = ReaderCommunicationMode.RFD40;
                            FoundReader.MfgDate = "";
                            dispatcher.Invoke(new Action(() => { FoundHHOverIP.Add(FoundReader); }));
                        }
                    }
                    // This is logged for added devices and for already-connected ones, but not for
                    // entries dropped by the "RFD" check.
                    Globals.Log("Added evice " + Adparr[1]);
                }
            }
            Globals.Log("End DiscoverHHOverIP:" + DateTime.Now.ToString("yyyy.MM.dd HH: mm:ss: ffff"));
            // FoundHHOverIP is created only when at least one entry came back. That is where the
            // difference between null and an empty array comes from.
            if (FoundHHOverIP != null)
                return FoundHHOverIP.ToArray();
            else
                return null;

        }

        /// <summary>
        /// Browses mDNS for instances of the service. Each instance whose SRV target resolves to an
        /// IPv4 address is added to Globals.HHReadersOverIP as "instance name,ip". When the browse
        /// is over, isDiscoveryRunning is set so that DiscoverHHOverIP stops waiting.
        /// </summary>
        private static void BrowseHHOverIP(string service, int retries, int retryDelayMilliseconds)
        {
            // This holds the same list object as the global, so entries added here are what
            // DiscoverHHOverIP reads after its wait.
            List<string> found = Globals.HHReadersOverIP;
            // Maps each SRV target host to the first label of its instance name, for example
            // "Reader1._rfid._tcp.local" to "Reader1". It also serves as the lock, because answers
            // can arrive on the receive thread while an earlier answer is still being handled.
            var targets = new Dictionary<DomainName, string>();
            try
            {
                using (var mdns = new MulticastService())
                using (var sd = new ServiceDiscovery(mdns))
                {
                    mdns.AnswerReceived += (s, e) =>
                    {
                        // SRV and A records may come in either the answer section or the
                        // additional section, so both are searched together.
                        var records = e.Message.Answers.Concat(e.Message.AdditionalRecords).ToList();
                        lock (targets)
                        {
                            // The first SRV record seen for a target stores that target's label
                            // and asks for its A record. Later SRV records for the same target are
                            // ignored, so the first instance name wins.
                            foreach (var srv in records.OfType<SRVRecord>().Where(r => !targets.ContainsKey(r.Target)))
                            {
                                targets[srv.Target] = srv.Name.Labels[0];
                                mdns.SendQuery(srv.Target, type: DnsType.A);
                            }
                            // An A record counts only for a known target. This is how the address
                            // is joined to its instance label. AAAA records are not handled, so a
                            // target with only IPv6 addresses never appears.
                            foreach (var a in records.OfType<ARecord>().Where(r => targets.ContainsKey(r.Name)))
                            {
                                string entry = targets[a.Name] + "," + a.Address;
                                // The same host may answer every query round, and this check keeps
                                // the list to one entry for each name and address pair. A host
                                // with two IPv4 addresses gives two entries.
                                if (!found.Contains(entry))
                                    found.Add(entry);
                            }
                        }
                    };
                    // Resolution runs as a chain: an instance found through PTR leads to an SRV
                    // query, and the SRV answer leads to an A query.
                    sd.ServiceInstanceDiscovered += (s, e) => mdns.SendQuery(e.ServiceInstanceName, type: DnsType.SRV);
                    mdns.Start();
                    // Each round queries, then sleeps to collect answers. Once the using blocks
                    // end, the service is disposed, so answers arriving after the last sleep are
                    // lost.
                    for (int i = 0; i < retries; i++)
                    {
                        sd.QueryServiceInstances(service);
                        Thread.Sleep(retryDelayMilliseconds);
                    }
                }
            }
            finally
            {
                // The flag is set even when the browse throws, so the caller's wait never runs to
                // its full timeout because of an error here.
                Globals.isDiscoveryRunning = true;
            }
        }

        /// <summary>
        /// Every Pixie reader the manager returns is added to Globals.AvailableReaders if it has a
        /// model. Its ReaderModel is added to availablereaders if no entry has its IP yet. Any
        /// exception ends the whole pass and is only logged.
        /// </summary>
        private void DiscoverPixie()
        {
            IReader[] Pixie_Readers = null;
            try
            {
                Pixie_Readers = rfidReaderManager.DiscoverPixie();
                ReaderModel ConnectedReader = null;
                foreach (var reader in Pixie_Readers)
                {
                    // RFD40 maps to HANDHELD, HHR over USB to USB, other HHR to HANDHELD, and
                    // everything else to FIXED. HHR readers keep their own serial number and date.
                    // Readers whose IP contains PIXIE_COM show ReaderID as the serial number.
                    // Validation is turned off for PIXIE_COM and HHR WIFI readers.
                    ConnectedReader = new ReaderModel(this)
                    {
                        ReaderDiscoveryType = reader.ReaderType == READERTYPE.RFD40 ? ReaderDiscoveryType.HANDHELD : reader.ReaderType == READERTYPE.HHR ? reader.CommunicationMode == ReaderCommunicationMode.USB ? ReaderDiscoveryType.USB : ReaderDiscoveryType.HANDHELD : ReaderDiscoveryType.FIXED,
                        FriendlyName = reader.FriendlyName,
                        ReaderNetworkIPAddress = reader.HostName,
                        ReaderHostName = reader.ReaderName,
                        IP = reader.IP,
                        Firmware = reader.firmwareVersion,
                        Model = reader.Model,
                        SerialNumber = reader.ReaderType == READERTYPE.HHR ? reader.SerialNumber : reader.IP.Contains(PIXIE_COM) ? reader.ReaderID : GetSerialNumber(reader.SerialNumber),
                        ReaderID = reader.ReaderID,
                        ManufactureDate = reader.ReaderType == READERTYPE.HHR ? reader.MfgDate : GetManufacturingDate(reader.SerialNumber),
                        IsConnected = false,
                        IsEnabled = false,
                        ReaderType = reader.ReaderType,
                        IsEnabledValidation = (reader.IP.Contains(PIXIE_COM) || (reader.ReaderType == READERTYPE.HHR && reader.CommunicationMode == ReaderCommunicationMode.WIFI)) ? false : true
                    };


                    // Each reader with a non-empty model is appended to Globals.AvailableReaders
                    // once, on its own pass through the loop.
                    if (reader.Model.Length > 0)
                        dispatcher.Invoke(new Action(() => Globals.AvailableReaders.Add(reader)));


                    // ConnectedReader is declared outside the loop and captured here. Invoke is
                    // synchronous, so the lambda adds this pass's object. An asynchronous dispatch
                    // could add a later reader instead.
                    if (!availablereaders.Any(x => x.IP == ConnectedReader.IP))
                        dispatcher.Invoke(new Action(() => availablereaders.Add(ConnectedReader)));
                }
            }
            catch (Exception e)
            {
                Globals.Log("Faild to discover pixie: " + e.Message);
            }
        }

        /// <summary>
        /// Raising both names lets bindings to the busy state and to the Find button's text refresh
        /// together.
        /// </summary>
        private void EnableBusyIndicator()
        {
            IsBusy = true;
            
            RaisePropertyChanged("IsBusy");
            RaisePropertyChanged("FindReadersButtonContent");
        }

        /// <summary>
        /// Opens a modal Bluetooth picker over the owner window. It lists only unknown devices,
        /// hiding remembered and authenticated ones, and offers the add-device wizard. Its result
        /// is not read.
        /// </summary>
        private void PairNewReader(System.Windows.Forms.IWin32Window owner)
        {
            var dialog = new InTheHand.Windows.Forms.SelectBluetoothDeviceDialog();

            dialog.ShowAuthenticated = false;
            dialog.ShowRemembered = false;
            dialog.ShowUnknown = true;
            dialog.AddNewDeviceWizard = true;

            dialog.ShowDialog(owner);
        }

        /// <summary>
        /// This mirrors EnableBusyIndicator, so the button text goes back once the flag is cleared.
        /// </summary>
        private void DisableBusyIndicator()
        {
            IsBusy = false;
            RaisePropertyChanged("IsBusy");
            RaisePropertyChanged("FindReadersButtonContent");
        }

        /// <summary>
        /// The region flag and its button text are raised as a pair, like the Find busy indicator.
        /// </summary>
        private void EnableSetRegionBusyIndicator()
        {
            IsRegionBeingSet = true;
            RaisePropertyChanged("IsRegionBeingSet");
            RaisePropertyChanged("SetRegionButtonContent");
        }

        private void DisableSetRegionBusyIndicator()
        {
            IsRegionBeingSet = false;
            RaisePropertyChanged("IsRegionBeingSet");
            RaisePropertyChanged("SetRegionButtonContent");
        }

        /// <summary>
        /// Only IsManualConnection is raised here, because no button text is tied to this flag.
        /// </summary>
        public void EnableManualConnectionBusyIndicator()
        {
            IsManualConnection = true;
            RaisePropertyChanged("IsManualConnection");
        }

        public void DisableManualConnectionBusyIndicator()
        {
            IsManualConnection = false;
            RaisePropertyChanged("IsManualConnection");
        }

        /// <summary>
        /// The first two digits are the year after 2000 and the next three are a 1-based day of the
        /// year. For example, "23045..." gives 2023-01-01 plus 44 days, which is 2023-02-14. Input
        /// with letters, or shorter than 5, gives "   -". Digits that fail to convert give "    -",
        /// with one space more.
        /// </summary>
        string GetManufacturingDate(string serialNumber)
        {
            try
            {
                if ((!string.IsNullOrEmpty(serialNumber)) && Regex.IsMatch(serialNumber, @"[a-zA-Z]"))
                {
                    return "   -";
                }
                else if (string.IsNullOrEmpty(serialNumber) || serialNumber.Length < 5)
                {
                    return "   -";
                }

                // Day 000 gives December 31 of the previous year. Days above 365 are not checked
                // and run on into a later year.
                int year = Convert.ToInt32(serialNumber.Substring(0, 2));
                int daysSinceAnchor = Convert.ToInt32(serialNumber.Substring(2, 3));
                DateTime anchor = new DateTime(year+2000, 1, 1);
                DateTime manfDate = anchor.AddDays(daysSinceAnchor - 1);  

                return manfDate.ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {
                // Convert.ToInt32 throws on input like "1.045", so such serials end up here, not
                // in the short-input branches.
                return "    -";
            }
        }

        /// <summary>
        /// Any letter, a colon, or an empty string gives "   -". A null serial skips the first test
        /// but throws on Contains, so it ends in the catch as "    -". Digit-only serials are
        /// returned unchanged.
        /// </summary>
        string GetSerialNumber(string serialNumber)
        {
            try
            {
                if (((!string.IsNullOrEmpty(serialNumber)) && Regex.IsMatch(serialNumber, @"[a-zA-Z]")) || serialNumber.Contains(':') || string.IsNullOrEmpty(serialNumber))
                {
                    return "   -";
                }
                else
                {
                    return serialNumber;
                }
            }
            catch (Exception)
            {
                return "    -";
            }
        }

        /// <summary>
        /// Builds one entry per available antenna, with all of them off, then turns on each
        /// connected one. For example, available [1,2,3,4] and connected [2] give four entries,
        /// with only Id 2 on. If either array is null, the list is empty.
        /// </summary>
        List<AntennaInfo> GetConnectedAntennaInfo(ushort[] availableAntennas, ushort[] connectedAntennas)
        {
            List<AntennaInfo> antennaInfo = new List<AntennaInfo>();
            if ((availableAntennas != null) && (connectedAntennas != null))
            {
                foreach (var availableAntenna in availableAntennas)
                {
                    antennaInfo.Add(new AntennaInfo()
                    {
                        Id = availableAntenna,
                        IsConnected = false
                    });
                }

                foreach (var connectedAntenna in connectedAntennas)
                {
                    // A connected id with no matching available entry leaves FirstOrDefault null,
                    // and the exception goes to the caller, since there is no catch here. If an id
                    // appears twice among the available antennas, only its first entry is set.
                    antennaInfo.FirstOrDefault(x => x.Id == connectedAntenna).IsConnected = true;
                }
            }

            return antennaInfo;
        }



        /// <summary>
        /// Nothing is read from storage here. It works on the list already in
        /// Globals.PreviouslyConnectedReaders and refills SelectedReadersToConnect from it, in list
        /// order.
        /// </summary>
        public void DeSerializeConnectedReaders()
        {
            Console.WriteLine("Deserialization Start Time: " + DateTime.Now.ToString());
            try
            {
                if (Globals.PreviouslyConnectedReaders != null && Globals.PreviouslyConnectedReaders.Any())
                {
                    var maxLimit = Globals.Settings.MAX_PREVIOUS_READERS;
                    if (Globals.PreviouslyConnectedReaders.Count > maxLimit)
                    {
                        var range = Globals.PreviouslyConnectedReaders.TakeLast(maxLimit);
                        Globals.PreviouslyConnectedReaders.Clear();
                        Globals.PreviouslyConnectedReaders.AddRange(range);
                    }
                }

                // The selection is rebuilt from scratch, so readers chosen on an earlier call do
                // not carry over.
                SelectedReadersToConnect.Clear();
                foreach (var rdr in Globals.PreviouslyConnectedReaders)
                {
                    
                    Ping ping = new Ping();
                    try
                    {
                        // A model name containing "RE" makes the reader RFD40. It and HHR readers
                        // are selected without a ping. A null modelName throws here, and only that
                        // reader is skipped.
                        if (rdr.modelName.IndexOf("RE") > -1)
                        {
                            rdr.IsPinging = true;
                            rdr.IsSelected = true;
                            rdr.ReaderType = READERTYPE.RFD40;
                            if (!SelectedReadersToConnect.Contains(rdr))
                                SelectedReadersToConnect.Add(rdr);
                        }
                        else if (rdr.ReaderType == READERTYPE.HHR)
                        {
                            rdr.IsPinging = true;
                            rdr.IsSelected = true;
                            rdr.ReaderType = READERTYPE.HHR;
                            if (!SelectedReadersToConnect.Contains(rdr))
                                SelectedReadersToConnect.Add(rdr);
                        }
                        else
                        {
                            // Each remaining reader blocks for up to 5000 ms, one after another.
                            // Ten unreachable readers can therefore hold this method for about 50
                            // s.
                            PingReply pingReply = ping.Send(rdr.IP, 5000);
                            if (pingReply.Status == IPStatus.Success)
                            {
                                rdr.IsPinging = true;
                                rdr.IsSelected = true;

                                if (!SelectedReadersToConnect.Contains(rdr))
                                    SelectedReadersToConnect.Add(rdr);
                            }
                            else
                                rdr.IsPinging = false;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure here is caught for each reader, so one bad entry does not stop
                        // the others from being checked.
                        Console.Write("Ping Failed.Reason" + e.Message);
                    }
                }
            }
            catch (SerializationException e)
            {
                Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
            }
            finally
            {
                Console.WriteLine("Deserialization End Time: " + DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Connects every selected reader from the history. It rebuilds SelectedReadersToConnect
        /// and the connected list, then shows one popup listing the readers that failed. An
        /// exception stops the method and is shown in the connect-failed popup, so a failure
        /// partway leaves only the readers before it connected.
        /// </summary>
        public void ConnectSelectedReadersAction(object commandParameter)
        {
            try
            {
                // The main window must implement IMainUI. Selecting its first tab brings the
                // connection view forward before connecting starts.
                var mainWindow = Window.GetWindow(Application.Current.MainWindow) as IMainUI;

                var tabViewcontrol = (mainWindow.GetMainTabControl().Items[0] as TabItem);
                tabViewcontrol.IsSelected = true;

                if (Globals.PreviouslyConnectedReaders != null && Globals.PreviouslyConnectedReaders.Any())
                {
                    // Globals.ConnectedReaders is emptied before any connect. The ConnectedReaders
                    // list below is only added to, and matched by IP.
                    Globals.ConnectedReaders.Clear();
                    if (SelectedReadersToConnect == null)
                        SelectedReadersToConnect = new ObservableCollection<IReader>();

                    SelectedReadersToConnect.Clear();
                    var FailedReaders = new Dictionary<string, string>();

                    // ToList takes a copy of the selected readers first, so changes to the history
                    // while connecting do not disturb the loop.
                    foreach (IReader reader in Globals.PreviouslyConnectedReaders.Where(x => x.IsSelected).ToList())
                    {
                        SelectedReadersToConnect.Add(reader);
                        bool IsFailed = true;
                        IReader FxReader = null;
                        bool IsSucessful = false;
                        if (reader.ReaderType == READERTYPE.RFD40)
                        {
                            FxReader = new RFIDReaderTool.Common.Model.FxReader(reader.IP, BAUDRATE);
                            FxReader.IP = reader.IP;
                            FxReader.Model = reader.Model;
                            FxReader.SerialNumber = reader.ReaderID;
                            FxReader.ReaderID = reader.ReaderID;
                            FxReader.SerialNumber = reader.SerialNumber;
                            FxReader.ReaderType = READERTYPE.RFD40;
                            FxReader.FriendlyName = "RE40 " + reader.IP;
                            FxReader.LastErrorMessage = "";
                        }
                        else if (reader.ReaderType == READERTYPE.HHR)
                        {
                            // For a PIXIE_COM address, the reader is found again through
                            // DiscoverHH, matched by IP or host name. The first match is used.
                            if (reader.IP.ToUpper().StartsWith(PIXIE_COM))
                            {
                                var availableReaders = rfidReaderManager.DiscoverHH();
                                if (availableReaders != null && availableReaders.Length != 0)
                                {
                                    foreach (IReader rfdAvailableReader in availableReaders)
                                    {
                                        if (rfdAvailableReader.IP == reader.IP || rfdAvailableReader.HostName == reader.HostName)
                                        {
                                            FxReader = rfdAvailableReader;
                                            FxReader.ReaderType = READERTYPE.HHR;
                                            FxReader.LastErrorMessage = "";
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Other HHR readers are rebuilt the same way discovery builds
                                // them, on port 5086 with a trimmed IP. The ReaderInfo is kept on
                                // the view model itself, not in a local variable.
                                ReaderInfo = new ReaderInfo("IP " + reader.IP.Trim() + ":5086", reader.IP.Trim(), "5086", ReaderStatus.CONNECTED, ReaderCommunicationMode.RFD40);
                                var ReaderItem = CreateReaderInfoItem(ReaderInfo);
                                FxReader = new HHReader(ReaderItem.Reader);
                                FxReader.IP = reader.IP.Trim();
                                FxReader.modelName = ReaderItem.FriendlyName;
                                FxReader.ReaderName = ReaderItem.FriendlyName;
                                FxReader.ReaderType = READERTYPE.HHR;
                                FxReader.HostName = ReaderItem.FriendlyName;
                                FxReader.CommunicationMode = ReaderItem.CommunicationMode;
                            }

                            // When no reader could be built, a placeholder carries "Reader not
                            // available!". The check below sees that text, skips the connect, and
                            // reports the reader as failed.
                            if (FxReader == null)
                            {
                                FxReader = new HHReader();
                                FxReader.HostName = reader.HostName;
                                FxReader.IP = reader.IP;
                                FxReader.LastErrorMessage = "Reader not available!";
                            }
                        }
                        else
                        {
                            // Readers of any other type are created from host name and IP. If
                            // there is no host name, the IP is used in its place.
                            FxReader = new RFIDReaderTool.Common.Model.FxReader(reader.HostName, reader.IP);
                            FxReader.HostName = (reader.HostName == null) ? reader.IP : reader.HostName;
                            FxReader.ReaderType = reader.ReaderType;
                            FxReader.FriendlyName = reader.FriendlyName;
                            FxReader.ReaderName = reader.ReaderName;
                        }
                        if (FxReader.ReaderType == READERTYPE.HHR && FxReader.LastErrorMessage != null && FxReader.LastErrorMessage.IndexOf("Reader not available") > -1)
                        {
                            IsSucessful = false;
                        }
                        else
                            IsSucessful = rfidReaderManager.ConnectReader(FxReader, ref IsFailed);
                        
                        // A failed reader is recorded by IP with its last error. A second failure
                        // for the same IP makes Dictionary.Add throw, which ends the whole method
                        // in the outer catch.
                        if (IsSucessful)
                        {
                            // Set on every successful connect, so the last successful reader
                            // decides. It is false only when that reader's IP starts with
                            // PIXIE_COM.
                            Globals.IsPixiesEnabled = (FxReader.IP.ToString().ToUpper().StartsWith(PIXIE_COM)) ? false : true;
                            
                            FxReader.TimeConnected = DateTime.Now;
                            ReaderModel ConnectedReader = null;
                            // The fixed USB address is shown as BACKTOBACK, unless the host side
                            // at USB_FX_HOST_IP answers a ping, in which case it is USB.
                            if (FxReader.IP.Trim() == USB_FX_IP.Trim())
                            {
                                ConnectedReader = new ReaderModel(this)
                                {
                                    ReaderDiscoveryType = ReaderDiscoveryType.BACKTOBACK,
                                    FriendlyName = FxReader.IP,
                                    ReaderHostName = FxReader.IP,
                                    ReaderNetworkIPAddress = FxReader.IP,
                                    IP = FxReader.IP,
                                    Firmware = FxReader.ReaderCapabilities.FirwareVersion,
                                    Model = FxReader.Model,
                                    SerialNumber = GetSerialNumber(FxReader.SerialNumber),
                                    ReaderID = FxReader.ReaderID,
                                    ConnectedAntennas = GetConnectedAntennaInfo(FxReader.Config.AvailableAntennas, FxReader.connectedAntennas),
                                    CountryCode = FxReader.CountryCode,
                                    ManufactureDate = GetManufacturingDate(FxReader.SerialNumber),
                                    IsConnected = true,
                                    IsRMConnected = false,
                                    IsEnabled = true
                                };
                                if (rfidReaderManager.Ping(USB_FX_HOST_IP))
                                {
                                    ConnectedReader.ReaderDiscoveryType = ReaderDiscoveryType.USB;
                                }
                            }
                            else
                            {
                                // HHR over USB maps to USB, HHR over WIFI to HANDHELD, and any
                                // other HHR mode to FIXED. RFD40 maps to HANDHELD and the rest to
                                // FIXED. This differs from DiscoverPixie, where non-USB HHR is
                                // always HANDHELD.
                                ConnectedReader = new ReaderModel(this)
                                {
                                    ReaderDiscoveryType = (FxReader.ReaderType == READERTYPE.HHR) ? (FxReader.CommunicationMode == ReaderCommunicationMode.USB) ? ReaderDiscoveryType.USB : (FxReader.CommunicationMode == ReaderCommunicationMode.WIFI) ? ReaderDiscoveryType.HANDHELD : ReaderDiscoveryType.FIXED : (FxReader.ReaderType == READERTYPE.RFD40) ? ReaderDiscoveryType.HANDHELD : ReaderDiscoveryType.FIXED,
                                    FriendlyName = FxReader.FriendlyName,
                                    ReaderHostName = FxReader.ReaderName,
                                    ReaderNetworkIPAddress = FxReader.HostName,
                                    IP = FxReader.IP,
                                    Firmware = FxReader.firmwareVersion,
                                    Model = FxReader.Model,
                                    SerialNumber = FxReader.IP.Contains(PIXIE_COM) || FxReader.ReaderType == READERTYPE.HHR ? FxReader.ReaderID : GetSerialNumber(FxReader.SerialNumber),
                                    ManufactureDate = FxReader.ReaderType == READERTYPE.HHR ? FxReader.MfgDate : GetManufacturingDate(FxReader.SerialNumber),
                                    ReaderID = FxReader.ReaderID,
                                    ReaderType = FxReader.ReaderType,
                                    ConnectedAntennas = GetConnectedAntennaInfo(FxReader.Config.AvailableAntennas, FxReader.connectedAntennas),
                                    CountryCode = FxReader.CountryCode,
                                    IsConnected = true,
                                    IsRMConnected = false,
                                    IsEnabled = true
                                };
                            }

                            // A 9500 is shown under its discovery host name, a 7500/9600 under
                            // its host name, which a loaded reader carries as its ReaderName too.
                            if (reader.modelNumber.Contains("9500"))
                            {
                                // Only the first label of the discovery host name is used, in
                                // capitals. For example, "fx9500-ab.local" becomes "FX9500-AB".
                                ConnectedReader.ReaderNetworkIPAddress = reader.discoverHostName.Split('.')[0].ToUpper();
                            }

                            if (reader.modelNumber.Contains("7500") || reader.modelNumber.Contains("9600"))
                            {
                                ConnectedReader.ReaderNetworkIPAddress = reader.ReaderName.ToUpper();
                            }


                            // The scanner event is raised only for HHR readers with a scanner, and
                            // only when the saved model name matches one of the listed families or
                            // contains "+".
                            if (FxReader.ReaderType == READERTYPE.HHR && FxReader.Scanner != null)
                            {
                                if (reader.modelName.IndexOf("RFD4031-G1") > -1 || reader.modelName.IndexOf("+") > -1 || reader.modelName.IndexOf("RFD8500") > -1 || reader.modelName.IndexOf("RFD90") > -1)
                                {
                                    ScannerConnectStatus?.Invoke("Connected", null);

                                }
                            }

                            // The new model is added unless an entry with the same trimmed IP
                            // exists. If two entries already share that IP, SingleOrDefault
                            // throws, which ends the method in the outer catch.
                            if (ConnectedReaders != null && !ConnectedReaders.Any())
                                ConnectedReaders.Add(ConnectedReader);
                            else if (ConnectedReaders != null)
                            {
                                var rd = ConnectedReaders.SingleOrDefault(x => x.IP.Trim() == reader.IP.Trim());
                                if (rd == null)
                                {
                                    ConnectedReaders.Add(ConnectedReader);
                                }
                            }

                            // A connected handheld is removed from the available lists. Any error
                            // doing so is swallowed, so the connect still counts.
                            try
                            {
                                var FoundReader = Globals.AvailableReaders.FirstOrDefault(x => x.IP.Trim() == FxReader.IP.Trim());

                                if (FoundReader != null && FoundReader.ReaderType == READERTYPE.HHR)
                                {
                                    Globals.AvailableReaders.Remove(FoundReader);
                                }
                                RemoveAvailableReaders(ConnectedReader);
                            }
                            catch
                            {
                            }
                        }
                        else
                            FailedReaders.Add(FxReader.IP, FxReader.LastErrorMessage);

                        // This runs after every reader, whether or not it connected.
                        SetConfigNameToReaderName();
                    }

                    // All failures are gathered into one popup, shown after the loop has tried
                    // every reader.
                    if (FailedReaders.Count > 0)
                    {
                        ShowConnectionFailedPopUpWindow(FailedReaders);
                    }

                    
                    
                }
                // These steps run only when no exception escaped. They run even if there was no
                // history to connect.
                IsFirstTimeLanuch = false;
                RaisePropertyChanged("IsFirstTimeLanuch");
                mainWindow.SetHelpWith123RFIDText("Help with Discovery");
            }
            catch (Exception ex) {
                // Any exception ends the run at once and shows its message. Readers that were
                // already connected stay connected.
                ShowConnectFailPopUp(ex.Message);
            }
        }
    }
}
