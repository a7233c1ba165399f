using RFIDReaderTool.Common.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.Specialized;
using System.Management;
using System.Windows;

using System.Windows.Threading;
using System.Configuration;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;

namespace RFIDReaderTool.Common
{
    /// <summary>
    /// Summary description for Globals.
    /// </summary>
    [Serializable]
    public static class Globals
    {

        #region Variables

        private static IReader _selectedReader = null;

        /// <summary>
        /// Filled by handheld discovery. Nothing here clears it.
        /// </summary>
        public static List<string> HHReadersOverIP = new List<string>(); // Stores HH readers over IP list which is constructed while doing HH discovery

        #endregion

        #region Settings

        /// <summary>
        /// Null when the key is missing from the app config. The value is read once, at type load.
        /// </summary>
        public static readonly string USB_FX_IP = ConfigurationManager.AppSettings["USB_FX_IP"];

        public static readonly string USB_MOBILE_IP = ConfigurationManager.AppSettings["USB_MOBILE_IP"];

        /// <summary>
        /// Gets or sets DataFilesPath
        /// </summary>
        /// <since>1.0.0.0</since>
        public static string DataFilesPath = @"C:\Users\Public\Documents\123RFID\Data Files";

        /// <summary>
        /// Gets or sets ConfigurationFilesPath
        /// </summary>
        /// <since>1.0.0.0</since>
        public static string ConfigurationFilesPath = @"C:\Users\Public\Documents\123RFID\Configuration Files";

        /// <summary>
        /// Gets or sets FirmwareFilesPath
        /// </summary>
        /// <since>1.0.0.0</since>
        public static string FirmwareFilesPath = @"C:\Users\Public\Documents\123RFID\Firmware Files";

        /// <summary>
        /// Gets or sets LogFilesPath
        /// </summary>
        /// <since>1.0.0.0</since>
        public static string LogFilesPath = @"C:\Users\Public\Documents\123RFID\Data Files";

        /// <summary>
        /// Gets or sets LogFileName
        /// </summary>
        /// <since>1.0.0.0</since>
        public static string LogFileName = "log.txt";

        private static bool EnableLogging = false;

        public static double UI_Scale_Factor = 1d;

        public static bool isDiscoveryRunning = false;

        /// <summary>
        /// Gets or sets AutoStartInventory
        /// </summary>
        /// <since>1.0.0.0</since>
        public static bool AutoStartInventory = false;
        /// <summary>
        /// Gets or sets IsInventoryRunning
        /// </summary>
        /// <since>1.0.0.0</since>

        private static bool isInventoryRunning = false;

        public static bool IsInventoryRunning
        {
            get { return isInventoryRunning; }
            set { isInventoryRunning = value; }

        }


        /// <summary>
        /// Gets or sets ScanningInProgress
        /// </summary>
        /// <since>1.0.0.0</since>
        public static bool ScanningInProgress { get; set; }


        /// <summary>
        /// Gets or sets IsPixiesEnabled
        /// </summary>
        /// <since>1.0.0.0</since>
        private static bool isPixiesEnabled = false;

        public static bool IsPixiesEnabled
        {
            get { return isPixiesEnabled; }
            set { isPixiesEnabled = value; }
        }

        public static bool IsSingleRoundInventory = false;
        public static bool isSaveRFDConfigFile = false;

        /// <summary>
        /// Both times start as the load time of this type, until an inventory sets them.
        /// </summary>
        public static DateTime InventoryStartTime = DateTime.UtcNow;
        public static DateTime InventoryStopTime = DateTime.UtcNow;

        public static string DotNetVersion
        {
            get
            {
                // Reads the registry every time it is accessed. Nothing is cached.
                return Utilities.Get45PlusFromRegistry();
            }
        }


        /// <summary>
        /// Gets or sets SelectedReader
        /// </summary>
        /// <since>1.0.0.0</since>
        public static IReader SelectedReader
        {
            get
            {
                try
                {
                    // A reader whose firmware update is in progress is kept even while
                    // disconnected, because it drops its links during the update. Any other reader
                    // that has lost both its LLRP and its RM connection is cleared here, so
                    // callers never get back a stale reader.
                    if ((_selectedReader != null) && !(_selectedReader.UpdateInProgress))
                    {
                        if (!(_selectedReader.IsConnected) && !(_selectedReader.IsRMConnected))
                            _selectedReader = null;
                    }

                    return _selectedReader;
                }
                catch { }

                // Any exception thrown while reading the reader's state clears the selection and
                // returns null.
                return _selectedReader = null;

            }
            set { _selectedReader = value; }
        }

        /// <summary>
        /// Despite the name, this returns every reader with an LLRP connection, including those
        /// that also have an RM connection. The result is lazy and reflects ConnectedReaders at the
        /// moment it is enumerated.
        /// </summary>
        public static IEnumerable<IReader> LlrpOnlyFxReaders
        {
           
            get
            {

                return ConnectedReaders.Where(e => e.IsConnected);
            }
        }


        /// <summary>
        /// Readers reachable only over RM and not over LLRP. A new collection is built on every
        /// get, so items added to it are not kept.
        /// </summary>
        public static ObservableCollection<IReader> RMOnlyFxReaders
        {
            get
            {
                ObservableCollection<IReader> rmOnlyFxReaders = new ObservableCollection<IReader>();
                {

                    foreach (var reader in ConnectedReaders)
                    {
                        if (reader.IsRMConnected && !reader.IsConnected)
                        {
                            rmOnlyFxReaders.Add(reader);

                        }

                    }

                    return  rmOnlyFxReaders;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current connected readers list
        /// </summary>
        /// <since>1.0.0.0</since>
        public static ObservableList<IReader> ConnectedReaders;

        /// <summary>
        /// Gets or sets the current connected scanners list
        /// </summary>
        /// <since>1.0.0.0</since>
        public static ObservableList<ScannerDevice> ConnectedScanners;
        
        /// <summary>
        /// Gets or sets the current available readers list
        /// </summary>
        /// <since>1.0.0.0</since>
        public static ObservableList<IReader> AvailableReaders;

        /// <summary>
        /// Gets or sets the previously connected readers list
        /// </summary>
        /// <since>1.0.0.0</since>
        public static ObservableList<IReader> PreviouslyConnectedReaders;

        /// <summary>
        /// Gets or sets the readers list whose firmware is being updated
        /// </summary>
        /// <since>1.0.0.0</since>
        public static ObservableList<IReader> UpdatingFirmwareReaders;


        /// <summary>
        /// Gets or sets the UI dispatcher
        /// </summary>
        /// <since>1.0.0.0</since>
        public static Dispatcher UIDispatcher;

        /// <summary>
        /// Gets or sets the barcode data list
        /// </summary>
        /// <since>1.0.0.0</since>
        public static ObservableList<BarCodeScanData> BarcodeDataList;

        /// <summary>
        /// Statically set the MAX_ANTENNA_NUM
        /// </summary>
        public const ushort MAX_UI_ANTENNA_NUM = 8;

        public static UpdateString UpdateConnectedReaderCountLabelHandler;

        public const int DEFAULT_FX_MAX_ANTENNA_NUM = 8;
        public const int DEFAULT_AAR_MAX_ANTENNA_NUM = 240;
        public const int DEFAULT_AAR_DUAL_LINEAR_MAX_ANTENNA_NUM = 480;

        public const int DEFAULT_MAX_ZONE_NUM = 8;

        public const int HTTP_WEB_REQUEST_TIMEOUT = 1500;

        public static ApplicationSettings Settings;

        public static string SelectedConfigTabItem;

        public static string SelectedCommunicationSubTabItem;

        #endregion

        #region Methods


        /// <summary>
        /// Must run before any other member here is used. The reader and scanner lists stay null
        /// until this call. Calling it again replaces the lists and drops every handler attached to
        /// the old ConnectedReaders.
        /// </summary>
        public static void InitGlobals()
        {

            if (!Directory.Exists(DataFilesPath))
            {
                Directory.CreateDirectory(DataFilesPath);
            }

            if (!Directory.Exists(ConfigurationFilesPath))
            {
                Directory.CreateDirectory(ConfigurationFilesPath);
            }

             if (!Directory.Exists(FirmwareFilesPath))
            {
                Directory.CreateDirectory(FirmwareFilesPath);
            }

            //Create new settings object
            Settings = new ApplicationSettings();
            // EnableLogging is copied from the loaded settings, so Log writes nothing until this
            // line has run.
            Settings.LoadSettings(Settings);
            EnableLogging = Settings.EnableLogging;

            //Initialize Log file
            LogFileName = LogFilesPath + "\\123RFID_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log";
            _selectedReader = null;

            ConnectedReaders = new ObservableList<IReader>();

            AvailableReaders = new ObservableList<IReader>();

            PreviouslyConnectedReaders = new ObservableList<IReader>();

            UpdatingFirmwareReaders = new ObservableList<IReader>();

            ConnectedScanners = new ObservableList<ScannerDevice>();

            // The handler is attached only after all lists exist, because it reads
            // ConnectedReaders and SelectedReader.
            ConnectedReaders.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ConnectedReadersList_Changed);
        }

        /// <summary>
        /// Method ConnectedReadersList_Changed
        /// </summary>
        /// <returns>void</returns>
        /// <since>1.0.0.0</since>
        private static void ConnectedReadersList_Changed(object sender, NotifyCollectionChangedEventArgs args)
        {
            try
            {
                // The selection is left alone during a firmware update, matching the getter of
                // SelectedReader.
                if (SelectedReader != null && !SelectedReader.UpdateInProgress)
                {
                    //if selected reader is removed from connected readers, then make it null
                    if(ConnectedReaders.Count == 0 || !ConnectedReaders.Contains(SelectedReader))
                    {
                        SelectedReader = null;
                    }
                }

                if (UpdateConnectedReaderCountLabelHandler != null)
                {
                    var totalConnectedReadersCount = ConnectedReaders.Count;
                    
                    // Builds a label such as "1 Reader Connected" or "3 Readers Connected". Only a
                    // count of exactly one takes the singular form, so zero reads "0 Readers
                    // Connected".
                    UpdateConnectedReaderCountLabelHandler.Invoke(totalConnectedReadersCount.ToString() + " Reader" + ((totalConnectedReadersCount != 1) ? "s" : "") + " Connected");
                    
                }

                // With no readers left, nothing can still be running an inventory, so the flag is
                // reset to keep the UI from showing a stale running state.
                if (ConnectedReaders.Count == 0)
                    IsInventoryRunning = false;
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Appends one line to the current log file when logging is enabled. All I/O errors are
        /// swallowed, so logging can never break the caller.
        /// </summary>
        public static void Log(string message)
        {

            if (!EnableLogging)
                return;

            try
            {
                using (StreamWriter w = File.AppendText(LogFileName))
                {

                    WriteLogEntry(message, w);

                    // Close the writer and underlying file.

                }
            }
            catch (Exception e) { }


        }

        public static void WriteLogEntry(string logMessage, TextWriter w)
        {
            // Writes lines such as "2024-01-05,09:30:00.123,message". Each part of the timestamp
            // is read separately, so at midnight the date and the time can come from different
            // days.
            w.Write("{0},{1},", DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("HH:mm:ss.fff"));
            w.WriteLine("{0}", logMessage);

        }
        public delegate void UpdateString(string s);

        public static string RFID123SubKey = "Software\\Zebra\\123RFID Desktop";

        public static string InstallationTypeRegistryKey = "InstallationType";
        #endregion


    }
}
