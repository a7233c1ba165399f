/*
 * An in-memory IConfig whose antenna settings live in single fields, regardless of which antenna
 * is asked for. Each Get method ignores its antenna argument and returns the one stored object,
 * and each matching Set method replaces that object with the reference it is given, without
 * copying. The remaining settings are plain auto-properties or public fields that keep whatever
 * was last assigned.
 */
using System;
using RFIDReaderTool.Common.Interface;
using rfid.api;

namespace RFIDReaderTool.ConfigSettings
{
    public class TestConfig : IConfig
    {
        /// <summary>
        /// One element, which defaults to 0. AvailableAntennas hands out this same array instance,
        /// so a caller that writes into it changes what every later caller sees.
        /// </summary>
        private ushort[] antennaIDs = new ushort[1];
        private Antennas.Config antennaConfigSettings = new Antennas.Config();
        private Antennas.AntennaRfConfig antennaRfConfigSettings = new Antennas.AntennaRfConfig();
        private Antennas.SingulationControl singulationCtrl = new Antennas.SingulationControl();
        private Antennas.RFMode rfMode = new Antennas.RFMode();
        

        public int DefaultReadTagsCount { get; set; }

        public ushort[] AvailableAntennas
        {
            get
            {
                return antennaIDs;
            }
        }

        public TRACE_LEVEL TraceLevel { get; set; }

        public RADIO_POWER_STATE RadioPowerState { get; set; }

        public ushort DutyCycleIndex { get; set; }

        public int DefaultRFSurveyCount { get; set; }
       
        public Symbol.RFID.SDK.Domain.Reader.TRIGGER_MODE TriggerModeConfig { get; set; }
              

        /// <summary>
        /// These public fields share their names with IConfig members. Code holding a TestConfig
        /// reaches the fields, while code holding an IConfig reaches the explicit implementations
        /// below, which never read these fields.
        /// </summary>
        public TemperatureStatus TemperatureStatus;

        public Zones Zones;

        public GPOs GPO;

        public GPIs GPI;

        public Antennas Antennas;

        public BATTERY_STATUS SledBatteryStatus;

        public uint SledBatteryLevel;

        public Symbol.RFID.SDK.Domain.Reader.BEEPER_VOLUME BeeperVolume { get; set; }

        public Symbol.RFID.SDK.Domain.Reader.DYNAMIC_POWER DynamicPower { get; set; }

        public Symbol.RFID.SDK.Domain.Reader.ReportConfig ReportConfig
        {
            get;
            set;
        }

        TemperatureStatus IConfig.TemperatureStatus
        {
            get { throw new NotImplementedException(); }
        }

        Zones IConfig.Zones
        {
            get { throw new NotImplementedException(); }
        }

        GPOs IConfig.GPO
        {
            get { throw new NotImplementedException(); }
        }

        GPIs IConfig.GPI
        {
            get { throw new NotImplementedException(); }
        }

        Antennas IConfig.Antennas
        {
            get { throw new NotImplementedException(); }
        }

        BATTERY_STATUS IConfig.SledBatteryStatus
        {
            get { throw new NotImplementedException(); }
        }

        uint IConfig.SledBatteryLevel
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The antenna argument is ignored, so every antenna shares one Config object. Changing the
        /// returned object changes what all antennas report.
        /// </summary>
        public Antennas.Config GetAntennaConfig(ushort antenna)
        {
            return (antennaConfigSettings);
        }

        public void GetDeviceStatus(bool battery, bool power, bool temperature)
        {
            throw new NotImplementedException();
        }

        public Antennas.PhysicalProperties GetAntennaPhysicalProperties(ushort antenna)
        {
            throw new NotImplementedException();
        }

        public Antennas.AntennaRfConfig GetAntennaRfConfig(ushort antenna)
        {
            return antennaRfConfigSettings;
        }

        public Antennas.RFMode GetAntennaRFMode(ushort antenna)
        {
            return rfMode;
        }

        public bool GetSaveLlrpConfigStatus()
        {
            throw new NotImplementedException();
        }

        public Antennas.SingulationControl GetSingulationControl(ushort antenna)
        {
            return singulationCtrl;
        }

        /// <summary>
        /// Returns a new default-constructed object on every call, so changes made to a previous
        /// result are not kept.
        /// </summary>
        public TagStorageSettings GetTagStorageSettings()
        {
            return new TagStorageSettings();
        }

        public void ResetFactoryDefaults()
        {
            throw new NotImplementedException();
        }

        public void SaveLlrpConfig()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Keeps the caller's reference itself. Later changes the caller makes to antennaConfig
        /// show up in GetAntennaConfig for every antenna.
        /// </summary>
        public void SetAntennaConfig(Antennas.Config antennaConfig, ushort antenna)
        {
            antennaConfigSettings = antennaConfig;
        }
        public void SetDebugMask(string debugMask, ushort byteOffSet)
        {

        }

        /// <summary>
        /// Like SetAntennaConfig, this ignores the antenna argument and stores the given reference
        /// for all antennas; SetAntennaRFMode and SetSingulationControl do the same.
        /// </summary>
        public void SetAntennaRfConfig(Antennas.AntennaRfConfig antennaRfConfig, ushort antenna)
        {
            antennaRfConfigSettings = antennaRfConfig;
        }

        public void SetAntennaRFMode(Antennas.RFMode antennaRFMode, ushort antenna)
        {
            rfMode = antennaRFMode;
        }

        public void SetSingulationControl(Antennas.SingulationControl antennaSingulationControl, ushort antenna)
        {
            singulationCtrl = antennaSingulationControl;
        }

        public void SetTagStorageSettings(TagStorageSettings tagStorageSettings)
        {

        }

        public void SetTagStorageSettings(Symbol.RFID.SDK.Domain.Reader.ReportConfig tagStorageSettings)
        {

        }

        public rfid.api.Antennas.AntennaRfConfig AntennaRFConfigUserProfile
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public rfid.api.Antennas.SingulationControl SingulationControlUserProfile
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool ReportUniqueTags { get; set; }

        public Symbol.RFID.SDK.Domain.Reader.BATCH_MODE BatchModeConfig { get; set; }
    }
}
