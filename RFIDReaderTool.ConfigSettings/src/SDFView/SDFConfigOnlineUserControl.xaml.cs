/*
 * Shows and edits a scanner's prefix and suffix data formatting in a WPF panel by reading and
 * writing numbered scanner attributes on the globally selected HHReader. UpdateOnlineSDFControlUI
 * probes the layout attribute and, on success, UpdateDataFormattingUICtrls reads the layout and
 * then each of the prefix, suffix1 and suffix2 key settings into the check boxes, option buttons
 * and combo boxes. User clicks and combo selections go the other way and write the layout, or a
 * key's category and code, straight back through SetAttrib. Each key combo is filled in the same
 * order as its ADFKeyCode list field, so the combo's SelectedIndex indexes that list, and every
 * method that rebuilds one also rebuilds the other. GetAttrib adds a 0x prefix to type A values
 * and SetAttrib strips it, so comparisons and writes in this class use 0x-prefixed strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DataFormattingLib;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;

namespace RFIDReaderTool.ConfigSettings.SDFView
{
    public partial class SDFConfigOnlineUserControl : UserControl
    {
        // Local Data Formatting object
        DataFormatting sdf = new DataFormatting();
        // Prefix List
        List<ADFKeyCode> prefixCodeLst = new List<ADFKeyCode>();
        /// <summary>
        /// suffix1CodeLst and suffix2CodeLst, like prefixCodeLst, hold the keys shown in cboSuffix1
        /// and cboSuffix2 in item order, so a combo's SelectedIndex picks the matching list entry.
        /// </summary>
        List<ADFKeyCode> suffix1CodeLst = new List<ADFKeyCode>();
        List<ADFKeyCode> suffix2CodeLst = new List<ADFKeyCode>();
        /// <summary>
        /// Holds the last layout this control wrote to the scanner. The click handlers set it and
        /// it is only passed on to SetSDFLayout; it is never filled from a device read.
        /// </summary>
        DataFormatting.PrefixSuffixSetting sdfLayout;

        /// <summary>
        /// Constructor
        /// </summary>
        public SDFConfigOnlineUserControl()
        {
            // Must run before InitDataFormattingUICtrls, which fills and disables combo boxes that
            // InitializeComponent creates.
            InitializeComponent();

            // Initialize the UI components
            InitDataFormattingUICtrls();

            // Initializing
            sdfLayout = DataFormatting.PrefixSuffixSetting.NONE;

        }

        /// <summary>
        /// Does nothing on load; reading the scanner's settings is left to
        /// UpdateOnlineSDFControlUI.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Update Data Formatting UI components
        /// </summary>
        public void UpdateOnlineSDFControlUI()
        {
            // Uses the Windows Forms cursor, which is set for the duration of the scanner reads
            // and reset at the end even when they fail.
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            // With no reader or scanner nothing is read, and the controls keep their current
            // state.
            if (Globals.SelectedReader != null && Globals.SelectedReader.Scanner != null)
            {
                string value = "";
                // Any exception from the probe or the refresh is swallowed here, including a
                // failed HHReader cast in GetAttrib. The controls keep whatever the refresh had
                // set up to that point.
                try
                {
                    // Attribute 235 is the layout attribute that UpdateDataFormattingLayoutValue
                    // reads again. This read acts as a probe, and the full refresh runs only when
                    // it succeeds.
                    if (GetAttrib(235, out value))
                    {
                        UpdateDataFormattingUICtrls();
                    }
                }
                catch (Exception)
                {

                }
            }
            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Initialize Data Formatting UI components
        /// </summary>
        public void InitDataFormattingUICtrls()
        {
            InitPrefixSuffixSettings();
        }

        /// <summary>
        /// Initializes prefix suffix settings
        /// </summary>
        public void InitPrefixSuffixSettings()
        {
            // Load the Prefix Key Code
            prefixCodeLst = sdf.KeyCodeDictionary.Values
                .Where(x => x.GroupID == 43)
                .ToList<ADFKeyCode>();
            // Populate the Prefix List
            cboPrefix.Items.Clear();
            // All three key lists start from group 43 until a scanner read or a type choice
            // replaces them. Descriptions are added in list order so that combo index and list
            // entry stay aligned.
            foreach (ADFKeyCode keyCode in prefixCodeLst)
            {
                cboPrefix.Items.Add(keyCode.Description);
            }

            // Load the Suffix1 Key Code
            suffix1CodeLst = sdf.KeyCodeDictionary.Values
                .Where(x => x.GroupID == 43)
                .ToList<ADFKeyCode>();
            // Populate the Suffix1 List
            cboSuffix1.Items.Clear();
            foreach (ADFKeyCode keyCode in suffix1CodeLst)
            {
                cboSuffix1.Items.Add(keyCode.Description);
            }

            // Load the Suffix2 Key Code
            suffix2CodeLst = sdf.KeyCodeDictionary.Values
                .Where(x => x.GroupID == 43)
                .ToList<ADFKeyCode>();
            // Populate the Suffix2 List
            cboSuffix2.Items.Clear();
            foreach (ADFKeyCode keyCode in suffix2CodeLst)
            {
                cboSuffix2.Items.Add(keyCode.Description);
            }

            // Every type combo lists all group names from KeyCodeGroup in the dictionary's
            // enumeration order. The Update methods later select a group by looking up its name
            // with IndexOf.
            cboPrefixType.Items.Clear();
            cboSuffix1Type.Items.Clear();
            cboSuffix2Type.Items.Clear();
            foreach (string groupName in sdf.KeyCodeGroup.Values)
            {
                cboPrefixType.Items.Add(groupName);
                cboSuffix1Type.Items.Add(groupName);
                cboSuffix2Type.Items.Add(groupName);
            }
            // Selecting index 0 raises each type combo's SelectionChanged. Its handler rebuilds
            // the matching key list and combo from the first group and enables the key combo.
            cboPrefixType.SelectedIndex = 0;
            cboSuffix1Type.SelectedIndex = 0;
            cboSuffix2Type.SelectedIndex = 0;

            //Update Prefix Suffix1 Suffix2
            cboPrefix.SelectedIndex = -1;
            cboSuffix1.SelectedIndex = -1;
            cboSuffix2.SelectedIndex = -1;

            //Disbale the controls for now
            cboPrefix.IsEnabled = false;
            cboSuffix1.IsEnabled = false;
            cboSuffix2.IsEnabled = false;
            // These assignments must stay after the SelectedIndex changes above, because the type
            // handlers set the key combos' IsEnabled to true. Reversing the order would leave the
            // key combos enabled.
            cboPrefixType.IsEnabled = false;
            cboSuffix1Type.IsEnabled = false;
            cboSuffix2Type.IsEnabled = false;

        }

        /// <summary>
        /// Updates data formatting UI components
        /// </summary>
        public void UpdateDataFormattingUICtrls()
        {
            // Update the prifix suffix layout setting
            if (UpdateDataFormattingLayoutValue())
            {
                // update the prefix settings
                UpdateDataFormattingPrefixValue();

                // update the suffix1 settings
                UpdateDataFormattingSuffix1Value();

                // update the suffix2 settings
                UpdateDataFormattingSuffix2Value();
            }
        }

        /// <summary>
        /// Set the prefix suffix setting
        /// </summary>
        /// <param name="prefixSuffixSetting"></param>
        private void SetSDFLayout(DataFormatting.PrefixSuffixSetting prefixSuffixSetting)
        {
            // Converts the layout enum into the value string that is written to attribute 235.
            string valCode = this.sdf.GetDataFormattingValueCode(prefixSuffixSetting);
            // Written as type B, so SetAttrib's 0x stripping, which applies only to type A, leaves
            // it alone. The bool result is dropped, so a failed layout write shows no message.
            SetAttrib(235, "B", valCode);
        }

        /// <summary>
        /// Update prefix suffix1 suffix2 general layout
        /// </summary>
        /// <returns></returns>
        public bool UpdateDataFormattingLayoutValue()
        {
            string result = "";
            // On failure the whole refresh stops, because UpdateDataFormattingUICtrls goes on to
            // the key settings only when this method returns true.
            if (GetAttrib(235, out result))
            {
                // Maps the raw attribute string to a layout value. GetAttrib has already prefixed
                // it with 0x if the scanner reported type A.
                DataFormatting.PrefixSuffixSetting prefixSuffixSetting = this.sdf.GetDataFormattingValue(result);
                //clear the options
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
                // Sets the default state before the checks below: custom formatting ticked and its
                // panel shown. The Enter, Tab and None cases then override this.
                chkSDF.IsChecked = true;
                SDFPanel.Visibility = Visibility.Visible;

                // if set tab and enter, for quick access
                string suffix1 = "";
                // Both suffix1 reads, attributes 98 and 104, must succeed for the method to return
                // true. The value of 104 is what the Tab and Enter checks below compare.
                if (!GetAttrib(98, out suffix1))
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error getting suffix1 configuration");
                    return false;
                }
                string suffix1Value = "";
                if (!GetAttrib(104, out suffix1Value))
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error getting suffix1 configuration");
                    return false;
                }

                // A SUFFIX1 layout whose suffix1 value matches what chkSDFEnter_Click or
                // chkSDFTab_Click writes is shown as that quick-access box, with the detail panel
                // collapsed. Example: the scanner reports 104 as type A with value 0D, GetAttrib
                // returns 0x0D, Trim and ToUpper give 0X0D, and the Enter box is ticked.
                if (prefixSuffixSetting == DataFormatting.PrefixSuffixSetting.SUFFIX1 &&
                    suffix1Value.Trim().ToUpper() == "0X0D")
                {
                    chkSDFEnter.IsChecked = true;
                    this.SDFPanel.Visibility = Visibility.Collapsed;
                }
                else if (prefixSuffixSetting == DataFormatting.PrefixSuffixSetting.SUFFIX1 &&
                    suffix1Value.Trim().ToUpper() == "0X09")
                {
                    chkSDFTab.IsChecked = true;
                    this.SDFPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Any other layout ticks its matching option button. A layout value outside
                    // these cases leaves every option cleared, with chkSDF ticked and the panel
                    // visible.
                    switch (prefixSuffixSetting)
                    {
                        case DataFormatting.PrefixSuffixSetting.NONE:
                            // NONE undoes the default set above: only the None box stays ticked
                            // and the panel is hidden.
                            chkSDFNone.IsChecked = true;
                            chkSDFEnter.IsChecked = false;
                            chkSDFTab.IsChecked = false;
                            chkSDF.IsChecked = false;
                            this.SDFPanel.Visibility = Visibility.Collapsed;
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
                    }
                }

               
                // Success lets UpdateDataFormattingUICtrls read the three key settings. This
                // happens even for the None, Tab and Enter cases, where the panel is hidden.
                return true;
            }
            else
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting data formatting layout");
                return false;
            }
        }

        /// <summary>
        /// Update Data Formatting Prefix Value
        /// </summary>
        /// <returns></returns>
        public bool UpdateDataFormattingPrefixValue()
        {
            //Get the prefix key category and key code value
            ADFKeyCode prefixKeyCode = null;
            string keyCategory = "";
            // Attribute 99 holds the prefix key category and 105 its code value. Both reads must
            // succeed and the pair must resolve through GetADFKeyCode; otherwise a message is
            // shown and the combos are left as they were.
            if (!GetAttrib(99, out keyCategory))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting prefix configuration");
                return false;
            }
            string keyCodeValue = "";
            if (!GetAttrib(105, out keyCodeValue))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting prefix configuration");
                return false;
            }
            if (!this.sdf.GetADFKeyCode(keyCategory, keyCodeValue, out prefixKeyCode))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting prefix key code configuration");
                return false;
            }
            // update the prefix list and selected value
            cboPrefixType.IsEnabled = true;
            // Enabled regardless of the current layout, so after a refresh each key combo whose
            // settings loaded is enabled.
            cboPrefix.IsEnabled = true;

            // The key list is rebuilt from the key's group before the type combo is moved. This
            // way the key combo below is filled from the same group the scanner reported.
            this.prefixCodeLst = sdf.KeyCodeDictionary.Values.Where(x => x.GroupID == prefixKeyCode.GroupID).ToList<ADFKeyCode>();
            // Selects the group by name. If the name is not found, IndexOf gives -1 and the type
            // combo has no selection. A change of selection raises cboPrefixType_SelectionChanged,
            // which rebuilds prefixCodeLst and cboPrefix from the same group, and the next lines
            // rebuild them once more.
            cboPrefixType.SelectedIndex = cboPrefixType.Items.IndexOf(sdf.KeyCodeGroup[prefixKeyCode.GroupID]);

            // Clearing drops any selection, which raises cboPrefix_SelectionChanged with index -1;
            // the handler's guard skips the write in that case.
            cboPrefix.Items.Clear();
            foreach (ADFKeyCode keyCode in prefixCodeLst)
            {
                cboPrefix.Items.Add(keyCode.Description);
            }
            // Selects the scanner's key by description. The first item with that text wins, and a
            // missing one gives -1. A new selection raises cboPrefix_SelectionChanged, which
            // writes the same category and code back to attributes 99 and 105.
            cboPrefix.SelectedIndex = cboPrefix.Items.IndexOf(prefixKeyCode.Description);
            return true;
        }

        /// <summary>
        /// Update Data Formatting Sufffix1 Value
        /// </summary>
        /// <returns></returns>
        public bool UpdateDataFormattingSuffix1Value()
        {
            ADFKeyCode suffix1KeyCode = null;
            string keyCategory = "";
            // Follows the same steps as the prefix update, using attribute 98 for the category and
            // 104 for the code value. The Tab and Enter handlers also write this pair.
            if (!GetAttrib(98, out keyCategory))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix1 configuration");
                return false;
            }
            string keyCodeValue = "";
            if (!GetAttrib(104, out keyCodeValue))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix1 configuration");
                return false;
            }
            if (!this.sdf.GetADFKeyCode(keyCategory, keyCodeValue, out suffix1KeyCode))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix1 key code configuration");
                return false;
            }
            //update the suffix1 list and selected value
            cboSuffix1Type.IsEnabled = true;
            cboSuffix1.IsEnabled = true;

            // As with the prefix, the list comes from the scanner's group before cboSuffix1Type is
            // moved, which keeps cboSuffix1's items and suffix1CodeLst in the same order.
            this.suffix1CodeLst = sdf.KeyCodeDictionary.Values.Where(x => x.GroupID == suffix1KeyCode.GroupID).ToList<ADFKeyCode>();
            cboSuffix1Type.SelectedIndex = cboSuffix1Type.Items.IndexOf(sdf.KeyCodeGroup[suffix1KeyCode.GroupID]);

            cboSuffix1.Items.Clear();
            foreach (ADFKeyCode keyCode in suffix1CodeLst)
            {
                cboSuffix1.Items.Add(keyCode.Description);
            }

            // Selecting here raises cboSuffix1_SelectionChanged, so the loaded key is written back
            // to attributes 98 and 104.
            cboSuffix1.SelectedIndex = cboSuffix1.Items.IndexOf(suffix1KeyCode.Description);

            return true;

        }

        /// <summary>
        /// Update Data Formatting suffix2 Value
        /// </summary>
        /// <returns></returns>
        public bool UpdateDataFormattingSuffix2Value()
        {
            ADFKeyCode suffix2KeyCode = null;
            string keyCategory = "";
            // Suffix2 uses attribute 100 for the category and 106 for the code value; otherwise
            // the steps match the prefix update.
            if (!GetAttrib(100, out keyCategory))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix2 configuration");
                return false;
            }
            string keyCodeValue = "";
            if (!GetAttrib(106, out keyCodeValue))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix2 configuration");
                return false;
            }
            if (!this.sdf.GetADFKeyCode(keyCategory, keyCodeValue, out suffix2KeyCode))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error getting suffix2 key code configuration");
                return false;
            }
            //update the suffix2 list and selected value
            cboSuffix2Type.IsEnabled = true;
            cboSuffix2.IsEnabled = true;

            this.suffix2CodeLst = sdf.KeyCodeDictionary.Values.Where(x => x.GroupID == suffix2KeyCode.GroupID).ToList<ADFKeyCode>();
            // If the group name is not among the items, IndexOf gives -1. The resulting
            // SelectionChanged finds SelectedValue null, and the handler does nothing.
            cboSuffix2Type.SelectedIndex = cboSuffix2Type.Items.IndexOf(sdf.KeyCodeGroup[suffix2KeyCode.GroupID]);

            cboSuffix2.Items.Clear();
            foreach (ADFKeyCode keyCode in suffix2CodeLst)
            {
                cboSuffix2.Items.Add(keyCode.Description);
            }
            // The description lookup works as in the prefix case. A match raises
            // cboSuffix2_SelectionChanged, which writes attributes 100 and 106.
            cboSuffix2.SelectedIndex = cboSuffix2.Items.IndexOf(suffix2KeyCode.Description);
            return true;
        }

        #region Prefix Suffix settings


        /// <summary>
        /// Occures when prefix type changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboPrefixType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is null when the selection is cleared, for example when IndexOf
            // returns -1 in an Update method, and nothing is rebuilt then.
            if (cboPrefixType.SelectedValue != null)
            {
                // GetGroupCode maps the chosen group name back to its ID and is evaluated once per
                // key inside the filter. The list and the combo are rebuilt together so that
                // SelectedIndex keeps matching prefixCodeLst.
                this.prefixCodeLst = sdf.KeyCodeDictionary.Values
                    .Where(x => x.GroupID == sdf.GetGroupCode(cboPrefixType.SelectedValue.ToString())).ToList<ADFKeyCode>();

                cboPrefix.Items.Clear();
                foreach (ADFKeyCode keyCode in prefixCodeLst)
                {
                    cboPrefix.Items.Add(keyCode.Description);
                }
                // The key combo is left with no selection, so nothing is written until a key is
                // picked.
                cboPrefix.IsEnabled = true;
            }
        }

        /// <summary>
        /// Occures when suffix1 type changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboSuffix1Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Performs the same rebuild as the prefix type handler, for suffix1CodeLst and
            // cboSuffix1.
            if (cboSuffix1Type.SelectedValue != null)
            {
                this.suffix1CodeLst = sdf.KeyCodeDictionary.Values
                    .Where(x => x.GroupID == sdf.GetGroupCode(cboSuffix1Type.SelectedValue.ToString())).ToList<ADFKeyCode>();

                cboSuffix1.Items.Clear();
                foreach (ADFKeyCode keyCode in suffix1CodeLst)
                {
                    cboSuffix1.Items.Add(keyCode.Description);
                }
                cboSuffix1.IsEnabled = true;
            }
        }

        /// <summary>
        /// Occures when suffix2 type changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboSuffix2Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Performs the same rebuild for suffix2; cboSuffix2 ends up enabled with no key
            // selected.
            if (cboSuffix2Type.SelectedValue != null)
            {
                this.suffix2CodeLst = sdf.KeyCodeDictionary.Values
                    .Where(x => x.GroupID == sdf.GetGroupCode(cboSuffix2Type.SelectedValue.ToString())).ToList<ADFKeyCode>();

                cboSuffix2.Items.Clear();
                foreach (ADFKeyCode keyCode in suffix2CodeLst)
                {
                    cboSuffix2.Items.Add(keyCode.Description);
                }
                cboSuffix2.IsEnabled = true;
            }
        }

        /// <summary>
        /// Occures when prefix has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboPrefix_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 occurs whenever the items are cleared or no description matched, and the
            // guard keeps prefixCodeLst from being indexed with it.
            if (cboPrefix.SelectedIndex >= 0 && cboPrefix.SelectedValue != null)
            {
                // Relies on cboPrefix's items having been added in prefixCodeLst order: index 2 in
                // the combo is the third key in the list.
                ADFKeyCode prefixKeyCode = prefixCodeLst[cboPrefix.SelectedIndex];

                //update the preffix key category
                string keyCategory = sdf.GetKeyCatValue(prefixKeyCode);

                // Written as type A, so SetAttrib removes a leading 0x from the category string
                // before sending it; for example, 0x07 is sent as 07.
                if (!SetAttrib(99, "A", keyCategory))
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting prefix configuration");
                }

                //update the prefix key code value
                string keyCodeValue = sdf.GetKeyCodeValue(prefixKeyCode);
                // Attempted even when the category write failed. Each failed write shows its own
                // message, and nothing is rolled back.
                if (!SetAttrib(105, "A", keyCodeValue))
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting prefix configuration");
                }

            }
        }

        /// <summary>
        /// Occures when suffix1 has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboSuffix1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboSuffix1.SelectedIndex >= 0 && cboSuffix1.SelectedValue != null)
            {
                ADFKeyCode suffix1KeyCode = suffix1CodeLst[cboSuffix1.SelectedIndex];

                //update the suffix1 key category
                string keyCategory = sdf.GetKeyCatValue(suffix1KeyCode);

                // Makes the same two writes as for the prefix, this time to attributes 98 and 104.
                if (!SetAttrib(98, "A", keyCategory))
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
                }

                //update the suffix1 key code value
                string keyCodeValue = sdf.GetKeyCodeValue(suffix1KeyCode);
                if (!SetAttrib(104, "A", keyCodeValue))
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
                }

            }
        }

        /// <summary>
        /// Occures when suffix2 has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboSuffix2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboSuffix2.SelectedIndex >= 0 && cboSuffix2.SelectedValue != null)
            {
                ADFKeyCode suffix2KeyCode = suffix2CodeLst[cboSuffix2.SelectedIndex];

                //update the suffix2 key category
                string keyCategory = sdf.GetKeyCatValue(suffix2KeyCode);
                // Suffix2's category goes to attribute 100 and its code to 106, and each is
                // written independently of the other.
                if (!SetAttrib(100, "A", keyCategory))
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting suffix2 configuration");
                }

                //update the suffiw2 key code
                string keyCodeValue = sdf.GetKeyCodeValue(suffix2KeyCode);
                if (!SetAttrib(106, "A", keyCodeValue))
                {
                    ScannerPropertyGrid.ShowErrorMessage("Error setting suffix2 configuration");
                }
            }
        }


        #endregion

        #region Scanner Attribute Methods

        /// <summary>
        /// Set Attribute
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dataType"></param>
        /// <param name="attributeValue"></param>
        private bool SetAttrib(int id, string dataType, string attributeValue)
        {
            // Without a reader and scanner this returns false with no message, leaving callers to
            // show their own error text.
            if (Globals.SelectedReader != null && Globals.SelectedReader.Scanner != null)
            {
                // removed 0x for A datatype as the HHScannerHelper created them from the XML with 0x prefixed for A data type
                if (dataType.Trim().ToUpper() == "A" && attributeValue.ToLower().StartsWith("0x"))
                {
                    // The 0x check ignores case, and a bare 0x with nothing after it is sent
                    // unchanged. Example: 0X0D becomes 0D, while 0x stays 0x.
                    if (attributeValue.Length > 2)
                    {
                        attributeValue = attributeValue.Substring(2);       // remove 0x
                    }
                }
                // Throws InvalidCastException if the selected reader is not an HHReader. Among the
                // methods here, only UpdateOnlineSDFControlUI's try block catches such exceptions.
                bool ret=((HHReader)Globals.SelectedReader).SetAttribute(id, dataType, attributeValue);
                if (ret)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Get Attribute
        /// </summary>
        /// <param name="id"></param>
        /// <param name="attributeValue"></param>
        /// <returns></returns>
        private bool GetAttrib(int id, out string attributeValue)
        {
            // Set first so that the out value is empty on every false return.
            attributeValue = "";
            if (Globals.SelectedReader == null || Globals.SelectedReader.Scanner == null)
            {
                // Unlike SetAttrib, a missing reader or scanner shows a message here, so a failed
                // read can show this text followed by the caller's own error.
                ScannerPropertyGrid.ShowErrorMessage("Error loading scanner settings, SSI scanner not found.");
                return false;
            }
            var attrib = ((HHReader)Globals.SelectedReader).GetAttribute(id);
            // A null attribute means the read failed, and false is returned with an empty value.
            if (attrib != null)
            {
                // for feedback, add 0x for A datatype since XML contains 0x
                if (attrib.Type.ToUpper() == "A")
                {
                    attributeValue = "0x";
                }
                // For type A, a value of 0D comes back as 0x0D, matching the 0x-prefixed strings
                // that SetAttrib strips and that the quick-access comparisons expect. Values of
                // other types are returned as they are.
                attributeValue = attributeValue + attrib.Value;
                return true;
            }
            return false;
        }

        #endregion


        /// <summary>
        /// Occures when data formatting has been selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSDF_Click(object sender, RoutedEventArgs e)
        {
            // Any click, whether it ticks or clears the box, writes PREFIX_ONLY and then rereads
            // everything from the scanner.
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            
            optSdfPrefix.IsChecked = true;
            sdfLayout = DataFormatting.PrefixSuffixSetting.PREFIX_ONLY;
            SetSDFLayout(sdfLayout);
            // The reread runs UpdateDataFormattingLayoutValue, which on success ticks chkSDF and
            // sets the option buttons from the scanner. The box state tested below is therefore
            // the one the reread left.
            UpdateDataFormattingUICtrls();

            if (chkSDF.IsChecked == true)
            {
                this.SDFPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.SDFPanel.Visibility = Visibility.Collapsed;     
            }
            // Enables only the prefix combos to match PREFIX_ONLY, overriding whatever the reread
            // enabled.
            cboPrefixType.IsEnabled = true;
            cboPrefix.IsEnabled = true;
            cboSuffix1Type.IsEnabled = false;
            cboSuffix1.IsEnabled = false;
            cboSuffix2Type.IsEnabled = false;
            cboSuffix2.IsEnabled = false;

            System.Windows.Forms.Cursor.Current = Cursors.Default;

        }

        /// <summary>
        /// Occures when tab suffix has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSDFTab_Click(object sender, RoutedEventArgs e)
        {
            // Panel visibility follows chkSDF as it stands; this handler does not collapse the
            // panel the way UpdateDataFormattingLayoutValue does for the Tab case.
            if (chkSDF.IsChecked == true)
            {
                this.SDFPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.SDFPanel.Visibility = Visibility.Collapsed;
            }
            // Writes a SUFFIX1 layout, then suffix1's category and value.
            // UpdateDataFormattingLayoutValue later recognises this combination, with 0x09 in
            // attribute 104, as the Tab box.
            sdfLayout = DataFormatting.PrefixSuffixSetting.SUFFIX1;
            SetSDFLayout(sdfLayout);
            // Both strings go through SetAttrib's type A handling, so 0x07 and 0x09 are sent as 07
            // and 09. A failed layout write in SetSDFLayout shows no message.
            if (!SetAttrib(98, "A", "0x07"))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
            }
            if (!SetAttrib(104, "A", "0x09"))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
            }

        }


        /// <summary>
        /// Occures when enter suffix has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSDFEnter_Click(object sender, RoutedEventArgs e)
        {
            if (chkSDF.IsChecked == true)
            {
                this.SDFPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.SDFPanel.Visibility = Visibility.Collapsed;
            }
            // Follows the same sequence as the Tab handler, but attribute 104 gets 0x0D, the value
            // that makes a later read tick the Enter box.
            sdfLayout = DataFormatting.PrefixSuffixSetting.SUFFIX1;
            SetSDFLayout(sdfLayout);

            if (!SetAttrib(98, "A", "0x07"))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
            }
            if (!SetAttrib(104, "A", "0x0D"))
            {
                ScannerPropertyGrid.ShowErrorMessage("Error setting suffix1 configuration");
            }
        }

        /// <summary>
        /// Occures when none suffix has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSDFNone_Click(object sender, RoutedEventArgs e)
        {
            // Only the layout is written; the prefix and suffix attributes on the scanner are left
            // unchanged.
            sdfLayout = DataFormatting.PrefixSuffixSetting.NONE;
            SetSDFLayout(sdfLayout);

            if (chkSDF.IsChecked == true)
            {
                this.SDFPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.SDFPanel.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Occures when option prefix has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optSdfPrefix_Click(object sender, RoutedEventArgs e)
        {
            // Each option handler writes its layout and then enables exactly the type and key
            // combos for the segments in that layout. Nothing is reread from the scanner, so the
            // combos keep their current selections.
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
        /// Occures when option prefix suffix1 has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optSdfPrefixSuffix1_Click(object sender, RoutedEventArgs e)
        {
            sdfLayout = DataFormatting.PrefixSuffixSetting.PREFIX_SUFFIX1;

            // As in every option handler, SetSDFLayout's result is not checked, so the combos are
            // enabled even if the write failed.
            SetSDFLayout(sdfLayout);

            cboPrefixType.IsEnabled = true;
            cboPrefix.IsEnabled = true;
            cboSuffix1Type.IsEnabled = true;
            cboSuffix1.IsEnabled = true;
            cboSuffix2Type.IsEnabled = false;
            cboSuffix2.IsEnabled = false;
        }

        /// <summary>
        /// Occures when option prefix suffix2 has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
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
        /// Occures when option prefix suffix1 suffix2 has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optSdfPrefixSuffix1Suffix2_Click(object sender, RoutedEventArgs e)
        {
            // This is the only layout that enables all six combos.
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
        /// Occures when option suffix1 has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optSdfSuffix1_Click(object sender, RoutedEventArgs e)
        {
            // SUFFIX1 is the same layout the Tab and Enter handlers write; which view a later read
            // shows depends on the value in attribute 104.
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
        /// Occures when option suffix2 has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optSdfSuffix2_Click(object sender, RoutedEventArgs e)
        {
            // Only the suffix2 pair is enabled. This handler leaves the prefix and suffix1
            // attributes untouched, but they cannot be edited while their combos are disabled.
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
        /// Occures when option suffix1 suffix2 has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optSdfSuffix1Suffix2_Click(object sender, RoutedEventArgs e)
        {
            // The suffix1 and suffix2 pairs are enabled and the prefix pair is disabled, matching
            // SUFFIX1_SUFFIX2.
            sdfLayout = DataFormatting.PrefixSuffixSetting.SUFFIX1_SUFFIX2;

            SetSDFLayout(sdfLayout);

            cboPrefixType.IsEnabled = false;
            cboPrefix.IsEnabled = false;
            cboSuffix1Type.IsEnabled = true;
            cboSuffix1.IsEnabled = true;
            cboSuffix2Type.IsEnabled = true;
            cboSuffix2.IsEnabled = true;
        }
    }
}
