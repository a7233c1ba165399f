/*
 * Shows modal message windows for the reader discovery view, copies stored configuration names
 * onto discovered and connected readers, and starts switching a reader's scanner into USB CDC
 * serial emulation. Most popups build an OkCancelPopUpWindow, find its buttons and text blocks by
 * name with a recursive logical-tree search, hide Cancel, and keep the window in a field so the OK
 * handler can close it. LoadConfigNameDescriptions fills ReaderConfigNameDescriptions from
 * filePath, deserializing through CustomBinder, which limits which types can be resolved.
 * SetConfigNameToReaderName reads that list and does nothing while it is null or empty.
 * RegionChannel is a plain data holder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using RFIDReaderTool.ReaderDiscovery.Model;
using RFIDReaderTool.ReaderDiscovery.View;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.ReaderDiscovery.ViewModel
{
    public partial class ReaderDiscoveryViewModel : ViewModelBase, System.IObserver<PropertyChangedEventArgs>
    {
        #region protected methodes

        /// <summary>
        /// Puts message in the first text line of an OK-only modal window titled with
        /// SelectedReaderForRegionSetting.ReaderName, so that reader must be set before the call.
        /// The window goes into okCancelPopWindow, the field ButtonOk_Click closes, and ShowDialog
        /// blocks until it is closed.
        /// </summary>
        public void ShowChannelSelectionErrorMessage(string message)
        {
            okCancelPopWindow = new OkCancelPopUpWindow();
            int height = 200;
            List<Button> buttonList = new List<Button>();
            // The lookups that follow depend on the window holding controls named btnCancel, btnOk
            // and textBlockConfirmationTitileLine1. Find returns the first match in tree order.
            GetLogicalChildCollection(okCancelPopWindow, buttonList);
            Button buttonCancel = buttonList.Find(a => a.Name == "btnCancel");
            buttonCancel.Visibility = Visibility.Collapsed;
            Button buttonOk = buttonList.Find(a => a.Name == "btnOk");
            buttonOk.Margin = new System.Windows.Thickness(0, 0, 20, 0);
            // ButtonOk_Click closes whatever window okCancelPopWindow refers to when the click
            // happens.
            buttonOk.Click += new RoutedEventHandler(ButtonOk_Click);

            List<TextBlock> textBlockList = new List<TextBlock>();
            GetLogicalChildCollection(okCancelPopWindow, textBlockList);
            TextBlock tbConfirmation = textBlockList.Find(x => x.Name == "textBlockConfirmationTitileLine1");
            tbConfirmation.Text = message;

            okCancelPopWindow.Height = height;
            okCancelPopWindow.Width = 400;
            okCancelPopWindow.MaxHeight = height;
            okCancelPopWindow.MaxWidth = 450;
            okCancelPopWindow.Title = SelectedReaderForRegionSetting.ReaderName  +" Region Configuration";
            // An Owner is needed so that CenterOwner has a window to center on. It also keeps the
            // popup above the main window.
            okCancelPopWindow.Owner = Application.Current.MainWindow;
            okCancelPopWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            okCancelPopWindow.ShowDialog();
        }

        /// <summary>
        /// Fills both text lines of an OK-only modal window. Any exception while building or
        /// showing it is written to the console and not rethrown, so callers never see a failure
        /// here.
        /// </summary>
        private void ShowRegionConfigurationSuccessPopupWindow(string firstmessageLine, string secondmessageLine)
        {
            try
            {
                okCancelPopWindow = new OkCancelPopUpWindow();
                int height = 200;
                List<Button> buttonList = new List<Button>();
                GetLogicalChildCollection(okCancelPopWindow, buttonList);
                Button buttonCancel = buttonList.Find(a => a.Name == "btnCancel");
                buttonCancel.Visibility = Visibility.Collapsed;
                Button buttonOk = buttonList.Find(a => a.Name == "btnOk");
                buttonOk.Margin = new System.Windows.Thickness(0, 0, 20, 0);
                buttonOk.Click += new RoutedEventHandler(ButtonOk_Click);

                List<TextBlock> textBlockList = new List<TextBlock>();
                GetLogicalChildCollection(okCancelPopWindow, textBlockList);
                TextBlock tbConfirmation = textBlockList.Find(x => x.Name == "textBlockConfirmationTitileLine1");
                TextBlock tbConfirmation2 = textBlockList.Find(x => x.Name == "textBlockConfirmationTitileLine2");
                tbConfirmation.Text = firstmessageLine;
                tbConfirmation2.Text = secondmessageLine;

                okCancelPopWindow.Height = height;
                okCancelPopWindow.Width = 450;
                okCancelPopWindow.MaxHeight = height;
                okCancelPopWindow.MaxWidth = 450;
                try
                {
                    // Fixed readers are titled by name and all other types by IP. Any exception
                    // while reading SelectedReaderForRegionSetting, including when it is null,
                    // falls back to the generic title.
                    okCancelPopWindow.Title = SelectedReaderForRegionSetting.ReaderType == READERTYPE.FIXED_READER ? SelectedReaderForRegionSetting.ReaderName + " Region Configuration" : SelectedReaderForRegionSetting.IP + " Region Configuration";
                }
                catch
                {
                    okCancelPopWindow.Title = "Region Configuration";
                }
                // Unlike the other popups, no Owner is set, so the window is centered on the
                // screen rather than over the main window.
                okCancelPopWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                okCancelPopWindow.ShowDialog();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error in ShowRegionConfigurationSuccessPopupWindow " + e.Message);
            }
        }

        /// <summary>
        /// Lists each failed reader as one "key: value" line under a heading, shown in red. It uses
        /// its own field and handler so that closing it does not touch okCancelPopWindow.
        /// </summary>
        private void ShowConnectionFailedPopUpWindow(Dictionary<string, string> readersFailed)
        {
            failedToConnectPopUp = new OkCancelPopUpWindow();
            int height = 200;
            List<Button> buttonList = new List<Button>();
            GetLogicalChildCollection(failedToConnectPopUp, buttonList);
            Button buttonCancel = buttonList.Find(a => a.Name == "btnCancel");
            buttonCancel.Visibility = Visibility.Collapsed;
            Button buttonOk = buttonList.Find(a => a.Name == "btnOk");
            buttonOk.Margin = new System.Windows.Thickness(0, 0, 20, 0);
            buttonOk.Click += new RoutedEventHandler(ButtonConnectFailedPopUpOk_Click);

            List<TextBlock> textBlockList = new List<TextBlock>();
            GetLogicalChildCollection(failedToConnectPopUp, textBlockList);
            TextBlock tbConfirmation = textBlockList.Find(x => x.Name == "textBlockConfirmationTitileLine1");
            string textMessage = string.Empty;
            foreach (KeyValuePair<string, string> readerFailed in readersFailed)
            {
                // For example, a single entry with key "ReaderA" and value "Timeout" adds
                // "ReaderA: Timeout\n". An empty dictionary leaves only the heading and the blank
                // line.
                textMessage += readerFailed.Key + ": " + readerFailed.Value + "\n";
            }
            tbConfirmation.Foreground = Brushes.Red;
            tbConfirmation.Text = "List of readers failing to connect.\n \n" + textMessage;

            failedToConnectPopUp.Height = height;
            failedToConnectPopUp.Width = 500;
            failedToConnectPopUp.MaxHeight = height;
            failedToConnectPopUp.MaxWidth = 600;
            failedToConnectPopUp.Title = "Failed to connect readers";
            failedToConnectPopUp.Owner = Application.Current.MainWindow;
            failedToConnectPopUp.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            failedToConnectPopUp.ShowDialog();
        }

        private void ButtonConnectFailedPopUpOk_Click(object sender, RoutedEventArgs e)
        {
            failedToConnectPopUp.Close();
        }

        /// <summary>
        /// Shows the reader's IP inside the message. The window is kept in
        /// readerAlreaddyConnectedopWindow so its own OK handler can close it.
        /// </summary>
        private void ShowReaderAlreadyConnectedPopupWindow(string readerIP)
        {
            readerAlreaddyConnectedopWindow = new OkCancelPopUpWindow();
            int height = 200;
            List<Button> buttonList = new List<Button>();
            GetLogicalChildCollection(readerAlreaddyConnectedopWindow, buttonList);
            Button buttonCancel = buttonList.Find(a => a.Name == "btnCancel");
            buttonCancel.Visibility = Visibility.Collapsed;
            Button buttonOk = buttonList.Find(a => a.Name == "btnOk");
            buttonOk.Margin = new System.Windows.Thickness(0, 0, 20, 0);
            buttonOk.Click += new RoutedEventHandler(ButtonreaderAlreadyConnectedOk_Click);

            List<TextBlock> textBlockList = new List<TextBlock>();
            GetLogicalChildCollection(readerAlreaddyConnectedopWindow, textBlockList);
            TextBlock tbConfirmation = textBlockList.Find(x => x.Name == "textBlockConfirmationTitileLine1");
            tbConfirmation.Text = "Reader(" + readerIP + ") already connected.";

            readerAlreaddyConnectedopWindow.Height = height;
            readerAlreaddyConnectedopWindow.Width = 350;
            readerAlreaddyConnectedopWindow.MaxHeight = height;
            readerAlreaddyConnectedopWindow.MaxWidth = 350;
            readerAlreaddyConnectedopWindow.Title = "Reader Already connected";
            readerAlreaddyConnectedopWindow.Owner = Application.Current.MainWindow;
            readerAlreaddyConnectedopWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            readerAlreaddyConnectedopWindow.ShowDialog();
        }

        /// <summary>
        /// The null check means a click arriving before the window field is set does nothing.
        /// </summary>
        private void ButtonreaderAlreadyConnectedOk_Click(object sender, RoutedEventArgs e)
        {
            if (readerAlreaddyConnectedopWindow != null)
            {
                readerAlreaddyConnectedopWindow.Close();
            }
        }

        /// <summary>
        /// Builds the OK-only popup kept in readerConnectedSuccessfullypopUpWindow. Its OK handler
        /// also moves the main window to its first tab.
        /// </summary>
        private void ShowReaderConnectedSuccessfullyPopupWindow(string readerIP)
        {
            readerConnectedSuccessfullypopUpWindow = new OkCancelPopUpWindow();
            int height = 200;
            List<Button> buttonList = new List<Button>();
            GetLogicalChildCollection(readerConnectedSuccessfullypopUpWindow, buttonList);
            Button buttonCancel = buttonList.Find(a => a.Name == "btnCancel");
            buttonCancel.Visibility = Visibility.Collapsed;
            Button buttonOk = buttonList.Find(a => a.Name == "btnOk");
            buttonOk.Margin = new System.Windows.Thickness(0, 0, 20, 0);
            buttonOk.Click += new RoutedEventHandler(ButtonConnectedSuccessfully_Click);

            List<TextBlock> textBlockList = new List<TextBlock>();
            GetLogicalChildCollection(readerConnectedSuccessfullypopUpWindow, textBlockList);
            TextBlock tbConfirmation = textBlockList.Find(x => x.Name == "textBlockConfirmationTitileLine1");

            // IPs starting with PIXIE_COM are not network addresses, so the "IP" wording is dropped
            // for them.
            if (readerIP.ToUpper().StartsWith(PIXIE_COM))
            {
                tbConfirmation.Text = "Reader with " + readerIP + " already connected.";
            }
            else
            {
                tbConfirmation.Text = "Reader with IP " + readerIP + " already connected.";
            }


            readerConnectedSuccessfullypopUpWindow.Height = height;
            readerConnectedSuccessfullypopUpWindow.Width = 350;
            readerConnectedSuccessfullypopUpWindow.MaxHeight = height;
            readerConnectedSuccessfullypopUpWindow.MaxWidth = 350;
            readerConnectedSuccessfullypopUpWindow.Title = "Reader Connected";
            readerConnectedSuccessfullypopUpWindow.Owner = Application.Current.MainWindow;
            readerConnectedSuccessfullypopUpWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            readerConnectedSuccessfullypopUpWindow.ShowDialog();
        }

        /// <summary>
        /// After closing the popup, this selects tab 0 of the main tab control and clears
        /// IsFirstTimeLanuch. It then raises the change notification so bindings on that flag
        /// update; this is the same sequence as NavigateToDiscovery.
        /// </summary>
        private void ButtonConnectedSuccessfully_Click(object sender, RoutedEventArgs e)
        {
            if (readerConnectedSuccessfullypopUpWindow != null)
            {
                readerConnectedSuccessfullypopUpWindow.Close();
                // The main window must implement IMainUI. The as-cast gives null otherwise, and
                // the call on it would throw.
                TabControl mainTabControl = (Window.GetWindow(Application.Current.MainWindow) as Common.Interface.IMainUI).GetMainTabControl();
                (mainTabControl.Items[0] as TabItem).IsSelected = true;
                IsFirstTimeLanuch = false;
                RaisePropertyChanged("IsFirstTimeLanuch");
            }
        }

        /// <summary>
        /// Performs the tab switch and flag reset without any popup. Index 0 of the main tab
        /// control's items is taken as the target tab.
        /// </summary>
        private void NavigateToDiscovery()
        {
            TabControl mainTabControl = (Window.GetWindow(Application.Current.MainWindow) as Common.Interface.IMainUI).GetMainTabControl();
            (mainTabControl.Items[0] as TabItem).IsSelected = true;
            IsFirstTimeLanuch = false;
            RaisePropertyChanged("IsFirstTimeLanuch");
        }

        /// <summary>
        /// Show PopUp Window with error on connect
        /// </summary>
        private void ShowConnectFailPopUp(string errorMessage)
        {
            okCancelPopWindow = new OkCancelPopUpWindow();
            int height = 200;
            List<Button> buttonList = new List<Button>();
            GetLogicalChildCollection(okCancelPopWindow, buttonList);
            Button buttonCancel = buttonList.Find(a => a.Name == "btnCancel");
            buttonCancel.Visibility = Visibility.Collapsed;
            Button buttonOk = buttonList.Find(a => a.Name == "btnOk");
            buttonOk.Margin = new System.Windows.Thickness(0, 0, 20, 0);
            buttonOk.Click += new RoutedEventHandler(ButtonOk_Click);

            List<TextBlock> textBlockList = new List<TextBlock>();
            GetLogicalChildCollection(okCancelPopWindow, textBlockList);
            TextBlock tbConfirmation = textBlockList.Find(x => x.Name == "textBlockConfirmationTitileLine1");
            // A null or empty errorMessage is replaced with a default text, so the window never
            // shows a blank line.
            tbConfirmation.Text = string.IsNullOrEmpty(errorMessage) ? "Connection already exists or reader is unreachable!" : errorMessage;

            okCancelPopWindow.Height = height;
            okCancelPopWindow.Width = 350;
            okCancelPopWindow.MaxHeight = height;
            okCancelPopWindow.MaxWidth = 350;
            okCancelPopWindow.Title = "Connect Failed";
            okCancelPopWindow.Owner = Application.Current.MainWindow;
            okCancelPopWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            okCancelPopWindow.ShowDialog();
        }

        /// <summary>
        /// The window is a local variable, not a field, because it is not referenced after
        /// ShowDialog returns.
        /// </summary>
        private void ShowRegionNotSetPopUp()
        {
            RegionNotSetPopWindow regionNotSetPopWindow = new RegionNotSetPopWindow();
            regionNotSetPopWindow.Owner = Application.Current.MainWindow;
            regionNotSetPopWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            regionNotSetPopWindow.ShowDialog();
        }

        /// <summary>
        /// The reader is passed to the window's constructor. Close is called on it once the modal
        /// ShowDialog call has returned.
        /// </summary>
        private void ShowLLRPConnectionFailedPopup(IReader fxReader)
        {
            LLRPConnectionFailedPopupWindow llrpConnectionFailedPopupWindow = new LLRPConnectionFailedPopupWindow(fxReader);
            llrpConnectionFailedPopupWindow.Owner = Application.Current.MainWindow;
            llrpConnectionFailedPopupWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            llrpConnectionFailedPopupWindow.ShowDialog();
            llrpConnectionFailedPopupWindow.Close();
        }

        /// <summary>
        /// This handler is shared by every popup stored in okCancelPopWindow: channel selection
        /// error, region success and connect failure.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            okCancelPopWindow.Close();
        }

        /// <summary>
        /// Depth-first pre-order walk: each child that is a DependencyObject is added when it is a
        /// T, then its own children are visited, so matches come out in document order. Children
        /// that are not DependencyObjects, such as plain string content, are skipped. Elements that
        /// exist only in a control template are in the visual tree, not the logical tree, so they
        /// are never found.
        /// </summary>
        private void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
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

                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }

        /// <summary>
        /// Searches the whole main window for Labels and returns the first one with the given name,
        /// or null when none matches.
        /// </summary>
        private Label GetConnectFailedLabel(string labelName)
        {
            List<Label> labelList = new List<Label>();
            GetLogicalChildCollection(Application.Current.MainWindow, labelList);
            Label label = labelList.Find(x => x.Name == labelName);
            if (label != null)
                return label;
            return null;
        }

        /// <summary>
        /// Leaves ReaderConfigNameDescriptions unchanged on every failure. FileMode.Open throws
        /// when the file is missing, and the outer catch swallows it; so File.Exists is only
        /// reached after the open has already succeeded. A zero-length file is skipped. A
        /// SerializationException, including those thrown by CustomBinder, is swallowed by the
        /// inner catch.
        /// </summary>
        private void LoadConfigNameDescriptions()
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            // The binder has to be set before Deserialize, so that every type name in the stream
            // passes through CustomBinder.BindToType.
            binaryFormatter.Binder = new CustomBinder();
            try
            {
                using (FileStream readerStream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                {
                    try
                    {
                        if (File.Exists(filePath))
                        {
                            FileInfo fi = new FileInfo(filePath);
                            if (fi.Length != 0)
                            {
                                ReaderConfigNameDescriptions = (List<ReaderConfigNameDescription>)binaryFormatter.Deserialize(readerStream);
                            }
                        }
                    }
                    catch (System.Runtime.Serialization.SerializationException)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Maps a discovery type to the communication mode stored with saved names. NETWORK,
        /// BACKTOBACK and any unlisted value all give TCP, USB gives USB and BLUETOOTH gives BTLE.
        /// </summary>
        private ReaderCommunicationMode GetCommMode(ReaderDiscoveryType readerDiscoveryType)
        {
            ReaderCommunicationMode commMode = ReaderCommunicationMode.TCP;
            switch (readerDiscoveryType)
            {
                case ReaderDiscoveryType.USB: commMode = ReaderCommunicationMode.USB; break;
                case ReaderDiscoveryType.NETWORK: commMode = ReaderCommunicationMode.TCP; break;
                case ReaderDiscoveryType.BLUETOOTH: commMode = ReaderCommunicationMode.BTLE; break;
                case ReaderDiscoveryType.BACKTOBACK: commMode = ReaderCommunicationMode.TCP; break;
                default: break;
            }
            return commMode;
        }

        /// <summary>
        /// Copies saved configuration names onto readers as friendly names, first for
        /// ConnectedReaders and then for availablereaders. Each list view is refreshed on the
        /// dispatcher afterwards. Any exception stops the pass silently, so names already applied
        /// stay as they are.
        /// </summary>
        private void SetConfigNameToReaderName()
        {
            try
            {
                if (ReaderConfigNameDescriptions != null && ReaderConfigNameDescriptions.Any())
                {
                    if (ConnectedReaders != null && ConnectedReaders.Any())
                    {
                        foreach (ReaderModel rdr in ConnectedReaders)
                        {
                            // Because && binds tighter than ||, an entry matches when its
                            // non-empty ReaderID equals the reader's or its SerialNumber is longer
                            // than 4 characters and equal. In both cases CommunicationMode must
                            // also equal GetCommMode of the reader. For example, an entry with an
                            // empty ReaderID and serial "ABCDE1" matches a USB-discovered reader
                            // with that serial only if the entry's mode is USB. The first matching
                            // entry wins.
                            ReaderConfigNameDescription matchReaderConfigNameDetails = ReaderConfigNameDescriptions.Find(
                                                                                 x => (!string.IsNullOrEmpty(x.ReaderID) && x.ReaderID == rdr.ReaderID || x.SerialNumber.Length > 4 && x.SerialNumber == rdr.SerialNumber)
                                                                                 && x.CommunicationMode == GetCommMode(rdr.ReaderDiscoveryType));

                            if (matchReaderConfigNameDetails != null && !string.IsNullOrEmpty(matchReaderConfigNameDetails.ConfigName))
                            {
                                // The config name is also stored on the entry in
                                // Globals.ConnectedReaders with the same ReaderID, when there is
                                // one. This happens even when the friendly name below is left
                                // unchanged.
                                var fxReader = Globals.ConnectedReaders.FirstOrDefault(x => x.ReaderID == rdr.ReaderID);
                                if (fxReader != null)
                                {
                                    fxReader.ConfigName = matchReaderConfigNameDetails.ConfigName;
                                }
                                // SSI readers are renamed even when their IP starts with PIXIE_COM.
                                // For other readers, a PIXIE_COM IP keeps the original name.
                                if (!rdr.IP.ToUpper().StartsWith(PIXIE_COM) || rdr.ReaderType == READERTYPE.SSI_READER)
                                {//do not rename reader name for pixie readers
                                    rdr.FriendlyName = matchReaderConfigNameDetails.ConfigName;
                                }
                            }
                        }
                        // Invoke runs synchronously on the UI dispatcher. Refreshing the default
                        // view makes bound lists re-read the changed FriendlyName values.
                        dispatcher.Invoke(() => CollectionViewSource.GetDefaultView(ConnectedReaders).Refresh());
                    }

                    if (availablereaders != null && availablereaders.Any())
                    {
                        foreach (ReaderModel rdr in availablereaders)
                        {
                            ReaderConfigNameDescription matchReaderConfigNameDetails = ReaderConfigNameDescriptions.Find(
                                                                                x => (!string.IsNullOrEmpty(x.ReaderID) && x.ReaderID == rdr.ReaderID || x.SerialNumber.Length > 4 && x.SerialNumber == rdr.SerialNumber)
                                                                                && x.CommunicationMode == GetCommMode(rdr.ReaderDiscoveryType));
                            // For available readers, an IP starting with PIXIE_COM blocks renaming
                            // whatever the reader type, unlike the connected-reader loop above.
                            if (matchReaderConfigNameDetails != null && !string.IsNullOrEmpty(matchReaderConfigNameDetails.ConfigName) && !rdr.IP.ToUpper().StartsWith(PIXIE_COM))
                            {
                                rdr.FriendlyName = matchReaderConfigNameDetails.ConfigName;
                            }
                        }
                        dispatcher.Invoke(() => CollectionViewSource.GetDefaultView(availablereaders).Refresh());
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Switch To CDC/SSI Action

        /// <summary>
        /// Returns at once. A thread-pool task turns on the busy indicator, and only after that
        /// finishes does the continuation run SwitchToSSICDC on a pool thread.
        /// </summary>
        public void SwitchToSSICDCAction(ReaderModel readerModel)
        {
            Task predownload = Task.Factory.StartNew(() =>
            {
                EnableBusyIndicator();
            }).ContinueWith(t =>
            {
                this.SwitchToSSICDC(readerModel);
            });
        }

        private void SwitchToSSICDC(RFIDReaderTool.ReaderDiscovery.Model.ReaderModel readerModel)
        {
            // The reader is found by matching the model's host name against ReaderName in
            // Globals.AvailableReaders. If there is no match, or no scanner, only the busy
            // indicator is cleared.
            var reader = Globals.AvailableReaders.FirstOrDefault(ee => ee.ReaderName == readerModel.ReaderHostName);
            if (reader != null && reader.Scanner != null)
            {
                // A false result turns the busy indicator off and shows a message. A true result
                // takes the wait branch below.
                if (!reader.Scanner.SwitchToUSBCDCSerialEmulation())
                {
                    DisableBusyIndicator();
                    MessageBoxEx.Show("Failed to switch mode!", "Message", MessageBoxButtonEx.OK, MessageBoxImageEx.Information, null);
                }
                else
                {
                    // On success the thread waits 4 seconds, presumably to give the device time to
                    // re-enumerate in serial emulation mode. The busy indicator is left on.
                    Thread.Sleep(4000);
                }
            }
            else
            {
                DisableBusyIndicator();
            }
        }
        #endregion
    }

    /// <summary>
    /// Plain settable data describing one region channel. It holds no logic.
    /// </summary>
    public class RegionChannel
    {
        public int ChannelIndex { get; set; }
        public int ChannelIndexValue { get; set; }
        public string ChannelValue { get; set; }
        public bool IsSet { get; set; }
        public bool IsHop { get; set; }
    }

    /// <summary>
    /// Resolves type names during deserialization in three stages: a name filter, then lookup in
    /// ReaderAssemblies plus the core library, then a structural check with IsReaderType. A failure
    /// at any stage throws SerializationException, which LoadConfigNameDescriptions catches.
    /// </summary>
    sealed class CustomBinder : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The case-insensitive "reader" test already accepts every name that the other two
            // tests accept. In effect, a name passes only if it contains "reader" in any case. A
            // generic List name passes because its ReaderConfigNameDescription argument appears
            // inside the full name.
            if (!typeName.ToLower().Contains("reader") && !typeName.Contains("IReader") && !typeName.Contains("ReaderConfigNameDescription"))
            {
                throw new System.Runtime.Serialization.SerializationException("Only IReader is allowed");
            }

            // Only the simple assembly name is compared, without regard to case, so version and
            // key parts of the stored name do not affect the match. Assembly.GetType returns null
            // for an unknown type name, which the next check rejects.
            string simpleName = new AssemblyName(assemblyName).Name;
            // The assembly that defines object is added so that List<>, string and the primitive
            // types can be resolved.
            Assembly assembly = ReaderAssemblies.Concat(new[] { typeof(object).Assembly })
                .FirstOrDefault(a => string.Equals(a.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase));
            Type type = assembly == null ? null : assembly.GetType(typeName);
            if (type == null || !IsReaderType(type))
            {
                throw new System.Runtime.Serialization.SerializationException("Only IReader is allowed");
            }

            return type;
        }

        /// <summary>
        /// The assemblies of the reader model, communication mode and SDK reader interface, plus
        /// this one. The same assembly may appear more than once, which Contains tolerates.
        /// </summary>
        private static readonly Assembly[] ReaderAssemblies = new[]
        {
            typeof(CustomBinder).Assembly,
            typeof(ReaderConfigNameDescription).Assembly,
            typeof(ReaderCommunicationMode).Assembly,
            typeof(IReader).Assembly
        };

        /// <summary>
        /// Arrays are judged by their element type. Generics need List&lt;&gt; or a reader-assembly
        /// definition, and every type argument must also pass. Anything else must be primitive,
        /// string, or from a reader assembly. For example, List&lt;ReaderConfigNameDescription&gt;
        /// passes, but Dictionary&lt;string, int&gt; and non-primitive core types such as DateTime
        /// fail.
        /// </summary>
        private static bool IsReaderType(Type type)
        {
            if (type.IsArray)
            {
                return IsReaderType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                if (definition != typeof(List<>) && !ReaderAssemblies.Contains(definition.Assembly))
                {
                    return false;
                }
                return type.GetGenericArguments().All(IsReaderType);
            }
            return type.IsPrimitive || type == typeof(string) || ReaderAssemblies.Contains(type.Assembly);
        }
    }
}
