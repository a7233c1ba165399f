/*
 * Holds the application's settings as properties over private static fields, so every
 * ApplicationSettings instance reads and writes one shared set of values that starts at the field
 * initializers. LoadSettings and SaveSettings use XmlSerializer to move the properties without
 * [XmlIgnore] between those fields and an XML file under the directory returned by
 * Utilities.getApplicationDataDirectory(). The ignored ones, such as the reader limits, aging
 * options and brushes, keep their defaults or runtime changes and are never written. Both methods
 * swallow I/O and serialization errors.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Media;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// XmlSerializer, which both methods below use, does not rely on this attribute; it needs the
    /// public parameterless constructor the class gets implicitly.
    /// </summary>
    [Serializable()]
    public class ApplicationSettings
    {
        /// <summary>
        /// Read-only and kept out of the XML; the getter hands back the shared static array itself,
        /// so a caller that changes an element changes it for every later caller.
        /// </summary>
        [XmlIgnore]
        public string[] IgnoreColumns
        {
            get
            {
                return _ignoreCols;
            }
        }

        /// <summary>
        /// The [XmlIgnore] limits here are never saved or loaded: each starts at its field
        /// initializer every run, and a set value lasts only for the process, shared by all
        /// instances.
        /// </summary>
        [XmlIgnore]
        public int MAX_GPO_FILTERS
        {
            set { _maxGPOFilters = value; }
            get { return _maxGPOFilters; }
        }

        [XmlIgnore]
        public int MAX_CONNECTED_READERS
        {
            set { _maxConnectedReaders = value; }
            get { return _maxConnectedReaders; }
        }

        [XmlIgnore]
        public int MAX_PREVIOUS_READERS
        {
            set { _maxPreviousReaders = value; }
            get { return _maxPreviousReaders; }
        }

        [XmlIgnore]
        public bool EnableAging
        {
            set { _enableAging = value; }
            get { return _enableAging; }
        }

        [XmlIgnore]
        public double AgingDuration
        {
            set { _agingDuration = value; }
            get { return _agingDuration; }
        }

        /// <summary>
        /// Stored as a Brush object, not as a color value, and kept out of the XML like the default
        /// brush below.
        /// </summary>
        [XmlIgnore]
        public Brush AgingColor
        {
            set { _agingColor = value; }
            get { return _agingColor; }
        }

        [XmlIgnore]
        public Brush DefaultColor
        {
            set { _defaultColor = value; }
            get { return _defaultColor; }
        }

        /// <summary>
        /// Properties without [XmlIgnore], this one and those from HideOverviewDisplay on, are the
        /// only values SaveSettings writes and LoadSettings restores.
        /// </summary>
        public int MaxATLTextLength
        {
            set { _maxATLTextLength = value; }
            get { return _maxATLTextLength; }
        }

        /// <summary>
        /// AccessOpModeTID and AccessOpModeUserData write fields named _showTID and _showUserData
        /// and, being ignored by the serializer, go back to false each run.
        /// </summary>
        [XmlIgnore]
        public bool AccessOpModeTID
        {
            set { _showTID = value; }
            get { return _showTID; }
        }

        [XmlIgnore]
        public bool AccessOpModeUserData
        {
            set { _showUserData = value; }
            get { return _showUserData; }
        }

        public bool HideOverviewDisplay
        {
            set { _hideOverviewDisplay = value; }
            get { return _hideOverviewDisplay; }
        }

        /// <summary>
        /// The XML element takes the property name exactly as written, lowercase first letter
        /// included, since nothing renames it; renaming the property would make files saved earlier
        /// lose this value on load.
        /// </summary>
        public uint llrpTimeout
        {
            set { _llrpTimeout = value; }
            get { return _llrpTimeout; }
        }

        public int maxNoOfTimeOuts
        {
            set { _maxNoOfTimeOuts = value; }
            get { return _maxNoOfTimeOuts; }
        }

        /// <summary>
        /// The setter does no range check; the default 65534 lies inside the 0 to 65535 UDP port
        /// range.
        /// </summary>
        public int udpLocalPort
        {
            set { _udpLocalPort = value; }
            get { return _udpLocalPort; }
        }

        public int udpTimeOut
        {
            set { _udpTimeOut = value; }
            get { return _udpTimeOut; }
        }

        public int maxTagHistoryPerReader
        {
            set { _maxTagHistoryPerReader = value; }
            get { return _maxTagHistoryPerReader; }
        }

        public bool EnableLogging
        {
            set { _enableLogging = value; }
            get { return _enableLogging; }
        }

        /// <summary>
        /// The properties are backed by static fields, so the setters the deserializer calls apply
        /// the file's values to every instance, this one included (the assignment to the parameter
        /// adds nothing); a missing or unreadable file leaves the defaults.
        /// </summary>
        public void LoadSettings(ApplicationSettings appSettings)
        {
            // Calculate the file name.
            string fileName = Utilities.getApplicationDataDirectory() +
                              "\\Example Devices\\123RFID";

            // File name for the config file
            fileName = fileName + "\\settings.xml";

            // See if the config file exists.
            if (File.Exists(fileName))
            {
                // Setters that already ran before a failure have changed the shared fields, so a
                // file that breaks partway through parsing can leave a mix of saved and previous
                // values.
                try
                {
                    // Create an instance of the XmlSerializer.
                    XmlSerializer serializer = new XmlSerializer(typeof(ApplicationSettings));
                    using (StreamReader reader = new StreamReader(fileName))
                    {
                        // The serializer builds a fresh instance and calls a setter for each
                        // element it finds; elements absent from the file leave the current static
                        // values unchanged.
                        appSettings = (ApplicationSettings)serializer.Deserialize(reader);
                    }
                }
                catch (Exception)
                {
                    // We couldn't load the previously saved
                    // data.  Just return default data.
                    return;
                }
            }
        }

        /// <summary>
        /// Creates the settings folder when it is missing. Always returns true, including when
        /// writing fails, because exceptions are swallowed.
        /// </summary>
        public bool SaveSettings()
        {
            try
            {
                // Calculate the file name.
                string filePath = Utilities.getApplicationDataDirectory() +
                                  "\\Example Devices\\123RFID";
                // Creating the folder first lets the FileStream below open on a first run, whereas
                // the load side only checks File.Exists.
                if (!Directory.Exists(filePath))
                    Directory.CreateDirectory(filePath);

                // File name for the config file
                filePath = filePath + "\\settings.xml";
                // FileMode.Create truncates an existing settings file, so each save replaces the
                // whole file rather than appending.
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ApplicationSettings));

                    // To write to a file, create a StreamWriter instance.
                    using (StreamWriter writer = new StreamWriter(fs))
                    {
                        // Serializing this reads the shared static values, so saving from any
                        // instance writes the same content.
                        serializer.Serialize(writer, this);
                    }
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Initialized once per process; only reachable through IgnoreColumns.
        /// </summary>
        private static string[] _ignoreCols = { "TagData", "TimeDelta", "AgingFactor", "AgingColor", "AgingColorAlternate", "MatchCode", "Friendly Name", "FriendlyName", "AssetFriendlyName", "AssetImageFileName", "CRC", "PC", "EPC", "Reserved", "ReaderID", "AntennaID", "FirstSeenUTC", "LastSeenUTC", "AssetImageFileName", "AssetLogoFileName", "AssetTopText", "AssetBottomText", "AssetForeground", "AssetBackground", "TagEvent" };
        private static int _maxGPOFilters = 8;
        private static int _maxConnectedReaders = 20;
        private static int _maxPreviousReaders = 5;
        private static bool _enableAging = false;
        private static double _agingDuration = 10;
        private static Brush _agingColor = Brushes.Salmon;
        private static Brush _defaultColor = Brushes.White;
        private static int _maxATLTextLength = 40;
        private static bool _showTID = false;
        private static bool _showUserData = false;
        private static bool _hideOverviewDisplay = false;
        private static uint _llrpTimeout = 2000;  // llrp reconnection timeout
        private static int _maxNoOfTimeOuts = 3;  // maximum number of timeouts for llrp reconnection
        private static int _udpLocalPort = 65534;
        private static int _udpTimeOut = 500;
        private static int _maxTagHistoryPerReader = 1000000;
        private static bool _enableLogging = false;
    }
}
