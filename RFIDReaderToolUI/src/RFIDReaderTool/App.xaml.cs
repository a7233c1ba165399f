/*
 * Starts the WPF desktop application and hosts its main window. The App constructor reads the
 * screen DPI through non-public SystemParameters properties to set the global UI scale factor,
 * moves the working directory to the executable's folder and installs a last-resort crash handler.
 * OnStartup then checks the framework version, uses a named mutex to make a second instance quit,
 * initializes globals, shows a splash screen on its own UI thread and opens the main window. The
 * main window reloads a binary-serialized list of previously connected readers through a binder
 * that limits which types may load, and writes the list back when its close button is clicked.
 * OnExit releases the mutex, restores the directory, saves settings and disconnects scanners
 * before forcing the process to end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Threading;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderToolUI;

namespace RFIDReaderTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Member variables

        /// <summary>
        /// Named mutex kept in a field for the whole run, so the single-instance check stays in
        /// force until OnExit closes it.
        /// </summary>
        Mutex m_Mutex;
        /// <summary>
        /// Working directory at launch, put back in OnExit because the constructor replaces it with
        /// the executable's folder.
        /// </summary>
        String prevCurrentDir = "";
        /// <summary>
        /// A default of 96 is the baseline where the scale factor is 1.0; the constructor
        /// overwrites both values.
        /// </summary>
        int dpiX = 96;
        int dpiY = 96;

        #endregion

        #region Constructor

        public App()
        {
            // Set the UI Scaling factor etc.
            PropertyInfo aProp = typeof(SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static);
            // The static "Dpi" property supplies the vertical value; only dpiX feeds the scale
            // factor below.
            PropertyInfo aProp2 = typeof(SystemParameters).GetProperty("Dpi",
                                      System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

            // GetValue takes a null target because both properties are static; if either property
            // is missing, GetProperty returns null and the constructor throws here.
            dpiX = (int)(aProp.GetValue(null, null));
            dpiY = (int)(aProp2.GetValue(null, null));

            // A zero value leaves the scale factor untouched; for example, 144 DPI gives 144 / 96
            // = 1.5, and 96 DPI gives 1.0.
            if (dpiX > 0)
            {
                RFIDReaderTool.Common.Globals.UI_Scale_Factor = (double)dpiX / 96.0;
            }

            // The old directory is saved first, so that relative file paths resolve against the
            // executable's folder wherever the tool was started from.
            prevCurrentDir = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(System.Windows.Forms.Application.StartupPath);

            /*** Handle unhanled exceptions ***/
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(delegate (object sender, UnhandledExceptionEventArgs args)
            {
                Exception e = (Exception)args.ExceptionObject;
                // A null exception object returns without logging or exiting.
                if (e == null) return;
                RFIDReaderTool.Common.Globals.Log("UnhandledException" + Environment.NewLine + e.Source + Environment.NewLine +
                                                    e.Message + Environment.NewLine + e.StackTrace);
                // Environment.Exit ends the process at once, so on this path OnExit does not run
                // and settings are not saved.
                Controls.MessageBoxEx.Show("Oops! Something went worng.\nApplication will close now." +
                    "Please run the application again.", "Message", Controls.MessageBoxButtonEx.OK);

                System.Environment.Exit(0);
            });

        }

        #endregion

        #region Methods

        /// <summary>
        /// The order matters: version check, single-instance check, globals, the base startup, and
        /// only then the windows. That way an early failure quits before any window or reader state
        /// exists.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Check if .Net 4.5.2 is installed
            if (!Utilities.Is452Plus)
            {
                MessageBox.Show(".Net Framework version 4.5.2 or above is required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Exit code 10 ends startup before the mutex is created, so OnExit finds m_Mutex
                // null and skips closing it.
                Shutdown(10);
                return;
            }

            //Mutex to avoid running multiple instances of the tool
            bool createdNew;
            // With initiallyOwned false the mutex is only created or opened, not acquired.
            // createdNew is false when another process already created the same name, and that is
            // the whole test for a running instance.
            m_Mutex = new Mutex(false, "Northwind123RFIDMutex", out createdNew);
            if (!createdNew)
            {
                MessageBox.Show("123RFID is already running.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown(575);// ERROR_APP_INTERNAL_ERROR, fail early and quit
                return;
            }

            #region Globals

            try
            {
                // Failures are swallowed so the window still opens; later code that reads
                // Globals.Settings then depends on whatever state initialization left.
                RFIDReaderTool.Common.Globals.InitGlobals();
            }
            catch { }

            #endregion

            base.OnStartup(e);

            try
            {
                RFIDReaderToolUI.SplashScreen splashScreen;
                // The splash window runs on a separate STA thread with its own dispatcher loop, so
                // it keeps drawing while this thread builds the main window.
                System.Threading.Thread splashThread = new System.Threading.Thread(delegate ()
                {
                    splashScreen = new RFIDReaderToolUI.SplashScreen();
                    splashScreen.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    splashScreen.Topmost = true;
                    // Shutting down the splash dispatcher on close makes Dispatcher.Run return,
                    // which lets the splash thread finish.
                    splashScreen.Closed += (s, ce) => splashScreen.Dispatcher.InvokeShutdown();
                    splashScreen.Show();
                    System.Windows.Threading.Dispatcher.Run();
                });
                splashThread.SetApartmentState(System.Threading.ApartmentState.STA);
                // As a background thread the splash cannot keep the process alive if the
                // application ends while it is still open.
                splashThread.IsBackground = true;
                splashThread.Start();


                var mainWindow = new RFIDReaderToolMainUI();
                MainWindow = mainWindow;

                // Limit window size
                MainWindow.MinWidth = 1250 / RFIDReaderTool.Common.Globals.UI_Scale_Factor; // Calculated based on the width required on normal screen
                // The minimum size shrinks as scaling grows. For example, at a factor of 1.5 the
                // width becomes 1250 / 1.5 ≈ 833 and the height 780 / 1.5 = 520, which the next
                // check then raises to 590.
                MainWindow.MinHeight = 780 / RFIDReaderTool.Common.Globals.UI_Scale_Factor; // Calculated based on the height required on normal screen

                if (MainWindow.MinHeight < 590 /*590 is a required height for comfortable UI*/)
                    MainWindow.MinHeight = 590; // Limit to required height

                mainWindow.Show();
                // Activation is queued to run after Show has been processed. Any exception is
                // swallowed, so a window that cannot yet be activated does not stop startup.
                mainWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        mainWindow.Activate();
                    }
                    catch (System.InvalidOperationException)
                    {
                        //eat the exception if the window is not visible yet.
                    }
                    catch
                    {
                        // Ignore any excpetions
                    }
                }));


                #region Application\Welcome Tab

                // The boolean returned by HelpDialog.Show is stored back into HideOverviewDisplay.
                // Settings are saved in OnExit, so that result decides whether the overview
                // appears at the next launch.
                if (!RFIDReaderTool.Common.Globals.Settings.HideOverviewDisplay)
                {
                    var overviewDisplay = new RichTextBox()
                    {
                        Background = System.Windows.Media.Brushes.Transparent,
                        BorderBrush = System.Windows.Media.Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        IsReadOnly = true,
                        Focusable = false,
                        Width = 600,
                    };

                    // Load the rich text data from assets folder.
                    using (var stream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.Overview.rtf"))
                    {
                        // Selecting everything before Selection.Load replaces the whole document
                        // with the RTF from the embedded resource.
                        overviewDisplay.SelectAll();
                        overviewDisplay.Selection.Load(stream, System.Windows.DataFormats.Rtf);
                    }
                    RFIDReaderTool.Common.Globals.Settings.HideOverviewDisplay = RFIDReaderTool.Controls.HelpDialog.Show(overviewDisplay, "123RFID Desktop Overview");
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Any startup exception is shown without logging, and the process ends with code
                // 0.
                MessageBox.Show("Application startup exception: " + ex.Message);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Steps run in this order: the mutex is released so a new instance can start, the launch
        /// directory is restored, settings are saved and scanners are disconnected.
        /// Environment.Exit(0) then ends the process with code 0 whatever exit code Shutdown
        /// requested.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (m_Mutex != null)
                m_Mutex.Close();

            if (!String.IsNullOrEmpty(prevCurrentDir))
                Directory.SetCurrentDirectory(prevCurrentDir);

            // Settings can be null when InitGlobals threw during startup.
            if (Globals.Settings != null)
                Globals.Settings.SaveSettings();
            
            DisconnectScanners();

            Environment.Exit(0);

            base.OnExit(e);
        }

        /// <summary>
        /// Each connected scanner is removed and followed by a call to the static
        /// ScannerDiscovery.Disconnect; the first exception ends the loop and is logged once.
        /// </summary>
        private void DisconnectScanners()
        {
            try
            {
                foreach (ScannerDevice scanner in Globals.ConnectedScanners)
                {
                    scanner.RemoveScanner();
                    ScannerDiscovery.Disconnect();
                }
            }
            catch
            {
                Globals.Log("On Exit: Failed to disconnect scanners");
            }
        }

        /// <summary>
        /// The exception details are written as a block framed by star lines. e.Handled is left
        /// false, so WPF's default unhandled-exception handling still follows.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Globals.Log("** An unhandled application exception occurred. **");
            Globals.Log("Source: " + e.Exception.Source);
            Globals.Log("Message: " + e.Exception.Message);
            Globals.Log(e.Exception.StackTrace);
            Globals.Log("**************************************************");
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for RFIDReaderDemoMainUI.xaml
    /// </summary>
    /// <remarks>
    /// <para>
    /// This window contains the actual GUI of Reader Demo
    /// </para>
    /// </remarks>
    public partial class RFIDReaderToolMainUI : System.Windows.Window, IMainUI
    {
        #region Window Counters Dependencies

        /// <summary>
        /// Backing store for the reader-count caption; the default text shows until
        /// SetConnectedReaderCountLabel assigns a new one.
        /// </summary>
        public static readonly DependencyProperty ReadersCountTextProperty = DependencyProperty.Register("ReadersCountText",
                                typeof(string), typeof(Window), new UIPropertyMetadata("0 Readers Connected."));
        public string ReadersCountText
        {
            get { return (string)GetValue(ReadersCountTextProperty); }
            set { SetValue(ReadersCountTextProperty, value); }
        }

        public static readonly DependencyProperty HowToVideoTextProperty = DependencyProperty.Register("HowToVideoText",
                                typeof(string), typeof(Window), new UIPropertyMetadata("How to Videos"));
        public string HowToVideoText
        {
            get { return (string)GetValue(HowToVideoTextProperty); }
            set { SetValue(HowToVideoTextProperty, value); }
        }
        /// <summary>
        /// Public entry point that lets outside code change the videos button caption.
        /// </summary>
        public void SetHowToVideoButtonText(string s)
        {
            HowToVideoText = s;
        }

        public static readonly DependencyProperty HelpWith123RFIDTextProperty = DependencyProperty.Register("HelpWith123RFIDText",
                                        typeof(string), typeof(Window), new UIPropertyMetadata("Help with 123RFID"));
        public string HelpWith123RFIDText
        {
            get { return (string)GetValue(HelpWith123RFIDTextProperty); }
            set
            {
                SetValue(HelpWith123RFIDTextProperty, value);

                // An empty caption hides the help button; value must not be null because its
                // Length is read.
                if (value.Length == 0)
                    HelpWith123RFIDButton.Visibility = Visibility.Collapsed;
                else
                    HelpWith123RFIDButton.Visibility = Visibility.Visible;
            }
        }
        public void SetHelpWith123RFIDText(string s)
        {
            HelpWith123RFIDText = s;
        }

        /// <summary>
        /// Subscribed to Globals.UpdateConnectedReaderCountLabelHandler in the constructor, so
        /// other code can update the count label through Globals.
        /// </summary>
        private void SetConnectedReaderCountLabel(string s)
        {
            this.ReadersCountText = s;
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Default link opened by the videos button; SetHowToVideoLink replaces it.
        /// </summary>
        private string howToVideoLink = "https://www.youtube.com/playlist?list=EXAMPLE_PLAYLIST_ID";
        /// <summary>
        /// Size and position saved before the custom maximize, and restored when the button is
        /// clicked again.
        /// </summary>
        private Rect currentWindowRect;
        private WindowState currentWindowState = WindowState.Normal;
        /// <summary>
        /// Content for the help dialog; while it is null the help button does nothing.
        /// </summary>
        private UIElement helpWith123RFIDContent;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public RFIDReaderToolMainUI()
        {
            try
            {
                // The dispatcher is stored first so that other code can marshal calls onto this
                // window's thread, including the scanner status handler.
                Globals.UIDispatcher = this.Dispatcher;

                RFIDReaderTool.ReaderDiscovery.ViewModel.ReaderDiscoveryViewModel.ScannerConnectStatus += ReaderDiscoveryViewModel_ScannerConnected;

                Globals.UpdateConnectedReaderCountLabelHandler += new Globals.UpdateString(SetConnectedReaderCountLabel);

                // The same path is rebuilt in SerializeConnectedReaders, so both methods read and
                // write one file.
                string readersDataFilePath = Utilities.getApplicationDataDirectory() + "\\Northwind Instruments\\123RFID" + "\\readers.dat";
                if (File.Exists(readersDataFilePath))
                {
                    try
                    {
                        using (FileStream fs = new FileStream(readersDataFilePath, FileMode.Open))
                        {
                            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                            // The binder decides which serialized type names the formatter may
                            // resolve while reading the file.
                            formatter.Binder = new CustomBinder();
                            // The cast expects an ObservableList<IReader>. A read or cast failure
                            // is logged and leaves PreviouslyConnectedReaders unchanged.
                            Globals.PreviouslyConnectedReaders = (ObservableList<IReader>)formatter.Deserialize(fs);
                        }
                    }
                    catch(Exception ex)
                    {
                        Globals.Log("An exception occurred while accessing application settings file: " + ex.Message);
                    }
                }
            }
            catch (Exception)
            {
                // Any other setup failure shows a warning and closes the window, but the
                // constructor still goes on to InitializeComponent.
                MessageBox.Show("A problem was encountered while initializing the application.", "Error",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                this.Close();
            }

            InitializeComponent();

            // If configuration parameters were specified at startup, we will go to the Configure tab automatically.
            if (RFIDReaderTool.ConfigSettings.ScannerConfigManager.IsConfigParamSpecified())
                foreach (TabItem ti in GetMainTabControl().Items)
                    if (ti.Name == "ConfigureTabItem") { ti.IsSelected = true; return; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The sender is converted to a string status: "Connected" shows the Scan tab, and any
        /// other value collapses it. Invoke is synchronous, so the caller waits for the UI thread.
        /// </summary>
        private void ReaderDiscoveryViewModel_ScannerConnected(object sender, EventArgs e)
        {
            // Raised whenever scanner connects.

            string ConnectStatus = System.Convert.ToString(sender);
            RFIDReaderTool.Common.Globals.UIDispatcher.Invoke(
            new Action(
            () =>
            {
                if (ConnectStatus == "Connected")
                {
                    if (ScanTabItem.Visibility != System.Windows.Visibility.Visible)
                        ScanTabItem.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    if (ScanTabItem.Visibility != System.Windows.Visibility.Collapsed)
                        ScanTabItem.Visibility = System.Windows.Visibility.Collapsed;
                }
            }));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            /***
            * On deactivate of window,whenever user click on window, the UX controls
            * present in MainTabControl collection will remain in inactive mode, until focus is given to MainTabControl.
            * This code line will set focus to the MainTabControl whenever the window is deactivated.
            ***/
            MainTabControl.Focus();
        }

        private void FlatTitleBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove lets the custom title bar move the borderless window; it needs the left
            // mouse button held down.
            DragMove();
        }

        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Inventory is stopped on every connected reader still running one. Exceptions are
            // ignored so the readers are still saved and the window still closes.
            try
            {
                // Make sure to stop any read operations.
                if (RFIDReaderTool.Common.Globals.IsInventoryRunning)
                {
                    foreach (IReader reader in RFIDReaderTool.Common.Globals.ConnectedReaders)
                    {
                        if (reader.IsInventoryRunning)
                            reader.InventoryStop();
                    }
                }
            }
            catch (Exception) { }
            // The reader list is saved before Close, so readers connected in this session are
            // persisted.
            SerializeConnectedReaders();
            this.Close();
        }

        /// <summary>
        /// Disconnects the scanner connected to the host via scanner discovery
        /// </summary>
        private void DisconnectScanners()
        {
            // Same loop as App.DisconnectScanners: the first failure ends it and is logged once.
            try
            {
                foreach (ScannerDevice scanner in Globals.ConnectedScanners)
                {
                    scanner.RemoveScanner();
                    ScannerDiscovery.Disconnect();
                }
            }
            catch
            {
                Globals.Log("On Exit: Failed to disconnect scanners");
            }
        }

        private void FlatWindowMaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            // The custom maximize fills SystemParameters.WorkArea instead of setting WindowState.
            // currentWindowState tracks the toggle separately from the window's real state.
            if (currentWindowState == WindowState.Normal)
            {
                this.currentWindowRect = new Rect(this.Left, this.Top, this.Width, this.Height);
                this.currentWindowState = WindowState.Maximized;

                this.Left = SystemParameters.WorkArea.Left;
                this.Top = SystemParameters.WorkArea.Top;

                this.Width = SystemParameters.WorkArea.Width;
                this.Height = SystemParameters.WorkArea.Height;

            }
            else
            {
                this.currentWindowState = WindowState.Normal;

                this.Left = this.currentWindowRect.Left;
                this.Top = this.currentWindowRect.Top;
                this.Width = this.currentWindowRect.Width;
                this.Height = this.currentWindowRect.Height;
            }
        }
        public Button GetFlatWindowMaximizeButton()
        {
            // Looks up a named part of the window's control template; the result is null if the
            // template has no such part.
            return (Button)this.Template.FindName("FlatWindowMaximizeButton", this);
        }

        private void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        public Button GetFlatWindowMinimizeButton()
        {
            return (Button)this.Template.FindName("FlatWindowMinimizeButton", this);
        }

        /// <summary>
        /// This method saves the 10 previously connected readers.
        /// </summary>
        private void SerializeConnectedReaders()
        {
            // Transfer connected readers to Previously Connected readers.
            foreach (var reader in Globals.ConnectedReaders)
            {
                // Readers are matched by IP. A match is removed and added again at the end, so the
                // end of the list holds the most recent readers.
                var existingReader = Globals.PreviouslyConnectedReaders.FirstOrDefault(x => x.IP == reader.IP);
                if (existingReader == null) // reader doesn't exist in previously connected list, so add it.
                    Globals.PreviouslyConnectedReaders.Add(reader);
                else // reader exists in previously connected list, so remove it to avoid duplicate and add it so that it becomes next recent reader.
                {
                    Globals.PreviouslyConnectedReaders.Remove(existingReader);
                    Globals.PreviouslyConnectedReaders.Add(reader);
                }
            }

            // Only the saved file is trimmed, not the in-memory list. For example, with a limit of
            // 10 and 12 entries, TakeLast writes the last 10 and leaves out the two oldest.
            int maxListSize = Globals.Settings.MAX_PREVIOUS_READERS; // read the maximum possible size of list;

            // serialize this list
            string folderName = Utilities.getApplicationDataDirectory() + "\\Northwind Instruments\\123RFID";
            if (!Directory.Exists(folderName))
                Directory.CreateDirectory(folderName);
            string readersDataFilePath = folderName + "\\readers.dat";

            // The old file is deleted and a new one created. When the list is empty nothing is
            // serialized, so an empty file remains, and reading it at the next start fails and is
            // logged.
            if (File.Exists(readersDataFilePath))
                File.Delete(readersDataFilePath);

            var fileStream = new FileStream(readersDataFilePath, FileMode.Create);
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {
                if (Globals.PreviouslyConnectedReaders != null && Globals.PreviouslyConnectedReaders.Any())
                {
                    // Only SerializationException is caught; other exceptions pass to the caller
                    // after finally closes the stream.
                    formatter.Serialize(fileStream, Globals.PreviouslyConnectedReaders.TakeLast(maxListSize));
                }
            }
            catch (System.Runtime.Serialization.SerializationException) 
            {
                //ignore if there is a serialization error
            }
            finally
            {
                fileStream.Close();
            }
            
        }

        /// <summary>
        /// This method returns the Grid fromm the application's header.
        /// </summary>
        public Grid GetHeaderGrid()
        {
            // These accessors expose named XAML elements, so code outside the window can reach the
            // header, content, footer, tabs and count button.
            return this.headerGrid;
        }

        /// <summary>
        /// This method returns the Grid fromm the application's content.
        /// </summary>
        public Grid GetContentGrid()
        {
            return this.mainGrid;
        }

        /// <summary>
        /// This method returns the Grid from the application's footer.
        /// </summary>
        public Grid GetFooterGrid()
        {
            return this.footerGrid;
        }

        /// <summary>
        /// This method returns the main tab control.
        /// </summary>
        public TabControl GetMainTabControl()
        {
            return this.MainTabControl;
        }

        /// <summary>
        /// This method returns the connected readers count button
        /// </summary>
        public Button GetConnectedReadersCountButton()
        {
            return this.ConnectedReadersCountButton;
        }

        /// <summary>
        /// Tab index 3 is treated as the configure tab: entering it from any other tab clears the
        /// selected reader.
        /// </summary>
        private void ConfigureTabItem_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Sets selected reader as null while moving to the configuration tab from another tab.
            if (MainTabControl.SelectedIndex != 3)
                Globals.SelectedReader = null;
        }

        /// <summary>
        /// Process.Start with a URL opens it through the shell's default handler; any failure shows
        /// an error box instead.
        /// </summary>
        private void HowToVideosButton_Click(object sender, RoutedEventArgs e)
        {
            // open the how-to-video link supplied by the host application in the default browser.
            if (!String.IsNullOrWhiteSpace(this.howToVideoLink))
            {
                try
                {
                    System.Diagnostics.Process.Start(this.howToVideoLink);
                }
                catch
                {
                    Controls.MessageBoxEx.Show("Unable to open default browser", "Error", Controls.MessageBoxButtonEx.OK);
                }
            }
        }

        /// <summary>
        /// The help caption doubles as the dialog title, and the opt-out checkbox is turned off.
        /// </summary>
        private void HelpWith123RFIDButton_Click(object sender, EventArgs e)
        {
            // display the help content supplied by the host application in a dialog.
            if (this.helpWith123RFIDContent != null)
                Controls.HelpDialog.Show(this.helpWith123RFIDContent, this.HelpWith123RFIDText, showCheckbox: false);
        }

        private void ConnectedReadersCountButton_Click(object sender, RoutedEventArgs e)
        {
            // The count button jumps to the first tab.
            MainTabControl.SelectedIndex = 0;
        }

        #endregion

        #region ViewUpdater Delegate Methods

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            RFIDReaderToolUI.About aboutWindow = new RFIDReaderToolUI.About();
            if (aboutWindow != null)
            {
                // Setting Owner keeps the About dialog tied to this window, and ShowDialog blocks
                // until it closes.
                aboutWindow.Owner = this;
                aboutWindow.ShowDialog();
            }
        }

        /// <summary>
        /// This method sets the how-to-videos link displayed in the application's header.
        /// </summary>
        public void SetHowToVideoLink(string s)
        {
            this.howToVideoLink = s;
        }

        public void SetHelpWith123RFIDContent(UIElement uie)
        {
            this.helpWith123RFIDContent = uie;
        }

        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tab index 2 is the Scan tab: the active image shows only while it is selected, and
            // the disabled image shows on every other tab.
            if (MainTabControl.SelectedIndex != 2)
            {
                ScanImageDisable.Visibility = Visibility.Visible;
                ScanImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                ScanImageDisable.Visibility = Visibility.Collapsed;
                ScanImage.Visibility = Visibility.Visible;
            }
        }

        private void DiscoveryView_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }

    sealed class CustomBinder : SerializationBinder
    {
        /// <summary>
        /// The result comes in two stages: a name filter on typeName, then an assembly check on the
        /// loaded type. Either stage can throw SerializationException and abort deserialization.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // A name passes when it contains "reader" in any letter case. For example,
            // "Foo.ReaderSettings" passes, while "System.Collections.Hashtable" throws.
            if (!typeName.ToLower().Contains("reader") && typeName != "HHReader" && typeName != "ObservableList<IReader>")
                throw new System.Runtime.Serialization.SerializationException("Only ObservableList<IReader> is allowed");
            // Assembly.Load uses the assembly name recorded in the stream. GetType returns null
            // when the type isn't found, and that null is handed back to the formatter.
            Type type = Assembly.Load(assemblyName).GetType(typeName);
            if (type != null && !IsApplicationType(type))
                throw new System.Runtime.Serialization.SerializationException("Type " + typeName + " is not allowed");
            return type;
        }

        /// <summary>
        /// Arrays and pointers are judged by their element type. A constructed generic passes when
        /// its definition comes from a non-GAC assembly or the core library and every type argument
        /// passes. For example, List&lt;string&gt; fails because string lives in the GAC-installed
        /// core library, while a list of an application reader type passes. Any other type passes
        /// only if its assembly is not in the GAC.
        /// </summary>
        private static bool IsApplicationType(Type type)
        {
            if (type.HasElementType)
                return IsApplicationType(type.GetElementType());
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
                return (!type.Assembly.GlobalAssemblyCache || type.Assembly == typeof(object).Assembly)
                    && type.GetGenericArguments().All(IsApplicationType);
            return !type.Assembly.GlobalAssemblyCache;
        }
    }
}
