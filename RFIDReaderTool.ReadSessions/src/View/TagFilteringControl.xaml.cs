/*
 * Edits an FxTagFilter through a TagFilteringViewModel, which is built from the filter and set as
 * the window's DataContext. Apply calls ApplyValues and then closes, Reset calls ResetValues and
 * leaves the window open, and Cancel or the close button close without applying. Typed EPC text is
 * filtered by the ASCII/hex radio buttons, and switching between them converts EpcPattern between
 * hex and ASCII, using _epcTextChanged to decide whether a saved hex pattern can be put back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Text.RegularExpressions;
using RFIDReaderTool.ReadSessions.ViewModel;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Common;

namespace RFIDReaderTool.ReadSessions.View
{
    /// <summary>
    /// Interaction logic for TagFilteringControl.xaml
    /// </summary>
    public partial class TagFilteringControl : Window
    {
        /// <summary>
        /// Created once in the constructor, so every handler acts on the same view model that the
        /// bindings use.
        /// </summary>
        TagFilteringViewModel tagFilteringViewModel;

        public TagFilteringControl(FxTagFilter filter)
        {
            InitializeComponent();
            tagFilteringViewModel = new TagFilteringViewModel(filter);
            this.DataContext = tagFilteringViewModel;
        }

        #region Window Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //This allows us to drag the window when the mouse is held down on the title bar.
            this.DragMove();
        }

        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            tagFilteringViewModel.ResetValues();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            tagFilteringViewModel.ApplyValues();
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// In ASCII mode the first typed character must be printable ASCII, 0x20 (space) through
        /// 0x7E (~); a tab (0x09), for example, is rejected. Otherwise only hex digits, commas and
        /// asterisks are accepted. Setting Handled to true discards the input.
        /// </summary>
        private void HexidecimalOrASCIITextInput(object sender, TextCompositionEventArgs e)
        {
            bool? ascii = ToAsciiButton.IsChecked;
            if (ascii == true)
            {
                char letter = e.Text[0];
                if (letter < 0x0020 || letter > 0x007E)
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
            else
            {
                Regex regex = new Regex("[^0-9a-fA-F,*]+");
                e.Handled = regex.IsMatch(e.Text);
            }
        }

        private void asciiHexRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // No conversion is done until the window has loaded.
            if (!this.IsLoaded) return;

            RadioButton button = sender as RadioButton;
            if (button == null)
                return;

            bool? isItChecked = button.IsChecked;

            // Only the button that has just become checked converts the pattern; a click that
            // leaves it unchecked does nothing.
            if (isItChecked == false)
                return;

            // Any content other than "ASCII" is taken as the hex choice.
            if ((string)button.Content == "ASCII")
            {
                if (!string.IsNullOrEmpty(tagFilteringViewModel.EpcPattern))
                {
                    // The uppercased hex text is saved so that it can be restored unchanged when
                    // switching back to hex.
                    tagFilteringViewModel.PreviousEPCHexPattern = tagFilteringViewModel.EpcPattern.ToUpper();
                    tagFilteringViewModel.EpcPattern = Utilities.MultiHexToAscii(tagFilteringViewModel.EpcPattern.ToUpper());
                    tagFilteringViewModel.RaisePropertyChanged("EpcPattern");
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(tagFilteringViewModel.EpcPattern))
                {
                    // If the ASCII text has not been edited since the last switch and contains
                    // "Ø", the saved hex pattern is restored instead of converting the ASCII text
                    // back.
                    if (!_epcTextChanged && tagFilteringViewModel.EpcPattern.Contains("Ø"))
                    {
                        tagFilteringViewModel.EpcPattern = tagFilteringViewModel.PreviousEPCHexPattern;
                        tagFilteringViewModel.RaisePropertyChanged("EpcPattern");
                    }
                    else
                    {
                        tagFilteringViewModel.EpcPattern = Utilities.MultiAsciiToHex(tagFilteringViewModel.EpcPattern);
                        tagFilteringViewModel.RaisePropertyChanged("EpcPattern");
                    }
                }
            }

            // Cleared after each switch, so only edits made after it count toward the next one.
            _epcTextChanged = false;
        }

        /// <summary>
        /// Set by the EPC text box's TextChanged handler and read when switching back to hex.
        /// </summary>
        bool _epcTextChanged = false;
        private void EpcPatternText_TextChanged(object sender, TextChangedEventArgs e)
        {
            _epcTextChanged = true;
        }
    }
}
