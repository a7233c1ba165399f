using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace RFIDReaderTool.Controls {
    /// <summary>
    /// Busy spinner laid over a list; transparent and not hit-testable, so the list stays visible under it.
    /// It is drawn in its Foreground; the dark variants below also show a caption.
    /// </summary>
    public partial class CircularProgressControl : UserControl {
        private readonly Storyboard spinStoryboard;

        public CircularProgressControl() {
            InitializeComponent();
            spinStoryboard = (Storyboard)Resources["spinStoryboard"];
        }

        protected CircularProgressControl(string captionText) : this() {
            Foreground = new SolidColorBrush(Color.FromRgb(0x2D, 0x2D, 0x30));
            if (captionText != null) {
                caption.Text = captionText;
                caption.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Spins only while shown; callers show and hide it through Visibility.
        /// </summary>
        private void _this_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (IsVisible)
                spinStoryboard.Begin(this, true);
            else
                spinStoryboard.Stop(this);
        }
    }

    /// <summary>
    /// The busy spinner in a dark colour.
    /// </summary>
    public class BlackCircularProgressControl : CircularProgressControl {
        public BlackCircularProgressControl() : base(null) { }
    }

    /// <summary>
    /// Dark busy spinner with a caption, shown while a configuration loads.
    /// </summary>
    public class BlackCircularLoadConfigProgressControl : CircularProgressControl {
        public BlackCircularLoadConfigProgressControl() : base("Loading configuration...") { }
    }

    /// <summary>
    /// Dark busy spinner with a caption, shown on the Scan tab while scanners are awaited.
    /// </summary>
    public class BlackCircularLoadScannerTabProgressControl : CircularProgressControl {
        public BlackCircularLoadScannerTabProgressControl() : base("Loading scanners...") { }
    }
}
