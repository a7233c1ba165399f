/*
 * Adapts a fixed reader's rfid.api.RFIDReader to IConfig, the interface HHConfigModel also
 * implements for handheld readers, so callers can use either kind without knowing which one is
 * attached. The constructor keeps the reader. Every member backed by the reader reads or writes
 * reader.Config at the moment it is called, so this object caches nothing. Per-antenna get and set
 * calls go through the reader.Config.Antennas indexer. The user profile properties live only in
 * this object, and two methods have empty bodies.
 */
using RFIDReaderTool.Common.Interface;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// IConfig for fixed readers; calls pass straight to rfid.api, using the caller's antenna
    /// number unchanged.
    /// </summary>
    class FxConfigModel : IConfig
    {
        /// <summary>
        /// This is the only link to the device; each member that is not an auto-property or an
        /// empty method goes through it.
        /// </summary>
        private rfid.api.RFIDReader reader;

        /// <summary>
        /// The reader is stored without a check. Only AvailableAntennas allows a null reader, so
        /// the other reader-backed members need a non-null reader with a Config.
        /// </summary>
        public FxConfigModel(rfid.api.RFIDReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// This property is read-only: it has no setter, and the value is fetched from
        /// reader.Config on each access rather than stored.
        /// </summary>
        public rfid.api.TemperatureStatus TemperatureStatus { get
            {
                return reader.Config.TemperatureStatus;
            }
        }

        /// <summary>
        /// The setter writes straight to reader.Config, and this object keeps no copy of the value.
        /// </summary>
        public int DefaultReadTagsCount {
            get
            {
                return reader.Config.DefaultReadTagsCount;
            }
            set
            {
                reader.Config.DefaultReadTagsCount = value;
            }
        }

        public ushort[] AvailableAntennas {
            get
            {
                // Returns null when the reader or its Config is missing, unlike the handheld
                // model, which always returns a list.
                if (reader != null && reader.Config != null)
                {
                    return reader.Config.Antennas.AvailableAntennas;
                }
                return null;
            }
        }

        /// <summary>
        /// Trigger mode, beeper, dynamic power, report config, batch mode and unique tags are only
        /// stored here and never sent to the reader.
        /// </summary>
        public TRIGGER_MODE TriggerModeConfig {
            get; set; 
        }

        public BEEPER_VOLUME BeeperVolume { get; set; }

        public DYNAMIC_POWER DynamicPower { get; set; }

        /// <summary>
        /// These four return reader.Config's members as they are, with no wrapping or null check.
        /// </summary>
        public rfid.api.Zones Zones { get { return reader.Config.Zones; } }

        public rfid.api.GPOs GPO { get { return reader.Config.GPO; } }

        public rfid.api.GPIs GPI { get { return reader.Config.GPI; } }

        public rfid.api.Antennas Antennas { get { return reader.Config.Antennas; } }

        public rfid.api.BATTERY_STATUS SledBatteryStatus { get
            {
                return reader.Config.SledBatteryStatus;
            }
        }

        public uint SledBatteryLevel
        {
            get { return reader.Config.SledBatteryLevel; }
        }

        /// <summary>
        /// TraceLevel, RadioPowerState, DutyCycleIndex and DefaultRFSurveyCount all follow the same
        /// pattern: both accessors forward to reader.Config.
        /// </summary>
        public rfid.api.TRACE_LEVEL TraceLevel {
            get
            {
                return reader.Config.TraceLevel;
            }
            set
            {
                reader.Config.TraceLevel = value;
            }
        }

        public rfid.api.RADIO_POWER_STATE RadioPowerState
        {
            get
            {
                return reader.Config.RadioPowerState;
            }
            set
            {
                reader.Config.RadioPowerState = value;
            }
        }

        public ushort DutyCycleIndex
        {
            get
            {
                return reader.Config.DutyCycleIndex;
            }
            set
            {
                reader.Config.DutyCycleIndex = value;
            }
        }

        public int DefaultRFSurveyCount
        {
            get
            {
                return reader.Config.DefaultRFSurveyCount;
            }
            set
            {
                reader.Config.DefaultRFSurveyCount = value;
            }
        }

        public ReportConfig ReportConfig { get; set; }

        public BATCH_MODE BatchModeConfig { get; set; }

        public bool ReportUniqueTags { get; set; }

        /// <summary>
        /// The two user profiles are plain storage. Nothing in this class fills or reads them, so
        /// they hold only what callers assign.
        /// </summary>
        public rfid.api.Antennas.AntennaRfConfig AntennaRFConfigUserProfile { get; set; }

        public rfid.api.Antennas.SingulationControl SingulationControlUserProfile { get; set; }
        
        /// <summary>
        /// This reports the reader's own save status, whereas the handheld model always answers
        /// true.
        /// </summary>
        public bool GetSaveLlrpConfigStatus()
        {
            return reader.Config.GetSaveLlrpConfigStatus();
        }

        /// <summary>
        /// Returns the reader's current storage settings. The rfid.api.TagStorageSettings overload
        /// of SetTagStorageSettings writes them back.
        /// </summary>
        public rfid.api.TagStorageSettings GetTagStorageSettings()
        {
            return reader.Config.GetTagStorageSettings();
        }

        /// <summary>
        /// The reset goes through reader.Config, while the handheld model calls it on the reader
        /// object itself.
        /// </summary>
        public void ResetFactoryDefaults()
        {
            reader.Config.ResetFactoryDefaults();
        }

        /// <summary>
        /// The save goes to reader.Config.SaveLlrpConfig; the handheld model's version does
        /// nothing.
        /// </summary>
        public void SaveLlrpConfig()
        {
            reader.Config.SaveLlrpConfig();
        }

        /// <summary>
        /// Both arguments pass unchanged to reader.Config.SetDebugMask, and this class does not
        /// check them.
        /// </summary>
        public void SetDebugMask(string debugMask, ushort byteOffSet)
        {
            reader.Config.SetDebugMask(debugMask, byteOffSet);
        }

        /// <summary>
        /// ReportConfig is ignored on fixed readers; use the TagStorageSettings overload.
        /// </summary>
        public void SetTagStorageSettings(ReportConfig tagStorageSettings)
        {

        }

        /// <summary>
        /// On fixed readers, this is the overload that actually reaches the device.
        /// </summary>
        public void SetTagStorageSettings(rfid.api.TagStorageSettings tagStorageSettings)
        {
            reader.Config.SetTagStorageSettings(tagStorageSettings);
        }

        /// <summary>
        /// The antenna number goes straight to the rfid.api antenna indexer.
        /// </summary>
        public rfid.api.Antennas.Config GetAntennaConfig(ushort antenna)
        {
            return reader.Config.Antennas[antenna].GetConfig();
        }

        /// <summary>
        /// Each get and set below looks up reader.Config.Antennas[antenna] afresh, and this class
        /// validates no antenna number.
        /// </summary>
        public rfid.api.Antennas.PhysicalProperties GetAntennaPhysicalProperties(ushort antenna)
        {
            return reader.Config.Antennas[antenna].GetPhysicalProperties();
        }

        public rfid.api.Antennas.AntennaRfConfig GetAntennaRfConfig(ushort antenna)
        {
            return reader.Config.Antennas[antenna].GetRfConfig();
        }

        public rfid.api.Antennas.RFMode GetAntennaRFMode(ushort antenna)
        {
            return reader.Config.Antennas[antenna].GetRFMode();
        }

        public rfid.api.Antennas.SingulationControl GetSingulationControl(ushort antenna)
        {
            return reader.Config.Antennas[antenna].GetSingulationControl();
        }

        /// <summary>
        /// Each Set call hands the caller's object to the antenna with the given number; the
        /// matching Get method returns what the reader holds.
        /// </summary>
        public void SetAntennaConfig(rfid.api.Antennas.Config antennaConfig, ushort antenna)
        {
            reader.Config.Antennas[antenna].SetConfig(antennaConfig);
        }

        public void SetAntennaRfConfig(rfid.api.Antennas.AntennaRfConfig antennaRfConfig, ushort antenna)
        {
            reader.Config.Antennas[antenna].SetRfConfig(antennaRfConfig);
        }

        public void SetAntennaRFMode(rfid.api.Antennas.RFMode antennaRFMode, ushort antenna)
        {
            reader.Config.Antennas[antenna].SetRFMode(antennaRFMode);
        }

        public void SetSingulationControl(rfid.api.Antennas.SingulationControl antennaSingulationControl, ushort antenna)
        {
            reader.Config.Antennas[antenna].SetSingulationControl(antennaSingulationControl);
        }

        /// <summary>
        /// Does nothing for fixed readers; status is read through properties such as
        /// TemperatureStatus.
        /// </summary>
        public void GetDeviceStatus(bool battery, bool power, bool temperature)
        {
        }
    }
}
