using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RFIDReaderTool.Common.Model;

namespace RFIDReaderTool.Controls {
    /// <summary>
    /// One antenna of a connected reader: enable button, transmit power slider (an index into the
    /// antenna's power levels) and power text box. Its DataContext is the FxReaderAntenna; the
    /// events pass the inner control as sender, whose DataContext is that antenna too.
    /// </summary>
    public partial class AntennaPowerControl : UserControl {
        public AntennaPowerControl() {
            InitializeComponent();
        }

        #region Public properties

        /// <summary>
        /// Sender is the enable button.
        /// </summary>
        public event RoutedEventHandler ButtonClick;

        /// <summary>
        /// Sender is the power slider; the args are the slider's own. Raised for user changes only.
        /// </summary>
        public event RoutedEventHandler ValueChanged;

        /// <summary>
        /// Sender is the power text box; raised for key presses and for focus loss, with the
        /// original args.
        /// </summary>
        public event RoutedEventHandler ValueKeyDown;

        #endregion
        //--------------------------------------------------------------
        #region Event handlers
        private void _this_Loaded(object sender, RoutedEventArgs e) {
            UpdatePowerText();
        }

        private void enableButton_Click(object sender, RoutedEventArgs e) {
            if (ButtonClick != null)
                ButtonClick(sender, e);
        }

        /// <summary>
        /// The handler may cap the slider value, so the text follows the value it leaves. Only
        /// changes the user makes (dragging, clicking or keys on the slider) are passed on; the
        /// binding taking the antenna's power index is not.
        /// </summary>
        private void powerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if (ValueChanged != null && (powerSlider.IsMouseCaptureWithin || powerSlider.IsKeyboardFocusWithin))
                ValueChanged(sender, e);
            UpdatePowerText();
        }

        /// <summary>
        /// Preview, because the text box handles Up and Down itself. The step keys are marked
        /// handled so that "+" and "-" are not typed into the stepped value.
        /// </summary>
        private void powerTextBox_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (ValueKeyDown != null)
                ValueKeyDown(sender, e);
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.OemPlus || e.Key == Key.OemMinus)
                e.Handled = true;
        }

        private void powerTextBox_LostFocus(object sender, RoutedEventArgs e) {
            if (ValueKeyDown != null)
                ValueKeyDown(sender, e);
        }
        #endregion
        //--------------------------------------------------------------
        #region Private methods
        /// <summary>
        /// Shows the power level text for the slider's index; an antenna without a level list
        /// leaves the text as it is.
        /// </summary>
        private void UpdatePowerText() {
            FxReaderAntenna antenna = DataContext as FxReaderAntenna;
            if (antenna == null)
                return;
            try {
                List<string> levels = antenna.TransmitPowerLevelValues;
                int index = (int)powerSlider.Value;
                if (levels != null && index < levels.Count)
                    powerTextBox.Text = levels[index];
            } catch {
            }
        }
        #endregion
    }
}
