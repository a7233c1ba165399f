/*
 * Exposes one antenna's singulation settings from an IReader for data binding, keeping a
 * SingulationControl that Refresh loads from the reader and that every setter and command edits
 * and then writes back through Config.SetSingulationControl. When the reader reports at most eight
 * available antennas, writes go to this antenna's PhysicalID alone; with more, the same control is
 * written to every physical ID in AntennaXRef. The SL-flag and inventory-state bools mirror the
 * control, set in Refresh and again in the two commands. Cable-loss values use a negative "unset"
 * sentinel, are loaded by GetCableLossCompensation and pushed by SetCableLossCompensation, which
 * resets the reader's change flag.
 */
using rfid.api;
using static rfid.api.Antennas;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Setters and commands act on whatever object singulationControl holds at that moment, and
    /// Refresh may replace that object with the one the reader returns.
    /// </summary>
    public class FxReaderAdvancedAntenna : ObservableObject
    {
        /// <summary>
        /// AssertCommand expects "SL Asserted", "SL DeAsserted" or "Both", and StateChangeCommand
        /// expects "A", "B" or "A-B"; any other parameter changes no flag but still triggers the
        /// write-back.
        /// </summary>
        public DelegateCommand AssertCommand { get; set; }
        public DelegateCommand StateChangeCommand { get; set; }
        /// <summary>
        /// Starts as a default-constructed control and is replaced in Refresh only when PhysicalID
        /// is among AvailableAntennas.
        /// </summary>
        public SingulationControl singulationControl = new SingulationControl();
        /// <summary>
        /// With more than eight available antennas the name is the reader's AntennasString;
        /// otherwise it is "Antenna " plus PhysicalID, e.g. "Antenna 3".
        /// </summary>
        public string Name
        {
            get
            {
                if (fxReader.Config.AvailableAntennas.Length <= 8)
                    return "Antenna " + PhysicalID;
                else
                    return fxReader.AntennasString;
            }
        }
        /// <summary>
        /// A new list is built on each read, and its strings are exactly the ones the
        /// SelectedSession setter recognises.
        /// </summary>
        public List<string> Sessions
        {
            get
            {
                return new List<string>
                {
                  "SESSION_0",
                  "SESSION_1",
                  "SESSION_2",
                  "SESSION_3",
                };
            }
        }
        /// <summary>
        /// ID is the constructor's antenna index, used as the AntennaXRef key and, minus one, as
        /// the index into FxReaderAntennas and the reader's cable arrays; PhysicalID is the value
        /// AntennaXRef maps it to and is what the singulation Config calls receive.
        /// </summary>
        public ushort ID { get; private set; }
        public ushort PhysicalID { get; private set; }
        /// <summary>
        /// Reads true only when the antenna is enabled and state-aware singulation is on; the
        /// setter ignores IsEnabled, writes the control back and notifies only IsActive.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return IsEnabled && singulationControl.Action.PerformStateAwareSingulationAction;
            }
            set
            {
                singulationControl.Action.PerformStateAwareSingulationAction = value;
                if (fxReader.Config.AvailableAntennas.Length <= 8)
                    fxReader.Config.SetSingulationControl(singulationControl, this.PhysicalID);
                else
                    foreach (ushort id in fxReader.AntennaXRef.Values)
                    {
                        fxReader.Config.SetSingulationControl(singulationControl, id);
                    }
                RaisePropertyChanged("IsActive");
            }
        }
        /// <summary>
        /// These bools raise no notification of their own: Refresh sets them silently, and the
        /// commands notify them after the write-back. After a recognised value, exactly one of each
        /// triple is true.
        /// </summary>
        public bool IsStateA { get; set; }
        public bool IsStateB { get; set; }
        public bool IsStateAB { get; set; }
        public bool IsslFlagAsserted { get; set; }
        public bool IsslFlagDeAsserted { get; set; }
        public bool IsslFlagAllAsserted { get; set; }

        /// <summary>
        /// False when the globally selected reader's model name or model number contains "9500";
        /// true otherwise, including when no reader is selected.
        /// </summary>
        public bool IsValidReader
        {
            get
            {
                return IsSelectedReaderHasAllAdvancedSettings();
            }
        }

        /// <summary>
        /// Also true when fxReader or its Config is null, because only a confirmed count of eight
        /// or fewer antennas gives false.
        /// </summary>
        public bool IsATR
        {
            get
            {
                if (fxReader != null && fxReader.Config != null && fxReader.Config.AvailableAntennas.Length <= 8)
                    return false;
                return true;
            }
        }
        public bool IsATRandHHReader
        {
            get
            {
                if (fxReader != null)
                {
                    if (IsATR == true || fxReader.ReaderType == READERTYPE.HHRFID)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Reads as blank when the antenna is disabled or when reading the control throws.
        /// </summary>
        public string TagPopulationEstimate
        {
            get
            {
                try
                {
                    if (IsEnabled == true)
                    {
                        ushort returnValue = singulationControl.TagPopulation;
                        return returnValue.ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception)
                {
                    return "";
                }
            }
            set
            {
                try
                {
                    ushort tagPopulation = 0;
                    // The TryParse result is ignored, so text that is not a ushort, e.g. "abc" or
                    // "70000", leaves tagPopulation at 0, and 0 is written to the reader.
                    ushort.TryParse(value, out tagPopulation);
                    singulationControl.TagPopulation = tagPopulation;
                    if (fxReader.Config.AvailableAntennas.Length <= 8)
                        fxReader.Config.SetSingulationControl(singulationControl, this.PhysicalID);
                    else
                        foreach (ushort id in fxReader.AntennaXRef.Values)
                        {
                            fxReader.Config.SetSingulationControl(singulationControl, id);
                        }
                    RaisePropertyChanged("TagPopulationEstimate");
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Maps the SESSION enum to the same strings as Sessions; a value outside the four cases
        /// yields an empty string.
        /// </summary>
        public string SelectedSession
        {
            get
            {
                try
                {
                    if (IsEnabled == true)
                    {
                        string returnvalue = string.Empty;
                        switch (singulationControl.Session)
                        {
                            case SESSION.SESSION_0: returnvalue = "SESSION_0"; break;
                            case SESSION.SESSION_1: returnvalue = "SESSION_1"; break;
                            case SESSION.SESSION_2: returnvalue = "SESSION_2"; break;
                            case SESSION.SESSION_3: returnvalue = "SESSION_3"; break;
                        }
                        return returnvalue;
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception)
                {
                    return "";
                }
            }
            set
            {
                try
                {
                    // A null value throws here and is swallowed, so nothing is written. An
                    // unrecognised string keeps the current session but still writes the control
                    // back and raises the notification.
                    switch (value.ToString())
                    {
                        case "SESSION_0": singulationControl.Session = SESSION.SESSION_0; break;
                        case "SESSION_1": singulationControl.Session = SESSION.SESSION_1; break;
                        case "SESSION_2": singulationControl.Session = SESSION.SESSION_2; break;
                        case "SESSION_3": singulationControl.Session = SESSION.SESSION_3; break;
                    }
                    if (fxReader.Config.AvailableAntennas.Length <= 8)
                        fxReader.Config.SetSingulationControl(singulationControl, this.PhysicalID);
                    else
                        foreach (ushort id in fxReader.AntennaXRef.Values)
                        {
                            fxReader.Config.SetSingulationControl(singulationControl, id);
                        }
                    RaisePropertyChanged("SelectedSession");
                }
                catch (Exception)
                {
                }
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                SetProperty(ref _isEnabled, value, "IsEnabled");
            }
        }

        private IReader _fxReader;
        public IReader fxReader
        {
            get
            {
                return _fxReader;
            }
            set
            {
                SetProperty(ref _fxReader, value, "fxReader");
            }
        }
        /// <summary>
        /// ID is treated as one-based here: ID 1 reads FxReaderAntennas[0].
        /// </summary>
        public bool IsAntennaConnected
        {
            get
            {
                return fxReader.FxReaderAntennas[ID - 1].Connected;
            }
        }

        /// <summary>
        /// Exceptions are swallowed, so a failing step, such as an ID missing from AntennaXRef,
        /// leaves every later step undone, including creating the commands and the initial Refresh.
        /// </summary>
        public FxReaderAdvancedAntenna(IReader reader, ushort antennaId, bool isEnabled)
        {
            try
            {
                this.fxReader = reader;
                this.ID = antennaId;
                this.PhysicalID = reader.AntennaXRef[(ushort)antennaId];
                // Assigned to the field so that the initial state raises no IsEnabled
                // notification.
                _isEnabled = isEnabled;
                AssertCommand = new DelegateCommand(AssertAction);
                StateChangeCommand = new DelegateCommand(StateChangeAction);
                Refresh();
            }
            catch (Exception)
            {
            }
        }
        public void Refresh()
        {
            try
            {
                // FirstOrDefault yields 0 when nothing matches, so the control is fetched only if
                // PhysicalID is listed and non-zero; otherwise the current control is kept.
                if (fxReader.Config.AvailableAntennas.FirstOrDefault(x => x == this.PhysicalID) != 0)
                    singulationControl = fxReader.Config.GetSingulationControl(this.PhysicalID);
                // An SL flag or inventory state outside the three handled values leaves the
                // matching bools as they were.
                if (((singulationControl != null) && (singulationControl.Action != null)))
                {
                    switch (singulationControl.Action.SLFlag)
                    {
                        case SL_FLAG.SL_ALL:
                            {
                                IsslFlagAsserted = false;
                                IsslFlagDeAsserted = false;
                                IsslFlagAllAsserted = true;
                                break;
                            }
                        case SL_FLAG.SL_ASSERTED:
                            {
                                IsslFlagAsserted = true;
                                IsslFlagDeAsserted = false;
                                IsslFlagAllAsserted = false;
                                break;
                            }
                        case SL_FLAG.SL_DEASSERTED:
                            {
                                IsslFlagAsserted = false;
                                IsslFlagDeAsserted = true;
                                IsslFlagAllAsserted = false;
                                break;
                            }
                    }
                }
                if (((singulationControl != null) && (singulationControl.Action != null)))
                {
                    switch (singulationControl.Action.InventoryState)
                    {
                        case INVENTORY_STATE.INVENTORY_STATE_A: //A
                            {
                                IsStateA = true;
                                IsStateB = false;
                                IsStateAB = false;
                                break;
                            }
                        case INVENTORY_STATE.INVENTORY_STATE_B: //B
                            {
                                IsStateA = false;
                                IsStateB = true;
                                IsStateAB = false;
                                break;
                            }
                        case INVENTORY_STATE.INVENTORY_STATE_AB: //AB
                            {
                                IsStateA = false;
                                IsStateB = false;
                                IsStateAB = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sets the control's SL flag and the three matching bools, then writes the control with
        /// the same single-antenna or all-antennas rule as the setters. A throw jumps to the empty
        /// catch, so notifications are raised only after a successful write.
        /// </summary>
        private void AssertAction(object param)
        {
            try
            {
                switch (param.ToString())
                {
                    case "SL Asserted":
                        {
                            singulationControl.Action.SLFlag = SL_FLAG.SL_ASSERTED;
                            IsslFlagAsserted = true;
                            IsslFlagDeAsserted = false;
                            IsslFlagAllAsserted = false;
                            break;
                        }
                    case "SL DeAsserted":
                        {
                            singulationControl.Action.SLFlag = SL_FLAG.SL_DEASSERTED;
                            IsslFlagAsserted = false;
                            IsslFlagDeAsserted = true;
                            IsslFlagAllAsserted = false;
                            break;
                        }
                    case "Both":
                        {
                            singulationControl.Action.SLFlag = SL_FLAG.SL_ALL;
                            IsslFlagAsserted = false;
                            IsslFlagDeAsserted = false;
                            IsslFlagAllAsserted = true;
                            break;
                        }
                }
                if (fxReader.Config.AvailableAntennas.Length <= 8)
                    fxReader.Config.SetSingulationControl(singulationControl, this.PhysicalID);
                else
                    foreach (ushort id in fxReader.AntennaXRef.Values)
                    {
                        fxReader.Config.SetSingulationControl(singulationControl, id);
                    }
                RaisePropertyChanged("IsslFlagAsserted");
                RaisePropertyChanged("IsslFlagDeAsserted");
                RaisePropertyChanged("IsslFlagAllAsserted");
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Follows the same pattern as AssertAction, but for the inventory state: the parameter
        /// selects A, B or A-B, the control is written back, and the three state bools are
        /// notified.
        /// </summary>
        private void StateChangeAction(object param)
        {
            try
            {
                switch (param.ToString())
                {
                    case "A":
                        {
                            singulationControl.Action.InventoryState = INVENTORY_STATE.INVENTORY_STATE_A;
                            IsStateA = true;
                            IsStateB = false;
                            IsStateAB = false;
                            break;
                        }
                    case "B":
                        {
                            singulationControl.Action.InventoryState = INVENTORY_STATE.INVENTORY_STATE_B;
                            IsStateA = false;
                            IsStateB = true;
                            IsStateAB = false;
                            break;
                        }
                    case "A-B":
                        {
                            singulationControl.Action.InventoryState = INVENTORY_STATE.INVENTORY_STATE_AB;
                            IsStateA = false;
                            IsStateB = false;
                            IsStateAB = true;
                            break;
                        }
                }
                if (fxReader.Config.AvailableAntennas.Length <= 8)
                    fxReader.Config.SetSingulationControl(singulationControl, this.PhysicalID);
                else
                    foreach (ushort id in fxReader.AntennaXRef.Values)
                    {
                        fxReader.Config.SetSingulationControl(singulationControl, id);
                    }
                RaisePropertyChanged("IsStateA");
                RaisePropertyChanged("IsStateB");
                RaisePropertyChanged("IsStateAB");
            }
            catch (Exception)
            {
            }
        }
        private bool IsSelectedReaderHasAllAdvancedSettings()
        {
            bool returnvalue = true;
            if (Globals.SelectedReader != null)
            {
                if (!string.IsNullOrEmpty(Globals.SelectedReader.modelName) && Globals.SelectedReader.modelName.Contains("9500"))
                    returnvalue = false;
                if (!string.IsNullOrEmpty(Globals.SelectedReader.modelNumber) && Globals.SelectedReader.modelNumber.Contains("9500"))
                    returnvalue = false;
            }
            return returnvalue;
        }

        /// <summary>
        /// Does nothing when more than eight antennas are available. The values pass through the
        /// CableLoss and CableLength setters, so any non-negative value also sets
        /// CableCompensationValueChanged, and are then copied into the reader's arrays at ID - 1.
        /// </summary>
        public void GetCableLossCompensation()
        {
            if (fxReader.Config.AvailableAntennas.Length > 8)
            {
                return;
            }
            try
            {
                // The management call is keyed by ID, not PhysicalID.
                rfid.api.CableLossCompensation cableLossComp = fxReader.ReaderManagement.GetCableLossCompensation((uint)ID);

                CableLoss = cableLossComp.CableLossPer100Feet;
                CableLength = cableLossComp.CableLenghInFeet;

                fxReader.CurrentCableLossValues[ID - 1] = CableLoss;
                fxReader.CurrentCableLengthValues[ID - 1] = CableLength;
            }
            catch (AccessViolationException) { }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns false without calling the reader when more than eight antennas are available. A
        /// null CableLength or CableLoss makes the float cast throw, and that is reported as false.
        /// </summary>
        public bool SetCableLossCompensation()
        {
            if (fxReader.Config.AvailableAntennas.Length > 8)
            {
                return false;
            }

            bool retValue = false;
            try
            {
                CableLossCompensation[] cableLossCompensationArray = new CableLossCompensation[1];
                cableLossCompensationArray[0] = new CableLossCompensation(this.ID, (float)this.CableLength, (float)this.CableLoss);
                fxReader.ReaderManagement.SetCableLossCompensation(cableLossCompensationArray);
                retValue = true;
            }
            catch (Exception)
            {
                retValue = false;
            }
            // Cleared after both success and failure; only the early return above leaves it
            // untouched.
            fxReader.CableCompensationValueChanged = false;
            return retValue;
        }

        /// <summary>
        /// -1 is the "unset" sentinel, and any negative stored value reads back as null.
        /// </summary>
        private float _cableLoss = -1;
        public float? CableLoss
        {
            get
            {
                if (_cableLoss < 0)
                    return null;
                else
                    return _cableLoss;
            }
            set
            {
                // Null or negative input, e.g. -5, stores -1, reads back as null and leaves the
                // change flag alone; 0 or more is kept and marks the reader's cable compensation
                // as changed.
                if ((value != null) && (value >= 0))
                {
                    _cableLoss = (float)value;
                    fxReader.CableCompensationValueChanged = true;
                }
                else
                    _cableLoss = -1;
                RaisePropertyChanged("CableLoss");
            }
        }


        /// <summary>
        /// Follows the same sentinel and setter rules as CableLoss.
        /// </summary>
        private float _cableLength = -1;
        public float? CableLength
        {
            get
            {
                if (_cableLength < 0)
                    return null;
                else
                    return _cableLength;
            }
            set
            {
                if ((value != null) && (value >= 0))
                {
                    _cableLength = (float)value;
                    fxReader.CableCompensationValueChanged = true;
                }
                else
                    _cableLength = -1;
                RaisePropertyChanged("CableLength");
            }
        }
    }
}
