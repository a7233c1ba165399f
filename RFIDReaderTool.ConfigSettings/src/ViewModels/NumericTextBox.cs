/*
 * A WPF TextBox that discards typed text containing any character outside 0-9, by marking
 * PreviewTextInput as handled before the text reaches the box.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace RFIDReaderTool.ConfigSettings.ViewModels
{
    #region Add Numeric check on certain text boxes
    public class NumericTextBox : TextBox
    {
        public NumericTextBox()
        {
            PreviewTextInput += this.NumericTextBox_PreviewTextInput;
        }
        void NumericTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // IsNumeric returns true when the text contains a non-digit, so "5a" is blocked and
            // "42" goes through.
            e.Handled = IsNumeric(e.Text);
        }
        static bool IsNumeric(string text)
        {
            Regex regex = new Regex(@"[^0-9]+");
            return regex.IsMatch(text);
        }
    }
    #endregion
}
