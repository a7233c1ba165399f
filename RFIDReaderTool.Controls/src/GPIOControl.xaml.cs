/*
 * Shows one GPIO line as a toggle button with an optional ID label and a state label. Text,
 * background and font brush are picked from checked/unchecked pairs according to GPIOValue. The
 * derived State* properties raise no change notification, so RefreshUI forces bindings to re-read
 * them on load, visibility change, data context change and each check or uncheck. Clicks are
 * passed on through ButtonClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace RFIDReaderTool.Controls {
    public partial class GPIOControl : UserControl {
        public GPIOControl() {
            InitializeComponent();

        }

        /// <summary>
        /// Zero means no ID is shown: RefreshUI collapses idLabel when ID is 0, so 3 shows a label
        /// and 0 hides it.
        /// </summary>
        public ushort ID {
            get { return (ushort)GetValue(IDProperty); }
            set { SetValue(IDProperty, value); }
        }

        /// <summary>
        /// No change callback is registered for this property, so setting it in code updates
        /// StateText, StateColor and StateFontColor only when the next RefreshUI trigger re-reads
        /// them.
        /// </summary>
        public bool GPIOValue {
            get { return (bool)GetValue(GPIOValueProperty); }
            set { SetValue(GPIOValueProperty, value); }
        }

        public string StateText {
            // Computed on each read. With GPIOValue true this returns CheckedText, otherwise
            // UncheckedText.
            get { return GPIOValue ? CheckedText : UncheckedText; }
        }

        public Brush StateColor {
            get { return GPIOValue ? CheckedColor : UncheckedColor; }
        }

        public Brush CheckedColor {
            get { return (Brush)GetValue(CheckedColorProperty); }
            set { SetValue(CheckedColorProperty, value); }
        }

        public Brush UncheckedColor {
            get { return (Brush)GetValue(UncheckedColorProperty); }
            set { SetValue(UncheckedColorProperty, value); }
        }

        public Brush StateFontColor {
            get { return GPIOValue ? CheckedFontColor : UncheckedFontColor; }
        }

        public Brush CheckedFontColor {
            get { return (Brush)GetValue(CheckedFontColorProperty); }
            set { SetValue(CheckedFontColorProperty, value); }
        }

        public Brush UncheckedFontColor {
            get { return (Brush)GetValue(UncheckedFontColorProperty); }
            set { SetValue(UncheckedFontColorProperty, value); }
        }



        public string CheckedText {
            get { return (string)GetValue(CheckedTextProperty); }
            set { SetValue(CheckedTextProperty, value); }
        }

        public string UncheckedText {
            get { return (string)GetValue(UncheckedTextProperty); }
            set { SetValue(UncheckedTextProperty, value); }
        }





        #region Public properties

        /// <summary>
        /// Raised only from toggleButton_Click, with the toggle button as sender rather than this
        /// control.
        /// </summary>
        public event RoutedEventHandler ButtonClick;

        #endregion
        //--------------------------------------------------------------
        #region Dependency properties
        public static readonly DependencyProperty IDProperty =
            DependencyProperty.Register("ID", typeof(UInt16), typeof(GPIOControl), new UIPropertyMetadata((UInt16)0));
        /// <summary>
        /// Defaults: unchecked, light green and pink for both background and font brushes, and
        /// empty texts.
        /// </summary>
        public static readonly DependencyProperty GPIOValueProperty =
            DependencyProperty.Register("GPIOValue", typeof(bool), typeof(GPIOControl), new UIPropertyMetadata(false));
        public static readonly DependencyProperty CheckedColorProperty =
            DependencyProperty.Register("CheckedColor", typeof(Brush), typeof(GPIOControl),
                new UIPropertyMetadata(System.Windows.Media.Brushes.LightGreen));
        public static readonly DependencyProperty UncheckedColorProperty =
            DependencyProperty.Register("UncheckedColor", typeof(Brush), typeof(GPIOControl),
                new UIPropertyMetadata(System.Windows.Media.Brushes.Pink));
        public static readonly DependencyProperty CheckedFontColorProperty =
          DependencyProperty.Register("CheckedFontColor", typeof(Brush), typeof(GPIOControl),
              new UIPropertyMetadata(System.Windows.Media.Brushes.LightGreen));
        public static readonly DependencyProperty UncheckedFontColorProperty =
            DependencyProperty.Register("UncheckedFontColor", typeof(Brush), typeof(GPIOControl),
                new UIPropertyMetadata(System.Windows.Media.Brushes.Pink));
        public static readonly DependencyProperty CheckedTextProperty =
            DependencyProperty.Register("CheckedText", typeof(string), typeof(GPIOControl),
                new UIPropertyMetadata(""));
        public static readonly DependencyProperty UncheckedTextProperty =
            DependencyProperty.Register("UncheckedText", typeof(string), typeof(GPIOControl),
                new UIPropertyMetadata(""));

        #endregion
        //--------------------------------------------------------------
        #region Event handlers
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // A new data context can change every bound value, so all four bindings are pulled
            // again.
            RefreshUI();
        }
        #endregion
        //--------------------------------------------------------------
        #region Private methods
        private void RefreshUI() {
            // UpdateTarget copies the current source value into each target, which is what lets
            // the notification-less computed properties show their new values.
            try {
                // Done before the bindings are refreshed, so a zero ID hides the label even if the
                // binding refresh below fails.
                idLabel.Visibility = (ID == 0) ? Visibility.Collapsed : Visibility.Visible;
                // GetBindingExpression returns null when the property has no binding. The
                // resulting exception, like any other in this block, is discarded and the
                // remaining refreshes are skipped.
                idLabel.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                stateLabel.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                toggleButton.GetBindingExpression(ToggleButton.BackgroundProperty).UpdateTarget();
                toggleButton.GetBindingExpression(ToggleButton.ForegroundProperty).UpdateTarget();
            } catch {
            }
        }

        private void toggleButton_Click(object sender, RoutedEventArgs e) {
            // With no subscribers the click is simply dropped.
            if (ButtonClick != null)
                ButtonClick(sender, e);
        }

        private void toggleButton_Checked(object sender, RoutedEventArgs e) {
            RefreshUI();
        }

        private void toggleButton_Unchecked(object sender, RoutedEventArgs e) {
            RefreshUI();
        }
        #endregion

        private void _this_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            RefreshUI();

        }

        private void _this_Loaded(object sender, RoutedEventArgs e) {
            RefreshUI();
        }
    }

}
