/*
 * Exposes one antenna of an IReader as a bindable model: Refresh copies connection, enable state,
 * name, colour and RF settings from the reader into private fields, and the setters write changes
 * back. Each setter that changes a value returns without effect while an inventory is running or
 * the reader has an update in progress. The TransmitPowerIndex, RfModeTableIndex, StopTriggerType
 * and StopConditionValue setters rebuild a full AntennaRfConfig from the current fields and assign
 * it to Reader.AntennaRfConfigs, keyed by PhysicalID or, with more than eight antennas, by every
 * physical ID in AntennaXRef. Index is the subscript into the reader's per-antenna arrays, while
 * PhysicalID keys the Config calls.
 */
using rfid.api;
using static rfid.api.Antennas;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace RFIDReaderTool.Common.Model
{
    public class FxReaderAntenna : ObservableObject
    {
        /// <summary>
        /// Reads the global selected reader rather than Reader, so it can differ from this
        /// antenna's own reader.
        /// </summary>
        public bool IsHHRFID
        {
            get
            {
                if (Globals.SelectedReader != null && Globals.SelectedReader.ReaderType == READERTYPE.HHRFID)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// True when Reader or its Config is null, because only a known count of eight or fewer
        /// gives false.
        /// </summary>
        public bool IsATR
        {
            get
            {
                if (_reader != null && _reader.Config != null && _reader.Config.AvailableAntennas.Length <= 8)
                    return false;
                return true;
            }
        }
        public bool IsHHReaderOrATR
        {
            get
            {
                return IsATR || IsHHRFID;
            }
        }
        private IReader _reader;
        public IReader Reader
        {
            get
            {
                return _reader;
            }
            set
            {
                SetProperty(ref _reader, value, "Reader");
            }
        }

        /// <summary>
        /// Index is used directly as the subscript into AntennaEnableForReads, AntennaColorID and
        /// the stop-trigger arrays, and as the AntennaXRef key that yields PhysicalID.
        /// </summary>
        private ushort _ID = 1;
        public ushort Index
        {
            get
            {
                return _ID;
            }
            set
            {
                SetProperty(ref _ID, value, "Index");
            }
        }

        private ushort _physicalID = 1;
        public ushort PhysicalID
        {
            get
            {
                return _physicalID;
            }
            set
            {
                SetProperty(ref _physicalID, value, "PhysicalID");
            }
        }

        private bool _enabled = true;
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                // This guard is shared by every setter: while an inventory runs or an update is in
                // progress, the new value is dropped and no notification is raised.
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                _enabled = value;
                Reader.AntennaEnableForReads[Index] = _enabled;
                RaisePropertyChanged("Enabled");
            }
        }

        private bool _connected = true;
        /// <summary>
        /// The property is read-only, and only Refresh changes the field, without notifying
        /// Connected or ConnectedColor.
        /// </summary>
        public bool Connected
        {
            get
            {
                return _connected;
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                string antennasString = value;
                // Text whose NumberStringToList result has more than 32 entries is ignored.
                if (ControlExtensions.NumberStringToList(antennasString, 65535).Count > 32)
                {
                    return;
                }
                // With more than eight antennas, a non-empty list becomes the reader's
                // AntennasString, and both antenna model sets are refreshed before the name is
                // stored; an empty list is ignored. With eight or fewer, the text is only stored
                // locally.
                if (Reader.Config.AvailableAntennas.Length > 8 && ControlExtensions.NumberStringToList(antennasString, 65535).Count > 0)
                {
                    Reader.AntennasString = value;
                    Reader.RefreshAntennas(PhysicalID);
                    Reader.RefreshAdvancedAntennas();
                    SetProperty(ref _name, value, "Name");
                }
                else if (Reader.Config.AvailableAntennas.Length <= 8)
                {
                    SetProperty(ref _name, value, "Name");
                }
            }
        }

        private Brush _color = Brushes.Green;
        public Brush Color
        {
            get
            {
                return _color;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                _color = value;
                // The array is fetched, changed at Index and assigned back, so the change goes
                // through the reader's AntennaColorID setter.
                uint[] c = Reader.AntennaColorID;
                // A SolidColorBrush prints as "#AARRGGBB", so dropping the '#' and parsing in base
                // 16 gives the packed colour; Brushes.Green prints "#FF008000" and is stored as
                // 0xFF008000.
                c[Index] = Convert.ToUInt32(_color.ToString().Substring(1), 16);
                Reader.AntennaColorID = c;
                RaisePropertyChanged("Color");
            }
        }
        /// <summary>
        /// A disconnected antenna shows light grey in place of its own colour.
        /// </summary>
        public Brush ConnectedColor
        {
            get
            {
                if (!Connected)
                {
                    return Brushes.LightGray;
                }

                return Color;
            }
        }

        /// <summary>
        /// This is an index into the reader's transmit power table, and TransmitPowerValue converts
        /// through that table.
        /// </summary>
        private ushort _transmitPowerIndex = 200;
        public ushort TransmitPowerIndex
        {
            get
            {
                return _transmitPowerIndex;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                // The field is set before the config is built because the config reads the
                // property, which returns this field.
                _transmitPowerIndex = value;

                // All five fields are copied each time, so the assigned config carries the latest
                // local values, including Tari, whose own setter pushes nothing.
                AntennaRfConfig antennaRfConfig = new AntennaRfConfig();
                antennaRfConfig.AntennaStopTriggerConfig.StopTriggerType = StopTriggerType;
                antennaRfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = StopConditionValue;
                antennaRfConfig.RfModeTableIndex = RfModeTableIndex;
                antennaRfConfig.Tari = Tari;
                antennaRfConfig.TransmitPowerIndex = TransmitPowerIndex;

                Dictionary<ushort, AntennaRfConfig> rfConfigs = new Dictionary<ushort, AntennaRfConfig>();
                // With more than eight antennas, the same config object is added once per physical
                // ID. A repeated ID among the AntennaXRef values makes Add throw
                // ArgumentException, which is not caught here.
                if (Reader.Config.AvailableAntennas.Length <= 8)
                    rfConfigs.Add(PhysicalID, antennaRfConfig);
                else
                    foreach (ushort id in Reader.AntennaXRef.Values)
                    {
                        rfConfigs.Add(id, antennaRfConfig);
                    }

                Reader.AntennaRfConfigs = rfConfigs;
                RaisePropertyChanged("TransmitPowerIndex");
            }
        }

        public List<string> TransmitPowerLevelValues
        {
            get
            {
                return Reader.TransmitPowerLevelValueStrings;
            }
        }

        /// <summary>
        /// This is the highest valid index of the power list, e.g. 4 for five entries, and it pairs
        /// with the fixed lower bound of 0.
        /// </summary>
        public int TransmitPowerLevelIndexCount
        {
            get
            {
                return TransmitPowerLevelValues.Count - 1;
            }
        }
        public int TransmitPowerLevelMinIndexCount
        {
            get
            {
                return 0;
            }
        }
        public float TransmitPowerValue
        {
            get
            {
                float returnValue = 0;
                try
                {
                    // Table entries are divided by 100, so an entry of 3000 reads as 30.0; an
                    // out-of-range index or missing capabilities gives 0.
                    returnValue = (float)Reader.ReaderCapabilities.TransmitPowerLevelValues[TransmitPowerIndex] / 100;
                }
                catch
                {

                }
                return returnValue;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                try
                {
                    // Scales to the table's units and truncates, e.g. 30.5 becomes 3050.
                    int powerValueIn_cDbm = (int)(value * 100);

                    // Picks the first entry, scanning from index 0, that is at least the request;
                    // if no entry is, the index stays unchanged. Setting TransmitPowerIndex
                    // applies its own guard and sends the RF config.
                    for (int i = 0; i < Reader.ReaderCapabilities.TransmitPowerLevelValues.Length; i++)
                    {
                        if (Reader.ReaderCapabilities.TransmitPowerLevelValues[i] >= powerValueIn_cDbm)
                        {
                            TransmitPowerIndex = (ushort)i;
                            break;
                        }
                    }
                }
                catch
                {

                }

                // Raised even when no entry matched or an exception was swallowed.
                RaisePropertyChanged("TransmitPowerValue");
            }
        }

        private uint _rfModeTableIndex = 0;
        public uint RfModeTableIndex
        {
            get
            {
                return _rfModeTableIndex;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                _rfModeTableIndex = value;

                // Follows the same rebuild-and-assign pattern as TransmitPowerIndex, so the new
                // mode index is sent along with the other four current values.
                AntennaRfConfig antennaRfConfig = new AntennaRfConfig();
                antennaRfConfig.AntennaStopTriggerConfig.StopTriggerType = StopTriggerType;
                antennaRfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = StopConditionValue;
                antennaRfConfig.RfModeTableIndex = RfModeTableIndex;
                antennaRfConfig.Tari = Tari;
                antennaRfConfig.TransmitPowerIndex = TransmitPowerIndex;

                Dictionary<ushort, AntennaRfConfig> rfConfigs = new Dictionary<ushort, AntennaRfConfig>();
                if (Reader.Config.AvailableAntennas.Length <= 8)
                    rfConfigs.Add(PhysicalID, antennaRfConfig);
                else
                    foreach (ushort id in Reader.AntennaXRef.Values)
                    {
                        rfConfigs.Add(id, antennaRfConfig);
                    }

                Reader.AntennaRfConfigs = rfConfigs;
                RaisePropertyChanged("RfModeTableIndex");
            }
        }

        private bool _stopTriggerActive = false;
        public bool StopTriggerActive
        {
            get
            {
                return _stopTriggerActive;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                _stopTriggerActive = value;
                // Uses the same fetch, modify and assign-back pattern as Color, at Index.
                bool[] c = Reader.AntennaStopTriggerActive;
                c[Index] = StopTriggerActive;
                Reader.AntennaStopTriggerActive = c;
                RaisePropertyChanged("StopTriggerActive");
            }
        }

        private ANTENNA_STOP_TRIGGER_TYPE _stopTriggerType = ANTENNA_STOP_TRIGGER_TYPE.STOP_TRIGGER_TYPE_DURATION;
        public ANTENNA_STOP_TRIGGER_TYPE StopTriggerType
        {
            get
            {
                return _stopTriggerType;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                _stopTriggerType = value;

                AntennaRfConfig antennaRfConfig = new AntennaRfConfig();
                antennaRfConfig.AntennaStopTriggerConfig.StopTriggerType = StopTriggerType;
                antennaRfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = StopConditionValue;
                antennaRfConfig.RfModeTableIndex = RfModeTableIndex;
                antennaRfConfig.Tari = Tari;
                antennaRfConfig.TransmitPowerIndex = TransmitPowerIndex;

                Dictionary<ushort, AntennaRfConfig> rfConfigs = new Dictionary<ushort, AntennaRfConfig>();
                if (Reader.Config.AvailableAntennas.Length <= 8)
                    rfConfigs.Add(PhysicalID, antennaRfConfig);
                else
                    foreach (ushort id in Reader.AntennaXRef.Values)
                    {
                        rfConfigs.Add(id, antennaRfConfig);
                    }

                Reader.AntennaRfConfigs = rfConfigs;
                RaisePropertyChanged("StopTriggerType");
            }
        }

        /// <summary>
        /// This public field is seeded from the reader's config in the constructor and is not
        /// touched by Refresh, so it keeps its construction-time value.
        /// </summary>
        public ushort StopConditionDefaultValue = 400;
        private ushort _stopConditionValue = 400;
        public ushort StopConditionValue
        {
            get
            {
                return _stopConditionValue;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                _stopConditionValue = value;

                AntennaRfConfig antennaRfConfig = new AntennaRfConfig();
                antennaRfConfig.AntennaStopTriggerConfig.StopTriggerType = StopTriggerType;
                antennaRfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = StopConditionValue;
                antennaRfConfig.RfModeTableIndex = RfModeTableIndex;
                antennaRfConfig.Tari = Tari;
                antennaRfConfig.TransmitPowerIndex = TransmitPowerIndex;

                Dictionary<ushort, AntennaRfConfig> rfConfigs = new Dictionary<ushort, AntennaRfConfig>();
                if (Reader.Config.AvailableAntennas.Length <= 8)
                    rfConfigs.Add(PhysicalID, antennaRfConfig);
                else
                    foreach (ushort id in Reader.AntennaXRef.Values)
                    {
                        rfConfigs.Add(id, antennaRfConfig);
                    }

                Reader.AntennaRfConfigs = rfConfigs;
                RaisePropertyChanged("StopConditionValue");
            }
        }

        private ushort _receiveSensitivityIndex = 0;
        public ushort ReceiveSensitivityIndex
        {
            get
            {
                return _receiveSensitivityIndex;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                // ReceiveSensitivityIndex, TransmitFrequencyIndex, TransmitPort and ReceivePort
                // only store their field; nothing in this class sends them to the reader.
                _receiveSensitivityIndex = value;
            }
        }

        private ushort _transmitFrequencyIndex = 0;
        public ushort TransmitFrequencyIndex
        {
            get
            {
                return _transmitFrequencyIndex;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                _transmitFrequencyIndex = value;
            }
        }

        private uint _tari = 0;
        public uint Tari
        {
            get
            {
                return _tari;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                // Stored only; the value reaches the reader with the next config rebuilt by one of
                // the four RF setters.
                _tari = value;
            }
        }

        private ushort _transmitPort = 0;
        public ushort TransmitPort
        {
            get
            {
                return _transmitPort;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                _transmitPort = value;
            }
        }

        private ushort _receivePort = 0;
        public ushort ReceivePort
        {
            get
            {
                return _receivePort;
            }
            set
            {
                if (Globals.IsInventoryRunning || Reader.UpdateInProgress)
                {
                    return;
                }

                _receivePort = value;
            }
        }
        //Advanced parameters
        public uint AntennaGain { get; }
        /// <summary>
        /// These auto-properties have no link to the reader here: Refresh and the setters neither
        /// fill nor read them. AntennaGain has no setter and stays 0.
        /// </summary>
        public SESSION Session { get; set; }
        public ushort TagPopulation { get; set; }
        public ushort TagTransitTime { get; set; }
        public bool PerformStateAwareSingulationAction { get; set; }
        public INVENTORY_STATE InventoryState { get; set; }
        public SL_FLAG SLFlag { get; set; }
        /// <summary>
        /// Reads the reader's RF config once to capture StopConditionDefaultValue, then lets
        /// Refresh load the rest. Unlike Refresh, this constructor lets exceptions propagate, e.g.
        /// KeyNotFoundException when the ID is missing from AntennaXRef.
        /// </summary>
        public FxReaderAntenna(IReader fxReader, ushort fxReaderAntennaId)
        {
            _reader = fxReader;
            _ID = fxReaderAntennaId;
            _physicalID = _reader.AntennaXRef[_ID];
            AntennaRfConfig antennaRfConfig = _reader.Config.GetAntennaRfConfig(_physicalID);
            StopConditionDefaultValue = antennaRfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue;
            Refresh();
        }

        /// <summary>
        /// Writes the fields directly, bypassing the setters' guards and write-backs and raising no
        /// notifications. An exception stops at the failing step and leaves the later fields with
        /// their previous values.
        /// </summary>
        public void Refresh()
        {
            try
            {
                // Handheld readers count as always connected; other readers are queried with
                // Index, not PhysicalID.
                if (_reader.ReaderType == READERTYPE.HHRFID)
                {
                    _connected = true;
                }
                else
                {
                    _connected = _reader.Config.GetAntennaPhysicalProperties(_ID).IsConnected;
                }

                _enabled = _reader.AntennaEnableForReads[_ID];
                if (_reader.Config.AvailableAntennas.Length <= 8)
                    _name = "Antenna " + _ID;
                else
                    _name = _reader.AntennasString;

                // X2 sets only a minimum of two digits, and PadRight fills to eight on the right,
                // e.g. 0xFF008000 stays "FF008000" while 0x8000 becomes "80000000"; the result is
                // parsed as "#AARRGGBB".
                string colorString = _reader.AntennaColorID[_ID].ToString("X2").PadRight(8, '0');
                _color = (SolidColorBrush)new BrushConverter().ConvertFromString("#" + colorString);

                AntennaRfConfig antennaRfConfig = _reader.Config.GetAntennaRfConfig(_physicalID);
                _transmitPowerIndex = antennaRfConfig.TransmitPowerIndex;
                _rfModeTableIndex = antennaRfConfig.RfModeTableIndex;
                _tari = antennaRfConfig.Tari;
                // The stop-trigger activity comes from the reader's antennaStopTriggerActive array
                // at Index, while the other RF values come from the config for PhysicalID.
                _stopTriggerActive = _reader.antennaStopTriggerActive[_ID];
                _stopTriggerType = antennaRfConfig.AntennaStopTriggerConfig.StopTriggerType;
                _stopConditionValue = antennaRfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue;
            }
            catch (Exception)
            {
            }
        }
    }
}
