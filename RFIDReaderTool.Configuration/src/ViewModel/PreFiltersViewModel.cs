/*
 * Backs a screen that edits up to four tag pre-filters for the reader stored in
 * Globals.SelectedReader. Each of the four numbered slots has an enable flag, lists of enum names
 * that fill the target, memory-bank and action choices, the selected index for each list, a bit
 * offset and a hex match pattern. LoadInit must run first: it stores the reader, reads the
 * reader's current filters into the slots, and allocates the per-slot mask-length array that
 * SetFilters later fills. SetCommand runs IsValid, which depends on the view's IDataErrorInfo
 * bindings calling OnValidate. It then builds one SDK Filter per enabled slot and sends them in a
 * single AddPreFilter call. Any read or write failure is shown in a modal OK-only window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.Configuration.ViewModel
{
    /// <summary>
    /// Also implements IDataErrorInfo so the bound view can ask OnValidate for an error message per
    /// property.
    /// </summary>
    class PreFiltersViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Set only by LoadInit, and set even when the reader is not HHRFID; SetFilters does
        /// nothing while it is still null.
        /// </summary>
        IReader reader = null;
        private bool enableFilter1;
        /// <summary>
        /// When false, OnValidate skips every check for this slot's pattern and offset, and
        /// SetFilters sends no filter for it.
        /// </summary>
        public bool EnableFilter1
        {
            get
            {
                return enableFilter1;
            }
            set
            {
                this.enableFilter1 = value;
                RaisePropertyChanged("EnableFilter1");
            }
        }


        /// <summary>
        /// Filled once in the constructor with the FILTER_TARGET names; a slot's selected index
        /// doubles as the enum value when filters are built.
        /// </summary>
        private List<string> target1 = new List<string>();
        public List<string> Target1
        {
            get
            {
                return target1;
            }
            set
            {
                this.target1 = value;
                RaisePropertyChanged("Target1");
            }
        }

        private List<string> memoryBank1 = new List<string>();
        public List<string> MemoryBank1
        {
            get
            {
                return memoryBank1;
            }
            set
            {
                this.memoryBank1 = value;
                RaisePropertyChanged("MemoryBank1");
            }
        }

        private List<string> action1 = new List<string>();
        public List<string> Action1
        {
            get
            {
                return action1;
            }
            set
            {
                this.action1 = value;
                RaisePropertyChanged("Action1");
            }
        }

        private Int16 offset1;
        public Int16 Offset1
        {
            get
            {
                return offset1;
            }

            set
            {
                this.offset1 = value;
                RaisePropertyChanged("Offset1");
                // Raises the change before validating, so Error reflects this offset's check once
                // the setter returns.
                this.OnValidate("Offset1");
            }
        }

        private string tagPattern1;
        public string TagPattern1
        {
            get
            {
                return tagPattern1;
            }
            set
            {
                this.tagPattern1 = value;
                RaisePropertyChanged("TagPattern1");
                // An empty pattern is an error only while EnableFilter1 is true, because
                // OnValidate checks the enable flag first.
                this.OnValidate("TagPattern1");
            }
        }

        /// <summary>
        /// Treated as an FILTER_TARGET value: LoadInit sets it by casting the enum, and SetFilters
        /// casts it back.
        /// </summary>
        private int selectedTargetIndex1;
        public int SelectedTargetIndex1
        {
            get
            {
                return selectedTargetIndex1;
            }

            set
            {
                this.selectedTargetIndex1 = value;
                RaisePropertyChanged("SelectedTargetIndex1");
            }
        }

        private string selectedTarget1;
        public string SelectedTarget1
        {
            get
            {
                return selectedTarget1;
            }

            set
            {
                this.selectedTarget1 = value;
                RaisePropertyChanged("SelectedTarget1");
            }
        }


        private int selectedActionIndex1;
        public int SelectedActionIndex1
        {
            get
            {
                return selectedActionIndex1;
            }

            set
            {
                this.selectedActionIndex1 = value;
                RaisePropertyChanged("SelectedActionIndex1");
            }
        }

        private string selectedAction1;
        public string SelectedAction1
        {
            get
            {
                return selectedAction1;
            }

            set
            {
                this.selectedAction1 = value;
                RaisePropertyChanged("SelectedAction1");
            }
        }


        private int selectedMemoryBankIndex1;
        public int SelectedMemoryBankIndex1
        {
            get
            {
                return selectedMemoryBankIndex1;
            }

            set
            {
                this.selectedMemoryBankIndex1 = value;
                RaisePropertyChanged("SelectedMemoryBankIndex1");
            }
        }

        private string selectedMemoryBank1;
        public string SelectedMemoryBank1
        {
            get
            {
                return selectedMemoryBank1;
            }

            set
            {
                this.selectedMemoryBank1 = value;
                RaisePropertyChanged("SelectedMemoryBank1");
            }
        }

        /// <summary>
        /// Slot 2 repeats slot 1 field by field. Its mask length goes to index 1 of the reader's
        /// mask-length array.
        /// </summary>
        private bool enableFilter2;
        public bool EnableFilter2
        {
            get
            {
                return enableFilter2;
            }
            set
            {
                this.enableFilter2 = value;
                RaisePropertyChanged("EnableFilter2");
            }
        }

        private List<string> target2 = new List<string>();
        public List<string> Target2
        {
            get
            {
                return target2;
            }
            set
            {
                this.target2 = value;
                RaisePropertyChanged("Target2");
            }
        }

        private List<string> memoryBank2 = new List<string>();
        public List<string> MemoryBank2
        {
            get
            {
                return memoryBank2;
            }
            set
            {
                this.memoryBank2 = value;
                RaisePropertyChanged("MemoryBank2");
            }
        }

        private List<string> action2 = new List<string>();
        public List<string> Action2
        {
            get
            {
                return action2;
            }
            set
            {
                this.action2 = value;
                RaisePropertyChanged("Action2");
            }
        }

        private Int16 offset2;
        public Int16 Offset2
        {
            get
            {
                return offset2;
            }

            set
            {
                this.offset2 = value;
                RaisePropertyChanged("Offset2");
                this.OnValidate("Offset2");
            }
        }

        private string tagPattern2;
        public string TagPattern2
        {
            get
            {
                return tagPattern2;
            }
            set
            {
                this.tagPattern2 = value;
                RaisePropertyChanged("TagPattern2");
                this.OnValidate("TagPattern2");
            }
        }

        private int selectedTargetIndex2;
        public int SelectedTargetIndex2
        {
            get
            {
                return selectedTargetIndex2;
            }

            set
            {
                this.selectedTargetIndex2 = value;
                RaisePropertyChanged("SelectedTargetIndex2");
            }
        }

        private string selectedTarget2;
        public string SelectedTarget2
        {
            get
            {
                return selectedTarget2;
            }

            set
            {
                this.selectedTarget2 = value;
                RaisePropertyChanged("SelectedTarget2");
            }
        }


        private int selectedActionIndex2;
        public int SelectedActionIndex2
        {
            get
            {
                return selectedActionIndex2;
            }

            set
            {
                this.selectedActionIndex2 = value;
                RaisePropertyChanged("SelectedActionIndex2");
            }
        }

        private string selectedAction2;
        public string SelectedAction2
        {
            get
            {
                return selectedAction2;
            }

            set
            {
                this.selectedAction2 = value;
                RaisePropertyChanged("SelectedAction2");
            }
        }


        private int selectedMemoryBankIndex2;
        public int SelectedMemoryBankIndex2
        {
            get
            {
                return selectedMemoryBankIndex2;
            }

            set
            {
                this.selectedMemoryBankIndex2 = value;
                RaisePropertyChanged("SelectedMemoryBankIndex2");
            }
        }

        private string selectedMemoryBank2;
        public string SelectedMemoryBank2
        {
            get
            {
                return selectedMemoryBank2;
            }

            set
            {
                this.selectedMemoryBank2 = value;
                RaisePropertyChanged("SelectedMemoryBank2");
            }
        }

        //Filter 3
        private bool enableFilter3;
        /// <summary>
        /// Slot 3; its mask length is written to index 2 of the reader's mask-length array.
        /// </summary>
        public bool EnableFilter3
        {
            get
            {
                return enableFilter3;
            }
            set
            {
                this.enableFilter3 = value;
                RaisePropertyChanged("EnableFilter3");
            }
        }

        private List<string> target3 = new List<string>();
        public List<string> Target3
        {
            get
            {
                return target3;
            }
            set
            {
                this.target3 = value;
                RaisePropertyChanged("Target3");
            }
        }

        private List<string> memoryBank3 = new List<string>();
        public List<string> MemoryBank3
        {
            get
            {
                return memoryBank3;
            }
            set
            {
                this.memoryBank3 = value;
                RaisePropertyChanged("MemoryBank3");
            }
        }

        private List<string> action3 = new List<string>();
        public List<string> Action3
        {
            get
            {
                return action3;
            }
            set
            {
                this.action3 = value;
                RaisePropertyChanged("Action3");
            }
        }

        private Int16 offset3;
        public Int16 Offset3
        {
            get
            {
                return offset3;
            }

            set
            {
                this.offset3 = value;
                RaisePropertyChanged("Offset3");
                this.OnValidate("Offset3");
            }
        }

        private string tagPattern3;
        public string TagPattern3
        {
            get
            {
                return tagPattern3;
            }
            set
            {
                this.tagPattern3 = value;
                RaisePropertyChanged("TagPattern3");
                this.OnValidate("TagPattern3");
            }
        }

        private int selectedTargetIndex3;
        public int SelectedTargetIndex3
        {
            get
            {
                return selectedTargetIndex3;
            }

            set
            {
                this.selectedTargetIndex3 = value;
                RaisePropertyChanged("SelectedTargetIndex3");
            }
        }

        private string selectedTarget3;
        public string SelectedTarget3
        {
            get
            {
                return selectedTarget3;
            }

            set
            {
                this.selectedTarget3 = value;
                RaisePropertyChanged("SelectedTarget3");
            }
        }


        private int selectedActionIndex3;
        public int SelectedActionIndex3
        {
            get
            {
                return selectedActionIndex3;
            }

            set
            {
                this.selectedActionIndex3 = value;
                RaisePropertyChanged("SelectedActionIndex3");
            }
        }

        private string selectedAction3;
        public string SelectedAction3
        {
            get
            {
                return selectedAction3;
            }

            set
            {
                this.selectedAction3 = value;
                RaisePropertyChanged("SelectedAction3");
            }
        }


        private int selectedMemoryBankIndex3;
        public int SelectedMemoryBankIndex3
        {
            get
            {
                return selectedMemoryBankIndex3;
            }

            set
            {
                this.selectedMemoryBankIndex3 = value;
                RaisePropertyChanged("SelectedMemoryBankIndex3");
            }
        }

        private string selectedMemoryBank3;
        public string SelectedMemoryBank3
        {
            get
            {
                return selectedMemoryBank3;
            }

            set
            {
                this.selectedMemoryBank3 = value;
                RaisePropertyChanged("SelectedMemoryBank3");
            }
        }


        //Filter 4
        private bool enableFilter4;
        /// <summary>
        /// Slot 4, the last slot; LoadInit ignores any reader filters after the fourth, and its
        /// mask length uses index 3.
        /// </summary>
        public bool EnableFilter4
        {
            get
            {
                return enableFilter4;
            }
            set
            {
                this.enableFilter4 = value;
                RaisePropertyChanged("EnableFilter4");
            }
        }

        private List<string> target4 = new List<string>();
        public List<string> Target4
        {
            get
            {
                return target4;
            }
            set
            {
                this.target4 = value;
                RaisePropertyChanged("Target4");
            }
        }

        private List<string> memoryBank4 = new List<string>();
        public List<string> MemoryBank4
        {
            get
            {
                return memoryBank4;
            }
            set
            {
                this.memoryBank4 = value;
                RaisePropertyChanged("MemoryBank4");
            }
        }

        private List<string> action4 = new List<string>();
        public List<string> Action4
        {
            get
            {
                return action4;
            }
            set
            {
                this.action4 = value;
                RaisePropertyChanged("Action4");
            }
        }

        private Int16 offset4;
        public Int16 Offset4
        {
            get
            {
                return offset4;
            }

            set
            {
                this.offset4 = value;
                RaisePropertyChanged("Offset4");
                this.OnValidate("Offset4");
            }
        }

        private string tagPattern4;
        public string TagPattern4
        {
            get
            {
                return tagPattern4;
            }
            set
            {
                this.tagPattern4 = value;
                RaisePropertyChanged("TagPattern4");
                this.OnValidate("TagPattern4");
            }
        }

        private int selectedTargetIndex4;
        public int SelectedTargetIndex4
        {
            get
            {
                return selectedTargetIndex4;
            }

            set
            {
                this.selectedTargetIndex4 = value;
                RaisePropertyChanged("SelectedTargetIndex4");
            }
        }

        private string selectedTarget4;
        public string SelectedTarget4
        {
            get
            {
                return selectedTarget4;
            }

            set
            {
                this.selectedTarget4 = value;
                RaisePropertyChanged("SelectedTarget4");
            }
        }


        private int selectedActionIndex4;
        public int SelectedActionIndex4
        {
            get
            {
                return selectedActionIndex4;
            }

            set
            {
                this.selectedActionIndex4 = value;
                RaisePropertyChanged("SelectedActionIndex4");
            }
        }

        private string selectedAction4;
        public string SelectedAction4
        {
            get
            {
                return selectedAction4;
            }

            set
            {
                this.selectedAction4 = value;
                RaisePropertyChanged("SelectedAction4");
            }
        }


        private int selectedMemoryBankIndex4;
        public int SelectedMemoryBankIndex4
        {
            get
            {
                return selectedMemoryBankIndex4;
            }

            set
            {
                this.selectedMemoryBankIndex4 = value;
                RaisePropertyChanged("SelectedMemoryBankIndex4");
            }
        }

        private string selectedMemoryBank4;
        public string SelectedMemoryBank4
        {
            get
            {
                return selectedMemoryBank4;
            }

            set
            {
                this.selectedMemoryBank4 = value;
                RaisePropertyChanged("SelectedMemoryBank4");
            }
        }

        /// <summary>
        /// Holds the window from the latest ShowMessage call so ButtonOk_Click can close it.
        /// </summary>
        private OkCancelPopUpWindow okCancelPopWindow;

        public ICommand SetCommand
        {
            // Created lazily on first read and reused afterwards; executing it calls SetPreFilter.
            get { return setCommand ?? (setCommand = new DelegateCommand(SetPreFilter)); }
        }
        private ICommand setCommand;

        /// <summary>
        /// Fills all twelve choice lists before ResetDefaultSettings, so every index of 0 points at
        /// the first enum name.
        /// </summary>
        public PreFiltersViewModel()
        {
            Target1 = new List<string>();
            // One entry per FILTER_TARGET (the four sessions, then SL_FLAG), so SetFilters can cast
            // the index to FILTER_TARGET.
            Target1.AddRange(Enum.GetNames(typeof(FILTER_TARGET)));
            // Enum.GetNames orders names by underlying value, so list position equals enum value
            // only if the values run 0, 1, 2 and so on.
            MemoryBank1.AddRange(Enum.GetNames(typeof(FILTER_MASK_BANK)));
            Action1.AddRange(Enum.GetNames(typeof(FILTER_ACTION)));

            Target2.AddRange(Enum.GetNames(typeof(FILTER_TARGET)));
            MemoryBank2.AddRange(Enum.GetNames(typeof(FILTER_MASK_BANK)));
            Action2.AddRange(Enum.GetNames(typeof(FILTER_ACTION)));

            Target3.AddRange(Enum.GetNames(typeof(FILTER_TARGET)));
            MemoryBank3.AddRange(Enum.GetNames(typeof(FILTER_MASK_BANK)));
            Action3.AddRange(Enum.GetNames(typeof(FILTER_ACTION)));

            Target4.AddRange(Enum.GetNames(typeof(FILTER_TARGET)));
            MemoryBank4.AddRange(Enum.GetNames(typeof(FILTER_MASK_BANK)));
            Action4.AddRange(Enum.GetNames(typeof(FILTER_ACTION)));

            // Starts all four slots disabled, with empty patterns and zero offsets.
            ResetDefaultSettings();
        }

        /// <summary>
        /// Each slot is cleared in order. The enable flag goes false before the pattern is emptied,
        /// so the pattern setter's validation doesn't report "TagPattern is mandatory" and Error
        /// ends as null.
        /// </summary>
        private void ResetDefaultSettings()
        {
            try
            {
                SelectedTargetIndex1 = 0;
                SelectedMemoryBankIndex1 = 0;
                SelectedActionIndex1 = 0;
                // Must precede the TagPattern reset below; reversing the two would run OnValidate
                // on an empty pattern while the slot is still enabled.
                EnableFilter1 = false;
                TagPattern1 = string.Empty;
                Offset1 = 0;

                SelectedTargetIndex2 = 0;
                SelectedMemoryBankIndex2 = 0;
                SelectedActionIndex2 = 0;
                EnableFilter2 = false;
                TagPattern2 = string.Empty;
                Offset2 = 0;

                SelectedTargetIndex3 = 0;
                SelectedMemoryBankIndex3 = 0;
                SelectedActionIndex3 = 0;
                EnableFilter3 = false;
                TagPattern3 = string.Empty;
                Offset3 = 0;

                SelectedTargetIndex4 = 0;
                SelectedMemoryBankIndex4 = 0;
                SelectedActionIndex4 = 0;
                EnableFilter4 = false;
                TagPattern4 = string.Empty;
                Offset4 = 0;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads the reader's current pre-filters into the slots. Only HHRFID readers are queried,
        /// but the reader field is stored for any type.
        /// </summary>
        public void LoadInit()
        {
            try
            {
                reader = Globals.SelectedReader;

                // Other reader types keep whatever slot values are already shown and never get a
                // mask-length array here.
                if (reader != null && reader.ReaderType == READERTYPE.HHRFID)
                {
                    // A fresh four-byte array, one entry per slot, replaces any earlier one.
                    // SetFilters writes into it, so LoadInit must run before a set.
                    reader.PrefliterMaskLength = new byte[4];
                   // The "as" cast yields null if the returned object is not a List<Filter>, and
                   // that case is handled like an empty result.
                   List<Filter> result =  reader.GetPreFilter() as List<Filter>;
                    if(result!=null && result.Count >0)
                    {
                        // Clears all slots first, so a slot with no matching filter in the result
                        // stays disabled.
                        ResetDefaultSettings();
                        for(int i=0;i < result.Count;i++)
                        {
                            // List position i fills slot i+1. Entries past the fourth match no
                            // case and are skipped.
                            switch (i+1)
                            {
                                case 1:
                                    // Turns the action back into a list index; this assumes the
                                    // enum values match positions in the FILTER_ACTION name list.
                                    SelectedActionIndex1 = (int)result[i].Action;
                                    EnableFilter1 = true;
                                    SelectedMemoryBankIndex1 = (int)result[i].MaskBank;
                                    // The start position is cast to short and may wrap if it
                                    // exceeds Int16.MaxValue.
                                    Offset1 =(short)result[i].MaskStartPos;
                                    // Enabling the slot before this line means the pattern is
                                    // validated as a live filter. For example, bytes {0x30, 0x08}
                                    // become "3008".
                                    TagPattern1 =ByteArrayToHexString(result[i].MatchPattern);
                                    // For targets the list is the FILTER_TARGET names, so a
                                    // Target value maps to the entry at that same position.
                                    SelectedTargetIndex1 = (int)result[i].Target;
                                    break;
                                case 2:
                                    SelectedActionIndex2 = (int)result[i].Action;
                                    EnableFilter2 = true;
                                    SelectedMemoryBankIndex2 = (int)result[i].MaskBank;
                                    Offset2 = (short)result[i].MaskStartPos;
                                    TagPattern2 = ByteArrayToHexString(result[i].MatchPattern);
                                    SelectedTargetIndex2 = (int)result[i].Target;
                                    break;
                                case 3:
                                    SelectedActionIndex3 = (int)result[i].Action;
                                    EnableFilter3 = true;
                                    SelectedMemoryBankIndex3 = (int)result[i].MaskBank;
                                    Offset3 = (short)result[i].MaskStartPos;
                                    TagPattern3 = ByteArrayToHexString(result[i].MatchPattern);
                                    SelectedTargetIndex3 = (int)result[i].Target;
                                    break;
                                case 4:
                                    SelectedActionIndex4 = (int)result[i].Action;
                                    EnableFilter4 = true;
                                    SelectedMemoryBankIndex4 = (int)result[i].MaskBank;
                                    Offset4 = (short)result[i].MaskStartPos;
                                    TagPattern4 = ByteArrayToHexString(result[i].MatchPattern);
                                    SelectedTargetIndex4 = (int)result[i].Target;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // No filters on the reader, or an unusable result, leaves all four slots
                        // disabled.
                        ResetDefaultSettings();
                    }
                    
                }
            }
            catch
            {
                // Any exception from reading the filters lands here, and the slots keep whatever
                // values were set before the failure.
                ShowMessage("Failed to get pre-filter! ");
            }

        }

        /// <summary>
        /// Builds the modal window as a single-button notice by locating its parts by name in the
        /// logical tree. If a named control is absent, Find returns null and the next member access
        /// throws.
        /// </summary>
        public void ShowMessage(string message)
        {
            okCancelPopWindow = new OkCancelPopUpWindow();
            int popUpWindowheight = 200;
            List<Button> buttonCollection = new List<Button>();
            // Collects every Button at any depth under the window, not only direct children.
            GetLogicalChildCollection(okCancelPopWindow, buttonCollection);
            // Hides Cancel so OK is the only way to dismiss the window besides closing it.
            buttonCollection.Find(x => x.Name == "btnCancel").Visibility = Visibility.Collapsed;
            Button btnOk = buttonCollection.Find(x => x.Name == "btnOk");
            btnOk.Margin = new Thickness(0, 0, 20, 0);
            // Each call creates a new window, so the handler is attached only once per window.
            btnOk.Click += ButtonOk_Click;

            List<TextBlock> textBlockCollection = new List<TextBlock>();
            GetLogicalChildCollection(okCancelPopWindow, textBlockCollection);

            // The text block name is matched exactly as spelled here, so it must stay in step with
            // the window's markup.
            TextBlock textBlockTitleLine1 = textBlockCollection.Find(x => x.Name == "textBlockConfirmationTitileLine1");
            textBlockTitleLine1.Text = message;

            okCancelPopWindow.Height = popUpWindowheight;
            okCancelPopWindow.Width = 400;
            okCancelPopWindow.MaxHeight = popUpWindowheight;
            okCancelPopWindow.MaxWidth = 450;

            okCancelPopWindow.Title = "Pre-Filter Configuration";
            // Centers the popup over the main window and keeps it in front of the owner while
            // open.
            okCancelPopWindow.Owner = Application.Current.MainWindow;
            okCancelPopWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Blocks the caller until the window closes, so LoadInit and SetFilters don't return
            // until the user dismisses the message.
            okCancelPopWindow.ShowDialog();
        }

        /// <summary>
        /// Closes whichever window okCancelPopWindow currently refers to.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            okCancelPopWindow.Close();
        }

        /// <summary>
        /// Walks the logical tree depth-first and adds every T it finds, at any depth, to the list.
        /// Children that are not DependencyObjects, such as plain strings, are skipped along with
        /// anything below them.
        /// </summary>
        private void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is DependencyObject)
                {
                    DependencyObject depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }

                    // Recurses whether or not the child matched, so T elements nested inside
                    // another T are also collected.
                    GetLogicalChildCollection(depChild, logicalCollection);

                }
            }
        }
        /// <summary>
        /// Turns bytes into uppercase hex with no separators. For example, {0x0A, 0xFF} becomes
        /// "0A-FF" and then "0AFF". Null gives an empty string.
        /// </summary>
        public static string ByteArrayToHexString(byte[] data)
        {
            if (data == null)
            { return string.Empty; }
            else
            {
                return BitConverter.ToString(data).Replace("-", "").ToUpper();
            }
        }
        #region Validation Logic

        /// <summary>
        /// Holds null when the last validated property passed and "Error" when it failed. Change
        /// notice is raised only when the value actually changes.
        /// </summary>
        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                if (this._error != value)
                {
                    this._error = value;
                    this.RaisePropertyChanged("Error");
                }
            }
        }
        private string _error;
        /// <summary>
        /// WPF's IDataErrorInfo lookup for a bound property. It returns the message and, as a side
        /// effect, resets Error through OnValidate.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return OnValidate(columnName);
            }
        }

        /// <summary>
        /// The only properties IsValid checks: the pattern and offset of each slot. Enable flags
        /// and list indexes aren't validated.
        /// </summary>
        string[] ValidateProperties = new string[] { "TagPattern1", "Offset1", "TagPattern2", "Offset2", "TagPattern3", "Offset3", "TagPattern4", "Offset4" };
        /// <summary>
        /// Returns false at the first property whose re-validation leaves Error set. Checks of
        /// disabled slots always pass.
        /// </summary>
        public bool IsValid()
        {
            foreach (string property in ValidateProperties)
            {
                // The change notice makes WPF bindings re-read the indexer, which runs OnValidate
                // and updates Error. Without a binding on the property, Error isn't refreshed by
                // this step.
                RaisePropertyChanged(property);
                // Error holds the result of whichever validation ran most recently, so a stale
                // failure from another property can also stop the loop here.
                if (Error != null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the message for one property name, or an empty string, and sets Error to match.
        /// Names not in the checked set, and slots whose enable flag is false, always give an empty
        /// string and clear Error.
        /// </summary>
        private string OnValidate(string columnName)
        {
            // Starts empty, so any property that isn't checked counts as valid.
            string error = string.Empty;

            if (this.EnableFilter1)
            {
                // Pattern checks run in order and only the first failure is reported. For example,
                // "ABC" passes the hex test but has three digits, so it fails as odd.
                if (columnName == "TagPattern1")
                {
                    // Checked before the hex test, so null never reaches the regex.
                    if (string.IsNullOrEmpty(TagPattern1))
                    {
                        error = "TagPattern is mandatory";
                    }
                    else if (!OnlyHexInString(TagPattern1))
                    {
                        error = "Should enter Hex only!!!";
                    }
                    else if (TagPattern1.Trim().Length % 2 != 0)
                    {
                        // An even count is needed because HexStringToByteArray reads two digits
                        // per byte and would throw on a trailing single digit.
                        error = "Should enter an even number of Hex digits!!!";
                    }
                }

                // Offset is an Int16, so negative values are possible and rejected here; there is
                // no upper bound check.
                if (columnName == "Offset1")
                {
                    if (Offset1 < 0)
                    {
                        error = "Invalid offset value!!!";
                    }
                }
            }

            // Same checks for slot 2; only one of the four blocks can match a given property name.
            if (this.EnableFilter2)
            {
                if (columnName == "TagPattern2")
                {
                    if (string.IsNullOrEmpty(TagPattern2))
                    {
                        error = "TagPattern is mandatory";
                    }
                    else if (!OnlyHexInString(TagPattern2))
                    {
                        error = "Should enter Hex only!!!";
                    }
                    else if (TagPattern2.Trim().Length % 2 != 0)
                    {
                        error = "Should enter an even number of Hex digits!!!";
                    }
                }

                if (columnName == "Offset2")
                {
                    if (Offset2 < 0)
                    {
                        error = "Invalid offset value!!!";
                    }
                }
            }


            // Same checks for slot 3, gated on its own enable flag.
            if (this.EnableFilter3)
            {
                if (columnName == "TagPattern3")
                {
                    if (string.IsNullOrEmpty(TagPattern3))
                    {
                        error = "TagPattern is mandatory";
                    }
                    else if (!OnlyHexInString(TagPattern3))
                    {
                        error = "Should enter Hex only!!!";
                    }
                    else if (TagPattern3.Trim().Length % 2 != 0)
                    {
                        error = "Should enter an even number of Hex digits!!!";
                    }
                }

                if (columnName == "Offset3")
                {
                    if (Offset3 < 0)
                    {
                        error = "Invalid offset value!!!";
                    }
                }
            }

            // Same checks for slot 4, gated on its own enable flag.
            if (this.EnableFilter4)
            {
                if (columnName == "TagPattern4")
                {
                    if (string.IsNullOrEmpty(TagPattern4))
                    {
                        error = "TagPattern is mandatory";
                    }
                    else if (!OnlyHexInString(TagPattern4))
                    {
                        error = "Should enter Hex only!!!";
                    }
                    else if (TagPattern4.Trim().Length % 2 != 0)
                    {
                        error = "Should enter an even number of Hex digits!!!";
                    }
                }

                if (columnName == "Offset4")
                {
                    if (Offset4 < 0)
                    {
                        error = "Invalid offset value!!!";
                    }
                }
            }

            // Reduces any message to the flag value "Error", which is all IsValid tests.
            if (error == null || error == "")
                Error = null;
            else
                Error = "Error";

            // Returns the detailed message so the view can show it next to the field.
            return error;
        }
        #endregion

        /// <summary>
        /// Handler behind SetCommand; the parameter is ignored. Nothing is sent unless every
        /// pattern and offset passes validation.
        /// </summary>
        public void SetPreFilter(Object commandParameter = null)
        {
            if (IsValid())
            {
                SetFilters();
            }
        }

        /// <summary>
        /// Builds a list from the enabled slots only, in slot order, and records each slot's mask
        /// length at that slot's position. The list is compacted but the array is not: with slots 1
        /// and 3 enabled, two filters are sent and the lengths are [n1, 0, n3, 0].
        /// </summary>
        private void SetFilters()
        {
            try
            {
                // Returns without any message when LoadInit has not run or no reader was selected.
                if (reader == null)
                {
                    return;
                }

                    // Stays empty when no slot is enabled, and the empty list is still sent so the
                    // reader gets no filters.
                    List<Filter> filters = new List<Filter>();

                if (this.EnableFilter1)
                {
                    // Each selected index is cast straight to its enum, so list positions must
                    // line up with enum values. The pattern is trimmed before it is turned into
                    // bytes.
                    Filter filter = new Filter
                    {
                        Action = (FILTER_ACTION)(SelectedActionIndex1),
                        MaskBank = (FILTER_MASK_BANK)(SelectedMemoryBankIndex1),
                        Target = (FILTER_TARGET)(SelectedTargetIndex1),
                        MaskStartPos = Offset1,
                        MatchPattern = HexStringToByteArray(TagPattern1.Trim())
                    };
                    // Writes into the array from LoadInit; the byte cast keeps only the low 8 bits
                    // of MatchLength.
                    reader.PrefliterMaskLength[0] = (byte)(filter.MatchLength);
                    filters.Add(filter);
                }
                else
                {
                    // A disabled slot still gets an explicit zero, so a length from an earlier set
                    // doesn't carry over.
                    reader.PrefliterMaskLength[0] = 0;
                }

                // Slot 2 follows the same pattern, writing index 1.
                if (this.EnableFilter2)
                {
                    Filter filter = new Filter
                    {
                        Action = (FILTER_ACTION)(SelectedActionIndex2),
                        MaskBank = (FILTER_MASK_BANK)(SelectedMemoryBankIndex2),
                        Target = (FILTER_TARGET)(SelectedTargetIndex2),
                        MaskStartPos = Offset2,
                        MatchPattern = HexStringToByteArray(TagPattern2.Trim())
                    };
                    reader.PrefliterMaskLength[1] = (byte)(filter.MatchLength);
                    filters.Add(filter);
                }
                else
                {
                    reader.PrefliterMaskLength[1] = 0;
                }

                if (this.EnableFilter3)
                {
                    Filter filter = new Filter
                    {
                        Action = (FILTER_ACTION)(SelectedActionIndex3),
                        MaskBank = (FILTER_MASK_BANK)(SelectedMemoryBankIndex3),
                        Target = (FILTER_TARGET)(SelectedTargetIndex3),
                        MaskStartPos = Offset3,
                        MatchPattern = HexStringToByteArray(TagPattern3.Trim())
                    };
                    reader.PrefliterMaskLength[2] = (byte)(filter.MatchLength);
                    filters.Add(filter);
                } else
                {
                    reader.PrefliterMaskLength[2] = 0;
                }

                if (this.EnableFilter4)
                {
                    Filter filter = new Filter
                    {
                        Action = (FILTER_ACTION)(SelectedActionIndex4),
                        MaskBank = (FILTER_MASK_BANK)(SelectedMemoryBankIndex4),
                        Target = (FILTER_TARGET)(SelectedTargetIndex4),
                        MaskStartPos = Offset4,
                        MatchPattern = HexStringToByteArray(TagPattern4.Trim())
                    };
                    reader.PrefliterMaskLength[3] = (byte)(filter.MatchLength);
                    filters.Add(filter);
                }
                else
                {
                    // After this step all four mask-length entries hold current values.
                    reader.PrefliterMaskLength[3] = 0;
                }
                // Any exception from building or sending the filters is reported through a modal
                // message.
                reader.AddPreFilter(filters);
            }
            catch (Exception)
            {
                ShowMessage("Failed to set pre-filter! ");
            }
        }
        /// <summary>
        /// True only for one or more hex digits and nothing else. For example, "0aF3" matches,
        /// while "", "0x12" and "AB CD" don't. An optional trailing newline is accepted by \Z.
        /// </summary>
        public bool OnlyHexInString(string test)
        {
            // A null argument makes Regex.IsMatch throw, which OnValidate avoids by testing for
            // null or empty first.
            return System.Text.RegularExpressions.Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z");
        }
        /// <summary>
        /// Parses pairs of hex digits into bytes. For example, "0AFF" gives {0x0A, 0xFF}. Null or
        /// empty gives an empty array.
        /// </summary>
        public static byte[] HexStringToByteArray(String s)
        {
            if(string.IsNullOrEmpty(s))
            {
                return new byte[0];
            }
            // Length must be even: with an odd length the last Substring(i, 2) goes past the end
            // and throws.
            int len = (s.Length);
            // Integer division gives one byte per two characters.
            var data = new byte[len / 2];
            for (int i = 0; i < len; i += 2)
            {
                // Convert.ToByte with base 16 accepts upper or lower case, and throws
                // FormatException on a non-hex pair.
                data[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            }
            return data;
        }
    }

    /// <summary>
    /// Plain holder for one slot's settings, with action, memory bank and target kept as integers
    /// rather than enum values.
    /// </summary>
    public class FilterData
    {
        public int Action
        {
            get;
            set;
        }

        public bool IsEnable
        {
            get;
            set;
        }

        public int MemoryBank
        {
            get;
            set;
        }

        /// <summary>
        /// Signed 16-bit, matching the Offset properties of the view model.
        /// </summary>
        public Int16 OffSet
        {
            get;
            set;
        }

        public string TagPattern
        {
            get;
            set;
        }

        public int Target
        {
            get;
            set;
        }
    }

}
