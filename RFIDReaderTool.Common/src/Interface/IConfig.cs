/*
 * Declares the configuration surface of a connected reader: read-only status values such as
 * temperature, sled battery and available antennas; settable settings such as trace level, radio
 * power state, duty cycle, trigger mode and beeper volume; and getter and setter methods that work
 * per antenna. Most per-antenna methods take the antenna number as a ushort, the same element type
 * as AvailableAntennas.
 */
using Symbol.RFID.SDK.Domain.Reader;
using rfid.api;

namespace RFIDReaderTool.Common.Interface
{
    public interface IConfig
    {
        #region Public Properties

        TemperatureStatus TemperatureStatus { get; }
        int DefaultReadTagsCount { get; set; }
        Zones Zones { get; }
        GPOs GPO { get; }
        GPIs GPI { get; }
        Antennas Antennas { get; }
        ushort[] AvailableAntennas { get; }
        BATTERY_STATUS SledBatteryStatus { get; }
        uint SledBatteryLevel { get; }
        TRACE_LEVEL TraceLevel { get; set; }
        RADIO_POWER_STATE RadioPowerState { get; set; }
        ushort DutyCycleIndex { get; set; }
        int DefaultRFSurveyCount { get; set; }
        TRIGGER_MODE TriggerModeConfig { get; set; }
        BEEPER_VOLUME BeeperVolume { get; set; }
        DYNAMIC_POWER DynamicPower { get; set; }
        ReportConfig ReportConfig { get; set; }
        /// <summary>
        /// These hold one user-profile value each for RF config and singulation control, separate
        /// from the per-antenna getters and setters below.
        /// </summary>
        Antennas.AntennaRfConfig AntennaRFConfigUserProfile { get; set; }
        Antennas.SingulationControl SingulationControlUserProfile { get; set; }
        BATCH_MODE BatchModeConfig { get; set; }
        bool ReportUniqueTags { get; set; }
        #endregion
        #region Public Functions

        bool GetSaveLlrpConfigStatus();

        TagStorageSettings GetTagStorageSettings();

        void ResetFactoryDefaults();

        void SaveLlrpConfig();

        /// <summary>
        /// The mask is passed as a string together with a ushort byte offset.
        /// </summary>
        void SetDebugMask(string debugMask, ushort byteOffSet);

        /// <summary>
        /// Two overloads share this name, one taking TagStorageSettings and the next a
        /// ReportConfig, so a caller holding either type can set tag storage.
        /// </summary>
        void SetTagStorageSettings(TagStorageSettings tagStorageSettings);

        void SetTagStorageSettings(ReportConfig tagStorageSettings);

        /// <summary>
        /// Returns void, so any battery, power or temperature status the three flags ask for has to
        /// reach the caller some way other than a return value.
        /// </summary>
        void GetDeviceStatus(bool battery, bool power, bool temperature);

        Antennas.Config GetAntennaConfig(ushort antenna);

        Antennas.PhysicalProperties GetAntennaPhysicalProperties(ushort antenna);

        Antennas.AntennaRfConfig GetAntennaRfConfig(ushort antenna);

        Antennas.RFMode GetAntennaRFMode(ushort antenna);

        Antennas.SingulationControl GetSingulationControl(ushort antenna);

        void SetAntennaConfig(Antennas.Config antennaConfig, ushort antenna);

        void SetAntennaRfConfig(Antennas.AntennaRfConfig antennaRfConfig, ushort antenna);

        void SetAntennaRFMode(Antennas.RFMode antennaRFMode, ushort antenna);

        void SetSingulationControl(Antennas.SingulationControl antennaSingulationControl, ushort antenna);

        #endregion
    }
}
