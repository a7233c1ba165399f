/*
 * Lets the user choose how scanned data is framed: with a prefix, up to two suffixes, or a Tab or
 * Enter key, stored in an offline configuration held by ScannerPropertyGrid. All reads and writes
 * go through GetAttrib and SetAttrib, keyed by numeric attribute ids. 235 holds the layout, 99/105
 * the prefix category and key code, 98/104 suffix 1, and 100/106 suffix 2.
 * UpdateDataFormattingUICtrls pulls those values into the checkboxes, option buttons and combo
 * boxes, while the click and selection handlers write each change straight back. Each key-code
 * combo lists the Description of the entries in a matching list field, so its SelectedIndex
 * doubles as an index into that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using DataFormattingLib;
using RFIDReaderTool.Controls;

namespace RFIDReaderTool.ConfigSettings.SDFView
{
    /// <summary>
    /// Interaction logic for SDFConfigOfflineUserControl.xaml
    /// </summary>
    public partial class SDFConfigOfflineUserControl : UserControl
    {
        #region --- Variables ---

        /// <summary>
        /// Lookup source for key codes, key-code group names and layout codes; every list and combo
        /// in this control is built from its dictionaries.
        /// </summary>
        DataFormatting sdf = new DataFormatting();

        /// <summary>
        /// Static, so all instances of this control share one value. Each constructor and Loaded
        /// event resets it to NONE, and each layout read or layout click overwrites it.
        /// </summary>
        public static DataFormatting.PrefixSuffixSetting sdfLayout;

        /// <summary>
        /// Layouts the reports compare sdfLayout with; fixed length is the layout without prefix or
        /// suffix.
        /// </summary>
        public static class SDFLayout
        {
            /// <summary>
            /// A const of the same enum, so it can be compared directly with sdfLayout.
            /// </summary>
            public const DataFormatting.PrefixSuffixSetting FixedLength = DataFormatting.PrefixSuffixSetting.NONE;
        }

        /// <summary>
        /// Key codes backing cboPrefix, in the same order as its items. cboPrefix_SelectionChanged
        /// indexes this list with the combo's SelectedIndex, so the list and the combo items must
        /// always be rebuilt together.
        /// </summary>
        private List<ADFKeyCode> prefixCodeLst = new List<ADFKeyCode>();
        /// <summary>
        /// Same pairing as prefixCodeLst, here for cboSuffix1 and cboSuffix1_SelectionChanged.
        /// </summary>
        private List<ADFKeyCode> suffix1CodeLst = new List<ADFKeyCode>();
        /// <summary>
        /// Same pairing as prefixCodeLst, here for cboSuffix2 and cboSuffix2_SelectionChanged.
        /// </summary>
        private List<ADFKeyCode> suffix2CodeLst = new List<ADFKeyCode>();

        public bool OnlineFlowMode = true;

        #endregion

        #region --- Constructors ---

        /// <summary>
        /// Fills and disables the combos as soon as the control is built, before any configuration
        /// has been read.
        /// </summary>
        public SDFConfigOfflineUserControl()
        {
            InitializeComponent();
            InitDataFormattingUICtrls();
            sdfLayout = DataFormatting.PrefixSuffixSetting.NONE;
        }

        #endregion

        #region --- Event Handlers ---

        /// <summary>
        /// WPF can raise Loaded more than once, for example when the control is put back into the
        /// visual tree. Each time, the combos are rebuilt and disabled and the shared layout is
        /// reset to NONE, discarding what an earlier update showed.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitDataFormattingUICtrls();
            sdfLayout = DataFormatting.PrefixSuffixSetting.NONE;
        }

        #endregion

        #region --- User Functions ---

        /// <summary>
        /// Single entry point for resetting the formatting controls; it runs only
        /// InitPrefixSuffixSettings.
        /// </summary>
        public void InitDataFormattingUICtrls()
        {
            InitPrefixSuffixSettings();
        }

        /// <summary>
        /// Puts the prefix and suffix controls into a neutral state: the three key-code combos list
        /// group 0x2b, the three type combos list every group name with the first selected, no key
        /// code is selected, and all six combos are disabled. The UpdateDataFormatting*Value
        /// methods later re-enable them and select device values.
        /// </summary>
        public void InitPrefixSuffixSettings()
        {
            #region Get and add the prefix key code to UI items

            // The list is built first and the combo items are added from it in the same order, so
            // item i describes prefixCodeLst[i].
            prefixCodeLst = (from x in sdf.KeyCodeDictionary.Values where x.GroupID == 0x2b select x).ToList();

            cboPrefix.Items.Clear();
            foreach (ADFKeyCode item in prefixCodeLst)
            {
                cboPrefix.Items.Add(item.Description);
            }
            #endregion

            #region Get and add the suffix key code to UI items

            suffix1CodeLst = (from x in sdf.KeyCodeDictionary.Values where x.GroupID == 0x2b select x).ToList();

            cboSuffix1.Items.Clear();
            foreach (ADFKeyCode item in suffix1CodeLst)
            {
                cboSuffix1.Items.Add(item.Description);
            }
            #endregion

            #region Get and add the suffix key code to UI items

            suffix2CodeLst = (from x in sdf.KeyCodeDictionary.Values where x.GroupID == 0x2b select x).ToList();

            cboSuffix2.Items.Clear();
            foreach (ADFKeyCode item in suffix2CodeLst)
            {
                cboSuffix2.Items.Add(item.Description);
            }
            #endregion

            #region Add the key code group & set selected index to 0

            // Clearing empties each type combo and drops its selection, so setting index 0 below
            // is always a change of selection.
            cboPrefixType.Items.Clear();
            cboSuffix1Type.Items.Clear();
            cboSuffix2Type.Items.Clear();

            // Every group name goes into all three type combos in the same enumeration order, so a
            // given name sits at the same index in each.
            foreach (string val in sdf.KeyCodeGroup.Values)
            {
                cboPrefixType.Items.Add(val);
                cboSuffix1Type.Items.Add(val);
                cboSuffix2Type.Items.Add(val);
            }

            cboPrefixType.SelectedIndex = 0;
            cboSuffix1Type.SelectedIndex = 0;
            cboSuffix2Type.SelectedIndex = 0;
            #endregion

            #region Initialize prefix and suffix(es) items

            // An index of -1 leaves no key code chosen. The key-code SelectionChanged handlers
            // ignore a negative index, so nothing is written to the configuration from here.
            cboPrefix.SelectedIndex = -1;
            cboSuffix1.SelectedIndex = -1;
            cboSuffix2.SelectedIndex = -1;
            #endregion

            #region Disable prefix and suffix(es) selection UI comboboxes

            // Disabling comes last, so the combos end up disabled whatever the selection steps
            // above enabled; a layout option or an update enables them again.
            cboPrefix.IsEnabled = false;
            cboSuffix1.IsEnabled = false;
            cboSuffix2.IsEnabled = false;

            cboPrefixType.IsEnabled = false;
            cboSuffix1Type.IsEnabled = false;
            cboSuffix2Type.IsEnabled = false;
            #endregion
        }

        /// <summary>
        /// Reloads all formatting controls from the configuration. The layout is read first, and
        /// only when that succeeds are the combos reset and the prefix, suffix 1 and suffix 2
        /// values loaded. These three calls all run whatever the layout is, their results are
        /// ignored, and each one that fails shows its own error message.
        /// </summary>
        public void UpdateDataFormattingUICtrls()
        {
            if (UpdateDataFormattingLayoutValue())
            {
                InitPrefixSuffixSettings();
                UpdateDataFormattingPrefixValue();
                UpdateDataFormattingSuffix1Value();
                UpdateDataFormattingSuffix2Value();
            }
        }

        /// <summary>
        /// Converts the enum to the code string the DataFormatting library uses and stores it under
        /// attribute 235 with type "B".
        /// </summary>
        private void SetSDFLayout(DataFormatting.PrefixSuffixSetting prefixSuffixSetting)
        {
            string strDataFormatActionCode = sdf.GetDataFormattingValueCode(prefixSuffixSetting);

            // int.Parse("235") yields 235, the same id UpdateDataFormattingLayoutValue reads the
            // layout from.
            SetAttrib(int.Parse("235"), "B", strDataFormatActionCode);
        }

        /// <summary>
        /// Reads attribute 235, maps it to a layout and shows it. All options and checkboxes are
        /// first cleared, chkSDF is checked and the panel shown, and then the case found overrides
        /// that. Returns false, after showing a message, if any attribute read fails.
        /// </summary>
        public bool UpdateDataFormattingLayoutValue()
        {
            string dataFormatActionValue = "";

            #region USB HID Change
            if (GetAttrib(int.Parse("235"), out dataFormatActionValue))
            #endregion
            {
                DataFormatting.PrefixSuffixSetting prefixSuffixSetting = sdf.GetDataFormattingValue(dataFormatActionValue);
                optSdfPrefix.IsChecked = false;
                optSdfSuffix1.IsChecked = false;
                optSdfSuffix2.IsChecked = false;
                optSdfPrefixSuffix1.IsChecked = false;
                optSdfPrefixSuffix2.IsChecked = false;
                optSdfSuffix1Suffix2.IsChecked = false;
                optSdfPrefixSuffix1Suffix2.IsChecked = false;

                chkSDFNone.IsChecked = false;
                chkSDFTab.IsChecked = false;
                chkSDFEnter.IsChecked = false;
                chkSDF.IsChecked = true;
                SDFPanel.Visibility = Visibility.Visible;

                // Assigned before the suffix reads below, so sdfLayout holds the read layout even
                // when one of those reads fails and false is returned.
                sdfLayout = prefixSuffixSetting;

                string suffix1Cat = "";

                #region USB HID Change
                // Both suffix 1 attributes must be readable. A failure here returns false after
                // the controls above were already reset.
                if (!GetAttrib(int.Parse("98"), out suffix1Cat))
                #endregion
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error getting suffix1 configuration");
                    return false;
                }

                string suffix1Val = "";
                #region USB HID Change
                if (!GetAttrib(int.Parse("104"), out suffix1Val))
                #endregion
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error getting suffix1 configuration");
                    return false;
                }

                // Trim and ToUpper make the test ignore case and surrounding spaces: a stored "
                // 0x0d" becomes "0X0D" and matches. Only the key code in 104 is tested, not the
                // category in 98. A match is shown through the Enter or Tab checkbox with the
                // panel hidden, instead of through an option.
                if (prefixSuffixSetting == DataFormatting.PrefixSuffixSetting.SUFFIX1 && suffix1Val.Trim().ToUpper() == "0X0D")
                {
                    chkSDFEnter.IsChecked = true;
                    SDFPanel.Visibility = Visibility.Collapsed;
                }
                else if (prefixSuffixSetting == DataFormatting.PrefixSuffixSetting.SUFFIX1 && suffix1Val.Trim().ToUpper() == "0X09")
                {
                    chkSDFTab.IsChecked = true;
                    SDFPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    switch (prefixSuffixSetting)
                    {
                        // NONE undoes the chkSDF check and the panel shown above.
                        case DataFormatting.PrefixSuffixSetting.NONE:
                            chkSDFNone.IsChecked = true;
                            chkSDFEnter.IsChecked = false;
                            chkSDFTab.IsChecked = false;
                            chkSDF.IsChecked = false;
                            SDFPanel.Visibility = Visibility.Collapsed;
                            break;
                        case DataFormatting.PrefixSuffixSetting.PREFIX_ONLY:
                            optSdfPrefix.IsChecked = true;
                            break;
                        case DataFormatting.PrefixSuffixSetting.SUFFIX1:
                            optSdfSuffix1.IsChecked = true;
                            break;
                        case DataFormatting.PrefixSuffixSetting.SUFFIX2:
                            optSdfSuffix2.IsChecked = true;
                            break;
                        case DataFormatting.PrefixSuffixSetting.PREFIX_SUFFIX1:
                            optSdfPrefixSuffix1.IsChecked = true;
                            break;
                        case DataFormatting.PrefixSuffixSetting.PREFIX_SUFFIX2:
                            optSdfPrefixSuffix2.IsChecked = true;
                            break;
                        case DataFormatting.PrefixSuffixSetting.SUFFIX1_SUFFIX2:
                            optSdfSuffix1Suffix2.IsChecked = true;
                            break;
                        case DataFormatting.PrefixSuffixSetting.PREFIX_SUFFIX1_SUFFIX2:
                            optSdfPrefixSuffix1Suffix2.IsChecked = true;
                            break;
                        // An unlisted layout leaves every option unchecked while chkSDF stays
                        // checked and the panel visible.
                        default:
                            break;
                    }
                }
                return true;
            }
            else
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting data formatting layout");
                return false;
            }
        }

        /// <summary>
        /// Reads the prefix category (99) and key code (105) and resolves them to one ADFKeyCode.
        /// It then enables the prefix combos, selects that key's group in cboPrefixType and refills
        /// cboPrefix with that group's key codes, selecting the matching one. On any failed read or
        /// lookup it shows a message and returns false, leaving the combos as they were.
        /// </summary>
        public bool UpdateDataFormattingPrefixValue()
        {
            ADFKeyCode prefixKeyCode = null;

            #region USB HID Change
            string prefixKeyCodeCat = "";
            if(!GetAttrib(int.Parse("99"), out prefixKeyCodeCat))
            #endregion
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting prefix configuration");
                return false;
            }

            #region USB HID Change
            string prefixKeyCodeVal = "";
            if (!GetAttrib(int.Parse("105"), out prefixKeyCodeVal))
            #endregion
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting prefix configuration");
                return false;
            }

            if (!sdf.GetADFKeyCode(prefixKeyCodeCat, prefixKeyCodeVal, out prefixKeyCode))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting prefix key code configuration");
                return false;
            }
            cboPrefixType.IsEnabled = true;
            cboPrefix.IsEnabled = true;

            // Rebuilt from the key's own group, so the list and cboPrefix stay index-aligned for
            // cboPrefix_SelectionChanged.
            prefixCodeLst = (from x in sdf.KeyCodeDictionary.Values where x.GroupID == prefixKeyCode.GroupID select x).ToList();

            // The group name is looked up by GroupID and then found by its text in the type combo.
            // If the name is absent, IndexOf gives -1 and no type is selected.
            cboPrefixType.SelectedIndex = cboPrefixType.Items.IndexOf(sdf.KeyCodeGroup[prefixKeyCode.GroupID]);

            cboPrefix.Items.Clear();
            foreach (ADFKeyCode item in prefixCodeLst)
            {
                cboPrefix.Items.Add(item.Description);
            }
            // Selection is matched by Description. If two key codes in the group share a
            // description, the first is selected; if none matches, the index is -1.
            cboPrefix.SelectedIndex = cboPrefix.Items.IndexOf(prefixKeyCode.Description);

            return true;
        }

        /// <summary>
        /// Same steps as UpdateDataFormattingPrefixValue for suffix 1, using attributes 98
        /// (category) and 104 (key code) and the cboSuffix1Type and cboSuffix1 pair.
        /// </summary>
        public bool UpdateDataFormattingSuffix1Value()
        {
            ADFKeyCode suffix1KeyCode = null;
            #region USB HID Change
            string suffix1KeyCodeCat = "";
            if(!GetAttrib(int.Parse("98"), out suffix1KeyCodeCat))
            #endregion
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix1 configuration");
                return false;
            }
            string suffix1KeyCodeVal = "";
            #region USB HID Change
            if(!GetAttrib(int.Parse("104"), out suffix1KeyCodeVal))
            #endregion
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix1 configuration");
                return false;
            }

            if (!sdf.GetADFKeyCode(suffix1KeyCodeCat, suffix1KeyCodeVal, out suffix1KeyCode))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix1 key code configuration");
                return false;
            }
            cboSuffix1Type.IsEnabled = true;
            cboSuffix1.IsEnabled = true;

            // Kept index-aligned with cboSuffix1 for cboSuffix1_SelectionChanged.
            suffix1CodeLst = (from x in sdf.KeyCodeDictionary.Values where x.GroupID == suffix1KeyCode.GroupID select x).ToList();

            cboSuffix1Type.SelectedIndex = cboSuffix1Type.Items.IndexOf(sdf.KeyCodeGroup[suffix1KeyCode.GroupID]);

            cboSuffix1.Items.Clear();
            foreach (ADFKeyCode item in suffix1CodeLst)
            {
                cboSuffix1.Items.Add(item.Description);
            }
            cboSuffix1.SelectedIndex = cboSuffix1.Items.IndexOf(suffix1KeyCode.Description);

            return true;
        }

        /// <summary>
        /// Same steps as UpdateDataFormattingPrefixValue for suffix 2, using attributes 100
        /// (category) and 106 (key code) and the cboSuffix2Type and cboSuffix2 pair.
        /// </summary>
        public bool UpdateDataFormattingSuffix2Value()
        {
            ADFKeyCode suffix2KeyCode = null;
            #region USB HID Change
            string suffix2KeyCodeCat = "";
            if(!GetAttrib(int.Parse("100"), out suffix2KeyCodeCat))
            #endregion
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix2 configuration");
                return false;
            }
            #region USB HID Change
            string suffix2KeyCodeVal = "";
            if(!GetAttrib(int.Parse("106"), out suffix2KeyCodeVal))
            #endregion
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix2 configuration");
                return false;
            }

            if (!sdf.GetADFKeyCode(suffix2KeyCodeCat, suffix2KeyCodeVal, out suffix2KeyCode))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix2 key code configuration");
                return false;
            }
            cboSuffix2Type.IsEnabled = true;
            cboSuffix2.IsEnabled = true;

            // Kept index-aligned with cboSuffix2 for cboSuffix2_SelectionChanged.
            suffix2CodeLst = (from x in sdf.KeyCodeDictionary.Values where x.GroupID == suffix2KeyCode.GroupID select x).ToList();

            cboSuffix2Type.SelectedIndex = cboSuffix2Type.Items.IndexOf(sdf.KeyCodeGroup[suffix2KeyCode.GroupID]);

            cboSuffix2.Items.Clear();
            foreach (ADFKeyCode item in suffix2CodeLst)
            {
                cboSuffix2.Items.Add(item.Description);
            }
            cboSuffix2.SelectedIndex = cboSuffix2.Items.IndexOf(suffix2KeyCode.Description);
            return true;
        }

        #endregion

        #region --- Event Handlers ---

        //========================== Prefix  ==========================
        private void cboPrefixType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is null while the type combo has no selection, for example right after
            // its items are cleared.
            if (cboPrefixType.SelectedValue != null)
            {
                // GetGroupCode turns the chosen group name back into its code, and only key codes
                // of that group are listed. The key combo is refilled with no item selected, so
                // nothing is written until the user picks a key code.
                prefixCodeLst = (from x in sdf.KeyCodeDictionary.Values where x.GroupID == sdf.GetGroupCode(cboPrefixType.SelectedValue.ToString()) select x).ToList();

                cboPrefix.Items.Clear();
                foreach (ADFKeyCode item in prefixCodeLst)
                {
                    cboPrefix.Items.Add(item.Description);
                }
                cboPrefix.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same as the prefix type handler, rebuilding suffix1CodeLst and cboSuffix1.
        /// </summary>
        private void cboSuffix1Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboSuffix1Type.SelectedValue != null)
            {
                suffix1CodeLst = (from x in sdf.KeyCodeDictionary.Values where x.GroupID == sdf.GetGroupCode(cboSuffix1Type.SelectedValue.ToString()) select x).ToList();

                cboSuffix1.Items.Clear();
                foreach (ADFKeyCode item in suffix1CodeLst)
                {
                    cboSuffix1.Items.Add(item.Description);
                }
                cboSuffix1.IsEnabled = true;
            }

        }

        /// <summary>
        /// Same as the prefix type handler, rebuilding suffix2CodeLst and cboSuffix2.
        /// </summary>
        private void cboSuffix2Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboSuffix2Type.SelectedValue != null)
            {
                suffix2CodeLst = (from x in sdf.KeyCodeDictionary.Values where x.GroupID == sdf.GetGroupCode(cboSuffix2Type.SelectedValue.ToString()) select x).ToList();

                cboSuffix2.Items.Clear();
                foreach (ADFKeyCode item in suffix2CodeLst)
                {
                    cboSuffix2.Items.Add(item.Description);
                }
                cboSuffix2.IsEnabled = true;
            }
        }

        private void cboPrefix_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            #region USB HID Change

            // Clearing and refilling cboPrefix leaves SelectedIndex at -1; the guard skips that
            // case, so prefixCodeLst is never indexed with -1.
            if (cboPrefix.SelectedIndex >= 0 && cboPrefix.SelectedValue != null)
            {
                int selectedPrefixIndex = cboPrefix.SelectedIndex;
                // With three items shown and the second picked, SelectedIndex 1 selects
                // prefixCodeLst[1], the key whose Description was added second.
                ADFKeyCode dataFormattingAdfKeyCode = prefixCodeLst[selectedPrefixIndex];

                // The category value goes to 99 and the key code value to 105, both with type "A".
                // Each write reports its own error, and the second is still attempted when the
                // first fails.
                string sValue = sdf.GetKeyCatValue(dataFormattingAdfKeyCode);
                if (!SetAttrib(int.Parse("99"), "A", sValue))
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting prefix configuration");
                }
                string sPrefixValue = sdf.GetKeyCodeValue(dataFormattingAdfKeyCode);
                if (!SetAttrib(int.Parse("105"), "A", sPrefixValue))
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting prefix configuration");
                }

            }
            #endregion
        }

        //========================== Suffix1  ==========================
        private void cboSuffix1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Same guard and lookup as the prefix handler. The two writes go to the suffix 1
            // attributes: the category to 98 and the key code to 104.
            if (cboSuffix1.SelectedIndex >= 0 && cboSuffix1.SelectedValue != null)
            {
                int selectedSuffix1Index = cboSuffix1.SelectedIndex;
                ADFKeyCode dataFormattingAdfKeyCode = suffix1CodeLst[selectedSuffix1Index];

                #region USB HID Change
                string sValue = sdf.GetKeyCatValue(dataFormattingAdfKeyCode);
                if (!SetAttrib(int.Parse("98"), "A", sValue))
                #endregion
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
                }
                #region USB HID Change
                string sSuffixValue = sdf.GetKeyCodeValue(dataFormattingAdfKeyCode);
                if (!SetAttrib(int.Parse("104"), "A", sSuffixValue))
                #endregion
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
                }

            }

        }

        //========================== Suffix2  ==========================
        private void cboSuffix2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same guard and lookup as the prefix handler. The two writes go to the suffix 2
            // attributes: the category to 100 and the key code to 106.
            if (cboSuffix2.SelectedIndex >= 0 && cboSuffix2.SelectedValue != null)
            {
                int selectedSuffix2Index = cboSuffix2.SelectedIndex;
                ADFKeyCode dataFormattingAdfKeyCode = suffix2CodeLst[selectedSuffix2Index];

                #region USB HID Change
                string sValue = sdf.GetKeyCatValue(dataFormattingAdfKeyCode);
                if (!SetAttrib(int.Parse("100"), "A", sValue))
                #endregion
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting suffix2 configuration");
                }
                #region USB HID Change
                string sSuffixValue = sdf.GetKeyCodeValue(dataFormattingAdfKeyCode);
                if (!SetAttrib(int.Parse("106"), "A", sSuffixValue))
                #endregion
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting suffix2 configuration");
                }
            }
        }

        #region USB HID Change
        /// <summary>
        /// Every configuration write in this control goes through here. The id, a type letter and
        /// the value are passed to ScannerPropertyGrid's offline configuration, and its success
        /// flag is returned.
        /// </summary>
        private bool SetAttrib(int id, string dataType, string attributeValue)
        {
            return ScannerPropertyGrid.SetOfflineConfigurationAttribute(id, dataType, attributeValue);
        }

        /// <summary>
        /// Every configuration read goes through here. ScannerPropertyGrid sets attributeValue, and
        /// the return says whether the read succeeded; callers show an error and stop when it is
        /// false.
        /// </summary>
        private bool GetAttrib(int id, out string attributeValue)
        {
            return ScannerPropertyGrid.GetOfflineConfigurationAttribute(id, out attributeValue);
        }
        #endregion

        /// <summary>
        /// Runs on each click, whether it checks or unchecks. The layout is set to prefix only and
        /// written, and then all controls are reloaded from the configuration. When that reload
        /// reads the layout successfully, it checks chkSDF and shows the panel, so the visibility
        /// test below sees its result. The enable lines come last, so only the prefix combos stay
        /// usable, overriding the enabling done by the reload.
        /// </summary>
        private void chkSDF_Click(object sender, RoutedEventArgs e)
        {
            optSdfPrefix.IsChecked = true;
            sdfLayout = DataFormatting.PrefixSuffixSetting.PREFIX_ONLY;
            SetSDFLayout(sdfLayout);

            UpdateDataFormattingUICtrls();

            if (chkSDF.IsChecked == true)
                SDFPanel.Visibility = Visibility.Visible;
            else
                SDFPanel.Visibility = Visibility.Collapsed;
            cboPrefixType.IsEnabled = true;
            cboPrefix.IsEnabled = true;
            cboSuffix1Type.IsEnabled = false;
            cboSuffix1.IsEnabled = false;
            cboSuffix2Type.IsEnabled = false;
            cboSuffix2.IsEnabled = false;
        }

        /// <summary>
        /// Tab framing: the layout becomes suffix 1, category 98 gets "0x07" and key code 104 gets
        /// "0x09". UpdateDataFormattingLayoutValue recognises this 104 value to show the Tab
        /// checkbox on the next load. Panel visibility follows chkSDF and is set before the writes.
        /// </summary>
        private void chkSDFTab_Click(object sender, RoutedEventArgs e)
        {
            if (chkSDF.IsChecked == true)
                SDFPanel.Visibility = Visibility.Visible;
            else
                SDFPanel.Visibility = Visibility.Collapsed;

            sdfLayout = DataFormatting.PrefixSuffixSetting.SUFFIX1;
            SetSDFLayout(sdfLayout);
            #region USB HID Change
            if (!SetAttrib(int.Parse("98"), "A", "0x07"))
            #endregion
            {
                ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
            }
            #region USB HID Change
            if (!SetAttrib(int.Parse("104"), "A", "0x09"))
            #endregion
            {
                ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
            }
        }

        /// <summary>
        /// Enter framing: same as the Tab handler but with key code "0x0D" in 104, the value
        /// UpdateDataFormattingLayoutValue maps back to the Enter checkbox.
        /// </summary>
        private void chkSDFEnter_Click(object sender, RoutedEventArgs e)
        {
            if (chkSDF.IsChecked == true)
                SDFPanel.Visibility = Visibility.Visible;
            else
                SDFPanel.Visibility = Visibility.Collapsed;

            sdfLayout = DataFormatting.PrefixSuffixSetting.SUFFIX1;
            SetSDFLayout(sdfLayout);
            #region USB HID Change
            if (!SetAttrib(int.Parse("98"), "A", "0x07"))
            #endregion
            {
                ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
            }
            #region USB HID Change
            if (!SetAttrib(int.Parse("104"), "A", "0x0D"))
            #endregion
            {
                ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
            }
        }

        /// <summary>
        /// Writes only the NONE layout; the prefix and suffix attributes keep their values, and the
        /// panel follows chkSDF.
        /// </summary>
        private void chkSDFNone_Click(object sender, RoutedEventArgs e)
        {
            sdfLayout = DataFormatting.PrefixSuffixSetting.NONE;
            SetSDFLayout(sdfLayout);

            if (chkSDF.IsChecked == true)
                SDFPanel.Visibility = Visibility.Visible;
            else
                SDFPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Each layout option writes its layout to 235 and enables exactly the type and key-code
        /// combos for the parts that layout contains; here that is the prefix pair alone.
        /// </summary>
        private void optSdfPrefix_Click(object sender, RoutedEventArgs e)
        {
            sdfLayout = DataFormatting.PrefixSuffixSetting.PREFIX_ONLY;
            SetSDFLayout(sdfLayout);

            cboPrefixType.IsEnabled = true;
            cboPrefix.IsEnabled = true;
            cboSuffix1Type.IsEnabled = false;
            cboSuffix1.IsEnabled = false;
            cboSuffix2Type.IsEnabled = false;
            cboSuffix2.IsEnabled = false;
        }

        /// <summary>
        /// Prefix and suffix 1 pairs enabled, suffix 2 disabled.
        /// </summary>
        private void optSdfPrefixSuffix1_Click(object sender, RoutedEventArgs e)
        {
            sdfLayout = DataFormatting.PrefixSuffixSetting.PREFIX_SUFFIX1;
            SetSDFLayout(sdfLayout);

            cboPrefixType.IsEnabled = true;
            cboPrefix.IsEnabled = true;
            cboSuffix1Type.IsEnabled = true;
            cboSuffix1.IsEnabled = true;
            cboSuffix2Type.IsEnabled = false;
            cboSuffix2.IsEnabled = false;

        }

        /// <summary>
        /// Prefix and suffix 2 pairs enabled, suffix 1 disabled.
        /// </summary>
        private void optSdfPrefixSuffix2_Click(object sender, RoutedEventArgs e)
        {
            sdfLayout = DataFormatting.PrefixSuffixSetting.PREFIX_SUFFIX2;
            SetSDFLayout(sdfLayout);

            cboPrefixType.IsEnabled = true;
            cboPrefix.IsEnabled = true;
            cboSuffix1Type.IsEnabled = false;
            cboSuffix1.IsEnabled = false;
            cboSuffix2Type.IsEnabled = true;
            cboSuffix2.IsEnabled = true;
        }

        /// <summary>
        /// All three pairs enabled.
        /// </summary>
        private void optSdfPrefixSuffix1Suffix2_Click(object sender, RoutedEventArgs e)
        {
            sdfLayout = DataFormatting.PrefixSuffixSetting.PREFIX_SUFFIX1_SUFFIX2;
            SetSDFLayout(sdfLayout);

            cboPrefixType.IsEnabled = true;
            cboPrefix.IsEnabled = true;
            cboSuffix1Type.IsEnabled = true;
            cboSuffix1.IsEnabled = true;
            cboSuffix2Type.IsEnabled = true;
            cboSuffix2.IsEnabled = true;
        }

        /// <summary>
        /// Suffix 1 pair alone enabled.
        /// </summary>
        private void optSdfSuffix1_Click(object sender, RoutedEventArgs e)
        {
            sdfLayout = DataFormatting.PrefixSuffixSetting.SUFFIX1;
            SetSDFLayout(sdfLayout);

            cboPrefixType.IsEnabled = false;
            cboPrefix.IsEnabled = false;
            cboSuffix1Type.IsEnabled = true;
            cboSuffix1.IsEnabled = true;
            cboSuffix2Type.IsEnabled = false;
            cboSuffix2.IsEnabled = false;
        }

        /// <summary>
        /// Suffix 2 pair alone enabled.
        /// </summary>
        private void optSdfSuffix2_Click(object sender, RoutedEventArgs e)
        {
            sdfLayout = DataFormatting.PrefixSuffixSetting.SUFFIX2;
            SetSDFLayout(sdfLayout);

            cboPrefixType.IsEnabled = false;
            cboPrefix.IsEnabled = false;
            cboSuffix1Type.IsEnabled = false;
            cboSuffix1.IsEnabled = false;
            cboSuffix2Type.IsEnabled = true;
            cboSuffix2.IsEnabled = true;
        }

        /// <summary>
        /// Suffix 1 and suffix 2 pairs enabled, prefix disabled.
        /// </summary>
        private void optSdfSuffix1Suffix2_Click(object sender, RoutedEventArgs e)
        {
            sdfLayout = DataFormatting.PrefixSuffixSetting.SUFFIX1_SUFFIX2;
            SetSDFLayout(sdfLayout);

            cboPrefixType.IsEnabled = false;
            cboPrefix.IsEnabled = false;
            cboSuffix1Type.IsEnabled = true;
            cboSuffix1.IsEnabled = true;
            cboSuffix2Type.IsEnabled = true;
            cboSuffix2.IsEnabled = true;
        }
        #endregion

    }

}
