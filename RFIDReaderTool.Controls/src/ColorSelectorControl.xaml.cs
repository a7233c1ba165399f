using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RFIDReaderTool.Controls {
    /// <summary>
    /// Palette of opaque solid colours; a click picks one and reports it.
    /// </summary>
    public partial class ColorSelectorControl : UserControl {
        public ColorSelectorControl() {
            InitializeComponent();
        }

        /// <summary>
        /// The colour of the last clicked button, as "#AARRGGBB" when converted to text.
        /// </summary>
        public Brush SelectedColor {
            get { return (Brush)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        #region Public properties

        /// <summary>
        /// Raised with this control as sender after SelectedColor is set.
        /// </summary>
        public event RoutedEventHandler ColorSelectionHandler;

        #endregion
        //--------------------------------------------------------------
        #region Dependency properties
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Brush), typeof(ColorSelectorControl),
                new UIPropertyMetadata(null));
        #endregion
        //--------------------------------------------------------------
        #region Event handlers
        private void ColorButton_Click(object sender, RoutedEventArgs e) {
            SelectedColor = ((Button)sender).Background;
            if (ColorSelectionHandler != null)
                ColorSelectionHandler(this, e);
        }
        #endregion
    }
}
