/*
 * Adapts a handheld IRfidReader to the IConfig interface used for fixed readers, translating
 * between rfid.api types and the handheld SDK's types. Trigger, report, beeper, dynamic power,
 * batch mode and unique-tag settings forward to reader.Configurations. Antenna settings are read
 * from and written to SDK antenna 0, with transmit power shifted by 100 between the two libraries.
 * Each antenna or singulation setter also updates a user profile property and clears
 * MaxReadProfile, so those properties track the last values the user set. Properties with no
 * handheld counterpart are plain auto-properties, and several fixed-reader methods do nothing.
 */
using System;
using RFIDReaderTool.Common.Interface;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// IConfig for a handheld reader: only antenna index 0 of the SDK is used, whatever antenna
    /// number callers pass.
    /// </summary>
    public class HHConfigModel : IConfig
    {
       /// <summary>
       /// Every member except AvailableAntennas uses this field without a null check, so most
       /// members need a reader.
       /// </summary>
       private IRfidReader reader;

        /// <summary>
        /// SingulationControlUserProfile is not created here; it stays null until
        /// SetSingulationControl stores the caller's object.
        /// </summary>
        public HHConfigModel(IRfidReader reader)
        {
            this.reader = reader;
            // Created up front so the Set methods can write into it without a null check.
            AntennaRFConfigUserProfile = new  rfid.api.Antennas.AntennaRfConfig();
        }

        /// <summary>
        /// TemperatureStatus, DefaultReadTagsCount and the other auto-properties below are plain
        /// storage. Nothing in this class reads them from the reader or sends them to it, so they
        /// hold only what callers assign.
        /// </summary>
        public rfid.api.TemperatureStatus TemperatureStatus { get; set; }
  
        public int DefaultReadTagsCount { get; set; }

        /// <summary>
        /// Numbers antennas from 1; when disconnected, reports a single antenna 1 so callers always
        /// get a non-empty list.
        /// </summary>
        public ushort[] AvailableAntennas {
            get{
                    if (reader != null && reader.IsConnected)
                {
                    // The array is sized from NumAntennaSupported and filled with 1, 2 and so on,
                    // so a reader supporting 2 antennas gives {1, 2}.
                    ushort[] AvailableAntenna = new ushort[reader.Capabilities.NumAntennaSupported];
                    for (int i = 0; i < reader.Capabilities.NumAntennaSupported; i++)
                    {
                        AvailableAntenna[i] = (ushort)(i + 1);
                    }
                    return AvailableAntenna;
                }
                else
                    return new ushort[] { 1 };
        }
        }

        public rfid.api.Zones Zones { get; set; }
        
        public rfid.api.GPOs GPO { get; set; }

   /// <summary>
   /// Trigger mode, report config, beeper volume and dynamic power forward both ways to
   /// reader.Configurations, whereas the fixed model only stores them.
   /// </summary>
   public TRIGGER_MODE TriggerModeConfig {
            get { 
               return reader.Configurations.TriggerModeConfig; 
            }
            set { 
                reader.Configurations.TriggerModeConfig = value; 
            }
        }

    public ReportConfig ReportConfig
        {
            get
            {
                return reader.Configurations.ReportConfig;
            }
            set
            {
                reader.Configurations.ReportConfig = value;
            }
        }

        public BEEPER_VOLUME BeeperVolume
        {
            get
            {
               return  reader.Configurations.BeeperVolume;
            }
            set
            {
                reader.Configurations.BeeperVolume = value;
            }

        }
        public DYNAMIC_POWER DynamicPower
        {
            get
            {
                return  reader.Configurations.DynamicPower;
            }
            set
            {
                reader.Configurations.DynamicPower = value;
                
            }
        }

        public rfid.api.GPIs GPI { get; set; }
        /// <summary>
        /// This property is get-only and never assigned in this class, so it always reads null;
        /// antenna data is reached through the Get and Set methods instead.
        /// </summary>
        public rfid.api.Antennas Antennas { get; }

        /// <summary>
        /// Reports DISABLE while disconnected instead of reading the reader configuration.
        /// </summary>
        public BATCH_MODE BatchModeConfig { get{
                // Only the getter checks the connection. The setter writes to
                // reader.Configurations whether or not the reader is connected.
                if (!reader.IsConnected)
                {
                    return BATCH_MODE.DISABLE;
                }
                return reader.Configurations.BatchModeConfig;
            }
         set { 
                reader.Configurations.BatchModeConfig = value; 
            }
        }

        /// <summary>
        /// Both accessors read and write reader.Configurations with no connection check.
        /// </summary>
        public bool ReportUniqueTags
        {
            get { return reader.Configurations.ReportUniqueTags; }
            set
            {
                reader.Configurations.ReportUniqueTags = value;
            }
        }

        public rfid.api.BATTERY_STATUS SledBatteryStatus { get; set; }

        public uint SledBatteryLevel { get; set; }

        public rfid.api.TRACE_LEVEL TraceLevel { get; set; }

        public rfid.api.RADIO_POWER_STATE RadioPowerState { get; set; }

        public ushort DutyCycleIndex { get; set; }
	
        public int DefaultRFSurveyCount { get; set; }

        /// <summary>
        /// Always returns true; the handheld path has no LLRP save status to report.
        /// </summary>
        public bool GetSaveLlrpConfigStatus()
        {
             return true;
        }

        /// <summary>
        /// Every antenna and singulation setter in this class sets this to false, and nothing here
        /// sets it to true.
        /// </summary>
        public bool MaxReadProfile { get; set;}
        public rfid.api.Antennas.AntennaRfConfig AntennaRFConfigUserProfile { get; set; }
        public rfid.api.Antennas.SingulationControl SingulationControlUserProfile { get; set; }

        /// <summary>
        /// Starts from ALL_FIELDS and clears each bit whose report flag is off, e.g. RSSI off
        /// removes PEAK_RSSI only.
        /// </summary>
        public rfid.api.TagStorageSettings GetTagStorageSettings()
        {
            rfid.api.TagStorageSettings config = new rfid.api.TagStorageSettings();
            // Starting from every field means that any field with no matching flag below stays
            // set, whatever the report config says.
            config.TagFields = rfid.api.TAG_FIELD.ALL_FIELDS;
                if (!reader.Configurations.ReportConfig.ChannelIndex)
                {
                    config.TagFields &= ~rfid.api.TAG_FIELD.CHANNEL_INDEX;
                }
            if (!reader.Configurations.ReportConfig.FirstSeenTime)
            {
                config.TagFields &= ~rfid.api.TAG_FIELD.FIRST_SEEN_TIME_UTC;
            }
            if (!reader.Configurations.ReportConfig.LastSeenTime)
            {
                config.TagFields &= ~rfid.api.TAG_FIELD.LAST_SEEN_TIME_UTC;
            }
            if (!reader.Configurations.ReportConfig.PC)
            {
                config.TagFields &= ~rfid.api.TAG_FIELD.PC;
            }
            if (!reader.Configurations.ReportConfig.Phase)
            {
                config.TagFields &= ~rfid.api.TAG_FIELD.PHASE_INFO;
            }
            if (!reader.Configurations.ReportConfig.RSSI)
            {
                config.TagFields &= ~rfid.api.TAG_FIELD.PEAK_RSSI;
            }
            if (!reader.Configurations.ReportConfig.TagSeenCount)
            {
                config.TagFields &= ~rfid.api.TAG_FIELD.TAG_SEEN_COUNT;
            }
            return config;
        }

        /// <summary>
        /// The reset is called on the reader object itself rather than on reader.Configurations.
        /// </summary>
        public void ResetFactoryDefaults()
        {
            reader.ResetFactoryDefaults();
        }

        /// <summary>
        /// SaveLlrpConfig, SetDebugMask and the rfid.api overload of SetTagStorageSettings are
        /// empty on handhelds: calls return normally and change nothing.
        /// </summary>
        public void SaveLlrpConfig()
        {
           
        }

        public void SetDebugMask(string debugMask, ushort byteOffSet)
        {
           
        }

        public void SetTagStorageSettings(rfid.api.TagStorageSettings tagStorageSettings)
        {
            
        }

        /// <summary>
        /// The ReportConfig overload is the one that reaches the handheld; RFIDLibraryUtility
        /// applies it to the reader.
        /// </summary>
        public void SetTagStorageSettings(ReportConfig tagStorageSettings)
        {
            RFIDLibraryUtility utility = new RFIDLibraryUtility();
            utility.SetTagReportConfig(reader, tagStorageSettings);
        }

        /// <summary>
        /// The SDK power index is offset by 100 from the rfid.api value; an SDK index of 130 is
        /// reported as 30.
        /// </summary>
        public rfid.api.Antennas.Config GetAntennaConfig(ushort antenna)
        {
            // ReceiveSensitivityIndex is always reported as 0. The antenna argument is ignored and
            // SDK antenna 0 is read.
            return new rfid.api.Antennas.Config()
            {
                ReceiveSensitivityIndex = 0,
                TransmitPowerIndex = (ushort)(reader.Configurations.Antennas[0].Configuration.TransmitPowerIndex - 100)
            };
            
        }

        /// <summary>
        /// Returns a new default object; no physical properties are read from the handheld.
        /// </summary>
        public rfid.api.Antennas.PhysicalProperties GetAntennaPhysicalProperties(ushort antenna)
        {
            return new rfid.api.Antennas.PhysicalProperties();
        }

        public rfid.api.Antennas.AntennaRfConfig GetAntennaRfConfig(ushort antenna)
        {
            // antennaList holds only 0, so this reads the same SDK antenna as the other methods.
            // Power loses the 100 offset as in GetAntennaConfig, and LinkProfile becomes
            // RfModeTableIndex.
            ushort[] antennaList = new ushort[] { 0 };
            return new  rfid.api.Antennas.AntennaRfConfig()
            {              
                Tari = reader.Configurations.Antennas[antennaList[0]].Configuration.Tari,
                TransmitPowerIndex = (ushort)(reader.Configurations.Antennas[antennaList[0]].Configuration.TransmitPowerIndex -100),
                RfModeTableIndex = reader.Configurations.Antennas[antennaList[0]].Configuration.LinkProfile
            };   
        }

        /// <summary>
        /// TableIndex comes from the SDK LinkProfile, the same value GetAntennaRfConfig reports as
        /// RfModeTableIndex.
        /// </summary>
        public rfid.api.Antennas.RFMode GetAntennaRFMode(ushort antenna)
        {
            return new  rfid.api.Antennas.RFMode() 
            {TableIndex= reader.Configurations.Antennas[0].Configuration.LinkProfile,
            Tari= reader.Configurations.Antennas[0].Configuration.Tari
            };
        }

        public rfid.api.Antennas.SingulationControl GetSingulationControl(ushort antenna)
        {
            // The passed antenna is discarded; the SDK's single antenna is index 0.
            antenna = 0;
            rfid.api.Antennas.SingulationControl singulationControlInfo = new rfid.api.Antennas.SingulationControl();
            singulationControlInfo.Session = reader.Configurations.Antennas[antenna].SingulationControl.Session;
            singulationControlInfo.TagPopulation = reader.Configurations.Antennas[antenna].SingulationControl.TagPopulation;                        
            // The state-aware action is always reported as on. Only Session, TagPopulation, State
            // and SLFlag come from the SDK.
            singulationControlInfo.Action.PerformStateAwareSingulationAction  = true;
            singulationControlInfo.Action.InventoryState = reader.Configurations.Antennas[antenna].SingulationControl.State;
            // The SL flag names differ between the two libraries; this mapping and the one in
            // SetSingulationControl must stay mirror images.
            switch (reader.Configurations.Antennas[antenna].SingulationControl.SLFlag)
            {
                // SDK SL_ALL maps to SL_ASSERTED, SDK deasserted to SL_DEASSERTED, and SDK
                // asserted to SL_NEGATED. Any other SDK value leaves the new object's default
                // SLFlag.
                case Symbol.RFID.SDK.Domain.Reader.SL_FLAG.SL_ALL:
                    singulationControlInfo.Action.SLFlag = rfid.api.SL_FLAG.SL_ASSERTED;
                    break;
                case Symbol.RFID.SDK.Domain.Reader.SL_FLAG.SL_FLAG_DEASSERTED:
                    singulationControlInfo.Action.SLFlag = rfid.api.SL_FLAG.SL_DEASSERTED;
                    break;
                case Symbol.RFID.SDK.Domain.Reader.SL_FLAG.SL_FLAG_ASSERTED:
                    singulationControlInfo.Action.SLFlag = rfid.api.SL_FLAG.SL_NEGATED;
                    break;
                default:
                    break;
            }

            return singulationControlInfo;
        }

        public void SetAntennaConfig(rfid.api.Antennas.Config antennaConfig, ushort antenna)
        {
            // Reading the current configuration and changing only the power keeps Tari and
            // LinkProfile as they were, unlike SetAntennaRfConfig, which builds a new
            // configuration.
            AntennaConfiguration antennaConfiguration = reader.Configurations.Antennas[0].Configuration;
            // Adds back the 100 offset removed in GetAntennaConfig, so 30 is written as 130.
            antennaConfiguration.TransmitPowerIndex = (ushort)(antennaConfig.TransmitPowerIndex+100);
            // The configuration is written back to the same index 0 it was read from.
            reader.Configurations.Antennas[0].Configuration = antennaConfiguration;
            // The profile keeps the rfid.api value without the offset, e.g. 30, not 130.
            AntennaRFConfigUserProfile.TransmitPowerIndex = antennaConfig.TransmitPowerIndex;
            // Any manual change clears the max-read profile flag.
            MaxReadProfile = false;
        }

        public void SetAntennaRfConfig(rfid.api.Antennas.AntennaRfConfig antennaRfConfig, ushort antenna)
        {
            // A fresh configuration replaces the existing one, so fields not set here take their
            // defaults.
            Symbol.RFID.SDK.Domain.Reader.AntennaConfiguration configuration = new Symbol.RFID.SDK.Domain.Reader.AntennaConfiguration();
            // RfModeTableIndex becomes the SDK LinkProfile, and power gains the 100 offset, so 30
            // is sent as 130.
            configuration.LinkProfile = (ushort)antennaRfConfig.RfModeTableIndex;
            configuration.Tari = antennaRfConfig.Tari;
            configuration.TransmitPowerIndex = (ushort)(antennaRfConfig.TransmitPowerIndex + 100);
            ushort[] antennaList = new ushort[] { 0 };
            reader.Configurations.Antennas[antennaList[0]].Configuration = configuration;
            // The profile stores the unshifted values, matching what GetAntennaRfConfig reports
            // for the same settings.
            AntennaRFConfigUserProfile.TransmitPowerIndex = antennaRfConfig.TransmitPowerIndex;
            AntennaRFConfigUserProfile.RfModeTableIndex = antennaRfConfig.RfModeTableIndex;
            MaxReadProfile = false;
        }

        /// <summary>
        /// The three flags go unchanged to reader.Configurations.GetDeviceStatus, and nothing is
        /// returned here.
        /// </summary>
        public void GetDeviceStatus(bool battery, bool power, bool temperature)
        {
            reader.Configurations.GetDeviceStatus(battery, power, temperature);
        }

        public void SetAntennaRFMode(rfid.api.Antennas.RFMode antennaRFMode, ushort antenna)
        {
            Symbol.RFID.SDK.Domain.Reader.AntennaConfiguration configuration = new Symbol.RFID.SDK.Domain.Reader.AntennaConfiguration();
            configuration.LinkProfile =  (ushort)antennaRFMode.TableIndex;
            configuration.Tari = antennaRFMode.Tari;
            // Keeps the current SDK index, which already carries the 100 offset, so the power
            // stays as it is.
            configuration.TransmitPowerIndex = reader.Configurations.Antennas[0].Configuration.TransmitPowerIndex;
            ushort[] antennaList = new ushort[] { 0 };
            reader.Configurations.Antennas[antennaList[0]].Configuration = configuration;
            // Power is read back after the write and loses the offset, so the profile holds 30
            // when the SDK holds 130.
            AntennaRFConfigUserProfile.TransmitPowerIndex = (ushort)(reader.Configurations.Antennas[0].Configuration.TransmitPowerIndex - 100);
            AntennaRFConfigUserProfile.RfModeTableIndex = (uint)(ushort)antennaRFMode.TableIndex;
            MaxReadProfile = false;
        }

        /// <summary>
        /// Updates the SDK singulation through RFIDLibraryUtility and keeps the caller's object as
        /// the user profile.
        /// </summary>
        public void SetSingulationControl(rfid.api.Antennas.SingulationControl antennaSingulationControl, ushort antenna)
        {
            antenna = 0;
            Symbol.RFID.SDK.Domain.Reader.SingulationControl configuration =
                new Symbol.RFID.SDK.Domain.Reader.SingulationControl();
            configuration.Session = antennaSingulationControl.Session;
            configuration.TagPopulation = antennaSingulationControl.TagPopulation;
            // This is the inverse of the mapping in GetSingulationControl: SL_ASSERTED goes to
            // SL_ALL, SL_DEASSERTED to SDK deasserted, and SL_NEGATED to SDK asserted. Other
            // values leave SLFlag unset on the new object.
            switch (antennaSingulationControl.Action.SLFlag)
            {
                case rfid.api.SL_FLAG.SL_ASSERTED:
                    configuration.SLFlag = SL_FLAG.SL_ALL;
                    break;
                case rfid.api.SL_FLAG.SL_DEASSERTED:
                    configuration.SLFlag =  SL_FLAG.SL_FLAG_DEASSERTED;
                    break;
                case rfid.api.SL_FLAG.SL_NEGATED:
                    configuration.SLFlag =  SL_FLAG.SL_FLAG_ASSERTED;
                    break;
                default:
                    break;
            }
            // Only Session, TagPopulation, SLFlag and State are carried over; the action's other
            // fields are not sent.
            configuration.State = antennaSingulationControl.Action.InventoryState;
            RFIDLibraryUtility utility = new RFIDLibraryUtility();
            // The new SDK object goes through RFIDLibraryUtility with antenna 0 rather than being
            // assigned to reader.Configurations directly.
            utility.SetSingulation(reader, antenna, configuration);
            SingulationControlUserProfile = antennaSingulationControl;
            MaxReadProfile = false;
        }
    }
}
