/*
 * Models one scanner configuration setting for a WPF property grid, keeping one string value, its
 * per-editor views (combo item, checkbox, clamped number) and a changed-from-default marker in
 * step. Each editor setter turns its input into attribValue, asks TriggerParam for dependent
 * parameter values and applies them through the current PropertyGridViewModel, then records the
 * value with SetScannerParameterValue and raises PropertyChanged. Some attribute IDs also change
 * other parameters, found by main group, subgroup and ID: a region choice rebuilds the shared
 * link-profile list and rebinds parameter 1509, and the Bluetooth setting enables or disables
 * parameter 1631.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using RFIDReaderTool.ConfigSettings.ViewModels;

namespace RFIDReaderTool.ConfigSettings.Models
{
    public class Parameter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Keyed by option Id, so a duplicate Id in the options added here makes Dictionary.Add
        /// throw.
        /// </summary>
        public Dictionary<String, ParamOption> AttribValuesList { get; set; } = new Dictionary<string, ParamOption>();
        public List<String> AttribValidationOptions { get; set; } = new List<string>();
        public List<String> AttribChoiceOptions { get; set; } = new List<string>();
        public List<String> AttribInfoOptions { get; set; } = new List<string>();
        public List<ParamOption> ComboValues { get; set; } = new List<ParamOption>();


        // configuration parameter attribute settings
        public string AttribGroup { get; set; } = "";
        public string AttribTitle { get; set; } = "";
        public string AttribDesc { get; set; } = "";
        public string ParamXml { get; set; } = "";
        public string AttribName { get; set; } = "";
        public string AttribDataType { get; set; } = "";
        public string AttribPermission { get; set; } = "";
        public string DefaultAttribValue { get; set; } = "";
        public string MinAttribValue { get; set; } = "";
        public string MaxAttribValue { get; set; } = "";
        public long RangeDefaultValue { get; set; } = 1;
        public int RangeStep { get; set; } = 1;
        /// <summary>
        /// RangeMin and RangeMax bound RangeCurrentValue; with both left at 1, every assigned value
        /// ends up as 1.
        /// </summary>
        public int RangeMin { get; set; } = 1;
        public int RangeMax { get; set; } = 1;
        public bool AttribEnabled { get; set; } = true;
        /// <summary>
        /// The single stored value that every editor writes into; it is compared to
        /// DefaultAttribValue by exact string equality, so "01" counts as changed when the default
        /// is "1".
        /// </summary>
        private string attribValue = "";
        private ParamOption currentItem = new ParamOption();
        private bool checkBoxValue;
        private long rangeCurrentValue;
        /// <summary>
        /// Holds either ScannerParams.ValueChangedFlag or an empty string.
        /// </summary>
        private string changedFromDefault = "";

        private ObservableCollection<ParamOption> linkProfileComboItemSource;
        public Parameter()
        {

        }

        /// <summary>
        /// With no name given, PropertyChangedEventArgs carries null, which WPF treats as all
        /// properties changed, so every binding on this parameter is refreshed.
        /// </summary>
        protected void OnPropertyChanged(string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Writes the backing field directly, so unlike the CurrentItem setter it runs no trigger
        /// lookup, no region or Bluetooth side effects and no SetScannerParameterValue; only the
        /// marker and bindings are updated.
        /// </summary>
        public void SetCurrentItem(ParamOption curItem)
        {
            currentItem = curItem;
            if (currentItem.Id != DefaultAttribValue)
            {
                ChangedFromDefault = ScannerParams.ValueChangedFlag;
            }
            else
            {
                ChangedFromDefault = "";
            }
            OnPropertyChanged();
        }

        /// <summary>
        /// Like SetCurrentItem, this bypasses the AttribValue setter, so applying the value does
        /// not start another round of triggers or scanner writes.
        /// </summary>
        public void SetTriggerAttribValue(string triggerAttribValue)
        {
            attribValue = triggerAttribValue;
            if (attribValue != DefaultAttribValue)
            {
                ChangedFromDefault = ScannerParams.ValueChangedFlag;
            }
            else
            {
                ChangedFromDefault = "";
            }
            OnPropertyChanged();
        }

        /// <summary>
        /// Keeps only the entries of AllLinkProfileComboValues whose region subgroup, taken from
        /// each description, matches that of desc, ignoring case and surrounding spaces. It sorts
        /// them and publishes them, then rebinds parameter 1509 to the new list.
        /// </summary>
        private void UpdateLinkProfileLookup(string region, string desc)
        {

            if (!String.IsNullOrEmpty(desc))
            {
                var grpDesc = ScannerConfigManager.GetRegionSubgroup(desc);
                // A new collection instance is assigned, so the reference check in
                // LinkProfileComboItemSource sees a different object and raises the change for
                // parameter 1509.
                LinkProfileComboValues = new ObservableCollection<ParamOption>();               
                LinkProfileComboValues.Clear();

                List<LinkProfileParamOption> linkProfileSortedList = new List<LinkProfileParamOption>();

                for (int i = 0; i < AllLinkProfileComboValues.Count; i++)
                {
                    string curRegion = ScannerConfigManager.GetRegionSubgroup(AllLinkProfileComboValues[i].Description);
                    if (grpDesc.ToUpper().Trim() == curRegion.ToUpper().Trim())
                    {
                        linkProfileSortedList.Add(new LinkProfileParamOption() { Id = AllLinkProfileComboValues[i].Id, Description = AllLinkProfileComboValues[i].Description});
                    }
                }

                // The order comes from LinkProfileParamOption's own comparison.
                linkProfileSortedList.Sort();
                foreach (var lpItem in linkProfileSortedList)
                {
                      LinkProfileComboValues.Add(new ParamOption() { Id = lpItem.Id, Description = lpItem.Description });
                }

                var grpMain = PropertyGridViewModel.GetCurrentPropertyGridViewModel().MainGroups.Where(z => z.MainGroupDesc == "RFID").FirstOrDefault();
                if(grpMain!=null)
                {
                    var grpSub = grpMain.SubGroups.Where(y => y.SubGroupDesc == "Advanced Configuration").FirstOrDefault();
                    if(grpSub!=null)
                    {
                        var param = grpSub.ScnParams.Where(x => x.AttribID == 1509).FirstOrDefault();
                        // The previous selection is copied before param.CurrentItem is reassigned
                        // below, so it can be reselected if it is still offered.
                        var curItem = new ParamOption() { Id = param.CurrentItem.Id, Description = param.CurrentItem.Description };

                        param.LinkProfileComboItemSource = LinkProfileComboValues;

                        // Falls back to the first profile; assigning CurrentItem runs param's
                        // AttribValue setter, so the value is also sent to the scanner. With an
                        // empty list the old selection stays.
                        if (LinkProfileComboValues.Count > 0)
                        {
                            param.CurrentItem = LinkProfileComboValues[0];
                        }
                        param.AttribValuesList.Clear();
                        for (int i = 0; i < LinkProfileComboValues.Count; i++)
                        {
                            var item = new ParamOption() { Id = LinkProfileComboValues[i].Id, Description = LinkProfileComboValues[i].Description };
                            param.AttribValuesList.Add(LinkProfileComboValues[i].Id, item);
                            // With a previous Id of "5" and new Ids "3", "5", "7", the selection
                            // goes first to "3" above and then back to "5" here; each assignment
                            // passes through the setter.
                            if (LinkProfileComboValues[i].Id == curItem.Id)
                            {
                                param.CurrentItem = LinkProfileComboValues[i];
                            }
                        }

                    }
                }                
            }
        }
        /// <summary>
        /// Raises the all-properties notification after fields were changed directly, as
        /// BluetoothTimeoutEnable does on another parameter.
        /// </summary>
        public void UpdateUI()
        {
            OnPropertyChanged();
        }

        /// <summary>
        /// Looks up parameter 1631 under GENERAL and Bluetooth. Enabling restores its default
        /// through the RangeCurrentValue setter. Disabling stores 0 and clears its marker.
        /// </summary>
        private void BluetoothTimeoutEnable(bool btTimeoutEnable)
        {
            var grpMain = PropertyGridViewModel.GetCurrentPropertyGridViewModel().MainGroups.Where(z => z.MainGroupDesc == "GENERAL").FirstOrDefault();
            if (grpMain != null)
            {
                var grpSub = grpMain.SubGroups.Where(y => y.SubGroupDesc == "Bluetooth").FirstOrDefault();
                if (grpSub != null)
                {
                    var param = grpSub.ScnParams.Where(x => x.AttribID == 1631).FirstOrDefault();

                    if (btTimeoutEnable)
                    {
                        param.AttribEnabled = true;
                        param.RangeCurrentValue = param.RangeDefaultValue;
                        param.UpdateUI();
                    }
                    else
                    {
                        param.AttribEnabled = false;
                        // The setter clamps, so with a RangeMin of 1 the stored value becomes 1,
                        // not 0.
                        param.RangeCurrentValue = 0;
                        // Cleared after the setter runs, because the setter has just set the
                        // marker whenever the value differs from the default.
                        param.ChangedFromDefault = "";
                        param.UpdateUI();
                    }
                }
            }
        }


        public string AttribValueType { get; set; }
        public int AttribID { get; set; }
        public Visibility AttribVisibility { get; set; }
        /// <summary>
        /// TriggerParam is called before attribValue is updated, so it sees the old value on this
        /// instance and the new one as its argument.
        /// </summary>
        public string AttribValue
        {
            get { return attribValue; }
            set
            {
                var newParms = new Dictionary<int, string>();
                if (TriggerParam.GetTriggerParameterSet(this, value, out newParms))
                {
                    PropertyGridViewModel.GetCurrentPropertyGridViewModel().UpdateParamData(newParms);
                }
                attribValue = value;

                if (AttribID == 1583)
                {
                    // When reached through the CurrentItem setter, this is already the newly
                    // selected item, whose description supplies the region.
                    var attribDesc = CurrentItem.Description;
                    UpdateLinkProfileLookup(attribValue, attribDesc);
                }

                if (AttribID == 610) //Bluetooth Enable
                {
                    // Only the exact string "1" enables; any other text, such as "true" or " 1",
                    // disables.
                    if(attribValue.ToUpper().ToString() == "1")
                        {
                        BluetoothTimeoutEnable(true);
                    
                    }
                    else
                    {
                        BluetoothTimeoutEnable(false);
                    }
                }

                if (attribValue != DefaultAttribValue)
                {
                    ChangedFromDefault = ScannerParams.ValueChangedFlag;
                }
                else
                {
                    ChangedFromDefault = "";
                }
                PropertyGridViewModel.GetCurrentPropertyGridViewModel().SetScannerParameterValue(AttribID, AttribValueType, attribValue);
                
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Maps true and false to "1" and "0". Unlike AttribValue, the Bluetooth handling runs
        /// before the trigger lookup, and that lookup sees attribValue already updated.
        /// </summary>
        public bool CheckBoxValue
        {
            get
            {
                return checkBoxValue;
            }
            set
            {
                checkBoxValue = value;
                if (checkBoxValue)
                {
                    attribValue = "1";
                }
                else
                {
                    attribValue = "0";
                }

           



                if (AttribID == 610) //Bluetooth Enable
                {
                    if (attribValue.ToUpper().ToString() == "1")
                    {
                        BluetoothTimeoutEnable(true);
                    }
                    else
                    {
                        BluetoothTimeoutEnable(false);
                    }
                }
                var newParms = new Dictionary<int, string>();
                if (TriggerParam.GetTriggerParameterSet(this, attribValue, out newParms))
                {
                    PropertyGridViewModel.GetCurrentPropertyGridViewModel().UpdateParamData(newParms);
                }
                if (attribValue != DefaultAttribValue)
                {
                    ChangedFromDefault = ScannerParams.ValueChangedFlag;
                }
                else
                {
                    ChangedFromDefault = "";
                }


                PropertyGridViewModel.GetCurrentPropertyGridViewModel().SetScannerParameterValue(AttribID, AttribValueType, attribValue);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Static, so it is shared by every Parameter. UpdateLinkProfileLookup replaces it with a
        /// new instance rather than editing it.
        /// </summary>
        public static ObservableCollection<ParamOption> LinkProfileComboValues { get; set; } = new ObservableCollection<ParamOption>();
        /// <summary>
        /// The full set of link profiles, from which UpdateLinkProfileLookup filters by region.
        /// </summary>
        public static List<ParamOption> AllLinkProfileComboValues { get; set; } = new List<ParamOption>();
        public ParamOption CurrentItem
        {
            get { return currentItem; }
            set
            {
                // A null from the binding leaves the selection and value unchanged.
                if (value != null)
                {
                    currentItem = value;
                    // The selected option's Id becomes the stored value, so the whole AttribValue
                    // setter chain runs on every selection.
                    AttribValue = currentItem.Id.ToString();
                }
            }
        }

        public string RangeText { get; set; }
        public string RangeMeasurement { get; set; }

        /// <summary>
        /// Clamps into RangeMin to RangeMax before anything else uses the value: with RangeMin 10,
        /// RangeMax 100 and an input of 150, both the number and attribValue become 100. RangeStep
        /// is not applied here.
        /// </summary>
        public long RangeCurrentValue
        {
            get { return rangeCurrentValue; }
            set
            {
                rangeCurrentValue = value;
                attribValue = rangeCurrentValue.ToString();
                if (value < RangeMin)
                {
                    rangeCurrentValue = RangeMin;
                    attribValue = RangeMin.ToString();
                }
                else
                if (value > RangeMax)
                {
                    rangeCurrentValue = RangeMax;
                    attribValue = RangeMax.ToString();
                }


                var newParms = new Dictionary<int, string>();
                if (TriggerParam.GetTriggerParameterSet(this, attribValue, out newParms))
                {
                    PropertyGridViewModel.GetCurrentPropertyGridViewModel().UpdateParamData(newParms);
                }



                if (attribValue != DefaultAttribValue)
                {
                    ChangedFromDefault = ScannerParams.ValueChangedFlag;
                }
                else
                {
                    ChangedFromDefault = "";
                }
                PropertyGridViewModel.GetCurrentPropertyGridViewModel().SetScannerParameterValue(AttribID, AttribValueType, attribValue);
                OnPropertyChanged();
            }
        }

        public string ChangedFromDefault
        {
            get
            {
                return changedFromDefault;
            }

            set
            {
                changedFromDefault = value;
                // Notifies only this property, so a marker change alone does not refresh other
                // bindings.
                OnPropertyChanged(nameof(ChangedFromDefault));
            }
        }

        public ObservableCollection<ParamOption> LinkProfileComboItemSource {
            get
            {
                return linkProfileComboItemSource;
            }

            set
            {
                // Comparing references skips the notification when the same collection is assigned
                // again.
                if(linkProfileComboItemSource!=value)
                {
                    linkProfileComboItemSource = value;
                    OnPropertyChanged(nameof(LinkProfileComboItemSource));
                }
            }
        }
    }
}
