/*
 * Shared view-model base that loads plug-in descriptions, builds the grouped parameter tree the
 * settings screen binds to, and tracks which top-level group is shown. LoadData must run first: it
 * fills the plug-in lists and creates ScannerObj with a loaded PlugIn, which ConfigName,
 * ConfigNotes, LoadPlugInSettings and UpdateParamData all read through. LoadPlugInSettings then
 * turns the plug-in's nested parameter catalog into MainGroups of SubGroup, DetailGroup and
 * DetailGroupLevel2 items, filtering parameters and applying trigger values as it goes.
 * CurrentGroup switches the shown group afterwards, and UpdateParamData reapplies trigger values
 * to the same parameter objects without rebuilding the groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RFIDReaderTool.ConfigSettings.Models;
using System.Collections.ObjectModel;
using System.IO;
using System.ComponentModel;
using NGSynapseCodec;
using System.Collections.Concurrent;
using System.Windows.Ink;
using System.Windows.Media;
using RFIDReaderTool.Common;
    
namespace RFIDReaderTool.ConfigSettings.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public int SelectedPluginFileIndex { get; set; }

        public bool RFIDSettingsOnly { get; set; } = false;
        
        /// <summary>
        /// Plug-in descriptions scanned by LoadData: either the static PlugInFile.PluginFileList or
        /// the result of a fresh discovery.
        /// </summary>
        private List<PlugInFile> plugInsList;

        public delegate void ScannerParameterChanged(int paramID, string dataType, string paramValue);
        /// <summary>
        /// Raised by SetScannerParameterValue with the attribute ID, the data type text and the
        /// value; with no subscribers the call does nothing.
        /// </summary>
        public event ScannerParameterChanged OnScannerParameterChanged;


        public void SetScannerParameterValue(int attribID,string attribValueType, string attribValue)
        {
            if (OnScannerParameterChanged != null)
            {
                OnScannerParameterChanged(attribID, attribValueType, attribValue);
            }
        }

        public ImageSource ScannerImage { get; set; }

        private string currentGroup = "GENERAL";
        /// <summary>
        /// Selects a group by its MainGroupDesc text. LoadPlugInSettings must have run first,
        /// because this reads MainGroups and writes into currentMainGroup.
        /// </summary>
        public string CurrentGroup
        {
            get { return currentGroup; }
            set
            {
                this.currentGroup = value;
                // Reset first so that an unknown name falls back to the first entry. Example: with
                // MainGroups holding NAME NOTES, RFID and MODIFY DATA, "RFID" gives index 1, while
                // a name that matches nothing keeps index 0 and leaves CurrentGroupDesc as it was.
                this.currentGroupIndex = 0;                
                for (int i = 0; i < this.MainGroups.Count; i++)
                {
                    if (this.MainGroups[i].MainGroupDesc == currentGroup)
                    {
                        this.CurrentGroupDesc = this.MainGroups[i].MainGroupDetailDesc;
                        this.CurrentGroupIndex = i;
                        break;
                    }
                }
                // Written to the field, so no event is raised for CurrentSubGroups on its own; the
                // nameless notification at the end covers it.
                currentSubGroups = this.MainGroups[currentGroupIndex].SubGroups;

                // Notify that the currentMainGroup has changed
                this.currentMainGroup[0] = this.MainGroups[currentGroupIndex];

                // Called with no name, so the event carries a null property name, which WPF
                // bindings treat as every property of this object having changed.
                OnPropertyChanged();
            }
        }

        private int currentGroupIndex;
        public int CurrentGroupIndex
        {
            get { return currentGroupIndex; }
            set
            {
                this.currentGroupIndex = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads and writes go straight through to ScannerObj, so LoadData must have created it.
        /// </summary>
        public string ConfigName
        {
            get { return ScannerObj.ConfigName; }
            set
            {
                this.ScannerObj.ConfigName = value;
                OnPropertyChanged();
            }
        }

        public string ConfigNotes
        {
            get { return ScannerObj.Notes; }
            set
            {
                this.ScannerObj.Notes = value;
                OnPropertyChanged();
            }
        }

        public string TitleDesc { get; set; }

        public ObservableCollection<MainGroup> MainGroups { get; set; }

        // Current Selected MainGroup SubGroups
        private ObservableCollection<SubGroup> currentSubGroups;
        public ObservableCollection<SubGroup> CurrentSubGroups
        {
            get { return currentSubGroups; }
            set
            {
                this.currentSubGroups = value;
                OnPropertyChanged();
            }
        }


        private ObservableCollection<MainGroup> currentMainGroup;
        public ObservableCollection<MainGroup> CurrentMainGroup
        {
            get { return currentMainGroup; }
            set
            {
                this.currentMainGroup = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Data Model
        /// </summary>
        public ObservableCollection<PlugInFile> PlugInFileList { get; set; } = new ObservableCollection<PlugInFile>();

        public ObservableCollection<PlugInFile> RFIDPlugInFileList { get; set; } = new ObservableCollection<PlugInFile>();

        public ObservableCollection<PlugInFile> RFIDModeList { get; set; } = new ObservableCollection<PlugInFile>();

        public string SelectedScannerModel { get; set; } = "";

        public Scanner ScannerObj { get; set; }

        public string CurrentGroupDesc { get; set; }


   
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// No caller name is filled in: the parameterless calls in this class raise the event with
        /// a null name.
        /// </summary>
        protected void OnPropertyChanged(string name = null)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public BaseViewModel()
        {
        }

        public void LoadRFIDModes()
        {
            // Cleared before adding, so repeated calls leave exactly these two entries.
            RFIDModeList.Clear();
            RFIDModeList.Add(new PlugInFile { Mode = "RFID with Scanner",PictureFile =  "/Assets/RFD40PPluse.png" });
            RFIDModeList.Add(new PlugInFile { Mode = "RFID without Scanner" ,PictureFile = "/Assets/RFD40S.png" });
        }

        /// <summary>
        /// With no file name, plug-ins are discovered in the PlugIns folder under the current
        /// working directory and the last RFID one is loaded. With a name, the static
        /// PlugInFile.PluginFileList is scanned and the named file is loaded.
        /// </summary>
        public void LoadData(string plugInFileName = null)
        {
            LoadRFIDModes();

            PlugInFileList.Clear();
            RFIDPlugInFileList.Clear();
            plugInsList = PlugInFile.PluginFileList;
            // Fallbacks used when nothing matches: the last RFID plug-in in list order wins, and
            // the entry whose AbsolutePath equals the given name supplies the picture.
            PlugInFile plugInWithInRFID = new PlugInFile();
            PlugInFile currentPlugin = new PlugInFile();
            bool RFIDPlugInFound = false;
            if (string.IsNullOrEmpty(plugInFileName))
            {
                this.plugInsList = PlugInFile.DiscoverPlugIns(Directory.GetCurrentDirectory() + @"\PlugIns", null);
            }

            for (int i = 0; i < plugInsList.Count; i++)
            {
                // Every plug-in is listed, RFID or not; RFID plug-ins also go into
                // RFIDPlugInFileList.
                PlugInFileList.Add(plugInsList[i]);

                if (plugInsList[i].IsRFIDScanner == true)
                {
                    RFIDPlugInFileList.Add(plugInsList[i]);
                    plugInWithInRFID = plugInsList[i];
                    RFIDPlugInFound = true;
                }                
                if (string.IsNullOrEmpty(plugInFileName) == false)
                {
                    if (plugInsList[i].AbsolutePath == plugInFileName)
                    {
                        currentPlugin = plugInsList[i];
                    }
                }
            }
            
            // With no RFID plug-in, ScannerObj is not replaced and keeps whatever value it had,
            // which may be null.
            if(RFIDPlugInFound == false)
            {
                return;
            }

            if (string.IsNullOrEmpty(plugInFileName))
            {
                this.ScannerObj = new Scanner("", "", null);
                this.ScannerObj.PlugIn = new PlugIn();
                this.ScannerObj.PlugIn.Load(plugInWithInRFID.AbsolutePath);
                this.ScannerObj.PlugIn.PictureFile = plugInWithInRFID.PictureFile;
            }
            else
            {
                this.ScannerObj = new Scanner("", "", null);
                this.ScannerObj.PlugIn = new PlugIn();
                // The file loaded is the given path itself, even if no listed plug-in matched it;
                // in that case the picture comes from an empty PlugInFile.
                this.ScannerObj.PlugIn.Load(plugInFileName);
                this.ScannerObj.PlugIn.PictureFile = currentPlugin.PictureFile;
            }
        }
        /// <summary>
        /// Decides whether a parameter is shown and applies any trigger value to it. The skip list
        /// always excludes; the include list shields an ID from the exception list. Example: ID 42
        /// on the exception list but not the include list returns false, and the same ID also on
        /// the include list returns true. IDs are compared as decimal text.
        /// </summary>
        private bool UpdateParamValue(Parameter scCmd, ref ScannerParams scnParams)
        {
            if (scnParams.RsmSkipAttribsList.Contains(scCmd.AttribID.ToString()) == true)
            {
                return false;
            }
            else if (scnParams.RsmAttribIncludesList.Contains(scCmd.AttribID.ToString()) == false)
            {
                if (scnParams.ExceptionList.Contains(scCmd.AttribID.ToString()) == true)
                {
                    return false;
                }
            }


            // Check to see if the parameter value has been set from the Trigger Command
            string paramValue;
            // A trigger value becomes both the current and the default value, and the
            // type-specific view fields follow it: the ENUM current item ID, the RANGE number and
            // text, and the FLAG checkbox, where only "1" means checked.
            if (TriggerParam.GetTriggerParamValue(scCmd, out paramValue) == true)
            {
                scCmd.AttribValue = paramValue;
                scCmd.DefaultAttribValue = scCmd.AttribValue;

                if (scCmd.AttribDataType == "ENUM")
                {
                    scCmd.CurrentItem.Id = scCmd.AttribValue;
                }
                else if (scCmd.AttribDataType == "RANGE")
                {
                    // Int32.Parse throws on text that is not a whole number, so RANGE trigger
                    // values must be integers.
                    scCmd.RangeCurrentValue = Int32.Parse(scCmd.AttribValue);
                    scCmd.RangeDefaultValue = scCmd.RangeCurrentValue;                    
                    scCmd.RangeText = scCmd.RangeCurrentValue.ToString();
                }
                else if (scCmd.AttribDataType == "FLAG")
                {
                    scCmd.CheckBoxValue = scCmd.AttribValue == "1" ? true : false;
                }

            }
            return true;
        }

        /// <summary>
        /// Used by UpdateParamData; unlike UpdateParamValue it does no filtering and leaves default
        /// values alone, setting the value through SetTriggerAttribValue.
        /// </summary>
        private void UpdateTriggerParamValue(Parameter scCmd, Dictionary<int, string> triggerParamSet)
        {
            // Check to see if the parameter value has been set from the Trigger Command
            if (triggerParamSet.ContainsKey(scCmd.AttribID) == true)
            {
                string paramValue = triggerParamSet[scCmd.AttribID];

                scCmd.SetTriggerAttribValue(paramValue);

                if (scCmd.AttribDataType == "ENUM")
                {
                    // An ENUM value that is not a key of the parameter's AttribValuesList still
                    // sets the value text but leaves the current item as it was.
                    if (scCmd.AttribValuesList.ContainsKey(paramValue) == true)
                    {
                        scCmd.SetCurrentItem(scCmd.AttribValuesList[paramValue]);
                    }
                }
                else if (scCmd.AttribDataType == "RANGE")
                {
                    scCmd.RangeCurrentValue = Int32.Parse(paramValue);
                    scCmd.RangeText = scCmd.RangeCurrentValue.ToString();
                }
                else if (scCmd.AttribDataType == "FLAG")
                {
                    scCmd.CheckBoxValue = paramValue == "1" ? true : false;
                }

            }
        }

        /// <summary>
        /// Rebuilds MainGroups from scratch. The catalog nests main groups, then a middle level
        /// whose entries are flattened away, then subgroups, detail groups and second-level detail
        /// groups. Parameters one level below those are merged into the second-level group. The
        /// result runs NAME NOTES, then the plug-in's groups, then MODIFY DATA and LOAD AND PRINT.
        /// </summary>
        public void LoadPlugInSettings(ScannerParams scannerParams, bool onlineFlowMode = false)
        {

            this.MainGroups = new ObservableCollection<MainGroup>();
            // Entry 0 is a placeholder with no SubGroups, so the plug-in groups start at index 1.
            MainGroups.Add(new MainGroup() { MainGroupDesc = "NAME NOTES" });

            foreach (var mainGroup in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups)
            {
                // HIDDEN groups are left out; with RFIDSettingsOnly set, only the RFID key gets
                // through.
                if (mainGroup.Key != "HIDDEN")
                {

                    // Test with RFID Settings Only
                    if (RFIDSettingsOnly == true)
                    {
                        if (mainGroup.Key != "RFID")
                        {
                            continue;
                        }
                    }

                    MainGroup mGrp = new MainGroup
                    {
                        SubGroups = new ObservableCollection<SubGroup>(),
                        MainGroupDesc = mainGroup.Value.Title,
                        MainGroupDetailDesc = mainGroup.Value.Desc
                    };


                    // Subgroups under every entry of this level go into the same MainGroup, so
                    // this level never appears as an item of its own.
                    foreach (var subGroupA in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups)
                    {
                        foreach (var subGroup in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups.Values)
                        {
                            SubGroup sGrp = new SubGroup
                            {
                                ScnParams = new ObservableCollection<Parameter>(),
                                DetailGroups = new ObservableCollection<DetailGroup>(),
                                SubGroupDesc = subGroup.Title,
                                CurrentGroup = subGroup
                            };

                            foreach (var param in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Parameters)
                            {

                                if (UpdateParamValue(param, ref scannerParams) == true)
                                {
                                    sGrp.ScnParams.Add(param);
                                }
                            }

                            foreach (var detailGroup in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups.Values)
                            {


                                // Detail groups reuse the subgroup's Group as CurrentGroup, so
                                // their Visible follows the subgroup rather than their own catalog
                                // entry.
                                DetailGroup dGrp = new DetailGroup()
                                {
                                    ScnParams = new ObservableCollection<Parameter>(),
                                    DetailLevel2Groups = new ObservableCollection<DetailGroupLevel2>(),
                                    SubGroupDesc = detailGroup.Title,
                                    CurrentGroup = subGroup
                                };

                                foreach (var param in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups[detailGroup.Name].Parameters)
                                {
                                    if (UpdateParamValue(param, ref scannerParams) == true)
                                    {
                                        dGrp.ScnParams.Add(param);
                                    }
                                }

                                foreach (var detailGroupLevel2 in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups[detailGroup.Name].Subgroups.Values)
                                {
                                    DetailGroupLevel2 dGrp2 = new DetailGroupLevel2()
                                    {
                                        ScnParams = new ObservableCollection<Parameter>(),
                                        SubGroupDesc = detailGroupLevel2.Title,
                                        CurrentGroup = subGroup
                                    };

                                    // Titles that begin with COL are blanked, so the level shows
                                    // no heading.
                                    if(dGrp2.SubGroupDesc.StartsWith("COL"))
                                    {
                                        dGrp2.SubGroupDesc = "";
                                    }

                                    foreach (var param in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups[detailGroup.Name].Subgroups[detailGroupLevel2.Name].Parameters)
                                    {
                                        if (UpdateParamValue(param, ref scannerParams) == true)
                                        {
                                            dGrp2.ScnParams.Add(param);
                                        }


                                    }

                                    // Parameters one level further down get no group of their own;
                                    // they are appended to this second-level list after its own
                                    // parameters.
                                    foreach (var group in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups[detailGroup.Name].Subgroups[detailGroupLevel2.Name].Subgroups.Values)
                                    {
                                        foreach (var param in group.Parameters)
                                        {
                                            if (UpdateParamValue(param, ref scannerParams) == true)
                                            {
                                                dGrp2.ScnParams.Add(param);
                                            }
                                        }
                                    }


                                    dGrp.DetailLevel2Groups.Add(dGrp2);
                                }

                                sGrp.DetailGroups.Add(dGrp);
                            }

                            mGrp.SubGroups.Add(sGrp);
                        }
                    }

                    MainGroups.Add(mGrp);

                }
            }


            // Uses the stored index, which is 0 unless CurrentGroup or CurrentGroupIndex set it
            // earlier; at 0 this picks NAME NOTES, so CurrentSubGroups is null. CurrentMainGroup
            // gets a fresh one-item collection, which the CurrentGroup setter later overwrites in
            // place.
            CurrentSubGroups = this.MainGroups[this.currentGroupIndex].SubGroups;
            CurrentMainGroup = new ObservableCollection<MainGroup> { this.MainGroups[this.currentGroupIndex] };

            // Added after the current group is picked, so they follow the plug-in groups and do
            // not shift their indexes.
            MainGroups.Add(new MainGroup { MainGroupDesc = "MODIFY DATA" } );
            MainGroups.Add(new MainGroup { MainGroupDesc = "LOAD AND PRINT" });

        }

        /// <summary>
        /// Walks the catalog with the same HIDDEN and RFID-only rules as LoadPlugInSettings but
        /// visits every parameter, including those the filters kept out of the groups. The groups
        /// hold these same Parameter objects, so the changes reach the grouped items without
        /// rebuilding MainGroups.
        /// </summary>
        public void UpdateParamData(Dictionary<int, string> triggerParamSet)
        {
            foreach (var mainGroup in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups)
            {
                if (mainGroup.Key != "HIDDEN")
                {

                    // Test with RFID Settings Only
                    if (RFIDSettingsOnly == true)
                    {
                        if (mainGroup.Key != "RFID")
                        {
                            continue;
                        }
                    }



                    foreach (var subGroupA in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups)
                    {
                        foreach (var subGroup in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups.Values)
                        {

                            for (int i = 0; i < this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Parameters.Count; i++)
                            {
                                UpdateTriggerParamValue(this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Parameters[i], triggerParamSet);
                            }

                            foreach (var detailGroup in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups.Values)
                            {
                                for (int i = 0; i < this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups[detailGroup.Name].Parameters.Count; i++)
                                {
                                    UpdateTriggerParamValue(this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups[detailGroup.Name].Parameters[i], triggerParamSet);
                                }


                                foreach (var detailGroupLevel2 in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups[detailGroup.Name].Subgroups.Values)
                                {
                                    for (int i = 0; i < this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups[detailGroup.Name].Subgroups[detailGroupLevel2.Name].Parameters.Count; i++)
                                    {
                                        UpdateTriggerParamValue(this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups[detailGroup.Name].Subgroups[detailGroupLevel2.Name].Parameters[i], triggerParamSet);
                                    }

                                    foreach (var group in this.ScannerObj.PlugIn.ParamCat.MainGroup.Subgroups[mainGroup.Key].Subgroups[subGroupA.Key].Subgroups[subGroup.Name].Subgroups[detailGroup.Name].Subgroups[detailGroupLevel2.Name].Subgroups.Values)
                                    {
                                        foreach (var param in group.Parameters)
                                        {
                                            UpdateTriggerParamValue(param, triggerParamSet);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
